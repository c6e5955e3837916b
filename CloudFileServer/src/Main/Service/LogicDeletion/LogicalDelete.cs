/*
 * Moves the selected files and folders into a per-drawer dust box container instead of removing
 * them outright, on a worker thread while a modal progress dialog holds the calling thread.
 * Delete() captures one delete time, starts the worker and shows the dialog. The worker creates
 * the dust box container and walks the items. A file is copied with its snapshots under a new
 * GUID, recorded in the dust box table and then deleted. A folder's path-info rows are removed
 * recursively, its directory row is re-parented to the dust box and a dust box row is added.
 * Operation-log entities collect in a list and are written in one batch when the worker ends.
 * Cancelling sets a flag that is checked only between items.
 */
using System;
using System.Collections.Generic;
using CfsUserEntity;
using CloudFileServer.AzureStorage.BlobStorage;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Data;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Lib.Progress;
using CloudFileServer.Main.Service.Dto;
using CloudFileServer.Main.Service.File;
using CloudFileServer.Properties;
using NorvaBex.Lib.MessageBox;
using System.Windows;
using System.Threading;
using System.Diagnostics;
using System.Linq;
using Microsoft.WindowsAzure.Storage.Table;

namespace CloudFileServer.Main.Service.LogicDeletion
{
    /// <summary>
    /// Each instance holds one deletion job: the constructor fixes the targets and the context, and
    /// Delete runs the job.
    /// </summary>
    class LogicalDelete : ILogicalDelete
    {
        /// <summary>
        /// ユーザ情報
        /// </summary>
        private UserDto user;

        /// <summary>
        /// 引き出し情報
        /// </summary>
        private DrawerDto drawer;

        /// <summary>
        /// 削除対象のファイル・ディレクトリ情報
        /// </summary>
        private List<FileDto> sourceFiles;

        /// <summary>
        /// 親ディレクトリパス
        /// </summary>
        private string parentDirPath;

        /// <summary>
        /// コンテナパス
        /// </summary>
        private string containerPath;

        /// <summary>
        /// UI
        /// </summary>
        private ProgressDialog ui;

        /// <summary>
        /// ファイルマネージャ
        /// </summary>
        private FileManager fileManager;

        /// <summary>
        /// ログ登録用エンティティリスト
        /// </summary>
        private List<LogOperationEntity> logEntities;

        /// <summary>
        /// 中止フラグ
        /// </summary>
        private bool isCanceled;

        /// <summary>
        /// 削除日時
        /// </summary>
        private DateTime deleteTime;

        /// <summary>
        /// ダストボックスのコンテナ名
        /// </summary>
        private string dustBoxContainerName;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="user">ユーザー情報</param>
        /// <param name="sourceDrawer">引き出し情報</param>
        /// <param name="sourceFiles">削除対象のファイル情報</param>
        /// <param name="parentDirPath">親ディレクトリパス</param>
        /// <param name="containerPath">コンテナパス</param>
        /// <param name="progressDialogsOwner">プログレスダイアログの親ウィンドウ</param>
        public LogicalDelete(UserDto user, DrawerDto sourceDrawer, List<FileDto> sourceFiles, string parentDirPath, string containerPath, Window progressDialogsOwner = null)
        {
            this.user = user;
            this.drawer = sourceDrawer;
            this.sourceFiles = sourceFiles;
            this.parentDirPath = parentDirPath;
            this.containerPath = containerPath;
            this.ui = new ProgressDialog();
            // The dialog's cancel only raises the flag; the item being processed still finishes
            // before the loop stops.
            this.ui.Canceled += (b, c) => { this.Cancel(); };
            this.ui.Title = Resources.MsgBoxCaption;
            // With no owner passed in, the dialog is owned by the application's main window.
            if (progressDialogsOwner == null)
            {
                this.ui.Owner = Application.Current.MainWindow;
            }
            else
            {
                this.ui.Owner = progressDialogsOwner;
            }
            this.fileManager = new FileManager();
            this.logEntities = new List<LogOperationEntity>();
        }

