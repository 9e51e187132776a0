/*
 * Keeps a local Bins table of bin codes with their warehouse, location and translation, and holds
 * one current row in its public fields. Lookup fills those fields from the first matching row.
 * Translate turns a scanned bin into its translation through that same current row, and Add and
 * Update write the fields back, so callers look up or set the fields before writing. The cached
 * row count in iCount gates both Loaded and Lookup. View and Style feed a grid together, and
 * DefaultBin caches per-warehouse default bins fetched through Post.COMFCH.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Windows.Forms;


namespace SelbeNo
{
    public class gclsBins
    {
        // Bin variables and properties
        public string Bin;


        public string Warehouse;
        public string Location;
        public string Translation;

        /// <summary>
        /// Cached row count: Count sets it, a successful Add adds one and ClearTable zeroes it. A
        /// freshly created table leaves it at 0, so Lookup finds nothing until Add or Count runs.
        /// </summary>
        int iCount;

        /// <summary>
        /// True only when the bin table is not disabled in settings and the cached count is above
        /// zero; it does not query the table.
        /// </summary>
        public bool Loaded
        {
            get
            {
                if (GlobalInfo.Info.BinTable == gclsInfo.eBinTable.Disable)
                {
                    return false;
                }
                else
                {
                    return iCount > 0;
                }
            }
        }

        // Various Internal Variables
        SqlCeDataReader dr;
        gclsDatabase db;
        SqlCeCommand cmd;
        int CmdResponse;

        /// <summary>
        /// Default bins keyed by warehouse and then stock code, built on the first DefaultBin call
        /// and kept for the life of this instance.
        /// </summary>
        Dictionary<string, Dictionary<string, string>> DefaultBinWarehouses = null;

        /// <summary>
        /// Checks Loaded on the global GlobalInfo.BinLookup instance, not necessarily on this one.
        /// When the current Bin already equals BinToCheck, the held Translation is reused without a
        /// query; otherwise a lookup across all warehouses runs. The input comes back unchanged
        /// when nothing matches or the translation is empty, so "A1" with Translation "" returns
        /// "A1".
        /// </summary>
        public string Translate(string BinToCheck)
        {
            if (!GlobalInfo.BinLookup.Loaded)
            {
                return BinToCheck;
            }

            if (Bin != BinToCheck && !Lookup(BinToCheck))
            {
                return BinToCheck;
            }

            if (!string.IsNullOrEmpty(Translation))
            {
                return Translation;
            }
            else
            {
                return BinToCheck;
            }
        }

        // Clear Record Info
        public void Clear()
        {
            Bin = string.Empty;
            Warehouse = string.Empty;
            Location = string.Empty;
            Translation = string.Empty;
        }

        public int Count()
        {
            iCount = Convert.ToInt32(gmdlUtility.ExecuteScalerLocked(cmd, "SELECT COUNT(*) FROM Bins"));
            return iCount;
        }

        public bool SetTransactionOn(bool on)
        {
            return gmdlUtility.utilSetTransaction(db.Connection, on);
        }

        public bool Add()
        {
            string queryString = "INSERT INTO Bins (Bin, Warehouse, Location, Translation) ";
            queryString += "values (" + db.Quote(Bin, true) + db.Quote(Warehouse, true) + db.Quote(Location, true) + db.Quote(Translation) + ")";
            cmd.CommandText = queryString;
            // A nonzero affected-row count is treated as success and is added to iCount.
            CmdResponse = gmdlUtility.ExecuteNonQueryLocked(cmd, queryString);
            if (Convert.ToBoolean(CmdResponse))
                iCount += 1;
            return Convert.ToBoolean(CmdResponse);
        }
        public bool Update()
        {
            string queryString = "UPDATE Bins SET Location=" + db.Quote(Location);
            queryString += " WHERE Bin=" + db.Quote(Bin);
            // An empty or null Warehouse updates only rows stored with an empty warehouse, not
            // rows in every warehouse.
            if (string.IsNullOrEmpty(Warehouse))
            {
                queryString += " AND Warehouse=''";
            }
            else
            {
                queryString += " AND Warehouse=" + db.Quote(Warehouse);
            }

            cmd.CommandText = queryString;
            return Convert.ToBoolean(gmdlUtility.ExecuteNonQueryLocked(cmd, queryString));
        }

        public bool Lookup(string Code)
        {
            return Lookup(Code, string.Empty);
        }
        /// <summary>
        /// With a warehouse given, rows stored with that warehouse and rows with an empty one both
        /// match. The query has no ORDER BY, so which row is read first is not fixed. On no match
        /// the fields are cleared, so Translate and later writes see empty values.
        /// </summary>
        public bool Lookup(string Code, string Whse)
        {
            bool rval;

            // Returns false without querying when the cached count is zero.
            if (iCount == 0)
            {
                return false;
            }

            string queryString = "SELECT * FROM Bins WHERE Bin=" + db.Quote(Code);
            if (!string.IsNullOrEmpty(Whse))
            {
                queryString += " AND (Warehouse='' OR Warehouse=" + db.Quote(Whse) + ")";
            }
            dr = gmdlUtility.ExecuteReaderLocked(cmd, queryString);

            rval = dr.Read();
            if (rval)
            {
                ReadValues();
            }
            else
            {
                Clear();
            }
            dr.Close();

            return rval;
        }

        void ReadValues()
        {
            Bin = dr["Bin"].ToString();

            Warehouse = dr["Warehouse"].ToString();


            Location = dr["Location"].ToString();
            Translation = dr["Translation"].ToString();
        }

        /// <summary>
        /// Set by View so that the MappingName in Style matches the filled table; View must run
        /// before Style.
        /// </summary>
        public string ViewName { get; private set; }

        public DataTable View()
        {
            ViewName = "Bins";

            SqlCeDataAdapter da = new SqlCeDataAdapter("SELECT " +
                "Bin, Warehouse, Location, Translation FROM Bins", GlobalInfo.InfoDB.Connection);

            DataSet ds = new DataSet();
            da.Fill(ds, ViewName);
            ds.Tables[0].DefaultView.AllowNew = false;

            return ds.Tables[ViewName];
        }

        /// <summary>
        /// SortCol 0 to 3 maps to the four columns in grid order; any other value sorts by bin.
        /// </summary>
        public DataTable View(int SortCol, bool SortAsc)
        {
            ViewName = "Bins";

            string queryString;

            queryString = "SELECT Bin, Warehouse, Location, Translation FROM Bins ORDER BY ";
            switch (SortCol)
            {
                case 0:
                    queryString += "Bin";
                    break;
                case 1:
                    queryString += "Warehouse";
                    break;
                case 2:
                    queryString += "Location";
                    break;
                case 3:
                    queryString += "Translation";
                    break;
                default:
                    queryString += "Bin";
                    break;
            }

            if (!SortAsc)
            {
                queryString += " DESC";
            }

            SqlCeDataAdapter da = new SqlCeDataAdapter(queryString, GlobalInfo.InfoDB.Connection);
            DataSet ds = new DataSet();
            da.Fill(ds, ViewName);
            ds.Tables[0].DefaultView.AllowNew = false;

            return ds.Tables[ViewName];
        }

        /// <summary>
        /// Reserves 27 pixels and splits the rest of the grid width evenly over the four columns.
        /// For example, a 240-wide grid gives (240 - 27) / 4 = 53 per column after integer
        /// division. Each column starts at width 0 and is sized afterwards by its mapping name.
        /// </summary>
        public DataGridTableStyle Style(Font f, DataGrid c)
        {
            DataGridTableStyle rval = new DataGridTableStyle { };
            rval.MappingName = this.ViewName;

            int ScanWidth = 27;

            DataGridColumnStyle aCol = new DataGridTextBoxColumn();
            aCol.MappingName = "Bin";
            aCol.Width = 0;
            aCol.HeaderText = " Code ";
            rval.GridColumnStyles.Add(aCol);

            aCol = new DataGridTextBoxColumn();
            aCol.MappingName = "Warehouse";
            aCol.Width = 0;
            aCol.HeaderText = " Whse ";
            rval.GridColumnStyles.Add(aCol);

            aCol = new DataGridTextBoxColumn();
            aCol.MappingName = "Location";
            aCol.Width = 0;
            aCol.HeaderText = "  Location";
            rval.GridColumnStyles.Add(aCol);

            aCol = new DataGridTextBoxColumn();
            aCol.MappingName = "Translation";
            aCol.Width = 0;
            aCol.HeaderText = "  Translation";
            rval.GridColumnStyles.Add(aCol);

            ScanWidth = (c.Width - ScanWidth) / 4;
            rval.GridColumnStyles["Bin"].Width = ScanWidth;
            rval.GridColumnStyles["Warehouse"].Width = ScanWidth;
            rval.GridColumnStyles["Location"].Width = ScanWidth;
            rval.GridColumnStyles["Translation"].Width = ScanWidth;

            return rval;
        }

        public void CreateTable()
        {
            string queryString = "CREATE TABLE Bins (Bin nvarchar (20), Warehouse nvarchar(10), Location nvarchar (50), Translation nvarchar (20))";
            cmd.CommandText = queryString;

            try
            {
                // Errors are shown through db.DisplayError instead of being thrown, so the
                // constructor carries on.
                gmdlUtility.ExecuteNonQueryLocked(cmd, queryString);
            }
            catch (System.Exception ex)
            {
                db.DisplayError("Info.Bins", cmd.CommandText, ex.Message);
            }
        }

        public void ClearTable()
        {
            db.ClearTable("Bins");
            iCount = 0;
        }


        /// <summary>
        /// Returns the cached default bin for the stock code in that warehouse, fetching it through
        /// Post.COMFCH only on the first request. Whatever comes back, including an empty string,
        /// is cached and reused. A null warehouse or stock code makes the dictionary calls throw
        /// ArgumentNullException.
        /// </summary>
        public string DefaultBin(string StockCode, string Warehouse)
        {
            Dictionary<string, string> Bins;

            if (DefaultBinWarehouses == null)
            {
                DefaultBinWarehouses = new Dictionary<string, Dictionary<string, string>>();
            }

            if (DefaultBinWarehouses.ContainsKey(Warehouse))
            {
                Bins = DefaultBinWarehouses[Warehouse];
            }
            else
            {
                Bins = new Dictionary<string, string>();
                DefaultBinWarehouses.Add(Warehouse, Bins);
            }

            string Bin;
            if (Bins.ContainsKey(StockCode))
            {
                Bin = Bins[StockCode];
            }
            else
            {
                Bin = Post.COMFCH("InvWarehouse", "DefaultBin", StockCode, "N", Warehouse);
                Bins.Add(StockCode, Bin);
            }

            return Bin;
        }

        /// <summary>
        /// Binds to the database's shared command. It creates the table when it is missing or loads
        /// the row count when it exists, then brings the column layout up to date.
        /// </summary>
        public gclsBins(gclsDatabase dbClass)
        {
            db = dbClass;
            cmd = db.Command;

            if (!db.TableExists("Bins"))
            {
                CreateTable();
            }
            else
            {
                Count();
            }

            // Each sized ColumnExists check gates an Alter to the wider size: Bin to 20, Warehouse
            // to 10 and Location to 50.
            if (db.ColumnExists("Bins", "Bin", 6)) db.Alter("Bins", "Bin", 20);
            if (db.ColumnExists("Bins", "Warehouse", 2)) db.Alter("Bins", "Warehouse", 10);
            if (db.ColumnExists("Bins", "Location", 30)) db.Alter("Bins", "Location", 50);
            if (!db.ColumnExists("Bins", "Translation"))
            {
                // When a Translation column is added to an existing table, the rows already there
                // are filled with empty strings.
                gmdlUtility.ExecuteNonQueryLocked(cmd, "ALTER TABLE Bins ADD Translation nvarchar (20)");
                gmdlUtility.ExecuteNonQueryLocked(cmd, "UPDATE Bins SET Translation=''");
            }
        }

    }
}
