/*
 * Collects a serial number for the current item in an overlay panel sized to its parent,
 * normalizes it, and reports the result through Accepted or Cancelled. Setup lays the panel out
 * and needs Parent to be set. Show resets the input and reveals the panel. Accept validates and
 * rewrites the text before raising Accepted, so handlers read the final value from Text. Enter and
 * Escape in the box map to Accept and Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SelbeNo
{
    public class gcntlSerial : System.Windows.Forms.UserControl
    {
        public delegate void AcceptedEventHandler();

        public delegate void CancelledEventHandler();

        public event AcceptedEventHandler Accepted;
        public event CancelledEventHandler Cancelled;


        /// <summary>
        /// Last message shown; the parameterless Show reuses it and the Message setter replaces it.
        /// </summary>
        private string lclMsg = string.Empty;
        private int iYMax;

        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.Button btnCancel;
        internal System.Windows.Forms.Button btnAccept;
        internal System.Windows.Forms.TextBox txtInput;
        internal System.Windows.Forms.Label lblMsg;

        public gcntlSerial()
        {
            InitializeComponent();
        }

        public void Setup()
        {
            Visible = false;
            {
                var withBlock = this;
                withBlock.Width = Parent.ClientSize.Width - 8;
                withBlock.Left = 4;
                withBlock.Top = (Parent.Height - Height) / 2;
                // Fits the label, text box and button row stacked, plus 25 pixels of margin.
                withBlock.Height = lblMsg.Height + txtInput.Height + btnAccept.Height + 25;
                iYMax = Parent.Height - Height;
            }

            lblMsg.Top = 10;
            lblMsg.Left = 3;
            lblMsg.Width = Width - 6;
            // Names the current item, replacing any earlier Message text on the label until Show
            // is called.
            lblMsg.Text = GlobalInfo.Translation.Translate("Enter Serial for") + " " + GlobalInfo.Items.Item.ToString();

            lblMsg.Visible = true;
            lblMsg.BringToFront();
            
            txtInput.Top = lblMsg.Top + lblMsg.Height + 5;
            txtInput.Left = 3;
            txtInput.Width = Width - 6;
            txtInput.Text = string.Empty;
            txtInput.Visible = true;
            txtInput.BringToFront();

            // Both buttons share one row, 3 pixels above the bottom edge.
            btnAccept.Top = Height - btnAccept.Height - 3;
            btnCancel.Top = btnAccept.Top;
            Window.HDistribute(btnAccept, btnCancel);
        }

        public string Message
        {
            set
            {
                lclMsg = value;
                lblMsg.Text = value;
            }
        }

        /// <summary>
        /// Reads and writes the input box rather than the control caption; after Accept it holds
        /// the normalized serial.
        /// </summary>
        public string Text
        {
            get
            {
                return txtInput.Text;
            }
            set
            {
                txtInput.Text = value;
            }
        }

        public string ToString
        {
            get
            {
                return txtInput.Text;
            }
        }

        public void Show()
            => Show(lclMsg);

        public void Show(string Message)
        {
            lclMsg = Message;
            lblMsg.Text = Message;
            // The box is cleared on every Show, so a previous entry never carries over.
            txtInput.Text = string.Empty;
            BringToFront();
            Visible = true;
            txtInput.Focus();
        }

        public void Accept()
        {
            string lclInput = txtInput.Text;
            // Empty input and input over 20 characters stop with a warning and leave the panel
            // visible with focus in the box; no event is raised.
            if (lclInput.Length == 0)
            {
                MessageBox.Show("Serial Required", "Serial Verification", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                txtInput.Focus();
                return;
            }

            if (lclInput.Length > 20)
            {
                MessageBox.Show("Invalid Serial Number", "Serial Verification", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                txtInput.Focus();
                return;
            }

            // Case folding runs before padding.
            if (GlobalInfo.Info.GetCaseFlag)
                lclInput = lclInput.ToUpper();

            // Numeric keys are left-padded with zeros to 15 characters, e.g. "123" becomes
            // "000000000000123". Input of 16 to 20 characters is left as is, since PadLeft never
            // truncates.
            if (GlobalInfo.Info.SerialKey.Key == gclsInfo.eKey.Numeric)
                lclInput = lclInput.PadLeft(15, '0');

            // Written back before hiding and raising Accepted, so subscribers see the normalized
            // value through Text.
            txtInput.Text = lclInput;
            Visible = false;
            if (Accepted != null)
                Accepted();
        }

        public void Cancel()
        {
            Visible = false;
            if (Cancelled != null)
                Cancelled();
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
            // Marking the key handled keeps the Enter or Escape character out of the text box.
            if (e.KeyChar == GlobalInfo.Cr)
            {
                e.Handled = true;
                Accept();
            }
            else if (e.KeyChar == GlobalInfo.Esc)
            {
                e.Handled = true;
                Cancel();
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        [System.Diagnostics.DebuggerStepThrough]
        private void InitializeComponent()
        {
            btnCancel = new System.Windows.Forms.Button();
            btnAccept = new System.Windows.Forms.Button();
            txtInput = new System.Windows.Forms.TextBox();
            lblMsg = new System.Windows.Forms.Label();
            SuspendLayout();
            //
            //btnCancel
            //
            btnCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
            btnCancel.Location = new System.Drawing.Point(83, 100);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(54, 21);
            btnCancel.TabIndex = 7;
            btnCancel.Text = GlobalInfo.Translation.Translate(R.gcCancel);
            btnCancel.UseVisualStyleBackColor = false;
            btnCancel.Click += btnCancel_Click;
            //
            //btnAccept
            //
            btnAccept.BackColor = System.Drawing.SystemColors.ButtonFace;
            btnAccept.Location = new System.Drawing.Point(12, 100);
            btnAccept.Name = "btnAccept";
            btnAccept.Size = new System.Drawing.Size(54, 21);
            btnAccept.TabIndex = 6;
            btnAccept.Text = GlobalInfo.Translation.Translate(R.gcAccept);
            btnAccept.UseVisualStyleBackColor = false;
            btnAccept.Click += btnAccept_Click;
            //
            //txtInput
            //
            txtInput.Location = new System.Drawing.Point(3, 73);
            txtInput.Name = "txtInput";
            txtInput.Size = new System.Drawing.Size(142, 20);
            txtInput.TabIndex = 5;
            txtInput.KeyPress += txtInput_KeyPress;
            //
            //lblMsg
            //
            lblMsg.Location = new System.Drawing.Point(5, 28);
            lblMsg.Name = "lblMsg";
            lblMsg.Size = new System.Drawing.Size(143, 30);
            lblMsg.TabIndex = 8;
            lblMsg.Text = GlobalInfo.Translation.Translate("Enter Serial") + " :";
            //
            //gcntlSerial
            //
            AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            BackColor = System.Drawing.SystemColors.Window;
            BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            Controls.Add(btnCancel);
            Controls.Add(btnAccept);
            Controls.Add(txtInput);
            Controls.Add(lblMsg);
            Name = "gcntlSerial";
            Size = new System.Drawing.Size(148, 148);
            Window.ScaleControl(this);
            ResumeLayout(false);
            PerformLayout();
        }
    }

}
