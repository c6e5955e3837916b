/*
 * Accesses user rows keyed by company code (PartitionKey) and user id (RowKey). One Search checks
 * company, user id and Password together for login, and the others list a company's users or fetch
 * one user. The two update methods read the stored row, copy selected fields from the caller's
 * entity onto it and write it back with a merge.
 */
using CfsUserEntity;
using CloudFileServer.Data;
using Microsoft.WindowsAzure.Storage.Table;
using System.Collections.Generic;

namespace CloudFileServer.AzureStorage.TableStorage
{
    /// <summary>
    /// mUserテーブルクラス
    /// </summary>
    class MUserTable : Table
    {
        // テーブル名
        public override string TableName { get { return "mUser"; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="backupStorageAccountName">Backup用ストレージアカウント名</param>
        public MUserTable(string backupStorageAccountName) : base(backupStorageAccountName)
        {
        }

        /// <summary>
        /// 検索処理（ログイン）
        /// </summary>
        public List<MUserEntity> Search(string companyCode, string userId, string password)
        {
            // A wrong password simply yields an empty list, and the match is an exact string
            // comparison on the Password property as given by the caller.
            TableQuery<MUserEntity> query = new TableQuery<MUserEntity>().Where(TableQuery.CombineFilters(
                            TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, companyCode),
                            TableOperators.And,
                            TableQuery.CombineFilters(
                                TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, userId),
                                TableOperators.And,
                                TableQuery.GenerateFilterCondition("Password", QueryComparisons.Equal, password))));

            return base.ExecuteQueryWithRetry<MUserEntity>(query);
        }

        /// <summary>
        /// 検索処理
        /// </summary>
        public List<MUserEntity> Search(string partitionKey)
        {
            // Returns every user of the company held in that partition.
            TableQuery<MUserEntity> query = new TableQuery<MUserEntity>().Where(TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, partitionKey));

            return base.ExecuteQueryWithRetry<MUserEntity>(query);
        }

        /// <summary>
        /// 検索処理
        /// </summary>
        public List<MUserEntity> Search(string partitionKey, string rowKey)
        {
            // This exact lookup by both keys is the read step that Update and UpdateTwoFactor
            // build on, and it matches at most one row.
            TableQuery<MUserEntity> query = new TableQuery<MUserEntity>().Where(TableQuery.CombineFilters(
                            TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, partitionKey),
                            TableOperators.And,
                            TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, rowKey)));

            return base.ExecuteQueryWithRetry<MUserEntity>(query);
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        public void Update(MUserEntity entity)
        {
            // Reading the stored row first gives the merge an entity with the current ETag, and if
            // no row exists the update does nothing.
            List<MUserEntity> entities = Search(entity.PartitionKey, entity.RowKey);

            if (entities != null && entities.Count > 0)
            {
                // Sixteen profile fields are copied here. Any field not listed, such as the
                // two-factor fields, keeps its stored value.
                entities[0].CompanyCode = entity.CompanyCode;
                entities[0].UserId = entity.UserId;
                entities[0].Password = entity.Password;
                entities[0].UserName = entity.UserName;
                entities[0].AccountExpireDate = entity.AccountExpireDate;
                entities[0].PasswordExpireDate = entity.PasswordExpireDate;
                entities[0].Section = entity.Section;
                entities[0].StaffFlag = entity.StaffFlag;
                entities[0].Tel01 = entity.Tel01;
                entities[0].Tel02 = entity.Tel02;
                entities[0].Email = entity.Email;
                entities[0].Note01 = entity.Note01;
                entities[0].Note02 = entity.Note02;
                entities[0].Note03 = entity.Note03;
                entities[0].AccountLock = entity.AccountLock;
                entities[0].PasswordChangeDate = entity.PasswordChangeDate;

                // Merge writes these properties onto the existing row. Because it carries the ETag
                // read above, the service rejects the write if the row changed after it was read.
                var operation = TableOperation.Merge(entities[0]);
                ExecuteWithRetry(operation, TableProcessType.Update);
            }
        }

        /// <summary>
        /// 更新処理（二要素認証情報登録用）
        /// </summary>
        public void UpdateTwoFactor(MUserEntity entity)
        {
            List<MUserEntity> entities = Search(entity.PartitionKey, entity.RowKey);

            if (entities != null && entities.Count > 0)
            {
                // Only the two-factor flag and secret are copied, so this merge leaves the
                // password and profile fields as stored.
                entities[0].TwoFactorAuthFlag = entity.TwoFactorAuthFlag;
                entities[0].TwoFactorSecret = entity.TwoFactorSecret;

                var operation = TableOperation.Merge(entities[0]);
                ExecuteWithRetry(operation, TableProcessType.Update);
            }
        }
    }
}
