/*
 * Fetches the size row for one company through the inherited ExecuteQueryWithRetry helper.
 */
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;
using System.Collections.Generic;

namespace CloudFileServer.AzureStorage.TableStorage
{
    /// <summary>
    /// sizeCompanyテーブルクラス
    /// </summary>
    class SizeCompanyTable : Table
    {
        // テーブル名
        public override string TableName { get { return "sizeCompany"; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="backupStorageAccountName">Backup用ストレージアカウント名</param>
        public SizeCompanyTable(string backupStorageAccountName) : base(backupStorageAccountName)
        {
        }

        /// <summary>
        /// 検索処理
        /// </summary>
        public List<SizeCompanyEntity> Search(string companyCode)
        {
            // The company row uses the company code as both PartitionKey and RowKey, so company C1
            // is found at C1/C1 and at most one row matches. Other rows sharing that partition are
            // not returned.
            TableQuery<SizeCompanyEntity> query = new TableQuery<SizeCompanyEntity>().Where(TableQuery.CombineFilters(
                                        TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, companyCode),
                                        TableOperators.And,
                                        TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, companyCode)));
            return base.ExecuteQueryWithRetry<SizeCompanyEntity>(query);
        }
    }
}
