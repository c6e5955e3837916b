/*
 * Holds one file or folder entry for display, mirroring a FileDto field by field. The FileDto
 * constructor and ToDto copy the values in both directions and convert the snapshot list
 * recursively, each snapshot being a FileData of its own. Derived properties report a file with no
 * updater, whether snapshots exist, and a local-time backup date. The binding properties choose
 * the list icon and the lock mark image.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CloudFileServer.Lib;
using CloudFileServer.Main.Service.Dto;

using System.Windows.Media;

namespace CloudFileServer.Data
{
    public class FileData
    {
        #region Properties

        public string CompanyCode { get; set; }

        public string CabinetCode { get; set; }

        public string DrawerCode { get; set; }

        public string SubDrawerCode { get; set; }

        public string ContainerName { get; set; }

        public string ParentContainerName { get; set; }

        public string Name { get; set; }


        /// <summary>
        /// Maps to FileDto.UpdateUser in both directions.
        /// </summary>
        public string Updater
        {
            get;
            set;
        }

        public DateTime UpdateDate { get; set; }

        public long Size { get; set; }


        public bool IsLocked
        {
            get;
            set;
        }

        public bool IsFile { get; set; }

        /// <summary>
        /// Maps to FileDto.IsParentDir; such entries get the folder_up icon.
        /// </summary>
        public bool IsParentDirectory { get; set; }

        public bool IsMetaDataCrashed
        {
            // True only for a file whose Updater is null or empty; folders never count.
            get { return string.IsNullOrEmpty(Updater) && IsFile; }
        }

        /// <summary>
        /// Stored as assigned and converted only in the getter: null stays null, and a set value is
        /// returned through ToLocalTime.
        /// </summary>
        private DateTime? backupDate;
        public DateTime? BackupDate
        {
            get
            {
                if (!backupDate.HasValue)
                {
                    return null;
                }
                else
                {
                    return backupDate.Value.ToLocalTime();
                }
            }
            set { backupDate = value; }
        }

        /// <summary>
        /// スナップショットのリスト。
        /// </summary>
        public List<FileData> Snapshots { get; set; }

        /// <summary>
        /// スナップショットの存在
        /// </summary>
        public bool HasSnapshot
        {
            get
            {
                // A null list and an empty list both count as having no snapshots.
                if ((Snapshots == null) || (Snapshots.Count <= 0))
                {
                    return false;
                }
                return true;
            }
        }

        public DateTimeOffset? SnapshotTime { get; set; }

        /// <summary>
        /// ロック種別
        /// </summary>
        public LockType LockType
        {
            get;
            set;
        }

        /// <summary>
        /// ロック者
        /// </summary>
        public string LockUser
        {
            get;
            set;
        }

        /// <summary>
        /// ロック日時
        /// </summary>
        public DateTime? LockDate
        {
            get;
            set;
        }

        public string LockUserId { get; set; }

        #endregion

        #region Constructor
        public FileData() { }

        public FileData(FileDto dto)
        {
            CompanyCode = dto.CompanyCode;
            CabinetCode = dto.CabinetCode;
            DrawerCode = dto.DrawerCode;
            SubDrawerCode = dto.SubDrawerCode;

            ContainerName = dto.ContainerName;
            ParentContainerName = dto.ParentContainerName;

            Name = dto.Name;
            Updater = dto.UpdateUser;
            UpdateDate = dto.UpdateDate;
            Size = dto.Size;
            IsLocked = dto.IsLocked;
            IsFile = dto.IsFile;
            IsParentDirectory = dto.IsParentDir;

            SnapshotTime = dto.SnapshotTime;
            // Create Snapshots.
            if ((dto != null) && (dto.HasSnapshot))
            {
                Snapshots = new List<FileData>();
                foreach (var snapshotDto in dto.Snapshots)
                {
                    Snapshots.Add(new FileData(snapshotDto));
                }
            }

            // Assigned through the setter, which stores the DTO value unchanged.
            BackupDate = dto.BackupDate;
            LockType = dto.LockType;
            LockUser = dto.LockUser;
            LockDate = dto.LockDate;
            LockUserId = dto.LockUserId;
        }
        #endregion

        #region Method

        /// <summary>
        /// プロパティにデータをセットして、FileDato を作成する。
        /// </summary>
        /// <returns></returns>
        public FileDto ToDto()
        {
            FileDto fileDto;
            // BackupDate is read through its getter, so the DTO receives the value already
            // converted to local time.
            fileDto = new FileDto
            {
                CompanyCode = this.CompanyCode,
                CabinetCode = this.CabinetCode,
                DrawerCode = this.DrawerCode,
                SubDrawerCode = this.SubDrawerCode,
                ContainerName = this.ContainerName,
                ParentContainerName = this.ParentContainerName,

                Name = this.Name,
                UpdateUser = this.Updater,
                UpdateDate = this.UpdateDate,
                Size = this.Size,
                IsLocked = this.IsLocked,
                IsFile = this.IsFile,
                IsParentDir = this.IsParentDirectory,

                SnapshotTime = this.SnapshotTime,
                BackupDate = this.BackupDate,
                LockType = LockType,
                LockUser = this.LockUser,
                LockDate = this.LockDate,
                LockUserId = LockUserId
            };

            // Add Snapshots.
            if (HasSnapshot)
            {
                // An empty snapshot list is not copied, which leaves the DTO's Snapshots
                // unassigned; each snapshot is converted with its own ToDto.
                fileDto.Snapshots = new List<FileDto>();
                foreach (var snapshot in Snapshots)
                {
                    fileDto.Snapshots.Add(snapshot.ToDto());
                }
            }

            return fileDto;
        }
        #endregion

        #region Binding

        /// <summary>
        /// Chosen in order: a file gets its type icon from FileManager, a parent-directory entry
        /// gets the folder_up image, and any other folder gets the plain folder image. A new
        /// ImageSource is built on every read.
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
                    if (IsParentDirectory)
                    {
                        return new ImageSourceConverter().ConvertFromString("pack://application:,,/Images/folder_up.png") as ImageSource;
                    }
                    else
                    {
                        return new ImageSourceConverter().ConvertFromString("pack://application:,,/Images/folder.png") as ImageSource;
                    }
                }
            }
        }

        /// <summary>
        /// ロックマーク
        /// </summary>
        public ImageSource LockIcon
        {
            get
            {
                // Only LockType.Manual gets the manual lock image. Every other value gets the
                // generic lock image, whatever IsLocked holds.
                if (LockType == Data.LockType.Manual)
                {
                    return new ImageSourceConverter().ConvertFromString("pack://application:,,/Images/lock_manual.png") as ImageSource;
                }
                else
                {
                    return new ImageSourceConverter().ConvertFromString("pack://application:,,/Images/lock.png") as ImageSource;
                }
            }
        }
        #endregion
    }
}
