/*
 * Loads bin records from a remote query into the local BinLookup table, page by page, and checks
 * whether a stock code holds enough quantity in a given bin. UpdateBins drives the loop:
 * RetrieveBins sends a request and leaves the raw reply in XMLReturn, then ImportBins parses it,
 * passes each BinItem to AddOneCode and sets StartAfter and AtEnd for the next page. The static
 * fields carry this state between the calls, so the three must run in that order within one
 * UpdateBins run. VerifyBinQty runs a separate stock query, and UpdateSerialLocation runs a
 * posting step while keeping Post.PostFile unchanged.
 */
using System;
using System.Xml;
using System.Security.Cryptography;
using System.IO;

namespace SelbeNo
{
    static class gmdlBins
    {
        /// <summary>
        /// Page size sent with each paged request; it also scales the progress count, so the first
        /// request shows 0, the second 2000 and the third 4000.
        /// </summary>
        private const int MaxRowsToReturn = 2000;

        private static int LoopCount;
        /// <summary>
        /// Key of the last row on the previous page, taken from LastKey and sent back so the next
        /// page continues after it; it is cleared at the start of each run.
        /// </summary>
        private static string StartAfter = string.Empty;
        /// <summary>
        /// Loop stop flag, set by ImportBins from the reply or by UpdateBins when a step fails.
        /// </summary>
        private static bool AtEnd;
        private static string ErrMsg;
        /// <summary>
        /// Raw reply text handed from RetrieveBins to ImportBins.
        /// </summary>
        private static string XMLReturn;
        private static AskQueryClass AskQuery = new AskQueryClass();
        /// <summary>
        /// True for a single-bin or incremental request; AddOneCode then looks for an existing row
        /// first, while a full load skips the lookup and always adds.
        /// </summary>
        private static bool Update;

