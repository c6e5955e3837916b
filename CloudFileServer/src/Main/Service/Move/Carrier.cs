/*
 * Moves a selected set of files and folders from a source drawer into one target container in blob
 * and table storage. The work runs on a worker thread while the calling thread shows a modal
 * progress dialog, and every change to that dialog from the worker goes through UpdateUI. Move()
 * first counts items to set the progress maximum and checks the target cabinet's capacity. It then
 * handles each source entry: files are copied blob by blob with their snapshots, and folders go to
 * MoveFolder, which either merges into an existing same-named target folder or re-links directory
 * rows through MoveSubFolder. Along the way the code shares two maps from container name to path,
 * per-drawer pending size deltas, log entries and the overwrite and snapshot answers from the
 * confirm dialog. The pending size deltas and log entries are written only once, in Move()'s
 * finally block.
 */
using CfsUserEntity;
using CloudFileServer.AzureStorage.BlobStorage;
using CloudFileServer.AzureStorage.TableStorage;
using static CloudFileServer.Data.BlobCopy;
using CloudFileServer.Lib.Confirm;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Lib.Progress;
using CloudFileServer.Main.Service.Dto;
using CloudFileServer.Main.Service.File;
using CloudFileServer.Main.Service.Lock;
using CloudFileServer.Main.Service.Size;
using CloudFileServer.Properties;
using NorvaBex.Lib.MessageBox;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;

namespace CloudFileServer.Main.Service.Move
{
    /// <summary> 
    /// 移動実行クラス
    /// </summary> 
    class Carrier : ICarrier
    {
        //--------------------------------プロパティ-------------------------------
        /// <summary> ログインユーザ </summary> 
        private UserDto user;
        /// <summary> 元キャビネット </summary> 
        private DrawerDto sourceDrawer;
        /// <summary> 元ファイル一覧 </summary> 
        private List<FileDto> sourceFiles;
        /// <summary> 保存用|元ファイル一覧 </summary> 
        private List<FileWithSourceDirPath> sourceFileAndPaths;
        /// <summary> 移動先キャビネット </summary> 
        private DrawerDto targetDrawer;
        /// <summary> 移動先Container名 </summary> 
        private string targetContainerName;
        /// <summary> プログレスバー </summary> 
        private ProgressDialog ui;
        /// <summary> FileManager </summary> 
        private FileManager fileManager;
        /// <summary> 操作ログ格納リスト </summary> 
        private List<LogOperationEntity> logEntities;
        /// <summary> キャンセルフラグ </summary>
        private bool isCanceled;
        /// <summary> ディレクトリパス用Dictionary </summary>
        Dictionary<string, string> sourceContainerDirPathMap;
        /// <summary> ディレクトリパス用Dictionary </summary>
        Dictionary<string, string> targetContainerDirPathMap;

        /// <summary> 容量検証管理クラス </summary>
        private SizeManager sizeManager;
        /// <summary> 容量更新テーブル登録用 </summary>
        private Dictionary<string, SizeUpdateEntity> sizeUpdateEntities;
        /// <summary> 上書き確認ダイアログの「すべて上書きする」「すべてしない」を選択した場合にtrue/falseを格納する </summary>
        private bool? doOverwrite;

        /// <summary> スナップショット作成フラグ </summary> 
        private bool isCreateSnapshot;
        /// <summary> 
        /// コンストラクタ
        /// </summary> 
        /// <param name="user">ログインユーザ</param> 
        /// <param name="sourceDrawer">元キャビネット</param> 
        /// <param name="sourceFileAndPaths">元ファイル一覧</param> 
        /// <param name="targetDrawer">移動先キャビネット</param> 
        /// <param name="targetContainerName">移動先Container名</param> 
        /// <param name="targetDirPath">移動先フォルダ名</param> 
        public Carrier(UserDto user, DrawerDto sourceDrawer, List<FileWithSourceDirPath> sourceFileAndPaths, DrawerDto targetDrawer, string targetContainerName, string targetDirPath)
        {
            //--------------------変数の初期化-------------------
            this.user = user;
            // The source drawer stays fixed for the whole move; every later directory-table query
            // for source rows uses its company, cabinet, drawer and sub-drawer codes as the
            // partition.
            this.sourceDrawer = sourceDrawer;
            // Each item pairs a FileDto with the directory path it was selected from; the loop
            // below splits these into sourceFiles and sourceContainerDirPathMap.
            this.sourceFileAndPaths = sourceFileAndPaths;
            // The target drawer supplies the partition keys for re-created directory rows, the
            // cabinet for capacity checks, and the codes written into every operation log entry.
            this.targetDrawer = targetDrawer;
            // Also seeds targetContainerDirPathMap below, so every target path derived later
            // ultimately hangs off this container.
            this.targetContainerName = targetContainerName;
            // The worker reaches this dialog only through its Dispatcher: UpdateUI and
            // ShowConfirmDialog both marshal to it, so it must be created on the thread that will
            // call ShowDialog.
            ui = new ProgressDialog();

            //中断ボタン押下時のイベントハンドラ登録
            ui.Canceled += delegate
            {
                // Cancel only raises a flag; the worker checks it between items, so a blob copy
                // already under way finishes before the move stops.
                Cancel();
            };

            //メッセージウィンドウのタイトル
            ui.Title = Properties.Resources.MsgBoxCaption;

            //メインウィンドウを親に設定
            ui.Owner = Application.Current.MainWindow;

            //ファイルマネージャー
            fileManager = new FileManager();

            //操作ログリスト
            logEntities = new List<LogOperationEntity>();

            //容量検証管理
            sizeManager = new SizeManager();

            //--------------------切り取り元ファイルリスト-------------------
            sourceFiles = new List<FileDto>();

            //与えられた元パスに基づいてディレクトリパス用Dictionaryを作成
            sourceContainerDirPathMap = new Dictionary<string, string>();
            // Builds the flat list that Move and CountSource walk, plus the starting entries of
            // the source path map that later folder paths are derived from.
            foreach (var item in sourceFileAndPaths)
            {

                // Only the FileDto is kept for processing; the selection path matters only through
                // the map entry added below.
                sourceFiles.Add(item.File);
                // Only the first item seen for a container sets its path, so later items from the
                // same container with a different SourceDirPath don't change it. An empty
                // SourceDirPath becomes "/", for example container "c1" with "" maps to "/".
                if (!sourceContainerDirPathMap.ContainsKey(item.File.ParentContainerName))
                {
                    //containername, pathを入れる
                    sourceContainerDirPathMap.Add(item.File.ParentContainerName, (string.IsNullOrEmpty(item.SourceDirPath) ? "/" : item.SourceDirPath));
                }
            }

            //与えられた先パスに基づいてディレクトリパス用Dictionaryを作成
            targetContainerDirPathMap = new Dictionary<string, string>();
            // The target map starts with a single entry. Deeper target paths are added only as
            // MoveFolder and MoveSubFolder visit folders, each built from its parent's entry, so a
            // parent must be added before its child is looked up.
            targetContainerDirPathMap.Add(targetContainerName, (string.IsNullOrEmpty(targetDirPath) ? "/" : targetDirPath));

            //容量更新テーブル登録用 
            sizeUpdateEntities = new Dictionary<string, SizeUpdateEntity>();

            //スナップショット作成フラグ
            isCreateSnapshot = false;
        }

        /// <summary> 中止 </summary>
        private void Cancel()
        {
            // The flag is never reset, so once a move is cancelled the remaining checks in
            // CountSource, Move, MoveFolder and MoveSubFolder all see it.
            isCanceled = true;
            // Runs on the UI thread when called from the dialog's cancel event, and is marshalled
            // there when called after ShowDialog returns.
            UpdateUI(delegate { ui.SubProcess = Properties.Resources.LabelGuideCancelingOnStatusBar; });
        }

