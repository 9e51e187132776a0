/*
 * Builds a license-plate stock adjustment screen. On load it reads the program settings and
 * creates the field chain. When the plate is validated, it is looked up into the shared AskQuery,
 * which fills the warehouse, bin and container and the stock code of the first plate line. The
 * later stock-code event matches the code against the plate's lines to fill the lot and serial,
 * and also the quantity when so configured. PerformPost runs the field checks and repeats the
 * plate lookup. It then copies settings and lookup results into Post, posts the inventory movement
 * and the plate detail, and partly clears the form on success.
 */
using System;
using System.Windows.Forms;

namespace SelbeNo {
	public class clsFrmLPAdjustments : SelbeNo.DirectForm {
		#region Base Code
		internal override void Clear() {
			Clear(true);
		}

		/// <summary>
		/// On a partial clear (after a post) the G/L code is put back to its default only when the
		/// GLReset setting is Yes, so by default the last code entered carries over to the next
		/// adjustment.
		/// </summary>
		internal override void Clear(bool ClearAll) {
			base.Clear(ClearAll);
			tbLP.Clear();
			tbStdStock.Clear();
			tbSerial.Clear();
			tbLot.Clear();
			tbQuantity.Clear();
			if (tbGL != null) {
				if (ClearAll || bGLReset) {
					tbGL.Text = sGLDefault;
				}
			}
			cChain.SetFirstFocus();
		}

		/// <summary>
		/// Checks run in order and stop at the first failure. The plate lookup is run again so that
		/// AskQuery holds the current plate. An empty G/L field is rejected only when AskGL is
		/// "Required"; with "Optional" it is allowed.
		/// </summary>
		private bool PerformChecks() {
			if (!gmdlChecks.CheckLP(tbLP,true,true,true)) {
				return false;
			}
			if (!gmdlChecks.CheckStk(tbStdStock)) {
				return false;
			}
			if (!gmdlChecks.CheckSerial(tbSerial)) {
				return false;
			}
			if (!gmdlChecks.CheckLot(tbLot, true)) {
				return false;
			}
			if (!gmdlChecks.CheckQty(tbQuantity)) {
				return false;
			}
			if (!LookupLP(tbLP.Text)) {
				return false;
			}
			if (tbGL != null) {
				if (GLOption == "Required" && tbGL.Empty) {
					Window.mBoxError("General ledger code is required");
					return false;
				}
				Post.LedgerCode = tbGL.Text;
			}
			if (!gmdlChecks.CheckRef(tbReference)) {
				return false;
			}
			if (!gmdlChecks.CheckNote(tbNote)) {
				return false;
			}
			if (!GLCheckRef()) {
				return false;
			}
			if (!GLCheckNote()) {
				return false;
			}
			// Warehouse and Bin come from SetLPDetails, which ran when the plate was validated,
			// not from the repeated lookup above.
			Post.Warehouse = Warehouse;
			Post.Bin = Bin;
			Post.AdjustExpiredLots = bExpiredLots;
			return true;
		}

		private bool PerformActions() {
			Post.PerformINVTMA();
			if (Window.mBoxPostError()) {
				return false;
			}
			// The inventory movement above uses the quantity as entered, so it may be negative.
			// For the plate detail a negative quantity is made positive and marked Remove: for
			// example, -5 posts 5 with Action "Remove".
			if (Post.Quantity < 0) {
				Post.Quantity = -Post.Quantity;
				Post.Action = "Remove";
			}
			Post.PerformLPDetail();
			if (Window.mBoxPostError()) {
				return false;
			}
			if (bLabelReprint) {
				Post.Container = LPContainer;
				Post.PerformEDISCL();
			}
			return true;
		}

		public override bool PerformPost() {
			Post.Clear();
			if (!PerformChecks()) {
				return false;
			}
			// The registration check and trace ID are changed only around the postings and
			// restored whether or not they succeeded, so a failed post leaves neither of them
			// changed.
			GlobalInfo.SYSPRO.DisableRegistrationCheck();
			GlobalInfo.SYSPRO.SetTraceID();
			bool Res = PerformActions();
			GlobalInfo.SYSPRO.ClearTraceID();
			GlobalInfo.SYSPRO.EnableRegistrationCheck();
			GlobalInfo.gblMessage.HideMessage();
			if (!Res) {
				return false;
			}
			Clear(false);
			return true;
		}
		#endregion

		#region Attributes
		/// <summary>
		/// AskQuery is handed to LP on its first lookup, so every plate lookup writes into this
		/// object, and SetLPDetails and LookupStock read it.
		/// </summary>
		AskQueryClass AskQuery = new AskQueryClass();
		gclsLP LP = new gclsLP();

		string StockCode = string.Empty;
		string Warehouse = string.Empty;
		string Lot = string.Empty;
		string Bin = string.Empty;
		string Serial = string.Empty;
		string LPContainer = string.Empty;
		bool bDefaultQtyToLP;
		bool bMultiplier;
		bool bLabelReprint;

		string sGLDefault;
		bool bGLReset;
		bool bExpiredLots;
		SelbeNo.myControls.myTextbox tbGL;
		#endregion

