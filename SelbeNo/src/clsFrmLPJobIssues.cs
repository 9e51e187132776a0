/*
 * Issues the stock on a license plate to a job. On load, operator settings decide whether a
 * quantity field appears and how an over-issue warning is handled, and the job, plate, optional
 * quantity, reference and note fields are built. PerformPost resets the posting state and
 * validates the entries; the plate lookup fills AskQuery, which the later steps read.
 * PerformActions then runs between the SYSPRO registration and trace calls: it queries the plate,
 * posts the job issue from the reply, may repost with warnings ignored, and updates the plate
 * either as a split-off detail or as the whole master.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using SelbeNo;

namespace SelbeNo
{
    public class clsFrmLPJobIssues : DirectForm
    {
        private AskQueryClass AskQuery = new AskQueryClass();
        private gclsLP LP = new gclsLP();

        /// <summary>
        /// Set by the operator Quantity setting; tbQuantity exists and is checked only when this is
        /// true.
        /// </summary>
        private bool bQty;
        /// <summary>
        /// Used only when sOverIssue is "Issue": the operator must then confirm before the
        /// over-issue is forced through.
        /// </summary>
        private bool bAskOverIssue;

        /// <summary>
        /// Only the value "Issue" lets error 300092 be overridden in PerformActions; the default
        /// "No", or any other value, leaves the post warning in place.
        /// </summary>
        private string sOverIssue = "No";

        internal override void Clear()
        {
            Clear(true);
        }

        /// <summary>
        /// After the base clear, empties the job and plate fields and returns focus to the first
        /// field in the chain.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            base.Clear(ClearAll);
            tbJob.Clear();
            tbLP.Clear();
            cChain.SetFirstFocus();
        }

        public clsFrmLPJobIssues() : base(gclsInfo.eProgram.eLPJobIssues)
        {
            Load += frm_Load;
            Start("LPJobIssues", "LP Job Issues");
        }

        private void frm_Load(object sender, EventArgs e)
        {
            if (!StartLoad()) return;

            bQty = GlobalInfo.Info.IsValue("Operator", "Quantity", string.Empty, EProgram);
            sOverIssue = GlobalInfo.Info.FindInfoString("OverIssue", string.Empty, EProgram);
            bAskOverIssue = GlobalInfo.Info.IsYes("AskOverIssue", string.Empty, EProgram);

            tbJob = cChain.CreateTB(eFieldType.Job, "Job", "Job");

            tbLP = cChain.CreateTB(eFieldType.Plate);
            // tbQuantity is created only here, so every later use of it is guarded by bQty.
            if (bQty) tbQuantity = cChain.CreateQty();
            tbReference = cChain.CreateTB(eFieldType.Reference);
            tbNote = cChain.CreateTB(eFieldType.Notation);

            EndLoad();

            frm_Activated(sender, e);
        }

        /// <summary>
        /// Shows a progress message, sets the plate checks, and runs the lookup with the form's
        /// AskQuery attached, because later code reads AskQuery.LineDetails. Returns false after
        /// showing an error if the plate is not found or holds nothing to issue.
        /// </summary>
        private bool LookupLP(string Plate)
        {
            GlobalInfo.gblMessage.ShowMessage(LP.ShowMesssage(Plate));

            if (LP.AskQuery == null) LP.AskQuery = AskQuery;

            LP.CheckActive = true;
            LP.CheckStock = true;
            LP.CheckStockTake = true;
            LP.CheckTopPlate = false;
            LP.CheckWarehouse = true;

            var bFound = LP.LookupLP(Plate);
            GlobalInfo.gblMessage.HideMessage();

            if (!bFound)
            {
                Window.mBoxError(LP.ErrorMessage, LP.ErrorHeader(Plate));
                return false;
            }
            else
            {
                // Only a single-line plate is tested here. One line of quantity 0 is rejected,
                // while a plate with two zero lines passes.
                if (AskQuery.LineDetails.Count == 1 && AskQuery.LineDetails[0].Quantity == 0)
                {
                    Window.mBoxError("No quantity available on LP to issue", LP.ErrorHeader(Plate));
                    return false;
                }
            }

            return true;
        }

        private bool PerformChecks()
        {
            cChain.Notice = string.Empty;

            if (!gmdlChecks.CheckJob(tbJob)) return false;
            if (!gmdlChecks.CheckLP(tbLP)) return false;

            if (!LookupLP(tbLP.Text)) return false;

            // The job is copied into AskQuery only after a successful lookup.
            AskQuery.Job = tbJob.Text;

            if (bQty)
            {
                if (!gmdlChecks.CheckQty(tbQuantity, true)) return false;

                // A quantity of 0 skips these limits, and PerformActions then updates the whole
                // plate. For example, a one-line plate holding 10 accepts 4 and rejects 12, and
                // any positive quantity is refused on a multi-line plate.
                if (Post.Quantity > 0)
                {
                    if (AskQuery.LineDetails.Count > 1)
                    {
                        Window.mBoxError("Quantity not allowed on multiple item LP's");
                        return false;
                    }
                    else
                    {
                        if (Post.Quantity > AskQuery.LineDetails[0].Quantity)
                        {
                            Window.mBoxError("Issue quantity can not be greater then LP quantity");
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        private bool PerformActions()
        {
            gclsXML xml = null;

            xml = AskQuery.LPQuery(tbLP.Text, "JobIssue");
            var sReply = GlobalInfo.SYSPRO.Query("EDILPQ", xml.XMLString);

            var XmlDoc = new XmlDocument();
            // A null resolver keeps the reply's DTDs and external entities from being fetched.
            XmlDoc.XmlResolver = null;

            // A reply that fails to parse leaves the document empty, so no ErrorDescription is
            // found and the raw reply still goes to PerformJobIssue.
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
                return false;
            }

            Post.PerformJobIssue(sReply);

            if (Post.ErrorsOrWarning)
            {
                gmdlUtility.WriteDebug("cslFrmLPJobIssue.PerformPost", "Errors Or Warning");

                // The warning stays NoOverride unless error 300092 is present and sOverIssue is
                // "Issue"; answering No to the prompt turns it back to NoOverride.
                var ePostWarning = gmdlChecks.ePostWarning.NoOverride;

                if (Post.ErrorExists(300092))
                {
                    if (sOverIssue == "Issue")
                    {
                        ePostWarning = gmdlChecks.ePostWarning.Override;
                        if (bAskOverIssue)
                        {
                            if (MessageBoxF.Show("Quantity to issue is greater then oustanding allocation - Continue with issue?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
                            {
                                ePostWarning = gmdlChecks.ePostWarning.NoOverride;
                            }
                        }
                    }
                }

                // On override, the same reply is posted again with ForceIgnoreWarnings set, after
                // CheckAllocations (which returns true) agrees.
                if (ePostWarning != gmdlChecks.ePostWarning.NoOverride)
                {
                    if (CheckAllocations())
                    {
                        Post.ForceIgnoreWarnings = ePostWarning == gmdlChecks.ePostWarning.Override;

                        Post.PerformJobIssue(sReply);
                    }
                }
            }

            // Any error left from the job-issue post stops before the plate is touched.
            if (Window.mBoxPostError()) return false;

            GlobalInfo.gblMessage.ShowMessage("Updating License Plate");

            Post.Action = "Issue";

            // A partial issue from a one-line plate goes to a detail post, with the old plate as
            // parent and a blank plate, stock, location, lot and serial taken from the lookup. For
            // example, 4 of 10 takes this branch, while 10 of 10 or a quantity of 0 updates the
            // master plate.
            if (AskQuery.LineDetails.Count == 1 & Post.Quantity > 0 & Post.Quantity != AskQuery.LineDetails[0].Quantity)
            {
                Post.ParentPlate = Post.Plate;
                Post.Plate = string.Empty;
                Post.StockCode = AskQuery.StockCode;
                Post.Warehouse = AskQuery.Warehouse;
                Post.Bin = AskQuery.Bin;
                Post.Lot = AskQuery.LineDetails[0].Lot;
                Post.Serial = AskQuery.LineDetails[0].Serial;

                Post.PerformLPDetail();
            }
            else
            {
                Post.PerformLPMaster();
            }

            if (Window.mBoxPostError()) return false;

            return true;
        }

        /// <summary>
        /// Validation runs before the registration check is disabled and the trace ID is set. Both
        /// are restored as soon as PerformActions returns, whatever its result.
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
                // On failure the entries are kept and focus returns to the job field.
                cChain.ForceFocus(tbJob);
                return false;
            }

            Clear(false);

            return true;
        }

        private bool CheckAllocations()
        {
            return true;
        }
    }
}
