/*
 * Dialog that captures a signature on a SignaturePad. Accept stays disabled until the pad reports
 * that its point count has reached PointLimit (100). Accept stores the pad image in Image and
 * clears the pad; Cancel sets Image to null. png and PNGasHexString encode whatever Image holds.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SelbeNo
{
    using System.ComponentModel;
    using LayoutModes = System.Windows.Forms.LinearLayoutPanel.LayoutModes;
    class gfrmSignature : Form
    {
        private Button btnCancel;
        private Button btnAccept;
        private SignaturePad signaturePad;
        private LinearLayoutPanel llMain;
        private LinearLayoutPanel llCommands;

        public Bitmap Image { get; set; }

        public void Clear()
        {
            Image = null;
            signaturePad.Clear(true);
        }
        /// <summary>
        /// Image must be set, normally by Accept, before this is called.
        /// </summary>
        public byte[] png()
        {
            byte[] vReturn = null;
            using (var ms = new MemoryStream())
            {
                Image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                vReturn = ms.ToArray();
            }
            return vReturn;
        }
        /// <summary>
        /// BitConverter writes dash-separated pairs, so removing the dashes leaves two uppercase
        /// hex digits per byte.
        /// </summary>
        public string PNGasHexString()
        {
            return BitConverter.ToString(png()).Replace("-", "");
        }
        private void InitializeComponent()
        {
            this.btnAccept = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.signaturePad = new System.Windows.Forms.SignaturePad();
            signaturePad.PointLimit = 100;
            this.llMain = new System.Windows.Forms.LinearLayoutPanel(Orientation.Vertical) { BackColor = SelbeNo.GlobalInfo.gblBackColor };
            this.llCommands = new System.Windows.Forms.LinearLayoutPanel(Orientation.Horizontal) { BackColor = SelbeNo.GlobalInfo.gblBackColor };
            this.SuspendLayout();
            // 
            // gfrmSignature
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(238, 240);

            // 
            // btnAccept
            // 
            this.btnAccept.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnAccept.DialogResult = DialogResult.OK;
            this.btnAccept.Name = "btnContinue";
            this.btnAccept.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(100, 24));
            this.btnAccept.TabIndex = 1;
            this.btnAccept.Text = SelbeNo.GlobalInfo.Translation.Translate(R.gcAccept);
            this.btnAccept.Enabled = false;
            this.btnAccept.Click += btnAccept_Click;
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnCancel.Name = "btnClear";
            this.btnCancel.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(50, 24));
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = SelbeNo.GlobalInfo.Translation.Translate(R.gcCancel);
            this.btnCancel.Click += btnCancel_Click;
            // 
            // signaturePad
            // 
            this.signaturePad.StrokeWidth = 3F;
            // 
            // Signature
            // 
            this.Name = "Signature";
            this.Text = SelbeNo.GlobalInfo.Translation.Translate("Signature");

            int hMarg = btnAccept.Height;
            llCommands.Dock = DockStyle.Bottom;
            llCommands.LayoutMargin = new Padding(hMarg / 4);
            llCommands.AddControl(btnAccept, LayoutModes.FillEvenly, 0, LayoutModes.Fixed, btnAccept.Height);
            llCommands.AddControl(btnCancel, LayoutModes.FillEvenly, 0, LayoutModes.Fixed, btnAccept.Height);
            llMain.Dock = DockStyle.Fill;
            llMain.AddControl(signaturePad, LayoutModes.Percent, 100, LayoutModes.FillEvenly, 0);
            llMain.AddControl(llCommands, LayoutModes.Percent, 100, LayoutModes.Fixed, llCommands.Height);
            this.Controls.Add(this.llMain);
            this.ResumeLayout(false);
            Image = null;
            signaturePad.LimitCrossed += new ListChangedEventHandler(PointLimitCrossed);
        }
        public gfrmSignature()
        {
            InitializeComponent();
        }
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Image = null;
            signaturePad.Clear(true);
            this.Close();
        }
        private void btnAccept_Click(object sender, EventArgs e)
        {
            Image = signaturePad.GetImage();
            signaturePad.Clear(true);
            this.Close();
        }
        /// <summary>
        /// Accept is also disabled again whenever a reported index falls below the limit.
        /// </summary>
        private void PointLimitCrossed(object sender, ListChangedEventArgs e)
        {
            btnAccept.Enabled = e.NewIndex >= signaturePad.PointLimit;
        }
    }
}
