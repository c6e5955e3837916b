/*
 * Looks up authCabinet rows through five Search overloads. Each overload builds an OData filter
 * string from nested CombineFilters And pairs and passes it to the base class
 * ExecuteQueryWithRetry, which returns the matches as a list. Two overloads match the user on
 * RowKey and keep only rows whose ExpireDate is after the current local time. Two others match a
 * UserId property instead and compare against a date the caller supplies, and the single-argument
 * overload has no expiry check. None of the filters names a PartitionKey, so every query spans all
 * partitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CloudFileServer.Data;
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;

namespace CloudFileServer.AzureStorage.TableStorage
{
    internal class AuthCabinetTable : Table
    {
        public override string TableName
        {
            get { return "authCabinet"; }
        }

        public AuthCabinetTable(string backupStorageAccountName) : base(backupStorageAccountName) { }

        /// <summary>
        /// Returns the user's unexpired entries for one company. The comparison is strict and uses
        /// DateTime.Now, so a row whose ExpireDate equals the moment of the call is excluded.
        /// </summary>
        public List<AuthCabinetEntity> Search(string companyCode, string userId)
        {
            var query = new TableQuery<AuthCabinetEntity>().Where(
                        TableQuery.CombineFilters(
                            TableQuery.GenerateFilterCondition("CompanyCode", QueryComparisons.Equal, companyCode),
                            TableOperators.And,
                            TableQuery.CombineFilters(
                            TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, userId),
                            TableOperators.And,
                            TableQuery.GenerateFilterConditionForDate("ExpireDate", QueryComparisons.GreaterThan, DateTime.Now))));

            return ExecuteQueryWithRetry(query);
        }

        /// <summary>
        /// Works like the two-key search but is narrowed to one cabinet. The argument order here is
        /// companyCode, userId, cabinetCode, while the four-argument overload takes cabinetCode
        /// before userId.
        /// </summary>
        public List<AuthCabinetEntity> Search(string companyCode, string userId, string cabinetCode)
        {
            var query = new TableQuery<AuthCabinetEntity>().Where(
                        TableQuery.CombineFilters(
                            TableQuery.GenerateFilterCondition("CompanyCode", QueryComparisons.Equal, companyCode),
                            TableOperators.And,
                            TableQuery.CombineFilters(TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, userId),
                                TableOperators.And,
                            TableQuery.CombineFilters(
                                TableQuery.GenerateFilterCondition("CabinetCode", QueryComparisons.Equal, cabinetCode),
                                TableOperators.And,
                                TableQuery.GenerateFilterConditionForDate("ExpireDate", QueryComparisons.GreaterThan, DateTime.Now)))));

            return ExecuteQueryWithRetry(query);
        }

        public List<AuthCabinetEntity> Search(string userId)
        {
            // Has no company or expiry condition, so expired rows, and rows from every company
            // with this RowKey, are returned.
            var query = new TableQuery<AuthCabinetEntity>().Where(TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, userId));

            return ExecuteQueryWithRetry(query);
        }

        /// <summary>
        /// Matches the UserId property rather than RowKey and keeps rows expiring strictly after
        /// the given date; passing the end of today, for example, drops rows that expire today.
        /// </summary>
        public List<AuthCabinetEntity> Search(string companyCode, string userId, DateTime expireDate)
        {
            var query = new TableQuery<AuthCabinetEntity>().Where(
                TableQuery.CombineFilters(
                    TableQuery.GenerateFilterCondition("CompanyCode", QueryComparisons.Equal, companyCode),
                    TableOperators.And,
                    TableQuery.CombineFilters(TableQuery.GenerateFilterCondition("UserId", QueryComparisons.Equal, userId),
                    TableOperators.And,
                    TableQuery.GenerateFilterConditionForDate("ExpireDate", QueryComparisons.GreaterThan, expireDate))));

            return ExecuteQueryWithRetry(query);
        }

        public List<AuthCabinetEntity> Search(string companyCode, string cabinetCode, string userId, DateTime expireDate)
        {
            var query = new TableQuery<AuthCabinetEntity>().Where(
                TableQuery.CombineFilters(
                    TableQuery.GenerateFilterCondition("CompanyCode", QueryComparisons.Equal, companyCode),
                    TableOperators.And,
                    TableQuery.CombineFilters(TableQuery.GenerateFilterCondition("CabinetCode", QueryComparisons.Equal, cabinetCode),
                    TableOperators.And,
                    TableQuery.CombineFilters(TableQuery.GenerateFilterCondition("UserId", QueryComparisons.Equal, userId),
                    TableOperators.And,
                    TableQuery.GenerateFilterConditionForDate("ExpireDate", QueryComparisons.GreaterThan, expireDate)))));

            return ExecuteQueryWithRetry(query);
        }
    }
}
