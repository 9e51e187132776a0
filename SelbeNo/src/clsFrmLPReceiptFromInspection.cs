/*
 * Accepts work in progress from inspection onto license plates. Load builds the plate, inspection
 * reference and note fields and a selected-plates list, and hooks plate validation so each scanned
 * plate is checked and, unless LPCheck is Post, queued. PerformPost checks the fields, then
 * handles every listed plate: it looks the plate up, queries it through EDILPQ with the WIPAccept
 * option, and posts a WIP accept from the reply. SYSPRO registration checking is off and a trace
 * ID is set for the batch.
 */
using System;
using System.Windows.Forms;

namespace SelbeNo
{
	class clsFrmLPReceiptFromInspection : DirectForm
	{
			
#region Class data 

		AskQueryClass AskQuery = new AskQueryClass();
        gclsLP LP = new gclsLP();

		string sLabel = string.Empty;
        string sLPLabel = string.Empty;

         #endregion
			
#region Constructor

        public clsFrmLPReceiptFromInspection() : base(gclsInfo.eProgram.eLPReceiptFromInspection)
        {
            Load += frm_Load;
            Start("LPReceiptFromInspection", "LP Accept From Inspection");
        }
		
		private void frm_Load(object sender, EventArgs e)
		{
			if (! StartLoad())
				return;
						
            tbLP = cChain.CreateTB(eFieldType.Plate);
            tbInspectionReference = cChain.CreateTB(eFieldType.InspectionRef);
            tbNote = cChain.CreateTB(eFieldType.Notation);

            Panel plLP = AddListBox("Selected LPs");
            // In Post mode plates are not queued, so the list panel is collapsed to zero height.
            if (LPCheck == eLPCheck.Post)
                plLP.Height = 0;

            cChain.ValidatePlate += HandleValidate;

            EndLoad();
            frm_Activated(sender, e);
        }
		
#endregion

#region Clear

        internal override void Clear() { Clear(true); }

        /// <summary>
        /// Only the plate field is cleared here, so the inspection reference and note stay for the
        /// next plate. ClearAll is only passed on to the base clear.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            base.Clear(ClearAll);
            tbLP.Clear();
            cChain.SetFirstFocus();
        }

        #endregion
			
#region Post

        bool PerformChecks()
        {
            // With nothing queued, the plate in the field must pass CheckLP and becomes the only
            // plate to post.
            if (lbList.Items.Count == 0)
            {
                if (!gmdlChecks.CheckLP(tbLP))
                    return false;
            }

            if (!gmdlChecks.CheckInspectionReference(tbInspectionReference))
                return false;
            if (!gmdlChecks.CheckNote(tbNote))
                return false;
            // The scanned plate is queued only after the reference and note checks pass, so a
            // failed check leaves the list empty.
            if (lbList.Items.Count == 0)
                AddToList(tbLP.Text);
            return true;
        }
		
		bool PerformActions()
		{
			// PostOne's result is not checked, so the loop goes on after a failed plate and the
			// method returns true either way.
			if (lbList.Items.Count > 0)
			{
				string sLP = string.Empty;
				for (int intCount = 1; intCount <= lbList.Items.Count; intCount++)
				{
					sLP = lbList.Items[intCount - 1].ToString();
					GlobalInfo.gblMessage.ShowMessage("Checking Plate " + sLP);
					PostOne(sLP);
				}
			}
			
			return true;
		}

        public override bool PerformPost()
        {
			Post.Clear();
            if (!PerformChecks())
                return false;

            // Registration checking is off and a trace ID is set for the whole batch; both are
            // restored before the result is acted on.
            GlobalInfo.SYSPRO.DisableRegistrationCheck();
            GlobalInfo.SYSPRO.SetTraceID();

			bool blnPosted = PerformActions();

            GlobalInfo.SYSPRO.ClearTraceID();
            GlobalInfo.SYSPRO.EnableRegistrationCheck();
            GlobalInfo.gblMessage.HideMessage();

			if (! blnPosted)
                return false;

            // A partial clear keeps the inspection reference and note for the next post.
            Clear(false);
            return true;
        }

        bool PostOne(string LP)
		{
			if (! LookupLP(LP))
				return false;

            gclsXML XML1 = AskQuery.LPQuery(LP, "WIPAccept");
            string strReturn = GlobalInfo.SYSPRO.Query("EDILPQ", XML1.XMLString);
			
			// Warnings from the WIP accept are ignored. Only an error shown by mBoxPostError makes
			// this plate return false.
			Post.ForceIgnoreWarnings = true;
			Post.PerformWIPAccept(strReturn);

            if (Window.mBoxPostError("Processing plate : " + LP))
                return false;

			return true;
        }

        /// <summary>
        /// Sets Post for a plate master Update action on the given plate and returns true when no
        /// post error is shown.
        /// </summary>
        bool UpdatePlate(string LP)
        {
            Post.ParentPlate = string.Empty;
            Post.Plate = LP;
            Post.Action = "Update";

            Post.PerformLPMaster();

            return ! Window.mBoxPostError("Updating plate : " + LP);
        }
        #endregion

#region Plate
        bool CheckPlate()
        {
            // A plate that fails CheckLP does not cancel validation; only a duplicate or a failed
            // lookup does.
            if (! gmdlChecks.CheckLP(tbLP))
                return true;
            
            string sLP = tbLP.Text.Trim();
            if (OnList(sLP))
            {
                Window.mBoxError("Already on the list");
                return false;
            }

            Post.Clear();
						
            // LPCheck None skips the lookup. In Post mode the plate is looked up but not queued,
            // and PostOne looks it up again at post time.
            if (LPCheck != eLPCheck.None && ! LookupLP(sLP))
                    return false;
            
            if (LPCheck != eLPCheck.Post)
            {
				AddToList(sLP);
                tbLP.Clear();
                tbLP.Focus();
            }

            return true;
        }

        bool LookupLP(string Plate)
        {
            GlobalInfo.gblMessage.ShowMessage(LP.ShowMesssage(Plate));

            if (LP.AskQuery == null)
                LP.AskQuery = AskQuery;
            // The plate must be active here, and the warehouse check is skipped.
            LP.CheckActive = true;
            LP.CheckStock = true;
            LP.CheckStockTake = true;
            LP.CheckTopPlate = true;
            LP.CheckWarehouse = false;
            bool Posted = LP.LookupLP(Plate);

            GlobalInfo.gblMessage.HideMessage();
			
			if (! Posted)
			{
                Window.mBoxError(LP.ErrorMessage, LP.ErrorHeader(Plate));
                return false;
			}
			return true;
		}
		#endregion

        #region Events

        public void HandleValidate(string Name, ref bool Cancel)
        {
            // The validate event is ignored unless this form is the current one.
            if (this.Name != gmdlMain.CurrentForm)
                return;

            Cancel = !CheckPlate();
        }
        #endregion
    }
}
