/*
 * Provides the entry screens for adjustments, expenses, physicals, receipts and backflushing. The
 * two real forms each create their fields in a Load handler from program options, validate them in
 * a fixed order in PerformPost, and reset them in Clear. The four small subclasses only pass their
 * program value to clsFrmAdjustments, call Start with their titles and store Program, while that
 * shared class picks the posting call by program and can follow a post with license-plate creation
 * and loading. clsFrmBackFlush turns its routing, issue-warehouse and level modes into flags at
 * load time, and those flags decide which controls exist and whether PerformPost reads a control
 * or a stored default.
 */
using SelbeNo.myControls;
using System;
using System.Windows.Forms;
using static SelbeNo.GlobalInfo;

namespace SelbeNo
{
    internal class clsFrmAdjustment : clsFrmAdjustments
    {

        public clsFrmAdjustment() : base(gclsInfo.eProgram.eAdjustments)
        {
            Start("Adjustments", "Adjustments");
            // Program is separate from the value given to the base constructor. frm_Load compares
            // it only with eReceipts, so each subclass sets it to match its own program.
            Program = gclsInfo.eProgram.eAdjustments;
        }

    }

    internal class clsFrmExpenses : clsFrmAdjustments
    {

        public clsFrmExpenses() : base(gclsInfo.eProgram.eExpenses)
        {
            Start("Expenses", "Expenses");
            Program = gclsInfo.eProgram.eExpenses;
        }

    }

    internal class clsFrmPhysicals : clsFrmAdjustments
    {

        public clsFrmPhysicals() : base(gclsInfo.eProgram.ePhysicals)
        {
            Start("Physicals", "Physicals");
            Program = gclsInfo.eProgram.ePhysicals;
        }

    }

    internal class clsFrmReceipts : clsFrmAdjustments
    {

        public clsFrmReceipts() : base(gclsInfo.eProgram.eReceipts)
        {
            Start("Receipts", "Receipts");
            // Receipts is the only Program value that changes frm_Load: with serial-first scanning
            // it also sets CheckSerialIgnoreFirstScan on the chain.
            Program = gclsInfo.eProgram.eReceipts;
        }

    }

    /// <summary>
    /// Shared form behind the four subclasses above. frm_Load reads the per-program options into
    /// the fields below, and those fields then steer which controls are created, what Clear resets
    /// and which checks PerformPost runs. PostAdj chooses the posting call from EProgram.
    /// </summary>
    internal class clsFrmAdjustments : DirectForm
    {

        internal gclsInfo.eProgram Program;

        #region Local Variables

        private AskQueryClass AskQuery = new AskQueryClass();

        /// <summary>
        /// Warehouse used when a clear resets the warehouse box and preset into Post before the
        /// warehouse check. It is loaded from DefaultWhse and replaced by the stock's
        /// warehouse-to-use when bWhseToUse is on.
        /// </summary>
        private string sDefaultWhse;
        /// <summary>
        /// True when WhseFlag is Restrict, and in that case frm_Load creates no warehouse box at
        /// all.
        /// </summary>
        private bool bWhseFlag;
        /// <summary>
        /// True when WhseToUse is Yes. The warehouse box, if any, is then created after the stock
        /// code, and leaving the stock code fills it.
        /// </summary>
        private bool bWhseToUse;

        /// <summary>
        /// True when CurrentQty is Display. It adds a disabled box that tbStock_LostFocus fills and
        /// Clear empties.
        /// </summary>
        private bool showCurrent;

#pragma warning disable 0414
        private myTextbox tbCurrentQty;
#pragma warning restore 0414

        private bool bRealTime;

        /// <summary>
        /// GL default text, used both as the box's initial text and as the text ClearTB receives.
        /// </summary>
        private string sGLDefault;
        /// <summary>
        /// GLReset option. Clear passes ClearAll || bGLReset as the GL reset flag, so a partial
        /// clear passes true only when this is on.
        /// </summary>
        private bool bGLReset;

        private myTextbox tbRevision;
        private myTextbox tbRelease;
        private myTextbox tbGL;
        /// <summary>
        /// LP option text. Values starting with Accept or Require add a plate box, and Allow or any
        /// value containing AC adds the Create Plate checkbox, so RequireAC gets both.
        /// </summary>
        private string sLP;

        /// <summary>
        /// QueryBucket option. When it is on, PerformPost runs a bucket query before posting
        /// expenses or any negative quantity.
        /// </summary>
        private bool bQueryBucket;

        #endregion

        #region Events

        /// <summary>
        /// With serial-first scanning and a nonzero default quantity, this turns off
        /// CheckSerialSetQty on the chain before the form is cleared.
        /// </summary>
        internal override void SetupForm()
        {
            cChain.SetupForm(EProgram);

            if (GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eSerial && cChain.CommonParameters.DefaultQty != 0)
            {
                cChain.CheckSerialSetQty = false;
            }

            Clear();
        }


        private StockTextBox withEventsField_tbStock = null;
        /// <summary>
        /// Assigning a box moves the LostFocus handler from the old box to the new one, so only the
        /// current stock box drives the warehouse-to-use and current-quantity updates.
        /// </summary>
        private StockTextBox tbStock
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

        #endregion

        #region Setup and Clear

        /// <summary>
        /// Empties the entry fields either after a post (ClearAll false) or fully. A full clear
        /// also restores the warehouse box to sDefaultWhse and focuses it when the box exists;
        /// otherwise focus goes to the stock code.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            Post.Clear();

