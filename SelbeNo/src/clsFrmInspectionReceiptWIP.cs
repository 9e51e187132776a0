using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace SelbeNo
{
	/// <summary>
	/// Screen that receives purchase order lines into inspection and, when a job and subcontract
	/// operation are on the line, can also issue subcontract labour to that job.
	/// </summary>
	internal class clsFrmInspectionReceiptWIP : DirectForm
	{

		# region "TextBoxes"

		private SelbeNo.myControls.myTextbox withEventsField_tbWH;
		/// <summary>
		/// Assigning through this property moves the LostFocus handler onto the new box, so a
		/// replaced control never keeps firing tbWH_LostFocus.
		/// </summary>
		private SelbeNo.myControls.myTextbox tbWarehouse {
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
		private SelbeNo.myControls.myTextbox tbLotExpiry;
		private SelbeNo.myControls.myTextbox tbDeliveryNote;

		# endregion

		# region "Data Members"

		private bool bClosedPOLines;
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

		//Two extra strings at PO line, which we need when posting.
		private string sUOM;
		private string sPO;
		private decimal dLineQty;
		private decimal dPrice;

		private string sNonStockedWhse;
		private System.Boolean bNeedLookup;

		//PO Overage allocation is to support overriding of what is configured in SP Control System Settings
		private gclsInfo.eOverage OverageFlag;
		private decimal OveragePct;
		# endregion

		# region "Constructor"
		public clsFrmInspectionReceiptWIP() : base(gclsInfo.eProgram.eInspectionReceiptWIP)
		{
			Load += new System.EventHandler(frm_Load);
			Start("WipInspectionReceiving", "WIP Inspection Receiving");
		}
		# endregion

		# region "Methods"

		#region Private Methods

		internal override void Clear()
		{
			Clear(true);
		}

		/// <summary>
		/// ClearAll resets the whole entry including PO and warehouse; false keeps the PO and
		/// warehouse so the operator can enter the next stock code on the same order.
		/// </summary>
		internal override void Clear(bool ClearAll)
		{
			Post.Clear();
			sLineUOM = string.Empty;
			dLineQty = 0;

			tbStdStock.Clear();

			// The quantity box is refilled with "1" only when the default quantity setting is One.
			ClearTB(tbQuantity, "1", cChain.CommonParameters.DefaultQty == gclsInfo.eDefaultQty.One);

			// With the "Single" bin option the bin is kept between entries and only cleared on a
			// full clear.
			if (sBinsOption != "Single" | ClearAll) {
				if (tbBin != null) {
					tbBin.Clear();
					// Without a warehouse box the bin may have been disabled for a warehouse taken
					// from the PO line, so it is re-enabled here.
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
			if (tbLabelCode != null)
				tbLabelCode.Clear();
			if (tbLabelQty != null) {
				tbLabelQty.Clear();
				tbLabelQty.Text = "1";
			}

			if (tbLotExpiry != null)
				tbLotExpiry.Clear();

			if (tbDeliveryNote != null)
				tbDeliveryNote.Clear();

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
		/// Validates every screen field and fills Post; returns false at the first failing check,
		/// leaving Post partly filled.
		/// </summary>
		private bool CheckPost()
		{
			Post.Clear();

			if (!gmdlChecks.CheckPO(tbPO)) {
				return false;
			}

			// If there's a wharehouse box, we check it... However, ** is not allowed as it would defeat the purpose of the transaction
			if (tbWarehouse == null)
        {
				// Without a warehouse box the warehouse comes from the PO line found by
				// CheckStockInPO, so that lookup must have run first.
				Post.Warehouse = sLineWH;
			} else if(tbWarehouse.Text == "**") {
				Post.Warehouse = "**";
			} else if (!gmdlChecks.CheckWH(tbWarehouse)) {
				return false;
			}

			//Stock code is allowed to be empty, in which case SYSPRO REALLY needs a Non Stocked Warehouse
			//  This is a receipt so passing a warehouse of '**' with a stockcode would zero out any balance of that stock item
			if (Post.Warehouse == "**")
      {
				// For "**" the stock code is taken as typed without a stock master check, because
				// a non-stocked code has no stock record.
				Post.StockCode = tbStdStock.Text;
				Post.DestinationWarehouse = sNonStockedWhse; //Could be the same as sLineWH, but we can't be sure, so only change on purpose!
			}
			else if (!gmdlChecks.CheckStk(tbStdStock)) {
				return false;
			} else {
				Post.Inspection = GlobalInfo.StockLookup.Inspection == gclsStockCodes.eInspection.Yes;
			}

			// This repeats the stock check of the branch above, so a stocked warehouse runs
			// CheckStk twice.
			if (Post.Warehouse != "**") {
				if (!gmdlChecks.CheckStk(tbStdStock)) {
					return false;
				} else {
					Post.Inspection = GlobalInfo.StockLookup.Inspection == gclsStockCodes.eInspection.Yes;
				}
			}

			if (!gmdlChecks.CheckQty(tbQuantity)) {
				return false;
			}

			// Quantity is checked against the outstanding line quantity, with the form's overage
			// setting and percentage in place of the system ones.
			if (!gmdlChecks.CheckOverage(OverageFlag, OveragePct, dLineQty, Post.Quantity)) {
				return false;
			}

			if (tbBin != null && !gmdlChecks.CheckBin(tbBin)) {
				return false;
			}
			// The configured default bin replaces whatever the bin check produced.
			if (sBinsOption == "Default") {
				Post.Bin = sBinsDefault;
			}

			if (tbLot != null && !gmdlChecks.CheckLot(tbLot)) {
				return false;
			}

			// With the "UsePO" lot option the PO number becomes the lot, overriding any typed lot.
			if (sLotsOption == "UsePO") {
				Post.Lot = Post.PO;
			}

			// The expiry is copied back even when the date check fails, so Post keeps whatever the
			// check left in the value.
			if (tbLotExpiry != null) {
				string a = Post.LotExpiry;
				if (!gmdlChecks.CheckDate(tbLotExpiry, ref a)) {
					Post.LotExpiry = a;
					return false;
				}
				Post.LotExpiry = a;
			}

			if (tbDeliveryNote != null) {
				Post.AddExtraXMLIn("DeliveryNote", tbDeliveryNote.Text);
			}

			//Check serials
			if ( tbSerial != null )
      {
				if ( tbSerial.Text.Length > 0 )
        {
					Post.AddSerial(tbSerial.Text, Post.Quantity );
				}
			} else if ( sAutoSerial.Length > 0 && GlobalInfo.StockLookup.Serials !=  gclsStockCodes.eSerials.None )
      {
				Post.AutoSerial = true ;
				Post.AddSerial( sAutoSerial, Post.Quantity ) ;
			}

			if (!gmdlChecks.CheckRef(tbReference)) {
				return false;
			}

      if ( !gmdlChecks.CheckNote( tbNote ) )
      {
        return false ;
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
		/// Saves the entry for a later combined post and clears for the next one; nothing is sent
		/// to the ERP here.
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
		public override bool PerformPost()
		{
			bool functionReturnValue = false;
			// We can receive in what is on the screen, or any saved entries.
			// We should also post any saved entries first.
			// This is important if the user has saved entries which require multiple Ln entries in SYSPRO
			if (Post.SaveActive()) {
				// Either we have a valid entry on the screen, or we have no saved entries
				if ((tbStdStock.TextLength > 0 | (tbQuantity.TextLength > 0 & !(cChain.CommonParameters.DefaultQty == gclsInfo.eDefaultQty.One & tbQuantity.Text == "1"))) && !PerformSave()) {
					return functionReturnValue;
				}
			} else if (!CheckPost()) {
				return functionReturnValue;
			}

			Post.RealTimeGL = bRealTime;
			Post.LedgerCode = sGLCode;
			//Post to job ledger
			if (CheckJobPost() && !string.IsNullOrEmpty(sJobGLCode)) {
				Post.LedgerCode = sJobGLCode;
			}

			if (!PostVerify()) {
				// Note: the user might have chosen to create a new transaction! At the mObj only, the return value WWOULD be false. So do not do anything if not CheckPost()
				return false;
			} else if (ScriptResponse == Post.ScriptActionResponse.EndPost) {
				//End the posting session forever! (silently,default,default)
				Clear(false);
				return true;
			}

			//Only Receipt Into flag from purchase order will not get inspected!
			if (bInspection) {
				Post.Inspection = true;
			}
			//Add Grn return value to query for final display
			Post.AddReturn("Grn");

			Post.PerformPOReceipt();

			// Some error on a non-stocked item that wouldn't happen normally.
			//   But bNeedLookup is not smart enough to have anticipated this, although
			//   there are problems with the check script allowing and post spotting a PO receiving
			//   against a Direct PO line - in which case NonStockedWhse would get really ugly...
			const int kBadRHSStk = 250089; // 	Warehouse as been specified on order for this stock code
			// On this error the receipt is retried once with inspection forced on.
			if (Post.ErrorExists(kBadRHSStk)) {
				Post.Inspection = true;
				Post.PerformPOReceipt();
			}



			cChain.LastVisible = true;
			tbPO.Focus();



			// If the post suffered a warnings-only failure, we
			//   check to see if the user wants to post the transaction anyway.
			//   Note that we have NOT set ForceIgnoreWarnings to true by default,
			//   so the user will be interviewed for EVERY WARNING RAISED!
			if (Post.WarningsOnly) {
				// Each warning is shown to the user; a refusal leaves the receipt unposted and
				// keeps the screen contents.
				if (Post.CheckWarnings()) {
					Post.ForceIgnoreWarnings = true;
					Post.PerformPOReceipt();
				} else {
					return functionReturnValue;
				}
			}


			// These few lines display a warning to the user if they attempt to do
			//  a manual receipt into a closed PO line. Ultimately it doesn't work
			//  but the error message is not really understandable. If PORreceive
			//  receives a message about a closed PO line that we receive from a non-
			//  chain program, then we can interview the user to ask whether they
			//  want to continue.
			const int kClosedPOLine = 250073;
			// A closed line is offered for posting only when the form allows the prompt and the
			// stock code is still found on the PO.
			if (Post.ErrorExists(kClosedPOLine) && bClosedPOLines && CheckStockInPO()) {
				if (MessageBoxF.Show("Post to closed PO line?", "PO Posting", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes) {
					Post.ForceIgnoreWarnings = true;
					Post.PerformPOReceipt();
				}
			}

			string grnNumber = Post.GetReturnValue("Grn");
			// Labour is issued only after a receipt without errors, so a failed receipt never
			// books labour.
			if (!Post.PostError && AutoJobPost != eAutoJobPost.No ) {
				PerformAutoLabor();
			}

			if (!Window.mBoxPostError()) {
				//Success
				if (bGRNDisplay & !string.IsNullOrEmpty(grnNumber)) {
					Window.mBox("GRN Assigned : " + grnNumber);
				}

				Clear(false);
			}

			Post.ClearSave();
			return functionReturnValue;
		}

		/// <summary>
		/// True only for a non-stocked "**" receipt on a PO line with both a job and a subcontract
		/// operation.
		/// </summary>
		private bool CheckJobPost()
		{
			if (sJob.Length == 0 || sOperation.Length == 0 || Post.Warehouse != "**" ) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Builds the default labour issue, reshapes it into a labour posting and posts it; returns
		/// true when the line needs no labour.
		/// </summary>
		private bool PerformAutoLabor()
		{
			if (!CheckJobPost()) {
				return true;
			}

			GlobalInfo.gblMessage.ShowMessage("Issuing subcontract operation to job...");

			string returnValues = string.Empty;
			Post.Job = sJob;
			Post.Operation = sOperation;
			Post.IssueSubContractLabor = true;
			Post.Employee = sEmployee;


			Post.BuildLaborIssue(ref returnValues);

			GlobalInfo.gblMessage.HideMessage();

			if (Window.mBoxPostError()) {
				return false;
			}

			//Adjust the default issue labor with completed check data
			returnValues = returnValues.Replace("IssueDetails", "PostLabour");
			returnValues = returnValues.Replace("</Item>", "<LEmployee>" + sEmployee + "</LEmployee></Item>");
			XmlDocument tX = new XmlDocument();
			// An unparsable response leaves the document empty, and the element lookups below then
			// throw.
			try {
				tX.Load(new StringReader(returnValues));
			} catch {
			}
			// A part receipt marks the operation as not completed; only receiving the full
			// outstanding quantity keeps the built value.
			if (dLineQty != Post.Quantity) {
				//Replace the operator completed value with N
				tX.GetElementsByTagName("OperCompleted").Item(0).InnerText = "N";
			}

			if (AutoJobPost == eAutoJobPost.POPricing) {
				// With PO pricing the value is price times received quantity, e.g. 12.5 x 4 gives
				// "50"; "#.##" gives an empty string for zero.
				tX.GetElementsByTagName("SubcontractValue").Item(0).InnerText = (dPrice * Post.Quantity).ToString("#.##");
			}


			returnValues = tX.InnerXml;
			tX = null;


			GlobalInfo.gblMessage.ShowMessage();
			try {
				Post.PerformLaborIssue(returnValues);
			} finally {
				GlobalInfo.gblMessage.HideMessage();
			}

			//Show the error message, if encountered
			if (Window.mBoxPostError()) {
				return false;
			}

			return true;
		}

		private AskQueryClass AskQuery = new AskQueryClass();
		private string sLineStk = string.Empty;
		private string sLineWH = string.Empty;
		private string sLineUOM = string.Empty;
		private string sJob = string.Empty;
		private string sOperation = string.Empty;
		private string sDesc = string.Empty;
		private string sJobGLCode = string.Empty;
		private string sGLCode = string.Empty;
		private string sAutoJobPost = string.Empty;
		private string sEmployee = string.Empty;
		private eAutoJobPost AutoJobPost;
		private bool bInspection;
		private bool bGRNDisplay;

		/// <summary>
		/// Queries the PO and picks the first merchandise line matching the stock code and, if set,
		/// the warehouse; stores its details and returns whether one was found.
		/// </summary>
		private bool CheckStockInPO()
		{
			GlobalInfo.gblMessage.ShowMessage("Checking purchase order");
			string xmlin = GlobalInfo.SYSPRO.Query("PORQRY", AskQuery.POQuery(Post.PO).XMLString);
			if (Window.mBoxCommError("Querying Purchase Order", false)) {
				return false;
			}

			int lineNumber = 0;
			sPO = Post.PO;
			sLineStk = string.Empty;
			sLineWH = string.Empty;
			dLineQty = 0;
			sLineUOM = string.Empty;
			sJob = string.Empty;
			sOperation = string.Empty;
			bInspection = false;
			sGLCode = string.Empty;
			XmlDocument tX = new XmlDocument();
			try {
				tX.Load(new StringReader(xmlin));
			} catch { }

			foreach (XmlNode node in tX.GetElementsByTagName("PurchaseOrderLine")) {
				// Only lines whose first child is Merchandise are looked at, so other line types
				// are never matched.
				if (node.ChildNodes.Item(0).Name == "Merchandise") {
					//Is a merchandise line. Not non-stocked.
					foreach (XmlNode subNode in node.ChildNodes.Item(0).ChildNodes) {
						switch (subNode.Name) {
							case "Line":
								// A later mismatch resets lineNumber to 0, so the match holds only
								// if Line comes before the stock code and warehouse in the line.
								lineNumber = Convert.ToInt32(subNode.InnerText);
								break;
							case "MStockCode":
								sLineStk = subNode.InnerText;
								//Check stock if appropriate
								if (subNode.InnerText != Post.StockCode) {
									lineNumber = 0;
								}
								break;
							case "MStockDes":
								sDesc = subNode.InnerText;
								break;
							case "MWarehouse":
								sLineWH = subNode.InnerText;
								//Check warehouse
								if (Post.Warehouse.Length > 0 && (subNode.InnerText != Post.Warehouse)) {
									lineNumber = 0;
								}
								break;
							case "MOutstandingQty":
								dLineQty = Convert.ToDecimal(subNode.InnerText);
								break;
							case "MOrderUom":
								sLineUOM = subNode.InnerText;
								break;
							case "MStockingUom":
								sUOM = subNode.InnerText;
								break;
							case "MJob":
								sJob = subNode.InnerText;
								break;
							case "MSubcontractOp":
								sOperation = subNode.InnerText;
								break;
							case "ReceiptIntoFlag":
								bInspection = (subNode.InnerText == "I");
								break;
							case "MPrice":
								//For AutoLabor
								dPrice = Convert.ToDecimal(subNode.InnerText);
								break;
							case "MGlCode":
								sGLCode = subNode.InnerText;
								break;
						}
					}
					// The line fields are overwritten per line, so after the loop they hold the
					// last line read even when nothing matched.
					if (lineNumber > 0) {
						//We have our OK
						break;
					}
				}
			}

			Post.Line = lineNumber;
			if (lineNumber > 0 ) {
				//Fill in some non-standard handheld values
				tbStdStock.Description.Text = sDesc;
				// Without a warehouse box the warehouse, bins and serial or lot settings follow
				// the matched line.
				if (tbWarehouse == null) {
					//For A, the Warehouse check as part of a PO receiving to address NON-STOCKED goods
					Post.Warehouse = sLineWH;
					if (tbBin != null) {
						cChain.CheckBinsByWhse(sLineWH, tbBin);
					}
					if (sLineWH != "**") {
						cChain.SetSerialLotECC(GlobalInfo.StockLookup.Lookup(sLineStk));
					}
				}

				//Disable the serial or lot box on APWINT!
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
			return lineNumber > 0;

		}
		#endregion
		#region Events

		private void frm_Load(object sender, System.EventArgs e)
		{

			if ( ! StartLoad() )
				return ;


			// Closed-line posting is offered only when the setting is exactly "Prompt".
			bClosedPOLines = GlobalInfo.Info.FindInfoString( "ClosedPOLines" , string.Empty , EProgram ) == "Prompt" ;
			sLotsOption = GlobalInfo.Info.FindInfoString( "RecLots" , string.Empty , EProgram ) ;
			if ( sLotsOption.Length == 0 )
			{
				sLotsOption = "Ask" ;
			}

			sBinsOption = GlobalInfo.Info.FindInfoString( "RecBins" , string.Empty , EProgram ) ;
			if ( sBinsOption == "Default" )
			{
				sBinsDefault = GlobalInfo.Info.FindInfoString( "RecBinsDefault" , string.Empty , gclsInfo.eProgram.eReceiving ) ;
			}
			else
			{
				sBinsDefault = string.Empty ;
			}
			sWhseFlag = GlobalInfo.Info.FindInfoString( "WhseFlag" , string.Empty , EProgram ) ;
			sJobGLCode = GlobalInfo.Info.FindInfoString("JobGL", string.Empty, EProgram);

			sAutoSerial = GlobalInfo.Info.FindInfoString( "AutoSerial" , string.Empty , EProgram ) ;
			bRealTime = GlobalInfo.Info.IsYes( "RealTimeInv" ) ;
			bSerialize = GlobalInfo.Info.IsYes( "AllowSerialize" , EProgram ) ;
			bDispUOM = GlobalInfo.Info.IsYes( "UOMDisplay" , EProgram ) ;
			bDispQty = GlobalInfo.Info.IsYes( "DisplayQtys" , EProgram ) ;
			switch (GlobalInfo.Info.FindInfoString("LaborPosting", "", EProgram).ToLower() )
			{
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
			sEmployee = GlobalInfo.Info.FindInfoString( "LaborEmployee" , string.Empty , EProgram ) ;
			bGRNDisplay = GlobalInfo.Info.IsYes("GrnDisplay" , EProgram);
			sNonStockedWhse = GlobalInfo.Info.FindInfoString( "NonStockedWhse" , string.Empty , EProgram ) ;

			//Based on display, we need to retrieve PO info
			bNeedLookup = bDispQty || bDispUOM || AutoJobPost != eAutoJobPost.No;

			//Enable override for overage settings
			OverageFlag = (gclsInfo.eOverage)GlobalInfo.Info.FindInfoInteger("Overage", string.Empty, EProgram, 0);
			if (OverageFlag != gclsInfo.eOverage.eOverageAllowed) {
				bNeedLookup = true;
			}
			OveragePct = GlobalInfo.Info.FindInfoInteger("OveragePct", string.Empty, EProgram, 0);

			//Now that all the info is looked up and set, we move on the the creating the universal boxes for SYSPRO compatibility!
			tbPO = cChain.CreateTB(eFieldType.PO);
			cChain.AddLastButton(tbPO.Parent);

			if (sWhseFlag != "Auto") {
				tbWarehouse = cChain.CreateTB(eFieldType.Warehouse);

			} else {
				// With an auto warehouse and labour posting on, the stock code is not checked in
				// advance so a non-stocked code can go through.
				cChain.CheckStockCode = (AutoJobPost == eAutoJobPost.No ); //Auto posting means next stock code overrides
			}

			tbStdStock = cChain.CreateStockCode();
			cChain.DisplayStockError = !bNeedLookup;

			tbQuantity = cChain.CreateQty();
			tbStdStock.Qty = tbQuantity;

			//Make a choice of entering a bin only the first time - generally Production
			//  issues stuff from anywhere so a bin would not be required / sensible
			//Note that ONLY displayed-only is not a setting, mildly obsolete as the
			//  factory floor operator would have NO need for bin-by-bin guidance here?
			if (sBinsOption != "Default") {
				tbBin = cChain.CreateTB(eFieldType.Bin);
			}

			// Use these boxes only if Lots and Serialised is allowed
			if (sAutoSerial.Length == 0) {
				tbSerial = cChain.CreateTB(eFieldType.Serial);
				cChain.CheckSerialOverride = false;
			}

			//Add a forced lot option as well
			if (sLotsOption == "Ask") {
				tbLot = cChain.CreateTB(eFieldType.Lot);
			}

			if (GlobalInfo.Info.IsYes("LotExpiry", string.Empty, EProgram)) {
				tbLotExpiry = cChain.CreateTB(eFieldType.Other, "LotExpiry", "Lot Expiry");
			}
			if (GlobalInfo.Info.IsYes("DeliveryNote", string.Empty, EProgram)) {
				tbDeliveryNote = cChain.CreateTB(eFieldType.Other, "DeliveryNote", "Delivery Note");
			}

			//CFF Values
			//Always initialize a label creator class instance, even if CCF's are not used
			CFF = new gclsCFF();
			CFF.Setup(cChain);

			//Labels - does label NumberCheckOK need to validate a server type code?
			switch ( GlobalInfo.Info.FindInfoString( "Labels" , string.Empty , EProgram ) )
			{
				case "Yes" :
					bLabels = true ;
					break;
				case "Operator" :
					bLabels = true ;
					tbLabelCode = cChain.CreateTB(eFieldType.Other, "LabelCode", "Label");
					break;
			}

			if ( bLabels && GlobalInfo.Info.IsValue( "Ask" , "LabelQty" , string.Empty , EProgram ) )
			{
				tbLabelQty = cChain.CreateTB(eFieldType.Other, "LabelQty", "Label Qty");
			}


			//Warehouse, Reference and Notes are optional, but almost zero cost in added functionality
			// can be tricky for the operator to decide if current information should be saved, so
			// please do not move these!
			tbReference = cChain.CreateTB(eFieldType.Reference);
      tbNote = cChain.CreateTB( eFieldType.Notation ) ;


			//Function buttons at the bottom of the screen, including
			//the save function required when these programs are saving to print!
			this.Controls.Add(cChain.AddButtons(true));

			if (bSerialize) {
				AddActions();
			}


			//This is a done-deal...
			gmdlMenus.AddQueries(this);
			gmdlMenus.AddModules(this);
			gmdlMenus.AddHelp(this);
			gmdlMenus.AddContextMenu(this);

      //Add a network status indication on this form
      imgSignal = NetworkStatus.CreateImage();
      this.Controls.Add(imgSignal);


			bMaximized = Window.Restore(this);

			// Save and stock events are handled only while this form is current, because the chain
			// is shared.
			cChain.Save += cChain_Save;
      cChain.StockEvent += Stock_Event;

			Activated += frm_Activated;
			frm_Activated(sender, e);
		}

		private void AddActions()
		{
			MenuItem actions = gmdlMenus.AddTransaltedToMenu(this, "Actions");
			if (actions == null)
				return;

			MenuItem mItem = null;
			mItem = new MenuItem();
			mItem.Text = GlobalInfo.Translation.Translate(R.gcSerialize);
			actions.MenuItems.Add(mItem);
			mItem.Click += MenuActionsSerialize;
		}

		/// <summary>
		/// Marks a non-serialized stock code for manual serials through the ERP setup business
		/// object, then updates the cached lookup.
		/// </summary>
		private void MenuActionsSerialize(object sender, System.EventArgs e)
		{
			if ( ! gmdlChecks.CheckStk(tbStdStock) )
				return ;

			if (GlobalInfo.StockLookup.Serials != gclsStockCodes.eSerials .None) 
			{
				Window.mBox("Stock code is serialized") ;
				return ;
			}

			GlobalInfo.gblMessage.ShowMessage("Serializing Stock Code");
			gclsXML tX = new gclsXML("SetupInvMaster", false);
			tX.AddLevel("Item");
			tX.AddLevel("Key");
			tX.AddTag("StockCode", tbStdStock.Text);
			tX.EndLevel();
			tX.AddTag("SerialMethod", "M");
			tX.Close();

			StringBuilder Parameters = new StringBuilder();
			Parameters.Append("<SetupInvMaster>");
			Parameters.Append("<Parameters>");
			Parameters.Append("<ApplyProductClassDefault>BA</ApplyProductClassDefault>");
			Parameters.Append("<IgnoreWarnings>N</IgnoreWarnings>");
			Parameters.Append("<ApplyIfEntireDocumentValid>Y</ApplyIfEntireDocumentValid>");
			Parameters.Append("<ValidateOnly>N</ValidateOnly>");
			Parameters.Append("<ValidateAgainstConfiguration>Y</ValidateAgainstConfiguration>");
			Parameters.Append("</Parameters>");
			Parameters.Append("</SetupInvMaster>");
			string response = GlobalInfo.SYSPRO.Update("INVSST", Parameters.ToString(), tX.XMLString);
			GlobalInfo.gblMessage.HideMessage();
			// An empty response counts as failure; the serial flag is set locally only after a
			// non-empty answer.
			if (response.Length == 0) {
				MessageBox.Show(GlobalInfo.SYSPRO.ErrorString);
				return;
			} else {
				//Request serialisation - the response has nothing...
				GlobalInfo.StockLookup.Serials = gclsStockCodes.eSerials.Manual;
			}

		}

		private void cChain_Save()
		{
			if (gmdlMain.CurrentForm == this.Name) {
				cChain.DisableButtons();
				PerformSave();
				cChain.EnableButtons();
			}
		}

		/// <summary>
		/// Runs the PO line lookup after a stock code is entered, to show outstanding quantity and
		/// UOM and to load job data.
		/// </summary>
		private void Stock_Event(bool Valid)
		{
			if (gmdlMain.CurrentForm != this.Name)
      {
				return ;
			}

			bool bLRun = bNeedLookup;

			// A "**" warehouse always needs the lookup, because its warehouse and stock code are
			// not checked against stock master.
			if (tbWarehouse != null && tbWarehouse.Text == "**") {
				bLRun = true;
			}

			if (!bLRun) {
				return;
			}

			if (bDispQty) {
				tbQuantity.Extra = string.Empty  ;
			}

			if (!gmdlChecks.CheckPO(tbPO)) {
				return;
			}

			//We need to have a PO, warehouse and stockcode to call our script (we have a PO AND stockcode)
			Post.Warehouse = string.Empty;
			Post.StockCode = string.Empty;
			if (tbWarehouse != null) {
				if (tbWarehouse.Text == "**") // If user enters ** in warehouse, let them SAVE (!!!)
        {
					Post.Warehouse = "**";
					Post.StockCode = tbStdStock.Text ;
				} else {
					if (!gmdlChecks.CheckWH(tbWarehouse)) {
						return;
					}
					if (!gmdlChecks.CheckStk(tbStdStock)) {
						return;
					}
				}
			} else {
				Post.StockCode = tbStdStock.Text;
			}
			if (!CheckStockInPO()) {
				// An empty error string means the query worked but no line matched, so only a
				// warning is shown.
				if (string.IsNullOrEmpty(GlobalInfo.SYSPRO.ErrorString)) {
					//0 indicated via flag that we had a no hit against query - it's not a serious matter so not warning, handling
					MessageBox.Show("Stock code not found on purchase order", "WIP Inspection Receiving", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				}
				tbStdStock.Focus();
				return;
			}

			if (bDispQty)
      {
				tbQuantity.Extra = dLineQty.ToString("#0.### ") + sLineUOM;
			}

			//Set UOM wherever possible, for now turning all editbox UOM off
			if (bDispUOM) {
				tbQuantity.UOM = sLineUOM;
				tbQuantity.UOMDisplay = true;
			}
		}
		#endregion

		#region Controls

		/// <summary>
		/// A "**" warehouse turns off stock code checking so non-stocked codes can be typed.
		/// </summary>
		private void tbWH_LostFocus(object sender, System.EventArgs e)
		{
			//allow non stock lookup
			cChain.CheckStockCode = tbWarehouse.Text != "**";
		}

		#endregion

		#endregion


		private enum eAutoJobPost
		{
			No = 0,
			Yes = 1,
			POPricing = 2
		}

	}


}
