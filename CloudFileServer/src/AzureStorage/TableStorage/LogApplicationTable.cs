/*
 * Writes application log entities to the logApplication table, creating the table on construction
 * if it is absent. Entities go either as a single insert or as batches capped by a configured
 * size.
 */
using System.Collections.Generic;
using CloudFileServer.Data;
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;
using CloudFileServer.Properties;

namespace CloudFileServer.AzureStorage.TableStorage
{
    internal class LogApplicationTable : Table
    {
        public override string TableName
        {
            get { return "logApplication"; }
        }

        public LogApplicationTable(string backupStorageAccountName)
            : base(backupStorageAccountName)
        {
            table.CreateIfNotExists();
        }

        public void Add(LogApplicationEntity entity)
        {
            TableOperation operation = TableOperation.Insert(entity);
            ExecuteWithRetry(operation, TableProcessType.Add);
        }

        public void Add(List<LogApplicationEntity> entities)
        {
            // Entities are grouped into batches of at most CloudTableExecuteBatchMax inserts; with
            // a maximum of 100 and 250 entities, batches of 100, 100 and 50 are sent.
            TableBatchOperation operation = new TableBatchOperation();
            foreach (var entity in entities)
            {
                operation.Insert(entity);
                if (operation.Count >= Settings.Default.CloudTableExecuteBatchMax)
                {
                    ExecuteBatchWithRetry(operation, TableProcessType.Add);
                    operation = new TableBatchOperation();
                }
            }
            // Sends the remainder; the check skips an empty batch when the list is empty or its
            // count divides evenly by the maximum.
            if (operation.Count > 0)
            {
                ExecuteBatchWithRetry(operation, TableProcessType.Add);
            }
        }
    }
}
