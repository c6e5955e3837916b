/*
 * Wraps one block blob, or a whole container when no file name is given, and keeps file attributes
 * such as display name, size before encryption, updater, dates and lock details as URI-escaped
 * metadata entries. Attribute getters read the metadata held in memory, so they need
 * FetchAttributesWithRetry or a listing with metadata first. Setters change only memory until
 * SetAttributeWithRetry or Upload writes them. Snapshot operations build new Blob instances for
 * the same container and name and move content between versions with CopyTo, which waits for the
 * server-side copy. Storage 404 errors become NotFoundException; only the attribute and listing
 * calls go through the retry loop.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using CloudFileServer.AzureStorage.Download;
using CloudFileServer.AzureStorage.Upload;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Properties;

namespace CloudFileServer.AzureStorage.BlobStorage
{
    /// <summary>
    /// コンテナ内のファイル（Azureのブロックブロブ）を表すオブジェクトです。（Azure固有）
    /// ファイルの属性（表示名、更新者、ロック情報など）はブロブのメタデータに保存します。
    /// </summary>
    internal class Blob
    {
        #region メタデータのキー
        // The blob name is the lower-cased file name, so the name as the user wrote it is kept
        // as metadata. Metadata values must be ASCII; text values are stored URI-escaped.
        private const string KEY_DISP_NAME = "dispname";
        /// <summary>
        /// Holds the size before encryption as invariant-culture decimal digits.
        /// </summary>
        private const string KEY_DISP_SIZE = "dispsize";
        private const string KEY_USER = "user";
        private const string KEY_DATE = "date";
        private const string KEY_BACKUP_DATE = "backupdate";
        private const string KEY_LOCK_USER = "lockuser";
        private const string KEY_LOCK_USER_ID = "lockuserid";
        private const string KEY_LOCK_DATE = "lockdate";
        /// <summary>
        /// Holds the lock type as an integer written with the invariant culture.
        /// </summary>
        private const string KEY_LOCK_TYPE = "locktype";
        #endregion

        /// <summary>
        /// Azureのブロブです。コンテナそのものを表す場合はnullです。
        /// </summary>
        private CloudBlockBlob blob;

        /// <summary>
        /// Null until the list is set or read from storage; a container or a snapshot instance
        /// never lists, so it stays null for them unless set.
        /// </summary>
        private List<Blob> snapshots;

        /// <summary>
        /// Snapshots holds the blob's snapshots once they are known: set by a container listing,
        /// or listed from storage on first read.
        /// </summary>
        private bool isSnapshotsListed = false;

        #region コンストラクタ
        /// <summary>
        /// コンテナ名とファイル名を指定してインスタンス化します。
        /// </summary>
        /// <param name="containerName">コンテナ名。</param>
        /// <param name="name">ファイル名。nullの場合はコンテナそのものを表します。</param>
        public Blob(string containerName, string name)
            : this(containerName, name, null)
        {}

        /// <summary>
        /// コンテナ名、ファイル名、スナップショットの日時を指定してインスタンス化します。
        /// </summary>
        /// <param name="containerName">コンテナ名。</param>
        /// <param name="name">ファイル名。</param>
        /// <param name="snapshotTime">スナップショットの日時。nullの場合は最新のファイル。</param>
        public Blob(string containerName, string name, DateTimeOffset? snapshotTime)
        {
            // Name keeps the caller's casing, while the blob reference below uses the lower-cased
            // name.
            this.ContainerName = containerName;
            this.Name = name;
            if (name != null)
            {
                // The client is built from the storage account selected when this constructor
                // runs.
                CloudBlobClient client = StorageAccount.GetInstance().CreateBlobClient(Global.SelectedBackupGenerationStorageAccountName);
                // Lower-casing makes "Report.TXT" and "report.txt" address the same blob. A
                // snapshotTime picks that read-only version instead of the current one.
                this.blob = client.GetContainerReference(containerName).GetBlockBlobReference(name.ToLower(), snapshotTime);
            }
        }

        /// <summary>
        /// 一覧から取得したAzureのブロブをインスタンス化します。
        /// </summary>
        /// <param name="blob">Azureのブロブ。</param>
        public Blob(CloudBlockBlob blob)
        {
            // Here Name is the stored blob name, which is already lower case for files created
            // through the other constructor.
            this.ContainerName = blob.Container.Name;
            this.Name = blob.Name;
            this.blob = blob;
            // The listing that produced the blob also attaches its snapshots.
            this.isSnapshotsListed = true;
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// ファイル名です。
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// コンテナ名です。
        /// </summary>
        public string ContainerName { get; private set; }

        /// <summary>
        /// 「コンテナ名/ブロブ名」の形式のパスです。コンテナの場合はコンテナ名です。
        /// </summary>
        public string FullPath
        {
            // Uses the stored blob name, so container "docs" with Name "Report.txt" gives
            // "docs/report.txt".
            get { return (this.blob == null) ? this.ContainerName : this.ContainerName + "/" + this.blob.Name; }
        }

        /// <summary>
        /// ファイルサイズ（暗号化後）です。
        /// </summary>
        public long Size
        {
            // Valid only for a file, since blob is null for a container.
            get { return this.blob.Properties.Length; }
        }

        /// <summary>
        /// 表示名です。
        /// </summary>
        public string DispName
        {
            get { return GetText(KEY_DISP_NAME); }
            set { SetText(KEY_DISP_NAME, value); }
        }

        /// <summary>
        /// 暗号化前のファイルサイズです。
        /// </summary>
        public long DispSize
        {
            // A missing key reads as 0, and a stored "1024" reads as 1024.
            get { string value = GetText(KEY_DISP_SIZE); return (value == null) ? 0 : long.Parse(value, CultureInfo.InvariantCulture); }
            set { SetText(KEY_DISP_SIZE, value.ToString(CultureInfo.InvariantCulture)); }
        }

        /// <summary>
        /// 更新者です。
        /// </summary>
        public string User
        {
            get { return GetText(KEY_USER); }
            set { SetText(KEY_USER, value); }
        }

        /// <summary>
        /// ブロブの最終更新日時（ローカル時刻）です。
        /// </summary>
        public DateTime UpdateDate
        {
            // Stays at DateTime.MinValue until properties have been fetched or listed, because
            // LastModified is empty before then.
            get { return this.blob.Properties.LastModified.HasValue ? this.blob.Properties.LastModified.Value.LocalDateTime : DateTime.MinValue; }
        }

        /// <summary>
        /// ファイルの更新日時です。
        /// </summary>
        public DateTime? Date
        {
            get { return GetDate(KEY_DATE); }
            set { SetDate(KEY_DATE, value); }
        }

        /// <summary>
        /// バックアップ日時です。
        /// </summary>
        public DateTime? BackupDate
        {
            get { return GetDate(KEY_BACKUP_DATE); }
        }

        /// <summary>
        /// スナップショットの日時です。最新のファイルの場合はnullです。
        /// </summary>
        public DateTimeOffset? SnapshotTime
        {
            // Null both for a container and for the current version of a file.
            get { return (this.blob == null) ? null : this.blob.SnapshotTime; }
        }

        /// <summary>
        /// スナップショットの一覧です。
        /// </summary>
        public List<Blob> Snapshots
        {
            get
            {
                // Only the current version of a file queries storage, and it does so at most once
                // per instance.
                if (!this.isSnapshotsListed && this.blob != null && this.SnapshotTime == null)
                {
                    this.snapshots = ListSnapshotsWithRetry().ToList();
                    this.isSnapshotsListed = true;
                }
                return this.snapshots;
            }
            set
            {
                // Setting even null marks the list as known, so the getter then returns that value
                // without querying.
                this.snapshots = value;
                this.isSnapshotsListed = true;
            }
        }

        /// <summary>
        /// スナップショットがあるかどうかです。
        /// </summary>
        public bool HasSnapshot
        {
            // The first read may list snapshots from storage through Snapshots, with retries.
            get { return this.Snapshots != null && this.Snapshots.Count > 0; }
        }

        /// <summary>
        /// ロックしたユーザの名前です。
        /// </summary>
        public string LockUser
        {
            get { return GetText(KEY_LOCK_USER); }
            set { SetText(KEY_LOCK_USER, value); }
        }

        /// <summary>
        /// ロックしたユーザのIDです。
        /// </summary>
        public string LockUserId
        {
            get { return GetText(KEY_LOCK_USER_ID); }
            set { SetText(KEY_LOCK_USER_ID, value); }
        }

        /// <summary>
        /// ロック日時です。
        /// </summary>
        public DateTime? LockDate
        {
            get { return GetDate(KEY_LOCK_DATE); }
            set { SetDate(KEY_LOCK_DATE, value); }
        }

        /// <summary>
        /// ロックの種類（CloudFileServer.Data.LockTypeの値）です。
        /// </summary>
        public int? LockType
        {
            // A missing key gives null; setting null removes the key.
            get { string value = GetText(KEY_LOCK_TYPE); return (value == null) ? (int?)null : int.Parse(value, CultureInfo.InvariantCulture); }
            set { SetText(KEY_LOCK_TYPE, value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : null); }
        }

        /// <summary>
        /// ロックの種類です。ロックされていない場合はUnlockです。
        /// </summary>
        public CloudFileServer.Data.LockType LockTypeEnum
        {
            // The stored integer is cast straight to the enum, and a missing key means Unlock.
            get { return this.LockType.HasValue ? (CloudFileServer.Data.LockType)this.LockType.Value : CloudFileServer.Data.LockType.Unlock; }
        }

        /// <summary>
        /// コンテンツタイプです。
        /// </summary>
        public string ContentType
        {
            // Changed only in memory here; SetAttributeWithRetry or Upload sends it to storage.
            get { return this.blob.Properties.ContentType; }
            set { this.blob.Properties.ContentType = value; }
        }

        /// <summary>
        /// アップロードに使うアップローダです。
        /// </summary>
        public IBlobUploader Uploader { get; set; }

        /// <summary>
        /// ダウンロードに使うダウンローダです。
        /// </summary>
        public IBlobDownloader Downloader { get; set; }
        #endregion

        #region 属性
        /// <summary>
        /// 存在するかどうかを返す。
        /// </summary>
        public bool ExistsWithRetry()
        {
            // A missing blob gives false rather than an exception.
            return ExecuteWithRetry("Exists", () => this.blob.Exists());
        }

        /// <summary>
        /// プロパティとメタデータを取得する。
        /// </summary>
        public void FetchAttributesWithRetry()
        {
            // Loads the stored properties and metadata into this instance so the getters above
            // have values.
            ExecuteWithRetry("FetchAttributes", () => { this.blob.FetchAttributes(); return true; });
        }

        /// <summary>
        /// メタデータとプロパティを書き込む。
        /// </summary>
        public void SetAttributeWithRetry()
        {
            ExecuteWithRetry("SetAttribute", () =>
            {
                // Metadata is written before properties. A retry reruns both calls, so a partial
                // first attempt is repeated in full.
                this.blob.SetMetadata();
                this.blob.SetProperties();
                return true;
            });
        }
        #endregion

        #region スナップショット
        /// <summary>
        /// スナップショットを作成する。
        /// </summary>
        /// <returns>作成したスナップショットの日時。</returns>
        public string CreateSnapshot()
        {
            try
            {
                // Runs once with no retry; a missing blob surfaces as NotFoundException through
                // CatchException.
                CloudBlockBlob snapshot = this.blob.CreateSnapshot();
                // The service sets the snapshot time on the returned snapshot, so Value is
                // present.
                return FormatSnapshotTime(snapshot.SnapshotTime.Value);
            }
            catch (StorageException err)
            {
                CatchException(err);
                throw;
            }
        }

        /// <summary>
        /// スナップショットの日時の一覧を返す。
        /// </summary>
        public List<string> ListSnapshotTime()
        {
            // Each entry uses the same UTC text format as CreateSnapshot returns, so the two can
            // be compared as strings.
            return ListSnapshotsWithRetry().Select(snapshot => FormatSnapshotTime(snapshot.SnapshotTime.Value)).ToList();
        }

        /// <summary>
        /// スナップショットの一覧を古い順に返す。
        /// </summary>
        public Blob[] ListSnapshotsWithRetry()
        {
            return ExecuteWithRetry("ListSnapshots", () =>
            {
                CloudBlobClient client = StorageAccount.GetInstance().CreateBlobClient(Global.SelectedBackupGenerationStorageAccountName);
                CloudBlobContainer container = client.GetContainerReference(this.ContainerName);
                // The prefix also matches longer names, so only the snapshots of this very name
                // are kept.
                return container.ListBlobs(this.blob.Name, true, BlobListingDetails.Snapshots | BlobListingDetails.Metadata)
                    .OfType<CloudBlockBlob>()
                    .Where(item => item.Name == this.blob.Name && item.SnapshotTime.HasValue)
                    .Select(item => new Blob(item))
                    .ToArray();
            });
        }

        /// <summary>
        /// スナップショットをすべて削除する。最新のファイルは残る。
        /// </summary>
        public void DeleteAllSnapshot()
        {
            try
            {
                // The current blob is kept. A missing blob raises NotFoundException, unlike
                // Delete.
                this.blob.Delete(DeleteSnapshotsOption.DeleteSnapshotsOnly);
            }
            catch (StorageException err)
            {
                CatchException(err);
                throw;
            }
        }

        /// <summary>
        /// 指定した日時のスナップショットの内容に最新のファイルを戻す。
        /// </summary>
        /// <param name="snapshotTime">スナップショットの日時。</param>
        public void RollbackSnapshot(DateTime snapshotTime)
        {
            // new DateTimeOffset takes the offset from the DateTime's Kind: zero for Utc, the
            // local offset for Local or Unspecified. The chosen snapshot, with its metadata, is
            // then copied over the current file of the same name.
            new Blob(this.ContainerName, this.Name, new DateTimeOffset(snapshotTime)).CopyTo(this.ContainerName);
        }

        /// <summary>
        /// このスナップショットの内容で最新のファイルを置き換える。置き換えられる最新のファイルはスナップショットとして残す。
        /// </summary>
        public void UpgradeSnapshot()
        {
            // The current content must be snapshotted before the copy, or it would be overwritten
            // with no version left to return to.
            new Blob(this.ContainerName, this.Name).CreateSnapshot();
            // Copies this instance's version over the current file in the same container.
            CopyTo(this.ContainerName);
        }

        /// <summary>
        /// Snapshot times are written the way the storage service writes them, in UTC with seven
        /// fractional digits.
        /// </summary>
        private static string FormatSnapshotTime(DateTimeOffset snapshotTime)
        {
            // A time with offset +09:00 is moved back nine hours before formatting, and the
            // fraction is always seven digits.
            return snapshotTime.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ", CultureInfo.InvariantCulture);
        }
        #endregion

        #region 操作
        /// <summary>
        /// 指定したコンテナに同じ名前でコピーする。
        /// </summary>
        public void CopyTo(string targetContainerName)
        {
            // Keeps the stored blob name.
            CopyTo(targetContainerName, null);
        }

        /// <summary>
        /// 指定したコンテナに指定した名前でコピーする。メタデータもコピーされる。
        /// </summary>
        /// <param name="targetContainerName">コピー先のコンテナ名。</param>
        /// <param name="newName">コピー先のファイル名。nullの場合は同じ名前。</param>
        public void CopyTo(string targetContainerName, string newName)
        {
            try
            {
                CloudBlobClient client = StorageAccount.GetInstance().CreateBlobClient(Global.SelectedBackupGenerationStorageAccountName);
                // A new name is lower-cased the same way the constructor does, so later lookups by
                // any casing find it.
                CloudBlockBlob target = client.GetContainerReference(targetContainerName).GetBlockBlobReference((newName == null) ? this.blob.Name : newName.ToLower());
                // A snapshot is copied from its own version. With no metadata given, the copy
                // takes the source's metadata.
                target.StartCopy(this.blob);
                // The copy runs on the server; callers go on to snapshot or delete, so it must be
                // finished first.
                while (target.CopyState.Status == CopyStatus.Pending)
                {
                    // Waits ApplicationRetryWaitSecond seconds between polls, e.g. 3 gives 3000
                    // ms. Unlike the retry loop, there is no limit on the number of polls.
                    Thread.Sleep(Settings.Default.ApplicationRetryWaitSecond * 1000);
                    // Refreshes CopyState from storage; without it the loop would keep reading the
                    // first status.
                    target.FetchAttributes();
                }
                if (target.CopyState.Status != CopyStatus.Success)
                {
                    // A failed or aborted copy throws InvalidOperationException with the service's
                    // description. It is not a StorageException, so no 404 conversion applies.
                    throw new InvalidOperationException(target.CopyState.StatusDescription);
                }
            }
            catch (StorageException err)
            {
                CatchException(err);
                throw;
            }
        }

        /// <summary>
        /// 削除する。最新のファイルはスナップショットごと、スナップショットはそれだけを削除する。
        /// </summary>
        /// <remarks>存在しない場合も例外は発生しない。</remarks>
        public virtual void Delete()
        {
            try
            {
                // DeleteIfExists returns false for a missing blob instead of throwing. The current
                // version is removed together with its snapshots; a snapshot removes only itself.
                this.blob.DeleteIfExists(this.SnapshotTime == null ? DeleteSnapshotsOption.IncludeSnapshots : DeleteSnapshotsOption.None);
            }
            catch (StorageException err)
            {
                CatchException(err);
                throw;
            }
        }
        #endregion

        #region ファイル転送
        /// <summary>
        /// Uploaderでファイルをアップロードし、設定済みの属性を書き込む。
        /// </summary>
        /// <param name="sourcePath">アップロードするファイルのパス。</param>
        public virtual void Upload(string sourcePath)
        {
            try
            {
                // The uploader receives the "container/name" path, not this blob reference.
                this.Uploader.Upload(sourcePath, this.FullPath);
            }
            catch (StorageException err)
            {
                CatchException(err);
                throw;
            }
            // Committing the block list replaces the blob with bare properties and no metadata,
            // so the attributes are written again. The old content's MD5 would not match the new
            // content.
            this.blob.Properties.ContentMD5 = null;
            // Attributes set on this instance before Upload are what gets written, so callers set
            // DispName and the others first.
            SetAttributeWithRetry();
        }

        /// <summary>
        /// Downloaderでファイル（スナップショットの場合はそのバージョン）をダウンロードする。
        /// </summary>
        /// <param name="targetPath">保存先のパス。</param>
        public virtual void Download(string targetPath)
        {
            try
            {
                // A null SnapshotTime downloads the current version.
                this.Downloader.Download(this.FullPath, targetPath, this.SnapshotTime);
            }
            catch (StorageException err)
            {
                CatchException(err);
                throw;
            }
        }

        /// <summary>
        /// Downloaderでファイル（スナップショットの場合はそのバージョン）をメモリにダウンロードする。
        /// </summary>
        /// <param name="targetPath">保存先のパス（使われない）。</param>
        public MemoryStream DownloadStream(string targetPath)
        {
            try
            {
                // The returned stream comes from the downloader; this class does not reposition or
                // dispose it.
                return this.Downloader.DownloadStream(this.FullPath, targetPath, this.SnapshotTime);
            }
            catch (StorageException err)
            {
                CatchException(err);
                throw;
            }
        }
        #endregion

        #region 内部処理
        /// <summary>
        /// ストレージの404エラーをNotFoundExceptionにする。その他のエラーの場合は何もしない。
        /// </summary>
        protected void CatchException(StorageException e)
        {
            if (e.RequestInformation != null && e.RequestInformation.HttpStatusCode == (int)HttpStatusCode.NotFound)
            {
                // A container has no Name, so the message falls back to the container name.
                throw new NotFoundException(string.Format(Resources.MsgNotFound, this.Name ?? this.ContainerName), e);
            }
        }

        /// <summary>
        /// Runs the call up to ApplicationRetryCount+1 times, ApplicationRetryWaitSecond apart, as
        /// the tables do. A 404 becomes NotFoundException and is not retried.
        /// </summary>
        private T ExecuteWithRetry<T>(string operationName, Func<T> operation)
        {
            // Counts failed attempts so far and is included in each error log.
            int cnt = 0;
            while (true)
            {
                try
                {
                    try
                    {
                        // Any exception from the call, not only storage errors, leads to a retry.
                        return operation();
                    }
                    catch (StorageException err)
                    {
                        CatchException(err);
                        throw;
                    }
                }
                catch (NotFoundException)
                {
                    // Rethrown before the general handler, so a missing blob is neither logged nor
                    // retried.
                    throw;
                }
                catch (Exception e)
                {
                    Logger.SendErrorLog(e, String.Format("****{0}の{1}処理中エラー（リトライ{2}回目）****", this.FullPath, operationName, cnt));
                    // With ApplicationRetryCount 2, attempts run with cnt 0, 1 and 2, and the
                    // third failure is rethrown: three calls and two waits.
                    if (cnt >= Settings.Default.ApplicationRetryCount) { throw; }

                    // 次のリトライまで待機
                    cnt++;
                    // Example: ApplicationRetryWaitSecond 5 pauses the thread for 5000 ms.
                    Thread.Sleep(Settings.Default.ApplicationRetryWaitSecond * 1000);
                }
            }
        }

        private string GetText(string key)
        {
            string value;
            // A missing key gives null; stored text is unescaped, so "a%20b.txt" reads as "a
            // b.txt".
            return this.blob.Metadata.TryGetValue(key, out value) ? Uri.UnescapeDataString(value) : null;
        }

        private void SetText(string key, string value)
        {
            if (value == null)
            {
                // Removing the key makes the matching getter read null, or 0 for DispSize.
                this.blob.Metadata.Remove(key);
            }
            else
            {
                // Escaping keeps non-ASCII text and spaces within the characters metadata allows.
                this.blob.Metadata[key] = Uri.EscapeDataString(value);
            }
        }

        private DateTime? GetDate(string key)
        {
            string value = GetText(key);
            // RoundtripKind restores the DateTimeKind that the "o" format recorded, so a UTC value
            // reads back as UTC.
            return (value == null) ? (DateTime?)null : DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        private void SetDate(string key, DateTime? value)
        {
            // The "o" round-trip format keeps the full precision and the Kind; null removes the
            // key.
            SetText(key, value.HasValue ? value.Value.ToString("o", CultureInfo.InvariantCulture) : null);
        }
        #endregion
    }
}
