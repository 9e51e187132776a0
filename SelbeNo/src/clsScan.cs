/*
 * Maps rows of the local SQL Server CE table Scans onto public fields, and reads and writes them
 * by building SQL text with text values passed through SqlValue. A lookup keeps an open data
 * reader in the object. StartLookUp reads one row ahead, NextMatch copies that row into the fields
 * and advances, EOF turns true once no row is left, and CloseLookup releases the reader. Callers
 * therefore loop on NextMatch while EOF is false, then close. Writes go through the private
 * ExecuteNonQuery. The constructor creates the table when it is absent and upgrades older column
 * layouts in place.
 */
using System;
using System.Globalization;
using System.Data.SqlServerCe;
using SelbeNo;

using System.Windows.Forms;
using System.Xml;
using System.Web;

namespace SelbeNo
{
    public class clsScan
    {

        /// <summary>
        /// Stored in ScanStatus as its integer value, numbered from 0 in this declaration order.
        /// </summary>
        public enum eScanStatus : int {eScanOpen, eScanComplete, eScanChecking, eScanInProcess};

        public string ID;
        public string Scan;

        public string TareInfo; 
        public string PackInfo;
        public string StockInfo;
        public int Counter;
        public int Tare;
        public int Pack;
        public string StockCode;
        public decimal Quantity;

        public decimal Weight;

        public string Extra;
        public int Line;
        public int Item;
        public string Warehouse;
        public string Lot;
        public string Serial;
        public string Bin;
        public decimal ToShip;
        public gclsInfo.eYesNo DetailPick;
        public eScanStatus ScanStatus;

        /// <summary>
        /// Reader state for the current lookup: bEOF is true when no unread row remains, and
        /// bActive is true while the reader is open.
        /// </summary>
        SqlCeDataReader dr;
        bool bEOF;
        bool bActive;
        gclsDatabase db;

        /// <summary>
        /// Holds the last count or affected-row figure returned by db.
        /// </summary>
        int CmdResponse;

        /// <summary>
        /// True when a positive ToShip differs from Quantity. Quantity 10 with ToShip 4 is split,
        /// while ToShip 0 or 10 is not.
        /// </summary>
        public bool Split
        {
            get
            {
                return this.ToShip > 0 && this.ToShip != this.Quantity;
            }
        }

        /// <summary>
        /// Doubles single quotes for a SQL string literal, so it's becomes it''s; null becomes
        /// empty text.
        /// </summary>
        private static string SqlValue(string value)
        {
            if (value == null)
                return string.Empty;
            return value.Replace("'", "''");
        }

        public void IncrementCounter()
        {
            Counter++;
        }

        /// <summary>
        /// Sets Counter one above the highest stored for this ID, so a highest value of 7 gives 8.
        /// </summary>
        public void NextCounter()
        {
            var cmd = "SELECT Top(1) Counter FROM Scans WHERE ID='" + SqlValue(ID) + "' Order By Counter desc";
            Counter = db.ExecuteScalerInteger(cmd) + 1;
        }

        public void IncrementTare()
        {
            Tare++;
        }
        public void IncrementPack()
        {
            Pack++;
        }

        /// <summary>
        /// Prefers tare, then pack, then stock text; LowestScan below uses the reverse order.
        /// </summary>
        public string HighestScan()
        {
            if (!string.IsNullOrEmpty(TareInfo))
                return TareInfo;

            if (!string.IsNullOrEmpty(PackInfo))
                return PackInfo;

            if (!string.IsNullOrEmpty(StockInfo))
                return StockInfo;

            return string.Empty;
        }

        public string LowestScan()
        {

            if (!string.IsNullOrEmpty(StockInfo))
                return StockInfo;

            if (!string.IsNullOrEmpty(PackInfo))
                return PackInfo;

            if (!string.IsNullOrEmpty(TareInfo))
                return TareInfo;

            return string.Empty;
        }

        public void Clear()
        {
            ID = string.Empty;
            Scan = string.Empty;

            TareInfo = string.Empty;
            PackInfo = string.Empty;
            StockInfo = string.Empty;
            Counter = 0;
            Tare = 0;
            Pack = 0;
            StockCode = string.Empty;
            Quantity = 0;
            
            Weight = 0;

            Extra = string.Empty;
            Line = 0;
            Item = 0;
            Warehouse = string.Empty;
            Lot = string.Empty;
            Serial = string.Empty;
            Bin = string.Empty;
            ToShip = 0;
            DetailPick = gclsInfo.eYesNo.No;
            ScanStatus = eScanStatus.eScanOpen;
        }

