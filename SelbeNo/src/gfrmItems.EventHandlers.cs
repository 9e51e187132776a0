/*
 * Event handlers for the items grid form. Load builds the hidden overlay inputs (message,
 * quantity, bin, lot, serial, tare, info) and reads the licence-plate and carton settings. Grid
 * taps and recognised gestures set ClickRow and GlobalInfo.Items.Current, which the context-menu
 * handlers then read. Accepting an input walks bin, lot, serial and tare prompts before
 * SaveQuantity. Scans are queued and posted to the UI thread. Saves pass through ProcessSaveAsync,
 * whose static in-process flag blocks overlapping saves until a completion callback clears it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using SelbeNo.My;
using SelbeNo.myControls;

namespace SelbeNo
{
	public partial class gfrmItems : FormBase, IWideMode
	{

		private void frm_Load(System.Object sender, System.EventArgs e)
		{
			// Any later call returns here, so the overlay controls below are added to Controls
			// only once.
			if (frmLoaded)
				return;
			frmLoaded = true;
			// Same key that dgItems_ColumnSorted passes to SaveColumnSort, so saved sorts and
			// column settings share one name per form and system.
			displayComments.ColumnSettingsName = Name + GlobalInfo.gblSystem;

			Window.GlobalFormSetup(this);
			// Read after GlobalFormSetup, so the stored colour is the one that shared setup
			// applied.
			GoodBackColor = BackColor;

			// Each overlay follows the same pattern: create, hide where needed, add to Controls,
			// then call Setup. Input and BinInput are not hidden here.
			msg = new gcntlMsg();
			msg.Visible = false;
			Controls.Add(msg);
			msg.Setup();

			Qty = new gcntlQty();
			Qty.Visible = false;
			Controls.Add(Qty);
			Qty.Setup();

			Input = new clsInputBox();
			Controls.Add(Input);
			Input.Setup();

			BinInput = new clsInputBoxBin();
			Controls.Add(BinInput);
			BinInput.Setup();

			LotInput = new gcntlLot();
			LotInput.Visible = false;
			Controls.Add(LotInput);
			LotInput.Setup();

			SerialInput = new gcntlSerial();
			SerialInput.Visible = false;
			Controls.Add(SerialInput);
			SerialInput.Setup();

			TareInput = new clsInputBox();
			TareInput.Visible = false;
			Controls.Add(TareInput);
			TareInput.Setup();

			DisplayInfo = new gcntlInfo();
			DisplayInfo.Visible = false;
			Controls.Add(DisplayInfo);
			DisplayInfo.Setup();

			// True only for the exact value "InUse". This setting is read under eUnknown rather
			// than the current program.
			bLPInUse = GlobalInfo.Info.FindInfoString("LPRequiredFlag", string.Empty, gclsInfo.eProgram.eUnknown) == "InUse";

			// A missing setting yields "None". Any value other than "Quantity" or "Carton" falls
			// to LPBasis.None.
			switch (GlobalInfo.Info.FindIfExists("CartonLP", GlobalInfo.gblProgram, "None"))
			{
				case "Quantity":
					//LP generated at Item level not with qty on carton
					CartonLP = LPBasis.Quantity;
					break;
				case "Carton":
					//LP created att Qty level
					CartonLP = LPBasis.Carton;
					break;
				default:
					//don't use
					CartonLP = LPBasis.None;
					break;
			}

			// On Qty Prompt
			bCartonLP = GlobalInfo.Info.IsYes("CartonLPFlag", string.Empty, GlobalInfo.gblProgram);
			sLPContainer = GlobalInfo.Info.FindInfoString("LPContainer", string.Empty, GlobalInfo.gblProgram);
			// When LPContainer is empty or missing, CartonContainer is used instead, read under
			// eUnknown.
			if (string.IsNullOrEmpty(sLPContainer))
				sLPContainer = GlobalInfo.Info.FindInfoString("CartonContainer", string.Empty, gclsInfo.eProgram.eUnknown);

			CreateMainMenu();
			CreateStatusArea();


			cMenuQuery = new MenuItem();
			cMenuQuery.Text = GlobalInfo.Translation.Translate("Query");
			cMenuItems.MenuItems.Add(cMenuQuery);

			// Subscribing and then calling the handler directly makes the activation logic run for
			// this first showing too.
			Activated += frm_Activated;
			frm_Activated(sender, e);

			GlobalInfo.ItemsFormLoaded = true;
			bMaximized = Window.Restore(this);
			// Runs after Window.Restore, so the wide-mode check sees the restored window size.
			CheckWideMode();

		}


		/// <summary>
		/// Takes the item from the row, records its bin and warns if inspection is needed. It then
		/// runs the tap action configured for the clicked column and reloads if that action reports
		/// a change. Finally it reselects the row and may auto-open comments.
		/// </summary>
		private void ProcessClick(int Row, int Column)
		{
			if (Row < 0)
				return;
			if (dgItems.VisibleRowCount == 0)
				return;

			try
			{
				// The item number comes from the grid's item column. Every later GlobalInfo.Items
				// property in this method refers to that item.
				GlobalInfo.Items.Current = Convert.ToInt32(dgItems[Row, GlobalInfo.Items.ItemColumn]);

				// Reset first, so a grid with no bin column (BinColumn below zero) leaves the
				// clicked bin empty.
				sClickedBin = string.Empty;
				if (GlobalInfo.Items.BinColumn >= 0)
					sClickedBin = dgItems[Row, GlobalInfo.Items.BinColumn].ToString();
				if (bInspection)
				{
					GlobalInfo.StockLookup.Lookup(GlobalInfo.Items.StockCode);
					if (GlobalInfo.StockLookup.Inspection == gclsStockCodes.eInspection.Yes)
					{
						Window.mBoxWarning("Inspection Required");
					}
				}
				bool bChange = false;

				// For example, a tap on the quantity column runs QuantityTap. A column matching
				// none of the three runs OtherTap.
				if (Column == GlobalInfo.Items.StockCodeColumn)
					bChange = ProcessTap(GlobalInfo.Info.ItemTap);
				else if (Column == GlobalInfo.Items.QuantityColumn)
					bChange = ProcessTap(GlobalInfo.Info.QuantityTap);
				else if (Column == GlobalInfo.Items.BinColumn)
					bChange = ProcessTap(GlobalInfo.Info.BinTap);
				else
					//Other Columns
					bChange = ProcessTap(GlobalInfo.Info.OtherTap);

				if (bChange)
					LoadData();
				// LoadData may have emptied the grid, so the count is checked again.
				if (dgItems.VisibleRowCount == 0)
					return;

				// After a reload the row index can be past the rows now in view. In that case the
				// selection is left alone.
				if (Row >= GlobalInfo.Items.ViewRows)
					return;
				dgItems.CurrentRowIndex = Row;

				if (!WideMode && LineComments == DisplayComments.Automatic)
				{
					if (!HasViewed(GlobalInfo.Items.ID, GlobalInfo.Items.Line))
					{
						// The null sender makes bAutoShow false in cMenuComments_Click. That
						// handler reads ClickRow, not Row, and does nothing while ClickRow is
						// below zero.
						cMenuComments_Click(null, null);
					}
				}
			}
			catch (Exception ex)
			{
				Window.mBoxWarning("Processing Item error: " + ex.Message);
			}
		}
		/// <summary>
		/// Builds a key from id and line, e.g. "A12" and 3 give "A12*3". The first call adds the
		/// key and returns false; later calls return true. So automatic comments open once per item
		/// line.
		/// </summary>
		private bool HasViewed(string id, int line)
		{
			try
			{
				string key = id + "*" + line.ToString();
				if (!hasViewedList.Contains(key))
				{
					hasViewedList.Add(key);
					return false;
				}
				return true;
			}
			catch
			{
				// An exception counts as already viewed, so comments are not auto-opened.
				return true; //just trap any errorcases and just skip.
			}
		}

		private void dgItems_ColumnSorted(System.Object sender, System.Windows.Forms.DataGridColumnSortArgs e)
		{
			Window.SaveColumnSort(e.ColumnName, e.Ascending, Name + GlobalInfo.gblSystem);
		}

		private void dgItems_MouseDown(System.Object sender, MouseEventArgs e)
		{

			// Taps are ignored while cntlActive is set.
			if (cntlActive)
				return;

			DataGrid.HitTestInfo hInfo = null;
			hInfo = dgItems.HitTest(e.X, e.Y);
			// Cleared first, so a hit outside a cell or row header leaves the context-menu
			// handlers with nothing to act on.
			ClickRow = -1;

			switch (hInfo.Type)
			{
				case DataGrid.HitTestType.Cell:
					ClickRow = hInfo.Row;
					// A recognised gesture opens the context menu. Any other cell tap goes to
					// ProcessClick.
					if (gmdlUtility.RecognizeGesture(dgItems.Handle.ToInt32(), e.X, e.Y, e.Button))
					{
						// Tells dgItems_MouseUp to skip this gesture's release.
						bInRightClick = true;
						//Pop Up menu

						GlobalInfo.Items.Current = Convert.ToInt32(dgItems[ClickRow, GlobalInfo.Items.ItemColumn]);
						bool tmpLot = true;
						bool tmpSer = true;
						// With lot capture off, tmpLot stays true. Otherwise Change needs an item
						// without lots. The serial test works the same way when serial capture is
						// on or bin capture is DoNotAsk.
						if (GlobalInfo.Options.LotCapture != clsOptions.eLots.No)
							tmpLot = GlobalInfo.Items.Lots == gclsInfo.eYesNo.No;
						if ((GlobalInfo.Options.SerialCapture != clsOptions.eSerials.No) || (GlobalInfo.Options.BinCapture == clsOptions.eCapture.DoNotAsk))
							tmpSer = GlobalInfo.Items.Serials == clsItem.eSerialType.None;
						cMenuChange.Enabled = tmpLot && tmpSer;
						// Bins is offered only when the grid has no bin column (BinColumn is -1).
						cMenuBins.Enabled = GlobalInfo.Items.BinColumn == -1;
						cMenuItems.Show(dgItems, new Point(e.X, e.Y));
					}
					else
						ProcessClick(ClickRow, hInfo.Column);
					break;
				case DataGrid.HitTestType.RowHeader:
					//Row Header clicked only don't do anything
					ClickRow = hInfo.Row;
					break;
			}

		}

		private void dgItems_MouseUp(System.Object sender, MouseEventArgs e)
		{

			// Consumes the flag set by the gesture in dgItems_MouseDown, so that release does not
			// change ClickRow.
			if (bInRightClick)
			{
				bInRightClick = false;
				return;
			}

			DataGrid.HitTestInfo hInfo = null;
			hInfo = dgItems.HitTest(e.X, e.Y);
			DataGrid.HitTestType type = hInfo.Type;
			if ((type == DataGrid.HitTestType.Cell) || (type == DataGrid.HitTestType.RowHeader))
				ClickRow = hInfo.Row;
		}

		private void Qty_Accepted()
		{
			EnableMenu();
			// The menu is re-enabled before the accepted quantity is processed.
			ProcessQty(Qty.Quantity);
		}

		private void Qty_Cancelled()
		{
			EnableMenu();
			txtInput.Focus();
		}

		private void btnGo_Click(System.Object sender, System.EventArgs e)
		{

			if (cntlActive)
				return;
			// An empty box only refocuses it. Otherwise the trimmed text joins the same queue that
			// scanner input uses through HandleScan.
			if (txtInput.TextLength == 0)
			{
				txtInput.Focus();
				return;
			}
			GlobalInfo.gblScans.AddToQueue(txtInput.Text.Trim());
			InvokeProcessScans();
		}

		private void MenuViewDetails_Click(System.Object sender, System.EventArgs e)
		{
			// Hides this form before the modal details form opens. This handler does not show it
			// again afterwards.
			Hide();
			My.MyProject.Forms.gfrmDetails.ShowDialog();
		}

		private void MenuViewCodes_Click(System.Object sender, System.EventArgs e)
		{
			//codes form handles hiding and calling us back
			gmdlMain.ShowCodes();
		}

		private void MenuHelpAbout_Click(System.Object sender, System.EventArgs e)
		{
			Hide();
			gmdlMain.ShowSplash();
			Show();
		}

		private void MenuViewExpected_Click(System.Object sender, System.EventArgs e)
		{
			// Toggles the expected view and reloads the grid, so the menu check and the data stay
			// in step.
			lclShowExpected = !lclShowExpected;
			MenuViewExpected.Checked = lclShowExpected;
			LoadData();
		}

		/// <summary>
		/// A new input control is created on each call. Menu and form stay disabled until Accepted
		/// or Cancelled removes the control and re-enables them.
		/// </summary>
		private void AskTarePack(bool Tare)
		{
			string sLabel = "Pack";
			if (Tare)
				sLabel = "Tare";
			gcntlInput TarePack = new gcntlInput();
			TarePack.Visible = false;
			DisableMenu();
			DisableForm();

			Controls.Add(TarePack);
			TarePack.Setup();

			TarePack.Accepted += () =>
			{
				Controls.Remove(TarePack);
				EnableMenu();
				EnableForm();
				string sNewEntry = TarePack.txtInput.Text;
				// Called with error display on, so bad entries show a message box.
				TarePackValue(Tare, sNewEntry, true); //we don't use the return value here.
			};
			TarePack.Cancelled += () =>
			{
				Controls.Remove(TarePack);
				EnableMenu();
				EnableForm();
			};
			TarePack.Show(sLabel + " to open :");

		}

		/// <summary>
		/// Checks an entry and moves to that pack or tare. Blank, non-numeric, below 1 or above the
		/// highest value all return false. For example, with HighestPack 5, "7" shows "Pack entry
		/// exceeds 5", while "3" calls GoToPack(3) and returns true.
		/// </summary>
		private bool TarePackValue(bool Tare, string newInfo, bool DisplayError)
		{
			if (string.IsNullOrEmpty(newInfo.Trim()))
				return false;
			string sTypeCaption = "Pack";

			int iMaxTP = GlobalInfo.Options.HighestPack;

			if (Tare)
			{
				sTypeCaption = "Tare";
				iMaxTP = GlobalInfo.Options.HighestTare;
				// For a tare, a pallet sub-code read from the entry replaces the raw text before
				// parsing.
				string pallet = GlobalInfo.Options.ReadSubCode("PalletTracking", newInfo);
				if (!string.IsNullOrEmpty(pallet))
					newInfo = pallet;
			}

			if (!GlobalInfo.TryParseInt32(newInfo))
			{
				if (DisplayError)
					Window.mBoxError("Invalid " + sTypeCaption + " entry!");
				return false;
			}

			int iTP = Convert.ToInt32(newInfo);

			// Zero or negative returns false without a message, even when DisplayError is true.
			if (iTP < 1)
				return false;

			if (iTP > iMaxTP)
			{
				if (DisplayError)
					Window.mBoxError(sTypeCaption + " entry exceeds " + iMaxTP);
				return false;
			}
			if (Tare)
				GlobalInfo.Options.GoToTare(iTP);
			else
				GlobalInfo.Options.GoToPack(iTP);
			// The header is refreshed and focus goes back to the stock box after the move, so the
			// next scan goes there.
			RefreshHeader();
			if (tbStock != null)
				cChain.ForceFocus(tbStock);
			return true;
		}

		private void MenuActionsPack_Click(System.Object sender, System.EventArgs e)
		{
			AskTarePack(false);
		}

		private void MenuActionsTare_Click(System.Object sender, System.EventArgs e)
		{
			AskTarePack(true);
		}

		private void MenuActionsReloadData_Click(System.Object sender, System.EventArgs e)
		{
			btnSave.Enabled = true;
			LoadData();
		}

		private void MenuActionsSave_Click(System.Object sender, System.EventArgs e)
		{
			gmdlSave.SaveData();
		}

		private void btnPack_Click(System.Object sender, System.EventArgs e)
		{
			if (cntlActive)
				return;

			// While pack status is closed, the number is asked only when HighestPack is above
			// zero; otherwise the button does nothing. An open pack is ended instead.
			if (GlobalInfo.Options.PackStatus == clsOptions.eStatus.eStatusClosed)
			{
				if (GlobalInfo.Options.HighestPack > 0)
				{
					AskTarePack(false);
				}
			}
			else if (GlobalInfo.Options.PackStatus != clsOptions.eStatus.eStatusClosed)
			{
				EndPackAsync(null);
			}

		}

		private void MenuActionsImages_Click(System.Object Sender, System.EventArgs E)
		{
			gfrmImages Images = new gfrmImages(EProgram);
			Images.Show();
		}

		private void btnTare_Click(System.Object sender, System.EventArgs e)
		{
			if (cntlActive)
				return;

			if (GlobalInfo.Options.TareStatus == clsOptions.eStatus.eStatusClosed)
			{
				// With the button action "open", the tare is set in process before EndTareAsync
				// runs, and the header shows the new status.
				if (sTareBtnAction == "open")
				{
					GlobalInfo.Options.TareStatus = clsOptions.eStatus.eStatusInProcess;
					EndTareAsync(false, null);
					RefreshHeader();
				}
				else
				{
					// A prompt appears only when tares are numbered above zero. Otherwise the tare
					// is ended directly.
					if (GlobalInfo.Options.HighestTare > 0)
						AskTarePack(true);
					else
						EndTareAsync(false, null);
				}
			}
			else if (GlobalInfo.Options.TareStatus != clsOptions.eStatus.eStatusClosed)
			{
				// An open pack is ended first. Ending the tare runs in the pack's completion
				// callback, so the tare always closes after its pack.
				if (GlobalInfo.Options.PackStatus != clsOptions.eStatus.eStatusClosed)
				{
					//End Pack
					Action PostPack = () =>
					{
						EndTareAsync(null);
					};
					EndPackAsync(PostPack);
				}
				else
					EndTareAsync(null);
			}
		}

		internal override void HandleScan(System.Object sender, System.EventArgs e)
		{
			InvokeProcessScans();
		}

		private void InvokeProcessScans()
		{
			// Skips while ProcessingScans is set, so a second trigger does not queue another pass.
			if (ProcessingScans)
			{
				gmdlUtility.WriteDebug("gfrmItems.InvokeProcessScans", "Skip ProcessingScans");
				return;
			}
			try
			{
				DoProcessScans pScans = new DoProcessScans(ProcessScans);
				gmdlUtility.WriteDebug("gfrmItems.InvokeProcessScans", "ProcessingScans");
				// BeginInvoke queues ProcessScans on the UI thread and returns at once. The sleep
				// then pauses the calling thread for psaDelay, and the "Complete" log follows that
				// sleep.
				lblHeader.BeginInvoke(pScans);
				Thread.Sleep(psaDelay);
				gmdlUtility.WriteDebug("gfrmItems.InvokeProcessScans", "ProcessingScans Complete");
			}
			catch (Exception ex)
			{
				Window.mBoxError(ex.Message);
			}
		}

		private void ClearXStatus()
		{
			// Resets X only when the XFlag setting is StartOff. Under other settings X keeps its
			// state.
			if (GlobalInfo.Info.XFlag == gclsInfo.eXFlag.StartOff)
			{
				XStatus = false;
				btnX.Text = "X";
			}
		}


		private void btnX_Click(System.Object sender, System.EventArgs e)
		{
			if (cntlActive)
				return;
			// Toggles X. The button text shows the translated cancel caption while X is on and "X"
			// when off.
			XStatus = !XStatus;
			if (XStatus)
			{
				btnX.Text = GlobalInfo.Translation.Translate("cncl X");
			}
			else
			{
				btnX.Text = "X";
			}
			txtInput.Focus();
		}

		private void btnAskQty_Click(System.Object sender, System.EventArgs e)
		{
			// "AQ" marks automatic quantity on and "Q" marks it off.
			cChain.AutoQuantity = !cChain.AutoQuantity;
			if (cChain.AutoQuantity)
			{
				btnAskQty.Text = "AQ";
			}
			else
			{
				btnAskQty.Text = "Q";
			}
		}

		private void BinInput_Accepted(clsInputBox sender, ref bool cancel)
		{
			EnableMenu();
			CurrentField = eCurrentField.NoField;
			// The bin is stored on both the form and the details record before the later prompts
			// run.
			Bin = BinInput.ToString();
			GlobalInfo.Details.Bin = Bin;

			// A true result from an Ask step stops here, and that prompt's own accepted handler
			// continues the chain. Only when lot, serial and tare all return false is the quantity
			// saved here.
			if (AskLot())
				return;
			if (AskSerial())
				return;
			if (AskTare())
				return;
			SaveQuantity();
		}

		private void BinInput_Cancelled(clsInputBox sender, ref bool cancel)
		{
			EnableMenu();
			CurrentField = eCurrentField.NoField;
			Bin = string.Empty;
			GlobalInfo.Details.Bin = string.Empty;
			// Cancelling zeroes the pending quantity as well as clearing the bin.
			Quantity = 0;
			DisplayError("Input Cancelled");
		}

		private void LotInput_Accepted()
		{
			EnableMenu();
			CurrentField = eCurrentField.NoField;
			Lot = LotInput.ToString;
			GlobalInfo.Details.Lot = Lot;

			// Same chain as after a bin, starting at the serial step.
			if (AskSerial())
				return;
			if (AskTare())
				return;
			SaveQuantity();
		}

		private void LotInput_Cancelled()
		{
			EnableMenu();
			CurrentField = eCurrentField.NoField;
			Lot = string.Empty;
			GlobalInfo.Details.Lot = string.Empty;
			Quantity = 0;
			DisplayError("Input Cancelled");
		}

		private void SerialInput_Accepted()
		{
			EnableMenu();
			CurrentField = eCurrentField.NoField;
			Serial = SerialInput.ToString;
			bool bOK = true;

			//Stop Duplicat. Serials
			if (bCheckDupSerials && GlobalInfo.Details.SerialExists(Serial))
			{
				DisplayError("Serial already selected");
				bOK = false;
			}
			if (bOK)
			{
				GlobalInfo.Details.Serial = Serial;

				// In simple-quantity mode each serial saves a quantity of 1. For example, with
				// dSimpleQty 3 the prompt reopens until three serials are accepted.
				if (dSimpleQty > 0m)
				{
					Quantity = 1m;
					dSimpleDone += 1m;
				}
				SaveQuantity();
			}
			// Cleared whether or not the serial was saved, so the next prompt starts empty.
			Serial = string.Empty;
			GlobalInfo.Details.Serial = string.Empty;
			if (dSimpleQty > 0m && dSimpleQty > dSimpleDone)
			{
				CallAskSerial ilCallSK = new CallAskSerial(AskSerial);
				// BeginInvoke defers the next serial prompt until this handler has returned.
				BeginInvoke(ilCallSK);
			}
			else
			{
				ClearInputs();
				CurrentField = FirstField; SetFocus();
			}
		}

		private void SerialInput_Cancelled()
		{
			EnableMenu();
			CurrentField = eCurrentField.NoField;
			Serial = string.Empty;
			GlobalInfo.Details.Serial = string.Empty;
			Quantity = 0;
			DisplayError("Input Cancelled");
		}
		private void TareInput_Accepted(clsInputBox sender, ref bool cancel)
		{
			EnableMenu();
			// Only an integer entry sets CurrentTare and saves. Either way the inputs are then
			// cleared and focus returns to the first field.
			if (GlobalInfo.TryParseInt32(TareInput.ToString()))
			{
				GlobalInfo.Options.CurrentTare = int.Parse(TareInput.ToString());
				SaveQuantity();
			}
			else
			{
				DisplayError("Invalid pallet number");
			}
			CurrentField = eCurrentField.NoField;
			ClearInputs();
			CurrentField = FirstField; SetFocus();
		}

		private void TareInput_Cancelled(clsInputBox sender, ref bool cancel)
		{
			EnableMenu();
			CurrentField = eCurrentField.NoField;
			DisplayError("Input Cancelled");
		}

		private void cMenuQuery_Click(System.Object sender, System.EventArgs e)
		{
			// Acts on the row recorded by dgItems_MouseDown, then clears it so a later menu click
			// needs a new tap.
			if (ClickRow < 0)
				return;
			GlobalInfo.Items.Current = Convert.ToInt32(dgItems[ClickRow, GlobalInfo.Items.ItemColumn]);
			ClickRow = -1;
			StockCodeQuery();
		}
		/// <summary>
		/// Shows a query embedded in the right panel when wide mode and wide queries are on;
		/// otherwise it opens the modal query form. Only the modal path returns a selection here.
		/// The embedded path returns empty, and its choice arrives later through cQuery_Closed.
		/// </summary>
		private string PerformQuery(gfrmQuery.eQueryType Type, string LookUP, string Warehouse, string XSL)
		{
			string selected = string.Empty;
			//For Wideview, we can display the queries in our new query control.
			if (WideMode && bWideQueries)
			{
				// Created once. The Closed and resize handlers are attached only here, so they are
				// never added twice.
				if (cQuery == null)
				{
					cQuery = new gcntlQuery(new FormBase(EProgram));
					cQuery.Closed += cQuery_Closed;
					llRight.Resize += new EventHandler((s, e) => { if (cQuery.Visible) cQuery.ResizeAll(llRight.ClientSize); });
				}
				//go ahead and refresh data to "self wire" it...it does a reset on the query already
				cQuery.QueryType = Type;
				cQuery.LookupCode = LookUP;
				cQuery.Warehouse = Warehouse;
				cQuery.XSL = XSL;
				cQuery.ResetForm();
				// Comments and images leave the right panel so the query can take its full size.
				if (llComments.Parent != null)
				{
					llRight.RemoveControl(llComments);
				}
				if (llImages.Parent != null)
				{
					llRight.RemoveControl(llImages);
				}
				if (cQuery.Parent == null)
				{
					llRight.AddControl(cQuery, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Percent, 100);
				}
				cQuery.Visible = true;
				cQuery.VerifyLoad();
				cQuery.ResizeAll(llRight.ClientSize);
			}
			else
			{
				My.MyProject.Forms.gfrmQuery.QueryType = Type;
				My.MyProject.Forms.gfrmQuery.LookupCode = LookUP;
				My.MyProject.Forms.gfrmQuery.Warehouse = Warehouse;
				My.MyProject.Forms.gfrmQuery.XSL = XSL;
				My.MyProject.Forms.gfrmQuery.ShowDialog();
				selected = My.MyProject.Forms.gfrmQuery.Selected;
			}

			return selected;
		}
		private void StockCodeQuery()
		{
			PerformQuery(gfrmQuery.eQueryType.StockCode, GlobalInfo.Items.StockCode, GlobalInfo.Items.Warehouse, string.Empty);
		}

		private void cQuery_Closed(object sender, EventArgs e)
		{
			// The selection goes into the lot box only when the alternate lot query opened the
			// control.
			if (bAltLotQueryActive && !string.IsNullOrEmpty(cQuery.Selected))
			{
				tbLot.Text = cQuery.Selected;
			}
			RemoveQuery();
		}
		/// <summary>
		/// Hides and detaches the query, clears the lot-query flag, and puts comments and images
		/// back in the right panel.
		/// </summary>
		private void RemoveQuery()
		{
			if (cQuery != null)
			{
				cQuery.Visible = false;
				bAltLotQueryActive = false;
				llRight.RemoveControl(cQuery);
				SetWidviewContents();
			}
		}

		private void SetWidviewContents()
		{
			// The setting decides whether images or comments is added first. Each takes 50 percent
			// of the height.
			if (GlobalInfo.gblImagesOverComments)
			{
				llRight.AddControl(llImages, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Percent, 50);
				llRight.AddControl(llComments, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Percent, 50);
			}
			else
			{
				llRight.AddControl(llComments, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Percent, 50);
				llRight.AddControl(llImages, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Percent, 50);
			}
		}
		private void cMenuClear_Click(System.Object sender, System.EventArgs e)
		{
			if (ClickRow < 0)
				return;
			GlobalInfo.Items.Current = Convert.ToInt32(dgItems[ClickRow, GlobalInfo.Items.ItemColumn]);
			// An item with nothing counted is left as it is.
			if (GlobalInfo.Items.Counted == 0)
				return;

			//Subtract from counter 'else too many deleted will go into Messages_Sent

			gmdlMain.UpdatePickInfo(-GlobalInfo.Items.Counted);

			// After the counter drops by the counted amount (a count of 4 passes -4), the item and
			// its details are cleared and the grid reloads.
			GlobalInfo.Items.ClearItem();
			GlobalInfo.Details.ClearItem(GlobalInfo.Items.Item);
			LoadData();
		}

		private void cMenuChange_Click(System.Object sender, System.EventArgs e)
		{
			if (ClickRow < 0)
				return;

			GlobalInfo.Items.Current = Convert.ToInt32(dgItems[ClickRow, GlobalInfo.Items.ItemColumn]);
			// The flag is set before AskQuantity so the prompt runs as a change to this item.
			ChangeQty = true;
			AskQuantity();
		}

		private void cMenuBins_Click(System.Object sender, System.EventArgs e)
		{
			if (ClickRow < 0)
				return;

			GlobalInfo.Items.Current = Convert.ToInt32(dgItems[ClickRow, GlobalInfo.Items.ItemColumn]);
			DisplayInfo.Type = gcntlInfo.eInfoType.eInfoTypeBins;
			DisplayInfo.Show("Bins for " + GlobalInfo.Items.StockCode);
		}

		private void cMenuComments_Click(System.Object sender, System.EventArgs e)
		{
			if (ClickRow < 0)
				return;
			//automatic show if we clicked the item otherwise it wasn't clicked by us.
			bool bAutoShow = sender != null;

			GlobalInfo.Items.Current = Convert.ToInt32(dgItems[ClickRow, GlobalInfo.Items.ItemColumn]);
			DisplayInfo.Type = gcntlInfo.eInfoType.eInfoTypeComments;
			DisplayInfo.Line = GlobalInfo.Items.Line;
			DisplayInfo.Show("Comments for " + GlobalInfo.Items.StockCode, bAutoShow);
		}

		private void btnSave_Click(System.Object sender, System.EventArgs e)
		{
			// Any embedded query is closed before saving.
			RemoveQuery();
			HandleSave();
		}

		private void btnPost()
		{
			gmdlUtility.WriteDebug("gfrmItems.btnPost", "btnPost");
			HandleSave();
		}

		private void HandleSave()
		{
			if (cntlActive)
				return;
			// Ignored while an overlay is active or another form is current.
			if (gmdlMain.CurrentForm != Name)
				return;
			ProcessSaveAsync();
		}

		private void tbQty_GotFocus(System.Object sender, System.EventArgs e)
		{
			// A static guard against re-entry. Every path through onTrueAutosave clears it, the
			// save path only once the save finishes.
			if (static_tbQty_GotFocus_bInRoutine)
			{
				return;
			}
			static_tbQty_GotFocus_bInRoutine = true;
			Action onTrueAutosave = () =>
				{
					//Perform Save automatically
					bool bValidAutosave = false;
					// A scanned code auto-saves when its quantity flag is DontAsk and the UPC
					// option is not QtyAsk. A stock code depends on the stock-scan option.
					// InputAutoSave overrides both.
					if (GlobalInfo.Codes.Found)
					{
						bValidAutosave = GlobalInfo.Codes.QuantityFlag == gclsCodes.eQuantityFlag.eQuantityFlagDontAsk;
						if (bValidAutosave)
							bValidAutosave = GlobalInfo.Options.QtyOnUPCScan != clsOptions.eQtyOptions.QtyAsk;
					}
					else
					{
						bValidAutosave = GlobalInfo.Options.QtyOnStockScan != clsOptions.eQtyOptions.QtyAsk;
					}

					if (bValidAutosave || GlobalInfo.Info.InputAutoSave)
					{
						if (!string.IsNullOrEmpty(tbQty.Text) && GlobalInfo.TryParseDecimal(tbQty.Text))
						{
							// Only a parseable quantity above zero triggers the save. Zero, blank
							// or bad text just releases the guard.
							if (Convert.ToDecimal(tbQty.Text) > 0)
							{
								ProcessSaveAsync(() =>
								{
									cChain.ForceFocus(tbStock);
									static_tbQty_GotFocus_bInRoutine = false;
								});
							}
							else
							{
								static_tbQty_GotFocus_bInRoutine = false; //In case cancelled auto
							}
						}
						else
						{
							static_tbQty_GotFocus_bInRoutine = false; //In case cancelled auto
						}
					}
					else
					{
						static_tbQty_GotFocus_bInRoutine = false; //In case cancelled auto
					}
				};
			// With pack/tare checking on and the box flag set, a save runs first. The autosave
			// logic then runs as its callback on success, failure or abort alike.
			if (bCheckPackTare && GlobalInfo.Codes.BoxFlagSet)
				ProcessSaveAsync(onTrueAutosave);
			else
				onTrueAutosave();
		}

		private void tbQty_KeyPress(System.Object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r' || e.KeyChar == '\n')
			{
				if (GlobalInfo.Info.InputAutoSave)
				{
					// Enter is swallowed, and the save is scheduled through RunUiDelayed with a
					// delay of 250 instead of running inside the key event.
					e.Handled = true;
					SharedOS.RunUiDelayed(ProcessSaveAsync, 250);
				}
			}
		}
		/// <summary>
		/// Both outcomes do nothing, for callers that need no follow-up.
		/// </summary>
		private void ProcessSaveAsync()
		{
			ProcessSaveAsync(
				() =>
				{
					//do nothing. we exited anyway.
				},
				() =>
				{
				});
		}
		private void ProcessSaveAsync(Action isTrueOrFalse)
		{
			// The same action runs whether the save succeeds, fails or aborts.
			ProcessSaveAsync(isTrueOrFalse, isTrueOrFalse);
		}
		private void ProcessSaveAsync(Action isTrue, Action isFalse)
		{
			// Aborts when a save is already running or when the stock, bin, quantity and lot boxes
			// are all missing or empty.
			if (
				static_ProcessSave_inProcess
				|| (
					(tbStock == null || string.IsNullOrEmpty(tbStock.Text))
					&& (tbBin == null || string.IsNullOrEmpty(tbBin.Text))
					&& (tbQty == null || string.IsNullOrEmpty(tbQty.Text))
					&& (tbLot == null || string.IsNullOrEmpty(tbLot.Text))
					)
				)
			{
				gmdlUtility.WriteDebug("gfrmItems.ProcessSaveAsync", "Abort Start");
				// Clear is clicked only for the empty-boxes case, not while another save runs.
				// isFalse is invoked on every abort.
				if (!static_ProcessSave_inProcess)
					btnClear.PerformClick();
				isFalse.Invoke();
				return;
			}
			gmdlUtility.WriteDebug("gfrmItems.ProcessSaveAsync", "Start ***000");
			// The flag, the blocked keyboard and the disabled save button stay set until one of
			// the two callbacks below resets them.
			static_ProcessSave_inProcess = true;
			cChain.IgnoreKeyboard = true;
			btnSave.Enabled = false;
			cChain.PostActive = false;
			try
			{
				ActualProcessSaveAsync(() =>
				{
					btnSave.Enabled = true;
					cChain.PostActive = true;
					cChain.IgnoreKeyboard = false;
					static_ProcessSave_inProcess = false;
					isTrue();
					gmdlUtility.WriteDebug("gfrmItems.ProcessSaveAsync", "End TRUE");
				},
				() =>
				{
					// The failure path reloads the grid before restoring input.
					LoadData();
					btnSave.Enabled = true;
					cChain.PostActive = true;
					cChain.IgnoreKeyboard = false;
					static_ProcessSave_inProcess = false;
					isFalse();
					gmdlUtility.WriteDebug("gfrmItems.ProcessSaveAsync", "End FALSE");
				});
			}
			finally
			{
				// Runs once ActualProcessSaveAsync returns or throws.
				btnSave.Enabled = true;
			}
		}

		/// <summary>
		/// Resolves a code in three steps. First the order's items; then, if the last scan's code
		/// equals this one, every match of that scan; last the stock master, when stock checking is
		/// off. NewCode is set only by the scan step, and a stock-master hit returns true with
		/// NewCode empty.
		/// </summary>
		private bool LookupStockInItems(string Code, out string msg, out string NewCode)
		{
			msg = string.Empty;
			NewCode = string.Empty;
			if (string.IsNullOrEmpty(Code))
			{
				msg = "Stock Code Required";
				return false;
			}

			if (GlobalInfo.Items.LookUp(Code))
			{
				return true;
			}
			else
			{
				gmdlUtility.WriteLog("LookupStockInItems Items.Lookup failed to find: " + Code);
				// For example, with Code "ABC" not on the order and the last scan mapped to "ABC",
				// its matches are walked. If "ABD" is on the order, NewCode becomes "ABD".
				if (!string.IsNullOrEmpty(GlobalInfo.Codes.ScanCode) && (GlobalInfo.Codes.StockCode == Code))
				{
					if (GlobalInfo.Codes.StartLookup(GlobalInfo.Codes.ScanCode))
						gmdlUtility.WriteLog("LookupStockInItems Codes.StartLookup found: " + GlobalInfo.Codes.ScanCode);
					else
						gmdlUtility.WriteLog("LookupStockInItems Codes.StartLookup failed to find: " + GlobalInfo.Codes.ScanCode);

					bool bCont = false;
					// Walks every code match for the scanned value until one maps to an item on
					// this order or the matches run out. The stock code of a hit is kept before
					// the lookup is closed.
					do
					{
						bCont = GlobalInfo.Items.LookUp(GlobalInfo.Codes.StockCode);
						if (bCont)
							gmdlUtility.WriteLog("LookupStockInItems Items.LookUp found: " + GlobalInfo.Codes.ScanCode);
						else
							gmdlUtility.WriteLog("LookupStockInItems Items.LookUp failed to find: " + GlobalInfo.Codes.ScanCode);
						if (bCont)
							NewCode = GlobalInfo.Codes.StockCode;
						else
							GlobalInfo.Codes.NextMatch();
					} while (!(bCont || GlobalInfo.Codes.EOF));
					// The lookup is closed whether or not a match was found.
					GlobalInfo.Codes.CloseLookup();
					if (bCont)
					{
						gmdlUtility.WriteLog("LookupStockInItems NewCode =  " + GlobalInfo.Codes.ScanCode);
						return true;
					}
				}

				// Also reached when the scan walk found no item on the order. With stock checking
				// on, only codes on the order are accepted.
				if (GlobalInfo.Options.StockCheck)
				{
					msg = "Stock code not found";
					gmdlUtility.WriteLog("LookupStockInItems returned Stock code not found.");
					return false;
				}
				else
				{
					if (GlobalInfo.StockLookup.Lookup(Code))
					{
						return true;
					}
					else
					{
						msg = "Invalid stock code";
						gmdlUtility.WriteLog("LookupStockInItems returned Invalid stock code: " + Code);
						return false;
					}
				}
			}
		}
	}
}
