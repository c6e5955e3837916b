/*
 * Fetches the mNetDriveUser row for one user of one company, matching company code as PartitionKey
 * and user id as RowKey, and returns the helper's result list.
 */
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;
using System.Collections.Generic;

namespace CloudFileServer.AzureStorage.TableStorage
{
    /// <summary>
    /// mNetDriveUserテーブルクラス
    /// </summary>
    class MNetDriveUserTable : Table
    {
        // テーブル名
        public override string TableName { get { return "mNetDriveUser"; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="backupStorageAccountName">Backup用ストレージアカウント名</param>
        public MNetDriveUserTable(string backupStorageAccountName) : base(backupStorageAccountName)
        {
        }

        /// <summary>
        /// 検索処理（キー）
        /// </summary>
        public List<MNetDriveUserEntity> Search(string companyCode, string userId)
        {
            // Both key parts must match exactly, so the result holds at most one row. A user id
            // registered under another company never matches, because its PartitionKey differs.
            TableQuery<MNetDriveUserEntity> query = new TableQuery<MNetDriveUserEntity>().Where(TableQuery.CombineFilters(
                            TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, companyCode),
                            TableOperators.And,
                            TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, userId)));

            return base.ExecuteQueryWithRetry<MNetDriveUserEntity>(query);
        }
    }
}
