/*
 * Keeps the StockCodes table of the local SQL Server Compact database, with a one-row buffer of
 * public fields on top of it. The constructor creates the table and its index when they are
 * missing, or counts the rows, then clears the buffer. The Set methods turn the server's text into
 * the enum fields. Add and Replace write the buffer as a row, and Lookup and LookupOrRetrieve read
 * a row into it. The unit conversions and QuantityToString work on whatever row the buffer holds,
 * so a lookup must come first.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Windows.Forms;

namespace SelbeNo
{
    /// <summary>
    /// Stock code table access in the Info database, filled from the server's stock list
    /// (gmdlStockCodes): the public fields hold the last row read by Lookup, or the row being
    /// built for Add and Replace. Quantities of the alternate (AUOM), other (OUOM) and M units
    /// are the conversion factors to the stocking unit (UOM), multiplied or divided as their
    /// Multiply flag says.
    /// </summary>
    public class gclsStockCodes
    {
        /// <summary>
        /// Stored as its int value in the Serials column and cast back by Lookup, so the numbers
        /// must not change while rows exist.
        /// </summary>
        public enum eSerials
        {
            None = 0,
            Manual = 1,
            Batch = 2
        }

        public enum eLots
        {
            NotTraceable = 0,
            Traceable = 1
        }

        public enum eYesNo
        {
            No = 0,
            Yes = 1
        }

        public enum eInspection
        {
            No = 0,
            Yes = 1
        }

        // Stock code variables
        public string StockCode;
        public string Description;
        public string LongDesc;
        public eSerials Serials;
        public eLots Lots;
        public eInspection Inspection;
        public string UOM;
        public string AUOM;
        public string OUOM;
        public string MUOM;
        /// <summary>
        /// Factor between one AUOM and the stocking unit. A factor of 0 means no factor, and
        /// conversions then treat AUOM like the stocking unit.
        /// </summary>
        public decimal AUOMQuantity;
        public decimal OUOMQuantity;
        public decimal MUOMQuantity;
        /// <summary>
        /// True multiplies by the factor on the way to the stocking unit, and false divides; Clear
        /// sets all three flags to true.
        /// </summary>
        public bool AUOMMultiply;
        public bool OUOMMultiply;
        public bool MUOMMultiply;
        public int ScanQuantity;
        public int CtnQuantity;
        public int PltQuantity;
        public eYesNo ECC;
        public eYesNo LPRequired;
        public int LPStdQty;
        public string WarehouseToUse;
        /// <summary>
        /// Number of digits after the point used by QuantityToString; stored as smallint.
        /// </summary>
        public int Decimals;

        /// <summary>
        /// Row count held in memory. Count sets it, a successful Add raises it, Replace's delete
        /// lowers it, and ClearTable and DropTable zero it. Nothing else re-reads the table.
        /// </summary>
        int iCount;

        /// <summary>
        /// cmd is the database's shared command, used only through the gmdlUtility locked helpers
        /// for Count and CreateTable. Add, Replace and Lookup make their own commands on
        /// db.Connection.
        /// </summary>
        gclsDatabase db;
        SqlCeCommand cmd;

        /// <summary>
        /// True once Count, Add or the constructor has seen at least one row.
        /// </summary>
        public bool Loaded
        {
            get { return iCount > 0; }
        }

        /// <summary>
        /// The StockDesc setting: "None" shows no description beside a stock code, "Long" shows
        /// the long description.
        /// </summary>
        public string ShowDesc
        {
            // Read from the settings on every access, so a change takes effect at once.
            get { return GlobalInfo.Info.FindInfoString("StockDesc"); }
        }

        public string DescriptionDisplay
        {
            // The comparison is exact and case-sensitive: only "Long" picks LongDesc, and every
            // other setting gives Description.
            get { return ShowDesc == "Long" ? LongDesc : Description; }
        }

        #region Setters from the server's text
        /// <summary>
        /// "Batch" or "Manual" in any case; anything else means no serials.
        /// </summary>
        public void SetSerials(string value)
        {
            // A null value throws here; the match is made on the lower-cased text.
            switch (value.ToLower())
            {
                case "batch":
                    Serials = eSerials.Batch;
                    break;
                case "manual":
                    Serials = eSerials.Manual;
                    break;
                default:
                    Serials = eSerials.None;
                    break;
            }
        }

        public void SetLots(string value)
        {
            // Whatever GlobalInfo.Info.CheckYes accepts as yes makes the code traceable; every
            // other text leaves it not traceable.
            Lots = GlobalInfo.Info.CheckYes(value) ? eLots.Traceable : eLots.NotTraceable;
        }

        public void SetInspection(string value)
        {
            Inspection = GlobalInfo.Info.CheckYes(value) ? eInspection.Yes : eInspection.No;
        }

        public void SetECC(string value)
        {
            ECC = GlobalInfo.Info.CheckYes(value) ? eYesNo.Yes : eYesNo.No;
        }

        public void SetLPRequired(string value)
        {
            LPRequired = GlobalInfo.Info.CheckYes(value) ? eYesNo.Yes : eYesNo.No;
        }
        #endregion

        // Clear Record Info
        public void Clear()
        {
            // Zero factors with Multiply true make every unit convert one to one until a row is
            // read or filled in.
            StockCode = string.Empty;
            Description = string.Empty;
            LongDesc = string.Empty;
            Serials = eSerials.None;
            Lots = eLots.NotTraceable;
            Inspection = eInspection.No;
            UOM = string.Empty;
            AUOM = string.Empty;
            OUOM = string.Empty;
            MUOM = string.Empty;
            AUOMQuantity = 0;
            OUOMQuantity = 0;
            MUOMQuantity = 0;
            AUOMMultiply = true;
            OUOMMultiply = true;
            MUOMMultiply = true;
            ScanQuantity = 0;
            CtnQuantity = 0;
            PltQuantity = 0;
            ECC = eYesNo.No;
            LPRequired = eYesNo.No;
            LPStdQty = 0;
            WarehouseToUse = string.Empty;
            Decimals = 0;
        }

        public int Count()
        {
            // Also refreshes iCount, so Loaded follows the table again after rows were written
            // elsewhere.
            iCount = Convert.ToInt32(gmdlUtility.ExecuteScalerLocked(cmd, "SELECT COUNT(*) FROM StockCodes"));
            return iCount;
        }

        public bool SetTransactionOn(bool on)
        {
            return gmdlUtility.utilSetTransaction(db.Connection, on);
        }

        public bool Add()
        {
            // Writes the buffer as a new row without looking for an existing one. The index on
            // StockCode is not unique, so adding a code twice stores two rows; Replace is the call
            // that avoids this. Enum fields go in as their int values.
            SqlCeCommand InsertCmd = db.Connection.CreateCommand();
            InsertCmd.CommandText = "INSERT INTO StockCodes (StockCode, Description, LongDesc, Serials, Lots, Inspection, UOM, AUOM, OUOM, MUOM, " +
                "AUOMQuantity, OUOMQuantity, MUOMQuantity, AUOMMultiply, OUOMMultiply, MUOMMultiply, ScanQuantity, CtnQuantity, PltQuantity, " +
                "ECC, LPRequired, LPStdQty, WarehouseToUse, Decimals) VALUES (@StockCode, @Description, @LongDesc, @Serials, @Lots, @Inspection, " +
                "@UOM, @AUOM, @OUOM, @MUOM, @AUOMQuantity, @OUOMQuantity, @MUOMQuantity, @AUOMMultiply, @OUOMMultiply, @MUOMMultiply, " +
                "@ScanQuantity, @CtnQuantity, @PltQuantity, @ECC, @LPRequired, @LPStdQty, @WarehouseToUse, @Decimals)";
            InsertCmd.Parameters.AddWithValue("@StockCode", StockCode);
            InsertCmd.Parameters.AddWithValue("@Description", Description);
            InsertCmd.Parameters.AddWithValue("@LongDesc", LongDesc);
            InsertCmd.Parameters.AddWithValue("@Serials", (int)Serials);
            InsertCmd.Parameters.AddWithValue("@Lots", (int)Lots);
            InsertCmd.Parameters.AddWithValue("@Inspection", (int)Inspection);
            InsertCmd.Parameters.AddWithValue("@UOM", UOM);
            InsertCmd.Parameters.AddWithValue("@AUOM", AUOM);
            InsertCmd.Parameters.AddWithValue("@OUOM", OUOM);
            InsertCmd.Parameters.AddWithValue("@MUOM", MUOM);
            InsertCmd.Parameters.AddWithValue("@AUOMQuantity", AUOMQuantity);
            InsertCmd.Parameters.AddWithValue("@OUOMQuantity", OUOMQuantity);
            InsertCmd.Parameters.AddWithValue("@MUOMQuantity", MUOMQuantity);
            InsertCmd.Parameters.AddWithValue("@AUOMMultiply", AUOMMultiply);
            InsertCmd.Parameters.AddWithValue("@OUOMMultiply", OUOMMultiply);
            InsertCmd.Parameters.AddWithValue("@MUOMMultiply", MUOMMultiply);
            InsertCmd.Parameters.AddWithValue("@ScanQuantity", ScanQuantity);
            InsertCmd.Parameters.AddWithValue("@CtnQuantity", CtnQuantity);
            InsertCmd.Parameters.AddWithValue("@PltQuantity", PltQuantity);
            InsertCmd.Parameters.AddWithValue("@ECC", (int)ECC);
            InsertCmd.Parameters.AddWithValue("@LPRequired", (int)LPRequired);
            InsertCmd.Parameters.AddWithValue("@LPStdQty", LPStdQty);
            InsertCmd.Parameters.AddWithValue("@WarehouseToUse", WarehouseToUse);
            InsertCmd.Parameters.AddWithValue("@Decimals", Decimals);
            try
            {
                InsertCmd.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
                // A failing insert is reported through db.DisplayError and gives false, leaving
                // iCount as it was.
                db.DisplayError("Info.StockCodes", InsertCmd.CommandText, ex.Message);
                return false;
            }
            iCount += 1;
            return true;
        }

        /// <summary>
        /// Adds the row in place of any row already held for the stock code.
        /// </summary>
        public bool Replace()
        {
            // Removes every row held for the code, not just one, and takes the number removed off
            // iCount. For example, with two rows for the code and iCount 10, the delete leaves 8
            // and the Add makes 9. If the Add then fails, the old rows stay deleted and false is
            // returned.
            SqlCeCommand DeleteCmd = db.Connection.CreateCommand();
            DeleteCmd.CommandText = "DELETE FROM StockCodes WHERE StockCode=@StockCode";
            DeleteCmd.Parameters.AddWithValue("@StockCode", StockCode);
            iCount -= DeleteCmd.ExecuteNonQuery();
            return Add();
        }

        /// <summary>
        /// Reads the stock code's row into the fields; an unknown code clears them.
        /// </summary>
        public bool Lookup(string Code)
        {
            // StockCode is not unique, so when a code has several rows, only the first one the
            // reader returns is copied.
            SqlCeCommand LookupCmd = db.Connection.CreateCommand();
            LookupCmd.CommandText = "SELECT * FROM StockCodes WHERE StockCode=@StockCode";
            LookupCmd.Parameters.AddWithValue("@StockCode", Code);
            SqlCeDataReader dr = LookupCmd.ExecuteReader();

            bool rval = dr.Read();
            if (rval)
            {
                StockCode = dr["StockCode"].ToString();
                Description = dr["Description"].ToString();
                LongDesc = dr["LongDesc"].ToString();
                Serials = (eSerials)Convert.ToInt32(dr["Serials"]);
                Lots = (eLots)Convert.ToInt32(dr["Lots"]);
                Inspection = (eInspection)Convert.ToInt32(dr["Inspection"]);
                UOM = dr["UOM"].ToString();
                AUOM = dr["AUOM"].ToString();
                OUOM = dr["OUOM"].ToString();
                MUOM = dr["MUOM"].ToString();
                AUOMQuantity = Convert.ToDecimal(dr["AUOMQuantity"]);
                OUOMQuantity = Convert.ToDecimal(dr["OUOMQuantity"]);
                MUOMQuantity = Convert.ToDecimal(dr["MUOMQuantity"]);
                AUOMMultiply = Convert.ToBoolean(dr["AUOMMultiply"]);
                OUOMMultiply = Convert.ToBoolean(dr["OUOMMultiply"]);
                MUOMMultiply = Convert.ToBoolean(dr["MUOMMultiply"]);
                ScanQuantity = Convert.ToInt32(dr["ScanQuantity"]);
                CtnQuantity = Convert.ToInt32(dr["CtnQuantity"]);
                PltQuantity = Convert.ToInt32(dr["PltQuantity"]);
                ECC = (eYesNo)Convert.ToInt32(dr["ECC"]);
                LPRequired = (eYesNo)Convert.ToInt32(dr["LPRequired"]);
                LPStdQty = Convert.ToInt32(dr["LPStdQty"]);
                WarehouseToUse = dr["WarehouseToUse"].ToString();
                Decimals = Convert.ToInt32(dr["Decimals"]);
            }
            else
            {
                // Clearing on a miss keeps the fields from still describing the previously read
                // code.
                Clear();
            }
            dr.Close();

            return rval;
        }

        /// <summary>
        /// Looks up the code in the box; when it is not held and the StockTable setting is Query,
        /// fetches it from the server and refreshes the box's description and unit.
        /// </summary>
        public bool LookupOrRetrieve(myControls.StockTextBox StockBox)
        {
            // The local table is tried first. The server is asked only when the code is missing
            // and the StockTable setting is Query. In that case the fields are filled only by the
            // second Lookup, and UpdateSecondary runs after it whether or not the code was found.
            if (Lookup(StockBox.Text)) return true;
            if (GlobalInfo.Info.StockTable != gclsInfo.eStockTable.Query) return false;
            if (!gmdlStockCodes.RetrieveOneCode(StockBox.Text)) return false;
            bool rval = Lookup(StockBox.Text);
            StockBox.UpdateSecondary();
            return rval;
        }

        #region Units of measure
        /// <summary>
        /// The unit's code for the current stock code; None means the stocking unit.
        /// </summary>
        private string UOMCode(gclsInfo.eUOM Unit)
        {
            // Every value other than Alternate and Other, None included, maps to the stocking
            // unit, so the M unit cannot be reached through this mapping.
            switch (Unit)
            {
                case gclsInfo.eUOM.Alternate:
                    return AUOM;
                case gclsInfo.eUOM.Other:
                    return OUOM;
                default:
                    return UOM;
            }
        }

        /// <summary>
        /// Stocking units in Quantity of the unit: e.g. AUOM "CTN" with AUOMQuantity 12 and
        /// AUOMMultiply makes 2 CTN 24 stocking units. A unit that is not one of the stock code's
        /// (or has no factor) is taken as the stocking unit.
        /// </summary>
        private decimal ToStocking(decimal Quantity, string Unit)
        {
            // Units are compared as exact strings, and UOM is tested first, so a unit code equal
            // to UOM is never converted. Dividing example: AUOM "G" with AUOMQuantity 1000 and
            // AUOMMultiply false turns 500 G into 0.5 stocking units.
            if (Unit == UOM) return Quantity;
            if (Unit == AUOM && AUOMQuantity != 0) return AUOMMultiply ? Quantity * AUOMQuantity : Quantity / AUOMQuantity;
            if (Unit == OUOM && OUOMQuantity != 0) return OUOMMultiply ? Quantity * OUOMQuantity : Quantity / OUOMQuantity;
            if (Unit == MUOM && MUOMQuantity != 0) return MUOMMultiply ? Quantity * MUOMQuantity : Quantity / MUOMQuantity;
            return Quantity;
        }

        private decimal FromStocking(decimal Quantity, string Unit)
        {
            // The inverse of ToStocking, where a Multiply unit divides. For example, 24 stocking
            // units with AUOM "CTN", factor 12 and Multiply give 2 CTN. A unit that is not the
            // row's, or has no factor, comes back unchanged.
            if (Unit == UOM) return Quantity;
            if (Unit == AUOM && AUOMQuantity != 0) return AUOMMultiply ? Quantity / AUOMQuantity : Quantity * AUOMQuantity;
            if (Unit == OUOM && OUOMQuantity != 0) return OUOMMultiply ? Quantity / OUOMQuantity : Quantity * OUOMQuantity;
            if (Unit == MUOM && MUOMQuantity != 0) return MUOMMultiply ? Quantity / MUOMQuantity : Quantity * MUOMQuantity;
            return Quantity;
        }

        public decimal ConvertUOM(decimal Quantity, gclsInfo.eUOM FromUOM, gclsInfo.eUOM ToUOM)
        {
            // Both units are turned into the current row's codes by UOMCode before converting.
            return ConvertUOM(Quantity, UOMCode(FromUOM), UOMCode(ToUOM));
        }

        /// <summary>
        /// Converts between two of the current stock code's units, by way of the stocking unit.
        /// </summary>
        public decimal ConvertUOM(decimal Quantity, string FromUOM, string ToUOM)
        {
            // Equal codes come back untouched. Example: AUOM CTN with factor 12 and Multiply, and
            // OUOM BOX with factor 4 and Multiply. Converting 2 CTN gives 24 stocking units, then
            // 24 / 4 = 6 BOX.
            if (FromUOM == ToUOM) return Quantity;
            return FromStocking(ToStocking(Quantity, FromUOM), ToUOM);
        }

        /// <summary>
        /// Converts a quantity in the given unit to the stocking unit.
        /// </summary>
        public decimal ConvertUOM(decimal Quantity, string FromUOM)
        {
            return ConvertUOM(Quantity, FromUOM, UOM);
        }

        public decimal CartonQty()
        {
            return CtnQuantity;
        }

        /// <summary>
        /// The quantity with the stock code's number of decimals, e.g. 2.5 with 3 decimals gives
        /// "2.500".
        /// </summary>
        public string QuantityToString(decimal Quantity)
        {
            // The value is rounded to Decimals places; with 0, no decimal point is written.
            return Quantity.ToString("F" + Decimals.ToString());
        }
        #endregion

        #region View
        /// <summary>
        /// Set by every View call. Style reads it, so a View call must come before Style.
        /// </summary>
        public string ViewName { get; private set; }

        public DataTable View()
        {
            return View("SELECT StockCode, Description FROM StockCodes");
        }

        /// <summary>
        /// SortCol 0 sorts by stock code, any other value by description.
        /// </summary>
        public DataTable View(int SortCol, bool SortAsc)
        {
            // The ORDER BY is added by gclsWarehouses.CodeOrder, with StockCode as the code
            // column.
            return View(gclsWarehouses.CodeOrder("SELECT StockCode, Description FROM StockCodes", "StockCode", SortCol, SortAsc));
        }

        private DataTable View(string queryString)
        {
            ViewName = "StockCodes";
            return gclsWarehouses.CodeView(db, queryString, ViewName);
        }

        public DataGridTableStyle Style(Font f, DataGrid c)
        {
            // Built by gclsWarehouses.CodeStyle for the last view, with " Stock Code " as the code
            // column's header.
            return gclsWarehouses.CodeStyle(ViewName, "StockCode", " Stock Code ", c);
        }
        #endregion

        #region Table
        public void CreateTable()
        {
            // Column sizes bound what Add can store: codes up to 30 characters, descriptions up to
            // 50 and 100, and unit and warehouse codes up to 10. The three factors keep six
            // decimal places. Enum fields are int columns, and Decimals is a smallint.
            string queryString = "CREATE TABLE StockCodes (StockCode nvarchar (30), Description nvarchar (50), LongDesc nvarchar (100), " +
                "Serials int, Lots int, Inspection int, UOM nvarchar (10), AUOM nvarchar (10), OUOM nvarchar (10), MUOM nvarchar (10), " +
                "AUOMQuantity numeric(18,6), OUOMQuantity numeric(18,6), MUOMQuantity numeric(18,6), AUOMMultiply bit, OUOMMultiply bit, MUOMMultiply bit, " +
                "ScanQuantity int, CtnQuantity int, PltQuantity int, ECC int, LPRequired int, LPStdQty int, WarehouseToUse nvarchar (10), Decimals smallint)";
            try
            {
                gmdlUtility.ExecuteNonQueryLocked(cmd, queryString);
                // Plain index for Lookup and Replace, which search by StockCode; it does not stop
                // duplicates.
                gmdlUtility.ExecuteNonQueryLocked(cmd, "CREATE INDEX idx_StockCode ON StockCodes (StockCode)");
            }
            catch (System.Exception ex)
            {
                // A failure is reported, not thrown. If the table statement fails, the index
                // statement is skipped.
                db.DisplayError("Info.StockCodes", queryString, ex.Message);
            }
        }

        public bool DropTable()
        {
            // iCount is zeroed before the drop, whatever DropTable reports.
            iCount = 0;
            return db.DropTable("StockCodes");
        }

        public void ClearTable()
        {
            db.ClearTable("StockCodes");
            // Zeroing after the clear makes Loaded false.
            iCount = 0;
        }
        #endregion

        /// <summary>
        /// db and cmd are set first because CreateTable and Count run through them. A new table
        /// leaves iCount 0 and Loaded false until rows are added. Clear runs last, so the fields
        /// start empty with Multiply true.
        /// </summary>
        public gclsStockCodes(gclsDatabase dbClass)
        {
            db = dbClass;
            cmd = db.Command;

            if (!db.TableExists("StockCodes"))
            {
                CreateTable();
            }
            else
            {
                Count();
            }
            Clear();
        }
    }
}
