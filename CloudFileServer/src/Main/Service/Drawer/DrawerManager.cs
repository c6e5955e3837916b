/*
 * Manages drawers, and one level of sub-drawers under them, inside a cabinet. Each drawer is
 * stored as Azure table rows plus one blob container. Creating, deleting and renaming each first
 * pass CheckCabinetOwner; when it fails, it shows a warning, removes the cabinet from the login
 * user's cabinet codes and clears the cabinet's owner flag. Creation writes a drawer row, a root
 * directory row, optional permission rows copied from another drawer, and log rows. Deletion
 * checks that the drawer is empty, hands its dust-box rows to a deletion step, then removes table
 * rows and containers. Listing gives owners every drawer and gives other users only the drawers
 * they are permitted, with write rights merged.
 */
using System.Data.Services.Client;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Microsoft.WindowsAzure.Storage.Table;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.AzureStorage.BlobStorage;
using NorvaBex.Lib.MessageBox;
using CfsUserEntity;
using CloudFileServer.Data;
using CloudFileServer.Main.Service.Dto;

namespace CloudFileServer.Main.Service.Drawer
{
    ///
    /// ドロア管理
    /// 
    class DrawerManager
    {

        /// 
        /// ドロア管理情報登録
        /// 
        public void CreateDrawer(UserDto user, CabinetDto cabinet, DrawerDto parentDrawer, string name,DrawerDto permissionReferenceDrawer)
        {
            // A non-owner stops here with no container or row created; CheckCabinetOwner has
            // already warned and updated the login user state.
            if (!CheckCabinetOwner(user, cabinet))
            {
                return;
            }

            // The new GUID becomes the drawer code of a top-level drawer, or the sub-drawer code
            // when a parent is given.
            var newDrawerCode = Guid.NewGuid().ToString();
            // Produces cabinet code, the optional parent drawer code, then the new code, joined by
            // "_". For example, "C1_D1_N" is a sub-drawer of D1 and "C1_N" is a top-level drawer.
            var rowKey = GetRowKey(cabinet, parentDrawer, newDrawerCode);
            var containerName = user.CompanyCode + rowKey;
            // Hashing company code plus row key ties the container name to the drawer's position
            // rather than to its display name, so renaming never moves the container.
            containerName = CfsCommon.Lib.Hash.HashStringBySha1(containerName);

            string drawerCode, subDrawerCode, drawerName, subDrawerName;
            // A sub-drawer row stores the parent's code and name in the drawer columns and its own
            // in the sub-drawer columns. A top-level row leaves the sub-drawer columns null, which
            // is how every listing and count method tells parents from children.
            if (parentDrawer != null)
            {
                drawerCode = parentDrawer.DrawerCode;
                subDrawerCode = newDrawerCode;
                drawerName = parentDrawer.DrawerName;
                subDrawerName = name;
            }
            else
            {
                drawerCode = newDrawerCode;
                subDrawerCode = null;
                drawerName = name;
                subDrawerName = null;
            }

            var drawerEntity = new MDrawerEntity
            {
                PartitionKey = user.CompanyCode,
                RowKey = rowKey,
                CompanyCode = user.CompanyCode,
                CabinetCode = cabinet.Code,
                DrawerCode = drawerCode,
                SubDrawerCode = subDrawerCode,
                ContainerName = containerName,
                DrawerName = drawerName,
                SubDrawerName = subDrawerName,
            };
            // The blob container is created before any table row is written.
            var blobContainer = new BlobContainer(containerName);
            blobContainer.CreateIfNotExist();

            var drawerTable = new MDrawerTable(Global.SelectedBackupGenerationStorageAccountName);
            drawerTable.Add(drawerEntity);

            // This row is the drawer's top folder. Its row key, ContainerName and TopContainerName
            // are all the drawer's container, and its parent is the ROOT_PARENT_CONTAINER marker.
            // IsDeletableDrawer later looks for directory rows whose parent is this container.
            var directoryEntity = new MDirectoryEntity
            {
                PartitionKey = GetDirPartitionKey(user, cabinet, parentDrawer, newDrawerCode),
                RowKey = containerName,
                CompanyCode = user.CompanyCode,
                CabinetCode = cabinet.Code,
                DrawerCode = drawerCode,
                SubDrawerCode = subDrawerCode,
                ContainerName = containerName,
                ParentContainerName = MDirectoryTable.ROOT_PARENT_CONTAINER,
                TopContainerName = containerName,
                FolderName = name,
                GarbageFlag = false,
            };

            var directoryTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
            directoryTable.Add(directoryEntity);

            List<AuthDrawerEntity> list = null;
            // When a reference drawer is given, each of its permission rows is copied to the new
            // drawer. The copy keeps the row key, group, user, read/write flags and group type,
            // but takes the new drawer's partition key and codes.
            if (permissionReferenceDrawer != null)
            {
                var authDrawerTable = new AuthDrawerTable(Global.SelectedBackupGenerationStorageAccountName);
                list = authDrawerTable.Search(user.CompanyCode, cabinet.Code, permissionReferenceDrawer.DrawerCode, permissionReferenceDrawer.SubDrawerCode);

                var list2 = new List<AuthDrawerEntity>();
                // Partition key is company_cabinet_drawer, with _subdrawer appended for a
                // sub-drawer. For example, company K1, cabinet C1, parent D1 and new code N give
                // "K1_C1_D1_N".
                var partitionKey = new StringBuilder();
                partitionKey.Append(user.CompanyCode);
                partitionKey.Append("_");
                partitionKey.Append(cabinet.Code);
                partitionKey.Append("_");
                partitionKey.Append(drawerEntity.DrawerCode);
                if (drawerEntity.SubDrawerCode != null)
                {
                    partitionKey.Append("_");
                    partitionKey.Append(drawerEntity.SubDrawerCode);
                }

                foreach (var p in list)
                {
                    var authDrawer = new AuthDrawerEntity()
                    {
                        PartitionKey = partitionKey.ToString(),
                        RowKey = p.RowKey,
                        CompanyCode = user.CompanyCode,
                        CabinetCode = cabinet.Code,
                        DrawerCode = drawerEntity.DrawerCode,
                        SubDrawerCode = drawerEntity.SubDrawerCode,
                        GroupCode = p.GroupCode,
                        UserId = p.UserId,
                        Read = p.Read,
                        Write = p.Write,
                        GroupType = p.GroupType,
                    };
                    list2.Add(authDrawer);
                }
                var newAuthDrawerTable = new AuthDrawerTable(Global.SelectedBackupGenerationStorageAccountName);
                // All copied permission rows are written in one Add call on a fresh table
                // instance.
                newAuthDrawerTable.Add(list2);
            }


            // The operation code records whether permissions were copied. The logged value is the
            // new name, or "Parent/Name" for a sub-drawer.
            var operationCode = permissionReferenceDrawer != null ? logManagementOperationCode.DrawerReferenceAdd : logManagementOperationCode.DrawerAdd;
            AddLogManagement(user, cabinet.Code, drawerCode, subDrawerCode, operationCode,
                parentDrawer == null ? name : string.Format("{0}/{1}", parentDrawer.DrawerName, name));

            // list is set only when permissions were copied. In that case the drawer add log is
            // followed by one log row per distinct group code and one per user-level permission
            // row.
            if (list != null)
            {
                // Rows with a group code are group permissions; rows with a null group code are
                // treated as per-user permissions.
                var groups = list.Where(entity => entity.GroupCode != null).ToList();
                var groupCodes = groups.Select(entity => entity.GroupCode).Distinct().ToList();
                var users = list.Where(entity => entity.GroupCode == null).ToList();

                if (groupCodes != null)
                {
                    foreach (var groupCode in groupCodes)
                    {
                        // A group's logged right comes from the first copied row with that group
                        // code: "Write" when its Write flag is set, otherwise "Read".
                        var g = list.Where(e => e.GroupCode == groupCode).FirstOrDefault();
                        AddLogManagement(user.CompanyCode, user.Id, user.Name, cabinet.Code,
                            groupCode, user.SessionId,
                            logManagementOperationCode.AuthDrawerGroupAdd, drawerEntity.DrawerCode, drawerEntity.SubDrawerCode, true,
                            logManagementErrorCode.Succeed, null,
                            (g != null && g.Write ? "Write" : "Read"));
                    }
                }

                if (users != null && users.Count > 0)
                {
                    foreach (var u in users)
                    {
                        AddLogManagement(user.CompanyCode, user.Id, user.Name, cabinet.Code,
                            null, user.SessionId,
                            logManagementOperationCode.AuthDrawerUserAdd, drawerEntity.DrawerCode, drawerEntity.SubDrawerCode, true,
                            logManagementErrorCode.Succeed, u.UserId, (u.Write ? "Write" : "Read"));
                    }
                }

            }
        }

