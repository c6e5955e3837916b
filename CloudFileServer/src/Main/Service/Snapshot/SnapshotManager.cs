/*
 * Wraps blob snapshot operations for single files: taking, listing, deleting, rolling back and
 * promoting snapshots. Operations that change stored bytes append a SizeUpdateEntity row keyed by
 * the drawer, so usage can be adjusted from that table. These are deleting snapshots and promoting
 * one. Promotion first runs the SizeManager quota check. The batch methods skip entries whose
 * IsFile is false, and a missing current blob raises NotFoundException.
 */
using System;
using System.Collections.Generic;
using CloudFileServer.Main.Service.Dto;
using CloudFileServer.AzureStorage.BlobStorage;
using CloudFileServer.Properties;
using CfsUserEntity;
using CloudFileServer.AzureStorage.TableStorage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Blob.Protocol;
using Microsoft.WindowsAzure.Storage;
using System.Globalization;
using CloudFileServer.Main.Service.Size;

namespace CloudFileServer.Main.Service.Snapshot
{
    class SnapshotManager
    {

        /// <summary>
        /// Create snapshot
        /// </summary>
        /// <param name="sourceFiles"></param>
        /// <returns></returns>
        public string CreateSnapshot(List<FileDto> sourceFiles)
        {
            // Returns the snapshot time of the last file processed. It stays null when the list is
            // empty or holds only folders, and callers get a single time value even for many
            // files.
            string snapshotTime = null;

            foreach (FileDto sourceFile in sourceFiles)
            {
                if (sourceFile.IsFile)
                {
                    Blob sourceBlob = new Blob(sourceFile.ParentContainerName, sourceFile.Name);
                    if (sourceBlob.ExistsWithRetry())
                    {
                        snapshotTime = sourceBlob.CreateSnapshot();
                    }
                    else
                    {
                        // Throwing stops the loop, but snapshots already taken for earlier entries
                        // remain.
                        throw new NotFoundException(string.Format(Resources.MsgNotFound, sourceBlob.Name));
                    }
                }
            }

            return snapshotTime;
        }

        /// <summary>
        /// Acquire specified snapshot
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public List<string> ListSnapshotTime(FileDto file)
        {
            // Times are returned only for an existing current blob; otherwise NotFoundException is
            // raised.
            Blob currentBlob = new Blob(file.ParentContainerName, file.Name);
            if (currentBlob.ExistsWithRetry())
            {
                return currentBlob.ListSnapshotTime();
            }
            else
            {
                throw new NotFoundException(string.Format(Resources.MsgNotFound, currentBlob.Name));
            }
        }

        /// <summary>
        /// Acquire specified snapshot list
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public List<FileDto> ListSnapshots(UserDto user, DrawerDto drawer, FileDto file)
        {
            Blob currentBlob = new Blob(file.ParentContainerName, file.Name);
            // Unlike the other methods, no existence check is made here. Every snapshot returned
            // becomes one FileDto.
            Blob[] snapshots = currentBlob.ListSnapshotsWithRetry();

            List<FileDto> files = new List<FileDto>(snapshots.Length);
            foreach (Blob snapshot in snapshots)
            {
                // Snapshots are mapped as files. Both container fields take the snapshot's
                // container, and IsLocked is true whenever a lock user is set.
                FileDto dto = new FileDto
                {
                    CompanyCode = drawer.CompanyCode,
                    CabinetCode = drawer.CabinetCode ,
                    ContainerName = snapshot.ContainerName,
                    DrawerCode = drawer.DrawerCode,
                    SubDrawerCode = drawer.SubDrawerCode ,
                    ParentContainerName = snapshot.ContainerName,
                    Name = snapshot.DispName,
                    UpdateUser = snapshot.User,
                    UpdateDate = snapshot.UpdateDate,
                    Size = snapshot.Size,
                    IsLocked = (snapshot.LockUser != null) ? true : false,
                    IsFile = true,
                    SnapshotTime = snapshot.SnapshotTime,
                    BackupDate = snapshot.BackupDate,
                    LockType = snapshot.LockTypeEnum,
                    LockUser = snapshot.LockUser,
                    LockDate = snapshot.LockDate,
                    LockUserId = snapshot.LockUserId
                };

                // When the snapshot carries a Date, it overrides UpdateDate after conversion to
                // local time.
                if (snapshot.Date != null)
                {
                    dto.UpdateDate = snapshot.Date.Value.ToLocalTime();
                }

                files.Add(dto);
            }

            return files;
        }

        /// <summary>
        /// 指定したファイルのスナップショットをすべて削除する。
        /// </summary>
        /// <param name="sourceFiles"></param>
        public void DeleteAllSnapshots(List<FileDto> sourceFiles)
        {
            foreach (FileDto sourceFile in sourceFiles)
            {
                if (sourceFile.IsFile)
                {
                    Blob sourceBlob = new Blob(sourceFile.ParentContainerName , sourceFile.Name);
                    if (sourceBlob.ExistsWithRetry())
                    {
                        sourceBlob.DeleteAllSnapshot();
                    }
                    else
                    {
                        // When this throws, entries before the missing blob have already lost
                        // their snapshots.
                        throw new NotFoundException(string.Format(Resources.MsgNotFound, sourceBlob.Name));
                    }
                }
            }
        }

