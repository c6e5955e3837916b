/*
 * Permanently deletes items from the dust box. For each MDustBoxEntity it removes the table row
 * and either the file's blob with its snapshots, or a folder's containers and directory rows
 * including all subfolders. Remove runs DeleteFiles on a worker thread while a modal
 * ProgressDialog is shown, and UpdateUI runs every dialog change on the dialog's dispatcher. Size
 * changes build up in memory per drawer and log entries in a list during the loop; both are
 * written to their tables afterwards in a finally block, even after an error or cancel. The
 * dialog's cancel sets IsCanceled, which the loop and the folder recursion check between steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;

using CloudFileServer.AzureStorage.BlobStorage;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Lib;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Lib.Progress;
using CloudFileServer.Main.Service.File;
using FileManager = CloudFileServer.Main.Service.File.FileManager;
using CloudFileServer.Main.Service.Dto;
using CfsUserEntity;

namespace CloudFileServer.Main.Service.Deletion
{
    /// <summary>
    /// 物理削除クラス
    /// </summary>
    class Delete : IDelete
    {
        private UserDto user;                                           //ユーザー情報
        private DrawerDto drawer;                                       //キャビネットの引き出し・開き扉情報
        /// <summary>
        /// Processed in list order; an entry with a non-null FileName is a file, otherwise it is a
        /// folder identified by DirectoryName.
        /// </summary>
        private List<MDustBoxEntity> sourceFiles;                       //削除するファイル・フォルダ情報
        /// <summary>
        /// Filled by AddDeleteLogToList after each item completes, and written in one batch at the
        /// end of Remove's worker.
        /// </summary>
        private List<LogOperationEntity> logEntities;                   //ログエンティティ
        /// <summary>
        /// Keyed by drawer.UniqueKey; since drawer never changes for an instance, this holds at
        /// most one entry, which sums all deletions.
        /// </summary>
        private Dictionary<string, SizeUpdateEntity> sizeUpdateEntities;//容量更新エンティティ
        /// <summary>
        /// Created in the constructor; its Dispatcher decides which thread UpdateUI runs actions
        /// on.
        /// </summary>
        private ProgressDialog ui;                                      //進捗ダイアログ
        private FileManager fileManager;                                //ファイルマネージャ

        /// <summary>
        /// Read by DeleteFiles and GetDeleteFolder between steps; nothing here resets it to false.
        /// </summary>
        public bool IsCanceled { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="user">ユーザー情報</param>
        /// <param name="drawer">キャビネットの引き出し・開き扉情報</param>
        /// <param name="sourceFiles">ファイル一覧</param>
        public Delete(UserDto user, DrawerDto drawer, List<MDustBoxEntity> sourceFiles)
        {
            this.user = user;
            this.drawer = drawer;
            this.sourceFiles = sourceFiles;

            this.logEntities = new List<LogOperationEntity>();

            this.ui = new ProgressDialog();
            // The dialog's cancel only sets the flag through Cancel; the worker stops when it next
            // checks IsCanceled.
            this.ui.Canceled += (b, c) => this.Cancel();
            this.ui.Title = Properties.Resources.MsgBoxCaption;
            this.ui.Owner = Application.Current.MainWindow;

            this.fileManager = new FileManager();

            this.sizeUpdateEntities = new Dictionary<string, SizeUpdateEntity>();
        }

        /// <summary>
        /// キャンセル
        /// </summary>
        void Cancel()
        {
            this.IsCanceled = true;
            this.UpdateUI(() => this.ui.SubProcess = Properties.Resources.LabelGuideCancelingOnStatusBar);
        }

        /// <summary>
        /// 削除
        /// </summary>
        public void Remove()
        {
            //処理中のダイアログを表示状態にする
            this.UpdateUI(() =>
            {
                this.ui.MainProcess = Properties.Resources.LabelGuidePreparingOnStatusBar;
                this.ui.SubProcess = null;
            });

            // All storage calls run on this worker; the UI thread waits in ShowDialog below until
            // the dialog closes.
            Thread thread = new Thread(() =>
            {
                // Set by any of the three generic catch blocks, each of which has already closed
                // the dialog, so Complete is skipped.
                bool failed = false;
                try
                {
                    try
                    {
                        //処理中のダイアログの「メイン処理」の進捗バーのMax値設定と進捗バーの調整
                        this.UpdateUI(() => this.ui.MainMax = this.sourceFiles.Count);

                        //物理削除処理
                        this.DeleteFiles();
                    }
                    catch(NotFoundException e)
                    {   //警告
                        // A missing item only produces a warning and leaves failed false, so the
                        // dialog still completes and the size and log entries gathered before that
                        // item are saved.
                        NorvaBex.Lib.MessageBox.CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, e.Message);
                    }
                    catch (Exception e)
                    {   //予期せぬエラー
                        this.UpdateUI(() => this.ui.CloseDialog());
                        Logger.SendErrorLog(e, "****物理削除処理で予期せぬエラー****");
                        failed = true;
                    }
                }
                finally
                {
                    try
                    {
                        //容量更新
                        SizeUpdateTable table = new SizeUpdateTable(Global.SelectedBackupGenerationStorageAccountName);
                        // Runs even if DeleteFiles threw or was cancelled, so the size changes of
                        // items already deleted are still recorded.
                        foreach (var ent in this.sizeUpdateEntities.Values)
                        {
                            table.Add(ent);
                        }
                    }
                    catch (Exception e)
                    {   //予期せぬエラー
                        this.UpdateUI(() => this.ui.CloseDialog());
                        Logger.SendErrorLog(e, "****物理削除後の容量更新処理で予期せぬエラー****");
                        failed = true;
                    }

                    try
                    {
                        //ログ書き込み
                        if (this.logEntities != null && 0 < this.logEntities.Count)
                        {
                            // All collected log entries are written with one Add call, and only
                            // when there is at least one.
                            LogOperationTable table = new LogOperationTable(null);
                            table.Add(this.logEntities);
                        }
                    }
                    catch (Exception e)
                    {   //予期せぬエラー
                        this.UpdateUI(() => this.ui.CloseDialog());
                        Logger.SendErrorLog(e, "****物理削除後の操作ログ書き込み処理で予期せぬエラー****");
                        failed = true;
                    }
                }

                //ダイアログの完了を呼ぶ
                if (!failed) this.UpdateUI(() => this.ui.Complete());
            });
            //スレッドのカルチャ情報をメインスレッドとする
            thread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            thread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;

            //スレッドの実行
            thread.Start();

            //進捗表示ダイアログ
            this.ui.ShowDialog();

            //メインスレッドがメッセージボックスを表示する前にダイアログが閉じてしまう場合があるので、少し待つ
            Thread.Sleep(500);

            //ダイアログが閉じてもスレッドが終わっていなければ（キャンセル・エラーで終了した場合など）、キャンセル処理を実施
            if (thread.IsAlive) this.Cancel();
        }

        /// <summary>
        /// 物理削除処理
        /// </summary>
        public void DeleteFiles()
        {
            //物理削除中
            this.UpdateUI(() => this.ui.MainProcess = Properties.Resources.LabelGuideDeletingOnStatusBarOnDustBox);

            //ファイル・フォルダをそれぞれ物理削除
            foreach (var sourceFile in this.sourceFiles)
            {
                // Checked before each item; an item already started continues unless one of its
                // own cancel checks returns.
                if (this.IsCanceled) return;

                if (sourceFile.FileName != null)
                {   // ファイルの場合
                    Blob blob = new Blob(sourceFile.ContainerName, sourceFile.FileNameInDustBox);
                    // A missing blob throws NotFoundException, which ends the whole loop, so later
                    // items are left untouched.
                    if (blob.ExistsWithRetry())
                    {
                        // 処理件数（ファイルの場合はファイル名）と進捗バーのMax値（4ステップ）設定と進捗バーの調整
                        this.UpdateUI(() =>
                        {
                            this.ui.SubProcess = sourceFile.FileName;
                            this.ui.SubValue = 0;
                            // Four sub-steps for a file: row deleted (1), blob deleted (2), size
                            // recorded (3), then the bar is set to SubMax.
                            this.ui.SubMax = 4;
                        });

                        Stopwatch swatch = new Stopwatch();
                        swatch.Start();

                        try
                        {
                            //① テーブル情報削除
                            {
                                MDustBoxTable table = new MDustBoxTable(Global.SelectedBackupGenerationStorageAccountName);
                                // The dust-box row is deleted before the blob; if a later step
                                // throws, the row is already gone.
                                table.Delete(sourceFile);
                                this.UpdateUI(() => this.ui.SubValue = 1);
                            }

                            //②-1 BLOBサイズ取得
                            Blob dustBoxBlob = new Blob(sourceFile.ContainerName, sourceFile.FileNameInDustBox);
                            dustBoxBlob.FetchAttributesWithRetry();
                            long size = dustBoxBlob.Size;
                            // Size sums the base blob and every snapshot, and version counts them;
                            // for example, a 120-byte blob with snapshots of 100 and 80 bytes
                            // gives size 300 and version 3.
                            int version = 1;
                            if (dustBoxBlob.HasSnapshot)
                            {
                                foreach (var snapshot in dustBoxBlob.Snapshots)
                                {
                                    snapshot.FetchAttributesWithRetry();
                                    size += snapshot.Size;
                                    version++;
                                }
                            }

                            //②-2 BLOB削除
                            dustBoxBlob.Delete();
                            this.UpdateUI(() => this.ui.SubValue = 2);

                            //③ 容量更新情報登録
                            this.AddSizeUpdate(sourceFile.ContainerName, size, 0, -version);
                            // The call above passes oldFileSize = size, newFileSize = 0 and
                            // fileCount = -version, so the drawer's totals drop by the bytes freed
                            // and by one per version.
                            this.UpdateUI(() => this.ui.SubValue = 3);

                        }
                        finally
                        {
                            // Stopping in finally ends the timing even when a step throws; the log
                            // entry below is added only when no step threw.
                            if (null != swatch && swatch.IsRunning) swatch.Stop();
                        }

                        //操作ログに情報追加（重要！）
                        AddDeleteLogToList(sourceFile, Data.logOperationOperationCode.PhysicalDeleteFile, (int)swatch.ElapsedMilliseconds);

                        //進捗バーを最大にする
                        this.UpdateUI(() => this.ui.SubValue = this.ui.SubMax);
                    }
                    else throw new NotFoundException(string.Format(Properties.Resources.MsgNotFound, blob.Name));
                }
                else
                {   //フォルダの場合
                    // 処理件数（フォルダの場合はフォルダ名）と進捗バーのMax値（5ステップ）設定と進捗バーの調整
                    this.UpdateUI(() =>
                    {
                        this.ui.SubProcess = sourceFile.DirectoryName;
                        this.ui.SubValue = 0;
                        // Five sub-steps for a folder: lookup (1), subtree listing (2), dust-box
                        // row deleted (3), containers deleted (4), then SubMax; the directory rows
                        // and the size update follow step 4 without their own progress value.
                        this.ui.SubMax = 5;
                    });

                    Stopwatch swatch = new Stopwatch();
                    swatch.Start();

                    try
                    {
                        //① フォルダ取得
                        MDirectoryTable directoryTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                        // Finds the directory row by the drawer's four codes plus the entry's
                        // container and folder name; only the first match is used.
                        List<MDirectoryEntity> list = directoryTable.SearchByPartitionKeyAndParentContainerNameAndFolderName(
                            drawer.CompanyCode, drawer.CabinetCode, drawer.DrawerCode, drawer.SubDrawerCode,
                            sourceFile.ContainerName, sourceFile.DirectoryName);

                        // 物理削除対象のフォルダを取得する
                        MDirectoryEntity parentEntity = list.FirstOrDefault();

                        //キャンセルされた時
                        if (this.IsCanceled) return;
                        //進捗バー更新
                        this.UpdateUI(() => this.ui.SubValue = 1);

                        // With no matching row, NotFoundException is thrown after step 1's
                        // progress update and ends the loop, as it does for a missing file.
                        if (parentEntity != null)
                        {

                            //② 削除対象フォルダ一覧取得
                            List<MDirectoryEntity> deleteFolderList = this.GetDeleteFolder(parentEntity);

                            //キャンセルされた時
                            if (this.IsCanceled) return;
                            //進捗バー更新
                            this.UpdateUI(() => this.ui.SubValue = 2);

                            //③ 容量算出
                            long fileSize = this.fileManager.GetTotalFileSize(this.user, this.drawer, parentEntity.ContainerName);
                            // Both totals are read before anything is deleted, and both calls take
                            // only the top folder's container name.
                            int fileCount = this.fileManager.GetFileCount(this.user, this.drawer, parentEntity.ContainerName);

                            //④ テーブル情報削除(MDustBoxTable)
                            MDustBoxTable dustBoxTable = new MDustBoxTable(Global.SelectedBackupGenerationStorageAccountName);
                            // As in the file branch, the dust-box row is deleted before any
                            // storage data.
                            dustBoxTable.Delete(sourceFile);
                            this.UpdateUI(() => this.ui.SubValue = 3);

                            // ⑤ 対象フォルダ、配下のフォルダのコンテナを削除
                            foreach (MDirectoryEntity entity in deleteFolderList)
                            {
                                //コンテナ削除
                                BlobContainer container = new BlobContainer(entity.ContainerName);
                                // Containers are deleted in the order GetDeleteFolder returned
                                // them: the top folder first, then its descendants depth-first.
                                container.Delete();
                            }
                            this.UpdateUI(() => this.ui.SubValue = 4);

                            // ⑥ テーブル情報削除(MDirectoryEntity)
                            directoryTable.Delete(deleteFolderList);

                            // ⑦ 容量更新情報登録
                            this.AddSizeUpdate(parentEntity.ContainerName, fileSize, 0, -fileCount);
                        }
                        else
                        {   //テーブルに情報が無い場合
                            throw new NotFoundException(string.Format(Properties.Resources.MsgNotFound, sourceFile.DirectoryName));
                        }
                    }
                    finally
                    {
                        // Stopping in finally ends the timing even when a step throws; the folder
                        // log entry is added only when the whole branch succeeded.
                        if (null != swatch && swatch.IsRunning) swatch.Stop();
                    }

                    //操作ログに情報追加（重要！）
                    AddDeleteLogToList(sourceFile, Data.logOperationOperationCode.PhysicalDeleteFolder, (int)swatch.ElapsedMilliseconds);

                    //進捗バーを最大にする
                    this.UpdateUI(() => this.ui.SubValue = this.ui.SubMax);
                }

                //処理中のダイアログの「メイン処理」の進捗バーの調整
                this.UpdateUI(() => this.ui.MainValue++);
            }
        }

        /// <summary>
        /// 物理削除対象のフォルダ一覧を取得
        /// </summary>
        /// <param name="dir">親フォルダ</param>
        /// <returns>削除対象フォルダ</returns>
        private List<MDirectoryEntity> GetDeleteFolder(MDirectoryEntity dir)
        {
            // Builds a pre-order list, with dir first and then each child's whole subtree in turn;
            // for example, A with children B and C, where B has a child D, gives A, B, D, C.
            List<MDirectoryEntity> deleteFolderList = new List<MDirectoryEntity>();
            deleteFolderList.Add(dir);

            MDirectoryTable table = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);

            //子のフォルダ一覧取得
            List<MDirectoryEntity> list = table.SearchByPartitionKeyAndParentContainerName(
                this.drawer.CompanyCode, this.drawer.CabinetCode, this.drawer.DrawerCode, this.drawer.SubDrawerCode, dir.ContainerName);
            foreach (MDirectoryEntity entity in list)
            {
                //キャンセルされた時
                if (this.IsCanceled) return deleteFolderList;

                // 再帰
                deleteFolderList.AddRange(GetDeleteFolder(entity));
            }

            return deleteFolderList;
        }

        /// <summary>
        /// 容量更新情報追加
        /// </summary>
        /// <param name="container"></param>
        /// <param name="oldFileSize"></param>
        /// <param name="newFileSize"></param>
        /// <param name="fileCount"></param>
        private void AddSizeUpdate(string container, long oldFileSize, long newFileSize, int fileCount)
        {
            // The first call creates the drawer's entry and later calls add to it. For example,
            // deleting a 300-byte file with 3 versions, then a 500-byte folder with 4 files, gives
            // OldFileSize 800, NewFileSize 0 and FileCount -7.
            if (!this.sizeUpdateEntities.ContainsKey(this.drawer.UniqueKey))
            {
                // RowKey and FilePath take the container of the first call only, plus a timestamp
                // and a new GUID; later containers are summed into the same row without changing
                // either.
                var now = DateTime.Now;
                var entity = new SizeUpdateEntity
                {
                    PartitionKey = this.drawer.UniqueKey,
                    RowKey = container + now.ToString("_yyyyMMddhhmmssfff", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_" + Guid.NewGuid().ToString(),
                    Timestamp = now,
                    CompanyCode = this.drawer.CompanyCode,
                    CabinetCode = this.drawer.CabinetCode,
                    DrawerCode = this.drawer.DrawerCode,
                    SubDrawerCode = this.drawer.SubDrawerCode,
                    FilePath = container,   // 既存アプリで、ファイルパスにコンテナ名を詰めているので要注意（不要だが、消すと既存アプリが見れなくなるので残す）
                    OldFileSize = oldFileSize,
                    NewFileSize = newFileSize,
                    FileCount = fileCount
                };
                this.sizeUpdateEntities.Add(this.drawer.UniqueKey, entity);
            }
            else
            {
                this.sizeUpdateEntities[this.drawer.UniqueKey].OldFileSize += oldFileSize;
                this.sizeUpdateEntities[this.drawer.UniqueKey].NewFileSize += newFileSize;
                this.sizeUpdateEntities[this.drawer.UniqueKey].FileCount += fileCount;
            }
        }

        /// <summary>
        /// UIを更新する
        /// </summary>
        /// <param name="action">実行する処理</param>
        private void UpdateUI(Action action)
        {
            // Runs the action directly on the dialog's thread; otherwise it uses the synchronous
            // Dispatcher.Invoke, so the worker waits until each UI change has been applied.
            if (this.ui.Dispatcher.CheckAccess()) action();
            else this.ui.Dispatcher.Invoke(action);
        }

        private void AddDeleteLogToList(MDustBoxEntity entity, Data.logOperationOperationCode operationCode, int operationTime)
        {
            // RowKey starts with a sortable timestamp, then the user id and a new GUID, so one
            // company's rows sort by time and stay distinct; FileName falls back to DirectoryName
            // when FileName is null or empty.
            var now = DateTime.Now;
            var logEntity = new LogOperationEntity
            {
                PartitionKey = this.user.CompanyCode,
                RowKey = now.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_" + this.user.Id + "_" + System.Guid.NewGuid().ToString(),
                CompanyCode = user.CompanyCode,
                UserId = user.Id,
                UserName = user.Name,
                SessionId = user.SessionId,
                OperationCode = (int)operationCode,
                OperationTime = operationTime,
                CabinetCode = entity.CabinetCode,
                DrawerCode = entity.DrawerCode,
                SubDrawerCode = entity.SubDrawerCode,
                FileName = !string.IsNullOrEmpty(entity.FileName) ? entity.FileName : entity.DirectoryName,
                LogTimestamp = now
            };

            // Entries are only kept in memory here; Remove writes them to the log table after the
            // loop ends.
            this.logEntities.Add(logEntity);
        }
    }
}
