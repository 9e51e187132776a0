using System;
using System.Drawing;
using System.Windows.Forms;
using SelbeNo.My;

namespace SelbeNo
{
    /// <summary>
    /// The document screen of the batch programs (Receiving, Shipping, Stock Take, ...): the
    /// documents held on the device (GlobalInfo.Status), new ones retrieved through gfrmNew, a saved
    /// one recalled by its ID, and the way into gfrmItems for the chosen one. The items screen is
    /// shown over this one and hides itself to return; DoNotActivate is true while it is open.
    /// </summary>
    public class gfrmMain : FormBase
    {
        /// <summary>
        /// True while the items screen is open, also while it hides itself for a dialog of its
        /// own; this screen then neither reloads nor takes input.
        /// </summary>
        public bool DoNotActivate;

        private bool frmLoaded;
        private bool bInRightClick;
        private int ClickRow = -1;
        private gcntlMsg msg;

        private LinearLayoutPanel llMain;
        private LinearLayoutPanel llCommands;
        private Label lblHeader;
        private gcntDataGrid dgInfo;
        private Button btnNew;
        private Button btnExit;
        private ContextMenu cMenuInfo;
        private MenuItem MenuViewComplete;
        private MenuItem MenuViewPosted;

        private gcntlVerify withEventsField_cntlVerify;
        private gcntlVerify cntlVerify
        {
            get { return withEventsField_cntlVerify; }
            set
            {
                if (withEventsField_cntlVerify != null)
                {
                    withEventsField_cntlVerify.Verified -= cntlVerify_Verified;
                    withEventsField_cntlVerify.Clear -= cntlVerify_Clear;
                    withEventsField_cntlVerify.Cancelled -= cntlVerify_Cancelled;
                }
                withEventsField_cntlVerify = value;
                if (withEventsField_cntlVerify != null)
                {
                    withEventsField_cntlVerify.Verified += cntlVerify_Verified;
                    withEventsField_cntlVerify.Clear += cntlVerify_Clear;
                    withEventsField_cntlVerify.Cancelled += cntlVerify_Cancelled;
                }
            }
        }

        private gcntlID withEventsField_cntlID;
        private gcntlID cntlID
        {
            get { return withEventsField_cntlID; }
            set
            {
                if (withEventsField_cntlID != null)
                {
                    withEventsField_cntlID.Accepted -= cntlID_Accepted;
                    withEventsField_cntlID.Cancelled -= cntlID_Cancelled;
                }
                withEventsField_cntlID = value;
                if (withEventsField_cntlID != null)
                {
                    withEventsField_cntlID.Accepted += cntlID_Accepted;
                    withEventsField_cntlID.Cancelled += cntlID_Cancelled;
                }
            }
        }

        public gfrmMain() : base(GlobalInfo.gblProgram)
        {
            Load += gfrmMain_Load;
            Activated += gfrmMain_Activated;
            ResizeEnd += gfrmMain_ResizeEnd;
            FormClosed += gfrmMain_FormClosed;
            InitializeComponent();
        }

        #region Documents
        /// <summary>
        /// Refills the list; the column widths the user set are kept.
        /// </summary>
        private void LoadData()
        {
            Window.Waiting(true);
            try
            {
                if (dgInfo.TableStyles.Count > 0)
                    Window.SaveColumnWidths(dgInfo.TableStyles[0], Name + GlobalInfo.gblSystem);
                dgInfo.DataSource = GlobalInfo.Status.InfoView();
                if (!dgInfo.TableStyles.Contains(GlobalInfo.Status.View))
                    dgInfo.TableStyles.Add(InfoStyle());
                Window.RestoreColumnWidths(dgInfo.TableStyles[0], Name + GlobalInfo.gblSystem);
            }
            catch (Exception ex)
            {
                Window.mBoxError(ex.Message, "Error Loading Data");
            }
            finally
            {
                Window.Waiting(false);
            }
        }

        private DataGridTableStyle InfoStyle()
        {
            DataGridTableStyle ts = new DataGridTableStyle();
            ts.MappingName = GlobalInfo.Status.View;
            AddColumn(ts, clsStatus.ColSID, GlobalInfo.Translation.Translate("ID"), 70);
            AddColumn(ts, clsStatus.ColEXTRA, GlobalInfo.gblInfoName, 90);
            AddColumn(ts, clsStatus.ColSTATUS, GlobalInfo.Translation.Translate("Status"), 60);
            return ts;
        }