        /// <summary>
        /// Builds the drawer-table row key: cabinet code, parent drawer code if any, then the new
        /// code, joined by "_". GetAuthDrawerList rebuilds keys of this same shape from permission
        /// rows to find the matching drawer rows.
        /// </summary>
        private string GetRowKey(CabinetDto cabinet, DrawerDto drawer, string newDrawerCode)
        {
            var code = new StringBuilder(cabinet.Code);
            if (drawer != null)
            code.Append("_").Append(drawer.DrawerCode);
            code.Append("_").Append(newDrawerCode);
            return code.ToString();
        }
        /// <summary>
        /// Uses the GetRowKey shape prefixed with the company code, for example "K1_C1_D1_N". It
        /// becomes the partition key of the drawer's root directory row.
        /// </summary>
        private string GetDirPartitionKey(UserDto user, CabinetDto cabinet, DrawerDto drawer, string newDrawerCode)
        {
            var code = new StringBuilder(user.CompanyCode);
            code.Append("_").Append(cabinet.Code);
            if (drawer != null)
                code.Append("_").Append(drawer.DrawerCode);
            code.Append("_").Append(newDrawerCode);
            return code.ToString();
        }

        ///
        /// ドロア管理情報取得
        /// 
        public List<DrawerDto> GetDrawerList(UserDto user, CabinetDto cabinet)
        {
            // 対象キャビネットの権限情報を取得
            var authCabinetTable = new AuthCabinetTable(Global.SelectedBackupGenerationStorageAccountName);
            // A cabinet permission row for this user counts as ownership, here and in
            // CheckCabinetOwner. Only its existence is tested, through the first row.
            var list = authCabinetTable.Search(user.CompanyCode, user.Id, cabinet.Code);
            var authCabinetEntity = list.FirstOrDefault();

            // ユーザがオーナー以外
            if (authCabinetEntity == null)
            {
                // 権限のあるドロア情報を取得
                return GetAuthDrawerList(user, cabinet);
            }
            // 対象キャビネットのオーナー(全ドロアにアクセス可)
            else
            {
                // 対象キャビネットの全ドロアを取得
                return GetAllDrawerList(user, cabinet);
            }
        }

