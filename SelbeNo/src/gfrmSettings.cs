/*
 * A settings screen shows a translated header above a panel holding the Reset Grids and Reset
 * Forms buttons. On each activation it rebuilds a ControlChain, which supplies the Accept and
 * Cancel buttons. The chain's Post, Reset and Close events close with OK, refocus the first field,
 * or close with Cancel. Each of them acts only while gmdlMain.CurrentForm holds this form's name,
 * which activation sets. Resize handling does nothing until the first activation sets bActive.
 * After that it saves the window through Window.Save and moves the header, panel and buttons back
 * into place.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SelbeNo
{
    public class gfrmSettings
        : FormBase
    {
        # region " Private "
        /// <summary>
        /// False until the first activation, so Resize events raised during construction and layout
        /// neither save window state nor move controls.
        /// </summary>
        private bool bActive;
        /// <summary>
        /// Passed by ref to Window.Save on each resize, so Window.Save can keep the maximized state
        /// between calls.
        /// </summary>
        private bool bMaximized;
        private ControlChain withEventsField_cChain;
        internal Label lblHeader;
        internal Panel PanelEntry;
        internal Button bntResetGrids;
        internal Button bntResetForms;

        /// <summary>
        /// This property moves the three handlers from the old chain to the new one, so a replaced
        /// chain no longer raises events on this form.
        /// </summary>
        private ControlChain cChain
        {
            get { return withEventsField_cChain; }
            set
            {
                if (withEventsField_cChain != null)
                {
                    withEventsField_cChain.Post -= cChain_Post;
                    withEventsField_cChain.Reset -= cChain_Reset;
                    withEventsField_cChain.Close -= cChain_Close;
                }
                withEventsField_cChain = value;
                if (withEventsField_cChain != null)
                {
                    withEventsField_cChain.Post += cChain_Post;
                    withEventsField_cChain.Reset += cChain_Reset;
                    withEventsField_cChain.Close += cChain_Close;
                }
            }
        }
        private void SetupForm()
        {
            Window.Top(lblHeader);
            // Each activation builds a new chain. The old panel is removed and the old chain
            // disposed first so panels do not pile up.
            if (cChain != null)
            {
                Controls.Remove(cChain.MainPanel);
                cChain.Dispose();
                cChain = null;
            }
            cChain = new ControlChain(this);
            // The chain's main panel is placed just under the header, so Window.Top has to
            // position lblHeader first, as it does above.
            Controls.Add(cChain.CreateMainPanel(Window.Below(lblHeader)));
            cChain.PostButtonText = R.gcAccept;
            cChain.ExitButtonText = "Cancel";

            Controls.Add(cChain.AddButtons());
            cChain.FirstFocus();
            cChain.ForceFocus();
        }
        private void Clear()
        {
            // Reset only moves focus back to the first field of the chain; the chain itself is not
            // rebuilt.
            cChain.FirstFocus();
            cChain.ForceFocus();
        }
        private void frm_Resize(object sender, EventArgs e)
        {
            if (!bActive)
            {
                return;
            }
            // During a resize the window is saved along with its maximized flag and the controls
            // are laid out again; ResizeEnd saves once more without the flag.
            Window.Save(this, ref bMaximized);
            ResizeForm();
        }
        private void frm_ResizeEnd(object sender, EventArgs e)
        {
            if (!bActive)
            {
                return;
            }
            Window.Save(this);
        }
        private void ResizeForm()
        {
            if (!bActive)
            {
                return;
            }
            Window.Top(lblHeader);
            Window.Center(lblHeader);
                // The panel's top follows the header, and its height ends at the bottom of
                // bntResetForms, which sits below bntResetGrids. The order matters: bntResetForms
                // has to be moved before the height is taken.
                PanelEntry.Top = Window.Below(lblHeader);
            Window.Center(PanelEntry);
            Window.Center(bntResetGrids);
            Window.Center(bntResetForms);
            bntResetForms.Top = Window.Below(bntResetGrids);
            PanelEntry.Height = Window.Below(bntResetForms);

        }
        private void gfrmSettings_Activated(object sender, EventArgs e)
        {
            // The chain is rebuilt before CurrentForm is set to this form's name, and the chain
            // handlers need that name before they act.
            SetupForm();
            bActive = true;
            gmdlMain.CurrentForm = Name;
        }
        private void gfrmSettings_Load(object sender, EventArgs e)
        {
            Window.GlobalFormSetup(this);
        }
        private void cChain_Post()
        {
            // These handlers run only while this form is the current form, because a chain event
            // may fire when another form is current.
            if (gmdlMain.CurrentForm != Name)
            {
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
        private void cChain_Reset()
        {
            if (gmdlMain.CurrentForm != Name)
            {
                return;
            }
            Clear();
        }
        private void cChain_Close()
        {
            if (gmdlMain.CurrentForm != Name)
            {
                return;
            }
            DialogResult = DialogResult.Cancel;
            Close();
        }
        private bool OptionValid(int Item, string Info)
        {
            // An option passes when it is not required or its text has something besides
            // whitespace. Info must not be null.
            if (!GlobalInfo.Options.OptionalItem(Item).Required || Info.Trim().Length > 0)
            {
                return true;
            }
            Window.mBoxError(GlobalInfo.Options.OptionalItem(Item).Prompt + " Required", GlobalInfo.gblSystemName);
            return false;
        }
        #endregion

        private void InitializeComponent()
        {
            this.lblHeader = new System.Windows.Forms.Label();
            this.PanelEntry = new System.Windows.Forms.Panel();
            this.bntResetGrids = new System.Windows.Forms.Button();
            this.bntResetForms = new System.Windows.Forms.Button();
            PanelEntry.SuspendLayout();

            this.SuspendLayout();
            // 
            // lblHeader
            // 
            this.lblHeader.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblHeader.Location = new System.Drawing.Point(0, 11);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(240, 20);
            this.lblHeader.TabIndex = 26;
            this.lblHeader.Text = GlobalInfo.Translation.Translate("Settings");
            this.lblHeader.TextAlign = System.Drawing.ContentAlignment.TopCenter;

            this.bntResetGrids.Location = new System.Drawing.Point(1,1);
            this.bntResetGrids.Name = "bntResetGrids";
            this.bntResetGrids.Text = GlobalInfo.Translation.Translate("Reset Grids");
            this.bntResetGrids.Size = new System.Drawing.Size((int)(100 * GlobalInfo.gblDisplayFactor.Width), (int)(25 * GlobalInfo.gblDisplayFactor.Height));

            this.bntResetForms.Location = new System.Drawing.Point(1, 1);
            this.bntResetForms.Name = "bntResetForms";
            this.bntResetForms.Text = GlobalInfo.Translation.Translate("Reset Forms");
            this.bntResetForms.Size = new System.Drawing.Size((int)(100 * GlobalInfo.gblDisplayFactor.Width), (int)(25 * GlobalInfo.gblDisplayFactor.Height));

            // 
            // PanelEntry
            // 
            this.PanelEntry.Controls.Add(this.bntResetGrids);
            this.PanelEntry.Controls.Add(this.bntResetForms);
            this.PanelEntry.Location = new System.Drawing.Point(1, 1);
            this.PanelEntry.Name = "PanelEntry";
            this.PanelEntry.Size = new System.Drawing.Size((int)(237 * GlobalInfo.gblDisplayFactor.Width), (int)(25 * GlobalInfo.gblDisplayFactor.Height));
            this.PanelEntry.TabIndex = 55;
            // 
            // gfrmSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.lblHeader);
            this.Controls.Add(this.PanelEntry);
            this.Name = "gfrmSettings";
            this.Text = GlobalInfo.gblSystemName;
            PanelEntry.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public gfrmSettings()
            : base(GlobalInfo.gblProgram)
        {
            this.Load += gfrmSettings_Load;
            Activated += gfrmSettings_Activated;
            ResizeEnd += frm_ResizeEnd;
            this.Resize += frm_Resize;
            InitializeComponent();
        }

        private delegate void CallPost();
    }
}
