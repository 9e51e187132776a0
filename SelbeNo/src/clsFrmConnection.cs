/*
 * Edits and tests the settings used to reach SYSPRO: a server URL split into host, port and path
 * boxes, operator and company credentials, an embedded-licence flag and a WCF checkbox. Clear
 * loads the stored values from GlobalInfo.Info, and SetInfo splits a stored URL into the three
 * boxes. SetPathAndPort swaps the path and port defaults whenever the WCF box changes. FormURL
 * joins the boxes back into tmpURL, which both the Test button (ExtendedURLTest, then Test) and
 * Save (CheckInfo, then URLTest) rely on. Only Save writes the values back to GlobalInfo.Info;
 * Test only applies them to GlobalInfo.SYSPRO.
 */
using System;
using System.Windows.Forms;

namespace SelbeNo
{
  internal class clsFrmConnection: DirectForm
    {
        #region Constructors

        public clsFrmConnection() : base(gclsInfo.eProgram.eAdjustments)
        {
            Load += new EventHandler(frm_Load);
            Start("Connection", "SYSPRO Connection");
        }

        #endregion

        #region Public Methods and Operators

        internal override void Clear()
        {
            Clear(true);
        }

        /// <summary>
        /// Both overloads reload the form from the stored settings rather than blanking it. Port
        /// and path are emptied first, so a missing or unparsable stored URL leaves them blank for
        /// SetDefaultPath to fill.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            tbPort.Clear();
            tbPath.Clear();
            SetInfo(GlobalInfo.Info.WebServices);
            tbOperator.Text = GlobalInfo.Info.OperatorCode;
            tbPassword.Text = GlobalInfo.Info.OperatorPassword;
            tbCompany.Text = GlobalInfo.Info.Company;
            tbCompanyPassword.Text = GlobalInfo.Info.CompanyPassword;
            cbEmbedded.Checked = GlobalInfo.Info.EmbeddedLicense;
            // Changing Checked raises CheckedChanged, which runs SetPathAndPort, so path and port
            // may already be reset here before SetDefaultPath runs.
            cbVelnoviaWCF.Checked = GlobalInfo.Info.VelnoviaWCF;
            SetDefaultPath();
            tbHost.Focus();
        }

        /// <summary>
        /// Always returns false. Storing the settings goes through cChain_Save, and the post
        /// button, relabelled Test, goes through cChain_Post.
        /// </summary>
        public override bool PerformPost()
        {
            return false;
        }

        #endregion

        #region Methods

        private void cbVelnoviaWCF_CheckChanged(object sender, EventArgs e)
        {
            SetPathAndPort();
        }

        /// <summary>
        /// Handles codes raised by cChain.DirectCode. "WS" and "IP" carry a URL in Info that is
        /// split into the boxes. "E" and "WCF" tick their boxes, and "WCF" also resets path and
        /// port through CheckedChanged. "U", "UP", "C" and "CP" only move focus and leave Valid
        /// false, as does any unknown code.
        /// </summary>
        private void CheckCode(string Code, string Info, ref bool Valid, ref bool Collect)
        {
            Valid = false;

            #region switch Code

            switch (Code)
            {
                case "WS":
                case "IP":
                    SetInfo(Info);
                    Valid = true;
                    break;
                case "U":
                    tbOperator.Focus();
                    break;
                case "UP":
                    tbPassword.Focus();
                    break;
                case "C":
                    tbCompany.Focus();
                    break;
                case "CP":
                    tbCompanyPassword.Focus();
                    break;
                case "E":
                    cbEmbedded.Checked = true;
                    Valid = true;
                    break;
                case "WCF":
                    cbVelnoviaWCF.Checked = true;
                    Valid = true;
                    break;
            }

            #endregion
        }

