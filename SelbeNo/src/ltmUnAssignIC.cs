/*
 * Runs a two-step screen for unassigning an IC number. A nine-digit IC, typed with Enter or
 * scanned, is checked by SetInfo and sent to ltm.UnassignIC with "no", and a successful reply is
 * shown as the serial number. The Post button sends the same IC with "yes" and clears the screen
 * on success. Both steps report through DisplayError and the Last Message box. ltm, msg and cChain
 * are created in the Load handler, which also hooks Activated.
 */
using System;
using System.Windows.Forms;

namespace SelbeNo
{
    public partial class ltmUnAssignIC : FormBase
    {
        /// <summary>
        /// Message panel bound to GlobalInfo.gblMessage on activation; it must exist before
        /// frmActivated runs.
        /// </summary>
        private gcntlMsg msg;
        private bool frmLoaded = false;
        private ControlChain withEventsField_cChain;
        /// <summary>
        /// The setter moves the HandleCR subscription from the old chain to the new one.
        /// </summary>
        private ControlChain cChain
        {
            get{ return withEventsField_cChain; }
            set
            {
            if (withEventsField_cChain != null) {
            withEventsField_cChain.CREvent -= HandleCR;
            }
            withEventsField_cChain = value;
            if (withEventsField_cChain != null) {
            withEventsField_cChain.CREvent += HandleCR;
            }
            }
        }

        private ltmCls ltm;

        private delegate void CallPost();
        private delegate string XMLString();

        /// <summary>
        /// IC number set by SetInfo and read by both UnassignIC calls, so each step runs SetInfo
        /// first.
        /// </summary>
        private string sIC;

        private void Clear()
        {
            tbUnAssignIC.Text = string.Empty;
            tbSerial.Text = string.Empty;
            tbMsg.Text = string.Empty;

            tbUnAssignIC.Focus();
        }

        /// <summary>
        /// Shows ErrorString when ReturnMessage is empty, otherwise ReturnMessage.
        /// </summary>
        private void DisplayError()
        {
            if (ltm.ReturnMessage.Length == 0)
            {
                Window.mBoxError(ltm.ErrorString);
            }
            else
            {
                Window.mBoxError(ltm.ReturnMessage);
            }
        }

        /// <summary>
        /// Accepts only nine characters that parse as an integer and print back the same when
        /// zero-padded to nine digits. For example "000123456" parses to 123456, pads back to
        /// "000123456" and passes. "+12345678" parses to 12345678, pads to "012345678" and fails.
        /// </summary>
        private bool SetInfo()
        {
            
            sIC = tbUnAssignIC.Text.Trim();

            if (sIC.Length != 9)
            {
                Window.mBoxError("Invalid Length for IC#");
                tbUnAssignIC.Focus();
                return false;
            }

            long ICn = 0;

            try
            {
                // Any nine-digit value fits in Int32, so a failure here means the text is not
                // numeric.
                ICn = Convert.ToInt32(sIC);
            }
            catch
            {
                Window.mBoxError("Invalid IC #");
                tbUnAssignIC.Focus();
                return false;
            }

            if (ICn.ToString().PadLeft(9, '0') != sIC)
            {
                Window.mBoxError("Invalid IC#");
                tbUnAssignIC.Focus();
                return false;
            }


            return true;
        }

        /// <summary>
        /// The first step sends "no" and shows the reply's ReturnMessage as the serial. On success
        /// focus moves to Post as the next action.
        /// </summary>
        private void GetSerial()
        {
            if (!SetInfo())
            {
                return;
            }

            tbMsg.Text = string.Empty;
            GlobalInfo.gblMessage.ShowMessage("Retrieving Serial #");
            var result = ltm.UnassignIC(sIC, "no",GlobalInfo.Info.Employee, "test");
            GlobalInfo.gblMessage.HideMessage();

            if (result)
            {
                tbSerial.Text = ltm.ReturnMessage;
                btnPost.Focus();
            }
            else
            {
                // On failure the serial is cleared, and the reply also stays in the Last Message
                // box after the error dialog.
                tbSerial.Text = string.Empty;
                DisplayError();
                tbMsg.Text = ltm.ReturnMessage;
                tbUnAssignIC.Focus();
            }
        }

