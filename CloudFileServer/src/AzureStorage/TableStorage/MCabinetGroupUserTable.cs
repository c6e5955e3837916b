/*
 * Reads and maintains the mCabinetGroupUser rows that link users to groups within a cabinet.
 * Searches go by exact keys, by company, cabinet and group, or by company and cabinet alone.
 * Deletions first query the matching rows by property values, then delete each one separately. Add
 * inserts a caller-supplied list one row at a time. The three-string Search overload does the work
 * behind DeleteByGroupCode, so the two must stay in step.
 */
using CloudFileServer.Data;
using CloudFileServer.Properties;
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;
using System.Collections.Generic;

namespace CloudFileServer.AzureStorage.TableStorage
{
    /// <summary>
    /// キャビネット-グループユーザテーブルの操作を行うクラス
    /// </summary>
    internal class MCabinetGroupUserTable : Table
    {
        /// <summary>
        /// テーブル名の取得
        /// </summary>
        public override string TableName
        {
            get { return "mCabinetGroupUser"; }
        }

        /// <summary>
        /// InitializeTableからコールされるコンストラクタ
        /// </summary>
        /// <param name="backupStorageAccountName">BackupStorageName名</param>
        public MCabinetGroupUserTable(string backupStorageAccountName)
            : base(backupStorageAccountName)
        {
        }

        /// <summary>
        /// Entityの取得
        /// </summary>
        /// <param name="partitionKey">パーティションキー</param>
        /// <param name="rowKey">ローキー</param>
        /// <returns>検索結果のエンティティ</returns>
        public List<MCabinetGroupUserEntity> Search(string partitionKey, string rowKey)
        {
            // A PartitionKey and RowKey pair matches at most one row, so the result holds zero or
            // one entity.
            var query = new TableQuery<MCabinetGroupUserEntity>().Where(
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
        /// ユーザを指定してエンティティの削除
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <param name="userId">ユーザID</param>
        public void Delete(string companyCode, string cabinetCode, string userId)
        {
            // CombineFilters is nested to join three conditions, producing (CompanyCode eq a) and
            // ((CabinetCode eq b) and (UserId eq c)). None of them is a key, so the service scans
            // the whole table for matches.
            var query = new TableQuery<MCabinetGroupUserEntity>().Where(
                TableQuery.CombineFilters(
                TableQuery.GenerateFilterCondition(
                    "CompanyCode", QueryComparisons.Equal, companyCode)
                    , TableOperators.And,
                TableQuery.CombineFilters(
                TableQuery.GenerateFilterCondition(
                    "CabinetCode", QueryComparisons.Equal, cabinetCode)
                    , TableOperators.And,
                  TableQuery.GenerateFilterCondition(
                    "UserId", QueryComparisons.Equal, userId)))
                );

            // Every row for that user in that cabinet is removed, across all of its groups,
            // because GroupCode is not part of the filter.
            var entities = ExecuteQueryWithRetry(query);

            if (entities != null && entities.Count > 0)
            {

                // Each fetched entity carries the ETag that TableOperation.Delete needs. Each
                // delete is a separate call, so rows deleted before an exception stay deleted.
                foreach (var entity in entities)
                {
                    var delOp = TableOperation.Delete(entity);
                    ExecuteWithRetry(delOp, TableProcessType.Delete);
                }
            }
        }
        /// <summary>
        /// グループ削除
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <param name="groupCode">グループコード</param>
        public void DeleteByGroupCode(string companyCode, string cabinetCode, string groupCode)
        {
            // With three string arguments this call resolves to the group-code Search overload,
            // not the two-argument key lookup. It therefore matches on CompanyCode, CabinetCode
            // and GroupCode.
            var userGroupEntities = Search(companyCode, cabinetCode, groupCode);
            // A null or empty result skips the loop, so deleting a group that has no rows does
            // nothing.
            if (userGroupEntities != null && userGroupEntities.Count > 0)
            {
                foreach (var entity in userGroupEntities)
                {
                    var delOp = TableOperation.Delete(entity);
                    ExecuteWithRetry(delOp, TableProcessType.Delete);
                }
            }
        }
        /// <summary>
        /// グループを指定してエンティティの取得
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <param name="groupCode">グループコード</param>
        /// <returns>検索結果のエンティティ</returns>
        public List<MCabinetGroupUserEntity> Search(string companyCode, string cabinetCode, string groupCode)
        {
            // The filter nests the same way as in Delete, but with GroupCode as its third
            // condition, so it returns every user row in one group of one cabinet.
            var query = new TableQuery<MCabinetGroupUserEntity>().Where(
               TableQuery.CombineFilters(
                TableQuery.GenerateFilterCondition(
                    "CompanyCode", QueryComparisons.Equal, companyCode)
                    , TableOperators.And,
                TableQuery.CombineFilters(
                TableQuery.GenerateFilterCondition(
                    "CabinetCode", QueryComparisons.Equal, cabinetCode)
                    , TableOperators.And,
                  TableQuery.GenerateFilterCondition(
                    "GroupCode", QueryComparisons.Equal, groupCode)))
                );

            return ExecuteQueryWithRetry(query);
        }
        /// <summary>
        /// キャビネットを指定してエンティティの取得
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <returns>検索結果のエンティティ</returns>
        public List<MCabinetGroupUserEntity> SearchByCabinetCode(string companyCode, string cabinetCode)
        {
            // Without a group or user condition, this returns every row of the cabinet for that
            // company, whatever its group.
            var query = new TableQuery<MCabinetGroupUserEntity>().Where(
                TableQuery.CombineFilters(
                TableQuery.GenerateFilterCondition(
                    "CompanyCode", QueryComparisons.Equal, companyCode)
                    , TableOperators.And,
                  TableQuery.GenerateFilterCondition(
                    "CabinetCode", QueryComparisons.Equal, cabinetCode))
                );

            return ExecuteQueryWithRetry(query);
        }
        /// <summary>
        /// 複数エンティティを追加
        /// </summary>
        /// <param name="entities">Entity</param>
        public void Add(List<MCabinetGroupUserEntity> entities)
        {
            // Inserts run one at a time with no batch. The service refuses a duplicate
            // PartitionKey and RowKey, and rows inserted before an exception stay stored.
            foreach (var entity in entities)
            {
                var insOp = TableOperation.Insert(entity);
                ExecuteWithRetry(insOp, TableProcessType.Add);
            }
        }
    }
}
