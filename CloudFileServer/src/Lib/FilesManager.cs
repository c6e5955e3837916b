/*
 * Keeps a file grid's selected rows and its sort column across a reload. Save copies the selected
 * items and records the first column that has a sort direction. Load runs after the items are
 * rebound. It marks that column sorted again and rebuilds the default view's sort from the
 * column's sort member path.
 */
using System;
using System.Collections;
using System.Windows.Controls;
using CloudFileServer.Data;
using System.Collections.Generic;
using System.Windows.Data;
using System.ComponentModel;

namespace CloudFileServer.Lib
{
    class FilesManager
    {
        DataGrid gridFiles;
        
        private IList SaveFiles { get; set; }
        private int? SortColumnIndex { get; set; }
        private ListSortDirection? SortDirection { get; set; }

        public FilesManager(DataGrid gridFiles)
        {
            this.GridFiles = gridFiles;
        }

        private DataGrid GridFiles
        {
            get
            {
                return gridFiles;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("DataGrid");
                }
                gridFiles = value;
            }
        }

        public void Save()
        {
            IList now = this.GridFiles.SelectedItems;
            if (now != null)
            {
                // A separate ArrayList, so later changes to the grid's selection do not alter the
                // snapshot.
                this.SaveFiles = new ArrayList(now);
            }

            foreach (DataGridColumn column in this.GridFiles.Columns)
            {
                if (column.SortDirection != null && column.SortDirection.HasValue)
                {
                    // A display index is stored, so reordering columns between Save and Load
                    // changes which column is restored; if no column is sorted now, the values
                    // from an earlier Save remain.
                    this.SortColumnIndex = column.DisplayIndex;
                    this.SortDirection = column.SortDirection;
                    break;
                }
            }
        }

        public void Load()
        {
            if (this.SortColumnIndex.HasValue)
            {
                DataGridColumn column = this.GridFiles.ColumnFromDisplayIndex(this.SortColumnIndex.Value);
                column.SortDirection = this.SortDirection;

                ICollectionView dataView = CollectionViewSource.GetDefaultView(this.GridFiles.ItemsSource);
                // Old sort descriptions are cleared so only the restored one applies.
                dataView.SortDescriptions.Clear();
                dataView.SortDescriptions.Add(new SortDescription(column.SortMemberPath, this.SortDirection.Value));
                dataView.Refresh();
            }
        }
    }
}
