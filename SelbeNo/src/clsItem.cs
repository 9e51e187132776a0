/*
 * Keeps the Items table of a local SQL Server Compact database, which holds the expected, counted
 * and scanned quantities per line of the ticket named by GlobalInfo.Status.Current, and lets one
 * instance act as the loaded row, whose fields mirror a single record. Lookups open a forward-only
 * reader in StartLookup and load the first row into the fields. Callers then step with NextMatch
 * until EOF and finish with CloseLookup, while ReadItem and SetInfo load one row by its Item
 * number. Count and expected changes read the stored value, add to it and write it back by ticket
 * and Item, and UpdateCounted also stores the CountedFlag that picks row colours. ItemView builds
 * a SELECT from the configured column and sort positions, fills a DataSet and rewrites each row's
 * quantity text before ItemsStyle builds the matching DataGrid style, and the constructor creates
 * or widens the table so older databases keep working.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Data;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using System.Collections.Generic;

namespace SelbeNo
{
    public class clsItem
    {
        /// <summary>
        /// Stored as an int in the Serials column, read back by SetFields with a cast and written
        /// by Add with an int cast. SetSerials maps text to these values.
        /// </summary>
        public enum eSerialType
        {
            None = 0,
            Manual = 1,
            Batch = 2
        }

        /// <summary>
        /// Stored in the CountedFlag smallint column. UpdateCounted writes Partial, Zero or
        /// Counted, ClearItem and ClearCounted write 0 (UnCounted), getCountedColor maps each value
        /// to a row colour, and ItemView hides Zero rows (3) unless completed or history rows are
        /// wanted.
        /// </summary>
        private enum eCountedFlag
        {
            UnCounted = 0,
            Partial = 1,
            Counted = 2,
            Zero = 3
        }

        /// <summary>
        /// Column alias produced by the self-join in ItemView; ReformatViewRow reads it to put a
        /// stock code in front of a kit child's displayed stock code.
        /// </summary>
        private const string KitChildFlag = "ParentCode";

        /// <summary>
        /// Every statement goes through this object, and callers check db.Exception after each call
        /// before they use the result.
        /// </summary>
        private gclsDatabase db;
        /// <summary>
        /// Shared scratch value, overwritten by each scalar count or affected-row count, so read it
        /// only straight after the call that set it.
        /// </summary>
        private int CmdInteger;

        /// <summary>
        /// Creates the table when it is missing, then adds or widens any column an older table
        /// lacks. A table made by CreateTable already has every column, so the checks that follow
        /// find nothing to do.
        /// </summary>
        public clsItem(gclsDatabase dbClass)
        {
            db = dbClass;
            if (!db.TableExists("Items"))
            {
                CreateTable();
            }
            //  Upgrade older tables with the newer columns
            if (!db.ColumnExists("Items", "CatchWeight"))
            {
                // The new column is set to 0 for existing rows because SetFields passes it to
                // Convert.ToInt32, which throws on DBNull.
                db.ExecuteNonQuery("ALTER TABLE Items ADD CatchWeight smallint");
                db.ExecuteNonQuery("UPDATE Items SET CatchWeight=0");
            }
            // A PackQty still typed as int is changed to precision 18 and scale 6, the
            // numeric(18,6) that CreateTable uses, so fractional pack sizes can be stored.
            if (db.ColumnExists("Items", "PackQty", "int"))
            {
                db.Alter("Items", "PackQty", 18, 6);
            }
            if (!db.ColumnExists("Items", "Parent"))
            {
                db.Add("Items", "Parent", -1);
            }
            if (!db.ColumnExists("Items", "ParentLine"))
            {
                // Filled with 0 for the same reason as CatchWeight: SetFields converts ParentLine
                // with Convert.ToInt32, which throws on DBNull.
                db.ExecuteNonQuery("ALTER TABLE Items ADD ParentLine smallint");
                db.ExecuteNonQuery("UPDATE Items SET ParentLine=0");
            }
            if (!db.ColumnExists("Items", "QuantityPer"))
            {
                // Precision 18 and scale 6 match the numeric(18,6) columns that CreateTable
                // declares.
                db.Add("Items", "QuantityPer", 18, 6);
            }
            if (!db.ColumnExists("Items", "KitCounted"))
            {
                db.Add("Items", "KitCounted", 18, 6);
            }
            if (!db.ColumnExists("Items", "Kit"))
            {
                db.Add("Items", "Kit", -1);
            }
            if (!db.ColumnExists("Items", "CountedFlag"))
            {
                db.Add("Items", "CountedFlag", -2);
            }
        }

        private string sID;
        public string ID
        {
            get { return sID; }
            set { sID = value; }
        }
        private string sExtra;
        public string Extra
        {
            get { return sExtra; }
            set { sExtra = value; }
        }
        private string sStockCode;
        public string StockCode
        {
            get { return sStockCode; }
            set { sStockCode = value; }
        }
        private string sUOM;
        public string UOM
        {
            get { return sUOM; }
            set { sUOM = value; }
        }
        private string sWarehouse;
        public string Warehouse
        {
            get { return sWarehouse; }
            set { sWarehouse = value; }
        }
        private int iLine;
        public int Line
        {
            get { return iLine; }
            set { iLine = value; }
        }
        private int iItem;
        public int Item
        {
            get { return iItem; }
            set { iItem = value; }
        }
        private decimal dExpected;
        public decimal Expected
        {
            get { return dExpected; }
            set { dExpected = value; }
        }
        //  Use this if need to return string regardless of Extra Records
        public string ExpectedString()
        {
            // Uses sFormat, which is "N6" until the Decimals setter changes it. SetFields and
            // Clear write iDecimals directly and leave sFormat as it was.
            return Expected.ToString(sFormat);
        }

        private decimal dCounted;
        public decimal Counted
        {
            get { return dCounted; }
            set { dCounted = value; }
        }
        private decimal dScanQty;
        public decimal ScanQty
        {
            get { return dScanQty; }
            set { dScanQty = value; }
        }
        private string sBin;
        public string Bin
        {
            get { return sBin; }
            set { sBin = value; }
        }
        private string sLot;
        public string Lot
        {
            get { return sLot; }
            set { sLot = value; }
        }
        private decimal iPackQty;
        public decimal PackQty
        {
            get { return iPackQty; }
            set { iPackQty = value; }
        }
        private gclsInfo.eYesNo iBins;
        public gclsInfo.eYesNo Bins
        {
            get { return iBins; }
            set { iBins = value; }
        }
        /// <summary>
        /// Answers whether any row of the current ticket has Bins = 1 and caches the answer per
        /// ticket ID, so repeated calls for the same ticket do not query again.
        /// </summary>
        public bool AnyBins()
        {
            // A query runs only when the current ticket differs from the one whose answer is
            // cached.
            if (GlobalInfo.Status.Current != static_AnyBins_ID)
            {
                string sSQL = "SELECT COUNT(*) FROM Items WHERE ID='" + db.Fix(GlobalInfo.Status.Current) +
                              "' AND Bins = 1";
                CmdInteger = db.ExecuteScalerInteger(sSQL);
                // On a database error the cache is left untouched, so the next call for this
                // ticket queries again.
                if (db.Exception)
                {
                    db.DisplayError("Items");
                    return false;
                }
                static_AnyBins_ID = GlobalInfo.Status.Current;
                static_AnyBins_Response = CmdInteger > 0;
            }
            return static_AnyBins_Response;
        }
        /// <summary>
        /// The ticket ID and answer of the last successful AnyBins query.
        /// </summary>
        private string static_AnyBins_ID = string.Empty;
        private bool static_AnyBins_Response;

        private gclsInfo.eYesNo iLots;
        public gclsInfo.eYesNo Lots
        {
            get { return iLots; }
            set { iLots = value; }
        }
        private eSerialType iSerials;
        public eSerialType Serials
        {
            get { return iSerials; }
            set { iSerials = value; }
        }
        public void SetSerials(string value)
        {
            // The match ignores case; any other text falls back to None.
            switch (value.ToLower())
            {
                case "batch":
                    iSerials = eSerialType.Batch;
                    break;
                case "manual":
                    iSerials = eSerialType.Manual;
                    break;
                default:
                    iSerials = eSerialType.None;
                    break;
            }
        }
        private string sDescription;
        public string Description
        {
            get { return sDescription; }
            set { sDescription = value; }
        }
        private DateTime dtLastUpdate;
        public DateTime LastUpdate
        {
            get { return dtLastUpdate; }
            set { dtLastUpdate = value; }
        }
        private string sCode;
        public string Code
        {
            get { return sCode; }
            set { sCode = value; }
        }
        private int iDecimals;
        public int Decimals
        {
            get { return iDecimals; }
            set
            {
                iDecimals = value;
                // For example, Decimals 2 gives "N2", which ExpectedString, RemainingToString and
                // the overage message in CheckQuantity then use.
                sFormat = "N" + iDecimals.ToString();
            }
        }
        private int iCatch;
        /// <summary>
        /// Kept as 0 or 1 in an int so Add can write it straight into the CatchWeight smallint
        /// column.
        /// </summary>
        public bool CatchWeight
        {
            get { return iCatch == 1; }
            set
            {
                iCatch = 0;
                if (value)
                    iCatch = 1;
            }
        }

        /// <summary>
        /// True on a kit's parent row. Add writes it as 1 or 0 into the bit column.
        /// </summary>
        public bool Parent;
        /// <summary>
        /// For a kit component, the Line of its kit; 0 for rows outside a kit. UpdateCounted also
        /// adds to KitCounted when this is above 0.
        /// </summary>
        public int ParentLine;
        /// <summary>
        /// Quantity of this component per kit; the kit view shows it in place of Expected.
        /// </summary>
        public decimal QuantityPer;
        /// <summary>
        /// Quantity of this component counted toward the kit now being built; ResetKit sets it back
        /// to 0 for the whole kit.
        /// </summary>
        public decimal KitCounted;
        public bool Kit;
        /// <summary>
        /// Line of the kit shown in the kit view, or 0 for the normal list. ItemView, MultipleItems
        /// and ResetKit change their queries when it is above 0.
        /// </summary>
        public int ParentView;

        eCountedFlag CountedFlag;

        /// <summary>
        /// Row index set by SetView: the first view row whose stock code sorts at or after
        /// GlobalInfo.Options.LastCode, or -1 when no row does.
        /// </summary>
        public int LastCodeRow
        {
            get { return iLastCodeRow; }
        }


        public bool FullPack(decimal Quantity)
        {
            // A zero pack size returns false before the modulus, which would otherwise throw
            // DivideByZeroException. For example, PackQty 12 with 24 gives remainder 0 and true;
            // with 30 it gives remainder 6 and false.
            if (iPackQty == decimal.Zero)
                return false;
            else
            {
                return Quantity % iPackQty == decimal.Zero;
            }
        }

        private string sFormat = "N6";
        /// <summary>
        /// Adds in memory, then writes the new total through Update, which finds the row by the
        /// loaded row's ID and Item.
        /// </summary>
        public void AddScanQuantity(decimal value)
        {
            dScanQty += value;
            Update("ScanQty", dScanQty);
        }

        private int iCurrent;
        /// <summary>
        /// Setting Current reloads every field from the database through SetInfo. SetFields writes
        /// iCurrent directly and does not trigger a reload.
        /// </summary>
        public int Current
        {
            get { return iCurrent; }
            set
            {
                iCurrent = value;
                SetInfo();
            }
        }
        /// <summary>
        /// Expected minus Counted minus ScanQty, for example 10 - 4 - 3 = 3. It goes negative after
        /// an overage.
        /// </summary>
        public decimal Remaining
        {
            get { return dExpected - dCounted - dScanQty; }
        }
        /// <summary>
        /// Rounds by formatting with sFormat and parsing the text back. For example, with "N2" the
        /// value 1.234567 becomes "1.23" and then 1.23.
        /// </summary>
        public decimal RemainingToString()
        {
            return System.Convert.ToDecimal((dExpected - dCounted - dScanQty).ToString(sFormat));
        }

        private bool bAllowNew;
        public bool AllowNew
        {
            get { return bAllowNew; }
            set { bAllowNew = value; }
        }

        private int iLastCodeRow;
        private string sView;
        private string sViewText;
        public string View
        {
            get { return sView; }
        }
        /// <summary>
        /// Clearing bView makes the next SetView build a new data adapter, and ParentView 0 returns
        /// the list from a kit to the normal items.
        /// </summary>
        public void ClearView()
        {
            //  Reset for different examples throughout the app
            sView = string.Empty;
            bView = false;
            ParentView = 0;
        }

        //
        //  Columns
        //
        private int colExtra;
        public int ExtraColumn
        {
            get { return colExtra; }
            set { colExtra = value; }
        }

        private int colStockCode;
        public int StockCodeColumn
        {
            get { return colStockCode; }
            set { colStockCode = value; }
        }

        private int colLine;
        public int LineColumn
        {
            get { return colLine; }
            set { colLine = value; }
        }

        private int colBin;
        public int BinColumn
        {
            get { return colBin; }
            set { colBin = value; }
        }

        private int colQty;
        public int QuantityColumn
        {
            get { return colQty; }
            set { colQty = value; }
        }

        private int colWhse;
        public int WhseColumn
        {
            get { return colWhse; }
            set { colWhse = value; }
        }

        private int colDesc;
        public int DescColumn
        {
            get { return colDesc; }
            set { colDesc = value; }
        }

        private int colItem;
        public int ItemColumn
        {
            get { return colItem; }
            set { colItem = value; }
        }
        private int colCode;
        public int CodeColumn
        {
            get { return colCode; }
            set { colCode = value; }
        }

        private int colLot;
        public int LotColumn
        {
            get { return colLot; }
            set { colLot = value; }
        }

        /// <summary>
        /// Positions 0 to 10 set the order of displayed columns in the SELECT that ItemView builds,
        /// and -1 hides a column. The positions need to run from 0 with no gaps, because
        /// ReformatViewRow reads cells by these numbers. ItemView puts Items.Item right after the
        /// displayed columns and derives the later positions from colItem, so colItem must equal
        /// the number of displayed columns. The defaults show StockCode at 0 and Qty at 1, and Item
        /// lands at 2.
        /// </summary>
        public void ResetColumns()
        {
            //  Set unused values to -1 so no columns are displayed
            colStockCode = 0;
            colQty = 1;
            colItem = 2;
            colExtra = -1;
            colLine = -1;
            colBin = -1;
            colWhse = -1;
            colDesc = -1;
            colCode = -1;
            colLot = -1;
        }

        /// <summary>
        /// Cell positions of the fixed columns that follow Item in the view. ItemView sets them
        /// from colItem each time it runs.
        /// </summary>
        private int colCounted;
        private int colExpected;
        private int colUOM;
        private int colDecimals;
        private int colParent;
        private int colParentLine;
        private int colStockCode2;

        //  Sorts
        private int sortInfo;
        /// <summary>
        /// Sort positions give the order of terms in ItemView's ORDER BY, lowest first; -1 leaves a
        /// field out.
        /// </summary>
        public int InfoSort
        {
            get { return sortInfo; }
            set { sortInfo = value; }
        }

        private int sortStockCode;
        public int StockCodeSort
        {
            get { return sortStockCode; }
            set { sortStockCode = value; }
        }

        private int sortBin;
        public int BinSort
        {
            get { return sortBin; }
            set { sortBin = value; }
        }
        private int sortReverseBin;
        public int ReverseBinSort
        {
            get { return sortReverseBin; }
            set { sortReverseBin = value; }
        }

        private int sortItem;
        public int ItemSort
        {
            get { return sortItem; }
            set { sortItem = value; }
        }

        public string DisplayUOM()
        {
            // Reads UOM from the shared GlobalInfo.Items instance, not from this one; the local
            // variable hides the field of the same name.
            string sUOM = string.Empty;
            if (GlobalInfo.Info.ShowUOM)
            {
                sUOM = " " + GlobalInfo.Items.UOM;
            }
            return sUOM;
        }

        public void ResetSort()
        {
            //  Set no displayed columns and only stock code sort to sort null values first
            sortStockCode = 0;
            sortInfo = -1;
            sortBin = -1;
            sortReverseBin = -1;
            sortItem = -1;
        }
        /// <summary>
        /// With every sort at -1 and no history, ItemView orders by Items.Item alone.
        /// </summary>
        public void ClearSort()
        {
            // No sort at all
            sortStockCode = -1;
            sortInfo = -1;
            sortBin = -1;
            sortReverseBin = -1;
            sortItem = -1;
        }

        public decimal FillRate()
        {
            // Determine the filled % complete based on the total quantity
            string sSQL = "Select Sum(Counted)/Sum(Expected) FROM Items WHERE ID='" + db.Fix(GlobalInfo.Status.Current) + "'";
            // Returns a fraction, not a percentage. For example, counted 30 against expected 40
            // gives 0.75.
            decimal percent = db.ExecuteScalerDecimal(sSQL);
            return percent;
        }

        public decimal FilledQty()
        {
            // Determine the total filled quantity
            string sSQL = "Select Sum(Counted) FROM Items WHERE ID='" + db.Fix(GlobalInfo.Status.Current) + "'";
            decimal Matched = db.ExecuteScalerDecimal(sSQL);
            return Matched;
        }

        public bool FindItemLine(string tmpCode, decimal tmpQty)
        {
            return FindItemLine(tmpCode, tmpQty, -1);
        }
        /// <summary>
        /// Walks an open lookup that the caller has already started, beginning at the row now
        /// loaded, and chooses one row to reload. The first row whose Remaining can take tmpQty
        /// (and that matches selectedItem, when one is given) wins at once. Otherwise the first row
        /// with anything remaining is chosen, and failing that the first row seen. For example,
        /// with remaining 5, 0 and 8 on Items 1, 2 and 3, a quantity of 6 picks Item 3 and a
        /// quantity of 10 picks Item 1.
        /// </summary>
        public bool FindItemLine(string tmpCode, decimal tmpQty, int selectedItem)
        {
            //
            //  Find the proper item and quantity
            //
            bool bFound;
            int iErrorItem;

            // -1 until the first row is seen. With no rows at all it stays -1, and ReadItem(-1)
            // then finds nothing and clears the fields.
            iErrorItem = -1;
            bFound = false;
            while (!GlobalInfo.Items.EOF())
            {
                if (iErrorItem == -1)
                {
                    //  First item in case none are open, will display last item
                    iErrorItem = iCurrent;
                }
                // A fitting row can replace an earlier open-line pick because this test comes
                // before the bFound check below.
                if (tmpQty <= Remaining)
                {
                    //  First match where quantity is less than or equal to the remaining
                    if (selectedItem == -1 || selectedItem == iCurrent)
                    {
                        iErrorItem = iCurrent;
                        bFound = true;
                        break;
                    }
                }
                // Only the first open row is recorded, since bFound then stops this branch from
                // running again.
                if (Remaining > decimal.Zero && !bFound)
                {
                    //  First open line will be displayed if no exact fits
                    iErrorItem = iCurrent;
                    bFound = true;
                }
                NextMatch();
            }
            // NextMatch has moved the fields to later rows, so the lookup is closed and the chosen
            // row is read again by its Item number.
            CloseLookup();
            ReadItem(iErrorItem);
            // Refuses only when expected quantities are enforced, no overage is allowed (Overage
            // 0) and no row had anything remaining. In every other case the chosen row stays
            // loaded and true is returned.
            if (GlobalInfo.Options.ExpectedQuantity && !bFound && GlobalInfo.Options.Overage == 0)
            {
                // No match on code found and must fit within the amount remaining
                MessageBox.Show("No Open Lines!");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true at once when the quantity fits in Remaining. Otherwise it applies the
        /// overage mode in GlobalInfo.Options, showing a message or a Yes/No prompt where needed.
        /// </summary>
        public bool CheckQuantity(decimal Quantity)
        {
            // Check the passed quantity against the quantity remaining and expected quantity 
            //  to determine whether an overage is allowed.
            if (Quantity <= Remaining)
            {
                return true;
            }
            else
            {
                // Excess over what is left of Expected after Counted; ScanQty is not subtracted
                // here although Remaining subtracts it. For example, Expected 10, Counted 8 and a
                // quantity of 5 give Over 3 and Pct 30.
                decimal Over = Quantity - dExpected + dCounted;
                decimal Pct = 0;
                // With Expected 0, Pct stays 0, which avoids a division by zero.
                if (Expected != decimal.Zero)
                    Pct = (Over / Expected) * 100;
                string sOver = "Quantity over by " + Over.ToString(sFormat) +
                    " (" + Pct.ToString("N2") + "%)" + GlobalInfo.CrLf;
                switch (GlobalInfo.Options.Overage)
                {
                    // An OveragePct of 0 means no limit. Otherwise the overage must be strictly
                    // below it, so a limit of 25 with Pct 30 is refused.
                    case gclsInfo.eOverage.eOverageAllowed:
                        //  Check for overage allowed pct and if allowed not exceeded
                        if (GlobalInfo.Options.OveragePct == 0 ||
                            GlobalInfo.Options.OveragePct > Pct)
                        {
                            return true;
                        }
                        Window.mBox("Quantity exceeds allowed overage of " +
                            GlobalInfo.Options.OveragePct.ToString("N0") + "%");
                        return false;
                    // In this mode an OveragePct of 0 gives no free allowance for a positive
                    // overage, so the user is asked to confirm it.
                    case gclsInfo.eOverage.eOverageAllowVerify:
                        //  Check for overage allowed pct and if allowed not exceeded
                        //  Then ask if need to verify
                        if (GlobalInfo.Options.OveragePct > Pct)
                        {
                            return true;
                        }
                        else
                        {
                            DialogResult response = MessageBoxF.Show(sOver + "Please confirm",
                                "", MessageBoxButtons.YesNo,
                                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                            return (response == DialogResult.Yes);
                        }
                    // Any quantity above Remaining is refused in this mode.
                    case gclsInfo.eOverage.eOverageNotAllowed:
                        //  No overage allowed
                        Window.mBox("Quantity remaining exceeded");
                        return false;
                    // Every overage needs a Yes from the user, whatever its size.
                    case gclsInfo.eOverage.eOverageVerify:
                        //  Verify they want to overage
                        DialogResult response2 = MessageBoxF.Show(sOver + "Please confirm",
                            "", MessageBoxButtons.YesNo,
                            MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        return (response2 == DialogResult.Yes);
                    default:
                        //  Overage allowed, no limits
                        return true;
                }
            }
        }

        /// <summary>
        /// Resets the row fields only. iCurrent, sFormat and the view and lookup state are left as
        /// they are.
        /// </summary>
        public void Clear()
        {
            // Clear the selected item (record in dataset)
            sID = string.Empty;
            sExtra = string.Empty;
            sStockCode = string.Empty;
            sUOM = string.Empty;
            sWarehouse = string.Empty;
            sDescription = string.Empty;
            iLine = 0;
            iItem = 0;
            dExpected = decimal.Zero;
            dCounted = decimal.Zero;
            dScanQty = decimal.Zero;
            sBin = string.Empty;
            sLot = string.Empty;
            iPackQty = decimal.Zero;
            Bins = gclsInfo.eYesNo.No;
            Lots = gclsInfo.eYesNo.No;
            Serials = eSerialType.None;
            dtLastUpdate = new DateTime();
            sCode = string.Empty;
            iDecimals = 0;
            iCatch = 0;
            Parent = false;
            ParentLine = 0;
            QuantityPer = decimal.Zero;
            KitCounted = decimal.Zero;
            Kit = false;
            CountedFlag = eCountedFlag.UnCounted;
        }

        /// <summary>
        /// Loads the row whose Item equals iCurrent on the current ticket. A missing row clears the
        /// fields, so callers see empty values rather than the previous row's.
        /// </summary>
        public void SetInfo()
        {
            //
            //  Read and load all the info for the selected code
            SqlCeDataReader idr = null;
            idr = db.ExecuteReader("SELECT * FROM Items WHERE ID='" + db.Fix(GlobalInfo.Status.Current) +
                "' AND Item=" + iCurrent.ToString());
            // On a query error the method returns at once and the fields keep whatever they held
            // before.
            if (db.Exception)
            {
                db.DisplayError("Items");
                return;
            }
            // The fields are loaded from the row, or cleared if the row is missing.
            if (idr.Read())
                SetFields(idr);
            else
                Clear();
            idr.Close(); idr.Dispose();
        }

        /// <summary>
        /// Copies every column of the reader's current row into the fields. The columns converted
        /// with Convert must not be NULL, because Convert throws on DBNull; Description is the only
        /// column tested for NULL.
        /// </summary>
        private void SetFields(SqlCeDataReader dr)
        {
            sID = dr["ID"].ToString();
            sExtra = dr["Extra"].ToString();
            sStockCode = dr["StockCode"].ToString();
            sUOM = dr["UOM"].ToString();
            sWarehouse = dr["Warehouse"].ToString();
            // A NULL Description leaves sDescription holding its previous value.
            if (dr["Description"] != DBNull.Value)
                sDescription = dr["Description"].ToString();
            iLine = System.Convert.ToInt32(dr["Line"]);
            iItem = System.Convert.ToInt32(dr["Item"]);
            dExpected = System.Convert.ToDecimal(dr["Expected"]);
            dCounted = System.Convert.ToDecimal(dr["Counted"]);
            dScanQty = System.Convert.ToDecimal(dr["ScanQty"]);
            sBin = dr["Bin"].ToString();
            sLot = dr["Lot"].ToString();
            iPackQty = System.Convert.ToDecimal(dr["PackQty"]);
            iBins = (gclsInfo.eYesNo)(System.Convert.ToInt32(dr["Bins"]));
            iLots = (gclsInfo.eYesNo)(System.Convert.ToInt32(dr["Lots"]));
            iSerials = (eSerialType)(System.Convert.ToInt32(dr["Serials"]));
            sCode = dr["Code"].ToString();
            iDecimals = System.Convert.ToInt32(dr["Decimals"]);
            iCatch = System.Convert.ToInt32(dr["CatchWeight"]);
            Parent = System.Convert.ToBoolean(dr["Parent"]);
            ParentLine = System.Convert.ToInt32(dr["ParentLine"]);
            QuantityPer = System.Convert.ToDecimal(dr["QuantityPer"]);
            KitCounted = System.Convert.ToDecimal(dr["KitCounted"]);
            Kit = System.Convert.ToBoolean(dr["Kit"]);
            CountedFlag = (eCountedFlag)(System.Convert.ToInt32(dr["CountedFlag"]));

            iCurrent = iItem;
        }

        /// <summary>
        /// Starts a lookup over the current ticket's rows that are uncounted (ZerosOnly) or
        /// counted. No ORDER BY is added, so the row order is left to the database.
        /// </summary>
        public bool LookUpCounted(bool ZerosOnly)
        {
            string sSQL = "SELECT * FROM Items WHERE ID='" + db.Fix(GlobalInfo.Status.Current) + "'";
            if (ZerosOnly)
                sSQL += " AND Counted=0";
            else
                sSQL += " AND Counted<>0";
            return StartLookup(sSQL);
        }


        public bool LookUp(string Code, string Bin, string Lot)
        {
            // Look up by code, bin and lot number for current ticket
            return LookUp(Code, Bin, Lot, 0);
        }

        public bool LookUp(string Code, string Bin, string Lot, int Line)
        {
            // Look up by code, bin and lot number for current ticket
            string sSQL = "SELECT * FROM Items WHERE ID='" + db.Fix(GlobalInfo.Status.Current) + "'";
            if (Code.Length > 0)
                sSQL += " AND StockCode='" + dbFixCode(Code) + "'";
            if (Bin.Length > 0)
                sSQL += " AND Bin='" + db.Fix(Bin) + "'";
            if (Lot.Length > 0)
                sSQL += " AND Lot='" + db.Fix(Lot) + "'";
            if (Line > 0)
                sSQL += " AND Line=" + Line.ToString();
            sSQL += " ORDER BY Item";
            // The raw code is kept only when nothing matches, because SetFields overwrites it from
            // the first matching row. The one-argument LookUp stores the padded form instead.
            sStockCode = Code;
            return StartLookup(sSQL);
        }

        public bool LookUp(string Code, string Bin)
        {
            // Look up by code and bin for current ticket
            string sSQL = "SELECT * FROM Items WHERE ID='" + db.Fix(GlobalInfo.Status.Current) + "'";
            if (Code.Length > 0)
                sSQL += " AND StockCode='" + dbFixCode(Code) + "'";
            if (Bin.Length > 0)
                sSQL += " AND Bin='" + db.Fix(Bin) + "'";
            sSQL += " ORDER BY Item";
            sStockCode = Code;
            return StartLookup(sSQL);
        }

        public bool LookUp()
        {
            // Look up without a stock code for current ticket
            return LookUp(string.Empty);
        }

        public bool LookUp(string Code)
        {
            // Find a match to the stock code on the current ticket
            string sSQL = "SELECT * FROM Items WHERE ID='" + db.Fix(GlobalInfo.Status.Current) + "'";
            if (Code.Length > 0)
                sSQL += " AND StockCode='" + dbFixCode(Code) + "'";
            sSQL += " ORDER BY Item";
            sStockCode = FixCode(Code);
            return StartLookup(sSQL);
        }

        /// <summary>
        /// Counts rows still open for this code and reports true when there are two or more. In the
        /// kit view a row is open while KitCounted is below QuantityPer within that kit; otherwise
        /// it is open while Counted is below Expected. ScanQty is not considered.
        /// </summary>
        public bool MultipleItems(string Code)
        {
            // Return true if more than one item remains to be counted for this stock code
            // based on Quantity as well.
            sStockCode = FixCode(Code);
            string tSQL = "SELECT count(*) FROM Items WHERE ID='" + db.Fix(GlobalInfo.Status.Current) + "'";
            if (Code.Length > 0)
                tSQL += " and StockCode='" + dbFixCode(Code) + "'";
            if (ParentView > 0)
            {
                tSQL += " and KitCounted<QuantityPer and ParentLine=" + ParentView.ToString();
            }
            else
            {
                tSQL += " and Counted<Expected";
            }
            return (db.ExecuteScalerInteger(tSQL) > 1);
        }

        /// <summary>
        /// Numeric inventory keys are compared as 15-character zero-padded text, so "123" becomes
        /// "000000000000123". Stored stock codes have to be in that padded form for the lookups to
        /// match.
        /// </summary>
        private string FixCode(string Code)
        {
            if (GlobalInfo.Info.InvKey.Key == gclsInfo.eKey.Numeric)
                return Code.PadLeft(15, '0');
            return Code;
        }

        /// <summary>
        /// Same padding as FixCode, then escaped by db.Fix for use inside a quoted SQL literal.
        /// </summary>
        private string dbFixCode(string Code)
        {
            if (GlobalInfo.Info.InvKey.Key == gclsInfo.eKey.Numeric)
                return db.Fix(Code.PadLeft(15, '0'));
            return db.Fix(Code);
        }

        /// <summary>
        /// Runs a SELECT and loads its first row. Only one lookup reader is open per instance,
        /// because any earlier one is closed first.
        /// </summary>
        private bool StartLookup(string cText)
        {
            CloseLookup();
            dr = db.ExecuteReader(cText);
            if (db.Exception)
            {
                db.DisplayError("Items");
            }
            // With no rows the reader is closed at once and bActive stays false, so CloseLookup
            // has nothing left to close.
            bEOF = !dr.Read();
            if (bEOF)
            {
                dr.Close();
                bActive = false;
            }
            else
            {
                SetFields(dr);
                bActive = true;
            }
            return !bEOF;
        }

        /// <summary>
        /// Moves to the next row and returns its stock code, or an empty string once the rows run
        /// out. At the end the reader stays open and bActive stays true until CloseLookup closes
        /// it.
        /// </summary>
        public string NextMatch()
        {
            if (bEOF)
            {
                return string.Empty;
            }
            else
            {
                bEOF = !dr.Read();
                if (bEOF)
                {
                    sStockCode = string.Empty;
                }
                else
                {
                    SetFields(dr);
                }
                return sStockCode;
            }
        }

        public bool EOF()
        {
            return bEOF;
        }

        public bool Active()
        {
            //  Only used for example to determine whether to use the DataReader or Datable as the Items source
            return bActive;
        }

        /// <summary>
        /// Closes the reader only when a lookup is open; calling it again does nothing.
        /// </summary>
        public void CloseLookup()
        {
            if (bActive)
            {
                dr.Close();
            }
            bActive = false;
        }

        /// <summary>
        /// The reader shared by StartLookup, NextMatch and CloseLookup; bEOF and bActive track its
        /// state between calls.
        /// </summary>
        private SqlCeDataReader dr;
        private bool bEOF = false;
        private bool bActive = false;

        //  Set the data readers with the dataset info

        public bool ReadItem(int tItem)
        {
            // Uses its own local reader, so an open lookup's reader is not moved, although the
            // fields are overwritten with this row.
            string sSQL = "SELECT * FROM Items WHERE ID='" + db.Fix(GlobalInfo.Status.Current) + "'";
            sSQL += " AND Item = " + tItem.ToString();
            SqlCeDataReader dr = null;
            dr = db.ExecuteReader(sSQL);
            if (db.Exception)
            {
                // Check Database Error Messages
                db.DisplayError("Items");
                return false;
            }
            bool tempItem = true;
            // Returns false and clears the fields when the Item does not exist on the current
            // ticket.
            if (dr.Read())
            {
                SetFields(dr);
            }
            else
            {
                Clear();
                tempItem = false;
            }
            dr.Close(); dr.Dispose();

            return tempItem;
        }

        /// <summary>
        /// Line values collected by CheckForDeletions(false) and replayed by
        /// CheckForDeletions(true).
        /// </summary>
        private List<int> DeletionList;
        private int LastParent;
        /// <summary>
        /// The false call has to come first: it creates the list that the true call reads, and a
        /// true call before it meets a null list.
        /// </summary>
        public void CheckForDeletions(bool Done)
        {
            //  This checks for differences between existing data pulled from 
            //  Datasnap/webservice and new data that has arrived
            //  For example, deleting an XML line, webservice may stop returning
            //  existing data.  This checks for the blank stockcode and then
            //  reverts back to the original data from the webservice
            if (Done)
            {
                // Now check for new items that didn't exist before
                // based on the same Line number
                if (DeletionList.Count > 0)
                {
                    foreach (int Line in DeletionList)
                    {
                        ReadItem(Line);
                    }
                }
            }
            else
            {
                // Retrieve the collection of lines already in the items database
                DeletionList = new List<int>();
                // Takes every Line of the current ticket; duplicate Line values are kept.
                string tSQL = "SELECT Line FROM Items WHERE ID='" + db.Fix(GlobalInfo.Status.Current) + "' ";
                SqlCeDataReader tdr = null;
                tdr = db.ExecuteReader(tSQL);
                while (tdr.Read())
                {
                    DeletionList.Add(System.Convert.ToInt32(tdr["Line"]));
                }
                tdr.Close();
            }
        }

        /// <summary>
        /// Rows counted past their Expected also count as complete. A query error reports
        /// incomplete.
        /// </summary>
        public bool Complete()
        {
            // Determine if there are any items with Counted less than Expected
            string tSQL = "SELECT COUNT(*) FROM Items WHERE ID='" + db.Fix(GlobalInfo.Status.Current) + "'";
            tSQL += " AND Counted < Expected";
            CmdInteger = db.ExecuteScalerInteger(tSQL);
            if (db.Exception)
            {
                db.DisplayError("Items");
                return false;
            }
            return (CmdInteger == 0);
        }

        public bool ClearItem()
        {
            return ClearItem(-1);
        }
        /// <summary>
        /// -1 selects the loaded row. Its counts and flag return to zero and LastUpdate becomes
        /// NULL, so the row drops to the end of the history ordering in ItemView.
        /// </summary>
        public bool ClearItem(int Item)
        {
            // Clear the selected item, sets values back to deault
            int I = Item;
            if (I == -1)
                I = iCurrent;
            string sSQL = "UPDATE Items SET Counted=0, CountedFlag=0, ScanQty=0, LastUpdate=NULL Where ID='" + db.Fix(GlobalInfo.Status.Current) +
                            "' AND Item=" + I.ToString();
            return ExecuteNonQuery(sSQL);
        }

        /// <summary>
        /// Like every update here, the result comes from ExecuteNonQuery and is true only when
        /// exactly one row changed, so a ticket with several rows reports false after a successful
        /// update.
        /// </summary>
        public bool ClearScanQty()
        {
            // Clear all item Scan quantities to 0
            string sSQL = "UPDATE Items SET ScanQty=0 Where ID='" + db.Fix(GlobalInfo.Status.Current) + "'";
            return ExecuteNonQuery(sSQL);
        }

        public bool ClearExpected()
        {
            // Clear all Expected Quantities
            string sSQL = "UPDATE Items SET Expected=0 Where ID='" + db.Fix(GlobalInfo.Status.Current) + "'";
            return ExecuteNonQuery(sSQL);
        }

        public bool ClearCounted()
        {
            // Clear all Counted Quantities
            string sSQL = "UPDATE Items SET Counted=0, CountedFlag=0 Where ID='" + db.Fix(GlobalInfo.Status.Current) + "'";
            return ExecuteNonQuery(sSQL);
        }

        /// <summary>
        /// Steps through the summed detail quantities and, for each one, looks up the item row by
        /// bin, lot and line and adds the detail quantity to it. UpdateCounted adds to the stored
        /// Counted, so the totals match the details only when counts start at zero. Each LookUp
        /// leaves its reader open until the next lookup closes it, and the method returns true
        /// whatever happened.
        /// </summary>
        public bool SetCountedFromDetail()
        {
            // Resets all the counted quantities based on counts detail
            // used on the count tiecker view for picklists checker view
            if (GlobalInfo.Details.SumQuantities())
            {
                while (!GlobalInfo.Details.EOF())
                {
                    GlobalInfo.Details.NextMatch();
                    if (LookUp(string.Empty, GlobalInfo.Details.Bin, GlobalInfo.Details.Lot,
                        GlobalInfo.Details.Line))
                    {
                        UpdateCounted(GlobalInfo.Details.Quantity);
                    }
                    else
                    {
                        Window.mBoxError("Error during update resetting count details!");
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Removes rows of the current ticket that were neither expected nor counted.
        /// </summary>
        public bool ClearAfterUpdate()
        {
            string sSQL = "DELETE FROM Items Where ID='" + db.Fix(GlobalInfo.Status.Current) +
                            "' and Expected=0 and Counted=0";
            return ExecuteNonQuery(sSQL);
        }

        /// <summary>
        /// Adds Quantity to the loaded row's Counted, and also to KitCounted for a kit component,
        /// then stores the resulting flag. The flag is written only when the Counted write changed
        /// exactly one row, while dCounted has already changed in memory either way.
        /// </summary>
        public bool UpdateCounted(decimal Quantity)
        {
            //  Update the Counted Quantity by adding the passed quantity to the 
            //  current quantity

            //  Add quantity to KitCounted quantity if item belongs to a kit
            if (ParentLine > 0)
            {
                KitCounted += Quantity;
                UpdateNumber("KitCounted", Quantity);
            }
            dCounted += Quantity;
            bool b = UpdateNumber("Counted", Quantity);
            if (b)
            {
                // The later test wins. For example, with Expected 5, Counted 3 gives Partial, 5
                // gives Counted and 7 gives Partial; with Expected 0 and Counted 0 the result is
                // Counted rather than Zero.
                eCountedFlag flag = eCountedFlag.Partial;
                if (dCounted == 0)
                {
                    flag = eCountedFlag.Zero;
                }
                if (dCounted == dExpected)
                {
                    flag = eCountedFlag.Counted;
                }
                // Cast to decimal only because Update takes a decimal; Counted is written as 2.
                b = Update("CountedFlag", (decimal)flag);
            }
            
            return b;

        }


        /// <summary>
        /// Row colours read once by the first ItemView call. Until then they are null, and
        /// getCountedColor falls back to the window colour.
        /// </summary>
        private System.Nullable<Color> UncountedColor;
        private System.Nullable<Color> CountedColor;
        private System.Nullable<Color> PartialColor;
        private System.Nullable<Color> ZeroColor;
        private bool bRemaining;

        /// <summary>
        /// Takes the raw CountedFlag cell from a view row and returns the configured colour for it.
        /// </summary>
        internal Color getCountedColor(object countedFlag)
        {
            
            eCountedFlag flag = eCountedFlag.UnCounted;
            if (countedFlag != null)
            {
                // DBNull and other values that cannot convert make Convert.ToInt32 throw, so they
                // keep the UnCounted default. Numbers outside the enum fall to the default case.
                try
                {
                    flag = (eCountedFlag)System.Convert.ToInt32(countedFlag);
                }
                catch { }  // Should be a number, don't show error, just leave default.
            }
            switch (flag)
            {
                case eCountedFlag.Partial:
                    return PartialColor ?? System.Drawing.SystemColors.Window;
                case eCountedFlag.Zero:
                    return ZeroColor ?? System.Drawing.SystemColors.Window;
                case eCountedFlag.Counted:
                    return CountedColor ?? System.Drawing.SystemColors.Window;
                case eCountedFlag.UnCounted:
                    return UncountedColor ?? System.Drawing.SystemColors.Window;
                default:
                    return System.Drawing.SystemColors.Window;

            }
        }

        public void UpdateFromSplits(decimal Quantity)
        {
            UpdateFromSplits(Quantity, 0, string.Empty, string.Empty, string.Empty);
        }

        public void UpdateFromSplits(decimal Quantity, int Line)
        {
            UpdateFromSplits(Quantity, Line, string.Empty, string.Empty, string.Empty);
        }

        public void UpdateFromSplits(decimal Quantity, int Line, string Bin)
        {
            UpdateFromSplits(Quantity, Line, Bin, string.Empty, string.Empty);
        }

        public void UpdateFromSplits(decimal Quantity, int Line, string Bin, string TransferBin)
        {
            UpdateFromSplits(Quantity, Line, Bin, TransferBin, string.Empty);
        }

        /// <summary>
        /// Takes Quantity off Expected, first from TransferBin when one is given and then from Bin.
        /// For example, with TransferBin expecting 4 and a Quantity of 6, TransferBin drops to 0
        /// and the remaining 2 come off Bin, so an Expected of 10 there becomes 8. With a Quantity
        /// of 3, TransferBin drops to 1 and Bin is rewritten unchanged. A Line of 0 targets the row
        /// with Item equal to iCurrent.
        /// </summary>
        public void UpdateFromSplits(decimal Quantity, int Line, string Bin, string TransferBin, string Lot)
        {
            decimal Available = decimal.Zero;
            String SQLWhere = String.Empty;
            decimal UseQty = Quantity;
            if (TransferBin.Length > 0)
            {
                // Different bin was used for these items, we transferred goods out of this bin into another
                Available = ReadNumber("Expected", ref SQLWhere, Line, TransferBin, Lot);
                // The TransferBin side never goes below zero; whatever it cannot cover carries
                // over to Bin.
                if (Available > 0)
                {
                    if (UseQty > Available)
                    {
                        UpdateNumber("Expected", SQLWhere, 0);
                        UseQty -= Available;
                    }
                    else
                    {
                        UpdateNumber("Expected", SQLWhere, Available - UseQty);
                        UseQty = 0;
                    }
                }
            }
            //  Now update original side
            Available = ReadNumber("Expected", ref SQLWhere, Line, Bin, Lot);
            // ReadNumber has just set SQLWhere, so this update hits the same rows the read used.
            // The Bin side is not held at zero and can go negative.
            UpdateNumber("Expected", SQLWhere, Available - UseQty);
        }

        public bool UpdateExpected(decimal Quantity)
        {
            return UpdateExpected(Quantity, 0, string.Empty);
        }

        public bool UpdateExpected(decimal Quantity, int Item)
        {
            return UpdateExpected(Quantity, Item, string.Empty);
        }

        /// <summary>
        /// Item 0 means the loaded row. The in-memory dExpected changes only when the target is the
        /// loaded row, so another row's change does not leak into these fields.
        /// </summary>
        public bool UpdateExpected(decimal Quantity, int Item, string Bin)
        {
            // Update the expected quantity by adding the passed quantity to the 
            // current quantity
            if (Item == 0 || Item == iItem)
                dExpected += Quantity;
            return UpdateNumber("Expected", Quantity, Item);
        }

        public decimal ReadNumber(string Field, ref string SQLWhere)
        {
            return ReadNumber(Field, ref SQLWhere, 0, string.Empty, string.Empty);
        }

        public decimal ReadNumber(string Field, ref string SQLWhere, int Line)
        {
            return ReadNumber(Field, ref SQLWhere, Line, string.Empty, string.Empty);
        }

        public decimal ReadNumber(string Field, ref string SQLWhere, int Line, string Bin)
        {
            return ReadNumber(Field, ref SQLWhere, Line, Bin, string.Empty);
        }

        /// <summary>
        /// Returns the field for a row matched by Item (when Line is 0) or by Line, with optional
        /// Bin and Lot. It also hands back the WHERE clause through SQLWhere so a following
        /// UpdateNumber can write to exactly these rows. Field is placed in the SQL as written, so
        /// it must be a column name.
        /// </summary>
        public decimal ReadNumber(string Field, ref string SQLWhere, int Line, string Bin, string Lot)
        {
            // Edit Count by passing field and quantity
            string WhereText = " WHERE ID = '" + db.Fix(GlobalInfo.Status.Current) + "' AND " +
                (Line == 0 ? "Item=" + iCurrent.ToString() : "Line=" + Line.ToString());
            if (Bin.Length > 0)
                WhereText += " AND Bin='" + db.Fix(Bin) + "'";
            if (Lot.Length > 0)
                WhereText += " AND Lot='" + db.Fix(Lot) + "'";
            string sSQL = "SELECT " + Field + " FROM Items" + WhereText;
            // Assigned before the query runs, so the caller gets the clause even if the read
            // fails.
            SQLWhere = WhereText;
            return db.ExecuteScalerDecimal(sSQL);
        }

        /// <summary>
        /// Writes an absolute value rather than adding, and stamps LastUpdate with getdate().
        /// </summary>
        public bool UpdateNumber(string Field, string SQLWhere, decimal Number)
        {
            // Edit Count by passing field and quantity
            string sSQL = "UPDATE Items SET " + Field + "=" + Number.ToString() + ", LastUpdate=getdate()" + SQLWhere;
            return ExecuteNonQuery(sSQL);
        }

        public bool UpdateNumber(string Field, decimal Quantity)
        {
            return UpdateNumber(Field, Quantity, 0);
        }


        /// <summary>
        /// Reads the field, adds Quantity and writes the sum back, stamping LastUpdate; for
        /// example, a stored Counted of 4 and a Quantity of 2 write 6. Item 0 means the loaded
        /// row's iItem, whereas ReadNumber's default uses iCurrent.
        /// </summary>
        public bool UpdateNumber(string Field, decimal Quantity, int Item)
        {
            // Edit Count by passing field and quantity
            int i = Item;
            if (i == 0)
                i = iItem;
            string WhereText = " WHERE ID = '" + db.Fix(GlobalInfo.Status.Current) + "' AND ";
            WhereText += "Item=" + i.ToString();
            string sSQL = "SELECT " + Field + " FROM Items" + WhereText;
            CmdDecimal = db.ExecuteScalerDecimal(sSQL);
            if (db.Exception)
            {
                db.DisplayError("Items");
            }
            // The sum is computed even after a failed read, so CmdDecimal may still hold the value
            // from the previous call.
            CmdDecimal += Quantity;
            sSQL = "UPDATE Items SET " + Field + "=" + CmdDecimal.ToString() + ", LastUpdate=getdate()" + WhereText;
            return ExecuteNonQuery(sSQL);
        }

        /// <summary>
        /// Scratch value shared by UpdateNumber and ResetKit.
        /// </summary>
        private decimal CmdDecimal;

        /// <summary>
        /// Finds the row by the loaded row's own ID (sID) rather than the current ticket, and does
        /// not change LastUpdate.
        /// </summary>
        private bool Update(string Field, decimal Value)
        {
            // Generic update field to constant value
            string sSQL = "UPDATE Items SET " + Field + "=" + Value.ToString() + " WHERE ID='" + db.Fix(sID) + "' AND Item=" + iItem.ToString();
            return ExecuteNonQuery(sSQL);
        }

        private bool ExecuteNonQuery(string cText)
        {
            // Run the statement and report success when a single row was affected
            CmdInteger = db.ExecuteNonQuery(cText);
            // A failed statement is reported as zero rows, so callers get false.
            if (db.Exception)
            {
                CmdInteger = 0;
                db.DisplayError("Items");
            }
            return (CmdInteger == 1);
        }


        /// <summary>
        /// Ends the build of one kit: the kit's components go back to KitCounted 0, the row whose
        /// Line is the kit line has its Counted raised by 1, and the view returns to the normal
        /// list. ParentView is used by both statements before it is cleared.
        /// </summary>
        public void ResetKit()
        {
            if (ParentView == 0)
            {
                // Not in parent kit view and nothing to reset
                return;
            }
            string sSQL = "UPDATE Items SET KitCounted=0 WHERE ID='" + db.Fix(sID) + "' and ParentLine=" + ParentView.ToString();
            ExecuteNonQuery(sSQL);
            CmdDecimal = db.ExecuteScalerDecimal("SELECT Counted FROM Items WHERE ID='" + db.Fix(sID) + "' and Line=" + ParentView.ToString());
            CmdDecimal += 1;
            sSQL = "UPDATE Items SET Counted=" + CmdDecimal.ToString() + " WHERE ID='" + db.Fix(sID) + "' and Line=" + ParentView.ToString();
            ExecuteNonQuery(sSQL);
            ParentView = 0;
        }

        /// <summary>
        /// Highest Item number known for the ticket; AddNew hands out the next one.
        /// </summary>
        private int iNextItem;

        public void ResetNextItem()
        {
            iNextItem = 0;
        }

        /// <summary>
        /// Uses GlobalInfo.Status.ID rather than Status.Current and also copies it into sID, so
        /// rows added next belong to that ticket.
        /// </summary>
        public void SetNextItem()
        {
            //  Get the max Item Number for next additions for current Ticket

            iNextItem = 0;
            sID = GlobalInfo.Status.ID;
            string sSQL = "SELECT Max(Item) FROM Items WHERE ID='" + db.Fix(sID) + "'";
            CmdInteger = db.ExecuteScalerInteger(sSQL);
            iNextItem = CmdInteger;
        }

        /// <summary>
        /// For example, with a highest Item of 7 the new row gets Item 8.
        /// </summary>
        public void AddNew()
        {
            iNextItem++;
            Item = iNextItem;
            Add();
        }

        public bool Add()
        {
            // Raising the counter to any Item inserted directly, such as one read by FromXML,
            // keeps later AddNew calls from reusing it: inserting Item 12 and then calling AddNew
            // gives 13.
            if (iItem > iNextItem)
            {
                iNextItem = iItem;
            }
            // ScanQty and CountedFlag are inserted as 0 whatever the fields hold, and booleans
            // become 1 or 0 for the bit columns.
            string sSQL = "INSERT INTO Items (ID, Extra, StockCode, UOM, Warehouse, Line, Item, Expected, Counted, ScanQty, Bin, PackQty, Bins, Lots, Serials, Description, Code, Decimals, Lot, CatchWeight, Parent, ParentLine,QuantityPer,KitCounted,Kit,CountedFlag) ";
            sSQL += "values ('" + db.Fix(sID) + "', '" + db.Fix(sExtra) + "', '" + db.Fix(sStockCode) + "', '" + db.Fix(sUOM) + "', '" + db.Fix(sWarehouse) + "', " +
                    iLine.ToString() + ", " + iItem.ToString() + ", " + dExpected.ToString() + ", " + dCounted.ToString() + ", 0, '" + db.Fix(sBin) + "'," +
                    PackQty.ToString() + "," + ((int)iBins).ToString() + "," + ((int)iLots).ToString() + "," + ((int)iSerials).ToString() + ",'" +
                    db.Fix(sDescription) + "','" + db.Fix(sCode) + "'," + iDecimals.ToString() + ",'" + db.Fix(sLot) + "'," + iCatch.ToString() + "," +
                    (Parent ? "1" : "0") + "," + ParentLine.ToString() + "," + QuantityPer.ToString() + "," + KitCounted.ToString() + "," +
                    (Kit ? "1" : "0") + ",0)"; 
            return ExecuteNonQuery(sSQL);
        }


        /// <summary>
        /// Set by ItemView and read by ReformatViewRow while the rows are reformatted.
        /// </summary>
        private bool bExpected = true;
        /// <summary>
        /// The defaults show counted quantities alone, include completed rows, apply no history
        /// order and do not show the remaining quantity.
        /// </summary>
        public DataTable ItemView()
        {
            return ItemView(false, true, false, false);
        }
        public DataTable ItemView(bool Expected)
        {
            return ItemView(Expected, true, false, false);
        }
        public DataTable ItemView(bool Expected, bool Completed)
        {
            return ItemView(Expected, Completed, false, false);
        }
        public DataTable ItemView(bool Expected, bool Completed, bool History)
        {
            return ItemView(Expected, Completed, History, false);
        }
        /// <summary>
        /// Builds and runs the list query. The sequence is: displayed columns in position order,
        /// then Item, the count pair, and the fixed columns ReformatViewRow needs, then filters,
        /// then the ORDER BY.
        /// </summary>
        public DataTable ItemView(bool Expected, bool Completed, bool History, bool Remaining)
        {
            //  Get the item detail for the listview, with the ability to sort and filter out completed items.
            //  Generate a dataset containing the information required to be displayed on items form with the
            //  rows arranged in the desired order.
            //  Example of creating a view that is not necessarily an actual database picklist, table or view,
            //  and consists of a selected group of fields ordered in the is returned a dataset format by 

            //  Note that differences in color exist with Partial Filled vs. Incomplete with overage
            //  but the flag fields show this detail for the components.

            bExpected = Expected;
            // Remaining mode shows Expected minus Counted alone, so it turns off the
            // Expected/Counted pair.
            bRemaining = Remaining;
            if (bRemaining)
                bExpected = false;


            // Loaded once per instance; colour settings changed later are not read again by this
            // instance.
            if (UncountedColor == null)
            {
                UncountedColor = GlobalInfo.ParseColor(GlobalInfo.Info.FindInfoString("Color", "Uncounted", gclsInfo.eProgram.eUniversal),
                    System.Drawing.SystemColors.Window);    //  For Invalid Colors or when Empty String, use the window color
                CountedColor = GlobalInfo.ParseColor(GlobalInfo.Info.FindInfoString("Color", "Counted", gclsInfo.eProgram.eUniversal),
                    System.Drawing.SystemColors.Window);    //  For Invalid Colors or when Empty String, use the window color
                PartialColor = GlobalInfo.ParseColor(GlobalInfo.Info.FindInfoString("Color", "Partial", gclsInfo.eProgram.eUniversal),
                    System.Drawing.SystemColors.Window);    //  For Invalid Colors or when Empty String, use the window color
                ZeroColor = GlobalInfo.ParseColor(GlobalInfo.Info.FindInfoString("Color", "Zero", gclsInfo.eProgram.eUniversal),
                    System.Drawing.SystemColors.Window);    //  For Invalid Colors or when Empty String, use the window color
            }

            //  The string constant can be determined later from the app,
            //  with the table and picklist names also able to be defined
            //  similar to the iDatabase class.  However, with no writing issues
            //  here, the view should not need to change much once defined
            sView = "Info";
            // sView is the DataSet table name, and ItemsStyle uses it as the MappingName, so both
            // must use the same value.
            string sSQL = "SELECT DISTINCT ";
            // Only positions 0 to 10 are scanned; a column set to -1 or above 10 is left out.
            for (int i = 0; i <= 10; i++)
            {
                // Allows columns to be in any order
                if (i == colExtra)
                {
                    sSQL += "Items.Extra, ";
                }
                if (i == colStockCode)
                {
                    // Numeric keys are stored padded to 15 characters, so the start 16 - Display
                    // with length Display takes the trailing characters when the substring
                    // function counts from 1; for example, a Display of 6 gives start 10 and
                    // length 6.
                    if (GlobalInfo.Info.InvKey.Key == gclsInfo.eKey.Numeric)

                        //  The SubString has two parameters whereas some db's may have
                        //  a three parameter version (start, length, row)
                        //  This can be pulled out from the GlobalInfo and R.XXX values
                        //  for distribution to multiple platforms

                        sSQL += GlobalInfo.SubString + "(Items.StockCode," +
                            (16 - GlobalInfo.Info.InvKey.Display).ToString() + "," +
                            GlobalInfo.Info.InvKey.Display.ToString() + ") as DisplayStk, ";
                    else
                        sSQL += "Items.StockCode as DisplayStk, ";
                }
                if (i == colLine)
                {
                    sSQL += "Items.Line, ";
                }
                if (i == colQty)
                {
                    // A blank placeholder that ReformatViewRow overwrites with the formatted
                    // quantity text.
                    sSQL += "' ' as Qty, "; // Produce a temporary empty column that will get over written in the reformat code later
                }
                if (i == colBin)
                {
                    sSQL += "Items.Bin, ";
                }
                if (i == colWhse)
                {
                    sSQL += "Items.Warehouse, ";
                }
                if (i == colDesc)
                {
                    sSQL += "Items.Description, ";
                }
                if (i == colCode)
                {
                    sSQL += "Items.Code, ";
                }
                if (i == colLot)
                {
                    sSQL += "Items.Lot, ";
                }
            }
            // Item comes right after the displayed columns, which is why colItem must equal their
            // count.
            sSQL = sSQL + "Items.Item, ";
            // The kit view puts KitCounted and QuantityPer in the same cells as Counted and
            // Expected, so the formatting code shows kit progress without any change.
            if (ParentView == 0)
            {
                // Normal items list view
                sSQL += "Items.Counted, Items.Expected";
            }
            else
            {
                // Show the linked kit items
                sSQL += "Items.KitCounted, Items.QuantityPer";
            }
            sSQL += ", Items.UOM, Items.Decimals, Items.Parent, Items.ParentLine, Items.StockCode, Items.CountedFlag, ";
            // The self-join fills ParentCode only on rows with Parent set, taking the stock code
            // of the same ticket's row whose Line equals that row's ParentLine; other rows get
            // NULL.
            sSQL += "ItemsDetail.StockCode AS ParentCode";
            sSQL += " FROM Items LEFT OUTER JOIN Items AS ItemsDetail ON ";
            sSQL += "ItemsDetail.ID = Items.ID AND ItemsDetail.Line = Items.ParentLine AND Items.Parent <> 0";
            sSQL += " WHERE Items.ID='" + db.Fix(GlobalInfo.Status.Current) + "'";

            // With the default colItem of 2, Counted is cell 3, Expected 4, UOM 5, Decimals 6,
            // Parent 7, ParentLine 8, the raw StockCode 9 and CountedFlag 10.
            colCounted = colItem + 1;
            colExpected = colCounted + 1;
            colUOM = colExpected + 1;
            colDecimals = colUOM + 1;
            colParent = colDecimals + 1;
            colParentLine = colParent + 1;
            colStockCode2 = colParentLine + 1;
            // Hides finished rows unless completed or history rows are wanted. Rows flagged Zero
            // (3) always go. In the normal list, the ListviewPartials option keeps only untouched
            // rows; otherwise rows whose Counted differs from Expected stay, overcounts included.
            // In the kit view, unfinished components stay, and so does the parent row.
            if (!Completed && !History)
            {
                //  Filter to remove completed stock codes, including completes with overage or partial filled
                sSQL += " AND Items.CountedFlag<>3";
                if (ParentView == 0)
                {
                    if (GlobalInfo.Info.ListviewPartials)
                    {
                        sSQL += " AND Items.Counted=0";
                    }
                    else
                    {
                        sSQL += " AND Items.Expected<>Items.Counted";
                    }
                }
                else
                {
                    //  Show all incomplete kit components 
                    sSQL += " AND (Items.QuantityPer<>Items.KitCounted or Items.Parent=1)";
                }
            }
            if (ParentView > 0)
            {
                sSQL += " AND Items.ParentLine=" + ParentView.ToString();
            }
            sSQL += " ORDER BY ";
            // History puts the most recently updated rows first; rows reset by ClearItem have a
            // NULL LastUpdate.
            if (History)
            {
                sSQL += " Items.LastUpdate DESC,";
            }
            // Each chosen sort field is appended with a trailing ", ", which the code after the
            // loop either follows with Items.Item or trims.
            for (int i = 0; i <= 10; i++)
            {
                // Allows for sorting columns in various orderings
                // -1 used to ignore the column currently displayed

                if (sortInfo == i)
                {
                    sSQL += "Items.Extra, ";
                }
                if (sortStockCode == i)
                {
                    sSQL += "Items.StockCode, ";
                }
                if (sortBin == i)
                {
                    sSQL += "Items.Bin, ";
                }
                if (sortReverseBin == i)
                {
                    sSQL += "Items.Bin DESC, ";
                }
                if (sortItem == i)
                {
                    sSQL += "Items.Item, ";
                }
            }
            // When Item is not a chosen sort, it becomes the last tie-break. Otherwise the
            // trailing ", " is cut off. With ResetSort this gives "ORDER BY Items.StockCode,
            // Items.Item", and with ClearSort and no history, "ORDER BY Items.Item".
            if (sortItem == -1)
            {
                sSQL += "Items.Item";
            }
            else
            {
                sSQL = sSQL.Substring(0, sSQL.Length - 2);
            }
            return SetView(sSQL);
        }

        /// <summary>
        /// The adapter is kept between calls and rebuilt only when the SQL text changes or
        /// ClearView has run.
        /// </summary>
        private SqlCeDataAdapter daView;
        private DataSet dsView;
        private bool bView = false;
        private int iRows;
        /// <summary>
        /// Fills a new DataSet from the query, rewrites every row for display and finds
        /// LastCodeRow, then returns the table named by sView.
        /// </summary>
        private DataTable SetView(string vText)
        {
            // Query the data and return in the datatable object
            if (!bView || vText != sViewText)
            {
                // Only refresh this after each table has been defined
                daView = new SqlCeDataAdapter(vText, db.Connection);
                bView = true;
                sViewText = vText;
            }

            // A new DataSet on every call, so rows from an earlier fill are not kept.
            dsView = new DataSet();
            daView.Fill(dsView, sView);
            iRows = dsView.Tables[0].Rows.Count;
            // Found by a culture-aware comparison of the raw stock code with LastCode. For
            // example, with LastCode "B200" and rows A100, B150 and B300, the result is row 2. The
            // answer is only meaningful when the rows are sorted by stock code first.
            iLastCodeRow = -1;
            string sLastCode = GlobalInfo.Options.LastCode;
            // Reset before the loop because ReformatViewRow carries kit state from one row to the
            // next.
            LastParent = 0;
            for (int i = 0; i <= iRows - 1; i++)
            {
                ReformatViewRow(dsView.Tables[0].Rows[i]);
                if (iLastCodeRow == -1)
                {
                    // Go to stock code by position and scroll appropriately
                    // requires the stock code sort first
                    if (dsView.Tables[0].Rows[i][colStockCode2].ToString().CompareTo(sLastCode) >= 0)
                    {
                        iLastCodeRow = i;
                    }
                }
            }
            return dsView.Tables[sView];
        }


        /// <summary>
        /// Writes the display text for one view row: the quantity text in the Qty cell, and the kit
        /// parent's code in front of a child's stock code. It relies on the cell positions that
        /// ItemView set.
        /// </summary>
        private void ReformatViewRow(DataRow Row)
        {
            // Allows after retrieval to come up with derived columns for the view  
            // such as extra items, and custom formatting such as with pictures
            string qty = string.Empty;
            // Each row is formatted to its own item's number of decimals.
            int iDec = System.Convert.ToInt32(Row[colDecimals]);
            decimal iQty = decimal.Zero;
            if (colExtra != -1)
                Row[colExtra] = gmdlChecks.ReformBasedOnProgram(Row[colExtra].ToString());
            if (colLot != -1)
            {
                string tLot = Row[colLot].ToString();
                gmdlChecks.ValidateLot(ref tLot);
                Row[colLot] = tLot;
            }
            // For example, Expected 10 and Counted 4 with 0 decimals give "10/4", and Remaining
            // mode gives "6". With ShowUOM on, a space and the UOM follow.
            if (bExpected)
            {
                // match on expected items so display Counted/Expected
                iQty = System.Convert.ToDecimal(Row[colExpected]);
                qty = QtyFormat(iQty, iDec) + "/";
            }
            if (bRemaining)
            {
                iQty = System.Convert.ToDecimal(Row[colExpected]);
                iQty -= System.Convert.ToDecimal(Row[colCounted]);
            }
            else
            {
                iQty = System.Convert.ToDecimal(Row[colCounted]);
            }
            qty += QtyFormat(iQty, iDec);
            if (GlobalInfo.Info.ShowUOM)
            {
                qty += " " + Row[colUOM]?.ToString();
            }

            // Parent and ParentLine can be NULL in older rows, so the Convert calls run only after
            // the DBNull test.
            bool newParent = false;
            if (!(Row[colParent] is DBNull))
            {
                newParent = System.Convert.ToBoolean(Row[colParent]);
            }
            int parentLine = 0;
            if (!(Row[colParentLine] is DBNull))
            {
                parentLine = System.Convert.ToInt32(Row[colParentLine]);
            }

            // A parent row starts a kit group that the following rows may belong to. Its quantity
            // gets a " Kits" suffix in the normal list and is blanked in the kit view.
            if (newParent)
            {
                LastParent = parentLine;        //  Associate other child rows
                if (ParentView > 0)     
                {
                    Row[colQty] = string.Empty;     //On kit view, don't show qty on parent line
                }
                else
                {
                    Row[colQty] = qty + " Kits";
                }
            }
            else
            {
                Row[colQty] = qty;
                // A row with ParentLine 0 ends the group. Child rows only receive the prefix when
                // they come right after their parent in the sort order.
                if (LastParent > 0)
                {
                    if (parentLine == 0)
                    {
                        LastParent = 0;
                    }
                    else
                    {
                        // If Parent Group, child lines will have parent stockcode displayed over child
                        if (Row.Table.Columns.Contains("DisplayStk"))
                        {
                            // Joins ParentCode, R.gcStockFlag and the displayed code. ItemsStyle
                            // gives the same flag to the stock code column style as its AltFlag.
                            Row["DisplayStk"] = Row[KitChildFlag].ToString() + 
                                R.gcStockFlag.ToString() + Row["DisplayStk"].ToString();
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Format cache: the pattern is rebuilt only when the number of decimals changes. The
        /// starting "0" matches a decimals value of 0.
        /// </summary>
        private string static_QtyFormat_sFmt = "0";
        private int static_QtyFormat_iDec;
        /// <summary>
        /// Shows a quantity with at most the item's decimals and no trailing zeros. Decimals
        /// outside 0 to 6 make Substring throw; the catch logs the error and returns an empty
        /// string.
        /// </summary>
        private string QtyFormat(decimal Qty, int Decimals)
        {
            // Ensures equality of Expected and Counted Qtys by trimming to the necessary decimal, no zeros after
            // Convert.Decimal was not tested on all devices and has an upper value limitation.
            string res = string.Empty;
            try
            {
                //  Change the string conversion formatting depending on decimal items
                if (Decimals != static_QtyFormat_iDec)
                {
                    // For example, 3 decimals give the pattern "0.000".
                    static_QtyFormat_iDec = Decimals;
                    static_QtyFormat_sFmt = "0" + (static_QtyFormat_iDec == 0 ? string.Empty : 
                        "." + "000000"
                        .Substring(0, static_QtyFormat_iDec));
                }
                res = Qty.ToString(static_QtyFormat_sFmt);
                // Zeros are trimmed only when there is a decimal point; with 0 decimals, 100 would
                // otherwise become "1". For example, 5.4 with 3 decimals gives "5.400", then
                // "5.4", and 100 gives "100.000", then "100.", then "100".
                if (static_QtyFormat_iDec > 0)
                {
                    //  5.4000 formatted to 5.4, 5 formatted to 5, 5.00000 formatted to 5
                    res = res.TrimEnd('0');
                    res = res.TrimEnd('.'); // need this outer trim end function instead of combined so if 100.00, YES!, before it gave 100.
                }
            }
            catch (Exception ex)
            {
                gmdlUtility.WriteDebug("clsItem.QtyFormat", ex.Message);
            }
            return res;
        }

        public int ViewRows
        {
            get { return iRows; }
        }

        /// <summary>
        /// Builds one column style per displayed position, in the same 0 to 10 order as the SELECT.
        /// The mapping names must equal the column names or aliases ItemView produces, such as
        /// DisplayStk and Qty.
        /// </summary>
        public DataGridTableStyle ItemsStyle(Font f, DataGrid c)
        {
            //  Create the tablestyle to apply to the DataGrid after populating the dataset
            //  This requires setting the widths of the columns to auto fit contents
            DataGridTableStyle ts = new DataGridTableStyle();
            ts.MappingName = sView;
            DataGridColumnStyle cs = null;

            bool display;
            string name = string.Empty;
            int width = 0;
            string header = string.Empty;
            for (int i = 0; i <= 10; i++)
            {
                display = false;

                //  Build the dataset columns based on the view
                if (i == colExtra)
                {
                    display = true;
                    name = "Extra";
                    width = GlobalInfo.Info.WidthOrderColumn;
                    header = "Order";
                }
                else if (i == colStockCode)
                {
                    display = true;
                    name = "DisplayStk";
                    width = GlobalInfo.Info.WidthStockCodeColumn;
                    header = "  Stock Code";
                }
                else if (i == colLine)
                {
                    display = true;
                    name = "Line";
                    width = GlobalInfo.Info.WidthLineColumn;
                    header = "  Line";
                }
                else if (i == colBin)
                {
                    display = true;
                    name = "Bin";
                    width = GlobalInfo.Info.WidthBinColumn;
                    header = " Bin";
                }
                else if (i == colQty)
                {
                    display = true;
                    name = "Qty";
                    // Widths here count characters: 8, or 11 when the UOM is appended to the
                    // quantity text.
                    width = 8 + (GlobalInfo.Info.ShowUOM ? 3 : 0);
                    header = " Qty";
                }
                else if (i == colWhse)
                {
                    display = true;
                    name = "Warehouse";
                    width = 5;
                    header = "Whse";
                }
                else if (i == colDesc)
                {
                    display = true;
                    name = "Description";
                    width = 30;
                    header = "Description";
                }
                else if (i == colCode)
                {
                    display = true;
                    name = "Code";
                    width = GlobalInfo.Info.WidthStockCodeColumn;
                    header = "Code";
                }
                else if (i == colLot)
                {
                    display = true;
                    name = "Lot";
                    width = GlobalInfo.Info.WidthStockCodeColumn;
                    header = "Lot";
                }

                if (display)
                {
                    if (name == "DisplayStk")
                    {
                        cs = new gcntDataGridTextBoxColumn();
                        ((gcntDataGridTextBoxColumn)cs).AltFlag = R.gcStockFlag;
                        ((gcntDataGridTextBoxColumn)cs).AltPrefix = R.gcArrow;
                        ((gcntDataGridTextBoxColumn)cs).AltBackColor = Color.LightYellow;
                    }
                    else
                        cs = new gcntDataGridTextBoxColumn();

                    cs.MappingName = name;
                    cs.HeaderText = header;
                    string t = string.Empty;
                    // Turns a character count into pixels by measuring that many X characters in
                    // the grid font; for example, 8 measures "XXXXXXXX".
                    t = t.PadLeft(width, 'X');
                    cs.Width = (int)c.CreateGraphics().MeasureString(t, f).Width;

                    ts.GridColumnStyles.Add(cs);
                }
            }
            //  Add index column last, making no visible, but sorts correctly item order regardless
            cs = new DataGridTextBoxColumn();
            // The hidden Item column maps to the Item field that ItemView always selects.
            cs.MappingName = "Item";
            cs.Width = 0;
            cs.HeaderText = string.Empty;
            ts.GridColumnStyles.Add(cs);

            return ts;
        }

        public void SetColumnWidths(DataGridTableStyle ts, int Width)
        {
            //  This functionality can change widths in the tablestyle object by setting 
            // each one to fill to the value set in the constructor or in code
            int iMax = ts.GridColumnStyles.Count - 2;
            // iMax is the index of the last visible column, since the hidden Item style is always
            // added last by ItemsStyle.
            int iNoCols = 2;
            for (int i = 0; i <= iMax; i++)
            {
                iNoCols += ts.GridColumnStyles[i].Width;
            }
            // Spreads the leftover width evenly across every column except the hidden Item column,
            // which is always the last one. With only the hidden column, no width is spread.
            // The starting value of 2 in iNoCols reserves a small margin.
            int iCol = iMax >= 0 ? (Width - iNoCols) / (iMax + 1) : 0;
            // For example, visible widths of 50, 40 and 30 with a Width of 200 give 122 used and
            // 78 / 3 = 26 added to each, so 76, 66 and 56. Integer division drops the remainder,
            // and a grid that is already too wide is left unchanged.
            if (iCol > 0)
            {
                for (int i = 0; i <= iMax; i++)
                {
                    ts.GridColumnStyles[i].Width += iCol;
                }
            }
        }

        /// <summary>
        /// Already holds every column that the constructor would add to an older table.
        /// </summary>
        public bool CreateTable()
        {
            string sSQL = "CREATE TABLE Items (ID nvarchar(20), Extra nvarchar(30), StockCode nvarchar (30), " +
                "UOM nvarchar (10), Warehouse nvarchar (10), Line int, Item int, " +
                "Expected numeric(18,6), Counted numeric(18,6), ScanQty numeric(18,6), Bin nvarchar(20), Lot nvarchar(50), " +
                 "PackQty numeric(18,6), Bins int, Lots int, Serials int, Description nvarchar (100), LastUpdate datetime, Code nvarchar (30), Decimals smallint, CatchWeight smallint, " +
                 "Parent bit, ParentLine smallint, QuantityPer numeric(18,6), KitCounted numeric(18,6), Kit bit, CountedFlag smallint)";
            return ExecuteNonQuery(sSQL);
        }

        /// <summary>
        /// Deletes the rows of every ticket, not only the current one.
        /// </summary>
        public bool ClearTable()
        {
            string sSQL = "DELETE FROM Items";
            return ExecuteNonQuery(sSQL);
        }

        /// <summary>
        /// Writes only the current ticket's rows.
        /// </summary>
        public void ToXML(gclsXML XML)
        {
            db.ToXML(XML, "Items", "SELECT * FROM Items WHERE ID='" + db.Fix(GlobalInfo.Status.Current) + "'");
        }

        public void FromXML(XmlNode Node)
        {
            FromXML(Node, false);
        }

        /// <summary>
        /// Turns one XML element into a new Items row. The fields are cleared first, so missing
        /// attributes keep their defaults, unknown attributes are skipped, and Add then inserts the
        /// row. With Clear set, the Counted attribute is ignored and the row starts uncounted.
        /// </summary>
        public void FromXML(XmlNode Node, bool Clear)
        {
            // The parameter named Clear hides the method of the same name, hence the this. prefix.
            this.Clear();
            foreach (XmlAttribute A in Node.Attributes)
            {
                switch (A.Name)
                {
                    case "ID":
                        ID = A.InnerText;
                        break;
                    case "Extra":
                        Extra = A.Value;
                        break;
                    case "StockCode":
                        StockCode = A.InnerText;
                        break;
                    case "UOM":
                        UOM = A.InnerText;
                        break;
                    case "Warehouse":
                        Warehouse = A.InnerText;
                        break;
                    case "Line":
                        Line = System.Convert.ToInt32(A.InnerText);
                        break;
                    case "Item":
                        Item = System.Convert.ToInt32(A.InnerText);
                        break;
                    case "Expected":
                        Expected = System.Convert.ToDecimal(A.InnerText);
                        break;
                    case "Counted":
                        if (!Clear)
                            Counted = System.Convert.ToDecimal(A.InnerText);
                        break;
                    case "ScanQty":
                        // Read into the field, but Add inserts ScanQty as 0 whatever it holds.
                        ScanQty = System.Convert.ToDecimal(A.InnerText);
                        break;
                    case "Bin":
                        Bin = A.InnerText;
                        break;
                    case "Lot":
                        Lot = A.InnerText;
                        break;
                    case "PackQty":
                        PackQty = System.Convert.ToDecimal(A.InnerText);
                        break;
                    case "Bins":
                        Bins = (gclsInfo.eYesNo)(System.Convert.ToInt32(A.InnerText));
                        break;
                    case "Lots":
                        Lots = (gclsInfo.eYesNo)(System.Convert.ToInt32(A.InnerText));
                        break;
                    case "Serials":
                        Serials = (eSerialType)(System.Convert.ToInt32(A.InnerText));
                        break;
                    case "Description":
                        Description = A.InnerText;
                        break;
                    case "LastUpdate":
                        LastUpdate = System.Convert.ToDateTime(A.InnerText);
                        break;
                    case "Code":
                        Code = A.InnerText;
                        break;
                    case "Decimals":
                        // Goes through the property, so sFormat follows the imported decimals.
                        Decimals = System.Convert.ToInt32(A.InnerText);
                        break;
                    case "CatchWeight":
                        // Accepts "1", "-1" or "true" in any case after trimming; any other text
                        // means false.
                        CatchWeight = false;
                        switch (A.InnerText.Trim().ToLower())
                        {
                            case "1": CatchWeight = true; break;
                            case "-1": CatchWeight = true; break;
                            case "true": CatchWeight = true; break;
                        }
                        break;
                    case "Parent":
                        // Only the exact text "1" counts as true here, unlike CatchWeight.
                        Parent = (A.InnerText == "1");
                        break;
                    case "ParentLine":
                        ParentLine = System.Convert.ToInt32(A.InnerText);
                        break;
                    case "QuantityPer":
                        QuantityPer = System.Convert.ToDecimal(A.InnerText);
                        break;
                    case "KitCounted":
                        KitCounted = System.Convert.ToDecimal(A.InnerText);
                        break;
                    case "Kit":
                        Kit = (A.InnerText == "1");
                        break;
                    case "CountedFlag":
                        // Read into the field, but Add inserts CountedFlag as 0.
                        CountedFlag = (eCountedFlag)(System.Convert.ToInt32(A.InnerText));
                        break;
                }
            }
            Add();
        }
    }
}