        /// <summary> 切り取り実行 </summary> 
        public void Move()
        {
            // Runs on the calling thread before the worker starts, so the dialog opens already
            // showing the preparing label.
            UpdateUI(delegate
            {
                ui.MainProcess = Properties.Resources.LabelGuidePreparingOnStatusBar;
                ui.SubProcess = null;
            });
            // All counting, capacity checks, copying and table writes happen on this thread, while
            // the calling thread stays blocked in ShowDialog further down.
            Thread thread = new Thread(delegate()
            {
                // Set only by the generic catch and the two catches inside finally. It stops
                // ui.Complete from running after the dialog has already been closed because of an
                // error. The three known exception types only show a warning, so Complete still
                // runs after them.
                bool failed = false;
                try
                {
                    //処理件数を取得
                    var sourceCount = CountSource(sourceFiles);
                    // MainMax counts every file plus every folder and its nested contents, so the
                    // later MainValue increments fill the bar; CountSource shows how that total is
                    // reached.
                    UpdateUI(() => ui.MainMax = sourceCount);

                    //ファイル容量がマイナスになる場合のために容量計算
                    long additionSize = 0;
                    //変更前保存容量
                    var oldFileSize = sizeManager.GetSubtractionFileSize(user, targetDrawer, sourceFiles, targetContainerName);

                    // Only a move across cabinets adds usage to the target cabinet. There the
                    // addition is the sizes from GetAdditionFileSize plus every snapshot's size,
                    // each fetched from storage. Within one cabinet additionSize stays 0, and the
                    // check that follows gets only the value from GetSubtractionFileSize.
                    if (sourceDrawer.CabinetCode != targetDrawer.CabinetCode)
                    {
                        //保存予定容量
                        additionSize = sizeManager.GetAdditionFileSize(user, sourceDrawer, sourceFiles);

                        // Snapshots are sized here because they are copied along with each file
                        // and so also count against the target cabinet.
                        foreach (var sourceFile in sourceFiles)
                        {
                            if (sourceFile.HasSnapshot)
                            {
                                foreach (var item in sourceFile.Snapshots)
                                {
                                    // A Blob built with a snapshot time refers to that snapshot
                                    // rather than to the current version, so its fetched Size is
                                    // the snapshot's own size.
                                    Blob blobItem = new Blob(item.ParentContainerName, item.Name, item.SnapshotTime);
                                    blobItem.FetchAttributesWithRetry();
                                    additionSize += blobItem.Size;
                                }

                            }
                        }
                    }

                    //容量検証
                    sizeManager.CheckLimitSize(user.CompanyCode, targetDrawer.CabinetCode, additionSize, oldFileSize);
                    //実際に移動を開始する
                    Move(sourceFiles, targetContainerName);

                    // Forces the bar to full whatever number of increments the move produced,
                    // since skipped items, merged folders and per-level folder steps don't always
                    // add up to the counted total.
                    UpdateUI(delegate
                    {
                        // Sets the bar from MainMax, which was filled in from CountSource at the
                        // start of the move.
                        ui.MainValue = ui.MainMax;
                        ui.SubProcess = null;
                    });
                }
                catch (NotFoundException e)
                {
                    // Thrown from Move when a selected file or folder no longer exists. It stops
                    // every remaining item, but the finally block still saves the size updates and
                    // logs gathered before it.
                    CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, e.Message);
                }
                catch (SizeOverException e)
                {
                    // Shown as a plain warning, like the other known exceptions; failed stays
                    // false, so the dialog is still marked complete.
                    CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, e.Message);
                }
                catch (FileLockedException e)
                {
                    // Raised in MoveFolder when a same-named blob in a merge target is locked. It
                    // aborts the whole move rather than just skipping that blob, which is how the
                    // file branch handles a lock.
                    CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, e.Message);
                }
                catch (Exception e)
                {
                    // Closing the dialog lets ShowDialog return on the UI thread.
                    UpdateUI(() => ui.CloseDialog());
                    // The error is logged after the dialog is told to close, so the calling thread
                    // can return from ShowDialog while logging goes on.
                    Logger.SendErrorLog(e, "****移動処理で予期せぬエラー****");
                    // Prevents ui.Complete from being called on a dialog that has already been
                    // closed.
                    failed = true;
                }
                finally
                {
                    // Runs after success, error or cancel alike, so partial moves still write
                    // their size deltas and operation logs for the work that was actually done.
                    try
                    {
                        //容量を更新する
                        SizeUpdateTable sizeUpdateTable = new SizeUpdateTable(Global.SelectedBackupGenerationStorageAccountName);
                        // AddSizeUpdate keeps one pending entity per drawer UniqueKey and is only
                        // ever called with sourceDrawer or targetDrawer. That makes at most two
                        // entries here, or one when both drawers share a key.
                        foreach (var item in sizeUpdateEntities.Values)
                        {
                            // Each entity is added separately; a failure partway through skips the
                            // rest of the loop and falls through to the catch below.
                            sizeUpdateTable.Add(item);
                        }
                    }
                    catch (Exception e)
                    {
                        // Same close-and-log handling as the main catch, so a table failure here
                        // also suppresses the completion display.
                        UpdateUI(() => ui.CloseDialog());
                        Logger.SendErrorLog(e, "****移動後の容量更新処理で予期せぬエラー****");
                        // Setting failed here also covers a move that otherwise succeeded, so the
                        // user sees no completion when the quota bookkeeping could not be saved.
                        failed = true;
                    }

                    // A separate try, so logs are still written when the size update above failed,
                    // and the other way round.
                    try
                    {
                        //操作ログを出力する
                        if (logEntities != null && logEntities.Count > 0)
                        {
                            LogOperationTable logOperationTable = new LogOperationTable(null);
                            // All operation log entries gathered during the move are written in
                            // one call, and only if at least one file or folder was logged.
                            logOperationTable.Add(logEntities);
                        }
                    }
                    catch (Exception e)
                    {
                        // A log write failure closes the dialog and suppresses completion, even
                        // though the files themselves have already moved.
                        UpdateUI(() => ui.CloseDialog());
                        Logger.SendErrorLog(e, "****移動後の操作ログ書き込み処理で予期せぬエラー****");
                        // This is the last place failed can change before the completion check
                        // that follows.
                        failed = true;
                    }
                }

