/*
 * Moves trash ("dust box") entries, both files and folders, back into a drawer, under the folder
 * path each entry was deleted from. Restore shows a modal progress dialog on the calling thread
 * and runs RestoreFiles on a worker thread. For each entry, RestoreFiles recreates the original
 * parent folders, checks capacity and overwrite conflicts, and then hands off to RestoreFile
 * (copies the blob and its snapshots) or RestoreFolder (merges into a same-named folder or
 * re-registers the folder record, recursing through subfolders). Size deltas are accumulated in
 * one entity per drawer and operation-log rows in a list, and both are written to table storage in
 * Restore's finally block. The cancel flag, the "apply to all" overwrite choice and the snapshot
 * choice are shared fields: the dialog threads set them, and later iterations read them.
 */
using CfsUserEntity;
using NorvaBex.Lib.MessageBox;
using CloudFileServer.AzureStorage.BlobStorage;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Lib.Confirm;
using CloudFileServer.Data;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Lib.Progress;
using CloudFileServer.Main.Service.Dto;
using CloudFileServer.Main.Service.File;
using CloudFileServer.Main.Service.Lock;
using CloudFileServer.Main.Service.Size;
using CloudFileServer.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Interop;


namespace CloudFileServer.Main.Service.Restore
{
    internal class Restorer : IRestorer
    {
        #region フィールド

        /// <summary>
        /// User whose company code feeds every capacity check and whose id, name and session id go
        /// into every log row.
        /// </summary>
        private UserDto GlobalUser = null;
        /// <summary>
        /// Destination drawer: its ContainerName is the root of the restore, and its company,
        /// cabinet, drawer and sub-drawer codes scope every directory-table query and re-keyed
        /// record.
        /// </summary>
        private DrawerDto GlobalDrawer = null;
        /// <summary>
        /// Entries to restore, processed in list order; the count becomes the dialog's MainMax.
        /// </summary>
        private List<MDustBoxEntity> GlobalSourceFiles = null;

        /// <summary>
        /// Progress dialog; every change to it goes through UpdateUI, because the worker thread
        /// does the restoring.
        /// </summary>
        private ProgressDialog GlobalUi = null;
        private FileManager GlobalFileManager = null;

        /// <summary>
        /// Operation-log rows collected during the run and written in one batch only after
        /// RestoreFiles ends.
        /// </summary>
        private List<LogOperationEntity> GlobalLogEntities = null;

        /// <summary>
        /// Container name to display path inside the drawer, with the drawer root mapped to "".
        /// Each derived path looks up its parent's entry with the indexer, so a parent must be
        /// registered before any child. Example: a folder B directly under the root gets "" + "/" +
        /// "B" = "/B".
        /// </summary>
        private Dictionary<string, string> GlobalTargetContainerDirPathMap = null;

        /// <summary>
        /// Size checks and size lookups for capacity enforcement.
        /// </summary>
        private SizeManager GlobalSizeManager = null;
        /// <summary>
        /// Pending size deltas keyed by the drawer's UniqueKey, so it holds at most one entity.
        /// </summary>
        private Dictionary<string, SizeUpdateEntity> GlobalSizeUpdateEntities = null;

        /// <summary>
        /// Set by Cancel; checked between entries, blobs and snapshots, so work stops at the next
        /// check rather than immediately.
        /// </summary>
        private bool isCanceled;
        /// <summary>
        /// Null until the user picks an "all" answer. True restores every later conflict without
        /// asking. False still runs CheckOverwrite, which passes items with no conflict and returns
        /// false for conflicting ones without prompting.
        /// </summary>
        private bool? doOverwrite;
        /// <summary>
        /// Last snapshot choice from the confirm dialog; it stays in force for later items until
        /// another answer replaces it.
        /// </summary>
        private bool isCreateSnapshot;
        #endregion

        #region コンストラクタ

        /// <summary>
        /// Builds all state up front; the dialog is created here, so UpdateUI later marshals to the
        /// dispatcher of the thread that ran this constructor.
        /// </summary>
        public Restorer(UserDto user, DrawerDto drawer, List<MDustBoxEntity> sourceFiles)
        {
            this.GlobalUser = user;
            this.GlobalDrawer = drawer;
            this.GlobalSourceFiles = sourceFiles;
            GlobalLogEntities = new List<LogOperationEntity>();

            GlobalUi = new ProgressDialog();
            // Cancel from the dialog only raises the flag; the worker notices it at its next
            // check.
            GlobalUi.Canceled += (b, c) => Cancel();
            GlobalUi.Title = Resources.MsgBoxCaption;
            // Owning the dialog by the main window keeps it modal over the application.
            GlobalUi.Owner = Application.Current.MainWindow;

            GlobalFileManager = new FileManager();

            GlobalSizeManager = new SizeManager();

            GlobalTargetContainerDirPathMap = new Dictionary<string, string>();
            // Seeds the root so top-level items log as "/name" and child paths can be derived from
            // it.
            GlobalTargetContainerDirPathMap.Add(GlobalDrawer.ContainerName, "");

            // Starts empty; AddSizeUpdate creates the single drawer entity on first use.
            GlobalSizeUpdateEntities = new Dictionary<string,SizeUpdateEntity>();

            // Existing target files are overwritten until the confirm dialog selects a snapshot
            // option.
            isCreateSnapshot = false;
        }

        #endregion

        #region メソッド（パブリック）

        /// <summary>
        /// キャンセルされたことを記録します。
        /// </summary>
        private void Cancel()
        {
            // Also called by Restore when the worker outlives the dialog, so it must work from the
            // UI thread; UpdateUI then runs the label change directly.
            isCanceled = true;
            UpdateUI(() => GlobalUi.SubProcess = Resources.LabelGuideCancelingOnStatusBar);
        }


