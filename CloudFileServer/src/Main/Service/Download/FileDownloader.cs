/*
 * Downloads one stored file from blob storage to a local path while a modal dialog shows progress.
 * Download starts a worker thread that checks free disk space and then calls DownloadFile, which
 * fetches the blob into a temporary file and decrypts it to the target path. BlobDownloader and
 * Decryptor both write into one shared ProgressData, and a ProgressObserver passes it on to the
 * dialog. DownloadFile only builds an operation-log entity; Download writes that entity to table
 * storage afterwards unless the user canceled. FileDownloaderWithLock wraps the same download in
 * setting and clearing an edit lock stored in the blob's attributes.
 */
using CfsUserEntity;
using NorvaBex.Lib;
using NorvaBex.Lib.MessageBox;
using CloudFileServer.AzureStorage;
using CloudFileServer.AzureStorage.BlobStorage;
using CloudFileServer.AzureStorage.Download;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Lib.Progress;
using CloudFileServer.Main.Service.Crypto;
using CloudFileServer.Main.Service.Dto;
using CloudFileServer.Main.Service.File;
using CloudFileServer.Main.Service.Size;
using CloudFileServer.Properties;
using Microsoft.WindowsAzure.Storage.Table;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;

namespace CloudFileServer.Main.Service.Download
{
    /// <summary>
    /// isCanceled is never reset, so once Cancel has run, any later Download on the same instance
    /// treats its work as canceled.
    /// </summary>
    class FileDownloader : IDownloader
    {
        //コンストラクタで必ず設定
        protected UserDto user;
        protected DrawerDto drawer;
        protected FileDto sourceFile;
        protected string sourceDirPath;
        protected string targetFilePath;
        protected ProgressDialog ui;
        protected ProgressData progress;

        ProgressObserver observer;
        Decryptor decryptor;
        BlobDownloader downloader;
        FileManager fileManager;
        protected SizeManager sizeManager;
        protected LogOperationEntity logEntity;
        private LogBackupOperationEntity logEntityForBackup;

        /// <summary>
        /// Cancel sets this from the dialog's event, and the worker thread checks it between stages
        /// to stop early and skip log writing.
        /// </summary>
        protected bool isCanceled = false;
        /// <summary>
        /// DownloadFile sets this when the file can't be accessed; FileDownloaderWithLock reads it
        /// to decide whether the download counted as done.
        /// </summary>
        protected bool isAccessFailed = false;

        private static string cryptPassword = Global.CryptPassword;

        public FileDownloader(UserDto user, DrawerDto drawer, FileDto sourceFile, string sourceDirPath, string targetFilePath,
            Window progressDialogsOwner = null)
        {
            this.user = user;
            this.drawer = drawer;
            this.sourceFile = sourceFile;
            // An empty or null directory is logged as the root, so "" becomes "/".
            this.sourceDirPath = String.IsNullOrEmpty(sourceDirPath) ? "/" : sourceDirPath;
            this.targetFilePath = targetFilePath;
            this.progress = new ProgressData();

            ui = new ProgressDialog();
            // Cancelling in the dialog runs Cancel, which stops both the transfer and the
            // decryption.
            ui.Canceled += (b, c) => Cancel();
            ui.Title = Resources.MsgBoxCaption;
            // With no explicit owner the dialog is owned by the application's main window.
            if (progressDialogsOwner == null)
            {
                ui.Owner = Application.Current.MainWindow;
            }
            else
            {
                ui.Owner = progressDialogsOwner;
            }

            // The downloader and decryptor share the one progress object and both report to this
            // observer, so both stages drive the same dialog.
            observer = new ProgressObserver(ui);
            decryptor = new Decryptor(progress);
            decryptor.Subscribe(observer);
            downloader = new BlobDownloader(progress);
            downloader.Subscribe(observer);
            fileManager = new FileManager();
            sizeManager = new SizeManager();
        }

        /// <summary>
        /// ブロブダウンロードをキャンセルする
        /// </summary>
        private void Cancel()
        {
            // The flag is set before the transfer is stopped, so the worker sees the cancel when
            // Download or Decrypt returns early.
            isCanceled = true;
            
            // Both are cancelled because the user may cancel during either stage.
            downloader.Cancel();
            decryptor.Cancel();
            progress.SubProcess = Resources.LabelGuideCancelingOnStatusBar;
            UpdateUI();
        }

