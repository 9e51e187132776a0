/*
 * Transfers a license plate, or a shipment, to another company. The plate is looked up as soon as
 * it is validated. Posting requires a plate or a shipment plus a target company, then runs the
 * plate transfer.
 */
namespace SelbeNo
{
    using System;
    using System.Windows.Forms;

    public class clsFrmLPInterCompany : DirectForm
    {
        internal override void Clear()
        {
            Clear(true);
        }

        /// <summary>
        /// Clears every field and unticks Re-Process whatever ClearAll is, so the partial clear
        /// after a post empties the form too.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            base.Clear(ClearAll);
            tbLP.Clear();
            tbShipment.Clear();
            tbCompany.Clear();
            cbReprocess.Checked = false;
            cChain.SetFirstFocus();
        }

        private AskQueryClass AskQuery = new AskQueryClass();
        private gclsLP LP = new gclsLP();
        private myControls.myTextbox tbCompany;
        private myControls.myTextbox tbShipment;
        private CheckBox cbReprocess;

        public clsFrmLPInterCompany() : base(gclsInfo.eProgram.eLPInterCompany)
        {
            Load += frm_Load;
            Start("LPInterCompany", "LP Inter-Company Transfer");
        }

        private void frm_Load(object sender, EventArgs e)
        {
            if (!StartLoad())
            {
                return;
            }
            tbLP = cChain.CreateTB(eFieldType.Plate);
            tbShipment = cChain.CreateTB(eFieldType.Other, "Shipment", "-or- Shipment");
            tbCompany = cChain.CreateTB(eFieldType.Other, "Company", "To Company");
            cbReprocess = cChain.CreateCB("Reprocess", "Re-Process");
            cChain.ValidatePlate += HandleValidate;
            EndLoad();
            frm_Activated(sender, e);
        }

        public override bool PerformPost()
        {
            Post.Clear();
            // The joined text is empty only when both fields are; each filled field is then
            // format-checked.
            if (string.IsNullOrEmpty(tbLP.Text + tbShipment.Text))
            {
                Window.mBoxError("Either Plate or Shipment number required!");
                return false;
            }
            if (!string.IsNullOrEmpty(tbLP.Text) && !gmdlChecks.CheckLP(tbLP)) 
                return false;
            if (!string.IsNullOrEmpty(tbShipment.Text) && !gmdlChecks.CheckShipment(tbShipment))
                return false;
            if (string.IsNullOrEmpty(tbCompany.Text))
            {
                Window.mBoxError("Company to transfer to required!");
                return false;
            }
            // The company is trimmed before it goes to the transfer.
            Post.ToCompany = tbCompany.Text.Trim();

            Post.PerformLPTransfer();
            if (Window.mBoxPostError())
                return false;
            
            Clear(false);
            return true;
        }

        /// <summary>
        /// Only the plate field triggers a lookup; a shipment is checked only at post time.
        /// </summary>
        public void HandleValidate(string Name, ref bool Cancel) {
            if (this.Name != gmdlMain.CurrentForm)
                return;
            if (Name == "tbLP") 
                if (!LookupLP(tbLP.Text))
                    Cancel = true;
        }

        private bool LookupLP(string Plate)
        {
            GlobalInfo.gblMessage.ShowMessage(LP.ShowMesssage(Plate));
            if (LP.AskQuery == null)
                LP.AskQuery = AskQuery;
            // Ticking Re-Process turns the transfer, active and hold checks off together; the
            // stock, stock-take, top-plate and warehouse checks stay on.
            LP.CheckTransfer = !cbReprocess.Checked;
            LP.CheckActive = LP.CheckTransfer;
            LP.CheckHold = LP.CheckTransfer;
            LP.CheckStock = true;
            LP.CheckStockTake = true;
            LP.CheckTopPlate = true;
            LP.CheckWarehouse = true;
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
