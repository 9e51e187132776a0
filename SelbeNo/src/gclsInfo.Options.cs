using System;
using System.Globalization;

namespace SelbeNo
{
    /// <summary>
    /// The options the server's settings give: those for all programs (read by ReadGeneral)
    /// and those of the current Program (read by ReadProgram). The Set… members take the
    /// server's text and save it.
    /// </summary>
    public partial class gclsInfo
    {
        private void ReadGeneral()
        {
            ReadConnection();
            ReadEmployee();
            ReadMenus();
            ReadOptions();
            ReadScanning();
            // The History option decides whether the history database is kept, unless the INI
            // file has already said so.
            if (!GlobalInfo.HistorySetFromINI)
                GlobalInfo.StoreHistory = FindInfoBoolean("History", string.Empty, eProgram.eUniversal, false);
        }

        #region Stock options
        private bool lclUpdSerialLocation;
        private eYesNo lclIMClear;
        private bool lclSerials;
        private bool lclSameSerials;
        private bool lclSerialsByBin;
        private bool lclLots;
        private bool lclAutoLots;
        private bool lclBins;
        private bool lclGIT;
        private bool lclGITAuto;
        private bool lclFIFO;
        private eECC lclECC;
        private eWarehouseFlags lclWarehouseFlag;
        private eDateToUse lclDateToUse;
        private eBinTable lclBinTable;
        private eWhseTransfer lclTransferMethod;
        private eStockTable lclStockTable;
        private int lclBinLength;
        private int lclWarehouseLength;

        private void ReadOptions()
        {
            lclUpdSerialLocation = IsYes("UpdSerialLocation");
            lclIMClear = CheckYesNo(FindInfoString("IMClear"));
            lclSerials = IsYes("Serials");
            lclSameSerials = IsYes("SameSerials");
            lclSerialsByBin = IsYes("SerialsByBin");
            string lots = FindInfoString("Lots");
            lclLots = CheckYes(lots) || lots.ToUpper() == "AUTO";
            lclAutoLots = lots.ToUpper() == "AUTO";
            lclBins = IsYes("Bins");
            lclGIT = IsYes("GIT");
            lclGITAuto = IsYes("GITAuto");
            lclFIFO = IsYes("FIFO");
            lclECC = ParseEnum(FindInfoString("ECC"), string.Empty, eECC.None);
            lclWarehouseFlag = (eWarehouseFlags)FindInfoInteger("WarehouseFlag", string.Empty, eProgram.eUnknown, (int)eWarehouseFlags.WarehouseNoFlags);
            lclDateToUse = ParseEnum(FindInfoString("DateToUse"), "eDateToUse", eDateToUse.eDateToUseServer);
            lclBinTable = ParseEnum(FindInfoString("BinTable"), string.Empty, eBinTable.Disable);
            lclTransferMethod = ParseEnum(FindInfoString("TransferMethod"), "e", eWhseTransfer.eImmediate);
            lclStockTable = ParseEnum(FindInfoString("StockTable"), string.Empty, eStockTable.Ask);
            lclBinLength = FindIfExists("BinLength", eProgram.eUnknown, 20);
            lclWarehouseLength = FindIfExists("WarehouseLength", eProgram.eUnknown, 10);
            lclCleanDays = FindInfoInteger("CleanDays", string.Empty, eProgram.eUnknown, 0);
            ReadDisplay();
            ReadFeedback();
            ReadKeys();
        }

        /// <summary>
        /// Whether a serial's bin is updated when it moves.
        /// </summary>
        public bool UpdSerialLocation
        {
            get { return lclUpdSerialLocation; }
            set
            {
                lclUpdSerialLocation = value;
                SaveInfo("UpdSerialLocation", eProgram.eUnknown, value);
            }
        }

        public eYesNo IMClear
        {
            get { return lclIMClear; }
            set
            {
                lclIMClear = value;
                SaveInfo("IMClear", value.ToString());
            }
        }

        public bool Serials
        {
            get { return lclSerials; }
            set
            {
                lclSerials = value;
                SaveInfo("Serials", eProgram.eUnknown, value);
            }
        }

        public bool SameSerials
        {
            get { return lclSameSerials; }
            set
            {
                lclSameSerials = value;
                SaveInfo("SameSerials", eProgram.eUnknown, value);
            }
        }

        public bool SerialsByBin
        {
            get { return lclSerialsByBin; }
            set
            {
                lclSerialsByBin = value;
                SaveInfo("SerialsByBin", eProgram.eUnknown, value);
            }
        }

        public bool Lots
        {
            get { return lclLots; }
        }

        /// <summary>
        /// Whether lot numbers are given automatically.
        /// </summary>
        public bool AutoLots
        {
            get { return lclAutoLots; }
        }