                //完了表示する
                if (!failed) UpdateUI(delegate { ui.Complete(); });
            });

            // The worker thread takes the caller's culture, so the resource strings and number
            // formats it produces match the UI thread.
            thread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            // The UI culture picks the language of Properties.Resources strings read on the
            // worker, such as status labels and warning messages.
            thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            // Started before ShowDialog because ShowDialog blocks this thread until the dialog is
            // closed.
            thread.Start();

            // Returns when the dialog closes: after an error path calls CloseDialog, or when the
            // user closes it while the worker may still be running.
            ui.ShowDialog();
            // Gives a worker that is just finishing half a second to end before its state is
            // checked.
            Thread.Sleep(500);
            // A worker still alive here means the dialog closed mid-move. Setting the flag makes
            // it stop at its next check; this method returns without waiting for it to finish.
            if (thread.IsAlive)
            {
                Cancel();
            }
        }

        /// <summary> ファイル数算出 </summary>
        /// <param name="sourceFiles">コピー予定のファイルリスト</param>
        /// <param name="flag">フォルダの場合、サブフォルダチェックフラグ</param>
        /// <returns>処理数</returns>
        private long CountSource(List<FileDto> sourceFiles, bool flag = true)
        {
            // The total for the progress bar is 1 for each file and, for each folder, 1 plus its
            // direct blob count plus the same total for each child folder. For example, folder A
            // holding 3 blobs and subfolder B with 2 blobs gives 1 + 3 + (1 + 2) = 6.
            long cnt = 0;

            //切り取りファイル数を計算する
            foreach (var sourceFile in sourceFiles)
            {
                // On cancel, the partial count is returned; it is only used for MainMax, so an
                // incomplete value only affects the bar.
                if (isCanceled) // キャンセルされたかチェック
                    return cnt;

                //ファイルの場合
                if (sourceFile.IsFile)
                {
                    // Shows the item being counted, so a long count over large folder trees is
                    // visible in the dialog.
                    UpdateUI(() => ui.SubProcess = sourceFile.Name);

                    // Each file adds one step, matching the single MainValue increment the file
                    // branch of Move makes for an existing source file.
                    cnt++;
                }
                else if (!sourceFile.IsParentDir)//フォルダの場合
                {
                    // Parent-directory entries are skipped entirely, both here and in Move, so
                    // they never add steps.
                    UpdateUI(() => ui.SubProcess = sourceFile.Name);

                    //フォルダ
                    cnt++;

                    //フォルダに含まれるファイル
                    BlobContainer dir = new BlobContainer(sourceFile.ContainerName);
                    // Counts only the blobs directly in this folder's own container; nested
                    // folders are added by the recursion below.
                    cnt += dir.GetFileCount();

                    //サブフォルダ
                    MDirectoryTable directoryTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                    // Child folder rows are those whose parent is this folder's container,
                    // searched within the codes carried by this FileDto.
                    List<MDirectoryEntity> entities = directoryTable.SearchByPartitionKeyAndParentContainerName(sourceFile.CompanyCode, sourceFile.CabinetCode, sourceFile.DrawerCode, sourceFile.SubDrawerCode, sourceFile.ContainerName);
                    // A null or empty result means no subfolders; the folder and its blobs have
                    // already been counted.
                    if (entities != null && entities.Count > 0)
                    {
                        List<FileDto> targetFiles = new List<FileDto>();
                        // Child rows are turned into folder FileDtos so that the same loop and
                        // recursion handle any depth of nesting.
                        foreach (var entity in entities)
                        {
                            //Name, ContainerName, ParentContainerName, IsFile以外はとりあえずNullとしておく
                            FileDto target = new FileDto()
                            {
                                Name = entity.FolderName,
                                ContainerName = entity.ContainerName,
                                ParentContainerName = entity.ParentContainerName,
                                IsFile = false,
                                IsParentDir = false
                            };
                            targetFiles.Add(target);
                        }

                        // The recursive total for each level of subfolders is added to this
                        // folder's count.
                        cnt += CountSource(targetFiles);
                    }

                    // Checked again after a possibly long subtree walk, so a cancel during deep
                    // recursion stops further counting promptly.
                    if (isCanceled) // キャンセルされたかチェック
                        return cnt;
                }
            }
            // The full count is returned only when no cancel was seen during the walk.
            return cnt;
        }

        /// <summary>Blob切り取りを実行</summary>
        /// <param name="sourceFiles">移動予定のファイルリスト</param>
        /// <param name="targetContainer">移動先Container名</param>
        private void Move(List<FileDto> sourceFiles, string targetContainer)
        {
            // Switches the main label from preparing to cutting once counting and the capacity
            // check have passed.
            UpdateUI(delegate { ui.MainProcess = Properties.Resources.LabelGuideCuttingOnStatusBar; });
            //切り取りを実行する
            foreach (var sourceFile in sourceFiles)
            {
                // Checked once per selected item; a cancel leaves items already moved where they
                // are and the rest untouched.
                if (isCanceled) // キャンセルされたかチェック
                    return;

                //ファイルの場合
                if (sourceFile.IsFile)
                {
                    UpdateUI(delegate
                    {
                        // SubMax is reset to 1 for each item, so the sub bar shows one step per
                        // file.
                        ui.SubMax = 1;
                        ui.SubProcess = sourceFile.Name;
                    });

                    // A file is a blob named after the file inside its parent folder's container.
                    Blob source = new Blob(sourceFile.ParentContainerName, sourceFile.Name);
                    // A missing source blob throws NotFoundException, which ends the whole move,
                    // not just this item; Move() catches it.
                    if (source.ExistsWithRetry())
                    {
                        // CheckOverwrite is asked for every file. When doOverwrite is already set,
                        // a conflicting file takes that answer without a prompt. A skipped file
                        // still advances the main progress counter below.
                        if (CheckOverwrite(sourceFile.Name, targetContainer, sourceFile.Name, true))
                        {
                            //ファイルのプロパティ情報取得
                            source.FetchAttributesWithRetry();

                            //操作ログ(移動)ファイルサイズ
                            long beforeFileSize = 0L;
                            //スナップショット新規作成時　0KB未満のデータ
                            int subtractionMinusFile = 1;
                            //ロックの有無確認
                            bool doLockChecked = (source.LockUser == null);

                            //移動先に同名ファイルが存在する場合、移動先は削除
                            Blob target = new Blob(targetContainer, sourceFile.Name);
                            // An existing target has two possible outcomes when neither blob is
                            // locked. With a snapshot, the current target is kept as a snapshot
                            // and the move is counted as new data (old 0, count +1). Without a
                            // snapshot, it is overwritten in place (old = target size, count 0).
                            // For example, a 120 KB source over a 100 KB target gives old 100, new
                            // 120, count 0, a net +20 KB.
                            if (target.ExistsWithRetry())
                            {
                                //ファイルのプロパティ情報取得
                                target.FetchAttributesWithRetry();

                                //移動先ファイルのロックの有無
                                if ((target.LockUser == null) && doLockChecked)
                                {
                                    doLockChecked = true;
                                    // The value comes from the confirm dialog. When doOverwrite
                                    // already holds an "all" answer, no new dialog appears and the
                                    // snapshot choice from that earlier dialog still applies.
                                    if (isCreateSnapshot)
                                    {
                                        //スナップショットを作成する場合は容量検証/減算用のファイル容量を0にする
                                        if (sourceDrawer.CabinetCode != targetDrawer.CabinetCode)
                                        {
                                            // Across cabinets, the capacity check adds the
                                            // source's snapshots and the existing target's size,
                                            // since the old target remains as a snapshot in the
                                            // target cabinet.
                                            long size = 0;
                                            if (sourceFile.HasSnapshot)
                                            {
                                                foreach (var item in sourceFile.Snapshots)
                                                {
                                                    Blob blobItem = new Blob(item.ParentContainerName, item.Name, item.SnapshotTime);
                                                    blobItem.FetchAttributesWithRetry();
                                                    // Each snapshot's size is fetched from storage
                                                    // separately, because the FileDto only carries names
                                                    // and snapshot times.
                                                    size += blobItem.Size;
                                                }
                                            }
                                            // The existing target's size is included because its
                                            // snapshot is kept rather than replaced.
                                            size += target.Size;

                                            // Passed as extra usage with nothing subtracted; a
                                            // capacity failure here throws out of Move before any
                                            // snapshot or copy is made for this file.
                                            sizeManager.CheckLimitSize(user.CompanyCode, targetDrawer.CabinetCode, size, 0);
                                        }
                                        else
                                        {
                                            // Within one cabinet, the source's snapshots already
                                            // count there, so only the retained target version
                                            // adds usage.
                                            sizeManager.CheckLimitSize(user.CompanyCode, targetDrawer.CabinetCode, target.Size, 0);
                                        }

                                        beforeFileSize = 0L;
                                        subtractionMinusFile = 1;
                                        // The snapshot is taken before the copy at 444 overwrites
                                        // the target, so the previous content survives as a
                                        // snapshot.
                                        target.CreateSnapshot();
                                    }
                                    else
                                    {
                                        // Without a snapshot, the old target size is recorded as
                                        // replaced, so the target drawer's usage changes only by
                                        // the size difference.
                                        beforeFileSize = target.Size;
                                        // A count of 0 means the file replaces an existing one, so
                                        // the target's file count doesn't grow.
                                        subtractionMinusFile = 0;
                                    }
                                }
                                else
                                {
                                    // Either blob being locked blocks the move; the warning below
                                    // names the target's lock holder first, and the source's
                                    // otherwise.
                                    doLockChecked = false;
                                }

                            }


                            //移動先ファイルがロックされていないかチェック
                            if (doLockChecked)
                            {
                                // Times only the copy and delete work; the elapsed milliseconds go
                                // into the file's operation log entry.
                                var operationMoveTime = new Stopwatch();
                                operationMoveTime.Start();
                                try
                                {
                                    //スナップショットが存在する場合、移動する
                                    if (sourceFile.HasSnapshot)
                                    {
                                        // Each source snapshot is copied over the target blob and
                                        // then frozen as a new target snapshot. The current
                                        // version is copied last at 444, so the target's base blob
                                        // ends up holding it.
                                        foreach (var item in sourceFile.Snapshots)
                                        {
                                            // A cancel here returns before the source is deleted,
                                            // so the source keeps all its data, while the target
                                            // may hold some copied snapshots.
                                            if (isCanceled) // キャンセルされたかチェック
                                                return;

                                            //ファイルコピー時はノンスナップショットもコピーされるので先にコピーしておく
                                            Blob copySource = new Blob(item.ParentContainerName, item.Name, item.SnapshotTime);
                                            // The copy lands on the target blob of the same name,
                                            // replacing whatever the previous iteration left
                                            // there.
                                            copySource.CopyTo(targetContainer);

                                            //その後、コピー先に対してスナップショットを作成する
                                            Blob createSnapshotBlob = new Blob(targetContainer, item.Name);
                                            // Freezes the snapshot copy just made, before the next
                                            // iteration or the final copy overwrites the base
                                            // blob.
                                            createSnapshotBlob.CreateSnapshot();
                                        }
                                    }

                                    //ファイルの移動
                                    if (isCanceled) // キャンセルされたかチェック
                                        return;
                                    // The current version is copied last, so the target's base
                                    // blob ends up with the latest content.
                                    source.CopyTo(targetContainer);
                                    // Attributes are refreshed after the copy, so source.Size and
                                    // source.Snapshots reflect storage when the size deltas are
                                    // recorded.
                                    source.FetchAttributesWithRetry();
                                    // Records the file in the target drawer with the before size
                                    // and count chosen above.
                                    AddSizeUpdate(targetDrawer, targetContainer, beforeFileSize, source.Size, subtractionMinusFile);

                                    //スナップショットが存在する場合
                                    if (source.HasSnapshot)
                                    {
                                        // Each source snapshot now also exists in the target, so
                                        // each one is recorded there as an added file of its own
                                        // size.
                                        foreach (var item in source.Snapshots)
                                        {
                                            item.FetchAttributesWithRetry();
                                            AddSizeUpdate(targetDrawer, targetContainer, 0, item.Size, 1);
                                        }
                                    }

                                    //移動先Containerと移動元Containerが同じ場合は、削除を行わない
                                    if (sourceFile.ParentContainerName != targetContainer)
                                    {
                                        //ファイル削除
                                        source.Delete();
                                        // Uses attributes fetched before the delete, so the source
                                        // drawer is reduced by the deleted blob's size and one
                                        // file. The delete is skipped when source and target
                                        // containers match, because the blob was copied onto
                                        // itself.
                                        AddSizeUpdate(sourceDrawer, sourceFile.ParentContainerName, source.Size, 0, -1);

                                        //スナップショットが存在する場合
                                        if (source.HasSnapshot)
                                        {
                                            foreach (var item in source.Snapshots)
                                            {
                                                // Each snapshot of the deleted source also frees its
                                                // size and one file from the source drawer.
                                                AddSizeUpdate(sourceDrawer, sourceFile.ParentContainerName, item.Size, 0, -1);
                                            }
                                        }
                                    }
                                }
                                finally
                                {
                                    // The stopwatch stops even when a copy throws, although in
                                    // that case the exception skips the log entry.
                                    if (operationMoveTime != null && operationMoveTime.IsRunning)
                                        operationMoveTime.Stop();
                                }

                                //操作ログにスナップショットを含まない１つのファイルがコピーされたことを登録する
                                AddMoveFileLogToList(sourceContainerDirPathMap[sourceFile.ParentContainerName], targetContainerDirPathMap[targetContainer], sourceFile.Name, (int)operationMoveTime.ElapsedMilliseconds);
                            }
                            else
                            {
                                // A blocked file shows a warning and the loop goes on with the
                                // next item; no size or log entry is recorded for it.
                                CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgFileEditting, (target.LockUser != null ? target.DispName : source.DispName), (target.LockUser != null ? target.LockUser : source.LockUser));
                            }
                        }

                        // Every existing source file advances the bar once, whether it was moved,
                        // declined at the overwrite prompt, or blocked by a lock.
                        UpdateUI(delegate { ui.MainValue++; });
                    }
                    else
                    {
                        // Thrown only when the source blob is gone; it carries the resource
                        // message formatted with the blob name.
                        throw new NotFoundException(string.Format(Properties.Resources.MsgNotFound, source.Name));
                    }
                }
                else if (!sourceFile.IsParentDir)//フォルダの場合
                {
                    // The sub bar is reset for the folder; MoveFolder then updates SubProcess as
                    // it walks the folder's blobs and subfolders.
                    UpdateUI(delegate
                    {
                        ui.SubMax = 1;
                        ui.SubProcess = sourceFile.Name;
                    });

                    MDirectoryTable directoryTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                    // Confirms the folder row still exists under its recorded parent with the same
                    // name before any work is done.
                    List<MDirectoryEntity> entities = directoryTable.SearchByPartitionKeyAndParentContainerNameAndFolderName(sourceFile.CompanyCode, sourceFile.CabinetCode, sourceFile.DrawerCode, sourceFile.SubDrawerCode, sourceFile.ParentContainerName, sourceFile.Name);
                    // An empty result means the folder was removed or renamed after selection,
                    // which ends the move with NotFoundException.
                    if (entities.Count > 0)
                    {
                        //自分自身へのフォルダコピー
                        if (isTargetIsSourcesSubFolder(sourceFile, targetContainer))
                        {

                            // The warning shows the last segment of the target path and the folder
                            // name; continue skips only this folder.
                            CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgPasteFolderIsSubFolder, System.IO.Path.GetFileName(targetContainerDirPathMap[targetContainer]), sourceFile.Name);
                            continue;
                        }

                        // A stored "all yes" moves the folder without checks. When nothing is
                        // stored, CheckOverwrite decides and may prompt. A stored "all no" skips
                        // the folder without checking for a conflict.
                        if ((doOverwrite == true) || ((doOverwrite == null) && CheckOverwrite(sourceFile.Name, targetContainerName, sourceFile.Name, false)))
                        {
                            // The folder keeps its own name in the target; MoveFolder looks that
                            // name up under the target container to choose between merging and
                            // re-linking.
                            MoveFolder(sourceFile.ContainerName, sourceFile.ParentContainerName, targetDrawer, targetContainer, sourceFile.Name);
                        }
                    }
                    else
                    {
                        throw new NotFoundException(string.Format(Properties.Resources.MsgNotFound, sourceFile.Name));
                    }
                }
            }
        }

        /// <summary> フォルダ移動 </summary>
        /// <param name="sourceContainerName">移動するフォルダのContainerName</param>
        /// <param name="sourceParentContainerName">移動するフォルダの親フォルダContainerName</param>
        /// <param name="targetDrawer">移動先キャビネット</param>
        /// <param name="targetContainerName">移動先親フォルダContainerName</param>
        /// <param name="targetFolderName">移動先フォルダ名</param>
        public void MoveFolder(string sourceContainerName, string sourceParentContainerName, DrawerDto targetDrawer, string targetContainerName, string targetFolderName)
        {
            // Shows the folder being processed, both for the top-level call and for each recursive
            // call on a subfolder.
            UpdateUI(delegate { ui.SubProcess = targetFolderName; });

            MDirectoryTable mDirectoryTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
            // A same-named folder under the target parent means a merge: blobs are copied into
            // that folder's container. Otherwise the source folder's directory rows are re-linked
            // under the target, and its containers keep their names.
            List<MDirectoryEntity> targetEntities = mDirectoryTable.SearchByPartitionKeyAndParentContainerNameAndFolderName(targetDrawer.CompanyCode, targetDrawer.CabinetCode, targetDrawer.DrawerCode, targetDrawer.SubDrawerCode, targetContainerName, targetFolderName);
            if (targetEntities.Count > 0)
            {
                //コピー元のディレクトリパスを作成する
                if (!sourceContainerDirPathMap.ContainsKey(sourceContainerName))
                {
                    // The source folder's path is its parent's path plus its name, with "/"
                    // inserted unless the parent path already ends in one. For example, "/docs"
                    // and "a" give "/docs/a", and "/" and "a" give "/a". The parent must already
                    // be in the map.
                    sourceContainerDirPathMap.Add(sourceContainerName, sourceContainerDirPathMap[sourceParentContainerName].EndsWith("/") ? sourceContainerDirPathMap[sourceParentContainerName] + targetFolderName : sourceContainerDirPathMap[sourceParentContainerName] + "/" + targetFolderName);
                }

                //コピー先のディレクトリパスを作成する
                var CopiedFolder = targetEntities.FirstOrDefault();
                // The path for the existing target folder is derived the same way, from its
                // parent's entry in the target map.
                if (!targetContainerDirPathMap.ContainsKey(CopiedFolder.ContainerName))
                {
                    //containername, pathを入れる
                    targetContainerDirPathMap.Add(CopiedFolder.ContainerName, targetContainerDirPathMap[CopiedFolder.ParentContainerName].EndsWith("/") ? targetContainerDirPathMap[CopiedFolder.ParentContainerName] + CopiedFolder.FolderName : targetContainerDirPathMap[CopiedFolder.ParentContainerName] + "/" + CopiedFolder.FolderName);
                }

                //サブフォルダ以下のファイル・フォルダをコピー
                mDirectoryTable.newCloudTable(Global.SelectedBackupGenerationStorageAccountName);
                // Child folders of the source folder are merged first, each into the existing
                // target folder, and each child again chooses between merging and re-linking.
                List<MDirectoryEntity> entities = mDirectoryTable.SearchByPartitionKeyAndParentContainerName(sourceDrawer.CompanyCode, sourceDrawer.CabinetCode, sourceDrawer.DrawerCode, sourceDrawer.SubDrawerCode, sourceContainerName);
                foreach (var item in entities)
                {
                    // The recursive call searches for a same-named child under the target folder's
                    // container.
                    MoveFolder(item.ContainerName, item.ParentContainerName, targetDrawer, CopiedFolder.ContainerName, item.FolderName);
                }

                //フォルダ直下のBlobを取得し、コピー先へコピーする
                BlobContainer copyContainer = new BlobContainer(sourceContainerName);
                // Lists only the blobs directly in the source folder's container; children were
                // handled by the recursion above.
                var blobs = copyContainer.ListBlobsWithRetry();
                // Starts as the number of base blobs and grows by one for each snapshot copied,
                // giving the file count removed from the source drawer at 708.
                var blobsCount = blobs.Length;
                // Adds up base and snapshot sizes. For example, blobs of 10 and 20 plus a 5-size
                // snapshot give size 35 and blobsCount 3, which the source drawer loses at 708.
                long size = 0;
                foreach (Blob blob in blobs)
                {
                    // Shows each blob name in turn, with one sub step per blob.
                    UpdateUI(delegate
                    {
                        ui.SubProcess = blob.Name;
                        ui.SubMax = 1;
                    });

                    //操作ログ書き込みのためのストップウォッチ
                    var stopwatch = new Stopwatch();
                    stopwatch.Start();
                    try
                    {
                        //移動先に同名ファイルが在る場合、バージョン登録しないで削除する
                        Blob deleteBlob = new Blob(CopiedFolder.ContainerName, blob.Name);
                        // Whether the target existed before the copy decides below how the size
                        // delta is recorded.
                        bool targetExisted = deleteBlob.ExistsWithRetry();
                        if (targetExisted)
                        {
                            //ファイルの再読み込みする
                            deleteBlob.FetchAttributesWithRetry();

                            //ロックされていないか確認
                            if (deleteBlob.LockUser == null)
                            {
                                // No prompt is shown inside a merge; the snapshot choice from the
                                // earlier confirm dialog applies to every conflicting blob.
                                if (isCreateSnapshot)
                                {
                                    //スナップショットを作成する場合は容量検証用のファイル容量を0にする
                                    if (sourceDrawer.CabinetCode != targetDrawer.CabinetCode)
                                    {
                                        // Across cabinets the check adds the source blob's
                                        // snapshots and the retained target size, as the file
                                        // branch of Move does.
                                        long volumeSize = 0;
                                        if (blob.HasSnapshot)
                                        {
                                            foreach (var item in blob.Snapshots)
                                            {
                                                item.FetchAttributesWithRetry();
                                                volumeSize += item.Size;
                                            }
                                        }

                                        volumeSize += deleteBlob.Size;

                                        // A capacity failure here throws out of the whole move,
                                        // leaving blobs already merged in place.
                                        sizeManager.CheckLimitSize(user.CompanyCode, targetDrawer.CabinetCode, volumeSize, 0);
                                    }
                                    else
                                    {
                                        // Within one cabinet only the retained target version adds
                                        // usage.
                                        sizeManager.CheckLimitSize(user.CompanyCode, targetDrawer.CabinetCode, deleteBlob.Size, 0);
                                    }

                                    // Keeps the old target content as a snapshot before the copy
                                    // at 648 overwrites it.
                                    deleteBlob.CreateSnapshot();
                                }
                            }
                            else
                            {
                                // A locked target blob aborts the entire move with
                                // FileLockedException, unlike the file branch, which only warns
                                // and skips.
                                throw new FileLockedException(string.Format(Properties.Resources.MsgFileEditting, deleteBlob.DispName, deleteBlob.LockUser));
                            }
                        }

                        //スナップショットが存在する場合、移動する
                        if (blob.HasSnapshot)
                        {
                            foreach (var item in blob.Snapshots)
                            {
                                // A cancel returns from this call before the source container is
                                // deleted, so source blobs not yet copied stay where they are.
                                if (isCanceled) // キャンセルされたかチェック
                                    return;

                                //ファイルコピー時はノンスナップショットもコピーされるので先にコピーしておく
                                item.CopyTo(CopiedFolder.ContainerName);

                                //その後、コピー先に対してスナップショットを作成する
                                Blob createSnapshotBlob = new Blob(CopiedFolder.ContainerName, item.Name);
                                // Freezes each copied snapshot before the next copy overwrites the
                                // base blob.
                                createSnapshotBlob.CreateSnapshot();
                            }
                        }

                        //ファイルのコピー
                        if (isCanceled) // キャンセルされたかチェック
                            return;
                        // The current version is copied last, so the target base blob holds the
                        // latest content.
                        blob.CopyTo(CopiedFolder.ContainerName);

                        // These defaults treat the blob as a new file in the target; they change
                        // only if a target existed and no snapshot was taken.
                        long beforeFileSize = 0;
                        //スナップショットを作成しない場合
                        int subtractionMinusFile = 1;

                        // Built with the same container and name as deleteBlob, so it refers to
                        // the same target blob after the copy.
                        Blob targetBlob = new Blob(CopiedFolder.ContainerName, blob.Name);
                        // Uses the existence seen before the copy, since after the copy the blob
                        // always exists.
                        if (targetExisted)
                        {
                            targetBlob.FetchAttributesWithRetry();

                            if (isCreateSnapshot)
                            {
                                // When a snapshot was taken, the copy counts as an added file,
                                // because the old version remains as a snapshot.
                                beforeFileSize = 0;
                                subtractionMinusFile = 1;
                            }
                            else
                            {
                                // Without a snapshot, deleteBlob still holds the attributes
                                // fetched before the overwrite, so its Size is the replaced
                                // version's size.
                                beforeFileSize = deleteBlob.Size;
                                subtractionMinusFile = 0;
                            }
                        }

                        // Refreshes the source attributes, so Size and Snapshots reflect storage
                        // for the totals that follow.
                        blob.FetchAttributesWithRetry();
                        // Adds to the folder total that the source drawer loses once the container
                        // is deleted.
                        size += blob.Size;

                        // Records this blob in the target drawer; the key is the drawer, so the
                        // container name matters only for the first entry.
                        AddSizeUpdate(targetDrawer, CopiedFolder.ContainerName, beforeFileSize, blob.Size, subtractionMinusFile);

                        //スナップショットが存在する場合
                        if (blob.HasSnapshot)
                        {
                            foreach (var item in blob.Snapshots)
                            {
                                item.FetchAttributesWithRetry();
                                size += item.Size;
                                blobsCount++;
                                // Each copied snapshot counts as one more file of its own size in
                                // the target, and blobsCount grows to match on the source side.
                                AddSizeUpdate(targetDrawer, CopiedFolder.ContainerName, 0, item.Size, 1);
                            }
                        }
                    }
                    finally
                    {
                        // Stopped even if the copy throws; an exception skips the log entry that
                        // follows.
                        if (stopwatch != null && stopwatch.IsRunning)
                            stopwatch.Stop();
                    }

                    //操作ログにスナップショットを含まない１つのファイルがコピーされたことを登録する
                    AddMoveFileLogToList(sourceContainerDirPathMap[sourceContainerName], targetContainerDirPathMap[CopiedFolder.ContainerName], blob.Name, (int)stopwatch.ElapsedMilliseconds);

                    // One bar step per base blob, matching CountSource's count of a folder's
                    // blobs.
                    UpdateUI(delegate { ui.MainValue++; });
                }

                //移動先Containerと移動元Containerが同じ場合は、削除処理を行わない
                if (sourceContainerName != CopiedFolder.ContainerName)
                {
                    //ディレクトリ削除
                    mDirectoryTable.Delete(sourceDrawer.CompanyCode, sourceDrawer.CabinetCode, sourceDrawer.DrawerCode, sourceDrawer.SubDrawerCode, sourceContainerName);
                    //Container削除 
                    copyContainer.Delete();

                    // The source drawer loses everything counted in the blob loop, since both the
                    // directory row and the container were deleted just before. This is skipped
                    // when the source and target folder are the same container.
                    AddSizeUpdate(sourceDrawer, sourceContainerName, size, 0, -blobsCount);
                }

                // A cancel here skips only the final bar step; the folder's blobs have already
                // been handled.
                if (isCanceled) // キャンセルされたかチェック
                    return;

                // The last step for the folder itself, matching the 1 that CountSource counts for
                // each folder.
                UpdateUI(delegate { ui.MainValue++; });
            }
            else//コピーするフォルダが、自分自身以下のフォルダではなく且つ同名フォルダなし場合
            {
                //処理対象フォルダ数をカウント
                UpdateUI(delegate { ui.SubMax = 1; });

                //コピーファイルテーブル取得
                List<MDirectoryEntity> entities = mDirectoryTable.SearchByContainerName(sourceContainerName);
                // Looks up the source folder's row by its container name; with no row, only the
                // size updates below still run.
                var entity = entities.FirstOrDefault();
                if (entity != null)
                {
                    // A different top container means the folder came from another drawer. Its row
                    // is removed and re-added with the target drawer's keys, and its descendants
                    // are copied by MoveSubFolder. Within the same drawer only the parent pointer
                    // changes. Containers and blobs are not copied in either case.
                    if (entity.TopContainerName != targetDrawer.ContainerName)
                    {
                        //操作ログ(移動)のためのストップウォッチ
                        var operationMoveTime = new Stopwatch();
                        operationMoveTime.Start();

                        string containerName;
                        try
                        {
                            //コピー元の行に対応するContainerのパスを作成
                            if (!sourceContainerDirPathMap.ContainsKey(entity.ContainerName))
                            {
                                //containername, pathを入れる
                                sourceContainerDirPathMap.Add(entity.ContainerName, sourceContainerDirPathMap[entity.ParentContainerName].EndsWith("/") ? sourceContainerDirPathMap[entity.ParentContainerName] + entity.FolderName : sourceContainerDirPathMap[entity.ParentContainerName] + "/" + entity.FolderName);
                            }

                            //コピー元を削除
                            mDirectoryTable.newCloudTable(Global.SelectedBackupGenerationStorageAccountName);
                            // The old row is deleted because PartitionKey, part of a table
                            // entity's key, changes to the target drawer's key and can't be
                            // updated in place.
                            mDirectoryTable.Delete(entities);

                            //コピー先を設定
                            containerName = entity.ContainerName;
                            // Retargets the same entity object to the target drawer, keeping its
                            // container name and folder name.
                            entity.PartitionKey = targetDrawer.UniqueKey;
                            entity.CompanyCode = targetDrawer.CompanyCode;
                            entity.CabinetCode = targetDrawer.CabinetCode;
                            entity.DrawerCode = targetDrawer.DrawerCode;
                            entity.SubDrawerCode = targetDrawer.SubDrawerCode;
                            // Now hangs under the target parent container; the target path below
                            // is built from that parent's entry.
                            entity.ParentContainerName = targetContainerName;
                            // The new top container marks the row as belonging to the target
                            // drawer's tree.
                            entity.TopContainerName = targetDrawer.ContainerName;
                            //ディレクトリテーブル追加
                            mDirectoryTable.newCloudTable(Global.SelectedBackupGenerationStorageAccountName);
                            // The rewritten row is added as a new entity in the target drawer's
                            // partition.
                            mDirectoryTable.Add(entity);

                            //移動先の行に対応するContainerのパスを作成
                            if (!targetContainerDirPathMap.ContainsKey(containerName))
                            {
                                //containername, pathを入れる
                                targetContainerDirPathMap.Add(containerName, targetContainerDirPathMap[entity.ParentContainerName].EndsWith("/") ? targetContainerDirPathMap[entity.ParentContainerName] + entity.FolderName : targetContainerDirPathMap[entity.ParentContainerName] + "/" + entity.FolderName);
                            }

                        }
                        finally
                        {
                            if (operationMoveTime != null && operationMoveTime.IsRunning)
                                operationMoveTime.Stop();
                        }

                        //操作ログに行がコピーされてことを登録する
                        AddMoveFolderLogToList(sourceContainerDirPathMap[entity.ContainerName], targetContainerDirPathMap[containerName], entity.FolderName, (int)operationMoveTime.ElapsedMilliseconds);

                        // The bar advances for the folder before its descendants are handled;
                        // MoveSubFolder then adds one step per level of subfolders.
                        UpdateUI(delegate { ui.MainValue++; });

                        //サブフォルダ以下のフォルダ、ファイルコピー
                        MoveSubFolder(mDirectoryTable.SearchByPartitionKeyAndParentContainerName(sourceDrawer.CompanyCode, sourceDrawer.CabinetCode, sourceDrawer.DrawerCode, sourceDrawer.SubDrawerCode, containerName));
                    }
                    else
                    {
                        //操作ログ(移動)のためのストップウォッチ
                        var operationMoveTime = new Stopwatch();
                        operationMoveTime.Start();
                        try
                        {
                            //コピー元の行に対応するContainerのパスを作成
                            if (!sourceContainerDirPathMap.ContainsKey(entity.ContainerName))
                            {
                                //containername, pathを入れる
                                sourceContainerDirPathMap.Add(entity.ContainerName, sourceContainerDirPathMap[entity.ParentContainerName].EndsWith("/") ? sourceContainerDirPathMap[entity.ParentContainerName] + entity.FolderName : sourceContainerDirPathMap[entity.ParentContainerName] + "/" + entity.FolderName);
                            }

                            //元フォルダを切り取る
                            entity.ParentContainerName = targetContainerName;
                            // The table handle is renewed before the update, the same pattern used
                            // before each other write here.
                            mDirectoryTable.newCloudTable(Global.SelectedBackupGenerationStorageAccountName);
                            // An in-place update is enough within one drawer, because the
                            // partition and keys stay the same.
                            mDirectoryTable.Update(entity);

                            //移動先の行に対応するContainerのパスを作成
                            if (!targetContainerDirPathMap.ContainsKey(entity.ContainerName))
                            {
                                //containername, pathを入れる
                                targetContainerDirPathMap.Add(entity.ContainerName, targetContainerDirPathMap[entity.ParentContainerName].EndsWith("/") ? targetContainerDirPathMap[entity.ParentContainerName] + entity.FolderName : targetContainerDirPathMap[entity.ParentContainerName] + "/" + entity.FolderName);
                            }

                        }
                        finally
                        {
                            if (operationMoveTime != null && operationMoveTime.IsRunning)
                                operationMoveTime.Stop();
                        }

                        // One bar step for the re-linked folder, matching its count in
                        // CountSource.
                        UpdateUI(delegate { ui.MainValue++; });

                        //操作ログに行がコピーされてことを登録する
                        AddMoveFolderLogToList(sourceContainerDirPathMap[entity.ContainerName], targetContainerDirPathMap[entity.ContainerName], entity.FolderName, (int)operationMoveTime.ElapsedMilliseconds);
                    }
                }

                //移動先と移動元の容量更新処理
                long totalFileSize = fileManager.GetTotalFileSize(user, targetDrawer, sourceContainerName);
                // The totals for the moved folder's container go to both drawers: plus to the
                // target and minus to the source. When both drawers share a UniqueKey, the two
                // entries merge into one record where the count cancels and old and new each grow
                // by the same total.
                int fileCount = fileManager.GetFileCount(user, targetDrawer, sourceContainerName);

                //移動先の容量更新処理
                AddSizeUpdate(targetDrawer, targetContainerName, 0, totalFileSize, fileCount);

                //移動元の容量更新処理
                AddSizeUpdate(sourceDrawer, sourceContainerName, totalFileSize, 0, -fileCount);
            }
        }

        ///<summary>サブフォルダ以下のフォルダ・ファイル切り取り</summary>
        private void MoveSubFolder(List<MDirectoryEntity> dirs)
        {
            // Copies descendant rows level by level. Each pass re-creates one level of rows under
            // the target drawer's keys, queues their children, then deletes the old rows of that
            // level.
            MDirectoryTable mDirectoryTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
            // This is the caller's list itself, so clearing it also empties the list that was
            // passed in.
            List<MDirectoryEntity> CopyDirId = dirs;

            do
            {
                // Takes a snapshot of the current level before clearing, so children can be queued
                // into the same list during the pass.
                List<MDirectoryEntity> entities = new List<MDirectoryEntity>(CopyDirId);
                CopyDirId.Clear();
                foreach (MDirectoryEntity entity in entities)
                {
                    //操作ログ(移動)のためのストップウォッチ
                    var operationMoveTime = new Stopwatch();
                    operationMoveTime.Start();
                    MDirectoryEntity CopiedEntity;

                    try
                    {
                        //コピー元の行に対応するContainerのパスを作成
                        if (!sourceContainerDirPathMap.ContainsKey(entity.ContainerName))
                        {
                            //containername, pathを入れる
                            sourceContainerDirPathMap.Add(entity.ContainerName, sourceContainerDirPathMap[entity.ParentContainerName].EndsWith("/") ? sourceContainerDirPathMap[entity.ParentContainerName] + entity.FolderName : sourceContainerDirPathMap[entity.ParentContainerName] + "/" + entity.FolderName);
                        }

                        //コピー
                        CopiedEntity = new MDirectoryEntity(entity);
                        CopiedEntity.PartitionKey = targetDrawer.UniqueKey;
                        CopiedEntity.CompanyCode = targetDrawer.CompanyCode;
                        CopiedEntity.CabinetCode = targetDrawer.CabinetCode;
                        CopiedEntity.DrawerCode = targetDrawer.DrawerCode;
                        CopiedEntity.SubDrawerCode = targetDrawer.SubDrawerCode;
                        // The new top container marks the copied row as part of the target
                        // drawer's tree.
                        CopiedEntity.TopContainerName = targetDrawer.ContainerName;
                        mDirectoryTable.newCloudTable(Global.SelectedBackupGenerationStorageAccountName);
                        // The copy is added before its old row is deleted at 890, so each folder
                        // always has at least one row.
                        mDirectoryTable.Add(CopiedEntity);

                        //移動先の行に対応するContainerのパスを作成
                        if (!targetContainerDirPathMap.ContainsKey(CopiedEntity.ContainerName))
                        {
                            //containername, pathを入れる
                            targetContainerDirPathMap.Add(CopiedEntity.ContainerName, targetContainerDirPathMap[entity.ParentContainerName].EndsWith("/") ? targetContainerDirPathMap[entity.ParentContainerName] + entity.FolderName : targetContainerDirPathMap[entity.ParentContainerName] + "/" + entity.FolderName);
                        }

                        // Children are looked up in the source drawer's partition, where their
                        // rows still exist because deletion waits until the end of the level.
                        CopyDirId.AddRange(mDirectoryTable.SearchByPartitionKeyAndParentContainerName(sourceDrawer.CompanyCode, sourceDrawer.CabinetCode, sourceDrawer.DrawerCode, sourceDrawer.SubDrawerCode, entity.ContainerName));
                    }
                    finally
                    {
                        // Stops timing even if the copy throws; in that case the log entry is
                        // skipped.
                        if (operationMoveTime != null && operationMoveTime.IsRunning)
                            operationMoveTime.Stop();
                    }

                    //操作ログに行がコピーされてことを登録する
                    AddMoveFolderLogToList(sourceContainerDirPathMap[entity.ContainerName], targetContainerDirPathMap[CopiedEntity.ContainerName], entity.FolderName, (int)operationMoveTime.ElapsedMilliseconds);
                }

                mDirectoryTable.newCloudTable(Global.SelectedBackupGenerationStorageAccountName);
                // Deletes the whole level's original rows in one call after all its copies were
                // added.
                mDirectoryTable.Delete(entities);

                // The bar advances once per level, not once per folder, so deep or wide trees fill
                // the bar differently from CountSource's per-folder count.
                UpdateUI(delegate { ui.MainValue++; });
            } while (CopyDirId.Count > 0);
        }

        /// <summary>同名ファイル存在チェック</summary>
        /// <param name="name">ファイル名/フォルダ名</param>
        /// <param name="isFile">ファイル/フォルダ    true:file, false:folder</param>
        /// <returns>同名ファイル入存在する場合はfalse</returns>
        private bool CheckOverwrite(string sourcePath, string targetContainer, string name, bool isFile)
        {
            // For a file, a same-named blob in the target leads to the overwrite prompt, while a
            // same-named folder refuses the move because a file can't replace a folder.
            if (isFile)
            {
                Blob target = new Blob(targetContainer, name);

                //来先にファイルの存在チェック
                if (target.ExistsWithRetry())
                {
                    // If an "all" answer is already stored, ShowConfirmDialog returns it without
                    // prompting.
                    return ShowConfirmDialog(sourcePath);
                }
                else
                {
                    //移動先フォルダの存在チェック
                    MDirectoryTable directoryTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                    List<MDirectoryEntity> entities = directoryTable.SearchByPartitionKeyAndParentContainerNameAndFolderName(targetDrawer.CompanyCode, targetDrawer.CabinetCode, targetDrawer.DrawerCode, targetDrawer.SubDrawerCode, targetContainer, name);
                    // A folder of the same name blocks the file with a warning and no prompt.
                    if (entities.Count > 0)
                    {
                        CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgCantMoveSameNameFolder, name);
                        return false;
                    }
                }
            }
            else
            {
                // For a folder the rules are reversed: a same-named file blocks the move, and a
                // same-named folder leads to the overwrite prompt.
                Blob target = new Blob(targetContainer, name);

                //移動先フォルダのファイル存在チェック
                if (target.ExistsWithRetry())
                {
                    // A same-named blob blocks the folder with a warning and no prompt.
                    CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgCantMoveSameNameFile, name);
                    return false;
                }

                //移動先にフォルダの存在チェック
                MDirectoryTable directoryTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                List<MDirectoryEntity> entities = directoryTable.SearchByPartitionKeyAndParentContainerNameAndFolderName(targetDrawer.CompanyCode, targetDrawer.CabinetCode, targetDrawer.DrawerCode, targetDrawer.SubDrawerCode, targetContainer, name);
                // Only a same-named folder leads to the prompt, and the answer decides whether the
                // contents are merged.
                if (entities.Count > 0)
                {
                    return ShowConfirmDialog(sourcePath);
                }
            }
            // No conflict of either kind means the move goes ahead without asking.
            return true;
        }

        /// <summary> 
        /// 容量更新データセット
        /// </summary> 
        /// <param name="oldFileSize">容量</param> 
        /// <param name="newFileSize">容量</param> 
        /// <param name="fileCount">ファイル数</param> 
        private void AddSizeUpdate(DrawerDto drawer, string container, long oldFileSize, long newFileSize, int fileCount)
        {
            //容量更新テーブル登録用
            if (!sizeUpdateEntities.ContainsKey(drawer.UniqueKey))
            {
                // The first call for each drawer fixes the RowKey, timestamp and FilePath; later
                // calls only add to the totals.
                DateTime timestamp = DateTime.Now;

                // The RowKey joins the container, a millisecond timestamp and a new GUID, so keys
                // stay unique even when timestamps repeat.
                SizeUpdateEntity sizeUpdateEntity = new SizeUpdateEntity
                {
                    PartitionKey = drawer.UniqueKey,
                    RowKey = container + timestamp.ToString("_yyyyMMddhhmmssfff", DateTimeFormatInfo.InvariantInfo) + "_" + Guid.NewGuid(),
                    Timestamp = timestamp,
                    CompanyCode = drawer.CompanyCode,
                    CabinetCode = drawer.CabinetCode,
                    DrawerCode = drawer.DrawerCode,
                    SubDrawerCode = drawer.SubDrawerCode,
                    FilePath = container,
                    OldFileSize = oldFileSize,
                    NewFileSize = newFileSize,
                    FileCount = fileCount
                };

                // Keyed by drawer UniqueKey, so every delta for the same drawer accumulates into
                // this one entity during the move.
                sizeUpdateEntities.Add(drawer.UniqueKey, sizeUpdateEntity);
            }
            else
            {
                // Deltas simply add up. For example, (0, 120, 1) followed by a snapshot (0, 30, 1)
                // gives old 0, new 150, count 2.
                sizeUpdateEntities[drawer.UniqueKey].OldFileSize += oldFileSize;
                sizeUpdateEntities[drawer.UniqueKey].NewFileSize += newFileSize;
                // Counts can be negative; a source drawer accumulates -1 or -blobsCount for each
                // removal.
                sizeUpdateEntities[drawer.UniqueKey].FileCount += fileCount;
            }
        }

        /// <summary> ConfirmDialogを表示し、スナップショットの可否も含めて結果を返す。 </summary>
        private bool ShowConfirmDialog(string sourcePath)
        {
            bool dialogResult;
            //本メソッドが呼ばれる前に「Yes/No」を選んでいる場合のためのフラグ
            if (doOverwrite != null)
            {
                // A stored "all" answer applies to every later conflict without a prompt and
                // leaves isCreateSnapshot as that dialog set it.
                return (bool)doOverwrite;
            }
            else
            {
                dialogResult = false;
                // Invoke blocks the worker until the user answers, since the dialog must be
                // created and shown on the UI thread.
                ui.Dispatcher.Invoke(() =>
                {
                    //移動先フォルダのフォルダ存在チェック
                    ConfirmDialog dialog = new ConfirmDialog(Visibility.Visible);
                    dialog.Title = Properties.Resources.MsgBoxCaption;
                    dialog.Icon = System.Drawing.SystemIcons.Question;
                    dialog.Message = string.Format(Properties.Resources.MsgDoYouOverwrite, sourcePath);
                    // Owned by the progress dialog, so it opens over that dialog.
                    dialog.Owner = ui;
                    var result = dialog.ShowDialog();
                    switch (result)
                    {
                        // Applies to this conflict only; doOverwrite stays null, so the next
                        // conflict prompts again.
                        case ConfirmDialogResult.Yes:
                            //スナップショットは作成しない
                            isCreateSnapshot = false;
                            dialogResult = true;
                            break;
                        // Stores true, so all later conflicts are overwritten without a prompt and
                        // without snapshots.
                        case ConfirmDialogResult.AllYes:
                            //スナップショットは作成しない
                            isCreateSnapshot = false;
                            doOverwrite = true;
                            dialogResult = true;
                            break;
                        // Declines only this item; the next conflict prompts again.
                        case ConfirmDialogResult.No:
                            //スナップショットは作成しない
                            isCreateSnapshot = false;
                            dialogResult = false;
                            break;
                        // Stores false, so later file conflicts return false without a prompt, and
                        // folders are then skipped at 517.
                        case ConfirmDialogResult.AllNo:
                            //スナップショットは作成しない
                            isCreateSnapshot = false;
                            doOverwrite = false;
                            dialogResult = false;
                            break;
                        // Overwrites this item and keeps the old target as a snapshot; the flag
                        // stays set for merges that follow.
                        case ConfirmDialogResult.YesWithSnapshot:
                            //スナップショットは作成する
                            isCreateSnapshot = true;
                            dialogResult = true;
                            break;
                        // Stores true with snapshots on, so every later overwrite, including blobs
                        // inside merged folders, keeps the old version as a snapshot.
                        case ConfirmDialogResult.AllYesWithSnapshot:
                            //スナップショットは作成する
                            isCreateSnapshot = true;
                            doOverwrite = true;
                            dialogResult = true;
                            break;
                    }
                });

                // A result that matches no case leaves this false and isCreateSnapshot unchanged.
                return dialogResult;
            }
        }

        /// <summary> UIスレッドに命令する </summary> 
        /// <param name="action">実行命令</param> 
        private void UpdateUI(Action action)
        {
            // Runs directly on the UI thread, for example from the cancel event. From the worker,
            // Invoke is synchronous, so the worker waits until the UI change is done.
            if (ui.Dispatcher.CheckAccess()) action();
            else ui.Dispatcher.Invoke(action);
        }

        /// <summary> 
        /// ファイル移動操作ログ追加
        /// </summary> 
        /// <param name="directoryPath">移動元ディレクトリパス</param> 
        /// <param name="toDirectoryPath">移動先ディレクトリパス</param> 
        /// <param name="fileName">ファイル名</param> 
        /// <param name="operationTime">操作時間</param> 
        private void AddMoveFileLogToList(string directoryPath, string toDirectoryPath, string fileName, int operationTime)
        {
            // The same timestamp is used for both the RowKey and LogTimestamp.
            var timestamp = DateTime.Now;
            //Directoryの場合、最後の文字が/でない場合/を足す
            directoryPath = directoryPath.EndsWith("/") ? directoryPath : directoryPath + "/";
            // Both paths end in "/" before the name is added. For example, "/docs" and "a.txt"
            // give "/docs/a.txt", and "/" gives "/a.txt".
            toDirectoryPath = toDirectoryPath.EndsWith("/") ? toDirectoryPath : toDirectoryPath + "/";

            // The RowKey joins an invariant-culture timestamp, the user id and a GUID, and the
            // cabinet and drawer codes always come from the target drawer.
            LogOperationEntity entity = new LogOperationEntity
            {
                PartitionKey = user.CompanyCode,
                RowKey = timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff", DateTimeFormatInfo.InvariantInfo) + "_" + user.Id + "_" + Guid.NewGuid(),

                CompanyCode = user.CompanyCode,
                UserId = user.Id,
                UserName = user.Name,
                SessionId = user.SessionId,
                OperationCode = (int)CloudFileServer.Data.logOperationOperationCode.MoveFile,
                OperationTime = operationTime,
                CabinetCode = targetDrawer.CabinetCode,
                DrawerCode = targetDrawer.DrawerCode,
                SubDrawerCode = targetDrawer.SubDrawerCode,
                FilePath = directoryPath + fileName,
                FileName = fileName,
                ToFilePath = toDirectoryPath + fileName,
                LogTimestamp = timestamp
            };
            // Entries are only collected here; they are written together in Move()'s finally
            // block.
            logEntities.Add(entity);
        }

        /// <summary> 
        /// フォルダ移動操作ログ追加
        /// </summary> 
        /// <param name="directoryPath">移動元ディレクトリパス</param> 
        /// <param name="toDirectoryPath">移動先ディレクトリパス</param> 
        /// <param name="dirName">フォルダ名</param> 
        /// <param name="operationTime">操作時間</param> 
        private void AddMoveFolderLogToList(string directoryPath, string toDirectoryPath, string dirName, int operationTime)
        {
            // Callers pass the moved folder's own path, so DirectoryPath becomes that path with a
            // trailing "/", such as "/docs/a/", and FileName is "a".
            var timestamp = DateTime.Now;
            //Directoryの場合、最後の文字が/でない場合/を足す
            directoryPath = directoryPath.EndsWith("/") ? directoryPath : directoryPath + "/";
            // Trailing slashes are added the same way as for file logs, so directory paths always
            // end in "/".
            toDirectoryPath = toDirectoryPath.EndsWith("/") ? toDirectoryPath : toDirectoryPath + "/";

            // Unlike file entries, folder entries fill DirectoryPath and ToDirectoryPath instead
            // of FilePath and ToFilePath.
            LogOperationEntity entity = new LogOperationEntity
            {
                PartitionKey = user.CompanyCode,
                RowKey = timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff", DateTimeFormatInfo.InvariantInfo) + "_" + user.Id + "_" + Guid.NewGuid(),

                CompanyCode = user.CompanyCode,
                UserId = user.Id,
                UserName = user.Name,
                SessionId = user.SessionId,
                OperationCode = (int)CloudFileServer.Data.logOperationOperationCode.MoveFolder,
                OperationTime = operationTime,
                CabinetCode = targetDrawer.CabinetCode,
                DrawerCode = targetDrawer.DrawerCode,
                SubDrawerCode = targetDrawer.SubDrawerCode,
                DirectoryPath = directoryPath,
                FileName = dirName,
                ToDirectoryPath = toDirectoryPath,
                LogTimestamp = timestamp
            };
            // Collected with the file entries and written in the same batch at the end of the
            // move.
            logEntities.Add(entity);
        }

        /// <summary> 自分のフォルダ以下にコピーしようとしていないか調査 </summary> 
        /// <param name="sourceFolder">移動する予定のフォルダ</param>
        /// <param name="targetContainerName">移動先のフォルダ</param>
        /// <returns>移動先が移動元フォルダ以下の場合true</returns>
        private bool isTargetIsSourcesSubFolder(FileDto sourceFolder, string targetContainerName)
        {
            // A folder can only contain the target when both drawers share a container; otherwise
            // the answer is false straight away.
            if (sourceDrawer.ContainerName == targetDrawer.ContainerName)
            {
                MDirectoryTable table = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                // Loads every folder row of the source drawer once, so the walk up the tree below
                // needs no further table queries.
                List<MDirectoryEntity> entities = table.SearchByPartitionKey(sourceDrawer.CompanyCode, sourceDrawer.CabinetCode, sourceDrawer.DrawerCode, sourceDrawer.SubDrawerCode);
                var isWrong = false;

                // The walk starts at the target container and climbs parent links until it reaches
                // a stop condition.
                var containerName = targetContainerName;
                while (true)
                {
                    var entity = entities.Where(dir => dir.ContainerName == containerName).FirstOrDefault();
                    // No row means the container isn't a folder in this drawer, such as the drawer
                    // root, so the target is not inside the source.
                    if (entity == null)
                    {
                        break;
                    }
                    else if (entity.ContainerName == sourceDrawer.ContainerName)
                    {
                        // Reaching the drawer's own container means the chain ended at the root
                        // without passing through the source folder.
                        break;
                    }
                    else if (entity.ContainerName == sourceFolder.ContainerName)
                    {
                        // The source folder is the target or one of its ancestors. For example, if
                        // target "cy" has parent "cx" and the source folder is "cx", the second
                        // step matches.
                        isWrong = true;
                        break;
                    }
                    else
                    {
                        // Moves one level up and repeats the lookup.
                        containerName = entity.ParentContainerName;
                    }
                }
                return isWrong;
            }
            else
            {
                // Different drawer containers can't nest one inside the other, so no walk is
                // needed.
                return false;
            }
        }

    }
}
