/*
 * Displays one of three kinds of table (errors, extras or comments) for the current status ID from
 * GlobalInfo.Options in a read-only grid, with a message label above it and a return button below.
 * Setup has to run once the control has a parent, because it sizes everything from Parent. Type
 * chooses the table and Line narrows the comments view. Show then loads that table. An empty table
 * leaves the control unshown and can pop up a "No ..." notice; otherwise the control appears until
 * the return button hides it and raises Accepted.
 */
using System;
using System.Windows;

namespace SelbeNo {
	public class gcntlInfo : System.Windows.Forms.UserControl
	{
    /// <summary>
    /// Holds the last message, so the parameterless Show can display it again.
    /// </summary>
    private string lclMsg = String.Empty;
		private int iYMax;
		private bool Inline;
		private int iY;

    public enum eInfoType
    {
      eInfoTypeBins = 0,
      eInfoTypeLots = 1,
      eInfoTypeSerials = 2,
      eInfoTypeExtra = 3,
      eInfoTypeErrors = 4,
      eInfoTypeComments = 5
    }

    private eInfoType myType;

    public delegate void AcceptedEventHandler();
    public event AcceptedEventHandler Accepted;

    public delegate void CancelledEventHandler();
    public event CancelledEventHandler Cancelled;

    /// <summary>
    /// Line filter passed to the comments view. Setup sets it to 0 and each comments load resets it
    /// to 0, so assign it before every Show of comments.
    /// </summary>
    public int Line;

		/// <summary>
		/// Lays out the label, grid and button inside a parent-sized frame. The button is placed
		/// before the grid because the grid height is measured from btnReturn.Top.
		/// </summary>
		public void Setup()
		{
			Top = 2;
			Left = 1;
			Width = Parent.ClientSize.Width - 2;
			Height = Parent.Height - 4;

			lblmsg.Top = 10;
			lblmsg.Left = 3;
			lblmsg.Width = Width - 6;
			lblmsg.Text = String.Empty;
			lblmsg.Visible = true;
			lblmsg.BringToFront();

			// Worked example: Height 200 with a 21 px button puts the button top at 176. The grid
			// then starts at 10 + 19 + 5 = 34 and gets a height of 176 - 34 - 5 = 137.
			btnReturn.Top = Height - btnReturn.Height - 3;
			Window.Center(btnReturn);

			dgInfo.Top = lblmsg.Top + lblmsg.Height + 5;
			dgInfo.Left = 3;
			dgInfo.Width = Width - 6;
			dgInfo.Height = btnReturn.Top - dgInfo.Top - 5;
			dgInfo.Visible = true;
			dgInfo.BringToFront();

      Line = 0;
		}

    public eInfoType Type
    {
      set { myType = value; }
    }

		public string Message
		{
			set
			{
				lclMsg = value;
				lblmsg.Text = value;
			}
		}

		public void Show() {
			Show(lclMsg);
		}

    public void Show(string Message)
    {
      Show(Message, true);
    }

		public void Show(string Message, bool emptyNotice)
		{
			Window.Waiting(true);

			//
			// Header
			//
			lclMsg = Message;
			lblmsg.Text = Message;
			dgInfo.RowHeadersVisible = false;
			dgInfo.ReadOnly = true;
			// Selection colours are set to the normal colours, so a selected cell looks the same
			// as an unselected one.
			dgInfo.SelectionBackColor = dgInfo.BackColor;
			dgInfo.SelectionForeColor = dgInfo.ForeColor;
			dgInfo.Left = 3;
			dgInfo.Width = Width - 6;

      // Only errors, extras and comments have a case. Any other type leaves DataSource as it
      // already was.
      switch (myType)
      {
        case eInfoType.eInfoTypeErrors:
          dgInfo.DataSource = GlobalInfo.Options.ErrorView(GlobalInfo.Status.ID);
          // Repeated Show calls add no second style when the collection already contains
          // GlobalInfo.Options.View. The bold header font is built only when a style is added.
          if (!dgInfo.TableStyles.Contains(GlobalInfo.Options.View))
          {
            System.Drawing.Font fontGridHeader = new System.Drawing.Font(dgInfo.Font.Name, dgInfo.Font.Size, System.Drawing.FontStyle.Bold);
            dgInfo.TableStyles.Add(GlobalInfo.Options.ErrorStyle(fontGridHeader, dgInfo));
          }
          break;
        case eInfoType.eInfoTypeExtra:
          dgInfo.DataSource = GlobalInfo.Options.ExtraView(GlobalInfo.Status.ID);
          if (!dgInfo.TableStyles.Contains(GlobalInfo.Options.View))
          {
            System.Drawing.Font fontGridHeader = new System.Drawing.Font(dgInfo.Font.Name, dgInfo.Font.Size, System.Drawing.FontStyle.Bold);
            dgInfo.TableStyles.Add(GlobalInfo.Options.ExtraStyle(fontGridHeader, dgInfo));
          }
          break;
        case eInfoType.eInfoTypeComments:
          dgInfo.DataSource = GlobalInfo.Options.CommentView(GlobalInfo.Status.ID, Line);
          if (!dgInfo.TableStyles.Contains(GlobalInfo.Options.View))
          {
            System.Drawing.Font fontGridHeader = new System.Drawing.Font(dgInfo.Font.Name, dgInfo.Font.Size, System.Drawing.FontStyle.Bold);
            dgInfo.TableStyles.Add(GlobalInfo.Options.CommentStyle(fontGridHeader, dgInfo));
          }
          Line = 0;
          break;
      }

			// For an empty table the notice reads "No " plus the message: Message "Errors" gives
			// "No Errors". In that case the control is not brought to front or made visible.
			if (((System.Data.DataTable) dgInfo.DataSource).Rows.Count == 0) {
        if (emptyNotice)
          Window.mBox("No " + Message);
			} else {
				dgInfo.RowHeadersVisible = false;
				dgInfo.CaptionVisible = false;

				BringToFront();
				Visible = true;
			}
			Window.Waiting(false);
		}