            tbSerial.Clear();

            tbStock.Clear();

            if (showCurrent)
                tbCurrentQty.Text = string.Empty;

            // Passes the default text 1 with a flag that is true only when DefaultQty is One.
            ClearTB(tbQuantity, "1", cChain.CommonParameters.DefaultQty == gclsInfo.eDefaultQty.One);

            tbBin.Clear();

            tbLot.Clear();

            tbRevision.Clear();

            tbRelease.Clear();

            tbSerial.Enabled = true;

            tbLot.Enabled = true;

            // Passes sGLDefault with a flag that is true on a full clear or when GLReset is yes.
            ClearTB(tbGL, sGLDefault, ClearAll || bGLReset);

            ClearTB(tbLP);

            ClearNoteAndReference(ClearAll);


            if (ClearAll)
            {
                if (tbStdWhse == null)
                    cChain.ToFocus = tbStock;
                else
                {
                    tbStdWhse.Text = sDefaultWhse;
                    cChain.ToFocus = tbStdWhse;
                }
            }
            else
            {
                cChain.ToFocus = tbStock;
            }

            // Serial-first scanning overrides the focus chosen above. The warehouse is reset to
            // the default even on a partial clear, and focus always lands on the serial box.
            if (GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eSerial)
            {
                ClearTB(tbStdWhse, sDefaultWhse);
                cChain.ToFocus = tbSerial;
            }

            cChain.ForceFocus();
        }

        #endregion

        #region PostAdjustment

        /// <summary>
        /// Copies the fields into Post in entry order and stops at the first failed check. It then
        /// posts, handles a warning override, updates serial location and license plates, and
        /// clears for the next entry. It returns true only when Window.mBoxPostError reports no
        /// error after the post.
        /// </summary>
        public override bool PerformPost()
        {
            Post.Clear();
            Post.RealTimeGL = bRealTime;

            // Common
            Post.Warehouse = sDefaultWhse;
            // Post.Warehouse is preset to the default just before the warehouse box is checked.
            if (!gmdlChecks.CheckWH(tbStdWhse))
                return false;

            if (!gmdlChecks.CheckStk(tbStock))
                return false;

            // Set before CheckQty because the flag is passed into it. Physicals is the only
            // program where it is true.
            Post.Physical = (EProgram == gclsInfo.eProgram.ePhysicals);

            if (!gmdlChecks.CheckQty(tbQuantity, Post.Physical))
                return false;

            if (!gmdlChecks.CheckBin(tbBin))
                return false;

            if (!gmdlChecks.CheckLot(tbLot))
                return false;

            if (!gmdlChecks.CheckRevRel(tbRevision, tbRelease))
                return false;

            // The GL box exists only when AskGL is Optional or Required. With Optional, an empty
            // box is posted as empty text.
            if (tbGL is object)
            {
                if (GLOption == "Required" && tbGL.Empty)
                {
                    Window.mBoxError("General ledger code is required");
                    return false;
                }
                Post.LedgerCode = tbGL.Text;
            }

            if (!gmdlChecks.CheckLP(tbLP, true, true, false))
                return false;

            // Require needs a plate typed in. RequireAC also accepts a ticked Create Plate box
            // instead.
            if (sLP == "Require" && tbLP.Empty)
            {
                Window.mBoxError("License Plate is required");
                return false;
            }

            if (sLP == "RequireAC" && tbLP.Empty && !cbCreateParent.Checked)
            {
                Window.mBoxError("License Plate is required");
                return false;
            }

            if (!gmdlChecks.CheckRef(tbReference))
                return false;

            if (!gmdlChecks.CheckNote(tbNote))
                return false;

            if (!GLCheckRef())
                return false;

            if (!GLCheckNote())
                return false;

            // The serial is attached with whatever Post.Quantity holds after the checks above.
            if (tbSerial.NotEmpty)
            {
                Post.AddSerial(tbSerial.Text, Post.Quantity);
            }

            // A true result from RunTest ends the post without posting anything.
            if (Post.RunTest(tbReference, tbNote))
                return false;


            // The bucket query runs for expenses and for any negative quantity: -5 on an
            // adjustment triggers it and +5 does not. Post.Serial is set only for the query and
            // emptied afterwards, so the posting call that follows goes without it.
            if (bQueryBucket)
            {
                if (EProgram == gclsInfo.eProgram.eExpenses || Post.Quantity < 0m)
                {
                    Post.Serial = tbSerial.Trimmed;

                    Post.PerformBucketQuery();

                    if (Window.mBoxPostError())
                        return false;

                    Post.Serial = string.Empty;
                }
            }

            PostAdj();

            // When the post returned only warnings, the user is asked what to do. Agreeing sets
            // ForceIgnoreWarnings and posts the same data a second time. Declining returns false
            // without clearing the form.
            if (Post.WarningsOnly)
            {
                // Check for warnings.
                if (Post.CheckWarnings())
                {
                    // User wants to force.
                    Post.ForceIgnoreWarnings = true;
                    PostAdj();
                }
                else
                {
                    //No force.
                    return false;
                }
            }

            cChain.LastVisible = true;  // Last can be seen.  For something like 2.2.3 which failed
            // A post error keeps every entry and sends focus back to the warehouse box.
            if (Window.mBoxPostError())
            {
                cChain.ToFocus = tbStdWhse;  // go to warehouse if fail.  This is the case of queue save fails.
                cChain.ForceFocus();
                return false;
            }

            // Update the Serial Location if an adjustment
            // and serial scan .  We skip expense (_23)...no serial.
            if (EProgram != gclsInfo.eProgram.eExpenses)
                gmdlBins.UpdateSerialLocation();

            // Plate work runs only after the stock post succeeded. Its own errors are shown but do
            // not change the true result.
            CheckLP();

            // A partial clear skips Clear's full-clear warehouse branch, so focus returns to the
            // stock code, or to the serial box when serial is scanned first.
            Clear(false);

            return true;
        }

