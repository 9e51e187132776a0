/*
 * Checks pallets onto a shipment. Scanning a shipment, or a pallet when no shipment is entered
 * yet, queries it and accepts only the configured statuses. It then lists its pallet marks and
 * posts a "Start" load action. Each pallet scan removes its mark from the list, and PerformPost
 * requires an empty list before posting "End". Depending on the Release setting, it then opens the
 * release questions dialog or releases the shipment directly. Validation handlers return true to
 * mean failure, which is passed back as Cancel.
 */
using System;
using System.Windows.Forms;


namespace SelbeNo
{
    class clsFrmShipmentLoading : SelbeNo.DirectForm
    {
        private SelbeNo.myControls.myTextbox tbShipment;
        private SelbeNo.myControls.myTextbox tbPallet;

        AskQueryClass AskQuery = new AskQueryClass();
        /// <summary>
        /// Last shipment queried successfully; LookupShipment skips the query and the Start posting
        /// when the box still holds it.
        /// </summary>
        string sLastShipment = string.Empty;
        /// <summary>
        /// "Questions" opens the release form after loading ends, "Direct" releases at once; any
        /// other value does neither.
        /// </summary>
        string sRelease = string.Empty;

        /// <summary>
        /// Allowed statuses, matched against Status2 codes "I", "T" and "K" in LookupShipment.
        /// </summary>
        bool bStatusOpen;
        bool bStatusWaiting;
        bool bStatusLoaded;


        public clsFrmShipmentLoading()
            : base(gclsInfo.eProgram.eShipLoading)
        {
            Load += new System.EventHandler(frm_Load);
            Start("ShipmentLoading", "Shipment Loading");
        }


        void frm_Load(System.Object sender, System.EventArgs e)
        {
            if (!StartLoad())
            {
                return;
            }

            bStatusOpen = GlobalInfo.Info.IsYes("StatusOpen", EProgram);
            bStatusWaiting = GlobalInfo.Info.IsYes("StatusWaiting", EProgram);
            bStatusLoaded = GlobalInfo.Info.IsYes("StatusLoaded", EProgram);
            sRelease = GlobalInfo.Info.FindIfExists("Release", EProgram, string.Empty);

            tbShipment = cChain.CreateTB(eFieldType.Shipment, "Shipment", "Shipment:");
            tbPallet = cChain.CreateTB(eFieldType.Unknown, "Pallet", "Pallet:");

            cChain.MoveAfterDirectScan = true;

            AddListBox("Pallets to load :");
            this.Controls.Add(cChain.AddButtons());
            cChain.Validate += new ControlChain.ValidateEventHandler(HandleValidate);

            EndLoad();

            Activated += new System.EventHandler(frm_Activated);
            frm_Activated(sender, e);
        }


        internal override void Clear()
        {
            Clear(true);
        }
        /// <summary>
        /// A partial clear only empties the pallet box, keeping the shipment and its remaining
        /// pallet list; a full clear also re-enables and empties the shipment box.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            base.Clear(ClearAll);

            tbPallet.Clear();
            if (ClearAll)
            {
                tbShipment.Enabled = true;
                sLastShipment = string.Empty;
                tbShipment.Clear();
            }

            cChain.SetFirstFocus(true);
        }


        public override bool PerformPost()
        {
            Post.Clear();

            // The shipment box is disabled after a good lookup, so the check is told to ignore
            // that state and is then switched back.
            gmdlChecks.IgnoreEnabledState = true;
            bool ShipmentOk = gmdlChecks.CheckShipment(tbShipment);
            gmdlChecks.IgnoreEnabledState = false;
            if (!ShipmentOk)
            {
                return false;
            }

            if (!PerformCheck())
            {
                return false;
            }

            GlobalInfo.gblMessage.ShowMessage("Completing shipment load");

            Post.Action = "End";
            Post.PerformEDISLB();
            if (Window.mBoxPostError())
            {
                return false;
            }

            if (sRelease == "Questions")
            {
                My.MyProject.Forms.FrmShipmentRelease.SetShipment(tbShipment.Text);
                My.MyProject.Forms.FrmShipmentRelease.ShowDialog();
            }
            if (sRelease == "Direct")
            {
                GlobalInfo.gblMessage.ShowMessage("Releasing shipment");
                Post.Notation = string.Empty;
                Post.PerformEDISRB();
                if (Window.mBoxPostError())
                {
                    return false;
                }
            }

            Clear(true);

            return true;
        }


        /// <summary>
        /// Processes any pallet still typed in the box, then fails while any mark is left on the
        /// list.
        /// </summary>
        bool PerformCheck()
        {
            CheckPallet();

            if (lbList.Items.Count > 0)
            {
                Window.mBoxError("Not all pallets are loaded!");
                return false;
            }

            return true;
        }


        /// <summary>
        /// Only acts when this form is current; other field names keep the incoming Cancel value.
        /// </summary>
        public void HandleValidate(string Name, ref bool Cancel)
        {
            if (this.Name != gmdlMain.CurrentForm)
            {
                return;
            }

            bool ValidateResult = Cancel;
            switch (Name)
            {
                case "tbShipment" :
                    ValidateResult = HandleShipment();
                    break;
                case "tbPallet" :
                    ValidateResult = HandlePallet();
                    break;
            }
            Cancel = ValidateResult;
        }


