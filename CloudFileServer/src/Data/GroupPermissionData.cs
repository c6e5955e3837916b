/*
 * Carries one group's read and write permission and is serialized as a data contract.
 */
using System.Runtime.Serialization;
using CfsUserEntity;

namespace CloudFileServer.Data
{
    [DataContract]
    public class GroupPermissionData
    {
        [DataMember]
        public string GroupCode { get; set; }
        [DataMember]
        public string GroupName { get; set; }
        [DataMember]
        public bool Read { get; set; }
        [DataMember]
        public bool Write { get; set; }

        /// <summary>
        /// Not marked DataMember, so it is left out of data contract serialization and is null
        /// after deserialization until it is set again.
        /// </summary>
        public string GroupType { get; set; }

        public string GroupTypeName
        {
            get
            {
                string groupTypeName = string.Empty;
                // Only an exact match with GROUP_TYPE_AD gives the AD name; any other value, null
                // included, gives the CFS name.
                if (this.GroupType == AuthDrawerEntity.GROUP_TYPE_AD)
                {
                    groupTypeName = AuthDrawerEntity.GROUP_TYPE_NAME_AD;
                }
                else
                {
                    groupTypeName = AuthDrawerEntity.GROUP_TYPE_NAME_CFS;
                }
                return groupTypeName;
            }
        }

        public GroupPermissionData() { }
        public GroupPermissionData(string groupCode, string groupName, bool read, bool write, string groupType)
        {
            GroupCode = groupCode;
            GroupName = groupName;
            Read = read;
            Write = write;
            GroupType = groupType;
        }
    }
}
