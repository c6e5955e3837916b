/*
 * Builds a bindable folder tree from FolderDto records, converting SubFolders recursively so every
 * node carries its drawer, sub-drawer and container identifiers. A node with no Path is treated as
 * the drawer itself. ToFileData turns any node into a FileData folder entry for file lists.
 * IsSelected and IsExpanded hold tree UI state and raise PropertyChanged only when their value
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CloudFileServer.Main.Service.Dto;
using System.ComponentModel;

namespace CloudFileServer.Data
{
    class FolderData : INotifyPropertyChanged
    {
        #region Properties

        public string CompanyCode { get; set; }

        public string CabinetCode { get; set; }

        public string Name { get; set; }

        public string DrawerCode { get; set; }

        public string DrawerName { get; set; }

        public string SubDrawerCode { get; set; }

        public string SubDrawerName { get; set; }

        public string ContainerName { get; set; }

        public string ParentContainerName { get; set; }

        public string Path { get; set; }

        public string ContainerPath { get; set; }

        /// <summary>
        /// Drawerデータならばtrue
        /// </summary>
        public bool IsDrawer
        {
            get
            {
                // Null and empty Path both count, so the drawer root is the node without a path.
                return string.IsNullOrEmpty(Path);
            }
        }

        public List<FolderData> SubFolders { get; set; }

        #endregion

        #region Constructor

        public FolderData(FolderDto dto)
        {
            CompanyCode = dto.CompanyCode;
            CabinetCode = dto.CabinetCode;
            Name = dto.Name;
            DrawerCode = dto.DrawerCode;
            DrawerName = dto.DrawerName;
            SubDrawerCode = dto.SubDrawerCode;
            SubDrawerName = dto.SubDrawerName;
            ContainerName = dto.ContainerName;
            ParentContainerName = dto.ParentContainerName;
            Path = dto.Path;
            ContainerPath = dto.ContainerPath;
            // Recursive: each child DTO builds its own children the same way.
            SubFolders = ToFolder(dto.SubFolders);
        }

        #endregion

        #region Method

        /// <summary>
        /// The result is always a folder entry: IsFile and IsParentDirectory are false, and the
        /// update, size, lock and snapshot fields stay at their defaults.
        /// </summary>
        public FileData ToFileData()
        {
            FileData fileData = new FileData()
            {
                CompanyCode = CompanyCode,
                CabinetCode = CabinetCode,
                DrawerCode = DrawerCode,
                SubDrawerCode = SubDrawerCode,
                ContainerName = ContainerName,
                ParentContainerName = ParentContainerName,
                Name = Name,
                IsFile = false,
                IsParentDirectory = false,
            };

            return fileData;
        }

        /// <summary>
        /// Returns null for a null list, otherwise one node per DTO in the same order.
        /// </summary>
        private List<FolderData> ToFolder(List<FolderDto> dtoList)
        {
            List<FolderData> subFolderData = null;
            if (dtoList == null) return null;
            subFolderData = new List<FolderData>(dtoList.Count);
            foreach (var dto in dtoList)
            {
                subFolderData.Add(new FolderData(dto));
            }
            return subFolderData;
        }

        #endregion

        #region INotifyPropertyChanged member
        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Setting the current value again raises nothing.
                if (value != this.isSelected)
                {
                    this.isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        private bool isExpanded;
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (value != isExpanded)
                {
                    isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }



        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copied to a local so that an unsubscribe between the check and the call cannot leave
            // a null handler.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #endregion


    }
}