        /// <summary>
        /// Numeric columns are read with Convert, which throws on DBNull, so those columns must
        /// hold values.
        /// </summary>
        private void SetFields()
        {
            ID = dr["ID"].ToString();
            Scan = dr["Scan"].ToString();
            TareInfo = dr["TareInfo"].ToString();
            PackInfo = dr["PackInfo"].ToString();
            StockInfo = dr["StockInfo"].ToString();
            Counter = Convert.ToInt32(dr["Counter"]);
            Tare = Convert.ToInt32(dr["Tare"]);
            Pack = Convert.ToInt32(dr["Pack"]);
            StockCode = dr["StockCode"].ToString();
            Quantity = Convert.ToDecimal(dr["Quantity"]);
            Extra = dr["Extra"].ToString();
            Line = Convert.ToInt32(dr["Line"]);
            Item = Convert.ToInt32(dr["Item"]);
            Warehouse = dr["Warehouse"].ToString();
            Lot = dr["Lot"].ToString();
            Bin = dr["Bin"].ToString();
            ToShip = Convert.ToDecimal(dr["ToShip"]);
            // DetailPick and ScanStatus are stored as integers and cast back to their enums.
            DetailPick = (gclsInfo.eYesNo)Convert.ToInt32(dr["DetailPick"]);
            ScanStatus = (eScanStatus)Convert.ToInt32(dr["ScanStatus"]);
            Serial = dr["Serial"].ToString();
            Weight = Convert.ToDecimal(dr["Weight"]);
        }

        public bool CheckScanByScan(string tmpID, string tmpScan)
        {
            // Counts rows with this exact ID and Scan; any count of one or more means the scan is
            // already stored.
            var cmd = "SELECT COUNT(*) FROM Scans WHERE ID='" + SqlValue(tmpID) + "' AND Scan='" + SqlValue(tmpScan) + "'";
            CmdResponse = db.ExecuteScalerInteger(cmd);

            if (CmdResponse >= 1)
                return true;
            return false;
        }

        /// <summary>
        /// Unlike CheckScanByScan, the Scan argument is matched against TareInfo or PackInfo, not
        /// the Scan column.
        /// </summary>
        public bool CheckScan(string ID, string Scan)
        {
            var cmd = "SELECT COUNT(*) FROM Scans WHERE ID='" + SqlValue(ID) + "' AND (TareInfo='" + SqlValue(Scan) + "' OR PackInfo='" + SqlValue(Scan) + "')";
            CmdResponse = db.ExecuteScalerInteger(cmd);

            if (CmdResponse >= 1)
                return true;
            return false;
        }

        /// <summary>
        /// Uses the current ID field and removes rows whose Scan or PackInfo equals the argument.
        /// </summary>
        public bool RemoveScan(string Scan)
        {
            var cmd = 
                "DELETE FROM Scans WHERE ID='" + SqlValue(ID) + "' AND (Scan='" + SqlValue(Scan) + "' OR PackInfo='" + SqlValue(Scan) + "')"; 


            return ExecuteNonQuery(cmd);
        }


        public bool LookUpByID()
        {
            return LookUpByID(string.Empty);
        }

        /// <summary>
        /// An empty argument keeps the current ID; rows come back ordered by Scan.
        /// </summary>
        public bool LookUpByID(string IDToLookup)
        {
            if (!string.IsNullOrEmpty(IDToLookup))
                ID = IDToLookup;

            var cText = "SELECT *";
            cText = cText + " FROM Scans";
            cText = cText + " WHERE ID='" + SqlValue(ID) + "'";
            cText = cText + " ORDER BY Scan";

            return StartLookUp(cText);
        }



        public bool LookUpByScan()
        {
            return LookUpByScan(string.Empty);
        }

        /// <summary>
        /// Also matches PackInfo, as RemoveScan does.
        /// </summary>
        public bool LookUpByScan(string ScanToLookup)
        {
            if (!string.IsNullOrEmpty(ScanToLookup))
                Scan = ScanToLookup;
             
            string cText = "SELECT * FROM Scans WHERE ID='" + SqlValue(ID) + "' AND (Scan='" + SqlValue(Scan) + "' OR PackInfo='" + SqlValue(Scan) + "')";

            return StartLookUp(cText);

        }