        /// <summary>
        /// Chooses the posting call: expenses and receipts have their own, while adjustments and
        /// physicals share PerformINVTMA. PerformPost judges the outcome through Post.WarningsOnly
        /// and Window.mBoxPostError.
        /// </summary>
        private bool PostAdj()
        {
            if (EProgram == gclsInfo.eProgram.eExpenses)
                return Post.PerformINVTME();
            if (EProgram == gclsInfo.eProgram.eReceipts)
                return Post.PerformReceipt();

            return Post.PerformINVTMA();
        }

        /// <summary>
        /// Plate steps run when a plate was typed or Create Plate is ticked. Stock is added to the
        /// plate only when creating the plate showed no error.
        /// </summary>
        private void CheckLP()
        {
            bool useLP = false;

            if (tbLP is object)
                useLP = tbLP.NotEmpty;

            if (cbCreateParent is object && cbCreateParent.Checked)
                useLP = true;

            if (!useLP)
                return;

            if (!CreateLP())
                return;

            AddStockToPlate();

        }

        /// <summary>
        /// Saves the posted quantity and posts a plate header with quantity 1, the PalletContainer
        /// container and the typed plate, if any, as parent. It then restores the quantity for
        /// AddStockToPlate. Plate is emptied before and after, so neither plate call carries an
        /// earlier value.
        /// </summary>
        private bool CreateLP()
        {
            Post.SaveQuantity();

            Post.Quantity = 1;

            Post.Container = GlobalInfo.Info.FindIfExists("PalletContainer", "", gclsInfo.eProgram.eUnknown, "PALLET");

            Post.ParentPlate = string.Empty;

            Post.Plate = string.Empty;

            if (tbLP is object)
            {
                Post.ParentPlate = tbLP.Text;
            }

            Post.ClearExtra();

            Post.PerformLPMaster();

            if (cbCreateParent is object && cbCreateParent.Checked)
            {
                // The notice shows Post.ParentPlate as it stands after PerformLPMaster.
                cChain.Notice = "Created LP : " + Post.ParentPlate;
            }

            Post.Plate = string.Empty;

            // The quantity goes back to the posted value so that the detail post in
            // AddStockToPlate uses it.
            Post.RestoreQuantity();

            return !Window.mBoxPostError("Error creating license plate");

        }

        private bool AddStockToPlate()
        {
            // Adds Merge to the extra input that CreateLP cleared, then posts the stock onto the
            // plate and reports any error.
            Post.AddExtraXMLIn("Merge", "No");

            GlobalInfo.gblMessage.ShowMessage("Adding stock to License Plate");

            Post.PerformLPDetail();

            return !Window.mBoxPostError("Error adding stock to license plate");

        }

        #endregion

        #region Form Load

        /// <summary>
        /// Only wires Load. Options and controls are built when Load fires, after the subclass
        /// constructor has called Start and set Program.
        /// </summary>
        public clsFrmAdjustments(gclsInfo.eProgram program) : base(program)
        {
            Load += frm_Load;
        }

        /// <summary>
        /// Reads every option first, then creates the controls. Each option decides whether a field
        /// is created and where it sits relative to the stock code.
        /// </summary>
        private void frm_Load(object sender, EventArgs e)
        {
            if (!StartLoad())
                return;

            bRealTime = GlobalInfo.Info.IsYes("RealTimeInv");

            // Every option below is read under the program value that WhichParameters returns for
            // EProgram.
            gclsInfo.eProgram eProgOptions = GlobalInfo.Info.WhichParameters(EProgram);
            sDefaultWhse = GlobalInfo.Info.FindInfoString("DefaultWhse", string.Empty, eProgOptions);
            bWhseFlag = GlobalInfo.Info.IsValue("Restrict", "WhseFlag", string.Empty, eProgOptions);
            bWhseToUse = GlobalInfo.Info.IsValue("Yes", "WhseToUse", string.Empty, eProgOptions);
            showCurrent = GlobalInfo.Info.IsValue("Display", "CurrentQty", string.Empty, eProgOptions);
            GLOption = GlobalInfo.Info.FindInfoString("AskGL", string.Empty, eProgOptions);
            sGLDefault = GlobalInfo.Info.FindInfoString("GLDefault", string.Empty, eProgOptions);
            bGLReset = GlobalInfo.Info.IsYes("GLReset", string.Empty, eProgOptions);
            bQueryBucket = GlobalInfo.Info.IsYes("QueryBucket", string.Empty, eProgOptions);
            sLP = GlobalInfo.Info.FindInfoString("LP", string.Empty, eProgOptions);

            // btnCtrl picks the field the last button is attached to. It is the serial box when
            // WhseFlag restricts and serial is scanned first, the warehouse box when that box is
            // created before the stock code, and otherwise the stock code. The first two cases
            // never both hold, since one needs bWhseFlag true and the other false.
            Control btnCtrl = null;

            if (GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eSerial)
            {
                tbSerial = cChain.CreateTB(eFieldType.Serial);
                cChain.CheckSerialZeroOK = false;
                if (Program == gclsInfo.eProgram.eReceipts)
                {
                    cChain.CheckSerialIgnoreFirstScan = true;
                }
            }

            if (bWhseFlag && GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eSerial)
            {
                btnCtrl = tbSerial.Parent;
            }

            // Warehouse box placement: with neither Restrict nor WhseToUse it is created before
            // the stock code, with WhseToUse and no Restrict it is created after, and Restrict
            // creates none.
            if (!bWhseFlag && !bWhseToUse)
            {
                tbStdWhse = cChain.CreateTB(eFieldType.Warehouse);
                tbStdWhse.LostFocus += tbWH_LostFocus;
                btnCtrl = tbStdWhse.Parent;
            }

            tbStock = cChain.CreateStockCode();

            if (btnCtrl is null)
            {
                btnCtrl = tbStock.Parent;
            }

            cChain.AddLastButton(btnCtrl);

            if (!bWhseFlag && bWhseToUse)
            {
                tbStdWhse = cChain.CreateTB(eFieldType.Warehouse);
                tbStdWhse.LostFocus += tbWH_LostFocus;
            }

            if (showCurrent)
            {
                tbCurrentQty = cChain.CreateTB(eFieldType.Other, "CurrentQty", "Current Qty:", 100);
                tbCurrentQty.Enabled = false;
            }

            tbQuantity = cChain.CreateQty();

            tbStock.Qty = tbQuantity;

            tbBin = cChain.CreateTB(eFieldType.Bin);

            // The serial box is created here unless it was already created first for serial-first
            // scanning.
            if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eSerial)
            {
                tbSerial = cChain.CreateTB(eFieldType.Serial);
            }

