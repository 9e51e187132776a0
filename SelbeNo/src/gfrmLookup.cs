/*
 * Runs a lookup over a cached table of bins, stock codes or warehouses and shows the matches in an
 * embedded browser. The constructor stores the caller's text box and filter, and setting the
 * lookup type picks the label, table and field names. Loading builds the controls and calls
 * activation, which lays out the form and posts a first search; every later text change posts
 * again. A post selects rows by prefix on the entered text and by equality on the filter, caps
 * them at a configured limit, saves them as XML tied to an XSL sheet and points the browser at
 * that file. A clicked result link copies its value into the caller's text box, raises
 * LookupPicked and closes the form.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.IO;

namespace SelbeNo
{
	public class gfrmLookup : FormBase
    {
		#region " Constants"
        private const string URL_PREFIX = "";

        /// <summary>
        /// Stylesheet name written into each result file after Query and the platform's directory
        /// separator, so the browser renders the XML list through it.
        /// </summary>
        public const string LookupXLS = "LookupList.xsl";

        private gcntlMsg msg;
        private System.ComponentModel.IContainer components;
        private TextBoxStyled LookupTextBox;
        private ControlChain cChain;
        /// <summary>
        /// Path of the latest result file. Save sets it, or in demo mode NewPost sets it to a fixed
        /// file in the data directory; ShowResults reads it.
        /// </summary>
        private string qFile;
        /// <summary>
        /// Re-entry guard: NewPost returns at once while this is set.
        /// </summary>
        private bool inLookup;
        /// <summary>
        /// Set on the first activation and cleared on deactivation; layout and resize saving happen
        /// only while it is set.
        /// </summary>
        private bool bActive;
        private bool bMaximized;
        /// <summary>
        /// Program settings read once in frm_Load for EProgram.
        /// </summary>
        private bool bInvLot;
        private string sInvWhses;
        private bool bWipMA;		// WIP Order Allocation by Material
        private bool bWipMT;		// WIP Order Issue Material
        private bool bWipOA;		// WIP Order Allocation by Operation
        private bool bWipOT;		// WIP Order Transaction Operation
        /// <summary>
        /// Exit button width at creation; ResizeForm narrows the button only when the panel is
        /// narrower than this.
        /// </summary>
        private int OrgBtnWidth;
        /// <summary>
        /// Makes frm_Load's setup run only once, even if Load is raised again.
        /// </summary>
        private bool bBtnsCreated;
		internal Button btnExit;
		
        /// <summary>
        /// Raised after a result link has copied its value into the caller's text box, just before
        /// the form closes.
        /// </summary>
        public event EventHandler LookupPicked;		// value returned to appropriate text field

        /// <summary>
        /// Only Bin, StockCode, LPStockCode and Warehouse get a data table in
        /// InitializeLookupConst. Every other type gets UNKNOWN names and no table, so its search
        /// lists no rows.
        /// </summary>
        public enum eLookupType
        {
            None = 0,
            StockCode,
            Bin,
            Warehouse,
            SalesOrder,
            PurchaseOrder,
            LotNumber,
            Job,
            Serial,
            LPSummary,
            LPDetail,
            LPList,
            LPListBySO,
            LPStockCode,
            RecommendedBin,
            FIFOBuckets,
            WhereUsed,
            DispatchNote,
            Checklist,
        }

        private eLookupType lclLookupType;
        /// <summary>
        /// Setting the type also rebuilds Constants, which the constructor does before load and
        /// activation read the label or the table.
        /// </summary>
        private eLookupType LookupType
        {
            get { return lclLookupType; }
            set
            {
                lclLookupType = value;
                Constants = InitializeLookupConst(value);
            }
        }

        /// <summary>
        /// Per-type settings: sLbl is the label text, sSearch the name used in error titles, BO the
        /// prefix of the saved file name, and DT the table that is searched.
        /// </summary>
        private class LookupConst
        {
            public DataTable DT;
            public string sLbl = String.Empty;
            public string sSearch = String.Empty;
            public string BO = String.Empty;				// Business Object
            public string LookupField = String.Empty;		// Field to be search on for entered value "starts with"
            public string FilterField = String.Empty;		// Field to be filtered on for equality
            public string DescriptionField = String.Empty;	// Description field
        }

        private LookupConst Constants;
        /// <summary>
        /// Optional equality filter from the caller; a null or empty value means no filtering on
        /// FilterField.
        /// </summary>
        private string Filter = String.Empty;
        private System.Windows.Forms.WebBrowser withEventsField_wbResults;
        /// <summary>
        /// Assigning the browser, as InitializeComponent does, moves the Navigated, Navigating and
        /// DocumentCompleted handlers onto the new control.
        /// </summary>
        internal System.Windows.Forms.WebBrowser wbResults
        {
            get { return withEventsField_wbResults; }
            set
            {
                if (withEventsField_wbResults != null)
                {
                    withEventsField_wbResults.Navigated -= wbResults_Navigated;
                    withEventsField_wbResults.Navigating -= wbResults_Navigating;
                    withEventsField_wbResults.DocumentCompleted -= wbResults_DocumentComplete;
                }
                withEventsField_wbResults = value;
                if (withEventsField_wbResults != null)
                {
                    withEventsField_wbResults.Navigated += wbResults_Navigated;
                    withEventsField_wbResults.Navigating += wbResults_Navigating;
                    withEventsField_wbResults.DocumentCompleted += wbResults_DocumentComplete;
                }
            }
        }

        internal System.Windows.Forms.PictureBox imgSignal;
        internal System.Windows.Forms.Panel PanelBtns;
        internal System.Windows.Forms.Panel PanelEntry;
        internal TextBoxStyled tbInfo;
        internal System.Windows.Forms.Label lblInfo;
        private delegate void CallSetFocus();
		#endregion

		#region " Properies Functions"
        /// <summary>
        /// Builds a fresh settings object on each call. For example, Bin matches the Bin column by
        /// prefix, filters on Warehouse, describes rows by Location and takes its table from the
        /// bin cache's View.
        /// </summary>
        private LookupConst InitializeLookupConst(eLookupType lt)
        {
            LookupConst lc = new LookupConst();
            switch (lt)
            {
                case eLookupType.Bin:
                    lc.sLbl = "Bin :";
                    lc.sSearch = "Bin";
                    lc.BO = "BinList";
                    lc.LookupField = "Bin";
                    lc.FilterField = "Warehouse";
                    lc.DescriptionField = "Location";
                    lc.DT = GlobalInfo.BinLookup.View();
                    break;
                case eLookupType.StockCode:
                case eLookupType.LPStockCode:
                    lc.sLbl = "Stock Code :";
                    lc.sSearch = "StockCode";
                    lc.BO = "StockList";
                    lc.LookupField = "StockCode";
                    lc.FilterField = "StockCode";
                    lc.DescriptionField = "Description";
                    lc.DT = GlobalInfo.StockLookup.View();
                    break;
                case eLookupType.Warehouse:
                    lc.sLbl = "Warehouse :";
                    lc.sSearch = "Warehouse";
                    lc.BO = "WarehouseList";
                    lc.LookupField = "Warehouse";
                    lc.FilterField = "Warehouse";
                    lc.DescriptionField = "Description";
                    lc.DT = GlobalInfo.WhseLookup.View();
                    break;
                // Unlisted types leave DT null, and NewPost checks for that before selecting rows.
                default:
                    lc.sLbl = "UNKNOWN :";
                    lc.sSearch = "UNKNOWN";
                    lc.BO = "UNKNOWN";
                    break;
            }

            return lc;
        }

        /// <summary>
        /// Focuses the entry box and refreshes the translated label for the current type; the
        /// entered text is left as it is.
        /// </summary>
        private void Clear()
        {
            this.tbInfo.Focus();
            this.lblInfo.Text = GlobalInfo.Translation.Translate(Constants.sLbl);
        }

		private void ResizeForm()
        {
            // Nothing is laid out before activation; frm_Activated calls this once bActive is set.
            if (!bActive) return;

            Window.Top(PanelEntry);
            Window.Center(PanelEntry);

            PanelBtns.Width = this.Width - (imgSignal.Width + 20);
            Window.Center(PanelBtns, imgSignal);
            Window.Bottom(PanelBtns);
            if (OrgBtnWidth > PanelBtns.Width)
            {
                // With one button in the panel, a narrow panel gives it the full panel width less
                // 5; for example, a 180-pixel panel makes a 175-pixel button.
                int w = (PanelBtns.Width / 1) - 5;
                btnExit.Width = w;
            }
            Buttons(true);

            NetworkStatus.Image = imgSignal;
            NetworkStatus.Resize();

            // The browser fills the space between the entry panel and the buttons, leaving a
            // 5-pixel gap above the buttons.
            wbResults.Top = Window.Below(PanelEntry);
            wbResults.Width = this.ClientRectangle.Width - GlobalInfo.WidthBorder;
            wbResults.Height = PanelBtns.Top - 5 - wbResults.Top;
		}

		private void ShowResults()
		{
			if (String.IsNullOrEmpty(qFile))
            {
                return;
            }

			// The waiting indicator stays on until the browser's Navigated or DocumentCompleted
			// handler turns it off.
			Window.Waiting(true);
			System.Uri U = new System.Uri(qFile);
			
			try
            {
                // Assigning Url starts navigation. A failure is reported along with the path, but
                // the browser is still shown.
                wbResults.Url = U;
            }
            catch (Exception Ex)
            {
                Window.mBoxError(qFile + " - " + Ex.Message, "Invalid File Path");
            }

            wbResults.Show();
		}

		private void DisplayError()
		{
			// Shows the recorded business-object error under the search name when there is one,
			// then selects the entry text so the user can retype it.
			if (GlobalInfo.SYSPRO.ErrorExists)
			{
				Window.mBoxError(GlobalInfo.SYSPRO.ExtractError(Constants.sSearch), Constants.sSearch + "Lookup");
			}
			else
			{
				Window.mBoxError("Unknown Error during Lookup", "Handheld Lookup");
			}
			tbInfo.SelectAll();
			tbInfo.Focus();
		}

		private void Save(string BO, string HTML, string Extension)
		{
			// File name is the business object, a dash and a yyyyMMddHHmmss timestamp, plus the
			// given extension; the returned path becomes qFile.
			qFile = gmdlSave.SaveToFile(HTML, BO + "-" + DateTime.Now.ToString("yyyyMMddHHmmss"), Extension);
		}

		private void Buttons(bool Enabled)
		{
			btnExit.Enabled = Enabled;
			btnExit.Visible = true;

			Window.HDistribute(btnExit);
		}
        #endregion

        #region " Posting Functions"
        private void NewPost()
        {
            if (inLookup) return;
            inLookup = true;

            // Result files from earlier posts are removed before the new file is written.
            ClearOldLookupFiles();

            Buttons(false);
            GlobalInfo.gblMessage.ShowMessage("Retrieving...");

            gclsXML XML;
            XML = new gclsXML();
            XML.AddVersion();
            XML.AddXSL("Query" + Path.DirectorySeparatorChar + LookupXLS);
            XML.AddLevel("List");
            // List name is the label without trailing spaces or colons, so "Stock Code :" becomes
            // "Stock Code".
            XML.AddTag("Name", Constants.sLbl.TrimEnd(new char[] { ' ', ':' }));

            // Prefixing "0" turns a missing or empty setting into 0, which falls back to 20 rows;
            // a setting of 15 reads as "015", which is 15.
            Int32 nLimit = Convert.ToInt32("0" + GlobalInfo.Info.FindInfoString("LookupLimit"));
            if (nLimit == 0)
            {
                nLimit = 20;
            }

            Int32 nCount = 0;

            // An empty where clause selects every row, so with no text and no filter the first
            // nLimit rows of the table are listed.
            if (Constants.DT != null)
            foreach (DataRow dr in Constants.DT.Select(GetWhereClause()))
            {
                XML.AddLevel("Item");
                XML.AddTag("Code", dr[Constants.LookupField].ToString());
                XML.AddTag("Description", dr[Constants.DescriptionField].ToString());
                XML.EndLevel();

                // Counting after each added item stops at exactly nLimit items; a limit of 20 with
                // 50 matches writes 20.
                nCount++;
                if (nCount >= nLimit) break;
            }
            XML.EndLevel();
            XML.Close();

            string xml = String.Empty;
            // Demo mode shows a fixed file named after the business object instead of the
            // generated XML, and nothing is saved. The dummy text is non-empty, so the results
            // branch below still runs.
            if (GlobalInfo.gblDemo == GlobalInfo.Demo.Yes)
            {
                qFile = gmdlMain.DataDir + Constants.BO + ".xml";
                xml = "<Dummy/>";
            }
            else
            {
                xml = XML.XMLString;
            }
            GlobalInfo.gblMessage.HideMessage();

            string Ext = "xml";
            if (!String.IsNullOrEmpty(xml))
            {
                if (GlobalInfo.gblDemo != GlobalInfo.Demo.Yes)
                {
                    Save(Constants.BO, xml, Ext);
                }
                ShowResults();
                Clear();
            }
            else
            {
                // With empty XML, the old results are hidden and the error message is shown
                // instead.
                wbResults.Hide();
                DisplayError();
            }
            Buttons(true);
            inLookup = false;
        }

        /// <summary>
        /// Returns a two-bit code: 1 for a caller text box with entered text, 2 for a set filter, 3
        /// for both and 0 for neither.
        /// </summary>
        private byte GetFilterOrTextByte()
        {
            byte val = 0;
            if (LookupTextBox != null && !String.IsNullOrEmpty(tbInfo.Text)) val = 1;
            if (!String.IsNullOrEmpty(Filter)) val += 2;
            return val;
        }

        private string GetWhereClause()
        {
            switch (GetFilterOrTextByte())
            {
                case 1:
                    // Prefix match on the lookup column; text A1 on a Bin lookup gives Bin LIKE
                    // 'A1%'.
                    return string.Format("{0} LIKE '{1}%' ", Constants.LookupField, Escape(tbInfo.Text));
                case 2:
                    // Rows whose filter column is blank or null also match, so they appear under
                    // every filter value. Only quotes are doubled, because this is an equality
                    // test.
                    return string.Format("{0} = '{1}' OR {0} = '' OR {0} IS NULL", Constants.FilterField, Filter.Replace("'", "''"));
                case 3:
                    // Both conditions together; for example, A1 with filter WH1 gives (Bin LIKE
                    // 'A1%') AND (Warehouse = 'WH1' OR Warehouse = '' OR Warehouse IS NULL).
                    return string.Format("({0} LIKE '{1}%') AND ({2} = '{3}' OR {2} = '' OR {2} IS NULL)", Constants.LookupField, Escape(tbInfo.Text), Constants.FilterField, Filter.Replace("'", "''"));
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Makes typed text literal inside a DataColumn LIKE pattern: the wildcards * and % and
        /// both brackets are wrapped in brackets, and quotes are doubled; 50% becomes 50[%].
        /// </summary>
        private string Escape(string value)
        {
            StringBuilder buf = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '[':
                        buf.Append("[[]");
                        break;
                    case ']':
                        buf.Append("[]]");
                        break;
                    case '\'':
                        buf.Append("''");
                        break;
                    case '*':
                        buf.Append("[*]");
                        break;
                    case '%':
                        buf.Append("[%]");
                        break;
                    default:
                        buf.Append(c);
                        break;
                }
            }
            return buf.ToString();
        }

        private void PostLookup()
        {
            NewPost();
        }

#endregion
        
        #region " Button Functions"
        private void btnExit_Click(System.Object sender, System.EventArgs e)
		{
            ResetForm();
            this.Close();
        }
		#endregion
		
		#region " File Functions"
        private void ClearOldLookupFiles()
        {
            string[] Files = null;
            try
            {
                // The pattern fits the BinList-, StockList- and WarehouseList- timestamped names
                // that Save builds with the xml extension.
                Files = Directory.GetFileSystemEntries(gmdlMain.DataDir, "*List-*.xml");
                // Errors are swallowed. A failed listing leaves every file in place, and a failed
                // delete ends the loop, leaving the remaining files for a later post.
                try
                {
                    foreach (string item in Files)
                    {
                        File.Delete(item);
                    }
                }
                catch 
                {  
                }
            }
            catch 
            {  
            }
        }
        #endregion
        
        #region " Event Handlers"

        private void ResetForm()
        {
            Clear();
            wbResults.Hide();
        }

        private void frm_Activated(System.Object sender, System.EventArgs e)
        {
            // Only the first activation after load or after a deactivation continues past this
            // check.
            if (bActive) return;

            GlobalInfo.gblMessage.Msg = msg;

            bActive = true;

            ResizeForm();

            if (LookupTextBox != null)
            {
                // Starts from the caller's text. Assigning it raises TextChanged, which frm_Load
                // has already hooked, so that assignment also posts.
                if (tbInfo.Text != LookupTextBox.Text)
                    tbInfo.Text = LookupTextBox.Text;

                PostLookup();
            }

            // Set the focus on the control after form is visible. 
            CallSetFocus c = new CallSetFocus(SetFocus);
            // BeginInvoke queues the focus call so it runs after the current message is handled,
            // once the form is on screen.
            this.BeginInvoke(c);
        }

        private void SetFocus()
        {
            tbInfo.Focus();
        }

        /// <summary>
        /// Every text change searches again, so the list narrows as the user types.
        /// </summary>
        private void tbInfo_AfterTextChanged(object sender, EventArgs e)
        {
            PostLookup();
        }

        private void frm_Deactivate(System.Object sender, System.EventArgs e)
        {
            bActive = false;
            NetworkStatus.Image = null;
        }

        private void frm_Load(System.Object sender, System.EventArgs e)
        {
            if (bBtnsCreated) return;
            bBtnsCreated = true;

            Window.GlobalFormSetup(this);

            msg = new gcntlMsg();
            msg.Visible = false;
            Controls.Add(msg);
            msg.Setup();

            // Programs
            bInvLot = GlobalInfo.Info.IsYes("QueryInvLot", string.Empty, EProgram);
            sInvWhses = GlobalInfo.Info.FindInfoString("QueryInvWhses", "", EProgram);
            bWipMA = GlobalInfo.Info.IsYes("QueryWipMatAlloc", string.Empty, EProgram);
            bWipMT = GlobalInfo.Info.IsYes("QueryWipMatTrans", string.Empty, EProgram);
            bWipOA = GlobalInfo.Info.IsYes("QueryWipOpAlloc", string.Empty, EProgram);
            bWipOT = GlobalInfo.Info.IsYes("QueryWipOpTrans", string.Empty, EProgram);

            // Events
            tbInfo.KeyPress += new KeyPressEventHandler(HandleKeyPress);
            tbInfo.TextChanged += new EventHandler(tbInfo_AfterTextChanged);

            // Control
            cChain = new ControlChain(this);
            cChain.AddTB(tbInfo, eFieldType.Other);

            // Label and box fonts are scaled by the display multiplier; 9-point text at a
            // multiplier of 1.5 becomes 13.5-point.
            lblInfo.Font = new Font(lblInfo.Font.Name, Convert.ToSingle(lblInfo.Font.Size * (float)GlobalInfo.gblDisplayMultiplier), FontStyle.Regular);
            tbInfo.Font = new Font(tbInfo.Font.Name, Convert.ToSingle(tbInfo.Font.Size * (float)GlobalInfo.gblDisplayMultiplier), FontStyle.Regular);

            // Buttons
            btnExit = cChain.CreateBTN(PanelBtns, "btnExit", R.gcCancel);
            // A modal display that closes through Exit reports OK as its result.
            btnExit.DialogResult = DialogResult.OK;

            PanelBtns.Height = btnExit.Height;
            OrgBtnWidth = btnExit.Width;

            btnExit.Click += new EventHandler(btnExit_Click);

            gmdlMenus.AddHelp(this);
            gmdlMenus.AddContextMenu(this);
            bMaximized = Window.Restore(this);
            this.Activated += new EventHandler(frm_Activated);
            // Calls activation directly so layout and the first post happen during load. An
            // Activated event that arrives while bActive is still set returns early.
            frm_Activated(sender, e);
        }

        private void HandleKeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void HandleFocus(object sender, EventArgs e)
        {
            cChain.Find(sender);
        }
        #endregion

        #region " Scans"
        /// <summary>
        /// A scan may begin with a three-character tag such as &lt;B&gt;. A tag that fits the
        /// lookup type is removed, any other tag empties the input, and untagged input is kept
        /// whole. For example, &lt;B&gt;A-01 gives A-01 on a Bin lookup and is ignored on a
        /// StockCode lookup.
        /// </summary>
        internal override void ProcessInput(string sInput)
        {
            if (cChain.IsTextBox)
            {
                string s = sInput;
                // Checks shape only: '<' first and '>' third, so any <X> prefix counts as a tag.
                if (s.Length >= 3 && s.StartsWith("<") && s.Substring(2, 1) == ">")
                {
                    switch (s.Substring(0, 3))
                    {
                        case "<B>":
                            if (lclLookupType == eLookupType.Bin)
                            {
                                s = s.Substring(3);
                            }
                            else
                            {
                                s = string.Empty;
                            }
                            break;
                        // Only the plain StockCode type accepts <S>; LPStockCode lookups drop
                        // these scans.
                        case "<S>":
                            if (lclLookupType == eLookupType.StockCode)
                            {
                                s = s.Substring(3);
                            }
                            else
                            {
                                s = string.Empty;
                            }
                            break;
                        case "<O>":
                            if ((lclLookupType == eLookupType.SalesOrder || lclLookupType == eLookupType.LPListBySO || lclLookupType == eLookupType.DispatchNote))
                            {
                                s = s.Substring(3);
                            }
                            else
                            {
                                s = string.Empty;
                            }
                            break;
                        case "<U>":
                            if ((lclLookupType == eLookupType.PurchaseOrder || lclLookupType == eLookupType.DispatchNote))
                            {
                                s = s.Substring(3);
                            }
                            else
                            {
                                s = string.Empty;
                            }
                            break;
                        case "<Q>":
                            s = string.Empty;
                            break;
                        case "<L>":
                            if ((lclLookupType == eLookupType.LotNumber))
                            {
                                s = s.Substring(3);
                            }
                            else
                            {
                                s = string.Empty;
                            }
                            break;
                        case "<1>":
                            if ((lclLookupType == eLookupType.LPDetail || lclLookupType == eLookupType.LPList || lclLookupType == eLookupType.LPSummary))
                            {
                                s = s.Substring(3);
                            }
                            else
                            {
                                s = string.Empty;
                            }
                            break;
                        default:
                            s = string.Empty;
                            break;
                    }
                }

                if (!string.IsNullOrEmpty(s))
                {
                    cChain.Text = s;
                    // On a stock lookup, a code that the Codes table resolves replaces the scanned
                    // text with its stock code.
                    if (lclLookupType == eLookupType.StockCode && GlobalInfo.Codes.Lookup(s))
                    {
                        cChain.Text = GlobalInfo.Codes.StockCode;
                    }

                    if (cChain.Name != tbInfo.Name)
                    {
                        cChain.After().Focus();
                    }
                }
            }
            else
            {
                // A scan that arrives while the current chain control is not a text box is
                // rejected with a message.
                Window.mBox("Invalid Scan");
            }
        }

        internal override void ProcessScans()
        {
            ProcessingScans = true;

            try
            {
                // Drains the global scan queue; Count converts to true while it is non-zero.
                while (Convert.ToBoolean(GlobalInfo.gblScans.Count))
                {
                    this.ProcessInput(GlobalInfo.gblScans.Dequeue().ToString());
                }
            }
            finally
            {
                // Clears the flag even if processing a scan throws.
                ProcessingScans = false;
            }
        }
        #endregion

        #region " Web Browser Events"
        private void wbResults_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            // Ends the waiting state begun in ShowResults; DocumentCompleted does the same, so
            // whichever event comes first clears it.
            Window.Waiting(false);
        }

        private void wbResults_DocumentComplete(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            Window.Waiting(false);
        }

        private void wbResults_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // Check if the user clicked
            string uri = gmdlUtility.FindUriFragment(e.Url);
            // Only navigations whose fragment starts with # and holds a dash after its first
            // character count as picks; all others proceed normally.
            if (uri.Length == 0)
                return;

            if (!uri.StartsWith("#"))
                return;

            // Parse the url for the action type and action content
            string actionContent = null;
            int index = uri.IndexOf("-");
            if (index <= 0)
                return;

            Convert.ToString(uri.Substring(1, index - 1).ToLower());
            // The picked value is everything after the first dash, unescaped; #pick-A%2D01 yields
            // A-01.
            actionContent = System.Uri.UnescapeDataString(uri.Substring(index + 1));
            if (LookupTextBox != null)
                LookupTextBox.Text = actionContent;
            // Cancelling keeps the browser from leaving the result page.
            e.Cancel = true;
            if (LookupPicked != null)
            {
                LookupPicked(this, new EventArgs());
            }
            this.Close();
        }

        #endregion

        #region " Display Functions"
        private void frm_Resize(object sender, System.EventArgs e)
        {
            if (!bActive) return;

            // While the form is active, each resize saves the window state and then redoes the
            // layout.
            Window.Save(this, ref bMaximized);

            ResizeForm();
        }

        private void frm_ResizeEnd(object sender, System.EventArgs e)
        {
            if (!bActive) return;
            Window.Save(this);
        }

        private void frm_VisibleChanged(object sender, System.EventArgs e)
        {
            if (this.Visible == true)
            {
                // Restores the saved window state each time the form becomes visible.
                bMaximized = Window.Restore(this);
            }
        }
        #endregion

        #region " Inherited Form Scaling Code "
        public gfrmLookup(eLookupType lookupType, TextBoxStyled lookupTextBox, string filter)
            : base(gclsInfo.eProgram.eUnknown)
        {
            this.VisibleChanged += new EventHandler(frm_VisibleChanged);
            this.ResizeEnd += new EventHandler(frm_ResizeEnd);
            this.Resize += new EventHandler(frm_Resize);

            Filter = filter;

            LookupTextBox = lookupTextBox;

            // Setting the type here builds Constants before Load and activation read them.
            LookupType = lookupType;

            Load += new EventHandler(frm_Load);
            Deactivate += new EventHandler(frm_Deactivate);

            InitializeComponent();
        }

        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if ((components != null))
                    components.Dispose();
            base.Dispose(disposing);
        }
        #endregion

		#region " Windows Form Designer generated code"
		/// <summary>
		/// Builds the controls on a 240 by 268 base, scaling the browser, entry panel, label, text
		/// box and signal image by the display factor. Assigning wbResults goes through its
		/// property, which hooks the browser events.
		/// </summary>
		[DebuggerStepThrough()]private void InitializeComponent()
        {
            this.wbResults = new WebBrowser();
            this.imgSignal = new PictureBox();
            this.PanelBtns = new Panel();
            this.PanelEntry = new Panel();
            this.tbInfo = new TextBoxStyled();
            this.lblInfo = new Label();
            ((System.ComponentModel.ISupportInitialize)imgSignal).BeginInit();
            PanelEntry.SuspendLayout();
            base.SuspendLayout();
            wbResults.Location = new Point(3, 31);
            wbResults.Name = "wbResults";
            wbResults.Size = new System.Drawing.Size((int)(235 * GlobalInfo.gblDisplayFactor.Width),
                                                     (int)(209 * GlobalInfo.gblDisplayFactor.Height));
            wbResults.TabIndex = 0;
            imgSignal.Location = new Point(219, 245);
            imgSignal.Name = "imgSignal";
            imgSignal.Size = new System.Drawing.Size((int)(16 * GlobalInfo.gblDisplayFactor.Width),
                                                     (int)(18 * GlobalInfo.gblDisplayFactor.Height));
            imgSignal.TabIndex = 1;
            imgSignal.TabStop = false;
            PanelBtns.Location = new Point(6, 243);
            PanelBtns.Name = "PanelBtns";
            PanelBtns.Size = new System.Drawing.Size(209, 21);
            PanelBtns.TabIndex = 54;
            PanelBtns.BackColor = System.Drawing.Color.Transparent;
            PanelEntry.Controls.Add(tbInfo);
            PanelEntry.Controls.Add(lblInfo);
            PanelEntry.Location = new Point(1, 1);
            PanelEntry.Name = "PanelEntry";
            PanelEntry.Size = new System.Drawing.Size((int)(237 * GlobalInfo.gblDisplayFactor.Width),
                                                      (int)(25 * GlobalInfo.gblDisplayFactor.Height));

            PanelEntry.TabIndex = 55;
            PanelEntry.BackColor = System.Drawing.Color.Transparent;
            tbInfo.Location = new Point((int)(84 * GlobalInfo.gblDisplayFactor.Width),
                                        (int)(2 * GlobalInfo.gblDisplayFactor.Height));
            tbInfo.Name = "tbInfo";
            tbInfo.Size = new System.Drawing.Size((int)(150 * GlobalInfo.gblDisplayFactor.Width),
                                                  (int)(20 * GlobalInfo.gblDisplayFactor.Height));
            
            tbInfo.TabIndex = 55;
            lblInfo.Location = new Point((int)(3 * GlobalInfo.gblDisplayFactor.Width),
                                         (int)(4 * GlobalInfo.gblDisplayFactor.Height));
            lblInfo.Name = "lblInfo";
            lblInfo.Size = new System.Drawing.Size((int)(75 * GlobalInfo.gblDisplayFactor.Width),
                                                   (int)(20 * GlobalInfo.gblDisplayFactor.Height));
            
            lblInfo.TabIndex = 54;
            lblInfo.Text = GlobalInfo.Translation.Translate("Lookup Info");
            lblInfo.TextAlign = ContentAlignment.TopRight;
            lblInfo.BackColor = System.Drawing.Color.Transparent;
            base.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            base.AutoScroll = false;
            base.BackColor = SystemColors.Window;
            base.ClientSize = new System.Drawing.Size(240, 268);
            base.Controls.Add(PanelEntry);
            base.Controls.Add(PanelBtns);
            base.Controls.Add(wbResults);
            base.Controls.Add(imgSignal);
            base.Name = "gfrmLookup";
            base.Text = GlobalInfo.Translation.Translate("Lookup");
            ((System.ComponentModel.ISupportInitialize)imgSignal).EndInit();
            PanelEntry.ResumeLayout(false);
            base.PerformLayout();
            base.ResumeLayout(false);
        }

		#endregion
		
	}
}
