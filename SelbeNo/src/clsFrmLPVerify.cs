/*
 * Verifies a license plate's quantity against a counted quantity and posts any difference. When
 * the plate field validates, the plate is looked up into AskQuery and its stock code, location,
 * lot, serial, quantity and container are copied into fields. PerformPost does nothing beyond a
 * clear when the counts match. Otherwise it posts an inventory adjustment for the difference, then
 * a license plate detail change with the plate as parent, then an optional label reprint.
 */
using System;
using System.Windows.Forms;
using SelbeNo.myControls;

namespace SelbeNo
{
    public class clsFrmLPVerify: DirectForm
    {
        private AskQueryClass AskQuery = new AskQueryClass();
        private gclsLP LP = new gclsLP();

        /// <summary>
        /// Cached from the last lookup. PerformPost uses these cached values rather than reading
        /// AskQuery again.
        /// </summary>
        private string StockCode = string.Empty;
        private string Warehouse = string.Empty;
        private string Bin = string.Empty;
        private string Lot = string.Empty;
        private string Serial = string.Empty;

        /// <summary>
        /// The plate's recorded quantity, used as the baseline that the counted quantity is
        /// compared with.
        /// </summary>
        private decimal Quantity = 0;
        private string LPContainer = string.Empty;

        private bool bLabelReprint = false;

        /// <summary>
        /// Stays null unless the AskGL setting is exactly "Optional" or "Required".
        /// </summary>
        myTextbox tbGL = null;
        private string sGLDefault;
        private bool bGLReset = false;

        internal override void Clear()
        {
            Clear(true);
        }
        /// <summary>
        /// The G/L box returns to its configured default on a full clear, or on any clear when
        /// GLReset is yes. Otherwise a partial clear keeps the last G/L code entered.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            base.Clear(ClearAll);

            tbLP.Clear();
            tbStdStock.Clear();
            tbQuantity.Clear();
            if (tbGL != null)
            { if (ClearAll || bGLReset) { tbGL.Text = sGLDefault; } }
            ClearNoteAndReference(ClearAll);

            cChain.ForceFirstFocus();
        }

        public clsFrmLPVerify() : base(gclsInfo.eProgram.eLPVerify)
        {
            Load += new EventHandler(this.frm_Load);
            Start("LPVerify", "LP Verify");
        }
        void frm_Load(object sender, EventArgs e)
        {
            if (! StartLoad())
            { return; }

            bLabelReprint = GlobalInfo.Info.IsYes("LabelReprint", "", EProgram);
            GLOption = GlobalInfo.Info.FindInfoString("AskGL", string.Empty, EProgram);
            sGLDefault = GlobalInfo.Info.FindInfoString("GLDefault", string.Empty, EProgram);
            bGLReset = GlobalInfo.Info.IsYes("GLReset", string.Empty, EProgram);

            tbLP = cChain.CreateTB(eFieldType.Plate);
            tbStdStock = cChain.CreateStockCode();
            tbQuantity = cChain.CreateQty();
            if (GLOption == "Optional" || GLOption == "Required")
            { tbGL = cChain.CreateTB(eFieldType.Other, "GL", "G/L Code", 150); }
            tbReference = cChain.CreateTB(eFieldType.Reference);
            tbNote = cChain.CreateTB(eFieldType.Notation);
            cChain.ValidatePlate += new ControlChain.ValidateEventHandler(HandleValidate);

            EndLoad();
            this.frm_Activated(sender, e);
        }

