/*
 * Inserts operation log entities into the logOperation table without letting Add throw: each
 * insert failure is caught and written to the log4net logger along with the entity's company code.
 * The list overload inserts entities one at a time, so a failed entity does not stop the rest.
 */
using System;
using System.Collections.Generic;
using CloudFileServer.Data;
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;

namespace CloudFileServer.AzureStorage.TableStorage
{
    internal class LogOperationTable : Table
    {
        public override string TableName
        {
            get { return "logOperation"; }
        }

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(LogOperationTable));

        public LogOperationTable(string backupStorageAccountName) : base(backupStorageAccountName) { }

        /// <summary>
        /// 操作ログはメインのストレージアカウントに書き込む。
        /// </summary>
        public LogOperationTable() : this(null) { }

        public void Add(LogOperationEntity entity)
        {
            TableOperation operation = TableOperation.Insert(entity);
            try
            {
                ExecuteWithRetry(operation, TableProcessType.Add);
            }
            catch (Exception ex)
            {
                // Because the error is swallowed, callers cannot tell whether the entry was
                // stored; only this error log records the failure.
                log.Error(
                    string.Format("LogOperationTable:Add - CompanyCode: {0} Error: {1}", entity.CompanyCode, ex.ToString()));
            }
        }

        public void Add(List<LogOperationEntity> entities)
        {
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
