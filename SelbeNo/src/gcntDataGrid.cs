using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace SelbeNo
{
    /// <summary>
    /// The program's data grid, over a DataTable or DataView. It reports a sort made by a click on
    /// a column header, can sort and filter its rows in code, and can bring a row into view.
    /// </summary>
    public class gcntDataGrid : DataGrid
    {
        /// <summary>
        /// Raised after a click on a column header has sorted the grid.
        /// </summary>
        public event EventHandler<DataGridColumnSortArgs> ColumnSorted;

        /// <summary>
        /// The view the grid shows; null when the source is neither a DataTable nor a DataView.
        /// </summary>
        private DataView GridView
        {
            get
            {
                if (DataSource is DataView)
                    return (DataView)DataSource;
                if (DataSource is DataTable)
                    return ((DataTable)DataSource).DefaultView;
                return null;
            }
        }

        /// <summary>
        /// The column the rows are sorted on; empty when they are not sorted.
        /// </summary>
        public string SortedOnColumn
        {
            get
            {
                IBindingList List = GridView;
                if (List == null || !List.IsSorted || List.SortProperty == null)
                    return string.Empty;
                return List.SortProperty.Name;
            }
        }

        public bool SortedColumnAscending
        {
            get
            {
                IBindingList List = GridView;
                return List == null || !List.IsSorted || List.SortDirection == ListSortDirection.Ascending;
            }
        }

        /// <summary>
        /// Sorts the rows on the named column. A name that is not a column throws.
        /// </summary>
        public void SortColumn(string ColumnName, bool Ascending)
        {
            DataView View = GridView;
            if (View == null)
                return;
            View.Sort = "[" + ColumnName + "]" + (Ascending ? " ASC" : " DESC");
            Refresh();
        }

        /// <summary>
        /// Copies the rows that match the filter expression into a new table, in the order the
        /// grid shows them.
        /// </summary>
        public DataTable SelectRows(string Filter)
        {
            DataView View = GridView;
            return new DataView(View.Table, Filter, View.Sort, DataViewRowState.CurrentRows).ToTable();
        }

        /// <summary>
        /// Scrolls the row to the top of the grid unless it is already in view; -1 does nothing.
        /// </summary>
        public void Feature(int Row)
        {
            if (Row < 0)
                return;
            int First = VertScrollBar.Value;
            if (Row >= First && Row < First + VisibleRowCount)
                return;
            int Top = Math.Max(0, Math.Min(Row, VertScrollBar.Maximum - VertScrollBar.LargeChange + 1));
            GridVScrolled(VertScrollBar, new ScrollEventArgs(ScrollEventType.ThumbPosition, Top));
            VertScrollBar.Value = Top;
        }

        /// <summary>
        /// Mono's grid ends the edit of its list on leaving and throws while it has none (no data
        /// source yet), which leaves the control taking the focus unable to take it again.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            if (ListManager != null)
                base.OnLeave(e);
        }

        /// <summary>
        /// Mono's grid starts an edit of its current cell on entering and throws while its list has
        /// no rows (a new document's lines, bound by a load that comes while the screen shows).
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            if (ListManager == null || ListManager.Count > 0)
                base.OnEnter(e);
        }

        /// <summary>
        /// The grid sorts on a header click itself; the sort it made is then reported.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            HitTestInfo Hit = HitTest(e.X, e.Y);
            string Before = SortedOnColumn;
            bool WasAscending = SortedColumnAscending;
            base.OnMouseDown(e);
            if (Hit.Type != HitTestType.ColumnHeader || SortedOnColumn.Length == 0)
                return;
            // Mono's grid sorts ascending on every click; a second click on the same column turns
            // the order round, as on Windows.
            if (SortedOnColumn == Before && WasAscending && SortedColumnAscending)
                SortColumn(Before, false);
            if (ColumnSorted != null)
                ColumnSorted(this, new DataGridColumnSortArgs(SortedOnColumn, SortedColumnAscending));
        }
    }
}
