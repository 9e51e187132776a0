/*
 * Interprets scanned input. ValidateScan rejects non-printable characters and optionally
 * upper-cases the code. CheckScanForTareOrPack and CheckScanForDimensions test the code against
 * configured prefixes and update pack, tare and dimension options. CheckScanInterface passes codes
 * to the license plate interface when it is enabled and turns the answer into an eCheckScan
 * action. ProcessItemScan resolves a code to an item and picks the quantity, where -1 means the
 * quantity must be asked. ParseScan splits a tagged string into a dictionary.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SelbeNo
{
    static class gmdlScan
    {
        /// <summary>
        /// Tells the caller what to do after a scan; CheckScanInterface returns only Exit, Invalid,
        /// FullRefresh and Continue.
        /// </summary>
        public enum eCheckScan
        {
            eCheckScanExit,
            eCheckScanRefresh,
            eCheckScanUpdate,
            eCheckScanContinue,
            eCheckScanInvalid,
            eCheckScanFullRefresh
        }

        /// <summary>
        /// Tries the alternate-code lookup first, walking its matches until one maps to a known
        /// item. It then returns that item's stock code through sInput. If none matches, it falls
        /// back to looking up the raw input.
        /// </summary>
        public static bool ProcessItemScan(ref string sInput, ref int iQty)
        {
            // For now lets put the stockcode lookup at the front
            string orgCode = sInput;
            if (GlobalInfo.Codes.StartLookup(orgCode))
            {
                // A do-while, so the first match is tested before EOF is checked.
                do
                {
                    if (GlobalInfo.Items.LookUp(GlobalInfo.Codes.StockCode))
                    {
                        sInput = GlobalInfo.Codes.StockCode;
                        if (GlobalInfo.Options.QtyOnUPCScan == clsOptions.eQtyOptions.QtyAsk)
                        {
                            iQty = -1;
                        }
                        else
                        {
                            iQty = GlobalInfo.Codes.Quantity;
                        }
                        GlobalInfo.Codes.CloseLookup();
                        return true;
                    }
                    GlobalInfo.Codes.NextMatch();
                }
                while (!GlobalInfo.Codes.EOF);
                GlobalInfo.Codes.CloseLookup();
            }

            // The lookup result is ignored; Active decides whether the raw code names a usable
            // item.
            GlobalInfo.Items.LookUp(orgCode);
            if (!GlobalInfo.Items.Active())
            {
                return false;
            }

            // For direct stock-code scans, Ask gives -1, Disallow shows an error and returns
            // false, and any other setting gives 1.
            switch (GlobalInfo.Options.QtyOnStockScan)
            {
                case clsOptions.eQtyOptions.QtyAsk:
                    iQty = -1;
                    break;

                default:
                    iQty = 1;
                    break;

                case clsOptions.eQtyOptions.QtyDisallow:
                    Window.mBoxError("Stock Code scanning disabled");
                    iQty = -1;
                    return false;
            }
            return true;
        }

        public static bool ValidateScan(ref string Code)
        {
            string fixedCode = Code.Trim().ToUpper();

            // Checks a trimmed, upper-cased copy. Only printable ASCII 32–126 and the group
            // separator 29 pass, so a tab (9) is rejected.
            for (int i = 0; i < fixedCode.Length; ++i)
            {
                int c = Convert.ToInt32(fixedCode[i]);
                if ((c < 32 || c > 126) && c != 29)
                {
                    Window.mBoxError("Invalid Character! '" + Convert.ToString(c) + "' (" + c.ToString() + ")", GlobalInfo.gblSystemName);
                    return false;
                }
            }
            // When Options is null, the code is trimmed but its case is kept.
            if (GlobalInfo.Options != null && GlobalInfo.Options.ConvertUpper)
            {
                Code = fixedCode;
            }
            else
            {
                Code = Code.Trim();
            }
            return true;
        }

        /// <summary>
        /// Splits "&lt;tag&gt;value" pairs. Example: "&lt;A&gt;1&lt;B&gt;2" gives A="1", B="2";
        /// "&lt;A&gt;&lt;B&gt;x" gives A="" and B="x". Text before the first "&lt;" is skipped. A
        /// repeated tag makes Dictionary.Add throw.
        /// </summary>
        public static Dictionary<string, string> ParseScan(string ScanString)
        {
            int Start;
            int EndTag;
            string ScanInfo = ScanString;
            string newTag = null;
            string newValue = null;
            Dictionary<string, string> dicTags = new Dictionary<string, string>();

            Start = ScanInfo.IndexOf("<");
            EndTag = ScanInfo.IndexOf(">");

            while (Start >= 0 && EndTag >= 0 && Start < EndTag)
            {
                newTag = ScanInfo.Substring(Start + 1, EndTag - Start - 1);

                ScanInfo = ScanInfo.Substring(EndTag + 1);
                Start = ScanInfo.IndexOf("<");
                // No further "<" means the rest is the last value; Start stays -1, which ends the
                // loop.
                if (Start == -1)
                {
                    newValue = ScanInfo;
                    ScanInfo = string.Empty;
                }
                else if (Start == 0)
                {
                    newValue = string.Empty;
                    EndTag = ScanInfo.IndexOf(">");
                }
                else
                {
                    newValue = ScanInfo.Substring(0, Start);
                    ScanInfo = ScanInfo.Substring(Start);
                    Start = ScanInfo.IndexOf("<");
                    EndTag = ScanInfo.IndexOf(">");
                }
                dicTags.Add(newTag, newValue);
            }
            return dicTags;
        }
        /// <summary>
        /// The pack prefix is checked before the tare prefix. The number after the prefix length is
        /// read with Convert.ToInt32, which throws on non-digits. Example: with PackCodeLen 2 and
        /// prefix "PK", "PK12" goes to pack 12, while "PK" alone closes the pack.
        /// </summary>
        public static bool CheckScanForTareOrPack(string Code)
        {
            int Value = 0;

            if (GlobalInfo.Info.PackCodeLen > 0 && Code.StartsWith(GlobalInfo.Info.PackCode))
            {
                if (Code.Length > GlobalInfo.Info.PackCodeLen)
                {
                    Value = Convert.ToInt32(Code.Substring(GlobalInfo.Info.PackCodeLen));
                }
                if (Value == 0)
                {
                    GlobalInfo.Options.PackStatus = clsOptions.eStatus.eStatusClosed;
                    GlobalInfo.Info.PackStatus = gclsInfo.ePackFlag.None;
                }
                else
                {
                    GlobalInfo.Options.GoToPack(Value);
                    GlobalInfo.Info.PackStatus = gclsInfo.ePackFlag.Disabled;
                }
                return true;
            }
            else if (GlobalInfo.Info.TareCodeLen > 0 && Code.StartsWith(GlobalInfo.Info.TareCode))
            {
                if (Code.Length > GlobalInfo.Info.TareCodeLen)
                {
                    // The tare number is read directly after the prefix length, like the
                    // pack branch.
                    Value = Convert.ToInt32(Code.Substring(GlobalInfo.Info.TareCodeLen));
                }
                // Zero closes the tare and disables the pack flag; a non-zero tare closes the
                // pack, moves to that tare and clears the flag. This is the reverse of the pack
                // branch.
                if (Value == 0)
                {
                    GlobalInfo.Options.TareStatus = clsOptions.eStatus.eStatusClosed;
                    GlobalInfo.Info.PackStatus = gclsInfo.ePackFlag.Disabled;
                }
                else
                {
                    GlobalInfo.Options.PackStatus = clsOptions.eStatus.eStatusClosed;
                    GlobalInfo.Options.GoToTare(Value);
                    GlobalInfo.Info.PackStatus = gclsInfo.ePackFlag.None;
                }
                return true;
            }
            return false;
        }

        public enum eDimensions
        {
            No,
            Yes,
            Ask,
            NoPack
        }

        /// <summary>
        /// Returns NoPack when the current pack is 999999999. Otherwise, text after the prefix is
        /// applied as dimensions and closes the pack, and a bare prefix returns Ask.
        /// </summary>
        public static eDimensions CheckScanForDimensions(string Code)
        {
            if (GlobalInfo.Info.DimensionCodeLen > 0 && Code.StartsWith(GlobalInfo.Info.DimensionCode))
            {
                if (GlobalInfo.Options.CurrentPack == 999999999)
                {
                    return eDimensions.NoPack;
                }
                else if (Code.Length > GlobalInfo.Info.DimensionCodeLen)
                {
                    GlobalInfo.Options.SetDimensions(Code.Substring(GlobalInfo.Info.DimensionCodeLen));
                    GlobalInfo.Options.PackStatus = clsOptions.eStatus.eStatusClosed;
                    return eDimensions.Yes;
                }
                else
                {
                    return eDimensions.Ask;
                }
            }
            else
            {
                return eDimensions.No;
            }
        }

        /// <summary>
        /// Acts only when the interface is enabled in both Info and Options. Invalid shows an error
        /// only in the Only mode; otherwise it falls through to Continue, as do Continue and
        /// InterfaceError.
        /// </summary>
        public static eCheckScan CheckScanInterface(ref string ScanCode)
        {
            if (GlobalInfo.Info.ScanInterface != gclsInfo.eScanInterface.None && GlobalInfo.Options.ScanInterface != clsOptions.eScanInterface.eScanInterfaceNo)
            {
                switch (ScanInterface(ref ScanCode))
                {
                    case eScanResponse.eScanAlreadyProcessed:
                    case eScanResponse.eScanStatus:
                    case eScanResponse.eScanProblem:
                        return eCheckScan.eCheckScanExit;

                    case eScanResponse.eScanInvalid:
                        if (GlobalInfo.Options.ScanInterface == clsOptions.eScanInterface.eScanInterfaceOnly)
                        {
                            Window.mBoxError("Invalid License Plate", GlobalInfo.gblSystemName);
                            return eCheckScan.eCheckScanInvalid;
                        }
                        break;
                    case eScanResponse.eScanUpdate:
                        return eCheckScan.eCheckScanFullRefresh;
                    default:
                        break;
                }
            }
            return eCheckScan.eCheckScanContinue;
        }

        // Both SFS and SYSPRO interface types lead here


        public enum eScanResponse
        {
            eScanAlreadyProcessed,
            eScanInterfaceError,
            eScanInvalid,
            eScanStatus,
            eScanUpdate,
            eScanProblem,
            eScanContinue
        }

        /// <summary>
        /// SFS passes the code by ref, so EDICLPInterface may rewrite it; every other interface
        /// type calls EDISLPInterface with the code by value.
        /// </summary>
        public static eScanResponse ScanInterface(ref string ScanString)
        {
            // We are looking for
            // scan of SuppPO01SO02 (2)(01)00000130612434(02)01201000000002N(10)00000240604STD
            // just the LP
            // HHSUPPPO01SO022(01)00000130612434(02)01201000000002N19886S4234(runat id)RR(no order)10(Status)08(LOC)01STD-0

            if (GlobalInfo.Info.ScanInterface == gclsInfo.eScanInterface.SFS)
            {
                return mdlLicensePlates.EDICLPInterface(ref ScanString);
            }
            else
            {
                return mdlLicensePlates.EDISLPInterface((ScanString));
            }
        }

    }
}
