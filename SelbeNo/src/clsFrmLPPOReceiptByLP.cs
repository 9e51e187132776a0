/*
 * Receives purchase order stock onto license plates. Load builds the PO, plate, bin, reference and
 * note fields and a list of selected plates, and hooks plate validation so each scanned plate is
 * checked and, unless LPCheck is Post, queued in the list. PerformPost checks the header fields.
 * It then handles every listed plate in turn: it looks the plate up, queries it through EDILPQ,
 * posts a PO receipt from the reply, and updates the plate master with an active or inactive
 * status. SYSPRO registration checking is switched off and a trace ID is set around the whole
 * batch.
 */
using System;
using System.Windows.Forms;

namespace SelbeNo
{
	public class clsFrmLPPOReceiptByLP : DirectForm
	{
			
#region Class data 

		AskQueryClass AskQuery = new AskQueryClass();
        gclsLP LP = new gclsLP();
		
    /// <summary>
    /// Read from program settings on load, with "Active" as the fallback. Only the exact value
    /// "Inactive" makes UpdatePlate post status I; anything else posts A.
    /// </summary>
    string sLPStatus = string.Empty;

     #endregion
			
#region Constructor

        public clsFrmLPPOReceiptByLP() : base(gclsInfo.eProgram.eLPPOReceiptByLP)
        {
            Load += frm_Load;
            Start("LPPOReceiptByLP", "LP PO Receipt By LP");
        }
		
		private void frm_Load(object sender, EventArgs e)
		{
			if (! StartLoad())
				return;
			
			SetLPCheck(eLPCheck.Post);

            sLPStatus = GlobalInfo.Info.FindIfExists("LPStatus", EProgram, "Active");
			
            tbPO = cChain.CreateTB(eFieldType.PO);
            tbLP = cChain.CreateTB(eFieldType.Plate);
            tbBin = cChain.CreateTB(eFieldType.Bin);
            tbReference = cChain.CreateTB(eFieldType.Reference);
            tbNote = cChain.CreateTB(eFieldType.Notation);

            Panel plLP = AddListBox("Selected LPs");
            // In Post mode plates are not queued (see CheckPlate), so the list panel is collapsed
            // to zero height.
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
        /// ClearAll also empties the PO. The Clear(false) after a successful post keeps it, so
        /// further plates can be received against the same order.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            base.Clear(ClearAll);
            
            if (ClearAll)
                tbPO.Clear();
            tbLP.Clear();
            tbBin.Clear();

            cChain.SetFirstFocus(true);
        }

        #endregion
			
#region Post

        bool PerformChecks()
        {
            // With no plates queued, the plate in the field becomes the single plate to post. It
            // is checked first and added to the list only once every other field check has passed,
            // so a failed check leaves the list empty.
            bool blnAddScanned = lbList.Items.Count == 0;
            if (blnAddScanned)
            {
                if (!gmdlChecks.CheckLP(tbLP))
                    return false;
            }

            if (!gmdlChecks.CheckPO(tbPO))
                return false;
            if (!gmdlChecks.CheckBin(tbBin))
                return false;
            if (!gmdlChecks.CheckRef(tbReference))
                return false;
            if (!gmdlChecks.CheckNote(tbNote))
                return false;
            if (blnAddScanned)
                AddToList(tbLP.Text);
            return true;
        }
		
		bool PerformActions()
		{
			if (lbList.Items.Count > 0)
			{
				string sLP = string.Empty;
				// Plates are posted in list order. PostOne's result is not checked, so the loop
				// goes on to the next plate and this method returns true either way.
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

            // Registration checking is disabled and a trace ID is set before any posting; both are
            // undone after PerformActions, so the whole batch runs under one trace.
            GlobalInfo.SYSPRO.DisableRegistrationCheck();
            GlobalInfo.SYSPRO.SetTraceID();

			bool blnPosted = PerformActions();

            GlobalInfo.SYSPRO.ClearTraceID();
            GlobalInfo.SYSPRO.EnableRegistrationCheck();
            GlobalInfo.gblMessage.HideMessage();

			if (! blnPosted)
                return false;

            Clear(false);
            return true;
        }

        bool PostOne(string LP)
		{
			if (! LookupLP(LP))
				return false;
			
			// Post.PO and Post.Bin are read here after PerformChecks has run, so the query carries
			// the order and bin on the form.
			AskQuery.PurchaseOrder = Post.PO;
			AskQuery.Bin = Post.Bin;
			
			gclsXML XML1 = AskQuery.LPQuery(LP, "POReceipt");
            string strReturn = GlobalInfo.SYSPRO.Query("EDILPQ", XML1.XMLString);
			
			// Warnings from the receipt post are ignored. Only an error shown by mBoxPostError
			// stops this plate before its master record is updated.
			Post.ForceIgnoreWarnings = true;
			Post.PerformPOReceipt(strReturn);

            if (Window.mBoxPostError("Processing plate : " + LP))
                return false;

            if (! UpdatePlate(LP))
				return false;
			
			return true;
        }

        bool UpdatePlate(string LP)
        {
            Post.ParentPlate = string.Empty;
            Post.Plate = LP;
            Post.Action = "Receive";
            Post.Status = "A";

            if (sLPStatus == "Inactive")
                Post.Status = "I";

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

            // The form's query object is attached once and reused for every lookup.
            if (LP.AskQuery == null)
                LP.AskQuery = AskQuery;
            LP.CheckActive = false;
            LP.CheckStock = true;
            LP.CheckStockTake = true;
            LP.CheckTopPlate = true;
            LP.CheckWarehouse = true;
            LP.CheckEnRoute = true;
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
