/*
 * Keeps a local stock-code lookup table in step with SYSPRO by sending EDIQSL queries and writing
 * each returned stock item into GlobalInfo.StockLookup, plus any scan code into GlobalInfo.Codes.
 * A full update loops RetrieveCodes then ImportCodes page by page. The static fields carry the
 * paging cursor, the raw reply, the end flag, the error text and the server time between those two
 * calls. RetrieveCodes must always run before ImportCodes, because ImportCodes parses whatever
 * reply is held in XMLReturn. RetrieveOneCode and RetrieveMultipleCodes reuse the same path for
 * named codes, without paging or rebuilding the table.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace SelbeNo
{
    static class gmdlStockCodes
    {
        /// <summary>
        /// Paging cursor sent as StartAfter. While it is empty, a batch import drops and recreates
        /// the table. Each page's LastKey replaces it, and ImportCodes persists it so an
        /// interrupted run can resume.
        /// </summary>
        private static string StartAfter = string.Empty;
        /// <summary>
        /// Second part of the cursor. It is reset at the start of each update and then replaced by
        /// each page's LastStock.
        /// </summary>
        private static string StartAfterStock;
        /// <summary>
        /// Stays null until CheckStatic loads it; the value "Disable" switches every stock-code
        /// function off.
        /// </summary>
        private static string static_RetrieveCodes_Filter;
        private static string static_RetrieveCodes_FilterValue;
        private static bool static_RetrieveCodes_bLong;
        /// <summary>
        /// Only used when specific codes are requested; it adds CheckScanCodes after each StockCode
        /// tag.
        /// </summary>
        private static bool static_RetrieveCodes_ScanCodes;
        /// <summary>
        /// Raw reply of the last TryQuery. It is cleared before each query, so a query that throws
        /// leaves it empty.
        /// </summary>
        private static string XMLReturn;
        /// <summary>
        /// True when a previous update time exists. It sends Update=Yes so only changed records
        /// return, and makes AddOneCode call Replace instead of Add. Single-code retrieval does not
        /// set it, so it reuses the value left by the last UpdateStockCodes run.
        /// </summary>
        private static bool Update = false;
        /// <summary>
        /// Ends the page loop. It is set from the reply's AtEnd element or by any failed retrieve
        /// or import.
        /// </summary>
        private static bool AtEnd;
        /// <summary>
        /// Empty means success. ImportCodes presets it to a failure text and clears it only when
        /// the reply has the expected root.
        /// </summary>
        private static string ErrMsg;
        /// <summary>
        /// Filled from each page's ServerDate and ServerTime, then combined by StringToDate into
        /// the recorded update time.
        /// </summary>
        private static string ServerDate = string.Empty;
        private static string ServerTime = string.Empty;

        /// <summary>
        /// Determine if Stock Codes are even Enabled
        /// </summary>
        public static bool Enabled()
        {
            // Loads the filter first; without this a null filter would compare unequal to
            // "Disable" and report enabled.
            CheckStatic();

            return static_RetrieveCodes_Filter != "Disable";
        } // Enabled()

        /// <summary>
        /// Update the Stock Code Look Up Table
        /// </summary>
        public static void UpdateStockCodes()
        {
            CheckStatic();

            if (static_RetrieveCodes_Filter == "Disable")  // Don't do this function as codes are disabled on this Handheld
                return;

            // LastKey is saved after every batch page, so a run that stopped part way continues
            // after the last key it imported.
            StartAfter = GlobalInfo.Info.FindInfoString("StockCodes", "LastKey", gclsInfo.eProgram.eUniversal);
            StartAfterStock = string.Empty;
            // A stored update time selects an incremental update; no stored time means a full
            // refresh.
            string LastUpdate = GlobalInfo.Info.FindInfoString("Updated", "StockCodes");
            Update = false;
            if (!string.IsNullOrEmpty(LastUpdate))
            {
                Update = true;
                try
                {
                    // A stored time is formatted as year, month, day, hour and minute followed by
                    // four zeros, giving a 16-character cursor. If the stored time cannot be
                    // parsed, the catch falls back to a full refresh with an empty cursor.
                    if (string.IsNullOrEmpty(StartAfter))  // In case something really bad happened, we will put a valid time on the search
                        StartAfter = Convert.ToDateTime(LastUpdate).ToString("yyyyMMddHHmm0000");
                }
                catch
                {
                    Update = false;
                    StartAfter = string.Empty;
                }
            } // if (!string.IsNullOrEmpty(LastUpdate))

            AtEnd = false;
            ErrMsg = string.Empty;

            // Keeps the SYSPRO session open across the many page queries; it is switched off again
            // after the loop.
            GlobalInfo.SYSPRO.StayConnected = true;
            // Records whether a transaction actually began, so the finally block only turns off a
            // transaction that was turned on.
            bool TransactionStarted = false;

            try
            {
                // The DeleteAll has to be inside a transaction so that if it bombs, we can do a rollback
                TransactionStarted = GlobalInfo.StockLookup.SetTransactionOn(true);

                // Each pass requests one page of at most 500 rows and imports it. The loop stops
                // when the server answers AtEnd=Yes, a query returns nothing, or a page fails to
                // import.
                while (!AtEnd)
                {
                    gmdlUtility.ResetIdleTimer();
                    if (!RetrieveCodes())
                        AtEnd = true;

                    else
                    {
                        // An exception from one page ends the loop and is reported as the error.
                        try
                        {
                            if (!ImportCodes(false))
                                AtEnd = true;
                        } // try
                        catch (Exception ex)
                        {
                            ErrMsg = ex.Message;
                            AtEnd = true;
                        }
                    } // else if (!RetrieveCodes())
                } // while
            } // try
            catch (Exception ex)
            {
                // Exceptions from RetrieveCodes or from starting the transaction are only shown in
                // a message box; the loop does not run again.
                Window.mBox(ex.Message);
            }
            finally
            {
                // Runs on both normal and exceptional exit, so the lookup table is never left in
                // transaction mode.
                if (TransactionStarted)
                    GlobalInfo.StockLookup.SetTransactionOn(false);
            }

            GlobalInfo.gblMessage.HideMessage();
            GlobalInfo.SYSPRO.StayConnected = false;

            // ErrMsg is empty only when the last page parsed as InventoryListQuery without an
            // ErrorMessage element; a page that failed to load as XML sets it and counts as a
            // failure here.
            if (string.IsNullOrEmpty(ErrMsg))  // This really doesn't work because some exception could kill things
            {
                // The server time of the last page becomes the stored update time, which the next
                // run reads as LastUpdate to ask only for changes.
                GlobalInfo.Info.Updated("StockCodes", GlobalInfo.Info.StringToDate(ServerDate, ServerTime).Value);
                if (!Update)  // If we weren't updating, then we did a full refresh and should blank the lastkey to save space
                    GlobalInfo.Info.SaveInfo("StockCodes", gclsInfo.eProgram.eUniversal, "LastKey", string.Empty, true);
            }
            else
                Window.mBoxError(ErrMsg, "Stock Code Import");

            // Runs whether the import succeeded or failed.
            GlobalInfo.StockLookup.Count();
        } // UpdateStockCodes()

        /// <summary>
        /// Import Codes from XML File
        /// </summary>
        /// <param name="SingleCode">Update a single code</param>
        public static bool ImportCodes(bool SingleCode)
        {
            // The progress message appears only for batch pages; single-code lookups leave the
            // current screen alone.
            if (!SingleCode)
            {
                GlobalInfo.gblMessage.Message = "Importing Stock Codes";
                GlobalInfo.gblMessage.ShowMessage();
                Application.DoEvents();
            } // if (!SingleCode)

            var CodesDoc = new XmlDocument();
            try
            {
                // If the reply is not valid XML, the method returns false before hiding the
                // message or saving LastKey.
                CodesDoc.Load(new System.IO.StringReader(XMLReturn));
            } // try
            catch (System.Exception ex)
            {
                gmdlUtility.WriteDebug("ImportCodes", ex.Message);
                ErrMsg = "Invalid Information Returned";
                return false;
            } // catch

            // Presumes failure: a well-formed reply whose root is not InventoryListQuery still
            // returns false.
            ErrMsg = "Invalid Information Returned";
            // our XML file doesn't have any namespaces so we will just check element names
            if (CodesDoc != null)
            {
                // Document children can include the XML declaration; only the InventoryListQuery
                // element is read.
                foreach (XmlNode InventoryList in CodesDoc.ChildNodes)
                {
                    if (InventoryList != null)
                        if (InventoryList.Name == "InventoryListQuery")
                        {
                            XmlElement StockCode = null;
                            ErrMsg = string.Empty;  // Since we got an XML file back, no reason we shouldn't be able to import the code

                            // If this is the first call, drop and reload
                            if (!SingleCode && string.IsNullOrEmpty(StartAfter))
                            {
                                // Only the first page of a full refresh rebuilds the table. Later
                                // pages have a cursor from LastKey and append rows. A failed drop
                                // stops the import and leaves the message for UpdateStockCodes to
                                // hide.
                                if (GlobalInfo.StockLookup.DropTable())
                                    GlobalInfo.StockLookup.CreateTable();
                                else
                                {
                                    ErrMsg = "Unable to drop Stock Code table";
                                    return false;
                                }
                            } // if (string.IsNullOrEmpty(StartAfter))
                            foreach (XmlNode Info in InventoryList.ChildNodes)
                            {
                                // A non-element child, such as text or a comment, makes this cast
                                // throw; UpdateStockCodes reports that as the page error.
                                StockCode = (XmlElement)Info;
                                if (StockCode != null)
                                    switch (StockCode.Name)
                                    {
                                        // Each item is written as soon as it is read, and DoEvents
                                        // lets the form repaint during long pages.
                                        case "StockItem":
                                            AddOneCode(StockCode);
                                            Application.DoEvents();
                                            break;
                                        // The server's error makes the method return false. Items
                                        // earlier in the same page have already been written.
                                        case "ErrorMessage":
                                            ErrMsg = StockCode.InnerText;
                                            break;
                                        // Advances the cursor for the next request and is saved
                                        // below.
                                        case "LastKey":
                                            StartAfter = StockCode.InnerText;
                                            break;
                                        case "LastStock":
                                            StartAfterStock = StockCode.InnerText;
                                            break;
                                        case "ServerDate":
                                            ServerDate = StockCode.InnerText;
                                            break;
                                        case "ServerTime":
                                            ServerTime = StockCode.InnerText;
                                            break;
                                        // Only the exact text "Yes" ends paging; any other text
                                        // sets the flag false.
                                        case "AtEnd":
                                            AtEnd = StockCode.InnerText == "Yes";
                                            break;
                                    } // switch
                            } // foreach
                        } // if (InventoryList.Name == "InventoryListQuery")
                } // foreach
            } // if (CodesDoc != null)
            if (!SingleCode)
            {
                GlobalInfo.gblMessage.HideMessage();
                // The cursor is saved even when the page reported an error, so a retry resumes
                // from the last key received.
                GlobalInfo.Info.SaveInfo("StockCodes", gclsInfo.eProgram.eUniversal, "LastKey", StartAfter, true);
            }
            return string.IsNullOrEmpty(ErrMsg);
        } // ImportCodes()

        /// <summary>
        /// Retrieve a single stock code
        /// </summary>
        /// <param name="StockCode">Stock Code to retrieve</param>
        /// <returns>Success</returns>
        public static bool RetrieveOneCode(string StockCode)
        {
            // Wraps the code in a one-item list so it follows the same path as several codes.
            return RetrieveMultipleCodes(new List<string>{StockCode});
        } // RetrieveOneCode(string StockCode)

        /// <summary>
        /// Retrieve a list of stock codes
        /// </summary>
        /// <param name="StockCodes">Stock Codes to retrieve</param>
        /// <returns>Success</returns>
        public static bool RetrieveMultipleCodes(List<string> StockCodes)
        {
            // The && means ImportCodes runs only when the query returned a reply. SingleCode=true
            // skips the table drop, the progress message and the LastKey save.
            return RetrieveCodes(StockCodes) && ImportCodes(true);
        } // RetrieveMultipleCodes(List<string> StockCodes)

        /// <summary>
        /// Retrieve stock codes from SYSPRO
        /// </summary>
        private static bool RetrieveCodes()
        {
            // A null list selects batch paging with the cursor, row limit and filter.
            return RetrieveCodes(null);
        } // RetrieveCodes()


        /// <summary>
        /// Retrieve stock codes from SYSPRO that match the StockCodes list, if StockCodes is null, return all stock codes
        /// </summary>
        /// <param name="StockCodes">Stock codes to check, null for all</param>
        /// <returns>Success</returns>
        private static bool RetrieveCodes(List<string> StockCodes)
        {
            CheckStatic();

            if (StockCodes != null)
                GlobalInfo.gblMessage.Message = "Checking Stock Code";
            else if (!string.IsNullOrEmpty(StartAfter))
            {
                // When a run is resuming or continuing, the current cursor is shown as the first
                // message line to mark progress.
                GlobalInfo.gblMessage.Message = StartAfter;
                GlobalInfo.gblMessage.Message2 = "Requesting Stock Codes";
            }
            else
                GlobalInfo.gblMessage.Message = "Requesting Stock Codes";

            GlobalInfo.gblMessage.ShowMessage();

            // The company is set before every query so it follows the current Info.Company.
            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;
            string update = Update ? "Yes" : "No";
            var xml = new gclsXML();
            xml.Start();
            xml.AddHandheld();

            if (StockCodes != null)
            {
                // One StockCode tag is added per code. With scan codes enabled, a CheckScanCodes
                // tag follows each one.
                foreach(string StockCode in StockCodes)
                {
                    xml.AddTag("StockCode", StockCode);
                    if (static_RetrieveCodes_ScanCodes)
                        xml.AddTag("CheckScanCodes", "Yes");
                }
            }
            else
            {
                // Paging tags. The 500-row limit is why UpdateStockCodes must keep looping until
                // the server sends AtEnd=Yes.
                xml.AddTag("StartAfter", StartAfter);
                xml.AddTag("StartAfterStock", StartAfterStock);
                xml.AddTag("MaxRowsToReturn", "500");
                xml.AddTag("Update", update);   // Only send back changed records
                xml.AddTag("Filter", static_RetrieveCodes_Filter);  // if we have filters, may need to send these
                xml.AddTag("FilterValue", static_RetrieveCodes_FilterValue);  // if we have filters, may need to send these
            }
            // Applies to both batch and named-code requests.
            if (static_RetrieveCodes_bLong)
                xml.AddTag("IncludeLong", "Yes");

            xml.Close();

            XMLReturn = string.Empty;
            XMLReturn = GlobalInfo.SYSPRO.TryQuery("EDIQSL", xml.XMLString);
            GlobalInfo.gblMessage.HideMessage();

            // An empty reply counts as failure, and the SYSPRO error text is appended on a new
            // line.
            if (string.IsNullOrEmpty(XMLReturn))
            {
                ErrMsg = "Error querying stock codes" + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString;
                return false;
            }
            return true;
        } // RetrieveCodes(List<string> StockCodes)

        /// <summary>
        /// Fills the shared StockLookup and Codes records from one StockItem's child elements, then
        /// writes them to the table.
        /// </summary>
        private static void AddOneCode(XmlNode Code)
        {
            // Both records are cleared first, so a field missing from this item cannot carry over
            // from the previous item.
            GlobalInfo.StockLookup.Clear();
            GlobalInfo.Codes.Clear();
            bool AddScanCode = false;

            // The foreach casts every child to XmlElement, so a non-element child throws here.
            foreach (XmlElement item in Code)
            {
                switch (item.Name)
                {
                    case "StockCode":
                        GlobalInfo.StockLookup.StockCode = item.InnerText;
                        if (GlobalInfo.StockLookup.StockCode == "CW1")
                        {
                            GlobalInfo.StockLookup.StockCode = "CW1";
                        }
                    break;
                    case "Description":
                        GlobalInfo.StockLookup.Description = item.InnerText;
                        break;
                    case "LongDesc":
                        GlobalInfo.StockLookup.LongDesc = item.InnerText;
                        break;
                    case "Serials":
                        GlobalInfo.StockLookup.SetSerials(item.InnerText);
                        break;
                    case "Lots":
                        GlobalInfo.StockLookup.SetLots(item.InnerText);
                        break;
                    case "Inspection":
                        GlobalInfo.StockLookup.SetInspection(item.InnerText);
                        break;
                    case "UOM":
                        GlobalInfo.StockLookup.UOM = item.InnerText;
                        break;
                    case "AUOM":
                        GlobalInfo.StockLookup.AUOM = item.InnerText;
                        break;
                    case "OUOM":
                        GlobalInfo.StockLookup.OUOM = item.InnerText;
                        break;
                    case "MUOM":
                        GlobalInfo.StockLookup.MUOM = item.InnerText;
                        break;
                    case "AUOMQuantity":
                        // Convert.ToDecimal and Convert.ToInt32 parse with the current culture.
                        // Empty or non-numeric text throws FormatException, which ends the page.
                        GlobalInfo.StockLookup.AUOMQuantity = Convert.ToDecimal(item.InnerText);
                        break;
                    case "OUOMQuantity":
                        GlobalInfo.StockLookup.OUOMQuantity = Convert.ToDecimal(item.InnerText);
                        break;
                    case "MUOMQuantity":
                        GlobalInfo.StockLookup.MUOMQuantity = Convert.ToDecimal(item.InnerText);
                        break;
                    case "ScanQuantity":
                        GlobalInfo.StockLookup.ScanQuantity = Convert.ToInt32(item.InnerText);
                        break;
                    case "AUOMConversion":
                        // Only the exact text "Divide" gives division. Any other value, including
                        // a lowercase "divide", means multiply.
                        GlobalInfo.StockLookup.AUOMMultiply = item.InnerText != "Divide";
                        break;
                    case "OUOMConversion":
                        GlobalInfo.StockLookup.OUOMMultiply = item.InnerText != "Divide";
                        break;
                    case "MUOMConversion":
                        GlobalInfo.StockLookup.MUOMMultiply = item.InnerText != "Divide";
                        break;
                    case "CartonQuantity":
                        GlobalInfo.StockLookup.CtnQuantity = Convert.ToInt32(item.InnerText);
                        break;
                    case "PalletQuantity":
                        GlobalInfo.StockLookup.PltQuantity = Convert.ToInt32(item.InnerText);
                        break;
                    case "ECC":
                        GlobalInfo.StockLookup.SetECC(item.InnerText);
                        break;
                    case "LPRequired":
                        GlobalInfo.StockLookup.SetLPRequired(item.InnerText);
                        break;
                    case "LPStdQty":
                        GlobalInfo.StockLookup.LPStdQty = Convert.ToInt32(item.InnerText);
                        break;
                    case "WhseToUse":
                        GlobalInfo.StockLookup.WarehouseToUse = item.InnerText;
                        break;
                    case "Decimals":
                        GlobalInfo.StockLookup.Decimals = Convert.ToInt32(item.InnerText);
                        break;
                    case "ScanCode":
                        AddScanCode = true;
                        GlobalInfo.Codes.ScanCode = item.InnerText;
                        // Copies the stock code already read, so the StockCode element must come
                        // before ScanCode in the item. Otherwise the scan code gets whatever Clear
                        // left.
                        GlobalInfo.Codes.StockCode = GlobalInfo.StockLookup.StockCode;
                        break;
                    case "ScanCodeQuantity":
                        GlobalInfo.Codes.Quantity = Convert.ToInt32(item.InnerText);
                        break;
                    case "ScanCodeShippingFlag":
                        GlobalInfo.Codes.BoxFlag = item.InnerText;
                        break;
                    case "ScanCodeQuantityFlag":
                        GlobalInfo.Codes.setQuantityFlag(item.InnerText);
                        break;
                } // switch (item.Name)
            } // foreach (XmlElement item in Code)
            // Incremental runs replace rows that may already exist. A full refresh adds into the
            // freshly created table.
            if (Update)
                GlobalInfo.StockLookup.Replace();
            else
                GlobalInfo.StockLookup.Add();

            // At most one scan-code row is written per item. A later ScanCode element overwrites
            // an earlier one in the same record.
            if (AddScanCode)
                GlobalInfo.Codes.Add();
        } // AddOneCode()

        /// <summary>
        /// Loads the four settings once, using a null filter as the not-yet-loaded marker. Later
        /// changes to these settings are not seen while the static fields keep their values.
        /// </summary>
        private static void CheckStatic()
        {
            if (static_RetrieveCodes_Filter == null)
            {
                static_RetrieveCodes_Filter = GlobalInfo.Info.FindInfoString("StockFilter");
                static_RetrieveCodes_FilterValue = GlobalInfo.Info.FindInfoString("StockFilterValue");
                static_RetrieveCodes_bLong = GlobalInfo.Info.IsValue("Long", "StockDesc");
                static_RetrieveCodes_ScanCodes = GlobalInfo.Info.IsValue("Yes","StockIncludeSC");
            }
        }
    } // class gmdlStockCodes
} // namespace SelbeNo
