/*
 * Runs a quantity entry panel that shows itself in front of its siblings and reports the result
 * through the Accepted or Cancelled events. Setup creates an on-screen numeric keypad
 * (gcntlNumbers) only once. The keypad's Changed event writes its value into txtQty. Keys typed
 * into txtQty are passed to the keypad instead of editing the box directly. Accept reads txtQty,
 * scales it by the multiplier and rejects zero. Depending on the shortage option, it may also ask
 * the user to confirm a quantity below Maximum. Setup, which Show calls, must run before the
 * Maximum or MaxType setters or any typing, because the keypad is null until then.
 */
using System;
using Mono.Data.Sqlite;
using System.Windows.Forms;
using System.Drawing;
using FluentFTP;
using System.Web.Services;
using System.Xml.Serialization;
using System.IO.Compression;
using MoonSharp.Interpreter;
namespace SelbeNo
{
    public class gcntlQty : UserControl
    {

        public delegate void AcceptedEventHandler();
        public event AcceptedEventHandler Accepted;

        public delegate void CancelledEventHandler();
        public event CancelledEventHandler Cancelled;

        /// <summary>
        /// Upper limit for ProcessNumber: a built-up integer above it is dropped, and 0 means no
        /// limit.
        /// </summary>
        public int tstValue;

        private decimal dQty;

        /// <summary>
        /// Expected quantity. It is also passed to the keypad as its maximum, and 0 turns off the
        /// shortage check in Accept.
        /// </summary>
        private decimal dMax;

        private int iMult;

        /// <summary>
        /// Cached by the Multiplier setter so that callers can test whether multiplying applies
        /// without re-checking iMult.
        /// </summary>
        private bool bMult;

        private string sSuffix = string.Empty;

        private int iDecimals;

        private string sFormat = "N6";
        private gcntlNumbers withEventsField_cntlNumbers;
        /// <summary>
        /// Moves the four keypad handlers from the old instance to the new one, so a replaced
        /// keypad no longer calls back into this control.
        /// </summary>
        private gcntlNumbers cntlNumbers
        {
            get { return withEventsField_cntlNumbers; }
            set
            {
                if (withEventsField_cntlNumbers != null)
                {
                    withEventsField_cntlNumbers.Accepted -= cntlNumbers_Accepted;
                    withEventsField_cntlNumbers.Cancelled -= cntlNumbers_Cancelled;
                    withEventsField_cntlNumbers.Changed -= cntlNumbers_Changed;
                    withEventsField_cntlNumbers.OverMaximum -= cntlNumbers_OverMaximum;
                }

                withEventsField_cntlNumbers = value;
                if (withEventsField_cntlNumbers != null)
                {
                    withEventsField_cntlNumbers.Accepted += cntlNumbers_Accepted;
                    withEventsField_cntlNumbers.Cancelled += cntlNumbers_Cancelled;
                    withEventsField_cntlNumbers.Changed += cntlNumbers_Changed;
                    withEventsField_cntlNumbers.OverMaximum += cntlNumbers_OverMaximum;
                }
            }
        }
        public int Decimals
        {
            get { return iDecimals; }
            set
            {
                iDecimals = value;
                // Builds a numeric format string from the decimal count, for example 2 gives "N2".
                sFormat = "N" + iDecimals.ToString();
            }
        }
        public gcntlNumbers.eMaxType MaxType
        {
            get { return cntlNumbers.MaxType; }
            set { cntlNumbers.MaxType = value; }
        }

        public decimal Maximum
        {
            get { return dMax; }
            // Dereferences cntlNumbers, so setting this before Setup has created the keypad throws
            // a NullReferenceException.
            set
            {
                dMax = value;
                cntlNumbers.Maximum = dMax;
            }
        }

        public decimal Quantity
        {
            get { return dQty; }
            set
            {
                dQty = value;
                // Writes straight to the text box without going through the keypad, so the
                // keypad's own value is not updated here.
                txtQty.Text = dQty.ToString();
            }
        }

        public int Multiplier
        {
            get { return iMult; }
            set
            {
                iMult = value;
                // Only values above 1 turn multiplying on, so 0, 1 and negative values all leave
                // the quantity unscaled.
                bMult = iMult > 1;
            }
        }

        public string Suffix
        {
            set
            {
            }
        }

