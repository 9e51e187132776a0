/*
 * Handles the item-entry screen's save path and its related input handling. A save checks the
 * scanned stock code, the quantity, cartons, bin, lot and serial in a chain of isTrue/isFalse
 * callbacks, then stores the values on the form and in GlobalInfo.Details. It then books the
 * quantity against a matched, or newly added, item line. Much of this state is shared through
 * GlobalInfo.Items, which acts as a current-item cursor that each LookUp or ReadItem call moves.
 * HighlightStockCode sets HoldSelectedItem, which the save later passes to FindItemLine. The rest
 * covers key and menu handlers, pack and pallet prompts, a Details-versus-Items verify, and resize
 * handling.
 */
using MoonSharp.Interpreter;
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;
using System.Windows.Forms;

namespace SelbeNo
{
    public partial class gfrmItems : FormBase, IWideMode
    {
        /// <summary>
        /// Runs a full save of the entered item and calls exactly one of isTrue or isFalse at the
        /// end of each branch it handles directly. Quantity and bin checks may wait on dialogs, so
        /// every step after them runs inside their callbacks. The temporaries are locals captured
        /// by those lambdas, which is why they can be passed by ref into the check methods and
        /// still be read later.
        /// </summary>
        private void ActualProcessSaveAsync(Action isTrue, Action isFalse)
        {
            // Stocking quantity after carton multiplication; tmpStkQtyPer below keeps the
            // per-carton figure.
            decimal tmpStkQty = default;

            decimal tmpQty = default;

            decimal tmpStkQtyPer = default;

            decimal tmpQtyPer = default;



            string tmpMsg = string.Empty;

            // In lot-first scanning, the stock box can be empty while a lot is entered. The block
            // below resolves that case before the stock lookup.
            string tmpCode = tbStock.Text.TrimX();
            if (GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eLot &&
                string.IsNullOrEmpty(tmpCode) && !string.IsNullOrEmpty(tbLot.Text))
            {
                // A failed lot check aborts the save before any stock lookup is attempted.
                if (!cChain.CheckLot(tbLot.Text))
                {
                    isFalse();
                    return;
                }
                // tbStock is read again after CheckLot succeeds, so any stock code now in the box
                // is what gets looked up.
                tmpCode = tbStock.Text.TrimX();
            }

            string tmpLookUpError = string.Empty;
            string tmpCannotProcessMessage = string.Empty;

            // A failed lookup returns focus to the stock box. A successful lookup that still
            // returns a message shows that message in the stock box and goes on with the save.
            if (!LookupStockInItems(tmpCode, out tmpLookUpError, out tmpCannotProcessMessage))
            {
                DisplayError(tmpLookUpError);
                tbStock.Focus();
                isFalse();
                return;
            }
            if (!string.IsNullOrEmpty(tmpCannotProcessMessage))
            {
                tbStock.Text = tmpCannotProcessMessage;
            }

            // Blocks license-plated stock outside receiving. It fires only when an LP is in use,
            // the looked-up stock requires LP, and the program is not receiving.
            if (bLPInUse && GlobalInfo.StockLookup.LPRequired == gclsStockCodes.eYesNo.Yes & GlobalInfo.gblProgram != gclsInfo.eProgram.eReceiving)
            {
                DisplayError("Stock code is license plated!");
                isFalse();
                return;
            }

            tmpQty = 0M;
            tmpQtyPer = 0M;
            tmpStkQty = 0M;
            tmpStkQtyPer = 0M;
            // Starts at 1, so when no carton count is entered, the multiplications later leave the
            // quantities unchanged.
            decimal tmpCartons = 1M;
            string tmpSQty = string.Empty;
            // tbStkQty may not exist on this layout. When it is absent, the stocking quantity
            // stays 0 here.
            if (tbStkQty != null)
            {
                tmpSQty = tbStkQty.Text.TrimX();
                // Three rejections share one message path: not an integer, empty, or longer than
                // 12 characters. Any message set here focuses the stocking box and fails the save.
                if (!GlobalInfo.TryParseInt32(tmpSQty))
                {
                    tmpMsg = "Stocking quantity invalid";
                }
                else if (tmpSQty.Length == 0)
                {
                    tmpMsg = "Stocking quantity required";
                }
                else if (tmpSQty.Length > 12)
                {
                    tmpMsg = "Stocking quantity invalid";
                }
                if (!string.IsNullOrEmpty(tmpMsg))
                {
                    DisplayError(tmpMsg);
                    tbStkQty.Focus();
                    isFalse();
                    return;
                }
                tmpStkQty = Convert.ToDecimal(tmpSQty);
            }
            // An empty quantity becomes "0", so it is handled by the zero-quantity rules in
            // CheckQuantityDuringSaveAsync rather than failing as unparseable.
            tmpSQty = tbQty.Text.TrimX();
            if (tmpSQty.Length == 0)
            {
                tmpSQty = "0";
            }
            if (!GlobalInfo.TryParseDecimal(tmpSQty))
            {
                tmpMsg = "Quantity '" + tmpSQty + "' Invalid";
                DisplayError(tmpMsg);
                isFalse();
                return;
            }
            // The quantity may be decimal, unlike the stocking quantity and cartons, which must
            // pass the Int32 check.
            tmpQty = Convert.ToDecimal(tmpSQty);

            // CheckQuantityDuringSaveAsync writes "Quantity required" into tmpMsg before deciding.
            // The failure lambda at the end of this call shows that message and focuses tbQty.
            CheckQuantityDuringSaveAsync(ref tmpMsg, ref tmpQty, () =>
            {
                // Cleared because a zero quantity confirmed in the Verify dialog reaches here with
                // "Quantity required" still in tmpMsg.
                tmpMsg = string.Empty;
                if (tbCartons != null)
                {
                    tmpSQty = tbCartons.Text.TrimX();

                    // A blank carton box keeps tmpCartons at 1. Only a non-blank value that fails
                    // the Int32 check stops the save.
                    if (!string.IsNullOrEmpty(tmpSQty))
                    {
                        if (!GlobalInfo.TryParseInt32(tmpSQty))
                        {
                            tmpMsg = "Carton quantity invalid";
                        }
                        if (!string.IsNullOrEmpty(tmpMsg))
                        {
                            DisplayError(tmpMsg);
                            tbCartons.Focus();
                            isFalse();
                            return;
                        }
                        tmpCartons = Convert.ToDecimal(tmpSQty);
                    }
                }
                // For a catch-weight item with AutoOne split, the entered quantity becomes the
                // stocking quantity and the unit count is forced to 1. For example, 2.5 entered
                // gives tmpStkQty 2.5 and tmpQty 1. A non-catch-weight item always ends with a
                // stocking quantity of 0, whatever was parsed from tbStkQty.
                if (GlobalInfo.Items.CatchWeight)
                {
                    if (GlobalInfo.Options.SplitUOM == clsOptions.eSplitUOM.AutoOne)
                    {
                        tmpStkQty = tmpQty;
                        tmpQty = 1M;
                    }
                }
                else
                {
                    tmpStkQty = 0M;
                }

                string tmpBin = string.Empty;
                // tmpBin is filled synchronously inside CheckBinDuringSaveAsync before any
                // asynchronous check starts, so this lambda sees the final bin. With UseDefault
                // capture, that bin is the configured default rather than the typed one.
                CheckBinDuringSaveAsync(ref tmpBin, ref tmpMsg, tmpCode, () =>
                {
                    // tmpBinCheck narrows the later LookUp calls. It stays empty only when putting
                    // away or counting with a BinCapture other than Verify or Track, so those
                    // lookups then ignore the bin.
                    string tmpBinCheck = string.Empty;
                    if (GlobalInfo.gblDirection != GlobalInfo.Direction.PutAwayOrCount)
                    {
                        tmpBinCheck = tmpBin;
                    }
                    if (GlobalInfo.Options.BinCapture == clsOptions.eCapture.Verify)
                    {
                        tmpBinCheck = tmpBin;
                    }
                    if (GlobalInfo.Options.BinCapture == clsOptions.eCapture.Track)
                    {
                        tmpBinCheck = tmpBin;
                    }
                    string tmpLot = string.Empty;
                    // The lot is checked synchronously here, unlike quantity and bin. A failure
                    // sends the next focus to the Lot field.
                    if (!CheckLotDuringSave(ref tmpLot, ref tmpMsg, tmpCode, tmpBin))
                    {
                        DisplayError(tmpMsg);
                        NextField = eCurrentField.Lot;
                        isFalse();
                        return;
                    }
                    // Same narrowing rule as the bin: the lot is left out of lookups when putting
                    // away or counting, unless LotCapture is Validate.
                    string tmpLotCheck = string.Empty;
                    if (GlobalInfo.gblDirection != GlobalInfo.Direction.PutAwayOrCount)
                    {
                        tmpLotCheck = tmpLot;
                    }
                    if (GlobalInfo.Options.LotCapture == clsOptions.eLots.Validate)
                    {
                        tmpLotCheck = tmpLot;
                    }

                    string tmpSerial = string.Empty;
                    if (!CheckSerialDuringSave(ref tmpSerial, ref tmpMsg, tmpCode, tmpBinCheck, tmpLotCheck))
                    {
                        DisplayError(tmpMsg);
                        NextField = eCurrentField.Serial;
                        isFalse();
                        return;
                    }
                    // The per-carton values are taken before multiplying. For example, quantity 4
                    // and stocking quantity 2 with 3 cartons give QuantityPer 4, Quantity 12,
                    // StockingQtyPer 2 and StockingQty 6.
                    tmpStkQtyPer = tmpStkQty;
                    tmpStkQty *= tmpCartons;
                    tmpQtyPer = tmpQty;
                    tmpQty *= tmpCartons;

                    Lot = tmpLot;
                    Bin = tmpBin;
                    Serial = tmpSerial;
                    Quantity = tmpQty;
                    QuantityPer = tmpQtyPer;
                    StockingQty = tmpStkQty;
                    // StockingQtyPer takes the per-carton value held in tmpStkQtyPer, not the
                    // carton total.
                    StockingQtyPer = tmpStkQtyPer;
                    Cartons = tmpCartons;
                    // Copies lot, bin and serial into GlobalInfo.Details, where CheckLotDuringSave
                    // and CheckSerialDuringSave look for duplicates on later saves.
                    GlobalInfo.Details.Lot = tmpLot;
                    GlobalInfo.Details.Bin = tmpBin;
                    GlobalInfo.Details.Serial = tmpSerial;
                    bool tmpReLook = false;
                    // UpdateOtherPicks gets the serial and the current item line. It reports
                    // through tmpReLook whether the grid data must be reloaded, and a false result
                    // stops the save here.
                    if (!gmdlMain.UpdateOtherPicks(ref tmpReLook, GlobalInfo.Items.Line, tmpSerial))
                    {
                        isFalse();
                        return;
                    }
                    if (tmpReLook)
                    {
                        LoadData();
                    }
                    gmdlUtility.WriteDebug("ActualProcessSaveAsync", new string[]
                    {
                        GlobalInfo.Items.StockCode,
                        Bin,
                        Quantity.ToString(),
                        Lot,
                        Serial
                    });
                    // Matches the item by code plus whichever bin and lot narrowing applies.
                    // FindItemLine then uses the total quantity and HoldSelectedItem, the grid row
                    // chosen in HighlightStockCode, or -1 when none was chosen.
                    if (GlobalInfo.Items.LookUp(tmpCode, tmpBinCheck, tmpLotCheck))
                    {
                        if (GlobalInfo.Items.FindItemLine(tmpCode, tmpQty, HoldSelectedItem))
                        {
                            // The direction decides how the quantity is booked. Adding saves it,
                            // Pulling raises the expected quantity, and PutAwayOrCount converts
                            // weight and checks the quantity before saving.
                            switch (GlobalInfo.gblDirection)
                            {
                                case GlobalInfo.Direction.Adding:
                                    SaveQuantity(false);
                                    break;

                                case GlobalInfo.Direction.Pulling:
                                    GlobalInfo.Items.UpdateExpected(tmpQty);
                                    break;

                                case GlobalInfo.Direction.PutAwayOrCount:
                                    tmpQty = CheckQtyIsWeight(tmpQty);
                                    if (!GlobalInfo.Items.CheckQuantity(tmpQty))
                                    {
                                        isFalse();
                                        return;
                                    }
                                    // For manual serials with Simple serial capture, the quantity
                                    // is not saved here. dSimpleQty and dSimpleDone start a
                                    // serial-by-serial prompt, and the method reports success
                                    // before the normal clear-and-refresh steps run.
                                    if (GlobalInfo.Items.Serials == clsItem.eSerialType.Manual && GlobalInfo.Options.SerialCapture == clsOptions.eSerials.Simple)
                                    {
                                        dSimpleQty = tmpQty;
                                        dSimpleDone = 0.0M;
                                        AskSerial();
                                        isTrue();
                                        return;
                                    }
                                    SaveQuantity(false);
                                    break;
                            }
                        }
                    }
                    else if (AllowNewItem(tmpCode))
                    {
                        GlobalInfo.Items.Clear();
                        GlobalInfo.Items.ID = GlobalInfo.Status.ID;
                        GlobalInfo.Items.StockCode = tmpCode;
                        GlobalInfo.Items.Bin = tmpBin;
                        GlobalInfo.Items.AddNew();
                        GlobalInfo.Items.LookUp(tmpCode, tmpBinCheck, tmpLotCheck);
                        // A new line pulled is expected to be put away, as a line already held.
                        if (GlobalInfo.gblDirection == GlobalInfo.Direction.Pulling)
                            GlobalInfo.Items.UpdateExpected(tmpQty);
                        else
                            SaveQuantity(false);
                    }
                    else
                    {
                        DisplayError("No Match Found");
                        isFalse();
                        return;
                    }

                    // TextClear clears all inputs and moves focus to the next field. Otherwise the
                    // other inputs are kept and only the quantity is re-entered.
                    if (GlobalInfo.Info.TextClear)
                    {
                        ClearInputs();
                        bool tmpNext = SetNextField(true);
                        if (tmpNext)
                        {
                            CurrentField = NextField;
                            SetFocus();
                        }
                    }
                    else
                    {
                        CurrentField = eCurrentField.Qty;
                    }
                    tbQty.Text = string.Empty;
                    ValidResponse();
                    // For kit items, the grid is pointed at the parent line before LoadData runs,
                    // so the reload uses that view.
                    if (GlobalInfo.Items.Kit)
                    {
                        GlobalInfo.Items.ParentView = GlobalInfo.Items.ParentLine;
                    }
                    LoadData(CurrentField);
                    // Runs after the grid reload. It may close the current pack and then the tare.
                    CheckTarePack();
                    isTrue();
                }, () =>
                {
                    //previous function failed for some reason
                    if (!string.IsNullOrEmpty(tmpMsg))
                    {
                        // The bin check may fail without setting a message, for example in the
                        // asynchronous Ask/Track path, so the message is shown only when one
                        // exists.
                        DisplayError(tmpMsg);
                    }
                    NextField = eCurrentField.Bin;
                    isFalse();
                });
            }, () =>
            {
                //previous function failed for some reason
                DisplayError(tmpMsg);
                // Reached when the zero-quantity rules reject the quantity, including a declined
                // Verify prompt.
                tbQty.Focus();
                isFalse();

            });
        }