        // 中止
        private void Cancel()
        {
            this.isCanceled = true;
            // Runs on the dialog's thread because it is raised by the dialog or called after
            // ShowDialog returns; the worker thread reads the flag.
            this.UpdateUI(() => this.ui.SubProcess = Resources.LabelGuideCancelingOnStatusBar);
        }

        /// <summary>
        /// 論理削除を行う
        /// </summary>
        public void Delete()
        {
            // Delete is called on the dialog's UI thread, so UpdateUI runs this action directly
            // before the worker exists.
            this.UpdateUI(() =>
            {
                this.ui.MainProcess = Resources.LabelGuidePreparingOnStatusBar;
                this.ui.SubProcess = null;
            });

            // Taken once for the whole run, so every dust box row from this call shares the same
            // DeleteTime and row-key timestamp.
            this.deleteTime = DateTime.Now;

            var logicalDeleteThread = new Thread(() =>
            {
                var failed = false;
                try
                {
                    // The maximum counts every entry, including parent-directory entries that are
                    // skipped; each loop pass adds exactly one.
                    this.UpdateUI(() => this.ui.MainMax = this.sourceFiles.Count);
                    // Must run before any item, because files are copied into dustBoxContainerName
                    // and folders are re-parented to it.
                    this.CreateDustBoxContainer();
                    // 削除処理
                    this.Delete(this.sourceFiles);
                    // This is also reached after a cancel, because the loop just returns; the bars
                    // are then filled although items remain.
                    this.UpdateUI(() =>
                    {
                        this.ui.MainValue = this.ui.MainMax;
                        this.ui.SubValue = this.ui.SubMax;
                        this.ui.SubProcess = null;
                    });
                }
                catch (NotFoundException ex)
                {
                    // A missing item ends the whole run. Items already moved stay in the dust box,
                    // their log entries are still written below, and failed stays false, so the
                    // dialog completes normally.
                    CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, ex.Message);
                }
                catch (Exception ex)
                {
                    // The dialog is closed so that ShowDialog returns. Otherwise
                    // the UI thread would stay blocked behind the modal dialog.
                    this.UpdateUI(() => this.ui.CloseDialog());
                    // failed keeps Complete from being called on a dialog that has already been
                    // closed.
                    Logger.SendErrorLog(ex, "****論理削除処理で予期せぬエラー****");
                    failed = true;
                }
                finally
                {
                    try
                    {
                        // Runs after success, cancel, not-found and unexpected errors alike, so
                        // every item that was moved before a stop still gets its log row.
                        if (this.logEntities != null && this.logEntities.Count > 0)
                        {
                            var logTable = new LogOperationTable();
                            logTable.Add(this.logEntities);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while writing the log is handled like a failed deletion: the
                        // dialog closes and Complete is skipped.
                        this.UpdateUI(() => this.ui.CloseDialog());
                        Logger.SendErrorLog(ex, "****論理削除後の操作ログ書き込み処理で予期せぬエラー****");
                        failed = true;
                    }
                }
                // This is reached after a completed, cancelled or not-found run. It is not reached
                // when an unexpected error occurs.
                if (!failed) this.UpdateUI(() => this.ui.Complete());
            });

            // Copies the caller's cultures so that Resources strings looked up on the worker use
            // the same language as the UI.
            logicalDeleteThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            logicalDeleteThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

            // 処理開始
            logicalDeleteThread.Start();

            // UI表示
            this.ui.ShowDialog();

            // When the dialog closes while the worker still runs, the flag stops the worker after
            // its current item; Delete returns without waiting for it.
            if (logicalDeleteThread.IsAlive) this.Cancel();
        }

        // ダストボックスコンテナ作成処理
        private void CreateDustBoxContainer()
        {
            // The name is MDustBoxTable.CONTAINER_PREFIX followed by the drawer's container name,
            // so each drawer has one dust box that later runs reuse.
            this.dustBoxContainerName = MDustBoxTable.CONTAINER_PREFIX + drawer.ContainerName;
            var dustBoxContainer = new BlobContainer(this.dustBoxContainerName);
            dustBoxContainer.CreateIfNotExist();
        }

