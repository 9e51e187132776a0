/*
 * Loads purchase-order receivers. Check validates an order number, rejects one already loaded and
 * queries EDIRCO, carrying the last vendor between calls in a static field and accepting a
 * corrected order number from the reply. RetrieveNew posts the chosen orders to EDIRCX, reads a
 * file name from the ReceiverReturn reply and passes it to the active system's RetrieveAndLoad,
 * which fetches Rcvr.xml, resets status and options, and walks each Receiver element. LoadDocument
 * sets askLots and askSerials from option elements and ParseLine consults them, so those option
 * elements must come before the Order elements they are meant to govern.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.IO;

namespace SelbeNo
{
	public class Receiving :  IIndividualSystem
	{
		/// <summary>
		/// Shared by every Receiving instance: LoadDocument calls Init per document and Retrieve
		/// after its last child, and ParseLine calls Add once per line.
		/// </summary>
		private static StockCodeList StockCodes = new StockCodeList();
		/// <summary>
		/// Vendor from the last EDIRCO reply, sent back with the next check; Check clears it when
		/// bClear is set. Being static, it survives across Receiving instances.
		/// </summary>
		private static string LastVendor;
        /// <summary>
        /// Both flags are set true at the start of each document and set false when a Lots or
        /// Serials option element carries an Option other than Ask; ParseLine skips per-line lot or
        /// serial capture while its flag is false.
        /// </summary>
        private static bool askLots;
        private static bool askSerials;

		public void Settings()
		{
            GlobalInfo.gblSystemNameLocal = "Visual Receiving";
			GlobalInfo.gblName = "Receiving";
			GlobalInfo.gblSystem = "Receiver"; // System Name in .ini File
			GlobalInfo.gblNewInfo = "Purchase Orders"; // Displayed on 'Info Menu'
			GlobalInfo.gblMsg = "Receiver";
			GlobalInfo.gblInfoName = "Order";
			GlobalInfo.gblCheckComplete = true;
            GlobalInfo.gblDirection = GlobalInfo.Direction.PutAwayOrCount;
			GlobalInfo.Items.ResetColumns();
			GlobalInfo.Items.ResetSort();
            // Column positions are read from Info here rather than fixed as in Replenishment.
            GlobalInfo.Items.ExtraColumn = GlobalInfo.Info.GetOrderColumn;
            GlobalInfo.Items.StockCodeColumn = GlobalInfo.Info.GetStockCodeColumn;
            GlobalInfo.Items.QuantityColumn = GlobalInfo.Info.GetQtyColumn;
            GlobalInfo.Items.BinColumn = GlobalInfo.Info.GetBinColumn;
            GlobalInfo.Items.WhseColumn = GlobalInfo.Info.GetWhseColumn;
            GlobalInfo.Items.LineColumn = GlobalInfo.Info.GetLineColumn;
			GlobalInfo.Items.ItemColumn = GlobalInfo.Info.Columns;
			GlobalInfo.Items.InfoSort = 0;
			// InfoSort 0 and StockCodeSort 1 set the grid's default sort order for this system.
			GlobalInfo.Items.StockCodeSort = 1; // Sort On column '1-2-3-etc.'
		}

		public bool RetrieveNew()
		{
			return RetrieveNew(null);
		}

        /// <summary>
        /// Each order adds its own Order, Warehouse and Return tags, so several orders produce
        /// repeated groups in one request; a null or empty cNew sends a request with no tags at
        /// all.
        /// </summary>
        public bool RetrieveNew(List<string> cNew)
		{
			bool bSuccess = false;

			GlobalInfo.gblMessage.Message = "Requesting Receiver";
			GlobalInfo.gblMessage.ShowMessage();
			GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;
			gclsXML XML = new gclsXML ("CreateReceiver");

			string Temp = null;
            foreach (string s in cNew ?? new List<string>())
			{
				Temp = s;
				XML.AddTag("Order", Temp);
                XML.AddTag("Warehouse", GlobalInfo.Info.Warehouse);
                XML.AddTag("Return", "File");
			}
			XML.Close();
			// This Business Object returns an Error (inside '<Error>' Tags?)
			string Reply = GlobalInfo.SYSPRO.Post("EDIRCX", XML.XMLString);
			GlobalInfo.gblMessage.HideMessage();
			// An empty reply is shown with SYSPRO.ErrorString in a message box and ends the call
			// with false.
			if (Reply.Length == 0)
			{
				MessageBox.Show ("Error Creating Receiver" + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString, "Create Receiver", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				return bSuccess;
			}

			System.Xml.XmlDocument Def = new System.Xml.XmlDocument ();
			try
			{
				Def.Load (new StringReader(Reply));
			}
			catch (Exception Ex)
			{
				MessageBox.Show("Error Creating Receiver" + GlobalInfo.CrLf + Ex.Message, "Create Receiver", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				return bSuccess;
			}

			// Set Default Values
			string sError = "Invalid Information Returned";
			string sFile = string.Empty;

			System.Xml.XmlNode Node = null;
			// sError keeps its generic default unless the root is ReceiverReturn, so a parsed
			// reply with another root is rejected. A later Error or File child overwrites an
			// earlier one.
			foreach (System.Xml.XmlNode n in Def.ChildNodes)
			{
				Node = n;
				if (Node.Name == "ReceiverReturn")
				{
					System.Xml.XmlElement Child = null;
					sError = string.Empty;
					foreach (System.Xml.XmlElement e in Node.ChildNodes)
					{
						Child = e;
						switch (Child.Name)
						{
							case "Error":
								sError = Child.InnerText;
								break;

							case "File":
								sFile = Child.InnerText;
								break;
						}
					}
				}
			}

			// Check Returned Values
			if (sError.Length > 0)
			{
				Window.mBoxError(sError);
				return bSuccess;
			}

			if (sFile.Length == 0)
			{
				Window.mBox("File Information Missing");
				return bSuccess;
			}

			// Goes through GlobalInfo.Individual, the active system object, rather than calling
			// this class's own RetrieveAndLoad directly.
			bSuccess = GlobalInfo.Individual.RetrieveAndLoad(sFile);

			if (bSuccess)
			{
				// Archived only after a successful load; this overload also passes Receiver and
				// Export, which the LCT call does not.
				gmdlUpdate.ArchiveFile(sFile, "Receiver", "Export", "Archiving");
			}

			return bSuccess;
		}

		public bool RetrieveAndLoad(string XMLFile)
		{
			return RetrieveAndLoad(XMLFile, false);
		}

		/// <summary>
		/// Update is not read here. Returns false when the file cannot be fetched or parsed;
		/// otherwise the result comes from the last Receiver's load and AddIfNew, and is true when
		/// there are no Receiver elements.
		/// </summary>
		public bool RetrieveAndLoad(string XMLFile, bool Update)
		{
			string TempFile = null;
			TempFile = gmdlMain.TempDir + "Rcvr.xml";
			bool bCheck = false;
			bCheck = gmdlUpdate.RetrieveFile(TempFile, XMLFile, "Retrieving Receiver");
			if (!bCheck)
			{
				return false;
			}

			XmlDocument Def = new XmlDocument ();
			try
			{
				Def.Load(TempFile);
			}
			catch
			{
				return false;
			}

			// State is reset only after the file parsed, so a file that fails to load leaves the
			// current Status and Options as they were.
			GlobalInfo.Items.ResetNextItem();
			GlobalInfo.Status.Clear();
			GlobalInfo.Status.State = clsStatus.eState.eStateNew;
			GlobalInfo.Options.Clear();

			bCheck = true;

			XmlNode Node = null;
			foreach (XmlNode n in Def.ChildNodes)
			{
				Node = n;
				if (Node.Name == "Receivers")
				{
					XmlNode Child = null;
					foreach (XmlNode c in Node.ChildNodes)
					{
						Child = c;
						if (Child.Name == "Receiver")
						{
							bCheck = LoadDocument(Child);
							if (bCheck)
							{
								bCheck = GlobalInfo.Status.AddIfNew();
							}
						}
					}
				}
			}

            // The Default setting is lowered before matching, so case does not matter: receipt
            // turns on the default quantity option, one sets DefaultQty to One, and any other
            // value, including the empty fallback, changes neither. This runs whatever the
            // Receiver loop returned.
            switch(GlobalInfo.Info.FindInfoString("Default", string.Empty, gclsInfo.eProgram.eReceiving).ToLower())
            {
                case "receipt":
                    GlobalInfo.Options.SetDefaultQty("YES");
                    break;
                case "one":
                    GlobalInfo.Info.DefaultQty = gclsInfo.eDefaultQty.One;
                    break;
            }

			return bCheck;
		}

		/// <summary>
		/// Fills Status and Options from one Receiver element in child order and always returns
		/// true; the Number attribute becomes the ID shared by Status, Options and every item.
		/// </summary>
		private static bool LoadDocument(System.Xml.XmlNode Doc)
		{
			StockCodes.Init ();

			System.Xml.XmlAttribute Att = null;
			foreach (System.Xml.XmlAttribute a in Doc.Attributes)
			{
				Att = a;
				if (Att.Name == "Number")
				{
					GlobalInfo.Status.ID = Att.Value;    // StatTemp.OrderNum
				}
			}
			GlobalInfo.Options.ID = GlobalInfo.Status.ID;

            // Reset per document so a non-Ask Lots or Serials option in an earlier document does
            // not suppress capture on this document's lines.
            askLots = true;
            askSerials = true;

			XmlNode Node = null;
			foreach (System.Xml.XmlNode n in Doc.ChildNodes)
			{
				Node = n;
				switch (Node.Name)
				{
					case "Company":
						GlobalInfo.Status.Company = Node.InnerText;    // StatTemp.Company
						break;

					case "Vendor":
						GlobalInfo.Status.Code = Node.InnerText;    // StatTemp.Code
						break;

					case "Order":
						ParseOrder(Node);
						break;

					case "Systems":
						CheckSystem();
						break;

					// Any other element is passed to SetOption, which matches it by name and
					// ignores names it does not know; text, comment and other non-element nodes
					// are skipped.
					default:
						if (Node.NodeType == XmlNodeType.Element)
						{
							SetOption(Node);
						}
						break;
				}
			}

			// Retrieve runs once after all orders and lines of this document have been added to
			// StockCodes.
			StockCodes.Retrieve ();

			return true;
		}

		private static void CheckSystem()
		{
		}

		/// <summary>
		/// sOption and sDefault stay empty when the node has no attributes, so an attribute-less
		/// GRN or Nm node neither registers its optional field nor stores a default.
		/// </summary>
		private static void SetOption(System.Xml.XmlNode Node)
		{
			string sOption = string.Empty;
			string sDefault = string.Empty;
            if (Node.Attributes.Count > 0)
            {
                SetOptionAndDefault(Node.Attributes, ref sOption, ref sDefault);
            }

            string sNode = Node.Name;
            switch (sNode)
            {
                case "Bins":
                    GlobalInfo.Options.SetBinCapture(sOption);
                    GlobalInfo.Options.Bin = sDefault;
                    break;

                case "Lots":
                    // Any Option other than the exact text Ask, including an empty one, turns off
                    // per-line lot capture for the rest of this document.
                    if (sOption != "Ask")
                    {
                        askLots = false;
                    }
                    GlobalInfo.Options.SetGenericString("Lots", sOption, clsOptions.eYesNo.Yes);  // Just used for What's Up
                    GlobalInfo.Options.SetLotCapture(sOption);
                    break;

                case "Serials":
                    if (sOption != "Ask")
                    {
                        askSerials = false;
                    }
                    GlobalInfo.Options.SetGenericString("Serials", sOption, clsOptions.eYesNo.Yes);  // Just used for What's Up
                    GlobalInfo.Options.SetSerialCapture(sOption);
                    break;

                case "GRN":
                    if (sOption == "Ask")
                    {
                        // Ask registers GRN through AddOptional; a Default attribute is stored
                        // separately, so the default is kept whether or not the field was
                        // registered.
                        GlobalInfo.Options.AddOptional("GRN", clsOptions.eCodeType.eCTString, "GRN", true, true);
                    }

                    if (sDefault.Length > 0)
                    {
                        GlobalInfo.Options.SetGenericString("GRN", sDefault, clsOptions.eYesNo.Yes);   // YES - This is the Default Value
                    }
                    break;

                case "GrnDisplay":
                    GlobalInfo.Options.SetGenericString(sNode, sOption, clsOptions.eYesNo.Yes);
                    break;

                case "NmSupplier":
                    // The three Nm options follow the same Ask-then-Default pattern as GRN, each
                    // with its own label.
                    if (sOption == "Ask")
                    {
                        GlobalInfo.Options.AddOptional(sNode, clsOptions.eCodeType.eCTString, "Non-Merch Supplier", true, true);
                    }

                    if (sDefault.Length > 0)
                    {
                        GlobalInfo.Options.SetGenericString(sNode, sDefault, clsOptions.eYesNo.Yes);   // YES - This is the Default Value
                    }
                    break;

                case "NmReference":
                    if (sOption == "Ask")
                    {
                        GlobalInfo.Options.AddOptional(sNode, clsOptions.eCodeType.eCTString, "Non-Merch Reference", true, true);
                    }

                    if (sDefault.Length > 0)
                    {
                        GlobalInfo.Options.SetGenericString(sNode, sDefault, clsOptions.eYesNo.Yes);   // YES - This is the Default Value
                    }
                    break;

                case "NmLedgerCode":
                    if (sOption == "Ask")
                    {
                        GlobalInfo.Options.AddOptional(sNode, clsOptions.eCodeType.eCTString, "Non-Merch Ledger", true, true);
                    }

                    if (sDefault.Length > 0)
                    {
                        GlobalInfo.Options.SetGenericString(sNode, sDefault, clsOptions.eYesNo.Yes);   // YES - This is the Default Value
                    }
                    break;

                case "ScanInterface":
                    GlobalInfo.Options.SetScanInterface(sOption);
                    break;
            }
		}

		/// <summary>
		/// Clears both outputs first, then copies the Option and Default attribute values; every
		/// other attribute is ignored.
		/// </summary>
		private static void SetOptionAndDefault(XmlAttributeCollection atts, ref string sOption, ref string sDefault)
		{
			XmlAttribute At = null;

			sOption = string.Empty;
			sDefault = string.Empty;
			foreach (XmlAttribute a in atts)
			{
				At = a;
				switch (At.Name)
				{
					case "Option":
						sOption = At.Value;
						break;

					case "Default":
						sDefault = At.Value;
						break;
				}
			}
		}

		/// <summary>
		/// The Number attribute becomes the Status extra entry that Check's FindByExtra searches,
		/// and the Extra on each of its lines; with no Number, an empty string is recorded.
		/// </summary>
		private static void ParseOrder(XmlNode Order)
		{
			string sOrder = string.Empty;

			// Set Attributes
			XmlAttribute Att = null;
			foreach (XmlAttribute a in Order.Attributes)
			{
				Att = a;
				if (Att.Name == "Number")
				{
					sOrder = Att.Value;
				}
			}
            GlobalInfo.Status.AddExtra(sOrder);
			XmlNode Node = null;
			foreach (XmlNode n in Order)
			{
				Node = n;
				if (Node.Name == "Line")
				{
					ParseLine(sOrder, Node);
				}
			}
		}

		/// <summary>
		/// Items acts as a per-line buffer: it is cleared, filled from this Line, stored by AddNew,
		/// then recorded by StockCodes.Add.
		/// </summary>
		private static void ParseLine(string Extra, XmlNode Item)
		{
			GlobalInfo.Items.Clear();
			GlobalInfo.Items.ID = GlobalInfo.Status.ID;
            GlobalInfo.Items.Extra = Extra;
			// Set Attributes
			XmlAttribute Att = null;
			foreach (XmlAttribute a in Item.Attributes)
			{
				Att = a;
				if (Att.Name == "Number")
				{
					// Convert.ToInt32 throws on non-numeric text, and nothing up to
					// RetrieveAndLoad catches it.
					GlobalInfo.Items.Line = Convert.ToInt32(Att.Value);    // ItemTemp.LineNum
				}
			}

			// Process Single Children
			XmlNode Node = null;
			foreach (XmlNode n in Item)
			{
				Node = n;
				switch (Node.Name)
				{
					case "StockCode":
						GlobalInfo.Items.StockCode = Node.InnerText;    // ItemTemp.Stock
						break;

					case "Warehouse":
						GlobalInfo.Items.Warehouse = Node.InnerText;    // ItemTemp.Whse
						break;

					case "Quantity":
						// Parsed with the invariant culture, so the decimal separator does not
						// depend on the device's regional settings.
						GlobalInfo.Items.Expected = Convert.ToDecimal(Node.InnerText, System.Globalization.CultureInfo.InvariantCulture);    // ItemTemp.Quantity
						break;

                    case "UOM":
                        GlobalInfo.Items.UOM = Node.InnerText;    // ItemTemp.Unit
                        break;

					case "Bin":
						GlobalInfo.Items.Bin = Node.InnerText;    // ItemTemp.Bin
						break;

                    case "Lots":
                        // While askLots is false the whole case is skipped, so neither the item's
                        // Lots flag nor the global lot capture changes.
                        if (!askLots)
                        {
                            break;
                        }

                        GlobalInfo.Items.Lots = gclsInfo.eYesNo.Yes;    // ItemTemp.Lots
                        GlobalInfo.Options.LotCapture = clsOptions.eLots.Yes;    // GlobalInfo.Options.LotCapture
                        break;

                    case "Bins":
                        // Unlike Lots and Serials, per-line Bins is not gated by an option flag.
                        GlobalInfo.Items.Bins = gclsInfo.eYesNo.Yes;    // ItemTemp.Bins  - No Options
                        break;

                    case "Serials":
                        // While askSerials is false, neither the item's serials nor the global
                        // serial capture change.
                        if(!askSerials)
                        {
                            break;
                        }

                        GlobalInfo.Items.SetSerials(Node.InnerText);    // ItemTemp.Serials
						GlobalInfo.Options.SerialCapture = clsOptions.eSerials.Yes;    // GlobalInfo.Options.SerialCapture
						break;

					case "Decimals":
						GlobalInfo.Items.Decimals = Convert.ToInt32(Node.InnerText);    // GlobalInfo.Items.Decimals
						break;
				}
			}
			GlobalInfo.Items.AddNew();
			StockCodes.Add ();
		}

		/// <summary>
		/// Item is passed by ref to gmdlChecks.ValidatePO, so any change it makes reaches the
		/// caller.
		/// </summary>
		public bool Validate(ref string Item)
		{
			if (!gmdlChecks.ValidatePO(ref Item))
			{
				Window.mBox("Invalid Order");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Runs local validation, then the duplicate check, then the server query; the duplicate
		/// check uses the validated text, before any CorrectedOrder from the reply.
		/// </summary>
		public bool Check(ref string Item, bool bClear)
		{
			if (!Validate(ref Item))
			{
				return false;
			}

			// Check if PO is already loaded
			if (GlobalInfo.Status.FindByExtra(Item))
			{
				Window.mBox("Purchase Order already loaded");
				return false;
			}

			if (bClear)
			{
				// bClear drops the remembered vendor, so this check is sent with an empty
				// LastVendor.
				LastVendor = string.Empty;
			}

			GlobalInfo.gblMessage.Message = "Checking Order";
			GlobalInfo.gblMessage.ShowMessage();
			GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;
			gclsXML XML = new gclsXML ("CheckOrder");

			XML.AddTag("PurchaseOrder", Item);
			XML.AddTag("LastVendor", LastVendor);
            XML.AddTag("Warehouse", GlobalInfo.Info.Warehouse);
			XML.Close();
			string Reply = GlobalInfo.SYSPRO.TryQuery("EDIRCO", XML.XMLString);
			GlobalInfo.gblMessage.HideMessage();
			if (Reply.Length == 0)
			{
				Window.mBox ("Unable to Verify Order" + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString);
				return false;
			}

			System.Xml.XmlDocument Def = new System.Xml.XmlDocument ();
			try
			{
				Def.Load (new StringReader(Reply));
            }
			catch (Exception Ex)
			{
				Window.mBox("Unable to Verify Order" + GlobalInfo.CrLf + Ex.Message);
				return false;
			}

			// Check For errors
			string sError = "Invalid Information Returned";

			System.Xml.XmlNode Node = null;
			// sError keeps its generic default unless the root is CheckOrderReturn. LastVendor and
			// Item are updated as the children are read, even when an Error element is also
			// present and the call returns false.
			foreach (XmlNode n in Def.ChildNodes)
			{
				Node = n;
				if (Node.Name == "CheckOrderReturn")
				{
					XmlElement Child = null;
					sError = string.Empty;
					foreach (XmlElement e in Node.ChildNodes)
					{
						Child = e;
						switch (Child.Name)
						{
							case "Error":
								sError = Child.InnerText;
								break;

							case "LastVendor":
								LastVendor = Child.InnerText;
								break;

							case "CorrectedOrder":
								// Item is ref, so a CorrectedOrder replaces the caller's order
								// number with the reply's text.
								Item = Child.InnerText;
								break;
						}
					}
				}
			}

			if (sError.Length > 0)
			{
				Window.mBox(sError);
				return false;
			}

			return true;
		}
		
///////// FOLLOWING CODE INSERTED FOR 3.0 FRAMEWORK - START
		/// <summary>
		/// Return eFieldType value - move from gmdlFieldSet
		/// </summary> 
		public eFieldType EntryType()
		{
			return EntryType(eEntryType.Unknown);
		}
		
		/// <summary>
		/// Return eFieldType value - move from gmdlFieldSet
		/// Called from FieldSet
		/// </summary>
		/// <param name="NewEntryType"></param>
		/// <returns></returns>
		public eFieldType EntryType(eEntryType NewEntryType)
		{
			// Receiving reports PO whatever entry type is passed.
			return eFieldType.PO;
		}
		
		bool IIndividualSystem.AlternatePost()
		{
			return false;
		}

		public bool Update { get; set; }
		
///////// END INSERT - 3.0 FRAMEWORK

	}
}
