/*
 * This is the main module menu. It builds one button per active module on the current menu, spread
 * over as many columns as the width allows. Clicking a module copies its codes into GlobalInfo,
 * and the button's OK result ends a modal showing; Exit gives Cancel and Change User gives Retry.
 * Load creates the controls once and then runs the Activated handler. That handler refreshes the
 * title and header, rebuilds the buttons when gblReloadButtons is set, prompts once for server
 * settings, and starts a one-shot timer that refreshes reference data. Resizing saves the window,
 * redoes the layout and rebuilds the buttons.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace SelbeNo
{
    public partial class gfrmProgram : Form, IWideMode
    {

        /// <summary>
        /// Activated is not hooked here. frm_Load attaches it after creating the header, message
        /// control and buttons that the Activated handler uses.
        /// </summary>
        public gfrmProgram()
        {
            this.VisibleChanged += new EventHandler(frm_VisibleChanged);
            this.ResizeEnd += new EventHandler(frm_ResizeEnd);
            this.Load += new EventHandler(frm_Load);
            this.Deactivate += new EventHandler(frm_Deactivate);
            UpdateTimer.Tick += UpdateTimer_Tick;
            InitializeComponent();
        }

        private void UpdateTimer_Tick(object sender, EventArgs e)
        {

            UpdateTimer.Enabled = false;
            // The handler unhooks itself, so the refresh runs at most once per form. Later
            // activations that re-enable the timer do not repeat it.
            UpdateTimer.Tick -= UpdateTimer_Tick;
            if(GlobalInfo.Info.AutoUpdate)
            {
                //Wrap this in a try/catch so that errors don't get thrown here

                try
                {

                    gmdlCodes.UpdateScanCodes();
                    if (gmdlStockCodes.Enabled())
                    {
                        gmdlStockCodes.UpdateStockCodes();
                    }

                    // Bins are refreshed only when the bin table setting is anything other than
                    // Disable.
                    if (GlobalInfo.Info.BinTable != gclsInfo.eBinTable.Disable)
                    {
                        gmdlBins.UpdateBins(String.Empty);
                    }

                    gmdlWarehouses.UpdateWarehouses();

                    gmdlUpdate.UpdateQuery();
                    gmdlUpdate.UpdateResources();
                    gmdlUpdate.UpdateLists();
                    gmdlUpdate.UpdateSounds();
                    // This is reached only when every earlier step succeeds, so the stored time
                    // marks a complete refresh.
                    GlobalInfo.Info.SaveInfo("DataLastUpdated", String.Empty, DateTime.Now.ToString("MM/dd/yyyy HH:mm"), true);

                }
                catch(Exception ex)
                {
                    // The first exception skips the remaining steps and leaves DataLastUpdated
                    // unchanged.
                    Window.mBoxError("Update failed: " + ex.Message);
                }

            }

        }

        private VScrollBar vsb
        {
            get { return withEventsField_vsb; }
            // Moves the ValueChanged subscription from the old scrollbar to the new one, so only
            // the current bar scrolls the buttons. Assigning null just unhooks.
            set
            {
                if (withEventsField_vsb != null)
                {
                    withEventsField_vsb.ValueChanged -= vsb_ValueChanged;
                }

                withEventsField_vsb = value;
                if (withEventsField_vsb != null)
                {
                    withEventsField_vsb.ValueChanged += vsb_ValueChanged;
                }
            }
        }
        /// <summary>
        /// Defers the server-settings message box until after the Activated handler has returned.
        /// </summary>
        private Timer PromptForServiceSettings = new Timer() { Interval = 200, Enabled = false };
        private gcntlMsg msg;
        private bool frmLoaded;
        private bool CheckedServices;
        private PictureBox imgSignal;
        /// <summary>
        /// Recomputed from the display factor on each LoadButtons call.
        /// </summary>
        private int btnHeight = 22;
        private int btnWidth = 110;
        private const int orgBtnHeight = 22;
        private const int orgBtnWidth = 110;
        private int ButtonColumns;
        private Timer UpdateTimer = new Timer() { Interval = 500, Enabled = false };
        /// <summary>
        /// Counts every AddButton call and is never reset, so button names and tab indices stay
        /// unique across rebuilds.
        /// </summary>
        private int ts;

        public void RefreshHeader()
        {

            // "<TIME>" is used in place of the header whenever the header expands to an empty
            // string.
            lblHeader.Text = this.ReplaceTokens(GlobalInfo.gblHeader, "<TIME>");

        }

        private void SetupForm()
        {

            Window.CheckPosition(this);

            Window.Top(lblHeader);
            Window.Center(lblHeader);
            Window.Bottom(btnChange);
            Window.Bottom(btnExit);
            // Change User can only be used when EmployeeCheck is nonzero.
            btnChange.Enabled = GlobalInfo.Info.EmployeeCheck != 0;
            Window.HDistribute(btnChange, btnExit);

            panelMain.AutoScroll = false;
            panelMain.Location = new Point(0, Window.Below(lblHeader));
            panelMain.Name = "PanelMain";
            // Fills the space between the header and the bottom buttons, less two border heights.
            // For example, with btnExit.Top 250, a panel top of 30 and a border of 4, the height
            // is 250 - 30 - 8 = 212.
            panelMain.Size = new Size(Window.Width(this), ((btnExit.Top - panelMain.Top) - (GlobalInfo.HeightBorder * 2)));

        }

        private void SetSystem(gclsInfo.eProgram newSystem)
        {
            SetSystem(newSystem, true);
        }

        /// <summary>
        /// With Save true, choosing the current default clears it to eUnknown, and choosing any
        /// other value makes it the new default. For example, with default A, SetSystem(A) gives
        /// eUnknown and SetSystem(B) gives B. With Save false, nothing changes.
        /// </summary>
        private void SetSystem(gclsInfo.eProgram newSystem, bool Save)
        {

            if (Save)
            {
                if (newSystem == GlobalInfo.gblDefault)
                {
                    newSystem = gclsInfo.eProgram.eUnknown;
                }
            }

            if (Save)
            {
                if (newSystem != GlobalInfo.gblDefault)
                {
                    GlobalInfo.gblDefault = newSystem;
                }
            }

        }

        /// <summary>
        /// Main form activated
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void frm_Activated(object sender, EventArgs e)
        {
            // Checked first, so an installing update closes the menu with Cancel before any other
            // work is done.
            if (GlobalInfo.InstallUpdate)
            {
                //An update is being installed so don't do any of this 
                //Cancel out and close
                DialogResult = DialogResult.Cancel;
                this.Close();
                return;
            }

            if (gmdlMain.Exiting)
            {
                return;
            }

            if(GlobalInfo.Info != null)
            {
                GlobalInfo.Info.SetModuleList();
            }

            // Registers this form as the current one and routes global messages to its own message
            // control.
            NetworkStatus.Image = imgSignal;
            GlobalInfo.gblMessage.Msg = msg;
            gmdlMain.CurrentForm = this.Name;
            gmdlMain.ReturnForm = this;
            this.Text = this.ReplaceTokens(GlobalInfo.gblTitle, GlobalInfo.gblSystemName);
            // A configuration name, when set, is put before the expanded title with " - ".
            if (string.IsNullOrEmpty(GlobalInfo.ConfigurationName))
            {
                this.Text = this.ReplaceTokens(GlobalInfo.gblTitle, GlobalInfo.gblSystemName);
            }
            else
            {
                this.Text = GlobalInfo.ConfigurationName + " - " + this.ReplaceTokens(GlobalInfo.gblTitle, GlobalInfo.gblSystemName);
            }

            // LoadButtons clears this flag, so the buttons are rebuilt only when some other code
            // asks for it.
            if (GlobalInfo.gblReloadButtons)
            {

                SetupForm();
                LoadButtons();

            }

            RefreshHeader();
            bActive = true;

            if (!CheckedServices)
            {
                // The flag makes sure the Tick handler is attached only once, so repeated
                // activations cannot stack prompts.
                CheckedServices = true;
                if (!GlobalInfo.SYSPRO.ServerSet)
                {
                    PromptForServiceSettings.Tick += (object tsender, EventArgs te) =>
                        {
                            PromptForServiceSettings.Enabled = false;
                            if (MessageBoxF.Show("Please enter the server connection settings.", "Server Connection",
                                MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.OK)
                            {
                                gmdlMain.SetupWebservices();
                            }
                        };
                    PromptForServiceSettings.Enabled = true;
                }
            }
            //Look to see if the settings should be updated
            if (GlobalInfo.SYSPRO.ServerSet && !String.IsNullOrEmpty(GlobalInfo.Info.ForceUpdateDate) && !String.IsNullOrEmpty(GlobalInfo.Info.ForceUpdateTime))
            {
                try
                {
                    // The date is read as year, month and day in eight digits, and the time as
                    // hours, minutes, seconds and hundredths in eight digits. Settings are pulled
                    // only when this moment is later than the stored SettingsUpdate. Missing or
                    // malformed values fall into the empty catch and are skipped.
                    DateTime forceDate = DateTime.ParseExact(GlobalInfo.Info.ForceUpdateDate + " " + GlobalInfo.Info.ForceUpdateTime, "yyyyMMdd HHmmssff", null);
                    DateTime lastSettingsUpdate = Convert.ToDateTime(GlobalInfo.Info.FindInfoString("SettingsUpdate"));
                    if (DateTime.Compare(forceDate, lastSettingsUpdate) > 0)
                    {
                        gmdlSettings.UpdateSettings();
                    }
                }
                catch { }
            }


            // Restarted on every activation, but it only does work on its first tick.
            UpdateTimer.Enabled = true;

        }


        private void OpenServiceSettings()
        {
        }

        /// <summary>
        /// Main form deactivated
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void frm_Deactivate(object sender, EventArgs e)
        {

            // Cleared before the Exiting check, so resizes are ignored while the form is inactive.
            bActive = false;
            if (gmdlMain.Exiting)
            {
                return;
            }
            NetworkStatus.ClearImage();

        }

        private void handle_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Logs the sender, the character and its numeric code.
            gmdlUtility.WriteDebug("gfrmProgram.handle_KeyPress", sender.ToString() + "-" + Convert.ToChar(e.KeyChar) + "-" + e.KeyChar);
        }

        /// <summary>
        /// Go ahead and initialize everything main form needs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void frm_Load(object sender, EventArgs e)
        {

            if (gmdlMain.Exiting)
            {
                return;
            }

            // Guards against building the controls a second time if Load runs again.
            if (frmLoaded)
            {
                return;
            }

            frmLoaded = true;

            Window.GlobalFormSetup(this);
            GlobalInfo.Translation.TranslateForm(this);

            // A hidden message control that the Activated handler assigns to
            // GlobalInfo.gblMessage.
            msg = new gcntlMsg();
            msg.Visible = false;
            this.Controls.Add(msg);
            msg.Setup();

            SetSystem(GlobalInfo.gblDefault, false);

            this.panelMain = new Panel();
            panelMain.BackColor = this.BackColor;
            this.Controls.Add(panelMain);

            gmdlMenus.AddMenu(this);

            this.lblHeader = Window.Label("Header", "Please Select Module", 150);
            this.Controls.Add(lblHeader);

            this.btnExit = Window.Button("Exit", 100);
            // Exit ends a modal showing with Cancel and Change User with Retry, so the caller can
            // tell them apart from a module choice (OK).
            btnExit.DialogResult = DialogResult.Cancel;
            this.Controls.Add(btnExit);

            this.btnChange = Window.Button("Change User", 100);
            btnChange.DialogResult = DialogResult.Retry;
            this.Controls.Add(btnChange);

            Window.AddHoverHighlight(btnExit);
            Window.AddHoverHighlight(btnChange);

            imgSignal = NetworkStatus.CreateImage();
            this.Controls.Add(imgSignal);
            // Restores the saved placement and records whether the window is maximized.
            this.bMaximized = Window.Restore(this);

            // Hooked only now, after the controls the handler uses exist. It is also called once
            // directly, so the title, header and checks are set up during Load.
            this.Activated += new EventHandler(frm_Activated);
            this.frm_Activated(sender, e);

        }

        /// <summary>
        /// Rebuilds the module buttons from scratch and deals them round-robin into columns. For
        /// example, with a panel width of 400, button width 100, height 22, HorizontalMargin 5 and
        /// SideMargin 4: columns = 400 / 105 = 3 by integer division. Seven modules then need
        /// ceil(7 / 3) = 3 rows, so each column is 3 × (22 + 8) + 4 = 94 high. Modules 0, 3 and 6
        /// go to column 0, modules 1 and 4 to column 1, and modules 2 and 5 to column 2.
        /// </summary>
        private void LoadButtons()
        {

            int ActiveButtons;
            GlobalInfo.gblReloadButtons = false;

            ActiveButtons = GlobalInfo.Info.ActiveModules(GlobalInfo.gblMenuNumber);

            panelMain.SuspendLayout();

            btnHeight = (int)(orgBtnHeight * GlobalInfo.gblDisplayFactor.Height);
            btnWidth = (int)(100f * GlobalInfo.gblDisplayFactor.Width);

            int SideMargin = btnHeight / 5;
            int HorizontalMargin = btnHeight / 4;
            // Tears down the previous columns and container so the rebuild starts empty.
            if (panelBtns != null)
            {
                panelBtns.SuspendLayout();
                for (int i = 0; i < panelBtnsCols.Length; i++)
                {
                    panelBtnsCols[i].Controls.Clear();
                    panelBtnsCols[i] = null;
                }
                panelBtns.Controls.Clear();
                if (panelMain.Controls.Contains(panelBtns))
                {
                    panelMain.Controls.Remove(panelBtns);
                }
                panelBtnsCols = null;
                panelBtns = null;
            }

            panelBtns = new LinearLayoutPanel(Orientation.Horizontal);
            panelBtns.AutoScroll = true;
            panelBtns.Wrap = false;
            panelBtns.Dock = DockStyle.Fill;
            panelBtns.Name = "PanelBtns";
            panelBtns.BackColor = panelMain.BackColor;
            panelBtns.LayoutMargin = new System.Windows.Forms.Padding(0, -SideMargin, 0, 0);
            panelMain.Controls.Add(panelBtns);

            // The column count is limited to the number of active modules and is never below 1.
            // With no active modules, one empty column is made.
            ButtonColumns = Convert.ToInt32(panelMain.ClientRectangle.Width / (btnWidth + HorizontalMargin));
            if (ButtonColumns > ActiveButtons)
            {
                ButtonColumns = ActiveButtons;
            }
            if (ButtonColumns < 1)
            {
                ButtonColumns = 1;
            }

            int nHeight = (Convert.ToInt32(Math.Ceiling((Convert.ToDouble(ActiveButtons) / Convert.ToDouble(ButtonColumns)))) * Convert.ToInt32((btnHeight + (2 * SideMargin)))) + SideMargin;

            panelBtnsCols = new LinearLayoutPanel[ButtonColumns];
            for (int j = 0; j < ButtonColumns; j++)
            {
                panelBtnsCols[j] = new LinearLayoutPanel(Orientation.Vertical);
                panelBtnsCols[j].SuspendLayout();
                panelBtnsCols[j].LayoutMargin = new System.Windows.Forms.Padding(HorizontalMargin, SideMargin, 0, SideMargin);
                panelBtnsCols[j].AutoScroll = false;
                panelBtns.AddControl(panelBtnsCols[j], LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, nHeight);
            }

            // With no modules, returns once the empty column is in place.
            if (ActiveButtons == 0)
            {
                panelMain.ResumeLayout();
                return;
            }

            int Index = 0;
            // Button order follows the enumeration order of ModuleList. Only active modules on the
            // current menu get a button.
            foreach (gclsInfo.ModuleStruct Module in GlobalInfo.Info.ModuleList.Values)
            {
                if (Module.Menu == GlobalInfo.gblMenuNumber)
                {
                    if (Module.Active)
                    {
                        int Col = Index % ButtonColumns;
                        AddButton(Module, panelBtnsCols[Col]);
                        Index += 1;
                    }
                }
            }

            for (int j = 0; j < ButtonColumns; j++)
            {
                panelBtnsCols[j].ResumeLayout();
            }

            panelMain.ResumeLayout();
            panelBtns.ResumeLayout();

            panelBtns.RefreshLayout();

        }

        private void AddButton(gclsInfo.ModuleStruct Program, LinearLayoutPanel Column)
        {

            // Advanced before the try block, so even a failed button uses up its number.
            this.ts += 1;

            try
            {

                ButtonStyled CreateButton = new ButtonStyled();
                CreateButton.DialogResult = DialogResult.OK;

                CreateButton.Name = "Btn" + this.ts.ToString();
                if (GlobalInfo.gblDisplayMultiplier != 1.0M)
                {
                    // Scales the default font size by the display multiplier; for example, 8 ×
                    // 1.25 gives 10.
                    CreateButton.Font = new Font(CreateButton.Font.Name, Convert.ToSingle(CreateButton.Font.Size * ((float)GlobalInfo.gblDisplayMultiplier)), FontStyle.Regular);
                }
                CreateButton.TabIndex = this.ts;

                int nHeight = btnHeight;
                CreateButton.Text = GlobalInfo.Translation.Translate(Program.Name);
                CreateButton.Size = new Size(btnWidth, nHeight);
                Window.FitText(CreateButton);
                if (!String.IsNullOrEmpty(Program.Icon))
                {
                    try
                    {

                        // Icons are looked up under Resources in the starting directory. A missing
                        // file leaves the button without an image, and any load error is ignored.
                        string FileName = Path.Combine(gmdlMain.StartingSystemDir, "Resources", Program.Icon);
                        if (File.Exists(FileName))
                        {
                            // An .svg icon, which Image can't read, is drawn by the button
                            // (ImageFactory) on the side away from its text.
                            if (FileName.EndsWith(".svg", StringComparison.OrdinalIgnoreCase))
                            {
                                CreateButton.TextAlign = ContentAlignment.MiddleRight;
                                CreateButton.ImageName = FileName;
                            }
                            else
                                CreateButton.Image = Image.FromFile(FileName);
                        }

                    }
                    catch { }
                }

                // The module travels on the button's Tag so HandleClick can read it back.
                CreateButton.Tag = Program;
                CreateButton.BackColor = SystemColors.Control;
                Column.AddControl(CreateButton, LinearLayoutPanel.LayoutModes.Fixed, btnWidth, LinearLayoutPanel.LayoutModes.Fixed, nHeight);

                //Handle the click ourself
                CreateButton.Click += new EventHandler(HandleClick);
            }
            catch
            {
                //This is OK, continue
            }

        }

        /// <summary>
        /// Copies the clicked module's codes into GlobalInfo for the caller to act on. A menu entry
        /// also records the menu to open next and the one it came from.
        /// </summary>
        private void HandleClick(object sender, EventArgs e)
        {

            gclsInfo.ModuleStruct Program = (gclsInfo.ModuleStruct)((Control)sender).Tag;

            GlobalInfo.gblProgram = Program.pCode;
            GlobalInfo.gblCustom = Program.CustomCode;
            GlobalInfo.gblSettings = Program.Settings;
            GlobalInfo.gblMenuAction = Program.mAction;

            if (GlobalInfo.gblProgram == gclsInfo.eProgram.eMenu)
            {
                GlobalInfo.gblMenuNumber = Program.NextMenu;
                GlobalInfo.gblPreviousMenu = Program.Menu;
            }

        }

        private void MenuServicesSettings_Click(object sender, EventArgs e)
        {
            // Retry is the same result Change User gives.
            this.DialogResult = DialogResult.Retry;
            this.Close();
        }

        /// <summary>
        /// Vertical Scroll Bar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void vsb_ValueChanged(object sender, EventArgs e)
        {
            VScrollBar nvsb;
            nvsb = (VScrollBar)sender;
            // Scrolls by moving the button container up by the scrollbar's value.
            panelBtns.Top = -nvsb.Value;
        }

        /// <summary>
        /// Expands the header and title tokens, falls back to IfBlank when the result is empty, and
        /// turns every underscore into a space. For example, "&lt;company&gt;_Menu" with Company
        /// "A1" becomes "A1_Menu" and then "A1 Menu".
        /// </summary>
        private string ReplaceTokens(string Input, string IfBlank)
        {

            string Result;
            Result = Input;
            Result = ReplaceOne(Result, "<COMPANY>", GlobalInfo.Info.Company);
            Result = ReplaceOne(Result, "<COMPANYNAME>", GlobalInfo.Info.CompanyName);
            Result = ReplaceOne(Result, "<EMPLOYEE>", GlobalInfo.Info.Employee);
            Result = ReplaceOne(Result, "<TIME>", DateTime.Now.ToString("ddd. MMM. dd, yyyy  h:mm tt"));
            if (String.IsNullOrEmpty(Result))
            {
                Result = IfBlank;
            }

            return Result.Replace("_", " ");

        }

        private string ReplaceOne(string Input, string Token, string Info)
        {

            string Result;

            int p;
            // Matching runs on an upper-cased copy, so tokens are found regardless of case. Only
            // the first occurrence is replaced. "<COMPANY>" does not match inside "<COMPANYNAME>",
            // because the character after Y differs. A null value inserts nothing.
            p = Input.ToUpper().IndexOf(Token);
            if (p == -1)
            {
                return Input;
            }

            Result = string.Empty;
            if (p > 0)
            {
                Result = Input.Substring(0, p);
            }
            Result += Info;
            Result += Input.Substring(p + Token.Length);

            return Result;

        }

        protected override bool ProcessDialogKey(Keys keyData)
        {

            // Skips the base dialog-key handling for exactly one key, then clears the flag.
            if (GlobalInfo.gblEatNextDialogKey)
            {
                GlobalInfo.gblEatNextDialogKey = false;
                return false;
            }

            return base.ProcessDialogKey(keyData);

        }

        private void frm_ResizeEnd(object sender, EventArgs e)
        {

            // Only acts while the form is active, so resizes while deactivated or exiting are not
            // saved or relaid out.
            if (!bActive)
            {
                return;
            }

            Window.Save(this);
            SetupForm();
            LoadButtons();
            NetworkStatus.Resize();

        }

        private void frm_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                // Reapplies the saved placement every time the form becomes visible.
                this.bMaximized = Window.Restore(this);
            }
        }
        #region "IWideMode Support"

        //Setting this true will disable the scaling factor in the .Scaled function and always scale for 800x480
        public bool WideMode { get; set; }

        #endregion
    }
}
