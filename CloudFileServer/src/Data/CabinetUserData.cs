/*
 * Wraps a user entity for display, with an added BackupAccess flag that raises PropertyChanged
 * each time it is set, so a bound view sees the change. The constructor copies the key, timestamp
 * and every user field it lists, including password and lock state, from the given entity, then
 * sets the flag last through the property.
 */
using System.ComponentModel;
using CloudFileServer.Main.Service.Dto;
using CfsUserEntity;

namespace CloudFileServer.Data
{
    public class CabinetUserData : MUserEntity, INotifyPropertyChanged
    {
        private bool backupAccess;
        public bool BackupAccess {
            get { return backupAccess; }
            set {
                backupAccess = value;
                OnPropertyChanged("BackupAccess");
            }
        }
        /// <summary>
        /// A field of MUserEntity not assigned below keeps its default value in the copy, so it
        /// does not reach anything bound to this object.
        /// </summary>
        public CabinetUserData(MUserEntity userEntity, bool backupAccess)
        {
            this.PartitionKey = userEntity.PartitionKey; 
            this.RowKey = userEntity.RowKey; 
            this.Timestamp  = userEntity.Timestamp;
            this.CompanyCode = userEntity.CompanyCode; 
            this.UserId= userEntity.UserId; 
            this.Password = userEntity.Password; 
            this.UserName = userEntity.UserName; 
            this.AccountExpireDate = userEntity.AccountExpireDate; 
            this.PasswordExpireDate = userEntity.PasswordExpireDate; 
            this.Section = userEntity.Section; 
            this.StaffFlag = userEntity.StaffFlag; 
            this.Tel01 = userEntity.Tel01; 
            this.Tel02 = userEntity.Tel02; 
            this.Email = userEntity.Email; 
            this.Note01 = userEntity.Note01; 
            this.Note02 = userEntity.Note02; 
            this.Note03 = userEntity.Note03; 
            this.AccountLock = userEntity.AccountLock;

            this.BackupAccess = backupAccess;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name only when at least one handler is attached;
        /// with none it does nothing.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
