/*
 * Reads and replaces the read/write permissions that users and groups hold on a drawer or sub
 * drawer, and looks up a cabinet's AD groups, using storage tables opened against
 * Global.SelectedBackupGenerationStorageAccountName. The two Replace methods run on a worker
 * thread while a modal six-step progress dialog blocks the caller. Each one reads the old rows,
 * deletes them, inserts rows built from the requested permissions, and then compares old rows with
 * new ones to find removed, added and changed entries. Those differences drive a delete into the
 * sub drawers when the target is a top-level drawer, and they drive the log entries written
 * through AddLogManagement. The search methods join permission rows or cabinet group lists with
 * company-wide group lists in memory, trim the result when maxAcquisitionNum is positive, and on
 * three storage exception types log the error and return null.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using CfsUserEntity;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Data;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Lib.SimpleProgress;
using CloudFileServer.Properties;

namespace CloudFileServer.Controller
{
    /// <summary>
    /// 管理者向けの権限設定、検索を行うクラス
    /// </summary>
    public partial class AdminController : Controller
    {
        #region ユーザー

        /// <summary>
        /// Sets the authorization drawer user.
        /// </summary>
        /// <param name="loginUser"></param>
        ///<param name="companyCode">The company code.</param>
        ///<param name="cabinetCode">The cabinet code.</param>
        ///<param name="drawerCode">The drawer code.</param>
        ///<param name="subDrawerCode">The sub drawer code.</param>
        ///<param name="userPermissions">The user permissions.</param>
        public void ReplaceAuthDrawerUser(CabinetAuthServiceWeb.LoginUser loginUser, string companyCode, string cabinetCode, string drawerCode, string subDrawerCode, UserPermissionData[] userPermissions)
        {
            // The dialog is created on the calling thread and the worker changes it only through
            // UpdateUI. Its range of 0 to 6 matches the six ProgressValue increments below, one
            // after each stage.
            var progDlg = new ProgressDialog();
            progDlg.Title = Resources.MsgProcessing;
            progDlg.Owner = Application.Current.MainWindow;
            progDlg.ProgressMinimumValue = 0;
            progDlg.ProgressMaximumValue = 6;
            progDlg.ProgressValue = 0;

            // Holds any exception thrown on the worker. The closure writes it in the catch, the
            // finally then closes the dialog, and the calling thread reads it after ShowDialog
            // returns.
            Exception workerError = null;
            var th = new Thread((new ThreadStart(() =>
            {
                try
                {
                    #region authDrawer
                    // 削除前のドロワー権限情報を取得
                    var authDrawerTable = new AuthDrawerTable(Global.SelectedBackupGenerationStorageAccountName);
                    // The old user rows must be read before the delete because they are the only
                    // record of the previous permissions. The comparisons further down need them
                    // to tell removed, added and changed users apart.
                    List<AuthDrawerEntity> oldAuthDrawerList = authDrawerTable.SearchNoGroupCode(companyCode, cabinetCode, drawerCode, subDrawerCode);

                    // まずユーザー単位の情報(グループコードが認証グループでない情報)を削除
                    authDrawerTable.DeleteNoGroupCode(companyCode, cabinetCode, drawerCode, subDrawerCode);
                    // 進捗を更新
                    progDlg.UpdateUI(() =>
                    {
                        // The first of the six steps is done: the old user rows are deleted.
                        progDlg.ProgressValue++;
                    });

                    // Builds the composite code that every new row shares. For example, company
                    // "C01", cabinet "K02" and drawer "D03" give "C01_K02_D03", and sub drawer
                    // "S04" extends it to "C01_K02_D03_S04". A null or empty sub drawer adds no
                    // trailing separator.
                    var sb = new StringBuilder();
                    sb.Append(companyCode);
                    sb.Append("_");
                    sb.Append(cabinetCode);
                    sb.Append("_");
                    sb.Append(drawerCode);
                    if (!string.IsNullOrEmpty(subDrawerCode))
                    {
                        sb.Append("_");
                        sb.Append(subDrawerCode);
                    }
                    // This list is passed to Add and is then trimmed by the delete check below, so
                    // it cannot be reused for the add/update check.
                    var newAuthDrawerEntity = new List<AuthDrawerEntity>();
                    // 指定ユーザーの情報を認証エンティティリストに挿入
                    foreach (var userPermissionData in userPermissions)
                    {
                        // The second key is "_" plus the user ID, so user "u1" gives "_u1". Group
                        // code and group type are passed as null, which is the form of a row that
                        // has no group code.
                        var entity = new AuthDrawerEntity(sb.ToString(), "_" + userPermissionData.UserId,
                            companyCode, cabinetCode, drawerCode, subDrawerCode, null,
                            userPermissionData.UserId, userPermissionData.Read, userPermissionData.Write, null);
                        newAuthDrawerEntity.Add(entity);
                    }


                    // 認証情報を登録
                    authDrawerTable.Add(newAuthDrawerEntity);
                    // 進捗を更新
                    progDlg.UpdateUI(() =>
                    {
                        // The second step is done: the requested rows are inserted.
                        progDlg.ProgressValue++;
                    });




                    // 認証情報の削除チェック
                    bool deleteFlag = true;
                    // Old rows whose user ID matches no new row are collected as removed users.
                    // For example, old users u1 and u2 against new users u1 and u3 give u2. The
                    // table is already written at this point, so this list only decides the
                    // sub-drawer delete and the delete logs.
                    var deleteEntityCollection = new List<AuthDrawerEntity>();
                    foreach (var oldAuthDrawerEntity in oldAuthDrawerList)
                    {
                        deleteFlag = true;
                        foreach (var newEntity in newAuthDrawerEntity)
                        {
                            // 古い情報の利用者と、新しい情報の利用者が同じか
                            if (oldAuthDrawerEntity.UserId.Equals(newEntity.UserId) == true)
                            {
                                deleteFlag = false;
                                // Each match takes the new row out of the list so that it cannot
                                // match a second old row. Removing from the list being enumerated
                                // works here only because the break leaves the inner foreach
                                // before its enumerator advances.
                                newAuthDrawerEntity.Remove(newEntity);
                                break;
                            }
                        }

                        // 利用者が同じでなかった場合は認証情報を削除
                        if (deleteFlag == true)
                        {
                            deleteEntityCollection.Add(oldAuthDrawerEntity);
                        }
                    }

                    // Only when the target is a top-level drawer (empty sub drawer code) are the
                    // removed users also stripped from the sub drawers under it. A change on a sub
                    // drawer touches that sub drawer alone.
                    if (deleteEntityCollection != null && deleteEntityCollection.Count > 0 && string.IsNullOrEmpty(subDrawerCode))
                    {
                        MDrawerTable mdrawerTable = new MDrawerTable(Global.SelectedBackupGenerationStorageAccountName);
                        // MDrawerTable.Search returns the drawer rows for this company, cabinet
                        // and drawer. Rows without a SubDrawerCode are skipped, so only rows that
                        // carry a sub drawer code get a delete.
                        var subDrawerEntitys = mdrawerTable.Search(companyCode, cabinetCode, drawerCode);
                        foreach (var delete in deleteEntityCollection)
                        {
                            foreach (var subDrawerEntity in subDrawerEntitys)
                            {
                                if (string.IsNullOrEmpty(subDrawerEntity.SubDrawerCode))
                                    continue;
                                // Called once for each pair of removed user and sub drawer. For
                                // example, two removed users and three sub drawers make six calls.
                                authDrawerTable.DeleteByDrawerCodeAndUserId(companyCode, cabinetCode, drawerCode, subDrawerEntity.SubDrawerCode, delete.UserId);
                            }
                        }

                    }

                    // 進捗を更新
                    progDlg.UpdateUI(() =>
                    {
                        // The third step is done: the sub-drawer delete, which is empty for a sub
                        // drawer target or when no user was removed.
                        progDlg.ProgressValue++;
                    });

                    // Writes one AuthDrawerUserDelete log per removed user, with that user ID as
                    // the target and no detail text.
                    if (deleteEntityCollection.Count > 0)
                    {
                        foreach (AuthDrawerEntity entity in deleteEntityCollection)
                        {
                            // 認証情報を削除したのでログに記録
                            AddLogManagement(companyCode, loginUser.UserId, loginUser.UserName, cabinetCode, null,
                                loginUser.SessionId,
                                logManagementOperationCode.AuthDrawerUserDelete,
                                drawerCode,
                                subDrawerCode,
                                true, logManagementErrorCode.Succeed, entity.UserId, null);
                        }
                    }
                    // 進捗を更新
                    progDlg.UpdateUI(() =>
                    {
                        progDlg.ProgressValue++;
                    });
                    #endregion

                    #region new Update AuthDrawerUser

                    // The requested rows are rebuilt from userPermissions because the delete check
                    // above trimmed newAuthDrawerEntity.
                    var updateAuthDrawerEntity = new List<AuthDrawerEntity>();
                    // 指定ユーザーの情報を認証エンティティリストに挿入
                    foreach (var userPermissionData in userPermissions)
                    {
                        AuthDrawerEntity entity = new AuthDrawerEntity(sb.ToString(), "_" + userPermissionData.UserId,
                            companyCode, cabinetCode, drawerCode, subDrawerCode, null,
                            userPermissionData.UserId, userPermissionData.Read, userPermissionData.Write, null);
                        updateAuthDrawerEntity.Add(entity);
                    }

                    bool addFlag = true;
                    List<AuthDrawerEntity> addEntityCollection = new List<AuthDrawerEntity>();
                    List<AuthDrawerEntity> updateEntityCollection = new List<AuthDrawerEntity>();
                    // Each requested row is matched by user ID against oldAuthDrawerList. A match
                    // with a different Read or Write flag is an update, a match with equal flags
                    // is neither, and no match is an add. For example, old u1 with Read only and
                    // new u1 with Read and Write is an update, and a new u3 is an add.
                    foreach (var updateAuthDrawerEntity1 in updateAuthDrawerEntity)
                    {
                        addFlag = true;

                        foreach (var oldAuthDrawerEntity in oldAuthDrawerList)
                        {
                            // 古い情報の利用者と、新しい情報の利用者が同じか
                            if (updateAuthDrawerEntity1.UserId.Equals(oldAuthDrawerEntity.UserId) == true)
                            {
                                //読み書き権限　どちらかが変更されていたら
                                if (oldAuthDrawerEntity.Read != updateAuthDrawerEntity1.Read || oldAuthDrawerEntity.Write != updateAuthDrawerEntity1.Write)
                                {
                                    updateEntityCollection.Add(updateAuthDrawerEntity1);
                                }
                                addFlag = false;
                                // Removing the matched old row means that a user ID repeated in
                                // userPermissions finds no old row the second time and is counted
                                // as an add.
                                oldAuthDrawerList.Remove(oldAuthDrawerEntity);
                                break;
                            }
                        }

                        // 利用者が同じでなかった場合は認証情報を追加
                        if (addFlag == true)
                        {
                            addEntityCollection.Add(updateAuthDrawerEntity1);
                        }
                    }


                    // Each added user is logged with the detail "Write" when its Write flag is set
                    // and "Read" otherwise.
                    if (addEntityCollection.Count > 0)
                    {
                        foreach (AuthDrawerEntity entity in addEntityCollection)
                        {
                            // 認証情報を追加したのでログに記録
                            AddLogManagement(companyCode, loginUser.UserId, loginUser.UserName, cabinetCode, null,
                                loginUser.SessionId,
                                logManagementOperationCode.AuthDrawerUserAdd,
                                drawerCode,
                                subDrawerCode,
                                true, logManagementErrorCode.Succeed, entity.UserId, entity.Write ? "Write" : "Read");
                        }
                    }

                    // 進捗を更新
                    progDlg.UpdateUI(() =>
                    {
                        // The fifth step is done: the add logs.
                        progDlg.ProgressValue++;
                    });

                    // Updates use the same detail text, logged as AuthDrawerUserUpdate.
                    if (updateEntityCollection.Count > 0)
                    {
                        foreach (AuthDrawerEntity entity in updateEntityCollection)
                        {
                            // 認証情報を更新したのでログに記録
                            AddLogManagement(companyCode, loginUser.UserId, loginUser.UserName, cabinetCode, null,
                                loginUser.SessionId,
                                logManagementOperationCode.AuthDrawerUserUpdate,
                                drawerCode,
                                subDrawerCode,
                                true, logManagementErrorCode.Succeed, entity.UserId, entity.Write ? "Write" : "Read");
                        }
                    }
                    // 進捗を更新
                    progDlg.UpdateUI(() =>
                    {
                        progDlg.ProgressValue++;
                    });
                    #endregion

                    // プログレスバーを完了に
                    progDlg.UpdateUI(() =>
                    {
                        // The title switches to the completion message just before the finally
                        // closes the dialog.
                        progDlg.Title = Resources.MsgComplete;
                    });
                }
                catch (Exception ex)
                {
                    // Kept so the calling thread can raise it after the dialog closes.
                    workerError = ex;
                }
                finally
                {
                    // プログレスバーを閉じる
                    progDlg.UpdateUI(() =>
                    {
                        // Close runs in finally, so the modal ShowDialog on the calling thread
                        // returns whether the work finished or threw.
                        progDlg.Close();
                    });
                }
            })));

            // Copies the calling thread's cultures to the worker so that culture-dependent
            // operations there use the same cultures.
            th.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            th.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            th.Start();
            // ShowDialog blocks the caller until the worker's finally closes the dialog. This
            // method therefore continues only after every table write and log is done, or after
            // the worker has failed.
            progDlg.ShowDialog();
            if (workerError != null)
            {
                // Rethrows the worker's exception on the calling thread so the caller sees the
                // failure.
                throw workerError;
            }

        }


        #endregion

        #region グループ

        /// <summary>
        /// Returns one GroupPermissionData for each group code found among the drawer's group rows,
        /// named from the cabinet group list or the company AD group list. It returns null when one
        /// of the three caught storage exceptions occurs, and any other exception propagates.
        /// </summary>
        public List<GroupPermissionData> SearchAuthDrawerGroupByGroupPermission(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode, int maxAcquisitionNum)
        {
            List<GroupPermissionData> groupPermissionList;
            try
            {
                // ドロワー権限テーブル生成
                var authDrawerTable = new AuthDrawerTable(Global.SelectedBackupGenerationStorageAccountName);
                // 指定キャビネットのドロワー権限一覧を取得
                List<AuthDrawerEntity> authDrawerList = authDrawerTable.SearchExistGroupCode(companyCode, cabinetCode, drawerCode, subDrawerCode);

                // キャビネットグループテーブル生成
                var mCabinetGroupTable = new MCabinetGroupTable(Global.SelectedBackupGenerationStorageAccountName);
                // 指定キャビネットのキャビネット認証グループ一覧を取得
                List<MCabinetGroupEntity> cabinetGroupList = mCabinetGroupTable.SearchByCabinetCode(companyCode, cabinetCode);

                // AD認証グループテーブル生成
                var mAdGroupTable = new MAdGroupTable(Global.SelectedBackupGenerationStorageAccountName);
                // 指定会社のAD認証グループ一覧を取得
                List<MAdGroupEntity> adGroupList = mAdGroupTable.Search(companyCode);

                // 取得したエンティティリストから戻り値用のリストに挿入
                groupPermissionList = new List<GroupPermissionData>();
                // Holds the lower-cased codes already emitted. A group has one row per member, so
                // the rows for members u1 and u2 of G1 give one entry for G1, and its Read and
                // Write flags come from the first row seen.
                List<string> groupCodeHistory = new List<string>();

                // キャビネット認証グループを走査
                foreach (var authDrawerEntity in authDrawerList)
                {
                    foreach (var mCabinetGroupEntity in cabinetGroupList)
                    {
                        // Codes compare case-insensitively under the current culture. Removing the
                        // matched cabinet group and then breaking keeps the list edit safe for the
                        // enumerator and stops later rows of the same group from matching it
                        // again.
                        if (mCabinetGroupEntity.GroupCode.Equals(authDrawerEntity.GroupCode, StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (!groupCodeHistory.Contains(authDrawerEntity.GroupCode.ToLower()))
                            {
                                // Cabinet groups are checked before AD groups, so a code present
                                // in both lists is typed GROUP_TYPE_CFS. The AD loop then finds
                                // that code in the history and only removes the AD entry.
                                var entity = new GroupPermissionData(authDrawerEntity.GroupCode, mCabinetGroupEntity.GroupName,
                                            authDrawerEntity.Read, authDrawerEntity.Write, AuthDrawerEntity.GROUP_TYPE_CFS);
                                groupPermissionList.Add(entity);
                                groupCodeHistory.Add(authDrawerEntity.GroupCode.ToLower());
                            }

                            cabinetGroupList.Remove(mCabinetGroupEntity);
                            break;
                        }
                    }


                    //AD認証グループを走査
                    foreach (var mAdGroupEntity in adGroupList)
                    {
                        // A row whose group code is in neither list produces no entry.
                        if (mAdGroupEntity.GroupCode.Equals(authDrawerEntity.GroupCode, StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (!groupCodeHistory.Contains(authDrawerEntity.GroupCode.ToLower()))
                            {
                                var entity = new GroupPermissionData(authDrawerEntity.GroupCode, mAdGroupEntity.GroupName,
                                            authDrawerEntity.Read, authDrawerEntity.Write, AuthDrawerEntity.GROUP_TYPE_AD);
                                groupPermissionList.Add(entity);
                                groupCodeHistory.Add(authDrawerEntity.GroupCode.ToLower());
                            }
                            adGroupList.Remove(mAdGroupEntity);
                            break;
                        }
                    }
                }
                // 取得件数制限指定時は制限を適用
                if (maxAcquisitionNum > 0)
                {
                    // A maxAcquisitionNum of zero or less returns every group. A positive value
                    // keeps the first N in the order built above, so five groups with a limit of 3
                    // keep the first three.
                    IEnumerable<GroupPermissionData> result =
                                  groupPermissionList.Select(entity => entity).Take(maxAcquisitionNum);
                    groupPermissionList = result.ToList();
                }
            }
            catch (DataServiceRequestException de)
            {
                // The three storage exception types are logged and turned into a null result, so
                // callers must handle null as well as an empty list.
                Logger.SendErrorLog(de, "****mCabinetGroup,mAdGroupもしくはauthDrawerのプロパティに格納できない****");
                groupPermissionList = null;
            }
            catch (UriFormatException ufe)
            {
                Logger.SendErrorLog(ufe, "****mCabinetGroup,mAdGroupもしくはauthDrawerの指定したPartitionKeyやRowKeyが長すぎる****");
                groupPermissionList = null;
            }
            catch (DataServiceQueryException dsqe)
            {
                Logger.SendErrorLog(dsqe, "****mCabinetGroup,mAdGroupもしくはauthDrawerのエンティティが見つからない****");
                groupPermissionList = null;
            }
            return groupPermissionList;
        }



        /// <summary>
        /// Sets the authorization drawer group.
        /// </summary>
        /// <param name="loginUser"></param>
        ///<param name="companyCode">The company code.</param>
        ///<param name="cabinetCode">The cabinet code.</param>
        ///<param name="drawerCode">The drawer code.</param>
        ///<param name="subDrawerCode">The sub drawer code.</param>
        ///<param name="groupPermissions">The permissions data.</param>
        public void ReplaceAuthDrawerGroup(CabinetAuthServiceWeb.LoginUser loginUser, string companyCode, string cabinetCode, string drawerCode, string subDrawerCode, GroupPermissionData[] groupPermissions)
        {
            // Uses the same six-step progress layout as the user replacement, with one increment
            // after each stage.
            var progDlg = new ProgressDialog();
            progDlg.Title = Resources.MsgProcessing;
            progDlg.Owner = Application.Current.MainWindow;
            progDlg.ProgressMinimumValue = 0;
            progDlg.ProgressMaximumValue = 6;
            progDlg.ProgressValue = 0;

            // The finally below closes the dialog whether the steps complete or throw.
            var th = new Thread((new ThreadStart(() =>
            {
                try
                {
                    #region authDrawer
                    // 削除前のドロワー権限情報を取得
                    var authDrawerTable = new AuthDrawerTable(Global.SelectedBackupGenerationStorageAccountName);
                    // The old group rows are read before the delete because the comparisons below
                    // need the previous members and flags.
                    List<AuthDrawerEntity> oldAuthDrawerList = authDrawerTable.SearchExistGroupCode(companyCode, cabinetCode, drawerCode, subDrawerCode);

                    // 認証グループの情報を削除
                    authDrawerTable.DeleteExistGroupCode(companyCode, cabinetCode, drawerCode, subDrawerCode);

                    // 進捗を更新
                    progDlg.UpdateUI(() =>
                    {
                        progDlg.ProgressValue++;
                    });


                    // Builds the same composite code as in the user replacement, for example
                    // "C01_K02_D03" or "C01_K02_D03_S04".
                    var sb = new StringBuilder();
                    sb.Append(companyCode);
                    sb.Append("_");
                    sb.Append(cabinetCode);
                    sb.Append("_");
                    sb.Append(drawerCode);
                    if (!string.IsNullOrEmpty(subDrawerCode))
                    {
                        sb.Append("_");
                        sb.Append(subDrawerCode);
                    }

                    // AD認証グループユーザーテーブル生成
                    var mAdGroupUserTable = new MAdGroupUserTable(Global.SelectedBackupGenerationStorageAccountName);
                    // キャビネット認証グループユーザーテーブル生成
                    var mCabinetGroupUserTable = new MCabinetGroupUserTable(Global.SelectedBackupGenerationStorageAccountName);

                    // 認証グループの指定ユーザーの情報を認証エンティティリストに挿入
                    List<AuthDrawerEntity> newAuthDrawerEntity = new List<AuthDrawerEntity>();
                    // Each selected group is expanded into one row per member. GROUP_TYPE_AD
                    // groups take their members from the company's AD group user table, and any
                    // other type takes them from the cabinet group user table. A group with no
                    // members adds no rows.
                    foreach (var groupPermissionData in groupPermissions)
                    {
                        // AD認証グループが選択されている場合
                        if (groupPermissionData.GroupType == AuthDrawerEntity.GROUP_TYPE_AD)
                        {
                            // 指定会社のAD認証グループに属するユーザーを取得する
                            var mAdGroupUserEntitys = mAdGroupUserTable.SearchByGroupCode(companyCode, groupPermissionData.GroupCode);
                            foreach (var mAdGroupUserEntity in mAdGroupUserEntitys)
                            {
                                // The key is the group code, "_" and the user ID, so group "G1"
                                // and member "u1" give "G1_u1". Every member gets the group's
                                // Read, Write and GroupType.
                                var entity = new AuthDrawerEntity(sb.ToString(), groupPermissionData.GroupCode + "_" + mAdGroupUserEntity.UserId,
                                    companyCode, cabinetCode, drawerCode, subDrawerCode, groupPermissionData.GroupCode,
                                    mAdGroupUserEntity.UserId, groupPermissionData.Read, groupPermissionData.Write, groupPermissionData.GroupType);
                                newAuthDrawerEntity.Add(entity);
                            }
                        }
                        // キャビネット認証グループが選択されていた場合
                        else
                        {
                            // mCabinetGroupUserテーブル検索
                            var mCabinetGroupUserEntitys = mCabinetGroupUserTable.Search(companyCode, cabinetCode, groupPermissionData.GroupCode);
                            foreach (var mCabinetGroupUserEntity in mCabinetGroupUserEntitys)
                            {
                                var entity = new AuthDrawerEntity(sb.ToString(), groupPermissionData.GroupCode + "_" + mCabinetGroupUserEntity.UserId,
                                    companyCode, cabinetCode, drawerCode, subDrawerCode, groupPermissionData.GroupCode,
                                    mCabinetGroupUserEntity.UserId, groupPermissionData.Read, groupPermissionData.Write, groupPermissionData.GroupType);
                                newAuthDrawerEntity.Add(entity);
                            }
                        }
                    }



                    // 認証グループの情報を登録
                    authDrawerTable.Add(newAuthDrawerEntity);
                    // 進捗を更新
                    progDlg.UpdateUI(() =>
                    {
                        progDlg.ProgressValue++;
                    });




                    // 認証情報の削除チェック
                    bool deleteFlag = true;
                    var deleteEntityCollection = new List<AuthDrawerEntity>();
                    // Old and new rows match only when both the user ID and the group code agree.
                    // string.Equals accepts nulls and compares case-sensitively, so a user moved
                    // from G1 to G2 counts as removed from G1.
                    foreach (var oldAuthDrawerEntity in oldAuthDrawerList)
                    {
                        deleteFlag = true;
                        foreach (var newEntity in newAuthDrawerEntity)
                        {
                            // 古い情報の利用者と、新しい情報の利用者が同じか
                            if (oldAuthDrawerEntity.UserId.Equals(newEntity.UserId) == true && string.Equals(oldAuthDrawerEntity.GroupCode, newEntity.GroupCode))
                            {
                                deleteFlag = false;
                                // Removing the matched new row before the break keeps it from
                                // pairing with a second old row and leaves the enumerator unused
                                // afterwards.
                                newAuthDrawerEntity.Remove(newEntity);
                                break;
                            }
                        }

                        // 利用者が同じでなかった場合は認証情報を削除
                        if (deleteFlag == true)
                        {
                            deleteEntityCollection.Add(oldAuthDrawerEntity);
                        }
                    }


                    // Deletions are tracked per group as the distinct group codes of unmatched old
                    // rows. G1 lands here as soon as any one of its old member rows has no match,
                    // for example when member u2 left G1 while u1 stayed.
                    var deleteGroupCode = deleteEntityCollection.Select(entity => entity.GroupCode).Distinct();
                    List<string> realDeleteCollection = deleteGroupCode.ToList();
                    // As for users, the delete into sub drawers runs only for a top-level drawer.
                    // DeleteByDrawerCodeAndGroupCode is called once for each pair of removed group
                    // code and sub drawer that has a sub drawer code.
                    if (realDeleteCollection != null && realDeleteCollection.Count > 0 && string.IsNullOrEmpty(subDrawerCode))
                    {
                        MDrawerTable mdrawerTable = new MDrawerTable(Global.SelectedBackupGenerationStorageAccountName);
                        var subDrawerEntitys = mdrawerTable.Search(companyCode, cabinetCode, drawerCode);
                        foreach (var delete in realDeleteCollection)
                        {
                            foreach (var subDrawerEntity in subDrawerEntitys)
                            {
                                if (string.IsNullOrEmpty(subDrawerEntity.SubDrawerCode))
                                    continue;
                                authDrawerTable.DeleteByDrawerCodeAndGroupCode(companyCode, cabinetCode, drawerCode, subDrawerEntity.SubDrawerCode, delete);
                            }
                        }

                    }

                    // 進捗を更新
                    progDlg.UpdateUI(() =>
                    {
                        progDlg.ProgressValue++;
                    });

                    // 認証情報を削除したのでログに記録
                    foreach (string groupCode in realDeleteCollection)
                    {
                        Thread.Sleep(1);
                        // Writes one AuthDrawerGroupDelete log per distinct removed group code,
                        // with the group code set and no user target or detail text.
                        AddLogManagement(companyCode, loginUser.UserId, loginUser.UserName, cabinetCode, groupCode,
                            loginUser.SessionId,
                            logManagementOperationCode.AuthDrawerGroupDelete,
                            drawerCode,
                            subDrawerCode,
                            true, logManagementErrorCode.Succeed, null, null);
                    }
                    // 進捗を更新
                    progDlg.UpdateUI(() =>
                    {
                        progDlg.ProgressValue++;
                    });
                    #endregion

                    #region newdetect update

                    // The group members are queried again because the delete check above trimmed
                    // newAuthDrawerEntity.
                    List<AuthDrawerEntity> updateAuthDrawerEntity = new List<AuthDrawerEntity>();
                    // 追加、更新判定用に認証グループのユーザーを再度検索する
                    foreach (var groupPermissionData in groupPermissions)
                    {
                        // AD認証グループが選択されている場合
                        if (groupPermissionData.GroupType == AuthDrawerEntity.GROUP_TYPE_AD)
                        {
                            var mAdGroupUserEntitys = mAdGroupUserTable.SearchByGroupCode(companyCode, groupPermissionData.GroupCode);
                            foreach (var mAdGroupUserEntity in mAdGroupUserEntitys)
                            {
                                var entity = new AuthDrawerEntity(sb.ToString(), groupPermissionData.GroupCode + "_" + mAdGroupUserEntity.UserId,
                                    companyCode, cabinetCode, drawerCode, subDrawerCode, groupPermissionData.GroupCode,
                                    mAdGroupUserEntity.UserId, groupPermissionData.Read, groupPermissionData.Write, groupPermissionData.GroupType);
                                updateAuthDrawerEntity.Add(entity);
                            }
                            // An AD group is fully handled at this point, and the continue sends
                            // every other type to the cabinet group user table.
                            continue;
                        }
                        var mCabinetGroupUserEntitys = mCabinetGroupUserTable.Search(companyCode, cabinetCode, groupPermissionData.GroupCode);
                        foreach (var mCabinetGroupUserEntity in mCabinetGroupUserEntitys)
                        {
                            var entity = new AuthDrawerEntity(sb.ToString(), groupPermissionData.GroupCode + "_" + mCabinetGroupUserEntity.UserId,
                                companyCode, cabinetCode, drawerCode, subDrawerCode, groupPermissionData.GroupCode,
                                mCabinetGroupUserEntity.UserId, groupPermissionData.Read, groupPermissionData.Write, groupPermissionData.GroupType);
                            updateAuthDrawerEntity.Add(entity);
                        }
                    }



                    // 認証情報の追加、更新チェック
                    bool addFlag = true;
                    List<AuthDrawerEntity> addEntityCollection = new List<AuthDrawerEntity>();
                    List<AuthDrawerEntity> updateEntityCollection = new List<AuthDrawerEntity>();
                    // Uses the same add/update split as for users, but matches on user ID and
                    // group code together. For example, old G1_u1 with Read only and a requested
                    // G1 with Read and Write make G1_u1 an update.
                    foreach (var updateAuthDrawerEntity1 in updateAuthDrawerEntity)
                    {
                        addFlag = true;

                        foreach (var oldAuthDrawerEntity in oldAuthDrawerList)
                        {
                            // 古い情報の利用者と、新しい情報の利用者が同じか
                            if (updateAuthDrawerEntity1.UserId.Equals(oldAuthDrawerEntity.UserId) == true && string.Equals(updateAuthDrawerEntity1.GroupCode, oldAuthDrawerEntity.GroupCode))
                            {
                                //読み書き権限　どちらかが変更されていたら
                                if (oldAuthDrawerEntity.Read != updateAuthDrawerEntity1.Read || oldAuthDrawerEntity.Write != updateAuthDrawerEntity1.Write)
                                {
                                    updateEntityCollection.Add(updateAuthDrawerEntity1);
                                }
                                addFlag = false;
                                // Removing the matched old row keeps one old row from matching two
                                // requested rows, such as when the same group is selected twice.
                                oldAuthDrawerList.Remove(oldAuthDrawerEntity);
                                break;
                            }
                        }

                        // 利用者が同じでなかった場合は認証情報を追加
                        if (addFlag == true)
                        {
                            addEntityCollection.Add(updateAuthDrawerEntity1);
                        }
                    }


                    // Adds and updates are logged per group, not per member, as the distinct group
                    // codes of added rows and of updated rows. G1 is logged as added if any of its
                    // members is new.
                    var getAddGroupCode = addEntityCollection.Select(entity => entity.GroupCode).Distinct();
                    List<string> realAddCollection = getAddGroupCode.ToList();
                    var getUpdateGroupCode = updateEntityCollection.Select(entity => entity.GroupCode).Distinct();
                    List<string> realUpdateCollection = getUpdateGroupCode.ToList();
                    foreach (string groupCode in realAddCollection)
                    {
                        Thread.Sleep(1);
                        // The detail comes from the first row of the group: "Write" when its Write
                        // flag is set, otherwise "Read". All rows built from one
                        // GroupPermissionData share its flags.
                        var getEntity = addEntityCollection.Where(e => e.GroupCode == groupCode).FirstOrDefault();
                        // 認証情報を追加したのでログに記録
                        AddLogManagement(companyCode, loginUser.UserId, loginUser.UserName, cabinetCode, groupCode,
                            loginUser.SessionId,
                            logManagementOperationCode.AuthDrawerGroupAdd,
                            drawerCode,
                            subDrawerCode,
                            true, logManagementErrorCode.Succeed, null, getEntity != null && getEntity.Write ? "Write" : "Read");
                    }

                    // 進捗を更新
                    progDlg.UpdateUI(() =>
                    {
                        progDlg.ProgressValue++;
                    });

                    // Updates follow the same per-group rule and are logged as
                    // AuthDrawerGroupUpdate.
                    foreach (string groupCode in realUpdateCollection)
                    {
                        Thread.Sleep(1);
                        var getEntity = updateEntityCollection.Where(e => e.GroupCode == groupCode).FirstOrDefault();
                        // 認証情報を更新したのでログに記録
                        AddLogManagement(companyCode, loginUser.UserId, loginUser.UserName, cabinetCode, groupCode,
                            loginUser.SessionId,
                            logManagementOperationCode.AuthDrawerGroupUpdate,
                            drawerCode,
                            subDrawerCode,
                            true, logManagementErrorCode.Succeed, null, getEntity != null && getEntity.Write ? "Write" : "Read");
                    }




                    // 進捗を更新
                    progDlg.UpdateUI(() =>
                    {
                        progDlg.ProgressValue++;
                    });
                    #endregion

                    // プログレスバーを完了に
                    progDlg.UpdateUI(() =>
                    {
                        progDlg.Title = Resources.MsgComplete;
                    });
                }
                finally
                {
                    // プログレスバーを閉じる
                    progDlg.UpdateUI(() =>
                    {
                        // Closing in finally lets ShowDialog on the calling thread return even
                        // when a step throws.
                        progDlg.Close();
                    });
                }
            })));

            th.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            th.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            th.Start();
            // Blocks until the worker closes the dialog. Unlike the user replacement, no worker
            // exception is stored for this thread to rethrow.
            progDlg.ShowDialog();

        }
        /// <summary>
        /// キャビネットの所有者かどうか
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <param name="userId">ユーザーID</param>
        /// <returns>true:キャビネットの所有者、false:キャビネットの所有者ではない</returns>
        public bool IsCabinetOwner(string companyCode, string cabinetCode, string userId)
        {
            // AuthCabinetTable.Search is given the current local time. Any returned row means
            // true, and a null or empty result means false.
            var authCabinetTable = new AuthCabinetTable(Global.SelectedBackupGenerationStorageAccountName);
            List<AuthCabinetEntity> entityList = authCabinetTable.Search(companyCode, cabinetCode, userId, DateTime.Now);
            if (entityList == null || entityList.Count == 0) return false;
            return true;
        }

        #endregion
        /// <summary>
        /// キャビネットに設定されていないAD認証グループを取得
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <param name="maxAcquisitionNum">取得グループ数</param>
        /// <returns></returns>
        public List<CabinetAdGroupData> SearchAdGroupExceptCabinetUser(string companyCode, string cabinetCode, int maxAcquisitionNum)
        {
            // Returns the company's AD groups minus those already registered to the cabinet, each
            // wrapped as CabinetAdGroupData with false as its second argument. It returns null on
            // the three caught storage exceptions.
            try
            {
                // AD認証グループテーブル生成
                var mAdGroupTable = new MAdGroupTable(Global.SelectedBackupGenerationStorageAccountName);
                // 指定会社のAD認証グループ一覧を取得
                List<MAdGroupEntity> mAdGroupEntities = mAdGroupTable.Search(companyCode);
                //キャビネットADグループテーブル生成
                var mCabinetAdGroupTable = new MCabinetAdGroupTable(Global.SelectedBackupGenerationStorageAccountName);
                //指定会社および指定キャビネットに登録されているAD認証グループ一覧を取得
                List<MCabinetAdGroupEntity> mCabinetAdGroupEntities = mCabinetAdGroupTable.SearchByComapnyCodeAndCabinetCode(companyCode, cabinetCode);

                // キャビネットに登録済みのAD認証グループを一覧から除外
                foreach (var mCabinetAdGroupEntity in mCabinetAdGroupEntities)
                {
                    // Codes compare with the default ordinal, case-sensitive Equals. Each cabinet
                    // entry removes at most one company group, and the break ends the inner loop
                    // before the list's enumerator moves on. For example, company groups A, B and
                    // C with cabinet group B leave A and C.
                    foreach (var mAdGroupEntity in mAdGroupEntities)
                    {
                        if (mAdGroupEntity.GroupCode.Equals(mCabinetAdGroupEntity.GroupCode))
                        {
                            mAdGroupEntities.Remove(mAdGroupEntity);
                            break;
                        }
                    }
                }
                // The limit applies after the exclusion, so a limit of 2 on the remaining A, C and
                // D keeps A and C. Zero or less keeps all of them.
                if (maxAcquisitionNum > 0)
                {
                    IEnumerable<MAdGroupEntity> result =
                                  mAdGroupEntities.Select(entity => entity).Take(maxAcquisitionNum);//TakeでmaxAcquisitionNum(検索数上限)以下になるようにする
                    mAdGroupEntities = result.ToList();
                }

                var cabinetAdGroupDataList = new List<CabinetAdGroupData>();
                foreach (var mAdGroupEntity1 in mAdGroupEntities)
                {
                    // Each remaining company AD group becomes one CabinetAdGroupData, in the order
                    // of the company list.
                    cabinetAdGroupDataList.Add(new CabinetAdGroupData(mAdGroupEntity1, false));
                }
                return cabinetAdGroupDataList;
            }
            catch (DataServiceRequestException de)
            {
                Logger.SendErrorLog(de, "****mAdGroupもしくはmCabinetAdGroupのプロパティに格納できない****");
                return null;
            }
            catch (UriFormatException ufe)
            {
                Logger.SendErrorLog(ufe, "****mAdGroupもしくはmCabinetAdGroupの指定したPartitionKeyやRowKeyが長すぎる****");
                return null;
            }
            catch (DataServiceQueryException dsqe)
            {
                Logger.SendErrorLog(dsqe, "****mAdGroupもしくはmCabinetAdGroupのエンティティが見つからない****");
                return null;
            }
        }
        #region グループ
        /// <summary>
        /// 指定会社および指定キャビネットに登録されているAD認証グループを取得します。
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <param name="maxAcquisitionNum">最大取得数</param>
        /// <returns>指定会社および指定キャビネットに登録されているAD認証グループのリスト</returns>
        public List<MAdGroupEntity> SearchCabinetAdGroup(string companyCode, string cabinetCode, int maxAcquisitionNum)
        {

            // Returns the company AD groups that are registered to the cabinet, in the order of
            // the cabinet list. Cabinet entries whose code has no company AD group are dropped.
            try
            {
                //キャビネットADグループテーブル生成
                var mCabinetAdGroupTable = new MCabinetAdGroupTable(Global.SelectedBackupGenerationStorageAccountName);
                //指定会社および指定キャビネットに登録されているAD認証グループ一覧を取得
                List<MCabinetAdGroupEntity> mCabinetAdGroupEntities = mCabinetAdGroupTable.SearchByComapnyCodeAndCabinetCode(companyCode, cabinetCode);
                //指定会社のAD認証グループ一覧を取得
                var mAdGroupTable = new MAdGroupTable(Global.SelectedBackupGenerationStorageAccountName);
                List<MAdGroupEntity> mAdGroupEntities = mAdGroupTable.Search(companyCode);

                // 取得したエンティティリストから戻り値用のリストに挿入
                var cabinetAdGroupDataList = new List<MAdGroupEntity>();
                foreach (var mCabinetAdGroupEntity in mCabinetAdGroupEntities)
                {
                    foreach (var mGroupEntity in mAdGroupEntities)
                    {
                        // Codes compare ordinally and case-sensitively. Removing the matched
                        // company group means it is returned at most once, even if the cabinet
                        // list repeats its code.
                        if (mGroupEntity.GroupCode.Equals(mCabinetAdGroupEntity.GroupCode))
                        {
                            cabinetAdGroupDataList.Add(mGroupEntity);
                            mAdGroupEntities.Remove(mGroupEntity);
                            break;
                        }
                    }
                }

                // A positive maxAcquisitionNum keeps the first N matches, so cabinet groups B and
                // A with a limit of 1 return only B. Zero or less returns all matches.
                if (maxAcquisitionNum > 0)
                {
                    IEnumerable<MAdGroupEntity> result =
                                  cabinetAdGroupDataList.Select(entity => entity).Take(maxAcquisitionNum);//TakeでmaxAcquisitionNum(検索数上限)以下になるようにする
                    cabinetAdGroupDataList = result.ToList();
                }


                return cabinetAdGroupDataList;
            }
            catch (DataServiceRequestException de)
            {
                Logger.SendErrorLog(de, "****mAdGroupもしくはmCabinetAdGroupのプロパティに格納できない****");
                return null;
            }
            catch (UriFormatException ufe)
            {
                Logger.SendErrorLog(ufe, "****mAdGroupもしくはmCabinetAdGroupの指定したPartitionKeyやRowKeyが長すぎる****");
                return null;
            }
            catch (DataServiceQueryException dsqe)
            {
                // As in the other searches, these three storage exception types are logged and
                // return null, and any other exception propagates to the caller.
                Logger.SendErrorLog(dsqe, "****mAdGroupもしくはmCabinetAdGroupのエンティティが見つからない****");
                return null;
            }
        }

        #endregion
    }
}
