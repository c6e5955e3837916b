/*
 * Manages cabinet groups for the admin screens: listing, creating, renaming and deleting groups,
 * replacing a group's member list, and listing or filtering users who can be chosen for a cabinet
 * or a drawer. Every table object except the log table is built from
 * Global.SelectedBackupGenerationStorageAccountName, so those reads and writes go to whichever
 * storage account is currently selected. Each write path records its outcome through
 * AddLogManagement only after its storage calls return, so a write that throws leaves no log row.
 * The search methods join rows from two tables in memory by UserId or GroupCode, then cap the
 * result with Take when a positive limit is given. Methods with a try block turn three storage
 * exception types into a null result after logging; the filter methods and all write methods let
 * exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;
using System.Security;
using System.ServiceModel;
using System.Web;
using CfsUserEntity;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.CabinetAuthServiceWeb;
using CloudFileServer.Data;
using CloudFileServer.Lib;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Lib.SimpleProgress;
using Microsoft.WindowsAzure.Storage.Table;

namespace CloudFileServer.Controller
{
    /// <summary>
    /// 権限設定コントローラクラス
    /// </summary>
    public partial class AdminController : Controller
    {
        /// <summary>
        /// 設定可能なグループ一覧を取得する
        /// </summary>
        /// <param name="companyCode">企業コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <param name="maxAcquisitionNum">最大取得件数</param>
        /// <returns>企業コードとキャビネットコードに紐づくグループの一覧</returns>
        public List<MCabinetGroupEntity> SearchGroup(string companyCode, string cabinetCode, int maxAcquisitionNum)
        {
            MCabinetGroupTable mCabinetGroupTable;
            List<MCabinetGroupEntity> mCabinetGroupEntities;

            try
            {
                mCabinetGroupTable = new MCabinetGroupTable(Global.SelectedBackupGenerationStorageAccountName);
                // The whole group list for the cabinet is loaded first, so the cap below trims an
                // in-memory list rather than the query.
                mCabinetGroupEntities = mCabinetGroupTable.SearchByCabinetCode(companyCode, cabinetCode);

                // Sorting comes before Take, so a limit keeps the alphabetically first groups; for
                // example, groups "C", "A" and "B" with a limit of 2 return "A" and "B".
                mCabinetGroupEntities = mCabinetGroupEntities.OrderBy(entity => entity.GroupName).ToList();

                // A limit of zero or below means no cap, and the whole sorted list is returned.
                if (maxAcquisitionNum > 0)
                {
                    var entitiesFilteredByGroupCode = mCabinetGroupEntities.Select(entity => entity).Take(maxAcquisitionNum);
                    mCabinetGroupEntities = entitiesFilteredByGroupCode.ToList();
                }

                return mCabinetGroupEntities;
            }
            catch (DataServiceRequestException dsre)
            {
                // mCabinetGroupのプロパティに格納できない
                Logger.SendErrorLog(dsre, "****mCabinetGroupのプロパティに格納できない****");
                // Each catch logs and returns null rather than an empty list, so callers must
                // check for null; exception types not listed here propagate.
                return null;
            }
            catch (UriFormatException ufe)
            {
                // mCabinetGroupの指定したPartitionKeyやRowKeyが長すぎる
                Logger.SendErrorLog(ufe, "****mCabinetGroupの指定したPartitionKeyやRowKeyが長すぎる****");
                return null;
            }
            catch (DataServiceQueryException dsqe)
            {
                // mCabinetGroupのエンティティが見つからない
                Logger.SendErrorLog(dsqe, "****mCabinetGroupのエンティティが見つからない****");
                return null;
            }
        }

        /// <summary>
        /// グループに紐づくユーザーが存在する、設定可能なグループ一覧を取得する
        /// </summary>
        /// <param name="companyCode">企業コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <param name="maxAcquisitionNum">最大取得件数</param>
        /// <returns>企業コードとキャビネットコードに紐づくグループの一覧</returns>
        public List<MCabinetGroupEntity> SearchGroupExistUser(string companyCode, string cabinetCode, int maxAcquisitionNum)
        {
            MCabinetGroupTable mCabinetGroupTable;
            List<MCabinetGroupEntity> mCabinetGroupEntities;

            try
            {
                mCabinetGroupTable = new MCabinetGroupTable(Global.SelectedBackupGenerationStorageAccountName);
                // This holds all groups of the cabinet; it is narrowed below to groups that have
                // at least one member row.
                mCabinetGroupEntities = mCabinetGroupTable.SearchByCabinetCode(companyCode, cabinetCode);

                List<MCabinetGroupEntity> mCabinetGroupEntitiesExistUser = new List<MCabinetGroupEntity>();

                MCabinetGroupUserTable mCabinetGroupUserTable = new MCabinetGroupUserTable(Global.SelectedBackupGenerationStorageAccountName);
                // Member rows for the whole cabinet are fetched in one call instead of one call
                // per group.
                List<MCabinetGroupUserEntity> mCabinetGrUserEntities = mCabinetGroupUserTable.SearchByCabinetCode(companyCode, cabinetCode);
                
                // Distinct leaves one code per group however many members it has, so each group is
                // added to the result at most once.
                var groupCodeListExistUser = mCabinetGrUserEntities.Select(entity => entity.GroupCode).Distinct();
                List<string> groupCodeListExistUser2 = groupCodeListExistUser.ToList();
                if (groupCodeListExistUser2 != null)
                {
                    foreach (string groupCodeExistUser in groupCodeListExistUser2)
                    {
                        // Group codes that have member rows but no group entity are skipped, and
                        // if several group entities share a code only the first is kept. For
                        // example, member rows for G1, G1 and G2 with group entities G1 and G3
                        // give just G1: G2 has no entity and G3 has no members.
                        var tempEntity = mCabinetGroupEntities.Where(entity => entity.GroupCode == groupCodeExistUser);
                        List<MCabinetGroupEntity> tempEntity2 = tempEntity.ToList();
                        if (tempEntity2 != null && tempEntity2.Count > 0)
                        {
                            mCabinetGroupEntitiesExistUser.Add(tempEntity2[0]);
                        }
                    }
                }

                // Sorting happens after the membership filter and before the cap, so the limit
                // keeps the alphabetically first groups, as in SearchGroup.
                mCabinetGroupEntitiesExistUser = mCabinetGroupEntitiesExistUser.OrderBy(entity => entity.GroupName).ToList();

                if (maxAcquisitionNum > 0)
                {
                    var entitiesFilteredByGroupCode = mCabinetGroupEntitiesExistUser.Select(entity => entity).Take(maxAcquisitionNum);
                    mCabinetGroupEntitiesExistUser = entitiesFilteredByGroupCode.ToList();
                }

                return mCabinetGroupEntitiesExistUser;
            }
            catch (DataServiceRequestException dsre)
            {
                // mCabinetGroupのプロパティに格納できない
                Logger.SendErrorLog(dsre, "****mCabinetGroupのプロパティに格納できない****");
                return null;
            }
            catch (UriFormatException ufe)
            {
                // mCabinetGroupの指定したPartitionKeyやRowKeyが長すぎる
                Logger.SendErrorLog(ufe, "****mCabinetGroupの指定したPartitionKeyやRowKeyが長すぎる****");
                return null;
            }
            catch (DataServiceQueryException dsqe)
            {
                // mCabinetGroupのエンティティが見つからない
                Logger.SendErrorLog(dsqe, "****mCabinetGroupのエンティティが見つからない****");
                return null;
            }
        }

        /// <summary>
        /// グループエンティティの更新を行う。
        /// </summary>
        /// <param name="loginUser">ログインユーザー</param>
        /// <param name="entity">グループエンティティ</param>
        /// <param name="oldGroupName">旧グループ名</param>
        public void UpdateGroup(LoginUser loginUser, MCabinetGroupEntity entity, string oldGroupName)
        {
            var mCabinetGroupTable = new MCabinetGroupTable(Global.SelectedBackupGenerationStorageAccountName);

            mCabinetGroupTable.Update(entity);

            // oldGroupName is passed separately because the entity already carries the new name;
            // the log's change value reads "old → new", for example "Sales → Sales East".
            AddLogManagement(loginUser.CompanyCode, loginUser.UserId, loginUser.UserName, entity.CabinetCode, entity.GroupCode, loginUser.SessionId, logManagementOperationCode.CabinetGroupUpdate, null, null, true, logManagementErrorCode.Succeed, null, string.Format("{0} → {1}", oldGroupName, entity.GroupName));
        }

        /// <summary>
        /// グループエンティティの登録を行う。
        /// </summary>
        /// <param name="loginUser">ログインユーザー</param>
        /// <param name="companyCode">会社コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <param name="groupName">グループ名</param>
        /// <returns>グループエンティティ</returns>
        public MCabinetGroupEntity AddGroup(LoginUser loginUser, string companyCode, string cabinetCode, string groupName)
        {
            var mCabinetGroupTable = new MCabinetGroupTable(Global.SelectedBackupGenerationStorageAccountName);

            // A fresh code is generated on each call and is used both as the RowKey and as the
            // GroupCode property.
            string groupCode = CodeGenerator.CreateGroupCode();
            // PartitionKey joins company and cabinet codes with an underscore; "C01" and "CAB1"
            // give "C01_CAB1", so every group of one cabinet shares a partition key.
            MCabinetGroupEntity mCabinetGroupEntity = new MCabinetGroupEntity(companyCode + "_" + cabinetCode, groupCode, companyCode, cabinetCode, groupCode, groupName);

            mCabinetGroupTable.Add(mCabinetGroupEntity);

            AddLogManagement(loginUser.CompanyCode, loginUser.UserId, loginUser.UserName, cabinetCode, groupCode, loginUser.SessionId, logManagementOperationCode.CabinetGroupAdd, null, null, true, logManagementErrorCode.Succeed, null, groupName);

            // The entity just stored is returned, so callers can use its generated GroupCode
            // without reading the table again.
            return mCabinetGroupEntity;
        }
        
        /// <summary>
        /// グループエンティティの削除を行う。
        /// </summary>
        /// <param name="loginUser">ログインユーザー</param>
        /// <param name="entity">グループエンティティ</param>
        public void DeleteGroup(LoginUser loginUser, MCabinetGroupEntity entity)
        {
            // Drawer permission rows and member rows that refer to the group are removed before
            // the group row itself. If an earlier delete throws, the group row and the log entry
            // are left in place.
            var authDrawerTable = new AuthDrawerTable(Global.SelectedBackupGenerationStorageAccountName);
            authDrawerTable.DeleteByGroupCode(entity.CompanyCode, entity.CabinetCode, entity.GroupCode);

            var mCabinetGroupUserTable = new MCabinetGroupUserTable(Global.SelectedBackupGenerationStorageAccountName);
            mCabinetGroupUserTable.DeleteByGroupCode(entity.CompanyCode, entity.CabinetCode, entity.GroupCode);

            var mCabinetGroupTable = new MCabinetGroupTable(Global.SelectedBackupGenerationStorageAccountName);
            // The keys come from the passed entity, so it must carry the PartitionKey and RowKey
            // under which the group row was stored.
            mCabinetGroupTable.Delete(entity.PartitionKey, entity.RowKey);

            AddLogManagement(loginUser.CompanyCode, loginUser.UserId, loginUser.UserName, entity.CabinetCode, entity.GroupCode, loginUser.SessionId, logManagementOperationCode.CabinetGroupDelete, null, null, true, logManagementErrorCode.Succeed, null, entity.GroupName);
        }

        /// <summary>
        /// ログ管理に登録を行う。
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="userId">ユーザーID</param>
        /// <param name="userName">ユーザー名</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <param name="groupCode">グループコード</param>
        /// <param name="sessionId">セッションID</param>
        /// <param name="operationCode">操作コード</param>
        /// <param name="drawerCode">ドローア</param>
        /// <param name="subDrawerCode">サブドローア</param>
        /// <param name="loginStatus">true:成功false:失敗</param>
        /// <param name="errorCode">エラーコード</param>
        /// <param name="targetUserId">対象ユーザーId</param>
        /// <param name="systemChangeValue">システム変更値</param>
        private void AddLogManagement(string companyCode, string userId, string userName, string cabinetCode, string groupCode, string sessionId, logManagementOperationCode operationCode, string drawerCode, string subDrawerCode, bool loginStatus, logManagementErrorCode errorCode, string targetUserId, string systemChangeValue)
        {
            // One timestamp feeds both the RowKey text and LogTimestamp, so the two always agree;
            // DateTime.Now gives local time.
            DateTime currentTime = DateTime.Now;

            // Log rows are partitioned by company code. The RowKey is a fixed-width
            // invariant-culture timestamp to the millisecond, then the user id, then a new GUID.
            // The fixed width makes keys sort in time order within a company, and the GUID keeps
            // two entries from the same user in the same millisecond apart, as happens when
            // ReplaceGroupUser logs many users in a row.
            LogManagementEntity entity = new LogManagementEntity
            {
                PartitionKey = companyCode,
                RowKey = currentTime.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_" + userId + "_" + Guid.NewGuid().ToString(),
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
                LogTimestamp = currentTime,
                TargetUserId = targetUserId,
                SystemChangeValue = systemChangeValue
            };

            // Unlike every other table in this file, the log table is constructed with null
            // instead of the selected account name.
            LogManagementTable logManagementTable = new LogManagementTable(null);
            logManagementTable.Add(entity);
        }

        /// <summary>
        /// Returns the user records of one group's members. Member rows are matched to the
        /// company's users by UserId, and members with no user record are dropped. The result keeps
        /// member-row order, a limit of zero or below means no cap, and the three caught storage
        /// errors yield null.
        /// </summary>
        public List<MUserEntity> SearchCabinetGroupUser(string companyCode, string cabinetCode, string groupCode, int maxAcquisitionNum)
        {
            MCabinetGroupUserTable mCabinetGroupUserTable;
            List<MCabinetGroupUserEntity> mCabinetGroupUserEntities;
            MUserTable mUserTable;
            List<MUserEntity> mUserEntities;
            List<MUserEntity> mUserEntitiesNeed;

            try
            {
                mCabinetGroupUserTable = new MCabinetGroupUserTable(Global.SelectedBackupGenerationStorageAccountName);
                mCabinetGroupUserEntities = mCabinetGroupUserTable.Search(companyCode, cabinetCode, groupCode);

                mUserTable = new MUserTable(Global.SelectedBackupGenerationStorageAccountName);
                mUserEntities = mUserTable.Search(companyCode);

                mUserEntitiesNeed = new List<MUserEntity>();

                // Each matched user is removed from mUserEntities, which shortens later scans and
                // means a user listed in several member rows appears only once.
                foreach (MCabinetGroupUserEntity mCabinetGroupUserEntity in mCabinetGroupUserEntities)
                {
                    foreach (MUserEntity mUserEntity in mUserEntities)
                    {
                        if (mUserEntity.UserId.Equals(mCabinetGroupUserEntity.UserId))
                        {
                            mUserEntitiesNeed.Add(mUserEntity);
                            // The break right after Remove is required, because continuing to
                            // enumerate a List<T> after changing it throws
                            // InvalidOperationException.
                            mUserEntities.Remove(mUserEntity);
                            break;
                        }
                    }
                }

                // The cap applies in member-row order, since no sort is done here.
                if (maxAcquisitionNum > 0)
                {
                    var entitiesFilteredByUserString = mUserEntitiesNeed.Select(entity => entity).Take(maxAcquisitionNum);
                    mUserEntitiesNeed = entitiesFilteredByUserString.ToList();
                }

                return mUserEntitiesNeed;
            }
            catch (DataServiceRequestException dsre)
            {
                // mUserもしくはmCabinetGroupUserのプロパティに格納できない
                Logger.SendErrorLog(dsre, "****mUserもしくはmCabinetGroupUserのプロパティに格納できない****");
                return null;
            }
            catch (UriFormatException ufe)
            {
                // mUserもしくはmCabinetGroupUserの指定したPartitionKeyやRowKeyが長すぎる
                Logger.SendErrorLog(ufe, "****mUserもしくはmCabinetGroupUserの指定したPartitionKeyやRowKeyが長すぎる****");
                return null;
            }
            catch (DataServiceQueryException dsqe)
            {
                // mUserもしくはmCabinetGroupUserのエンティティが見つからない
                Logger.SendErrorLog(dsqe, "****mUserもしくはmCabinetGroupUserのエンティティが見つからない****");
                return null;
            }
        }

        /// <summary>
        /// Replaces a group's member list with users, then updates drawer permissions and writes
        /// logs only for the members that changed. The progress dialog advances six times, once
        /// after each stage.
        /// </summary>
        public void ReplaceGroupUser(LoginUser loginUser, string companyCode, string cabinetCode, string groupCode, MUserEntity[] users, ProgressDialog progDlg)
        {
            var mCabinetGroupUserTable = new MCabinetGroupUserTable(Global.SelectedBackupGenerationStorageAccountName);

            // This snapshot must be taken before DeleteByGroupCode, or both differences below
            // would be computed against an empty list.
            var orgGroupUsers=mCabinetGroupUserTable.Search(companyCode, cabinetCode, groupCode);

            // Member rows are replaced wholesale: all are deleted and the full new list is
            // written, even for users who stay.
            mCabinetGroupUserTable.DeleteByGroupCode(companyCode,cabinetCode,groupCode);

            // 成功したら、ProgressDialogのプログレスバーをインクリメントする
            progDlg.UpdateUI(() => progDlg.ProgressValue++);

            var groupUsers = new List<MCabinetGroupUserEntity>();
            foreach (MUserEntity user in users)
            {
                // The PartitionKey joins company, cabinet and group codes with underscores, for
                // example "C01_CAB1_G1". RowKey and UserId are both the user's id.
                MCabinetGroupUserEntity mCabinetGroupUser = new MCabinetGroupUserEntity(companyCode + "_" + cabinetCode + "_" + groupCode, user.UserId, companyCode, cabinetCode, groupCode, user.UserId);
                groupUsers.Add(mCabinetGroupUser);
            }

            // An empty users array clears the group, and every original member then counts as
            // removed below.
            mCabinetGroupUserTable.Add(groupUsers);

            // 成功したら、ProgressDialogのプログレスバーをインクリメントする
            progDlg.UpdateUI(() => progDlg.ProgressValue++);

            //Compare
            bool isDelete = true;
            // First difference: original members missing from the new list. Matches are taken out
            // of groupUsers, so groupUsers is used up here and rebuilt before the second
            // difference. For example, with original members A and B and a new list of B and C, A
            // finds no match and goes to delGroupUsers, while B matches and is removed, leaving
            // only C in groupUsers.
            var delGroupUsers = new List<MCabinetGroupUserEntity>();
            foreach (var orgGroupUser in orgGroupUsers)
            {
                isDelete = true;
                foreach (var groupUser in groupUsers)
                {
                    if(orgGroupUser.UserId.Equals(groupUser.UserId))
                    {
                        isDelete = false;
                        // Removing and then breaking at once avoids enumerating a changed list,
                        // and it lets each new entry match only one original row.
                        groupUsers.Remove(groupUser);
                        break;
                    }
                }

                if(isDelete)
                {
                    delGroupUsers.Add(orgGroupUser);
                }
            }

            // Drawer permission rows of removed members are deleted one user at a time; an empty
            // list deletes nothing.
            DeleteAuthDrawer(delGroupUsers);

            // 成功したら、ProgressDialogのプログレスバーをインクリメントする
            progDlg.UpdateUI(() => progDlg.ProgressValue++);

            if(delGroupUsers.Count>0)
            {
                // ログ管理登録(ユーザー消すたびに呼ぶログメソッド)
                foreach (var delGroupUser in delGroupUsers)
                {
                    // One log entry is written per removed user, with that user's id as the target
                    // and no change value.
                    AddLogManagement(companyCode, loginUser.UserId, loginUser.UserName, cabinetCode, groupCode, loginUser.SessionId, logManagementOperationCode.CabinetGroupUserDelete, null, null, true, logManagementErrorCode.Succeed, delGroupUser.UserId, null);
                }
            }

            // 成功したら、ProgressDialogのプログレスバーをインクリメントする
            progDlg.UpdateUI(() => progDlg.ProgressValue++);

            // The list is rebuilt from users because the first difference removed the matched
            // entries from groupUsers.
            groupUsers = new List<MCabinetGroupUserEntity>();
            foreach (MUserEntity user in users)
            {
                MCabinetGroupUserEntity mCabinetGroupUser = new MCabinetGroupUserEntity(companyCode + "_" + cabinetCode + "_" + groupCode, user.UserId, companyCode, cabinetCode, groupCode, user.UserId);
                groupUsers.Add(mCabinetGroupUser);
            }

            isDelete = true;
            // Second difference: new members missing from the original list. Continuing the
            // earlier example, B matches and is removed from orgGroupUsers, and C finds no match
            // and becomes the only added user.
            var addGroupUsers = new List<MCabinetGroupUserEntity>();
            foreach (var groupUser in groupUsers)
            {
                isDelete = true;
                foreach (var orgGroupUser in orgGroupUsers)
                {
                    if (groupUser.UserId.Equals(orgGroupUser.UserId))
                    {
                        isDelete = false;
                        // This uses up orgGroupUsers, which is not read after this loop.
                        orgGroupUsers.Remove(orgGroupUser);
                        break;
                    }
                }

                if (isDelete)
                {
                    addGroupUsers.Add(groupUser);
                }
            }

            // Added users receive copies of the drawer permissions the group already has.
            AddAuthDrawer(addGroupUsers);

            // 成功したら、ProgressDialogのプログレスバーをインクリメントする
            progDlg.UpdateUI(() => progDlg.ProgressValue++);

            if (addGroupUsers.Count > 0)
            {
                // ログ管理登録(ユーザー登録するたびに呼ぶログメソッド)
                foreach (var addGroupUser in addGroupUsers)
                {
                    AddLogManagement(companyCode, loginUser.UserId, loginUser.UserName, cabinetCode, groupCode, loginUser.SessionId, logManagementOperationCode.CabinetGroupUserAdd, null, null, true, logManagementErrorCode.Succeed, addGroupUser.UserId, null);
                }
            }

            // 成功したら、ProgressDialogのプログレスバーをインクリメントする
            progDlg.UpdateUI(() => progDlg.ProgressValue++);
        }

        /// <summary>
        /// エンティティの削除を行う。
        /// </summary>
        /// <param name="entities">グループユーザーエンティティ</param>
        private void DeleteAuthDrawer(List<MCabinetGroupUserEntity> entities)
        {
            // A single table object serves every delete, and each call targets one group and one
            // user.
            var authDrawerTable = new AuthDrawerTable(Global.SelectedBackupGenerationStorageAccountName);

            foreach (var entity in entities)
            {
                authDrawerTable.DeleteByGroupCodeAndUserId(entity.CompanyCode, entity.CabinetCode, entity.GroupCode, entity.UserId);
            }
        }

        /// <summary>
        /// Gives each newly added member the same drawer permissions as the group's existing
        /// permission rows. The lookup uses only the first entry's company, cabinet and group
        /// codes, so all entries must belong to one group, as the entries built in ReplaceGroupUser
        /// do.
        /// </summary>
        private void AddAuthDrawer(List<MCabinetGroupUserEntity> entities)
        {
            // A null or empty list returns before any table is opened.
            if (entities == null || entities.Count == 0)
                return;

            var authDrawerTable = new AuthDrawerTable(Global.SelectedBackupGenerationStorageAccountName);

            var authDrawerEntities = authDrawerTable.SearchByGroupCode(entities[0].CompanyCode, entities[0].CabinetCode, entities[0].GroupCode);
            // If the group has no permission rows yet there is nothing to copy, and new members
            // get none.
            if (authDrawerEntities == null || authDrawerEntities.Count == 0)
                return;

            // Holds a key for each row already written, as "drawer|subdrawer|user". Rows are
            // created per user, so the group's rows can repeat a drawer and subdrawer pair; these
            // keys let each user get only one new row per pair.
            var createdUsers = new List<string>();

            foreach (var groupUserEntity in entities)
            {
                foreach (var entity in authDrawerEntities)
                {
                    // For example, the group has rows for D1|S1 belonging to members X and Y. For
                    // new member Z, the first row creates "D1|S1|Z" and the second is skipped, so
                    // Z gets the Read, Write and GroupType values of the first row found.
                    if (createdUsers.Contains(entity.DrawerCode + "|" + entity.SubDrawerCode + "|" + groupUserEntity.UserId))
                        continue;

                    // Each copy keeps the source row's PartitionKey and uses "groupCode_userId" as
                    // its RowKey.
                    AuthDrawerEntity authDrawerEntity = new AuthDrawerEntity(entity.PartitionKey, groupUserEntity.GroupCode + "_" + groupUserEntity.UserId, entity.CompanyCode, entity.CabinetCode, entity.DrawerCode, entity.SubDrawerCode, groupUserEntity.GroupCode, groupUserEntity.UserId, entity.Read, entity.Write, entity.GroupType);
                    authDrawerTable.Add(authDrawerEntity);
                    createdUsers.Add(entity.DrawerCode + "|" + entity.SubDrawerCode + "|" + groupUserEntity.UserId);
                }
            }
        }

        /// <summary>
        /// フィルタリングキャビネットユーザー一覧を取得する
        /// </summary>
        /// <param name="companyCode">企業コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <param name="userName">ユーザー名</param>
        /// <param name="userId">ユーザーID</param>
        /// <param name="section">所属</param>
        /// <param name="email">メールアドレス</param>
        /// <param name="isDirector">役員</param>
        /// <param name="isRegularEmployee">正規社員</param>
        /// <param name="isNonRegularEmployee">非正規者</param>
        /// <param name="isContractWorker">派遣社員</param>
        /// <param name="isPartTimeWorker">パート</param>
        /// <param name="isOutside">社外</param>
        /// <param name="isOthers">その他</param>
        /// <param name="maxAcquisitionNum">最大取得件数</param>
        /// <returns>企業コードとキャビネットコードに紐づくユーザーの一覧</returns>
        public List<MUserEntity> FilterCabinetUser(string companyCode, string cabinetCode, string userName, string userId, string section, string email, bool isDirector, bool isRegularEmployee, bool isNonRegularEmployee, bool isContractWorker, bool isPartTimeWorker, bool isOutside, bool isOthers, int maxAcquisitionNum)
        {
            //1.選択可能なユーザーの検索(キャビネットを使用可能なユーザーの中から、フィルタリングする)
            //1-1.キャビネットを使用可能なユーザーすべて
            MUserTable mUserTable = new MUserTable(Global.SelectedBackupGenerationStorageAccountName);
            // This holds all company users; it is narrowed below to those with a cabinet-user row.
            List<MUserEntity> mUserEntities = mUserTable.Search(companyCode);
            //1-2.キャビネットを使用可能なユーザー
            MCabinetUserTable mCabinetUserTable = new MCabinetUserTable(Global.SelectedBackupGenerationStorageAccountName);
            List<MCabinetUserEntity> mCabinetUserEntities = mCabinetUserTable.SearchByComapnyCodeAndCabinetCode(companyCode, cabinetCode);
            //1-3.キャビネットを使用可能なユーザーすべてとキャビネットを使用可能なユーザーを比較し、キャビネットを使用可能なユーザーのみ残す
            List<MUserEntity> mUserEntitiesNeed = new List<MUserEntity>();
            // The output keeps the order of the company user list. A matched cabinet-user row is
            // removed so later users scan fewer rows, and the break right after Remove avoids
            // enumerating the changed list.
            foreach (MUserEntity mUserEntity in mUserEntities)
            {
                foreach (MCabinetUserEntity mCabinetUserEntity in mCabinetUserEntities)
                {
                    if (mUserEntity.UserId.Equals(mCabinetUserEntity.UserId))
                    {
                        mUserEntitiesNeed.Add(mUserEntity);
                        mCabinetUserEntities.Remove(mCabinetUserEntity);
                        break;
                    }
                }
            }
            
            // FilterUser receives the narrowed list and every criterion, and the cap is applied
            // only to its result.
            mUserEntitiesNeed = FilterUser(mUserEntitiesNeed, companyCode, userName, userId, section, email, isDirector, isRegularEmployee, isNonRegularEmployee, isContractWorker, isPartTimeWorker, isOutside, isOthers);

            if (maxAcquisitionNum > 0)
            {
                var entitiesFilteredByUserString = mUserEntitiesNeed.Select(entity => entity).Take(maxAcquisitionNum);
                mUserEntitiesNeed = entitiesFilteredByUserString.ToList();
            }

            return mUserEntitiesNeed;
        }

        /// <summary>
        /// Lists the users behind the rows returned by SearchNoGroupCode for one drawer and
        /// subdrawer. Each row is paired with the user record of the same UserId to produce the
        /// name, section, email and the row's Read and Write flags. Order follows the permission
        /// rows, and rows with no matching user are dropped.
        /// </summary>
        public List<UserPermissionData> SearchAuthDrawerUserByUserPermission(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode, int maxAcquisitionNum)
        {
            AuthDrawerTable authDrawerTable;
            List<AuthDrawerEntity> authDrawerEntities;
            MUserTable mUserTable;
            List<MUserEntity> mUserEntities;
            List<UserPermissionData> userPermissionDatas;
            UserPermissionData userPermissionData;

            try
            {
                authDrawerTable = new AuthDrawerTable(Global.SelectedBackupGenerationStorageAccountName);
                authDrawerEntities = authDrawerTable.SearchNoGroupCode(companyCode, cabinetCode, drawerCode, subDrawerCode);

                mUserTable = new MUserTable(Global.SelectedBackupGenerationStorageAccountName);
                mUserEntities = mUserTable.Search(companyCode);

                userPermissionDatas = new List<UserPermissionData>();

                foreach (AuthDrawerEntity authDrawerEntity in authDrawerEntities)
                {
                    foreach (MUserEntity mUserEntity in mUserEntities)
                    {
                        if (mUserEntity.UserId.Equals(authDrawerEntity.UserId))
                        {
                            userPermissionData = new UserPermissionData(authDrawerEntity.UserId, mUserEntity.UserName, mUserEntity.Section, mUserEntity.Email, authDrawerEntity.Read, authDrawerEntity.Write);

                            userPermissionDatas.Add(userPermissionData);
                            // Removing the matched user makes a second row for the same user find
                            // nothing, so that user is listed once, with the first row's Read and
                            // Write values.
                            mUserEntities.Remove(mUserEntity);
                            break;
                        }
                    }
                }

                // The cap applies in permission-row order; a limit of zero or below returns every
                // entry.
                if (maxAcquisitionNum > 0)
                {
                    var userPermissionDatasFilteredByDrawer = userPermissionDatas.Select(entity => entity).Take(maxAcquisitionNum);
                    userPermissionDatas = userPermissionDatasFilteredByDrawer.ToList();
                }

                return userPermissionDatas;

            }
            catch (DataServiceRequestException dsre)
            {
                // mUserもしくはauthDrawerのプロパティに格納できない
                Logger.SendErrorLog(dsre, "****mUserもしくはauthDrawerのプロパティに格納できない****");
                // As in the other searches, these storage errors produce null rather than an empty
                // list.
                return null;
            }
            catch (UriFormatException ufe)
            {
                // mUserもしくはauthDrawerの指定したPartitionKeyやRowKeyが長すぎる
                Logger.SendErrorLog(ufe, "****mUserもしくはauthDrawerの指定したPartitionKeyやRowKeyが長すぎる****");
                return null;
            }
            catch (DataServiceQueryException dsqe)
            {
                // mUserもしくはauthDrawerのエンティティが見つからない
                Logger.SendErrorLog(dsqe, "****mUserもしくはauthDrawerのエンティティが見つからない****");
                return null;
            }
        }

        /// <summary>
        /// 選択されているドローア・サブドローアに対して選択可能なユーザーを取得する。
        /// </summary>
        /// <param name="companyCode">企業コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <param name="drawerCode">ドローアコード</param>
        /// <param name="subDrawerCode">サブドローアコード</param>
        /// <param name="userName">ユーザー名</param>
        /// <param name="userId">ユーザーID</param>
        /// <param name="section">所属</param>
        /// <param name="email">メールアドレス</param>
        /// <param name="isDirector">役職フラグ</param>
        /// <param name="isRegularEmployee">役職フラグ</param>
        /// <param name="isNonRegularEmployee">役職フラグ</param>
        /// <param name="isContractWorker">役職フラグ</param>
        /// <param name="isPartTimeWorker">役職フラグ</param>
        /// <param name="isOutside">役職フラグ</param>
        /// <param name="isOthers">役職フラグ</param>
        /// <param name="maxAcquisitionNum">最大取得件数</param>
        /// <returns>選択されているドローア・サブドローアに対して選択可能なユーザーの一覧</returns>
        public List<MUserEntity> FilterAuthDrawerUser(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode, string userName, string userId, string section, string email, bool isDirector, bool isRegularEmployee, bool isNonRegularEmployee, bool isContractWorker, bool isPartTimeWorker, bool isOutside, bool isOthers, int maxAcquisitionNum)
        {
            //1.選択可能なユーザーの検索(機能Cabinetを使用可能なユーザーの中から、フィルタリングする)
            //1-1.機能Cabinetを使用可能なユーザーすべて
            MUserTable mUserTable = new MUserTable(Global.SelectedBackupGenerationStorageAccountName);
            List<MUserEntity> mUserEntities = mUserTable.Search(companyCode);
            //1-2.機能Cabinetを使用可能なユーザー
            AuthDrawerTable authDrawerTable = new AuthDrawerTable(Global.SelectedBackupGenerationStorageAccountName);
            // The allowed set here is the SearchNoGroupCode rows for the drawer and subdrawer,
            // instead of the cabinet-user rows used by FilterCabinetUser.
            List<AuthDrawerEntity> authDrawerEntities = authDrawerTable.SearchNoGroupCode(companyCode, cabinetCode, drawerCode, subDrawerCode);
            //1-3.機能Cabinetを使用可能なユーザーすべてと機能Cabinetを使用可能なユーザーを比較し、機能Cabinetを使用可能なユーザーのみ残す
            List<MUserEntity> mUserEntitiesNeed = new List<MUserEntity>();
            foreach (MUserEntity mUserEntity in mUserEntities)
            {
                foreach (AuthDrawerEntity authDrawerEntity in authDrawerEntities)
                {
                    if (mUserEntity.UserId.Equals(authDrawerEntity.UserId))
                    {
                        mUserEntitiesNeed.Add(mUserEntity);
                        // A matched permission row is removed so later users scan fewer rows, and
                        // the break right after Remove avoids enumerating the changed list.
                        authDrawerEntities.Remove(authDrawerEntity);
                        break;
                    }
                }
            }

            // Criteria are applied only to users already allowed for the drawer and subdrawer, and
            // the cap comes after filtering.
            mUserEntitiesNeed = FilterUser(mUserEntitiesNeed, companyCode, userName, userId, section, email, isDirector, isRegularEmployee, isNonRegularEmployee, isContractWorker, isPartTimeWorker, isOutside, isOthers);

            if (maxAcquisitionNum > 0)
            {
                var entitiesFilteredByUserString = mUserEntitiesNeed.Select(entity => entity).Take(maxAcquisitionNum);
                mUserEntitiesNeed = entitiesFilteredByUserString.ToList();
            }

            return mUserEntitiesNeed;
        }
    }
}