        /// <summary>
        /// 指定したファイルを指定したディレクトリにダウンロードする
        /// </summary>
        public virtual void Download()
        {
            progress.MainProcess = Resources.LabelGuidePreparingOnStatusBar;
            progress.SubProcess = null;
            UpdateUI();

            // The work runs off the UI thread so that ShowDialog below can block the UI thread and
            // keep the dialog responsive.
            var thread = new System.Threading.Thread(new ThreadStart(() =>
            {
                bool failed = false;
                try
                {
                    long needFreeSpace = sourceFile.Size;
                    // The drive is the text before the first ':', so "D:\work\a.txt" gives "D"; a
                    // file of 100 bytes needs 200 bytes free.
                    sizeManager.CheckLocalAvailableFreeSpace(targetFilePath.Split(':')[0], needFreeSpace*2);

                    DownloadFile();
                    // On success both bars are forced to full; on cancel a partly written target
                    // file is removed.
                    if (!isCanceled)
                    {
                        progress.MainValue = progress.MainMax;
                        progress.SubValue = progress.SubMax;
                        UpdateUI();
                    }
                    else
                    {
                        if (System.IO.File.Exists(targetFilePath))
                            System.IO.File.Delete(targetFilePath);
                    }
                }
                catch (NotFoundException e)
                {
                    // Handled warnings leave failed false, so the dialog is still completed at the
                    // end.
                    CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, e.Message);
                }
                catch (SizeOverException e)
                {
                    CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, e.Message);
                }
                catch (Exception ex)
                {
                    // The dialog is closed here; otherwise the modal ShowDialog on the UI thread
                    // would never return.
                    UpdateUI(() => ui.CloseDialog());

                    Logger.SendErrorLog(ex, "****ダウンロード処理で予期せぬエラー****");
                    failed = true;
                }
                finally
                {
                    try
                    {
                        // Backup mode writes the backup log entity; otherwise the normal one is
                        // written. A canceled download writes neither, and neither does one whose
                        // entity was never built.
                        if (Global.IsBackupMode)
                        {
                            //操作ログ書き込み
                            if (isCanceled == false && logEntityForBackup != null)
                            {
                                var table = new LogBackupOperationTable(null);
                                table.Add(logEntityForBackup);
                            }
                        }
                        else
                        {
                            //操作ログ書き込み
                            if (isCanceled == false && logEntity != null)
                            {
                                var table = new LogOperationTable(null);
                                table.Add(logEntity);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The dialog is closed here too, because failed set to true skips Complete
                        // and ShowDialog would otherwise never return.
                        UpdateUI(() => ui.CloseDialog());

                        Logger.SendErrorLog(ex, "****ダウンロード後の操作ログ書き込み処理で予期せぬエラー****");
                        failed = true;
                    }
                }

                // Complete also follows a handled warning; after an unexpected error the dialog is
                // already closed.
                if (!failed) UpdateUI(() => ui.Complete());
            }));
            // The worker copies the UI thread's cultures so resource strings and formatting match
            // what the user sees.
            thread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            thread.Start();
            // Blocks until the dialog closes, through Complete, CloseDialog or the user.
            ui.ShowDialog();

            // If the worker is still running half a second after the dialog has closed, the
            // download is cancelled rather than left running unseen.
            Thread.Sleep(500);
            if (thread.IsAlive)
                Cancel();
        }

