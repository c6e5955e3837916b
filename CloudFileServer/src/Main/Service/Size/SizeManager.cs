/*
 * Computes and enforces storage quotas for company and cabinet uploads. The check methods read a
 * configured limit and a current usage row from table storage. They throw SizeOverException when
 * usage, minus the bytes being replaced and plus the bytes being added, exceeds that limit. A
 * limit of zero or a missing row means no check. The Get...FileSize methods produce those added
 * and replaced byte counts by sizing blobs and walking folder rows in the directory table
 * recursively. The local check compares a byte count with a drive's free space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CfsUserEntity;
using CloudFileServer.Main.Service.File;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Properties;
using CloudFileServer.Main.Service.Dto;
using CloudFileServer.AzureStorage.BlobStorage;
using System.IO;
using CloudFileServer.Lib.Logger;

namespace CloudFileServer.Main.Service.Size
{
    public class SizeManager
    {
        /// <summary>
        /// Byte multipliers. Company limits are stored in gigabytes and cabinet limits in
        /// megabytes, so both are scaled to bytes before they are compared with usage.
        /// </summary>
        private const long KB = 1024;
        private const long MB = KB * 1024;
        private const long GB = MB * 1024;
        /// <summary>
        /// Used only by the tree-based GetSubtractionFileSize, to list the contents of a cloud
        /// folder's container.
        /// </summary>
        private FileManager fileManager;

        public SizeManager()
        {
            fileManager = new FileManager();
        }

        /// <summary>
        /// Acquire the currently used space of the specified cabinet
        /// </summary>
        /// <param name="companyCode"></param>
        /// <param name="cabinetCode"></param>
        /// <returns></returns>
        public long GetCabinetUsedSize(string companyCode, string cabinetCode)
        {
            SizeCabinetTable table = new SizeCabinetTable(Global.SelectedBackupGenerationStorageAccountName);
            List<SizeCabinetEntity> sizeCabinets = table.Search(companyCode, cabinetCode);
            SizeCabinetEntity result = sizeCabinets.FirstOrDefault();

            // Only the first matching usage row is read. With no row the cabinet counts as using 0
            // bytes.
            if (result != null) return result.UsedSize;

            return 0;
        }

        /// <summary>
        /// Check the free space of the local machine
        /// </summary>
        /// <param name="driveName"></param>
        /// <param name="addtionSize"></param>
        public void CheckLocalAvailableFreeSpace(string driveName , long addtionSize)
        {
            DriveInfo driveInfo = null ;

            try
            {
                driveInfo = new DriveInfo(driveName);
            }
            catch (ArgumentException)
            {
                // チェック不要（ドライブ文字が取れない場合はスキップする）
                Logger.SendDebugLog("****ローカル空き容量チェック****", string.Format("ドライブ文字が取得できないためスキップ（{0}）", driveName));
                return;
            }
            // Equality also fails: with 500 bytes free, adding exactly 500 bytes throws, so the
            // addition must leave at least one byte free.
            if (driveInfo.AvailableFreeSpace <= addtionSize)
            {
                throw new SizeOverException(Resources.MsgLocalFreeSpaceShortage);
            }
        }

        /// <summary>
        /// Check the limit size of the cabinet.
        /// </summary>
        /// <param name="cabinetCode"></param>
        public void CheckLimitSize(string companyCode , string cabinetCode, long additionSize, long subtractionSize)
        {
            // The company is checked before the cabinet, so when both are over, the company
            // message is the one raised. Neither check writes anything.
            CheckLimitSizeCompany(companyCode, additionSize, subtractionSize);
            CheckLimitSizeCabinet(companyCode, cabinetCode, additionSize, subtractionSize);
        }
		
        /// <summary>
        /// Check the limit size of the Company.
        /// </summary>
        /// <param name="companyCode"></param>
        public void CheckLimitSizeCompany(string companyCode, long additionSize, long subtractionSize)
        {
            // Acquire the maximum capacity of the company
            MCompanyTable mTable = new MCompanyTable(Global.SelectedBackupGenerationStorageAccountName);
            MCompanyEntity mcompany = mTable.Search(companyCode).FirstOrDefault();
            long limitSize = 0;
            // LimitSize is in gigabytes: a value of 10 gives 10 * 1073741824 = 10737418240 bytes.
            // A missing company row leaves 0, and the check is skipped.
            if (mcompany != null) limitSize = mcompany.LimitSize * GB;

            // Limit size is 0, unlimited
            if (limitSize == 0) return;

            // 現在使用中の容量を取得
            SizeCompanyTable sTable = new SizeCompanyTable(Global.SelectedBackupGenerationStorageAccountName);
            SizeCompanyEntity companySize = sTable.Search(companyCode).FirstOrDefault();
            long usedSize = 0;
            if (companySize != null) usedSize = companySize.UsedSize;

            // 使用中の容量に増減分を加えたサイズが上限値を超過しているかをチェック
            bool isWithinLimit = (usedSize - subtractionSize + additionSize <= limitSize);
            if (!isWithinLimit) throw new SizeOverException(Resources.MsgCompanyLimitSizeOver);
        }

        public void CheckLimitSizeCabinet(string companyCode, string cabinetCode, long additionSize, long subtractionSize)
        {
            // Acquire the maximum capacity of the cabinet
            MCabinetTable mTable = new MCabinetTable(Global.SelectedBackupGenerationStorageAccountName);
            MCabinetEntity cabinet = mTable.Search(companyCode, cabinetCode).FirstOrDefault();
            long limitSize = 0;
            // Cabinet limits are in megabytes: 500 becomes 524288000 bytes.
            if (cabinet != null) limitSize = cabinet.LimitSize * MB;

            // Limit size is 0, unlimited
            if (limitSize == 0) return;

            // 現在使用中の容量を取得
            long usedSize = GetCabinetUsedSize(companyCode, cabinetCode);

            // 使用中の容量に増減分を加えたサイズが上限値を超過しているかをチェック
            bool isWithinLimit = (usedSize - subtractionSize + additionSize <= limitSize);
            if (!isWithinLimit) throw new SizeOverException(Resources.MsgCabinetLimitSizeOver);
        }

        /// <summary>
        /// 追加されるファイルサイズを取得する。
        /// </summary>
        /// <param name="drawer"></param>
        /// <param name="files"></param>
        /// <returns></returns>
        public long GetAdditionFileSize(UserDto user , DrawerDto drawer, List<FileDto> files)
        {
            // Sums the bytes that the listed files and folders would add. A file counts the
            // current size of its blob in ParentContainerName, and a missing blob adds nothing.
            // Parent-directory entries are skipped.
            long addtionSize = 0;
            foreach (FileDto dto in files)
            {
                string fileName = dto.Name;
                if (dto.IsFile)
                {
                    Blob blob = new Blob(dto.ParentContainerName, fileName);
                    if (blob.ExistsWithRetry())
                    {
						blob.FetchAttributesWithRetry();
						addtionSize += blob.Size;
					}
                }
                else if (!dto.IsParentDir)
                {
                    // Check the sub folder existence
                    MDirectoryTable mTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                    // A folder is found by its name under its parent container. If no directory
                    // row matches, it contributes nothing.
                    List<MDirectoryEntity> entities = mTable.SearchByPartitionKeyAndParentContainerNameAndFolderName(dto.CompanyCode, dto.CabinetCode, dto.DrawerCode, dto.SubDrawerCode, dto.ParentContainerName, fileName);

                    // Acquire the sub folder information
                    if (entities.Count > 0)
                    {
                        MDirectoryEntity parentEntity = entities.FirstOrDefault();

                        // Acquire the sub folder size
                        BlobContainer subBlobContainer = new BlobContainer(parentEntity.ContainerName);
                        // The folder's own container total covers the files directly in it.
                        // Subfolders live in their own containers and are added by the recursion
                        // below.
                        addtionSize += subBlobContainer.GetTotalSize();

                        // Acquire the sub folder information
                        entities = mTable.SearchByPartitionKeyAndParentContainerName(dto.CompanyCode, dto.CabinetCode, dto.DrawerCode, dto.SubDrawerCode, dto.ContainerName);
                        if (entities != null && entities.Count > 0)
                        {
                            List<FileDto> childFiles = new List<FileDto>();
                            foreach (MDirectoryEntity childEntity in entities)
                            {
                                // Children are built as folders only (IsFile false), so the
                                // recursive call sizes each child's container and descends
                                // further. Recursion stops when no directory row lists the current
                                // container as its parent.
                                FileDto childDto = new FileDto
                                {
                                    Name = childEntity.FolderName,
                                    CompanyCode = dto.CompanyCode,
                                    CabinetCode = dto.CabinetCode,
                                    DrawerCode = dto.DrawerCode,
                                    SubDrawerCode = dto.SubDrawerCode,
                                    ContainerName = childEntity.ContainerName,
                                    ParentContainerName = childEntity.ParentContainerName,
                                    IsFile = false,
                                    IsParentDir = false
                                };
                                childFiles.Add(childDto);
                            }

                            // The children carry the parent's company, cabinet and drawer codes,
                            // so the recursive call searches the same partition.
                            addtionSize += GetAdditionFileSize(user, drawer, childFiles);
                        }
                    }
                }
            }

            return addtionSize;
        }

        /// <summary>
        /// Acquire the file size of deleting
        /// </summary>
        /// <param name="drawer"></param>
        /// <param name="files"></param>
        /// <param name="targetContainerName"></param>
        /// <returns></returns>
        public long GetSubtractionFileSize(UserDto user , DrawerDto drawer , List<FileDto> files , string targetContainerName)
        {
            // Sums the bytes that already exist at the destination and would be replaced. Files
            // are sized from targetContainerName, not from the entry's own container, so only
            // names already present there count.
            long subtractionSize = 0;
            foreach (FileDto dto in files)
            {
                string fileName = dto.Name;
                if (dto.IsFile)
                {
                    Blob blob = new Blob(targetContainerName, fileName);
                    if (blob.ExistsWithRetry())
                    {
                        blob.FetchAttributesWithRetry();
                        subtractionSize += blob.Size;
                    }
                }
                else if (!dto.IsParentDir)
                {
                    // Check the sub folder existence
                    MDirectoryTable mTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                    // Unlike the addition walk, the lookup keys here come from the drawer, not
                    // from each entry.
                    List<MDirectoryEntity> entities = mTable.SearchByPartitionKeyAndParentContainerNameAndFolderName(drawer.CompanyCode, drawer.CabinetCode, drawer.DrawerCode, drawer.SubDrawerCode, targetContainerName, fileName);

                    // Acquire the sub folder information
                    if (entities.Count > 0)
                    {
                        MDirectoryEntity parentEntity = entities.FirstOrDefault();
                        // Recurses over the cloud folder's listing from FileManager, with the
                        // folder's container as the new target. Each level needs a matching
                        // directory row, or that branch stops there.
                        subtractionSize += GetSubtractionFileSize(user , drawer, fileManager.GetFileList(user, drawer, parentEntity.ContainerName, true), parentEntity.ContainerName);
                    }
                }
            }

            return subtractionSize;
        }

        /// <summary>
        /// 指定したローカルパスに対応する、置き換えられるファイルのサイズを取得する。
        /// </summary>
        /// <param name="paths"></param>
        /// <param name="targetContainerName"></param>
        /// <returns></returns>
        public long GetSubtractionFileSize(string[] paths, string targetContainerName)
        {
            // Local-path variant. Each local file is matched by name against a blob in the target
            // container, and each local folder against a directory row there. Only entries present
            // both locally and in the cloud add their cloud size.
            long subtractionSize = 0;
            foreach (string path in paths)
            {
                // Example: C:\work\a.txt yields a.txt, which is then looked up as a blob name in
                // targetContainerName.
                string fileName = System.IO.Path.GetFileName(path);
                if (System.IO.File.Exists(path))
                {
                    Blob blob = new Blob(targetContainerName, fileName);
                    if (blob.ExistsWithRetry())
                    {
                        blob.FetchAttributesWithRetry();
                        subtractionSize += blob.Size;
                    }
                }
                else if (System.IO.Directory.Exists(path))
                {
                    MDirectoryTable mTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                    List<MDirectoryEntity> entities = mTable.Search(targetContainerName , fileName);
                    if (entities.Count > 0)
                    {
                        MDirectoryEntity mEntity = entities.FirstOrDefault();
                        // Recurses on the local folder's immediate entries against the matching
                        // cloud folder's container. Deeper subfolders are reached by further
                        // recursion, not by an all-directories search.
                        subtractionSize += GetSubtractionFileSize(Directory.GetFileSystemEntries(path, "*", System.IO.SearchOption.TopDirectoryOnly), mEntity.ContainerName);
                    }
                }
            }
            return subtractionSize;
        }
    }
}
