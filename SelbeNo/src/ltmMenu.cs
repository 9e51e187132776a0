/*
 * Main LTM form. Four buttons open the assign, unassign, load review and unit status dialogs
 * modally, and a menu item toggles a hidden panel for editing the web service URL. The panel's
 * Test button points this form's ltmCls at the typed URL and times a Hello call, while Save stores
 * the URL in the LTMServer setting. Control handlers are attached through property setters that
 * InitializeComponent assigns. The Load handler builds the message component and the ltmCls
 * instance these handlers use.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SelbeNo.My;

namespace SelbeNo
{

	public class ltmMenu : System.Windows.Forms.Form
	{

		//Form overrides dispose to clean up the component list.
		[System.Diagnostics.DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		#region Variables

		/// <summary>
		/// Created in the Load handler and used only by the Test button.
		/// </summary>
		private ltmCls LTM;

		/// <summary>
		/// Registered as the global message display in the Load handler, so the ShowMessage call in
		/// btnTest_Click appears on this form.
		/// </summary>
		private gcntlMsg msg;
		/// <summary>
		/// Keeps the Load setup from running twice if the Load event fires again.
		/// </summary>
		private bool frmLoaded;


		#endregion

		#region Constructor Routines
		public ltmMenu()
		{

			//This call is required by the Windows Form Designer.
			InitializeComponent();

			Load += ltmMenu_Load;


		}
		#endregion

		//Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		internal System.Windows.Forms.Button btnExit;
		/// <summary>
		/// Backing fields for the event-wired properties below. Assigning through those properties,
		/// as InitializeComponent does, is what attaches the Click and LostFocus handlers.
		/// </summary>
		private System.Windows.Forms.Button withEventsField_btnAssignIC;
		private System.Windows.Forms.Button withEventsField_btnDetachIC;
		private System.Windows.Forms.Button withEventsField_btnLoad;
		private System.Windows.Forms.Button withEventsField_btnUnit;
		internal System.Windows.Forms.MenuItem MenuItem1;
		private System.Windows.Forms.MenuItem withEventsField_MenuWS;
		private System.Windows.Forms.TextBox withEventsField_txtURL;
		internal System.Windows.Forms.Label LblURL;
		private System.Windows.Forms.Button withEventsField_btnTest;
		private System.Windows.Forms.Button withEventsField_btnSave;

		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.MenuItem1 = new System.Windows.Forms.MenuItem();
            this.MenuWS = new System.Windows.Forms.MenuItem();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnAssignIC = new System.Windows.Forms.Button();
            this.btnDetachIC = new System.Windows.Forms.Button();
            this.btnLoad = new System.Windows.Forms.Button();
            this.btnUnit = new System.Windows.Forms.Button();
            this.txtURL = new System.Windows.Forms.TextBox();
            this.LblURL = new System.Windows.Forms.Label();
            this.btnTest = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.MenuItem1});
            // 
            // MenuItem1
            // 
            this.MenuItem1.Index = 0;
            this.MenuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.MenuWS});
            this.MenuItem1.Text = GlobalInfo.Translation.Translate("Services");
            // 
            // MenuWS
            // 
            this.MenuWS.Index = 0;
            this.MenuWS.Text = GlobalInfo.Translation.Translate(R.gcShowwebservice);
            // 
            // btnExit
            // 
            this.btnExit.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnExit.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(71, 189));
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(92, 23));
            this.btnExit.TabIndex = 13;
            this.btnExit.Text = GlobalInfo.Translation.Translate(R.gcExit);
            this.btnExit.UseVisualStyleBackColor = false;
            // 
            // btnAssignIC
            // 
            this.btnAssignIC.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnAssignIC.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(51, 27));
            this.btnAssignIC.Name = "btnAssignIC";
            this.btnAssignIC.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(138, 25));
            this.btnAssignIC.TabIndex = 14;
            this.btnAssignIC.Text = GlobalInfo.Translation.Translate("Assign IC");
            this.btnAssignIC.UseVisualStyleBackColor = false;
            // 
            // btnDetachIC
            // 
            this.btnDetachIC.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnDetachIC.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(51, 66));
            this.btnDetachIC.Name = "btnDetachIC";
            this.btnDetachIC.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(138, 25));
            this.btnDetachIC.TabIndex = 15;
            this.btnDetachIC.Text = GlobalInfo.Translation.Translate("Unassign IC");
            this.btnDetachIC.UseVisualStyleBackColor = false;
            // 
            // btnLoad
            // 
            this.btnLoad.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnLoad.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(51, 105));
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(138, 25));
            this.btnLoad.TabIndex = 16;
            this.btnLoad.Text = GlobalInfo.Translation.Translate("Review Load Sheet");
            this.btnLoad.UseVisualStyleBackColor = false;
            // 
            // btnUnit
            // 
            this.btnUnit.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnUnit.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(51, 144));
            this.btnUnit.Name = "btnUnit";
            this.btnUnit.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(138, 25));
            this.btnUnit.TabIndex = 17;
            this.btnUnit.Text = GlobalInfo.Translation.Translate("Review Unit Status");
            this.btnUnit.UseVisualStyleBackColor = false;
            // 
            // txtURL
            // 
            this.txtURL.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(12, 235));
            this.txtURL.Name = "txtURL";
            this.txtURL.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(177, 20));
            this.txtURL.TabIndex = 19;
            // 
            // LblURL
            // 
            this.LblURL.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(3, 215));
            this.LblURL.Name = "LblURL";
            this.LblURL.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(145, 17));
            this.LblURL.TabIndex = 23;
            this.LblURL.Text = GlobalInfo.Translation.Translate("Webservice URL") + " : ";
            // 
            // btnTest
            // 
            this.btnTest.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnTest.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(195, 215));
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(42, 23));
            this.btnTest.TabIndex = 21;
            this.btnTest.Text = GlobalInfo.Translation.Translate("Test");
            this.btnTest.UseVisualStyleBackColor = false;
            // 
            // btnSave
            // 
            this.btnSave.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnSave.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(195, 242));
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = System.Drawing.Scaling.Scaled(new System.Drawing.Size(42, 23));
            this.btnSave.TabIndex = 22;
            this.btnSave.Text = GlobalInfo.Translation.Translate(R.gcSave);
            this.btnSave.UseVisualStyleBackColor = false;
            // 
            // ltmMenu
            // 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96.0f, 96.0f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(257, 285);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.txtURL);
            this.Controls.Add(this.LblURL);
            this.Controls.Add(this.btnUnit);
            this.Controls.Add(this.btnLoad);
            this.Controls.Add(this.btnDetachIC);
            this.Controls.Add(this.btnAssignIC);
            this.Controls.Add(this.btnExit);
            this.Menu = this.mainMenu1;
            this.Name = "ltmMenu";
            this.Text = GlobalInfo.Translation.Translate("LTM Menu");
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		/// <summary>
		/// Detaches the handler from the old button before attaching it to the new one, so
		/// replacing a control never leaves two subscriptions.
		/// </summary>
		internal System.Windows.Forms.Button btnAssignIC {
			get { return withEventsField_btnAssignIC; }
			set {
				if (withEventsField_btnAssignIC != null) {
					withEventsField_btnAssignIC.Click -= btnAssignIC_Click;
				}
				withEventsField_btnAssignIC = value;
				if (withEventsField_btnAssignIC != null) {
					withEventsField_btnAssignIC.Click += btnAssignIC_Click;
				}
			}
		}
		internal System.Windows.Forms.Button btnDetachIC {
			get { return withEventsField_btnDetachIC; }
			set {
				if (withEventsField_btnDetachIC != null) {
					withEventsField_btnDetachIC.Click -= btnDetachIC_Click;
				}
				withEventsField_btnDetachIC = value;
				if (withEventsField_btnDetachIC != null) {
					withEventsField_btnDetachIC.Click += btnDetachIC_Click;
				}
			}
		}
		internal System.Windows.Forms.Button btnLoad {
			get { return withEventsField_btnLoad; }
			set {
				if (withEventsField_btnLoad != null) {
					withEventsField_btnLoad.Click -= btnLoad_Click;
				}
				withEventsField_btnLoad = value;
				if (withEventsField_btnLoad != null) {
					withEventsField_btnLoad.Click += btnLoad_Click;
				}
			}
		}
		internal System.Windows.Forms.Button btnUnit {
			get { return withEventsField_btnUnit; }
			set {
				if (withEventsField_btnUnit != null) {
					withEventsField_btnUnit.Click -= btnUnit_Click;
				}
				withEventsField_btnUnit = value;
				if (withEventsField_btnUnit != null) {
					withEventsField_btnUnit.Click += btnUnit_Click;
				}
			}
		}
		internal System.Windows.Forms.MenuItem MenuWS {
			get { return withEventsField_MenuWS; }
			set {
				if (withEventsField_MenuWS != null) {
					withEventsField_MenuWS.Click -= MenuWS_Click;
				}
				withEventsField_MenuWS = value;
				if (withEventsField_MenuWS != null) {
					withEventsField_MenuWS.Click += MenuWS_Click;
				}
			}
		}
		/// <summary>
		/// Wires LostFocus rather than Click, so the URL is normalized whenever the user leaves the
		/// box.
		/// </summary>
		internal System.Windows.Forms.TextBox txtURL {
			get { return withEventsField_txtURL; }
			set {
				if (withEventsField_txtURL != null) {
					withEventsField_txtURL.LostFocus -= txtURL_LostFocus;
				}
				withEventsField_txtURL = value;
				if (withEventsField_txtURL != null) {
					withEventsField_txtURL.LostFocus += txtURL_LostFocus;
				}
			}
		}
		internal System.Windows.Forms.Button btnTest {
			get { return withEventsField_btnTest; }
			set {
				if (withEventsField_btnTest != null) {
					withEventsField_btnTest.Click -= btnTest_Click;
				}
				withEventsField_btnTest = value;
				if (withEventsField_btnTest != null) {
					withEventsField_btnTest.Click += btnTest_Click;
				}
			}
		}
		internal System.Windows.Forms.Button btnSave {
			get { return withEventsField_btnSave; }
			set {
				if (withEventsField_btnSave != null) {
					withEventsField_btnSave.Click -= btnSave_Click;
				}
				withEventsField_btnSave = value;
				if (withEventsField_btnSave != null) {
					withEventsField_btnSave.Click += btnSave_Click;
				}
			}
		}
		#endregion

		#region Control Events

		private void btnAssignIC_Click(System.Object sender, System.EventArgs e)
		{
			// Each button opens its dialog modally through the project's shared form instances.
			My.MyProject.Forms.ltmAssignIC.ShowDialog();
		}

		private void btnDetachIC_Click(System.Object sender, System.EventArgs e)
		{
			My.MyProject.Forms.ltmUnAssignIC.ShowDialog();
		}


		private void btnLoad_Click(System.Object sender, System.EventArgs e)
		{
			My.MyProject.Forms.ltmReviewLoad.ShowDialog();
		}


		private void btnUnit_Click(System.Object sender, System.EventArgs e)
		{
			My.MyProject.Forms.ltmUnitStatus.ShowDialog();
		}

		private void btnTest_Click(System.Object sender, System.EventArgs e)
		{
			// Server appends a trailing slash and the .asmx page to the typed URL; this changes
			// only this form's instance and saves nothing.
			LTM.Server = txtURL.Text;
			GlobalInfo.gblMessage.Message = "Checking Webservices";
			GlobalInfo.gblMessage.ShowMessage();
			// The interval brackets only the Hello call, so the elapsed time shown excludes the
			// message handling.
			gmdlMain.StartInterval();
			bool bHello = LTM.Hello();
			gmdlMain.StopInterval();
			string sMsg = null;
			if (bHello)
			{
				sMsg = "Connection to webservice Successful";
			}
			else
			{
				// On failure, the exception text kept in ErrorString is shown under the heading
				// line.
				sMsg = "Not Successful!" + GlobalInfo.CrLf + LTM.ErrorString;
			}
			GlobalInfo.gblMessage.HideMessage();
			Window.mBox(sMsg + GlobalInfo.CrLf + "Elapsed Time : " + gmdlMain.SpanInterval(), "Web Services Check");
		}


		private void frmActivated(System.Object sender, System.EventArgs e)
		{
			// Records this form as the current one, skipping the write when it already is.
			if (gmdlMain.CurrentForm == this.Name)
				return;
			gmdlMain.CurrentForm = this.Name;
		}

		private void ltmMenu_Load(System.Object sender, System.EventArgs e)
		{
			if (frmLoaded)
				return;
			frmLoaded = true;

			Window.GlobalFormSetup(this);

			//Set the message component up
			msg = new gcntlMsg();
			// The message control starts hidden; the global message calls show and hide it.
			msg.Visible = false;
			Controls.Add(msg);
			msg.Setup();
			GlobalInfo.gblMessage.Msg = msg;

			LTM = new ltmCls();
			// Shows the URL from the LTMServer setting or the built-in default, as normalized by
			// the Server setter.
			txtURL.Text = LTM.Server;
			// The URL panel starts hidden, matching the menu caption set below.
			LblURL.Hide();
			txtURL.Hide();
			btnTest.Hide();
			btnSave.Hide();

			MenuWS.Text = GlobalInfo.Translation.Translate(R.gcShowwebservice);
			Activated += frmActivated;
			// Called once directly, so the current form is recorded on load as well as on later
			// activations.
			frmActivated(sender, e);
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			// Saves the trimmed text, as normalized when the text box lost focus. It is only picked
			// up by new ltmCls instances.
			GlobalInfo.Info.SaveInfo("LTMServer",txtURL.Text.Trim());
		}


		private void MenuWS_Click(object sender, EventArgs e)
		{
			// The label's visibility stands for the state of the whole panel; all four controls
			// and the menu caption are flipped together.
			if (LblURL.Visible)
			{
				LblURL.Hide();
				txtURL.Hide();
				btnTest.Hide();
				btnSave.Hide();
				MenuWS.Text = GlobalInfo.Translation.Translate(R.gcShowwebservice);
			}
			else
			{
				LblURL.Show();
				txtURL.Show();
				btnTest.Show();
				btnSave.Show();
				MenuWS.Text = GlobalInfo.Translation.Translate("Hide webservice");
			}
		}




		private void txtURL_LostFocus(object sender, EventArgs e)
		{
			// The normalized result replaces what the user typed in the text box.
			txtURL.Text = CheckURL(txtURL.Text, string.Empty);
		}


		public string CheckURL(string UpdateString, string sDefault)
		{

			string sItem = UpdateString.Trim();

			if (sItem.Length > 0 && sItem.ToUpper().StartsWith("HTTP:") == false && sItem.ToUpper().StartsWith("HTTPS:") == false)
			{
				sItem = "http://" + sItem + "/" + (sDefault.Length > 0 ? sDefault + "/" : string.Empty);
			}

			return sItem;
		}

		#endregion

	}

}
