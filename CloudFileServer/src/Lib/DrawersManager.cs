/*
 * Carries the expanded and selected state of a drawer tree across a reload. Save keeps a reference
 * to the tree's current drawer list. Load is called after a new list has been bound; it copies
 * state from the kept list onto drawers with matching codes. Only two levels are handled: top
 * drawers get both flags, subdrawers only the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using CloudFileServer.Data;

namespace CloudFileServer.Lib
{
    class DrawersManager
    {
        TreeView treeDrawers;
        public DrawersManager(TreeView treeDrawers)
        {
            this.TreeDrawers = treeDrawers;
        }

        private TreeView TreeDrawers
        {
            get
            {
                return treeDrawers;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("TreeDrawers");
                }
                treeDrawers = value;
            }
        }

        private List<DrawerData> SaveDrawers { get; set; }

        public void Save()
        {
            // Stores the same list object, not a copy; if ItemsSource still holds that list at
            // Load time, each drawer's state is copied onto itself and nothing changes.
            SaveDrawers = treeDrawers.ItemsSource as List<DrawerData>;
        }

        public void Load()
        {
            List<DrawerData> now = TreeDrawers.ItemsSource as List<DrawerData>;
            // 現在のツリーがあって、保存されていた状態もあるなら
            if (SaveDrawers != null && now != null)
            {
                // 保存されていた状態を分析
                foreach (DrawerData saveDrawer in SaveDrawers)
                {
                    // 現在のツリーから一致するフォルダを検索（ダブりはないと仮定）
                    DrawerData nowDrawer = now.FirstOrDefault(d => d.Code == saveDrawer.Code);
                    // あったら
                    if (nowDrawer != null)
                    {
                        // 現在のツリーの開閉、選択状態を保存したときと同じに変更
                        nowDrawer.IsExpanded = saveDrawer.IsExpanded;
                        // Subdrawer expansion is not restored, and saved drawers with no match in
                        // the new list are simply skipped.
                        nowDrawer.IsSelected = saveDrawer.IsSelected;

                        // 保存されていた状態をもとに、現在のツリーのサブフォルダを分析
                        foreach (DrawerData saveSubDrawer in saveDrawer.SubDrawers)
                        {
                            // 現在のサブドロワーツリーから一致するサブドロワーを検索
                            DrawerData nowSubDrawer = nowDrawer.SubDrawers.FirstOrDefault(d => d.Code == saveSubDrawer.Code);
                            // あったら
                            if (nowSubDrawer != null)
                            {
                                // 現在のツリーの選択状態を保存したときと同じに変更
                                nowSubDrawer.IsSelected = saveSubDrawer.IsSelected;
                            }
                        }
                    }
                }
            }
        }
    }
}
