/*
 * Shows an inline prompt that asks for a lot for the current item and spans its parent's width. A
 * caller places it in a parent and calls Setup once to lay out the label, text box and buttons.
 * Show then clears the input and focuses it. Accept runs from the Accept button or the Enter key:
 * it rejects empty input, runs gmdlChecks.ValidateLot, may upper-case the result, writes it back,
 * hides the control and raises Accepted. Cancel runs from the Cancel button or Escape: it hides
 * the control and raises Cancelled. Callers read the value through Text.
 */
using System;
using System.Windows.Forms;

namespace SelbeNo
{
	public class gcntlLot : UserControl
	{
	
		/// <summary>
		/// Raised only after Accept has validated the input and hidden the control, so handlers
		/// read the final value from Text.
		/// </summary>
		public delegate void AcceptedEventHandler();
        public event AcceptedEventHandler Accepted;
        public delegate void CancelledEventHandler();
        public event CancelledEventHandler Cancelled;
		private int iYMax;

        public gcntlLot()
        {
            InitializeComponent();
        }

		#region "Windows Form Designer generated code "

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button _btnCancel_0;
        /// <summary>
        /// Assigning a button unhooks Click from the previous instance before hooking the new one,
        /// so the handler never fires twice or stays on a replaced button; btnAccept and txtInput
        /// follow the same pattern.
        /// </summary>
        internal System.Windows.Forms.Button btnCancel
        {
            get { return _btnCancel_0; }
            set
            {
                if (_btnCancel_0 != null)
                {
                    _btnCancel_0.Click -= btnCancel_Click;
                }

                _btnCancel_0 = value;
                if (_btnCancel_0 != null)
                {
                    _btnCancel_0.Click += btnCancel_Click;
                }
            }
        }

        private System.Windows.Forms.Button _btnAccept_0;
        internal System.Windows.Forms.Button btnAccept
        {
            get { return _btnAccept_0; }
            set
            {
                if (_btnAccept_0 != null)
                {
                    _btnAccept_0.Click -= btnAccept_Click;
                }

                _btnAccept_0 = value;
                if (_btnAccept_0 != null)
                {
                    _btnAccept_0.Click += btnAccept_Click;
                }
            }
        }

        private System.Windows.Forms.TextBox _txtInput_0;
        internal System.Windows.Forms.TextBox txtInput
        {
            get { return _txtInput_0; }
            set
            {
                if (_txtInput_0 != null)
                {
                    _txtInput_0.KeyPress -= txtInput_KeyPress;
                }

                _txtInput_0 = value;
                if (_txtInput_0 != null)
                {
                    _txtInput_0.KeyPress += txtInput_KeyPress;
                }
            }
        }

        internal System.Windows.Forms.Label lblMsg;
        //UserControl overrides dispose to clean up the component list.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        //Required by the Windows Form Designer
        //Do not modify the following code using the code editor.
        //You may use the Windows Form Designer.
        [System.Diagnostics.DebuggerStepThrough()]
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
            // 
            // txtInput
            // 
            this.txtInput.Location = new System.Drawing.Point(3, 73);
            this.txtInput.Name = "txtInput";
            this.txtInput.Size = new System.Drawing.Size(142, 20);
            this.txtInput.TabIndex = 5;
            // 
            // lblMsg
            // 
            this.lblMsg.Location = new System.Drawing.Point(5, 28);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(143, 30);
            this.lblMsg.TabIndex = 8;
            this.lblMsg.Text = GlobalInfo.Translation.Translate("Enter Lot") + " :";
            // 
            // gcntlLot
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96.0F, 96.0F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnAccept);
            this.Controls.Add(this.txtInput);
            this.Controls.Add(this.lblMsg);
            this.Name = "gcntlLot";
            this.Size = new System.Drawing.Size(148, 148);
            SelbeNo.Window.ScaleControl(this);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion
		
