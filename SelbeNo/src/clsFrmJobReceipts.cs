/*
 * Records production receipts against existing jobs, or creates a job from a stock code and
 * warehouse and then receipts it. When the form loads it reads the program's configuration flags
 * once and adds to cChain only the fields those flags call for. The job and operation events look
 * the job up and decide how quantities, lots, bins and license plates are handled. A post runs
 * PerformPost, then CheckEntries, which validates the fields and fills Post, then PerformActions,
 * which does job creation, material issue, labor, scrap, the receipt or job close, warehouse
 * transfer, labels and plates, and finally Clear. An optional one-second timer repeats
 * CheckEntries and PerformActions for each scale weight or trigger response. State kept across
 * posts includes the current carton and pallet plates, the pallet item count iCnt and a per-job,
 * per-operation cache of operation CFF values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using SelbeNo.myControls;
using SelbeNo.My;
using System.Threading;

namespace SelbeNo
{
    /// <summary>
    /// The fields fall into two groups: configuration flags set once in frm_Load, and per-post or
    /// per-pallet state that the check, post and plate methods share.
    /// </summary>
    public class clsFrmJobReceipts : DirectForm
    {
        /// <summary>
        /// Used for the operation CFF lookup in InterOpCFF and for the plate query that rebuilds
        /// the catch-weight list in tbJob_Event.
        /// </summary>
        private AskQueryClass AskQuery = new AskQueryClass();
        /// <summary>
        /// LookupLP hands this to LP as its AskQuery when LP has none, so the warehouse, bin and
        /// line quantities checked in ValidateLP and CheckEntries are read back from here.
        /// </summary>
        private AskQueryClass AskQuery2 = new AskQueryClass();
        private bool bWhseTransfer = false;
        private gclsLP LP = new gclsLP();
        /// <summary>
        /// When true, every successful post is followed by a full Clear(true) that empties the job
        /// field. When false, only a completed job causes a full clear.
        /// </summary>
        bool bClearAll = true;

        /// <summary>
        /// Compared with the job text in tbJob_Event. It is reset to empty in Clear and whenever a
        /// job is rejected, so the next job entry runs the lookup again.
        /// </summary>
        string sLastJob = string.Empty;
        string sComplete = string.Empty;
        /// <summary>
        /// Holds the item document that PerformAutoKitIssue serializes and passes to
        /// PerformJobIssue.
        /// </summary>
        string IssueXML;
        string sCreateJobsUOM = "S";

        /// <summary>
        /// Operation numbers from the IncQtyByScrap setting. When a post is made against one of
        /// these operations and scrap is entered, the scrap is added to the posted quantity before
        /// the job-create call.
        /// </summary>
        List<int> opsQtyAdj = new List<int>();
        /// <summary>
        /// The unit the operator enters quantities in. It comes from the job or from the stock
        /// lookup, depending on GlobalInfo.Info.UOM, and CheckEntries converts to Job.UOM when the
        /// two differ.
        /// </summary>
        string sUOM;
        bool bDispQty;
        bool bDispUOM;
        bool bDispStk;

        clsJobUtilities Job = new clsJobUtilities();
        string sLastPalletJob = string.Empty;

        bool bQtyFromPrevOp;
        bool bCreateJob;
        bool bAllowUnconfirmed = false;
        bool bAllowComplete = false;
        System.Windows.Forms.CheckBox cbComplete;
        bool bAllowCompleteZero;
        /// <summary>
        /// Set on each post. It is true only when zero-quantity completion is allowed, the complete
        /// box (if one exists) is ticked and the posted quantity is zero. In that case
        /// PerformActions closes the job instead of posting a receipt.
        /// </summary>
        bool tmpCompleteZero;

        /// <summary>
        /// Set from the complete flag during each post; PerformPost then forces a full clear.
        /// </summary>
        bool bJobCompleted = false;
        string sBinOption = string.Empty;
        string sBinDefault = string.Empty;

        string sLotCFFInfo = string.Empty;
        myTextbox tbCost;
        System.Windows.Forms.Button btnScrap;
        System.Windows.Forms.Button btnMaterial;
        gclsCFF CFF;
        string sAutoSerial;

        bool bLabels;
        bool bInterOpLabels;
        bool bDisplayJnl;
        /// <summary>
        /// The plate strings hold plate numbers made or entered during the current post (carton) or
        /// for the pallet currently being filled.
        /// </summary>
        string sStockPlate = string.Empty;
        string sStockLPLabel = string.Empty;
        string sStockContainer = string.Empty;

        System.Windows.Forms.Button btnPallet;
        System.Windows.Forms.Label lblPalletQty;
        string sCartonPlate = string.Empty;
        string sCartonLPLabel = string.Empty;
        string sCartonContainer = string.Empty;
        string sPalletPlate = string.Empty;
        string sPalletPlateCF = string.Empty;
        string sPalletLPLabel = string.Empty;
        string sPalletContainer = string.Empty;
        /// <summary>
        /// Minimum job priority. Zero turns the priority check in tbJob_Event off.
        /// </summary>
        int iPriorityCheck = 0;

        bool bCatchWeight;
        /// <summary>
        /// In catch-weight mode the entered quantity is moved here, and one unit is posted in its
        /// place.
        /// </summary>
        decimal dWeight = decimal.Zero;
        /// <summary>
        /// True unless LPProcessFlag is exactly "After". It decides whether the carton and pallet
        /// plate steps run before or after the receipt is posted.
        /// </summary>
        bool bLPProcessBeforePost = true;

        string sTrigger = string.Empty;
        TriggerType eTriggerType = TriggerType.Simple;

        bool bSerialAsRef;
        string sLotFlag;
        string sLotCFF;
        bool bJobAsSerial;
        bool bAskQty;

        bool bAllowOverrun = true;
        gclsInfo.eOverage OverageFlag;
        decimal OveragePct;

        bool bStockLP = false;
        bool bStockLPInterop = false;
        bool bStockLPAsk = false;

        bool bCartonLP = false;
        bool bCartonLPInterop = false;
        bool bCartonLPAsk = false;

        bool bPalletLP = false;
        bool bPalletLPInterop = false;
        bool bPalletLPAsk = false;
        bool bPalletLPCreate = false;
        bool bPalletLPDoesNotExist = false;
        bool bPalletLPEmpty = false;
        /// <summary>
        /// Items per pallet, taken from the stock lookup. When the pallet count iCnt reaches it,
        /// the pallet label is printed.
        /// </summary>
        int iPalletQty;
        bool bMergeLPDetail = false;
        /// <summary>
        /// Quantities already on the entered carton and pallet plates. CheckEntries fills them for
        /// the standard-quantity checks.
        /// </summary>
        decimal CurrentLPCartonQty = decimal.Zero;
        decimal CurrentLPPalletQty = decimal.Zero;

        myTextbox tbCartonLP;
        myTextbox tbPalletLP;

        eCtnLabels CtnLabels = eCtnLabels.None;
        string sCtnLabelCode;

        myTextbox tbTrigger;
        System.Windows.Forms.Button btnTrigger;
        System.Windows.Forms.Button btnTest;
        bool bTrigger = false;
        /// <summary>
        /// bTriggerInProcess is true while auto mode is running. bInTriggerEvent stops a timer tick
        /// from starting while an earlier tick is still being processed.
        /// </summary>
        bool bTriggerInProcess = false;
        bool bInTriggerEvent = false;
        System.Windows.Forms.Timer timerTrigger;
        /// <summary>
        /// Count of items on the current pallet. It is set from the plate detail response or
        /// incremented as list lines are added, and reset when the pallet is closed.
        /// </summary>
        int iCnt = 0;
        /// <summary>
        /// Quantity that the last plate detail post reported on the plate. A non-zero value
        /// triggers the carton plate label.
        /// </summary>
        decimal dLPQuantity = decimal.Zero;

        string sLPInteropCFF = string.Empty;
        /// <summary>
        /// Cache of the lowered operation CFF value, keyed by the job text followed by the
        /// operation number. For example, job "100" and operation 2 give the key "1002".
        /// </summary>
        Dictionary<string, string> dLPInterop = new Dictionary<string, string>();
        /// <summary>
        /// bInterop is true when the operation being posted is not the job's last one. bLPInterop
        /// says whether plate handling applies to such an operation.
        /// </summary>
        bool bInterop = false;
        bool bLPInterop = false;

        /// <summary>
        /// Set when auto mode is started with the "Auto Test" button. It skips the receipt post,
        /// the plate steps and the made-quantity update.
        /// </summary>
        bool bTestMode;

        /// <summary>
        /// Wires the load handler before Start runs, so frm_Load does the setup for this form.
        /// </summary>
        public clsFrmJobReceipts()
            : base(gclsInfo.eProgram.eJobReceipts)
        {
            Load += frm_Load;

            Start("JobReceipts", "Job Receipts");
        }

        /// <summary>
        /// Reads every setting first, then adds fields to cChain. The fields are added in the order
        /// the create calls below run, and which calls run depends on the flags read above them.
        /// </summary>
        private void frm_Load(object sender, EventArgs e)
        {
            // Stops setting up when StartLoad fails.
            if (!StartLoad()) { return; }

            RealTime = GlobalInfo.Info.IsYes("RealTimeWip");
            RealTime = true;
            Job.AutoIssue = GlobalInfo.Info.IsNotNo("AutoIssue", string.Empty, EProgram);
            Job.AutoIssueBin = GlobalInfo.Info.FindInfoString("AutoIssueBin", string.Empty, EProgram);
            Job.IssueCompletedAllocations = GlobalInfo.Info.IsYes("AutoIssueComplete", "", EProgram);
            Job.IssueToMaxOutstanding = GlobalInfo.Info.IsNotNo("AutoIssueMax", "", EProgram);
            Job.AutoIssueWhseBin = GlobalInfo.Info.IsYes("IssueUseWhseBin", string.Empty, EProgram);
            Job.NoMaterialOK = !GlobalInfo.Info.IsYes("IssueNoMaterialAbort", string.Empty, EProgram);
            // The bin is asked for during auto issue only when no fixed issue bin and no warehouse
            // bin are configured and AutoDepleteKits is not yes.
            if (string.IsNullOrEmpty(Job.AutoIssueBin) && !Job.AutoIssueWhseBin) { Job.AutoIssueAskBin = !GlobalInfo.Info.IsYes("AutoDepleteKits", "", gclsInfo.eProgram.eUniversal); }
            Job.AutoIssueLotsSerialsFlag = GlobalInfo.Info.FindInfoString("Check", string.Empty, GlobalInfo.gblProgram);
            // An empty setting becomes "No". Any other lot/serial value, or a bin that must be
            // asked for, sets AutoIssueCheck, which makes PerformAutoKitIssue visit each issued
            // item.
            if (string.IsNullOrEmpty(Job.AutoIssueLotsSerialsFlag)) { Job.AutoIssueLotsSerialsFlag = "No"; }
            Job.AutoIssueCheck = Job.AutoIssueLotsSerialsFlag != "No" || Job.AutoIssueAskBin;
            Job.AutoLabor = GlobalInfo.Info.IsYes("AutoLabor", string.Empty, EProgram);
            Job.Employee = GlobalInfo.Info.FindInfoString("LaborEmployee", "", EProgram);
            Job.Complete = GlobalInfo.Info.IsYes("LaborComplete", string.Empty, EProgram);
            Job.UseWCRates = GlobalInfo.Info.IsYes("UseWCRates", string.Empty, EProgram);
            bQtyFromPrevOp = GlobalInfo.Info.IsYes("QtyFromPrevOp", string.Empty, EProgram);
            bWhseTransfer = GlobalInfo.Info.IsYes("WhseTransfer", string.Empty, EProgram);
            // The Operation setting is compared in lower case: "yes" asks for the operation,
            // "last" always posts the last operation, and anything else needs no operation.
            switch (GlobalInfo.Info.FindInfoString("Operation", string.Empty, EProgram).ToLower())
            {
                case "yes": Job.eOperation = clsJobUtilities.OperationFlag.Ask; break;
                case "last": Job.eOperation = clsJobUtilities.OperationFlag.UseLast; break;
                default: Job.eOperation = clsJobUtilities.OperationFlag.NotRequired; break;
            }

            bQtyFromPrevOp = GlobalInfo.Info.IsYes("QtyFromPrevOp", string.Empty, EProgram);

            Job.Scrap = GlobalInfo.Info.IsYes("Scrap", string.Empty, EProgram);
            string sX;
            sX = GlobalInfo.Info.FindInfoString("IncQtyByScrap", string.Empty, EProgram);
            // The IncQtyByScrap list is split on commas. For "1,3", opsQtyAdj becomes [1,3]. A
            // part that fails to convert ends parsing and keeps the earlier numbers, so "1,x,3"
            // gives [1].
            try
            {
                if (sX.Length > 0)
                {
                    string[] sOps = sX.Split(',');
                    foreach (string o in sOps)
                    {
                        sX = o;
                        opsQtyAdj.Add(System.Convert.ToInt32(sX));
                    }
                }
            }
            catch { }

            Job.Material = GlobalInfo.Info.IsYes("RawMtrlCode", string.Empty, EProgram);
            Job.MaterialWhse = GlobalInfo.Info.IsYes("RawMtrlWhse", string.Empty, EProgram);
            Job.MaterialBin = GlobalInfo.Info.IsYes("RawMtrlBin", string.Empty, EProgram);
            Job.MaterialQty = GlobalInfo.Info.IsYes("RawMtrlQty", string.Empty, EProgram);

            bClearAll = GlobalInfo.Info.IsNotNo("Clear", string.Empty, EProgram);

            bDispQty = GlobalInfo.Info.IsYes("DisplayQtys", string.Empty, EProgram);
            bDispUOM = GlobalInfo.Info.IsYes("UOMDisplay", string.Empty, EProgram);
            bDispStk = GlobalInfo.Info.IsYes("DisplayStock", string.Empty, EProgram);
            bDisplayJnl = GlobalInfo.Info.IsYes("DisplayJnl", string.Empty, EProgram);

            bSerialAsRef = GlobalInfo.Info.IsYes("SerialAsRef", string.Empty, EProgram);
            sAutoSerial = GlobalInfo.Info.FindInfoString("AutoSerial", string.Empty, EProgram);

            sLotFlag = GlobalInfo.Info.FindInfoString("LotFlag", string.Empty, EProgram);
            // Any value other than "Job" or "CFF", including empty, becomes "Ask".
            if (sLotFlag != "Job" && sLotFlag != "CFF") { sLotFlag = "Ask"; }
            sLotCFF = GlobalInfo.Info.FindInfoString("LotCFF", string.Empty, EProgram);
            // Registers the lot CFF name with Job; tbJob_Event later reads the value back with
            // Job.LookupCFF.
            Job.AddCFFKey(sLotCFF);
            bJobAsSerial = GlobalInfo.Info.IsYes("JobAsSerial", string.Empty, EProgram);
            bAskQty = GlobalInfo.Info.IsNotNo("AskQty", string.Empty, EProgram);

            sBinOption = GlobalInfo.Info.FindInfoString("BinOption", string.Empty, EProgram);
            sBinDefault = GlobalInfo.Info.FindInfoString("BinDefault", string.Empty, EProgram);

            bStockLP = GlobalInfo.Info.IsYes("StockLP", string.Empty, EProgram);
            bStockLPInterop = GlobalInfo.Info.IsYes("StockLPInterop", string.Empty, EProgram);
            bStockLPAsk = GlobalInfo.Info.IsYes("StockLPAsk", string.Empty, EProgram);
            sStockLPLabel = GlobalInfo.Info.FindInfoString("StockLPLabel", string.Empty, EProgram);
            sStockContainer = GlobalInfo.Info.FindIfExists("StockContainer", string.Empty, gclsInfo.eProgram.eUnknown, "STOCK");
            sStockContainer = GlobalInfo.Info.FindIfExists("StockLPContainer", string.Empty, EProgram, sStockContainer);

            bCartonLP = GlobalInfo.Info.IsYes("CartonLP", string.Empty, EProgram);
            bCartonLPInterop = GlobalInfo.Info.IsYes("CartonLPInterop", string.Empty, EProgram);
            bCartonLPAsk = GlobalInfo.Info.IsYes("CartonLPAsk", string.Empty, EProgram);
            sCartonLPLabel = GlobalInfo.Info.FindInfoString("CartonLPLabel", string.Empty, EProgram);
            sCartonContainer = GlobalInfo.Info.FindIfExists("CartonContainer", string.Empty, gclsInfo.eProgram.eUnknown, "CARTON");
            sCartonContainer = GlobalInfo.Info.FindIfExists("CartonLPContainer", string.Empty, EProgram, sCartonContainer);

            bPalletLP = GlobalInfo.Info.IsYes("PalletLP", string.Empty, EProgram);
            bPalletLPInterop = GlobalInfo.Info.IsYes("PalletLPInterop", string.Empty, EProgram);
            bPalletLPAsk = GlobalInfo.Info.IsYes("PalletLPAsk", "", EProgram);
            bPalletLPCreate = GlobalInfo.Info.IsYes("PalletLPCreate", "", EProgram);
            bPalletLPEmpty = GlobalInfo.Info.IsYes("PalletLPEmpty", "", EProgram);
            sPalletLPLabel = GlobalInfo.Info.FindInfoString("PalletLPLabel", string.Empty, EProgram);

            // Only the exact value "After" moves the plate steps to after the receipt post.
            bLPProcessBeforePost = GlobalInfo.Info.FindIfExists("LPProcessFlag", string.Empty, EProgram, "Before") != "After";
            bMergeLPDetail = GlobalInfo.Info.IsYes("MergeLPDetail", string.Empty, EProgram);

            sLPInteropCFF = GlobalInfo.Info.FindInfoString("InteropCFF", string.Empty, EProgram);

            sPalletContainer = GlobalInfo.Info.FindIfExists("PalletContainer", string.Empty, gclsInfo.eProgram.eUnknown, "PALLET");
            sPalletContainer = GlobalInfo.Info.FindIfExists("PalletLPContainer", string.Empty, EProgram, sPalletContainer);
            // The pallet plate CFF name is read from the universal settings and registered with
            // Job, so tbJob_Event can fetch the job's current pallet plate.
            sPalletPlateCF = GlobalInfo.Info.FindInfoString("CFF", "JobPalletLP", gclsInfo.eProgram.eUniversal);
            Job.AddCFFKey(sPalletPlateCF);

            bCatchWeight = GlobalInfo.Info.IsYes("CatchWeight", string.Empty, EProgram);
            bTrigger = GlobalInfo.Info.IsYes("ScaleFlag", string.Empty, EProgram);
            if (bTrigger) { eTriggerType = TriggerType.Scale; }
            sTrigger = GlobalInfo.Info.FindInfoString("EmployeeScale", string.Empty, gclsInfo.eProgram.eUniversal);

            string sTmp = GlobalInfo.Info.FindInfoString("MinPriority", string.Empty, EProgram);
            // An empty setting leaves the minimum priority at zero, which disables the check.
            if (sTmp.Length > 0) { iPriorityCheck = System.Convert.ToInt32(sTmp); }

            sAutoSerial = GlobalInfo.Info.FindInfoString("AutoSerial", string.Empty, EProgram);

            Job.Basis = GlobalInfo.Info.FindInfoString("CostBasis", string.Empty, EProgram);
            // Only the exact text "Allowed" lets PerformActions repost a WIP-basis receipt at zero
            // cost.
            Job.ZeroCostOK = GlobalInfo.Info.FindInfoString("ZeroCost", string.Empty, EProgram) == "Allowed";

            // Possible values for Complete : Ask,AskOne,AskQty,SendNo,SendYes
            sComplete = GlobalInfo.Info.FindInfoString("Complete", string.Empty, EProgram);
            // An empty setting becomes "SendNo", so no checkbox is created and receipts are sent
            // with the job not complete.
            if (sComplete.Length == 0) { sComplete = "SendNo"; }

            bAllowComplete = GlobalInfo.Info.IsYes("AllowComplete", string.Empty, EProgram);
            bAllowCompleteZero = GlobalInfo.Info.IsYes("CompleteZero", string.Empty, EProgram);

            bAllowOverrun = GlobalInfo.Info.IsNotNo("AllowOverrun", string.Empty, EProgram);
            // The overage rule and percentage feed gmdlChecks.CheckOverage in PerformActions. The
            // percentage defaults to 0.
            OverageFlag = GlobalInfo.Info.TranslateOverage(GlobalInfo.Info.FindIfExists("Overage", string.Empty, EProgram, "Allow"));
            OveragePct = System.Convert.ToDecimal(GlobalInfo.Info.FindInfoInteger("OveragePct", string.Empty, EProgram, 0));

            bCreateJob = GlobalInfo.Info.IsYes("CreateJobs", string.Empty, EProgram);
            sCreateJobsUOM = GlobalInfo.Info.FindInfoString("CreateJobsUOM", string.Empty, EProgram);

            bAllowUnconfirmed = GlobalInfo.Info.IsYes("AllowUnconfirmed", string.Empty, EProgram);

            // In job-creation mode the operator enters a stock code and warehouse instead of a
            // job, and the job is created during the post.
            if (bCreateJob)
            {
                tbStdStock = cChain.CreateStockCode();
                cChain.AddLastButton(tbStdStock.Parent);
                tbStdWhse = cChain.CreateTB(SelbeNo.eFieldType.Warehouse);
            }
            else
            {
                tbJob = cChain.CreateTB(eFieldType.Job);
                cChain.AddLastButton(tbJob.Parent);
            }

            if (Job.OperationAsk) { tbOperation = cChain.CreateTB(eFieldType.Operation); }
            // Shows the job's stock code in a disabled field when no job is being created.
            if (bDispStk && !bCreateJob)
            {
                tbStdStock = cChain.CreateStockCode();
                tbStdStock.Enabled = false;
            }
            if (tbStdStock != null) { tbStdStock.ShowInspection = true; }

            // With the quantity taken from the previous operation, no quantity field is created,
            // and CheckEntries computes Post.Quantity itself.
            if (!bQtyFromPrevOp)
            {
                tbQuantity = cChain.CreateQty();
                tbQuantity.Parent.Enabled = bAskQty;
            }
            // Catch-weight mode reuses the quantity field to enter a weight, so the unit display
            // is turned off.
            if (bCatchWeight)
            {
                tbQuantity.UOMDisplay = false;
                tbQuantity.Caption = "Weight :";
            }

            // A BinOption starting with "D" leaves out the bin field, and CheckEntries posts
            // sBinDefault instead.
            if (!sBinOption.StartsWith("D"))
            {
                tbBin = cChain.CreateTB(eFieldType.Bin);
            }

            // A serial field is created only when no auto serial is configured and the job number
            // is not used as the serial.
            if (sAutoSerial.Length == 0 && !bJobAsSerial)
            {
                tbSerial = cChain.CreateTB(eFieldType.Serial);
            }

            // "Ask" creates an entry field unless lots are automatic. "CFF" shows the job's lot
            // CFF read-only. "Job" creates no field.
            switch (sLotFlag)
            {
                case "Ask":
                    if (GlobalInfo.Info.AutoLots) { break; }
                    tbLot = cChain.CreateTB(SelbeNo.eFieldType.Lot);
                    break;
                case "CFF":
                    tbLot = cChain.CreateTB(SelbeNo.eFieldType.Other, "LotDisplay", "Lot", 150);
                    tbLot.ReadOnly = true;
                    break;
            }

            // A receipt cost field exists only for cost basis "M".
            if (Job.Basis == "M") { tbCost = cChain.CreateTB(eFieldType.Other, "Cost", "Receipt Cost"); }

            // The complete checkbox exists only for the "Ask" family of values. Without it,
            // zero-quantity completion stays allowed only when sComplete is "SendYes".
            if (sComplete.StartsWith("Ask")) { cbComplete = cChain.CreateCB("Complete", "Job complete?"); }
            if (cbComplete == null)
            {
                if (sComplete != "SendYes") { bAllowCompleteZero = false; }
            }

            CFF = new gclsCFF();
            CFF.Setup(cChain);

            // "Yes" prints labels with the default code; "Operator" also adds a label code field.
            // Any other value prints no receipt labels.
            switch (GlobalInfo.Info.FindInfoString("Labels", string.Empty, EProgram))
            {
                case "Yes":
                    bLabels = true;
                    break;
                case "Operator":
                    bLabels = true;
                    tbLabelCode = cChain.CreateTB(eFieldType.Other, "LabelCode", "Label");
                    break;
            }
            switch (GlobalInfo.Info.FindInfoString("InterOpLabels", "", EProgram))
            {
                case "Yes":
                    bInterOpLabels = true;
                    break;
                case "Operator":
                    bInterOpLabels = true;
                    if (tbLabelCode == null) { tbLabelCode = cChain.CreateTB(eFieldType.Other, "LabelCode", "Label"); }
                    break;
            }
            // The label quantity field is created once, for receipt labels or inter-op labels,
            // whichever asks for it first.
            if (bLabels && GlobalInfo.Info.IsValue("Ask", "LabelQty", string.Empty, EProgram))
            {
                tbLabelQty = cChain.CreateTB(eFieldType.Other, "LabelQty", "Label Qty");
            }
            if (bInterOpLabels & tbLabelQty == null)
            {
                if (GlobalInfo.Info.IsValue("Ask", "InterOpLabelQty", "", EProgram))
                {
                    tbLabelQty = cChain.CreateTB(eFieldType.Other, "LabelQty", "Label Qty");
                }
            }

            // "Yes" maps to Xref, "Coded" to Coded, and anything else turns carton labels off.
            switch (GlobalInfo.Info.FindInfoString("CartonLabels", string.Empty, EProgram))
            {
                case "Yes": CtnLabels = eCtnLabels.Xref; break;
                case "Coded": CtnLabels = eCtnLabels.Coded; break;
                default: CtnLabels = eCtnLabels.None; break;
            }
            sCtnLabelCode = GlobalInfo.Info.FindInfoString("CartonLabelCode", string.Empty, EProgram);

            cChain.CheckSerialOverride = false;

            // Auto mode adds a scale or trigger field, prefilled from EmployeeScale, with two
            // buttons that share btnTriggerAuto. The button caption tells post mode from test
            // mode.
            if (bTrigger)
            {
                if (eTriggerType == TriggerType.Scale) { tbTrigger = cChain.CreateTB(eFieldType.Other, "Scale", "Scale"); }
                else { tbTrigger = cChain.CreateTB(eFieldType.Other, "Trigger", "Trigger"); }
                tbTrigger.Text = sTrigger;
                tbTrigger.Parent.Height = tbTrigger.Parent.Height * 2;
                btnTrigger = cChain.AddButton(tbTrigger.Parent, "Auto Post", btnTriggerAuto);
                btnTrigger.Width = btnTrigger.Width * 2;
                btnTest = cChain.AddButton(tbTrigger.Parent, "Auto Test", btnTriggerAuto);
                btnTest.Width = btnTest.Width * 2;
                Window.Bottom(btnTrigger);
                Window.Bottom(btnTest);
                Window.Center(btnTrigger);
                Window.HDistribute(btnTrigger, btnTest);
                if (eTriggerType == TriggerType.Simple)
                {
                    AddList();
                    ClearList = false;
                    lbList.Sorted = false;
                }
            }

            AddLPFields();

            // Pallet plates add a Close Pallet button and a label that shows the count against the
            // pallet quantity, placed beside the button.
            if (bPalletLP)
            {
                btnPallet = cChain.CreateBTN("btnPallet", "Close Pallet");
                btnPallet.Width = System.Convert.ToInt32(btnPallet.Width * 1.5);
                Window.Center(btnPallet);
                btnPallet.Click += new EventHandler(btnPallet_Click);
                lblPalletQty = new Label();
                btnPallet.Parent.Controls.Add(lblPalletQty);
                lblPalletQty.BackColor = GlobalInfo.gblInfoColor;
                lblPalletQty.Location = new System.Drawing.Point(Left + Size.Width + 2, Top);
                lblPalletQty.Name = "lblPalletQty";
                lblPalletQty.Size = new System.Drawing.Size(
                    (int)(95 * GlobalInfo.gblDisplayFactor.Width),
                    (int)(18 * GlobalInfo.gblDisplayFactor.Height));
                lblPalletQty.Text = string.Empty;
                lblPalletQty.Visible = true;
                lblPalletQty.Font = cChain.SizedFont(lblPalletQty);
                lblPalletQty.TextAlign = System.Drawing.ContentAlignment.TopCenter;
                Window.Bottom(lblPalletQty);
                Window.HDistribute(btnPallet, lblPalletQty);
                if (bCatchWeight)
                {
                    AddList();
                    ClearList = false;
                    lbList.Sorted = false;
                }
            }

            // Scrap lines are collected in the list as "S: code/qty" and turned into scrap
            // postings by CheckEntries.
            if (Job.Scrap)
            {
                AddList();
                tbScrapQty = cChain.CreateQty(false, "ScrapQty");
                tbScrapQty.UOMDisplay = false;
                tbScrapQty.Caption = "Scrap Qty:";
                tbScrapCode = cChain.CreateTB(eFieldType.Other, "ScrapCode", "Scrap Code");
                tbScrapCode.Parent.Height = tbScrapCode.Parent.Height * 2;
                btnScrap = cChain.AddButton(tbScrapCode.Panel, "Add Scrap", btnScrap_Click);
                btnScrap.Width = btnScrap.Width * 2;
                Window.Bottom(btnScrap);
                Window.HDistribute(btnScrap);
            }
            // The Add Material button goes under the last panel created among the code, bin and
            // quantity fields, so pnl follows whichever of these exist.
            if (Job.Material)
            {
                AddList();
                Panel pnl = null;
                tbMaterialCode = cChain.CreateTB(eFieldType.Other, "MaterialCode", "Raw Material");
                pnl = tbMaterialCode.Panel;
                if (Job.MaterialBin)
                {
                    tbMaterialBin = cChain.CreateTB(eFieldType.Other, "MaterialBin", "Material Bin");
                    pnl = tbMaterialBin.Panel;
                }
                if (Job.MaterialQty)
                {
                    tbMaterialQty = cChain.CreateQty(false, "MaterialQty");
                    tbMaterialQty.UOMDisplay = false;
                    tbMaterialQty.Caption = "Material Qty:";
                    pnl = tbMaterialQty.Panel;
                }
                pnl.Height = pnl.Height * 2;
                btnMaterial = cChain.AddButton(pnl, "Add Material", btnMaterial_Click);
                btnMaterial.Width = btnMaterial.Width * 3;
                Window.Bottom(btnMaterial);
                Window.HDistribute(btnMaterial);
            }

            tbReference = cChain.CreateTB(eFieldType.Reference);
            tbNote = cChain.CreateTB(eFieldType.Notation);

            // The destination warehouse field is kept apart from the bin field, so it doesn't
            // drive bin checks.
            if (bWhseTransfer)
            {
                tbStdWhse = cChain.CreateTB(eFieldType.Warehouse);
                cChain.ConnectWhseToBin = false;
            }

            if (bCartonLPAsk)
            {
                tbCartonLP = cChain.CreateTB(eFieldType.Unknown, "CartonLP", "Carton LP:");
            }
            if (bPalletLPAsk)
            {
                tbPalletLP = cChain.CreateTB(eFieldType.Unknown, "PalletLP", "Pallet LP:");
            }

            // Special codes, job changes and operation changes are routed to the handlers below.
            cChain.DirectCode += CheckCode;
            cChain.JobEvent += tbJob_Event;
            cChain.OperationEvent += tbOperation_Event;

            EndLoad();
            // Runs the activation logic once right after loading.
            frm_Activated(sender, e);
        }

        /// <summary>
        /// Handles special codes. "C" ticks the complete box. "1" prints a stock label with the
        /// operator's label code and count. "2" prints a carton label with the configured carton
        /// label code. Only "C" sets Valid to true.
        /// </summary>
        private void CheckCode(string Code, string Info, ref bool Valid, ref bool Collect)
        {
            Valid = false;
            switch (Code)
            {
                case "C":
                    Valid = true;
                    if (cbComplete != null) { cbComplete.Checked = true; }
                    break;
                case "1":
                case "2":
                    if (Code == "2")
                    {
                        GlobalInfo.gblMessage.ShowMessage("Printing Carton Label");
                        Post.LabelType = "Job Receipt";
                        Post.LabelCode = sCtnLabelCode;
                        Post.LabelCount = 1;
                        Post.AddExtra("Extra1", sCtnLabelCode);
                        Post.PerformEDISCL();
                    }
                    else
                    {
                        GlobalInfo.gblMessage.ShowMessage("Printing Stock Label");
                        Post.LabelType = "Job Receipt";
                        Post.LabelCode = string.Empty;
                        if (tbLabelCode != null) { Post.LabelCode = tbLabelCode.Text; }
                        Post.LabelCount = 1;
                        // The label count comes from the label quantity field when it exists, so
                        // that text must be a whole number.
                        if (tbLabelQty != null) { Post.LabelCount = System.Convert.ToInt32(tbLabelQty.Text); }
                        Post.PerformEDISCL();
                    }
                    GlobalInfo.gblMessage.HideMessage();
                    break;
            }
        }

        /// <summary>
        /// Runs when the job field changes. It looks the job up only when some feature needs job
        /// data, rejects jobs that fail the lot, priority or status rules, and then sets up the
        /// unit, quantity display, pallet list and bin and lot settings.
        /// </summary>
        private void tbJob_Event(ref bool Cancel)
        {
            if (tbJob.Text != sLastJob)
            {
                sUOM = string.Empty;

                // Each condition below needs job details. When none applies, the method returns
                // without a lookup, so none of the rejection rules is checked here.
                bool bNeedInfo = false;
                bNeedInfo = bDispQty || bDispUOM;
                if (sComplete == "AskOne" || sComplete == "AskQty") { bNeedInfo = true; }
                if (GlobalInfo.Info.UOM != gclsInfo.eUOM.None) { bNeedInfo = true; }
                if (iPriorityCheck > 0) { bNeedInfo = true; }
                if (CtnLabels != eCtnLabels.None) { bNeedInfo = true; }
                if (!bAllowOverrun) { bNeedInfo = true; }
                if (bWhseTransfer) { bNeedInfo = true; } // must know warehouse
                if (OverageFlag != gclsInfo.eOverage.eOverageAllowed) { bNeedInfo = true; } // check overages
                if (!bNeedInfo) { return; }

                if (tbQuantity != null) { tbQuantity.Extra = string.Empty; }
                // A failed lookup sends focus back to the job field without setting Cancel.
                if (!Job.LookupJob(tbJob.Text))
                {
                    cChain.ToFocus = tbJob;
                    return;
                }

                sPalletPlate = Job.LookupCFF(sPalletPlateCF);
                sLotCFFInfo = Job.LookupCFF(sLotCFF);

                string Error = string.Empty;
                // The first failing rule wins. For example, with MinPriority 5 and a job priority
                // of 3, the job is rejected as below minimum priority even if it is also
                // unconfirmed.
                if (sLotCFF.Length > 0 && GlobalInfo.StockLookup.Lots != gclsStockCodes.eLots.NotTraceable && sLotCFFInfo.Length == 0) { Error = "No lot information found on job"; }
                else if (iPriorityCheck > 0 && iPriorityCheck > Job.AskQuery.Priority) { Error = "Job below minimum priority"; }
                else if (Job.Status2 == "Unconfirmed" && !bAllowUnconfirmed) { Error = "Job is unconfirmed"; }
                else if (Job.Status2 == "Complete" && !bAllowComplete) { Error = "Job is complete"; }

                // Clearing both last-job values makes re-entering the same job run the lookup
                // again.
                if (Error.Length > 0)
                {
                    Window.mBoxError(Error);
                    Job.LastJob = string.Empty;
                    sLastJob = string.Empty;
                    Cancel = true;
                    return;
                }

                // The job's lot CFF value fills the lot field only when the operator has left it
                // blank.
                if (tbLot != null)
                {
                    if (string.IsNullOrEmpty(tbLot.Text))
                    {
                        tbLot.Text = sLotCFFInfo;
                    }
                }

                DisplayInfo();

                sUOM = Job.UOM;

                // The entry unit follows the configured UOM choice. Without one it stays at the
                // job's unit.
                switch (GlobalInfo.Info.UOM)
                {
                    case gclsInfo.eUOM.Stocking: sUOM = GlobalInfo.StockLookup.UOM; break;
                    case gclsInfo.eUOM.Alternate: sUOM = GlobalInfo.StockLookup.AUOM; break;
                    case gclsInfo.eUOM.Other: sUOM = GlobalInfo.StockLookup.OUOM; break;
                    default: break;
                }
                if (!bCatchWeight)
                    if (bDispUOM && tbQuantity != null)
                    {
                        tbQuantity.UOM = sUOM;
                        tbQuantity.UOMDisplay = true;
                    }

                // For AskOne, a job with exactly one unit left has its complete box ticked in
                // advance. The box exists because sComplete starts with "Ask".
                if (sComplete == "AskOne" && Job.QtyRemaining == decimal.One)
                { cbComplete.Checked = true; }

                if (bDispStk) { tbStdStock.Text = Job.StockCode; }

                // Turns on automatic quantity and applies it for the job just looked up.
                cChain.AutoQuantity = true;
                cChain.CheckAutoQuantity();

                // In catch-weight mode with an empty list, the list is rebuilt from the job's
                // current pallet plate. Each plate item is added as "weight / plate" and counted
                // into iCnt, so the pallet count resumes where it left off.
                if (bCatchWeight)
                {
                    if (lbList != null)
                    {
                        if (lbList.Items.Count == 0)
                        {
                            if (!string.IsNullOrEmpty(sPalletPlate))
                            {
                                gclsXML cXML = AskQuery.LPQuery(sPalletPlate);
                                ParseXML.XML = GlobalInfo.SYSPRO.Query("EDILPQ", cXML.XMLString);
                                ParseXML.Load();
                                ParseXML.FindLevel("LicensePlateQuery", "LicensePlate");
                                decimal dW = decimal.Zero;
                                string sP = string.Empty;
                                foreach (MyNode childnode in ParseXML.cLevel)
                                {
                                    dW = decimal.Zero;
                                    sP = string.Empty;
                                    if (childnode.Name == "Item")
                                    {
                                        foreach (XmlNode itemnode in childnode.ChildNodes)
                                        {
                                            switch (itemnode.Name)
                                            {
                                                case "Plate": sP = itemnode.InnerText; break;
                                                case "Weight":
                                                    if (GlobalInfo.TryParseInt32(itemnode.InnerText))
                                                    {
                                                        dW = System.Convert.ToDecimal(itemnode.InnerText.TrimEnd('0'));
                                                    }
                                                    break;
                                            }
                                        }
                                        if (bCatchWeight)
                                        {
                                            InsertToList(dW.ToString() + " / " + sP);
                                            iCnt++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                UpdatePalletDisplay();

                // Limits bin checking to the job's warehouse.
                if (tbBin != null) { cChain.CheckBinsByWhse(Job.Warehouse, tbBin); }

                cChain.SetSerialLotECC(GlobalInfo.StockLookup.Lookup(Job.StockCode));
            }
        }

        /// <summary>
        /// Shows quantity to make, then quantity made, then the unit. For example, 100 and 40.5 in
        /// EA gives "100 / 40.5 EA", because the format drops trailing zeros.
        /// </summary>
        private void DisplayInfo()
        {
            if (bDispQty && tbQuantity != null)
            { tbQuantity.Extra = Job.QtyToMake.ToString("0.######") + " / " + Job.QtyManufactured.ToString("0.######") + " " + Job.UOM; }
        }

        /// <summary>
        /// Validates the operation against the job and refuses operations whose CFF value begins
        /// with "l". It then decides whether plate fields apply, based on whether this is the last
        /// operation.
        /// </summary>
        private void tbOperation_Event(ref bool Cancel)
        {
            string cError = string.Empty;
            int iOper = 0;
            if (tbOperation.Empty) { cError = "Operation required"; }
            else
            {
                iOper = System.Convert.ToInt32(tbOperation.Text);
                Job.CheckJobOperation(Job.LastJob, iOper, decimal.Zero, ref cError);
            }
            if (string.IsNullOrEmpty(cError))
            {
                // InterOpCFF returns a lower-cased value, so a value beginning with "L" is refused
                // as well.
                if (InterOpCFF().StartsWith("l")) { cError = "Operation requires receipts by LP!"; }
            }
            if (!string.IsNullOrEmpty(cError))
            {
                Window.mBoxError(cError);
                Cancel = true;
                return;
            }

            // A non-final operation uses the inter-op plate setting. The last operation uses the
            // stock, carton and pallet plate settings.
            bInterop = (Job.Operation != Job.TotalOps);
            if (bInterop)
            {
                SetLPInterop();
                SetLPFields(bLPInterop);
            }
            else
            {
                bLPInterop = false;
                SetLPFields(bStockLP || bCartonLP || bPalletLP);
            }

            tbOperation_CheckBin();
            Cancel = false;
        }

        /// <summary>
        /// With no InteropCFF configured, every non-final operation allows plates. Otherwise only
        /// operations whose CFF value starts with "i" (in any case) allow them.
        /// </summary>
        private void SetLPInterop()
        {
            bLPInterop = string.IsNullOrEmpty(sLPInteropCFF);
            if (bLPInterop) { return; }

            bLPInterop = InterOpCFF().StartsWith("i");
        }

        /// <summary>
        /// Fetches the operation's CFF value once per job and operation pair, using the stock code,
        /// version, release, route and operation as lookup keys. A missing key or a failed query
        /// still caches an empty string, so it isn't queried again.
        /// </summary>
        private string InterOpCFF()
        {
            string sKey = Job.LastJob + Job.Operation.ToString();
            string KeyValue = string.Empty;
            if (dLPInterop.ContainsKey(sKey))
            {
                KeyValue = dLPInterop[sKey];
            }
            else
            {
                Dictionary<string, string> cKeys = new Dictionary<string, string>();
                cKeys.Add("StockCode", Job.StockCode);
                cKeys.Add("Version", Job.Version);
                cKeys.Add("Release", Job.Release);
                cKeys.Add("Route", Job.Route);
                cKeys.Add("Operation", Job.Operation.ToString());
                AskQuery.CFFDetails("BOMOPS", cKeys);
                if (!string.IsNullOrEmpty(AskQuery.ParseError)) { Window.mBoxError("Unable to lookup interop custom form field for LP label!" + GlobalInfo.CrLf + AskQuery.ParseError); }
                if (AskQuery.CFFInfo.ContainsKey(sLPInteropCFF))
                {
                    KeyValue = AskQuery.CFFInfo[sLPInteropCFF].ToLower();
                }
                dLPInterop.Add(sKey, KeyValue);
            }                        
            return KeyValue;
        }

        /// <summary>
        /// Disables the bin field for every operation before the last on multi-operation jobs. For
        /// example, with 3 operations, operation 2 disables it and operation 3 enables it.
        /// </summary>
        private void tbOperation_CheckBin()
        {
            if (tbBin == null) { return; }
            if (tbOperation == null) { return; }
            tbBin.Enabled = true;
            if (!string.IsNullOrEmpty(tbOperation.Text))
            {
                if (Job.TotalOps > 1)
                {
                    if (System.Convert.ToInt32(tbOperation.Text) < Job.TotalOps)
                    {
                        tbBin.Enabled = false;
                    }
                }
            }
            Window.SetFieldBkgrd(tbBin);
        }

        /// <summary>
        /// In AskQty mode a valid positive quantity ticks the complete box only when it equals the
        /// remaining quantity. For example, with 25 remaining, 25 ticks it and 20 unticks it.
        /// </summary>
        private void tbQty_TextChanged(object sender, EventArgs e)
        {
            if (sComplete == "AskQty")
            {
                if (tbQuantity.Valid && tbQuantity.Quantity > decimal.Zero)
                { cbComplete.Checked = (tbQuantity.Quantity == Job.QtyRemaining); }
            }
        }

        /// <summary>
        /// Scrap is checked before it is listed. The line "S: code/qty" is later split on '/', so
        /// "S: DMG/2.5" becomes code DMG and quantity 2.5.
        /// </summary>
        private void btnScrap_Click(object sender, EventArgs e)
        {
            if (!Job.CheckScrap(tbScrapCode.Text, tbScrapQty.Quantity)) { return; }
            AddToList("S: " + tbScrapCode.Text + "/" + tbScrapQty.Quantity.ToString());
            tbScrapCode.Clear();
            tbScrapQty.Clear();
            cChain.ForceFocus(tbScrapQty);
        }

        /// <summary>
        /// Builds "M: code[/bin][/qty]". The bin is appended only when non-blank and the quantity
        /// only when above zero. CheckEntries parses these lines using the configured bin and
        /// quantity flags.
        /// </summary>
        private void btnMaterial_Click(object sender, EventArgs e)
        {
            if (!Job.CheckMaterial(tbMaterialCode.Text, tbMaterialQty)) { return; }
            string cData = "M: " + tbMaterialCode.Text;
            tbMaterialCode.Clear();
            if (tbMaterialBin != null) { if (tbMaterialBin.Text.Trim().Length > 0) { cData = cData + "/" + tbMaterialBin.Text; tbMaterialBin.Clear(); } }
            if (tbMaterialQty != null) { if (tbMaterialQty.Quantity > decimal.Zero) { cData = cData + "/" + tbMaterialQty.Quantity.ToString(); tbMaterialQty.Clear(); } }
            AddToList(cData);
            cChain.ForceFocus(tbMaterialCode);
        }

        /// <summary>
        /// Closes the pallet on request: it prints the pallet plate label, resets the count and
        /// then refreshes the count display.
        /// </summary>
        private void btnPallet_Click(object sender, EventArgs e)
        {
            PalletLPLabel();
            UpdatePalletDisplay();
        }

        /// <summary>
        /// A click while auto mode runs cancels it. Otherwise the entries are validated without a
        /// quantity and a scale or trigger is required; the form is then disabled except the
        /// trigger button, recoloured, and a one-second timer is started.
        /// </summary>
        private void btnTriggerAuto(object sender, EventArgs e)
        {
            Button btn = (Button)sender;

            if (bTriggerInProcess)
            {
                CancelTriggerTimer();
                return;
            }

            bTestMode = btn.Text == "Auto Test";

            if (!CheckEntries(false)) { return; }
            if (tbTrigger.Empty)
            {
                if (eTriggerType == TriggerType.Scale) { Window.mBoxError("No scale specified"); }
                else { Window.mBoxError("No trigger code specified"); }
                return;
            }

            sTrigger = tbTrigger.Trimmed;

            if (eTriggerType == TriggerType.Scale)
            {
                decimal dTest;
                dTest = GlobalInfo.SYSPRO.Weight(sTrigger);
                // A reading of -1 marks an unknown scale.
                if (dTest == decimal.MinusOne)
                { Window.mBoxError("Unknown Scale"); return; }
                // Polls until the scale reads zero, so the first weight processed comes after the
                // scale has been emptied.
                while (dTest > decimal.Zero)
                {
                    dTest = (int)GlobalInfo.SYSPRO.Weight(sTrigger);
                }
            }

            bTriggerInProcess = true;
            btnTrigger.Text = GlobalInfo.Translation.Translate("Cancel Auto");
            Window.Disable(this);
            btnTrigger.Enabled = true;
            cChain.PostButton.Enabled = false;
            Window.BackColor(this, System.Drawing.Color.CadetBlue);
            Refresh();
            timerTrigger = new System.Windows.Forms.Timer();
            timerTrigger.Interval = 1000;
            timerTrigger.Tick += new EventHandler(OnTriggerTimedEvent);
            timerTrigger.Enabled = true;
        }
        private delegate void SetButtonTextDelegate(Button TB, string txt);
        private delegate void SetTextDelegate(TextBox TB, string txt);

        /// <summary>
        /// When called off the UI thread, the call is re-issued through Invoke so the caption is
        /// set on the control's own thread.
        /// </summary>
        private void SetButtonText(Button BTN, string txt)
        {
            if (BTN.InvokeRequired)
                BTN.Invoke(new SetButtonTextDelegate(SetButtonText), new object[] { BTN, txt });
            else
                BTN.Text = txt;
        }

        private void SetText(TextBox TB, string txt)
        {
            if (TB.InvokeRequired)
                TB.Invoke(new SetTextDelegate(SetText), new object[] { TB, txt });
            else
                TB.Text = txt;
        }

        /// <summary>
        /// Does nothing unless auto mode is configured and a timer exists. It stops and disposes
        /// the timer, then restores the form's enabled state, the post button and the normal
        /// background.
        /// </summary>
        private void CancelTriggerTimer()
        {
            if (!bTrigger) { return; }
            if (timerTrigger == null) { return; }
            timerTrigger.Enabled = false;
            timerTrigger.Tick -= new EventHandler(OnTriggerTimedEvent);
            timerTrigger.Dispose();
            SetButtonText(btnTrigger, "Auto");
            Window.Enable(this);
            bTriggerInProcess = false;
            bInTriggerEvent = false;
            cChain.PostButton.Enabled = true;
            Window.BackColor(this, GlobalInfo.gblBackColor);
        }

        private void OnTriggerTimedEvent(Object source, EventArgs e)
        {
            ProcessTrigger();
        }

        /// <summary>
        /// The timer is paused during processing so a slow post can't overlap the next tick. It is
        /// re-enabled only if auto mode is still running, because a cancel during processing clears
        /// bTriggerInProcess.
        /// </summary>
        public void ProcessTrigger()
        {
            if (bInTriggerEvent) { return; }
            bInTriggerEvent = true;
            timerTrigger.Enabled = false;

            if (eTriggerType == TriggerType.Scale) { CheckScaleWeight(); }
            else { ProcessOutsideTrigger(); }

            if (timerTrigger != null) { timerTrigger.Enabled = bTriggerInProcess; }

            bInTriggerEvent = false;
        }

        private void ProcessOutsideTrigger()
        {
            string sTrigResponse = string.Empty;
            sTrigResponse = GlobalInfo.SYSPRO.CheckTrigger(sTrigger);
            // "NotEnabled" and "NotDefined" mean nothing to do yet, so the next tick polls again.
            // An empty response stops auto mode. Any other response is validated and posted, then
            // added to the list.
            if (sTrigResponse == "NotEnabled") { return; }
            else if (string.IsNullOrEmpty(sTrigResponse))
            {
                CancelTriggerTimer();
                Window.mBoxError("Invalid trigger response");
                return;
            }
            else if (sTrigResponse == "NotDefined") { return; }

            if (!CheckEntries(true))
            {
                CancelTriggerTimer();
                Window.mBoxError("Information Error - Trigger suspended");
                return;
            }

            if (!PerformActions())
            {
                CancelTriggerTimer();
                Window.mBoxError("Posting Error - Trigger suspended");
                return;
            }
            InsertToList(sTrigResponse);
        }

        /// <summary>
        /// The last weight processed. It goes back to zero whenever the scale reads zero, so an
        /// identical weight on a freshly loaded scale isn't treated as a duplicate.
        /// </summary>
        decimal dLastWeight;

        /// <summary>
        /// Each tick reads the scale. A zero reading waits. A repeated non-zero weight is posted
        /// only if the operator confirms, with No as the default. Otherwise the weight is put in
        /// the quantity field and validated and posted like a manual post.
        /// </summary>
        public void CheckScaleWeight()
        {
            decimal dWeight = decimal.Zero;
            dWeight = GlobalInfo.SYSPRO.Weight(sTrigger);
            if (dWeight == decimal.MinusOne)
            {
                CancelTriggerTimer();
                Window.mBoxError("Unknown Scale");
                return;
            }

            if (dWeight == decimal.Zero)
            {
                dLastWeight = decimal.Zero;
                return;
            }

            if (dWeight == dLastWeight)
            {
                if (MessageBoxF.Show("Duplicate weight (" + dWeight.ToString() + ") - Process?",
                    "Scale", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.No) { return; }
            }

            dLastWeight = dWeight;

            // The weight goes through the quantity field, so CheckEntries reads it the same way as
            // a typed quantity.
            SetText(tbQuantity, dLastWeight.ToString());

            if (!CheckEntries(true))
            {
                CancelTriggerTimer();
                Window.mBoxError("Information Error - Scale suspended");
                return;
            }

            if (!PerformActions())
            {
                CancelTriggerTimer();
                Window.mBoxError("Posting Error - Scale suspended");
                return;
            }
        }

        internal override void Clear()
        {
            Clear(true);
        }

        /// <summary>
        /// Resets Post, the base fields and the remembered job, and re-applies defaults: quantity
        /// "1" when so configured, label quantity "1", and the complete box ticked when sComplete
        /// contains "Yes". A full clear also empties the job or stock and warehouse and focuses
        /// there. A partial clear focuses the quantity.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            Post.Clear();
            base.Clear(ClearAll);

            sLastJob = string.Empty;
            Job.LastJob = string.Empty;
            if (bDispStk)
            {
                if (ClearAll) { tbStdStock.Clear(); }
            }

            if (tbQuantity!=null)
            {
                tbQuantity.Clear();
                DisplayInfo();
                if (cChain.CommonParameters.DefaultQty == gclsInfo.eDefaultQty.One) { tbQuantity.Text = "1"; }
                // After a partial clear with the stock code shown, automatic quantity is applied
                // again for the job still in place.
                if (bDispStk && ClearAll==false) { cChain.CheckAutoQuantity(); }
            }

            ClearTB(tbCost);

            if (cbComplete != null) { cbComplete.Checked = sComplete.Contains("Yes"); }
            if (CFF != null) { CFF.Clear(); }
            ClearTB(tbLabelCode);
            if (tbLabelQty != null)
            {
                tbLabelQty.Clear();
                tbLabelQty.Text = "1";
			}

            if (bCartonLPAsk) { tbCartonLP.Clear(); }

            if (bPalletLPAsk) { tbPalletLP.Clear(); }

            tbOperation_CheckBin();

            if (ClearAll)
            {
                if (bCreateJob)
                {
                    tbStdStock.Clear();
                    cChain.ToFocus = tbStdStock;
                    tbStdWhse.Clear();                    
                }
                else
                {
                    tbJob.Clear();
                    cChain.ToFocus = tbJob;
                }
                if (tbQuantity != null) { tbQuantity.Extra = string.Empty; }
            }
            else
            { if (tbQuantity != null) { cChain.ToFocus = tbQuantity; } }
            
            cChain.ForceFocus();
        }

        /// <summary>
        /// Validates the fields in order and fills Post, returning false at the first failure. The
        /// quantity check runs before the operation check because CheckJobOperation is given
        /// Post.Quantity. The plate, scrap and material steps come last and use the quantity and
        /// bin already set.
        /// </summary>
        private bool CheckEntries(bool CheckQuantity)
        {
            Post.Clear();
            Post.RealTimeGL = RealTime;
            Post.Basis = Job.Basis;

            // Set while a timer tick is processed, when btnTriggerAuto has disabled the form's
            // fields.
            gmdlChecks.IgnoreEnabledState = bInTriggerEvent;

            if (!gmdlChecks.CheckJob(tbJob)) { return false; }

            tmpCompleteZero = false;
            if (CheckQuantity)
            {
                // A zero quantity is accepted only for a completion. For example, with
                // CompleteZero on and the box ticked, 0 passes and tmpCompleteZero stays true; any
                // non-zero quantity turns it back off.
                tmpCompleteZero = bAllowCompleteZero;
                if (tmpCompleteZero && cbComplete != null) { if (!cbComplete.Checked) { tmpCompleteZero = false; } }
                if (!gmdlChecks.CheckQty(tbQuantity, tmpCompleteZero)) { return false; }

                if (Post.Quantity != decimal.Zero) { tmpCompleteZero = false; }
            }
            if (bCreateJob)
            {
                if (!gmdlChecks.CheckStk(tbStdStock)) { return false; }
                if (!gmdlChecks.CheckWH(tbStdWhse)) { return false; }
            }
            // Recomputed on each post: true when an operation above zero other than the last is
            // entered.
            bInterop = false;
            if (tbOperation != null)
            {
                if (!gmdlChecks.CheckOperation(tbOperation)) { return false; }
                if (!Job.CheckJobOperation(tbJob.Text, System.Convert.ToInt32(tbOperation.Text), Post.Quantity))
                { tbOperation.Focus(); return false; }

                if (Job.Operation > 0 && Job.Operation != Job.TotalOps) { bInterop = true; }
            }
            // Job creation always posts operation 1. UseLast mode posts the job's last operation.
            if (bCreateJob)
            {
                Post.Operation = "1";
                Job.Operation = 1;
                Job.StockCode = Post.StockCode;
            }
            else
            {
                if (Job.OperationUseLast) 
                {
                    Post.Operation = Job.TotalOps.ToString();
                    Job.Operation = Job.TotalOps;
                }
            }

            if (!gmdlChecks.CheckBin(tbBin)) { return false; }
            if (sBinOption.StartsWith("D")) { Post.Bin = sBinDefault; }
            // The lot field is checked only for a positive quantity. Otherwise the lot comes from
            // LotFlag: the job number for Job, the job's CFF value for CFF, and nothing for Ask.
            if (tbLot != null && Post.Quantity > decimal.Zero)
            {
                if (!gmdlChecks.CheckLot(tbLot, tbLot.Enabled)) { return false; }
            }
            else
            {
                switch (sLotFlag)
                {
                    case "Job": Post.Lot = Post.Job; break;
                    case "CFF": Post.Lot = sLotCFFInfo; break;
                }
            }
            if (!gmdlChecks.CheckRef(tbReference)) { return false; }
            if (!gmdlChecks.CheckNote(tbNote)) { return false; }

            if (!bCreateJob)
            {
                if (tbStdWhse != null) { if (tbStdWhse.NotEmpty) { if (!gmdlChecks.CheckDestinationWH(tbStdWhse)) { return false; } } }
            }

            // An entered serial covers the whole quantity. Without a serial field, the auto serial
            // and/or the job number are used.
            if (tbSerial != null)
            {
                if (tbSerial.NotEmpty)
                {
                    Post.AddSerial(tbSerial.Text, Post.Quantity);
                    if (bSerialAsRef) { Post.Reference = tbSerial.Text; }
                }
            }
            else
            {
                if (sAutoSerial.Length > 0)
                {
                    Post.AutoSerial = true;
                    Post.AddSerial(sAutoSerial, Post.Quantity);
                }
                if (bJobAsSerial) { Post.AddSerial(gmdlChecks.DisplaySerial(Post.Job), Post.Quantity); }
            }

            if (!Job.CheckCost(tbCost))
            {
                Window.mBoxError(Job.Error, "Validation Error");
                tbCost.Focus();
                return false;
            }

            Post.CFFClass = CFF;

            // Makes sure the stock lookup holds the job's stock code, because the unit conversion
            // and the plate quantity checks below read from it.
            if (GlobalInfo.StockLookup.StockCode != Job.StockCode) { GlobalInfo.StockLookup.Lookup(Job.StockCode); }

            // Converts the entered quantity to the job's unit. For example, 2 entered in a unit
            // the stock converts at 12 per unit posts 24.
            if (sUOM != Job.UOM)
            { Post.Quantity = GlobalInfo.StockLookup.ConvertUOM(tbQuantity.Quantity, sUOM, Job.UOM); }

            if (tbLabelQty != null && !GlobalInfo.TryParseInt32(tbLabelQty.Text))
            {
                Window.mBoxError("Label quantity must be a whole number");
                return false;
            }

            if (bLabels)
            {
                Post.Labels = bLabels;
                if (tbLabelCode != null) { Post.LabelCode = tbLabelCode.Text; }
                if (tbLabelQty != null) { Post.LabelCount = System.Convert.ToInt32(tbLabelQty.Text); }
            }

            if (cbComplete != null)
            {
                // A sComplete value containing "Confirm" asks once more before completing, with No
                // as the default.
                if (cbComplete.Checked && sComplete.Contains("Confirm"))
                {
                    if (MessageBoxF.Show("Confirm completion of job", "Job Complete?", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.No) { return false; }
                }
            }

            if (!CheckLPFields()) { return false; }

            // Plate state from earlier posts is cleared so only the plates entered now count
            // toward the standard-quantity checks.
            CurrentLPCartonQty = decimal.Zero;
            CurrentLPPalletQty = decimal.Zero;
            sCartonPlate = string.Empty;
            sPalletPlate = string.Empty;

            if (!ValidateLP(tbCartonLP, "Carton")) 
            { 
                tbCartonLP.Focus(); 
                return false; 
            }
            // The carton quantity is the first line of the plate just looked up. Negative receipts
            // need an entered carton plate holding at least the reversed amount: for -5 against a
            // plate with 3, the receipt is refused.
            if (tbCartonLP!=null)
            {
                if (LP.AskQuery.LineDetails.Count > 0)
                {
                    if (tbCartonLP.NotEmpty)
                    {
                        CurrentLPCartonQty = LP.AskQuery.LineDetails[0].Quantity;
                        sCartonPlate = Post.Plate;
                    }
                    if (Post.Quantity < decimal.Zero)
                    {
                        if (tbCartonLP.Empty)
                        {
                            Window.mBoxError("License plate required for negative job receipts");
                            tbCartonLP.Focus();
                            return false;
                        }
                        if (AskQuery2.LineDetails[0].Quantity < -Post.Quantity)
                        {
                            Window.mBoxError("License plate quantity of " + AskQuery2.LineDetails[0].Quantity.ToString() + " is less then negative receipt quantity");
                            tbCartonLP.Focus();
                            return false;
                        }
                    }
                }
            }

            if (!ValidateLP(tbPalletLP, "Pallet")) 
            { 
                tbPalletLP.Focus(); 
                return false; 
            }
            // The pallet plate and its first-line quantity are taken only when a pallet plate was
            // entered and the lookup returned lines.
            if (tbPalletLP != null)
            {
                if (tbPalletLP.NotEmpty)
                {
                    if (LP.AskQuery.LineDetails.Count > 0)
                    {
                        CurrentLPPalletQty = LP.AskQuery.LineDetails[0].Quantity;
                        sPalletPlate = Post.Plate;
                    }
                }
            }

            // Checked three times against the standard plate quantity: this post alone, plus what
            // is already on the carton, plus what is on the pallet. For example, with a standard
            // of 50, posting 20 onto a carton holding 35 gives 55 and triggers the carton message.
            if (bPalletLP || bCartonLP || bStockLP)
            {
                if (GlobalInfo.StockLookup.LPStdQty > 0)
                {
                    if (!CheckLPStdQty(decimal.Zero, "Quantity over standard license plate quantity")) { return false; }
                    if (!CheckLPStdQty(CurrentLPCartonQty, "Quantity added to carton will exceed standard license plate quantity")) 
                    { return false; }
                    if (!CheckLPStdQty(CurrentLPPalletQty, "Quantity added to pallet will exceed standard license plate quantity")) 
                    { return false; }
                }
            }

            // Scrap comes from the fields still filled in plus every "S:" line in the list.
            if (Job.Scrap)
            {
                if (tbScrapCode.Text.Length > 0)
                {
                    if (!Job.CheckScrap(tbScrapCode.Text, tbScrapQty.Quantity)) { return false; }
                    Post.AddScrap(tbScrapQty.Quantity, tbScrapCode.Text);
                }
                if (lbList != null)
                {
                    if (lbList.Items.Count > 0)
                    {
                        string[] sX = null;
                        foreach (string X in lbList.Items)
                        {
                            if (X.StartsWith("S:"))
                            {
                                sX = X.Substring(3).Split('/');
                                Post.AddScrap(System.Convert.ToDecimal(sX[1]), sX[0]);
                            }
                        }
                    }
                }
            }
            if (Job.Material)
            {
                if (tbMaterialCode.Text.Length > 0)
                {
                    if (!Job.CheckMaterial(tbMaterialCode.Text, tbMaterialQty)) { return false; }
                    Post.AddMaterial(tbMaterialCode.Text, tbMaterialBin, tbMaterialQty);
                }
                if (lbList != null)
                {
                    if (lbList.Items.Count > 0)
                    {
                        string[] sX = null;
                        string sC = string.Empty;
                        string sB = string.Empty;
                        // Without a quantity in the line, each material defaults to 1. When bins
                        // are captured the quantity is the third part, otherwise the second: "M:
                        // RM1/B01/3" gives bin B01 and quantity 3.
                        string sQ = "1";
                        int iOffset = 1;
                        if (Job.MaterialBin) { iOffset = 2; }
                        foreach (string X in lbList.Items)
                        {
                            if (X.StartsWith("M:"))
                            {
                                sX = X.Substring(3).Split('/');
                                sC = sX[0];
                                if (sX.Length > 1)
                                {
                                    if (Job.MaterialBin) { sB = sX[1]; }
                                    if (Job.MaterialQty) { sQ = sX[iOffset]; }
                                }
                                Post.AddMaterial(sC, sB, System.Convert.ToDecimal(sQ));
                            }
                        }
                    }
                }
            }
            // Operation 1 takes the job's quantity to make. Later operations take the previous
            // operation's completed minus scrapped quantity: 100 completed with 4 scrapped gives
            // 96. Zero or less is refused.
            if (bQtyFromPrevOp)
            {
                if (Job.Operation == 1)
                {
                    Post.Quantity = Job.QtyToMake;
                }
                else
                {
                    Post.Quantity = Job.AskQuery.LaborAlloc[Job.PreviousOp].QtyCompleted - Job.AskQuery.LaborAlloc[Job.PreviousOp].QtyScrapped;
                }
                if (Post.Quantity <= decimal.Zero)
                {
                    Window.mBoxError("Quantity from previous operation <= 0 (" + Post.Quantity.ToString() + ")");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares Post.Quantity plus AdditionalQuantity with the stock's standard plate quantity.
        /// When LP.AllowedToExceedLPStdQty is true the operator may confirm with OK; otherwise the
        /// excess is an error.
        /// </summary>
        private bool CheckLPStdQty(decimal AdditionalQuantity, string Message)
        {
            if (Post.Quantity + AdditionalQuantity > GlobalInfo.StockLookup.LPStdQty)
            {
                if (LP.AllowedToExceedLPStdQty)
                {
                    if (MessageBoxF.Show(Message,
                                        "Please confirm",
                                        MessageBoxButtons.OKCancel,
                                        MessageBoxIcon.Asterisk,
                                        MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Cancel)
                    { return false; }
                }
                else
                {
                    Window.mBoxError(Message, "LP Standard Quantity Error");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A missing or empty plate field passes. Otherwise the plate must pass gmdlChecks.CheckLP
        /// and the lookup, and must be in the job's warehouse and, when a bin is posted, in that
        /// bin. A pallet plate that doesn't exist yet passes when pallet creation is allowed.
        /// </summary>
        private bool ValidateLP(myTextbox LPToCheck, string Name)
        {
            if (LPToCheck == null) { return true; }
            if (!gmdlChecks.CheckLP(LPToCheck, true, false, false)) { return false; }
            if (LPToCheck.Empty) { return true; }
            // Stock is not checked on a pallet plate when empty pallets are allowed.
            LP.CheckStock = !(Name == "Pallet" && bPalletLPEmpty);
            if (!LookupLP(LPToCheck.Text)) { return false; }
            // A plate that is missing but may be created skips the warehouse and bin checks;
            // CreatePalletLP makes it later.
            if (bPalletLPCreate && bPalletLPDoesNotExist) { return true; }
            if (Job.Warehouse != AskQuery2.Warehouse)
            {
                Window.mBoxError(Name + " LP warehouse does not match", "Validation Error");
                return false;
            }
            if (!string.IsNullOrEmpty(Post.Bin))
            {
                if (Post.Bin != AskQuery2.Bin)
                {
                    Window.mBoxError(Name + " LP bin does not match", "Validation Error");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the post's back-end steps in order: verify, job creation or scrap adjustment,
        /// material issue, labor, scrap, plates, then the receipt or job close, warehouse transfer
        /// and labels. It returns false at the first failure, after showing the error.
        /// </summary>
        private bool PerformActions()
        {
            Post.StockCode = Job.StockCode;

            // A script response of EndPost counts as success: nothing more is posted and the form
            // is partly cleared.
            if (!PostVerify()) { return false; }
            if (ScriptResponse == Post.ScriptActionResponse.EndPost)
            {
                Clear(false);
                return true;
            }

            // The stock code is set only for verification unless a job is being created.
            if (!bCreateJob) { Post.StockCode = string.Empty; }
                  
            if (GlobalInfo.StockLookup.StockCode != Job.StockCode) { GlobalInfo.StockLookup.Lookup(Job.StockCode); }
            Post.UOM = sUOM;
            // Catch weight posts one unit and keeps the weight for the label extras, with the
            // trigger text and a test marker when they apply.
            if (bCatchWeight)
            {
                dWeight = Post.Quantity;
                Post.Quantity = decimal.One;
                if (bLabels)
                {
                    Post.AddExtra("Extra1", dWeight.ToString());
                    if (bTrigger) { Post.AddExtra("Extra2", tbTrigger.Text); }
                    if (bTestMode) { Post.AddExtra("Extra3", "Test"); }
                }
            }

            // With overrun disabled, an existing job can't receive more than its remaining
            // quantity.
            if (!bAllowOverrun)
            {
                if (!bCreateJob)
                {
                    if (Post.Quantity > Job.QtyRemaining)
                    {
                        Window.FlashError(this);
                        Window.mBoxError("Quantity over remaining (" + Job.QtyRemaining.ToString() + ")", "Validation Error");
                        cChain.ForceFocus(tbQuantity);
                        return false;
                    }
                }
            }

            // The overage rule is judged on the quantity made after this post, that is
            // Job.QtyManufactured plus Post.Quantity.
            if (!gmdlChecks.CheckOverage(OverageFlag, OveragePct, Job.QtyToMake, Job.QtyManufactured + Post.Quantity))
            {
                cChain.ForceFocus(tbQuantity);
                return false;
            }

            // Creates the job with action "A", raising the quantity by scrap when operation 1 is
            // listed in opsQtyAdj. The new job number is read from the result XML and looked up so
            // the later steps have its details.
            if (bCreateJob)
            {
                Post.Action = "A";
                if (opsQtyAdj.Contains(1))
                {
                    if (Post.ScrapQty > decimal.Zero) { Post.Quantity = Post.Quantity + Post.ScrapQty; }
                }
                // Only the first character of the configured creation unit is sent.
                if (!string.IsNullOrEmpty(sCreateJobsUOM)) { Post.JobCreationUOM = sCreateJobsUOM.Substring(0, 1); }
                Post.PerformJobCreate();
                if (Window.mBoxPostError()) { return false; }
                Post.Job = Post.GetXMLTagString("Job");
                if (!Job.LookupJob(Post.Job))
                {
                    Window.mBoxError("Error querying created job!");
                    return false;
                }
            }
            else if (opsQtyAdj.Contains(Job.Operation))
            {
                // For a listed operation with scrap, a job-create call with action "C" is made
                // with the quantity raised by the scrap, for example 10 + 2 = 12. Post.Quantity
                // stays raised for the rest of this post.
                if (Post.ScrapQty > decimal.Zero)
                {
                    Post.Action = "C";
                    Post.Quantity = Post.Quantity + Post.ScrapQty;
                    Post.PerformJobCreate();
                    if (Window.mBoxPostError()) { return false; }
                }
            }

            // A zero-quantity completion skips issue, labor, scrap and plate handling.
            if (!tmpCompleteZero)
            {
                if (!PerformAutoIssue())
                {
                    GlobalInfo.gblMessage.HideMessage();
                    return false;
                }
                if (!Job.PerformAutoLabor()) { return false; }
                if (!Job.PerformScrap()) { return false; }

                // The plate is cleared before the early plate steps so they start without a plate
                // left over from verification.
                Post.Plate = string.Empty;
                if (bLPProcessBeforePost)
                {
                    CheckLPCartonLabel();
                    CheckLPPalletLabel();
                }

                // A non-final operation ends here with only the inter-op label, so no receipt is
                // posted for it.
                if (bInterop)
                {
                    return CheckInterOpLabel();
                }
            }

            // Test mode posts neither a receipt nor a close, but still runs the error check and
            // the later label steps.
            if (!bTestMode)
            {
                cChain.LastVisible = true;
                if (tbStdStock != null) { Post.StockCode = tbStdStock.Text; }

                // The complete flag comes from the checkbox, or otherwise from the fifth character
                // of sComplete: "SendYes" gives "Y" and "SendNo" gives "N".
                string X = "N";
                if (cbComplete != null)
                {
                    X = "N";
                    if (cbComplete.Checked) { X = "Y"; }
                }
                else
                {
                    if (sComplete.Length > 4) { X = sComplete.Substring(4, 1); }
                }

                if (X == "Y") { bJobCompleted = true; }
                else { bJobCompleted = false; }

                // A zero-quantity completion closes the job instead of posting a receipt, and is
                // refused when the job is already complete.
                if (tmpCompleteZero)
                {
                    if (Job.Status2 == "Complete")
                    {
                        Window.FlashError(this);
                        Window.mBoxError("Job already closed");
                        return false;
                    }
                    GlobalInfo.gblMessage.ShowMessage("Closing job");
                    Post.PerformJobClose();
                }
                else
                {
                    Post.AddExtraXMLIn("JobComplete", X);
                    GlobalInfo.gblMessage.ShowMessage("Posting job receipt");

                    Post.PerformJobReceipt();

                    // For WIP basis, error 300082 is retried as a manual-basis receipt at zero
                    // cost when ZeroCost is "Allowed"; otherwise the receipt is refused.
                    if (Job.Basis == "W")
                    {
                        if (Post.ErrorsOrWarning)
                        {
                            if (Post.ErrorExists(300082))
                            {
                                if (Job.ZeroCostOK)
                                {
                                    Post.Basis = "M";
                                    Post.Cost = 0M;
                                    Post.PerformJobReceipt();
                                }
                                else
                                {
                                    Window.FlashError(this);
                                    Window.mBoxError("WIP cost is zero - Receipt not allowed", "Posting Error");
                                    return false;
                                }
                            }
                        }
                    }
                }
            }

            // Any error or warning left from the steps above fails the post and sends focus to the
            // stock code or job field.
            if (Post.ErrorsOrWarning)
            {
                Window.FlashError(this);
                Window.mBoxPostError();
                if (bCreateJob) { tbStdStock.Focus(); }
                else { tbJob.Focus(); }
                return false;
            }
            GlobalInfo.gblMessage.HideMessage();
            if (bDisplayJnl) { Window.mBox("Journal Number : " + Post.LastJournal); }

            // After a good post: transfer to the destination warehouse, add this quantity to the
            // made count (not in test mode), refresh the display, print carton labels and, in
            // "After" mode, run the plate steps.
            CheckWhseTransfer();
            if (!bTestMode) { Job.QtyManufactured = Job.QtyManufactured + Post.Quantity; }
            DisplayInfo();

            CheckCartonLabel();
            if (!bLPProcessBeforePost)
            {
                CheckLPCartonLabel();
                CheckLPPalletLabel();
            }
            Window.FlashGood(this);
            
            return true;
        }

        /// <summary>
        /// Brackets the back-end work with the registration-check and trace calls on each side. A
        /// failure refocuses the job field. Success clears fully when bClearAll is set or the job
        /// was just completed, and partly otherwise.
        /// </summary>
        public override bool PerformPost()
        {
            if (!CheckEntries(true)) { return false; }
            GlobalInfo.SYSPRO.DisableRegistrationCheck();
            GlobalInfo.SYSPRO.SetTraceID();
            bool bX = PerformActions();
            GlobalInfo.SYSPRO.ClearTraceID();
            GlobalInfo.SYSPRO.EnableRegistrationCheck();
            GlobalInfo.gblMessage.HideMessage();
            if (!bX)
            {
                cChain.ForceFocus(tbJob);
                return false;
            }

            Clear(bClearAll || bJobCompleted);
            return true;
        }

        /// <summary>
        /// Materials entered by hand are allocated and issued as entered. Otherwise an issue list
        /// is built from the job: an error fails the post, "no material" and "not required" pass
        /// without issuing, and any other result issues the built list.
        /// </summary>
        private bool PerformAutoIssue()
        {
            if (Post.Material == null) { return false; }
            if (Post.Material.Count > 0) { return PerformManualKitIssue(); }
            int i = 0;
            while (Job == null && i++ < 10) { Thread.Sleep(100); }
            if (Job == null) { return false; }
            switch (Job.PerformAutoIssueBuild(Job.Scrap, Job.AskQuery.QtyToMakeFactor))
            {
                case clsJobUtilities.AutoIssueResponse.eError: return false;
                case clsJobUtilities.AutoIssueResponse.eNoMaterial: return true;
                case clsJobUtilities.AutoIssueResponse.eNotRequired: return true;
                default: return PerformAutoKitIssue();
            }
        }

        /// <summary>
        /// Issues the item document Job built. When AutoIssueCheck is set, each item is visited
        /// first to drop or prompt for lot, serial and bin details. A cancelled prompt fails the
        /// whole post.
        /// </summary>
        private bool PerformAutoKitIssue()
        {
            GlobalInfo.gblMessage.ShowMessage("Issuing material");

            XmlNodeList XMLNodes = null;
            clsLSInfo l = new clsLSInfo();
            string sStockCode = string.Empty;
            decimal dQty = decimal.Zero;
            string sUOM = string.Empty;
            string sWhse = string.Empty;
            List<XmlNode> RemoveNodes = new List<XmlNode>();

            // Each Item's stock code, issued quantity, unit and warehouse are read from its child
            // elements.
            if (Job.AutoIssueCheck)
            {
                XMLNodes = Job.XMLDoc.GetElementsByTagName("Item");
                foreach (XmlNode n in XMLNodes)
                {
                    foreach (XmlNode nC in n.ChildNodes)
                    {
                        switch (nC.Name)
                        {
                            case "StockCode": sStockCode = nC.InnerText; break;
                            case "QtyIssued": dQty = System.Convert.ToDecimal(nC.InnerText); break;
                            case "QuantityToIssueUom": sUOM = nC.InnerText; break;
                            case "Warehouse": sWhse = nC.InnerText; break;
                            default: break;
                        }
                    }

                    l.AddItem(Job.StockCode, sStockCode, dQty, sUOM, string.Empty, sWhse);
                    // In "Skip" mode, traceable-lot or serialized components are marked for
                    // removal and left out of the issue.
                    if (Job.AutoIssueLotsSerialsFlag == "Skip")
                    {
                        if (l.ComponentInfo.Lots == gclsStockCodes.eLots.Traceable || l.ComponentInfo.Serials != gclsStockCodes.eSerials.None)
                        {
                            RemoveNodes.Add(n);
                            l = new clsLSInfo();
                            continue;
                        }
                    }

                    // The lot form opens when bins must be asked for or the component is
                    // lot-traceable or serialized. The chosen lots, serials and bins are appended
                    // to that item's XML.
                    if (Job.AutoIssueAskBin || l.ComponentInfo.Lots == gclsStockCodes.eLots.Traceable || l.ComponentInfo.Serials != gclsStockCodes.eSerials.None)
                    {
                        MyProject.Forms.frmLots.LSInfo = l;
                        MyProject.Forms.frmLots.ParentQty = decimal.One;
                        MyProject.Forms.frmLots.Initialize();
                        // This form is hidden while the lot form is shown modally, then shown
                        // again.
                        this.Hide();
                        bool bCancelled = MyProject.Forms.frmLots.ShowDialog() == DialogResult.Cancel;
                        base.Show();
                        System.Windows.Forms.Application.DoEvents();
                        if (bCancelled) { return false; }

                        if (l.LotInfo != null)
                        {
                            XmlElement XMLNode = null;
                            foreach (LSDetail.LotSerialDetail ls in l.LotInfo.LotList)
                            {
                                XMLNode = Job.XMLDoc.CreateElement("Lot");
                                XMLNode.InnerText = ls.LSInfo;
                                n.AppendChild(XMLNode);
                            }
                        }

                        if (l.SerialInfo != null)
                        {
                            XmlElement XMLNodes1 = null;
                            XmlElement XMLNodes2 = null;
                            foreach (LSDetail.LotSerialDetail s in l.SerialInfo.SerialList)
                            {
                                XMLNodes1 = Job.XMLDoc.CreateElement("Serials");
                                n.AppendChild(XMLNodes1);
                                XMLNodes2 = Job.XMLDoc.CreateElement("SerialNumber");
                                XMLNodes2.InnerText = s.LSInfo;
                                XMLNodes1.AppendChild(XMLNodes2);
                                XMLNodes2 = Job.XMLDoc.CreateElement("SerialQuantity");
                                XMLNodes2.InnerText = s.Quantity.ToString();
                                XMLNodes1.AppendChild(XMLNodes2);
                            }
                        }

                        if (l.BinInfo != null)
                        {
                            XmlElement XMLNodes1 = null;
                            XmlElement XMLNodes2 = null;
                            foreach (LSDetail.LotSerialDetail s in l.BinInfo.BinList)
                            {
                                XMLNodes1 = Job.XMLDoc.CreateElement("Bins");
                                n.AppendChild(XMLNodes1);
                                XMLNodes2 = Job.XMLDoc.CreateElement("BinLocation");
                                XMLNodes2.InnerText = s.LSInfo;
                                XMLNodes1.AppendChild(XMLNodes2);
                                XMLNodes2 = Job.XMLDoc.CreateElement("BinQuantity");
                                XMLNodes2.InnerText = s.Quantity.ToString();
                                XMLNodes1.AppendChild(XMLNodes2);
                            }
                        }
                    }
                    // A fresh clsLSInfo is made for each item so details don't carry over.
                    l = new clsLSInfo();
                }
                // When every item was skipped there is nothing to issue, so it succeeds without
                // posting. For example, 3 items all removed returns true.
                if (RemoveNodes.Count == XMLNodes.Count) { return true; }
                // Removal waits until after the walk because GetElementsByTagName returns a live
                // list, which would shift if nodes were removed while it was being enumerated.
                while (RemoveNodes.Count > 0)
                {
                    XmlNode XMLRemNode = RemoveNodes[0];
                    RemoveNodes.RemoveAt(0);
                    XMLRemNode.ParentNode.RemoveChild(XMLRemNode);
                }
            }

            IssueXML = Job.XMLDoc.OuterXml;
            XMLNodes = null;
            // The document is released after being serialized, so the next auto issue starts from
            // a newly built one.
            Job.XMLDoc = null;
            // Warnings are ignored for this issue when a job is being created, completed
            // allocations are issued, or issuing up to the maximum outstanding is off. The flag is
            // reset afterwards.
            Post.ForceIgnoreWarnings = (bCreateJob || Job.IssueCompletedAllocations || !Job.IssueToMaxOutstanding);
            Post.PerformJobIssue(IssueXML);
            Post.ForceIgnoreWarnings = false;
            return (!Window.mBoxPostError());
        }

        /// <summary>
        /// Allocates the manually entered materials first. If the allocation shows an error nothing
        /// is issued; otherwise they are issued with warnings ignored.
        /// </summary>
        private bool PerformManualKitIssue()
        {
            GlobalInfo.gblMessage.ShowMessage("Issuing material");
            Post.PerformJobAllocation();
            if (Window.mBoxPostError(false)) { return false; }
            Post.ForceIgnoreWarnings = true;
            Post.PerformJobIssue();
            return (!Window.mBoxPostError());
        }

        /// <summary>
        /// After the receipt, stock moves at once from the job's warehouse to the destination
        /// warehouse when one was entered and differs. Errors are shown but don't fail the post.
        /// </summary>
        private void CheckWhseTransfer()
        {
            if (bWhseTransfer && tbStdWhse.TextLength > 0 && Post.DestinationWarehouse != Job.Warehouse)
            {
                Post.StockCode = Job.StockCode;
                Post.Warehouse = Job.Warehouse;
                Post.WhseTransferType = gclsInfo.eWhseTransfer.eImmediate;
                Post.PerformWhseTransfer();
                Window.mBoxPostError();
            }
        }

        /// <summary>
        /// Prints the inter-op label with the operator's label code and count when inter-op labels
        /// are on. A post error makes the caller's post fail.
        /// </summary>
        private bool CheckInterOpLabel()
        {
            if (!bInterOpLabels) { return true; }
            GlobalInfo.gblMessage.ShowMessage("Printing Inter-Operation label");
            Post.LabelType = "Job InterOperation";
            Post.LabelCode = string.Empty;
            if (tbLabelCode != null) { Post.LabelCode = tbLabelCode.Text; }
            Post.LabelCount = 1;
            if (tbLabelQty != null) { Post.LabelCount = System.Convert.ToInt32(tbLabelQty.Text); }
            Post.PerformEDISCL();
            return !Window.mBoxPostError();
        }

        /// <summary>
        /// Prints a carton label each time the quantity made reaches an exact multiple of the
        /// carton quantity. With 12 per carton, 36 made prints and 30 doesn't. A zero carton
        /// quantity prints nothing.
        /// </summary>
        private bool CheckCartonLabel()
        {
            if (CtnLabels == eCtnLabels.None) { return true; }
            decimal dQuantity = GlobalInfo.StockLookup.CartonQty();
            if (dQuantity != decimal.Zero)
            {
                if (Job.QtyManufactured % dQuantity == decimal.Zero)
                {
                    GlobalInfo.gblMessage.ShowMessage("Printing Carton Label");
                    Post.LabelType = "Job Receipt";
                    if (CtnLabels == eCtnLabels.Coded) { Post.LabelCode = sCtnLabelCode; }
                    else { Post.LabelCode = string.Empty; }
                    Post.LabelCount = 1;
                    Post.AddExtra("Extra1", sCtnLabelCode);
                    Post.PerformEDISCL();
                    return !Window.mBoxPostError();
                }
            }
            return true;
        }

        /// <summary>
        /// Skips zero quantities and test mode. On a non-final operation both inter-op switches
        /// must be on. It then takes or creates the carton plate, adds the received stock to it,
        /// and prints the carton label once the plate reports a quantity.
        /// </summary>
        private void CheckLPCartonLabel()
        {
            if (Post.Quantity == decimal.Zero) { return; }
            if (bTestMode) { return; }
            if (bInterop == false && bCartonLP == false) { return; }
            if (bInterop)
            {
                if (!bLPInterop || !bCartonLPInterop) { return; }
            }

            if (!CreateCartonLP()) { return; }
            AddStockToPlate();

            if (dLPQuantity != decimal.Zero) { CartonLPLabel(); }
        }

        /// <summary>
        /// Uses the job's pallet plate, or creates one when none is known or the entered plate
        /// doesn't exist yet, and records the new plate in the job's pallet CFF. It then adds the
        /// stock, or the carton plate, to the pallet and closes the pallet when the count reaches
        /// the pallet quantity.
        /// </summary>
        private void CheckLPPalletLabel()
        {
            if (Post.Quantity == decimal.Zero) { return; }
            if (bTestMode) { return; }
            if (bInterop == false && bPalletLP == false) { return; }
            if (bInterop)
            {
                if (!bLPInterop || !bPalletLPInterop) { return; }
            }

            if (string.IsNullOrEmpty(sPalletPlate) || (bPalletLPCreate && bPalletLPDoesNotExist))
            {
                if (!CreatePalletLP()) { return; }
                Post.WriteCFF("JOB", sPalletPlateCF, sPalletPlate, tbJob.Text);
            }
            // Remembers the job the pallet started on, so closing the pallet clears that job's
            // pallet CFF.
            if (string.IsNullOrEmpty(sLastPalletJob)) { sLastPalletJob = tbJob.Text; }

            // Without a carton plate the stock goes straight onto the pallet; otherwise the carton
            // plate is nested under the pallet.
            if (string.IsNullOrEmpty(sCartonPlate))
            { AddStockToPlate(); }
            else
            { AddPlateToPlate(); }

            if (bCatchWeight) { InsertToList(dWeight.ToString() + " / " + Post.Plate); }

            iPalletQty = GlobalInfo.StockLookup.PltQuantity;
            // For example, with 40 per pallet, the 40th item prints the pallet label and resets
            // the count. A pallet quantity of 0 never closes automatically.
            if (iPalletQty != 0 && iCnt >= iPalletQty) { PalletLPLabel(); }
            UpdatePalletDisplay();
        }

        private void UpdatePalletDisplay()
        {
            // Shows the count against the pallet quantity, such as "12/40".
            if (lblPalletQty != null)
            { lblPalletQty.Text = iCnt.ToString() + "/" + GlobalInfo.StockLookup.PltQuantity.ToString(); }
        }

        /// <summary>
        /// Prints the label for the current carton plate under the same operation rules as
        /// CheckLPCartonLabel. Having nothing to print counts as success.
        /// </summary>
        private bool CartonLPLabel()
        {
            if (bInterop == false && bCartonLP == false) { return true; }
            if (bInterop)
            {
                if (!bLPInterop || !bCartonLPInterop) { return true; }
            }
            if (string.IsNullOrEmpty(sCartonPlate)) { return true; }

            GlobalInfo.gblMessage.ShowMessage("Printing Carton LP Label");
            Post.Plate = sCartonPlate;
            Post.LabelType = "License Plate";
            Post.LabelCode = sCartonLPLabel;
            Post.LabelCount = 1;
            if (bTrigger) { Post.AddExtra("Extra2", tbTrigger.Text); }
            Post.PerformEDISCL();
            return !Window.mBoxPostError();
        }

        /// <summary>
        /// Prints the pallet plate label, then closes the pallet: the plate is forgotten, the job's
        /// pallet CFF is set to a single space, and the count and list are emptied so the next
        /// receipt starts a new pallet.
        /// </summary>
        private void PalletLPLabel()
        {
            if (bInterop == false && bPalletLP == false) { return; }
            if (bInterop)
            {
                if (!bLPInterop || !bPalletLPInterop) { return; }
            }
            if (string.IsNullOrEmpty(sPalletPlate)) { return; }

            GlobalInfo.gblMessage.ShowMessage("Printing Pallet Label");
            Post.Plate = sPalletPlate;
            Post.LabelType = "License Plate";
            Post.LabelCode = sPalletLPLabel;
            Post.LabelCount = 1;
            if (bTrigger) { Post.AddExtra("Extra2", tbTrigger.Text); }
            Post.PerformEDISCL();
            sPalletPlate = string.Empty;

            Post.WriteCFF("JOB", sPalletPlateCF, " ", sLastPalletJob);
            sLastPalletJob = string.Empty;

            iCnt = 0;
            if (lbList != null) { lbList.Items.Clear(); }
            GlobalInfo.gblMessage.HideMessage();
            return;
        }

        /// <summary>
        /// Posts the plate detail, then clears the extra XML so the Merge flag doesn't carry into
        /// later posts. The response's Count and Quantity become iCnt and dLPQuantity.
        /// </summary>
        private bool PlateDetails()
        {
            GlobalInfo.gblMessage.ShowMessage("Updating License Plate");
            Post.PerformLPDetail();
            Post.ExtraXMLIn.Clear();
            GlobalInfo.gblMessage.HideMessage();
            if (Post.ErrorMessage.Length > 0)
            {
                Window.mBoxError(Post.ErrorMessage, "Posting Error");
                return false;
            }
            iCnt = 0;
            XmlNodeList xNL = Post.XMLReturn.GetElementsByTagName("Count");
            if (xNL != null) { iCnt = System.Convert.ToInt32(xNL.Item(0).InnerText); }
            dLPQuantity = decimal.Zero;
            xNL = Post.XMLReturn.GetElementsByTagName("Quantity");
            if (xNL != null) { dLPQuantity = System.Convert.ToDecimal(xNL.Item(0).InnerText); }
            return true;
        }

        /// <summary>
        /// Stock goes onto the carton plate when there is one, otherwise onto the pallet. In
        /// catch-weight mode one unit is added, carrying the weight from the quantity field.
        /// </summary>
        private bool AddStockToPlate()
        {
            if (string.IsNullOrEmpty(sCartonPlate))
            { Post.ParentPlate = sPalletPlate; }
            else
            { Post.ParentPlate = sCartonPlate; }
            if (bMergeLPDetail) { Post.AddExtraXMLIn("Merge", "Yes"); } else { Post.AddExtraXMLIn("Merge", "No"); }
            Post.StockCode = Job.StockCode;
            if (bCatchWeight)
            {
                Post.Quantity = decimal.One;
                Post.Weight = System.Convert.ToDecimal(tbQuantity.Text);
            }
            return (PlateDetails());
        }

        private bool AddPlateToPlate()
        {
            Post.ParentPlate = sPalletPlate;
            Post.Plate = sCartonPlate;
            return (PlateDetails());
        }

        /// <summary>
        /// Because Plate is passed by reference, the caller's plate field is emptied first. It is
        /// filled, after the text has been normalized by gmdlChecks.ValidateLP, only when plates
        /// are asked for and something was entered.
        /// </summary>
        private bool CheckLP(myTextbox LP, bool Ask, ref string Plate)
        {
            Plate = string.Empty;
            if (Ask)
            {
                string x = LP.Text; gmdlChecks.ValidateLP(ref x); LP.Text = x;
                if (LP.NotEmpty) { Plate = LP.Text; return true; }
            }
            return false;
        }

        /// <summary>
        /// An entered carton plate is used as is. Otherwise a carton plate of one container is
        /// created in the job's warehouse or the destination warehouse. The new number is read from
        /// Post.ParentPlate, and the saved quantity is put back for the steps that follow.
        /// </summary>
        private bool CreateCartonLP()
        {
            if (CheckLP(tbCartonLP, bCartonLPAsk, ref sCartonPlate)) { return true; } // Plate exists
            Post.SaveQuantity();
            Post.Container = sCartonContainer;
            Post.Quantity = decimal.One;
            Post.Warehouse = Job.Warehouse;
            if (!string.IsNullOrEmpty(Post.DestinationWarehouse)) { Post.Warehouse = Post.DestinationWarehouse; }
            Post.Job = tbJob.Text;
            Post.Weight=System.Convert.ToDecimal(tbQuantity.Text);
            Post.PerformLPMaster();
            sCartonPlate = Post.ParentPlate;
            Post.ParentPlate = string.Empty;
            Post.Plate = string.Empty;
            Post.RestoreQuantity();
            cChain.Notice = string.Empty;
            // The created plate number is shown as a notice only when the create post reported no
            // error.
            if (string.IsNullOrEmpty(Post.ErrorMessage)) { cChain.Notice = LP.Message("Created plate : {0}", sCartonPlate); }
            return !Window.mBoxPostError("Error creating carton license plate");
        }

        /// <summary>
        /// An entered pallet plate is used when it exists. Otherwise a pallet plate is created in
        /// the same way as a carton plate. When the entered plate doesn't exist yet, that number is
        /// passed in Post.ParentPlate to the create call.
        /// </summary>
        private bool CreatePalletLP()
        {
            if (CheckLP(tbPalletLP, bPalletLPAsk, ref sPalletPlate) && bPalletLPDoesNotExist == false) { return true; } // Plate exists
            Post.SaveQuantity();
            Post.Plate = string.Empty;
            Post.ParentPlate = string.Empty;
            if (bPalletLPDoesNotExist)
            {
                Post.ParentPlate = sPalletPlate;
            }
            Post.Container = sPalletContainer;
            Post.Quantity = decimal.One;
            Post.Warehouse = Job.Warehouse;
            if (!string.IsNullOrEmpty(Post.DestinationWarehouse)) { Post.Warehouse = Post.DestinationWarehouse; }
            Post.Job = tbJob.Text;
            Post.PerformLPMaster();
            sPalletPlate = Post.ParentPlate;
            Post.ParentPlate = string.Empty;
            Post.Plate = string.Empty;
            Post.RestoreQuantity();
            return !Window.mBoxPostError("Error creating pallet license plate");
        }

        /// <summary>
        /// The warehouse and top-plate checks are turned off for this lookup; ValidateLP compares
        /// the warehouse and bin itself. A lookup error containing "not found" is accepted when
        /// pallet creation is allowed, and flags the plate as missing.
        /// </summary>
        private bool LookupLP(string Plate)
        {
            if (LP.AskQuery == null) { LP.AskQuery = AskQuery2; }
            LP.CheckWarehouse = false;
            LP.CheckTopPlate = false;
            bool LPok = LP.LookupLP(Plate);
            GlobalInfo.gblMessage.HideMessage();
            bPalletLPDoesNotExist = false;
            if (!LPok)
            {
                if (bPalletLPCreate && LP.ErrorMessage.Contains("not found"))
                { bPalletLPDoesNotExist = true; }
                else
                {
                    Window.mBoxError(LP.ErrorMessage, "License Plate : " + Plate);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Scale is chosen when ScaleFlag is yes; otherwise the type stays Simple.
        /// </summary>
        private enum TriggerType
        {
            Scale,
            Simple,
            Detailed
        }

        /// <summary>
        /// Set from the CartonLabels setting: Xref prints carton labels with no label code, and
        /// Coded uses the configured carton label code.
        /// </summary>
        private enum eCtnLabels
        {
            None,
            Xref,
            Coded
        }
    }
}