        /// <summary>
        /// Returns the first problem found as a message, or an empty string when every check
        /// passes; Save treats any non-empty result as failure. The port is optional but must parse
        /// as an Int32 when given, and neither password is checked.
        /// </summary>
        private string CheckInfo()
        {
            if (tbHost.Text.Trim().Length == 0)
            {
                return "No host name entered";
            }

            if (tbPort.Text.Trim().Length > 0)
            {
                if (!GlobalInfo.TryParseInt32(tbPort.Text))
                {
                    return "Invalid port entered";
                }
            }

            if (tbPath.Text.Trim().Length == 0)
            {
                return "No path entered";
            }

            if (tbOperator.Text.Trim().Length == 0)
            {
                return "No operator entered";
            }

            if (tbCompany.Text.Trim().Length == 0)
            {
                return "No company entered";
            }

            // A version of 0, or 7 and above, allows company codes of up to four characters; any
            // other version allows only one. For example, "AB" passes under version 7 but fails
            // under version 6.
            if (GlobalInfo.Info.SYSPROVersion == 0 || GlobalInfo.Info.SYSPROVersion >= 7)
            {
                if (tbCompany.Text.Trim().Length > 4)
                {
                    return "Invalid company entered";
                }
            }
            else
            {
                if (tbCompany.Text.Trim().Length > 1)
                {
                    return "Invalid company entered";
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Used by Test. Besides parsing tmpURL as a Uri, it resolves the host by DNS. Any problem
        /// is shown in a message box and the method returns false.
        /// </summary>
        private bool ExtendedURLTest()
        {
            Uri u = null;

            try
            {
                u = new Uri(tmpURL);
            }
            catch (Exception e)
            {
                Window.mBoxError(e.Message, "Problem with URL");
                return false;
            }

            try
            {
                System.Net.IPHostEntry iph = System.Net.Dns.GetHostEntry(u.Host);
                if (iph.AddressList.GetLength(0) == 0)
                {
                    Window.mBoxError("Could not resolve host address", "Problem with URL");
                    return false;
                }

                System.Net.IPAddress ipa = iph.AddressList[0];
            }
            catch
            {
                // When the lookup throws, the URL is rejected only if DnsSafeHost differs from
                // Host, as with a bracketed IPv6 literal. For an ordinary host name the two match
                // and the method returns true.
                if (u.DnsSafeHost != u.Host)
                {
                    Window.mBoxError("Could not resolve host name", "Problem with URL");
                    return false;
                }
            }

            return true;
        }

        private void FormURL()
        {
            tmpURL = "http://" + tbHost.Text.Trim();
            if (tbPort.Text.Length > 0)
            {
                tmpURL = tmpURL + ":" + tbPort.Text.Trim();
            }

            tmpURL = tmpURL + @"/" + tbPath.Text.Trim() + @"/";
        }

        /// <summary>
        /// Builds the fields once StartLoad succeeds, then wires the save, direct-code and
        /// activation handlers. It calls frm_Activated once directly so the first activation is
        /// handled at once.
        /// </summary>
        private void frm_Load(object sender, EventArgs e)
        {
            if (!StartLoad())
            {
                return;
            }

            // Assigning through the property hooks CheckedChanged to SetPathAndPort.
            cbVelnoviaWCF = new CheckBox();

            // Host
            tbHost = cChain.CreateTB(eFieldType.Other, "Host", "Host :");
            tbHost.IgnoreCase = true;
            cChain.Current.IgnoreCaseOption = true;

            // Operator
            tbOperator = cChain.CreateTB(eFieldType.Other, "Operator", "Operator :");
            tbOperator.IgnoreCase = true;
            cChain.Current.IgnoreCaseOption = true;

            // Operator's Password
            tbPassword = cChain.CreateTB(eFieldType.Other, "Password", "Password :");
            tbPassword.IgnoreCase = true;
            tbPassword.PasswordChar = '*';
            cChain.Current.IgnoreCaseOption = true;

            // Company
            tbCompany = cChain.CreateTB(eFieldType.Other, "Company", "Company :", 50);
            tbCompany.IgnoreCase = true;
            cChain.Current.IgnoreCaseOption = true;

            // Company's Password
            tbCompanyPassword = cChain.CreateTB(eFieldType.Other, "CPassword", "Password :");
            tbCompanyPassword.IgnoreCase = true;
            tbCompanyPassword.PasswordChar = '*';
            cChain.Current.IgnoreCaseOption = true;

            // Port
            tbPort = cChain.CreateTB(eFieldType.Other, "Port", "Port :", 50);
            tbPort.IgnoreCase = true;
            cChain.Current.IgnoreCaseOption = true;

            // Path
            tbPath = new SelbeNo.myControls.myTextbox();
            tbPath.IgnoreCase = true;

            // Embedded
            cbEmbedded = cChain.CreateCB("Embedded", "Use runtime license");
            cChain.Current.IgnoreCaseOption = true;

            this.Controls.Add(cChain.AddButtons(true));

            // Test Button
            cChain.PostButton.Text = GlobalInfo.Translation.Translate("Test");

            // Add Menus
            gmdlMenus.AddHelp(this);
            gmdlMenus.AddContextMenu(this);

            // Setup this form
            SetupForm();

            // Setup signal strength picture
            imgSignal = NetworkStatus.CreateImage();
            this.Controls.Add(imgSignal);

            // Restore window to its former state
            bMaximized = Window.Restore(this);

            cChain.Save += new ControlChain.SaveEventHandler(cChain_Save);
            cChain.DirectCode += new ControlChain.DirectCodeEventHandler(CheckCode);
            this.Activated += new EventHandler(this.frm_Activated);

            frm_Activated(sender, e);
        }

        /// <summary>
        /// Does nothing unless this form is the current one. The buttons stay disabled while Test
        /// runs its DNS and service calls, so it cannot be started again meanwhile.
        /// </summary>
        internal override void cChain_Post()
        {
            if (gmdlMain.CurrentForm != this.Name)
            {
                return;
            }
            cChain.DisableButtons();
            Test();
            cChain.EnableButtons();
        }

        private void cChain_Save()
        {
            if (gmdlMain.CurrentForm != this.Name)
            {
                return;
            }
            Save();
        }

        internal override void cChain_Close()
        {
            if (gmdlMain.CurrentForm != this.Name)
            {
                return;
            }
            // Calls InitializeSyspro without passing anything from the boxes. The chain is
            // disposed before its reference is dropped, and the dialog still closes with OK.
            GlobalInfo.Info.InitializeSyspro();
            if (cChain != null)
            {
                cChain.Dispose();
            }

            cChain = null;
            frmLoaded = false;
            DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Fields are validated first, then the URL is built and only parsed, with no DNS lookup.
        /// GlobalInfo.Info is written only once both checks pass. Passwords go through the Encrypt
        /// methods rather than plain assignment, and the operator check and SYSPRO initialisation
        /// run on the new values before the dialog closes.
        /// </summary>
        private void Save()
        {
            string Msg = CheckInfo();
            if (Msg.Length > 0)
            {
                Window.mBoxError(Msg, "Required Entry");
                return;
            }

            FormURL();
            if (!URLTest())
            {
                return;
            }

            GlobalInfo.Info.WebServices = tmpURL;
            GlobalInfo.Info.OperatorCode = tbOperator.Text.Trim();
            GlobalInfo.Info.EncryptOperatorPassword(tbPassword.Text.Trim());
            GlobalInfo.Info.Company = tbCompany.Text.Trim();
            GlobalInfo.Info.EncryptCompanyPassword(tbCompanyPassword.Text.Trim());
            GlobalInfo.Info.EmbeddedLicense = cbEmbedded.Checked;
            GlobalInfo.Info.VelnoviaWCF = cbVelnoviaWCF.Checked;
            GlobalInfo.Info.CheckForEmployeeOperator();
            GlobalInfo.Info.InitializeSyspro();
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Replaces the path only when it is empty or matches one of the two built-in defaults,
        /// ignoring case, so a custom path from the stored URL survives. For example,
        /// "sysprowebservices" becomes "VelnoviaWCFService" when the WCF box is ticked.
        /// </summary>
        private void SetDefaultPath()
        {
            bool SetPath = false;
            if (tbPath.Text.Length == 0)
            {
                SetPath = true;
            }

            if (tbPath.Text.ToLower() == "velnoviawcfservice")
            {
                SetPath = true;
            }

            if (tbPath.Text.ToLower() == "sysprowebservices")
            {
                SetPath = true;
            }

            if (!SetPath)
            {
                return;
            }

            SetPathAndPort();
        }

        /// <summary>
        /// An empty URL changes nothing, and a parse failure is swallowed. The port comes from
        /// Uri.Port, so a URL without one shows the scheme default, 80 for http. One leading and
        /// one trailing slash are dropped: "/VelnoviaWCFService/" has length 20, so x becomes 1 and
        /// y 18, giving "VelnoviaWCFService".
        /// </summary>
        private void SetInfo(string URL)
        {
            if (URL.Length == 0)
            {
                return;
            }
            try
            {
                Uri URI = new Uri(URL);
                tbHost.Text = URI.Host;
                tbPort.Text = URI.Port.ToString();
                int x = 0;
                int y = URI.PathAndQuery.Length;
                if (URI.PathAndQuery.StartsWith(@"/"))
                {
                    x = 1;
                    y--;
                }

                if (URI.PathAndQuery.EndsWith(@"/"))
                {
                    y--;
                }

                // For a bare "/" path y ends at -1 and Substring throws. The catch then leaves the
                // path box unchanged, although host and port were already updated.
                tbPath.Text = URI.PathAndQuery.Substring(x, y);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Swaps the port only when it is empty or still the other service's default. Ticking WCF
        /// turns "80" into "1991", but a custom port such as "8080" is kept.
        /// </summary>
        private void SetPathAndPort()
        {
            if (cbVelnoviaWCF.Checked)
            {
                tbPath.Text = "VelnoviaWCFService";
                if (tbPort.Text == "80" || tbPort.Text.Length == 0)
                {
                    tbPort.Text = "1991";
                }
            }
            else
            {
                tbPath.Text = "SYSPROWebServices";
                if (tbPort.Text == "1991" || tbPort.Text.Length == 0)
                {
                    tbPort.Text = "80";
                }
            }
        }

        /// <summary>
        /// Tries the on-screen settings without storing them, with the passwords unencrypted. If
        /// CheckWebServices changed the server URL, the boxes are refilled from the new one, so a
        /// later Save keeps it.
        /// </summary>
        private void Test()
        {
            FormURL();
            if (!ExtendedURLTest())
            {
                return;
            }
            GlobalInfo.Info.CheckSYSPRO(cbVelnoviaWCF.Checked);
            GlobalInfo.SYSPRO.Server = tmpURL;
            GlobalInfo.SYSPRO.OperatorCode = tbOperator.Text.Trim();
            GlobalInfo.SYSPRO.OperatorPassword = tbPassword.Text.Trim();
            GlobalInfo.SYSPRO.CompanyID = tbCompany.Text.Trim();
            GlobalInfo.SYSPRO.CompanyPassword = tbCompanyPassword.Text.Trim();
            GlobalInfo.SYSPRO.Embedded = cbEmbedded.Checked;
            gmdlMain.CheckWebServices(!cbVelnoviaWCF.Checked);
            if (GlobalInfo.SYSPRO.Server != tmpURL)
            {
                SetInfo(GlobalInfo.SYSPRO.Server);
            }
        }

        /// <summary>
        /// Parse-only check used by Save. Unlike ExtendedURLTest it does no DNS lookup.
        /// </summary>
        private bool URLTest()
        {
            try
            {
                Uri u = new Uri(tmpURL);
            }
            catch (Exception e)
            {
                Window.mBoxError(e.Message, "Problem with URL");
                return false;
            }

            return true;
        }
        #endregion

        private string tmpURL;
        private myControls.myTextbox tbHost;
        private myControls.myTextbox tbPort;
        private myControls.myTextbox tbPath;
        private myControls.myTextbox tbOperator;
        private myControls.myTextbox tbPassword;
        private myControls.myTextbox tbCompany;
        private myControls.myTextbox tbCompanyPassword;
        private System.Windows.Forms.CheckBox cbEmbedded;
        private CheckBox withEventsField_cbVelnoviaWCF;
        /// <summary>
        /// The setter moves the CheckedChanged handler from the old box to the new one, so only the
        /// current box runs SetPathAndPort; assigning null only unhooks.
        /// </summary>
        private CheckBox cbVelnoviaWCF
        {
            get { return withEventsField_cbVelnoviaWCF; }
            set
            {
                if (withEventsField_cbVelnoviaWCF != null)
                {
                    withEventsField_cbVelnoviaWCF.CheckedChanged -= cbVelnoviaWCF_CheckChanged;
                }
                withEventsField_cbVelnoviaWCF = value;
                if (withEventsField_cbVelnoviaWCF != null)
                {
                    withEventsField_cbVelnoviaWCF.CheckedChanged += cbVelnoviaWCF_CheckChanged;
                }
            }
        }
    }
}
