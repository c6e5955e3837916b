/*
 * Base for the table wrappers: each instance binds one CloudTable, named by the subclass's
 * TableName, in a given backup storage account, and runs queries, single operations and batches
 * against it. Every call is retried in two layers: the client's LinearRetry policy inside the
 * storage library, and an outer loop that logs each failure, waits ApplicationRetryWaitSecond
 * seconds and tries again until ApplicationRetryCount retries are used. Some failures skip that
 * loop: a conflict on a lock add is rethrown at once, and certain batch status codes end the loop
 * as if done.
 */
using Microsoft.WindowsAzure.Storage.RetryPolicies;
using Microsoft.WindowsAzure.Storage.Table;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Data;
using CloudFileServer.Properties;
using Microsoft.WindowsAzure.Storage;

namespace CloudFileServer.AzureStorage.TableStorage
{
    /// <summary>
    /// Tableのベースクラス
    /// </summary>
    internal abstract class Table
    {
        #region protectedメンバ
        /// <summary>
        /// Set by newCloudTable during construction and used by all three Execute methods.
        /// </summary>
        protected CloudTable table;
        #endregion

        #region 抽象プロパティ
        public abstract string TableName { get; }
        #endregion

        #region 初期化メソッド
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Table(string backupStorageAccountName)
        {
            // newCloudTable is virtual and reads the abstract TableName while the base constructor
            // runs, before any derived constructor body. TableName and any override must not
            // depend on state that such a body sets.
            newCloudTable(backupStorageAccountName);
        }

        /// <summary>
        /// CloudTableクラスを生成する
        /// </summary>
        public virtual void newCloudTable(string backupStorageAccountName)
        {
            CloudTableClient tableClient = StorageAccount.GetInstance().CreateTableClient(backupStorageAccountName);
            // Client-level retries with a fixed wait of CloudTableClientRetryPolicyWaitSecond
            // seconds apply inside each single Execute call, so one outer attempt may already
            // include several requests.
            tableClient.DefaultRequestOptions.RetryPolicy = new LinearRetry(TimeSpan.FromSeconds(Settings.Default.CloudTableClientRetryPolicyWaitSecond), Settings.Default.CloudTableClientRetryPolicyCount);
            tableClient.DefaultRequestOptions.ServerTimeout = TimeSpan.FromSeconds(int.MaxValue);

            table = tableClient.GetTableReference(TableName);
        }
        #endregion

        #region パブリックメソッド
        public List<T> ExecuteQueryWithRetry<T>(TableQuery<T> query)
            where T : TableEntity, new()
        {
            List<T> list = null;

            int cnt = 0;
            while (true)
            {
                try
                {
                    // ToList enumerates every result page inside the try, so a failure on any page
                    // repeats the whole query from the start and no partial list is kept.
                    list = (table.ExecuteQuery<T>(query)).ToList();
                }
                catch (Exception e)
                {
                    Logger.SendErrorLog(e, String.Format("****{0}のSearch処理中CloudTable.ExecuteQuery()エラー（リトライ{1}回目）****", TableName, cnt));
                    if (cnt >= Settings.Default.ApplicationRetryCount) { throw; }

                    // 次のリトライまで待機
                    cnt++;
                    System.Threading.Thread.Sleep(Settings.Default.ApplicationRetryWaitSecond * 1000);

                    continue;
                }

                break;
            }

            // Never returns null; callers can iterate the result directly.
            return list == null ? new List<T>() : list;
        }

        /// <summary>
        /// Runs one table operation with the same retry loop and returns its TableResult.
        /// processType changes only the log text and, for AddToTableLock, how conflicts are
        /// handled.
        /// </summary>
        public TableResult ExecuteWithRetry(TableOperation operation, TableProcessType processType)
        {
            TableResult result = null;

            int cnt = 0;
            while (true)
            {
                try
                {
                    result = table.Execute(operation);
                }
                catch (Exception e)
                {
                    // トランザクション排他制御
                    if (processType == TableProcessType.AddToTableLock && e is Microsoft.WindowsAzure.Storage.StorageException)
                    {
                        Microsoft.WindowsAzure.Storage.RequestResult requestResult = (e as Microsoft.WindowsAzure.Storage.StorageException).RequestInformation;

                        // For AddToTableLock a 409 Conflict is rethrown at once, without logging
                        // or waiting, so the caller sees the conflict on the first attempt.
                        if (requestResult.HttpStatusCode == (int)System.Net.HttpStatusCode.Conflict){
                            throw;
                        }
                    }

                    Logger.SendErrorLog(e, String.Format("****{0}の{1}処理中CloudTable.Execute()エラー（リトライ{2}回目）****", TableName, processType.ToString(), cnt));
                    if (cnt >= Settings.Default.ApplicationRetryCount) { throw; }

                    // 次のリトライまで待機
                    cnt++;
                    System.Threading.Thread.Sleep(Settings.Default.ApplicationRetryWaitSecond * 1000);

                    continue;
                }

                break;
            }

            return result;
        }

        /// <summary>
        /// Runs a batch with the same retry loop; a null return means one of the ignored status
        /// codes ended the loop.
        /// </summary>
        public IList<TableResult> ExecuteBatchWithRetry(TableBatchOperation operation, TableProcessType processType)
        {
            IList<TableResult> result = null;

            int cnt = 0;
            while (true)
            {
                try
                {
                    result = table.ExecuteBatch(operation);
                }
                catch (Exception e)
                {
                    // 409, 404, 405 は無視
                    if (e is Microsoft.WindowsAzure.Storage.StorageException)
                    {
                        Microsoft.WindowsAzure.Storage.StorageException storageException = e as Microsoft.WindowsAzure.Storage.StorageException;
                        // Addの時は409を無視
                        if (processType == TableProcessType.Add)
                        {
                            // break leaves the retry loop from inside the catch, so result stays
                            // null and nothing is logged. For example, an Add batch answered with
                            // 409 returns null rather than throwing.
                            if (storageException.RequestInformation.HttpStatusCode == (int)System.Net.HttpStatusCode.Conflict) { break; }
                        }
                        else if (processType == TableProcessType.Delete)
                        {
                            // Delete時は404を無視
                            if (storageException.RequestInformation.HttpStatusCode == (int)System.Net.HttpStatusCode.NotFound) { break; }
                        }
                        // 405 Method Not Allowed is ignored for every process type, not only for
                        // Add and Delete.
                        if (storageException.RequestInformation.HttpStatusCode == (int)System.Net.HttpStatusCode.MethodNotAllowed) { break; }
                    }

                    Logger.SendErrorLog(e, String.Format("****{0}の{1}処理中CloudTable.ExecuteBatch()エラー（リトライ{2}回目）****", TableName, processType.ToString(), cnt));
                    if (cnt >= Settings.Default.ApplicationRetryCount) { throw; }

                    // 次のリトライまで待機
                    cnt++;
                    System.Threading.Thread.Sleep(Settings.Default.ApplicationRetryWaitSecond * 1000);

                    continue;
                }

                break;
            }

            return result;
        }
        #endregion
    }
}
