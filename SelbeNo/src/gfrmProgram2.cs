/*
 * A menu form that shows one button for each active module of the current menu number, laid out in
 * as many columns as fit the panel width, with a header, Exit and Change User buttons and a
 * network signal image. frm_Load creates the controls once. Each activation then publishes the
 * form to the global state and, when the global reload flag is set, runs SetupForm for placement
 * and then LoadButtons to rebuild the grid. Module buttons carry DialogResult.OK and copy their
 * module's codes into GlobalInfo when clicked. A 5-second timer refreshes the header text, and a
 * one-shot 500 ms timer runs a data refresh after activation.
 */
using MoonSharp.Interpreter;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Services;
using System.Windows.Forms;

namespace SelbeNo
{
    internal class gfrmProgram2 : Form, IWideMode
    {
        /// <summary>
        /// Created in frm_Load and handed to GlobalInfo.gblMessage on every activation, so global
        /// messages are shown on whichever form is active.
        /// </summary>
        private gcntlMsg msg;
        /// <summary>
        /// Guards frm_Load so controls are created only once, even if Load is raised again.
        /// </summary>
        private bool frmLoaded;
        /// <summary>
        /// The first activation checks the server settings; every later activation checks for a
        /// forced settings update instead.
        /// </summary>
        private bool CheckedServices;
        private System.Windows.Forms.Timer RefreshHeaderTimer;
        private System.Windows.Forms.PictureBox imgSignal;       // Display the network strength
        private int ButtonColumns;                  // The number of columns being displayed (this changes to fit up to the number of active buttons)
        /// <summary>
        /// Never reset, so buttons created by later LoadButtons calls keep getting new, higher
        /// names and tab indexes.
        /// </summary>
        private int ts;                             // Used as a counter for new buttons for TabNdx and name suffix
        private System.Windows.Forms.Panel panelMain;                    // Used to offset the content and create a pseudo scroll bar
        private System.Windows.Forms.LinearLayoutPanel panelBtns;        // Used as a container for the buttons that allows for automatic scaling
        private System.Windows.Forms.LinearLayoutPanel[] panelBtnsCols;  // Used for dynamic columns
        private System.Windows.Forms.Label lblHeader;               // Display the current date
        private System.Windows.Forms.Button btnExit;                // Exit the program
        private System.Windows.Forms.Button btnChange;              // Change User

        const int orgBtnHeight = 22;
        const int orgBtnWidth = 110;
        /// <summary>
        /// Recomputed by LoadButtons from the display factor; the width is scaled from 100.
        /// </summary>
        int btnHeight = 22;
        int btnWidth = 110;

        public bool WideMode { get; set; }
        /// <summary>
        /// Set on Activated and cleared on Deactivate; frm_ResizeEnd rebuilds the layout only while
        /// this is true.
        /// </summary>
        private bool bActive;
        /// <summary>
        /// One-shot: activation enables it on every visit, but UpdateTimer_Tick unsubscribes itself
        /// on its first tick, so the data refresh runs at most once per form instance.
        /// </summary>
        private System.Windows.Forms.Timer UpdateTimer = new System.Windows.Forms.Timer() { Interval = 500, Enabled = false };
        private bool bMaximized;

        public gfrmProgram2()
        {
            this.VisibleChanged += new System.EventHandler(this.frm_VisibleChanged);
            this.ResizeEnd += new System.EventHandler(this.frm_ResizeEnd);
            this.Load += new System.EventHandler(this.frm_Load);
            this.Deactivate += new System.EventHandler(this.frm_Deactivate);
            this.Activated += new System.EventHandler(this.frm_Activated);
            this.InitializeComponent();

            UpdateTimer.Tick += UpdateTimer_Tick;
            // RefreshHeaderTimer is created inside InitializeComponent, so this subscription has
            // to come after that call.
            RefreshHeaderTimer.Tick += RefreshHeader;
        }

