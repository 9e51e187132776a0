/*
 * Shows a fixed-size splash window with the system name and release text, in one of two modes
 * chosen by the static ContinueStatus flag. In the default mode it shows an animated picture by
 * stepping through GlobalInfo.PieImages on a timer. In the other mode it hides the picture and
 * shows a Continue button. The first activation runs Initialize once to set up, scale and lay out
 * the controls. Every activation then picks the mode. Continue shows gmdlMain.ReturnForm, if one
 * is set, and hides the splash.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SelbeNo
{
    public class Splash : Form
    {
        private bool NeedToInit = true;
        private int PieImage;
        /// <summary>
        /// Static, so a value set through ContinueButton on any instance applies to every Splash
        /// and stays in force for later activations.
        /// </summary>
        static private bool ContinueStatus;

        public Splash()
        {
            Load += new System.EventHandler(gfrmSplash_Load);
            Deactivate += new EventHandler(gfrmSplash_Deactivate);
            Activated += new EventHandler(gfrmSplash_Activated);

            //This call is required by the Windows Form Designer.
            InitializeComponent();

        }
        /// <summary>
        /// Write-only, and read only in gfrmSplash_Activated, so a change takes effect at the next
        /// activation and not at once.
        /// </summary>
        public bool ContinueButton { set { ContinueStatus = value; } }


        /// <summary>
        /// Activated fires each time the form gains focus, so the one-time layout is guarded by
        /// NeedToInit while the mode choice runs on every activation.
        /// </summary>
        private void gfrmSplash_Activated(object sender, EventArgs e)
        {
            if (NeedToInit)
            {
                Initialize();
            }

            lbltitle.Text = GlobalInfo.gblSystemName;

            if (ContinueStatus)
            {
                btnContinue.Visible = true;
                pbPie.Visible = false;
                // Disabling the timer ends the animation, because each tick re-arms it through
                // LoadNextPieImage.
                TimerPie.Enabled = false;
            }
            else
            {
                btnContinue.Visible = false;
                pbPie.Visible = true;
                // Starts the loop: LoadNextPieImage enables the timer, and each Tick calls
                // LoadNextPieImage again.
                LoadNextPieImage();
            }

            // gfrmUpdate's activation compares CurrentForm with its own name, so recording the
            // splash here makes that form run its full activation path the next time it is
            // activated.
            gmdlMain.CurrentForm = Name;

            Refresh();
        }

        private void gfrmSplash_Deactivate(object sender, EventArgs e)
        {
            // Pauses the animation while another window has focus. PieImage is kept, so the next
            // activation resumes from the next frame.
            TimerPie.Enabled = false;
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
        internal System.Windows.Forms.Label lbltitle;
        internal System.Windows.Forms.Label lblSyspro;
        internal System.Windows.Forms.Label lblReleased;
        internal System.Windows.Forms.Label lblDate;
        private System.Windows.Forms.Button withEventsField_btnContinue;
        /// <summary>
        /// The setter moves the Click handler from the old button to the new one, so the assignment
        /// in InitializeComponent is what wires btnContinue_Click.
        /// </summary>
        internal System.Windows.Forms.Button btnContinue
        {
            get { return withEventsField_btnContinue; }
            set
            {
                if (withEventsField_btnContinue != null)
                    withEventsField_btnContinue.Click -= btnContinue_Click;
                withEventsField_btnContinue = value;
                if (withEventsField_btnContinue != null)
                    withEventsField_btnContinue.Click += btnContinue_Click;
            }
        }
        internal System.Windows.Forms.Label lblCopyright;
        internal System.Windows.Forms.Label lblVelnovia;
        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.PictureBox pbPie;
        private System.Windows.Forms.Timer withEventsField_TimerPie;
        /// <summary>
        /// Same pattern as btnContinue: assigning a timer unhooks Tick from the previous one and
        /// hooks TimerPie_Tick to the new one.
        /// </summary>
        internal System.Windows.Forms.Timer TimerPie
        {
            get { return withEventsField_TimerPie; }
            set
            {
                if (withEventsField_TimerPie != null)
                    withEventsField_TimerPie.Tick -= TimerPie_Tick;
                withEventsField_TimerPie = value;
                if (withEventsField_TimerPie != null)
                    withEventsField_TimerPie.Tick += TimerPie_Tick;
            }
        }
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Splash));
            this.lbltitle = new System.Windows.Forms.Label();
            this.lblSyspro = new System.Windows.Forms.Label();
            this.lblReleased = new System.Windows.Forms.Label();
            this.lblDate = new System.Windows.Forms.Label();
            this.btnContinue = new System.Windows.Forms.Button();
            this.lblCopyright = new System.Windows.Forms.Label();
            this.lblVelnovia = new System.Windows.Forms.Label();
            this.pbPie = new System.Windows.Forms.PictureBox();
            this.TimerPie = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pbPie)).BeginInit();
            this.SuspendLayout();
            //
            //lbltitle
            //
            this.lbltitle.Font = new System.Drawing.Font("Tahoma", 14F, FontStyle.Bold);
            this.lbltitle.Location = new System.Drawing.Point(2, 11);
            this.lbltitle.Name = "lbltitle";
            this.lbltitle.Size = new System.Drawing.Size(237, 33);
            this.lbltitle.TabIndex = 8;
            this.lbltitle.Text = GlobalInfo.gblSystemName;
            this.lbltitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            //lblSyspro
            //
            this.lblSyspro.Font = new System.Drawing.Font("Tahoma", 14F, FontStyle.Bold);
            this.lblSyspro.Location = new System.Drawing.Point(3, 35);
            this.lblSyspro.Name = "lblSyspro";
            this.lblSyspro.Size = new System.Drawing.Size(237, 29);
            this.lblSyspro.TabIndex = 7;
            this.lblSyspro.Text = "for SYSPRO";
            this.lblSyspro.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            //lblReleased
            //
            this.lblReleased.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
            this.lblReleased.Location = new System.Drawing.Point(2, 87);
            this.lblReleased.Name = "lblReleased";
            this.lblReleased.Size = new System.Drawing.Size(237, 28);
            this.lblReleased.TabIndex = 6;
            this.lblReleased.Text = "Released";
            this.lblReleased.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            //lblDate
            //
            this.lblDate.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
            this.lblDate.Location = new System.Drawing.Point(3, 115);
            this.lblDate.Name = "lblDate";
            this.lblDate.Size = new System.Drawing.Size(237, 28);
            this.lblDate.TabIndex = 5;
            this.lblDate.Text = "Jan 1, 2007";
            this.lblDate.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            //btnContinue
            //
            this.btnContinue.BackColor = System.Drawing.SystemColors.Control;
            this.btnContinue.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnContinue.Location = new System.Drawing.Point(70, 189);
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.Size = new System.Drawing.Size(100, 24);
            this.btnContinue.TabIndex = 4;
            this.btnContinue.Text = "Continue";
            this.btnContinue.UseVisualStyleBackColor = false;
            this.btnContinue.Visible = false;
            //
            //lblCopyright
            //
            this.lblCopyright.Location = new System.Drawing.Point(2, 228);
            this.lblCopyright.Name = "lblCopyright";
            this.lblCopyright.Size = new System.Drawing.Size(237, 14);
            this.lblCopyright.TabIndex = 3;
            this.lblCopyright.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            //lblVelnovia
            //
            this.lblVelnovia.Location = new System.Drawing.Point(2, 248);
            this.lblVelnovia.Name = "lblVelnovia";
            this.lblVelnovia.Size = new System.Drawing.Size(237, 14);
            this.lblVelnovia.TabIndex = 2;
            this.lblVelnovia.Text = "by Velnovia, Inc.";
            this.lblVelnovia.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            //pbPie
            //
            this.pbPie.Location = new System.Drawing.Point(105, 155);
            this.pbPie.Name = "pbPie";
            this.pbPie.Size = new System.Drawing.Size(31, 25);
            this.pbPie.TabIndex = 1;
            this.pbPie.TabStop = false;
            //
            //Splash
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.pbPie);
            this.Controls.Add(this.lblVelnovia);
            this.Controls.Add(this.lblCopyright);
            this.Controls.Add(this.btnContinue);
            this.Controls.Add(this.lblDate);
            this.Controls.Add(this.lblReleased);
            this.Controls.Add(this.lblSyspro);
            this.Controls.Add(this.lbltitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Splash";
            ((System.ComponentModel.ISupportInitialize)(this.pbPie)).EndInit();
            this.ResumeLayout(false);

        }

        private void gfrmSplash_Load(object sender, System.EventArgs e)
        {
        }
        /// <summary>
        /// DoEvents processes pending window messages, letting the shown return form be drawn
        /// before the splash hides.
        /// </summary>
        private void btnContinue_Click(object sender, EventArgs e)
        {
            if (gmdlMain.ReturnForm != null)
            {
                gmdlMain.ReturnForm.Show();
            }

            Application.DoEvents();
            Hide();

        }

        private void Initialize()
        {
            Window.GlobalFormSetup(this);

            lblDate.Text = "October 29, 2024";

            lbltitle.Text = GlobalInfo.gblSystemName;
            lblCopyright.Text = "Copyright (c) 2003-2024"; ;

            // Scaling runs before the picture is placed, so the placement below uses the label
            // positions after scaling.
            Window.ScaleForm(this);

            // Takes the size from the image at index 1, so PieImages must hold at least two
            // images. The top centres the box in the gap between lblDate and lblCopyright. With
            // the unscaled values lblDate 115+28 and lblCopyright at 228, a box 25 high gets 143 +
            // (228-143-25)/2 = 173.
            pbPie.Height = GlobalInfo.PieImages.Images[1].Height;
            pbPie.Top = lblDate.Top + lblDate.Height + (lblCopyright.Top - lblDate.Top - lblDate.Height - pbPie.Height) / 2;
            pbPie.Width = GlobalInfo.PieImages.Images[1].Width;
            // Centred with the form's outer Width, not its client width.
            pbPie.Left = (Width - pbPie.Width) / 2;
            pbPie.SizeMode = PictureBoxSizeMode.StretchImage;

            // The catch is outside the loop, so an exception from Window.Center on one control
            // also skips centring for every control after it.
            try
            {
                foreach (Control ctl in Controls)
                {
                    Window.Center(ctl);
                }
            }
            catch { }

            // Set last: if an earlier step throws, NeedToInit stays true and Initialize runs again
            // on the next activation.
            NeedToInit = false;
        }

        /// <summary>
        /// Shows the frame at PieImage, then advances the index and wraps it at the image count.
        /// With 8 images this gives 0..7 and then 0 again. A 100 ms interval gives about ten frames
        /// per second.
        /// </summary>
        private void LoadNextPieImage()
        {
            pbPie.Image = GlobalInfo.PieImages.Images[PieImage];
            PieImage++;
            if (PieImage == GlobalInfo.PieImages.Images.Count)
            {
                PieImage = 0;
            }
            TimerPie.Interval = 100;
            TimerPie.Enabled = true;
        }
        private void TimerPie_Tick(object sender, EventArgs e)
        {
            LoadNextPieImage();
        }
    }
}
