using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;

namespace SelbeNo
{
    public partial class ltmUnAssignIC : FormBase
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
            this.btnPost = new System.Windows.Forms.Button();
            this.tbSerial = new System.Windows.Forms.TextBox();
            this.tbUnAssignIC = new System.Windows.Forms.TextBox();
            this.cMenuForm = new System.Windows.Forms.ContextMenu();
            this.cMenuScanEntry = new System.Windows.Forms.MenuItem();
            this.Label4 = new System.Windows.Forms.Label();
            this.Label3 = new System.Windows.Forms.Label();
            this.tbMsg = new System.Windows.Forms.TextBox();
            this.Label5 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)this.imgSignal).BeginInit();
            this.SuspendLayout();
            // 
            // imgSignal
            // 
            this.imgSignal.Location = Scaling.Scaled(new System.Drawing.Point(221, 239));
            this.imgSignal.Name = "imgSignal";
            this.imgSignal.Size = Scaling.Scaled(new System.Drawing.Size(16, 16));
            this.imgSignal.TabIndex = 45;
            this.imgSignal.TabStop = false;
            // 
            // btnExit
            // 
            this.btnExit.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnExit.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnExit.Location = Scaling.Scaled(new System.Drawing.Point(144, 230));
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = Scaling.Scaled(new System.Drawing.Size(58, 23));
            this.btnExit.TabIndex = 3;
            this.btnExit.Text = GlobalInfo.Translation.Translate(R.gcExit);

            this.btnExit.UseVisualStyleBackColor = false;
            // 
            // btnReset
            // 
            this.btnReset.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnReset.Location = Scaling.Scaled(new System.Drawing.Point(74, 230));
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = Scaling.Scaled(new System.Drawing.Size(58, 23));
            this.btnReset.TabIndex = 2;
            this.btnReset.Text = GlobalInfo.Translation.Translate(R.gcReset);
            this.btnReset.UseVisualStyleBackColor = false;
            // 
            // btnPost
            // 
            this.btnPost.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnPost.Location = Scaling.Scaled(new System.Drawing.Point(3, 230));
            this.btnPost.Name = "btnPost";
            this.btnPost.Size = Scaling.Scaled(new System.Drawing.Size(59, 23));
            this.btnPost.TabIndex = 1;
            this.btnPost.Text = GlobalInfo.Translation.Translate(R.gcPost);
            this.btnPost.UseVisualStyleBackColor = false;
            // 
            // tbSerial
            // 
            this.tbSerial.BackColor = GlobalInfo.gblInfoColor;
            this.tbSerial.Location = Scaling.Scaled(new System.Drawing.Point(91, 59));
            this.tbSerial.Name = "tbSerial";
            this.tbSerial.ReadOnly = true;
            this.tbSerial.Size = Scaling.Scaled(new System.Drawing.Size(111, 20));
            this.tbSerial.TabIndex = 38;
            this.tbSerial.TabStop = false;
            // 
            // tbUnAssignIC
            // 
            this.tbUnAssignIC.Location = Scaling.Scaled(new System.Drawing.Point(91, 30));
            this.tbUnAssignIC.Name = "tbUnAssignIC";
            this.tbUnAssignIC.Size = Scaling.Scaled(new System.Drawing.Size(111, 20));
            this.tbUnAssignIC.TabIndex = 0;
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
            // Label4
            // 
            this.Label4.Location = Scaling.Scaled(new System.Drawing.Point(31, 33));
            this.Label4.Name = "Label4";
            this.Label4.Size = Scaling.Scaled(new System.Drawing.Size(54, 20));
            this.Label4.TabIndex = 46;
            this.Label4.Text = GlobalInfo.Translation.Translate(R.gcIC) + " #";
            // 
            // Label3
            // 
            this.Label3.Location = Scaling.Scaled(new System.Drawing.Point(31, 62));
            this.Label3.Name = "Label3";
            this.Label3.Size = Scaling.Scaled(new System.Drawing.Size(67, 20));
            this.Label3.TabIndex = 47;
            this.Label3.Text = GlobalInfo.Translation.Translate(R.gcSerial) + " #";
            // 
            // tbMsg
            // 
            this.tbMsg.BackColor = GlobalInfo.gblInfoColor;
            this.tbMsg.Location = Scaling.Scaled(new System.Drawing.Point(3, 125));
            this.tbMsg.Multiline = true;
            this.tbMsg.Name = "tbMsg";
            this.tbMsg.ReadOnly = true;
            this.tbMsg.Size = Scaling.Scaled(new System.Drawing.Size(233, 99));
            this.tbMsg.TabIndex = 43;
            this.tbMsg.TabStop = false;
            // 
            // Label5
            // 
            this.Label5.Location = Scaling.Scaled(new System.Drawing.Point(3, 102));
            this.Label5.Name = "Label5";
            this.Label5.Size = Scaling.Scaled(new System.Drawing.Size(101, 20));
            this.Label5.TabIndex = 44;
            this.Label5.Text = GlobalInfo.Translation.Translate("Last Message");
            // 
            // ltmUnAssignIC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96.0f, 96.0f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ContextMenu = this.cMenuForm;
            this.Controls.Add(this.tbMsg);
            this.Controls.Add(this.Label5);
            this.Controls.Add(this.imgSignal);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnReset);
            this.Controls.Add(this.btnPost);
            this.Controls.Add(this.tbSerial);
            this.Controls.Add(this.tbUnAssignIC);
            this.Controls.Add(this.Label4);
            this.Controls.Add(this.Label3);
            this.Menu = this.mainMenu1;
            this.Name = "ltmUnAssignIC";
            this.Text = GlobalInfo.Translation.Translate("LTM Unassign IC");
            ((System.ComponentModel.ISupportInitialize)this.imgSignal).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private MainMenu mainMenu1;
        internal PictureBox imgSignal;
        private Button withEventsField_btnExit;
        internal Button btnExit
        {
            get { return withEventsField_btnExit; }
            set
            {
                if (withEventsField_btnExit != null)
                {
                    withEventsField_btnExit.Click -= btnExit_Click;
                }

                withEventsField_btnExit = value;
                if (withEventsField_btnExit != null)
                {
                    withEventsField_btnExit.Click += btnExit_Click;
                }
            }
        }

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

        internal TextBox tbSerial;
        internal TextBox tbUnAssignIC;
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

        internal Label Label4;
        internal Label Label3;
        internal TextBox tbMsg;
        internal Label Label5;
    }
}
