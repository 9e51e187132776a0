/*
 * Removes a stock line from a parent license plate. Validating the parent looks its record up into
 * AskQuery. If the plate has a single line, that line fills the fields; otherwise a scanned stock
 * code is matched against the plate's lines to default lot, serial and, if configured, quantity.
 * Posting checks the fields in order, records the removal and keeps the parent for further lines.
 */
namespace SelbeNo
{
    using System;
    using System.Windows.Forms;

    public class clsFrmLPDelStock : DirectForm
    {
        private AskQueryClass AskQuery = new AskQueryClass();
        private gclsLP LP = new gclsLP();
        private bool bDefaultQtyToLP;
        private bool bMultiplier;

        internal override void Clear()
        {
            Clear(true);
        }

        /// <summary>
        /// A partial clear keeps the parent and returns to the stock field for the next line.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            base.Clear(ClearAll);
            tbStdStock.Clear();
            if (ClearAll)
            {
                tbLPParent.Clear();
                tbLPParent.Focus();
            }
            else
            {
                tbStdStock.Text = string.Empty;
                tbStdStock.Focus();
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
            // Post.Plate, as left by the parent check, becomes ParentPlate and is blanked before
            // the stock fields are checked.
            Post.ParentPlate = Post.Plate;
            Post.Plate = string.Empty;
            if (!gmdlChecks.CheckStk(tbStdStock))
            {
                return false;
            }
            if (!gmdlChecks.CheckQty(tbQuantity))
            {
                return false;
            }
            if (!gmdlChecks.CheckLot(tbLot))
            {
                return false;
            }
            if (!gmdlChecks.CheckSerial(tbSerial))
            {
                return false;
            }
            GlobalInfo.gblMessage.ShowMessage("Updated License Plate");
            Post.PerformLPDetail();
            GlobalInfo.gblMessage.HideMessage();
            // Errors are read from Post.ErrorMessage and shown under a fixed heading.
            if (Post.ErrorMessage.Length > 0)
            {
                Window.mBoxError(Post.ErrorMessage, "Posting Error");
                return false;
            }
            Clear(false);
            return true;
        }

        public clsFrmLPDelStock() : base(gclsInfo.eProgram.eLPDelStock)
        {
            Load += frm_Load;
            Start("LPDelStock", "LP Remove Stock");
        }

        private void frm_Load(object sender, EventArgs e)
        {
            if (!StartLoad())
            {
                return;
            }
            // "Yes" or an unset value copies the matched line's quantity in. Any other value turns
            // on cChain's negative auto-quantity instead.
            string strDefault = GlobalInfo.Info.FindInfoString("DefaultQty", EProgram);
            if (strDefault == "Yes" || string.IsNullOrEmpty(strDefault))
            {
                bDefaultQtyToLP = true;
            }
            else
            {
                cChain.AutoQuantity = true;
                cChain.AutoQuantityNegative = true;
            }
            bMultiplier = GlobalInfo.Info.IsYes("Multiplier", EProgram);
            tbLPParent = cChain.CreateTB(eFieldType.ParentPlate);
            tbStdStock = cChain.CreateStockCode();
            tbQuantity = cChain.CreateQty(bMultiplier);
            tbLot = cChain.CreateTB(eFieldType.Lot);
            tbSerial = cChain.CreateTB(eFieldType.Serial);
            cChain.ValidatePlate += HandleValidate;
            EndLoad();
            cChain.StockEvent += LookupStock;
            frm_Activated(sender, e);
        }

        /// <summary>
        /// Checks the parent field whatever Name says: format first, then the lookup, then defaults
        /// from SetLPDetails. Any failure cancels.
        /// </summary>
        public void HandleValidate(string Name, ref bool Cancel)
        {
            if (this.Name != gmdlMain.CurrentForm)
            {
                return;
            }

            Cancel = !gmdlChecks.CheckLP(tbLPParent);
            if (!Cancel)
            {
                Cancel = !LookupLP(tbLPParent.Text);
            }
            if (!Cancel)
            {
                SetLPDetails();
            }
        }

        /// <summary>
        /// Looks the plate up with the active, stock, stock-take and top-plate checks on and the
        /// warehouse check off.
        /// </summary>
        private bool LookupLP(string Plate)
        {
            GlobalInfo.gblMessage.ShowMessage(LP.ShowMesssage(Plate));
            if (LP.AskQuery == null)
                LP.AskQuery = AskQuery;
            LP.CheckActive = true;
            LP.CheckStock = true;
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

        /// <summary>
        /// If only single line on license plate, default the details
        /// </summary>
        /// <remarks></remarks>
        private void SetLPDetails()
        {
            // With one line, all four fields are filled from AskQuery and focus goes to quantity;
            // otherwise they are emptied for a scan.
            if (AskQuery.LineDetails.Count == 1)
            {
                tbStdStock.Text = AskQuery.StockCode;
                tbQuantity.Quantity = AskQuery.Quantity;
                tbLot.Text = AskQuery.Lot;
                tbSerial.Text = AskQuery.Serial;
                cChain.ForceFocus(tbQuantity);
            }
            else
            {
                tbStdStock.Clear();
                tbQuantity.Clear();
                tbLot.Clear();
                tbSerial.Clear();
                cChain.ForceFocus(tbStdStock);
            }
        }

        /// <summary>
        /// Unless auto-quantity set the quantity, the dependent fields are reset. Then the first
        /// plate line whose stock code equals the trimmed entry supplies lot, serial and,
        /// optionally, quantity.
        /// </summary>
        private void LookupStock(bool Valid)
        {
            if (!Valid)
            {
                return;
            }
            if (!cChain.QtyAutoSet)
            {
                ClearTB(tbQuantity);
            }
            ClearTB(tbLot);
            ClearTB(tbSerial);
            ClearTB(tbBin);
            int i = 0;

            // i doubles as a found flag: a match sets it to -1, which ends the loop. With lines A
            // and B and entry B, i goes 0, 1, then -1; a value other than -1 afterwards means no
            // line matched.
            while (i < AskQuery.LineDetails.Count && i != -1)
            {
                AskQueryClass.LineDetail detail = AskQuery.LineDetails[i];
                if (detail.StockCode == tbStdStock.Trimmed)
                {
                    if (bDefaultQtyToLP)
                    {
                        // The matched line's quantity is used here, not the plate's overall
                        // AskQuery.Quantity.
                        tbQuantity.Quantity = detail.Quantity;
                    }
                    tbLot.Text = detail.Lot;
                    tbSerial.Text = detail.Serial;
                    i = -1;
                    cChain.ForceFocus(tbQuantity);
                }
                else
                {
                    i++;
                }
            }
            if (i != -1)
            {
                Window.mBoxError("Stock code not found on license plate!");
                cChain.ForceFocus(tbStdStock);
            }
        }
    }
}