        /// <summary>
        /// Reads the first row ahead without copying it into the fields; on an empty result, the
        /// reader is closed at once and false is returned.
        /// </summary>
        public bool StartLookUp(string sLookup)
        {

            dr = db.ExecuteReader(sLookup);
            bEOF = !dr.Read();
            if (bEOF)
            {
                // Because the reader is closed here and bActive is false, a later CloseLookup does
                // nothing.
                dr.Close();
                bActive = false;
            }
            else
            {
                bActive = true;
            }

            return !bEOF;
        }

        /// <summary>
        /// Copies the row read ahead into the fields, then reads the next one. After the last row
        /// EOF is true, but the reader stays open until CloseLookup.
        /// </summary>
        public string NextMatch()
        {
            if (bEOF)
                return string.Empty;
            SetFields();
            bEOF = !dr.Read();
            return Scan;

        }


        public bool EOF
        {
            get
            {
                return bEOF;
            }
        }

        public bool Active
        {
            get
            {
                return bActive;
            }
        }

        public void CloseLookup()
        {
            // The bActive guard keeps a reader already closed by StartLookUp from being closed
            // again.
            if (bActive)
                dr.Close();
            bActive = false;
        }


        public bool Add()
        {
            // The column order here must match the values list built below.
            var cText = "INSERT INTO Scans (ID, Scan, TareInfo, PackInfo, Counter, Tare, Pack, StockCode, Quantity, Extra, Line, Item, Warehouse, Lot, Bin, ToShip, DetailPick, ScanStatus, Serial, Weight, StockInfo) ";
            // Decimals use the invariant culture, so the SQL always gets a dot as the decimal
            // separator, as in 2.5 rather than 2,5.
            cText = cText + "values ('" + SqlValue(ID) + "', '" + SqlValue(Scan) + "', '" + SqlValue(TareInfo) + "', '" + SqlValue(PackInfo) + "', " + Counter.ToString() + ", " + Tare.ToString() + ", " + Pack.ToString() + ", '" + SqlValue(StockCode) + "', " + Quantity.ToString(CultureInfo.InvariantCulture) + ", '" + SqlValue(Extra) + "', " + Line.ToString() + ", " + Item.ToString() + ", '" + SqlValue(Warehouse) + "', '" + SqlValue(Lot) + "', '" + SqlValue(Bin) + "', " + ToShip.ToString(CultureInfo.InvariantCulture) + ", " + ((int)DetailPick).ToString() + ", " + ((int)ScanStatus).ToString() + ", '" + Serial.ToSqlString() + "'," + Weight.ToString(CultureInfo.InvariantCulture) + ",'" + SqlValue(StockInfo) + "')";

            return ExecuteNonQuery(cText);
        }

        public bool Change(string NewScan, string NewTare, string NewPack)
        {
            var cText = "UPDATE Scans SET Scan='" + SqlValue(NewScan) + "', TareInfo='" + SqlValue(NewTare) + "', PackInfo='" + SqlValue(NewPack) + "'";
            cText = cText + " WHERE ID='" + SqlValue(ID) + "' AND Scan='" + SqlValue(Scan) + "' AND Counter=" + Counter.ToString();
            // The fields change only after the WHERE clause has captured the old Scan, so the
            // statement still finds the existing row.
            Scan = NewScan;
            TareInfo = NewTare;
            PackInfo = NewPack;
            return ExecuteNonQuery(cText);
        }

        /// <summary>
        /// A non-empty ID argument replaces the ID field through LookUpByID. Each row's Scan goes
        /// to mdlLicensePlates.PickLicensePlate, with ToShip added for detail-picked rows.
        /// CloseLookup runs even when nothing was found, and then does nothing.
        /// </summary>
        public void ResetPlates(string ID)
        {
            if (LookUpByID(ID))
            {
                GlobalInfo.gblMessage.ShowMessage("Resetting license plates");
                while (EOF == false)
                {
                    NextMatch();
                    if (DetailPick == gclsInfo.eYesNo.Yes)
                    {
                        mdlLicensePlates.PickLicensePlate(Scan, true, ToShip);
                    }
                    else
                    {
                        mdlLicensePlates.PickLicensePlate(Scan, true);
                    }
                }
                GlobalInfo.gblMessage.HideMessage();
            }
            CloseLookup();
        }

