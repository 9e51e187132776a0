/*
 * Sets up the job-receipt workflow: it loads shipment files into the shared GlobalInfo Status,
 * Options and Items. Settings fixes the column positions and sort order. Check validates an order
 * number and asks the server about it in a "CheckOrder" request, which carries the last customer
 * and master values returned by the previous check. RetrieveNew posts "CreateShipment" and reads
 * back a file name, then RetrieveAndLoad downloads that file and walks each Shipment through
 * LoadDocument, ParseOrder and ParseLine. The static last-info values persist between Check calls
 * until a caller passes ClearLast.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace SelbeNo
{
    public class JobReceipts : IIndividualSystem
    {
        /// <summary>
        /// Hold the LastCustomer and LastMaster values from the previous Check reply and are sent
        /// back in the next request; being static, they are shared by every instance.
        /// </summary>
        private static string sLastInfo1;
        private static string sLastInfo2;
        /// <summary>
        /// Shared by every shipment: LoadDocument calls Init before parsing and Retrieve after, and
        /// ParseLine calls Add once for each line.
        /// </summary>
        private static StockCodeList StockCodes = new StockCodeList();

        /// <summary>
        /// Reads no configuration: the columns are fixed at Extra 0, StockCode 1, Quantity 2 and
        /// Item 3, and rows sort by order key, then stock code.
        /// </summary>
        public void Settings()
        {
            GlobalInfo.gblSystemNameLocal = "Handheld Job Receipts";
            GlobalInfo.gblName = "Jobs";
            GlobalInfo.gblSystem = "JobReceipts";
            GlobalInfo.gblNewInfo = "Jobs";
            GlobalInfo.gblMsg = "Job";
            GlobalInfo.gblInfoName = "Job";
            GlobalInfo.gblCheckComplete = true;

            GlobalInfo.Items.ResetColumns();
            GlobalInfo.Items.ResetSort();
            GlobalInfo.Items.ExtraColumn = 0;
            GlobalInfo.Items.StockCodeColumn = 1;
            GlobalInfo.Items.QuantityColumn = 2;
            GlobalInfo.Items.ItemColumn = 3;
            GlobalInfo.Items.InfoSort = 0;
            GlobalInfo.Items.StockCodeSort = 1;
        }

        public bool RetrieveNew()
        {
            return RetrieveNew(null);
        }

        /// <summary>
        /// Retrieved stays false on every failure path; it becomes true only when RetrieveAndLoad
        /// succeeds, and only then is the file archived.
        /// </summary>
        public bool RetrieveNew(List<string> cNew)
        {
            bool Retrieved = false;
            GlobalInfo.gblMessage.Message = "Requesting Shipment";
            GlobalInfo.gblMessage.ShowMessage();

            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;

            gclsXML XML = new gclsXML("CreateShipment");
            XML.AddTag("Station", GlobalInfo.Info.Station);
            XML.AddTag("Return", "File");
            string s = null;
            // A null list sends only Station and Return; otherwise each entry becomes its own
            // Order tag.
            if (cNew != null)
            {
                foreach (string Trans in cNew)
                {
                    s = Trans;
                    XML.AddTag("Order", s);
                }
            }
            XML.Close();

            string sReturn = GlobalInfo.SYSPRO.Post("EDISCX", XML.XMLString);
            GlobalInfo.gblMessage.HideMessage();
            // An empty reply counts as a failed post, and ErrorString is shown with the message.
            if (sReturn.Length == 0)
            {
                Window.mBox("Error Creating Shipment" + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString);
                return Retrieved;
            }

            XmlDocument doc = new XmlDocument();
            // A null resolver stops the parser from fetching external DTDs or entities named in
            // the reply.
            doc.XmlResolver = null;
            try
            {
                doc.Load(new System.IO.StringReader(sReturn));
            }
            catch
            {
                // Unlike the job-issue loader, a parse failure is reported here rather than
                // falling through to the generic message.
                Window.mBox("Error Creating Shipment" + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString);
                return Retrieved;
            }

            // This message is cleared only when a "ShipmentReturn" root is found; if several Error
            // or File children appear, the last one of each wins.
            string sError = "Invalid Information Returned";
            string sFile = string.Empty;

            XmlNode Node = null;
            foreach (XmlNode Doc in doc.ChildNodes)
            {
                Node = Doc;
                if (Node.Name == "ShipmentReturn")
                {
                    XmlElement Child = null;
                    sError = string.Empty;
                    foreach (XmlNode ShipmentInfo in Node.ChildNodes)
                    {
                        Child = (XmlElement)ShipmentInfo;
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
                return Retrieved;
            }
            if (sFile.Length == 0)
            {
                Window.mBox("File Information Missing");
                return Retrieved;
            }

            Retrieved = RetrieveAndLoad(sFile);

            if(Retrieved == true)
            {
                gmdlUpdate.ArchiveFile(sFile, "Archiving");
            }

            return Retrieved;
        }

        public bool RetrieveAndLoad(string XMLFile)
        {
            return RetrieveAndLoad(XMLFile, false);
        }
        /// <summary>
        /// Downloads to the fixed temp path Shipment.xml, replacing the last copy; the result comes
        /// from the last Shipment processed, and a file with none returns true.
        /// </summary>
        public bool RetrieveAndLoad(string XMLFile, bool Update)
        {
            bool Retrieved = false;
            Retrieved = false;

            string sTempFile = null;

            sTempFile = gmdlMain.TempDir + "Shipment.xml";
            bool bRet = false;
            bRet = gmdlUpdate.RetrieveFile(sTempFile, XMLFile, "Retrieving Shipment");
            if (bRet == false)
            {
                return Retrieved;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.Load(sTempFile);
            }
            catch
            {
                // Returning before the clears below keeps any state that was already loaded.
                return false;
            }

            // The global state is reset only after the file has parsed, so each successful load
            // replaces the previous one.
            GlobalInfo.Items.ResetNextItem();
            GlobalInfo.Status.Clear();
            GlobalInfo.Status.State = clsStatus.eState.eStateNew;

            GlobalInfo.Options.Clear();

            bRet = true;
            XmlNode Node = null;
            foreach (XmlNode Doc in doc.ChildNodes)
            {
                Node = Doc;
                if (Node.Name == "Shipments")
                {
                    XmlNode Batch = null;
                    foreach (XmlNode Ship in Node.ChildNodes)
                    {
                        Batch = Ship;
                        if (Batch.Name == "Shipment")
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

            Retrieved = bRet;

            return Retrieved;
        }

        /// <summary>
        /// Reads a Shipment header. Unlike the job-issue loader, an options element is matched only
        /// by the name "Options", and any element that isn't named is ignored. Bins, Supplier and
        /// Reference each read their Option and Default attributes in any order.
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
                switch(Node.Name)
                {
                    case "Company" :
                        GlobalInfo.Status.Company = Node.InnerText;
                        break;
                    case "Customer" :
                        GlobalInfo.Status.Code = Node.InnerText;
                        break;
                    case "Order" :
                        ParseOrder(Node);
                        break;
                    case "Options" :
                        SetOption(Node);
                        break;
                    case "Lots":
                        GlobalInfo.Options.SetLotCapture(Node.Attributes["Capture"].Value);
                        break;
                    case "Bins":
                        foreach (XmlAttribute c in Node.Attributes)
                        {
                            Attr = c;
                            switch (Attr.Name)
                            {
                                case "Option":
                                    GlobalInfo.Options.SetBinCapture(Attr.Value);
                                    break;
                                case "Default":
                                    GlobalInfo.Options.Bin = Attr.Value;
                                    break;
                            }
                        }
                        break;
                    case "Serials":
                        GlobalInfo.Options.SetSerialCapture(Node.Attributes["Capture"].Value);
                        break;
                    case "Supplier":
                        foreach (XmlAttribute c in Node.Attributes)
                        {
                            Attr = c;
                            switch (Attr.Name)
                            {
                                case "Option":
                                    // Only the exact text "Ask" adds the optional Supplier string
                                    // field; a Default value is stored either way.
                                    if (Attr.Value == "Ask")
                                    {
                                        GlobalInfo.Options.AddOptional("Supplier", clsOptions.eCodeType.eCTString, "Supplier", true);
                                    }
                                    break;
                                case "Default":
                                    GlobalInfo.Options.SetGenericString("Supplier", Attr.Value);
                                    break;
                            }
                        }
                        break;
                    case "Reference":
                        foreach (XmlAttribute c in Node.Attributes)
                        {
                            Attr = c;
                            switch (Attr.Name)
                            {
                                case "Option":
                                    // Same rule as Supplier: only "Ask" adds the Reference field,
                                    // while Default always sets the stored string.
                                    if (Attr.Value == "Ask")
                                    {
                                        GlobalInfo.Options.AddOptional("Reference", clsOptions.eCodeType.eCTString, "Reference", true);
                                    }
                                    break;
                                case "Default":
                                    GlobalInfo.Options.SetGenericString("Reference", Attr.Value);
                                    break;
                            }
                        }
                        break;
                }
            }
            StockCodes.Retrieve();
            return true;
        }

        /// <summary>
        /// Same attribute handling as the job-issue version but without ScanInterface; unknown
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
                    case "ConvertUpper" :
                        GlobalInfo.Options.SetConvertUpper(Attr.Value);
                        break;
                    case "AlphaNumeric" :
                        GlobalInfo.Options.SetAlphaNumeric(Attr.Value);
                        break;
                    case "Labels" :
                        GlobalInfo.Options.Labels = Attr.Value;
                        break;
                    case "PackFlag" :
                        GlobalInfo.Options.setPackflag(Attr.Value);
                        break;
                }
            }
        }
        
        /// <summary>
        /// The order key is just the Number attribute, with no sequence suffix, and is empty when
        /// Number is missing. Every Line under the order is stamped with it.
        /// </summary>
        private static void ParseOrder(XmlNode Order)
        {
            string Info = string.Empty;
            XmlAttribute Attr = null;
            foreach (XmlAttribute Att in Order.Attributes)
            {
                Attr = Att;
                if (Attr.Name == "Number")
                {
                    Info = Attr.Value;
                }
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
        /// Fills the one-record Items buffer and commits it with AddNew. Only StockCode, Warehouse,
        /// ShipQty (used as the expected quantity) and UOM are read. A non-numeric Number or
        /// ShipQty throws, and nothing in this class catches the exception.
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
                if (Attr.Name == "Number")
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
                    case "ShipQty" :
                        GlobalInfo.Items.Expected = Convert.ToDecimal(Node.InnerText);
                        break;
                    case "UOM":
                        GlobalInfo.Items.UOM = Node.InnerText;
                        break;
                }
            }
            GlobalInfo.Items.AddNew();
            StockCodes.Add();
        }

        /// <summary>
        /// Checks the text only when the job key is numeric. It must parse as an integer and is
        /// then rebuilt as eight zeros followed by the integer ("42" gives "0000000042") and passed
        /// to GlobalInfo.Right with length 8. For any other key type the text is accepted
        /// unchanged.
        /// </summary>
        public bool Validate(ref string Item)
        {
            if (GlobalInfo.Info.JobKey.Key == gclsInfo.eKey.Numeric)
            {
                if (!GlobalInfo.TryParseInt32(Item))
                {
                    Window.mBox("Invalid Job");
                    return false;
                }
                else
                {
                    Item = GlobalInfo.Right("00000000" + Convert.ToInt32(Item).ToString(), 8);
                }

            }
            return true;
        }

        /// <summary>
        /// Validates the text, then always asks the server, since there is no issue mode here.
        /// LastCustomer and LastMaster are stored as soon as they are read, before the Error check,
        /// so they update even when the order is rejected. A CorrectedOrder replaces Item before
        /// the duplicate test runs.
        /// </summary>
        public bool Check(ref string Item, bool ClearLast)
        {
            if (!Validate(ref Item))
            {
                return false;
            }

            if (ClearLast)
            {
                sLastInfo1 = string.Empty;
                sLastInfo2 = string.Empty;
            }

            GlobalInfo.gblMessage.Message = "Checking Order";
            GlobalInfo.gblMessage.ShowMessage();

            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;

            gclsXML XML = new gclsXML("CheckOrder");
            XML.AddTag("Station", GlobalInfo.Info.Station);
            XML.AddTag("Order", Item);
            XML.AddTag("LastCustomer", sLastInfo1);
            XML.AddTag("LastMaster", sLastInfo2);
            XML.Close();
            // Uses Query rather than TryQuery; an empty result is treated as failure.
            string sReturn = GlobalInfo.SYSPRO.Query("EDISCO", XML.XMLString);
            GlobalInfo.gblMessage.HideMessage();
            if (sReturn.Length == 0)
            {
                Window.mBox("Unable to Verify Order" + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString);
                return false;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.Load(new System.IO.StringReader(sReturn));
            }
            catch
            {
                Window.mBox("Unable to Verify Order" + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString);
                return false;
            }

            string sError = "Invalid Information Returned";

            XmlNode Node = null;
            foreach (XmlNode Doc in doc.ChildNodes)
            {
                Node = Doc;
                if (Node.Name == "CheckOrderReturn")
                {
                    XmlElement Child = null;
                    sError = string.Empty;
                    foreach (XmlNode ShipmentInfo in Node.ChildNodes)
                    {
                        Child = (XmlElement)ShipmentInfo;
                        switch (Child.Name)
                        {
                            case "Error":
                                sError = Child.InnerText;
                                break;
                            case "LastCustomer":
                                sLastInfo1 = Child.InnerText;
                                break;
                            case "LastMaster":
                                sLastInfo2 = Child.InnerText;
                                break;
                            case "CorrectedOrder":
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
            // The duplicate test compares the corrected order number against the Number keys that
            // ParseOrder registered.
            if (GlobalInfo.Status.FindByExtra(Item))
            {
                Window.mBox("Order already loaded");
                return false;
            }

            return true;
        }

        public eFieldType EntryType()
        {
            return EntryType(eEntryType.Unknown);
        }

        /// <summary>
        /// The argument is ignored; receipts always use job entry.
        /// </summary>
        public eFieldType EntryType(eEntryType NewEntryType)
        {
            return eFieldType.Job;
        }

        /// <summary>
        /// As an explicit interface implementation, this is reachable only through an
        /// IIndividualSystem reference, and it always returns false.
        /// </summary>
        bool IIndividualSystem.AlternatePost() { return false; }

        public bool Update { get; set; }
    }
}
