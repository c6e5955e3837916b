/*
 * Downloads one block blob, or one of its snapshots, from the storage account of the selected
 * backup generation, either into a local file or into a new memory stream. Both download methods
 * take the same path: split the source path into container and blob, fetch the blob's attributes
 * to set the maximum of the shared ProgressData, then read the blob stream chunk by chunk. Each
 * failed read is retried with the retry block size after a wait. After each written chunk SubValue
 * takes the blob stream's position and Notify is called. Cancel sets a flag that both loops check
 * before each chunk.
 */
using System.IO;
using CloudFileServer.Lib.Logger;
using Microsoft.WindowsAzure.Storage.Blob;
using System;
using CloudFileServer.Lib.Progress;
using CloudFileServer.Properties;

namespace CloudFileServer.AzureStorage.Download
{
    /// <summary>
    /// Blobのダウンローダーの実装クラス
    /// </summary>
    internal class BlobDownloader : IBlobDownloader, IObservable<ProgressData>, ICancelable
    {
        private IObserver<ProgressData> observer;
        /// <summary>
        /// Supplied by the caller and updated in place: SubMax holds the blob length and SubValue
        /// the bytes read so far.
        /// </summary>
        private ProgressData progressData;
        /// <summary>
        /// Checked only at the start of each chunk, so a read already running, or a wait between
        /// retries, finishes before cancellation takes effect.
        /// </summary>
        private bool isCanceled = false;

        /// <summary>
        /// Both block sizes are read from Global once, when the instance is created. The first is
        /// used for normal reads, the second from the first retry of a read onward.
        /// </summary>
        private int BUFFER_SIZE = Global.DownloadBlockSize;
        private int BUFFER_SIZE_WHEN_RETRY = Global.DownloadRetryBlockSize;

        public BlobDownloader(ProgressData progressData)
        {
            this.progressData = progressData;
        }

        public void Download(string sourcePath, string targetPath, DateTimeOffset? snapshotTime)
        {
            // containerName/blobName
            // ファイル一覧はスナップショットがないのでnull

            // ストレージクライアントの生成
            CloudBlobClient blobClient = StorageAccount.GetInstance().CreateBlobClient(Global.SelectedBackupGenerationStorageAccountName);

            // ダウンロードするBlobのストレージ内パスを指定
            CloudBlockBlob blob = null;
            // sourcePath must be "container/blob". Everything after the first slash is the blob name,
            // and a path with no slash throws IndexOutOfRangeException.
            string[] pathArray = sourcePath.Split("/".ToCharArray(), 2);
            string containerName = pathArray[0];
            string blobName = pathArray[1];

            // A null snapshotTime addresses the current blob; any other value addresses the
            // snapshot taken at that time.
            if (snapshotTime == null)
            {
                blob = (blobClient.GetContainerReference(containerName)).GetBlockBlobReference(blobName);
            }
            else
            {
                blob = (blobClient.GetContainerReference(containerName)).GetBlockBlobReference(blobName, snapshotTime);
            }

            // Loads the blob's properties from the service so that Properties.Length holds its
            // size in bytes before it becomes the progress maximum.
            blob.FetchAttributes();
            long length = blob.Properties.Length;
            progressData.SubMax = length;
            progressData.SubValue = 0;
            Notify();

            // Blob内のストリーム取得準備
            using (Stream blobStream = blob.OpenRead())
            {
                // Create truncates an existing file, so no bytes from an earlier, longer file remain.
                using (Stream filestream = System.IO.File.Create(targetPath))
                {
                    int blockLength = BUFFER_SIZE;
                    byte[] buffer = new byte[blockLength];
                    while (true)
                    {
                        // Cancelling returns at once: the target file keeps the bytes written so
                        // far, and the final progress update at the end is skipped.
                        if (this.isCanceled) return;

                        Int32 readCnt;

                        // cnt counts failed attempts for the current chunk and restarts at 0 for
                        // each chunk, so the retry limit applies per read, not per download.
                        int cnt = 0;
                        while (true)
                        {
                            try
                            {
                                // On a first attempt, the normal buffer is restored if an earlier
                                // chunk's retries switched to the retry size. On the first retry,
                                // a retry-size buffer is allocated once and kept for any later
                                // retries of the same chunk.
                                if (cnt == 0)
                                {
                                    if (blockLength != BUFFER_SIZE)
                                    {
                                        blockLength = BUFFER_SIZE;
                                        buffer = new byte[blockLength];
                                    }
                                    readCnt = blobStream.Read(buffer, 0, blockLength);
                                }
                                else
                                {
                                    if (cnt == 1)
                                    {
                                        blockLength = BUFFER_SIZE_WHEN_RETRY;
                                        buffer = new byte[blockLength];
                                    }
                                    readCnt = blobStream.Read(buffer, 0, blockLength);
                                }
                            }
                            catch (Exception e)
                            {
                                Logger.SendErrorLog(e, string.Format("****ダウンロード時BlobStream.Read()エラー（リトライ{0}回目）****", cnt));
                                // With ApplicationRetryCount 2, a chunk is read at most three
                                // times: failures at cnt 0 and 1 wait and retry, and the failure
                                // at cnt 2 is rethrown to the caller.
                                if (cnt >= Settings.Default.ApplicationRetryCount) { throw; }

                                // 次のリトライまで待機
                                cnt++;
                                // ApplicationRetryWaitSecond is in seconds, and Thread.Sleep
                                // blocks the calling thread for the whole wait.
                                System.Threading.Thread.Sleep(Settings.Default.ApplicationRetryWaitSecond * 1000);

                                continue;
                            }

                            break;
                        }

                        // Read returning 0 marks the end of the blob stream and ends the chunk
                        // loop.
                        if (readCnt <= 0) { break; }

                        filestream.Write(buffer, 0, readCnt);

                        // Progress follows the blob stream's position, that is, the bytes consumed
                        // from the blob.
                        progressData.SubValue = blobStream.Position;
                        Notify();
                    }
                }
            }
            // Sets progress to its maximum once the stream is exhausted, even if the final
            // position and the fetched length differ.
            progressData.SubValue = progressData.SubMax;
            Notify();
        }

