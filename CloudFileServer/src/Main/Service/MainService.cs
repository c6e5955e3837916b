/*
 * Gives the main window one entry point for cabinet, drawer, file, folder, size, dust box,
 * snapshot, export and search operations. One shared instance, created when the type initializes,
 * owns one of each manager and a web service client. Each public method other than GetInstance
 * forwards its arguments to one of these or to a new worker object, adding only the fixed flags
 * noted at the calls. Export and search build a fresh Downloader or FileSearcher on every call, so
 * nothing carries over between calls.
 */
using System.Collections.Generic;
using System.Windows;
using CloudFileServer.AzureStorage.BlobStorage;
using CloudFileServer.CabinetOperationServiceWeb;
using CloudFileServer.Data;
using CloudFileServer.Lib;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Main.Service.Cabinet;
using CloudFileServer.Main.Service.Drawer;
using CloudFileServer.Main.Service.File;
using FileManager = CloudFileServer.Main.Service.File.FileManager;
using CloudFileServer.Main.Service.Size;
using CloudFileServer.Main.Service.DustBox;
using CloudFileServer.Main.Service.Dto;
using CloudFileServer.Main.Service.Download;
using CloudFileServer.Main.Service.Snapshot;
using CloudFileServer.Properties;
using CloudFileServer.View;
using CfsUserEntity;
using CloudFileServer.Export;

namespace CloudFileServer.Main.Service
{
    /// <summary>
    /// Main画面の処理を司るクラス
    /// </summary>
    class MainService
    {
        /// <summary>
        /// シングルトンパターン
        /// </summary>
        private static MainService Instance = new MainService();
        /// <summary>
        /// Always returns the instance built by the static initializer, so all callers share the
        /// same managers; the private constructor lets no other code create a second one.
        /// </summary>
        public static MainService GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// The managers are assigned only in the constructor and are never replaced, so their state
        /// lives as long as the shared instance.
        /// </summary>
        CabinetManager cabinetManager;
        DrawerManager drawerManager;
        FileManager fileManager;
        SizeManager sizeManager;
        DustBoxManager dustBoxManager;
        SnapshotManager snapshotManager;
        CabinetOperationServiceClient webClient;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private MainService()
        {
            this.cabinetManager = new CabinetManager();
            this.drawerManager = new DrawerManager();
            this.fileManager = new FileManager();
            this.sizeManager = new SizeManager();
            this.dustBoxManager = new DustBoxManager();
            this.snapshotManager = new SnapshotManager();
            // Because this runs inside the static initializer, an exception here surfaces as a
            // TypeInitializationException on the first use of MainService, and the type then stays
            // unusable.
            this.webClient = WcfServiceClientCreator.GetInstance().CreateCabinetOperationServiceClient();
        }

        public List<CabinetDto> GetCabinetList(UserDto user)
        {
            return cabinetManager.GetCabinetList(user);
        }

        public List<DrawerDto> GetDrawerList(UserDto user, CabinetDto cabinet)
        {
            return drawerManager.GetDrawerList(user, cabinet);
        }

        public int CountDrawerInCabinet(UserDto user, CabinetDto cabinet)
        {
            return drawerManager.CountDrawerInCabinet(user, cabinet);
        }

        public List<FileDto> GetFileList(UserDto user, DrawerDto drawer, string containerName, string containerPath)
        {
            // The trailing true is fixed, so callers of this wrapper cannot pick the other setting
            // of GetFileListWithPathCheck.
            return fileManager.GetFileListWithPathCheck(user, drawer, containerName, containerPath, true);
        }

        public List<FileDto> GetDirList(UserDto user, DrawerDto drawer, string containerName)
        {
            // As with the file list, the final true is hard-wired and cannot be changed through
            // this method.
            return fileManager.GetDirListAndSort(user, drawer, containerName, true);
        }

        public List<FolderDto> GetFolderList(UserDto user, DrawerDto drawer, string containerName)
        {
            // This overload takes a user and calls the sorting variant with a fixed true.
            return fileManager.GetFolderListAndSort(user, drawer, containerName, true);
        }

        public List<FolderDto> GetFolderList(DrawerDto drawer)
        {
            // This overload takes no user and calls the plain GetFolderList, which has no flag
            // argument.
            return fileManager.GetFolderList(drawer);
        }

        public FileDto GetFile(DrawerDto drawer, string containerName, string fileName)
        {
            return fileManager.GetFile(drawer, containerName, fileName);
        }

        public FileDto GetDir(string containerName, bool isIncludeDustBox = false)
        {
            // isIncludeDustBox defaults to false and is passed through unchanged.
            return fileManager.GetDir(containerName, isIncludeDustBox);
        }

