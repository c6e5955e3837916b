using System.Collections.Generic;
using System.Linq;
using CloudFileServer.AzureStorage.TableStorage;
using CfsUserEntity;
using CloudFileServer.AzureStorage.BlobStorage;

namespace CloudFileServer.Main.Service.TableLock
{
    /// <summary>
    /// Builds and applies table lock rows in the storage account chosen for the selected backup
    /// generation.
    /// </summary>
    class TableLocker
    {
        /// <summary>
        /// Lock the specified tables.
        /// </summary>
        /// <param name="lockInfo"></param>
        /// <returns></returns>
        public bool LockTable(List<MTableLockEntity> lockInfo)
        {
            // Locking writes the lock rows with Update, and unlocking deletes the same rows, so
            // the entities passed to both must carry the same keys.
            MTableLockTable table = new MTableLockTable(Global.SelectedBackupGenerationStorageAccountName);
            return table.Update(lockInfo);
        }

        /// <summary>
        /// unLock following the specification to address and table name.
        /// </summary>
        /// <param name="lockInfo"></param>
        /// <returns></returns>
        public bool UnLockTable(List<MTableLockEntity> lockInfo)
        {
            MTableLockTable table = new MTableLockTable(Global.SelectedBackupGenerationStorageAccountName);
            return table.Delete(lockInfo);
        }

        /// <summary>
        /// Create lock information
        /// </summary>
        /// <param name="companyCode"></param>
        /// <param name="lockTableName"></param>
        /// <returns></returns>
        public List<MTableLockEntity> CreateLockInfo(string companyCode, string lockTableName)
        {
            // One lock row per table: the partition is the company code and the row key is the
            // table name, so locks on the same table for the same company share one row.
            List<MTableLockEntity> lockInfoList = new List<MTableLockEntity>();
            MTableLockEntity lockInfo = new MTableLockEntity();
            lockInfo.PartitionKey	= companyCode;
            lockInfo.RowKey			= lockTableName;
            lockInfo.TableName		= lockTableName;
            // The lock lifetime comes from the UpdateManageTimeSpan setting rather than from the
            // caller.
            lockInfo.MilliSecondTimeSpan = Properties.Settings.Default.UpdateManageTimeSpan;
            lockInfoList.Add(lockInfo);
            return lockInfoList;
        }

        /// <summary>
        /// Create lock information from array of tablename
        /// </summary>
        /// <param name="companyCode"></param>
        /// <param name="lockTableNames"></param>
        /// <returns></returns>
        public List<MTableLockEntity> CreateLockInfo(string companyCode, string[] lockTableNames)
        {
            // An empty name array gives an empty list; duplicate names give duplicate entities
            // with the same keys.
            List<MTableLockEntity> lockInfoList = new List<MTableLockEntity>();
            foreach (string lockTableName in lockTableNames)
            {
                lockInfoList.AddRange(CreateLockInfo(companyCode, lockTableName));
            }
            return lockInfoList;
        }

    }
}
