/*
 * Builds an XML posting document for the current transaction, stores it, and sends it either to a
 * queue or directly through the GlobalInfo.SYSPRO connection, then turns the reply into saved
 * messages and a final state. PostData writes a header, settings that depend on the program,
 * generic options, the nested detail rows from PostDetailInfo and the distinct scans from
 * PostScans into a temp file. It then saves and stores that file, marks the status Waiting and
 * hands off to PostToQueue or PostToSyspro, which both build their request with PostParameters.
 * CheckComplete and CheckCompleteAsync confirm completion with the user, and SavePostPrint chains
 * saving, posting and printing. Every routine works on shared GlobalInfo state, including record
 * lookups that are opened, advanced to EOF and closed in turn.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using FormsDialogResult = System.Windows.Forms.DialogResult;

#endregion

namespace SelbeNo
{
    internal static class mdlPost
    {
        #region Public methods

        /// <summary>
        /// Each shorter overload forwards with the next flag set to false, ending at the
        /// four-argument version.
        /// </summary>
        public static bool PostData()
        {
            return PostData(false);
        }

        public static bool PostData(bool IgnoreWarnings)
        {
            return PostData(IgnoreWarnings, false);
        }

        public static bool PostData(bool IgnoreWarnings, bool ReImport)
        {
            return PostData(IgnoreWarnings, ReImport, false);
        }

        /// <summary>
        /// Returns true only when the file was saved, stored, the status was set to Waiting and the
        /// chosen dispatcher returned an empty string. Any failure shows one error box with the
        /// connection's error string and returns false. StayConnected stays true for the whole
        /// sequence and is reset before the result is reported.
        /// </summary>
        public static bool PostData(bool IgnoreWarnings, bool ReImport, bool ForcePost)
        {
            var Message = GlobalInfo.gblMsg + " " + GlobalInfo.Status.BaseID;
            GlobalInfo.gblMessage.ShowMessage("Closing " + Message);
            GlobalInfo.SYSPRO.StayConnected = true;
            var FilePath = gmdlMain.TempDir + "Post.xml";
            var ws = new gclsXML();
            // Attributes added between Start and EndTag(false) belong to the element started here.
            ws.Start(FilePath, GlobalInfo.gblSystem, true);
            ws.AddAttribute("Number", GlobalInfo.Status.BaseID);
            ws.AddAttribute("Split", GlobalInfo.Options.Split);
            ws.AddAttribute("LevelCode", GlobalInfo.Options.LevelCode);
            ws.AddAttribute("Date", GlobalInfo.Status.SavedString);
            // UseSYSPRODate is No only when the internal date is configured; every other date mode
            // writes Yes.
            ws.AddAttribute("UseSYSPRODate", Convert.ToString(GlobalInfo.Info.GetDateToUse == gclsInfo.eDateToUse.eDateToUseInternal ? "No" : "Yes"));
            ws.AddAttribute("Status", "Complete");
            // Only the shipping program writes a Station attribute.
            if (GlobalInfo.gblProgram == gclsInfo.eProgram.eShipping)
            {
                ws.AddAttribute("Station", GlobalInfo.Info.Station);
            }
            ws.EndTag(false);

            ws.AddHandheld();

            if (GlobalInfo.Info.Employee.Length > 0)
            {
                ws.AddTag("Employee", GlobalInfo.Info.Employee);
            }
            // Receiving reads NonStockedWhse from the direct receiving settings, while both
            // inspection programs read Labels and NonStockedWhse from their own settings. Programs
            // not listed here add none of these tags.
            switch (GlobalInfo.gblProgram)
            {
                case gclsInfo.eProgram.eReceiving:
                    ws.AddTag("Labels", GlobalInfo.Info.FindInfoString("Labels", string.Empty, gclsInfo.eProgram.eReceiving));
                    ws.AddTag("NonStockedWhse", GlobalInfo.Info.FindInfoString("NonStockedWhse", string.Empty, gclsInfo.eProgram.eDirectReceiving));
                    break;
                case gclsInfo.eProgram.eInspectionReceiptPO:
                    ws.AddTag("Labels", GlobalInfo.Info.FindInfoString("Labels", string.Empty, gclsInfo.eProgram.eInspectionReceiptPO));
                    ws.AddTag("NonStockedWhse", GlobalInfo.Info.FindInfoString("NonStockedWhse", string.Empty, gclsInfo.eProgram.eInspectionReceiptPO));
                    break;
                case gclsInfo.eProgram.eInspectionReceiptWIP:
                    ws.AddTag("Labels", GlobalInfo.Info.FindInfoString("Labels", string.Empty, gclsInfo.eProgram.eInspectionReceiptWIP));
                    ws.AddTag("NonStockedWhse", GlobalInfo.Info.FindInfoString("NonStockedWhse", string.Empty, gclsInfo.eProgram.eInspectionReceiptWIP));
                    break;
                // Stock take and cycle counting add each Create tag only when the matching direct
                // program setting is yes, so a missing tag stands for no.
                case gclsInfo.eProgram.eStockTake:
                    if (GlobalInfo.Info.IsYes("CreateBins", string.Empty, gclsInfo.eProgram.eDirectStockTake))
                    {
                        ws.AddTag("CreateBins", "True");
                    }
                    if (GlobalInfo.Info.IsYes("CreateLots", string.Empty, gclsInfo.eProgram.eDirectStockTake))
                    {
                        ws.AddTag("CreateLots", "True");
                    }
                    if (GlobalInfo.Info.IsYes("CreateSerials", string.Empty, gclsInfo.eProgram.eDirectStockTake))
                    {
                        ws.AddTag("CreateSerials", "True");
                    }
                    break;

                case gclsInfo.eProgram.eCycleCounting:
                    if (GlobalInfo.Info.IsYes("CreateBins", string.Empty, gclsInfo.eProgram.eDirectCycleCounting))
                    {
                        ws.AddTag("CreateBins", "True");
                    }
                    if (GlobalInfo.Info.IsYes("CreateLots", string.Empty, gclsInfo.eProgram.eDirectCycleCounting))
                    {
                        ws.AddTag("CreateLots", "True");
                    }
                    if (GlobalInfo.Info.IsYes("CreateSerials", string.Empty, gclsInfo.eProgram.eDirectCycleCounting))
                    {
                        ws.AddTag("CreateSerials", "True");
                    }
                    break;
            }
            ws.AddTagIfNotBlank("PrinterCode", GlobalInfo.Info.Printer);

            // Additional Options
            var Name = string.Empty;
            // Every generic option is copied as a tag named after the option. NextMatch fills Name
            // and Val by reference, and the lookup is closed once EOF is reached.
            var Val = string.Empty;
            GlobalInfo.Options.LookUpGeneric();
            while (!GlobalInfo.Options.EOF())
            {
                GlobalInfo.Options.NextMatch(ref Name, ref Val);
                ws.AddTag(Name, Val);
            }
            GlobalInfo.Options.CloseLookup();

            GlobalInfo.Details.Clear();
            PostDetailInfo(ws);

            PostScans(ws);

            // The document is closed before SaveXML reads the file back.
            ws.Close();
            var XMLStr = string.Empty;
            var i = 0;
            var PostResult = string.Empty;
            // SaveXML is tried up to five times and stops at the first non-empty result. If it is
            // still empty after the fifth try, this is reported as a save failure.
            while (XMLStr.Length == 0 && i < 5)
            {
                XMLStr = gmdlSave.SaveXML(FilePath, "Storing " + Message);
                i++;
            }
            if (XMLStr.Length > 0)
            {
                // The state is set to Complete and the status to Waiting before dispatch. A later
                // failure changes the state only where a dispatcher does so: PostToQueue sets
                // Error, and PostReturn sets Error or Complete after a direct post.
                if (gmdlSave.StoreInfo(XMLStr, "Import"))
                {
                    GlobalInfo.Status.UpdateState = clsStatus.eState.eStateComplete;
                    if (mdlRecall.UpdateStatus("Waiting"))
                    {
                        if (GlobalInfo.Info.Post == gclsInfo.ePost.Queue)
                        {
                            PostResult = PostToQueue(IgnoreWarnings, ReImport, ForcePost);
                        }
                        else
                        {
                            PostResult = PostToSyspro(IgnoreWarnings, ReImport, ForcePost, "Posting " + Message);
                        }
                    }
                    else
                    {
                        PostResult = "Error updating status";
                    }
                }
                else
                {
                    PostResult = "Error storing posting details";
                }
            }
            else
            {
                PostResult = "Error saving posting details";
            }
            GlobalInfo.gblMessage.HideMessage();
            GlobalInfo.SYSPRO.StayConnected = false;
            // An empty PostResult counts as success, including when PostToSyspro skips posting
            // because of the posting mode.
            if (PostResult.Length > 0)
            {
                Window.mBoxError(PostResult + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the request sent by both dispatchers: system, base ID, level code, the two flags
        /// written as Yes or No, and the handheld details. The XML string is read only after Close.
        /// </summary>
        private static string PostParameters(bool IgnoreWarnings, bool ReImport)
        {
            var wsPost = new gclsXML("Post");
            wsPost.AddTag("System", GlobalInfo.gblSystem);
            wsPost.AddTag("ID", GlobalInfo.Status.BaseID);
            wsPost.AddTag("LevelCode", GlobalInfo.Options.LevelCode);
            string XMLResult;
            XMLResult = IgnoreWarnings ? "Yes" : "No";
            wsPost.AddTag("IgnoreWarnings", XMLResult);
            XMLResult = ReImport ? "Yes" : "No";
            wsPost.AddTag("ReImport", XMLResult);
            wsPost.AddHandheld();
            wsPost.Close();
            return wsPost.XMLString;
        }

        /// <summary>
        /// An empty queue ID sets the state to Error and returns a message. Otherwise the ID is
        /// recorded in the status under QueueID and the state becomes Queued.
        /// </summary>
        private static string PostToQueue(bool IgnoreWarnings, bool ReImport, bool ForcePost)
        {
            var XMLIn = PostParameters(IgnoreWarnings, ReImport);
            var QueueID = GlobalInfo.SYSPRO.QueuedPost("EDIGCM", XMLIn, "");
            if (string.IsNullOrEmpty(QueueID))
            {
                GlobalInfo.Status.UpdateState = clsStatus.eState.eStateError;
                return "Error sending data to queue";
            }
            GlobalInfo.Status.Update("QueueID", QueueID);
            GlobalInfo.Status.UpdateState = clsStatus.eState.eStateQueued;
            return string.Empty;
        }

        /// <summary>
        /// Posts only when the posting mode is Yes or ForcePost is set; otherwise it returns empty
        /// at once. The company is taken from the status before the call. An empty reply is
        /// reported as an error, and a non-empty one goes to PostReturn, which sets the final
        /// state.
        /// </summary>
        private static string PostToSyspro(bool IgnoreWarnings, bool ReImport, bool ForcePost, string Message)
        {
            if (GlobalInfo.Info.Post != gclsInfo.ePost.Yes && !ForcePost)
            {
                return string.Empty;
            }

            GlobalInfo.gblMessage.ShowMessage(Message);
            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Status.Company;
            var XMLIn = PostParameters(IgnoreWarnings, ReImport);
            var XMLOut = GlobalInfo.SYSPRO.Post("EDIGCM", XMLIn, "");
            if (string.IsNullOrEmpty(XMLOut))
            {
                GlobalInfo.gblMessage.HideMessage();
                return "Error posting data";
            }

            PostReturn(XMLOut);
            GlobalInfo.gblMessage.HideMessage();
            return string.Empty;
        }

        /// <summary>
        /// Collects the Error, Exception, Message and Display children of each top-level Post node
        /// and ignores any other children. Any of the first three makes the result an error, while
        /// Display alone gives an information box. Example: a reply with one Display and one Error
        /// child shows both texts under a Posting Error caption with the hand icon and leaves the
        /// state Error.
        /// </summary>
        public static void PostReturn(string XMLOut)
        {
            var DoEvents = false;
            var DoMessage = false;
            var ReturnStr = new List<string>();
            var XMLDoc = new XmlDocument();
            try
            {
                // If parsing fails, the exception text is recorded and DoEvents is set. The
                // document then has no nodes, so the loop adds nothing and the error result
                // stands.
                XMLDoc.LoadXml(XMLOut);
            }
            catch (Exception e)
            {
                DoEvents = true;
                ReturnStr.Add(e.Message);
            }
            var PostNode = default(XmlNode);
            foreach (XmlNode PostNode_loopVariable in XMLDoc)
            {
                PostNode = PostNode_loopVariable;
                if (PostNode.Name == "Post")
                {
                    var ChildNode = default(XmlNode);
                    // The flags are reset for each Post node, so the last Post node decides the
                    // icon and state, while ReturnStr keeps the texts from every node.
                    DoEvents = false;
                    DoMessage = false;
                    foreach (XmlNode ChildNode_loopVariable in PostNode.ChildNodes)
                    {
                        ChildNode = ChildNode_loopVariable;
                        switch (ChildNode.Name)
                        {
                            case "Error":
                                ReturnStr.Add(ChildNode.InnerText);
                                DoEvents = true;
                                break;
                            case "Exception":
                                ReturnStr.Add(ChildNode.InnerText);
                                DoEvents = true;
                                break;
                            case "Message":
                                ReturnStr.Add(ChildNode.InnerText);
                                DoEvents = true;
                                break;
                            case "Display":
                                ReturnStr.Add(ChildNode.InnerText);
                                DoMessage = true;
                                break;
                        }
                    }
                }
            }
            // Saved errors are cleared on every call and replaced only when something was
            // collected.
            GlobalInfo.Options.ClearErrors();
            if (DoEvents | DoMessage)
            {
                GlobalInfo.Options.SaveErrors(ReturnStr);
                GlobalInfo.gblMessage.HideMessage();
                var Caption = (DoEvents ? "Posting Error" : "Posting Messages") + " on " + GlobalInfo.Status.ID;
                // The box shows Options.ErrorMessage rather than ReturnStr itself.
                MessageBox.Show(GlobalInfo.Options.ErrorMessage, Caption, MessageBoxButtons.OK, DoEvents ? MessageBoxIcon.Hand : MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }
            // A reply with only Display entries, or with none, ends in the Complete state.
            GlobalInfo.Status.UpdateState = DoEvents ? clsStatus.eState.eStateError : clsStatus.eState.eStateComplete;
        }

        /// <summary>
        /// Writes every detail row as a nested Tare, Pack, info group and Item hierarchy, opening a
        /// level only when its value differs from the previous row. lastTare, lastPack and lastInfo
        /// record which levels are open, so each is closed once, innermost first. Rows that are not
        /// grouped by tare, then pack, then info value produce repeated sibling levels.
        /// </summary>
        private static void PostDetailInfo(gclsXML p)
        {
            var lastInfo = string.Empty;
            // NoLevel marks a tracker as unset, and 0 also means no open level, so every close
            // check tests both. A row whose tare equals NoLevel opens no Tare element, but its
            // pallet tags are still written at the current depth.
            const int NoLevel = 999999999;
            var lastTare = NoLevel;
            var lastPack = NoLevel;
            GlobalInfo.Details.LookUp();
            while (!GlobalInfo.Details.EOF())
            {
                GlobalInfo.Details.NextMatch();
                // ReadItem loads this row's item, so Extra, Line, StockCode, Warehouse, UOM and
                // CatchWeight below refer to it.
                GlobalInfo.Items.ReadItem(GlobalInfo.Details.Item);

                // Tare
                if (GlobalInfo.Details.Tare != lastTare && GlobalInfo.Details.Tare != 0)
                {
                    // Close Items below tare
                    if (!string.IsNullOrEmpty(lastInfo))
                    {
                        p.EndLevel();
                        lastInfo = string.Empty;
                    }

                    // Close pack
                    if (lastPack != NoLevel && lastPack != 0)
                    {
                        p.EndLevel();
                        lastPack = 0;
                    }

                    // Close tare
                    if (lastTare != NoLevel && lastTare != 0)
                    {
                        p.EndLevel();
                    }

                    // A tare change has already closed the open info group, pack and tare. Setting
                    // lastPack to 0 makes the pack check below reopen a pack even when the same
                    // pack number continues under the new tare.
                    lastTare = GlobalInfo.Details.Tare;
                    switch (lastTare)
                    {
                        // 999999998 is written as Number Master; any other value except NoLevel is
                        // written as the number itself.
                        case 999999998:
                            p.AddLevel("Tare", true);
                            p.AddAttribute("Number", "Master");
                            p.EndTag(false);
                            break;
                        case 999999999:
                            break;
                        default:
                            p.AddLevel("Tare", true);
                            p.AddAttribute("Number", lastTare);
                            p.EndTag(false);
                            break;
                    }
                    // Pallet options are looked up by the tare number as text, and blank values
                    // add no tag.
                    p.AddTagIfNotBlank("Tracking", GlobalInfo.Options.ReadOption("PalletTracking", lastTare.ToString()));
                    p.AddTagIfNotBlank("SSCC", GlobalInfo.Options.ReadOption("PalletMark", lastTare.ToString()));
                    p.AddTagIfNotBlank("Packaging", GlobalInfo.Options.ReadOption("PalletCode", lastTare.ToString()));
                    p.AddTagIfNotBlank("Weight", GlobalInfo.Options.ReadOption("PalletWeight", lastTare.ToString()));
                    p.AddTagIfNotBlank("Dimensions", GlobalInfo.Options.ReadOption("PalletDimensions", lastTare.ToString()));
                    p.AddTagIfNotBlank("Plate", GlobalInfo.Details.TareScan);
                }

                // Pack
                if (GlobalInfo.Details.Pack != lastPack && GlobalInfo.Details.Pack != 0)
                {
                    // Close Items below pack
                    if (!string.IsNullOrEmpty(lastInfo))
                    {
                        p.EndLevel();
                        lastInfo = string.Empty;
                    }

                    // Close pack
                    if (lastPack != NoLevel && lastPack != 0)
                    {
                        p.EndLevel();
                    }
                    // A pack change closes the open info group and pack but not the tare, so packs
                    // nest inside the current tare.
                    lastPack = GlobalInfo.Details.Pack;
                    switch (lastPack)
                    {
                        case 999999998:
                            p.AddLevel("Pack", true);
                            p.AddAttribute("Number", "Master");
                            p.EndTag(false);
                            break;
                        case 999999999:
                            break;
                        default:
                            p.AddLevel("Pack", true);
                            p.AddAttribute("Number", lastPack);
                            p.EndTag(false);
                            break;
                    }
                    p.AddTagIfNotBlank("Weight", GlobalInfo.Options.ReadOption("PackWeight", lastPack.ToString()));
                    // Dimensions come from GetDimensions rather than from a plain option lookup.
                    p.AddTagIfNotBlank("Dimensions", GlobalInfo.Options.GetDimensions(lastPack));
                    // Both the Tracking and PackTracking options are read, so a pack gets two
                    // Tracking tags when both are set.
                    p.AddTagIfNotBlank("Tracking", GlobalInfo.Options.ReadOption("Tracking", lastPack.ToString()));
                    p.AddTagIfNotBlank("Tracking", GlobalInfo.Options.ReadOption("PackTracking", lastPack.ToString()));
                    p.AddTagIfNotBlank("SSCC", GlobalInfo.Options.ReadOption("PackMark", lastPack.ToString()));
                    p.AddTagIfNotBlank("Packaging", GlobalInfo.Options.ReadOption("PackCode", lastPack.ToString()));
                    p.AddTagIfNotBlank("Plate", GlobalInfo.Details.PackScan);
                }

                // Extra
                if (GlobalInfo.Items.Extra != lastInfo)
                {
                    if (!string.IsNullOrEmpty(lastInfo))
                    {
                        p.EndLevel();
                    }
                    // A new group opens whenever Extra differs from the tracked value, including
                    // after a tare or pack change has cleared lastInfo. The group is named by
                    // gblInfoName.
                    lastInfo = GlobalInfo.Items.Extra;
                    p.AddLevel(GlobalInfo.gblInfoName, true);
                    p.AddAttribute("Number", lastInfo);
                    p.EndTag(false);
                }

                // Item Line
                p.AddLevel("Item", true);
                // Line is written only when it is positive.
                if (GlobalInfo.Items.Line > 0)
                {
                    p.AddAttribute("Line", GlobalInfo.Items.Line);
                }
                p.AddAttribute("StockCode", GlobalInfo.Items.StockCode);
                p.AddAttribute("Warehouse", GlobalInfo.Items.Warehouse);
                p.EndTag(false);
                // Item, Lot and Bin are opened as levels. The EndLevel after Counted, and the Bin
                // and Lot closes made under the same conditions as their openings, balance them.
                p.AddTagIfNotBlank("Plate", GlobalInfo.Details.StockScan);

                // LOT/BIN/SERIAL
                if (!string.IsNullOrEmpty(GlobalInfo.Details.Lot))
                {
                    p.AddLevel("Lot", true);
                    p.AddAttribute("Number", GlobalInfo.Details.Lot);
                    p.EndTag(false);
                }
                if (!string.IsNullOrEmpty(GlobalInfo.Details.Bin))
                {
                    p.AddLevel("Bin", true);
                    p.AddAttribute("Location", GlobalInfo.Details.Bin);
                    p.EndTag(false);
                }
                if (!string.IsNullOrEmpty(GlobalInfo.Details.Serial))
                {
                    // Serial uses StartTag and EndTag(true) rather than a level, so no EndLevel is
                    // paired with it.
                    p.StartTag("Serial");
                    p.AddAttribute("Number", GlobalInfo.Details.Serial);
                    p.AddAttribute("Quantity", GlobalInfo.Details.Quantity);
                    p.EndTag(true);
                }
                p.StartTag("Counted");
                // AddQuantity fills in Counted's attributes and ends the tag.
                AddQuantity(p, GlobalInfo.Details.Quantity, GlobalInfo.Details.StockingQty);
                p.EndLevel(); // End Quantity

                if (!string.IsNullOrEmpty(GlobalInfo.Details.Bin))
                {
                    p.EndLevel();
                }

                if (!string.IsNullOrEmpty(GlobalInfo.Details.Lot))
                {
                    p.EndLevel();
                }
            }
            // After the lookup closes, any info group, pack and tare still open are closed,
            // innermost first.
            GlobalInfo.Details.CloseLookup();

            if (!string.IsNullOrEmpty(lastInfo))
            {
                p.EndLevel();
            }

            if (lastPack != NoLevel && lastPack != 0)
            {
                p.EndLevel();
            }

            if (lastTare != NoLevel && lastTare != 0)
            {
                p.EndLevel();
            }
        }

        /// <summary>
        /// Writes one Item per stock item with a positive Counted total, grouped by Extra, with no
        /// tare, pack, lot, bin or serial levels. StockingQty is passed as 0, so it is never
        /// written. This loop reads the current item before advancing with NextMatch, the reverse
        /// of the detail loop.
        /// </summary>
        private static void PostSummaryInfo(gclsXML p)
        {
            var Info = string.Empty;
            GlobalInfo.Items.LookUp();
            while (!GlobalInfo.Items.EOF())
            {
                if (GlobalInfo.Items.Counted > 0)
                {
                    if (GlobalInfo.Items.Extra != Info)
                    {
                        if (Info.Length > 0)
                        {
                            p.EndLevel();
                        }
                        Info = GlobalInfo.Items.Extra;
                        p.AddLevel(GlobalInfo.gblInfoName, true);
                        p.AddAttribute("Number", Info);
                        p.EndTag(false);
                    }
                    p.AddLevel("Item", true);
                    if (GlobalInfo.Items.Line > 0)
                    {
                        p.AddAttribute("Line", GlobalInfo.Items.Line);
                    }
                    p.AddAttribute("StockCode", GlobalInfo.Items.StockCode);
                    p.EndTag(false);
                    p.StartTag("Counted");
                    AddQuantity(p, GlobalInfo.Items.Counted, 0);
                    p.EndLevel();
                }
                GlobalInfo.Items.NextMatch();
            }
            GlobalInfo.Items.CloseLookup();
            if (Info.Length > 0)
            {
                p.EndLevel();
            }
        }

        /// <summary>
        /// Adds quantity attributes to the tag the caller started, then ends it. StockingQty
        /// appears only for catch-weight items with a nonzero value, UOM only when set, and Weight
        /// only when the current detail row's weight is nonzero. Zero=Yes is added when the current
        /// detail row's quantity is zero.
        /// </summary>
        private static void AddQuantity(gclsXML p, decimal Quantity, decimal StockingQty)
        {
            p.AddAttribute("Quantity", Quantity);
            if (GlobalInfo.Items.CatchWeight && StockingQty != 0)
            {
                p.AddAttribute("StockingQty", StockingQty);
            }
            if (GlobalInfo.Items.UOM.Length > 0)
            {
                p.AddAttribute("UOM", GlobalInfo.Items.UOM);
            }
            if (GlobalInfo.Details.Weight != 0)
            {
                p.AddAttribute("Weight", GlobalInfo.Details.Weight);
            }
            if (GlobalInfo.Details.Quantity == 0)
            {
                p.AddAttribute("Zero", "Yes");
            }
            p.EndTag();
        }

        /// <summary>
        /// Sends a print request naming the system, base ID and printer, retrying up to five times
        /// while the reply is empty. It returns false with an error box only when every attempt
        /// came back empty; the reply's content is not checked.
        /// </summary>
        public static bool PrintInfo()
        {
            GlobalInfo.gblMessage.ShowMessage("Printing...");
            var wsPrint = new gclsXML("Print");
            wsPrint.AddTag("System", GlobalInfo.gblSystem);
            wsPrint.AddTag("ID", GlobalInfo.Status.BaseID);
            wsPrint.AddTag("Printer", GlobalInfo.Info.Printer);
            wsPrint.AddTag("Request", "Print");
            wsPrint.Close();
            var XMLOut = string.Empty;
            var i = 0;
            while (XMLOut.Length == 0 && i < 5)
            {
                XMLOut = GlobalInfo.SYSPRO.Post("EDIGCP", wsPrint.XMLString);
                i++;
            }
            GlobalInfo.gblMessage.HideMessage();
            if (XMLOut.Length == 0)
            {
                Window.mBoxError("Printing Error" + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString);
                return false;
            }
            return true;
        }

        /// <summary>
        /// With bAsk false the completeness check is skipped and bComplete stays true, so no prompt
        /// appears and Yes is returned.
        /// </summary>
        public static FormsDialogResult CheckComplete()
        {
            return CheckComplete(false);
        }

        /// <summary>
        /// When bAsk is true, the user is asked to confirm with Cancel as the default button. A Yes
        /// while items are still open needs a second step: the ALLOWSHIP password for shipping, or
        /// a Yes/No box defaulting to No for other programs. If that step fails, the result becomes
        /// Cancel. Because bComplete is computed only when bAsk is true, an incomplete state never
        /// triggers a prompt by itself.
        /// </summary>
        public static FormsDialogResult CheckComplete(bool bAsk)
        {
            gmdlUtility.WriteDebug("mdlPost.CheckComplete", "Start");
            var bComplete = true;
            if (bAsk)
            {
                bComplete = GlobalInfo.Items.Complete();
            }
            var Result = FormsDialogResult.Yes;
            if (bAsk || !bComplete)
            {
                gmdlUtility.WriteDebug("mdlPost.CheckComplete", "A");
                Result = MessageBoxF.Show("Input Complete?", "Close Requested", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);
                if (Result == FormsDialogResult.Yes)
                {
                    gmdlUtility.WriteDebug("mdlPost.CheckComplete", "B");
                    if (bAsk && !bComplete)
                    {
                        gmdlUtility.WriteDebug("mdlPost.CheckComplete", "C");
                        if (GlobalInfo.gblProgram == gclsInfo.eProgram.eShipping)
                        {
                            gmdlUtility.WriteDebug("mdlPost.CheckComplete", "D");
                            if (!GlobalInfo.Info.CheckPassword("ALLOWSHIP", "Confirm completion with open items?", true))
                            {
                                gmdlUtility.WriteDebug("mdlPost.CheckComplete", "E");
                                Result = FormsDialogResult.Cancel;
                            }
                        }
                        else
                        {
                            gmdlUtility.WriteDebug("mdlPost.CheckComplete", "F");
                            if (MessageBoxF.Show("Confirm completion with open items?", "Close Requested", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk,
                                MessageBoxDefaultButton.Button2) == FormsDialogResult.No)
                            {
                                gmdlUtility.WriteDebug("mdlPost.CheckComplete", "G");
                                Result = FormsDialogResult.Cancel;
                            }
                        }
                    }
                }
            }
            gmdlUtility.WriteDebug("mdlPost.CheckComplete", "End");
            return Result;
        }

        /// <summary>
        /// Callback form of CheckComplete that takes bAsk from gblCheckComplete. The decision
        /// arrives through isYes, isNo or isCanceled, so callers continue inside those handlers.
        /// When no prompt is needed, isYes runs before this method returns.
        /// </summary>
        public static void CheckCompleteAsync(Action isYes, Action isNo, Action isCanceled)
        {
            var bAsk = GlobalInfo.gblCheckComplete;
            var bComplete = true;
            if (bAsk)
            {
                bComplete = GlobalInfo.Items.Complete();
            }
            if (bAsk || !bComplete)
            {
                MessageBoxAsync.Show("Input Complete?", "Close Requested", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button3, () =>
                    {
                        if (bAsk && !bComplete)
                        {
                            if (GlobalInfo.gblProgram == gclsInfo.eProgram.eShipping)
                            {
                                GlobalInfo.Info.CheckPasswordAsync("ALLOWSHIP", "Confirm completion with open items?", true, () => { isYes(); }, () =>
                                {
                                    isCanceled();
                                });
                            }
                            else
                            {
                                MessageBoxAsync.Show("Confirm completion with open items?", "Close Requested", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk,
                                    MessageBoxDefaultButton.Button2, () => { isYes(); }, null,
                                             () =>
                                             {
                                                 isCanceled();
                                             });
                            }
                        }
                        else
                        {
                            isYes();
                        }
                    }, () =>
                    {
                        isCanceled();
                    }, () => { isNo(); });
            }
            else
            {
                isYes();
            }
        }

        /// <summary>
        /// In any posting mode other than No, it saves first. When Complete is set, it posts with
        /// warnings ignored and prints only if that post succeeded and reporting is on. With
        /// posting off, a complete request only sets the state to Complete without saving. It
        /// always returns true, so save, post and print failures are not visible in the result.
        /// </summary>
        public static bool SavePostPrint(bool Complete)
        {
            gmdlUtility.WriteDebug("mdlPost.SavePostPrint", "Start");
            if (GlobalInfo.Info.Post != gclsInfo.ePost.No)
            {
                // Save data and post
                if (gmdlSave.SaveData())
                {
                    if (Complete)
                    {
                        if (PostData(true))
                        {
                            if (GlobalInfo.Info.Report)
                            {
                                PrintInfo();
                            }
                        }
                    }
                }
            }
            else
            {
                // Check for complete without post
                if (Complete)
                {
                    GlobalInfo.Status.UpdateState = clsStatus.eState.eStateComplete;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes each distinct scan for the base ID once, in the order first seen, inside a single
        /// ScanDetail level. That level is opened only when at least one scan exists. Example:
        /// scans A, B, A give two Scan tags, A then B.
        /// </summary>
        private static void PostScans(gclsXML p)
        {
            var writtenScans = new HashSet<string>();
            var scanDetail = false;
            GlobalInfo.Scans.LookUpByID(GlobalInfo.Status.BaseID);
            while (!GlobalInfo.Scans.EOF)
            {
                if (!scanDetail)
                {
                    p.AddLevel("ScanDetail");
                    scanDetail = true;
                }
                GlobalInfo.Scans.NextMatch();
                if (!writtenScans.Contains(GlobalInfo.Scans.Scan))
                {
                    p.AddTag("Scan", GlobalInfo.Scans.Scan);
                    writtenScans.Add(GlobalInfo.Scans.Scan);
                }
            }

            if (scanDetail)
            {
                p.EndLevel();
            }
        }

        #endregion
    }
}
