using System;
using System.Collections.Generic;

namespace SelbeNo
{
    /// <summary>
    /// How scans and typed entries are read: what is scanned first, the markers inside a scan,
    /// the pack and tare codes, and what a tap on the item grid does.
    /// </summary>
    public partial class gclsInfo
    {
        private eFirstScan lclFirstScan;
        private bool lclCaseFlag;
        private bool lclQtyFlag;
        private string lclPackCode;
        private string lclTareCode;
        private string lclDimensionCode;
        private string lclScannerType;
        private string lclScanType;
        private eScanInterface lclScanInterface;
        private string lclScanPartial;
        private string lclScanAppend;
        private char lclScanStart;
        private char lclScanEnd;
        private string[] lclScanList;
        private eTapOptions lclItemTap;
        private eTapOptions lclQuantityTap;
        private eTapOptions lclBinTap;
        private eTapOptions lclOtherTap;

        private void ReadScanning()
        {
            lclFirstScan = ParseEnum(FindInfoString("FirstScan"), "e", eFirstScan.eNone);
            lclCaseFlag = IsYes("CaseFlag");
            lclQtyFlag = IsYes("QtyFlag");
            lclPackCode = FindInfoString("PackCode");
            lclTareCode = FindInfoString("TareCode");
            lclDimensionCode = FindInfoString("DimensionCode");
            lclScannerType = FindInfoString("ScannerType");
            lclScanType = FindInfoString("ScanType");
            lclScanInterface = ParseEnum(FindInfoString("ScanInterface"), string.Empty, eScanInterface.None);
            lclScanPartial = FindInfoString("ScanPartial");
            lclScanAppend = FindInfoString("ScanAppend");
            lclScanStart = FirstChar(FindInfoString("Start"), '<');
            lclScanEnd = FirstChar(FindInfoString("End"), '>');
            lclScanList = new string[10];
            string[] codes = FindInfoString("ScanList").Split(',');
            for (int i = 0; i < codes.Length && i < lclScanList.Length; i++)
            {
                if (codes[i].Length > 0)
                    lclScanList[i] = codes[i];
            }
            lclItemTap = ParseEnum(FindInfoString("ItemTap"), string.Empty, eTapOptions.Ignore);
            lclQuantityTap = ParseEnum(FindInfoString("QuantityTap"), string.Empty, eTapOptions.Ignore);
            lclBinTap = ParseEnum(FindInfoString("BinTap"), string.Empty, eTapOptions.Ignore);
            lclOtherTap = ParseEnum(FindInfoString("OtherTap"), string.Empty, eTapOptions.Ignore);
        }

        private static char FirstChar(string Value, char Default)
        {
            return string.IsNullOrEmpty(Value) ? Default : Value[0];
        }

        /// <summary>
        /// What a screen asks for first (eBin, eLot, eSerial, eWhse...; eNone: the stock code).
        /// </summary>
        public eFirstScan FirstScan
        {
            get { return lclFirstScan; }
        }

        public void SetFirstScan(string Value)
        {
            lclFirstScan = ParseEnum(Value, "e", eFirstScan.eNone);
            SaveInfo("FirstScan", Value);
        }

        public void setScanFirst(string Value)
        {
            SaveInfo("ScanFirst", Value);
        }

        public void setScreen(ref string Value)
        {
            SaveInfo("Screen", Value);
        }

        /// <summary>
        /// Whether typed entries are turned to upper case.
        /// </summary>
        public bool GetCaseFlag
        {
            get { return lclCaseFlag; }
        }

        public void SetCaseFlag(string Value)
        {
            lclCaseFlag = CheckYes(Value);
            SaveInfo("CaseFlag", Value);
        }

        /// <summary>
        /// Whether a quantity that doesn't read as a number loses its other characters.
        /// </summary>
        public bool GetQtyFlag
        {
            get { return lclQtyFlag; }
        }

        public void SetQtyFlag(string Value)
        {
            lclQtyFlag = CheckYes(Value);
            SaveInfo("QtyFlag", Value);
        }

        /// <summary>
        /// The prefix of a scanned pack number (a scan of the prefix alone closes the pack).
        /// </summary>
        public string PackCode
        {
            get { return lclPackCode; }
            set
            {
                lclPackCode = value;
                SaveInfo("PackCode", value);
            }
        }

        public int PackCodeLen
        {
            get { return lclPackCode.Length; }
        }

        public string TareCode
        {
            get { return lclTareCode; }
            set
            {
                lclTareCode = value;
                SaveInfo("TareCode", value);
            }
        }

        public int TareCodeLen
        {
            get { return lclTareCode.Length; }
        }

        public string DimensionCode
        {
            get { return lclDimensionCode; }
            set
            {
                lclDimensionCode = value;
                SaveInfo("DimensionCode", value);
            }
        }

        public int DimensionCodeLen
        {
            get { return lclDimensionCode.Length; }
        }

        public string PackFlag
        {
            set { SaveInfo("PackFlag", value); }
        }

        /// <summary>
        /// Whether the scan just read opened a pack (None) or a tare (Disabled).
        /// </summary>
        public ePackFlag PackStatus { get; set; }

