/*
 * Reads every mMacAddress row whose CompanyCode property equals the given company code and returns
 * the list produced by the inherited ExecuteQueryWithRetry helper.
 */
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;
using System.Collections.Generic;

namespace CloudFileServer.AzureStorage.TableStorage
{
    /// <summary>
    /// mMacAddressテーブルクラス
    /// </summary>
    class MMacAddressTable : Table
    {
        // テーブル名
        public override string TableName { get { return "mMacAddress"; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="backupStorageAccountName">Backup用ストレージアカウント名</param>
        public MMacAddressTable(string backupStorageAccountName) : base(backupStorageAccountName)
        {
        }

        /// <summary>
        /// 検索処理（キー）
        /// </summary>
        public List<MMacAddressEntity> Search(string companyCode)
        {
            // CompanyCode is an ordinary property here, not PartitionKey, so the filter is not
            // limited to one partition and every matching row in the table comes back, possibly
            // none.
            TableQuery<MMacAddressEntity> query = new TableQuery<MMacAddressEntity>().Where(TableQuery.GenerateFilterCondition("CompanyCode", QueryComparisons.Equal, companyCode));
            return base.ExecuteQueryWithRetry<MMacAddressEntity>(query);
        }
    }
}
