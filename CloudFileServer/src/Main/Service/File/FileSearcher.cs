/*
 * Searches a drawer by name for files and folders whose names contain the search text, ignoring
 * case, while a progress dialog is shown. SearchByFileName runs a background thread that calls
 * SearchFile, which matches the blobs of one container and then recurses into each child directory
 * listed in the directory table. The shared isCanceled flag, set by the dialog's Cancel button or
 * by the caller, stops the recursion and keeps whatever has been found so far. Every dialog update
 * from the worker goes through UpdateUI. The class also checks, as an IValidator, that the search
 * text in Value is not blank.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using CfsUserEntity;
using NorvaBex;
using CloudFileServer.AzureStorage.BlobStorage;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Data;
using CloudFileServer.Lib.Input;
using CloudFileServer.Lib.Progress;
using CloudFileServer.Main.Service.Dto;
using CloudFileServer.Properties;

namespace CloudFileServer.Main.Service.File
{
    internal class FileSearcher : IValidator
    {
        /// <summary>
        /// Progress dialog created in the constructor; its Dispatcher belongs to the thread that
        /// built the searcher.
        /// </summary>
        ProgressDialog ui;

        /// <summary>
        /// Read by the worker thread before each blob and each directory; once true, every pending
        /// SearchFile level returns its partial list.
        /// </summary>
        bool isCanceled = false;

        /// <summary>
        /// Search parameters fixed by the constructor and read only by SearchByFileName.
        /// </summary>
        DrawerDto drawer;
        string containerName;
        string searchDirPath;
        string searchContainerPath;
        string searchFileName;
        bool isContainSubDrawer;

        /// <summary>
        /// 名前で検索する
        /// </summary>
        /// <returns></returns>
        public List<FileSearchResult> SearchByFileName()
        {
            // Runs directly, because this method is expected to be called on the UI thread.
            UpdateUI(() =>
            {
                // UI
                ui.MainProcess = Properties.Resources.LabelGuideSearchingOnStatusBar;
                ui.SubProcess = null;
            });

            var fileSearchResults = new List<FileSearchResult>();

            Exception searchError = null;
            // The whole search runs off the UI thread so that the modal dialog stays responsive;
            // results and any error reach this method only through the captured variables.
            var thread = new Thread(() =>
            {
                try
                {
                    fileSearchResults = SearchFile(this.drawer, this.containerName, this.searchDirPath, this.searchContainerPath, this.searchFileName);

                    // 指定したドロワーの配下にあるドロワー内検索を行う
                    if (isContainSubDrawer)
                    {
                        // Each sub-drawer is searched from the root of its own container, so its
                        // results show the "/" location rather than a path below searchDirPath.
                        foreach (var subDrawer in drawer.SubDrawers)
                        {
                            fileSearchResults.AddRange(SearchFile(subDrawer, subDrawer.ContainerName, "", "/", this.searchFileName));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is stored rather than left to escape, because an unhandled
                    // exception on this thread would end the process instead of reaching the
                    // caller.
                    searchError = ex;
                }
                finally
                {
                    // UI
                    UpdateUI(() => ui.Complete());
                }
            });
            thread.Start();

            var dispatcher = System.Windows.Application.Current.Dispatcher;
            // The dialog is shown only when the caller is on the application's UI thread;
            // otherwise the method goes straight to the wait below.
            if (dispatcher.CheckAccess())
            {
                ui.ShowDialog();
            }

            // Gives the worker a short grace period after the dialog closes; if it is still
            // running it is told to cancel, it is waited for, and whatever has been collected so
            // far is returned.
            Thread.Sleep(500);
            // This covers both a dialog that was closed while the search was still running and a
            // call made off the UI thread where no dialog was shown.
            if (thread.IsAlive)
                Cancel();

            // Waiting in 50 ms steps rather than one Join matters, because the worker may be
            // blocked inside Dispatcher.Invoke in UpdateUI; pumping the dispatcher at Background
            // priority lets those queued updates run, so neither thread waits on the other
            // forever.
            while (!thread.Join(50))
            {
                if (ui.Dispatcher.CheckAccess())
                    ui.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
            }

            // Rethrowing through ExceptionDispatchInfo keeps the worker's original stack trace on
            // the caller's thread.
            if (searchError != null)
                ExceptionDispatchInfo.Capture(searchError).Throw();

            return fileSearchResults;
        }

        /// <summary>
        /// Returns results for this container and, by recursion, for every directory below it;
        /// searchDirPath is the display path and searchContainerPath is the path built from
        /// container names.
        /// </summary>
        List<FileSearchResult> SearchFile(DrawerDto searchDrawer, string containerName, string searchDirPath, string searchContainerPath, string searchFileName)
        {
            // All blobs in the container are fetched before the first cancel check, so a cancel
            // takes effect only after this listing returns.
            BlobContainer blobContainer = new BlobContainer(containerName);
            Blob[] blobs = blobContainer.ListBlobsWithRetry();

            // 末尾にスラッシュが無い場合に付加する
            if (string.IsNullOrEmpty(searchDirPath))
            {
                // Normalises both paths so that appending a name never needs a separator: ""
                // becomes "/" and "docs" becomes "docs/".
                searchDirPath = "/";
            }
            if (!searchDirPath.EndsWith("/"))
            {
                searchDirPath += "/";
            }

            // 末尾にスラッシュが無い場合に付加する
            if (string.IsNullOrEmpty(searchContainerPath))
            {
                searchContainerPath = "/";
            }
            if (!searchContainerPath.EndsWith("/"))
            {
                searchContainerPath += "/";
            }

            var searchResults = new List<FileSearchResult>();

            // 文字列に対する大文字小文字を無視した検索機能がないので、ループして大文字小文字を無視して検索する

            foreach (var blob in blobs)
            {
                // キャンセルされていれば抜ける
                if (isCanceled)
                    return searchResults;

                // Shows the blob currently being checked; from the worker this is a blocking call
                // onto the dialog's thread.
                UpdateUI(() =>
                {
                    // UI
                    ui.SubProcess = blob.DispName;
                });

                // blob名にsearchTextが含まれていたら、検索結果に追加する。大文字小文字は区別しない。
                if (blob.DispName.IndexOf(searchFileName, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // An empty search text gives IndexOf 0, so it matches every blob and, below,
                    // every folder.
                    var foundFileDto = new FileDto()
                    {
                        CompanyCode = searchDrawer.CompanyCode,
                        CabinetCode = searchDrawer.CabinetCode,
                        ContainerName = blob.ContainerName,
                        DrawerCode = searchDrawer.DrawerCode,
                        SubDrawerCode = searchDrawer.SubDrawerCode,
                        ParentContainerName = containerName,
                        Name = blob.DispName,
                        UpdateUser = blob.User,
                        UpdateDate = blob.UpdateDate,
                        Size = blob.Size,
                        IsLocked = (blob.LockUser != null),
                        IsFile = true,
                        SnapshotTime = blob.SnapshotTime,
                        LockType = blob.LockTypeEnum,
                        LockUser = blob.LockUser,
                        LockDate = blob.LockDate,
                        LockUserId = blob.LockUserId
                    };

                    // When the blob carries its own Date, it replaces UpdateDate, converted to
                    // local time.
                    if (blob.Date != null)
                    {
                        foundFileDto.UpdateDate = blob.Date.Value.ToLocalTime();
                    }

                    // Each snapshot is copied with the same drawer codes and parent container as
                    // the current blob.
                    if (blob.HasSnapshot)
                    {
                        foundFileDto.Snapshots = new List<FileDto>();
                        foreach (var snapshotBlob in blob.Snapshots)
                        {
                            var snapshotFileDto = new FileDto()
                            {
                                CompanyCode = searchDrawer.CompanyCode,
                                CabinetCode = searchDrawer.CabinetCode,
                                ContainerName = snapshotBlob.ContainerName,
                                DrawerCode = searchDrawer.DrawerCode,
                                SubDrawerCode = searchDrawer.SubDrawerCode,
                                ParentContainerName = containerName,
                                Name = snapshotBlob.DispName,
                                UpdateUser = snapshotBlob.User,
                                UpdateDate = snapshotBlob.UpdateDate,
                                Size = snapshotBlob.Size,
                                IsLocked = (snapshotBlob.LockUser != null),
                                IsFile = true,
                                SnapshotTime = snapshotBlob.SnapshotTime,
                                LockType = snapshotBlob.LockTypeEnum,
                                LockUser = snapshotBlob.LockUser,
                                LockDate = snapshotBlob.LockDate,
                                LockUserId = snapshotBlob.LockUserId
                            };

                            if (snapshotBlob.Date != null)
                            {
                                snapshotFileDto.UpdateDate = snapshotBlob.Date.Value.ToLocalTime();
                            }

                            foundFileDto.Snapshots.Add(snapshotFileDto);
                        }
                    }

                    // Location and ContainerPath are the folder the match sits in, not the path of
                    // the match itself.
                    var fileSearchResult = new FileSearchResult()
                    {
                        Location = searchDirPath,
                        ContainerPath = searchContainerPath,
                        FileData = new FileData(foundFileDto),
                        DrawerData = new DrawerData(searchDrawer)
                    };

                    searchResults.Add(fileSearchResult);
                }
            }

            // キャンセルされていれば抜ける
            if (isCanceled)
                return searchResults;

            // フォルダを検索する
            var directoryTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);

            // ディレクトリ情報を一括で取得し、loop内での再取得を無くす
            List<MDirectoryEntity> directories = directoryTable.SearchByPartitionKeyAndParentContainerName(searchDrawer.CompanyCode, searchDrawer.CabinetCode, searchDrawer.DrawerCode, searchDrawer.SubDrawerCode, containerName);

            foreach (var dir in directories)
            {
                // キャンセルされていれば抜ける
                if (isCanceled)
                    return searchResults;

                if (dir.FolderName.IndexOf(searchFileName, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // Folders keep IsFile false and have no update or lock data; Size is set to
                    // long.MinValue.
                    var foundFileDto = new FileDto()
                    {
                        CompanyCode = searchDrawer.CompanyCode,
                        CabinetCode = searchDrawer.CabinetCode,
                        DrawerCode = searchDrawer.DrawerCode,
                        SubDrawerCode = searchDrawer.SubDrawerCode,
                        ContainerName = dir.ContainerName,
                        ParentContainerName = containerName,
                        Name = dir.FolderName,
                        Size = long.MinValue,
                    };

                    var fileSearchResult = new FileSearchResult()
                    {
                        Location = searchDirPath,
                        ContainerPath = searchContainerPath,
                        FileData = new FileData(foundFileDto),
                        DrawerData = new DrawerData(searchDrawer)
                    };

                    searchResults.Add(fileSearchResult);
                }

                // 下位のディレクトリを開き、ファイル、ディレクトリを検索する
                searchResults.AddRange(SearchFile(searchDrawer, dir.ContainerName, searchDirPath + dir.FolderName + "/", searchContainerPath + dir.ContainerName + "/", searchFileName));
            }

            return searchResults;
        }
        
        /// <summary>
        /// Invoke is synchronous, so the calling worker waits until the dialog's thread has run the
        /// action.
        /// </summary>
        void UpdateUI(Action action)
        {
            if (ui.Dispatcher.CheckAccess())
                action();
            else
                ui.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Called from the dialog's Canceled event and from SearchByFileName after the grace
        /// period; the worker sees the flag at its next check.
        /// </summary>
        void Cancel()
        {
            isCanceled = true;

            UpdateUI(() => ui.SubProcess = Properties.Resources.LabelGuideCancelingOnStatusBar);
        }

        /// <summary>
        /// Search text given to Validate by the caller; it is separate from the searchFileName
        /// passed to the constructor.
        /// </summary>
        public string Value
        {
            get;
            set;
        }

        /// <summary>
        /// Message explaining why Validate returned false; it is set only on failure.
        /// </summary>
        public string Reason
        {
            get;
            private set;
        }

        public FileSearcher(DrawerDto drawer, string containerName, string searchDirPath, string searchContainerPath, string searchFileName, bool isContainSubDrawer)
        {
            // Creating the dialog and reading MainWindow here ties the searcher to the thread that
            // constructs it, which must be the UI thread.
            this.ui = new ProgressDialog();

            this.ui.Canceled += (b, c) =>
            {
                Cancel();
            };

            this.ui.Title = Properties.Resources.MsgBoxCaption;

            this.ui.Owner = System.Windows.Application.Current.MainWindow;

            this.drawer = drawer;
            this.containerName = containerName;
            this.searchDirPath = searchDirPath;
            this.searchContainerPath = searchContainerPath;
            this.searchFileName = searchFileName;
            this.isContainSubDrawer = isContainSubDrawer;
        }

        /// <summary>
        /// A Value made only of whitespace counts as empty; for example, "  " trims to length 0 and
        /// is rejected.
        /// </summary>
        public bool Validate()
        {
            // 空の場合はエラー
            if (this.Value.Trim().Length == 0)
            {
                this.Reason = Properties.Resources.MsgPleaseInputSearchFileName;
                return false;
            }

            return true;
        }
    }
}
