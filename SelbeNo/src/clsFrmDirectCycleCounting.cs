/*
 * Posts cycle-count quantities for a stock item. frm_Load reads the program's settings from
 * GlobalInfo.Info, and these decide which fields exist and in what order. PerformPost validates
 * the fields in a fixed order, runs PostVerify and then PerformCycleCounting, and retries once
 * with warnings ignored when CheckWarnings allows. On success it prints a label and calls
 * Clear(false), which keeps the cycle count and, when configured, the stock code and bin. When the
 * current quantity is displayed, leaving the stock code box looks up its quantity in the
 * warehouse.
 */
using System;
using System.Windows.Forms;

namespace SelbeNo
{
    internal class clsFrmDirectCycleCounting: DirectForm
    {
        #region Constructors

        public clsFrmDirectCycleCounting() : base(gclsInfo.eProgram.eCycleCounting)
        {
            Load += new EventHandler(frm_Load);
            Start("CycleCounting", "Cycle Counting");
        }

        #endregion

        #region Public Methods and Operators

        internal override void Clear()
        {
            Clear(true);
        }

        /// <summary>
        /// A partial clear keeps the cycle count, plus the stock code and bin when RetainStock and
        /// RetainBin are set. Quantity, serial, lot and ticket are always emptied, and serial and
        /// lot are re-enabled. The Replace box is unticked only under "Allow"; under "Set" it keeps
        /// its state.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            Post.Clear();

            if (ClearAll)
            {
                tbCycleCount.Clear();
            }

            if (!bRetainStk | ClearAll)
            {
                tbStockCode.Clear();
            }

            if (!bRetainBin | ClearAll)
            {
                tbBin.Clear();
            }

            if (showCurrent)
            {
                tbCurrentQty.Text = string.Empty;
            }

            tbQuantity.Clear();
            tbSerial.Clear();
            tbLot.Clear();

            if (tbTicket != null)
            {
                tbTicket.Clear();
            }

            tbSerial.Enabled = true;
            tbLot.Enabled = true;

            if (cbReplace != null && ReplaceOptions == eReplaceOptions.Allowed)
            {
                cbReplace.Checked = false;
            }

            ClearNoteAndReference(ClearAll);

            // tbStdWhse is null when AssumeWhse is on. Otherwise it is also emptied on a partial
            // clear whenever FirstScan is not zero.
            if (tbStdWhse != null)
            {
                if (ClearAll)
                {
                    tbStdWhse.Clear();
                }

                if (GlobalInfo.Info.FirstScan != 0)
                {
                    tbStdWhse.Clear();
                }
            }

            cChain.FirstFocus(true);
            cChain.ForceFocus();
        }

