/*
 * Returns all mMobileIpAddress rows stored under one partition key through the inherited
 * ExecuteQueryWithRetry helper.
 */
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;
using System.Collections.Generic;

namespace CloudFileServer.AzureStorage.TableStorage
{
    /// <summary>
    /// mMobileIpAddressテーブルクラス
    /// </summary>
    class MMobileIpAddressTable : Table
    {
        // テーブル名
        public override string TableName { get { return "mMobileIpAddress"; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="backupStorageAccountName">Backup用ストレージアカウント名</param>
        public MMobileIpAddressTable(string backupStorageAccountName) : base(backupStorageAccountName)
        {
        }

        /// <summary>
        /// 検索処理
        /// </summary>
        public List<MMobileIpAddressEntity> Search(string partitionKey)
        {
            // Only PartitionKey is filtered, so every row in that partition is returned whatever
            // its RowKey. The caller passes the complete partition key string, since no codes are
            // joined here.
            TableQuery<MMobileIpAddressEntity> query = new TableQuery<MMobileIpAddressEntity>().Where(TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, partitionKey));
            return base.ExecuteQueryWithRetry<MMobileIpAddressEntity>(query);
        }
    }
}