        /// <summary>
        /// 削除処理
        /// </summary>
        /// <param name="sourceFiles">削除対象のファイル・ディレクトリ情報</param>
        private void Delete(List<FileDto> sourceFiles)
        {
            // Progress model: the main bar counts items, and the sub bar counts steps within one
            // item and is resized by DeleteFile and DeleteFolder.
            this.UpdateUI(() => this.ui.MainProcess = Resources.LabelGuideDeletingOnStatusBar);

            foreach (var sourceFile in sourceFiles)
            {
                // The cancel flag is checked only here, once per item.
                if (this.isCanceled) return;

                // Entries flagged IsParentDir match neither branch; they are skipped but still
                // advance the main bar.
                if (sourceFile.IsFile)
                {
                    this.UpdateUI(() => this.ui.SubProcess = sourceFile.Name);
                    this.DeleteFile(sourceFile);
                }
                else if (!sourceFile.IsParentDir)
                {
                    this.UpdateUI(() => this.ui.SubProcess = sourceFile.Name);
                    this.DeleteFolder(sourceFile);
                }
                this.UpdateUI(() =>
                {
                    // The sub bar is forced full whatever path the item took, including a locked
                    // file that was skipped.
                    this.ui.SubValue = this.ui.SubMax;
                    this.ui.MainValue = this.ui.MainValue + 1;
                });
            }
        }

        /// <summary>
        /// 削除処理（ファイル）
        /// </summary>
        /// <param name="sourceFile">削除対象のファイル情報</param>
        private void DeleteFile(FileDto sourceFile)
        {
            // Three steps: copied to the dust box (1), dust box row added (2), original handled
            // (3).
            this.UpdateUI(() => this.ui.SubMax = 3f);
            var sourceBlob = new Blob(sourceFile.ParentContainerName, sourceFile.Name);
            // A missing blob throws NotFoundException, which stops the remaining items in the
            // worker.
            if (sourceBlob.ExistsWithRetry())
            {
                sourceBlob.FetchAttributesWithRetry();
                // A locked file is skipped with a warning rather than an error: it is not copied,
                // gets no log entry, and the run goes on.
                if (sourceBlob.LockUser == null)
                {
                    // 削除処理時間計測
                    var sw = new Stopwatch();
                    sw.Start();
                    try
                    {
                        // One GUID names the copy in the dust box. Each snapshot is copied onto
                        // that name and then snapshotted before the next one; the live blob is
                        // copied last. With two snapshots, the dust box blob ends up with two
                        // snapshots taken in the order of Snapshots, and the current content is on
                        // top.
                        var guid = Guid.NewGuid().ToString();
                        if (sourceFile.HasSnapshot)
                        {
                            // スナップショットをダストボックスコンテナへコピー
                            foreach (FileDto snapshotFile in sourceFile.Snapshots)
                            {
                                var sourceSnapshotBlob = new Blob(snapshotFile.ParentContainerName, snapshotFile.Name, snapshotFile.SnapshotTime);
                                sourceSnapshotBlob.CopyTo(this.dustBoxContainerName, guid);
                                var destinationSnapshotBlob = new Blob(this.dustBoxContainerName, guid);
                                destinationSnapshotBlob.CreateSnapshot();
                            }
                        }
                        //ダストボックスコンテナへコピー
                        sourceBlob.CopyTo(this.dustBoxContainerName, guid);

                        // Step 1 is reported only after the live content has been copied.
                        this.UpdateUI(() => this.ui.SubValue = 1);

                        // メタデータファイル管理テーブルへの登録処理(Dtoをエンティティに詰め替える)
                        var mDustBoxEntity = new MDustBoxEntity()
                        {
                            PartitionKey = this.drawer.UniqueKey,
                            RowKey = sourceFile.Name + "_" + this.deleteTime.ToString("yyyyMMddHHmmssfff", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_" + System.Guid.NewGuid().ToString(),
                            Timestamp = this.deleteTime,
                            CompanyCode = sourceFile.CompanyCode,
                            CabinetCode = sourceFile.CabinetCode,
                            DrawerCode = this.drawer.DrawerCode,
                            SubDrawerCode = this.drawer.SubDrawerCode,
                            ContainerName = this.dustBoxContainerName,
                            OriginalParentDirectoryPath = this.parentDirPath,
                            OriginalContainerPath = this.containerPath,
                            FileName = sourceFile.Name,
                            FileNameInDustBox = guid,
                            UserId = this.user.Id,
                            DeleteTime = this.deleteTime,
                            HasSnapshot = sourceFile.HasSnapshot,
                        };
                        // The row key is the file name, deleteTime as 17 invariant digits down to
                        // milliseconds, and a second new GUID, so the same name deleted twice in
                        // one run gets distinct rows. FileNameInDustBox holds the copy's GUID,
                        // which links the row to the blob.
                        var dustBoxTable = new MDustBoxTable(Global.SelectedBackupGenerationStorageAccountName);
                        dustBoxTable.Add(mDustBoxEntity);

                        // The original blob is deleted only after the copy and the table row have
                        // succeeded; if either throws, the original is left where it was.
                        this.UpdateUI(() => this.ui.SubValue = 2);

                        //ファイル本体を削除
                        sourceBlob.Delete();
                    }
                    finally
                    {
                        // The stopwatch is stopped even on failure, but the log entry below is
                        // added only when the try block completed.
                        if (sw != null && sw.IsRunning) sw.Stop();
                    }
                    // 操作ログ書き込み処理
                    this.AddLogicalDeleteFileLogToList(this.parentDirPath, sourceFile.Name, (int)sw.ElapsedMilliseconds);
                }
                else
                {
                    // The warning names the blob's display name and the user who holds the lock.
                    CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, Resources.MsgFileEditting, sourceBlob.DispName, sourceBlob.LockUser);
                }
                this.UpdateUI(() => this.ui.SubValue = 3);
            }
            else
            {
                // Thrown outside the try block, so no stopwatch or log entry is involved.
                throw new NotFoundException(string.Format(Resources.MsgNotFound, sourceBlob.Name));
            }
        }

