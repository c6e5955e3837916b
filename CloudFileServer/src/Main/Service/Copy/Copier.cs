/*
 * Copies a selection of files and folders from one drawer into a target container. The work runs
 * on a background thread while the calling thread blocks on a modal progress dialog. The
 * constructor maps each involved container name to a display folder path; the recursive copy adds
 * to this map as it creates folders, and the map supplies the paths written to the operation log.
 * The worker counts items to size the progress bar, checks the storage limit, then walks the tree.
 * Each copied file adds to one size-update record per target drawer, and each copied file or
 * folder adds a log entry. Both lists are written in a finally block even when the run was
 * cancelled or stopped by an error. Overwrite answers from the confirmation dialog are kept in
 * fields for the whole run, so an "all" answer applies to every later conflict.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Threading;
using System.Diagnostics;
using static CloudFileServer.Data.BlobCopy;
using CloudFileServer.AzureStorage.BlobStorage;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Main.Service.Dto;
using CloudFileServer.Main.Service.Size;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Lib.Progress;
using CloudFileServer.Lib.Confirm;
using CloudFileServer.Main.Service.File;
using CloudFileServer.Properties;
using NorvaBex.Lib.MessageBox;
using CfsUserEntity;
using System.Windows.Media;

namespace CloudFileServer.Main.Service.Copy
{
    /// <summary>
    /// コピー機能
    /// </summary>
    class Copier : ICopier
    {
        /// <summary>
        /// Login information; its company code drives the size checks and the log partition, and
        /// its id, name and session id are written into every log entry.
        /// </summary>
        private UserDto user;

        /// <summary>
        /// コピー元のドロワ
        /// </summary>
        private DrawerDto sourceDrawer;

        /// <summary>
        /// コピー対象のファイル情報リスト
        /// </summary>
        private List<FileDto> sourceFiles;
        /// <summary>
        /// コピー対象のファイルパスリスト
        /// </summary>
        private List<FileWithSourceDirPath> sourceFileAndPaths;

        /// <summary>
        /// コピー先のドロワ
        /// </summary>
        private DrawerDto targetDrawer;

        /// <summary>
        /// コピー先のコンテナ名
        /// </summary>
        private string targetContainerName;

        /// <summary>
        /// 進捗ダイアログ表示UI
        /// </summary>
        private ProgressDialog ui;

        /// <summary>
        /// ファイルマネージャ
        /// </summary>
        private FileManager fileManager;

        /// <summary>
        /// 操作ログ情報リスト
        /// </summary>
        private List<LogOperationEntity> logEntities;

        /// <summary>
        /// コンテナに対してのフォルダパス対応リスト
        /// </summary>
        private Dictionary<string, string> containerDirPathMap;

        /// <summary>
        /// ストレージ容量更新情報リスト
        /// </summary>
        private Dictionary<string, SizeUpdateEntity> sizeUpdateEntities;

        /// <summary>
        /// サイズ情報マネージャ
        /// </summary>
        private SizeManager sizeManager;

        /// <summary>
        /// キャンセルフラグ
        /// </summary>
        private bool isCanceled = false;

        /// <summary>
        /// 上書き確認フラグ
        /// </summary>
        private bool? doOverwrite = null;

        /// <summary>
        /// スナップショット作成フラグ
        /// </summary>
        private bool isCreateSnapshot = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="user">ログイン情報</param>
        /// <param name="sourceDrawer">コピー元のドロワ</param>
        /// <param name="sourceFileAndPaths">コピー対象のファイルパスリスト</param>
        /// <param name="targetDrawer">コピー先のドロワ</param>
        /// <param name="targetContainerName">コピー先のコンテナ名</param>
        /// <param name="targetDirPath">コピー先のフォルダパス</param>
        public Copier(UserDto user, DrawerDto sourceDrawer, List<FileWithSourceDirPath> sourceFileAndPaths, DrawerDto targetDrawer, string targetContainerName, string targetDirPath)
        {
            this.user = user;
            this.sourceDrawer = sourceDrawer;
            this.sourceFileAndPaths = sourceFileAndPaths;
            this.targetDrawer = targetDrawer;
            this.targetContainerName = targetContainerName;

            // ダイアログ設定
            this.ui = new ProgressDialog();
            // The dialog's cancel only raises the flag; the worker checks it between items, so a
            // blob copy already started is allowed to finish.
            this.ui.Canceled += (b, c) => { this.Cancel(); };
            this.ui.Title = Resources.MsgBoxCaption;
            // Owned by the main window so the modal progress dialog stays in front of it while the
            // copy runs.
            this.ui.Owner = Application.Current.MainWindow;

            // ファイルマネージャの生成
            this.fileManager = new FileManager();
            // ログ情報格納リストの生成
            this.logEntities = new List<LogOperationEntity>();
            // サイズ情報マネージャの生成
            this.sizeManager = new SizeManager();

            //元データリストをFileDtoへ変換
            this.sourceFiles = new List<FileDto>();
            // Only the first path seen for each source container is kept, and an empty path
            // becomes "/". For example, two files from container c1 under "/docs" give one entry
            // c1 -> "/docs".
            this.containerDirPathMap = new Dictionary<string, string>();
            foreach (FileWithSourceDirPath fileAndPath in sourceFileAndPaths)
            {
                this.sourceFiles.Add(fileAndPath.File);
                if (!this.containerDirPathMap.ContainsKey(fileAndPath.File.ParentContainerName))
                {
                    this.containerDirPathMap.Add(fileAndPath.File.ParentContainerName, String.IsNullOrEmpty(fileAndPath.SourceDirPath) ? "/" : fileAndPath.SourceDirPath);
                }
            }
            // The target container is added only when it is not already a source container, so
            // when source and target are the same container the source path is the one kept.
            if (!this.containerDirPathMap.ContainsKey(targetContainerName)) this.containerDirPathMap.Add(targetContainerName, String.IsNullOrEmpty(targetDirPath) ? "/" : targetDirPath);

            this.sizeUpdateEntities = new Dictionary<string, SizeUpdateEntity>();
            
            // Snapshots stay off until the overwrite dialog returns one of the snapshot answers.
            this.isCreateSnapshot = false;
        }

        /// <summary>
        /// キャンセル処理
        /// </summary>
        private void Cancel()
        {
            // Can be reached from the dialog's Canceled event or from Copy() after the dialog has
            // closed while the worker is still running; later loop checks in CountSource and Copy
            // see the flag and return early.
            this.isCanceled = true;
            UpdateUI(() => ui.SubProcess = Resources.LabelGuideCancelingOnStatusBar);
        }

        /// <summary>
        /// コピー処理
        /// </summary>
        public void Copy()
        {
            // Resets the labels before the worker starts; UpdateUI runs this inline or through the
            // dispatcher depending on the calling thread.
            UpdateUI(() =>
            {
                ui.MainProcess = Resources.LabelGuidePreparingOnStatusBar;
                ui.SubProcess = null;
            });
            // The whole copy runs here so the dialog can stay responsive; UI changes from this
            // thread all go through UpdateUI.
            Thread t = new Thread(() =>
            {
                // Set only by the unexpected-error handlers, which have already closed the dialog,
                // so Complete is not called on it afterwards.
                bool failed = false;
                try
                {
                    try
                    {
                        // ファイル数をカウント
                        long sourceCount = CountSource(this.sourceFiles);
                        // The progress maximum is the full item count; Copy advances MainValue
                        // once for each file it visits and once for each folder it creates.
                        UpdateUI(() => ui.MainMax = sourceCount);
                        // 容量チェック
                        long addSize = this.sizeManager.GetAdditionFileSize(this.user, this.sourceDrawer, this.sourceFiles);
                        long subSize = this.sizeManager.GetSubtractionFileSize(this.user, this.targetDrawer, this.sourceFiles, this.targetContainerName);
                        this.sizeManager.CheckLimitSize(this.user.CompanyCode, this.targetDrawer.CabinetCode, addSize, subSize);
                        // Starts the recursive overload at the top-level selection and the chosen
                        // target container.
                        this.Copy(this.sourceFiles, this.targetContainerName);
                    }
                    catch (NotFoundException ex)
                    {
                        // 404エラーの場合
                        CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, ex.Message);
                    }
                    catch (SizeOverException ex)
                    {
                        // 容量オーバーの場合
                        CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, ex.Message);
                    }
                    catch (Exception e)
                    {
                        // The dialog is closed so that ShowDialog returns.
                        UpdateUI(() => ui.CloseDialog());
                        // 予期せぬエラー
                        Logger.SendErrorLog(e, "****コピー処理で予期せぬエラー****");
                        // A not-found or size-over error is only shown as a warning and still ends
                        // with Complete; any other exception closes the dialog and is logged.
                        failed = true;
                    }
                }
                finally
                {
                    // ストレージ容量を更新
                    try
                    {
                        // Runs even after a cancel or error, so the stored size totals match the
                        // blobs actually copied before the run stopped. There is at most one
                        // entity per target drawer.
                        SizeUpdateTable sizeUpdateTable = new SizeUpdateTable(Global.SelectedBackupGenerationStorageAccountName);
                        foreach (SizeUpdateEntity entity in this.sizeUpdateEntities.Values)
                        {
                            sizeUpdateTable.Add(entity);
                        }
                    }
                    catch (Exception e)
                    {
                        UpdateUI(() => ui.CloseDialog());
                        // 予期せぬエラー
                        Logger.SendErrorLog(e, "****コピー後の容量更新処理で予期せぬエラー****");
                        failed = true;
                    }

                    // ログ情報を書き込み
                    try
                    {
                        // The log table is touched only when at least one file or folder was
                        // copied.
                        if (this.logEntities != null && this.logEntities.Count > 0)
                        {
                            LogOperationTable logOperationTable = new LogOperationTable(null);
                            logOperationTable.Add(this.logEntities);
                        }
                    }
                    catch (Exception e)
                    {
                        UpdateUI(() => ui.CloseDialog());
                        // 予期せぬエラー
                        Logger.SendErrorLog(e, "****コピー後の操作ログ書き込み処理で予期せぬエラー****");
                        failed = true;
                    }
                }

                // After an unexpected error the dialog is already closed.
                if (!failed) UpdateUI(() => ui.Complete());
            });
            // The worker gets the caller's culture so resource strings it reads and formats match
            // the language of the main window.
            t.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            t.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            // The worker starts before ShowDialog, so its first UpdateUI calls wait in the
            // dispatcher queue until the modal dialog begins pumping messages.
            t.Start();

            // Blocks here until the dialog is closed, either by the user or by CloseDialog from an
            // error handler.
            ui.ShowDialog();
            // After a short pause, a worker that is still alive means the dialog closed early; the
            // flag is raised so the worker stops at its next check. Copy() does not wait for the
            // worker to end.
            Thread.Sleep(500);

            // まだスレッドが動作中の場合、キャンセル処理
            if (t.IsAlive) Cancel();
        }

        /// <summary>
        /// コピー対象をカウント
        /// </summary>
        /// <param name="sourceFiles">カウント対象のリスト</param>
        private long CountSource(List<FileDto> sourceFiles)
        {
            // Counts each file and each folder as one item. For each folder it also adds the file
            // count of its container and recurses into the subfolders found in the directory
            // table. For example, folder A holding 3 files and subfolder B holding 2 gives 1 + 3 +
            // (1 + 2) = 7.
            long allCount = 0;

            foreach (FileDto sourceFile in sourceFiles)
            {
                // 処理をキャンセル
                if (isCanceled)
                {
                    break;
                }

                // Parent-directory entries are neither counted nor copied, matching the way Copy
                // skips them.
                if (sourceFile.IsFile)
                {
                    UpdateUI(() => ui.SubProcess = sourceFile.Name);
                    // ファイルの場合
                    allCount++;
                }
                else if (!sourceFile.IsParentDir)
                {
                    UpdateUI(() => ui.SubProcess = sourceFile.Name);
                    // フォルダの場合
                    allCount++;

                    BlobContainer sourceContainer = new BlobContainer(sourceFile.ContainerName);
                    allCount += sourceContainer.GetFileCount();

                    MDirectoryTable mDirectoryTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                    // Subfolders are found by their parent container name; each row becomes a
                    // lightweight FileDto with only its name and container names set, which is all
                    // this method reads from them on the next level.
                    List<MDirectoryEntity> diretoryList = mDirectoryTable.SearchByPartitionKeyAndParentContainerName(sourceFile.CompanyCode, sourceFile.CabinetCode, sourceFile.DrawerCode, sourceFile.SubDrawerCode, sourceFile.ContainerName);
                    if (diretoryList != null && diretoryList.Count > 0)
                    {
                        List<FileDto> sourceFolders = new List<FileDto>();
                        foreach (MDirectoryEntity entity in diretoryList)
                        {
                            FileDto folder = new FileDto() { Name = entity.FolderName, ContainerName = entity.ContainerName, ParentContainerName = entity.ParentContainerName, IsFile = false, IsParentDir = false };
                            sourceFolders.Add(folder);
                        }
                        allCount += CountSource(sourceFolders);
                    }

                    // 処理をキャンセル
                    if (isCanceled)
                    {
                        // Checked again after the recursion so a cancel raised while a subtree was
                        // being counted also stops this level.
                        break;
                    }
                }
            }

            // After a cancel this is a partial count, but it is only used as the progress maximum.
            return allCount;
        }

        /// <summary>
        /// コピー処理
        /// </summary>
        /// <param name="sourceFiles">コピー対象のファイル情報リスト</param>
        /// <param name="targetContainer">コピー先のコンテナ名</param>
        public void Copy(List<FileDto> sourceFiles, string targetContainer)
        {
            // Runs once for each recursion level, so the label is set again for every folder
            // entered.
            UpdateUI(() => ui.MainProcess = Resources.LabelGuideCopyingOnStatusBar);
            foreach (FileDto sourceFile in sourceFiles)
            {
                // 処理をキャンセル
                if (isCanceled) return;

                // A file is copied as a single blob; a folder is recreated in the target and then
                // copied recursively.
                if (sourceFile.IsFile)
                {
                    // ファイルの場合、ファイルをコピー
                    UpdateUI(() =>
                    {
                        ui.SubMax = 1;
                        ui.SubProcess = sourceFile.Name;
                    });

                    // The source blob lives in the file's parent container under the file's own
                    // name.
                    Blob sourceBlob = new Blob(sourceFile.ParentContainerName, sourceFile.Name);
                    // A missing source blob throws NotFoundException, which leaves every recursion
                    // level and ends the whole run with a warning.
                    if (sourceBlob.ExistsWithRetry())
                    {
                        // With "all yes" stored, no check is made. Otherwise CheckOverwrite
                        // returns true when there is no conflict, asks the user when a same-name
                        // file exists, and returns the stored false once "all no" was chosen.
                        if (this.doOverwrite == true || ((this.doOverwrite == null || this.doOverwrite == false) && this.CheckOverwrite(sourceFile.Name, targetContainer, sourceFile.Name, true)))
                        {
                            // 新旧ファイルサイズと増減数の算出
                            long oldSize = 0;
                            // Defaults describe a brand-new file: no old size and one more file in
                            // the drawer.
                            int addCount = 1;
                            bool isContinue = true;
                            Blob targetBlob = new Blob(targetContainer, sourceFile.Name);
                            // An existing target that carries a LockUser is left untouched and
                            // reported; an unlocked target is either kept as a snapshot or
                            // overwritten in place.
                            if (targetBlob.ExistsWithRetry())
                            {
                                targetBlob.FetchAttributesWithRetry();
                                if (targetBlob.LockUser == null)
                                {
                                    isContinue = true;
                                    if (isCreateSnapshot == true)
                                    {
                                        // The snapshot keeps the old content, so the target's
                                        // current size is checked against the limit as an
                                        // addition. If this raises SizeOverException, the
                                        // top-level handler ends the run.
                                        this.sizeManager.CheckLimitSize(this.user.CompanyCode, this.targetDrawer.CabinetCode, targetBlob.Size, 0);
                                        // With a snapshot the copy counts as a new file: no old
                                        // size is subtracted and the file count grows by one.
                                        oldSize = 0;
                                        addCount = 1;
                                        targetBlob.CreateSnapshot();
                                    }
                                    else
                                    {
                                        // In-place overwrite replaces the old size and leaves the
                                        // file count unchanged. For example, overwriting 100 bytes
                                        // with 150 records old 100, new 150, count 0.
                                        oldSize = targetBlob.Size;
                                        addCount = 0;
                                    }
                                }
                                else
                                {
                                    isContinue = false;
                                }
                            }

                            if (isContinue == true)
                            {
                                // ファイル処理の開始
                                Stopwatch st = new Stopwatch();
                                st.Start();
                                try
                                {
                                    // 処理をキャンセル
                                    if (isCanceled) return;

                                    // After the copy, the target's attributes are reloaded and all
                                    // four lock fields are cleared and saved, so the new copy is
                                    // not treated as locked by the LockUser check above.
                                    sourceBlob.CopyTo(targetContainer);

                                    targetBlob.FetchAttributesWithRetry();
                                    targetBlob.LockUser = null;
                                    targetBlob.LockDate = null;
                                    targetBlob.LockType = null;
                                    targetBlob.LockUserId = null;
                                    targetBlob.SetAttributeWithRetry();
                                }
                                finally
                                {
                                    // Elapsed time covers only the blob copy and the lock reset,
                                    // and it is logged as the operation time.
                                    if (st != null && st.IsRunning) st.Stop();
                                }

                                // The source size is read afresh and recorded as the new size of
                                // the target file, then the copy is logged with paths taken from
                                // the container path map.
                                sourceBlob.FetchAttributesWithRetry();
                                // サイズ情報を更新リストに追加
                                AddSizeUpdate(oldSize, sourceBlob.Size, addCount);

                                // ログ情報に追加
                                AddCopyFileLogToList(this.containerDirPathMap[sourceFile.ParentContainerName], this.containerDirPathMap[targetContainer], sourceFile.Name, (int)st.ElapsedMilliseconds);
                            }
                            else
                            {
                                // A locked target is skipped with no size or log entry, but the
                                // progress count still advances below.
                                CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, Resources.MsgFileEditting, targetBlob.DispName, targetBlob.LockUser);
                            }
                        }
                    }
                    else
                    {
                        // Blobが見つからない場合
                        throw new NotFoundException(String.Format(Resources.MsgNotFound, sourceBlob.Name));
                    }

                    // Advanced for every file visited, whether it was copied, declined or skipped
                    // because it was locked.
                    UpdateUI(() =>
                    {
                        ui.MainValue++;
                    });
                }
                else if (!sourceFile.IsParentDir)
                {
                    // フォルダの場合
                    UpdateUI(() =>
                    {
                        // Folders reset the sub-progress to a single step like files; the folder's
                        // children report their own progress when Copy recurses into them.
                        ui.SubMax = 1;
                        ui.SubProcess = sourceFile.Name;
                    });

                    MDirectoryTable mDirectoryTableSearch = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                    // The source folder is looked up by its parent container and name; no match
                    // throws NotFoundException and ends the run.
                    List<MDirectoryEntity> directoryEntities = mDirectoryTableSearch.SearchByPartitionKeyAndParentContainerNameAndFolderName(sourceFile.CompanyCode, sourceFile.CabinetCode, sourceFile.DrawerCode, sourceFile.SubDrawerCode, sourceFile.ParentContainerName, sourceFile.Name);
                    if (directoryEntities.Count > 0)
                    {
                        // Pasting a folder into itself or one of its own subfolders is refused
                        // with a warning, and the folder is skipped without advancing the progress
                        // count.
                        if (this.isTargetIsSourcesSubFolder(sourceFile, targetContainer))
                        {
                            // 貼付先が自分自身のサブフォルダになってしまう場合
                            CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, Resources.MsgPasteFolderIsSubFolder, Path.GetFileName(this.containerDirPathMap[targetContainer]), sourceFile.Name);
                            continue;
                        }

                        // Same overwrite decision as for files, but CheckOverwrite is told this is
                        // a folder, so a same-name file blocks it and a same-name folder asks the
                        // user.
                        if (this.doOverwrite == true || ((this.doOverwrite == null || this.doOverwrite == false) && this.CheckOverwrite(sourceFile.Name, targetContainer, sourceFile.Name, false)))
                        {
                            // フォルダ処理の開始
                            Stopwatch st = new Stopwatch();
                            st.Start();
                            // コピー先にフォルダを作成
                            string createdContainerName = this.fileManager.CreateFolder(this.user, this.targetDrawer, targetContainer, sourceFile.Name);
                            if (!this.containerDirPathMap.ContainsKey(sourceFile.ContainerName))
                            {
                                // The child's display path is the parent path plus the folder
                                // name, without doubling the slash. For example, parent "/" gives
                                // "/A" and parent "/docs" gives "/docs/A".
                                this.containerDirPathMap.Add(sourceFile.ContainerName, this.containerDirPathMap[sourceFile.ParentContainerName].EndsWith("/") ? this.containerDirPathMap[sourceFile.ParentContainerName] + sourceFile.Name : this.containerDirPathMap[sourceFile.ParentContainerName] + "/" + sourceFile.Name);
                            }
                            if (!this.containerDirPathMap.ContainsKey(createdContainerName))
                            {
                                // The same path rule is applied on the target side so log entries
                                // for the folder's children can look up their destination path.
                                this.containerDirPathMap.Add(createdContainerName, this.containerDirPathMap[targetContainer].EndsWith("/") ? this.containerDirPathMap[targetContainer] + sourceFile.Name : this.containerDirPathMap[targetContainer] + "/" + sourceFile.Name);
                            }

                            // Only the folder creation and path mapping are timed; the recursive
                            // copy of the children is logged separately, item by item.
                            st.Stop();
                            // ログ情報に追加
                            AddCopyFolderLogToList(this.containerDirPathMap[sourceFile.ContainerName], this.containerDirPathMap[createdContainerName], sourceFile.Name, (int)st.ElapsedMilliseconds);

                            // 処理をキャンセル
                            if (isCanceled) return;

                            UpdateUI(() =>
                            {
                                ui.MainValue++;
                            });

                            // フォルダを再帰コピー
                            MDirectoryEntity directoryEntity = directoryEntities.FirstOrDefault();
                            List<FileDto> childFiles = this.fileManager.GetFileList(this.user, this.sourceDrawer, directoryEntity.ContainerName, true);
                            this.Copy(childFiles, createdContainerName);

                            // 処理をキャンセル
                            if (isCanceled) return;
                        }
                    }
                    else
                    {
                        // フォルダが見つからない場合
                        throw new NotFoundException(String.Format(Resources.MsgNotFound, sourceFile.Name));
                    }
                }
            }
        }

        /// <summary>
        /// サイズ更新情報を登録する
        /// </summary>
        /// <param name="oldFileSize">元ファイルのサイズ</param>
        /// <param name="newFileSize">新ファイルのサイズ</param>
        /// <param name="fileCount">ファイル増減数</param>
        private void AddSizeUpdate(long oldFileSize, long newFileSize, int fileCount)
        {
            // All copies accumulate into a single entity keyed by the target drawer, whatever
            // subfolder they land in. For example, two new files of 100 and 200 bytes give new
            // size 300, old size 0 and count 2.
            if (!this.sizeUpdateEntities.ContainsKey(this.targetDrawer.UniqueKey))
            {
                DateTime now = DateTime.Now;
                SizeUpdateEntity entity = new SizeUpdateEntity()
                {
                    PartitionKey = this.targetDrawer.UniqueKey,
                    RowKey = this.targetContainerName + now.ToString("_yyyyMMddhhmmssfff", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_" + Guid.NewGuid().ToString(),
                    Timestamp = now,
                    CompanyCode = this.targetDrawer.CompanyCode,
                    CabinetCode = this.targetDrawer.CabinetCode,
                    DrawerCode = this.targetDrawer.DrawerCode,
                    SubDrawerCode = this.targetDrawer.SubDrawerCode,
                    FilePath = this.targetContainerName,
                    OldFileSize = oldFileSize,
                    NewFileSize = newFileSize,
                    FileCount = fileCount
                };
                // The RowKey combines the top-level target container, the current time and a fresh
                // GUID, so every run writes a distinct row. FilePath also records the top-level
                // target container, not the subfolder.
                this.sizeUpdateEntities.Add(this.targetDrawer.UniqueKey, entity);
            }
            else
            {
                // Later copies only add to the totals; the RowKey and timestamp stay those of the
                // first copy in the run.
                this.sizeUpdateEntities[this.targetDrawer.UniqueKey].OldFileSize += oldFileSize;
                this.sizeUpdateEntities[this.targetDrawer.UniqueKey].NewFileSize += newFileSize;
                this.sizeUpdateEntities[this.targetDrawer.UniqueKey].FileCount += fileCount;
            }
        }

        /// <summary>
        /// 上書き確認
        /// </summary>
        /// <param name="sourcePath">変更元のパス</param>
        /// <param name="targetContainer">変更先のコンテナ名</param>
        /// <param name="name">変更後の名前</param>
        /// <param name="isFile">ファイルかどうか</param>
        /// <returns>trueの場合上書きを行い、falseの場合上書きをキャンセル</returns>
        private bool CheckOverwrite(string sourcePath, string targetContainer, string name, bool isFile)
        {
            // Returns true when the name is free in the target container. For a file, an existing
            // blob of that name asks the user, while a folder of that name refuses with a warning.
            // The folder case mirrors this.
            if (isFile)
            {
                // ファイルの場合
                Blob blob = new Blob(targetContainer, name);
                if (blob.ExistsWithRetry())
                {
                    return this.ShowConfirmDialog(sourcePath);
                }
                else
                {
                    MDirectoryTable mDirectoryTableSearch = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                    // The folder lookup uses the target drawer's keys together with the target
                    // container as the parent.
                    List<MDirectoryEntity> directoryEntities = mDirectoryTableSearch.SearchByPartitionKeyAndParentContainerNameAndFolderName(this.targetDrawer.CompanyCode, this.targetDrawer.CabinetCode, this.targetDrawer.DrawerCode, this.targetDrawer.SubDrawerCode, targetContainer, name);
                    if (directoryEntities.Count > 0)
                    {
                        // 同名フォルダが存在する場合
                        CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, Resources.MsgCantCopySameNameFolder, name);
                        return false;
                    }
                }
            }
            else
            {
                // フォルダの場合
                Blob blob = new Blob(targetContainer, name);
                if (blob.ExistsWithRetry())
                {
                    // ファイルが存在する場合
                    CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, Resources.MsgCantCopySameNameFile, name);
                    // A folder may not replace a file of the same name, so it is refused without
                    // asking.
                    return false;
                }
                else
                {
                    MDirectoryTable mDirectoryTableSearch = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                    List<MDirectoryEntity> directoryEntities = mDirectoryTableSearch.SearchByPartitionKeyAndParentContainerNameAndFolderName(this.targetDrawer.CompanyCode, this.targetDrawer.CabinetCode, this.targetDrawer.DrawerCode, this.targetDrawer.SubDrawerCode, targetContainer, name);
                    if (directoryEntities.Count > 0)
                    {
                        // An existing folder of the same name asks the user; when overwriting is
                        // chosen, the folder copy runs against the existing folder.
                        return this.ShowConfirmDialog(sourcePath);
                    }
                }
            }

            // No conflict of either kind, so the item is copied without asking.
            return true;
        }

        /// <summary>
        /// 上書き確認画面を表示し、ユーザーの選択結果を取得する
        /// </summary>
        /// <param name="sourcePath">変更元のパス</param>
        /// <returns>上書きを行う場合true</returns>
        private bool ShowConfirmDialog(string sourcePath)
        {
            // After an "all" answer the stored choice is returned without showing the dialog, and
            // the snapshot setting from that answer stays in force.
            if (this.doOverwrite != null)
            {
                return (bool)this.doOverwrite;
            }

            bool dialogResult = false;
            // The dialog is shown synchronously on the progress dialog's dispatcher, owned by it,
            // so the worker waits until the user answers.
            ui.Dispatcher.Invoke(() =>
            {
                ConfirmDialog confirmDialog = new ConfirmDialog(Visibility.Visible)
                {
                    Title = Resources.MsgBoxCaption,
                    Icon = System.Drawing.SystemIcons.Question,
                    Message = string.Format(Resources.MsgDoYouOverwrite, sourcePath),
                    Owner = ui
                };
                ConfirmDialogResult dr = confirmDialog.ShowDialog();

                // Every answer also sets the snapshot flag, which the file branch reads right
                // after this returns; the folder branch ignores it. An answer not listed here
                // leaves the result false and changes no flag.
                switch (dr)
                {
                    case ConfirmDialogResult.Yes:
                        this.isCreateSnapshot = false;
                        dialogResult = true;
                        break;
                    case ConfirmDialogResult.AllYes:
                        this.isCreateSnapshot = false;
                        this.doOverwrite = true;
                        dialogResult = true;
                        break;
                    case ConfirmDialogResult.No:
                        this.isCreateSnapshot = false;
                        dialogResult = false;
                        break;
                    case ConfirmDialogResult.AllNo:
                        this.isCreateSnapshot = false;
                        this.doOverwrite = false;
                        dialogResult = false;
                        break;
                    case ConfirmDialogResult.YesWithSnapshot:
                        this.isCreateSnapshot = true;
                        dialogResult = true;
                        break;
                    case ConfirmDialogResult.AllYesWithSnapshot:
                        this.isCreateSnapshot = true;
                        this.doOverwrite = true;
                        dialogResult = true;
                        break;
                }
            });
            return dialogResult;
        }

        /// <summary>
        /// ダイアログのプロパティ更新メソッド
        /// </summary>
        /// <param name="action">実行処理</param>
        private void UpdateUI(Action action)
        {
            // Runs the action inline on the dialog's thread and otherwise through a synchronous
            // Invoke, so the worker waits for each UI update to finish.
            if (ui.Dispatcher.CheckAccess()) action(); else ui.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// ファイルコピー完了後のログを登録するリストに追加する
        /// </summary>
        /// <param name="directoryPath">対象ファイルのフォルダパス</param>
        /// <param name="toDirectoryPath">コピー先フォルダパス</param>
        /// <param name="fileName">ファイル名</param>
        /// <param name="operationTime">操作時間</param>
        private void AddCopyFileLogToList(string directoryPath, string toDirectoryPath, string fileName, int operationTime)
        {
            DateTime now = DateTime.Now;
            // Both paths get a trailing slash so they can be joined with the name. For example,
            // "/docs" and "a.txt" give "/docs/a.txt", and "/" gives "/a.txt".
            directoryPath = directoryPath.EndsWith("/") ? directoryPath : directoryPath + "/";
            toDirectoryPath = toDirectoryPath.EndsWith("/") ? toDirectoryPath : toDirectoryPath + "/";

            LogOperationEntity logEntity = new LogOperationEntity()
            {
                PartitionKey = this.user.CompanyCode,
                RowKey = now.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_" + this.user.Id + "_" + Guid.NewGuid().ToString(),
                CompanyCode = this.user.CompanyCode,
                UserId = this.user.Id,
                UserName = this.user.Name,
                SessionId = this.user.SessionId,
                OperationCode = (int)CloudFileServer.Data.logOperationOperationCode.CopyFile,
                OperationTime = operationTime,
                CabinetCode = this.targetDrawer.CabinetCode,
                DrawerCode = this.targetDrawer.DrawerCode,
                SubDrawerCode = this.targetDrawer.SubDrawerCode,
                FilePath = directoryPath + fileName,
                FileName = fileName,
                ToFilePath = toDirectoryPath + fileName,
                LogTimestamp = now
            };
            // Entries are only collected here; the worker writes the whole list in one call after
            // the copy ends.
            this.logEntities.Add(logEntity);
        }

        /// <summary>
        /// ファイルコピー完了後のログを登録するリストに追加する(フォルダ単位)
        /// </summary>
        /// <param name="directoryPath">対象フォルダのパス</param>
        /// <param name="toDirectoryPath">コピー先フォルダパス</param>
        /// <param name="dirName">フォルダ名</param>
        /// <param name="operationTime">操作時間</param>
        private void AddCopyFolderLogToList(string directoryPath, string toDirectoryPath, string dirName, int operationTime)
        {
            DateTime now = DateTime.Now;
            // The folder's own path is passed in, so DirectoryPath includes the folder name. For
            // example, folder A under "/docs" logs "/docs/A/", while ToDirectoryPath is the new
            // folder's path under the target.
            directoryPath = directoryPath.EndsWith("/") ? directoryPath : directoryPath + "/";
            toDirectoryPath = toDirectoryPath.EndsWith("/") ? toDirectoryPath : toDirectoryPath + "/";

            LogOperationEntity logEntity = new LogOperationEntity()
            {
                PartitionKey = this.user.CompanyCode,
                RowKey = now.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_" + this.user.Id + "_" + Guid.NewGuid().ToString(),
                CompanyCode = this.user.CompanyCode,
                UserId = this.user.Id,
                UserName = this.user.Name,
                SessionId = this.user.SessionId,
                OperationCode = (int)CloudFileServer.Data.logOperationOperationCode.CopyFolder,
                OperationTime = operationTime,
                CabinetCode = this.targetDrawer.CabinetCode,
                DrawerCode = this.targetDrawer.DrawerCode,
                SubDrawerCode = this.targetDrawer.SubDrawerCode,
                DirectoryPath = directoryPath,
                FileName = dirName,
                ToDirectoryPath = toDirectoryPath,
                LogTimestamp = now
            };
            // Folder entries record directory paths rather than file paths, and the name goes into
            // FileName.
            this.logEntities.Add(logEntity);
        }

        /// <summary>
        /// 貼付先フォルダが、自フォルダ(または、ドロワ直下の場合は同じドロワ)のサブフォルダであるかを確認する
        /// </summary>
        /// <param name="sourceFolder">貼り付け対象フォルダの情報</param>
        /// <param name="targetContainerName">貼り付け先コンテナ名</param>
        /// <returns>サブフォルダの場合true</returns>
        private bool isTargetIsSourcesSubFolder(FileDto sourceFolder, string targetContainerName)
        {
            // ドロワ直下の貼り付け場合
            if (this.sourceDrawer.ContainerName == this.targetDrawer.ContainerName)
            {
                // Folders can only be nested when source and target share the drawer container, so
                // all directory rows of the source drawer are loaded once and walked in memory.
                MDirectoryTable directoryTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                List<MDirectoryEntity> directoryList = directoryTable.SearchByPartitionKey(this.sourceDrawer.CompanyCode, this.sourceDrawer.CabinetCode, this.sourceDrawer.DrawerCode, this.sourceDrawer.SubDrawerCode);

                bool isSubfolder = false;
                // Walks upward from the target through ParentContainerName. For example, if target
                // T's row has parent S and S is the source folder, the second step finds S and
                // returns true.
                string ancestorFolderContainerName = targetContainerName;
                while (true)
                {
                    // 上層のフォルダが見つからない場合
                    MDirectoryEntity directoryEntity = directoryList.Where(entity => entity.ContainerName == ancestorFolderContainerName).FirstOrDefault();
                    if (directoryEntity == null)
                    {
                        // No row for this container means the walk has left the directory table
                        // without meeting the source folder.
                        break;
                    }

                    // ドロワに到達した(ドロワまでたどり着いているので、isSubfolder=falseのままで判定を抜ける)
                    if (directoryEntity.ContainerName == this.sourceDrawer.ContainerName)
                    {
                        break;
                    }

                    // 自フォルダを上層に持っていた場合
                    if (directoryEntity.ContainerName == sourceFolder.ContainerName)
                    {
                        isSubfolder = true;
                        break;
                    }
                    // Moves up one level and tests the parent on the next pass.
                    ancestorFolderContainerName = directoryEntity.ParentContainerName;
                }
                return isSubfolder;
            }
            // コンテナ違いの場合
            else
            {
                // Folders in different drawer containers cannot contain one another, so no walk is
                // needed.
                return false;
            }
        }
    }
}
