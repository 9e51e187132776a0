/*
 * Keeps bin quantities in a local SQL Server CE table named Bins, where a row is identified by ID,
 * item, bin, tare, pack and counter. Save merges a quantity into the matching row: it inserts a
 * new row, adds to the stored quantity, or deletes the row when the total reaches zero. The
 * lookups hold one data reader in the instance; StartLookup reads the first row, NextMatch copies
 * the current row into the fields and advances, and CloseLookup releases the reader. BinsView
 * fills a grid table and sets the column count that BinsStyle later divides the grid width by, so
 * BinsView runs first. Rows can also be written to and read back from XML.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using System.Xml;
using System.Web.Services;
using System.Security.Permissions;

namespace SelbeNo {
	public class clsBin {
		
		private string 						sID;
		private int 						iItem;
		private string 						sBin;
		private int 						iCounter;
		private int 						iQuantity;
		private int 						iTare;
		private int 						iPack;
		private string 						wText;

		//Variables for queries
		private SqlCeDataReader 			dr;
		/// <summary>
		/// bEOF is true when the reader has no current row; bActive is true while dr is open and
		/// must be closed before dr is replaced.
		/// </summary>
		private bool 						bEOF;
		private bool 						bActive;
		
		//For view
		private string 						sView;
		private string 						sViewText;
		/// <summary>
		/// sViewText holds the SQL that daView was built for, so the adapter is rebuilt only when
		/// the query text changes.
		/// </summary>
		private SqlCeDataAdapter 			daView;
		private DataSet 					dsView;
		private bool 						bView;
		private int 						viewColumns;

		private gclsDatabase 	db;

		/// <summary>
		/// Holds the last scalar result or affected-row count, shared by Save and ExecuteNonQuery.
		/// </summary>
		private int CmdResponse;

		public string ID
		{ 
			get 
			{ 
				return sID;
			}
			set 
			{ 
				sID = value;
			}			
		}
		public int Item
		{ 
			get 
			{ 
				return iItem;
			}
			set 
			{ 
				iItem = value;
			}			
		}
		public string Bin
		{ 
			get 
			{ 
				return sBin;
			}
			set 
			{ 
				sBin = value;
			}
		}
		public int Quantity
		{ 
			get 
			{ 
				return iQuantity;
			}
			set 
			{ 
				iQuantity = value;
			}
		}
		public int Counter
		{ 
			get 
			{ 
				return iCounter;
			}
			set 
			{ 
				iCounter = value;
			}
		}
		public int Tare
		{ 
			get 
			{ 
				return iTare;
			}
			set 
			{ 
				iTare = value;
			}
		}
		public int Pack
		{ 
			get 
			{ 
				return iPack;
			}
			set 
			{ 
				iPack = value;
			}
		}
		
		public void Clear()
		{
			sID 	= string.Empty;
			iItem 	= 0;
			sBin 	 = string.Empty;
			iTare 	= 0;
			iPack 	= 0;
			iQuantity = 0;
			iCounter = 0;
		}
		private static string SqlText(string value)
		{
			// Doubles single quotes so the value stays inside a quoted SQL literal, e.g. O'Neil
			// becomes O''Neil; null becomes an empty string.
			return value == null ? string.Empty : value.Replace("'", "''");
		}
		private string SetWhere()
		{
			// Quantity is not part of the condition, so the same key finds the row whatever its
			// stored quantity.
			return " WHERE ID='" + SqlText(sID) + "' AND Item=" + iItem.ToString() + " AND Bin='" + SqlText(sBin) + "' AND Tare=" + iTare.ToString() + " AND Pack=" + iPack.ToString() + " AND Counter=" + iCounter.ToString();
		}
		public bool Save(string Bin, int Quantity)
		{
			// -1 tells the full overload to take the current tare and pack from the options.
			return Save(Bin, Quantity, -1, -1 );
		}
		public bool Save(string Bin, int Quantity, int Tare)
		{
			return Save(Bin, Quantity, Tare, -1 );
		}
		public bool Save(string Bin, int Quantity, int Tare, int Pack)
		{
			// Clears first so no value left by an earlier lookup ends up in the key.
			Clear();

			sID = GlobalInfo.Status.ID;
			iItem = GlobalInfo.Items.Item;
			sBin = Bin;

            // -1 is the marker for "use the option", so a tare of -1 cannot be passed explicitly;
            // the same holds for pack below.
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

			iCounter = GlobalInfo.Details.Counter;

			// Kept in a field rather than a local because Update reuses it when it is already set.
			wText = SetWhere();

			// The count decides between insert and change; the second query fetches the stored
			// quantity to add to.
			int tmpCount = db.ExecuteScalerInteger( "SELECT COUNT(*) FROM Bins" + wText );
			
			if (db.Exception) 
			{
				db.DisplayError("Bins");
			}
			
			CmdResponse = db.ExecuteScalerInteger( "SELECT Quantity FROM Bins" + wText );
			
			if (db.Exception) 
			{
				db.DisplayError("Bins");
			}
			
			// No matching line means a new line is inserted. Otherwise the quantity is added to
			// the stored one, e.g. stored 5 with
			// Quantity -5 gives 0 and the line is deleted, while stored 5 with Quantity 3 updates
			// it to 8.
			if (tmpCount == 0)
			{
				return Add();
			}
			else if (iQuantity + CmdResponse == 0)
			{
				return ExecuteNonQuery("DELETE FROM Bins" + wText);
			}
			
			return Update(R.gcQuantity, iQuantity + CmdResponse );

		}
		//General Lookup
		public bool Lookup(int Item, int Counter) 
		{
			// Filters on GlobalInfo.Status.Current, whereas Save keys new rows with
			// GlobalInfo.Status.ID.
			string tmpSql = "SELECT * FROM Bins WHERE ID='" + SqlText(GlobalInfo.Status.Current) + "'"
							+ " AND Item=" + Item.ToString()
							+ " AND Counter=" + Counter.ToString();

			return StartLookup( tmpSql );

		}
		public bool Lookup(int Item) 
		{
			string tmpSql = "SELECT * FROM Bins WHERE ID='" + SqlText(GlobalInfo.Status.Current) + "'"
							+ " AND Item=" + Item.ToString();

			return StartLookup( tmpSql );

		}
		public bool Lookup()
		{
			string tmpSql = "SELECT * FROM Bins WHERE ID='" + SqlText(GlobalInfo.Status.Current) + "'";
			tmpSql += "ORDER BY ID, Item, Bin, Counter";
			return StartLookup( tmpSql );

		}
		private bool StartLookup( string cText )
		{
			// Closes the previous reader so the instance holds at most one open reader.
			if (bActive)
			{
				dr.Close();
			}
			
			bActive = false;
			// After the Read below, the reader sits on the first row but the fields are not yet
			// loaded; the caller loads them with NextMatch.
			dr = db.ExecuteReader(cText);
			
			if (db.Exception) 
			{
				db.DisplayError("Bins");
			}

			//Find out if anything has been selected
			bEOF = !dr.Read();
			
			//If nothing has been selected, close lookup
			if (bEOF)
			{
				dr.Close();
				bActive = false;
			}
			else
			{
				bActive = true;
			}
			
			//Return status
			return !bEOF;
		}
		/// <summary>
		/// Loads the current row, then advances and returns the new bEOF, so true means the row
		/// just loaded was the last one. With two rows, the first call loads row 1 and returns
		/// false, the second loads row 2 and returns true, and a third returns false without
		/// loading. The reader stays open at the end until CloseLookup is called.
		/// </summary>
		public bool NextMatch()
		{
			if (bEOF)
			{
				return false;
			}
			
			SetFields();
			
			bEOF = !dr.Read();
			return bEOF;
		}
		public bool EOF() { return bEOF; }
		public bool Active() { return bActive; }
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
		public DataTable BinsView(string tmpID, int tmpItem)
		{
			sView = "Bins";
			string tmpSql = string.Empty;
			
			// Bin and Quantity are always selected, and the detail setting puts columns in front
			// of them. For example, eDetailBoth gives SELECT Tare, Pack, Bin, Quantity ... ORDER
			// BY Tare, Pack, Bin, with 4 columns.
			viewColumns = 2; //Bin and Qty

			switch (GlobalInfo.Info.Detail)
			{
				case gclsInfo.eDetail.eDetailBoth:
					tmpSql += "Tare, Pack,";
					viewColumns = 4;
					break;
				
				case gclsInfo.eDetail.eDetailPack:
					tmpSql += "Pack,";
					viewColumns = 3;
					break;

				case gclsInfo.eDetail.eDetailTare:
					tmpSql += "Tare,";
					viewColumns = 3;
					break;

				case gclsInfo.eDetail.eDetailNone:
					break;

			}


			tmpSql = "SELECT " + tmpSql + " Bin, Quantity FROM Bins WHERE ID='" + SqlText(tmpID) + "' AND Item=" + tmpItem.ToString()
						+ " ORDER BY " + tmpSql + " Bin";
			
			return SetView( tmpSql );
		}
		private DataTable SetView(string vText)
		{
			// A new DataSet is filled on every call, so each returned table is freshly loaded even
			// when the adapter is reused.
			if (!bView || vText != sViewText)
			{
				daView = new SqlCeDataAdapter( vText, db.Connection );
				bView = true;
				sViewText = vText;
			}
			
			dsView = new DataSet();
			daView.Fill( dsView, sView );
			return dsView.Tables[sView];
		}

		public DataGridTableStyle BinsStyle(System.Drawing.Font f, DataGrid c)
		{
			
			DataGridTableStyle ts = new DataGridTableStyle();

			//Following header is important to show headings on grid
			//Without this header, nothing will show in the grid
			ts.MappingName = sView;
		
			DataGridColumnStyle cs = null;
			// Splits the width evenly after reserving 5 pixels; a grid 245 wide with 4 columns
			// gives 60 per column. The tare and pack columns below follow TareDetail and
			// PackDetail, while viewColumns follows the Detail setting.
			int tmpWidth = ( c.Width - 5 ) / viewColumns;

			if (GlobalInfo.Info.TareDetail)
			{
				cs = new DataGridTextBoxColumn();
				cs.MappingName = "Tare";
				cs.Width = tmpWidth;
				cs.HeaderText = "  " + GlobalInfo.Translation.Translate("Tare");
				ts.GridColumnStyles.Add(cs);
			}
			if (GlobalInfo.Info.PackDetail)
			{
				cs = new DataGridTextBoxColumn();
				cs.MappingName = "Pack";
				cs.Width = tmpWidth;
				cs.HeaderText = "  " + GlobalInfo.Translation.Translate("Pack");
				ts.GridColumnStyles.Add(cs);
			}

			cs = new DataGridTextBoxColumn(); 
			cs.MappingName = "Bin";
			cs.Width = tmpWidth;
			cs.HeaderText = "  " + GlobalInfo.Translation.Translate("Bin");
			ts.GridColumnStyles.Add(cs);

			cs = new DataGridTextBoxColumn(); 
			cs.MappingName = "Quantity";
			cs.Width = tmpWidth;
			cs.HeaderText = " " + GlobalInfo.Translation.Translate("Qty");
			ts.GridColumnStyles.Add(cs);
			
			return ts;

		}
		/// <summary>
		/// The column names must match the table; Convert.ToInt32 throws if a numeric column holds
		/// DBNull.
		/// </summary>
		private void SetFields()
		{
			sID 	= dr["ID"].ToString();
			sBin 	= dr["Bin"].ToString();
			iQuantity = Convert.ToInt32(dr["Quantity"]);
			iItem = Convert.ToInt32(dr["Item"]);
			iTare = Convert.ToInt32(dr["Tare"]);
			iPack = Convert.ToInt32(dr["Pack"]);
			iCounter = Convert.ToInt32(dr["Counter"]);
		}
		public bool Add()
		{
			string tmpSql = "INSERT INTO Bins (ID, Item, Bin, Quantity, Tare, Pack, Counter ) ";
			tmpSql += "values ('" + SqlText(sID) + "', " + iItem.ToString() + ", '" + SqlText(sBin) + "', "
					+ iQuantity.ToString() + ", " + iTare.ToString() + ", " + iPack.ToString() 
					+ ", " + iCounter.ToString() + ")";
			// Inserts the current field values as they stand; it returns true only when exactly
			// one row was affected.
			return ExecuteNonQuery(tmpSql);
		}
		private bool Update(string Field, int Value)
		{
			// Save has already set wText; otherwise the condition is rebuilt from the current
			// fields.
			if (wText.Length == 0) 
			{
				//where not already set
				wText = SetWhere();
			}

			string tmpSql = "UPDATE Bins SET " + Field + "=" + Value.ToString() + wText;
			
			//delete where clause and start again if necessary
			wText = string.Empty;
			
			return ExecuteNonQuery(tmpSql);

		}
		public bool CreateTable()
		{
			// ID and Bin hold up to 20 characters.
			string tmpSql = "CREATE TABLE Bins (ID nvarchar (20), Item int, Bin nvarchar(20), Counter int, Quantity int, Tare int, Pack int)";
			return ExecuteNonQuery(tmpSql);

		}
		public bool ClearTable()
		{
			string tmpSql = "DELETE FROM Bins";
			return ExecuteNonQuery(tmpSql);
		}
		public bool ClearItem(int iItem)
		{
			string tmpSql = "DELETE FROM Bins WHERE ID='" + SqlText(GlobalInfo.Status.Current) + "' AND Item=" + iItem.ToString();
			return ExecuteNonQuery(tmpSql);

		}
		public void ToXML(gclsXML XML)
		{
			//select records and add them to node
			db.ToXML(XML, "Bins", "SELECT * FROM Bins WHERE ID='" + SqlText(GlobalInfo.Status.Current) + "'");
		}
		public void FromXML(XmlNode Node)
		{

			Clear();

			XmlAttribute Att = null;

			// Attributes with other names are ignored, and absent ones keep the empty or zero
			// values set by Clear; non-numeric text makes Convert.ToInt32 throw.
			foreach (XmlAttribute Att_loopVariable in Node.Attributes) {
Att = Att_loopVariable;
				switch (Att.Name)
				{
					case "ID":
						sID = Att.InnerText;
						break;
					case "Item":
						iItem = Convert.ToInt32(Att.InnerText);
						break;
					case "Bin":
						sBin = Att.InnerText;
						break;
					case "Quantity":
						iQuantity = Convert.ToInt32(Att.InnerText);
						break;
					case "Tare":
						iTare = Convert.ToInt32(Att.InnerText);
						break;
					case "Pack":
						iPack = Convert.ToInt32(Att.InnerText);
						break;
					case "Counter":
						iCounter = Convert.ToInt32(Att.InnerText);
						break;
				}
			}

            // Inserts directly without the merge that Save performs, and the result is not
            // checked.
            Add();
		}
		private bool ExecuteNonQuery( string cText )
		{
			// On an error the count is forced to 0, so the caller receives false.
			CmdResponse = db.ExecuteNonQuery(cText);
			
			//If there was an error, display message and return False
			if (db.Exception) 
			{
				CmdResponse = 0;
				db.DisplayError("Bin");
			}
			
			//Return True if only 1 record was affected
			return (CmdResponse == 1);
		}
		
		public clsBin( gclsDatabase dbClass )
		{
			//Table has to be passed and set by Database class to avoid interdependency
			db = dbClass;
			
			//if table does not exist (eg. first time program has been run) then create it.
			if (! db.TableExists("Bins")) 
			{
				// The table is created when the constructor finds it missing, so later queries on
				// Bins do not fail for lack of the table.
				CreateTable();
			}
		}
	}
}
