/*
 * An ID entry panel that pairs a text box with a numeric keypad control created on demand. Setup
 * must run once before Show. Show dereferences the keypad, resets it to zero with leading zeros
 * and a nine-digit maximum, fills the parent's client area and focuses the text box. Key presses
 * in the text box are routed to the keypad, whose Changed event writes its value back into the
 * text box, and the keypad's Accepted and Cancelled events are raised again from this control.
 */
using System;
using System.Windows.Forms;

namespace SelbeNo
{
	public class gcntlID : UserControl
	{
		
		//UserControl overrides dispose to clean up the component list.
		[global::System.Diagnostics.DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Raised when the keypad accepts, for example after Enter is pressed in the text box.
		/// </summary>
		public event gcntlID.AcceptedEventHandler Accepted;

		public delegate void AcceptedEventHandler();

		public event gcntlID.CancelledEventHandler Cancelled;

		public delegate void CancelledEventHandler();

		gcntlNumbers withEventsField_cntlNumbers;
		/// <summary>
		/// Setting this moves the four handlers from the old keypad to the new one, so a replaced
		/// keypad no longer raises events into this control.
		/// </summary>
		private gcntlNumbers cntlNumbers {
			get { return withEventsField_cntlNumbers; }
			set {
				if (withEventsField_cntlNumbers != null) {
					withEventsField_cntlNumbers.Accepted -= cntlNumbers_Accepted;
					withEventsField_cntlNumbers.Cancelled -= cntlNumbers_Cancelled;
					withEventsField_cntlNumbers.Changed -= cntlNumbers_Changed;
					withEventsField_cntlNumbers.OverMaximum -= cntlNumbers_OverMaximum;
				}
				withEventsField_cntlNumbers = value;
				if (withEventsField_cntlNumbers != null) {
					withEventsField_cntlNumbers.Accepted += cntlNumbers_Accepted;
					withEventsField_cntlNumbers.Cancelled += cntlNumbers_Cancelled;
					withEventsField_cntlNumbers.Changed += cntlNumbers_Changed;
					withEventsField_cntlNumbers.OverMaximum += cntlNumbers_OverMaximum;
				}
			}
		}

		/// <summary>
		/// Guards Setup so that only one keypad is created and added.
		/// </summary>
		private bool bNumbers;
		
		//Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;

		public gcntlID()
		{
			InitializeComponent();
		}
		
		private void cntlNumbers_Accepted()
		{
			if ((Accepted != null)) {
				Accepted();
			}
		}
		
		
		private void cntlNumbers_Cancelled()
		{
			if ((Cancelled != null)) {
				Cancelled();
			}
		}
		private void cntlNumbers_Changed()
		{
			// Mirrors the keypad value and puts the caret after the last character.
			txtRecall.Text = cntlNumbers.ToString;
			txtRecall.SelectionStart = txtRecall.Text.Length;
		}
		
		/// <summary>
		/// Reads and writes the text box's text, not the control's own Text.
		/// </summary>
		public override string Text {
			get { return txtRecall.Text; }
			set { txtRecall.Text = value; }
		}
		
		public void Show()
		{
			
			txtRecall.Text = string.Empty;
			
			cntlNumbers.Value = 0;
			cntlNumbers.Reset();
			cntlNumbers.LeadingZeros = true;
			// Nine nines, the largest nine-digit value, matching the OverMaximum message.
			cntlNumbers.Maximum = 999999999;
			
			this.BringToFront();
			// Needs a parent; the panel is sized to cover its whole client area.
			this.Size = this.Parent.ClientSize;
			this.Visible = true;
			
			txtRecall.Focus();
		}
		
		
		public void Setup()
		{
			if (!bNumbers) {
				bNumbers = true;
				cntlNumbers = new gcntlNumbers();
				
				this.Controls.Add(cntlNumbers);
				
				// The keypad sits 10 pixels above the bottom edge and is centered horizontally.
				cntlNumbers.Top = this.Height - cntlNumbers.Height - 10;
				cntlNumbers.Left = (this.Width - cntlNumbers.Width) / 2;
				
				cntlNumbers.BringToFront();
				cntlNumbers.Value = 0;
			}
		}
		
		private void txtRecall_KeyPress(System.Object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// A digit passes its value, for example '7' - '0' = 7; Enter accepts and Backspace
			// deletes through the keypad. Handled is set for every key, so the text box never
			// edits its own text.
			if ("0123456789".IndexOf(e.KeyChar) != -1) {
				cntlNumbers.ProcessNumber(e.KeyChar - '0');
			} else if (e.KeyChar == '\r' || e.KeyChar == '\n') {
				cntlNumbers.Accept();
			} else if (e.KeyChar == '\b') {
				cntlNumbers.Backspace();
			}
			e.Handled = true;
			//eat everything else
		}
		
		private void cntlNumbers_OverMaximum()
		{
			
			MessageBox.Show("Entry can not be larger the 9 digits", "ID Number", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
			return;
		}
		
		
		//Required by the Windows Form Designer
		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
            this.lblHeader = new System.Windows.Forms.Label();
            this.txtRecall = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblHeader
            // 
            this.lblHeader.Location = new System.Drawing.Point(27, 25);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(145, 20);
            this.lblHeader.TabIndex = 2;
            this.lblHeader.Text = GlobalInfo.Translation.Translate("Enter ID to Recall") + " :";
            // 
            // txtRecall
            // 
            this.txtRecall.Location = new System.Drawing.Point(37, 60);
            this.txtRecall.Name = "txtRecall";
            this.txtRecall.Size = new System.Drawing.Size(168, 20);
            this.txtRecall.TabIndex = 1;
            this.txtRecall.BorderStyle = BorderStyle.FixedSingle;
            // 
            // gcntlID
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.txtRecall);
            this.Controls.Add(this.lblHeader);
            this.Name = "gcntlID";
            this.Size = new System.Drawing.Size(240, 268);
            Window.ScaleControl(this);
            this.ResumeLayout(false);
            this.PerformLayout();

		}


        internal System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.TextBox withEventsField_txtRecall;
        internal System.Windows.Forms.TextBox txtRecall {
            get { return withEventsField_txtRecall; }
            set {
                if (withEventsField_txtRecall != null) {
                    withEventsField_txtRecall.KeyPress -= txtRecall_KeyPress;
                }
                withEventsField_txtRecall = value;
                if (withEventsField_txtRecall != null) {
                    withEventsField_txtRecall.KeyPress += txtRecall_KeyPress;
                }
            }
        }
    }
}
