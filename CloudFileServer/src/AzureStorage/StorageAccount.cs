/*
 * Holds one shared set of Azure storage connections for the program. On first use it builds the
 * main account from a decrypted connection string. In backup mode it also builds one account per
 * backup generation, keyed by the decrypted account name. Blob and table clients are created on
 * request and cached in holder, one per account and client type. Callers pass null for the main
 * account or a generation name for a backup account. Clear drops the instance, so the next
 * GetInstance re-reads Global and starts with an empty client cache.
 */
using System.Collections.Generic;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using CfsCommon.Lib;
using CloudFileServer.CabinetAuthServiceWeb;

namespace CloudFileServer.AzureStorage
{
    /// <summary>
    /// 世代バックアップでは1アカウントのクライアントに対して、
    /// クライアントとの通信に使われる実アカウントが複数存在する。
    /// 実アカウント名と対応つける方法にDictionaryを使用する。
    /// </summary>
    class StorageAccount
    {
        /// <summary>
        /// Created lazily by GetInstance and set back to null by Clear, so it holds a value only
        /// between those calls.
        /// </summary>
        private static StorageAccount instance = null;

        public CloudStorageAccount Account { get; private set; }
        /// <summary>
        /// Built only in backup mode and null otherwise, so a non-null account name passed to the
        /// methods below is valid only in backup mode and only if it is a key here.
        /// </summary>
        public Dictionary<string, CloudStorageAccount> BackupStorageAccountDictionary { get; private set; }

        public static StorageAccount GetInstance()
        {
            if (instance == null)
            {
                instance = new StorageAccount();
            }
            
            return instance;
        }

        // クラウドテーブルクライアントとクラウドブロブクライアントの保持
        private Dictionary<string, object> holder = null;

        
        /// <summary>
        /// Reads Global when constructed, so the login information must be set before the first
        /// GetInstance; picking up later changes needs Clear first.
        /// </summary>
        private StorageAccount()
        {
            // This setting is process-wide for every ServicePoint and is made before any client
            // from this class opens a connection.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            // 通常用の設定
            string connectionString = CfsCommon.Lib.StringDecryptor.DecryptString(Global.LoginInfoUser.ConnectionString);
            Account = CloudStorageAccount.Parse(connectionString);

            // 世代バックアップ用の設定
            if (Global.IsBackupMode)
            {
                BackupStorageAccountDictionary = new Dictionary<string, CloudStorageAccount>();
                foreach (BackupGenerationInfo backupGenerationInfo in Global.BackupGenerationInfos)
                {
                    connectionString = StringDecryptor.DecryptString(backupGenerationInfo.ConnectionString);
                    // Add throws ArgumentException if two generations decrypt to the same account
                    // name, which aborts construction.
                    BackupStorageAccountDictionary.Add(StringDecryptor.DecryptString(backupGenerationInfo.AccountName), CloudStorageAccount.Parse(connectionString));
                }
            }
            
            holder = new Dictionary<string, object>();
        }

        // クラウドブロブクライアントの生成
        public CloudBlobClient CreateBlobClient(string backupStorageAccountName)
        {
            // The cache key prefixes the account name to the client type, e.g. backup name acc
            // gives accCloudBlobClient and null gives CloudBlobClient, so clients of different
            // accounts never share an entry.
            string key = "CloudBlobClient";
            if (backupStorageAccountName != null)
            {
                key = backupStorageAccountName + key;
            }

            if (holder.ContainsKey(key))
            {
                return holder[key] as CloudBlobClient;
            }
            else
            {
                CloudBlobClient client = null;
                if (backupStorageAccountName != null)
                {
                    client = BackupStorageAccountDictionary[backupStorageAccountName].CreateCloudBlobClient();
                }
                else
                {
                    client = Account.CreateCloudBlobClient();
                }

                // Later calls with the same name return this same object, so options a caller sets
                // on it, such as a retry policy, apply to every other user of it.
                holder.Add(key, client);
                return client;
            }
        }

        // クラウドテーブルクライアントの生成
        public CloudTableClient CreateTableClient(string backupStorageAccountName)
        {
            // Same caching scheme as CreateBlobClient; the CloudTableClient suffix keeps an
            // account's table client apart from its blob client.
            string key = "CloudTableClient";
            if (backupStorageAccountName != null)
            {
                key = backupStorageAccountName + key;
            }

            if (holder.ContainsKey(key))
            {
                return holder[key] as CloudTableClient;
            }
            else
            {
                CloudTableClient client = null;
                if (backupStorageAccountName != null)
                {
                    client = BackupStorageAccountDictionary[backupStorageAccountName].CreateCloudTableClient();
                }
                else
                {
                    client = Account.CreateCloudTableClient();
                }

                holder.Add(key, client);
                return client;
            }
        }

        /// <summary>
        /// 現在のストレージアカウント名を返す
        /// </summary>
        /// <param name="backupStorageAccountName"></param>
        /// <returns></returns>
        public string GetCurrentStorageAccountName(string backupStorageAccountName)
        {
            if (backupStorageAccountName != null)
            {
                // The name comes from the credentials parsed from the connection string, not from
                // the dictionary key used to look it up.
                return BackupStorageAccountDictionary[backupStorageAccountName].Credentials.AccountName;
            }
            else
            {
                return Account.Credentials.AccountName;
            }
        }

        public static void Clear()
        {
            // The next GetInstance constructs a new instance from current Global values,
            // discarding the cached clients.
            instance = null;
        }
    }
}
