/*
 * Runs a modal dialog that collects a required customer in tb1 and an optional second value in
 * tb2. GetInfo stores the labels and starting values in fields, sets whether tb2 shows, fills the
 * boxes through Reset and blocks in ShowDialog. Enter in tb1 moves on to tb2 or accepts, and Enter
 * in tb2 accepts. tb1_Validating checks a non-empty customer when focus leaves tb1, while Accept
 * rejects an empty one, reformats it and ends the dialog with OK. btnCancel ends it with Cancel.
 */
using System;
using System.Windows.Forms;

namespace SelbeNo
{
	/// <summary>
	/// Dialog asking for a required customer and an optional second value. It returns OK only
	/// through Accept.
	/// </summary>
	public class gfrmCreate : Form
    {
        #region Form Controls
        #endregion

        #region Private Variables
        /// <summary>
        /// The labels and starting values from GetInfo are kept so that Reset can put the original
        /// values back and Accept can name the missing field.
        /// </summary>
        string sLabel1;
        string sLabel2;
        string sInfo1;
        string sInfo2;
        System.ComponentModel.IContainer components;
		#endregion

		#region Form Routines
		/// <summary>
		/// An empty Label2 hides tb2 and drops its " : ". GetInfo("Customer", "", "123", "") shows
		/// "Customer : " with only tb1.
		/// </summary>
		public DialogResult GetInfo(string Label1, string Label2, string Info1, string Info2)
		{
			sLabel1 = Label1;
			sLabel2 = Label2;
			lbl1.Text = sLabel1 + " : ";
			lbl2.Text = sLabel2 + ((sLabel2.Length > 0) ? " : " : string.Empty);
			sInfo1 = Info1;
			sInfo2 = Info2;
			// Hiding tb2 also changes where Enter in tb1 goes and where Reset puts focus, because
			// both check tb2.Visible.
			tb2.Visible = sLabel2.Length > 0;

			Reset();
			// ShowDialog returns only when Accept sets OK or btnCancel supplies Cancel, since
			// ControlBox is false and the form has no close box.
			return ShowDialog();
		}
		#endregion

		#region Event Routines

		private void Accept()
		{
            // A blank customer is rejected here, since tb1_Validating lets an empty value pass.
            if (tb1.Text.Trim().Length == 0)
            {
                // The message is built from the caller's first label, so GetInfo("Customer", ...)
                // shows "Customer Required".
                Window.mBox(sLabel1 + " Required", GlobalInfo.gblSystemName);
                tb1.Focus();
                return;
            }

            // The stored text is reformatted for display before the caller reads it.
            tb1.Text = gmdlChecks.DisplayCustomer(tb1.Text);
            // On a modal form, setting DialogResult already ends ShowDialog with that value, and
            // Close follows it.
            this.DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Refills both fields from the values given to GetInfo. Focus goes to tb1 if it is empty,
        /// otherwise to the next input.
        /// </summary>
        private void Reset()
		{
			tb1.Text = sInfo1;
			tb2.Text = sInfo2;
			tb1.Focus();

            if (tb1.Text.Length == 0)
            {
                tb1.Focus();
                return;
            }

            if (tb2.Visible)
                tb2.Focus();
			else
				btnAccept.Focus();
		}

		/// <summary>
		/// Any edits are discarded, and both boxes go back to the values last given to GetInfo.
		/// </summary>
		private void btnReset_Click(object sender, EventArgs e)
		{
			Reset();
		}

		private void btnAccept_Click(object sender, EventArgs e)
		{
			Accept();
		}

		private void tb1_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			string CustNo = tb1.Text.Trim();

			// Empty is allowed so focus can leave tb1. Accept enforces the requirement.
			if (string.IsNullOrEmpty(CustNo))
            {
				e.Cancel = false;
				return;
			}
			
			// ValidateCustomer may rewrite CustNo, and the normalized value is written back.
			if (gmdlChecks.ValidateCustomer(ref CustNo))
			{
				e.Cancel = false;
				tb1.Text = CustNo;
			}
			else
			{
				// Cancelling keeps focus in tb1 until a valid or empty customer is entered.
				e.Cancel = true;
				// CustNo is shown after ValidateCustomer has had its chance to change it through
				// ref.
				Window.mBoxError("Invalid Customer: " + CustNo);
				// Clearing tb1 means the next Validating pass sees an empty value and lets focus
				// leave, leaving the empty customer for Accept to reject.
				tb1.Text = string.Empty;
				tb1.Focus();
			}
        }

