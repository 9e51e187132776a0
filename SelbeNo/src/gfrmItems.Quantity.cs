using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace SelbeNo
{
    public partial class gfrmItems : FormBase
    {
        /// <summary>
        /// Closes the current pack. If the pack is already closed, or no pack details need asking
        /// for, onReturn runs right away; otherwise it runs only after the details form is
        /// confirmed, and a cancel never calls it.
        /// </summary>
        private void EndPackAsync(Action onReturn)
        {
            // A closed pack needs no details, so only the continuation runs.
            if (GlobalInfo.Options.PackStatus == clsOptions.eStatus.eStatusClosed)
            {
                if (onReturn != null)
                {
                    onReturn();
                }
                return;
            }

            // All pack details are saved under the current pack number, captured once so every
            // field is stored against the same pack.
            string SubCode = GlobalInfo.Options.CurrentPack.ToString();
            gfrmInputMany EndPackForm = new gfrmInputMany(
                this,
                "Enter Pack Information",
                () =>
                {
                    ClosePack();
                    if (onReturn != null)
                    {
                        onReturn();
                    }
                    return;
                },
                () =>
                {
                    return;
                }
            );
            EndPackForm.Text = GlobalInfo.Translation.Translate("Pack Details");

            #region TrackingNumber
            // Tracking is only asked for when none is saved yet for this pack and tracking is
            // turned on.
            if (IfNotExists("PackTracking", SubCode) && bPackageTracking)
            {
                Action<string> action = delegate (string inputString)
                {
                    GlobalInfo.Options.SaveOption("PackTracking", SubCode, inputString);
                    return;
                };
                gfrmInputManyItem gfmiMISCL = new gfrmInputManyItem(
                    "Tracking Number",
                    true,
                    null,
                    eFieldType.Other,
                    action
                );
                gfmiMISCL.OnValidate = delegate (string inputString, CancelEventArgs e)
                {
                    // When the license plate check is on, the entered value must be an existing
                    // license plate or the field is rejected.
                    if (bPackTrackLPCheck && !AskQuery.ParseLPQuery(inputString, "Validate"))
                    {
                        Window.mBoxError("Pack license plate does not exist");
                        e.Cancel = true;
                    }
                    return;
                };
                EndPackForm.Items.Add(gfmiMISCL);
            }
            #endregion

            #region Mark
            // Mark is asked only when not already saved for this pack and the mark option is set
            // to be captured at close.
            if (IfNotExists("PackMark", SubCode) && sPackMark == CLOSE)
            {
                Action<string> action = delegate (string inputString)
                {
                    GlobalInfo.Options.SaveOption("PackMark", SubCode, inputString);
                    return;
                };
                gfrmInputManyItem gfmiMISCL = new gfrmInputManyItem(
                    "Mark",
                    true,
                    null,
                    eFieldType.Other,
                    action
                );
                gfmiMISCL.OnValidate = delegate (string inputString, CancelEventArgs e)
                {
                    if (bPackMarkLPCheck && !AskQuery.ParseLPQuery(inputString, "Validate"))
                    {
                        Window.mBoxError("Pack license plate does not exist");
                        e.Cancel = true;
                    }
                    return;
                };
                EndPackForm.Items.Add(gfmiMISCL);
            }
            #endregion

            #region PackCode
            if (sPackCode == CLOSE)
            {
                Action<string> action = delegate (string inputString)
                {
                    GlobalInfo.Options.SaveOption("PackCode", SubCode, inputString);
                    return;
                };
                gfrmInputManyItem gfmiMISCL = new gfrmInputManyItem(
                    "Code",
                    true,
                    null,
                    eFieldType.Other,
                    action
                );
                EndPackForm.Items.Add(gfmiMISCL);
            }
            #endregion

            #region PackWeight
            if (sPackWeight == CLOSE)
            {
                Action<string> action = delegate (string inputString)
                {
                    GlobalInfo.Options.SaveOption("PackWeight", SubCode, inputString);
                    return;
                };

                // A configured scale gets the weight item that can read from the scale; without
                // one the weight is typed in.
                if (GlobalInfo.Info.ScaleSelection != gclsInfo.eScaleSelection.None)
                {
                    EndPackForm.Items.Add(new gfrmInputManyWeightItem(
                        "Weight",
                        true,
                        null,
                        eFieldType.Other,
                        action
                    ));
                }
                else
                {
                    EndPackForm.Items.Add(new gfrmInputManyItem(
                        "Weight",
                        true,
                        null,
                        eFieldType.Other,
                        action
                    ));
                }
            }
            #endregion

            #region PackDimensions
            if (sPackDimensions == CLOSE)
            {
                Action<string> action = delegate (string inputString)
                {
                    GlobalInfo.Options.SetDimensions(inputString);
                    return;
                };
                gfrmInputManyItem gfmiMISCL2 = new gfrmInputManyItem(
                    "Dimensions",
                    true,
                    null,
                    eFieldType.Other,
                    action
                );
                EndPackForm.Items.Add(gfmiMISCL2);
            }
            #endregion

            // With fields to fill, ClosePack and onReturn run from the form's confirm action, so
            // this method must return here to avoid closing twice.
            if (EndPackForm.Items.Count > 0)
            {
                EndPackForm.Show();
                return;
            }

            // No fields needed, so the pack status is closed directly instead of through
            // ClosePack.
            PackStatusClosed();
            if (onReturn != null)
            {
                onReturn();
            }

            return;
        }

        /// <summary>
        /// Returns true when verification is off or the item uses neither lots nor bins; otherwise
        /// checks the lot, bin and quantity against stock for this item and line.
        /// </summary>
        private bool VerifyQty()
        {
            if (!GlobalInfo.Info.GetVerify(GlobalInfo.gblProgram))
            {
                // Not checking, return as true, it's fine
                return true;
            }

            // If not using lots or bins then going to skip the rest
            if (GlobalInfo.Items.Lots != gclsInfo.eYesNo.Yes && GlobalInfo.Items.Bins != gclsInfo.eYesNo.Yes)
            {
                return true;
            }

            // If they didn't select the bin, revert to the default bin
            if (string.IsNullOrEmpty(Bin))
            {
                // The default bin option is read once and cached; later calls reuse DefaultBin
                // even if the option changes.
                if (!DefaultBinChecked)
                {
                    DefaultBin = GlobalInfo.Options.ReadOption("Option", "BinDefault");
                    DefaultBinChecked = true;
                }
                Bin = DefaultBin;
            }

            // Check the passed in lot and bin to see if they currently exist in the database for the item
            return gmdlLots.VerifyLotBinQty(GlobalInfo.Items.Warehouse, GlobalInfo.Items.StockCode, Lot, Bin, Quantity, GlobalInfo.Items.Extra, GlobalInfo.Items.Line);
        }

        private void SaveQuantity()
        {
            SaveQuantity(true);
        }

        private void SaveQuantity(bool PerformLoadData)
        {

            // A failed verify returns without touching Details or posting anything.
            if (!VerifyQty())
            {
                // Error message will be shown in the VerifyLot() class item, so do not need to show it here
                return;
            }

            // Details are filled from the screen values before UpdatePickInfo and the transfer,
            // which may read them.
            GlobalInfo.Details.Lot = Lot;
            GlobalInfo.Details.Bin = Bin;
            GlobalInfo.Details.EnteredBin = Bin;
            GlobalInfo.Details.Serial = Serial;
            GlobalInfo.Details.Weight = Weight;

            // A failed pick update stops the save here, before any transfer, quantity update or
            // label printing happens.
            if (!gmdlMain.UpdatePickInfo(Quantity, Serial, Bin, sTransferBin, Lot))
            {
                return;
            }
            if (bPerformTransfer)
            {
                /*
                    The Pick bin and the LOT are already assigned on the item screen,
                    so no need to load into details
                */

                string BinTransferReference = sBinTransferFixedRef;

                // An unknown reference type falls through and keeps the fixed reference set above.
                switch (sBinTransferRef)
                {
                    case "SODisplay":
                        BinTransferReference = GlobalInfo.Info.SOKey.FormatValue(GlobalInfo.Items.Extra);
                        break;
                    case "SOKey":
                        BinTransferReference = GlobalInfo.Items.Extra;
                        break;
                    case "Employee":
                        BinTransferReference = GlobalInfo.Info.Employee;
                        break;
                    case "Device":
                        BinTransferReference = gmdlUtility.DeviceUserName;
                        break;

                }

                // The transfer quantity is converted with the item's UOM first; if the transfer
                // fails, nothing is saved and the quantity loop never runs.
                if (!gmdlMain.BinTransferOnPick(GlobalInfo.StockLookup.ConvertUOM(Quantity, GlobalInfo.Items.UOM),
                                                Bin,
                                                sTransferBin,
                                                Lot,
                                                BinTransferReference,
                                                bPerformEnhancedTransfer))
                {
                    return;
                }

                // After a successful transfer the pick is posted against the transfer bin, so both
                // the details and the local Bin must point to it before UpdateQty runs below.
                GlobalInfo.Details.Bin = sTransferBin;
                Bin = sTransferBin; // In this case, the post is based on this bin for the pick, so this needs to be set
            }

            /*
             * Following logic will take place if the system loads the Tares from the Item Screen, 
             * This is a change form previous logic which would take place on the Summary Screen.
             */

            clsOptions.eStatus TareStatus = GlobalInfo.Options.TareStatus;

            // Cartons below 1 is raised to 1 so the loop still records the quantity once. With
            // Cartons = 3 and QuantityPer = 4, UpdateQty runs three times with 4 each.
            if (Cartons < 1)
            {
                Cartons = 1;
            }
            // Each carton runs UpdateQty, and labels and LoadData when enabled, with the
            // per-carton quantities; a carton whose UpdateQty fails is skipped and the loop goes
            // on to the next one.
            for (int i = 0; i < Cartons; i++)
            {
                if (!gmdlMain.UpdateQty(QuantityPer, StockingQtyPer, Bin))
                {
                    continue;
                }
                // When several cartons are recorded, the pack is closed after each one so each
                // carton lands in its own pack; a single carton leaves the pack open.
                if (Cartons > 1)
                {
                    ClosePack();
                }
                if (bLabelsOnline)
                {
                    PrintLabels();
                }
                if (PerformLoadData)
                {
                    if (GlobalInfo.Items.Kit)
                    {
                        GlobalInfo.Items.ParentView = GlobalInfo.Items.ParentLine;
                    }
                    LoadData();
                }
            }

            // Determine if license plates should be made for quantities significant to the weights, if so, carry on
            CheckCartonLP();

            // Reset local variables
            Lot = string.Empty;
            Bin = string.Empty;
            Serial = string.Empty;
            Weight = 0;

            // A new pallet is only asked for when pallet tracking is open and the tare was already
            // closed before this save began; TareStatus was read before the quantity loop for that
            // reason.
            if (sPalletTracking == "open" && TareStatus == clsOptions.eStatus.eStatusClosed)
            {

                // We need to skip the first focus, because then we will get an endless
                // loop with the same message getting popped up on the screen
                cChain.SkipNextFirstFocus = true;
                // The first-focus skip must be set before EndTareAsync, or the same pallet prompt
                // would be raised again on focus in an endless loop.
                EndTareAsync(false, null);
            }
            return;
        }

        /// <summary>
        /// Receiving only. Creates license plates for the received quantity, split by each or by
        /// carton quantity. Each plate goes through master, detail and label posts, and a master or
        /// detail error stops the loop.
        /// </summary>
        private void CheckCartonLP()
        {
            if (GlobalInfo.gblProgram != gclsInfo.eProgram.eReceiving)
            {
                return;
            }

            if (CartonLP == LPBasis.None || !bCartonLP)
            {
                return;
            }

            // If a LP was used, then it is assumed they did not weight the individual LP items, so the weight is irrelevant
            if (bLPInUse && GlobalInfo.StockLookup.LPRequired == gclsStockCodes.eYesNo.No)
            {
                return;
            }

            // Grab the current received quantity (which has just been recorded, possibly softly)
            decimal QuantityCount = Quantity;

            // Collect the basis for the LP split
            decimal SplitUnit = Quantity;
            // Carton basis splits by the item's carton quantity; Each basis uses the whole
            // quantity, giving one plate.
            if (CartonLP == LPBasis.Carton)
            {
                SplitUnit = GlobalInfo.StockLookup.CartonQty();
            }

            // If the carton count is less than one, split by the quantity per
            if (SplitUnit < 1)
            {
                SplitUnit = QuantityPer;
            }

            // Let the user know that the system is making licence plates
            GlobalInfo.gblMessage.ShowMessage("Creating license plates");

            // Loop through all the units received, and create the correct number of License Plates
            while (QuantityCount > 0)
            {
                // Create the master LP trace in the database
                Post.Clear();

                Post.Container = sLPContainer;
                Post.PO = GlobalInfo.Items.Extra;
                Post.Warehouse = GlobalInfo.Items.Warehouse;

                GlobalInfo.WhseLookup.Lookup(GlobalInfo.Items.Warehouse);

                // The plate bin falls back to the item's bin when no bin was entered, and is only
                // set for bin-managed warehouses.
                if (GlobalInfo.WhseLookup.Bins)
                {
                    Post.Bin = Bin;
                    if (string.IsNullOrEmpty(Bin))
                    {
                        Post.Bin = GlobalInfo.Items.Bin;
                    }
                }
                Post.PerformLPMaster();

                // If error occured, do not proceed and let it ride
                if (Window.mBoxPostError())
                {
                    // Exit loop
                    break;
                }

                // Clear out the post table, and write to the database the license plate itself
                Post.Plate = string.Empty;
                Post.StockCode = GlobalInfo.Items.StockCode;
                Post.Quantity = SplitUnit;
                Post.Lot = Lot;
                Post.Serial = Serial;
                Post.PerformLPDetail();

                // If error occured, do not proceed and let is ride
                if (Window.mBoxPostError())
                {
                    // Exit loop
                    break;
                }

                // Print out the associated labels for the license plate
                Post.LabelType = "LICENSE PLATE";
                // Convert the LP number to the barcode value and save it in the post table as the plate number
                Post.Plate = Post.ParentPlate;
                Post.PerformEDISCL();

                // Send printing error if necessary
                if (Window.mBoxPostError())
                {
                    // Label printing errors will pop up a window for us, so 
                    // if error, lets just quit the for loop
                    QuantityCount = 0;
                }
                else
                {
                    QuantityCount = QuantityCount - SplitUnit;
                }
            }


            // Hide the message window after the license plate making is completed
            GlobalInfo.gblMessage.HideMessage();
            return;
        }

        private void PrintLabels()
        {
            Post.Clear();
            string label_name = " label printing error";

            switch (GlobalInfo.gblProgram)
            {
                case gclsInfo.eProgram.eReceiving:
                    Post.LabelType = "PURCHASE ORDER";
                    Post.PO = GlobalInfo.Items.Extra;
                    Post.AddExtra("SerialCheck", "No");
                    Post.AddExtra("LotCheck", "No");
                    label_name = "Receiving" + label_name;
                    break;
                case gclsInfo.eProgram.eShipping:
                    Post.LabelType = "ORDER PICK";
                    Post.SO = GlobalInfo.Items.Extra;
                    label_name = "Picking" + label_name;
                    break;
                case gclsInfo.eProgram.eBulkJobIssues:
                    Post.LabelType = "JOB ISSUE";
                    Post.Job = GlobalInfo.Items.Extra;
                    label_name = "Job issue" + label_name;
                    break;
            }

            Post.ID = GlobalInfo.Status.ID;
            Post.StockCode = GlobalInfo.Items.StockCode;
            Post.Warehouse = GlobalInfo.Items.Warehouse;
            Post.Lot = GlobalInfo.Details.Lot;
            Post.Bin = GlobalInfo.Details.Bin;
            Post.Serial = GlobalInfo.Details.Serial;
            Post.Quantity = GlobalInfo.Details.Quantity;
            Post.Line = GlobalInfo.Items.Line;

            GlobalInfo.gblMessage.ShowMessage("Printing Label");
            Post.PerformEDISCL();
            GlobalInfo.gblMessage.HideMessage();

            if (!string.IsNullOrEmpty(Post.ErrorMessage))
            {
                Window.mBoxError(Post.ErrorMessage, label_name);
            }
        }

        /// <summary>
        /// With quantity-as-weight, the entered value becomes the weight and the quantity counts as
        /// 1. Entering 12.5 gives Weight 12.5 and returns 1.
        /// </summary>
        private decimal CheckQtyIsWeight(decimal Quantity)
        {
            if (bQtyIsWeight)
            {
                Weight = Quantity;
                QuantityPer = 1;
                return 1;   // Return 1 instead of the quantity
            }

            return Quantity;
        }

        private void ProcessQty(decimal newQuantity)
        {
            if (!GlobalInfo.Items.CheckQuantity(newQuantity))
            {
                return;
            }

            // In change mode the entry is a new total, so only the difference from what is already
            // counted is recorded. Entering 10 with 6 counted records 4.
            if (ChangeQty)
            {
                Quantity = newQuantity - GlobalInfo.Items.Counted;
            }
            else
            {
                Quantity = newQuantity;
            }
            ChangeQty = false;

            QuantityPer = Quantity;

            StockingQty = Quantity;
            StockingQtyPer = StockingQty;

            // Check to see if bin, lot, serial, etc. ID needed before continue
            Cartons = 1;
            // Bin, lot, serial and pallet prompts are gathered into one form; confirming runs the
            // other-pick update and then saves, and cancelling zeroes the quantity.
            gfrmInputMany gfmConfirm = new gfrmInputMany(
                this,
                GlobalInfo.Translation.Translate("Item Details for") + " " + GlobalInfo.Items.StockCode,
                delegate ()
                {
                    EnableMenu();

                    CurrentField = eCurrentField.NoField;

                    bool bUpdateOtherPicks = false;
                    if (!gmdlMain.UpdateOtherPicks(ref bUpdateOtherPicks, GlobalInfo.Items.Line, Serial))
                    {
                        return;
                    }

                    SaveQuantity();
                },
                delegate ()
                {
                    EnableMenu();
                    CurrentField = eCurrentField.NoField;
                    Quantity = 0;
                    DisplayError("Input Cancelled");
                    return;
                }
            );

            // AskBin(false) only decides whether a bin is needed; it also clears Bin and may set
            // it from the clicked or default bin.
            if (AskBin(false))
            {
                string defaultBinString = string.Empty;
                if (bAssumeBin)
                {
                    defaultBinString = GlobalInfo.Items.Bin;
                }

                gfrmInputManyItem gfmiBin = new gfrmInputManyItem(
                    "Enter Bin",
                    true,
                    defaultBinString,
                    eFieldType.Bin,
                    delegate (string inputString)
                    {
                        Bin = inputString;
                        GlobalInfo.Details.Bin = Bin;
                    },
                    delegate ()
                    {
                        Bin = string.Empty;
                        GlobalInfo.Details.Bin = string.Empty;
                        return;
                    }
                );

                gfmiBin.OnValidateTB = delegate (TextBoxStyled inputTB, CancelEventArgs e)
                {
                    TextBoxStyled tbs = inputTB;
                    if (GlobalInfo.Info.GetCaseFlag)
                    {
                        tbs.Text = tbs.Text.ToUpper();
                    }
                    // The bin text is upper-cased before the check when case conversion is on, so
                    // the check sees the final value.
                    e.Cancel = !gmdlChecks.CheckBin(tbs);
                    return;
                };

                gfmConfirm.Items.Add(gfmiBin);
            }

            if (AskLot(false))
            {

                gfrmInputManyItem gfmiLot = new gfrmInputManyItem(
                    "Enter Lot",
                    true,
                    string.Empty,
                    eFieldType.Lot,
                    delegate (string inputString)
                    {
                        Lot = inputString;
                        GlobalInfo.Details.Lot = Lot;
                    },
                    delegate ()
                    {
                        Lot = string.Empty;
                        GlobalInfo.Details.Lot = string.Empty;
                        return;
                    }
                );

                gfmiLot.OnValidateTB = delegate (TextBoxStyled inputTB, CancelEventArgs e)
                {
                    string newString = inputTB.Text;

                    if (newString.Length == 0)
                    {
                        MessageBox.Show("Lot Required", "Lot Verification", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        e.Cancel = true;
                    }
                    else
                    {
                        // ValidateLot can change newString by ref, and the text box is given the
                        // resulting value.
                        if (!gmdlChecks.ValidateLot(ref newString))
                        {
                            MessageBox.Show("Invalid Lot", "Lot Verification", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            e.Cancel = true;
                        }
                        else if (GlobalInfo.Info.GetCaseFlag)
                        {
                            newString = newString.ToUpper();
                        }
                    }

                    inputTB.Text = newString;
                };

                gfmConfirm.Items.Add(gfmiLot);
            }

            AskSerialsLoad(gfmConfirm);

            #region Tare
            /*
                    With the new method of entering the tare number on the Item Screen, the system will now need to ask for the tare
                    number when collecting the various data thereby making the Tare option a priority on the Summary Screen (similar to the Carton Screen)
                    */
            if (AskTare(false))
            {
                gfrmInputManyItem gfmiTare = new gfrmInputManyItem(
                    "Enter pallet number",
                    true,
                    string.Empty,
                    eFieldType.Other,                    
                    delegate (string inputString)
                    {
                        // OnValidate has already confirmed the text parses as an integer, so Parse
                        // will not throw here.
                        GlobalInfo.Options.CurrentTare = int.Parse(inputString);
                    },
                    delegate ()
                    {
                        return;
                    }
                );

                gfmiTare.OnValidate = delegate (string inputString, CancelEventArgs e)
                {
                    bool didParse = GlobalInfo.TryParseInt32(inputString);

                    if (!didParse)
                    {
                        DisplayError("Invalid pallet number");
                        e.Cancel = true;
                    }
                };

                gfmiTare.OnValidateTB = delegate (TextBoxStyled inputTB, CancelEventArgs e) { 
                    inputTB.Text = inputTB.Text.Trim(); 
                    if (GlobalInfo.Info.GetCaseFlag) {
                        inputTB.Text = inputTB.Text.ToUpper();
                    }
                };

                gfmConfirm.Items.Add(gfmiTare);
            }
            #endregion

            // With prompts to fill, the save happens in the form's confirm delegate, so returning
            // here keeps the quantity from being saved twice.
            if (gfmConfirm.Items.Count > 0)
            {
                gfmConfirm.Show();
                return;
            }

            // Enable the ESC Key Action
            EnableMenu();

            bool bUpdateOtherPicks2 = false;
            if (!gmdlMain.UpdateOtherPicks(ref bUpdateOtherPicks2, GlobalInfo.Items.Line, Serial))
            {
                return;
            }

            // No input boxes, either because no lot or bin or serial numbers are required, just save quantity
            SaveQuantity();
            return;
        }

        #region Ask
        /// <summary>
        /// Adds one serial field, or one field per unit when dSimpleQty is set. With dSimpleQty 3
        /// the prompts read "1 of 3" to "3 of 3"; with dSimpleQty 0 the do-loop still adds one
        /// field.
        /// </summary>
        private void AskSerialsLoad(gfrmInputMany InputBox)
        {
            if (AskSerial(false))
            {
                decimal dSimpleN = 0;
                do
                {
                    string serialString = "Enter Serial";

                    if (dSimpleQty > 0)
                    {
                        serialString = serialString + " (" + (dSimpleN + 1).ToString() + " of " + dSimpleQty.ToString() + ")";
                    }

                    gfrmInputManyItem gfmiSerial = new gfrmInputManyItem(
                        serialString,
                        true,
                        string.Empty,
                        eFieldType.Serial,
                        delegate (string inputString)
                        {
                            Serial = inputString;
                            GlobalInfo.Details.Serial = Serial;
                            // Under simple quantity each serial stands for one unit.
                            if (dSimpleQty > 0)
                            {
                                Quantity = 1;
                            }
                            Serial = string.Empty;
                            GlobalInfo.Details.Serial = string.Empty;
                        },
                        delegate ()
                        {
                            Serial = string.Empty;
                            GlobalInfo.Details.Serial = string.Empty;
                            return;
                        }
                    );

                    gfmiSerial.OnValidate = delegate (string inputString, CancelEventArgs e)
                    {
                        // When duplicate checking is on, a serial already held in the details is
                        // refused.
                        if (bCheckDupSerials && GlobalInfo.Details.SerialExists(inputString))
                        {
                            DisplayError("Serial already selected");
                            e.Cancel = true;
                        }
                    };

                    gfmiSerial.OnValidateTB = delegate (TextBoxStyled inputTB, CancelEventArgs e)
                    {
                        string newString = inputTB.Text;

                        if (newString.Length == 0)
                        {
                            MessageBox.Show("Serial Required", "Serial Verification", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            e.Cancel = true;
                        }
                        else if (newString.Length > 20)
                        {
                            MessageBox.Show("Invalid Serial Number", "Serial Verification", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            e.Cancel = true;
                        }
                        else if (GlobalInfo.Info.GetCaseFlag)
                        {
                            newString = newString.ToUpper();
                        }

                        // Numeric serial keys are left-padded to 15 with zeros, so "123" becomes
                        // "000000000000123". The padding applies even when an empty entry has been
                        // refused.
                        if (GlobalInfo.Info.SerialKey.Key == gclsInfo.eKey.Numeric)
                        {
                            newString = newString.PadLeft(15, '0');
                        }

                        inputTB.Text = newString;
                    };

                    InputBox.Items.Add(gfmiSerial);

                    dSimpleN = dSimpleN + 1;
                } while (dSimpleQty > 0 && dSimpleQty > dSimpleN);
            }
        }

        private bool AskBin()
        {
            return AskBin(true);
        }
        /// <summary>
        /// Returns true only when a bin has to be entered. On false, Bin holds the clicked bin, the
        /// default bin or an empty string.
        /// </summary>
        private bool AskBin(bool showInput)
        {
            /*
             *  In the item bin requested is the Pick Bin, so why loading this into the bin variable
             *  can cause a whole lot of bins showing up and could cause decimal not allowed or item not
             *  found errors
             */

            Bin = string.Empty;
            // Check if bins are even used
            if (!GlobalInfo.Info.Bins) {
                return false;
            }

            // Use the bin from the bin list instead of prompting the user to enter a bin
            if (bBinSel)
            {
                // A bin picked from the list is used as is and no prompt is shown.
                if (!string.IsNullOrEmpty(sClickedBin))
                {
                    Bin = sClickedBin;
                    return false;
                }
            }

            // If the bin is set to be the default, otherwise it has to be blank
            if (GlobalInfo.Options.BinCapture == clsOptions.eCapture.UseDefault)
            {
                Bin = GlobalInfo.Options.Bin;
            }

            // If the option is specifically no, then let the empty bin be used
            if (GlobalInfo.Options.BinCapture == clsOptions.eCapture.DoNotAsk)
            {
                Bin = string.Empty;
            }

            // Check if the warehouse is even using bins
            GlobalInfo.WhseLookup.Lookup(GlobalInfo.Items.Warehouse);
            if (!GlobalInfo.WhseLookup.Bins)
            {
                return false;
            }

            // A prompt is needed when bins are required, or when asking once and no bin has been
            // set yet.
            if (GlobalInfo.Options.BinsRequired() || (GlobalInfo.Options.BinCapture == clsOptions.eCapture.AskOnce && string.IsNullOrEmpty(Bin)))
            {
                CurrentField = eCurrentField.BinInput;
                NextField = CurrentField;

                DisableMenu();

                // Display the bin ask dialog
                if (showInput)
                {
                    if (bAssumeBin)
                    {
                        BinInput.Text = GlobalInfo.Items.Bin;
                    }
                    BinInput.Show("Enter Bin for " + GlobalInfo.Items.StockCode, !bAssumeBin);
                }
                return true;
            }

            return false;
        }

        private bool AskLot()
        {
            return AskLot(true);
        }
        /// <summary>
        /// Returns true whenever the item uses lots and lot capture is not switched off; Lot is
        /// always cleared first.
        /// </summary>
        private bool AskLot(bool showInput)
        {
            Lot = string.Empty;

            // Check to see if lots are used
            if (GlobalInfo.Items.Lots == gclsInfo.eYesNo.No)
            {
                return false;
            }

            // Check to see if the scanning program is set to not ask for lots
            if (GlobalInfo.Options.LotCapture == clsOptions.eLots.No)
            {
                return false;
            }

            // Set the current field to LOT input
            CurrentField = eCurrentField.LotInput;

            DisableMenu();

            // Display the lot ask dialog
            if (showInput)
            {
                LotInput.Show("Enter Lot for " + GlobalInfo.Items.StockCode);
            }
            return true;
        }

        private bool AskSerial()
        {
            return AskSerial(true);
        }
        /// <summary>
        /// Serial is cleared first; the counter in the prompt uses dSimpleDone, the number already
        /// entered.
        /// </summary>
        private bool AskSerial(bool showInput)
        {
            Serial = string.Empty;

            // Check to see if this item is not using serials
            if (GlobalInfo.Items.Serials == clsItem.eSerialType.None)
            {
                return false;
            }

            // Check to see if the scanning program is set to not ask for serials
            if (GlobalInfo.Options.SerialCapture == clsOptions.eSerials.No)
            {
                return false;
            }

            // Set the current field to SERIAL input
            CurrentField = eCurrentField.SerialInput;


            DisableMenu();

            string serialString = "Enter Serial for " + GlobalInfo.Items.StockCode;
            if (dSimpleQty > 0)
            {
                serialString = serialString + " (" + (dSimpleDone + 1).ToString() + " of " + dSimpleQty.ToString() + ")";
            }

            // Display the serial ask dialog
            if (showInput)
            {
                SerialInput.Show(serialString);
            }
            return true;
        }

        private bool AskTare()
        {
            return AskTare(true);
        }
        /// <summary>
        /// Pallet number is asked only when the tare flag is set.
        /// </summary>
        private bool AskTare(bool showInput)
        {
            if (!bTareFlag)
            {
                return false;
            }

            // Set the current field to TARE input
            CurrentField = eCurrentField.TareNumber;


            DisableMenu();

            string tareString = "Enter pallet number for " + GlobalInfo.Items.StockCode;

            // Display the tare ask dialog
            if (showInput)
            {
                TareInput.Show(tareString);
            }
            return true;
        }
        #endregion

        /// <summary>
        /// With scan-to-first, the field becomes current only while it is empty; otherwise only
        /// while it has focus.
        /// </summary>
        private void CheckField(Control cntrl, eCurrentField Field)
        {
            // This field doesn't exist, do not attempt to have focus to it
            if (cntrl == null)
            {
                return;
            }
            if (bScanToFirst)
            {
                // Only continue if the control is empty
                if (!string.IsNullOrEmpty(cntrl.Text))
                {
                    return;
                }
            }
            else if (!cntrl.Focused)
            {
                // Otherwise, only continue if it has focus
                return;
            }

            // Set current field for all the boxes
            CurrentField = Field;
        }

        private void InputBoxDimensions()
        {
            DisableMenu();

            CurrentField = eCurrentField.Dimensions;
            // Field 13 selects the dimensions input mode on the shared input box.
            Input.Field = 13;
            Input.Show("Enter Dimensions :");

        }
    }
}