        /// <summary>
        /// The second step sends "yes". It does not read tbSerial, so it depends only on the IC
        /// text passing SetInfo.
        /// </summary>
        private void btnPost_Click(object sender, EventArgs e)
        {
            if (!SetInfo())
            {
                return;
            }

            tbMsg.Text = string.Empty;
            GlobalInfo.gblMessage.ShowMessage("Posting...");
            var result = ltm.UnassignIC(sIC, "yes",GlobalInfo.Info.Employee, "test");
            GlobalInfo.gblMessage.HideMessage();

            if (result)
            {
                Clear();
            }
            else
            {
                DisplayError();
            }

            // Set after Clear, so the reply stays visible on success as well as on failure.
            tbMsg.Text = ltm.ReturnMessage;
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            Clear();
        }

        /// <summary>
        /// Rebinds the message panel and signal image each time. CurrentForm is updated only when
        /// it names another form, and nothing is cleared here.
        /// </summary>
        private void frmActivated(object sender, System.EventArgs e)
        {
            GlobalInfo.gblMessage.Msg = msg;
            NetworkStatus.Image = imgSignal;

            if (gmdlMain.CurrentForm == this.Name)
            {
                return;
            }

            gmdlMain.CurrentForm = this.Name;
        }

        private void frmDeactivate(object sender, EventArgs e)
        {
            NetworkStatus.Image = null;
        }

        private void frmLoad(object sender, EventArgs e)
        {
            if (frmLoaded)
            {
                return;
            }

            frmLoaded = true;
            Window.GlobalFormSetup(this);

            msg = new gcntlMsg();
            msg.Visible = false;
            Controls.Add(msg);
            msg.Setup();

            ltm = new ltmCls();

            cChain = new ControlChain(this);
            cChain.AddTB(tbUnAssignIC, eFieldType.Other);
            cChain.AddBTN(btnPost);
            cChain.AddBTN(btnReset);
            cChain.AddBTN(btnExit);

            Clear();

            // Activated is hooked only after msg exists, so frmActivated never binds a null panel.
            // The direct call makes the binding for this first showing.
            Activated+=frmActivated;
            frmActivated(sender, e);
        }

        /// <summary>
        /// Enter in the IC box runs the serial lookup and keeps focus where GetSerial put it.
        /// </summary>
        private void HandleCR(object sender, ref bool MoveFocus)
        {
            if (((Control)sender).Name == "tbUnAssignIC")
            {
                GetSerial();
                MoveFocus = false;
            }
        }

        /// <summary>
        /// A scan fills the current text box and moves focus on. A scan into the IC box then runs
        /// the lookup, which sets focus itself. A scan while a button has focus is refused.
        /// </summary>
        internal override void ProcessInput(string sInput)
        {
            if (cChain.IsTextBox)
            {
                // The name is read before focus moves, in case moving focus changes the chain's
                // current control, so the check matches the box that took the scan.
                var sName = cChain.Name;
                cChain.Text = sInput;
                cChain.After().Focus();
                if (sName == "tbUnAssignIC")
                {
                    GetSerial();
                }
            }
            else
            {
                Window.mBoxError("Invalid Scan");
            }
        }

        private void cMenuScanEntry_Click(object sender, EventArgs e)
        {
            string sScan = null;

            // Empty input is ignored. Whitespace-only input reaches ProcessInput as an empty
            // string and fails SetInfo's length check if the IC box is current.
            sScan = My.MyProject.Forms.InputForm.GetInput("Enter Scan");
            if (sScan.Length > 0)
            {
                ProcessInput(sScan.Trim());
            }
        }

        /// <summary>
        /// Clears the screen; the button's OK DialogResult also closes the form when it is shown as
        /// a dialog.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e)
        {
            Clear();
        }

        /// <summary>
        /// Activated is not hooked here; frmLoad hooks it.
        /// </summary>
        public ltmUnAssignIC() : base(GlobalInfo.gblProgram)
        {
            Load += frmLoad;
            Deactivate += frmDeactivate;
            InitializeComponent();
        }
    }
}
