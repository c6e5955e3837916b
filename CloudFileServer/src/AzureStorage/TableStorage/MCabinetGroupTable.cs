/*
 * Reads and maintains the mCabinetGroup rows that link a cabinet to a group. Rows are fetched by
 * exact PartitionKey and RowKey, or by the CompanyCode and CabinetCode properties. Update and
 * Delete both go through the key-based Search first: they change or remove the stored entity it
 * returns, and quietly do nothing when no row matches. Add inserts the caller's entity directly.
 */
using CloudFileServer.Data;
using CloudFileServer.Properties;
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;
using System.Collections.Generic;
using System.Linq;

namespace CloudFileServer.AzureStorage.TableStorage
{
    /// <summary>
    /// キャビネット-グループテーブルの操作を行うクラス
    /// </summary>
    internal class MCabinetGroupTable : Table
    {
        /// <summary>
        /// テーブル名の取得
        /// </summary>
        public override string TableName
        {
            get { return "mCabinetGroup"; }
        }

        /// <summary>
        /// InitializeTableからコールされるコンストラクタ
        /// </summary>
        /// <param name="backupStorageAccountName">BackupStorageName名</param>
        public MCabinetGroupTable(string backupStorageAccountName)
            : base(backupStorageAccountName)
        {
        }

        /// <summary>
        /// Entityの取得
        /// </summary>
        /// <param name="partitionKey">パーティションキー</param>
        /// <param name="rowKey">ローキー</param>
        /// <returns>検索結果のエンティティ</returns>
        public List<MCabinetGroupEntity> Search(string partitionKey, string rowKey)
        {
            // In Azure Table storage a PartitionKey and RowKey pair identifies at most one row, so
            // this list holds zero or one entity.
            var query = new TableQuery<MCabinetGroupEntity>().Where(
                TableQuery.CombineFilters(
                TableQuery.GenerateFilterCondition(
                  "PartitionKey", QueryComparisons.Equal, partitionKey)
                  , TableOperators.And,
                TableQuery.GenerateFilterCondition(
                  "RowKey", QueryComparisons.Equal, rowKey))
                );

            return ExecuteQueryWithRetry(query);
        }      
        /// <summary>
        /// キャビネットを指定してエンティティの取得
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <returns>検索結果のエンティティ</returns>
        public List<MCabinetGroupEntity> SearchByCabinetCode(string companyCode, string cabinetCode)
        {
            // The filter uses the CompanyCode and CabinetCode properties rather than the keys, so
            // the service has to scan for matching rows instead of going straight to one
            // partition.
            var query = new TableQuery<MCabinetGroupEntity>().Where(
                TableQuery.CombineFilters(
                TableQuery.GenerateFilterCondition(
                   "CompanyCode", QueryComparisons.Equal, companyCode),
                   TableOperators.And,
                    TableQuery.GenerateFilterCondition(
                    "CabinetCode", QueryComparisons.Equal, cabinetCode))
                );

            return ExecuteQueryWithRetry(query);
        }
        /// <summary>
        /// エンティティの更新
        /// </summary>
        /// <param name="entity">更新対象エンティティ</param>
        /// <remarks>RowKeyは更新しない。RowKeyに変更が有った場合はそのまま無視し保存が行われる。</remarks>
        public void Update(MCabinetGroupEntity entity)
        {
            // The stored row is found through the argument's own PartitionKey and RowKey. If none
            // matches, nothing is written and no error is raised.
            var entities =
                Search(entity.PartitionKey, entity.RowKey);

            if (entities != null && entities.Count > 0)
            {
                // Only these four properties are copied onto the fetched entity. Merge leaves
                // every other stored property as it is, and because the entity carries the ETag
                // from the read, the service rejects the merge if the row changed in between.
                entities[0].CompanyCode = entity.CompanyCode;
                entities[0].CabinetCode = entity.CabinetCode;
                entities[0].GroupCode = entity.GroupCode;
                entities[0].GroupName = entity.GroupName;                
                TableOperation mergeOperation = TableOperation.Merge(entities[0]);
                ExecuteWithRetry(mergeOperation, TableProcessType.Update);
            }
        }
        /// <summary>
        /// エンティティを追加
        /// </summary>
        /// <param name="entity">追加エンティティ</param>
        public void Add(MCabinetGroupEntity entity)
        {
            // The service rejects the insert if a row with the same PartitionKey and RowKey
            // already exists.
            var insOp = TableOperation.Insert(entity);
            ExecuteWithRetry(insOp, TableProcessType.Add);
        }
        /// <summary>
        /// エンティティの削除
        /// </summary>
        /// <param name="partitionKey">パーティションキー</param>
        /// <param name="rowKey">ローキー</param>
        public void Delete(string partitionKey, string rowKey)
        {
            // FirstOrDefault returns null when no row matches, and the null check then skips the
            // delete, so deleting a missing row does nothing.
            var entity =
                Search(partitionKey, rowKey).FirstOrDefault();

            if (entity != null)
            {
                var delOp = TableOperation.Delete(entity);
                ExecuteWithRetry(delOp, TableProcessType.Delete);
            }
        }
    }
}
