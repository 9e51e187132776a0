/*
 * Sets license plates to Active or Inactive with a reason. Load builds the plate box, a status
 * combo, a reason box and a selected-plates list. LPCheck is set to None, so a validated plate is
 * normally queued without a lookup. PerformPost sends every queued plate, or the single plate in
 * the box when none is queued, in one plate master Status post that carries the status and reason
 * as extra XML.
 */
using System;
using System.Windows.Forms;

namespace SelbeNo
{
	internal class clsFrmLPStatusChange : DirectForm
	{
			
#region Class data 

        AskQueryClass AskQuery = new AskQueryClass();
        gclsLP LP = new gclsLP();
		
        myControls.myTextbox tbReason;
        ComboBox cBoxStatus;

        string sLastLP = string.Empty;

    #endregion
			
#region Constructor

        public clsFrmLPStatusChange() : base(gclsInfo.eProgram.eLPStatusChange)
        {
            Load += frm_Load;
            Start("LPStatusChange", "LP Status Change");
        }

        public void HandleValidate(string Name, ref bool Cancel)
        {
            if (this.Name != gmdlMain.CurrentForm)
                return;

            Cancel = !CheckPlate();
        }

        private void frm_Load(object sender, EventArgs e)
        {
            if (!StartLoad())
                return;

            SetLPCheck(eLPCheck.None);

            tbLP = cChain.CreateTB(eFieldType.Plate);

            cBoxStatus = cChain.CreateComboBox("Status", "New Status");
            cBoxStatus.Items.Add("Active");
            cBoxStatus.Items.Add("Inactive");

            tbReason = cChain.CreateTB(eFieldType.Unknown, "Reason", "Reason", 100);

            cChain.MoveAfterDirectScan = true;
            Controls.Add(cChain.AddButtons());

            Panel plLP = AddListBox("Selected LPs");
            if (LPCheck == eLPCheck.Post)
                plLP.Height = 0;

            cChain.ValidatePlate += HandleValidate;

            EndLoad();
            frm_Activated(sender, e);
        }
		#endregion

#region Clear

        internal override void Clear() { Clear(true); }

        internal override void Clear(bool ClearAll)
        {
            base.Clear(ClearAll);
			
			tbLP.Clear();
			// Status and reason are kept on a partial clear, so the next batch after a post reuses
			// them.
			if (ClearAll)
			{
				cBoxStatus.SelectedIndex = -1;
				tbReason.Clear();
			}

            cChain.SetFirstFocus();
        }
		#endregion
			
#region Post
        public override bool PerformPost()
        {
            Post.Clear();
            if (!PerformAction())
                return false;
            return true;
        }

        bool PerformAction()
        {
            Post.ParentPlate = string.Empty;
            Post.Plate = string.Empty;

            // Each queued plate is added to Post.PlateList. With none queued, the plate box must
            // pass CheckLP instead.
            if (lbList.Items.Count > 0) {
                for (int intCount = 1; intCount <= lbList.Items.Count; intCount++)
                {
                    Post.PlateInfo PlateData = new Post.PlateInfo();
                    PlateData.Plate = lbList.Items[intCount - 1].ToString();
                    Post.PlateList.Add(PlateData);
                }
			}
			else
				if (!gmdlChecks.CheckLP(tbLP))
                return false;

            GlobalInfo.gblMessage.ShowMessage("Updating License Plate");
			// Only Active and Inactive map to a status code; any other text leaves Post.Status as
			// it was after Post.Clear.
			switch (cBoxStatus.Text)
            {
                case "Active":
                    Post.Status = "A";
					break;
				case "Inactive":
                    Post.Status = "I";
					break;
			}
			Post.Action = "Status";
			Post.AddExtraXMLIn("Status", Post.Status);
			Post.AddExtraXMLIn("StatusMessage", tbReason.Text);
			// A single LPMaster post is made whatever the number of plates.
			Post.PerformLPMaster();

            if (Window.mBoxPostError())
                return false;

            Clear(false);
            return true;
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

            if (LPCheck != eLPCheck.None && ! LookupLP(tbLP.Text))
                return false;

            AddToList(sLP);
            tbLP.Clear();

            // In Post mode each accepted plate is posted at once, together with any plates already
            // listed. Otherwise focus returns to the plate box for the next scan.
            if (LPCheck == eLPCheck.Post)
                PerformPost();
            else
                cChain.ForceFocus(tbLP);

            return true;
        }

        bool LookupLP(string Plate)
        {
            GlobalInfo.gblMessage.ShowMessage(LP.ShowMesssage(Plate));

            // The query object is attached once. This lookup checks neither activity, hold, stock
            // nor warehouse, so plates of either status are accepted.
            if (LP.AskQuery == null)
                LP.AskQuery = AskQuery;
            LP.CheckActive = false;
            LP.CheckHold = false;
            LP.CheckStock = false;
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
    }
}