        /// <summary>
        /// Applies the sZeroAllowed rule to a zero quantity. "Yes" accepts it. "Verify" asks the
        /// user. "Button" accepts only when the quantity box's zero selection is set. Any other
        /// value rejects it. Non-zero quantities always pass. tmpMsg keeps "Quantity required" on
        /// every rejection and on the Verify path.
        /// </summary>
        private void CheckQuantityDuringSaveAsync(ref string tmpMsg, ref decimal tmpQty, Action isTrue, Action isFalse)
        {
            if (tmpQty == 0M)
            {
                tmpMsg = "Quantity required";
                if (sZeroAllowed == "Yes")
                {
                    tmpMsg = string.Empty;
                    isTrue();
                    return;
                }
                if (sZeroAllowed != "Button")
                {
                    if (sZeroAllowed != "Verify")
                    {

                        isFalse();
                        return;
                    }
                    // isTrue and isFalse are passed as the dialog's callbacks, so the user's
                    // answer decides whether the save continues. This method returns before the
                    // answer arrives.
                    MessageBoxAsync.Show("Verify zero quantity?", "Stock Take", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, isTrue, null, isFalse);


                    return;
                }

                if (tbQty.ZeroSelected)
                {
                    tmpMsg = string.Empty;
                    isTrue();
                    return;
                }
                isFalse();
            }
            else
            {
                isTrue();
            }
        }


