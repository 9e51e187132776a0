/*
 * Collects lot, serial and bin entries for each component in a clsLSInfo list, scaled by a parent
 * quantity, and records them back into that list. The caller sets LSInfo and ParentQty and calls
 * Initialize; on the first activation NextItem moves to the first component and, for each
 * component, steps through a lot phase for traceable lots, a serial phase and a bin phase as that
 * component needs them. Each phase sets iQty to the component quantity times the parent quantity,
 * and CheckAccept records entries in cList and subtracts them until nothing remains. After the
 * last component the form closes with DialogResult.OK; Cancel or Esc closes it with
 * DialogResult.Cancel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using SelbeNo.myControls;

namespace SelbeNo
{
    class clsFrmLots : DirectForm
    {
        internal Label lblMsg;
        internal Label lblQty;
        private Button withEventsField_btnCancel;
        /// <summary>
        /// The setter moves the Click handler from the old button to the new one, so assigning the
        /// button in InitializeComponent is what wires it to btnCancel_Click; btnAccept works the
        /// same way.
        /// </summary>
        internal Button btnCancel
        {
            get { return withEventsField_btnCancel; }
            set
            {
                if (withEventsField_btnCancel != null)
                {
                    withEventsField_btnCancel.Click -= btnCancel_Click;
                }
                withEventsField_btnCancel = value;
                if (withEventsField_btnCancel != null)
                {
                    withEventsField_btnCancel.Click += btnCancel_Click;
                }
            }
        }
        private Button withEventsField_btnAccept;
        internal Button btnAccept
        {
            get { return withEventsField_btnAccept; }
            set
            {
                if (withEventsField_btnAccept != null)
                {
                    withEventsField_btnAccept.Click -= btnAccept_Click;
                }
                withEventsField_btnAccept = value;
                if (withEventsField_btnAccept != null)
                {
                    withEventsField_btnAccept.Click += btnAccept_Click;
                }
            }
        }
        internal QuantityTextBox tbQty;
        private myTextbox withEventsField_txtInput;
        /// <summary>
        /// The setter wires KeyPress to the current field; frmLots_Load assigns the field through
        /// this property so Enter and Esc are handled.
        /// </summary>
        internal myTextbox tbInput
        {
            get { return withEventsField_txtInput; }
            set
            {
                if (withEventsField_txtInput != null)
                {
                    withEventsField_txtInput.KeyPress -= txtInput_KeyPress;
                }
                withEventsField_txtInput = value;
                if (withEventsField_txtInput != null)
                {
                    withEventsField_txtInput.KeyPress += txtInput_KeyPress;
                }
            }
        }

        clsLSInfo cList;
        /// <summary>
        /// Parent quantity kept non-negative; its sign is held in bNegative.
        /// </summary>
        decimal iParentQty;
        /// <summary>
        /// Quantity still to be covered in the current phase of the current component.
        /// </summary>
        decimal iQty;
        /// <summary>
        /// Index of the current component; Initialize sets it to -1 so the first NextItem lands on
        /// component 0, and without Initialize the first component would be passed over.
        /// </summary>
        int iPtr;

        /// <summary>
        /// The SetFor methods set these so that one is true at a time; NextItem also sets OnSerials
        /// alone to skip a serial phase.
        /// </summary>
        bool OnLots;
        bool OnSerials;
        bool OnBins;

        /// <summary>
        /// Makes frm_Activated start the walk through components only once.
        /// </summary>
        bool frmActive;
        bool bNegative;

        public decimal ParentQty
        {
            set
            {
                // ParentQty = -2 gives iParentQty 2 and bNegative true, so a component needing 3
                // per parent asks for 6 and each entry is recorded as negative.
                iParentQty = Math.Abs(value);       // Save.  Negative Qty means a lot receipt
                bNegative = (value < 0);
            }
        }

        /// <summary>
        /// Resets the pointer and flags so the form can run over a new list.
        /// </summary>
        public void Initialize()
        {
            iPtr = -1;
            OnLots = false;
            OnSerials = false;
            OnBins = false;
            frmActive = false;
        }

        public override bool PerformPost()      // not needed
        {
            return false;
        }

        public clsLSInfo LSInfo
        {
            set { cList = value; }
        }

        private string lclMsg = string.Empty;
        public string Message
        {
            set
            {
                lclMsg = value;
                lblMsg.Text = value;
            }
        }

        public void Accept()
        {
            // A rejected entry puts focus back in the input field so the user can retype or
            // rescan.
            if (!CheckAccept()) { tbInput.Focus(); };
        }

        public bool CheckAccept()
        {
            // Only one phase flag is set, so one message is shown; with none set the message is
            // empty.
            if (tbInput.Empty)
            {
                string sMsg = string.Empty;
                if (OnLots) { sMsg = "Lot number required"; }
                if (OnSerials) { sMsg = "Serial number required"; }
                if (OnBins) { sMsg = "Bin required"; }
                Window.mBoxError(sMsg);
                return false;
            }

            if (OnLots && !gmdlChecks.CheckLot(tbInput)) { return false; }
            if (OnSerials && !gmdlChecks.CheckSerial(tbInput)) { return false; }
            // The bin is checked into a local, not Post.Bin, which holds the caller's own bin
            // (e.g. the bin Job Receipts receives into).
            string sBin = string.Empty;
            if (OnBins && !gmdlChecks.TestBin(tbInput, ref sBin, Post.Warehouse)) { return false; }

            string sTemp = tbInput.Text;
            // With GetCaseFlag set the value is stored upper-case, so "ab12" is recorded as
            // "AB12".
            if (GlobalInfo.Info.GetCaseFlag)
                sTemp = sTemp.ToUpper();

            // The entry may cover less than what remains but not more; with 10 remaining, 12 is
            // rejected.
            decimal iUser = Convert.ToDecimal(tbQty.Text);

            if (iUser > iQty)
            {
                Window.mBoxError("Quantity greater then required!");
                return false;
            }

            decimal iNow = iUser;
            if (bNegative)
                iNow = iNow * -1;       // Make negative.  Should only be called for lot receipts

            // The entry is recorded against the current component of cList under the active phase.
            if (OnLots)
                cList.AddLot(cList.Component, sTemp, iNow);
            // The existence query runs only for receipts (bNegative); if the serial exists the
            // user is asked whether to continue with No preselected, and No clears the input
            // without recording anything.
            if (OnSerials)
            {
                //Check Serial For Existence.
                if (bNegative && SerialExists(sTemp) && System.Windows.Forms.MessageBoxF.Show("Serial Number Already Exists - Continue?", "Serial Check", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Hand, System.Windows.Forms.MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.No)
                {
                    tbInput.Clear();
                    return false;
                }
                cList.AddSerial(cList.Component, sTemp, iNow);
            }
            if (OnBins)
                cList.AddBin(cList.Component, sTemp, iNow);

            // With 10 required and 4 entered, the 4 is recorded, iQty becomes 6 and the same phase
            // is shown again; entering the remaining 6 moves on through NextItem.
            if (iUser == iQty)
            {
                // next
                NextItem();
            }
            else
            {
                iQty -= iUser;
                SetItem();
            }

            return true;
        }

        private void SetForLots()
        {
            OnLots = true; OnSerials = false; OnBins = false;
            // A component quantity of 0.5 per parent with a parent quantity of 4 requires lots for
            // 2 units.
            iQty = cList.Quantity * iParentQty;
            lblMsg.Text = GlobalInfo.Translation.Translate("Enter Lot for") + " " + cList.Component;
            tbInput.Label.Text = GlobalInfo.Translation.Translate("Lot") + " : ";
            SetItem();
        }

        private void SetForSerials()
        {
            OnLots = false; OnSerials = true; OnBins = false;
            iQty = cList.Quantity * iParentQty;
            lblMsg.Text = GlobalInfo.Translation.Translate("Enter Serials for") + " " + cList.Component;
            tbInput.Label.Text = GlobalInfo.Translation.Translate(R.gcSerial) + " : ";
            SetItem();
        }

        private void SetForBins()
        {
            OnLots = false; OnSerials = false; OnBins = true;
            iQty = cList.Quantity * iParentQty;
            lblMsg.Text = GlobalInfo.Translation.Translate("Enter Bins for") + " " + cList.Component;
            tbInput.Label.Text = GlobalInfo.Translation.Translate("Bin") + " : ";
            SetItem();
        }

        private void SetItem()
        {
            // The label formats the remainder with "#.###", so 2.5 shows as 2.5 and 0.5 as .5,
            // while tbQty gets the full remainder with up to 28 decimals and no trailing zeros.
            lblQty.Text = GlobalInfo.Translation.Translate("Quantity required") + " : " + iQty.ToString("#.###") + " " + cList.UOM;
            tbInput.Text = string.Empty;
            // Lots, bins and batch serials may cover any part of the remainder; other serials are
            // fixed at one unit each with the quantity field disabled, so 3 required takes three
            // entries.
            if (OnLots || OnBins || cList.Serials == gclsStockCodes.eSerials.Batch)
            {
                tbQty.Text = iQty.ToString("0.############################");
                tbQty.Enabled = true;
            }
            else
            {
                tbQty.Text = "1";
                tbQty.Enabled = false;
            }
            cChain.ForceFocus(tbInput);
        }

        private void NextItem()
        {
            // Phase order per component is lots, serials, bins; after lots, a component without
            // serials gets OnSerials set alone so the bin check below still runs.
            if (OnLots)      // onlots
            {
                if (cList.Serials == gclsStockCodes.eSerials.None)
                    OnSerials = true; // serials not required so set on and go to next part
                else
                {
                    SetForSerials();
                    return;
                }
            }
            if (OnSerials)
            {
                if (cList.Bins == true)
                {
                    SetForBins();       // bins next
                    return;
                }
            }

            // The next component starts at its first needed phase; a component needing none is
            // passed over by calling NextItem again, once per such component.
            iPtr += 1;
            if (iPtr < cList.Count)     // if more in bom
            {
                // setup and go
                cList.SetTo(iPtr);
                if (cList.Lots == gclsStockCodes.eLots.Traceable)
                {
                    SetForLots();
                    return;
                }
                if (cList.Serials != gclsStockCodes.eSerials.None)
                {
                    SetForSerials();
                    return;
                }
                if (cList.Bins == true)
                {
                    SetForBins();
                    return;
                }
                NextItem();
            }
            else
            {
                // finished.
                DialogResult = DialogResult.OK;
                frmActive = false;
                Close();
            }
        }

        /// <summary>
        /// Entries already recorded in cList are left in place; the caller sees
        /// DialogResult.Cancel.
        /// </summary>
        public void Cancel()
        {
            DialogResult = DialogResult.Cancel;
            frmActive = false;
            Close();
        }

        public clsFrmLots()
            : base(gclsInfo.eProgram.eUnknown)
        {
            Load += new System.EventHandler(frmLots_Load);      // initialize
            InitializeComponent();
            Start("Lots", "Lots");
        }

        private void btnAccept_Click(object sender, System.EventArgs e)
        {
            Accept();
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            Cancel();
        }

        private void txtInput_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = false;

            // Enter accepts and Esc cancels; both are marked handled so the key is not typed into
            // the field.
            if (e.KeyChar == GlobalInfo.Cr)
            {
                e.Handled = true;
                Accept();
            }
            if (e.KeyChar == GlobalInfo.Esc)
            {
                e.Handled = true;
                Cancel();
            }
        }

        private void frmLots_Load(object sender, System.EventArgs e)
        {
            if (!StartLoad()) { return; }

            // lblMsg spans the client width at the top, and lblQty, the field panel and the
            // buttons are each placed below the previous control.
            lblMsg.Left = 0;
            lblMsg.Width = ClientSize.Width;
            lblMsg.Font = cChain.SizedFont(lblMsg);
            lblMsg.TextAlign = ContentAlignment.TopCenter;
            Window.Top(lblMsg);

            lblQty.Left = lblMsg.Left;
            lblQty.Width = lblMsg.Width;
            lblQty.Font = lblMsg.Font;
            lblQty.TextAlign = ContentAlignment.TopCenter;
            lblQty.Top = Window.Below(lblMsg);

            tbInput = cChain.CreateTB(eFieldType.Other, "tbInput", "");
            tbQty = cChain.CreateQty();

            cChain.MainPanel.Top = Window.Below(lblQty);

            cChain.DistributePanels();
            // The panel height is 100 scaled by the display factor, so a factor of 1.5 gives 150.
            cChain.MainPanel.Height = (int)(100.0F * GlobalInfo.gblDisplayFactor.Height);

            btnAccept.Top = Window.Below(cChain.MainPanel);
            btnCancel.Top = btnAccept.Top;

            Window.HDistribute(btnAccept, btnCancel);

            gmdlMenus.AddQueries(this);
            gmdlMenus.AddModules(this);
            gmdlMenus.AddHelp(this);

            imgSignal = NetworkStatus.CreateImage();    // networkstatus to form
            this.Controls.Add(imgSignal);

            Activated += new System.EventHandler(frm_Activated);
            frm_Activated(sender, e);
        }

        internal override void frm_Activated(object sender, EventArgs e)
        {
            base.frm_Activated(sender, e);
            // Later activations skip NextItem, so regaining focus, for example after a message box
            // closes, does not move on to the next phase.
            if (!frmActive) { NextItem(); }
            frmActive = true;
        }

        // Handle Scans

        internal override void ProcessInput(string sInput)
        {
            // A scan only fills the input field; recording it still needs Accept or Enter.
            tbInput.Text = sInput;
        }

        /// <summary>
        /// Sends an INVQSE serial query through GlobalInfo.SYSPRO.Query and judges the reply only
        /// by its length.
        /// </summary>
        private bool SerialExists(string Serial)
        {
            string Query = string.Empty;

            msg.Message = "Checking Serial";
            msg.Show();

            System.Text.StringBuilder XMLOutput = new System.Text.StringBuilder();
            XMLOutput.Append("<Query xmlns:xsd=\"http://www.w3.org/2001/XMLSchema-instance\" xsd:noNamespaceSchemaLocation=\"INVQSE.XSD\">");
            XMLOutput.Append("<Option>");
            XMLOutput.Append("<Sequence>S</Sequence>");
            XMLOutput.Append("<IncludeTransactions>N</IncludeTransactions>");
            XMLOutput.Append("<IncludeZeroQtyOnHand>Y</IncludeZeroQtyOnHand>");
            XMLOutput.Append("<IncludeOnlyUnitsInService>N</IncludeOnlyUnitsInService>");
            XMLOutput.Append("<IncludeOnlyUnitsOnLoan>N</IncludeOnlyUnitsOnLoan>");
            XMLOutput.Append("<IncludeOnlyUnitsAtDepot>N</IncludeOnlyUnitsAtDepot>");
            XMLOutput.Append("<XslStylesheet/>");
            XMLOutput.Append("</Option>");
            XMLOutput.Append("<Filter>");
            // SecurityElement.Escape replaces XML special characters, so a serial containing & or
            // a quote stays inside the attribute value.
            XMLOutput.Append("<SerialNumber FilterType=\"L\" FilterValue=\"" + System.Security.SecurityElement.Escape(Serial) + "\"/>");
            XMLOutput.Append("<StockCode FilterType=\"A\" FilterValue=\" \"/>");
            XMLOutput.Append("<Warehouse FilterType=\"A\" FilterValue=\" \"/>");
            XMLOutput.Append("<Location FilterType=\"A\" FilterValue=\" \"/>");
            XMLOutput.Append("<ExpiryDate FilterType=\"A\" FilterValue=\" \"/>");
            XMLOutput.Append("<ScrapDate FilterType=\"A\" FilterValue=\" \"/>");
            XMLOutput.Append("<DateCreated FilterType=\"A\" FilterValue=\" \"/>");
            XMLOutput.Append("<Customer FilterType=\"A\" FilterValue=\" \"/>");
            XMLOutput.Append("<EntryDate FilterType=\"A\" FilterValue=\" \"/>");
            XMLOutput.Append("</Filter>");
            XMLOutput.Append("</Query>");
            Query = GlobalInfo.SYSPRO.Query("INVQSE", XMLOutput.ToString());

            msg.Hide();

            if (Query.Length < 300)
            {
                return false;   // serial doesn't exist since very little information was returned
            }
            return true;
        }

        /// <summary>
        /// The buttons are assigned through their properties so their Click handlers are wired;
        /// most positions set here are replaced in frmLots_Load, and Window.ScaleForm adjusts the
        /// form for the display.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnAccept = new System.Windows.Forms.Button();
            this.lblMsg = new System.Windows.Forms.Label();
            this.lblQty = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //btnCancel
            this.btnCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnCancel.Location = new System.Drawing.Point(126, 177);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(54, 21);
            this.btnCancel.TabIndex = 11;
            this.btnCancel.Text = GlobalInfo.Translation.Translate(R.gcCancel);
            this.btnCancel.UseVisualStyleBackColor = false;

            this.btnAccept.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnAccept.Location = new System.Drawing.Point(37, 177);
            this.btnAccept.Name = "btnAccept";
            this.btnAccept.Size = new System.Drawing.Size(54, 21);
            this.btnAccept.TabIndex = 10;
            this.btnAccept.Text = GlobalInfo.Translation.Translate(R.gcAccept);
            this.btnAccept.UseVisualStyleBackColor = false;

            this.lblMsg.Location = new System.Drawing.Point(49, 71);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(143, 24);
            this.lblMsg.TabIndex = 12;
            this.lblMsg.BackColor = Color.Transparent;

            this.lblQty.Location = new System.Drawing.Point(49, 71);
            this.lblQty.Name = "lblQty";
            this.lblQty.Size = new System.Drawing.Size(143, 24);
            this.lblQty.TabIndex = 13;
            this.lblQty.Text = GlobalInfo.Translation.Translate(R.gcQuantity) + " :";
            this.lblQty.BackColor = Color.Transparent;

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 242);
            this.Controls.Add(this.lblQty);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnAccept);
            this.Controls.Add(this.lblMsg);
            Window.ScaleForm(this);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