        ///
        /// 全ドロアのドロア情報取得
        ///
        private List<DrawerDto> GetAllDrawerList(UserDto user, CabinetDto cabinet)
        {
            // ドロア情報を取得
            var tbl1 = new MDrawerTable(Global.SelectedBackupGenerationStorageAccountName);
            // One search by company and cabinet returns both parents and sub-drawers; a null
            // SubDrawerCode marks a parent.
            var drawer = tbl1.Search(user.CompanyCode, cabinet.Code);
            var parentEntities = drawer.Where(entity => entity.SubDrawerCode == null).ToList();
            var childEntities = drawer.Where(entity => entity.SubDrawerCode != null).ToList();

            // Keyed by drawer code; Dictionary.Add throws if two parent rows share a drawer code.
            var dtoDict = new Dictionary<string, DrawerDto>();
            // サブドロアを除いた親ドロア情報を作る
            foreach (var parentEntity in parentEntities)
            {
                var parentDrawerDto = new DrawerDto
                {
                    CompanyCode = parentEntity.CompanyCode,
                    CabinetCode = parentEntity.CabinetCode,
                    DrawerCode = parentEntity.DrawerCode,
                    DrawerName = parentEntity.DrawerName,
                    ContainerName = parentEntity.ContainerName,
                    SubDrawers = new List<DrawerDto>(0),
                    CanWrite = true,
                };
                dtoDict.Add(parentDrawerDto.DrawerCode, parentDrawerDto);
            }
            // 親ドロア情報にサブドロアを追加
            foreach (var entity in childEntities)
            {
                // A sub-drawer whose parent row is absent is sent to the error log and left out,
                // instead of failing the whole list.
                if (!dtoDict.ContainsKey(entity.DrawerCode))
                {
                    CloudFileServer.Lib.Logger.Logger.SendErrorLog(new DrawerNotFoundException(
                        string.Format(
                        "サブドロア「{0}({1})」の親ドロア「{2}({3})」がありません。スキップします。",
                        entity.SubDrawerName,
                        entity.SubDrawerCode,
                        entity.DrawerName,
                        entity.DrawerCode
                        )),
                        "****ドロア管理情報不整合****");

                    continue;
                }

                // The owner path marks every parent and sub-drawer writable.
                var subDrawerDto = new DrawerDto
                {
                    CompanyCode = entity.CompanyCode,
                    CabinetCode = entity.CabinetCode,
                    DrawerCode = entity.DrawerCode,
                    DrawerName = entity.DrawerName,
                    SubDrawerCode = entity.SubDrawerCode,
                    SubDrawerName = entity.SubDrawerName,
                    ContainerName = entity.ContainerName,
                    CanWrite = true,
                };
                // 親ドロアのDTOを取得し、子ドロア一覧にサブドロアのDTOを追加する
                dtoDict[entity.DrawerCode].SubDrawers.Add(subDrawerDto);
            }

            // DTOを返す
            var ret = new List<DrawerDto>(dtoDict.Values);
            // Parents are sorted by DrawerName and each SubDrawers list by SubDrawerName, using
            // culture-sensitive string.CompareTo, so dictionary order never reaches the caller.
            ret.Sort((DrawerDto e1, DrawerDto e2) =>
            {
                return e1.DrawerName.CompareTo(e2.DrawerName);
            });
            foreach (var p in ret)
            {
                if (p.SubDrawers != null && p.SubDrawers.Count > 0)
                {
                    p.SubDrawers.Sort((DrawerDto e1, DrawerDto e2) =>
                    {
                        return e1.SubDrawerName.CompareTo(e2.SubDrawerName);
                    });
                }
            }

            return ret;
        }

