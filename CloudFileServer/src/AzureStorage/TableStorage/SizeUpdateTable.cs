/*
 * Writes size-update entities into the "sizeUpdate" table of the given backup storage account,
 * using the base class's single-operation retry loop for each insert.
 */
using CloudFileServer.Data;
using Microsoft.WindowsAzure.Storage.Table;

namespace CloudFileServer.AzureStorage.TableStorage
{
    internal class SizeUpdateTable : Table
    {
        #region 抽象プロパティの実装
        public override string TableName
        {
            get { return "sizeUpdate"; }
        }
        #endregion
        public SizeUpdateTable(string backupStorageAccountName) : base(backupStorageAccountName) { }

        public void Add(CfsUserEntity.SizeUpdateEntity entity)
        {
            TableOperation insertOperation = TableOperation.Insert(entity);
            ExecuteWithRetry(insertOperation, TableProcessType.Add);
        }
    }
}
