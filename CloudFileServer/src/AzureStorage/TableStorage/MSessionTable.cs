/*
 * Manages session rows. Add inserts one; Search returns a user's sessions for one function flag
 * that are still valid after a given time. One Delete overload removes a single session by company
 * and session id, and the other removes every session of a user and flag that expired before a
 * given time. Search and the second Delete filter on ordinary properties rather than keys, and
 * both Delete overloads query first, then delete each entity found.
 */
using CfsUserEntity;
using CloudFileServer.Data;
using Microsoft.WindowsAzure.Storage.Table;
using System;
using System.Collections.Generic;

namespace CloudFileServer.AzureStorage.TableStorage
{
    /// <summary>
    /// mSessionテーブルクラス
    /// </summary>
    class MSessionTable : Table
    {
        // テーブル名
        public override string TableName { get { return "mSession"; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="backupStorageAccountName">Backup用ストレージアカウント名</param>
        public MSessionTable(string backupStorageAccountName) : base(backupStorageAccountName)
        {
        }

        /// <summary>
        /// 追加処理
        /// </summary>
        public void Add(MSessionEntity entity)
        {
            // テーブル追加処理
            var operation = TableOperation.Insert(entity);
            // Insert fails with a conflict if a row with the same keys exists, so an existing
            // session is never overwritten by Add.
            ExecuteWithRetry(operation, TableProcessType.Add);
        }

        /// <summary>
        /// 検索処理
        /// </summary>
        public List<MSessionEntity> Search(string companyCode, string userId, int functionalFlag, DateTime expireDate)
        {
            // All four conditions are nested AND filters on non-key properties. ExpireDate must be
            // strictly later than expireDate, so passing the current time returns only sessions
            // that have not yet expired.
            TableQuery<MSessionEntity> query = new TableQuery<MSessionEntity>().Where(TableQuery.CombineFilters(
                            TableQuery.GenerateFilterCondition("CompanyCode", QueryComparisons.Equal, companyCode),
                            TableOperators.And,
                            TableQuery.CombineFilters(
                                TableQuery.GenerateFilterCondition("UserId", QueryComparisons.Equal, userId),
                                TableOperators.And,
                                TableQuery.CombineFilters(
                                    TableQuery.GenerateFilterConditionForInt("FunctionalFlag", QueryComparisons.Equal, functionalFlag),
                                    TableOperators.And,
                                    TableQuery.GenerateFilterConditionForDate("ExpireDate", QueryComparisons.GreaterThan, expireDate)))));

            return base.ExecuteQueryWithRetry<MSessionEntity>(query);
        }

        /// <summary>
        /// 削除処理
        /// </summary>
        public void Delete(string companyCode, string sessionId)
        {
            // Company code is the PartitionKey and the session id is the RowKey, so at most one
            // row is found, and an unknown id deletes nothing.
            TableQuery<MSessionEntity> query = new TableQuery<MSessionEntity>().Where(TableQuery.CombineFilters(
                            TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, companyCode),
                            TableOperators.And,
                            TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, sessionId)));

            List<MSessionEntity> sessionEntityList = ExecuteQueryWithRetry<MSessionEntity>(query);

            foreach (MSessionEntity entity in sessionEntityList)
            {
                // テーブル削除処理
                var operation = TableOperation.Delete(entity);
                // Each delete uses the entity returned by the query, which carries the ETag the
                // operation requires.
                ExecuteWithRetry(operation, TableProcessType.Delete);
            }
        }

        /// <summary>
        /// 削除処理
        /// </summary>
        public void Delete(string companyCode, string userId, int functionalFlag, DateTime expireDate)
        {
            // This is the same filter as Search except that ExpireDate must be strictly earlier
            // than expireDate. A session whose ExpireDate equals the given time is therefore
            // neither returned by Search nor removed here.
            TableQuery<MSessionEntity> query = new TableQuery<MSessionEntity>().Where(TableQuery.CombineFilters(
                            TableQuery.GenerateFilterCondition("CompanyCode", QueryComparisons.Equal, companyCode),
                            TableOperators.And,
                            TableQuery.CombineFilters(
                                TableQuery.GenerateFilterCondition("UserId", QueryComparisons.Equal, userId),
                                TableOperators.And,
                                TableQuery.CombineFilters(
                                    TableQuery.GenerateFilterConditionForInt("FunctionalFlag", QueryComparisons.Equal, functionalFlag),
                                    TableOperators.And,
                                    TableQuery.GenerateFilterConditionForDate("ExpireDate", QueryComparisons.LessThan, expireDate)))));

            List<MSessionEntity> sessionEntityList = ExecuteQueryWithRetry<MSessionEntity>(query);

            foreach (MSessionEntity entity in sessionEntityList)
            {
                // テーブル削除処理
                var operation = TableOperation.Delete(entity);
                // Rows are deleted one by one in query order, each with its own operation, so the
                // removal is not atomic across rows.
                ExecuteWithRetry(operation, TableProcessType.Delete);
            }
        }
    }
}
