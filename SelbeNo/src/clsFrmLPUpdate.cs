/*
 * Looks up a license plate, shows its stored values in the input fields that configuration
 * enables, and posts the user's edits back as a license plate master update. On load, per-field
 * settings decide which text boxes and reprint checkboxes are created. Fields that are not created
 * stay null, and every later step skips them. When the plate field validates, LookupLP has LP fill
 * the shared AskQuery object and SetLPDetails copies its values into the inputs. PerformPost then
 * checks the inputs, sends changed values and a list of blanked fields, posts, and can print the
 * plate label, the parent plate label or both, before a partial clear.
 */
using System;
using System.Windows.Forms;
using SelbeNo.myControls;

namespace SelbeNo
{
    public class clsFrmLPUpdate: DirectForm
    {
        /// <summary>
        /// Given to LP as its query object on the first lookup, so the same instance is kept across
        /// lookups; SetLPDetails and PerformPost read the looked-up plate values from it.
        /// </summary>
        private AskQueryClass AskQuery = new AskQueryClass();
        private gclsLP LP = new gclsLP();

        /// <summary>
        /// Created in frm_Load only when the matching Ask setting is not IsNotRequested, so each
        /// may be null and every use checks for that.
        /// </summary>
        myTextbox tbLength;
        myTextbox tbHeight;
        myTextbox tbWidth;

        /// <summary>
        /// The parameterless form is the full clear.
        /// </summary>
        internal override void Clear()
        {
            Clear(true);
        }
        /// <summary>
        /// Clears the same controls whatever ClearAll is; the flag only reaches the base class.
        /// tbLP needs no null check because frm_Load always creates it, while every optional
        /// control is checked first.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            base.Clear(ClearAll);

            tbLP.Clear();
            if (tbStdWhse != null)
            { tbStdWhse.Clear(); }
            if (tbBin != null)
            { tbBin.Clear(); }
            if (tbSO != null)
            { tbSO.Clear(); }
            if (tbPO != null)
            { tbPO.Clear(); }
            if (tbJob != null)
            { tbJob.Clear(); }
            if (tbQuantity != null)
            { tbQuantity.Clear(); }
            if (tbLength != null)
            { tbLength.Clear(); }
            if (tbWidth != null)
            { tbWidth.Clear(); }
            if (tbHeight != null)
            { tbHeight.Clear(); }
            if (tbExtra1 != null)
            { tbExtra1.Clear(); }
            if (tbExtra2 != null)
            { tbExtra2.Clear(); }
            if (tbExtra3 != null)
            { tbExtra3.Clear(); }
            if (tbExtra4 != null)
            { tbExtra4.Clear(); }
            if (tbExtra5 != null)
            { tbExtra5.Clear(); }
            if (cbReprint != null)
            { cbReprint.Checked = false; }
            if (cbReprintParent != null)
            { cbReprintParent.Checked = false; }

            // Returns focus to the first field in the chain so the next plate can be scanned.
            cChain.SetFirstFocus();
        }

