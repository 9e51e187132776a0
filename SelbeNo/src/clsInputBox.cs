/*
 * Provides an overlay input panel with a message label, a text box and Accept and Cancel buttons,
 * laid out in linear layout panels over its parent. Callers show it with a message, and entry ends
 * through the buttons or through the Enter and Escape keys, which run Accept or Cancel. Completion
 * is reported through the Accepted and Cancelled events, whose handlers can set cancel to suppress
 * the stored action, and through actions given to ShowDialogAsync. The bin subclass checks the
 * entered bin before the normal accept runs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace SelbeNo
{
    public class clsInputBox : UserControl
    {

        public event clsInputBoxEventHandler Accepted;
        /// <summary>
        /// Handlers receive the box and can set cancel to true, which stops the action stored by
        /// ShowDialogAsync from running.
        /// </summary>
        public delegate void clsInputBoxEventHandler(clsInputBox sender, ref bool cancel);
        public event clsInputBoxEventHandler Cancelled;
        /// <summary>
        /// When true, Show disables the Cancel button and both Accept and Cancel refuse an empty
        /// entry; a successful Accept clears it.
        /// </summary>
        public bool Required;
        int iY = 0;
        /// <summary>
        /// On Accept, NewField is copied into Field and then reset to 0; on Cancel, Field is reset
        /// to 0.
        /// </summary>
        public int Field;
        public int NewField;
        internal Label lblMsg;
        private TextBox withEventsField_txtInput;
        internal TextBox txtInput
        {
            get { return withEventsField_txtInput; }
            // The setter moves the KeyPress handler from the old text box to the new one, so the
            // handler stays attached only to the current box.
            set
            {
                if (withEventsField_txtInput != null)
                {
                    withEventsField_txtInput.KeyPress -= txtInput_KeyPress;
                }
                withEventsField_txtInput = value;
                if (withEventsField_txtInput != null)
                {
                    withEventsField_txtInput.KeyPress += txtInput_KeyPress;
                }
            }
        }
        private Button withEventsField_btnAccept;
        internal Button btnAccept
        {
            get { return withEventsField_btnAccept; }
            // Same handler swap as txtInput, for the Click event.
            set
            {
                if (withEventsField_btnAccept != null)
                {
                    withEventsField_btnAccept.Click -= btnAccept_Click;
                }
                withEventsField_btnAccept = value;
                if (withEventsField_btnAccept != null)
                {
                    withEventsField_btnAccept.Click += btnAccept_Click;
                }
            }
        }
        private Button withEventsField_btnCancel;
        internal Button btnCancel
        {
            get { return withEventsField_btnCancel; }
            set
            {
                if (withEventsField_btnCancel != null)
                {
                    withEventsField_btnCancel.Click -= btnCancel_Click;
                }
                withEventsField_btnCancel = value;
                if (withEventsField_btnCancel != null)
                {
                    withEventsField_btnCancel.Click += btnCancel_Click;
                }
            }
        }

        /// <summary>
        /// Builds and places the child controls; it must run after the box has a parent, because
        /// its position and width are taken from Parent.
        /// </summary>
        public void Setup()
        {
            Visible = false;
            lblMsg = new Label();
            txtInput = new TextBox();
            btnAccept = new Button();
            btnCancel = new Button();
            SuspendLayout();
            //
            //lblMsg
            //
            lblMsg.Location = new Point(3, 3);
            lblMsg.Name = "lblMsg";
            lblMsg.Size = System.Drawing.Scaling.Scaled(new Size(134, 30));
            //
            //txtInput
            //
            txtInput.Location = new Point(1, 48);
            txtInput.Name = "txtInput";
            txtInput.Size = System.Drawing.Scaling.Scaled(new Size(142, 20));
            //
            //btnAccept
            //
            btnAccept.Location = new Point(8, 75);
            btnAccept.Name = "btnAccept";
            btnAccept.Size = System.Drawing.Scaling.Scaled(new Size(54, 21));
            btnAccept.Text = GlobalInfo.Translation.Translate(R.gcAccept);
            //
            //btnCancel
            //
            btnCancel.Location = new Point(79, 75);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = System.Drawing.Scaling.Scaled(new Size(54, 21));
            btnCancel.Text = GlobalInfo.Translation.Translate(R.gcCancel);
            //
            //AutoScaleDimensions
            //
            AutoScaleDimensions = new SizeF(96.0f, 96.0f);
            AutoScaleMode = AutoScaleMode.Dpi;
            //
            //gcntlInput
            //
            BackColor = SystemColors.Window;
            BorderStyle = BorderStyle.Fixed3D;
            Name = "gcntlInput";
            Size = System.Drawing.Scaling.Scaled(new Size(140, 102));
            Visible = false;
            // Top is computed from the scaled 102-pixel height set just above, before Height is
            // recomputed below.
            Top = (int)((Parent.Height - Height) / 2 / GlobalInfo.gblDisplayFactor.Height);
            // Width fills the parent client area less 8 scaled pixels, and Left is 4, leaving 4 on
            // each side. For a 240-wide client at factor 1, Width is 232 and Left is 4.
            Width = Parent.ClientSize.Width - (int)(8 * GlobalInfo.gblDisplayFactor.Width);
            Left = (int)((4 * GlobalInfo.gblDisplayFactor.Width));
            // The height is the sum of the three rows plus 25 scaled pixels of spacing.
            Height = lblMsg.Height + txtInput.Height + btnAccept.Height + (int)(25 * GlobalInfo.gblDisplayFactor.Height);
            // 
            //llMain 
            // 
            llMain.LayoutMargin = System.Drawing.Scaling.Scaled(new System.Windows.Forms.Padding(3, 3, 3, 0));
            // 
            //llCommands 
            // 
            llCommands.Dock = DockStyle.Bottom;
            llCommands.LayoutMargin = new System.Windows.Forms.Padding(txtInput.Height / 4);
            // Both buttons share the row evenly at the text box height, with a margin of a quarter
            // of that height.
            llCommands.AddControl(btnAccept, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, txtInput.Height);
            llCommands.AddControl(btnCancel, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, txtInput.Height);
            // 
            //llMain 
            // 
            llMain.Dock = DockStyle.Fill;
            llMain.AddControl(lblMsg, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, lblMsg.Height);
            llMain.AddControl(txtInput, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, txtInput.Height);
            llMain.AddControl(llCommands, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, llCommands.Height);
            Controls.Add(llMain);
            lblMsg.Text = DefaultMessage();
            txtInput.Text = string.Empty;
            ResumeLayout(true);
        }
        /// <summary>
        /// Created with the instance, before Setup adds controls to them.
        /// </summary>
        internal LinearLayoutPanel llMain = new LinearLayoutPanel(Orientation.Vertical) { BackColor = GlobalInfo.gblBackColor };
        internal LinearLayoutPanel llCommands = new LinearLayoutPanel(Orientation.Horizontal) { BackColor = GlobalInfo.gblBackColor };

        public clsInputBox()
        {
            MouseDown += input_MouseDown;
        }

        internal virtual string DefaultMessage()
        {
            return string.Empty;
        }
        private string lclMsg = string.Empty;
        public string Message
        {
            set
            {
                lclMsg = value;
                // Updates the label immediately, so Setup must already have created lblMsg.
                lblMsg.Text = value;
            }
        }
        /// <summary>
        /// Reads and writes the text box rather than the control's own text.
        /// </summary>
        public string Text
        {
            get
            {
                return txtInput.Text;
            }
            set
            {
                txtInput.Text = value;
            }
        }


        public override string ToString()
        {
            return txtInput.Text;
        }

        private delegate void CallSetFocus();
        private void SetFocus()
        {
            txtInput.Focus();
        }
        /// <summary>
        /// Focus is posted with BeginInvoke so it is applied after the current message is handled,
        /// which requires the control's handle to exist.
        /// </summary>
        public void ForceFocus()
        {
            CallSetFocus sf = new CallSetFocus(SetFocus);
            BeginInvoke(sf);
        }

        private delegate void CallShow();

        private Action acceptAction;
        private Action cancelAction;

        /// <summary>
        /// Stores the actions for Accept and Cancel and shows the last message. The actions stay
        /// stored afterwards, so later Show calls run them again on completion.
        /// </summary>
        public void ShowDialogAsync(Action AcceptAction, Action CancelAction)
        {
            acceptAction = AcceptAction;
            cancelAction = CancelAction;
            Show(lclMsg);
        }
        public void Show()
        {
            Show(lclMsg);
        }
        public void Show(string Message)
        {
            Show(Message, true);
        }


        /// <summary>
        /// Cancel is enabled only for optional input; focus is queued and the layout refreshed once
        /// the box is visible.
        /// </summary>
        public void Show(string Message, bool Clear)
        {
            lclMsg = Message;
            lblMsg.Text = Message;
            if (Clear)
            {
                txtInput.Text = string.Empty;
            }
            BringToFront();
            Visible = true;
            btnCancel.Enabled = !Required;
            ForceFocus();
            llMain.RefreshLayout();
        }

        /// <summary>
        /// Trims the entry and upper-cases it when the case flag is set, then enforces Required. It
        /// then hides the box, raises Accepted and runs the stored action unless a handler
        /// cancelled.
        /// </summary>
        public virtual void Accept()
        {

            txtInput.Text = txtInput.Text.Trim();

            if (GlobalInfo.Info.GetCaseFlag)
            {
                txtInput.Text = txtInput.Text.ToUpper();
            }

            if (Required && string.IsNullOrEmpty(txtInput.Text))
            {
                Window.mBoxError("Input required");
                ForceFocus();
                return;
            }

            Visible = false;
            // Cleared here, so Required applies only to the current showing.
            Required = false;
            bool bcancel = false;
            if (Accepted != null)
            {
                Accepted(this, ref bcancel);
            }

            Field = NewField;
            NewField = 0;
            if (acceptAction != null && !bcancel)
            {
                acceptAction();
            }

        }

        /// <summary>
        /// Required is still checked because Escape reaches this method even when the Cancel button
        /// is disabled; if text is present, cancelling proceeds.
        /// </summary>
        public virtual void Cancel()
        {

            if (Required && string.IsNullOrEmpty(txtInput.Text))
            {
                Window.mBoxError("Input required");
                ForceFocus();
                return;
            }

            Visible = false;
            bool bcancel = false;
            if (Cancelled != null)
            {
                Cancelled(this, ref bcancel);
            }

            // NewField is left unchanged, unlike in Accept.
            Field = 0;
            if (cancelAction != null && !bcancel)
            {
                cancelAction();
            }
        }

        private void btnAccept_Click(object sender, EventArgs e)
        {
            Accept();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Cancel();
        }

        /// <summary>
        /// Enter accepts and Escape cancels; the key is marked handled so the text box does not
        /// process it as well.
        /// </summary>
        private void txtInput_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = false;
            if (e.KeyChar == GlobalInfo.Cr)
            {
                e.Handled = true;
                Accept();
            }

            if (e.KeyChar == GlobalInfo.Esc)
            {
                e.Handled = true;
                Cancel();
            }
        }

        private void input_MouseDown(object sender, MouseEventArgs e)
        {
            iY = e.Y;
        }
    }

    public class clsInputBoxBin : clsInputBox
    {

        /// <summary>
        /// The prompt names the current item from GlobalInfo.Items.
        /// </summary>
        internal override string DefaultMessage()
        {
            return "Enter Bin for " + GlobalInfo.Items.Item.ToString();
        }

        /// <summary>
        /// Upper-cases before the bin check so the check sees the form Accept will keep.
        /// base.Accept runs only if CheckBinAsync invokes a3, and a4 does nothing, so any path that
        /// calls a4 leaves the box showing.
        /// </summary>
        public override void Accept()
        {
            if (GlobalInfo.Info.GetCaseFlag)
            {
                txtInput.Text = txtInput.Text.ToUpper();
            }
            Action a3 = () => { base.Accept(); };
            Action a4 = () => { };
            gmdlChecks.CheckBinAsync(txtInput, string.Empty, a3, a4);
        }
    }
}
