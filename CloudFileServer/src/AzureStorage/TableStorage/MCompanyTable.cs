/*
 * Looks up company rows in the mCompany table. One overload takes only a company code and supplies
 * the PartitionKey from the DefaultCompanyPartitionKey application setting. The other accepts any
 * explicit PartitionKey and RowKey. Both return the list produced by the inherited
 * ExecuteQueryWithRetry, which holds at most one entity because the key pair is unique.
 */
using CloudFileServer.Data;
using CloudFileServer.Properties;
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;
using System.Collections.Generic;

namespace CloudFileServer.AzureStorage.TableStorage
{
    /// <summary>
    /// 会社コードから会社名称を参照、編集、保存を行う
    /// </summary>
    internal class MCompanyTable : Table
    {
        /// <summary>
        /// テーブル名の取得
        /// </summary>
        public override string TableName
        {
            get { return "mCompany"; }
        }

        /// <summary>
        /// InitializeTableからコールされるコンストラクタ
        /// </summary>
        /// <param name="backupStorageAccountName">BackupStorageName名</param>
        public MCompanyTable(string backupStorageAccountName)
            : base(backupStorageAccountName)
        {
        }
        /// <summary>
        /// エンティティの取得
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <returns>会社名称のEntity</returns>
        public List<MCompanyEntity> Search(string companyCode)
        {
            // The partition comes from the application settings rather than from the caller, so
            // this overload finds a company only if its row is stored under that configured
            // partition with the company code as RowKey.
            var query = new TableQuery<MCompanyEntity>().Where(
                TableQuery.CombineFilters(
                TableQuery.GenerateFilterCondition(
                  "PartitionKey", QueryComparisons.Equal, Settings.Default.DefaultCompanyPartitionKey)
                  , TableOperators.And,
                  TableQuery.GenerateFilterCondition(
                        "RowKey", QueryComparisons.Equal, companyCode))
                );

            return ExecuteQueryWithRetry(query);
        }

        /// <summary>
        /// エンティティの取得
        /// </summary>
        /// <param name="partitionKey">パーティションキー</param>
        /// <param name="rowKey">ローキー</param>
        /// <returns>会社名称のEntity</returns>
        public List<MCompanyEntity> Search(string partitionKey, string rowKey)
        {
            // Callers choose both keys here, which allows reading rows stored outside the
            // configured default partition.
            var query = new TableQuery<MCompanyEntity>().Where(
                TableQuery.CombineFilters(
                TableQuery.GenerateFilterCondition(
                  "PartitionKey", QueryComparisons.Equal, partitionKey)
                  , TableOperators.And,
                  TableQuery.GenerateFilterCondition(
                        "RowKey", QueryComparisons.Equal, rowKey))
                );

            return ExecuteQueryWithRetry(query);
        }
    }
}
