/*
 * Builds folder and file listings for a drawer in which each folder is a blob container and the
 * folder hierarchy is stored as directory rows, each linking a container name to its parent
 * container within a partition formed from company, cabinet, drawer and sub-drawer codes. Listings
 * join directory rows (subfolders, plus an optional entry that leads back to the parent) with the
 * container's blobs, which are converted to FileDto together with their snapshots. Creating a
 * folder adds a GUID-named container and a directory row, and can also write an operation log. The
 * full tree is built from one partition query that is then walked in memory, while size and count
 * totals query the table once per folder. Every directory table is opened against
 * Global.SelectedBackupGenerationStorageAccountName, so each call reads whichever account that
 * global names at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CloudFileServer.AzureStorage.BlobStorage;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Main.Service.Dto;
using CloudFileServer.Properties;
using CfsUserEntity;
using System.Diagnostics;

namespace CloudFileServer.Main.Service.File
{
    /// <summary>
    /// Holds no state of its own; each method creates its own table and container objects, so calls
    /// are independent and can come in any order.
    /// </summary>
    class FileManager
    {
        /// <summary>
        /// Passes a null path, which skips the path check, so this overload never returns null; it
        /// can still throw NotFoundException through GetDirList.
        /// </summary>
        public List<FileDto> GetFileList(UserDto user, DrawerDto drawer, string containerName, bool flag = true)
        {
            return GetFileListWithPathCheck(user, drawer, containerName, null, flag);
        }

        /// <summary>
        /// Gives the parent-folder entry first, then subfolders by name, then files by name. A
        /// non-null containerPath must equal GetContainerPath's output exactly, in the form
        /// "A/B/C/" (container names, each followed by a slash, with no leading slash), or the
        /// method returns null.
        /// </summary>
        public List<FileDto> GetFileListWithPathCheck(UserDto user, DrawerDto drawer, string containerName, string containerPath, bool flag = true)
        {
            // フォルダのパスを比較して一致しない場合はnull
            if (containerPath != null && containerPath != GetContainerPath(drawer, containerName))
            {
                // Null marks a path mismatch and is kept apart from an empty listing, which is an
                // empty list.
                return null;
            }
            // フォルダ配下のファイル取得
            var container = new BlobContainer(containerName);
            var blobs = container.ListBlobsWithRetry();
            // サブフォルダを取得
            List<FileDto> fileDtos = GetDirList(user, drawer, containerName,flag);
            // OrderByDescending on a bool puts true first, so the single IsParentDir entry comes
            // ahead of the subfolders, which ThenBy sorts by name.
            fileDtos = fileDtos.OrderByDescending(entity => entity.IsParentDir).ThenBy(entity => entity.Name).ToList();
            // ファイル取得
            blobs = blobs.OrderBy(entity => entity.Name).ToArray();
            // Blobs are appended after the sorted folder block, so folders stay above files
            // whatever their names.
            foreach (var blob in blobs)
            {
                FileDto fileDto = ConvertBlobToFileDto(blob, drawer, containerName);
                fileDtos.Add(fileDto);
            }
            return fileDtos;
        }

        /// <summary>
        /// Returns null when the container holds no blob under fileName, and otherwise the same DTO
        /// that listings produce.
        /// </summary>
        public FileDto GetFile(DrawerDto drawer, string containerName, string fileName)
        {
            var container = new BlobContainer(containerName);
            var blob = container.GetBlob(fileName);

            if (blob == null)
            {
                return null;
            }
            return ConvertBlobToFileDto(blob, drawer, containerName);
        }

        /// <summary>
        /// ContainerName comes from the blob's own container, while ParentContainerName is the
        /// container the caller is listing. A non-empty fileNameInDustBox replaces the blob's
        /// display name. UpdateDate is first copied from blob.UpdateDate and then replaced by
        /// blob.Date when that has a value.
        /// </summary>
        public FileDto ConvertBlobToFileDto(Blob blob, DrawerDto drawer, string containerName, string fileNameInDustBox = null)
        {
            var fileDto = new FileDto
            {
                CompanyCode = drawer.CompanyCode,
                CabinetCode = drawer.CabinetCode,
                ContainerName = blob.ContainerName,
                DrawerCode = drawer.DrawerCode,
                SubDrawerCode = drawer.SubDrawerCode,
                ParentContainerName = containerName,
                Name = String.IsNullOrEmpty(fileNameInDustBox) ? blob.DispName : fileNameInDustBox,
                // ダストボックスに保管されている場合、fileNameInDustBoxをダストボックスに移動時に変更している可能性があるので、こちらを利用する
                UpdateUser = blob.User,
                UpdateDate = blob.UpdateDate,
                Size = blob.Size,
                IsLocked = blob.LockUser != null,
                IsFile = true,
                SnapshotTime = blob.SnapshotTime,
                BackupDate = blob.BackupDate,
                LockType = blob.LockTypeEnum,
                LockUser = blob.LockUser,
                LockDate = blob.LockDate,
                LockUserId = blob.LockUserId
            };

            // When Date has a value it wins over UpdateDate and is shifted to local time;
            // ToLocalTime treats a DateTime whose Kind is Unspecified as UTC.
            if (blob.Date != null)
            {
                fileDto.UpdateDate = ((DateTime)blob.Date).ToLocalTime();
            }

            // Snapshots is assigned only when the blob reports snapshots, so callers must allow it
            // to be unset.
            if (blob.HasSnapshot)
            {
                fileDto.Snapshots = new List<FileDto>();
                foreach (var snapshotBlob in blob.Snapshots)
                {
                    // Each snapshot is mapped with the same field rules as the main blob, but the
                    // dust-box name override is not applied, so a snapshot keeps its own display
                    // name.
                    var snapshotDto = new FileDto
                    {
                        CompanyCode = drawer.CompanyCode,
                        CabinetCode = drawer.CabinetCode,
                        ContainerName = snapshotBlob.ContainerName,
                        DrawerCode = drawer.DrawerCode,
                        SubDrawerCode = drawer.SubDrawerCode,
                        ParentContainerName = containerName,
                        Name = snapshotBlob.DispName,
                        UpdateUser = snapshotBlob.User,
                        UpdateDate = snapshotBlob.UpdateDate,
                        Size = snapshotBlob.Size,
                        IsLocked = snapshotBlob.LockUser != null,
                        IsFile = true,
                        SnapshotTime = snapshotBlob.SnapshotTime,
                        BackupDate = snapshotBlob.BackupDate,
                        LockType = snapshotBlob.LockTypeEnum,
                        LockUser = snapshotBlob.LockUser,
                        LockDate = snapshotBlob.LockDate,
                        LockUserId = snapshotBlob.LockUserId
                    };

                    if (snapshotBlob.Date != null)
                    {
                        snapshotDto.UpdateDate = ((DateTime)snapshotBlob.Date).ToLocalTime();
                    }

                    fileDto.Snapshots.Add(snapshotDto);
                }
            }

            return fileDto;
        }

        /// <summary>
        /// Walks up the parent links from currentContainer, one table lookup per level, and
        /// prepends each container name followed by a slash. Example: C's parent is B, B's parent
        /// is A, and A's parent is ROOT_PARENT_CONTAINER; the builder holds "C/", then "B/C/", then
        /// "A/B/C/", and the loop stops. A null currentContainer gives an empty string.
        /// </summary>
        private string GetContainerPath(DrawerDto drawer, string currentContainer)
        {
            StringBuilder sb = new StringBuilder();
            MDirectoryTable dirTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);

            string tgtContainer = currentContainer;

            while (tgtContainer != null && tgtContainer != MDirectoryTable.ROOT_PARENT_CONTAINER)
            {
                // Inserting the slash first and the name second, both at index 0, leaves "name/"
                // at the front of what was built so far.
                sb.Insert(0, "/");
                sb.Insert(0, tgtContainer);
                MDirectoryEntity mDirectoryEntity = dirTable.SearchContainerNameAndParentContainerNameByContainerName_pkey(drawer.CompanyCode, drawer.CabinetCode,
                    drawer.DrawerCode, drawer.SubDrawerCode, tgtContainer).FirstOrDefault();
                // A container with no directory row ends the walk, so the path starts at the
                // highest container found and no error is raised.
                if (mDirectoryEntity == null)
                {
                    tgtContainer = null;
                }
                else
                {
                    tgtContainer = mDirectoryEntity.ParentContainerName;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns the direct subfolders of containerName within the drawer's partition. With flag
        /// set and a folder other than the drawer root, containerName's own row must exist, and an
        /// entry that leads to its parent is put first. With flag false, as in the recursive
        /// totals, there is no parent entry and no existence check.
        /// </summary>
        public List<FileDto> GetDirList(UserDto user, DrawerDto drawer, string containerName, bool flag = true)
        {
            var dirTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
            var directories = dirTable.SearchByPartitionKeyAndParentContainerName(drawer.CompanyCode, drawer.CabinetCode,
                drawer.DrawerCode, drawer.SubDrawerCode, containerName);
            var fileDtos = new List<FileDto>();

            
            // サブフォルダ作成、親フォルダ移動
            if (flag && containerName != drawer.ContainerName)
            {
                // 表示するフォルダが存在しない場合Exceptionをスローする。
                var parentDirs = dirTable.SearchByPartitionKeyAndContainerName(drawer.CompanyCode, drawer.CabinetCode,
                               drawer.DrawerCode, drawer.SubDrawerCode, containerName);
                var parentDir = parentDirs.FirstOrDefault();
                // A folder that is not the drawer root but has no directory row is reported as not
                // found rather than listed as empty.
                if (parentDir == null) throw new NotFoundException(Resources.MsgNotFoundNoTargetName);
                // The parent entry carries only the parent's container name for navigation; its
                // codes and ContainerName are left unset, and it uses the same Size marker as
                // folders.
                fileDtos.Add(new FileDto
                {
                    Name = Resources.GridFilesParentDirectory,
                    IsParentDir = true,
                    ParentContainerName = parentDir.ParentContainerName,
                    Size = Int64.MinValue
                });
            }

            // Folder entries use Int64.MinValue as Size instead of a byte count, and IsFile is not
            // set on them.
            fileDtos.AddRange(directories.Select(entity => new FileDto
            {
                CompanyCode = drawer.CompanyCode,
                CabinetCode = drawer.CabinetCode,
                DrawerCode = drawer.DrawerCode,
                SubDrawerCode = drawer.SubDrawerCode,
                ContainerName = entity.ContainerName,
                ParentContainerName = containerName,
                Name = entity.FolderName,
                Size = Int64.MinValue
            }).ToList());
            return fileDtos;
        }

        /// <summary>
        /// Looks up by container name alone, with no drawer scope, and uses only the first matching
        /// row. Returns null when there is no row.
        /// </summary>
        public FileDto GetDir(string containerName, bool isIncludeDustBox = false)
        {
            var dirTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
            var directories = dirTable.SearchByContainerName(containerName);
            if (directories == null || directories.Count == 0)
            {
                return null;
            }
            else
            {
                if (!isIncludeDustBox)
                {
                    // Unless dust-box folders are requested, a folder whose parent container name
                    // starts with the dust-box prefix is treated as absent and gives null.
                    if (directories[0].ParentContainerName.StartsWith(MDustBoxTable.CONTAINER_PREFIX))
                    {
                        return null;
                    }
                }
                var f1 = new FileDto
                {
                    CompanyCode = directories[0].CompanyCode,
                    CabinetCode = directories[0].CabinetCode,
                    DrawerCode = directories[0].DrawerCode,
                    SubDrawerCode = directories[0].SubDrawerCode,
                    ContainerName = directories[0].ContainerName,
                    ParentContainerName = directories[0].ParentContainerName,
                    Name = directories[0].FolderName,
                    Size = Int64.MinValue
                };
                return f1;
            }
        }

        /// <summary>
        /// Passes a null path, so no operation log is written.
        /// </summary>
        public string CreateFolder(UserDto user, DrawerDto drawer, string parentContainerName, string folderName)
        {
            return CreateFolder(user, drawer, parentContainerName, null, folderName);
        }

        /// <summary>
        /// Creating a folder is idempotent by name: if the parent already holds a folder with this
        /// name, that folder's container name is returned and nothing is created. Otherwise a GUID
        /// becomes both the container name and the RowKey. The operation log is written only when
        /// targetDirPath is non-null, and its time covers the lookup and creation but not the log
        /// write.
        /// </summary>
        public string CreateFolder(UserDto user, DrawerDto drawer, string parentContainerName, string targetDirPath, string folderName)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            var dirTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
            var existDirs = dirTable.SearchByPartitionKeyAndParentContainerNameAndFolderName(drawer.CompanyCode, drawer.CabinetCode, drawer.DrawerCode, drawer.SubDrawerCode, parentContainerName, folderName);
            string newContainerName = null;
            if (existDirs.Count <= 0)
            {
                newContainerName = System.Guid.NewGuid().ToString();
                var newDir = new MDirectoryEntity
                {
                    PartitionKey = GetDirPartitionKey(drawer),
                    RowKey = newContainerName,
                    CompanyCode = drawer.CompanyCode,
                    CabinetCode = drawer.CabinetCode,
                    DrawerCode = drawer.DrawerCode,
                    SubDrawerCode = drawer.SubDrawerCode,
                    ContainerName = newContainerName,
                    ParentContainerName = parentContainerName,
                    TopContainerName = drawer.ContainerName,
                    FolderName = folderName,
                    GarbageFlag = false
                };
                // The container is created before the row is added, so a failure in
                // CreateIfNotExist leaves no directory row that points at a missing container.
                var newDirContainer = new BlobContainer(newContainerName);
                newDirContainer.CreateIfNotExist();
                dirTable.Add(newDir);
            }
            else
            {
                // If duplicate rows exist under the same parent and name, the first one returned
                // decides which container is reused.
                var existDir = existDirs.FirstOrDefault();
                newContainerName = existDir.ContainerName;
            }

            // Stopping here keeps the log insert out of OperationTime, which records
            // ElapsedMilliseconds cast to int.
            if (sw != null && sw.IsRunning) sw.Stop();

            if (targetDirPath != null)
            {
                // The RowKey joins an invariant millisecond timestamp, the user id and a new GUID,
                // so keys in one company partition sort by time and stay unique when the same user
                // logs twice within one millisecond. DirectoryPath adds exactly one slash: "/Docs"
                // or "/Docs/" with folder "New" both give "/Docs/New/".
                DateTime rowKeyTime = DateTime.Now;
                var operationEntity = new LogOperationEntity
                {
                    PartitionKey = user.CompanyCode,
                    RowKey = rowKeyTime.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_" + user.Id + "_" + Guid.NewGuid().ToString(),
                    CompanyCode = user.CompanyCode,
                    UserId = user.Id,
                    UserName = user.Name,
                    SessionId = user.SessionId,
                    OperationCode = (int)CloudFileServer.Data.logOperationOperationCode.CreateFolder,
                    OperationTime = (int)sw.ElapsedMilliseconds,
                    CabinetCode = drawer.CabinetCode,
                    DrawerCode = drawer.DrawerCode,
                    SubDrawerCode = drawer.SubDrawerCode,
                    DirectoryPath = targetDirPath.EndsWith("/")
                        ? targetDirPath + folderName + "/"
                        : targetDirPath + "/" + folderName +
                          "/",
                    FileName = folderName,
                    LogTimestamp = rowKeyTime
                };

                var operationEntityTable = new LogOperationTable(null);
                //操作ログをInsertする。
                operationEntityTable.Add(operationEntity);
            }

            return newContainerName;
        }

        /// <summary>
        /// Joins the codes with underscores, for example "C1_K2_D3", and adds "_S4" when a
        /// sub-drawer code is present. Only null is skipped, so an empty sub-drawer code still
        /// leaves a trailing underscore.
        /// </summary>
        private string GetDirPartitionKey(DrawerDto drawer)
        {
            StringBuilder sb = new StringBuilder(drawer.CompanyCode);
            sb.Append("_").Append(drawer.CabinetCode);
            sb.Append("_").Append(drawer.DrawerCode);
            if (drawer.SubDrawerCode != null) sb.Append("_").Append(drawer.SubDrawerCode);
            return sb.ToString();
        }

        /// <summary>
        /// Adds the container's own total to the totals of all subfolders, found recursively
        /// through GetDirList with flag false so no parent entry is counted. This costs one table
        /// query and one container call per folder at every depth, and the result is a long.
        /// </summary>
        public long GetTotalFileSize(UserDto user, DrawerDto drawer, string containerName)
        {
            long size = 0;
            var container = new BlobContainer(containerName);
            size += container.GetTotalSize();

            List<FileDto> fileDtos = GetDirList(user, drawer, containerName, false);
            foreach (var fileDto in fileDtos)
            {
                size += GetTotalFileSize(user, drawer, fileDto.ContainerName);
            }
            return size;
        }
        /// <summary>
        /// Uses the same recursion as GetTotalFileSize but counts files, summing them in an int.
        /// </summary>
        public int GetFileCount(UserDto user, DrawerDto drawer, string containerName)
        {
            int count = 0;
            var container = new BlobContainer(containerName);
            count += container.GetFileCount();

            List<FileDto> fileDtos = GetDirList(user, drawer, containerName, false);
            foreach (var fileDto in fileDtos)
            {
                count += GetFileCount(user, drawer, fileDto.ContainerName);
            }
            return count;
        }

        /// <summary>
        /// A null containerPath is accepted as valid. Any other value must match GetContainerPath's
        /// "A/B/C/" form exactly, including the trailing slash.
        /// </summary>
        public bool ExistsDirPath(DrawerDto drawer, string containerName, string containerPath)
        {
            if (containerPath != null)
            {
                string tmpContainerPath = GetContainerPath(drawer, containerName);
                if (tmpContainerPath != containerPath)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the whole folder tree of the drawer from one partition query. The root entry is
        /// named after the sub-drawer when a sub-drawer code is set and after the drawer otherwise,
        /// with Path "" and ContainerPath "/". Children of the drawer's container form the first
        /// level, and MakeSubDrawerList fills deeper levels from the same in-memory list.
        /// </summary>
        public List<FolderDto> GetFolderList(DrawerDto drawer)
        {
            MDirectoryTable dirTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
            var mDirectoryEntities = dirTable.SearchFolderNameAndContainerNameAndParentContainerNameByPartitionKey(drawer.CompanyCode, drawer.CabinetCode,
                    drawer.DrawerCode, drawer.SubDrawerCode);

            // Sorting once before filtering is enough, because Where keeps the order, so every
            // level comes out sorted by FolderName. CompareTo uses the current culture.
            mDirectoryEntities.Sort((e1, e2) =>
            {
                return e1.FolderName.CompareTo(e2.FolderName);
            });
            var rootEntities = mDirectoryEntities.Where(entity => entity.ParentContainerName == drawer.ContainerName).ToList();

            List<FolderDto> result = new List<FolderDto>();
            result.Add(new FolderDto
            {
                CompanyCode = drawer.CompanyCode,
                CabinetCode = drawer.CabinetCode,
                Name = string.IsNullOrEmpty(drawer.SubDrawerCode) ? drawer.DrawerName : drawer.SubDrawerName,
                DrawerCode = drawer.DrawerCode,
                DrawerName = drawer.DrawerName,
                SubDrawerCode = drawer.SubDrawerCode,
                SubDrawerName = drawer.SubDrawerName,
                ContainerName = drawer.ContainerName,
                ParentContainerName = null,
                Path = "",
                ContainerPath = "/",
            });

            // The root's SubFolders is assigned only when the drawer has top-level folders;
            // otherwise it is returned unset.
            if (rootEntities == null || rootEntities.Count() == 0)
            {
                return result;
            }
            else
            {
                result[0].SubFolders = new List<FolderDto>();
                // First-level paths start from the root: folder "Docs" in container c1 gets Path
                // "/Docs" and ContainerPath "/c1/".
                result[0].SubFolders.AddRange(rootEntities.Select(entity => new FolderDto
                {
                    CompanyCode = drawer.CompanyCode,
                    CabinetCode = drawer.CabinetCode,
                    Name = entity.FolderName,
                    DrawerCode = drawer.DrawerCode,
                    DrawerName = drawer.DrawerName,
                    SubDrawerCode = drawer.SubDrawerCode,
                    SubDrawerName = drawer.SubDrawerName,
                    ContainerName = entity.ContainerName,
                    ParentContainerName = entity.ParentContainerName,
                    Path = "/" + entity.FolderName,
                    ContainerPath = "/" + entity.ContainerName + "/",
                }).ToList());

                foreach (var subFolder in result[0].SubFolders)
                {
                    subFolder.SubFolders = MakeSubDrawerList(drawer, subFolder.ContainerName, subFolder.Path, subFolder.ContainerPath, mDirectoryEntities);
                }
                return result;
            }
        }

        /// <summary>
        /// Recursively selects the entities whose parent is parentContainerName and extends both
        /// paths. Example: under Path "/Docs" and ContainerPath "/c1/", child "Reports" in
        /// container c2 gets "/Docs/Reports" and "/c1/c2/". Each call scans the full list, and a
        /// folder without children gets null rather than an empty list.
        /// </summary>
        private List<FolderDto> MakeSubDrawerList(DrawerDto drawer, string parentContainerName, string path, string containerPath, List<MDirectoryEntity> entities)
        {
            var subEntities = entities.Where(entity => entity.ParentContainerName == parentContainerName).ToList();

            if (subEntities == null || subEntities.Count() == 0)
            {
                return null;
            }
            else
            {
                List<FolderDto> subFolders = new List<FolderDto>();
                subFolders.AddRange(subEntities.Select(entity => new FolderDto
                {
                    CompanyCode = drawer.CompanyCode,
                    CabinetCode = drawer.CabinetCode,
                    Name = entity.FolderName,
                    DrawerCode = drawer.DrawerCode,
                    DrawerName = drawer.DrawerName,
                    SubDrawerCode = drawer.SubDrawerCode,
                    SubDrawerName = drawer.SubDrawerName,
                    ContainerName = entity.ContainerName,
                    ParentContainerName = entity.ParentContainerName,
                    Path = path + "/" + entity.FolderName,
                    ContainerPath = containerPath + entity.ContainerName + "/",
                }).ToList());

                foreach (var subFolder in subFolders)
                {
                    subFolder.SubFolders = MakeSubDrawerList(drawer, subFolder.ContainerName, subFolder.Path,  subFolder.ContainerPath, entities);
                }
                return subFolders;
            }
        }

        /// <summary>
        /// フォルダ一覧取得
        /// </summary>
        /// <param name="drawer"></param>
        /// <param name="containerName"></param>
        /// <returns>サブフォルダ一覧</returns>
        public List<FolderDto> GetFolderList(UserDto user, DrawerDto drawer, string containerName, bool flag = true)
        {
            // Returns one level only: a root entry named after the drawer or sub-drawer, whose
            // SubFolders holds the direct children of containerName, even when containerName is a
            // deeper folder. Unlike the whole-tree overload, a child's ContainerPath here is
            // "container/" with no leading slash, and no parent entry is added.
            var dirTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
            var directories = dirTable.SearchByPartitionKeyAndParentContainerName(drawer.CompanyCode, drawer.CabinetCode,
                drawer.DrawerCode, drawer.SubDrawerCode, containerName);
            List<FolderDto> folders = new List<FolderDto>();

            // サブフォルダ作成、親フォルダ移動
            if (flag && containerName != drawer.ContainerName)
            {
                // 表示するフォルダが存在しない場合Exceptionをスローする。
                var parentDirs = dirTable.SearchByPartitionKeyAndContainerName(drawer.CompanyCode, drawer.CabinetCode,
                               drawer.DrawerCode, drawer.SubDrawerCode, containerName);
                var parentDir = parentDirs.FirstOrDefault();
                // With flag set, a folder other than the drawer root that has no directory row
                // raises NotFoundException, as in GetDirList.
                if (parentDir == null) throw new NotFoundException(Resources.MsgNotFoundNoTargetName);
            }

            folders.Add(new FolderDto
            {
                CompanyCode = drawer.CompanyCode,
                CabinetCode = drawer.CabinetCode,
                Name = string.IsNullOrEmpty(drawer.SubDrawerCode) ? drawer.DrawerName : drawer.SubDrawerName,
                DrawerCode = drawer.DrawerCode,
                DrawerName = drawer.DrawerName,
                SubDrawerCode = drawer.SubDrawerCode,
                SubDrawerName = drawer.SubDrawerName,
                ContainerName = drawer.ContainerName,
                ParentContainerName = null,
                Path = "",
                ContainerPath = "/",
            });
            folders[0].SubFolders = new List<FolderDto>();
            folders[0].SubFolders.AddRange(directories.Select(entity => new FolderDto
            {
                CompanyCode = drawer.CompanyCode,
                CabinetCode = drawer.CabinetCode,
                DrawerCode = drawer.DrawerCode,
                DrawerName = drawer.DrawerName,
                SubDrawerCode = drawer.SubDrawerCode,
                SubDrawerName = drawer.SubDrawerName,
                ContainerName = entity.ContainerName,
                ParentContainerName = containerName,
                Name = entity.FolderName,
                Path = "/" + entity.FolderName,
                ContainerPath = entity.ContainerName + "/",
            }).ToList());
            return folders;
        }

        /// <summary>
        /// フォルダ一覧を取得、名前順にソートする。
        /// </summary>
        /// <param name="user">ログインユーザー情報</param>
        /// <param name="drawer">引出し情報</param>
        /// <param name="containerName">対象フォルダ名</param>
        /// <param name="flag">呼び出し元画面が移動/コピー画面か？ true:違う/false:同じ</param>
        /// <returns>フォルダ一覧</returns>
        public List<FolderDto> GetFolderListAndSort(UserDto user, DrawerDto drawer, string containerName, bool flag = true)
        {
            // Passes flag on, so a missing non-root folder raises NotFoundException before any
            // sorting takes place.
            List<FolderDto> folderDtos = GetFolderList(user, drawer, containerName, flag);
            // The top-level list holds just the drawer root entry, so the subfolders under it are
            // sorted by name as well.
            folderDtos = folderDtos.OrderBy(entity => entity.Name).ToList();
            // The four-argument GetFolderList always assigns SubFolders, possibly as an empty
            // list, so this OrderBy never sees null.
            folderDtos[0].SubFolders = folderDtos[0].SubFolders.OrderBy(entity => entity.Name).ToList();
            return folderDtos;
        }

        /// <summary>
        /// フォルダ/ファイル一覧を取得、名前順にソートする。
        /// </summary>
        /// <param name="user">ログインユーザー情報</param>
        /// <param name="drawer">引出し情報</param>
        /// <param name="containerName">対象フォルダ名</param>
        /// <param name="flag">呼び出し元画面がファイルビューか？ true:ファイルビュー/false:ファイルビュー以外</param>
        /// <returns>フォルダ/ファイル一覧</returns>
        public List<FileDto> GetDirListAndSort(UserDto user, DrawerDto drawer, string containerName, bool flag = true)
        {
            // Gives folders only, with the parent entry (when flag adds one) first and subfolders
            // by name after it, which is the folder part of GetFileListWithPathCheck's ordering.
            List<FileDto> fileDtos = GetDirList(user, drawer, containerName, flag);
            fileDtos = fileDtos.OrderByDescending(entity => entity.IsParentDir).ThenBy(entity => entity.Name).ToList();
            return fileDtos;
        }
    }
}
