/*
 * A bordered panel that asks the operator for a bin for the current item, checks it, and reports
 * the result through the Accepted or Cancelled events. Setup needs a Parent, because it sizes
 * itself from the parent and lays out the label, text box and buttons. Show then clears the input,
 * raises the panel and focuses the box. Enter or the Accept button runs Accept, which checks for
 * empty input and the length limit, may upper-case the text, and consults the bin lookup. Escape
 * or the Cancel button hides the panel and raises Cancelled.
 */
using System;
using System.Windows.Forms;
using System.Linq;

namespace SelbeNo
{

    public class gcntlBin : UserControl
    {

        #region Events

        public event AcceptedEventHandler Accepted;
        public delegate void AcceptedEventHandler();

        public event CancelledEventHandler Cancelled;
        public delegate void CancelledEventHandler();

        #endregion

        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.Button btnCancel;
        internal System.Windows.Forms.Button btnAccept;
        internal System.Windows.Forms.TextBox txtInput;
        internal System.Windows.Forms.Label lblMsg;

        private string lclMsg = string.Empty;
        private int iYMax;

        public gcntlBin()
        {
            InitializeComponent();
        }

        public void Setup()
        {

            Visible = false;

            this.Width = Parent.ClientSize.Width - 8;
            this.Left = 4;

            this.Top = (Parent.Height - this.Height) / 2;

            // Height stacks the label, the text box and the button row, plus 25 pixels of margins;
            // with the designer sizes that is 30 + 20 + 21 + 25 = 96.
            this.Height = lblMsg.Height +  txtInput.Height + btnAccept.Height + 25;

            // The largest Top at which the panel still fits inside the parent's height.
            this.iYMax = Parent.Height - this.Height;

            lblMsg.Top = 10;
            lblMsg.Left = 3;
            lblMsg.Width = this.Width - 6;
            lblMsg.Text = GlobalInfo.Translation.Translate("Enter Bin for") + " " + GlobalInfo.Items.Item.ToString();
            lblMsg.Visible = true;
            lblMsg.BringToFront();
            
            txtInput.Top = lblMsg.Top + lblMsg.Height + 5;
            txtInput.Left = 3;
            txtInput.Width = this.Width - 6;
            txtInput.Text = string.Empty;
            txtInput.Visible = true;
            txtInput.BringToFront();

            // Both buttons sit on one row, 3 pixels above the bottom edge; Window.HDistribute sets
            // their horizontal spacing.
            btnAccept.Top = this.Height - btnAccept.Height - 3;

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
        /// Hides UserControl.Text, so callers read and write the entered bin rather than the
        /// control's caption.
        /// </summary>
        public string Text
        {
            get { return txtInput.Text; }
            set { txtInput.Text = value; }
        }
        public string ToString
        {
            get { return txtInput.Text; }
        }
        /// <summary>
        /// Shows the panel again with the last message set through Message or Show(string).
        /// </summary>
        public void Show()
        {
            Show(lclMsg);
        }
        public void Show(string Message)
        {

            lclMsg = Message;

            lblMsg.Text = Message;
            txtInput.Text = string.Empty;
            
            BringToFront();
            Visible = true;

            // Focus comes after Visible is set, because a hidden control cannot take focus.
            txtInput.Focus();

        }

        public void Accept()
        {

            // Trimming first means input of only spaces counts as empty. The box keeps the
            // untrimmed text unless the case flag rewrites it below.
            string s = txtInput.Text.Trim();

            if (s.Length == 0)
            {
                System.Windows.Forms.MessageBox.Show("Bin Required", "Bin Verification", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                txtInput.Focus();
                return;
            }

            // Only the upper limit is checked. For example, with BinLength 6, "A12" passes and
            // "A123456" is refused.
            if (s.Length > GlobalInfo.Info.BinLength)
            {
                System.Windows.Forms.MessageBox.Show("Invalid Bin", "Bin Verification", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                txtInput.Focus();
                return;
            }

            if (GlobalInfo.Info.GetCaseFlag)
            {
                s = s.ToUpper();
                // The upper-cased value is written back so the Text read by Accepted handlers
                // matches what was checked.
                txtInput.Text = s;
            }

            // The lookup runs only when its table is loaded and bins are enabled; otherwise any
            // non-empty bin within the length limit is accepted.
            if (GlobalInfo.BinLookup.Loaded && GlobalInfo.Info.Bins)
            {
                if (!GlobalInfo.BinLookup.Lookup(s))
                {
                    // Only the Select table lets the operator accept an unknown bin; any other
                    // table refuses it.
                    if (GlobalInfo.Info.BinTable == gclsInfo.eBinTable.Select)
                    {
                        
                        // The question is asked asynchronously. A Yes reply hides the panel and
                        // raises Accepted, and the last delegate returns focus to the input. Until
                        // the operator answers, Accept has already returned and the panel stays
                        // visible.
                        MessageBoxAsync.Show("Unknown Bin - Accept?", "Bin Verification", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, delegate()
                        {
                            Visible = false;
                            if (this.Accepted != null)
                            {
                                this.Accepted();
                            }

                        }, null, delegate()
                        {
                            txtInput.Focus();
                        });
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Unknown Bin", "Verification", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                        txtInput.Focus();
                        
                    }
                    return;
                }
            }

            // The panel is hidden before Accepted is raised, so handlers see it closed and can
            // show other controls.
            Visible = false;
            if (this.Accepted != null)
            {
                this.Accepted();
            }

        }
        public void Cancel()
        {
            Visible = false;
            if (this.Cancelled != null)
            {
                this.Cancelled();
            }
        }

        private void btnAccept_Click(object sender, EventArgs e)
        {
            Accept();
        }
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            Cancel();
        }
        private void txtInput_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Other keys reach the text box normally. Enter and Escape are marked handled so the
            // box does not process them as well.
            e.Handled = false;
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
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        [System.Diagnostics.DebuggerStepThrough]
        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnAccept = new System.Windows.Forms.Button();
            this.txtInput = new System.Windows.Forms.TextBox();
            this.lblMsg = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnCancel.Location = new System.Drawing.Point(83, 100);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(54, 21);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = GlobalInfo.Translation.Translate(R.gcCancel);
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnAccept
            // 
            this.btnAccept.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnAccept.Location = new System.Drawing.Point(12, 100);
            this.btnAccept.Name = "btnAccept";
            this.btnAccept.Size = new System.Drawing.Size(54, 21);
            this.btnAccept.TabIndex = 6;
            this.btnAccept.Text = GlobalInfo.Translation.Translate(R.gcAccept);
            this.btnAccept.UseVisualStyleBackColor = false;
            this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
            // 
            // txtInput
            // 
            this.txtInput.Location = new System.Drawing.Point(3, 73);
            this.txtInput.Name = "txtInput";
            this.txtInput.Size = new System.Drawing.Size(142, 20);
            this.txtInput.TabIndex = 5;
            this.txtInput.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtInput_KeyPress);
            // 
            // lblMsg
            // 
            this.lblMsg.Location = new System.Drawing.Point(5, 28);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(143, 30);
            this.lblMsg.TabIndex = 8;
            this.lblMsg.Text = GlobalInfo.Translation.Translate("Enter Bin") + " :";
            // 
            // gcntlBin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnAccept);
            this.Controls.Add(this.txtInput);
            this.Controls.Add(this.lblMsg);
            this.Name = "gcntlBin";
            this.Size = new System.Drawing.Size(148, 148);
            Window.ScaleControl(this);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