        public string ScannerType
        {
            get { return lclScannerType; }
        }

        public string setScannerType
        {
            set
            {
                lclScannerType = value;
                SaveInfo("ScannerType", value);
            }
        }

        public string ScanType
        {
            get { return lclScanType; }
        }

        public string setScanType
        {
            set
            {
                lclScanType = value;
                SaveInfo("ScanType", value);
            }
        }

        public void setScanKeyCode(string Value)
        {
            SaveInfo("ScannerKeyCode", Value);
        }

        public string setBoxFlag
        {
            set { SaveInfo("BoxFlag", value); }
        }

        /// <summary>
        /// The outside scan interface the scans pass through (SFS), or None.
        /// </summary>
        public eScanInterface ScanInterface
        {
            get { return lclScanInterface; }
        }

        public void setScanInterface(string Value)
        {
            lclScanInterface = ParseEnum(Value, string.Empty, eScanInterface.None);
            SaveInfo("ScanInterface", Value);
        }

        /// <summary>
        /// The character that marks a scan as partial (only its first character counts).
        /// </summary>
        public string ScanPartial
        {
            get { return lclScanPartial; }
            set
            {
                lclScanPartial = value;
                SaveInfo("ScanPartial", value);
            }
        }

        /// <summary>
        /// The character that makes a scan add to the field instead of replacing it.
        /// </summary>
        public string ScanAppend
        {
            get { return lclScanAppend; }
            set
            {
                lclScanAppend = value;
                SaveInfo("ScanAppend", value);
            }
        }

        /// <summary>
        /// The characters around a direct code in a scan, e.g. "&lt;S&gt;".
        /// </summary>
        public char ScanStart
        {
            get { return lclScanStart; }
        }

        public char ScanEnd
        {
            get { return lclScanEnd; }
        }

        /// <summary>
        /// Saves the start marker; Value comes back as the marker taken.
        /// </summary>
        public void setStartFlag(ref string Value)
        {
            lclScanStart = FirstChar(Value, '<');
            Value = lclScanStart.ToString();
            SaveInfo("Start", Value);
        }

        public void setEndFlag(ref string Value)
        {
            lclScanEnd = FirstChar(Value, '>');
            Value = lclScanEnd.ToString();
            SaveInfo("End", Value);
        }

        /// <summary>
        /// The direct code each part of a scan goes to by position (the ScanList setting, codes
        /// separated by commas); null where none is set.
        /// </summary>
        public string[] ScanList
        {
            get { return lclScanList; }
        }

        /// <summary>
        /// Splits a scan that carries several direct codes ("&lt;S&gt;A100&lt;Q&gt;5") into one
        /// part a code; a scan without them is one part.
        /// </summary>
        public string[] SplitScan(string Scan)
        {
            if (string.IsNullOrEmpty(Scan))
                return new string[] { Scan };
            List<string> parts = new List<string>();
            int start = 0;
            for (int i = 1; i < Scan.Length; i++)
            {
                if (Scan[i] == ScanStart && Scan.IndexOf(ScanEnd, i) > i)
                {
                    parts.Add(Scan.Substring(start, i - start));
                    start = i;
                }
            }
            parts.Add(Scan.Substring(start));
            return parts.ToArray();
        }

        /// <summary>
        /// Whether the part carries the partial marker, which is taken out.
        /// </summary>
        public bool CheckPartial(ref string Part)
        {
            return TakeMarker(ref Part, ScanPartial);
        }

        public bool CheckAppend(ref string Part)
        {
            return TakeMarker(ref Part, ScanAppend);
        }

        private static bool TakeMarker(ref string Part, string Marker)
        {
            if (string.IsNullOrEmpty(Marker) || string.IsNullOrEmpty(Part) || Part.IndexOf(Marker[0]) < 0)
                return false;
            Part = Part.Replace(Marker[0].ToString(), string.Empty);
            return true;
        }

        /// <summary>
        /// What a tap on the item grid does in the stock code, quantity, bin and other columns.
        /// </summary>
        public eTapOptions ItemTap { get { return lclItemTap; } }
        public eTapOptions QuantityTap { get { return lclQuantityTap; } }
        public eTapOptions BinTap { get { return lclBinTap; } }
        public eTapOptions OtherTap { get { return lclOtherTap; } }

        public string setItemTap
        {
            set
            {
                lclItemTap = ParseEnum(value, string.Empty, eTapOptions.Ignore);
                SaveInfo("ItemTap", value);
            }
        }

        public string setQuantityTap
        {
            set
            {
                lclQuantityTap = ParseEnum(value, string.Empty, eTapOptions.Ignore);
                SaveInfo("QuantityTap", value);
            }
        }

        public string setBinTap
        {
            set
            {
                lclBinTap = ParseEnum(value, string.Empty, eTapOptions.Ignore);
                SaveInfo("BinTap", value);
            }
        }

        public string setOtherTap
        {
            set
            {
                lclOtherTap = ParseEnum(value, string.Empty, eTapOptions.Ignore);
                SaveInfo("OtherTap", value);
            }
        }
    }
}
