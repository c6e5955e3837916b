/*
 * Reloads and navigates the page's cabinet combo box, drawer tree and file grid, and tracks which
 * folder is current. Refresh rebuilds the cabinet list from MainService. The cabinet selection
 * then drives RefreshDrawers, and a drawer plus a path drive RefreshFiles, which lists the
 * container contents and usually reloads the folder list too. The current location lives in the
 * shared fields CurrentDir, CurrentContainerName and CurrentContainerPath, which ChangeCurrentDir,
 * ClearCurrentDir and ChangeCurrentDrawer set and the grid handlers read back. Selection handlers
 * are detached while ItemsSource is swapped, and isChangeCurrentDrawerTrigger lets one tree
 * selection event be skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using CloudFileServer.Data;
using NorvaBex.Lib.MessageBox;
using CloudFileServer.AzureStorage.BlobStorage;
using CloudFileServer.Lib;
using CloudFileServer.Main.Service;
using CloudFileServer.Main.Service.Dto;
using CloudFileServer.Lib.Logger;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Export;

namespace CloudFileServer.View
{
    public partial class Main : Page
    {

        #region "保管棚と引出情報再取得"
        /// <summary>
        /// 一覧表示部を更新する
        /// </summary>
        private void Refresh()
        {
            // Each refresh step sets the wait cursor and clears it in finally, so the cursor
            // returns to default even when a service call throws; the nested RefreshCabinets call
            // already resets it to null before this finally runs.
            this.Cursor = Cursors.Wait;
            try
            {
                // 保管棚一覧を再取得する 
                RefreshCabinets();
            }
            finally
            {
                this.Cursor = null;
            }
        }

        /// <summary> 
        /// 保管棚一覧を再取得します 
        /// </summary> 
        private void RefreshCabinets()
        {
            this.Cursor = Cursors.Wait;
            try
            {
                // 保管棚一覧を再取得する 
                List<CabinetDto> cabinetDtoList = this.svc.GetCabinetList(Global.UserDto);

                // 保管棚のリストはＷＥＢＡＰＩより取得した情報を元にリストを生成する 
                if (cabinetDtoList.Count <= 0)
                {
                    // With no cabinets only the drawer tree is emptied; the combo box keeps
                    // whatever ItemsSource it had.
                    this.treeDrawers.ItemsSource = null;
                    return;
                }

                // Each DTO is wrapped in a CabinetData so the combo box binds to view objects;
                // capacity is preset to the DTO count.
                List<CabinetData> dataList = new List<CabinetData>(cabinetDtoList.Count);
                foreach (var cabinetDto in cabinetDtoList)
                {
                    dataList.Add(new CabinetData(cabinetDto));
                }

                // Save runs while the old items are still bound and Load only after the new list
                // is set, so the ItemsSource swap must stay between these two calls.
                CabinetsManager cabinets = new CabinetsManager(this.comboCabinets);
                cabinets.Save();

                // SelectionChanged is detached while ItemsSource is replaced so the swap itself
                // does not run comboCabinets_SelectionChanged; it is attached again before Load,
                // so a selection made during Load does reach that handler.
                this.comboCabinets.SelectionChanged -= this.comboCabinets_SelectionChanged;
                this.comboCabinets.ItemsSource = dataList;
                this.comboCabinets.SelectionChanged += this.comboCabinets_SelectionChanged;

                // The tree handler stays detached through Load, so a drawer-tree selection change
                // during Load does not call treeDrawers_SelectedItemChanged and list files.
                this.treeDrawers.SelectedItemChanged -= this.treeDrawers_SelectedItemChanged;

                cabinets.Load();
                this.treeDrawers.SelectedItemChanged += this.treeDrawers_SelectedItemChanged;

            }
            finally
            {
                this.Cursor = null;
            }
        }

        /// <summary> 
        /// 保持している引出リストを消去し、再取得し直す 
        /// </summary> 
        private void RefreshDrawers()
        {
            this.Cursor = Cursors.Wait;
            try
            {

                CabinetData cabinet = this.GetSelectedCabinet();
                // With no cabinet selected nothing is fetched and the tree keeps its items; the
                // finally block still restores the cursor.
                if (cabinet == null) return;
                // 引出一覧データを再取得する 
                List<DrawerDto> drawerDtoList = this.svc.GetDrawerList(Global.UserDto, cabinet.ToDto());

                // 引出のリストはＷＥＢＡＰＩより取得した情報を元にリストを生成する 
                List<DrawerData> dataList = new List<DrawerData>(drawerDtoList.Count);
                foreach (var drawerDto in drawerDtoList)
                {
                    dataList.Add(new DrawerData(drawerDto));
                }

                // 引出一覧に表示 
                if (this.treeDrawers.SelectedItem != null &&
                    cabinet.Code == ((DrawerData)this.treeDrawers.SelectedItem).CabinetCode)
                {
                    // 選択状態を保持したままItemsを再生成するとき
                    DrawerData drawerData = dataList.Where(entity => entity.Code == ((DrawerData)this.treeDrawers.SelectedItem).Code).FirstOrDefault();
                    // The old selection is carried over only when it belongs to the cabinet being
                    // reloaded: the new object whose Code matches the old selected drawer's Code
                    // is marked selected before the list is bound.
                    if (drawerData != null)
                    {
                        drawerData.IsSelected = true;
                    }
                    else
                    {
                        // If no top-level drawer matches, the Code is looked up again among the
                        // drawers that have sub-drawers.
                        IEnumerable<DrawerData> subDrawerDataList = dataList.Where(d => d.SubDrawers != null && d.SubDrawers.Count > 0);
                        if (subDrawerDataList != null)
                        {
                            DrawerData subDrawerData = subDrawerDataList.Where(entity => entity.Code == ((DrawerData)this.treeDrawers.SelectedItem).Code).FirstOrDefault();
                            if (subDrawerData != null)
                            {
                                subDrawerData.IsSelected = true;
                            }
                        }
                    }
                }
                else
                {
                    // A selection from a different cabinet is cleared on the old object before the
                    // tree is rebound.
                    if (this.treeDrawers.SelectedItem != null)
                    {
                        // もし選択されていた場合は選択していないにする
                        DrawerData drawerData = this.treeDrawers.SelectedItem as DrawerData;
                        drawerData.IsSelected = false;
                    }
                }
                // The tree is rebound last, after the selection flags are set on the new
                // DrawerData objects.
                this.treeDrawers.ItemsSource = dataList;
            }
            finally
            {
                this.Cursor = null;
            }
        }
        #endregion

        #region "保管棚と引出情報取得（状態取得）"
        /// <summary> 
        /// 引出一覧から項目に基づいて特定の引出を探し出し、 
        /// 現在ディレクトリセットした後、ファイル一覧を表示する。 
        /// </summary> 
        /// <param name="drawerCode"></param> 
        /// <returns></returns> 
        private DrawerData ChangeCurrentDrawer(string drawerCode)
        {
            // ItemsSource is read back as the List<DrawerData> that RefreshDrawers assigns; the
            // top level is searched first, and sub-drawers only when no top-level Code matches.
            DrawerData drawer = (this.treeDrawers.ItemsSource as List<DrawerData>)
                .Where(entity => entity.Code == drawerCode).FirstOrDefault();
            if (drawer != null)
            {
                drawer.IsSelected = true;
            }
            else
            {
                foreach (DrawerData item in this.treeDrawers.ItemsSource)
                {
                    if (item.SubDrawers != null && item.SubDrawers.Count > 0)
                    {
                        drawer = item.SubDrawers.Where(entity => entity.Code == drawerCode).FirstOrDefault();
                        if (drawer != null)
                        {
                            // Expanding a collapsed parent before selecting its child sets
                            // isChangeCurrentDrawerTrigger, so the next
                            // treeDrawers_SelectedItemChanged call clears the flag and returns
                            // without listing files; the caller lists them itself through
                            // RefreshFiles.
                            if (!item.IsExpanded)
                            {
                                item.IsExpanded = true;
                                this.isChangeCurrentDrawerTrigger = true;
                            }
                            drawer.IsSelected = true;
                            // The search stops at the first parent holding a matching sub-drawer.
                            break;
                        }
                    }
                }
            }
            // A found drawer is opened at its container root (empty path, container path "/", the
            // drawer's container), and its folder list is reloaded; with no match nothing changes
            // and null is returned.
            if (drawer != null)
            {
                textBlockCurrentDir.Text = null;
                CurrentDir = string.Empty;
                CurrentContainerPath = "/";
                CurrentContainerName = drawer.ContainerName;
                RefreshFolders(drawer);
            }

            return drawer;
        }
        #endregion

        #region "保管棚と引出情報使用箇所"
        /// <summary> 
        /// カレントディレクトリ表示処理を更新する 
        /// </summary> 
        public void RefreshFiles()
        {
            // Re-lists the folder held in the current-location fields and also reloads the folder
            // list.
            RefreshFiles(this.CurrentDir, this.CurrentContainerName, this.CurrentContainerPath, null, false, null);
        }

        /// <summary> 
        /// 特定のディレクトリ表示処理を更新する 
        /// </summary> 
        /// <param name="dir"></param> 
        public void RefreshFiles(
            string dirPath,
            string containerName,
            string containerPath,
            string defaultSelectedFileDispName = null,
            bool doneRefreshFolder = false,
            string drawerCode = null)
        {
            this.Cursor = Cursors.Wait;
            try
            {
                // 引出一覧から選択されているものを取得
                DrawerData drawer = this.GetSelectedDrawer();


                // A drawerCode switches the selected drawer first; because ChangeCurrentDrawer has
                // already reloaded folders for it, the later RefreshFolders call is skipped.
                if (drawerCode != null)
                {
                    drawer = ChangeCurrentDrawer(drawerCode);
                    if (drawer != null)
                    {
                        // ドロワーに紐づくDirectoryが見つかったので、左側のフォルダツリーも更新されている
                        doneRefreshFolder = true;
                    }
                }

                // 現在ディレクトリ変更 
                ChangeCurrentDir(drawer, containerName, dirPath, containerPath);

                // ChangeCurrentDir runs even without a drawer, so the path fields are reset before
                // the grid is emptied.
                if (drawer == null)
                {
                    this.gridFiles.ItemsSource = null;
                    // もし最初のドロワーが存在しない場合
                    return;
                }

                List<FileDto> fileDtoList = null;
                try
                {
                    // The listing is requested by drawer and container name only; dirPath and
                    // containerPath affect just the current-location fields set above. A null
                    // container name means the drawer's own container, its root.
                    if (containerName == null) containerName = drawer.ContainerName;
                    fileDtoList = this.svc.GetDirList(Global.UserDto, drawer.ToDto(), containerName);
                    // A null list and a NotFoundException are handled alike. A warning is shown
                    // and treeDrawers_SelectedItemChanged is called with null sender and args,
                    // which clears the current directory and reloads the drawer tree instead of
                    // listing files.
                    if (fileDtoList == null)
                    {
                        CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, 
                            Properties.Resources.MsgNotFound, this.textBlockCurrentDir.Text);
                        treeDrawers_SelectedItemChanged(null, null);
                        return;
                    }
                }
                catch (NotFoundException ex)
                {
                    CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, ex.Message);
                    treeDrawers_SelectedItemChanged(null, null);
                    return;
                }

                // データグリッド要素生成 
                List<FileData> gridData = new List<FileData>(fileDtoList.Count);
                FileData fileDataDefault = null;
                // Rows keep the order the service returns; a column sort set earlier lived on the
                // previous list's view and is not applied to this new list.
                foreach (var fileDto in fileDtoList)
                {
                    FileData _fileData = new FileData(fileDto);
                    gridData.Add(_fileData);
                    if (defaultSelectedFileDispName != null &&
                        _fileData.Name == defaultSelectedFileDispName)
                    {
                        fileDataDefault = _fileData;
                    }
                }
                this.gridFiles.ItemsSource = gridData;
                // Folders are reloaded unless a caller says it already did so, as with drawerCode
                // above and the subfolder double-click.
                if (!doneRefreshFolder)
                {
                    RefreshFolders();
                }
            }
            finally
            {
                this.Cursor = null;
            }
        }

        /// <summary> 
        /// カレントフォルダ表示処理を更新する 
        /// </summary> 
        private void RefreshFolders(CloudFileServer.Data.DrawerData targetDrawer = null)
        {
            RefreshFoldersEx(targetDrawer);
            return;
        }

        /// <summary>
        /// Reloads the folder list for targetDrawer, or for the selected drawer when none is given;
        /// it returns at once while Global.IsVisibleFolderTree is off.
        /// </summary>
        private void RefreshFoldersEx(CloudFileServer.Data.DrawerData targetDrawer = null)
        {
            // フォルダツリー表示フラグがOFFの場合、何もせず終了
            if (!Global.IsVisibleFolderTree.Value) { return; }

            this.Cursor = Cursors.Wait;
            try
            {
                CloudFileServer.Data.DrawerData drawer = null;
                if (targetDrawer == null)
                {
                    // 現在の引出一覧で選択状態の引出データを取得する 
                    drawer = GetSelectedDrawer();
                }
                else
                {
                    drawer = targetDrawer;
                }

                if (drawer == null) return;

                // The current container, such as a subfolder's, takes precedence over the drawer's
                // root container.
                string containerName = (CurrentContainerName != null
                    ? CurrentContainerName
                    : drawer.ContainerName);
                List<FolderDto> folderDtoList = this.svc.GetFolderList(Global.UserDto, drawer.ToDto(), containerName);

                List<FolderData> gridData = new List<FolderData>(folderDtoList.Count);
                foreach (var folderDto in folderDtoList)
                {
                    gridData.Add(new FolderData(folderDto));
                }

            }
            finally
            {
                this.Cursor = null;
            }
        }

        #endregion

        #region "選択された項目を取得する"
        /// <summary> 
        /// 選択された保管棚を取得する 
        /// </summary> 
        /// <returns></returns> 
        private CloudFileServer.Data.CabinetData GetSelectedCabinet()
        {
            // The as cast yields null both when nothing is selected and when the item is another
            // type, so callers need only a null check.
            return this.comboCabinets.SelectedItem as CloudFileServer.Data.CabinetData;
        }


        /// <summary> 
        /// 選択された引出を取得する 
        /// </summary> 
        /// <returns></returns> 
        private CloudFileServer.Data.DrawerData GetSelectedDrawer()
        {
            return this.treeDrawers.SelectedItem as CloudFileServer.Data.DrawerData;
        }


        /// <summary> 
        /// ファイル一覧で選択状態のファイルデータを取得する 
        /// </summary> 
        /// <returns></returns> 
        private CloudFileServer.Data.FileData GetSelectedFile()
        {
            return this.gridFiles.SelectedItem as CloudFileServer.Data.FileData;
        }

        private IList GetSelectedFiles()
        {
            // Returns the grid's live SelectedItems list rather than a snapshot; it changes as the
            // selection changes.
            return this.gridFiles.SelectedItems;
        }

        /// <summary> 
        /// エクスポート一覧で選択状態のエクスポートデータを取得する 
        /// </summary> 
        /// <returns></returns> 
        private CloudFileServer.Export.ExportData GetSelectedExport()
        {
            return this.gridExports.SelectedItem as CloudFileServer.Export.ExportData;
        }

        #endregion

        #region "ディレクトリをチェンジします。対象ファイル一覧を表示します。"
        /// <summary> 
        /// カレントディレクトリを変更する 
        /// </summary> 
        /// <param name="drawer"></param> 
        /// <param name="containerName"></param> 
        /// <param name="path"></param> 
        /// <param name="containerPath"></param> 
        private void ChangeCurrentDir(CloudFileServer.Data.DrawerData drawer,
            string containerName, string path, string containerPath)
        {
            string dirName = null;
            // Null and empty both mean the root of the drawer's container; the path display then
            // shows "/" while CurrentDir stays empty.
            if (string.IsNullOrEmpty(path))
            {
                this.textBlockCurrentDir.Text = "/";
                CurrentDir = string.Empty;
                CurrentContainerPath = "/";
                if (drawer != null)
                {
                    dirName = drawer.Name;
                }
                else
                {
                    dirName = string.Empty;
                }
            }
            else
            {
                this.textBlockCurrentDir.Text = path;
                CurrentDir = path;
                CurrentContainerPath = containerPath;
                // For a nested path the last segment becomes dirName: "/docs/old" gives
                // LastIndexOf 5, Substring(5, 4) is "/old", and TrimStart leaves "old".
                int last = path.LastIndexOf("/");
                dirName = path.Substring(last, path.Length - last).TrimStart(new char[] { '/' });
            }
            // containerが取れない場合はNULL
            CurrentContainerName = containerName;

            // 変更した際はソートを解除する 
            if (this.sortedDataGridColumns != null)
            {
                // Only the header arrows are cleared; the dictionary keeps its columns.
                foreach (DataGridColumn dgc in this.sortedDataGridColumns.Values)
                {
                    dgc.SortDirection = null;
                }
            }
        }

        /// <summary> 
        /// カレントディレクトリをクリアする 
        /// </summary> 
        private void ClearCurrentDir()
        {
            // Unlike the root case in ChangeCurrentDir, the path display is emptied rather than
            // set to "/", and the container name comes from the selected drawer, or null when none
            // is selected.
            this.textBlockCurrentDir.Text = null;
            CurrentDir = string.Empty;
            CurrentContainerPath = "/";
            CloudFileServer.Data.DrawerData drawer = GetSelectedDrawer();
            CurrentContainerName = (drawer != null ? drawer.ContainerName : null);
        }

        #endregion

        #region "画面操作制御"

        /// <summary>
        /// 処理中に画面操作を制限する
        /// </summary>
        /// <param name="isProcessing">Processingを使用する場合はTrue</param>
        private void LimitOperationScreen(bool isProcessing = true)
        {
            // Controls are disabled only when the application setting asks for it, but
            // Global.IsProcessing is set in every case.
            if (CloudFileServer.Properties.Settings.Default.IsLimitationOperationWhileThreadProcessing)
            {
                // 操作を制限する
                this.menuMain2.IsEnabled = false;
                this.comboCabinets.IsEnabled = false;
                this.treeDrawers.IsEnabled = false;
                this.tabControlTrees.IsEnabled = false;
                this.splitHorizon.IsEnabled = false;
                this.gridFiles.IsEnabled = false;
                ((CommonView)this.DataContext).IsEnableLogout = false;
            }

            Global.IsProcessing = isProcessing;
        }

        /// <summary>
        /// 処理中に画面操作を解除する
        /// </summary>
        private void UnlimitOperationScreen()
        {
            // Mirror of LimitOperationScreen: it re-enables the same controls and always clears
            // Global.IsProcessing, so the two are meant to be called as a pair.
            if (CloudFileServer.Properties.Settings.Default.IsLimitationOperationWhileThreadProcessing)
            {
                // 操作を制限を解除する
                this.menuMain2.IsEnabled = true;
                this.comboCabinets.IsEnabled = true;
                this.tabControlTrees.IsEnabled = true;
                this.treeDrawers.IsEnabled = true;
                this.splitHorizon.IsEnabled = true;
                this.gridFiles.IsEnabled = true;
                ((CommonView)this.DataContext).IsEnableLogout = true;
            }
            Global.IsProcessing = false;
        }

        /// <summary>
        /// WaitCursor表示時、読み込み完了まで、マウス移動時のCOMExceptionが
        /// たまにスローされるのを回避するため、読み込み完了までイベントを先送りする
        /// (イベントキューをクリーンな状態にするという手法)
        /// </summary>
        private void DoEvents()
        {
            // Queues a Background-priority callback that ends the frame, then runs a nested
            // message loop. PushFrame returns only after work queued at higher priority, such as
            // input and rendering, has run, so event handlers can run re-entrantly during this
            // call.
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(
                DispatcherPriority.Background,
                new DispatcherOperationCallback(ExitFrames), frame);
            Dispatcher.PushFrame(frame);
        }
        private object ExitFrames(object f)
        {
            ((DispatcherFrame)f).Continue = false;
            return null;
        }
        #endregion

    }
}   
