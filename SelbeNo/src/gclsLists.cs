using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using System.Drawing;

namespace SelbeNo
{
    /// <summary>
    /// Generic Table Lookups by ID and Code
    /// </summary>
    public class gclsLists
    {
        public string ID;
        public string Code;
        public string Description;
        public string Extra;

        /// <summary>
        /// Reader and flags below are shared by Lookup and the StartLookup/NextMatch session, so
        /// only one read is open at a time.
        /// </summary>
        private SqlCeDataReader dr;
        private bool bEOF;
        private bool bActive;
        private bool bfound;

        private string sView;

        private gclsDatabase db;

        private SqlCeCommand cmd;
        private int CmdResponse;
        private SqlCeCommand InsertCmd;

        public void Clear()
        {
            ID = string.Empty;
            Code = string.Empty;
            Description = string.Empty;
            Extra = string.Empty;
        }

        public int Count()
        {
            return Convert.ToInt32(gmdlUtility.ExecuteScalerLocked(cmd, "SELECT COUNT(*) FROM Lists"));
        }

        /// <summary>
        /// Return the number of Lists with this list ID
        /// </summary>
        /// <param name="ID">List ID</param>
        /// <returns>Number of Lists with this ID</returns>
        public int Count(string ID)
        {
            // Counts rows for one list ID; it reads the ID argument, not the ID field.
            return Convert.ToInt32(gmdlUtility.ExecuteScalerLocked(cmd, "SELECT COUNT(*) FROM Lists WHERE ID='" + db.Fix(ID) + "'"));
        }

        public List<string> ListOfCodes(string ID)
        {
            List<string> ans = new List<string>();

            // Codes come back in whatever order the database returns them, since no ORDER BY is
            // given.
            dr = gmdlUtility.ExecuteReaderLocked(cmd, "SELECT Code FROM Lists WHERE ID='" + db.Fix(ID) + "'");
            while (dr.Read())
            {
                ans.Add(dr[0].ToString());
            } //while
            dr.Close();

            return ans;
        }

        /// <summary>
        /// Deletes any row with the same ID and Code first, so Add does not hit the unique index on
        /// (ID, Code).
        /// </summary>
        public bool Replace()
        {
            try
            {
                //ignore any exception - old code may be there or there may be an empty list
                gmdlUtility.ExecuteNonQueryLocked(cmd, "DELETE FROM Lists WHERE ID='" + db.Fix(ID) + "' AND Code = '" + db.Fix(Code) + "'");
            }
            catch
            {
            }

            // The result reflects only the insert; a failed delete is swallowed above.
            return Add();
        }

        /// <summary>
        /// Writes the current field values through the prepared InsertCmd, so SetupInsertCmd must
        /// have succeeded first.
        /// </summary>
        public bool Add()
        {
            InsertCmd.Parameters["@ID"].Value = ID;
            InsertCmd.Parameters["@Code"].Value = Code;
            InsertCmd.Parameters["@Description"].Value = Description;
            InsertCmd.Parameters["@Extra"].Value = Extra;

            try
            {
                // A duplicate (ID, Code) breaks the unique index and lands in the catch, which
                // returns false.
                CmdResponse = InsertCmd.ExecuteNonQuery();
            } //try
            catch
            {
                return false;
            } //catch

            return true;
        }

        /// <summary>
        /// Return a specific Lists code ID
        /// </summary>
        /// <param name="ID">List ID</param>
        /// <param name="Code">Code for list</param>
        /// <returns>True if found, false otherwise and Description will be empty</returns>
        public bool Lookup(string ID, string Code)
        {
            // The read closes at once, so after this call EOF is true and no lookup session stays
            // active.
            dr = gmdlUtility.ExecuteReaderLocked(cmd, "SELECT * FROM Lists WHERE ID='" + db.Fix(ID) + "' AND Code = '" + db.Fix(Code) + "'");
            bfound = dr.Read();
            if (bfound)
            {
                ReadValues();
            }
            else
            {
                // On a miss every field is blanked, including the ID that StartLookup reads.
                Clear();
            }

            dr.Close();
            bEOF = true;
            bActive = false;

            return bfound;
        }

