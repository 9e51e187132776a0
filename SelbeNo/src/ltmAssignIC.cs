/*
 * Drives a form that asks `ltm.AssignIC` for a serial number for a load and line, and then posts
 * an IC number and coil type against it. Load and line arrive by typing, by a scan through
 * `ProcessInput`, or by Enter through the `ControlChain`'s `CREvent`. Both paths end in
 * `GetSerial`, which calls `AssignIC` with a placeholder IC and "no". `btnPost_Click` calls
 * `AssignIC` again with the real IC and "yes". `SetInfo` copies the controls into the `sLoad`,
 * `iLine`, `bTest`, `sIC` and `sCoilType` fields that both calls read, so it must run first.
 * `frmLoad` creates `msg`, `ltm` and `cChain` once, before any handler can use them.
 */
using System;
using System.Windows.Forms;

using static SelbeNo.R;

namespace SelbeNo
{
public class ltmAssignIC : FormBase
	{
	gcntlMsg msg;
	bool frmLoaded;
	/// <summary>
	/// Swapping the chain moves the `CREvent` subscription, so `HandleCR` is attached only to the
	/// current chain and an old chain stops calling it.
	/// </summary>
	ControlChain withEventsField_cChain;
	private ControlChain cChain {
		get { return withEventsField_cChain; }
		set {
			if (withEventsField_cChain != null) {
				withEventsField_cChain.CREvent -= HandleCR;
			}
			withEventsField_cChain = value;
			if (withEventsField_cChain != null) {
				withEventsField_cChain.CREvent += HandleCR;
			}
		}
	}
	ltmCls ltm;
	string sLoad;
	int iLine;
	bool bTest;
	string sIC;
	string sCoilType;
	
 #region "Bottom Buttons"
 //-------------------------------------------
	private System.Windows.Forms.Button withEventsField_btnExit;
	/// <summary>
	/// `InitializeComponent` assigns these button properties, and the setters attach the `Click`
	/// handlers at that moment.
	/// </summary>
	internal System.Windows.Forms.Button btnExit {
		get { return withEventsField_btnExit; }
		set {
			if (withEventsField_btnExit != null) {
				withEventsField_btnExit.Click -= btnExit_Click;
			}
			withEventsField_btnExit = value;
			if (withEventsField_btnExit != null) {
				withEventsField_btnExit.Click += btnExit_Click;
			}
		}
	}
	private System.Windows.Forms.Button withEventsField_btnReset;
	internal System.Windows.Forms.Button btnReset {
		get { return withEventsField_btnReset; }
		set {
			if (withEventsField_btnReset != null) {
				withEventsField_btnReset.Click -= btnReset_Click;
			}
			withEventsField_btnReset = value;
			if (withEventsField_btnReset != null) {
				withEventsField_btnReset.Click += btnReset_Click;
			}
		}
	}
	private System.Windows.Forms.Button withEventsField_btnPost;
	internal System.Windows.Forms.Button btnPost {
		get { return withEventsField_btnPost; }
		set {
			if (withEventsField_btnPost != null) {
				withEventsField_btnPost.Click -= btnPost_Click;
			}
			withEventsField_btnPost = value;
			if (withEventsField_btnPost != null) {
				withEventsField_btnPost.Click += btnPost_Click;
			}
		}
	}
	#endregion
 // end bottom buttons
 //---------------------
 #region "Context Menu Events"
 //------------------------------
	// Calling functions as delegates allows this function to run
	// in the context of the main UI thread, which is needed for UI calls

	delegate void CallPost();	// function to call when handling result of XMLPost

