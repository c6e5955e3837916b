/*
 * Fetches the mMobileUser row for one user of one company by exact PartitionKey (company code) and
 * RowKey (user id), through the inherited ExecuteQueryWithRetry helper.
 */
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;
using System.Collections.Generic;

namespace CloudFileServer.AzureStorage.TableStorage
{
    /// <summary>
    /// mMobileUserテーブルクラス
    /// </summary>
    class MMobileUserTable : Table
    {
        // テーブル名
        public override string TableName { get { return "mMobileUser"; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="backupStorageAccountName">Backup用ストレージアカウント名</param>
        public MMobileUserTable(string backupStorageAccountName) : base(backupStorageAccountName)
        {
        }

        /// <summary>
        /// 検索処理（キー）
        /// </summary>
        public List<MMobileUserEntity> Search(string companyCode, string userId)
        {
            // With both keys fixed this is a point lookup, so at most one row can match. The same
            // user id under a different company is a separate row and is not returned.
            TableQuery<MMobileUserEntity> query = new TableQuery<MMobileUserEntity>().Where(TableQuery.CombineFilters(
                            TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, companyCode),
                            TableOperators.And,
                            TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, userId)));

            return base.ExecuteQueryWithRetry<MMobileUserEntity>(query);
        }
    }
}
