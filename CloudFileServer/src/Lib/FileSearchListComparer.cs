/*
 * Orders file search results in two ways. Compare serves column sorting: the display index picks
 * the field, and descending order negates the result. CompareForDeletePriority ignores both
 * settings. It puts files first, then folders, each group deepest location first and by name
 * within one depth.
 */
using System;
using CloudFileServer.Data;
using System.Windows.Controls;
using System.Collections;
using System.ComponentModel;

namespace CloudFileServer.Lib
{
    class FileSearchListComparer : IComparer
    {
        private ListSortDirection sortDirection;
        /// <summary>
        /// 1 is name, 2 drawer name, 3 updater, 4 update date, 5 size; anything else sorts by name.
        /// </summary>
        private int displayIndex;

        public FileSearchListComparer(ListSortDirection sortDirection, int displayIndex)
        {
            this.sortDirection = sortDirection;
            this.displayIndex = displayIndex;
        }

        public int Compare(object x, object y)
        {
            FileSearchResult fileDataX = x as FileSearchResult;
            FileSearchResult fileDataY = y as FileSearchResult;

            int result;
            switch (this.displayIndex)
            {
                case 1: // Nameで指定された時
                    // Folders come ahead of files, then names decide; descending order puts files
                    // first.
                    if (!fileDataX.IsFile && fileDataY.IsFile)
                    {
                        result = -1;
                    }
                    else if (fileDataX.IsFile && !fileDataY.IsFile)
                    {
                        result = 1;
                    }
                    else 
                        result = fileDataX.Name.CompareTo(fileDataY.Name);
                    break;
                case 2: // DrawerNameで指定された時
                    result = fileDataX.DrawerName.CompareTo(fileDataY.DrawerName);
                    break;
                case 3: // Updaterで指定された時
                    string X = fileDataX.Updater;
                    string Y = fileDataY.Updater;
                    // Null updaters compare as empty strings and so sort first when ascending.
                    if (X == null)
                        X = "";
                    if (Y == null)
                        Y = "";
                    result = X.CompareTo(Y);
                    break;
                case 4: // UpdateDateで指定された時
                    result = fileDataX.UpdateDate.CompareTo(fileDataY.UpdateDate);
                    break;
                case 5:
                    result = fileDataX.Size.CompareTo(fileDataY.Size);
                    break;
                default: // それ以外の場合
                    result = fileDataX.Name.CompareTo(fileDataY.Name);
                    break;
            }

            if (this.sortDirection == ListSortDirection.Ascending)
            {
                return result;
            }
            else
            {
                return -result;
            }
        }


        /// <summary>
        /// 削除優先度でソートを行います。
        /// </summary>
        /// <param name="x">自分自身</param>
        /// <param name="y">比較元</param>
        public int CompareForDeletePriority(object x, object y)
        {
            FileSearchResult fileDataX = x as FileSearchResult;
            FileSearchResult fileDataY = y as FileSearchResult;

            int result;
            // A positive result puts x later, so any folder lands after any file.
            if (!fileDataX.IsFile && fileDataY.IsFile)
            {
                // 自分自身がフォルダで比較元がファイルの時
                result = 1;
            }
            else if (fileDataX.IsFile && !fileDataY.IsFile)
            {
                // 自身がファイルで比較元がフォルダの時
                result = -1;
            }
            else if (fileDataX.IsFile && fileDataY.IsFile)
            {
                // お互いがファイルの時

                // フォルダ数
                var count_x = this.CountCharInString(fileDataX.Location, '/');
                var count_y = this.CountCharInString(fileDataY.Location, '/');

                // Depth is the number of '/' in Location. Example: "a/b/c" has 2 and "a/b" has 1;
                // 2.CompareTo(1) is 1, negated to -1, so "a/b/c" comes earlier.
                result = -count_x.CompareTo(count_y); // 深いほうが優先のため逆順

                // 深さが同じなら名前順で
                if (result == 0)
                {
                    // Equal depth falls back to culture-aware name order.
                    result = fileDataX.Name.CompareTo(fileDataY.Name);
                }
            }
            else
            {
                // お互いがフォルダの時

                // フォルダ数
                var count_x = this.CountCharInString(fileDataX.Location, '/');
                var count_y = this.CountCharInString(fileDataY.Location, '/');

                // Folders use the same depth-then-name rule as files.
                result = -count_x.CompareTo(count_y); // 深いほうが優先のため逆順

                // 深さが同じなら名前順で
                if (result == 0)
                {
                    result = fileDataX.Name.CompareTo(fileDataY.Name);
                }
            }
            return result;
        }

        private int CountCharInString(string str, char c) 
        { 
            // Counts by removing every c and measuring how much shorter the string gets: "a/b/c"
            // is 5 long and "abc" is 3, giving 2.
            return str.Length - str.Replace(c.ToString(), "").Length; 
        } 
        
    }
}
