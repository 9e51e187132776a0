/*
 * Shows one of five lookup tables in a single data grid and moves the grid selection to rows
 * matching scanned or typed codes. The Display value picks the table; each activation hooks the
 * scanner to HandleScan, and if this form was not already current, resets sorting to column 0
 * ascending, loads the table and restores saved column widths. Scans arrive in a global queue that
 * ProcessScans drains on the UI thread, passing each one to ProcessInput. Deactivation unhooks the
 * scanner and clears the current-form marker, so the next activation reloads. The Exit button
 * saves column widths, and resizes save window state.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SelbeNo
{
	public class gfrmCodes : Form
	{
		#region Enums
		public enum eDisplay
		{
			Bins,
			Codes,
			Lists,
			StockCodes,
			Warehouses
		}
		#endregion

		/// <summary>
		/// Read only when LoadData and the column-width routines run, so a change takes effect on
		/// the next reload.
		/// </summary>
		public eDisplay Display
		{
			get { return ToDisplay; }
			set { ToDisplay = value; }
		}

		#region Form Controls
		#endregion

		#region Private Variables
		bool ProcessingScans;
		EventHandler ScanEventHandler;
		/// <summary>
		/// Row count of the loaded table, used as the upper bound in ProcessInput.
		/// </summary>
		int Rows;
		/// <summary>
		/// Index of the last matched row, or -1 after a load, so the next search starts at row 0.
		/// </summary>
		int CurrentRow;
		/// <summary>
		/// Sort column and direction passed to every View call; activation resets them to 0 and
		/// ascending.
		/// </summary>
		int SortCol;
		bool SortAsc;
		bool bMaximized;
		private eDisplay ToDisplay;
		System.ComponentModel.IContainer components;
		#endregion

		#region Load Routines
		/// <summary>
		/// The grid's DataSource must be a DataTable here, because the cast that reads the row
		/// count is unchecked.
		/// </summary>
		private void LoadData()
		{
			Window.Waiting(true);
			switch (ToDisplay)
			{
				case eDisplay.Bins:
					LoadBins();
					break;
				case eDisplay.Codes:
					LoadCodes();
					break;
				case eDisplay.Lists:
					LoadLists();
					break;
				case eDisplay.StockCodes:
					LoadStocks();
					break;
				case eDisplay.Warehouses:
					LoadWarehouses();
					break;
			}
			dgCodes.RowHeadersVisible = false;
			dgCodes.Left = 3;
			dgCodes.Width = this.Width - 6;
			System.Data.DataTable dt = (System.Data.DataTable)dgCodes.DataSource;
			Rows = dt.Rows.Count;
			// Resetting to -1 clears the memory of any earlier match, since the row order may have
			// changed.
			CurrentRow = -1;
			dgCodes.CurrentRowIndex = 0;
			Window.Waiting(false);
		}

		/// <summary>
		/// Each Load routine registers a table style under the lookup's ViewName only once; later
		/// loads of the same grid reuse it.
		/// </summary>
		private void LoadBins()
		{
			lblHeader.Text = GlobalInfo.Translation.Translate("Bins");
			dgCodes.DataSource = GlobalInfo.BinLookup.View(SortCol, SortAsc);
			if (!dgCodes.TableStyles.Contains(GlobalInfo.BinLookup.ViewName))
			{
				Font BoldFont = new Font(dgCodes.Font.Name, dgCodes.Font.Size, FontStyle.Bold);
				dgCodes.TableStyles.Add(GlobalInfo.BinLookup.Style(BoldFont, dgCodes));
			}
		}
		private void LoadLists()
		{
			lblHeader.Text = GlobalInfo.Translation.Translate("Lists");
			dgCodes.DataSource = GlobalInfo.Lists.View(SortCol, SortAsc);
			if (!dgCodes.TableStyles.Contains(GlobalInfo.Lists.ViewName))
			{
				Font BoldFont = new Font(dgCodes.Font.Name, dgCodes.Font.Size, FontStyle.Bold);
				dgCodes.TableStyles.Add(GlobalInfo.Lists.Style(BoldFont, dgCodes));
			}
		}
		private void LoadCodes()
		{
			lblHeader.Text = GlobalInfo.Translation.Translate(R.gcScanCodes);
			dgCodes.DataSource = GlobalInfo.Codes.View(SortCol, SortAsc);
			if (!dgCodes.TableStyles.Contains(GlobalInfo.Codes.ViewName))
			{
				Font BoldFont = new Font(dgCodes.Font.Name, dgCodes.Font.Size, FontStyle.Bold);
				dgCodes.TableStyles.Add(GlobalInfo.Codes.Style(BoldFont, dgCodes));
			}
		}
		private void LoadStocks()
		{
			lblHeader.Text = GlobalInfo.Translation.Translate("Stock Codes");
			dgCodes.DataSource = GlobalInfo.StockLookup.View(SortCol, SortAsc);
			if (!dgCodes.TableStyles.Contains(GlobalInfo.StockLookup.ViewName))
			{
				Font BoldFont = new Font(dgCodes.Font.Name, dgCodes.Font.Size, FontStyle.Bold);
				dgCodes.TableStyles.Add(GlobalInfo.StockLookup.Style(BoldFont, dgCodes));
			}
		}
		private void LoadWarehouses()
		{
			lblHeader.Text = GlobalInfo.Translation.Translate(R.gcWarehouses);
			dgCodes.DataSource = GlobalInfo.WhseLookup.View(SortCol, SortAsc);
			if (!dgCodes.TableStyles.Contains(GlobalInfo.WhseLookup.ViewName))
			{
				Font BoldFont = new Font(dgCodes.Font.Name, dgCodes.Font.Size, FontStyle.Bold);
				dgCodes.TableStyles.Add(GlobalInfo.WhseLookup.Style(BoldFont, dgCodes));
			}
		}
		#endregion

		#region Form Routines
		private void gfrmCodes_Activated(object sender, EventArgs e)
		{
			// The scanner is hooked on every activation, but the reload below runs only when
			// another form or none was current.
			Scanning.MyEventHandler = this.ScanEventHandler;
			Scanning.StartRead();
			if (gmdlMain.CurrentForm == this.Name) return;
			gmdlMain.CurrentForm = this.Name;
			SortCol = 0;
			SortAsc = true;
			LoadData();
			RestoreColumnWidths();
		}

		private void gfrmCodes_Deactivate(object sender, EventArgs e)
		{
			Scanning.MyEventHandler = null;
			Scanning.StopRead();
			gmdlMain.CurrentForm = string.Empty;
		}

		/// <summary>
		/// The first activation is handled directly after setup, and Activated is subscribed so
		/// that later activations follow the same path.
		/// </summary>
		private void gfrmCodes_Load(object sender, EventArgs e)
		{
			Window.GlobalFormSetup(this);
			ScanEventHandler = new EventHandler(HandleScan);
			SetupForm();
			Activated += gfrmCodes_Activated;
			gfrmCodes_Activated(sender, e);
			bMaximized = Window.Restore(this);
		}
		#endregion

		#region View Routines

		/// <summary>
		/// The search starts after the last match. Scanning the same code again therefore moves to
		/// the next row holding it, cycling through duplicates. CurrentCol holds a row index, and
		/// columns 0 and 1 are compared. With Rows = 10 and CurrentRow = 3, rows 4..9 are tried,
		/// then 0..3.
		/// </summary>
		private void ProcessInput(string Scan)
		{
			int CurrentCol;
			int EndRow;
			int FeatureRow;
			bool bAllRows;

			// With Rows = 0, CurrentRow is -1, so CurrentCol becomes 0 and EndRow is 0, and the
			// loop never runs.
			CurrentCol = this.CurrentRow + 1;
			if (CurrentCol == Rows) CurrentCol = 0;

			EndRow = this.Rows;
			// Starting at row 0 means one pass covers every row, so no wrap is needed.
			bAllRows = (CurrentCol == 0);

			FeatureRow = -1;

			this.dgCodes.SuspendLayout();
			try
			{
				while (CurrentCol < EndRow)
				{
					if (Scan == this.dgCodes[CurrentCol, 0].ToString() || Scan == this.dgCodes[CurrentCol, 1].ToString())
					{
						if (this.CurrentRow > -1)
							this.dgCodes.UnSelect(this.CurrentRow);

						this.CurrentRow = CurrentCol;
						this.dgCodes.CurrentRowIndex = CurrentCol;
						FeatureRow = CurrentCol;
						this.dgCodes.Select(CurrentCol);
						return;
					}

					CurrentCol++;
					// On reaching the end after starting mid-table, the search wraps to row 0 and
					// stops just past the previous match. That previous row is tried last, so a
					// lone match is found again.
					if (CurrentCol == Rows && !bAllRows)
					{
						CurrentCol = 0;
						EndRow = this.CurrentRow + 1;
					}
				}

				// Reached only when nothing matched, so FeatureRow is still -1 here.
				this.dgCodes.Feature(FeatureRow);
			}
			finally
			{
				this.dgCodes.ResumeLayout();
			}
		}

		/// <summary>
		/// The flag stays set while the queue drains, so HandleScan calls made meanwhile return at
		/// once. Their scans are still in the queue, and this loop picks them up.
		/// </summary>
		private void ProcessScans()
		{
			ProcessingScans = true;
			try
			{
				while (GlobalInfo.gblScans.Count > 0)
					ProcessInput(GlobalInfo.gblScans.Dequeue().ToString());
			}
			finally
			{
				ProcessingScans = false;
			}
		}

		private delegate void CallPost();

		/// <summary>
		/// Scanner events may arrive off the UI thread; BeginInvoke queues ProcessScans onto the
		/// form's thread, and the grid is only touched from there.
		/// </summary>
		private void HandleScan(object sender, EventArgs e)
		{
			if (ProcessingScans)
				return;

			if (this.InvokeRequired)
			{
				CallPost post = new CallPost(ProcessScans);
				this.BeginInvoke(post);
			}
			else
				ProcessScans();
		}

		/// <summary>
		/// Text typed here goes through the same ProcessInput search as a scan; empty input is
		/// ignored.
		/// </summary>
		private void cMenuScanEntry_Click(object sender, EventArgs e)
		{
			string Input = null;
			Input = SelbeNo.My.MyProject.Forms.InputForm.GetInput("Enter Scan");
			if (Input.Length > 0) ProcessInput(Input.Trim());
		}
		#endregion

		#region Misc Routines
		/// <summary>
		/// The grid fills the space from its top down to the Exit button, less a border, and spans
		/// the form width less the side borders and a margin.
		/// </summary>
		private void SetupForm()
		{
			Window.Center(lblHeader);
			Window.Center(btnExit);
			Window.Bottom(btnExit);

			dgCodes.Height = btnExit.Top - dgCodes.Top - GlobalInfo.HeightBorder;
			dgCodes.Width = this.Width - dgCodes.Left - GlobalInfo.WidthBorder * 2 - 10;
		}

		/// <summary>
		/// Each table's widths are stored under a key made of "Codes-" and its ViewName, the same
		/// key RestoreColumnWidths reads.
		/// </summary>
		private void SaveColumnWidths()
		{
			switch (ToDisplay)
			{
				case eDisplay.Bins:
					Window.SaveColumnWidths(dgCodes.TableStyles[GlobalInfo.BinLookup.ViewName], "Codes-" + GlobalInfo.BinLookup.ViewName);
					break;
				case eDisplay.Codes:
					Window.SaveColumnWidths(dgCodes.TableStyles[GlobalInfo.Codes.ViewName], "Codes-" + GlobalInfo.Codes.ViewName);
					break;
				case eDisplay.StockCodes:
					Window.SaveColumnWidths(dgCodes.TableStyles[GlobalInfo.StockLookup.ViewName], "Codes-" + GlobalInfo.StockLookup.ViewName);
					break;
				case eDisplay.Warehouses:
					Window.SaveColumnWidths(dgCodes.TableStyles[GlobalInfo.WhseLookup.ViewName], "Codes-" + GlobalInfo.WhseLookup.ViewName);
					break;
			}
		}

		private void RestoreColumnWidths()
		{
			switch (ToDisplay)
			{
				case eDisplay.Bins:
					Window.RestoreColumnWidths(dgCodes.TableStyles[GlobalInfo.BinLookup.ViewName], "Codes-" + GlobalInfo.BinLookup.ViewName);
					break;
				case eDisplay.Codes:
					Window.RestoreColumnWidths(dgCodes.TableStyles[GlobalInfo.Codes.ViewName], "Codes-" + GlobalInfo.Codes.ViewName);
					break;
				case eDisplay.StockCodes:
					Window.RestoreColumnWidths(dgCodes.TableStyles[GlobalInfo.StockLookup.ViewName], "Codes-" + GlobalInfo.StockLookup.ViewName);
					break;
				case eDisplay.Warehouses:
					Window.RestoreColumnWidths(dgCodes.TableStyles[GlobalInfo.WhseLookup.ViewName], "Codes-" + GlobalInfo.WhseLookup.ViewName);
					break;
			}
		}
		#endregion

		void btnExit_Click(object sender, EventArgs e)
		{
			SaveColumnWidths();
		}

		/// <summary>
		/// Resizes are ignored unless this form is the current one, as recorded at activation.
		/// </summary>
		void frm_Resize(object sender, EventArgs e)
		{
			if (gmdlMain.CurrentForm != Name) return;
			Window.Save(this, ref bMaximized);
			SetupForm();
		}

		void frm_ResizeEnd(object sender, EventArgs e)
		{
			if (gmdlMain.CurrentForm != Name) return;
			Window.Save(this);
		}

		/// <summary>
		/// Handlers are attached before InitializeComponent runs.
		/// </summary>
		public gfrmCodes()
			: base()
		{
			this.VisibleChanged += new EventHandler(frm_VisibleChanged);
			this.ResizeEnd += new EventHandler(frm_ResizeEnd);
			this.Resize += new EventHandler(frm_Resize);
			this.Load += new EventHandler(gfrmCodes_Load);
			this.Deactivate += new EventHandler(gfrmCodes_Deactivate);
			InitializeComponent();
		}

		void frm_VisibleChanged(object sender, EventArgs e)
		{
			// Each time the form becomes visible, its saved window state is reapplied and the
			// maximized flag updated.
			if (Visible) bMaximized = Window.Restore(this);
		}

		//Form overrides dispose to clean up the component list.
		[System.Diagnostics.DebuggerNonUserCode]
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		//Required by the Windows Form Designer
		#region Designer stuff

		// NOTE: The following procedure is required by the Windows Form Designer
		// It can be modified using the Windows Form Designer.  
		// Do not modify it using the code editor.
		internal MainMenu mainMenu1;
		[System.Diagnostics.DebuggerStepThrough()]private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mainMenu1 = new MainMenu(components);
			this.lblHeader = new Label();
			this.dgCodes = new gcntDataGrid();
			this.btnExit = new Button();
			this.cMenuForm = new ContextMenu();
			this.cMenuScanEntry = new MenuItem();
			((System.ComponentModel.ISupportInitialize)this.dgCodes).BeginInit();
			this.SuspendLayout();
			//
			//lblHeader
			//
			lblHeader.Font = new Font("Tahoma", 10, FontStyle.Bold);
			lblHeader.Location = new Point((int)(4 * GlobalInfo.gblDisplayFactor.Width), (int)(6 * GlobalInfo.gblDisplayFactor.Height));
			lblHeader.Name = "lblHeader";
			lblHeader.Size = new Size((int)(232 * GlobalInfo.gblDisplayFactor.Width), (int)(15 * GlobalInfo.gblDisplayFactor.Height));
			lblHeader.TabIndex = 3;
			lblHeader.Text = GlobalInfo.Translation.Translate(R.gcScanCodes);
			lblHeader.TextAlign = ContentAlignment.TopCenter;
			//
			//dgCodes
			//
			this.dgCodes.BackgroundColor = Color.FromArgb(128, 128, 128);
			this.dgCodes.CaptionVisible = false;
			this.dgCodes.DataMember = "";
			this.dgCodes.HeaderForeColor = SystemColors.ControlText;
			this.dgCodes.Location = new Point(0, (int)(40 * GlobalInfo.gblDisplayFactor.Height));
			this.dgCodes.Name = "dgCodes";
			this.dgCodes.RowHeadersVisible = false;
			this.dgCodes.RowHeaderWidth = 1;
			this.dgCodes.Size = new Size((int)(236 * GlobalInfo.gblDisplayFactor.Width), (int)(191 * GlobalInfo.gblDisplayFactor.Height));
			this.dgCodes.TabIndex = 1;
			//
			//btnExit
			//
			this.btnExit.BackColor = SystemColors.ButtonFace;
			this.btnExit.DialogResult = DialogResult.OK;
			this.btnExit.Location = new Point((int)(89 * GlobalInfo.gblDisplayFactor.Width), (int)(237 * GlobalInfo.gblDisplayFactor.Height));
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new Size((int)(48 * GlobalInfo.gblDisplayFactor.Width), (int)(21 * GlobalInfo.gblDisplayFactor.Height));
			this.btnExit.TabIndex = 2;
			this.btnExit.Text = GlobalInfo.Translation.Translate(R.gcExit);
			this.btnExit.UseVisualStyleBackColor = false;
			//
			//cMenu
			//
			this.cMenuForm.MenuItems.Add(cMenuScanEntry);
			this.cMenuScanEntry.Index = 0;
			this.cMenuScanEntry.Text = GlobalInfo.Translation.Translate(R.gcScanEntry);
			//
			//gfrmCodes
			//
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScroll = true;
			this.BackColor = SystemColors.Window;
			this.ClientSize = new Size((int)(240 * GlobalInfo.gblDisplayFactor.Width), (int)(268 * GlobalInfo.gblDisplayFactor.Height));
			this.ContextMenu = cMenuForm;
			this.Controls.Add(this.btnExit);
			this.Controls.Add(this.dgCodes);
			this.Controls.Add(this.lblHeader);
			this.Menu = this.mainMenu1;
			this.Name = "gfrmCodes";
			((System.ComponentModel.ISupportInitialize)this.dgCodes).EndInit();
			this.ResumeLayout(false);
		}
		internal gcntDataGrid dgCodes;
		internal Label lblHeader;

		private Button withEventsField_btnExit;
		/// <summary>
		/// The setter moves the Click handler from the old button to the new one, so the assignment
		/// in InitializeComponent wires btnExit_Click.
		/// </summary>
		internal Button btnExit
		{
			get { return withEventsField_btnExit; }
			set
			{
				if (withEventsField_btnExit != null)
					withEventsField_btnExit.Click -= btnExit_Click;
				withEventsField_btnExit = value;
				if (withEventsField_btnExit != null)
					withEventsField_btnExit.Click += btnExit_Click;
			}
		}

		internal ContextMenu cMenuForm;
		private MenuItem withEventsField_cMenuScanEntry;
		/// <summary>
		/// Same pattern as btnExit: assigning the menu item attaches cMenuScanEntry_Click to it.
		/// </summary>
		internal MenuItem cMenuScanEntry
		{
			get { return withEventsField_cMenuScanEntry; }
			set
			{
				if (withEventsField_cMenuScanEntry != null)
					withEventsField_cMenuScanEntry.Click -= cMenuScanEntry_Click;
				withEventsField_cMenuScanEntry = value;
				if (withEventsField_cMenuScanEntry != null)
					withEventsField_cMenuScanEntry.Click += cMenuScanEntry_Click;
			}
		}
		#endregion
	}
}