        /// <summary>
        /// Runs only when pack checking is on and the code's box flag marks a pack. The tare end is
        /// nested in the pack-end callback, so it can only start after the pack has been ended.
        /// </summary>
        private void CheckTarePack()
        {
            if (bCheckPackTare && GlobalInfo.Codes.BoxFlagPack)
            {
                EndPackAsync(() =>
                {
                    if (GlobalInfo.Codes.BoxFlagTare)
                    {
                        EndTareAsync(null);
                    }
                });
            }
        }

        /// <summary>
        /// Fills Bin from tbBin, or with the configured default under UseDefault, then validates it
        /// according to BinCapture. Items without bins pass with whatever was typed, which may be
        /// empty. Msg is set only by the Verify branch.
        /// </summary>
        private void CheckBinDuringSaveAsync(ref string Bin, ref string Msg, string Code, Action isTrue, Action isFalse)
        {
            Msg = string.Empty;

            Bin = string.Empty;
            if (tbBin != null)
            {
                Bin = tbBin.Text.TrimX();
            }
            if (GlobalInfo.Items.Bins != gclsInfo.eYesNo.Yes)
            {
                isTrue();
                return;
            }
            switch (GlobalInfo.Options.BinCapture)
            {
                case clsOptions.eCapture.UseDefault:
                    Bin = GlobalInfo.Options.Bin;
                    isTrue();//true
                    return;

                // Ask and Track validate the bin typed in tbBin against the item's warehouse
                // through the same asynchronous check.
                case clsOptions.eCapture.Ask:
                    gmdlChecks.CheckBinAsync(
                        tbBin,
                        GlobalInfo.Items.Warehouse,
                        () => isTrue(), () => isFalse());
                    return;

                case clsOptions.eCapture.Track:
                    gmdlChecks.CheckBinAsync(
                        tbBin,
                        GlobalInfo.Items.Warehouse,
                        () => isTrue(),
                        () => isFalse());
                    return;

                // Verify requires the stock code and bin pair to exist for the item. This lookup
                // also moves the GlobalInfo.Items cursor.
                case clsOptions.eCapture.Verify:
                    if (!(GlobalInfo.Items.LookUp(Code, Bin)))
                    {
                        Msg = "Stock Code/Bin not found";
                        isFalse();//false
                        return;
                    }
                    isTrue();//true
                    return;

                default:
                    isTrue();//true
                    return;
            }
        }

