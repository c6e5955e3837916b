/*
 * Handles the storage side of login and logout. It checks a client's MAC and IPv4 address against
 * per-company tables and checks for an existing session. It also looks up cabinet codes, locks
 * user accounts, and writes session entries and operation logs. Master-data tables are opened with
 * the selected backup generation's account name, while session and log tables are given null. The
 * lookup helpers catch three data-service exceptions, log them and return a neutral null, false or
 * true. Logout reads Global.LoginUser throughout and clears it only in its final step, so that
 * login state must still be present when Logout is called.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;

using CfsCommon.Lib;
using CfsUserEntity;

using CloudFileServer.AzureStorage;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Data;
using CloudFileServer.Lib;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Properties;
using CloudFileServer.CabinetAuthServiceWeb;

namespace CloudFileServer.Controller
{
    public class LoginController : Controller
    {
        public LoginController() { }
        /// <summary>
        /// Calls SearchCompany with the code and false, and discards the result.
        /// </summary>
        public LoginController(string companyCode)
        {
            SearchCompany(companyCode, false);
        }

        /// <summary>
        /// add operation log
        /// </summary>
        private void AddOperationLog(string companyCode, string userId, string userName, bool loginStatus, logOperationErrorCode errorCode,
            string macAddress, string ipAddress, string sessionId, logOperationOperationCode operationCode, int operationTime)
        {
            // One timestamp feeds both RowKey and LogTimestamp, so the two agree.
            DateTime now = DateTime.Now;
            CfsUserEntity.LogOperationEntity entity = new LogOperationEntity();
            entity.PartitionKey = companyCode;
            // RowKey is the timestamp in yyyy-MM-dd HH:mm:ss.fff, an underscore, userId, an
            // underscore and a new Guid. The fixed-width, invariant-culture timestamp makes a
            // company's rows sort by time, and the Guid separates entries from the same user in
            // the same millisecond.
            entity.RowKey = now.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_" + userId + "_" + Guid.NewGuid().ToString();
            entity.CompanyCode = companyCode;
            entity.UserId = userId;
            entity.UserName = userName;
            entity.SessionId = sessionId;
            entity.OperationCode = (int)operationCode;
            entity.OperationTime = operationTime;
            entity.LoginStatus = loginStatus;
            entity.ErrorCode = (int)errorCode;
            entity.MacAddress = macAddress;
            entity.IpAddress = ipAddress;
            entity.LogTimestamp = now;

            LogOperationTable table = new LogOperationTable(null);
            try
            {
                table.Add(entity);
            }
            catch (DataServiceRequestException)
            {
                // A DataServiceRequestException on insert gets exactly one more attempt with a
                // fresh timestamp and Guid; a second failure propagates to the caller.
                DateTime now2 = DateTime.Now;
                entity.RowKey = now2.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_" + userId + "_" + Guid.NewGuid().ToString();
                entity.LogTimestamp = now2;
                table.Add(entity);
            }
        }

        /// <summary>
        /// add backup operation log
        /// </summary>
        private void AddBackupOperationLog(string companyCode, string userId, string userName, bool loginStatus, logOperationErrorCode errorCode,
            string macAddress, string ipAddress, string sessionId, logBackupOperationOperationCode operationCode, int operationTime)
        {
            // Same key scheme and single retry as AddOperationLog, written to the backup operation
            // log table.
            DateTime now = DateTime.Now;
            CfsUserEntity.LogBackupOperationEntity entity = new LogBackupOperationEntity();
            entity.PartitionKey = companyCode;
            entity.RowKey = now.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_" + userId + "_" + Guid.NewGuid().ToString();
            entity.CompanyCode = companyCode;
            entity.UserId = userId;
            entity.UserName = userName;
            entity.SessionId = sessionId;
            entity.OperationCode = (int)operationCode;
            entity.OperationTime = operationTime;
            entity.LoginStatus = loginStatus;
            entity.ErrorCode = (int)errorCode;
            entity.MacAddress = macAddress;
            entity.IpAddress = ipAddress;
            entity.LogTimestamp = now;
            // Unlike the normal log, the backup entity also sets DustBoxFlag to 0 and leaves
            // DeleteTime and BackupStartDateTime null.
            entity.DustBoxFlag = 0;
            entity.DeleteTime = null;
            entity.BackupStartDateTime = null;

            LogBackupOperationTable table = new LogBackupOperationTable(null);
            try
            {
                table.Add(entity);
            }
            catch (DataServiceRequestException)
            {
                DateTime now2 = DateTime.Now;
                entity.RowKey = now2.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_" + userId + "_" + Guid.NewGuid().ToString();
                entity.LogTimestamp = now2;
                table.Add(entity);
            }
        }

        /// <summary>
        /// add session entity
        /// </summary>
        private void AddSession(string companyCode, string sessionId, string userId, mSessionFunctionalFlag functionalFlag, DateTime expireDate)
        {

            // functionalFlag is stored as its int value, and expireDate is passed through
            // unchanged.
            CfsUserEntity.MSessionEntity session = new MSessionEntity(companyCode, sessionId, companyCode, sessionId, userId, (int)functionalFlag, expireDate);
            MSessionTable table = new MSessionTable(null);
            table.Add(session);
        }

        /// <summary>
        /// MACアドレスのチェック
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="macAddresses">MACアドレスリスト</param>
        /// <returns>登録されているクライアントのMACアドレス。登録されていない場合はnull</returns>
        private string CheckMacAddress(string companyCode, string[] macAddresses)
        {
            // Returns the first candidate that equals a registered entry, scanning registered
            // entries in the order Search returns them. The comparison is exact string equality,
            // so case and separator format must match the stored values.
            try
            {
                MMacAddressTable table = new MMacAddressTable(Global.SelectedBackupGenerationStorageAccountName);

                List<MMacAddressEntity> macAddressEntities = table.Search(companyCode);
                // null stands equally for no registrations, no match and a caught data-service
                // error, so callers cannot tell these apart.
                if (macAddressEntities == null || macAddressEntities.Count == 0)
                {
                    System.Diagnostics.Trace.TraceInformation("MACアドレス未登録");
                    return null;
                }

                foreach (MMacAddressEntity macAddressEntity in macAddressEntities)
                {
                    foreach (string targetMacAddress in macAddresses)
                    {
                        if (macAddressEntity.MacAddress.Equals(targetMacAddress))
                        {
                            System.Diagnostics.Trace.TraceInformation("MACアドレス登録済");
                            return targetMacAddress;
                        }
                    }
                }

                return null;

            }
            catch (DataServiceRequestException ex)
            {
                Logger.SendErrorLog(ex, "****mMacAddressのプロパティに格納できない****");
                return null;
            }
            catch (UriFormatException ex)
            {
                Logger.SendErrorLog(ex, "****mMacAddressの指定したPartitionKeyやRowKeyが長すぎる****");
                return null;
            }
            catch (DataServiceQueryException ex)
            {
                Logger.SendErrorLog(ex, "****mMacAddressのエンティティが見つからない****");
                return null;
            }
        }

        /// <summary>
        /// IPアドレスチェック
        /// </summary>
        public bool CheckIpAddress(string companyCode, string ipAddress)
        {
            try
            {
                MIpAddressTable table = new MIpAddressTable(Global.SelectedBackupGenerationStorageAccountName);

                List<MIpAddressEntity> ipAddressEntities = table.Search(companyCode);
                if (ipAddressEntities == null || ipAddressEntities.Count == 0)
                {
                    System.Diagnostics.Trace.TraceInformation("IPアドレス未登録");
                    return false;
                }

                // Ranges are checked in Sequence order and the first range containing the address
                // decides, so an earlier deny range wins over a later allow range.
                var sortedEntities = ipAddressEntities.OrderBy(entity => entity.Sequence);
                ipAddressEntities = sortedEntities.ToList();

                // Only dotted IPv4 text is handled: fewer than four parts throws
                // IndexOutOfRangeException and a non-numeric part throws FormatException, and
                // neither is caught here.
                var separatedIpAddress = ipAddress.Split('.');
                decimal calculateWk1 = decimal.Multiply(long.Parse(separatedIpAddress[0]), 16777216);
                decimal calculateWk2 = decimal.Multiply(long.Parse(separatedIpAddress[1]), 65536);
                decimal calculateWk3 = decimal.Multiply(long.Parse(separatedIpAddress[2]), 256);
                decimal calculateWk4 = long.Parse(separatedIpAddress[3]);
                long calculatedIpAddress = decimal.ToInt64(decimal.Add(decimal.Add(decimal.Add(calculateWk1, calculateWk2), calculateWk3), calculateWk4));


                foreach (MIpAddressEntity ipAddressEntity in ipAddressEntities)
                {
                    if (ipAddressEntity.FromIpAddress <= calculatedIpAddress && calculatedIpAddress <= ipAddressEntity.ToIpAddress)
                    {
                        // IpAddressFlag 0 allows; any other value denies at once, without checking
                        // later ranges.
                        if (ipAddressEntity.IpAddressFlag == 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                // No range covers the address, so access is denied.
                return false;
            }
            catch (DataServiceRequestException ex)
            {
                Logger.SendErrorLog(ex, "****mIpAddressのプロパティに格納できない****");
                return false;
            }
            catch (UriFormatException ex)
            {
                Logger.SendErrorLog(ex, "****mIpAddressの指定したPartitionKeyやRowKeyが長すぎる****");
                return false;
            }
            catch (DataServiceQueryException ex)
            {
                Logger.SendErrorLog(ex, "****mIpAddressのエンティティが見つからない****");
                return false;
            }
        }
        /// <summary>
        /// IPアドレスチェック モバイル用@v1.1.2
        /// </summary>
        public bool CheckMobileIpAddress(string companyCode, string ipAddress)
        {
            try
            {
                // Uses the same conversion as CheckIpAddress, but checks the mobile address table.
                MMobileIpAddressTable table = new MMobileIpAddressTable(Global.SelectedBackupGenerationStorageAccountName);

                List<MMobileIpAddressEntity> ipAddressEntities = table.Search(companyCode);
                if (ipAddressEntities == null || ipAddressEntities.Count == 0)
                {
                    System.Diagnostics.Trace.TraceInformation("IPアドレス未登録");
                    return false;
                }

                var sortedEntities = ipAddressEntities.OrderBy(entity => entity.Sequence);
                ipAddressEntities = sortedEntities.ToList();

                var separatedIpAddress = ipAddress.Split('.');
                decimal calculateWk1 = decimal.Multiply(long.Parse(separatedIpAddress[0]), 16777216);
                decimal calculateWk2 = decimal.Multiply(long.Parse(separatedIpAddress[1]), 65536);
                decimal calculateWk3 = decimal.Multiply(long.Parse(separatedIpAddress[2]), 256);
                decimal calculateWk4 = long.Parse(separatedIpAddress[3]);
                long calculatedIpAddress = decimal.ToInt64(decimal.Add(decimal.Add(decimal.Add(calculateWk1, calculateWk2), calculateWk3), calculateWk4));


                foreach (MMobileIpAddressEntity ipAddressEntity in ipAddressEntities)
                {
                    if (ipAddressEntity.FromIpAddress <= calculatedIpAddress && calculatedIpAddress <= ipAddressEntity.ToIpAddress)
                    {
                        // Unlike CheckIpAddress, a covering range with a nonzero flag does not end
                        // the scan. The result is true if any covering range has flag 0, so
                        // Sequence order does not change the outcome.
                        if (ipAddressEntity.IpAddressFlag == 0)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (DataServiceRequestException ex)
            {
                Logger.SendErrorLog(ex, "****mIpAddressのプロパティに格納できない****");
                return false;
            }
            catch (UriFormatException ex)
            {
                Logger.SendErrorLog(ex, "****mIpAddressの指定したPartitionKeyやRowKeyが長すぎる****");
                return false;
            }
            catch (DataServiceQueryException ex)
            {
                Logger.SendErrorLog(ex, "****mIpAddressのエンティティが見つからない****");
                return false;
            }
        }
        /// <summary>
        /// search AuthCabinet entity
        /// </summary>
        private string[] SearchAuthCabinetCode(string companyCode, string userId, DateTime expireDate)
        {
            try
            {
                // Returns cabinet codes in the order Search returns the entities; no match and
                // caught errors both give null, and an empty array is never returned.
                AuthCabinetTable table = new AuthCabinetTable(Global.SelectedBackupGenerationStorageAccountName);

                List<AuthCabinetEntity> entities = table.Search(companyCode, userId, expireDate);
                if (entities == null || entities.Count == 0)
                {
                    System.Diagnostics.Trace.TraceInformation("キャビネットオーナーのキャビネットなし(" + userId + ")");
                    return null;
                }

                string[] cabinetCodes = new string[entities.Count];
                for (int cnt = 0; cnt < entities.Count; ++cnt)
                {
                    cabinetCodes[cnt] = entities[cnt].CabinetCode;
                }

                return cabinetCodes;
            }
            catch (DataServiceRequestException ex)
            {
                Logger.SendErrorLog(ex, "****mCompanyのプロパティに格納できない****");
                return null;
            }
            catch (UriFormatException ex)
            {
                Logger.SendErrorLog(ex, "****mCompanyの指定したPartitionKeyやRowKeyが長すぎる****");
                return null;
            }
            catch (DataServiceQueryException ex)
            {
                Logger.SendErrorLog(ex, "****mCompanyのエンティティが見つからない****");
                return null;
            }
        }

        /// <summary>
        /// check DoubleLogin
        /// </summary>
        private bool CheckDoubleLogin(string companyCode, string userId)
        {
            try
            {
                MSessionTable table = new MSessionTable(null);

                // true means no matching session was found and the login may go ahead; false means
                // a matching session exists.
                List<MSessionEntity> entities = table.Search(companyCode, userId, 0, DateTime.Now);
                if (entities == null || entities.Count == 0)
                {
                    System.Diagnostics.Trace.TraceInformation("二重ログインでない");
                    return true;
                }

                System.Diagnostics.Trace.TraceInformation("二重ログイン!");
                return false;
            }
            catch (DataServiceRequestException ex)
            {
                Logger.SendErrorLog(ex, "****mSessionのプロパティに格納できない****");
                // On a caught data-service error the check reports no double login, so the login
                // continues.
                return true;
            }
            catch (UriFormatException ex)
            {
                Logger.SendErrorLog(ex, "****mSessionの指定したPartitionKeyやRowKeyが長すぎる****");
                return true;
            }
            catch (DataServiceQueryException ex)
            {
                Logger.SendErrorLog(ex, "****mSessionのエンティティが見つからない****");
                return true;
            }
        }
        /// <summary>
        /// Logout処理
        /// </summary>
        public void Logout()
        {
            // The stopwatch times clipboard clearing and the session delete, and the elapsed
            // milliseconds go into the operation log.
            Stopwatch stopwatch = new Stopwatch();

            // Global.deleteTargetFilePathsに格納されているファイルと
            // Global.deleteTargetDirPathsに格納されているフォルダを削除する。
            DeleteWorkItems();

            try
            {
                // セッションテーブル
                stopwatch.Start();

                //クリップボードをクリアとする
                try
                {
                    // Clipboard.Clear throws ExternalException when the clipboard cannot be
                    // opened; that error is ignored so logout continues.
                    Clipboard.Clear();
                }
                catch (System.Runtime.InteropServices.ExternalException)
                {
                }

                MSessionTable table = new MSessionTable(null);
                // A DataServiceQueryException thrown from this point on is handled below by
                // writing a failed logout log with FailedByOther.
                table.Delete(Global.LoginUser.CompanyCode, Global.LoginUser.SessionId);
                string traceString = string.Format("セッション情報を削除しました。({0}, {1})", Global.LoginUser.CompanyCode, Global.LoginUser.SessionId);
                Trace.TraceInformation(traceString);

                stopwatch.Stop();
                // Global.IsBackupMode decides whether the backup log table or the normal one is
                // written.
                if (Global.IsBackupMode)
                {
                    AddBackupOperationLog(Global.LoginUser.CompanyCode, Global.LoginUser.UserId, Global.LoginUser.UserName, true, logOperationErrorCode.Succeed, null, null, Global.LoginUser.SessionId, CloudFileServer.Data.logBackupOperationOperationCode.Logout, (int)stopwatch.Elapsed.TotalMilliseconds);
                }
                else
                {
                    AddOperationLog(Global.LoginUser.CompanyCode, Global.LoginUser.UserId, Global.LoginUser.UserName, true, logOperationErrorCode.Succeed, null, null, Global.LoginUser.SessionId, CloudFileServer.Data.logOperationOperationCode.Logout, (int)stopwatch.Elapsed.TotalMilliseconds);
                }

            }
            catch (DataServiceQueryException)
            {
                string traceString = string.Format("セッション情報が登録されていません。({0}, {1})", Global.LoginUser.CompanyCode, Global.LoginUser.SessionId);
                Trace.TraceError(traceString);

                // セッション情報テーブルのログ
                stopwatch.Stop();
                if (Global.IsBackupMode)
                {
                    AddBackupOperationLog(Global.LoginUser.CompanyCode, Global.LoginUser.UserId, Global.LoginUser.UserName, false, logOperationErrorCode.FailedByOther, null, null, Global.LoginUser.SessionId, CloudFileServer.Data.logBackupOperationOperationCode.Logout, (int)stopwatch.Elapsed.TotalMilliseconds);
                }
                else
                {
                    AddOperationLog(Global.LoginUser.CompanyCode, Global.LoginUser.UserId, Global.LoginUser.UserName, false, logOperationErrorCode.FailedByOther, null, null, Global.LoginUser.SessionId, CloudFileServer.Data.logOperationOperationCode.Logout, (int)stopwatch.Elapsed.TotalMilliseconds);
                }
            }
            finally
            {
                // Exceptions other than DataServiceQueryException still pass through this finally,
                // so the login state below is reset even when logout fails.
                if (stopwatch.IsRunning)
                {
                    stopwatch.Stop();
                }
                // ログインユーザーの削除
                Global.LoginUser = null;
                // These resets run after both log writes above, which still read Global.LoginUser.
                Global.UploadBlockSize = -1;
                Global.DownloadBlockSize = -1;
                Global.UploadParallelNumber = -1;
                Global.IsDirectEditWhenFileDoubleClicked = null;
                Global.IsVisibleFolderTree = null;
                Global.BackupGenerationInfos = null;
                // Together with StorageAccount.Clear, this makes the next login rebuild the
                // storage accounts and cached clients from fresh Global values.
                Global.SelectedBackupGenerationInfo = null;

                // ストレージアカウント情報の削除
                StorageAccount.Clear();
            }
        }

        /// <summary>
        /// Global.deleteTargetFilePathsに格納されているファイルと
        /// Global.deleteTargetDirPathsに格納されているフォルダを削除する。
        /// </summary>
        private void DeleteWorkItems()
        {
            // Each path is handled on its own and its errors are swallowed, so one locked or
            // vanished item does not stop the rest.
            if (Global.deleteTargetFilePaths != null)
            {
                foreach (string path in Global.deleteTargetFilePaths)
                {
                    if (System.IO.File.Exists(path) == false)
                    {
                        continue;
                    }

                    try
                    {
                        System.IO.FileAttributes attr = System.IO.File.GetAttributes(path);
                        bool isReadOnly = ((attr & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly);
                        // File.Delete refuses read-only files, so the attribute is cleared first.
                        if (isReadOnly)
                        {
                            // 読み取り専用属性解除
                            attr &= ~System.IO.FileAttributes.ReadOnly;
                            System.IO.File.SetAttributes(path, attr);
                        }

                        System.IO.File.Delete(path);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            if (Global.deleteTargetDirPaths != null)
            {
                foreach (string path in Global.deleteTargetDirPaths)
                {
                    if (System.IO.Directory.Exists(path) == false)
                    {
                        continue;
                    }

                    try
                    {
                        // Directory.Delete without the recursive flag throws on a non-empty
                        // directory, which is swallowed, so only empty directories are removed;
                        // files are deleted first so directories emptied by that step can go.
                        System.IO.Directory.Delete(path);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// ロック回数をサーバから取得する
        /// </summary>
        public int GetAccountLockCount(string companyCode)
        {
            // Calls SearchCompany with false and reads AccountLockCount from the entity it
            // returns.
            MCompanyEntity company = SearchCompany(companyCode, false);
            return company.AccountLockCount;
        }

        /// <summary>
        /// アカウントをロック状態にする
        /// </summary>
        public bool LockAccount(string companyCode, string userId)
        {
            // mUserエンティティ
            MUserEntity lockTarget = SearchUser(companyCode, userId, false);

            // ユーザ情報がなかった場合はロック処理を行わない。
            if(lockTarget == null)
            {
                // No user was found, so nothing is written and false reports it.
                return false;
            }

            // The value 1 marks the account locked, and the entity is then written back to the
            // selected generation's user table.
            lockTarget.AccountLock = 1;

            MUserTable userTable = new MUserTable(Global.SelectedBackupGenerationStorageAccountName);
            userTable.Update(lockTarget);

            return true;
        }
    }
}