        /// <summary>
        /// Every value is written as quoted text. The SET values and the WHERE keys come from the
        /// same current fields, so listing ID, Scan or Counter can only rewrite a row that already
        /// holds those values. Change builds its WHERE from the old Scan instead.
        /// </summary>
        public bool Update(string[] Fields)
        {
            var cText = "UPDATE Scans SET ";
            int i = 0;
            string cValue = string.Empty;

            for (i = 0; i < Fields.Length; i++)
            {
                switch (Fields[i])
                {
                    case "ID":
                        cValue = ID;
                        break;
                    case "Scan":
                        cValue = Scan;
                        break;
                    case "TareInfo":
                        cValue = TareInfo;
                        break;
                    case "PackInfo":
                        cValue = PackInfo;
                        break;
                    case "StockInfo":
                        cValue = StockInfo;
                        break;
                    case "Counter":
                        cValue = Counter.ToString();
                        break;
                    case "Tare":
                        cValue = Tare.ToString();
                        break;
                    case "Pack":
                        cValue = Pack.ToString();
                        break;
                    case "StockCode":
                        cValue = StockCode;
                        break;
                    case "Quantity":
                        cValue = Quantity.ToString();
                        break;
                    case "Extra":
                        cValue = Extra;
                        break;
                    case "Line":
                        cValue = Line.ToString();
                        break;
                    case "Item":
                        cValue = Item.ToString();
                        break;
                    case "Warehouse":
                        cValue = Warehouse;
                        break;
                    case "Lot":
                        cValue = Lot;
                        break;
                    case "Bin":
                        cValue = Bin;
                        break;
                    case "ToShip":
                        cValue = ToShip.ToString();
                        break;
                    case "DetailPick":
                        cValue = ((int)DetailPick).ToString();
                        break;
                    case "ScanStatus":
                        cValue = ((int)ScanStatus).ToString();
                        break;
                    case "Serial":
                        cValue = Serial;
                        break;
                    case "Weight":
                        cValue = Weight.ToString();
                        break;
                }
                if (i > 0)
                    cText = cText + ", ";
                // Field names go into the SQL unchanged; only the values pass through SqlValue.
                cText = cText + Fields[i] + "='" + SqlValue(cValue) + "'";
            }
            cText = cText + " WHERE ID='" + SqlValue(ID) + "' AND Scan='" + SqlValue(Scan) + "' AND Counter=" + Counter.ToString();
            return ExecuteNonQuery(cText);
        }

        /// <summary>
        /// Finds rows by ID, Item, Tare and Pack rather than by Scan and Counter; Field is placed
        /// into the SQL as the column name.
        /// </summary>
        bool Update(string Field, int Value)
        {
            var cText = "UPDATE Scans SET " + Field + "=" + Value.ToString() + " WHERE ID = '" + SqlValue(ID) + "' AND Item = " + Item.ToString() + " AND Tare = " + Tare.ToString() + " AND Pack = " + Pack.ToString();
            return ExecuteNonQuery(cText);
        }



		/// <summary>
		/// The index is created only when the table statement reports success through
		/// ExecuteNonQuery.
		/// </summary>
		public bool CreateTable()
		{
            var cText = "CREATE TABLE Scans (ID nvarchar (20), Scan nvarchar(30), TareInfo nvarchar(30), PackInfo nvarchar(30), Counter int, Tare int, Pack int, StockCode nvarchar(30), Quantity numeric(18,6), Extra nvarchar(20), Line int, Item int, Warehouse nvarchar(10), Lot nvarchar(50), Bin nvarchar(20), ToShip numeric(18,6), DetailPick int, ScanStatus int, Serial nvarchar(50), Weight numeric(18,6), StockInfo nvarchar(50))";
            
            
            if (ExecuteNonQuery(cText) == false)
				return false;
            cText = "CREATE INDEX IdxScans ON Scans (ID, Scan)";
            return ExecuteNonQuery(cText);
		}


        public bool ClearTable()
		{
            return ExecuteNonQuery("DELETE FROM Scans");
		}

