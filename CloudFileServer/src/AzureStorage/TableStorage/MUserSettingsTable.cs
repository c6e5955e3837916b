/*
 * Reads and writes user settings rows, where the public constants are the RowKey names of
 * individual settings. SearchByPartitionKey fetches one row by PartitionKey and RowKey, Delete
 * removes it if present, and Add inserts one. Replace updates a row by deleting it and then
 * inserting the given entity, so the row is absent between the two calls, and if the insert fails
 * the previous value is already gone.
 */
using CfsUserEntity;
using CloudFileServer.Data;
using Microsoft.WindowsAzure.Storage.Table;
using System.Linq;

namespace CloudFileServer.AzureStorage.TableStorage
{
    /// <summary>
    /// mUserSettingsテーブルクラス
    /// </summary>
    class MUserSettingsTable : Table
    {
        // テーブル名
        public override string TableName { get { return "mUserSettings"; } }

        // rowKey（アップロードブロックサイズ（ローカル環境で設定））
        public const string ROW_KEY_UPLOAD_BLOCK_SIZE = "UploadBlockSize";

        // rowKey（ダウンロードブロックサイズ（ローカル環境で設定））
        public const string ROW_KEY_DOWNLOAD_BLOCK_SIZE = "DownloadBlockSize";

        // rowKey（並列処理数（ローカル環境で設定））
        public const string ROW_KEY_UPLOAD_PARALLEL_NUMBER = "UploadParallelNumber";

        // rowKey（デフォルトアップロードブロックサイズ（ローカル環境で設定））
        public const string ROW_KEY_DEF_UPLOAD_BLOCK_SIZE = "Def_UploadBlockSize";

        // rowKey（デフォルトダウンロードブロックサイズ（ローカル環境で設定））
        public const string ROW_KEY_DEF_DOWNLOAD_BLOCK_SIZE = "Def_DownloadBlockSize";

        // rowKey（デフォルト並列処理数（ローカル環境で設定））
        public const string ROW_KEY_DEF_UPLOAD_PARALLEL_NUMBER = "Def_UploadParallelNumber";

        // rowKey（デフォルトアップロード retry ブロックサイズ（ローカル環境で設定））
        public const string ROW_KEY_DEF_UPLOAD_RETRY_BLOCK_SIZE = "Def_UploadRetryBlockSize";

        // rowKey（デフォルトダウンロードretryブロックサイズ（ローカル環境で設定））
        public const string ROW_KEY_DEF_DOWNLOAD_RETRY_BLOCK_SIZE = "Def_DownloadRetryBlockSize";

        // rowKey（直接編集毎（ローカル環境で設定））
        public const string ROW_KEY_IS_DIRECT_EDIT_WHEN_FILE_DOUBLE_CLICKED = "IsDirectEditWhenFileDoubleClicked";

        // rowKey（直接編集最初の時（ローカル環境で設定））
        public const string ROW_KEY_DEF_IS_DIRECT_EDIT_WHEN_FILE_DOUBLE_CLICKED = "Def_IsDirectEditWhenFileDoubleClicked";

        // rowKey（フォルダーツリー可視化されているか（ローカル環境で設定））
        public const string ROW_KEY_IS_VISIBLE_FOLDER_TREE = "IsVisibleFolderTree";

        // rowKey（フォルダツリー可視化したかどうか（ローカル環境で設定））
        public const string ROW_KEY_DEF_IS_VISIBLE_FOLDER_TREE = "Def_IsVisibleFolderTree";

        // rowKey（ローカルで編集する時起動待ちの時間（ローカル環境で設定））
        public const string ROW_KEY_PROCESS_START_WAIT_TIME_SECOND_WHEN_DIRECT_EDIT = "ProcessStartWaitTimeSecondWhenDirectEdit";

        // rowKey（ローカルのログを出力するかどうか（ローカル環境で設定））
        public const string ROW_KEY_DEF_IS_OUTPUT_LOCAL_LOG = "Def_IsOutputLocalLog";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="backupStorageAccountName">Backup用ストレージアカウント名</param>
        public MUserSettingsTable(string backupStorageAccountName) : base(backupStorageAccountName)
        { 
        }

        /// <summary>
        /// 検索処理(PartitionKey指定)
        /// </summary>
        public MUserSettingsEntity SearchByPartitionKey(string partitionKey, string rowKey)
        {
            // Both keys are matched exactly, so the result is one row or none. The setting name,
            // such as UploadBlockSize from the constants above, goes in rowKey.
            TableQuery<MUserSettingsEntity> query = new TableQuery<MUserSettingsEntity>().Where(TableQuery.CombineFilters(
                            TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, partitionKey),
                            TableOperators.And,
                            TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, rowKey)));

            // FirstOrDefault turns an empty result into null, which Delete checks for.
            return base.ExecuteQueryWithRetry<MUserSettingsEntity>(query).FirstOrDefault();
        }

        /// <summary>
        /// 削除処理（PartitionKey指定）
        /// </summary>
        public void Delete(string partitionKey, string rowKey)
        {
            // The stored entity is fetched instead of using the caller's object, so the delete
            // carries the row's current ETag.
            MUserSettingsEntity userSettings = this.SearchByPartitionKey(partitionKey, rowKey);

            // A missing setting makes Delete a no-op, which lets Replace work for rows that do not
            // exist yet.
            if (userSettings != null)
            {
                // テーブル削除処理
                var operation = TableOperation.Delete(userSettings);
                // The delete removes exactly the fetched row; the entity passed to Replace is not
                // used for it.
                ExecuteWithRetry(operation, TableProcessType.Delete);
            }
        }

        /// <summary>
        /// 追加処理
        /// </summary>
        public void Add(MUserSettingsEntity entity)
        {
            // テーブル追加処理
            var operation = TableOperation.Insert(entity);
            // Insert fails on an existing key, which is why Replace deletes first instead of
            // calling Add alone.
            ExecuteWithRetry(operation, TableProcessType.Add);
        }

        /// <summary>
        /// 更新処理（挿入で対応）（PartitionKey指定）
        /// </summary>
        public void Replace(MUserSettingsEntity entity)
        {
            // 削除
            this.Delete(entity.PartitionKey, entity.RowKey);

            // 挿入
            this.Add(entity);
        }
    }
}