		private void tb1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			e.Handled = false;
			// Both '\r' and '\n' count as Enter, so either key character moves on or accepts.
			if (e.KeyChar == '\r' || e.KeyChar == '\n')
			{
				// Marking Enter handled stops it reaching the textbox.
				e.Handled = true;
				// With tb2 hidden, Enter in tb1 calls Accept at once, so the empty check and
				// reformatting there still apply.
				if (tb2.Visible)
					tb2.Focus();
				else
					Accept();
			}
		}

		private void tb2_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Only Enter is swallowed here. Every other key reaches tb2 unchanged.
			if (e.KeyChar == '\r' || e.KeyChar == '\n')
			{
				e.Handled = true;
				Accept();
			}
			else
				e.Handled = false;
		}
		#endregion

		private void gfrmCreate_Activated(object sender, EventArgs e)
        {
            // The layout is recalculated on each activation, so sizes and tb2's visibility from
            // the latest GetInfo call are applied.
            llMain.RefreshLayout();
        }

		private void gfrmCreate_Load(object sender, EventArgs e)
		{
			Window.GlobalFormSetup(this);
		}

        /// <summary>
        /// llMain stacks two label/field rows, each split 30/70, above the command column. Each row
        /// is twice the label height.
        /// </summary>
        internal LinearLayoutPanel llMain = new LinearLayoutPanel(Orientation.Vertical) { BackColor = GlobalInfo.gblBackColor };
        /// <summary>
        /// The two horizontal rows each hold one label and its field, and llCommands stacks the
        /// three buttons.
        /// </summary>
        internal LinearLayoutPanel llSub1 = new LinearLayoutPanel(Orientation.Horizontal) { BackColor = GlobalInfo.gblBackColor };
        internal LinearLayoutPanel llSub2 = new LinearLayoutPanel(Orientation.Horizontal) { BackColor = GlobalInfo.gblBackColor };
        internal LinearLayoutPanel llCommands = new LinearLayoutPanel(Orientation.Vertical) { BackColor = GlobalInfo.gblBackColor };
        public gfrmCreate() : base()
		{
			// Load and Activated are hooked before InitializeComponent, and the KeyPress and Click
			// handlers are attached by the property setters that InitializeComponent assigns.
			Load += gfrmCreate_Load;
            Activated += gfrmCreate_Activated;
            InitializeComponent();
            // Validating is attached here, not in the tb1 setter, so a replacement tb1 would not
            // get it.
            tb1.Validating += new System.ComponentModel.CancelEventHandler(tb1_Validating);
        }

		//Form overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		//Required by the Windows Form Designer
		#region Windows Buttons and Grids
		// NOTE: The following procedure is required by the Windows Form Designer
		// It can be modified using the Windows Form Designer.  
		// Do not modify it using the code editor.
        internal MainMenu mainMenu1;
		internal Label lbl1;
		private System.Windows.Forms.TextBox withEventsField_tb1;
		/// <summary>
		/// Assigning a new box moves the KeyPress handler from the old box to the new one, so Enter
		/// handling follows whichever instance is current.
		/// </summary>
		internal System.Windows.Forms.TextBox tb1
		{
			get { return withEventsField_tb1; }
			set
			{
				if (withEventsField_tb1 != null)
					withEventsField_tb1.KeyPress -= tb1_KeyPress;
				withEventsField_tb1 = value;
				if (withEventsField_tb1 != null)
					withEventsField_tb1.KeyPress += tb1_KeyPress;
			}
		}
		private System.Windows.Forms.TextBox withEventsField_tb2;
		internal System.Windows.Forms.TextBox tb2
		{
			get { return withEventsField_tb2; }
			set
			{
				if (withEventsField_tb2 != null)
					withEventsField_tb2.KeyPress -= tb2_KeyPress;
				withEventsField_tb2 = value;
				if (withEventsField_tb2 != null)
					withEventsField_tb2.KeyPress += tb2_KeyPress;
			}
		}
		internal Label lbl2;
		private Button withEventsField_btnAccept;
		internal Button btnAccept
		{
			get { return withEventsField_btnAccept; }
			set
			{
				if (withEventsField_btnAccept != null)
					withEventsField_btnAccept.Click -= btnAccept_Click;
				withEventsField_btnAccept = value;
				if (withEventsField_btnAccept != null)
					withEventsField_btnAccept.Click += btnAccept_Click;
			}
		}
		private Button withEventsField_btnReset;
		internal Button btnReset
		{
			get { return withEventsField_btnReset; }
			set
			{
				if (withEventsField_btnReset != null)
					withEventsField_btnReset.Click -= btnReset_Click;
				withEventsField_btnReset = value;
				if (withEventsField_btnReset != null)
					withEventsField_btnReset.Click += btnReset_Click;
			}
		}
		/// <summary>
		/// btnCancel has no Click handler. Its DialogResult of Cancel, set in InitializeComponent,
		/// is enough to end ShowDialog.
		/// </summary>
		internal Button btnCancel;
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.lbl1 = new System.Windows.Forms.Label();
			this.tb1 = new SelbeNo.myControls.myTextbox(eFieldType.Customer, "", "", 0);
			this.tb2 = new System.Windows.Forms.TextBox();
			this.lbl2 = new System.Windows.Forms.Label();
			this.btnAccept = new System.Windows.Forms.Button();
			this.btnReset = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			//lbl1
			//
			this.lbl1.Name = "lbl1";
			this.lbl1.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(77, 20));
			this.lbl1.TabIndex = 9;
			this.lbl1.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			//
			//tb1
			//
			this.tb1.Location = new System.Drawing.Point(123, 60);
			this.tb1.Name = "tb1";
			this.tb1.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(77, 20));
			this.tb1.TabIndex = 1;
			ControlChain.SetNumeric(this.tb1, GlobalInfo.Info.CustomerKey.Key);
            //
            //tb2
            //
            this.tb2.Location = new System.Drawing.Point(123, 100);
			this.tb2.Name = "tb2";
			this.tb2.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(107, 20));
			this.tb2.TabIndex = 3;
			//
			//lbl2
			//
			this.lbl2.Location = new System.Drawing.Point(10, 102);
            this.lbl2.Name = "lbl2";
			this.lbl2.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(107, 20));
			this.lbl2.TabIndex = 8;
			this.lbl2.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			//
			//btnAccept
			//
			this.btnAccept.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.btnAccept.Location = new System.Drawing.Point(65, 156);
			this.btnAccept.Name = "btnAccept";
			this.btnAccept.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(109, 22));
			this.btnAccept.TabIndex = 5;
			this.btnAccept.Text = GlobalInfo.Translation.Translate(R.gcAccept);
			this.btnAccept.UseVisualStyleBackColor = false;
			//
			//btnReset
			//
			this.btnReset.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.btnReset.Location = new System.Drawing.Point(65, 192);
			this.btnReset.Name = "btnReset";
			this.btnReset.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(109, 20));
			this.btnReset.TabIndex = 6;
			this.btnReset.Text = GlobalInfo.Translation.Translate(R.gcReset);
			this.btnReset.UseVisualStyleBackColor = false;
			//
			//btnCancel
			//
			this.btnCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(65, 228);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(109, 20));
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = GlobalInfo.Translation.Translate(R.gcCancel);
			this.btnCancel.UseVisualStyleBackColor = false;
			//
			//gfrmCreate
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = System.Drawing.Scaling.Scaled(new System.Drawing.Size(240, 268));
			this.ControlBox = false;
			this.Font = GlobalInfo.gblFont;
			this.Text = GlobalInfo.gblSystemName;


            llMain.LayoutMargin = System.Drawing.Scaling.Scaled(new Padding(3, 30, 3, 0));

            llCommands.Dock = DockStyle.Bottom;
            llCommands.LayoutMargin = new Padding(btnAccept.Height / 2);            
            llCommands.AddControl(btnAccept, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, tb1.Height);
            llCommands.AddControl(btnReset, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, btnAccept.Height);
            llCommands.AddControl(btnCancel, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, btnAccept.Height);


            llMain.Dock = DockStyle.Fill;
            llSub1.AddControl(lbl1, LinearLayoutPanel.LayoutModes.Percent, 30, LinearLayoutPanel.LayoutModes.Fixed, lbl1.Height);
            llSub1.AddControl(tb1, LinearLayoutPanel.LayoutModes.Percent, 70, LinearLayoutPanel.LayoutModes.Fixed, tb1.Height);
            llSub2.AddControl(lbl2, LinearLayoutPanel.LayoutModes.Percent, 30, LinearLayoutPanel.LayoutModes.Fixed, lbl2.Height);
            llSub2.AddControl(tb2, LinearLayoutPanel.LayoutModes.Percent, 70, LinearLayoutPanel.LayoutModes.Fixed, tb2.Height);

            llMain.AddControl(llSub1, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, lbl1.Height * 2);
            llMain.AddControl(llSub2, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, lbl1.Height * 2);
            llMain.AddControl(llCommands, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, btnAccept.Height * 5);

            this.Controls.Add(llMain);

            this.Menu = this.mainMenu1;
			this.Name = "gfrmCreate";
			this.ResumeLayout(false);
            this.PerformLayout();
        }
		#endregion
	}
}
