/*
 * Builds and configures the shared item-entry form from program settings, and handles the prompts
 * that collect tare and pallet details. SetupForm rebuilds the ControlChain and lays out the
 * header and buttons. It then copies many Info and Options values into form fields that other
 * parts of the form read later, and hooks the chain's events. When text entry is Full,
 * SetupFullEntry creates the entry boxes and Save/Clear buttons inside the chain. The input
 * helpers show a prompt only when a check passes or an option is empty: one set returns a bool,
 * the async set reports through callbacks. EndTareAsync builds a multi-field pallet dialog whose
 * completion calls CloseTare.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace SelbeNo
{

// gfrmItems - General Items Query/Form
// Used by Receiving, Shipping, Transfer, Custom
	public partial class gfrmItems : FormBase, IWideMode
	{
		#region "Constructor Etc"
		/// <summary>
		/// Can run more than once; each run disposes the previous chain and creates a new one, then
		/// reads every setting again, so a second call reflects changed options.
		/// </summary>
		public void SetupForm()
		{
			this.Text = GlobalInfo.gblName;

			// The entry boxes belong to the old chain, so their references are dropped with it.
			// SetupFullEntry recreates only the boxes the current settings need, and any it does
			// not create stay null.
			if (cChain != null)
			{
				cChain.Dispose();
				cChain = null;
				tbStock = null;
				tbBin = null;
				tbLot = null;
				tbSerial = null;
				tbQty = null;
				tbStkQty = null;
				btnSave = null;
				btnClear = null;
				btnLot = null;
			}

			cChain = new ControlChain(this);
			cChain.CheckCodesAgainstItems = true;

			lblHeader.Left = 0;
			lblHeader.Width = this.Width;
			lblHeader.Font = cChain.SizedFont(lblHeader);
			lblHeader.Size = cChain.SizeH(this.Width);
			Window.Top(lblHeader);
			gmdlMenus.AddContextMenu(lblHeader);

			// Buttons are built only on the first call, when the panel is still empty; later calls
			// reuse them and only change their enabled state below.
			if (this.PanelBtns.Controls.Count == 0)
				SetupButtons();

			PanelBtns.Height = btnClose.Height;

			PanelInput.Height = txtInput.Height;

			// NoField is the default when there are no entry boxes; SetupFullEntry overrides it
			// with the box created first.
			this.FirstField = eCurrentField.NoField;

			sZeroAllowed = GlobalInfo.Info.FindIfExists("ZeroAllowed", GlobalInfo.gblProgram, "No");

			if (GlobalInfo.Info.TextEntry == gclsInfo.eTextEntry.eFull)
				SetupFullEntry();

			// The single input panel is hidden both when there is no text entry and when Full
			// entry supplies its own boxes.
			if (GlobalInfo.Info.TextEntry == gclsInfo.eTextEntry.eNone || GlobalInfo.Info.TextEntry == gclsInfo.eTextEntry.eFull)
				PanelInput.Visible = false;
			else
				PanelInput.Visible = true;


			// Each detail mode enables Tare and Pack independently; eDetailBoth enables both. The
			// Pack and Tare menu items copy these states just below.
			switch (GlobalInfo.Info.Detail)
			{
				case gclsInfo.eDetail.eDetailNone:
					btnTare.Enabled = false;
					btnPack.Enabled = false;
					break;
				case gclsInfo.eDetail.eDetailPack:
					btnTare.Enabled = false;
					btnPack.Enabled = true;
					break;
				case gclsInfo.eDetail.eDetailTare:
					btnTare.Enabled = true;
					btnPack.Enabled = false;
					break;
				case gclsInfo.eDetail.eDetailBoth:
					btnTare.Enabled = true;
					btnPack.Enabled = true;
					break;
			}

			MenuActionsPack.Enabled = btnPack.Enabled;
			MenuActionsTare.Enabled = btnTare.Enabled;

			// AlwaysOn and Disable fix the X state and lock the button. StartOn starts on and
			// relabels the button. StartOff and StayOn both start off with the button left
			// enabled. A value outside these cases leaves XStatus as it was.
			switch (GlobalInfo.Info.XFlag)
			{
				case gclsInfo.eXFlag.AlwaysOn:
					this.XStatus = true;
					this.btnX.Enabled = false;
					break;
				case gclsInfo.eXFlag.Disable:
					this.XStatus = false;
					this.btnX.Enabled = false;
					break;
				case gclsInfo.eXFlag.StartOff:
					this.XStatus = false;
					break;
				case gclsInfo.eXFlag.StartOn:
					this.XStatus = true;
					this.btnX.Text = GlobalInfo.Translation.Translate("cncl X");
					break;
				case gclsInfo.eXFlag.StayOn:
					this.XStatus = false;
					break;
			}

			// Pull and Put are only meaningful for staged bin transfers, so both follow the same
			// program check.
			btnPull.Enabled = (GlobalInfo.gblProgram == gclsInfo.eProgram.eStagedBinTransfers);
			btnPut.Enabled = btnPull.Enabled;

			sAuto = GlobalInfo.Options.GetOptionString("AutoComplete");
			btnAuto.Enabled = (sAuto == "Allowed" || sAuto == "Confirm");

			btnAuto.Enabled = false;

			btnRefresh.Enabled = GlobalInfo.Options.IsSplit();

			btnAskQty.Enabled = GlobalInfo.Options.AutoQtyButton;

			Window.HDistribute(btnClose, btnTare, btnPack, btnPull, btnPut, btnAuto, btnRefresh, btnX, btnAskQty);

			if (GlobalInfo.Info.Network == false)
				MenuActionsSave.Enabled = false;


			// With the Initially modes the user can toggle the view from the menu. AlwaysOn and
			// Disabled fix the value and grey out the menu item. The same mapping is used for
			// Completed below.
			switch (GlobalInfo.Info.ShowExpected)
			{
				case gclsInfo.eShow.InitiallyOn:
					MenuViewExpected.Enabled = true;
					lclShowExpected = true;
					break;
				case gclsInfo.eShow.InitiallyOff:
					MenuViewExpected.Enabled = true;
					lclShowExpected = false;
					break;
				case gclsInfo.eShow.AlwaysOn:
					MenuViewExpected.Enabled = false;
					lclShowExpected = true;
					break;
				case gclsInfo.eShow.Disabled:
					MenuViewExpected.Enabled = false;
					lclShowExpected = false;
					break;
			}

			MenuViewExpected.Checked = lclShowExpected;


			switch (GlobalInfo.Info.ShowCompleted)
			{
				case gclsInfo.eShow.InitiallyOn:
					MenuViewCompleted.Enabled = true;
					lclShowCompleted = true;
					break;
				case gclsInfo.eShow.InitiallyOff:
					MenuViewCompleted.Enabled = true;
					lclShowCompleted = false;
					break;
				case gclsInfo.eShow.AlwaysOn:
					MenuViewCompleted.Enabled = false;
					lclShowCompleted = true;
					break;
				case gclsInfo.eShow.Disabled:
					MenuViewCompleted.Enabled = false;
					lclShowCompleted = false;
					break;
			}

			MenuViewCompleted.Checked = lclShowCompleted;

			bTareFlag = GlobalInfo.Info.IsValue("Ask", "TareFlag", string.Empty, GlobalInfo.gblProgram);

			bCheckPackTare = GlobalInfo.Info.IsYes("CheckPackTare", string.Empty, GlobalInfo.gblProgram);
			bCheckDupSerials = GlobalInfo.Info.IsNotNo("CheckDupSerials", string.Empty, GlobalInfo.gblProgram);
			bCheckDupLots = GlobalInfo.Info.IsYes("CheckDupLots", string.Empty, GlobalInfo.gblProgram);
			bInspection = (GlobalInfo.Info.FindInfoString("Inspection", string.Empty, GlobalInfo.gblProgram).ToLower() == "popup");
			bWideQueries = GlobalInfo.Info.IsYes("WideQueries", string.Empty);

			// Either source can turn remaining-quantity mode on. The per-program Info value can
			// only add to the option, never turn it off.
			bQuantityRemaining = GlobalInfo.Options.GetOptionString("Quantity") == "Remaining";
			if (GlobalInfo.Info.IsValue("Remaining", "Quantity", string.Empty, GlobalInfo.gblProgram))
				bQuantityRemaining = true;

			bScanToFirst = GlobalInfo.Info.FindInfoString("ScanTo") == "First";

			bLabelsOnline = GlobalInfo.Info.FindInfoString("Labels", string.Empty, GlobalInfo.gblProgram) == "Online";

			bSelectIfMultiple = GlobalInfo.Info.IsYes("SelectIfMult", string.Empty, GlobalInfo.gblProgram);

			bPackageTracking = GlobalInfo.Options.GetOptionString("PackageID") == "Tracking";

			// Pack and pallet options are lowercased so that EndTareAsync's comparisons with
			// "open" and CLOSE ignore the case of the stored option.
			sPackMark = GlobalInfo.Options.GetOptionString("PackMark").ToLower();
			sPackCode = GlobalInfo.Options.GetOptionString("PackCode").ToLower();
			sPackWeight = GlobalInfo.Options.GetOptionString("PackWeight").ToLower();
			sPackDimensions = GlobalInfo.Options.GetOptionString("PackDimensions").ToLower();

			sPalletTracking = GlobalInfo.Options.GetOptionString("PalletID").ToLower();
			sPalletMark = GlobalInfo.Options.GetOptionString("PalletMark").ToLower();
			sPalletCode = GlobalInfo.Options.GetOptionString("PalletCode").ToLower();
			sPalletWeight = GlobalInfo.Options.GetOptionString("PalletWeight").ToLower();
			sPalletDimensions = GlobalInfo.Options.GetOptionString("PalletDimensions").ToLower();

			bPalletMarkLPCheck = GlobalInfo.Options.OptionYes("PalletMarkLPCheck");
			bPackMarkLPCheck = GlobalInfo.Options.OptionYes("PackMarkLPCheck");
			bPalletTrackLPCheck = GlobalInfo.Options.OptionYes("PalletTrackLPCheck");
			bPackTrackLPCheck = GlobalInfo.Options.OptionYes("PackTrackLPCheck");

			bAutoAccept = GlobalInfo.Info.IsNotNo("AutoAccept", string.Empty, GlobalInfo.gblProgram);

			bClosePack = GlobalInfo.Options.OptionYes("ClosePack");

			bCloseTare = GlobalInfo.Options.OptionYes("CloseTare");
			sTareBtnAction = GlobalInfo.Options.GetOptionString("TareBtnAction").ToLower();

			// The weight settings are reset first so that a rerun does not keep CFF details from
			// earlier. "Yes" turns calculation on, and "CFF" also records the field type and name.
			// Any other value leaves it off. RefreshHeader shows the weight only when CalcWeight
			// is set.
			GlobalInfo.Details.CalcWeight = false;
			GlobalInfo.Details.WeightCFFName = string.Empty;
			GlobalInfo.Details.WeightCFFType = string.Empty;
			switch (GlobalInfo.Options.GetOptionString("CalculateWght"))
			{
				case "Yes":
					GlobalInfo.Details.CalcWeight = true;
					break;
				case "CFF":
					GlobalInfo.Details.CalcWeight = true;
					GlobalInfo.Details.WeightCFFType = GlobalInfo.Options.GetOptionString("WghtCFFType");
					GlobalInfo.Details.WeightCFFName = GlobalInfo.Options.GetOptionString("WghtCFFName");
					break;
			}

			// Only the three listed options map to a default quantity. Any other value, such as
			// asking for the quantity, leaves DefaultQty unchanged.
			switch (GlobalInfo.Options.QtyOnStockScan)
			{
				case clsOptions.eQtyOptions.QtyOne:
					GlobalInfo.Info.DefaultQty = gclsInfo.eDefaultQty.One;
					break;

				case clsOptions.eQtyOptions.QtyAUM:
					GlobalInfo.Info.DefaultQty = gclsInfo.eDefaultQty.AUOM;
					break;

				case clsOptions.eQtyOptions.QtyOUM:
					GlobalInfo.Info.DefaultQty = gclsInfo.eDefaultQty.OUOM;
					break;
			}

			// AutoQuantity is off only when UPC scans ask for the quantity. The next check turns
			// it back on outside Shipping whenever the chain has a default quantity. Example:
			// QtyAsk with DefaultQty One in Receiving ends with AutoQuantity true.
			if ((clsOptions.eQtyOptions.QtyAsk == GlobalInfo.Options.QtyOnUPCScan))
				cChain.AutoQuantity = false;
			else
				cChain.AutoQuantity = true;

			if ((gclsInfo.eDefaultQty.None != cChain.CommonParameters.DefaultQty) && (EProgram != gclsInfo.eProgram.eShipping))
				cChain.AutoQuantity = true;

			if (cChain != null)
				cChain.CheckSerialZeroOK = ((clsOptions.eSerials.Validate == GlobalInfo.Options.SerialCapture));

			this.bBinSel = GlobalInfo.Info.IsYes("BinSelection", string.Empty, GlobalInfo.gblProgram);
			bAssumeBin = (GlobalInfo.Options.GetOptionString("BinFlag") == "Assume");

			string sPickPutAwayOption;

			sPickPutAwayOption = GlobalInfo.Options.GetOptionString("BinTransfer");

			// "Pick" enables a plain transfer and "E-Pick" enables the enhanced one as well. Any
			// other value leaves both off, and the transfer fields then stay empty.
			bPerformTransfer = false;
			bPerformEnhancedTransfer = false;

			if (sPickPutAwayOption == "Pick")
			{
				bPerformTransfer = true;
				bPerformEnhancedTransfer = false;
			}
			else if (sPickPutAwayOption == "E-Pick")
			{
				bPerformTransfer = true;
				bPerformEnhancedTransfer = true;
			}

			this.sTransferBin = string.Empty;
			sBinTransferFixedRef = string.Empty;
			sBinTransferRef = string.Empty;

			// An empty TransferBin option cancels the transfer, but the reference options are
			// still read. For Receiving and Shipping, a non-empty per-program "Bin" Info value
			// replaces sTransferBin. Other programs keep the option value.
			if (bPerformTransfer)
			{
				this.sTransferBin = GlobalInfo.Options.GetOptionString("TransferBin");
				if (string.IsNullOrEmpty(this.sTransferBin))
					bPerformTransfer = false;

				sBinTransferRef = GlobalInfo.Options.GetOptionString("TransferRef");
				sBinTransferFixedRef = GlobalInfo.Options.GetOptionString("TransferFixed");

				string progName = null;

				switch (GlobalInfo.gblProgram)
				{
					case gclsInfo.eProgram.eReceiving:
						progName = "Receiving";
						break;
					case gclsInfo.eProgram.eShipping:
						progName = "Shipping";
						break;
				}

				if (!string.IsNullOrEmpty(progName))
					progName = GlobalInfo.Info.FindInfoString("Bin", progName);

				if (string.IsNullOrEmpty(progName) == false)
					sTransferBin = progName;
			}

			KeyPreview = true;

			// Only "OnRequest" and "Automatic" are recognised; anything else, including an empty
			// option, means no comments. When neither kind is shown, the Comments menu item is
			// removed.
			switch (GlobalInfo.Options.GetOptionString("OrderComments"))
			{
				case "OnRequest":
					OrderComments = DisplayComments.OnRequest;
					break;
				case "Automatic":
					OrderComments = DisplayComments.Automatic;
					break;
				default:
					OrderComments = DisplayComments.No;
					break;
			}

			switch (GlobalInfo.Options.GetOptionString("LineComments"))
			{
				case "OnRequest":
					LineComments = DisplayComments.OnRequest;
					break;
				case "Automatic":
					LineComments = DisplayComments.Automatic;
					break;
				default:
					LineComments = DisplayComments.No;
					break;
			}

			if (OrderComments == DisplayComments.No && LineComments == DisplayComments.No)
				MenuView.MenuItems.Remove(MenuViewComments);

			// The item view and grid styles are cleared so that the grid is rebuilt for the new
			// settings.
			GlobalInfo.Items.ClearView();     // Clear the existing view

			dgItems.TableStyles.Clear();


			// The handlers are attached to the newly created chain, so each setup subscribes once
			// per chain.
			cChain.DirectCode += CheckDirectCode;
			cChain.CollectCode += CollectDirectCode;
			cChain.CREvent += HandleDirectCR;
			// The chain's own stock error is suppressed so that Stock_Event can first try the text
			// as a tare or pack value before reporting an error.
			cChain.DisplayStockError = false;
			cChain.StockEvent += Stock_Event;

		}

		/// <summary>
		/// Runs after the chain checks a stock code. A valid code, or the "**" warehouse, needs
		/// nothing more. Otherwise the trimmed text is offered to TarePackValue. If that accepts
		/// it, the box is cleared; if not, the unknown-code error is shown.
		/// </summary>
		private void Stock_Event(bool Valid)
		{
			if (Valid || GlobalInfo.Items.Warehouse == "**")
				return;
			Valid = TarePackValue(true, this.tbStock.Trimmed, false);
			if (Valid)
				tbStock.Clear();
			if (!Valid)
				DisplayError("Unknown stock code!");
		}


		/// <summary>
		/// Builds the Full-entry boxes in the chain. The box chosen by FirstScan is created before
		/// the stock code and becomes FirstField. The later Serial, Lot and Bin blocks test
		/// FirstScan so the same box is not created twice. Example: FirstScan eLot with LotCapture
		/// Yes creates the lot box first, and the Lots block later skips it.
		/// </summary>
		private void SetupFullEntry()
		{
			bAlternateLot = GlobalInfo.Info.IsYes("AlternateLot", string.Empty, GlobalInfo.gblProgram);

			cChain.SerialsOptional = (GlobalInfo.Options.SerialCapture == clsOptions.eSerials.Accept);

			this.mainPanelHolder.Controls.Add(cChain.CreateMainPanel());

			this.FirstField = eCurrentField.Stock;

			if (GlobalInfo.Options.SerialCapture == clsOptions.eSerials.Yes | GlobalInfo.Options.SerialCapture == clsOptions.eSerials.Validate)
			{
				if (GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eSerial)
				{
					tbSerial = cChain.CreateTB(eFieldType.Serial);
					this.FirstField = eCurrentField.Serial;
					cChain.SerialsUseOnHand = true;
				}
			}

			if (GlobalInfo.Options.LotCapture == clsOptions.eLots.Yes | GlobalInfo.Options.LotCapture == clsOptions.eLots.Validate)
			{
				if (GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eLot)
				{
					tbLot = cChain.CreateTB(eFieldType.Lot);
					this.FirstField = eCurrentField.Lot;
					cChain.SerialsUseOnHand = true;
				}
			}

			// Bin can lead only when bins are required. Otherwise a required bin box is created
			// right after the stock code.
			if (GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eBin && GlobalInfo.Options.BinsRequired())
			{
				tbBin = cChain.CreateTB(eFieldType.Bin);
				this.FirstField = eCurrentField.Bin;
			}


			tbStock = cChain.CreateStockCode(string.Empty, string.Empty, GlobalInfo.Info.TextDescription);
			if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eBin && GlobalInfo.Options.BinsRequired())
				tbBin = cChain.CreateTB(eFieldType.Bin);

			if (GlobalInfo.Info.Serials)
			{
				if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eSerial)
				{
					if (GlobalInfo.Options.SerialCapture != clsOptions.eSerials.No && GlobalInfo.Options.SerialCapture != clsOptions.eSerials.Simple)
					{
						tbSerial = cChain.CreateTB(eFieldType.Serial);


					}
				}
			}

			if (GlobalInfo.Info.Lots)
			{
				if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eLot)
				{
					if (GlobalInfo.Options.LotCapture != clsOptions.eLots.No)
					{
						// With alternate lots, an "Alt" button is added in the lot box's own
						// panel. TabStop false keeps it out of tab navigation.
						tbLot = cChain.CreateTB(eFieldType.Lot, "Lot", "Lot", bAlternateLot ? 92 : 100);
						if (bAlternateLot)
						{
							btnLot = EntryButton("Lot", "Alt", 175, (Panel)tbLot.Parent);
							btnLot.TabStop = false;
							btnLot.TabIndex = 999;
						}
					}
				}
			}


			// With split units, a stocking-quantity box is created before the main quantity box.
			if (GlobalInfo.Options.SplitUOM == clsOptions.eSplitUOM.Yes)
			{
				tbStkQty = cChain.CreateQty(false, "StkQty");
				tbStkQty.Caption = "Stocking Qty:";
			}

			tbQty = cChain.CreateQty(false); // quantity
			if (bQtyIsWeight)
				tbQty.Caption = "Weight";

			// ZeroAllowed defaults to "No"; only the value "Button" shows the zero button.
			if (this.sZeroAllowed == "Button")
				tbQty.DisplayZeroButton(true);
			else
				tbQty.DisplayZeroButton(false);

			// Save and Clear are placed in one of three spots. With carton input they sit in the
			// cartons panel, and Combine is forced to separate items. With long quantities only,
			// they get their own "SaveBtns" panel. Otherwise they sit in the quantity panel.
			if (GlobalInfo.Info.LongQty || GlobalInfo.Info.InputCartons)
			{
				if (GlobalInfo.Info.InputCartons)
				{
					tbCartons = cChain.CreateQty(false, "Cartons", false);
					tbCartons.UOMDisplay = false;
					tbCartons.Caption = GlobalInfo.Info.CartonLabel;

					btnSave = EntryButton("Save", "Save", 135, (Panel)tbCartons.Parent);
					btnClear = EntryButton("Reset", "Clr", 175, (Panel)tbCartons.Parent);

					GlobalInfo.Info.Combine = gclsInfo.eCombine.SeparateItems;
				}
				else
				{
					Panel btnPanel = cChain.CreatePanel("SaveBtns");
					btnPanel.Enabled = true;

					btnSave = EntryButton("Save", "Save", 135, btnPanel);
					btnClear = EntryButton("Reset", "Clr", 175, btnPanel);
				}
			}
			else
			{
				btnSave = EntryButton("Save", "Save", 135, (Panel)tbQty.Parent);
				btnClear = EntryButton("Reset", "Clr", 175, (Panel)tbQty.Parent);
			}


			cChain.PostActive = true;

			// Every row is assumed to be as tall as the quantity panel, and one extra row is
			// counted when a text description is shown. Example: 4 rows of 30 with a border of 2
			// gives 4*(30+2)-2 = 126.
			int panelCount = cChain.PanelCount;
			if (GlobalInfo.Info.TextDescription)
				panelCount += 1;

			cChain.MainPanel.Height = panelCount * (tbQty.Parent.Height + GlobalInfo.HeightBorder) - GlobalInfo.HeightBorder;

			Window.VDistribute(cChain.PanelList, cChain.MainPanel.Height);

			// The grid starts directly below the entry panel, so the panel height must be final
			// before this line.
			dgItems.Top = Window.Below(cChain.MainPanel);

			cChain.StatusLabel = tsLabel;
		}

		/// <summary>
		/// Creates a button in the given panel at horizontal position Point on the top row, sized
		/// and fonted by the chain. The chain registers it through AddBTN, and the button is
		/// returned so callers can keep a reference.
		/// </summary>
		private Button EntryButton(string Name, string Text, int Point, Panel tp)
		{
			Button newButton = new Button();
			tp.Controls.Add(newButton);
			newButton.Location = cChain.Point(Point, 0);
			newButton.Name = "btn" + Name;
			newButton.Size = cChain.SizeH(35);
			newButton.Font = cChain.SizedFont(newButton);
			newButton.Text = Text;
			newButton.BackColor = System.Drawing.SystemColors.ButtonFace;
			newButton.UseVisualStyleBackColor = false;

			cChain.AddBTN(newButton, tp);
			return newButton;
		}

		/// <summary>
		/// Builds the header from the status text. Staged bin transfers add the direction, with
		/// every direction other than PutAwayOrCount shown as pulling. When weight is calculated it
		/// is appended with two decimals, for example 12.5 becomes "12.50".
		/// </summary>
		private void RefreshHeader()
		{
			string Msg;


			Msg = GlobalInfo.Status.Header();
			switch (GlobalInfo.gblProgram)
			{
				case gclsInfo.eProgram.eStagedBinTransfers:
					switch (GlobalInfo.gblDirection)
					{
						case GlobalInfo.Direction.PutAwayOrCount:
							Msg = Msg + " - Put Away";
							break;
						default:
							Msg = Msg + " - Pulling";
							break;
					}

					break;
			}

			if (GlobalInfo.Details.CalcWeight)
				Msg = Msg + " - " + GlobalInfo.Details.GetWeight().ToString("F2");

			lblHeader.Text = Msg;

			this.Text = GlobalInfo.Status.Title();
		}
		#endregion

		#region "Input"

		/// <summary>
		/// Prompts only when the option Code/SubCode has no stored value and Check equals
		/// CheckCode. Returns true only if the prompt was shown.
		/// </summary>
		private bool ShowInputBoxIfNotExists(string Msg, eCurrentField Field, string Check, string CheckCode, string Code, string SubCode)
		{
			if (string.IsNullOrEmpty(GlobalInfo.Options.ReadOption(Code, SubCode)))
			{
				return ShowInputBox(Msg, Field, Check == CheckCode);
			}
			return false;
		}

		private bool ShowInputBoxIfNotExists(string Msg, eCurrentField Field, bool Check, string Code, string SubCode)
		{
			if (string.IsNullOrEmpty(GlobalInfo.Options.ReadOption(Code, SubCode)))
			{
				return ShowInputBox(Msg, Field, Check);
			}
			return false;
		}


		private bool ShowInputBox(string Msg, eCurrentField Field, string Check, string CheckCode)
		{
			return ShowInputBox(Msg, Field, Check == CheckCode);
		}


		/// <summary>
		/// Uses the form's shared Input box. If it already has a field, the new one goes to
		/// NewField and Field is kept. The method returns true once the box is shown, not once it
		/// is answered.
		/// </summary>
		private bool ShowInputBox(string Msg, eCurrentField Field, bool Check)
		{
			if (!Check)
				return false;

			SaveFocus();

			if (Input.Field == 0)
				Input.Field = (int)Field;
			else
				Input.NewField = (int)Field;

			Input.Message = "Enter " + Msg + " :";
			Input.Required = true;

			Input.Show();
			return true;
		}

		/// <summary>
		/// Calls IsFalse at once when the option already has a value. Otherwise the async prompt
		/// decides which callback runs.
		/// </summary>
		private void ShowInputBoxIfNotExistsAsync(string Msg, eCurrentField Field, string Check, string CheckCode, string Code, string SubCode, Action IsTrue, Action IsFalse)
		{
			if (string.IsNullOrEmpty(GlobalInfo.Options.ReadOption(Code, SubCode)))
			{
				ShowInputBoxAsync(Msg, Field, Check == CheckCode, IsTrue, IsFalse);
			}
			else
			{
				IsFalse();
			}
		}

		/// <summary>
		/// True when the option is null or empty, meaning no value has been stored yet.
		/// </summary>
		private bool IfNotExists(string Code ,string SubCode)
		{
			if (string.IsNullOrEmpty(GlobalInfo.Options.ReadOption(Code, SubCode)) )
			{
				return true;
			}
			return false;
		}

		private void ShowInputBoxIfNotExistsAsync(string Msg, eCurrentField Field, bool Check, string Code, string SubCode, Action IsTrue, Action IsFalse)
		{
			if (string.IsNullOrEmpty(GlobalInfo.Options.ReadOption(Code, SubCode)))
			{
				ShowInputBoxAsync(Msg, Field, Check, IsTrue, IsFalse);
			}
			else
			{
				IsFalse();
			}
		}

		private void ShowInputBoxAsync(string Msg, eCurrentField Field, string Check, string CheckCode, Action IsTrue, Action IsFalse)
		{
			ShowInputBoxAsync(Msg, Field, Check == CheckCode, IsTrue, IsFalse);
		}


		/// <summary>
		/// Each call creates its own input box on the form. clearInput unhooks the handlers, hides
		/// the box and removes it. Cleanup always runs before IsTrue or IsFalse, so a callback can
		/// open the next prompt without the old box still on the form. A failed check calls IsFalse
		/// without showing anything.
		/// </summary>
		private void ShowInputBoxAsync(string Msg, eCurrentField Field, bool Check, Action IsTrue, Action IsFalse)
		{
			if (!Check)
			{
				IsFalse();
				return;
			}

			var asyncInput = new clsInputBox();

			asyncInput.Accepted += Input_Accepted;
			asyncInput.Cancelled +=  Input_Cancelled;

			Action clearInput = () =>
			{
				asyncInput.Accepted -= Input_Accepted;
				asyncInput.Cancelled -= Input_Cancelled;
				asyncInput.Visible = false;
				this.Controls.Remove(asyncInput);
				asyncInput = null;
			};

			Action whenCanceled = () =>
			{
				clearInput();
				IsFalse();
			};

			this.Controls.Add(asyncInput);
			asyncInput.Setup();

			SaveFocus();

			if (asyncInput.Field == 0)
				asyncInput.Field = (int)Field;
			else
				asyncInput.NewField = (int)Field;

			asyncInput.Message = "Enter " + Msg + " :";
			asyncInput.Required = true;
			asyncInput.Enabled = true;

			asyncInput.ShowDialogAsync(() =>
			{
				clearInput();
				IsTrue();
			},
			whenCanceled);



		}

		/// <summary>
		/// Shortcut that closes the tare after the details are entered.
		/// </summary>
		private void EndTareAsync(Action onReturn)
		{
			EndTareAsync(true, onReturn);
		}

		/// <summary>
		/// When tares are not used, onReturn runs at once. Otherwise one dialog item is added per
		/// pallet detail. Each value is saved under its option name, using the current tare number
		/// as the sub-code. Finishing the dialog closes the tare when asked, returns focus to the
		/// stock box and calls onReturn. Cancelling runs nothing, so the tare stays as it is and
		/// onReturn is not called.
		/// </summary>
		private void EndTareAsync(bool closeTare, Action onReturn)
		{
			if (GlobalInfo.Options.TareStatus == clsOptions.eStatus.eStatusNotUsed)
			{
				onReturn?.Invoke();
				return;
			}

			string SubCode = GlobalInfo.Options.CurrentTare.ToString();

			var c = new gfrmInputMany(this, "Enter Pallet Information", () => {

				if (closeTare) CloseTare(CLOSE);

				if (this.tbStock != null)
				{
					cChain.ForceFocus(tbStock);
				}

				onReturn?.Invoke();
			}

			, () => {
			});

			c.Text = GlobalInfo.Translation.Translate("Tare Details");

			// Because && binds tighter than ||, the stored-value check applies only to the "open"
			// case. When closing with the CLOSE setting, tracking is asked for even if a value is
			// stored.
			if ((IfNotExists("PalletTracking", SubCode)) && sPalletTracking == "open" || (sPalletTracking == CLOSE && closeTare))
			{
				Action<string> SaveTracking = (string inputString) =>
				{
					GlobalInfo.Options.SaveOption("PalletTracking", SubCode, inputString);
				};

				var i = new gfrmInputManyItem("Tracking Number", true, null, eFieldType.Plate, SaveTracking);
				// Rejects a tracking number the verify table already holds when verification is
				// configured. It also rejects one that fails the license-plate check when that
				// check is enabled. Setting e.Cancel keeps the dialog on the item.
				i.OnValidate = (string inputString, CancelEventArgs e) =>  {
					if (GlobalInfo.Info.IsValue("Verify", "Tables", string.Empty, gclsInfo.eProgram.eVerify))
					{
						if (AskQuery.ParseVerifyQuery(inputString))
						{
							Window.mBoxError("ID already used");
							e.Cancel = true;
						}
					}
					if (bPalletTrackLPCheck && AskQuery.ParseLPQuery(inputString, "Validate") == false)
					{
						Window.mBoxError("Pallet license plate does not exist");
						e.Cancel = true;
					}
				};
						c.Items.Add(i);
			}

			if ((IfNotExists("PalletMark", SubCode) && sPalletMark == CLOSE) && closeTare)
			{
				Action<string> SaveMark = (string inputString) =>
				{
					GlobalInfo.Options.SaveOption("PalletMark", SubCode, inputString);
				};

				var i = new gfrmInputManyItem("Mark", true, null, eFieldType.Other, SaveMark);
				i.OnValidate =  (string inputString, CancelEventArgs e) =>
				{
					if (bPalletMarkLPCheck && AskQuery.ParseLPQuery(inputString, "Validate") == false)
					{
						Window.mBoxError("Pallet license plate does not exist");
						e.Cancel = true;
					}
				};
				c.Items.Add(i);
			}

			if (sPalletCode == CLOSE && closeTare)
			{
				Action<string> SaveCode = (string inputString) =>
				{
					GlobalInfo.Options.SaveOption("PalletCode", SubCode, inputString);
				};

				c.Items.Add(new gfrmInputManyItem("Code", true, null, eFieldType.Other, SaveCode));
			}

			if (sPalletWeight == CLOSE && closeTare)
			{
				Action<string> SaveWeight = (string inputString) =>
				{
					GlobalInfo.Options.SaveOption("PalletWeight", SubCode, inputString);
				};

				// When a scale is configured, the weight uses the scale-aware item; otherwise it
				// is typed in like the other fields.
				if (GlobalInfo.Info.ScaleSelection != gclsInfo.eScaleSelection.None)
				{
					c.Items.Add(new gfrmInputManyWeightItem("Weight", true, null, eFieldType.Other, SaveWeight));
				}
				else
				{
					c.Items.Add(new gfrmInputManyItem("Weight", true, null, eFieldType.Other, SaveWeight));
				}

			}

			if (sPalletDimensions == CLOSE && closeTare)
			{
				Action<string> SaveDims = (string inputString) =>
				{
					GlobalInfo.Options.SaveOption("PalletDimensions", SubCode, inputString);
				};

				c.Items.Add(new gfrmInputManyItem("Dimensions", true, null, eFieldType.Other, SaveDims));
			}

			// With nothing to ask, the dialog is skipped and the close and callback steps run
			// directly, in the same order as on completion.
			if (c.Items.Count > 0)
			{
				c.Show();
			}
			else
			{
				if (closeTare) CloseTare(CLOSE);
				onReturn?.Invoke();
			}
		}

		private void ClosePack()
		{
			PackStatusClosed();
		}

		/// <summary>
		/// Acts only when CheckValue equals CLOSE. It saves tare verification when verify tables
		/// are configured, marks the tare closed and refreshes the header so the weight is updated.
		/// It then moves focus to the next field when SetNextField reports one.
		/// </summary>
		private void CloseTare(string CheckValue)
		{
			if ((CheckValue != CLOSE))
				return;

			if (GlobalInfo.Info.IsValue("Verify", "Tables", string.Empty, gclsInfo.eProgram.eVerify))
			{
				gmdlLabels.SaveVerification(gmdlLabels.eLabelType.eLabelTare);
			}

			GlobalInfo.Options.TareStatus = clsOptions.eStatus.eStatusClosed;

			RefreshHeader();

			if (SetNextField(true))
			{
				CurrentField = this.NextField;
				SetFocus();
			}
		}
		#endregion

	}
}