        /// <summary>
        /// frm_Load is attached here so that the field chain is built when the form loads.
        /// </summary>
        public clsFrmLPUpdate() : base(gclsInfo.eProgram.eLPUpdatePlate)
        {
            Load += new EventHandler(this.frm_Load);
            Start("LPUpdate", "LP Update");
        }
        /// <summary>
        /// If StartLoad returns false, nothing is built. Otherwise the controls are created in a
        /// fixed order: plate, warehouse, bin, SO, PO, job, weight, dimensions, user fields, then
        /// the reprint checkboxes.
        /// </summary>
        void frm_Load(object sender, EventArgs e)
        {
            if (! StartLoad())
            { return; }

            // Each setting resolves to IsNotRequested, IsOptional or IsRequired. IsNotRequested
            // means no control is created, IsOptional means a value is checked only when given,
            // and IsRequired means it must be present.
            bAskWhse = GlobalInfo.Info.IsRequired("AskWarehouse", string.Empty, EProgram);
            bAskBin = GlobalInfo.Info.IsRequired("AskBin", string.Empty, EProgram);
            bAskSO = GlobalInfo.Info.IsRequired("AskSalesOrder", string.Empty, EProgram);
            bAskPO = GlobalInfo.Info.IsRequired("AskPurchaseOrder", string.Empty, EProgram);
            bAskJob = GlobalInfo.Info.IsRequired("AskJob", string.Empty, EProgram);
            bAskWeight = GlobalInfo.Info.IsRequired("AskWeight", string.Empty, EProgram);
            bAskLength = GlobalInfo.Info.IsRequired("AskLength", string.Empty, EProgram);
            bAskWidth = GlobalInfo.Info.IsRequired("AskWidth", string.Empty, EProgram);
            bAskHeight = GlobalInfo.Info.IsRequired("AskHeight", string.Empty, EProgram);
            bAskUser1 = GlobalInfo.Info.IsRequired("AskUser1", string.Empty, EProgram);
            bAskUser2 = GlobalInfo.Info.IsRequired("AskUser2", string.Empty, EProgram);
            bAskUser3 = GlobalInfo.Info.IsRequired("AskUser3", string.Empty, EProgram);
            bAskUser4 = GlobalInfo.Info.IsRequired("AskUser4", string.Empty, EProgram);
            bAskUser5 = GlobalInfo.Info.IsRequired("AskUser5", string.Empty, EProgram);

            // Plain yes/no settings that only decide whether the two reprint checkboxes exist.
            bAskPlateReprint = GlobalInfo.Info.IsYes("AskPlateReprint", EProgram);
            bAskParentReprint = GlobalInfo.Info.IsYes("AskParentReprint", EProgram);

            // When set, every post carries SalesOrderStockCheck=Yes.
            bSoStkCheck = GlobalInfo.Info.IsYes("SoStkCheck", EProgram);

            tbLP = cChain.CreateTB(eFieldType.Plate);
            if (bAskWhse != gclsInfo.eRequired.IsNotRequested)
            { tbStdWhse = cChain.CreateTB(eFieldType.Warehouse); }
            if (bAskBin != gclsInfo.eRequired.IsNotRequested)
            { tbBin = cChain.CreateTB(eFieldType.Bin); }
            if (bAskSO != gclsInfo.eRequired.IsNotRequested)
            { tbSO = cChain.CreateTB(eFieldType.SO); }
            if (bAskPO != gclsInfo.eRequired.IsNotRequested)
            { tbPO = cChain.CreateTB(eFieldType.PO); }
            if (bAskJob != gclsInfo.eRequired.IsNotRequested)
            { tbJob = cChain.CreateTB(eFieldType.Job); }
            if (bAskWeight != gclsInfo.eRequired.IsNotRequested)
            {
                // Weight reuses the quantity control with its unit display turned off and a
                // "Weight:" caption. Its value is posted through Post.Weight rather than as extra
                // XML.
                tbQuantity = cChain.CreateQty(false);
                tbQuantity.UOMDisplay = false;
                tbQuantity.Caption = "Weight:";
            }
            if (bAskLength != gclsInfo.eRequired.IsNotRequested)
            { tbLength = cChain.CreateTB(eFieldType.Unknown, "Length", "Length"); }
            if (bAskWidth != gclsInfo.eRequired.IsNotRequested)
            { tbWidth = cChain.CreateTB(eFieldType.Unknown, "Width", "Width"); }
            if (bAskHeight != gclsInfo.eRequired.IsNotRequested)
            { tbHeight = cChain.CreateTB(eFieldType.Unknown, "Height", "Height"); }

            // These captions are read with eProgram.eUnknown instead of this form's program. They
            // label the user boxes and name the field in "is required" errors.
            sUser1 = GlobalInfo.Info.FindIfExists("LPMaster1", "", gclsInfo.eProgram.eUnknown, "User 1");
            sUser2 = GlobalInfo.Info.FindIfExists("LPMaster2", "", gclsInfo.eProgram.eUnknown, "User 2");
            sUser3 = GlobalInfo.Info.FindIfExists("LPMaster3", "", gclsInfo.eProgram.eUnknown, "User 3");
            sUser4 = GlobalInfo.Info.FindIfExists("LPMaster4", "", gclsInfo.eProgram.eUnknown, "User 4");
            sUser5 = GlobalInfo.Info.FindIfExists("LPMaster5", "", gclsInfo.eProgram.eUnknown, "User 5");

            if (bAskUser1 != gclsInfo.eRequired.IsNotRequested)
            { tbExtra1 = cChain.CreateTB(eFieldType.Unknown, "User1", sUser1); }
            if (bAskUser2 != gclsInfo.eRequired.IsNotRequested)
            { tbExtra2 = cChain.CreateTB(eFieldType.Unknown, "User2", sUser2); }
            if (bAskUser3 != gclsInfo.eRequired.IsNotRequested)
            { tbExtra3 = cChain.CreateTB(eFieldType.Unknown, "User3", sUser3); }
            if (bAskUser4 != gclsInfo.eRequired.IsNotRequested)
            { tbExtra4 = cChain.CreateTB(eFieldType.Unknown, "User4", sUser4); }
            if (bAskUser5 != gclsInfo.eRequired.IsNotRequested)
            { tbExtra5 = cChain.CreateTB(eFieldType.Unknown, "User5", sUser5); }
            if (bAskPlateReprint)
            { cbReprint = cChain.CreateCB("Reprint", "Reprint Label?"); }
            if (bAskParentReprint)
            { cbReprintParent = cChain.CreateCB("ReprintP", "Reprint Parent Label?"); }
            // Only plate validation is hooked, and CheckInfo filters on the control name.
            cChain.ValidatePlate += new ControlChain.ValidateEventHandler(CheckInfo);

            EndLoad();
            // Activation logic is run once straight after loading, without waiting for an
            // activation event.
            this.frm_Activated(sender, e);
        }
        System.Windows.Forms.CheckBox cbReprintParent;