		/// <summary>
		/// Hides the control before raising Accepted, so handlers already see it closed.
		/// </summary>
		private void ProcessAccept ()
		{
			Visible = false;
			if (Accepted != null) {
				Accepted();
			}
		}

		private void ProcessCancel ()
		{
			Visible = false;
			if (Cancelled != null) {
				Cancelled();
			}
		}

		private void btnReturn_Click (object sender, System.EventArgs e)
		{
			ProcessAccept();
		}

		private void info_MouseDown (object sender, System.Windows.Forms.MouseEventArgs e)
		{
			iY = e.Y;
		}

		private void info_MouseMove (object sender, System.Windows.Forms.MouseEventArgs e)
		{
		}

		public gcntlInfo()
		{
			// Wires the mouse handlers before the designer builds the child controls.
			MouseMove += info_MouseMove;
			MouseDown += info_MouseDown;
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
			this.lblmsg = new System.Windows.Forms.Label();
			this.btnReturn = new System.Windows.Forms.Button();
			this.dgInfo = new SelbeNo.gcntDataGrid();
			((System.ComponentModel.ISupportInitialize)(this.dgInfo)).BeginInit();
			this.SuspendLayout();
			//
			//lblmsg
			//
			this.lblmsg.Location = new System.Drawing.Point(1, 10);
			this.lblmsg.Name = "lblmsg";
			this.lblmsg.Size = new System.Drawing.Size(144, 19);
			this.lblmsg.TabIndex = 3;
			this.lblmsg.Text = GlobalInfo.Translation.Translate("Label1");
			//
			//btnReturn
			//
			this.btnReturn.Location = new System.Drawing.Point(42, 121);
			this.btnReturn.Name = "btnReturn";
			this.btnReturn.Size = new System.Drawing.Size(63, 21);
			this.btnReturn.TabIndex = 1;
			this.btnReturn.Text = GlobalInfo.Translation.Translate(R.gcReturn);
			//
			//dgInfo
			//
			this.dgInfo.BackgroundColor = System.Drawing.Color.FromArgb(System.Convert.ToInt32(System.Convert.ToByte(128)), System.Convert.ToInt32(System.Convert.ToByte(128)), System.Convert.ToInt32(System.Convert.ToByte(128)));
			this.dgInfo.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgInfo.Location = new System.Drawing.Point(3, 32);
			this.dgInfo.Name = "dgInfo";
			this.dgInfo.Size = new System.Drawing.Size(141, 82);
			this.dgInfo.TabIndex = 2;
			//
			//gcntInfo
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(96.0f, 96.0f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Controls.Add(this.dgInfo);
			this.Controls.Add(this.btnReturn);
			this.Controls.Add(this.lblmsg);
			this.Name = "gcntlInfo";
			this.Size = new System.Drawing.Size(148, 148);
			((System.ComponentModel.ISupportInitialize)(this.dgInfo)).EndInit();
      // Scales the finished control after the grid's initialisation ends and before layout
      // resumes.
      Window.ScaleControl(this);
			this.ResumeLayout(false);
		}
		internal System.Windows.Forms.Label lblmsg;
		private System.Windows.Forms.Button withEventsField_btnReturn;
		/// <summary>
		/// Swapping the button unhooks Click from the old instance and hooks it onto the new one,
		/// so exactly one click handler follows whichever button is assigned.
		/// </summary>
		internal System.Windows.Forms.Button btnReturn {
			get { return withEventsField_btnReturn; }
			set {
				if (withEventsField_btnReturn != null) {
					withEventsField_btnReturn.Click -= btnReturn_Click;
				}
				withEventsField_btnReturn = value;
				if (withEventsField_btnReturn != null) {
					withEventsField_btnReturn.Click += btnReturn_Click;
				}
			}
		}
		internal gcntDataGrid dgInfo;
	}
}