        /// <summary>
        /// Returns true at once when the bin table is disabled, and otherwise true only if ErrMsg
        /// is empty after the loop. A run for one bin leaves the stored "Updated" time alone.
        /// </summary>
        public static bool UpdateBins(string Bin)
        {
            if (GlobalInfo.Info.BinTable == gclsInfo.eBinTable.Disable)
            {
                return true;
            }

            if (string.IsNullOrEmpty(Bin))
            {
                GlobalInfo.gblMessage.ShowMessage("Updating Bins");
            }
            else
            {
                GlobalInfo.gblMessage.ShowMessage("Querying Bin : " + Bin);
            }

            LoopCount = 0;
            StartAfter = string.Empty;
            AtEnd = false;
            // Held on across every page of the run and released after the loop.
            GlobalInfo.SYSPRO.StayConnected = true;

            bool TransOn = false;
            try
            {
                // Wraps the whole import in one transaction; the finally block turns it off only
                // if this call turned it on.
                TransOn = GlobalInfo.BinLookup.SetTransactionOn(true);
                while (!AtEnd)
                {
                    gmdlUtility.ResetIdleTimer();
                    // A failed request ends the loop with ErrMsg already holding the service error
                    // text.
                    if (!RetrieveBins(Bin))
                    {
                        AtEnd = true;
                    }
                    else
                    {
                        try
                        {
                            // ImportBins returns false on a parse failure or an ErrorMessage
                            // element; on success it sets AtEnd itself, so the loop stops after
                            // the last page.
                            if (!ImportBins())
                            {
                                AtEnd = true;
                            }
                        }
                        catch (Exception err)
                        {
                            // An exception while importing a page is shown, ends the paging loop
                            // and marks the run as failed.
                            Window.mBox(err.Message);
                            ErrMsg = err.Message;
                            AtEnd = true;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // This outer catch only shows the message and leaves ErrMsg as it is, so the
                // return value below depends on ErrMsg alone.
                Window.mBox(err.Message);
            }
            finally
            {
                if (TransOn)
                {
                    GlobalInfo.BinLookup.SetTransactionOn(false);
                }
            }

            GlobalInfo.gblMessage.HideMessage();
            GlobalInfo.SYSPRO.StayConnected = false;
            if (string.IsNullOrEmpty(ErrMsg))
            {
                if (string.IsNullOrEmpty(Bin))
                {
                    // The stored time feeds the LastUpdate filter of the next full run, turning it
                    // into an incremental one.
                    GlobalInfo.Info.Updated("Bins");
                }
                return true;
            }
            else
            {
                Window.mBoxError(ErrMsg, "Error Retrieving Bins");
                return false;
            }
        }

        private static bool RetrieveBins(string Bin)
        {
            GlobalInfo.gblMessage.ShowMessage("Requesting Bins", LoopCount * MaxRowsToReturn);
            LoopCount++;

            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;
            gclsXML XML = new gclsXML();
            XML.Start();
            XML.AddHandheld();
            Update = false;
            // A single-bin request sends only the Bin tag, with no paging tags.
            if (!string.IsNullOrEmpty(Bin))
            {
                Update = true;
                XML.AddTag("Bin", Bin);
            }
            else
            {
                string BinChanged = GlobalInfo.Info.FindInfoString("Updated", "Bins");
                if (!string.IsNullOrEmpty(BinChanged))
                {
                    Update = true;
                    try
                    {
                        // Reformats the stored time as a four-digit year, month, day, hour and
                        // minute followed by four literal zeros, sixteen characters in all.
                        BinChanged = Convert.ToDateTime(BinChanged).ToString("yyyyMMddHHmm0000");
                        XML.AddTag("LastUpdate", BinChanged);
                    }
                    catch
                    {
                        // If the stored value does not parse, LastUpdate is left out and every bin
                        // is requested, but Update stays true, so rows are still matched against
                        // existing ones.
                        if (LoopCount == 1)
                        {
                            StartAfter = string.Empty;
                        }
                    }
                }

                XML.AddTag("StartAfter", StartAfter);
                XML.AddTag("MaxRowsToReturn", MaxRowsToReturn);
            }

            XML.Close();

            // An empty reply counts as failure, and the service error text becomes ErrMsg.
            XMLReturn = GlobalInfo.SYSPRO.Query("EDIQBL", XML.XMLString);
            if (string.IsNullOrEmpty(XMLReturn))
            {
                ErrMsg = GlobalInfo.SYSPRO.ErrorString;
                return false;
            }
            return true;
        }

        public static bool ImportBins()
        {
            // Defaults to true, so a reply without an AtEnd element ends the paging.
            AtEnd = true;
            XmlDocument ReturnXML = new XmlDocument();
            try
            {
                ReturnXML.Load(new StringReader(XMLReturn));
            }
            catch (Exception err)
            {
                ErrMsg = err.Message;
                return false;
            }

            // Stays set, and so fails the page, unless a BinListQuery root element is found.
            string ErrMessage = "Invalid bin information returned";
            XmlNode BinQuery = null;
            foreach (XmlNode Listing in ReturnXML.ChildNodes)
            {
                BinQuery = Listing;
                if (BinQuery != null)
                {
                    if (BinQuery.Name == "BinListQuery")
                    {
                        XmlElement QueryPiece = null;
                        // Cleared once the root is found, so from here only an ErrorMessage child
                        // makes the page fail.
                        ErrMessage = string.Empty;
                        foreach (XmlElement PieceOfQuery in BinQuery.ChildNodes)
                        {
                            QueryPiece = PieceOfQuery;
                            if (QueryPiece != null)
                            {
                                switch (QueryPiece.Name)
                                {
                                    case "BinItem":
                                        AddOneCode(QueryPiece);
                                        break;
                                    case "ErrorMessage":
                                        ErrMessage = QueryPiece.InnerText;
                                        break;
                                    case "LastKey":
                                        // Becomes StartAfter for the next request.
                                        StartAfter = QueryPiece.InnerText;
                                        break;
                                    case "AtEnd":
                                        // Only the exact text "Yes" ends the loop; any other value
                                        // asks for another page.
                                        AtEnd = QueryPiece.InnerText == "Yes";
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            ErrMsg = ErrMessage;
            return string.IsNullOrEmpty(ErrMessage);
        }

        private static void AddOneCode(XmlNode Code)
        {
            // Clearing first keeps values from the previous row out of the record written below.
            GlobalInfo.BinLookup.Clear();
            string Bin = string.Empty, Warehouse = string.Empty, Location = string.Empty, Translation = string.Empty;
            bool UpdatingExisting;

            // A child element that is missing leaves its value as an empty string.
            foreach (XmlElement BinPart in Code)
            {
                switch (BinPart.Name)
                {
                    case "Bin":
                        Bin = BinPart.InnerText;
                        break;
                    case "Warehouse":
                        Warehouse = BinPart.InnerText;
                        break;
                    case "Location":
                        Location = BinPart.InnerText;
                        break;
                    case "Translation":
                        Translation = BinPart.InnerText;
                        break;
                }
            }

            UpdatingExisting = false;
            if (Update)
            {
                // The lookup is keyed on bin and warehouse; its result chooses between Update and
                // Add.
                UpdatingExisting = GlobalInfo.BinLookup.Lookup(Bin, Warehouse);
            }

            GlobalInfo.BinLookup.Bin = Bin;
            GlobalInfo.BinLookup.Warehouse = Warehouse;
            GlobalInfo.BinLookup.Location = Location;
            GlobalInfo.BinLookup.Translation = Translation;
            if (UpdatingExisting)
            {
                GlobalInfo.BinLookup.Update();
            }
            else
            {
                GlobalInfo.BinLookup.Add();
            }
        }

        /// <summary>
        /// Returns true only when the bin appears under the given warehouse and its summed on-hand
        /// quantity covers Qty; for example, two matching BinItems holding 3 and 4 give 7, which
        /// passes for a Qty of 5. Each failure is shown before returning false.
        /// </summary>
        public static bool VerifyBinQty(string Stock, string Bin, decimal Qty, string Warehouse)
        {
            GlobalInfo.gblMessage.ShowMessage("Checking Bin");
            AskQuery.IncludeBins = true;
            string StockInfo = GlobalInfo.SYSPRO.Query("INVQRY", AskQuery.STKQuery(Stock).XMLString);
            GlobalInfo.gblMessage.HideMessage();
            if (string.IsNullOrEmpty(StockInfo))
            {
                string ErrMsgU = GlobalInfo.SYSPRO.ErrorString;
                if (ErrMsgU.StartsWith("System"))
                {
                    // Keeps the text between the first colon and the next full stop, so "System:
                    // Not found. More" becomes " Not found".
                    ErrMsgU = ErrMsgU.Split(':')[1].Split('.')[0];
                }
                Window.mBoxError(ErrMsgU, GlobalInfo.gblSystemName);
                return false; 
            }

            XmlDocument InvQuery = new XmlDocument();
            try
            {
                InvQuery.Load(new StringReader(StockInfo));
            }
            catch (Exception err)
            {
                Window.mBoxError(err.Message, GlobalInfo.gblSystemName);
                return false;
            }

            string Bin2 = string.Empty;
            decimal QtyOnHand = 0;
            string Bin3 = string.Empty;
            decimal TotalQty = 0;
            string Whse2 = string.Empty;
            // Set when the bin is seen in any warehouse; it picks which of the two failure
            // messages is shown.
            bool BinExists = false;
            foreach (XmlNode QueryPiece in InvQuery.ChildNodes)
            {
                if (QueryPiece.Name == "InvQuery")
                {
                    foreach (XmlNode PieceOfQuery in QueryPiece.ChildNodes)
                    {
                        if (PieceOfQuery.Name == "WarehouseItem")
                        {
                            foreach (XmlNode WhsePart in PieceOfQuery.ChildNodes)
                            {
                                switch (WhsePart.Name)
                                {
                                    case "Warehouse":
                                        // Holds the last Warehouse seen in this item, so it must
                                        // come before that item's BinItem elements to be matched.
                                        Whse2 = WhsePart.InnerText;
                                        break;
                                    case "BinItem":
                                        foreach (XmlNode BinPart in WhsePart.ChildNodes)
                                        {
                                            switch (BinPart.Name)
                                            {
                                                case "Bin":
                                                    Bin2 = BinPart.InnerText;
                                                    break;
                                                case "QtyOnHand":
                                                    QtyOnHand = Convert.ToDecimal(BinPart.InnerText);
                                                    break;
                                            }
                                        }

                                        // A bin in another warehouse marks BinExists but adds
                                        // nothing to the total.
                                        if (Bin2 == Bin)
                                        {
                                            BinExists = true;
                                            if (Whse2 == Warehouse)
                                            {
                                                Bin3 = Bin2;
                                                TotalQty = TotalQty + QtyOnHand;
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            // Bin3 equals Bin only when a row matched both bin and warehouse.
            if (Bin3 != Bin)
            {
                if (BinExists)
                {
                    Window.mBoxError("Bin does not exist in warehouse");
                }
                else
                {
                    Window.mBoxError("Bin does not exist for stock code");
                }
                return false;
            }

            // Quantities from every matching BinItem are summed before this comparison.
            if (TotalQty < Qty)
            {
                Window.mBoxError("Not enough stock in bin", GlobalInfo.gblSystemName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Does nothing unless serial location updating is switched on in the settings.
        /// </summary>
        public static void UpdateSerialLocation()
        {
            if (!GlobalInfo.Info.UpdSerialLocation)
            {
                return;
            }

            // Restored afterwards, so the PostFile in place before the call is what remains,
            // whatever PerformINVTSR sets.
            string SaveFile = Post.PostFile;
            Post.PerformINVTSR();
            // A posting error is shown but not returned to the caller.
            if (!string.IsNullOrEmpty(Post.ErrorMessage))
            {
                Window.mBoxError(Post.ErrorMessage, "Posting Error");
            }
            Post.PostFile = SaveFile;
        }
    }
}
