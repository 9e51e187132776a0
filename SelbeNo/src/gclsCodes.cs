/*
 * Keeps a local Codes table that maps scan codes to stock codes, each with a quantity, a pack or
 * tare flag and a quantity prompt flag, and holds one current row in its fields. StartLookup opens
 * a reader on every row for a scan code and NextMatch steps through them, so one scan code can
 * resolve to several stock codes. CloseLookup ends that walk, and the plain Lookup calls it
 * straight away. Lookup with an item check walks the rows until GlobalInfo.Items accepts a stock
 * code. Add writes through a prepared insert command that the constructor sets up, and View and
 * Style feed a grid.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Windows.Forms;


namespace SelbeNo
{
    public class gclsCodes
    {
        // Codes variables and properties
        string sScanCode;
        public string ScanCode
        {
            get { return sScanCode; }
            set { sScanCode = value; }
        }

        string sStockCode;
        public string StockCode
        {
            get { return sStockCode; }
            set { sStockCode = value; }
        }

        int iQuantity;
        /// <summary>
        /// A stored quantity of 0 reads as 1 for a found row and as 0 otherwise, so a found code
        /// with Quantity 0 counts as one unit.
        /// </summary>
        public int Quantity
        {
            get
            {
                if (iQuantity == 0)
                {
                    if (bFound)
                        return 1;
                    else
                        return 0;
                }
                else
                    return iQuantity;
            }
            set { iQuantity = value; }
        }

        string sBoxFlag;
        public string BoxFlag
        {
            get { return sBoxFlag; }
            // Keeps only the first character, upper-cased, so "pack" becomes "P". An empty string
            // makes Substring throw ArgumentOutOfRangeException, and null throws
            // NullReferenceException. Clear sets the field directly and bypasses this setter.
            set { sBoxFlag = value.Substring(0, 1).ToUpper(); }
        }

        /// <summary>
        /// IgnoreBoxFlag forces this flag and the two below it to false without changing the stored
        /// flag.
        /// </summary>
        public bool BoxFlagSet
        {
            get
            {
                return IgnoreBoxFlag ? false : (sBoxFlag == "P" || sBoxFlag == "T");
            }
        }

        public bool BoxFlagPack
        {
            get
            {
                return IgnoreBoxFlag ? false : (sBoxFlag == "P");
            }
        }

        public bool BoxFlagTare
        {
            get
            {
                return IgnoreBoxFlag ? false : (sBoxFlag == "T");
            }
        }

        eQuantityFlag iQuantityFlag;
        public eQuantityFlag QuantityFlag
        {
            get { return iQuantityFlag; }
        }

        /// <summary>
        /// Matches "ask" in any letter case; every other value means do not ask, and null throws.
        /// </summary>
        public void setQuantityFlag(string vData)
        {
            if (vData.ToLower() == "ask")
            {
                iQuantityFlag = eQuantityFlag.eQuantityFlagAsk;
            }
            else
            {
                iQuantityFlag = eQuantityFlag.eQuantityFlagDontAsk;
            }
        }

        bool bFound;
        public bool Found
        {
            get { return bFound; }
        }

        /// <summary>
        /// Any value other than P or T, including empty, reads as Neither here, while View shows No
        /// for the same rows.
        /// </summary>
        public string BoxInfo
        {
            get
            {
                string info = null;
                switch (sBoxFlag)
                {
                    case "P":
                        info = "Pack";
                        break;
                    case "T":
                        info = "Tare";
                        break;
                    default:
                        info = "Neither";
                        break;
                }
                return info;
            }
        }

        // Various Isam Variables
        private SqlCeDataReader dr;
        private bool bEOF = false;
        private bool bActive = false;
        private string sView;
        private gclsDatabase db;
        private SqlCeCommand cmd;
        private int CmdResponse;
        private SqlCeCommand InsertCmd;

        /// <summary>
        /// Clear, StartLookup and NextMatch all reset this to false, so it must be set again after
        /// each lookup step.
        /// </summary>
        public bool IgnoreBoxFlag;

        // Clear Record Info
        public void Clear()
        {
            sScanCode = string.Empty;
            sStockCode = string.Empty;
            iQuantity = 0;
            sBoxFlag = string.Empty;
            iQuantityFlag = eQuantityFlag.eQuantityFlagDontAsk;
            bFound = false;
            IgnoreBoxFlag = false;
        }

        public int Count()
        {
            return Convert.ToInt32(gmdlUtility.ExecuteScalerLocked(cmd, "SELECT COUNT(*) FROM Codes"));
        }

        public void Replace()
        {
            try
            {
                // Removes every row for this scan code, whatever its stock code, before inserting.
                // A failed delete is ignored, and the result of Add is not returned.
                gmdlUtility.ExecuteNonQueryLocked(cmd, "DELETE FROM Codes WHERE ScanCode = '" + (sScanCode ?? string.Empty).Replace("'", "''") + "'");
            }
            catch
            {
            }

            Add();
        }

        public bool SetTransactionOn(bool on)
        {
            return gmdlUtility.utilSetTransaction(db.Connection, on);
        }

        /// <summary>
        /// Needs InsertCmd from SetupInsertCmd. Any exception returns false, including a second row
        /// with the same scan code and stock code under the unique index. The VALUES list names no
        /// columns, so it depends on the table keeping the column order from CreateTable.
        /// </summary>
        public bool Add()
        {
            InsertCmd.Parameters["@ScanCode"].Value = sScanCode;
            InsertCmd.Parameters["@StockCode"].Value = sStockCode;
            InsertCmd.Parameters["@Quantity"].Value = iQuantity;
            InsertCmd.Parameters["@BoxFlag"].Value = sBoxFlag;
            InsertCmd.Parameters["@QuantityFlag"].Value = (int)iQuantityFlag;

            try
            {
                CmdResponse = InsertCmd.ExecuteNonQuery();
            }
            catch (Exception QE)
            {
                string x = QE.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lookup but check for valid versions of StockCode
        /// </summary>
        /// <param name="Code">Code to lookup</param>
        /// <param name="CheckAgainstItems">True if we should check item is vaild, else false == MIMS S Style</param>
        /// <returns></returns>
        public bool Lookup(string Code, bool CheckAgainstItems)
        {
            if (!CheckAgainstItems)
            {
                return Lookup(Code);
            }

            // With no status object or an empty current status, the item check is skipped and the
            // first matching row is taken.
            if (GlobalInfo.Status == null)
            {
                return Lookup(Code);
            }

            if (string.IsNullOrEmpty(GlobalInfo.Status.Current))
            {
                return Lookup(Code);
            }

            // NotFound becomes true when GlobalInfo.Items.LookUp accepts the current StockCode,
            // which ends the walk with that row held in the fields. If no row passes, NextMatch
            // reaches the end, bFound turns false and the method returns false.
            bool NotFound = false;

            bFound = StartLookup(Code);
            while (bFound && !NotFound)
            {
                NotFound = GlobalInfo.Items.LookUp(StockCode);
                GlobalInfo.Items.CloseLookup();
                if (!NotFound)  // Move on to next match
                {
                    NextMatch();
                }
            }

            CloseLookup();

            return NotFound;
        }
        /// <summary>
        /// Opens and closes the reader at once, so only the first row for the scan code is read.
        /// </summary>
        public bool Lookup(string Code)
        {
            bFound = StartLookup(Code);
            CloseLookup();
            return bFound;
        }

        /// <summary>
        /// Closes any reader still open before it queries. On success the reader stays open on the
        /// first row so NextMatch can continue, and the caller must finish with CloseLookup or by
        /// reading to the end. When there are no rows, the fields are cleared and false is
        /// returned.
        /// </summary>
        public bool StartLookup(string Code)
        {
            IgnoreBoxFlag = false;

            CloseLookup();
            dr = gmdlUtility.ExecuteReaderLocked(cmd, "SELECT * FROM Codes WHERE ScanCode = '" + (Code ?? string.Empty).Replace("'", "''") + "'");
            bActive = true;
            bEOF = !dr.Read();
            if (bEOF)
            {
                CloseLookup();
                Clear();
                return false;
            }

            ReadValues();
            return true;
        }

        /// <summary>
        /// Returns an empty string when no walk is open or the walk has already ended. At the last
        /// row it closes the reader and sets Found to false. Check Found, because the returned
        /// stock code belongs to a new row only when Found is true.
        /// </summary>
        public string NextMatch()
        {
            IgnoreBoxFlag = false;

            if (!bActive || bEOF)
            {
                // bActive and bEOF verify that User has been running NextMatch
                bFound = false;
                return string.Empty;
            }

            bEOF = !dr.Read();
            if (bEOF)
            {
                CloseLookup();
                bFound = false;
            }
            else
            {
                ReadValues();
                bFound = true;
            }

            return sStockCode;
        }

        public bool EOF
        {
            get { return bEOF; }
        }

        /// <summary>
        /// Can be called more than once, since it closes the reader only while one is open. Setting
        /// bEOF makes later NextMatch calls return an empty string.
        /// </summary>
        public void CloseLookup()
        {
            if (bActive)
            {
                dr.Close();
            }
            bActive = false;
            bEOF = true;
        }


        void ReadValues()
        {
            sScanCode = dr["ScanCode"].ToString();
            sStockCode = dr["StockCode"].ToString();
            // Convert.ToInt32 throws on a null Quantity or QuantityFlag, and the schema allows
            // both.
            iQuantity = Convert.ToInt32(dr["Quantity"]);
            sBoxFlag = dr["BoxFlag"].ToString();
            iQuantityFlag = (eQuantityFlag)Convert.ToInt32(dr["QuantityFlag"]);
        }

        public string ViewName { get { return sView; } }

        public DataTable View(int SortCol, bool SortAsc)
        {
            string queryString = "SELECT ScanCode,";
            // For numeric inventory keys only the displayed part of the stock code is selected.
            // With Display 6, the column becomes GlobalInfo.SubString(StockCode,10,6), aliased as
            // StockCode.
            if (GlobalInfo.Info.InvKey.Key == gclsInfo.eKey.Numeric)
                queryString += GlobalInfo.SubString + "(StockCode,"
                            + (16 - GlobalInfo.Info.InvKey.Display).ToString() + "," + GlobalInfo.Info.InvKey.Display.ToString()
                            + ") as  StockCode";
            else
                queryString += "StockCode";

            queryString += ", Quantity, BoxFlag FROM Codes ORDER BY ";
            // SortCol 0 to 3 maps to the grid columns; any other value sorts by ScanCode.
            switch (SortCol)
            {
                case 0:
                    queryString += "ScanCode";
                    break;
                case 1:
                    queryString += "StockCode";
                    break;
                case 2:
                    queryString += "Quantity";
                    break;
                case 3:
                    queryString += "BoxFlag";
                    break;
                default:
                    queryString += "ScanCode";
                    break;
            }

            if (!SortAsc)
            {
                queryString += " DESC";
            }

            return View(queryString);
        }

        public DataTable View()
        {
            return View(string.Empty);
        }

        public DataTable View(string SelectCommand)
        {
            string queryString = SelectCommand;
            if (queryString.Length == 0)
            {
                queryString = "SELECT ScanCode, StockCode, Quantity, BoxFlag FROM Codes ORDER BY ScanCode";
            }

            sView = "Codes";
            SqlCeDataAdapter da = new SqlCeDataAdapter(queryString, GlobalInfo.InfoDB.Connection);
            DataSet ds = new DataSet();
            da.Fill(ds, sView);
            ds.Tables[0].DefaultView.AllowNew = false;

            int rows = ds.Tables[0].Rows.Count;

            // Replaces the fourth column, which is BoxFlag in both queries built here, with Pack,
            // Tare or No. A custom SelectCommand must therefore keep BoxFlag in that position.
            for (int i = 0; i <= (rows - 1); i++)
            {
                if (ds.Tables[0].Rows[i][3].ToString() == "P")
                {
                    ds.Tables[0].Rows[i][3] = "Pack";
                }
                else if (ds.Tables[0].Rows[i][3].ToString() == "T")
                {
                    ds.Tables[0].Rows[i][3] = "Tare";
                }
                else
                {
                    ds.Tables[0].Rows[i][3] = "No";
                }
            }

            return ds.Tables[sView];
        }

        /// <summary>
        /// Sizes Quantity and BoxFlag to their measured text in font f and adds both widths to a
        /// 27-pixel reserve. The remaining width is split between ScanCode and StockCode, so a
        /// 240-wide grid with widths 30 and 60 gives (240 - 117) / 2 = 61 each. MappingName comes
        /// from sView, so View must run first.
        /// </summary>
        public DataGridTableStyle Style(Font f, DataGrid c)
        {
            DataGridTableStyle rval = new DataGridTableStyle { };
            rval.MappingName = this.sView;

            int ScanWidth = 27;
            DataGridColumnStyle aCol = null;

            aCol = new DataGridTextBoxColumn();
            aCol.MappingName = "ScanCode";
            aCol.Width = 0;
            aCol.HeaderText = " Code ";
            rval.GridColumnStyles.Add(aCol);

            aCol = new DataGridTextBoxColumn();
            aCol.MappingName = "StockCode";
            aCol.Width = 0;
            aCol.HeaderText = "  Stock Code";
            rval.GridColumnStyles.Add(aCol);

            aCol = new DataGridTextBoxColumn();
            aCol.MappingName = "Quantity";
            aCol.Width = (int)c.CreateGraphics().MeasureString(" Qty  ", f).Width;
            ScanWidth += aCol.Width;
            aCol.HeaderText = " Qty";
            rval.GridColumnStyles.Add(aCol);

            aCol = new DataGridTextBoxColumn();
            aCol.MappingName = "BoxFlag";
            aCol.Width = (int)c.CreateGraphics().MeasureString("Tare/Pack", f).Width;
            ScanWidth += aCol.Width;
            aCol.HeaderText = "Tare/Pack";
            rval.GridColumnStyles.Add(aCol);

            ScanWidth = (c.Width - ScanWidth) / 2;
            rval.GridColumnStyles["ScanCode"].Width = ScanWidth;
            rval.GridColumnStyles["StockCode"].Width = ScanWidth;

            return rval;
        }

        public void CreateTable()
        {
            string queryString = "CREATE TABLE Codes (ScanCode nvarchar (30) NOT NULL, StockCode nvarchar (30) NOT NULL, Quantity int, BoxFlag nvarchar (1), QuantityFlag int)";
            cmd.CommandText = queryString;

            try
            {
                gmdlUtility.ExecuteNonQueryLocked(cmd, queryString);
            }
            catch
            {
                db.DisplayError("Codes");
            }

            // The unique index covers the scan code and stock code pair, so one scan code can map
            // to several stock codes, which StartLookup and NextMatch walk through.
            queryString = "CREATE UNIQUE INDEX idx_ScanCode ON Codes (ScanCode, StockCode)";
            cmd.CommandText = queryString;

            try
            {
                gmdlUtility.ExecuteNonQueryLocked(cmd, queryString);
            }
            catch
            {
                db.DisplayError("Codes");
            }
        }
        /// <summary>
        /// Builds a prepared insert with five typed parameters on the database connection, and
        /// returns false if any step throws.
        /// </summary>
        public bool SetupInsertCmd()
        {
            SqlCeParameter param = null;
            try
            {
                InsertCmd = db.Connection.CreateCommand();
                InsertCmd.CommandText = "INSERT INTO Codes VALUES (@ScanCode, @StockCode, @Quantity, @BoxFlag, @QuantityFlag)";

                param = new SqlCeParameter("@ScanCode", SqlDbType.NVarChar);
                InsertCmd.Parameters.Add(param);

                param = new SqlCeParameter("@StockCode", SqlDbType.NVarChar);
                InsertCmd.Parameters.Add(param);

                param = new SqlCeParameter("@Quantity", SqlDbType.Int);
                InsertCmd.Parameters.Add(param);

                param = new SqlCeParameter("@BoxFlag", SqlDbType.NVarChar);
                InsertCmd.Parameters.Add(param);

                param = new SqlCeParameter("@QuantityFlag", SqlDbType.Int);
                InsertCmd.Parameters.Add(param);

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
            return db.DropTable("Codes");
        }

        public void ClearTable()
        {
            db.ClearTable("Codes");
        }

        /// <summary>
        /// Stored as an int in the QuantityFlag column.
        /// </summary>
        public enum eQuantityFlag : int
        {
            eQuantityFlagDontAsk = 0,
            eQuantityFlagAsk = 1
        }

        // Init Routine
        public gclsCodes(gclsDatabase dbClass)
        {
            // Creates the table only when it is missing and reads no row count, then prepares the
            // insert command that Add needs.
            db = dbClass;
            cmd = db.Command;

            if (!db.TableExists("Codes"))
            {
                CreateTable();
            }

            SetupInsertCmd();
        }
    }
}
