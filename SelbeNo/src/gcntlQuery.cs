/*
 * Hosts a one-field lookup screen: the user's entry is normalised and checked according to the
 * current query type, sent as a query request, and the returned HTML is saved to a file and shown
 * in an embedded browser. Links inside the results whose fragment looks like "#type-value" are
 * caught before navigation and run a new query, return a selection, print a label or run a custom
 * script instead of leaving the page. The parent form's Load builds the buttons and reads settings
 * once, Activated can run a pending LookupCode query, and Deactivate re-arms activation. The
 * inQuery flag keeps a second post from starting while one is running, and the Closed event hands
 * control back to the host with Selected filled in when a value was chosen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using FormBase = System.Windows.Forms.FormBase;

namespace SelbeNo {
	/// <summary>
	/// Lives inside a FormBase whose lifecycle events it subscribes to; the host reads Selected
	/// after Closed is raised.
	/// </summary>
	public class gcntlQuery  : UserControl {

		/// <summary>
		/// Form handlers are attached before the child controls are built; the five buttons are not
		/// created here but later in frm_Load.
		/// </summary>
		public gcntlQuery(FormBase parentForm) {
			ChainForm = parentForm;
			parentForm.Load += frm_Load;
			parentForm.Deactivate += frm_Deactivate;
			parentForm.Activated += frm_Activated;

			InitializeComponent();
		}

        FormBase ChainForm;
        AskQueryClass AskQuery = new AskQueryClass();
        /// <summary>
        /// Set by an "#img" link so the next Clear leaves focus where it is; Clear resets it to
        /// false after that one use.
        /// </summary>
        bool SkipNextClearRefocus = false;

        /// <summary>
        /// When non-empty at activation, this value is copied into the entry box and queried at
        /// once, then cleared.
        /// </summary>
        public string LookupCode = "";
        public string Warehouse = "";
        public string XSL = "";

        /// <summary>
        /// Value handed back to the host through Closed, taken from the entry box in AcceptResponse
        /// mode or from a "#sel" link; each activation blanks it.
        /// </summary>
        public string Selected = "";

		private const string URL_PREFIX = "";
		private gcntlMsg msg;

        public TextBoxStyled QueryTextBox;

        /// <summary>
        /// When true, Enter in the entry box returns its text as Selected instead of querying, and
        /// NewPost blanks the entry box before posting.
        /// </summary>
        public bool AcceptResponse;

        private delegate void CallPost();
        private delegate void CallSetFocus();

        #region "Inline"

        private ControlChain cChain;

		/// <summary>
		/// Normalised entry produced by SetInfo and used as the query value.
		/// </summary>
		private string sInfo;
		/// <summary>
		/// Value of the last posted query; a result link with no "-value" part queries this again
		/// under a new type.
		/// </summary>
		private string LastInfo;
		/// <summary>
		/// Integer form of sInfo, parsed only when the key type is numeric.
		/// </summary>
		private int iInfo;

		/// <summary>
		/// Path of the page to show; ShowResults does nothing while it is null or empty.
		/// </summary>
		private string qFile;
		/// <summary>
		/// Re-entry guard: a post requested while one is running returns at once; every exit path
		/// of NewPost sets it back to false.
		/// </summary>
		private bool inQuery;
		/// <summary>
		/// Makes frm_Activated do its work once per activation; frm_Deactivate clears it.
		/// </summary>
		private bool bActive;
		private bool bMaximized;

		private gfrmQuery.eQueryType lclQueryType;

		/// <summary>
		/// These query options come from info settings read once in frm_Load.
		/// </summary>
		private bool bInvLot;
        private string sInvWhses;

        private bool bWipMA;
        private bool bWipMT;
        private bool bWipOA;
        private bool bWipOT;
        private bool bLotCFF;

		/// <summary>
		/// Width of a button as first created; ResizeAll compares five of these with the panel
		/// width to decide whether to shrink them.
		/// </summary>
		private int OrgBtnWidth;
		private bool bBtnsCreated;

		internal Button btnPost;
		internal Button btnBack;
		internal Button btnFwd;
		internal Button btnReset;
		internal Button btnExit;

        public gfrmQuery.eQueryType QueryType {
			get { return lclQueryType; }
			set { lclQueryType = value; }
		}

		/// <summary>
		/// Empties the entry box and sets its label from the query type; any type without a case
		/// here, such as StockCode or Customer, gets "Stock Code :".
		/// </summary>
		private void Clear() {
			tbInfo.Text = "";
			if (!SkipNextClearRefocus) {
				tbInfo.Focus();
			}
			SkipNextClearRefocus = false;

			string stmp = "";
			switch (lclQueryType) {
				case gfrmQuery.eQueryType.PurchaseOrder:
					stmp = "PO # :";
					break;
				case gfrmQuery.eQueryType.SalesOrder:
				case gfrmQuery.eQueryType.LPListBySO:
					stmp = "SO # :";
					break;
				case gfrmQuery.eQueryType.LotNumber:
					stmp = "Lot # :";
					break;
				case gfrmQuery.eQueryType.Bin:
					stmp = "Bin :";
					break;
				case gfrmQuery.eQueryType.Job:
					stmp = "Job :";
					break;
				case gfrmQuery.eQueryType.Serial:
					stmp = "Serial/Stock :";
					break;
				case gfrmQuery.eQueryType.LPSummary:
				case gfrmQuery.eQueryType.LPDetail:
				case gfrmQuery.eQueryType.LPList:
					stmp = "Plate :";
					break;
				case gfrmQuery.eQueryType.RecommendedBin:
					stmp = "Bin :";
					break;
				case gfrmQuery.eQueryType.DispatchNote:
					stmp = "Dispatch :";
					break;
				case gfrmQuery.eQueryType.PalletCarton:
					stmp = "Pallet/Carton :";
					break;
				case gfrmQuery.eQueryType.StockCodeWithLot:
					stmp = "Stock Code :";
					break;
				case gfrmQuery.eQueryType.Shipment:
					stmp = "Shipment :";
					break;

				default:
					stmp = "Stock Code :";
					break;
			}
			lblInfo.Text = GlobalInfo.Translation.Translate(stmp);
		}

		/// <summary>
		/// Lays out top to bottom: entry panel at the top, button panel at the bottom, then the
		/// browser fills the gap between them.
		/// </summary>
		internal void ResizeAll(Size size) {
			this.Size = size;

			Window.Top(PanelEntry);
			Window.Center(PanelEntry);

			// The button panel leaves room for the signal image plus a 20 pixel margin.
			PanelBtns.Width = this.Width - (imgSignal.Width + 20);
			Window.Center(PanelBtns, imgSignal);

			Window.Bottom(PanelBtns);
			// Example: buttons created 45 wide in a 209 wide panel need 225, so each becomes 209 /
			// 5 - 5 = 36; when they fit, widths are left as they are.
			if (OrgBtnWidth * 5 > PanelBtns.Width) {
				int w = PanelBtns.Width / 5 - 5;
				btnPost.Width = w;
				btnBack.Width = w;
				btnFwd.Width = w;
				btnReset.Width = w;
				btnExit.Width = w;
			}
			// Re-spreads the buttons across the panel and re-enables them, with Back and Fwd still
			// tied to browser history.
			Buttons(true);

			NetworkStatus.Image = imgSignal;
			NetworkStatus.Resize();

			wbResults.Top = Window.Below(PanelEntry);
			wbResults.Width = this.ClientRectangle.Width - GlobalInfo.WidthBorder;
			// The results area stops 5 pixels above the button panel.
			wbResults.Height = PanelBtns.Top - 5 - wbResults.Top;
		}

		/// <summary>
		/// The waiting state turned on here is turned off in wbResults_Navigated once the page has
		/// loaded.
		/// </summary>
		private void ShowResults() {
			if (string.IsNullOrEmpty(qFile)) {
				return;
			}
			Window.Waiting(true);
			Uri uri = new Uri("file://" + qFile);
			wbResults.Url = uri;
			wbResults.Show();
		}

		/// <summary>
		/// Chooses the section name passed to ExtractError from the query type; for types with no
		/// case, ErrorSpec stays empty and the title is just "Query".
		/// </summary>
		private void DisplayError() {
			if (GlobalInfo.SYSPRO.ErrorExists) {
				string ErrorSpec = "";
				switch (lclQueryType) {
					case gfrmQuery.eQueryType.StockCode:
					case gfrmQuery.eQueryType.LPStockCode:
					case gfrmQuery.eQueryType.StockCodeWithLot:
						ErrorSpec = "StockCode";
						break;
					case gfrmQuery.eQueryType.PurchaseOrder:
						ErrorSpec = "Purchase";
						break;
					case gfrmQuery.eQueryType.SalesOrder:
						ErrorSpec = "Sales";
						break;
					case gfrmQuery.eQueryType.DispatchNote:
						ErrorSpec = "Dispatch";
						break;
					case gfrmQuery.eQueryType.LotNumber:
						ErrorSpec = "Lot";
						break;
					case gfrmQuery.eQueryType.Bin:
						ErrorSpec = "Bin";
						break;
					case gfrmQuery.eQueryType.Job:
						ErrorSpec = "Job";
						break;
					case gfrmQuery.eQueryType.Serial:
						ErrorSpec = "Serial/Stock";
						break;
					case gfrmQuery.eQueryType.LPSummary:
					case gfrmQuery.eQueryType.LPDetail:
					case gfrmQuery.eQueryType.LPList:
					case gfrmQuery.eQueryType.LPListBySO:
						ErrorSpec = "Plate";
						break;
					case gfrmQuery.eQueryType.PalletCarton:
						ErrorSpec = "Pallet/Carton";
						break;
					case gfrmQuery.eQueryType.Shipment:
						ErrorSpec = "Shipment";
						break;

				}
				// The caption joins the section name and "Query", e.g. "SalesQuery" for a sales
				// order.
				Window.mBoxError(GlobalInfo.SYSPRO.ExtractError(ErrorSpec), ErrorSpec + 
				                 "Query");
			} else {
				Window.mBoxError("Unknown Error during Query", "Handheld Query");
			}
			tbInfo.SelectAll();
			tbInfo.Focus();
		}

		/// <summary>
		/// Validating form used by NewPost: an empty or zero entry is rejected.
		/// </summary>
		private bool SetInfo() {
			return SetInfo(true);
		}

		/// <summary>
		/// Normalises the entry, picks the key type for the query type, validates numeric keys,
		/// writes the result back to the box and returns false whenever the post must not go ahead.
		/// </summary>
		private bool SetInfo(bool Check) {
			// With the case setting on, the box itself is upper-cased so the user sees the stored
			// form.
			if (GlobalInfo.Info.GetCaseFlag) {
				tbInfo.Text = tbInfo.Text.Trim().ToUpper();
			}
			sInfo = tbInfo.Text.Trim();
			gclsInfo.eKey eKey = gclsInfo.eKey.Alpha;

			switch (lclQueryType) {
				case gfrmQuery.eQueryType.PurchaseOrder:
					eKey = GlobalInfo.Info.POKey.Key;
					break;
				case gfrmQuery.eQueryType.Customer:
					eKey = GlobalInfo.Info.CustomerKey.Key;
					break;
				case gfrmQuery.eQueryType.SalesOrder:
				case gfrmQuery.eQueryType.LPListBySO:
					eKey = GlobalInfo.Info.SOKey.Key;
					break;
				case gfrmQuery.eQueryType.DispatchNote:
					eKey = GlobalInfo.Info.MDNKey.Key;
					break;
				case gfrmQuery.eQueryType.LotNumber:
					eKey = GlobalInfo.Info.LotKey.Key;
					break;
				case gfrmQuery.eQueryType.Serial:
					// A Codes match replaces the entry with Codes.StockCode and keeps the Alpha
					// key; otherwise a stock code match uses the inventory key and anything else
					// the serial key.
					if (GlobalInfo.Codes.Lookup(sInfo)) {
						sInfo = GlobalInfo.Codes.StockCode;
					} else if (GlobalInfo.StockLookup.Lookup(sInfo)) {
						eKey = GlobalInfo.Info.InvKey.Key;
					} else {
						eKey = GlobalInfo.Info.SerialKey.Key;
					}
					break;
				case gfrmQuery.eQueryType.Bin:
					eKey = gclsInfo.eKey.Alpha;
					break;
				case gfrmQuery.eQueryType.Job:
					eKey = GlobalInfo.Info.JobKey.Key;
					break;

				case gfrmQuery.eQueryType.StockCode:
				case gfrmQuery.eQueryType.LPStockCode:
				case gfrmQuery.eQueryType.StockCodeWithLot:
					eKey = GlobalInfo.Info.InvKey.Key;
					// A Codes match turns the entry into its stock code before the query is built.
					if (GlobalInfo.Codes.Lookup(sInfo)) {
						sInfo = GlobalInfo.Codes.StockCode;
					}
					break;
				case gfrmQuery.eQueryType.LPSummary:
				case gfrmQuery.eQueryType.LPDetail:
				case gfrmQuery.eQueryType.LPList:
					eKey = gclsInfo.eKey.Alpha;
					break;
				case gfrmQuery.eQueryType.PalletCarton:
					eKey = gclsInfo.eKey.Alpha;
					break;
				case gfrmQuery.eQueryType.Shipment:
					eKey = gclsInfo.eKey.Numeric;
					break;
			}
			// Numeric keys only: an empty entry skips parsing, and a failed TryParseInt32 returns
			// false from here without a message.
			if (eKey == gclsInfo.eKey.Numeric) {
				if (sInfo.Length > 0) {
					if (!GlobalInfo.TryParseInt32(sInfo)) {
						return false;
					}
					try {
						iInfo = Convert.ToInt32(sInfo);
					} catch {
						Window.mBoxError("Invalid Entry");
						tbInfo.Focus();
						return false;
					}
					// The validators take sInfo by ref and may rewrite it; the rewritten value is
					// what gets shown and posted. A zero value skips them and is rejected further
					// down when Check is true.
					if (iInfo > 0) {
						switch (lclQueryType) {
							case gfrmQuery.eQueryType.Customer:
								break;
							case gfrmQuery.eQueryType.StockCodeWithLot:
								break;
							case gfrmQuery.eQueryType.LotNumber:
								if (!gmdlChecks.ValidateLot(ref sInfo)) {
									Window.mBoxError("Invalid Lot");
									tbInfo.Focus();
									return false;
								}
								break;
							case gfrmQuery.eQueryType.Serial:
								if (!gmdlChecks.ValidateSerial(ref sInfo)) {
									Window.mBoxError("Invalid Lot");
									tbInfo.Focus();
									return false;
								}
								break;
							case gfrmQuery.eQueryType.Job:
								if (!gmdlChecks.ValidateJob(ref sInfo)) {
									Window.mBoxError("Invalid Job");
									tbInfo.Focus();
									return false;
								}
								break;
							case gfrmQuery.eQueryType.SalesOrder:
								if (!gmdlChecks.ValidateSO(ref sInfo)) {
									Window.mBoxError("Invalid Sales Order");
									tbInfo.Focus();
									return false;
								}
								break;
							case gfrmQuery.eQueryType.DispatchNote:
								if (!gmdlChecks.ValidateDispatch(ref sInfo)) {
									Window.mBoxError("Invalid Dispatch Note");
									tbInfo.Focus();
									return false;
								}
								break;
							case gfrmQuery.eQueryType.PurchaseOrder:
								if (!gmdlChecks.ValidatePO(ref sInfo)) {
									Window.mBoxError("Invalid Purchase Order");
									tbInfo.Focus();
									return false;
								}
								break;
							case gfrmQuery.eQueryType.PalletCarton:
								if (!gmdlChecks.ValidatePalletCarton(ref sInfo)) {
									Window.mBoxError("Invalid Pallet/Carton");
									tbInfo.Focus();
									return false;
								}
								break;
							case gfrmQuery.eQueryType.Shipment:
								if (!gmdlChecks.ValidateShipment(ref sInfo)) {
									Window.mBoxError("Invalid Shipment");
									tbInfo.Focus();
									return false;
								}
								break;
						}
					}
				}
			}
			// Writes the normalised value back so the box shows exactly what will be queried.
			tbInfo.Text = sInfo;
			if (Check) {
				// Rejects an empty entry, or a numeric key whose parsed value is 0; && binds
				// tighter than ||.
				if (sInfo.Length == 0 || eKey == gclsInfo.eKey.Numeric && iInfo == 0) {
					tbInfo.Focus();
					return false;
				}
				switch (lclQueryType) {
					case gfrmQuery.eQueryType.Bin:
						// CheckBin receives the text box itself, not sInfo.
						if (!gmdlChecks.CheckBin(tbInfo)) {
							tbInfo.Focus();
							return false;
						}
						break;
					case gfrmQuery.eQueryType.LPSummary:
					case gfrmQuery.eQueryType.LPDetail:
						// Plate validation may rewrite sInfo, which is then written back to the
						// box.
						if (!gmdlChecks.ValidateLP(ref sInfo)) {
							return false;
						}
						tbInfo.Text = sInfo;
						break;
				}
			}
			return true;
		}

		/// <summary>
		/// The file is named from the query name, a "-" and a 14 digit timestamp, e.g. "SoQuery-"
		/// plus digits; wbResults_Navigated cuts the name at the first "-" to recover the query
		/// type.
		/// </summary>
		private void SaveHTML(string BO, string HTML) {
			qFile = gmdlSave.SaveToFile(HTML, BO + "-" + DateTime.Now.ToString("yyyyMMddHHmmss"), 
			                            "html");
		}

		private void SaveQuery(string BO, string XML) {
			qFile = gmdlSave.SaveToFile(XML, BO, "xml");
		}

		/// <summary>
		/// Enables or disables all five buttons and re-spreads them; Back and Fwd are then limited
		/// by the browser's history.
		/// </summary>
		private void Buttons(bool Enabled) {
			btnPost.Enabled = Enabled;
			btnBack.Enabled = Enabled;
			btnFwd.Enabled = Enabled;
			btnExit.Enabled = Enabled;
			btnReset.Enabled = Enabled;

			btnPost.Visible = true;
			btnBack.Visible = true;
			btnFwd.Visible = true;
			btnExit.Visible = true;
			btnReset.Visible = true;

			Window.HDistribute(btnPost, btnBack, btnFwd, btnReset, btnExit);
			btnBack.Enabled = Enabled && wbResults.CanGoBack;
			btnFwd.Enabled = Enabled && wbResults.CanGoForward;
		}

		private void NewPost() {
			NewPost(gfrmQuery.eQueryType.None);
		}

		/// <summary>
		/// Flow: guard, validate with SetInfo, disable buttons, build the request for the current
		/// type, post it, then save and show the HTML or report an error; buttons and inQuery are
		/// restored on every path.
		/// </summary>
		private void NewPost(gfrmQuery.eQueryType QueryType) {
			if (inQuery) {
				return;
			}
			inQuery = true;

			if (!SetInfo()) {
				inQuery = false;
				return;
			}
			if (AcceptResponse) {
				tbInfo.Text = "";
			}

			Buttons(false);
			// Recorded before posting so later links without a value can reuse it.
			LastInfo = sInfo;

			string sWhses = Warehouse;

			GlobalInfo.gblMessage.ShowMessage("Retrieving...");
			if (Warehouse != sWhses) {
				Warehouse = sWhses;
			}

			string s1 = "";
			gclsXML xml1 = null;
			// AskQuery is one shared instance; only XSL and IncludeCustomForms are assigned for
			// every post, the other option flags only in their own cases.
			AskQuery.XSL = XSL;
			AskQuery.IncludeCustomForms = true;
			switch (lclQueryType) {
				case gfrmQuery.eQueryType.PurchaseOrder:
					s1 = "PoQuery";
					xml1 = AskQuery.POQuery(sInfo);
					break;
				case gfrmQuery.eQueryType.SalesOrder:
					s1 = "SoQuery";
					xml1 = AskQuery.SOQuery(sInfo);
					break;
				case gfrmQuery.eQueryType.DispatchNote:
					s1 = "DispatchQuery";
					xml1 = AskQuery.DispatchQuery(sInfo);
					break;
				case gfrmQuery.eQueryType.StockCodeWithLot:
					s1 = "InvQuery";
					AskQuery.IncludeBins = true;
					AskQuery.IncludeLots = true;
					// With no warehouse given, the warehouse list from the QueryInvWhses setting
					// is used.
					if (string.IsNullOrEmpty(Warehouse)) {
						xml1 = AskQuery.STKQuery(sInfo, sInvWhses);
					} else {
						xml1 = AskQuery.STKQuery(sInfo, Warehouse);
					}
					break;
				case gfrmQuery.eQueryType.StockCode:
					s1 = "InvQuery";
					AskQuery.IncludeBins = true;
					AskQuery.IncludeLots = bInvLot;
					if (string.IsNullOrEmpty(Warehouse)) {
						xml1 = AskQuery.STKQuery(sInfo, sInvWhses);
					} else {
						xml1 = AskQuery.STKQuery(sInfo, Warehouse);
					}
					break;
				case gfrmQuery.eQueryType.LotNumber:
					s1 = "LotQuery";
					// Overrides the true set above with the lot custom-form setting.
					AskQuery.IncludeCustomForms = bLotCFF;
					xml1 = AskQuery.LotQuery(sInfo);
					break;
				case gfrmQuery.eQueryType.Serial:
					s1 = "SerialQuery";
					// A known stock code goes in the second argument with the flag false;
					// otherwise the entry is treated as a serial in the first argument with the
					// flag true.
					if (GlobalInfo.StockLookup.Lookup(sInfo)) {
						xml1 = AskQuery.SerialQuery("", sInfo, false);
					} else {
						xml1 = AskQuery.SerialQuery(sInfo, "", true);
					}
					break;
				case gfrmQuery.eQueryType.Job:
					s1 = "JobQuery";
					AskQuery.IncludeMaterialAllocations = bWipMA;
					AskQuery.IncludeMaterialTransactions = bWipMT;
					AskQuery.IncludeOperationAllocations = bWipOA;
					AskQuery.IncludeOperationTransactions = bWipOT;
					xml1 = AskQuery.JobQuery(sInfo);
					break;
				case gfrmQuery.eQueryType.Bin:
					s1 = "BinQuery";
					xml1 = AskQuery.BinQuery(sInfo);
					break;
				case gfrmQuery.eQueryType.LPSummary:
					s1 = "LPSummary";
					xml1 = AskQuery.LPQuery(sInfo, "Summary");
					break;
				case gfrmQuery.eQueryType.LPDetail:
					s1 = "LPDetail";
					xml1 = AskQuery.LPQuery(sInfo, "Plate");
					break;
				case gfrmQuery.eQueryType.LPList:
					s1 = "LPList";
					xml1 = AskQuery.LPQuery(sInfo, "List", "Plate");
					break;
				case gfrmQuery.eQueryType.LPListBySO:
					s1 = "LPListBySO";
					xml1 = AskQuery.LPQuery(sInfo, "List", "SalesOrder");
					break;
				case gfrmQuery.eQueryType.LPStockCode:
					s1 = "LPStockCode";
					xml1 = AskQuery.LPStockCodeQuery(sInfo);
					break;
				case gfrmQuery.eQueryType.RecommendedBin:
					s1 = "RecommendedBin";
					xml1 = AskQuery.RecommendedBinQuery(Warehouse, sInfo);
					break;
				case gfrmQuery.eQueryType.FIFOBuckets:
					s1 = "FIFOBuckets";
					xml1 = AskQuery.WhereReferenced(sInfo, "FIFOBuckets");
					break;
				case gfrmQuery.eQueryType.PalletCarton:
					s1 = "PalletCartonQuery";
					xml1 = AskQuery.PalletCartonQuery(sInfo);
					break;
				case gfrmQuery.eQueryType.Shipment:
					s1 = "Shipment";
					xml1 = AskQuery.ShipmentQuery(sInfo);
					break;
			}
			// Types with no case above, such as Customer or Warehouse, leave xml1 null, and so
			// does a builder that returns null; the post ends quietly with buttons restored.
			if (xml1 == null) {
				GlobalInfo.gblMessage.HideMessage();
				Buttons(true);
				inQuery = false;
				return;
			}
			// Parameters document sent alongside the query body: query name, XSL, device details
			// and SaveXML set to "Y".
			gclsXML xml = new gclsXML("Parameters");
			xml.AddTag("Query", s1);
			xml.AddTag("XSL", XSL);
			xml.AddDeviceInfo();
			xml.AddTag("SaveXML", "Y");
			xml.Close();
			string sResult = "";
			// Demo mode posts nothing: it points at a prebuilt page such as "SoQuery.html" in
			// SystemDir and uses a dummy non-empty result so the success branch runs without
			// saving.
			if (GlobalInfo.gblDemo == GlobalInfo.Demo.Yes) {
				qFile = gmdlMain.SystemDir + s1 + ".html";
				sResult = "<Dummy/>";
			} else {
				sResult = GlobalInfo.SYSPRO.Post("EDIQRY", xml.XMLString, xml1.XMLString);
			}
			GlobalInfo.gblMessage.HideMessage();
			// An empty result is treated as failure.
			if (sResult.Length > 0) {
				if (GlobalInfo.gblDemo != GlobalInfo.Demo.Yes) {
					SaveHTML(s1, sResult.Replace("a href=\"#", "a href=\"#"));
				}
				ShowResults();
				// Resets the entry box and label for the next lookup; wbResults_Navigated calls
				// Clear again once the page loads.
				Clear();
			} else {
				wbResults.Hide();
				DisplayError();
			}
			Buttons(true);
			inQuery = false;
		}

		/// <summary>
		/// Single entry point for the Show button, Enter in the box, activation with LookupCode and
		/// result links.
		/// </summary>
		internal void PostQuery() {
			NewPost();
		}

		#endregion
		private void btnPost_Click(object sender, EventArgs e) {
			PostQuery();
		}

		private void btnBack_Click(object sender, EventArgs e) {
			// Navigation errors are ignored so a history step never ends the screen.
			try {
				if (wbResults.CanGoBack) {
					wbResults.GoBack();
				}
			} catch { }
		}

		private void btnFwd_Click(object sender, EventArgs e) {
			try {
				if (wbResults.CanGoForward) {
					wbResults.GoForward();
				}
			} catch { }
		}

		/// <summary>
		/// Reset clears the entry and hides results but keeps Warehouse and XSL.
		/// </summary>
		private void btnReset_Click(object sender, EventArgs e) {
			ResetForm();
		}

		/// <summary>
		/// Exit also drops Warehouse and XSL before hiding and raising Closed; Selected is left as
		/// it is.
		/// </summary>
		private void btnExit_Click(object sender, EventArgs e) {
			ResetForm();
			Warehouse = "";
			XSL = "";
			this.Hide();
			OnClosed();
		}

		/// <summary>
		/// Shared by Reset and Exit.
		/// </summary>
		internal void ResetForm() {
			Clear();
			wbResults.Hide();
			try {
				// Outside demo mode, deletes every .html file in SystemDir, including saved
				// results; demo mode keeps its prebuilt pages. Any failure stops the loop silently.
				if (GlobalInfo.gblDemo != GlobalInfo.Demo.Yes) {
					string[] f = Directory.GetFileSystemEntries(gmdlMain.SystemDir, "*.html");
					foreach (string afile in f) {
						// Rebuilds the full path from SystemDir and the bare file name of each
						// match.
						File.Delete(Path.Combine(gmdlMain.SystemDir, Path.GetFileName(afile)));
					}
				}
			} catch { }
		}

		/// <summary>
		/// Runs once per activation: routes the global message display to this control's msg, then
		/// either queries a pending LookupCode or leaves select mode off.
		/// </summary>
		private void frm_Activated(object sender, EventArgs e) {
			if (bActive) {
				return;
			}
			GlobalInfo.gblMessage.Msg = msg;
			bActive = true;
			Selected = "";

			if (LookupCode.Length > 0) {
				tbInfo.Text = LookupCode;
				LookupCode = "";
				PostQuery();
			} else {
				AcceptResponse = false;
			}

            CallSetFocus cfocus = SetFocus;
            // Focus is posted with BeginInvoke so it is applied after the activation event has
            // finished, not during it.
            BeginInvoke(cfocus);
		}

        private void SetFocus()
        {
            tbInfo.Focus();
        }

		/// <summary>
		/// Clearing bActive lets the next activation run frm_Activated again; the signal image is
		/// dropped while inactive.
		/// </summary>
		private void frm_Deactivate(object sender, EventArgs e) {
			bActive = false;
			NetworkStatus.Image = null;
		}

		/// <summary>
		/// For hosts where the form's Load and Activated may not have run: builds the buttons if
		/// needed, then forces the activation logic by clearing bActive first.
		/// </summary>
		internal void VerifyLoad() {
			if (!bBtnsCreated) {
				frm_Load(null, null);
			}
			bActive = false;
			frm_Activated(null, null);
		}

		/// <summary>
		/// Runs its body once, guarded by bBtnsCreated, whether reached from Load or VerifyLoad.
		/// </summary>
		private void frm_Load(object sender, EventArgs e) {
			if (bBtnsCreated) {
				return;
			}
			bBtnsCreated = true;
			msg = new gcntlMsg();
			msg.Visible = false;
			this.Controls.Add(msg);
			msg.Setup();

			bInvLot = GlobalInfo.Info.IsYes("QueryInvLot", "", gclsInfo.eProgram.eUnknown);
			sInvWhses = GlobalInfo.Info.FindInfoString("QueryInvWhses", "", gclsInfo.eProgram.eUnknown);
			bLotCFF = GlobalInfo.Info.IsYes("QueryLotCFF", "", gclsInfo.eProgram.eUnknown);
			bWipMA = GlobalInfo.Info.IsYes("QueryWipMatAlloc", "", gclsInfo.eProgram.eUnknown);
			bWipMT = GlobalInfo.Info.IsYes("QueryWipMatTrans", "", gclsInfo.eProgram.eUnknown);
			bWipOA = GlobalInfo.Info.IsYes("QueryWipOpAlloc", "", gclsInfo.eProgram.eUnknown);
			bWipOT = GlobalInfo.Info.IsYes("QueryWipOpTrans", "", gclsInfo.eProgram.eUnknown);

			tbInfo.KeyPress += HandleKeyPress;

			cChain = new ControlChain(ChainForm);
			cChain.AddTB(tbInfo, eFieldType.Other);

			// Fonts are scaled by the display multiplier, e.g. a 9 point font with multiplier 1.5
			// becomes 13.5 points.
			lblInfo.Font = new System.Drawing.Font(lblInfo.Font.Name, Convert.ToSingle(lblInfo.Font.Size * (float)GlobalInfo.gblDisplayMultiplier), FontStyle.Regular);
			tbInfo.Font = new System.Drawing.Font(tbInfo.Font.Name, Convert.ToSingle(tbInfo.Font.Size * (float)GlobalInfo.gblDisplayMultiplier), FontStyle.Regular);

			// Buttons are created through the control chain in this order; Back and Fwd start
			// disabled until the browser has history.
			btnPost = cChain.CreateBTN(PanelBtns, "btnPost", "Show");
			btnBack = cChain.CreateBTN(PanelBtns, "btnBack", "Back");
			btnBack.Enabled = false;
			btnFwd = cChain.CreateBTN(PanelBtns, "btnFws", "Fwd");
			btnFwd.Enabled = false;
			btnReset = cChain.CreateBTN(PanelBtns, "btnReset", "Reset");
			btnExit = cChain.CreateBTN(PanelBtns, "btnExit", "Exit");
			// OrgBtnWidth is taken here, before any shrinking by ResizeAll.
			PanelBtns.Height = btnExit.Height;
			OrgBtnWidth = btnPost.Width;

			// Each focus change is reported to the chain so it knows which control is current.
			tbInfo.GotFocus += HandleFocus;
			btnPost.GotFocus += HandleFocus;
			btnReset.GotFocus += HandleFocus;
			btnExit.GotFocus += HandleFocus;
			btnBack.GotFocus += HandleFocus;
			btnFwd.GotFocus += HandleFocus;

			btnPost.Click += btnPost_Click;
			btnReset.Click += btnReset_Click;
			btnBack.Click += btnBack_Click;
			btnFwd.Click += btnFwd_Click;
			btnExit.Click += btnExit_Click;
		}

		/// <summary>
		/// Enter or line feed is consumed; other keys pass through unchanged.
		/// </summary>
		private void HandleKeyPress(object sender, KeyPressEventArgs e) {
			e.Handled = false;
			if ((e.KeyChar == '\r') || (e.KeyChar == '\n')) {
				e.Handled = true;
                // When the chain's current name is "tbInfo", Enter either returns the raw text as
                // Selected without validation or posts the query; otherwise focus moves to the
                // next control in the chain.
                if (cChain.Name == "tbInfo")
                {
                    if (AcceptResponse)
                    {
                        Selected = tbInfo.Text;
                        OnClosed();
                    }
                    else
                    {
                        PostQuery();
                    }
                }
                else
                {
					cChain.After().Focus();
				}
			}
		}

		private void HandleFocus(object sender, EventArgs e) {
			cChain.Find(sender);
		}

		#region "Results Navigation"
		/// <summary>
		/// Stops the waiting state, updates Back and Fwd, and recovers the query type from the
		/// page's file name so the label matches when stepping through history.
		/// </summary>
		private void wbResults_Navigated(object sender, WebBrowserNavigatedEventArgs e) {
			Window.Waiting(false);
			if (wbResults.Url == null) {
				gmdlUtility.WriteDebug("gfrmQuery.wbResults_Navigated", "URL is null");
			} else {
				gmdlUtility.WriteDebug("gfrmQuery.wbResults_Navigated", "URL: " + wbResults.Url.ToString());
			}

			if (btnBack != null) {
				btnBack.Enabled = wbResults.CanGoBack;
			}
			if (btnFwd != null) {
				btnFwd.Enabled = wbResults.CanGoForward;
			}
			string s1 = "";
			if (wbResults.Url != null) {
				s1 = Path.GetFileName(wbResults.Url.ToString());
			}
			if (s1 == null) {
				gmdlUtility.WriteDebug("gfrmQuery.wbResults_Navigated", "sType is null");
			} else {
				gmdlUtility.WriteDebug("gfrmQuery.wbResults_Navigated", "stype: " + s1.ToString());
			}
			if (!string.IsNullOrEmpty(s1)) {
				// Only saved result names contain "-": "LotQuery-" plus digits gives "LotQuery"
				// and the LotNumber type; demo pages such as "SoQuery.html" have no "-" and leave
				// the type unchanged.
				if (s1.IndexOf("-") > -1) {
					s1 = s1.Substring(0, s1.IndexOf("-"));
					switch (s1) {
						case "PoQuery":
							lclQueryType = gfrmQuery.eQueryType.PurchaseOrder;
							break;
						case "SoQuery":
							lclQueryType = gfrmQuery.eQueryType.SalesOrder;
							break;
						case "DispatchQuery":
							lclQueryType = gfrmQuery.eQueryType.DispatchNote;
							break;
						case "InvQuery":
							lclQueryType = gfrmQuery.eQueryType.StockCode;
							break;
						case "LotQuery":
							lclQueryType = gfrmQuery.eQueryType.LotNumber;
							break;
						case "SerialQuery":
							lclQueryType = gfrmQuery.eQueryType.Serial;
							break;
						case "JobQuery":
							lclQueryType = gfrmQuery.eQueryType.Job;
							break;
						case "BinQuery":
							lclQueryType = gfrmQuery.eQueryType.Bin;
							break;
						case "LPSummary":
							lclQueryType = gfrmQuery.eQueryType.LPSummary;
							break;
						case "LPDetail":
							lclQueryType = gfrmQuery.eQueryType.LPDetail;
							break;
						case "LPList":
							lclQueryType = gfrmQuery.eQueryType.LPList;
							break;
						case "LPListBySO":
							lclQueryType = gfrmQuery.eQueryType.LPListBySO;
							break;
						case "LPStockCode":
							lclQueryType = gfrmQuery.eQueryType.LPStockCode;
							break;
						case "RecommendedBin":
							lclQueryType = gfrmQuery.eQueryType.RecommendedBin;
							break;
						case "PalletCarton":
							lclQueryType = gfrmQuery.eQueryType.PalletCarton;
							break;
					}
				}
			}
			Clear();
		}

		/// <summary>
		/// Handles fragment links only: an empty fragment or one not starting with "#" lets
		/// navigation go ahead as normal.
		/// </summary>
		private void wbResults_Navigating(object sender, WebBrowserNavigatingEventArgs e) {
			string sType = gmdlUtility.FindUriFragment(e.Url);
			gmdlUtility.WriteDebug("gfrmQuery.wbResults_Navigating", "URL: " + e.Url.ToString());
			gmdlUtility.WriteDebug("gfrmQuery.wbResults_Navigating", "Fragment: " + sType);
			if (sType.Length == 0) {
				return;
			}
			if (!sType.StartsWith("#")) {
				return;
			}
			string s1 = null;
			string s2 = null;

			// Splits at the first "-": "#so-123" gives type "so" and value "123", so the value may
			// itself contain "-"; "#bin" alone gives type "bin" and reuses LastInfo. Only the type
			// is lower-cased.
			int i = sType.IndexOf("-");
			if (i == -1) {
				s1 = sType.Substring(1).ToLower();
				s2 = LastInfo;
			} else {
				s1 = sType.Substring(1, i - 1).ToLower();
				s2 = sType.Substring(i + 1);
			}

			gfrmQuery.eQueryType qt = gfrmQuery.eQueryType.None;

			switch (s1) {
				case "bin":
					qt = gfrmQuery.eQueryType.Bin;
					break;
				case "job":
					qt = gfrmQuery.eQueryType.Job;
					break;
				case "lot":
					qt = gfrmQuery.eQueryType.LotNumber;
					break;
				case "lpd":
					qt = gfrmQuery.eQueryType.LPDetail;
					break;
				case "lps":
					qt = gfrmQuery.eQueryType.LPSummary;
					break;
				case "lpstk":
					qt = gfrmQuery.eQueryType.LPStockCode;
					break;
				case "po":
					qt = gfrmQuery.eQueryType.PurchaseOrder;
					break;
				case "ser":
					qt = gfrmQuery.eQueryType.Serial;
					break;
				case "so":
					qt = gfrmQuery.eQueryType.SalesOrder;
					break;
				case "dn":
					qt = gfrmQuery.eQueryType.DispatchNote;
					break;
				case "stk":
					qt = gfrmQuery.eQueryType.StockCode;
					break;
				case "wh":
					qt = gfrmQuery.eQueryType.Warehouse;
					break;
				// Returns the value to the host without a query.
				case "sel":
					Selected = s2;
					e.Cancel = true;
					OnClosed();
					break;
				case "lbl":
					PrintLabel(s2);
					e.Cancel = true;
					break;
				// Runs the script and logs off; the current page stays.
				case "vbs":
					PerformVBS(s2);
					GlobalInfo.SYSPRO.Logoff();
					e.Cancel = true;
					break;
				case "vbq":
					if (PerformVBS(s2)) {
						// Script output replaces the current page.
						qFile = gmdlSave.SaveToFile(Post.XMLOut, "vbq", "html");
						ShowResults();
					}
					GlobalInfo.SYSPRO.Logoff();
					e.Cancel = true;
					break;
				case "pc":
					qt = gfrmQuery.eQueryType.PalletCarton;
					break;
				case "img":
					// Keeps the next Clear from pulling focus back to the entry box while the web
					// address is shown.
					SkipNextClearRefocus = true;
					e.Cancel = true;
					GlobalInfo.ShowWebAddressForStockCode(s2);
					break;
			}
			// For a query type, the value goes into the entry box with "%20" turned into spaces,
			// because NewPost reads its input from the box through SetInfo.
			if (qt != gfrmQuery.eQueryType.None) {
				lclQueryType = qt;
				tbInfo.Text = s2.Replace("%20", " ");
				e.Cancel = true;
				PostQuery();
			}
		}

		/// <summary>
		/// Request format is "name/title/icon", with title and icon URL-unescaped, e.g.
		/// "Run/My%20Title" gives title "My Title". Returns true only when PerformCustom succeeds
		/// and leaves no ErrorMessage.
		/// </summary>
		private bool PerformVBS(string VBSInfo) {
			if (VBSInfo.Length == 0) {
				Window.mBoxError("Invalid VBScript request");
				return false;
			}
			string[] sParms = VBSInfo.Split('/');
			string sTitle = "";
			string sIcon = "Performing VBScript";

			if (sParms.Length > 1) {
				sTitle = Uri.UnescapeDataString(sParms[1]);
			}
			if (sParms.Length > 2) {
				sIcon = Uri.UnescapeDataString(sParms[2]);
			}
			if (Post.PerformCustom(sParms[0], sTitle, sIcon)) {
				if (Post.ErrorMessage.Length > 0) {
					Window.mBox(Post.ErrorMessage);
					return false;
				}
			} else {
				Window.mBoxPostError();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Unescapes, then splits into "key=value" pairs on "/", e.g. "lp=P1/type=A" sets Plate to
		/// "P1" and LabelType to "A"; unknown keys are ignored.
		/// </summary>
		private void PrintLabel(string LabelInfo) {
			Post.Clear();
			string[] Parms = Uri.UnescapeDataString(LabelInfo).Split('/');
			int i = 0;
			string[] t = null;
			for (i = 0; i <= Parms.GetUpperBound(0); i++) {
				t = Parms[i].Split('=');
				switch (t[0].ToLower()) {
					case "lp":
						Post.Plate = t[1];
						break;
					case "so":
						Post.SO = t[1];
						break;
					case "po":
						Post.PO = t[1];
						break;
					case "job":
						Post.Job = t[1];
						break;
					case "type":
						Post.LabelType = t[1];
						break;
					case "code":
						Post.LabelCode = t[1];
						break;
					case "ct":
						Post.Container = t[1];
						break;
					case "pc":
						Post.PalletCarton = t[1];
						break;
				}
			}
			Post.PerformEDISCL();
		}
		#endregion
		/// <summary>
		/// Raised on Exit, on Enter in AcceptResponse mode and by "#sel" links; the host reads
		/// Selected afterwards.
		/// </summary>
		internal event EventHandler Closed;

		private void OnClosed() {
			if (Closed != null) {
				Closed(this, new EventArgs());
			}
		}

		#region "Designer"
		private System.ComponentModel.IContainer components;
		private WebBrowser _wbResults;
		internal PictureBox imgSignal;
		internal Panel PanelBtns;
		internal Panel PanelEntry;
		internal TextBoxStyled tbInfo;
		internal Label lblInfo;

		/// <summary>
		/// Moves the Navigated and Navigating handlers to whatever browser is assigned, so the
		/// assignment in InitializeComponent wires them.
		/// </summary>
		internal WebBrowser wbResults {
			get { return _wbResults; }
			set {
				if (_wbResults != null) {
					_wbResults.Navigated -= wbResults_Navigated;
					_wbResults.Navigating -= wbResults_Navigating;
				}
				_wbResults = value;
				if (_wbResults != null) {
					_wbResults.Navigated += wbResults_Navigated;
					_wbResults.Navigating += wbResults_Navigating;
				}
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out a 240 by 268 base design passed through Scaling.Scaled; ResizeAll later moves
		/// and sizes these controls to the real size.
		/// </summary>
		private void InitializeComponent() {
			wbResults = new WebBrowser();
			imgSignal = new PictureBox();
			PanelBtns = new Panel();
			PanelEntry = new Panel();
			tbInfo = new TextBoxStyled();
			lblInfo = new Label();
			((System.ComponentModel.ISupportInitialize)imgSignal).BeginInit();
			PanelEntry.SuspendLayout();
			this.SuspendLayout();

			wbResults.Location = Scaling.Scaled(new Point(3, 31));
			wbResults.Name = "wbResults";
			wbResults.Size = Scaling.Scaled(new Size(235, 209));
			wbResults.TabIndex = 0;

			imgSignal.Location = Scaling.Scaled(new Point(219, 245));
			imgSignal.Name = "imgSignal";
			imgSignal.Size = Scaling.Scaled(new Size(16, 18));
			imgSignal.TabIndex = 1;
			imgSignal.TabStop = false;

			PanelBtns.Location = Scaling.Scaled(new Point(6, 243));
			PanelBtns.Name = "PanelBtns";
			PanelBtns.Size = Scaling.Scaled(new Size(209, 21));
			PanelBtns.TabIndex = 54;
			PanelBtns.BackColor = GlobalInfo.gblBackColor;

			PanelEntry.Controls.Add(tbInfo);
			PanelEntry.Controls.Add(lblInfo);
			PanelEntry.Location = new Point(1, 1);
			PanelEntry.Name = "PanelEntry";
			PanelEntry.Size = Scaling.Scaled(new Size(237, 25));
			PanelEntry.TabIndex = 55;
			PanelEntry.BackColor = GlobalInfo.gblBackColor;

			tbInfo.Location = Scaling.Scaled(new Point(84, 2));
			tbInfo.Name = "tbInfo";
			tbInfo.Size = Scaling.Scaled(new Size(150, 20));
			tbInfo.TabIndex = 55;

			lblInfo.Location = Scaling.Scaled(new Point(3, 4));
			lblInfo.Name = "lblInfo";
			lblInfo.Size = Scaling.Scaled(new Size(75, 20));
			lblInfo.TabIndex = 54;
			lblInfo.Text = GlobalInfo.Translation.Translate("Query Info");
			lblInfo.TextAlign = ContentAlignment.TopRight;

			this.BackColor = GlobalInfo.gblBackColor;
			this.Size = Scaling.Scaled(new Size(240, 268));
			this.Controls.Add(PanelEntry);
			this.Controls.Add(PanelBtns);
			this.Controls.Add(wbResults);
			this.Controls.Add(imgSignal);
			this.Name = "gfrmQuery";
			this.Text = GlobalInfo.Translation.Translate("Query");
			((System.ComponentModel.ISupportInitialize)imgSignal).EndInit();
			PanelEntry.ResumeLayout(false);
			this.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