        /// <summary>
        /// 削除処理（フォルダ）
        /// </summary>
        /// <param name="sourceFolder">削除対象のフォルダ情報</param>
        public void DeleteFolder(FileDto sourceFolder)
        {
            // Two steps: directory row moved (1), then dust box row added and logged (2).
            this.UpdateUI(() => this.ui.SubMax = 2f);
            var mDirTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
            // Looks up directory rows in this drawer whose parent container and folder name match
            // the folder that was selected.
            var mDirs = mDirTable.SearchByPartitionKeyAndParentContainerNameAndFolderName(
                this.drawer.CompanyCode,
                this.drawer.CabinetCode,
                this.drawer.DrawerCode,
                this.drawer.SubDrawerCode,
                sourceFolder.ParentContainerName,
                sourceFolder.Name);
            // No matching row means the folder is treated as missing, and the run stops.
            if (mDirs.Count > 0)
            {
                // 削除処理時間計測
                var sw = new Stopwatch();
                sw.Start();
                try
                {
                    // Only the first match is moved when several rows match.
                    var oldMDir = mDirs.FirstOrDefault();
                    mDirTable.newCloudTable(Global.SelectedBackupGenerationStorageAccountName);

                    // フォルダパス作成
                    var folderPath = ":"
                        + (this.drawer.SubDrawerCode != null ? this.drawer.DrawerName + "_" + this.drawer.SubDrawerName : this.drawer.DrawerName)
                        + this.parentDirPath;
                    // Builds the path-info key of the parent directory. With drawer "Docs", no sub
                    // drawer and parentDirPath "/a/b/", the value goes ":Docs/a/b/" → ":Docs:a:b:"
                    // → ":Docs:a:b". With a sub drawer code set, the segment is drawer name, "_",
                    // sub drawer name.
                    folderPath = folderPath.Replace('/', ':');
                    // Drops one trailing colon, so at the root, where parentDirPath is "/", the
                    // key is just ":Docs".
                    if (folderPath.LastIndexOf(':') == folderPath.Length - 1)
                    {
                        folderPath = folderPath.Substring(0, folderPath.Length - 1);
                    }

                    // Mpathinfoテーブル削除処理(再帰)
                    this.DeleteMPathInfo(oldMDir, folderPath);

                    // 親コンテナパス変更
                    oldMDir.ParentContainerName = this.dustBoxContainerName;

                    // Mdir更新
                    mDirTable.Update(oldMDir);

                    // By this point the path-info rows for the whole subtree are gone and the
                    // folder's row points at the dust box container. Child rows still point at the
                    // folder's own container, so the subtree stays attached beneath it.
                    this.UpdateUI(() => this.ui.SubValue = 1);

                    // ダストボックスのMdustboxテーブル登録
                    // Dtoをエンティティに詰め替える
                    var mDustBoxEntity = new MDustBoxEntity()
                    {
                        PartitionKey = this.drawer.UniqueKey,
                        RowKey = sourceFolder.Name + "_" + deleteTime.ToString("yyyyMMddHHmmssfff", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_" + System.Guid.NewGuid().ToString(),
                        Timestamp = this.deleteTime,
                        CompanyCode = sourceFolder.CompanyCode,
                        CabinetCode = sourceFolder.CabinetCode,
                        DrawerCode = this.drawer.DrawerCode,
                        SubDrawerCode = this.drawer.SubDrawerCode,
                        ContainerName = this.dustBoxContainerName,
                        OriginalParentDirectoryPath = this.parentDirPath,
                        OriginalContainerPath = this.containerPath,
                        DirectoryName = sourceFolder.Name,
                        FileNameInDustBox = Guid.NewGuid().ToString(),
                        UserId = this.user.Id,
                        DeleteTime = this.deleteTime,
                        DirectoryContainerName = sourceFolder.ContainerName
                    };
                    // Folder rows fill DirectoryName and DirectoryContainerName in place of
                    // FileName. FileNameInDustBox is a fresh GUID because no blob is copied for a
                    // folder.
                    var mDustBoxTable = new MDustBoxTable(Global.SelectedBackupGenerationStorageAccountName);
                    mDustBoxTable.Add(mDustBoxEntity);
                }
                catch (System.Data.Services.Client.DataServiceRequestException ex)
                {
                    // A table request failure anywhere in the try block is reported as not found
                    // and ends the run; steps that completed before it remain applied, and other
                    // exception types pass through unchanged.
                    throw new NotFoundException(string.Format(Resources.MsgNotFound, sourceFolder.Name), ex);
                }
                finally
                {
                    if (sw != null && sw.IsRunning) sw.Stop();
                }
                // 操作ログ書き込み処理
                var parentPath = this.parentDirPath.EndsWith("/") ? this.parentDirPath : this.parentDirPath + "/";
                this.AddLogicalDeleteFolderLogToList(parentPath + sourceFolder.Name, sourceFolder.Name, (int)sw.ElapsedMilliseconds);
                this.UpdateUI(() => this.ui.SubValue = 2);
            }
            else
            {
                throw new NotFoundException(string.Format(Resources.MsgNotFound, sourceFolder.Name));
            }
        }

        /// <summary>
        /// UI更新
        /// </summary>
        /// <param name="action">アクション</param>
        private void UpdateUI(Action action)
        {
            // On the dialog's thread the action runs directly. From the worker, Invoke blocks
            // until the UI thread has run it, so progress updates stay in order with the work.
            if (this.ui.Dispatcher.CheckAccess()) action();
            else this.ui.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// 論理削除処理（ファイル）のログ情報
        /// </summary>
        /// <param name="directoryPath">パス</param>
        /// <param name="fileName">ファイル名</param>
        /// <param name="operationTime">処理時間(ミリ秒)</param>
        private void AddLogicalDeleteFileLogToList(string directoryPath, string fileName, int operationTime)
        {
            // Each entry gets its own log time, separate from the run's shared deleteTime.
            var logTime = DateTime.Now;
            // Ensures a single slash between directory and file, e.g. "/a" and "f.txt" give
            // FilePath "/a/f.txt".
            directoryPath = directoryPath.EndsWith("/") ? directoryPath : directoryPath + "/";

            // Partitioned by company. The row key starts with a fixed-width invariant timestamp,
            // so rows sort by log time, followed by the user id and a GUID that keeps
            // same-millisecond entries distinct.
            LogOperationEntity entity = new LogOperationEntity()
            {
                PartitionKey = this.user.CompanyCode,
                RowKey = logTime.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_" + this.user.Id + "_" + System.Guid.NewGuid().ToString(),
                CompanyCode = this.user.CompanyCode,
                UserId = this.user.Id,
                UserName = this.user.Name,
                SessionId = this.user.SessionId,
                OperationCode = (int)logOperationOperationCode.LogicalDeleteFile,
                OperationTime = operationTime,
                CabinetCode = this.drawer.CabinetCode,
                DrawerCode = this.drawer.DrawerCode,
                SubDrawerCode = this.drawer.SubDrawerCode,
                FilePath = directoryPath + fileName,
                FileName = fileName,
                LogTimestamp = logTime
            };

            // Entries are only held here; the worker writes them in one call from Delete's finally
            // block.
            this.logEntities.Add(entity);
        }

        /// <summary>
        /// 論理削除処理（フォルダ）のログ情報
        /// </summary>
        /// <param name="directoryPath">パス</param>
        /// <param name="dirName">ディレクトリ名</param>
        /// <param name="operationTime">処理時間(ミリ秒)</param>
        private void AddLogicalDeleteFolderLogToList(string directoryPath, string dirName, int operationTime)
        {
            var logTime = DateTime.Now;
            // For folders, DirectoryPath is the folder's own path with a trailing slash, e.g.
            // "/a/x/", not the path of its parent.
            directoryPath = directoryPath.EndsWith("/") ? directoryPath : directoryPath + "/";

            LogOperationEntity entity = new LogOperationEntity()
            {
                PartitionKey = this.user.CompanyCode,
                RowKey = logTime.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_" + this.user.Id + "_" + System.Guid.NewGuid().ToString(),
                CompanyCode = this.user.CompanyCode,
                UserId = this.user.Id,
                UserName = this.user.Name,
                SessionId = this.user.SessionId,
                OperationCode = (int)logOperationOperationCode.LogicalDeleteFolder,
                OperationTime = operationTime,
                CabinetCode = this.drawer.CabinetCode,
                DrawerCode = this.drawer.DrawerCode,
                SubDrawerCode = this.drawer.SubDrawerCode,
                DirectoryPath = directoryPath,
                FileName = dirName,
                LogTimestamp = logTime
            };

            // Held in the same list as file entries and written in the same batch.
            this.logEntities.Add(entity);
        }

        /// <summary>
        /// Mpathinfoテーブルからパス情報削除を行う
        /// </summary>
        /// <param name="dir">削除対象のディレクトリ</param>
        /// <param name="folderPath">現在のフォルダパス</param>
        private void DeleteMPathInfo(MDirectoryEntity dir, string folderPath)
        {
            // Extends the parent key by this folder's name, e.g. ":Docs:a:b" and folder "x" give
            // ":Docs:a:b:x".
            folderPath = folderPath + ":" + dir.FolderName;

            var mDirTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
            // Children are the directory rows whose parent container is this folder's own
            // container.
            var subMdirs = mDirTable.SearchByPartitionKeyAndParentContainerName(
                this.drawer.CompanyCode,
                this.drawer.CabinetCode,
                this.drawer.DrawerCode,
                this.drawer.SubDrawerCode,
                dir.ContainerName);

            // Depth-first: every descendant's path-info row is deleted before this folder's own
            // row.
            foreach (var subMdir in subMdirs)
            {
                this.DeleteMPathInfo(subMdir, folderPath);
            }

            // '#' is escaped as "%23" only after the recursion, so children receive the unescaped
            // path and each escapes its own key once; ":Docs:a#1" becomes ":Docs:a%231".
            folderPath = folderPath.Replace("#", "%23");

            var mPathInfoTable = new MPathInfoTable(Global.SelectedBackupGenerationStorageAccountName);
            // The row is deleted by drawer codes and the escaped colon path; the directory rows
            // themselves are left in place here.
            mPathInfoTable.Delete(
                this.drawer.CompanyCode,
                this.drawer.CabinetCode,
                this.drawer.DrawerCode,
                this.drawer.SubDrawerCode,
                folderPath);
        }
    }
}
