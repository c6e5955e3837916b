/*
 * Reads and rewrites the mCabinetAdGroup rows that link a cabinet to AD-linked groups. Lookups go
 * by the composite partition key plus the BackupAccess flag, by the CompanyCode and CabinetCode
 * properties, or by GroupCode alone. Writes insert a list of rows one at a time, or delete every
 * row found for a company and cabinet. Delete depends on SearchByComapnyCodeAndCabinetCode to
 * fetch the stored entities first, because a table delete operation needs an entity and not bare
 * codes.
 */
using CloudFileServer.Data;
using CloudFileServer.Properties;
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;
using System.Collections.Generic;

namespace CloudFileServer.AzureStorage.TableStorage
{
    /// <summary>
    /// キャビネット-AD連携グループテーブルの操作を行うクラス
    /// </summary>
    internal class MCabinetAdGroupTable : Table
    {
        /// <summary>
        /// テーブル名の取得
        /// </summary>
        public override string TableName
        {
            get { return "mCabinetAdGroup"; }
        }

        /// <summary>
        /// InitializeTableからコールされるコンストラクタ
        /// </summary>
        /// <param name="backupStorageAccountName">BackupStorageName名</param>
        public MCabinetAdGroupTable(string backupStorageAccountName)
            : base(backupStorageAccountName)
        {
        }

        /// <summary>
        /// Entityの取得
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <param name="backupAccess">StatusMasterのバックアップアクセス要否フラグ</param>
        /// <returns>検索結果のエンティティ</returns>
        public List<MCabinetAdGroupEntity> Search(string companyCode, string cabinetCode, bool backupAccess)
        {
            // The two codes are joined with an underscore: company "C01" and cabinet "CAB9" give
            // "C01_CAB9". A row is found here only if it was stored under a key in this same
            // format.
            var partitionKey = companyCode + "_" + cabinetCode;
            // BackupAccess is compared as a Boolean, so only rows in the partition whose flag
            // equals the backupAccess argument are returned.
            var query = new TableQuery<MCabinetAdGroupEntity>().Where(
                TableQuery.CombineFilters(
                TableQuery.GenerateFilterCondition(
                  "PartitionKey", QueryComparisons.Equal, partitionKey)
                  , TableOperators.And
                , TableQuery.GenerateFilterConditionForBool("BackupAccess", QueryComparisons.Equal, backupAccess))
                );

            return ExecuteQueryWithRetry(query);
        }
        /// <summary>
        /// キャビネット-AD連携グループを指定して取得
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <returns>検索結果のエンティティ</returns>
        public List<MCabinetAdGroupEntity> SearchByComapnyCodeAndCabinetCode(string companyCode, string cabinetCode)
        {
            // This matches the CompanyCode and CabinetCode properties rather than the composite
            // partition key. The filter is therefore not confined to one partition, and it finds
            // rows whatever their key format.
            var query = new TableQuery<MCabinetAdGroupEntity>().Where(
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
        /// AD連携グループコードを指定して取得
        /// </summary>        
        /// <param name="groupCode">AD連携グループコード</param>
        /// <returns>検索結果のエンティティ</returns>
        public List<MCabinetAdGroupEntity> SearchByGroupCode(string groupCode)
        {
            // GroupCode is the only condition, so matching rows from every company and cabinet
            // partition are returned.
            var query = new TableQuery<MCabinetAdGroupEntity>().Where(
                TableQuery.GenerateFilterCondition("GroupCode", QueryComparisons.Equal, groupCode)
                );

            return ExecuteQueryWithRetry(query);
        }
        /// <summary>
        /// 複数エンティティを追加
        /// </summary>
        /// <param name="entities">エンティティ</param>
        public void Add(List<MCabinetAdGroupEntity> entities)
        {
            // Each row is inserted as a separate operation, not as a batch, so rows inserted
            // before an exception from ExecuteWithRetry stay stored. The service rejects an Insert
            // when a row with the same PartitionKey and RowKey already exists.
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
            // Querying first supplies each entity with the keys and ETag that
            // TableOperation.Delete needs. An empty result deletes nothing.
            var entities = SearchByComapnyCodeAndCabinetCode(companyCode, cabinetCode);

            foreach (var entity in entities)
            {
                var delOp = TableOperation.Delete(entity);
                ExecuteWithRetry(delOp, TableProcessType.Delete);
            }
        }
    }
}
