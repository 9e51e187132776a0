/*
 * Receives job output against license plates: each plate is looked up for its job and quantity,
 * and once the operation, bin, cost, reference and note fields pass their checks, it is posted as
 * a job receipt followed by plate updates. frm_Load reads settings that decide which fields the
 * control chain creates. It also decides whether plates are collected into a list (Check mode) or
 * posted straight from the plate field (Post mode), and whether receipts are posted per plate or
 * summed into one. CheckPlate runs on plate validation to build the list. PerformPost then drives
 * PostOne, PostJob, PostLP and UpdatePlate, which all share the inherited Post object and the
 * AskQuery filled by LookupLP.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace SelbeNo
{
    public class clsFrmLPJobReceiptByLP : DirectForm
    {
        // local variables
        private bool bSummaryPosting = false;
        private bool bAllowComplete = false;
        /// <summary>
        /// Created only when the Complete setting starts with "Ask"; otherwise null, so every use
        /// checks for null first.
        /// </summary>
        private CheckBox cbComplete;
        /// <summary>
        /// Created only when the cost basis is "M"; PerformPost passes it to Job.CheckCost.
        /// </summary>
        private myControls.myTextbox tbCost;
        /// <summary>
        /// Set in PerformPost when the entered operation is not the job's last one; PostJob then
        /// skips the receipt and PostLP stops after the plate master update.
        /// </summary>
        private bool bInterop;
        internal override void Clear()
        {
            Clear(true);
        }
        internal override void Clear(bool ClearAll)
        {
            // Resets per-batch state: sJob is emptied so the next summary batch takes its job from
            // its first plate, and the completion box returns to its default, ticked when the
            // Complete setting ends in "Yes".
            base.Clear(ClearAll);
            this.sJob = string.Empty;
            this.sBin = string.Empty;
            this.tbLP.Clear();
            this.tbBin.Clear();
            ClearTB(tbCost);
            if (this.cbComplete != null)
          {
            this.cbComplete.Checked = this.sComplete.EndsWith("Yes");
          }
            this.cChain.SetFirstFocus();
        }

    //Post
    public override bool PerformPost()
        {
            // Every field is validated before anything is posted, and any failed check returns
            // false with the entries left in place. Post is cleared first so values from an
            // earlier post or plate check do not carry over.
            Post.Clear();
            Post.RealTimeGL = this.RealTime;
            Post.Basis = this.Job.Basis;
            // 03/16/2017 - mandatory plate and operation
            bool bAddPlate = this.lbList.Items.Count == 0;
            // With an empty list, the plate in the plate field is the one to post, so it must pass
            // the plate check; with plates already listed, the field may be blank.
            if (bAddPlate)
            {
                if (!gmdlChecks.CheckLP(this.tbLP))
                {
                    return false;
                }
            }
            // Get operation from lookup
            this.bInterop = false;
            // tbOperation exists only when the operation is asked for; without it the interop flag
            // stays false and a full receipt is posted.
            if (this.tbOperation != null)
            {
                if (!gmdlChecks.CheckOperation(this.tbOperation))
                {
                    return false;
                }
                if (!this.Job.CheckJobOperation(this.Job.LastJob, Convert.ToInt32(this.tbOperation.Text), Post.Quantity))
                {
                    this.tbOperation.Focus();
                    return false;
                }
                // Check if interop
                if (this.Job.Operation > 0 && this.Job.Operation != this.Job.TotalOps)
                {
                    // An operation above zero that is not the job's final one, e.g. operation 2 of
                    // 3, marks an interim step: plates are updated but no receipt is posted.
                    this.bInterop = true;
                }
            }
            if (!gmdlChecks.CheckBin(this.tbBin, AskQuery.Warehouse))
            {
                return false;
            }
            // Post.Bin as it stands after the bin check is kept in sBin so PostOne can use it in
            // place of each plate's own bin.
            this.sBin = Post.Bin;
            if (!this.Job.CheckCost(this.tbCost))
            {
                Window.mBoxError(this.Job.Error, "Validation Error");
                this.tbCost.Focus();
                return false;
            }
            if (!gmdlChecks.CheckRef(this.tbReference))
            {
                return false;
            }
            if (!gmdlChecks.CheckNote(this.tbNote))
            {
                return false;
            }
            if (this.cbComplete != null)
            {
                // Confirmation is asked only when the box is ticked and the Complete setting
                // contains "Confirm"; answering No abandons the post before any plate is added or
                // posted.
                if (this.cbComplete.Checked && this.sComplete.Contains("Confirm"))
                {
                    if (MessageBoxF.Show("Confirm completion of job", "Job Complete?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                        return false;
                    }
                }
            }
            // Add the current plate to the list once all checks have passed
            if (bAddPlate)
            {
                // The plate is added only after all checks pass, so a failed check leaves the list
                // empty and the plate field still required on the next try.
                this.AddToList(this.tbLP.Text);
            }
            // get the job complete flag
            string sResult = "N";
            if (this.cbComplete != null)
            {
                sResult = "N";
                if (this.cbComplete.Checked)
                {
                    sResult = "Y";
                }
            }
            else if (this.sComplete.Length > 4)
            {
                // Without a checkbox the flag is the fifth character of the setting: the default
                // "SendNo" gives "N", and "SendYes" would give "Y". A setting of four characters
                // or fewer leaves "N".
                sResult = this.sComplete.Substring(4, 1);
            }
            Post.AddExtraXMLIn("JobComplete", sResult);
            // Perform by LP or by plate
            List<string> lPosted = new List<string>();
            // Each listed plate is posted in turn. A plate that fails is left out of lPosted, and
            // the loop carries on with the rest.
            if (this.lbList.Items.Count > 0)
            {
                string s = string.Empty;
                for (int i = 1; i <= this.lbList.Items.Count; i++)
                {
                    s = this.lbList.Items[i - 1].ToString();
                    GlobalInfo.gblMessage.ShowMessage("Checking plate " + s);
                    if (this.PostOne(s))
                    {
                        lPosted.Add(s);
                    }
                    GlobalInfo.gblMessage.HideMessage();
                }
            }
            // Finish off with summary posting
            if (this.bSummaryPosting)
            {
                // In summary mode PostOne only summed quantities, so one receipt covering all
                // plates is posted here, then each plate that passed lookup is updated. If the
                // receipt fails, no plate is updated and the form is not cleared.
                if (!this.PostJob())
                {
                    return false;
                }
                string s = string.Empty;
                for (int i = 1; i <= lPosted.Count; i++)
                {
                    s = lPosted[i - 1];
                    GlobalInfo.gblMessage.ShowMessage("Updating plate " + s);
                    this.PostLP(s);
                    GlobalInfo.gblMessage.HideMessage();
                }
            }
            //Clear
            this.Clear(true);
            // Returns true even when some plates failed in the loop, because each failure was
            // already shown in its own message.
            return true;
        }
        /// <summary>
        /// LookupLP refills AskQuery with the plate's job, warehouse, bin and quantity. In detail
        /// mode the receipt and plate updates are posted at once. In summary mode the plate's
        /// quantity is only added to Post.Quantity, e.g. plates of 10 and 15 leave 25 for the
        /// single receipt posted by PerformPost.
        /// </summary>
        private bool PostOne(string LP)
        {
            if (!this.LookupLP(LP, false))
            {
                return false;
            }
            // Set up the post
            Post.Job = this.AskQuery.Job;
            Post.Warehouse = this.AskQuery.Warehouse;
            // A bin entered on the form takes precedence over the bin stored with the plate.
            if (string.IsNullOrEmpty(this.sBin))
            {
                Post.Bin = this.AskQuery.Bin;
            }
            else
            {
                Post.Bin = this.sBin;
            }
            //Post the changes for the plate
            if (this.bSummaryPosting)
            {
                // For this case we are just adding the quantity
                Post.Quantity += this.AskQuery.Quantity;
            }
            else
            {
                Post.Quantity = this.AskQuery.Quantity;
                if (!this.PostJob())
                {
                    return false;
                }
                return this.PostLP(LP);
            }
            return true;
        }
        /// <summary>
        /// Runs auto issue and auto labor, then, unless the operation is interim, posts the job
        /// receipt and an optional carton label. Post.Lot is emptied first and later set from the
        /// receipt's Lot tag, so the label print sees the lot this receipt created.
        /// </summary>
        private bool PostJob()
        {
            Post.Lot = string.Empty;
            // We can auto issue
            if (!this.Job.PerformAutoIssue())
            {
                // Hides any progress message left showing by the caller before returning the
                // failure.
                GlobalInfo.gblMessage.HideMessage();
                return false;
            }
            // Auto receipt autolabor
            if (!this.Job.PerformAutoLabor())
            {
                return false;
            }
            // Interim operations stop after issue and labor, with no receipt posted.
            if (this.bInterop)
            {
                return true;
            }
            //We can post
            Post.PerformJobReceipt("EDITJR");
            // mBoxPostError returns true when the post reported an error, and that aborts this
            // plate.
            if (Window.mBoxPostError("Processing plate : " + LP))
            {
                return false;
            }

            Post.Lot = Post.GetXMLTagString("Lot");
            // A carton label prints only when a LabelCode setting exists for this program.
            if (!string.IsNullOrEmpty(this.sLabel))
            {
                // 11/29/2016 - add label printing
                GlobalInfo.gblMessage.ShowMessage("Printing Carton Label");
                Post.LabelType = "Job Receipt";
                Post.LabelCode = sLabel;
                Post.LabelCount = 1;
                Post.PerformEDISCL();
                if (Window.mBoxPostError("Processing Plate : " + LP))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Updates the plate master first. For a final receipt it then posts an LP detail update
        /// with the plate as parent, an empty child plate, zero quantity and the stock code from
        /// AskQuery, and prints an LP label when LPLabelCode is set.
        /// </summary>
        private bool PostLP(string LP)
        {
            if (!this.UpdatePlate(LP))
            {
                return false;
            }
            if (this.bInterop)
            {
                return true;
            }
            // Update the LP to a LP
            Post.ParentPlate = LP;
            Post.Plate = string.Empty;
            Post.StockCode = this.AskQuery.StockCode;
            Post.Quantity = 0;
            Post.Action = "Update";
            Post.PerformLPDetail();
            if (Window.mBoxPostError("Processing Plate : " + LP))
            {
                return false;
            }
            // 11/30/2016 - add LP label printing
            if (!string.IsNullOrEmpty(this.sLPLabel))
            {
                
                GlobalInfo.gblMessage.ShowMessage("Printing LP Label");
                Post.Plate = LP;
                Post.LabelType = "License Plate";
                Post.LabelCode = this.sLPLabel;
                Post.LabelCount = 1;
                Post.PerformEDISCL();
                if (Window.mBoxPostError("Processing Plate : " + LP))
                {
                    return false;
                }
                
            }
            return true;
        }
        /// <summary>
        /// Posts an LP master update for the plate with no parent plate; returns true only when no
        /// post error was shown.
        /// </summary>
        private bool UpdatePlate(string LP)
        {
            Post.ParentPlate = string.Empty;
            Post.Plate = LP;
            Post.Action = "Update";
            Post.PerformLPMaster();
            return !Window.mBoxPostError("Updating plate : " + LP);
        }


        //Handlers
        private bool CheckPlate()
        {
            // A plate that fails the basic plate check returns true, so HandleValidate does not
            // cancel the field's validation.
            if (!gmdlChecks.CheckLP(this.tbLP))
            {
                return true;
            }
            // The trimmed text is what is compared against the list and added to it.
            string LP = this.tbLP.Text.Trim();
            // Check if on list
            if (this.OnList(LP))
            {
                Window.mBoxError("Already on the list");
                return false;
            }
            // Clear post
            Post.Clear();
            // Post is cleared so the lookup starts from a fresh post. With LPCheck set to None,
            // the plate is listed without any lookup.
            if (this.LPCheck != DirectForm.eLPCheck.None)
            {
                if (!this.LookupLP(LP, true))
                {
                    return false;
                }
            }
            // In Post mode the plate stays in the field, and PerformPost adds and posts it. In
            // other modes it goes on the list and the field is cleared for the next scan.
            if (this.LPCheck != DirectForm.eLPCheck.Post)
            {
                this.AddToList(LP);
                this.tbLP.Clear();
                this.tbLP.Focus();
            }
            return true;
        }
        public void HandleValidate(string Name, ref bool Cancel)
        {
            // Validation events raised while another form is current are ignored, and Cancel is
            // left as passed in.
            if (this.Name != gmdlMain.CurrentForm)
            {
                return;
            }
            Cancel = !this.CheckPlate();
        }

        //Lookups
        AskQueryClass AskQuery = new AskQueryClass();
        gclsLP LP = new gclsLP();

        // setup
        string sLabel = string.Empty;
        // 11/30/2016 - add Plate label for summary mode
        string sLPLabel = string.Empty;

        /// <summary>
        /// Job of the first plate in a summary batch; LookupLP rejects later plates for another
        /// job, and Clear empties it.
        /// </summary>
        string sJob = string.Empty;
        string sBin = string.Empty;
        /// <summary>
        /// Complete setting, "SendNo" when unset. A leading "Ask" shows the checkbox, "Confirm"
        /// anywhere adds a prompt, and a trailing "Yes" ticks the box by default.
        /// </summary>
        string sComplete = string.Empty;
        clsJobUtilities Job = new clsJobUtilities();

        //Forms
        public clsFrmLPJobReceiptByLP() : base(gclsInfo.eProgram.eLPJobReceiptByLP)
        {

            // Settings and fields are built in frm_Load, so the entry fields do not exist until
            // the form loads.
            Load += frm_Load;
            this.Start("LPJobReceiptByLP", "LP Job Receipt By LP");
        }


        //Handlers
        private void frm_Load(object sender, EventArgs e)
        {
            // Stops when the base load reports failure, leaving the fields uncreated.
            if (!this.StartLoad())
            {
                return;
            }
            // setup
            this.sLabel = GlobalInfo.Info.FindInfoString("LabelCode", string.Empty, this.EProgram);

            // 11/30/2016 - add label printing for LP summary mode
            this.sLPLabel = GlobalInfo.Info.FindInfoString("LPLabelCode", string.Empty, this.EProgram);

            // Summary posting may be switched off further down when plates are posted directly.
            this.bSummaryPosting = GlobalInfo.Info.IsValue("Summary", "Posting");
            // job utilities
            this.Job.Basis = GlobalInfo.Info.FindInfoString("CostBasis",string.Empty,gclsInfo.eProgram.eJobReceipts);
            // The job utility settings are read from the job receipts program rather than this
            // one, so both programs use the same values.
            this.Job.ZeroCostOK = GlobalInfo.Info.FindInfoString("ZeroCost", string.Empty, gclsInfo.eProgram.eJobReceipts) == "Allowed";
            this.Job.AutoIssue = GlobalInfo.Info.IsNotNo("AutoIssue", string.Empty, gclsInfo.eProgram.eJobReceipts);
            this.Job.AutoIssueBin = GlobalInfo.Info.FindInfoString("AutoIssueBin", string.Empty, gclsInfo.eProgram.eJobReceipts);
            this.Job.IssueCompletedAllocations = GlobalInfo.Info.IsYes("AutoIssueComplete", string.Empty, gclsInfo.eProgram.eJobReceipts);
            this.Job.IssueToMaxOutstanding = GlobalInfo.Info.IsNotNo("AutoIssueMax", string.Empty, gclsInfo.eProgram.eJobReceipts);
            this.Job.AutoIssueWhseBin = GlobalInfo.Info.IsYes("IssueUseWhseBin", string.Empty, gclsInfo.eProgram.eJobReceipts);
            this.Job.NoMaterialOK = !GlobalInfo.Info.IsYes("IssueNoMaterialAbort", string.Empty, gclsInfo.eProgram.eJobReceipts);
            // The bin is asked for during auto issue only when no fixed issue bin is set, the
            // warehouse bin is not used, and AutoDepleteKits is not Yes.
            if (string.IsNullOrEmpty(this.Job.AutoIssueBin))
            {
                if (!this.Job.AutoIssueWhseBin)
                {
                    this.Job.AutoIssueAskBin = !GlobalInfo.Info.IsYes("AutoDepleteKits", "", gclsInfo.eProgram.eUniversal);
                }
            }
            this.Job.AutoIssueLotsSerialsFlag = GlobalInfo.Info.FindInfoString("Check", string.Empty, GlobalInfo.gblProgram);
            if (string.IsNullOrEmpty(this.Job.AutoIssueLotsSerialsFlag))
            {
                // An unset Check setting counts as "No".
                this.Job.AutoIssueLotsSerialsFlag = "No";
            }
            // Auto issue checking is on when lots or serials are checked or a bin must be asked
            // for.
            this.Job.AutoIssueCheck = ((this.Job.AutoIssueLotsSerialsFlag != "No") | this.Job.AutoIssueAskBin);
            this.Job.AutoLabor = GlobalInfo.Info.IsYes("AutoLabor", string.Empty, gclsInfo.eProgram.eJobReceipts);
            this.Job.Employee = GlobalInfo.Info.FindInfoString("LaborEmployee", string.Empty, gclsInfo.eProgram.eJobReceipts);
            this.Job.Complete = GlobalInfo.Info.IsYes("LaborComplete", string.Empty, gclsInfo.eProgram.eJobReceipts);
            // 02/18/2016 add completion flag
            this.sComplete = GlobalInfo.Info.FindInfoString("Complete", string.Empty, gclsInfo.eProgram.eJobReceipts);
            // Defaulting to "SendNo" means no checkbox is shown and the JobComplete flag is "N".
            if (this.sComplete.Length == 0) this.sComplete = "SendNo";

            // overs
            this.bAllowComplete = GlobalInfo.Info.IsYes("AllowComplete", string.Empty, gclsInfo.eProgram.eJobReceipts);
            // Matched case-insensitively: "yes" asks, "last" uses the last operation, and anything
            // else, including an unset value, needs no operation.
            switch (GlobalInfo.Info.FindInfoString("Operation", string.Empty, this.EProgram).ToLower())
            {
                case "yes":
                    this.Job.eOperation = clsJobUtilities.OperationFlag.Ask;
                    break;
                case "last":
                    this.Job.eOperation = clsJobUtilities.OperationFlag.UseLast;
                    break;
                default:
                    this.Job.eOperation = clsJobUtilities.OperationFlag.NotRequired;
                    break;
            }
            // Asking for an operation makes plates get checked and listed; otherwise plates are
            // posted straight from the field.
            if (this.Job.eOperation == clsJobUtilities.OperationFlag.Ask)
            {
                this.SetLPCheck(DirectForm.eLPCheck.Check);
            }
            else
            {
                this.SetLPCheck(DirectForm.eLPCheck.Post);
            }
            // 17/02/2016 - Add validation field
            this.tbLP = this.cChain.CreateTB(eFieldType.Plate);
            if (this.Job.OperationAsk)
            {
                this.tbOperation = this.cChain.CreateTB(eFieldType.Operation);
            }
            this.tbBin = this.cChain.CreateTB(eFieldType.Bin);
            if (this.Job.Basis == "M")
            {
                this.tbCost = this.cChain.CreateTB(eFieldType.Other,"Cost","Receipt Cost");
            }
            if (this.sComplete.StartsWith("Ask"))
            {
                this.cbComplete = this.cChain.CreateCB("Complete", "Job complete?");
            }
            tbReference = this.cChain.CreateTB(eFieldType.Reference);
            this.tbNote = this.cChain.CreateTB(eFieldType.Notation);
            Panel pList = this.AddListBox("Selected LPs");
            // In Post mode the list is hidden and summary posting is off, since only the plate in
            // the field is posted.
            if (this.LPCheck == DirectForm.eLPCheck.Post)
            {
                // Fully automated no entry required
                pList.Height = 0;
                this.bSummaryPosting = false;
            }
            else if (this.bSummaryPosting)
            {
                this.LPCheck = DirectForm.eLPCheck.Check;
            }
            // Plate validation and operation events are wired to this form's handlers only after
            // the fields exist.
            this.cChain.ValidatePlate += new ControlChain.ValidateEventHandler(this.HandleValidate);
            this.cChain.OperationEvent += new ControlChain.EventHandlerWithCancel(this.tbOperation_Event);
            this.EndLoad();
            this.frm_Activated(sender, e);
        }
        /// <summary>
        /// Looks a plate up through the LP helper, which fills AskQuery. The plate is rejected with
        /// an error box when the lookup fails, no job is assigned, or its first line already has a
        /// lot (already received). In summary mode it is also rejected when its job differs from
        /// the batch job set by the first plate.
        /// </summary>
        private bool LookupLP(string Plate, bool ShowMessage)
        {
            if (ShowMessage)
            {
                GlobalInfo.gblMessage.ShowMessage(this.LP.ShowMesssage(Plate));
            }
            // Giving the helper the form's AskQuery means the lookup results land where PostOne
            // and PostLP read them.
            if (this.LP.AskQuery == null)
            {
                this.LP.AskQuery = this.AskQuery;
            }
            this.LP.CheckActive = true;
            this.LP.CheckStock = true;
            this.LP.CheckStockTake = true;
            this.LP.CheckTopPlate = true;
            this.LP.CheckWarehouse = true;
            //other tests are switched off...
            bool bResult = this.LP.LookupLP(Plate);
            if (ShowMessage)
            {
                GlobalInfo.gblMessage.HideMessage();
            }
            if (!bResult)
            {
                Window.mBoxError(this.LP.ErrorMessage,this.LP.ErrorHeader(Plate));
                return false;
            }
            if (string.IsNullOrEmpty(AskQuery.Job))
            {
                Window.mBoxError("No job assigned to license plate", LP.ErrorHeader(Plate));
                return false;
            }
            if (!string.IsNullOrEmpty(AskQuery.LineDetails[0].Lot))
            {
                Window.mBoxError("License plate already received", LP.ErrorHeader(Plate));
                return false;
            }
            // Perform job lookup
            if (this.Job.OperationAsk)
            {
                // Job details are loaded only when operations are asked for, as the operation
                // checks read them.
                this.Job.LookupJob(AskQuery.Job);
            }
            if (this.bSummaryPosting)
            {
                if (string.IsNullOrEmpty(this.sJob))
                {
                    this.sJob = this.AskQuery.Job;
                }
                else if (this.sJob != this.AskQuery.Job)
                {
                    Window.mBoxError("License plate for a different job", LP.ErrorHeader(Plate));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The operation must be filled in, pass the job's operation check at zero quantity, and be
        /// later than the operation already recorded on the plate in AskQuery. For example, a plate
        /// at operation 20 rejects 10 and 20 but accepts 30. On success the bin field is enabled or
        /// disabled to match.
        /// </summary>
        private void tbOperation_Event(ref bool Cancel)
        {
            string s = string.Empty; int i = 0;
            if (this.tbOperation.Empty)
            {
                s = "Operation required";
            }
            else
            {
                i = Convert.ToInt32(this.tbOperation.Text);
                this.Job.CheckJobOperation(this.Job.LastJob, i, 0, ref s);
            }
            if (string.IsNullOrEmpty(s))
            {
                if (i <= this.AskQuery.Operation)
                {
                    s = "Operation already performed on plate";
                }
            }
            if (!string.IsNullOrEmpty(s))
            {
                Window.mBoxErrorAsync(s);
                Cancel = true;
            }
            else
            {
                this.tbOperation_CheckBin();
                Cancel = false;
            }
        }

        /// <summary>
        /// The bin stays editable only at the final operation of a multi-operation job: with
        /// TotalOps 3, operation 2 disables it and operation 3 enables it. A single-operation job
        /// or an empty operation leaves it enabled.
        /// </summary>
        private void tbOperation_CheckBin()
        {
            if (this.tbBin == null)
            {
                return;
            }
            if (this.tbOperation == null)
            {
                return;
            }
            this.tbBin.Enabled = true;
            if (!string.IsNullOrEmpty(this.tbOperation.Text))
            {
                if (this.Job.TotalOps > 1 && Convert.ToInt32(this.tbOperation.Text) < this.Job.TotalOps)
                {
                    this.tbBin.Enabled = false;
                }
            }
            // Refreshes the bin field's background after its enabled state changes.
            Window.SetFieldBkgrd(this.tbBin);
        }
    }
}
