/*
 * Shows a full-size confirmation panel with the current status record's info, ID and state, and
 * turns the user's choice into one of three events: Verified, Clear or Cancelled. CheckState
 * decides whether to ask at all. A new record is verified at once. A saved or posted record is
 * recalled first and shown only if the recall succeeds. Any other state goes straight to the
 * panel. Each button hides the panel before raising its event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SelbeNo
{
     public class gcntlVerify : System.Windows.Forms.UserControl
    {
        public delegate void VerifiedEventHandler();

        public event VerifiedEventHandler Verified;

        public delegate void ClearEventHandler();

        public event ClearEventHandler Clear;


        public delegate void CancelledEventHandler();

        public event CancelledEventHandler Cancelled;

        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.Label lblStatus;
        internal System.Windows.Forms.Label lblStatusName;
        internal System.Windows.Forms.Label lblID;
        internal System.Windows.Forms.Label lblIDName;
        internal System.Windows.Forms.Label lblInfo;
        internal System.Windows.Forms.Label lblInfoName;
        internal System.Windows.Forms.Button btnReturn;
        internal System.Windows.Forms.Button btnClear;
        internal System.Windows.Forms.Button btnContinue;
        internal System.Windows.Forms.Label lblHeader;

        public gcntlVerify()
        {
            InitializeComponent();
        }

        public void CheckState()
        {
            // Hidden first, so the new-record and failed-recall paths leave no stale panel on
            // screen.
            Visible = false;

            switch (GlobalInfo.Status.State)
            {
                case clsStatus.eState.eStateNew:
                    {
                        if (Verified != null)
                            Verified();
                        return;
                    }
                case clsStatus.eState.eStateSaved:
                // A false Recall raises Cancelled and skips the panel; on success control breaks
                // out to Show below.
                case clsStatus.eState.eStatePosted:
                    {
                        // if recalled successfully
                        if (!mdlRecall.Recall())
                        {
                            // problem with recall, so go back before going forward
                            if (Cancelled != null)
                                Cancelled();
                            return;
                        }
                        break;
                    }
            }

            // show verify if saved/posted or processing encountered a problem
            Show();
        }

        public void Show()
        {
            {
                var withBlock = this;
                withBlock.Top = 0;
                withBlock.Left = 0;
                // Sized to the parent's client area on every call, so Parent must be set.
                withBlock.Height = Parent.ClientSize.Height;
                withBlock.Width = Parent.ClientSize.Width;
                withBlock.lblInfoName.Text = GlobalInfo.gblInfoName + " : ";
                // The info text passes through the program-based reformat; ID and state come
                // straight from the status record.
                withBlock.lblInfo.Text = gmdlChecks.ReformBasedOnProgram(GlobalInfo.Status.Extra);
                withBlock.lblID.Text = GlobalInfo.Status.ID;
                withBlock.lblStatus.Text = GlobalInfo.Status.StateString();
                withBlock.BringToFront();
                withBlock.Visible = true;
                withBlock.btnContinue.Focus();
            }
            // Clears the waiting indicator once the panel is ready for input.
            Window.Waiting(false);
        }
        private void btnContinue_Click(object sender, System.EventArgs e)
        {
            Visible = false;
            if (Verified != null)
                Verified();

            // Continue and Clear give focus back to the items form after their handlers run;
            // Return does not.
            My.MyProject.Forms.gfrmItems.SetFocus();
        }

        private void btnClear_Click(object sender, System.EventArgs e)
        {
            Visible = false;
            if (Clear != null)
                Clear();

            My.MyProject.Forms.gfrmItems.SetFocus();
        }

        private void btnReturn_Click(object sender, System.EventArgs e)
        {
            Visible = false;
            if (Cancelled != null)
                Cancelled();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        [System.Diagnostics.DebuggerStepThrough]
        private void InitializeComponent()
        {
            lblStatus = new System.Windows.Forms.Label();
            lblStatusName = new System.Windows.Forms.Label();
            lblID = new System.Windows.Forms.Label();
            lblIDName = new System.Windows.Forms.Label();
            lblInfo = new System.Windows.Forms.Label();
            lblInfoName = new System.Windows.Forms.Label();
            btnReturn = new System.Windows.Forms.Button();
            btnClear = new System.Windows.Forms.Button();
            btnContinue = new System.Windows.Forms.Button();
            lblHeader = new System.Windows.Forms.Label();
            SuspendLayout();
            //
            //lblStatus
            //
            lblStatus.Location = new System.Drawing.Point(96, 77);
            lblStatus.Name = "lblStatus";
            lblStatus.Size = new System.Drawing.Size(105, 22);
            lblStatus.TabIndex = 0;
            lblStatus.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            //
            //lblStatusName
            //
            lblStatusName.Location = new System.Drawing.Point(5, 77);
            lblStatusName.Name = "lblStatusName";
            lblStatusName.Size = new System.Drawing.Size(78, 22);
            lblStatusName.TabIndex = 1;
            lblStatusName.Text = GlobalInfo.Translation.Translate("Status") + " :";
            lblStatusName.TextAlign = System.Drawing.ContentAlignment.TopRight;
            //
            //lblID
            //
            lblID.Location = new System.Drawing.Point(96, 55);
            lblID.Name = "lblID";
            lblID.Size = new System.Drawing.Size(105, 22);
            lblID.TabIndex = 2;
            lblID.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            //
            //lblIDName
            //
            lblIDName.Location = new System.Drawing.Point(5, 55);
            lblIDName.Name = "lblIDName";
            lblIDName.Size = new System.Drawing.Size(78, 22);
            lblIDName.TabIndex = 3;
            lblIDName.Text = GlobalInfo.Translation.Translate("ID") + " :";
            lblIDName.TextAlign = System.Drawing.ContentAlignment.TopRight;
            //
            //lblInfo
            //
            lblInfo.Location = new System.Drawing.Point(96, 33);
            lblInfo.Name = "lblInfo";
            lblInfo.Size = new System.Drawing.Size(105, 22);
            lblInfo.TabIndex = 4;
            lblInfo.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            //
            //lblInfoName
            //
            lblInfoName.Location = new System.Drawing.Point(5, 33);
            lblInfoName.Name = "lblInfoName";
            lblInfoName.Size = new System.Drawing.Size(78, 22);
            lblInfoName.TabIndex = 5;
            lblInfoName.Text = GlobalInfo.Translation.Translate("Info") + " :";
            lblInfoName.TextAlign = System.Drawing.ContentAlignment.TopRight;
            //
            //btnReturn
            //
            btnReturn.BackColor = System.Drawing.SystemColors.ButtonFace;
            btnReturn.Location = new System.Drawing.Point(60, 169);
            btnReturn.Name = "btnReturn";
            btnReturn.Size = new System.Drawing.Size(118, 20);
            btnReturn.TabIndex = 12;
            btnReturn.Text = GlobalInfo.Translation.Translate(R.gcReturn);
            btnReturn.UseVisualStyleBackColor = false;
            btnReturn.Click += btnReturn_Click;
            //
            //btnClear
            //
            btnClear.BackColor = System.Drawing.SystemColors.ButtonFace;
            btnClear.Location = new System.Drawing.Point(60, 139);
            btnClear.Name = "btnClear";
            btnClear.Size = new System.Drawing.Size(118, 20);
            btnClear.TabIndex = 10;
            btnClear.Text = GlobalInfo.Translation.Translate(R.gcClear);
            btnClear.UseVisualStyleBackColor = false;
            btnClear.Click += btnClear_Click;
            //
            //btnContinue
            //
            btnContinue.BackColor = System.Drawing.SystemColors.ButtonFace;
            btnContinue.Location = new System.Drawing.Point(59, 109);
            btnContinue.Name = "btnContinue";
            btnContinue.Size = new System.Drawing.Size(118, 20);
            btnContinue.TabIndex = 8;
            btnContinue.Text = GlobalInfo.Translation.Translate(R.gcContinue);
            btnContinue.UseVisualStyleBackColor = false;
            btnContinue.Click += btnContinue_Click;
            //
            //lblHeader
            //
            lblHeader.Font = new System.Drawing.Font("Tahoma", 9f, System.Drawing.FontStyle.Bold);
            lblHeader.Location = new System.Drawing.Point(4, 4);
            lblHeader.Name = "lblHeader";
            lblHeader.Size = new System.Drawing.Size(233, 20);
            lblHeader.TabIndex = 13;
            lblHeader.Text = GlobalInfo.Translation.Translate("Please verify selection");
            lblHeader.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            //gcntlVerify
            //
            AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            BackColor = System.Drawing.SystemColors.Window;
            Controls.Add(lblStatus);
            Controls.Add(lblStatusName);
            Controls.Add(lblID);
            Controls.Add(lblIDName);
            Controls.Add(lblInfo);
            Controls.Add(lblInfoName);
            Controls.Add(btnReturn);
            Controls.Add(btnClear);
            Controls.Add(btnContinue);
            Controls.Add(lblHeader);
            Name = "gcntlVerify";
            Size = new System.Drawing.Size(240, 268);
            Window.ScaleControl(this);
            ResumeLayout(false);
        }

    }
}
