/*
 * Finds and deletes the size row for one drawer. The company code is the PartitionKey and the
 * RowKey joins the cabinet, drawer and optional sub-drawer codes; Delete reuses Search and removes
 * the first match.
 */
using CfsUserEntity;
using CloudFileServer.Data;
using Microsoft.WindowsAzure.Storage.Table;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CloudFileServer.AzureStorage.TableStorage
{
    /// <summary>
    /// sizeDrawerテーブルクラス
    /// </summary>
    class SizeDrawerTable : Table
    {
        /// テーブル名
        public override string TableName { get { return "sizeDrawer"; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="backupStorageAccountName">Backup用ストレージアカウント名</param>
        public SizeDrawerTable(string backupStorageAccountName) : base(backupStorageAccountName)
        {
        }

        /// <summary>
        /// 検索処理
        /// </summary>
        public List<SizeDrawerEntity> Search(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode)
        {
            // For example, cabinet K1 with drawer D1 gives the RowKey K1_D1, and adding sub-drawer
            // S1 gives K1_D1_S1. Unlike the mPathInfo key, the company code is not part of it.
            StringBuilder rowKey = new StringBuilder();
            rowKey.Append(cabinetCode).Append("_");
            rowKey.Append(drawerCode);
            if (subDrawerCode != null)
            {
                rowKey.Append("_").Append(subDrawerCode);
            }

            TableQuery<SizeDrawerEntity> query = new TableQuery<SizeDrawerEntity>().Where(TableQuery.CombineFilters(
                                        TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, companyCode),
                                        TableOperators.And,
                                        TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, rowKey.ToString())));

            return base.ExecuteQueryWithRetry<SizeDrawerEntity>(query);
        }

        /// <summary>
        /// 削除処理
        /// </summary>
        public void Delete(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode)
        {
            // Fetching first gives the delete the stored entity and its ETag. With no match
            // nothing is deleted, and only the first row found is removed.
            SizeDrawerEntity entity = Search(companyCode, cabinetCode, drawerCode, subDrawerCode).FirstOrDefault();
            if (entity != null)
            {
                // テーブル削除処理
                var operation = TableOperation.Delete(entity);
                ExecuteWithRetry(operation, TableProcessType.Delete);
            }
        }
    }
}
