/*
 * Records service-call history in a local SQL Server CE table and reads it back. Each row holds a
 * BO value, the XML input, parameters and output, an exception message, and start and end times.
 * The constructor creates the table if it is missing and then prepares one parameterised insert,
 * which Add reuses. The public fields act as the current record: Add writes them out, and Lookup,
 * StartLookup and NextMatch fill them from matching rows. The reader fields dr, bActive and bEOF
 * hold the state of one open lookup between calls, and Purge deletes rows older than a configured
 * number of days.
 */
using System;
	using System.Data;
	using System.Windows.Forms;
	using System.Data.SqlServerCe;
	using System.Globalization;
    using System.Drawing;
	

	namespace SelbeNo
	{
    public class gclsHistoryLog
    {
        /// <summary>
        /// Set to "Transactions" by the constructor and used in every statement here except the
        /// View queries.
        /// </summary>
        private string TableName;
        /// <summary>
        /// These public fields are the current record: Add sends them to the insert, and ReadValues
        /// overwrites them from a row.
        /// </summary>
        public string BO;
		public string XMLIn;
		public string XMLParameters;
		public string XMLOut;
		public string ExceptionMsg;
		public DateTime StartTime;
		public DateTime EndTime;

        /// <summary>
        /// Becomes true when no further matching row is left, or after Lookup or CloseLookup.
        /// </summary>
        public bool EOF
        { get { return (bEOF); } }
        /// <summary>
        /// Stays open between calls only during a StartLookup cursor, while bActive is true; Lookup
        /// closes its own reader before returning.
        /// </summary>
        private SqlCeDataReader dr;
        private bool bEOF;
        private bool bActive;
        private bool bfound;

        /// <summary>
        /// Gives the same empty strings and default DateTime (MinValue) that ReadValues produces
        /// for null columns.
        /// </summary>
        public void Clear()
        {
            BO = String.Empty;
            XMLIn = String.Empty;
            XMLParameters = String.Empty;
            XMLOut = String.Empty;
            ExceptionMsg = String.Empty;
            StartTime = new DateTime();
            EndTime = new DateTime();
        }
        /// <summary>
        /// Needs InsertCmd prepared by SetupInsertCmd, which the constructor calls. Returns true
        /// without writing when history storage is off, so a true result does not prove a row was
        /// stored. Returns false if the insert throws.
        /// </summary>
        public bool Add()
        {
            if (!GlobalInfo.StoreHistory) return true;
            InsertCmd.Parameters["@BO"].Value = BO;
            InsertCmd.Parameters["@XMLIn"].Value = XMLIn;
            InsertCmd.Parameters["@XMLParameters"].Value = XMLParameters;
            InsertCmd.Parameters["@XMLOut"].Value = XMLOut;
            InsertCmd.Parameters["@ExceptionMsg"].Value = ExceptionMsg;
            InsertCmd.Parameters["@StartTime"].Value = StartTime;
            InsertCmd.Parameters["@EndTime"].Value = EndTime;

            try
            {
                // The affected-row count is kept but not returned.
                CmdResponse = InsertCmd.ExecuteNonQuery();
            }
            catch
            {
                return (false);
            }

            return (true);

        }
        private string sView;
        private gclsDatabase db;
        private SqlCeCommand cmd;
        private int CmdResponse;
        private SqlCeCommand InsertCmd;
        /// <summary>
        /// Loads only the first row whose BO matches, or clears the fields if there is none, then
        /// closes the reader. An embedded quote is doubled, so O'X is sent as 'O''X'. Afterwards
        /// EOF is true, so NextMatch does nothing.
        /// </summary>
        public bool Lookup(string BO)
	    {
		    dr = gmdlUtility.ExecuteReaderLocked(cmd, "SELECT * FROM "+TableName+" WHERE BO='"+(BO ?? String.Empty).Replace("'", "''")+"'");
		    bfound = dr.Read();
            if (bfound)
                ReadValues();
            else Clear();
	        dr.Close();
		    bEOF = true;
		    bActive = false;
		    return (bfound);
	    }
	    public bool StartLookup(string BO)
	    {
		    // Closes any earlier cursor so its reader is not left open.
		    CloseLookup();
            // Reads from TableName and matches on BO, as Lookup does.
            dr = gmdlUtility.ExecuteReaderLocked(cmd, "SELECT * FROM " + TableName + " WHERE BO='" + (BO ?? String.Empty).Replace("'", "''") + "'");
		    bActive = true;
		    bEOF = !dr.Read();
		    	if (bEOF)
			    {
				    CloseLookup();
				    Clear();
				    return (false);
			    }
		    // Loads the first row and reads one row ahead. With two matches, StartLookup leaves
		    // row 1 in the fields and EOF false; the next NextMatch loads row 2 and sets EOF true.
		    // Callers must use the fields after each call, including the one that sets EOF.
		    NextMatch();
		    return (true);
	    }
        /// <summary>
        /// Always returns an empty string; results come back through the fields and EOF. When the
        /// read-ahead fails, the reader is closed here.
        /// </summary>
        public string NextMatch()
        {
            if ((!bActive) || (bEOF)) return (String.Empty);
            ReadValues();
            bEOF = !dr.Read();
		    if (bEOF) CloseLookup();
		    return (String.Empty);

        }
        /// <summary>
        /// Can be called repeatedly; the reader is closed only while a cursor is active.
        /// </summary>
        public void CloseLookup()
        {
            if (bActive) dr.Close();
            bActive = false;
            bEOF = true;
        }
        /// <summary>
        /// Copies every column of the current row; a null time becomes DateTime.MinValue.
        /// </summary>
        private void ReadValues()
        {
            BO = dr["BO"].ToString();
            XMLIn = dr["XMLIn"].ToString();
            XMLParameters = dr["XMLParameters"].ToString();
            XMLOut = dr["XMLOut"].ToString();
            ExceptionMsg = dr["ExceptionMsg"].ToString();
            StartTime = (dr["StartTime"] == DBNull.Value) ? new DateTime() : (DateTime)dr["StartTime"];
            EndTime = (dr["EndTime"] == DBNull.Value) ? new DateTime() : (DateTime)dr["EndTime"];
        }

        /// <summary>
        /// Null until a View overload has run, then "Lists".
        /// </summary>
        public string ViewName
        { get { return (sView); } }

        /// <summary>
        /// SortCol 0 sorts by ID then Code, 1 by Code, 2 by Description. Any other value sorts by
        /// ID then Code.
        /// </summary>
        public DataTable View(int SortCol, bool SortAsc)
        {
            string SelectCommand = "SELECT ID, Code, Description FROM Lists ORDER BY ";
            switch (SortCol)
            {
                case 0: SelectCommand += "ID, Code"; break;
                case 1: SelectCommand += "Code"; break;
                case 2: SelectCommand += "Description"; break;
                default: SelectCommand += "ID, Code"; break;
            }
            // DESC attaches only to the last column, so SortCol 0 descending gives "ORDER BY ID,
            // Code DESC": IDs still rise and only Code descends within each ID.
            if (!SortAsc) SelectCommand += " DESC";

            return View(SelectCommand);
        }
        public DataTable View()
        {
            return View(String.Empty);
        }
        public DataTable View(string SelectCommand)
        {
            string s = SelectCommand;
            // An empty command is replaced by a query sorted by ID then Code.
            if (s.Length == 0)
                s = "SELECT ID, Code, Description FROM Lists ORDER BY ID, Code";

            // Style maps its table style to this name, so the returned table and the style must
            // agree on it.
            sView = "Lists";

            // Reads through the InfoDB connection, not db.
            SqlCeDataAdapter da = new SqlCeDataAdapter(s, GlobalInfo.InfoDB.Connection);
            DataSet ds = new DataSet();
            da.Fill(ds, sView);
            // Stops a bound grid from offering a new-row line.
            ds.Tables[0].DefaultView.AllowNew = false;
            return (ds.Tables[sView]);
        }

        /// <summary>
        /// Splits the grid width, less 27, into quarters. Example: a 427-pixel grid gives (427 -
        /// 27) / 4 = 100, so ID and Code get 100 each and Description gets 200. Integer division
        /// drops any remainder.
        /// </summary>
        public DataGridTableStyle Style(Font f, DataGrid c)
        {
            int Width;
            int Total = 27;

            DataGridTableStyle TS = new DataGridTableStyle();

            TS.MappingName = sView;

            DataGridColumnStyle csID = null;
            csID = new DataGridTextBoxColumn();
            csID.MappingName = "ID";
            csID.Width = 0;
            csID.HeaderText = " List ";
            TS.GridColumnStyles.Add(csID);

            csID = new DataGridTextBoxColumn();
            csID.MappingName = "Code";
            csID.Width = 0;
            csID.HeaderText = "  Code";
            TS.GridColumnStyles.Add(csID);

            csID = new DataGridTextBoxColumn();
            csID.MappingName = "Description";
            csID.Width = 0;
            csID.HeaderText = "Description";
            TS.GridColumnStyles.Add(csID);

            Width = c.Width;

            Width = (Width - Total) / 4;

            TS.GridColumnStyles["ID"].Width = Width;
            TS.GridColumnStyles["Code"].Width = Width;
            TS.GridColumnStyles["Description"].Width = Width*2;

            return (TS);
        }


        /// <summary>
        /// A failure is reported through db.DisplayError instead of being thrown.
        /// </summary>
        public void CreateTable()
		{
			string s = "CREATE TABLE "+ TableName +" (ID int identity, BO nvarchar (6) NOT NULL, XMLIn ntext, XMLParameters ntext, XMLOut ntext, ExceptionMsg ntext, StartTime datetime, EndTime datetime)";
			cmd.CommandText = s;
			try
			{
                gmdlUtility.ExecuteNonQueryLocked(cmd, s);
			}
			catch
			{
				db.DisplayError(TableName);
			}
		}

        /// <summary>
        /// Prepares the insert once; each Add then changes only the parameter values. Returns false
        /// if creating or preparing the command throws.
        /// </summary>
        public bool SetupInsertCmd()
        {
            SqlCeParameter prm = null;
            try
            {
                InsertCmd = db.Connection.CreateCommand();
                InsertCmd.CommandText = "INSERT INTO " + TableName + " (BO,XMLIn,XMLParameters,XMLOut,ExceptionMsg,StartTime,EndTime) "+
                    "VALUES (@BO, @XMLIn, @XMLParameters, @XMLOut, @ExceptionMsg, @StartTime, @EndTime)";
                prm = new SqlCeParameter("@BO", SqlDbType.NText);
                InsertCmd.Parameters.Add(prm);
                prm = new SqlCeParameter("@XMLIn", SqlDbType.NText);
                InsertCmd.Parameters.Add(prm);
                prm = new SqlCeParameter("@XMLParameters", SqlDbType.NText);
                InsertCmd.Parameters.Add(prm);
                prm = new SqlCeParameter("@XMLOut", SqlDbType.NText);
                InsertCmd.Parameters.Add(prm);
                prm = new SqlCeParameter("@ExceptionMsg", SqlDbType.NText);
                InsertCmd.Parameters.Add(prm);
                prm = new SqlCeParameter("@StartTime", SqlDbType.DateTime);
                InsertCmd.Parameters.Add(prm);
                prm = new SqlCeParameter("@EndTime", SqlDbType.DateTime);
                InsertCmd.Parameters.Add(prm);
                InsertCmd.Prepare();
            }
            catch
            {
                return (false);
            }
            return (true);
        }

        public bool DropTable()
		{
			return (db.DropTable(TableName));
		}
		public void ClearTable()
		{
			db.ClearTable(TableName);
		}
        public void Purge()
        {
            // A missing HistoryDays setting reads as 0, which turns purging off, as does a
            // negative value.
            int PurgeDays = GlobalInfo.Info.FindInfoInteger("HistoryDays", String.Empty, gclsInfo.eProgram.eUniversal, 0);
            if (PurgeDays <= 0) return;

            DateTime d = DateTime.Now.AddDays(-PurgeDays);

            // Cuts at the start of the day PurgeDays ago. Example: 30 days on the 31st at 15:00
            // removes rows that started before midnight on the 1st. The date is written in the
            // invariant yyyy-MM-dd form.
            string s = "DELETE FROM " + TableName + " WHERE StartTime < '" + d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)+"'";
			cmd.CommandText= s;
			try
			{
                // Errors are shown through db.DisplayError instead of being thrown.
                gmdlUtility.ExecuteNonQueryLocked(cmd, s);
            }
			catch
			{
				db.DisplayError(TableName);
			}

        }
		

        public gclsHistoryLog(gclsDatabase dbClass)
        {
            db = dbClass;
            // The shared command is reused by the lookups, CreateTable and Purge.
            cmd = db.Command;

            TableName = "Transactions";
            bool bCreateTable = !(db.TableExists(TableName));

            // The table must exist before SetupInsertCmd prepares an insert against it; the result
            // of SetupInsertCmd is not checked here.
            if (bCreateTable) CreateTable();

            SetupInsertCmd();
        }


        

    }

	
}