        /// <summary>
        /// These eRequired values are kept after load because PerformPost uses them again to decide
        /// between required and optional checks.
        /// </summary>
        gclsInfo.eRequired bAskWhse;
        gclsInfo.eRequired bAskBin;
        gclsInfo.eRequired bAskSO;
        gclsInfo.eRequired bAskPO;
        gclsInfo.eRequired bAskJob;
        gclsInfo.eRequired bAskWeight;
        gclsInfo.eRequired bAskLength;
        gclsInfo.eRequired bAskHeight;
        gclsInfo.eRequired bAskWidth;
        gclsInfo.eRequired bAskUser1;
        gclsInfo.eRequired bAskUser2;
        gclsInfo.eRequired bAskUser3;
        gclsInfo.eRequired bAskUser4;
        gclsInfo.eRequired bAskUser5;

        private string sUser1;
        private string sUser2;
        private string sUser3;
        private string sUser4;
        private string sUser5;

        private bool bAskPlateReprint;
        private bool bAskParentReprint;

        private bool bSoStkCheck;

        //*************************************************************************************
        void CheckInfo(string Name, ref bool Cancel)
        {
            // Only the plate box triggers a lookup. Cancel is true when the lookup fails, so the
            // plate entry is rejected and the other fields are not filled.
            if (Name == "tbLP")
            {
                Cancel = ! LookupLP(tbLP.Text);

                if (! Cancel)
                {
                    SetLPDetails();
                }
            }
        }
        /// <summary>
        /// Shows a busy message, looks the plate up and hides the message before any error box
        /// appears. Returns false after showing LP's error text under a header built from the
        /// plate. Only the active check is turned on; the stock, stock take, top plate and
        /// warehouse checks are off, so a plate passes regardless of those conditions.
        /// </summary>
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

