/*
 * Uploads one local file to a block blob in chunks. Upload reads BLOCK_SIZE pieces and gives each
 * a base64 id and an MD5 hash. Every PARALLEL_NUM blocks it hands the batch to
 * PutBlockWithParallelAndRetry, which puts them concurrently. A SortedDictionary keyed by numeric
 * block position collects the ids to commit. When a block fails, it is re-sent in smaller
 * sub-blocks whose ids go under fractional keys, so commit order still follows the file. After the
 * last batch, PutBlockList commits the ids in key order. Progress flows through the shared
 * ProgressData to a single subscribed observer, and Cancel is polled between reads and sub-blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading.Tasks;
using System.Security.Cryptography;
using Microsoft.WindowsAzure.Storage.RetryPolicies;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage;
using CfsCommon.Lib;
using CloudFileServer.Lib.Progress;
using CloudFileServer.Lib.Logger;

namespace CloudFileServer.AzureStorage.Upload
{
    public class BlobUploader : IBlobUploader, IObservable<ProgressData>, ICancelable
    {
        /// <summary>
        /// These field initializers copy Global when the uploader is constructed, so later changes
        /// to Global don't affect an existing instance.
        /// </summary>
        private int BLOCK_SIZE = Global.UploadBlockSize;
        private int BLOCK_SIZE_WHEN_RETRY = Global.UploadRetryBlockSize;
        private int PARALLEL_NUM = Global.UploadParallelNumber;

        private IObserver<ProgressData> observer = null;
        private ProgressData progressData;
        /// <summary>
        /// Set by Cancel and only polled, never reset; a canceled Upload returns before
        /// PutBlockList, so this call commits no block list.
        /// </summary>
        private bool isCanceled;

        public BlobUploader(ProgressData progressData)
        {
            this.progressData = progressData;
        }

        /// <summary>
        /// アップロード
        /// </summary>
        /// <param name="sourcePath">アップロードするファイルパス</param>
        /// <param name="targetPath">アップロードした先のファイルパス</param>
        public void Upload(string sourcePath, string targetPath)
        {
            // Uses the cached client of the selected backup generation, where null selects the
            // main account; the retry policy and timeout set below therefore also stay on that
            // shared client for its other users.
            CloudBlobClient client = StorageAccount.GetInstance().CreateBlobClient(Global.SelectedBackupGenerationStorageAccountName);
            client.DefaultRequestOptions.RetryPolicy = new LinearRetry(TimeSpan.FromSeconds(Properties.Settings.Default.CloudBlobClientRetryPolicyWaitSecond), Properties.Settings.Default.CloudBlobClientRetryPolicyCount);
            client.DefaultRequestOptions.ServerTimeout = TimeSpan.FromSeconds(int.MaxValue);

            // ブロブオブジェクトの生成
            string[] strKeys = targetPath.Split("/".ToCharArray(), 2);
            string strContainerName = strKeys[0];
            string strUploadFileName = strKeys[1];
            CloudBlockBlob blob = client.GetContainerReference(strContainerName).GetBlockBlobReference(strUploadFileName);

            using (Stream readFS = new FileStream(
                    sourcePath,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.ReadWrite))
            {
                // 初回の通知
                progressData.SubMax = readFS.Length + 1;
                // SubMax above is one more than the byte count: the blocks add up to Length, and
                // only the step after PutBlockList sets SubValue to SubMax, so progress completes
                // only after the commit, and an empty file still gets a maximum of 1.
                progressData.SubValue = 0.0;
                Notify();

                // アップロードの実施
                byte[] blockData = new byte[BLOCK_SIZE];
                // Entry i of blocks, readLens, blockIds, md5s and blockIdLs describes the same
                // block within the current batch; the lists are cleared together after each batch
                // so indexes restart at 0.
                List<byte[]> blocks = new List<byte[]>();

                int readLen;
                List<int> readLens = new List<int>();

                long blockId = 0;
                List<string> blockIds = new List<string>();

                // Kept across all batches: the key is the block's numeric position (whole for
                // normal blocks, fractional for retry sub-blocks) and the value is the id to
                // commit, so iterating in key order gives file order.
                SortedDictionary<double, string> blockIdDictionary = new SortedDictionary<double, string>();

                List<string> md5s = new List<string>();

                List<double> blockIdLs = new List<double>();

                int retryCount;

                // Read can return fewer than BLOCK_SIZE bytes, at least at end of file, and
                // readLen records how much of the buffer is valid.
                while ((readLen = readFS.Read(blockData, 0, BLOCK_SIZE)) > 0)
                {
                    // キャンセルチェック
                    if (isCanceled)
                    {
                        return;
                    }

                    // Cloned because blockData is overwritten by the next Read while this block
                    // waits for its batch to be sent.
                    blocks.Add((byte[])blockData.Clone());

                    readLens.Add(readLen);

                    // The id is the 8 bytes of the long counter in base64, so every id in the blob
                    // has the same length.
                    string blockIdString = Convert.ToBase64String(BitConverter.GetBytes(blockId));
                    // The hash covers only the first readLen bytes, which is exactly what PutBlock
                    // sends, so the content check matches the data.
                    string md5 = Convert.ToBase64String((new MD5CryptoServiceProvider().ComputeHash(blockData, 0, readLen)));

                    blockIds.Add(blockIdString);

                    // The long blockId widens to a double key here, giving whole-number keys 0, 1,
                    // 2 ... in read order.
                    blockIdDictionary.Add(blockId, blockIdString);

                    md5s.Add(md5);

                    blockIdLs.Add(blockId++);

                    // スレッド数に到達したらアップロード
                    if (blockIds.Count >= PARALLEL_NUM)
                    {
                        // The helper returns the same dictionary it received, after any retry
                        // entries were swapped in.
                        blockIdDictionary = PutBlockWithParallelAndRetry(PARALLEL_NUM, blob, blockIds, blocks, readLens, md5s, blockIdLs, blockIdDictionary);

                        // 処理内容が終わったら初期化（処理効率向上のため）
                        blocks.Clear();
                        readLens.Clear();
                        blockIds.Clear();
                        md5s.Clear();
                        blockIdLs.Clear();
                    }
                }

                // 残り
                if (blockIds.Count > 0)
                {
                    // The leftover partial batch: passing its count as parallelNum limits
                    // Parallel.For to the filled list entries.
                    blockIdDictionary = PutBlockWithParallelAndRetry(blockIds.Count, blob, blockIds, blocks, readLens, md5s, blockIdLs, blockIdDictionary);
                }

                // キャンセルチェック
                if (isCanceled)
                {
                    return;
                }

                // BlockListアップ
                retryCount = 0;
                while (true)
                {
                    try
                    {
                        // Commits the ids in ascending key order; blocks that were put but are not
                        // listed here do not become part of the blob.
                        blob.PutBlockList(blockIdDictionary.Values);
                        break;
                    }
                    catch (Exception e)
                    {
                        Logger.SendErrorLog(e,
                            string.Format("****アップロード時PutBlockList()エラー（リトライ{0}回目）****", retryCount));
                        if (retryCount < Properties.Settings.Default.ApplicationRetryCount) // LinearRetryには最大試行数が無いのでApplicationRetryを使ってリトライを再議論する
                        {
                            retryCount++;
                            System.Threading.Thread.Sleep(Properties.Settings.Default.ApplicationRetryWaitSecond * 1000); // Sleepはミリ秒なので1000を掛ける
                        }
                        else
                        {
                            // After ApplicationRetryCount retries the last error propagates, and
                            // the upload ends without a committed block list.
                            throw;
                        }
                    }
                }
            }

            // 終端の通知
            progressData.SubValue = progressData.SubMax;
            // Reached only after a successful commit, so the observer sees SubValue equal to
            // SubMax only on completion.
            Notify();
        }

        /// <summary>
        /// Puts batch entries 0 to parallelNum-1 concurrently, one Parallel.For iteration per
        /// block. A failed first attempt switches that block to the retry path, which re-sends it
        /// in BLOCK_SIZE_WHEN_RETRY pieces. Exceptions thrown by iterations are collected by
        /// Parallel.For and rethrown together as an AggregateException once the loop ends.
        /// </summary>
        private SortedDictionary<double, string> PutBlockWithParallelAndRetry(int parallelNum, CloudBlockBlob blob, List<string> blockIds, List<byte[]> blocks,
                                                                                List<int> readLens, List<string> md5s, List<double> blockIdLs, SortedDictionary<double, string> blockIdDictionary)
        {
            // Blockのアップ queue管理
            Parallel.For(0, parallelNum, (counter) =>
            {
                // The count is per block but shared by the outer retry loop and the inner
                // sub-block loop, so all attempts for one block use a single ApplicationRetryCount
                // budget.
                int retryCount = 0;
                #region while ループ
                while (true)
                {
                    try
                    {
                        #region 初回アップロード
                        // Only the first attempt sends the whole block under its original id;
                        // every later pass takes the sub-block route.
                        if (retryCount == 0)
                        {
                            // 初回アップロード
                            blob.PutBlock(blockIds[counter], new MemoryStream(blocks[counter], 0, readLens[counter]), md5s[counter]);
                        }
                        #endregion
                        else
                        {
                            #region リトライ時アップロード
                            // リトライ時は通信量を抑えるため低サイズで分割
                            byte[] retryBlockData = new byte[BLOCK_SIZE_WHEN_RETRY];
                            int retryReadLen;
                            // The block's valid bytes are re-read in BLOCK_SIZE_WHEN_RETRY pieces;
                            // for example, a 4 MB block with a 1 MB retry size becomes four
                            // sub-blocks.
                            using (Stream blockStream = new MemoryStream(blocks[counter], 0, readLens[counter]))
                            {
                                while ((retryReadLen = blockStream.Read(retryBlockData, 0, BLOCK_SIZE_WHEN_RETRY)) > 0)
                                {
                                    // キャンセルチェック
                                    if (isCanceled)
                                    {
                                        return;
                                    }

                                    // The sub-block id encodes the current double key, which is
                                    // also 8 bytes and so matches the length of the long-based
                                    // ids, and each key gives a distinct id.
                                    string retryBlockIdString = Convert.ToBase64String(BitConverter.GetBytes(blockIdLs[counter]));
                                    string retryMd5 = Convert.ToBase64String((new MD5CryptoServiceProvider().ComputeHash(retryBlockData, 0, retryReadLen)));

                                    // 登録されているIDを消します
                                    lock (blockIdDictionary)
                                    {
                                        // On the first sub-block this removes the whole-block
                                        // entry for the failed block, so its original id is no
                                        // longer committed.
                                        if (blockIdDictionary.ContainsKey(blockIdLs[counter]))
                                        {
                                            blockIdDictionary.Remove(blockIdLs[counter]);
                                        }
                                    }

                                    lock (blockIdDictionary)
                                    {
                                        blockIdDictionary.Add(blockIdLs[counter], retryBlockIdString);
                                    }
                                    // Advances to the next sub-block key: block 5 gets keys 5,
                                    // 5.01, 5.02 and so on, which sort between 5 and 6 only while
                                    // a block splits into fewer than 100 sub-blocks.
                                    blockIdLs[counter] = blockIdLs[counter] + 0.01;

                                    while (true)
                                    {
                                        try
                                        {
                                            // Sub-blocks of one block are put one after another
                                            // inside this iteration, each with its own MD5.
                                            blob.PutBlock(retryBlockIdString, new MemoryStream(retryBlockData, 0, retryReadLen), retryMd5);
                                            break;
                                        }
                                        catch (Exception e)
                                        {
                                            Logger.SendErrorLog(e,
                                                string.Format("****アップロード時PutBlock()エラー（リトライ{0}回目）****", retryCount));
                                            if (retryCount < Properties.Settings.Default.ApplicationRetryCount) // LinearRetryには最大試行数が無いのでApplicationRetryを使ってリトライを再議論する
                                            {
                                                retryCount++;
                                                System.Threading.Thread.Sleep(Properties.Settings.Default.ApplicationRetryWaitSecond * 1000); // Sleepはミリ秒なので1000を掛ける
                                            }
                                            else
                                            {
                                                throw;
                                            }
                                        }
                                    }
                                    // 進捗通知
                                    lock (progressData)
                                    {
                                        // Progress for each sub-block is added as soon as it
                                        // succeeds; the lock is needed because iterations run
                                        // concurrently.
                                        progressData.SubValue += retryReadLen;
                                        this.Notify();
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.SendErrorLog(e, string.Format("****アップロード時PutBlock()エラー（リトライ{0}回目）****", retryCount));
                        if (retryCount < Properties.Settings.Default.ApplicationRetryCount) // LinearRetryには最大試行数が無いのでApplicationRetryを使ってリトライを再議論する
                        {
                            retryCount++;
                            System.Threading.Thread.Sleep(Properties.Settings.Default.ApplicationRetryWaitSecond * 1000); // Sleepはミリ秒なので1000を掛ける
                            // Returns to the top of the loop with retryCount above zero, which
                            // selects the sub-block path.
                            continue;
                        }
                        else
                        {
                            throw;
                        }
                    }
                    // Reached only when the current attempt finished without an exception.
                    break;
                }
                #endregion

                // いつもやる後処理
                if (retryCount == 0)
                {
                    // 進捗通知
                    lock (progressData)
                    {
                        // Whole-block progress is added only when the first attempt succeeded,
                        // because the retry path already counted its sub-blocks, so each byte is
                        // counted once.
                        progressData.SubValue += readLens[counter];
                        this.Notify();
                    }
                }
            }
            );
            // The same instance that was passed in, now possibly holding sub-block entries.
            return blockIdDictionary;
        }

        private void Notify()
        {
            // Called from parallel iterations while holding the progressData lock, and from Upload
            // without it.
            if (observer != null) observer.OnNext(progressData);
        }

        public IDisposable Subscribe(IObserver<ProgressData> observer)
        {
            // Only one observer is kept; a later Subscribe replaces the earlier one.
            this.observer = observer;
            return null;
        }

        public void Cancel()
        {
            // Takes effect at the next check, which happens between reads in Upload, before
            // PutBlockList, or between sub-blocks on the retry path; a PutBlock already running
            // still finishes.
            isCanceled = true;
        }
    }
}
