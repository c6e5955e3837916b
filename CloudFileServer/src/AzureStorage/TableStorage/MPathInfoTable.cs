/*
 * Stores and finds folder-path records for a cabinet drawer, and the constructor makes sure the
 * mPathInfo table exists first. Add inserts a new row; one Search looks up a folder by composite
 * partition key and exact path, and another finds rows by ContainerName. Delete reuses the first
 * Search to obtain the stored entity before removing it.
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
    /// mPathInfoテーブルクラス
    /// </summary>
    class MPathInfoTable : Table
    {
        // テーブル名
        public override string TableName { get { return "mPathInfo"; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="backupStorageAccountName">Backup用ストレージアカウント名</param>
        public MPathInfoTable(string backupStorageAccountName) : base(backupStorageAccountName)
        {
            // テーブルが存在しない場合は作成
            table.CreateIfNotExists();
        }

        /// <summary>
        /// 追加処理
        /// </summary>
        public void Add(MPathInfoEntity entity)
        {
            // テーブル追加処理
            var operation = TableOperation.Insert(entity);
            // This is an insert, not an upsert: a row whose PartitionKey and RowKey already exist
            // is rejected by the table service with a conflict instead of being overwritten.
            ExecuteWithRetry(operation, TableProcessType.Add);
        }

        /// <summary>
        /// 検索処理（フォルダパス指定）
        /// </summary>
        public List<MPathInfoEntity> Search(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode, string folderPath)
        {
            // Key order here is company, cabinet, drawer, then the optional sub-drawer, giving for
            // example C1_K1_D1, or C1_K1_D1_S1 when subDrawerCode is set. The drawer part is
            // always appended.
            StringBuilder partitionKey = new StringBuilder();
            partitionKey.Append(companyCode).Append("_");
            partitionKey.Append(cabinetCode).Append("_");
            partitionKey.Append(drawerCode);
            if (subDrawerCode != null) partitionKey.Append("_").Append(subDrawerCode);

            TableQuery<MPathInfoEntity> query = new TableQuery<MPathInfoEntity>().Where(TableQuery.CombineFilters(
                            TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, partitionKey.ToString()),
                            TableOperators.And,
                            TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, folderPath)));

            return base.ExecuteQueryWithRetry<MPathInfoEntity>(query);
        }

        /// <summary>
        /// 検索処理（コンテナ名指定）
        /// </summary>
        public List<MPathInfoEntity> Search(string containerName)
        {
            // ContainerName is a plain property, so this filter spans all partitions.
            TableQuery<MPathInfoEntity> query = new TableQuery<MPathInfoEntity>().Where(TableQuery.GenerateFilterCondition("ContainerName", QueryComparisons.Equal, containerName));

            return base.ExecuteQueryWithRetry<MPathInfoEntity>(query);
        }

        /// <summary>
        /// 削除処理
        /// </summary>
        public void Delete(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode, string folderPath)
        {
            // 検索処理
            MPathInfoEntity entity = Search(companyCode, cabinetCode, drawerCode, subDrawerCode, folderPath).FirstOrDefault();
            // Deleting the fetched entity supplies the ETag the delete operation needs. Only the
            // first match is removed, and when nothing matches the call does nothing.
            if (entity != null)
            {
                // テーブル削除処理
                var operation = TableOperation.Delete(entity);
                ExecuteWithRetry(operation, TableProcessType.Delete);
            }
        }
    }
}
