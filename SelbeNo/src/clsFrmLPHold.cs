/*
 * Puts license plates on hold or takes them off, depending on Program, which the two subclasses
 * set. Scanned plates are checked and collected in a list box. Posting sends either the list or
 * the single entered plate to the plate master, with a Hold action and the reason, or an UnHold
 * action that clears the message. A successful post clears the form.
 */
namespace SelbeNo
{
    using System;
    using myControls;
    using System.Windows.Forms;

    internal class clsFrmLPHold : DirectForm
    {
        internal override void Clear()
        {
            Clear(true);
        }

        internal override void Clear(bool ClearAll)
        {
            base.Clear(ClearAll);
            tbLP.Clear();
            cChain.SetFirstFocus();
        }

        private AskQueryClass AskQuery = new AskQueryClass();
        private gclsLP LP = new gclsLP();
        /// <summary>
        /// Set by the subclass constructors. frm_Load, LookupLP and PerformHold branch on it, so it
        /// must be set before the form loads.
        /// </summary>
        internal gclsInfo.eProgram Program;
        private string sLastLP = string.Empty;
        private myTextbox tbReason = null;

        public clsFrmLPHold(gclsInfo.eProgram program) : base(program)
        {
            Load += frm_Load;
        }

        public override bool PerformPost()
        {
            Post.Clear();
            if (!PerformHold())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// List entries go into Post.PlateList; when the list is empty, the entered plate must pass
        /// the format check instead.
        /// </summary>
        private bool PerformHold()
        {
            Post.ParentPlate = string.Empty;
            Post.Plate = string.Empty;
            if (lbList.Items.Count > 0)
            {
                for (int i = 1; i <= lbList.Items.Count; i++)
                {
                    Post.PlateInfo T = new Post.PlateInfo();
                    T.Plate = lbList.Items[i - 1].ToString();
                    Post.PlateList.Add(T);
                }
            }
            else if (!gmdlChecks.CheckLP(tbLP)) return false;
            GlobalInfo.gblMessage.ShowMessage("Updated License Plate");
            // Hold stores the reason text; UnHold sends a Clear of the message.
            if (Program == gclsInfo.eProgram.eLPHoldOn)
            {
                Post.Action = "Hold";
                Post.AddExtraXMLIn("StatusMessage", tbReason.Text);
            }
            else
            {
                Post.Action = "UnHold";
                Post.AddExtraXMLIn("Clear", "Message");
            }
            Post.PerformLPMaster();
            if (Window.mBoxPostError())
            {
                return false;
            }
            Clear(true);
            return true;
        }

        /// <summary>
        /// Returns true, letting validation pass, when the format check fails or the plate is
        /// added. Returns false, which cancels, for a duplicate or a failed lookup. The lookup runs
        /// only when the check mode is not None, and the automatic post only in Post mode; frm_Load
        /// sets the mode to None.
        /// </summary>
        private bool CheckPlate()
        {
            if (!gmdlChecks.CheckLP(tbLP))
            {
                return true;
            }
            string Plate = tbLP.Text.Trim();
            if (OnList(Plate))
            {
                Window.mBoxError("Already on the list");
                return false;
            }
            else if (LPCheck != DirectForm.eLPCheck.None && !LookupLP(tbLP.Text)) return false;
            AddToList(Plate);
            tbLP.Clear();
            if (LPCheck == DirectForm.eLPCheck.Post)
                PerformPost();
            else
                tbLP.Focus();
            return true;
        }

        public void HandleValidate(string Name, ref bool Cancel)
        {
            if (this.Name != gmdlMain.CurrentForm)
            {
                return;
            }
            Cancel = !CheckPlate();
        }

        private void frm_Load(object sender, EventArgs e)
        {
            if (!StartLoad())
            {
                return;
            }
            SetLPCheck(DirectForm.eLPCheck.None);
            tbLP = cChain.CreateTB(eFieldType.Plate);
            if (Program == gclsInfo.eProgram.eLPHoldOn)
            {
                tbReason = cChain.CreateTB(eFieldType.Unknown, "Reason", "Reason", 100);
            }
            cChain.MoveAfterDirectScan = true;
            this.Controls.Add(cChain.AddButtons());
            Panel panel = AddListBox("Selected LPs");
            // In Post mode each plate is posted as soon as it is scanned, so the list panel is
            // collapsed.
            if (LPCheck == DirectForm.eLPCheck.Post)
            {
                panel.Height = 0;
            }
            cChain.ValidatePlate += HandleValidate;
            EndLoad();
            frm_Activated(sender, e);
        }

        /// <summary>
        /// Hold On requires an active plate and Hold Off a plate that is on hold; the stock-take
        /// and top-plate checks apply to both.
        /// </summary>
        private bool LookupLP(string Plate)
        {
            GlobalInfo.gblMessage.ShowMessage(LP.ShowMesssage(Plate));
            if (LP.AskQuery == null)
                LP.AskQuery = AskQuery;
            LP.CheckActive = Program == gclsInfo.eProgram.eLPHoldOn;
            LP.CheckHold = Program == gclsInfo.eProgram.eLPHoldOff;
            LP.CheckStock = false;
            LP.CheckStockTake = true;
            LP.CheckTopPlate = true;
            LP.CheckWarehouse = false;
            bool Result = LP.LookupLP(Plate);
            GlobalInfo.gblMessage.HideMessage();
            if (!Result)
            {
                Window.mBoxError(LP.ErrorMessage, LP.ErrorHeader(Plate));
                return false;
            }
            return true;
        }
    }
}
