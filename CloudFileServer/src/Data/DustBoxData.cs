/*
 * Represents one entry loaded from an MDustBoxEntity, recorded with a delete time and the place it
 * came from. Display properties derive the name, former location, local delete time and icon from
 * the stored fields. ToDustBoxEntity writes every field back, together with the table keys
 * captured at construction. ToFileDto turns the entry into a FileDto: a file is read from its
 * blob, while a folder is resolved through two table lookups in the storage account named by
 * Global.SelectedBackupGenerationStorageAccountName.
 */
using System;
using System.Linq;
using System.Windows.Media;

using CfsUserEntity;
using CloudFileServer.AzureStorage.BlobStorage;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Lib;
using CloudFileServer.Main.Service.Dto;
using CloudFileServer.Main.Service.File;

namespace CloudFileServer.Data
{
    [Serializable]
    class DustBoxData
    {
        #region Properties

        /// <summary>
        /// Files are named by FileName and folders by DirectoryName; IsFile decides which.
        /// </summary>
        public string Name
        {
            get
            {
                if (IsFile)
                {
                    return FileName;
                }
                else
                {
                    return DirectoryName;
                }
            }
        }

        public string FormerPlace
        {
            get
            {
                return OriginalParentDirectoryPath;
            }
        }

        /// <summary>
        /// The stored time is converted to local time and formatted with the "g" pattern, which
        /// gives the current culture's short date plus short time.
        /// </summary>
        public string DeleteTimeString
        {
            get
            {
                var deleteTime = DeleteTime;
                deleteTime = deleteTime.ToLocalTime();
                return deleteTime.ToString("g");
            }
        }

        public ImageSource Icon
        {
            get
            {
                if (IsFile)
                {
                    // Two FileManager classes are imported, so each use is fully qualified; this
                    // one, from CloudFileServer.Lib, supplies icons.
                    return new CloudFileServer.Lib.FileManager(Name).GetIcon();
                }
                else
                {
                    return new ImageSourceConverter().ConvertFromString("pack://application:,,/Images/folder.png") as ImageSource;
                }
            }
        }

        /// <summary>
        /// An entry is a file exactly when FileName is non-null; an empty string still counts as a
        /// file.
        /// </summary>
        public bool IsFile
        {
            get { return FileName != null ? true : false; }
        }

        public string CompanyCode { get; set; }

        public string CabinetCode { get; set; }

        public string DrawerCode { get; set; }

        public string SubDrawerCode { get; set; }

        public string ContainerName { get; set; }

        public string OriginalParentDirectoryPath { get; set; }

        public string OriginalContainerPath { get; set; }

        public string DirectoryName { get; set; }

        public string FileName { get; set; }

        public string FileNameInDustBox { get; set; }

        public string UserId { get; set; }

        public DateTime DeleteTime { get; set; }

        public bool HasSnapshot { get; set; }

        #endregion

        #region Constractor

        /// <summary>
        /// The table keys are kept in private fields rather than public properties, so
        /// ToDustBoxEntity can rebuild an entity that addresses the same table row.
        /// </summary>
        public DustBoxData(MDustBoxEntity mDustBoxEntity)
        {
            this.partitionKey = mDustBoxEntity.PartitionKey;
            this.rowKey = mDustBoxEntity.RowKey;

            this.CompanyCode = mDustBoxEntity.CompanyCode;
            this.CabinetCode = mDustBoxEntity.CabinetCode;
            this.DrawerCode = mDustBoxEntity.DrawerCode;
            this.SubDrawerCode = mDustBoxEntity.SubDrawerCode;
            this.ContainerName = mDustBoxEntity.ContainerName;
            this.OriginalParentDirectoryPath = mDustBoxEntity.OriginalParentDirectoryPath;
            this.OriginalContainerPath = mDustBoxEntity.OriginalContainerPath;
            this.DirectoryName = mDustBoxEntity.DirectoryName;
            this.FileName = mDustBoxEntity.FileName;
            this.FileNameInDustBox = mDustBoxEntity.FileNameInDustBox;
            this.UserId = mDustBoxEntity.UserId;
            this.DeleteTime = mDustBoxEntity.DeleteTime;
            this.HasSnapshot = mDustBoxEntity.HasSnapshot;
        }
        #endregion

