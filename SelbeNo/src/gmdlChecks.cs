/*
 * Validates operator input from WinForms text boxes and copies accepted values into the shared
 * Post object, showing a message box and moving focus back to the box when a value is rejected.
 * Most Check methods first call CheckTB, which treats a null or disabled box as an automatic pass,
 * then apply a required test and a Validate method before writing the normalized value to Post
 * and, for some fields, back into the box. The Validate methods strip leading zeros from numeric
 * keys and enforce the lengths held in GlobalInfo.Info, while the Display methods only format
 * values. Warehouse, stock and bin checks consult lookup tables when those are loaded and let the
 * user accept unknown codes; their Async variants report through isTrue and isFalse callbacks
 * instead of a return value. Posting warnings, quantity overage and license plate settings are
 * also handled here, and the plate settings are cached in static fields until ResetLpCheckFields
 * clears them.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SelbeNo.myControls;
using static SelbeNo.gclsInfo;

namespace SelbeNo
{
    static class gmdlChecks
    {
        /// <summary>
        /// Padding and trim character: Validate strips leading instances of it from numeric keys,
        /// and ValidateLP adds them back when it left-pads the digit run to 15 characters.
        /// </summary>
        private const Char Zero = '0';
        /// <summary>
        /// Shared switch: when true, disabled boxes are validated instead of passing automatically.
        /// It affects every method that tests Enabled through CheckTB or directly, but not
        /// ValidateLPUserField, which reads Enabled on its own.
        /// </summary>
        public static Boolean IgnoreEnabledState = false;

        /// <summary>
        /// Outcome of a posting warning check: NoWarning means the error code was not raised,
        /// NoOverride means posting must stop, and Override means the warning was raised but
        /// accepted.
        /// </summary>
        public enum ePostWarning
        {
            NoWarning,
            NoOverride,
            Override
        }

        /// <summary>
        /// Returns true to mean "skip, treat as passed" when the box is null, or disabled while
        /// IgnoreEnabledState is false. Otherwise it returns false and hands back the trimmed text
        /// in Value, so callers go on validating only on false. On the skip path Value keeps
        /// whatever the caller put in it.
        /// </summary>
        static Boolean CheckTB(TextBox tb, ref String Value)
        {
            if (tb == null) return true; // not needed, pass;
            if ((tb.Enabled == false) && (IgnoreEnabledState == false)) return true; // not enabled, pass
            Value = Trimming.TrimX(tb.Text);
            return false;
        }

        /// <summary>
        /// Convenience overload that treats the sales order as required.
        /// </summary>
        public static Boolean CheckSO(TextBox tb) => CheckSO(tb, true);

        public static Boolean CheckSO(TextBox tb, Boolean Required)
        {
            String H = String.Empty;
            if (CheckTB(tb, ref H)) return true;

            // An empty optional value passes without touching the box or Post.SO, so any earlier
            // Post.SO stays in place.
            if ((Required == false) && (String.IsNullOrEmpty(H))) return true;

            if ((Required == true) && (String.IsNullOrEmpty(H)))
            {
                DisplayMsg("Sales Order Required");
                tb.Focus();
                return false;
            }

            // ValidateSO can rewrite H, since Validate formats numeric keys, so the rewritten form
            // is what ends up in the box and in Post.
            if (ValidateSO(ref H) == false)
            {
                DisplayMsg("Invalid Sales Order");
                tb.Focus();
                return false;
            }

            // Writing the value back keeps the displayed text identical to the posted value.
            tb.Text = H;
            Post.SO = H;
            return true;
        }

        public static Boolean CheckSOLine(TextBox tb) => CheckSOLine(tb, true);

        public static Boolean CheckSOLine(TextBox tb, Boolean Required)
        {
            string H = string.Empty;
            if (CheckTB(tb, ref H)) return true;

            if ((Required == false) && (string.IsNullOrEmpty(H))) return true;

            if ((Required == true) && (String.IsNullOrEmpty(H)))
            {
                DisplayMsg("Sales Order Line Required");
                tb.Focus();
                return false;
            }

            if (ValidateSOLine(ref H) == false)
            {
                DisplayMsg("Invalid Sales Order Line");
                tb.Focus();
                return false;
            }

            tb.Text = H;
            Post.SOLine = H;
            return true;
        }

        /// <summary>
        /// The purchase order is required whenever the box is checked. Unlike CheckSO, the
        /// normalized value goes only to Post.PO, and the box text is not rewritten.
        /// </summary>
        public static Boolean CheckPO(TextBox tb)
        {
            String H = String.Empty;
            if (CheckTB(tb, ref H)) return true;

            if (String.IsNullOrEmpty(H))
            {
                DisplayMsg("Purchase Order Required");
                tb.Focus();
                return false;
            }

            if (ValidatePO(ref H) == false)
            {
                DisplayMsg("Invalid Purchase Order");
                tb.Focus();
                return false;
            }

            Post.PO = H;
            return true;
        }

        /// <summary>
        /// Checks and normalizes a sales order against SOKey; see Validate for how numeric keys are
        /// treated.
        /// </summary>
        public static Boolean ValidateSO(ref String SO)
        {
            return Validate(ref SO, GlobalInfo.Info.SOKey);
        }

        /// <summary>
        /// Formats a stored sales order for display only; nothing is validated and no message is
        /// shown.
        /// </summary>
        public static String DisplaySO(String SO)
        {
            return GlobalInfo.Info.SOKey.FormatValue(SO);
        }

        public static Boolean ValidateDispatch(ref String DN)
        {
            return Validate(ref DN, GlobalInfo.Info.MDNKey);
        }

        public static Boolean ValidateSOLine(ref String SOLine)
        {
            return Validate(ref SOLine, GlobalInfo.Info.SOLineKey);
        }

        public static Boolean ValidatePO(ref String PO)
        {
            return Validate(ref PO, GlobalInfo.Info.POKey);
        }

        public static Boolean ValidateCustomer(ref String Customer)
        {
            return Validate(ref Customer, GlobalInfo.Info.CustomerKey);
        }

        public static String DisplayPO(String PO)
        {
            return GlobalInfo.Info.POKey.FormatValue(PO);
        }

        public static String DisplayCustomer(String Customer)
        {
            return GlobalInfo.Info.CustomerKey.FormatValue(Customer);
        }

        /// <summary>
        /// Same flow as CheckPO: the value is required, and the normalized value is written only to
        /// Post.GRN.
        /// </summary>
        public static Boolean CheckGRN(TextBox tb)
        {
            String H = String.Empty;
            if (CheckTB(tb, ref H)) return true;

            if (String.IsNullOrEmpty(H))
            {
                DisplayMsg("Goods Receipt Note Required");
                tb.Focus();
                return false;
            }

            if (ValidateGRN(ref H) == false)
            {
                DisplayMsg("Invalid Goods Receipt Note");
                tb.Focus();
                return false;
            }

            Post.GRN = H;
            return true;
        }

        public static Boolean ValidateGRN(ref String GRN)
        {
            return Validate(ref GRN, GlobalInfo.Info.GRNKey);
        }

        /// <summary>
        /// The accepted value is stored in Post.Reference, the same field CheckRef sets, so
        /// whichever of the two runs last decides the posted reference.
        /// </summary>
        public static Boolean CheckInspectionReference(TextBox tb)
        {
            String H = string.Empty;
            if (CheckTB(tb, ref H)) return true;

            if (String.IsNullOrEmpty(H))
            {
                DisplayMsg("Inspection Reference Required");
                tb.Focus();
                return false;
            }

            if (ValidateInspectionReference(ref H) == false)
            {
                DisplayMsg("Invalid Inspection Reference");
                tb.Focus();
                return false;
            }

            Post.Reference = H;
            return true;
        }

        public static Boolean ValidateInspectionReference(ref String InsRef)
        {
            return Validate(ref InsRef, GlobalInfo.Info.InspectionKey);
        }

        /// <summary>
        /// Required job number; on success only Post.Job is written, and the box text stays as
        /// typed.
        /// </summary>
        public static Boolean CheckJob(TextBox tb)
        {
            String H = string.Empty;
            if (CheckTB(tb, ref H)) return true;

            if (String.IsNullOrEmpty(H))
            {
                DisplayMsg("Job Number Required");
                tb.Focus();
                return false;
            }

            if (ValidateJob(ref H) == false)
            {
                DisplayMsg("Invalid Job Number");
                tb.Focus();
                return false;
            }

            Post.Job = H;
            return true;
        }

        public static Boolean ValidateJob(ref String Job)
        {
            return Validate(ref Job, GlobalInfo.Info.JobKey);
        }

        /// <summary>
        /// Rejects null or empty input outright. For a numeric key, leading zeros are stripped
        /// before the length test, so they never count toward key.Length; other keys test the full
        /// text and are returned unchanged.
        /// </summary>
        public static Boolean Validate(ref String value, InfoKey key)
        {
            if (String.IsNullOrEmpty(value))
                return false;
            String Temp = value;
            if (key.Key == eKey.Numeric)
                Temp = Temp.TrimStart(new char[] { Zero });
            if (Temp.Length > key.Length)
                return false;
            // A numeric value that is not all zeros must also pass TryParseInt32 on the original
            // text, and value is then replaced by FormatValue of the stripped digits. With a
            // numeric key of length 6, "000123" strips to "123", passes 3 <= 6, parses, and
            // becomes FormatValue("123"). "0000" strips to empty, skips this branch, and returns
            // true unchanged.
            if ((key.Key == eKey.Numeric) && (String.IsNullOrEmpty(Temp) == false))
            {
                if (GlobalInfo.TryParseInt32(value) == false)
                    return false;
                value = key.FormatValue(Temp);
                return true;
            }
            return true;
        }

        public static Boolean ValidatePalletCarton(ref String PalletCarton)
        {
            return Validate(ref PalletCarton, GlobalInfo.Info.PalleteCartonKey);
        }

        public static String DisplayJob(String Job)
        {
            return GlobalInfo.Info.JobKey.FormatValue(Job);
        }

        /// <summary>
        /// Any non-empty text of at most three characters is accepted; its content is not otherwise
        /// checked.
        /// </summary>
        public static Boolean CheckOperation(TextBox tb)
        {
            String H = String.Empty;
            if (CheckTB(tb, ref H)) return true;

            Boolean B = true;
            if (String.IsNullOrEmpty(H)) B = false;
            if (H.Length > 3) B = false;
            if (B == false)
            {
                DisplayMsg("Invalid Operation");
                tb.Focus();
                return false;
            }

            Post.Operation = H;
            return true;
        }

        /// <summary>
        /// Copies the raw box text to Post.Supplier without trimming, an enabled check or
        /// validation, and returns true.
        /// </summary>
        public static Boolean CheckSupplier(TextBox tb)
        {
            Post.Supplier = tb.Text;
            return true;
        }

        /// <summary>
        /// Starts from the current Post.Warehouse, so a skipped box leaves it unchanged. When the
        /// box is checked, the trimmed text is stored even if validation fails, because CheckTB
        /// fills W before ValidateWH runs.
        /// </summary>
        public static Boolean CheckWH(TextBox tb)
        {
            String W = Post.Warehouse;

            Boolean B = TestWH(tb, ref W);
            Post.Warehouse = W;

            return B;
        }

        /// <summary>
        /// Same flow as CheckWH, applied to Post.DestinationWarehouse.
        /// </summary>
        public static Boolean CheckDestinationWH(TextBox tb)
        {
            String W = Post.DestinationWarehouse;

            Boolean B = TestWH(tb, ref W);
            Post.DestinationWarehouse = W;

            return B;
        }

        /// <summary>
        /// Same flow as CheckWH, applied to Post.IssueWarehouse.
        /// </summary>
        public static Boolean CheckIssueWH(TextBox tb)
        {
            String W = Post.IssueWarehouse;

            Boolean B = TestWH(tb, ref W);
            Post.IssueWarehouse = W;

            return B;
        }

        /// <summary>
        /// ValidateWH shows the messages; this method adds only the focus change on failure.
        /// </summary>
        static Boolean TestWH(TextBox tb, ref String Whse)
        {
            if (CheckTB(tb, ref Whse)) return true; // no value to check, pass any check
            if (ValidateWH(Whse) == false)
            {
                tb.Focus();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Callback form of TestWH. A skipped box calls isTrue at once; otherwise the trimmed
        /// warehouse goes to ValidateWHAsync, and a failure moves focus to the box before isFalse
        /// runs.
        /// </summary>
        static void TestWHAsync(TextBox tb, ref String Whse, Action isTrue, Action isFalse)
        {
            if (CheckTB(tb, ref Whse))
            {
                isTrue();
                return;
            }
            ValidateWHAsync(Whse, () => isTrue(), () =>
            {
                tb.Focus();
                isFalse();
            });
        }


        /// <summary>
        /// Empty and over-length values fail with a message. A value that passes both but is
        /// missing from a loaded warehouse lookup goes to a Yes/No prompt. If the user declines, H
        /// is still empty, so DisplayMsg shows nothing more. When the lookup is not loaded, any
        /// value of valid length passes.
        /// </summary>
        public static Boolean ValidateWH(String Whse)
        {
            Boolean B = true;
            String H = String.Empty;
            if (String.IsNullOrEmpty(Whse))
            {
                H = "Warehouse Required";
                B = false;
            }
            else if (Whse.Length > GlobalInfo.Info.WarehouseLength)
            {
                H = "Invalid Warehouse";
                B = false;
            }

            if ((B == true) && (GlobalInfo.WhseLookup.Loaded == true))
                if (GlobalInfo.WhseLookup.Lookup(Whse) == false)
                    B = Verify("Warehouse");

            if (B == false)
                DisplayMsg(H);

            return B;
        }

        /// <summary>
        /// Same rules as ValidateWH, but the result goes to isTrue or isFalse, and an unknown
        /// warehouse is confirmed through VerifyAsync instead of a blocking prompt.
        /// </summary>
        public static void ValidateWHAsync(String Whse, Action isTrue, Action isFalse)
        {
            if (String.IsNullOrEmpty(Whse))
            {
                DisplayMsg("Warehouse Required");
                isFalse();
                return;
            }
            if (Whse.Length > GlobalInfo.Info.WarehouseLength)
            {
                DisplayMsg("Invalid Warehouse");
                isFalse();
                return;
            }
            if ((GlobalInfo.WhseLookup.Loaded == true) && (GlobalInfo.WhseLookup.Lookup(Whse) == false))
            {
                VerifyAsync("Warehouse", () => isTrue(), () => isFalse());
                return;
            }
            isTrue();
        }

        /// <summary>
        /// Defaults both SetPost and DisplayError to true.
        /// </summary>
        public static Boolean CheckStk(TextBox tb)
        {
            return CheckStk(tb, true, true);
        }

        public static Boolean CheckStk(TextBox tb, Boolean SetPost)
        {
            return CheckStk(tb, SetPost, true);
        }

        public static Boolean CheckStk(TextBox tb, Boolean SetPost, Boolean DisplayError)
        {
            String Stk = String.Empty;
            if (CheckTB(tb, ref Stk)) return true; // no value to check, pass any check

            String H = String.Empty;
            // An empty value gets the required message, and a value over 30 characters replaces it
            // with the invalid message. The 30-character limit is fixed here rather than read from
            // GlobalInfo.Info.
            if (String.IsNullOrEmpty(Stk))
                H = "Stock Code Required";
            if (Stk.Length > 30)
                H = "Invalid Stock Code";
            // DisplayError false suppresses only the message; focus still returns to the box.
            if (String.IsNullOrEmpty(H) == false)
            {
                if (DisplayError == true)
                    DisplayMsg(H);
                tb.Focus();
                return false;
            }

            // A code missing from a loaded stock lookup is rejected only if the user declines the
            // prompt; an unloaded lookup lets any code of valid length through.
            if (GlobalInfo.StockLookup.Loaded == true)
                if (GlobalInfo.StockLookup.Lookup(Stk) == false)
                    if (Verify("Stock Code") == false)
                    {
                        tb.Focus();
                        return false;
                    }
            // With SetPost false, callers can validate a stock code without changing
            // Post.StockCode.
            if (SetPost == true)
                Post.StockCode = Stk;
            return true;
        }

        /// <summary>
        /// Mirrors CheckStk. When an unknown code needs a prompt, Post.StockCode is set only inside
        /// the Yes callback, and the method returns right after starting the prompt so the trailing
        /// isTrue is not reached as well.
        /// </summary>
        internal static void CheckStkAsync(TextBox tb, bool SetPost, bool DisplayError, Action isTrue, Action isFalse)
        {
            String Stk = String.Empty;
            if (CheckTB(tb, ref Stk))
            {
                isTrue();
                return;
            }

            String H = String.Empty;
            if (String.IsNullOrEmpty(Stk))
                H = "Stock Code Required";
            if (Stk.Length > 30)
                H = "Invalid Stock Code";
            if (String.IsNullOrEmpty(H) == false)
            {
                if (DisplayError == true)
                    DisplayMsg(H);
                tb.Focus();
                isFalse();
                return;
            }

            if (GlobalInfo.StockLookup.Loaded == true)
                if (GlobalInfo.StockLookup.Lookup(Stk) == false)
                {
                    VerifyAsync("Stock Code", () =>
                        {
                            if (SetPost == true)
                                Post.StockCode = Stk;
                            isTrue();
                        }, () =>
                        {
                            tb.Focus();
                            isFalse();
                        });
                    return;
                }
            if (SetPost == true)
                Post.StockCode = Stk;
            isTrue();
        }

        public static Boolean CheckBin(TextBox tb)
        {
            // Checks the bin against the warehouse currently held in Post.Warehouse.
            return CheckBin(tb, Post.Warehouse);
        }

        /// <summary>
        /// Post.Bin is seeded from its current value, so a skipped box leaves it as it is, while a
        /// checked box stores the trimmed text whatever the outcome.
        /// </summary>
        public static Boolean CheckBin(TextBox tb, String Warehouse)
        {
            String B = Post.Bin;

            Boolean Result = TestBin(tb, ref B, Warehouse);
            Post.Bin = B;

            return Result;
        }

        /// <summary>
        /// temp is captured by both callbacks and also passed by ref, so the text that CheckTB
        /// writes into it during TestBinAsync is what the callbacks store in Post.Bin, on success
        /// and failure alike. When the box is skipped, Post.Bin is stored back in its TrimX form.
        /// </summary>
        internal static void CheckBinAsync(TextBox tb, string Warehouse, Action isTrue, Action isFalse)
        {
            string temp = Trimming.TrimX(Post.Bin);
            TestBinAsync(tb, ref temp, Warehouse, () => { Post.Bin = temp; isTrue(); }, () => { Post.Bin = temp; isFalse(); });
        }

        /// <summary>
        /// Same flow as CheckBin, applied to Post.DestinationBin.
        /// </summary>
        public static Boolean CheckDestinationBin(TextBox tb, String Warehouse)
        {
            String B = Post.DestinationBin;

            Boolean Result = TestBin(tb, ref B, Warehouse);
            Post.DestinationBin = B;

            return Result;
        }

        public static Boolean TestBin(TextBox tb, ref String Bin, String Warehouse)
        {
            if (CheckTB(tb, ref Bin)) return true; // no value to check, any check passes
            // When the Bins setting is off, any bin passes, including an empty one.
            if (GlobalInfo.Info.Bins == false) return true;

            String H = string.Empty;
            if (String.IsNullOrEmpty(Bin)) H = "Bin Required";
            // The over-length message wins over the required message, and it includes the rejected
            // text.
            if (Bin.Length > GlobalInfo.Info.BinLength) H = "Invalid Bin - " + Bin;
            if (String.IsNullOrEmpty(H) == false)
            {
                DisplayMsg(H);
                tb.Focus();
                return false;
            }

            // In Query bin table mode, an unloaded lookup is passed to gmdlBins.UpdateBins with
            // this bin before any lookup is tried.
            if ((GlobalInfo.BinLookup.Loaded == false) && (GlobalInfo.Info.BinTable == gclsInfo.eBinTable.Query))
                gmdlBins.UpdateBins(Bin);

            if (GlobalInfo.BinLookup.Loaded == true)
            {
                Boolean Passed = GlobalInfo.BinLookup.Lookup(Bin, Warehouse);

                // A miss in Query mode triggers one UpdateBins call and a single retry of the
                // lookup.
                if ((Passed == false) && (GlobalInfo.Info.BinTable == gclsInfo.eBinTable.Query))
                {
                    gmdlBins.UpdateBins(Bin);
                    Passed = GlobalInfo.BinLookup.Lookup(Bin, Warehouse);
                }

                // After a final miss, Select mode lets the user accept the unknown bin, and every
                // other mode rejects it with an "Unknown Bin" message.
                if (Passed == false)
                    switch (GlobalInfo.Info.BinTable)
                    {
                        case gclsInfo.eBinTable.Select:
                            if (Verify("Bin : " + Bin) == false)
                            {
                                tb.Focus();
                                return false;
                            }
                            break;
                        default:
                            DisplayMsg("Unknown Bin - " + Bin);
                            tb.Focus();
                            return false;
                    }
            }
            // If the lookup is still not loaded, the bin passes on its length alone.
            return true;
        }

        /// <summary>
        /// Callback version of TestBin. Unlike TestBin it never calls gmdlBins.UpdateBins, so in
        /// Query mode an unloaded lookup lets the bin pass, and a miss goes straight to the
        /// "Unknown Bin" rejection.
        /// </summary>
        internal static void TestBinAsync(TextBox tb, ref string Bin, string Warehouse, Action isTrue, Action isFalse)
        {
            if (CheckTB(tb, ref Bin))
            {
                isTrue();
                return;
            }

            if (GlobalInfo.Info.Bins == false)
            {
                isTrue();
                return;
            }

            string H = string.Empty;
            if (String.IsNullOrEmpty(Bin)) H = "Bin Required";
            if (Bin.Length > GlobalInfo.Info.BinLength) H = "Invalid Bin - " + Bin;
            if (String.IsNullOrEmpty(H) == false)
            {
                DisplayMsg(H);
                tb.Focus();
                isFalse();
                return;
            }

            if (GlobalInfo.BinLookup.Loaded == true)
            {
                if (GlobalInfo.BinLookup.Lookup(Bin, Warehouse) == false)
                    switch (GlobalInfo.Info.BinTable)
                    {
                        case gclsInfo.eBinTable.Select:
                            VerifyAsync("Bin : " + Bin, () => isTrue(), () => { tb.Focus(); isFalse(); });
                            break;
                        default:
                            DisplayMsg("Unknown Bin - " + Bin);
                            tb.Focus();
                            isFalse();
                            break;
                    }
                else
                    isTrue();
            }
            else
                isTrue();
        }

        public static Boolean ValidateLot(ref String Lot)
        {
            return Validate(ref Lot, GlobalInfo.Info.LotKey);
        }

        public static Boolean CheckLot(TextBox tb)
        {
            // Lots are optional by default.
            return CheckLot(tb, false);
        }

        public static Boolean CheckLot(TextBox tb, Boolean Required)
        {
            String H = String.Empty;
            if (CheckTB(tb, ref H)) return true;

            // With Required true, no separate empty test exists. Validate rejects the empty
            // string, so the user sees "Invalid Lot".
            if ((Required == false) && (String.IsNullOrEmpty(H))) return true;

            if (ValidateLot(ref H) == false)
            {
                DisplayMsg("Invalid Lot");
                tb.Focus();
                return false;
            }

            Post.Lot = H;
            return true;
        }

        public static Boolean ValidateReq(ref String Req)
        {
            return Validate(ref Req, GlobalInfo.Info.ReqKey);
        }

        /// <summary>
        /// A requisition is optional: empty text passes and leaves Post untouched. A valid value is
        /// stored in Post.PO.
        /// </summary>
        public static Boolean CheckReq(TextBox tb)
        {
            String H = String.Empty;
            if (CheckTB(tb, ref H)) return true;

            if (String.IsNullOrEmpty(H)) return true;

            if (ValidateReq(ref H) == false)
            {
                DisplayMsg("Invalid Requisition");
                tb.Focus();
                return false;
            }

            Post.PO = H;
            return true;
        }

        public static String DisplaySerial(String Serial)
        {
            return GlobalInfo.Info.SerialKey.FormatValue(Serial);
        }

        public static Boolean ValidateSerial(ref String Serial)
        {
            return Validate(ref Serial, GlobalInfo.Info.SerialKey);
        }

        public static Boolean CheckSerial(TextBox tb)
        {
            String H = string.Empty;
            if (CheckTB(tb, ref H)) return true;

            Boolean B = true;
            String HH = string.Empty;

            // The required message applies only when the stock lookup reports that serial numbers
            // are tracked in some way.
            if ((GlobalInfo.StockLookup.Serials != gclsStockCodes.eSerials.None) && (String.IsNullOrEmpty(H)))
            {
                B = false;
                HH = "Serial Number Required";
            }

            // Validate also rejects empty text, so for an empty box this branch runs too, and its
            // message is the one shown.
            if (ValidateSerial(ref H) == false)
            {
                B = false;
                HH = "Invalid Serial Number";
            }

            if (B == false)
            {
                DisplayMsg(HH);
                tb.Focus();
                return false;
            }

            // Both Post.Serial and the box receive the normalized serial.
            Post.Serial = H;
            tb.Text = H;
            return true;
        }

        public static Boolean ValidateGIT(ref String GIT)
        {
            return Validate(ref GIT, GlobalInfo.Info.GITKey);
        }

        public static Boolean CheckQty(QuantityTextBox tb)
        {
            // Defaults to rejecting zero and naming the field "quantity" in the message.
            return CheckQty(tb, false, "quantity");
        }

        public static Boolean CheckQty(QuantityTextBox tb, Boolean AllowZero)
        {
            return CheckQty(tb, AllowZero, "quantity");
        }

        public static Boolean CheckQty(QuantityTextBox tb, Boolean AllowZero, String Description)
        {
            if (tb == null) return true;
            if ((tb.Enabled == false) && (IgnoreEnabledState == false)) return true;
            Decimal Q = tb.Quantity;
            // The control's own Valid flag carries its parse result; zero is added as a failure
            // only when AllowZero is false.
            Boolean Valid = tb.Valid;

            if ((Q == Decimal.Zero) && (AllowZero == false))
                Valid = false;

            if (Valid == false)
            {
                DisplayMsg("Invalid " + Description);
                tb.Focus();
                return false;
            }

            // Both the quantity and the unit of measure come from the control.
            Post.Quantity = tb.Quantity;
            Post.UOM = tb.UOM;
            return true;
        }

        public static Boolean CheckQty(int iMult, TextBox tb)
        {
            return CheckQty(iMult, tb, false);
        }

        public static Boolean CheckQty(int iMult, TextBox tb, Boolean AllowZero)
        {
            if (tb == null) return true;
            if ((tb.Enabled == false) && (IgnoreEnabledState == false)) return true;
            String H = tb.Text.Trim();
            Boolean B = true;

            // Text longer than 11 characters is rejected even if it parses as a decimal.
            if ((String.IsNullOrEmpty(H)) && (AllowZero == false))
                B = false;
            else if ((GlobalInfo.TryParseDecimal(H) == false) || (H.Length > 11))
                B = false;
            else if ((Convert.ToDecimal(H) == Decimal.Zero) && (AllowZero == false))
                B = false;

            if (B == false)
            {
                DisplayMsg("Invalid Quantity");
                tb.Focus();
                return false;
            }

            // An iMult above 1 scales the posted quantity: iMult 12 with "2" posts 24. A
            // multiplier of 1, 0 or less posts the entered value unchanged.
            Post.Quantity = (iMult > 1 ? Convert.ToDecimal(H) * iMult : Convert.ToDecimal(H));
            return true;
        }

        /// <summary>
        /// Value is 0 on every path that does not reach the parse, including skipped boxes. This
        /// method reports failures as "Invalid Quantity" and writes nothing to Post.
        /// </summary>
        public static Boolean CheckInteger(TextBox tb, Boolean AllowZero, out Int32 Value)
        {
            Value = 0;
            if (tb == null) return true;
            if ((tb.Enabled == false) && (IgnoreEnabledState == false)) return true;
            String H = tb.Text.Trim();
            Boolean B = true;

            if ((String.IsNullOrEmpty(H)) && (AllowZero == false))
                B = false;
            else
                if ((GlobalInfo.TryParseInt32(H) == false) || (H.Length > 11))
                B = false;
            else
            {
                Value = Convert.ToInt32(H);
                if ((Value == 0) && (AllowZero == false)) B = false;
            }

            if (B == false)
            {
                DisplayMsg("Invalid Quantity");
                tb.Focus();
                return false;
            }

            return true;
        }

        public static Boolean CheckRef(TextBox tb)
        {
            // Post.Reference is set to the configured default first, so a null or disabled box
            // posts RefValue instead of an older reference.
            Post.Reference = GlobalInfo.Info.RefValue;

            String H = string.Empty;
            if (CheckTB(tb, ref H)) return true; // no value to check, pass any check

            Boolean Passed = true;
            String Msg = string.Empty;

            // Length is tested before presence, and an empty value fails only when the Reference
            // setting is eRequired.
            if (H.Length > GlobalInfo.Info.ReferenceLength) { Msg = "Reference too long"; Passed = false; }
            else if ((GlobalInfo.Info.Reference == gclsInfo.eReference.eRequired) && (String.IsNullOrEmpty(H))) { Msg = "Reference Required"; Passed = false; }

            if (Passed == false)
            {
                DisplayMsg(Msg);
                tb.Focus();
                return false;
            }

            Post.Reference = H;
            return true;
        }

        public static Boolean CheckNote(TextBox tb)
        {
            // As in CheckRef, the default NoteValue is posted first so a skipped box still leaves
            // a notation.
            Post.Notation = GlobalInfo.Info.NoteValue;

            String H = string.Empty;
            if (CheckTB(tb, ref H)) return true; // no value to check, pass any check

            Boolean Passed = true;
            String Msg = string.Empty;

            // The Notation setting uses the same eReference values as references to decide whether
            // an empty value is allowed.
            if (H.Length > GlobalInfo.Info.NotationLength) { Msg = "Notation too long"; Passed = false; }
            else if ((GlobalInfo.Info.Notation == gclsInfo.eReference.eRequired) && (String.IsNullOrEmpty(H))) { Msg = "Notation Required"; Passed = false; }

            if (Passed == false)
            {
                DisplayMsg(Msg);
                tb.Focus();
                return false;
            }

            Post.Notation = H;
            return true;
        }

        public static Boolean CheckRevRel(TextBox tbRev, TextBox tbRel)
        {
            // Both checks are skipped unless ECC is enabled globally and the current stock lookup
            // does not report ECC as No.
            if (GlobalInfo.Info.ECC == gclsInfo.eECC.None) return true;
            if (GlobalInfo.StockLookup.ECC == gclsStockCodes.eYesNo.No) return true;

            String H = string.Empty, Rev = string.Empty, Rel = string.Empty;

            if (CheckTB(tbRev, ref H)) return true; // no value to check, pass any check

            if (String.IsNullOrEmpty(H))
            {
                DisplayMsg("Revision Required");
                tbRev.Focus();
                return false;
            }

            // Post.Revision is written before the release is examined, so a failing release still
            // leaves the revision posted.
            Rev = H;
            Post.Revision = Rev;

            // Only the Release ECC mode asks for a release. A skipped release box passes and
            // leaves Post.Release as it was.
            if (GlobalInfo.Info.ECC != gclsInfo.eECC.Release)
                return true;

            if (CheckTB(tbRel, ref H)) return true; // no value to check, pass any check

            if (String.IsNullOrEmpty(H))
            {
                DisplayMsg("Release Required");
                tbRel.Focus();
                return false;
            }

            Rel = H;
            Post.Release = Rel;
            return true;
        }

        public static Boolean CheckRoute(TextBox tb)
        {
            String H = string.Empty;
            if (CheckTB(tb, ref H)) return true; // no value to check, pass any check

            // Empty text passes and is posted as empty. Non-empty text must be a single character
            // that TryParseInt32 accepts.
            if (String.IsNullOrEmpty(H) == false)
            {
                if ((GlobalInfo.TryParseInt32(H) == false) || (H.Length > 1))
                {
                    DisplayMsg("Invalid Route");
                    tb.Focus();
                    return false;
                }
            }

            Post.Route = H;
            return true;
        }

        public static Boolean CheckTicket(TextBox tb)
        {
            String H = string.Empty;
            if (CheckTB(tb, ref H)) return true; // no value to check, pass any check

            // A ticket is optional; only non-empty text is checked against TicketKey.
            if (String.IsNullOrEmpty(H)) return true;

            if (Validate(ref H, GlobalInfo.Info.TicketKey) == false)
            {
                DisplayMsg("Invalid Ticket Number");
                tb.Focus();
                return false;
            }

            Post.Ticket = H;
            return true;
        }

        public static Boolean CheckDate(TextBox tb, ref String PostField)
        {
            String H = string.Empty;
            if (CheckTB(tb, ref H)) return true; // no value to check, pass any check

            Boolean B = true;
            DateTime dt = new DateTime();

            // Empty text passes and leaves PostField unchanged. Accepted dates are written as
            // yyyy-MM-dd.
            if (String.IsNullOrEmpty(H)) return true;

            // DateTime.Parse uses the current culture; the compact-format fallback runs only when
            // it throws.
            try
            {
                dt = DateTime.Parse(H);
            }
            catch
            {
                try
                {
                    switch (H.Length)
                    {
                        // Eight characters starting "20" are read as yyyyMMdd, and any other eight
                        // as MMddyyyy, so "12252024" becomes "2024/12/25".
                        case 8:
                            if (H.StartsWith("20"))
                                dt = Convert.ToDateTime(H.Substring(0, 4) + "/" + H.Substring(4, 2) + "/" + H.Substring(6, 2));
                            else
                                dt = Convert.ToDateTime(H.Substring(4, 4) + "/" + H.Substring(0, 2) + "/" + H.Substring(2, 2));
                            break;
                        // Ten characters get one more Convert.ToDateTime attempt on the raw text.
                        case 10:
                            dt = Convert.ToDateTime(H);
                            break;
                        case 6:
                            // Six characters name a month: a leading "20" means yyyyMM, otherwise
                            // MMyyyy.
                            if (H.StartsWith("20"))
                                dt = Convert.ToDateTime(H.Substring(0, 4) + "/" + H.Substring(4, 2) + "/01");
                            else
                                dt = Convert.ToDateTime(H.Substring(2, 4) + "/" + H.Substring(0, 2) + "/01");
                            // The first of the month is moved to the last day: "022024" builds
                            // 2024/02/01, one month later is 2024/03/01, and one day back gives
                            // 2024/02/29.
                            dt = dt.AddMonths(1);
                            dt = dt.AddDays(-1);
                            break;
                        default:
                            B = false;
                            break;
                    }
                }
                catch
                {
                    // A conversion failure in any fallback marks the date invalid instead of
                    // throwing.
                    B = false;
                }
            }

            if (B == false)
            {
                DisplayMsg("Invalid date");
                tb.Focus();
                return false;
            }

            PostField = dt.ToString("yyyy-MM-dd");
            return true;
        }

        public static Boolean CheckLP(TextBox tb)
        {
            // Defaults: show errors, post to Plate rather than ParentPlate, and require a value.
            return CheckLP(tb, true, false, true);
        }

        public static Boolean CheckLP(TextBox tb, Boolean DisplayError)
        {
            return CheckLP(tb, DisplayError, false, true);
        }

        public static Boolean CheckLP(TextBox tb, Boolean DisplayError, Boolean ParentPlate, Boolean Required)
        {
            String H = string.Empty;
            if (CheckTB(tb, ref H)) return true; // no value to check, pass any check

            String Msg = string.Empty;

            if (String.IsNullOrEmpty(H))
            {
                if (Required == true) Msg = "License Plate Required";
            }
            else if (ValidateLP(ref H) == false) Msg = "Invalid License Plate";

            // DisplayError false suppresses both the message and the focus change, unlike
            // CheckStk, which still moves focus.
            if (String.IsNullOrEmpty(Msg) == false)
            {
                if (DisplayError)
                {
                    DisplayMsg(Msg);
                    tb.Focus();
                }
                return false;
            }

            // An empty optional plate also reaches this point, so it clears both the box and the
            // posted plate.
            tb.Text = H;
            // ParentPlate decides which Post field receives the normalized plate.
            if (ParentPlate)
                Post.ParentPlate = H;
            else
                Post.Plate = H;
            return true;
        }

        /// <summary>
        /// Formats for display by running ValidateLP in display mode, which can shorten the zero
        /// padding to the configured digit count; the validity result is ignored.
        /// </summary>
        public static String DisplayLP(String Plate)
        {
            if (String.IsNullOrEmpty(Plate)) return String.Empty;
            String H = Plate;
            ValidateLP(ref H, true);
            return H;
        }

        /// <summary>
        /// The plate settings below are read from GlobalInfo.Info on the first ValidateLP call and
        /// reused until ResetLpCheckFields clears this flag.
        /// </summary>
        static Boolean bLpCheckFieldsLoaded = false;
        static Boolean bReformatNumeric;
        static Boolean bAllowCustomNum;
        static Boolean bAllowCustomAlpha;
        static Int32 iLeadingAlpha;
        static Int32 iNumericDigits;

        /// <summary>
        /// Forces the next ValidateLP call to read the plate settings again.
        /// </summary>
        public static void ResetLpCheckFields()
        {
            bLpCheckFieldsLoaded = false;
        }

        public static Boolean ValidateLP(ref String Plate)
        {
            return ValidateLP(ref Plate, false);
        }

        public static Boolean ValidateLP(ref String Plate, Boolean Display)
        {
            if (bLpCheckFieldsLoaded == false)
            {
                bReformatNumeric = GlobalInfo.Info.IsNotNo("LPReformatNumeric");
                bAllowCustomAlpha = GlobalInfo.Info.IsYes("LPAllowCustomAlpha");
                bAllowCustomNum = GlobalInfo.Info.IsYes("LPAllowCustomNumeric");
                iLeadingAlpha = GlobalInfo.Info.FindIfExists("LPLeadingAlpha");
                iNumericDigits = GlobalInfo.Info.FindIfExists("LPNumericDigits", gclsInfo.eProgram.eUnknown, 15);
                // A zero setting falls back to 15, the same width the digit run is padded to.
                if (iNumericDigits == 0) iNumericDigits = 15;
                bLpCheckFieldsLoaded = true;
            }
            // Empty input is the only case that returns false; every other path accepts the plate.
            if (String.IsNullOrEmpty(Plate)) return false;
            String H = Plate;

            String Alpha = String.Empty, Leading = String.Empty, Trailing = String.Empty, Numeric = String.Empty;

            // Splits the plate into Leading (characters before the first digit), Alpha (the first
            // run of digits) and Trailing (everything from the next non-digit on, digits
            // included). For example, "LP123A4" gives Leading "LP", Alpha "123" and Trailing "A4".
            for (Int32 i = 0; i <= H.Length - 1; i++)
            {
                if (Char.IsDigit(H[i]) == false)
                {
                    if (String.IsNullOrEmpty(Alpha))
                        Leading += H[i];
                    else
                        Trailing += H[i];
                }
                else
                {
                    if (String.IsNullOrEmpty(Trailing))
                        Alpha += H[i];
                    else
                        Trailing += H[i];
                }
            }
            // Each early return accepts the plate unchanged: no digits at all; reformatting off
            // and the plate is digits only; custom numeric allowed with no leading characters; or
            // custom alpha allowed with more leading characters than the LPLeadingAlpha setting
            // plus one, such as a setting of 2 with Leading "ABCD".
            if (String.IsNullOrEmpty(Alpha)) return true;
            if ((bReformatNumeric == false) && (String.IsNullOrEmpty(Leading)) && (String.IsNullOrEmpty(Trailing))) return true;
            if ((bAllowCustomNum == true) && (String.IsNullOrEmpty(Leading))) return true;
            if ((bAllowCustomAlpha == true) && (Leading.Length - 1 > iLeadingAlpha)) return true;

            String tmpPlate = String.Empty;
            // Otherwise the digits are left-padded with zeros to 15, so "LP123" becomes
            // "LP000000000000123". In display mode with 6 numeric digits, only the last 6 are
            // kept, giving "LP000123".
            tmpPlate = Alpha.PadLeft(15, Zero);
            if (Display) tmpPlate = tmpPlate.Substring(15 - iNumericDigits);

            Plate = Leading + tmpPlate + Trailing;
            return true;
        }

        public static Boolean CheckShipment(TextBox tb)
        {
            return CheckShipment(tb, true);
        }

        public static Boolean CheckShipment(TextBox tb, Boolean DisplayError)
        {
            String H = string.Empty;
            if (CheckTB(tb, ref H)) return true; // no value to check, pass any check

            String Msg = string.Empty;
            if (String.IsNullOrEmpty(H))
                Msg = "Shipment Required";
            else
                if (ValidateShipment(ref H) == false)
                    Msg = "Invalid Shipment";

            if (String.IsNullOrEmpty(Msg) == false)
            {
                DisplayMsg(Msg);
                tb.Focus();
                return false;
            }

            tb.Text = H;
            // The validated text is converted to Int32 for Post.Shipment, and the box shows the
            // same text.
            Post.Shipment = Convert.ToInt32(H);
            return true;
        }

        public static Boolean ValidateShipment(ref String Shipment)
        {
            // Shipment uses a fixed nine-character numeric key built here rather than a configured
            // one, so leading zeros are dropped and up to nine significant digits are allowed.
            return Validate(ref Shipment, new InfoKey("ShipmentKey", 9) { ilength = 9, Key = eKey.Numeric, bKeySet = true });
        }

        /// <summary>
        /// Shipping and wave picking format the value as a sales order, receiving as a purchase
        /// order and bulk job issues as a job; any other program returns the input unchanged.
        /// </summary>
        public static String ReformBasedOnProgram(String Info)
        {
            String H = Info;
            switch (GlobalInfo.gblProgram)
            {
                case eProgram.eShipping:
                    H = DisplaySO(H);
                    break;
                case eProgram.eWavePicking:
                    H = DisplaySO(H);
                    break;
                case eProgram.eReceiving:
                    H = DisplayPO(H);
                    break;
                case eProgram.eBulkJobIssues:
                    H = DisplayJob(H);
                    break;
            }
            return H;
        }

        /// <summary>
        /// Folds one warning into a running result: NoOverride sticks once set, NoWarning keeps the
        /// previous value, and otherwise the new answer wins. A previous Override with this code
        /// not raised stays Override, while the same Override followed by an Ask answered No
        /// becomes NoOverride.
        /// </summary>
        public static ePostWarning CheckPostWarning(Int32 Warning, String Message, String Prefix, ePostWarning PreviousPostWarning)
        {
            if (PreviousPostWarning == ePostWarning.NoOverride)
                return ePostWarning.NoOverride; // if something already said no no override no matter what

            ePostWarning H = CheckPostWarning(Warning, Message, Prefix);

            if (H == ePostWarning.NoWarning)
                return PreviousPostWarning; // don't override it

            return H; // either noOverride or Override
        }

        public static ePostWarning CheckPostWarning(Int32 Warning, String Message, String Prefix)
        {
            if (Post.ErrorExists(Warning) == false)
                return ePostWarning.NoWarning; // doesn't exist, not fatal 

            // The action for each warning code is read from the "Warning" settings for the current
            // program.
            switch (GlobalInfo.Info.FindInfoString("Warning", Warning.ToString(), GlobalInfo.gblProgram))
            {
                case "Ignore":
                    return ePostWarning.Override;
                case "Ask":
                    if (MessageBoxF.Show(Message + "?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        return ePostWarning.Override;
                    break;
                case "Block":
                    // Block shows the message and falls through to NoOverride. So do a declined
                    // Ask, a failed password and any unrecognized setting.
                    MessageBox.Show("Unable to " + Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Question);
                    break;
                case "Password":
                    // The password key joins the prefix and the code, so prefix "INV" with warning
                    // 12 checks "INV-12".
                    if (GlobalInfo.Info.CheckPassword(Prefix + "-" + Warning.ToString(), Message))
                        return ePostWarning.Override;
                    break;
            }

            return ePostWarning.NoOverride;
        }

        static Boolean Verify(String What)
        {
            // No is the default button, so pressing Enter declines the unknown value.
            return (MessageBoxF.Show("Unknown " + What + " - Accept?", "Verification", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes);
        }

        static void VerifyAsync(String What, Action isYes, Action isNo)
        {
            // The Yes and No answers are routed to isYes and isNo; the result arrives through
            // those callbacks instead of a return value.
            MessageBoxAsync.Show("Unknown " + What + " - Accept?", "Verification", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, () => isYes(), null, () => isNo());
        }

        static void DisplayMsg(String msg)
        {
            // Empty messages are ignored, so callers can pass a message that was never set without
            // showing a blank box.
            if (String.IsNullOrEmpty(msg)) return;
            MessageBox.Show(msg, "Verification", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        public static Boolean CheckOverage(eOverage OverageFlag, Decimal OveragePct, Decimal Expected, Decimal Quantity)
        {
            // A quantity at or below the expected amount passes without a prompt.
            if (Quantity <= Expected)
                return true;

            Decimal OverageQty = Quantity - Expected;
            Decimal OveragePercent = 0;

            // With Expected at zero, the percentage stays 0 instead of dividing by zero.
            if (Expected != Decimal.Zero)
                OveragePercent = (OverageQty / Expected) * 100;

            String Msg = "Quantity over by " + GlobalInfo.StockLookup.QuantityToString(OverageQty) + " (" + OveragePercent.ToString("N2") + "%)" + GlobalInfo.CrLf;

            // Expected 100 and Quantity 110 give an OverageQty of 10 and 10%. With eOverageAllowed
            // and an OveragePct of 10, that is rejected because equality counts as exceeding. With
            // eOverageVerify and 10, it goes to the confirmation prompt instead.
            switch (OverageFlag)
            {
                case eOverage.eOverageAllowed:
                    // A zero allowed percentage accepts any overage without a prompt.
                    if (OveragePct == Decimal.Zero) return true;
                    if (OveragePct <= OveragePercent)
                    {
                        Window.mBox("Quantity exceeds allowed overage of " + OveragePct.ToString("N0") + "%");
                        return false;
                    }
                    return true;
                case eOverage.eOverageAllowVerify:
                    // An overage below the percentage passes silently; at or above it, control
                    // falls to the confirmation prompt.
                    if (OveragePct > OveragePercent) return (true);
                    break;
                case eOverage.eOverageNotAllowed:
                    Window.mBox("Quantity Exceeded");
                    return false;
                case eOverage.eOverageVerify:
                    // A zero percentage sends every overage to confirmation.
                    if ((OveragePct != Decimal.Zero) && (OveragePct < OveragePercent))
                    {
                        Window.mBox("Quantity exceeds allowed overage of " + OveragePct.ToString("N0") + "%");
                        return false;
                    }
                    break;
            }

            // Any flag not returned above ends at this prompt, with Yes as the default button.
            return (MessageBoxF.Show(Msg + "Please confirm", "", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Yes);
        }

        /// <summary>
        /// A null or disabled field passes with an empty PostTo, and IgnoreEnabledState is not
        /// consulted here. An enabled required field must not be empty. Otherwise the trimmed text
        /// is returned, which may be empty when the field is optional.
        /// </summary>
        public static Boolean ValidateLPUserField(myTextbox LPUserField, eRequired AskLPUserField, String LPUserPrompt, out String PostTo)
        {
            PostTo = String.Empty;

            if (LPUserField == null) return true;

            if (LPUserField.Enabled == true)
            {
                if (AskLPUserField == eRequired.IsRequired)
                    if (LPUserField.Empty)
                    {
                        Window.mBoxError(LPUserPrompt + " required", "Validation Error");
                        return false;
                    }

                PostTo = LPUserField.Trimmed;
            }
            return true;
        }
    }
}
