/*
 * Runs an upload on a worker thread while the calling thread shows a modal progress dialog. The
 * worker encrypts each existing source file into a temp file, checks the drawer's quota once, and
 * then calls the abstract Upload(string[], string) that subclasses implement. Subclasses use
 * protected members such as encryptMap, uploader, AddUploadFileLog and AddSizeUpdate. Afterwards,
 * temp files that still exist are deleted, and the collected size update and operation logs are
 * written. A cancel from the dialog sets isCanceled, which the worker checks between steps, and
 * also stops the encryptor and uploader.
 */
using CfsUserEntity;
using NorvaBex.Lib.MessageBox;
using CloudFileServer.AzureStorage.BlobStorage;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.AzureStorage.Upload;
using CloudFileServer.Data;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Lib.Progress;
using CloudFileServer.Main.Crypto;
using CloudFileServer.Main.Service.Dto;
using CloudFileServer.Main.Service.Size;
using CloudFileServer.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;

namespace CloudFileServer.Main.Service.Upload
{
    /// <summary>
    /// ファイルアップロードの基底クラス。
    /// 選択されたファイルを暗号化し、容量を確認してからアップロードし、容量の更新と操作ログの書き込みを行う。
    /// </summary>
    abstract class Uploader : IUploader
    {
        //コンストラクタで必ず設定
        protected UserDto user;
        /// <summary>
        /// Supplies the company and cabinet codes for the quota check, and the keys and codes for
        /// log entries and the size update.
        /// </summary>
        protected DrawerDto drawer;
        /// <summary>
        /// Its Canceled event calls Cancel. UpdateUI(Action) runs work on its dispatcher.
        /// </summary>
        private ProgressDialog ui;
        /// <summary>
        /// A single progress object that Encryptor, BlobUploader and this class all write to.
        /// UpdateUI sends it to the dialog through observer.
        /// </summary>
        protected ProgressData progress;

        /// <summary>
        /// Used as the quota subtraction target, as the first key of containerDirPathMap, and as
        /// the FilePath and RowKey prefix of the size update.
        /// </summary>
        private string targetContainerName;
        private string[] sourcePaths;

        /// <summary>
        /// 同名のファイルを上書きするかどうか
        /// </summary>
        private bool isOverwrite;

        /// <summary>
        /// 上書き前にスナップショットを作成するかどうか
        /// </summary>
        protected bool isCreateSnapshot;

        /// <summary>
        /// Both encryptor and uploader subscribe to it, so the dialog shows whichever step is
        /// running.
        /// </summary>
        ProgressObserver observer;
        Encryptor encryptor;
        protected BlobUploader uploader;
        protected SizeManager sizeManager;

        /// <summary>
        /// アップロード対象ファイルのパスに対する、暗号化したファイルのパス
        /// </summary>
        protected Dictionary<string, string> encryptMap;

        /// <summary>
        /// コンテナに対してのフォルダパス対応リスト
        /// </summary>
        protected Dictionary<string, string> containerDirPathMap;

        /// <summary>
        /// Filled during the run and written with a single Add call in Upload's finally block.
        /// </summary>
        private List<LogOperationEntity> logEntities;
        /// <summary>
        /// Stays null until AddSizeUpdate is first called. If it is still null, no size row is
        /// written.
        /// </summary>
        private SizeUpdateEntity sizeUpdateEntity;