        private void AddColumn(DataGridTableStyle ts, string MappingName, string Text, int Width)
        {
            DataGridTextBoxColumn column = new DataGridTextBoxColumn();
            column.MappingName = MappingName;
            column.HeaderText = Text;
            column.Width = (int)(Width * GlobalInfo.gblDisplayFactor.Width);
            ts.GridColumnStyles.Add(column);
        }

        private string RowID(int Row)
        {
            return dgInfo[Row, 0].ToString();
        }

        /// <summary>
        /// Makes the document current and has the verify panel decide: a new one goes straight
        /// on, a saved or posted one is recalled first and then shown for a choice.
        /// </summary>
        private void OpenDocument(string ID)
        {
            if (!GlobalInfo.Status.ReadStatus(ID))
            {
                LoadData();
                return;
            }
            cntlVerify.CheckState();
        }

        private void ShowItems()
        {
            DoNotActivate = true;
            // Each document opens on the items screen as a fresh start: inputs cleared, focus on
            // the first field.
            GlobalInfo.gblFormStart = true;
            gfrmItems Items = MyProject.Forms.gfrmItems;
            Items.VisibleChanged -= Items_VisibleChanged;
            Items.VisibleChanged += Items_VisibleChanged;
            Items.Show(this);
        }

        /// <summary>
        /// The items screen hides itself and clears DoNotActivate when it closes; the list then
        /// shows the document's new state. A hide for one of its own dialogs leaves DoNotActivate
        /// set.
        /// </summary>
        private void Items_VisibleChanged(object sender, EventArgs e)
        {
            if (((Form)sender).Visible || DoNotActivate)
                return;
            SetCurrent();
        }

        private void SetCurrent()
        {
            GlobalInfo.gblMessage.Msg = msg;
            gmdlMain.CurrentForm = Name;
            gmdlMain.ReturnForm = this;
            LoadData();
        }

        private void NewDocuments(string Scan)
        {
            if (MyProject.Forms.gfrmNew.RetrieveNew(Scan) == DialogResult.OK)
                OpenDocument(GlobalInfo.Status.ID);
            else
                LoadData();
        }

        /// <summary>
        /// The current document is cleared first, so the recall asks for the entered ID.
        /// </summary>
        private void Recall(string ID)
        {
            if (ID.Length == 0)
                return;
            GlobalInfo.Status.Clear();
            mdlRecall.Recall(ID, true, false, false);
            LoadData();
        }

        /// <summary>
        /// A scanned document that is already held opens; any other is checked as the first entry
        /// of a new document.
        /// </summary>
        internal override void ProcessInput(string sInput)
        {
            if (DoNotActivate || cntlVerify.Visible || cntlID.Visible)
                return;
            string ID = string.Empty;
            if (GlobalInfo.Status.FindIDByExtra(sInput, ref ID))
                OpenDocument(ID);
            else
                NewDocuments(sInput);
        }
        #endregion

        #region Events
        private void gfrmMain_Load(object sender, EventArgs e)
        {
            if (frmLoaded)
                return;
            frmLoaded = true;
            Window.GlobalFormSetup(this);

            msg = new gcntlMsg();
            msg.Visible = false;
            Controls.Add(msg);
            msg.Setup();

            cntlVerify = new gcntlVerify();
            cntlVerify.Visible = false;
            Controls.Add(cntlVerify);

            cntlID = new gcntlID();
            cntlID.Visible = false;
            Controls.Add(cntlID);

            CreateMenu();
            Window.Restore(this);
        }

        private void gfrmMain_Activated(object sender, EventArgs e)
        {
            if (DoNotActivate)
                return;
            // Activating again while this screen is current does not reload.
            if (gmdlMain.CurrentForm == Name)
                return;
            SetCurrent();
            // The menu takes its share of the window only once shown (Mono), so the column is
            // docked again in the client area left.
            PerformLayout();
            llMain.RefreshLayout();
        }

        private void gfrmMain_ResizeEnd(object sender, EventArgs e)
        {
            Window.Save(this);
        }