		public clsFrmLPAdjustments()
			: base(gclsInfo.eProgram.eLPAdjustments) {
			this.Load += new EventHandler(frm_Load);
			Start("LPAdjustments","LP Adjustments");
		}
		#region Event Handlers
		void frm_Load(object sender, EventArgs e) {
			if (!StartLoad()) {
				return;
			}

			//Get Other Info For Program
			GLOption = GlobalInfo.Info.FindInfoString("AskGL", "", EProgram);
			bLabelReprint = GlobalInfo.Info.IsYes("LabelReprint", "", EProgram);
			sGLDefault = GlobalInfo.Info.FindInfoString("GLDefault", string.Empty, EProgram);
			bGLReset = GlobalInfo.Info.IsYes("GLReset", string.Empty, EProgram);
			bExpiredLots = GlobalInfo.Info.IsYes("ExpiredLots", string.Empty, EProgram);
			// A missing or "Yes" DefaultQty setting takes the quantity from the matching plate
			// line. Any other value lets the chain fill the quantity itself, as a negative.
			string DefaultQty = GlobalInfo.Info.FindInfoString("DefaultQty", EProgram);
			if (DefaultQty == "Yes" || string.IsNullOrEmpty(DefaultQty)) {
				bDefaultQtyToLP = true;
			} else {
				cChain.AutoQuantity = true;
				cChain.AutoQuantityNegative = true;
			}
			bMultiplier = GlobalInfo.Info.IsYes("Multiplier", EProgram);
			//Add control
			tbLP = cChain.CreateTB(eFieldType.Plate);
			tbStdStock = cChain.CreateStockCode();
			tbQuantity = cChain.CreateQty(bMultiplier);
			tbSerial = cChain.CreateTB(eFieldType.Serial);
			tbLot = cChain.CreateTB(eFieldType.Lot);
			// The G/L field exists only for these two settings. Otherwise tbGL stays null, which
			// is why every use tests it first.
			if (GLOption == "Optional" || GLOption == "Required") {
				tbGL = cChain.CreateTB(eFieldType.Other, "GL", "G/L Code", 150);
				tbGL.Text = sGLDefault;
			}
			tbReference = cChain.CreateTB(eFieldType.Reference);
			tbNote = cChain.CreateTB(eFieldType.Notation);
			//Add event handlers
			cChain.ValidatePlate += new ControlChain.ValidateEventHandler(HandleValidate);
			
			EndLoad();
			//Add event handlers after form loading complete and display called
			cChain.StockEvent += new ControlChain.EventHandlerWithValid(LookupStock);
			
			//Request focus at the end
			frm_Activated(sender, e); 
		}

		//This is the edit event handler
		public void HandleValidate(string Name, ref bool Cancel) {
			// Validation events from the chain are ignored unless this form is the current one;
			// Cancel is then left as it came in.
			if (this.Name != gmdlMain.CurrentForm) {
				return;
			}
			if (Name == "tbLP") {
				// Only the plate field is handled here: a failed lookup cancels validation, so the
				// focus stays on the plate.
				Cancel = !LookupLP(tbLP.Text);
				if (!Cancel) {
					SetLPDetails();
				}
			}
		}
		#endregion

		#region LookupLP
		/// <summary>
		/// The plate must be active, hold stock, not be in a stock take and pass the warehouse
		/// check; the top-plate check is off. On failure the lookup's error is shown with a header
		/// naming the plate.
		/// </summary>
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
			return true;
		}

		private void SetLPDetails() {
			Warehouse = AskQuery.Warehouse;
			Bin = AskQuery.Bin;
			LPContainer = AskQuery.Container;
			// Only the first line's stock code is filled here. Lot, serial and quantity follow
			// when the stock-code event finds that code in LookupStock.
			tbStdStock.Text = AskQuery.LineDetails[0].StockCode;
			cChain.ForceFocus(tbQuantity);
		}

		private void OldSetLPDetails() {
			tbStdStock.Text = AskQuery.StockCode;
			tbLot.Text = AskQuery.Lot;
			tbSerial.Text = AskQuery.Serial;
			Warehouse = AskQuery.Warehouse;
			Bin = AskQuery.Bin;
			LPContainer = AskQuery.Container;
			tbQuantity.Quantity = -AskQuery.Quantity;
			if (AskQuery.LineDetails.Count == 1) {
				tbLot.Text = AskQuery.LineDetails[0].Lot;
			}
			cChain.ForceFocus(tbQuantity);
		}

		void LookupStock(bool Valid) {
			if (!Valid) {
				return;
			}
			// Linear search of the plate's lines for the trimmed stock code, where Pos = -1 marks
			// a match and ends the loop. With lines A and B and code B, Pos goes 0, then 1, then
			// -1. With no match, Pos ends equal to the line count, so the fields are cleared and
			// an error is shown.
			int Pos = 0;
			while (Pos < AskQuery.LineDetails.Count && Pos != -1) {
				if (AskQuery.LineDetails[Pos].StockCode == tbStdStock.Trimmed)  {
					if (bDefaultQtyToLP) {
						// The line quantity is negated so that the default adjustment takes the
						// whole line off: a line holding 12 gives -12.
						tbQuantity.Quantity = -AskQuery.LineDetails[Pos].Quantity;
					}
					tbLot.Text = AskQuery.LineDetails[Pos].Lot;
					tbSerial.Text = AskQuery.LineDetails[Pos].Serial;
					Pos = -1;
				} else {
					Pos++;
				}
			}
			if (Pos != -1) {
				ClearTB(tbQuantity);
				ClearTB(tbLot);
				ClearTB(tbSerial);
				Window.mBoxError("Stock code not found on license plate!");
				cChain.ForceFocus(tbStdStock);
			}
		}
		#endregion
	}
}
