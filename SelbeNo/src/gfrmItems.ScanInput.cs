/*
 * Handles scans, function keys, taps and closing for an item entry form. ProcessInput validates a
 * scan and passes it to whichever of these claims it first: an open input box, tare or pack
 * handling, dimension handling, or a prefixed scan that carries several typed parts. Whatever is
 * left is routed by FieldOverride or CurrentField to a target box and then to CheckStockScan for
 * item matching. SetNextField and FindNextField then choose the next empty field from the
 * FirstScan setting, and CurrentField, NextField and FieldOverride are the shared state that ties
 * these steps together. Closing is a chain of async callbacks (completion check, end pack, end
 * tare, release prompt, optional screens, posting), and LoadData reloads the grid on the UI thread
 * through a one-shot timer.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace SelbeNo
{
    public partial class gfrmItems : FormBase, IWideMode
	{
        /// <summary>
        /// Each stage returns as soon as it consumes the scan, so the order of the checks decides
        /// who gets it. For example, an open Input box takes a scan before tare, pack or dimension
        /// handling can see it.
        /// </summary>
        internal override void ProcessInput(string sInput)
		{
			string tmpInput = sInput;
			int tmpQty = 0;
			bool ScanFieldLoaded = false;
			// ValidateScan may rewrite tmpInput through ref. A false result drops the scan before
			// any text box is cleared.
			if (gmdlScan.ValidateScan(ref tmpInput) == false) {
				return;
			}
			if (GlobalInfo.Info.TextClear)
            {
                txtInput.Text = string.Empty;
            }
			// While the generic Input box is showing, the scan belongs to it. bAutoAccept decides
			// whether the scan is accepted at once or left for the user to confirm.
			if (Input.Visible) {
				Input.Text = tmpInput;
				if (bAutoAccept) {
					Input.Accept();
				}
				return;
			}
			if (gmdlScan.CheckScanForTareOrPack(tmpInput) == true) {
				RefreshHeader();
				return;
			}
			// The override and the process flag are reset for each scan, after tare and pack
			// handling, so a Q or P part from an earlier prefixed scan cannot affect this one.
			FieldOverride = eCurrentField.NoField;
			ScanHasProcessFlag = false;
			// CheckScanForDimensions is called up to three times with the same input. NoPack, Ask
			// and Yes each end processing, and any other result falls through to field handling.
			if (gmdlScan.CheckScanForDimensions(tmpInput) == gmdlScan.eDimensions.NoPack) {
				DisplayError("No open pack for dimensions");
				return;
			}
			if (gmdlScan.CheckScanForDimensions(tmpInput) == gmdlScan.eDimensions.Ask) {
				// Focus is released and the dimensions box is opened through BeginInvoke, so it
				// appears only after this handler has returned.
				cChain.ForceFocus(null);
				CallInputBox ask = InputBoxDimensions;
				BeginInvoke(ask);
				return;
			}
			if (gmdlScan.CheckScanForDimensions(tmpInput) == gmdlScan.eDimensions.Yes) {
				RefreshHeader();
				return;
			}
			// NextField is cleared here so that the field switch below sets it from the field
			// being filled.
			NextField = eCurrentField.NoField;
			string tmp = string.Empty;
			bool itHasMeta = false;
			// A scan that starts with ControlChain.cStart holds several parts. SplitDirect puts
			// each part's type letter into returnType and leaves only the value in tmpValue, and
			// parts for which it returns false are skipped.
			if (tmpInput.StartsWith(ControlChain.cStart.ToString())) {
				string[] tmpMeta = GlobalInfo.Info.SplitScan(tmpInput);
				string returnType = string.Empty;
				for (int i = 0; i < tmpMeta.Length; i++) {
					string tmpValue = tmpMeta[i];
					if (ControlChain.SplitDirect(0, ref tmpValue, ref returnType)) {
						switch (returnType) {
							// Each part that fills a box also sets CurrentField to NoField, so the
							// field switch below does nothing with the scan itself.
							case "S":
								tbStock.Text = tmpValue;
								CurrentField = eCurrentField.NoField;
								break;
							case "L":
								// A lot part is silently ignored when the form has no lot box.
								if (tbLot == null) {
									break;
								}
                                if (GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eLot) {
                                    // if FirstScan = Lot scan lot now
                                    cChain.CheckLot(tmpValue);
                                } else {
                                    tbLot.Text = tmpValue;
                                }
								CurrentField = eCurrentField.NoField;
								break;
							case "I":
								// Unlike lot and bin, a serial part on a form with no serial box
								// marks the scan as meta, so ProcessInput returns right after the
								// loop.
								if (tbSerial == null) {
									itHasMeta = true;
									break;
								}
                                if (GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eSerial) {
                                    // if FirstScan = Serial scan serial
                                    cChain.CheckSerial(tmpValue);
                                } else {
                                    tbSerial.Text = tmpValue;
                                }
                                CurrentField = eCurrentField.NoField;
								break;
							case "B":
								if (tbBin == null) {
									break;
								}
								tbBin.Text = tmpValue;
								CurrentField = eCurrentField.NoField;
								break;
							// A "1" part is only held here. After the loop it clears the inputs
							// and replaces the whole scan, so it is then handled like a plain
							// scan.
							case "1":
								tmp = tmpValue;
								break;
							// A Q part routes its value to quantity whatever field has focus. A
							// later part in the same scan can still overwrite tmpInput.
							case "Q":
								FieldOverride = eCurrentField.Qty;
								tmpInput = tmpValue;
								break;
							// A P part returns at once, so any parts after it are never read. The
							// save starts only when FirstFocus(true) returns false.
							case "P":
								ScanHasProcessFlag = true;
								if (!cChain.FirstFocus(true)) {
									ProcessSaveAsync();
								}
								return;
							// W, J, O and U parts only set itHasMeta, which ends the scan after
							// the loop with no field handling.
							case "W":
								itHasMeta = true;
								break;
							case "J":
								itHasMeta = true;
								break;
							case "O":
								itHasMeta = true;
								break;
							case "U":
								itHasMeta = true;
                                break;
                            // V and X set the mark, and Y and Z set the tracking, passing true for
                            // V and Y and false for X and Z. All four also end the scan.
                            case "V":
                                SetTrackingOrMark(true, "Mark", tmpValue);
                                itHasMeta = true;
                                break;
                            case "X":
                                SetTrackingOrMark(false, "Mark", tmpValue);
                                itHasMeta = true;
                                break;
                            case "Y":
                                SetTrackingOrMark(true, "Tracking", tmpValue);
                                itHasMeta = true;
                                break;
                            case "Z":
                                SetTrackingOrMark(false, "Tracking", tmpValue);
                                itHasMeta = true;
                                break;
                            default:
								break;
						}
					}
				}
				// The flag keeps the empty-field checks and CheckStockScan below from running on a
				// prefixed scan.
				ScanFieldLoaded = true;
			}
			if (itHasMeta) {
				return;
			}
			// For a plain scan while CurrentField is below 8 as an integer, the two-argument
			// CheckField is applied to qty first and then to the other boxes. The order of the
			// rest depends on FirstScan, and the first-scan field is always checked last.
			if (ScanFieldLoaded == false && (int)CurrentField < 8) {
				CheckField(tbQty, eCurrentField.Qty);
				switch (GlobalInfo.Info.FirstScan) {
					case gclsInfo.eFirstScan.eSerial:
						CheckField(tbStock, eCurrentField.Stock);
						CheckField(tbBin, eCurrentField.Bin);
						CheckField(tbLot, eCurrentField.Lot);
						CheckField(tbSerial, eCurrentField.Serial);
						break;
					case gclsInfo.eFirstScan.eLot:
						CheckField(tbStock, eCurrentField.Stock);
						CheckField(tbBin, eCurrentField.Bin);
						CheckField(tbSerial, eCurrentField.Serial);
						CheckField(tbLot, eCurrentField.Lot);
						break;
					case gclsInfo.eFirstScan.eBin:
						CheckField(tbStock, eCurrentField.Stock);
						CheckField(tbSerial, eCurrentField.Serial);
						CheckField(tbLot, eCurrentField.Lot);
						CheckField(tbBin, eCurrentField.Bin);
						break;
					case gclsInfo.eFirstScan.eDefault:
						CheckField(tbBin, eCurrentField.Bin);
						CheckField(tbSerial, eCurrentField.Serial);
						CheckField(tbLot, eCurrentField.Lot);
						CheckField(tbStock, eCurrentField.Stock);
						break;
					default:
						break;
				}
			}
			// A "1" part clears the form and becomes the input. Resetting ScanFieldLoaded lets
			// CheckScanInterface and CheckStockScan treat it like a typed scan.
			if (!string.IsNullOrEmpty(tmp)) {
				ClearInputs();
				FieldOverride = eCurrentField.NoField;
				CurrentField = eCurrentField.NoField;
				tmpInput = tmp;
				ScanFieldLoaded = false;
			}
			myControls.myTextbox tmpTB = null;
			// FieldOverride wins over CurrentField. For example, a prefixed scan with a Q part
			// sends its value to quantity even while focus is on bin. Every input-box case hands
			// the value to its box, accepts it and ends the scan.
			switch ((int)(FieldOverride != eCurrentField.NoField ? FieldOverride : CurrentField)) {
				case (int)eCurrentField.Dimensions:
					Input.Text = tmpInput;
					Input.Accept();
					return;
				// The stock, bin and lot cases pick the target box and a suggested next field,
				// which FindNextField may move on past filled boxes.
				case (int)eCurrentField.Stock:
					tmpTB = tbStock;
					NextField = eCurrentField.Bin;
					break;
				case (int)eCurrentField.Bin:
					tmpTB = tbBin;
					NextField = eCurrentField.Lot;
					break;
				case (int)eCurrentField.Lot:
					tmpTB = tbLot;
					NextField = eCurrentField.Serial;
					break;
				case (int)eCurrentField.Serial:
					tmpTB = tbSerial;
					// ValidateSerial runs before the serial box is read. If it leaves the box
					// empty, the next field stays on serial so the user can scan again.
					cChain.ValidateSerial();
					if (string.IsNullOrEmpty(tbSerial.Text)) {
						NextField = eCurrentField.Serial;
					} else {
						NextField = eCurrentField.Qty;
					}
					break;
				case (int)eCurrentField.StkQty:
					tmpTB = tbStkQty;
					NextField = eCurrentField.Qty;
					break;
				// Quantity is written straight to tbQty. When no empty field is left, the line is
				// saved, unless a P part has already started a save.
				case (int)eCurrentField.Qty:
					tbQty.Text = tmpInput;
					if (SetNextField()) {
						tmpTB = tbQty;
					} else {
						if (!ScanHasProcessFlag) {
							ProcessSaveAsync();
						}
						return;
					}
					break;
				case (int)eCurrentField.BinInput:
					BinInput.Text = tmpInput;
                    BinInput.Accept();
					return;
				case (int)eCurrentField.LotInput:
					LotInput.Text = tmpInput;
                    LotInput.Accept();
					return;
				case (int)eCurrentField.SerialInput:
					SerialInput.Text = tmpInput;
                    SerialInput.Accept();
					return;
				case (int)eCurrentField.QtyInput:
					Qty.Text = tmpInput;
                    Qty.Accept();
					return;
                case (int)eCurrentField.PackageTracking:
                    Input.Text = tmpInput;
                    Input.Accept();
                    return;
                case (int)eCurrentField.PackMark:
                    Input.Text = tmpInput;
                    Input.Accept();
                    return;
                case (int)eCurrentField.PackCode:
                    Input.Text = tmpInput;
                    Input.Accept();
                    return;
                case (int)eCurrentField.PalletTracking:
                    Input.Text = tmpInput;
                    Input.Accept();
                    return;
                case (int)eCurrentField.PalletMark:
                    Input.Text = tmpInput;
                    Input.Accept();
                    return;
                case (int)eCurrentField.PalletCode:
                    Input.Text = tmpInput;
                    Input.Accept();
                    return;
            }

			// With an override in force, the search for the next field starts again from stock.
			if (FieldOverride != eCurrentField.NoField) {
				NextField = eCurrentField.Stock;
			}
			// CheckScanInterface may rewrite tmpInput. Continue sends the scan to CheckStockScan.
			// The three refresh and update results reload the grid and drop the target box, and
			// Exit only drops the box.
			if (!ScanFieldLoaded) {
				switch (gmdlScan.CheckScanInterface(ref tmpInput)) {
					case gmdlScan.eCheckScan.eCheckScanContinue:
						tmpInput = CheckStockScan(tmpTB, tmpInput, tmpQty);
                        break;
					case gmdlScan.eCheckScan.eCheckScanRefresh:
					case gmdlScan.eCheckScan.eCheckScanUpdate:
                    case gmdlScan.eCheckScan.eCheckScanFullRefresh:
						LoadData();
						tmpTB = null;
						break;
					case gmdlScan.eCheckScan.eCheckScanExit:
						tmpTB = null;
						break;
					default:
						break;
				}
			}
			// Empty input here means CheckStockScan matched and counted the scan, so no box is
			// filled and focus stays where it is.
			if (!string.IsNullOrEmpty(tmpInput)) {
				if (tmpTB != null) {
					tmpTB.Text = tmpInput;
				}
				// When the box just filled is the configured first-scan field, the search starts
				// again from that field. For example, with FirstScan eBin and CurrentField Bin,
				// FirstScanField sets Bin, and FindNextField finds tbBin filled and moves on to
				// stock.
				bool nextFieldFromFirstField = (
					(CurrentField == eCurrentField.Bin && GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eBin)
						||
					(CurrentField == eCurrentField.Lot && GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eLot)
						||
					(CurrentField == eCurrentField.Serial && GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eSerial)
				);
				if (SetNextField(nextFieldFromFirstField)) {
					CurrentField = NextField;
					SetFocus();
				}
			}
            // need to clear XStatus incase of returns etc
            ClearXStatus();
		}
		/// <summary>
		/// Matching runs only when there is no target box or when the target is named tbStock.
		/// ProcessItemScan may change both the code and the quantity through ref. If FindItemLine
		/// fails, the code is returned unchanged and no error is shown.
		/// </summary>
		private string CheckStockScan(myControls.myTextbox tmpTB, string ScanCode, decimal Quantity)
		{

			bool CheckSS = false;
			string tmpReturn = ScanCode;

			if (tmpTB == null) {
				CheckSS = true;
			} else if (tmpTB.Name == "tbStock") {
				CheckSS = true;
			}
			if (CheckSS) {
				// Convert.ToInt32 rounds a decimal to the nearest integer, with halves going to
				// the even neighbour, so 2.5 becomes 2.
				int tmpQtyX = Convert.ToInt32(Quantity);
				if (gmdlScan.ProcessItemScan(ref tmpReturn, ref tmpQtyX)) {
					if (GlobalInfo.Items.FindItemLine(tmpReturn, tmpQtyX)) {
						// When XStatus is set or the quantity is zero or less, IgnoreBoxFlag is
						// set and the quantity box opens with the quantity as multiplier. The box
						// opens only on a form without a stock box.
						if (XStatus || tmpQtyX <= 0) {
							GlobalInfo.Codes.IgnoreBoxFlag = true;
							if (tbStock == null) {
								Window.Waiting(false);
								AskQuantity(tmpQtyX);
								Window.Waiting(true);
							}
						} else {
							// A positive quantity is counted between two tare and pack checks. The
							// returned code is then emptied, which tells ProcessInput that the
							// scan was consumed.
							CheckTarePack();
							ProcessQty(tmpQtyX);
							CheckTarePack();
							tmpReturn = string.Empty;
						}
					}
				} else if(tmpQtyX != -1){
					DisplayError("No Match Found");
				}
                Quantity = tmpQtyX;
            }
			return tmpReturn;
        }
		/// <summary>
		/// Maps the FirstScan setting to the field where entry starts, with stock for eDefault or
		/// any other value.
		/// </summary>
		private void FirstScanField()
		{
			switch (GlobalInfo.Info.FirstScan) {
				case gclsInfo.eFirstScan.eBin:
					NextField = eCurrentField.Bin;
					break;
				case gclsInfo.eFirstScan.eLot:
					NextField = eCurrentField.Lot;
					break;
				case gclsInfo.eFirstScan.eSerial:
					NextField = eCurrentField.Serial;
					break;
				default:
					NextField = eCurrentField.Stock;
					break;
			}
		}
		private bool SetNextField()
		{
			return SetNextField(false);
		}
		/// <summary>
		/// Returns true while an empty field remains. Passing true restarts the search from the
		/// first-scan field.
		/// </summary>
		private bool SetNextField(bool FirstField)
		{
			if (FirstField) {
				FirstScanField();
			}
			FindNextField();
			return NextField != eCurrentField.NoField;
		}
        /// <summary>
        /// True only for a box that exists, is enabled and is still empty.
        /// </summary>
        private bool CheckField(myControls.myTextbox Field)
		{
			if (Field == null) {
				return false;
			}
			if (!Field.Enabled) {
				return false;
			}
			if (!string.IsNullOrEmpty(Field.Text)) {
				return false;
			}
			return true;
		}
		/// <summary>
		/// A NextField of 0 counts as unset and starts at the first-scan field. If that field's box
		/// is empty it is kept. Otherwise the walk goes stock, bin, serial, lot, qty and stops at
		/// the first usable box, or ends at NoField.
		/// </summary>
		private void FindNextField()
		{
			if (NextField == 0) {
				FirstScanField();
			}
			// The local CheckField shadows the method, which is why the calls use this.CheckField.
			// When NextField is not the first-scan field, NF stays equal to it and the walk starts
			// there. For example, with FirstScan eLot and tbLot filled, tbStock filled, no tbBin
			// and tbSerial empty, the result is Serial.
			bool CheckField = false;
			eCurrentField NF = NextField;
			switch (GlobalInfo.Info.FirstScan) {
				case gclsInfo.eFirstScan.eLot:
					if (NextField == eCurrentField.Lot) {
						CheckField = this.CheckField(tbLot);
						NF = eCurrentField.Stock;
					}
					break;
				case gclsInfo.eFirstScan.eSerial:
					if (NextField == eCurrentField.Serial) {
						CheckField = this.CheckField(tbSerial);
						NF = eCurrentField.Stock;
					}
					break;
				case gclsInfo.eFirstScan.eBin:
					if (NextField == eCurrentField.Bin) {
						CheckField = this.CheckField(tbBin);
						NF = eCurrentField.Stock;
					}
					break;
				default:
					if (NextField == eCurrentField.Stock) {
						CheckField = this.CheckField(tbStock);
						NF = eCurrentField.Bin;
					}
					break;
			}
            if (CheckField) {
                return;
            }
            NextField = NF;
			if (NextField == eCurrentField.Stock) {
				if (tbStock != null && tbStock.Enabled && string.IsNullOrEmpty(tbStock.Text)) {
					return;
				}
				NextField = eCurrentField.Bin;
			}
			if (NextField == eCurrentField.Bin) {
				if (this.CheckField(tbBin)) {
					return;
				}
				NextField = eCurrentField.Serial;
			}
			if (NextField == eCurrentField.Serial) {
				if (this.CheckField(tbSerial)) {
					return;
				}
				NextField = eCurrentField.Lot;
			}
			if (NextField == eCurrentField.Lot) {
				if (this.CheckField(tbLot)) {
					return;
				}
				NextField = eCurrentField.Qty;
			}
            if (NextField == eCurrentField.Qty) {
                if (this.CheckField(tbQty)) {
                    return;
                }
                NextField = eCurrentField.NoField;
            }
		}
		private void AskQuantity()
		{
			AskQuantity(1);
		}
		/// <summary>
		/// Switches the form to QtyInput so the next scan goes to the quantity box, and disables
		/// the menu meanwhile. iMult is passed on as the box's multiplier.
		/// </summary>
		private void AskQuantity(int iMult)
		{
			DisableMenu();
			CurrentField = eCurrentField.QtyInput;
			Qty.Decimals = GlobalInfo.Items.Decimals;
			// The expected line is shown only when that option is on and the expected quantity is
			// above zero. Otherwise both info fields are blanked, so no text from an earlier item
			// remains.
			if (lclShowExpected && GlobalInfo.Items.Expected > 0) {
				Qty.lblInfo1.Text = GlobalInfo.Translation.Translate(R.gcExpected) + " : ";
				Qty.txtInfo1.Text = GlobalInfo.Items.ExpectedString() + GlobalInfo.Items.DisplayUOM();
			} else {
				Qty.lblInfo1.Text = string.Empty;
				Qty.txtInfo1.Text = string.Empty;
			}
			Qty.Multiplier = iMult;
            Qty.Maximum = 0;
			// Receiving and shipping check the entry against the check quantity. Other programs
			// use Maximum, which is set to 0 just above.
			if (GlobalInfo.gblProgram == gclsInfo.eProgram.eReceiving || GlobalInfo.gblProgram == gclsInfo.eProgram.eShipping) {
			    Qty.MaxType = gcntlNumbers.eMaxType.UseCheckQuantity;
            } else {
                Qty.MaxType = gcntlNumbers.eMaxType.UseMaximum;
            }
            Qty.txtStockCode.Text = GlobalInfo.Items.StockCode;
            Qty.txtInfo2.Text = GlobalInfo.Items.Counted.ToString() + GlobalInfo.Items.DisplayUOM();
            Qty.Suffix = GlobalInfo.Items.DisplayUOM();
            // With DefaultQty set, the box starts at expected minus counted. For example, expected
            // 10 and counted 4 gives 6, which can be zero or negative once the item is
            // over-counted.
            if (GlobalInfo.Options.DefaultQty == clsOptions.eYesNo.Yes)
            {
                Qty.Show(GlobalInfo.Items.Expected - GlobalInfo.Items.Counted);
            }
            else
            {
                Qty.Show();
            }
        }
		/// <summary>
		/// Returns false on every path, so callers get no signal that a tap was handled. A tap is
		/// refused while a control is active, and also for a license-plated stock code while LP is
		/// in use.
		/// </summary>
		private bool ProcessTap(gclsInfo.eTapOptions Type)
		{
			if (cntlActive || Type == gclsInfo.eTapOptions.Ignore) {
				return false;
			}
            GlobalInfo.StockLookup.Lookup(GlobalInfo.Items.StockCode);
            if (bLPInUse && GlobalInfo.StockLookup.LPRequired == gclsStockCodes.eYesNo.Yes)
            {
                DisplayError("Stock code is license plated!");
                return false;
            }
			// AllowTap caches permission: 0 means unknown, 1 means a TAP password is needed and 2
			// means allowed. Once the password is entered, taps stay allowed without asking again.
			if (AllowTap == 0) {
				if (GlobalInfo.Info.PasswordExists("TAP")) {
					AllowTap = 1;
				} else {
					AllowTap = 2;
				}
			}
			if (AllowTap == 1 && GlobalInfo.Info.CheckPassword("TAP", "Enable screen selection")) {
				AllowTap = 2;
			}
			if (AllowTap < 2) {
				return false;
			}
			ChangeQty = false;
			switch (Type) {
				// A One tap counts a single unit unless XStatus is set, in which case it asks for
				// the quantity.
				case gclsInfo.eTapOptions.One:
					if (XStatus) {
						AskQuantity();
					} else {
						ProcessQty(1);
					}
					break;
				case gclsInfo.eTapOptions.Ask:
					AskQuantity();
					break;
				case gclsInfo.eTapOptions.StkBrowse:
					StockCodeQuery();
					break;
				case gclsInfo.eTapOptions.Display:
					GlobalInfo.ShowWebAddressForStockCode(GlobalInfo.Items.StockCode);
					break;
				// Select fills the stock box with the current item's stock code and moves focus to
				// the next empty field.
				case gclsInfo.eTapOptions.Select:
					if (tbStock != null) {
						CurrentField = eCurrentField.Stock;
						SetFocus();
						tbStock.Text = GlobalInfo.Items.StockCode;
						if (SetNextField()) {
							CurrentField = NextField;
							SetFocus();
						}
					}
					break;
			}
			return false;
		}
        /// <summary>
        /// Each call replaces the timer reference and starts a one-shot 50 ms timer.
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so Invoke moves the reload
        /// onto the UI thread.
        /// </summary>
        private void LoadData()
        {
			loadDataTimer = null;
            DoLoadData loadData = LoadDataAsync;
            loadDataTimer = new System.Timers.Timer {
                AutoReset = false,
                Interval = 50
            };
            loadDataTimer.Elapsed += delegate {
                this.Invoke(loadData);
            };
            loadDataTimer.Enabled = true;
        }
        /// <summary>
        /// Parameterless call of LoadData(eCurrentField.FirstField) to satisfy the need of the ElapsedEventHandler
        /// which does not accept input parameters and we need main UI thread to run LoadData.
        /// </summary>
        private void LoadDataAsync()
        {
            LoadData(gfrmItems.eCurrentField.FirstField);
        }
		/// <summary>
		/// The parameter hides the NextField member, so CurrentField is set from the argument. The
		/// grid's column widths are saved before its data source is replaced and restored
		/// afterwards.
		/// </summary>
		private void LoadData(eCurrentField NextField)
		{
			Window.Waiting(true);
			try {
				if (dgItems.TableStyles != null && dgItems.TableStyles.Count > 0) {
					Window.SaveColumnWidths(dgItems.TableStyles[0], Name + GlobalInfo.gblSystem);
				}
				try {
					DataTable tmpView;

					tmpView = GlobalInfo.Items.ItemView(lclShowExpected, lclShowCompleted, bHistoryView, bQuantityRemaining);
                    // A kit view with fewer than 2 rows resets the kit and reloads once. iRows
                    // then holds the final row count used by the F4 and F5 keys.
                    if (tmpView.Rows.Count < 2 && GlobalInfo.Items.ParentView > 0) {
                        // We have a kit but no record may be merged so reset
                        GlobalInfo.Items.ResetKit();
                        tmpView = GlobalInfo.Items.ItemView(lclShowExpected, lclShowCompleted, bHistoryView, bQuantityRemaining);
                    }
                    iRows = tmpView.Rows.Count;
					dgItems.Visible = false;
					dgItems.DataSource = tmpView;
					dgItems.Visible = true;
				} catch (Exception ex) {
					gmdlUtility.WriteDebug("gfrmItems.LoadData", ex.Message);
					Window.mBoxError(ex.Message, "Error Loading Data");
				}
				// The table style, font and colours are set up only while the grid has no style
				// for the current view, so later reloads keep the existing style.
				if (dgItems.TableStyles != null && !(dgItems.TableStyles.Contains(GlobalInfo.Items.View))) {
					//  this is required for the font to be inclusive
					dgItems.Font = cChain.SizedFont(dgItems);
					dgItems.RowHeadersVisible = false;
					dgItems.SelectionBackColor = Color.Cyan;
					dgItems.SelectionForeColor = dgItems.ForeColor;
					Font FontB = new Font(dgItems.Font.Name, dgItems.Font.Size, FontStyle.Bold);
					dgItems.TableStyles.Add(GlobalInfo.Items.ItemsStyle(FontB, dgItems));
					GlobalInfo.Items.SetColumnWidths(dgItems.TableStyles[0], dgItems.Width);
				}
				RefreshHeader();
				CurrentField = NextField;
				cChain.ForceFirstFocus();
                Window.RestoreColumnWidths(dgItems.TableStyles[0], Name + GlobalInfo.gblSystem);
                Window.RestoreColumnSort(dgItems, Name + GlobalInfo.gblSystem, true);
            } finally {
				// The wait cursor is cleared in finally, so a failed reload still releases it. An
				// error in ItemView is logged and shown, not thrown.
				Window.Waiting(false);
            }
            // In narrow mode with automatic comments, the comments open once for each new item ID,
            // tracked in lastItemId.
            if (WideMode == false) {
                if (OrderComments == DisplayComments.Automatic) {
                    if (lastItemId != GlobalInfo.Items.ID) {
                        lastItemId = GlobalInfo.Items.ID;
                        MenuViewComments_Click(null, null);
                    }
                }
            }
		}
		private void FunctionKey(Keys Key)
		{
			CheckFunctionKey(Key);
		}
		/// <summary>
		/// F3 goes to the first row, F4 goes one page down and F5 goes to the last row. For
		/// example, row 5 with 8 visible rows out of 10 gives 13, which is clamped to 9. With no
		/// rows, F5 gives -1, which counts as no move and returns false.
		/// </summary>
		private bool CheckFunctionKey(Keys Key)
		{
			int GotoRow = -1;
			switch (Key) {
				case Keys.F3:
					GotoRow = 0;
					break;
				case Keys.F4:
					GotoRow = dgItems.CurrentRowIndex + dgItems.VisibleRowCount;
					if (GotoRow >= iRows) {
						GotoRow = iRows - 1;
					}
					break;
				case Keys.F5:
					GotoRow = iRows - 1;
					break;
			}
			if (GotoRow != -1) {
				dgItems.CurrentRowIndex = GotoRow;
				return true;
			}
			return false;
		}
		/// <summary>
		/// sAuto set to "Allowed" processes at once, "Confirm" asks first with No as the default
		/// button, and any other value refuses.
		/// </summary>
		private void AutoSelected()
		{
			gmdlUtility.WriteDebug("gfrmItems.AutoSelected", "Start");
			switch (sAuto) {
				case "Allowed":
					AutoProcessShipment();
					break;
				case "Confirm":
					MessageBoxAsync.Show("Auto process shipment?", "Please Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, AutoProcessShipment);
					break;
				default:
					Window.mBox("Auto processing not allowed");
					break;
			}
		}
		/// <summary>
		/// Counts the expected quantity for every matched line. It then ends the pack and then the
		/// tare, and closes only when the tare status is 0 and either the pack status is 0 or
		/// package tracking is off.
		/// </summary>
		private void AutoProcessShipment()
		{
			gmdlUtility.WriteDebug("gfrmItems.AutoProcessShipment", "Start");
			GlobalInfo.Items.LookUpCounted(true);
			while (!GlobalInfo.Items.EOF()) {
				ProcessQty(GlobalInfo.Items.Expected);
				GlobalInfo.Items.NextMatch();
			}

            Action OnEndPackCompleted = delegate ()
            {
                EndTareAsync(delegate ()
                {
                    if (GlobalInfo.Options.TareStatus == 0)
                    {
                        if (GlobalInfo.Options.PackStatus == 0 || bPackageTracking == false)
                        {
                            Close_Selected();
                        }
                    }
                });
            };
            EndPackAsync(OnEndPackCompleted);


        }
		private void btnClose_Click(object sender, System.EventArgs e)
		{
			gmdlUtility.WriteDebug("gfrmItems.btnClose_Click", "Start");
            Close_Selected();
		}
		/// <summary>
		/// Closing goes through the completion check. Canceled runs on any cancel or on a data
		/// check failure. Closed runs after posting, whether normal or alternate.
		/// </summary>
		private void CheckCloseAsync(Action Canceled, Action Closed)
		{
            Action onDataWrongCanceled = delegate (){
                Canceled.Invoke();
            };
            Action onCheckModuleCompleted = delegate () {
                Action onOptionsOk = delegate () {
                    Window.Waiting(true);
                    try {
                        // Posting here passes true because the completion check ran. The no-check
                        // path below passes false, and in both paths AlternatePost returning true
                        // skips SavePostPrint.
                        if (GlobalInfo.Individual.AlternatePost() == false) {
                            mdlPost.SavePostPrint(true);
                        }
                        Closed.Invoke();
                    } finally {
                        Window.Waiting(false);
                    }
                };
                Action onOptionsCancel = delegate () {
                    Canceled.Invoke();
                };
                CheckCloseOptionsAsync(onOptionsOk, onOptionsCancel);
			};
            Action OnNoCheck = delegate () {
                Window.Waiting(true);
                try {
                    if (GlobalInfo.Individual.AlternatePost() == false) {
                        mdlPost.SavePostPrint(false);
                    }
                    Closed.Invoke();
                } finally {
                    Window.Waiting(false);
                }
            };
            // The three callbacks cover a completed check, which goes on to the close options, no
            // check needed, which posts directly, and bad data, which cancels.
            mdlPost.CheckCompleteAsync(onCheckModuleCompleted, OnNoCheck, onDataWrongCanceled);
		}
		/// <summary>
		/// Steps run in this order: end the pack if bClosePack, end the tare if bCloseTare, ask
		/// about release, show optional screens, then Ok. A cancel at the release prompt or in the
		/// optional screens calls Cancel.
		/// </summary>
		private void CheckCloseOptionsAsync(Action Ok, Action Cancel)
		{
            Action OnReturnFromEndTare = delegate () {
                MessageBoxDefaultButton releaseButton = MessageBoxDefaultButton.Button3;

                // The stored Release option "Release" makes Yes the default button and
                // "Incomplete" makes No the default. Any other value skips the prompt and stores
                // Yes.
                switch (GlobalInfo.Options.GetOptionString("Release")) {
                    case "Release":
                        releaseButton = MessageBoxDefaultButton.Button1;
                        break;
                    case "Incomplete":
                        releaseButton = MessageBoxDefaultButton.Button2;
                        break;
                }
                Action<string> CheckOptions = delegate (string tmpReleaseString) {
                    // The answer is stored as the DialogResult name, "Yes" or "No".
                    GlobalInfo.Options.SetGenericString("Release", tmpReleaseString, clsOptions.eYesNo.No);
                    if (GlobalInfo.Options.OptionalCount > 0)
                    {
                        gmdlUtility.WriteDebug("gfrmItems.CheckCloseOptions", "Checking for Options");
                        // The form is hidden before the optional dialog opens. That dialog
                        // receives Ok and Cancel, so the chain continues from there.
                        Hide();
                        My.MyProject.Forms.gfrmOptional.ShowDialogAsync(Ok, Cancel, this);
                    }
                    else
                    {
                        Ok.Invoke();
                    }
                };
                if (releaseButton != MessageBoxDefaultButton.Button3)
                {
                    MessageBoxAsync.Show("Release?", "Please Select", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, releaseButton,
                        delegate () {
                            CheckOptions.Invoke(DialogResult.Yes.ToString());
                        },
                        delegate () {
                            Cancel.Invoke();
                        },
                        delegate () {
                            CheckOptions.Invoke(DialogResult.No.ToString());
                        }
                    );
                }
                else
                {
                    CheckOptions.Invoke(DialogResult.Yes.ToString());
                }
            };
            Action lclOk = delegate () {
                if (bCloseTare)
                {
                    EndTareAsync(OnReturnFromEndTare);
                }
                else
                {
                    OnReturnFromEndTare.Invoke();
                }
            };
			if (bClosePack) {
				EndPackAsync(lclOk);
			} else {
                lclOk.Invoke();
			}
		}
		/// <summary>
		/// Refused while a control is being edited or when the special detail check fails. The form
		/// stays disabled for the whole async chain, and either outcome enables it again.
		/// </summary>
		private void Close_Selected()
		{
			gmdlUtility.WriteDebug("gfrmItems.Close_Selected", "Start");
			if (cntlActive) {
				// finish active editing first
				return;
			}
			if (GlobalInfo.Details.SpecialCheck() == false) {
				Window.mBoxError("Special data detail check failed. Please contact support");
				return;
			}
			DisableForm();
			CheckCloseAsync(delegate () {
				EnableForm();
			}, delegate () {
				gmdlUtility.WriteDebug("gfrmItems.Close_Selected", "CheckClose OK");
				// On success, column widths are saved and the form hides rather than closes, so it
				// can be activated again.
				Window.SaveColumnWidths(dgItems.TableStyles[0], Name + GlobalInfo.gblSystem);
				My.MyProject.Forms.gfrmMain.DoNotActivate = false;
				Hide();
				EnableForm();
				gmdlUtility.WriteDebug("gfrmItems.Close_Selected", "End");
			});
		}
        /// <summary>
        /// Does nothing further when this form is already current. The first activation runs
        /// SetupForm and records the program, and later activations restore the global program to
        /// this form's value.
        /// </summary>
        private void frm_Activated(System.Object sender, System.EventArgs e)
		{
			GlobalInfo.gblMessage.Msg = msg;
			Window.Waiting(false);
			if (gmdlMain.CurrentForm == Name) {
				return;
			}
			if (lclProgram == 0) {
				SetupForm();
				lclProgram = GlobalInfo.gblProgram;
			} else if (lclProgram != GlobalInfo.gblProgram) {
				GlobalInfo.gblProgram = lclProgram;
			}
			// On a form start, other picks are updated before the data loads, and afterwards the
			// inputs are cleared and focus goes to the first field. Otherwise the focus saved at
			// deactivation is restored.
			if (GlobalInfo.gblFormStart) {
				bool tmpOut = false;
				gmdlMain.UpdateOtherPicks(ref tmpOut);
			}
			LoadData();
			gmdlMain.CurrentForm = Name;
			gmdlMain.ReturnForm = this;
			if (GlobalInfo.gblFormStart) {
				GlobalInfo.gblFormStart = false;
				ClearInputs();
				if (cChain != null) {
					cChain.FirstFocus();
					cChain.ForceFocus();
				}
			} else {
                ResetFocus();
			}
		}
		private void frm_Deactivate(System.Object sender, System.EventArgs e)
		{
            SaveFocus();
		}
        /// <summary>
        /// Only the stock, bin and qty boxes are remembered. Focus anywhere else saves null, and
        /// ResetFocus then falls back to tbStock.
        /// </summary>
        public void SaveFocus()
        {
            FocusedField = null;
            if (tbStock != null) {
                if (tbStock.Focused) {
                    FocusedField = tbStock;
                }
            }
            if (tbBin != null) {
                if (tbBin.Focused) {
                    FocusedField = tbBin;
                }
            }
            if (tbQty != null) {
                if (tbQty.Focused) {
                    FocusedField = tbQty;
                }
            }
            if (FocusedField == null) {
                gmdlUtility.WriteDebug("gfrmItems.SaveFocus", "No focus saved");
            } else {
                gmdlUtility.WriteDebug("gfrmItems.SaveFocus", "Focus saved : " + FocusedField.Name);
            }
        }
        private void ResetFocus()
        {
            if (FocusedField != null) {
                cChain.ForceFocus(FocusedField);
                gmdlUtility.WriteDebug("gfrmItems.ResetFocus", "Focus set to : " + FocusedField.Name);
            } else {
                if (tbStock != null) {
                    cChain.ForceFocus(tbStock);
                }
                gmdlUtility.WriteDebug("gfrmItems.ResetFocus", "Focus set to tbStock");
            }
		}
	}
}