        /// <summary>
        /// "Yes" uses lots, "Auto" uses lots numbered automatically, anything else none.
        /// </summary>
        public void SetLots(string Value)
        {
            lclLots = CheckYes(Value) || Value.ToUpper() == "AUTO";
            lclAutoLots = Value.ToUpper() == "AUTO";
            SaveInfo("Lots", Value);
        }

        public bool Bins
        {
            get { return lclBins; }
            set
            {
                lclBins = value;
                SaveInfo("Bins", eProgram.eUnknown, value);
            }
        }

        /// <summary>
        /// Whether goods in transit are used.
        /// </summary>
        public bool GIT
        {
            get { return lclGIT; }
            set
            {
                lclGIT = value;
                SaveInfo("GIT", eProgram.eUnknown, value);
            }
        }

        public bool GITAuto
        {
            get { return lclGITAuto; }
            set
            {
                lclGITAuto = value;
                SaveInfo("GITAuto", eProgram.eUnknown, value);
            }
        }

        public bool FIFO
        {
            get { return lclFIFO; }
            set
            {
                lclFIFO = value;
                SaveInfo("FIFO", eProgram.eUnknown, value);
            }
        }

        /// <summary>
        /// Engineering change control: None (not used), No, or Release.
        /// </summary>
        public eECC ECC
        {
            get { return lclECC; }
        }

        public void SetECC(string Value)
        {
            lclECC = ParseEnum(Value, string.Empty, eECC.None);
            SaveInfo("ECC", Value);
        }

        public eWarehouseFlags WarehouseFlag
        {
            get { return lclWarehouseFlag; }
            set
            {
                lclWarehouseFlag = value;
                SaveInfo("WarehouseFlag", (int)value);
            }
        }

        /// <summary>
        /// Which date postings carry: the server's ("Server") or the handheld's ("Internal").
        /// </summary>
        public eDateToUse GetDateToUse
        {
            get { return lclDateToUse; }
        }

        public void SetDateToUse(string Value)
        {
            lclDateToUse = ParseEnum(Value, "eDateToUse", eDateToUse.eDateToUseServer);
            SaveInfo("DateToUse", Value);
        }

        /// <summary>
        /// How bins are checked: Disable (no bin table), Query (asked of the server when not
        /// held), Select (an unknown bin may be accepted).
        /// </summary>
        public eBinTable BinTable
        {
            get { return lclBinTable; }
        }

        public void SetBinTable(string Value)
        {
            lclBinTable = ParseEnum(Value, string.Empty, eBinTable.Disable);
            SaveInfo("BinTable", Value);
        }

        /// <summary>
        /// How unknown stock codes are treated: Ask accepts them, Query asks the server.
        /// </summary>
        public eStockTable StockTable
        {
            get { return lclStockTable; }
        }

        public void SetStockTable(string Value)
        {
            lclStockTable = ParseEnum(Value, string.Empty, eStockTable.Ask);
            SaveInfo("StockTable", Value);
        }

        /// <summary>
        /// The warehouse transfer offered first: Immediate, Out, OutND (out, no destination) or In.
        /// </summary>
        public eWhseTransfer TransferMethod
        {
            get { return lclTransferMethod; }
        }

        public void SetTransferMethod(string Value)
        {
            lclTransferMethod = ParseEnum(Value, "e", eWhseTransfer.eImmediate);
            SaveInfo("TransferMethod", Value);
        }