        //*************************************************************************************
        public void HandleValidate(string Name, ref bool Cancel)
        {
            // Validation events are ignored unless this form is the current form.
            if (this.Name != gmdlMain.CurrentForm)
            { return; }

            if (Name == "tbLP")
            {
                Cancel = !LookupLP(tbLP.Text);

                if (!Cancel)
                {
                    SetLPDetails();
                }
            }
        }
        bool LookupLP(string Plate)
        {
            GlobalInfo.gblMessage.ShowMessage(LP.ShowMesssage(Plate));

            if (LP.AskQuery == null)
            { LP.AskQuery = AskQuery; }

            LP.CheckActive = true;
            LP.CheckStock = false;
            LP.CheckStockTake = false;
            LP.CheckTopPlate = false;
            LP.CheckWarehouse = false;
            bool bResult = LP.LookupLP(Plate);

            GlobalInfo.gblMessage.HideMessage();

            if (!bResult)
            {
                Window.mBoxError(LP.ErrorMessage, LP.ErrorHeader(Plate));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Prefills the counted quantity with the recorded one and moves focus there, so the user
        /// only overwrites it when the count differs.
        /// </summary>
        void SetLPDetails()
        {
            tbStdStock.Text = AskQuery.StockCode;
            Warehouse = AskQuery.Warehouse;
            Bin = AskQuery.Bin;
            Quantity = AskQuery.Quantity;
            tbQuantity.Quantity = Quantity;
            Lot = AskQuery.Lot;
            Serial = AskQuery.Serial;
            LPContainer = AskQuery.Container;
            
            cChain.ForceFocus(tbQuantity);
        }

        public override bool PerformPost()
        {
            Post.Clear();

            if (! gmdlChecks.CheckLP(tbLP))
            { return false; }
            if (! gmdlChecks.CheckStk(tbStdStock))
            { return false; }
            if (! gmdlChecks.CheckQty(tbQuantity, true))
            { return false; }

            // Matching counts post nothing and just clear; for example, recorded 10 and counted 10
            // returns true at once. The negative check runs only after this comparison.
            if (tbQuantity.Quantity == Quantity)
            {
                Clear();
                return true;
            }
            else if (tbQuantity.Quantity < 0)
            {
                Window.mBoxError("Quantity can not be less than zero");
                return false;
            }

            // Required G/L must be non-empty, while Optional sends whatever is in the box, even
            // empty text.
            if (tbGL != null)
            {
                if ((GLOption == "Required") && tbGL.Empty)
                {
                    Window.mBoxError("General ledger code is required");
                    return false;
                }

                Post.LedgerCode = tbGL.Text;
            }

            if (!gmdlChecks.CheckRef(tbReference))
            { return false; }
            if (!gmdlChecks.CheckNote(tbNote))
            { return false; }
            if (!GLCheckRef())
            { return false; }
            if (!GLCheckNote())
            { return false; }

            GlobalInfo.gblMessage.ShowMessage("Adjusting inventory...");

            // Bin, lot and serial are sent only when the lookups call for them: the bin only if
            // the warehouse uses bins, the lot only for traceable stock, and the serial unless the
            // stock has no serials.
            GlobalInfo.StockLookup.Lookup(Post.StockCode);
            Post.Warehouse = Warehouse;
            GlobalInfo.WhseLookup.Lookup(Warehouse);
            if (GlobalInfo.WhseLookup.Bins)
            { Post.Bin = Bin; }
            // The signed difference: counted 7 against recorded 10 posts -3.
            Post.Quantity = tbQuantity.Quantity - Quantity;
            if (GlobalInfo.StockLookup.Lots == gclsStockCodes.eLots.Traceable)
            { Post.Lot = Lot; }
            if (GlobalInfo.StockLookup.Serials != gclsStockCodes.eSerials.None)
            { Post.Serial = Serial; }

            Post.PerformINVTMA();

            GlobalInfo.gblMessage.HideMessage();

            // When the post returns only warnings and Post.CheckWarnings returns true, the
            // adjustment is posted again with warnings ignored; if it returns false, the post
            // stops.
            if (Post.WarningsOnly)
            {
                if (Post.CheckWarnings())
                {
                    Post.ForceIgnoreWarnings = true;
                    Post.PerformINVTMA();
                }
                else
                { return false; }
            }

            if (Window.mBoxPostError())
            { return false; }

            GlobalInfo.gblMessage.ShowMessage("Adjusting license plate...");

            // For the detail post, the verified plate becomes the parent and Plate is blanked. Lot
            // and serial are set here without the stock-type conditions used above.
            Post.ParentPlate = Post.Plate;
            Post.Plate = string.Empty;
            Post.Lot = Lot;
            Post.Serial = Serial;

            // A decrease is sent as a positive quantity with action Remove, so -3 becomes 3
            // removed. An increase is posted with the action left as it was.
            if (Post.Quantity < 0)
            {
                Post.Quantity = - Post.Quantity;
                Post.Action = "Remove";
            }
            Post.PerformLPDetail();

            if (Window.mBoxPostError())
            { return false; }

            // Restores the verified plate from ParentPlate and attaches its cached container
            // before printing the label.
            if (bLabelReprint)
            {

                Post.Plate = Post.ParentPlate;
                Post.ParentPlate = string.Empty;
                Post.Container = LPContainer;
                Post.PerformEDISCL();
            }

            // A successful post ends with a full clear, so the G/L box is reset as well.
            Clear();
            return true;
        }
    }
}
