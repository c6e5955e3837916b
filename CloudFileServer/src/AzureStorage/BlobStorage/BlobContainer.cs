/*
 * Wraps one blob container in the storage account named by
 * Global.SelectedBackupGenerationStorageAccountName. It can delete the container, create it, list
 * its block blobs with their snapshots, fetch one blob, and total the container's sizes or count
 * its items. Each call builds a fresh client from the StorageAccount singleton, so an instance
 * holds no connection state. Listing and lookup group each snapshot under the Blob of its base,
 * live version by matching names. CreateIfNotExist and ListBlobsWithRetry repeat failed calls a
 * configured number of times, while the other methods fail on the first error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage;
using CloudFileServer.Lib.Logger;
using System.Threading;

namespace CloudFileServer.AzureStorage.BlobStorage
{
    internal class BlobContainer : Blob
    {
        /// <summary>
        /// The container name becomes the base Blob's name, and null is passed as the base's second
        /// argument.
        /// </summary>
        public BlobContainer(string containerName) 
            : base(containerName, null)
        {}

        #region Methods
        /// <summary>
        /// 削除する。
        /// </summary>
        /// <remarks>コンテナが存在しない場合も例外は発生しない。</remarks>
        public override void Delete()
        {
            try
            {
                // The target account is read from Global on every call, so changing that setting
                // redirects later calls on the same instance.
                CloudBlobClient client = StorageAccount.GetInstance().CreateBlobClient(Global.SelectedBackupGenerationStorageAccountName);
                // Delete refers to the container by FullPath, while the create, list and get
                // methods use ContainerName.
                CloudBlobContainer container = client.GetContainerReference(FullPath);
                container.DeleteIfExists();
            }
            catch (StorageException err)
            {
                // StorageException goes to the shared CatchException handler first, and the bare
                // throw then rethrows it with its original stack.
                CatchException(err);
                throw;
            }
        }

        /// <summary>
        /// Azureアカウントにコンテナが存在しなければ作成する。
        /// </summary>
        public void CreateIfNotExist()
        {
            // 処理リトライ回数
            int apiCallRetryCounter = 0;

            // 上限値に達するまで繰り返す
            while (true)
            {
                // The counter starts at 0 and a retry is allowed while it is below
                // ApplicationRetryCount, so there are ApplicationRetryCount + 1 attempts in all:
                // with a setting of 3, the fourth failure is rethrown after three waits.
                try
                {
                    // コンテナを作成する。
                    CloudBlobClient client = StorageAccount.GetInstance().CreateBlobClient(Global.SelectedBackupGenerationStorageAccountName);
                    CloudBlobContainer container = client.GetContainerReference(ContainerName);
                    container.CreateIfNotExists();
                }
                catch (Exception err)
                {
                    // Every exception type is caught here, not only StorageException, and each
                    // failure is logged with the current retry number.
                    Logger.SendErrorLog(err, string.Format("****CloudBlobContainer.CreateIfNotExist()エラー（リトライ{0}回目）****", apiCallRetryCounter));
                    if (apiCallRetryCounter >= Properties.Settings.Default.ApplicationRetryCount)
                    {
                        throw;     // リトライしても失敗した場合は、再度例外をスロー
                    }
                    else
                    {
                        apiCallRetryCounter++;
                        // The setting is in seconds.
                        Thread.Sleep(Properties.Settings.Default.ApplicationRetryWaitSecond * 1000);
                        // This goes back for another attempt, so the break below is reached only
                        // after a success.
                        continue;
                    }
                }
                break;
            }
        }
        #region ListBlobsWithRetry
        /// <summary>
        /// 指定したコンテナ内にある全BLOB(ファイル、スナップショット)を一覧表示する。
        /// </summary>
        /// <returns>配下のAzure Blob。</returns>
        private Blob[] ListBlobs()
        {
            try
            {
                // 対象アカウント取得。
                CloudBlobClient client = StorageAccount.GetInstance().CreateBlobClient(Global.SelectedBackupGenerationStorageAccountName);
                // A flat listing (useFlatBlobListing true) includes blobs in virtual folders and
                // gives no directory items, and the Snapshots flag returns snapshots next to their
                // base blobs.
                CloudBlobContainer container = client.GetContainerReference(ContainerName);

                // 対象コンテナ配下の全ファイルを取得する。
                var list = container.ListBlobs(null, true, BlobListingDetails.Snapshots | BlobListingDetails.Metadata);

                // 対象コンテナ配下のファイルから現在の最終形態を取得し、保存する。
                var targetBlobs = list.Where(item => item is CloudBlockBlob && !((CloudBlockBlob)item).SnapshotTime.HasValue);
                // 対象コンテナ配下のファイルからスナップショットの最終形態を取得し、保存する。
                var snapshotBlobs = list.Where(item => item is CloudBlockBlob && ((CloudBlockBlob)item).SnapshotTime.HasValue);

                // 戻り値として返すべきBlobのリストを作る。
                var blobs = new List<Blob>(targetBlobs.Count());

                // ファイルを追加
                blobs.AddRange(targetBlobs.Where(item => item is CloudBlockBlob)
                                                .Select(item => new { item = item, blob = item as CloudBlockBlob })
                                                .Select(b => new Blob(b.blob)));

                // スナップショットをBlobに追加する。
                foreach (CloudBlockBlob snapshot in snapshotBlobs)
                {
                    // 対象スナップショットと同一ファイルを取り出す。
                    Blob baseBlob = blobs.Where(blob => blob.Name == snapshot.Name).FirstOrDefault();

                    // Snapshots stays null until the first snapshot for that base blob is found,
                    // so a blob without snapshots is returned with a null list rather than an
                    // empty one.
                    if (baseBlob.Snapshots == null)     // 最初の一個目の場合。
                    {
                        baseBlob.Snapshots = new List<Blob>();
                    }
                    // 同一ファイルの最終形態にスナップショットを登録する。
                    baseBlob.Snapshots.Add(new Blob(snapshot));
                }

                // Blobのリストを、配列にして返す。
                return blobs.ToArray<Blob>();
            }
            catch (StorageException err)
            {
                CatchException(err);
                throw;
            }
        }

        /// <summary>
        /// Wraps ListBlobs with the same count and wait as CreateIfNotExist, giving
        /// ApplicationRetryCount + 1 attempts at most.
        /// </summary>
        public Blob[] ListBlobsWithRetry()
        {
            // リトライで渡すパラメータ
            Blob[] blobs = null;

            // 処理リトライ回数
            int apiCallRetryCounter = 0;

            // 上限値に達するまで繰り返す
            while (true)
            {
                try
                {
                    blobs = ListBlobs();
                }
                catch (NotFoundException)
                {
                    // NotFoundException is rethrown at once, with no log and no retry. Any other
                    // exception is retried.
                    throw;
                }
                catch (Exception err)
                {
                    // APIのステータスエラー以外の場合はエラーログを出力
                    Logger.SendErrorLog(err, string.Format("****CloudFileServer.AzureStorage.BlobStorage.BlobContainer.ListBlobs()エラー（リトライ{0}回目）****", apiCallRetryCounter));
                    if (apiCallRetryCounter >= Properties.Settings.Default.ApplicationRetryCount)
                    {
                        throw; // リトライしても失敗した場合は、再度例外をスロー
                    }
                    else
                    {
                        apiCallRetryCounter++;
                        Thread.Sleep(Properties.Settings.Default.ApplicationRetryWaitSecond * 1000);
                        continue;
                    }
                }
                break;
            }
            // 結果
            return blobs;
        }
        #endregion ListBlobs
        #endregion Methods
        #region GetBlob
        /// <summary>
        /// 指定したBlobのオブジェクトを返す。
        /// </summary>
        public Blob GetBlob(string blobName)
        {
            // Looks the blob up by listing the whole container and filtering by name. There is no
            // retry here, and StorageException goes through CatchException before it is rethrown.
            Blob blob = null;
            try
            {
                // 対象アカウント取得。
                CloudBlobClient client = StorageAccount.GetInstance().CreateBlobClient(Global.SelectedBackupGenerationStorageAccountName);
                CloudBlobContainer container = client.GetContainerReference(ContainerName);

                // 対象コンテナ配下の全ファイルを取得する。
                IEnumerable<CloudBlockBlob> list =
                    container.ListBlobs(null, true, BlobListingDetails.Snapshots | BlobListingDetails.Metadata)
                        .Cast<CloudBlockBlob>().Where(b => b.Name == blobName.ToLower());

                // The requested name is lowercased before the comparison, so "Doc.txt" only
                // matches a stored "doc.txt". A blob stored with capital letters is never found
                // this way.
                if (list == null || list.Count() == 0)
                {
                    return null;
                }

                // 対象コンテナ配下のファイルから現在の最終形態を取得し、保存する。
                IEnumerable<CloudBlockBlob> targetBlobs = list.Where(item => item != null && !item.SnapshotTime.HasValue);
                // 対象コンテナ配下のファイルからスナップショットの最終形態を取得し、保存する。
                IEnumerable<CloudBlockBlob> snapshotBlobs = list.Where(item => item != null && item.SnapshotTime.HasValue);

                // 戻り値として返すべきBlobのリストを作る。
                if (targetBlobs == null || targetBlobs.Count() == 0) { return null; }
                // If only snapshots match and there is no live base blob, null was already
                // returned above. Otherwise the first base blob becomes the result.
                blob = targetBlobs.Where(item => item != null)
                    .Select(item => new { item = item, blob = item })
                    .Select(b => new Blob(b.blob))
                    .FirstOrDefault();

                // All remaining matches are snapshots of that one name. For example, a live
                // "doc.txt" with two snapshots returns one Blob whose Snapshots list holds two
                // entries.
                foreach (CloudBlockBlob snapshot in snapshotBlobs)
                {
                    if (blob.Snapshots == null)     // 最初の一個目の場合。
                    {
                        blob.Snapshots = new List<Blob>();
                    }
                    // 同一ファイルの最終形態にスナップショットを登録する。
                    blob.Snapshots.Add(new Blob(snapshot));
                }

                return blob;
            }
            catch (StorageException err)
            {
                CatchException(err);
                throw;
            }
        }
        #endregion GetBlob
        #region GetTotalSize
        /// <summary>
        /// BLOB配下の全ファイルの合計サイズ値(単位：バイト)
        /// </summary>
        public long GetTotalSize()
        {
            // 対象アカウント取得。
            CloudBlobClient client = StorageAccount.GetInstance().CreateBlobClient(Global.SelectedBackupGenerationStorageAccountName);
            // This method has no try/catch, so a StorageException reaches the caller without going
            // through CatchException.
            CloudBlobContainer container = client.GetContainerReference(FullPath);
            var list = container.ListBlobs(null, true, BlobListingDetails.Snapshots);

            // Snapshots are listed too, and each one counts at its full Length. For example, a
            // 100-byte blob with two snapshots adds 300 bytes.
            return list.Cast<CloudBlockBlob>().Select(blob => blob.Properties.Length).Sum();
        }
        #endregion GetTotalSize
        #region GetFileCount
        /// <summary>
        /// BLOB配下の全ファイルのファイル数を取得する
        /// </summary>
        public int GetFileCount()
        {
            // 対象アカウント取得。
            CloudBlobClient client = StorageAccount.GetInstance().CreateBlobClient(Global.SelectedBackupGenerationStorageAccountName);
            CloudBlobContainer container = client.GetContainerReference(FullPath);
            var list = container.ListBlobs(null, true, BlobListingDetails.Snapshots);

            // Counts every listed item, snapshots included, so the example above counts as 3
            // files.
            return list.Count();
        }
        #endregion GetFileCount
    }
}
