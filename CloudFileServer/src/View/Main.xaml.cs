/*
 * Code-behind for a page that browses cloud cabinets, drawers and files and lets the user queue
 * them as export targets, which are downloaded to a local folder and can later be checked.
 * Construction loads the cabinet list. Selecting a cabinet, a drawer or a folder row then walks
 * through RefreshDrawers, RefreshFiles and ChangeCurrentDir, which keep the location in the
 * CurrentDir, CurrentContainerName and CurrentContainerPath fields. Export targets live in
 * Global.ExportDataList and are shown in gridExports. Menu handlers only change an entry's
 * ExportStatus, and exportStatus_PropertyChanged turns that status into background download or
 * check tasks, or stops the entry's stopwatch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Data;
using CloudFileServer.Export;
using CloudFileServer.Lib;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Main.Service;
using CloudFileServer.Main.Service.Dto;
using NorvaBex.Lib.MessageBox;
using System.Windows.Data;

namespace CloudFileServer.View
{
    /// <summary> 
    /// Main.xaml の相互作用ロジック 
    /// </summary> 
    public partial class Main : Page
    {
        /// <summary>
        /// The page this one was opened from, set by the public constructor.
        /// </summary>
        private Page ParentPage
        {
            get;
            set;
        }

        // メインサービス
        private MainService svc;
        // カレントディレクトリ 
        private string CurrentDir;
        // カレントコンテナ名 
        private string CurrentContainerName;
        // カレントコンテナパス (restfile)
        private string CurrentContainerPath;
        /// <summary> 
        /// ソートされたグリッド列を保持するため 
        /// </summary> 
        private Dictionary<int, DataGridColumn> sortedDataGridColumns;

        /// <summary>
        /// ChangeCurrentDrawer()実施後はConnection.RefreshFiles()が
        /// ２回実施されてしまうため回避用
        /// </summary>
        private bool isChangeCurrentDrawerTrigger = false;

        /// <summary>
        /// Set by DataGridRow_PreviewMouseLeftButtonDown when the pressed row was already selected;
        /// the matching mouse-up reads it to decide whether the click should deselect or narrow the
        /// selection.
        /// </summary>
        private bool isSelectedDataGridRowMouseLeftButtonDown = false;

        /// <summary> 
        /// コンストラクタ 
        /// </summary> 
        private Main()
        {
            // The parameterless constructor only builds the page; it is private, so every instance
            // goes through Main(Page), which also loads the cabinets.
            this.Cursor = Cursors.Wait;
            try
            {
                InitializeComponent();

                this.DataContext = new CommonView();

                WindowTitle = Global.MakeWindowTitle(Properties.Resources.TitleExport);

                // The saved ExportPath setting is used when set, otherwise a default folder is
                // shown; this text is read later as the root for every export target.
                if (string.IsNullOrEmpty(CloudFileServer.Properties.Settings.Default.ExportPath))
                {
                    this.textBlockExportPath.Text = @"C:\FileExport";
                }
                else
                {
                    this.textBlockExportPath.Text = CloudFileServer.Properties.Settings.Default.ExportPath;
                }

                // Sorting is hooked here so that gridFiles_Sorting replaces the grid's built-in
                // sort.
                this.gridFiles.Sorting += this.gridFiles_Sorting;

                // サービスのインスタンスを取得する 
                this.svc = MainService.GetInstance();

                // If the resource is missing, the as cast leaves Style null, which gives the tab
                // its default style instead of throwing.
                this.tabItemDrawers.Style = Application.Current.Resources["DefaultTabItemStyle"] as Style;

                this.tabControlTrees.BorderThickness = new Thickness(1);
            }
            finally
            {
                this.Cursor = null;
            }
        }

        public Main(Page parentPage)
            : this()
        {
            // Refresh runs in the constructor, before Loaded, so the cabinet combo box is already
            // filled when the page first appears.
            this.ParentPage = parentPage;

            // クラウドストレージをツリーにセットする 
            Refresh();
        }

        #region Event

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Removes the most recent back-stack entry, so navigating back does not return to the
            // page that opened this one.
            NavigationService.RemoveBackEntry();
            if (Application.Current.MainWindow is BaseWindow)
            {
                Application.Current.MainWindow.Title = Global.MakeWindowTitle(Properties.Resources.TitleExport);
            }

            // Export targets are reloaded, and each gets the status handler before the list is
            // bound; without that subscription, status changes from the menus would start no work
            // for those entries.
            Global.LoadeExportData();
            if (Global.ExportDataList.Count >= 1)
            {
                foreach (var export in Global.ExportDataList)
                {
                    export.PropertyChanged += new PropertyChangedEventHandler(exportStatus_PropertyChanged);
                }
            }

            // Handlers below call gridExports.Items.Refresh after adding, removing or changing
            // entries so the grid redraws them.
            this.gridExports.ItemsSource = Global.ExportDataList;
        }

        /// <summary> 
        /// 保管棚が変更された時に呼ばれるイベント 
        /// </summary> 
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void comboCabinets_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Switching cabinet reloads the drawer tree; if no drawer ends up selected, the
            // drawers tab is brought to the front.
            this.Cursor = Cursors.Wait;
            try
            {
                // 引出一覧を再取得する 
                RefreshDrawers();
                if (GetSelectedDrawer() == null)
                {
                    this.tabItemDrawers.IsSelected = true;
                }
            }
            finally
            {
                this.Cursor = null;
            }
        }

        /// <summary> 
        /// ツリー表示が選択された時に呼ばれるイベント 
        /// </summary> 
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void treeDrawers_SelectedItemChanged(object sender,
            RoutedPropertyChangedEventArgs<object> e)
        {
            // Consumes the one-shot flag set by ChangeCurrentDrawer: the selection caused there is
            // ignored because that caller lists the files itself.
            if (this.isChangeCurrentDrawerTrigger)
            {
                this.isChangeCurrentDrawerTrigger = false;
                return;
            }

            // 現在のディレクトリを更新 
            if (CurrentDir == null || e == null || e.OldValue != null)
            {
                // The current folder is reset to the drawer root when the location was never set,
                // when code calls with null args, or when the selection moved from another drawer.
                // A first selection with OldValue null, as after the tree is rebuilt, keeps the
                // current folder.
                ClearCurrentDir();
                if (sender == null)
                {
                    // The null-sender call comes from the error paths in RefreshFiles; it reloads
                    // the drawer tree and does not list files again.
                    RefreshDrawers();
                    return;
                }
            }

            // ファイル一覧表示 
            RefreshFiles(CurrentDir, CurrentContainerName, CurrentContainerPath);
            // After listing the root, the container name is filled from the selected drawer so
            // later navigation and refreshes have one.
            if (CurrentContainerName == null && CurrentContainerPath == "/")
            {
                var drawer = GetSelectedDrawer();
                CurrentContainerName = drawer != null ? drawer.ContainerName : null;
            }
        }

        /// <summary>
        /// Callback called when Context-menu of drawer be displayed.
        /// </summary>
        /// <param name="sender">Event-originator</param>
        /// <param name="e">Event-argument</param>
        private void menuDrawer_Opened(object sender, RoutedEventArgs e)
        {
            CloudFileServer.Data.DrawerData selectedDrawerMenu = GetSelectedDrawer();
            bool enabledDrawerMenu = (selectedDrawerMenu != null) ? true : false;
            // Export from the drawer menu needs a selected drawer, because menuExport_Click reads
            // it.
            this.drawerMenuExport.IsEnabled = enabledDrawerMenu;
        }

        /// <summary> 
        /// ドロワーツリー内でマウス右が押された時に呼ばれるイベント
        /// </summary> 
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void treeDrawers_MouseRightButtonDown(object sender,
            MouseButtonEventArgs e)
        {
            // Right-click selects the item under the mouse so the context menu acts on it; marking
            // the event handled stops it bubbling to enclosing TreeViewItems, which would
            // otherwise select the parent.
            if (sender is TreeViewItem)
            {
                TreeViewItem tvi = sender as TreeViewItem;
                tvi.IsSelected = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// ドロワーツリー上でのキー入力処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeDrawers_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F5 is ignored in backup mode; otherwise it runs the same refresh as the Edit menu
            // and is marked handled so the control does not also process the key.
            if (e.Key == Key.F5)
            {
                if (Global.IsBackupMode) return;

                menuEditRefresh_Click(sender, e);
                e.Handled = true;
            }
        }

        /// <summary> 
        /// ファイルのデータグリッドでダブルクリックされた時に呼ばれるイベント 
        /// マウスダブルクリックより先にセルが選択されるのを防ぐ(ダブルクリックでインデント表示されるの応急処置)
        /// </summary> 
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void gridFiles_PreviewMouseDoubleClick(object sender,
            MouseButtonEventArgs e)
        {
            // Climbs the visual tree from the clicked element to its DataGridCell; a double-click
            // outside any cell leaves the selection alone.
            DependencyObject dep = e.OriginalSource as DependencyObject;

            while ((dep != null) && !(dep is DataGridCell))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }
            if (dep is DataGridCell)
            {
                this.gridFiles.UnselectAllCells(); // ←セルのみ未選択する
            }
        }


        /// <summary> 
        /// ファイルのデータグリッドでダブルクリックされた時に呼ばれるイベント 
        /// </summary> 
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void gridFiles_MouseDoubleClick(object sender,
            MouseButtonEventArgs e)
        {
            DependencyObject dep = e.OriginalSource as DependencyObject;

            while ((dep != null) && !(dep is DataGridCell))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }
            // Double-clicks in the columns at display positions 5 and 6 are ignored; elsewhere a
            // folder row opens that folder and a file row does nothing.
            if (dep is DataGridCell && (dep as DataGridCell).Column.DisplayIndex != 5 &&
                                       (dep as DataGridCell).Column.DisplayIndex != 6)
            {
                CloudFileServer.Data.DrawerData drawer = GetSelectedDrawer();
                CloudFileServer.Data.FileData file = GetSelectedFile();

                if (file == null) return;
                if (file.IsFile)
                {
                    // ダブルクリックでのダウンロード処理廃止
                    return;
                }

                else
                {
                    // The parent entry moves up one level: both paths are cut back with
                    // PathUtil.GetDirectoryName, a trailing "/" is put back on the container path,
                    // and the row's ParentContainerName becomes current.
                    if (file.IsParentDirectory)
                    {
                        ChangeCurrentDir(
                            drawer,
                            file.ParentContainerName,
                            PathUtil.GetDirectoryName(this.CurrentDir),
                            PathUtil.GetDirectoryName(this.CurrentContainerPath) + "/");
                        // RefreshFiles() lists the parent and also reloads the folder list.
                        RefreshFiles();
                    }
                    else
                    {
                        // Opening a subfolder appends to both paths: from CurrentDir "" and
                        // container path "/", a row named "docs" with container "c1" gives "/docs"
                        // and "/c1/".
                        ChangeCurrentDir(
                            drawer,
                            file.ContainerName,
                            this.CurrentDir + "/" + file.Name,
                            this.CurrentContainerPath + file.ContainerName + "/");
                        // doneRefreshFolder is true here, so the folder list is not reloaded for a
                        // subfolder step.
                        RefreshFiles(this.CurrentDir, this.CurrentContainerName, this.CurrentContainerPath, null, true);
                    }
                }
            }
        }

        /// <summary>
        /// Callback called when Context-menu of file-list be displayed.
        /// </summary>
        /// <param name="sender">Event-originator</param>
        /// <param name="e">Event-argument</param>
        private void gridFiles_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            CloudFileServer.Data.DrawerData selectedDrawerMenu = GetSelectedDrawer();
            bool enabledDrawerMenu = (selectedDrawerMenu != null) ? true : false;

            CloudFileServer.Data.FileData selectedFileMenu = GetSelectedFile();
            // Export is enabled when a row is selected and it is not the parent-directory entry;
            // only SelectedItem, the first selected row, is checked.
            bool enabledFileMenu = ((selectedFileMenu != null) && !selectedFileMenu.IsParentDirectory) ? true : false;
            this.filesMenuExport.IsEnabled = enabledFileMenu;
        }

        /// <summary> 
        /// ファイルのデータグリッドでマウスの左クリックが上がった時に            
        /// 呼ばれるイベント 
        /// </summary> 
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void gridFiles_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DependencyObject dep = e.OriginalSource as DependencyObject;

            while ((dep != null) && !(dep is DataGridCell))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }
            // A release outside any cell, such as on empty grid space, clears the selection after
            // focus moves to the grid.
            if (dep is DataGridCell == false)
            {
                CloudFileServer.Data.DrawerData drawer = this.GetSelectedDrawer();
                if (drawer != null && this.gridFiles.SelectedItem != null)
                {
                    this.gridFiles.Focus();
                    this.gridFiles.UnselectAll();
                }
            }
        }

        private void gridFiles_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F5)
            {
                // Same F5 handling as the drawer tree.
                if (Global.IsBackupMode) return;

                menuEditRefresh_Click(sender, e);
                e.Handled = true;
            }
        }

        /// <summary> 
        /// ファイルのデータグリッドが列ヘッダのクリックによってソートされた時に 
        /// 呼ばれるイベント 
        /// </summary> 
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void gridFiles_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // 何も表示されていない時は並び替えを行なわない 
            if (this.gridFiles.ItemsSource == null)
            {
                // With no items there is no view to sort.
                return;
            }

            // 指定された列を取得する 
            DataGridColumn column = e.Column;

            // Columns are remembered by DisplayIndex, one per position, so ChangeCurrentDir can
            // clear their arrows when the folder changes.
            if (sortedDataGridColumns == null)
            {
                sortedDataGridColumns = new Dictionary<int, DataGridColumn>();
            }
            if (sortedDataGridColumns.ContainsKey(column.DisplayIndex))
            {
                sortedDataGridColumns[column.DisplayIndex] = column;
            }
            else
            {
                sortedDataGridColumns.Add(column.DisplayIndex, column);
            }

            // ソート用の比較クラス 
            IComparer sortClass = null;

            // ソート処理は自前で実施するので処理しない 
            e.Handled = true;

            // 列ヘッダがクリックされた時の表示方向と一覧表示部の列位置から適切な 
            // ソート用クラスのインスタンスを生成する 
            // Handledしないとここで、SortDirectionがDescendingからAscendingに
            // されてしまう
            ListSortDirection dir = (column.SortDirection == ListSortDirection.Ascending) ?
                ListSortDirection.Descending : ListSortDirection.Ascending;
            // The direction toggles: a column that is unsorted or Descending becomes Ascending,
            // and an Ascending one becomes Descending.
            column.SortDirection = dir;
            // For a List<T> source, the default view WPF creates is a ListCollectionView, so the
            // cast holds; setting CustomSort re-sorts the rows with FileListComparer, given the
            // column's display position.
            ListCollectionView collectionView =
                (ListCollectionView)CollectionViewSource
                .GetDefaultView(this.gridFiles.ItemsSource);

            sortClass = new FileListComparer(dir, column.DisplayIndex); // 当初はディレクトリからの並べ替えを行わない 
            collectionView.CustomSort = sortClass;
        }

        /// <summary>
        /// gridFilesの図形が押されたときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridRow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A press on a row that is already selected is swallowed so the DataGrid keeps its
            // selection, and the flag tells the mouse-up handler to act; a press on an unselected
            // row clears the flag and selects as usual.
            DataGridRow dgr = sender as DataGridRow;
            if (dgr.IsSelected)
            {
                dgr.IsSelected = true;
                // 保管棚/引出下のファイル一覧(選択状態)で
                // 行(セル)選択をクリックしただけで複数選択は解除できないので
                // 上記のうえで "isSelectedDataGridRowMouseLeftButtonDown = true;"
                // になったときにのみ解除するようにする
                this.isSelectedDataGridRowMouseLeftButtonDown = true;
                // 非表示で実施するためイベントを実施しない
                e.Handled = true;
            }
            else
            {
                this.isSelectedDataGridRowMouseLeftButtonDown = false;
            }
        }

        /// <summary>
        /// gridFilesの図形が押されたときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridRow_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DataGridRow dgr = sender as DataGridRow;
            // Acts only when the press began on this already-selected row: if it is the only
            // selection the click deselects it, and with several rows selected, e.g. three, the
            // click leaves just this row selected.
            if (dgr.IsSelected && this.isSelectedDataGridRowMouseLeftButtonDown)
            {
                // クリックした際に行(セル)選択されそのままマウスを離したときに
                // 複数選択をしても選択時点での行はisSelected="True"になっている
                // PreviewIsMouseDirectlyOver="True"を考慮して
                if (this.gridFiles.SelectedItems.Count == 1)
                {
                    dgr.IsSelected = false;
                    e.Handled = true;
                }
                else if (this.gridFiles.SelectedItems.Count > 1)
                {
                    this.gridFiles.UnselectAll();
                    dgr.IsSelected = true;
                    e.Handled = true;
                }
            }
        }

        #endregion

        /// <summary> 
        /// ヘルプバージョンメニューをクリックした時に呼ばれるイベント 
        /// </summary> 
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void menuHelpVersion_Click(object sender,
            RoutedEventArgs e)
        {
            // 画面を使用不可にする 
            this.IsEnabled = false;
            ((CommonView)this.DataContext).IsEnableLogout = false;

            // Logout is blocked along with the page while the modal dialog is open, and both are
            // enabled again after ShowDialog returns.
            var w = new Version();
            w.ShowDialog();

            // 画面を使用可能にする 
            this.IsEnabled = true;
            ((CommonView)this.DataContext).IsEnableLogout = true;
        }

        /// <summary> 
        /// 編集メニューの最新の情報に更新が選択された時に呼ばれるイベント 
        /// </summary> 
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void menuEditRefresh_Click(object sender, RoutedEventArgs e)
        {
            // On the drawers tab the whole cabinet list is reloaded and the previous folder
            // reopened; on any other tab only the folder list is reloaded.
            if (tabItemDrawers.IsSelected)
            {
                // 更新時は画面に表示されているディレクトリ位置を保持する 
                string dir = this.CurrentDir;
                string container = this.CurrentContainerName;
                string containerPath = this.CurrentContainerPath;

                // クラウドストレージを再読込して画面に表示する 
                Refresh();

                // ファイル表示位置を更新前の位置に戻す 
                ChangeCurrentDir(GetSelectedDrawer(), container, dir, containerPath);

                // RefreshFiles calls ChangeCurrentDir again with the same values and reloads the
                // folder list.
                RefreshFiles(dir, container, containerPath);
            }
            else
            {
                RefreshFolders();
            }
        }

        /// <summary>
        /// Prepares the selected export target and sets its status to Ruuning; the work itself is
        /// started by exportStatus_PropertyChanged when it sees that status. With no target
        /// selected nothing happens.
        /// </summary>
        private void StartExport(CloudFileServer.Export.ExportType exportType)
        {
            CloudFileServer.Export.ExportData export = GetSelectedExport();
            if (export != null)
            {
                export.ExportRootPath = this.textBlockExportPath.Text;
                // Paths are derived again from the current export root text on every start, so a
                // changed export folder applies to this run.
                export.ExportDirectoryPath = Path.Combine(this.textBlockExportPath.Text, export.Name);

                // Any status other than NotStart means earlier results exist, so the user must
                // confirm before the run goes on.
                if (export.ExportStatus != CloudFileServer.Export.ExportStatus.NotStart)
                {
                    StringBuilder msg = new StringBuilder();
                    msg.AppendLine("再度エクスポート処理を開始しますか？");
                    msg.AppendLine("開始した場合、エクスポート情報がクリアされ、\r\nエクスポート処理が終了するまでチェック結果は出力できません。");
                    MessageBoxResult qRes = CfsMessageBox.ShowQuestion(
                        Properties.Resources.MsgBoxCaption,
                        msg.ToString());
                    if (qRes != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }

                // A password zip needs a password from the ZipPassword dialog, with the page and
                // logout disabled while it is open; closing it without a true DialogResult cancels
                // the start.
                if (exportType == ExportType.ZipAndPassword)
                {
                    this.IsEnabled = false;
                    ((CommonView)this.DataContext).IsEnableLogout = false;

                    var f = new ZipPassword(export);
                    f.ShowDialog();

                    this.IsEnabled = true;
                    ((CommonView)this.DataContext).IsEnableLogout = true;

                    if (f.DialogResult != true)
                    {
                        return;
                    }

                    export.ZipPassword = f.passwordBoxNewPassword.Password;

                }
                else
                {
                    export.ZipPassword = string.Empty;
                }

                // The completed-container list is always renewed; a start from Pause keeps type,
                // start time, counters, completed files and elapsed time, while any other start
                // resets them.
                export.ExportCompelteContainerNameList = new ConcurrentBag<string>();
                if (export.ExportStatus != CloudFileServer.Export.ExportStatus.Pause)
                {
                    export.ExportType = exportType;
                    export.ExportStartDt = DateTime.Now;
                    export.ExportedCount = 0;
                    export.ExportedFileCount = 0;
                    export.ExportCompleteDataList = new ConcurrentBag<ExportFileData>();
                    export.Stopwatch.Reset();
                    export.ExportElapsedTimeTicks = 0;
                }
                export.ExportStatus = CloudFileServer.Export.ExportStatus.Ruuning;

                // Items.Refresh redraws the rows so the new status shows.
                this.gridExports.Items.Refresh();
            }
        }

        private void buttonExportPath_Click(object sender, RoutedEventArgs e)
        {

            // Uses the WinForms FolderBrowserDialog; only OK changes the path, and it is saved to
            // the settings that the constructor reads.
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            var result = dialog.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.textBlockExportPath.Text = dialog.SelectedPath;

                CloudFileServer.Properties.Settings.Default.ExportPath = this.textBlockExportPath.Text;
                CloudFileServer.Properties.Settings.Default.Save();
            }
        }

        private void exportStatus_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs on every PropertyChanged of an export target, whichever property changed,
            // logging the entry and acting on its current ExportStatus. Ruuning and Checking start
            // the stopwatch and hand the work to a thread-pool task, and the paused and finished
            // states stop it. Only exactly ExportData senders are handled.
            if (sender != null && sender.GetType() == typeof(CloudFileServer.Export.ExportData))
            {
                CloudFileServer.Export.ExportData export = sender as CloudFileServer.Export.ExportData;

                StringBuilder log = new StringBuilder();
                log.Append($"エクスポート処理：{ export.Name }, {export.StatusDisplayName}");
                Logger.LogToLocal(log.ToString());

                switch (export.ExportStatus)
                {
                    case ExportStatus.Ruuning:
                        export.Stopwatch.Start();
                        // The task is not awaited; the export runs in the background after this
                        // handler returns.
                        Task task0 = Task.Run(() =>
                        {
                            ExportFolderAsync(export);
                        });
                        break;
                    case ExportStatus.Checking:
                        export.Stopwatch.Start();
                        Task task1 = Task.Run(() =>
                        {
                            CheckFolderAsync(export);
                        });
                        break;
                    case ExportStatus.Pause:
                    case ExportStatus.Finished:
                    case ExportStatus.CheckPause:
                    case ExportStatus.Checked:
                        export.Stopwatch.Stop();
                        break;
                    case ExportStatus.NotStart:
                    default:
                        break;
                }
            }
        }

        private void exportMenu_Opened(object sender, RoutedEventArgs e)
        {
            // The progress label is cleared each time the menu opens, and with nothing selected
            // every export action is disabled.
            this.labelProgress.Content = string.Empty;

            CloudFileServer.Export.ExportData export = GetSelectedExport();
            if (export == null)
            {
                this.exportMenuStart.IsEnabled = false;
                this.exportMenuPause.IsEnabled = false;
                this.exportMenuResume.IsEnabled = false;
                this.exportMenuRemoveData.IsEnabled = false;
                this.exportMenuCheckDiff.IsEnabled = false;
                this.exportMenuCheckDiffPause.IsEnabled = false;
                this.exportMenuCheckDiffResume.IsEnabled = false;
                this.exportMenuDiffCheckOutput.IsEnabled = false;
                this.exportMenuUpdateCheckOutput.IsEnabled = false;
                this.exportMenuCheckClear.IsEnabled = false;
            }
            else
            {
                this.exportMenuDiffCheckOutput.IsEnabled = false;
                this.exportMenuUpdateCheckOutput.IsEnabled = false;
                this.exportMenuCheckClear.IsEnabled = false;
                // Items follow the status: for example, Finished enables Start, Remove and Check,
                // while Ruuning enables only Pause.
                switch (export.ExportStatus)
                {
                    case ExportStatus.NotStart:
                        this.exportMenuStart.IsEnabled = true;
                        this.exportMenuPause.IsEnabled = false;
                        this.exportMenuResume.IsEnabled = false;
                        this.exportMenuRemoveData.IsEnabled = true;
                        this.exportMenuCheckDiff.IsEnabled = false;
                        this.exportMenuCheckDiffPause.IsEnabled = false;
                        this.exportMenuCheckDiffResume.IsEnabled = false;
                        break;
                    case ExportStatus.Ruuning:
                        this.exportMenuStart.IsEnabled = false;
                        this.exportMenuPause.IsEnabled = true;
                        this.exportMenuResume.IsEnabled = false;
                        this.exportMenuRemoveData.IsEnabled = false;
                        this.exportMenuCheckDiff.IsEnabled = false;
                        this.exportMenuCheckDiffPause.IsEnabled = false;
                        this.exportMenuCheckDiffResume.IsEnabled = false;
                        break;
                    case ExportStatus.Pause:
                        this.exportMenuStart.IsEnabled = false;
                        this.exportMenuPause.IsEnabled = false;
                        this.exportMenuResume.IsEnabled = true;
                        this.exportMenuRemoveData.IsEnabled = true;
                        this.exportMenuCheckDiff.IsEnabled = false;
                        this.exportMenuCheckDiffPause.IsEnabled = false;
                        this.exportMenuCheckDiffResume.IsEnabled = false;
                        break;
                    case ExportStatus.Finished:
                        this.exportMenuStart.IsEnabled = true;
                        this.exportMenuPause.IsEnabled = false;
                        this.exportMenuResume.IsEnabled = false;
                        this.exportMenuRemoveData.IsEnabled = true;
                        this.exportMenuCheckDiff.IsEnabled = true;
                        this.exportMenuCheckDiffPause.IsEnabled = false;
                        this.exportMenuCheckDiffResume.IsEnabled = false;
                        break;
                    case ExportStatus.Checking:
                        this.exportMenuStart.IsEnabled = false;
                        this.exportMenuPause.IsEnabled = false;
                        this.exportMenuResume.IsEnabled = false;
                        this.exportMenuRemoveData.IsEnabled = false;
                        this.exportMenuCheckDiff.IsEnabled = false;
                        this.exportMenuCheckDiffPause.IsEnabled = true;
                        this.exportMenuCheckDiffResume.IsEnabled = false;
                        break;
                    case ExportStatus.CheckPause:
                        this.exportMenuStart.IsEnabled = false;
                        this.exportMenuPause.IsEnabled = false;
                        this.exportMenuResume.IsEnabled = false;
                        this.exportMenuRemoveData.IsEnabled = true;
                        this.exportMenuCheckDiff.IsEnabled = false;
                        this.exportMenuCheckDiffPause.IsEnabled = false;
                        this.exportMenuCheckDiffResume.IsEnabled = true;
                        break;
                    case ExportStatus.Checked:
                        this.exportMenuStart.IsEnabled = true;
                        this.exportMenuPause.IsEnabled = false;
                        this.exportMenuResume.IsEnabled = false;
                        this.exportMenuRemoveData.IsEnabled = true;
                        this.exportMenuCheckDiff.IsEnabled = false;
                        this.exportMenuCheckDiffPause.IsEnabled = false;
                        this.exportMenuCheckDiffResume.IsEnabled = false;
                        break;
                    default:
                        break;
                }

                // Output and clear-check items stay off unless IsCheckCompleted, which also turns
                // the three check items off.
                if (export.IsCheckCompleted)
                {
                    this.exportMenuCheckDiff.IsEnabled = false;
                    this.exportMenuCheckDiffPause.IsEnabled = false;
                    this.exportMenuCheckDiffResume.IsEnabled = false;
                    this.exportMenuDiffCheckOutput.IsEnabled = true;
                    this.exportMenuUpdateCheckOutput.IsEnabled = true;
                    this.exportMenuCheckClear.IsEnabled = true;
                }
            }

        }

        /// <summary>
        /// Builds a NotStart target for the selected cabinet with the current export root, so a
        /// cabinet must be selected; callers fill in drawer, container, name and directory.
        /// </summary>
        private CloudFileServer.Export.ExportData CreateExportData()
        {
            CloudFileServer.Export.ExportData export = null;
            CabinetData cabinet = this.GetSelectedCabinet();
            export = new CloudFileServer.Export.ExportData()
            {
                CabinetCode = cabinet.Code,
                CabinetName = cabinet.Name,
                Name = cabinet.Name,
                ExportStatus = CloudFileServer.Export.ExportStatus.NotStart,
                ExportRootPath = textBlockExportPath.Text
            };
            return export;
        }

        private void menuExport_Click(object sender, RoutedEventArgs e)
        {
            // Both context menus share this handler; the clicked MenuItem's Name chooses between
            // exporting the selected drawer and exporting each selected file row.
            if (e != null && e.Source != null && e.Source.GetType() == typeof(MenuItem))
            {
                string name = ((MenuItem)e.Source).Name;
                if (name.Equals("drawerMenuExport"))
                {
                    CloudFileServer.Export.ExportData export = CreateExportData();
                    CloudFileServer.Data.DrawerData drawer = GetSelectedDrawer();
                    DrawerDto dto = drawer.ToDto();
                    export.Drawer = dto;
                    export.DrawerCode = dto.DrawerCode;
                    export.DrawerName = dto.DrawerName;
                    export.SubDrawerCode = dto.SubDrawerCode;
                    export.SubDrawerName = dto.SubDrawerName;
                    export.ContainerName = dto.ContainerName;
                    // The target's name and folder come from the sub-drawer when it has a name,
                    // otherwise from the drawer; the folder is that name under the export root.
                    if (string.IsNullOrEmpty(dto.SubDrawerName))
                    {
                        export.Name = dto.DrawerName;
                        export.ExportDirectoryPath = Path.Combine(this.textBlockExportPath.Text, export.DrawerName);
                    }
                    else
                    {
                        export.Name = dto.SubDrawerName;
                        export.ExportDirectoryPath = Path.Combine(this.textBlockExportPath.Text, export.SubDrawerName);
                    }
                    if (export != null)
                    {
                        // Duplicates are found by container name, ignoring case under the current
                        // culture; a target whose container is already listed is refused with a
                        // warning.
                        bool exist = Global.ExportDataList.Exists(m =>
                            m.ContainerName.Equals(export.ContainerName, StringComparison.CurrentCultureIgnoreCase));
                        if (exist)
                        {
                            CfsMessageBox.ShowWarning(
                                Properties.Resources.MsgBoxCaption,
                                "既にエクスポート対象に追加されています。");
                            return;
                        }

                        // The status handler is attached before the target is added, so its later
                        // status changes start the work.
                        export.PropertyChanged += new PropertyChangedEventHandler(exportStatus_PropertyChanged);
                        Global.ExportDataList.Add(export);
                    }
                }
                else if (name.Equals("filesMenuExport"))
                {
                    CloudFileServer.Data.DrawerData drawer = GetSelectedDrawer();
                    IList files = GetSelectedFiles();
                    // One target per selected row, each with the row's container and name and its
                    // own folder under the export root.
                    foreach (CloudFileServer.Data.FileData file in files)
                    {
                        CloudFileServer.Export.ExportData export = CreateExportData();
                        DrawerDto dto = drawer.ToDto();
                        export.Drawer = dto;
                        export.DrawerCode = dto.DrawerCode;
                        export.DrawerName = dto.DrawerName;
                        export.SubDrawerCode = dto.SubDrawerCode;
                        export.SubDrawerName = dto.SubDrawerName;
                        export.ContainerName = file.ContainerName;
                        export.Name = file.Name;
                        export.ExportDirectoryPath = Path.Combine(this.textBlockExportPath.Text, export.Name);
                        if (export != null)
                        {
                            bool exist = Global.ExportDataList.Exists(m =>
                                m.ContainerName.Equals(export.ContainerName, StringComparison.CurrentCultureIgnoreCase));
                            // A duplicate ends the whole loop: rows before it stay added, and rows
                            // after it are not added.
                            if (exist)
                            {
                                CfsMessageBox.ShowWarning(
                                    Properties.Resources.MsgBoxCaption,
                                    "既にエクスポート対象に追加されています。");
                                this.gridExports.Items.Refresh();
                                return;
                            }
                            export.PropertyChanged += new PropertyChangedEventHandler(exportStatus_PropertyChanged);
                            Global.ExportDataList.Add(export);
                        }
                    }
                }

                // Redraws gridExports so that added targets appear.
                this.gridExports.Items.Refresh();
            }
        }

        private void exportMenuStart_Click(object sender, RoutedEventArgs e)
        {
            StartExport(ExportType.File);
        }

        private void exportMenuZipNotPasswordStart_Click(object sender, RoutedEventArgs e)
        {
            StartExport(ExportType.ZipNotPassword);
        }

        private void exportMenuZipAndPasswordStart_Click(object sender, RoutedEventArgs e)
        {
            StartExport(ExportType.ZipAndPassword);
        }

        private void exportMenuPause_Click(object sender, RoutedEventArgs e)
        {
            CloudFileServer.Export.ExportData export = GetSelectedExport();
            if (export != null)
            {
                // Only the status changes here; exportStatus_PropertyChanged then stops the
                // stopwatch.
                export.ExportStatus = CloudFileServer.Export.ExportStatus.Pause;
                this.gridExports.Items.Refresh();
            }
        }

        private void exportMenuResume_Click(object sender, RoutedEventArgs e)
        {
            CloudFileServer.Export.ExportData export = GetSelectedExport();
            if (export != null)
            {
                // Setting Ruuning again makes exportStatus_PropertyChanged start a new export
                // task.
                export.ExportStatus = CloudFileServer.Export.ExportStatus.Ruuning;
                this.gridExports.Items.Refresh();
            }
        }

        private void menuCheckDiff_Click(object sender, RoutedEventArgs e)
        {
            CloudFileServer.Export.ExportData export = GetSelectedExport();
            if (export != null)
            {
                // The stopwatch is reset before the status changes, so the check's elapsed time
                // starts from zero when the handler starts it.
                export.Stopwatch.Reset();
                export.ExportStatus = ExportStatus.Checking;
                export.CheckStartDt = DateTime.Now;
                this.gridExports.Items.Refresh();

            }
        }

        private void exportMenuCheckDiffPause_Click(object sender, RoutedEventArgs e)
        {
            CloudFileServer.Export.ExportData export = GetSelectedExport();
            if (export != null)
            {
                // CheckPause makes the status handler stop the stopwatch.
                export.ExportStatus = CloudFileServer.Export.ExportStatus.CheckPause;
                this.gridExports.Items.Refresh();
            }

        }

        private void exportMenuCheckDiffResume_Click(object sender, RoutedEventArgs e)
        {
            CloudFileServer.Export.ExportData export = GetSelectedExport();
            if (export != null)
            {
                // Setting Checking again makes the status handler start a new check task.
                export.ExportStatus = CloudFileServer.Export.ExportStatus.Checking;
                this.gridExports.Items.Refresh();
            }
        }

        private void menuDiffCheckOutput_Click(object sender, RoutedEventArgs e)
        {
            CloudFileServer.Export.ExportData export = GetSelectedExport();
            if (export != null)
            {
                ExportDiff diff = new ExportDiff(export);
                // The returned string is shown as the output location; null or empty means no
                // check results were available. The Update output differs only in the CheckMode
                // passed.
                string csv = diff.OutputCheckResult(CheckMode.Diff);
                if (string.IsNullOrEmpty(csv))
                {
                    this.labelProgress.Content = "チェック結果が存在しない為、出力できませんでした。";
                }
                else
                {
                    this.labelProgress.Content = $"出力が完了しました ({csv})";
                }
            }
        }

        private void menuUpdateCheckOutput_Click(object sender, RoutedEventArgs e)
        {
            CloudFileServer.Export.ExportData export = GetSelectedExport();
            if (export != null)
            {
                ExportDiff diff = new ExportDiff(export);
                string csv = diff.OutputCheckResult(CheckMode.Update);
                if (string.IsNullOrEmpty(csv))
                {
                    this.labelProgress.Content = "チェック結果が存在しない為、出力できませんでした。";
                }
                else
                {
                    this.labelProgress.Content = $"出力が完了しました ({csv})";
                }
            }
        }

        private void menuCheckClear_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = CfsMessageBox.ShowQuestion(
                Properties.Resources.MsgBoxCaption,
                "チェック結果をクリアしますか？");

            // Clearing returns the target to Finished, where a check can run again, and empties
            // all check results and check timing; export results stay.
            if (result == MessageBoxResult.Yes)
            {
                CloudFileServer.Export.ExportData export = GetSelectedExport();
                if (export != null)
                {
                    export.ExportStatus = CloudFileServer.Export.ExportStatus.Finished;
                    export.IsCheckCompleted = false;
                    export.ExportCheckedCount = 0;
                    export.CheckCompleteDataList = new ConcurrentBag<ExportFileData>();
                    export.CheckCompelteContainerNameList = new ConcurrentBag<string>();
                    export.SerializableCheckCompelteContainerNameList = new List<string>();
                    export.Stopwatch.Reset();
                    export.CheckElapsedTimeTicks = 0;
                    this.gridExports.Items.Refresh();
                }
            }
        }

        private void exportMenuRemoveData_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder msg = new StringBuilder();
            msg.AppendLine("エクスポート対象を削除しますか？");
            msg.AppendLine("削除した場合、チェック結果は出力できません。");
            msg.AppendLine("（エクスポートしたファイルは残ります）");
            MessageBoxResult result = CfsMessageBox.ShowQuestion(
                Properties.Resources.MsgBoxCaption,
                msg.ToString());

            if (result == MessageBoxResult.Yes)
            {
                CloudFileServer.Export.ExportData export = GetSelectedExport();
                if (export != null)
                {
                    // Only the target entry is dropped from the list; exported files on disk are
                    // kept. ItemsSource is set again to the same list and refreshed to redraw.
                    Global.ExportDataList.Remove(export);
                    this.gridExports.ItemsSource = Global.ExportDataList;
                    this.gridExports.Items.Refresh();
                }
            }
        }

        public void ExportInvokeRefresh()
        {
            // Dispatcher.Invoke runs the refresh synchronously on the UI thread, so this can be
            // called from background tasks such as ExportFolderAsync.
            this.Dispatcher.Invoke(() =>
            {
                this.gridExports.Items.Refresh();
            });

        }

        /// <summary>
        /// Runs on a thread-pool thread started by exportStatus_PropertyChanged. It looks up the
        /// target's directory records in the table of the selected backup generation; if any exist,
        /// one further task downloads the container's files into ExportDirectoryPath, otherwise the
        /// target goes back to NotStart after a warning.
        /// </summary>
        public void ExportFolderAsync(CloudFileServer.Export.ExportData export)
        {
            MDirectoryTable directoryTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
            var directories = directoryTable.Search(
                Properties.Settings.Default.CompanyCode,
                export.CabinetCode,
                export.DrawerCode,
                export.SubDrawerCode,
                export.ContainerName);

            // Ordered by FolderName using string.CompareTo, which compares under the current
            // culture.
            directories.Sort((e1, e2) =>
            {
                return e1.FolderName.CompareTo(e2.FolderName);
            });
            if (directories != null && directories.Count >= 1)
            {
                foreach (var mdir in directories)
                {
                    // マルチスレッドで処理を実行
                    Task task = Task.Run(() =>
                    {
                        var svc = MainService.GetInstance();
                        // The directory record itself is not used: the file list comes from the
                        // target's drawer and container.
                        List<FileDto> files = svc.GetFileList(Global.UserDto, export.Drawer, export.ContainerName, null);
                        svc.DownloadForExport(Global.UserDto, export.Drawer, files, null, export.ExportDirectoryPath, null, this, export);
                    });
                    // コンテナ全体を一度だけダウンロードする
                    break;
                }
            }
            else
            {
                CfsMessageBox.ShowWarning(
                    Properties.Resources.MsgBoxCaption,
                    "対象のディレクトリ情報が存在しません。\r\n削除されていないか確認してください。");
                // NotStart lets the user start the target again; the grid is refreshed through the
                // dispatcher because this code runs off the UI thread.
                export.ExportStatus = ExportStatus.NotStart;
                ExportInvokeRefresh();
            }
        }

        /// <summary>
        /// Same flow as ExportFolderAsync, but the file list goes to CheckForExport together with
        /// the export folder. With no directory records, the status falls back to Finished, the
        /// state a check is started from, rather than NotStart.
        /// </summary>
        public void CheckFolderAsync(CloudFileServer.Export.ExportData export)
        {
            MDirectoryTable directoryTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
            var directories = directoryTable.Search(
            Properties.Settings.Default.CompanyCode,
            export.CabinetCode,
            export.DrawerCode,
            export.SubDrawerCode,
            export.ContainerName);

            // フォルダ直下のファイルのみ存在しない場合もある
            // フォルダ直下のファイルを先頭で実施する
            directories.Sort((e1, e2) =>
            {
                return e1.FolderName.CompareTo(e2.FolderName);
            });

            if (directories != null && directories.Count >= 1)
            {
                foreach (var mdir in directories)
                {
                    // マルチスレッドで処理を実行
                    Task task = Task.Run(() =>
                    {
                        var svc = MainService.GetInstance();
                        // As in ExportFolderAsync, the file list comes from the target's drawer
                        // and container rather than the directory record.
                        List<FileDto> files = svc.GetFileList(Global.UserDto, export.Drawer, export.ContainerName,null);
                        svc.CheckForExport(Global.UserDto, export.Drawer, files, null, export.ExportDirectoryPath, null, this, export);
                    });
                    // コンテナ全体を一度だけチェックする
                    break;
                }
            }
            else
            {
                CfsMessageBox.ShowWarning(
                    Properties.Resources.MsgBoxCaption,
                    "対象のディレクトリ情報が存在しません。\r\n削除されていないか確認してください。");
                // The grid is refreshed through the dispatcher because this runs off the UI
                // thread.
                export.ExportStatus = ExportStatus.Finished;
                ExportInvokeRefresh();
            }
        }
    }

}
