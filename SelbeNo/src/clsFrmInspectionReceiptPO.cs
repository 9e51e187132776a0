/*
 * A Windows Forms entry screen for receiving purchase order lines into inspection. On load it
 * builds its field chain from configuration. Each stock code entered can be looked up on the PO to
 * find the matching line; the entries are then validated into the shared Post object and the
 * receipt is posted. Post is shared state: CheckPost clears and refills it, CheckStockInPO sets
 * its line number, and PerformPost posts from it and, when configured, issues a subcontract labour
 * transaction to the line's job. The line fields that CheckStockInPO fills (warehouse, outstanding
 * quantity, UOM, job, operation, price, GL code) are read later by CheckPost, PerformPost and
 * PerformAutoLabor, so the PO lookup has to run first for those values to be current.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Text;

namespace SelbeNo
{
	internal class clsFrmInspectionReceiptPO : DirectForm
	{

		/// <summary>
		/// Labour posting mode, read from the LaborPosting setting. POPricing posts labour like Yes
		/// but also overwrites the subcontract value with price times received quantity.
		/// </summary>
		private enum eAutoJobPost
		{
			No,
			Yes,
			POPricing
		}

		AskQueryClass AskQuery = new AskQueryClass();

		/// <summary>
		/// True when the ClosedPOLines setting is "Prompt". It lets PerformPost offer a forced
		/// retry when the receipt fails with error 250073.
		/// </summary>
		private bool bClosedPOLines;

		/// <summary>
		/// Backing field for tbWarehouse. The setter unhooks LostFocus from the old textbox before
		/// hooking the new one, so only one control is wired. It stays null when WhseFlag is
		/// "Auto", and the warehouse then comes from the matched PO line.
		/// </summary>
		private myControls.myTextbox withEventsField_tbWH;
		private myControls.myTextbox tbWarehouse {
			get { return withEventsField_tbWH; }
			set {
				if (withEventsField_tbWH != null) {
					withEventsField_tbWH.LostFocus -= tbWH_LostFocus;
				}
				withEventsField_tbWH = value;
				if (withEventsField_tbWH != null) {
					withEventsField_tbWH.LostFocus += tbWH_LostFocus;
				}
			}
		}

		private myControls.myTextbox tbLotExpiry;
		private myControls.myTextbox tbDeliveryNote;
		private string sLotsOption;
		private string sBinsOption;
		private string sBinsDefault;
		private string sWhseFlag;
		private gclsCFF CFF;
		private string sAutoSerial;
		private bool bLabels;
		private bool bRealTime;

		private bool bSerialize;
		private bool bDispQty;
		private bool bDispUOM;

		/// <summary>
		/// These hold values from the matched PO line, which CheckStockInPO resets and refills.
		/// </summary>
		private string sLineStk = string.Empty;
		private string sLineWH = string.Empty;
		private string sLineUOM = string.Empty;

		private string sUOM;
		private string sPO;
		/// <summary>
		/// Outstanding quantity of the matched line. It is compared with Post.Quantity for overage
		/// checks and to decide whether the subcontract operation is complete.
		/// </summary>
		private decimal dLineQty;
		private decimal dPrice;

		private string sJob = string.Empty;
		private string sOperation = string.Empty;

		private string sDesc = string.Empty;

		/// <summary>
		/// Destination warehouse used for non-stocked receipts, which are entered with the
		/// warehouse "**".
		/// </summary>
		private string sNonStockedWhse;
		/// <summary>
		/// Whether Stock_Event must query the PO each time a stock code is entered.
		/// </summary>
		private bool bNeedLookup;
		private string sJobGLCode = string.Empty;
		private gclsInfo.eOverage OverageFlag;
		private decimal OveragePct;
		private eAutoJobPost AutoJobPost;
		private string sGLCode = string.Empty;
		private bool bInspection;
		private string sAutoJobPost = string.Empty;
		private string sEmployee = string.Empty;
		private bool bGRNDisplay;

		/// <summary>
		/// Load is wired before Start, so frm_Load runs when the form is first shown.
		/// </summary>
		public clsFrmInspectionReceiptPO()
			: base(gclsInfo.eProgram.eInspectionReceiptPO)
		{
			Load += frm_Load;
			Start("PoInspectionReceiving", "PO Inspection Receiving");
		}




		internal override void Clear()
		{
			Clear(true);
		}

		/// <summary>
		/// A partial clear (ClearAll false) keeps the PO and warehouse and moves focus to the stock
		/// code for the next line. A full clear also resets them and focuses the PO.
		/// </summary>
		internal override void Clear(bool ClearAll)
		{
			Post.Clear();
			sLineUOM = string.Empty;
			dLineQty = 0;
			tbStdStock.Clear();
			ClearTB(tbQuantity, "1", cChain.CommonParameters.DefaultQty == gclsInfo.eDefaultQty.One);
			// With the "Single" bins option a partial clear keeps the bin, so successive lines go
			// to the same bin.
			if (sBinsOption != "Single" | ClearAll) {
				if (tbBin != null) {
					tbBin.Clear();
					// When a warehouse field exists, the bin's enabled state is reset only on a
					// full clear.
					if (tbWarehouse == null) {
						tbBin.Enabled = true;
						Window.SetFieldBkgrd(tbBin);
					}
				}
			}
			if (tbSerial != null) {
				tbSerial.Clear();
				tbSerial.Enabled = true;
				Window.SetFieldBkgrd(tbSerial);
			}
			if (tbLot != null) {
				tbLot.Clear();
				tbLot.Enabled = true;
				Window.SetFieldBkgrd(tbLot);
			}
			ClearNoteAndReference(ClearAll);
			if (CFF != null) {
				CFF.Clear();
			}
			if (tbLabelCode != null) {
				tbLabelCode.Clear();
			}
			if (tbLabelQty != null) {
				tbLabelQty.Clear();
				tbLabelQty.Text = "1";
			}
			if (tbLotExpiry != null) {
				tbLotExpiry.Clear();
			}
			if (tbDeliveryNote != null) {
				tbDeliveryNote.Clear();
			}
			if (ClearAll) {
				tbPO.Clear();
				if (tbWarehouse != null) {
					tbWarehouse.Clear();
					if (tbBin != null) {
						tbBin.Enabled = true;
						Window.SetFieldBkgrd(tbBin);
					}
				}
				cChain.ToFocus = tbPO;
			} else {
				cChain.ToFocus = tbStdStock;
			}
			cChain.ForceFocus();
		}

		/// <summary>
		/// Resets Post, then runs each check in turn and returns false at the first one that fails.
		/// Later steps read Post.Warehouse, Post.Quantity and Post.PO, and rely on the earlier
		/// checks to have set them.
		/// </summary>
		private bool CheckPost()
		{
			Post.Clear();
			if (!gmdlChecks.CheckPO(tbPO)) {
				return false;
			}
			// With no warehouse field, the warehouse of the line found by the last PO lookup is
			// used.
			if (tbWarehouse == null) {
				Post.Warehouse = sLineWH;
			} else if (tbWarehouse.Text == "**") {
				Post.Warehouse = "**";
			} else if (!gmdlChecks.CheckWH(tbWarehouse)) {
				return false;
			}
			// "**" marks a non-stocked receipt: the stock code is taken as typed and the receipt
			// goes to the configured non-stocked warehouse.
			if (Post.Warehouse == "**") {
				Post.StockCode = tbStdStock.Text;
				Post.DestinationWarehouse = sNonStockedWhse;
			} else if (!gmdlChecks.CheckStk(tbStdStock)) {
				return false;
			} else {
				Post.Inspection = GlobalInfo.StockLookup.Inspection == gclsStockCodes.eInspection.Yes;
			}
			if (Post.Warehouse != "**") {
				if (!gmdlChecks.CheckStk(tbStdStock)) {
					return false;
				}
				Post.Inspection = GlobalInfo.StockLookup.Inspection == gclsStockCodes.eInspection.Yes;
			}
			if (!gmdlChecks.CheckQty(tbQuantity)) {
				return false;
			}
			// dLineQty stays 0 unless a PO lookup has run for this entry.
			if (!gmdlChecks.CheckOverage(OverageFlag, OveragePct, dLineQty, Post.Quantity)) {
				return false;
			}
			if (tbBin != null) {
				if (!gmdlChecks.CheckBin(tbBin)) {
					return false;
				}
			}
			// With "Default" bins no bin field is created, and the configured default bin is used.
			if (sBinsOption == "Default") {
				Post.Bin = sBinsDefault;
			}
			if (tbLot != null) {
				if (!gmdlChecks.CheckLot(tbLot)) {
					return false;
				}
			}
			// "UsePO" makes the lot number equal to the PO number.
			if (sLotsOption == "UsePO") {
				Post.Lot = Post.PO;
			}
			if (tbLotExpiry != null) {
				// CheckDate receives the current expiry by reference and may rewrite it; the
				// result is stored whether or not the check passes.
				string d = Post.LotExpiry;
				if (!gmdlChecks.CheckDate(tbLotExpiry, ref d)) {
					Post.LotExpiry = d;
					return false;
				} else {
					Post.LotExpiry = d;
				}
			}
			if (tbDeliveryNote != null) {
				Post.AddExtraXMLIn("DeliveryNote", tbDeliveryNote.Text);
			}

			// A typed serial covers the whole quantity. Without a serial field, the AutoSerial
			// value is applied only when the last looked-up stock item is serialised.
			if (tbSerial != null) {
				if (tbSerial.Text.Length > 0) {
					Post.AddSerial(tbSerial.Text, Post.Quantity);
				}
			} else if (sAutoSerial.Length > 0) {
				if (GlobalInfo.StockLookup.Serials != gclsStockCodes.eSerials.None) {
					Post.AutoSerial = true;
					Post.AddSerial(sAutoSerial, Post.Quantity);
				}
			}
			if (!gmdlChecks.CheckRef(tbReference)) {
				return false;
			}
			if (!gmdlChecks.CheckNote(tbNote)) {
				return false;
			}
			Post.CFFClass = CFF;
			Post.UOM = sLineUOM;
			if (bLabels) {
				Post.Labels = bLabels;
				if (tbLabelCode != null) {
					Post.LabelCode = tbLabelCode.Text;
				}
				if (tbLabelQty != null) {
					// A non-numeric label quantity fails the check.
					int labelCount;
					// Label quantity is parsed only when its field exists; without the field,
					// LabelCount is left as it is.
					if (!int.TryParse(tbLabelQty.Text, out labelCount)) {
						Window.mBox("Invalid label quantity");
						tbLabelQty.Focus();
						return false;
					}
					Post.LabelCount = labelCount;
				}
			}
			return true;
		}

		/// <summary>
		/// Validates, stores the entry with SavePOReceipt, then clears the line fields while
		/// keeping the PO.
		/// </summary>
		private bool PerformSave()
		{
			if (!CheckPost()) {
				return false;
			}
			Post.SavePOReceipt();
			Clear(false);
			return true;
		}

		/// <summary>
		/// When saved entries exist, the current screen is saved first, but only if something
		/// beyond the default quantity was typed. Otherwise the current entry is just validated.
		/// After that the receipt is posted, with retries for known errors and warnings.
		/// </summary>
		public override bool PerformPost()
		{
			bool retBool = false;
			if (Post.SaveActive()) {
				// The operators are non-short-circuit | and &. Example: with DefaultQty One, an
				// empty stock code and quantity "1" count as blank, so nothing extra is saved,
				// while quantity "5" triggers a save.
				if (tbStdStock.TextLength > 0 | (tbQuantity.TextLength > 0 & !(cChain.CommonParameters.DefaultQty == gclsInfo.eDefaultQty.One & tbQuantity.Text == "1"))) {
					if (!PerformSave()) {
						return retBool;
					}
				}
			} else if (!CheckPost()) {
				return retBool;
			}
			Post.RealTimeGL = bRealTime;
			Post.LedgerCode = sGLCode;
			// The job GL code replaces the line's GL code only for non-stocked lines that carry
			// both a job and an operation.
			if (CheckJobPost()) {
				if (!string.IsNullOrEmpty(sJobGLCode)) {
					Post.LedgerCode = sJobGLCode;
				}
			}
			if (!PostVerify()) {
				return false;
			}
			// An EndPost script response ends without posting, but the line is still cleared.
			if (ScriptResponse == Post.ScriptActionResponse.EndPost) {
				Clear(false);
				return true;
			}
			if (bInspection) {
				Post.Inspection = true;
			}
			// Requests the GRN in the response; it is read after all retries have run.
			Post.AddReturn("Grn");
			Post.PerformPOReceipt();
			// On error 250089 the receipt is retried with Inspection forced on.
			if (Post.ErrorExists(250089)) {
				Post.Inspection = true;
				Post.PerformPOReceipt();
			}
			cChain.LastVisible = true;
			tbPO.Focus();
			// When only warnings came back, the user confirms through CheckWarnings and the post
			// is retried ignoring warnings. Declining returns without clearing the entry.
			if (Post.WarningsOnly) {
				if (Post.CheckWarnings()) {
					Post.ForceIgnoreWarnings = true;
					Post.PerformPOReceipt();
				} else {
					return retBool;
				}
			}
			// CheckStockInPO runs the line lookup again and overwrites the line fields before the
			// user is asked.
			if (Post.ErrorExists(250073) & bClosedPOLines) {
				if (CheckStockInPO()) {
					if (MessageBoxF.Show("Post to closed PO line?", "PO Posting", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes) {
						Post.ForceIgnoreWarnings = true;
						Post.PerformPOReceipt();
					}
				}
			}
			string sGrn = Post.GetReturnValue("Grn");
			// Labour is posted only after the receipt itself succeeded.
			if (!Post.PostError) {
				if (AutoJobPost != eAutoJobPost.No) {
					PerformAutoLabor();
				}
			}
			// The entry is cleared only when no post error was shown.
			if (!Window.mBoxPostError()) {
				if (bGRNDisplay & !string.IsNullOrEmpty(sGrn)) {
					Window.mBox("GRN Assigned : " + sGrn);
				}
				Clear(false);
			}

			Post.ClearSave();
			return retBool;
		}

		/// <summary>
		/// True only for a non-stocked ("**") receipt whose line has both a job and a subcontract
		/// operation.
		/// </summary>
		private bool CheckJobPost()
		{
			if (sJob.Length == 0 | sOperation.Length == 0 | Post.Warehouse != "**") {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true when there is no labour to post. Otherwise it builds a labour issue through
		/// Post and reshapes the XML before posting it.
		/// </summary>
		private bool PerformAutoLabor()
		{
			if (!CheckJobPost()) {
				return true;
			}
			GlobalInfo.gblMessage.ShowMessage("Issuing subcontract operation to job...");
			string sXML = string.Empty;
			Post.Job = sJob;
			Post.Operation = sOperation;
			Post.IssueSubContractLabor = true;
			Post.Employee = sEmployee;
			Post.BuildLaborIssue(ref sXML);
			GlobalInfo.gblMessage.HideMessage();
			if (Window.mBoxPostError()) {
				return false;
			}
			// Both Replace calls act on every occurrence, so each Item element gets its own
			// LEmployee tag.
			sXML = sXML.Replace("IssueDetails", "PostLabour");
			sXML = sXML.Replace("</Item>", "<LEmployee>" + sEmployee + "</LEmployee></Item>");
			XmlDocument xm = new XmlDocument();
			xm.XmlResolver = null;
			try {
				xm.Load(new StringReader(sXML));
			} catch {
			}
			// A receipt that differs from the outstanding quantity marks the operation as not
			// completed. Example: 10 outstanding and 4 received gives "N".
			if (dLineQty != Post.Quantity) {
				xm.GetElementsByTagName("OperCompleted").Item(0).InnerText = "N";
			}
			if (AutoJobPost == eAutoJobPost.POPricing) {
				// Example: price 2.5 and quantity 3 give 7.5, formatted "#.##" as "7.5".
				xm.GetElementsByTagName("SubcontractValue").Item(0).InnerText = (dPrice * Post.Quantity).ToString("#.##");
			}
			sXML = xm.InnerXml;
			xm = null;
			GlobalInfo.gblMessage.ShowMessage();
			Post.PerformLaborIssue(sXML);
			GlobalInfo.gblMessage.HideMessage();
			if (Window.mBoxPostError()) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Queries the PO with PORQRY and returns true when a merchandise line matches the stock
		/// code and, if one is set, the warehouse. Post.Line is set either way, and to 0 on no
		/// match.
		/// </summary>
		private bool CheckStockInPO()
		{
			GlobalInfo.gblMessage.ShowMessage("Checking purchase order");
			string sResponse = GlobalInfo.SYSPRO.Query("PORQRY", AskQuery.POQuery(Post.PO).XMLString);
			if (Window.mBoxCommError("Querying Purchase Order", false)) {
				return false;
			}
			int iLine = 0;
			sPO = Post.PO;
			sLineStk = string.Empty;
			sLineWH = string.Empty;
			dLineQty = 0;
			sLineUOM = string.Empty;
			sJob = string.Empty;
			sOperation = string.Empty;
			bInspection = false;
			sGLCode = string.Empty;
			XmlDocument xm = new XmlDocument();
			xm.XmlResolver = null;
			try {
				xm.Load(new StringReader(sResponse));
			} catch {
			}
			// Only lines whose first child is Merchandise are read. When no line matches, the
			// fields keep the values of the last line read.
			foreach (XmlNode poLine in xm.GetElementsByTagName("PurchaseOrderLine")) {
				if (poLine.ChildNodes.Item(0).Name == "Merchandise") {
					foreach (XmlNode tag in poLine.ChildNodes.Item(0).ChildNodes) {
						switch (tag.Name) {
							case "Line":
								// The match is cleared by resetting iLine on a mismatch, so the
								// Line tag must come before MStockCode and MWarehouse within a
								// line.
								iLine = System.Convert.ToInt32(tag.InnerText);
								break;
							case "MStockCode":
								sLineStk = tag.InnerText;
								if (tag.InnerText != Post.StockCode) {
									iLine = 0;
								}
								break;
							case "MStockDes":
								sDesc = tag.InnerText;
								break;
							case "MWarehouse":
								sLineWH = tag.InnerText;
								// An empty Post.Warehouse matches any warehouse.
								if (Post.Warehouse.Length > 0) {
									if (tag.InnerText != Post.Warehouse) {
										iLine = 0;
									}
								}
								break;
							case "MOutstandingQty":
								dLineQty = System.Convert.ToDecimal(tag.InnerText);
								break;
							case "MOrderUom":
								sLineUOM = tag.InnerText;
								break;
							case "MStockingUom":
								sUOM = tag.InnerText;
								break;
							case "MJob":
								sJob = tag.InnerText;
								break;
							case "MSubcontractOp":
								sOperation = tag.InnerText;
								break;
							case "ReceiptIntoFlag":
								bInspection = tag.InnerText == "I";
								break;
							case "MPrice":
								dPrice = System.Convert.ToDecimal(tag.InnerText);
								break;
							case "MGlCode":
								sGLCode = tag.InnerText;
								break;
						}
					}
					if (iLine > 0) {
						// The loop stops at the first matching line.
						break;
					}
				}
			}
			Post.Line = iLine;
			if (iLine > 0) {
				tbStdStock.Description.Text = sDesc;
				// With no warehouse field, the line's warehouse is adopted, and the bin check and
				// serial/lot setup follow it.
				if (tbWarehouse == null) {
					Post.Warehouse = sLineWH;
					if (tbBin != null) {
						cChain.CheckBinsByWhse(sLineWH, tbBin);
					}
					if (sLineWH != "**") {
						cChain.SetSerialLotECC(GlobalInfo.StockLookup.Lookup(sLineStk));
					}
				}
				// Non-stocked lines disable serial and lot entry.
				if (sLineWH == "**") {
					if (tbSerial != null) {
						tbSerial.Enabled = false;
						Window.SetFieldBkgrd(tbSerial);
					}
					if (tbLot != null) {
						tbLot.Enabled = false;
						Window.SetFieldBkgrd(tbLot);
					}
				}
			}
			GlobalInfo.gblMessage.HideMessage();
			return iLine > 0;
		}

		/// <summary>
		/// Reads the program settings and creates only the fields those options need. Fields that
		/// are not created stay null, and the null checks elsewhere rely on that.
		/// </summary>
		private void frm_Load(object sender, EventArgs e)
		{
			if (!StartLoad()) {
				return;
			}
			bClosedPOLines = GlobalInfo.Info.FindInfoString("ClosedPOLines", string.Empty, EProgram) == "Prompt";
			sLotsOption = GlobalInfo.Info.FindInfoString("RecLots", string.Empty, EProgram);
			// An empty RecLots setting defaults to "Ask", so the lot field is shown.
			if (sLotsOption.Length == 0) {
				sLotsOption = "Ask";
			}
			sBinsOption = GlobalInfo.Info.FindInfoString("RecBins", string.Empty, EProgram);
			if (sBinsOption == "Default") {
				sBinsDefault = GlobalInfo.Info.FindInfoString("RecBinsDefault", string.Empty, EProgram);
			} else {
				sBinsDefault = string.Empty;
			}
			sWhseFlag = GlobalInfo.Info.FindInfoString("WhseFlag", string.Empty, EProgram);
			sJobGLCode = GlobalInfo.Info.FindInfoString("JobGL", string.Empty, EProgram);
			sAutoSerial = GlobalInfo.Info.FindInfoString("AutoSerial", string.Empty, EProgram);
			bRealTime = GlobalInfo.Info.IsYes("RealTimeInv");
			bSerialize = GlobalInfo.Info.IsYes("AllowSerialize", EProgram);
			bDispUOM = GlobalInfo.Info.IsYes("UOMDisplay", EProgram);
			bDispQty = GlobalInfo.Info.IsYes("DisplayQtys", EProgram);
			// Matching is case-insensitive; any other value means No.
			switch (GlobalInfo.Info.FindInfoString("LaborPosting", "", EProgram).ToLower()) {
				case "yes":
					AutoJobPost = eAutoJobPost.Yes;
					break;
				case "popricing":
					AutoJobPost = eAutoJobPost.POPricing;
					break;
				default:
					AutoJobPost = eAutoJobPost.No;
					break;
			}
			sEmployee = GlobalInfo.Info.FindInfoString("LaborEmployee", string.Empty, EProgram);
			bGRNDisplay = GlobalInfo.Info.IsYes("GrnDisplay", EProgram);
			sNonStockedWhse = GlobalInfo.Info.FindInfoString("NonStockedWhse", string.Empty, EProgram);
			// A PO lookup on each stock entry is needed for showing quantity or UOM, for the
			// labour issue, which uses the job and operation of the line, and for overage checks.
			bNeedLookup = bDispQty || bDispUOM || AutoJobPost != eAutoJobPost.No;
			OverageFlag = (gclsInfo.eOverage)GlobalInfo.Info.FindInfoInteger("Overage", string.Empty, EProgram, 0);
			// Any overage rule other than allowed needs dLineQty, so the lookup is forced on.
			if (OverageFlag != gclsInfo.eOverage.eOverageAllowed) {
				bNeedLookup = true;
			}
			OveragePct = GlobalInfo.Info.FindInfoInteger("OveragePct", string.Empty, EProgram, 0);
			tbPO = cChain.CreateTB(eFieldType.PO);
			cChain.AddLastButton((Panel)tbPO.Parent);
			// With WhseFlag "Auto" no warehouse field exists, and the chain's stock code check
			// stays on only when labour posting is No.
			if (sWhseFlag != "Auto") {
				tbWarehouse = cChain.CreateTB(eFieldType.Warehouse);
			} else {
				cChain.CheckStockCode = AutoJobPost == eAutoJobPost.No;
			}
			tbStdStock = cChain.CreateStockCode();
			cChain.DisplayStockError = !bNeedLookup;
			tbQuantity = cChain.CreateQty();
			tbStdStock.Qty = tbQuantity;
			if (sBinsOption != "Default") {
				tbBin = cChain.CreateTB(eFieldType.Bin);
			}
			// A serial field is created only when no AutoSerial value is configured.
			if (sAutoSerial.Length == 0) {
				tbSerial = cChain.CreateTB(eFieldType.Serial);
				cChain.CheckSerialOverride = false;
			}
			if (sLotsOption == "Ask") {
				tbLot = cChain.CreateTB(eFieldType.Lot);
			}
			if (GlobalInfo.Info.IsYes("LotExpiry", string.Empty, EProgram)) {
				tbLotExpiry = cChain.CreateTB(eFieldType.Other, "LotExpiry", "Lot Expiry");
			}
			if (GlobalInfo.Info.IsYes("DeliveryNote", string.Empty, EProgram)) {
				tbDeliveryNote = cChain.CreateTB(eFieldType.Other, "DeliveryNote", "Delivery Note");
			}
			CFF = new gclsCFF();
			CFF.Setup(cChain);
			switch (GlobalInfo.Info.FindInfoString("Labels", string.Empty, EProgram)) {
				case "Yes":
					bLabels = true;
					break;
				case "Operator":
					bLabels = true;
					tbLabelCode = cChain.CreateTB(eFieldType.Other, "LabelCode", "Label");
					break;
			}
			if (bLabels) {
				if (GlobalInfo.Info.IsValue("Ask", "LabelQty", string.Empty, EProgram)) {
					tbLabelQty = cChain.CreateTB(eFieldType.Other, "LabelQty", "Label Qty");
				}
			}
			tbReference = cChain.CreateTB(eFieldType.Reference);
			tbNote = cChain.CreateTB(eFieldType.Notation);
			this.Controls.Add(cChain.AddButtons(true));
			if (bSerialize) {
				AddActions();
			}
			gmdlMenus.AddQueries(this);
			gmdlMenus.AddModules(this);
			gmdlMenus.AddHelp(this);
			gmdlMenus.AddContextMenu(this);
			imgSignal = NetworkStatus.CreateImage();
			this.Controls.Add(imgSignal);
			bMaximized = Window.Restore(this);
			cChain.Save += cChain_Save;
			cChain.StockEvent += Stock_Event;
			Activated += frm_Activated;
			// Runs the activation handler once by hand for the first showing.
			frm_Activated(sender, e);
		}

		/// <summary>
		/// Adds a Serialize item under Actions; frm_Load calls this only when AllowSerialize is
		/// set.
		/// </summary>
		private void AddActions()
		{
			MenuItem miActions = gmdlMenus.AddTransaltedToMenu(this, "Actions");
			if (miActions == null) {
				return;
			}
			MenuItem mi = null;
			mi = new MenuItem();
			mi.Text = GlobalInfo.Translation.Translate(R.gcSerialize);
			miActions.MenuItems.Add(mi);
			mi.Click += MenuActionsSerialize;
		}

		/// <summary>
		/// Sets the stock code's serial method to "M" through INVSST. An empty response is treated
		/// as failure and shows the error. On success the cached lookup is marked Manual, so
		/// CheckPost sees the item as serialised.
		/// </summary>
		private void MenuActionsSerialize(object sender, EventArgs e)
		{
			if (!gmdlChecks.CheckStk(tbStdStock)) {
				return;
			}
			if (GlobalInfo.StockLookup.Serials != gclsStockCodes.eSerials.None) {
				Window.mBox("Stock code is serialized");
				return;
			}
			GlobalInfo.gblMessage.ShowMessage("Serializing Stock Code");
			gclsXML s = new gclsXML("SetupInvMaster", false);
			s.AddLevel("Item");
			s.AddLevel("Key");
			s.AddTag("StockCode", tbStdStock.Text);
			s.EndLevel();
			s.AddTag("SerialMethod", "M");
			s.Close();
			StringBuilder sb = new StringBuilder();
			sb.Append("<SetupInvMaster>");
			sb.Append("<Parameters>");
			sb.Append("<ApplyProductClassDefault>BA</ApplyProductClassDefault>");
			sb.Append("<IgnoreWarnings>N</IgnoreWarnings>");
			sb.Append("<ApplyIfEntireDocumentValid>Y</ApplyIfEntireDocumentValid>");
			sb.Append("<ValidateOnly>N</ValidateOnly>");
			sb.Append("<ValidateAgainstConfiguration>Y</ValidateAgainstConfiguration>");
			sb.Append("</Parameters>");
			sb.Append("</SetupInvMaster>");
			string response = GlobalInfo.SYSPRO.Update("INVSST", sb.ToString(), s.XMLString);
			GlobalInfo.gblMessage.HideMessage();
			if (response.Length == 0) {
				MessageBox.Show(GlobalInfo.SYSPRO.ErrorString);
				return;
			}
			GlobalInfo.StockLookup.Serials = gclsStockCodes.eSerials.Manual;
		}

		private void cChain_Save()
		{
			// The save runs only when this form is the current one, and the buttons are disabled
			// while it runs.
			if (gmdlMain.CurrentForm == this.Name) {
				cChain.DisableButtons();
				PerformSave();
				cChain.EnableButtons();
			}
		}

		/// <summary>
		/// After a stock code is entered, finds its PO line when a lookup is needed and shows the
		/// outstanding quantity and UOM. A "**" warehouse always forces the lookup.
		/// </summary>
		private void Stock_Event(bool Valid)
		{
			if (gmdlMain.CurrentForm != this.Name)
				return;
			bool _bNeedLookup = bNeedLookup;
			if (tbWarehouse != null) {
				if (tbWarehouse.Text == "**") {
					_bNeedLookup = true;
				}
			}
			if (!_bNeedLookup)
				return;
			if (bDispQty)
				tbQuantity.Extra = string.Empty;
			if (!gmdlChecks.CheckPO(tbPO))
				return;
			// Cleared so the lookup matches on this entry alone; with no warehouse field, any
			// warehouse matches.
			Post.Warehouse = string.Empty;
			Post.StockCode = string.Empty;
			if (tbWarehouse != null) {
				if (tbWarehouse.Text == "**") {
					Post.Warehouse = "**";
					Post.StockCode = tbStdStock.Text;
				} else if (!gmdlChecks.CheckWH(tbWarehouse)) {
					return;
				} else if (!gmdlChecks.CheckStk(tbStdStock)) {
					return;
				}
			} else {
				Post.StockCode = tbStdStock.Text;
			}
			if (!CheckStockInPO()) {
				// The warning appears only when no communication error text is present.
				if (string.IsNullOrEmpty(GlobalInfo.SYSPRO.ErrorString)) {
					MessageBox.Show("Stock code not found on purchase order", "PO Inspection Receiving", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				}
				tbStdStock.Focus();
				return;
			}
			if (bDispQty) {
				// "#0.### " ends in a space, so 12.5 with UOM "EA" shows as "12.5 EA".
				tbQuantity.Extra = dLineQty.ToString("#0.### ") + sLineUOM;
			}
			if (bDispUOM) {
				tbQuantity.UOM = sLineUOM;
				tbQuantity.UOMDisplay = true;
			}
		}

		private void tbWH_LostFocus(object sender, EventArgs e)
		{
			// Non-stocked "**" receipts use free-text stock codes, so the chain's stock code check
			// is turned off for them.
			cChain.CheckStockCode = tbWarehouse.Text != "**";
		}


	}
}