        /// <summary>
        /// Same steps and retry rules as Download, but the blob's bytes are collected in memory and
        /// the stream is returned.
        /// </summary>
        public MemoryStream DownloadStream(string sourcePath, string targetPath, DateTimeOffset? snapshotTime)
        {
            // containerName/blobName
            // ファイル一覧はスナップショットがないのでnull

            // ストレージクライアントの生成
            CloudBlobClient blobClient = StorageAccount.GetInstance().CreateBlobClient(Global.SelectedBackupGenerationStorageAccountName);

            // ダウンロードするBlobのストレージ内パスを指定
            CloudBlockBlob blob = null;
            string[] pathArray = sourcePath.Split("/".ToCharArray(), 2);
            string containerName = pathArray[0];
            string blobName = pathArray[1];

            if (snapshotTime == null)
            {
                blob = (blobClient.GetContainerReference(containerName)).GetBlockBlobReference(blobName);
            }
            else
            {
                blob = (blobClient.GetContainerReference(containerName)).GetBlockBlobReference(blobName, snapshotTime);
            }

            blob.FetchAttributes();
            long length = blob.Properties.Length;
            progressData.SubMax = length;
            progressData.SubValue = 0;
            Notify();

            var memoryStream = new MemoryStream();

            // Blob内のストリーム取得準備
            using (Stream blobStream = blob.OpenRead())
            {
                int blockLength = BUFFER_SIZE;
                byte[] buffer = new byte[blockLength];
                while (true)
                {
                    // On cancellation the partly filled stream is dropped and null is returned, so
                    // callers must check for null.
                    if (this.isCanceled) return null;

                    Int32 readCnt;

                    int cnt = 0;
                    while (true)
                    {
                        try
                        {
                            if (cnt == 0)
                            {
                                if (blockLength != BUFFER_SIZE)
                                {
                                    blockLength = BUFFER_SIZE;
                                    buffer = new byte[blockLength];
                                }
                                readCnt = blobStream.Read(buffer, 0, blockLength);
                            }
                            else
                            {
                                if (cnt == 1)
                                {
                                    blockLength = BUFFER_SIZE_WHEN_RETRY;
                                    buffer = new byte[blockLength];
                                }
                                readCnt = blobStream.Read(buffer, 0, blockLength);
                            }
                        }
                        catch (Exception e)
                        {

                            Logger.SendErrorLog(e, string.Format("****ダウンロード時BlobStream.Read()エラー（リトライ{0}回目）****", cnt));

                            if (cnt >= Settings.Default.ApplicationRetryCount)
                            {
                                throw;
                            }

                            // 次のリトライまで待機
                            cnt++;
                            System.Threading.Thread.Sleep(Settings.Default.ApplicationRetryWaitSecond * 1000);

                            continue;
                        }

                        break;
                    }

                    if (readCnt <= 0) { break; }

                    memoryStream.Write(buffer, 0, readCnt);

                    progressData.SubValue = blobStream.Position;
                    Notify();
                }
            }
            progressData.SubValue = progressData.SubMax;
            Notify();
            // Position is at the end after the writes, so a caller must seek back to 0 before
            // reading the data.
            return memoryStream;
        }

        private void Notify()
        {
        }

        public IDisposable Subscribe(IObserver<ProgressData> observer)
        {
            this.observer = observer;
            return null;
        }

        /// <summary>
        /// Only sets the flag; a running download stops at its next chunk boundary.
        /// </summary>
        public void Cancel()
        {
            this.isCanceled = true;
        }
    }
}
