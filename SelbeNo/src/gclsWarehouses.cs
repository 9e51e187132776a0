using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Windows.Forms;

namespace SelbeNo
{
    /// <summary>
    /// Warehouse table access in the Info database, filled from the server's warehouse list
    /// (gmdlWarehouses): the public fields hold the last row read by Lookup, or the row being
    /// built for Add.
    /// </summary>
    public class gclsWarehouses
    {
        // Warehouse variables
        public string Warehouse;
        public string Description;
        public bool Bins;
        public string CompWhse;
        public string Route;
        public bool FIFO;

        int iCount;

        gclsDatabase db;
        SqlCeCommand cmd;

        /// <summary>
        /// True once Count, Add or the constructor has seen at least one row.
        /// </summary>
        public bool Loaded
        {
            get { return iCount > 0; }
        }

        // Clear Record Info
        public void Clear()
        {
            Warehouse = string.Empty;
            Description = string.Empty;
            Bins = false;
            CompWhse = string.Empty;
            Route = string.Empty;
            FIFO = false;
        }

        public int Count()
        {
            iCount = Convert.ToInt32(gmdlUtility.ExecuteScalerLocked(cmd, "SELECT COUNT(*) FROM Warehouses"));
            return iCount;
        }

        public bool Add()
        {
            SqlCeCommand InsertCmd = db.Connection.CreateCommand();
            InsertCmd.CommandText = "INSERT INTO Warehouses (Warehouse, Description, Bins, CompWhse, Route, FIFO) VALUES (@Warehouse, @Description, @Bins, @CompWhse, @Route, @FIFO)";
            InsertCmd.Parameters.AddWithValue("@Warehouse", Warehouse);
            InsertCmd.Parameters.AddWithValue("@Description", Description);
            InsertCmd.Parameters.AddWithValue("@Bins", Bins);
            InsertCmd.Parameters.AddWithValue("@CompWhse", CompWhse);
            InsertCmd.Parameters.AddWithValue("@Route", Route);
            InsertCmd.Parameters.AddWithValue("@FIFO", FIFO);
            try
            {
                InsertCmd.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
                db.DisplayError("Info.Warehouses", InsertCmd.CommandText, ex.Message);
                return false;
            }
            iCount += 1;
            return true;
        }

        /// <summary>
        /// Reads the warehouse's row into the fields; an unknown warehouse clears them.
        /// </summary>
        public bool Lookup(string Code)
        {
            SqlCeCommand LookupCmd = db.Connection.CreateCommand();
            LookupCmd.CommandText = "SELECT * FROM Warehouses WHERE Warehouse=@Warehouse";
            LookupCmd.Parameters.AddWithValue("@Warehouse", Code);
            SqlCeDataReader dr = LookupCmd.ExecuteReader();

            bool rval = dr.Read();
            if (rval)
            {
                Warehouse = dr["Warehouse"].ToString();
                Description = dr["Description"].ToString();
                Bins = Convert.ToBoolean(dr["Bins"]);
                CompWhse = dr["CompWhse"].ToString();
                Route = dr["Route"].ToString();
                FIFO = Convert.ToBoolean(dr["FIFO"]);
            }
            else
            {
                Clear();
            }
            dr.Close();

            return rval;
        }

        #region View
        public string ViewName { get; private set; }

        public DataTable View()
        {
            return View("SELECT Warehouse, Description FROM Warehouses");
        }

        /// <summary>
        /// SortCol 0 sorts by warehouse, any other value by description.
        /// </summary>
        public DataTable View(int SortCol, bool SortAsc)
        {
            return View(CodeOrder("SELECT Warehouse, Description FROM Warehouses", "Warehouse", SortCol, SortAsc));
        }

        /// <summary>
        /// The query ordered by the code column for SortCol 0, by the description for any other
        /// value, descending unless SortAsc; gclsStockCodes sorts its view here too.
        /// </summary>
        internal static string CodeOrder(string queryString, string CodeColumn, int SortCol, bool SortAsc)
        {
            queryString += " ORDER BY " + (SortCol == 0 ? CodeColumn : "Description");
            if (!SortAsc)
            {
                queryString += " DESC";
            }
            return queryString;
        }

        private DataTable View(string queryString)
        {
            ViewName = "Warehouses";
            return CodeView(db, queryString, ViewName);
        }

        /// <summary>
        /// The query's rows as the table ViewName, closed to new rows; gclsStockCodes fills its
        /// view here too.
        /// </summary>
        internal static DataTable CodeView(gclsDatabase db, string queryString, string ViewName)
        {
            SqlCeDataAdapter da = new SqlCeDataAdapter(queryString, db.Connection);
            DataSet ds = new DataSet();
            da.Fill(ds, ViewName);
            ds.Tables[0].DefaultView.AllowNew = false;

            return ds.Tables[ViewName];
        }

        public DataGridTableStyle Style(Font f, DataGrid c)
        {
            return CodeStyle(ViewName, "Warehouse", " Whse ", c);
        }

        /// <summary>
        /// The code takes a third of the grid width after 27 pixels are kept back, the
        /// description two thirds; gclsStockCodes' grid is styled here too.
        /// </summary>
        internal static DataGridTableStyle CodeStyle(string ViewName, string CodeColumn, string CodeHeader, DataGrid c)
        {
            DataGridTableStyle rval = new DataGridTableStyle { };
            rval.MappingName = ViewName;

            DataGridColumnStyle aCol = new DataGridTextBoxColumn();
            aCol.MappingName = CodeColumn;
            aCol.Width = 0;
            aCol.HeaderText = CodeHeader;
            rval.GridColumnStyles.Add(aCol);

            aCol = new DataGridTextBoxColumn();
            aCol.MappingName = "Description";
            aCol.Width = 0;
            aCol.HeaderText = "  Description";
            rval.GridColumnStyles.Add(aCol);

            int Width = (c.Width - 27) / 3;
            rval.GridColumnStyles[CodeColumn].Width = Width;
            rval.GridColumnStyles["Description"].Width = Width * 2;

            return rval;
        }
        #endregion

        public void CreateTable()
        {
            string queryString = "CREATE TABLE Warehouses (Warehouse nvarchar (10), Description nvarchar (50), Bins bit, CompWhse nvarchar (10), Route nvarchar (10), FIFO bit)";
            try
            {
                gmdlUtility.ExecuteNonQueryLocked(cmd, queryString);
            }
            catch (System.Exception ex)
            {
                db.DisplayError("Info.Warehouses", queryString, ex.Message);
            }
        }

        public void ClearTable()
        {
            db.ClearTable("Warehouses");
            iCount = 0;
        }

        public gclsWarehouses(gclsDatabase dbClass)
        {
            db = dbClass;
            cmd = db.Command;

            if (!db.TableExists("Warehouses"))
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