        /// <summary>
        /// Start a lookup process searching for the Code for this ID
        /// </summary>
        /// <param name="Code">Code to search on</param>
        /// <returns>True if found a match, false otherwise</returns>
        /// <remarks>The values for ID, Code and Description will be loaded with the
        /// first match, if a match is found.</remarks>
        public bool StartLookup(string Code)
        {
            //Clear lookup in case one already active
            CloseLookup();

            // Uses the ID field, not a parameter, so it needs the ID set earlier.
            dr = gmdlUtility.ExecuteReaderLocked(cmd, "SELECT * FROM Lists WHERE ID='" + db.Fix(ID) + "' AND Code = '" + db.Fix(Code) + "'");
            bActive = true;

            // The first row is read here; NextMatch then copies it into the fields and moves ahead
            // one row.
            bEOF = !dr.Read();
            if (bEOF)
            {
                CloseLookup();
                Clear();
                return false;
            }
            else
            {
                // Loads the first match into the fields and reads ahead, so EOF shows whether
                // another match is left.
                NextMatch();
                return true;
            } //if
        }

        /// <summary>
        /// After a true return from StartLookup, call this method to request 
        /// the next item that matches the Code
        /// </summary>
        /// <returns>The Description of the item, or an empty string if the
        /// lookup has already been closed.</returns>
        public string NextMatch()
        {
            //Just return if the lookup has already been closed or end of file
            if (!bActive || bEOF)
            {
                return string.Empty;
            }

            ReadValues();

            // Reads one row ahead, so EOF turns true while the last match is still in the fields.
            bEOF = !dr.Read();
            if (bEOF)
            {
                CloseLookup();
            }

            return Description;
        }

        public bool EOF
        {
            get { return bEOF; }
        }

        /// <summary>
        /// Closes an active lookup session
        /// </summary>
        public void CloseLookup()
        {
            // Only closes when active; otherwise the reader may already be closed or never opened.
            if (bActive)
            {
                dr.Close();
            }

            bActive = false;
            bEOF = true;
        }

        private void ReadValues()
        {
            ID = dr["ID"].ToString();
            Code = dr["Code"].ToString();
            Description = dr["Description"].ToString();
            Extra = dr["Extra"].ToString();
        }

        public string ViewName
        {
            get { return sView; }
        }

        /// <summary>
        /// SortCol 0 sorts by ID then Code, 1 by Code, 2 by Description and 3 by Extra; any other
        /// value sorts by ID then Code.
        /// </summary>
        public DataTable View(int SortCol, bool SortAsc)
        {
            string Sql = "SELECT ID, Code, Description, Extra FROM Lists ORDER BY ";
            switch (SortCol)
            {
                case 0:
                    Sql += "ID, Code";
                    break;

                case 1:
                    Sql += "Code";
                    break;

                case 2:
                    Sql += "Description";
                    break;

                case 3:
                    Sql += "Extra";
                    break;

                default:
                    Sql += "ID, Code";
                    break;
            } //switch

            if (!SortAsc)
            {
                // DESC attaches only to the last sort column, so case 0 gives "ID, Code DESC".
                Sql += " DESC";
            }

            return View(Sql);
        }

        public DataTable View()
        {
            return View(string.Empty);
        }

        public DataTable View(string SelectCommand)
        {
            string com = SelectCommand;
            if (com.Length == 0)
            {
                // This default sorts by ID then Code.
                com = "SELECT ID, Code, Description, Extra FROM Lists ORDER BY ID, Code";
            }
            // The table name must match the MappingName that Style sets, or the grid will not use
            // the style.
            sView = "Lists";

            SqlCeDataAdapter Adapter = new SqlCeDataAdapter(com, GlobalInfo.InfoDB.Connection);
            DataSet ds = new DataSet();
            Adapter.Fill(ds, sView);
            ds.Tables[0].DefaultView.AllowNew = false;
            return ds.Tables[sView];
        }