        /// <summary>
        /// ユーザーの選択したファイルをダウンロードする
        /// </summary>
        public void DownloadFile()
        {
            // Files in the dust box are shown and logged under their display name; otherwise the
            // stored name is used.
            var fileName = String.IsNullOrEmpty(sourceFile.DispNameInDustBox) ? sourceFile.Name : sourceFile.DispNameInDustBox;

            progress.MainProcess = Resources.LabelGuideDownloadingOnStatusBar;
            progress.MainValue = 0;
            // The main bar has one step; it is set to full when this method ends.
            progress.MainMax = 1;
            progress.SubProcess = fileName;
            progress.SubValue = 0;
            UpdateUI();

            // Only entries marked as files are fetched; for other entries just the progress is
            // filled in.
            if (sourceFile.IsFile)
            {
                // SnapshotTime selects a blob snapshot when one is set.
                var blob = new Blob(sourceFile.ParentContainerName, sourceFile.Name, sourceFile.SnapshotTime);
                if (blob.ExistsWithRetry())
                {
                    var sw = new Stopwatch();
                    sw.Start();

                    // GetTempFileName creates an empty temporary file, and the finally block
                    // deletes it on every path, including an early return after a cancel.
                    var tempPath = System.IO.Path.GetTempFileName();
                    try
                    {
                        blob.Downloader = downloader;
                        // The encrypted blob is written to the temporary file first; only the
                        // decrypted output goes to targetFilePath.
                        blob.Download(tempPath);
                        // A cancel returns before the log entity is built, so no log is written
                        // for it.
                        if (isCanceled)
                            return;
                        progress.MainProcess = Resources.LabelGuideDecryptingOnStatusBar;
                        UpdateUI();
                        if (isCanceled)
                            return;

                        // Decryption uses the shared password from Global for every file.
                        decryptor.Decrypt(tempPath, targetFilePath, cryptPassword);
                        if (isCanceled)
                            return;
                    }
                    catch (CantAccessFileException e)
                    {
                        // An access failure is shown as a warning and not rethrown, so the log
                        // entity below is still built.
                        isAccessFailed = true;
                        CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, e.Message);
                    }
                    finally
                    {
                        if (sw != null && sw.IsRunning)
                            sw.Stop();
                        System.IO.File.Delete(tempPath);
                    }
                     
                    //処理時間はファイルサイズ大きいと結構かかるので
                    //ダウンロード完了後に操作ログに書き込む
                    if (Global.IsBackupMode)
                    {
                        // The elapsed time is measured across download and decryption. The
                        // dust-box flag is 1 when the file has a delete time and 0 otherwise.
                        AddDownloadFileLogToBackupEntity(sourceDirPath, fileName, (int)sw.ElapsedMilliseconds,
                            sourceFile.DeleteTimeInDustBox.HasValue ? 1 : 0,
                            sourceFile.DeleteTimeInDustBox);
                    }
                    else
                    {
                        AddDownloadFileLogToEntity(sourceDirPath, fileName, (int)sw.ElapsedMilliseconds);
                    }
                }
                else
                {
                    // Thrown to the caller's worker thread, which shows it as a warning.
                    throw new NotFoundException(string.Format(Resources.MsgNotFound, blob.Name));
                }
            }
            // This also completes the main bar for non-file entries, which skip the download.
            progress.MainValue = progress.MainMax;
            UpdateUI();
        }

        /// <summary>
        /// Pushes the current progress values to the dialog through the observer.
        /// </summary>
        protected void UpdateUI()
        {
            observer.OnNext(progress);
        }

        /// <summary>
        /// Runs the action on the dialog's thread. Invoke waits until it has finished, so a worker
        /// calling this continues only after the dialog has been updated.
        /// </summary>
        protected void UpdateUI(Action action)
        {
            if (ui.Dispatcher.CheckAccess())
                action();
            else
                ui.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Only builds the entity and stores it in logEntity; Download writes it. Overridden by
        /// FileDownloaderWithLock to log an edit download instead of a view download.
        /// </summary>
        protected virtual void AddDownloadFileLogToEntity(string directoryPath, string fileName, int operationTime)
        {
            var now = DateTime.Now;

            // A trailing slash is added once, so "/docs" and "/docs/" both give the file path
            // "/docs/a.txt".
            directoryPath = directoryPath.EndsWith("/") ? directoryPath : directoryPath + "/";

            // The partition is the user's company. The row key is a millisecond timestamp in
            // invariant format, then the user id and a new GUID, so two entries in the same
            // millisecond still get distinct keys.
            this.logEntity = new LogOperationEntity
            {
                PartitionKey = this.user.CompanyCode,
                RowKey = now.ToString("yyyy-MM-dd HH:mm:ss.fff", DateTimeFormatInfo.InvariantInfo)
                            + "_" + this.user.Id
                            + "_" + Guid.NewGuid().ToString(),
                CompanyCode = this.user.CompanyCode,
                UserId = this.user.Id,
                UserName = this.user.Name,
                SessionId = this.user.SessionId,
                OperationCode = (int)CloudFileServer.Data.logOperationOperationCode.DownloadFileToView,
                OperationTime = operationTime,
                CabinetCode = this.drawer.CabinetCode,
                DrawerCode = this.drawer.DrawerCode,
                SubDrawerCode = this.drawer.SubDrawerCode,
                FilePath = directoryPath + fileName,
                FileName = fileName,
                LogTimestamp = now
            };
        }


        /// <summary>
        /// Backup-mode version of the log entry; it adds the dust-box flag, the delete time and the
        /// selected backup generation's start time in UTC.
        /// </summary>
        private void AddDownloadFileLogToBackupEntity(string directoryPath, string fileName,
            int operationTime, int dustBoxFlag, DateTime? deleteTime)
        {
            var now = DateTime.Now;

            directoryPath = directoryPath.EndsWith("/") ? directoryPath : directoryPath + "/";

            // When the dust-box flag is 1, the file path starts with the dust box title, so such
            // entries are distinguished from ordinary paths.
            this.logEntityForBackup = new LogBackupOperationEntity
            {
                PartitionKey = this.user.CompanyCode,
                RowKey = now.ToString("yyyy-MM-dd HH:mm:ss.fff", DateTimeFormatInfo.InvariantInfo)
                         + "_" + this.user.Id
                         + "_" + Guid.NewGuid().ToString(),
                CompanyCode = this.user.CompanyCode,
                UserId = this.user.Id,
                UserName = this.user.Name,
                SessionId = this.user.SessionId,
                OperationCode = (int)CloudFileServer.Data.logBackupOperationOperationCode.DownloadFileToView,
                OperationTime = operationTime,
                CabinetCode = this.drawer.CabinetCode,
                DrawerCode = this.drawer.DrawerCode,
                SubDrawerCode = this.drawer.SubDrawerCode,
                FilePath = ((dustBoxFlag == 1) ? Resources.TitleDustBox : "") + directoryPath + fileName,
                FileName = fileName,
                LogTimestamp = now,
                DustBoxFlag = dustBoxFlag,
                DeleteTime = deleteTime,
                BackupStartDateTime = Global.SelectedBackupGenerationInfo.StartDateTime.ToUniversalTime()
            };
        }
    }


