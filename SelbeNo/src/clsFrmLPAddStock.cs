/*
 * Builds or extends a license plate from scanned stock codes and plates, then posts every
 * collected entry as detail under one parent plate and can reprint its label. Scans in the stock
 * box go through btnAdd_Click, or through LookupStock when the scan is not a stock code, and both
 * feed CheckList, which keeps ItemList and the on-screen PlateList in step. PerformPost either
 * posts straight away with PerformAdd or, when a new parent is wanted, first collects master
 * fields with AskAllInput and posts them with CreateParent. All steps share the inherited Post
 * object and the container, warehouse, order and user fields. Settings read in frm_Load decide
 * which prompts appear and how plate scans behave.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;


namespace SelbeNo
{

	public class clsFrmLPAddStock : DirectForm
	{

		/// <summary>
		/// Handed to LP on the first lookup, when LP has no query of its own; btnAdd_Click later
		/// reads the parent plate and sales order from LP.AskQuery.
		/// </summary>
		private AskQueryClass AskQuery = new AskQueryClass();

		private gclsLP LP = new gclsLP();

		/// <summary>
		/// Entries are kept at the same index as PlateList rows, which lets RemoveFromList and
		/// UpdateAfterLBRemove remove by position from both.
		/// </summary>
		private clsItemList ItemList = new clsItemList();


		/// <summary>
		/// The setter moves the MouseDown handler to whichever list box is assigned, so a replaced
		/// control stops raising platelist_MouseDown.
		/// </summary>
		private ListBox withEventsField_PlateList;
		private ListBox PlateList {
			get { return withEventsField_PlateList; }
			set {
				if (withEventsField_PlateList != null) {
					withEventsField_PlateList.MouseDown -= platelist_MouseDown;
				}
				withEventsField_PlateList = value;
				if (withEventsField_PlateList != null) {
					withEventsField_PlateList.MouseDown += platelist_MouseDown;
				}
			}
		}

		private Button withEventsField_btnAdd;
		/// <summary>
		/// The setter moves the Click handler the same way, so btnAdd_Click is bound only to the
		/// current button.
		/// </summary>
		private Button btnAdd {
			get { return withEventsField_btnAdd; }
			set {
				if (withEventsField_btnAdd != null) {
					withEventsField_btnAdd.Click -= btnAdd_Click;
				}
				withEventsField_btnAdd = value;
				if (withEventsField_btnAdd != null) {
					withEventsField_btnAdd.Click += btnAdd_Click;
				}
			}
		}


		/// <summary>
		/// Starting values for the parent plate master, read in frm_Load; the container falls back
		/// to "PALLET" when no setting is found.
		/// </summary>
		private string sDefaultContainer = string.Empty;
		private string sDefaultWhse = string.Empty;
		private string sDefaultBin = string.Empty;

		/// <summary>
		/// Controls a scan that is not a stock code: None lists the plate without a lookup, Check
		/// looks it up first, Post also posts it, and Block rejects it.
		/// </summary>
		private DirectForm.eLPCheck bLPCheck;

		/// <summary>
		/// Master values for a new parent plate; the prompts fill them and CreateParent copies them
		/// into Post.
		/// </summary>
		private string sContainer = string.Empty;
		private string sWhse = string.Empty;
		private string sBin = string.Empty;
		private string sSO = string.Empty;
		private string sPO = string.Empty;
		private string sJob = string.Empty;
		private string sUser1 = string.Empty;
		private string sUser2 = string.Empty;
		private string sUser3 = string.Empty;
		private string sUser4 = string.Empty;
		private string sUser5 = string.Empty;

		private bool bLPInUse;

		/// <summary>
		/// bCreateDefault is the starting state of the create-parent box, and bCreateReset puts it
		/// back after each post. bSum is passed to AddStockToList, and bRemovals allows negative
		/// quantities.
		/// </summary>
		private bool bCreateDefault;
		private bool bCreateReset;
		private bool bSum;
		private bool bRemovals;

		private bool bMultiplier;

		/// <summary>
		/// IsNotRequested skips the prompt, IsRequired makes it mandatory, and any other value
		/// shows it as optional.
		/// </summary>
		private gclsInfo.eRequired bAskContainer;
		private gclsInfo.eRequired bAskWhse;
		private gclsInfo.eRequired bAskBin;
		private gclsInfo.eRequired bAskSO;
		private gclsInfo.eRequired bAskPO;
		private gclsInfo.eRequired bAskJob;
		private gclsInfo.eRequired bAskUser1;
		private gclsInfo.eRequired bAskUser2;
		private gclsInfo.eRequired bAskUser3;
		private gclsInfo.eRequired bAskUser4;
		private gclsInfo.eRequired bAskUser5;

		/// <summary>
		/// "Yes" adds SalesOrderStockCheck to the detail post, while "OnEntry" makes btnAdd_Click
		/// check each stock code against the parent plate's sales order.
		/// </summary>
		private string sSoStkCheck = string.Empty;

		/// <summary>
		/// The order of the one-at-a-time prompt chain in AskNextInput; LastInput holds the step
		/// that was last shown or skipped.
		/// </summary>
		private enum eInputs
		{
			None = 0,
			Container,
			Whse,
			Bin,
			SO,
			PO,
			Job,
			User1,
			User2,
			User3,
			User4,
			User5
		}

		private eInputs LastInput;

		/// <summary>
		/// Set when PerformPost finds a stock code still typed in the box. It stays true through
		/// btnAdd_Click, so the PerformPost called at the end goes on to the real post rather than
		/// adding again.
		/// </summary>
		private bool ChainAddToPost;

		/// <summary>
		/// When false, one accepted plate posts at once. In Post mode the list panel is also
		/// hidden.
		/// </summary>
		private bool bAllowMultiples = true;

		/// <summary>
		/// Plate number returned by the master post; it is shown in the notice after the detail
		/// post.
		/// </summary>
		private string sNewPlate = string.Empty;


		public clsFrmLPAddStock() : base(gclsInfo.eProgram.eLPAddStock)
		{
			// Setup waits for the Load event so it runs after Start has built the form.
			Load += frm_Load;
			Start("LPAddStock", "LP Add Stock");
			Resize += frm_Resize;
		}

		private void frm_Load(object sender, EventArgs e)
		{
			// A false StartLoad leaves the form unconfigured, with no controls created or events
			// bound.
			if (!StartLoad()) {
				return;
			}

			SetLabelFlagandCode(eLabelFlag.NotRequired);

			sDefaultContainer = GlobalInfo.Info.FindInfoString("Container", string.Empty, EProgram);
			if (string.IsNullOrEmpty(sDefaultContainer)) {
				sDefaultContainer = "PALLET";
			}
			sDefaultWhse = GlobalInfo.Info.FindInfoString("Whse", string.Empty, EProgram);
			sDefaultBin = GlobalInfo.Info.FindInfoString("Bin", string.Empty, EProgram);

			// The container prompt takes only yes or no, so it is either mandatory or skipped,
			// never optional.
			bAskContainer = GlobalInfo.Info.IsYes("AskContainer", string.Empty, EProgram) ? gclsInfo.eRequired.IsRequired : gclsInfo.eRequired.IsNotRequested;

			// A missing setting yields "None", and any value not listed also maps to None; for
			// example "Block" gives eLPCheck.Block.
			switch (GlobalInfo.Info.FindIfExists("Check", string.Empty, EProgram, "None")) {
			case "Check":
				bLPCheck = DirectForm.eLPCheck.Check;
				break;
			case "Post":
				bLPCheck = DirectForm.eLPCheck.Post;
				break;
			case "Block":
				bLPCheck = DirectForm.eLPCheck.Block;
				break;
			default:
				bLPCheck = DirectForm.eLPCheck.None;
				break;
			}

			bAskWhse = GlobalInfo.Info.IsRequired("AskWarehouse", string.Empty, EProgram);
			bAskBin = GlobalInfo.Info.IsRequired("AskBin", string.Empty, EProgram);
			bAskSO = GlobalInfo.Info.IsRequired("AskSalesOrder", string.Empty, EProgram);
			bAskPO = GlobalInfo.Info.IsRequired("AskPurchaseOrder", string.Empty, EProgram);
			bAskJob = GlobalInfo.Info.IsRequired("AskJob", string.Empty, EProgram);
			bAskUser1 = GlobalInfo.Info.IsRequired("AskUser1", string.Empty, EProgram);
			bAskUser2 = GlobalInfo.Info.IsRequired("AskUser2", string.Empty, EProgram);
			bAskUser3 = GlobalInfo.Info.IsRequired("AskUser3", string.Empty, EProgram);
			bAskUser4 = GlobalInfo.Info.IsRequired("AskUser4", string.Empty, EProgram);
			bAskUser5 = GlobalInfo.Info.IsRequired("AskUser5", string.Empty, EProgram);

			sSoStkCheck = GlobalInfo.Info.FindInfoString("SoStkCheck", EProgram);

			bCreateDefault = GlobalInfo.Info.IsYes("CreateDefault", EProgram);
			bCreateReset = GlobalInfo.Info.IsNotNo("CreateReset", EProgram);
			bAllowMultiples = GlobalInfo.Info.IsNotNo("Multiple", EProgram);
			bSum = GlobalInfo.Info.IsYes("Sum", EProgram);
			bRemovals = GlobalInfo.Info.IsYes("Removals", EProgram);
			bMultiplier = GlobalInfo.Info.IsYes("Multiplier", EProgram);

			cbCreateParent = cChain.CreateCB("CreateParent", "Create New Parent");
			tbLPParent = cChain.CreateTB(eFieldType.Plate, "LPParent", "Parent Plate", 150);
			// The checkbox starts at the configured default; PerformAdd restores it after a post
			// when bCreateReset is set.
			cbCreateParent.Checked = bCreateDefault;

			cChain.AutoQuantity = true;

			tbStdStock = cChain.CreateStockCode();
			tbQuantity = cChain.CreateQty(bMultiplier);
			tbLot = cChain.CreateTB(eFieldType.Lot);
			tbSerial = cChain.CreateTB(eFieldType.Serial);
			btnAdd = cChain.CreateBTN("Add", "Add");
			cbReprint = cChain.CreateCB("Reprint", "Reprint Label?");

			PlateList = cChain.CreateListBox("LabelType", "Selected");
			// Linking the list box lets ItemList show its entries in PlateList.
			ItemList.List = PlateList;
			var PlateListPanel = default(Panel);
			PlateListPanel = (Panel)PlateList.Parent;
			// The list is made eight times its created height, and the panel grows to enclose it
			// plus a scaled 4-pixel margin. In Post mode without multiples the panel collapses to
			// zero height, since each plate posts at once.
			PlateList.Height *= 8;
			PlateListPanel.Height = PlateList.Top + PlateList.Height + (int)(4 * GlobalInfo.gblDisplayFactor.Height);
			if (bLPCheck == DirectForm.eLPCheck.Post & !bAllowMultiples) {
				PlateListPanel.Height = 0;
			}
			cChain.MoveAfterDirectScan = true;
			cChain.DisplayStockError = false;

			Input.Accepted += Input_Accepted;
			Input.Cancelled += Input_Cancelled;

			// Checking the box sends focus to the stock box, because a new parent will be created
			// and no parent plate needs typing.
			cbCreateParent.CheckStateChanged += (chksender, chke) => {
				if (cbCreateParent.Checked) {
					{
						tbStdStock.Focus();
					}
				}
			};

			EndLoad();

			ClearStock = true;



			// Right-click menu whose single item removes the selected list rows.
			var ctxMenu = new ContextMenu();
			MenuItem mnuRemove = null;
			mnuRemove = new MenuItem();
			mnuRemove.Text = GlobalInfo.Translation.Translate(R.gcRemove);
			ctxMenu.MenuItems.Add(mnuRemove);
			mnuRemove.Click += RemoveFromList;

			PlateList.ContextMenu = ctxMenu;
			PlateList.MouseDown += platelist_MouseDown;
			// The chain reports whether a scan was a valid stock code; LookupStock handles the
			// invalid case as a possible plate.
			cChain.StockEvent += LookupStock;

			frm_Activated(sender, e);
		}

		private void frm_Resize(object sender, EventArgs e)
		{
			if (PlateList != null && PlateList.Parent != null) {
				Panel parent = (Panel)PlateList.Parent;
				// Example with a display factor of 1, a container 800 wide and a panel Left of 10:
				// 800 - 10 - 20 = 770. Math.Abs keeps the width non-negative when the window is
				// very narrow.
				parent.Width = Math.Abs(parent.Parent.Width - parent.Left - (int)(20 * GlobalInfo.gblDisplayFactor.Width));
				PlateList.Width = Math.Abs(parent.Width - PlateList.Left - (int)(20 * GlobalInfo.gblDisplayFactor.Width));
			}
		}

		public void RemoveFromList(object sender, EventArgs e)
		{
			int iSelected = PlateList.SelectedIndices.Count;
			int iIndex = 0;
			// Walking the selection from the end keeps the lower indices valid. With rows 1 and 3
			// selected, row 3 goes first, so row 1 is still row 1.
			for (iSelected = PlateList.SelectedIndices.Count - 1; iSelected >= 0; iSelected--) {
				iIndex = PlateList.SelectedIndices[iSelected];
				PlateList.Items.RemoveAt(iIndex);
				ItemList.Remove(iIndex);
			}
		}

		private void platelist_MouseDown(object sender, MouseEventArgs e)
		{
			// Selects the row under the pointer before the context menu opens, so Remove acts on
			// that row. Off any row, IndexFromPoint gives -1, which clears the selection.
			PlateList.SelectedIndex = PlateList.IndexFromPoint(e.X, e.Y);
		}

		internal override void Clear()
		{
			Clear(true);
		}

		/// <summary>
		/// Also empties both lists, forgets the warehouse, re-ticks reprint and clears the parent
		/// plate. Focus then goes to the parent box when it is enabled, otherwise to the stock box.
		/// </summary>
		internal override void Clear(bool ClearAll)
		{
			base.Clear(ClearAll);
			PlateList.Items.Clear();
			ItemList.Clear();
			sWhse = string.Empty;
			if (cbReprint != null) {
				cbReprint.Checked = true;
			}
			tbLPParent.Clear();

			if (tbLPParent.Enabled) {
				tbLPParent.Text = string.Empty;
				tbLPParent.Focus();
			} else {
				tbStdStock.Text = string.Empty;
				tbStdStock.Focus();
			}
		}


		public override bool PerformPost()
		{
			// A stock code left in the box is added first. btnAdd_Click then calls PerformPost
			// again with ChainAddToPost still set, so this call ends here.
			if (!string.IsNullOrEmpty(tbStdStock.Text) && !ChainAddToPost) {
				//' Auto add the stock code
				ChainAddToPost = true;
				btnAdd_Click(null, null);
				return true;
			}

			Post.Clear();

			// An existing parent must pass CheckLP; when a new parent is to be created, no parent
			// check is made.
			if (!cbCreateParent.Checked && !gmdlChecks.CheckLP(tbLPParent)) {
				return false;
			}

			// Resets the prompt chain so AskNextInput would start at the container step.
			LastInput = eInputs.None;

			if (cbCreateParent.Checked) {
				// Posting continues in the input form's accept callback, so true here means only
				// that the prompts were shown.
				AskAllInput();
			} else {
				if (!PerformAdd()) {
					return false;
				}
			}

			return true;
		}

		private bool PerformAdd()
		{
			// After CreateParent, Post.Plate holds the new plate, which becomes the parent for the
			// detail lines.
			if (!string.IsNullOrEmpty(Post.Plate)) {
				Post.ParentPlate = Post.Plate;
			}
			Post.Plate = string.Empty;

			if (ItemList.Count > 0) {
				foreach (ListItemDetail CurItem in ItemList.ListItems) {
					Post.PlateInfo CurPlate = new Post.PlateInfo();
					// Plate entries carry only the plate. Stock entries carry code, lot, serial,
					// quantity and detail user fields. A quantity of -5 becomes Action "Remove"
					// with Quantity 5.
					if (CurItem.Type == ListItemDetail.eItemType.Plate) {
						CurPlate.Plate = CurItem.Plate;
					} else {
						CurPlate.StockCode = CurItem.StockCode;
						CurPlate.Lot = CurItem.Lot;
						CurPlate.Serial = CurItem.Serial;
						if (CurItem.Quantity < 0) {
							CurPlate.Action = "Remove";
							CurPlate.Quantity = -CurItem.Quantity;
						} else {
							CurPlate.Quantity = CurItem.Quantity;
						}
						CurPlate.DetailUser1 = CurItem.User1;
						CurPlate.DetailUser2 = CurItem.User2;
						CurPlate.DetailUser3 = CurItem.User3;
						CurPlate.DetailUser4 = CurItem.User4;
						CurPlate.DetailUser5 = CurItem.User5;
					}
					Post.PlateList.Add(CurPlate);
				}
			}

			//Last step - process
			GlobalInfo.gblMessage.ShowMessage("Updating license plate");
			// Every entry posts as a move under the parent, with the warehouse copied down.
			Post.Action = "Move";
			Post.AddExtraXMLIn("CopyDown", "Warehouse");
			if (sSoStkCheck == "Yes") {
				Post.AddExtraXMLIn("SalesOrderStockCheck", "Yes");
			}
			Post.PerformLPDetail();
			GlobalInfo.gblMessage.HideMessage();
			// On a post error the method stops before clearing, so the list stays for another try.
			if (Window.mBoxPostError()) {
				return false;
			}

			if (cbReprint.Checked) {
				// tbLPParent holds the new plate after CreateParent. The label code is the fixed
				// one or, otherwise, the container.
				Post.Plate = tbLPParent.Text;
				if (LabelFlag == DirectForm.eLabelFlag.Fixed) {
					Post.LabelCode = LabelCode;
				} else {
					Post.LabelCode = Post.Container;
				}
				Post.PerformEDISCL();
			}

			if (cbCreateParent.Checked) {
				cChain.Notice = "Plate created : " + sNewPlate;
			} else {
				cChain.Notice = string.Empty;
			}
			Clear(false);

			// Clear(false) is followed by restoring the create-parent box to its default when
			// configured.
			if (bCreateReset) {
				cbCreateParent.Checked = bCreateDefault;
			}

			return true;
		}

		private List<string> SplitString(string Info)
		{

			//Parse the information
			var dets = new List<string>();
			int iPos = 0;
			int jPos = 0;

			iPos = Info.IndexOf(" / ");
			// Loop to find the separaters
			for (jPos = 1; jPos <= 3 & iPos > -1; jPos++) {
				{
					dets.Add(Info.Substring(0, iPos).Trim());
					Info = Info.Substring(iPos + 2);
					iPos = Info.IndexOf(" / ");
				}
			}

			if (!string.IsNullOrEmpty(Info)) {
				dets.Add(Info.Trim());
			}

			return dets;

		}

		/// <summary>
		/// LastInput is recorded even when the prompt is skipped, so the caller's next block runs.
		/// A true result means a prompt is open, and Input_Accepted resumes the chain.
		/// </summary>
		private bool CheckNextInput(gclsInfo.eRequired ask, eInputs InputType, string Prompt, string DefaultInfo)
		{
			LastInput = InputType;
			if (ask != gclsInfo.eRequired.IsNotRequested) {
				Input.Required = ask == gclsInfo.eRequired.IsRequired;
				Input.Show(Prompt + " :", DefaultInfo);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Each block runs only when LastInput names the step before it; a skipped step leaves
		/// LastInput on itself, so control falls through. For example, with the container not
		/// requested, LastInput becomes Container and the warehouse block runs in the same call.
		/// </summary>
		private void AskNextInput()
		{
			if (LastInput == eInputs.None) {
				sContainer = sDefaultContainer;
				if (CheckNextInput(bAskContainer, eInputs.Container, "Container", sContainer))
					return;
			}

			// Entering with the warehouse just accepted, an unknown warehouse sets LastInput back
			// to Container so the warehouse prompt is shown again.
			if (LastInput == eInputs.Whse) {
				if (!GlobalInfo.WhseLookup.Lookup(sWhse)) {
					Window.mBoxError("Invalid Warehouse");
					LastInput = eInputs.Container;
				}
			}

			if (LastInput == eInputs.Container) {
				sWhse = sDefaultWhse;
				GlobalInfo.WhseLookup.Lookup(sWhse);
				if (CheckNextInput(bAskWhse, eInputs.Whse, "Warehouse", sWhse))
					return;
			}

			// Without bins the bin step is skipped with an empty bin and the chain moves on to the
			// sales order.
			if (LastInput == eInputs.Whse) {
				if (!GlobalInfo.WhseLookup.Bins) {
					sBin = string.Empty;
					LastInput = eInputs.Bin;
				} else {
					sBin = sDefaultBin;
					if (CheckNextInput(bAskBin, eInputs.Bin, "Bin", sBin))
						return;
				}
			}

			if (LastInput == eInputs.Bin)
				if (CheckNextInput(bAskSO, eInputs.SO, "Sales order", string.Empty))
					return;

			if (LastInput == eInputs.SO)
				if (CheckNextInput(bAskPO, eInputs.PO, "Purchase order", string.Empty))
					return;

			if (LastInput == eInputs.PO)
				if (CheckNextInput(bAskJob, eInputs.Job, "Job", string.Empty))
					return;

			if (LastInput == eInputs.Job)
				if (CheckNextInput(bAskUser1, eInputs.User1, GlobalInfo.Info.FindInfoString("LPMaster1", string.Empty, gclsInfo.eProgram.eUnknown), string.Empty))
					return;

			if (LastInput == eInputs.User1)
				if (CheckNextInput(bAskUser2, eInputs.User2, GlobalInfo.Info.FindInfoString("LPMaster2", string.Empty, gclsInfo.eProgram.eUnknown), string.Empty))
					return;

			if (LastInput == eInputs.User2)
				if (CheckNextInput(bAskUser3, eInputs.User3, GlobalInfo.Info.FindInfoString("LPMaster3", string.Empty, gclsInfo.eProgram.eUnknown), string.Empty))
					return;

			if (LastInput == eInputs.User3)
				if (CheckNextInput(bAskUser4, eInputs.User4, GlobalInfo.Info.FindInfoString("LPMaster4", string.Empty, gclsInfo.eProgram.eUnknown), string.Empty))
					return;

			if (LastInput == eInputs.User4)
				if (CheckNextInput(bAskUser5, eInputs.User5, GlobalInfo.Info.FindInfoString("LPMaster5", string.Empty, gclsInfo.eProgram.eUnknown), string.Empty))
					return;

			// None marks the end of the chain; Input_Accepted then creates the parent and posts.
			LastInput = eInputs.None;
		}

		/// <summary>
		/// Stores the answer for the open step. A failed warehouse, order or job validation returns
		/// early, so the chain does not advance and no parent is created.
		/// </summary>
		private void Input_Accepted()
		{
			switch (LastInput) {
				case eInputs.Container:
					sContainer = Input.Text;
					break;
				case eInputs.Whse:
					sWhse = Input.Text;
					if (!gmdlChecks.ValidateWH(sWhse))
						return;
					break;
				case eInputs.Bin:
					sBin = Input.Text;
					break;
				case eInputs.SO:
					sSO = Input.Text;
					if (!gmdlChecks.ValidateSO(ref sSO))
						return;
					break;
				case eInputs.PO:
					sPO = Input.Text;
					if (!gmdlChecks.ValidatePO(ref sPO))
						return;
					break;
				case eInputs.Job:
					sJob = Input.Text;
					if (!gmdlChecks.ValidateJob(ref sJob))
						return;
					break;
				case eInputs.User1:
					sUser1 = Input.Text;
					break;
				case eInputs.User2:
					sUser2 = Input.Text;
					break;
				case eInputs.User3:
					sUser3 = Input.Text;
					break;
				case eInputs.User4:
					sUser4 = Input.Text;
					break;
				case eInputs.User5:
					sUser5 = Input.Text;
					break;
			}

			AskNextInput();

			if (LastInput == eInputs.None)
				if (CreateParent())
					PerformAdd();
		}

		private void Input_Cancelled()
		{
			// Cancelling creates no parent and returns focus to the parent plate box.
			cChain.ForceFocus(tbLPParent);
		}

		/// <summary>
		/// Shows every requested master field on one form. Each item's setter writes back to its
		/// field, and the accept callback creates the parent and posts the detail. With no fields
		/// requested, both happen at once.
		/// </summary>
		private void AskAllInput()
		{
			gfrmInputMany input = new gfrmInputMany(this, "Please Enter", () => {
				if (CreateParent()) {
					PerformAdd();
				}
			}, () => {
				cChain.ForceFocus(tbLPParent);
			});
			input.Text = GlobalInfo.Translation.Translate("License Plate Details");

			sContainer = sDefaultContainer;
			if (bAskContainer != gclsInfo.eRequired.IsNotRequested) {
				input.Items.Add(new gfrmInputManyItem("Container", bAskContainer == gclsInfo.eRequired.IsRequired, sContainer, eFieldType.Other, (string inputString) => sContainer = inputString));
			}

			sWhse = sDefaultWhse;
			// The default warehouse is looked up before the form opens, in the same way
			// AskNextInput does.
			GlobalInfo.WhseLookup.Lookup(sWhse);
			if (bAskWhse != gclsInfo.eRequired.IsNotRequested) {
				gfrmInputManyItem item = new gfrmInputManyItem("Warehouse", bAskWhse == gclsInfo.eRequired.IsRequired, sWhse, eFieldType.Warehouse, (string inputString) => {
					sWhse = inputString;
				});
				// Setting Cancel rejects the entered warehouse.
				item.OnValidate = (string inputString, CancelEventArgs e) => {
					if (!gmdlChecks.ValidateWH(inputString)) {
						e.Cancel = true;
					}
				};
				input.Items.Add(item);
			}

			sBin = sDefaultBin;
			if (bAskBin != gclsInfo.eRequired.IsNotRequested) {
				input.Items.Add(new gfrmInputManyItem("Bin", bAskBin == gclsInfo.eRequired.IsRequired, sBin, eFieldType.Bin, (string inputString) => sBin = inputString));
			}

			if (bAskSO != gclsInfo.eRequired.IsNotRequested) {
				gfrmInputManyItem item = new gfrmInputManyItem("Sales order", bAskSO == gclsInfo.eRequired.IsRequired, string.Empty, eFieldType.SO, (string inputString) => {
					sSO = inputString;
				});
				item.OnValidate = (string inputString, CancelEventArgs e) => {
					if (!gmdlChecks.ValidateSO(ref inputString)) {
						Window.mBoxError("Invalid Sales order");
						e.Cancel = true;
					}
				};
				input.Items.Add(item);
			}

			if (bAskPO != gclsInfo.eRequired.IsNotRequested) {
				gfrmInputManyItem item = new gfrmInputManyItem("Purchase order", bAskPO == gclsInfo.eRequired.IsRequired, string.Empty, eFieldType.PO, (string inputString) => {
					sPO = inputString;
				});
				item.OnValidate = (string inputString, CancelEventArgs e) => {
					if (!gmdlChecks.ValidatePO(ref inputString)) {
						Window.mBoxError("Invalid Purchase order");
						e.Cancel = true;
					}
				};
				input.Items.Add(item);
			}

			if (bAskJob != gclsInfo.eRequired.IsNotRequested) {
				gfrmInputManyItem item = new gfrmInputManyItem("Job", bAskJob == gclsInfo.eRequired.IsRequired, string.Empty, eFieldType.Job, (string inputString) => {
					sJob = inputString;
				});
				item.OnValidate = (string inputString, CancelEventArgs e) => {
					if (!gmdlChecks.ValidateJob(ref inputString)) {
						Window.mBoxError("Invalid Job");
						e.Cancel = true;
					}
				};
				input.Items.Add(item);
			}

			if (bAskUser1 != gclsInfo.eRequired.IsNotRequested) {
				input.Items.Add(new gfrmInputManyItem(GlobalInfo.Info.FindInfoString("LPMaster1", string.Empty, gclsInfo.eProgram.eUnknown), bAskUser1 == gclsInfo.eRequired.IsRequired, string.Empty, eFieldType.Other, (string inputString) => sUser1 = inputString));
			}

			if (bAskUser2 != gclsInfo.eRequired.IsNotRequested) {
				input.Items.Add(new gfrmInputManyItem(GlobalInfo.Info.FindInfoString("LPMaster2", string.Empty, gclsInfo.eProgram.eUnknown), bAskUser2 == gclsInfo.eRequired.IsRequired, string.Empty, eFieldType.Other, (string inputString) => sUser2 = inputString));
			}

			if (bAskUser3 != gclsInfo.eRequired.IsNotRequested) {
				input.Items.Add(new gfrmInputManyItem(GlobalInfo.Info.FindInfoString("LPMaster3", string.Empty, gclsInfo.eProgram.eUnknown), bAskUser3 == gclsInfo.eRequired.IsRequired, string.Empty, eFieldType.Other, (string inputString) => sUser3 = inputString));
			}

			if (bAskUser4 != gclsInfo.eRequired.IsNotRequested) {
				input.Items.Add(new gfrmInputManyItem(GlobalInfo.Info.FindInfoString("LPMaster4", string.Empty, gclsInfo.eProgram.eUnknown), bAskUser4 == gclsInfo.eRequired.IsRequired, string.Empty, eFieldType.Other, (string inputString) => sUser4 = inputString));
			}

			if (bAskUser5 != gclsInfo.eRequired.IsNotRequested) {
				input.Items.Add(new gfrmInputManyItem(GlobalInfo.Info.FindInfoString("LPMaster5", string.Empty, gclsInfo.eProgram.eUnknown), bAskUser5 == gclsInfo.eRequired.IsRequired, string.Empty, eFieldType.Other, (string inputString) => sUser5 = inputString));
			}

			if (input.Items.Count > 0) {
				input.Show();
			} else {
				if (CreateParent()) {
					PerformAdd();
				}
			}
		}

		/// <summary>
		/// Posts a master record with quantity 1 from the collected fields; a typed plate number is
		/// used only when the parent box is enabled. The returned plate goes into the parent box
		/// and into Post.Plate for PerformAdd.
		/// </summary>
		private bool CreateParent()
		{
			sNewPlate = string.Empty;
			Post.Clear();
			if (tbLPParent.Enabled) {
				Post.Plate = tbLPParent.Text;
			}
			Post.Container = sContainer;
			Post.Warehouse = sWhse;
			Post.Bin = sBin;
			Post.SO = sSO;
			Post.PO = sPO;
			Post.Job = sJob;
			Post.AddExtraXMLIn("User1", sUser1);
			Post.AddExtraXMLIn("User2", sUser2);
			Post.AddExtraXMLIn("User3", sUser3);
			Post.AddExtraXMLIn("User4", sUser4);
			Post.AddExtraXMLIn("User5", sUser5);

			Post.Quantity = 1;
			Post.PerformLPMaster();
			if (Window.mBoxPostError()) {
				return false;
			}

			// If the reply holds several Plate elements, the last one wins; with none, sNewPlate
			// stays empty.
			XmlNodeList ndLines = Post.XMLReturn.GetElementsByTagName("Plate");
			if (ndLines.Count > 0) {
				foreach (System.Xml.XmlNode item in ndLines) {
					if (item.Name == "Plate") {
						sNewPlate = item.InnerText;
					}
				}
			}
			tbLPParent.Text = sNewPlate;
			Post.Plate = sNewPlate;
			return true;
		}

		private bool CheckList(ListItemDetail.eItemType type)
		{

			// Plates and stock codes go through different ItemList adds; a false result means the
			// entry was already listed.
			bool result = (type == ListItemDetail.eItemType.Plate) ? ItemList.AddPlateToList(tbStdStock.Trimmed, tbQuantity.Quantity) : ItemList.AddStockToList(tbStdStock.Trimmed, tbQuantity.Quantity, tbLot.Trimmed, tbSerial.Trimmed, bSum, Post.LPDetailUser1, Post.LPDetailUser2, Post.LPDetailUser3, Post.LPDetailUser4, Post.LPDetailUser5);

			if (!result) {
				Window.mBoxError("Already on the list");
				return true;
			}

			// A list holding one entry means this was the first add, and it needs either a parent
			// plate or the create-parent box.
			if (PlateList.Items.Count == 1 & tbLPParent.Empty & !cbCreateParent.Checked) {
				Window.mBoxError("No master plate", "Master Plate");
				return false;
			}

			base.Clear(false);
			tbStdStock.Focus();

			// Without multiples, a single accepted plate is posted immediately.
			if (type == ListItemDetail.eItemType.Plate && !bAllowMultiples) {
				PerformPost();
			}

			return true;

		}

		private bool oldCheckList(string Item)
		{
			for (int i = 1; i <= PlateList.Items.Count; i++) {
				if (Item == PlateList.Items[i - 1].ToString()) {
					Window.mBoxError("Already on the list");
					return true;
				}
			}

			//Check count
			if (PlateList.Items.Count == 0 & tbLPParent.Empty & !cbCreateParent.Checked) {
				Window.mBoxError("No master plate", "Master Plate");
				return false;
			}
			PlateList.Items.Add(Item);
			base.Clear(false);
			tbStdStock.Focus();

			if (Item.StartsWith("S:") & !bAllowMultiples) {
				PerformPost();
			}
			return true;
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			// A scan passes when it is a valid stock code (a plate scanned into the box is listed by
			// LookupStock). Every failure path clears ChainAddToPost so the automatic post does not
			// run.
			if (!gmdlChecks.CheckStk(tbStdStock, false, false)) {
				Window.mBoxError("Invalid stock code or plate");
				tbStdStock.Focus();
				ChainAddToPost = false;
				return;
			}

			Post.ScanCode = cChain.LastScanCode;

			if (!gmdlChecks.CheckQty(tbQuantity)) {
				ChainAddToPost = false;
				return;
			}

			// A negative quantity is a removal, allowed only when configured and only against an
			// existing parent plate.
			if (tbQuantity.Quantity < 0) {
				if (!bRemovals) {
					Window.mBoxError("Removals during add stock not allowed");
					tbQuantity.Focus();
					ChainAddToPost = false;
					return;
				}

				if (tbLPParent.Empty) {
					Window.mBoxError("Parent LP required for removals");
					tbQuantity.Focus();
					ChainAddToPost = false;
					return;
				}
			}

			if (!gmdlChecks.CheckLot(tbLot)) {
				ChainAddToPost = false;
				return;
			}
			if (!gmdlChecks.CheckSerial(tbSerial)) {
				ChainAddToPost = false;
				return;
			}


			//********
			//Contents
			if (bLPInUse && GlobalInfo.StockLookup.LPRequired == gclsStockCodes.eYesNo.No) {
				Window.mBoxError("Stock code is not license plated!");
				ChainAddToPost = false;
				return;
			}
			//Sales order check
			if (sSoStkCheck == "OnEntry") {
				if (tbLPParent.Empty) {
					Window.mBoxError("Parent LP required for sales order stock check!");
					ChainAddToPost = false;
					return;
				}

				//Lookup the parent plate
				if ((LP.AskQuery == null) || (LP.AskQuery.ParentPlate != tbLPParent.Text)) {
					LookupLP(tbLPParent.Text);
				}

				if (string.IsNullOrEmpty(LP.AskQuery.SalesOrder)) {
					Window.mBoxError("No sales order attached to license plate!");
					ChainAddToPost = false;
					return;
				}

				if (!StockOnOrder()) {
					Window.mBoxError("Stock code is not on sales order attached to LP!");
					ChainAddToPost = false;
					return;
				}

			}


			if (!PostVerify()) {
				ChainAddToPost = false;
				return;
			}


			// Reached only after every check passes; the code goes into the list and the entry
			// fields are cleared.
			CheckList(ListItemDetail.eItemType.StockCode);

			// Set by PerformPost when it added a pending code. The flag is held during the call
			// so PerformPost skips the pending code and goes on to the real post.
			if (ChainAddToPost) {
				PerformPost();
				ChainAddToPost = false;
			}
		}

		/// <summary>
		/// Sends a COMFND query against SorDetail for rows matching both the plate's sales order
		/// and the typed stock code. Values are XML-escaped, at most one row is asked for, and any
		/// non-zero RowsReturned counts as on order.
		/// </summary>
		private bool StockOnOrder()
		{
			//create our custom XML
			//The options of the Add Stock Screen fulfils most of our Post
			System.Text.StringBuilder xmlOutG = new System.Text.StringBuilder();
			xmlOutG.Append("<?xml version=\"1.0\" encoding=\"Windows-1252\"?>");

			//Add our namespaces
			xmlOutG.Append("<Query xmlns:xsd=\"http://www.w3.org/2001/XMLSchema-instance\" xsd:noNamespaceSchemaLocation=\"COMFND.XSD\">");
			xmlOutG.Append("<TableName>SorDetail</TableName>");
			xmlOutG.Append("<ReturnRows>1</ReturnRows>");
			xmlOutG.Append("<Columns>");
			xmlOutG.Append("<Column>MStockCode</Column>");
			xmlOutG.Append("</Columns>");
			xmlOutG.Append("<Where>");
			xmlOutG.Append("<Expression>");
			xmlOutG.Append("<OpenBracket>(</OpenBracket>");
			xmlOutG.Append("<Column>SalesOrder</Column>");
			xmlOutG.Append("<Condition>EQ</Condition>");
			xmlOutG.Append("<Value>" + System.Security.SecurityElement.Escape(LP.AskQuery.SalesOrder) + "</Value>");
			xmlOutG.Append("<CloseBracket>)</CloseBracket>");
			xmlOutG.Append("</Expression>");
			xmlOutG.Append("<Expression>");
			xmlOutG.Append("<AndOr>And</AndOr>");
			xmlOutG.Append("<OpenBracket>(</OpenBracket>");
			xmlOutG.Append("<Column>MStockCode</Column>");
			xmlOutG.Append("<Condition>EQ</Condition>");
			xmlOutG.Append("<Value>" + System.Security.SecurityElement.Escape(tbStdStock.Text) + "</Value>");
			xmlOutG.Append("<CloseBracket>)</CloseBracket>");
			xmlOutG.Append("</Expression>");
			xmlOutG.Append("</Where>");
			xmlOutG.Append("</Query>");

			//Post it!
			ParseXML.XML = GlobalInfo.SYSPRO.Query("COMFND", xmlOutG.ToString());
			ParseXML.Load();

			//Return the result
			return (Convert.ToInt16(ParseXML.GetXMLTagString("RowsReturned")) != 0);
		}

		private void LookupStock(bool Valid)
		{
			// A valid stock code is handled by btnAdd_Click, so only an unrecognised scan is
			// treated as a plate.
			if (Valid) {
				return;
			}

			if (bLPCheck == DirectForm.eLPCheck.Block) {
				Window.mBoxError("Plate scanning is disabled.");
				return;
			}

			if (!gmdlChecks.CheckLP(tbStdStock)) {
				return;
			}

			string Plate = tbStdStock.Text.Trim();
			// In None mode the plate is listed without a lookup; Check and Post modes need a
			// successful LookupLP.
			if (bLPCheck != DirectForm.eLPCheck.None) {
				if (!LookupLP(Plate)) {
					return;
				}
			}

			//Add it to the lists
			CheckList(ListItemDetail.eItemType.Plate);
			base.Clear(false);

			// In Post mode every accepted plate is posted at once. Without multiples CheckList
			// has already posted it.
			if (bLPCheck == DirectForm.eLPCheck.Post && bAllowMultiples) {
				PerformPost();
			}
		}

		/// <summary>
		/// Runs the plate lookup with active, stock, stock-take, top-plate and warehouse checks
		/// turned on. It shows a wait message during the lookup and the lookup's error on failure.
		/// </summary>
		private bool LookupLP(string Plate)
		{
			GlobalInfo.gblMessage.ShowMessage(LP.ShowMesssage(Plate));
			if ((LP.AskQuery == null)) {
				LP.AskQuery = AskQuery;
			}
			LP.CheckActive = true;
			LP.CheckStock = true;
			LP.CheckStockTake = true;
			LP.CheckTopPlate = true;
			LP.CheckWarehouse = true;
			bool valid = LP.LookupLP(Plate);
			GlobalInfo.gblMessage.HideMessage();
			if (!valid) {
				Window.mBoxError(LP.ErrorMessage, LP.ErrorHeader(Plate));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Keeps ItemList in step when the base form removes list row Position.
		/// </summary>
		internal override void UpdateAfterLBRemove(int Position)
		{
			ItemList.Remove(Position);
		}
	}
}
