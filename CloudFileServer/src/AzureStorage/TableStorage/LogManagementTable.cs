/*
 * Inserts one management log entity into the logManagement table through the base class retry
 * wrapper; nothing here catches an exception it raises, so it reaches the caller.
 */
using CloudFileServer.Data;
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;

namespace CloudFileServer.AzureStorage.TableStorage
{
    internal class LogManagementTable : Table
    {
        public override string TableName
        {
            get { return "logManagement"; }
        }

        public LogManagementTable(string backupStorageAccountName) : base(backupStorageAccountName) { }

        public void Add(LogManagementEntity entity)
        {
            TableOperation operation = TableOperation.Insert(entity);
            ExecuteWithRetry(operation, TableProcessType.Add);
        }
    }
}
