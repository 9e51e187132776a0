/*
 * Sets up the job-issue workflow and loads its jobs into the shared GlobalInfo state (Status,
 * Options and Items). Settings reads the EntryType and Sort settings of the bulk job issues
 * program and maps the item grid columns. Validate and Check normalise what the user typed, either
 * a job with an optional sequence or a numeric issue. RetrieveNew posts a "Get" request and reads
 * back a file name, then RetrieveAndLoad downloads that file and passes each JobIssue element
 * through LoadDocument, ParseOrder and ParseLine. Settings must run first, because only it sets
 * the static entry mode that Validate, Check and EntryType read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace SelbeNo
{
    /// <summary>
    /// One of the IIndividualSystem workflows; every member reads or writes static or GlobalInfo
    /// state, so instances share all their data.
    /// </summary>
    public class JobIssues : IIndividualSystem
    {
        private static string sLastInfo1;
        private static string sLastInfo2;
        /// <summary>
        /// Set by Settings to Issue or Job; EntryType returns its field type from this value alone.
        /// </summary>
        private static eEntryType iDefaultEntry;
        /// <summary>
        /// When true, Validate goes to ValidateIssue and Check returns before any server check or
        /// duplicate test.
        /// </summary>
        private static bool bEntryIssue = false;
        private static string sIssue = string.Empty;

        /// <summary>
        /// Shared by every document loaded: LoadDocument calls Init before parsing and Retrieve
        /// after, and ParseLine calls Add once for each line.
        /// </summary>
        private static StockCodeList StockCodes = new StockCodeList();

        /// <summary>
        /// Resets the entry mode on each call, so changing the setting away from "Issue" puts the
        /// screen back into job entry on the next call.
        /// </summary>
        public void Settings()
        {
            iDefaultEntry = eEntryType.Job;
            bEntryIssue = false;
            // Only the exact text "Issue" selects issue entry; an empty or any other value keeps
            // job entry.
            if (GlobalInfo.Info.FindInfoString("EntryType", string.Empty, gclsInfo.eProgram.eBulkJobIssues) == "Issue")
            {
                bEntryIssue = true;
                iDefaultEntry = eEntryType.Issue;
            }

            GlobalInfo.gblSystemNameLocal = "Visual Job Issues";
            GlobalInfo.gblName = "Jobs Issues";
            GlobalInfo.gblSystem = "JobIssues";
            GlobalInfo.gblNewInfo = "Jobs";
            GlobalInfo.gblMsg = "Job Issue";
            GlobalInfo.gblInfoName = "Job";
            GlobalInfo.gblCheckComplete = true;
            GlobalInfo.gblDirection = GlobalInfo.Direction.PutAwayOrCount;

            // Resetting first means any column or sort not assigned below keeps its reset value.
            GlobalInfo.Items.ResetColumns();
            GlobalInfo.Items.ResetSort();
            GlobalInfo.Items.ExtraColumn = -1;
            GlobalInfo.Items.ExtraColumn = GlobalInfo.Info.GetOrderColumn;
            GlobalInfo.Items.StockCodeColumn = GlobalInfo.Info.GetStockCodeColumn;
            GlobalInfo.Items.QuantityColumn = GlobalInfo.Info.GetQtyColumn;
            GlobalInfo.Items.BinColumn = GlobalInfo.Info.GetBinColumn;
            GlobalInfo.Items.WhseColumn = GlobalInfo.Info.GetWhseColumn;
            GlobalInfo.Items.DescColumn = GlobalInfo.Info.GetDescColumn;
            GlobalInfo.Items.CodeColumn = GlobalInfo.Info.GetCodeColumn;
            GlobalInfo.Items.LotColumn = GlobalInfo.Info.GetLotColumn;
            GlobalInfo.Items.ItemColumn = GlobalInfo.Info.Columns;
            // With "Bin" the order is bin, then info, then stock code; otherwise it is info, then
            // stock code, and BinSort keeps its value from ResetSort.
            if (GlobalInfo.Info.FindInfoString("Sort", string.Empty, gclsInfo.eProgram.eBulkJobIssues) == "Bin")
            {
                GlobalInfo.Items.BinSort = 0;
                GlobalInfo.Items.InfoSort = 1;
                GlobalInfo.Items.StockCodeSort = 2;
            }
            else
            {
                GlobalInfo.Items.InfoSort = 0;
                GlobalInfo.Items.StockCodeSort = 1;
            }
        }

        /// <summary>
        /// A null list adds no Order tags to the request.
        /// </summary>
        public bool RetrieveNew()
        {
            return RetrieveNew(null);
        }

        /// <summary>
        /// Builds the request, posts it, takes the File name from the reply and loads it; the file
        /// is archived only after RetrieveAndLoad succeeds.
        /// </summary>
        public bool RetrieveNew(List<string> cNew)
        {
            GlobalInfo.gblMessage.ShowMessage("Requesting Job");

            // The company is set before each request, so a change in Info.Company takes effect on
            // the next call.
            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;

            gclsXML XML = new gclsXML("Get");
            XML.AddTag("System", "JobIssues");
            XML.AddTag("Return", "File");
            string s = null;
            // Each entry becomes its own Order tag, in list order.
            if (cNew != null)
            {
                foreach (string Trans in cNew)
                {
                    s = Trans;
                    XML.AddTag("Order", s);
                }
            }
            XML.AddTag("Sort", GlobalInfo.Info.FindInfoString("Sort", gclsInfo.eProgram.eBulkJobIssues));
            XML.AddTag("AreaRestriction", GlobalInfo.Info.FindInfoString("AreaRestriction", gclsInfo.eProgram.eBulkJobIssues));
            XML.Close();

            string sReturn = GlobalInfo.SYSPRO.Post("EDIGCX", XML.XMLString);
            GlobalInfo.gblMessage.HideMessage();
            // An empty reply counts as a failed post, and the backend's ErrorString is shown with
            // the message.
            if (sReturn.Length == 0)
            {
                Window.mBox("Error retrieving job(s)" + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString);
                return false;
            }

            XmlDocument doc = new XmlDocument();
            // A null resolver stops the parser from fetching external DTDs or entities named in
            // the reply.
            doc.XmlResolver = null;
            // If Load throws, doc has no children, no "Get" root is found, and the user sees the
            // preset "Invalid Information Returned".
            try
            {
                doc.Load(new System.IO.StringReader(sReturn));
            }
            catch{}

            // This message is cleared only when a "Get" root is found, so a reply with any other
            // root still fails.
            string sError = "Invalid Information Returned";
            string sFile = string.Empty;

            XmlNode Node = null;
            foreach (XmlNode Doc in doc.ChildNodes)
            {
                Node = Doc;
                if (Node.Name == "Get")
                {
                    XmlElement Child = null;
                    sError = string.Empty;
                    // If several Error or File children appear, the last one of each wins.
                    foreach (XmlNode GetInfo in Node.ChildNodes)
                    {
                        Child = (XmlElement)GetInfo;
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
            // The error is checked before the file, so a reported error wins even when a File is
            // also present.
            if (sError.Length > 0)
            {
                Window.mBox(sError);
                return false;
            }
            if (sFile.Length == 0)
            {
                Window.mBox("File Information Missing");
                return false;
            }

                if (!RetrieveAndLoad(sFile))
                {
                    return false;
                }

            gmdlUpdate.ArchiveFile(sFile, "Archiving");
            return true;
        }

        public bool RetrieveAndLoad(string XMLFile)
        {
            return RetrieveAndLoad(XMLFile, false);
        }
        /// <summary>
        /// Downloads the named file to the fixed temp path Issue.xml, replacing the last copy, then
        /// loads each JobIssue into the global state.
        /// </summary>
        public bool RetrieveAndLoad(string XMLFile, bool Update)
        {
            string sTempFile = null;

            sTempFile = gmdlMain.TempDir + "Issue.xml";
            bool bRet = false;
            bRet = gmdlUpdate.RetrieveFile(sTempFile, XMLFile, "Retrieving Job(s)");
            if (bRet == false)
            {
                return false;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // A parse failure returns here, before Status, Options and Items are cleared, so the
            // state already loaded stays intact.
            try
            {
                doc.Load(sTempFile);
            }
            catch
            {
                return false;
            }

            GlobalInfo.Items.ResetNextItem();
            GlobalInfo.Status.Clear();
            GlobalInfo.Status.State = clsStatus.eState.eStateNew;

            GlobalInfo.Options.Clear();

            bRet = true;
            // Each JobIssue is parsed and then added to Status with AddIfNew; bRet holds the
            // result of the last JobIssue processed, and a file with none returns true.
            foreach (XmlNode Doc in doc.ChildNodes)
            {
                if (Doc.Name == "JobIssues")
                {
                    foreach (XmlNode Batch in Doc.ChildNodes)
                    {
                        if (Batch.Name == "JobIssue")
                        {
                            bRet = LoadDocument(Batch);
                            if (bRet)
                            {
                                bRet = GlobalInfo.Status.AddIfNew();
                            }
                        }
                    }
                }
            }

            return bRet;
        }

        /// <summary>
        /// Copies the Number attribute into Status.ID and Options.ID, then sends each child element
        /// to its handler by name. It returns true whenever it returns; an exception in the parsers
        /// propagates instead.
        /// </summary>
        private static bool LoadDocument(XmlNode Doc)
        {
            StockCodes.Init();

            XmlAttribute Attr = null;
            foreach (XmlAttribute Data in Doc.Attributes)
            {
                Attr = Data;
                if (Attr.Name == "Number")
                {
                    GlobalInfo.Status.ID = Attr.Value;
                }
            }

            GlobalInfo.Options.ID = GlobalInfo.Status.ID;

            XmlNode Node = null;
            foreach (XmlNode Info in Doc.ChildNodes)
            {
                Node = Info;
                switch (Node.Name)
                {
                    case "Company":
                        GlobalInfo.Status.Company = Node.InnerText;
                        break;
                    case "Customer":
                        GlobalInfo.Status.Code = Node.InnerText;
                        break;
                    case "Order":
                        ParseOrder(Node);
                        break;
                    case "Lots":
                        GlobalInfo.Options.SetLotCapture(Node.Attributes["Capture"].Value);
                        break;
                    case "Bins":
                        GlobalInfo.Options.SetBinCapture(Node.Attributes["Option"].Value);
                        break;
                    case "Serials":
                        GlobalInfo.Options.SetSerialCapture(Node.Attributes["Capture"].Value);
                        break;
                    // Any other element, such as an options block, has its attributes read by
                    // SetOption; the NodeType test skips text, whitespace and comment nodes.
                    default:
                        if (Node.NodeType == XmlNodeType.Element)
                        {
                            SetOption(Node);
                        }
                        break;
                }
            }
            StockCodes.Retrieve();
            return true;
        }

        /// <summary>
        /// Reads known attribute names and passes each value to its Options setter; unknown
        /// attributes are ignored.
        /// </summary>
        private static void SetOption(XmlNode Node)
        {
            XmlAttribute Attr = null;
            foreach (XmlAttribute c in Node.Attributes)
            {
                Attr = c;
                switch (Attr.Name)
                {
                    case "ConvertUpper":
                        GlobalInfo.Options.SetConvertUpper(Attr.Value);
                        break;
                    case "AlphaNumeric":
                        GlobalInfo.Options.SetAlphaNumeric(Attr.Value);
                        break;
                    case "Labels":
                        GlobalInfo.Options.Labels = Attr.Value;
                        break;
                    case "PackFlag":
                        GlobalInfo.Options.setPackflag(Attr.Value);
                        break;
                    case "ScanInterface":
                        GlobalInfo.Options.SetScanInterface(Attr.Value);
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the key that ties lines to their order. For example, Number "J100" with Sequence
        /// "000002" gives "J100/000002", and without a Sequence it gives "J100". The key is
        /// registered with Status.AddExtra and passed as Extra to every Line.
        /// </summary>
        private static void ParseOrder(XmlNode Order)
        {
            string Info = string.Empty;
            string Seq = string.Empty;
            XmlAttribute Attr = null;
            foreach (XmlAttribute Att in Order.Attributes)
            {
                Attr = Att;
                switch (Attr.Name)
                {
                    case "Number":
                        Info = Attr.Value;
                        break;
                    case "Sequence":
                        Seq = Attr.Value;
                        break;
                }
            }
            if (Seq.Length > 0)
            {
                Info += "/" + Seq;
            }
            GlobalInfo.Status.AddExtra(Info);

            XmlNode Node = null;
            foreach (XmlNode items in Order)
            {
                Node = items;
                if (Node.Name == "Line")
                {
                    ParseLine(Info, Node);
                }
            }
        }

        /// <summary>
        /// Items works as a one-record buffer: Clear, fill from the Line element, then AddNew
        /// commits it. Convert.ToInt32 and Convert.ToDecimal throw on text that isn't numeric, and
        /// nothing between here and RetrieveAndLoad catches the exception.
        /// </summary>
        private static void ParseLine(string Extra, XmlNode Item)
        {
            GlobalInfo.Items.Clear();
            GlobalInfo.Items.ID = GlobalInfo.Status.ID;
            GlobalInfo.Items.Extra = Extra;

            XmlAttribute Attr = null;
            foreach (XmlAttribute Att in Item.Attributes)
            {
                Attr = Att;
                if(Attr.Name == "Number")
                {
                    GlobalInfo.Items.Line = Convert.ToInt32(Attr.Value);
                }
            }

            XmlNode Node = null;
            foreach (XmlNode items in Item)
            {
                Node = items;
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
                        GlobalInfo.Items.Expected = Convert.ToDecimal(Node.InnerText);
                        break;
                    case "UOM":
                        GlobalInfo.Items.UOM = Node.InnerText;
                        break;
                    // A Lots element on any line turns lot capture on for the whole document,
                    // overriding the document-level Lots setting.
                    case "Lots":
                        GlobalInfo.Options.LotCapture = clsOptions.eLots.Yes;
                        GlobalInfo.Items.Lots = gclsInfo.eYesNo.Yes;
                        break;
                    case "Lot":
                        GlobalInfo.Items.Lot = Node.InnerText;
                        break;
                    case "Bin":
                        GlobalInfo.Items.Bin = Node.InnerText;
                        // A non-empty bin makes bin capture Ask and flags the line; an empty Bin
                        // element stores the empty value and changes nothing else.
                        if (!string.IsNullOrEmpty(Node.InnerText))
                        {
                            GlobalInfo.Options.BinCapture = clsOptions.eCapture.Ask;
                            GlobalInfo.Items.Bins = gclsInfo.eYesNo.Yes;
                        }
                        break;
                    case "Bins":
                        GlobalInfo.Items.Bins = gclsInfo.eYesNo.Yes;
                        break;
                    // Serials also switch serial capture on for the whole document.
                    case "Serials":
                        GlobalInfo.Items.SetSerials(Node.InnerText);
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
        /// In job mode the text is split on '/'. With exactly two parts the sequence must be an
        /// integer and is padded to six digits, so "J1/25" becomes "J1/000025" (ValidateJob may
        /// also rewrite the job part). With one part, or three or more, no sequence is kept.
        /// </summary>
        public bool Validate(ref string Item)
        {
            if (bEntryIssue == true)
            {
                return ValidateIssue(ref Item);
            }
            string[] st = Item.Split('/');
            string sJob = st[0];
            string sSeq = string.Empty;

            if (st.GetLength(0) == 2)
            {
                sSeq = st[1];
                if (!GlobalInfo.TryParseInt32(sSeq))
                {
                    Window.mBox("Invalid Sequence");
                    return false;
                }
                sSeq = "/" + Convert.ToInt32(sSeq).ToString().PadLeft(6, '0');
            }

            if (!gmdlChecks.ValidateJob(ref sJob))
            {
                Window.mBox("Invalid Job");
                return false;
            }

            Item = sJob + sSeq;
            return true;
        }

        /// <summary>
        /// Accepts at most nine characters that parse as an integer, then rewrites the value as
        /// nine digits: "123" becomes "000000123". The length test runs on the raw text, so
        /// "0000000123" (ten characters) is rejected.
        /// </summary>
        private bool ValidateIssue(ref string Item)
        {
            if (!GlobalInfo.TryParseInt32(Item) || Item.Length > 9)
            {
                Window.mBox("Invalid Issue");
                return false;
            }
            
            Item= Convert.ToInt32(Item).ToString().PadLeft(9,'0');
                
            return true;
        }

        /// <summary>
        /// Runs Validate first, which may rewrite Item. In issue mode it returns true straight
        /// away. In job mode only the job part is sent in a "Check" request, and a Corrected
        /// element replaces the job. The result is the corrected job plus the padded sequence taken
        /// from the validated text.
        /// </summary>
        public bool Check(ref string Item, bool ClearLast)
        {
            if (!Validate(ref Item))
            {
                return false;
            }

            if (bEntryIssue == true)
            {
                return true;
            }

            // Only the two static last-info fields are cleared; no other state changes here.
            if (ClearLast)
            {
                sLastInfo1 = string.Empty;
                sLastInfo2 = string.Empty;
            }

            GlobalInfo.gblMessage.Message = "Checking Job";
            GlobalInfo.gblMessage.ShowMessage();

            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;

            string[] st = Item.Split('/');
            string sJob = st[0];

            gclsXML XML = new gclsXML("Check");
            XML.AddTag("Job", sJob);
            XML.Close();
            // Empty text from TryQuery counts as a failure, and ErrorString is shown with the
            // message.
            string sReturn = GlobalInfo.SYSPRO.TryQuery("EDIGCO", XML.XMLString);
            GlobalInfo.gblMessage.HideMessage();
            if (sReturn.Length == 0)
            {
                Window.mBox("Unable to Verify Job" + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString);
                return false;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.Load(new System.IO.StringReader(sReturn));
            }
            catch(System.Exception e)
            {
                Window.mBoxError(e.Message, GlobalInfo.gblSystemNameLocal);
                return false;
            }

            string sError = "Invalid Information Returned";

            XmlNode Node = null;
            foreach (XmlNode Doc in doc.ChildNodes)
            {
                Node = Doc;
                if (Node.Name == "Check")
                {
                    XmlElement Child = null;
                    sError = string.Empty;
                    foreach (XmlNode GetInfo in Node.ChildNodes)
                    {
                        Child = (XmlElement)GetInfo;
                        switch (Child.Name)
                        {
                            case "Error":
                                sError = Child.InnerText;
                                break;
                            case "Corrected":
                                sJob = Child.InnerText;
                                break;
                        }
                    }
                }
            }
            if (sError.Length > 0)
            {
                Window.mBoxError(sError, GlobalInfo.gblSystemNameLocal);
                return false;
            }
            // The duplicate test uses the validated text, such as "J1/000025", not the corrected
            // job. That text matches the Number/Sequence keys that ParseOrder registered.
            if (GlobalInfo.Status.FindByExtra(Item))
            {
                Window.mBoxError("Job already loaded", GlobalInfo.gblSystemNameLocal);
                return false;
            }

            Item = sJob;
            // st came from the validated Item, so a sequence here is already padded to six digits.
            if (st.GetLength(0) == 2)
            {
                Item = sJob + "/" + st[1];
            }

            return true;
        }

        public eFieldType EntryType()
        {
            return EntryType(eEntryType.Unknown);
        }

        /// <summary>
        /// The argument is ignored; the result depends only on the mode Settings chose.
        /// </summary>
        public eFieldType EntryType(eEntryType NewEntryType)
        {
            if (iDefaultEntry == eEntryType.Issue)
            {
                return eFieldType.Issue;
            }

            return eFieldType.Job;
        }

        public bool AlternatePost() { return false; }

        public bool Update { get; set; }
    }
}
