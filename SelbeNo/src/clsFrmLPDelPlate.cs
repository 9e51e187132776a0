/*
 * Removes a child license plate from a parent plate. The parent is kept across posts, so several
 * children can be removed in turn. Each post records the removal and, when Reprint is ticked,
 * reprints the parent's label.
 */
namespace SelbeNo
{
    using System;
    using System.Windows.Forms;

    public class clsFrmLPDelPlate : DirectForm
    {
        internal override void Clear()
        {
            Clear(true);
        }

        /// <summary>
        /// A partial clear keeps the parent and moves to the child field; Reprint is ticked again
        /// on every clear.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            base.Clear(ClearAll);
            tbLP.Clear();
            if (cbReprint != null)
            {
                cbReprint.Checked = true;
            }
            if (ClearAll)
            {
                tbLPParent.Clear();
                tbLPParent.Focus();
            }
            else
            {
                tbLP.Text = string.Empty;
                tbLP.Focus();
            }
        }

        public override bool PerformPost()
        {
            Post.Clear();
            Post.Action = "Remove";
            if (!gmdlChecks.CheckLP(tbLPParent))
            {
                return false;
            }
            // Post.Plate, as left by the parent check, becomes ParentPlate before the child plate
            // is checked.
            Post.ParentPlate = Post.Plate;
            if (!gmdlChecks.CheckLP(tbLP))
            {
                return false;
            }
            GlobalInfo.gblMessage.ShowMessage("Updating License Plate");
            Post.PerformLPDetail();
            GlobalInfo.gblMessage.HideMessage();
            if (Window.mBoxPostError())
            {
                return false;
            }
            // The label is printed for the parent plate with label code PALLET.
            if (cbReprint.Checked)
            {
                Post.Plate = tbLPParent.Text;
                Post.LabelCode = "PALLET";
                Post.PerformEDISCL();
            }
            // The partial clear keeps the parent for the next child.
            Clear(false);
            return true;
        }

        public clsFrmLPDelPlate() : base(gclsInfo.eProgram.eLPDelPlate)
        {
            Load += frm_Load;
            Start("LPDelPlate", "LP Remove Plate");
        }

        private void frm_Load(object sender, EventArgs e)
        {
            if (!StartLoad())
            {
                return;
            }
            tbLPParent = cChain.CreateTB(eFieldType.Plate, "LPParent", "Parent Plate");
            tbLP = cChain.CreateTB(eFieldType.Plate, "LP", "Plate");
            cChain.MoveAfterDirectScan = true;
            cbReprint = cChain.CreateCB("Reprint", "Reprint Label?");
            EndLoad();
            frm_Activated(sender, e);
        }
    }
}
