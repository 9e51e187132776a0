/*
 * Keeps the detail rows of the current document in a local SQL Server CE table named Details, with
 * one row per scanned quantity keyed by ID, item, tare, pack, lot, bin, serial and scan values.
 * The constructor creates or alters the table, and callers then fill the key fields and call Save,
 * which either inserts a row or adds to a matching one. Lookups share one open data reader: a
 * LookUp method opens it on the first row, NextMatch copies rows into the fields, and CloseLookup
 * releases it. View and Style build a grid of the same rows, and View must run first because it
 * sets the column positions that Style reads. ToXML and FromXML move rows out of and back into the
 * table.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Xml;
using System.Windows.Forms;


namespace SelbeNo
{
    /// <summary>
    /// Holds one detail row in its fields. Most queries filter on GlobalInfo.Status.Current, while
    /// Save and AddRecord stamp new rows with GlobalInfo.Status.ID.
    /// </summary>
    public class clsDetail
    {
        private string sID;
        private int iItem;
        private int iCounter;
        private decimal dQuantity;
        private decimal dStockingQty;
        private int iTare;
        private int iPack;
        private string sTareScan;
        private string sPackScan;
        private string sStockScan;
        private string sLot;
        private string sBin;
        private string sSerial;
        /// <summary>
        /// Stored with the row and read back only in full lookups. Minimum lookups and FromXML
        /// leave it unchanged or take it from the source.
        /// </summary>
        public string EnteredBin;
        public int Line;
        private decimal dWeight;
        /// <summary>
        /// When false, SetWeight does nothing and GetWeight returns 0. The two CFF strings below go
        /// into the weight query sent by SetWeight.
        /// </summary>
        public bool CalcWeight;
        public string WeightCFFType;
        public string WeightCFFName;
        /// <summary>
        /// The one reader shared by every lookup. It is open only while bActive is true.
        /// </summary>
        private SqlCeDataReader dr;
        /// <summary>
        /// Becomes true when the last Read on dr found no row. NextMatch stops copying once it is
        /// set.
        /// </summary>
        private bool bEOF;
        private bool bActive;
        /// <summary>
        /// Set by the grouped lookups, whose result sets hold only ID, Bin, Lot, Line, Quantity and
        /// sometimes EnteredBin. SetFields then stops before reading the columns those queries
        /// lack.
        /// </summary>
        private bool bMinLookup;
        /// <summary>
        /// Stays null until View runs. Both the DataTable name and the grid style MappingName use
        /// it.
        /// </summary>
        private string sView;
        private gclsDatabase db;
        /// <summary>
        /// Holds the last affected-row count or scalar count from the Execute helpers. It is forced
        /// to 0 when the database reports an exception.
        /// </summary>
        private int CmdResponse;

        /// <summary>
        /// Zero-based positions of the columns in the table built by View, with -1 meaning the
        /// column was not selected. Style hides a grid column when its value is -1.
        /// </summary>
        public int ExtraInView = -1;
        public int StockInView = -1;
        public int LineInView = -1;
        public int CounterInView = -1;
        public int TareInView = -1;
        public int PackInView = -1;
        public int LotInView = -1;
        public int BinInView = -1;
        public int SerialInView = -1;
        public int WeightInView = -1;
        public int ItemInView = -1;
        public int ScanInView = -1;
        public int QuantityInView = -1;

        /// <summary>
        /// Brings an existing Details table up to the current layout before use. Each step checks a
        /// column's type or size through db and alters or adds only when the check calls for it, so
        /// running this on an up-to-date table changes nothing. On a fresh table, CreateTable makes
        /// TareScan nvarchar(20), so the TareScan check below then alters TareScan and StockScan
        /// with 50.
        /// </summary>
        public clsDetail(gclsDatabase dbClass)
        {
            db = dbClass;
            if (!db.TableExists("Details"))
                CreateTable();

            if (!db.ColumnExists("Details", "Quantity", "numeric"))
                db.Alter("Details", "Quantity", 11, 3);

            if (!db.ColumnExists("Details", "Weight"))
                db.Add("Details", "Weight", 8, 3);
            // Alters Bin to 20 and Lot and Serial to 50, the widths CreateTable uses, when Bin
            // matches the check with 6.
            if (db.ColumnExists("Details", "Bin", 6))
            {
                db.Alter("Details", "Bin", 20);
                db.Alter("Details", "Lot", 50);
                db.Alter("Details", "Serial", 50);
            }
            if (!db.ColumnExists("Details", "StockingQty"))
                db.Add("Details", "StockingQty", 18, 3);

            if (db.ColumnExists("Details", "TareScan", 20))
            {
                db.Alter("Details", "TareScan", 50);
                db.Alter("Details", "StockScan", 50);
            }
            if (!db.ColumnExists("Details", "StockScan"))
                db.Add("Details", "StockScan", 50);

            if (!db.ColumnExists("Details", "EnteredBin"))
            {
                db.Add("Details", "EnteredBin", 20);
                db.Add("Details", "Line", 4, -1);
            }
            // Sets every field to empty or zero so that string fields are never null. SetWeight
            // and the lookup fallbacks read their Length.
            Clear();
        }

        public string ID
        {
            get { return sID; }
            set { sID = value; }
        }
        public int Item
        {
            get { return iItem; }
            set { iItem = value; }
        }
        public int Counter
        {
            set { iCounter = value; }
            get { return iCounter; }
        }
        public decimal Quantity
        {
            get { return dQuantity; }
            set { dQuantity = value; }
        }
        public decimal StockingQty
        {
            get { return dStockingQty; }
            set { dStockingQty = value; }
        }
        public int Tare
        {
            get { return iTare; }
            set { iTare = value; }
        }
        public int Pack
        {
            get { return iPack; }
            set { iPack = value; }
        }
        public string TareScan
        {
            get { return sTareScan; }
            set { sTareScan = value; }
        }
        public string PackScan
        {
            get { return sPackScan; }
            set { sPackScan = value; }
        }
        public string StockScan
        {
            get { return sStockScan; }
            set { sStockScan = value; }
        }
        public string Lot
        {
            get { return sLot; }
            // Trims the value, which must not be null. When lot keys are numeric it pads the lot
            // with leading zeros to the configured length, so "42" with a length of 6 becomes
            // "000042". PadLeft never shortens a longer value, and an empty lot stays empty.
            set
            {
                sLot = value.Trim();
                if (sLot.Length > 0
                  && GlobalInfo.Info.LotKey.Key == gclsInfo.eKey.Numeric)
                    sLot = sLot.PadLeft(GlobalInfo.Info.LotKey.Length, '0');
            }
        }
        public string Bin
        {
            get { return sBin; }
            set { sBin = value.Trim(); }
        }
        public string Serial
        {
            get { return sSerial; }
            set { sSerial = value.Trim(); }
        }
        public decimal Weight
        {
            get { return dWeight; }
            set { dWeight = value; }
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal, turning "A'B"
        /// into "A''B". A null value becomes an empty string.
        /// </summary>
        private static string SqlText(string Value)
        {
            return (Value == null) ? String.Empty : Value.Replace("'", "''");
        }

        public void Clear()
        {
            sID = String.Empty;
            dQuantity = 0;
            dStockingQty = 0;
            iItem = 0;
            iCounter = 0;
            iTare = 0;
            iPack = 0;
            sTareScan = String.Empty;
            sPackScan = String.Empty;
            sStockScan = String.Empty;
            sLot = String.Empty;
            sBin = String.Empty;
            sSerial = String.Empty;
            dWeight = 0;
            EnteredBin = String.Empty;
            Line = 0;
        }

        /// <summary>
        /// Callers set Lot, Bin, Serial, TareScan, PackScan and StockScan first. Save takes ID,
        /// item, tare and pack from the globals itself. While a tare or pack master is pending, the
        /// row is always inserted with a stocking quantity of 0, and true is returned whatever the
        /// insert result.
        /// </summary>
        public bool Save(decimal Quantity, decimal StockingQty)
        {
            if (GlobalInfo.Options.TareStatus == clsOptions.eStatus.eStatusMaster)
            {
                GlobalInfo.Options.PackStatus = clsOptions.eStatus.eStatusInProcess;
                AddRecord(Quantity);
                // Moves the tare status from master to closed, so the next call skips this branch.
                GlobalInfo.Options.TareStatus = clsOptions.eStatus.eStatusClosed;
                return true;
            }
            else if (GlobalInfo.Options.PackStatus == clsOptions.eStatus.eStatusMaster)
            {
                GlobalInfo.Options.TareStatus = clsOptions.eStatus.eStatusInProcess;
                AddRecord(Quantity);
                // Moves the pack status from master to end-master, so the next call skips this
                // branch.
                GlobalInfo.Options.PackStatus = clsOptions.eStatus.eStatusEndMaster;
                return true;
            }

            if (GlobalInfo.Info.TareDetail)
                GlobalInfo.Options.TareStatus = clsOptions.eStatus.eStatusInProcess;
            if (GlobalInfo.Info.PackDetail)
                GlobalInfo.Options.PackStatus = clsOptions.eStatus.eStatusInProcess;

            bool bTest = true;

            sID = GlobalInfo.Status.ID;
            iItem = GlobalInfo.Items.Item;
            iTare = GlobalInfo.Options.CurrentTare;
            iPack = GlobalInfo.Options.CurrentPack;
            dQuantity = Quantity;
            dStockingQty = StockingQty;

            // If everything is going to the same place, check if the item exists
            //  in the table
            if ((GlobalInfo.Info.Combine != gclsInfo.eCombine.SeparateItems)
              && String.IsNullOrEmpty(GlobalInfo.Details.StockScan))
            {
                // Counts existing rows with exactly the same key, including the scan values, so
                // only an identical detail can be merged. UpdateQuantity uses the same WHERE
                // terms.
                string sTestStr = "SELECT COUNT(*) FROM Details WHERE ID = '" + SqlText(sID) + "' AND Item = " + iItem.ToString()
                   + " AND Tare=" + iTare.ToString() + " AND Pack=" + iPack.ToString() + " AND Lot='" + SqlText(sLot) + "' AND Bin='" + SqlText(sBin) + "' AND Serial='" + SqlText(sSerial)
                   + "' AND TareScan='" + SqlText(sTareScan) + "' AND PackScan='" + SqlText(sPackScan) + "'";
                if (ExecuteScaler(sTestStr))
                {
                    // With a match found, SeparateIfAsk still inserts a new row, CombineItems
                    // always merges, and CombineIfOne merges only single units. For example, under
                    // CombineIfOne a quantity of 1 adds 1 to the existing row, while a quantity of
                    // 5 inserts a new row.
                    switch (GlobalInfo.Info.Combine)
                    {
                        case gclsInfo.eCombine.SeparateIfAsk: // Original, ask if want to separate
                            break;
                        case gclsInfo.eCombine.CombineItems: // Combine everything in the same ID
                            bTest = false;
                            break;
                        case gclsInfo.eCombine.CombineIfOne: // Combine only if the detail is the only one
                            if (Quantity == 1)
                                bTest = false;
                            break;
                    }
                }
            }

            // Update record, otherwise add new record
            if (bTest)
                return AddRecord(Quantity, StockingQty);
            return UpdateQuantity(Quantity, iTare, iPack, StockingQty);
        }

        /// <summary>
        /// Undoes an earlier Save by adding the negative quantity to the matching row. The row's
        /// other key values come from the current fields, so a lookup or Read normally sets them
        /// first. Stocking quantity is left unchanged.
        /// </summary>
        public void Remove(decimal Quantity, int Tare, int Pack)
        {
            // For adjustment programs adjustments, just reverse what we added for update
            UpdateQuantity(-Quantity, Tare, Pack);
        }

        private bool UpdateQuantity(decimal Quantity, int Tare, int Pack)
        {
            return UpdateQuantity(Quantity, Tare, Pack, 0);
        }

        /// <summary>
        /// Reads the current value, adds the delta and writes it back. For example, an existing 3
        /// plus a delta of 2 stores 5, and Remove of 2 then brings it back to 3. The method returns
        /// false unless exactly one row was updated.
        /// </summary>
        private bool UpdateQuantity(decimal Quantity, int Tare, int Pack, decimal StockingQty)
        {
            // The filter also compares TareScan and PackScan, the same as the COUNT check in Save.
            string sWhere = " WHERE ID = '" + SqlText(sID) + "' AND Item = " + iItem.ToString()
              + " AND Tare=" + Tare.ToString() + " AND Pack=" + Pack.ToString() + " AND Lot='" + SqlText(sLot) + "' AND Bin='" + SqlText(sBin) + "' AND Serial='" + SqlText(sSerial)
              + "' AND TareScan='" + SqlText(sTareScan) + "' AND PackScan='" + SqlText(sPackScan) + "'";

            string sSQL = "SELECT Quantity FROM Details" + sWhere;
            decimal dTestQty = db.ExecuteScalerDecimal(sSQL);
            dTestQty += Quantity;

            sSQL = "UPDATE Details SET Quantity=" + dTestQty.ToString() + sWhere;
            if (!ExecuteNonQuery(sSQL))
                return false;

            // A zero stocking delta would not change the column, so the second read and write are
            // skipped.
            if (StockingQty == 0)
                return true;

            sSQL = "SELECT StockingQty FROM Details" + sWhere;
            dTestQty = db.ExecuteScalerDecimal(sSQL);
            dTestQty += StockingQty;

            sSQL = "UPDATE Details SET StockingQty=" + dTestQty.ToString() + sWhere;
            return ExecuteNonQuery(sSQL);
        }

        private bool AddRecord(decimal Quantity)
        {
            return AddRecord(Quantity, 0);
        }

        /// <summary>
        /// Refreshes the key fields and Line from the globals, sets the weight, and then inserts
        /// with a new counter. The three scan fields are emptied afterwards, so a later Save
        /// compares and stores empty scans unless the caller sets them again, while Lot, Bin and
        /// Serial carry over.
        /// </summary>
        private bool AddRecord(decimal Quantity, decimal StockingQty)
        {
            sID = GlobalInfo.Status.ID;
            iItem = GlobalInfo.Items.Item;
            iTare = GlobalInfo.Options.CurrentTare;
            iPack = GlobalInfo.Options.CurrentPack;
            dQuantity = Quantity;
            dStockingQty = StockingQty;
            Line = GlobalInfo.Items.Line;
            SetWeight();

            bool bTest = Add();
            sTareScan = String.Empty;
            sPackScan = String.Empty;
            sStockScan = String.Empty;

            return bTest;
        }

        /// <summary>
        /// Asks the remote system for the custom-form numeric value of the current serial and
        /// stores it as the row weight. When the option is off, the serial is empty or the reply is
        /// empty, dWeight keeps its previous value; an empty reply also shows an error box.
        /// </summary>
        private void SetWeight()
        {
            if (!CalcWeight)
                return;

            if (sSerial.Length == 0)
                return;

            gclsXML XML = new gclsXML("CFFQuery");

            XML.AddTag("CFFType", WeightCFFType);
            XML.AddTag("CFFName", WeightCFFName);
            XML.AddTag("StockCode", GlobalInfo.Items.StockCode);
            XML.AddTag("Warehouse", GlobalInfo.Items.Warehouse);
            XML.AddTag("Serial", sSerial);
            XML.Close();

            string sReturn = GlobalInfo.SYSPRO.Query("EDIQCF", XML.XMLString);
            if (sReturn.Length == 0)
            {
                Window.mBoxError(GlobalInfo.SYSPRO.ErrorString, "CFF Query");
                return;
            }
            XmlNodeList lstNodes = XML.StringToXMLDoc(sReturn);
            // Takes the Numeric child of each CFFQueryResult node, so if several are returned the
            // last one wins. Text that is not a number makes Convert.ToDecimal throw.
            foreach (XmlNode Node in lstNodes)
            {
                if (Node.Name == "CFFQueryResult")
                {
                    foreach (XmlNode CFFNode in Node.ChildNodes)
                    {
                        if (CFFNode.Name == "Numeric")
                            dWeight = Convert.ToDecimal(CFFNode.InnerText);
                    }
                }
            }
        }

        /// <summary>
        /// Totals the weight of every detail in the current document. Any exception from the query
        /// is ignored and 0 is returned.
        /// </summary>
        public decimal GetWeight()
        {
            if (!CalcWeight)
                return 0;

            decimal dWeight = 0;
            try
            {
                dWeight = db.ExecuteScalerDecimal("SELECT SUM(Weight) FROM Details WHERE ID='" + SqlText(GlobalInfo.Status.Current) + "'");
            }
            catch
            {
            }
            return dWeight;
        }

        public bool SerialExists()
        {
            return SerialExists(String.Empty);
        }

        /// <summary>
        /// A non-empty argument takes the place of the current Serial field, and an empty result
        /// returns false without a query. When SameSerials is set and an item is selected, the
        /// count is narrowed to that item, so the same serial under another item does not count.
        /// </summary>
        public bool SerialExists(string Serial)
        {
            string s = (Serial.Length > 0) ? Serial : sSerial;
            if (s.Length == 0)
                return false;

            string sSQL = "SELECT COUNT(*) FROM Details WHERE ID='" + SqlText(GlobalInfo.Status.Current) + "'";
            sSQL += " AND Serial='" + SqlText(s) + "'";
            if (GlobalInfo.Info.SameSerials && GlobalInfo.Items.Item > 0)
                sSQL += " AND Item=" + GlobalInfo.Items.Item.ToString();
            return ExecuteScaler(sSQL);
        }

        public bool LotExists()
        {
            return LotExists(String.Empty);
        }

        /// <summary>
        /// Uses the same fallback rule as SerialExists, but always checks across every item of the
        /// current document.
        /// </summary>
        public bool LotExists(string Lot)
        {
            string s = (Lot.Length > 0) ? Lot : sLot;
            if (s.Length == 0)
                return false;
            string sSQL = "SELECT COUNT(*) FROM Details WHERE ID='" + SqlText(GlobalInfo.Status.Current) + "'";
            sSQL += " AND Lot='" + SqlText(s) + "'";
            return ExecuteScaler(sSQL);
        }

        /// <summary>
        /// Sums the detail quantities of a lot in the current document, joined to Items so that a
        /// stock code can narrow the sum. An empty stock code sums across all stock codes.
        /// </summary>
        public decimal LotQuantity(string Lot, string StockCode)
        {
            string sL = (Lot.Length > 0) ? Lot : sLot;
            if (String.IsNullOrEmpty(sL))
                return 0;

            string sSQL = "SELECT Sum(Details.Quantity) FROM Details INNER JOIN Items ON (Details.ID = Items.ID) AND (Details.Item=Items.Item) WHERE Details.ID='" + SqlText(GlobalInfo.Status.Current) + "'";

            sSQL += " AND Details.Lot='" + SqlText(sL) + "'";
            if (!String.IsNullOrEmpty(StockCode))
                sSQL += " AND Items.StockCode='" + SqlText(StockCode) + "'";
            return ExecuteSum(sSQL);
        }

        /// <summary>
        /// Works like the two-argument form, but the bin also falls back to the current Bin field.
        /// When both the argument and the field are empty, no bin filter is added.
        /// </summary>
        public decimal LotQuantity(string Lot, string Bin, string StockCode)
        {
            string sL = (Lot.Length > 0) ? Lot : sLot;
            if (String.IsNullOrEmpty(sL))
                return 0;

            string sB = (Bin.Length > 0) ? Bin : sBin;
            string sSQL = "SELECT Sum(Details.Quantity) FROM Details INNER JOIN Items ON (Details.ID = Items.ID) AND (Details.Item=Items.Item) WHERE Details.ID='" + SqlText(GlobalInfo.Status.Current) + "'";

            sSQL += " AND Details.Lot='" + SqlText(sL) + "'";
            if (!String.IsNullOrEmpty(sB))
                sSQL += " AND Details.Bin='" + SqlText(sB) + "'";
            if (!String.IsNullOrEmpty(StockCode))
                sSQL += " AND Items.StockCode='" + SqlText(StockCode) + "'";
            return ExecuteSum(sSQL);
        }

        //------------------------------ Lookup Stuff ------------------------------//

        public bool LookUp()
        {
            // Opens a full lookup of every detail in the current document in tare, pack, item,
            // lot, bin and counter order. A typical use calls NextMatch while EOF() is false, then
            // CloseLookup.
            string sLookUp = "SELECT * FROM Details WHERE ID = '" + SqlText(GlobalInfo.Status.Current) + "'";

            sLookUp += " ORDER BY Tare, Pack, Item, Lot, Bin, Counter";

            bMinLookup = false;
            return StartLookup(sLookUp);
        }

        public bool LookUpTare(int Number)
        {
            string sLookUp = "SELECT * FROM Details WHERE ID = '" + SqlText(GlobalInfo.Status.Current) + "'";
            sLookUp = sLookUp + " AND Tare = " + Number.ToString();

            sLookUp += " ORDER BY Item";

            bMinLookup = false;
            return StartLookup(sLookUp);
        }

        public bool LookUpPack(int Number)
        {
            string sLookUp = "SELECT * FROM Details WHERE ID = '" + SqlText(GlobalInfo.Status.Current) + "'";
            sLookUp = sLookUp + " AND Pack = " + Number.ToString();

            sLookUp += " ORDER BY Item";

            bMinLookup = false;
            return StartLookup(sLookUp);
        }

        /// <summary>
        /// Matches a scan value against any of the three scan columns, so tare, pack and stock
        /// license plates are all found.
        /// </summary>
        public bool LookUpScan(string Scan)
        {
            string sLookUp = "SELECT * FROM Details WHERE ID='" + SqlText(GlobalInfo.Status.Current) + "'";
            sLookUp = sLookUp + " AND (TareScan='" + SqlText(Scan) + "' OR PackScan='" + SqlText(Scan) + "' OR StockScan='" + SqlText(Scan) + "')";

            bMinLookup = false;
            return StartLookup(sLookUp);
        }

        // For Remove only, add up quantity based on the entered Bin and Lot
        public bool LookUpEnteredBin(int Line, string Bin, string Lot)
 {
     // Groups by lot as well as bin and line, so each lot in the entered bin yields its own row
     // with a summed quantity.
     string sLookUp = "select ID, EnteredBin, Bin, Lot, Line, sum(Quantity) as Quantity from Details where ID='" + SqlText(GlobalInfo.Status.Current) + "' and Line=" + Line.ToString() + " and Bin='" + SqlText(Bin) + "'";
     sLookUp += " Group by ID, Line, EnteredBin, Bin, Lot ";
     // The grouped result has no Item, Counter or scan columns, so SetFields must stop early.
     bMinLookup = true;
     return StartLookup(sLookUp);
 }

        public bool SumQuantities()
        {
            // Returns one summed row per line, bin and lot for the whole document, read through
            // the same minimum SetFields path.
            string sLookUp = "select ID, Bin, Lot, Line, sum(Quantity) as Quantity from Details where ID='" + SqlText(GlobalInfo.Status.Current) + "' Group by ID, Line, Bin, Lot ";
            bMinLookup = true;
            return StartLookup(sLookUp);
        }

        /// <summary>
        /// Loads the single detail with this counter into the fields and closes the reader at once.
        /// The method returns false and leaves the fields unchanged when no row matches.
        /// </summary>
        public bool Read(int Counter)
        {
            string sLookUp = "select * from Details where ID='" + SqlText(GlobalInfo.Status.Current) + "' and Counter=" + Counter.ToString();
            if (StartLookup(sLookUp))
            {
                NextMatch();
                CloseLookup();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Closes any earlier reader first, because only one lookup can be open. The first row is
        /// read here, so a successful start leaves dr on a row that NextMatch has not yet copied. A
        /// query with no rows closes the reader and returns false.
        /// </summary>
        private bool StartLookup(string cText)
        {
            if (bActive)
                dr.Close();
            bActive = false;

            dr = db.ExecuteReader(cText);
            if (db.Exception)
                db.DisplayError("Detail");
            bEOF = !dr.Read();
            if (bEOF)
            {
                dr.Close();
                bActive = false;
            }
            else
                bActive = true;
            return (!bEOF);
        }

        /// <summary>
        /// Copies the row that dr is on, then advances. The return value is true when that advance
        /// found no further row, the same as EOF(), so the copied data is valid even when true is
        /// returned.
        /// </summary>
        public bool NextMatch()
        {
            if (bEOF) return false;

            SetFields();

            bEOF = !dr.Read();
            return bEOF;
        }

        public bool EOF()
        {
            return bEOF;
        }

        public bool Active()
        {
            return bActive;
        }

        /// <summary>
        /// Releases the reader if open. Calling it again does nothing.
        /// </summary>
        public void CloseLookup()
        {
            if (bActive)
                dr.Close();
            bActive = false;
        }

        /// <summary>
        /// Column names must exist in the current result set. The three grouped lookups supply only
        /// the first five, which is why bMinLookup ends the method after Line.
        /// </summary>
        private void SetFields()
        {
            sID = dr["ID"].ToString();
            dQuantity = Convert.ToDecimal(dr["Quantity"]);
            sBin = dr["Bin"].ToString();
            sLot = dr["Lot"].ToString();
            Line = Convert.ToInt32(dr["Line"]);

            if (bMinLookup)
                return;

            EnteredBin = dr["EnteredBin"].ToString();
            iItem = Convert.ToInt32(dr["Item"]);
            iCounter = Convert.ToInt32(dr["Counter"]);
            iTare = Convert.ToInt32(dr["Tare"]);
            iPack = Convert.ToInt32(dr["Pack"]);
            sTareScan = dr["TareScan"].ToString();
            sPackScan = dr["PackScan"].ToString();
            sStockScan = dr["StockScan"].ToString();
            sSerial = dr["Serial"].ToString();
            dWeight = Convert.ToDecimal(dr["Weight"]);
            dStockingQty = Convert.ToDecimal(dr["StockingQty"]);
        }

        //------------------------------ Insert, Update & Delete Stuff ------------------------------//

        public bool Add()
        {
            return Add(true);
        }

        /// <summary>
        /// Passing false keeps the counter already in the field, as FromXML does for imported rows.
        /// Otherwise the next counter is taken from the status. The value list must follow the
        /// column list order. The insert counts as a success only when one row is affected.
        /// </summary>
        public bool Add(bool UpdateCounter)
        {
            if (UpdateCounter)
                iCounter = GlobalInfo.Status.IncrementCounter();

            string cSQLStmt = "INSERT INTO Details (ID, Item, Counter, Quantity, Tare, Pack, TareScan, PackScan, Lot, Bin, Serial, Weight, StockingQty, StockScan, EnteredBin, Line ) ";
            cSQLStmt = cSQLStmt + "values ('" +
              SqlText(sID) + "', " + iItem.ToString() + ", " + iCounter.ToString() + ", " + dQuantity.ToString() + ", " +
              iTare.ToString() + ", " + iPack.ToString() + ", '" + SqlText(sTareScan) + "', '" + SqlText(sPackScan) + "', '" + SqlText(sLot) + "', '" + SqlText(sBin) + "', '" + SqlText(sSerial) + "'," +
              dWeight.ToString() + "," + dStockingQty.ToString() + ",'" + SqlText(sStockScan) + "','" + SqlText(EnteredBin) + "'," + Line.ToString() + ")";
            return ExecuteNonQuery(cSQLStmt);
        }

        public bool CreateTable()
        {
            // Quantity and StockingQty are created as numeric(18,6). The constructor's later
            // checks may still alter columns after this runs.
            string cSQLStmt = "CREATE TABLE Details (ID nvarchar(20), Item int, Counter int, Quantity numeric(18,6), Tare int, Pack int, TareScan nvarchar(20), PackScan nvarchar(20), Lot nvarchar(50), Bin nvarchar(20), Serial nvarchar(50), Weight numeric(8,3), StockingQty numeric(18,6), StockScan nvarchar(50), EnteredBin nvarchar(20), Line numeric(4,0))";
            return ExecuteNonQuery(cSQLStmt);
        }

        public bool ClearTable()
        {
            // Removes the details of every document, not just the current one.
            string cSQLStmt = "DELETE FROM Details";
            return (ExecuteNonQuery(cSQLStmt));
        }

        public bool ClearItem(int iItem)
        {
            // Deletes all details of the item within the current document. The parameter hides the
            // field of the same name. True is returned only when exactly one row was removed.
            string cSQLStmt = "DELETE FROM Details WHERE ID='" + SqlText(GlobalInfo.Status.Current) + "' AND Item=" + iItem.ToString();
            return (ExecuteNonQuery(cSQLStmt));
        }

        public bool ClearItem(int iItem, int iCounter)
        {
            string cSQLStmt = "DELETE FROM Details WHERE ID='" + SqlText(GlobalInfo.Status.Current) + "' AND Item=" + iItem.ToString() + " AND Counter=" + iCounter.ToString();
            return (ExecuteNonQuery(cSQLStmt));
        }

        public bool ClearScan(string sScan)
        {
            string cSQLStmt = "DELETE FROM Details WHERE ID='" + SqlText(GlobalInfo.Status.Current) + "'";
            cSQLStmt = cSQLStmt + " AND (TareScan='" + SqlText(sScan) + "' OR PackScan='" + SqlText(sScan) + "' OR StockScan='" + SqlText(sScan) + "')";
            return (ExecuteNonQuery(cSQLStmt));
        }

        public string ViewName
        {
            get { return sView; }
        }

        /// <summary>
        /// Builds the grid query column by column and records each selected column's zero-based
        /// position. For example, for VMI with tare and pack detail and no lot, bin, serial or scan
        /// capture, the positions are StockCode 0, Quantity 1, Tare 2, Pack 3, Item 4 and Counter
        /// 5. Resetting every position to -1 first keeps columns from an earlier call from showing.
        /// </summary>
        public DataTable View()
        {
            sView = "Details";

            int iCount = -1;
            string sTemp = "SELECT ";
            ExtraInView = -1;
            StockInView = -1;
            LineInView = -1;
            QuantityInView = -1;
            TareInView = -1;
            PackInView = -1;
            LotInView = -1;
            BinInView = -1;
            SerialInView = -1;
            ScanInView = -1;
            WeightInView = -1;
            ItemInView = -1;
            CounterInView = -1;

            if (GlobalInfo.gblProgram != gclsInfo.eProgram.eVMI
              && GlobalInfo.gblProgram != gclsInfo.eProgram.eStockTake
              && GlobalInfo.gblProgram != gclsInfo.eProgram.eCycleCounting)
            {
                sTemp = sTemp + "Items.Extra, ";
                iCount++;
                ExtraInView = iCount;
            }

            sTemp = sTemp + "Items.StockCode";
            iCount++;
            StockInView = iCount;

            if (GlobalInfo.gblProgram != gclsInfo.eProgram.eVMI
              && GlobalInfo.gblProgram != gclsInfo.eProgram.eStockTake
              && GlobalInfo.gblProgram != gclsInfo.eProgram.eCycleCounting)
            {
                sTemp = sTemp + ", Details.Line";
                iCount++;
                LineInView = iCount + 2;
            }

            sTemp = sTemp + ", Details.Quantity";
            iCount++;
            QuantityInView = iCount;

            switch (GlobalInfo.Info.Detail)
            {
                case gclsInfo.eDetail.eDetailPack:
                    sTemp = sTemp + ", Details.Pack";
                    iCount++;
                    PackInView = iCount;
                    break;
                case gclsInfo.eDetail.eDetailTare:
                    sTemp = sTemp + ", Details.Tare";
                    iCount++;
                    TareInView = iCount;
                    break;
                case gclsInfo.eDetail.eDetailBoth:
                    sTemp = sTemp + ", Details.Tare, Details.Pack";
                    iCount = iCount + 2;
                    TareInView = iCount - 1;
                    PackInView = iCount;
                    break;
            }

            // If the Bin is asked twice, its checked down below
            if (GlobalInfo.Options.LotCapture == clsOptions.eLots.Yes
              || GlobalInfo.Options.LotCapture == clsOptions.eLots.Validate)
            {
                sTemp = sTemp + ", Details.Lot";
                iCount++;
                LotInView = iCount;
            }

            if (GlobalInfo.Options.BinCapture == clsOptions.eCapture.DoNotAsk
              || GlobalInfo.Options.BinCapture == clsOptions.eCapture.AskOnce
              || GlobalInfo.Options.BinCapture == clsOptions.eCapture.Track)
            {
                sTemp = sTemp + ", Details.Bin";
                iCount++;
                BinInView = iCount;
            }

            if (GlobalInfo.Options.SerialCapture != clsOptions.eSerials.No)
            {
                sTemp = sTemp + ", Details.Serial";
                iCount++;
                SerialInView = iCount;
            }

            // The three scan columns are selected together, and ScanInView marks the first of
            // them. This is why the count rises by three.
            if (GlobalInfo.Info.ScanInterface != gclsInfo.eScanInterface.None
              && GlobalInfo.Options.ScanInterface != clsOptions.eScanInterface.eScanInterfaceNo)
            {
                sTemp = sTemp + ", Details.TareScan, Details.PackScan, Details.StockScan";
                ScanInView = iCount + 1;
                iCount = iCount + 3;
            }

            if (GlobalInfo.gblProgram != gclsInfo.eProgram.eVMI
              && GlobalInfo.gblProgram != gclsInfo.eProgram.eStockTake
              && GlobalInfo.gblProgram != gclsInfo.eProgram.eCycleCounting)
            {
                sTemp = sTemp + ", Details.Weight";
                iCount++;
                WeightInView = iCount;
            }

            sTemp = sTemp + ", Details.Item, Details.Counter FROM Details INNER JOIN Items ON (Details.ID = Items.ID) AND (Details.Item=Items.Item) WHERE ((Details.ID)='" + SqlText(GlobalInfo.Status.Current) + "')";
            // Item and Counter always come last, so their positions follow every optional column.
            ItemInView = iCount + 1;
            CounterInView = iCount + 2;

            SqlCeDataAdapter DataAdapter = new SqlCeDataAdapter(sTemp, db.Connection);
            DataSet DataSet = new DataSet();
            DataAdapter.Fill(DataSet, sView);

            // Make files so that what is seen isn't an issue
            foreach (DataRow dr in DataSet.Tables[sView].Rows)
            {
                if (ExtraInView != -1)
                    dr[ExtraInView] = gmdlChecks.ReformBasedOnProgram(dr[ExtraInView].ToString());
                if (ScanInView != -1)
                {
                    string s1 = gmdlChecks.DisplayLP(dr[ScanInView].ToString());
                    string s2 = gmdlChecks.DisplayLP(dr[ScanInView + 1].ToString());
                    string s3 = gmdlChecks.DisplayLP(dr[ScanInView + 2].ToString());
                    // Merges the scans into the TareScan column: "tare/pack" when both are
                    // present, otherwise the one present, otherwise the stock scan. For example,
                    // tare "T1" and pack "P2" give "T1/P2", and only stock "S3" gives "S3".
                    if (!String.IsNullOrEmpty(s1))
                    {
                        if (!String.IsNullOrEmpty(s2))
                            s1 += "/" + s2;
                    }
                    else if (!String.IsNullOrEmpty(s2))
                        s1 = s2;
                    else
                        s1 = s3;
                    dr[ScanInView] = s1;
                }
            }
            return DataSet.Tables[sView];
        }

        /// <summary>
        /// Adds nothing for a column that View did not select, so the grid style matches the
        /// DataTable.
        /// </summary>
        private void AddColumn(ref DataGridTableStyle ts, int ViewTest, string Name, string Text, int Width)
        {
            if (ViewTest == -1)
                return;

            DataGridTextBoxColumn column = new DataGridTextBoxColumn();
            column.MappingName = Name;
            column.Width = Width;
            column.HeaderText = Text;
            ts.GridColumnStyles.Add(column);
        }

        /// <summary>
        /// Reads the positions set by View, so View must be called first. Widths scale with the
        /// display factor, so 80 at a factor of 1.5 becomes 120. PackScan, StockScan, Item and
        /// Counter get width 0, which keeps them in the table but hides them, leaving the merged
        /// License Plate column visible.
        /// </summary>
        public DataGridTableStyle Style(System.Drawing.Font f, DataGrid c)
        {
            DataGridTableStyle ts = new DataGridTableStyle();
            ts.MappingName = sView;

            AddColumn(ref ts, ExtraInView, "Extra", " Order ", (int)(50 * GlobalInfo.gblDisplayFactor.Width));
            AddColumn(ref ts, StockInView, "StockCode", " Stock Code ", (int)(80 * GlobalInfo.gblDisplayFactor.Width));
            AddColumn(ref ts, LineInView, "Line", "Line", (int)(30 * GlobalInfo.gblDisplayFactor.Width));
            AddColumn(ref ts, QuantityInView, "Quantity", "  Qty", (int)(40 * GlobalInfo.gblDisplayFactor.Width));
            AddColumn(ref ts, TareInView, "Tare", " Tare", (int)(40 * GlobalInfo.gblDisplayFactor.Width));
            AddColumn(ref ts, PackInView, "Pack", " Pack", (int)(40 * GlobalInfo.gblDisplayFactor.Width));
            AddColumn(ref ts, BinInView, "Bin", " Bin", (int)(40 * GlobalInfo.gblDisplayFactor.Width));
            AddColumn(ref ts, LotInView, "Lot", " Lot", (int)(60 * GlobalInfo.gblDisplayFactor.Width));
            AddColumn(ref ts, SerialInView, "Serial", " Serial", (int)(80 * GlobalInfo.gblDisplayFactor.Width));
            AddColumn(ref ts, ScanInView, "TareScan", " License Plate", (int)(80 * GlobalInfo.gblDisplayFactor.Width));
            AddColumn(ref ts, ScanInView, "PackScan", " ", 0);
            AddColumn(ref ts, ScanInView, "StockScan", " ", 0);
            AddColumn(ref ts, WeightInView, "Weight", " Weight", (int)(60 * GlobalInfo.gblDisplayFactor.Width));

            AddColumn(ref ts, ItemInView, "Item", " ", 0);
            AddColumn(ref ts, CounterInView, "Counter", " ", 0);

            return ts;
        }

        public void ToXML(gclsXML XML)
        {
            // Writes the current document's rows in counter order, the order FromXML will reinsert
            // them.
            db.ToXML(XML, "Details", "SELECT * FROM Details WHERE ID='" + SqlText(GlobalInfo.Status.Current) + "' ORDER BY Counter");
        }

        /// <summary>
        /// Inserts one row described by the node's attributes and keeps its counter. Unknown
        /// attributes are ignored, and missing ones keep the empty or zero values set by Clear.
        /// Lot, Bin and Serial go straight into the fields, skipping the trimming and padding done
        /// by the property setters.
        /// </summary>
        public void FromXML(XmlNode Node)
        {
            Clear();

            XmlAttribute a = null;
            foreach (object oAttribute in Node.Attributes)
            {
                a = (XmlAttribute)(oAttribute);
                switch (a.Name)
                {
                    case "ID":
                        sID = a.InnerText;
                        break;
                    case "Item":
                        iItem = Convert.ToInt32(a.InnerText);
                        break;
                    case "Counter":
                        iCounter = Convert.ToInt32(a.InnerText);
                        break;
                    case "Quantity":
                        dQuantity = Convert.ToDecimal(a.InnerText);
                        break;
                    case "Tare":
                        iTare = Convert.ToInt32(a.InnerText);
                        break;
                    case "Pack":
                        iPack = Convert.ToInt32(a.InnerText);
                        break;
                    case "TareScan":
                        sTareScan = a.InnerText;
                        break;
                    case "PackScan":
                        sPackScan = a.InnerText;
                        break;
                    case "StockScan":
                        sStockScan = a.InnerText;
                        break;
                    case "Lot":
                        sLot = a.InnerText;
                        break;
                    case "Bin":
                        sBin = a.InnerText;
                        break;
                    case "Serial":
                        sSerial = a.InnerText;
                        break;
                    case "Weight":
                        dWeight = Convert.ToDecimal(a.InnerText);
                        break;
                    case "StockingQty":
                        dStockingQty = Convert.ToDecimal(a.InnerText);
                        break;
                    case "EnteredBin":
                        EnteredBin = a.InnerText;
                        break;
                    case "Line":
                        Line = Convert.ToInt32(a.InnerText);
                        break;
                }
            }
            Add(false);
        }

        /// <summary>
        /// Counts success only when exactly one row is affected, so statements that touch zero or
        /// several rows return false. A database exception shows an error and returns false.
        /// </summary>
        private bool ExecuteNonQuery(string cText)
        {
            CmdResponse = db.ExecuteNonQuery(cText);
            if (db.Exception)
            {
                CmdResponse = 0;
                db.DisplayError("Detail");
            }
            return (CmdResponse == 1);
        }

        /// <summary>
        /// Returns true when a count query gives more than zero. An exception shows an error and
        /// counts as zero.
        /// </summary>
        public bool ExecuteScaler(string cText)
        {
            CmdResponse = db.ExecuteScalerInteger(cText);
            if (db.Exception)
            {
                CmdResponse = 0;
                db.DisplayError("Detail");
            }
            return (CmdResponse > 0);
        }

        /// <summary>
        /// An exception shows an error and yields 0, the same result as an empty sum.
        /// </summary>
        public decimal ExecuteSum(string cText)
        {
            decimal dSum = db.ExecuteScalerDecimal(cText);
            if (db.Exception)
            {
                dSum = 0;
                db.DisplayError("Detail");
            }
            return dSum;
        }

        public SqlCeCommand Command
        {
            get { return db.Command; }
        }

        //-------------------------- Special Checks -------------------------//

        public bool SpecialCheck()
        {
            // Other Special settings always pass. The query is not limited to the current
            // document, and a failing query counts as zero, so the check then passes.
            bool bCheck = true;
            if (GlobalInfo.Info.Special == "KBL")
            {
                // Make sure none of the items placed in have a not AAA stockcode and a lot of 1
                string sSQL = "Select count(*) from Details d join Items i on d.ID=i.ID and d.Item=i.Item Where i.StockCode<>'AAA' and d.Lot='1'";
                bCheck = (ExecuteSum(sSQL) == 0);
            }
            return bCheck;
        }
    }
}
