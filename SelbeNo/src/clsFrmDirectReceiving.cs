/*
 * Receives stock against a purchase order line: on load the form reads its receiving settings and
 * builds only the entry fields those settings call for. When a stock code is entered, it queries
 * the purchase order for the matching line and keeps that line's quantity, unit of measure, job,
 * price and sales order in fields. CheckPost copies the entries into the shared Post object, and
 * PerformPost posts the receipt, retrying on known errors. After a successful post it may issue
 * subcontract labor to the line's job, create and label a carton license plate, and then clear for
 * the next line. The line fields are only current after CheckStockInPO has run, so the overage
 * check, labor issue and recommended bin all depend on a lookup having happened first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Web.Services;
using System.Windows.Forms;
using System.Xml;
using System.ServiceModel;
using SelbeNo;

namespace SelbeNo
{
    /// <summary>
    /// Receiving form built on DirectForm for the direct receiving program. Settings read with
    /// EProgram come from that program, while the lot, serial, bin and overage settings are read
    /// from the general receiving program.
    /// </summary>
    class clsFrmDirectReceiving : DirectForm
    {

        /// <summary>
        /// True only when the ClosedPOLines setting is "Prompt". A post that fails with error
        /// 250073 then asks the operator whether to post to the closed line.
        /// </summary>
        private bool bClosedPOLines;
        /// <summary>
        /// The lot expiry, delivery note and GRN fields exist only when their settings ask for
        /// them, and stay null otherwise, so every use checks for null first.
        /// </summary>
        private myControls.myTextbox tbLotExpiry;
        private myControls.myTextbox tbDeliveryNote;
        private myControls.myTextbox tbGRN;
        /// <summary>
        /// Builds the query XML for the purchase order lookup and the next bin request.
        /// </summary>
        private AskQueryClass AskQuery = new AskQueryClass();

        /// <summary>
        /// Lots and serials default to "Ask" and lot expiry defaults to "No" when their settings
        /// are blank.
        /// </summary>
        private string sLotsOption;
        private string sLotsExpiryOption;
        private string sSerialsOption;
        /// <summary>
        /// "Default" means no bin field is created and sBinsDefault is posted instead. "Single"
        /// keeps the bin between lines on a partial clear.
        /// </summary>
        private string sBinsOption;
        private string sBinsDefault;
        private string sWhseFlag;

        private gclsCFF CFF;
        /// <summary>
        /// When not blank, no serial field is created, and CheckPost adds this value as the serial
        /// for serialized stock codes.
        /// </summary>
        private string sAutoSerial;
        private bool bLabels;
        private bool bRealTime;
        private bool bSerialize;
        private bool bDispQty;
        private bool bDispUOM;

        /// <summary>
        /// The values from here to sNonStockedWhse describe the purchase order line last matched by
        /// CheckStockInPO. The overage check, labor issue and bin lookup read them later.
        /// </summary>
        private string sLineStk = string.Empty;
        private string sLineWH = string.Empty;
        private string sLineUOM = string.Empty;
        private string sPO = string.Empty;
        private string sUOM = string.Empty;
        private string sJob = string.Empty;
        private string sOperation = string.Empty;
        private string sDesc = string.Empty;
        private string sJobGLCode = string.Empty;
        private string sGLCode = string.Empty;
        private string sSalesOrder = string.Empty;
        private string sSalesOrderLine = string.Empty;
        /// <summary>
        /// Outstanding quantity of the matched line. It is 0 after a clear or when no lookup has
        /// run.
        /// </summary>
        private decimal dLineQty = 0;
        private decimal dPrice = 0;
        /// <summary>
        /// Destination warehouse sent for receipts into the "**" non-stocked warehouse.
        /// </summary>
        private string sNonStockedWhse = string.Empty;

        /// <summary>
        /// Taken from the LaborPosting setting. POPricing also replaces the subcontract value with
        /// the line price times the received quantity.
        /// </summary>
        private enum eAutoJobPost
        {
            No,
            Yes,
            POPricing
        }
        private eAutoJobPost AutoJobPost;
        private string sAutoJobPost = string.Empty;
        /// <summary>
        /// When true, Stock_Event queries the purchase order after each stock code entry. It is
        /// forced on by any display, labor or overage option that needs line values.
        /// </summary>
        private bool bNeedLookup;

        /// <summary>
        /// The overage mode and percentage are handed to gmdlChecks.CheckOverage together with the
        /// line's outstanding quantity.
        /// </summary>
        private gclsInfo.eOverage OverageFlag;
        private decimal OveragePct;
        private string sEmployee = string.Empty;
        /// <summary>
        /// Set when the matched line's ReceiptIntoFlag is "I". It makes the post go into inspection
        /// and relabels the note field.
        /// </summary>
        private bool bInspection;

        private bool bGRNDisplay;
        private bool bSODisplay;

        /// <summary>
        /// Carton license plate state. sCartonPlate holds the plate created by the last receipt so
        /// that the detail and label steps can use it.
        /// </summary>
        private string sCartonPlate = string.Empty;
        private string sCartonFlag = string.Empty;
        private string sCartonContainer = string.Empty;
        private bool bMergeLPDetail;
        private gclsLP LP = new gclsLP();

        private myControls.myTextbox withEventsField_tbWH;
        /// <summary>
        /// The setter moves the LostFocus handler from the old control to the new one, so only the
        /// current field is subscribed. The property stays null when WhseFlag is "Auto", and the
        /// warehouse then comes from the purchase order line.
        /// </summary>
        private myControls.myTextbox tbWarehouse
        {
            get { return withEventsField_tbWH; }
            set
            {
                if (withEventsField_tbWH != null)
                {
                    withEventsField_tbWH.LostFocus -= tbWH_LostFocus;
                }
                withEventsField_tbWH = value;
                if (withEventsField_tbWH != null)
                {
                    withEventsField_tbWH.LostFocus += tbWH_LostFocus;
                }
            }
        }

        /// <summary>
        /// Passed to every recommended bin query.
        /// </summary>
        List<string> BinList = new List<string>();

        /// <summary>
        /// Registers frm_Load before calling Start, so that field creation runs when the form
        /// loads.
        /// </summary>
        public clsFrmDirectReceiving() : base(gclsInfo.eProgram.eDirectReceiving)
        {
            Load += frm_Load;
            Start("DirectReceiving", "Receiving");
        }

        /// <summary>
        /// A plain Clear resets everything, including the purchase order and warehouse.
        /// </summary>
        internal override void Clear()
        {
            Clear(true);
        }
        /// <summary>
        /// With ClearAll false, the purchase order and warehouse are kept for the next line and
        /// focus goes to the stock code. With ClearAll true, focus goes back to the purchase order.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {

            // Empties the shared Post object so no value from the previous line is carried into
            // the next check.
            Post.Clear();

            // ' line values
            sLineUOM = string.Empty;
            // Resetting the outstanding quantity means the next overage check sees 0 until a new
            // lookup runs.
            dLineQty = 0;

            tbStdStock.Clear();
            // The quantity field is refilled with "1" when the default quantity setting is One.
            ClearTB(tbQuantity, "1", cChain.CommonParameters.DefaultQty == gclsInfo.eDefaultQty.One);

            // The bin survives a partial clear only under the "Single" bin option. A full clear
            // always empties it.
            if (sBinsOption != "Single" | ClearAll)
            {
                // when clear all clear this as well.
                if (tbBin != null)
                {
                    tbBin.Clear();
                    if (tbWarehouse == null)
                    {
                        // warehouse comes from stock code
                        tbBin.Enabled = true;
                        Window.SetFieldBkgrd(tbBin);
                    }
                }
            }

            if (tbSerial != null)
            {
                // The serial and lot fields are re-enabled here because CheckStockInPO disables
                // them for lines in the non-stocked warehouse.
                tbSerial.Clear();
                tbSerial.Enabled = true;
                Window.SetFieldBkgrd(tbSerial);
            }

            if (tbLot != null)
            {
                tbLot.Clear();
                tbLot.Enabled = true;
                Window.SetFieldBkgrd(tbLot);
            }

            ClearNoteAndReference(ClearAll);
            if (CFF != null)
            {
                CFF.Clear();
            }
            ClearTB(tbLabelCode);
            if (tbLabelQty != null)
            {
                tbLabelQty.Clear();
                // Label quantity goes back to one label per receipt.
                tbLabelQty.Text = "1";
            }

            ClearTB(tbLotExpiry);
            ClearTB(tbDeliveryNote);
            ClearTB(tbGRN);
            if (tbNote != null)
            {
                // Undoes the "Narration:" caption that Stock_Event sets for inspection lines.
                tbNote.Caption = "Notation:";
            }

            // '
            if (ClearAll)
            {
                // ' clear all
                tbPO.Clear();
                if (tbWarehouse != null)
                {
                    tbWarehouse.Clear();
                    if (tbBin != null)
                    {
                        tbBin.Enabled = true;
                        Window.SetFieldBkgrd(tbBin);
                    }
                }
                cChain.ToFocus = tbPO;
            }
            else
            {
                cChain.ToFocus = tbStdStock;
            }
            // Moves focus to whichever field was chosen above.
            cChain.ForceFocus();

        }

        /// <summary>
        /// Validates the entries in order and copies them into Post, stopping with false at the
        /// first failing check. Later steps read Post.PO and Post.Quantity after the PO and
        /// quantity checks, so those checks have to stay ahead of them.
        /// </summary>
        bool CheckPost()
        {

            Post.Clear();

            if (!gmdlChecks.CheckPO(tbPO))
            {
                return false;
            }

            // The warehouse comes from the matched PO line when there is no warehouse field, is
            // "**" for non-stocked receipts, or otherwise goes through the warehouse check.
            if (tbWarehouse == null)
            {
                Post.Warehouse = sLineWH;                    // ' from stock code
            }
            else if (tbWarehouse.Text == "**")
            {                                    // ' non stocked warehouse 
                Post.Warehouse = "**";
            }
            else if (!gmdlChecks.CheckWH(tbWarehouse))
            {
                return false;
            }

            // For non-stocked receipts the typed stock code is used without a stock master check.
            // The inspection flag then comes only from the PO line in PerformPost.
            if (Post.Warehouse == "**")
            {
                Post.StockCode = tbStdStock.Text;            // ' stock code at work
                Post.DestinationWarehouse = sNonStockedWhse;
                // ' destination warehouse may be blank for auto generate
            }
            else
            {
                if (!gmdlChecks.CheckStk(tbStdStock))
                {
                    return false;
                }
                // For stocked receipts, inspection follows the stock master returned by the last
                // stock lookup.
                Post.Inspection = GlobalInfo.StockLookup.Inspection == gclsStockCodes.eInspection.Yes;
            }

            if (!gmdlChecks.CheckQty(tbQuantity))
            {
                return false;
            }

            // ' overage calculations
            if (!gmdlChecks.CheckOverage(OverageFlag, OveragePct, dLineQty, Post.Quantity))
            {
                return false;
            }

            if (tbBin != null && !gmdlChecks.CheckBin(tbBin))
            {
                return false;
            }

            // Under the "Default" bin option there is no bin field, and the configured default bin
            // is posted.
            if (sBinsOption == "Default")
            {
                Post.Bin = sBinsDefault;
            }

            if (tbLot != null && !gmdlChecks.CheckLot(tbLot))
            {
                return false;
            }

            // Under "UsePO" the purchase order number doubles as the lot, and the same applies to
            // the serial below.
            if (sLotsOption == "UsePO")
            {
                Post.Lot = Post.PO;
            }

            if (sSerialsOption == "UsePO")
            {
                Post.Serial = Post.PO;
            }

            if (tbLotExpiry != null)
            {
                // The required check runs before the date parse, so an empty field gets its own
                // message.
                if (sLotsExpiryOption == "Require" && tbLotExpiry.Empty)
                {
                    Window.mBoxError("Lot expiry date is required");
                    return false;
                }
                // The current expiry is passed by reference, and whatever the date check leaves in
                // it is written back to Post on both the failing and the passing path.
                string argDateIn = Post.LotExpiry;
                if (!gmdlChecks.CheckDate(tbLotExpiry, ref argDateIn))
                {
                    Post.LotExpiry = argDateIn;
                    return false;
                }

                Post.LotExpiry = argDateIn;
            }

            if (tbDeliveryNote != null)
            {
                Post.AddExtraXMLIn("DeliveryNote", tbDeliveryNote.Text);
            }
            if (tbGRN != null)
            {
                Post.AddExtraXMLIn("GRNNumber", tbGRN.Text);
            }

            if (tbSerial != null)
            {
                // A typed serial is added for the whole received quantity. An empty serial field
                // adds nothing.
                if (tbSerial.Text.Length > 0)
                {
                    Post.AddSerial(tbSerial.Text, Post.Quantity);
                }
            }
            else if (sAutoSerial.Length > 0 && GlobalInfo.StockLookup.Serials != gclsStockCodes.eSerials.None)
            {
                Post.AutoSerial = true;
                Post.AddSerial(sAutoSerial, Post.Quantity);
            }

            if (!gmdlChecks.CheckGRN(tbGRN))
            {
                return false;
            }

            if (!CheckLPFields())
            {
                return false;
            }

            if (!gmdlChecks.CheckRef(tbReference))
            {
                return false;
            }

            if (!gmdlChecks.CheckNote(tbNote))
            {
                return false;
            }

            Post.CFFClass = CFF;
            // The unit of measure is the line's order unit from the PO lookup, empty when no
            // lookup ran.
            Post.UOM = sLineUOM;

            if (bLabels)
            {
                Post.Labels = bLabels;
                if (tbLabelCode != null)
                {
                    Post.LabelCode = tbLabelCode.Text;
                }
                if (tbLabelQty != null)
                {
                    // A label quantity that is not a whole number stops the post.
                    int iLabelCount;
                    if (!int.TryParse(tbLabelQty.Text, out iLabelCount))
                    {
                        Window.mBoxError("Label quantity must be a whole number");
                        return false;
                    }
                    Post.LabelCount = iLabelCount;
                }
            }

            return true;

        }

        /// <summary>
        /// Saves the current entry as a pending receipt line without posting it. It then clears
        /// only the line values so the next line can be entered on the same purchase order.
        /// </summary>
        bool PerformSave()
        {
            if (!CheckPost())
            {
                return false;
            }
            Post.SavePOReceipt();
            Clear(false);
            return true;
        }

        /// <summary>
        /// Posts the receipt. When saved lines are pending, the current entry is saved first only
        /// if a stock code or quantity was typed, so an empty entry still lets the saved lines
        /// post. Otherwise the current entry must pass CheckPost. The receipt is then posted with
        /// retries, and afterwards labor, carton and display steps follow before the form clears.
        /// </summary>
        public override bool PerformPost()
        {

            // ' this can be a save or a post

            if (Post.SaveActive())
            {
                if ((tbStdStock.TextLength > 0 || tbQuantity.TextLength > 0) && !PerformSave())
                {
                    return false;
                }
            }
            else if (!CheckPost())
            {
                return false;
            }

            Post.RealTimeGL = bRealTime;
            // The line's GL code is used unless the receipt is a job posting and a job GL code is
            // configured, in which case the job code wins.
            Post.LedgerCode = sGLCode;
            if (CheckJobPost())
            {
                if (!string.IsNullOrEmpty(sJobGLCode))
                {
                    Post.LedgerCode = sJobGLCode; // 'overide regardless
                }
            }

            // ' verify user wants to post before the actual post
            if (!PostVerify())
            {
                return false;
            }

            // A script response of EndPost clears the entry and reports success without posting.
            if (ScriptResponse == Post.ScriptActionResponse.EndPost)
            {
                Clear(false);
                return true;
            }

            if (bInspection)
            {
                Post.Inspection = true;
            }

            // Asks for the GRN to be returned so it can be shown after the post.
            Post.AddReturn("Grn");
            Post.PerformPOReceipt();
            // Error 250089 leads to one more attempt with the inspection flag set.
            if (Post.ErrorExists(250089))
            {
                // ' retry with inspection flag on
                Post.Inspection = true;
                Post.PerformPOReceipt();
            }
            cChain.LastVisible = true;
            tbPO.Focus();

            // When only warnings came back, the operator decides. Accepting reposts with warnings
            // ignored, and declining returns false without clearing the entry.
            if (Post.WarningsOnly)
            {
                if (Post.CheckWarnings())
                {
                    Post.ForceIgnoreWarnings = true;
                    Post.PerformPOReceipt();
                }
                else
                {
                    return false;
                }
            }

            // Error 250073 offers a repost only when the setting is "Prompt" and a fresh PO query
            // still finds the line. That query also refreshes the line fields, including the sales
            // order shown below.
            if (Post.ErrorExists(250073) && bClosedPOLines && CheckStockInPO())
            {
                if (MessageBoxF.Show("Post to closed PO line?", "PO Posting", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    // ' retry by ignoring the warnings
                    Post.ForceIgnoreWarnings = true;
                    Post.PerformPOReceipt();
                }
            }

            string sGRN = Post.GetReturnValue("Grn");

            // ' auto subcontract labor post
            if (!Post.PostError && AutoJobPost != eAutoJobPost.No)
            {
                PerformAutoLabor();
            }

            if (Window.mBoxPostError())
            {
                return false;
            }

            CheckLPCartonLabel();

            // The GRN is shown only when display is on and the post returned one.
            if (bGRNDisplay & !string.IsNullOrEmpty(sGRN))
            {
                Window.mBox("GRN Assigned : " + sGRN);
            }

            if (bSODisplay & !string.IsNullOrEmpty(sSalesOrder))
            {
                Window.mBox("Part is for sales order : " + gmdlChecks.DisplaySO(sSalesOrder));
            }

            // ' remove everything
            Clear(false);
            Post.ClearSave();
            return true;

        }

        /// <summary>
        /// True only when the matched line carries both a job and a subcontract operation and the
        /// receipt is into the "**" non-stocked warehouse.
        /// </summary>
        private bool CheckJobPost()
        {
            if (sJob.Length == 0 || sOperation.Length == 0 || Post.Warehouse != "**")
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Issues the subcontract operation to the line's job after a receipt. It builds a labor
        /// issue document, rewrites it into a labour post with the employee, adjusts the completion
        /// flag and value, and posts it. It returns true when the receipt is not a job posting, so
        /// the caller sees nothing to do as success.
        /// </summary>
        private bool PerformAutoLabor()
        {

            // ' auto subcontract labor post
            if (!CheckJobPost())
            {
                return true;
            }

            GlobalInfo.gblMessage.ShowMessage("Issuing subcontract operation to job...");
            string sPost = string.Empty;
            Post.Job = sJob;
            Post.Operation = sOperation;
            Post.IssueSubContractLabor = true;
            Post.Employee = sEmployee;
            Post.BuildLaborIssue(ref sPost);
            GlobalInfo.gblMessage.HideMessage();
            if (Window.mBoxPostError())
            {
                return false;
            }

            // http://www.syspro.com/forums/p/2370/9547.aspx#9547
            sPost = sPost.Replace("IssueDetails", "PostLabour");
            sPost = sPost.Replace("</Item>", "<LEmployee>" + sEmployee + "</LEmployee></Item>");
            XmlDocument objDoc = new XmlDocument();
            // With no resolver, no external resources named in the document are fetched while
            // loading.
            objDoc.XmlResolver = null;
            try
            {
                objDoc.Load(new StringReader(sPost));
            }
            catch (Exception ex)
            {
                Window.mBoxError("PerformAutoLabor: " + ex.Message);
                return false;
            }

            // A partial receipt leaves the operation open. For example, 10 outstanding and 4
            // received sets OperCompleted to "N".
            if (dLineQty != Post.Quantity)
            {
                objDoc.GetElementsByTagName("OperCompleted").Item(0).InnerText = "N";
            }

            // ' JC posting adjustment
            if (AutoJobPost == eAutoJobPost.POPricing)
            {
                // The value is the line price times the received quantity. For example, 0.25 times
                // 2 is written as ".5", because the format drops leading and trailing zeros.
                objDoc.GetElementsByTagName("SubcontractValue").Item(0).InnerText = (dPrice * Post.Quantity).ToString("#.##");
            }

            // ' and the final post
            sPost = objDoc.InnerXml;
            objDoc = null;

            GlobalInfo.gblMessage.ShowMessage();
            Post.PerformLaborIssue(sPost);
            GlobalInfo.gblMessage.HideMessage();
            if (Window.mBoxPostError())
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Creates a carton license plate for the received stock, puts the stock on it and prints
        /// its label. It stops at the first step that reports failure, and does nothing when the
        /// CartonLP setting is "None".
        /// </summary>
        private void CheckLPCartonLabel()
        {
            if (sCartonFlag == "None")
            {
                return;
            }

            if (!CreateCartonLP())
            {
                return;
            }

            AddStockToPlate();

            CartonLPLabel();

        }

        /// <summary>
        /// Attaches the receipt to the new carton plate, merging details when bMergeLPDetail is
        /// set.
        /// </summary>
        private bool AddStockToPlate()
        {
            Post.ParentPlate = sCartonPlate;
            Post.AddExtraXMLIn("Merge", bMergeLPDetail ? "Yes" : "No");
            return PlateDetails();
        }

        /// <summary>
        /// Returns false when the post reports an error, after showing that error.
        /// </summary>
        private bool PlateDetails()
        {

            GlobalInfo.gblMessage.ShowMessage("Updating License Plate");
            Post.PerformLPDetail();

            return !Window.mBoxPostError("Error updating carton license plate");

        }

        /// <summary>
        /// Creates one plate of the configured container type. The receipt quantity is saved and
        /// restored around it because the plate master is posted with a quantity of 1, and the
        /// detail step still needs the received quantity.
        /// </summary>
        private bool CreateCartonLP()
        {

            // ' create the license plate
            Post.SaveQuantity();
            Post.Container = sCartonContainer;
            Post.Quantity = 1;
            Post.PerformLPMaster();
            // The new plate number is read back and the plate fields are cleared, so the next Post
            // call starts from the carton plate alone.
            sCartonPlate = Post.ParentPlate;
            Post.ParentPlate = string.Empty;
            Post.Plate = string.Empty;
            Post.RestoreQuantity();

            cChain.Notice = string.Empty;
            // The created plate is reported only when the post left no error message.
            if (string.IsNullOrEmpty(Post.ErrorMessage))
            {
                cChain.Notice = LP.Message("Created plate : {0}", sCartonPlate);
            }

            return !Window.mBoxPostError("Error creating carton license plate");

        }

        /// <summary>
        /// Prints one license plate label for the carton, using the container as the label code. It
        /// skips printing when no plate number exists.
        /// </summary>
        private bool CartonLPLabel()
        {
            if (string.IsNullOrEmpty(sCartonPlate))
            {
                return true;
            }

            GlobalInfo.gblMessage.ShowMessage("Printing Carton LP Label");
            Post.Plate = sCartonPlate;
            Post.LabelType = "License Plate";
            Post.LabelCode = sCartonContainer;
            Post.LabelCount = 1;
            Post.PerformEDISCL();
            return !Window.mBoxPostError();
        }

        /// <summary>
        /// Queries the purchase order and looks for the first merchandise line whose stock code
        /// matches Post.StockCode and whose warehouse matches Post.Warehouse when one is set. It
        /// fills the line fields and Post.Line and returns true on a match. When nothing matches,
        /// Post.Line is 0 and the line fields hold whatever the last line examined left in them.
        /// </summary>
        private bool CheckStockInPO()
        {

            GlobalInfo.gblMessage.ShowMessage("Checking purchase order");

            // Sales order details are requested only when they are to be displayed.
            AskQuery.IncludeSalesOrders = bSODisplay;
            string sResp = GlobalInfo.SYSPRO.Query("PORQRY", AskQuery.POQuery(Post.PO).XMLString);

            bool bRet;
            if (Window.mBoxCommError("Querying Purchase Order", false))
            {
                return false;
            }
            else
            {
                // The line fields are reset before the walk, so a lookup that finds no lines
                // leaves them empty.
                int iLine = 0;
                sPO = Post.PO;
                sLineStk = string.Empty;
                sLineWH = string.Empty;
                dLineQty = 0;
                sLineUOM = string.Empty;
                sJob = string.Empty;
                sOperation = string.Empty;
                bInspection = false;
                sGLCode = string.Empty;        // ' found in lines
                sSalesOrder = string.Empty;
                sSalesOrderLine = string.Empty;

                XmlDocument ObjDoc = new XmlDocument();
                ObjDoc.XmlResolver = null;
                // A response that fails to parse is ignored. The empty document then has no lines,
                // and the method returns false.
                try
                {
                    ObjDoc.Load(new StringReader(sResp));
                }
                catch
                {
                }

                XmlNodeList Nodes = ObjDoc.GetElementsByTagName("PurchaseOrderLine");
                foreach (XmlNode Node in Nodes)
                {

                    // Only lines whose first child element is Merchandise are examined.
                    if (Node.ChildNodes.Item(0).Name == "Merchandise")
                    {
                        {
                            foreach (XmlNode Node2 in Node.ChildNodes.Item(0).ChildNodes)
                            {
                                switch (Node2.Name)
                                {

                                    case "Line":
                                        {
                                            iLine = Convert.ToInt32(Node2.InnerText);
                                            break;
                                        }

                                    case "MStockCode":
                                        {
                                            sLineStk = Node2.InnerText;
                                            // A mismatch zeroes the line number. Matching
                                            // therefore relies on Line coming before MStockCode
                                            // and MWarehouse within each line of the response.
                                            if (Node2.InnerText != Post.StockCode)
                                            {
                                                iLine = 0;
                                            }
                                            break;
                                        }

                                    case "MStockDes":
                                        {
                                            sDesc = Node2.InnerText;
                                            break;
                                        }

                                    case "MWarehouse":
                                        {
                                            sLineWH = Node2.InnerText;
                                            // With Post.Warehouse blank, any warehouse on the line
                                            // is accepted.
                                            if (Post.Warehouse.Length > 0 && Node2.InnerText != Post.Warehouse)
                                            {
                                                iLine = 0;
                                            }
                                            break;
                                        }

                                    case "MOutstandingQty":
                                        {
                                            dLineQty = Convert.ToDecimal(Node2.InnerText);
                                            break;
                                        }

                                    case "MOrderUom":
                                        {
                                            sLineUOM = Node2.InnerText;
                                            break;
                                        }

                                    case "MStockingUom":
                                        {
                                            sUOM = Node2.InnerText;
                                            break;
                                        }

                                    case "MJob":
                                        {
                                            sJob = Node2.InnerText;
                                            break;
                                        }

                                    case "MSubcontractOp":
                                        {
                                            sOperation = Node2.InnerText;
                                            break;
                                        }

                                    case "ReceiptIntoFlag":
                                        {
                                            bInspection = Node2.InnerText == "I";
                                            break;
                                        }

                                    case "MPrice":
                                        {
                                            dPrice = Convert.ToDecimal(Node2.InnerText);
                                            break;
                                        }

                                    case "MGlCode":
                                        {
                                            sGLCode = Node2.InnerText;
                                            break;
                                        }

                                    case "SalesOrder":
                                        {
                                            // Sales order details are kept only when the line
                                            // still matches at this point.
                                            if (iLine > 0)
                                            {
                                                // ' only if line found
                                                foreach (XmlNode Node3 in Node2.ChildNodes)
                                                {
                                                    switch (Node3.Name)
                                                    {
                                                        case "SalesOrder":
                                                            {
                                                                sSalesOrder = Node3.InnerText;
                                                                break;
                                                            }

                                                        case "SalesOrderLine":
                                                            {
                                                                sSalesOrderLine = Node3.InnerText;
                                                                break;
                                                            }
                                                    }
                                                }
                                            }

                                            break;
                                        }
                                }
                            }
                        }

                        // The first matching line wins, so if a stock code appears on several
                        // lines, later lines are never looked at.
                        if (iLine > 0)
                        {
                            break;
                        }
                    }
                }

                Post.Line = iLine;
                if (iLine > 0)
                {
                    // ' found match
                    tbStdStock.Description.Text = sDesc;
                    // Without a warehouse field, the line's warehouse becomes the posting
                    // warehouse. It also sets the bin handling, and for stocked lines the serial
                    // and lot handling for the stock code.
                    if (tbWarehouse == null)
                    {
                        // ' warehouse comes from stock code
                        Post.Warehouse = sLineWH;
                        if (tbBin != null)
                        {
                            cChain.CheckBinsByWhse(sLineWH, tbBin);
                        }
                        if (sLineWH != "**")
                        {
                            cChain.SetSerialLotECC(GlobalInfo.StockLookup.Lookup(sLineStk));
                        }
                    }

                    // Lines in the non-stocked warehouse take no serial or lot, so both fields are
                    // disabled.
                    if (sLineWH == "**")
                    {
                        // ' stock code is to be captured
                        if (tbSerial != null)
                        {
                            tbSerial.Enabled = false;
                            Window.SetFieldBkgrd(tbSerial);
                        }
                        if (tbLot != null)
                        {
                            tbLot.Enabled = false;
                            Window.SetFieldBkgrd(tbLot);
                        }
                    }
                }

                bRet = iLine > 0;
            }
            GlobalInfo.gblMessage.HideMessage();

            return bRet;

        }

        /// <summary>
        /// Reads the receiving settings and then creates the fields on the chain, adding optional
        /// fields only when their settings ask for them. It ends by wiring the chain events and
        /// running the activation handler once.
        /// </summary>
        private void frm_Load(System.Object sender, System.EventArgs e)
        {

            if (!StartLoad())
            {
                return;
            }

            // Only "Prompt" enables the closed line question in PerformPost.
            bClosedPOLines = GlobalInfo.Info.FindInfoString("ClosedPOLines", string.Empty, EProgram) == "Prompt";

            sLotsOption = GlobalInfo.Info.FindInfoString("RecLots", string.Empty, gclsInfo.eProgram.eReceiving);
            if (sLotsOption.Length == 0)
            {
                sLotsOption = "Ask";
            }
            sLotsExpiryOption = GlobalInfo.Info.FindInfoString("LotExpiry", string.Empty, EProgram);
            if (sLotsExpiryOption.Length == 0)
            {
                sLotsExpiryOption = "No";
            }
            sSerialsOption = GlobalInfo.Info.FindInfoString("RecSerials", string.Empty, gclsInfo.eProgram.eReceiving);
            if (sSerialsOption.Length == 0)
            {
                sSerialsOption = "Ask";
            }
            sBinsOption = GlobalInfo.Info.FindInfoString("RecBins", string.Empty, gclsInfo.eProgram.eReceiving);
            // The default bin is read only under the "Default" option and is empty otherwise.
            if (sBinsOption == "Default")
            {
                sBinsDefault = GlobalInfo.Info.FindInfoString("RecBinsDefault", string.Empty, gclsInfo.eProgram.eReceiving);
            }
            else
            {
                sBinsDefault = string.Empty;
            }
            sWhseFlag = GlobalInfo.Info.FindInfoString("WhseFlag", string.Empty, EProgram);

            sJobGLCode = GlobalInfo.Info.FindInfoString("JobGL", string.Empty, EProgram);

            sAutoSerial = GlobalInfo.Info.FindInfoString("AutoSerial", string.Empty, EProgram);

            bRealTime = GlobalInfo.Info.IsYes("RealTimeInv");
            bSerialize = GlobalInfo.Info.IsYes("AllowSerialize", EProgram);
            bDispUOM = GlobalInfo.Info.IsYes("UOMDisplay", EProgram);
            bDispQty = GlobalInfo.Info.IsYes("DisplayQtys", EProgram);

            // The labor posting setting is compared in lower case. Any value other than yes or
            // popricing means no labor post.
            switch (GlobalInfo.Info.FindInfoString("LaborPosting", "", EProgram).ToLower())
            {
                case "yes":
                    {
                        AutoJobPost = eAutoJobPost.Yes;
                        break;
                    }
                case "popricing":
                    {
                        AutoJobPost = eAutoJobPost.POPricing;
                        break;
                    }
                default:
                    {
                        AutoJobPost = eAutoJobPost.No;
                        break;
                    }
            }
            sEmployee = GlobalInfo.Info.FindInfoString("LaborEmployee", string.Empty, EProgram);

            bGRNDisplay = GlobalInfo.Info.IsYes("GrnDisplay", EProgram);

            bSODisplay = GlobalInfo.Info.IsYes("SODisplay", EProgram);

            sNonStockedWhse = GlobalInfo.Info.FindInfoString("NonStockedWhse", string.Empty, EProgram);
            // A purchase order lookup after stock entry is needed whenever quantity or unit
            // display, labor posting or sales order display is on.
            bNeedLookup = bDispQty || bDispUOM || (AutoJobPost != eAutoJobPost.No) || bSODisplay;

            OverageFlag = (gclsInfo.eOverage)GlobalInfo.Info.FindInfoInteger("Overage", string.Empty, gclsInfo.eProgram.eReceiving, 0);
            // Any overage mode other than allowed also needs the line's outstanding quantity, so
            // it forces the lookup.
            if (OverageFlag != gclsInfo.eOverage.eOverageAllowed)
            {
                bNeedLookup = true;
            }

            OveragePct = GlobalInfo.Info.FindInfoInteger("OveragePct", string.Empty, gclsInfo.eProgram.eReceiving, 0);

            // The container type starts as "CARTON". The general CartonContainer setting can
            // replace it, and the receiving LPContainer setting replaces that when present.
            sCartonFlag = GlobalInfo.Info.FindIfExists("CartonLP", string.Empty, gclsInfo.eProgram.eReceiving, "None");
            sCartonContainer = GlobalInfo.Info.FindIfExists("CartonContainer", string.Empty, gclsInfo.eProgram.eUnknown, "CARTON");
            sCartonContainer = GlobalInfo.Info.FindIfExists("LPContainer", string.Empty, gclsInfo.eProgram.eReceiving, sCartonContainer);


            tbPO = cChain.CreateTB(eFieldType.PO);
            cChain.AddLastButton((Panel)tbPO.Parent);

            // Under "Auto" no warehouse field is created. The chain then checks the stock code
            // only when no labor posting is configured.
            if (sWhseFlag != "Auto")
            {
                tbWarehouse = cChain.CreateTB(eFieldType.Warehouse);
            }
            else
            {
                cChain.CheckStockCode = AutoJobPost == eAutoJobPost.No;
            }

            tbStdStock = cChain.CreateStockCode();
            tbStdStock.ShowInspection = true;

            // The chain reports stock code errors itself only when no PO lookup follows.
            cChain.DisplayStockError = !bNeedLookup;

            tbQuantity = cChain.CreateQty();
            tbStdStock.Qty = tbQuantity;

            if (sBinsOption != "Default")
            {
                tbBin = cChain.CreateTB(eFieldType.Bin);
            }

            // A serial field is created only when there is no auto serial and serials are set to
            // "Ask".
            if (sAutoSerial.Length == 0 && sSerialsOption == "Ask")
            {
                tbSerial = cChain.CreateTB(eFieldType.Serial);
                cChain.CheckSerialOverride = false;
            }

            if (sLotsOption == "Ask")
            {
                tbLot = cChain.CreateTB(eFieldType.Lot);
            }

            // Any lot expiry option other than "No" creates the field, and "Require" also makes it
            // mandatory in CheckPost.
            if (sLotsExpiryOption != "No")
            {
                tbLotExpiry = cChain.CreateTB(eFieldType.Other, "LotExpiry", "Lot Expiry");
            }

            // delivery note
            if (GlobalInfo.Info.IsYes("DeliveryNote", string.Empty, EProgram))
            {
                tbDeliveryNote = cChain.CreateTB(eFieldType.Other, "DeliveryNote", "Delivery Note");
            }

            // GRN key manual
            if (GlobalInfo.Info.FindInfoString("GRNKeyAuto", string.Empty, gclsInfo.eProgram.eUnknown) == "Manual")
            {
                tbGRN = cChain.CreateTB(eFieldType.Other, "GRN", "GRN");
            }

            CFF = new gclsCFF();
            CFF.Setup(cChain);

            // determine if labels requested
            switch (GlobalInfo.Info.FindInfoString("Labels", string.Empty, EProgram))
            {
                case "Yes":
                    {
                        bLabels = true;
                        break;
                    }

                case "Operator":
                    {
                        bLabels = true;
                        tbLabelCode = cChain.CreateTB(eFieldType.Other, "LabelCode", "Label");
                        break;
                    }
            }

            // Label Qty
            if (bLabels && GlobalInfo.Info.IsValue("Ask", "LabelQty", string.Empty, EProgram))
            {
                tbLabelQty = cChain.CreateTB(eFieldType.Other, "LabelQty", "Label Qty");
            }

            AddLPFields();
            tbReference = cChain.CreateTB(eFieldType.Reference);
            tbNote = cChain.CreateTB(eFieldType.Notation);

            Controls.Add(cChain.AddButtons(true));

            // ' setup menus
            if (bSerialize)
            {
                AddActions();
            }
            gmdlMenus.AddQueries(this);
            gmdlMenus.AddModules(this);
            gmdlMenus.AddHelp(this);
            gmdlMenus.AddContextMenu(this);

            imgSignal = NetworkStatus.CreateImage();
            Controls.Add(imgSignal);

            bMaximized = Window.Restore(this);

            // Saving, stock entry and field validation from the chain are routed to this form's
            // handlers.
            cChain.Save += cChain_Save;
            cChain.StockEvent += Stock_Event;
            cChain.Validate += HandleValidate;
            Activated += frm_Activated;
            // Activated is run once directly because the form may already be active when loading
            // finishes.
            frm_Activated(sender, e);

        }

        /// <summary>
        /// Adds a Serialize entry under the Actions menu, and does nothing when that menu cannot be
        /// found.
        /// </summary>
        private void AddActions()
        {

            // ' get actions menu
            MenuItem mItem = gmdlMenus.AddTransaltedToMenu(this, "Actions");
            if (mItem == null)
            {
                return;
            }

            MenuItem MenuAction = null;

            // serialize it
            MenuAction = new MenuItem();
            MenuAction.Text = GlobalInfo.Translation.Translate(R.gcSerialize);
            mItem.MenuItems.Add(MenuAction);
            MenuAction.Click += MenuActionsSerialize;

        }

        /// <summary>
        /// Changes the current stock code to manual serials through the INVSST setup business
        /// object. It exits when the stock code check fails or the stock code is already
        /// serialized.
        /// </summary>
        private void MenuActionsSerialize(System.Object sender, System.EventArgs e)
        {

            if (!gmdlChecks.CheckStk(tbStdStock))
            {
                return;
            }

            if (GlobalInfo.StockLookup.Serials != gclsStockCodes.eSerials.None)
            {
                Window.mBox("Stock code is serialized");
                return;
            }

            GlobalInfo.gblMessage.ShowMessage("Serializing Stock Code");
            gclsXML ObjXML = new gclsXML("SetupInvMaster", false);       // "SetupInvMaster"
            ObjXML.AddLevel("Item");
            ObjXML.AddLevel("Key");
            ObjXML.AddTag("StockCode", tbStdStock.Text);
            ObjXML.EndLevel();
            ObjXML.AddTag("SerialMethod", "M");
            ObjXML.Close();

            // This local StringBuilder named Post hides the form's Post object inside this method.
            StringBuilder Post = new StringBuilder();
            Post.Append("<SetupInvMaster>");
            Post.Append("<Parameters>");
            Post.Append("<ApplyProductClassDefault>BA</ApplyProductClassDefault>");
            Post.Append("<IgnoreWarnings>N</IgnoreWarnings>");
            Post.Append("<ApplyIfEntireDocumentValid>Y</ApplyIfEntireDocumentValid>");
            Post.Append("<ValidateOnly>N</ValidateOnly>");
            Post.Append("<ValidateAgainstConfiguration>Y</ValidateAgainstConfiguration>");
            Post.Append("</Parameters>");
            Post.Append("</SetupInvMaster>");
            string sResp = GlobalInfo.SYSPRO.Update("INVSST", Post.ToString(), ObjXML.XMLString);
            GlobalInfo.gblMessage.HideMessage();
            // An empty response is treated as failure, and the error text from the call is shown.
            if (sResp.Length == 0)
            {
                MessageBox.Show(GlobalInfo.SYSPRO.ErrorString);
                return;
            }

            // The cached lookup is marked as manually serialized, so later checks in this session
            // treat it as serialized without another query.
            GlobalInfo.StockLookup.Serials = gclsStockCodes.eSerials.Manual;        // ' for subsequent use

        }

        /// <summary>
        /// The chain's save event stays subscribed while another form is current, so the save runs
        /// only when this form is the current one. Buttons are disabled for the duration of the
        /// save.
        /// </summary>
        private void cChain_Save()
        {
            // this routine is called from the button. but it will still be in effect 
            // when the form has lost focus.
            if (gmdlMain.CurrentForm == Name)
            {
                cChain.DisableButtons();
                PerformSave();
                cChain.EnableButtons();
            }
        }

        /// <summary>
        /// Runs after a stock code is entered. When the form needs line values, or the warehouse is
        /// "**", it validates the purchase order, warehouse and stock code, finds the matching PO
        /// line, and shows the line's outstanding quantity and unit of measure.
        /// </summary>
        private void Stock_Event(bool Valid)
        {

            if (gmdlMain.CurrentForm != Name)
                return;

            bool bLookup = bNeedLookup;
            if (tbWarehouse != null && tbWarehouse.Text == "**")
            {
                bLookup = true; // ' force lookup for non stocked warehouse
            }

            if (!bLookup)
                return;

            // ' check po for default warehouse and uom
            if (bDispQty)
            {
                tbQuantity.Extra = string.Empty;
            }
            if (!gmdlChecks.CheckPO(tbPO))
            {
                return;
            }

            // Clearing these makes CheckStockInPO compare only against this entry. Without a
            // warehouse field, the blank warehouse lets any line warehouse match.
            Post.Warehouse = string.Empty;
            Post.StockCode = string.Empty;

            if (tbWarehouse != null)
            {
                // ' warehouse has its own field
                if (tbWarehouse.Text == "**")
                {
                    Post.Warehouse = "**";
                    Post.StockCode = tbStdStock.Text;
                }
                else
                {
                    if (!gmdlChecks.CheckWH(tbWarehouse))
                        return;
                    if (!gmdlChecks.CheckStk(tbStdStock))
                        return;
                }
            }
            else
            {
                Post.StockCode = tbStdStock.Text;
            }

            if (!CheckStockInPO())
            {
                // An empty error string means the query worked but no line matched, so focus goes
                // back to the stock code. A query error sends focus to the purchase order.
                if (string.IsNullOrEmpty(GlobalInfo.SYSPRO.ErrorString))
                {
                    MessageBox.Show("Stock code not found on purchase order", "Direct Receiving", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    tbStdStock.Focus();
                }
                else
                {
                    tbPO.Focus();
                }
                return;
            }

            if (bDispQty)
            {
                // For example, 12.5 outstanding in EA shows as "12.5 EA".
                tbQuantity.Extra = dLineQty.ToString("#0.### ")+sLineUOM;
            }
            if (bDispUOM)
            {
                tbQuantity.UOM = sLineUOM;
                tbQuantity.UOMDisplay = true;
            }
            if (bInspection)
            {
                tbNote.Caption = "Narration:";
            }

        }

        /// <summary>
        /// Stock code checking is switched off while the warehouse is "**", since non-stocked codes
        /// are not on the stock master.
        /// </summary>
        private void tbWH_LostFocus(System.Object sender, EventArgs e)
        {
            cChain.CheckStockCode = tbWarehouse.Text != "**";
        }

        /// <summary>
        /// Validating the quantity field triggers a recommended bin request.
        /// </summary>
        public void HandleValidate(string Name, ref bool Cancel)
        {
            if (Name == "tbQty")
            {
                RecommendedBin();
            }
        }

        /// <summary>
        /// Asks the system for a recommended bin and fills the bin field with it. It needs a stock
        /// code, a bin field, a warehouse and a whole quantity. The warehouse comes from the
        /// warehouse field, or from the last matched PO line when there is no field.
        /// </summary>
        void RecommendedBin()
        {

            if (tbStdStock.Empty || tbBin == null)
            {
                return;
            }

            // ' determine warehouse
            string sWhse = sLineWH;
            if (tbWarehouse != null)
            {
                sWhse = tbWarehouse.Text.Trim();
            }
            if (string.IsNullOrEmpty(sWhse))
            {
                return;
            }

            // A quantity that is not a whole number gets no recommended bin.
            int iQty;
            // For example, "5" is used, while "2.5" or an empty field skips the request.
            if (!int.TryParse(tbQuantity.Text, out iQty))
            {
                return;
            }

            GlobalInfo.gblMessage.ShowMessage("Requesting Bin");
            gclsXML ObjXML = null;
            ObjXML = AskQuery.NextBinQuery(sWhse, tbStdStock.Text, iQty, BinList);
            ParseXML.XML = GlobalInfo.SYSPRO.Query("EDIQRB", ObjXML.XMLString);

            GlobalInfo.gblMessage.HideMessage();
            // A response with no RecommendedBin level shows the extracted error and leaves the bin
            // unchanged.
            if (!ParseXML.FindLevel("RecommendedBin"))
            {
                MessageBox.Show(GlobalInfo.SYSPRO.ExtractError(), "Recommended Bin", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }

            MyNode Node = null;
            // Every Bin node overwrites the field, so the last one in the response is kept, and
            // focus moves on to the lot field.
            foreach (object Node_loopVariable in ParseXML.cLevel)
            {
                Node = (MyNode)Node_loopVariable;
                if (Node.Name == "Bin")
                {
                    tbBin.Text = Node.sInfo;
                    cChain.ForceFocus(tbLot);
                }
            }
        }

        /// <summary>
        /// Runs the same recommended bin request as validating the quantity.
        /// </summary>
        private void btnNextBin(System.Object sender, System.EventArgs e)
        {
            RecommendedBin();
        }

    }

}
