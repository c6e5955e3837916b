/*
 * Reads, removes and inserts drawer access-right rows in the "authDrawer" table through the retry
 * helpers that the base Table class supplies. The per-drawer methods all rebuild the same
 * partition key from company, cabinet, drawer and an optional sub-drawer. They then narrow the
 * rows either on the server or on the client by whether GroupCode is empty. The other lookups
 * filter on the CompanyCode, CabinetCode, UserId and GroupCode properties instead, so they reach
 * across every drawer partition of a cabinet. Every delete method first runs a query and then
 * sends one Delete operation per returned entity, so the number of calls grows with the number of
 * matching rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CloudFileServer.Data;
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;

namespace CloudFileServer.AzureStorage.TableStorage
{
    /// <summary>
    /// Drawer access rights, partitioned by company, cabinet, drawer and optional sub-drawer joined
    /// with underscores.
    /// </summary>
    internal class AuthDrawerTable : Table
    {
        public override string TableName
        {
            get { return "authDrawer"; }
        }

        /// <summary>
        /// The constructor only forwards the account name to the base class and sets no state of
        /// its own, so every method here depends only on its arguments and the base helpers.
        /// </summary>
        public AuthDrawerTable(string backupStorageAccountName) : base(backupStorageAccountName) { }

        /// <summary>
        /// Matches on properties rather than PartitionKey, so the result can hold rows from every
        /// drawer and sub-drawer partition of the cabinet, as long as all three values match.
        /// </summary>
        public List<AuthDrawerEntity> Search(string companyCode, string userId, string cabinetCode)
        {
            // The nesting builds "CompanyCode eq … and (UserId eq … and CabinetCode eq …)"; the
            // parentheses do not change the result, because every operator is And.
            var query = new TableQuery<AuthDrawerEntity>().Where(
                TableQuery.CombineFilters(
                    TableQuery.GenerateFilterCondition("CompanyCode", QueryComparisons.Equal, companyCode),
                    TableOperators.And,
                    TableQuery.CombineFilters(TableQuery.GenerateFilterCondition("UserId", QueryComparisons.Equal, userId),
                        TableOperators.And,
                        TableQuery.GenerateFilterCondition("CabinetCode", QueryComparisons.Equal, cabinetCode)
               )));

            return ExecuteQueryWithRetry(query);
        }

        /// <summary>
        /// Drops rows whose GroupType is "1", leaving rights that were not granted through a
        /// directory group.
        /// </summary>
        public List<AuthDrawerEntity> SearchExcludeAdGroup(string companyCode, string userId, string cabinetCode)
        {
            // Matches are copied into a fresh list in query order, so a search that finds nothing
            // gives back an empty list.
            List<AuthDrawerEntity> retList = new List<AuthDrawerEntity>();

            // The foreach below has no null check, so this relies on Search returning a list even
            // when no row matches.
            List<AuthDrawerEntity> entities = Search(companyCode, userId, cabinetCode);
            foreach (var entity in entities)
            {
                // Equals on the literal tolerates a null GroupType, and such rows are kept.
                if (!AuthDrawerEntity.GROUP_TYPE_AD.Equals(entity.GroupType, StringComparison.CurrentCultureIgnoreCase))
                {
                    retList.Add(entity);
                }
            }

            return retList;
        }

        /// <summary>
        /// Partition key example: company "C1", cabinet "K2", drawer "D3", sub-drawer "S4" gives
        /// "C1_K2_D3_S4"; a null sub-drawer gives "C1_K2_D3".
        /// </summary>
        public List<AuthDrawerEntity> Search(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode)
        {
            // The same four-part key is built the same way in each per-drawer method below, so a
            // change to the separator or the order here must be made in all of them, or their
            // queries will look in different partitions.
            StringBuilder partitionKeyBuilder = new StringBuilder();
            partitionKeyBuilder.Append(companyCode).Append("_");
            partitionKeyBuilder.Append(cabinetCode).Append("_");
            partitionKeyBuilder.Append(drawerCode);
            // Only null omits the suffix; an empty sub-drawer still appends a trailing underscore,
            // giving a different partition.
            if (subDrawerCode != null) partitionKeyBuilder.Append("_").Append(subDrawerCode);

            // The match on PartitionKey is exact, so with a null sub-drawer the key "C1_K2_D3"
            // does not return rows stored under "C1_K2_D3_S4".
            var query = new TableQuery<AuthDrawerEntity>().Where(
                TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, partitionKeyBuilder.ToString()));

            return ExecuteQueryWithRetry(query);
        }

        /// <summary>
        /// Deletes every row in the drawer partition one at a time, so a failure partway leaves
        /// earlier rows already removed.
        /// </summary>
        public void Delete(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode)
        {
            // Each delete sends the ETag that this query returned, so a row changed between the
            // query and its delete makes that single delete fail.
            List<AuthDrawerEntity> entities = Search(companyCode, cabinetCode, drawerCode, subDrawerCode);

            foreach (AuthDrawerEntity entity in entities)
            {
                TableOperation operation = TableOperation.Delete(entity);
                ExecuteWithRetry(operation, TableProcessType.Delete);
            }
        }

        /// <summary>
        /// Rights granted directly to users, that is rows with a null or empty GroupCode.
        /// </summary>
        public List<AuthDrawerEntity> SearchNoGroupCode(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode)
        {
            StringBuilder partitionKeyBuilder = new StringBuilder();
            partitionKeyBuilder.Append(companyCode).Append("_");
            partitionKeyBuilder.Append(cabinetCode).Append("_");
            partitionKeyBuilder.Append(drawerCode);
            if (subDrawerCode != null) 
            {
                partitionKeyBuilder.Append("_").Append(subDrawerCode);
            }

            var query = new TableQuery<AuthDrawerEntity>().Where(
                TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, partitionKeyBuilder.ToString()));

            // The whole partition is fetched and GroupCode is checked on the client, where
            // IsNullOrEmpty treats a null GroupCode and an empty one the same.
            List<AuthDrawerEntity> entities = ExecuteQueryWithRetry(query);

            // An empty result is returned as it is, without filtering.
            if (entities != null && entities.Count > 0)
            {
                // For rows whose GroupCode is null, "" and "G1", only the first two are kept.
                entities = (from entity in entities where string.IsNullOrEmpty(entity.GroupCode) select entity).ToList();
            }

            return entities;
        }

        /// <summary>
        /// Rights granted through a group: the complement of SearchNoGroupCode within the same
        /// partition.
        /// </summary>
        public List<AuthDrawerEntity> SearchExistGroupCode(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode)
        {
            StringBuilder partitionKeyBuilder = new StringBuilder();
            partitionKeyBuilder.Append(companyCode).Append("_");
            partitionKeyBuilder.Append(cabinetCode).Append("_");
            partitionKeyBuilder.Append(drawerCode);
            if (subDrawerCode != null)
            {
                partitionKeyBuilder.Append("_").Append(subDrawerCode);
            }

            var query = new TableQuery<AuthDrawerEntity>().Where(
                TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, partitionKeyBuilder.ToString()));

            // This is the same partition query as SearchNoGroupCode, so together the two methods
            // split one partition's rows with no overlap.
            List<AuthDrawerEntity> entities = ExecuteQueryWithRetry(query);

            if (entities != null && entities.Count > 0)
            {
                // For rows whose GroupCode is null, "" and "G1", only the "G1" row is kept,
                // whatever group it names.
                entities = (from entity in entities where !string.IsNullOrEmpty(entity.GroupCode) select entity).ToList();
            }

            return entities;
        }

        /// <summary>
        /// Scans by property rather than partition key, so it covers every drawer of the cabinet.
        /// </summary>
        public List<AuthDrawerEntity> SearchByGroupCode(string companyCode, string cabinetCode, string groupCode)
        {
            // The result is "CompanyCode eq … and (CabinetCode eq … and GroupCode eq …)", checked
            // against every partition in the table rather than a single drawer.
            var query = new TableQuery<AuthDrawerEntity>().Where(
                TableQuery.CombineFilters(
                    TableQuery.GenerateFilterCondition("CompanyCode", QueryComparisons.Equal, companyCode),
                    TableOperators.And,
                    TableQuery.CombineFilters(TableQuery.GenerateFilterCondition("CabinetCode", QueryComparisons.Equal, cabinetCode),
                        TableOperators.And,
                        TableQuery.GenerateFilterCondition("GroupCode", QueryComparisons.Equal, groupCode)
               )));

            List<AuthDrawerEntity> entities = ExecuteQueryWithRetry(query);

            if (entities != null && entities.Count > 0)
            {
                // The query already required GroupCode to equal groupCode, so this only drops rows
                // when groupCode itself is empty.
                entities = (from entity in entities where !string.IsNullOrEmpty(entity.GroupCode) select entity).ToList();
            }

            return entities;
        }

        /// <summary>
        /// Removes the user's direct, non-group rights in the cabinet; rows with GroupType "1"
        /// stay.
        /// </summary>
        public void Delete(string companyCode, string cabinetCode, string userId)
        {
            // SearchExcludeAdGroup takes its arguments in the order company, user, cabinet, so
            // userId and cabinetCode swap places here compared with this method's own parameters.
            List<AuthDrawerEntity> entities = SearchExcludeAdGroup(companyCode, userId, cabinetCode);

            if (entities != null && entities.Count > 0)
            {
                foreach (AuthDrawerEntity entity in entities)
                {
                    TableOperation operation = TableOperation.Delete(entity);
                    ExecuteWithRetry(operation, TableProcessType.Delete);
                }
            }
        }

        /// <summary>
        /// Filters on the partition and GroupCode on the server, so only that drawer's rows for the
        /// group are touched.
        /// </summary>
        public void DeleteByDrawerCodeAndGroupCode(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode, string groupCode)
        {
            // This builds the same drawer key as Search, so a null subDrawerCode limits the delete
            // to the drawer's own partition and leaves its sub-drawers alone.
            StringBuilder partitionKeyBuilder = new StringBuilder();
            partitionKeyBuilder.Append(companyCode).Append("_");
            partitionKeyBuilder.Append(cabinetCode).Append("_");
            partitionKeyBuilder.Append(drawerCode);
            if (subDrawerCode != null)
            {
                partitionKeyBuilder.Append("_").Append(subDrawerCode);
            }

            // Both conditions are applied on the server, so only that group's rows in this one
            // partition are returned, unlike DeleteByGroupCode, which spans the whole cabinet.
            var query = new TableQuery<AuthDrawerEntity>().Where(
                                    TableQuery.CombineFilters(
                                        TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, partitionKeyBuilder.ToString()),
                                        TableOperators.And,
                                        TableQuery.GenerateFilterCondition("GroupCode", QueryComparisons.Equal, groupCode)));

            List<AuthDrawerEntity> entities = ExecuteQueryWithRetry(query);
            // There is no null or empty check before this loop; it depends on the query helper
            // returning a list.
            foreach (AuthDrawerEntity entity in entities)
            {
                TableOperation operation = TableOperation.Delete(entity);
                ExecuteWithRetry(operation, TableProcessType.Delete);
            }
        }

        /// <summary>
        /// GroupCode is not checked, so this removes every row for the user in the drawer, both
        /// rights granted directly and rights granted through a group.
        /// </summary>
        public void DeleteByDrawerCodeAndUserId(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode, string userId)
        {
            StringBuilder partitionKeyBuilder = new StringBuilder();
            partitionKeyBuilder.Append(companyCode).Append("_");
            partitionKeyBuilder.Append(cabinetCode).Append("_");
            partitionKeyBuilder.Append(drawerCode);
            if (subDrawerCode != null)
            {
                partitionKeyBuilder.Append("_").Append(subDrawerCode);
            }

            // The filter is "PartitionKey eq … and UserId eq …", so rows for the same user in
            // other drawers or sub-drawers are untouched.
            var query = new TableQuery<AuthDrawerEntity>().Where(
                                    TableQuery.CombineFilters(
                                        TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, partitionKeyBuilder.ToString()),
                                        TableOperators.And,
                                        TableQuery.GenerateFilterCondition("UserId", QueryComparisons.Equal, userId)));

            List<AuthDrawerEntity> entities = ExecuteQueryWithRetry(query);
            foreach (AuthDrawerEntity entity in entities)
            {
                TableOperation operation = TableOperation.Delete(entity);
                ExecuteWithRetry(operation, TableProcessType.Delete);
            }
        }

        /// <summary>
        /// Deletes direct user rows only; group-granted rows in the same drawer remain.
        /// </summary>
        public void DeleteNoGroupCode(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode)
        {
            StringBuilder partitionKeyBuilder = new StringBuilder();
            partitionKeyBuilder.Append(companyCode).Append("_");
            partitionKeyBuilder.Append(cabinetCode).Append("_");
            partitionKeyBuilder.Append(drawerCode);
            if (subDrawerCode != null)
            {
                partitionKeyBuilder.Append("_").Append(subDrawerCode);
            }

            var query = new TableQuery<AuthDrawerEntity>().Where(
                TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, partitionKeyBuilder.ToString()));

            List<AuthDrawerEntity> entities = ExecuteQueryWithRetry(query);

            if (entities != null && entities.Count > 0)
            {
                // Rows with a null or empty GroupCode are the only ones left for the loop below;
                // when the query finds nothing, the loop simply does nothing.
                entities = (from entity in entities where string.IsNullOrEmpty(entity.GroupCode) select entity).ToList();
            }

            // Foreach over a null list would throw, so this relies on the query helper returning a
            // list.
            foreach (AuthDrawerEntity entity in entities)
            {
                TableOperation operation = TableOperation.Delete(entity);
                ExecuteWithRetry(operation, TableProcessType.Delete);
            }
        }

        /// <summary>
        /// Deletes every group-granted row in the drawer partition whatever its group; together
        /// with DeleteNoGroupCode it clears the same rows as the four-argument Delete.
        /// </summary>
        public void DeleteExistGroupCode(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode)
        {
            StringBuilder partitionKeyBuilder = new StringBuilder();
            partitionKeyBuilder.Append(companyCode).Append("_");
            partitionKeyBuilder.Append(cabinetCode).Append("_");
            partitionKeyBuilder.Append(drawerCode);
            if (subDrawerCode != null)
            {
                partitionKeyBuilder.Append("_").Append(subDrawerCode);
            }

            var query = new TableQuery<AuthDrawerEntity>().Where(
                TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, partitionKeyBuilder.ToString()));

            List<AuthDrawerEntity> entities = ExecuteQueryWithRetry(query);

            if (entities != null && entities.Count > 0)
            {
                // For rows whose GroupCode is null, "" and "G1", only the "G1" row is deleted.
                entities = (from entity in entities where !string.IsNullOrEmpty(entity.GroupCode) select entity).ToList();
            }

            foreach (AuthDrawerEntity entity in entities)
            {
                TableOperation operation = TableOperation.Delete(entity);
                ExecuteWithRetry(operation, TableProcessType.Delete);
            }
        }

        /// <summary>
        /// Deletes each row separately; with no batch, an error partway leaves a partial delete.
        /// </summary>
        public void DeleteByGroupCode(string companyCode, string cabinetCode, string groupCode)
        {
            // This reuses SearchByGroupCode, so it deletes the group's rows in every drawer of the
            // cabinet, and only when groupCode is not empty.
            List<AuthDrawerEntity> entities = SearchByGroupCode(companyCode, cabinetCode, groupCode);

            if (entities != null && entities.Count > 0)
            {
                foreach (AuthDrawerEntity entity in entities)
                {
                    TableOperation operation = TableOperation.Delete(entity);
                    ExecuteWithRetry(operation, TableProcessType.Delete);
                }
            }
        }

        public void DeleteByGroupCodeAndUserId(string companyCode, string cabinetCode, string groupCode, string userId)
        {
            // The result is "CompanyCode and (CabinetCode and (GroupCode and UserId))", all
            // checked for equality, so it removes one user's rights from one group across every
            // drawer of the cabinet.
            var query = new TableQuery<AuthDrawerEntity>().Where(
                TableQuery.CombineFilters(
                    TableQuery.GenerateFilterCondition("CompanyCode", QueryComparisons.Equal, companyCode),
                    TableOperators.And,
                    TableQuery.CombineFilters(TableQuery.GenerateFilterCondition("CabinetCode", QueryComparisons.Equal, cabinetCode),
                        TableOperators.And,
                        TableQuery.CombineFilters(TableQuery.GenerateFilterCondition("GroupCode", QueryComparisons.Equal, groupCode),
                        TableOperators.And,
                        TableQuery.GenerateFilterCondition("UserId", QueryComparisons.Equal, userId)))
               ));

            List<AuthDrawerEntity> entities = ExecuteQueryWithRetry(query);

            if (entities != null && entities.Count > 0)
            {
                foreach (AuthDrawerEntity entity in entities)
                {
                    TableOperation operation = TableOperation.Delete(entity);
                    ExecuteWithRetry(operation, TableProcessType.Delete);
                }
            }
        }

        /// <summary>
        /// Inserts one by one; Insert fails on an existing key, and rows added before that failure
        /// remain.
        /// </summary>
        public void Add(List<AuthDrawerEntity> entities)
        {
            // A null list throws at this foreach, and an empty list adds nothing.
            foreach (var entity in entities)
            {
                this.Add(entity);
            }
        }

        public void Add(AuthDrawerEntity entity)
        {
            // Insert is used rather than InsertOrReplace or InsertOrMerge, so an existing row with
            // the same PartitionKey and RowKey is never overwritten here.
            TableOperation operation = TableOperation.Insert(entity);
            ExecuteWithRetry(operation, TableProcessType.Add);
        }
    }
}
