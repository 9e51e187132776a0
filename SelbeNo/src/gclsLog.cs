/*
 * Keeps an application log in a local SQL Server Compact table holding an entry time, an integer
 * severity and a message. Open must succeed first: it creates the table and index, prepares the
 * insert, delete and select commands, and drops entries older than seven days. WriteLog and
 * PurgeTable return quietly when the connection is closed and swallow database errors, while
 * GetLogSince returns the entries as text lines.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;

namespace SelbeNo
{
    class gclsLog
    {
        /// <summary>
        /// Stored as its integer value, so Error is 0, Warning 1 and Information 2.
        /// </summary>
        public enum eSeverity
        {
            Error,
            Warning,
            Information
        };

        gclsDatabase db;
        bool DBCreated;
        SqlCeCommand InsertCmd, DeleteCmd, SelectCmd;
        public gclsLog(gclsDatabase dbClass)
        {
            db = dbClass;
        }

        public bool Open()
        {
            bool ok = db.Open();
            try
            {
                if (ok)
                {
                    this.CreateTable();
                    // Prepare common statements
                    SqlCeParameter pEntry = null;
                    // The same @Entry parameter object is added to all three commands, so setting
                    // its value through one command sets it for the others.
                    this.DeleteCmd = db.Connection.CreateCommand();
                    this.DeleteCmd.CommandText = "DELETE FROM Log WHERE Entry < @Entry";
                    pEntry = new SqlCeParameter("@Entry", SqlDbType.DateTime);
                    this.DeleteCmd.Parameters.Add(pEntry);

                    this.SelectCmd = db.Connection.CreateCommand();
                    this.SelectCmd.CommandText = "SELECT DISTINCT Entry, Severity, Message FROM "
                        + "Log WHERE Entry >= @Entry ORDER BY Entry";
                    this.SelectCmd.Parameters.Add(pEntry);

                    this.InsertCmd = db.Connection.CreateCommand();
                    this.InsertCmd.CommandText = "INSERT INTO Log (Entry, Severity, Message) values(@Entry, @Severity, @Message)";
                    this.InsertCmd.Parameters.Add(pEntry);
                    SqlCeParameter pSeverity = new SqlCeParameter("@Severity", SqlDbType.Int);
                    this.InsertCmd.Parameters.Add(pSeverity);
                    SqlCeParameter pMessage = new SqlCeParameter("@Message", SqlDbType.Text);
                    this.InsertCmd.Parameters.Add(pMessage);

                    //Clear older entries
                    PurgeTable(System.DateTime.Now.AddDays(-7));
                }
            }
            catch (Exception ex)
            {
                // Any failure while preparing the commands makes Open report false even though the
                // database itself opened.
                string Msg = ex.Message;
                return false;
            }
            return (ok);
        }

        public void CreateTable()
        {
            if (db.Connection.State != ConnectionState.Open)
                return;

            string SQL = "CREATE TABLE IF NOT EXISTS Log (Entry datetime, Severity INT, Message TEXT)";
            db.Command.CommandText = SQL;
            gmdlUtility.ExecuteNonQueryLocked(db.Command, SQL);
            gmdlUtility.ExecuteNonQueryLocked(db.Command, "CREATE INDEX IF NOT EXISTS IdxEntry ON Log (Entry)");
        }

        /// <summary>
        /// Purge the log table of all entries that are older than OlderThanDate
        /// </summary>
        /// <param name="OlderThanDate"></param>
        public void PurgeTable(DateTime OlderThanDate)
        {
            if (db.Connection.State != ConnectionState.Open)
                return;

            try
            {
                // Deletes rows strictly older than the given time; rows stamped exactly at that
                // time remain.
                this.DeleteCmd.Parameters["@Entry"].Value = OlderThanDate;
                this.DeleteCmd.ExecuteNonQuery();
            }
            catch
            {
            }
        }

        public void WriteLog(gclsLog.eSeverity severity, string message)
        {
            // The connection is tested for null first so that the State check cannot throw.
            if (db.Connection == null || db.Connection.State != System.Data.ConnectionState.Open)
                return;

            try
            {
                // Each entry is stamped with the local clock at the moment of writing.
                this.InsertCmd.Parameters["@Entry"].Value = System.DateTime.Now;
                this.InsertCmd.Parameters["@Severity"].Value = (int)severity;
                this.InsertCmd.Parameters["@Message"].Value = message;
                this.InsertCmd.ExecuteNonQuery();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Get all log entries since a specific time (usually since program started)
        /// </summary>
        /// <param name="SinceDate"></param>
        /// <returns></returns>
        public List<string> GetLogSince(DateTime SinceDate)
        {
            // Requires a successful Open, because SelectCmd is created there. DISTINCT merges rows
            // with equal time, severity and message, and severity is selected but not included in
            // the output. Each line is the time in sortable "yyyy-MM-ddTHH:mm:ss" form, a colon
            // and the message.
            List<string> LogList = new List<string>();

            this.SelectCmd.Parameters["@Entry"].Value = SinceDate;
            SqlCeDataReader rdr = this.SelectCmd.ExecuteReader();
            while (rdr.Read())
            {
                DateTime date = Convert.ToDateTime(rdr["Entry"]);
                string message = rdr["Message"].ToString();
                LogList.Add(date.ToString("s") + ": " + message);
            }
            rdr.Close();
            return LogList;
        }
    }
}
