using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;

namespace SelbeNo
{
    public partial class ltmReviewLoad : FormBase
    {
        //Form overrides dispose to clean up the component list.
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components is object)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //Required by the Windows Form Designer
        private System.ComponentModel.IContainer components;

        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mainMenu1 = new System.Windows.Forms.MainMenu(components);
            this.imgSignal = new System.Windows.Forms.PictureBox();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnReset = new System.Windows.Forms.Button();
            this.cMenuForm = new System.Windows.Forms.ContextMenu();
            this.cMenuScanEntry = new System.Windows.Forms.MenuItem();
            this.btnPost = new System.Windows.Forms.Button();
            this.tbReviewLoad = new System.Windows.Forms.TextBox();
            this.Label4 = new System.Windows.Forms.Label();
            this.WebBrowser1 = new System.Windows.Forms.WebBrowser();
            ((System.ComponentModel.ISupportInitialize)this.imgSignal).BeginInit();
            this.SuspendLayout();
            // 
            // imgSignal
            // 
            this.imgSignal.Location = Scaling.Scaled(new System.Drawing.Point(219, 245));
            this.imgSignal.Name = "imgSignal";
            this.imgSignal.Size = Scaling.Scaled(new System.Drawing.Size(16, 16));
            this.imgSignal.TabIndex = 1;
            this.imgSignal.TabStop = false;
            // 
            // btnExit
            // 
            this.btnExit.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnExit.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnExit.Location = Scaling.Scaled(new System.Drawing.Point(155, 242));
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = Scaling.Scaled(new System.Drawing.Size(58, 23));
            this.btnExit.TabIndex = 44;
            this.btnExit.Text = GlobalInfo.Translation.Translate(R.gcExit);
            this.btnExit.UseVisualStyleBackColor = false;
            // 
            // btnReset
            // 
            this.btnReset.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnReset.Location = Scaling.Scaled(new System.Drawing.Point(85, 242));
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = Scaling.Scaled(new System.Drawing.Size(58, 23));
            this.btnReset.TabIndex = 43;
            this.btnReset.Text = GlobalInfo.Translation.Translate(R.gcReset);
            this.btnReset.UseVisualStyleBackColor = false;
            // 
            // cMenuForm
            // 
            this.cMenuForm.MenuItems.Add(this.cMenuScanEntry);
            // 
            // cMenuScanEntry
            // 
            this.cMenuScanEntry.Index = 0;
            this.cMenuScanEntry.Text = GlobalInfo.Translation.Translate(R.gcScanEntry);
            // 
            // btnPost
            // 
            this.btnPost.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnPost.Location = Scaling.Scaled(new System.Drawing.Point(14, 242));
            this.btnPost.Name = "btnPost";
            this.btnPost.Size = Scaling.Scaled(new System.Drawing.Size(59, 23));
            this.btnPost.TabIndex = 42;
            this.btnPost.Text = GlobalInfo.Translation.Translate(R.gcShow);
            this.btnPost.UseVisualStyleBackColor = false;
            // 
            // tbReviewLoad
            // 
            this.tbReviewLoad.Location = Scaling.Scaled(new System.Drawing.Point(72, 3));
            this.tbReviewLoad.Name = "tbReviewLoad";
            this.tbReviewLoad.Size = Scaling.Scaled(new System.Drawing.Size(111, 20));
            this.tbReviewLoad.TabIndex = 45;
            // 
            // Label4
            // 
            this.Label4.Location = Scaling.Scaled(new System.Drawing.Point(12, 6));
            this.Label4.Name = "Label4";
            this.Label4.Size = Scaling.Scaled(new System.Drawing.Size(54, 20));
            this.Label4.TabIndex = 46;
            this.Label4.Text = GlobalInfo.Translation.Translate(R.gcLoad) + " #";
            // 
            // WebBrowser1
            // 
            this.WebBrowser1.Location = Scaling.Scaled(new System.Drawing.Point(3, 30));
            this.WebBrowser1.Name = "WebBrowser1";
            this.WebBrowser1.Size = Scaling.Scaled(new System.Drawing.Size(235, 207));
            this.WebBrowser1.TabIndex = 0;
            // 
            // ltmReviewLoad
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96.0f, 96.0f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(257, 285);
            this.ContextMenu = this.cMenuForm;
            this.Controls.Add(this.WebBrowser1);
            this.Controls.Add(this.imgSignal);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnReset);
            this.Controls.Add(this.btnPost);
            this.Controls.Add(this.tbReviewLoad);
            this.Controls.Add(this.Label4);
            this.Menu = this.mainMenu1;
            this.Name = "ltmReviewLoad";
            this.Text = GlobalInfo.Translation.Translate("LTM Review Load");
            ((System.ComponentModel.ISupportInitialize)this.imgSignal).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private MainMenu mainMenu1;
        internal PictureBox imgSignal;
        internal Button btnExit;
        private Button withEventsField_btnReset;
        internal Button btnReset
        {
            get { return withEventsField_btnReset; }
            set
            {
                if (withEventsField_btnReset != null)
                {
                    withEventsField_btnReset.Click -= btnReset_Click;
                }

                withEventsField_btnReset = value;
                if (withEventsField_btnReset != null)
                {
                    withEventsField_btnReset.Click += btnReset_Click;
                }
            }
        }

        internal ContextMenu cMenuForm;
        private MenuItem withEventsField_cMenuScanEntry;
        internal MenuItem cMenuScanEntry
        {
            get { return withEventsField_cMenuScanEntry; }
            set
            {
                if (withEventsField_cMenuScanEntry != null)
                {
                    withEventsField_cMenuScanEntry.Click -= cMenuScanEntry_Click;
                }

                withEventsField_cMenuScanEntry = value;
                if (withEventsField_cMenuScanEntry != null)
                {
                    withEventsField_cMenuScanEntry.Click += cMenuScanEntry_Click;
                }
            }
        }

        private Button withEventsField_btnPost;
        internal Button btnPost
        {
            get { return withEventsField_btnPost; }
            set
            {
                if (withEventsField_btnPost != null)
                {
                    withEventsField_btnPost.Click -= btnPost_Click;
                }

                withEventsField_btnPost = value;
                if (withEventsField_btnPost != null)
                {
                    withEventsField_btnPost.Click += btnPost_Click;
                }
            }
        }

        internal TextBox tbReviewLoad;
        internal Label Label4;
        internal WebBrowser WebBrowser1;
    }
}