        private void ProcessQuantity()
        {
            // Resets to zero first, so empty or unparsable text leaves 0, which Accept then
            // rejects as no quantity.
            dQty = default(decimal);
            if (!string.IsNullOrEmpty(txtQty.Text))
            {
                if (GlobalInfo.TryParseDecimal(txtQty.Text))
                {
                    dQty = Convert.ToDecimal(txtQty.Text);
                }
            }

            if (bMult)
            {
                // The multiplier scales the parsed entry, for example text "2.5" with multiplier 4
                // gives dQty 10.
                dQty *= iMult;
            }
        }

        /// <summary>
        /// Appends one digit to the integer in txtQty, for example "12" with Num 3 gives 123. The
        /// result is kept only if tstValue is 0 or at least that large, and txtX mirrors the
        /// multiplied total.
        /// </summary>
        private void ProcessNumber(int Num)
        {
            int iTempQty = 0;
            if (txtQty.TextLength == 0)
                iTempQty = Num;
            else
            {
                if (GlobalInfo.TryParseInt32(txtQty.Text))
                {
                    iTempQty = Convert.ToInt32(txtQty.Text) * 10 + Num;
                }
            }

            if (iTempQty <= tstValue || tstValue == 0)
            {
                txtQty.Text = iTempQty.ToString() + sSuffix;
                if (bMult)
                    txtX.Text = (iTempQty * iMult).ToString();
            }
        }

        public override string Text
        {
            get
            {
                return txtQty.Text;
            }

            set
            {
                txtQty.Text = value;
            }
        }
        public void Accept()