	/// <summary>
	/// Exports only the rows whose ID equals the text of GlobalInfo.Status.Current.
	/// </summary>
	public void ToXML(gclsXML XML)
	{
        db.ToXML(XML, "Scans", "SELECT * FROM Scans WHERE ID='" + SqlValue(Convert.ToString(GlobalInfo.Status.Current)) + "'");
	}

		
		
		
		/// <summary>
		/// Clear runs first, so attributes missing from Node keep their reset values. Unknown
		/// attribute names are skipped, and the result is inserted as a new row.
		/// </summary>
		public void FromXML(XmlNode Node)
		{
			Clear();

			XmlAttribute att = null;
			foreach (var i in Node.Attributes)
			{
				att = (XmlAttribute)i;
				switch (att.Name)
				{
					case "ID":
						ID = att.InnerText;
						break;
					case "Scan":
                        Scan = att.InnerText;
						break;
                    case "TareInfo":
                        TareInfo = att.InnerText;
                        break;
                    case "PackInfo":
                        PackInfo = att.InnerText;
                        break;
                    case "StockInfo":
                        StockInfo = att.InnerText;
                        break;
                    case "Counter":
						Counter = Convert.ToInt32(att.InnerText);
						break;
					case "Tare":
						Tare = Convert.ToInt32(att.InnerText);
						break;
					case "Pack":
						Pack = Convert.ToInt32(att.InnerText);
						break;
                    case "StockCode":
						StockCode = att.InnerText;
						break;
					case "Quantity":
						Quantity = Convert.ToDecimal(att.InnerText);
						break;
					case "Extra":
						Extra = att.InnerText;
						break;
					case "Line":
						Line = Convert.ToInt32(att.InnerText);
						break;
					case "Item":
						Item = Convert.ToInt32(att.InnerText);
						break;
					case "Warehouse":
						Warehouse = att.InnerText;
						break;
					case "Lot":
						Lot = att.InnerText;
						break;
					case "Bin":
						Bin = att.InnerText;
						break;
					case "ToShip":
						ToShip = Convert.ToDecimal(att.InnerText);
						break;
					case "DetailPick":
						DetailPick = (gclsInfo.eYesNo)Convert.ToInt32(att.InnerText);
						break;
					case "ScanStatus":
						ScanStatus = (eScanStatus)Convert.ToInt32(att.InnerText);
						break;
					case "Serial":
						Serial = att.InnerText;
						break;
					case "Weight":
						Weight = Convert.ToDecimal(att.InnerText);
						break;
				}
			}
			Add();
		
		}
		
		/// <summary>
		/// Returns true only when db reports exactly one affected row. On a database exception, the
		/// count is forced to 0 and the error goes to db.DisplayError.
		/// </summary>
		private bool ExecuteNonQuery(string cText)
		{

			CmdResponse = db.ExecuteNonQuery(cText);
			if (db.Exception == true)
			{
				CmdResponse = 0;
				db.DisplayError("Scan");
			}
			
			if (CmdResponse == 1)
				return true;
			return false;
		}
		
		
		public clsScan(gclsDatabase dbClass)
		{
			db = dbClass;
			// The table is created first so the column checks below have a table to inspect.
			if (db.TableExists("Scans") == false)
				CreateTable();
            // Tables without a Weight column get one, with zero written into existing rows.
            if (db.ColumnExists("Scans", "Weight") == false)
            {
                db.Add("Scans", "Weight", 18, 3);
                db.Update("Scans", "Weight", decimal.Zero);
            }
            
            // A TareInfo column found at width 30, the width CreateTable uses, is widened to 50
            // together with PackInfo.
            if (db.ColumnExists("Scans", "TareInfo", 30) == true)
            {
                db.Alter("Scans", "TareInfo", 50);
                db.Alter("Scans", "PackInfo", 50);
            }
            // Tables without StockInfo get it added, with empty text set in existing rows.
            if (db.ColumnExists("Scans", "StockInfo") == false)
            {
                db.Add("Scans", "StockInfo", 50);
                db.Update("Scans", "StockInfo", string.Empty);
            }

            // An int ToShip column is changed to the numeric precision CreateTable uses.
            if (db.ColumnExists("Scans", "ToShip", "int") == true)
            {
                db.Alter("Scans", "ToShip", 18, 6);
            }
		}
	}
}
