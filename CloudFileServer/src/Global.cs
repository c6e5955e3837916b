/*
 * Process-wide static state for the client, shared by every view through the Global class. It
 * holds the export job list with its load and save flags, the logged-in user, backup-mode
 * selection and the current crypt password. Per-user settings are fetched lazily from the
 * user-settings table and cached in private fields until Clear resets them. Most of those getters
 * go through UserDto, so they need LoginUser to be set first. It also writes operation log rows to
 * table storage, retrying once with a fresh key when the first insert is rejected.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Xml.Serialization;

using CloudFileServer.Properties;
using CloudFileServer.Data;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Export;
using CloudFileServer.CabinetAuthServiceWeb;
using CloudFileServer.Lib;
using CfsCommon.Lib;
using CfsUserEntity;

namespace CloudFileServer {
    class Global {
        /// <summary>
        /// IsXmlLoaded is set by LoadeExportData. IsXmlSaved is set to false on load and to true on
        /// save, so together they show whether ExportDataList has been written back since it was
        /// last read.
        /// </summary>
        public static bool IsXmlLoaded = false;
        public static bool IsXmlSaved = false;

        /// <summary>
        /// Starts empty, not null. BaseWindow's close handler walks this list to refuse exit while
        /// any job is running or checking.
        /// </summary>
        public static List<ExportData> ExportDataList = new List<ExportData>();

        /// <summary>
        /// Three distinct integer codes for proxy credential modes; nothing in this class reads
        /// them.
        /// </summary>
        public const int PROXY_CREDENTIAL_DEFAULT_NETWORK_CREDENTIAL = 1;
        public const int PROXY_CREDENTIAL_DEFAULT_CREDENTIAL = 2;
        public const int PROXY_CREDENTIAL_BASIC = 3;
        
        // エクスポート情報保存
        public static void SaveExportData()
        {
            // Only marks the list as saved after ExportData.Save returns, so if Save throws,
            // IsXmlSaved keeps its previous value.
            ExportData.Save(ExportDataList);
            IsXmlSaved = true;
        }
        // エクスポート情報読み込み
        public static void LoadeExportData()
        {
            // Replaces the whole list rather than merging, so any unsaved entries held before the
            // call are dropped.
            ExportDataList = ExportData.Load();
            IsXmlLoaded = true;
            IsXmlSaved = false;
        }
        // エクスポート情報初期化
        public static void ClearExportData()
        {
                // Leaves IsXmlLoaded and IsXmlSaved unchanged.
                ExportDataList = new List<ExportData>();
        }

        public static LoginInfoUser LoginInfoUser {
            get;
            set;
        }

        public static LoginUser LoginUser {
            get;
            set;
        }

        /// <summary>
        /// Builds a new UserDto from LoginUser on every read, so changes to LoginUser show up at
        /// once. With no LoginUser it throws AlreadyLogoutedException, and so does each lazy
        /// setting getter below that reads UserDto.
        /// </summary>
        public static Main.Service.Dto.UserDto UserDto {
            get {
                if (LoginUser == null) {
                    throw new AlreadyLogoutedException("ログインユーザーの情報が取得できません。ログアウト状態です。");
                }

                return new Main.Service.Dto.UserDto() {
                    CompanyCode = LoginUser.CompanyCode,
                    CompanyName = LoginUser.CompanyName,
                    Id = LoginUser.UserId,
                    Name = LoginUser.UserName,
                    SessionId = LoginUser.SessionId
                };
            }
        }

        /// <summary>
        /// Title is "SystemName - title" normally and "SystemName Backup - title" in backup mode,
        /// using the resource strings. For example, a SystemName of "X" and a title of "Login" give
        /// "X - Login" outside backup mode.
        /// </summary>
        public static string MakeWindowTitle(string title) {
            if (IsBackupMode) {
                return string.Format("{0} {1} - {2}", Resources.SystemName, Resources.Backup, title);
            } else {
                return string.Format("{0} - {1}", Resources.SystemName, title);
            }
        }

        public static bool IsProcessing {
            get;
            set;
        }

        // 取り消しされた場合にゴミファイルを削除するためローカルに保存する希望書き込みファイル
        public static Dictionary<string, FileData> DirectEditingFiles {
            // Keyed by string with FileData values. It has no initializer, so it is null until
            // some caller assigns a dictionary.
            get;
            set;
        }

        // データが不完全と判断した場合、次回ログイン時にデータ削除を行う。
        public static List<string> deleteTargetFilePaths {
            // Null until assigned. It collects file paths to delete at the next login.
            get;
            set;
        }

        // データが不完全と判断した場合、次回ログイン時にデータ削除を行う。
        public static List<string> deleteTargetDirPaths {
            // The directory-path counterpart of deleteTargetFilePaths, and also null until
            // assigned.
            get;
            set;
        }

        /// <summary>
        /// The cache behind CryptPassword; null or empty means not yet fetched.
        /// </summary>
        private static string cryptPassword = null;

        public static string CryptPassword {
            get {
                // Checks for empty as well as null, so an empty decrypted result is not cached and
                // triggers a new service call on each read. The company code comes from
                // Settings.Default, not from LoginUser, so this getter works before login.
                if (String.IsNullOrEmpty(cryptPassword)) {
                    cryptPassword = StringDecryptor.DecryptString(WcfServiceClientCreator.GetInstance().CreateCabinetOperationServiceClient().GetCryptPassword(Settings.Default.CompanyCode));
                    return cryptPassword;
                } else {
                    return cryptPassword;
                }
            }
            // Setting null or empty forces the next read to call the service again, which is how
            // Clear resets it.
            set {
                cryptPassword = value;
            }
        }

        //スナップショット機能利用可能フラグ
        public static bool SnapshotFlag {
            // Any non-zero value counts as enabled. It dereferences LoginUser directly, so it
            // throws NullReferenceException rather than AlreadyLogoutedException when nobody is
            // logged in.
            get {
                if (LoginUser.SnapshotFlag == 0) {
                    return false;
                } else {
                    return true;
                }
            }
        }
        //バックアップ機能利用可能フラグ
        public static bool BackupFlag {
            // Uses the same rule as SnapshotFlag: zero means off and any other number means on.
            get {
                if (LoginUser.BackupFlag == 0) {
                    return false;
                } else {
                    return true;
                }
            }
        }

        private static string localLogFilePath = null;
        public static string LocalLogFilePath {
            get {
                // The first read creates the Log folder under the application startup path if
                // needed. Later reads return the cached path without checking whether the folder
                // still exists.
                if (localLogFilePath == null) {
                    string localLogFileDirPath = Path.Combine(Application.StartupPath, "Log");

                    if (!Directory.Exists(localLogFileDirPath))
                        Directory.CreateDirectory(localLogFileDirPath);

                    localLogFilePath = Path.Combine(localLogFileDirPath, "cloudfileserverexport.log");
                }

                return localLogFilePath;
            }
        }

        /// <summary>
        /// -1 is the "not loaded" marker. Any negative value, including one assigned through the
        /// setter, makes the next read query the table again.
        /// </summary>
        private static int uploadBlockSize = -1;
        public static int UploadBlockSize {
            get {
                if (uploadBlockSize < 0) {
                    // The table is opened against SelectedBackupGenerationStorageAccountName,
                    // which is null outside backup mode.
                    var mUserSettingsTable = new MUserSettingsTable(SelectedBackupGenerationStorageAccountName);
                    // Looks first for a per-user row in the user's own partition, then for the
                    // company-wide default row in the company-code partition. So a user override
                    // wins over the company default.
                    var entity = mUserSettingsTable.SearchByPartitionKey(UserDto.Id, MUserSettingsTable.ROW_KEY_UPLOAD_BLOCK_SIZE);
                    if (entity == null) {
                        entity = mUserSettingsTable.SearchByPartitionKey(UserDto.CompanyCode, MUserSettingsTable.ROW_KEY_DEF_UPLOAD_BLOCK_SIZE);
                    }
                    // int.Parse throws FormatException on a non-numeric value, and the cache then
                    // stays at -1.
                    uploadBlockSize = int.Parse(entity.Value);
                    return uploadBlockSize;
                } else {
                    return uploadBlockSize;
                }
            }
            set {
                uploadBlockSize = value;
            }
        }

        private static int downloadBlockSize = -1;
        /// <summary>
        /// Uses the same lookup and caching as UploadBlockSize, with the download row keys.
        /// </summary>
        public static int DownloadBlockSize {
            get {
                if (downloadBlockSize < 0) {
                    var mUserSettingsTable = new MUserSettingsTable(SelectedBackupGenerationStorageAccountName);
                    var entity = mUserSettingsTable.SearchByPartitionKey(UserDto.Id, MUserSettingsTable.ROW_KEY_DOWNLOAD_BLOCK_SIZE);
                    if (entity == null) {
                        entity = mUserSettingsTable.SearchByPartitionKey(UserDto.CompanyCode, MUserSettingsTable.ROW_KEY_DEF_DOWNLOAD_BLOCK_SIZE);
                    }
                    downloadBlockSize = int.Parse(entity.Value);
                    return downloadBlockSize;
                } else {
                    return downloadBlockSize;
                }
            }
            set {
                downloadBlockSize = value;
            }
        }

        private static int uploadParallelNumber = -1;
        /// <summary>
        /// Uses the same lookup and caching as UploadBlockSize, reading the parallel-count row
        /// keys.
        /// </summary>
        public static int UploadParallelNumber {
            get {
                if (uploadParallelNumber < 0) {
                    var mUserSettingsTable = new MUserSettingsTable(SelectedBackupGenerationStorageAccountName);
                    var entity = mUserSettingsTable.SearchByPartitionKey(UserDto.Id, MUserSettingsTable.ROW_KEY_UPLOAD_PARALLEL_NUMBER);
                    if (entity == null) {
                        entity = mUserSettingsTable.SearchByPartitionKey(UserDto.CompanyCode, MUserSettingsTable.ROW_KEY_DEF_UPLOAD_PARALLEL_NUMBER);
                    }
                    uploadParallelNumber = int.Parse(entity.Value);
                    return uploadParallelNumber;
                } else {
                    return uploadParallelNumber;
                }
            }
            set {
                uploadParallelNumber = value;
            }
        }

        private static int uploadRetryBlockSize = -1;
        /// <summary>
        /// Unlike the block sizes, this reads only the company default row; there is no per-user
        /// lookup.
        /// </summary>
        public static int UploadRetryBlockSize {
            get {
                if (uploadRetryBlockSize < 0) {
                    var mUserSettingsTable = new MUserSettingsTable(SelectedBackupGenerationStorageAccountName);
                    var entity = mUserSettingsTable.SearchByPartitionKey(UserDto.CompanyCode, MUserSettingsTable.ROW_KEY_DEF_UPLOAD_RETRY_BLOCK_SIZE);
                    uploadRetryBlockSize = int.Parse(entity.Value);
                    return uploadRetryBlockSize;
                } else {
                    return uploadRetryBlockSize;
                }
            }
            set {
                uploadRetryBlockSize = value;
            }
        }

        private static int downloadRetryBlockSize = -1;
        /// <summary>
        /// Like UploadRetryBlockSize, this reads only the company-wide default row.
        /// </summary>
        public static int DownloadRetryBlockSize {
            get {
                if (downloadRetryBlockSize < 0) {
                    var mUserSettingsTable = new MUserSettingsTable(SelectedBackupGenerationStorageAccountName);
                    var entity = mUserSettingsTable.SearchByPartitionKey(UserDto.CompanyCode, MUserSettingsTable.ROW_KEY_DEF_DOWNLOAD_RETRY_BLOCK_SIZE);
                    downloadRetryBlockSize = int.Parse(entity.Value);
                    return downloadRetryBlockSize;
                } else {
                    return downloadRetryBlockSize;
                }
            }
            set {
                downloadRetryBlockSize = value;
            }
        }

        private static bool? isDirectEditWhenFileDoubleClicked = null;
        /// <summary>
        /// Null means not yet loaded. After the first read it holds true or false until it is set
        /// or cleared.
        /// </summary>
        public static bool? IsDirectEditWhenFileDoubleClicked {
            get {
                if (isDirectEditWhenFileDoubleClicked == null) {
                    var mUserSettingsTable = new MUserSettingsTable(SelectedBackupGenerationStorageAccountName);
                    var entity = mUserSettingsTable.SearchByPartitionKey(UserDto.Id, MUserSettingsTable.ROW_KEY_IS_DIRECT_EDIT_WHEN_FILE_DOUBLE_CLICKED);
                    if (entity == null) {
                        entity = mUserSettingsTable.SearchByPartitionKey(UserDto.CompanyCode, MUserSettingsTable.ROW_KEY_DEF_IS_DIRECT_EDIT_WHEN_FILE_DOUBLE_CLICKED);
                    }
                    // Only the exact string "0" gives false; "1", "00" or an empty value all give
                    // true.
                    isDirectEditWhenFileDoubleClicked = entity.Value == "0" ? false : true;
                    return isDirectEditWhenFileDoubleClicked;
                } else {
                    return isDirectEditWhenFileDoubleClicked;
                }
            }
            set {
                isDirectEditWhenFileDoubleClicked = value;
            }
        }

        private static bool? isVisibleFolderTree = null;
        /// <summary>
        /// This is the only setting here that falls back to false when neither the user row nor the
        /// company row exists.
        /// </summary>
        public static bool? IsVisibleFolderTree {
            get {
                if (isVisibleFolderTree == null) {
                    var mUserSettingsTable = new MUserSettingsTable(SelectedBackupGenerationStorageAccountName);
                    var entity = mUserSettingsTable.SearchByPartitionKey(UserDto.Id, MUserSettingsTable.ROW_KEY_IS_VISIBLE_FOLDER_TREE);
                    if (entity == null) {
                        entity = mUserSettingsTable.SearchByPartitionKey(UserDto.CompanyCode, MUserSettingsTable.ROW_KEY_DEF_IS_VISIBLE_FOLDER_TREE);
                    }
                    if (entity == null) {
                        isVisibleFolderTree = false;
                    } else {
                        isVisibleFolderTree = entity.Value == "0" ? false : true;
                    }
                    return isVisibleFolderTree;
                } else {
                    return isVisibleFolderTree;
                }
            }
            set {
                isVisibleFolderTree = value;
            }
        }

        public static bool IsOutputLocalLog {
            get;
            set;
        }

        /// <summary>
        /// When true, MakeWindowTitle adds the backup label and the settings tables use the
        /// selected generation's account name.
        /// </summary>
        public static bool IsBackupMode {
            get;
            set;
        }

        public static List<BackupGenerationInfo> BackupGenerationInfos {
            get;
            set;
        }

        public static BackupGenerationInfo SelectedBackupGenerationInfo {
            get;
            set;
        }

        /// <summary>
        /// In backup mode this reads SelectedBackupGenerationInfo.AccountName through
        /// StringDecryptor.DecryptString, so a generation must be selected first. Outside backup
        /// mode it returns null.
        /// </summary>
        public static string SelectedBackupGenerationStorageAccountName {
            get {
                if (IsBackupMode) {
                    return StringDecryptor.DecryptString(SelectedBackupGenerationInfo.AccountName);
                } else {
                    return null;
                }
            }
        }

        // 一部リリース前状態のクリア
        public static void Clear() {
            // Resets every lazy cache to its "not loaded" marker and drops the backup-generation
            // selection. LoginUser, IsBackupMode and ExportDataList are left as they are, so
            // values fetched after this come from whatever account is selected at that time.
            cryptPassword = null;
            localLogFilePath = null;
            uploadBlockSize = -1;
            downloadBlockSize = -1;
            uploadParallelNumber = -1;
            uploadRetryBlockSize = -1;
            downloadRetryBlockSize = -1;
            isDirectEditWhenFileDoubleClicked = null;
            isVisibleFolderTree = null;
            BackupGenerationInfos = null;
            SelectedBackupGenerationInfo = null;
        }

        public static string UriAddressForApplication {
            get {
                // BrowserInteropHelper.Source is non-null only when the app is hosted in a
                // browser. Otherwise the address from application settings is used.
                if (BrowserInteropHelper.Source != null) {
                    return BrowserInteropHelper.Source.ToString();
                } else {
                    // ローカル実行用
                    return Settings.Default.UriAddressForApplication;
                }
            }
        }

        public static string ParameterContainerName { get; set; }

        public static string ParameterFileName { get; set; }

        public static bool IsSso { get; set; }

        public static bool IsSsoEnabled() {
            return false;
        }



        /// <summary>
        /// Returns an empty string when ActiveDirectoryObjectNotFoundException is thrown, for
        /// example on a machine outside a domain. Any other exception reaches the caller.
        /// </summary>
        public static string GetComputerDomainName()
        {
            string strDomainName = string.Empty;

            try
            {
                System.DirectoryServices.ActiveDirectory.Domain domain = System.DirectoryServices.ActiveDirectory.Domain.GetComputerDomain();
                strDomainName = domain.Name;
                
            }
            catch (System.DirectoryServices.ActiveDirectory.ActiveDirectoryObjectNotFoundException )
            {
            }

            return strDomainName;
        }


        public static bool IsComputerCultureJp() {
            string computerCultureLang = CultureInfo.CurrentCulture.Name;
            // Compares the culture name ignoring case, so the standard "ja-JP" matches.
            return computerCultureLang.Equals("ja-jp", StringComparison.CurrentCultureIgnoreCase);
        }

        public static void AddOperationLog(
              string companyCode
            , string userId
            , string userName
            , bool loginStatus
            , logOperationErrorCode errorCode
            , string macAddress
            , string ipAddress
            , string sessionId
            , logOperationOperationCode operationCode
            , int operationTime
        ) {
            // The same instant is used for both the row key and LogTimestamp, so the two agree
            // unless the retry below replaces both.
            var now = DateTime.Now;
            // The partition is the company code. The row key is the invariant-culture timestamp to
            // milliseconds, an underscore, the user id, an underscore and a new GUID. A user id
            // "u1" gives "<timestamp>_u1_<guid>", so rows sort by time within a company.
            var logOperationEntity = new LogOperationEntity() {
                PartitionKey = companyCode,
                RowKey = now.ToString("yyyy-MM-dd HH:mm:ss.fff", DateTimeFormatInfo.InvariantInfo) + "_" + userId + "_" + Guid.NewGuid().ToString(),
                CompanyCode = companyCode,
                UserId = userId,
                UserName = userName,
                SessionId = sessionId,
                OperationCode = (int)operationCode,
                OperationTime = operationTime,
                LoginStatus = loginStatus,
                ErrorCode = (int)errorCode,
                MacAddress = macAddress,
                IpAddress = ipAddress,
                LogTimestamp = now,
            };

            var logOperationTable = new LogOperationTable(null);

            // Only one retry is made, with a new timestamp and GUID. If the second Add also
            // throws, the exception goes to the caller.
            try {
                logOperationTable.Add(logOperationEntity);
            } catch (System.Data.Services.Client.DataServiceRequestException) {
                // テーブルストレージのテーブルの値に同じ値を保存できないためキーを作り直して再度挑戦する
                var anotherNow = DateTime.Now;
                logOperationEntity.RowKey = anotherNow.ToString("yyyy-MM-dd HH:mm:ss.fff", DateTimeFormatInfo.InvariantInfo) + "_" + userId + "_" + Guid.NewGuid().ToString();
                logOperationEntity.LogTimestamp = anotherNow;
                logOperationTable.Add(logOperationEntity);
            }
        }

        public static void AddBackupOperationLog(
              string companyCode
            , string userId
            , string userName
            , bool loginStatus
            , logOperationErrorCode errorCode
            , string macAddress
            , string ipAddress
            , string sessionId
            , logBackupOperationOperationCode operationCode
            , int operationTime
        ) {
            // Builds its entity and retries exactly like AddOperationLog, but writes to the backup
            // operation table. It also sets a zero dust-box flag and null delete and backup-start
            // times.
            var now = DateTime.Now;
            var logBackupOperationEntity = new LogBackupOperationEntity {
                PartitionKey = companyCode,
                RowKey = now.ToString("yyyy-MM-dd HH:mm:ss.fff", DateTimeFormatInfo.InvariantInfo) + "_" + userId + "_" + Guid.NewGuid().ToString(),
                CompanyCode = companyCode,
                UserId = userId,
                UserName = userName,
                SessionId = sessionId,
                OperationCode = (int)operationCode,
                OperationTime = operationTime,
                LoginStatus = loginStatus,
                ErrorCode = (int)errorCode,
                MacAddress = macAddress,
                IpAddress = ipAddress,
                LogTimestamp = now,
                DustBoxFlag = 0,            //ごみ箱フラグ(今のところバックアップソフトからは使用しない)
                DeleteTime = null,          //削除日時(今のところバックアップソフトからは使用しない)
                BackupStartDateTime = null, //バックアップ開始時刻
            };

            var logBackupOperationTable = new LogBackupOperationTable(null);

            // On DataServiceRequestException it rebuilds the key once with a fresh time and GUID.
            // A second failure is not caught.
            try {
                logBackupOperationTable.Add(logBackupOperationEntity);
            } catch (System.Data.Services.Client.DataServiceRequestException) {
                // テーブルストレージのテーブルの値に同じ値を保存できないためキーを作り直して再度挑戦する
                var anotherNow = DateTime.Now;
                logBackupOperationEntity.RowKey = anotherNow.ToString("yyyy-MM-dd HH:mm:ss.fff", DateTimeFormatInfo.InvariantInfo) + "_" + userId + "_" + Guid.NewGuid().ToString();
                logBackupOperationEntity.LogTimestamp = anotherNow;
                logBackupOperationTable.Add(logBackupOperationEntity);
            }
        }
    }

}