        /// <summary>
        /// The header timer starts enabled here, before frm_Load has created lblHeader.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // gfrmProgram
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new Size(257, 285);
            this.Name = "gfrmProgram";
            this.Text = GlobalInfo.gblSystemName;

            RefreshHeaderTimer = new Timer() { Interval = 5000, Enabled = true };

            this.ResumeLayout(false);

        }

        private void RefreshHeader(object sender, EventArgs e)
        {
            // The null check covers ticks that arrive before frm_Load creates the label. Rewriting
            // the text every 5 seconds keeps the <TIME> token current.
            if (lblHeader!=null) { lblHeader.Text = ReplaceTokens(GlobalInfo.gblHeader, "<TIME>"); }
        }
        /// <summary>
        /// Places the controls created in frm_Load, so it must run after Load. The buttons go to
        /// the bottom first because panelMain's height is computed from btnExit.Top.
        /// </summary>
        private void SetupForm()
        {
            Window.CheckPosition(this);

            RefreshHeader(null, null);

            Window.Top(lblHeader);
            Window.Center(lblHeader);

            Window.Bottom(btnChange);
            Window.Bottom(btnExit);

            // Change User is enabled only when EmployeeCheck is nonzero.
            btnChange.Enabled = GlobalInfo.Info.EmployeeCheck != 0;
            Window.HDistribute(btnChange, btnExit, imgSignal);
            // Pulls the signal image back from the right edge by one and a half image widths: with
            // a client width of 257 and an image width of 20, Left becomes 257 - 30 = 227.
            this.imgSignal.Left = this.ClientSize.Width - (int)(this.imgSignal.Width * 1.5);

            panelMain.AutoScroll = false;
            panelMain.Location = new Point(0, Window.Below(lblHeader));
            panelMain.Name = "PanelMain";
            // panelMain fills the gap from just below the header to above the Exit button, less
            // two border heights.
            panelMain.Size = new Size(Window.Width(this), btnExit.Top - panelMain.Top - GlobalInfo.HeightBorder * 2);
        }
        
        private void SetSystem(gclsInfo.eProgram newSystem)
        {
            SetSystem(newSystem, true);
        }

        /// <summary>
        /// With Save true, choosing the module that is already the default clears the default to
        /// eUnknown, and choosing any other module makes it the default. With Save false, neither
        /// branch runs.
        /// </summary>
        private void SetSystem(gclsInfo.eProgram newSystem, bool Save)
        {
            if (Save && newSystem==GlobalInfo.gblDefault)
            {
                newSystem = gclsInfo.eProgram.eUnknown;
            }

            if (Save && newSystem != GlobalInfo.gblDefault)
            {
                GlobalInfo.gblDefault = newSystem;
            }
        }
        
        private void frm_Activated(object sender, EventArgs e)
        {
            // When an update is waiting to install, the form closes at once with Cancel and none
            // of the activation work below runs.
            if (GlobalInfo.InstallUpdate)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.Close();
                return;
            }
            if (gmdlMain.Exiting)
            {
                return;
            }
            if (GlobalInfo.Info!=null) { GlobalInfo.Info.SetModuleList(); }

            NetworkStatus.Image = imgSignal;
            GlobalInfo.gblMessage.Msg=this.msg;
            gmdlMain.CurrentForm = this.Name;
            gmdlMain.ReturnForm = this;
            // The title falls back to the system name when gblTitle is empty after substitution. A
            // configuration name, when set, is prefixed with " - " as a separator.
            this.Text = ReplaceTokens(GlobalInfo.gblTitle, GlobalInfo.gblSystemName);
            if (String.IsNullOrEmpty(GlobalInfo.ConfigurationName))
            {
                this.Text = ReplaceTokens(GlobalInfo.gblTitle, GlobalInfo.gblSystemName);
            }
            else
            {
                this.Text = GlobalInfo.ConfigurationName + " - " + ReplaceTokens(GlobalInfo.gblTitle, GlobalInfo.gblSystemName);
            }

