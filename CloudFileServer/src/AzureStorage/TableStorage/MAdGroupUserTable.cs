/*
 * Reads the mAdGroupUser table through three lookups: by partition key alone, by partition key
 * plus group code, and by user ID. Each lookup builds an Azure Table filter string and passes it
 * to the inherited ExecuteQueryWithRetry, whose result is returned unchanged. The class holds no
 * state of its own and never writes to the table.
 */
using CloudFileServer.Data;
using CloudFileServer.Properties;
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;
using System.Collections.Generic;

namespace CloudFileServer.AzureStorage.TableStorage
{
    /// <summary>
    /// AD連携グループ-ユーザテーブルテーブルの操作を行うクラス
    /// </summary>
    internal class MAdGroupUserTable : Table
    {
        /// <summary>
        /// テーブル名の取得
        /// </summary>
        public override string TableName
        {
            // The inherited Table code uses this name to reach the storage table, so changing it
            // points every query in this class at a different table.
            get { return "mAdGroupUser"; }
        }

        /// <summary>
        /// InitializeTableからコールされるコンストラクタ
        /// </summary>
        /// <param name="backupStorageAccountName">BackupStorageName名</param>
        public MAdGroupUserTable(string backupStorageAccountName)
            : base(backupStorageAccountName)
        {
        }

        /// <summary>
        /// エンティティの取得
        /// </summary>
        /// <param name="partitionKey">パーティションキー</param>
        /// <returns>検索結果のエンティティ</returns>
        public List<MAdGroupUserEntity> Search(string partitionKey)
        {
            // Only PartitionKey is filtered, so every row in that partition is returned, whatever
            // its row key.
            var query = new TableQuery<MAdGroupUserEntity>().Where(
                TableQuery.GenerateFilterCondition(
                "PartitionKey", QueryComparisons.Equal, partitionKey)
                );

            return ExecuteQueryWithRetry(query);
        }               
        /// <summary>
        /// AD連携グループを指定してエンティティの取得
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="groupCode">グループコード</param>
        /// <returns>検索結果のエンティティ</returns>
        public List<MAdGroupUserEntity> SearchByGroupCode(string companyCode, string groupCode)
        {
            // companyCode is matched against PartitionKey, so the search stays inside one
            // company's partition. GroupCode is an ordinary property that the service checks row
            // by row within that partition. CombineFilters wraps both conditions, giving for
            // example (PartitionKey eq 'C01') and (GroupCode eq 'G1').
            var query = new TableQuery<MAdGroupUserEntity>().Where(
                TableQuery.CombineFilters(
                TableQuery.GenerateFilterCondition(
                   "PartitionKey", QueryComparisons.Equal, companyCode)
                , TableOperators.And,
                TableQuery.GenerateFilterCondition(
                "GroupCode", QueryComparisons.Equal, groupCode))
            );

            return ExecuteQueryWithRetry(query);
        }
        /// <summary>
        /// ユーザIDを指定してエンティティの取得
        /// </summary>
        /// <param name="userId">ユーザID</param>
        /// <returns>検索結果のエンティティ</returns>
        public List<MAdGroupUserEntity> SearchByUserId(string userId)
        {
            // The filter has no PartitionKey condition, so the service evaluates UserId in every
            // partition of the table and returns each matching row, wherever it sits.
            var query = new TableQuery<MAdGroupUserEntity>().Where(
                TableQuery.GenerateFilterCondition(
                "UserId", QueryComparisons.Equal, userId));

            return ExecuteQueryWithRetry(query);
        }
    }
}
