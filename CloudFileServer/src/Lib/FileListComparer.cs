/*
 * Orders file-list rows for a sortable grid column. Compare keeps the parent-directory entry on
 * top, then picks the field from the column's display index, and finally flips the sign for
 * descending order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.ComponentModel;

using CloudFileServer.Data;

namespace CloudFileServer.Lib
{
    class FileListComparer : IComparer
    {
        private ListSortDirection sortDirection;
        /// <summary>
        /// 1 is name, 2 updater, 3 update date, 4 size; any other index sorts by name.
        /// </summary>
        private int displayIndex;

        public FileListComparer(ListSortDirection sortDirection, int displayIndex)
        {
            this.sortDirection = sortDirection;
            this.displayIndex = displayIndex;
        }

        public int Compare(object x, object y)
        {
            FileData fileDataX = x as FileData;
            FileData fileDataY = y as FileData;

            // These checks return before the direction flip, so the parent entry stays first in
            // both ascending and descending order.
            if (fileDataX.IsParentDirectory && fileDataY.IsParentDirectory)
            {
                return 0;
            }

            if (fileDataX.IsParentDirectory)
            {
                return -1;
            }

            if (fileDataY.IsParentDirectory)
            {
                return 1;
            }

            int result;
            switch (this.displayIndex)
            {
                case 1: // Nameで指定された時
                    // Folders (IsFile false) come before files, and names decide within each
                    // group; descending order reverses both, putting files first.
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
                case 2: // Updaterで指定された時
                    string X = fileDataX.Updater;
                    string Y = fileDataY.Updater;
                    // A missing updater counts as an empty string, so it sorts before any name in
                    // ascending order.
                    if (X == null)
                        X = "";
                    if (Y == null)
                        Y = "";
                    result = X.CompareTo(Y);
                    break;
                case 3: // UpdateDateで指定された時
                    result = fileDataX.UpdateDate.CompareTo(fileDataY.UpdateDate);
                    break;
                case 4: // Sizeで指定された時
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
                // Example: sizes 10 and 20 give -1, which is negated to 1, so the 20 row comes
                // first.
                return -result;
            }
        }
    }
}
