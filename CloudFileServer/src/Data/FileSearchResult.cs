/*
 * Wraps a FileData and the DrawerData it belongs to as one row of a file search result, together
 * with a location text for display. Most properties read straight through FileData, so replacing
 * it raises change notifications for the properties built on it. Changing Location or Name
 * refreshes the combined NameAndLocation text. FileData must be assigned before any of those
 * properties are read.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;

using CloudFileServer.Lib;

namespace CloudFileServer.Data
{
    public class FileSearchResult : INotifyPropertyChanged
    {
        private string location;
        public string Location
        {
            get
            {
                return location;
            }
            // Only NameAndLocation is announced here, not Location itself.
            set
            {
                location = value;
                this.OnPropertyChanged("NameAndLocation");
            }
        }
        public string ContainerPath { get; set; }

        private FileData fileData;
        public FileData FileData
        {
            get
            {
                return fileData;
            }
            // Raises PropertyChanged for eight derived names; ContainerName, ParentContainerName,
            // IsFile, CompanyCode and LockIcon are not announced.
            set
            {
                fileData = value;
                this.OnPropertyChanged("Icon");
                this.OnPropertyChanged("NameAndLocation");
                this.OnPropertyChanged("DrawerName");
                this.OnPropertyChanged("Updater");
                this.OnPropertyChanged("UpdateDate");
                this.OnPropertyChanged("Size");
                this.OnPropertyChanged("IsLocked");
                this.OnPropertyChanged("HasSnapshot");
            }
        }

        public DrawerData DrawerData { get; set; }

        public string ContainerName { get { return this.FileData.ContainerName; } }

        public string ParentContainerName { get { return this.FileData.ParentContainerName; } }

        public string Name
        {
            get
            {
                return this.FileData.Name;
            }
            // Writes into the wrapped FileData, so the new name is also seen by anything else
            // holding that FileData.
            set
            {
                this.FileData.Name = value;
                this.OnPropertyChanged("NameAndLocation");
            }
        }

        public string NameAndLocation
        {
            get
            {
                // Name, then a line break, then the LabelLocationOnFileSearch resource formatted
                // with Location.
                return (Name + Environment.NewLine + string.Format(CloudFileServer.Properties.Resources.LabelLocationOnFileSearch, Location));
            }
        }

        public string DrawerName
        {
            get
            {
                // Requires DrawerData to be set; this is the only property that reads it.
                return DrawerData.Name;
            }
        }

        public string Updater
        {
            get
            {
                return this.FileData.Updater;
            }
        }

        public DateTime UpdateDate
        {
            get
            {
                return this.FileData.UpdateDate;
            }
        }

        public long Size
        {
            get
            {
                return this.FileData.Size;
            }
        }

        public bool IsFile
        {
            get
            {
                return this.FileData.IsFile;
            }
        }

        public bool IsLocked
        {
            get
            {
                return this.FileData.IsLocked;
            }
            // Sets the flag on the shared FileData and announces only IsLocked.
            set
            {
                this.FileData.IsLocked = value;
                this.OnPropertyChanged("IsLocked");
            }
        }

        public bool HasSnapshot { get { return this.FileData.HasSnapshot; } }

        public string CompanyCode { get { return this.FileData.CompanyCode; } }

        /// <summary>
        /// Unlike FileData.Icon, a folder always gets the plain folder image here; there is no
        /// parent-directory case.
        /// </summary>
        public ImageSource Icon
        {
            get
            {
                if (IsFile)
                {
                    return new FileManager(Name).GetIcon();
                }
                else
                {
                    return new ImageSourceConverter().ConvertFromString("pack://application:,,/Images/folder.png") as ImageSource;
                }
            }
        }

        /// <summary>
        /// ロックマーク
        /// </summary>
        public ImageSource LockIcon { get { return FileData.LockIcon; } }

        #region INotifyPropertyChanged メンバ

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