        {
            // Parsing happens here rather than on each keystroke, so dQty reflects the text at the
            // moment of acceptance, after multiplication.
            ProcessQuantity();
            if (dQty == 0)

            {
                Window.mBox("No Quantity Entered", "Quantity Entry");
                txtQty.Focus();
                return;
            }

            // Compares the multiplied quantity with Maximum. With dMax 10 and dQty 8, the shortage
            // prompt appears only when the shortage option asks for confirmation. Choosing Cancel
            // returns focus to the box without accepting.
            if (dMax > 0 & dMax > dQty)

            {
                if (GlobalInfo.Options.Shortage == gclsInfo.eShortage.eShortageConfirm)
                    if (MessageBoxF.Show("Confirm quantity less then expected", "Quantity Entry", MessageBoxButtons.OKCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)

                    {
                        txtQty.Focus();
                        return;
                    }
            }

            // The panel is hidden before Accepted is raised, so handlers see it already closed.
            Visible = false;
            if (Accepted != null)
                Accepted();
        }

        private void cntlNumbers_Accepted()

        {
            Accept();
        }

        private void Cancel()

        {
            Visible = false;
            if (Cancelled != null)
                Cancelled();
        }

        private void cntlNumbers_Cancelled()

        {
            Cancel();
        }

        private void cntlNumbers_Changed()

        {
            // Keypad edits are the only way text reaches txtQty while typing, because KeyPress
            // swallows every key.
            txtQty.Text = cntlNumbers.ToString + sSuffix;
            txtQty.Focus();
            // Places the caret after the last character so the cursor follows the growing number.
            txtQty.SelectionStart = 99;
        }

        public void Show(decimal InitialQuantity)

        {
            // Setup has to come first: Reset, AllowDecimals and later key presses all dereference
            // the keypad it creates.
            Setup();
            cntlNumbers.Reset(InitialQuantity);
            cntlNumbers.AllowDecimals();

            if (bMult)

            {
                lblX.Text = "X " + iMult.ToString() + " = ";
                txtX.Text = "0";
            }

            else

            {
                lblX.Text = string.Empty;
                txtX.Text = string.Empty;
            }

            BringToFront();
            Visible = true;
            CallFocus CallEnterFocus = DoFocus;
            // Queues DoFocus on the control's message loop so that it runs after Show returns and
            // the now-visible box can take focus.
            BeginInvoke(CallEnterFocus);
        }

        public void Show()
        {
            Show(0);
        }

        private void DoFocus()
        {
            txtQty.SelectAll();
            txtQty.Focus();
        }

        /// <summary>
        /// The bNumbers flag makes keypad creation one-time. The keypad is placed 10 pixels above
        /// the bottom edge and centred horizontally, for example Width 240 and keypad width 200
        /// give Left 20.
        /// </summary>
        public void Setup()
        {
            if (!bNumbers)
            {
                bNumbers = true;
                cntlNumbers = new gcntlNumbers();
                Controls.Add(cntlNumbers);
                cntlNumbers.Top = Height - cntlNumbers.Height - 10;
                cntlNumbers.Left = (int)((Width - cntlNumbers.Width) / 2.0);
                cntlNumbers.BringToFront();
                cntlNumbers.Value = 0;
            }
        }

        private void cntlNumbers_OverMaximum()

        {
            string sMessage = "Maximum value ";
            // The limit is named in the message only when the keypad's MaxType is Checked;
            // otherwise a generic warning is shown.
            if (cntlNumbers.MaxType == gcntlNumbers.eMaxType.Checked)
                sMessage += "(" + dMax.ToString() + ") ";
            sMessage += "exceeded";
            MessageBox.Show(sMessage, GlobalInfo.gblSystemName, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
        }

        public gcntlQty()

        {
            InitializeComponent();
        }

        /// <summary>
        /// Signature used to pass DoFocus to BeginInvoke.
        /// </summary>
        private delegate void CallFocus();

        private bool bNumbers = false;
        private System.ComponentModel.IContainer components = null;
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        private System.Windows.Forms.TextBox withEventsField_txtQty;
        internal System.Windows.Forms.TextBox txtQty
        {
            get { return withEventsField_txtQty; }
            set
            {
                if (withEventsField_txtQty != null)
                {
                    withEventsField_txtQty.KeyPress -= txtQty_KeyPress;
                }

                withEventsField_txtQty = value;
                if (withEventsField_txtQty != null)
                {
                    withEventsField_txtQty.KeyPress += txtQty_KeyPress;
                }
            }
        }
        private System.Windows.Forms.TextBox withEventsField_txtInfo2;
        internal System.Windows.Forms.TextBox txtInfo2
        {
            get { return withEventsField_txtInfo2; }
            set
            {
                if (withEventsField_txtInfo2 != null)
                {
                    withEventsField_txtInfo2.GotFocus -= txtInfo2_GotFocus;
                }

                withEventsField_txtInfo2 = value;
                if (withEventsField_txtInfo2 != null)
                {
                    withEventsField_txtInfo2.GotFocus += txtInfo2_GotFocus;
                }
            }
        }
        private System.Windows.Forms.TextBox withEventsField_txtInfo1;
        internal System.Windows.Forms.TextBox txtInfo1
        {
            get { return withEventsField_txtInfo1; }
            set
            {
                if (withEventsField_txtInfo1 != null)
                {
                    withEventsField_txtInfo1.GotFocus -= txtInfo1_GotFocus;
                }

                withEventsField_txtInfo1 = value;
                if (withEventsField_txtInfo1 != null)
                {
                    withEventsField_txtInfo1.GotFocus += txtInfo1_GotFocus;
                }
            }
        }
        private System.Windows.Forms.TextBox withEventsField_txtStockCode;
        internal System.Windows.Forms.TextBox txtStockCode
        {
            get { return withEventsField_txtStockCode; }
            set
            {
                if (withEventsField_txtStockCode != null)
                {
                    withEventsField_txtStockCode.GotFocus -= txtStockCode_GotFocus;
                }

                withEventsField_txtStockCode = value;
                if (withEventsField_txtStockCode != null)
                {
                    withEventsField_txtStockCode.GotFocus += txtStockCode_GotFocus;
                }
            }
        }
        internal System.Windows.Forms.Label lblQty;
        internal System.Windows.Forms.Label lblInfo2;
        internal System.Windows.Forms.Label lblInfo1;
        internal System.Windows.Forms.Label lblStockCode;
        internal System.Windows.Forms.TextBox txtX;
        internal System.Windows.Forms.Label lblX;
        /// <summary>
        /// Assigning txtQty and the info boxes through their properties here is what attaches the
        /// KeyPress and GotFocus handlers. Labels take translated captions, and ScaleControl runs
        /// before layout resumes.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.txtQty = new System.Windows.Forms.TextBox();
            this.txtInfo2 = new System.Windows.Forms.TextBox();
            this.txtInfo1 = new System.Windows.Forms.TextBox();
            this.txtStockCode = new System.Windows.Forms.TextBox();
            this.lblQty = new System.Windows.Forms.Label();
            this.lblInfo2 = new System.Windows.Forms.Label();
            this.lblInfo1 = new System.Windows.Forms.Label();
            this.lblStockCode = new System.Windows.Forms.Label();
            this.txtX = new System.Windows.Forms.TextBox();
            this.lblX = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // txtQty
            // 
            this.txtQty.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtQty.Location = new System.Drawing.Point(129, 92);
            this.txtQty.Name = "txtQty";
            this.txtQty.Size = new System.Drawing.Size(106, 23);
            this.txtQty.TabIndex = 34;
            // 
            // txtInfo2
            // 
            this.txtInfo2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtInfo2.Location = new System.Drawing.Point(129, 64);
            this.txtInfo2.Name = "txtInfo2";
            this.txtInfo2.Size = new System.Drawing.Size(106, 23);
            this.txtInfo2.TabIndex = 33;
            // 
            // txtInfo1
            // 
            this.txtInfo1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtInfo1.Location = new System.Drawing.Point(129, 36);
            this.txtInfo1.Name = "txtInfo1";
            this.txtInfo1.Size = new System.Drawing.Size(106, 23);
            this.txtInfo1.TabIndex = 32;
            // 
            // txtStockCode
            // 
            this.txtStockCode.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtStockCode.Location = new System.Drawing.Point(118, 9);
            this.txtStockCode.Name = "txtStockCode";
            this.txtStockCode.Size = new System.Drawing.Size(119, 23);
            this.txtStockCode.TabIndex = 31;
            // 
            // lblQty
            // 
            this.lblQty.Location = new System.Drawing.Point(0, 92);
            this.lblQty.Name = "lblQty";
            this.lblQty.Size = new System.Drawing.Size(124, 21);
            this.lblQty.Text = GlobalInfo.Translation.Translate(R.gcQuantity) + " : ";
            this.lblQty.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblInfo2
            // 
            this.lblInfo2.Location = new System.Drawing.Point(0, 64);
            this.lblInfo2.Name = "lblInfo2";
            this.lblInfo2.Size = new System.Drawing.Size(124, 21);
            this.lblInfo2.Text = GlobalInfo.Translation.Translate("Counted") + " :";
            this.lblInfo2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblInfo1
            // 
            this.lblInfo1.Location = new System.Drawing.Point(-1, 36);
            this.lblInfo1.Name = "lblInfo1";
            this.lblInfo1.Size = new System.Drawing.Size(124, 21);
            this.lblInfo1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblStockCode
            // 
            this.lblStockCode.Location = new System.Drawing.Point(3, 11);
            this.lblStockCode.Name = "lblStockCode";
            this.lblStockCode.Size = new System.Drawing.Size(109, 19);
            this.lblStockCode.Text = GlobalInfo.Translation.Translate("Stock Code") + " :";
            this.lblStockCode.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtX
            // 
            this.txtX.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtX.Location = new System.Drawing.Point(129, 120);
            this.txtX.Name = "txtX";
            this.txtX.Size = new System.Drawing.Size(106, 23);
            this.txtX.TabIndex = 40;
            // 
            // lblX
            // 
            this.lblX.Location = new System.Drawing.Point(0, 120);
            this.lblX.Name = "lblX";
            this.lblX.Size = new System.Drawing.Size(124, 21);
            this.lblX.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // gcntlQty
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(txtX);
            this.Controls.Add(lblX);
            this.Controls.Add(txtQty);
            this.Controls.Add(txtInfo2);
            this.Controls.Add(txtInfo1);
            this.Controls.Add(txtStockCode);
            this.Controls.Add(lblQty);
            this.Controls.Add(lblInfo2);
            this.Controls.Add(lblInfo1);
            this.Controls.Add(lblStockCode);
            this.Name = "gcntlQty";
            this.Size = new System.Drawing.Size(240, 268);
            SelbeNo.Window.ScaleControl(this);
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Turns key presses into keypad calls. Digits map through their character codes, for
        /// example '7' is 55 and 55 minus 48 gives 7. Code 8 is Backspace.
        /// </summary>
        private void txtQty_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if ("0123456789".IndexOf(e.KeyChar) != -1)
            {
                cntlNumbers.ProcessNumber(Convert.ToInt32(e.KeyChar) - 48);
            }
            else if (e.KeyChar == 8)
            {
                cntlNumbers.Backspace();
            }
            else if (e.KeyChar == '.')
            {
                cntlNumbers.ProcessDecimal();
            }
            else if (e.KeyChar == GlobalInfo.Cr)
            {
                Accept();
            }
            else if (e.KeyChar == GlobalInfo.Esc)
            {
                Cancel();
            }

            // Every key is marked handled, including ones not listed above, so the text box never
            // edits its own text.
            e.Handled = true;
        }

        /// <summary>
        /// Sends focus back to the quantity box, so the info and stock code boxes cannot keep focus
        /// or accept typing.
        /// </summary>
        private void txtInfo1_GotFocus(object sender, System.EventArgs e)

        {
            txtQty.Focus();
        }

        private void txtInfo2_GotFocus(object sender, System.EventArgs e)

        {
            txtQty.Focus();
        }

        private void txtStockCode_GotFocus(object sender, System.EventArgs e)

        {
            txtQty.Focus();
        }
    }
}