            // LoadButtons clears this flag, so the grid is rebuilt once for each time the flag is
            // set, plus on resize.
            if (GlobalInfo.gblReloadButtons)
            {
                SetupForm();
                LoadButtons();
            }

            
            bActive = true;

            if (!CheckedServices)
            {
                CheckedServices = true;
                // An empty server name shows a non-blocking warning whose callback is
                // gmdlMain.SetupWebservices.
                if (GlobalInfo.SYSPRO.Server.Length == 0)
                {
                    MessageBoxAsync.Show("Please enter the server connection settings.", "Server Connection", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, gmdlMain.SetupWebservices);
                }
            }
            else
            {
                // Settings are reloaded only when the forced update date and time are later than
                // the stored SettingsUpdate value. Any parse failure is swallowed and the reload
                // is skipped.
                if (!String.IsNullOrEmpty(GlobalInfo.Info.ForceUpdateDate) && !String.IsNullOrEmpty(GlobalInfo.Info.ForceUpdateTime))
                {
                    try
                    {
                        DateTime UpdateDateTime = Convert.ToDateTime(GlobalInfo.Info.ForceUpdateDate + " " + GlobalInfo.Info.ForceUpdateTime);
                        DateTime LastDateTime = Convert.ToDateTime(GlobalInfo.Info.FindInfoString("SettingsUpdate"));
                        if (DateTime.Compare(UpdateDateTime,LastDateTime)>0)
                        {
                            gmdlSettings.UpdateSettings();
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // Enabled on every activation, but after its first tick the timer has no handler left.
            UpdateTimer.Enabled = true;
        }

        private void frm_Deactivate(object sender, EventArgs e)
        {
            bActive = false;
            if (gmdlMain.Exiting)
            {
                return;
            }
            // The shared network image is released here and taken back by the next activation.
            NetworkStatus.ClearImage();
        }

        private void handle_KeyPress(object sender, KeyPressEventArgs e)
        {
            gmdlUtility.WriteDebug("gfrmProgram.handle_KeyPress", sender.ToString() + "-" + Convert.ToChar(e.KeyChar).ToString() + "-" + e.KeyChar.ToString());
        }

        /// <summary>
        /// Builds the form's child controls once. Header, panel, buttons and image are created here
        /// but sized and placed later by SetupForm.
        /// </summary>
        private void frm_Load(object sender, System.EventArgs e)
        {
            // Exit before the code below if it is not needed so that the program will exit faster.
            if (gmdlMain.Exiting)
            {
                return;
            }

            if (frmLoaded)
            {
                return;
            }
            frmLoaded = true;
            Window.GlobalFormSetup(this);
            GlobalInfo.Translation.TranslateForm(this);
            msg = new gcntlMsg();
            msg.Visible = false;
            // msg is added to Controls before Setup is called on it.
            this.Controls.Add(msg);
            msg.Setup();

            this.SetSystem(GlobalInfo.gblDefault, false);
            panelMain = new Panel();
            panelMain.BackColor = this.BackColor;
            this.Controls.Add(panelMain);

            gmdlMenus.AddMenu(this);
            
            this.lblHeader = Window.Label("Header", "Please Select Module", 150);
            this.Controls.Add(this.lblHeader);

            this.btnExit = Window.Button("Exit", 100);
            // Exit and Change User return Cancel and Retry through DialogResult, which the caller
            // of this form can read.
            this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Controls.Add(this.btnExit);
            
            this.btnChange = Window.Button("Change User", 100);
            this.btnChange.DialogResult = System.Windows.Forms.DialogResult.Retry;
            this.Controls.Add(this.btnChange);

            Window.AddHoverHighlight(this.btnExit);
            Window.AddHoverHighlight(this.btnChange);

            this.imgSignal = NetworkStatus.CreateImage();
            this.Controls.Add(this.imgSignal);

            // Restores the saved window placement; frm_VisibleChanged does the same each time the
            // form becomes visible.
            bMaximized = Window.Restore(this);
        }

        /// <summary>
        /// Loads the buttons into the panelMain depending on how many are avaliable.
        /// </summary>
        private void LoadButtons()
        {
            // Cleared first, so the reload request counts as handled even if an early return is
            // taken below.
            GlobalInfo.gblReloadButtons = false;
            int ActiveProgram = GlobalInfo.Info.ActiveModules(GlobalInfo.gblMenuNumber);
            panelMain.SuspendLayout();

            btnHeight = (int)(orgBtnHeight * GlobalInfo.gblDisplayFactor.Height);
            btnWidth = (int)(100 * GlobalInfo.gblDisplayFactor.Width);

            int ButtonHorz = 2;
            // Both offsets are derived from the button height: with a height of 22, BoffoLeft is 4
            // and BoffoTop is 5.
            int BoffoLeft = btnHeight/5;
            int BoffoTop = btnHeight/4;
            int BoffoWidth, BoffoHeight;

            // Tears down the previous grid so that a rebuild after a resize or a menu change
            // starts from an empty panelMain.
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

            panelBtns = new LinearLayoutPanel(System.Windows.Forms.Orientation.Horizontal);
            panelBtns.AutoScroll = true;
            panelBtns.Wrap = false;
            panelBtns.Dock = System.Windows.Forms.DockStyle.Fill;
            panelBtns.Name = "PanelBtns";
            panelBtns.BackColor = panelMain.BackColor;
            panelBtns.LayoutMargin = new Padding(0, -BoffoLeft, 0, 0);
            
            
            panelMain.Controls.Add(panelBtns);

            // Integer division gives how many columns fit: a width of 257 with 100 + 5 per column
            // gives 2 columns. The count is then capped at the number of modules and raised to at
            // least 1.
            ButtonColumns = Convert.ToInt32(panelMain.ClientRectangle.Width / (btnWidth + BoffoTop));
            if (ButtonColumns > ActiveProgram)
            {
                ButtonColumns = ActiveProgram;                                      // Only show as many columns as there are buttons
            }
            
            if (ButtonColumns < 1)
            {
                ButtonColumns = 1;                                                  // Show at least one button per line
            }
            
            
            BoffoWidth = btnWidth;

            // Column height is the number of rows times (button height plus two gaps), plus one
            // gap. With 5 modules in 2 columns this is 3 rows * (22 + 8) + 4 = 94.
            BoffoHeight = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(ActiveProgram) / (ButtonColumns))) * Convert.ToInt32((btnHeight + (2 * BoffoLeft))) + BoffoLeft;

            panelBtnsCols = new LinearLayoutPanel[ButtonColumns];
            for (int NewC = 0; NewC < ButtonColumns; NewC++)                    // Create the vertical layout panels
            {
                panelBtnsCols[NewC] = new LinearLayoutPanel(System.Windows.Forms.Orientation.Vertical);
                panelBtnsCols[NewC].SuspendLayout();
                panelBtnsCols[NewC].LayoutMargin = new Padding(BoffoTop, BoffoLeft, 0, BoffoLeft);
                panelBtnsCols[NewC].AutoScroll = false;
                // Columns share the width evenly and all get the same fixed height, so they line
                // up even when the last row is short.
                panelBtns.AddControl(panelBtnsCols[NewC], LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, BoffoHeight);
            }

            // With no active modules the empty columns stay in place and no buttons are added.
            if (ActiveProgram == 0)
            {
                panelMain.ResumeLayout();
                return;
            }

            int NewPC = 0;
            // Only modules of the current menu that are active get a button. These should match
            // the count ActiveModules returned, which sized the grid.
            foreach (gclsInfo.ModuleStruct Program in GlobalInfo.Info.ModuleList.Values)
            {
                if (Program.Menu != GlobalInfo.gblMenuNumber || !Program.Active)
                {
                    continue;
                }
                // Round-robin placement: with 2 columns, modules 0, 2 and 4 go into the left
                // column and modules 1 and 3 into the right, so the rows fill left to right.
                ButtonHorz = NewPC % ButtonColumns;
                AddButton(Program, panelBtnsCols[ButtonHorz]);
                NewPC++;
            }
            for (int c = 0; c < ButtonColumns; c++)
            {
                panelBtnsCols[c].ResumeLayout();
            }
            panelMain.ResumeLayout();
            panelBtns.ResumeLayout();
            panelBtns.RefreshLayout();
        }

        /// <summary>
        /// Any exception while building a button is swallowed, so a faulty module simply gets no
        /// button and the rest of the grid still loads.
        /// </summary>
        private void AddButton(gclsInfo.ModuleStruct Program, LinearLayoutPanel Column)
        {
            ts++;
            try
            {
                var NewButton = new ButtonStyled();
                NewButton.DialogResult = System.Windows.Forms.DialogResult.OK;
                NewButton.Name = "Btn" + ts.ToString();
                // Fonts are scaled only when the display multiplier is not 1, keeping the default
                // font's name but forcing a regular style.
                if (GlobalInfo.gblDisplayMultiplier != 1)
                {
                    NewButton.Font = new System.Drawing.Font(NewButton.Font.Name, Convert.ToSingle(NewButton.Font.Size * (float)GlobalInfo.gblDisplayMultiplier), FontStyle.Regular);
                }
                NewButton.TabIndex = ts;
                int btnNewHeight = btnHeight;
                NewButton.Text = GlobalInfo.Translation.Translate(Program.Name);
                NewButton.Size = new Size(btnWidth, btnNewHeight);
                Window.FitText(NewButton);
                // An icon is shown only when the named file exists under DataDir/Resources;
                // otherwise the button keeps text only.
                if (!string.IsNullOrEmpty(Program.Icon))
                {
                    try
                    {
                        string filename = Path.Combine(gmdlMain.DataDir, "Resources", Program.Icon);
                        if (File.Exists(filename))
                        {
                            NewButton.TextAlign = ContentAlignment.MiddleRight;
                            NewButton.ImageName = filename;
                            NewButton.TextImageRelation = TextImageRelation.ImageBeforeText;
                        }
                    }
                    catch
                    {
                    }
                }
                // The module is stored in Tag so that HandleClick can read it back without a
                // lookup.
                NewButton.Tag = Program;
                NewButton.BackColor = Color.FromKnownColor(KnownColor.Control);
                Column.AddControl(NewButton, LinearLayoutPanel.LayoutModes.Fixed, btnWidth, LinearLayoutPanel.LayoutModes.Fixed, btnNewHeight);
                NewButton.Click += new EventHandler(this.HandleClick);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies the clicked module's codes into GlobalInfo for whoever shows this form. A
        /// menu-type module also switches gblMenuNumber to its next menu and records the current
        /// one as the previous menu.
        /// </summary>
        private void HandleClick(object sender, EventArgs e)
        {
            gclsInfo.ModuleStruct Program = (gclsInfo.ModuleStruct)((ButtonStyled)sender).Tag;
            GlobalInfo.gblProgram = Program.pCode;
            GlobalInfo.gblCustom = Program.CustomCode;
            GlobalInfo.gblSettings = Program.Settings;
            GlobalInfo.gblMenuAction = Program.mAction;
            if (GlobalInfo.gblProgram==gclsInfo.eProgram.eMenu)
            {
                GlobalInfo.gblMenuNumber = Program.NextMenu;
                GlobalInfo.gblPreviousMenu = Program.Menu;
            }
        }
    
        private void MenuServicesSettings_Click(object sender, System.EventArgs e)
        {
            // Closes with the same Retry result that the Change User button gives.
            this.DialogResult = System.Windows.Forms.DialogResult.Retry;
            this.Close();
        }

        private void vsb_ValueChanged(object sender, EventArgs e)
        {
            VScrollBar vsb = (VScrollBar)sender;
            // Scrolls by moving the button panel up by the scroll value.
            panelBtns.Top = -vsb.Value;
        }

        /// <summary>
        /// Replaces the first occurrence of each token; IfBlank is used only when the result is
        /// empty. Underscores become spaces afterwards, even inside substituted values:
        /// "Welcome_&lt;EMPLOYEE&gt;" with an employee of "A_B" gives "Welcome A B".
        /// </summary>
        private string ReplaceTokens(string Input, string IfBlank)
        {
            string Output = Input;
            Output = ReplaceOne(Output, "<COMPANY>", GlobalInfo.Info.Company);
            Output = ReplaceOne(Output, "<COMPANYNAME>", GlobalInfo.Info.CompanyName);
            Output = ReplaceOne(Output, "<EMPLOYEE>", GlobalInfo.Info.Employee);
            Output = ReplaceOne(Output, "<TIME>", DateTime.Now.ToString("ddd. MMM. dd, yyyy  h:mm tt"));
            if (String.IsNullOrEmpty(Output))
            {
                Output = IfBlank;
            }
            return Output.Replace("_", " ");
        }

        private string ReplaceOne(string Input, string Token, string Info)
        {
            // Only the input is upper-cased, so matching is case-insensitive as long as tokens are
            // passed in upper case, as they are here. The text before and after the match keeps
            // its original case.
            int sPos = Input.ToUpper().IndexOf(Token);
            if (sPos == -1) { return Input; }
            string Output = string.Empty;
            if (sPos > 0) { Output = Input.Substring(0, sPos); }
            Output = Output + Info + Input.Substring(sPos + Token.Length);
            return Output;
        }

        protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
        {
            // The flag is consumed, and this one key is not handled as a dialog key, so the base
            // handling of keys like Enter, Escape or Tab is skipped once.
            if(GlobalInfo.gblEatNextDialogKey)
            {
                GlobalInfo.gblEatNextDialogKey = false;
                return false;
            }
            return base.ProcessDialogKey(keyData);
        }
        private void frm_ResizeEnd(object sender, EventArgs e)
        {
            // Ignored while inactive, so the layout is not saved or rebuilt while another form is
            // in front.
            if (!bActive)
            {
                return;
            }
            // Saves the placement first, then re-places the controls before rebuilding the grid,
            // because LoadButtons reads panelMain's new width.
            Window.Save(this);
            SetupForm();
            LoadButtons();
            NetworkStatus.Resize();
        }

        private void frm_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                bMaximized = Window.Restore(this);
            }
        }

        private void UpdateTimer_Tick(object sender, EventArgs e)
        {
            // Disables the timer and detaches the handler before doing anything else, so a slow
            // update cannot be started again by a later tick.
            UpdateTimer.Enabled = false;
            UpdateTimer.Tick -= UpdateTimer_Tick;
            // The steps run in order. An exception in any step skips the steps after it and the
            // DataLastUpdated stamp, and shows the error message.
            if (GlobalInfo.Info.AutoUpdate)
            {
                try
                {
                    gmdlCodes.UpdateScanCodes();
                    if (gmdlStockCodes.Enabled())
                    {
                        gmdlStockCodes.UpdateStockCodes();
                    }

                    if (GlobalInfo.Info.BinTable != gclsInfo.eBinTable.Disable)
                    {
                        gmdlBins.UpdateBins();
                    }

                    gmdlWarehouses.UpdateWarehouses();
                    gmdlUpdate.UpdateQuery();
                    gmdlUpdate.UpdateResources();
                    gmdlUpdate.UpdateLists();
                    gmdlUpdate.UpdateSounds();
                    // The completion time is stored as month/day/year and 24-hour time, for
                    // example "03/07/2024 14:05".
                    GlobalInfo.Info.SaveInfo("DataLastUpdated", string.Empty, DateTime.Now.ToString("MM/dd/yyyy HH:mm"), true);
                }
                catch (Exception ex)
                {
                    Window.mBoxError("Update failed: " + ex.Message);
                }
            }
        }
    }
}
