/*
 * Looks up a unit's status either by a nine-digit IC number or by a serial number, shows the
 * result in the embedded browser as HTML built from an XML file, and shows failures in a message
 * box. The Show button, Enter in a text box through the control chain, and scanned input all end
 * in Post. Post picks the lookup mode and calls ReviewUnit, then either loads the page and clears
 * the fields, or hides the browser and reports the error. Load builds the shared objects once, and
 * activation resets the form only when it becomes the current form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelbeNo
{
	public class ltmUnitStatus : FormBase
	{
		private gcntlMsg msg;
		private bool frmLoaded;
		private ControlChain cChain;
		private ltmCls ltm;
		private string sIC;
		private string sSerialNum;
		/// <summary>
		/// Set while a lookup runs so that a second Enter or scan arriving meanwhile is ignored;
		/// the finally block in Post always clears it.
		/// </summary>
		private bool Posting;
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		internal WebBrowser WebBrowser1;
		internal Button btnPost;
		internal TextBox tbReviewIC;
		internal Label Label4;
		internal MenuItem cMenuScanEntry;
		internal PictureBox imgSignal;
		internal Button btnExit;
		internal ContextMenu cMenuForm;
		internal Button btnReset;
		internal TextBox tbSerialNum;
		internal Label Label1;

		public ltmUnitStatus() : base(GlobalInfo.gblProgram)
		{
			Load += new EventHandler(ltmUnitStatus_Load);
			Deactivate += new EventHandler(ltmUnitStatus_Deactivate);
			InitializeComponent();
		}

		private void Clear()
		{
			tbReviewIC.Text = string.Empty;
			tbSerialNum.Text = string.Empty;
			tbReviewIC.Focus();
		}

		/// <summary>
		/// Relies on Post having set sIC first: an empty sIC marks a serial lookup and selects the
		/// serial page.
		/// </summary>
		private void LoadXML()
		{
			Uri uri = null;
			if (sIC.Length > 0) {
				uri = new Uri("file://" + gmdlUtility.TransformXmlToHtml(gmdlMain.SystemDir + "LTMUnit.xml", "LTMUnit"));
			} else {
				uri = new Uri("file://" + gmdlUtility.TransformXmlToHtml(gmdlMain.SystemDir + "LTMSerial.xml", "LTMSerial"));
			}
			WebBrowser1.Url = uri;
			WebBrowser1.Show();
		}

		private void DisplayError()
		{
			// Prefers the lookup's return message and falls back to its error string only when
			// that message is empty.
			if (ltm.ReturnMessage.Length == 0) {
				Window.mBoxError(ltm.ErrorString);
			} else {
				Window.mBoxError(ltm.ReturnMessage);
			}
			tbReviewIC.Focus();
		}

		private bool SetInfo()
		{
			sIC = tbReviewIC.Text.Trim();
			if (sIC.Length != 9) {
				Window.mBoxError("Invalid Length for IC#");
				tbReviewIC.Focus();
				return false;
			}
			long icNumber = 0L;
			try {
				// Non-numeric text throws here and is reported as invalid.
				icNumber = Convert.ToInt32(sIC);
			} catch {
				Window.mBoxError("Invalid IC #");
				tbReviewIC.Focus();
				return false;
			}
			// The round trip rejects text that parses but is not plain digits, e.g. "+12345678"
			// becomes "012345678" and fails, while "000123456" survives.
			if (icNumber.ToString().PadLeft(9, '0') != sIC) {
				Window.mBoxError("Invalid IC#");
				tbReviewIC.Focus();
				return false;
			}
			return true;
		}

		private void Post(bool Serial)
		{
			if (Posting) {
				return;
			}
			try {
				Posting = true;
				if (Serial) {
					// Clearing sIC here is what makes LoadXML show the serial page.
					sIC = string.Empty;
					sSerialNum = tbSerialNum.Text.Trim();
				} else {
					if (!SetInfo()) {
						// Returning inside try still runs the finally block, which hides the
						// message and resets Posting.
						return;
					}
					sSerialNum = string.Empty;
				}
				GlobalInfo.gblMessage.Message = "Retrieving...";
				GlobalInfo.gblMessage.ShowMessage();
				if (ltm.ReviewUnit(sIC, sSerialNum)) {
					LoadXML();
					Clear();
					return;
				}
				WebBrowser1.Hide();
				DisplayError();
			} finally {
				GlobalInfo.gblMessage.HideMessage();
				Posting = false;
			}
		}

		private void btnPost_Click(object sender, EventArgs e)
		{
			// The IC box is not trimmed here, so a box holding only spaces takes the IC path and
			// fails the length check.
			Post(tbReviewIC.Text.Length == 0);
		}

		private void btnReset_Click(object sender, EventArgs e)
		{
			Clear();
			WebBrowser1.Hide();
		}

		private void frmActivated(object sender, EventArgs e)
		{
			GlobalInfo.gblMessage.Msg = msg;
			NetworkStatus.Image = imgSignal;
			// Returns early when this form is already current, so switching back from a dialog
			// keeps the entered values.
			if (gmdlMain.CurrentForm == this.Name) {
				return;
			}
			gmdlMain.CurrentForm = this.Name;
			Clear();
			WebBrowser1.Hide();
		}

		private void ltmUnitStatus_Deactivate(object sender, EventArgs e)
		{
			NetworkStatus.Image = null;
		}

		private void ltmUnitStatus_Load(object sender, EventArgs e)
		{
			if (frmLoaded) {
				return;
			}
			frmLoaded = true;
			Window.GlobalFormSetup(this);
			msg = new gcntlMsg();
			msg.Visible = false;
			this.Controls.Add(msg);
			msg.Setup();
			ltm = new ltmCls();
			cChain = new ControlChain(this);
			cChain.CREvent += new ControlChain.CREventEventHandler(HandleCR);
			cChain.AddTB(tbReviewIC, eFieldType.Other);
			cChain.AddTB(tbSerialNum, eFieldType.Other);
			cChain.Current.IgnoreCaseOption = true;
			cChain.AddBTN(btnPost);
			cChain.AddBTN(btnReset);
			cChain.AddBTN(btnExit);
			Activated += new EventHandler(frmActivated);
			// Runs the activation step once directly, because the handler is only attached at this
			// point.
			frmActivated(sender, e);
		}

		private void HandleCR(object sender, ref bool MoveFocus)
		{
			string controlName = ((Control)sender).Name;
			if (controlName == "tbReviewIC") {
				Post(false);
				// Keeps focus on the box instead of letting the chain advance.
				MoveFocus = false;
			} else if (controlName == "tbSerialNum") {
				Post(true);
				MoveFocus = false;
			}
		}

		private void HandleFocus(object sender, EventArgs e)
		{
			cChain.Find(sender);
		}

		internal override void ProcessInput(string sInput)
		{
			// Scanned text fills the focused text box; any text box other than the two lookup
			// boxes just moves focus to the next control.
			if (cChain.IsTextBox) {
				cChain.Text = sInput;
				switch (cChain.Name) {
				case "tbReviewIC":
					Post(false);
					return;
				case "tbSerialNum":
					Post(true);
					return;
				default:
					cChain.After().Focus();
					return;
				}
			}
			Window.mBoxError("Invalid Scan");
		}

		private void cMenuScanEntry_Click(object sender, EventArgs e)
		{
			string input = null;
			input = SelbeNo.My.MyProject.Forms.InputForm.GetInput("Enter Scan");
			if (input.Length > 0) {
				ProcessInput(input.Trim());
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			mainMenu1 = new MainMenu(components);
			WebBrowser1 = new WebBrowser();
			btnPost = new Button();
			tbReviewIC = new TextBox();
			Label4 = new Label();
			cMenuScanEntry = new MenuItem();
			imgSignal = new PictureBox();
			btnExit = new Button();
			cMenuForm = new ContextMenu();
			btnReset = new Button();
			tbSerialNum = new TextBox();
			Label1 = new Label();
			((System.ComponentModel.ISupportInitialize)imgSignal).BeginInit();
			this.SuspendLayout();
			//
			// WebBrowser1
			//
			WebBrowser1.Location = Scaling.Scaled(new Point(3, 47));
			WebBrowser1.Name = "WebBrowser1";
			WebBrowser1.Size = Scaling.Scaled(new Size(235, 190));
			WebBrowser1.TabIndex = 0;
			//
			// btnPost
			//
			btnPost.BackColor = SystemColors.ButtonFace;
			btnPost.Location = Scaling.Scaled(new Point(16, 241));
			btnPost.Name = "btnPost";
			btnPost.Size = Scaling.Scaled(new Size(59, 23));
			btnPost.TabIndex = 2;
			btnPost.Text = GlobalInfo.Translation.Translate(R.gcShow);
			btnPost.UseVisualStyleBackColor = false;
			btnPost.Click += new EventHandler(btnPost_Click);
			//
			// tbReviewIC
			//
			tbReviewIC.Location = Scaling.Scaled(new Point(68, 3));
			tbReviewIC.Name = "tbReviewIC";
			tbReviewIC.Size = Scaling.Scaled(new Size(111, 20));
			tbReviewIC.TabIndex = 0;
			//
			// Label4
			//
			Label4.Location = Scaling.Scaled(new Point(14, 6));
			Label4.Name = "Label4";
			Label4.Size = Scaling.Scaled(new Size(54, 20));
			Label4.TabIndex = 53;
			Label4.Text = GlobalInfo.Translation.Translate(R.gcIC) + " #";
			//
			// cMenuScanEntry
			//
			cMenuScanEntry.Index = 0;
			cMenuScanEntry.Text = GlobalInfo.Translation.Translate(R.gcScanEntry);
			cMenuScanEntry.Click += new EventHandler(cMenuScanEntry_Click);
			//
			// imgSignal
			//
			imgSignal.Location = Scaling.Scaled(new Point(221, 247));
			imgSignal.Name = "imgSignal";
			imgSignal.Size = Scaling.Scaled(new Size(16, 16));
			imgSignal.TabIndex = 54;
			imgSignal.TabStop = false;
			//
			// btnExit
			//
			btnExit.BackColor = SystemColors.ButtonFace;
			btnExit.DialogResult = DialogResult.OK;
			btnExit.Location = Scaling.Scaled(new Point(157, 241));
			btnExit.Name = "btnExit";
			btnExit.Size = Scaling.Scaled(new Size(58, 23));
			btnExit.TabIndex = 4;
			btnExit.Text = GlobalInfo.Translation.Translate(R.gcExit);
			btnExit.UseVisualStyleBackColor = false;
			//
			// cMenuForm
			//
			cMenuForm.MenuItems.Add(cMenuScanEntry);
			//
			// btnReset
			//
			btnReset.BackColor = SystemColors.ButtonFace;
			btnReset.Location = Scaling.Scaled(new Point(87, 241));
			btnReset.Name = "btnReset";
			btnReset.Size = Scaling.Scaled(new Size(58, 23));
			btnReset.TabIndex = 3;
			btnReset.Text = GlobalInfo.Translation.Translate(R.gcReset);
			btnReset.UseVisualStyleBackColor = false;
			btnReset.Click += new EventHandler(btnReset_Click);
			//
			// tbSerialNum
			//
			tbSerialNum.Location = Scaling.Scaled(new Point(68, 25));
			tbSerialNum.Name = "tbSerialNum";
			tbSerialNum.Size = Scaling.Scaled(new Size(111, 20));
			tbSerialNum.TabIndex = 1;
			//
			// Label1
			//
			Label1.Location = Scaling.Scaled(new Point(14, 28));
			Label1.Name = "Label1";
			Label1.Size = Scaling.Scaled(new Size(48, 16));
			Label1.TabIndex = 56;
			Label1.Text = GlobalInfo.Translation.Translate(R.gcSerial) + " #";
			//
			// ltmUnitStatus
			//
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = SystemColors.Window;
			this.ClientSize = new Size(240, 268);
			this.ContextMenu = cMenuForm;
			this.Controls.Add(tbSerialNum);
			this.Controls.Add(Label1);
			this.Controls.Add(WebBrowser1);
			this.Controls.Add(btnPost);
			this.Controls.Add(tbReviewIC);
			this.Controls.Add(Label4);
			this.Controls.Add(imgSignal);
			this.Controls.Add(btnExit);
			this.Controls.Add(btnReset);
			this.Menu = mainMenu1;
			this.Name = "ltmUnitStatus";
			this.Text = GlobalInfo.Translation.Translate("LTM Unit Status");
			((System.ComponentModel.ISupportInitialize)imgSignal).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
