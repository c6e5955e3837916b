/*
 * Fetches the size row for one cabinet of one company, matching company code as PartitionKey and
 * cabinet code as RowKey, through the inherited ExecuteQueryWithRetry helper.
 */
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;
using System.Collections.Generic;

namespace CloudFileServer.AzureStorage.TableStorage
{
    /// <summary>
    /// sizeCabinetテーブルクラス
    /// </summary>
    class SizeCabinetTable : Table
    {
        // テーブル名
        public override string TableName { get { return "sizeCabinet"; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="backupStorageAccountName">Backup用ストレージアカウント名</param>
        public SizeCabinetTable(string backupStorageAccountName) : base(backupStorageAccountName)
        {
        }

        /// <summary>
        /// 検索処理
        /// </summary>
        public List<SizeCabinetEntity> Search(string companyCode, string cabinetCode)
        {
            // Both keys are exact, so the list holds at most one row, and the same cabinet code
            // under another company is a different row.
            TableQuery<SizeCabinetEntity> query = new TableQuery<SizeCabinetEntity>().Where(TableQuery.CombineFilters(
                                        TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, companyCode),
                                        TableOperators.And,
                                        TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, cabinetCode)));
            return base.ExecuteQueryWithRetry<SizeCabinetEntity>(query);
        }
    }
}
