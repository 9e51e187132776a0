/*
 * Prompts for a single line of text with a label, a text box and Accept/Cancel buttons, centred
 * across its parent. Show fills in the message and default text, makes the control visible,
 * focuses the box and disables Cancel when input is Required. Accept trims the text and uppercases
 * it when GlobalInfo.Info.GetCaseFlag is set. It refuses empty input while Required, and otherwise
 * clears Required and Active and raises Accepted. Cancel refuses while Required, and otherwise
 * hides the control and raises Cancelled. Enter and Esc in the box route to Accept and Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows;

namespace SelbeNo {
	public class gcntlInput: System.Windows.Forms.UserControl
	{
    private string lclMsg = String.Empty;
		/// <summary>
		/// One-shot flag: a successful Accept sets it back to false and nothing else shown sets it,
		/// so callers must set it before each Show that needs it.
		/// </summary>
		public bool Required;

		private int iYMax;
		private int iY;

		/// <summary>
		/// True from Show until an Accept succeeds or a Cancel goes through. A refused Accept or
		/// Cancel leaves it true.
		/// </summary>
		public bool Active;
    public delegate void AcceptedEventHandler();
    public event AcceptedEventHandler Accepted;

    public delegate void CancelledEventHandler();
    public event CancelledEventHandler Cancelled;

		/// <summary>
		/// Requires a parent. Width and left margin scale with the display factor: a factor of 1.5
		/// gives a 6 px left margin and a width 12 px narrower than the parent.
		/// </summary>
		public void Setup()
		{
			this.Visible = false;
			this.Top = (this.Parent.Height - this.Height) / 2;
			this.Width = Parent.ClientSize.Width - (int) (8 * GlobalInfo.gblDisplayFactor.Width);
			this.Left = (int) (4 * GlobalInfo.gblDisplayFactor.Width);
			// Height is label + text box + button + 25 px of gaps, so it follows the child sizes
			// after scaling.
			this.Height = this.lblMsg.Height + txtInput.Height + this.btnAccept.Height + 25;
			this.iYMax = this.Parent.Height - this.Height;

			this.lblMsg.Top = 10;
			this.lblMsg.Left = 3;
			this.lblMsg.Width = this.Width - 6;
			this.lblMsg.Text = String.Empty;
			this.lblMsg.Visible = true;
			this.lblMsg.BringToFront();

			this.txtInput.Top = this.lblMsg.Top + this.lblMsg.Height + 5;
			this.txtInput.Left = 3;
			this.txtInput.Width = this.Width - 6;
			this.txtInput.Text = string.Empty;
			this.txtInput.Visible = true;
			this.txtInput.BringToFront();

			// Both buttons share the bottom row, and HDistribute then spreads them across it.
			this.btnAccept.Top = this.Height - this.btnAccept.Height - 3;
			this.btnCancel.Top = this.btnAccept.Top;
			Window.HDistribute(this.btnAccept, this.btnCancel);
		}

		public string Message
		{
			set
			{
				lclMsg = value;
				this.lblMsg.Text = value;
			}
		}

		/// <summary>
		/// Redirects Text to the text box instead of the control's own caption.
		/// </summary>
		public string Text
		{
			get { return this.txtInput.Text; }
			set { this.txtInput.Text = value; }
		}

		/// <summary>
		/// A property, not an override of object.ToString; it returns the same text as Text.
		/// </summary>
		public string ToString {
			get { return this.txtInput.Text; }
		}

		public void Show ()
		{
			Show(lclMsg, string.Empty);
		}
		public void Show (string Message)
		{
      Show(Message, string.Empty);
		}
		/// <summary>
		/// DefaultText replaces whatever the box held before, so each prompt starts from the given
		/// default.
		/// </summary>
		public void Show (string Message, string DefaultText)
		{
			this.Active = true;
			lclMsg = Message;
			this.lblMsg.Text = Message;
			this.txtInput.Text = DefaultText;
			this.BringToFront();

			this.Visible = true;

			// While input is required only Accept stays enabled; Esc is handled in Cancel.
			this.btnCancel.Enabled = !Required;

			this.txtInput.Focus();
		}

    /// <summary>
    /// Runs a value supplied in code through the same trimming, case and required checks as typed
    /// input.
    /// </summary>
    public void Accept(string Value)
    {
      this.txtInput.Text = Value;
      Accept();
    }

		/// <summary>
		/// Hides first and shows again only on refusal, so a valid entry closes the prompt before
		/// Accepted runs. Worked example: "  ab " with the case flag set becomes "AB".
		/// </summary>
		public void Accept ()
		{
			this.Visible = false;

			this.txtInput.Text = this.txtInput.Text.Trim();

			if (GlobalInfo.Info.GetCaseFlag)
      {
				this.txtInput.Text = this.txtInput.Text.ToUpper();
      }

			// Whitespace-only input counts as empty, because the text is trimmed first.
			if (Required && txtInput.Text.Length == 0) {
				Window.mBoxError("Input required!");
				this.Visible = true;
				this.txtInput.Focus();
				return;
			}

      Required = false;
      Active = false;
      if (Accepted != null)
      {
        Accepted();
      }
		}

    public void Cancel()
    {
      // Esc reaches Cancel through KeyPress even when the Cancel button is disabled, so a
      // required prompt is refused here too.
      if (Required) {
        Window.mBoxError("Input required!");
        this.txtInput.Focus();
        return;
      }
      // Hides before raising Cancelled; the typed text is left in the box.
      this.Visible = false;

      Active = false;
      if (Cancelled != null)
      {
        Cancelled();
      }
    }

		private void btnAccept_Click (object sender, System.EventArgs e)
		{
      Accept();
    }

		private void btnCancel_Click (object sender, System.EventArgs e)
		{
      Cancel();
    }

		private void txtInput_KeyPress(System.Object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Keys other than Enter and Esc pass through to the text box.
			e.Handled = false;

			if (e.KeyChar == GlobalInfo.Cr)
			{
				// Marking Enter as handled keeps the character out of the single-line box.
				e.Handled = true;
        Accept();
			}
			else if (e.KeyChar == GlobalInfo.Esc)
			{
				e.Handled = true;
        Cancel();
			}
		}

		private void input_MouseDown (object sender, System.Windows.Forms.MouseEventArgs e)
		{
			iY = e.Y;
		}

    public gcntlInput()
		{
			InitializeComponent();
		}

		[System.Diagnostics.DebuggerNonUserCode()]
		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				if ((components != null))
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		//Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;

		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent ()
		{
			this.lblMsg = new System.Windows.Forms.Label();
			this.txtInput = new System.Windows.Forms.TextBox();
			this.btnAccept = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			//lblMsg
			//
			this.lblMsg.Location = new System.Drawing.Point(3, 3);
			this.lblMsg.Name = "lblMsg";
			this.lblMsg.Size = new System.Drawing.Size(134, 30);
			this.lblMsg.TabIndex = 4;
			//
			//txtInput
			//
			this.txtInput.Location = new System.Drawing.Point(1, 48);
			this.txtInput.Name = "txtInput";
			this.txtInput.Size = new System.Drawing.Size(142, 20);
			this.txtInput.TabIndex = 1;
			//
			//btnAccept
			//
			this.btnAccept.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.btnAccept.Location = new System.Drawing.Point(8, 75);
			this.btnAccept.Name = "btnAccept";
			this.btnAccept.Size = new System.Drawing.Size(54, 21);
			this.btnAccept.TabIndex = 2;
			this.btnAccept.Text = GlobalInfo.Translation.Translate(R.gcAccept);
			this.btnAccept.UseVisualStyleBackColor = false;
			//
			//btnCancel
			//
			this.btnCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.btnCancel.Location = new System.Drawing.Point(79, 75);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(54, 21);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = GlobalInfo.Translation.Translate(R.gcCancel);
			this.btnCancel.UseVisualStyleBackColor = false;
			//
			//gcntInput
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(96.0f, 96.0f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnAccept);
			this.Controls.Add(this.txtInput);
			this.Controls.Add(this.lblMsg);
			this.Name = "gcntlInput";
			this.Size = new System.Drawing.Size(140, 102);
      // Scales the control and its children before layout resumes.
      Window.ScaleControl(this);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		internal System.Windows.Forms.Label lblMsg;
		private System.Windows.Forms.TextBox withEventsField_txtInput;
		/// <summary>
		/// Replacing the text box moves the KeyPress handler to the new instance, which keeps Enter
		/// and Esc working.
		/// </summary>
		internal System.Windows.Forms.TextBox txtInput {
			get { return withEventsField_txtInput; }
			set {
				if (withEventsField_txtInput != null) {
					withEventsField_txtInput.KeyPress -= txtInput_KeyPress;
				}
				withEventsField_txtInput = value;
				if (withEventsField_txtInput != null) {
					withEventsField_txtInput.KeyPress += txtInput_KeyPress;
				}
			}
		}
		private System.Windows.Forms.Button withEventsField_btnAccept;
		internal System.Windows.Forms.Button btnAccept {
			get { return withEventsField_btnAccept; }
			set {
				if (withEventsField_btnAccept != null) {
					withEventsField_btnAccept.Click -= btnAccept_Click;
				}
				withEventsField_btnAccept = value;
				if (withEventsField_btnAccept != null) {
					withEventsField_btnAccept.Click += btnAccept_Click;
				}
			}
		}
		private System.Windows.Forms.Button withEventsField_btnCancel;
		internal System.Windows.Forms.Button btnCancel {
			get { return withEventsField_btnCancel; }
			set {
				if (withEventsField_btnCancel != null) {
					withEventsField_btnCancel.Click -= btnCancel_Click;
				}
				withEventsField_btnCancel = value;
				if (withEventsField_btnCancel != null) {
					withEventsField_btnCancel.Click += btnCancel_Click;
				}
			}
		}
	}
}
