/*
 * Wraps a group entity for display, with an added BackupAccess flag that raises PropertyChanged
 * each time it is set, so a bound view sees the change. The constructor copies the key, timestamp
 * and group fields from the given entity, then sets the flag through the property; no handler can
 * be attached yet, so that first notification reaches no one.
 */
using System.ComponentModel;
using CloudFileServer.Main.Service.Dto;
using CfsUserEntity;

namespace CloudFileServer.Data
{
    public class CabinetAdGroupData : MAdGroupEntity, INotifyPropertyChanged
    {
        private bool backupAccess;
        public bool BackupAccess
        {
            get { return backupAccess; }
            set { 
                backupAccess = value;
                OnPropertyChanged("BackupAccess");
            }
        }
        public CabinetAdGroupData(MAdGroupEntity entity, bool backupAccess)
        {
            this.PartitionKey = entity.PartitionKey; 
            this.RowKey = entity.RowKey; 
            this.Timestamp  = entity.Timestamp;
            this.GroupCode = entity.GroupCode;
            this.GroupName = entity.GroupName;
            this.Domain = entity.Domain;
            this.BackupAccess = backupAccess;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