	delegate string XMLString();	// XML Server Call function delegate for threaded call, 
									// returns a string
	// the form menu
	internal System.Windows.Forms.ContextMenu cMenuForm;
	// the menu items
	private System.Windows.Forms.MenuItem withEventsField_cMenuScanEntry;
	internal System.Windows.Forms.MenuItem cMenuScanEntry {
		get { return withEventsField_cMenuScanEntry; }
		set {
			if (withEventsField_cMenuScanEntry != null) {
				withEventsField_cMenuScanEntry.Click -= cMenuScanEntry_Click;
			}
			withEventsField_cMenuScanEntry = value;
			if (withEventsField_cMenuScanEntry != null) {
				withEventsField_cMenuScanEntry.Click += cMenuScanEntry_Click;
			}
		}
	}
	#endregion
 // end context menu
 //--------------------
 #region "Event Handlers"
 //---------------------------
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.MainMenu mainMenu1;
	internal System.Windows.Forms.CheckBox cbTesting;
	internal System.Windows.Forms.Label Label1;
	internal System.Windows.Forms.Label Label2;
	internal System.Windows.Forms.Label Label3;
	internal System.Windows.Forms.Label Label4;
	internal System.Windows.Forms.PictureBox imgSignal;
	internal System.Windows.Forms.TextBox tbLoad;
	internal System.Windows.Forms.TextBox tbLine;
	internal System.Windows.Forms.TextBox tbSerial;
	internal System.Windows.Forms.TextBox tbIC;
	internal System.Windows.Forms.Label Label5;
	internal System.Windows.Forms.TextBox tbMsg;
	internal System.Windows.Forms.Label Label6;
	internal System.Windows.Forms.Panel Panel1;
	internal System.Windows.Forms.RadioButton rbCTUnk;
	internal System.Windows.Forms.RadioButton rbCTMix;
	internal System.Windows.Forms.RadioButton rbCTCop;
	internal System.Windows.Forms.RadioButton rbCTAlu;
	
	// begin a new load
	private void Clear()
		{
		cbTesting.Checked = false;
		tbLoad.Text = string.Empty;
		tbLine.Text = string.Empty;
		tbSerial.Text = string.Empty;
		tbIC.Text = string.Empty;
		tbMsg.Text = string.Empty;
		rbCTUnk.Checked = true;
		// re-set to the load textbox
		tbLoad.Focus();
		}

	// display an ltm error
	private void DisplayError()
		{
		// Prefers the server's `ReturnMessage` and falls back to `ErrorString` only when that
		// message is empty.
		if (ltm.ReturnMessage.Length == 0)
		Window.mBoxError(ltm.ErrorString);
		else
			Window.mBoxError(ltm.ReturnMessage);
		}

	// check all necessary info is set and not blank
	// and set global vars
	private bool SetInfo(bool CheckIC)
		{
		// see if the Load was entered
		sLoad = tbLoad.Text.Trim();
		if (sLoad.Length == 0)
			{
			Window.mBoxError("Invalid Load #");
			tbLoad.Focus();
			return false;
			}
		// see if line was entered
		if (tbLine.Text.Trim().Length == 0)
			{
			Window.mBoxError("Invalid Blank Line #");
			tbLine.Focus();
			return false;
			}
		// see if it is a valid number
		try
			{
			// Accepts decimals and drops the fraction, so "12.7" gives 12. Text that is not
			// numeric, or a value outside the `int` range, throws and is reported below.
			iLine = (int)decimal.Truncate(Convert.ToDecimal(tbLine.Text));
			}
		catch(Exception ex)
			{
			Window.mBoxError("Invalid Line #:" + tbLine.Text);
			tbLine.Focus();
			return false;
			}
		// checked is if a "test" serial
		bTest = cbTesting.Checked;

		// ic number
		sIC = tbIC.Text.Trim();
		// get the coil type
		sCoilType = "U";
		// Starts at "U", which is what `rbCTUnk` yields. The radio buttons share `Panel1`, so at
		// most one of these checks matches.
		if (rbCTAlu.Checked)
			sCoilType = "A";
		if (rbCTCop.Checked)
			sCoilType = "C";
		if (rbCTMix.Checked)
			sCoilType = "M";
		// if we don't need to check the ic, return that it looks okay
		if (CheckIC == false)
			return true;

		// make sure that we have an IC number
		if (sIC.Length != 9)
			{
			// `GetSerial` passes false and returns above without checking the IC. Posting requires
			// exactly 9 characters.
			Window.mBoxError("Invalid Length for IC#");
			tbIC.Focus();
			return false;
			}
		// make sure it has the 9 characters
		long lTmp = 0;
		try
			{
			// Any 9-digit text fits in an `Int32`. Letters or other non-numeric text throw and are
			// rejected here.
			lTmp = Convert.ToInt32(sIC);
			}
		catch
			{
			Window.mBoxError("Invalid IC#");
			tbIC.Focus();
			return false;
			}
		// make sure it padds to 9 characters
		if (lTmp.ToString().PadLeft(9, '0') != sIC)
			{
			Window.mBoxError("Invalid IC#");
			tbIC.Focus();
			return false;
			}

		return true;
		}