            tbLot = cChain.CreateTB(eFieldType.Lot);

            cChain.AddRevRel(ref tbRevision, ref tbRelease);

            if (GLOption == "Optional" || GLOption == "Required")
            {
                tbGL = cChain.CreateTB(eFieldType.Other, "GL", "G/L Code", 150);
                tbGL.Text = sGLDefault;
            }

            // For example, RequireAC contains AC and starts with Require, so it adds both
            // controls. Allow adds only the checkbox, and Accept adds only the plate box.
            if (sLP == "Allow" || sLP.Contains("AC"))
            {
                cbCreateParent = cChain.CreateCB("cbCreateParent", "Create Plate?");
            }

            if (sLP.StartsWith("Accept") || sLP.StartsWith("Require"))
            {
                tbLP = cChain.CreateTB(eFieldType.Plate);
            }


            tbReference = cChain.CreateTB(eFieldType.Reference);

            tbNote = cChain.CreateTB(eFieldType.Notation);

            Controls.Add(cChain.AddButtons());

            cChain.AutoPost = GlobalInfo.Info.IsYes("AutoPost");

            gmdlMenus.AddQueries(this);
            gmdlMenus.AddModules(this);
            gmdlMenus.AddHelp(this);
            gmdlMenus.AddContextMenu(this);

            tbQuantity.UOMDisplay = GlobalInfo.Info.IsNotNo("UOMDisplay", string.Empty, EProgram);

            imgSignal = NetworkStatus.CreateImage();
            Controls.Add(imgSignal);

            bMaximized = Window.Restore(this);

            // BeginInvoke queues CheckSettings on the message loop, so it runs only after this
            // Load handler has returned.
            CallCheckSettings Callcs = CheckSettings; // Must kick off at end of Load
            BeginInvoke(Callcs);