            if (! bResult)
            {
                Window.mBoxError(LP.ErrorMessage, LP.ErrorHeader(Plate));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies the looked-up values into the controls that exist. Weight shows up to six
        /// decimals and each dimension up to two, with trailing zeros dropped: a weight of 2.50
        /// shows "2.5" and a length of 3.14159 shows "3.14". The parent reprint checkbox is enabled
        /// only when the plate has a parent plate.
        /// </summary>
        void SetLPDetails()
        {
            if (tbStdWhse != null)
            { tbStdWhse.Text = AskQuery.Warehouse; }

            if (tbBin != null)
            { tbBin.Text = AskQuery.Bin; }
            if (tbSO != null)
            { tbSO.Text = gmdlChecks.DisplaySO(AskQuery.SalesOrder); }
            if (tbPO != null)
            { tbPO.Text = gmdlChecks.DisplayPO(AskQuery.PurchaseOrder); }
            if (tbJob != null)
            { tbJob.Text = gmdlChecks.DisplayJob(AskQuery.Job); }
            if (tbQuantity != null)
            { tbQuantity.Text = AskQuery.Weight.ToString("0.######"); }
            if (tbLength != null)
            { tbLength.Text = AskQuery.Length.ToString("0.##"); }
            if (tbWidth != null)
            { tbWidth.Text = AskQuery.Width.ToString("0.##"); }
            if (tbHeight != null)
            { tbHeight.Text = AskQuery.Height.ToString("0.##"); }
            if (tbExtra1 != null)
            { tbExtra1.Text = AskQuery.User1; }
            if (tbExtra2 != null)
            { tbExtra2.Text = AskQuery.User2; }
            if (tbExtra3 != null)
            { tbExtra3.Text = AskQuery.User3; }
            if (tbExtra4 != null)
            { tbExtra4.Text = AskQuery.User4; }
            if (tbExtra5 != null)
            { tbExtra5.Text = AskQuery.User5; }
            if (cbReprintParent != null)
            { cbReprintParent.Enabled = ! string.IsNullOrEmpty(AskQuery.ParentPlate); }
        }
        /// <summary>
        /// Stops at the first failed check and returns false, leaving the inputs untouched so the
        /// user can correct them.
        /// </summary>
        public override bool PerformPost()
        {
            Post.Clear();

            if (!gmdlChecks.CheckLP(tbLP))
            { return false; }

            // For each looked-up field, a Required setting always runs the check and an Optional
            // one runs it only when text was entered. The outer test guarantees the control is not
            // null, so NotEmpty is safe to read even though the non-short-circuit | and & evaluate
            // both sides.
            if (bAskWhse != gclsInfo.eRequired.IsNotRequested)
            { if ((bAskWhse == gclsInfo.eRequired.IsRequired) | ((bAskWhse == gclsInfo.eRequired.IsOptional) & tbStdWhse.NotEmpty)) { if (!gmdlChecks.CheckWH(tbStdWhse)) { return false; } } }
            if (bAskBin != gclsInfo.eRequired.IsNotRequested)
            { if ((bAskBin == gclsInfo.eRequired.IsRequired) | ((bAskBin == gclsInfo.eRequired.IsOptional) & tbBin.NotEmpty)) { if (!gmdlChecks.CheckBin(tbBin)) { return false; } } }
            if (bAskSO != gclsInfo.eRequired.IsNotRequested)
            { if ((bAskSO == gclsInfo.eRequired.IsRequired) | ((bAskSO == gclsInfo.eRequired.IsOptional) & tbSO.NotEmpty)) { if (!gmdlChecks.CheckSO(tbSO, false)) { return false; } } }
            if (bAskPO != gclsInfo.eRequired.IsNotRequested)
            { if ((bAskPO == gclsInfo.eRequired.IsRequired) | ((bAskPO == gclsInfo.eRequired.IsOptional) & tbPO.NotEmpty)) { if (!gmdlChecks.CheckPO(tbPO)) { return false; } } }
            if (bAskJob != gclsInfo.eRequired.IsNotRequested)
            { if ((bAskJob == gclsInfo.eRequired.IsRequired) | ((bAskJob == gclsInfo.eRequired.IsOptional) & tbJob.NotEmpty)) { if (!gmdlChecks.CheckJob(tbJob)) { return false; } } }

            // Weight has no required or optional check of its own; its text goes straight through
            // Convert.ToDecimal, which accepts only decimal text.
            if (tbQuantity != null)
            { Post.Weight = Convert.ToDecimal(tbQuantity.Text); }

            if (tbLength != null)
            {
                // Dimensions and user fields follow one pattern. A required field that is empty
                // stops the post, and only non-empty values are sent. Leaving an optional
                // dimension blank therefore sends nothing for it, and dimensions never go into the
                // Clear list.
                if ((bAskLength == gclsInfo.eRequired.IsRequired) & tbLength.Empty)
                {
                    Window.mBoxError("Length is required");
                    return false;
                }

                if (tbLength.NotEmpty)
                { Post.AddExtraXMLIn("Length", tbLength.Text); }
            }

            if (tbWidth != null)
            {
                if ((bAskWidth == gclsInfo.eRequired.IsRequired) & tbWidth.Empty)
                {
                    Window.mBoxError("Width is required");
                    return false;
                }

                if (tbWidth.NotEmpty)
                { Post.AddExtraXMLIn("Width", tbWidth.Text); }
            }

            if (tbHeight != null)
            {
                if ((bAskHeight == gclsInfo.eRequired.IsRequired) & tbHeight.Empty)
                {
                    Window.mBoxError("Height is required");
                    return false;
                }

                if (tbHeight.NotEmpty)
                { Post.AddExtraXMLIn("Height", tbHeight.Text); }
            }

            // The error uses the configured caption, for example "User 1 is required" when no
            // LPMaster1 caption is configured.
            if (tbExtra1 != null)
            {
                if ((bAskUser1 == gclsInfo.eRequired.IsRequired) & tbExtra1.Empty)
                {
                    Window.mBoxError(sUser1 + " is required");
                    return false;
                }

                if (tbExtra1.NotEmpty)
                { Post.AddExtraXMLIn("User1", tbExtra1.Text); }
            }

            if (tbExtra2 != null)
            {
                if ((bAskUser2 == gclsInfo.eRequired.IsRequired) & tbExtra2.Empty)
                {
                    Window.mBoxError(sUser2 + " is required");
                    return false;
                }

                if (tbExtra2.NotEmpty)
                { Post.AddExtraXMLIn("User2", tbExtra2.Text); }
            }

            if (tbExtra3 != null)
            {
                if ((bAskUser3 == gclsInfo.eRequired.IsRequired) & tbExtra3.Empty)
                {
                    Window.mBoxError(sUser3 + " is required");
                    return false;
                }

                if (tbExtra3.NotEmpty)
                { Post.AddExtraXMLIn("User3", tbExtra3.Text); }
            }

            if (tbExtra4 != null)
            {
                if ((bAskUser4 == gclsInfo.eRequired.IsRequired) & tbExtra4.Empty)
                {
                    Window.mBoxError(sUser4 + " is required");
                    return false;
                }

                if (tbExtra4.NotEmpty)
                { Post.AddExtraXMLIn("User4", tbExtra4.Text); }
            }

            if (tbExtra5 != null)
            {
                if ((bAskUser5 == gclsInfo.eRequired.IsRequired) & tbExtra5.Empty)
                {
                    Window.mBoxError(sUser5 + " is required");
                    return false;
                }

                if (tbExtra5.NotEmpty)
                { Post.AddExtraXMLIn("User5", tbExtra5.Text); }
            }

            GlobalInfo.gblMessage.ShowMessage("Updated License Plate");

            // ok to post

            Post.Action = "Update";

            // Builds a comma-separated list, with a trailing comma, of fields the plate had a
            // value for that the user has now emptied. For example, if the plate held an SO and
            // User2 and both boxes were blanked, the list is "SalesOrder,User2,". Only SO, PO, job
            // and the user fields can be listed.
            string sUClear = string.Empty;

            if ((tbSO != null) && !string.IsNullOrEmpty(AskQuery.SalesOrder) && string.IsNullOrEmpty(tbSO.Text))
            { sUClear += "SalesOrder,"; }
            if ((tbPO != null) && !string.IsNullOrEmpty(AskQuery.PurchaseOrder) && string.IsNullOrEmpty(tbPO.Text))
            { sUClear += "PurchaseOrder,"; }
            if ((tbJob != null) && !string.IsNullOrEmpty(AskQuery.Job) && string.IsNullOrEmpty(tbJob.Text))
            { sUClear += "Job,"; }
            if ((tbExtra1 != null) && !string.IsNullOrEmpty(AskQuery.User1) && string.IsNullOrEmpty(tbExtra1.Text))
            { sUClear += "User1,"; }
            if ((tbExtra2 != null) && !string.IsNullOrEmpty(AskQuery.User2) && string.IsNullOrEmpty(tbExtra2.Text))
            { sUClear += "User2,"; }
            if ((tbExtra3 != null) && !string.IsNullOrEmpty(AskQuery.User3) && string.IsNullOrEmpty(tbExtra3.Text))
            { sUClear += "User3,"; }
            if ((tbExtra4 != null) && !string.IsNullOrEmpty(AskQuery.User4) && string.IsNullOrEmpty(tbExtra4.Text))
            { sUClear += "User4,"; }
            if ((tbExtra5 != null) && !string.IsNullOrEmpty(AskQuery.User5) && string.IsNullOrEmpty(tbExtra5.Text))
            { sUClear += "User5,"; }

            // The Clear element is sent only when at least one field was blanked.
            if (!string.IsNullOrEmpty(sUClear))
            { Post.AddExtraXMLIn("Clear", sUClear); }

            if (bSoStkCheck)
            { Post.AddExtraXMLIn("SalesOrderStockCheck", "Yes"); }

            // If mBoxPostError returns true, the method returns before any reprint and without
            // clearing, so the entered values stay on screen.
            Post.PerformLPMaster();

            if (Window.mBoxPostError())
            { return false; }

            // The plate label uses the container from the current AskQuery, which still holds the
            // edited plate at this point.
            if ((cbReprint != null) && cbReprint.Checked)
            {
                Post.LabelCode = AskQuery.Container;
                Post.LabelType = "LICENSE PLATE";
                Post.PerformEDISCL();
            }

            // Must come after the plate reprint. Post.Plate is switched to the parent, and
            // LookupLP on the parent refills AskQuery, so Container now belongs to the parent; the
            // lookup's result is not checked. From here on AskQuery no longer describes the edited
            // plate.
            if ((cbReprintParent != null) && cbReprintParent.Checked)
            {
                Post.Plate = AskQuery.ParentPlate;

                LookupLP(AskQuery.ParentPlate);

                Post.LabelCode = AskQuery.Container;
                Post.LabelType = "LICENSE PLATE";
                Post.PerformEDISCL();
            }

            // A partial clear is used after a successful post; this class empties all its own
            // fields either way, and ClearAll only changes what the base class resets.
            Clear(false);
            
            return true;
        }
    }
}