        // UIスレッドとバックグラウンドスレッドに分かれて処理する必要あり。
        // バックグラウンドスレッドで処理は行い、UIスレッドでUI要素の更新を行う。
        // そうしないとProgressDialogの表示やメッセージボックスの表示が行えない。
        /// <summary>
        /// ファイル・フォルダの復元処理を実行します。
        /// </summary>
        public void Restore()
        {
            // Runs on the caller's thread before the worker exists, resetting both labels.
            UpdateUI(() => 
            {
                GlobalUi.MainProcess = Resources.LabelGuidePreparingOnStatusBar;
                GlobalUi.SubProcess = null;
            });

            // Worker thread: it does all storage work, while the calling thread stays in
            // ShowDialog.
            Thread thread = new Thread(() =>
            {
                // Set only by unexpected errors, which already close the dialog; it keeps Complete
                // from running on a closed dialog.
                bool failed = false;
                try
                {
                    try
                    {
                        // One main step per entry; RestoreFiles advances MainValue after each
                        // entry it finishes.
                        UpdateUI(() => GlobalUi.MainMax = GlobalSourceFiles.Count);
                        // A known exception stops the remaining entries, but entries already
                        // restored stay restored and their deltas and logs are still saved below.
                        RestoreFiles();
                    }
                    catch (NotFoundException ex)
                    {
                        // Exceptionの更新にかかる時間を減らすためにここでメッセージボックスを表示。
                        CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, ex.Message);
                    }
                    catch (SizeOverException ex)
                    {
                        // Over-capacity is reported as a warning only; failed stays false, so the
                        // dialog still completes.
                        CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, ex.Message);
                    }
                    catch (FileLockedException ex)
                    {
                        // A target file being edited by another user stops the whole run here, not
                        // just that item.
                        CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, ex.Message);
                    }
                    catch (Exception ex)
                    {
                        // Any other exception closes the dialog and is logged; failed keeps
                        // Complete from being called.
                        UpdateUI(() => GlobalUi.CloseDialog());
                        Logger.SendErrorLog(ex, "****復元処理で予期せぬエラー****");
                        failed = true;
                    }
                }
                finally
                {
                    try
                    {
                        // Runs after success, cancel or error, so size changes for every blob
                        // already moved are recorded.
                        SizeUpdateTable sizeUpdateTable = new SizeUpdateTable(Global.SelectedBackupGenerationStorageAccountName);
                        // At most one entity is present, because AddSizeUpdate keys them all by
                        // the drawer's UniqueKey.
                        foreach (SizeUpdateEntity sizeUpdateEntity in GlobalSizeUpdateEntities.Values)
                        {
                            sizeUpdateTable.Add(sizeUpdateEntity);
                        }
                    }
                    catch (Exception ex)
                    {
                        UpdateUI(() => GlobalUi.CloseDialog());
                        Logger.SendErrorLog(ex, "****復元後の容量更新処理で予期せぬエラー****");
                        failed = true;
                    }
                    try
                    {
                        // Skips the table write when nothing was restored, for example when the
                        // first entry failed or was cancelled.
                        if (GlobalLogEntities != null && GlobalLogEntities.Count > 0)
                        {
                            // 操作ログをAzureに書き込む。
                            LogOperationTable logOperationTable = new LogOperationTable(null);      // 操作ログは隔離前テーブルに書き込みます。
                            logOperationTable.Add(GlobalLogEntities);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed log write is reported like the other unexpected errors and also
                        // suppresses Complete.
                        UpdateUI(() => GlobalUi.CloseDialog());
                        Logger.SendErrorLog(ex, "****復元後の操作ログ書き込み処理で予期せぬエラー****");
                        failed = true;
                    }
                }
                // After an unexpected error the dialog is already closed.
                if (!failed) UpdateUI(() => GlobalUi.Complete());  // ProgressDialogのButtonをOKに変更
            });