        ///
        /// 権限のあるドロアのドロア情報取得
        ///
        private List<DrawerDto> GetAuthDrawerList(UserDto user, CabinetDto cabinet)
        {
            // キャビネットのドロア情報を取得
            var t = new MDrawerTable(Global.SelectedBackupGenerationStorageAccountName);
            // The drawer search uses the cabinet's company code, while the permission search below
            // uses the user's.
            var all = t.Search(cabinet.CompanyCode, cabinet.Code);
            // With no drawer rows the permission table is not read, and an empty list is returned.
            if (all != null && all.Count > 0)
            {
                var tbl = new AuthDrawerTable(Global.SelectedBackupGenerationStorageAccountName);
                // Several permission rows can name the same drawer or sub-drawer; the two loops
                // below merge them into one DTO each.
                var authEntity = tbl.Search(user.CompanyCode, user.Id, cabinet.Code);
                var parentEntity = authEntity.Where(entity => entity.SubDrawerCode == null).ToList();
                var childEntity = authEntity.Where(entity => entity.SubDrawerCode != null).ToList();
                var dtoDict = new Dictionary<string, DrawerDto>();
                // 親ドロア情報を作る
                foreach (var entity in parentEntity)
                {
                    // In this loop SubDrawerCode is always null because of the filter above, so
                    // the key is cabinet_drawer, matching GetRowKey for a top-level drawer.
                    StringBuilder rowKey = new StringBuilder(cabinet.Code);
                    rowKey.Append("_").Append(entity.DrawerCode);
                    if (entity.SubDrawerCode != null)
                        rowKey.Append("_").Append(entity.SubDrawerCode);
                    // If a permission row points to a drawer that has no drawer row, the whole
                    // listing throws DrawerNotFoundException rather than skipping that drawer.
                    var p = all.Where(entity2 => entity2.RowKey == rowKey.ToString()).ToList().FirstOrDefault();
                    if (p == null)
                    {
                        throw new DrawerNotFoundException("ドロアなし。");
                    }
                    var parentDrawerDto = new DrawerDto
                    {
                        CompanyCode = p.CompanyCode,
                        CabinetCode = p.CabinetCode,
                        DrawerCode = p.DrawerCode,
                        DrawerName = p.DrawerName,
                        ContainerName = p.ContainerName,
                        CanWrite = entity.Write,
                        SubDrawers = new List<DrawerDto>(0),
                    };
                    // サブドロアを含まないditctionaryがまだ存在していなければ作る
                    if (!dtoDict.ContainsKey(parentDrawerDto.DrawerCode))
                    {
                        dtoDict.Add(parentDrawerDto.DrawerCode, parentDrawerDto);
                    }
                    // ditctionaryが存在していれば前回作成した親ドロア情報と比較して書込権限が異なる場合は
                    // 書込権限があるほうを採用する。
                    else
                    {
                        // Duplicate permission rows merge so that write wins. A Read row followed
                        // by a Write row ends with CanWrite true, and a Write row followed by a
                        // Read row stays true.
                        var w = dtoDict[parentDrawerDto.DrawerCode];
                        if (!w.CanWrite && parentDrawerDto.CanWrite)
                        {
                            w.CanWrite = parentDrawerDto.CanWrite;
                        }
                    }
                }
                // 親と子からのループに分けて子ドロア情報を作る
                foreach (var entity in childEntity)
                {
                    // Produces cabinet_drawer_subdrawer, the same key GetRowKey gave the
                    // sub-drawer row when it was created under its parent.
                    StringBuilder rowKey = new StringBuilder(cabinet.Code);
                    rowKey.Append("_").Append(entity.DrawerCode);
                    if (entity.SubDrawerCode != null)
                        rowKey.Append("_").Append(entity.SubDrawerCode);
                    var p = all.Where(entity2 => entity2.RowKey == rowKey.ToString()).ToList().FirstOrDefault();
                    if (p == null)
                    {
                        throw new DrawerNotFoundException("ドロアなし。");
                    }
                    // A sub-drawer is shown only when the first loop produced its parent, that is,
                    // when the user holds a permission row on the parent. Otherwise it is logged
                    // and skipped, so the parent loop must run first.
                    if (!dtoDict.ContainsKey(p.DrawerCode))
                    {
                        CloudFileServer.Lib.Logger.Logger.SendErrorLog(new DrawerNotFoundException(
                            string.Format(
                                "サブドロア「{0}({1})」の親ドロア「{2}({3})」へのアクセス権がありません。スキップします。",
                                p.SubDrawerName,
                                p.SubDrawerCode,
                                p.DrawerName,
                                p.DrawerCode
                            )),
                            "****ドロアアクセス権限管理情報不整合****");
                    }
                    else
                    {
                        var subDrawerDto = new DrawerDto
                        {
                            CompanyCode = p.CompanyCode,
                            CabinetCode = p.CabinetCode,
                            DrawerCode = p.DrawerCode,
                            DrawerName = p.DrawerName,
                            SubDrawerCode = p.SubDrawerCode,
                            SubDrawerName = p.SubDrawerName,
                            ContainerName = p.ContainerName,
                            CanWrite = entity.Write,
                        };
                        DrawerDto tmpDto = null;
                        // A linear scan finds a sub-drawer already added under this parent; a
                        // repeat is merged with the same write-wins rule.
                        foreach (var q in dtoDict[p.DrawerCode].SubDrawers)
                        {
                            if (q.SubDrawerCode == subDrawerDto.SubDrawerCode)
                            {
                                tmpDto = q;
                                break;
                            }
                        }
                        // サブドロアがまだ追加されていない場合
                        if (tmpDto == null)
                        {
                            dtoDict[p.DrawerCode].SubDrawers.Add(subDrawerDto);
                        }
                        // 追加済みであれば前回作成したサブドロア情報と比較して書込権限が異なる場合は
                        // 書込権限があるほうを採用する。
                        else
                        {
                            if (!tmpDto.CanWrite && subDrawerDto.CanWrite)
                            {
                                tmpDto.CanWrite = subDrawerDto.CanWrite;
                            }
                        } 
                    }
                }

                // DTOを返す
                var ret = new List<DrawerDto>(dtoDict.Values);
                ret.Sort((DrawerDto e1, DrawerDto e2) =>
                {
                    return e1.DrawerName.CompareTo(e2.DrawerName);
                });
                foreach (var p in ret)
                {
                    if (p.SubDrawers != null && p.SubDrawers.Count > 0)
                    {
                        p.SubDrawers.Sort((DrawerDto e1, DrawerDto e2) =>
                        {
                            return e1.SubDrawerName.CompareTo(e2.SubDrawerName);
                        });
                    }
                }

                return ret;
            }
            else
            {
                // ドロアがない場合は空の一覧を返す
                return new List<DrawerDto>();
            }
        }


