/*
 * Exports a drawer's files and folders from blob storage to a local folder or to one ZIP archive,
 * decrypting each blob on the way, and in a second mode checks what an earlier export produced.
 * DownloadForExport() and CheckForExport() each start a thread. That thread loads the drawer's
 * directory rows, opens the archive named after the export and calls the recursive
 * DownloadForExport overload, which handles one folder's files in parallel chunks and then
 * recurses into each subfolder. Progress and resume state live in the shared ExportData: counters
 * updated with Interlocked, and lists of finished containers and files that let a paused run skip
 * work already done. Setting a pause status reaches Cancel through the PropertyChanged handler,
 * and the workers poll _isCanceled to stop early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CloudFileServer.AzureStorage.BlobStorage;
using CloudFileServer.AzureStorage.Download;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Lib.Progress;
using CloudFileServer.Main.Service.Dto;
using CloudFileServer.Main.Service.Crypto;
using CloudFileServer.Main.Service.File;
using CloudFileServer.Main.Service.Size;
using CloudFileServer.Properties;
using CfsUserEntity;
using NorvaBex.Lib.MessageBox;
using Ionic.Zip;
using CloudFileServer.View;
using CloudFileServer.Export;
using System.Windows;
using System.IO;
using System.Threading;
using System.ComponentModel;
using Microsoft.WindowsAzure.Storage.Table;

namespace CloudFileServer.Main.Service.Download {

    /// <summary>
    /// ダウンロード
    /// </summary>
    class Downloader : IDownloader {

        /// <summary>
        /// モード
        /// </summary>
        public enum Mode {
            /// <summary>エクスポート</summary>
            Export,
            /// <summary>エクスポートのチェック</summary>
            Check
        }

        /// <summary>
        /// 利用者情報
        /// </summary>
        UserDto user;

        /// <summary>
        /// 引き出し情報
        /// </summary>
        DrawerDto drawer;

        /// <summary>
        /// 保存元ファイル
        /// </summary>
        List<FileDto> sourceFiles;

        /// <summary>
        /// 保存先ファイルパス
        /// </summary>
        string targetDirPath;

        /// <summary>
        /// 処理進捗情報
        /// </summary>
        ProgressData progress;

        /// <summary>
        /// 復号器
        /// </summary>
        Decryptor decryptor;
        /// <summary>
        /// BLOB取得器
        /// </summary>
        BlobDownloader downloader;

        /// <summary>
        /// ファイル管理
        /// </summary>
        FileManager fileManager;

        /// <summary>
        /// サイズ管理
        /// </summary>
        SizeManager sizeManager;

        /// <summary>
        /// 操作種類が１以下のチャンクログ用
        /// </summary>
        List<LogOperationEntity> logEntities;
        /// <summary>
        /// 操作種類が４以上のチャンクログ用
        /// </summary>
        List<LogBackupOperationEntity> logEntitiesForBackup;
        
        /// <summary>
        /// 復号パスワード
        /// </summary>
        static string cryptPassword = Global.CryptPassword;

        /// <summary>
        /// コード別引き出し情報マップ
        /// </summary>
        protected Dictionary<string, DrawerDto> codeDrawerMap;

        /// <summary>
        /// メインウィンドウ
        /// </summary>
        View.Main _mainWindow = null;

        /// <summary>
        /// Export job shared with the UI, holding the export type, name, ZIP password, counters and
        /// completed lists used for resume; both export entry points read it, and only the
        /// constructor taking a single drawer sets it.
        /// </summary>
        private ExportData _export = null;
        /// <summary>
        /// Set by Cancel and polled by the worker loops and by GetZipEntry; nothing in this class
        /// clears it, so once cancelled an instance stays cancelled and the recursive
        /// DownloadForExport returns false.
        /// </summary>
        private bool _isCanceled = false;
        /// <summary>
        /// Decides equality when the completed-file lists are searched, so a probe with only
        /// container and file name can match a stored record if those are the fields it compares.
        /// </summary>
        private ExportFileDataComparer _comparer = new ExportFileDataComparer();

        /// <summary>
        /// ルートパス
        /// </summary>
        private string _rootPath = string.Empty;

        bool? doOverwrite = null;

        /// <summary>
        /// ZIPロック
        /// </summary>
        private object _zipLock = new object();

        /// <summary>
        /// チャンクサイズ
        /// </summary>
        const int CHUNK_SIZE = 30;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="user">利用者情報</param>
        /// <param name="drawer">引き出し情報</param>
        /// <param name="sourceFiles">保存元ファイル情報</param>
        /// <param name="sourceDirPath">保存元フォルダパス</param>
        /// <param name="targetDirPath">保存先フォルダパス</param>
        /// <param name="progressDialogsOwner">プログレスダイアログのオーナーとなるウィンドウ</param>
        public Downloader(UserDto user, DrawerDto drawer, List<FileDto> sourceFiles, string sourceDirPath, string targetDirPath, Window progressDialogsOwner = null, View.Main mainWindow = null, ExportData export = null) {
            this.drawer = drawer;
            // Wraps the one drawer in a single-entry map keyed by SubDrawerCode when set, else
            // DrawerCode, so recursion can pick a drawer by a directory row's code; e.g.
            // DrawerCode D1 with an empty SubDrawerCode gives the key D1.
            Dictionary<string, DrawerDto> codeDrawerMap = new Dictionary<string, DrawerDto>();
            // 引き出し情報からCODE別引き出し情報マップに変更する。
            // key:コード値,value:引き出し情報
            codeDrawerMap.Add(string.IsNullOrEmpty(drawer.SubDrawerCode) ? drawer.DrawerCode : drawer.SubDrawerCode, drawer);
            
            this.Initialize(user, codeDrawerMap, sourceFiles, targetDirPath, progressDialogsOwner);

            // The export and check threads call into the main window and the export job, so they
            // need these two values set here.
            _mainWindow = mainWindow;
            _export = export;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="user">利用者情報</param>
        /// <param name="codeDrawerMap">引き出し情報</param>
        /// <param name="sourceFiles">保存元ファイル情報</param>
        /// <param name="containerDirPathMap">フォルダ情報</param>
        /// <param name="targetDirPath">保存先フォルダパス</param>
        /// <param name="progressDialogsOwner">プログレスダイアログのオーナーとなるウィンドウ</param>
        public Downloader(UserDto user, Dictionary<string, DrawerDto> codeDrawerMap, List<FileDto> sourceFiles, Dictionary<string, string> containerDirPathMap, string targetDirPath, Window progressDialogsOwner = null) {
            // Takes a map covering several drawers; unlike the other constructor it leaves the
            // main window and the export job null.
            this.Initialize(user, codeDrawerMap, sourceFiles, targetDirPath, progressDialogsOwner);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="user">利用者情報</param>
        /// <param name="codeDrawerMap">引き出し情報</param>
        /// <param name="targetDirPath">保存先フォルダパス</param>
        /// <param name="progressDialogsOwner">プログレスダイアログのオーナーとなるウィンドウ</param>
        /// <param name="sourceFiles">保存元ファイル</param>

        private void Initialize(UserDto user, Dictionary<string, DrawerDto> codeDrawerMap, List<FileDto> sourceFiles, string targetDirPath, Window progressDialogsOwner = null) {
            // Stores the inputs, then builds one ProgressData that both the decryptor and the blob
            // downloader receive, so both report into the same progress object.
            this.user = user;
            this.codeDrawerMap = codeDrawerMap;
            this.sourceFiles = sourceFiles;
            this.targetDirPath = targetDirPath;

            // 進捗情報を生成する。
            this.progress = new ProgressData();

            // 復号器を生成する。
            this.decryptor = new Decryptor(this.progress);

            // BLOB取得器を生成する。
            this.downloader = new BlobDownloader(this.progress);

            // ﾌｧｲﾙ管理
            this.fileManager = new FileManager();

            // サイズ管理
            this.sizeManager = new SizeManager();

            // 操作種類が１以下のチャンクログ用
            this.logEntities = new List<LogOperationEntity>();
            // 操作種類が４以上のチャンクログ用
            this.logEntitiesForBackup = new List<LogBackupOperationEntity>();
        }

        /// <summary>
        /// キャンセル処理を行う。
        /// </summary>
        private void Cancel() {
            // The flag is raised first so workers stop picking up new files, then the in-flight
            // blob download and decryption are asked to stop.
            this._isCanceled = true;
            this.downloader.Cancel();
            this.decryptor.Cancel();
        }

        /// <summary>
        /// ダウンロード処理
        /// </summary>
        public void Download() {
        }

        /// <summary>
        /// 同じ名前のファイルがあった場合の書き込み可不可を判定する
        /// </summary>
        private bool CheckOverwrite(ExportData exportData, ZipFile zipFile, string targetPath, string name, bool isFile) {

            // Only an existing file blocks writing, and only when the ExportOverwrite setting is
            // off; folders (isFile false) always pass, as does any path not yet present. File
            // exports check the disk, ZIP exports look for an archive entry through GetZipEntry.
            if (isFile) {
                if (exportData.ExportType == ExportType.File) {
                    if (System.IO.File.Exists(targetPath) && Settings.Default.ExportOverwrite == false) {
                        return false;
                    }
                } else {
                    if (ExistsZipEntry(zipFile, targetPath) && Settings.Default.ExportOverwrite == false) {
                        return false;
                    }
                }
            }
            return true;
        }

        private ZipEntry GetZipEntry(ZipFile zipFile, string targetPath) {
            // Turns the local target path into the archive's entry name: strip the export root,
            // drop a leading backslash, use forward slashes; e.g. root C:\out and
            // C:\out\docs\a.txt give docs/a.txt.
            string zipPath = targetPath.Replace(_rootPath, string.Empty);
            if (zipPath.StartsWith("\\") && zipPath.Length >= 1) {

                zipPath = zipPath.Substring(1);
            }
            zipPath = zipPath.Replace("\\", "/");
            // The search is retried when it throws, sleeping 500 ms each time, up to 10000
            // attempts or until cancelled; a search that completes ends the loop whether or not it
            // found the entry.
            int loops = 0;
            ZipEntry ret = null;
            while (ret == null) {
                loops++;
                if (loops > 10000) {
                    this.OutputDebugLog("ループ回数が上限を超えたので抜ける");
                    break;
                }
                if (_isCanceled) {
                    this.OutputDebugLog("Canceled-0");
                    break;
                }
                try {
                    // If zipFile or its Entries is null nothing is searched and no sleep happens,
                    // so the loop runs to the cap and returns null.
                    if (zipFile != null && zipFile.Entries != null) {
                        // Names are compared case-insensitively under the current culture, so
                        // entries that differ only in case count as the same file.
                        ret = zipFile.Entries.FirstOrDefault(m => m != null && m.FileName.Equals(zipPath, StringComparison.CurrentCultureIgnoreCase));
                        break;
                    }
                } catch (InvalidOperationException) {
                    Lib.Logger.Logger.LogToLocal("★ZIP内の検索が衝突したのでリトライ：" + targetPath);
                    System.Threading.Thread.Sleep(500);
                } catch (NullReferenceException) {
                    Lib.Logger.Logger.LogToLocal("★ZIPがNull参照なのでリトライ：" + targetPath);
                    System.Threading.Thread.Sleep(500);
                }
            }
            return ret;
        }

        private bool ExistsZipEntry(ZipFile zipFile, string targetPath) {
            var entry = this.GetZipEntry(zipFile, targetPath);
            // True only when GetZipEntry returned an entry; not found, hitting the cap and cancel
            // all give false.
            return entry != null ? true : false;
        }

        private List<MDirectoryEntity> GetDirectoryData() {
            // Reads every directory row of the exported drawer from the table in the selected
            // backup generation's storage account; CountDirectory and the recursive export filter
            // this one list in memory instead of querying per folder.
            var mDirectoryTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
            var directories = mDirectoryTable.SearchByPartitionKey(_export.CompanyCode, _export.CabinetCode, _export.DrawerCode, _export.SubDrawerCode);
            return directories;
        }

        private void CountDirectory(List<MDirectoryEntity> directories, List<FileDto> sourceFiles) {
            // Counts every folder of the selection's subtree into _totalExportCount, walking down
            // through the preloaded directory rows; files and parent-directory entries add
            // nothing. Each level runs its own Parallel.ForEach, nested inside the caller's, so
            // the shared counter is raised with Interlocked.
            Parallel.ForEach(sourceFiles, (sourceFile) => {
                if (_isCanceled) return;
                if (sourceFile.IsFile) {
                    //なにもしない
                } else {
                    if (sourceFile.IsParentDir == false) {

                        Interlocked.Increment(ref this._export._totalExportCount);

                        // Partition key is Company_Cabinet_Drawer with _SubDrawer appended when
                        // SubDrawerCode is non-null, e.g. C1_K1_D1_S1, or C1_K1_D1 when it is
                        // null; an empty SubDrawerCode still adds a trailing underscore.
                        StringBuilder pKey = new StringBuilder();
                        pKey.Append(sourceFile.CompanyCode).Append("_");
                        pKey.Append(sourceFile.CabinetCode).Append("_");
                        pKey.Append(sourceFile.DrawerCode);
                        if (sourceFile.SubDrawerCode != null) pKey.Append("_").Append(sourceFile.SubDrawerCode);

                        // Children of this folder are the rows whose ParentContainerName equals
                        // this folder's ContainerName; each becomes a folder FileDto so the
                        // recursive call counts it and its own children.
                        var dirs = directories.Where(entity => entity.PartitionKey.Equals(pKey.ToString(), StringComparison.CurrentCultureIgnoreCase)
                                                               && entity.ParentContainerName.Equals(sourceFile.ContainerName, StringComparison.CurrentCultureIgnoreCase)).ToList();

                        if (dirs != null && dirs.Count > 0) {
                            List<FileDto> lst = new List<FileDto>();
                            foreach (MDirectoryEntity directory in dirs) {
                                FileDto dto = new FileDto() {
                                    CompanyCode = directory.CompanyCode,
                                    CabinetCode = directory.CabinetCode,
                                    DrawerCode = directory.DrawerCode,
                                    SubDrawerCode = directory.SubDrawerCode,
                                    Name = directory.FolderName,
                                    ContainerName = directory.ContainerName,
                                    ParentContainerName = directory.ParentContainerName,
                                    IsFile = false,
                                    IsParentDir = false
                                };
                                lst.Add(dto);
                            }
                            CountDirectory(directories, lst);
                        }
                        // Checked again after the recursion so a cancel stops counting at this
                        // level too.
                        if (_isCanceled) return;
                    }
                }
            });
        }

        private bool IsExportCompleted(ExportData exportData, string containerName) {
            // A container enters this list once its files or its whole subtree have been handled,
            // so a resumed run skips anything inside it.
            return exportData.ExportCompelteContainerNameList.Contains(containerName);
        }

        private bool IsExportCompletedForFile(ExportData exportData, string containerName, string fileName) {
            // Builds a probe with only container and file name set; whether it matches a stored
            // record depends on what _comparer compares.
            var data = new ExportFileData() { ContainerName = containerName, FileName = fileName };
            var ret = exportData.ExportCompleteDataList.Contains(data, _comparer);
            return ret;
        }

        private bool IsCheckCompleted(ExportData exportData, string containerName) {
            return exportData.CheckCompelteContainerNameList.Contains(containerName);
        }

        private bool IsCheckCompletedForFile(ExportData exportData, string containerName, string fileName) {
            var data = new ExportFileData() { ContainerName = containerName, FileName = fileName };
            var ret = exportData.CheckCompleteDataList.Contains(data, _comparer);
            return ret;
        }

        private void ErrorFileLogging(FileDto fileDto, string decryptPath) {
            // Writes a skip line naming the local path; the DTO is not part of the message, and
            // the path is empty if the failure came before it was built.
            string log = string.Format("【エラーの為スキップ】{0}", decryptPath);
            Logger.LogToLocal(log);
        }

        public System.Threading.Thread DownloadForExport() {
            // Runs the whole export on a new thread and returns it already started, so the caller
            // is not blocked and can join or watch it.
            System.Threading.Thread exportThread = new System.Threading.Thread(new System.Threading.ThreadStart(() => {
                // Subscribing here lets a change to a pause status call Cancel; each call of this
                // method adds another subscription.
                _export.PropertyChanged += new PropertyChangedEventHandler(_export_PropertyChanged);

                var directories = GetDirectoryData();

                // Counters restart for this run, then folder counting runs on the thread pool
                // alongside the export rather than before it, refreshing the main window when
                // done, so totals may still be rising while files are written.
                _export._totalExportCount = 0;
                _export._errorExportCount = 0;
                Task task = Task.Run(() => {
                    this.CountDirectory(directories, this.sourceFiles);
                    _mainWindow.ExportInvokeRefresh();
                });
                try {

                    // Root that GetZipEntry and the zip path building strip from each target path
                    // to get archive-relative names.
                    _rootPath = targetDirPath;

                    // エクスポート先のローカルフォルダを作成しておく
                    if (!System.IO.Directory.Exists(this._rootPath)) {
                        System.IO.Directory.CreateDirectory(_rootPath);
                    }

                    // One archive named after the export in the target folder, with entry names
                    // encoded as Shift_JIS; for File exports it is opened, but the export code
                    // neither adds to it nor saves it.
                    using (ZipFile zip = new ZipFile(targetDirPath + "\\" + _export.Name + ".zip", Encoding.GetEncoding("shift_jis"))) {
                        zip.CompressionLevel = Ionic.Zlib.CompressionLevel.Level9;
                        // Level9 gives maximum compression; a threshold of -1 turns off
                        // DotNetZip's parallel deflate, and Skip makes a failing entry raise
                        // ZipError and be left out instead of aborting the save.
                        zip.ParallelDeflateThreshold = -1;
                        zip.ZipErrorAction = ZipErrorAction.Skip;
                        zip.ZipError += Zip_ZipError;
                        // A null or empty export password leaves the archive unencrypted.
                        if (!string.IsNullOrEmpty(_export.ZipPassword)) {
                            zip.Password = _export.ZipPassword;
                        } else {
                            zip.Password = null;
                        }
                        try {
                            // The result is true when the walk ended without a cancel; per-file
                            // errors are counted, not reported through this value.
                            var finished = DownloadForExport(true, Mode.Export, directories, this.sourceFiles, targetDirPath, zip);

                            if (finished) {
                                _export.ExportStatus = ExportStatus.Finished; //終わったあとの処理(状態反映のみ)
                                _export.ExportEndDt = DateTime.Now;
                                // Elapsed ticks are added to the stored total, not assigned, so a
                                // resumed export accumulates time across runs.
                                _export.ExportElapsedTimeTicks += _export.Stopwatch.ElapsedTicks;
                            } else {
                                _export.ExportStatus = ExportStatus.Pause;
                            }
                        } finally {
                            // Saved in finally so entries written before a pause or an exception
                            // stay in the archive for the next run.
                            if (_export.ExportType == ExportType.ZipNotPassword || _export.ExportType == ExportType.ZipAndPassword) {
                                zip.Save();
                            }
                        }
                    }
                    _mainWindow.ExportInvokeRefresh();
                } catch (NotFoundException e) {
                    CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, e.Message);
                } catch (SizeOverException e) {
                    CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, e.Message);
                } catch (Exception ex) {
                    Logger.SendErrorLog(ex, "****ダウンロード処理で予期せぬエラー****");
                }
            }));
            // The worker thread takes the caller's culture and UI culture so resources and
            // formatting match the UI thread.
            exportThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            exportThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            exportThread.Start();

            return exportThread;
        }

        private void Zip_ZipError(object sender, ZipErrorEventArgs e) {
            // Counts the failed entry as an export error and sends the exception to the error log;
            // with ZipErrorAction.Skip the save carries on.
            Interlocked.Increment(ref this._export._errorExportCount);
            string msg = string.Format("■ZIPへの書き込みに失敗しました。［ファイル：{0}］", e.ArchiveName);
            Lib.Logger.Logger.SendErrorLog(e.Exception, msg);
        }

        public System.Threading.Thread CheckForExport() {
            // Same thread setup as the export but in Check mode: only the check error count is
            // reset, no compression or password options are set and the archive is never saved, so
            // it is only read to compare entries.
            System.Threading.Thread checkThread = new System.Threading.Thread(new System.Threading.ThreadStart(() => {
                _export.PropertyChanged += new PropertyChangedEventHandler(_export_PropertyChanged);

                var directories = GetDirectoryData();

                _export._errorCheckCount = 0;
                try {
                    _rootPath = targetDirPath;
                    // Opens the archive under the export's name so ZIP checks can look up what the
                    // export stored.
                    using (ZipFile zip = new ZipFile(targetDirPath + "\\" + _export.Name + ".zip", Encoding.GetEncoding("shift_jis"))) {
                        var finished = DownloadForExport(true, Mode.Check, directories, this.sourceFiles, targetDirPath, zip);

                        if (finished) {
                            // A finished check sets status Checked, which the PropertyChanged
                            // handler uses to report check errors; a cancelled one becomes
                            // CheckPause so it can be resumed.
                            _export.ExportStatus = ExportStatus.Checked; //終わったあとの処理(状態反映のみ)
                            _export.IsCheckCompleted = true;
                            _export.CheckEndDt = DateTime.Now;
                            _export.CheckElapsedTimeTicks += _export.Stopwatch.ElapsedTicks;
                        } else {
                            _export.ExportStatus = ExportStatus.CheckPause;
                        }
                    }
                    _mainWindow.ExportInvokeRefresh();
                } catch (NotFoundException e) {
                    CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, e.Message);
                } catch (SizeOverException e) {
                    CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, e.Message);
                } catch (Exception ex) {
                    Logger.SendErrorLog(ex, "****チェック処理で予期せぬエラー****");
                }

            }));
            checkThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            checkThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            checkThread.Start();
            return checkThread;

        }

        private void OutputDebugLog(string log) {
            // Writes only when the DebugLogging setting is on.
            if (CloudFileServer.Properties.Settings.Default.DebugLogging) {
                Logger.LogToLocal(log);
            }
        }

        /// <summary>
        /// Zipに書き込みができるまでリトライする処理
        /// </summary>
        private ZipEntry AddZipEntry(ZipFile zip, string decryptPath, string zipPath, MemoryStream decryptStream) {
            // Adds the stream as an entry and confirms it by looking it up, repeating up to 1000
            // times. The archive is changed only under _zipLock because the parallel workers share
            // one ZipFile.
            int loops = 0;
            bool exists = false;
            ZipEntry ret = null;
            while (!exists) {
                loops++;
                if (loops > 1000) {
                    break;
                }
                // If the entry is already present on the first pass the loop ends and null is
                // returned, not the existing entry.
                exists = this.ExistsZipEntry(zip, decryptPath);
                if (!exists) {
                    try {
                        lock (_zipLock) {
                            zip.AddEntry(zipPath, decryptStream);
                        }
                    } catch (ArgumentException ex) {
                        Lib.Logger.Logger.SendErrorLog(ex, "**** AddZipEntryの追加でエラー(リトライするので問題なし) ****：" + decryptPath);
                        zip.RemoveEntry(zipPath);
                    }
                    // Looks the entry up by local path, which GetZipEntry turns into an entry
                    // name; finding it ends the method.
                    ret = this.GetZipEntry(zip, decryptPath);
                    if (ret != null) return ret;
                    this.OutputDebugLog(string.Format("★zip.AddEntryのリトライ：{0}, {1}", loops, decryptPath));
                }
            }
            // Reached after 1000 attempts without finding the entry, or when it already existed.
            return null;
        }

        public bool DownloadForExport(bool isTop, Mode mode, List<MDirectoryEntity> directories, List<FileDto> sourceFiles, string targetDirPath, ZipFile zip) {

            // Files finished within this call only; it is compared with this call's file count to
            // mark the top container done.
            int endFileCount = 0;

            ParallelOptions parallelOptions = new ParallelOptions();
            // The ExportMaxThreadCount setting caps the worker threads per chunk.
            parallelOptions.MaxDegreeOfParallelism = Settings.Default.ExportMaxThreadCount;

            var files = sourceFiles.Where(dto => dto.IsFile).ToList();
            // Groups files into chunks of CHUNK_SIZE (30); e.g. 65 files give chunks of 30, 30 and
            // 5, handled one after another with each chunk's files in parallel.
            var fileChunks = files.Chunk(CHUNK_SIZE);

            this.OutputDebugLog("【エクスポート対象】, " + targetDirPath + ", " + files.Count + ", " + fileChunks.ToList().Count());

            foreach (var chunkFiles in fileChunks) {
                Parallel.ForEach(chunkFiles, parallelOptions, (chunkFile) => {

                    string decryptPath = string.Empty;

                    try {
                        var sourceFile = chunkFile;

                        // Checked before any storage call so a pause stops new work quickly;
                        // returning ends only this item.
                        if (_isCanceled) {
                            this.OutputDebugLog("Canceled");
                            return;
                        }

                        // Skips the file when its container is already recorded as completed for
                        // the current mode, which is how a resumed run avoids redoing finished
                        // folders.
                        if (mode == Mode.Export) {
                            var state = IsExportCompleted(_export, sourceFile.ContainerName);
                            if (state) {
                                this.OutputDebugLog("Export Completed");
                                return;
                            }
                        } else {
                            var state = IsCheckCompleted(_export, sourceFile.ContainerName);
                            if (state) {
                                this.OutputDebugLog("Check Completed");
                                return;
                            }
                        }

                        // DispNameInDustBox, when set, replaces Name in the local path and the
                        // completed-file lookup, while the blob itself is still addressed by Name.
                        string name = string.IsNullOrEmpty(sourceFile.DispNameInDustBox) ? sourceFile.Name : sourceFile.DispNameInDustBox;


                        decryptPath = targetDirPath + System.IO.Path.DirectorySeparatorChar + name;

                        // The blob is addressed by parent container, stored name and snapshot
                        // time.
                        var blob = new CloudFileServer.AzureStorage.BlobStorage.Blob(sourceFile.ParentContainerName, sourceFile.Name, sourceFile.SnapshotTime);

                        // A missing blob leads to the throw further down, which the catch around
                        // this item turns into a counted error instead of stopping the run.
                        if (blob.ExistsWithRetry()) {
                            bool state = false;
                            if (mode == Mode.Export) {
                                // A file already in the completed list is neither downloaded nor
                                // counted again, and state stays true so it is not re-verified
                                // below.
                                state = IsExportCompletedForFile(_export, sourceFile.ContainerName, name);
                                if (!state) {
                                    // When overwriting is refused the file is still counted as
                                    // exported, then verified below against what is already
                                    // present.
                                    if (this.CheckOverwrite(_export, zip, decryptPath, name, true)) {
                                        // Each worker gets its own temp file for the encrypted
                                        // download, deleted in finally whatever the outcome.
                                        var downloadPath = System.IO.Path.GetTempFileName();
                                        try {

                                            if (_isCanceled) {
                                                return;
                                            }

                                            // ダウンロードを実行する。
                                            blob.Downloader = downloader;
                                            // File exports decrypt from the temp file straight to
                                            // the final path, creating missing parent folders
                                            // first; ZIP exports keep the decrypted bytes in
                                            // memory and store them as an entry.
                                            if (_export.ExportType == ExportType.File) {
                                                blob.Download(downloadPath);
                                                // ディレクトリを作る
                                                string subParentPath = System.IO.Path.GetDirectoryName(decryptPath);
                                                if (!System.IO.Directory.Exists(subParentPath)) System.IO.Directory.CreateDirectory(subParentPath);
                                                decryptor.Decrypt(downloadPath, decryptPath, cryptPassword);
                                            } else {
                                                // The encrypted blob comes back as a MemoryStream
                                                // and is decrypted into another one, so the whole
                                                // file is held in memory.
                                                MemoryStream stream = blob.DownloadStream(downloadPath);
                                                MemoryStream decryptStream = decryptor.DecryptStream(stream, cryptPassword);
                                                // The entry path is the target folder relative to
                                                // the root plus the stored Name, e.g. root C:\out
                                                // and folder C:\out\docs give \docs\a.txt, and a
                                                // file at the root gives just a.txt.
                                                string subParentPath = targetDirPath.Replace(_rootPath, string.Empty);
                                                string zipPath = System.IO.Path.Combine(subParentPath, sourceFile.Name);
                                                // Rewound so the entry's content is read from the
                                                // first byte when the archive is saved.
                                                decryptStream.Seek(0, System.IO.SeekOrigin.Begin);
                                                var entryExists = ExistsZipEntry(zip, decryptPath);
                                                if (entryExists == false) {
                                                    this.AddZipEntry(zip, decryptPath, zipPath, decryptStream);
                                                } else {
                                                    // An existing entry is replaced under the same lock
                                                    // that guards AddEntry.
                                                    lock (_zipLock) {
                                                        zip.UpdateEntry(zipPath, decryptStream);
                                                    }
                                                }
                                            }

                                            if (_isCanceled) {
                                                return;
                                            }
                                        } catch (CantAccessFileException ex) {
                                            Logger.LogToLocal(ex, name);
                                            CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, ex.Message);
                                        }
                                        finally {
                                            System.IO.File.Delete(downloadPath);
                                        }
                                    }
                                    // Counted with Interlocked because many workers update the
                                    // shared counters at once.
                                    Interlocked.Increment(ref _export._exportedFileCount);
                                    Interlocked.Increment(ref endFileCount);
                                }
                            } else {
                                // Check mode counts only files not yet checked; it downloads
                                // nothing and verifies below what the export left behind.
                                state = IsCheckCompletedForFile(_export, sourceFile.ContainerName, name);
                                if (!state) {
                                    Interlocked.Increment(ref _export._exportCheckedCount);
                                    Interlocked.Increment(ref endFileCount);
                                }
                            }
                            // Runs only for files not recorded before: it reads what is on disk or
                            // in the archive, in Export mode retries the write once if nothing is
                            // there, then records the result.
                            if (!state) {
                                var exists = false;
                                // These defaults stand for "not present" and are what the record
                                // gets if the file is still missing.
                                DateTime updateDateForDisk = DateTime.MinValue;
                                long sizeForDisk = 0;
                                if (_export.ExportType == ExportType.File) {
                                    // For File exports, presence, time and size come from the
                                    // decrypted file on disk.
                                    FileInfo fileInfo = new FileInfo(decryptPath);
                                    exists = fileInfo.Exists;
                                    if (exists) {
                                        updateDateForDisk = fileInfo.LastWriteTime;
                                        sizeForDisk = fileInfo.Length;
                                    } else {
                                        if (mode == Mode.Export) {

                                            // A single retry of the File export steps, without the
                                            // overwrite check or the access-error handling above.
                                            this.OutputDebugLog("★エクスポートのリトライ：" + decryptPath);
                                            var downloadPath = System.IO.Path.GetTempFileName();
                                            blob.Download(downloadPath);
                                            // ディレクトリを作る
                                            string subParentPath = System.IO.Path.GetDirectoryName(decryptPath);
                                            if (!System.IO.Directory.Exists(subParentPath)) System.IO.Directory.CreateDirectory(subParentPath);
                                            decryptor.Decrypt(downloadPath, decryptPath, cryptPassword);

                                            fileInfo = new FileInfo(decryptPath);
                                            exists = fileInfo.Exists;
                                            if (exists) {
                                                updateDateForDisk = fileInfo.LastWriteTime;
                                                sizeForDisk = fileInfo.Length;
                                            } 
                                        }
                                    }
                                } else {
                                    // For ZIP exports they come from the archive entry: its
                                    // modified time and uncompressed size.
                                    var zipEntry = this.GetZipEntry(zip, decryptPath);
                                    exists = zipEntry != null ? true : false;
                                    if (exists) {
                                        updateDateForDisk = zipEntry.ModifiedTime;
                                        sizeForDisk = zipEntry.UncompressedSize;
                                    } else {
                                        if (mode == Mode.Export) {

                                            this.OutputDebugLog("★エクスポートのリトライ：" + decryptPath);
                                            // Waits a second before the ZIP retry, then builds the
                                            // entry the same way as above.
                                            Thread.Sleep(1000);
                                            var downloadPath = System.IO.Path.GetTempFileName();
                                            MemoryStream stream = blob.DownloadStream(downloadPath);
                                            MemoryStream decryptStream = decryptor.DecryptStream(stream, cryptPassword);
                                            string subParentPath = targetDirPath.Replace(_rootPath, string.Empty);
                                            string zipPath = System.IO.Path.Combine(subParentPath, sourceFile.Name);
                                            decryptStream.Seek(0, System.IO.SeekOrigin.Begin);
                                            try {
                                                zipEntry = this.AddZipEntry(zip, decryptPath, zipPath, decryptStream);
                                            } catch (ArgumentException) {
                                                zipEntry = this.GetZipEntry(zip, decryptPath);
                                            }
                                            if (zipEntry != null) {
                                                exists = true;
                                                updateDateForDisk = zipEntry.ModifiedTime;
                                                sizeForDisk = zipEntry.UncompressedSize;
                                            }

                                        }
                                    }
                                }

                                // Reads the blob's metadata so the record sets the storage values
                                // (display name, user, date, size) beside those found on disk or
                                // in the archive.
                                blob.FetchAttributesWithRetry();

                                ExportFileData exportedFileData = new ExportFileData() {
                                    ContainerName = sourceFile.ContainerName,
                                    FileName = blob.DispName,
                                    UpdateUser = blob.User,
                                    UpdateDate = blob.UpdateDate,
                                    Size = blob.Size,
                                    ExportedFolderPath = _export.GetRelativePath(_export.ExportRootPath, targetDirPath),
                                    Exists = exists,
                                    UpdateDateForDisk = exists ? updateDateForDisk : DateTime.MinValue,
                                    SizeForDisk = exists ? sizeForDisk : 0,
                                };
                                // The record goes to the list for the current mode, the same list
                                // the completed-file checks above search.
                                if (mode == Mode.Export) {
                                    _export.ExportCompleteDataList.Add(exportedFileData);
                                } else {
                                    _export.CheckCompleteDataList.Add(exportedFileData);
                                }

                            }

                            // Refreshes the UI after each file, whether it was handled now or
                            // skipped as already recorded.
                            _mainWindow.ExportInvokeRefresh();

                        } else {
                            string msg = string.Format(Resources.MsgNotFound, name);
                            Logger.LogToLocal(msg);
                            throw new NotFoundException(msg);
                        }

                        // Only the top-level call marks the export's own container done, once this
                        // call's finished-file count reaches its number of files; e.g. with 3
                        // files the worker that brings the count to 3 adds it.
                        if (isTop) {

                            // Recounted from sourceFiles on each file; it equals the number of
                            // files built at the top of this call.
                            var filesCount = sourceFiles.Where(entity => entity.IsFile).ToList().Count;
                            if (endFileCount >= filesCount) {
                                if (mode == Mode.Export) {
                                    _export.ExportCompelteContainerNameList.Add(_export.ContainerName);
                                } else {
                                    _export.CheckCompelteContainerNameList.Add(_export.ContainerName);
                                }
                            }
                        }
                    } catch (Exception ex) {
                        if (mode == Mode.Export) {
                            Interlocked.Increment(ref _export._errorExportCount);
                        } else {
                            Interlocked.Increment(ref _export._errorCheckCount);
                        }
                        ErrorFileLogging(chunkFile, decryptPath);
                        Logger.LogToLocal(ex, decryptPath);
                    }
                });
                // Saving after each chunk of a ZIP export puts the entries of finished chunks on
                // disk before the next chunk starts.
                if (mode == Mode.Export && (_export.ExportType == ExportType.ZipNotPassword || _export.ExportType == ExportType.ZipAndPassword)) {
                    zip.Save();
                }
            }

            // Subfolders are handled one at a time after all files of this level, each through a
            // recursive call; parent-directory entries are ignored.
            var folders = sourceFiles.Where(dto => !dto.IsFile && !dto.IsParentDir).ToList();

            foreach (FileDto sourceFile in folders) {
                string targetFolderPath = string.Empty;
                try {
                    if (mode == Mode.Export) {
                        var state = IsExportCompleted(_export, sourceFile.ContainerName);
                        if (state) {
                            continue;
                        }
                    } else {
                        var state = IsCheckCompleted(_export, sourceFile.ContainerName);
                        if (state) {
                            continue;
                        }
                    }

                    // Same partition key format as in CountDirectory.
                    StringBuilder pKey = new StringBuilder();
                    pKey.Append(sourceFile.CompanyCode).Append("_");
                    pKey.Append(sourceFile.CabinetCode).Append("_");
                    pKey.Append(sourceFile.DrawerCode);
                    if (sourceFile.SubDrawerCode != null) pKey.Append("_").Append(sourceFile.SubDrawerCode);

                    // Finds this folder's own row by parent container and folder name,
                    // case-insensitively; no row means the folder is reported as not found and
                    // counted as an error.
                    var dirs = directories.Where(entity => entity.PartitionKey.Equals(pKey.ToString(), StringComparison.CurrentCultureIgnoreCase)
                                                           && entity.ParentContainerName.Equals(sourceFile.ParentContainerName, StringComparison.CurrentCultureIgnoreCase)
                                                           && entity.FolderName.Equals(sourceFile.Name, StringComparison.CurrentCultureIgnoreCase)).ToList();

                    if (dirs.Count > 0) {
                        bool state = false;
                        // Target of the recursion on disk, and the base of the zip entry names of
                        // its children.
                        targetFolderPath = targetDirPath + System.IO.Path.DirectorySeparatorChar + sourceFile.Name;

                        // With isFile false this check always passes, so no folder is skipped
                        // here.
                        if (this.CheckOverwrite(_export, zip, targetFolderPath, sourceFile.Name, false)) {
                            if (_export.ExportType == ExportType.File) {
                                // ディレクトリを作る
                                if (!System.IO.Directory.Exists(targetFolderPath)) System.IO.Directory.CreateDirectory(targetFolderPath);

                            }

                            if (_isCanceled) {
                                break;
                            }

                            // 再帰処理
                            var dir = dirs.FirstOrDefault();
                            // The row's drawer code picks the drawer from codeDrawerMap; a code
                            // missing from the map throws, and the folder is counted as an error.
                            string code = string.IsNullOrEmpty(dir.SubDrawerCode) ? dir.DrawerCode : dir.SubDrawerCode;
                            // Lists the child container's contents, which the recursive call then
                            // processes with isTop false.
                            var childFiles = fileManager.GetFileList(user, this.codeDrawerMap[code], dir.ContainerName, true);

                            // state is true when the subtree finished without a cancel, even if
                            // some items inside it failed.
                            state = this.DownloadForExport(false, mode, directories, childFiles, targetFolderPath, zip);

                            if (_isCanceled) {
                                break;
                            }
                        }

                        // A finished subfolder is recorded as complete so a resumed run skips it;
                        // only Export mode also counts it and refreshes the UI.
                        if (state) {
                            if (mode == Mode.Export) {
                                Interlocked.Increment(ref _export._exportedCount);
                                _export.ExportCompelteContainerNameList.Add(sourceFile.ContainerName);
                                _mainWindow.ExportInvokeRefresh();
                            } else {
                                _export.CheckCompelteContainerNameList.Add(sourceFile.ContainerName);
                            }
                        }
                    } else {
                        throw new NotFoundException(string.Format(Resources.MsgNotFound, sourceFile.Name));
                    }
                } catch (Exception ex) {
                    if (mode == Mode.Export) {
                        Interlocked.Increment(ref _export._errorExportCount);
                    } else {
                        Interlocked.Increment(ref _export._errorCheckCount);
                    }
                    ErrorFileLogging(sourceFile, targetFolderPath);
                    Logger.LogToLocal(ex, targetFolderPath);
                }
            }

            // Tells the caller whether to mark the run finished: true unless cancelled, however
            // many items failed.
            return !this._isCanceled;
        }

        private void _export_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Reacts to any property change of the export job by reading its status: a pause
            // status cancels running work, and a finished or checked status with at least one
            // error shows the error count and the local log file path.
            if (sender != null && sender.GetType() == typeof(ExportData)) {
                var target = sender as ExportData;
                switch (target.ExportStatus) {
                    case ExportStatus.Ruuning:
                        //なにもしなくてよいのです
                        break;
                    case ExportStatus.Pause:
                        // Both pause states stop the run through Cancel; the walk then returns
                        // false and the thread leaves the job at Pause or CheckPause.
                        this.Cancel();
                        break;
                    case ExportStatus.CheckPause:
                        this.Cancel();
                        break;
                    case ExportStatus.Finished:
                        if (_export.ErrorExportCount >= 1) {
                            string message = string.Format("{0}件のエクスポートエラーが発生しました。", _export.ErrorExportCount) + Environment.NewLine;
                            message += "詳細はログを確認してください。" + Environment.NewLine;
                            message += string.Format("（{0}）", Global.LocalLogFilePath);
                            CfsMessageBox.ShowError(Resources.MsgBoxCaption, message);
                        }
                        break;
                    case ExportStatus.Checked:
                        if (_export.ErrorCheckCount >= 1) {
                            string message = string.Format("{0}件のチェックエラーが発生しました。", _export.ErrorCheckCount) + Environment.NewLine;
                            message += "詳細はログを確認してください。" + Environment.NewLine;
                            message += string.Format("（{0}）", Global.LocalLogFilePath);
                            CfsMessageBox.ShowError(Resources.MsgBoxCaption, message);
                        }
                        break;
                    case ExportStatus.NotStart:
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
