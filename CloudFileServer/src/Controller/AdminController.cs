/*
 * Administrator operations over table storage: changing a user's password, listing a cabinet's
 * members and non-members, replacing a cabinet's member list, and filtering a company's users. The
 * search methods read the user and cabinet-user tables through
 * Global.SelectedBackupGenerationStorageAccountName, match rows by UserId in nested loops, and
 * trim the result with Take when a positive maximum is given. ReplaceCabinetUser runs on a worker
 * thread behind a modal progress dialog. It snapshots the cabinet's rows, deletes them and re-adds
 * rows from the requested list, and restores the snapshot if that fails. It then diffs old against
 * new to clear removed members' group and drawer rows and to write audit entries. ChangePassword
 * checks the old password against two stored forms before saving a salted SHA-512 hash and new
 * expiry dates.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Data;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Lib.SimpleProgress;
using CloudFileServer.Properties;
using CfsCommon.Lib;
using CfsUserEntity;
using System.Diagnostics;

#endregion

namespace CloudFileServer.Controller
{
    /// <summary>
    ///     システム管理者コントローラクラス
    /// </summary>
    public partial class AdminController : Controller
    {
        #region Constructors and Destructors

        public AdminController()
        {
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     現パスワードの照合後、パスワードを変更する
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="userId">ユーザID</param>
        /// <param name="oldPassword">現パスワード</param>
        /// <param name="newPassword">変更するパスワード</param>
        /// <returns>パスワードの変更が成功したか失敗したか</returns>
        public bool ChangePassword(string companyCode, string userId, string oldPassword, string newPassword)
        {
            // ユーザーエンティティを取得
            MUserEntity userEntity = this.SearchUser(companyCode, userId, true);
            //// 現在のパスワード（SHAで暗号化されたもの）とDBから取ってきたパスワード（SHAで暗号化されたもの）を照合する(Ver5.0パスワード暗号化対応）
            if (!userEntity.Password.Equals(StringEncryptor.EncryptString(oldPassword)) && !userEntity.Password.Equals(Hash.HashStringBySha512(oldPassword, userId)))
            {
                //（Ver5.0パスワード照合）
                Trace.TraceInformation("現パスワードが誤っている");
                // The change is rejected when oldPassword matches neither stored form: the
                // StringEncryptor.EncryptString output or the SHA-512 hash salted with userId. The
                // new password is always stored in the salted SHA-512 form, so a user still
                // holding the older form moves to the new one on a successful change.
                return false;
            }

            // 会社エンティティを取得
            MCompanyEntity companyEntity = this.SearchCompany(companyCode, true);

            // ユーザを更新する
            // パスワード登録
            userEntity.Password = Hash.HashStringBySha512(newPassword, userId);

            //（Ver5.0パスワード有効期限対応）
            // パスワード有効日数
            userEntity.PasswordExpireDate = DateTime.Now.AddDays(companyEntity.PasswordValidDay);
            // Expiry is counted from now by the company's PasswordValidDay, so 90 gives a date 90
            // days ahead. Both dates use local time from separate DateTime.Now reads.
            userEntity.PasswordChangeDate = DateTime.Now;

            // The write goes through an MUserTable built with null, whereas the search methods
            // below build their tables from Global.SelectedBackupGenerationStorageAccountName.
            var mUserTable = new MUserTable(null);

            mUserTable.Update(userEntity);
            // true is returned only once Update has returned; an exception from Update propagates
            // to the caller instead of yielding false.
            return true;
        }

        /// <summary>
        ///     キャビネットユーザ以外のユーザの検索
        /// </summary>
        /// <param name="companyCode">検索条件：会社コード(必須入力)</param>
        /// <param name="cabinetCode">検索条件：キャビネットコード(必須入力)</param>
        /// <param name="maxAcquisitionNum">最大取得件数</param>
        /// <returns>1キャビネット情報</returns>
        public List<CabinetUserData> SearchUserExceptCabinetUser(string companyCode, string cabinetCode,
            int maxAcquisitionNum)
        {
            // Loads every user of the company and the cabinet's member rows, then removes each
            // member from the user list by UserId, which leaves the non-members. Only the three
            // caught storage exceptions become a logged null; any other exception propagates.
            try
            {
                var muserTable = new MUserTable(Global.SelectedBackupGenerationStorageAccountName);
                List<MUserEntity> userEntities = muserTable.Search(companyCode);

                var cabinetUserTable = new MCabinetUserTable(Global.SelectedBackupGenerationStorageAccountName);
                List<MCabinetUserEntity> cabinetUserEntities = cabinetUserTable.SearchByComapnyCodeAndCabinetCode(companyCode, cabinetCode);

                foreach (MCabinetUserEntity cabinetUserEntity in cabinetUserEntities)
                {
                    foreach (MUserEntity userEntity in userEntities)
                    {
                        if (userEntity.UserId.Equals(cabinetUserEntity.UserId))
                        {
                            // The removal inside the foreach is followed at once by break, which
                            // leaves the inner loop before its enumerator would throw on the
                            // changed list. A second member row for the same UserId then finds
                            // nothing left to remove.
                            userEntities.Remove(userEntity);
                            break;
                        }
                    }
                }

                // A cap of zero or less means no limit. With 50 non-members and maxAcquisitionNum
                // 20, the first 20 are kept in the order Search returned them.
                if (maxAcquisitionNum > 0)
                {
                    IEnumerable<MUserEntity> userEntityList = from entity in userEntities select entity;
                    userEntityList = userEntityList.Take(maxAcquisitionNum);
                    userEntities = userEntityList.ToList();
                }

                List<CabinetUserData> results = new List<CabinetUserData>();

                foreach (MUserEntity userEntity in userEntities)
                {
                    // Every non-member is wrapped with false as the second CabinetUserData
                    // argument.
                    results.Add(new CabinetUserData(userEntity, false));
                }

                return results;
            }
            catch (DataServiceRequestException ex)
            {
                Logger.SendErrorLog(ex, "****mUserもしくはmCabinetUserのプロパティに格納できない****");
                return null;
            }
            catch (UriFormatException ex)
            {
                Logger.SendErrorLog(ex, "****mUserもしくはmCabinetUserの指定したPartitionKeyやRowKeyが長すぎる****");
                return null;
            }
            catch (DataServiceQueryException ex)
            {
                Logger.SendErrorLog(ex, "****mUserもしくはmCabinetUserのエンティティが見つからない****");
                return null;
            }
        }

        /// <summary>
        ///     キャビネットユーザの検索
        /// </summary>
        /// <param name="companyCode">検索条件：会社コード(必須入力)</param>
        /// <param name="cabinetCode">検索条件：キャビネットコード(必須入力)</param>
        /// <param name="maxAcquisitionNum">最大取得件数</param>
        /// <returns>1キャビネット情報</returns>
        public List<MUserEntity> SearchCabinetUser(string companyCode, string cabinetCode, int maxAcquisitionNum)
        {
            // Makes the same two reads as SearchUserExceptCabinetUser but keeps the matches
            // instead. Results follow the order of the cabinet rows, and a member row with no
            // matching user in the company list is dropped.
            try
            {
                var cabinetUserTable = new MCabinetUserTable(Global.SelectedBackupGenerationStorageAccountName);
                List<MCabinetUserEntity> cabinetUserEntities = cabinetUserTable.SearchByComapnyCodeAndCabinetCode(companyCode, cabinetCode);

                var muserTable = new MUserTable(Global.SelectedBackupGenerationStorageAccountName);
                List<MUserEntity> userEntities = muserTable.Search(companyCode);

                var cabinetUsers = new List<MUserEntity>();
                foreach (MCabinetUserEntity cabinetUserEntity in cabinetUserEntities)
                {
                    foreach (MUserEntity userEntity in userEntities)
                    {
                        if (userEntity.UserId.Equals(cabinetUserEntity.UserId))
                        {
                            cabinetUsers.Add(userEntity);
                            // Removing the matched user means it can be added to cabinetUsers at
                            // most once, even when two cabinet rows carry its UserId. The break
                            // stops the enumerator from going on over the changed list.
                            userEntities.Remove(userEntity);
                            break;
                        }
                    }
                }

                // The cap is applied after matching, so it counts members only; zero or less
                // returns them all.
                if (maxAcquisitionNum > 0)
                {
                    IEnumerable<MUserEntity> cabinetUserList = from entity in cabinetUsers select entity;
                    cabinetUserList = cabinetUserList.Take(maxAcquisitionNum);
                    cabinetUsers = cabinetUserList.ToList();
                }

                return cabinetUsers;
            }
            catch (DataServiceRequestException ex)
            {
                Logger.SendErrorLog(ex, "****mUserもしくはmCabinetUserのプロパティに格納できない****");
                return null;
            }
            catch (UriFormatException ex)
            {
                Logger.SendErrorLog(ex, "****mUserもしくはmCabinetUserの指定したPartitionKeyやRowKeyが長すぎる****");
                return null;
            }
            catch (DataServiceQueryException ex)
            {
                Logger.SendErrorLog(ex, "****mUserもしくはmCabinetUserのエンティティが見つからない****");
                return null;
            }
        }

        /// <summary>
        ///     キャビネットユーザの検索
        /// </summary>
        /// <param name="companyCode">検索条件：会社コード(必須入力)</param>
        /// <param name="cabinetCode">検索条件：キャビネットコード(必須入力)</param>
        /// <param name="maxAcquisitionNum">最大取得件数</param>
        /// <returns>1キャビネット情報</returns>
        public List<CabinetUserData> SearchCabinetUserData(string companyCode, string cabinetCode, int maxAcquisitionNum)
        {
            // Null from SearchCabinetUser means one of its caught storage errors occurred, and
            // that null is passed on unchanged.
            List<MUserEntity> cabinetUsers = this.SearchCabinetUser(companyCode, cabinetCode, maxAcquisitionNum);
            if (cabinetUsers == null)
            {
                return null;
            }
            var cabinetUserTable = new MCabinetUserTable(Global.SelectedBackupGenerationStorageAccountName);
            // A second read of the cabinet rows, this time through Search with the flag true. The
            // CabinetUserData flag set for each member below is whether this result holds a row
            // with that member's UserId.
            List<MCabinetUserEntity> cabinetUserEntities = cabinetUserTable.Search(companyCode, cabinetCode, true);
            var cabinetUserDatas = new List<CabinetUserData>();
            foreach (MUserEntity cabinetUser in cabinetUsers)
            {
                // Matching here is by string equality on UserId; a member with no row in the
                // second result gets false.
                MCabinetUserEntity cabinetUserEntity = cabinetUserEntities.Where(e => e.UserId == cabinetUser.UserId).FirstOrDefault();
                if (cabinetUserEntity != null)
                {
                    cabinetUserDatas.Add(new CabinetUserData(cabinetUser, true));
                }
                else
                {
                    cabinetUserDatas.Add(new CabinetUserData(cabinetUser, false));
                }
            }

            return cabinetUserDatas;
        }

        /// <summary>
        ///     キャビネットユーザの一括更新
        /// </summary>
        /// <param name="loginUser">ログインユーザ</param>
        /// <param name="companyCode">会社コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <param name="users">キャビネットユーザ</param>
        public void ReplaceCabinetUser(
            CabinetAuthServiceWeb.LoginUser loginUser, string companyCode, string cabinetCode, CabinetUserData[] users)
        {
            // Runs the replacement on a worker thread while the modal progress dialog blocks this
            // caller. The method returns only after the dialog is closed in the worker's finally
            // block. Failures are logged and never reported back to the caller.
            var progDlg = new ProgressDialog();

            // プログレスダイアログウィンドウを表示する
            progDlg.Title = Resources.MsgProcessing;
            progDlg.Owner = Application.Current.MainWindow;
            progDlg.ProgressMinimumValue = 0;
            // Eight matches the number of ProgressValue increments the worker makes, one after
            // each of its eight steps.
            progDlg.ProgressMaximumValue = 8;
            progDlg.ProgressValue = 0;
            var thread = new Thread(
                () =>
                {
                    try
                    {
                        var cabinetUserTable = new MCabinetUserTable(Global.SelectedBackupGenerationStorageAccountName);
                        // This snapshot of the current member rows is taken before anything is
                        // deleted. It drives both the rollback and the later diff against the new
                        // list.
                        var cabinetUserEntities = cabinetUserTable.SearchByComapnyCodeAndCabinetCode(companyCode, cabinetCode);
                        progDlg.UpdateUI(
                            () =>
                            {
                                progDlg.ProgressValue++;
                            });

                        List<MCabinetUserEntity> entities = new List<MCabinetUserEntity>();
                        try
                        {
                            // The replace is delete-all then add-all for this company and cabinet,
                            // so between the two calls the cabinet has no member rows.
                            cabinetUserTable.Delete(companyCode, cabinetCode);
                            progDlg.UpdateUI(
                                () =>
                                {
                                    progDlg.ProgressValue++;
                                });

                            foreach (var user in users)
                            {
                                // Each row is built from the combined string plus the UserId and
                                // carries the requested BackupAccess. For example, company "C01"
                                // and cabinet "CAB1" give "C01_CAB1".
                                MCabinetUserEntity entity = new MCabinetUserEntity(
                                    companyCode + "_" + cabinetCode, user.UserId, companyCode, cabinetCode, user.UserId, user.BackupAccess);
                                entities.Add(entity);
                            }

                            cabinetUserTable.Add(entities);
                        }
                        catch (Exception)
                        {
                            // Puts the previous members back from the snapshot.
                            var restoreEntities = new List<MCabinetUserEntity>();
                            // Rebuilds rows from the snapshot with the same combined-string
                            // pattern used for the new rows, keeping each old BackupAccess.
                            foreach (MCabinetUserEntity oldEntity in cabinetUserEntities)
                            {
                                restoreEntities.Add(new MCabinetUserEntity(
                                    companyCode + "_" + cabinetCode, oldEntity.UserId, companyCode, cabinetCode, oldEntity.UserId, oldEntity.BackupAccess));
                            }

                            var restoreTable = new MCabinetUserTable(Global.SelectedBackupGenerationStorageAccountName);
                            // Deleting again clears any rows the failed Add may have written
                            // before the snapshot is added back. The throw then sends the original
                            // exception to the outer catch and skips the diff and audit steps. If
                            // the restore itself fails, that exception reaches the outer catch
                            // instead.
                            restoreTable.Delete(companyCode, cabinetCode);
                            restoreTable.Add(restoreEntities);
                            throw;
                        }
                        progDlg.UpdateUI(
                            () =>
                            {
                                progDlg.ProgressValue++;
                            });

                        // Diffs old against new. An old member absent from the new list is a
                        // removal, and one present with a different BackupAccess is an update.
                        // Matched new rows are taken out of entities, so each later old row scans
                        // fewer entries.
                        bool isDelete = true;
                        var deleteCabinetUsers = new List<MCabinetUserEntity>();
                        var updateCabinetUsers = new List<MCabinetUserEntity>();
                        // Example: old {A true, B false} and new {B true, C false}. A goes to
                        // deleteCabinetUsers, B goes to updateCabinetUsers, and the add loop below
                        // finds C as the only addition.
                        foreach (MCabinetUserEntity cabinetUserEntity in cabinetUserEntities)
                        {
                            isDelete = true;
                            foreach(var entity in entities)
                            {
                                if (cabinetUserEntity.UserId.Equals(entity.UserId))
                                {
                                    if (cabinetUserEntity.BackupAccess != entity.BackupAccess)
                                    {
                                        updateCabinetUsers.Add(entity);
                                    }
                                    isDelete = false;
                                    entities.Remove(entity);
                                    break;
                                }
                            }

                            if (isDelete)
                            {
                                deleteCabinetUsers.Add(cabinetUserEntity);
                            }
                        }

                        // Removed members also lose their rows in the cabinet group-user and auth
                        // drawer tables, which are keyed by company, cabinet and user.
                        this.DeleteCabinetGroupUser(deleteCabinetUsers);
                        progDlg.UpdateUI(
                            () =>
                            {
                                progDlg.ProgressValue++;
                            });

                        this.DeleteAuthDrawer(deleteCabinetUsers);
                        progDlg.UpdateUI(
                            () =>
                            {
                                progDlg.ProgressValue++;
                            });
                        // The diff emptied entities of its matched rows, so the list is rebuilt in
                        // full from users for the add check.
                        entities = new List<MCabinetUserEntity>();
                        foreach (var user in users)
                        {
                            MCabinetUserEntity entity = new MCabinetUserEntity(
                                companyCode + "_" + cabinetCode, user.UserId, companyCode, cabinetCode, user.UserId, user.BackupAccess);
                            entities.Add(entity);
                        }

                        bool isAdd = true;
                        var addCabinetUsers = new List<MCabinetUserEntity>();
                        foreach (MCabinetUserEntity entity in entities)
                        {
                            isAdd = true;
                            foreach (MCabinetUserEntity cabinetUserEntity in cabinetUserEntities)
                            {
                                if (entity.UserId.Equals(cabinetUserEntity.UserId))
                                {
                                    isAdd = false;
                                    // Matched old rows are removed from the snapshot list. This
                                    // leaves deleteCabinetUsers intact, because it holds only old
                                    // rows that had no match. The break again leaves the loop
                                    // right after the list changes.
                                    cabinetUserEntities.Remove(cabinetUserEntity);
                                    break;
                                }
                            }

                            if (isAdd)
                            {
                                addCabinetUsers.Add(entity);
                            }
                        }

                        // Writes one CabinetUserAdd audit entry per added user. The BackupAccess
                        // value is recorded only when Global.BackupFlag is set.
                        if (addCabinetUsers != null && addCabinetUsers.Count > 0)
                        {
                            foreach (MCabinetUserEntity user in addCabinetUsers)
                            {
                                this.AddLogManagement(
                                    companyCode,
                                    loginUser.UserId,
                                    loginUser.UserName,
                                    cabinetCode,
                                    null,
                                    loginUser.SessionId,
                                    logManagementOperationCode.CabinetUserAdd,
                                    null,
                                    null,
                                    true,
                                    logManagementErrorCode.Succeed,
                                    user.UserId,
                                    Global.BackupFlag ? user.BackupAccess.ToString() : null);

                            }
                        }
                        progDlg.UpdateUI(
                            () =>
                            {
                                progDlg.ProgressValue++;
                            });

                        // BackupAccess changes are audited as CabinetUserUpdate only when
                        // Global.BackupFlag is set; otherwise updated members leave no entry.
                        if (Global.BackupFlag)
                        {
                            if (updateCabinetUsers != null && updateCabinetUsers.Count > 0)
                            {
                                foreach (MCabinetUserEntity user in updateCabinetUsers)
                                {
                                    this.AddLogManagement(
                                        companyCode,
                                        loginUser.UserId,
                                        loginUser.UserName,
                                        cabinetCode,
                                        null,
                                        loginUser.SessionId,
                                        logManagementOperationCode.CabinetUserUpdate,
                                        null,
                                        null,
                                        true,
                                        logManagementErrorCode.Succeed,
                                        user.UserId,
                                        Global.BackupFlag ? user.BackupAccess.ToString() : null);
                                }
                            }
                        }
                        progDlg.UpdateUI(
                            () =>
                            {
                                progDlg.ProgressValue++;
                            });

                        // Removals are audited as CabinetUserDelete, with no BackupAccess value.
                        if (deleteCabinetUsers != null && deleteCabinetUsers.Count > 0)
                        {
                            foreach (MCabinetUserEntity user in deleteCabinetUsers)
                            {
                                this.AddLogManagement(
                                    companyCode,
                                    loginUser.UserId,
                                    loginUser.UserName,
                                    cabinetCode,
                                    null,
                                    loginUser.SessionId,
                                    logManagementOperationCode.CabinetUserDelete,
                                    null,
                                    null,
                                    true,
                                    logManagementErrorCode.Succeed,
                                    user.UserId,
                                    null);
                            }
                        }

                        progDlg.UpdateUI(
                            () =>
                            {
                                progDlg.ProgressValue++;
                            });
                        // The title switches to the completion message only when every step
                        // succeeded; on failure the dialog closes without it.
                        progDlg.UpdateUI(
                            () =>
                            {
                                progDlg.Title = Resources.MsgComplete;
                            });
                    }
                    catch (Exception ex)
                    {
                        Logger.SendErrorLog(ex, "****mCabinetUserの更新に失敗した****");
                    }
                    finally
                    {
                        // Runs on success and on exception, so ShowDialog always returns.
                        // Exceptions from the storage calls are logged by the catch above.
                        progDlg.UpdateUI(
                            () =>
                            {
                                // プログレスダイアログウィンドウを閉じる
                                progDlg.Close();
                            });
                    }
                });
            // The caller's culture and UI culture are copied, so any culture-sensitive work on the
            // worker uses the same settings as the calling thread.
            thread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            thread.Start();

            // 進捗ウィンドウを表示する
            progDlg.ShowDialog();
        }

        /// <summary>
        /// Deletes one group-user row per entity by company, cabinet and user; an empty list makes
        /// no calls.
        /// </summary>
        private void DeleteCabinetGroupUser(List<MCabinetUserEntity> entities)
        {
            var mGroupCabinetUserTable = new MCabinetGroupUserTable(Global.SelectedBackupGenerationStorageAccountName);
            foreach (MCabinetUserEntity entity in entities)
            {
                mGroupCabinetUserTable.Delete(entity.CompanyCode, entity.CabinetCode, entity.UserId);
            }
        }
        /// <summary>
        /// Deletes one auth drawer row per entity, keyed the same way; an empty list makes no
        /// calls.
        /// </summary>
        private void DeleteAuthDrawer(List<MCabinetUserEntity> entities)
        {
            var authDrawerTable = new AuthDrawerTable(Global.SelectedBackupGenerationStorageAccountName);
            foreach (MCabinetUserEntity entity in entities)
            {
                authDrawerTable.Delete(entity.CompanyCode, entity.CabinetCode, entity.UserId);
            }
        }

        /// <summary>
        ///     ユーザの絞込み
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="userName">ユーザ名</param>
        /// <param name="userId">ユーザID</param>
        /// <param name="section">課所属</param>
        /// <param name="email">Email</param>
        /// <param name="isDirector">部課長区分</param>
        /// <param name="isRegularEmployee">区分</param>
        /// <param name="isNonRegularEmployee">区分</param>
        /// <param name="isContractWorker">区分</param>
        /// <param name="isPartTimeWorker">区分</param>
        /// <param name="isOutside">区分</param>
        /// <param name="isOthers">区分</param>
        /// <param name="maxAcquisitionNum">最大取得件数</param>
        /// <returns>1キャビネット情報</returns>
        public List<MUserEntity> FilterUser(
            string companyCode,
            string userName,
            string userId,
            string section,
            string email,
            bool isDirector,
            bool isRegularEmployee,
            bool isNonRegularEmployee,
            bool isContractWorker,
            bool isPartTimeWorker,
            bool isOutside,
            bool isOthers,
            int maxAcquisitionNum)
        {
                        // Loads all of the company's users and narrows them with the list-taking
                        // FilterUser overload, then caps the result. Unlike the search methods, it
                        // catches no storage exceptions.
                        var muserTable = new MUserTable(Global.SelectedBackupGenerationStorageAccountName);
            List<MUserEntity> users = muserTable.Search(companyCode);
            users = this.FilterUser(users, companyCode, userName, userId, section, email, isDirector, isRegularEmployee, isNonRegularEmployee, isContractWorker, isPartTimeWorker, isOutside, isOthers);

            // A cap of zero or less keeps every filtered user; a positive cap keeps the first ones
            // in the filtered order.
            if (maxAcquisitionNum > 0)
            {
                IEnumerable<MUserEntity> userList = from entity in users select entity;
                userList = userList.Take(maxAcquisitionNum);
                users = userList.ToList();
            }

            return users;
        }

        #endregion
    }
}
