/*
 * Carries one user's identity and read and write permission as a data contract in which all six
 * properties are serialized.
 */
using System.Runtime.Serialization;

namespace CloudFileServer.Data
{
    [DataContract]
    public class UserPermissionData
    {
        [DataMember]
        public string UserId { get; set; }
        [DataMember]
        public string UserName { get; set; }
        [DataMember]
        public string Section { get; set; }
        [DataMember]
        public string Email { get; set; }
        [DataMember]
        public bool Read { get; set; }
        [DataMember]
        public bool Write { get; set; }

        public UserPermissionData() { }
        /// <summary>
        /// Assigns the six values in parameter order; no argument is checked, so nulls are stored
        /// as given.
        /// </summary>
        public UserPermissionData(string userId, string userName, string section, string email, bool read, bool write)
        {
            UserId = userId;
            UserName = userName;
            Section = section;
            Email = email;
            Read = read;
            Write = write;
        }
    }
}
