/*
 * Lets the user pick categories of reference data to download or clear, each shown as a check box
 * whose text ends with its last-update note. The check boxes are placed in InitializeComponent
 * with nested LinearLayoutPanels. Stock codes, bins and program appear only when their conditions
 * hold, and Setup checks the same conditions when it fills in the texts. frm_Load runs once: it
 * adds the message control and the Clear and Download menus, hooks Activated and calls it, then
 * runs Setup. The Update button runs UpdateInformation, which processes the checked boxes in a
 * fixed order, unchecks each one and refreshes the texts. Each Clear item empties local data and
 * then refreshes the texts the same way.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

namespace SelbeNo
{
    public class gfrmUpdate : Form
    {
        /// <summary>
        /// Created in frm_Load and handed to GlobalInfo.gblMessage on every activation, so global
        /// messages are shown on this form while it is active.
        /// </summary>
        private gcntlMsg msg;
        /// <summary>
        /// Guards frm_Load so the message control, the menus and the Activated handler are added
        /// only once.
        /// </summary>
        private bool frmLoaded;
        /// <summary>
        /// Shared by UpdateInformation and UpdateAsync: records whether any category ran, which
        /// decides between refreshing with Setup and showing the selection prompt.
        /// </summary>
        private bool oneSelected;

        public gfrmUpdate()
        {
            // Activated is not hooked here; frm_Load hooks it once msg exists.
            Load += new EventHandler(frm_Load);
            Deactivate += new EventHandler(frm_Deactivate);

            InitializeComponent();
        }

        //Form overrides dispose to clean up the component list.
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        private System.ComponentModel.IContainer components;
        internal Button btnExit;
        internal Label lblHeader;
        internal Button btnUpdate;
        internal Label lblInfo;
        internal CheckBox cbScanCodes;
        internal CheckBox cbStockCodes;
        internal CheckBox cbBins;
        internal CheckBox cbWhses;
        internal CheckBox cbQuery;
        internal CheckBox cbResources;
        internal CheckBox cbSounds;
        internal CheckBox cbProgram;
        internal Button btnProgram;
        /// <summary>
        /// Built by NetworkStatus.CreateImage in InitializeComponent and placed in llSignal;
        /// activation hands it to NetworkStatus and deactivation clears it.
        /// </summary>
        internal PictureBox imgSignal;

        /// <summary>
        /// Uses the key name as the visible text.
        /// </summary>
        private void SetupOne(CheckBox cb, string name)
        {
            SetupOne(cb, name, string.Empty);
        }
        /// <summary>
        /// An empty Name marks the first call for a box: it is named and its font is scaled only
        /// then, so repeated Setup calls only rewrite the text. name is the key given to
        /// WhenUpdated. For example, cbScanCodes shows "Scan Codes" followed by
        /// WhenUpdated("ScanCodes").
        /// </summary>
        private void SetupOne(CheckBox cb, string name, string Text)
        {
            if (string.IsNullOrEmpty(cb.Name))
            {
                cb.Name = "cb" + name;
                cb.Font = Scaling.Scaled(cb.Font);
            }

            if (string.IsNullOrEmpty(Text))
            {
                Text = name;
            }

            cb.Text = Text + GlobalInfo.Info.WhenUpdated(name);
        }


        /// <summary>
        /// Field initializers run before the constructor body, so these panels exist when
        /// InitializeComponent fills them. BackColor is read from GlobalInfo when the form is
        /// constructed.
        /// </summary>
        internal LinearLayoutPanel llMain = new LinearLayoutPanel(Orientation.Vertical) { BackColor = GlobalInfo.gblBackColor };
        internal LinearLayoutPanel llUpdates = new LinearLayoutPanel(Orientation.Vertical) { BackColor = GlobalInfo.gblBackColor };
        internal LinearLayoutPanel llCommands = new LinearLayoutPanel(Orientation.Horizontal) { BackColor = GlobalInfo.gblBackColor };
        internal LinearLayoutPanel llSignal = new LinearLayoutPanel(Orientation.Horizontal) { BackColor = GlobalInfo.gblBackColor };

        /// <summary>
        /// Runs after load, after each Clear and after an update that processed something, to
        /// refresh the last-update texts. Boxes skipped by a false condition keep their designer
        /// state.
        /// </summary>
        private void Setup()
        {
            //show all check boxes, update check options
            //make sure not to draw
            SuspendLayout();

            Window.CheckPosition(this);

            SetupOne(cbScanCodes, "ScanCodes", "Scan Codes");

            if (gmdlStockCodes.Enabled())
            {
                SetupOne(cbStockCodes, "StockCodes", "Stock Codes");
            }
            if (GlobalInfo.Info.BinTable != gclsInfo.eBinTable.Disable)
            {
                SetupOne(cbBins, "Bins");
            }

            SetupOne(cbWhses, "Warehouses");
            SetupOne(cbQuery, "Queries");
            SetupOne(cbSounds, "Sounds");
            SetupOne(cbResources, "Resources");

            // Same condition InitializeComponent uses to decide whether cbProgram is placed at
            // all.
            if (GlobalInfo.Info.IsNotNo("AllowUpdate", string.Empty, gclsInfo.eProgram.eUnknown))
            {
                SetupOne(cbProgram, "Program");
                // Split('(')[0] keeps only the text before any parenthesis, so a date string with
                // a suffix still parses. The English month name parses with the invariant culture.
                cbProgram.Text = "Program ( " + Convert.ToDateTime("October 29, 2024".Split('(')[0], System.Globalization.CultureInfo.InvariantCulture).ToString("MM/dd/yyyy") + " )";
            }

            ResumeLayout(true);
        }
        /// <summary>
        /// The network image and the message binding are refreshed on every activation. The rest is
        /// skipped when this form is already current, which happens when the real Activated event
        /// follows the direct call from frm_Load.
        /// </summary>
        private void frm_Activated(object sender, EventArgs e)
        {
            if (gmdlMain.Exiting)
                return;

            NetworkStatus.Image = imgSignal;

            llCommands.RefreshLayout();

            GlobalInfo.gblMessage.Msg = msg;
            if (gmdlMain.CurrentForm == Name)
            {
                return;
            }

            GlobalInfo.gblMessage.HideMessage();

            gmdlMain.CurrentForm = Name;
            gmdlMain.ReturnForm = this;
        }
        private void frm_Deactivate(object sender, EventArgs e)
        {
            if (gmdlMain.Exiting)
                return;

            // Releases the signal image so the network status is not drawn on this form while it
            // is inactive.
            NetworkStatus.Image = null;
        }

        /// <summary>
        /// Activated is hooked only after msg exists, so frm_Activated never binds a null message
        /// control. The direct call sets the current and return form before Setup runs.
        /// </summary>
        private void frm_Load(object sender, System.EventArgs e)
        {
            if (frmLoaded)
                return;

            frmLoaded = true;

            Window.GlobalFormSetup(this);

            msg = new gcntlMsg();
            msg.Visible = false;
            this.Controls.Add(msg);
            msg.Setup();

            // Every Clear item shares MenuClr_Click, which tells them apart by the item text. The
            // Bins item is added under the same condition used for cbBins.
            MenuClr = gmdlMenus.AddTransaltedToMenu(this, "Clear");
            EventHandler eh = MenuClr_Click;
            gmdlMenus.AddTranslatedToSubMenu(MenuClr, "Scan Codes", eh);
            gmdlMenus.AddTranslatedToSubMenu(MenuClr, "Stock Codes", eh);
            if (GlobalInfo.Info.BinTable != gclsInfo.eBinTable.Disable)
            {
                gmdlMenus.AddTranslatedToSubMenu(MenuClr, "Bins", eh);
            }
            gmdlMenus.AddTranslatedToSubMenu(MenuClr, "Warehouses", eh);
            gmdlMenus.AddTranslatedToSubMenu(MenuClr, "Queries", eh);
            gmdlMenus.AddTranslatedToSubMenu(MenuClr, "Sounds", eh);
            gmdlMenus.AddTranslatedToSubMenu(MenuClr, "Resources", eh);
            gmdlMenus.AddTranslatedToSubMenu(MenuClr, "All", eh);

            MenuItem MenuUpd = gmdlMenus.AddTransaltedToMenu(this, "Download");
            // Each click opens a new gfrmUpdateProgram modally.
            gmdlMenus.AddTranslatedToSubMenu(MenuUpd, "Program Update", (s, a) => new gfrmUpdateProgram().ShowDialog());

            gmdlMenus.AddServices(this, false);
            gmdlMenus.AddHelp(this);

            Activated += new EventHandler(frm_Activated);
            frm_Activated(sender, e);

            Setup();
        }

        /// <summary>
        /// "All" matches every branch, so it clears every category in this order. Table categories
        /// empty their table and save an empty value under "Updated" for their key, which changes
        /// what WhenUpdated reports. Scan and stock codes also save an empty "LastKey". File
        /// categories delete files with the listed extensions from their directory.
        /// </summary>
        private void MenuClr_Click(object sender, EventArgs e)
        {
            MenuItem mnu = (MenuItem)sender;
            if (mnu.Text == "Scan Codes" || mnu.Text == "All")
            {
                GlobalInfo.Codes.ClearTable();

                GlobalInfo.Info.SaveInfo("Updated", "ScanCodes", string.Empty, true);
                GlobalInfo.Info.SaveInfo("ScanCodes", gclsInfo.eProgram.eUniversal, "LastKey", string.Empty, true);
            }
            if (mnu.Text == "Stock Codes" || mnu.Text == "All")
            {
                GlobalInfo.StockLookup.ClearTable();

                GlobalInfo.Info.SaveInfo("Updated", "StockCodes", string.Empty, true);
                GlobalInfo.Info.SaveInfo("StockCodes", gclsInfo.eProgram.eUniversal, "LastKey", string.Empty, true);
            }
            if (mnu.Text == "Bins" || mnu.Text == "All")
            {
                GlobalInfo.BinLookup.ClearTable();
                GlobalInfo.Info.SaveInfo("Updated", "Bins", string.Empty, true);
            }
            if (mnu.Text == "Warehouses" || mnu.Text == "All")
            {
                GlobalInfo.WhseLookup.ClearTable();
                GlobalInfo.Info.SaveInfo("Updated", "Warehouses", string.Empty, true);
            }
            if (mnu.Text == "Queries" || mnu.Text == "All")
            {
                gmdlUpdate.ClearFiles(gmdlMain.QueryDir, new string[] { "css", "xsl" });
            }
            if (mnu.Text == "Sounds" || mnu.Text == "All")
            {
                gmdlUpdate.ClearFiles(gmdlMain.SoundsDir, new string[] { "wav" });
            }
            if (mnu.Text == "Resources" || mnu.Text == "All")
            {
                gmdlUpdate.ClearFiles(gmdlMain.ResourceDir, new string[] { "txt", "lbl", "xml" });
            }

            Setup();
        }

        /// <summary>
        /// Each checked box starts a thread that runs one update, unchecks the box and calls
        /// UpdateAsync again, so categories run one after another in the same order as
        /// UpdateInformation. The program branch does not recurse.
        /// </summary>
        private void UpdateAsync()
        {
            if (cbScanCodes.Checked)
            {
                new Thread(() =>
                {
                    oneSelected = true;
                    gmdlCodes.UpdateScanCodes();
                    cbScanCodes.Checked = false;
                    UpdateAsync();
                }).Start();
                return;
            }

            if (cbStockCodes.Checked)
            {
                new Thread(() =>
                {
                    oneSelected = true;
                    gmdlStockCodes.UpdateStockCodes();
                    cbStockCodes.Checked = false;
                    UpdateAsync();
                }).Start();
                return;
            }

            if (cbBins.Checked)
            {
                new Thread(() =>
                {
                    oneSelected = true;
                    gmdlBins.UpdateBins(string.Empty);
                    cbBins.Checked = false;
                    UpdateAsync();
                }).Start();
                return;
            }

            if (cbWhses.Checked)
            {
                new Thread(() =>
                {
                    oneSelected = true;
                    gmdlWarehouses.UpdateWarehouses();
                    cbWhses.Checked = false;
                    UpdateAsync();
                }).Start();
                return;
            }

            if (cbQuery.Checked)
            {
                new Thread(() =>
                {
                    oneSelected = true;
                    gmdlUpdate.UpdateQuery();
                    cbQuery.Checked = false;
                    UpdateAsync();
                }).Start();
                return;
            }

            if (cbResources.Checked)
            {
                new Thread(() =>
                {
                    oneSelected = true;
                    gmdlUpdate.UpdateResources();
                    gmdlUpdate.UpdateLists();
                    cbResources.Checked = false;
                    UpdateAsync();
                }).Start();
                return;
            }

            if (cbSounds.Checked)
            {
                new Thread(() =>
                {
                    oneSelected = true;
                    gmdlUpdate.UpdateSounds();
                    cbSounds.Checked = false;
                    UpdateAsync();
                }).Start();
                return;
            }

            if (cbProgram.Checked)
            {
                new Thread(() =>
                {
                    if (GlobalInfo.Info.CheckPassword("PRG-UPD", "Program Update Restricted", false) && gmdlUpdate.UpdateSystem(true))
                    {
                        DialogResult = DialogResult.Cancel;
                        Close();
                    }
                }).Start();
                return;
            }


            if (oneSelected)
            {
                Setup();
            }
            else
            {
                Window.mBox("Please select information to update", "System Update");
            }
        }
        private void SetCheckAsync(CheckBox chk, bool value)
        {
            chk.Checked = value;
        }


        /// <summary>
        /// Needs a configured server and a successful logon before anything runs. The registration
        /// check is turned off only around UpdateInformation, and the status message stays up for
        /// the whole run.
        /// </summary>
        private void btnUpdate_Click(object sender, EventArgs e)
        {
            if (!GlobalInfo.SYSPRO.ServerSet)
            {
                Window.mBoxError("Server connection has not been setup!");
                return;
            }
            if (!GlobalInfo.SYSPRO.CheckLogon())
            {
                return;
            }

            GlobalInfo.gblMessage.ShowMessage("Retrieving Settings");

            GlobalInfo.SYSPRO.DisableRegistrationCheck();

            UpdateInformation();

            GlobalInfo.SYSPRO.EnableRegistrationCheck();
            GlobalInfo.gblMessage.HideMessage();
        }
        /// <summary>
        /// Runs on the calling thread in a fixed order, unchecking each box it processes so a
        /// second click does not repeat it. cbProgram is neither unchecked nor counted in
        /// oneSelected. When a program update passes the password check and succeeds, the form
        /// closes with Cancel and Setup is skipped. If it is the only box checked and does not
        /// succeed, the select prompt appears.
        /// </summary>
        private void UpdateInformation()
        {
            oneSelected = false;

            if (cbScanCodes.Checked)
            {
                oneSelected = true;
                gmdlCodes.UpdateScanCodes();
                cbScanCodes.Checked = false;
            }

            if (cbStockCodes.Checked)
            {
                oneSelected = true;
                gmdlStockCodes.UpdateStockCodes();
                cbStockCodes.Checked = false;
            }

            if (cbBins.Checked)
            {
                oneSelected = true;
                gmdlBins.UpdateBins(string.Empty);
                cbBins.Checked = false;
            }

            if (cbWhses.Checked)
            {
                oneSelected = true;
                gmdlWarehouses.UpdateWarehouses();
                cbWhses.Checked = false;
            }

            if (cbQuery.Checked)
            {
                oneSelected = true;
                gmdlUpdate.UpdateQuery();
                cbQuery.Checked = false;
            }

            if (cbResources.Checked)
            {
                oneSelected = true;
                gmdlUpdate.UpdateResources();
                gmdlUpdate.UpdateLists();
                cbResources.Checked = false;
            }

            if (cbSounds.Checked)
            {
                oneSelected = true;
                gmdlUpdate.UpdateSounds();
                cbSounds.Checked = false;
            }

            if (cbProgram.Checked)
            {
                if (GlobalInfo.Info.CheckPassword("PRG-UPD", "Program Update Restricted", false) && gmdlUpdate.UpdateSystem(true))
                {
                    DialogResult = DialogResult.Cancel;
                    Close();
                    return;
                }
            }

            if (oneSelected)
            {
                Setup();
            }
            else
            {
                Window.mBox("Please select information to update", "System Update");
            }
        }
        /// <summary>
        /// Row heights derive from the scaled header label. With a header 18 high, each check-box
        /// row is 27, llUpdates is indented 36, and the command row is fixed at btnExit.Height +
        /// 18, for example 23 + 18 = 41.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnExit = new System.Windows.Forms.Button();
            this.lblHeader = new System.Windows.Forms.Label();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.lblInfo = new System.Windows.Forms.Label();
            this.cbScanCodes = new System.Windows.Forms.CheckBox();
            this.cbStockCodes = new System.Windows.Forms.CheckBox();
            this.cbBins = new System.Windows.Forms.CheckBox();
            this.cbWhses = new System.Windows.Forms.CheckBox();
            this.cbQuery = new System.Windows.Forms.CheckBox();
            this.cbResources = new System.Windows.Forms.CheckBox();
            this.cbSounds = new System.Windows.Forms.CheckBox();
            this.cbProgram = new System.Windows.Forms.CheckBox();
            this.btnProgram = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            //btnExit
            //
            this.btnExit.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnExit.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnExit.Location = new System.Drawing.Point(139, 242);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = Scaling.Scaled(new Size(68, 23));
            this.btnExit.Font = Scaling.Scaled(this.btnExit.Font);
            this.btnExit.TabIndex = 14;
            this.btnExit.Text = GlobalInfo.Translation.Translate(R.gcExit);
            this.btnExit.UseVisualStyleBackColor = false;
            //
            //btnProgram
            //
            this.btnProgram.BackColor = System.Drawing.SystemColors.ButtonFace;

            this.btnProgram.Name = "btnProgram";
            this.btnProgram.UseVisualStyleBackColor = false;
            //
            //lblHeader
            //
            this.lblHeader.Location = new System.Drawing.Point(13, 3);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = Scaling.Scaled(new Size(152, 18));
            this.lblHeader.Font = Scaling.Scaled(this.lblHeader.Font);
            this.lblHeader.TabIndex = 31;
            this.lblHeader.Text = GlobalInfo.Translation.Translate("Select information to update") + " :";
            this.lblHeader.Padding = new Padding(this.lblHeader.Height / 2, 0, 0, 0);
            //
            //btnUpdate
            //
            this.btnUpdate.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnUpdate.Location = new System.Drawing.Point(39, 242);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = Scaling.Scaled(new Size(68, 23));
            this.btnUpdate.Font = Scaling.Scaled(this.btnUpdate.Font);
            this.btnUpdate.TabIndex = 30;
            this.btnUpdate.Text = GlobalInfo.Translation.Translate("Update");
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            this.btnUpdate.UseVisualStyleBackColor = false;
            //
            //lblInfo
            //
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = Scaling.Scaled(new Size(149, 16));
            this.lblInfo.Font = Scaling.Scaled(this.lblInfo.Font);
            this.lblInfo.TabIndex = 33;
            this.lblInfo.Text = "    () " + GlobalInfo.Translation.Translate("Indicates when last updated");
            //
            //gfrmUpdate
            //
            imgSignal = NetworkStatus.CreateImage();

            //
            //this
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96.0f, 96.0f);
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(265, 303);

            //llMain 
            //    lblHeader 
            //    llUpdates
            //        updates
            //    llCommands
            llUpdates.LayoutMargin = new Padding(lblHeader.Height * 2, 0, 0, 0);
            llMain.Name = "llMain";

            int height = lblHeader.Height;
            height = (int)(height * 1.5);
            llUpdates.AddControl(cbScanCodes, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, height);

            if (gmdlStockCodes.Enabled())
                llUpdates.AddControl(cbStockCodes, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, height);
            if (GlobalInfo.Info.BinTable != gclsInfo.eBinTable.Disable)
                llUpdates.AddControl(cbBins, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, height);
            llUpdates.AddControl(cbWhses, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, height);
            llUpdates.AddControl(cbQuery, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, height);
            llUpdates.AddControl(cbSounds, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, height);
            llUpdates.AddControl(cbResources, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, height);
            if (GlobalInfo.Info.IsNotNo("AllowUpdate", string.Empty, gclsInfo.eProgram.eUnknown))
                llUpdates.AddControl(cbProgram, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, height);

            llSignal.LayoutMargin = new Padding(0, 0, 0, 0);
            llSignal.AddControl(imgSignal, LinearLayoutPanel.LayoutModes.Fixed, imgSignal.Width + GlobalInfo.HeightBorder, LinearLayoutPanel.LayoutModes.Fixed, imgSignal.Height + GlobalInfo.HeightBorder);

            llCommands.LayoutMargin = new Padding(lblHeader.Height / 2, 0, lblHeader.Height / 2, lblHeader.Height / 2);
            llCommands.Dock = DockStyle.Bottom;

            llCommands.AddControl(btnUpdate, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, btnExit.Height);
            llCommands.AddControl(btnExit, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, btnExit.Height);
            llCommands.AddControl(llSignal, LinearLayoutPanel.LayoutModes.Fixed, imgSignal.Width + GlobalInfo.HeightBorder, LinearLayoutPanel.LayoutModes.Fixed, imgSignal.Height + GlobalInfo.HeightBorder);
            llCommands.Height = btnExit.Height;
            int left = llCommands.Left;

            llUpdates.AutoScroll = true;
            llMain.Dock = DockStyle.Fill;
            llMain.AddControl(lblHeader, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, lblHeader.Height);
            llMain.AddControl(llUpdates, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.FillEvenly, 0);
            llMain.AddControl(lblInfo, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, lblInfo.Height);
            llMain.AddControl(llCommands, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, btnExit.Height + lblHeader.Height);

            this.Controls.Add(llMain);

            //
            //gfrmUpdate
            //
            this.Name = "gfrmUpdate";
            this.Text = GlobalInfo.gblSystemName;

            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Assigned in frm_Load as the parent of the Clear items.
        /// </summary>
        internal MenuItem MenuClr;
    }
}
