/*
 * Emulates the SQL Server Compact client classes on Mono's SQLite provider: each wrapper holds the
 * matching Sqlite object in a field and forwards to it, passing SQL text through
 * SqlCommonFunctions.FixCommand when it is set. SqlCeCommand lets several threads share one
 * SqliteCommand by keeping each thread's text in a dictionary keyed by managed thread id. The
 * ExecuteLocked flag, taken before and cleared after every execute, copies that thread's text onto
 * the shared command. Readers come back as SqlCeDataReader, which buffers every row in
 * DisconnectedDataReader and closes the SQLite reader, so the command is free again when execution
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using System.Data.Common;

using System.Threading;
using SelbeNo;
using Mono.Data.Sqlite;


namespace System.Data.SqlServerCe
{
    public class SqlCeCommand : IDisposable
    {
        /// <summary>
        /// Wait and retry interval in milliseconds. With MAX_SLEEP_LOOPS at 50, a thread waits at
        /// most about 10 seconds (50 × 200 ms) for ExecuteLocked to clear.
        /// </summary>
        private const int SLEEP_THREAD = 200;
        private const int MAX_SLEEP_LOOPS = 50;
        /// <summary>
        /// The shared SQLite command. Every execute path runs on it, and the data adapter and
        /// command builder wrappers read it directly.
        /// </summary>
        public SqliteCommand ACommand;
        /// <summary>
        /// Pending command text per managed thread id, stored after FixCommand. One thread can set
        /// its text while another executes without overwriting the statement that is running.
        /// </summary>
        Dictionary<int, string> commandStrings = new Dictionary<int, string>();
        Dictionary<int, SqlCeParameterCollection> parametersThreaded = new Dictionary<int,SqlCeParameterCollection>();
        /// <summary>
        /// Set while an execute runs on ACommand. It is volatile, so a waiting thread sees another
        /// thread clear it without that thread taking executeLockSync.
        /// </summary>
        volatile bool executeLocked=false;
        readonly object executeLockSync = new object();
        /// <summary>
        /// Setting true waits for the flag and then takes it; setting false just clears it. Only
        /// setting true takes executeLockSync, so a thread clearing the flag is never blocked by a
        /// thread that is waiting inside the lock.
        /// </summary>
        private bool ExecuteLocked
        {
            get { return executeLocked; }
            set
            {
                if (value)
                {
                    lock (executeLockSync)
                    {
                        int loops = 0;
                        // Polls every 200 ms while holding executeLockSync, so other threads
                        // setting true queue behind this one instead of all polling at once.
                        while (executeLocked && loops++ < MAX_SLEEP_LOOPS)
                        { // wait for the other thread to finish
                            Thread.Sleep(SLEEP_THREAD);
                        }
                        // After 50 polls the wait gives up: the log entry is written and the flag
                        // is taken anyway.
                        if (executeLocked)
                        {
                            gmdlUtility.WriteLog("Execute locked for too long. Ignoring lock.");
                        }
                        // make sure the command is right
                        lock (commandStrings)
                        {
                            // Loads this thread's pending text onto the shared command just before
                            // the flag is set. The execute that follows then runs the text this
                            // thread set, even if another thread stored its own text meanwhile. A
                            // thread that never set CommandText runs whatever ACommand already
                            // holds.
                            if (commandStrings.ContainsKey(Thread.CurrentThread.ManagedThreadId)) ACommand.CommandText = commandStrings[Thread.CurrentThread.ManagedThreadId];
                        }
                        executeLocked = true;
                    }
                }
                else executeLocked = value;
            }
        }
        /// <summary>
        /// Reads return this thread's pending text if it has set one, otherwise the shared
        /// command's text.
        /// </summary>
        public string CommandText
        {
            get 
            {
                try
                {
                    int threadId = Thread.CurrentThread.ManagedThreadId;
                    if (commandStrings.ContainsKey(threadId)) return commandStrings[threadId];
                    else return ACommand.CommandText;
                }
                catch (Exception ex)
                {
                    // Any failure in the lookup is logged and falls back to the shared command's
                    // text.
                    gmdlUtility.WriteLog("SQL_CommandText_Get Error: " + ex.Message);
                    return ACommand.CommandText;
                }
            }
            set 
            {
                try
                {
                    int threadId = Thread.CurrentThread.ManagedThreadId;
                    lock (commandStrings)
                    {
                        // The text is normalized with FixCommand before it is stored, so later
                        // reads of CommandText return the fixed text, not the caller's original.
                        if (commandStrings.ContainsKey(threadId)) commandStrings[threadId] = SqlCommonFunctions.FixCommand(value);
                        else commandStrings.Add(threadId, SqlCommonFunctions.FixCommand(value));
                        // While another execute holds the flag, the shared command is left alone.
                        // The stored text is copied in when this thread next sets ExecuteLocked to
                        // true.
                        if (!ExecuteLocked) ACommand.CommandText = commandStrings[threadId];
                    }
                }
                catch (Exception ex)
                {
                    gmdlUtility.WriteLog("SQL_CommandText_Set Error: " + ex.Message);
                    // Fallback when the dictionary update fails: the text is written straight to
                    // the shared command if it is free; otherwise it is logged and not stored.
                    if (!ExecuteLocked) ACommand.CommandText = SqlCommonFunctions.FixCommand(value);
                    else gmdlUtility.WriteLog("SQL_CommandText ExecuteLocked: " + value);
                }
            }
        }
        public int CommandTimeout
        {
            get { return ACommand.CommandTimeout; }
            set { ACommand.CommandTimeout = value; }
        }
        /// <summary>
        /// Maps between System.Data.CommandType on the SQLite command and this namespace's own
        /// CommandType, using the two helpers at the end of the class.
        /// </summary>
        public CommandType CommandType
        {
            get { return GetCeCommandType(ACommand.CommandType); }
            set { ACommand.CommandType = GetCommandType(value); }
        }
        /// <summary>
        /// Only the string constructors create this collection. Commands built with no arguments,
        /// or around an existing SqliteCommand, return null here.
        /// </summary>
        public SqlCeParameterCollection Parameters
        {
            get 
            {
                return parameters; 
            }
        }
        SqlCeParameterCollection parameters;

        /// <summary>
        /// Probes a column by selecting it with LIMIT 1 and reading the declared type of result
        /// column 0. Any failure, such as a missing table or column or an unparsable size, returns
        /// false. It writes ACommand.CommandText directly, outside the per-thread store and
        /// ExecuteLocked, and leaves that text on the shared command.
        /// </summary>
        public bool ColumnExists(string TableName, string ColumnName, string DataType = null, int Precision = 0)
        {
            try
            {
                ACommand.CommandText = "SELECT " + ColumnName + " FROM " + TableName + " LIMIT 1";
                SqliteDataReader reader = ACommand.ExecuteReader();
                string sReturnType = reader.GetDataTypeName(0);
                reader.Close();
                // With no DataType, the probe query running without error is enough to return
                // true.
                if (DataType == null) return true;
                if (sReturnType.Contains(DataType))
                {
                    // Precision is the first number inside the parentheses. For declared type
                    // DECIMAL(18,2) and DataType DECIMAL the remainder is 18,2, so Precision 18
                    // matches and 10 does not. With Precision 0, a substring test alone decides,
                    // so DataType INT also accepts BIGINT.
                    if (Precision != 0) return Convert.ToInt32(sReturnType.Replace(DataType, "").Replace("(", "").Replace(")", "").Split(',')[0]) == Precision;
                    else return true;
                }
                else return false;
            }
            catch
            { return false; }
        }
        /// <summary>
        /// Checks only the declared length, whatever the type. VARCHAR(50) gives VARCHAR as the
        /// type, which leaves 50 to compare with Length. A declared type with no parenthesis makes
        /// IndexOf return -1 and Substring throw, so the method returns false.
        /// </summary>
        public bool ColumnExists(string TableName, string ColumnName, int Length)
        {
            try
            {
                ACommand.CommandText = "SELECT " + ColumnName + " FROM " + TableName + " LIMIT 1";
                SqliteDataReader reader = ACommand.ExecuteReader();
                string sReturnType = reader.GetDataTypeName(0);
                reader.Close();
                string sDataType = sReturnType.Substring(0, sReturnType.IndexOf('('));

                return Convert.ToInt32(sReturnType.Replace(sDataType, "").Replace("(", "").Replace(")", "").Split(',')[0]) == Length;
            }
            catch
            { return false; }
        }

        /// <summary>
        /// Clears every thread's pending text, then disposes the shared SQLite command.
        /// </summary>
        public void Dispose()
        {
            commandStrings.Clear();
            ACommand.Dispose();
        }

        /// <summary>
        /// Runs whatever text the calling thread set through CommandText, because setting
        /// ExecuteLocked copies it onto the shared command. The finally block clears the flag on
        /// every path, including the early returns.
        /// </summary>
        public int ExecuteNonQuery()
        {
            ExecuteLocked = true;
            try
            {
                // Statements containing ALTER COLUMN are not sent to SQLite; the method reports
                // one affected row instead.
                if (CommandText.Contains("ALTER COLUMN ")) return 1;
                string commandText = ACommand.CommandText;
                // crappo sqlite does not handle an insert with a query like Sql 2008 without explicit columns
                if (commandText.StartsWith("INSERT INTO ", StringComparison.CurrentCultureIgnoreCase) && ACommand.Parameters.Count > 0)
                {
                    // An INSERT with parameters but no column list gets one built from the VALUES
                    // list. For INSERT INTO T VALUES (@a, @b), the text after VALUES splits at the
                    // parentheses into "VALUES ", "@a, @b" and an empty tail. The second piece
                    // without its @ signs gives (a, b), which is inserted before VALUES to run
                    // INSERT INTO T (a, b) VALUES (@a, @b). This relies on parameter names
                    // matching column names.
                    int nVal = commandText.IndexOf("VALUES", StringComparison.CurrentCultureIgnoreCase);
                    // A ( before VALUES means the columns are already listed, so that text runs
                    // unchanged, as does text with no VALUES keyword.
                    if (nVal != -1 && !commandText.Substring(0,nVal).Contains("("))
                    {
                        string[] sCols = commandText.Substring(nVal).Split('(', ')');
                        string sInsert = "(" + sCols[1].Replace("@", "") + ") ";
                        if (! string.IsNullOrEmpty(sInsert)) 
                        {
                            ACommand.CommandText = commandText.Insert(nVal, sInsert);
                            return ACommand.ExecuteNonQuery();
                        }
                    }
                }
                return ACommand.ExecuteNonQuery();
            }
            catch (Exception exc_)
            {
                // Errors whose message starts with "Library used incorrectly" get one retry after
                // 200 ms on the same command. If that retry fails, the text and the second message
                // are logged and the first exception is rethrown. Other errors are logged and
                // rethrown without a retry.
                if (exc_.Message.StartsWith("Library used incorrectly"))
                {
                    Thread.Sleep(SLEEP_THREAD); // some kind of lock situation probably
                    try
                    {
                        return ACommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        if (CommandText != null) gmdlUtility.WriteLog("SQL: " + CommandText);
                        gmdlUtility.WriteLog("SQL_ExecuteNonQuery (try 2): " + ex.Message);
                        throw exc_;
                    }
                }
                else
                {
                    if (CommandText!=null)gmdlUtility.WriteLog("SQL: " + CommandText);
                    gmdlUtility.WriteLog("SQL_ExecuteNonQuery: " + exc_.Message);
                    throw exc_;
                }
            }
            finally
            {
                ExecuteLocked = false;
            }
        }
        /// <summary>
        /// The string overloads serialize on the SqliteCommand object and also take
        /// ExecuteLocked, so they wait for an overload that only uses the flag.
        /// </summary>
        public int ExecuteNonQuery(string sql)
        {
            lock (ACommand)
            {
                try
                {
                    // The text is stored for this thread before the flag is taken. The flag's
                    // setter then copies exactly this text onto the shared command, even if
                    // another thread held the flag when it was stored.
                    CommandText = sql;
                    ExecuteLocked = true;
                    // As in the parameterless overload, ALTER COLUMN statements are skipped and
                    // reported as one affected row. This overload has no INSERT column rewrite and
                    // no retry.
                    if (sql.Contains("ALTER COLUMN ")) return 1;
                    
                    return ACommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // Logs both the caller's text and the fixed text stored for this thread.
                    if (CommandText!=null)gmdlUtility.WriteLog("SQL/CommandText: " + sql + " / " + CommandText);
                    gmdlUtility.WriteLog("SQL_ExecuteNonQuery(sql): " + ex.Message);
                    throw ex;
                }
                finally
                {
                    ExecuteLocked = false;
                }
            }
        }
        /// <summary>
        /// The SqlCeDataReader constructor consumes the SQLite reader in full and closes it before
        /// the flag is cleared, so the returned reader no longer uses the shared command. Any error
        /// gets one retry after 200 ms; if the retry also fails, the first exception is logged and
        /// rethrown.
        /// </summary>
        public SqlCeDataReader ExecuteReader()
        {
            ExecuteLocked = true;
            try
            {
                SqlCeDataReader dr = new SqlCeDataReader(ACommand.ExecuteReader());
                return dr;
            }
            catch (Exception ex0)
            {
                Thread.Sleep(SLEEP_THREAD); // some kind of lock situation probably
                try
                {
                    SqlCeDataReader dr = new SqlCeDataReader(ACommand.ExecuteReader());
                    return dr;
                }
                catch 
                {
                    if (CommandText != null) gmdlUtility.WriteLog("SQL: " + CommandText);
                    gmdlUtility.WriteLog("SQL_ExecuteReader: " + ex0.Message);
                    throw ex0;
                }
            }
            finally
            {
                ExecuteLocked = false;
            }
        }
        /// <summary>
        /// Uses the same lock, text and flag handling as ExecuteNonQuery(string). It buffers the
        /// reader and retries once, as the parameterless ExecuteReader does.
        /// </summary>
        public SqlCeDataReader ExecuteReader(string sql)
        {
            lock (ACommand)
            {
                try
                {
                    CommandText = sql;
                    ExecuteLocked = true;
                    SqlCeDataReader dr = new SqlCeDataReader(ACommand.ExecuteReader());
                    return dr;
                }
                catch (Exception ex)
                {
                    Thread.Sleep(SLEEP_THREAD); // some kind of lock situation probably
                    try
                    {
                        SqlCeDataReader dr = new SqlCeDataReader(ACommand.ExecuteReader());
                        return dr;
                    }
                    catch
                    {
                        if (CommandText!=null)gmdlUtility.WriteLog("SQL: " + sql);
                        gmdlUtility.WriteLog("SQL_ExecuteReader: " + ex.Message);
                        throw ex;
                    }
                }
                finally
                {
                    ExecuteLocked = false;
                }
            }
        }
        /// <summary>
        /// Reads through a SQLite reader into a SqlCeResultSet, then closes the reader before the
        /// flag is cleared. Any error is logged and rethrown with no retry.
        /// </summary>
        public SqlCeResultSet ExecuteResultSet(ResultSetOptions options)
        {
            ExecuteLocked = true;
            try
            {
                SqliteDataReader dr = ACommand.ExecuteReader();
                SqlCeResultSet ret = new SqlCeResultSet(dr);
                dr.Close();
                return ret;
            }
            catch (Exception ex)
            {
                if (CommandText != null) gmdlUtility.WriteLog("SQL: " + CommandText);
                gmdlUtility.WriteLog("SQL_ExecuteResultSet: " + ex.Message);
                throw ex;
            }
            finally
            {
                ExecuteLocked = false;
            }
        }
        /// <summary>
        /// String form of ExecuteResultSet. It is serialized on ACommand, with this thread's text
        /// stored before the flag is taken.
        /// </summary>
        public SqlCeResultSet ExecuteResultSet(string sql, ResultSetOptions options)
        {
            lock (ACommand)
            {
                try
                {
                    CommandText = sql;
                    ExecuteLocked = true;
                    SqliteDataReader dr = ACommand.ExecuteReader();
                    SqlCeResultSet ret = new SqlCeResultSet(dr);
                    dr.Close();
                    return ret;
                }
                catch (Exception ex)
                {
                    if (CommandText != null) gmdlUtility.WriteLog("SQL/CommandText: " + sql + " / " + CommandText);
                    gmdlUtility.WriteLog("SQL_ExecuteResultSet(sql): " + ex.Message);
                    throw ex;
                }
                finally
                {
                    ExecuteLocked = false;
                }
            }
        }
        /// <summary>
        /// Returns the first column of the first row from the shared command, under the flag, with
        /// no retry.
        /// </summary>
        public Object ExecuteScalar()
        {
            ExecuteLocked = true;
            try
            {
                return ACommand.ExecuteScalar();
            }
            catch (Exception ex)
            {
                if (CommandText != null) gmdlUtility.WriteLog("SQL: " + CommandText);
                gmdlUtility.WriteLog("SQL_ExecuteScalar: " + ex.Message);
                throw ex;
            }
            finally
            {
                ExecuteLocked = false;
            }
        }
        /// <summary>
        /// Locked string form. On failure, only the caller's text is logged.
        /// </summary>
        public Object ExecuteScalar(string sql)
        {
            lock (ACommand)
            {
                try
                {
                    CommandText = sql;
                    ExecuteLocked = true;
                    return ACommand.ExecuteScalar();
                }
                catch (Exception ex)
                {
                    if (sql!=null)gmdlUtility.WriteLog("SQL: " + sql);
                    gmdlUtility.WriteLog("SQL_ExecuteScalar(locked): " + ex.Message);
                    throw ex;
                }
                finally
                {
                    ExecuteLocked = false;
                }
            }
        }

        /// <summary>
        /// Prepares the shared command under the flag, so it is not prepared while another thread
        /// executes on it.
        /// </summary>
        public void Prepare()
        {
            ExecuteLocked = true;
            try
            {
                ACommand.Prepare();
                return;
            }
            catch (Exception ex)
            {
                if (CommandText != null) gmdlUtility.WriteLog("SQL: " + CommandText);
                gmdlUtility.WriteLog("SQL_Prepare: " + ex.Message);
                throw ex;
            }
            finally
            {
                ExecuteLocked = false;
            }
        }

        /// <summary>
        /// Leaves Parameters null.
        /// </summary>
        public SqlCeCommand()
        {
            ACommand = new SqliteCommand();
        }

        /// <summary>
        /// Wraps an existing SQLite command without running FixCommand on its text, and leaves
        /// Parameters null. The data adapter and command builder getters use this form.
        /// </summary>
        public SqlCeCommand(SqliteCommand command)
        {
            ACommand = command;
        }

        /// <summary>
        /// The text is fixed once here and placed on the shared command directly, not in the
        /// per-thread store. Any thread that executes without setting CommandText runs it.
        /// </summary>
        public SqlCeCommand(string commandText)
        {
            ACommand = new SqliteCommand(SqlCommonFunctions.FixCommand(commandText));
            parameters = new SqlCeParameterCollection(this);
        }

        /// <summary>
        /// Same as the constructor above, but bound to the wrapped connection's SQLite connection.
        /// </summary>
        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            ACommand = new SqliteCommand(SqlCommonFunctions.FixCommand(commandText),connection.AConnection);
            parameters = new SqlCeParameterCollection(this);
        }
        /// <summary>
        /// Values other than StoredProcedure and TableDirect map to Text, in both directions.
        /// </summary>
        private static CommandType GetCeCommandType(System.Data.CommandType value)
        {
            switch (value)
            {
                case System.Data.CommandType.StoredProcedure:
                    return System.Data.SqlServerCe.CommandType.StoredProcedure;
                case System.Data.CommandType.TableDirect:
                    return System.Data.SqlServerCe.CommandType.TableDirect;
                default:
                    return System.Data.SqlServerCe.CommandType.Text;
            }
        }
        private static System.Data.CommandType GetCommandType(CommandType value)
        {
            switch (value)
            {
                case System.Data.SqlServerCe.CommandType.StoredProcedure:
                    return System.Data.CommandType.StoredProcedure;
                case System.Data.SqlServerCe.CommandType.TableDirect:
                    return System.Data.CommandType.TableDirect;
                default:
                    return System.Data.CommandType.Text;
            }
        }
    }

    /// <summary>
    /// Forwards open, close, dispose and state queries to the wrapped SQLite connection. Commands
    /// built on it share that connection through AConnection.
    /// </summary>
    public class SqlCeConnection : IDisposable
    {
        public SqliteConnection AConnection;

        public void Close()
        {
            AConnection.Close();
        }

        public void Dispose()
        {
            AConnection.Dispose();
        }

        public SqlCeCommand CreateCommand()
        {
            // Returns a command with empty text and a parameter collection, bound to this
            // connection.
            return new SqlCeCommand("", this);
        }

        public void Open()
        {
            AConnection.Open();
        }
        public SqlCeConnection()
        {
            AConnection = new SqliteConnection();
        }
        public SqlCeConnection(string connectionString)
        {
            AConnection = new SqliteConnection(connectionString);
        }
        public ConnectionState State
        {
            get { return AConnection.State; }
        }
        public string ServerVersion
        {
            get { return AConnection.ServerVersion; }
        }
        public string Database
        {
            get { return AConnection.Database; }
        }
    
    }
    /// <summary>
    /// Forwards fill and update to a SqliteDataAdapter. The four command properties expose the
    /// adapter's commands through new wrappers.
    /// </summary>
    public class SqlCeDataAdapter
    {
        internal SqliteDataAdapter ADataAdapter;
      
        /// <summary>
        /// Each get wraps the adapter's current command in a fresh SqlCeCommand whose Parameters is
        /// null. Each set stores the wrapper's inner SqliteCommand, so later changes made through
        /// that wrapper's ACommand reach the adapter.
        /// </summary>
        public SqlCeCommand DeleteCommand
        {
            get { return new SqlCeCommand(ADataAdapter.DeleteCommand); }
            set { ADataAdapter.DeleteCommand = value.ACommand; }
        }
        public SqlCeCommand InsertCommand
        {
            get { return new SqlCeCommand(ADataAdapter.InsertCommand); }
            set { ADataAdapter.InsertCommand = value.ACommand; }
        }
        public SqlCeCommand SelectCommand
        {
            get { return new SqlCeCommand(ADataAdapter.SelectCommand); }
            set { ADataAdapter.SelectCommand = value.ACommand; }
        }
        public SqlCeCommand UpdateCommand
        {
            get { return new SqlCeCommand(ADataAdapter.UpdateCommand); }
            set { ADataAdapter.UpdateCommand = value.ACommand; }
        }

        public int Fill(DataSet dataSet)
        {
            return ADataAdapter.Fill(dataSet);
        }
        public int Fill(DataTable dataTable)
        {
            return ADataAdapter.Fill(dataTable);
        }
        public int Fill(DataSet dataSet, string srcTable)
        {
            return ADataAdapter.Fill(dataSet, srcTable);
        }

        public SqlCeDataAdapter()
        {
            ADataAdapter = new SqliteDataAdapter();
        }

        /// <summary>
        /// Used by the command builder to wrap the adapter it already holds.
        /// </summary>
        internal SqlCeDataAdapter(SqliteDataAdapter adapter)
        {
            ADataAdapter = adapter;
        }

        public SqlCeDataAdapter(SqlCeCommand selectCommand)
        {
            ADataAdapter = new SqliteDataAdapter(selectCommand.ACommand);
        }

        /// <summary>
        /// The select text runs through FixCommand here, as in the command constructors.
        /// </summary>
        public SqlCeDataAdapter(string selectCommandText, SqlCeConnection selectConnection)
        {
            ADataAdapter = new SqliteDataAdapter(SqlCommonFunctions.FixCommand(selectCommandText), selectConnection.AConnection);
        }

        public SqlCeDataAdapter(string selectCommandText, string selectConnectionString)
        {
            ADataAdapter = new SqliteDataAdapter(SqlCommonFunctions.FixCommand(selectCommandText), selectConnectionString);
        }

        public int Update(DataSet dataSet)
        {
            return ADataAdapter.Update(dataSet);
        }
        public int Update(DataRow[] dataRows)
        {
            return ADataAdapter.Update(dataRows);
        }
        public int Update(DataTable dataTable)
        {
            return ADataAdapter.Update(dataTable);
        }
        public int Update(DataSet dataSet, string srcTable)
        {
            return ADataAdapter.Update(dataSet, srcTable);
        }
    }
    /// <summary>
    /// Gives callers the SQL Server Compact reader surface over rows that were buffered when the
    /// reader was built, so reading never touches the database.
    /// </summary>
    public class SqlCeDataReader : IDisposable
    {
        private DisconnectedDataReader ADataReader;

        public int FieldCount
        {
            get { return ADataReader.FieldCount; }
        }
        public bool GetBoolean(int ordinal)
        {
            return ADataReader.GetBoolean(ordinal);
        }
        public byte GetByte(int ordinal)
        {
            return ADataReader.GetByte(ordinal);
        }
        /// <summary>
        /// Returns the declared type without its size: NVARCHAR(50) gives NVARCHAR. Returns an
        /// empty string if no buffer is attached.
        /// </summary>
        public string GetDataTypeName(int ordinal)
        {
            if (ADataReader == null) return string.Empty;
            string retval = ADataReader.GetDataTypeName(ordinal);
            if (retval.Contains("(")) return retval.Substring(0, retval.IndexOf('(')).Trim();
            else  return retval;
        }
        public DateTime GetDateTime(int ordinal)
        {
            return ADataReader.GetDateTime(ordinal);
        }
        public decimal GetDecimal(int ordinal)
        {
            return ADataReader.GetDecimal(ordinal);
        }
        public short GetInt16(int ordinal)
        {
            return ADataReader.GetInt16(ordinal);
        }
        public int GetInt32(int ordinal)
        {
            return ADataReader.GetInt32(ordinal);
        }
        public long GetInt64(int ordinal)
        {
            return ADataReader.GetInt64(ordinal);
        }
        public string GetName(int ordinal)
        {
            return ADataReader.GetName(ordinal);
        }
        public int GetOrdinal(string name)
        {
            return ADataReader.GetOrdinal(name);
        }
        public string GetString(int ordinal)
        {
            return ADataReader.GetString(ordinal);
        }
        public bool HasRows
        {
            get { return ADataReader.HasRows; }
        }
        public bool IsClosed
        {
            get { return ADataReader.IsClosed; }
        }
        public int RecordsAffected
        {
            get { return ADataReader.RecordsAffected; }
        }
        public object this[int index]
        {
            get { return ADataReader[index]; }
        }
        public object this[string name]
        {
            get { return ADataReader[name]; }
        }
        /// <summary>
        /// Drops the buffered rows; any later row access fails because the row list is null.
        /// </summary>
        public void Close()
        {
            ADataReader.Close();
        }
        /// <summary>
        /// Does nothing; only Close releases the buffered rows.
        /// </summary>
        public void Dispose()
        {
        }
        public bool IsDBNull(int ordinal)
        {
            return ADataReader.IsDBNull(ordinal);
        }

        public bool Read()
        {
            return ADataReader.Read();
        }
        /// <summary>
        /// Copies every row of the SQLite reader and then closes it, so the source command is free
        /// once this returns.
        /// </summary>
        public SqlCeDataReader(SqliteDataReader reader)
        {
            ADataReader = new DisconnectedDataReader(reader);
            reader.Close();
        }
    }
    /// <summary>
    /// In-memory snapshot of a SQLite result: column names, declared types and all row values. A
    /// cursor walks the rows, starting before the first row.
    /// </summary>
    class DisconnectedDataReader
    {
        private bool isClosed;
        private bool hasRows;
        private int fieldCount;
        private int recordsAffected;
        private string[] fieldTypes;
        private string[] fieldNames;

        private List<object[]> Rows = new List<object[]>(); // ideally this should be a temp table somewhere 2008 places it on the server side
        private int CurrentRowIndex = -1;
        public DisconnectedDataReader(SqliteDataReader reader)
        {
            fieldCount = reader.FieldCount;
            // HasRows, IsClosed and RecordsAffected are captured once from the source reader
            // before its rows are read. They do not change afterwards, except that Close sets
            // isClosed.
            hasRows = reader.HasRows;
            isClosed = reader.IsClosed;
            recordsAffected = reader.RecordsAffected;
            fieldTypes = new string[fieldCount];
            fieldNames = new string[fieldCount];
            for (int ndx = 0; ndx < fieldCount; ndx++)
            {
                fieldTypes[ndx] = reader.GetDataTypeName(ndx);
                fieldNames[ndx] = reader.GetName(ndx);
            }
            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    object[] rowValues = new object[fieldCount];
                    for (int ndx = 0; ndx < fieldCount; ndx++)
                    {
                        // Values are stored as the provider returns them, DBNull included; the
                        // typed getters convert them on each call.
                        rowValues[ndx] = reader[ndx];
                    }
                    Rows.Add(rowValues);
                }
            }
        }
        public int FieldCount
        {
            get { return fieldCount; }
        }
        public string GetDataTypeName(int ordinal)
        {
            return fieldTypes[ordinal];
        }
        public bool GetBoolean(int ordinal)
        {
            // Conversions go through Convert, so a stored integer 1 reads as true and a stored
            // string "42" reads as 42 from GetInt32. A DBNull value makes the numeric, date and
            // boolean getters throw.
            return Convert.ToBoolean(Rows[CurrentRowIndex][ordinal]);
        }
        public byte GetByte(int ordinal)
        {
            return Convert.ToByte(Rows[CurrentRowIndex][ordinal]);
        }
        public DateTime GetDateTime(int ordinal)
        {
            return Convert.ToDateTime(Rows[CurrentRowIndex][ordinal]);
        }
        public decimal GetDecimal(int ordinal)
        {
            return Convert.ToDecimal(Rows[CurrentRowIndex][ordinal]);
        }
        public short GetInt16(int ordinal)
        {
            return Convert.ToInt16(Rows[CurrentRowIndex][ordinal]);
        }
        public int GetInt32(int ordinal)
        {
            return Convert.ToInt32(Rows[CurrentRowIndex][ordinal]);
        }
        public long GetInt64(int ordinal)
        {
            return Convert.ToInt64(Rows[CurrentRowIndex][ordinal]);
        }
        public string GetName(int ordinal)
        {
            return fieldNames[ordinal];
        }
        /// <summary>
        /// Matches the column name exactly and case-sensitively; an unknown name returns -1.
        /// </summary>
        public int GetOrdinal(string name)
        {
            return Array.IndexOf<string>(fieldNames, name);
        }
        public string GetString(int ordinal)
        {
            // A DBNull value reads as an empty string here.
            return Convert.ToString(Rows[CurrentRowIndex][ordinal]);
        }
        public bool HasRows
        {
            get { return hasRows; }
        }
        public bool IsClosed
        {
            get { return isClosed; }
        }
        public int RecordsAffected
        {
            get { return recordsAffected; }
        }
        /// <summary>
        /// Row accessors index the current row, so they throw ArgumentOutOfRangeException before
        /// the first Read or after Read has returned false.
        /// </summary>
        public object this[int index]
        {
            get { return Rows[CurrentRowIndex][index]; }
        }
        public object this[string name]
        {
            // An unknown name gives index -1, and the array access throws
            // IndexOutOfRangeException.
            get { return Rows[CurrentRowIndex][Array.IndexOf<string>(fieldNames, name)]; }
        }
        public bool IsDBNull(int ordinal)
        {
            // Treats both a null reference and DBNull.Value as null.
            if (Rows[CurrentRowIndex][ordinal] == null) return true;
            return DBNull.Value.Equals(Rows[CurrentRowIndex][ordinal]);
        }
        /// <summary>
        /// Advances the cursor before testing it. With three rows, Read returns true at indexes 0,
        /// 1 and 2, and false once the index reaches 3. After Close, the null row list makes Read
        /// throw.
        /// </summary>
        public bool Read()
        {
            CurrentRowIndex++;
            return CurrentRowIndex < Rows.Count;
        }
        public void Close()
        {
            Rows = null;
            isClosed = true;
        }
        /// <summary>
        /// Clears the column metadata as well as the rows.
        /// </summary>
        public void Dispose()
        {
            if (!isClosed) Close();
            fieldTypes = null;
            fieldNames = null;
        }
    }
}
