/*
 * Wraps Mono's SqliteCommandBuilder for code written against SqlCeCommandBuilder. Quoting and
 * separator settings, and the delete and update commands, come straight from the SQLite builder.
 * The insert command is built here instead: the adapter's select is run into a DataSet to read its
 * columns, and the table name is taken after FROM. Each column not marked AutoIncrement becomes a
 * bracketed column name with a positional parameter bound through SourceColumn. Commands come back
 * as SqlCeCommand wrappers whose Parameters property is null.
 */
using System;
using System.Linq;
using System.Data;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeCommandBuilder
    {
        private SqliteCommandBuilder ACommandBuilder;
        private SqliteCommand _insertCommand;

        public string CatalogSeparator
        {
            get { return ACommandBuilder.CatalogSeparator; } 
            set { ACommandBuilder.CatalogSeparator = value; }
        }
        /// <summary>
        /// Each get wraps the builder's adapter in a new SqlCeDataAdapter; the set passes the inner
        /// SqliteDataAdapter to the SQLite builder.
        /// </summary>
        public SqlCeDataAdapter DataAdapter
        {
            get { return new SqlCeDataAdapter(ACommandBuilder.DataAdapter); }
            set { ACommandBuilder.DataAdapter = value.ADataAdapter; }
        }
        public string QuotePrefix
        {
            get { return ACommandBuilder.QuotePrefix; }
            set { ACommandBuilder.QuotePrefix = value; } 
        }
        public string QuoteSuffix
        {
            get { return ACommandBuilder.QuoteSuffix; }
            set { ACommandBuilder.QuoteSuffix = value; }
        }
        public string SchemaSeparator
        {
            get { return ACommandBuilder.SchemaSeparator; }
            set { ACommandBuilder.SchemaSeparator = value; }
        }

        public SqlCeCommandBuilder()
        {
            ACommandBuilder = new SqliteCommandBuilder();
        }

        public SqlCeCommandBuilder(SqlCeDataAdapter adapter)
        {
            ACommandBuilder = new SqliteCommandBuilder(adapter.ADataAdapter);
        }

        public SqlCeCommand GetDeleteCommand()
        {
            return new SqlCeCommand(ACommandBuilder.GetDeleteCommand());
        }

        public SqlCeCommand GetInsertCommand()
        {
            return new SqlCeCommand(CreateInsertCommand());
        }

        private SqliteCommand CreateInsertCommand()
        {
            // Without an adapter this returns null, and GetInsertCommand then wraps a null SQLite
            // command.
            if (ACommandBuilder.DataAdapter == null) return null;

            DataSet schemaTable = new DataSet();
            // Fill runs the full select, but only the resulting columns are used; the rows are
            // not.
            ACommandBuilder.DataAdapter.Fill(schemaTable);
            string selectCmd = ACommandBuilder.DataAdapter.SelectCommand.CommandText.ToUpper();
            // The table name is cut from the upper-cased select text, so the INSERT names the
            // table in upper case. The name is taken as the first word after FROM.
            string tableName = selectCmd.Substring(selectCmd.IndexOf("FROM") + 4).Trim().Split(new[] { ' ', '\t', '\r', '\n', ';' }, StringSplitOptions.RemoveEmptyEntries)[0];
            string sColumns = string.Empty;
            string sValues = string.Empty;

            int nParam = 0;
            SqliteCommand command = new SqliteCommand();

            // For SELECT id, name, qty FROM items with id marked AutoIncrement, the loop yields
            // [name],[qty] and @p1,@p2, giving INSERT INTO ITEMS ([name],[qty]) VALUES (@p1,@p2).
            // Parameters are numbered only for the columns kept.
            foreach (System.Data.DataColumn dataColumn in schemaTable.Tables[0].Columns)
            {
                if (!dataColumn.AutoIncrement)
                {
                    nParam++;
                    sColumns = string.Concat(sColumns, "[", dataColumn.ColumnName, "],");
                    string paramName = "@p" + nParam.ToString();
                    sValues = sValues + paramName + ",";
                    SqliteParameter p = NewParam(paramName, dataColumn);
                    command.Parameters.Add(p);
                }
            }
            string sCommand = String.Format("INSERT INTO {0} ({1}) VALUES ({2})", tableName, sColumns.Trim(','), sValues.Trim(','));

            command.CommandText = sCommand;
            command.CommandType = System.Data.CommandType.Text;
            // The insert runs on the select command's connection.
            command.Connection = ACommandBuilder.DataAdapter.SelectCommand.Connection;

            return command;
        }
        private static SqliteParameter NewParam(string paramName, DataColumn dataCol)
        {
            Type netDataType = dataCol.DataType;
            // String columns get a typed parameter with no value. The adapter supplies each row's
            // value from SourceColumn when it runs the insert.
            if (netDataType == typeof(String))
            {
                var p = new SqliteParameter(paramName, DbType.String);
                p.Direction = ParameterDirection.Input;
                p.SourceColumn = dataCol.ColumnName;
                return p;
            }
            if ((netDataType.IsGenericType) && (netDataType.GetGenericTypeDefinition() == typeof(Nullable<>)))
            { // need to handle for nullable types 
                // Nullable columns are unwrapped so the seed below uses the underlying type;
                // Nullable<int> becomes int.
                netDataType = Nullable.GetUnderlyingType(netDataType);
            }
            // Non-string columns get a parameter seeded with the type's default value, such as 0
            // for an int. Reference types such as byte arrays are seeded with null.
            var param = new SqliteParameter(paramName, netDataType.IsValueType ? Activator.CreateInstance(netDataType) : null);

            param.Direction = ParameterDirection.Input;
            param.SourceColumn = dataCol.ColumnName;

            return param;
        }

        public SqlCeCommand GetUpdateCommand()
        {
            return new SqlCeCommand(ACommandBuilder.GetUpdateCommand());
        }

        public string QuoteIdentifier(string unquotedIdentifier)
        {
            return ACommandBuilder.QuoteIdentifier(unquotedIdentifier);
        }
        public string UnquoteIdentifier(string quotedIdentifier)
        {
            return ACommandBuilder.UnquoteIdentifier(quotedIdentifier);
        }

    }
}