    /// <summary>
    /// Download for direct editing: the blob is locked for the user before the download, and the
    /// lock is released again if the user cancels or the download fails.
    /// </summary>
    class FileDownloaderWithLock : FileDownloader
    {
        /// <summary>
        /// Always owned by the main window, because no owner is passed to the base constructor.
        /// </summary>
        public FileDownloaderWithLock(UserDto user, DrawerDto drawer, FileDto sourceFile, string sourceDirPath, string targetFilePath)
            : base(user, drawer, sourceFile, sourceDirPath, targetFilePath)
        {
        }

        /// <summary>
        /// Checks the lock state of the current blob on the UI thread before any dialog is shown; a
        /// missing or locked file only produces a warning.
        /// </summary>
        public override void Download()
        {
            // A null snapshot time addresses the current blob, which is the one that holds the
            // lock attributes.
            var blob = new Blob(sourceFile.ParentContainerName, sourceFile.Name, null);
            if (blob.ExistsWithRetry())
            {
                // Fetches the attributes so LockUser reflects the stored lock state.
                blob.FetchAttributesWithRetry();
            }
            else
            {
                CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, Resources.MsgNotFound, blob.Name);
                return;
            }

            // The download goes ahead only when no user holds the lock.
            if (blob.LockUser == null)
            {
                progress.MainProcess = Resources.LabelGuidePreparingOnStatusBar;
                progress.SubProcess = null;
                UpdateUI();

                var thread = new System.Threading.Thread(new ThreadStart(() =>
                {
                    bool isLocked = false;
                    bool isDownloaded = false;

                    try
                    {
                        long needFreeSpace = sourceFile.Size;
                        // Same free-space check as the base class: twice the file size on the
                        // target drive.
                        sizeManager.CheckLocalAvailableFreeSpace(targetFilePath.Split(':')[0], needFreeSpace*2);

                        // The lock is only taken if the user hasn't cancelled yet; isLocked
                        // records whether this call set it, so only a lock set here is released
                        // later.
                        if (!isCanceled)
                        {
                            blob.LockType = (int)CloudFileServer.Data.LockType.Edit;
                            blob.LockUser = user.Name;
                            blob.LockDate = DateTime.Now;
                            blob.LockUserId = user.Id;
                            // The lock fields are written to the blob's stored attributes, where
                            // other clients see them through LockUser.
                            blob.SetAttributeWithRetry();
                            Logger.SendDebugLog(string.Format("****直接編集（ユーザーID：{0}）****", user.Id),
                                string.Format("{0}のロック取得完了", blob.DispName));
                            isLocked = true;
                        }

                        DownloadFile();
                        // An access failure counts as not downloaded; an exception skips this line
                        // and leaves isDownloaded false. Either way the lock is released in
                        // finally.
                        isDownloaded = !isAccessFailed;
                        Logger.SendDebugLog(string.Format("****直接編集（ユーザーID：{0}）****", user.Id),
                            string.Format("{0}のダウンロード完了", blob.DispName));

                        // A cancel during the download returns from DownloadFile normally, so it
                        // is handled here by deleting any partial target file.
                        if (!isCanceled)
                        {
                            progress.MainValue = progress.MainMax;
                            progress.SubValue = progress.SubMax;
                            UpdateUI();
                        }
                        else
                        {
                            Logger.SendDebugLog(string.Format("****直接編集（ユーザーID：{0}）****", user.Id),
                                string.Format("ユーザー操作により{0}のダウンロードキャンセル", blob.DispName));
                            if (System.IO.File.Exists(targetFilePath))
                                System.IO.File.Delete(targetFilePath);
                        }

                        // Unlike the base class, Complete is called inside try, so after a handled
                        // warning the dialog is completed in the catch blocks.
                        UpdateUI(() => ui.Complete());
                    }
                    catch (NotFoundException e)
                    {
                        CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, e.Message);
                        // The warning is shown first, then the dialog is completed so ShowDialog
                        // returns.
                        UpdateUI(() => ui.Complete());
                    }
                    catch (SizeOverException e)
                    {
                        CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, e.Message);
                        UpdateUI(() => ui.Complete());
                    }
                    catch (Exception ex)
                    {
                        // Unexpected errors close the dialog instead of completing it, and
                        // isDownloaded stays false so the lock is released.
                        UpdateUI(() => ui.CloseDialog());
                        Logger.SendErrorLog(ex, "****ダウンロード処理で予期せぬエラー****");
                    }
                    finally
                    {
                        //操作ログ書き込み
                        try
                        {
                            // Only the normal operation log is written here, whether or not backup
                            // mode is on, and an error writing it is logged without closing the
                            // dialog.
                            if (isCanceled == false && logEntity != null)
                            {
                                var table = new LogOperationTable(null);
                                table.Add(logEntity);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.SendErrorLog(ex, "****ダウンロード後の操作ログ書き込み処理で予期せぬエラー****");
                        }
                        
                        
                        // The lock is released on cancel or failure; after a successful download it
                        // stays set while the user edits the file.
                        if ((isCanceled || !isDownloaded) && isLocked)
                        {
                            // Clearing all lock fields and saving them makes the file editable by
                            // others again.
                            blob.LockType = null;
                            blob.LockUser = null;
                            blob.LockDate = null;
                            blob.LockUserId = null;
                            blob.SetAttributeWithRetry();
                            Logger.SendDebugLog(string.Format("****直接編集（ユーザーID：{0}）****", user.Id),
                                string.Format("{0}のダウンロードキャンセルによりロック解除完了", blob.DispName));
                        }
                    }
                }));
                thread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                thread.Start();