        ///
        /// ドロア削除チェック
        /// 
        public bool IsDeletableDrawer(DrawerDto drawer)
        {
            try
            {
                // A top-level drawer that still has any sub-drawer row cannot be deleted;
                // sub-drawers skip this check.
                if (drawer.SubDrawerCode == null)
                {
                    // サブドロアを持っていたら削除不可
                    var tbl1 = new MDrawerTable(Global.SelectedBackupGenerationStorageAccountName);
                    var drawers = tbl1.Search(drawer.CompanyCode, drawer.CabinetCode, drawer.DrawerCode);
                    var e = drawers.Where(entity => entity.SubDrawerCode != null).FirstOrDefault();
                    if (e != null)
                    {
                        return false;
                    }
                }

                // ドロア以下、BlobStorage削除前にファイルを削除しているかをチェック

                // フォルダエンティティ存在の有無チェック
                var tbl2 = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                // Any directory row whose parent container is the drawer's container means folders
                // remain, so the drawer is not deletable.
                var list = tbl2.SearchByPartitionKeyAndParentContainerName(drawer.CompanyCode, drawer.CabinetCode,
                    drawer.DrawerCode, drawer.SubDrawerCode, drawer.ContainerName);
                if (list.Count > 0)
                {
                    return false;
                }

                // ファイルの有無チェック
                BlobContainer blobContainer = new BlobContainer(drawer.ContainerName);
                Blob[] blobs;
                // Any blob left in the drawer's container means files remain.
                blobs = blobContainer.ListBlobsWithRetry();
                if (blobs.Length > 0)
                {
                    return false;
                }
            }
            catch (NotFoundException e)
            {
                // A NotFoundException from these lookups shows its message and reports the drawer
                // as not deletable.
                CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, e.Message);
                return false;
            }

