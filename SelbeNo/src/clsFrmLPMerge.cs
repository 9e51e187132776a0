/*
 * Merges one license plate into a parent plate. Load builds the two plate boxes and, when a label
 * is needed, a reprint checkbox. Validating each box looks up the plate and records its warehouse
 * and bin. Posting checks that the plates differ and share a warehouse. If the bins differ, it
 * first moves the merged plate into the parent's bin, then posts the merge and can reprint the
 * parent's label. The warehouse and bin fields are set only during validation, so posting depends
 * on both boxes having been validated first.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace SelbeNo
{
    public class clsFrmLPMerge : DirectForm
    {
        /// <summary>
        /// Shared with LP in LookupLP, so Warehouse and Bin read after a lookup come from that
        /// lookup; BinTransfer also sets its DestinationBin.
        /// </summary>
        AskQueryClass AskQuery = new AskQueryClass();
        gclsLP LP = new gclsLP();

        /// <summary>
        /// The from values belong to the plate being merged (tbLP) and the to values to the parent
        /// plate; all stay empty until their box validates.
        /// </summary>
        string fromWH = "";
        string toWH = "";
        string fromBin = ""; 
        string toBin = "";

        /// <summary>
        /// Both are read from program settings on each load and are not changed by the form.
        /// </summary>
        bool bReprint, bMerge;

        public clsFrmLPMerge()
            : base(gclsInfo.eProgram.eLPMerge)
        {
            this.Load += new EventHandler(frm_Load);
            Start("LPMerge", "LP Merge");
        }

        void frm_Load(object sender, EventArgs e)
        {
            if (StartLoad() == false)
                return;

            bMerge = GlobalInfo.Info.IsYes("MergeDetail", EProgram);
            bReprint = GlobalInfo.Info.IsYes("Reprint", EProgram);

            // Default label flag to not required
            SetLabelFlagandCode(DirectForm.eLabelFlag.NotRequired);

            tbLPParent = cChain.CreateTB(eFieldType.Plate, "LPParent", "Plate:");
            tbLP = cChain.CreateTB(eFieldType.Plate, "LP", "Plate to Merge:");
            cChain.MoveAfterDirectScan = true;

            // cbReprint stays null when no label is required, and PerformPost then treats the
            // reprint as checked.
            if (LabelFlag != DirectForm.eLabelFlag.NotRequired)
            {
                this.cbReprint = cChain.CreateCB("Reprint", "Reprint Label?");
            }

            this.Controls.Add(cChain.AddButtons());
            cChain.ValidatePlate += new ControlChain.ValidateEventHandler(HandleValidate);

            EndLoad();
            // Called by hand so the flags are set up before the first activation.
            frm_Activated(sender, e); // call the frm_Activated to initialize the flags
        }

        internal override void Clear()
        {
            Clear(true);
        }

        internal override void Clear(bool ClearAll)
        {
            base.Clear(ClearAll);

            tbLP.Clear();
            tbLPParent.Clear();
            // Reprint goes back to checked on every clear.
            if (cbReprint != null)
                cbReprint.Checked = true;

            // Focus goes to the parent box when it is enabled, otherwise to the plate-to-merge
            // box.
            if (tbLPParent.Enabled)
                tbLPParent.Focus();
            else
            {
                tbLP.Text = "";
                tbLP.Focus();
            }
        }

        public override bool PerformPost()
        {
            Post.Clear();   // clear all the variables and properties

            if (gmdlChecks.CheckLP(tbLPParent) == false)
                return false;

            if (gmdlChecks.CheckLP(tbLP) == false)
                return false;

            if (tbLPParent.Text == tbLP.Text)
            {
                Window.mBoxError("Plates must be different");
                return false;
            }

            // Both values come from the last lookups; if neither box was validated, both are empty
            // and the check passes.
            if (fromWH != toWH)
            {
                Window.mBoxError("Plates are in different warehouses");
                return false;
            }

            // Do a bin transfer if necessary
            if (fromBin != toBin)
            {
                // Moves the merged plate into the parent's bin; a failure stops the post before
                // any merge is sent.
                if (!BinTransfer())
                    return false;
            }

            GlobalInfo.gblMessage.ShowMessage("Merging License Plate");

            Post.Action = "Merge";
            Post.ParentPlate = tbLPParent.Text;
            Post.Plate = tbLP.Text;

            // Passes the MergeDetail setting on as "Yes" or "No".
            Post.AddExtraParameters("Merge", (bMerge) ? "Yes" : "No");

            Post.PerformLPDetail();

            if (Window.mBoxPostError())
                return false;

            // do the reprint
            if (bReprint && (cbReprint == null || cbReprint.Checked))
            {
                // The label is reprinted for the parent, which holds the merged contents.
                Post.Plate = tbLPParent.Text;
                // A fixed label flag uses the form's label code; any other flag sends the
                // container as the code.
                if (LabelFlag == DirectForm.eLabelFlag.Fixed)
                {
                    Post.LabelCode = LabelCode;
                }
                else
                {
                    // Send the container as the code
                    Post.LabelCode = Post.Container;
                }
                Post.PerformEDISCL();
            }

            // Passing false clears the boxes without a full reset of the base form.
            Clear(false);
            return true;
        }

        private bool BinTransfer()
        {
            gclsXML Xml = null;

            AskQuery.DestinationBin = toBin;
            // Builds a BinTransfer query for the merged plate, aimed at the parent's bin.
            Xml = AskQuery.LPQuery(tbLP.Text, "BinTransfer");

            String strXML = GlobalInfo.SYSPRO.Query("EDILPQ", Xml.XMLString);

            // The result XML might still be an error message
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external entities or DTDs named in the reply are not fetched.
            xmlDoc.XmlResolver = null;
            try
            {
                // If the load fails then this is not XML
                xmlDoc.Load(new StringReader(strXML));
            }
            catch { }
            // If loading failed, the document is empty and no ErrorDescription is found, so the
            // raw reply still goes on to PerformBinTransfer.
            XmlNodeList l = xmlDoc.GetElementsByTagName("ErrorDescription");
            if (l.Count > 0)
            {
                Window.mBoxError(l.Item(0).InnerXml);
                return false;
            }

            // returns true if no errors
            Post.PerformBinTransfer(strXML);
            if (Window.mBoxPostError())
                return false;

            return true;
        }

        #region Events

        public void HandleValidate(string Name, ref bool Cancel)
        {
            // Validation events reach only the form that is current; any other form leaves Cancel
            // as it was.
            if (this.Name != gmdlMain.CurrentForm)
                return;

            // Starting from the incoming value keeps Cancel unchanged for control names not
            // handled below.
            bool retCancel = Cancel;
            switch (Name)
            {
                case "tbLPParent":
                    // Perform validation on format
                    if (!gmdlChecks.CheckLP(tbLPParent))
                    {
                        retCancel = true;
                        break;
                    }

                    // Check for a valid license plate and initialize variables on LP looked up
                    retCancel = !LookupLP(tbLPParent.Text);
                    // The warehouse and bin are copied even when the lookup fails, so they hold
                    // whatever the query left behind.
                    toWH = AskQuery.Warehouse;
                    toBin = AskQuery.Bin;
                    break;

                case "tbLP":
                    // Perform validation on format
                    if (!gmdlChecks.CheckLP(tbLP))
                    {
                        retCancel = true;
                        break;
                    }

                    // Check for a valid license plate and initialize variables on LP looked up
                    retCancel = !LookupLP(tbLP.Text);
                    fromWH = AskQuery.Warehouse;
                    fromBin = AskQuery.Bin;
                    break;
            }

            Cancel = retCancel;
        }
        #endregion

        // This function does a standard LP lookup.
        //
        // Check LP.ErrorMessage for any failure type in the query portion.
        private bool LookupLP(string Plate)
        {
            GlobalInfo.gblMessage.ShowMessage("Checking Plate...");

            // Reuses the form's query object so HandleValidate can read the looked-up warehouse
            // and bin from it.
            if (LP.AskQuery == null)
                LP.AskQuery = this.AskQuery;

            bool bReturn = LP.LookupLP(Plate);

            // The progress message is hidden before any error box, so the two never show together.
            GlobalInfo.gblMessage.HideMessage();

            if (!bReturn)
            {
                Window.mBoxError(LP.ErrorMessage);
                return false;
            }
            return true;
        }

    }
}
