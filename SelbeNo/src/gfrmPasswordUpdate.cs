/*
 * A dialog asks for the old password and for a new password typed twice, and hands the result back
 * through public fields. The caller builds it with the expected old password and shows it. After
 * it closes, the caller reads Cancelled and NewPassword.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


namespace SelbeNo
{
    internal class gfrmPasswordUpdate : Form
    {

        /// <summary>
        /// Set to the typed password only when Accept passes its checks. Cancel sets it to an empty
        /// string.
        /// </summary>
        public string NewPassword;

        private string UserName;
        private string OldPassword;

        private Button btnCancel;
        private Button btnAccept;


        private LinearLayoutPanel llMain;
        private LinearLayoutPanel llLine1;
        private LinearLayoutPanel llLine2;
        private LinearLayoutPanel llLine3;
        private LinearLayoutPanel llCommands;

        private Label lblUser;
        private Label lblOldPwd;
        private TextBoxStyled tbOldPwd;

        private Label lblNewPwd1;
        private TextBoxStyled tbNewPwd1;

        private Label lblNewPwd2;
        private TextBoxStyled tbNewPwd2;

        /// <summary>
        /// Starts true, so closing the window any way other than a successful Accept reports a
        /// cancel.
        /// </summary>
        public bool Cancelled = true;

        public gfrmPasswordUpdate(string userName, string oldPassword)
        {

            UserName = userName;
            OldPassword = oldPassword;

            InitializeComponent();

        }

        private void InitializeComponent()
        {
            btnAccept = new Button();
            btnCancel = new Button();
            lblUser = new Label();
            lblOldPwd = new Label();
            lblNewPwd1 = new Label();
            lblNewPwd2 = new Label();
            tbOldPwd = new TextBoxStyled();
            tbNewPwd1 = new TextBoxStyled();
            tbNewPwd2 = new TextBoxStyled();
            llMain = new LinearLayoutPanel(Orientation.Vertical) { BackColor = GlobalInfo.gblBackColor };
            llCommands = new LinearLayoutPanel(Orientation.Horizontal) { BackColor = GlobalInfo.gblBackColor };
            llLine1 = new LinearLayoutPanel(Orientation.Horizontal)    { BackColor = GlobalInfo.gblBackColor };
            llLine2 = new LinearLayoutPanel(Orientation.Horizontal)    { BackColor = GlobalInfo.gblBackColor };
            llLine3 = new LinearLayoutPanel(Orientation.Horizontal)    { BackColor = GlobalInfo.gblBackColor };

            this.SuspendLayout();

            this.AutoScaleDimensions = new SizeF(96, 96);

            this.AutoScaleMode = AutoScaleMode.Dpi;

            this.ClientSize = new Size(238, 240);

            lblUser.Name        = "lblUser";
            lblUser.Size        = new Size(234, 52);
            lblUser.TabIndex    = 0;
            lblUser.Text        = "Label1";
            lblUser.TextAlign   = ContentAlignment.TopCenter;
            lblUser.BackColor   = Color.Transparent;
            lblOldPwd.Name      = "lblOldPwd";
            lblOldPwd.Size      = new Size(234, 52);
            lblOldPwd.TabIndex  = 1;
            lblOldPwd.Text      = GlobalInfo.Translation.Translate("Old Password") + ":";
            lblOldPwd.TextAlign = ContentAlignment.TopLeft;
            lblOldPwd.BackColor = Color.Transparent;
            tbOldPwd.Name       = "tbOldPwd";
            tbOldPwd.Size       = new Size(181, 20);
            tbOldPwd.TabIndex   = 2;
            tbOldPwd.Text       = String.Empty;
            lblNewPwd1.Name     = "lblNewPwd1";
            lblNewPwd1.Size     = new Size(234, 52);
            lblNewPwd1.TabIndex = 1;
            lblNewPwd1.Text     = GlobalInfo.Translation.Translate("New Password") + ":";
            lblNewPwd1.TextAlign= ContentAlignment.TopLeft;
            lblNewPwd1.BackColor= Color.Transparent;
            tbNewPwd1.Name      = "tbNewPwd1";
            tbNewPwd1.Size      = new Size(181, 20);
            tbNewPwd1.TabIndex  = 2;
            tbNewPwd1.Text      = String.Empty;
            lblNewPwd2.Name     = "lblNewPwd2";
            lblNewPwd2.Size     = new Size(234, 52);
            lblNewPwd2.TabIndex = 1;
            lblNewPwd2.Text     = GlobalInfo.Translation.Translate("New Password") + ":";
            lblNewPwd2.TextAlign= ContentAlignment.TopLeft;
            lblNewPwd2.BackColor= Color.Transparent;
            tbNewPwd2.Name      = "tbNewPwd2";
            tbNewPwd2.Size      = new Size(181, 20);
            tbNewPwd2.TabIndex  = 2;
            tbNewPwd2.Text      = String.Empty;

            btnAccept.BackColor = SystemColors.ButtonFace;
            btnAccept.DialogResult = DialogResult.OK;
            btnAccept.Name = "btnContinue";
            btnAccept.Size = Scaling.Scaled(new Size(100, 24));
            btnAccept.TabIndex = 1;
            btnAccept.Text = GlobalInfo.Translation.Translate(R.gcAccept);
            btnAccept.Enabled = true;
            btnAccept.Click += new System.EventHandler(btnAccept_Click);

            btnCancel.BackColor = SystemColors.ButtonFace;
            btnCancel.Name = "btnClear";
            btnCancel.Size = Scaling.Scaled(new Size(50, 24));
            btnCancel.TabIndex = 2;
            btnCancel.Text = GlobalInfo.Translation.Translate(R.gcCancel);
            btnCancel.Click += new System.EventHandler(btnCancel_Click);
            
            this.Name = "Password Update";
            this.Text = GlobalInfo.Translation.Translate("Password Update");

            Padding pd;

            int ht = btnAccept.Height;
            int m;
            #region layout the group boxes

            m = ht / 4;
            pd = new Padding(m);
            llLine1.LayoutMargin = pd;
            llLine1.AddControl(lblOldPwd, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, ht);
            llLine1.AddControl(tbOldPwd, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, ht);

            llLine2.LayoutMargin = pd;
            llLine2.AddControl(lblNewPwd1, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, ht);
            llLine2.AddControl(tbNewPwd1, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, ht);

            llLine3.LayoutMargin = pd;
            llLine3.AddControl(lblNewPwd2, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, ht);
            llLine3.AddControl(tbNewPwd2, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, ht);


            llCommands.Dock = DockStyle.Bottom;
            llCommands.LayoutMargin = pd;
            llCommands.AddControl(btnAccept, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, ht);
            llCommands.AddControl(btnCancel, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, ht);

            llMain.Dock = DockStyle.Fill;
            llMain.AddControl(lblUser, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, ht);
            llMain.AddControl(llLine1, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, ht);
            llMain.AddControl(llLine2, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, ht);
            llMain.AddControl(llLine3, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, ht);
            llMain.AddControl(llCommands, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, llCommands.Height);

            this.Controls.Add(llMain);

            #endregion

            this.ResumeLayout(false);

        }


        private void btnCancel_Click(object sender, System.EventArgs e)
        {

            NewPassword = String.Empty;
            Cancelled = true;
            Close();

        }

        private void btnAccept_Click(object sender, System.EventArgs e)
        {

            // Only the first new-password box is returned; the second box must match it.
            if (tbOldPwd.Text != (OldPassword ?? String.Empty) || tbNewPwd1.Text != tbNewPwd2.Text)
            {
                // Accept's DialogResult is OK, and a button applies that to a modal form before
                // its Click handler runs. Resetting it to None keeps the dialog open so the user
                // can retype. A null OldPassword is compared as an empty string.
                this.DialogResult = DialogResult.None;
                return;
            }
            NewPassword = tbNewPwd1.Text;
            Cancelled = false;
            Close();

        }

    }

}