        /// <summary>
        /// Text longer than 9 characters is treated as a pallet mark scanned into the shipment box
        /// and handled as a pallet. A valid shipment that looks up cleanly disables the shipment
        /// box; in every case focus ends on the pallet box.
        /// </summary>
        bool HandleShipment()
        {
            bool Result;

            if (tbShipment.Text.Length > 9)
            {
                tbPallet.Text = tbShipment.Text;
                tbShipment.Clear();
                Result = HandlePallet();
            }
            else if (!gmdlChecks.CheckShipment(tbShipment))
            {
                Result = true;
            }
            else
            {
                Result = !LookupShipment();
            }

            if (Result)
            {
                cChain.ForceFocus(tbShipment);
            }
            else
            {
                tbShipment.Enabled = false;
            }
            cChain.ForceFocus(tbPallet);

            return Result;
            
        }


        /// <summary>
        /// With no shipment yet, the pallet text is used to find the shipment first; the pallet is
        /// checked only if that lookup succeeded.
        /// </summary>
        bool HandlePallet()
        {
            bool Result = false;

            if (string.IsNullOrEmpty(tbShipment.Text))
            {
                Result = !LookupShipment();
                cChain.ForceFocus(tbShipment);
            }
            if (!Result)
            {
                Result = CheckPallet();

                cChain.ForceFocus(tbPallet);
            }

            return Result;
        }


        /// <summary>
        /// Marks of up to 9 characters are left-padded with zeros and matched against the 9
        /// characters starting at index 10 of each list entry. For example, "12345" becomes
        /// "000012345", and the last entry with that text there replaces Mark. A mark in the
        /// shipment but not on the list has already been removed, so it is reported as scanned.
        /// </summary>
        bool CheckPallet()
        {
            string Mark = tbPallet.Text.Trim();
            if (string.IsNullOrEmpty(Mark))
            {
                return false;
            }

            if (Mark.Length <= 9)
            {
                Mark = Mark.PadLeft(9, '0');
                foreach (string item in lbList.Items)
                {
                    if (item.Substring(10, 9) == Mark)
                    {
                        Mark = item;
                    }
                }
            }

            if (!OnList(Mark))
            {
                if (AskQuery.ShipmentMarks.IndexOf(Mark) > -1)
                {
                    Window.mBoxError("Already scanned!");
                }
                else
                {
                    Window.mBoxError("Not on shipment!");
                }
                tbPallet.Clear();
                return false;
            }

            if (lbList.Items.Count == 0
                && tbShipment.Text.Trim().Length == 0
                && !cbCreateParent.Checked)
            {
                Window.mBoxError("No Shipment", "Shipment");
                return false;
            }

            lbList.Items.Remove(Mark);

            tbPallet.Clear();

            return true;
        }


        /// <summary>
        /// Queries the shipment with addresses, orders, packs and items excluded. It requires an
        /// allowed status and at least one pallet mark, then loads the marks into the list and
        /// posts the "Start" action; it returns true only when all of these succeed.
        /// </summary>
        bool LookupShipment()
        {
            if (!string.IsNullOrEmpty(tbShipment.Text))
            {
                if (tbShipment.Text == sLastShipment)
                {
                    return true;
                }
            }

            GlobalInfo.gblMessage.ShowMessage("Checking Shipment...");

            AskQuery.IncludeOptions.Add("Addresses", "No");
            AskQuery.IncludeOptions.Add("Orders", "No");
            AskQuery.IncludeOptions.Add("Packs", "No");
            AskQuery.IncludeOptions.Add("Items", "No");

            // When the shipment box is empty the pallet text is queried instead, and the box is
            // then set to the shipment the query returned.
            string sShip = string.IsNullOrEmpty(tbShipment.Text) ? tbPallet.Text : tbShipment.Text;
            if (!AskQuery.ParseShipQuery(sShip))
            {
                if (GlobalInfo.SYSPRO.ErrorExists)
                {
                    Window.mBoxError(GlobalInfo.SYSPRO.ErrorString);
                }
                else
                {
                    Window.mBoxPostError();
                }
                return false;
            }

            bool StatusOk = false;
            if (AskQuery.Status2 == "I" && bStatusOpen)
            {
                StatusOk = true;
            }
            if (AskQuery.Status2 == "T" && bStatusWaiting)
            {
                StatusOk = true;
            }
            if (AskQuery.Status2 == "K" && bStatusLoaded)
            {
                StatusOk = true;
            }
            if (!StatusOk)
            {
                Window.mBoxError("Invalid shipment status : " + AskQuery.Status);
                return false;
            }
            if (AskQuery.ShipmentMarks.Count == 0)
            {
                Window.mBoxError("No pallets found on shipment");
                return false;
            }

            tbShipment.Text = AskQuery.Shipment;
            sLastShipment = tbShipment.Text;
            foreach (string Mark in AskQuery.ShipmentMarks)
            {
                AddToList(Mark);
            }
            // Clears the list selection after the marks are loaded.
            lbList.SelectedIndex = -1;

            GlobalInfo.gblMessage.ShowMessage("Starting load...");
            if (!gmdlChecks.CheckShipment(tbShipment))
            {
                return false;
            }
            Post.Action = "Start";
            Post.PerformEDISLB();
            if (Window.mBoxPostError())
            {
                return false;
            }

            GlobalInfo.gblMessage.HideMessage();

            return true;
        }


    }
}
