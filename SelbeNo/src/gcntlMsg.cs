/*
 * Shows a movable message panel with two lines of text and a picture that steps through
 * GlobalInfo.PieImages. Setup runs once, with a Parent present, and lays out the labels, the
 * picture and a full-size background. Center then sizes the panel and centers it in the parent.
 * Message, Message2 and Hide hand their work to the control's own thread through BeginInvoke when
 * called from another thread; InvokeShow and InvokeRefresh always queue their call that way.
 * NextImage advances the picture and is called from Show and on each TimerMsg tick. Dragging with
 * a mouse button held moves the panel up or down within the parent.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace SelbeNo
{
	public class gcntlMsg : UserControl
	{
	
		#region "Windows Form Designer generated code "
        /// <summary>
        /// Delegate types that queue the private setters, Show or Refresh onto the control's thread
        /// through BeginInvoke.
        /// </summary>
        private delegate void CallSetSetMessage(string value);

        private delegate void CallSetVisibleOff();

        private delegate void CallShow();

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer _TimerMsg_0;
        /// <summary>
        /// Assigning a timer unhooks Tick from the previous instance before hooking the new one, so
        /// NextImage never runs twice per tick.
        /// </summary>
        internal System.Windows.Forms.Timer TimerMsg
        {
            get { return _TimerMsg_0; }
            set
            {
                if (_TimerMsg_0 != null)
                {
                    _TimerMsg_0.Tick -= TimerMsg_Tick;
                }

                _TimerMsg_0 = value;
                if (_TimerMsg_0 != null)
                {
                    _TimerMsg_0.Tick += TimerMsg_Tick;
                }
            }
        }
        internal System.Windows.Forms.Label lblMsg;
        internal System.Windows.Forms.PictureBox pbMsg;
        internal System.Windows.Forms.PictureBox pbBack;
        internal System.Windows.Forms.Label lblMsg2;

        //UserControl overrides dispose to clean up the component list.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        //Required by the Windows Form Designer
        //Do not modify the following code using the code editor.
        //You may use the Windows Form Designer.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblMsg = new System.Windows.Forms.Label();
            this.pbMsg = new System.Windows.Forms.PictureBox();
            this.pbBack = new System.Windows.Forms.PictureBox();
            this.lblMsg2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pbMsg)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbBack)).BeginInit();
            this.SuspendLayout();
            // 
            // lblMsg
            // 
            this.lblMsg.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblMsg.Location = new System.Drawing.Point(6, 0);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(126, (int)(38 * GlobalInfo.gblDisplayFactor.Height));
            this.lblMsg.TabIndex = 2;
            this.lblMsg.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // pbMsg
            // 
            this.pbMsg.Location = new System.Drawing.Point(55, 48);
            this.pbMsg.Name = "pbMsg";
            this.pbMsg.Size = new System.Drawing.Size(27, 26);
            this.pbMsg.TabIndex = 1;
            this.pbMsg.TabStop = false;
            // 
            // pbBack
            // 
            this.pbBack.BackColor = System.Drawing.Color.White;
            this.pbBack.Location = new System.Drawing.Point(9, 74);
            this.pbBack.Name = "pbBack";
            this.pbBack.Size = new System.Drawing.Size(19, 19);
            this.pbBack.TabIndex = 0;
            this.pbBack.TabStop = false;
            // 
            // lblMsg2
            // 
            this.lblMsg2.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblMsg2.Location = new System.Drawing.Point(3, 29);
            this.lblMsg2.Name = "lblMsg2";
            this.lblMsg2.Size = new System.Drawing.Size(126, 19);
            this.lblMsg2.TabIndex = 3;
            this.lblMsg2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // gcntlMsg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.lblMsg2);
            this.Controls.Add(this.pbBack);
            this.Controls.Add(this.pbMsg);
            this.Controls.Add(this.lblMsg);
            this.Name = "gcntlMsg";
            this.Size = new System.Drawing.Size(144, 106);
            ((System.ComponentModel.ISupportInitialize)(this.pbMsg)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbBack)).EndInit();
            SelbeNo.Window.ScaleControl(this);
            this.ResumeLayout(false);

        }

		#endregion


		/// <summary>
		/// Index of the PieImages entry that the next NextImage call will show.
		/// </summary>
		private int lclImage;

        /// <summary>
        /// Needs a Parent and at least one image in GlobalInfo.PieImages, because the picture box
        /// takes the size of the first image. The panel stays hidden until Show.
        /// </summary>
        public void Setup()
        {

            Visible = false;
            Width = Convert.ToInt32((Parent.ClientSize.Width) - 15);
            Left = Convert.ToInt32(4);

            lblMsg2.Top = Convert.ToInt32(5);
            lblMsg2.Left = Convert.ToInt32(0);
            lblMsg2.Width = Width;
            lblMsg2.Text = string.Empty;
            lblMsg2.Visible = true;
            lblMsg2.BringToFront();

            // Labels stack from the top: lblMsg2 at 5, lblMsg 5 pixels below it, and the picture
            // 10 pixels below that.
            lblMsg.Top = lblMsg2.Top + lblMsg2.Height + 5;
            lblMsg.Left = Convert.ToInt32(0);
            lblMsg.Width = Width;
            lblMsg.Text = string.Empty;
            lblMsg.Visible = true;
            lblMsg.BringToFront();

            pbMsg.Height = GlobalInfo.PieImages.Images[0].Height;
            pbMsg.Width = GlobalInfo.PieImages.Images[0].Width;
            pbMsg.Top = lblMsg.Top + lblMsg.Height + 10;
            pbMsg.Left = (Width - pbMsg.Width) / 2;
            pbMsg.Visible = true;
            pbMsg.SizeMode = PictureBoxSizeMode.StretchImage;
            pbMsg.BringToFront();

            // Center must run before the background is sized, because it sets the final Height
            // that pbBack copies.
            Center();

            // pbBack covers the whole panel and is sent behind the other children, so it acts as
            // the panel's background.
            pbBack.Left = Convert.ToInt32(0);
            pbBack.Width = Width;
            pbBack.Top = Convert.ToInt32(0);
            pbBack.Height = Height;
            pbBack.Visible = true;
            pbBack.SendToBack();
        }
		private int iYOriginal;
		private int iYMax;
		private int iY;
		private int iXOriginal;
		private int iXMax;
		/// <summary>
		/// Height ends 10 pixels below the picture. iYMax is the largest Top that keeps the panel
		/// inside the parent, and it also limits dragging. For a parent 320 high and a panel 150
		/// high, iYMax is 170 and Top is 85.
		/// </summary>
		public void Center()
		{
			Height = pbMsg.Top + pbMsg.Height + 10;
			iYMax = Parent.Height - Height;
			Top = iYMax / 2;
			iYOriginal = Top;
			
			iXMax = Parent.ClientSize.Width - Width;
			Left = iXMax / 2;
			iXOriginal = Left;
		}
		
		private string lclMsg = string.Empty;
        private string lclMsg2 = string.Empty;

        public gcntlMsg()
        {
            this.MouseMove += gcntlMsg_MouseMove;
            this.MouseDown += gcntlMsg_MouseDown;
            //This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        public bool NoMessage
        {
            get
            {
                // True only when both labels are empty.
                return string.IsNullOrEmpty(lblMsg.Text + lblMsg2.Text);
            }
        }
        public string Message
        {
            set
            {
                // From another thread the update is queued with BeginInvoke and the setter returns
                // at once, so the label changes later on the control's thread.
                if (this.InvokeRequired)
                {
                    CallSetSetMessage d = SetMessage;
                    this.BeginInvoke(d, new object[] { value });
                    return;
                }

                SetMessage(value);

            }
        }

        private void SetMessage(string value)
        {
            gmdlUtility.WriteDebug("gcntlMsg.SetMessage", value);
            lclMsg = value;
            lblMsg.Text = lclMsg;
            lblMsg.Enabled = true;
        }

        public string Message2
        {
            set
            {
                if (this.InvokeRequired)
                {
                    CallSetSetMessage d = SetMessage2;
                    this.BeginInvoke(d, new object[] { value });
                    return;
                }

                SetMessage2(value);

            }
        }

        private void SetMessage2(string value)
        {
            lclMsg2 = value;
            lblMsg2.Text = lclMsg2;
            lblMsg2.Enabled = true;
        }

        public void Show(string Message)
        {
            this.Message = Message;
            this.Show();
        }

        internal void InvokeRefresh()
        {
            CallShow d = this.Refresh;

            // The BeginInvoke method executes Refresh
            // asynchronously on the thread that created gcntlMsg.
            this.BeginInvoke(d);

        }

        internal void InvokeShow()
        {
            CallShow d = Show;

            // The BeginInvoke method executes Show
            // asynchronously on the thread that created gcntlMsg.
            this.BeginInvoke(d);
        }

        /// <summary>
        /// Not marshalled; callers on other threads use InvokeShow. Resetting lclImage makes each
        /// showing start with the first image, and Center recomputes the layout first.
        /// </summary>
        public void Show()
        {
            lblMsg.Text = lclMsg;
            lclImage = 0;
            lblMsg.Enabled = true;
            lblMsg2.Enabled = true;
            Center();
            NextImage();
            BringToFront();
            Visible = true;
            // Restores the centered Top, which discards any earlier drag.
            Top = iYOriginal;
            Refresh();
            // Refresh and DoEvents paint the panel right away, before the caller continues its
            // work on this thread.
            System.Windows.Forms.Application.DoEvents();
        }

        public void Hide()
        {
            if (this.InvokeRequired)
            {
                CallSetVisibleOff d = SetVisibleOff;
                this.BeginInvoke(d);
                return;
            }

            SetVisibleOff();

        }
        private void SetVisibleOff()
        {
            Visible = false;
        }
        /// <summary>
        /// Wraps the index after the last image. With 4 images, showing index 3 moves the index to
        /// 4, which equals Count, so it resets to 0.
        /// </summary>
        public void NextImage()
        {
            pbMsg.Image = GlobalInfo.PieImages.Images[lclImage];
            lclImage = lclImage + 1;
            if (lclImage == GlobalInfo.PieImages.Images.Count)
                lclImage = 0;
        }
        #region "Events Handlers"
        private void TimerMsg_Tick(object sender, EventArgs e)
        {
            NextImage();
        }
        private void gcntlMsg_MouseDown(object sender, MouseEventArgs e)
        {
            // Records where the press landed relative to the panel; MouseMove uses this offset to
            // keep that point under the pointer.
            iY = e.Y;

        }

        /// <summary>
        /// The move handler moves the control only while a mouse button is pressed, using the
        /// offset recorded in iY at the press. The vertical position is held between 1 and iYMax.
        /// Only vertical dragging is supported.
        /// </summary>
        private void gcntlMsg_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.None)
            {
                return;
            }
            // Because the panel moves with the pointer, e.Y - iY is the drift since the last move.
            // Pressed at 10 and now at 25, Top grows by 15.
            Top += e.Y - iY;
            if (Top < 1)
            {
                Top = 1;
            }
            if (Top > iYMax)
            {
                Top = iYMax;
            }

        }
        #endregion
    }
}