	// Get the serial # from the server for the load / line
	private void GetSerial()
		{
		// make sure we have everything we need
		if (SetInfo(false) == false)
			return;
		// erase any old messages
		tbMsg.Text = string.Empty;
		// show the message while waiting
		GlobalInfo.gblMessage.ShowMessage("Retrieving Serial #");
		// Runs synchronously between `ShowMessage` and `HideMessage`, with "dummy" as the IC,
		// "no", and an empty coil type. On success the `ReturnMessage` is taken as the serial
		// number.
		var bPost = ltm.AssignIC(sLoad, iLine, "dummy", GlobalInfo.Info.Employee, gmdlUtility.DeviceUserName, bTest, "no", "");
		// show the results
		GlobalInfo.gblMessage.HideMessage();
		if (bPost)
			{
			tbSerial.Text = ltm.ReturnMessage;
			tbIC.Focus();
			}
		else
			{
			DisplayError();
			tbLine.Focus();
			}
		}

	private void btnPost_Click(object sender, EventArgs e)
		{
		if (SetInfo(true) == false)
			return;

		// erase any old messages
		tbMsg.Text = string.Empty;
		// show the message while waiting
		GlobalInfo.gblMessage.ShowMessage("Posting...");
		// Sends the validated IC, "yes" and the coil type chosen in `SetInfo`.
		var bPost = ltm.AssignIC(sLoad, iLine, sIC, GlobalInfo.Info.Employee, gmdlUtility.DeviceUserName, bTest, "yes", sCoilType);
		// show the results
		GlobalInfo.gblMessage.HideMessage();
		// `Clear` empties `tbMsg`, so the line after it must run afterwards for the server's
		// message to remain visible after a successful post.
		if (bPost)
			Clear();
		else
			DisplayError();
		// copy the return into the message box
		tbMsg.Text = ltm.ReturnMessage;
		}

	private void btnReset_Click(object sender, EventArgs e)
		{
		Clear();
		}

	#endregion

	/// <summary>
	/// Re-points the global message control and the signal image on every activation. Focus moves
	/// to `tbLoad` only when `gmdlMain.CurrentForm` names a different form.
	/// </summary>
	private void frmActivated(object sender, System.EventArgs e)
		{
		// point the global message at this form's message control
		GlobalInfo.gblMessage.Msg = msg;
		// setup to display if we are offNetwork
		NetworkStatus.Image = imgSignal;
		// check if the current form is the active form
		if (gmdlMain.CurrentForm == Name)
			return;
		// set New Form
		gmdlMain.CurrentForm = Name;
		tbLoad.Focus();
		}

	// Sets the NetworkStatus.Image to null to clear graphic
	private void frmDeactivate(object sender, EventArgs e)
		{
		// Clearing the image on deactivation stops this form's `PictureBox` from being updated
		// while another form is active.
		NetworkStatus.Image = null;
		}

	// Setup the form info for the display
	private void frmLoad(object sender, EventArgs e)
		{
		// see if the form has been loaded
		if (frmLoaded)
			return;
		// The flag makes repeated `Load` events return early, so controls, `ltm` and the chain are
		// built only once.
		frmLoaded = true;
		// setup the form
		Window.GlobalFormSetup(this);
		// make a new msg control
		msg = new gcntlMsg();
		msg.Visible = false;
		Controls.Add(msg);
		msg.Setup();
        
		// `ltm` and `cChain` must exist before any scan, Enter key or button handler runs, since
		// each of them uses one or both.
		ltm = new ltmCls();
		// setup a list
		cChain = new ControlChain(this);
		// setup the data
		cChain.AddCB(ref cbTesting);
		cChain.AddTB(tbLoad, eFieldType.Other);
		cChain.AddTB(tbLine, eFieldType.Other);
		cChain.AddTB(tbIC, eFieldType.Other);
		cChain.AddRB(ref rbCTAlu);
		cChain.AddRB(ref rbCTCop);
		cChain.AddRB(ref rbCTMix);
		cChain.AddRB(ref rbCTUnk);
		// add the buttons
		cChain.AddBTN(btnPost);
		cChain.AddBTN(btnReset);
		cChain.AddBTN(btnExit);
        
		Clear();
		// set the deafult to blank / unknown
		rbCTUnk.Checked = true;
		// start the form
		this.Activated += frmActivated;
		// Invoked directly so the activation setup also happens at load, not only on later
		// `Activated` events.
		frmActivated(sender, e);
		}

