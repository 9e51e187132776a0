using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace SelbeNo
{
    /// <summary>
    /// One local database file (SQLite, ".wms"): the Info, Log and program System databases in
    /// the data folder, the History database in the history folder. The Execute methods catch
    /// their own errors: Exception and ExceptionMessage tell the caller, who shows them with
    /// DisplayError.
    /// </summary>
    public class gclsDatabase
    {
        public enum eDatabases
        {
            eDBInfo,
            eDBSystem,
            eDBLog,
            eDBHistory
        }

        public const string InfoDbName = "Info";
        public const string LogDbName = "Log";
        public const string HistoryDbName = "History";
        private const string DB_EXT = ".wms";

        private eDatabases Database;
        private gclsInfo.eProgram Program;
        private string FileName;
        private string LastSQL = string.Empty;

        public string Name { get; private set; }
        public SqlCeConnection Connection { get; private set; }
        /// <summary>
        /// The command shared by every user of this database.
        /// </summary>
        public SqlCeCommand Command { get; private set; }
        /// <summary>
        /// Whether the last Execute call failed; each call resets it.
        /// </summary>
        public bool Exception { get; private set; }
        public string ExceptionMessage { get; private set; }

        /// <summary>
        /// The System database's name for a program, or "" for a program that keeps none.
        /// </summary>
        public static string SystemDbName(gclsInfo.eProgram Program)
        {
            switch (Program)
            {
                case gclsInfo.eProgram.eStagedBinTransfers:
                case gclsInfo.eProgram.eBulkJobIssues:
                case gclsInfo.eProgram.eReceiving:
                case gclsInfo.eProgram.eReplenishment:
                case gclsInfo.eProgram.eShipping:
                case gclsInfo.eProgram.eWavePicking:
                case gclsInfo.eProgram.eStockTake:
                case gclsInfo.eProgram.eCycleCounting:
                case gclsInfo.eProgram.eVMI:
                case gclsInfo.eProgram.eVerify:
                case gclsInfo.eProgram.eLCTVerification:
                case gclsInfo.eProgram.ePickToLP:
                    // eReceiving gives "Receiving".
                    return Program.ToString().Substring(1);
                default:
                    return string.Empty;
            }
        }

        #region Open and close
        public bool Open()
        {
            try
            {
                Connection = new SqlCeConnection("Data Source=" + FileName);
                Connection.Open();
                Command = Connection.CreateCommand();
            }
            catch (System.Exception ex)
            {
                ExceptionMessage = ex.Message;
                return false;
            }
            return true;
        }

        public void Close()
        {
            Connection.Close();
        }

        /// <summary>
        /// Checks that the file is one this version reads: a file of another kind or format opens,
        /// but its catalogue cannot be read. Tells the user when it fails.
        /// </summary>
        public bool CheckVersion()
        {
            try
            {
                Command.ExecuteScalar("SELECT COUNT(*) FROM sqlite_master");
            }
            catch (System.Exception ex)
            {
                ExceptionMessage = ex.Message;
                Window.mBoxError("The " + Name + " database can not be read by this version" + Environment.NewLine + ex.Message, GlobalInfo.gblSystemName);
                return false;
            }
            return true;
        }
        #endregion

        #region Execute
        private void ClearException(string SQL)
        {
            LastSQL = SQL;
            Exception = false;
            ExceptionMessage = string.Empty;
        }

        private void SetException(System.Exception ex)
        {
            Exception = true;
            ExceptionMessage = ex.Message;
        }

        public int ExecuteNonQuery(string SQL)
        {
            ClearException(SQL);
            try
            {
                return Command.ExecuteNonQuery(SQL);
            }
            catch (System.Exception ex)
            {
                SetException(ex);
                return 0;
            }
        }

        public SqlCeDataReader ExecuteReader(string SQL)
        {
            ClearException(SQL);
            try
            {
                return Command.ExecuteReader(SQL);
            }
            catch (System.Exception ex)
            {
                SetException(ex);
                return null;
            }
        }

        /// <summary>
        /// The rows are held in memory, so the set can go back to its first row.
        /// </summary>
        public SqlCeResultSet ExecuteResultSet(string SQL)
        {
            ClearException(SQL);
            try
            {
                return Command.ExecuteResultSet(SQL, ResultSetOptions.Scrollable);
            }
            catch (System.Exception ex)
            {
                SetException(ex);
                return null;
            }
        }

        private object ExecuteScalar(string SQL)
        {
            ClearException(SQL);
            try
            {
                return Command.ExecuteScalar(SQL);
            }
            catch (System.Exception ex)
            {
                SetException(ex);
                return null;
            }
        }

        /// <summary>
        /// No row or a NULL value (MAX over an empty table) gives 0.
        /// </summary>
        public int ExecuteScalerInteger(string SQL)
        {
            object Value = ExecuteScalar(SQL);
            if (Value == null || Value is DBNull) return 0;
            return Convert.ToInt32(Value);
        }

        public decimal ExecuteScalerDecimal(string SQL)
        {
            object Value = ExecuteScalar(SQL);
            if (Value == null || Value is DBNull) return 0;
            return Convert.ToDecimal(Value);
        }

        /// <summary>
        /// Null when there is no row; a NULL value gives "".
        /// </summary>
        public string ExecuteScalerString(string SQL)
        {
            object Value = ExecuteScalar(SQL);
            if (Value == null) return null;
            return Value.ToString();
        }

        public void DisplayError(string Context)
        {
            DisplayError(Context, LastSQL, ExceptionMessage);
        }

        /// <summary>
        /// Logs the statement and shows the message, titled with the context.
        /// </summary>
        public void DisplayError(string Context, string SQL, string Message)
        {
            gmdlUtility.WriteLog("SQL: " + SQL);
            gmdlUtility.WriteLog(Context + ": " + Message);
            Window.mBoxError(Message, Context + " Database Error");
        }
        #endregion

        #region Text
        /// <summary>
        /// Doubles single quotes, so "O'Neil" goes into a literal as "O''Neil"; null gives "".
        /// </summary>
        public string Fix(string Text)
        {
            return (Text ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// The text as a quoted literal; with AddComma a ", " follows, ready for the next value.
        /// </summary>
        public string Quote(string Text, bool AddComma = false)
        {
            return "'" + Fix(Text) + "'" + (AddComma ? ", " : string.Empty);
        }
        #endregion

        #region Schema
        public bool TableExists(string TableName)
        {
            SqlCeCommand cmd = Connection.CreateCommand();
            cmd.CommandText = "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @TableName";
            cmd.Parameters.AddWithValue("@TableName", TableName);
            return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
        }

        public bool ColumnExists(string TableName, string ColumnName)
        {
            return Command.ColumnExists(TableName, ColumnName);
        }

        /// <summary>
        /// True when the column's declared type contains DataType, e.g. "nvarchar" for
        /// "nvarchar(36)".
        /// </summary>
        public bool ColumnExists(string TableName, string ColumnName, string DataType)
        {
            return Command.ColumnExists(TableName, ColumnName, DataType);
        }

        /// <summary>
        /// True when the column is declared with this size, e.g. 20 for "nvarchar(20)".
        /// </summary>
        public bool ColumnExists(string TableName, string ColumnName, int Length)
        {
            return Command.ColumnExists(TableName, ColumnName, Length);
        }

        /// <summary>
        /// Size above 0 adds an nvarchar of that length, -1 a bit and -2 a smallint column.
        /// </summary>
        public void Add(string TableName, string ColumnName, int Size)
        {
            string DataType;
            switch (Size)
            {
                case -1:
                    DataType = "bit";
                    break;
                case -2:
                    DataType = "smallint";
                    break;
                default:
                    DataType = "nvarchar(" + Size.ToString() + ")";
                    break;
            }
            ExecuteNonQuery("ALTER TABLE " + TableName + " ADD " + ColumnName + " " + DataType);
        }

        public void Add(string TableName, string ColumnName, int Precision, int Scale)
        {
            ExecuteNonQuery("ALTER TABLE " + TableName + " ADD " + ColumnName + " numeric(" + Precision.ToString() + "," + Scale.ToString() + ")");
        }

        /// <summary>
        /// The command layer does not run ALTER COLUMN (SQLite has none, and does not hold a
        /// column to its declared size), so this changes nothing in the file.
        /// </summary>
        public void Alter(string TableName, string ColumnName, int Length)
        {
            ExecuteNonQuery("ALTER TABLE " + TableName + " ALTER COLUMN " + ColumnName + " nvarchar(" + Length.ToString() + ")");
        }

        public void Alter(string TableName, string ColumnName, int Precision, int Scale)
        {
            ExecuteNonQuery("ALTER TABLE " + TableName + " ALTER COLUMN " + ColumnName + " numeric(" + Precision.ToString() + "," + Scale.ToString() + ")");
        }

        /// <summary>
        /// Widens the column from OldLength to NewLength when it still has the old length.
        /// </summary>
        public void CheckColumn(string TableName, string ColumnName, int OldLength, int NewLength)
        {
            if (ColumnExists(TableName, ColumnName, OldLength))
            {
                Alter(TableName, ColumnName, NewLength);
            }
        }

        /// <summary>
        /// Sets the column to one value in every row.
        /// </summary>
        public void Update(string TableName, string ColumnName, object Value)
        {
            ClearException("UPDATE " + TableName + " SET " + ColumnName + "=@Value");
            try
            {
                SqlCeCommand cmd = Connection.CreateCommand();
                cmd.CommandText = LastSQL;
                cmd.Parameters.AddWithValue("@Value", Value);
                cmd.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
                SetException(ex);
            }
        }

        public bool DropTable(string TableName)
        {
            ExecuteNonQuery("DROP TABLE " + TableName);
            return !Exception;
        }

        public void ClearTable(string TableName)
        {
            ExecuteNonQuery("DELETE FROM " + TableName);
        }

        public void DropIndex(string TableName, string IndexName)
        {
            ExecuteNonQuery("DROP INDEX " + IndexName);
        }

        public void AddIndex(string TableName, string IndexName, string Columns)
        {
            ExecuteNonQuery("CREATE INDEX " + IndexName + " ON " + TableName + " (" + Columns + ")");
        }

        /// <summary>
        /// Gives the space of deleted rows back to the file system.
        /// </summary>
        public void Shrink()
        {
            ExecuteNonQuery("VACUUM");
        }
        #endregion

        #region XML
        /// <summary>
        /// Writes one &lt;Tag Column="value" .../&gt; per row of the query, leaving out NULL columns;
        /// values are written as Convert.ToString gives them, so the FromXML readers take them back
        /// with Convert (bits as True/False).
        /// </summary>
        public void ToXML(gclsXML XML, string Tag, string SQL)
        {
            SqlCeDataReader dr = ExecuteReader(SQL);
            if (Exception)
            {
                DisplayError(Tag);
                return;
            }
            while (dr.Read())
            {
                XML.StartTag(Tag);
                for (int i = 0; i < dr.FieldCount; i++)
                {
                    if (!dr.IsDBNull(i))
                    {
                        XML.AddAttribute(dr.GetName(i), Convert.ToString(dr[i]));
                    }
                }
                XML.EndTag(true);
            }
            dr.Close();
        }

        /// <summary>
        /// Every table with its columns and rows, under a HandheldDatabase root whose id is the
        /// database's name and, for a System database, whose program is the program's eProgram
        /// name. A NULL value is left out of its row.
        /// </summary>
        public StringWriter Backup()
        {
            XElement Root = new XElement("HandheldDatabase", new XAttribute("id", Name));
            if (Database == eDatabases.eDBSystem)
            {
                Root.Add(new XAttribute("program", Program.ToString()));
            }

            SqlCeDataReader dr = Command.ExecuteReader("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES");
            while (dr.Read())
            {
                Root.Add(new XElement("Table", new XAttribute("Name", dr.GetString(0))));
            }
            dr.Close();

            foreach (XElement Table in Root.Elements("Table"))
            {
                SqlCeCommand cmd = Connection.CreateCommand();
                cmd.CommandText = "SELECT COLUMN_NAME, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, NUMERIC_SCALE FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @TableName";
                cmd.Parameters.AddWithValue("@TableName", Table.Attribute("Name").Value);
                dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    XElement Column = new XElement("Column", new XAttribute("Name", dr.GetString(0)), new XAttribute("Type", dr.GetString(1)));
                    if (!dr.IsDBNull(2)) Column.Add(new XAttribute("Length", dr[2]));
                    if (!dr.IsDBNull(3)) Column.Add(new XAttribute("Precision", dr[3]));
                    if (!dr.IsDBNull(4)) Column.Add(new XAttribute("Scale", dr[4]));
                    Table.Add(Column);
                }
                dr.Close();

                dr = Command.ExecuteReader("SELECT * FROM [" + Table.Attribute("Name").Value + "]");
                while (dr.Read())
                {
                    XElement Row = new XElement("Row");
                    for (int i = 0; i < dr.FieldCount; i++)
                    {
                        if (!dr.IsDBNull(i))
                        {
                            Row.Add(new XElement("Column", new XAttribute("Name", dr.GetName(i)), StoredText(dr[i])));
                        }
                    }
                    Table.Add(Row);
                }
                dr.Close();
            }

            StringWriter Writer = new StringWriter();
            Writer.Write(Root.ToString());
            return Writer;
        }

        /// <summary>
        /// A value as the database keeps it: dates as "2024-03-01 09:05:30.5", bits as 1 or 0,
        /// numbers with a point.
        /// </summary>
        private static string StoredText(object Value)
        {
            if (Value is DateTime) return ((DateTime)Value).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);
            if (Value is bool) return ((bool)Value) ? "1" : "0";
            return Convert.ToString(Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Replaces the rows of every table in the backup with the backup's rows, creating a table
        /// that is not there from the backup's columns. All or nothing: on failure ExceptionMessage
        /// says why and the database is left as it was.
        /// </summary>
        public bool Restore(XmlDocument Doc)
        {
            ExceptionMessage = string.Empty;
            if (!gmdlUtility.utilSetTransaction(Connection, true))
            {
                ExceptionMessage = "Unable to begin the restore";
                return false;
            }
            try
            {
                foreach (XmlElement Table in Doc.SelectNodes("/HandheldDatabase/Table"))
                {
                    string TableName = Table.GetAttribute("Name");
                    if (!TableExists(TableName))
                    {
                        string Columns = string.Empty;
                        foreach (XmlElement Column in Table.SelectNodes("Column"))
                        {
                            string DataType = Column.GetAttribute("Type");
                            if (Column.HasAttribute("Length"))
                                DataType += "(" + Column.GetAttribute("Length") + ")";
                            else if (Column.HasAttribute("Precision"))
                                DataType += "(" + Column.GetAttribute("Precision") + "," + Column.GetAttribute("Scale") + ")";
                            Columns += (Columns.Length > 0 ? ", " : string.Empty) + "[" + Column.GetAttribute("Name") + "] " + DataType;
                        }
                        Command.ExecuteNonQuery("CREATE TABLE [" + TableName + "] (" + Columns + ")");
                    }
                    Command.ExecuteNonQuery("DELETE FROM [" + TableName + "]");

                    foreach (XmlElement Row in Table.SelectNodes("Row"))
                    {
                        string Names = string.Empty;
                        string Values = string.Empty;
                        SqlCeCommand cmd = Connection.CreateCommand();
                        int Index = 0;
                        foreach (XmlElement Column in Row.SelectNodes("Column"))
                        {
                            Names += (Index > 0 ? ", " : string.Empty) + "[" + Column.GetAttribute("Name") + "]";
                            Values += (Index > 0 ? ", " : string.Empty) + "@p" + Index.ToString();
                            cmd.Parameters.AddWithValue("@p" + Index.ToString(), Column.InnerText);
                            Index++;
                        }
                        if (Index == 0) continue;
                        cmd.CommandText = "INSERT INTO [" + TableName + "] (" + Names + ") VALUES (" + Values + ")";
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExecuteNonQuery("ROLLBACK");
                ExceptionMessage = ex.Message;
                return false;
            }
            return gmdlUtility.utilSetTransaction(Connection, false);
        }
        #endregion

        public gclsDatabase(eDatabases Database) : this(Database, GlobalInfo.gblProgram)
        {
        }

        /// <summary>
        /// Program chooses the System database; the other databases are the same for every
        /// program.
        /// </summary>
        public gclsDatabase(eDatabases Database, gclsInfo.eProgram Program)
        {
            this.Database = Database;
            this.Program = Program;
            switch (Database)
            {
                case eDatabases.eDBInfo:
                    Name = InfoDbName;
                    break;
                case eDatabases.eDBLog:
                    Name = LogDbName;
                    break;
                case eDatabases.eDBHistory:
                    Name = HistoryDbName;
                    break;
                default:
                    Name = SystemDbName(Program);
                    break;
            }
            FileName = (Database == eDatabases.eDBHistory ? gmdlMain.HistoryDir : gmdlMain.DataDir) + Name + DB_EXT;
        }
    }
}