            return true;
        }

        ///
        /// ドロア管理情報削除
        /// 
        public void DeleteDrawer(UserDto user, CabinetDto cabinet, DrawerDto drawer)
        {
            if (!CheckCabinetOwner(user, cabinet))
            {
                return;
            }

            // A non-owner returns silently after the warning, whereas an owner with a non-empty
            // drawer gets DrawerNotEmptyException.
            if (!IsDeletableDrawer(drawer))
            {
                throw new DrawerNotEmptyException(Properties.Resources.MsgDrawerNotEmpty);
            }

            var tbl = new MDustBoxTable(Global.SelectedBackupGenerationStorageAccountName);
            // The drawer's dust-box rows go to Deletion.Delete. If that step reports cancellation,
            // no table row or container is removed.
            var all = tbl.Search(drawer.CompanyCode, drawer.CabinetCode, drawer.DrawerCode, drawer.SubDrawerCode);
            
            var deletion = new Deletion.Delete(user, drawer, all);
            deletion.Remove();
            if (deletion.IsCanceled)
                return;

            try
            {
                // Rows are removed in this order: permissions, drawer row, directory rows,
                // dust-box rows, path-info rows. The containers follow, then the log row.
                var tbl1 = new AuthDrawerTable(Global.SelectedBackupGenerationStorageAccountName);
                tbl1.Delete(drawer.CompanyCode, drawer.CabinetCode, drawer.DrawerCode, drawer.SubDrawerCode);

                var tbl2 = new MDrawerTable(Global.SelectedBackupGenerationStorageAccountName);
                tbl2.Delete(drawer.CompanyCode, drawer.CabinetCode, drawer.DrawerCode, drawer.SubDrawerCode);

                var tbl3 = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                tbl3.Delete(drawer.CompanyCode, drawer.CabinetCode, drawer.DrawerCode, drawer.SubDrawerCode, drawer.ContainerName);

                var tbl4 = new MDustBoxTable(Global.SelectedBackupGenerationStorageAccountName);
                tbl4.Delete(drawer.CompanyCode, drawer.CabinetCode, drawer.DrawerCode, drawer.SubDrawerCode);

                // The path-info name is ":" plus the drawer name, or "Drawer_Sub" for a
                // sub-drawer, with "#" replaced by "%23". For example, sub-drawer "A#" under
                // "Docs" gives ":Docs_A%23".
                string name = ":" + (drawer.SubDrawerCode != null ? drawer.DrawerName + "_" + drawer.SubDrawerName : drawer.DrawerName);
                name = name.Replace("#", "%23");
                var tbl5 = new MPathInfoTable(Global.SelectedBackupGenerationStorageAccountName);
                tbl5.Delete(drawer.CompanyCode, drawer.CabinetCode, drawer.DrawerCode, drawer.SubDrawerCode, name);

                try
                {
                    var blobContainer = new CloudFileServer.AzureStorage.BlobStorage.BlobContainer(drawer.ContainerName);
                    // A missing drawer container shows a warning but does not stop the step, so
                    // the dust-box container removal and the log row still run.
                    blobContainer.Delete();
                }
                catch (NotFoundException e)
                {
                    // コンテナ削除失敗の警告を表示
                    CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, e.Message);
                }

                try
                {
                    // The dust-box container name is MDustBoxTable.CONTAINER_PREFIX plus the
                    // drawer's container name; when it is not found, the error is ignored.
                    var trashboxContainer = new CloudFileServer.AzureStorage.BlobStorage.BlobContainer(MDustBoxTable.CONTAINER_PREFIX + drawer.ContainerName);
                    trashboxContainer.Delete();
                }
                catch (NotFoundException)
                {
                    // 失敗時は何もしない
                }

                AddLogManagement(user, drawer.CabinetCode, drawer.DrawerCode, drawer.SubDrawerCode, logManagementOperationCode.DrawerDelete,
                    string.IsNullOrEmpty(drawer.SubDrawerCode) ? drawer.DrawerName : string.Format("{0}/{1}", drawer.DrawerName, drawer.SubDrawerName));
            } 
            catch (ArgumentNullException)
            {
                // An ArgumentNullException anywhere in the block shows the
                // possible-concurrent-processing warning; steps already completed stay done.
                CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgProcessCompetedPossibility);
            }
        }

        ///
        /// ドロア管理情報更新
        /// 
        public void RenameDrawer(UserDto user, CabinetDto cabinet, DrawerDto drawer, string newName)
        {
            if (!CheckCabinetOwner(user, cabinet))
            {
                return;
            }

            // 更新対象を取得
            var tbl = new MDrawerTable(Global.SelectedBackupGenerationStorageAccountName);
            // The drawer row is found by its codes; a null SubDrawerCode selects the top-level
            // row.
            var list = tbl.Search(drawer.CompanyCode, drawer.CabinetCode, drawer.DrawerCode, drawer.SubDrawerCode);

            var entity = list.FirstOrDefault();
            if (entity != null)
            {
                try
                {
                    if (drawer.SubDrawerCode == null)
                    {
                        entity.DrawerName = newName;
                        tbl.newCloudTable(Global.SelectedBackupGenerationStorageAccountName);
                        tbl.Update(entity);
                        // Sub-drawer rows also carry the parent's DrawerName, and only the
                        // top-level branch makes this extra Update call with the new name.
                        tbl.Update(drawer.CompanyCode, drawer.CabinetCode, drawer.DrawerCode, newName);
                    }
                    else
                    {
                        entity.SubDrawerName = newName;
                        tbl.newCloudTable(Global.SelectedBackupGenerationStorageAccountName);
                        tbl.Update(entity);
                    }
                    // The drawer's root directory row is found by its container name, and its
                    // FolderName is set to the new name as well.
                    var tbl2 = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                    var dirs = tbl2.SearchByPartitionKeyAndContainerName(drawer.CompanyCode, drawer.CabinetCode,
                        drawer.DrawerCode, drawer.SubDrawerCode, drawer.ContainerName);

                    var e = dirs.FirstOrDefault();
                    e.FolderName = newName;

                    // ServiceContextの関連付けをリセットする
                    tbl2.newCloudTable(Global.SelectedBackupGenerationStorageAccountName);
                    tbl2.Update(e);

                    // Logs "Old → New" for a drawer, or "Parent/Old → Parent/New" for a
                    // sub-drawer.
                    AddLogManagement(user, drawer.CabinetCode, drawer.DrawerCode, drawer.SubDrawerCode, logManagementOperationCode.DrawerUpdate,
                        drawer.SubDrawerCode == null ? string.Format("{0} → {1}", drawer.DrawerName, newName) :
                            string.Format("{0} → {1}", string.Format("{0}/{1}", drawer.DrawerName, drawer.SubDrawerName), string.Format("{0}/{1}", drawer.DrawerName, newName)));
                }
                catch (DataServiceRequestException) // concurrency error
                {
                    // A conflict in any update shows the possible-concurrent-processing warning;
                    // updates already saved are not undone.
                    CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgProcessCompetedPossibility);
                }
            }
            else
            {
                // When no drawer row matches, nothing is updated and the same warning is shown.
                CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgProcessCompetedPossibility);
            }
        }

        ///
        /// ログ管理情報登録
        /// 
        private void AddLogManagement(UserDto user, string cabinetCode, string drawerCode, string subDrawerCode, logManagementOperationCode operationCode,
            string systemChangeValue)
        {
            // The row key is local time in invariant "yyyy-MM-dd HH:mm:ss.fff", then user ID and a
            // GUID. Rows therefore sort by time within the company partition, and the GUID keeps
            // rows from the same millisecond distinct.
            DateTime time = DateTime.Now;
            LogManagementEntity log = new LogManagementEntity()
            {
                PartitionKey = user.CompanyCode,
                RowKey = String.Format(System.Globalization.DateTimeFormatInfo.InvariantInfo, "{0:yyyy-MM-dd HH:mm:ss.fff}", time) + "_" + user.Id + "_" + System.Guid.NewGuid().ToString(),
                CompanyCode = user.CompanyCode,
                UserId = user.Id,
                UserName = user.Name,
                SessionId = user.SessionId,
                OperationCode = (int)operationCode,
                CabinetCode = cabinetCode,
                DrawerCode = drawerCode,
                SubDrawerCode = subDrawerCode,
                LogTimestamp = time,
                LoginStatus = true,
                ErrorCode = (int)logManagementErrorCode.Succeed,
                TargetUserId = null,
                SystemChangeValue = systemChangeValue
            };

            // The log table is built with null rather than the selected storage account name used
            // by every other table here.
            LogManagementTable logTable = new LogManagementTable(null);
            logTable.Add(log);
        }

        /// <summary>
        /// This overload sets the group code, login status, error code and target user from its
        /// arguments. The other overload fixes them to login true, Succeed and no target user.
        /// </summary>
        private void AddLogManagement(string companyCode, string userId, string userName, string cabinetCode, string groupCode, string sessionId, logManagementOperationCode operationCode,
            string drawerCode, string subDrawerCode, bool loginStatus, logManagementErrorCode errorCode, string targetUserId, string systemChangeValue)
        {
            DateTime time = DateTime.Now;
            LogManagementEntity log = new LogManagementEntity()
            {
                PartitionKey = companyCode,
                RowKey = String.Format(System.Globalization.DateTimeFormatInfo.InvariantInfo, "{0:yyyy-MM-dd HH:mm:ss.fff}", time) + "_" + userId + "_" + System.Guid.NewGuid().ToString(),
                CompanyCode = companyCode,
                UserId = userId,
                UserName = userName,
                SessionId = sessionId,
                OperationCode = (int)operationCode,
                CabinetCode = cabinetCode,
                DrawerCode = drawerCode,
                SubDrawerCode = subDrawerCode,
                GroupCode = groupCode,
                LoginStatus = loginStatus,
                ErrorCode = (int)errorCode,
                LogTimestamp = time,
                TargetUserId = targetUserId,
                SystemChangeValue = systemChangeValue
            };

            LogManagementTable logTable = new LogManagementTable(null);
            logTable.Add(log);
        }

        ///
        /// ドロア数取得
        /// 
        public int CountDrawerInCabinet(UserDto user, CabinetDto cabinet)
        {
            var tbl = new MDrawerTable(Global.SelectedBackupGenerationStorageAccountName);
            // Counts parents and sub-drawers together, since the search by company and cabinet
            // returns both; a null result counts as 0.
            var list = tbl.Search(user.CompanyCode, cabinet.Code);
            if (list == null)
            {
                return 0;
            }
            else
            {
                return list.Count;
            }
        }

        ///
        /// 対象のキャビネットがユーザIDでアクセスできるかチェック
        /// 
        private bool CheckCabinetOwner(UserDto user, CabinetDto cabinet)
        {
            // 対象キャビネットの認可情報を取得
            var authCabinetTable = new AuthCabinetTable(Global.SelectedBackupGenerationStorageAccountName);
            // Ownership means at least one cabinet permission row for this user; a null or empty
            // result means not the owner.
            var list = authCabinetTable.Search(user.CompanyCode, user.Id, cabinet.Code);

            // 対象キャビネットのオーナーでない場合
            if (list == null || list.Count == 0)
            {
                CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgUsingUserIdIsntCabinetOwner);
                // The cabinet code is removed from the login user's code array by copying it to a
                // list and back. List.Remove drops only the first occurrence. The passed cabinet's
                // IsOwner is also cleared.
                var list2 = Global.LoginUser.AuthCabinetCode.ToList();
                list2.Remove(cabinet.Code);
                Global.LoginUser.AuthCabinetCode = list2.ToArray();
                cabinet.IsOwner = false;
                return false;
            }

            // 対象キャビネットのオーナーである場合
            else
            {
                return true;
            }
        }
    }

    /// 
    /// ドロア情報、フォルダ情報ともに存在がみつからなかった場合
    /// 
    [Serializable]
    public class DrawerNotFoundException : ApplicationException
    {
        /// <summary>
        /// GetAuthDrawerList throws this when a permission row has no matching drawer row. Both
        /// listing paths also wrap it in error logs for skipped sub-drawers.
        /// </summary>
        public DrawerNotFoundException(string message)
            : base(message)
        { }
    }

    /// 
    /// ドロア内のファイルまたはフォルダが存在した場合
    /// 
    [Serializable]
    public class DrawerNotEmptyException : ApplicationException
    {
        /// <summary>
        /// DeleteDrawer throws this when IsDeletableDrawer returns false.
        /// </summary>
        public DrawerNotEmptyException(string message)
            : base(message)
        { }
    }
}
