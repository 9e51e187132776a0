/*
 * Drives the wave-picking mode of the program. Settings reads the configured entry mode and maps
 * the shared item columns. Validate and Check normalise and verify a scanned order, dispatch or
 * wave number. RetrieveNew asks the server to create or fetch a wave pick, and RetrieveAndLoad
 * reads the returned XML file into GlobalInfo.Status, Options and Items, walking WavePicks, then
 * WavePick, then orders, then lines and comments. Every field is static, so all instances share
 * the entry mode, Check's split wave number, the Update flag and the kit-tracking state. Settings
 * must run before Validate or Check, and a split found by Check is consumed by the following
 * RetrieveNew.
 */
using System;
using System.IO;
using System.Xml;

namespace SelbeNo
{
    public class WavePicking : IIndividualSystem
    {
        /// <summary>
        /// Kind of input Validate last accepted; Check reads it to label its query as Order or
        /// Dispatch.
        /// </summary>
        private static eEntryType iEntry;
        /// <summary>
        /// Entry mode chosen by Settings from the EntryType setting; it stays Order unless the
        /// setting is WavePick or Dispatch.
        /// </summary>
        private static eEntryType iDefaultEntry;
        /// <summary>
        /// Last customer and master values from the CheckOrder reply. Each Check sends them back
        /// and stores the new ones, so they carry from one check to the next until Check is called
        /// with ClearLast.
        /// </summary>
        private static string sLastInfo1 = string.Empty;
        private static string sLastInfo2 = string.Empty;
        /// <summary>
        /// True only in WavePick mode; Validate then accepts bare wave numbers and Check skips the
        /// server query.
        /// </summary>
        private static bool bEntryWavePick = false;
        /// <summary>
        /// Split wave number returned by Check; when set, RetrieveNew requests this wave instead of
        /// the list it was given. Cleared at the start of each server check and when the user
        /// declines the split.
        /// </summary>
        private static string sWavePick = string.Empty;
        /// <summary>
        /// Set through the Update property; makes RetrieveNew ask for an update and load the result
        /// as changes to the current items. RetrieveNew resets it after every call.
        /// </summary>
        private static bool bUpdate = false;
        /// <summary>
        /// Gathers stock codes during a load: Init at the start of LoadDocument, Add for each
        /// parsed line, Retrieve once all orders are read.
        /// </summary>
        private static StockCodeList StockCodes = new StockCodeList();
        /// <summary>
        /// Kit flag and line number of the most recent parent line, copied onto the component lines
        /// that follow it; they persist across orders and loads.
        /// </summary>
        private static bool LastKit = false;
        private static int LastParentLine = 0;

        public eFieldType EntryType()
        {
            return EntryType(eEntryType.Unknown);
        }

        /// <summary>
        /// The argument is not used: the result depends only on the mode set by Settings, giving SO
        /// in Order mode.
        /// </summary>
        public eFieldType EntryType(eEntryType NewEntryType)
        {
            eFieldType Entry = eFieldType.SO;
            switch (iDefaultEntry)
            {
                case eEntryType.Dispatch:
                    Entry = eFieldType.Dispatch;
                    break;
                case eEntryType.WavePick:
                    Entry = eFieldType.WavePick;
                    break;
            }
            return Entry;
        }

        //----------------------------------------------------------------------