        /// <summary>
        /// Whether the menu refreshes the downloaded tables (codes, stock, bins, warehouses,
        /// lists...): UpdateInterval hours (0: never) have passed since they were last refreshed
        /// (DataLastUpdated).
        /// </summary>
        public bool AutoUpdate
        {
            get
            {
                int interval = FindInfoInteger("UpdateInterval", string.Empty, eProgram.eUniversal, 0);
                if (interval <= 0)
                    return false;
                DateTime last;
                if (!DateTime.TryParseExact(FindInfoString("DataLastUpdated"), "MM/dd/yyyy HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out last))
                    return true;
                return (DateTime.Now - last).TotalHours >= interval;
            }
        }

        public int BinLength
        {
            get { return lclBinLength; }
        }

        public int WarehouseLength
        {
            get { return lclWarehouseLength; }
        }
        #endregion

        #region Keys
        private InfoKey lclInvKey;
        private InfoKey lclSOKey;
        private InfoKey lclSOLineKey;
        private InfoKey lclMDNKey;
        private InfoKey lclPOKey;
        private InfoKey lclLotKey;
        private InfoKey lclSerialKey;
        private InfoKey lclJobKey;
        private InfoKey lclReqKey;
        private InfoKey lclGITKey;
        private InfoKey lclGRNKey;
        private InfoKey lclCustomerKey;
        private InfoKey lclInspectionKey;
        private InfoKey lclPalleteCartonKey;
        private InfoKey lclTicketKey;

        /// <summary>
        /// New key objects read their settings again when first used.
        /// </summary>
        private void ReadKeys()
        {
            lclInvKey = new InfoKey("InvKey", 15);
            lclSOKey = new InfoKey("SOKey", 15);
            lclSOLineKey = new InfoKey("SOLineKey", 4);
            lclMDNKey = new InfoKey("MDNKey", 15);
            lclPOKey = new InfoKey("POKey", 15);
            lclLotKey = new InfoKey("LotKey", 50);
            lclSerialKey = new InfoKey("SerialKey", 50);
            lclJobKey = new InfoKey("JobKey", 15);
            lclReqKey = new InfoKey("ReqKey", 10);
            lclGITKey = new InfoKey("GITKey", 20);
            lclGRNKey = new InfoKey("GRNKey", 20);
            lclCustomerKey = new InfoKey("CustomerKey", 15);
            lclInspectionKey = new InfoKey("InspectionKey", 20);
            lclPalleteCartonKey = new InfoKey("PalletCartonKey", 20);
            lclTicketKey = new InfoKey("TicketKey", 20);
        }

        /// <summary>
        /// The key type named in the server's text: "Numeric" (or "N"), else alpha.
        /// </summary>
        public eKey setKey(string Value)
        {
            return Value.ToUpper().StartsWith("N") ? eKey.Numeric : eKey.Alpha;
        }

        public InfoKey InvKey { get { return lclInvKey; } }
        public InfoKey SOKey { get { return lclSOKey; } }
        public InfoKey SOLineKey { get { return lclSOLineKey; } }
        public InfoKey MDNKey { get { return lclMDNKey; } }
        public InfoKey POKey { get { return lclPOKey; } }
        public InfoKey LotKey { get { return lclLotKey; } }
        public InfoKey SerialKey { get { return lclSerialKey; } }
        public InfoKey JobKey { get { return lclJobKey; } }
        public InfoKey ReqKey { get { return lclReqKey; } }
        public InfoKey GITKey { get { return lclGITKey; } }
        public InfoKey GRNKey { get { return lclGRNKey; } }
        public InfoKey CustomerKey { get { return lclCustomerKey; } }
        public InfoKey InspectionKey { get { return lclInspectionKey; } }
        public InfoKey PalleteCartonKey { get { return lclPalleteCartonKey; } }
        public InfoKey TicketKey { get { return lclTicketKey; } }
        #endregion

        #region Display and feedback
        private int lclWidthOrderColumn;
        private int lclWidthStockCodeColumn;
        private int lclWidthBinColumn;
        private int lclWidthLineColumn;
        private bool lclShowUOM;
        private bool lclLongQty;
        private ePrinterSelection lclPrinterSelection;
        private eScaleSelection lclScaleSelection;
        private bool lclErrColor;
        private bool lclErrPopup;
        private bool lclErrSound;
        private int lclBeepSuccess;
        private int lclBeepFailure;
        private int lclBeepInterval;
        private int lclFlashCount;
        private int lclFlashInterval;

        private void ReadDisplay()
        {
            lclWidthOrderColumn = FindInfoInteger("OrderWidth", string.Empty, eProgram.eUnknown, 8);
            lclWidthStockCodeColumn = FindInfoInteger("ItemWidth", string.Empty, eProgram.eUnknown, 12);
            lclWidthBinColumn = FindInfoInteger("BinWidth", string.Empty, eProgram.eUnknown, 8);
            lclWidthLineColumn = FindIfExists("LineWidth", eProgram.eUnknown, 4);
            lclShowUOM = IsYes("ShowUOM");
            lclLongQty = IsYes("LongQty");
            lclPrinterSelection = CheckYes(FindInfoString("PrinterSelection")) ? ePrinterSelection.eSelect : ePrinterSelection.eNone;
            lclScaleSelection = CheckYes(FindInfoString("ScaleSelection")) ? eScaleSelection.Select : eScaleSelection.None;
        }

        private void ReadFeedback()
        {
            lclErrColor = IsNotNo("Errors", "Color", eProgram.eUnknown);
            lclErrPopup = IsNotNo("Errors", "Popup", eProgram.eUnknown);
            lclErrSound = IsNotNo("Errors", "Sound", eProgram.eUnknown);
            lclBeepSuccess = FindInfoInteger("Beeps", "Success", eProgram.eUnknown, 1);
            lclBeepFailure = FindInfoInteger("Beeps", "Failure", eProgram.eUnknown, 3);
            lclBeepInterval = FindInfoInteger("Beeps", "Interval", eProgram.eUnknown, 200);
            lclFlashCount = FindInfoInteger("ScreenFlash", "Count", eProgram.eUnknown, 0);
            lclFlashInterval = FindInfoInteger("ScreenFlash", "Interval", eProgram.eUnknown, 250);
        }

        /// <summary>
        /// Widths, in characters, of the item grid's columns.
        /// </summary>
        public int WidthOrderColumn
        {
            get { return lclWidthOrderColumn; }
            set
            {
                lclWidthOrderColumn = value;
                SaveInfo("OrderWidth", value);
            }
        }

        public int WidthStockCodeColumn
        {
            get { return lclWidthStockCodeColumn; }
            set
            {
                lclWidthStockCodeColumn = value;
                SaveInfo("ItemWidth", value);
            }
        }

        public int WidthBinColumn
        {
            get { return lclWidthBinColumn; }
            set
            {
                lclWidthBinColumn = value;
                SaveInfo("BinWidth", value);
            }
        }

        public int WidthLineColumn
        {
            get { return lclWidthLineColumn; }
        }

        public bool ShowUOM
        {
            get { return lclShowUOM; }
            set
            {
                lclShowUOM = value;
                SaveInfo("ShowUOM", eProgram.eUnknown, value);
            }
        }

        /// <summary>
        /// Whether quantity boxes are wide ("Long" quantities).
        /// </summary>
        public bool LongQty
        {
            get { return lclLongQty; }
            set
            {
                lclLongQty = value;
                SaveInfo("LongQty", eProgram.eUnknown, value);
            }
        }

        /// <summary>
        /// Whether the user may choose the printer (System menu, Set Printer).
        /// </summary>
        public ePrinterSelection PrinterSelection
        {
            get { return lclPrinterSelection; }
        }

        public void setPrinterSelection(string Value)
        {
            lclPrinterSelection = CheckYes(Value) ? ePrinterSelection.eSelect : ePrinterSelection.eNone;
            SaveInfo("PrinterSelection", Value);
        }

        public eScaleSelection ScaleSelection
        {
            get { return lclScaleSelection; }
        }

        public void setScaleSelection(string Value)
        {
            lclScaleSelection = CheckYes(Value) ? eScaleSelection.Select : eScaleSelection.None;
            SaveInfo("ScaleSelection", Value);
        }

        public bool ErrColor { get { return lclErrColor; } }
        public bool ErrPopup { get { return lclErrPopup; } }
        public bool ErrSound { get { return lclErrSound; } }

        /// <summary>
        /// One attribute of the server's Errors element: Color, Popup or Sound, "No" to turn that
        /// way of showing an error off.
        /// </summary>
        public void SetError(string Name, string Value)
        {
            SaveInfo("Errors", Name, Value);
            ReadFeedback();
        }

        /// <summary>How many beeps a good scan gives.</summary>
        public int BeepSuccess { get { return lclBeepSuccess; } }
        public int BeepFailure { get { return lclBeepFailure; } }
        /// <summary>Milliseconds between beeps.</summary>
        public int BeepInterval { get { return lclBeepInterval; } }

        /// <summary>
        /// One attribute of the server's Beeps element: Success, Failure or Interval.
        /// </summary>
        public void SetBeeps(string Name, string Value)
        {
            SaveInfo("Beeps", Name, eProgram.eUnknown, false, false, Convert.ToInt32(Value), Value);
            ReadFeedback();
        }

        /// <summary>How many times the screen flashes (0: never).</summary>
        public int FlashCount { get { return lclFlashCount; } }
        public int FlashInterval { get { return lclFlashInterval; } }

        /// <summary>
        /// One attribute of the server's ScreenFlash element: Count or Interval.
        /// </summary>
        public void SetScreenFlash(string Name, string Value)
        {
            SaveInfo("ScreenFlash", Name, eProgram.eUnknown, false, false, Convert.ToInt32(Value), Value);
            ReadFeedback();
        }

        /// <summary>
        /// The hardware buttons' assignments (the server's Button element).
        /// </summary>
        public string BTNCalendar { set { SaveInfo("Button", "Calendar", value); } }
        public string BTNAddress { set { SaveInfo("Button", "Address", value); } }
        public string BTNToDo { set { SaveInfo("Button", "ToDo", value); } }
        public string BTNMemo { set { SaveInfo("Button", "Memo", value); } }
        public string BTNCalculator { set { SaveInfo("Button", "Calculator", value); } }
        public string BTNFind { set { SaveInfo("Button", "Find", value); } }
        public string BTNScrollUp { set { SaveInfo("Button", "ScrollUp", value); } }
        public string BTNScrollDown { set { SaveInfo("Button", "ScrollDown", value); } }
        public string BTNHome { set { SaveInfo("Button", "Home", value); } }
        public string BTNMenu { set { SaveInfo("Button", "Menu", value); } }
        #endregion

        #region Per program
        private string lclPrinter;
        private string lclScale;
        private bool lclReport;
        private ePost lclPost;
        private eDetail lclDetail;
        private eCombine lclCombine;
        private eTextEntry lclTextEntry;
        private bool lclTextClear;
        private bool lclTextDescription;
        private bool lclInputAutoSave;
        private bool lclInputCartons;
        private string lclCartonLabel;
        private eXFlag lclXFlag;
        private eShortage lclShortage;
        private eOverage lclOverage;
        private int lclOveragePct;
        private eShow lclShowExpected;
        private eShow lclShowCompleted;
        private bool lclHeaderID;
        private bool lclHeaderExtra;
        private string lclWarehouse;
        private eUOM lclUOM;
        private eDefaultQty lclDefaultQty;
        private bool lclListviewPartials;
        private bool lclIgnoreWarnings;
        private int lclOrderColumn;
        private int lclStockCodeColumn;
        private int lclQtyColumn;
        private int lclBinColumn;
        private int lclLineColumn;
        private int lclWhseColumn;
        private int lclDescColumn;
        private int lclCodeColumn;
        private int lclLotColumn;
        private eReference lclReference;
        private eReference lclNotation;
        private string lclRefValue;
        private string lclNoteValue;
        private int lclReferenceLength;
        private int lclNotationLength;

        private void ReadProgram()
        {
            eProgram p = lclProgram;
            lclPrinter = FindInfoString("Printer", p);
            lclScale = FindInfoString("Scale", p);
            lclReport = IsYes("Report", p);
            lclPost = ParseEnum(FindInfoString("Post", p), string.Empty, ePost.Yes);
            lclDetail = ParseEnum(FindInfoString("Detail", p), "eDetail", eDetail.eDetailNone);
            lclCombine = ParseEnum(FindInfoString("Combine", p), string.Empty, eCombine.CombineItems);
            lclTextEntry = ParseEnum(FindInfoString("TextEntry", p), "e", eTextEntry.eFull);
            lclTextClear = IsYes("TextClear", p);
            lclTextDescription = IsYes("TextDescription", p);
            lclInputAutoSave = IsYes("InputAutoSave", p);
            lclInputCartons = IsYes("InputCartons", p);
            lclCartonLabel = FindIfExists("CartonLabel", p, "Cartons");
            lclXFlag = ParseEnum(FindInfoString("XFlag", p), string.Empty, eXFlag.StartOff);
            lclShortage = TranslateShortage(FindInfoString("Shortage", p));
            lclOverage = TranslateOverage(FindInfoString("Overage", p));
            lclOveragePct = FindInfoInteger("OveragePct", string.Empty, p, 0);
            lclShowExpected = ParseEnum(FindInfoString("ShowExpected", p), string.Empty, eShow.InitiallyOn);
            lclShowCompleted = ParseEnum(FindInfoString("ShowCompleted", p), string.Empty, eShow.InitiallyOff);
            lclHeaderID = IsNotNo("HeaderID", p);
            lclHeaderExtra = IsYes("HeaderExtra", p);
            lclWarehouse = FindInfoString("Warehouse", p);
            lclUOM = ParseEnum(FindInfoString("UOM", p), string.Empty, eUOM.None);
            lclDefaultQty = ParseEnum(FindInfoString("DefaultQty", p), string.Empty, eDefaultQty.None);
            lclListviewPartials = IsYes("ListviewPartials", p);
            lclOrderColumn = FindInfoInteger("OrderColumn", string.Empty, p, -1);
            lclStockCodeColumn = FindInfoInteger("StkColumn", string.Empty, p, 0);
            lclQtyColumn = FindInfoInteger("QtyColumn", string.Empty, p, 1);
            lclBinColumn = FindInfoInteger("BinColumn", string.Empty, p, -1);
            lclLineColumn = FindInfoInteger("LineColumn", string.Empty, p, -1);
            lclWhseColumn = FindInfoInteger("WhseColumn", string.Empty, p, -1);
            lclDescColumn = FindInfoInteger("DescColumn", string.Empty, p, -1);
            lclCodeColumn = FindInfoInteger("CodeColumn", string.Empty, p, -1);
            lclLotColumn = FindInfoInteger("LotColumn", string.Empty, p, -1);
            LookupCommonParameters(p);
            SetWarnings(p);
        }

        /// <summary>
        /// The printer (code) labels and reports go to.
        /// </summary>
        public string Printer
        {
            get { return lclPrinter; }
        }

        /// <summary>
        /// Saves the printer for the program (eUniversal: all programs); it is kept when the
        /// server's settings are fetched again.
        /// </summary>
        public bool SetPrinter(string Value, eProgram Program)
        {
            bool saved = SaveInfo("Printer", string.Empty, Program, true, false, 0, Value);
            lclPrinter = FindInfoString("Printer", lclProgram);
            return saved;
        }

        public string Scale
        {
            get { return lclScale; }
        }

        public bool SetScale(string Value, eProgram Program)
        {
            bool saved = SaveInfo("Scale", string.Empty, Program, true, false, 0, Value);
            lclScale = FindInfoString("Scale", lclProgram);
            return saved;
        }

        /// <summary>
        /// Whether a report is printed after posting.
        /// </summary>
        public bool Report
        {
            get { return lclReport; }
        }

        public void setReport(string Value, eProgram Program)
        {
            SaveInfo("Report", Program, Value);
            lclReport = IsYes("Report", lclProgram);
        }

        /// <summary>
        /// Whether completed work is posted (Yes), only saved (No) or queued on the server
        /// (Queue).
        /// </summary>
        public ePost Post
        {
            get { return lclPost; }
        }

        public void SetPost(string Value, eProgram Program)
        {
            SaveInfo("Post", Program, Value);
            lclPost = ParseEnum(FindInfoString("Post", lclProgram), string.Empty, ePost.Yes);
        }

        public void SetCreate(string Value, eProgram Program)
        {
            SaveInfo("Create", Program, Value);
        }

        /// <summary>
        /// The kind of document the program's header asks for (the EntryType setting).
        /// </summary>
        public void SetOrderEntry(string Value, eProgram Program)
        {
            SaveInfo("EntryType", Program, Value);
        }

        public void SetOrderCheck(string Value, eProgram Program)
        {
            SaveInfo("Check", Program, Value);
        }

        public void SetVerify(eProgram Program, bool Value)
        {
            SaveInfo("Verify", Program, Value);
        }

        /// <summary>
        /// Whether the program checks counted lots, bins and quantities against stock.
        /// </summary>
        public bool GetVerify(eProgram Program)
        {
            return FindInfoBoolean("Verify", string.Empty, Program, false);
        }

        public void SetWhse(string Value, eProgram Program)
        {
            SaveInfo("Warehouse", Program, Value);
            lclWarehouse = FindInfoString("Warehouse", lclProgram);
        }

        /// <summary>
        /// The program's default warehouse.
        /// </summary>
        public string Warehouse
        {
            get { return lclWarehouse; }
        }

        /// <summary>
        /// Which carton details are kept: Pack, Tare, Both or None.
        /// </summary>
        public eDetail Detail
        {
            get { return lclDetail; }
        }

        public void SetDetail(string Value, eProgram Program)
        {
            SaveInfo("Detail", Program, Value);
            lclDetail = ParseEnum(FindInfoString("Detail", lclProgram), "eDetail", eDetail.eDetailNone);
        }

        public bool PackDetail
        {
            get { return lclDetail == eDetail.eDetailPack || lclDetail == eDetail.eDetailBoth; }
        }

        public bool TareDetail
        {
            get { return lclDetail == eDetail.eDetailTare || lclDetail == eDetail.eDetailBoth; }
        }

        /// <summary>
        /// How scans of one item are kept: combined into one line or separate.
        /// </summary>
        public eCombine Combine
        {
            get { return lclCombine; }
            set { lclCombine = value; }
        }

        public void setCombine(string Value, eProgram Program)
        {
            SaveInfo("Combine", Program, Value);
            lclCombine = ParseEnum(FindInfoString("Combine", lclProgram), string.Empty, eCombine.CombineItems);
        }

        /// <summary>
        /// How the item screen takes entries: Full (a field each), Simple (one input strip) or
        /// None.
        /// </summary>
        public eTextEntry TextEntry
        {
            get { return lclTextEntry; }
        }

        public void setTextEntry(eProgram Program, string Value)
        {
            SaveInfo("TextEntry", Program, Value);
            lclTextEntry = ParseEnum(FindInfoString("TextEntry", lclProgram), "e", eTextEntry.eFull);
        }

        /// <summary>
        /// Whether the entry fields are cleared after each item.
        /// </summary>
        public bool TextClear
        {
            get { return lclTextClear; }
        }

        public void setTextClear(eProgram Program, string Value)
        {
            SaveInfo("TextClear", Program, Value);
            lclTextClear = IsYes("TextClear", lclProgram);
        }

        /// <summary>
        /// Whether the stock description is shown under the stock code.
        /// </summary>
        public bool TextDescription
        {
            get { return lclTextDescription; }
        }

        public void setTextDescription(eProgram Program, string Value)
        {
            SaveInfo("TextDescription", Program, Value);
            lclTextDescription = IsYes("TextDescription", lclProgram);
        }

        /// <summary>
        /// Whether an entry is saved as soon as it is complete.
        /// </summary>
        public bool InputAutoSave
        {
            get { return lclInputAutoSave; }
            set { lclInputAutoSave = value; }
        }

        public void setInputAutoSave(eProgram Program, string Value)
        {
            SaveInfo("InputAutoSave", Program, Value);
            lclInputAutoSave = IsYes("InputAutoSave", lclProgram);
        }

        /// <summary>
        /// Whether a number of cartons is entered with each item.
        /// </summary>
        public bool InputCartons
        {
            get { return lclInputCartons; }
        }

        public void setInputCartons(eProgram Program, string Value)
        {
            SaveInfo("InputCartons", Program, Value);
            lclInputCartons = IsYes("InputCartons", lclProgram);
        }

        /// <summary>
        /// The caption of the cartons box.
        /// </summary>
        public string CartonLabel
        {
            get { return lclCartonLabel; }
        }

        public void setCartonLabel(eProgram Program, string Value)
        {
            SaveInfo("CartonLabel", Program, Value);
            lclCartonLabel = FindIfExists("CartonLabel", lclProgram, "Cartons");
        }

        /// <summary>
        /// How the X (exception) button behaves; StartOff clears it after each item.
        /// </summary>
        public eXFlag XFlag
        {
            get { return lclXFlag; }
            set { lclXFlag = value; }
        }

        public void setXFlag(eProgram Program, string Value)
        {
            SaveInfo("XFlag", Program, Value);
            lclXFlag = ParseEnum(FindInfoString("XFlag", lclProgram), string.Empty, eXFlag.StartOff);
        }

        public void setXOption(eProgram Program, string Value)
        {
            SaveInfo("XOption", Program, Value);
        }

        /// <summary>
        /// What a short quantity does: allowed, or confirmed first ("Confirm").
        /// </summary>
        public eShortage Shortage
        {
            get { return lclShortage; }
        }

        private static eShortage TranslateShortage(string Value)
        {
            return Value.ToUpper() == "CONFIRM" ? eShortage.eShortageConfirm : eShortage.eShortageAllow;
        }

        public void SetShortage(string Value, eProgram Program)
        {
            SaveInfo("Shortage", string.Empty, Program, false, false, (int)TranslateShortage(Value), Value);
            lclShortage = TranslateShortage(FindInfoString("Shortage", lclProgram));
        }

        /// <summary>
        /// What a quantity over the expected does.
        /// </summary>
        public eOverage Overage
        {
            get { return lclOverage; }
        }

        /// <summary>
        /// The server's overage text: "Allow", "Verify", "AllowVerify", anything else not
        /// allowed.
        /// </summary>
        public eOverage TranslateOverage(string Value)
        {
            switch (Value.ToUpper())
            {
                case "ALLOW":
                    return eOverage.eOverageAllowed;
                case "VERIFY":
                    return eOverage.eOverageVerify;
                case "ALLOWVERIFY":
                    return eOverage.eOverageAllowVerify;
                default:
                    return eOverage.eOverageNotAllowed;
            }
        }

        /// <summary>
        /// Saved as text and as its number, which the direct screens read with FindInfoInteger.
        /// </summary>
        public void SetOverage(string Value, eProgram Program)
        {
            SaveInfo("Overage", string.Empty, Program, false, false, (int)TranslateOverage(Value), Value);
            lclOverage = TranslateOverage(FindInfoString("Overage", lclProgram));
        }

        /// <summary>
        /// How far over the expected quantity may go, in percent.
        /// </summary>
        public int OveragePct
        {
            get { return lclOveragePct; }
        }

        public void SetOveragePct(int Value, eProgram Program)
        {
            SaveInfo("OveragePct", Program, Value);
            lclOveragePct = FindInfoInteger("OveragePct", string.Empty, lclProgram, 0);
        }

        /// <summary>
        /// Whether the expected quantities are shown (AlwaysOn, InitiallyOn, InitiallyOff,
        /// Disabled).
        /// </summary>
        public eShow ShowExpected
        {
            get { return lclShowExpected; }
        }

        /// <summary>
        /// Saves the option; Value comes back as the name of the choice taken.
        /// </summary>
        public void SetShowExpected(ref string Value, eProgram Program)
        {
            Value = ParseEnum(Value, string.Empty, eShow.InitiallyOn).ToString();
            SaveInfo("ShowExpected", Program, Value);
            lclShowExpected = ParseEnum(FindInfoString("ShowExpected", lclProgram), string.Empty, eShow.InitiallyOn);
        }

        public eShow ShowCompleted
        {
            get { return lclShowCompleted; }
        }

        /// <summary>
        /// Whether the title and header show the document number.
        /// </summary>
        public bool HeaderID
        {
            get { return lclHeaderID; }
        }

        public void SetHeaderID(string Value, eProgram Program)
        {
            SaveInfo("HeaderID", Program, Value);
            lclHeaderID = IsNotNo("HeaderID", lclProgram);
        }

        /// <summary>
        /// Whether the header shows the document's extra (e.g. the customer).
        /// </summary>
        public bool HeaderExtra
        {
            get { return lclHeaderExtra; }
        }

        public void SetHeaderExtra(string Value, eProgram Program)
        {
            SaveInfo("HeaderExtra", Program, Value);
            lclHeaderExtra = IsYes("HeaderExtra", lclProgram);
        }

        /// <summary>
        /// The unit quantities are entered in.
        /// </summary>
        public eUOM UOM
        {
            get { return lclUOM; }
        }

        /// <summary>
        /// The quantity filled in for a scanned item; a program may change it for its run.
        /// </summary>
        public eDefaultQty DefaultQty
        {
            get { return lclDefaultQty; }
            set { lclDefaultQty = value; }
        }

        /// <summary>
        /// Whether a line with any count leaves the list.
        /// </summary>
        public bool ListviewPartials
        {
            get { return lclListviewPartials; }
        }

        /// <summary>
        /// Whether postings go through with the server's warnings ignored (set for a program by
        /// SetWarnings).
        /// </summary>
        public bool IgnoreWarnings
        {
            get { return lclIgnoreWarnings; }
        }

        public void SetWarnings(eProgram Program)
        {
            lclIgnoreWarnings = IsYes("IgnoreWarnings", Program);
        }

        /// <summary>
        /// Positions of the item grid's columns (-1: not shown).
        /// </summary>
        public int GetOrderColumn { get { return lclOrderColumn; } }
        public int GetStockCodeColumn { get { return lclStockCodeColumn; } }
        public int GetQtyColumn { get { return lclQtyColumn; } }
        public int GetBinColumn { get { return lclBinColumn; } }
        public int GetLineColumn { get { return lclLineColumn; } }
        public int GetWhseColumn { get { return lclWhseColumn; } }
        public int GetDescColumn { get { return lclDescColumn; } }
        public int GetCodeColumn { get { return lclCodeColumn; } }
        public int GetLotColumn { get { return lclLotColumn; } }

        /// <summary>
        /// The number of grid columns before the item column, which comes last.
        /// </summary>
        public int Columns
        {
            get
            {
                int last = Math.Max(Math.Max(Math.Max(lclOrderColumn, lclStockCodeColumn), Math.Max(lclQtyColumn, lclBinColumn)),
                    Math.Max(Math.Max(lclLineColumn, lclWhseColumn), Math.Max(Math.Max(lclDescColumn, lclCodeColumn), lclLotColumn)));
                return last + 1;
            }
        }

        public void SetOrderColumn(eProgram Program, int Value) { SaveInfo("OrderColumn", Program, Value); ReadProgram(); }
        public void SetStockCodeColumn(eProgram Program, int Value) { SaveInfo("StkColumn", Program, Value); ReadProgram(); }
        public void SetQtyColumn(eProgram Program, int Value) { SaveInfo("QtyColumn", Program, Value); ReadProgram(); }
        public void SetBinColumn(eProgram Program, int Value) { SaveInfo("BinColumn", Program, Value); ReadProgram(); }
        public void SetLineColumn(eProgram Program, int Value) { SaveInfo("LineColumn", Program, Value); ReadProgram(); }
        public void SetWhseColumn(eProgram Program, int Value) { SaveInfo("WhseColumn", Program, Value); ReadProgram(); }
        public void SetDescColumn(eProgram Program, int Value) { SaveInfo("DescColumn", Program, Value); ReadProgram(); }
        public void SetCodeColumn(eProgram Program, int Value) { SaveInfo("CodeColumn", Program, Value); ReadProgram(); }
        public void SetLotColumn(eProgram Program, int Value) { SaveInfo("LotColumn", Program, Value); ReadProgram(); }

        /// <summary>
        /// Reads the program's reference and notation options (Reference and Notation:
        /// "Required", "Optional" or "No"; RefValue and NoteValue: the text filled in; RefReset
        /// and NoteReset; ReferenceLength and NotationLength) into Reference, Notation, RefValue,
        /// NoteValue and the lengths, and returns them with the default quantity.
        /// </summary>
        public CommonParameters LookupCommonParameters(eProgram Program)
        {
            CommonParameters parameters = new CommonParameters();
            parameters.DefaultQty = Program == lclProgram ? lclDefaultQty : ParseEnum(FindInfoString("DefaultQty", Program), string.Empty, eDefaultQty.None);
            parameters.RefValue = FindInfoString("RefValue", Program);
            parameters.NoteValue = FindInfoString("NoteValue", Program);
            parameters.RefReset = IsYes("RefReset", Program);
            parameters.NoteReset = IsYes("NoteReset", Program);
            lclReference = TranslateReference(FindInfoString("Reference", Program));
            lclNotation = TranslateReference(FindInfoString("Notation", Program));
            lclRefValue = parameters.RefValue;
            lclNoteValue = parameters.NoteValue;
            lclReferenceLength = FindIfExists("ReferenceLength", Program, 30);
            lclNotationLength = FindIfExists("NotationLength", Program, 50);
            return parameters;
        }

        private static eReference TranslateReference(string Value)
        {
            switch (Value.ToUpper())
            {
                case "REQUIRED":
                    return eReference.eRequired;
                case "NO":
                case "NOTDISPLAYED":
                    return eReference.eNotDisplayed;
                default:
                    return eReference.eOptional;
            }
        }

        public eReference Reference { get { return lclReference; } }
        public eReference Notation { get { return lclNotation; } }
        public string RefValue { get { return lclRefValue; } }
        public string NoteValue { get { return lclNoteValue; } }
        public int ReferenceLength { get { return lclReferenceLength; } }
        public int NotationLength { get { return lclNotationLength; } }
        #endregion
    }
}
