/*
 * Builds and runs the employee login dialog: the constructor adds only the header label, and the
 * Load handler creates the field chain, the employee box, an optional password box and the Login
 * and Exit buttons. Enter keys, button clicks, scans and chain codes all end in CheckUser, which
 * calls VerifyUser and, on success, clears the boxes, hides the form and closes it with
 * DialogResult.OK. VerifyUser tries the hash cached in GlobalInfo.Info first and queries the
 * remote service only when that misses, then stores the returned details back into GlobalInfo.Info
 * for later forms. The bActive flag, set in Activated and cleared in Deactivate, gates chain codes
 * and resizing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelbeNo.myControls;
using System.Collections.Generic;

namespace SelbeNo
{
	/// <summary>
	/// Login form built on DirectForm for eProgram.eUniversal; most of its controls are created on
	/// first Load rather than in the constructor.
	/// </summary>
	internal class clsFrmEmployee : DirectForm
	{

		#region Windows Form Designer generated code
		/// <summary>
		/// True unless the EmployeePwdReqd setting says no, read in Load; when false no password
		/// box is created and tbPassword stays null, which is why most uses of tbPassword below
		/// check for null.
		/// </summary>
		private bool bPassword = true;
		/// <summary>
		/// empEntered and pasEntered record which fields have received input since the last
		/// activation; ProcessInput submits once the employee is in and either the password is in
		/// or none is required, and Activated resets both.
		/// </summary>
		private bool empEntered;
		private bool pasEntered;
		/// <summary>
		/// Tracks which box last had focus so unprefixed scans go into it; CurrentField starts as
		/// Employee, the enum's zero value, and NoField is never assigned here.
		/// </summary>
		private enum eCurrentField
		{
			Employee,
			Password,
			NoField
		}
		private eCurrentField CurrentField;

		internal Label lblHeader;
		private myTextbox withEventsField_tbEmployee;
		/// <summary>
		/// Setting the property moves the KeyPress and GotFocus handlers from the old box to the
		/// new one, so assigning the chain's new text box in Load is what hooks up Enter handling
		/// and focus tracking.
		/// </summary>
		private myTextbox tbEmployee
		{
			get { return withEventsField_tbEmployee; }
			set
			{
				if (withEventsField_tbEmployee != null)
				{
					withEventsField_tbEmployee.KeyPress -= txtEmployee_KeyPress;
					withEventsField_tbEmployee.GotFocus -= txtEmployee_GotFocus;
				}
				withEventsField_tbEmployee = value;
				if (withEventsField_tbEmployee != null)
				{
					withEventsField_tbEmployee.KeyPress += txtEmployee_KeyPress;
					withEventsField_tbEmployee.GotFocus += txtEmployee_GotFocus;
				}
			}
		}
		private myTextbox withEventsField_tbPassword;
		private myTextbox tbPassword
		{
			get { return withEventsField_tbPassword; }
			set
			{
				if (withEventsField_tbPassword != null)
				{
					withEventsField_tbPassword.KeyPress -= tbPassword_KeyPress;
					withEventsField_tbPassword.GotFocus -= txtPassword_GotFocus;
				}
				withEventsField_tbPassword = value;
				if (withEventsField_tbPassword != null)
				{
					withEventsField_tbPassword.KeyPress += tbPassword_KeyPress;
					withEventsField_tbPassword.GotFocus += txtPassword_GotFocus;
				}
			}
		}
		private Button withEventsField_btnlogin;
		private Button btnlogin
		{
			get { return withEventsField_btnlogin; }
			set
			{
				if (withEventsField_btnlogin != null)
				{
					withEventsField_btnlogin.Click -= btnLogin_Click;
				}
				withEventsField_btnlogin = value;
				if (withEventsField_btnlogin != null)
				{
					withEventsField_btnlogin.Click += btnLogin_Click;
				}
			}
		}
		private Button withEventsField_btnExit;
		private Button btnExit
		{
			get { return withEventsField_btnExit; }
			set
			{
				if (withEventsField_btnExit != null)
				{
					withEventsField_btnExit.Click -= btnExit_Click;
				}
				withEventsField_btnExit = value;
				if (withEventsField_btnExit != null)
				{
					withEventsField_btnExit.Click += btnExit_Click;
				}
			}
		}
		internal Label lbltitle;
		internal Label lblSyspro;
		internal Label lblReleased;
		internal Label lblDate;
		internal Label lblCopyright;
		internal Label lblVelnovia;
		#endregion

		#region SetupForm
		/// <summary>
		/// Runs from Load and on every resize: centers the header, sizes the chain's main panel to
		/// sit below it and to be as wide as the employee box's right edge plus four border widths,
		/// then hides the chain's button panel; layout is suspended so these moves apply together.
		/// </summary>
		internal override void SetupForm()
		{
			//Called when size is changed
			Window.Center(lblHeader);

			SuspendLayout();

			cChain.SetupForm(GlobalInfo.gblProgram, (cChain.PanelBtns.Height * 5), (lblHeader.Top + lblHeader.Height + GlobalInfo.HeightBorder * 5));
			cChain.MainPanel.Width = tbEmployee.Left + tbEmployee.Width + GlobalInfo.WidthBorder * 4;
			Window.Center(cChain.MainPanel);
			cChain.PanelBtns.Visible = false;

			if (lblVelnovia != null)
			{
				Window.Bottom(lblVelnovia);
				Window.PlaceAbove(lblCopyright, lblVelnovia);
			}

			ResumeLayout();
		}
		#endregion

		/// <summary>
		/// The base posting path is declined by returning false; login goes through CheckUser
		/// instead.
		/// </summary>
		public override bool PerformPost()
		{
			return false;
		}

		#region LogIn
		private delegate void CallPost();
		/// <summary>
		/// Used by the Login button, the Enter keys and queued chain requests; it clears the
		/// waiting indicator afterwards whether verification succeeded or not.
		/// </summary>
		private void LogIn()
		{
			CheckUser(true);
			Window.Waiting(false);
		}
		private void CheckUser()
		{
			CheckUser(false);
		}
		/// <summary>
		/// On success both boxes are cleared and the employee box refocused before hiding, so the
		/// form is clean if shown again; on failure VerifyUser has already shown the message and
		/// focus returns to the employee box.
		/// </summary>
		private void CheckUser(bool Login)
		{
			if (VerifyUser(Login))
			{
				tbEmployee.Clear();
				if (tbPassword != null)
				{
					tbPassword.Clear();
				}
				tbEmployee.Focus();
				Visible = false;
				DialogResult = System.Windows.Forms.DialogResult.OK;
				Close();
			}
			else
			{
				tbEmployee.Focus();
			}
		}
		/// <summary>
		/// A blank employee code fails at once. In Request mode the code is accepted without any
		/// check and every cached employee detail is blanked. Otherwise the cached hash is tried
		/// first and the remote lookup only when it misses; both paths end with
		/// CheckForEmployeeOperator.
		/// </summary>
		private bool VerifyUser(bool Login)
		{
			string EmpStr = tbEmployee.Text.Trim();
			if (string.IsNullOrEmpty(EmpStr))
			{
				Window.mBox("Employee Code Required", "Employee Login");
				return false;
			}

			// Without a password box the password is the empty string, which is still hashed
			// together with the code.
			string PassStr = string.Empty;
			if (tbPassword != null)
			{
				PassStr = tbPassword.Text.Trim();
			}

			if (GlobalInfo.Info.EmployeeCheck == gclsInfo.eEmployeeCheck.Request)
			{
				GlobalInfo.Info.Employee = EmpStr;
				GlobalInfo.Info.EmployeeName = string.Empty;
				GlobalInfo.Info.EmployeeHash = string.Empty;
				GlobalInfo.Info.EmployeeModules = string.Empty;
				GlobalInfo.Info.EmployeeOperator = string.Empty;
				GlobalInfo.Info.EmployeePassword = string.Empty;
				return true;
			}

			if (!MatchLocal(EmpStr, PassStr))
			{
				if (!RetrieveEmployee(EmpStr, PassStr))
				{
					return false;
				}
			}

			GlobalInfo.Info.CheckForEmployeeOperator();

			return true;
		}
		/// <summary>
		/// Matches only when the cached employee equals the typed code as typed or upper-cased, and
		/// the cached hash equals the hash of one of seven case combinations; code ab with password
		/// Xy is tried as ab/Xy, AB/XY, AB/Xy, ab/XY, ab/xy, ab/Xy and ab/xy. EmployeeAlwaysVerify
		/// set to yes skips this, so every login goes to the remote lookup.
		/// </summary>
		private bool MatchLocal(string User, string Password)
		{
			if (bAlwaysVerify)
				return false;

			if ((GlobalInfo.Info.Employee != User) && (GlobalInfo.Info.Employee != User.ToUpper()))
			{
				return false;
			}

			if ((GlobalInfo.Info.EmployeeHash == GlobalInfo.Info.CreateHashCode(User, Password)))
			{
				return true;
			}
			if ((GlobalInfo.Info.EmployeeHash == GlobalInfo.Info.CreateHashCode(User.ToUpper(), Password.ToUpper())))
			{
				return true;
			}
			if ((GlobalInfo.Info.EmployeeHash == GlobalInfo.Info.CreateHashCode(User.ToUpper(), Password)))
			{
				return true;
			}
			if ((GlobalInfo.Info.EmployeeHash == GlobalInfo.Info.CreateHashCode(User, Password.ToUpper())))
			{
				return true;
			}
			if ((GlobalInfo.Info.EmployeeHash == GlobalInfo.Info.CreateHashCode(User, Password.ToLower())))
			{
				return true;
			}
			if ((GlobalInfo.Info.EmployeeHash == GlobalInfo.Info.CreateHashCode(User.ToLower(), Password)))
			{
				return true;
			}
			if ((GlobalInfo.Info.EmployeeHash == GlobalInfo.Info.CreateHashCode(User.ToLower(), Password.ToLower())))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Sends the code in an EmployeeCheck XML request, parses the EmployeeReturn reply and
		/// checks the password against the returned hash before copying the details into
		/// GlobalInfo.Info and saved settings.
		/// </summary>
		private bool RetrieveEmployee(string sEmployee, string sPassword)
		{
			string sReturn = null;
			string ErrorReturned = null;
			string TestString = null;

			GlobalInfo.gblMessage.ShowMessage("Checking Employee");

			// The connection is initialized before each query, and the progress message is hidden
			// whatever the reply.
			GlobalInfo.Info.InitializeSyspro();

			gclsXML Data = new gclsXML("EmployeeCheck");
			Data.AddTag("Employee", sEmployee);
			Data.Close();
			sReturn = GlobalInfo.SYSPRO.TryQuery("EDISCE", Data.XMLString);

			GlobalInfo.gblMessage.HideMessage();

			// A null or empty reply is reported as a communication failure, separately from a
			// reply that carries an error.
			if (string.IsNullOrEmpty(sReturn))
			{
				Window.mBoxCommError("Unable to validate employee", "Employee Login");
				return false;
			}

			System.Xml.XmlDocument XmlDoc = new System.Xml.XmlDocument();
			// With XmlResolver set to null, loading the reply does not resolve external entities
			// or DTDs.
			XmlDoc.XmlResolver = null;
			try
			{
				XmlDoc.Load(new System.IO.StringReader(sReturn));
			}
			catch
			{
				Window.mBoxError("Invalid XML", "Employee Login");
				return false;
			}

			// ErrorReturned starts as a generic message and is cleared only when a top-level
			// EmployeeReturn element is found, so a well-formed reply without it still fails; an
			// Error child inside it sets the message shown.
			ErrorReturned = "Invalid Information Returned";
			TestString = null;
			string EmployeeReturned = string.Empty;
			string NameReturned = string.Empty;
			string HashReturned = string.Empty;
			string ModulesReturned = string.Empty;
			string LanguageReturned = string.Empty;
			string OperatorReturned = string.Empty;
			string EmpPassword = string.Empty;
			string ScaleReturned = string.Empty;
			string LevelReturned = string.Empty;
			string ReceivingBin = string.Empty;
			string ShippingBin = string.Empty;

			System.Xml.XmlNode xNode = null;
			foreach (System.Xml.XmlNode currentParseNode in XmlDoc.ChildNodes)
			{
				xNode = currentParseNode;
				if (xNode.Name == "EmployeeReturn")
				{
					ErrorReturned = string.Empty;
					foreach (System.Xml.XmlNode currentParseNode1 in xNode.ChildNodes)
					{
						TestString = currentParseNode1.InnerText;
						// Unknown child names are ignored and a repeated name keeps its last
						// value; Password arrives hex-encoded and is converted with HexToAscii.
						switch (currentParseNode1.Name)
						{
							case "Employee":
								EmployeeReturned = TestString;
								break;
							case "Error":
								ErrorReturned = TestString;
								break;
							case "Name":
								NameReturned = TestString;
								break;
							case "Hash":
								HashReturned = TestString;
								break;
							case "Modules":
								ModulesReturned = TestString;
								break;
							case "Language":
								LanguageReturned = TestString;
								break;
							case "Operator":
								OperatorReturned = TestString;
								break;
							case "Password":
								EmpPassword = GlobalInfo.Info.HexToAscii(TestString);
								break;
							case "Scale":
								ScaleReturned = TestString;
								break;
							case "Level":
								LevelReturned = TestString;
								break;
							case "ReceivingBin":
								ReceivingBin = TestString;
								break;
							case "ShippingBin":
								ShippingBin = TestString;
								break;
						}
					}
				}
			}

			// The password is accepted when the returned hash equals the hash of the returned
			// employee code with the password as typed or upper-cased; the returned code, not the
			// typed one, is hashed.
			if (string.IsNullOrEmpty(ErrorReturned))
			{
				if (GlobalInfo.Info.CreateHashCode(EmployeeReturned, sPassword) != HashReturned)
				{
					if (GlobalInfo.Info.CreateHashCode(EmployeeReturned, sPassword.ToUpper()) != HashReturned)
					{
						ErrorReturned = "Employee password incorrect";
					}
				}
			}

			if (!string.IsNullOrEmpty(ErrorReturned))
			{
				Window.mBoxError(ErrorReturned, "Employee Login");
				return false;
			}

			// Overwrites the cached employee, so a later login with the same code can pass
			// MatchLocal without a query. Language, scale and level are saved per program and the
			// two bins under the Bin section.
			GlobalInfo.Info.Employee = EmployeeReturned;
			GlobalInfo.Info.EmployeeName = NameReturned;
			GlobalInfo.Info.EmployeeHash = HashReturned;
			GlobalInfo.Info.EmployeeModules = ModulesReturned;
			GlobalInfo.Info.EmployeeOperator = OperatorReturned;
			GlobalInfo.Info.EmployeePassword = EmpPassword;
			GlobalInfo.Translation.EmployeeLanguage = LanguageReturned;
			GlobalInfo.Info.SaveInfo("EmployeeLanguage", EProgram, LanguageReturned);
			GlobalInfo.Info.SaveInfo("EmployeeScale", EProgram, ScaleReturned);
			GlobalInfo.Info.SaveInfo("EmployeeLevel", EProgram, LevelReturned);
			GlobalInfo.Info.SaveInfoWithSub("Bin", "Receiving", ReceivingBin, true);
			GlobalInfo.Info.SaveInfoWithSub("Bin", "Shipping", ShippingBin, true);
			return true;
		}
		#endregion

		/// <summary>
		/// Puts a value in the named box and moves focus on: an employee value moves to the
		/// password box, or to Login when there is none; a password value moves to Login even when
		/// there is no password box. NoField changes nothing.
		/// </summary>
		private void UpdateFromScan(eCurrentField UpdateField, string UpdateString)
		{
			switch (UpdateField)
			{
				case eCurrentField.Employee:
					tbEmployee.Text = UpdateString;
					if (tbPassword != null)
					{
						tbPassword.Focus();
					}
					else
					{
						btnlogin.Focus();
					}
					break;
				case eCurrentField.Password:
					if (tbPassword != null)
					{
						tbPassword.Text = UpdateString;
					}
					btnlogin.Focus();
					break;
			}
		}

		#region ProcessInput
		/// <summary>
		/// Blank input is ignored. ParseScan splits prefixed data, where keys E, P and V fill the
		/// employee box, fill the password box and request submission; with no keys the whole
		/// trimmed string goes to the focused field. A scan carrying E and P logs in at once, while
		/// a plain scan into the employee box logs in only if no password is required or a password
		/// was already entered.
		/// </summary>
		internal override void ProcessInput(string ScanString)
		{
			//user input
			if ((ScanString.Trim().Length == 0))
			{
				return;
			}
			bool PostNow = false;

			Dictionary<string, string> FormList = gmdlScan.ParseScan(ScanString.Trim());
			if (FormList.Count > 0)
			{
				if (FormList.ContainsKey("E"))
				{
					UpdateFromScan(eCurrentField.Employee, FormList["E"].ToString());
					empEntered = true;
				}
				if (FormList.ContainsKey("P"))
				{
					UpdateFromScan(eCurrentField.Password, FormList["P"].ToString());
					pasEntered = true;
				}
				if (FormList.ContainsKey("V"))
				{
					PostNow = true;
				}
			}
			else
			{
				switch (CurrentField)
				{
					case eCurrentField.Employee:
						empEntered = true;
						break;
					case eCurrentField.Password:
						pasEntered = true;
						break;
				}
				UpdateFromScan(CurrentField, ScanString.Trim());
			}
			if (PostNow || (empEntered && (pasEntered || !bPassword)))
			{
				CheckUser();
			}
		}
		#endregion

		#region Send Data

		private void DoPost()
		{
			LogIn();
		}

		#region CheckCode
		/// <summary>
		/// Handler for the chain's DirectCode event; while the form is inactive it returns leaving
		/// Valid and Collect as passed. E and P fill their box and force focus onto it, V queues
		/// DoPost with BeginInvoke so login runs after the current event finishes, and any other
		/// code is marked invalid. Collect is cleared for every code that reaches the switch.
		/// </summary>
		private void CheckCode(string Code, string Info, ref bool Valid, ref bool Collect)
		{
			//called from ControlChain when code detected
			//Code is the code detected
			//Info is the info portion
			//Valid should be set to false if the code cannot be handled

			if (!bActive)
				return;

			Valid = true;

			switch (Code.ToUpper())
			{
				case "E":
					tbEmployee.Text = Info;
					cChain.ForceFocus(tbEmployee);
					break;
				case "P":
					if (tbPassword != null)
					{
						tbPassword.Text = Info;
						cChain.ForceFocus(tbPassword);
					}
					break;
				case "V":
					//POST
					CallPost PostEntry = new CallPost(DoPost);
					BeginInvoke(PostEntry);
					break;
				default:
					Valid = false;
					break;
			}

			Collect = false;

		}
		#endregion
		#endregion

		#region btnLogin_Click
		private void btnLogin_Click(System.Object sender, System.EventArgs e)
		{
			LogIn();
		}
		#endregion
		#region btnExit_Click
		/// <summary>
		/// Exit closes with Cancel so the caller can tell it apart from a successful login.
		/// </summary>
		private void btnExit_Click(System.Object sender, System.EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Close();
		}
		#endregion

		#region txtEmployee_GotFocus
		/// <summary>
		/// The focus handlers keep CurrentField in step with the box the user is in, for unprefixed
		/// scans in ProcessInput.
		/// </summary>
		private void txtEmployee_GotFocus(System.Object sender, System.EventArgs e)
		{
			CurrentField = eCurrentField.Employee;
		}
		#endregion
		#region txtPassword_GotFocus
		private void txtPassword_GotFocus(System.Object sender, System.EventArgs e)
		{
			CurrentField = eCurrentField.Password;
		}
		#endregion

		#region txtEmployee_KeyPress
		private void txtEmployee_KeyPress(System.Object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Enter or newline is swallowed; in the employee box it moves to the password box when
			// a password is required, otherwise it logs in straight away.
			if ((e.KeyChar == '\r') || (e.KeyChar == '\n'))
			{
				e.Handled = true;
				if (bPassword)
				{
					tbPassword.Focus();
				}
				else
				{
					LogIn();
				}
			}
		}
		#endregion
		#region tbPassword_KeyPress
		private void tbPassword_KeyPress(System.Object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if ((e.KeyChar == '\r') || (e.KeyChar == '\n'))
			{
				e.Handled = true;
				LogIn();
			}
		}
		#endregion

		#region frmEmployee_Activated
		/// <summary>
		/// On every activation the module list and all other forms are cleared and the network icon
		/// and message control are reclaimed. If this form is already current it only marks itself
		/// active; otherwise it clears the boxes and entry flags, sets focus, records itself as
		/// current and queues a resize. With scan-only login while scanning is on, both boxes are
		/// disabled and focus goes to Login, so values can arrive only through scans.
		/// </summary>
		private void frmEmployee_Activated(object sender, EventArgs e)
		{
			//If closing then exit
			if (gmdlMain.Exiting)
				return;

			if (GlobalInfo.Info != null)
				GlobalInfo.Info.ClearModuleList();

			SelbeNo.My.MyProject.MyForms.ClearAllForms();

			NetworkStatus.Image = imgSignal;
			GlobalInfo.gblMessage.Msg = msg;

			if (gmdlMain.CurrentForm == Name)
			{
				bActive = true;
				return;
			}

			try
			{
				tbEmployee.Clear();
				if (tbPassword != null)
				{
					tbPassword.Clear();
				}
			}
			catch { }

			empEntered = false;
			pasEntered = false;
			if (GlobalInfo.Info.EmployeeScanOnly && Scanning.Status)
			{
				tbEmployee.Enabled = false;
				if (tbPassword != null)
				{
					tbPassword.Enabled = false;
				}
				btnlogin.Focus();
			}
			else
			{
				try
				{
					cChain.SetFirstFocus();
				}
				catch { }
			}
			gmdlMain.CurrentForm = Name;
			gmdlMain.ReturnForm = this;
			bActive = true;

			try
			{
				var resizeEntry = new CallResizeList(ResizeForm);
				BeginInvoke(resizeEntry);
			}
			catch { }
		}
		#endregion
		#region frmEmployee_Deactivate
		/// <summary>
		/// Drops the network icon and clears bActive, which stops CheckCode and resizing from
		/// acting while another form is in front.
		/// </summary>
		private void frmEmployee_Deactivate(object sender, EventArgs e)
		{
			//If closing then exit
			if (gmdlMain.Exiting)
				return;

			//frmEmployee lost focus
			NetworkStatus.Image = null;
			bActive = false;
		}
		#endregion

		#region frmEmployeeLoad
		/// <summary>
		/// Read from EmployeeAlwaysVerify in Load; when true MatchLocal is skipped.
		/// </summary>
		private bool bAlwaysVerify = false;

		/// <summary>
		/// Only the header label is created here; the rest is built in Load. ControlBox is off and
		/// DialogResult starts as None before Start is called with the form and system names.
		/// </summary>
		public clsFrmEmployee() : base(gclsInfo.eProgram.eUniversal)
		{
			VisibleChanged += frm_VisibleChanged;
			ResizeEnd += frm_ResizeEnd;
			this.Resize += frm_Resize;
			Load += frmEmployee_Load;
			Activated += frmEmployee_Activated;
			Deactivate += frmEmployee_Deactivate;
			int iTop = 0;

			lblHeader = new Label();
			lblHeader.Font = Scaling.Scaled(new Font("Tahoma", 9, FontStyle.Bold));
			// Positions and sizes are design values multiplied by gblDisplayFactor; with a width
			// factor of 1.5 the label sits at x 27 and is 328 wide after truncation.
			lblHeader.Location = new Point((int)(18f * GlobalInfo.gblDisplayFactor.Width), iTop + (int)(25f * GlobalInfo.gblDisplayFactor.Height));
			lblHeader.Name = "lblHeader";
			lblHeader.Size = new Size((int)(219f * GlobalInfo.gblDisplayFactor.Width), (int)(20f * GlobalInfo.gblDisplayFactor.Height));
			lblHeader.TabIndex = 6;
			lblHeader.Text = GlobalInfo.Translation.Translate("Please Login");
			lblHeader.TextAlign = ContentAlignment.TopCenter;
			Controls.Add(lblHeader);

			ControlBox = false;
			this.DialogResult = System.Windows.Forms.DialogResult.None;
			Start("Employee", GlobalInfo.gblSystemName);
		}
		#region Form Events
		/// <summary>
		/// Returns at once if the employee box already exists, so repeated Load events never
		/// rebuild the controls. The password and always-verify settings are read before the chain
		/// creates the boxes, since bPassword decides whether the password box exists at all.
		/// </summary>
		private void frmEmployee_Load(object sender, System.EventArgs e)
		{
			//Occurs when Form is loaded
			if ((tbEmployee != null))
			{
				return;
			}
			Window.GlobalFormSetup(this);
			GlobalInfo.Translation.TranslateForm(this);

			msg = new gcntlMsg();
			msg.Visible = false;
			this.Controls.Add(msg);
			msg.Setup();

			bPassword = GlobalInfo.Info.IsNotNo("EmployeePwdReqd");
			bAlwaysVerify = GlobalInfo.Info.IsYes("EmployeeAlwaysVerify");

			cChain = new ControlChain(this);
			//<<<STARTMODIFY: Scanner>>>
			cChain.IgnoreScanPrefix = true;
			cChain.IgnoreCodeE = true;
			cChain.IgnoreCodeP = true;
			//<<<ENDMODIFY: Scanner>>>
			this.Controls.Add(cChain.CreateMainPanel());
			tbEmployee = cChain.CreateTB(eFieldType.Other, "Employee", "Employee", 100);
			if (bPassword)
			{
				tbPassword = cChain.CreateTB(eFieldType.Other, "Password", "Password", 100);
				tbPassword.PasswordChar = '*';
			}
			btnlogin = cChain.CreateBTN("Login", "Login");
			btnExit = cChain.CreateBTN("Exit", "Exit");
			Controls.Add(cChain.AddButtons(false, false, false, false));
			SetupForm();
			gmdlMenus.AddServices(this);
			gmdlMenus.AddHelp(this);
			gmdlMenus.AddContextMenu(this);
			bMaximized = Window.Restore(this);

			// The DirectCode and Save handlers are attached last, after every control exists.
			cChain.DirectCode += CheckCode;
			cChain.Save += cChain_Save;

		}
		#endregion
		#endregion

		#region cChain_Save
		/// <summary>
		/// The chain's Save queues DoPost with BeginInvoke instead of calling it inline, so the
		/// login runs after the chain's event returns.
		/// </summary>
		private void cChain_Save()
		{
			CallPost PostEntry = new CallPost(DoPost);
			BeginInvoke(PostEntry);
		}
		#endregion


		#region cMenuScanEntry_Click
		/// <summary>
		/// Manual scan entry; the typed text goes through ProcessInput exactly like a scanner read.
		/// </summary>
		private void cMenuScanEntry_Click(System.Object sender, System.EventArgs e)
		{
			string ScanString = null;

			ScanString = SelbeNo.My.MyProject.Forms.InputForm.GetInput("Enter Scan");
			if ((ScanString.Length > 0))
			{
				ProcessInput(ScanString.Trim());
			}

		}
		#endregion

		#region frm_Resize
		/// <summary>
		/// Exceptions from resizing are swallowed so a layout failure does not interrupt the
		/// resize.
		/// </summary>
		private void frm_Resize(Object sender, System.EventArgs e)
		{
			try
			{
				ResizeForm();
			}
			catch { }
		}
		#endregion
		#region ResizeForm
		/// <summary>
		/// Skipped while inactive; otherwise saves the window state, updating bMaximized, reruns
		/// SetupForm and resizes the network icon.
		/// </summary>
		private void ResizeForm()
		{
			if (!bActive)
				return;

			Window.Save(this, ref bMaximized);

			SetupForm();
			NetworkStatus.Resize();
		}
		#endregion
		#region frm_ResizeEnd
		/// <summary>
		/// Saves the window state when the user finishes resizing, but only while the form is
		/// active.
		/// </summary>
		private void frm_ResizeEnd(object sender, EventArgs e)
		{
			if (!bActive)
				return;

			Window.Save(this);
		}
		#endregion
		#region frm_VisibleChanged
		/// <summary>
		/// Each time the form becomes visible the saved window state is restored and bMaximized
		/// refreshed.
		/// </summary>
		private void frm_VisibleChanged(object sender, EventArgs e)
		{
			if (Visible)
			{
				bMaximized = Window.Restore(this);
			}
		}
		#endregion
	}
}
