/*
 * Looks up lock rows for one drawer location whose RowKey starts with a given file path. The
 * partition key is built from the company, cabinet, optional drawer and sub-drawer codes, and the
 * filter is handed to the inherited ExecuteQueryWithRetry helper.
 */
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;
using System.Collections.Generic;
using System.Text;

namespace CloudFileServer.AzureStorage.TableStorage
{
    /// <summary>
    /// mLockテーブルクラス
    /// </summary>
    class MLockTable : Table
    {
        // テーブル名
        public override string TableName { get { return "mLock"; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="backupStorageAccountName">Backup用ストレージアカウント名</param>
        public MLockTable(string backupStorageAccountName) : base(backupStorageAccountName)
        {
        }

        /// <summary>
        /// 検索処理
        /// </summary>
        public List<MLockEntity> Search(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode, string filePath)
        {
            // PartitionKey is the codes joined by underscores, and the drawer part is skipped when
            // it is null. For example, company C1, cabinet K1, drawer D1 and sub-drawer S1 give
            // C1_K1_D1_S1; with drawer null the key is C1_K1_S1.
            StringBuilder partitionKey = new StringBuilder();
            partitionKey.Append(companyCode);
            partitionKey.Append("_").Append(cabinetCode);
            if (drawerCode != null) partitionKey.Append("_").Append(drawerCode);
            partitionKey.Append("_").Append(subDrawerCode);

            // The two RowKey bounds form a prefix match covering every key from filePath up to
            // filePath plus U+FFFF, so a/b matches a/b and a/b/x.txt but also a/bc.
            TableQuery<MLockEntity> query = new TableQuery<MLockEntity>().Where(TableQuery.CombineFilters(
                            TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, partitionKey.ToString()),
                            TableOperators.And,
                            TableQuery.CombineFilters(
                                TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.GreaterThanOrEqual, filePath),
                                TableOperators.And,
                                TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.LessThan, filePath + "\uffff"))));

            return base.ExecuteQueryWithRetry<MLockEntity>(query);
        }
    }
}
