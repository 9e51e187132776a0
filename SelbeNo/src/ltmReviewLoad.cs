/*
 * Runs a screen that looks up a load number and shows the result as HTML in the embedded browser.
 * The number can be typed and entered with Enter, which the control chain catches, or scanned and
 * routed through ProcessInput. Every path ends in Post, which validates through SetInfo and calls
 * ltm.ReviewLoad. On success Post renders LTMLoad.xml; on failure it hides the browser and reports
 * the error. ltm, msg and cChain are created once in the Load handler, so the other methods assume
 * Load has already run.
 */
using System;
using System.Windows.Forms;

namespace SelbeNo
{
    public partial class ltmReviewLoad : FormBase
    {
        /// <summary>
        /// Message panel created in the Load handler and handed to GlobalInfo.gblMessage each time
        /// the form is activated.
        /// </summary>
        private gcntlMsg msg;
        /// <summary>
        /// Set by the first Load, so later Load events skip setup and keep the same ltm and chain.
        /// </summary>
        private bool frmLoaded = false;
        private ControlChain withEventsField_cChain;
        /// <summary>
        /// The setter moves the HandleCR subscription from the old chain to the new one, so
        /// assigning a chain is enough to receive its Enter events.
        /// </summary>
        private ControlChain cChain
        {
            get{ return withEventsField_cChain; }
            set
            {
            if (withEventsField_cChain != null) {
            withEventsField_cChain.CREvent -= HandleCR;
            }
            withEventsField_cChain = value;
            if (withEventsField_cChain != null) {
            withEventsField_cChain.CREvent += HandleCR;
            }
            }
        }

        private ltmCls ltm;

        /// <summary>
        /// Trimmed load number captured by SetInfo and passed to ReviewLoad.
        /// </summary>
        private string sLoad;
        /// <summary>
        /// True while Post is inside its try block. A second Post that arrives then runs SetInfo
        /// but does nothing more.
        /// </summary>
        private bool Posting;

        private delegate string XMLString();

        /// <summary>
        /// Empties the load box and puts focus back in it for the next entry; the browser is left
        /// as it is.
        /// </summary>
        private void Clear()
        {
            tbReviewLoad.Text = string.Empty;
            tbReviewLoad.Focus();
        }

        /// <summary>
        /// Transforms LTMLoad.xml from the system directory and navigates the browser to the
        /// returned path as a file URI. It then shows the browser again after Reset or a failed
        /// Post hid it.
        /// </summary>
        private void LoadXML()
        {
            System.Uri myUri = new System.Uri("file://" + gmdlUtility.TransformXmlToHtml(gmdlMain.SystemDir + "LTMLoad.xml", "LTMLoad"));
            WebBrowser1.Url = myUri;
            WebBrowser1.Show();
        }

        /// <summary>
        /// Shows the most specific text available: ReturnMessage first, then ErrorString, then a
        /// fixed message when both are empty. Focus then returns to the load box.
        /// </summary>
        private void DisplayError()
        {
            if (ltm.ReturnMessage.Length == 0)
            {
                if (ltm.ErrorString.Length == 0)
                {
                    Window.mBoxError("Unknown Error");
                }
                else
                {
                    Window.mBoxError(ltm.ErrorString);
                }
            }
            else
            {
                Window.mBoxError(ltm.ReturnMessage);
            }

            tbReviewLoad.Focus();
        }

        /// <summary>
        /// Rejects an empty or whitespace-only entry; any other text is accepted as the load number
        /// with no format check.
        /// </summary>
        private bool SetInfo()
        {
            sLoad = tbReviewLoad.Text.Trim();

            if (sLoad.Length == 0)
            {
                Window.mBoxError("Invalid Load #");
                tbReviewLoad.Focus();
                return false;
            }

            return true;
        }

