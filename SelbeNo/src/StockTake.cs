/*
 * Sets up the shared GlobalInfo state for a warehouse stock take and loads take data from the host
 * system. Settings assigns labels, item columns and sort order. Check trims and length-checks a
 * warehouse, rejects one already loaded and confirms it with an EDITCO query. RetrieveNew sends
 * one EDITCX CreateTake request per warehouse and reads the file name that comes back.
 * RetrieveAndLoad downloads that file to a temporary Take.xml, resets Items, Status and Options,
 * then hands each Take element to LoadDocument. LoadDocument fills Status and Options and passes
 * each Item to ParseItem, and the static StockCodes list collects the stock codes along the way.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace SelbeNo
{   
    public class StockTake : IIndividualSystem
    {
        /// <summary>
        /// Static, so it is shared by every StockTake instance. LoadDocument calls Init at the
        /// start of each take, ParseItem calls Add once per item, and LoadDocument calls Retrieve
        /// after all of that take's items are parsed.
        /// </summary>
        static StockCodeList StockCodes = new StockCodeList();

        public void Settings()
        {
            GlobalInfo.gblSystemNameLocal = "Visual Stock Take";

            GlobalInfo.gblName = "StockTake";
            GlobalInfo.gblSystem = "Take";
            GlobalInfo.gblNewInfo = "Warehouses";
            GlobalInfo.gblMsg = "Take";
            GlobalInfo.gblInfoName = "Warehouse";
            GlobalInfo.gblCheckComplete = true;
            GlobalInfo.gblDirection = GlobalInfo.Direction.PutAwayOrCount;

            // The columns and sort are reset first, so the stock-take assignments below replace
            // whatever the reset leaves.
            GlobalInfo.Items.ResetColumns();
            GlobalInfo.Items.ResetSort();

            // The extra, code and lot columns are set to -1. That value fails the "> 0" test this
            // file applies to the bin column elsewhere.
            GlobalInfo.Items.ExtraColumn = -1;
            
            GlobalInfo.Items.StockCodeColumn = GlobalInfo.Info.GetStockCodeColumn;
            GlobalInfo.Items.QuantityColumn = GlobalInfo.Info.GetQtyColumn;
            GlobalInfo.Items.BinColumn = GlobalInfo.Info.GetBinColumn;
            GlobalInfo.Items.WhseColumn = GlobalInfo.Info.GetWhseColumn;
            GlobalInfo.Items.DescColumn = GlobalInfo.Info.GetDescColumn;
            GlobalInfo.Items.CodeColumn = -1;
            GlobalInfo.Items.LotColumn = -1;

            GlobalInfo.Items.ItemColumn = GlobalInfo.Info.Columns;

            // The default sort is stock code first (0) and bin second (1). If the stock-take
            // "Sort" setting is exactly "Bin", the two are swapped so bin becomes 0. Any other
            // value, including "bin" in lower case, keeps the default.
            GlobalInfo.Items.StockCodeSort = 0;
            GlobalInfo.Items.BinSort = 1;

            if (GlobalInfo.Info.FindInfoString("Sort", string.Empty, gclsInfo.eProgram.eStockTake ) == "Bin")
            {
                GlobalInfo.Items.BinSort=0;
                GlobalInfo.Items.StockCodeSort = 1;
            }
        }

        
        /// <summary>
        /// The overload below runs its loop zero times for an empty list and returns true.
        /// </summary>
        public bool RetrieveNew()
        {
            // No warehouses are passed, so nothing is requested.
            return RetrieveNew(new List<string>());
        }

        /// <summary>
        /// Warehouses are handled in list order, and the loop stops at the first one that fails.
        /// Warehouses handled before the failure stay loaded and archived. The loop counts from 1
        /// and indexes with i - 1, so every element is visited once.
        /// </summary>
        public bool RetrieveNew(List<string> cNew)
        {
            for (int i = 1; i <= cNew.Count; i++)
            {
                if (!RetrieveOne(cNew[i - 1].ToString()))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Requests a take for one warehouse and returns true only if the reply names a file and
        /// RetrieveAndLoad loads it. Every failure path shows a message box and returns false.
        /// </summary>
        private bool RetrieveOne(string Item )
        {           
            bool bReturn = false;

            GlobalInfo.gblMessage.Message = "Requesting Warehouse - " + Item;
            GlobalInfo.gblMessage.ShowMessage();

            // CompanyID is assigned before the post, so the request goes to the company currently
            // configured in Info.
            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;

            gclsXML xdOut = new gclsXML();
            xdOut.Start("CreateTake");
            xdOut.AddHandheld();
            xdOut.AddTag("Warehouse", Item);
            // The Bins=Yes tag is added only when a bin column is configured with a positive
            // index.
            if (GlobalInfo.Info.GetBinColumn > 0)
            {
                xdOut.AddTag("Bins", "Yes");
            }

            xdOut.Close();

            // An empty reply string is treated as a failed post, and SYSPRO.ErrorString is shown.
            // The progress message is hidden on both the success and the failure path.
            string sRetXML = GlobalInfo.SYSPRO.Post("EDITCX", xdOut.XMLString);
            GlobalInfo.gblMessage.HideMessage();

            if (sRetXML.Length == 0)
            {
                Window.mBox("Error Creating Take" + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString);
                return bReturn;
            }

            XmlDocument XMLDoc = new XmlDocument();
            try
            {
                XMLDoc.Load(new StringReader(sRetXML));
            }
            catch (Exception e)
            {
                Window.mBox("Error Creating Take" + GlobalInfo.CrLf + e.Message);
                return bReturn;
            }
           
            // sError starts non-empty, so a reply without a CreateTakeReturn root counts as
            // invalid. It is cleared only when that root is found, and then set again only by an
            // Error child.
            string sError = "Invalid Information Returned";
            string sFile = string.Empty;

            XmlNode baseNode = null;
            foreach (XmlNode baseNode_loopVariable in XMLDoc.ChildNodes)
            {
                baseNode = baseNode_loopVariable;
                if (baseNode.Name == "CreateTakeReturn")
                {
                    XmlElement NodeData = null;
                    sError = string.Empty;

                    foreach (XmlElement NodeData_loopVariable in baseNode.ChildNodes)
                    {
                        NodeData = NodeData_loopVariable;

                        // If Error or File appears more than once, the last value read wins.
                        switch (NodeData.Name)
                        {
                            case "Error":
                                sError = NodeData.InnerText;
                                break;
                            case "File":
                                sFile = NodeData.InnerText;
                                break;
                        }
                    }

                }
            }

            // A returned error is checked before the file name, so an error blocks the load even
            // when a File value was also sent.
            if (sError.Length > 0)
            {
                Window.mBox(sError);
                return bReturn;
            }

            if (sFile.Length == 0)
            {
                Window.mBox("Take File Information Missing");
                return bReturn;
            }

            bReturn = RetrieveAndLoad(sFile);

            // The source file is archived only after a successful load. After a failed load it
            // stays where it was.
            if (bReturn == true)
            {
                gmdlUpdate.ArchiveFile(sFile, "Take", "Export", "Archiving...");
            }

            return bReturn;
        }
   
        public  bool RetrieveAndLoad(string XMLFile)
        {
            return RetrieveAndLoad(XMLFile, false);
        }

        /// <summary>
        /// The remote file is always copied to the same TempDir + "Take.xml" path, so each call
        /// overwrites the previous copy. A download or XML load failure returns false without a
        /// message.
        /// </summary>
        public  bool RetrieveAndLoad(string XMLFile, bool Update)
        {
            bool bReturn = false;
            bReturn = false;

            string sFile = null;
            sFile = gmdlMain.TempDir + "Take.xml";

            bool bResult = false;
            bResult = gmdlUpdate.RetrieveFile(sFile, XMLFile, "Retrieving...");

            if (!bResult)
            {
                return bReturn;
            }

            XmlDocument xDoc = new XmlDocument();
            try
            {
                xDoc.Load(sFile);
            }
            catch
            {
                return false;
            }

            // Items, Status and Options are reset once per file before any Take is parsed, so
            // nothing from an earlier load remains.
            GlobalInfo.Items.ResetNextItem();

            GlobalInfo.Status.Clear();
            GlobalInfo.Status.State = clsStatus.eState.eStateNew;

            GlobalInfo.Options.Clear();

            // Starting at true means a file that has no Take elements still returns true.
            bResult = true;

            XmlNode baseNode = null;
            foreach (XmlNode baseNode_loopVariable in xDoc.ChildNodes)
            {
                baseNode = baseNode_loopVariable;
                if (baseNode.Name == "Takes")
                {
                    XmlNode NodeData = null;
                    foreach (XmlNode NodeData_loopVariable in baseNode.ChildNodes)
                    {
                        NodeData = NodeData_loopVariable;
                        switch (NodeData.Name)
                        {
                            // bResult is reassigned for every Take, so the value returned is that
                            // of the last Take element. Status.AddIfNew runs only when
                            // LoadDocument succeeded.
                            case "Take":
                                bResult = LoadDocument(NodeData);
                                if (bResult == true)
                                    bResult = GlobalInfo.Status.AddIfNew();
                                break;
                        }
                    }
                     
                }
            }

            return bResult;
        }

        /// <summary>
        /// Reads one Take element and always returns true. Its Number attribute becomes Status.ID,
        /// and its Warehouse attribute becomes Status.Extra and is recorded through AddExtra.
        /// </summary>
        private static bool LoadDocument(XmlNode Take)
        {
            StockCodes.Init();

            XmlAttribute xAttribute = null;
            foreach (XmlAttribute xAttribute_loopVariable in Take.Attributes)
            {
                xAttribute = xAttribute_loopVariable;
                switch (xAttribute.Name)
                {
                    case "Number":
                        GlobalInfo.Status.ID = xAttribute.Value;
                        break;
                    case "Warehouse":
                        GlobalInfo.Status.Extra = xAttribute.Value;
                        GlobalInfo.Status.AddExtra(GlobalInfo.Status.Extra);
                        break;
                }
            }

            // Use values from Visual Stock Take in case a new one was scanned
            GlobalInfo.Options.ID = GlobalInfo.Status.ID;
            // Ask is set here, but it is replaced by Track at the end of this method whenever a
            // bin column is configured. The later assignment wins.
            if (GlobalInfo.Info.Bins == true)
            {
                GlobalInfo.Options.BinCapture = clsOptions.eCapture.Ask;
            }

            XmlNode NodeData = null;
            foreach (XmlNode NodeData_loopVariable in Take.ChildNodes)
            {
                NodeData = NodeData_loopVariable;
                switch (NodeData.Name)
                {
                    case "Company":
                        GlobalInfo.Status.Company = NodeData.InnerText;
                        break;
                    case "Item":
                        ParseItem(NodeData);
                        break;
                    // Any other element child goes to SetOption. Text, whitespace and comment
                    // nodes are skipped by the NodeType test.
                    default:
                        if (NodeData.NodeType == XmlNodeType.Element)
                            SetOption(NodeData);
                        break;
                }
            }

            if (GlobalInfo.Info.GetBinColumn > 0)
            {
                GlobalInfo.Options.BinCapture = clsOptions.eCapture.Track;
            }

            // Retrieve runs only after every Item in the take has been added to StockCodes.
            StockCodes.Retrieve();
            return true;
        }

        /// <summary>
        /// Only the ScanInterface attribute is read, and it may come from any unrecognised element.
        /// If several elements carry it, the last one processed sets the option.
        /// </summary>
        private static void SetOption(XmlNode Node)
        {
            XmlAttribute xAttribute = null;
            foreach (XmlAttribute xAttribute_loopVariable in Node.Attributes)
            {
                xAttribute = xAttribute_loopVariable;
                if (xAttribute.Name == "ScanInterface")
                {
                    GlobalInfo.Options.SetScanInterface(xAttribute.Value);
                }
            }
        }

        /// <summary>
        /// Builds one item in GlobalInfo.Items, then commits it with AddNew and adds it to
        /// StockCodes. ID and Warehouse are given defaults from Status first, and a Warehouse child
        /// can override the default.
        /// </summary>
        private static void ParseItem(XmlNode Item)
        {
            GlobalInfo.Items.Clear();

            GlobalInfo.Items.ID = GlobalInfo.Status.ID;
            GlobalInfo.Items.Warehouse = GlobalInfo.Status.Extra;
            XmlNode NodeData = null;
            foreach (XmlNode NodeData_loopVariable in Item)
            {
                NodeData = NodeData_loopVariable;
                switch (NodeData.Name)
                {
                    case "StockCode":
                        GlobalInfo.Items.StockCode = NodeData.InnerText;
                        break;
                    case "Warehouse":
                        // When an item names a different warehouse, Status.Extra switches to it
                        // and it is recorded. For example, if the take attribute is "A" and an
                        // item says "B", Extra becomes "B", and a later item with no Warehouse
                        // child also gets "B".
                        GlobalInfo.Items.Warehouse = NodeData.InnerText;
                        // checked for multiple warehouses per file
                        if (GlobalInfo.Items.Warehouse != GlobalInfo.Status.Extra)
                        {
                            GlobalInfo.Status.Extra = NodeData.InnerText;
                            GlobalInfo.Status.AddExtra(GlobalInfo.Status.Extra);
                        }
                        break;
                    case "Description":
                        GlobalInfo.Items.Description = NodeData.InnerText;
                        break;
                    case "UOM":
                        GlobalInfo.Items.UOM = NodeData.InnerText;
                        break;
                    case "Bin":
                        GlobalInfo.Items.Bin = NodeData.InnerText;
                        break;
                    case "Quantity":
                        // The invariant culture makes a period the decimal separator whatever the
                        // device locale is. Text that is not numeric throws a FormatException, and
                        // this method does not catch it.
                        GlobalInfo.Items.Expected = Convert.ToDecimal(NodeData.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    // Only the presence of the Lots element counts, not its text. One such item
                    // turns lot capture on in the take's Options.
                    case "Lots":
                        GlobalInfo.Options.LotCapture = clsOptions.eLots.Yes;
                        GlobalInfo.Items.Lots = gclsInfo.eYesNo.Yes;
                        break;
                    case "Bins":
                        GlobalInfo.Items.Bins = gclsInfo.eYesNo.Yes;
                        break;
                    case "Serials":
                        GlobalInfo.Items.SetSerials(NodeData.InnerText);
                        GlobalInfo.Options.SerialCapture = clsOptions.eSerials.Yes;
                        break;
                    case "Decimals":
                        // Unlike Quantity, Decimals is parsed with the current culture.
                        GlobalInfo.Items.Decimals = Convert.ToInt32(NodeData.InnerText);
                        break;

                }
            }

            // The item is committed before StockCodes.Add, in the same order for every item.
            GlobalInfo.Items.AddNew();
            StockCodes.Add();
        }

        /// <summary>
        /// Item is trimmed through ref, so the caller gets the trimmed value back. For example, "
        /// WH1 " becomes "WH1" and passes when WarehouseLength is at least 3. A value made only of
        /// spaces trims to length 0 and fails.
        /// </summary>
        public bool Validate(ref string Item)
        {
            Item = Item.Trim();
            if ((Item.Length < 1) || (Item.Length > GlobalInfo.Info.WarehouseLength))
            {
                Window.mBox("Invalid Warehouse");
                return false;
            }

            return true;
        }

         /// <summary>
         /// Returns false and shows a message on a bad format, on a warehouse already recorded in
         /// Status, on an empty or unparsable EDITCO reply, or on a returned error.
         /// </summary>
         public bool Check(ref string Warehouse, bool ClearLast)
         {
            if (!Validate(ref Warehouse))
                return false;
        
            if (GlobalInfo.Status.FindByExtra(Warehouse))
            {
                Window.mBox("Warehouse already loaded");
                return false;
            }

            GlobalInfo.gblMessage.ShowMessage("Checking Warehouse" );

            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;
            gclsXML gclsXML = new gclsXML("WarehouseCheck");

            gclsXML.AddTag("Warehouse", Warehouse);
            gclsXML.Close();

            string sResult = GlobalInfo.SYSPRO.TryQuery("EDITCO", gclsXML.XMLString);
            GlobalInfo.gblMessage.HideMessage();

            if (sResult.Length == 0)
            {
                Window.mBox("Unable to Verify Warehouse" + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString);
                return false;
            }

            XmlDocument XMLDoc = new XmlDocument();
            try
            {
                XMLDoc.Load(new StringReader(sResult));
            }
            catch (Exception e)
            {
                Window.mBox("Unable to Verify Warehouse" + GlobalInfo.CrLf + e.Message);
                return false;
            }
      
            // As in RetrieveOne, a reply without a WarehouseCheckReturn root is treated as
            // invalid.
            string sError = "Invalid Information Returned";

            XmlNode BaseNode = null;
            foreach (XmlNode BaseNode_loopVariable in XMLDoc.ChildNodes)
            {
                BaseNode = BaseNode_loopVariable;
                if (BaseNode.Name == "WarehouseCheckReturn")
                {
                    XmlElement NodeData = null;
                    sError = string.Empty;
                    foreach (XmlElement NodeData_loopVariable in BaseNode.ChildNodes)
                    {
                        NodeData = NodeData_loopVariable;
                        switch (NodeData.Name)
                        {
                            case "Error":
                                sError = NodeData.InnerText;
                                break;
                            case "CorrectedWarehouse":
                                // A corrected warehouse replaces the caller's value through ref.
                                // This happens even when the same reply also carries an Error, in
                                // which case the method still returns false.
                                Warehouse = NodeData.InnerText;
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

        public eFieldType EntryType()
        {
            return EntryType(eEntryType.Unknown);
        }

        /// <summary>
        /// Returns Warehouse whatever entry type is passed.
        /// </summary>
        public eFieldType EntryType(eEntryType NewEntryType)
        {
            return eFieldType.Warehouse;
        }

        bool IIndividualSystem.AlternatePost()
        {
            return false;
        }
        public bool Update
        {
            get;
            set;
        }
    }
}