        /// <summary>
        /// Set by Cancel on the dialog's thread. Read by the worker in the Encrypt loop and before
        /// the subclass upload.
        /// </summary>
        protected bool isCanceled = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="user">ユーザ情報</param>
        /// <param name="drawer">引き出し情報</param>
        /// <param name="targetContainerName">アップロード先のコンテナ名</param>
        /// <param name="targetDirectoryPath">アップロード先のフォルダパス</param>
        /// <param name="sourcePaths">アップロード対象ファイルのパス</param>
        /// <param name="isOverwrite">同名のファイルを上書きするかどうか</param>
        /// <param name="isCreateSnapshot">スナップショットの作成が必要かどうか</param>
        public Uploader(UserDto user, DrawerDto drawer, string targetContainerName, string targetDirectoryPath,
            string[] sourcePaths, bool isOverwrite, bool isCreateSnapshot)
        {
            this.user = user;
            this.drawer = drawer;
            this.targetContainerName = targetContainerName;
            this.sourcePaths = sourcePaths;
            this.isOverwrite = isOverwrite;
            this.isCreateSnapshot = isCreateSnapshot;
            this.progress = new ProgressData();

            // The dialog is created here and Application.Current.MainWindow is read, so the
            // constructor has to run on the UI thread.
            ui = new ProgressDialog();
            ui.Canceled += (b, c) => Cancel();
            ui.Title = Resources.MsgBoxCaption;
            ui.Owner = Application.Current.MainWindow;

            observer = new ProgressObserver(ui);
            encryptor = new Encryptor(progress);
            encryptor.Subscribe(observer);
            uploader = new BlobUploader(progress);
            uploader.Subscribe(observer);
            sizeManager = new SizeManager();

            this.encryptMap = new Dictionary<string, string>();
            this.containerDirPathMap = new Dictionary<string, string>();
            // A null or empty folder becomes the root. For example, container "c1" with "" maps to
            // "/".
            this.containerDirPathMap.Add(targetContainerName, String.IsNullOrEmpty(targetDirectoryPath) ? "/" : targetDirectoryPath);
            this.logEntities = new List<LogOperationEntity>();
        }

        /// <summary>
        /// アップロードをキャンセルする
        /// </summary>
        private void Cancel()
        {
            // The flag is set before the encryptor and uploader are stopped. This way the worker's
            // checks see it even while those calls are still returning.
            isCanceled = true;

            uploader.Cancel();
            encryptor.Cancel();
            progress.SubProcess = Resources.LabelGuideCancelingOnStatusBar;
            UpdateUI();
        }

        /// <summary>
        /// 指定したファイルを暗号化してアップロードする
        /// </summary>
        public void Upload()
        {
            progress.MainProcess = Resources.LabelGuidePreparingOnStatusBar;
            progress.SubProcess = null;
            progress.MainValue = 0;
            // Counts every source path, including missing files that Encrypt later skips.
            progress.MainMax = sourcePaths.Length;
            UpdateUI();

            var thread = new System.Threading.Thread(new ThreadStart(() =>
            {
                // True only after an unexpected error. Those handlers close the dialog themselves,
                // so Complete is skipped.
                bool failed = false;
                try
                {
                    try
                    {
                        // Encryption runs first so that the quota is checked against encrypted
                        // sizes rather than source sizes.
                        long additionSize = Encrypt(sourcePaths);
                        // The quota is checked once for all files before anything is uploaded.
                        // Files that replace blobs of the same name free the old blobs' size.
                        long subtractionSize = isOverwrite ? sizeManager.GetSubtractionFileSize(sourcePaths, targetContainerName) : 0;
                        sizeManager.CheckLimitSize(drawer.CompanyCode, drawer.CabinetCode, additionSize, subtractionSize);

                        // A cancel during encryption still lets the quota check run, but the
                        // subclass upload is skipped.
                        if (!isCanceled)
                        {
                            Upload(sourcePaths, targetContainerName);
                        }
                    }
                    catch (NotFoundException e)
                    {
                        // Not-found and over-quota errors only show a warning. failed stays false,
                        // so the dialog still receives Complete afterwards.
                        CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, e.Message);
                    }
                    catch (SizeOverException e)
                    {
                        CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, e.Message);
                    }
                    catch (Exception ex)
                    {
                        // Closing the dialog releases the ShowDialog call on the calling thread.
                        UpdateUI(() => ui.CloseDialog());

                        Logger.SendErrorLog(ex, "****アップロード処理で予期せぬエラー****");
                        failed = true;
                    }
                }
                finally
                {
                    // Encrypted files that were not uploaded (skipped, cancelled or failed) are
                    // removed here.
                    foreach (string encryptFile in encryptMap.Values)
                    {
                        // Path.GetTempFileName creates the file, so entries whose encryption never
                        // finished still exist and are removed here too.
                        if (System.IO.File.Exists(encryptFile))
                            System.IO.File.Delete(encryptFile);
                    }

                    // ストレージ容量と操作ログを書き込む
                    try
                    {
                        // Runs even after a cancel or an error, so whatever the subclass recorded
                        // before stopping is still saved.
                        if (sizeUpdateEntity != null)
                        {
                            // The size row goes to the storage account of the selected backup
                            // generation.
                            var sizeUpdateTable = new SizeUpdateTable(Global.SelectedBackupGenerationStorageAccountName);
                            sizeUpdateTable.Add(sizeUpdateEntity);
                        }
                        if (logEntities.Count > 0)
                        {
                            var logOperationTable = new LogOperationTable(null);
                            logOperationTable.Add(logEntities);
                        }
                    }
                    catch (Exception ex)
                    {
                        UpdateUI(() => ui.CloseDialog());

                        Logger.SendErrorLog(ex, "****アップロード後の容量更新・操作ログ書き込み処理で予期せぬエラー****");
                        failed = true;
                    }
                }

                // Reached only when neither try block hit an unexpected error.
                if (!failed) UpdateUI(() => ui.Complete());
            }));
            // The worker copies the caller's cultures, so Resources strings and formatting on the
            // worker match the UI language.
            thread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            thread.Start();
            // Blocks until the dialog closes, either through Complete, through CloseDialog, or by
            // the user.
            ui.ShowDialog();