        public void Settings()
        {
            // Defaults to order entry; an empty or unrecognised EntryType setting leaves these
            // values in place.
            iDefaultEntry = eEntryType.Order;
            bEntryWavePick = false;
            switch (GlobalInfo.Info.FindInfoString("EntryType", String.Empty, gclsInfo.eProgram.eWavePicking))
            {
                case "WavePick":
                    bEntryWavePick = true;
                    iDefaultEntry = eEntryType.WavePick;
                    break;
                case "Dispatch":
                    iDefaultEntry = eEntryType.Dispatch;
                    break;
            }
            GlobalInfo.gblSystemNameLocal = "Visual Wave Picking";
            GlobalInfo.gblName = "Visual Wave Picking";
            GlobalInfo.gblSystem = "Wave Picking";
            GlobalInfo.gblNewInfo = "Waves";
            GlobalInfo.gblMsg = "Wave Picking";
            GlobalInfo.gblInfoName = "Wave";
            GlobalInfo.gblCheckComplete = true;
            GlobalInfo.gblDirection = GlobalInfo.Direction.PutAwayOrCount;

            // Clears the column and sort setup, then maps each item field to the column number the
            // configuration gives for it.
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

        //----------------------------------------------------------------------

        public bool RetrieveNew()
        {
            return RetrieveNew(null);
        }

        public bool RetrieveNew(System.Collections.Generic.List<string> cNew)
        {
            // The progress message stays up while the CreateWavePick request is built and posted
            // and is hidden once the post returns, success or not.
            GlobalInfo.gblMessage.Message = "Requesting Wave Pick";
            GlobalInfo.gblMessage.ShowMessage();
            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;

            gclsXML XML = new gclsXML("CreateWavePick");
            XML.AddTag("Station", GlobalInfo.Info.Station);
            XML.AddTag("Employee", GlobalInfo.Info.Employee);
            XML.AddTag("Return", "File");
            XML.AddTag("Comments", "Yes");
            XML.AddTag("Kits", "Yes");
            // A split wave number set by Check takes priority over the list passed in.
            if (sWavePick.Length > 0)
            {
                XML.AddTag("WavePick", sWavePick);
            }
            else
            {
                // A null list, as from the parameterless overload, sends no WavePick tags at all.
                foreach (string sPick in cNew ?? new System.Collections.Generic.List<string>())
                {
                    XML.AddTag("WavePick", sPick);
                }
            }
            // With Update set, the server is asked for an update, and the file is later merged
            // into the current items instead of replacing them.
            if (bUpdate) { XML.AddTag("Update", "Yes"); }
            XML.Close();

            // An empty response is treated as a communication failure.
            string sPost = GlobalInfo.SYSPRO.Post("EDIGCX", XML.XMLString);

            GlobalInfo.gblMessage.HideMessage();
            bool bStatus = true;
            if (sPost.Length == 0)
            {
                string sTask = "Creating";
                // The error says Retrieving when an existing wave is fetched (WavePick entry mode
                // or an update) and Creating otherwise.
                if (bEntryWavePick || bUpdate) { sTask = "Retrieving"; }
                Window.mBoxCommError("Error " + sTask + " WavePick");
                bStatus = false;
            }

            // This default stays unless a WavePickReturn element is found, so an empty, unparsable
            // or unexpected response still ends in an error box; an Error element inside the
            // return replaces it.
            string sMsg = "Invalid Information Returned";
            string sFile = String.Empty;
            if (bStatus)
            {
                System.Xml.XmlDocument Xml = new System.Xml.XmlDocument();
                // Stops the parser from resolving external DTDs or entities referenced by the
                // response.
                Xml.XmlResolver = null;
                try
                {
                    // A parse failure is swallowed and leaves the document empty, which the
                    // default message above then reports.
                    Xml.Load(new StringReader(sPost));
                }
                catch (Exception) { }

                System.Xml.XmlNode Node = null;
                foreach (System.Xml.XmlNode TempLoopVar_Node in Xml.ChildNodes)
                {
                    Node = TempLoopVar_Node;
                    if (Node.Name == "WavePickReturn")
                    {
                        System.Xml.XmlElement El = null;
                        sMsg = String.Empty;
                        foreach (System.Xml.XmlNode TempLoopVar_El in Node.ChildNodes)
                        {
                            El = (System.Xml.XmlElement)TempLoopVar_El;
                            switch (El.Name)
                            {
                                case "Error":
                                    sMsg = El.InnerText;
                                    break;
                                case "File":
                                    sFile = El.InnerText;
                                    break;
                            }
                        }
                    }
                }
            }

            if (!String.IsNullOrEmpty(sMsg))
            {
                Window.mBoxError(sMsg, "Retrieving Wave Pick");
                bStatus = false;
            }

            // A reply without an error must still name the file to load.
            if (bStatus && String.IsNullOrEmpty(sFile))
            {
                Window.mBoxError("File Information Missing", "Retrieving Wave Pick");
                bStatus = false;
            }

            if (bStatus)
            {
                // Loads the file, as an update of the current items when bUpdate is set.
                bStatus = RetrieveAndLoad(sFile, bUpdate);
            }

            if (bStatus)
            {
                // The file is archived only after it has loaded.
                gmdlUpdate.ArchiveFile(sFile, "WavePick", "Export", "Archiving", GlobalInfo.Options.LevelCode);
            }
            // Update covers one request only; callers must set it again before the next update.
            bUpdate = false;
            return bStatus;
        }

        //----------------------------------------------------------------------

        public bool RetrieveAndLoad(string XMLFile)
        {
            return RetrieveAndLoad(XMLFile, false);
        }

        public bool RetrieveAndLoad(string XMLFile, bool Update)
        {
            // The server file is copied to a fixed temporary path and parsed from there, so each
            // call overwrites the previous copy.
            string sTempFile = null;
            sTempFile = gmdlMain.TempDir + "WavePick.xml";
            bool bRetrieved = gmdlUpdate.RetrieveFile(sTempFile, XMLFile, "Retrieving Wave Pick");
            if (!bRetrieved)
            {
                return false;
            }

            System.Xml.XmlDocument Doc = new System.Xml.XmlDocument();
            Doc.XmlResolver = null;
            try
            {
                // A file that fails to parse returns false before any current state is cleared.
                Doc.Load(sTempFile);
            }
            catch
            {
                return false;
            }

            // A fresh load starts from empty items, status and options; an update keeps them so
            // new quantities can be merged.
            if (!Update)
            {
                GlobalInfo.Items.ResetNextItem();
                GlobalInfo.Status.Clear();
                GlobalInfo.Status.State = clsStatus.eState.eStateNew;
                GlobalInfo.Options.Clear();
            }

            bool bStatus = true;
            foreach (XmlNode TopNode in Doc.ChildNodes)
            {
                if (TopNode.Name == "WavePicks")
                {
                    XmlNode Node = null;
                    foreach (XmlNode TempLoopVar_Node in TopNode.ChildNodes)
                    {
                        Node = TempLoopVar_Node;
                        if (Node.Name == "WavePick")
                        {
                            // For an update, expected and counted quantities are cleared, the
                            // wave's lines set new expected quantities, counted quantities are
                            // rebuilt from detail, then the post-update cleanup runs.
                            if (Update)
                            {
                                GlobalInfo.Items.ClearExpected();
                                GlobalInfo.Items.ClearCounted();
                                bStatus = UpdateDocument(Node);
                                GlobalInfo.Items.SetCountedFromDetail();
                                GlobalInfo.Items.ClearAfterUpdate();
                            }
                            else
                            {
                                // A new load registers the status only when its node parsed.
                                bStatus = LoadDocument(Node);
                                if (bStatus)
                                {
                                    bStatus = GlobalInfo.Status.AddIfNew();
                                }
                            }
                        }
                    }
                }
            }
            // Each WavePick node overwrites the result, so only the last one decides it; a file
            // with no WavePick node returns true.
            return bStatus;
        }

        //----------------------------------------------------------------------

        private static bool LoadDocument(XmlNode Doc)
        {

            // Reads one WavePick node into the shared status and options. The result is always
            // true: conversion failures surface as exceptions rather than a false return.
            StockCodes.Init();
            XmlAttribute Attr = null;
            foreach (XmlAttribute TempLoopVar_Attr in Doc.Attributes)
            {
                Attr = TempLoopVar_Attr;
                switch (Attr.Name)
                {
                    case "Number":
                        GlobalInfo.Status.ID = Attr.Value;
                        GlobalInfo.Options.ID = GlobalInfo.Status.ID;
                        break;
                    // Split is appended to the number, e.g. Number 000123 with Split 2 gives ID
                    // 000123/2. This relies on Number coming before Split in the attribute list,
                    // since a later Number overwrites the ID.
                    case "Split":
                        GlobalInfo.Status.ID = GlobalInfo.Status.ID + "/" + Attr.Value;
                        GlobalInfo.Options.ID = GlobalInfo.Status.ID;
                        GlobalInfo.Options.Split = Attr.Value;
                        break;
                }
            }
            // Children are handled in document order. Order elements add lines and comments, the
            // others set status fields and options, and unknown names are skipped.
            foreach (XmlNode TempLoopVar_Node in Doc.ChildNodes)
            {
                XmlNode Node = TempLoopVar_Node;
                switch (Node.Name)
                {
                    case "Company":
                        GlobalInfo.Status.Company = Node.InnerText;
                        break;
                    case "Customer":
                        GlobalInfo.Status.Code = Node.InnerText;
                        break;
                    case "Order":
                        ParseOrder(Node, false);
                        break;
                    case "Options":
                        SetOption(Node);
                        break;
                    case "Totals":
                        SetTotals(Node);
                        break;
                    case "Request":
                        SetRequest(Node);
                        break;
                    case "Lots":
                        GlobalInfo.Options.SetLotCapture(Node.Attributes["Capture"].Value);
                        break;
                    case "Bins":
                        GlobalInfo.Options.SetBinCapture(Node.Attributes["Capture"].Value);
                        // Flag and Default are optional and are saved as extra options only when
                        // present.
                        if (Node.Attributes["Flag"] != null)
                        {
                            GlobalInfo.Options.SaveOption("Option", "BinFlag", Node.Attributes["Flag"].Value, clsOptions.eYesNo.Yes);
                        }
                        if (Node.Attributes["Default"] != null)
                        {
                            GlobalInfo.Options.SaveOption("Option", "BinDefault", Node.Attributes["Default"].Value, clsOptions.eYesNo.Yes);
                        }
                        break;
                    case "Serials":
                        GlobalInfo.Options.SetSerialCapture(Node.Attributes["Capture"].Value);
                        break;
                }
            }

            // Stock codes collected from every line are retrieved in one pass after all orders are
            // read.
            StockCodes.Retrieve();

            return true;
        }

        //----------------------------------------------------------------------

        private static bool UpdateDocument(XmlNode Doc)
        {
            // An update takes lines only from Wave children, parsed in update mode. Every other
            // child, including header data, is ignored, and the result is always true.
            foreach (XmlNode Node in Doc.ChildNodes)
            {
                if (Node.Name == "Wave")
                {
                    ParseOrder(Node, true);
                    continue;
                }
            }
            return true;
        }

        //----------------------------------------------------------------------

        private static void SetRequest(XmlNode Node)
        {
            string sCode = String.Empty;
            string sPrompt = String.Empty;
            bool bRequired = false;
            string sDefault = String.Empty;
            XmlAttribute Attr = null;
            foreach (XmlAttribute TempLoopVar_Attr in Node.Attributes)
            {
                Attr = TempLoopVar_Attr;
                switch (Attr.Name)
                {
                    case "Code":
                        sCode = Attr.Value;
                        break;
                    case "Prompt":
                        sPrompt = Attr.Value;
                        break;
                    case "Required":
                        bRequired = Attr.Value.ToLower() == "yes";
                        break;
                    case "Default":
                        sDefault = Attr.Value;
                        break;
                }
            }
            // A request without a Code is dropped. Otherwise it becomes a string prompt, required
            // only when Required reads yes in any case, with the default applied only when
            // non-empty.
            if (sCode.Length > 0)
            {
                GlobalInfo.Options.AddOptional(sCode, clsOptions.eCodeType.eCTString, sPrompt, bRequired, true);
                if (sDefault.Length > 0)
                {
                    GlobalInfo.Options.SetGenericString(sCode, sDefault, clsOptions.eYesNo.Yes);
                }
            }
        }

        //----------------------------------------------------------------------

        private static void SetOption(XmlNode Node)
        {
            XmlAttribute Attr = null;
            foreach (XmlAttribute TempLoopVar_Attr in Node.Attributes)
            {
                Attr = TempLoopVar_Attr;
                switch (Attr.Name)
                {
                    case "AlphaNumeric":
                        GlobalInfo.Options.SetAlphaNumeric(Attr.Value);
                        break;
                    case "ConvertUpper":
                        GlobalInfo.Options.SetConvertUpper(Attr.Value);
                        break;
                    // The Freight prompt is added only for the exact value Yes, while Print below
                    // compares case-insensitively.
                    case "Freight":
                        if (Attr.Value == "Yes")
                        {
                            GlobalInfo.Options.AddOptional("Freight", clsOptions.eCodeType.eCTString, "Freight", true, true);
                        }
                        break;
                    case "Labels":
                        GlobalInfo.Options.Labels = Attr.Value;
                        break;
                    case "Print":
                        GlobalInfo.Options.PrintLabels = Attr.Value.ToUpper() == "YES";
                        break;
                    case "Overship":
                        GlobalInfo.Options.SetOverage(Attr.Value);
                        break;
                    case "PackFlag":
                        GlobalInfo.Options.setPackflag(Attr.Value);
                        break;
                    case "PackScan":
                        GlobalInfo.Options.setPackScan(Attr.Value);
                        break;
                    case "Percentage":
                        // Percentage must be a whole number; Convert.ToInt32 throws otherwise,
                        // ending the load.
                        GlobalInfo.Options.OveragePct = Convert.ToInt32(Attr.Value);
                        break;
                    case "QtyOnItemScan":
                        GlobalInfo.Options.SetQtyOnStockScan(Attr.Value);
                        break;
                    case "QtyOnOtherScan":
                        GlobalInfo.Options.SetQtyOnUPCScan(Attr.Value);
                        break;
                    case "ScanInterface":
                        GlobalInfo.Options.SetScanInterface(Attr.Value);
                        break;
                    case "Sort":
                        GlobalInfo.Options.SetSort(Attr.Value);
                        break;
                    case "TareScan":
                        GlobalInfo.Options.setTareScan(Attr.Value);
                        break;
                    case "DefaultQty":
                        GlobalInfo.Options.SetDefaultQty(Attr.Value);
                        break;
                    // Only values starting with Ask are kept, stored without that prefix, e.g.
                    // AskYes becomes Yes; other values are dropped.
                    case "Release":
                        if (Attr.Value.StartsWith("Ask"))
                        {
                            GlobalInfo.Options.SetOptionString("Release", Attr.Value.Substring(3));
                        }
                        break;
                    case "SplitUOM":
                        GlobalInfo.Options.SetSplitUOM(Attr.Value);
                        break;
                    case "LevelCode":
                        GlobalInfo.Options.LevelCode = Attr.Value;
                        break;
                    // Edit and ShowBin are ignored here so they don't fall through to the generic
                    // default below.
                    case "Edit":
                        break;
                    case "ShowBin":
                        break;
                    // Any other attribute is kept as a string option under its own name.
                    default:
                        GlobalInfo.Options.SetOptionString(Attr.Name, Attr.Value);
                        break;
                }
            }
        }

        //----------------------------------------------------------------------

        private static void SetTotals(XmlNode Node)
        {
            // Each attribute becomes a whole-number option under its own name. A non-numeric value
            // saves 0, and the cast truncates toward zero, e.g. 12.7 saves 12 and -3.5 saves -3.
            foreach (XmlAttribute TempLoopVar_Attr in Node.Attributes)
            {
                XmlAttribute Attr = TempLoopVar_Attr;
                decimal iVal;
                iVal = 0;
                if (GlobalInfo.TryParseDecimal(Attr.Value))
                {
                    iVal = decimal.Parse(Attr.Value);
                }
                int iInt = (int)iVal;
                GlobalInfo.Options.SaveOption(Attr.Name, iInt, clsOptions.eYesNo.Yes);
            }
        }

        //----------------------------------------------------------------------

        private static void ParseOrder(XmlNode Order, bool Update)
        {
            string sExtra = String.Empty;
            // The order number becomes the Extra value of every line under it; a missing Number
            // leaves it empty.
            foreach (XmlAttribute TempLoopVar_Attr in Order.Attributes)
            {
                XmlAttribute Attr = TempLoopVar_Attr;
                if (Attr.Name == "Number")
                {
                    sExtra = Attr.Value;
                }
            }

            // Only a fresh load registers the order with the status; an update doesn't add it
            // again.
            if (!Update)
            {
                GlobalInfo.Status.AddExtra(sExtra);
            }
            XmlNode OrderLine = null;
            // Children other than Line and Comment are skipped.
            foreach (XmlNode TempLoopVar_OrderLine in Order)
            {
                OrderLine = TempLoopVar_OrderLine;
                switch (OrderLine.Name)
                {
                    case "Line":
                        ParseLine(sExtra, OrderLine, Update);
                        break;
                    case "Comment":
                        ParseComment(sExtra, OrderLine, Update);
                        break;
                }
            }
        }

        //----------------------------------------------------------------------

        private static void ParseComment(string Extra, XmlNode Item, bool Update)
        {
            int iLine = 0;
            string sText = String.Empty;
            int iAttachedTo = 0;
            foreach (XmlAttribute TempLoopVar_Attr in Item.Attributes)
            {
                XmlAttribute Attr = TempLoopVar_Attr;
                if (Attr.Name == "Line")
                {
                    iLine = Convert.ToInt32(Attr.Value);
                }
            }
            foreach (XmlNode TempLoopVar_Node in Item)
            {
                XmlNode Node = TempLoopVar_Node;
                switch (Node.Name)
                {
                    case "Text":
                        sText = Node.InnerText;
                        break;
                    case "AttachedTo":
                        iAttachedTo = Convert.ToInt32(Node.InnerText);
                        break;
                }
            }
            if (!String.IsNullOrEmpty(sText))
            {
                string sSaveID = ((iAttachedTo + 10000)).ToString().Substring(1) + ((iLine + 10000)).ToString().Substring(1);
                GlobalInfo.Options.SaveOption("Comment", sSaveID, sText, clsOptions.eYesNo.Yes);
            }
        }

        //----------------------------------------------------------------------

        private static void ParseLine(string Extra, XmlNode Item, bool Update)
        {
            // Items holds one working line: it is cleared, stamped with the wave ID and order
            // number, filled from the XML, then either merged or added at the end.
            GlobalInfo.Items.Clear();
            GlobalInfo.Items.ID = GlobalInfo.Status.ID;
            GlobalInfo.Items.Extra = Extra;
            bool bUpdated;
            decimal iTot;

            foreach (XmlAttribute TempLoopVar_Attr in Item.Attributes)
            {
                XmlAttribute Attr = TempLoopVar_Attr;
                if (Attr.Name == "Number")
                {
                    // The Number attribute is read before the child elements, so Serial below can
                    // key on the line number.
                    GlobalInfo.Items.Line = Convert.ToInt32(Attr.Value);
                }
            }
            foreach (XmlNode TempLoopVar_Node in Item)
            {
                XmlNode Node = TempLoopVar_Node;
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
                    case "ShipQty":
                        // Quantities are parsed with the invariant culture, so the XML must use a
                        // dot as the decimal separator.
                        GlobalInfo.Items.Expected = Convert.ToDecimal(Node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "UOM":
                        GlobalInfo.Items.UOM = Node.InnerText;
                        break;
                    case "Bin":
                        GlobalInfo.Items.Bin = Node.InnerText;
                        break;
                    case "Lot":
                        GlobalInfo.Items.Lot = Node.InnerText;
                        break;
                    case "PackQty":
                        GlobalInfo.Items.PackQty = Convert.ToDecimal(Node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "Lots":
                        GlobalInfo.Items.Lots = gclsInfo.eYesNo.Yes;
                        break;
                    case "Bins":
                        GlobalInfo.Items.Bins = gclsInfo.eYesNo.Yes;
                        break;
                    case "Serials":
                        GlobalInfo.Items.SetSerials(Node.InnerText);
                        break;
                    case "CustCode":
                        GlobalInfo.Items.Code = Node.InnerText;
                        break;
                    case "Decimals":
                        GlobalInfo.Items.Decimals = Convert.ToInt32(Node.InnerText);
                        break;
                    case "Serial":
                        // Serials are saved only on a fresh load, keyed by serial and line.
                        if (!Update)
                        {
                            GlobalInfo.Options.SaveOption("Serial", Node.InnerText, GlobalInfo.Items.Line, clsOptions.eYesNo.Yes);
                        }
                        break;
                    case "CatchWeight":
                        GlobalInfo.Items.CatchWeight = Node.InnerText == "Yes";
                        break;
                    case "Kit":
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
                    case "QtyPer":
                        GlobalInfo.Items.QuantityPer = Convert.ToDecimal(Node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                }
            }
            bUpdated = false;
            iTot = GlobalInfo.Items.Expected;
            // On update, the existing line is looked up by stock code, bin, lot and line number;
            // bin and lot are passed empty when no column is configured for them (-1).
            if (Update)
            {
                string sBin = GlobalInfo.Items.Bin;
                if (GlobalInfo.Info.GetBinColumn == -1)
                {
                    sBin = "";
                }
                string sLot = GlobalInfo.Items.Lot;
                if (GlobalInfo.Info.GetLotColumn == -1)
                {
                    sLot = "";
                }

                if (GlobalInfo.Items.LookUp(GlobalInfo.Items.StockCode, sBin, sLot, GlobalInfo.Items.Line))
                {
                    // A matched line takes the new quantity, even zero.
                    GlobalInfo.Items.UpdateExpected(iTot);
                    bUpdated = true;
                }
            }
            // Unmatched lines, and every line on a fresh load, are added only when their quantity
            // is positive, so zero-quantity lines are dropped.
            if (!bUpdated && iTot > 0)
            {
                GlobalInfo.Items.AddNew();
            }
            // Every parsed line's stock code is collected, whether the line was added or not.
            StockCodes.Add();
        }

        //----------------------------------------------------------------------

        public bool Validate(ref string Item)
        {
            // Reset first, so a rejected order entry leaves it Unknown.
            iEntry = eEntryType.Unknown;
            // WavePick and Dispatch modes have their own rules; only Order mode accepts both an
            // order and an order/line entry.
            if (bEntryWavePick)
            {
                return ValidateWavePick(ref Item);
            }
            else if (iDefaultEntry == eEntryType.Dispatch)
            {
                return ValidateDispatch(ref Item);
            }

            // Find order and line
            int lDash = Item.IndexOf("/");

            // A slash after the first character means order/line; a leading slash or no slash goes
            // to order validation.
            if (lDash > 0)
            {
                try
                {
                    string sOrder = Item.Substring(0, lDash);
                    string sLine = Item.Substring(lDash + 1);
                    // Numeric parts shorter than the full width are padded, e.g. 123/5 becomes
                    // 000123/0005. Leading zeros are dropped before padding, and non-numeric or
                    // already full-width parts pass unchanged.
                    if (GlobalInfo.TryParseInt32(sOrder) && sOrder.Length < 6)
                    {
                        sOrder = System.Convert.ToInt32(sOrder).ToString().PadLeft(6, '0');
                    }

                    if (GlobalInfo.TryParseInt32(sLine) && sLine.Length < 4)
                    {
                        sLine = System.Convert.ToInt32(sLine).ToString().PadLeft(4, '0');
                    }
                    Item = sOrder + "/" + sLine;
                }
                catch { }
                // The order/line form is treated as a dispatch entry, even if a part could not be
                // normalised.
                iEntry = eEntryType.Dispatch;
            }
            else
            {
                // Any other entry must be a valid sales order.
                if (!gmdlChecks.ValidateSO(ref Item))
                {
                    Window.mBox("Invalid Order");
                    return false;
                }
                iEntry = eEntryType.Order;
            }

            return true;
        }

        private bool ValidateWavePick(ref string Item)
        {
            // Wave numbers must be integers of at most nine characters and are zero-padded to
            // nine, e.g. 42 becomes 000000042.
            if (!GlobalInfo.TryParseInt32(Item) || Item.Length > 9)
            {
                Window.mBox("Invalid Wave Pick");
                return false;
            }
            Item = System.Convert.ToInt32(Item).ToString().PadLeft(9, '0');
            iEntry = eEntryType.WavePick;
            return true;
        }

        private bool ValidateDispatch(ref string Item)
        {
            // Only numeric dispatch keys are checked and padded to the configured key length; any
            // other key type is accepted unchanged.
            if (GlobalInfo.Info.MDNKey.Key == gclsInfo.eKey.Numeric)
            {
                if (!GlobalInfo.TryParseInt32(Item) || Item.Length > GlobalInfo.Info.MDNKey.Length)
                {
                    Window.mBox("Invalid Dispatch");
                    return false;
                }
                Item = System.Convert.ToInt32(Item).ToString().PadLeft(GlobalInfo.Info.MDNKey.Length, '0');
            }
            iEntry = eEntryType.Dispatch;
            return true;
        }

        //----------------------------------------------------------------------

        public bool Check(ref string Item, bool ClearLast)
        {
            // Item is normalised by Validate first; WavePick mode needs no server check, since the
            // wave number itself is retrieved.
            if (!Validate(ref Item))
            {
                return false;
            }
            if (bEntryWavePick)
            {
                return true;
            }

            // ClearLast starts a new sequence by dropping the customer and master carried from the
            // previous check.
            if (ClearLast)
            {
                sLastInfo1 = string.Empty;
                sLastInfo2 = string.Empty;
            }
            string sDesc = "Order";
            if (iEntry == eEntryType.Dispatch) { sDesc = "Dispatch"; }
            // Orders or dispatches already loaded are refused before contacting the server.
            if (GlobalInfo.Status.FindByExtra(Item))
            {
                System.Windows.Forms.MessageBox.Show(sDesc + " already loaded");
                return false;
            }

            GlobalInfo.gblMessage.Message = "Checking " + sDesc;
            GlobalInfo.gblMessage.ShowMessage();
            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;

            gclsXML XML = new gclsXML("CheckOrder");
            XML.AddTag("Station", GlobalInfo.Info.Station);
            XML.AddTag(sDesc, Item);
            // The last customer and master go with each query and are replaced by the values in
            // the reply.
            XML.AddTag("LastCustomer", sLastInfo1);
            XML.AddTag("LastMaster", sLastInfo2);
            XML.Close();

            string sPost = GlobalInfo.SYSPRO.TryQuery("EDISCO", XML.XMLString);

            GlobalInfo.gblMessage.HideMessage();

            // An empty reply is reported together with the SYSPRO error string.
            if (sPost.Length == 0)
            {
                Window.mBox("Unable to Verify " + sDesc + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString);
                return false;
            }

            System.Xml.XmlDocument Xml = new System.Xml.XmlDocument();
            Xml.XmlResolver = null;
            try
            {
                Xml.Load(new StringReader(sPost));
            }
            catch (Exception ex)
            {
                Window.mBox("Unable to Verify " + sDesc + GlobalInfo.CrLf + ex.Message);
                return false;
            }
            string sMsg = "Invalid Information Returned";
            // Cleared before parsing so a split from an earlier check can't carry over to this
            // one.
            sWavePick = string.Empty;
            string sConf = String.Empty;
            System.Xml.XmlNode Node = null;
            foreach (System.Xml.XmlNode TempLoopVar_Node in Xml.ChildNodes)
            {
                Node = TempLoopVar_Node;
                if (Node.Name == "CheckOrderReturn")
                {
                    System.Xml.XmlElement El = null;
                    // Only a CheckOrderReturn element clears the default error; an Error child
                    // inside it sets the message again.
                    sMsg = string.Empty;
                    foreach (System.Xml.XmlNode TempLoopVar_El in Node.ChildNodes)
                    {
                        El = (System.Xml.XmlElement)TempLoopVar_El;
                        switch (El.Name)
                        {
                            case "Error":
                                sMsg = El.InnerText;
                                break;
                            case "Split":
                                sWavePick = El.InnerText;
                                break;
                            case "ConfirmSplit":
                                sConf = El.InnerText;
                                break;
                            case "LastCustomer":
                                sLastInfo1 = El.InnerText;
                                break;
                            case "LastMaster":
                                sLastInfo2 = El.InnerText;
                                break;
                            case "CorrectedOrder":
                                Item = El.InnerText;
                                break;
                        }
                    }
                }
            }
            if (sMsg.Length > 0)
            {
                System.Windows.Forms.MessageBox.Show(sMsg);
                return false;
            }
            // Checked again because a CorrectedOrder in the reply may have replaced Item.
            if (GlobalInfo.Status.FindByExtra(Item))
            {
                System.Windows.Forms.MessageBox.Show(sDesc + " already loaded");
                return false;
            }

            // A split wave is confirmed with the user, with No as the default button, unless
            // ConfirmSplit reads no in any case. Declining clears the split and fails the check;
            // accepting leaves sWavePick for the next RetrieveNew.
            if (sWavePick.Length > 0 && sConf.ToLower() != "no")
            {
                if (System.Windows.Forms.MessageBoxF.Show("Split Wave Pick", "Order",
                        System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question,
                        System.Windows.Forms.MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.No)
                {
                    sWavePick = string.Empty;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Always false for this system.
        /// </summary>
        bool IIndividualSystem.AlternatePost()
        {
            return false;
        }

        /// <summary>
        /// Backed by a static field, so setting it affects every instance; RetrieveNew resets it
        /// after each call.
        /// </summary>
        public bool Update
        {
            get { return bUpdate; }
            set { bUpdate = value; }
        }
    }
}