	// Handles the control chain events
	private void HandleCR(object sender, ref bool MoveFocus)
		{
		// see which control raised the event
		switch (((Control)sender).Name)
			{
			// Focus advances only when `CheckLoad` returns false. When the load text held a
			// separator, `CheckLoad` has already split it and requested the serial.
			case "tbLoad":
				MoveFocus = CheckLoad(tbLoad.Text) == false;
				break;
			case "tbLine":
				// Line text is checked as a possible combined load and line first. Only plain text
				// falls through to `GetSerial`, and the chain never moves focus from here.
				if (CheckLoad(tbLine.Text) == false)
					GetSerial();
				MoveFocus = false;
				break;
			case "tbIC":
				// last process, don't move
				MoveFocus = false;
				// post the info
				btnPost.Focus();
				break;
			}
		}

	/// <summary>
	/// Walks the characters until the first one `TryParseInt32` rejects. It treats that character
	/// as a separator, puts the part before it in `tbLoad` and the part after it in `tbLine`, then
	/// calls `GetSerial`. For example, "1234-5" becomes load "1234" and line "5". Empty or
	/// all-digit text returns false and changes nothing.
	/// </summary>
	private bool CheckLoad(string Load)
		{
		if (Load.Length == 0)
			return false;
		for (short I = 0; I <= Load.Length - 1; I++)
			{
			if (GlobalInfo.TryParseInt32(Load[I].ToString()) == false)
				{
				tbLoad.Text = Load.Substring(0, I);
				tbLine.Text = Load.Substring(I + 1);
				GetSerial();
				return true;
				}
			}
		return false;
		}

	// receives all KeyData processing for this form
	internal override void ProcessInput(string sInput)
		{
		// Scans go into the focused chain textbox first, then follow the same dispatch as
		// `HandleCR`. A scan while a non-textbox control has focus is refused.
		gmdlUtility.WriteDebug("Scan Input:" + sInput);
		// if it is a textbox capture it
		if (cChain.IsTextBox)
			{
			cChain.Text = sInput;
			// see which one did the scan
			switch (cChain.Name)
				{
				case "tbLoad":
					CheckLoad(sInput);
					break;
				case "tbLine":
					if (CheckLoad(tbLine.Text) == false)
						GetSerial();
					break;
				case "tbIC":
					// post the info
					btnPost.Focus();
					break;
				}
			}
		else
			Window.mBoxError("Invalid Scan");
		}

	private void cMenuScanEntry_Click(object sender, System.EventArgs e)
		{
		string lInput = null;
		// send keystrokes to the screen process
		lInput = My.MyProject.Forms.InputForm.GetInput("Enter Scan");
		// Only non-empty input is trimmed and handled as a scan.
		if (lInput.Length > 0)
			ProcessInput(lInput.Trim());
		}

	private void btnExit_Click(object sender, EventArgs e)
		{
		// The designer sets this button's `DialogResult` to OK; the handler itself only clears the
		// fields.
		Clear();
		}

#region " Windows Form Designer generated code "

	/// <summary>
	/// `Load` and `Deactivate` are subscribed before `InitializeComponent`, while `Activated` is
	/// left for `frmLoad`.
	/// </summary>
	public ltmAssignIC() : base (GlobalInfo.gblProgram) //This call is required by the Windows Form Designer.
		{
		Load += frmLoad;
		Deactivate += frmDeactivate;
		InitializeComponent();
		}

	//Form overrides dispose to clean up the component list.
	[System.Diagnostics.DebuggerNonUserCode()]
	protected override void Dispose(bool disposing)
		{
		if (disposing) {
			if (components != null) {
				components.Dispose();
			}
		}
		base.Dispose(disposing);
		}

