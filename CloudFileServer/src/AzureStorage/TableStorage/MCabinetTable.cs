/*
 * Reads the mCabinet table, where a cabinet row is keyed by company code as PartitionKey and
 * cabinet code as RowKey. One overload fetches a single cabinet by both codes; the other lists
 * every cabinet of a company. Both pass their filter to the inherited ExecuteQueryWithRetry and
 * return its result unchanged.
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
    /// キャビネットテーブルの操作を行うクラス
    /// </summary>
    internal class MCabinetTable : Table
    {
        /// <summary>
        /// テーブル名の取得
        /// </summary>
        public override string TableName
        {
            get { return "mCabinet"; }
        }

        /// <summary>
        /// InitializeTableからコールされるコンストラクタ
        /// </summary>
        /// <param name="backupStorageAccountName">BackupStorageName名</param>
        public MCabinetTable(string backupStorageAccountName)
            : base(backupStorageAccountName)
        {
        }
        /// <summary>
        /// Entityの取得
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <returns>検索結果のエンティティ</returns>
        public List<MCabinetEntity> Search(string companyCode, string cabinetCode)
        {
            // Since PartitionKey plus RowKey is unique, this returns at most one cabinet, for
            // example company "C01" with cabinet "CAB9".
            var query = new TableQuery<MCabinetEntity>().Where(
                TableQuery.CombineFilters(
                TableQuery.GenerateFilterCondition(
                  "PartitionKey", QueryComparisons.Equal, companyCode)
                  , TableOperators.And,
                TableQuery.GenerateFilterCondition(
                  "RowKey", QueryComparisons.Equal, cabinetCode))
                );

            return ExecuteQueryWithRetry(query);
        }

        /// <summary>
        /// Entityの取得
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <returns>検索結果のエンティティ</returns>
        public List<MCabinetEntity> Search(string companyCode)
        {
            // Filtering on PartitionKey alone returns all cabinets stored under that company code,
            // or an empty list if it has none.
            var query = new TableQuery<MCabinetEntity>().Where(
               TableQuery.GenerateFilterCondition(
                  "PartitionKey", QueryComparisons.Equal, companyCode)
                );

            return ExecuteQueryWithRetry(query);
        }
    }
}
