using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// The rows of a query, copied from the reader it is built from (the reader is closed straight
    /// after), with a cursor that can go back to the first row.
    /// </summary>
    public class SqlCeResultSet
    {
        private List<object[]> Rows = new List<object[]>();
        private int CurrentRowIndex = -1;

        public bool HasRows
        {
            get { return Rows.Count > 0; }
        }

        public object this[int index]
        {
            get { return Rows[CurrentRowIndex][index]; }
        }

        public bool IsDBNull(int ordinal)
        {
            return Rows[CurrentRowIndex][ordinal] == null || DBNull.Value.Equals(Rows[CurrentRowIndex][ordinal]);
        }

        public bool ReadFirst()
        {
            CurrentRowIndex = -1;
            return Read();
        }

        public bool Read()
        {
            CurrentRowIndex++;
            return CurrentRowIndex < Rows.Count;
        }

        public SqlCeResultSet(SqliteDataReader reader)
        {
            while (reader.Read())
            {
                object[] rowValues = new object[reader.FieldCount];
                reader.GetValues(rowValues);
                Rows.Add(rowValues);
            }
        }
    }

    /// <summary>
    /// How a result set may be moved through; the rows are always held in memory here.
    /// </summary>
    [Flags]
    public enum ResultSetOptions
    {
        None = 0,
        Scrollable = 2
    }
}
