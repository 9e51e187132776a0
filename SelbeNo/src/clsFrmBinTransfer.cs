/*
 * Runs a bin-transfer entry form. frm_Load reads the per-program settings and builds the field
 * chain. The chain's order depends on the first-scan mode and the warehouse options, and frm_Load
 * also hooks the function-key, stock-validation and direct-code events. PerformPost checks each
 * field in a fixed order and runs the optional serial and custom validation. It then posts either
 * a plain or an allocation-aware transfer, chosen by the one-character AllocFlag. The destination
 * bin can come from a default-bin lookup when the stock field loses focus, from the F4 query, or
 * from a recommendation query whose earlier answers are kept in BinList.
 */
using SelbeNo.myControls;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SelbeNo
{
    internal class clsFrmBinTransfer : DirectForm
    {
        /// <summary>
        /// Sets the posting warehouse when WhseFlag is "Restrict". It is also the warehouse for bin
        /// lookups when no warehouse field exists, and Clear puts it back into that field.
        /// </summary>
        private string sDefaultWhse;
        /// <summary>
        /// True when WhseFlag is "Restrict". No warehouse field is then created, and PerformPost
        /// posts to sDefaultWhse.
        /// </summary>
        private bool bWhseFlag;
        /// <summary>
        /// When set, the warehouse field is created after the stock code, and tbStock_LostFocus
        /// fills it from the last stock lookup.
        /// </summary>
        private bool bWhseToUse;
        /// <summary>
        /// The setter moves the LostFocus subscription to each new control, so the assignment in
        /// frm_Load is what attaches tbStock_LostFocus.
        /// </summary>
        private StockTextBox tbStockCode
        {
            get { return withEventsField_tbStock; }
            set
            {
                if (withEventsField_tbStock != null)
                {
                    withEventsField_tbStock.LostFocus -= tbStock_LostFocus;
                }
                withEventsField_tbStock = value;
                if (withEventsField_tbStock != null)
                {
                    withEventsField_tbStock.LostFocus += tbStock_LostFocus;
                }
            }
        }
        private StockTextBox withEventsField_tbStock;
        /// <summary>
        /// The setter moves the GotFocus subscription the same way; with RecommendBin set, this
        /// drives the automatic bin recommendation.
        /// </summary>
        private myTextbox tbBinTo
        {
            get { return withEventsField_tbBinTo; }
            set
            {
                if (withEventsField_tbBinTo != null)
                {
                    withEventsField_tbBinTo.GotFocus -= tbBinTo_GotFocus;
                }
                withEventsField_tbBinTo = value;
                if (withEventsField_tbBinTo != null)
                {
                    withEventsField_tbBinTo.GotFocus += tbBinTo_GotFocus;
                }
            }
        }
        private myTextbox withEventsField_tbBinTo;
        private myTextbox tbRevision;
        private myTextbox tbRelease;

        /// <summary>
        /// Holds one character after loading. "N" selects the plain transfer, and any other value
        /// is passed on to the advanced transfer.
        /// </summary>
        private string sAllocFlag;
        private bool bDisplayDefault;
        /// <summary>
        /// When set, a partial clear keeps the source bin for the next item.
        /// </summary>
        private bool bFromSticky;
        private bool bRealTime;
        private bool bRecommend;
        private bool bValidateSerial;
        private bool bSerialAsRef;
        private string sValidation;
        private string sLastCode = string.Empty;
        /// <summary>
        /// Set when the Labels setting is "Yes" or "Operator".
        /// </summary>
        private bool bLabels;

        internal override void Clear()
        {
            Clear(true);
        }
        /// <summary>
        /// A full clear restores the default warehouse and starts at the warehouse field, or at the
        /// stock code when there is none. A partial clear starts at the stock code.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            Post.Clear();

            tbSerial.Clear();
            tbStockCode.Clear();
            tbQuantity.Clear();
            // With FromSticky, a partial clear keeps the source bin, but a full clear still
            // empties it further down.
            if (!bFromSticky)
                tbBin.Clear();
            tbBinTo.Clear();
            tbLot.Clear();
            tbRevision.Clear();
            tbRelease.Clear();
            ClearNoteAndReference(ClearAll);
            // Emptying the suggested bins lets recommendations start over for the next item.
            BinList.Clear();

            if (ClearAll)
            {
                tbBin.Clear();
                if (tbStdWhse == null)
                {
                    cChain.ToFocus = tbStockCode;
                }
                else
                {
                    tbStdWhse.Text = sDefaultWhse;
                    cChain.ToFocus = tbStdWhse;
                }
            }
            else
            {
                cChain.ToFocus = tbStockCode;
            }

            // The first-scan mode overrides the focus chosen above. It also restores the default
            // warehouse even on a partial clear.
            switch (GlobalInfo.Info.FirstScan)
            {
                case gclsInfo.eFirstScan.eSerial:
                    if (tbStdWhse != null)
                        tbStdWhse.Text = sDefaultWhse;
                    cChain.ToFocus = tbSerial;
                    break;
                case gclsInfo.eFirstScan.eLot:
                    if (tbStdWhse != null)
                        tbStdWhse.Text = sDefaultWhse;
                    cChain.ToFocus = tbLot;
                    break;
            }

            cChain.ForceFocus();
        }
        /// <summary>
        /// Each check returns false to stop the post and leave the entered values in place. The
        /// checks run in a fixed order: warehouse, stock, quantity, source bin, destination bin,
        /// lot, revision/release, reference, note, then serial.
        /// </summary>
        public override bool PerformPost()
        {
            Post.Clear();
            Post.RealTimeGL = bRealTime;

            // Check Warehouse
            if (bWhseFlag)
                Post.Warehouse = sDefaultWhse;
            else if (!gmdlChecks.CheckWH(tbStdWhse))
                return false;

            // Check Stock
            if (!gmdlChecks.CheckStk(tbStockCode))
                return false;

            // Check Quantity
            if (!gmdlChecks.CheckQty(tbQuantity))
                return false;

            // Check Bin
            if (!gmdlChecks.CheckBin(tbBin))
                return false;
            // The destination bin is checked against Post.Warehouse as it stands after the
            // warehouse step; in restricted mode that is sDefaultWhse.
            if (!gmdlChecks.CheckDestinationBin(tbBinTo, Post.Warehouse))
                return false;

            // Check Lot
            if (!gmdlChecks.CheckLot(tbLot))
                return false;

            // Check Revision
            if (!gmdlChecks.CheckRevRel(tbRevision, tbRelease))
                return false;

            // Check Reference
            if (!gmdlChecks.CheckRef(tbReference))
                return false;

            // Check Note
            if (!gmdlChecks.CheckNote(tbNote))
                return false;

            // Check Serial
            if (tbSerial != null)
            {
                string ScannedSerial = tbSerial.Text.Trim();
                // A blank serial skips all serial handling.
                if (ScannedSerial.Length > 0)
                {
                    // With ValidateSerial, a failed lookup returns focus to the serial field and
                    // stops the post.
                    if (bValidateSerial && !Scan.LookupSerial(ScannedSerial, false))
                    {
                        tbSerial.Focus();
                        Window.mBoxError("Unable to validate serial number: " + ScannedSerial);
                        return false;
                    }

                    // The serial carries the whole posted quantity.
                    Post.AddSerial(ScannedSerial, Post.Quantity);
                    Post.Serial = ScannedSerial;
                    if (bSerialAsRef)
                        Post.Reference = ScannedSerial;
                }
            }
            // A non-empty Validation setting names a custom check that must pass before anything
            // is posted.
            if (sValidation.Length > 0)
            {
                if (!Post.PerformCustom(sValidation))
                {
                    Window.mBoxPostError(string.Empty, "Validation Error");
                    return false;
                }
            }
            // RunTest returning true stops the post.
            if (Post.RunTest(tbReference, tbNote))
                return false;
            if (!PostVerify())
                return false;
            // A script response of EndPost clears the form and reports success without a transfer
            // being posted.
            if (ScriptResponse == Post.ScriptActionResponse.EndPost)
            {
                Clear(false);
                return true;
            }
            if (!SelectPost())
                return false;
            // If the post produced only warnings and CheckWarnings returns true, the transfer is
            // posted again with warnings ignored; the result of that second call is not checked.
            if (Post.WarningsOnly)
            {
                if (Post.CheckWarnings())
                {
                    Post.ForceIgnoreWarnings = true;
                    SelectPost();
                }
                else
                    return false;
            }
            // Serial locations, labels and the clear run only when mBoxPostError returns false.
            // Otherwise the fields stay as entered, but the method still returns true.
            if (!Window.mBoxPostError())
            {
                gmdlBins.UpdateSerialLocation();

                if (bLabels)
                {
                    // The label is printed for the destination bin, not the source bin.
                    Post.Bin = Post.DestinationBin;
                    Post.LabelType = "Bin Transfer";
                    Post.LabelCount = 1;
                    if (tbLabelCode != null)
                        Post.LabelCode = tbLabelCode.Text;
                    if (tbLabelQty != null)
                    {
                        // The label quantity is used only if it parses as an integer; otherwise
                        // the count stays at 1.
                        if (GlobalInfo.TryParseInt32(tbLabelQty.Text))
                            Post.LabelCount = Convert.ToInt32(tbLabelQty.Text);
                    }
                    Post.PerformEDISCL();
                }
                Clear(false);
            }
            cChain.LastVisible = true;
            return true;
        }

        private bool SelectPost()
        {
            // For example, an AllocFlag of "Yes" becomes "Y" in frm_Load and goes to the advanced
            // transfer.
            if (sAllocFlag == "N")
                return (Post.PerformBinTransfer());
            else
                return (Post.PerformAdvancedBinTransfer(sAllocFlag));
        }

        /// <summary>
        /// Reads the settings, creates the fields in chain order and attaches handlers. Nothing
        /// runs if StartLoad fails.
        /// </summary>
        private void frm_Load(System.Object sender, EventArgs e)
        {
            if (!StartLoad())
                return;

            sDefaultWhse = GlobalInfo.Info.FindInfoString("DefaultWhse", string.Empty, EProgram);
            bWhseFlag = GlobalInfo.Info.IsValue("Restrict", "WhseFlag", string.Empty, EProgram);
            bWhseToUse = GlobalInfo.Info.IsValue("Yes", "WhseToUse", string.Empty, EProgram);
            sAllocFlag = GlobalInfo.Info.FindInfoString("AllocFlag", string.Empty, EProgram);
            // Only the first character is kept, and an empty setting defaults to "N".
            if (sAllocFlag.Length > 1)
                sAllocFlag = sAllocFlag.Substring(0, 1);
            if (sAllocFlag.Length == 0)
                sAllocFlag = "N";
            bDisplayDefault = GlobalInfo.Info.IsYes("DisplayDefault", string.Empty, EProgram);
            bFromSticky = GlobalInfo.Info.IsYes("FromSticky", string.Empty, EProgram);
            bRealTime = GlobalInfo.Info.IsYes("RealTimeInv");
            bRecommend = GlobalInfo.Info.IsYes("RecommendBin", string.Empty, EProgram);
            bValidateSerial = GlobalInfo.Info.IsYes("ValidateSerial", string.Empty, EProgram);
            bSerialAsRef = GlobalInfo.Info.IsYes("SerialAsRef", string.Empty, EProgram);
            sValidation = GlobalInfo.Info.FindInfoString("Validation", string.Empty, EProgram);

            // Marks the panel that gets the Last button. With WhseFlag it is the first-scan
            // field's panel. A warehouse field created before the stock code takes precedence.
            // Otherwise it falls back to the stock code's panel.
            Control LastParent = null;

            switch (GlobalInfo.Info.FirstScan)
            {
                case gclsInfo.eFirstScan.eSerial:
                    tbSerial = cChain.CreateTB(eFieldType.Serial);
                    if (bWhseFlag)
                        LastParent = tbSerial.Parent;
                    break;
                case gclsInfo.eFirstScan.eLot:
                    tbLot = cChain.CreateTB(eFieldType.Lot);
                    if (bWhseFlag)
                        LastParent = tbLot.Parent;
                    break;
            }
            if (!bWhseFlag && !bWhseToUse)
            {
                tbStdWhse = cChain.CreateTB(eFieldType.Warehouse);
                LastParent = tbStdWhse.Parent;
            }

            tbStockCode = cChain.CreateStockCode();
            if (LastParent == null)
            {
                LastParent = tbStockCode.Parent;
                BinList.Clear();
            }
            cChain.AddLastButton(LastParent);

            // With WhseToUse, the warehouse field is placed after the stock code so that
            // tbStock_LostFocus can fill it.
            if (!bWhseFlag && bWhseToUse)
                tbStdWhse = cChain.CreateTB(eFieldType.Warehouse);

            tbQuantity = cChain.CreateQty();
            // Links the quantity box to the stock control.
            tbStockCode.Qty = tbQuantity;
            cChain.DirectBinCode = false;
            tbBin = cChain.CreateTB(eFieldType.Bin);
            // With RecommendBin, a Next button beside To Bin asks for another recommendation.
            if (bRecommend)
            {
                tbBinTo = cChain.CreateTB(eFieldType.Bin, "BinTo", "To Bin", 90);
                cChain.AddButton(tbBinTo.Panel, "Next", btnNextBin);
            }
            else
                tbBinTo = cChain.CreateTB(eFieldType.Bin, "BinTo", "To Bin");

            // Serial and lot are created here unless the first-scan step already created them, so
            // each is created once.
            if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eSerial)
                tbSerial = cChain.CreateTB(eFieldType.Serial);
            if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eLot)
                tbLot = cChain.CreateTB(eFieldType.Lot);

            cChain.AddRevRel(ref tbRevision, ref tbRelease);

            tbReference = cChain.CreateTB(eFieldType.Reference);
            tbNote = cChain.CreateTB(eFieldType.Notation);

            // "Yes" prints labels with no extra field. "Operator" also asks for a label code. Any
            // other value leaves labels off.
            switch (GlobalInfo.Info.FindInfoString("Labels", "", EProgram))
            {
                case "Yes":
                    bLabels = true; break;
                case "Operator":
                    bLabels = true;
                    tbLabelCode = cChain.CreateTB(eFieldType.Other, "LabelCode", "Label");
                    break;
            }

            // A label-quantity field appears only when labels are on and LabelQty is "Ask".
            if (bLabels && GlobalInfo.Info.IsValue("Ask", "LabelQty", "", EProgram))
            {
                tbLabelQty = cChain.CreateTB(eFieldType.Other, "LabelQty", "Label Qty");
            }

            Controls.Add(cChain.AddButtons());
            gmdlMenus.AddQueries(this);
            gmdlMenus.AddModules(this);
            gmdlMenus.AddHelp(this);
            gmdlMenus.AddContextMenu(this);

            imgSignal = NetworkStatus.CreateImage();
            Controls.Add(imgSignal);

            bMaximized = Window.Restore(this);

            cChain.FunctionKey += cChain_FunctionKey;
            cChain.StockEvent += ValidateStock;
            cChain.DirectCode += CheckCode;

            Activated += frm_Activated;
            // The Activated handler is also run once directly at the end of loading.
            frm_Activated(sender, e);
        }
        /// <summary>
        /// On F4 with a stock code and a known warehouse, shows the recommended-bin query. A
        /// non-empty selection replaces To Bin, and other keys are ignored.
        /// </summary>
        private void cChain_FunctionKey(System.Windows.Forms.Keys Key)
        {
            if (Key != Keys.F4)
                return;
            if (tbStockCode.Empty)
                return;

            // The warehouse field wins over the default when it exists; a blank result cancels the
            // query.
            string CheckWarehouse = sDefaultWhse;
            if (tbStdWhse != null)
                CheckWarehouse = tbStdWhse.Text.Trim();
            if (string.IsNullOrEmpty(CheckWarehouse))
                return;

            My.MyProject.Forms.gfrmQuery.QueryType = gfrmQuery.eQueryType.RecommendedBin;
            My.MyProject.Forms.gfrmQuery.LookupCode = tbStockCode.Text;
            My.MyProject.Forms.gfrmQuery.Warehouse = CheckWarehouse;
            My.MyProject.Forms.gfrmQuery.AcceptResponse = true;
            My.MyProject.Forms.gfrmQuery.ShowDialog();
            if (My.MyProject.Forms.gfrmQuery.Selected.Length > 0)
                tbBinTo.Text = My.MyProject.Forms.gfrmQuery.Selected;
        }

        private void tbStock_LostFocus(System.Object sender, System.EventArgs e)
        {
            if (tbStockCode.Empty)
                return;
            // tbStdWhse is dereferenced here only when present; with WhseToUse set, frm_Load creates
            // tbStdWhse unless WhseFlag is also set.
            if (bWhseToUse && tbStdWhse != null)
            {
                // The warehouse comes from the stock lookup's WarehouseToUse.
                tbStdWhse.Text = GlobalInfo.StockLookup.WarehouseToUse;
                cChain.SetFirstFocus(true);
            }
            // With DisplayDefault, To Bin is overwritten with the stock's default bin in the
            // chosen warehouse, even if it was already filled.
            if (!bDisplayDefault)
                return;
            string CheckWarehouse = sDefaultWhse;
            if (tbStdWhse != null)
                CheckWarehouse = tbStdWhse.Trimmed;
            if (string.IsNullOrEmpty(CheckWarehouse))
                return;

            GlobalInfo.gblMessage.ShowMessage("Looking up Default Bin");
            tbBinTo.Text = GlobalInfo.BinLookup.DefaultBin(tbStockCode.Text, CheckWarehouse);
            GlobalInfo.gblMessage.HideMessage();
        }
        /// <summary>
        /// Rejects license-plated stock by showing an error and returning focus to the stock code.
        /// Invalid stock is ignored here.
        /// </summary>
        private void ValidateStock(bool Valid)
        {
            if (!Valid)
                return;
            if (GlobalInfo.StockLookup.LPRequired == gclsStockCodes.eYesNo.Yes)
            {
                Window.mBoxError("Stock code is license plated");
                cChain.ForceFocus(tbStockCode);
            }
        }

        private AskQueryClass AskQuery = new AskQueryClass();
        /// <summary>
        /// Bins already suggested for the current item. NextBinQuery receives it, RecommendedBin
        /// adds to it, and Clear empties it.
        /// </summary>
        List<string> BinList = new List<string>();

        /// <summary>
        /// Each call passes the bins already suggested, so Next moves to a different bin. Quantity
        /// must be an integer, otherwise no bin is requested.
        /// </summary>
        private void RecommendedBin()
        {
            if (tbStockCode.Empty)
                return;

            string CheckWarehouse = sDefaultWhse;
            if (tbStdWhse != null)
                CheckWarehouse = tbStdWhse.Text.Trim();
            if (string.IsNullOrEmpty(CheckWarehouse))
                return;

            // For example, a quantity of "2.5" fails this parse, so no request is made.
            if (!GlobalInfo.TryParseInt32(tbQuantity.Text))
                return;

            GlobalInfo.gblMessage.ShowMessage("Requesting Bin");

            gclsXML xQuestion = null;
            xQuestion = AskQuery.NextBinQuery(CheckWarehouse, tbStockCode.Text, Convert.ToInt32(tbQuantity.Text), BinList);

            // Sends the question to the EDIQRB query and loads the reply for parsing.
            ParseXML.XML = GlobalInfo.SYSPRO.Query("EDIQRB", xQuestion.XMLString);

            GlobalInfo.gblMessage.HideMessage();
            // Without a RecommendedBin level, the extracted error is shown and BinList is left
            // unchanged.
            if (!ParseXML.FindLevel("RecommendedBin"))
            {
                MessageBox.Show(GlobalInfo.SYSPRO.ExtractError(), "Recommended Bin", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return;
            }

            MyNode Node = null;
            // Every Bin node is written to To Bin and recorded. If several are returned, the last
            // one stays in the field and all of them count as suggested.
            foreach (var N in ParseXML.cLevel)
            {
                Node = (MyNode)N;
                if (Node.Name == "Bin")
                {
                    tbBinTo.Text = Node.sInfo;
                    BinList.Add(Node.sInfo);
                }
            }
        }

        private void btnNextBin(System.Object sender, System.EventArgs e)
        {
            RecommendedBin();
        }

        /// <summary>
        /// Recommends a bin automatically only with RecommendBin set, when stock, warehouse (if
        /// present), quantity and source bin are filled and To Bin is empty. Focus then moves to
        /// the lot field.
        /// </summary>
        private void tbBinTo_GotFocus(System.Object sender, System.EventArgs e)
        {
            if (!bRecommend)
                return;
            if (tbStockCode.Empty)
                return;
            if (tbStdWhse != null && tbStdWhse.Empty)
                return;
            if (tbQuantity.Empty)
                return;
            if (tbBin.Empty)
                return;
            if (tbBinTo.NotEmpty)
                return;

            RecommendedBin();
            cChain.ForceFocus(tbLot);
        }

        /// <summary>
        /// Handles direct code "B". The first bin scan fills the source bin and the next fills the
        /// destination; an empty input only moves focus to that field. Any other code is marked
        /// invalid. Collect is cleared whenever the form is active; when it is not, both flags are
        /// left unchanged.
        /// </summary>
        private void CheckCode(string Code, string InputInfo, ref bool Valid, ref bool Collect)
        {
            // Defaults
            if (!bActive)
                return;
            Valid = true;

            // Check Code
            if (Code == "B")
            {
                // Regular/To Bin
                if (tbBin.Empty)
                {
                    if (string.IsNullOrEmpty(InputInfo))
                        cChain.ForceFocus(tbBin);
                    else
                    {
                        tbBin.Text = InputInfo;
                        cChain.SetFirstFocus(true);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(InputInfo))
                        cChain.ForceFocus(tbBinTo);
                    else
                    {
                        tbBinTo.Text = InputInfo;
                        // Once the destination is filled, focus returns to the first-scan field,
                        // ready for the next item.
                        switch (GlobalInfo.Info.FirstScan)
                        {
                            case gclsInfo.eFirstScan.eSerial:
                                cChain.ForceFocus(tbSerial); break;
                            case gclsInfo.eFirstScan.eLot:
                                cChain.ForceFocus(tbLot); break;
                            default:
                                cChain.ForceFocus(tbStockCode); break;
                        }
                    }
                }
            }
            else
                Valid = false;

            Collect = false;
        }

        /// <summary>
        /// Registers the load handler before Start.
        /// </summary>
        public clsFrmBinTransfer() : base(gclsInfo.eProgram.eBinTransfers)
        {
            Load += frm_Load;
            Start("BinTransfer", "Bin Transfers");
        }
    }
}