            // The worker is not joined. If it is still running 500 ms after the dialog closes, it
            // is cancelled, and this method can return while the worker is still finishing.
            Thread.Sleep(500);
            if (thread.IsAlive)
                Cancel();
        }

        /// <summary>
        /// ファイルをアップロードする
        /// </summary>
        /// <param name="sourcePaths">アップロード対象ファイルのパス</param>
        /// <param name="targetContainerName">アップロード先のコンテナ名</param>
        public abstract void Upload(string[] sourcePaths, string targetContainerName);

        /// <summary>
        /// 存在するファイルを一時ファイルに暗号化し、encryptMapに登録する
        /// </summary>
        /// <returns>暗号化したファイルの合計サイズ</returns>
        private long Encrypt(string[] sourcePaths)
        {
            // Returns the sum of the encrypted file sizes. Missing sources add nothing, and a
            // cancel stops the loop and returns the partial total. For example, two files that
            // encrypt to 1,000 and 2,048 bytes give 3,048.
            long totalSize = 0;
            foreach (string sourcePath in sourcePaths)
            {
                if (isCanceled) break;
                if (!System.IO.File.Exists(sourcePath)) continue;

                // Shows the current file name in the dialog while it is being encrypted.
                progress.MainProcess = System.IO.Path.GetFileName(sourcePath);
                UpdateUI();

                // The file is registered before it is written, so that it is removed even if the
                // encryption fails.
                string encryptFile = System.IO.Path.GetTempFileName();
                encryptMap[sourcePath] = encryptFile;
                encryptor.Encrypt(sourcePath, encryptFile, Global.CryptPassword);
                // The size is read from the encrypted temp file, not from the source.
                totalSize += new FileInfo(encryptFile).Length;
            }
            return totalSize;
        }

        /// <summary>
        /// Can be called from the worker thread, because delivery to the dialog goes through the
        /// observer.
        /// </summary>
        protected void UpdateUI()
        {
            observer.OnNext(progress);
        }

        private void UpdateUI(Action action)
        {
            // Runs the action directly when already on the dialog's thread. Otherwise Invoke
            // blocks the worker until the dispatcher has run it.
            if (ui.Dispatcher.CheckAccess())
                action();
            else
                ui.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// ファイル名の拡張子からコンテンツタイプを返す
        /// </summary>
        protected string GetContentType(string path)
        {
            return new CloudFileServer.Lib.FileManager(path).GetContentType();
        }

        /// <summary>
        /// ファイルアップロード完了後のログを登録するリストに追加する
        /// </summary>
        /// <param name="directoryPath">アップロード先のフォルダパス</param>
        /// <param name="fileName">ファイル名</param>
        /// <param name="operationCode">操作コード</param>
        /// <param name="operationTime">操作時間</param>
        /// <param name="logTimestamp">操作日時</param>
        protected void AddUploadFileLog(string directoryPath, string fileName, logOperationOperationCode operationCode, int operationTime, DateTime logTimestamp)
        {
            // Adds the missing slash before joining. "/a" with "x.txt" gives "/a/x.txt", and "/"
            // gives "/x.txt".
            directoryPath = directoryPath.EndsWith("/") ? directoryPath : directoryPath + "/";

            // The RowKey starts with an invariant "yyyy-MM-dd HH:mm:ss.fff" timestamp, so keys
            // within a company partition sort by time. The user id and a new GUID keep keys
            // distinct even when they share the same millisecond.
            LogOperationEntity logEntity = new LogOperationEntity
            {
                PartitionKey = this.user.CompanyCode,
                RowKey = logTimestamp.ToString("yyyy-MM-dd HH:mm:ss.fff", DateTimeFormatInfo.InvariantInfo)
                            + "_" + this.user.Id
                            + "_" + Guid.NewGuid().ToString(),
                CompanyCode = this.user.CompanyCode,
                UserId = this.user.Id,
                UserName = this.user.Name,
                SessionId = this.user.SessionId,
                OperationCode = (int)operationCode,
                OperationTime = operationTime,
                CabinetCode = this.drawer.CabinetCode,
                DrawerCode = this.drawer.DrawerCode,
                SubDrawerCode = this.drawer.SubDrawerCode,
                FilePath = directoryPath + fileName,
                FileName = fileName,
                LogTimestamp = logTimestamp
            };
            // Only queued here; the entries are written in Upload's finally block.
            this.logEntities.Add(logEntity);
        }

        /// <summary>
        /// サイズ更新情報を登録する
        /// </summary>
        /// <param name="oldFileSize">元ファイルのサイズ</param>
        /// <param name="newFileSize">新ファイルのサイズ</param>
        /// <param name="fileCount">ファイル増減数</param>
        protected void AddSizeUpdate(long oldFileSize, long newFileSize, int fileCount)
        {
            // All files of one run go to one drawer, so the sizes and counts are added up on one
            // entity.
            if (this.sizeUpdateEntity == null)
            {
                DateTime now = DateTime.Now;
                // The first call stores its arguments as they are. For example, calls of (0, 100,
                // 1) and then (50, 80, 0) leave OldFileSize 50, NewFileSize 180 and FileCount 1.
                this.sizeUpdateEntity = new SizeUpdateEntity()
                {
                    PartitionKey = this.drawer.UniqueKey,
                    RowKey = this.targetContainerName + now.ToString("_yyyyMMddhhmmssfff", DateTimeFormatInfo.InvariantInfo) + "_" + Guid.NewGuid().ToString(),
                    Timestamp = now,
                    CompanyCode = this.drawer.CompanyCode,
                    CabinetCode = this.drawer.CabinetCode,
                    DrawerCode = this.drawer.DrawerCode,
                    SubDrawerCode = this.drawer.SubDrawerCode,
                    FilePath = this.targetContainerName,
                    OldFileSize = oldFileSize,
                    NewFileSize = newFileSize,
                    FileCount = fileCount
                };
            }
            else
            {
                this.sizeUpdateEntity.OldFileSize += oldFileSize;
                this.sizeUpdateEntity.NewFileSize += newFileSize;
                this.sizeUpdateEntity.FileCount += fileCount;
            }
        }
    }
}