        /// <summary>
        /// 指定したスナップショットを削除する。
        /// </summary>
        /// <param name="drawer"></param>
        /// <param name="snapshots"></param>
        public void DeleteSnapshots(DrawerDto drawer , List<FileDto> snapshots)
        {
            long totalSize = 0;
            foreach (FileDto dto in snapshots)
            {
                // The third argument addresses the snapshot version rather than the current blob.
                Blob blob = new Blob(dto.ParentContainerName, dto.Name, dto.SnapshotTime);
                // Attributes are fetched before the delete so the size can still be read. The
                // total records how many bytes the deletion frees.
                blob.FetchAttributesWithRetry();
                totalSize += blob.Size;
                blob.Delete();
            }

            // An empty list writes no size row. Otherwise one row covers the whole batch. For
            // example, two snapshots of 100 and 300 bytes give OldFileSize 400, NewFileSize 0 and
            // FileCount -2. The key and FilePath come from the first snapshot's parent container.
            if (snapshots.Count > 0)
            {
                DateTime now = DateTime.Now ;
                // RowKey joins the container, a timestamp and a new GUID, so two rows written in
                // the same millisecond still get distinct keys.
                SizeUpdateEntity size = new SizeUpdateEntity
                {
                    PartitionKey = drawer.UniqueKey,
                    RowKey = snapshots[0].ParentContainerName + now.ToString("_yyyyMMddhhmmssfff", DateTimeFormatInfo.InvariantInfo) + "_" + Guid.NewGuid().ToString(),
                    Timestamp = now,
                    CompanyCode = drawer.CompanyCode,
                    CabinetCode = drawer.CabinetCode ,
                    DrawerCode = drawer.DrawerCode,
                    SubDrawerCode = drawer.SubDrawerCode ,
                    FilePath = snapshots[0].ParentContainerName,
                    OldFileSize = totalSize,
                    NewFileSize = 0 ,
                    FileCount = -snapshots.Count
                };

                SizeUpdateTable table = new SizeUpdateTable(Global.SelectedBackupGenerationStorageAccountName);
                table.Add(size);
            }
        }

        /// <summary>
        /// 指定したバージョンに戻す。
        /// </summary>
        /// <param name="file"></param>
        /// <param name="snapshotTime"></param>
        public void RollbackSnapshot(FileDto file, DateTime snapshotTime)
        {
            Blob currentBlob = new Blob(file.ParentContainerName, file.Name);

            if (currentBlob.ExistsWithRetry())
            {
                // Existence of the current blob is checked first. The rest is delegated to the
                // blob's RollbackSnapshot with the given time.
                currentBlob.RollbackSnapshot(snapshotTime);
            }
            else
            {
                throw new NotFoundException(string.Format(Resources.MsgNotFound, currentBlob.Name));
            }
        }

        /// <summary>
        /// スナップショットの内容で最新ファイルを置き換える。
        /// </summary>
        /// <param name="drawer"></param>
        /// <param name="snapshot"></param>
        public void UpgradeSnapshot(DrawerDto drawer , FileDto snapshot)
        {
            // 最新ファイルとスナップショットのサイズを取得
            Blob currentBlob = new Blob(snapshot.ParentContainerName, snapshot.Name);
            Blob snapshotBlob = new Blob(snapshot.ParentContainerName, snapshot.Name, snapshot.SnapshotTime);
            currentBlob.FetchAttributesWithRetry();
            snapshotBlob.FetchAttributesWithRetry();

            long currentFileSize = currentBlob.Size;
            long snapshotFileSize = snapshotBlob.Size;

            // 容量上限チェック
            SizeManager manager = new SizeManager();
            // The snapshot's full size is checked as an addition, with nothing subtracted. A
            // SizeOverException here stops the method before the snapshot replaces anything.
            manager.CheckLimitSize(drawer.CompanyCode, drawer.CabinetCode, snapshotFileSize, 0);

            // スナップショットへ差し替え
            snapshotBlob.UpgradeSnapshot();

            // サイズをキャビネットに加算する。
            DateTime now = DateTime.Now;
            // The row records an addition of one file of the snapshot's size: OldFileSize 0,
            // NewFileSize snapshotFileSize and FileCount 1.
            SizeUpdateEntity size = new SizeUpdateEntity
            {
                PartitionKey = drawer.UniqueKey,
                RowKey = snapshot.ParentContainerName + now.ToString("_yyyyMMddhhmmssfff", DateTimeFormatInfo.InvariantInfo) + "_" + Guid.NewGuid().ToString(),
                Timestamp = now,
                CompanyCode = drawer.CompanyCode,
                CabinetCode = drawer.CabinetCode ,
                DrawerCode = drawer.DrawerCode,
                SubDrawerCode = drawer.SubDrawerCode ,
                FilePath = snapshot.ParentContainerName,
                OldFileSize = 0,
                NewFileSize = snapshotFileSize,
                FileCount = 1
            };

            SizeUpdateTable table = new SizeUpdateTable(Global.SelectedBackupGenerationStorageAccountName);
            table.Add(size);
        }
    }
}
