/*
 * Moves one or more license plates to a destination bin. Load settings decide the allocation flag,
 * whether a "default bin" checkbox appears and whether the default bin is prefilled. The plate
 * check mode is set to Post, which hides the list panel. Validating a plate rejects duplicates,
 * looks it up and requires a binned warehouse. At post time the typed plate is added when the list
 * is empty, and each listed plate then goes through PostOne. PostOne queries the plate, runs a bin
 * transfer and updates the plate master to the new bin.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using SelbeNo.myControls;
using System.Drawing;

namespace SelbeNo {
	public class clsFrmLPBinTransfers : SelbeNo.DirectForm {
		#region Base Code
		internal override void Clear() {
			Clear(true);
		}

		/// <summary>
		/// The bin field is re-enabled and its colour restored, because a ticked checkbox or a
		/// non-binned lookup can leave it disabled or greyed.
		/// </summary>
		internal override void Clear(bool ClearAll) {
			base.Clear(ClearAll);
			tbLP.Clear();
			tbBin.Clear();
			tbBin.Enabled = true;
			tbBin.BackColor = SystemColors.Window;
			if (cbDefaultBin != null) {
				cbDefaultBin.Enabled = true;
				cbDefaultBin.Checked = false;
			}
			cChain.SetFirstFocus();
		}

		private bool PerformChecks() {
			// With an empty list, the plate in the box is the one to move. It is added to the list
			// only after the bin, reference and note checks pass, so a failed check adds nothing.
			// The destination bin is checked against the warehouse from the last plate lookup.
			bool bAddPlate = lbList.Items.Count == 0;
			if (bAddPlate) {
				if (!gmdlChecks.CheckLP(tbLP)) {
					return false;
				}
			}
			if (!gmdlChecks.CheckDestinationBin(tbBin, AskQuery.Warehouse)) {
				return false;
			}
			if (!gmdlChecks.CheckRef(tbReference)) {
				return false;
			}
			if (!gmdlChecks.CheckNote(tbNote)) {
				return false;
			}
			if (bAddPlate) {
				AddToList(tbLP.Text);
			}
			return true;
		}

		/// <summary>
		/// Plates are posted in list order. A plate that fails shows its own error box and the loop
		/// moves on to the next plate, so this method returns true either way.
		/// </summary>
		private bool PerformActions() {
			if (lbList.Items.Count > 0) {
				string sPlate = string.Empty;
				for (int i = 1; i <= lbList.Items.Count; i++) {
					sPlate = lbList.Items[i - 1].ToString();
					GlobalInfo.gblMessage.ShowMessage("Checking Plate " + sPlate);
					PostOne(sPlate);
				}
			}
			return true;
		}

		public override bool PerformPost() {
			Post.Clear();
			if (!PerformChecks()) {
				return false;
			}
			GlobalInfo.SYSPRO.DisableRegistrationCheck();
			GlobalInfo.SYSPRO.SetTraceID();
			bool Res = PerformActions();
			GlobalInfo.SYSPRO.ClearTraceID();
			GlobalInfo.SYSPRO.EnableRegistrationCheck();
			GlobalInfo.gblMessage.HideMessage();
			if (!Res) {
				return false;
			}
			Clear(true);
			return true;
		}
		#endregion

		#region Attributes
		AskQueryClass AskQuery = new AskQueryClass();
		gclsLP LP = new gclsLP();

		/// <summary>
		/// Holds the first letter of the allocation setting. "N" means a plain bin transfer, and
		/// any other letter is passed to the advanced transfer.
		/// </summary>
		string sAllocFlag;
		string sDisplayDefault = string.Empty;
		bool bMultiplier;
		CheckBox cbDefaultBinField;

		/// <summary>
		/// The setter moves the CheckStateChanged handler from the old checkbox to the new one, so
		/// only the current box raises it; assigning null just detaches it.
		/// </summary>
		protected virtual CheckBox cbDefaultBin {
			get {
				return cbDefaultBinField;
			}
			set {
				if (cbDefaultBinField != null) {
					cbDefaultBinField.CheckStateChanged -= new EventHandler(cbDefaultBin_CheckStateChanged);
				}
				cbDefaultBinField = value;
				if (cbDefaultBinField != null) {
					cbDefaultBinField.CheckStateChanged += new EventHandler(cbDefaultBin_CheckStateChanged);
				}
			}
		}
		#endregion

		public clsFrmLPBinTransfers()
			: base(gclsInfo.eProgram.eLPBinTransfers) {
			this.Load += new EventHandler(frm_Load);
			Start("LPBinTransfers","LP Bin Transfers");
		}
		#region Event Handlers
		void frm_Load(object sender, EventArgs e) {
			if (!StartLoad()) {
				return;
			}
			//Allocate or not
			sAllocFlag = GlobalInfo.Info.FindInfoString("AllocFlag", "", gclsInfo.eProgram.eBinTransfers);
			if (sAllocFlag.Length > 1) {
				sAllocFlag = sAllocFlag.Substring(0, 1);
			}
			if (sAllocFlag.Length == 0) {
				sAllocFlag = "N";
			}
			//Set post to "Post"
			sDisplayDefault = GlobalInfo.Info.FindInfoString("DisplayDefault", string.Empty, EProgram);
			bMultiplier = GlobalInfo.Info.IsYes("Multiplier", EProgram);
			// In Post mode, CheckPlate never adds plates to the list, so the list panel is
			// collapsed to zero height.
			SetLPCheck(DirectForm.eLPCheck.Post);
			//Add inforamtion detection and control
			tbLP = cChain.CreateTB(eFieldType.Plate);
			tbBin = cChain.CreateTB(eFieldType.Bin, "Bin", "To Bin");
			// "Ask" shows the checkbox. "Populate" instead fills the bin automatically when a
			// single-line plate is validated.
			if (sDisplayDefault == "Ask") {
				cbDefaultBin = cChain.CreateCB("cbDefaultBin", "Transfer to default bin?");
			}
			tbReference = cChain.CreateTB(eFieldType.Reference);
			tbNote = cChain.CreateTB(eFieldType.Notation);
			Panel pnlList = AddListBox("Selected LPs");
			if (LPCheck == DirectForm.eLPCheck.Post) {
				pnlList.Height = 0;
			}
			//Add event handlers
			cChain.ValidatePlate += new ControlChain.ValidateEventHandler(HandleValidate);

			EndLoad();

			//Request focus at the end
			frm_Activated(sender, e);
		}
		#endregion

		#region LookupLP
		private bool LookupLP(string Plate) {
			GlobalInfo.gblMessage.ShowMessage(LP.ShowMesssage(Plate));
			//Use the same object so that we don't end up with multiple lines.
			if (LP.AskQuery == null) {
				LP.AskQuery = AskQuery;
			}
			LP.CheckActive = true;
			LP.CheckStock = true;
			LP.CheckStockTake = true;
			LP.CheckTopPlate = false;
			LP.CheckWarehouse = true;
			bool Res = LP.LookupLP(Plate);
			GlobalInfo.gblMessage.HideMessage();
			if (!Res) {
				Window.mBoxError(LP.ErrorMessage,LP.ErrorHeader(Plate));
				return false;
			}
			// A bin field left disabled after this call is treated as a non-binned warehouse. The
			// plate is refused, and the field is re-enabled and marked so the user can still type
			// a bin.
			cChain.CheckBinsByWhse(AskQuery.Warehouse, tbBin);
			if (!tbBin.Enabled) {
				Window.mBoxError("Plate is in non-binned warehouse", LP.ErrorHeader(Plate));
				tbBin.Enabled = true;
				Window.SetFieldBkgrd(tbBin);
				return false;
			}
			return true;
		}

		private void SetLPDetails() {
			// Only single-line plates get a default bin, because SetBin looks it up from the
			// lookup's single stock code and warehouse.
			if (AskQuery.LineDetails.Count == 1 && sDisplayDefault == "Populate") {
				SetBin();
			}
		}

		private void SetBin() {
			// A disabled bin field is not overwritten.
			if (tbBin.Enabled) {
				GlobalInfo.gblMessage.ShowMessage("Looking up Default Bin");
				tbBin.Text = GlobalInfo.BinLookup.DefaultBin(AskQuery.StockCode, AskQuery.Warehouse);
				GlobalInfo.gblMessage.HideMessage();
			}
		}

		/// <summary>
		/// Ticking the box fills the default bin before locking the field. Unticking it empties the
		/// field and unlocks it for typing.
		/// </summary>
		public void cbDefaultBin_CheckStateChanged(Object sender, EventArgs e) {
			if (cbDefaultBin.Checked) {
				SetBin();
				tbBin.Enabled = false;
				tbBin.BackColor = SystemColors.ControlLight;
			} else {
				tbBin.Clear();
				tbBin.Enabled = true;
				tbBin.BackColor = SystemColors.Window;
			}
		}
		#endregion
		#region Looping Code
		private bool CheckPlate() {
			if (!gmdlChecks.CheckLP(tbLP)) {
				// A plate failing the format check returns true, so this method does not cancel
				// validation in that case.
				return true;
			}
			string Plate = tbLP.Text.Trim();
			if (OnList(Plate)) {
				Window.mBoxError("Already on the list");
				return false;
			}
			Post.Clear();
			// Mode None skips the lookup. Post mode leaves the plate in the box, and PerformChecks
			// adds it at post time.
			if (LPCheck != DirectForm.eLPCheck.None) {
				if (!LookupLP(Plate)) {
					return false;
				}
			}
			if (LPCheck != DirectForm.eLPCheck.Post) {
				AddToList(Plate);
				tbLP.Clear();
				tbLP.Focus();
			}
			return true;
		}

		//This is the edit event handler
		public void HandleValidate(string Name, ref bool Cancel) {
			if (this.Name != gmdlMain.CurrentForm) {
				return;
			}
			Cancel = !CheckPlate();
			if (!Cancel) {
				SetLPDetails();
			}
		}

		private bool PostOne(string LP) {
			if (!LookupLP(LP)) {
				return false;
			}
			// The plate's current bin from the lookup is compared with the destination bin.
			if (AskQuery.Bin == Post.DestinationBin)  {
				Window.mBoxError("Source and destination bins may not be the same");
				cChain.ForceFocus(tbBin);
				return false;
			}
			AskQuery.DestinationBin = Post.DestinationBin;
			gclsXML XML = AskQuery.LPQuery(LP, "BinTransfer");
			//When doing the EDILPQ with EDI_ACTION of BIN TRANSFER, it is not possible to check the Bin at this time.
			//It is checked during the processing of the transaction.
			//Therefore, after completing a transaction we need to go back and remove the stock codes that could not be processed
			string sQuery=GlobalInfo.SYSPRO.Query("EDILPQ", XML.XMLString);
			// If the reply does not parse, the document stays empty, so no ErrorDescription is
			// found and the transfer goes ahead with the raw reply.
			System.Xml.XmlDocument LPResult = new XmlDocument();
			try {
				LPResult.Load(new System.IO.StringReader(sQuery));
			} catch {}
			XmlNodeList Err = LPResult.GetElementsByTagName("ErrorDescription");
			if (Err.Count > 0) {
				Window.mBoxError(Err.Item(0).InnerXml, "Processing Plate : " + LP);
				cChain.ForceFocus(tbBin);
				return false;
			}
			//remove all allocations if flag is Y
			if (sAllocFlag == "N") {
				Post.PerformBinTransfer(sQuery);
			} else {
				Post.PerformAdvancedBinTransfer(sAllocFlag, sQuery);
			}
			if (Window.mBoxPostError("Processing Plate : " + LP)) {
				return false;
			}
			// After the transfer the plate master is updated with the new bin, a blank warehouse
			// and no parent plate.
			Post.ParentPlate = string.Empty;
			Post.Plate = LP;
			Post.Action = "Update";
			Post.Warehouse = string.Empty;
			Post.Bin = Post.DestinationBin;
			Post.PerformLPMaster();
			if (Window.mBoxPostError("Processing Plate : " + LP)) {
				return false;
			}
			return true;
		}

		#endregion
	}
}