		/// <summary>
		/// Needs a Parent because it reads the parent's size. It leaves the control hidden, so Show
		/// must follow. Width is the parent client width less 8, which leaves 4 pixels on each
		/// side.
		/// </summary>
		public void Setup()
		{
			Visible = false;
			Width = Convert.ToInt32((Parent.ClientSize.Width) - 8);
			Left = Convert.ToInt32(4);
			Top = (Parent.Height - Height) / 2;
			// Stacks the three child heights plus 25 pixels of spacing; with the designed heights
			// 30, 20 and 21 this gives 96.
			Height = lblMsg.Height + txtInput.Height + btnAccept.Height + 25;
			iYMax = Parent.Height - Height;
			
			lblMsg.Top = Convert.ToInt32(10);
			lblMsg.Left = Convert.ToInt32(3);
			lblMsg.Width = Width - 6;
			lblMsg.Text = GlobalInfo.Translation.Translate("Enter Lot for") + " " + GlobalInfo.Items.Item.ToString();
			lblMsg.Visible = true;
			lblMsg.BringToFront();

			// Puts the text box 5 pixels below the label; with the label at 10 and 30 high, that
			// is 45.
			txtInput.Top = lblMsg.Top + lblMsg.Height + 5;
			txtInput.Left = Convert.ToInt32(3);
			txtInput.Width = Width - 6;
			txtInput.Text = string.Empty;
			txtInput.Visible = true;
			txtInput.BringToFront();
			
			// Both buttons sit 3 pixels above the bottom edge, which is 96 - 21 - 3 = 72 in the
			// example above. Window.HDistribute then sets their horizontal positions.
			btnAccept.Top = Height - btnAccept.Height - 3;
            btnCancel.Top = btnAccept.Top;
			Window.HDistribute(btnAccept, btnCancel);
			
		}
		private string lclMsg = string.Empty;
        /// <summary>
        /// Write-only; the stored copy lets the parameterless Show display the same prompt again.
        /// </summary>
        public string Message
        {
            set
            {
                lclMsg = value;
                lblMsg.Text = value;
            }
        }

        /// <summary>
        /// Hides the inherited UserControl.Text and maps to the text box, so callers read the
        /// entered lot here after Accepted.
        /// </summary>
        public string Text
        {
            get
            {
                return this.txtInput.Text;
            }
            set
            {
                this.txtInput.Text = value;
            }
        }

        public string ToString
        {
            get
            {
                return this.txtInput.Text;
            }
        }

        public void Show()
        {
            this.Show(lclMsg);
        }

        /// <summary>
        /// Clears any earlier entry on every call. Focus is requested after the control becomes
        /// visible, because a hidden control cannot take focus.
        /// </summary>
        public void Show(string Message)
        {
            this.lclMsg = Message;
            this.lblMsg.Text = Message;
            this.txtInput.Text = string.Empty;
            this.BringToFront();
            this.Visible = true;
            this.txtInput.Focus();
        }

        /// <summary>
        /// On empty or invalid input it warns, returns focus to the text box and leaves the control
        /// visible, without raising any event.
        /// </summary>
        public void Accept()
        {
            string lclInput = this.txtInput.Text;
            if (lclInput.Length == 0)
            {
                MessageBox.Show("Lot Required", "Lot Verification", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                this.txtInput.Focus();
                return;
            }

            // ValidateLot takes the input by ref, so the text written back is whatever it leaves
            // there, which may differ from what was typed.
            if (!gmdlChecks.ValidateLot(ref lclInput))
            {
                MessageBox.Show("Invalid Lot", "Lot Verification", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                this.txtInput.Focus();
                return;
            }

            // Upper-casing comes after validation, so the check sees the input as it was entered.
            if (GlobalInfo.Info.GetCaseFlag)
            {
                lclInput = lclInput.ToUpper();
            }
            this.txtInput.Text = lclInput;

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
            this.Accept();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Cancel();
        }

        /// <summary>
        /// Marking Enter or Escape as handled keeps that key from reaching the text box; every
        /// other key passes through.
        /// </summary>
        private void txtInput_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = false;
            if (e.KeyChar == GlobalInfo.Cr)
            {
                e.Handled = true;
                this.Accept();

            }
            else if (e.KeyChar == GlobalInfo.Esc)
            {
                e.Handled = true;
                this.Cancel();
            }
        }

    }
}