        private void Post()
        {
            if (!SetInfo())
            {
                return;
            }

            if (!Posting)
            {
                Posting = true;
                // The finally block hides the retrieving message and clears Posting even if
                // ReviewLoad or the browser code throws, so later posts are not blocked.
                try
                {
                    GlobalInfo.gblMessage.Message = "Retrieving...";
                    GlobalInfo.gblMessage.ShowMessage();

                    gmdlUtility.WriteDebug("ltmReviewLoad.Post", new string[] { "Call Review Load" });
                    var ret = ltm.ReviewLoad(sLoad);
                    gmdlUtility.WriteDebug("ltmReviewLoad.Post", new string[] { "Review Load Returned" });

                    // The page is loaded before the box is cleared, so the result stays visible
                    // while the next load number is entered.
                    if (ret)
                    {
                        gmdlUtility.WriteDebug("ltmReviewLoad.Post", new string[] { "ret is True" });
                        LoadXML();
                        Clear();
                    }
                    else
                    {
                        gmdlUtility.WriteDebug("ltmReviewLoad.Post", new string[] { "ret is False" });
                        // Hiding the browser on failure keeps an earlier load's page from being
                        // read as this one.
                        WebBrowser1.Hide();
                        DisplayError();
                    }
                }
                finally
                {
                    GlobalInfo.gblMessage.HideMessage();
                    Posting = false;
                }
            }
        }

        private void btnPost_Click(object sender, EventArgs e)
        {
            Post();
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            Clear();
            WebBrowser1.Hide();
        }

        /// <summary>
        /// Rebinds the shared message panel and signal image on every activation. Entry and page
        /// are cleared only when CurrentForm names a different form.
        /// </summary>
        private void ltmReviewLoad_Activated(object sender, EventArgs e)
        {
            GlobalInfo.gblMessage.Msg = msg;
            NetworkStatus.Image = imgSignal;

            if (gmdlMain.CurrentForm == this.Name)
            {
                return;
            }

            gmdlMain.CurrentForm = this.Name;
            Clear();
            WebBrowser1.Hide();
        }

        private void ltmReviewLoad_Deactivate(object sender, EventArgs e)
        {
            // Clears the signal image binding while this form is not active.
            NetworkStatus.Image = null;
        }

        private void ltmReviewLoad_Load(object sender, EventArgs e)
        {
            if (frmLoaded)
            {
                return;
            }

            frmLoaded = true;
            Window.GlobalFormSetup(this);

            msg = new gcntlMsg();
            msg.Visible = false;
            Controls.Add(msg);
            msg.Setup();

            ltm = new ltmCls();

            // Chain order is load box, then Show, Reset and Exit; assigning cChain also hooks
            // HandleCR.
            cChain = new ControlChain(this);
            cChain.AddTB(tbReviewLoad, eFieldType.Other);
            cChain.AddBTN(btnPost);
            cChain.AddBTN(btnReset);
            cChain.AddBTN(btnExit);
        }

        /// <summary>
        /// Enter in the load box posts instead of moving on. MoveFocus is set false so focus stays
        /// where Post or Clear left it.
        /// </summary>
        private void HandleCR(object sender, ref bool MoveFocus)
        {
            if (((Control)sender).Name == "tbReviewLoad")
            {
                Post();
                MoveFocus = false;
            }
        }

        private void HandleFocus(object sender, EventArgs e)
        {
            cChain.Find(sender);
        }

        /// <summary>
        /// A scan into the load box posts at once, and a scan into any other text box moves focus
        /// to the next control. A scan while a button has focus is refused.
        /// </summary>
        internal override void ProcessInput(string sInput)
        {
            if (cChain.IsTextBox)
            {
                cChain.Text = sInput;
                if (cChain.Name == "tbReviewLoad")
                {
                    Post();
                }
                else
                {
                    cChain.After().Focus();
                }
            }
            else
            {
                Window.mBoxError("Invalid Scan");
            }
        }

        private void cMenuScanEntry_Click(object sender, EventArgs e)
        {
            string sScan = null;

            // Whitespace-only input passes the length check and reaches ProcessInput as an empty
            // string. If the load box is current, Post then stops in SetInfo with the invalid load
            // message.
            sScan = My.MyProject.Forms.InputForm.GetInput("Enter Scan");
            if (sScan.Length > 0)
            {
                ProcessInput(sScan.Trim());
            }
        }

        /// <summary>
        /// Load, Activated and Deactivate are hooked before InitializeComponent. The button and
        /// menu handlers are hooked by the property setters that InitializeComponent assigns.
        /// </summary>
        public ltmReviewLoad() : base(GlobalInfo.gblProgram)
        {
            Load += ltmReviewLoad_Load;
            Activated += ltmReviewLoad_Activated;
            Deactivate += ltmReviewLoad_Deactivate;
            InitializeComponent();
        }
    }
}
