/*
 * Keeps lot quantities for the current document in the local SQL Server Compact table Lots, one
 * row per ID, Item, Lot, Tare, Pack and Counter. Save fills these key fields from GlobalInfo and
 * adds the quantity to a matching row, inserts a new row, or deletes the row when the total
 * reaches zero. The Lookup methods open a data reader that StartLookup, NextMatch and CloseLookup
 * step through, copying each row into the fields. LotsView and LotsStyle build a grid table and
 * its column layout and must be called in that order. ToXML and FromXML export the document's rows
 * and import one row at a time, and the constructor creates the table or widens its Lot column.
 */
using System;
using System.Data.SqlServerCe;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace SelbeNo
{
    public class clsLot
    {
        private string sID;
        private int iItem;
        private string sLot;
        private int iCounter;
        private int iQuantity;
        private int iTare;
        private int iPack;

        #region Properties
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
        public string Lot
        {
            get { return sLot; }
            set { sLot = value; }
        }
        public int Quantity
        {
            get { return iQuantity;}
            set { iQuantity = value; }
        }
        public int Counter
        {
            get { return iCounter; }
            set { iCounter = value; }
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
        #endregion

        public void Clear()
        {
            sID = string.Empty;
            iItem = 0;
            sLot = string.Empty;
            iTare = 0;
            iPack = 0;
            iQuantity = 0;
            iCounter = 0;
        }

        /// <summary>
        /// Matches on all six key fields, so the same lot with a different Tare, Pack or Counter is
        /// stored as a separate row.
        /// </summary>
        private string SetWhere()
        {
            return " WHERE ID='" + db.Fix(sID) + "' AND " +
                   "Item=" + iItem.ToString() + " AND " +
                   "Lot='" + db.Fix(sLot) + "' AND " +
                   "Tare=" + iTare.ToString() + " AND " +
                   "Pack=" + iPack.ToString() + " AND " +
                   "Counter=" + iCounter.ToString();
        }

        /// <summary>
        /// Passing -1 for Tare or Pack means the current option value is used.
        /// </summary>
        public bool Save(string Lot, int Quantity)
        {
            return Save(Lot, Quantity, -1, -1);
        }
        public bool Save(string Lot, int Quantity, int Tare)
        {
            return Save(Lot, Quantity, Tare, -1);
        }

        /// <summary>
        /// Saves to database based on current Tare and Pack settings
        /// </summary>
        /// <param name="Lot">Lot number to save quantity for</param>
        /// <param name="Quantity">Quantity to add, if the total becomes zero then the lot/qty will be deleted</param>
        /// <returns>True if successful, false otherwise</returns>
        public bool Save(string Lot, int Quantity, int Tare, int Pack)
        {
            // Clearing first keeps values from an earlier lookup out of the new key.
            Clear();

            sID = GlobalInfo.Status.ID;
            iItem = GlobalInfo.Items.Item;
            sLot = Lot;
            // For example, Save("L1", 3) with the current tare set to 2 stores the row under
            // Tare=2.
            if (Tare == -1)
            {
                iTare = GlobalInfo.Options.CurrentTare;
            }
            else
            {
                iTare = Tare;
            }
            if (Pack == -1)
            {
                iPack = GlobalInfo.Options.CurrentPack;
            }
            else
            {
                iPack = Pack;
            }
            iQuantity = Quantity;
            // The counter is part of the key, so each counter gets its own row for the same lot.
            iCounter = GlobalInfo.Details.Counter;

            // Kept in wText so that Update, called below, reuses the same clause.
            wText = SetWhere();
            // Only a missing row goes to insert; a stored quantity of zero is added to like any other.
            int tmpCount = db.ExecuteScalerInteger("SELECT COUNT(*) FROM Lots" + wText);
            // CmdResponse is used here to hold the stored quantity; ExecuteNonQuery later
            // overwrites it with a row count.
            CmdResponse = db.ExecuteScalerInteger("SELECT Quantity FROM Lots" + wText);
            // The error is shown, but the method still goes on to choose between insert, delete
            // and update.
            if (db.Exception)
            {
                db.DisplayError("Lots");
            } //if
            if (tmpCount == 0)
            {
                return Add();
            }
            else
            {
                // Example: a stored 5 with Quantity -5 deletes the row, while a stored 5 with
                // Quantity 3 updates it to 8.
                if ((iQuantity + CmdResponse) == 0)
                {
                    return ExecuteNonQuery("DELETE FROM Lots" + wText);
                }
                else
                {
                    return Update(R.gcQuantity, iQuantity + CmdResponse);
                }
            } //if
        }

        /// <summary>
        /// Find the lot/quantity settings for this item and counter
        /// </summary>
        public bool Lookup(int Item, int Counter)
        {
            // These lookups filter on GlobalInfo.Status.Current, whereas Save keys rows by
            // GlobalInfo.Status.ID.
            string Sql = "SELECT * FROM Lots WHERE ID='" + db.Fix(GlobalInfo.Status.Current) + "' AND Item=" + Item.ToString() +
                                                  " AND Counter=" + Counter.ToString();
            return StartLookup(Sql);
        }

        /// <summary>
        /// Find the lot/quantity settings for this item across all counters
        /// </summary>
        public bool Lookup(int Item)
        {
            string Sql = "SELECT * FROM Lots WHERE ID='" + db.Fix(GlobalInfo.Status.Current) + "' AND Item=" + Item.ToString();
            return StartLookup(Sql);
        }

        /// <summary>
        /// Find all the lot/quantity settings for the current document
        /// </summary>
        public bool Lookup()
        {
            string Sql = "SELECT * FROM Lots WHERE ID='" + db.Fix(GlobalInfo.Status.Current) + "'";
            Sql += "ORDER BY ID, Item, Lot, Counter";
            return StartLookup(Sql);
        }

        /// <summary>
        /// Closes any reader still open before starting a new one, so only one lookup is active at
        /// a time.
        /// </summary>
        private bool StartLookup(string cText)
        {
            if (bActive)
            {
                dr.Close();
            }
            bActive = false;

            dr = db.ExecuteReader(cText);
            if (db.Exception)
            {
                db.DisplayError("Lots");
            }
            // Moves to the first row without copying it into the fields; the first NextMatch call
            // does that.
            bEOF = !dr.Read();
            if (bEOF)
            {
                dr.Close();
                bActive = false;
            }
            else
            {
                bActive = true;
            } //if
            return !bEOF;
        }

        /// <summary>
        /// Copies the current row into the fields, then moves the reader on one row.
        /// </summary>
        public bool NextMatch()
        {
            if (bEOF)
            {
                return false;
            }
            SetFields();
            bEOF = !dr.Read();
            // Returns true when the row just copied was the last one, and false while more rows
            // remain.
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
        /// NextMatch does not close the reader at the end, so this or the next StartLookup must
        /// close it.
        /// </summary>
        public void CloseLookup()
        {
            if (bActive)
            {
                dr.Close();
            }
            bActive = false;
        }
        public string View
        {
            get { return sView; }
        }

        /// <summary>
        /// Builds the grid data for one document and item, with Tare and Pack columns chosen by
        /// GlobalInfo.Info.Detail.
        /// </summary>
        public DataTable LotsView(string tmpID, int tmpItem)
        {
            sView = "Lots";

            string VText = string.Empty;

            // Example: eDetailBoth gives 4 columns, eDetailPack or eDetailTare gives 3, and any
            // other setting gives 2 (Lot and Quantity).
            viewColumns = 2;
            switch (GlobalInfo.Info.Detail)
            {
                case gclsInfo.eDetail.eDetailBoth:
                    VText += "Tare, Pack,";
                    viewColumns = 4;
                    break;

                case gclsInfo.eDetail.eDetailPack:
                    VText += "Pack,";
                    viewColumns = 3;
                    break;

                case gclsInfo.eDetail.eDetailTare:
                    VText += "Tare,";
                    viewColumns = 3;
                    break;
            } //switch
            // With eDetailBoth this becomes "SELECT Tare, Pack, Lot, Quantity ... ORDER BY Tare,
            // Pack, Lot".
            VText = "SELECT " + VText + " Lot, Quantity FROM Lots WHERE ID='" + db.Fix(tmpID) + "' AND Item=" + tmpItem.ToString() + " ORDER BY " + VText + " Lot";

            return SetView(VText);
        }

        /// <summary>
        /// The adapter is rebuilt only when the SQL text changes; the data is fetched again on
        /// every call.
        /// </summary>
        private DataTable SetView(string vText)
        {
            if (!bView || vText != sViewText)
            {
                daView = new SqlCeDataAdapter(vText, db.Connection);
                bView = true;
                sViewText = vText;
            }
            // A new DataSet on each call means each returned table is separate from earlier ones.
            dsView = new DataSet();
            daView.Fill(dsView, sView);

            return dsView.Tables[sView];
        }

        /// <summary>
        /// The column width depends on viewColumns set by LotsView, so LotsView must run first;
        /// while viewColumns is still 0 the division throws.
        /// </summary>
        public DataGridTableStyle LotsStyle(Font f, DataGrid c)
        {
            DataGridTableStyle Style = new DataGridTableStyle();
            Style.MappingName = sView;
            DataGridColumnStyle DGCol = null;

            // Example: a grid 245 pixels wide with 4 columns gives each column 60 pixels.
            int w = (c.Width - 5) / viewColumns;
            if (GlobalInfo.Info.TareDetail)
            {
                DGCol = new DataGridTextBoxColumn();
                DGCol.MappingName = "Tare";
                DGCol.Width = w;
                DGCol.HeaderText = "  " +GlobalInfo.Translation.Translate("Tare");
                Style.GridColumnStyles.Add(DGCol);
            }
            if (GlobalInfo.Info.PackDetail)
            {
                DGCol = new DataGridTextBoxColumn();
                DGCol.MappingName = "Pack";
                DGCol.Width = w;
                DGCol.HeaderText = "  " +GlobalInfo.Translation.Translate("Pack");
                Style.GridColumnStyles.Add(DGCol);
            }

            DGCol = new DataGridTextBoxColumn();
            DGCol.MappingName = "Lot";
            DGCol.Width = w;
            DGCol.HeaderText = "  " + GlobalInfo.Translation.Translate("Lot");
            Style.GridColumnStyles.Add(DGCol);

            DGCol = new DataGridTextBoxColumn();
            DGCol.MappingName = "Quantity";
            DGCol.Width = w;
            DGCol.HeaderText = " " +GlobalInfo.Translation.Translate("Qty");
            Style.GridColumnStyles.Add(DGCol);

            return Style;
        }

        /// <summary>
        /// A NULL in any numeric column makes Convert.ToInt32 throw InvalidCastException.
        /// </summary>
        private void SetFields()
        {
            sID = dr["ID"].ToString();
            sLot = dr["Lot"].ToString();
            iQuantity = Convert.ToInt32(dr["Quantity"]);

            iItem = Convert.ToInt32(dr["Item"]);
            iTare = Convert.ToInt32(dr["Tare"]);
            iPack = Convert.ToInt32(dr["Pack"]);
            iCounter = Convert.ToInt32(dr["Counter"]);
        }

        /// <summary>
        /// Inserts the current field values without checking for an existing row with the same key.
        /// </summary>
        public bool Add()
        {
            string Sql = "INSERT INTO Lots (ID, Item, Lot, Quantity, Tare, Pack, Counter ) ";
            Sql += "values ('" + db.Fix(sID) + "', " + iItem.ToString() + ", '" + db.Fix(sLot) + "', " +
                                iQuantity.ToString() + ", " + iTare.ToString() + ", " +
                                iPack.ToString() + ", " + iCounter.ToString() + ")";

            return ExecuteNonQuery(Sql);
        }
        /// <summary>
        /// Reuses the WHERE clause left by Save if there is one, otherwise builds it from the
        /// current fields.
        /// </summary>
        private bool Update(string Field, int Value)
        {
            if (wText.Length == 0)
            {
                wText = SetWhere();
            } //if
            string Sql = "UPDATE Lots SET " + Field + "=" + Value + wText;
            // Cleared so that a later Update does not use a clause for a different row.
            wText = string.Empty;

            return ExecuteNonQuery(Sql);
        }

        /// <summary>
        /// Creates the Lots table, assumes the table does not currently exist
        /// </summary>
        /// <returns>True for success, false otherwize</returns>
        /// <remarks>Does not handle database migration to new version, that is 
        /// assumed to have been done previously.</remarks>
        public bool CreateTable()
        {
            // The table has no index or key, so duplicate rows are possible when Add is called
            // directly.
            string Sql = "CREATE TABLE Lots (ID nvarchar (20), Item int, Lot nvarchar(50), Counter int, Quantity int, Tare int, Pack int)";
            return ExecuteNonQuery(Sql);
        }

        /// <summary>
        /// Deletes all the records in the Lots table
        /// </summary>
        /// <returns>True for success, false otherwise</returns>
        public bool ClearTable()
        {
            string Sql = "DELETE FROM Lots";
            return ExecuteNonQuery(Sql);
        }

        /// <summary>
        /// Deletes all the records from this Item
        /// </summary>
        public bool ClearItem(int iItem)
        {
            // Like the other deletes here, this reports true only when exactly one row was
            // removed.
            string Sql = "DELETE FROM Lots WHERE ID='" + db.Fix(GlobalInfo.Status.Current) + "' AND Item=" + iItem.ToString();
            return ExecuteNonQuery(Sql);
        }

        public void ToXML(gclsXML XML)
        {
            db.ToXML(XML, "Lots", "SELECT * FROM Lots WHERE ID='" + db.Fix(GlobalInfo.Status.Current) + "'");
        }

        /// <summary>
        /// Attributes not named below are ignored, missing ones keep the values set by Clear, and a
        /// non-numeric value makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public void FromXML(XmlNode Node)
        {
            Clear();
            XmlAttribute ColumnAttr = null;

            foreach (XmlAttribute ColumnAttr_loopVariable in Node.Attributes)
            {
                ColumnAttr = ColumnAttr_loopVariable;
                switch (ColumnAttr.Name)
                {
                    case "ID":
                        sID = ColumnAttr.InnerText;
                        break;

                    case "Item":
                        iItem = Convert.ToInt32(ColumnAttr.InnerText);
                        break;

                    case "Lot":
                        sLot = ColumnAttr.InnerText;
                        break;

                    case "Quantity":
                        iQuantity = Convert.ToInt32(ColumnAttr.InnerText);
                        break;

                    case "Tare":
                        iTare = Convert.ToInt32(ColumnAttr.InnerText);
                        break;

                    case "Pack":
                        iPack = Convert.ToInt32(ColumnAttr.InnerText);
                        break;

                    case "Counter":
                        iCounter = Convert.ToInt32(ColumnAttr.InnerText);
                        break;
                } //switch
            }
            // The insert result is not returned to the caller.
            Add();
        }

        /// <summary>
        /// Succeeds only when exactly one row is affected; a database error counts as zero rows and
        /// is shown to the user.
        /// </summary>
        private bool ExecuteNonQuery(string cText)
        {
            CmdResponse = db.ExecuteNonQuery(cText);
            if (db.Exception)
            {
                CmdResponse = 0;
                db.DisplayError("Lot");
            } //if
            return (CmdResponse == 1);
        }

        /// <summary>
        /// Called to ensure that the table exits in the database and is 
        /// set up to support all of the features required of it.
        /// </summary>
        /// <param name="dbClass">Database Class that is Application specific</param>
        public clsLot(gclsDatabase dbClass)
        {
            // Runs once for each instance, creating the Lots table if it does not exist.
            db = dbClass;

            //First time executed
            if (!db.TableExists("Lots"))
            {
                CreateTable();
            } //if

            //Database Migration checks
            if (db.ColumnExists("Lots", "Lot", 6))
            {
                // When the ColumnExists check with 6 succeeds, the Lot column is widened to
                // nvarchar(50) to match CreateTable.
                db.ExecuteNonQuery("ALTER TABLE Lots ALTER COLUMN Lot nvarchar(50)");
            } //if
        }

        #region DataTable
        private string sView;
        private string sViewText;
        private bool bView;
        private SqlCeDataAdapter daView;
        private DataSet dsView;
        private int viewColumns;
        /// <summary>
        /// WHERE clause shared by Save and Update; Update empties it after use.
        /// </summary>
        private string wText;

        /// <summary>
        /// Reader cursor for the Lookup methods: bEOF is true once no unread row remains, and
        /// bActive is true while the reader is open.
        /// </summary>
        private SqlCeDataReader dr;
        private bool bEOF;
        private bool bActive;

        private gclsDatabase db;

        /// <summary>
        /// Holds either the stored quantity read by Save or the row count from the last command.
        /// </summary>
        private int CmdResponse;
        #endregion
    }
}
