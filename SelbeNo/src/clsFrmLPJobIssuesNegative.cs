/*
 * Posts a negative job issue against a license plate, using the same load, check and post sequence
 * as the forward issue form. The LPIssuedOnly and LPJobMatch settings change which plates the
 * lookup accepts, and there is no over-issue handling. PerformActions posts once; a partial
 * quantity then posts a plate detail merged with its parent, and any other quantity updates the
 * master plate with its lot cleared.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using SelbeNo;

namespace SelbeNo
{
    public class clsFrmLPJobIssuesNegative : DirectForm
    {
        private AskQueryClass AskQuery = new AskQueryClass();
        private gclsLP LP = new gclsLP();

        private bool bQty;

        /// <summary>
        /// When set, only plates marked as issued pass: the active check is off, issued-to-job is
        /// not accepted as is, and the issued check is on. When clear, the plate must be active and
        /// issued-to-job is accepted.
        /// </summary>
        private bool bLPIssuedFlag;
        /// <summary>
        /// When set, the lookup is limited by LP.Job.
        /// </summary>
        private bool bLPJobMatch;

        internal override void Clear()
        {
            Clear(true);
        }

        internal override void Clear(bool ClearAll)
        {
            base.Clear(ClearAll);
            tbJob.Clear();
            tbLP.Clear();
            cChain.SetFirstFocus();
        }

        public clsFrmLPJobIssuesNegative() : base(gclsInfo.eProgram.eLPJobIssuesNegative)
        {
            Load += frm_Load;
            Start("LPJobIssuessNegative", "LP Negative Job Issues");
        }

        private void frm_Load(object sender, EventArgs e)
        {
            if (!StartLoad()) return;

            bQty = GlobalInfo.Info.IsValue("Operator", "Quantity", string.Empty, EProgram);

            bLPIssuedFlag = GlobalInfo.Info.IsYes("LPIssuedOnly", EProgram);
            bLPJobMatch = GlobalInfo.Info.IsYes("LPJobMatch", EProgram);

            tbJob = cChain.CreateTB(eFieldType.Job, "Job", "Job");

            tbLP = cChain.CreateTB(eFieldType.Plate);
            if (bQty) tbQuantity = cChain.CreateQty();
            tbReference = cChain.CreateTB(eFieldType.Reference);
            tbNote = cChain.CreateTB(eFieldType.Notation);

            EndLoad();

            frm_Activated(sender, e);
        }

        private bool LookupLP(string Plate)
        {
            GlobalInfo.gblMessage.ShowMessage(LP.ShowMesssage(Plate));

            if (LP.AskQuery == null) LP.AskQuery = AskQuery;

            if (bLPIssuedFlag)
            {
                LP.CheckActive = false;
                LP.IssuedToJobOK = false;
                LP.CheckIssued = true;
            }
            else
            {
                LP.CheckActive = true;
                LP.IssuedToJobOK = true;
                LP.CheckIssued = false;
            }
            
            LP.CheckStock = true;
            LP.CheckStockTake = true;
            LP.CheckTopPlate = false;
            LP.CheckWarehouse = true;

            if (bLPJobMatch)
            {
                // LP.Job comes from Post.Job, not tbJob; AskQuery.Job is assigned only after the
                // lookup returns.
                LP.Job = Post.Job;
            }

            var bFound = LP.LookupLP(Plate);
            GlobalInfo.gblMessage.HideMessage();

            // Unlike the forward issue form, a found plate is accepted whatever its line
            // quantities.
            if (!bFound)
            {
                Window.mBoxError(LP.ErrorMessage, LP.ErrorHeader(Plate));
                return false;
            }

            return true;
        }

        private bool PerformChecks()
        {
            if (!gmdlChecks.CheckJob(tbJob)) return false;
            if (!gmdlChecks.CheckLP(tbLP)) return false;

            if (!LookupLP(tbLP.Text)) return false;

            AskQuery.Job = tbJob.Text;

            // The quantity is checked with the single-argument CheckQty, and it is not compared
            // with the plate's quantity or line count.
            if (bQty && !gmdlChecks.CheckQty(tbQuantity)) return false;

            return true;
        }

        private bool PerformActions()
        {
            gclsXML xml = null;

            xml = AskQuery.LPQuery(tbLP.Text, "NegativeJobIssue");
            var sReply = GlobalInfo.SYSPRO.Query("EDILPQ", xml.XMLString);

            var XmlDoc = new XmlDocument();
            XmlDoc.XmlResolver = null;

            try
            {
                XmlDoc.LoadXml(sReply);
            }
            catch
            { }

            XmlNodeList XMLNodes;
            XMLNodes = XmlDoc.GetElementsByTagName("ErrorDescription");

            if (XMLNodes.Count > 0)
            {
                Window.mBoxError(XMLNodes.Item(0).InnerXml);
                // Focus goes back to the job field here as well as in PerformPost.
                cChain.ForceFocus(tbJob);
                return false;
            }

            Post.PerformJobIssue(sReply);

            if (Window.mBoxPostError()) return false;

            GlobalInfo.gblMessage.ShowMessage("Updating License Plate");

            Post.Action = "NegativeIssue";

            // A partial quantity on a one-line plate, such as 3 of 8, posts a detail carrying the
            // parent plate, a blank plate and the lookup's stock, location, lot and serial. It
            // also adds the Merge=Yes parameter.
            if (AskQuery.LineDetails.Count == 1 & Post.Quantity > 0 & Post.Quantity != AskQuery.LineDetails[0].Quantity)
            {
                Post.ParentPlate = Post.Plate;
                Post.Plate = string.Empty;
                Post.StockCode = AskQuery.StockCode;
                Post.Warehouse = AskQuery.Warehouse;
                Post.Bin = AskQuery.Bin;
                Post.Lot = AskQuery.LineDetails[0].Lot;
                Post.Serial = AskQuery.LineDetails[0].Serial;
                Post.AddExtraParameters("Merge", "Yes");

                Post.PerformLPDetail();
            }
            else
            {
                // The master update is told to clear the lot.
                Post.AddExtraXMLIn("Clear", "Lot");

                Post.PerformLPMaster();
            }

            if (Window.mBoxPostError()) return false;

            return true;
        }

        /// <summary>
        /// Resets the posting state and validates first. PerformActions runs with the registration
        /// check disabled and a trace ID set, both restored afterwards; the form clears only on
        /// success.
        /// </summary>
        public override bool PerformPost()
        {
            Post.Clear();

            if (!PerformChecks()) return false;

            GlobalInfo.SYSPRO.DisableRegistrationCheck();
            GlobalInfo.SYSPRO.SetTraceID();
            var bSuccess = PerformActions();
            GlobalInfo.SYSPRO.ClearTraceID();
            GlobalInfo.SYSPRO.EnableRegistrationCheck();

            GlobalInfo.gblMessage.HideMessage();

            if (!bSuccess)
            {
                cChain.ForceFocus(tbJob);
                return false;
            }

            Clear(false);

            return true;
        }
    }
}