            Activated += frm_Activated;
            // Called once directly so the activation handling also runs now, not only on later
            // activations.
            frm_Activated(sender, e);

        }

        private delegate void CallCheckSettings();

        /// <summary>
        /// Warehouse and trimmed stock code of the last current-quantity fetch. tbStock_LostFocus
        /// skips the query when both still match.
        /// </summary>
        private string static_tbStock_LostFocus_lastWhse = string.Empty; // variable for tbStock_LostFocus

        private string static_tbStock_LostFocus_lastStk = string.Empty; // variable for tbStock_LostFocus
        /// <summary>
        /// Acts only for physicals. A non-empty warehouse is looked up, and if it uses bins it is
        /// rejected and focus is forced back to it.
        /// </summary>
        private void tbWH_LostFocus(object sender, EventArgs e)
        {
            if (EProgram != gclsInfo.eProgram.ePhysicals)
            {
                return;
            }

            // Physicals only allow single bin warehouses
            if (tbStdWhse.Empty)
            {
                return;
            }

            GlobalInfo.WhseLookup.Lookup(tbStdWhse.Text);

            if (GlobalInfo.WhseLookup.Bins)
            {
                Window.mBoxError("Physicals not allowed on multi-bin warehouses");
                cChain.ForceFocus(tbStdWhse);
            }

        }

        /// <summary>
        /// With WhseToUse on, the stock's warehouse-to-use becomes the default and is copied into
        /// the warehouse box if one exists. With CurrentQty displayed, it then fetches the quantity
        /// of that stock in the chosen warehouse. For example, leaving stock ABC in warehouse W1
        /// twice runs one query, and switching to W2 runs another.
        /// </summary>
        private void tbStock_LostFocus(object sender, EventArgs e)
        {
            if (tbStock.Empty)
            {
                return;
            }

            if (bWhseToUse)
            {
                sDefaultWhse = GlobalInfo.StockLookup.WarehouseToUse;
                if (tbStdWhse is object)  // first scan is likely serial
                    tbStdWhse.Text = sDefaultWhse;
                cChain.SetFirstFocus(true);
            }

            if (!showCurrent)
            {
                return;
            }

            // The warehouse box, when present, takes precedence over the stored default.
            string msg = sDefaultWhse;
            if (tbStdWhse is object)
                msg = tbStdWhse.Trimmed;

            if (static_tbStock_LostFocus_lastWhse == msg && static_tbStock_LostFocus_lastStk == tbStock.Text)
                return;

            if (string.IsNullOrEmpty(msg) || tbStock.Empty)
                return;

            static_tbStock_LostFocus_lastWhse = msg;
            static_tbStock_LostFocus_lastStk = tbStock.Trimmed;

            tbCurrentQty.Text = GlobalInfo.StockLookup.QuantityToString(AskQuery.StockInWhse(static_tbStock_LostFocus_lastStk, static_tbStock_LostFocus_lastWhse));
        }

        #endregion
    }

    /// <summary>
    /// Backflushing form. SetupOptionsNew turns the AskRoute, IssueFrom and Levels options into
    /// flags that decide which controls exist. PerformPost then reads each value from its control
    /// when the flag says the control exists, and from the stored default otherwise.
    /// </summary>
    internal class clsFrmBackFlush : DirectForm
    {

        // Local Variables

        // Send to location:
        private CheckBox withEventsField_cbIssueFrom;
        /// <summary>
        /// Assigning a checkbox moves the CheckStateChanged handler to the new one.
        /// </summary>
        private CheckBox cbIssueFrom
        {
            get { return withEventsField_cbIssueFrom; }
            set
            {
                if (withEventsField_cbIssueFrom != null)
                {
                    withEventsField_cbIssueFrom.CheckStateChanged -= cbIssueFrom_CheckStateChanged;
                }

                withEventsField_cbIssueFrom = value;

                if (withEventsField_cbIssueFrom != null)
                {
                    withEventsField_cbIssueFrom.CheckStateChanged += cbIssueFrom_CheckStateChanged;
                }
            }
        }

        /// <summary>
        /// dIssueWH is the issue warehouse posted when no box exists, or the box's default.
        /// bIssueCB and bIssueTB decide whether the checkbox and the box are created, and
        /// bIssueWhse takes dIssueWH from the warehouse's CompWhse.
        /// </summary>
        private myTextbox tbIssueWhse;
        private string dIssueWH;  // default
        private bool bIssueCB;
        private bool bIssueTB;
        private bool bIssueFrom;  // default
        private bool bIssueWhse;

        // One level only

        private CheckBox cbLevel;
        /// <summary>
        /// bLevel decides whether the Levels checkbox is created. bLevelDefault is its initial
        /// state, or the fixed BFLevel value when no checkbox exists.
        /// </summary>
        private bool bLevel;
        private bool bLevelDefault;

        // Warehouse

        private myTextbox withEventsField_tbWH;
        /// <summary>
        /// Assigning a box moves the LostFocus handler to the new one, so leaving it refreshes the
        /// route and issue defaults.
        /// </summary>
        private myTextbox tbWarehouse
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
        /// sWH and sBin are the configured defaults. bAskWH and bAskBin decide whether boxes are
        /// created for them or the defaults are posted as they are.
        /// </summary>
        private string sWH;
        private string sBin;
        private bool bAskWH;
        private bool bAskBin;

        // Picking Route
        private myTextbox tbRoute;
        /// <summary>
        /// dRoute is the route default or fixed route, bRoute creates the route box, and bRouteWhse
        /// takes the route from the looked-up warehouse.
        /// </summary>
        private string dRoute;
        private bool bRoute;
        private bool bRouteWhse;

        /// <summary>
        /// bLabels prints labels after a post, and bCheck loads the BOM and asks for lot and serial
        /// details before posting.
        /// </summary>
        private bool bLabels;
        private bool bCheck;

        private bool bRealTime;

        /// <summary>
        /// Holds the BOM loaded by GetBOM. It is replaced on each call and read by AskLSInfo and
        /// AddSerials.
        /// </summary>
        private clsLSInfo cList = null;

        #region Options

        private void SetupOptionsNew()
        {

            sWH = GlobalInfo.Info.FindInfoString("Whse", "", GlobalInfo.gblProgram);

            // Warehouse and bin defaults are read under gblProgram, while AskWhse and AskBin are
            // read under eBackFlushing and count as on unless set to No.
            bAskWH = GlobalInfo.Info.IsNotNo("AskWhse", "", gclsInfo.eProgram.eBackFlushing);

            sBin = GlobalInfo.Info.FindInfoString("Bin", "", GlobalInfo.gblProgram);

            bAskBin = GlobalInfo.Info.IsNotNo("AskBin", "", gclsInfo.eProgram.eBackFlushing);

            // Normal Routing
            bRoute = false;
            bRouteWhse = false;
            dRoute = string.Empty;

            // D-Route shows the route box prefilled from Route, and F-Route posts Route with no
            // box. D-Control shows the box prefilled from the warehouse's route, and F-Control
            // posts that route with no box. Any other value gives no box and an empty route.
            switch (GlobalInfo.Info.FindInfoString("AskRoute", string.Empty, GlobalInfo.gblProgram))
            {
                case "D-Route":
                    {
                        bRoute = true;
                        dRoute = GlobalInfo.Info.FindInfoString("Route", string.Empty, GlobalInfo.gblProgram);

                        break;
                    }

                case "F-Route":
                    {
                        dRoute = GlobalInfo.Info.FindInfoString("Route", string.Empty, GlobalInfo.gblProgram);

                        break;
                    }

                case "D-Control":
                    {
                        bRoute = true;
                        bRouteWhse = true;

                        break;
                    }

                case "F-Control":
                    {
                        bRouteWhse = true;

                        break;
                    }

            }

            // By default the checkbox is shown and ticked, with an issue warehouse box. D-Issue
            // and F-Issue take IssueWhse, D-Control and F-Control take the warehouse's CompWhse,
            // and the F values create no box. Only D-Whse and unmatched values keep the checkbox,
            // and both also keep the box, so whenever cbIssueFrom exists tbIssueWhse does too.
            bIssueCB = true;
            bIssueTB = true;
            bIssueFrom = true;
            bIssueWhse = false;
            dIssueWH = string.Empty;

            switch (GlobalInfo.Info.FindInfoString("IssueFrom", string.Empty, GlobalInfo.gblProgram))
            {
                case "D-Whse":
                    {
                        bIssueFrom = true;
                        break;
                    }

                case "F-Whse":
                    {
                        bIssueFrom = true;
                        bIssueCB = false;
                        bIssueTB = false;
                        break;
                    }

                case "D-Issue":
                    {
                        bIssueFrom = false;
                        bIssueCB = false;
                        dIssueWH = GlobalInfo.Info.FindInfoString("IssueWhse", string.Empty, GlobalInfo.gblProgram);
                        break;
                    }

                case "F-Issue":
                    {
                        bIssueFrom = false;
                        bIssueCB = false;
                        bIssueTB = false;
                        dIssueWH = GlobalInfo.Info.FindInfoString("IssueWhse", string.Empty, GlobalInfo.gblProgram);
                        break;
                    }

                case "D-Control":
                    {
                        bIssueFrom = false;
                        bIssueCB = false;
                        bIssueWhse = true;
                        break;
                    }

                case "F-Control":
                    {
                        bIssueFrom = false;
                        bIssueCB = false;
                        bIssueTB = false;
                        bIssueWhse = true;
                        break;
                    }

            }

            // D-On shows the checkbox ticked. F-Off and F-On create no checkbox and fix BFLevel to
            // false or true. Any other value shows it unticked.
            bLevel = true;
            bLevelDefault = false;

            switch (GlobalInfo.Info.FindInfoString("Levels", string.Empty, GlobalInfo.gblProgram))
            {
                case "D-On":
                    {
                        bLevelDefault = true;
                        break;
                    }

                case "F-Off":
                    {
                        bLevel = false;
                        break;
                    }

                case "F-On":
                    {
                        bLevel = false;
                        bLevelDefault = true;
                        break;
                    }

                default:
                    {
                        bLevelDefault = false;
                        break;
                    }

            }

        }

        private void SetupOptions()
        {
            // Check set to Yes turns on the BOM and lot/serial step in PerformPost.
            bCheck = GlobalInfo.Info.IsYes("Check", string.Empty, GlobalInfo.gblProgram);
        }
        #endregion

        #region Clear and Close
        internal override void Clear()
        {
            // The parameterless Clear always means a full clear.
            Clear(true);
        }

        /// <summary>
        /// A full clear reapplies every default from a lookup of sWH, and the CompWhse and Route
        /// that lookup gives feed the issue warehouse and route in Control modes. A partial clear
        /// only empties the entry fields and resets the bin to sBin and the label quantity to 1.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            Post.Clear();

            tbStdStock.Clear();

            tbQuantity.Clear();

            if (tbBin is object)
            {
                tbBin.Clear();
                tbBin.Text = sBin;
            }

            tbLot.Clear();

            ClearNoteAndReference(ClearAll);

            if (tbLabelCode is object)
            {
                tbLabelCode.Clear();
            }

            if (tbLabelQty is object)
            {
                tbLabelQty.Clear();
                tbLabelQty.Text = "1";
            }

            if (ClearAll)
            {
                GlobalInfo.WhseLookup.Lookup(sWH);

                // Default the Send-To Location
                if (bLevel)
                {
                    cbLevel.Checked = bLevelDefault;
                }

                if (bIssueCB)
                {
                    cbIssueFrom.Checked = bIssueFrom;
                }

                if (bIssueWhse)
                {
                    dIssueWH = GlobalInfo.WhseLookup.CompWhse;
                }

                if (bIssueTB)
                {
                    tbIssueWhse.Text = dIssueWH;
                }

                // Default the Pick from Location
                if (bRouteWhse)
                {
                    dRoute = GlobalInfo.WhseLookup.Route;
                }

                if (bRoute)
                {
                    tbRoute.Text = dRoute;
                }

                if (tbWarehouse is object)
                {
                    tbWarehouse.Text = sWH;
                }

                GlobalInfo.WhseLookup.Lookup(sWH);
            }

            cChain.FirstFocus(true);
            cChain.ForceFocus();

        }
        #endregion

        #region BOM
        /// <summary>
        /// Uses Post.StockCode and Post.Route, so it must run after PerformPost has filled stock
        /// and route. A failed load shows cList.ErrorMessage and returns false.
        /// </summary>
        private bool GetBOM()
        {
            cList = new clsLSInfo();

            msg.Message = "Retrieving BOM";
            msg.Show();

            bool result;
            result = cList.LoadBOM(Post.StockCode, Post.Route);

            msg.Hide();

            if (!result)
            {
                var argA = cList.ErrorMessage.ToString();
                MessageBox.Show(argA, "SYSPRO e.Net", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            return result;
        }

        /// <summary>
        /// Shows the lot form modally while this form is hidden, passing in the BOM and the entered
        /// quantity. Cancel ends the post. Serials are created before the serial list is handed to
        /// Post.
        /// </summary>
        private bool AskLSInfo()
        {

            My.MyProject.Forms.frmLots.LSInfo = cList;
            var withBlock = My.MyProject.Forms.frmLots;
            {
                withBlock.ParentQty = tbQuantity.Quantity;
                // Group serial scan together
                withBlock.Initialize();

                // Hidden while the dialog is open and shown again afterwards. DoEvents processes
                // pending messages so the form is redrawn before the post continues.
                Hide();
                bool cancel = withBlock.ShowDialog() == DialogResult.Cancel;
                Show();
                Application.DoEvents();

                if (cancel)
                    return false;
            }

            if (cList.LotInfo is object)
            {
                Post.LotList = cList.LotInfo;
            }

            if (cList.SerialInfo is object)
            {
                AddSerials();
                Post.SerialList = cList.SerialInfo;
            }

            return true;
        }

        /// <summary>
        /// Creates a serial for each component whose Quantity is -1. It uses the warehouse box
        /// value, or sWH when no box exists, and always returns true.
        /// </summary>
        private bool AddSerials()
        {
            msg.Message = "Creating Serials";
            msg.Show();

            string Whse = sWH;
            if (tbWarehouse is object)
                Whse = tbWarehouse.Text;

            foreach (LSDetail.LotSerialDetail Comp in cList.SerialInfo.SerialList)
            {
                // For this to work, the serial will not already exists.
                if (Comp.Quantity == -1)
                {
                    AddSerial(Comp.Component, Whse, Comp.LSInfo);
                }

            }

            msg.Hide();

            return true;
        }

        /// <summary>
        /// Builds a CreateSerial XML document holding stock, warehouse and serial, posts it as
        /// EDIGSC, and returns true.
        /// </summary>
        private bool AddSerial(string Stock, string Whse, string Serial)
        {
            gclsXML GenerateSerialString = new gclsXML();

            GenerateSerialString.AddLevel("CreateSerial");

            GenerateSerialString.AddTag("StockCode", Stock);
            GenerateSerialString.AddTag("Warehouse", Whse);
            GenerateSerialString.AddTag("SerialNumber", Serial);

            GenerateSerialString.Close();

            GlobalInfo.SYSPRO.Post("EDIGSC", GenerateSerialString.XMLString);

            return true;
        }



        #endregion

        #region PostBackflush
        /// <summary>
        /// Fills Post from the options and controls in a fixed order, stopping at the first failed
        /// check, then posts the backflush. When Post.ErrorMessage is set, the entries stay and
        /// focus returns to the first field. Otherwise labels are printed and the entries cleared.
        /// </summary>
        public override bool PerformPost()
        {
            bool result = false;
            Post.Clear();



            Post.RealTimeGL = bRealTime;

            // One Level
            if (bLevel)
            {
                Post.BFLevel = cbLevel.Checked;
            }
            else
            {
                Post.BFLevel = bLevelDefault;
            }

            // Send TO Location
            if (bIssueCB)
            {
                Post.BFIssue = cbIssueFrom.Checked;
            }
            else
            {
                Post.BFIssue = false;
            }

            // An issue warehouse is needed only when BFIssue is false. It comes from the box when
            // one exists, and otherwise from the stored dIssueWH.
            if (!Post.BFIssue)
            {
                if (bIssueTB)
                {
                    if (!gmdlChecks.CheckIssueWH(tbIssueWhse))
                        return result;
                }
                else
                {
                    Post.IssueWarehouse = dIssueWH;
                }
            }

            // Pick From Location...LOCATION
            if (bAskWH)
            {
                if (!gmdlChecks.CheckWH(tbWarehouse))
                    return result;
            }
            else
            {
                Post.Warehouse = sWH;
            }

            if (bRoute)
            {
                if (!gmdlChecks.CheckRoute(tbRoute))
                    return result;
            }
            else
            {
                Post.Route = dRoute;
            }



            if (!gmdlChecks.CheckStk(tbStdStock))
                return result;

            if (!gmdlChecks.CheckQty(tbQuantity))
                return result;

            if (bAskBin)
            {
                if (!gmdlChecks.CheckBin(tbBin))
                    return result;
            }
            else
            {
                Post.Bin = sBin;
            }

            if (!gmdlChecks.CheckLot(tbLot))
                return result;

            if (!gmdlChecks.CheckRef(tbReference))
                return result;

            if (!gmdlChecks.CheckNote(tbNote))
                return result;

            // Checked here so that Convert.ToInt32 in CheckLabels receives a whole number.
            if (tbLabelQty is object && !GlobalInfo.TryParseInt32(tbLabelQty.Text))
            {
                Window.mBoxError("Label quantity must be a whole number");
                return result;
            }

            // The serial is added with Post.Quantity as left by the quantity check.
            if (tbSerial.Text.Length > 0)
            {
                Post.AddSerial(tbSerial.Text, Post.Quantity);
            }

            // Load BOM
            if (bCheck)
            {
                // GetBOM needs stock and route already in Post, which is why this step follows all
                // the field checks.
                if (!GetBOM())
                    return result;
                if (!AskLSInfo())
                    return result;
            }

            if (!Post.PerformBackFlush())
                return result;

            // A posting error message is shown directly and the entries are kept. Labels and
            // clearing happen only when there is no message.
            if (Post.ErrorMessage.Length > 0)
            {
                MessageBox.Show(Post.ErrorMessage, "Posting Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                cChain.FirstFocus();
                cChain.ForceFocus();
            }
            else
            {
                CheckLabels();
                Clear(false);
            }

            cChain.LastVisible = true;

            return result;
        }


        private void CheckLabels()
        {
            // bLabels is set when Labels is Yes or Operator. The label count text has already been
            // confirmed a whole number in PerformPost.
            if (!bLabels)  // Labels is set to true if labels or operator.
                return;

            Post.LabelType = "BACKFLUSH";

            gmdlChecks.CheckQty(tbQuantity);

            if (tbLabelCode is object)
            {
                Post.LabelCode = tbLabelCode.Text;
            }

            if (tbLabelQty is object)
            {
                Post.LabelCount = Convert.ToInt32(tbLabelQty.Text);
            }

            Post.PerformEDISCL();

            Window.mBoxPostError();

            return;
        }
        #endregion

        #region Form Load
        /// <summary>
        /// Wires Load and then calls Start. Options and controls are built only when Load fires.
        /// </summary>
        public clsFrmBackFlush() : base(gclsInfo.eProgram.eBackFlushing)
        {
            Load += frm_Load;
            Start("BackFlush", "Backflushing");
        }
        private delegate void CallPost();

        private void frm_Load(object sender, EventArgs e)
        {
            if (!StartLoad())
                return;

            // Options are read first because every control created below is created or skipped by
            // these flags.
            SetupOptionsNew();
            bRealTime = GlobalInfo.Info.IsYes("RealTimeInv");

            // Create Controls

            // Issue Routing
            if (bIssueCB)
                cbIssueFrom = cChain.CreateCB("IssueFrom", "Issue from 'warehouse to use'");

            // The issue warehouse box comes before the warehouse box unless its value comes from
            // the warehouse (Control modes). In that case it is created after it, so leaving the
            // warehouse box fills it first.
            if (bIssueTB && !bIssueWhse)
                tbIssueWhse = cChain.CreateTB(eFieldType.Warehouse, "IssueWhse", "Issue Whse:");

            // One Level
            if (bLevel)
                cbLevel = cChain.CreateCB("Level", "Backflush all Levels");

            if (bAskWH)
            {
                tbWarehouse = cChain.CreateTB(eFieldType.Warehouse);
                cChain.AddLastButton(tbWarehouse.Parent);
            }

            if (bIssueTB && bIssueWhse)
                tbIssueWhse = cChain.CreateTB(eFieldType.Warehouse, "IssueWhse", "Issue Whse:");

            if (bRoute)
                tbRoute = cChain.CreateTB(eFieldType.Other, "Route", "Route:", 30);

            tbStdStock = cChain.CreateStockCode();

            // The last button is attached to the warehouse box when one is asked for, and
            // otherwise to the stock code.
            if (!bAskWH)
                cChain.AddLastButton(tbStdStock.Parent);

            tbQuantity = cChain.CreateQty();
            tbStdStock.Qty = tbQuantity;

            if (bAskBin)
                tbBin = cChain.CreateTB(eFieldType.Bin);

            tbSerial = cChain.CreateTB(eFieldType.Serial);
            cChain.CheckSerialOverride = false;
            tbLot = cChain.CreateTB(eFieldType.Lot);

            tbReference = cChain.CreateTB(eFieldType.Reference);
            tbNote = cChain.CreateTB(eFieldType.Notation);

            // Yes prints labels with no label code box, and Operator adds a Label box. LabelQty
            // set to Ask adds a count box, which Clear presets to 1.
            switch (GlobalInfo.Info.FindInfoString("Labels", "", EProgram))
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

            SetupOptions();

            // A full clear applies every default before the form is first shown.
            Clear(true);

            bMaximized = Window.Restore(this);

            Activated += frm_Activated;
            frm_Activated(sender, e);

        }

        #endregion

        #region Events
        private void cbIssueFrom_CheckStateChanged(object sender, EventArgs e)
        {
            // The issue box is editable only while the checkbox is unticked, because a ticked box
            // sets BFIssue and PerformPost then checks no issue warehouse.
            tbIssueWhse.Enabled = !cbIssueFrom.Checked;
            Window.SetFieldBkgrd(tbIssueWhse);
        }

        /// <summary>
        /// Skips the lookup when the text matches the warehouse already looked up. Otherwise it
        /// refreshes the route and issue warehouse defaults. For example, with AskRoute and
        /// IssueFrom both D-Control, leaving the box with W2 fills the route box with W2's route
        /// and the issue box with W2's CompWhse.
        /// </summary>
        private void tbWH_LostFocus(object sender, EventArgs e)
        {
            if (tbWarehouse.Text == GlobalInfo.WhseLookup.Warehouse)
            {
                return;
            }

            GlobalInfo.WhseLookup.Lookup(tbWarehouse.Text);

            if (bRouteWhse)
            {
                dRoute = GlobalInfo.WhseLookup.Route;
            }

            if (bRoute)
            {
                tbRoute.Text = dRoute;
            }

            if (bIssueWhse)
            {
                dIssueWH = GlobalInfo.WhseLookup.CompWhse;
            }

            if (bIssueTB)
            {
                tbIssueWhse.Text = dIssueWH;
            }
        }

        #endregion

    }
}