        /// <summary>
        /// Call View first; Style maps to the sView name that View sets.
        /// </summary>
        public DataGridTableStyle Style(Font f, DataGrid c)
        {
            DataGridTableStyle Style = new DataGridTableStyle();
            Style.MappingName = sView;
            // The 27 pixels are held back for the row header and separators before the rest of the
            // width is split.
            int csw = 27;  // column separator width
            DataGridColumnStyle DGCol = null;

            DGCol = new DataGridTextBoxColumn();
            DGCol.MappingName = "ID";
            DGCol.Width = 0;
            DGCol.HeaderText = " " + GlobalInfo.Translation.Translate("List") + " ";
            Style.GridColumnStyles.Add(DGCol);

            DGCol = new DataGridTextBoxColumn();
            DGCol.MappingName = "Code";
            DGCol.Width = 0;
            DGCol.HeaderText = "  " + GlobalInfo.Translation.Translate("Code");
            Style.GridColumnStyles.Add(DGCol);

            DGCol = new DataGridTextBoxColumn();
            DGCol.MappingName = "Description";
            DGCol.Width = 0;
            DGCol.HeaderText = GlobalInfo.Translation.Translate("Description");
            Style.GridColumnStyles.Add(DGCol);

            DGCol = new DataGridTextBoxColumn();
            DGCol.MappingName = "Extra";
            DGCol.Width = 0;
            DGCol.HeaderText = GlobalInfo.Translation.Translate("Extra");
            Style.GridColumnStyles.Add(DGCol);

            // Five equal shares, with Description taking two. For a 240 px grid: (240-27)/5 = 42,
            // so 42, 42, 84, 42.
            csw = (c.Width - csw) / 5;

            Style.GridColumnStyles["ID"].Width = csw;
            Style.GridColumnStyles["Code"].Width = csw;
            Style.GridColumnStyles["Description"].Width = csw * 2;
            Style.GridColumnStyles["Extra"].Width = csw;
            return Style;
        }

        public void CreateTable()
        {
            string Sql = "CREATE TABLE Lists (" +
                         "ID nvarchar (30) NOT NULL, " +
                         "Code nvarchar (50) NOT NULL, " +
                         "Description nvarchar (100), " +
                         "Extra nvarchar (50)" +
                         ")";
            cmd.CommandText = Sql;
            try
            {
                gmdlUtility.ExecuteNonQueryLocked(cmd, Sql);
            } //try
            catch
            {
                db.DisplayError("Lists");
            } //catch

            // The unique index on (ID, Code) is what makes Add fail on duplicates and why Replace
            // deletes first.
            Sql = "CREATE UNIQUE INDEX idx_Code ON Lists (ID, Code)";
            cmd.CommandText = Sql;
            try
            {
                gmdlUtility.ExecuteNonQueryLocked(cmd, Sql);
            } //try
            catch
            {
                db.DisplayError("Lists");
            } //catch
        }

        /// <summary>
        /// Builds the reusable insert statement; a false result leaves InsertCmd unusable for Add.
        /// </summary>
        public bool SetupInsertCmd()
        {
            SqlCeParameter P = null;
            try
            {
                InsertCmd = db.Connection.CreateCommand();
                InsertCmd.CommandText = "INSERT INTO Lists VALUES (@ID, @Code, @Description, @Extra)";

                P = new SqlCeParameter("@ID", SqlDbType.NVarChar);
                InsertCmd.Parameters.Add(P);

                P = new SqlCeParameter("@Code", SqlDbType.NVarChar);
                InsertCmd.Parameters.Add(P);

                P = new SqlCeParameter("@Description", SqlDbType.NVarChar);
                InsertCmd.Parameters.Add(P);

                P = new SqlCeParameter("@Extra", SqlDbType.NVarChar);
                InsertCmd.Parameters.Add(P);
                InsertCmd.Prepare();
            }
            catch
            {
                return false;
            }
            return true;
        }

        public bool DropTable()
        {
            return db.DropTable("Lists");
        }

        public void ClearTable()
        {
            db.ClearTable("Lists");
        }

        /// <summary>
        /// Called to ensure that the table exits in the database and is 
        /// set up to support all of the features required of it.
        /// </summary>
        /// <param name="dbClass">Database Class that is Application specific</param>
        public gclsLists(gclsDatabase dbClass)
        {
            db = dbClass;
            cmd = db.Command;

            //First time executed so table needs to be created
            if (!db.TableExists("Lists"))
            {
                CreateTable();
            } //if

            //Deal with migration
            if (db.ColumnExists("Lists", "Code", 30))
            {
                db.DropIndex("Lists", "idx_Code");
                // Widens the column after the index is dropped, since a column inside an index may
                // not be altered.
                db.Alter("Lists", "Code", 50);
                db.AddIndex("Lists", "idx_Code", "ID, Code");
            }

            if (db.ColumnExists("Lists", "Description", 50))
            {
                db.Alter("Lists", "Description", 100);
            }

            if (!db.ColumnExists("Lists", "Extra"))
            {
                db.Add("Lists", "Extra", 50);
            }

            // Runs after table creation and migration so the prepared statement matches the final
            // schema.
            SetupInsertCmd();
        }
    }
}