        /// <summary>
        /// ファイル一括ダウンロード
        /// </summary>
        /// <param name="user">ユーザ情報</param>
        /// <param name="drawer">引き出し情報</param>
        /// <param name="sourceFiles">ダウンロード対象ファイルの一覧</param>
        /// <param name="sourceDirPath">ダウンロード対象ディレクトリパス</param>
        /// <param name="targetDirPath">ダウンロード先ディレクトリパス</param>
        /// <param name="progressDialogsOwner">進捗バーダイアログの親画面</param>
        /// <param name="mainWindow">メインウィンドウ</param>
        public void DownloadForExport(UserDto user, DrawerDto drawer, List<FileDto> sourceFiles, string sourceDirPath, string targetDirPath, Window progressDialogsOwner = null, View.Main mainWindow = null, ExportData export = null)
        {
            // A new Downloader is built per call from all eight arguments. The dialog owner, main
            // window and export data default to null and are handed on as given.
            Downloader downloader = new Downloader(user, drawer, sourceFiles, sourceDirPath, targetDirPath, progressDialogsOwner, mainWindow, export);

            downloader.DownloadForExport();
        }

        /// <summary>
        /// エクスポート前のファイルのチェック
        /// </summary>
        /// <param name="user">ユーザ情報</param>
        /// <param name="drawer">引き出し情報</param>
        /// <param name="sourceFiles">ダウンロード対象ファイルの一覧</param>
        /// <param name="sourceDirPath">ダウンロード対象ディレクトリパス</param>
        /// <param name="targetDirPath">ダウンロード先ディレクトリパス</param>
        /// <param name="progressDialogsOwner">進捗バーダイアログの親画面</param>
        /// <param name="mainWindow">メインウィンドウ</param>
        public void CheckForExport(UserDto user, DrawerDto drawer, List<FileDto> sourceFiles, string sourceDirPath, string targetDirPath, Window progressDialogsOwner = null, View.Main mainWindow = null, ExportData export = null)
        {
            // Uses the same construction as DownloadForExport but runs only the check. The check
            // and a later download use separate Downloader objects, so nothing from the check is
            // kept for the download.
            Downloader downloader = new Downloader(user, drawer, sourceFiles, sourceDirPath, targetDirPath, progressDialogsOwner, mainWindow, export);

            downloader.CheckForExport();
        }

        /// <summary>
        /// Cabinetが使用している容量を取得する
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="cabinetCode">Cabinetコード</param>
        /// <returns>使用量</returns>
        public long GetCabinetUsedSize(string companyCode, string cabinetCode)
        {
            // Both codes go straight to the size manager.
            return sizeManager.GetCabinetUsedSize(companyCode, cabinetCode);
        }

        /// <summary>
        /// 引き出し配下のゴミ箱ファイル一覧を取得する
        /// </summary>
        /// <param name="companyCode">会社コード</param>
        /// <param name="cabinetCode">Cabinetコード</param>
        /// <param name="drawerCode">引き出しコード</param>
        /// <param name="subDrawerCode">サブ引き出し</param>
        /// <returns></returns>
        public List<MDustBoxEntity> GetDustBoxFileList(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode)
        {
            // All four codes, including the sub-drawer code, go to the dust box manager unchanged.
            return dustBoxManager.GetFileList(companyCode, cabinetCode, drawerCode, subDrawerCode);
        }

        /// <summary>
        /// 指定ディレクトリが存在するかチェック
        /// </summary>
        /// <param name="drawer">引き出し情報</param>
        /// <param name="containerName">引き出しコード</param>
        /// <param name="containerPath">コンテナディレクトリ</param>
        public bool ExistsDirPath(DrawerDto drawer, string containerName, string containerPath)
        {
            return fileManager.ExistsDirPath(drawer, containerName, containerPath);
        }

        #region スナップショット リストアダウロー

        /// <summary>
        /// スナップショットの日時一覧
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public List<string> ListSnapshotTime(FileDto file)
        {
            // The snapshot times come back as strings, formatted by the snapshot manager.
            return snapshotManager.ListSnapshotTime(file);
        }

        /// <summary>
        /// コンテナのスナップショット一覧
        /// </summary>
        /// <returns>一覧</returns>
        public List<FileDto> ListSnapshot(UserDto user, DrawerDto drawer, FileDto file)
        {
            // Forwards to ListSnapshots, whose name differs from this one by the plural.
            return snapshotManager.ListSnapshots(user, drawer, file);
        }

        #endregion

        /// <summary>
        /// 引き出し配下にある全てのファイルからファイル名あるいは拡張子が一致するファイルを取得する
        /// </summary>
        /// <param name="drawer">引き出し情報</param>
        /// <param name="containerName">コンテナ名（引き出しコード）</param>
        /// <param name="searchDirPath">検索対象（Containerパス）Containerのルート場合はnull</param>
        /// <param name="searchContainerPath">検索文字列（Containerパス）</param>
        /// <param name="searchFileName">検索文字列（ファイル名）</param>
        /// <param name="isContainSubDrawer">サブ引き出しを含むかどうか</param>
        public List<FileSearchResult> SearchByFileName(DrawerDto drawer, string containerName, string searchDirPath, string searchContainerPath, string searchFileName, bool isContainSubDrawer)
        {
            // All six arguments are fixed in the constructor and SearchByFileName takes none, so
            // each search is configured entirely at construction.
            FileSearcher searcher = new FileSearcher(drawer, containerName, searchDirPath, searchContainerPath, searchFileName, isContainSubDrawer);
            return searcher.SearchByFileName();
        }
    }
}
