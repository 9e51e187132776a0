/*
 * Loads LCT shipment documents for verification. RetrieveNew posts the requested shipment numbers
 * to the EDILSX business object, takes a file name from the LCTReturn reply and hands it to
 * RetrieveAndLoad, which fetches the file into LCT.xml in the temp directory, resets status and
 * options, and walks each LCT element. LoadDocument, ParseShipment and ParseLine write into the
 * shared GlobalInfo Status, Options and Items objects in document order. The static StockCodes
 * list is initialised for each document, fed one entry per line and retrieved once the document's
 * children are read.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace SelbeNo
{
	class LCT : IIndividualSystem
	{
		/// <summary>
		/// Shared by every LCT instance: LoadDocument calls Init before reading a document,
		/// ParseLine calls Add once per line, and LoadDocument calls Retrieve after its last child.
		/// </summary>
		private static StockCodeList StockCodes = new StockCodeList();

		public void Settings()
		{
			GlobalInfo.gblSystemNameLocal = "LCT Verification";
			GlobalInfo.gblName = "LCT Verification";
			GlobalInfo.gblSystem = "LCT";
			GlobalInfo.gblNewInfo = "LCT Shipments";
			GlobalInfo.gblMsg = "Shipment";
			GlobalInfo.gblInfoName = "Shipment";
			GlobalInfo.gblCheckComplete = true;
			GlobalInfo.gblDirection = GlobalInfo.Direction.PutAwayOrCount;

			GlobalInfo.Items.ResetColumns();
			GlobalInfo.Items.ResetSort();
			// AllowNew is off for this system, whereas Replenishment turns it on.
			GlobalInfo.Items.AllowNew = false;
		}

		public bool RetrieveNew()
		{
			return RetrieveNew(null);
		}

        /// <summary>
        /// A null cNew is treated as an empty list, so the request then carries only the Return
        /// tag. Returns true only when the reply names a file and RetrieveAndLoad succeeds on it.
        /// </summary>
        public bool RetrieveNew(System.Collections.Generic.List<string> cNew)
		{
			bool bSuccess = false;

			GlobalInfo.gblMessage.Message = "Requesting LCT";
			GlobalInfo.gblMessage.ShowMessage();
			GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;
			gclsXML XML = new gclsXML ("LCTRequest");

			// The reply parsing below expects a File element naming what RetrieveAndLoad then
			// fetches.
			XML.AddTag("Return", "File");

			string Temp = null;
            foreach (string s in cNew ?? new System.Collections.Generic.List<string>())
			{
				Temp = s;
				XML.AddTag("Shipment", Temp);
			}
			XML.Close();
			// This Business Object returns an Error (inside '<Error>' Tags?)
			string Reply = GlobalInfo.SYSPRO.Post("EDILSX", XML.XMLString);
			GlobalInfo.gblMessage.HideMessage();
			// A null or empty reply is reported with SYSPRO.ErrorString and ends the call with
			// false.
			if (string.IsNullOrEmpty(Reply))
			{
				Window.mBox("Error retrieving LCT(s)" + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString);
				return bSuccess;
			}
            System.Xml.XmlDocument Def = new System.Xml.XmlDocument ();
			try
			{
			    Def.Load (new StringReader(Reply));
			}
			catch (Exception Ex)
			{
				Window.mBox("Error retrieving LCT(s)" + GlobalInfo.CrLf + Ex.Message);
				return bSuccess;
			}


			// Set Default Values
			string sError = "Invalid Information Returned";
			string sFile = string.Empty;

            System.Xml.XmlNode Node = null;
			// sError starts as a generic message and is cleared only when an LCTReturn root is
			// found, so a well-formed reply with any other root is still rejected. Within it, a
			// later Error or File element overwrites an earlier one.
			foreach (XmlNode n in Def.ChildNodes)
			{
				Node = n;
				if (Node.Name == "LCTReturn")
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
							case "File":
								sFile = Child.InnerText;
								break;
						}
					}
				}
			}

			// Any Error text wins over a File name, even when both are present.
			if (sError.Length > 0)
			{
				Window.mBox(sError);
				return bSuccess;
			}
			if (sFile.Length == 0)
			{
				Window.mBox("File Information Missing");
				return bSuccess;
			}

			// Archiving follows only a successful load, so a file that failed to load is not
			// archived.
			bSuccess = RetrieveAndLoad(sFile);

			if (bSuccess)
			{
				gmdlUpdate.ArchiveFile(sFile, "Archiving");
			}

			// Set Options
			GlobalInfo.Options.BinCapture = clsOptions.eCapture.DoNotAsk;
			GlobalInfo.Options.LotCapture = clsOptions.eLots.No;
			GlobalInfo.Options.SerialCapture = clsOptions.eSerials.No;

			return bSuccess;
		}

        public bool RetrieveAndLoad(string XMLFile)
        {
            return RetrieveAndLoad(XMLFile, false);
        }

		/// <summary>
		/// Update is accepted for the interface but not read here. Returns false when the file
		/// cannot be fetched or parsed; otherwise bSuccess is overwritten for each LCT element, so
		/// the result reflects only the last one, and is true when the file holds none.
		/// </summary>
		public bool RetrieveAndLoad(string XMLFile, bool Update)
		{
			bool bCheck = false;
			bCheck = false;
			string TempFile = null;
			TempFile = gmdlMain.TempDir + "LCT.xml";
			bool bSuccess = false;
			bSuccess = gmdlUpdate.RetrieveFile(TempFile, XMLFile, "Retrieving Job(s)");
			if (!bSuccess)
			{
				return bCheck;
			}

			System.Xml.XmlDocument Def = new System.Xml.XmlDocument ();
			try
			{
				Def.Load(TempFile);
			}
			catch
			{
				return false;    // Load of invalid File
			}

			// Status and Options are reset only after the file has parsed, so a file that fails to
			// load leaves the current Status and Options untouched.
			GlobalInfo.Items.ResetNextItem();
			GlobalInfo.Status.Clear();
			GlobalInfo.Status.State = clsStatus.eState.eStateNew;
			GlobalInfo.Options.Clear();

			bSuccess = true;

			System.Xml.XmlNode Node = null;
			foreach (XmlNode n in Def.ChildNodes)
			{
				Node = n;
				if (Node.Name == "LCTs")
				{
					System.Xml.XmlNode Child = null;
					foreach (XmlNode c in Node.ChildNodes)
					{
						Child = c;
						if (Child.Name == "LCT")
						{
							bSuccess = LoadDocument(Child);
							if (bSuccess)
							{
								// AddIfNew runs after LoadDocument has filled GlobalInfo.Status
								// from this LCT, so these two calls must stay in this order.
								bSuccess = GlobalInfo.Status.AddIfNew();
							}
						}
					}
				}
			}

			bCheck = bSuccess;

			return bCheck;
		}

		/// <summary>
		/// Fills GlobalInfo.Status and Options from one LCT element in child order and always
		/// returns true. The Number attribute becomes the ID shared by Status, Options and, through
		/// ParseLine, every item.
		/// </summary>
		private static bool LoadDocument(XmlNode Doc)
		{
			StockCodes.Init();

			XmlAttribute Att = null;
			foreach (XmlAttribute a in Doc.Attributes)
			{
				Att = a;
				if (Att.Name == "Number")
				{
					GlobalInfo.Status.ID = Att.Value;
				}
			}
			GlobalInfo.Options.ID = GlobalInfo.Status.ID;

			XmlNode Node = null;
			foreach (XmlNode n in Doc.ChildNodes)
			{
				Node = n;
				switch (Node.Name)
				{
					case "Company":
						GlobalInfo.Status.Company = Node.InnerText;
						break;

					case "Vessel":
						GlobalInfo.Status.Code = Node.InnerText;
						break;

					case "Shipment":
						ParseShipment(Node);
						break;

					case "Options":
						SetOption(Node);
						break;

					case "Lots":
						// Lots and Serials elements need a Capture attribute and Bins an Option
						// attribute; the attribute indexer returns null when one is absent, so
						// reading Value would throw.
						GlobalInfo.Options.SetLotCapture(Node.Attributes["Capture"].Value);
						break;

					case "Bins":
						GlobalInfo.Options.SetBinCapture(Node.Attributes["Option"].Value);
						break;

					case "Serials":
						GlobalInfo.Options.SetSerialCapture(Node.Attributes["Capture"].Value);
						break;
				}
			}
			StockCodes.Retrieve();
			return true;
		}

		/// <summary>
		/// Unknown attribute names are ignored; each known one is handed to its GlobalInfo.Options
		/// setter as raw text.
		/// </summary>
		private static void SetOption(System.Xml.XmlNode Node)
		{
			XmlAttribute Att = null;
			foreach (XmlAttribute a in Node.Attributes)
			{
				Att = a;
				switch (Att.Name)
				{
					case "ConvertUpper":
						GlobalInfo.Options.SetConvertUpper(Att.Value);
						break;

					case "AlphaNumeric":
						GlobalInfo.Options.SetAlphaNumeric(Att.Value);
						break;

					case "Labels":
						GlobalInfo.Options.Labels = Att.Value;
						break;
					case "PackFlag":
						GlobalInfo.Options.setPackflag(Att.Value);
						break;
				}
			}
		}

		/// <summary>
		/// Number and Sequence are joined into the Extra key: Number 5001 with Sequence 2 gives
		/// 5001/2, and Number alone gives 5001. The key is recorded on Status and stamped on every
		/// Line child.
		/// </summary>
		private static void ParseShipment(System.Xml.XmlNode Order)
		{
			string sOrder = string.Empty;
			string sSeq = string.Empty;

			// Set Attributes
			XmlAttribute Att = null;
			foreach (XmlAttribute a in Order.Attributes)
			{
				Att = a;
				switch (Att.Name)
				{
					case "Number":
						sOrder = Att.Value;
						break;

					case "Sequence":
						sSeq = Att.Value;
						break;
				}
			}
			if (sSeq.Length > 0)
			{
				sOrder = sOrder + "/" + sSeq;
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
		/// Items acts as a per-line buffer: it is cleared, filled from this Line, then stored by
		/// AddNew, with StockCodes.Add following.
		/// </summary>
		private static void ParseLine(string Extra, System.Xml.XmlNode Item)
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
					// Convert.ToInt32 throws on non-numeric text, and nothing between here and
					// RetrieveAndLoad catches it; a missing Number leaves Line unset here.
					GlobalInfo.Items.Line = Convert.ToInt32(Att.Value);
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
						GlobalInfo.Items.StockCode = Node.InnerText;
						break;

					case "Warehouse":
						GlobalInfo.Items.Warehouse = Node.InnerText;
						break;

					case "Description":
						GlobalInfo.Items.Description = Node.InnerText;
						break;

					case "Quantity":
						// With the invariant culture, 12.5 parses as 12.5 whatever the device
						// locale.
						GlobalInfo.Items.Expected = Convert.ToDecimal(Node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
						break;

					case "UOM":
						GlobalInfo.Items.UOM = Node.InnerText;
						break;

					case "Lots":
						GlobalInfo.Options.LotCapture = clsOptions.eLots.Yes;    // NOTE: Selections Override this
						GlobalInfo.Items.Lots = gclsInfo.eYesNo.Yes;
						break;

					case "Bin":
						GlobalInfo.Items.Bin = Node.InnerText;
						break;

					case "Serials":
						GlobalInfo.Items.SetSerials(Node.InnerText);   // NOTE: Serial 'LineAttributes' must also be set
						GlobalInfo.Options.SerialCapture = clsOptions.eSerials.Yes;
						break;

					case "Decimals":
						GlobalInfo.Items.Decimals = Convert.ToInt32(Node.InnerText);
						break;
				}
			}
			GlobalInfo.Items.AddNew();
			StockCodes.Add();
		}

		/// <summary>
		/// Validate and Check accept any entry for this system.
		/// </summary>
		public bool Validate(ref string Item)
		{
			return true;
		}

		public bool Check(ref string Item, bool bClear)
		{
			return true;
		}

		public bool AlternatePost()
		{
			return false;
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
			// LCT reports Other whatever entry type is passed.
			return eFieldType.Other;
		}
		
		public bool Update { get; set; }
		
///////// END INSERT - 3.0 FRAMEWORK
	}
}