        #region Method

        private string partitionKey;
        private string rowKey;
        /// <summary>
        /// テーブルのプロパティに値をセットしてEntityを作成する
        /// </summary>
        public MDustBoxEntity ToDustBoxEntity()
        {
            MDustBoxEntity dustBoxEntity = new MDustBoxEntity
            {
                PartitionKey = partitionKey,
                RowKey = rowKey,
                CompanyCode = this.CompanyCode,
                CabinetCode = this.CabinetCode,
                DrawerCode = this.DrawerCode,
                SubDrawerCode = this.SubDrawerCode,
                ContainerName = this.ContainerName,
                OriginalParentDirectoryPath = this.OriginalParentDirectoryPath,
                OriginalContainerPath = this.OriginalContainerPath,
                DirectoryName = this.DirectoryName,
                FileName = this.FileName,
                FileNameInDustBox = this.FileNameInDustBox,
                UserId = this.UserId,
                DeleteTime = this.DeleteTime,
                HasSnapshot = this.HasSnapshot
            };

            return dustBoxEntity;
        }

        public FileDto ToFileDto(DrawerDto drawerDto)
        {
            if (this.IsFile)
            {
            // This FileManager, from CloudFileServer.Main.Service.File, converts blobs, unlike the
            // Lib one used for icons.
            var fileManager = new CloudFileServer.Main.Service.File.FileManager();

            // The blob is looked up in ContainerName under its dust box name, FileNameInDustBox.
            // Its attributes are fetched before conversion, so the DTO is built from the blob's
            // current properties.
            var blob = new Blob(this.ContainerName, this.FileNameInDustBox);
            blob.FetchAttributesWithRetry();
            
            var fileDto = fileManager.ConvertBlobToFileDto(blob, drawerDto, this.ContainerName, this.FileNameInDustBox);

            // The display name is replaced with the original FileName and the delete time is
            // attached, because the blob's own name is the dust box name.
            fileDto.DispNameInDustBox = this.FileName;
            fileDto.DeleteTimeInDustBox = this.DeleteTime;
            return fileDto;
            }
            else
            {
                var mdustBoxTable = new MDustBoxTable(Global.SelectedBackupGenerationStorageAccountName);
                // Finds the dust box row by container, folder name and delete time. First throws
                // InvalidOperationException when the search returns nothing, and takes the first
                // row when several match.
                MDustBoxEntity dustEntity = mdustBoxTable.Search(this.ContainerName, this.DirectoryName, this.DeleteTime).First();

                var mdirectoryTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                // The folder's own container comes from the dust box row's DirectoryContainerName,
                // looked up together with this entry's drawer codes; again only the first match is
                // used.
                MDirectoryEntity directoryEntity = mdirectoryTable.Search(this.CompanyCode, this.CabinetCode, this.DrawerCode, this.SubDrawerCode, dustEntity.DirectoryContainerName).First();

                // Drawer codes come from the drawerDto argument, while ParentContainerName is this
                // entry's ContainerName. Size is set to Int64.MinValue rather than a byte count,
                // and DispNameInDustBox stays null.
                var fileDto = new FileDto
                {
                    CompanyCode = drawerDto.CompanyCode,
                    CabinetCode = drawerDto.CabinetCode,
                    DrawerCode = drawerDto.DrawerCode,
                    SubDrawerCode = drawerDto.SubDrawerCode,
                    
                    ContainerName = directoryEntity.ContainerName,
                    ParentContainerName = this.ContainerName,

                    Name = directoryEntity.FolderName,
                    Size = Int64.MinValue,
                    DispNameInDustBox = null,
                    DeleteTimeInDustBox = this.DeleteTime
                    
                };
                return fileDto;
                
            }
        }
        #endregion
    }
}