	/// <summary>
	/// Positions and sizes pass through `Scaling.Scaled` and visible text through
	/// `Translation.Translate`. Assigning the buttons and menu item here goes through their
	/// properties, which wires their `Click` handlers.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough()]private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
		this.cbTesting = new System.Windows.Forms.CheckBox();
		this.Label1 = new System.Windows.Forms.Label();
		this.Label2 = new System.Windows.Forms.Label();
		this.Label3 = new System.Windows.Forms.Label();
		this.Label4 = new System.Windows.Forms.Label();
		this.imgSignal = new System.Windows.Forms.PictureBox();
		this.btnExit = new System.Windows.Forms.Button();
		this.btnReset = new System.Windows.Forms.Button();
		this.btnPost = new System.Windows.Forms.Button();
		this.tbLoad = new System.Windows.Forms.TextBox();
		this.tbLine = new System.Windows.Forms.TextBox();
		this.tbSerial = new System.Windows.Forms.TextBox();
		this.tbIC = new System.Windows.Forms.TextBox();
		this.cMenuForm = new System.Windows.Forms.ContextMenu();
		this.cMenuScanEntry = new System.Windows.Forms.MenuItem();
		this.Label5 = new System.Windows.Forms.Label();
		this.tbMsg = new System.Windows.Forms.TextBox();
		this.Label6 = new System.Windows.Forms.Label();
		this.Panel1 = new System.Windows.Forms.Panel();
		this.rbCTAlu = new System.Windows.Forms.RadioButton();
		this.rbCTCop = new System.Windows.Forms.RadioButton();
		this.rbCTMix = new System.Windows.Forms.RadioButton();
		this.rbCTUnk = new System.Windows.Forms.RadioButton();
		((System.ComponentModel.ISupportInitialize) this.imgSignal).BeginInit();
		this.Panel1.SuspendLayout();
		this.SuspendLayout();
		this.cbTesting.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(70, 4));
		this.cbTesting.Name = "cbTesting";
		this.cbTesting.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(156, 24));
		this.cbTesting.TabIndex = 15;
		this.cbTesting.Text = GlobalInfo.Translation.Translate("Hold for oil testing");
		this.Label1.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(7, 31));
		this.Label1.Name = "Label1";
		this.Label1.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(60, 17));
		this.Label1.TabIndex = 43;
		this.Label1.Text = GlobalInfo.Translation.Translate(R.gcLoad) + " #";
		this.Label2.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(7, 54));
		this.Label2.Name = "Label2";
		this.Label2.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(60, 17));
		this.Label2.TabIndex = 42;
		this.Label2.Text = GlobalInfo.Translation.Translate("Line") + " #";
		this.Label3.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(7, 77));
		this.Label3.Name = "Label3";
		this.Label3.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(60, 17));
		this.Label3.TabIndex = 41;
		this.Label3.Text = GlobalInfo.Translation.Translate(R.gcSerial) + " #";
		this.Label4.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(7, 100));
		this.Label4.Name = "Label4";
		this.Label4.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(60, 17));
		this.Label4.TabIndex = 40;
		this.Label4.Text = GlobalInfo.Translation.Translate(R.gcIC) + " #";
		this.imgSignal.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(222, 241));
		this.imgSignal.Name = "imgSignal";
		this.imgSignal.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(16, 16));
		this.imgSignal.TabIndex = 39;
		this.imgSignal.TabStop = false;
		this.btnExit.BackColor = System.Drawing.SystemColors.ButtonFace;
		this.btnExit.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.btnExit.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(145, 232));
		this.btnExit.Name = "btnExit";
		this.btnExit.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(58, 23));
		this.btnExit.TabIndex = 26;
		this.btnExit.Text = GlobalInfo.Translation.Translate(R.gcExit);
		this.btnExit.UseVisualStyleBackColor = false;
		this.btnReset.BackColor = System.Drawing.SystemColors.ButtonFace;
		this.btnReset.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(75, 232));
		this.btnReset.Name = "btnReset";
		this.btnReset.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(58, 23));
		this.btnReset.TabIndex = 25;
		this.btnReset.Text = GlobalInfo.Translation.Translate(R.gcReset);
		this.btnReset.UseVisualStyleBackColor = false;
		this.btnPost.BackColor = System.Drawing.SystemColors.ButtonFace;
		this.btnPost.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(4, 232));
		this.btnPost.Name = "btnPost";
		this.btnPost.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(59, 23));
		this.btnPost.TabIndex = 24;
		this.btnPost.Text = GlobalInfo.Translation.Translate(R.gcPost);
		this.btnPost.UseVisualStyleBackColor = false;
		this.tbLoad.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(69, 28));
		this.tbLoad.Name = "tbLoad";
		this.tbLoad.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(126, 20));
		this.tbLoad.TabIndex = 28;
		this.tbLine.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(69, 51));
		this.tbLine.Name = "tbLine";
		this.tbLine.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(126, 20));
		this.tbLine.TabIndex = 29;
		this.tbSerial.BackColor = GlobalInfo.gblInfoColor;
		this.tbSerial.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(69, 74));
		this.tbSerial.Name = "tbSerial";
		this.tbSerial.ReadOnly = true;
		this.tbSerial.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(126, 20));
		this.tbSerial.TabIndex = 30;
		this.tbIC.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(69, 97));
		this.tbIC.Name = "tbIC";
		this.tbIC.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(126, 20));
		this.tbIC.TabIndex = 31;
		this.cMenuForm.MenuItems.Add(this.cMenuScanEntry);
		this.cMenuScanEntry.Index = 0;
		this.cMenuScanEntry.Text = GlobalInfo.Translation.Translate(R.gcScanEntry);
		this.Label5.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(4, 147));
		this.Label5.Name = "Label5";
		this.Label5.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(101, 20));
		this.Label5.TabIndex = 38;
		this.Label5.Text = GlobalInfo.Translation.Translate("Last Message");
		this.tbMsg.BackColor = GlobalInfo.gblInfoColor;
		this.tbMsg.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(3, 165));
		this.tbMsg.Multiline = true;
		this.tbMsg.Name = "tbMsg";
		this.tbMsg.ReadOnly = true;
		this.tbMsg.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(233, 61));
		this.tbMsg.TabIndex = 37;
		this.Label6.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(7, 123));
		this.Label6.Name = "Label6";
		this.Label6.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(60, 17));
		this.Label6.TabIndex = 45;
		this.Label6.Text = GlobalInfo.Translation.Translate("Coil Type") + " :";
		this.Panel1.Controls.Add(this.rbCTUnk);
		this.Panel1.Controls.Add(this.rbCTMix);
		this.Panel1.Controls.Add(this.rbCTCop);
		this.Panel1.Controls.Add(this.rbCTAlu);
		this.Panel1.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(65, 120));
		this.Panel1.Name = "Panel1";
		this.Panel1.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(168, 25));
		this.Panel1.TabIndex = 46;
		this.rbCTAlu.AutoSize = true;
		this.rbCTAlu.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(3, 3));
		this.rbCTAlu.Name = "rbCTAlu";
		this.rbCTAlu.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(40, 17));
		this.rbCTAlu.TabIndex = 0;
		this.rbCTAlu.TabStop = true;
		this.rbCTAlu.Text = GlobalInfo.Translation.Translate("Alu");
		this.rbCTAlu.UseVisualStyleBackColor = true;
		this.rbCTCop.AutoSize = true;
		this.rbCTCop.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(42, 3));
		this.rbCTCop.Name = "rbCTCop";
		this.rbCTCop.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(44, 17));
		this.rbCTCop.TabIndex = 1;
		this.rbCTCop.TabStop = true;
		this.rbCTCop.Text = GlobalInfo.Translation.Translate("Cop");
		this.rbCTCop.UseVisualStyleBackColor = true;
		this.rbCTMix.AutoSize = true;
		this.rbCTMix.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(84, 3));
		this.rbCTMix.Name = "rbCTMix";
		this.rbCTMix.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(41, 17));
		this.rbCTMix.TabIndex = 2;
		this.rbCTMix.TabStop = true;
		this.rbCTMix.Text = GlobalInfo.Translation.Translate("Mix");
		this.rbCTMix.UseVisualStyleBackColor = true;
		this.rbCTUnk.AutoSize = true;
		this.rbCTUnk.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(125, 3));
		this.rbCTUnk.Name = "rbCTUnk";
		this.rbCTUnk.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(45, 17));
		this.rbCTUnk.TabIndex = 3;
		this.rbCTUnk.TabStop = true;
		this.rbCTUnk.Text = GlobalInfo.Translation.Translate("Unk");
		this.rbCTUnk.UseVisualStyleBackColor = true;
		this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.AutoScroll = true;
		this.BackColor = System.Drawing.SystemColors.Window;
		this.ClientSize = new System.Drawing.Size(240, 268);
		this.ContextMenu = this.cMenuForm;
		this.Controls.Add(this.Panel1);
		this.Controls.Add(this.Label6);
		this.Controls.Add(this.tbMsg);
		this.Controls.Add(this.Label5);
		this.Controls.Add(this.tbIC);
		this.Controls.Add(this.tbSerial);
		this.Controls.Add(this.tbLine);
		this.Controls.Add(this.tbLoad);
		this.Controls.Add(this.imgSignal);
		this.Controls.Add(this.btnExit);
		this.Controls.Add(this.btnReset);
		this.Controls.Add(this.btnPost);
		this.Controls.Add(this.Label4);
		this.Controls.Add(this.Label3);
		this.Controls.Add(this.Label2);
		this.Controls.Add(this.Label1);
		this.Controls.Add(this.cbTesting);
		this.Menu = this.mainMenu1;
		this.Name = "ltmAssignIC";
		this.Text = GlobalInfo.Translation.Translate("LTM Assign IC");
		((System.ComponentModel.ISupportInitialize) this.imgSignal).EndInit();
		this.Panel1.ResumeLayout(false);
		this.Panel1.PerformLayout();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

#endregion
	}

}
