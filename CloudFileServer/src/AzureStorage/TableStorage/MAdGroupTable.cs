/*
 * Reads mAdGroup entities by key, returning either every row of one partition or the row that
 * matches both keys.
 */
using System.Collections.Generic;
using System.Linq;
using CloudFileServer.Data;
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;

namespace CloudFileServer.AzureStorage.TableStorage
{
    internal class MAdGroupTable : Table
    {
        public override string TableName
        {
            get { return "mAdGroup"; }
        }

        public MAdGroupTable(string backupStorageAccountName) : base(backupStorageAccountName) { }

        /// <summary>
        /// Filtering on PartitionKey alone keeps the query inside a single partition and returns
        /// all of its rows.
        /// </summary>
        public List<MAdGroupEntity> Search(string partitionKey)
        {
            var query = new TableQuery<MAdGroupEntity>().Where(TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, partitionKey));

            return ExecuteQueryWithRetry(query);
        }

        /// <summary>
        /// PartitionKey and RowKey together identify at most one entity in a table, so the returned
        /// list holds zero or one item.
        /// </summary>
        public List<MAdGroupEntity> Search(string partitionKey, string rowKey)
        {
            var query = new TableQuery<MAdGroupEntity>().Where(
                TableQuery.CombineFilters(
                    TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, partitionKey),
                    TableOperators.And,
                    TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, rowKey)));

            return ExecuteQueryWithRetry(query);
        }
    }
}
