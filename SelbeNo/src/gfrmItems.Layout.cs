/*
 * Builds the item screen and handles its scanner feedback, menus, pallet and pack codes, and the
 * wide-mode side panel. InitializeComponent places the header, the main panel holder, the grid,
 * the input panel and the button panel in a vertical left column inside a horizontal main layout,
 * with a right column added at zero percent width. Scanned direct codes pass through three steps
 * in order: CheckDirectCode opens a capture, CollectDirectCode appends characters, and
 * HandleDirectCR applies the text to a pallet or pack slot through SetTrackingOrMark. The shared
 * sLastDirectCode, sLastDirectString and bDirectCodeActive fields carry the capture between those
 * calls. When the form is wide, UpdateAdditionalInfo fills the comment and image controls, and the
 * browser's DocumentCompleted handler finishes showing the image.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SelbeNo
{
	public partial class gfrmItems : FormBase, IWideMode
	{
		

		#region Column Headers

		private string sPackMark = string.Empty;

		private string sPackCode = string.Empty;

		private string sPackWeight = string.Empty;

		private string sPackDimensions = string.Empty;

		private string sPalletWeight = string.Empty;

		private string sPalletDimensions = string.Empty;

		private string sPalletTracking = string.Empty;

		private string sPalletMark = string.Empty;


		private string sPalletCode = string.Empty;

		private string sClickedBin = string.Empty;

		private string sTareBtnAction = string.Empty;
		private string sBinTransferRef = string.Empty;
		private string sBinTransferFixedRef = string.Empty;

		/// <summary>
		/// The direct-code capture state: CheckDirectCode sets the code letter, CollectDirectCode
		/// appends the scanned text, and HandleDirectCR reads both.
		/// </summary>
		private string sLastDirectCode = string.Empty;
		private string sLastDirectString = string.Empty;
		private string sZeroAllowed = "No";

		private string sTransferBin = string.Empty;

		/// <summary>
		/// Starts as a detached TextBox rather than null, so the field has a value before any real
		/// input field is assigned to it.
		/// </summary>
		private TextBox FocusedField = new TextBox();

		//--------------------------------------

		private string Bin = string.Empty;
		private string Lot = string.Empty;
		private string Serial = string.Empty;
		private string DefaultBin = string.Empty;

		private string lastItemId = string.Empty;
		private List<string> hasViewedList = new List<string>();

		/// <summary>
		/// Starts at -1, which is outside the zero-based range of grid row indexes.
		/// </summary>
		private int HoldSelectedItem = - 1;

		#endregion

		
		/// <summary>
		/// The horizontal root layout; InitializeComponent gives llLeft 100 percent and llRight 0
		/// percent of its width.
		/// </summary>
		private LinearLayoutPanel llMain = new LinearLayoutPanel(Orientation.Horizontal) { BackColor = GlobalInfo.gblBackColor };
		private LinearLayoutPanel llLeft = new LinearLayoutPanel(Orientation.Vertical) {	BackColor = GlobalInfo.gblBackColor };
		private LinearLayoutPanel llRight = new LinearLayoutPanel(Orientation.Vertical) { BackColor = GlobalInfo.gblBackColor };

		private LinearLayoutPanel llImages = new LinearLayoutPanel(Orientation.Vertical) { BackColor = GlobalInfo.gblBackColor };
		private LinearLayoutPanel llComments = new LinearLayoutPanel(Orientation.Vertical) { BackColor = GlobalInfo.gblBackColor };

		#region Designer

		/// <summary>
		/// Load, Deactivate, ResizeEnd and FormClosing are form events raised after construction,
		/// so the handlers are attached before the controls they use are built by
		/// InitializeComponent.
		/// </summary>
		public gfrmItems() : base(GlobalInfo.gblProgram)
		{
			//This call is required by the Windows Form Designer.
			FormClosing += gfrmItems_FormClosing;
			ResizeEnd += gfrmItems_ResizeEnd;
			Load += frm_Load;
			Deactivate += frm_Deactivate;
			InitializeComponent();
		}

		//Form overrides dispose to clean up the component list.
		[DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			// Components are released only on an explicit Dispose; the finalizer path goes
			// straight to the base class.
			if (disposing)
			{
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.

		private void InitializeComponent()
		{
        this.AskQuery = new SelbeNo.AskQueryClass();
        this.lblHeader = new System.Windows.Forms.Label();
        this.dgItems = new SelbeNo.gcntDataGrid();
        this.cMenuItems = new System.Windows.Forms.ContextMenu();
        this.cMenuClear = new System.Windows.Forms.MenuItem();
        this.cMenuChange = new System.Windows.Forms.MenuItem();
        this.cMenuComments = new System.Windows.Forms.MenuItem();
        this.cMenuBins = new System.Windows.Forms.MenuItem();
        this.PanelInput = new System.Windows.Forms.Panel();
        this.btnGo = new System.Windows.Forms.Button();
        this.txtInput = new System.Windows.Forms.TextBox();
        this.cMenuForm = new System.Windows.Forms.ContextMenu();
        this.cMenuScanEntry = new System.Windows.Forms.MenuItem();
        this.displayWebImage = new System.Windows.Forms.WebBrowser();
        this.displayComments = new SelbeNo.gcntlInfoS();
        this.mainPanelHolder = new System.Windows.Forms.Panel();
        this.PanelBtns = new System.Windows.Forms.Panel();
        ((System.ComponentModel.ISupportInitialize)(this.dgItems)).BeginInit();
        this.PanelInput.SuspendLayout();
        this.SuspendLayout();
        // 
        // displayWebImage
        // 
        this.displayWebImage.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.displayWebImage_DocumentCompleted);
        this.displayWebImage.Visible = false;
        // 
        // displayComments
        // 
        this.displayComments.Visible = false;
        // 
        // lblHeader
        // 
        this.lblHeader.Location = new System.Drawing.Point(9, 3);
        this.lblHeader.Name = "lblHeader";
        this.lblHeader.Size = new System.Drawing.Size(222, 21);
        this.lblHeader.TabIndex = 25;
        this.lblHeader.Text = GlobalInfo.Translation.Translate("Stock Code Detail");
        this.lblHeader.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        // 
        // dgItems
        // 
        this.dgItems.BackgroundColor = System.Drawing.Color.FromArgb(System.Convert.ToInt32(System.Convert.ToByte(128)), System.Convert.ToInt32(System.Convert.ToByte(128)), System.Convert.ToInt32(System.Convert.ToByte(128)));
        this.dgItems.CaptionVisible = false;
        this.dgItems.DataMember = "";
        this.dgItems.HeaderForeColor = System.Drawing.SystemColors.ControlText;
        this.dgItems.Location = new System.Drawing.Point(3, 176);
        this.dgItems.Name = "dgItems";
        this.dgItems.ParentRowsVisible = false;
        this.dgItems.ReadOnly = true;
        this.dgItems.RowHeadersVisible = false;
        this.dgItems.RowHeaderWidth = 10;
        this.dgItems.Size = new System.Drawing.Size(236, 43);
        this.dgItems.TabIndex = 2;
        // 
        // cMenuItems
        // 
        this.cMenuItems.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.cMenuClear,
            this.cMenuChange,
            this.cMenuBins,
            this.cMenuComments});
        // 
        // cMenuClear
        // 
        this.cMenuClear.Index = 0;
        this.cMenuClear.Text = GlobalInfo.Translation.Translate(SelbeNo.R.gcClear);
        // 
        // cMenuChange
        // 
        this.cMenuChange.Index = 1;
        this.cMenuChange.Text = GlobalInfo.Translation.Translate("Change");
        // 
        // cMenuBins
        // 
        this.cMenuBins.Index = 2;
        this.cMenuBins.Text = GlobalInfo.Translation.Translate("Bins");
        // 
        // cMenuComments
        // 
        this.cMenuBins.Index = 3;
        this.cMenuComments.Text = GlobalInfo.Translation.Translate("Comments");
        // 
        // PanelInput
        // 
        this.PanelInput.Controls.Add(this.btnGo);
        this.PanelInput.Controls.Add(this.txtInput);
        this.PanelInput.Location = new System.Drawing.Point(9, 225);
        this.PanelInput.Name = "PanelInput";
        this.PanelInput.Size = new System.Drawing.Size(230, 27);
        this.PanelInput.TabIndex = 27;
        // 
        // btnGo
        // 
        this.btnGo.BackColor = System.Drawing.SystemColors.ButtonFace;
        this.btnGo.Location = System.Drawing.Scaling.Scaled(new Point(166, 0));
        this.btnGo.Name = "btnGo";
        this.btnGo.Size = System.Drawing.Scaling.Scaled(new Size(31, 20));
        this.btnGo.TabIndex = 7;
        this.btnGo.Text = GlobalInfo.Translation.Translate("Go");
        this.btnGo.UseVisualStyleBackColor = false;
        this.btnGo.Font = System.Drawing.Scaling.Scaled(this.btnGo.Font);
        // 
        // txtInput
        // 
        this.txtInput.Location = System.Drawing.Scaling.Scaled(new Point(33, 0));
        this.txtInput.Name = "txtInput";
        this.txtInput.Size = System.Drawing.Scaling.Scaled(new Size(127, 20));
        this.txtInput.TabIndex = 6;
        this.txtInput.Font = System.Drawing.Scaling.Scaled(this.txtInput.Font);
        // 
        // PanelBtns
        // 
        this.PanelBtns.Name = "PanelBtns";
        this.PanelBtns.Size = new System.Drawing.Size(235, 13);
        this.PanelBtns.Location = new System.Drawing.Point(9, 225);
        this.PanelBtns.TabIndex = 28;
        this.PanelBtns.Visible = true;
        // 
        // cMenuForm
        // 
        this.cMenuForm.MenuItems.Add(this.cMenuScanEntry);
        // 
        // cMenuScanEntry
        // 
        this.cMenuScanEntry.Index = 0;
        this.cMenuScanEntry.Text = GlobalInfo.Translation.Translate(SelbeNo.R.gcScanEntry);
        var scaledPadding = System.Drawing.Scaling.Scaled(new Padding(3, 0, 3, 3));
        llLeft.LayoutMargin = scaledPadding;
        this.llLeft.AddControl(this.lblHeader, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, System.Drawing.Scaling.Scaled(new Size(0, 21)).Height);
        this.llLeft.AddControl(this.mainPanelHolder, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.SizeToContents, 0);
        this.llLeft.AddControl(this.dgItems, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Percent, 100);
        this.llLeft.AddControl(this.PanelInput, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.SizeToContents, 0);
        this.llLeft.AddControl(this.PanelBtns, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.SizeToContents, 0);

        SetWidviewContents();

        this.llComments.AddControl(this.displayComments, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Percent, 100);

        this.llImages.LayoutMargin = new Padding(0, 0, 0, 0);
        this.llImages.AddControl(this.displayWebImage, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Percent, 100);

        this.llMain.Dock = System.Windows.Forms.DockStyle.Fill;
        this.llMain.AddControl(this.llLeft, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Percent, 100);
        this.llMain.AddControl(this.llRight, LinearLayoutPanel.LayoutModes.Percent, 0, LinearLayoutPanel.LayoutModes.Percent, 100);
        this.llMain.LayoutRefreshed += (s, e) => gfrmItems_Resize(this, null);

        this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.BackColor = System.Drawing.SystemColors.Window;
        this.ClientSize = new System.Drawing.Size(428, 300);

        this.Controls.Add(this.llMain);
        this.Name = "gfrmItems";
        ((System.ComponentModel.ISupportInitialize)(this.dgItems)).EndInit();
        this.PanelInput.ResumeLayout(false);
        this.PanelInput.PerformLayout();
        this.ResumeLayout(false);
		}
		/// <summary>
		/// Assigning the label moves the MouseClick handler from the old instance to the new one,
		/// so a replaced label keeps exactly one subscription and the old one keeps none.
		/// </summary>
		internal Label lblHeader {
			get { return withEventsField_lblHeader; }
			set {
				if (withEventsField_lblHeader != null) {
					withEventsField_lblHeader.MouseClick -= lblHeader_MouseClick;
				}
				withEventsField_lblHeader = value;
				if (withEventsField_lblHeader != null) {
					withEventsField_lblHeader.MouseClick += lblHeader_MouseClick;
				}
			}
		}

		/// <summary>
		/// Same pattern as lblHeader for four grid events, so swapping the grid cannot leave
		/// handlers attached to a discarded instance.
		/// </summary>
		internal gcntDataGrid dgItems {
			get { return withEventsField_dgItems; }
			set {
				if (withEventsField_dgItems != null) {
					withEventsField_dgItems.MouseDown -= dgItems_MouseDown;
					withEventsField_dgItems.MouseUp -= dgItems_MouseUp;
					withEventsField_dgItems.ColumnSorted -= dgItems_ColumnSorted;
					withEventsField_dgItems.Scroll -= dgItems_Scroll;
				}
				withEventsField_dgItems = value;
				if (withEventsField_dgItems != null) {
					withEventsField_dgItems.MouseDown += dgItems_MouseDown;
					withEventsField_dgItems.MouseUp += dgItems_MouseUp;
					withEventsField_dgItems.ColumnSorted += dgItems_ColumnSorted;
					withEventsField_dgItems.Scroll += dgItems_Scroll;
				}
			}
		}



		#endregion

		#region Wide mode

		private void CheckWideMode()
		{
			// The comparison is strict, so a form exactly as wide as the scaled 430 threshold
			// stays in narrow mode.
			WideMode = Width > System.Drawing.Scaling.Scaled(new Size(430, 0)).Width;
		}

		private void dgItems_Scroll(object sender, EventArgs e)
		{
			// Scrolling the grid would otherwise leave focus on the grid, so it is handed back
			// through SetFocus.
			SetFocus();
		}
		#endregion

		#region State Updates
		private void CreateStatusArea()
		{
			// Builds the status strip and its single label; ClearError and DisplayError write to
			// tsLabel, so this must run before either of them.
			StatusStrip = new StatusStrip();
			StatusStrip.SuspendLayout();
			tsLabel = new ToolStripStatusLabel();
			StatusStrip.Items.AddRange(new ToolStripItem[] { tsLabel });
			StatusStrip.Location = new Point(0, 284);
			StatusStrip.Name = "StatusStrip";
			StatusStrip.Size = new Size(411, 22);
			StatusStrip.TabIndex = 28;
			StatusStrip.Text = GlobalInfo.Translation.Translate("StatusStrip1");
			tsLabel.Name = "tsLabel";
			tsLabel.Size = new Size(0, 17);

			Controls.Add(StatusStrip);
			StatusStrip.ResumeLayout(false);
			StatusStrip.PerformLayout();
		}

		private void ValidResponse()
		{
			if (GlobalInfo.Info.ErrSound) {
				// The sound is optional, but the success beep below always follows after the error
				// state is cleared.
				Window.Play("Valid");
			}
			ClearError();
			Window.Beep(GlobalInfo.Info.BeepSuccess, 0);
		}

		private void ClearError()
		{
			if (GlobalInfo.Info.ErrColor) {
				BackColor = GoodBackColor;
			}
			tsLabel.Text = string.Empty;
			tsLabel.BackColor = System.Drawing.SystemColors.Window;
		}

		private void DisplayError(string msg)
		{
			// The popup, the sound-or-beep choice and the red background are each controlled by
			// their own setting; the status label text is always written.
			if (GlobalInfo.Info.ErrPopup) {
				Window.mBoxErrorAsync(msg);
			}

			if (GlobalInfo.Info.ErrSound) {
				Window.Play("Error");
			} else {
				// The plain beep is only used when sounds are off, so an error never gives both a
				// sound and a beep.
				Window.Beep(GlobalInfo.Info.BeepFailure, 16);
			}

			if (GlobalInfo.Info.ErrColor) {
				BackColor = Color.Red;
			}
			tsLabel.Text = GlobalInfo.Translation.Translate("Last Error") + ": " + msg;
			tsLabel.BackColor = System.Drawing.SystemColors.Window;
		}

		private void DisplayMessage(string msg)
		{
			// Blocks until the user presses OK, unlike the asynchronous error box in DisplayError.
			System.Windows.Forms.MessageBox.Show(msg, GlobalInfo.gblSystemName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
		}

		#endregion

		private void CreateMainMenu()
		{


			// Builds a View menu and an Actions menu, then adds query, module and help menus.
			mainMenu = gmdlMenus.CreateMenu(this);
			MenuView = new MenuItem();
			MenuViewCompleted = new MenuItem();
			MenuViewCodes = new MenuItem();
			MenuViewExpected = new MenuItem();
			MenuViewDetails = new MenuItem();
			MenuViewHistory = new MenuItem();
			MenuViewFill = new MenuItem();

			MenuViewComments = new MenuItem();

			MenuActions = new MenuItem();
			MenuActionsPack = new MenuItem();
			MenuActionsTare = new MenuItem();
			MenuActionsReloadData = new MenuItem();
			MenuActionsSave = new MenuItem();
			MenuActionsVerify = new MenuItem();
			MenuActionsPicks = new MenuItem();
			MenuActionsImages = new MenuItem();

			mainMenu.MenuItems.Add(MenuView);
			mainMenu.MenuItems.Add(MenuActions);

			MenuView.MenuItems.Add(MenuViewCompleted);
			MenuView.MenuItems.Add(MenuViewCodes);
			MenuView.MenuItems.Add(MenuViewExpected);
			MenuView.MenuItems.Add(MenuViewDetails);
			MenuView.MenuItems.Add(MenuViewHistory);
			MenuView.MenuItems.Add(MenuViewFill);

			MenuView.MenuItems.Add(MenuViewComments);

			MenuView.Text = GlobalInfo.Translation.Translate(R.gcView);
			MenuViewCompleted.Text = GlobalInfo.Translation.Translate("Completed Lines");
			MenuViewCompleted.Click += MenuViewCompleted_Click;
			MenuViewCodes.Text = GlobalInfo.Translation.Translate(R.gcScanCodes);
			MenuViewCodes.Click += MenuViewCodes_Click;
			MenuViewExpected.Text = GlobalInfo.Translation.Translate(R.gcExpected);
			MenuViewExpected.Click += MenuViewExpected_Click;
			MenuViewDetails.Text = GlobalInfo.Translation.Translate(R.gcDetails);
			MenuViewDetails.Click += MenuViewDetails_Click;
			MenuViewHistory.Text = GlobalInfo.Translation.Translate("History");
			MenuViewHistory.Click += MenuViewHistory_Click;
			MenuViewFill.Text = GlobalInfo.Translation.Translate("Filled Percentage");
			MenuViewFill.Click += MenuViewFill_Click;

			MenuViewComments.Text = GlobalInfo.Translation.Translate("Comments");
			MenuViewComments.Click += MenuViewComments_Click;

			MenuActions.MenuItems.Add(MenuActionsPack);
			MenuActions.MenuItems.Add(MenuActionsTare);
			MenuActions.MenuItems.Add(MenuActionsReloadData);
			MenuActions.MenuItems.Add(MenuActionsVerify);
			MenuActions.MenuItems.Add(MenuActionsSave);
			MenuActions.MenuItems.Add(MenuActionsImages);
			// Update Picks is both added and wired only in split mode; the two checks use the same
			// condition, so the item never appears without its handler.
			if (GlobalInfo.Options.IsSplit())
				MenuActions.MenuItems.Add(MenuActionsPicks);
			MenuActions.Text = GlobalInfo.Translation.Translate(R.gcActions);
			if (GlobalInfo.Options.IsSplit())
			{
				MenuActionsPicks.Text = GlobalInfo.Translation.Translate("Update Picks");
				MenuActionsPicks.Click += MenuActionsPicks_Click;
			}
			MenuActionsReloadData.Text = GlobalInfo.Translation.Translate("Refresh Data");
			MenuActionsReloadData.Click += MenuActionsReloadData_Click;
			MenuActionsSave.Text = GlobalInfo.Translation.Translate(R.gcSave);
			MenuActionsSave.Click += MenuActionsSave_Click;
			MenuActionsVerify.Text = GlobalInfo.Translation.Translate("Verify");
			MenuActionsVerify.Click += MenuActionsVerify_Click;
			MenuActionsPack.Text = GlobalInfo.Translation.Translate("Pack");
			MenuActionsPack.Click += MenuActionsPack_Click;
			MenuActionsTare.Text = GlobalInfo.Translation.Translate("Tare");
			MenuActionsTare.Click += MenuActionsTare_Click;
			MenuActionsImages.Text = GlobalInfo.Translation.Translate("Images");
			MenuActionsImages.Click += MenuActionsImages_Click;

			gmdlMenus.AddQueries(this, lclMenuQuery); // If there are programmatically activated queries

			gmdlMenus.AddModules(this);
			gmdlMenus.AddHelp(this);
		}

		private void lclMenuQuery(object sender, EventArgs e)
		{
			// The cast assumes the sender is a gmdlMenus.MyMenuItem and throws
			// InvalidCastException for any other sender.
			var myItem = (gmdlMenus.MyMenuItem)sender;
			PerformQuery(myItem.Query, string.Empty, string.Empty, string.Empty);
		}

		#region Menu Items


		private void MenuViewCompleted_Click(object sender, EventArgs e)
		{
			// Each toggle flips its flag, mirrors it in the menu check mark and reloads the data
			// so the grid matches the new view.
			lclShowCompleted = !lclShowCompleted;
			MenuViewCompleted.Checked = lclShowCompleted;
			LoadData();
		}

		private void MenuViewHistory_Click(object sender, EventArgs e)
		{
			bHistoryView = !bHistoryView;
			MenuViewHistory.Checked = bHistoryView;
			LoadData();
		}

        private void MenuViewFill_Click(object sender, EventArgs e)
        {

            // The default fill rate comes from the item data and is replaced only when a positive
            // RemainingQty option exists.
            decimal fillRate = GlobalInfo.Items.FillRate();

            //Check if the user has manually updated remaining qty
            decimal filledQty = GlobalInfo.Items.FilledQty();
            int remainingQty = GlobalInfo.Options.ReadInteger("RemainingQty", "");
            if (remainingQty > 0)
                fillRate = (filledQty / remainingQty);

            Window.mBox("Current fill = " + fillRate.ToString("#0.##%"));
        }

		private void MenuViewComments_Click(object sender, EventArgs e)
		{
			// A real menu click passes a non-null sender and shows the comments as active; a call
			// with a null sender shows them without activating them.
			bool isActive = sender != null;
			DisplayInfo.Type = gcntlInfo.eInfoType.eInfoTypeComments;
			DisplayInfo.Line = 0;
			DisplayInfo.Show("Comments", isActive);
		}

		#endregion

		private void btnAuto_Click(object sender, EventArgs e)
		{
			AutoSelected();
		}

		private void btnRefresh_Click(object sender, EventArgs e)
		{
			bool lRefresh = false;
			// UpdateOtherPicks reports through the ref flag whether anything changed, and the grid
			// is reloaded only in that case.
			gmdlMain.UpdateOtherPicks(ref lRefresh);
			if (lRefresh)
				LoadData();
		}

		private void btnLot_Click(object sender, EventArgs e)
		{
			//Show available lots and their bin locations
			if (GlobalInfo.Items.LookUp(tbStock.Text))
			{ //Sometimes the Lot Select query is called before the stock is received. This makes sure the stock is up to date.
				// The flag is raised before the query runs so it is already set while the lot
				// query is open.
				bAltLotQueryActive = true;
				string lot = PerformQuery(gfrmQuery.eQueryType.StockCode, GlobalInfo.Items.StockCode, GlobalInfo.Items.Warehouse, "INVLOT");
				// An empty result, such as from a cancelled query, leaves the current lot text
				// unchanged.
				if (!string.IsNullOrEmpty(lot))
					tbLot.Text = lot;
			}
		}

		#region Zero qty detection

		//Called before code is actionated
		private void CheckDirectCode(string Code, string Info, ref bool Valid, ref bool Collect)
		{

			// Every call resets the capture, so a previous unfinished scan can never leak into the
			// next one.
			Valid = false;
			bDirectCodeActive = false;
			sLastDirectCode = string.Empty;
			sLastDirectString = string.Empty;

			// Only V, X, Y and Z start a capture; any other letter leaves Valid false and
			// bDirectCodeActive false.
			switch (Code)
			{
				case "V":
					bDirectCodeActive = true; //Standard Mark
					break;
				case "X":
					bDirectCodeActive = true; //Negative Mark
					break;
				case "Y":
					bDirectCodeActive = true; //Standard SSCC (Tracking)
					break;
				case "Z":
					bDirectCodeActive = true; //Negative SSCC
					break;

			}

			if (bDirectCodeActive)
			{
				Valid = true;
				sLastDirectCode = Code;
				// Collect is only ever set to true here, so for other letters the caller's own
				// value is left as it was.
				Collect = true;
			}

		}

		//Called after code is ready
		private void CollectDirectCode(string Code)
		{

			if (!bDirectCodeActive)
				return;

			// Characters accumulate in arrival order; after a V, the inputs "A", "B" and "C" leave
			// "ABC" for HandleDirectCR.
			sLastDirectString += Code;

		}

		//Called after code is ready
		private void HandleDirectCR(object sender, ref bool MoveFocus)
		{

            if (bDirectCodeActive)
            {

                // The carriage return ends the captured code rather than moving to the next field.
                MoveFocus = false;

                //-----------------------------

                switch (sLastDirectCode)
                {
                    case "V":
                        // The boolean selects a pallet (true) or a pack (false): V stores a pallet
                        // mark, X a pack mark, Y pallet tracking and Z pack tracking.
                        SetTrackingOrMark(true, "Mark", sLastDirectString);
                        break;
                    case "X":
                        SetTrackingOrMark(false, "Mark", sLastDirectString);
                        break;
                    case "Y":
                        SetTrackingOrMark(true, "Tracking", sLastDirectString);
                        break;
                    case "Z":
                        SetTrackingOrMark(false, "Tracking", sLastDirectString);
                        break;

                }

                // Only the flag is cleared here; the collected text is reset by the next
                // CheckDirectCode.
                bDirectCodeActive = false;
            }
        }

        #endregion






		private void SetTareTracking(string ID)
		{

			//Receiving Safety
			string exists = GlobalInfo.Options.ReadSubCode("PalletTracking", ID);
			// A stored tare number for this ID means it was already logged, so the tare is
			// reopened instead of recording it again; int.Parse throws FormatException if the
			// stored value is not a whole number.
			if (!string.IsNullOrEmpty(exists))
			{
				GlobalInfo.Options.GoToTare(int.Parse(exists)); //We're going to a tare that already exists
			}
			//There is no pallet tracking data stored currently
			else if (GlobalInfo.Options.TareStatus == (int)clsOptions.eStatus.eStatusClosed)
			{
				// A closed tare is reopened and the ID becomes the first code on it.
				GlobalInfo.Options.TareStatus = clsOptions.eStatus.eStatusInProcess;
				//Set the counter to 1 for this ID
				GlobalInfo.Options.SaveOption("PalletTracking", GlobalInfo.Options.CurrentTare.ToString(), ID);
			}
			//This ID has not been logged in the current tare so add it
			else
			{
				exists = GlobalInfo.Options.ReadOption("PalletTracking", GlobalInfo.Options.CurrentTare.ToString());
				//Check for an empty tare (required for box pallets)
				if (string.IsNullOrEmpty(exists)) //The current tare is empty, add the new code and leave the tare open.
					GlobalInfo.Options.SaveOption("PalletTracking", GlobalInfo.Options.CurrentTare.ToString(), ID);
				else
				{ //The current tare has a code logged which is different to our new code (checked above, ID is different)
				  //Close the tare and create a new one
					GlobalInfo.Options.TareStatus = clsOptions.eStatus.eStatusClosed;
					// CurrentTare is read after the closed-then-in-process pair, so the ID is
					// saved under whichever tare is current once the status has been set again.
					GlobalInfo.Options.TareStatus = clsOptions.eStatus.eStatusInProcess;
					GlobalInfo.Options.SaveOption("PalletTracking", GlobalInfo.Options.CurrentTare.ToString(), ID);
				}
			}

			// The header is refreshed on every path so it shows the tare that is now current.
			RefreshHeader();
		}

		private void SetTrackingOrMark(bool Tare, string Code, string ID)
		{

			string sCode = string.Empty; //Options Key
			clsOptions.eStatus eStatus = clsOptions.eStatus.eStatusClosed;
			string sCurID = string.Empty;

			bool lRefreshPack = false; //Flag to hadle case when packs share the same tracking code

			if (Tare)
			{
				// The option key joins the target and the code kind; for example, true with
				// "Tracking" gives "PalletTracking", the same key SetTareTracking uses.
				sCode = "Pallet" + Code;
				eStatus = GlobalInfo.Options.TareStatus;
				sCurID = GlobalInfo.Options.CurrentTare.ToString();
			}
			else
			{
				sCode = "Pack" + Code;
				eStatus = GlobalInfo.Options.PackStatus;
				sCurID = GlobalInfo.Options.CurrentPack.ToString();
			}

			//First we check if THIS WAS ACTUALLY EXPECTED
			//sCur is now a numerical reference to one of the Tare / Pack
			string sResult = GlobalInfo.Options.ReadSubCode(sCode, ID);
			// A known ID jumps to the tare or pack it was recorded on, and nothing is saved.
			if (!string.IsNullOrEmpty(sResult)) //The tracking code matched one in the list of expected tares
			{
				if (Tare)
				{
					GlobalInfo.Options.GoToTare(int.Parse(sResult));
				}
				else
				{
					GlobalInfo.Options.GoToPack(int.Parse(sResult));
				}
			}
			else if (eStatus == (int)clsOptions.eStatus.eStatusClosed) //No existing data, be this tare / pack
			{
				// With nothing open, the code starts a fresh tare or pack through the refresh step
				// below.
				lRefreshPack = true;
			}
			else //We are in an existing tare / pack
			{

				//Check for an existing value
				sResult = GlobalInfo.Options.ReadOption(sCode, sCurID);
				if (string.IsNullOrEmpty(sResult))
				{
					// An empty slot on the open tare or pack simply takes the new ID.
					GlobalInfo.Options.SaveOption(sCode, sCurID, ID);
				}
				else
				{ //We are about to overwrite an existing tracking code
					// A slot that already holds a different code is not overwritten; the ID goes
					// to a fresh tare or pack instead.
					lRefreshPack = true;
				}

			}

			if (lRefreshPack)
			{
				if (Tare)
				{
					GlobalInfo.Options.TareStatus = clsOptions.eStatus.eStatusClosed;
					GlobalInfo.Options.TareStatus = clsOptions.eStatus.eStatusInProcess;
					// The ID is saved under the value read after the status change, not under
					// sCurID, which was captured before it.
					GlobalInfo.Options.SaveOption(sCode, GlobalInfo.Options.CurrentTare.ToString(), ID);
				}
				else
				{
					GlobalInfo.Options.PackStatus = clsOptions.eStatus.eStatusClosed;
					GlobalInfo.Options.PackStatus = clsOptions.eStatus.eStatusInProcess;
					GlobalInfo.Options.SaveOption(sCode, GlobalInfo.Options.CurrentPack.ToString(), ID);
				}
			}

			RefreshHeader();


		}

		#region Dynamic Button Handling

		private void SetupButtons()
		{
			// Layout is suspended while the nine buttons are added and resumed once, so PanelBtns
			// is laid out a single time.
			PanelBtns.SuspendLayout();


			btnClose = SetupButton("Close");
			btnTare = SetupButton("Tare");
			btnPack = SetupButton("Pack");

			btnRefresh = SetupButton("Refresh");
			btnAuto = SetupButton("Auto");
			btnPut = SetupButton("Put");
			btnPull = SetupButton("Pull");
			btnX = SetupButton("X");
			// The Qty button is named btnQty but shows the translated text "AQ".
			btnAskQty = SetupButton("Qty", "AQ");

			PanelBtns.ResumeLayout(true);

		}

		private Button SetupButton(string Name)
		{
			return SetupButton(Name, string.Empty);
		}

		private Button SetupButton(string Name, string Text)
		{
			//This is the default button style
			var newButton = new Button();
			newButton.Location = cChain.Point(3, 0);
			// The control name is always "btn" plus Name, while the caption defaults to Name only
			// when no separate Text is given.
			newButton.Name = "btn" + Name;
			newButton.Size = cChain.Size(45, 20);
			newButton.Font = cChain.SizedFont(newButton);
			if (string.IsNullOrEmpty(Text))
				newButton.Text = Name;
			else
				newButton.Text = Text;

			// Translation runs after the caption is chosen, so both the default and an explicit
			// text pass through it.
			newButton.Text = GlobalInfo.Translation.Translate(newButton.Text);

			newButton.BackColor = SystemColors.ButtonFace;
			newButton.UseVisualStyleBackColor = false;
			// The button is added straight to PanelBtns, so this must run after
			// InitializeComponent has created that panel.
			PanelBtns.Controls.Add(newButton);

			return newButton;
		}

		#endregion

		#region Additional Info
		/// <summary>
		/// Update the wide mode additional info area
		/// </summary>
		/// <remarks></remarks>
		private void UpdateAdditionalInfo()
		{
			// Nothing changes in narrow mode; the side controls keep whatever state they had.
			if (WideMode == true)
			{
				displayComments.Type = gcntlInfoS.eInfoType.eInfoTypeComments;

				if (tbStock != null && !string.IsNullOrEmpty(tbStock.Text))
				{
					if (LineComments == 0)
					{
						// Line comments are shown only when LineComments is non-zero, using the
						// item's line and its parent line.
						displayComments.Visible = false;
					}
					else
					{
						displayComments.Visible = true;
						displayComments.Line = GlobalInfo.Items.Line;
						displayComments.AlternateLine = GlobalInfo.Items.ParentLine;
						displayComments.Show("Comments for " + GlobalInfo.Items.StockCode);
					}

					// The image stays hidden until DocumentCompleted decides whether the loaded
					// page can be shown.
					displayWebImage.Visible = false;
					string ImageMM = null;
					string ImageURL = null;
					ImageURL = GlobalInfo.Info.FindIfExists("ImageURL", gclsInfo.eProgram.eUnknown, "None");
					ImageMM = GlobalInfo.Info.FindIfExists("ImageMM", gclsInfo.eProgram.eUnknown, string.Empty);
					// ImageURL defaults to "None", which has four characters, so this message
					// appears only when ImageURL is set to an empty value and ImageMM is empty
					// too.
					if (ImageMM.Length == 0 && ImageURL.Length == 0)
					{
						System.Windows.Forms.SharedOS.Clear(displayWebImage);
						displayWebImage.DocumentText = "Image display is not configured";
						return;
					}

					//Get Image URL from COMQMM data store
					//And it will already be the complete/valid/exact URL
					string comURL = string.Empty;
					if (ImageMM != null && ImageMM.Length > 0)
					{
						// The COMQMM lookup takes priority; the URL template is used only when it
						// returns nothing.
						comURL = Post.COMQMM(GlobalInfo.Items.StockCode, ImageMM);
					}

					//Default to old technique based on what is configured in *SETTINGS
					if (comURL == null || comURL.Length == 0)
					{
						comURL = ParseDisplayURL(GlobalInfo.Items.StockCode, ImageURL);
					}

					try
					{
						if (string.IsNullOrEmpty(comURL))
						{
							displayWebImage.DocumentText = "No image available";
						}
						else
						{
							Uri theUrl = new Uri(comURL);
							// Uri overloads ==, so an address equal to the one already shown does
							// not reload the page.
							if(displayWebImage.Url != theUrl)
								displayWebImage.Url = new Uri(comURL);
						}
					}
					catch (Exception exc)
					{
						System.Windows.Forms.SharedOS.Clear(displayWebImage);
						displayWebImage.DocumentText = "Problem encountered displaying image";
						gmdlUtility.WriteDebug("Visual image display url", comURL);
						gmdlUtility.WriteDebug("Visual image display error", exc.Message);
					}
				} else {
					System.Windows.Forms.SharedOS.Clear(displayWebImage);
					// With no stock code there is no image, and only the general comments can
					// show, when OrderComments is non-zero.
					displayWebImage.Visible = false;

					if (OrderComments == 0)
					{
						displayComments.Visible = false;
					}
					else
					{
						displayComments.Visible = true;
						displayComments.Line = 0;
						displayComments.AlternateLine = 0;
						displayComments.Show("Comments");
					}
				}
			}
		}

		private void displayWebImage_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{

			// Text set through DocumentText also loads as a document, so messages reach this
			// handler and are made visible at the end.
			displayWebImage.Document.Body.SetAttribute("scroll", "no");

			HtmlElementCollection list = displayWebImage.Document.GetElementsByTagName("img");
			for(int i = 0; i < list.Count; i++)
            {
				HtmlElement ele = list[i];
				int width = ele.ClientRectangle.Width;
				int height = ele.ClientRectangle.Height;
				// Each image is scaled along its longer side; 800 by 600 gets "Width: 100%", while
				// a square image gets "Height: 100%" because the comparison is strict.
				ele.Style = $"{((width > height) ? "Width" : "Height")}: 100%";
			}

			//Now check if the image is actuall avaialble
			string title = displayWebImage.Document.Title;
			// Both checks must pass: "404" anywhere and "ERROR" in any letter case, so a title of
			// only "404 Not Found" does not count as an error page.
			if(title.Contains("404") && title.ToUpper().Contains("ERROR"))
            {
				System.Windows.Forms.SharedOS.Clear(displayWebImage);
				displayWebImage.DocumentText = "No Image Available";
				return;
			}

			displayWebImage.Visible = true;
		}

		/// <summary>
		/// The url parameter receives the stock code that replaces the token in the configured
		/// ImageURL.
		/// </summary>
		private string ParseDisplayURL(string url, string ImageURL)
		{

			int imgStart = -1;
			int imgEnd = -1;
			// The default "None" means no template is configured, and the empty result shows "No
			// image available".
			if (ImageURL == "None")
			{
				return string.Empty;
			}
			else
			{ //We have an address configured

				if (imgStart == -1)
				{
					// The search is done on a lower-cased copy, so "<StockCode>" and "<STOCKCODE>"
					// also match; a template without the token returns an empty string.
					imgStart = ImageURL.ToLower().IndexOf("<stockcode>");
					if (imgStart == -1)
						return string.Empty;
					// 11 is the length of "<stockcode>", so imgEnd points just past the token.
					imgEnd = imgStart + 11; //The length of this token
											//Check for inaccurate string length
					if (imgEnd > ImageURL.Length)
					{ //Token is at the very end of the string, so leave the next token identifier starting point as -1
						imgEnd = -1;
					}
				}

			}

			// Only the first token is replaced; for example, "img/<StockCode>.jpg" with stock A100
			// gives "img/A100.jpg".
			string Out = ImageURL.Substring(0, imgStart) + url;
			if (imgEnd >= 0) //there is extra after this token
			{
				Out = Out + ImageURL.Substring(imgStart + 11);
			}

			return Out;
		}
		#endregion
	}

}
