/*
 * Drives a job issue form: the operator scans a job, warehouse, stock code, quantity and optional
 * bin, serial, lot, hierarchy and label fields, and the form posts an issue of that stock to the
 * job through the Post object. frm_Load reads the program settings once and builds only the text
 * boxes those settings call for, so several boxes may stay null and later code checks for that.
 * When a stock code is entered, Stock_Event queries the job's material allocations with
 * QueryMaterial to confirm the stock is allocated and to show required, issued or available
 * quantities. PerformPost validates the boxes and posts the issue. On an error or warning it
 * applies the configured over-issue and auto-allocate rules, which may split the quantity across
 * existing allocations in PartialIssue and allocate the rest before posting again. QueryMaterial
 * leaves its results in shared fields and in the parsed response that PartialIssue reads
 * afterwards, so PartialIssue must follow a QueryMaterial call.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace SelbeNo
{
    class clsFrmJobIssues: DirectForm
    {
        /// <summary>
        /// Builds the job query document; QueryMaterial turns on material allocations before each
        /// query.
        /// </summary>
        AskQueryClass AskQuery = new AskQueryClass();
        bool bClearAll;
        /// <summary>
        /// Auto-allocate and over-issue modes; frm_Load replaces these defaults from the settings,
        /// and CheckAllocations compares them with "Yes", "Issue" and "Allocate".
        /// </summary>
        string sAutoAllocate = "No", sOverIssue = "No";
        /// <summary>
        /// Whether to ask the operator before allocating, or before an over-issue.
        /// </summary>
        bool bAskAllocate, bAskOverIssue;
        myControls.myTextbox tbHierarchy;
        /// <summary>
        /// Read once in frm_Load; bNeedLookup is true when any of quantity display, UOM display or
        /// the UOM check is on, and it gates Stock_Event.
        /// </summary>
        bool bLabels, bRealTime, bDispQty, bDispQtyBoth, bDispUOM, bNeedUOM, bNeedLookup;
        /// <summary>
        /// Set by QueryMaterial when at least one allocation line matches the stock code and
        /// warehouse.
        /// </summary>
        bool bExists = false;
        /// <summary>
        /// Totals from QueryMaterial over the matching allocation lines: required, issued and the
        /// outstanding remainder, which is never below zero; dStkAvail adds up positive
        /// stocking-unit remainders.
        /// </summary>
        decimal dAvail, dReqd, dIssued, dStkAvail;
        string sDefaultWhse;
        /// <summary>
        /// True when the warehouse is restricted; then no warehouse box exists and sDefaultWhse is
        /// used.
        /// </summary>
        bool bWhseFlag;
        /// <summary>
        /// sDefaultBin is kept only when sBinFlag is "Restrict" or "Default"; with "Restrict" and a
        /// non-empty bin, no bin box is created.
        /// </summary>
        string sDefaultBin, sBinFlag;
        /// <summary>
        /// sHierarchy is the configured starting hierarchy that Clear puts back; sUOM is the unit
        /// from the last matching allocation line.
        /// </summary>
        string sHierarchy = string.Empty, sUOM = string.Empty;

        #region clsFrmJobIssues
        /// <summary> 
        /// Sets the Job Issue Transaction form
        /// </summary>
        public clsFrmJobIssues()
            : base(gclsInfo.eProgram.eJobIssues)
        {
            // The boxes are built in frm_Load, not in the constructor.
            this.Load += new EventHandler(frm_Load);
            Start("JobIssues", "Job Issues");
        }
        #endregion clsFrmJobIssues

        #region Clear
        /// <summary>
        /// Clears the Job Issue Transition Form
        /// </summary>
        internal override void Clear()
        {
            // Passes true so the base clear is told to clear all fields.
            Clear(true);
        }
        /// <summary>
        /// Clears the Job Issue Transition Form with all the text
        /// </summary>
        /// <param name="ClearAll"></param>
        internal override void Clear(bool ClearAll)
        {
            // Resets the pending transaction before the boxes are emptied, so no value from the
            // last post carries over.
            Post.Clear();
            base.Clear(ClearAll);
            tbSerial.Clear();
            tbStdStock.Clear();
            tbQuantity.Clear();
            if (tbBin != null) tbBin.Clear();
            // Restores the default bin after clearing; sDefaultBin is empty unless the bin flag is
            // Restrict or Default.
            if (tbBin != null) tbBin.Text = sDefaultBin;
            tbLot.Clear();
            // Puts the configured hierarchy back rather than leaving the box empty.
            if (tbHierarchy != null) tbHierarchy.Text = sHierarchy;
            ClearTB(tbLabelCode);
            if (tbLabelQty != null)
            {
                tbLabelQty.Clear();
                // The label quantity returns to 1.
                tbLabelQty.Text = "1";
            }
            // The job box is cleared whatever ClearAll says, and focus returns to it so the next
            // transaction starts at the job.
            tbJob.Clear();

            // A null warehouse box means the warehouse is restricted; otherwise the default
            // warehouse is refilled.
            if (tbStdWhse != null) tbStdWhse.Text = sDefaultWhse;
            cChain.ToFocus = tbJob;
            cChain.ForceFocus();
        }
        #endregion Clear

        #region QueryMaterial
        /// <summary>
        /// Queries the material from the transition
        /// </summary>
        /// <returns></returns>
        decimal QueryMaterial()
        {
            // Sends a job query with material allocations for the job in tbJob and totals the
            // allocation lines that match Post.StockCode and Post.Warehouse, which the caller sets
            // first. Returns the outstanding required quantity when positive, otherwise the
            // stocking-unit remainder of the last line if it matched; returns 0 after showing the
            // error when the query fails.
            String QueryName = "WIPQRY"; // MatlAloc
            gclsXML qDoc = null;

            // first query material alloc
            AskQuery.IncludeMaterialAllocations = true;
            qDoc = AskQuery.JobQuery(tbJob.Text);
            // ParseXML keeps the parsed response, which PartialIssue walks again later.
            if (!ParseXML.Load(GlobalInfo.SYSPRO.Query(QueryName, qDoc.XMLString)))
            {
                Window.mBoxError(GlobalInfo.SYSPRO.ExtractError(), "Job Number");
                return 0;
            }

            string StockCode = "", Whse = "", Hierarchy = "";
            decimal Reqd = 0;
            decimal StkAvail = 0, StkReqd = 0, StkIssued = 0;
            string LastHierarchy = "", StkUom = "";
            bExists = false;
            // Totals restart on each query; a job with no matching line leaves them at 0 and
            // bExists false.
            dAvail = 0;
            dReqd = 0;
            dIssued = 0;

            foreach (XmlNode WipX in ParseXML.CurrentLevel)
            {
                if (WipX.Name != "WipQuery") continue;
                foreach (XmlNode MatlNode in WipX.ChildNodes)
                {
                    if (MatlNode.Name != "MaterialAlloc") continue;
                    StockCode = "";
                    StkAvail = 0;
                    StkReqd = 0;
                    StkIssued = 0;
                    // Per-line required and issued quantities, added to the totals only when the
                    // line matches.
                    decimal xReqd = 0, xIssued = 0;
                    foreach (XmlNode aNode in MatlNode.ChildNodes)
                    {
                        switch (aNode.Name)
                        {
                            case "StockCode": StockCode = aNode.InnerText; break;
                            case "Warehouse": Whse = aNode.InnerText; break;
                            case "StockingTotalQtyReqd": StkReqd = Convert.ToDecimal(aNode.InnerText); break;
                            case "StockingQtyIssued": StkIssued = Convert.ToDecimal(aNode.InnerText); break;
                            case "TotalQtyReqd": xReqd = Convert.ToDecimal(aNode.InnerText); break;
                            case "QtyIssued": xIssued = Convert.ToDecimal(aNode.InnerText); break;
                            case "Uom": StkUom = aNode.InnerText; break;
                            // The hierarchy path is rebuilt per line from up to five levels joined
                            // with "/", so levels A, B and C give "A/B/C".
                            case "HierarchyJob1": Hierarchy = aNode.InnerText; break;
                            case "HierarchyJob2": Hierarchy += "/" + aNode.InnerText; break;
                            case "HierarchyJob3": Hierarchy += "/" + aNode.InnerText; break;
                            case "HierarchyJob4": Hierarchy += "/" + aNode.InnerText; break;
                            case "HierarchyJob5": Hierarchy += "/" + aNode.InnerText; break;
                        }
                    }
                    if (StockCode != Post.StockCode ||
                        Whse != Post.Warehouse) continue;
                    dReqd += xReqd;
                    dIssued += xIssued;
                    // Example: two matching lines requiring 5 and 3 with 2 and 0 issued give dReqd
                    // 8, dIssued 2, Reqd 6 and dAvail 6; if issues exceed requirements, Reqd goes
                    // negative and dAvail stays 0.
                    Reqd = dReqd - dIssued;
                    dAvail = Reqd > 0 ? Reqd : 0;
                    StkAvail = StkReqd - StkIssued;
                    if (StkAvail > 0) dStkAvail += StkAvail;
                    LastHierarchy = Hierarchy;
                    sUOM = StkUom;
                    bExists = true;
                }
            }
            // The hierarchy from the last matching line fills Post.Hierarchy only when none was
            // entered.
            if (LastHierarchy.Length>0 && Post.Hierarchy.Length==0) 
                Post.Hierarchy = LastHierarchy; 
            if (Reqd > 0) 
                return Reqd;
            return StkAvail;
        }
        #endregion QueryMaterial

        #region Partial Issue
        /// <summary>
        /// Partial issues for all of the stock codes
        /// </summary>
        /// <returns></returns>
        bool PartialIssue()
        {
            // Walks the allocation lines of the last QueryMaterial response and posts one issue
            // per line for the same stock code, each capped by what that line still needs, until
            // the quantity on Post is used up.
            ParseXML.ResetToRoot();
            if (!ParseXML.NextLevel("WipQuery"))
                MessageBox.Show("Error in WIP Query", "Job Number", MessageBoxButtons.OK, MessageBoxIcon.Warning);

            string StockCode = "", Line = "";
            decimal Reqd = 0, Issued = 0;
            decimal StkAvail = 0, StkReqd = 0, StkIssued = 0;
            // Qty is the quantity still to issue; each posted line reduces it.
            decimal Qty = Post.Quantity;

            foreach (XmlNode MatlNode in ParseXML.CurrentLevel)
            {
                if (MatlNode.Name != "MaterialAlloc") continue;
                StockCode = "";
                Reqd = 0;
                Issued = 0;
                foreach (XmlNode aNode in MatlNode.ChildNodes)
                {
                    switch (aNode.Name)
                    {
                        case "StockCode": StockCode = aNode.InnerText; break;
                        case "Line": Line = aNode.InnerText; break;
                        case "StockingTotalQtyReqd": StkReqd = Convert.ToDecimal(aNode.InnerText); break;
                        case "StockingQtyIssued": StkIssued = Convert.ToDecimal(aNode.InnerText); break;
                        case "TotalQtyReqd": Reqd = Convert.ToDecimal(aNode.InnerText); break;
                        case "QtyIssued": Issued = Convert.ToDecimal(aNode.InnerText); break;
                    }
                }
                // Only the stock code is matched here, not the warehouse; once Qty reaches 0 the
                // remaining lines are skipped.
                if (StockCode != Post.StockCode || Qty <= 0) continue;
                StkAvail = StkReqd - StkIssued;
                // Falls back to the issue-unit quantities when the stocking-unit remainder is
                // zero.
                if (StkAvail == 0) StkAvail = Reqd - Issued;
                if (StkAvail <= 0)  continue;
                // Example: Qty 10 and a line with 6 required and 2 issued give StkAvail 4, an
                // issue of 4 on that line, and 6 left in Qty.
                if (StkAvail > Qty) StkAvail = Qty;
                // Rounds to three decimals by formatting, so 4.12345 is posted as 4.123; the line
                // number from the response selects the allocation line.
                Post.Quantity = Convert.ToDecimal(StkAvail.ToString("#0.###"));
                Post.Line = Convert.ToInt32(Line);
                Qty -= StkAvail;
                Post.PerformJobIssue();
            }
            // Post.Quantity is left holding what was not issued, rounded the same way, so a
            // following allocation covers only the remainder.
            Post.Quantity = 0;
            if (Qty > 0) 
                Post.Quantity = Convert.ToDecimal(Qty.ToString("#0.###"));
            // True when some quantity is left over, which CheckAllocations then allocates; false
            // means all was issued and no allocation follows.
            return(Qty!=0);
        }
        #endregion Partial Issue

        #region PerformPost
        /// <summary>
        /// Performs the data transition for the issue
        /// </summary>
        /// <returns></returns>
        public override bool PerformPost()
        {
            // Validates each box in order and stops at the first failure, then posts; on errors or
            // warnings it applies the warning overrides and allocation rules and may post a second
            // time.
            gmdlUtility.WriteDebug("cslFrmJobIssue.PerformPost", "Begin Post");
            Post.Clear();
            Post.RealTimeGL = bRealTime;
            if (!gmdlChecks.CheckJob(tbJob)) return false;
            if (!gmdlChecks.CheckWH(tbStdWhse)) return false;
            if (!gmdlChecks.CheckStk(tbStdStock)) return false;
            if (!gmdlChecks.CheckQty(tbQuantity)) return false;
            if (!gmdlChecks.CheckBin(tbBin)) return false;
            // With a restricted, non-empty default bin there is no bin box, so the default bin is
            // placed on Post.
            if (sBinFlag == "Restrict" && !string.IsNullOrEmpty(sDefaultBin)) Post.Bin = sDefaultBin;
            if (!gmdlChecks.CheckLot(tbLot)) return false;
            if (!gmdlChecks.CheckRef(tbReference)) return false;
            if (!gmdlChecks.CheckNote(tbNote)) return false;
            // The serial is tied to the whole quantity on Post.
            if (tbSerial.NotEmpty) Post.AddSerial(tbSerial.Text, Post.Quantity);
            if (tbLabelQty != null)
            {
                // When the label quantity box exists it must hold a whole number.
                if (!GlobalInfo.TryParseInt32(tbLabelQty.Text))
                {
                    Window.mBoxError("Label Quantity Required");
                    return false;
                }
            }
            if (tbHierarchy != null) Post.Hierarchy = tbHierarchy.Text.Trim();

            // Have we over issued or issued to a stock code not on WIP?
            Post.PerformJobIssue();
            if (Post.ErrorsOrWarning)
            {
                gmdlUtility.WriteDebug("cslFrmJobIssue.PerformPost", "Errors Or Warning");
                gmdlChecks.ePostWarning Warning = gmdlChecks.ePostWarning.NoWarning;
                // Each call after the first receives the previous result, so the outcomes for
                // these three codes combine into one value for the checks below.
                Warning = gmdlChecks.CheckPostWarning(300015, "Issue to closed Job", "JI");
                Warning = gmdlChecks.CheckPostWarning(300084, "Stock on partial hold - Continue with issue", "JI", Warning);
                Warning = gmdlChecks.CheckPostWarning(240118, "Bin not found in warehouse for stock code - Continue with issue", "JI", Warning);

                if (Warning != gmdlChecks.ePostWarning.NoOverride)
                {
                    // Error 300092 is the over-issue case: in "Issue" mode it is overridden,
                    // unless asking is on and the operator answers No.
                    if (Post.ErrorExists(300092))
                    {
                        if (sOverIssue == "Issue")
                        {
                            Warning = gmdlChecks.ePostWarning.Override;
                            if (bAskOverIssue)
                                if (MessageBoxF.Show("Quantity to issue is greater then oustanding allocation - Continue with issue?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
                                    Warning = gmdlChecks.ePostWarning.NoOverride;
                        }
                    }
                }
                if (Warning != gmdlChecks.ePostWarning.NoOverride)
                {
                    // CheckAllocations may issue part of the quantity and allocate the rest; the
                    // repeat post ignores warnings only when the outcome is Override.
                    if (CheckAllocations())
                    {
                        Post.ForceIgnoreWarnings = Warning == gmdlChecks.ePostWarning.Override ? true : false;
                        Post.PerformJobIssue();
                    }
                }
            }
            // After a post error is shown, focus returns to the first box available of serial
            // (when scanned first), warehouse, then stock code, and the entered values stay.
            if (Window.mBoxPostError())
            {
                if (GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eSerial && tbSerial.Enabled)
                    tbSerial.Focus();
                else if (tbStdWhse != null)
                    tbStdWhse.Focus();
                else
                    tbStdStock.Focus();
            }
            else
            {
                // After a good post, labels are requested if configured, then Clear(false) resets
                // the boxes.
                if (bLabels)
                {
                    Post.LabelType = "JOB ISSUE";
                    // The quantity check runs again before the label post, since PartialIssue may
                    // have changed Post.Quantity in between.
                    gmdlChecks.CheckQty(tbQuantity);
                    if (tbLabelCode != null) Post.LabelCode = tbLabelCode.Text;
                    if (tbLabelQty != null) Post.LabelCount = Convert.ToInt32(tbLabelQty.Text);
                    Post.PerformEDISCL();
                    Window.mBoxPostError();
                }
                Clear(false);
            }
            gmdlUtility.WriteDebug("cslFrmJobIssue.PerformPost", "End Post");
            cChain.LastVisible = true;
            return true;
        }
        #endregion PerformPost

        #region CheckAllocations
        /// <summary>
        /// Decides from the post errors whether to allocate stock to the job before the repeat
        /// post, asking the operator when configured; returns false to stop the repost.
        /// </summary>
        bool CheckAllocations()
        {
            bool DoAlloc = false, DoAsk = false;
            string AskStr = "";
            decimal Avail = 0;
            decimal Qty = Post.Quantity;
            bool Cont = true;
            // Job allocation first
            if (Post.ErrorExists(300087) || Post.ErrorExists(300088)) // Transaction not poted or allocation not found
            {
                // A missing allocation (300087 or 300088) is allocated only when AutoAllocate is
                // "Yes".
                if (sAutoAllocate == "Yes")
                {
                    DoAlloc = true;
                    AskStr = "Stock not previously allocated to Job - Allocate?";
                    DoAsk = bAskAllocate;
                }
            }
            if (Post.ErrorExists(300092))  // issue total greater then allocation
            {
                // In "Allocate" mode the job is queried again: with nothing outstanding the whole
                // quantity is allocated; with Avail less than Qty the operator may be asked; with
                // Avail covering Qty no question is asked.
                if (sOverIssue == "Allocate")
                {
                    Avail = QueryMaterial();
                    DoAlloc = true;
                    if (Avail == 0)
                    {
                        AskStr = "Insufficent stock allocated to Job - Allocate?";
                        DoAsk = bAskOverIssue;
                    }
                    else if(Avail<Qty)
                    {
                        // Example: Avail 4 and Qty 10 show "Only 4 currently allocated - Allocate
                        // remaining?".
                        AskStr = "Only " + Avail.ToString("#0.###") + " currently allocated - Allocate remaining?";
                        DoAsk = bAskOverIssue;
                    }
                    else DoAsk = false;
                }
            }
            if (DoAlloc)
            {
                Cont = true;
                if (DoAsk)
                    if (MessageBoxF.Show(AskStr, "Job Issues", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.Yes)
                        Cont = false;
                if (Cont) 
                {
                    // A positive Avail first issues against existing allocations; PartialIssue
                    // returns false when nothing remains, which also skips PostAllocation.
                    if (Avail > 0)
                        Cont = PartialIssue();
                    else
                        Cont = true;
                }
                if(Cont) Cont = PostAllocation();
            }
            // Without DoAlloc, Cont stays true and the caller reposts unchanged.
            return Cont;
        }

        /// <summary>
        /// Posts a job allocation from the values on Post and, on success, copies the Line tag from
        /// the response into Post.AlphaLine; returns false if the allocation fails, reports an
        /// error or returns no line.
        /// </summary>
        bool PostAllocation()
        {
            // Do the job allocation
            if (Post.PerformJobAllocation())
            {
                if (!Post.PostError)
                {
                    string sTag = Post.GetXMLTagString("Line");
                    if (sTag.Length > 0)
                    {
                        Post.AlphaLine = sTag;
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion CheckAllocations

        #region Form Events
        /// <summary>
        /// Called on form load. sets labels and default values.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frm_Load(object sender, EventArgs e)
        {
            // Settings are read before any box is created, because they decide which boxes exist.
            if (!StartLoad()) return;
            /// Warehouse/Bin Defaults
            sDefaultWhse = GlobalInfo.Info.FindInfoString("DefaultWhse", String.Empty, EProgram);
            bWhseFlag = GlobalInfo.Info.IsValue("Restrict", "WhseFlag", string.Empty, EProgram);

            sDefaultBin = GlobalInfo.Info.FindInfoString("BinDefault", String.Empty, EProgram);
            sBinFlag = GlobalInfo.Info.FindInfoString("BinFlag", string.Empty, EProgram);
            // A default bin applies only for the Restrict and Default bin flags.
            if (sBinFlag != "Restrict" && sBinFlag != "Default") sDefaultBin = string.Empty;

            sAutoAllocate = GlobalInfo.Info.FindInfoString("AutoAllocate", String.Empty, EProgram);
            bAskAllocate = GlobalInfo.Info.IsYes("AskAllocate", string.Empty, EProgram);
            sOverIssue = GlobalInfo.Info.FindInfoString("OverIssue", String.Empty, EProgram);

            // Without an OverIssue setting it follows AutoAllocate: No gives No, Yes gives
            // Allocate, Always gives Allocate and turns AutoAllocate into Yes, and asking follows
            // AskAllocate; any other AutoAllocate value leaves sOverIssue empty.
            if (String.IsNullOrEmpty(sOverIssue))
            {
                switch (sAutoAllocate)
                {
                    case "No": sOverIssue = "No"; break;
                    case "Yes": sOverIssue = "Allocate"; break;
                    case "Always": sOverIssue = "Allocate"; sAutoAllocate = "Yes"; break;
                }
                bAskOverIssue = bAskAllocate;
            }
            else bAskOverIssue = GlobalInfo.Info.IsYes("AskOverIssue", string.Empty, EProgram);

            bClearAll = GlobalInfo.Info.IsYes("Clear", String.Empty, EProgram);
            bRealTime = GlobalInfo.Info.IsYes("RealTimeWip");
            bDispUOM = GlobalInfo.Info.IsYes("UOMDisplay", EProgram);
            String sQtys = GlobalInfo.Info.FindInfoString("DisplayQtys", EProgram);
            // DisplayQtys that is empty or starts with N shows nothing; one starting with B shows
            // required and issued; any other value shows the available quantity.
            if (sQtys.Length > 0 && !sQtys.StartsWith("N")) {
                bDispQty = true;
                if (sQtys.StartsWith("B")) bDispQtyBoth = true;
            }
            bNeedUOM = GlobalInfo.Info.IsYes("CheckUOM", EProgram);
            bNeedLookup = bDispQty || bDispUOM || bNeedUOM;
            // CheckSerialQty set to "No" turns on the chain's CheckSerialZeroOK flag.
            cChain.CheckSerialZeroOK = (GlobalInfo.Info.FindInfoString("CheckSerialQty", string.Empty, EProgram) == "No");

            /// Create the textboxes
            tbJob = cChain.CreateTB(eFieldType.Job);
            cChain.AddLastButton(tbJob.Parent);
            // Serial or lot is created first when it is the first scan; the matching checks below
            // create it otherwise, so each of these boxes is made once.
            if (GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eSerial)
                tbSerial = cChain.CreateTB(eFieldType.Serial);
            if (GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eLot)
                tbLot = cChain.CreateTB(eFieldType.Lot);

            // A restricted warehouse has no textbox, so tbStdWhse stays null and the default warehouse is
            // used.
            if (!bWhseFlag) tbStdWhse = cChain.CreateTB(eFieldType.Warehouse);
            tbStdStock = cChain.CreateStockCode();
            tbQuantity = cChain.CreateQty();
            // Links the quantity box to the stock code box.
            tbStdStock.Qty = tbQuantity;
            // The bin box exists unless the bin is restricted to a non-empty default, which is why
            // Clear and Stock_Event paths depend on the flag.
            if (sBinFlag != "Restrict" || string.IsNullOrEmpty(sDefaultBin)) tbBin = cChain.CreateTB(eFieldType.Bin);
            if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eSerial)
                tbSerial = cChain.CreateTB(eFieldType.Serial);
            if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eLot)
                tbLot = cChain.CreateTB(eFieldType.Lot);

            // The hierarchy box appears only when AskHierarchy is yes, starting from the
            // configured hierarchy.
            if (GlobalInfo.Info.IsYes("AskHierarchy", string.Empty, EProgram))
            {
                tbHierarchy = cChain.CreateTB(eFieldType.Other, "Hierarchy", "Hierarchy");
                sHierarchy = GlobalInfo.Info.FindInfoString("Hierarchy", string.Empty, EProgram);
                tbHierarchy.Text = sHierarchy;
            }

            tbReference = cChain.CreateTB(eFieldType.Reference);
            tbNote = cChain.CreateTB(eFieldType.Notation);

            /// Setup for labels
            switch (GlobalInfo.Info.FindInfoString("Labels", string.Empty, EProgram))
            {
                case "Yes": bLabels = true; break;
                case "Operator": bLabels = true;
                    tbLabelCode = cChain.CreateTB(eFieldType.Other, "LabelCode", "Label");
                    break;
            }
            if (bLabels && GlobalInfo.Info.IsValue("Ask", "LabelQty", string.Empty, EProgram))
                tbLabelQty = cChain.CreateTB(eFieldType.Other, "LabelQty", "Label Qty");

            // Stock lookups run both from the chain's stock event and from direct changes to the
            // stock box.
            cChain.StockEvent += new ControlChain.EventHandlerWithValid(Stock_Event);
            tbStdStock.TextChanged += new EventHandler(TbStockCode_ValidateWhenChanged);
            tbStdStock.LostFocus += new EventHandler(TbStockCode_ValidateWhenChanged);

            EndLoad();
            frm_Activated(sender, e); // needed if loaded from menu
        }

        /// <summary>
        /// Catches direct barcode scans into the textboxes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TbStockCode_ValidateWhenChanged(object sender, EventArgs e)
        {
            // Only when the box has text but not focus, as when a scan fills it or focus leaves,
            // so typing in the box does not start a lookup on each keystroke.
            if (tbStdStock.NotEmpty && !tbStdStock.Focused)
                Stock_Event(true);
        }

        void Stock_Event(bool Valid)
        {
            // Ignored unless this form is the current one.
            if (gmdlMain.CurrentForm != this.Name) return;
            // Nothing to look up when no display or UOM check is on, unless the warehouse is "**".
            if (!bNeedLookup && (tbStdWhse == null || tbStdWhse.Text != "**")) return;
            if (bDispQty) tbQuantity.Extra = String.Empty;

            // First check the information to make sure it is good.

            if (!gmdlChecks.CheckJob(tbJob)) return;
            // Post is filled here only for the query; "**" takes the stock code without the
            // warehouse and stock checks.
            Post.Warehouse = String.Empty;
            Post.StockCode = String.Empty;
            if (bWhseFlag)
                Post.Warehouse = sDefaultWhse;
            { 
                if (tbStdWhse != null)
                {
                    if (tbStdWhse.Text == "**")
                    {
                        Post.Warehouse = "**";
                        Post.StockCode = tbStdStock.Text;
                    }
                    else
                    {
                        if (!gmdlChecks.CheckWH(tbStdWhse)) return;
                        if (!gmdlChecks.CheckStk(tbStdStock)) return;
                    }
                }
                else Post.StockCode = tbStdStock.Text;

                GlobalInfo.StockLookup.Lookup(tbStdStock.Text);
                // A stock code with no matching allocation stops here with focus on the stock box,
                // unless AutoAllocate is "Yes", where PerformPost can allocate it; the message is
                // skipped when the query already reported an error.
                if (QueryMaterial() == 0 && !bExists && sAutoAllocate!="Yes")
                 {
                     if (string.IsNullOrEmpty(GlobalInfo.SYSPRO.ErrorString))
                        Window.mBoxError("Stock code not found in job allocations");
                     tbStdStock.Focus();
                     return;
                 }

                if (bDispQty)
                {
                    // Example: dReqd 8, dIssued 2 and sUOM "EA" show "8 /2 EA", as the format
                    // keeps a trailing space; otherwise dAvail 6 shows "6 EA".
                    if (bDispQtyBoth)
                        tbQuantity.Extra = dReqd.ToString("#0.### ") + "/" + dIssued.ToString("#0.### ") + sUOM;
                    else
                        tbQuantity.Extra = dAvail.ToString("#0.### ") + sUOM;
                }
                if (bDispUOM)
                {
                    tbQuantity.UOM = sUOM;
                    tbQuantity.UOMDisplay = true;
                }
            }
            // The default bin is looked up only when the bin flag is "Warehouse" and a warehouse
            // is known.
            if (sBinFlag != "Warehouse") return;
            // With the Warehouse bin flag the bin box always exists, since only Restrict leaves it
            // out.
            string Whse = tbStdWhse != null ? tbStdWhse.Trimmed : sDefaultWhse;
            if (string.IsNullOrEmpty(Whse)) return;
            // The message stays up only while the default bin is fetched into the bin box.
            GlobalInfo.gblMessage.ShowMessage("Looking up Default Bin");
            tbBin.Text = GlobalInfo.BinLookup.DefaultBin(tbStdStock.Text, Whse);
            GlobalInfo.gblMessage.HideMessage();
            return;
        }
        #endregion
    }
}