        /// <summary>
        /// Returns the entered lot, with true when it is acceptable. Lots are skipped for items
        /// without lots or stock that is not traceable. Otherwise the lot must be non-empty, no
        /// longer than the LotKey template, unused when duplicate checking is on, and present under
        /// Validate capture.
        /// </summary>
        private bool CheckLotDuringSave(ref string Lot, ref string Msg, string Code, string Bin)
        {
            Msg = string.Empty;

            Lot = string.Empty;
            if (tbLot != null)
            {
                Lot = tbLot.Text.ToString().TrimX();
            }
            if (GlobalInfo.Items.Lots != gclsInfo.eYesNo.Yes)
            {
                return true;
            }
            if (GlobalInfo.StockLookup.Lots == gclsStockCodes.eLots.NotTraceable)
            { //There are no lots for this stock code
                return true;
            }
            if (string.IsNullOrEmpty(Lot))
            {
                Msg = "Lot Required";
                return false;
            }
            // The maximum lot length comes from the length of the LotKey string. For example, a
            // 10-character key rejects an 11-character lot.
            if (Lot.Length > GlobalInfo.Info.LotKey.Length)
            {
                Msg = "Invalid Lot Number";
                return false;
            }
            if (bCheckDupLots && GlobalInfo.Details.LotExists(Lot))
            {
                Msg = "Lot already selected";
                return false;
            }
            if (GlobalInfo.Options.LotCapture == clsOptions.eLots.Validate && !(GlobalInfo.Items.LookUp(Code, Bin, Lot)))
            {
                Msg = "Stock Code/Bin/Lot not found";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the trimmed serial, with true when it is acceptable. Checks are skipped for
        /// non-serial items unless SerialCapture is Accept. With Accept, an empty serial still
        /// reaches the duplicate and validate steps.
        /// </summary>
        private bool CheckSerialDuringSave(ref string Serial, ref string Msg, string Code, string Bin, string Lot)
        {
            Msg = string.Empty;

            Serial = string.Empty;
            if (tbSerial != null)
            {
                Serial = tbSerial.Text.Trim();
            }
            if (GlobalInfo.Items.Serials == clsItem.eSerialType.None && GlobalInfo.Options.SerialCapture != clsOptions.eSerials.Accept)
            {
                return true;
            }
            // Under the Yes and Validate capture modes, a serial is mandatory and limited to 20
            // characters.
            if (GlobalInfo.Options.SerialCapture == clsOptions.eSerials.Yes || GlobalInfo.Options.SerialCapture == clsOptions.eSerials.Validate)
            {
                if (Serial.Length == 0)
                {
                    Msg = "Serial Required";
                    return false;
                }
                else if (Serial.Length > 20)
                {
                    Msg = "Invalid Serial Number";
                    return false;
                }
            }
            if (bCheckDupSerials)
            {
                // When SameSerials is set, the item is first looked up by code, bin and lot before
                // the duplicate test runs against Details.
                if (GlobalInfo.Info.SameSerials)
                {
                    GlobalInfo.Items.LookUp(Code, Bin, Lot);
                }
                if (GlobalInfo.Details.SerialExists(Serial))
                {
                    Msg = "Serial already selected";
                    return false;
                }
            }
            // Under Validate, the serial must have a count of at least 1 from the options store to
            // be treated as allocated to the order.
            if (GlobalInfo.Options.SerialCapture == clsOptions.eSerials.Validate && GlobalInfo.Options.ReadInteger("Serial", Serial) < 1)
            {
                Msg = "Serial not allocated to order";
                return false;
            }
            return true;
        }


        /// <summary>
        /// A stock code may become a new line in two cases. The first is when the item allows new
        /// lines and the direction is not put-away/count. The second is in stock take or cycle
        /// counting with Track bin capture, when the code itself looks up.
        /// </summary>
        private bool AllowNewItem(string StockCode)
        {
            if (GlobalInfo.Items.AllowNew && GlobalInfo.gblDirection != GlobalInfo.Direction.PutAwayOrCount)
            {
                return true;
            }
            if (GlobalInfo.gblProgram != gclsInfo.eProgram.eStockTake && GlobalInfo.gblProgram != gclsInfo.eProgram.eCycleCounting)
            {
                return false;
            }
            if (GlobalInfo.Options.BinCapture != clsOptions.eCapture.Track)
            {
                return false;
            }
            return GlobalInfo.Items.LookUp(StockCode);
        }


        private void txtInput_KeyPress(object sender, KeyPressEventArgs e)
        {

            // Only Enter submits. The scan text is queued and processed, and an empty box just
            // keeps focus. All other keys pass through to the box.
            if (e.KeyChar == '\r' || e.KeyChar == '\n')//carriage return or line feed
            {
                e.Handled = true;
                if (txtInput.TextLength == 0)
                {
                    txtInput.Focus();
                    return;
                }
                GlobalInfo.gblScans.AddToQueue(txtInput.Text.Trim());
                InvokeProcessScans();
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Switching direction changes which booking branch a save takes, so the header is
        /// refreshed to show it.
        /// </summary>
        private void btnPut_Click(object sender, EventArgs e)
        {
            GlobalInfo.gblDirection = GlobalInfo.Direction.PutAwayOrCount;
            RefreshHeader();
        }

        private void btnPull_Click(object sender, EventArgs e)
        {
            GlobalInfo.gblDirection = GlobalInfo.Direction.Pulling;
            RefreshHeader();
        }

        private void cMenuScanEntry_Click(object sender, EventArgs e)
        {
            DisableMenu();
            Input.Show("Enter Scan:");
        }

        /// <summary>
        /// Called through BeginInvoke from Input_Accepted, so the pack is closed after the input
        /// handler has returned.
        /// </summary>
        private void PackStatusClosed()
        {
            GlobalInfo.Options.PackStatus = clsOptions.eStatus.eStatusClosed;
            RefreshHeader();
        }

        /// <summary>
        /// Handles an accepted input-box value by the field it was opened for. Pack and pallet
        /// fields save their option, then open the next box in the sequence, returning whenever a
        /// box is shown. The last step closes the pack or tare, or refreshes the header.
        /// Unrecognised fields are treated as a scan.
        /// </summary>
        private void Input_Accepted(clsInputBox Input, ref bool cancel)
        {
            EnableMenu();
            // Refocuses the current entry field before handling the value, but only for item-entry
            // fields up to Item8.
            if (CurrentField <= eCurrentField.Item8)
            {
                ResetFocus();
            }


            // An empty answer ends the handler without saving anything or advancing the field.
            if (string.IsNullOrEmpty(Input.ToString()))
            {
                return;
            }

            switch ((eCurrentField)Input.Field)
            {
                case eCurrentField.PackageTracking:
                    GlobalInfo.Options.SaveOption("PackTracking", GlobalInfo.Options.CurrentPack.ToString(), Input.ToString());
                    // Each ShowInputBox call that returns true ends this handler. The next
                    // accepted value re-enters with the new field and continues the sequence from
                    // there.
                    if (ShowInputBoxIfNotExists("Pack Mark", eCurrentField.PackMark, sPackMark, CLOSE, "PackMark", GlobalInfo.Options.CurrentPack.ToString()))
                    {
                        return;
                    }
                    if (ShowInputBox("Pack Code", eCurrentField.PackCode, sPackCode, CLOSE))
                    {
                        return;
                    }

                    if (ShowInputBox("Pack Dimensions", eCurrentField.PackDimensions, sPackDimensions, CLOSE))
                    {
                        return;
                    }
                    if (bPackageTracking)
                    {
                        GlobalInfo.Options.PackStatus = clsOptions.eStatus.eStatusClosed;
                        RefreshHeader();
                        break;
                    }
                    break;

                case eCurrentField.PackMark:
                    GlobalInfo.Options.SaveOption("PackMark", GlobalInfo.Options.CurrentPack.ToString(), Input.ToString());
                    if (ShowInputBox("Pack Code", eCurrentField.PackCode, sPackCode, CLOSE))
                    {
                        return;
                    }
                    if (ShowInputBox("Pack Dimensions", eCurrentField.PackDimensions, sPackDimensions, CLOSE))
                    {
                        return;
                    }
                    // When the pack mark was configured as the closing step (CLOSE), the pack is
                    // closed once the remaining boxes are done.
                    if (sPackMark == CLOSE)
                    {
                        GlobalInfo.Options.PackStatus = clsOptions.eStatus.eStatusClosed;
                        RefreshHeader();
                        break;
                    }
                    RefreshHeader();
                    break;

                case eCurrentField.PackCode:
                    GlobalInfo.Options.SaveOption("PackCode", GlobalInfo.Options.CurrentPack.ToString(), Input.ToString());
                    if (ShowInputBox("Pack Dimensions", eCurrentField.PackDimensions, sPackDimensions, CLOSE))
                    {
                        return;
                    }
                    if (sPackCode == CLOSE)
                    {
                        GlobalInfo.Options.PackStatus = clsOptions.eStatus.eStatusClosed;
                        RefreshHeader();
                        break;
                    }
                    RefreshHeader();
                    break;

                case eCurrentField.PackDimensions:
                    GlobalInfo.Options.SetDimensions(Input.ToString());
                    if (sPackDimensions == CLOSE)
                    {
                        GlobalInfo.Options.PackStatus = clsOptions.eStatus.eStatusClosed;
                        RefreshHeader();
                        break;
                    }
                    RefreshHeader();
                    break;

                case eCurrentField.PalletTracking:
                    // When verify tables are in use and the query parse matches the entered ID, an
                    // error is shown. The input box is reopened as required with NewField set, and
                    // cancel is set before returning.
                    if (GlobalInfo.Info.IsValue("Verify", "Tables", string.Empty, gclsInfo.eProgram.eVerify) && AskQuery.ParseVerifyQuery(Input.ToString()))
                    {
                        Window.mBoxError("ID already used");
                        Input.NewField = 18;
                        Input.Required = true;
                        cancel = true;
                        Input.Show();
                        return;
                    }
                    GlobalInfo.Options.SaveOption("PalletTracking", GlobalInfo.Options.CurrentTare.ToString(), Input.ToString());
                    if (ShowInputBoxIfNotExists("Pallet Mark", eCurrentField.PalletMark, sPalletMark, CLOSE, "PalletMark", GlobalInfo.Options.CurrentTare.ToString()))
                    {
                        return;
                    }
                    if (ShowInputBox("Pallet Code", eCurrentField.PalletCode, sPalletCode, CLOSE))
                    {
                        return;
                    }

                    if (ShowInputBox("Pallet Dimensions", eCurrentField.PalletDimensions, sPalletDimensions, CLOSE))
                    {
                        return;
                    }
                    // Each pallet step ends with CloseTare, given that step's setting.
                    CloseTare(sPalletTracking);
                    if (tbStock != null)
                    {
                        cChain.ForceFocus(tbStock);
                    }
                    break;

                case eCurrentField.PalletMark:
                    GlobalInfo.Options.SaveOption("PalletMark", GlobalInfo.Options.CurrentTare.ToString(), Input.ToString());
                    if (ShowInputBox("Pallet Code", eCurrentField.PalletCode, sPalletCode, CLOSE))
                    {
                        return;
                    }
                    if (ShowInputBox("Pallet Dimensions", eCurrentField.PalletDimensions, sPalletDimensions, CLOSE))
                    {
                        return;
                    }
                    CloseTare(sPalletMark);
                    break;

                case eCurrentField.PalletCode:
                    GlobalInfo.Options.SaveOption("PalletCode", GlobalInfo.Options.CurrentTare.ToString(), Input.ToString());
                    if (ShowInputBox("Pallet Dimensions", eCurrentField.PalletDimensions, sPalletDimensions, CLOSE))
                    {
                        return;
                    }
                    CloseTare(sPalletCode);
                    break;

                case eCurrentField.PalletDimensions:
                    GlobalInfo.Options.SaveOption("PalletDimensions", GlobalInfo.Options.CurrentTare.ToString(), Input.ToString());
                    CloseTare(sPalletDimensions);
                    break;


                case eCurrentField.Dimensions:
                    FieldOverride = eCurrentField.NoField;
                    GlobalInfo.Options.SetDimensions(Input.ToString());

                    // BeginInvoke queues PackStatusClosed on the form's message loop instead of
                    // running it inside this handler.
                    CallPackStatusClosed d = PackStatusClosed;
                    BeginInvoke(d);

                    break;

                default:
                    GlobalInfo.gblScans.AddToQueue(Input.ToString());
                    InvokeProcessScans();
                    break;
            }
            // After any handled value, focus moves on to the next field when the current field is
            // an item-entry field and SetNextField agrees.
            if (CurrentField <= eCurrentField.Item8 && SetNextField())
            {
                CurrentField = NextField;
                SetFocus();
            }
        }

        private void Input_Cancelled(clsInputBox sender, ref bool cancel)
        {
            EnableMenu();
            FieldOverride = eCurrentField.NoField;
        }

        /// <summary>
        /// Returns whether the stock box text matches an item. With NoCodesLookup false, the text
        /// is first translated through GlobalInfo.Codes, so a scanned alternate code resolves to
        /// its stock code. The lookup is closed again before returning.
        /// </summary>
        private bool CheckStock(bool NoCodesLookup)
        {
            string tmpStockCode = tbStock.Text.Trim();
            if (string.IsNullOrEmpty(tmpStockCode))
            {
                return false;
            }
            if (!NoCodesLookup && GlobalInfo.Codes.Lookup(tmpStockCode))
            {
                tmpStockCode = GlobalInfo.Codes.StockCode;
            }
            bool result = GlobalInfo.Items.LookUp(tmpStockCode);
            GlobalInfo.Items.CloseLookup();
            return result;
        }

        /// <summary>
        /// Runs when the stock field is accepted. It prepares the quantity box from the matched
        /// item and may prefill the bin. It then looks the item up again and sets whether the bin
        /// box is usable before highlighting matching grid rows.
        /// </summary>
        private void cChain_StockEvent(bool Valid)
        {
            if (!CheckStock(true))
            {
                return;
            }
            tbQty.Decimals = GlobalInfo.Items.Decimals;
            // With DefaultQty on, the quantity box is prefilled with the item's remaining
            // quantity.
            if (GlobalInfo.Options.DefaultQty == clsOptions.eYesNo.Yes)
            {
                tbQty.Text = GlobalInfo.Items.Remaining.ToString();
            }
            // The item's bin is assumed when lot is not the first scan, or when the lot box is
            // empty. Focus then goes back to the first field of the chain.
            if (bAssumeBin && tbBin != null)
            {
                bool tmpEmptyLot = false;
                if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eLot)
                {
                    tmpEmptyLot = true;
                }
                else if (tbLot != null && tbLot.Empty)
                {
                    tmpEmptyLot = true;
                }
                if (tmpEmptyLot)
                {
                    tbBin.Text = GlobalInfo.Items.Bin;
                    cChain.FirstFocus(true);
                }
            }
            string tmpStockCode = tbStock.Text.Trim();
            GlobalInfo.Items.LookUp(tmpStockCode);
            GlobalInfo.Items.CloseLookup();
            if (tbBin != null)
            {
                // The bin box is enabled only when it is visible and either the item uses bins or
                // the program is staged bin transfers.
                tbBin.Enabled = (tbBin.Visible && (GlobalInfo.Items.Bins == gclsInfo.eYesNo.Yes || GlobalInfo.gblProgram == gclsInfo.eProgram.eStagedBinTransfers));
                Window.SetFieldBkgrd(tbBin);
            }
            HighlightStockCode();
        }

        /// <summary>
        /// Selects the grid rows whose StockCode matches the stock box, ignoring case and
        /// surrounding spaces, and records the chosen row's Item in HoldSelectedItem for the save.
        /// HoldSelectedItem resets to -1 first, so it stays -1 when nothing matches.
        /// </summary>
        private void HighlightStockCode()
        {
            HoldSelectedItem = -1;
            DataTable CurrentGridDatatable = dgItems.DataSource as DataTable;
            // The grid may be sorted, so a sorted copy of the table is made. Its row positions
            // then match the grid's displayed row indices used by Select and UnSelect.
            if (!string.IsNullOrEmpty(dgItems.SortedOnColumn))
            {
                string SortAsc = " DESC";
                if (dgItems.SortedColumnAscending)
                {
                    SortAsc = " ASC";
                }

                DataView SortView = CurrentGridDatatable.DefaultView;
                SortView.Sort = dgItems.SortedOnColumn + SortAsc;
                CurrentGridDatatable = SortView.ToTable();
            }

            Action tmpAction = () =>
            {
                try
                {
                    if (CurrentGridDatatable == null)
                    {
                        return;
                    }
                    if (!(CurrentGridDatatable.Columns.Contains("StockCode")))
                    {
                        return;
                    }

                    int selectRecord = 0;
                    int stockCodeColumn = CurrentGridDatatable.Columns["StockCode"].Ordinal;
                    int line = -1;

                    dgItems.SuspendLayout();
                    foreach (DataRow dr in CurrentGridDatatable.Rows)
                    {

                        if (dr.ItemArray[stockCodeColumn].ToString().Trim().ToUpper() == tbStock.Text.Trim().ToUpper())
                        {
                            // Selecting a grid row can take focus, so the control that had focus
                            // is given it back.
                            Control tmpHoldFocus = ActiveControl;
                            dgItems.Select(selectRecord);
                            dgItems.CurrentRowIndex = selectRecord;
                            line = selectRecord;
                            ClickRow = selectRecord;
                            HoldSelectedItem = Convert.ToInt32(dr["Item"]);
                            if (tmpHoldFocus != ActiveControl)
                            {
                                tmpHoldFocus.Focus();
                            }
                        }
                        else
                        {
                            dgItems.UnSelect(selectRecord);
                        }
                        selectRecord++;
                    }


                    dgItems.Feature(line);
                }
                catch (Exception ex)
                {
                    gmdlUtility.WriteLog("Highlight Stock Error: " + ex.Message);
                }
                finally
                {
                    dgItems.ResumeLayout(true);
                }
            };

            string stockCode = tbStock.Text.Trim().ToUpper();


            // The selection dialog is used only when bSelectIfMultiple is on. Otherwise, or for an
            // empty code, the plain highlight runs.
            if (!bSelectIfMultiple || string.IsNullOrEmpty(stockCode))
            {
                tmpAction();
                return;
            }

            if (!string.IsNullOrEmpty(stockCode))
            {
                // Only rows for this code that are still short (Counted below Expected) count as
                // choices. Quotes are doubled for the filter expression. Fewer than two such rows
                // fall back to the plain highlight.
                string selectSQL = string.Format("StockCode = '{0}'", stockCode.Replace("'", "''")) + "  and Counted<Expected";
                DataTable filteredTab = dgItems.SelectRows(selectSQL);
                if (filteredTab.Rows.Count < 2)
                {
                    tmpAction();
                    return;
                }
                //Prompt with selection dialog
                gfrmSelectRecord selectStock = new gfrmSelectRecord(this, "Please Select", filteredTab, (rowSelected, colSeleted) =>
                {

                    DataRow selectedtable = rowSelected;
                    int selectRecord = 0;
                    int line = -1;

                    dgItems.SuspendLayout();
                    try
                    {
                        foreach (DataRow dr in CurrentGridDatatable.Rows)
                        {
                            if (Enumerable.SequenceEqual(dr.ItemArray, selectedtable.ItemArray))
                            {
                                Control tmpHoldFocus = ActiveControl;
                                dgItems.Select(selectRecord);
                                dgItems.CurrentRowIndex = selectRecord;
                                line = selectRecord;
                                HoldSelectedItem = Convert.ToInt32(dr["Item"]);
                                tmpHoldFocus.Focus();
                            }
                            else
                            {
                                dgItems.UnSelect(selectRecord);
                            }
                            selectRecord++;
                        }
                        dgItems.Feature(line);
                    }
                    finally
                    {
                        dgItems.ResumeLayout(true);
                    }

                }, tmpAction);
                selectStock.Show();
            }
        }


        /// <summary>
        /// Acts only while this form is current. After the stock check, a manual-serial scan with a
        /// quantity of exactly 1 saves at once, and a failed save clears inputs and returns to the
        /// serial field. Otherwise the scanned quantity is converted from the stock lookup's unit
        /// of measure to the item's.
        /// </summary>
        private void SerialCheck()
        {
            if (gmdlMain.CurrentForm != Name)
            {
                return;
            }
            if (!CheckStock(false))
            {
                DisplayError("No Match Found");
                ClearInputs();
                cChain.ToFocus = tbSerial;
                NextField = eCurrentField.Serial;
            }
            if (!string.IsNullOrEmpty(tbQty.Text))
            {
                if (Scan.SerialMethod == Scan.Method.Manual && Convert.ToDecimal(tbQty.Text) == 1M)
                {


                    ProcessSaveAsync(() => { }, () =>
                    {
                        ClearInputs();
                        cChain.ToFocus = tbSerial;
                        NextField = eCurrentField.Serial;
                    });


                    return;
                }
                tbQty.Text = GlobalInfo.StockLookup.ConvertUOM(Scan.Quantity, GlobalInfo.StockLookup.UOM, GlobalInfo.Items.UOM).ToString();
            }
        }

        /// <summary>
        /// Resets the screen: drops the pending query, clears inputs, extra info and errors, then
        /// moves focus to the next field when SetNextField allows.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            RemoveQuery();
            ClearInputs();
            UpdateAdditionalInfo();
            ClearError();
            bool tmpSetNext = SetNextField(true);
            if (tmpSetNext)
            {
                CurrentField = NextField;
                SetFocus();
            }
        }

        private void lblHeader_MouseClick(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// A user close (for example from the window's close box) is always cancelled. It is routed
        /// through Close_Selected only when the Close button is present, enabled and visible.
        /// </summary>
        private void gfrmItems_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                if (btnClose != null && btnClose.Enabled && btnClose.Visible)
                {
                    Close_Selected();
                }
            }
        }

        /// <summary>
        /// Runs the pick update for all lines, without a line or serial, and reloads the grid when
        /// it asks for a reload.
        /// </summary>
        private void MenuActionsPicks_Click(object sender, EventArgs e)
        {
            bool ReLook = false;
            gmdlMain.UpdateOtherPicks(ref ReLook);
            if (ReLook)
            {
                LoadData();
            }
        }

        private void MenuActionsVerify_Click(object sender, EventArgs e)
        {
            Verify();

            DisplayMessage("Verify Complete");
        }

        /// <summary>
        /// Checks the item lines against the saved details for the current status. Detail
        /// quantities are summed per Item, and each total must equal the line's Counted value, with
        /// Counted not above Expected. Every mismatching line is reported, and the result is false
        /// when any line fails.
        /// </summary>
        public bool Verify()
        {
            bool result = true;
            SqlCeCommand tmpSQLCmdSd = GlobalInfo.Details.Command;
            SqlCeDataReader tmpVerify = null;
            // Concatenating with string.Empty turns Status.Current into a string for the query.
            // Quotes are doubled before it is embedded.
            string tmpCurrent = string.Empty + GlobalInfo.Status.Current;
            try
            {
                tmpVerify = gmdlUtility.ExecuteReaderLocked(tmpSQLCmdSd, "SELECT DISTINCT Details.Item, Sum(Details.Quantity) AS Total FROM Details WHERE Details.ID='" + tmpCurrent.Replace("'", "''") + "' GROUP BY Details.Item");
            }
            catch
            {
            }
            // A query that failed to open leaves the reader null. The error then shows the item
            // currently held in GlobalInfo.Items.
            if (tmpVerify == null)
            {
                DisplayError("Verify error on stock code " + GlobalInfo.Items.StockCode + GlobalInfo.CrLf + "Expected = " + GlobalInfo.Items.Expected.ToString() + GlobalInfo.CrLf + "Counted = " + GlobalInfo.Items.Counted.ToString());
                gmdlUtility.WriteDebug("Verify", new string[]
                {
                        GlobalInfo.Status.ID,
                        GlobalInfo.Items.Line.ToString(),
                        GlobalInfo.Items.StockCode,
                        GlobalInfo.Items.ExpectedString(),
                        GlobalInfo.Items.Counted.ToString()
                });
                return false;
            }
            bool tmpRead = false;
            tmpRead = tmpVerify.Read();
            while (tmpRead)
            {
                // ReadItem moves GlobalInfo.Items to the detail's Item. For example, details of 3
                // and 2 sum to 5. That passes only if Counted is 5 and Expected is at least 5.
                GlobalInfo.Items.ReadItem(Convert.ToInt32(tmpVerify[0]));
                if (GlobalInfo.Items.Counted != Convert.ToDecimal(tmpVerify[1]) || GlobalInfo.Items.Counted > GlobalInfo.Items.Expected)
                {
                    DisplayError("Verify error on stock code " + GlobalInfo.Items.StockCode + GlobalInfo.CrLf + "Expected = " + GlobalInfo.Items.Expected.ToString() + GlobalInfo.CrLf + "Counted = " + GlobalInfo.Items.Counted.ToString() + GlobalInfo.CrLf + "Detail = " + tmpVerify[1].ToString());
                    gmdlUtility.WriteDebug("Verify", new string[]
                    {
                        GlobalInfo.Status.ID,
                        GlobalInfo.Items.Line.ToString(),
                        GlobalInfo.Items.StockCode,
                        GlobalInfo.Items.ExpectedString(),
                        GlobalInfo.Items.Counted.ToString()
                    });
                    result = false;
                }
                tmpRead = tmpVerify.Read();
            }
            tmpVerify.Close();
            return result;
        }

        /// <summary>
        /// Acts only while this form is current. It saves the window state into bMaximized, then
        /// re-centres the header and input panel and spreads the buttons across the panel width.
        /// </summary>
        private void gfrmItems_Resize(object sender, EventArgs e)
        {
            if (gmdlMain.CurrentForm != Name)
            {
                return;
            }
            Window.Save(this, ref bMaximized);
            SuspendLayout();
            Window.Center(lblHeader);
            if (cChain != null && cChain.MainPanel != null)
            {
                Window.Center(cChain.MainPanel);
            }
            Window.HDistributeWithWidthAdj(PanelBtns.Controls, PanelBtns.Width);
            ResumeLayout();
        }

        /// <summary>
        /// When resizing finishes, the window size is saved and CheckWideMode decides the layout
        /// for the new width.
        /// </summary>
        private void gfrmItems_ResizeEnd(object sender, EventArgs e)
        {
            if (gmdlMain.CurrentForm != Name)
            {
                return;
            }
            Window.Save(this);
            CheckWideMode();
        }


    }

}
