/*
 * Carries the expanded and selected state of a folder tree across a reload, at any depth. Save
 * keeps a reference to the current folder list. Load runs after a new list is bound. It copies
 * both flags from saved folders onto folders with the same container name, recursing through
 * subfolders, and then may expand the first top-level folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using CloudFileServer.Data;

namespace CloudFileServer.Lib
{
    class FoldersManager
    {
        TreeView treeFolders;
        private List<FolderData> SaveFolders { get; set; }

        public FoldersManager(TreeView treeFolders)
        {
            this.TreeFolders = treeFolders;
        }

        private TreeView TreeFolders
        {
            get
            {
                return treeFolders;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("TreeFolders");
                }
                treeFolders = value;
            }
        }


        public void Save()
        {
            SaveFolders = treeFolders.ItemsSource as List<FolderData>;
        }

        public void Load()
        {
            List<FolderData> now = TreeFolders.ItemsSource as List<FolderData>;
            // 現在のツリーがあって、保存されていた状態もあるなら
            if (SaveFolders != null && now != null)
            {
                // 保存されていた状態を分析
                foreach (FolderData saveFolder in SaveFolders)
                {
                    // 現在のツリーから一致するフォルダを検索（ダブりはないと仮定）
                    FolderData nowFolder = now.FirstOrDefault(f => f.ContainerName == saveFolder.ContainerName);
                    // あったら
                    if (nowFolder != null)
                    {
                        // 現在のツリーの開閉、選択状態を保存したときと同じに変更
                        nowFolder.IsExpanded = saveFolder.IsExpanded;
                        // Unmatched saved folders are skipped, and folders new to the list keep
                        // their own state.
                        nowFolder.IsSelected = saveFolder.IsSelected;

                        // 保存されていた状態をもとに、現在のツリーのサブフォルダを分析
                        this.LoadSubFolder(nowFolder, saveFolder);
                    }
                }
            }

            // 階層１の要素がある場合は、先頭のフォルダを初期表示で拡張表示する。
            if (now != null && now.Count() > 0)
            {
                // Expands the first folder when nothing was saved or when the first saved folder
                // differs from the current first one; an empty saved list matches neither case, so
                // nothing is expanded then.
                if ((SaveFolders != null && SaveFolders.Count() > 0 && SaveFolders[0].ContainerName != now[0].ContainerName) || SaveFolders == null)
                {
                    // すでにサブフォルダが取得済みの場合のみ拡張する
                    if (now[0].SubFolders != null && now[0].SubFolders.Count() > 0)
                    {
                        now[0].IsExpanded = true;
                    }
                }
            }
        }

        private void LoadSubFolder(FolderData folder, FolderData saveFolder)
        {
            // Either side lacking subfolders ends this branch, so depth is limited only by what
            // both trees have loaded.
            if (saveFolder.SubFolders == null || folder.SubFolders == null) return;

            foreach (FolderData saveSubFolder in saveFolder.SubFolders)
            {
                // 現在のサブフォルダ一覧から一致するサブフォルダを検索（ダブりはないと仮定）
                FolderData nowSubFolder = folder.SubFolders.FirstOrDefault(f => f.ContainerName == saveSubFolder.ContainerName);
                // あったら
                if (nowSubFolder != null)
                {
                    // 現在のツリーの開閉、選択状態を保存したときと同じに変更
                    nowSubFolder.IsExpanded = saveSubFolder.IsExpanded;
                    // The recursion walks the saved and current trees in step, one matched pair at
                    // a time.
                    nowSubFolder.IsSelected = saveSubFolder.IsSelected;

                    // 保存されていた状態をもとに、現在のツリーのサブフォルダを分析
                    this.LoadSubFolder(nowSubFolder, saveSubFolder);
                }
            }
        }
        
    }
}
