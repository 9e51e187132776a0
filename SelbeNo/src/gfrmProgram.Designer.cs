using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;

namespace SelbeNo
{
    partial class gfrmProgram
    {
        #region Windows Form Designer generated code

        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
        [DebuggerStepThrough()] private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            //gfrmProgram
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(257, 285);
            this.Name = "gfrmProgram";
            this.Text = GlobalInfo.gblSystemName;
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Label lblHeader;
        private Button btnExit;
        private Button btnChange;
        private Panel panelMain;
        private LinearLayoutPanel panelBtns;
        private LinearLayoutPanel[] panelBtnsCols;

        #endregion
        private bool bActive;
        private bool bMaximized;
        private VScrollBar withEventsField_vsb;

    }

}