            // Copies both cultures so resource strings and message boxes raised on the worker use
            // the same language as the UI thread.
            thread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            thread.Start();
            // Blocks the caller until the dialog is closed, while the worker keeps running.
            GlobalUi.ShowDialog();
            // Gives the worker a short grace period after the dialog closes; if it is still
            // running, it is asked to stop. Restore returns without waiting for it.
            Thread.Sleep(500);
            if (thread.IsAlive) Cancel();
        }

        /// <summary>
        /// ファイル・フォルダの復元処理を実行します。
        /// </summary>
        public void RestoreFiles()
        {
            // Runs on the worker thread, so even the label change is marshalled.
            UpdateUI(() => GlobalUi.MainProcess = Resources.LabelGuideRestoringOnStatusBarOnDustBox);

            // Each iteration handles one entry fully: folder chain, capacity check, overwrite
            // decision, then the move.
            foreach (MDustBoxEntity sourceFile in GlobalSourceFiles)
            {
                // The name is shown before the cancel check, so a cancel shows the item it stopped
                // at.
                UpdateUI(() => GlobalUi.SubProcess = GetName(sourceFile));
                // Returning here skips the progress increment and leaves the remaining entries
                // untouched.
                if (isCanceled) return;

                List<string> originalContainerPath = GetOriginalContainerPath(sourceFile);   // リストア先のコンテナを格納したリスト
                // Splits the entry's original parent path into folder names. Example: "/A/B/"
                // becomes ["A", "B"], and an empty or "/" path becomes an empty list, which means
                // the drawer root.
                List<string> originalDirPath = GetOriginalDirPath(sourceFile);               // リストア先のディレクトリを格納したリスト

                // The descent starts at the drawer root container; each CreateFolder call moves
                // one level down.
                string targetContainer = GlobalDrawer.ContainerName;

                // フォルダ名の区切り文字
                string targetDirPath = "/";

                // リストアするディレクトリを作成し、Containerを取得。
                foreach (string dirName in originalDirPath)
                {
                    // CreateFolder returns the container of dirName under the current container,
                    // so the chain descends. Tracing ["A","B"]: root → A's container with path
                    // "/A/", then → B's container with path "/A/B/".
                    targetContainer = GlobalFileManager.CreateFolder(GlobalUser, GlobalDrawer, targetContainer, dirName);
                    targetDirPath = targetDirPath + dirName + "/";

                    // Only the first path seen for a container is kept; later entries reuse it
                    // when logging.
                    if (!GlobalTargetContainerDirPathMap.ContainsKey(targetContainer)) GlobalTargetContainerDirPathMap.Add(targetContainer, targetDirPath);
                }

                // A null FileName marks a folder entry (see IsFile).
                if (IsFile(sourceFile))
                {
                    // In the trash, the file is stored under FileNameInDustBox, not under its
                    // display name.
                    Blob blob = new Blob(sourceFile.ContainerName, sourceFile.FileNameInDustBox);
                    if (blob.ExistsWithRetry())
                    {
                        string sourcePath = sourceFile.FileName;
                        // Loads attributes so blob.Size holds the real size for the capacity
                        // check.
                        blob.FetchAttributesWithRetry();

                        #region 容量制限チェック

                        // リストア先に同名ファイルが存在しているか調べる
                        List<FileDto> files = GlobalFileManager.GetFileList(GlobalUser, GlobalDrawer, sourceFile.ContainerName, false);
                        // Keeps only listed files whose Name equals the restored file's name;
                        // these feed the size subtraction.
                        files = new List<FileDto>(files.Where(f => f.Name == sourceFile.FileName));

                        // Stays 0 unless the subtraction below is positive.
                        long sourceFileSize = 0;

                        // 現状のファイルサイズ取得
                        long newFileSize = GlobalSizeManager.GetSubtractionFileSize(GlobalUser, GlobalDrawer, files, targetContainer);

                        // Both sizes reach CheckLimitSize only when there is something to
                        // subtract. Example: subtraction 300 and blob 500 → check(500, 300);
                        // subtraction 0 → check(0, 0).
                        if (newFileSize > 0)
                        {
                            sourceFileSize = blob.Size;
                        } 
                        // 増加後容量を取得
                        GlobalSizeManager.CheckLimitSize(GlobalUser.CompanyCode, GlobalDrawer.CabinetCode, sourceFileSize, newFileSize);

                        #endregion

                        // True restores without asking. Null or false goes through CheckOverwrite:
                        // no conflict → true, conflict → the dialog, or with false the stored
                        // answer, so the item is skipped.
                        if (doOverwrite == true || ((doOverwrite == null || doOverwrite == false) && CheckOverwrite(sourcePath, targetContainer, sourcePath, true)))
                        {
                            // RestoreFile also removes the trash record and queues the size deltas
                            // and log row for this file.
                            RestoreFile(sourceFile, targetContainer);  // リストア元のBlobの実体はGUIDだが、リストア先はリストア元と同じ名前に変更。
                        }
                    }
                    else
                    {
                        // A trash record whose blob is gone aborts all remaining entries through
                        // Restore's NotFoundException handler.
                        throw new NotFoundException(string.Format(Resources.MsgNotFound, blob.Name));
                    }
                }
                else
                {
                    // Folder entries carry DirectoryName instead of FileName.
                    string folderName = sourceFile.DirectoryName;
                    MDustBoxTable mDustBoxTable = new MDustBoxTable(Global.SelectedBackupGenerationStorageAccountName);
                    // Re-reads the trash row by its keys to confirm it still exists before
                    // restoring.
                    List<MDustBoxEntity> dustBoxEntity = mDustBoxTable.Search(sourceFile.PartitionKey, sourceFile.RowKey);
                    if (dustBoxEntity.Count > 0)
                    {
                        // Same overwrite decision as for files, with folder-specific conflict
                        // rules in CheckOverwrite.
                        if (doOverwrite == true || ((doOverwrite == null || doOverwrite == false) && CheckOverwrite(folderName, targetContainer, folderName, false)))
                        {
                            MDirectoryTable dirTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                            // Finds the folder record that is named like the entry and sits under
                            // the entry's container; only the first match is used.
                            MDirectoryEntity dirEntity = dirTable.SearchByPartitionKeyAndParentContainerNameAndFolderName(
                                GlobalDrawer.CompanyCode, GlobalDrawer.CabinetCode, GlobalDrawer.DrawerCode, GlobalDrawer.SubDrawerCode,
                                sourceFile.ContainerName, folderName).FirstOrDefault();
                            // If no record is found, nothing is restored and the trash row stays,
                            // though progress still advances.
                            if (dirEntity != null)
                            {
                                // リストア先に存在しているか調べる
                                FileDto dir = new FileDto { CompanyCode = dirEntity.CompanyCode, CabinetCode = dirEntity.CabinetCode, DrawerCode = dirEntity.DrawerCode, SubDrawerCode = dirEntity.SubDrawerCode, 
                                                            ContainerName = dirEntity.ContainerName, ParentContainerName = dirEntity.ParentContainerName, Name = dirEntity.FolderName, IsFile = false, IsParentDir = false };
                                List<FileDto> fileDtoList = new List<FileDto>();
                                fileDtoList.Add(dir);

                                long newFileSize = 0; // リストアしようとしているファイル容量：ゼロだとチェックがスルーされる
                                // 上書きファイルサイズ取得
                                long subtractionFileSize = GlobalSizeManager.GetSubtractionFileSize(GlobalUser, GlobalDrawer, fileDtoList, targetContainer);
                                // The addition size is computed only when something would be
                                // replaced; otherwise both values stay 0 and the check passes.
                                if (subtractionFileSize > 0)
                                {
                                    //　新規ファイルサイズ取得
                                    newFileSize = GlobalSizeManager.GetAdditionFileSize(GlobalUser, GlobalDrawer, fileDtoList);

                                }
                                //容量チェック処理
                                GlobalSizeManager.CheckLimitSize(GlobalUser.CompanyCode, GlobalDrawer.CabinetCode, newFileSize, subtractionFileSize);

                                RestoreFolder(dirEntity.ContainerName, targetContainer, folderName);                // リストア先にフォルダを作成する処理。
                                // Runs only after RestoreFolder returns; if RestoreFolder throws,
                                // the trash row is kept.
                                mDustBoxTable.Delete(sourceFile);                                                   // リストア後にAzureのテーブルからDustBoxのメタ情報を削除。
                            }
                        }
                    }
                    else
                    {
                        throw new NotFoundException(string.Format(Resources.MsgNotFound, sourceFile.DirectoryName));
                    }
                }

                // Advances once per entry that gets here, including entries skipped by the
                // overwrite choice.
                UpdateUI(() => GlobalUi.MainValue = GlobalUi.MainValue + 1);
            }
        }

        /// <summary>
        /// ファイルを指定のディレクトリに復元します。
        /// </summary>
        /// <param name="sourceFile">リストア元のファイルのエンティティ</param>
        /// <param name="targetContainer">リストア先のコンテナ名</param>
        private void RestoreFile(MDustBoxEntity sourceFile, string targetContainer)
        {
            // Measures the whole move for the log row's OperationTime.
            Stopwatch timer = new Stopwatch();
            timer.Start();

            try
            {
                // The target uses the original display name; the trash copy's internal name is
                // used only on the source side.
                string fileName = sourceFile.FileName;

                // Defaults describe a brand-new file at the target: nothing subtracted, one file
                // added.
                long oldFileSize = 0;
                int beforeFileCount = 1;

                // リストア先のBlobを取得
                Blob targetBlob = new Blob(targetContainer, fileName);

                // リストア先のBlobが存在する場合は、リストア先のContainerの容量から差し引いておく。
                if (targetBlob.ExistsWithRetry())
                {
                    // Loads LockUser and Size of the existing target.
                    targetBlob.FetchAttributesWithRetry();
                    // A target being edited by someone is never overwritten; the exception stops
                    // the whole run.
                    if (targetBlob.LockUser == null)
                    {
                        // Snapshot option: the existing content is kept as a snapshot, so its size
                        // is checked as an addition and the restored file counts as one more file.
                        if (isCreateSnapshot)
                        {
                            GlobalSizeManager.CheckLimitSize(GlobalUser.CompanyCode, GlobalDrawer.CabinetCode, targetBlob.Size, 0);

                            oldFileSize = 0;
                            beforeFileCount = 1;
                            // The snapshot is taken before the copy below replaces the target
                            // content.
                            targetBlob.CreateSnapshot();
                        }
                        else
                        {
                            // Plain overwrite: the old size is subtracted and the file count is
                            // unchanged. Example: old 200 and new 500 → delta (200, 500, 0).
                            oldFileSize = targetBlob.Size;
                            beforeFileCount = 0;
                        }
                    }
                    else
                    {
                        throw new FileLockedException(string.Format(Resources.MsgFileEditting, targetBlob.DispName, targetBlob.LockUser));
                    }
                }

                // GUIDのスナップショットのBlobにコピー先のコンテナ名とファイル名をセットして上書き。
                Blob sourceLatestBlob = new Blob(sourceFile.ContainerName, sourceFile.FileNameInDustBox); // Containerは、バックアップ世代Storageアカウントに格納されているGUIDのContainer。
                // Source snapshots are copied first: each is written over the target name and
                // snapshotted again, so the target gets the same snapshot history.
                if (sourceLatestBlob.HasSnapshot)
                {
                    foreach (Blob snapshot in sourceLatestBlob.Snapshots)
                    {
                        // A cancel here leaves the target holding snapshot content; the latest
                        // copy, the deltas, the trash deletion and the log row are all skipped.
                        if (isCanceled) return;

                        snapshot.CopyTo(targetContainer, fileName);

                        // スナップショットもcopyToしたTargetブロブで再作成する。
                        Blob targetBlob2 = new Blob(targetContainer, fileName);
                        targetBlob2.CreateSnapshot();
                    }
                }

                if (isCanceled) return;

                // The latest version is copied last, so it becomes the target's current content.
                sourceLatestBlob.CopyTo(targetContainer, fileName);
                // Refreshes Size after the copy; this value is reused for both deltas, even after
                // the delete below.
                sourceLatestBlob.FetchAttributesWithRetry();

                // Records the target side with the old size, new size and count chosen above.
                AddSizeUpdate(targetContainer, oldFileSize, sourceLatestBlob.Size, beforeFileCount);    // リストア先の現在容量を取得して更新する。

                if (sourceLatestBlob.HasSnapshot)
                {
                    foreach (Blob snapshot in sourceLatestBlob.Snapshots)
                    {
                        // リストア先のスナップショットBlobを取得
                        snapshot.FetchAttributesWithRetry();
                        // Each recreated snapshot counts as one extra file of its own size at the
                        // target.
                        AddSizeUpdate(targetContainer, 0, snapshot.Size, 1);
                    }
                }

                // リストア元のBlobを削除。
                sourceLatestBlob.Delete();

                // サイズの更新
                AddSizeUpdate(sourceFile.ContainerName, sourceLatestBlob.Size, 0, -1);

                // リストア元のスナップショットBlobの容量を差し引く
                if (sourceLatestBlob.HasSnapshot)
                {
                    foreach (Blob snapshot in sourceLatestBlob.Snapshots)
                    {
                        // Each source snapshot is removed from the trash totals as well, with the
                        // sizes fetched above.
                        AddSizeUpdate(sourceFile.ContainerName, snapshot.Size, 0, -1);
                    }
                }

                // MDustBoxテーブルにあるファイルエントリを削除。
                MDustBoxTable mDustBoxTable = new MDustBoxTable(Global.SelectedBackupGenerationStorageAccountName);
                // Removed only after the blobs have moved; an exception earlier keeps the record
                // so the item can be retried.
                mDustBoxTable.Delete(sourceFile);

            }
            finally
            {
                // A return or exception inside try still stops the timer; a cancel return also
                // skips the log row below.
                if (timer != null && timer.IsRunning) timer.Stop();
            }
            // The target container is always in the map: it is either the root or was added while
            // the folder chain was created.
            AddRestoreFileLogToList(GlobalTargetContainerDirPathMap[targetContainer], sourceFile.FileName, (int)timer.ElapsedMilliseconds);
        }

        /// <summary>
        /// 指定のフォルダを復元します。
        /// </summary>
        /// <param name="sourceContainerName">対象のContainerの名前。</param>
        /// <param name="targetContainerName">リストア先の親コンテナ名</param>
        /// <param name="targetFolderName">リストア先のフォルダ名</param>
        public void RestoreFolder(string sourceContainerName, string targetContainerName, string targetFolderName)
        {
            // Recursive: it calls itself for subfolders when merging into an existing folder, and
            // otherwise re-keys the folder record in place.
            MDirectoryTable mDirectoryTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
            // Looks for a folder with the same name already under the target parent container.
            List<MDirectoryEntity> dirEntity = mDirectoryTable.SearchByPartitionKeyAndParentContainerNameAndFolderName(
                GlobalDrawer.CompanyCode, GlobalDrawer.CabinetCode, GlobalDrawer.DrawerCode, GlobalDrawer.SubDrawerCode, targetContainerName, targetFolderName);

            // Merge branch: the contents of the source container are moved into the existing
            // target folder.
            if (dirEntity.Count > 0)      // リストア先に同名のフォルダがあった場合
            {
                // The existing target folder receives this folder's files and subfolders.
                MDirectoryEntity dirEntityRestore = dirEntity.FirstOrDefault();

                if (!GlobalTargetContainerDirPathMap.ContainsKey(dirEntityRestore.ContainerName))
                {
                    // Derives the folder's path from its parent's path. Example: parent "/A/" →
                    // "/A/B", parent "" → "/B".
                    GlobalTargetContainerDirPathMap.Add(dirEntityRestore.ContainerName, GlobalTargetContainerDirPathMap[dirEntityRestore.ParentContainerName].EndsWith("/") ?
                                                            GlobalTargetContainerDirPathMap[dirEntityRestore.ParentContainerName] + dirEntityRestore.FolderName :
                                                            GlobalTargetContainerDirPathMap[dirEntityRestore.ParentContainerName] + "/" + dirEntityRestore.FolderName);
                }

                // フォルダ配下にるサブフォルダを再帰で移動
                mDirectoryTable.newCloudTable(Global.SelectedBackupGenerationStorageAccountName);
                // Subfolders of the source are merged first, each under the existing target
                // folder, so deeper levels finish before this level's files move.
                List<MDirectoryEntity> searchResults = mDirectoryTable.SearchByPartitionKeyAndParentContainerName(GlobalDrawer.CompanyCode, GlobalDrawer.CabinetCode, GlobalDrawer.DrawerCode, GlobalDrawer.SubDrawerCode, sourceContainerName);
                foreach (MDirectoryEntity entity in searchResults)
                {
                    // The child becomes the source, and the existing folder's container becomes
                    // the new parent to search in.
                    RestoreFolder(entity.ContainerName, dirEntityRestore.ContainerName, entity.FolderName);
                }

                // Containerのレコードは上書きすることになるため、バックアップ世代アカウントからリストア先へと、レコードを扱うテーブルも入れ替えておく。

                MDirectoryTable mDirTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                BlobContainer sourceContainer = new BlobContainer(sourceContainerName);  // StorageアカウントはバックアップのSAのみ。
                // Every blob in the source folder container is moved, and the container is deleted
                // afterwards.
                Blob[] blobs = sourceContainer.ListBlobsWithRetry();

                foreach (Blob blob in blobs)
                {
                    // ログ出力用のデータを取得するためにストップウォッチで処理にかかる時間を計測
                    System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
                    timer.Start();

                    long oldFileSize = 0;     // リストア元の容量
                    int oldFileCount = 0;
                    long newFileSize = 0;     // リストア後の容量
                    long minusFileSize = 0;
                    int newFileCount = 0;

                    try
                    {
                        // The target blob keeps the source blob's name inside the existing folder.
                        Blob targetBlob = new Blob(dirEntityRestore.ContainerName, blob.Name);
                        if (targetBlob.ExistsWithRetry())
                        {
                            targetBlob.FetchAttributesWithRetry();
                            // A locked target stops the whole run, as in RestoreFile.
                            if (targetBlob.LockUser == null)
                            {
                                if (isCreateSnapshot)
                                {
                                    // Snapshot option: checks capacity for keeping the old
                                    // content; the restored blob counts as a new file and nothing
                                    // is subtracted.
                                    GlobalSizeManager.CheckLimitSize(GlobalUser.CompanyCode, GlobalDrawer.CabinetCode, targetBlob.Size, 0);

                                    newFileSize = blob.Size;
                                    minusFileSize = 0;
                                    newFileCount = 1;
                                    targetBlob.CreateSnapshot();
                                }
                                else
                                {
                                    newFileSize = blob.Size;
                                    // Overwrite: the old target size is subtracted, and the file
                                    // count does not change.
                                    minusFileSize = targetBlob.Size;
                                    newFileCount = 0;
                                }
                            }
                            else
                            {
                                throw new FileLockedException(string.Format(Resources.MsgFileEditting, targetBlob.DispName, targetBlob.LockUser));
                            }
                        }
                        else
                        {
                            // No existing target: the whole blob size is added as one new file.
                            newFileSize = blob.Size;
                            minusFileSize = 0;
                            newFileCount = 1;
                        }

                        // The source side always loses this blob and its size.
                        oldFileSize = blob.Size;
                        oldFileCount = 1;

                        if (blob.HasSnapshot)
                        {
                            // Each snapshot adds to both sides. Example: a 100-byte blob with 10-
                            // and 20-byte snapshots and no target → new (130, 3) and old (130, 3).
                            foreach (Blob snapshot in blob.Snapshots)
                            {
                                // A cancel here skips this blob's deltas, its log row and the
                                // later deletion of the source record and container.
                                if (isCanceled) return;

                                snapshot.FetchAttributesWithRetry();

                                newFileSize = newFileSize + snapshot.Size;
                                newFileCount++;

                                oldFileSize = oldFileSize + snapshot.Size;
                                oldFileCount++;

                                snapshot.CopyTo(dirEntityRestore.ContainerName, null);

                                // スナップショットもcopyToしたTargetブロブで再作成する。
                                Blob targetBlob2 = new Blob(dirEntityRestore.ContainerName, snapshot.Name);
                                // Recreates the snapshot at the target after each snapshot copy,
                                // keeping the history.
                                targetBlob2.CreateSnapshot();
                            }
                        }

                        if (isCanceled) return;

                        // The current content is copied last so it becomes the target's live
                        // version.
                        blob.CopyTo(dirEntityRestore.ContainerName, null);       // リストア先にリストア元のファイルをコピー

                        AddSizeUpdate(dirEntityRestore.ContainerName, minusFileSize, newFileSize, newFileCount);
                        // The count is negated so the source container loses every copied version.
                        AddSizeUpdate(sourceContainerName, oldFileSize, 0, -oldFileCount);
                    }
                    finally
                    {
                        if (timer != null && timer.IsRunning) timer.Stop();
                    }
                    // Each blob moved gets its own log row under the existing folder's path.
                    AddRestoreFileLogToList(GlobalTargetContainerDirPathMap[dirEntityRestore.ContainerName], blob.Name, (int)timer.ElapsedMilliseconds);
                }
                // Runs after every blob has been copied, so the source record is dropped only once
                // its contents are in the target.
                mDirectoryTable.Delete(GlobalDrawer.CompanyCode, GlobalDrawer.CabinetCode, GlobalDrawer.DrawerCode, GlobalDrawer.SubDrawerCode, sourceContainerName);   // バックアップからコピー元のエンティティを削除

                // 元Containerの削除
                sourceContainer.Delete();

                // Placed after the deletions, so a cancel seen here does not undo them.
                if (isCanceled) return;
            }
            else      // リストア先に同名のフォルダがなかった場合
            {
                // No same-named folder at the target: the source folder's own record is looked up
                // by its container and moved instead of its blobs.
                List<MDirectoryEntity> sDirectoryEntity = mDirectoryTable.SearchByPartitionKeyAndContainerName(GlobalDrawer.CompanyCode, GlobalDrawer.CabinetCode, GlobalDrawer.DrawerCode, GlobalDrawer.SubDrawerCode, sourceContainerName);
                MDirectoryEntity sDirEntity = sDirectoryEntity.FirstOrDefault();

                // Without a record, nothing in this branch happens.
                if (sDirEntity != null)
                {
                    // The record belongs to a different top container, so its keys must change to
                    // this drawer's.
                    if (sDirEntity.TopContainerName != GlobalDrawer.ContainerName)       // フォルダのTopContainerが復元先のContainerではないか
                    {
                        // ログ出力用のデータを取得するためにストップウォッチで処理にかかる時間を計測
                        System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
                        timer.Start();
                        string containerName;
                        try
                        {
                            #region フォルダのエンティティを復元先の引き出しに登録しなおす

                            mDirectoryTable.newCloudTable(Global.SelectedBackupGenerationStorageAccountName);
                            // The partition key changes, and a table row's keys cannot be updated
                            // in place, so the old row is deleted and a modified copy is inserted.
                            mDirectoryTable.Delete(sDirectoryEntity);   // バックアップからコピー元のエンティティを削除
                            // The folder keeps its container, so its blobs stay where they are;
                            // only the record moves.
                            containerName = sDirEntity.ContainerName;

                            sDirEntity.PartitionKey = GlobalDrawer.UniqueKey;
                            sDirEntity.CompanyCode = GlobalDrawer.CompanyCode;
                            sDirEntity.CabinetCode = GlobalDrawer.CabinetCode;
                            sDirEntity.DrawerCode = GlobalDrawer.DrawerCode;
                            sDirEntity.SubDrawerCode = GlobalDrawer.SubDrawerCode;
                            // Hangs the folder under the restore target container.
                            sDirEntity.ParentContainerName = targetContainerName;
                            sDirEntity.TopContainerName = GlobalDrawer.ContainerName;

                            // リストア先にフォルダを作成するために、バックアップ世代のアカウントに書き込む。
                            mDirectoryTable.newCloudTable(Global.SelectedBackupGenerationStorageAccountName);
                            // Inserts the re-keyed record after the old one is deleted.
                            mDirectoryTable.Add(sDirEntity);

                            if (!GlobalTargetContainerDirPathMap.ContainsKey(containerName))
                            {
                                GlobalTargetContainerDirPathMap.Add(containerName, GlobalTargetContainerDirPathMap[sDirEntity.ParentContainerName].EndsWith("/") ?
                                                                        GlobalTargetContainerDirPathMap[sDirEntity.ParentContainerName] + sDirEntity.FolderName :
                                                                        GlobalTargetContainerDirPathMap[sDirEntity.ParentContainerName] + "/" + sDirEntity.FolderName);
                            }

                            #endregion
                        }
                        finally
                        {
                            if (timer != null && timer.IsRunning) timer.Stop();
                        }
                        // One log row for the folder itself, with its own mapped path.
                        AddRestoreFolderLogToList(GlobalTargetContainerDirPathMap[containerName], sDirEntity.FolderName, (int)timer.ElapsedMilliseconds);

                        // 復元したフォルダのサブフォルダを探す。
                        List<MDirectoryEntity> serchResults = mDirectoryTable.SearchByPartitionKeyAndParentContainerName(GlobalDrawer.CompanyCode, GlobalDrawer.CabinetCode, GlobalDrawer.DrawerCode, GlobalDrawer.SubDrawerCode, containerName);
                        // Re-keys the whole subtree, level by level, so every descendant moves to
                        // this drawer.
                        RestoreSubFolder(serchResults);   // リストア先に作成したフォルダの配下にあるサブフォルダを登録しなおす。
                    }
                    else    // フォルダのTopContainerが復元先のContainer
                    {
                        // 処理時間を計測。
                        System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
                        timer.Start();

                        try
                        {
                            #region リストア先コンテナを親コンテナとしてフォルダに対応するテーブルを再登録

                            sDirEntity.ParentContainerName = targetContainerName;     // entityのParentに登録するコンテナ名をリストア先のコンテナ名にセットしなおす。

                            mDirectoryTable.newCloudTable(Global.SelectedBackupGenerationStorageAccountName);
                            // An in-place update is possible because the partition and row keys
                            // are unchanged.
                            mDirectoryTable.Update(sDirEntity);

                            if (!GlobalTargetContainerDirPathMap.ContainsKey(sDirEntity.ContainerName))   // リストアするフォルダのパスがGlobalTargetContainerDirPathMapに未登録だったら登録
                            {
                                GlobalTargetContainerDirPathMap.Add(sDirEntity.ContainerName, GlobalTargetContainerDirPathMap[sDirEntity.ParentContainerName].EndsWith("/") ?
                                                                        GlobalTargetContainerDirPathMap[sDirEntity.ParentContainerName] + sDirEntity.FolderName :
                                                                        GlobalTargetContainerDirPathMap[sDirEntity.ParentContainerName] + "/" + sDirEntity.FolderName);
                            }
                            #endregion
                        }
                        finally
                        {
                            if (timer != null && timer.IsRunning) timer.Stop();
                        }
                        AddRestoreFolderLogToList(GlobalTargetContainerDirPathMap[sDirEntity.ContainerName], sDirEntity.FolderName, (int)timer.ElapsedMilliseconds);
                    }
                }
                long fileSize = GlobalFileManager.GetTotalFileSize(GlobalUser, GlobalDrawer, sourceContainerName);
                int fileCount = GlobalFileManager.GetFileCount(GlobalUser, GlobalDrawer, sourceContainerName);
            }
        }

        /// <summary>
        /// 指定フォルダ配下のサブフォルダを再登録する
        /// </summary>
        /// <param name="dirs">再登録するフォルダのエンティティ</param>
        private void RestoreSubFolder(List<MDirectoryEntity> dirs)
        {
            // Iterative breadth-first pass: each round re-keys one level and then collects the
            // next level.
            MDirectoryTable mDirectoryTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
            
            // The caller's list is reused as the work list; it is cleared and refilled, and it
            // ends empty.
            List<MDirectoryEntity> subDirs = dirs;
            do
            {
                // Copies the current level first; these old records are deleted after the round.
                List<MDirectoryEntity> removeEntities = new List<MDirectoryEntity>(subDirs);

                subDirs.Clear();
                foreach (MDirectoryEntity subDir in removeEntities)
                {
                    Stopwatch timer = new Stopwatch();
                    timer.Start();
                    
                    MDirectoryEntity mDirectoryEntityNew;
                    try
                    {
                        // A copy is re-keyed so that the original can still be deleted by its old
                        // keys.
                        mDirectoryEntityNew = new MDirectoryEntity(subDir);
                        // 引き継いでくるフォルダPrefix,CompanyCode,CabinetCode,DrawerCode,SubDrawerCode,TopContainerの値を変更するために保管。
                        mDirectoryEntityNew.PartitionKey = GlobalDrawer.UniqueKey;
                        mDirectoryEntityNew.CompanyCode = GlobalDrawer.CompanyCode;
                        mDirectoryEntityNew.CabinetCode = GlobalDrawer.CabinetCode;
                        mDirectoryEntityNew.DrawerCode = GlobalDrawer.DrawerCode;
                        mDirectoryEntityNew.SubDrawerCode = GlobalDrawer.SubDrawerCode;
                        mDirectoryEntityNew.TopContainerName = GlobalDrawer.ContainerName;

                        mDirectoryTable.newCloudTable(Global.SelectedBackupGenerationStorageAccountName);
                        // For each level, the new records exist before the old ones are deleted at
                        // the end of the round.
                        mDirectoryTable.Add(mDirectoryEntityNew);

                        if (!GlobalTargetContainerDirPathMap.ContainsKey(mDirectoryEntityNew.ContainerName))   // リストアするフォルダのパスがGlobalTargetContainerDirPathMapに未登録だったら登録
                        {
                            // The parent's path is already in the map, because the parent was
                            // handled by RestoreFolder or by an earlier round.
                            GlobalTargetContainerDirPathMap.Add(mDirectoryEntityNew.ContainerName, GlobalTargetContainerDirPathMap[subDir.ParentContainerName].EndsWith("/") ?
                                                                    GlobalTargetContainerDirPathMap[subDir.ParentContainerName] + subDir.FolderName :
                                                                    GlobalTargetContainerDirPathMap[subDir.ParentContainerName] + "/" + subDir.FolderName);
                        }

                        // The next level is gathered by this folder's container as parent and
                        // processed in the following round.
                        subDirs.AddRange(mDirectoryTable.SearchByPartitionKeyAndParentContainerName(GlobalDrawer.CompanyCode, GlobalDrawer.CabinetCode, GlobalDrawer.DrawerCode, GlobalDrawer.SubDrawerCode, subDir.ContainerName));
                    }
                    finally
                    {
                        if (timer != null && timer.IsRunning) timer.Stop();
                    }
                    // One log row per re-registered subfolder.
                    AddRestoreFolderLogToList(GlobalTargetContainerDirPathMap[mDirectoryEntityNew.ContainerName], subDir.FolderName, (int)timer.ElapsedMilliseconds);
                }

                // 移動元のフォルダエンティティ（削除予定）を削除
                mDirectoryTable.newCloudTable(Global.SelectedBackupGenerationStorageAccountName);
                // Deletes this round's old records in one call, once all of them have been
                // re-added.
                mDirectoryTable.Delete(removeEntities);   // バックアップからコピー元のエンティティを削除

            } while (subDirs.Count > 0);     // 対象のサブフォルダがなくなるまで繰り返し処理を行う。
        }

        #endregion

        #region メソッド（プライベート）

        /// <summary>
        /// 未計上の容量増減の情報を登録する。
        /// </summary>
        /// <param name="container"></param>
        /// <param name="oldFileSize">処理前のファイルサイズ</param>
        /// <param name="newFileSize">処理後のファイルサイズ</param>
        /// <param name="fileCount">処理後のファイル数</param>
        private void AddSizeUpdate(string container, long oldFileSize, long newFileSize, int fileCount)
        {
            // Every call shares the drawer's UniqueKey, so only the first call creates the entity;
            // later calls just add to it. Example: overwriting in RestoreFile gives (target, 200,
            // 500, 0) and (trash, 500, 0, -1), which sum to Old 700, New 500, Count -1.
            if (!GlobalSizeUpdateEntities.ContainsKey(GlobalDrawer.UniqueKey))
            {
                DateTime now = DateTime.Now;
                SizeUpdateEntity sizeUpdateEntity = new SizeUpdateEntity
                {
                    PartitionKey = GlobalDrawer.UniqueKey,
                    RowKey = container + now.ToString("_yyyyMMddhhmmssfff", DateTimeFormatInfo.InvariantInfo) + "_" + Guid.NewGuid().ToString(),
                    Timestamp = now,
                    CompanyCode = GlobalDrawer.CompanyCode,
                    CabinetCode = GlobalDrawer.CabinetCode,
                    DrawerCode = GlobalDrawer.DrawerCode,
                    SubDrawerCode = GlobalDrawer.SubDrawerCode,
                    FilePath = container,
                    OldFileSize = oldFileSize,
                    NewFileSize = newFileSize,
                    FileCount = fileCount
                };

                // From here on, the branch below accumulates every further delta.
                GlobalSizeUpdateEntities.Add(GlobalDrawer.UniqueKey, sizeUpdateEntity);
            }
            else
            {
                GlobalSizeUpdateEntities[GlobalDrawer.UniqueKey].OldFileSize += oldFileSize;
                GlobalSizeUpdateEntities[GlobalDrawer.UniqueKey].NewFileSize += newFileSize;
                GlobalSizeUpdateEntities[GlobalDrawer.UniqueKey].FileCount += fileCount;
            }
        }

        /// <summary>
        /// 指定されたエンティンティがファイルか確認する。
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <returns>ファイルの場合はtrue</returns>
        private bool IsFile(MDustBoxEntity sourceFile)
        {
            // A null FileName marks a folder entry, whose name is in DirectoryName.
            return sourceFile.FileName != null;
        }

        /// <summary>
        /// 指定されたエンティンティのファイル名（フォルダの場合はフォルダ名）を返す
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <returns></returns>
        private string GetName(MDustBoxEntity sourceFile)
        {
            // Label for the progress dialog: the file name for files, the folder name for folders.
            if (sourceFile.FileName != null) return sourceFile.FileName;
            return sourceFile.DirectoryName;
        }

        /// <summary>
        /// 指定されたエンティティの元のコンテナパスを返す
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <returns></returns>
        private List<string> GetOriginalContainerPath(MDustBoxEntity sourceFile)
        {
            // Drops empty segments, so leading, trailing and doubled slashes are ignored. Example:
            // "/x/y/" becomes ["x", "y"].
            string[] paths = sourceFile.OriginalContainerPath.Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
            List<string> returnPaths = new List<string>(paths.Length);
            returnPaths.AddRange(paths);
            return returnPaths;
        }

        /// <summary>
        /// 指定されたエンティティの元のディレクトリパスを返す
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <returns></returns>
        private List<string> GetOriginalDirPath(MDustBoxEntity sourceFile)
        {
            string[] paths = sourceFile.OriginalParentDirectoryPath.Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
            // Same split as above, with room for one more element.
            List<string> returnPaths = new List<string>(paths.Length + 1);
            returnPaths.AddRange(paths);
            return returnPaths;
        }

        /// <summary>
        /// 必要に応じて上書き確認ダイアログを表示する
        /// ただし、リストア先でファイルが編集中だった場合の上書き確認はしない
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="targetContainer"></param>
        /// <param name="name"></param>
        /// <param name="isFile"></param>
        /// <returns></returns>
        private bool CheckOverwrite(string sourcePath, string targetContainer, string name, bool isFile)
        {
            // リストアを行う場所（直下）にリストアするファイル・フォルダと同名のものがあるか調べる
            if (isFile)
            {
                // A file conflicts with a same-named blob directly in the target container.
                Blob blob = new Blob(targetContainer, name);
                if (blob.ExistsWithRetry())
                {
                    // An existing file can be overwritten, so the user is asked, or the stored
                    // "all" answer is used.
                    return ShowConfirmDialog(sourcePath);
                }
                else
                {
                    // If no blob exists, a same-named folder is checked, because a file cannot
                    // replace a folder.
                    MDirectoryTable dirTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                    List<MDirectoryEntity> entities = dirTable.SearchByPartitionKeyAndParentContainerNameAndFolderName(
                        GlobalDrawer.CompanyCode, GlobalDrawer.CabinetCode, GlobalDrawer.DrawerCode, GlobalDrawer.SubDrawerCode, targetContainer, name);
                    if (entities.Count > 0)
                    {
                        // リストア先にフォルダがある場合はメッセージを表示して処理中断
                        CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, Resources.MsgCantRestoreSameNameFile, name);
                        // A name clash with a folder skips the item after a warning; it never
                        // prompts.
                        return false;
                    }
                }
            }
            else
            {
                // A folder clashing with a same-named file cannot be restored, so the item is
                // skipped after a warning.
                Blob blob = new Blob(targetContainer, name);
                if (blob.ExistsWithRetry())
                {
                    // リストア先にファイルがある場合はメッセージを表示して処理中断
                    CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, Resources.MsgCantRestoreSameNameFolder, name);
                    return false;
                }
                else
                {
                    MDirectoryTable dirTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                    List<MDirectoryEntity> entities = dirTable.SearchByPartitionKeyAndParentContainerNameAndFolderName(
                        GlobalDrawer.CompanyCode, GlobalDrawer.CabinetCode, GlobalDrawer.DrawerCode, GlobalDrawer.SubDrawerCode, targetContainer, name);
                    if (entities.Count > 0)
                    {
                        // A same-named folder can be merged into, so the user is asked whether to
                        // overwrite.
                        return ShowConfirmDialog(sourcePath);
                    }
                }
            }
            // No clash found, so the item is restored.
            return true;
        }

        /// <summary>
        /// 上書き確認ダイアログを表示する
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <returns></returns>
        private bool ShowConfirmDialog(string sourcePath)
        {
            // ここはバックグラウンドスレッドなのでDispatcher.Invokeを通してUIスレッドで動く処理にしないといけない
            if (doOverwrite != null) return doOverwrite.Value;
            // Stays false if the dialog returns a result outside the handled cases, which skips
            // the item and leaves isCreateSnapshot unchanged.
            bool dialogResult = false;
            // Invoke is synchronous, so the worker waits here until the user answers.
            GlobalUi.Dispatcher.Invoke(() =>
            {
                ConfirmDialog dlg = new ConfirmDialog(Visibility.Visible);
                dlg.Title = Resources.MsgBoxCaption;
                dlg.Icon = System.Drawing.SystemIcons.Question;
                dlg.Message = string.Format(Resources.MsgDoYouOverwrite, sourcePath);
                // Owned by the progress dialog, so it stays on top of it.
                dlg.Owner = GlobalUi;
                ConfirmDialogResult confirmDialogResult = dlg.ShowDialog();
                // Yes and No apply only to this item. The "All" results also set doOverwrite so
                // later conflicts are not asked about again. The snapshot results set
                // isCreateSnapshot, which later items keep.
                switch (confirmDialogResult)
                {
                    case ConfirmDialogResult.Yes:
                        isCreateSnapshot = false;
                        dialogResult = true;
                        break;
                    case ConfirmDialogResult.AllYes:
                        isCreateSnapshot = false;
                        doOverwrite = true;
                        dialogResult = true;
                        break;
                    case ConfirmDialogResult.No:
                        isCreateSnapshot = false;
                        dialogResult = false;
                        break;
                    case ConfirmDialogResult.AllNo:
                        isCreateSnapshot = false;
                        doOverwrite = false;
                        dialogResult = false;
                        break;
                    case ConfirmDialogResult.YesWithSnapshot:
                        isCreateSnapshot = true;
                        dialogResult = true;
                        break;
                    case ConfirmDialogResult.AllYesWithSnapshot:
                        isCreateSnapshot = true;
                        doOverwrite = true;
                        dialogResult = true;
                        break;
                }
            });
            return dialogResult;
        }

        /// <summary>
        /// UIの更新処理をします。処理の内容をDelegateで渡してください。
        /// </summary>
        /// <param name="action"></param>
        private void UpdateUI(Action action)
        {
            // If already on the dialog's thread, the action runs directly; otherwise Invoke makes
            // the worker wait until the UI has applied it.
            if (GlobalUi.Dispatcher.CheckAccess())
                action.Invoke();
            else
                GlobalUi.Dispatcher.Invoke(action);
        }


        /// <summary>
        /// 戻すファイルの操作ログ出力用のクラスをインスタンス化してリストを追加する
        /// </summary>
        /// <param name="toDirectoryPath">戻す場所のパス。戻す場所のパスの末尾に"/"がなかったら足してからログクラスのインスタンスをリストへ追加する。</param>
        /// <param name="fileName">戻すファイル名</param>
        /// <param name="operationTime">戻す時間</param>
        private void AddRestoreFileLogToList(string toDirectoryPath, string fileName, int operationTime)
        {
            // The same timestamp is used for RowKey and LogTimestamp.
            DateTime now = DateTime.Now;

            // The root path "" becomes "/", and "/A/B" becomes "/A/B/". Example: with file x.txt,
            // ToFilePath becomes "/A/B/x.txt".
            toDirectoryPath = toDirectoryPath.EndsWith("/") ? toDirectoryPath : toDirectoryPath + "/";
            LogOperationEntity logEntity;
            logEntity = new LogOperationEntity
            {
                // PartitionKeyは企業コード
                PartitionKey = GlobalUser.CompanyCode,
                // RowKeyは操作時点の時刻+ユーザーID+UUIDで一意を保証します。
                RowKey = now.ToString("yyyy-MM-dd HH:mm:ss.fff", DateTimeFormatInfo.InvariantInfo) + "_" + GlobalUser.Id + "_" + Guid.NewGuid().ToString(),
                // 処理を行った企業のコード
                CompanyCode = GlobalUser.CompanyCode,
                // ログイン中のユーザーID
                UserId = GlobalUser.Id,
                // ログイン中のユーザー氏名
                UserName = GlobalUser.Name,
                // ログイン中のセッションID
                SessionId = GlobalUser.SessionId,
                // ログ出力対象となった操作
                OperationCode = (int)logOperationOperationCode.RestoreFile,
                // 戻す時間
                OperationTime = operationTime,
                // 操作対象の書庫
                CabinetCode = GlobalDrawer.CabinetCode,
                // 操作対象の引き出し
                DrawerCode = GlobalDrawer.DrawerCode,
                // 操作対象の仕切り（引き出し直下の仕切りの場合は空入力）
                SubDrawerCode = GlobalDrawer.SubDrawerCode,
                // 戻したファイル名
                FileName = fileName,
                // 戻す先のディレクトリ
                ToFilePath = toDirectoryPath + fileName,
                // ログ出力のタイムスタンプ
                LogTimestamp = now,
            };

            // Held in memory until Restore's finally writes the whole list.
            GlobalLogEntities.Add(logEntity);
        }

        /// <summary>
        /// フォルダ移動の操作ログ出力用のクラスをインスタンス化してリストを追加する
        /// </summary>
        /// <param name="toDirectoryPath">戻す場所のパス。戻す場所のパスの末尾に"/"がなかったら足してからログクラスのインスタンスをリストへ追加する。</param>
        /// <param name="dirName">戻すディレクトリ名</param>
        /// <param name="operationTime">戻す時間</param>
        private void AddRestoreFolderLogToList(string toDirectoryPath, string dirName, int operationTime)
        {
            // Mirrors the file log, but records a folder move with the directory path alone.
            DateTime now = DateTime.Now;

            // Example: the mapped path "/A/B" becomes "/A/B/", stored as ToDirectoryPath alongside
            // FileName "B".
            toDirectoryPath = toDirectoryPath.EndsWith("/") ? toDirectoryPath : toDirectoryPath + "/";
            LogOperationEntity logEntity;
            logEntity = new LogOperationEntity
            {
                // PartitionKeyは企業コード
                PartitionKey = GlobalUser.CompanyCode,
                // RowKeyは操作時点の時刻+ユーザーID+UUIDで一意を保証します。
                RowKey = now.ToString("yyyy-MM-dd HH:mm:ss.fff", DateTimeFormatInfo.InvariantInfo) + "_" + GlobalUser.Id + "_" + Guid.NewGuid().ToString(),
                // 処理を行った企業のコード
                CompanyCode = GlobalUser.CompanyCode,
                // ログイン中のユーザーID
                UserId = GlobalUser.Id,
                // ログイン中のユーザー氏名
                UserName = GlobalUser.Name,
                // ログイン中のセッションID
                SessionId = GlobalUser.SessionId,
                // ログ出力対象となった操作
                OperationCode = (int)logOperationOperationCode.MoveFolder,
                // 戻す時間
                OperationTime = operationTime,
                // 操作対象の書庫
                CabinetCode = GlobalDrawer.CabinetCode,
                // 操作対象の引き出し
                DrawerCode = GlobalDrawer.DrawerCode,
                // 操作対象の仕切り（引き出し直下の仕切りの場合は空入力）
                SubDrawerCode = GlobalDrawer.SubDrawerCode,
                // 戻したフォルダ名
                FileName = dirName,
                // 戻す先のディレクトリ
                ToDirectoryPath = toDirectoryPath,
                // ログ出力のタイムスタンプ
                LogTimestamp = now
            };

            // Written with the file log rows in one batch after the run.
            GlobalLogEntities.Add(logEntity);
        }

        #endregion
    }
}
