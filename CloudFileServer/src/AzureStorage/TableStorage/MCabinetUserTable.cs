/*
 * Reads and maintains the mCabinetUser rows that grant users access to cabinets. Rows can be
 * listed by the CompanyCode and UserId properties, by the composite "company_cabinet" partition
 * key plus the BackupAccess flag, or by the CompanyCode and CabinetCode properties. Add inserts a
 * list one row at a time. Delete removes every row that SearchByComapnyCodeAndCabinetCode returns.
 */
using CloudFileServer.Data;
using CloudFileServer.Properties;
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;
using System.Collections.Generic;

namespace CloudFileServer.AzureStorage.TableStorage
{
    /// <summary>
    /// キャビネット-ユーザテーブルの操作を行うクラス
    /// </summary>
    internal class MCabinetUserTable : Table
    {
        /// <summary>
        /// テーブル名の取得
        /// </summary>
        public override string TableName
        {
            get { return "mCabinetUser"; }
        }

        /// <summary>
        /// InitializeTableからコールされるコンストラクタ
        /// </summary>
        /// <param name="backupStorageAccountName">BackupStorageName名</param>
        public MCabinetUserTable(string backupStorageAccountName)
            : base(backupStorageAccountName)
        {
        }
        /// <summary>
        /// ユーザを指定して、エンティティを取得
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="userId">ユーザコード</param>
        /// <returns>検索結果のエンティティ</returns>
        public List<MCabinetUserEntity> Search(string companyCode, string userId)
        {
            // Both conditions are ordinary properties, so this lists a user's rows across every
            // cabinet partition of the company by scanning the table.
            var query = new TableQuery<MCabinetUserEntity>().Where(
                TableQuery.CombineFilters(
                  TableQuery.GenerateFilterCondition(
                  "CompanyCode", QueryComparisons.Equal, companyCode)
                , TableOperators.And,
                  TableQuery.GenerateFilterCondition(
                  "UserId", QueryComparisons.Equal, userId))
                );

            return ExecuteQueryWithRetry(query);
        }
        /// <summary>
        /// Entityの取得
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <param name="backupAccess">StatusMasterのバックアップアクセス要否フラグ</param>
        /// <returns>検索結果のエンティティ</returns>
        public List<MCabinetUserEntity> Search(string companyCode, string cabinetCode, bool backupAccess)
        {
            // Company "C01" with cabinet "CAB9" gives partition "C01_CAB9". Rows stored under any
            // other key format are not found by this overload.
            var partitionKey = companyCode + "_" + cabinetCode;
            // BackupAccess is compared as a Boolean, so setting backupAccess to true returns only
            // the partition's rows whose flag is true.
            var query = new TableQuery<MCabinetUserEntity>().Where(
                TableQuery.CombineFilters(
                TableQuery.GenerateFilterCondition(
                  "PartitionKey", QueryComparisons.Equal, partitionKey)
                  , TableOperators.And
                , TableQuery.GenerateFilterConditionForBool("BackupAccess", QueryComparisons.Equal, backupAccess))
                );

            return ExecuteQueryWithRetry(query);
        }
        /// <summary>
        /// 会社、キャビネットを指定してエンティティの取得
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <returns>検索結果のエンティティ</returns>
        public List<MCabinetUserEntity> SearchByComapnyCodeAndCabinetCode(string companyCode, string cabinetCode)
        {
            // Matching on properties instead of the composite key makes this lookup independent of
            // how the partition key was built, at the cost of a table scan.
            var query = new TableQuery<MCabinetUserEntity>().Where(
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
        /// <param name="entities">エンティティ</param>
        public void Add(List<MCabinetUserEntity> entities)
        {
            // The rows are not sent as a batch. An Insert that collides with an existing
            // PartitionKey and RowKey is rejected, and rows inserted earlier in the loop remain.
            foreach (var entity in entities)
            {
                var insOp = TableOperation.Insert(entity);
                ExecuteWithRetry(insOp, TableProcessType.Add);
            }
        }

        /// <summary>
        /// 会社、キャビネットを指定し削除する
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        public void Delete(string companyCode, string cabinetCode)
        {
            // The rows are fetched first so each delete has the stored keys and ETag it needs. An
            // empty result means nothing is deleted.
            var entities = SearchByComapnyCodeAndCabinetCode(companyCode, cabinetCode);

            foreach (var entity in entities)
            {
                var delOp = TableOperation.Delete(entity);
                ExecuteWithRetry(delOp, TableProcessType.Delete);
            }
        }
    }
}
