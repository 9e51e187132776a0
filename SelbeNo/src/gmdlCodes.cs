/*
 * Downloads scan codes from the server in batches of up to 500 and writes them into the local
 * codes table. UpdateScanCodes loads the resume key, the include and filter settings and the last
 * update time into static fields. It then loops: RetrieveScanCodes sends a request and keeps the
 * raw reply in XMLReturn, and ImportScanCodes parses that reply, saves each code through
 * AddOneCode and advances StartAfter and AtEnd for the next request. Every step reads and writes
 * these shared static fields, so UpdateScanCodes must set them before either of the other methods
 * runs.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.Xml.XPath;

namespace SelbeNo
{
    static class gmdlCodes
    {
        /// <summary>
        /// When true, the request asks for changes only and each imported code is saved with
        /// Replace instead of Add.
        /// </summary>
        private static bool Update = false;
        private static bool bIncludeGlobal = true;
        private static bool bIncludeCoded = true;
        private static string sFilterCoded = "";
        /// <summary>
        /// Raw reply from the last RetrieveScanCodes call, which ImportScanCodes parses next.
        /// </summary>
        private static string XMLReturn;

        /// <summary>
        /// Set from the reply's AtEnd element; it ends the batch loop in UpdateScanCodes.
        /// </summary>
        private static bool AtEnd;
        /// <summary>
        /// Resume key sent as StartAfter and saved as LastKey, so an interrupted download continues
        /// after the last stored code.
        /// </summary>
        private static string StartAfter;
        /// <summary>
        /// Time of the last completed download, formatted as yyyyMMddHHmm0000, or empty when a full
        /// download is needed.
        /// </summary>
        private static string LastUpdate;
        /// <summary>
        /// An empty value after the loop means the run finished, and only then is the Updated stamp
        /// saved.
        /// </summary>
        private static string ErrMsg;

        public static bool UpdateScanCodes()
        {
            bool Returned = false;

            StartAfter = GlobalInfo.Info.FindInfoString("ScanCodes", "LastKey", gclsInfo.eProgram.eUniversal);
            bIncludeGlobal = GlobalInfo.Info.IsNotNo("ScanCodeGlobals");
            bIncludeCoded = GlobalInfo.Info.IsNotNo("ScanCodeCoded");
            sFilterCoded = GlobalInfo.Info.FindInfoString("ScanCodeFilter");

            // This is only used if we are just updating the table after downloading all the information the first time
            // If the Updated ScanCodes value is set, and they do not have an LastKey value one time, this is an update
            LastUpdate = string.Empty;
            Update = false;
            // A previous update time is only consulted when no resume key is saved; a saved
            // LastKey means a full download is still unfinished and must continue.
            if (string.IsNullOrEmpty(StartAfter))
            {
                LastUpdate = GlobalInfo.Info.FindInfoString("Updated", "ScanCodes");
                if (!string.IsNullOrEmpty(LastUpdate))
                {
                    Update = true;
                    try
                    {
                        // The format keeps only the time down to the minute: for example 15:05 is
                        // written as 1505, followed by the literal 0000.
                        LastUpdate = Convert.ToDateTime(LastUpdate).ToString("yyyyMMddHHmm0000");
                    }
                    catch
                    {
                        // An unparsable stored time clears Update, so codes are added rather than
                        // replaced. LastUpdate keeps the raw text, so the table is not dropped and
                        // that text is still sent.
                        Update = false;
                    }
                }
            }

            AtEnd = false;
            ErrMsg = string.Empty;

            // Use transaction for faster wrute
            bool TransactionOn = false;
            try
            {
                // One transaction covers every batch to speed up the many writes. Its result is
                // kept so that finally ends only a transaction that was actually started.
                TransactionOn = GlobalInfo.Codes.SetTransactionOn(true);
                while (AtEnd == false)
                {
                    // Resetting the idle timer on each batch keeps a long, multi-batch download
                    // from counting as inactivity.
                    gmdlUtility.ResetIdleTimer();

                    // A failed request has already shown its own error. Returning here skips the
                    // Updated stamp, and finally still ends the transaction.
                    if (!RetrieveScanCodes())
                    {
                        return Returned;
                    }

                    // ImportScanCodes returns false whenever ErrMsg is set; the loop stops, and
                    // the message is shown below instead of stamping Updated.
                    if (!ImportScanCodes())
                    {
                        AtEnd = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Window.mBox(ex.Message);
                ErrMsg = ex.Message;
            }
            finally
            {
                if (TransactionOn)
                {
                    GlobalInfo.Codes.SetTransactionOn(false);
                }
            }

            // The ErrMsg may not be an Error but information about what was skipped, ignore a ValidationError
            if (string.IsNullOrEmpty(ErrMsg))
            {
                // Saving this stamp lets the next run without a LastKey ask only for changes made
                // since this time.
                GlobalInfo.Info.Updated("ScanCodes");
            }
            else
            {
                Window.mBoxError(ErrMsg);
            }

            return Returned;
        }

        /// <summary>
        /// Returns true only when ErrMsg ends up empty. ErrMsg is preset to "Invalid Information
        /// Returned" and is cleared only when a top-level ScancodeInformation element is found, so
        /// a reply without that element counts as a failure.
        /// </summary>
        public static bool ImportScanCodes()
        {
            // Parse the XMLDoc

            GlobalInfo.gblMessage.Message = "Importing Scan Codes";
            GlobalInfo.gblMessage.ShowMessage();
            // Lets the message window repaint before parsing and the database writes block the UI
            // thread.
            Application.DoEvents();

            XmlDocument XMLDoc = new XmlDocument();

            try
            {
                XMLDoc.Load(new StringReader(XMLReturn));
            }
            catch (Exception ex)
            {
                gmdlUtility.WriteDebug("ImportScanCodes", ex.Message);
                ErrMsg = "Import Scan Code Error: " + ex.Message;
                return false;
            }

            ErrMsg = "Invalid Information Returned";
            XmlNode xn = null;
            if (XMLDoc != null)
            {
                foreach (XmlNode xn_loopVariable in XMLDoc.ChildNodes)
                {
                    xn = xn_loopVariable;
                    if (xn != null)
                    {
                        if (xn.Name == "ScancodeInformation")
                        {
                            XmlElement xe = null;
                            ErrMsg = string.Empty;

                            // With neither a resume key nor an update time, this is the first
                            // batch of a full download, so the table is rebuilt. Later batches
                            // carry a StartAfter value and keep the rows already written.
                            if (string.IsNullOrEmpty(StartAfter) && string.IsNullOrEmpty(LastUpdate))
                            {
                                if (!GlobalInfo.Codes.DropTable())
                                {
                                    MessageBox.Show("Unable to drop Scan Code table", "Scan Code Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    return false;
                                }
                                GlobalInfo.Codes.CreateTable();
                            }

                            foreach (XmlNode xn_loopVariable1 in xn.ChildNodes)
                            {
                                xe = (XmlElement)xn_loopVariable1;
                                if (xe != null)
                                {
                                    switch(xe.Name)
                                    {
                                        case "ScanCode":
                                            AddOneCode(xe);
                                            // Keeps the UI responsive while up to 500 codes are
                                            // written in a row.
                                            Application.DoEvents();
                                            break;
                                        case "LastKey":
                                            StartAfter = xe.InnerText;
                                            break;
                                        case "AtEnd":
                                            // Any text other than exactly "Yes" leaves the
                                            // download open, so another batch is requested.
                                            AtEnd = (xe.InnerText == "Yes");
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            GlobalInfo.gblMessage.HideMessage();

            // This value is now the last code processed before AtEnd was set
            StartAfter = GlobalInfo.Codes.ScanCode;
            // StartAfter now holds the code saved by the last AddOneCode call and replaces any
            // LastKey read above. Clearing LastKey at the end makes the next run send an
            // update-only request; otherwise the saved key lets a later run resume after this
            // batch.
            if (AtEnd)
            {
                GlobalInfo.Info.SaveInfo("ScanCodes", gclsInfo.eProgram.eUniversal, "LastKey", string.Empty, true);
            }
            else
            {
                GlobalInfo.Info.SaveInfo("ScanCodes", gclsInfo.eProgram.eUniversal, "LastKey", StartAfter, true);
            }

            if (!string.IsNullOrEmpty(ErrMsg))
            {
                gmdlUtility.WriteDebug("ImportScanCodes", ErrMsg);
            }
            return string.IsNullOrEmpty(ErrMsg);
        }

        /// <summary>
        /// Returns false and shows the server's error when the reply is empty; a non-empty reply is
        /// left in XMLReturn for ImportScanCodes.
        /// </summary>
        private static bool RetrieveScanCodes()
        {
            string DisplayMessage = "Requesting Scan Codes";
            if (!string.IsNullOrEmpty(StartAfter))
            {
                DisplayMessage = "Requesting - " + StartAfter;
            }
            GlobalInfo.gblMessage.Message = DisplayMessage;
            GlobalInfo.gblMessage.ShowMessage();

            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;
            string UpdateOnly = Update ? "Yes" : "No";
            gclsXML XMLSend = new gclsXML();
            XMLSend.Start();
            XMLSend.AddHandheld();
            XMLSend.AddTag("StartAfter", StartAfter);
            // Batch size; the reply's LastKey and AtEnd decide whether another request follows.
            XMLSend.AddTag("MaxRowsToReturn", "500");
            XMLSend.AddTag("LastUpdate", LastUpdate);
            XMLSend.AddTag("Update", UpdateOnly);
            XMLSend.AddTag("ReturnInfo", "Direct");
            // The Include tag can appear twice, once for each enabled kind, and CodedFilter is
            // only sent together with coded codes.
            if(bIncludeGlobal)
            {
                XMLSend.AddTag("Include", "Global");
            }
            if(bIncludeCoded)
            {
                XMLSend.AddTag("Include", "Coded");
                XMLSend.AddTag("CodedFilter", sFilterCoded);
            }            
            XMLSend.Close();

            XMLReturn = string.Empty;
            XMLReturn = GlobalInfo.SYSPRO.TryQuery("EDISCC", XMLSend.XMLString);
            GlobalInfo.gblMessage.HideMessage();

            if (string.IsNullOrEmpty(XMLReturn))
            {
                Window.mBoxError("Error Retrieving Scan Codes" + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills the shared Codes record from one ScanCode element and saves it. A Code child
        /// element is read after the Code attribute, so it wins when both are present. Quantity
        /// goes through Convert.ToInt32, so non-numeric text throws up to the catch in
        /// UpdateScanCodes, which shows the message and ends the run.
        /// </summary>
        private static void AddOneCode(XmlNode Code)
        {
            // Clearing first keeps fields from the previous code out of this one when an element
            // omits them.
            GlobalInfo.Codes.Clear();

            XmlAttribute xa = null;
            foreach (XmlAttribute xa_loopVariable in Code.Attributes)
            {
                xa = xa_loopVariable;
                if (xa.Name == "Code")
                {
                    GlobalInfo.Codes.ScanCode = xa.Value;
                }
            }

            XmlElement xe = null;
            foreach (XmlElement xe_loopVariable in Code)
            {
                xe = xe_loopVariable;
                switch (xe.Name)
                {
                    case "Code":
                        GlobalInfo.Codes.ScanCode = xe.InnerText;
                        break;
                    case "StockCode":
                        GlobalInfo.Codes.StockCode = xe.InnerText;
                        break;
                    case "Quantity":
                        GlobalInfo.Codes.Quantity = Convert.ToInt32(xe.InnerText);
                        break;
                    case "ShippingFlag":
                        GlobalInfo.Codes.BoxFlag = xe.InnerText;
                        break;
                    case "QuantityFlag":
                        GlobalInfo.Codes.setQuantityFlag(xe.InnerText);
                        break;
                }
            }

            // Update mode sends every code through Replace; a full download uses Add on a freshly
            // created table.
            if (Update)
            {
                GlobalInfo.Codes.Replace();
            }
            else
            {
                GlobalInfo.Codes.Add();
            }
        }
    }
}
