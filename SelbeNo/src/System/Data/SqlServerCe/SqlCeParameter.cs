using System;
using System.Data;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A named parameter over a SqliteParameter. Adding it to a command's Parameters puts the
    /// SqliteParameter itself into that command, so one parameter added to several commands shares
    /// its value between them.
    /// </summary>
    public class SqlCeParameter
    {
        internal SqliteParameter AParameter;

        public object Value
        {
            get { return AParameter.Value; }
            set { AParameter.Value = value; }
        }

        /// <summary>
        /// The SQL Server type is mapped to the DbType that SqlClient gives it, e.g. NVarChar to
        /// String and Int to Int32.
        /// </summary>
        public SqlCeParameter(string parameterName, SqlDbType dbType)
        {
            AParameter = new SqliteParameter(parameterName, new System.Data.SqlClient.SqlParameter { SqlDbType = dbType }.DbType);
        }

        internal SqlCeParameter(SqliteParameter parameter)
        {
            AParameter = parameter;
        }
    }
}
