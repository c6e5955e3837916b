/*
 * Inserts backup-operation log entities into the logBackupOperation table, using one table
 * operation per entity even when given a list.
 */
using System.Collections.Generic;
using CloudFileServer.Data;
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;

namespace CloudFileServer.AzureStorage.TableStorage
{
    internal class LogBackupOperationTable : Table
    {
        public override string TableName
        {
            get { return "logBackupOperation"; }
        }

        public LogBackupOperationTable(string backupStorageAccountName) : base(backupStorageAccountName) { }

        public void Add(LogBackupOperationEntity entity)
        {
            TableOperation operation = TableOperation.Insert(entity);
            ExecuteWithRetry(operation, TableProcessType.Add);
        }

        public void Add(List<LogBackupOperationEntity> entities)
        {
            // A null list is ignored. An exception from one insert ends the loop, so earlier
            // entities stay written and later ones are not sent.
            if (entities != null)
            {
                foreach (var entity in entities)
                {
                    this.Add(entity);
                }
            }
        }
    }
}