        public override bool PerformPost()
        {
            // Post is reset and the create flags are set before any check, so each attempt starts
            // from a fresh request.
            Post.Clear();
            
            Post.CreateBins = bCreateBins;
            Post.CreateLots = bCreateLots;
            Post.CreateSerials = bCreateSerials;

            if (tbCycleCount.Empty)
            {
                Window.mBoxError("Cycle Count required!");
                return false;
            }

            Post.CycleCount = tbCycleCount.Trimmed;

            if (!gmdlChecks.CheckWH(tbStdWhse))
            {
                return false;
            }

            if (!gmdlChecks.CheckStk(tbStockCode))
            {
                return false;
            }

            if (!gmdlChecks.CheckQty(tbQuantity, Post.Physical))
            {
                return false;
            }

            // Negative counts are refused only when the Negatives setting is no.
            if (Post.Quantity < 0 && !bNegatives)
            {
                Window.mBoxError("Negative quantities are not allowed!");
                return false;
            }

            // A zero count needs Replace to be enabled and ticked. Under "Allow" or "Set" with the
            // box ticked, 0 passes; unticked, or with no Replace setting, it is refused. cbReplace
            // exists whenever ReplaceOptions is not NotAllowed, so the else branch can read it.
            if (Post.Quantity == 0)
            {
                if (ReplaceOptions == eReplaceOptions.NotAllowed)
                {
                    Window.mBoxError("Zero quantity is not allowed!");
                    return false;
                }
                else
                {
                    if (!cbReplace.Checked)
                    {
                        Window.mBoxError("Zero quantity is not allowed!");
                        return false;
                    }
                }
            }

            if (!gmdlChecks.CheckBin(tbBin))
            {
                return false;
            }

            if (!gmdlChecks.CheckSerial(tbSerial))
            {
                return false;
            }

            if (!gmdlChecks.CheckLot(tbLot))
            {
                return false;
            }

            if (!gmdlChecks.CheckRef(tbReference))
            {
                return false;
            }

            if (tbTicket != null)
            {
                if (!gmdlChecks.CheckTicket(tbTicket))
                {
                    return false;
                }
            }

            // With AssumeWhse the warehouse comes from StockLookup.WarehouseToUse, read after the
            // stock code check; an empty value stops the post.
            if (bAssumeWhse)
            {
                if (string.IsNullOrEmpty(GlobalInfo.StockLookup.WarehouseToUse))
                {
                    Window.mBoxError("Warehouse to use unknown!");
                    return false;
                }
                Post.Warehouse = GlobalInfo.StockLookup.WarehouseToUse;
            }

            if (cbReplace != null)
            {
                Post.PostDetail.CaptureReplace = cbReplace.Checked;
            }

            if (!PostVerify())
            {
                return false;
            }

            // The only path that returns true: the script ended the post, so fields are cleared
            // and nothing is sent.
            if (ScriptResponse == Post.ScriptActionResponse.EndPost)
            {
                Clear(false);
                return true;
            }

            Post.PerformCycleCounting();

            // A true result stops here with every entry kept. Otherwise mBoxPostError reports the
            // last post, which may be the retry made inside CheckWarnings.
            if (CheckWarnings())
            {
                return false;
            }

            if (Window.mBoxPostError())
            {
                cChain.FirstFocus(true);
                cChain.ForceFocus();
            }
            else
            {
                PrintLabel();
                Clear(false);
            }

            // Every other outcome, success included, returns false.
            cChain.LastVisible = true;
            return false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true when posting must stop. Only warning-only results are handled here. If
        /// Post.CheckWarnings returns true, the count is posted again with ForceIgnoreWarnings and
        /// false is returned, so the caller checks the retry. If it returns false, the result is
        /// true. Errors return false and are left for mBoxPostError.
        /// </summary>
        private bool CheckWarnings()
        {
            if (Post.WarningsOnly)
            {
                if (Post.CheckWarnings())
                {
                    Post.ForceIgnoreWarnings = true;
                    Post.PerformCycleCounting();
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Does nothing unless Labels is yes. With LocalLabels the label is generated locally.
        /// Otherwise a "STOCK TAKE" label is requested through PerformEDISCL with the ticket added
        /// as an extra, after the quantity box is checked again, and any error is shown.
        /// </summary>
        private void PrintLabel()
        {
            if (!bLabel)
            {
                return;
            }

            GlobalInfo.gblMessage.ShowMessage("Printing label");

            if (bLabelLocal)
            {
                mdlPrinting.GenerateLabel("CycleCounting");
            }
            else
            {
                Post.LabelType = "STOCK TAKE";
                gmdlChecks.CheckQty(tbQuantity);
                Post.AddExtra("Ticket", Post.Ticket);
                Post.PerformEDISCL();
                Window.mBoxPostError();
            }
            GlobalInfo.gblMessage.HideMessage();
        }

        /// <summary>
        /// The order of the Create calls sets the field order. For example, with RetainStock yes,
        /// RetainBin and AssumeWhse no, and no first scan, the order is cycle count, stock code,
        /// warehouse, quantity, bin, serial, lot, reference.
        /// </summary>
        private void frm_Load(object sender, EventArgs e)
        {
            if (!StartLoad())
            {
                return;
            }

            showCurrent = GlobalInfo.Info.FindInfoString("CurrentQty", string.Empty, EProgram) == "Display";
            bLabel = GlobalInfo.Info.IsYes("Labels", string.Empty, gclsInfo.eProgram.eCycleCounting);
            bLabelLocal = GlobalInfo.Info.IsYes("LocalLabels", string.Empty, gclsInfo.eProgram.eCycleCounting);
            bRetainStk = GlobalInfo.Info.IsYes("RetainStock", string.Empty, EProgram);
            bRetainBin = GlobalInfo.Info.IsYes("RetainBin", string.Empty, EProgram);
            bAssumeWhse = GlobalInfo.Info.IsYes("AssumeWhse", string.Empty, EProgram);
            bNegatives = GlobalInfo.Info.IsNotNo("Negatives", string.Empty, EProgram);
            bCreateBins = GlobalInfo.Info.IsYes("CreateBins", "", EProgram);
            bCreateLots = GlobalInfo.Info.IsYes("CreateLots", "", EProgram);
            bCreateSerials = GlobalInfo.Info.IsYes("CreateSerials", "", EProgram);
            bAddStock = GlobalInfo.Info.IsYes("AddStockCodes", "", EProgram);

            // Only "Allow" and "Set" enable Replace; any other value leaves the default,
            // NotAllowed.
            switch (GlobalInfo.Info.FindInfoString("Replace", string.Empty, EProgram))
            {
                case "Allow":
                    ReplaceOptions = eReplaceOptions.Allowed;
                    break;
                case "Set":
                    ReplaceOptions = eReplaceOptions.AllowedAndSet;
                    break;
            }

            // The first-scan field is created ahead of the cycle count and skipped further down,
            // so serial and lot are each created exactly once.
            switch (GlobalInfo.Info.FirstScan)
            {
                case gclsInfo.eFirstScan.eSerial:
                    tbSerial = cChain.CreateTB(eFieldType.Serial);
                    break;
                case gclsInfo.eFirstScan.eLot:
                    tbLot = cChain.CreateTB(eFieldType.Lot);
                    break;
            }

            // Text Boxes
            tbCycleCount = cChain.CreateTB(eFieldType.Other, "CycleCount", "Cycle Count");
            if (bRetainStk)
            {
                tbStockCode = cChain.CreateStockCode();
            }

            if (bRetainBin)
            {
                tbBin = cChain.CreateTB(eFieldType.Bin);
            }

            // Without AssumeWhse the warehouse box is created here and passed to AddLastButton.
            // With AssumeWhse, the retained bin or else the stock code is passed further down
            // instead.
            if (!bAssumeWhse)
            {
                tbStdWhse = cChain.CreateTB(eFieldType.Warehouse);
                cChain.AddLastButton(tbStdWhse.Parent);
            }
            
            if (!bRetainStk)
            {
                tbStockCode = cChain.CreateStockCode();
            }

            if (bAssumeWhse)
            {
                if (bRetainBin)
                {
                    cChain.AddLastButton(tbBin.Parent);
                }
                else
                {
                    cChain.AddLastButton(tbStockCode.Parent);
                }
            }

            if (showCurrent)
            {
                tbCurrentQty = cChain.CreateTB(eFieldType.Other, "CurrentQty", "Current Qty:", 100);
                tbCurrentQty.Enabled = false;
            }

            tbQuantity = cChain.CreateQty();
            // Ties the quantity box to the stock code box, which exists by now on both branches.
            tbStockCode.Qty = tbQuantity;

            if (!bRetainBin)
            {
                tbBin = cChain.CreateTB(eFieldType.Bin);
            }

            if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eSerial)
            {
                tbSerial = cChain.CreateTB(eFieldType.Serial);
            }

            if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eLot)
            {
                tbLot = cChain.CreateTB(eFieldType.Lot);
            }

            tbReference = cChain.CreateTB(eFieldType.Reference);
     
            if (ReplaceOptions != eReplaceOptions.NotAllowed)
            {
                pnlReplace = cChain.CreatePanel("pnlReplace");
                cbReplace = cChain.CreateCB(pnlReplace, "cbReplace", "Replace?");
            }

            this.Controls.Add(cChain.AddButtons());

            // Add menus
            gmdlMenus.AddQueries(this);
            gmdlMenus.AddModules(this);
            gmdlMenus.AddHelp(this);
            gmdlMenus.AddContextMenu(this);

            imgSignal = NetworkStatus.CreateImage();
            this.Controls.Add(imgSignal);
            bMaximized = Window.Restore(this);

            this.Activated += new System.EventHandler(frm_Activated);
            frm_Activated(sender, e);
        }

        private string static_tbStock_LostFocus_lastWhse = string.Empty;
        private string static_tbStock_LostFocus_lastStk = string.Empty;
        /// <summary>
        /// Does nothing unless the current quantity is displayed. A blank warehouse or stock code
        /// skips the lookup and leaves the cache unchanged.
        /// </summary>
        private void tbStock_LostFocus(object sender, EventArgs e)
        {
            if (!showCurrent)
            {
                return;
            }

            // The cache holds trimmed values but is compared with the untrimmed text, so padded
            // input triggers another lookup.
            // tbStdWhse is null when AssumeWhse is on, so the assumed warehouse is used instead.
            string whse = tbStdWhse != null ? tbStdWhse.Text : (GlobalInfo.StockLookup.WarehouseToUse ?? string.Empty);
            if (static_tbStock_LostFocus_lastWhse == whse && static_tbStock_LostFocus_lastStk == tbStockCode.Text)
            {
                return;
            }

            if (whse.Trim().Length == 0 || tbStockCode.Text.Trim().Length == 0)
            {
                return;
            }

            static_tbStock_LostFocus_lastWhse = whse.Trim();
            static_tbStock_LostFocus_lastStk = tbStockCode.Text.Trim();
            tbCurrentQty.Text = GlobalInfo.StockLookup.QuantityToString(AskQuery.StockInWhse(static_tbStock_LostFocus_lastStk, static_tbStock_LostFocus_lastWhse));
        }
        #endregion

        // For CycleCounting
        private myControls.myTextbox tbCycleCount;
        private bool showCurrent;
        private bool bLabel;
        private bool bLabelLocal;
        private bool bRetainStk;
        private bool bRetainBin;
        private bool bAssumeWhse;
        private bool bNegatives;
        private bool bCreateBins;
        private bool bCreateLots;
        private bool bCreateSerials;
        private bool bAddStock;
        /// <summary>
        /// Starts as NotAllowed, the enum's zero value, until frm_Load reads the Replace setting.
        /// </summary>
        private eReplaceOptions ReplaceOptions;
        private myControls.myTextbox tbCurrentQty;
        private myControls.myTextbox tbTicket;
        private System.Windows.Forms.CheckBox cbReplace;
        private System.Windows.Forms.Panel pnlReplace;

        private enum eReplaceOptions
        {
            NotAllowed = 0,
            Allowed = 1,
            AllowedAndSet = 2,
        }

        private AskQueryClass AskQuery = new AskQueryClass();
        private myControls.StockTextBox WithEventsField_tbStock;
        /// <summary>
        /// The setter moves the LostFocus handler to whichever stock box frm_Load assigns, so only
        /// that box triggers the quantity lookup.
        /// </summary>
        private myControls.StockTextBox tbStockCode
        {
            get { return WithEventsField_tbStock; }
            set
            {
                if (WithEventsField_tbStock != null)
                {
                    WithEventsField_tbStock.LostFocus -= tbStock_LostFocus;
                }
                WithEventsField_tbStock = value;
                if (WithEventsField_tbStock != null)
                {
                    WithEventsField_tbStock.LostFocus += tbStock_LostFocus;
                }
            }
        }
    }
}
