/*
 * Drives shipment entry against the host system. It checks and normalises a typed order, dispatch
 * or shipment number, asks the host whether that number can be loaded, requests a shipment file,
 * downloads it, and fills the shared status, item and option stores from its XML. Settings picks
 * the entry mode from configuration and maps the item columns. Validate and Check normalise and
 * verify the key; RetrieveNew posts the request and hands the returned file name to
 * RetrieveAndLoad, which passes each Shipments/Shipment element to LoadDocument or UpdateDocument
 * and on through ParseOrder to ParseLine and ParseComment. All state sits in static fields, so
 * every instance shares it: Check leaves a split shipment number and the last customer and master
 * values for later calls, Update sets a flag that RetrieveNew consumes and clears, and the kit
 * fields carry the current parent line from one parsed line to the next.
 */
namespace SelbeNo
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;

    public class Shipping:IIndividualSystem
    {
        /// <summary>
        /// Last customer value from the host's CheckOrderReturn. It is sent back as LastCustomer on
        /// the next Check and cleared when Check is called with ClearLast.
        /// </summary>
        private static string sLastInfo1 = string.Empty;
        /// <summary>
        /// Last master value from the host, sent back as LastMaster on the next Check. It is
        /// cleared together with sLastInfo1.
        /// </summary>
        private static string sLastInfo2 = string.Empty;
        /// <summary>
        /// Kind of key the last Validate accepted. It is reset to Unknown at the start of each
        /// Validate, and Check reads it to choose between the Order and Dispatch tags.
        /// </summary>
        private static eEntryType iEntry;
        /// <summary>
        /// Entry mode set by Settings: Order unless configuration says Shipment or Dispatch. It
        /// decides which validator runs and which field type EntryType reports.
        /// </summary>
        private static eEntryType iDefaultEntry;
        /// <summary>
        /// True only in shipment-entry mode. In that mode typed keys are shipment numbers, Check
        /// skips the host query, and RetrieveNew sends the keys as Shipment tags.
        /// </summary>
        private static bool bEntryShipment = false;
        /// <summary>
        /// Split shipment number found by the last Check. When it is non-empty, RetrieveNew
        /// requests this shipment instead of the documents passed in. It is cleared before each
        /// host check and when the user declines the split.
        /// </summary>
        private static string sShipment = string.Empty;
        /// <summary>
        /// Backing flag for the Update property. It makes RetrieveNew ask for an update and reload
        /// in update mode, and RetrieveNew resets it before returning.
        /// </summary>
        private static bool bUpdate = false;
        /// <summary>
        /// Collects stock codes for one load: Init at the start of LoadDocument, Add for each
        /// parsed line, and Retrieve at the end of LoadDocument.
        /// </summary>
        private static StockCodeList StockCodes = new StockCodeList();
        /// <summary>
        /// Kit flag of the most recent parent line, copied onto the component lines that follow it.
        /// Nothing here resets it between orders or files, so it carries over.
        /// </summary>
        private static bool LastKit = false;
        /// <summary>
        /// Line number of the most recent parent line. Component lines take it as their ParentLine,
        /// and like LastKit it is never reset.
        /// </summary>
        private static int LastParentLine = 0;

        public eFieldType EntryType()
        {
            return EntryType(eEntryType.Unknown);
        }

        /// <summary>
        /// The result depends only on iDefaultEntry as set by Settings; NewEntryType is not read.
        /// </summary>
        public eFieldType EntryType(eEntryType NewEntryType)
        {
            // Order mode and any unlisted mode map to SO; only a Dispatch or Shipment default
            // changes the result.
            eFieldType Type = eFieldType.SO;

            switch (iDefaultEntry)
            {
                case eEntryType.Dispatch:
                    {
                        Type = eFieldType.Dispatch;
                        break;
                    }
                case eEntryType.Shipment:
                    {
                        Type = eFieldType.Shipment;
                        break;
                    }
            }
            return Type;
        }

        public void Settings()
        {
            // The mode is reset to Order first, so a missing or unrecognised EntryType setting
            // falls back to order entry.
            iDefaultEntry = eEntryType.Order;
            bEntryShipment = false;
            // The match is exact and case-sensitive, so a value such as shipment in lower case
            // leaves order mode in place.
            switch (GlobalInfo.Info.FindInfoString("EntryType", string.Empty, gclsInfo.eProgram.eShipping))
            {
                case "Shipment":
                    {
                        bEntryShipment = true;
                        iDefaultEntry = eEntryType.Shipment;
                        break;
                    }
                case "Dispatch":
                    {
                        iDefaultEntry = eEntryType.Dispatch;
                        break;
                    }
            }
            // Program-wide captions and message wording, stored in GlobalInfo for use by the rest
            // of the application.
            GlobalInfo.gblSystemNameLocal = "Visual Shipping";
            GlobalInfo.gblName = "Visual Shipping";
            GlobalInfo.gblSystem = "Shipment";
            GlobalInfo.gblNewInfo = "Orders";
            GlobalInfo.gblMsg = "Shipment";
            GlobalInfo.gblInfoName = "Order";
            GlobalInfo.gblCheckComplete = true;
            GlobalInfo.gblDirection = GlobalInfo.Direction.PutAwayOrCount;
            // Columns and sorting are reset before the configured column indexes are applied, so
            // earlier mappings do not mix with these.
            GlobalInfo.Items.ResetColumns();
            GlobalInfo.Items.ResetSort();
            GlobalInfo.Items.ExtraColumn = GlobalInfo.Info.GetOrderColumn;
            GlobalInfo.Items.StockCodeColumn = GlobalInfo.Info.GetStockCodeColumn;
            GlobalInfo.Items.QuantityColumn = GlobalInfo.Info.GetQtyColumn;
            GlobalInfo.Items.BinColumn = GlobalInfo.Info.GetBinColumn;
            GlobalInfo.Items.LineColumn = GlobalInfo.Info.GetLineColumn;
            GlobalInfo.Items.WhseColumn = GlobalInfo.Info.GetWhseColumn;
            GlobalInfo.Items.DescColumn = GlobalInfo.Info.GetDescColumn;
            GlobalInfo.Items.CodeColumn = GlobalInfo.Info.GetCodeColumn;
            GlobalInfo.Items.LotColumn = GlobalInfo.Info.GetLotColumn;
            GlobalInfo.Items.ItemColumn = GlobalInfo.Info.Columns;
            GlobalInfo.Items.InfoSort = 0;
            GlobalInfo.Items.StockCodeSort = 1;
        }

        public bool RetrieveNew()
        {
            return RetrieveNew(null);
        }

        public bool RetrieveNew(List<string> cNew)
        {
            bool IsOkay = false; // Result

            // The busy message stays up until Post returns and is hidden before any error box
            // appears.
            GlobalInfo.gblMessage.Message = "Requesting Shipment";
            GlobalInfo.gblMessage.ShowMessage();
            // The company is set from configuration before each host call.
            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;
            // Return=File pairs with the File element read from the reply: the host answers with a
            // file name, and RetrieveAndLoad then fetches the shipment itself.
            gclsXML XML = new gclsXML("CreateShipment");
            XML.AddTag("Station", GlobalInfo.Info.Station);
            XML.AddTag("Employee", GlobalInfo.Info.Employee);
            XML.AddTag("Return", "File");
            XML.AddTag("Comments", "Yes");
            XML.AddTag("Kits", "Yes");

            // A split shipment found by Check takes precedence, and cNew is ignored.
            if (sShipment.Length > 0)
                XML.AddTag("Shipment", sShipment);
            else
            {
                // A null list is treated as empty, so the request then carries no Order or
                // Shipment tag.
                foreach (string Doc in cNew ?? new List<string>())
                {
                    // In shipment-entry or update mode each entry is a shipment number; otherwise
                    // it is an order number.
                    if (bEntryShipment || bUpdate)
                        XML.AddTag("Shipment", Doc);
                    else
                        XML.AddTag("Order", Doc);
                }
            }
            if (bUpdate)
                XML.AddTag("Update", "Yes");
            XML.Close();

            string Response = GlobalInfo.SYSPRO.Post("EDISCX", XML.XMLString);
            GlobalInfo.gblMessage.HideMessage();
            IsOkay = true;
            // An empty reply counts as a communication failure. The message says Retrieving when
            // an existing shipment was asked for, and Creating otherwise.
            if (Response.Length == 0)
            {
                string sText = "Creating";
                if (bEntryShipment || bUpdate)
                    sText = "Retrieving";
                Window.mBoxCommError("Error " + sText + " Shipment");
                IsOkay = false;
            }

            // Error starts as a default message and is cleared only when a ShipmentReturn root is
            // found. A reply that cannot be parsed, or has a different root, therefore still ends
            // as an error.
            string Error = "Invalid Information Returned";
            string XMLName = string.Empty;
            if (IsOkay)
            {
                XmlDocument Doc = new XmlDocument();
                // Stops the parser from resolving external DTDs or entities named in the reply.
                Doc.XmlResolver = null;
                try
                {
                    // A parse failure is swallowed here. Doc then has no children, and the default
                    // Error above reports the problem.
                    Doc.Load(new StringReader(Response));
                }
                catch (Exception )
                {
                }
                XmlNode Node = null;
                foreach (XmlNode N in Doc.ChildNodes)
                {
                    Node = N;
                    if (Node.Name == "ShipmentReturn")
                    {
                        XmlElement Element = null;
                        Error = string.Empty;
                        foreach (XmlNode N1 in Node.ChildNodes)
                        {
                            Element = (XmlElement)N1;
                            switch (Element.Name)
                            {
                                case "Error":
                                    {
                                        Error = Element.InnerText;
                                        break;
                                    }
                                case "File":
                                    {
                                        XMLName = Element.InnerText;
                                        break;
                                    }
                            }
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(Error))
            {
                Window.mBoxError(Error, "Retrieving Shipment");
                IsOkay = false;
            }

            // Even a reply without an Error element must still name the file to download.
            if (IsOkay && string.IsNullOrEmpty(XMLName))
            {
                Window.mBoxError("File Information Missing", "Retrieving Shipment");
                IsOkay = false;
            }
            // In update mode the loaded data is kept and quantities are refreshed; otherwise the
            // load starts fresh.
            if (IsOkay)
                IsOkay = RetrieveAndLoad(XMLName, bUpdate);

            // Archiving happens only after a successful load, using the level code that the loaded
            // Options element may just have set.
            if (IsOkay)
                gmdlUpdate.ArchiveFile(XMLName, "Shipment", "Export", "Archiving", GlobalInfo.Options.LevelCode);

            // Update mode lasts for one request. The flag is cleared before returning whether or
            // not the call succeeded, so it must be set again for the next update.
            bUpdate = false;
            return IsOkay;
        }

        public bool RetrieveAndLoad(string XMLFile)
        {
            return RetrieveAndLoad(XMLFile, false);
        }

        public bool RetrieveAndLoad(string XMLFile, bool Update)
        {
            //Get file from Host
            string OutFile = null;
            // The download always goes to the same temp file name, so each call overwrites the
            // previous copy.
            OutFile = gmdlMain.TempDir + "Shipment.xml";
            // Returns false at once if the download fails; no state has been reset at that point.
            if (!gmdlUpdate.RetrieveFile(OutFile, XMLFile, "Retrieving Shipment"))
                return false;

            // Check the contents
            XmlDocument Doc = new XmlDocument();
            Doc.XmlResolver = null;
            try
            {
                Doc.Load(OutFile);
            }
            catch
            {
                // A malformed file returns false without a message, before any status, item or
                // option state is cleared.
                return false;
            }

            // A fresh load wipes the item counter, status and options before parsing. Update mode
            // keeps them so that existing entries can be matched and refreshed.
            if (!Update)
            {
                GlobalInfo.Items.ResetNextItem();
                GlobalInfo.Status.Clear();
                GlobalInfo.Status.State = clsStatus.eState.eStateNew;
                GlobalInfo.Options.Clear();
            }

            bool IsOkay = true;
            XmlNode Node = null;
            foreach (XmlNode N in Doc.ChildNodes)
            {
                Node = N;
                if (Node.Name == "Shipments")
                {
                    XmlNode Shipment = null;
                    foreach (XmlNode N1 in Node.ChildNodes)
                    {
                        Shipment = N1;
                        if (Shipment.Name == "Shipment")
                        {
                            if (Update)
                            {
                                // The order matters here: expected and counted totals are cleared,
                                // the lines rewrite expected quantities, counted values are
                                // rebuilt from detail, and then ClearAfterUpdate runs.
                                GlobalInfo.Items.ClearExpected();
                                GlobalInfo.Items.ClearCounted();
                                IsOkay = UpdateDocument(Shipment);
                                GlobalInfo.Items.SetCountedFromDetail();
                                GlobalInfo.Items.ClearAfterUpdate();
                            }
                            else
                            {
                                // The status is registered only when the document loaded, and the
                                // result of AddIfNew becomes the result.
                                IsOkay = LoadDocument(Shipment);
                                if (IsOkay)
                                    IsOkay = GlobalInfo.Status.AddIfNew();
                            }
                        }
                    }
                }
            }
            // IsOkay is overwritten for each Shipment element, so with several elements the result
            // reflects the last one. A file with no Shipments/Shipment returns true having loaded
            // nothing.
            return IsOkay;
        }

        private static bool LoadDocument(XmlNode Doc)
        {
            // Init here and Retrieve at the end bracket the Add calls that ParseLine makes for
            // each line of this shipment.
            StockCodes.Init();
            XmlAttribute Attr = null;
            foreach (XmlNode N in Doc.Attributes)
            {
                Attr = (XmlAttribute)N;
                switch (Attr.Name)
                {
                    // Number must come before Split in the attribute order, because Split appends
                    // to the ID that Number set. For example, Number 000123 then Split 0002 gives
                    // 000123/0002; in the reverse order Number would overwrite the split.
                    case "Number":
                        {
                            GlobalInfo.Status.ID = Attr.Value;
                            GlobalInfo.Options.ID = GlobalInfo.Status.ID;
                            break;
                        }
                    case "Split":
                        {
                            GlobalInfo.Status.ID = GlobalInfo.Status.ID + "/" + Attr.Value;
                            GlobalInfo.Options.ID = GlobalInfo.Status.ID;
                            GlobalInfo.Options.Split = Attr.Value;
                            break;
                        }
                }
            }

            XmlNode Node = null;
            foreach (XmlNode N1 in Doc.ChildNodes)
            {
                Node = N1;
                switch (Node.Name)
                {
                    case "Company":
                        {
                            GlobalInfo.Status.Company = Node.InnerText;
                            break;
                        }
                    case "Customer":
                        {
                            GlobalInfo.Status.Code = Node.InnerText;
                            break;
                        }
                    // Each Order child registers its number, then adds its lines and comments in
                    // document order.
                    case "Order":
                        {
                            ParseOrder(Node, false);
                            break;
                        }
                    case "Options":
                        {
                            SetOption(Node);
                            break;
                        }
                    case "Totals":
                        {
                            SetTotals(Node);
                            break;
                        }
                    case "Request":
                        {
                            SetRequest(Node);
                            break;
                        }
                    case "Lots":
                        {
                            // Lots, Bins and Serials each need a Capture attribute. Bins may also
                            // carry Flag and Default, which are saved as options only when
                            // present.
                            GlobalInfo.Options.SetLotCapture(Node.Attributes["Capture"].Value);
                            break;
                        }
                    case "Bins":
                        {
                            GlobalInfo.Options.SetBinCapture(Node.Attributes["Capture"].Value);
                            if (Node.Attributes["Flag"] != null)
                                GlobalInfo.Options.SaveOption("Option", "BinFlag", Node.Attributes["Flag"].Value, clsOptions.eYesNo.Yes);
                            if (Node.Attributes["Default"] != null)
                                GlobalInfo.Options.SaveOption("Option", "BinDefault", Node.Attributes["Default"].Value, clsOptions.eYesNo.Yes);
                            break;
                        }
                    case "Serials":
                        {
                            GlobalInfo.Options.SetSerialCapture(Node.Attributes["Capture"].Value);
                            break;
                        }
                }
            }
            StockCodes.Retrieve();
            // Always returns true; problems in the data surface as exceptions from the conversions
            // rather than as a false result.
            return true;
        }

        private static bool UpdateDocument(XmlNode Doc)
        {
            // Only Order children are read in update mode. Header elements such as Options, Totals
            // or Request are skipped, so the settings from the first load stay in force.
            foreach (XmlNode N in Doc.ChildNodes)
            {
                if (N.Name == "Order")
                    ParseOrder(N, true);
            }
            return true;
        }

        /// <summary>
        /// Turns one Request element into an extra string prompt for the operator.
        /// </summary>
        private static void SetRequest(XmlNode Node)
        {
            string Code = string.Empty;
            string Prompt = string.Empty;
            bool Required = false;
            string Default = string.Empty;

            XmlAttribute Attr = null;
            foreach (XmlNode N in Node.Attributes)
            {
                Attr = (XmlAttribute)N;
                switch (Attr.Name)
                {
                    case "Code":
                        {
                            Code = Attr.Value;
                            break;
                        }
                    case "Prompt":
                        {
                            Prompt = Attr.Value;
                            break;
                        }
                    case "Required":
                        {
                            // The check is case-insensitive: Yes, yes or YES make the prompt
                            // required, and any other value leaves it optional.
                            Required = Attr.Value.ToLower() == "yes";
                            break;
                        }
                    case "Default":
                        {
                            Default = Attr.Value;
                            break;
                        }
                }
            }

            // A Request without a Code is ignored. A Default is applied only when it is non-empty;
            // for example, Code X with Default 5 registers prompt X already filled with 5.
            if (Code.Length > 0)
            {
                GlobalInfo.Options.AddOptional(Code, clsOptions.eCodeType.eCTString, Prompt, Required, true);
                if (Default.Length > 0)
                    GlobalInfo.Options.SetGenericString(Code, Default, clsOptions.eYesNo.Yes);
            }
        }

        /// <summary>
        /// Maps each attribute of an Options element to its setter. Names not listed fall to the
        /// default branch and are stored as generic option strings under their own name.
        /// </summary>
        private static void SetOption(XmlNode Node)
        {
            XmlAttribute Attr = null;
            foreach (XmlNode N in Node.Attributes)
            {
                Attr = (XmlAttribute)N;
                switch (Attr.Name)
                {
                    case "AlphaNumeric":
                        {
                            GlobalInfo.Options.SetAlphaNumeric(Attr.Value);
                            break;
                        }
                    case "ConvertUpper":
                        {
                            GlobalInfo.Options.SetConvertUpper(Attr.Value);
                            break;
                        }
                    case "Freight":
                        {
                            // The match is exact: only Yes adds a required Freight prompt, and no
                            // value removes one already added.
                            if (Attr.Value == "Yes")
                                GlobalInfo.Options.AddOptional("Freight", clsOptions.eCodeType.eCTString, "Freight", true, true);
                            break;
                        }
                    case "Labels":
                        {
                            GlobalInfo.Options.Labels = Attr.Value;
                            break;
                        }
                    case "Print":
                        {
                            // Unlike Freight, this check ignores case.
                            GlobalInfo.Options.PrintLabels = Attr.Value.ToUpper() == "YES";
                            break;
                        }
                    case "Overship":
                        {
                            GlobalInfo.Options.SetOverage(Attr.Value);
                            break;
                        }
                    case "PackFlag":
                        {
                            GlobalInfo.Options.setPackflag(Attr.Value);
                            break;
                        }
                    case "PackScan":
                        {
                            GlobalInfo.Options.setPackScan(Attr.Value);
                            break;
                        }
                    case "Percentage":
                        {
                            // The value must be an integer string; a value such as 12.5 makes
                            // Convert.ToInt32 throw and aborts the load.
                            GlobalInfo.Options.OveragePct = Convert.ToInt32(Attr.Value);
                            break;
                        }
                    case "QtyOnItemScan":
                        {
                            GlobalInfo.Options.SetQtyOnStockScan(Attr.Value);
                            break;
                        }
                    case "QtyOnOtherScan":
                        {
                            GlobalInfo.Options.SetQtyOnUPCScan(Attr.Value);
                            break;
                        }
                    case "ScanInterface":
                        {
                            GlobalInfo.Options.SetScanInterface(Attr.Value);
                            break;
                        }
                    case "Sort":
                        {
                            GlobalInfo.Options.SetSort(Attr.Value);
                            break;
                        }
                    case "TareScan":
                        {
                            GlobalInfo.Options.setTareScan(Attr.Value);
                            break;
                        }
                    case "DefaultQty":
                        {
                            GlobalInfo.Options.SetDefaultQty(Attr.Value);
                            break;
                        }
                    case "Release":
                        {
                            // Only values that start with Ask (case-sensitive) are kept, minus
                            // that prefix. AskYes stores Yes under Release, while a plain Yes
                            // stores nothing.
                            if (Attr.Value.StartsWith("Ask", StringComparison.Ordinal))
                                GlobalInfo.Options.SetOptionString("Release", Attr.Value.Substring(3));
                            break;
                        }
                    case "SplitUOM":
                        {
                            GlobalInfo.Options.SetSplitUOM(Attr.Value);
                            break;
                        }
                    case "LevelCode":
                        {
                            GlobalInfo.Options.LevelCode = Attr.Value;
                            break;
                        }
                    // Edit and ShowBin are consumed without effect, which keeps them out of the
                    // default branch.
                    case "Edit":
                        {
                            break;
                        }
                    case "ShowBin":
                        {
                            break;
                        }
                    default:
                        {
                            GlobalInfo.Options.SetOptionString(Attr.Name, Attr.Value);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Every attribute of Totals becomes an integer option named after it.
        /// </summary>
        private static void SetTotals(XmlNode Node)
        {
            decimal Total = 0;
            foreach (XmlAttribute Attr in Node.Attributes)
            {
                // Reset for each attribute, so a value that cannot be parsed saves 0 instead of
                // the previous total.
                Total = 0;
                if (GlobalInfo.TryParseDecimal(Attr.Value))
                    Total = decimal.Parse(Attr.Value);
                // The cast truncates toward zero: 12.7 saves 12 and -3.9 saves -3.
                int iTotal = (int)Total;
                GlobalInfo.Options.SaveOption(Attr.Name, iTotal, clsOptions.eYesNo.Yes);
            }
        }

        private static void ParseOrder(XmlNode Order, bool Update)
        {
            string SplitOrder = string.Empty;
            // The last Number attribute gives the order number that is passed to each line as its
            // Extra value.
            foreach (XmlAttribute Attr in Order.Attributes)
            {
                if (Attr.Name == "Number")
                    SplitOrder = Attr.Value;
            }
            // Only a fresh load registers the order number as an extra on the status; update mode
            // leaves that list unchanged.
            if (!Update)
                GlobalInfo.Status.AddExtra(SplitOrder);

            XmlNode Item = null;
            // Enumerating the node visits its child nodes. Only Line and Comment children are
            // handled, and anything else is skipped.
            foreach (XmlNode N in Order)
            {
                Item = N;
                switch (Item.Name)
                {
                    case "Line":
                        {
                            ParseLine(SplitOrder, Item, Update);
                            break;
                        }
                    case "Comment":
                        {
                            ParseComment(SplitOrder, Item, Update);
                            break;
                        }
                }
            }
        }

        private static void ParseComment(string Extra, XmlNode Item, bool Update)
        {
            int Line = 0;
            string Text = string.Empty;
            int ParentLine = 0;

            foreach (XmlAttribute Attr in Item.Attributes)
            {
                if (Attr.Name == "Line")
                    Line = Convert.ToInt32(Attr.Value);
            }

            foreach (XmlNode N in Item)
            {
                switch (N.Name)
                {
                    case "Text":
                        {
                            Text = N.InnerText;
                            break;
                        }
                    case "AttachedTo":
                        {
                            // AttachedTo ties the comment to a stock line; when it is absent the
                            // parent line stays 0.
                            ParentLine = Convert.ToInt32(N.InnerText);
                            break;
                        }
                }
            }
            // Comments with empty text are dropped.
            if (!string.IsNullOrEmpty(Text))
            {
                string iKey = (ParentLine + 10000).ToString().Substring(1) + (Line + 10000).ToString().Substring(1);
                GlobalInfo.Options.SaveOption("Comment", iKey, Text, clsOptions.eYesNo.Yes);
            }
        }

        private static void ParseLine(string Extra, XmlNode Item, bool Update)
        {
            // The shared current item is cleared and refilled for each line; AddNew or
            // UpdateExpected below then commits it.
            GlobalInfo.Items.Clear();
            GlobalInfo.Items.ID = GlobalInfo.Status.ID;
            GlobalInfo.Items.Extra = Extra;
            // The line number comes from an attribute, so it is set before the child elements are
            // read, including Kit, which copies it.
            foreach (XmlAttribute Attr in Item.Attributes)
            {
                if (Attr.Name == "Number")
                    GlobalInfo.Items.Line = Convert.ToInt32(Attr.Value);
            }

            XmlNode Node = null;
            foreach (XmlNode N in Item)
            {
                Node = N;
                switch (Node.Name)
                {
                    case "StockCode":
                        {
                            GlobalInfo.Items.StockCode = Node.InnerText;
                            break;
                        }
                    case "Warehouse":
                        {
                            GlobalInfo.Items.Warehouse = Node.InnerText;
                            break;
                        }
                    case "Description":
                        {
                            GlobalInfo.Items.Description = Node.InnerText;
                            break;
                        }
                    case "ShipQty":
                        {
                            // Invariant culture means quantities always use a dot as the decimal
                            // separator: 2.5 reads as 2.5 whatever the device's regional settings.
                            GlobalInfo.Items.Expected = Convert.ToDecimal(Node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        }
                    case "UOM":
                        {
                            GlobalInfo.Items.UOM = Node.InnerText;
                            break;
                        }
                    case "Bin":
                        {
                            GlobalInfo.Items.Bin = Node.InnerText;
                            break;
                        }
                    case "Lot":
                        {
                            GlobalInfo.Items.Lot = Node.InnerText;
                            break;
                        }
                    case "PackQty":
                        {
                            GlobalInfo.Items.PackQty = Convert.ToDecimal(Node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        }
                    // The mere presence of a Lots or Bins element marks the line; the element's
                    // content is not read.
                    case "Lots":
                        {
                            GlobalInfo.Items.Lots = gclsInfo.eYesNo.Yes;
                            break;
                        }
                    case "Bins":
                        {
                            GlobalInfo.Items.Bins = gclsInfo.eYesNo.Yes;
                            break;
                        }
                    case "Serials":
                        {
                            GlobalInfo.Items.SetSerials(Node.InnerText);
                            break;
                        }
                    case "CustCode":
                        {
                            GlobalInfo.Items.Code = Node.InnerText;
                            break;
                        }
                    case "Decimals":
                        {
                            GlobalInfo.Items.Decimals = Convert.ToInt32(Node.InnerText);
                            break;
                        }
                    case "Serial":
                        {
                            // Serial numbers are saved against the line only on a first load, so
                            // an update does not save them again.
                            if (!Update)
                                GlobalInfo.Options.SaveOption("Serial", Node.InnerText, GlobalInfo.Items.Line, clsOptions.eYesNo.Yes);
                            break;
                        }
                    case "CatchWeight":
                        {
                            GlobalInfo.Items.CatchWeight = Node.InnerText == "Yes";
                            break;
                        }
                    case "Kit":
                        {
                            if (Node.InnerText != "Component")
                            {
                                GlobalInfo.Items.Parent = true;
                                GlobalInfo.Items.Kit = Node.InnerText == "Kit";
                                LastKit = GlobalInfo.Items.Kit;
                                LastParentLine = GlobalInfo.Items.Line;
                            }
                            GlobalInfo.Items.ParentLine = LastParentLine;
                            GlobalInfo.Items.Kit = LastKit;
                            break;
                        }
                    case "QtyPer":
                        {
                            GlobalInfo.Items.QuantityPer = Convert.ToDecimal(Node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        }
                }
            }
            bool bFound = false;
            decimal dTot = GlobalInfo.Items.Expected;
            // Update mode first looks for the existing entry by stock code, bin, lot and line. Bin
            // and lot are blanked when their columns are not configured (-1), so they cannot
            // prevent a match.
            if (Update)
            {
                string sBin = GlobalInfo.Items.Bin;
                if (GlobalInfo.Info.GetBinColumn == -1)
                    sBin = string.Empty;
                string sLot = GlobalInfo.Items.Lot;
                if (GlobalInfo.Info.GetLotColumn == -1)
                    sLot = string.Empty;
                bool bLoad = GlobalInfo.Items.LookUp(GlobalInfo.Items.StockCode, sBin, sLot, GlobalInfo.Items.Line);
                if (bLoad)
                {
                    // A matched entry only has its expected quantity replaced by the new ShipQty.
                    GlobalInfo.Items.UpdateExpected(dTot);
                    bFound = true;
                }
            }
            // New entries are added only for a positive quantity, so a line with ShipQty 0 is not
            // added on a fresh load or as an unmatched update line. StockCodes.Add still runs for
            // every line.
            if (!bFound && dTot > 0)
                GlobalInfo.Items.AddNew();
            StockCodes.Add();
        }

        /// <summary>
        /// Normalises the typed key in place and records its kind in iEntry. It returns false after
        /// showing a message when the key is rejected.
        /// </summary>
        public bool Validate(ref string Item)
        {
            iEntry = eEntryType.Unknown;
            if (bEntryShipment)
                return ValidateShipment(ref Item);

            if (iDefaultEntry == eEntryType.Dispatch)
                return ValidateDispatch(ref Item);

            // A slash after at least one character marks an order/split key. A leading slash
            // (position 0) falls through to plain order validation.
            int XPos = Item.IndexOf("/"); // Find "/"
            if (XPos > 0) // Check for Split Shipment
            {
                // Order/inv split shipment entered
                try
                {
                    // Numeric parts shorter than their width are zero-padded: 123/2 becomes
                    // 000123/0002. Non-numeric parts stay as typed, and any exception leaves Item
                    // unchanged.
                    string s = Item.Substring(0, XPos);
                    string s1 = Item.Substring(XPos + 1);
                    if (GlobalInfo.TryParseInt32(s))
                    {
                        if (s.Length < 6)
                            s = Convert.ToInt32(s).ToString().PadLeft(6, '0');
                    }
                    if (GlobalInfo.TryParseInt32(s1))
                    {
                        if (s1.Length < 4)
                            s1 = Convert.ToInt32(s1).ToString().PadLeft(4, '0');
                    }
                    Item = s + "/" + s1;
                }
                catch
                {
                }
                // Order/split keys count as dispatch entries even in order mode, so Check sends
                // them under the Dispatch tag.
                iEntry = eEntryType.Dispatch;
            }
            else
            {
                // Plain keys are passed to ValidateSO by reference, so it may also rewrite the
                // text.
                if (!gmdlChecks.ValidateSO(ref Item))
                {
                    Window.mBox("Invalid Order");
                    return false;
                }
                iEntry = eEntryType.Order;
            }
            return true;
        }

        private bool ValidateShipment(ref string Item)
        {
            // A shipment must be numeric and at most nine characters, and is stored nine digits
            // wide: 4521 becomes 000004521.
            if (!GlobalInfo.TryParseInt32(Item) || Item.Length > 9)
            {
                Window.mBox("Invalid Shipment");
                return false;
            }
            Item = Convert.ToInt32(Item).ToString().PadLeft(9, '0');
            iEntry = eEntryType.Shipment;
            return true;
        }

        private bool ValidateDispatch(ref string Item)
        {
            // Numeric dispatch keys are limited to, and padded to, the configured MDNKey length;
            // 42 with length 6 becomes 000042. Other key types pass through unchanged.
            if (GlobalInfo.Info.MDNKey.Key == gclsInfo.eKey.Numeric)
            {
                if (!GlobalInfo.TryParseInt32(Item) || Item.Length > GlobalInfo.Info.MDNKey.Length)
                {
                    Window.mBox("Invalid Dispatch");
                    return false;
                }
                Item = Convert.ToInt32(Item).ToString().PadLeft(GlobalInfo.Info.MDNKey.Length, '0');
            }
            iEntry = eEntryType.Dispatch;
            return true;
        }

        /// <summary>
        /// Validates the key and then, outside shipment mode, asks the host whether the order or
        /// dispatch can be loaded. On success it leaves sShipment and the last customer and master
        /// values for RetrieveNew and the next Check.
        /// </summary>
        public bool Check(ref string Item, bool ClearLast)
        {
            if (!Validate(ref Item))
                return false;

            // Shipment mode skips both the duplicate test and the host query.
            if (bEntryShipment)
                return true;

            if (ClearLast)
            {
                sLastInfo1 = string.Empty;
                sLastInfo2 = string.Empty;
            }

            string Type = "Order";
            if (iEntry == eEntryType.Dispatch)
                Type = "Dispatch";

            // A key that is already loaded is rejected before the host is contacted.
            if (GlobalInfo.Status.FindByExtra(Item))
            {
                MessageBox.Show(Type + " already loaded");
                return false;
            }

            GlobalInfo.gblMessage.Message = "Checking " + Type;
            GlobalInfo.gblMessage.ShowMessage();
            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;
            gclsXML XML = new gclsXML("CheckOrder");
            XML.AddTag("Station", GlobalInfo.Info.Station);
            XML.AddTag(Type, Item);
            // The previous reply's LastCustomer and LastMaster values are echoed back; they are
            // empty on the first check or after ClearLast.
            XML.AddTag("LastCustomer", sLastInfo1);
            XML.AddTag("LastMaster", sLastInfo2);
            XML.Close();

            string Response = GlobalInfo.SYSPRO.TryQuery("EDISCO", XML.XMLString);
            GlobalInfo.gblMessage.HideMessage();
            if (Response.Length == 0)
            {
                Window.mBox("Unable to Verify " + Type + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString);
                return false;
            }
            XmlDocument Doc = new XmlDocument();
            Doc.XmlResolver = null;
            try
            {
                Doc.Load(new StringReader(Response));
            }
            catch (Exception ex)
            {
                Window.mBox("Unable to Verify " + Type + GlobalInfo.CrLf + ex.Message);
                return false;
            }

            // As in RetrieveNew, the default error survives unless a CheckOrderReturn root is
            // found.
            string Error = "Invalid Information Returned";
            // Cleared before parsing so that a split from an earlier check cannot reach this
            // order's request.
            sShipment = string.Empty;
            string sConfirm = string.Empty;

            XmlNode Node = null;
            foreach (XmlNode N in Doc.ChildNodes)
            {
                Node = N;
                if (Node.Name == "CheckOrderReturn")
                {
                    XmlElement Element = null;
                    Error = string.Empty;
                    foreach (XmlNode N1 in Node.ChildNodes)
                    {
                        Element = (XmlElement)N1;
                        switch (Element.Name)
                        {
                            case "Error":
                                {
                                    Error = Element.InnerText;
                                    break;
                                }
                            case "Split":
                                {
                                    sShipment = Element.InnerText;
                                    break;
                                }
                            case "ConfirmSplit":
                                {
                                    sConfirm = Element.InnerText;
                                    break;
                                }
                            case "LastCustomer":
                                {
                                    sLastInfo1 = Element.InnerText;
                                    break;
                                }
                            case "LastMaster":
                                {
                                    sLastInfo2 = Element.InnerText;
                                    break;
                                }
                            // The host may return a corrected key, which replaces Item both for
                            // the caller and for the duplicate test below.
                            case "CorrectedOrder":
                                {
                                    Item = Element.InnerText;
                                    break;
                                }
                        }
                    }
                }
            }
            if (Error.Length > 0)
            {
                MessageBox.Show(Error);
                return false;
            }
            // Checked again because CorrectedOrder may have replaced Item.
            if (GlobalInfo.Status.FindByExtra(Item))
            {
                MessageBox.Show(Type + " already loaded");
                return false;
            }

            // A split is confirmed with the user unless the host sent ConfirmSplit=No, in any
            // case. No is the default button, and answering No clears the split and rejects the
            // entry; without a split, or once the split is confirmed, the key is accepted.
            if (sShipment.Length > 0 && sConfirm.ToLower() != "no" && MessageBoxF.Show("Split Shipment", "Order", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                sShipment = string.Empty;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Always reports false.
        /// </summary>
        bool IIndividualSystem.AlternatePost()
        {
            return false;
        }

        /// <summary>
        /// Sets the static flag that RetrieveNew reads and then resets, so a value set here affects
        /// only the next request.
        /// </summary>
        public bool Update
        {
            set
            {
                bUpdate = value;
            }
            get
            {
                return bUpdate;
            }
        }
    }
}
