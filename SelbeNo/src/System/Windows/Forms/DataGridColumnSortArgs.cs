using System;

namespace System.Windows.Forms
{
    /// <summary>
    /// The column a grid was sorted on by a click on its header, and the direction.
    /// </summary>
    public class DataGridColumnSortArgs : EventArgs
    {
        public DataGridColumnSortArgs(string ColumnName, bool Ascending)
        {
            this.ColumnName = ColumnName;
            this.Ascending = Ascending;
        }

        public string ColumnName { get; }

        public bool Ascending { get; }
    }
}