        /// <summary>
        /// The items and new-document screens belong to this program, so the next program gets
        /// its own.
        /// </summary>
        private void gfrmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            MyProject.Forms.gfrmItems = null;
            MyProject.Forms.gfrmNew = null;
        }

        private void cntlVerify_Verified()
        {
            ShowItems();
        }

        /// <summary>
        /// Clear starts the document again: its counts, scans and options go, its lines stay.
        /// </summary>
        private void cntlVerify_Clear()
        {
            GlobalInfo.Status.Reset();
            ShowItems();
        }

        private void cntlVerify_Cancelled()
        {
            LoadData();
        }

        private void cntlID_Accepted()
        {
            cntlID.Visible = false;
            Recall(cntlID.Text.Trim());
        }

        private void cntlID_Cancelled()
        {
            cntlID.Visible = false;
        }

        private void dgInfo_MouseDown(object sender, MouseEventArgs e)
        {
            if (DoNotActivate)
                return;
            DataGrid.HitTestInfo hInfo = dgInfo.HitTest(e.X, e.Y);
            ClickRow = -1;
            if (hInfo.Type != DataGrid.HitTestType.Cell && hInfo.Type != DataGrid.HitTestType.RowHeader)
                return;
            ClickRow = hInfo.Row;
            // A context gesture opens the menu of the row; a tap on a cell opens the document.
            if (gmdlUtility.RecognizeGesture(dgInfo.Handle.ToInt32(), e.X, e.Y, e.Button))
            {
                bInRightClick = true;
                cMenuInfo.Show(dgInfo, new Point(e.X, e.Y));
            }
            else if (hInfo.Type == DataGrid.HitTestType.Cell)
            {
                OpenDocument(RowID(ClickRow));
            }
        }

        private void dgInfo_MouseUp(object sender, MouseEventArgs e)
        {
            // The MouseUp after a context gesture belongs to the menu.
            if (bInRightClick)
                bInRightClick = false;
        }

