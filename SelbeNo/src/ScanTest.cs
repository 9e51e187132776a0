/*
 * Shows scanned barcode values in a one-column grid, with the newest at the top. When the form is
 * activated it gives Scanning the HandleScan delegate and starts reading, and when it is
 * deactivated it detaches the delegate and stops. Scans wait in the shared GlobalInfo.gblScans
 * queue, and HandleScan runs ProcessScans on the UI thread to drain that queue into the DataTable
 * dt behind dgInfo. The grid layout is recalculated from the panel position on load and on resize,
 * and column widths are restored on load and saved when btnContinue is clicked.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace SelbeNo
{
    public class ScanTest : System.Windows.Forms.Form
	{
        private PictureBox imgSignal;
        /// <summary>
        /// The grid's backing table, created once in SetupForm. New rows go in at index 0.
        /// </summary>
        private DataTable dt;
		private bool bMaximized;
		
		/// <summary>
		/// Stays true while ProcessScans is draining the queue, so HandleScan does not start
		/// another drain while one is running.
		/// </summary>
		protected bool ProcessingScans;
		
		//event handler field
		protected System.EventHandler ScanEventHandler;
        
		
		/// <summary>
		/// The TextChanged handler added in frm_Load forces the button text back to this value.
		/// </summary>
		private const string btnClearText = "Clear";
		
		/// <summary>
		/// Lets ProcessScans be passed to BeginInvoke.
		/// </summary>
		private delegate void CallPost();

		
        /// <summary>
        /// Places the grid between the top border and the button panel. For example, with
        /// HeightBorder 4 and a panel top of 204, Top = 8 and Height = 204 - 8 - 4 = 192.
        /// </summary>
        private void SetupForm()
		{
			//position button panel
			Window.Bottom(pnlPanel);
			Window.Center(pnlPanel);

			//initialize datagrid
            dgInfo.RowHeadersVisible = false;
            dgInfo.ColumnHeadersVisible = true;
            //get automatic resizing to work properly
            dgInfo.Left = GlobalInfo.WidthBorder;
            dgInfo.Width = this.ClientRectangle.Width - (GlobalInfo.WidthBorder * 2);
            dgInfo.Top = GlobalInfo.HeightBorder * 2;
            dgInfo.Height = pnlPanel.Top - dgInfo.Top - GlobalInfo.HeightBorder;
            // Resize calls this method again, so the style and table are built only the first
            // time. Building them again would drop the scanned rows.
            if (dgInfo.DataSource == null)
            {
                // The style is added before DataSource is set, and its MappingName matches the new
                // table's name "ScanTest", so the grid uses it.
                SetupTableStyle();
                dt = new DataTable("ScanTest");
                dt.Columns.Add(new DataColumn("Scan", typeof(string)));
                dgInfo.DataSource = dt;
            }

            SetupValueWidth();
		}
		
        /// <summary>
        /// Makes the single column fill the grid width minus two borders. It does nothing until a
        /// table style exists.
        /// </summary>
        private void SetupValueWidth()
		{
            int Width = dgInfo.Width - (GlobalInfo.WidthBorder * 2);
            if (dgInfo.TableStyles.Count > 0)
            {
                dgInfo.TableStyles[0].GridColumnStyles[0].Width = Width;
            }
        }
		
        private void SetupTableStyle()
		{
            DataGridTableStyle ts = new DataGridTableStyle();
            // Must equal the DataTable name, or the grid ignores this style.
            ts.MappingName = "ScanTest";
		
			DataGridColumnStyle Col = null;
			int ValueWidth;

            ValueWidth = dgInfo.Width - (GlobalInfo.WidthBorder * 2);
            
			//column item 0 is the field value
			Col = new DataGridTextBoxColumn();
			Col.MappingName = "Scan";
            Col.Width = ValueWidth;
			Col.HeaderText = "Scan";
			Col.ReadOnly = true;
			
			//add columns
			ts.GridColumnStyles.Clear();
			ts.GridColumnStyles.Add(Col);
			
			//grid style
			ts.RowHeadersVisible = false;
			ts.ColumnHeadersVisible = true;
			
            dgInfo.TableStyles.Clear();
            dgInfo.TableStyles.Add(ts);
		}

        /// <summary>
        /// Dequeues until the queue is empty and inserts each value at row 0. For a queue of A, B,
        /// C the grid shows C, B, A. The finally block clears the flag even if an insert throws.
        /// </summary>
        private void ProcessScans()
        {
            ProcessingScans = true;
            try
            {
                while (GlobalInfo.gblScans.Count > 0)
                {
                    DataRow dr = null;
                    dr = dt.NewRow();
                    dr[0] = GlobalInfo.gblScans.Dequeue();
                    dt.Rows.InsertAt(dr, 0);
                }
            }
            finally
            {
                ProcessingScans = false;
            }
        }

        private void HandleScan(object sender, EventArgs e)
        {
			//handle one at a time, flush the remainder to clear the queue
			if (!ProcessingScans)
			{
				// When the scan event arrives on another thread, BeginInvoke queues ProcessScans
				// on the UI thread and returns without waiting.
				if (this.InvokeRequired)
				{
					CallPost Post = new CallPost(ProcessScans);
					this.BeginInvoke(Post);
				}
				else
				{
                    ProcessScans();
				}
			}
			
		}
		

		//--------------------Event Handling------------------------
        private void frm_Activated(object sender, System.EventArgs e)
		{
            // The signal image built in frm_Load is handed to NetworkStatus each time the form
            // becomes active.
            NetworkStatus.Image = imgSignal;
			// The handler must be assigned before StartRead so the first scans are delivered. It
			// is set again on every activation because Deactivate clears it.
			Scanning.MyEventHandler = ScanEventHandler;
			Scanning.StartRead();
            // Clearing the list happens only when coming from another form, so reactivating this
            // form keeps its rows.
            if (gmdlMain.CurrentForm == this.Name) { return; }
            gmdlMain.CurrentForm = this.Name;
			dt.Clear();
        }

        private void frm_Deactivate(object sender, System.EventArgs e)
		{
            // Clears the signal image while the form is inactive.
            NetworkStatus.ClearImage();
            // The handler is detached and reading stopped while inactive; frm_Activated reattaches
            // them.
            Scanning.MyEventHandler = null;
            Scanning.StopRead();
		}

        private void frm_Load(object sender, System.EventArgs e)
		{
			Window.GlobalFormSetup(this);
			SetupForm();
			gmdlMenus.AddContextMenu(this);

            // The image is created once and added to this form's controls.
            imgSignal = NetworkStatus.CreateImage();
            this.Controls.Add(imgSignal);
            // Created once here and reused by frm_Activated on every activation.
            ScanEventHandler = new System.EventHandler(HandleScan);
			bMaximized = Window.Restore(this);
			
			// Widths are saved under this form's name by btnExit_Click, and a style exists only
			// after SetupForm has run.
			if (dgInfo.TableStyles.Count > 0)
			{
                Window.RestoreColumnWidths(dgInfo.TableStyles[0], this.Name);
			}
			
            // Recomputes the value column width from the current grid width.
            SetupValueWidth();

			//if the scanner is not working then let the user know
			if (!Scanning.Status)
            {
                Window.mBoxError("Scanner is not ready.");
            }

			// Any change to the button text is reverted. The assignment raises TextChanged again,
			// but the comparison stops it from repeating.
			btnClear.TextChanged += (s,ec) => {
                                    if (btnClear.Text != btnClearText)
                                {
                                    btnClear.Text = btnClearText;
                                }
                                 };
		}
		
        private void btnClear_Click(object sender, System.EventArgs e)
		{
			//clears form of barcode values
			dt.Rows.Clear();
            // Gives focus back to the grid after clearing.
            dgInfo.Focus();
		}
		
        private void btnExit_Click(object sender, System.EventArgs e)
		{
			//close the form and return to the main menu
			if (dgInfo.TableStyles.Count > 0)
			{
                // Uses the same form-name key that RestoreColumnWidths reads in frm_Load.
                Window.SaveColumnWidths(dgInfo.TableStyles[0], this.Name);
			}
		}
		
	
        private void frm_Resize(object sender, System.EventArgs e)
		{
            // Ignored until frm_Activated has made this form gmdlMain.CurrentForm.
            if (gmdlMain.CurrentForm != this.Name) { return; }
            // bMaximized is passed by reference so Window.Save can update the stored maximized
            // state.
            Window.Save(this, ref bMaximized);
			SetupForm();
		}	

		//method that matches ResizeEnd event type
        private void frm_ResizeEnd(object sender, System.EventArgs e)
		{
            if (gmdlMain.CurrentForm != this.Name) { return; }
            Window.Save(this);
		}	
		
		// This method matches the VisibleChanged event type.
        private void frm_VisibleChanged(object sender, EventArgs e)
		{
			if (this.Visible)
			{
				// You need to check the state Maximized by yourself !!
				// (The parent form may save the status of the parent form,
				//  but yours cannot...)
				
				bMaximized = Window.Restore(this);
				// This is because the form
				// just changed from invisible to visible.
			}
		}
		
		// ****** Code Added Manually *********
        public ScanTest()
		{
            //Activation and formatting events.
            this.VisibleChanged += frm_VisibleChanged;
            // Handlers are attached before InitializeComponent, so they already exist when the
            // designer code runs.
            this.ResizeEnd += frm_ResizeEnd;
            this.Resize += frm_Resize;

            this.KeyPreview = true;

			this.Load += frm_Load;
			this.Activated += frm_Activated;
			this.Deactivate += frm_Deactivate;
            InitializeComponent();
        }

        #region " Windows Form Designer generated code "
		//clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            // The finally block ensures base.Dispose runs even if disposing the components throws.
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.
        // Do not modify it using the code editor.
        private System.ComponentModel.IContainer components;
		
        private Button withEventsField_btnContinue;
        /// <summary>
        /// The setter unhooks the old button and hooks the new one, so reassigning it never leaves
        /// two Click subscriptions. The button's DialogResult is OK.
        /// </summary>
        internal Button btnContinue
        {
            get { return withEventsField_btnContinue; }
            set
            {
                if (withEventsField_btnContinue != null)
                {
                    withEventsField_btnContinue.Click -= btnExit_Click;
                }
                withEventsField_btnContinue = value;
                if (withEventsField_btnContinue != null)
                {
                    withEventsField_btnContinue.Click += btnExit_Click;
                }
            }
        }

        private Button withEventsField_btnClear;
        /// <summary>
        /// Uses the same swap pattern as btnContinue, wiring Click to btnClear_Click.
        /// </summary>
        internal Button btnClear
        {
            get { return withEventsField_btnClear; }
            set
            {
                if (withEventsField_btnClear != null)
                {
                    withEventsField_btnClear.Click -= btnClear_Click;
                }
                withEventsField_btnClear = value;
                if (withEventsField_btnClear != null)
                {
                    withEventsField_btnClear.Click += btnClear_Click;
                }
            }
        }
        internal Button btnHelp;
        internal Panel pnlPanel;
        internal DataGrid dgInfo;
		[System.Diagnostics.DebuggerStepThrough()]private void InitializeComponent()
		{
            this.btnContinue = new System.Windows.Forms.Button();
            this.btnClear = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.dgInfo = new System.Windows.Forms.DataGrid();

            this.pnlPanel = new System.Windows.Forms.Panel();

            this.SuspendLayout();
            //

            //define button panel
            this.pnlPanel.Location = Scaling.Scaled(new System.Drawing.Point(0, 204));
            this.pnlPanel.Name = "pnlPanel";
            this.pnlPanel.Size = Scaling.Scaled(new System.Drawing.Size(200, 30));
            this.pnlPanel.TabStop = false;
            this.pnlPanel.BackColor = GlobalInfo.gblBackColor;

            //btnContinue
            //
            this.btnContinue.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnContinue.Font = GlobalInfo.gblFont;
            this.btnContinue.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnContinue.Location = Scaling.Scaled(new System.Drawing.Point(5, 2));
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.Size = Scaling.Scaled(new System.Drawing.Size(100, 24));
            this.btnContinue.TabIndex = 5;
            this.btnContinue.Text = GlobalInfo.Translation.Translate(R.gcContinue);
            //
            //btnClear
            //
            this.btnClear.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnClear.Font = GlobalInfo.gblFont;
            this.btnClear.Location = Scaling.Scaled(new System.Drawing.Point(118, 2));
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = Scaling.Scaled(new System.Drawing.Size(50, 24));
            this.btnClear.TabIndex = 6;
            this.btnClear.Text = btnClearText;

            //btnHelp
            //
            this.btnHelp.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnHelp.Font = GlobalInfo.gblFont;
            this.btnHelp.Location = Scaling.Scaled(new System.Drawing.Point(178, 2));
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = Scaling.Scaled(new System.Drawing.Size(18, 24));
            this.btnHelp.TabIndex = 6;
            this.btnHelp.Text = "?";

			this.dgInfo.BackgroundColor = Color.FromArgb(System.Convert.ToInt32(System.Convert.ToByte(128)), System.Convert.ToInt32(System.Convert.ToByte(128)), System.Convert.ToInt32(System.Convert.ToByte(128)));
            this.dgInfo.Location = Scaling.Scaled(new System.Drawing.Point(13, 24));
            this.dgInfo.Name = "dgInfo";
            this.dgInfo.Size = Scaling.Scaled(new System.Drawing.Size(212, 174));
            this.dgInfo.TabIndex = 7;
			//
			//ScanTest
			//
            this.AutoScaleDimensions = new System.Drawing.SizeF(96.0F, 96.0F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(238, 240);
            this.Controls.Add(dgInfo);
            this.pnlPanel.Controls.Add(this.btnContinue);
            this.pnlPanel.Controls.Add(this.btnClear);
            this.Controls.Add(this.pnlPanel);

			this.Name = "ScanTest";
			this.Text = GlobalInfo.Translation.Translate("Scanner Test");
			this.ResumeLayout(false);

		}
		#endregion
	}
}
