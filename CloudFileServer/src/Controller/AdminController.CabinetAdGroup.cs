/*
 * Manages which AD groups are linked to a cabinet, using the cabinet-group, AD group, group-user
 * and authorization-drawer tables of the storage account named by
 * Global.SelectedBackupGenerationStorageAccountName. The search methods load whole table results,
 * then filter, flag and trim them in memory, and apply a count cap only when maxAcquisitionNum is
 * above zero. ReplaceCabinetAdGroup swaps a cabinet's group set on a worker thread behind a modal
 * progress dialog. It deletes and re-adds the rows, restores the old rows if that swap fails, then
 * compares old and new sets to clear authorization entries of removed groups and write add, update
 * and delete log records.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Services.Client;
using System.Linq;
using CfsUserEntity;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Lib.SimpleProgress;
using CloudFileServer.Properties;
using System.Threading;
using CloudFileServer.CabinetAuthServiceWeb;
using CloudFileServer.Data;
using CloudFileServer.Lib.Logger;
using System.Windows;

namespace CloudFileServer.Controller
{
    /// <summary>
    /// 管理ツールのコントローラークラス
    /// </summary>
    public partial class AdminController : Controller
    {
        /// <summary>
        /// ADグループの取得
        /// </summary>
        /// <param name="companyCode"></param>
        /// <param name="cabinetCode"></param>
        /// <param name="maxAcquisitionNum"></param>
        /// <returns></returns>
        public List<CabinetAdGroupData> SearchCabinetAdGroupData(string companyCode, string cabinetCode, int maxAcquisitionNum)
        {
            // 処理フロー
            // １．ADグループ情報取得
            // ２．既に追加されているADグループ情報を取得
            // ３．追加済みとなっていないものをCabinetAdGroupDataへ設定
            // ４．追加済みとなっているものをCabinetAdGroupDataへ設定
            List<MAdGroupEntity> cabinetAdGroupList = this.SearchCabinetAdGroup(companyCode, cabinetCode, maxAcquisitionNum);
            // The third argument true is passed through to the table search; the rows found here
            // are used only to decide the added flag for each group below.
            MCabinetAdGroupTable cabinetAdGroupTable = new MCabinetAdGroupTable(Global.SelectedBackupGenerationStorageAccountName);
            List<MCabinetAdGroupEntity> exitCabinetAdGroupList = cabinetAdGroupTable.Search(companyCode, cabinetCode, true);
            List<CabinetAdGroupData> cabinetAdGroupDataList = new List<CabinetAdGroupData>();
            // The output keeps the order of cabinetAdGroupList, and each group is flagged true
            // when the cabinet already has a row with the same code, ignoring case in the current
            // culture. For example, a stored "abc" marks group "ABC" as added; a group with no
            // stored row gets false.
            foreach (MAdGroupEntity cabinetAdGroup in cabinetAdGroupList)
            {
                MCabinetAdGroupEntity exitEntity = exitCabinetAdGroupList.Where(
                    e => e.GroupCode.Equals(cabinetAdGroup.GroupCode, StringComparison.CurrentCultureIgnoreCase))
                    .FirstOrDefault();
                if (exitEntity != null)
                {
                    cabinetAdGroupDataList.Add(new CabinetAdGroupData(cabinetAdGroup, true));
                }
                else
                {
                    cabinetAdGroupDataList.Add(new CabinetAdGroupData(cabinetAdGroup, false));
                }
            }
            return cabinetAdGroupDataList;
        }

        /// <summary>
        /// ADグループの取得
        /// </summary>
        /// <param name="companyCode"></param>
        /// <param name="groupName"></param>
        /// <param name="groupCode"></param>
        /// <param name="maxAcquisitionNum"></param>
        /// <returns></returns>
        public List<MAdGroupEntity> FilterAdGroup(string companyCode, string groupName, string groupCode, int maxAcquisitionNum)
        {
            // Every AD group of the company is loaded and filtered in memory, so the cap is
            // applied after filtering: with 250 matches and maxAcquisitionNum 100, the first 100
            // in the order Search returned them are kept.
            MAdGroupTable adGroupTable = new MAdGroupTable(Global.SelectedBackupGenerationStorageAccountName);
            List<MAdGroupEntity> entities = adGroupTable.Search(companyCode);
            entities = this.FilterAdGroup(entities, companyCode, groupName, groupCode);
            // Zero or a negative value means no limit, and the whole filtered list is returned.
            if (maxAcquisitionNum > 0)
            {
                var selectEntities = entities.Select(entity => entity)
                                             .Take(maxAcquisitionNum);
                entities = selectEntities.ToList();
            }
            return entities;
        }

        /// <summary>
        /// ADグループ名とADグループコードを指定し、当処理序列
        /// 指定したADグループ名もしくはADグループコードを含むレコードを
        /// 絞込みます。指定なしの場合、全件検索結果を返します。
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="companyCode"></param>
        /// <param name="groupName"></param>
        /// <param name="groupCode"></param>
        /// <returns></returns>
        public List<MAdGroupEntity> FilterAdGroup(List<MAdGroupEntity> entities, string companyCode, string groupName, string groupCode)
        {
            // Each filter is a case-sensitive ordinal substring match, and when both are given a
            // group must satisfy both. An entity whose name or code is null is dropped only by the
            // filter that checks that field, and with neither filter set the input list instance
            // itself is returned.
            if (!string.IsNullOrEmpty(groupName))
            {
                var selectEntities = entities.Where(entity => entity.GroupName != null && entity.GroupName.Contains(groupName));
                entities = selectEntities.ToList();
            }
            if (!string.IsNullOrEmpty(groupCode))
            {
                var selectEntities = entities.Where(
                    entity => entity.GroupCode != null && entity.GroupCode.Contains(groupCode));
                entities = selectEntities.ToList();
            }
            return entities;
        }

        /// <summary>
        /// キャビネットのADグループの置き換え
        /// </summary>
        /// <param name="loginUser"></param>
        /// <param name="companyCode"></param>
        /// <param name="cabinetCode"></param>
        /// <param name="groups"></param>
        public void ReplaceCabinetAdGroup(LoginUser loginUser, string companyCode, string cabinetCode, CabinetAdGroupData[] groups)
        {
            // 処理進捗ダイアログを起動する
            ProgressDialog progDlg = new ProgressDialog();
            progDlg.Title = Resources.MsgProcessing;
            progDlg.Owner = Application.Current.MainWindow;
            progDlg.ProgressMinimumValue = 0;
            // The maximum of 8 matches the eight ProgressValue increments the worker makes on the
            // success path, so the bar is full just before the dialog closes.
            progDlg.ProgressMaximumValue = 8;
            progDlg.ProgressValue = 0;

            // ADグループの置き換えはスレッドで処理する
            System.Threading.Thread startThread = new System.Threading.Thread(() =>
            {
                // Holds the old rows only from just before the delete until the re-add succeeds;
                // while it is non-null, a failure makes the catch block restore them, and a
                // failure during the first search restores nothing.
                List<MCabinetAdGroupEntity> previousCabinetAdGroups = null;
                try
                {
                    MCabinetAdGroupTable cabinetAdGroupTable = new MCabinetAdGroupTable(Global.SelectedBackupGenerationStorageAccountName);

                    // 現状のキャビネットに紐づくグループ情報
                    List<MCabinetAdGroupEntity> currentCabinetAdGroups = cabinetAdGroupTable.SearchByComapnyCodeAndCabinetCode(companyCode, cabinetCode);
                    progDlg.UpdateUI(() =>
                    {
                        progDlg.ProgressValue++;
                    });

                    // キャビネットに紐づくグループ情報を削除する
                    previousCabinetAdGroups = new List<MCabinetAdGroupEntity>(currentCabinetAdGroups);
                    // Removes every group row of this company and cabinet, so the whole set is
                    // rewritten from groups instead of being patched row by row; any failure from
                    // here until the re-add finishes leads to the restore in the catch block.
                    cabinetAdGroupTable.Delete(companyCode, cabinetCode);
                    progDlg.UpdateUI(() =>
                    {
                        progDlg.ProgressValue++;
                    });

                    // 新しいキャビネットに紐づくADグループ情報を作成する
                    List<MCabinetAdGroupEntity> newCabinetAdGroups = new List<MCabinetAdGroupEntity>();
                    foreach (CabinetAdGroupData group in groups)
                    {
                        // Each row is built from the combined company_cabinet string, the group
                        // code (passed twice) and the requested backup access; the restore in the
                        // catch block rebuilds old rows the same way.
                        MCabinetAdGroupEntity cabinetAdGroupEntity = new MCabinetAdGroupEntity(companyCode + "_" + cabinetCode,
                                                                                               group.GroupCode,
                                                                                               companyCode,
                                                                                               cabinetCode,
                                                                                               group.GroupCode,
                                                                                               group.BackupAccess);
                        newCabinetAdGroups.Add(cabinetAdGroupEntity);
                    }

                    // 新しいキャビネットに紐づくADグループを再登録する
                    cabinetAdGroupTable.Add(newCabinetAdGroups);
                    // Clearing the reference marks the swap as committed: a later failure in the
                    // authorization cleanup or the logging is still logged, but the table is no
                    // longer rolled back.
                    previousCabinetAdGroups = null;
                    progDlg.UpdateUI(() =>
                    {
                        progDlg.ProgressValue++;
                    });

                    // 削除されたグループ
                    bool isDelete = true;
                    var deleteGroups = new List<MCabinetAdGroupEntity>();
                    var updateGroups = new List<MCabinetAdGroupEntity>();
                    // First comparison pass: a stored group with no case-insensitive match among
                    // the new rows goes to deleteGroups, and a match whose BackupAccess changed
                    // goes to updateGroups. Removing the matched new row is possible inside the
                    // foreach only because the loop breaks at once, and it lets each new row pair
                    // with one stored row. For stored {A, B} and requested {a with changed access,
                    // C}, A pairs with a as an update and B becomes a delete.
                    foreach (MCabinetAdGroupEntity current in currentCabinetAdGroups)
                    {
                        isDelete = true;
                        foreach (MCabinetAdGroupEntity add in newCabinetAdGroups)
                        {
                            if (current.GroupCode.Equals(add.GroupCode, StringComparison.CurrentCultureIgnoreCase))
                            {
                                // 前のグループのバックアップ権限はアップデートした場合、更新ログを出力する
                                if (current.BackupAccess != add.BackupAccess)
                                {
                                    updateGroups.Add(add);
                                }
                                isDelete = false;
                                newCabinetAdGroups.Remove(add);
                                break;
                            }
                        }
                        if (isDelete)
                        {
                            deleteGroups.Add(current);
                        }
                    }
                    progDlg.UpdateUI(() =>
                    {
                        progDlg.ProgressValue++;
                    });

                    // 認可引出しに設定されている認可情報を削除する
                    this.DeleteAuthDrawer(deleteGroups);
                    progDlg.UpdateUI(() =>
                    {
                        progDlg.ProgressValue++;
                    });

                    // 新しいキャビネットに紐づくADグループ情報を作成する(作成済みの不要項目を除外しなおし)
                    newCabinetAdGroups = new List<MCabinetAdGroupEntity>();
                    // The list is rebuilt because the first pass removed matched rows from
                    // newCabinetAdGroups, and the second pass needs the full requested set.
                    foreach (CabinetAdGroupData group in groups)
                    {
                        MCabinetAdGroupEntity cabinetAdGroupEntity = new MCabinetAdGroupEntity(companyCode + "_" + cabinetCode,
                                                                                               group.GroupCode,
                                                                                               companyCode,
                                                                                               cabinetCode,
                                                                                               group.GroupCode,
                                                                                               group.BackupAccess);
                        newCabinetAdGroups.Add(cabinetAdGroupEntity);
                    }

                    bool isNew = true;
                    var newGroups = new List<MCabinetAdGroupEntity>();
                    // Second comparison pass: a requested group with no stored match is new, and
                    // each matched stored row is removed so it pairs with only one requested row.
                    // In the example above, only C ends up in newGroups.
                    foreach (var add in newCabinetAdGroups)
                    {
                        isNew = true;
                        foreach (var current in currentCabinetAdGroups)
                        {
                            if (add.GroupCode.Equals(current.GroupCode, StringComparison.CurrentCultureIgnoreCase))
                            {
                                isNew = false;
                                currentCabinetAdGroups.Remove(current);  // 処理済みのキャビネット情報を除外する
                                break;
                            }
                        }
                        if (isNew)
                        {
                            newGroups.Add(add);
                        }
                    }

                    if (newGroups != null && newGroups.Count > 0)
                    {
                        foreach (var adGroup in newGroups)
                        {
                            // Group additions are logged under CabinetUserAdd with the group code,
                            // and the backup access value is included only when Global.BackupFlag
                            // is set.
                            this.AddLogManagement(companyCode,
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
                                                  adGroup.GroupCode,
                                                  Global.BackupFlag ? adGroup.BackupAccess.ToString() : null);
                        }
                    }
                    progDlg.UpdateUI(() =>
                    {
                        progDlg.ProgressValue++;
                    });
                    // Access changes are logged only when Global.BackupFlag is set, so inside this
                    // block the access value is always written.
                    if (Global.BackupFlag)
                    {
                        if (updateGroups != null && updateGroups.Count > 0)
                        {
                            foreach (var adGroup in updateGroups)
                            {
                                this.AddLogManagement(companyCode,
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
                                                      adGroup.GroupCode,
                                                      Global.BackupFlag ? adGroup.BackupAccess.ToString() : null);
                            }
                        }
                    }
                    progDlg.UpdateUI(() =>
                    {
                        progDlg.ProgressValue++;
                    });
                    // Groups removed from the cabinet are logged under CabinetUserDelete without
                    // an access value.
                    if (deleteGroups != null && deleteGroups.Count > 0)
                    {
                        foreach (var adGroup in deleteGroups)
                        {
                            this.AddLogManagement(companyCode,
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
                                                  adGroup.GroupCode,
                                                  null);
                        }
                    }
                    progDlg.UpdateUI(() =>
                    {
                        progDlg.ProgressValue++;
                        progDlg.Title = Resources.MsgComplete;
                    });
                }
                catch (Exception ex)
                {
                    // The original failure is logged before any restore is tried, so it is
                    // recorded even if the restore also throws.
                    Logger.SendErrorLog(ex, "****mCabinetAdGroupの置き換えに失敗した****");
                    // A restore runs only when the failure came between the delete and the re-add.
                    // It clears any partly added rows and writes back fresh copies of the old
                    // ones. If the restore itself fails, that failure is logged and the cabinet
                    // may be left without its old rows.
                    if (previousCabinetAdGroups != null)
                    {
                        try
                        {
                            MCabinetAdGroupTable restoreTable = new MCabinetAdGroupTable(Global.SelectedBackupGenerationStorageAccountName);
                            restoreTable.Delete(companyCode, cabinetCode);
                            restoreTable.Add(previousCabinetAdGroups.Select(e => new MCabinetAdGroupEntity(companyCode + "_" + cabinetCode,
                                                                                                           e.GroupCode,
                                                                                                           companyCode,
                                                                                                           cabinetCode,
                                                                                                           e.GroupCode,
                                                                                                           e.BackupAccess)).ToList());
                        }
                        catch (Exception restoreEx)
                        {
                            Logger.SendErrorLog(restoreEx, "****mCabinetAdGroupの復元に失敗した****");
                        }
                    }
                }
                finally
                {
                    // The dialog is closed from the finally block so that ShowDialog returns even
                    // when a storage call throws. The exception is logged on the worker thread and
                    // does not reach the caller.
                    progDlg.UpdateUI(() =>
                    {
                        progDlg.Close();
                    });
                }
            });

            // The worker copies the caller's culture so that its CurrentCultureIgnoreCase
            // comparisons of group codes behave as they would on the UI thread.
            startThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            startThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            startThread.Start();
            // The worker is started before the modal dialog is shown, and this method returns only
            // after the worker's finally block closes the dialog, on success and failure alike.
            progDlg.ShowDialog();           // ここで止まり、閉じたら制御が戻る
        }

        /// <summary>
        /// 認可情報の削除
        /// </summary>
        /// <param name="entities"></param>
        private void DeleteAuthDrawer(List<MCabinetAdGroupEntity> entities)
        {
            // Called by ReplaceCabinetAdGroup only for groups dropped from the cabinet, after the
            // new rows are committed. It makes one delete call per group, using the company,
            // cabinet and group code stored on each row, and makes no calls for an empty list.
            AuthDrawerTable table = new AuthDrawerTable(Global.SelectedBackupGenerationStorageAccountName);
            foreach (MCabinetAdGroupEntity entity in entities)
            {
                table.DeleteByGroupCode(entity.CompanyCode, entity.CabinetCode, entity.GroupCode);
            }
        }

        /// <summary>
        /// ADグループ情報を取得する
        /// </summary>
        /// <param name="companyCode"></param>
        /// <param name="cabinetCode"></param>
        /// <param name="maxAcquisitionNum"></param>
        /// <returns></returns>
        public List<MCabinetAdGroupEntity> SearchAdGroupExistUser(string companyCode, string cabinetCode, int maxAcquisitionNum)
        {
            // 処理フロー
            // 1. キャビネット別ADグループ(m_cabinetAdGroup)から、指定されたCompanyCode、CabinetCodeを持つエンティティを検索する。
            // 2. グループ内ユーザー管理(m_adGroupUser)からCompanyCodeを指定して検索を行う
            // 3. その中で、検索で引用したADGroupCodeを含むレコードを取り出す
            // 3.1 ユーザがいない場合は、空のリストを返す
            try
            {
                // Both tables are read in full for the company, and the cabinet table also by
                // cabinet, so all matching is done in memory.
                MCabinetAdGroupTable mCabinetAdGroupTable = new MCabinetAdGroupTable(Global.SelectedBackupGenerationStorageAccountName);
                List<MCabinetAdGroupEntity> mCabinetAdGroupEntities = mCabinetAdGroupTable.SearchByComapnyCodeAndCabinetCode(companyCode, cabinetCode);
                MAdGroupUserTable mAdGroupUserTable = new MAdGroupUserTable(Global.SelectedBackupGenerationStorageAccountName);
                List<MAdGroupUserEntity> mAdGroupUserEntities = mAdGroupUserTable.Search(companyCode);

                // Groups are sorted by GroupCode with the default string comparer, and the cap
                // below keeps the first entries in that order.
                var orderEntities = mCabinetAdGroupEntities.OrderBy(entity => entity.GroupCode);
                List<MCabinetAdGroupEntity> entities = new List<MCabinetAdGroupEntity>();
                foreach (MCabinetAdGroupEntity item in orderEntities)
                {
                    // Every user row of the company is scanned for each group, so the cost grows
                    // with the number of groups times the number of users. A group is kept if at
                    // least one user row has its code, ignoring case: with stored groups G1 and G2
                    // and users only in g1, the result is [G1].
                    int c = mAdGroupUserEntities.Count(m => m.GroupCode.Equals(item.GroupCode, StringComparison.CurrentCultureIgnoreCase));
                    if (c >= 1)
                    {
                        entities.Add(item);
                    }
                }
                // As in FilterAdGroup, zero or less means no cap.
                if (maxAcquisitionNum > 0)
                {
                    var selectEntities = entities.Select(entity => entity)
                                                 .Take(maxAcquisitionNum);
                    entities = selectEntities.ToList();
                }
                return entities;
            }
            catch (DataServiceRequestException ex)
            {
                // 今回のサンプルでpropertyに格納できない場合に実行
                Logger.SendErrorLog(ex, "****mCabinetAdGroupのプロパティに格納できない****");
                // These three storage exception types are logged and turned into null, which
                // differs from the empty list returned when no group has users; other exception
                // types reach the caller.
                return null;
            }
            catch (UriFormatException ex)
            {
                // 指定したPartitionKeyやRowKeyが長すぎる。
                Logger.SendErrorLog(ex, "****mCabinetAdGroupの指定したPartitionKeyやRowKeyが長すぎる****");
                return null;
            }
            catch (DataServiceQueryException ex)
            {
                // 指定したエンティティが見つからない
                Logger.SendErrorLog(ex, "****mCabinetAdGroupのエンティティが見つからない****");
                return null;
            }
        }


    }
}