        private void cMenuDelete_Click(object sender, EventArgs e)
        {
            if (ClickRow < 0)
                return;
            string ID = RowID(ClickRow);
            if (MessageBoxF.Show(GlobalInfo.Translation.Translate(R.gcDelete) + " " + ID + "?", GlobalInfo.gblSystemName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            GlobalInfo.Status.Delete(ID);
            LoadData();
        }

        private void btnNew_Click(object sender, EventArgs e)
        {
            if (DoNotActivate)
                return;
            NewDocuments(string.Empty);
        }

        private void MenuActionsRecall_Click(object sender, EventArgs e)
        {
            if (DoNotActivate)
                return;
            // Setup places the keypad once, by the panel's size; the panel fills the client area,
            // which is final only once the screen shows with its menu.
            cntlID.Size = ClientSize;
            cntlID.Setup();
            cntlID.Show();
        }

        private void MenuActionsRemoveAll_Click(object sender, EventArgs e)
        {
            if (DoNotActivate)
                return;
            if (MessageBoxF.Show("Remove all " + GlobalInfo.gblMsg + "?", GlobalInfo.gblSystemName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            GlobalInfo.Status.RemoveAll();
            LoadData();
        }

        private void MenuViewComplete_Click(object sender, EventArgs e)
        {
            MenuViewComplete.Checked = GlobalInfo.Status.SwitchStatusComplete();
            LoadData();
        }

        private void MenuViewPosted_Click(object sender, EventArgs e)
        {
            MenuViewPosted.Checked = GlobalInfo.Status.SwitchStatusPosted();
            LoadData();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            if (DoNotActivate)
                return;
            if (dgInfo.TableStyles.Count > 0)
                Window.SaveColumnWidths(dgInfo.TableStyles[0], Name + GlobalInfo.gblSystem);
            DialogResult = DialogResult.OK;
            Close();
        }
        #endregion

        private void CreateMenu()
        {
            MenuItem MenuActions = gmdlMenus.AddTransaltedToMenu(this, R.gcActions);
            gmdlMenus.AddTranslatedToSubMenu(MenuActions, "New", btnNew_Click);
            gmdlMenus.AddTranslatedToSubMenu(MenuActions, R.gcRecall, MenuActionsRecall_Click);
            gmdlMenus.AddTranslatedToSubMenu(MenuActions, "Remove All", MenuActionsRemoveAll_Click);

            MenuItem MenuView = gmdlMenus.AddTransaltedToMenu(this, R.gcView);
            MenuViewComplete = gmdlMenus.AddTranslatedToSubMenu(MenuView, "Complete", MenuViewComplete_Click);
            MenuViewComplete.Checked = GlobalInfo.Status.StatusComplete;
            MenuViewPosted = gmdlMenus.AddTranslatedToSubMenu(MenuView, "Posted", MenuViewPosted_Click);
            MenuViewPosted.Checked = GlobalInfo.Status.StatusPosted;

            gmdlMenus.AddQueries(this);
            gmdlMenus.AddModules(this);
            gmdlMenus.AddHelp(this);
            gmdlMenus.AddContextMenu(this);
        }

        private void InitializeComponent()
        {
            llMain = new LinearLayoutPanel(Orientation.Vertical) { BackColor = GlobalInfo.gblBackColor };
            llCommands = new LinearLayoutPanel(Orientation.Horizontal) { BackColor = GlobalInfo.gblBackColor };
            lblHeader = new Label();
            dgInfo = new gcntDataGrid();
            btnNew = new Button();
            btnExit = new Button();
            cMenuInfo = new ContextMenu();
            MenuItem cMenuDelete = new MenuItem();
            Size btnSize = System.Drawing.Scaling.Scaled(new Size(75, 23));
            int ht = btnSize.Height;

            ((System.ComponentModel.ISupportInitialize)dgInfo).BeginInit();
            SuspendLayout();

            lblHeader.Font = new Font("Tahoma", 9F, FontStyle.Bold);
            lblHeader.Name = "lblHeader";
            lblHeader.Text = GlobalInfo.gblName;
            lblHeader.TextAlign = ContentAlignment.TopCenter;

            dgInfo.BackgroundColor = Color.FromArgb(128, 128, 128);
            dgInfo.CaptionVisible = false;
            dgInfo.HeaderForeColor = SystemColors.ControlText;
            dgInfo.Name = "dgInfo";
            dgInfo.ParentRowsVisible = false;
            dgInfo.ReadOnly = true;
            dgInfo.RowHeadersVisible = false;
            dgInfo.Font = System.Drawing.Scaling.Scaled(dgInfo.Font);
            dgInfo.MouseDown += dgInfo_MouseDown;
            dgInfo.MouseUp += dgInfo_MouseUp;

            cMenuDelete.Text = GlobalInfo.Translation.Translate(R.gcDelete);
            cMenuDelete.Click += cMenuDelete_Click;
            cMenuInfo.MenuItems.Add(cMenuDelete);

            btnNew.BackColor = SystemColors.ButtonFace;
            btnNew.Name = "btnNew";
            btnNew.Size = btnSize;
            btnNew.Font = System.Drawing.Scaling.Scaled(btnNew.Font);
            btnNew.Text = GlobalInfo.Translation.Translate("New");
            btnNew.Click += btnNew_Click;

            btnExit.BackColor = SystemColors.ButtonFace;
            btnExit.Name = "btnExit";
            btnExit.Size = btnSize;
            btnExit.Font = System.Drawing.Scaling.Scaled(btnExit.Font);
            btnExit.Text = GlobalInfo.Translation.Translate(R.gcExit);
            btnExit.Click += btnExit_Click;

            llCommands.LayoutMargin = new Padding(ht / 4);
            llCommands.AddControl(btnNew, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, ht);
            llCommands.AddControl(btnExit, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, ht);

            llMain.Dock = DockStyle.Fill;
            llMain.LayoutMargin = new Padding(ht / 4, ht / 4, ht / 4, 0);
            llMain.AddControl(lblHeader, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, ht);
            llMain.AddControl(dgInfo, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.FillEvenly, 0);
            llMain.AddControl(llCommands, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, (int)(ht * 1.5));

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = SystemColors.Window;
            ClientSize = System.Drawing.Scaling.Scaled(new Size(240, 268));
            ControlBox = false;
            Controls.Add(llMain);
            Name = "gfrmMain";
            Text = GlobalInfo.gblSystemName;
            ((System.ComponentModel.ISupportInitialize)dgInfo).EndInit();
            ResumeLayout(false);
        }
    }
}
