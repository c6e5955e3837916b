/*
 * Implements a lease-style lock using rows keyed by company (PartitionKey) and table name
 * (RowKey). Update walks the requested entries in order, and for each one TableLock polls
 * IsLocked. IsLocked reads the row, treats it as held while LockTime plus MilliSecondTimeSpan is
 * not past, and deletes it once it has expired. When the row is free, Update inserts a new one
 * stamped with the current time, and Delete removes the rows again. A failed acquire, including
 * losing an insert race, returns false instead of throwing.
 */
using CfsUserEntity;
using CloudFileServer.Data;
using CloudFileServer.Lib.Logger;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using System;
using System.Collections.Generic;
using System.Threading;

namespace CloudFileServer.AzureStorage.TableStorage
{
    /// <summary>
    /// mTableLockテーブルクラス
    /// </summary>
    class MTableLockTable : Table
    {
        // テーブル名
        public override string TableName { get { return "mTableLock"; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="backupStorageAccountName">Backup用ストレージアカウント名</param>
        public MTableLockTable(string backupStorageAccountName) : base(backupStorageAccountName)
        {
        }

        /// <summary>
        /// 検索処理
        /// </summary>
        public List<MTableLockEntity> Search(string companyCode, string tableName)
        {
            // Point lookup by company code and table name, so at most one row can match.
            TableQuery<MTableLockEntity> query = new TableQuery<MTableLockEntity>().Where(TableQuery.CombineFilters(
                            TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, companyCode),
                            TableOperators.And,
                            TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, tableName)));

            return base.ExecuteQueryWithRetry<MTableLockEntity>(query);
        }

        /// <summary>
        /// UPDATE処理
        /// </summary>
        public bool Update(List<MTableLockEntity> lockInfo)
        {
            try
            {
                for (int i = 0; i < lockInfo.Count; i++)
                {
                    // Entries are locked in list order, and when one cannot be acquired the method
                    // returns false at once. Rows already inserted for earlier entries stay in the
                    // table.
                    if (TableLock(lockInfo[i]))
                    {
                        // テーブル追加処理
                        lockInfo[i].LockTime = DateTime.Now;
                        // This is an insert, not an upsert. If another process inserted the same
                        // keys after IsLocked saw the row free, the service rejects this insert
                        // with HTTP 409 Conflict, which is handled below.
                        var operation = TableOperation.Insert(lockInfo[i]);
                        ExecuteWithRetry(operation, TableProcessType.AddToTableLock);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (StorageException stex)
            {
                // A 409 means the lock row already exists, so it is reported as not acquired. Any
                // other storage error is rethrown unchanged by the bare throw.
                if (stex.RequestInformation.HttpStatusCode == (int)System.Net.HttpStatusCode.Conflict)
                {
                    return false;
                }
                throw;
            }
            return true;
        }

        /// <summary>
        /// 削除処理
        /// </summary>
        public bool Delete(List<MTableLockEntity> lockInfo)
        {
            try
            {
                List<MTableLockEntity> mTableLockList = new List<MTableLockEntity>();

                for (int i = 0; i < lockInfo.Count; i++)
                {
                    // The stored row is re-read so the delete carries its current ETag, and
                    // entries whose row is already gone are skipped.
                    mTableLockList = this.Search(lockInfo[i].PartitionKey, lockInfo[i].RowKey);
                    if (mTableLockList.Count != 0)
                    {
                        // テーブル削除処理
                        var operation = TableOperation.Delete(mTableLockList[0]);

                        // 실행
                        this.ExecuteWithRetry(operation, TableProcessType.Delete);

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, storage or otherwise, is logged and turned into false, and rows
                // deleted before the failure stay deleted.
                Logger.SendErrorLog(ex, "****mTableLockテーブルのレコード削除処理でエラー****");
                return false;
            }

            return true;
        }

        /// <summary>
        /// テーブルにロックを与えます
        /// </summary>
        /// <param name="lockInfoRow">ロック対象になるデータ</param>
        /// <returns>ロック結果</returns>
        private bool TableLock(MTableLockEntity lockInfoRow)
        {
            // The lock is checked at most four times. After each busy check retryCount goes to 1,
            // 2 and 3, each followed by a one-second sleep; on the fourth busy check it reaches 4,
            // exceeds 3 and returns false, so a caller waits about three seconds before giving up.
            int retryCount = 0;
            bool isNowLocked = true;
            while (isNowLocked)
            {
                isNowLocked = IsLocked(lockInfoRow);

                // ロックされていなければ、ロック追加、Truereturn）
                if (!isNowLocked)
                {
                    return true;
                }
                retryCount += 1;

                // r意回数３だったらReturn Falseを返却
                if (retryCount > 3)
                {
                    return false;
                }

                // リトライ待機時間設定
                Thread.Sleep(1000);
            }

            // 現在ロックの場合はReturn Falseを返却
            return false;
        }

        /// <summary>
        /// データがすでにロックされているか確認します
        /// ロックの有効期限が過ぎてるだったら、ロック解除
        /// </summary>
        /// <param name="lockInfoRow">ロックされたデータを確認する情報</param>
        /// <returns>ロック中か</returns>
        private bool IsLocked(MTableLockEntity lockInfoRow)
        {
            // 検索データまたは検索データのロック伝値
            List<MTableLockEntity> entities = this.Search(lockInfoRow.PartitionKey, lockInfoRow.RowKey);
            List<MTableLockEntity> entitiesIsLocked = new List<MTableLockEntity>();

            int found = entities.Count;

            // テーブルエンティティ個数だけ繰り返す
            if (found > 0)
            {
                // A lock is live while LockTime plus MilliSecondTimeSpan is at or after UtcNow;
                // for example, LockTime 10:00:00 with a span of 30000 stays locked through
                // 10:00:30. Only the first returned row is examined.
                if ((entities[0].LockTime.AddMilliseconds(entities[0].MilliSecondTimeSpan) >= DateTime.UtcNow))
                {
                    entitiesIsLocked.Add(entities[0]);
                }
            }
            int foundLocked = entitiesIsLocked.Count;

            // t（k）エンティティ個数
            if (found == 0)
            {
                // ロック追加、Falseを返す
                return false;
            }
            else if (found != 0 && foundLocked != 0)
            {
                // ロック中、Trueの返却
                return true;
            }
            else
            {
                // ロックの有効期限が過ぎてるだったら、ロック解除
                var operation = TableOperation.Delete(entities[0]);
                // The expired row is deleted here so the caller's following Insert does not
                // collide with it, and the lock is then reported as free.
                this.ExecuteWithRetry(operation, TableProcessType.Delete);
                return false;
            }
        }
    }
}
