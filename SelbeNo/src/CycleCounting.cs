/*
 * Runs cycle counting of warehouses. Settings configures the shared GlobalInfo columns and sort
 * order, and Check validates a warehouse with the server before it is used. RetrieveNew asks the
 * server to create a take for each given warehouse. Each created take file is copied locally by
 * RetrieveAndLoad, parsed take by take into GlobalInfo.Status, Options and Items, and archived
 * once loaded. The static StockCodes list is reset, filled item by item and retrieved within each
 * take. Failures are shown in message boxes and reported by returning false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace SelbeNo
{
    public class CycleCounting : IIndividualSystem
    {
        public void Settings()
        {
            GlobalInfo.gblSystemNameLocal = "Visual Cycle Counting";
            GlobalInfo.gblName = "CycleCounting";
            GlobalInfo.gblSystem = "Take";
            GlobalInfo.gblNewInfo = "Warehouses";
            GlobalInfo.gblMsg = "Take";
            GlobalInfo.gblInfoName = "Warehouse";
            GlobalInfo.gblCheckComplete = true;
            GlobalInfo.gblDirection = GlobalInfo.Direction.PutAwayOrCount;
            GlobalInfo.Items.ResetColumns();
            GlobalInfo.Items.ResetSort();
            GlobalInfo.Items.ExtraColumn = -1;
            // Stock code, quantity, bin, warehouse and description positions come from the
            // configured info. The extra, code and lot columns are set to -1. The item column is
            // placed at Info.Columns, after all configured columns.
            GlobalInfo.Items.StockCodeColumn = GlobalInfo.Info.GetStockCodeColumn;
            GlobalInfo.Items.QuantityColumn = GlobalInfo.Info.GetQtyColumn;
            GlobalInfo.Items.BinColumn = GlobalInfo.Info.GetBinColumn;
            GlobalInfo.Items.WhseColumn = GlobalInfo.Info.GetWhseColumn;
            GlobalInfo.Items.DescColumn = GlobalInfo.Info.GetDescColumn;
            GlobalInfo.Items.CodeColumn = -1;
            GlobalInfo.Items.LotColumn = -1;
            GlobalInfo.Items.ItemColumn = GlobalInfo.Info.Columns;
            // Stock code is the primary sort and bin the secondary. If the cycle counting Sort
            // setting is exactly "Bin", the two are swapped, giving BinSort 0 and StockCodeSort 1.
            GlobalInfo.Items.StockCodeSort = 0;
            GlobalInfo.Items.BinSort = 1;
            if (GlobalInfo.Info.FindInfoString("Sort", string.Empty, gclsInfo.eProgram.eCycleCounting) == "Bin")
            {
                GlobalInfo.Items.BinSort = 0;
                GlobalInfo.Items.StockCodeSort = 1;
            }
        }

        public bool RetrieveNew()
        {
            return RetrieveNew(new List<string>());
        }

        /// <summary>
        /// Requires a non-null list; the parameterless overload passes an empty list.
        /// Stops at the first warehouse that fails, leaving earlier ones loaded.
        /// </summary>
        public bool RetrieveNew(List<string> cNew)
        {
            // The counter runs from 1 and indexes with i - 1, so a list of three warehouses reads
            // elements 0, 1 and 2 in order; an empty list returns true without contacting the
            // server.
            for (int i = 1; i <= cNew.Count; i++)
            {
                if (RetrieveOne(cNew[i - 1].ToString()) == false)
                {
                    return (false);
                }
            }
            return (true);

        }

        /// <summary>
        /// Requests one take for a warehouse, reads the returned file name from the reply and loads
        /// that file. It returns false with a message box at the first step that fails.
        /// </summary>
        private bool RetrieveOne(string Item)
        {
            bool bOK = false;

            GlobalInfo.gblMessage.Message = "Requesting Warehouse - " + Item;
            GlobalInfo.gblMessage.ShowMessage();

            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;
            var sXML = new gclsXML();
            sXML.Start("CreateTake");
            sXML.AddHandheld();
            sXML.AddTag("Warehouse", Item);
            // Bins are requested only when the bin column index is greater than zero, so a bin
            // column at index 0 does not add the tag.
            if (GlobalInfo.Info.GetBinColumn > 0)
            {
                sXML.AddTag("Bins", "Yes");
            }
            sXML.Close();
            string sRet = GlobalInfo.SYSPRO.Post("EDITCX", sXML.XMLString);

            GlobalInfo.gblMessage.HideMessage();

            // An empty reply counts as a failed post, and the posting object's error text is
            // shown.
            if (sRet.Length == 0)
            {
                Window.mBox("Error Creating Take" + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString);
                return (bOK);
            }

            var xml_doc = new XmlDocument();
            // With no resolver, external resources referenced by the reply are not fetched while
            // it is loaded.
            xml_doc.XmlResolver = null;
            try
            {
                xml_doc.Load(new StringReader(sRet));
            }
            catch (Exception e)
            {
                Window.mBox("Error Creating Take" + GlobalInfo.CrLf + e.Message);
                return (bOK);
            }

            // The error keeps this default unless a CreateTakeReturn element is found, so a reply
            // with any other root is reported as invalid.
            string sError = "Invalid Information Returned";
            string sXMLFile = string.Empty;
            XmlNode xml_node = null;

            foreach (XmlNode _xml_node in xml_doc.ChildNodes)
            {
                xml_node = _xml_node;
                if (xml_node.Name == "CreateTakeReturn")
                {
                    XmlElement EL_node = null;
                    sError = string.Empty;
                    foreach (XmlNode _EL_node in xml_node.ChildNodes)
                    {
                        EL_node = (XmlElement)_EL_node;
                        switch (EL_node.Name)
                        {
                            case "Error":
                                {
                                    sError = EL_node.InnerText;
                                    break;
                                }
                            case "File":
                                {
                                    sXMLFile = EL_node.InnerText;
                                    break;
                                }
                        }
                    }
                }
            }

            // An Error element takes precedence: even if a File element was also returned, nothing
            // is loaded.
            if (sError.Length > 0)
            {
                Window.mBox(sError);
                return (bOK);
            }

            if (sXMLFile.Length == 0)
            {
                Window.mBox("Take File Information Missing");
                return (bOK);
            }


            // The server file is archived only after it has loaded successfully, so a failed load
            // leaves it unarchived.
            bOK = RetrieveAndLoad(sXMLFile);
            if (bOK)
                gmdlUpdate.ArchiveFile(sXMLFile, "Take", "Export", "Archiving...");
            return (bOK);
        }

        public bool RetrieveAndLoad(string XMLFile)
        {
            return RetrieveAndLoad(XMLFile, (false));
        }

        /// <summary>
        /// The Update flag is not read. The server file is copied to a fixed name in the temporary
        /// directory, so each load overwrites the previous local copy.
        /// </summary>
        public bool RetrieveAndLoad(string XMLFile, bool Update)
        {
            bool bOK = false;
            bOK = false;
            string dir_file_name = null;
            dir_file_name = gmdlMain.TempDir + "Take.xml";
            bool bret = false;
            bret = gmdlUpdate.RetrieveFile(dir_file_name, XMLFile, "Retrieving...");
            if (!bret)
            {
                return (bOK);
            }

            var xml_doc = new XmlDocument();
            xml_doc.XmlResolver = null;

            try
            {
                xml_doc.Load(dir_file_name);
            }
            catch
            {
                // A file that cannot be parsed makes this method return false without showing a
                // message of its own.
                return false;
            }

            // Item cursor, status and options are reset before parsing so the file starts a fresh
            // take; the new state is set after Status.Clear.
            GlobalInfo.Items.ResetNextItem();

            GlobalInfo.Status.Clear();

            GlobalInfo.Status.State = clsStatus.eState.eStateNew;
            GlobalInfo.Options.Clear();

            // bOK2 is overwritten for each Take, so the result reflects the last Take processed. A
            // file with no Take elements returns true.
            bool bOK2 = true;
            XmlNode xml_node = null;
            foreach (XmlNode _xml_node in xml_doc.ChildNodes)
            {
                xml_node = _xml_node;
                if (xml_node.Name == "Takes")
                {
                    XmlNode child_node = null;
                    foreach (XmlNode _child_node in xml_node.ChildNodes)
                    {
                        child_node = _child_node;
                        if (child_node.Name == "Take")
                        {
                            bOK2 = LoadDocument(child_node);
                            if (bOK2 == true)
                            {
                                bOK2 = GlobalInfo.Status.AddIfNew();
                            }
                        }
                    }
                }
            }
            return bOK2;
        }

        /// <summary>
        /// Loads one Take element. Attributes set the take number and warehouse, and child elements
        /// fill the company, the items and the scan options. It always returns true, though a
        /// malformed Quantity or Decimals value in an item throws from ParseItem.
        /// </summary>
        private static bool LoadDocument(XmlNode Take)
        {
            // StockCodes is reset here, extended by each ParseItem call and retrieved at the end,
            // so these three steps must stay in this order within a take.
            StockCodes.Init();
            XmlAttribute xml_attrib = null;
            foreach (XmlAttribute _xml_attrib in Take.Attributes)
            {
                xml_attrib = _xml_attrib;
                switch (xml_attrib.Name)
                {
                    case "Number":
                        {
                            GlobalInfo.Status.ID = xml_attrib.Value;
                            break;
                        }
                    case "Warehouse":
                        {
                            GlobalInfo.Status.Extra = xml_attrib.Value;
                            GlobalInfo.Status.AddExtra(GlobalInfo.Status.Extra);
                            break;
                        }
                }
            }
            // Copied after the attribute loop so the options carry the take Number just read.
            GlobalInfo.Options.ID = GlobalInfo.Status.ID;

            // Bin capture starts as Ask when bins are enabled. The test after the child loop
            // overrides it with Track whenever the bin column index is above zero, so Track wins
            // when both hold.
            if (GlobalInfo.Info.Bins)
            {
                GlobalInfo.Options.BinCapture = clsOptions.eCapture.Ask;
            }


            XmlNode xml_node = null;
            foreach (XmlNode _xml_node in Take.ChildNodes)
            {
                xml_node = _xml_node;
                switch (xml_node.Name)
                {
                    case "Company":
                        {
                            GlobalInfo.Status.Company = xml_node.InnerText;
                            break;
                        }
                    case "Item":
                        {
                            ParseItem(xml_node);
                            break;
                        }
                    default:
                        {
                            // Only elements carry attributes. Text, comment and other node types
                            // are skipped, so SetOption never sees a null Attributes collection.
                            if (xml_node.NodeType == XmlNodeType.Element)
                            {
                                SetOption(xml_node);
                            }
                            break;
                        }
                }
            }
            if (GlobalInfo.Info.GetBinColumn > 0)
            {
                GlobalInfo.Options.BinCapture = clsOptions.eCapture.Track;
            }
            StockCodes.Retrieve();
            return true;
        }

        /// <summary>
        /// Only the ScanInterface attribute is used; an element without it changes nothing.
        /// </summary>
        private static void SetOption(XmlNode Node)
        {
            XmlAttribute xml_attrib = null;
            foreach (XmlAttribute _xml_attrib in Node.Attributes)
            {
                xml_attrib = _xml_attrib;
                if (xml_attrib.Name == "ScanInterface")
                {
                    GlobalInfo.Options.SetScanInterface(xml_attrib.Value);
                }
            }
        }

        /// <summary>
        /// Builds one item. It takes the take ID and current warehouse from the status as defaults,
        /// overwrites them from child elements, then adds the item and its stock code.
        /// </summary>
        private static void ParseItem(XmlNode Item)
        {
            GlobalInfo.Items.Clear();

            GlobalInfo.Items.ID = GlobalInfo.Status.ID;
            GlobalInfo.Items.Warehouse = GlobalInfo.Status.Extra;
            XmlNode xml_node = null;
            foreach (XmlNode _xml_node in Item)
            {
                xml_node = _xml_node;
                switch (xml_node.Name)
                {
                    case "StockCode":
                        {
                            GlobalInfo.Items.StockCode = xml_node.InnerText;
                            break;
                        }
                    case "Warehouse":
                        {
                            GlobalInfo.Items.Warehouse = xml_node.InnerText;
                            // A warehouse different from the current one becomes the current
                            // warehouse and is added to the extras, so later items inherit it. For
                            // example, in a take on A, an item in B makes the next item without a
                            // Warehouse element default to B.
                            if (GlobalInfo.Items.Warehouse != GlobalInfo.Status.Extra)
                            {
                                GlobalInfo.Status.Extra = xml_node.InnerText;
                                GlobalInfo.Status.AddExtra(GlobalInfo.Status.Extra);
                            }
                            break;
                        }
                    case "Description":
                        {
                            GlobalInfo.Items.Description = xml_node.InnerText;
                            break;
                        }
                    case "UOM":
                        {
                            GlobalInfo.Items.UOM = xml_node.InnerText;
                            break;
                        }
                    case "Bin":
                        {
                            GlobalInfo.Items.Bin = xml_node.InnerText;
                            break;
                        }
                    case "Quantity":
                        {
                            // Parsed with the invariant culture, so "12.5" reads as 12.5 whatever
                            // the device locale; non-numeric text throws.
                            GlobalInfo.Items.Expected = Convert.ToDecimal(xml_node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        }
                    case "Lots":
                        {
                            // The presence of a Lots element, not its text, turns on lot capture
                            // for the whole take and marks the item.
                            GlobalInfo.Options.LotCapture = clsOptions.eLots.Yes;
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
                            GlobalInfo.Items.SetSerials(xml_node.InnerText);
                            GlobalInfo.Options.SerialCapture = clsOptions.eSerials.Yes;
                            break;
                        }
                    case "Decimals":
                        {
                            // Parsed with the current culture; text that is not an integer throws
                            // FormatException.
                            GlobalInfo.Items.Decimals = Convert.ToInt32(xml_node.InnerText);
                            break;
                        }
                }
            }
            GlobalInfo.Items.AddNew();
            StockCodes.Add();
        }

        /// <summary>
        /// Trims the entry in place and accepts 1 to WarehouseLength characters. With a length of
        /// 2, "  AB " becomes "AB" and passes, while "ABC" fails.
        /// </summary>
        public bool Validate(ref string Item)
        {
            Item = Item.Trim();
            if (Item.Length < 1 | Item.Length > GlobalInfo.Info.WarehouseLength)
            {
                Window.mBox("Invalid Warehouse");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks a warehouse in three stages: a local length check, rejection of one already
        /// loaded into the status, then a server WarehouseCheck query. On success the ref argument
        /// holds the trimmed value, or the server's CorrectedWarehouse if one was returned.
        /// </summary>
        public bool Check(ref string Warehouse, bool ClearLast)
        {
            if (!Validate(ref Warehouse))
            {
                return false;
            }

            if (GlobalInfo.Status.FindByExtra(Warehouse))
            {
                Window.mBox("Warehouse already loaded");
                return false;
            }

            GlobalInfo.gblMessage.ShowMessage("Checking Warehouse");

            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;
            var sXML = new gclsXML("WarehouseCheck");
            sXML.AddTag("Warehouse", Warehouse);
            sXML.Close();
            string sRet = GlobalInfo.SYSPRO.TryQuery("EDITCO", sXML.XMLString);

            GlobalInfo.gblMessage.HideMessage();

            if (sRet.Length == 0)
            {
                Window.mBox("Unable to Verify Warehouse" + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString);
                return false;
            }

            var xml_doc = new XmlDocument();
            xml_doc.XmlResolver = null;
            try
            {
                xml_doc.Load(new StringReader(sRet));
            }
            catch (Exception e)
            {
                Window.mBox("Unable to Verify Warehouse" + GlobalInfo.CrLf + e.Message);
                return false;
            }

            // As in RetrieveOne, the error keeps this default unless a WarehouseCheckReturn
            // element is present, and any Error element fails the check.
            string sError = "Invalid Information Returned";
            XmlNode xml_node = null;

            foreach (XmlNode _xml_node in xml_doc.ChildNodes)
            {
                xml_node = _xml_node;
                if (xml_node.Name == "WarehouseCheckReturn")
                {
                    XmlElement EL_node = null;
                    sError = string.Empty;
                    foreach (XmlNode _EL_node in xml_node.ChildNodes)
                    {
                        EL_node = (XmlElement)_EL_node;
                        switch (EL_node.Name)
                        {
                            case "Error":
                                {
                                    sError = EL_node.InnerText;
                                    break;
                                }
                            case "CorrectedWarehouse":
                                {
                                    // Written back through the ref argument, so the caller
                                    // receives the server's form of the warehouse.
                                    Warehouse = EL_node.InnerText;
                                    break;
                                }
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

        public eFieldType EntryType(eEntryType NewEntryType)
        {
            return eFieldType.Warehouse;
        }

        bool IIndividualSystem.AlternatePost()
        {
            return false;
        }

        public bool Update { get; set; } = false;
        /// <summary>
        /// Static, so one list is shared by all CycleCounting instances and by the static
        /// LoadDocument and ParseItem.
        /// </summary>
        private static StockCodeList StockCodes = new StockCodeList();
    }
}