                // Unlike the base class, there is no wait or cancel check after the dialog closes.
                ui.ShowDialog();
            }
            else
            {
                // The warning names the file and the user currently holding the lock.
                CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, Resources.MsgFileEditting, sourceFile.Name, blob.LockUser);
            }
        }

        /// <summary>
        /// Same entity as the base version, but the operation code marks the download as one for
        /// editing.
        /// </summary>
        protected override void AddDownloadFileLogToEntity(string directoryPath, string fileName, int operationTime)
        {
            var now = DateTime.Now;

            directoryPath = directoryPath.EndsWith("/") ? directoryPath : directoryPath + "/";

            this.logEntity = new LogOperationEntity
            {
                PartitionKey = this.user.CompanyCode,
                RowKey = now.ToString("yyyy-MM-dd HH:mm:ss.fff", DateTimeFormatInfo.InvariantInfo)
                         + "_" + this.user.Id
                         + "_" + Guid.NewGuid().ToString(),
                CompanyCode = this.user.CompanyCode,
                UserId = this.user.Id,
                UserName = this.user.Name,
                SessionId = this.user.SessionId,
                OperationCode = (int)CloudFileServer.Data.logOperationOperationCode.DownloadFileToEdit,
                OperationTime = operationTime,
                CabinetCode = this.drawer.CabinetCode,
                DrawerCode = this.drawer.DrawerCode,
                SubDrawerCode = this.drawer.SubDrawerCode,
                FilePath = directoryPath + fileName,
                FileName = fileName,
                LogTimestamp = now
            };
        }
    }
}
