/*
 * Keeps one set of option settings, tare and pack counters and related lists in memory, and
 * mirrors each of them into rows of an SQL Server CE table named Options, keyed by ID, Code and an
 * optional SubCode. Setters and the string-parsing Set methods update a field and then write it
 * through SaveOption, which deletes and re-inserts the row, or through Update, which changes
 * InfoNumber in place. Read calls Clear to load defaults from GlobalInfo.Info, then feeds every
 * row for the current ID through ParseInfo and applies the loaded sort. The TareStatus and
 * PackStatus setters act as a small state machine: they allocate container numbers, zero them on
 * close and can print labels. The same table also holds error lists, generic and optional fields,
 * comments and extras, which are reached through a single cursor-style lookup and through grid
 * views. Clear or Read must run before other members, because Clear sets the ID that every query
 * uses.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Data.SqlServerCe;
using System.Collections.Generic;
using System.Drawing;

namespace SelbeNo
{
    /// <summary>
    /// One instance caches the options for a single ID. The fields stay valid only while every
    /// change goes through the setters or Set methods shown here, because those are what keep the
    /// table in step with the fields.
    /// </summary>
    public class clsOptions
    {
        /// <summary>
        /// State of a tare or pack container. The value is stored as an int in InfoNumber and cast
        /// back in ParseInfo, so reordering members would change the meaning of rows already saved.
        /// The same applies to every enum here that is saved by casting to int.
        /// </summary>
        public enum eStatus
        {
            eStatusClosed,
            eStatusInProcess,
            eStatusReopened,
            eStatusNotUsed,
            eStatusMaster,
            eStatusEndMaster,
            eStatusBefore,
            eStatusCancel
        }

        /// <summary>
        /// Chooses which container labels PackLabels and TareLabels allow. It is set from text
        /// through the Labels setter.
        /// </summary>
        public enum eLabels
        {
            eLabelsNone,
            eLabelsPack,
            eLabelsTare,
            eLabelsBoth
        }
        /// <summary>
        /// Kept only in memory, because the LastScan setter saves nothing. The PackStatus close
        /// branch reads it to decide whether to skip a pack label.
        /// </summary>
        public enum eLastScan
        {
            eLastScanNone,
            eLastScanTare,
            eLastScanPack
        }
        /// <summary>
        /// With ePackFlagNoIfTare, closing a pack prints no pack label when the last scan was a
        /// tare.
        /// </summary>
        public enum ePackFlag
        {
            ePackFlagNone,
            ePackFlagNoIfTare
        }
        /// <summary>
        /// Besides yes/no settings, this is passed as the Permanent flag to SaveOption and Update,
        /// where it is cast to 0 or 1 and written to the Permanent bit column.
        /// </summary>
        public enum eYesNo
        {
            No,
            Yes
        }

        /// <summary>
        /// SetupSort maps each value to sort priorities on GlobalInfo.Items. NotSpecified leaves
        /// whatever ResetSort produced.
        /// </summary>
        public enum eSort
        {
            NotSpecified,
            Order,
            StockCode,
            Bin,
            ReverseBin
        }
        /// <summary>
        /// SetLotCapture maps both "Yes" and "Ask" to Yes.
        /// </summary>
        public enum eLots
        {
            No,
            Yes,
            Validate
        }
        /// <summary>
        /// SetSerialCapture maps the text "Single" to Simple. No text maps to anything outside the
        /// listed cases.
        /// </summary>
        public enum eSerials
        {
            No,
            Yes,
            Accept,
            Validate,
            Simple
        }
        /// <summary>
        /// SetBinCapture never yields Track. Track can only come from the BinCapture property or
        /// from a stored number, and BinsRequired still counts it as needing bins.
        /// </summary>
        public enum eCapture
        {
            Ask,
            UseDefault,
            AskOnce,
            DoNotAsk,
            Verify,
            Track
        }

        /// <summary>
        /// SetScanInterface maps "BOTH", "INTERFACE" and "REFERENCE" onto these values.
        /// </summary>
        public enum eScanInterface
        {
            eScanInterfaceNo,
            eScanInterfaceBoth,
            eScanInterfaceOnly
        }

        /// <summary>
        /// SetQtyOption maps option text onto these values, and any text it does not recognise
        /// gives QtyOne.
        /// </summary>
        public enum eQtyOptions
        {
            QtyAsk,
            QtyOne,
            QtyAUM,
            QtyOUM,
            QtyDisallow,
            QtyFromTable
        }

        /// <summary>
        /// SetSplitUOM maps "yes" and "ask" to Yes and "autoone" to AutoOne.
        /// </summary>
        public enum eSplitUOM
        {
            No,
            Yes,
            AutoOne
        }

        /// <summary>
        /// Saved in InfoNumber of Optional rows. GetGeneric and SetGeneric only treat eCTInteger
        /// specially; string and date fields both travel as InfoString text.
        /// </summary>
        public enum eCodeType
        {
            eCTString,
            eCTInteger,
            eCTDate
        }

        /// <summary>
        /// Describes one optional field: its code, its value type, its prompt text and whether it
        /// is required. The layout matches the Optional row written by AddOptional and read back in
        /// ParseInfo.
        /// </summary>
        public struct tOptional
        {
            public string Code;
            public eCodeType Type;
            public string Prompt;
            public bool Required;
        }

        /// <summary>
        /// OptionalInfo finds fields by code, and idxOptional keeps the order they were added, so
        /// 1-based item numbers map to codes. The two must change together, as they do in
        /// AddOptional and Clear.
        /// </summary>
        private Dictionary<string, tOptional> OptionalInfo = new Dictionary<string, tOptional>();
        private List<string> idxOptional = new List<string>();

        /// <summary>
        /// False when GlobalInfo.gblProgram is eVMI, eReplenishment or eVerify, and true for every
        /// other program.
        /// </summary>
        public bool ExpectedQuantity
        {
            get
            {
                if (GlobalInfo.gblProgram == gclsInfo.eProgram.eVMI || GlobalInfo.gblProgram == gclsInfo.eProgram.eReplenishment || GlobalInfo.gblProgram == gclsInfo.eProgram.eVerify)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Row key used by almost every query in the class. Clear sets it from
        /// GlobalInfo.Status.ID, and until then it is null.
        /// </summary>
        string sID;
        public string ID
        {
            get { return sID; }
            set { sID = value; }
        }

        string sSplit;
        /// <summary>
        /// True for any non-empty split value, including whitespace.
        /// </summary>
        public bool IsSplit()
        {
            return !(string.IsNullOrEmpty(sSplit));
        }

        /// <summary>
        /// Saved as a permanent row, as are the other plain option setters below.
        /// </summary>
        public string Split
        {
            get { return sSplit; }
            set
            {
                sSplit = value;
                SaveOption("Split", value, eYesNo.Yes);
            }
        }

        string sLevelCode;
        public string LevelCode
        {
            get { return sLevelCode; }
            set
            {
                sLevelCode = value;
                SaveOption("LevelCode", value, eYesNo.Yes);
            }
        }

        /// <summary>
        /// An empty value is replaced by the current local time formatted yyyyMMddHHmmssff, which
        /// is sixteen digits. Whatever ends up in the field is what gets saved.
        /// </summary>
        string sSplitUpdate;
        public string SplitUpdate
        {
            get { return sSplitUpdate; }
            set
            {
                if(value.Length==0)
                {
                    sSplitUpdate = DateTime.Now.ToString("yyyyMMddHHmmssff");
                } else
                {
                    sSplitUpdate = value;
                }
                SaveOption("SplitUpdate", sSplitUpdate, eYesNo.Yes);
            }
        }

        /// <summary>
        /// Last scan type, held only in memory and not reset by Clear. PackStatus reads it when a
        /// pack closes.
        /// </summary>
        eLastScan lclLastScan;
        string lclLastCode;
        public string LastCode
        {
            get { return lclLastCode; }
            set
            {
                lclLastCode = value;
                SaveOption("LastCode", lclLastCode, eYesNo.Yes);
            }
        }

        /// <summary>
        /// Reads iCurrentTare directly rather than the CurrentTare getter. It gives empty text when
        /// tare is not used, "Master" in master state, and the plain number otherwise, including 0
        /// when closed.
        /// </summary>
        public string TareText
        {
            get
            {
                switch (iTareStatus)
                {
                    case eStatus.eStatusNotUsed:
                        return string.Empty;
                    default:
                        if(iTareStatus==eStatus.eStatusMaster)
                        {
                            return "Master";
                        }
                        return iCurrentTare.ToString();
                }
            }
        }

        /// <summary>
        /// Same rules as TareText, applied to the pack fields.
        /// </summary>
        public string PackText
        {
            get
            {
                switch (iPackStatus)
                {
                    case eStatus.eStatusNotUsed:
                        return string.Empty;
                    default:
                        if (iPackStatus==eStatus.eStatusMaster)
                        {
                            return "Master";
                        }
                        return iCurrentPack.ToString();
                }
            }
        }

        int iCurrentTare;
        /// <summary>
        /// The getter returns fixed values instead of the field when tare is not used (999999999)
        /// or is in master state (999999998). Callers that compare or store this number see those
        /// values.
        /// </summary>
        public int CurrentTare
        {
            get
            {
                switch (iTareStatus)
                {
                    case eStatus.eStatusNotUsed:
                        return 999999999;
                    case eStatus.eStatusMaster:
                        return 999999998;
                    default:
                        return iCurrentTare;
                }
            }
            set
            {
                // Writes only on a real change, so setting the same number causes no database
                // traffic.
                if (iCurrentTare != value)
                {
                    iCurrentTare = value;
                    Update("CurrentTare", value);
                    // Raises the high-water mark when it is exceeded. With highest 3, setting 5
                    // makes highest 5, while setting 2 leaves it at 3.
                    if (iHighestTare < value)
                    {
                        HighestTare = value;
                    }
                }
            }
        }

        int iCurrentPack;
        /// <summary>
        /// Pack counterpart of CurrentTare, with the same fixed getter values and the same
        /// high-water rule.
        /// </summary>
        public int CurrentPack
        {
            get
            {
                switch (iPackStatus)
                {
                    case eStatus.eStatusNotUsed:
                        return 999999999;
                    case eStatus.eStatusMaster:
                        return 999999998;
                    default:
                        return iCurrentPack;
                }
            }
            set
            {
                if (iCurrentPack != value)
                {
                    iCurrentPack = value;
                    Update("CurrentPack", value);
                    if (iHighestPack < value)
                    {
                        HighestPack = value;
                    }
                }
            }
        }

        int iHighestTare;
        /// <summary>
        /// Highest tare number handed out so far. The InProcess branch of TareStatus opens the next
        /// tare at this value plus one.
        /// </summary>
        public int HighestTare
        {
            get { return iHighestTare; }
            set
            {
                // The change check skips the Update row write when the value is the same.
                if (iHighestTare != value)
                {
                    iHighestTare = value;
                    Update("HighestTare", value);
                }
            }
        }

        int iHighestPack;
        /// <summary>
        /// Highest pack number handed out so far. The InProcess branch of PackStatus allocates from
        /// it.
        /// </summary>
        public int HighestPack
        {
            get { return iHighestPack; }
            set
            {
                if (iHighestPack != value)
                {
                    iHighestPack = value;
                    Update("HighestPack", value);
                }
            }
        }

        private eStatus iTareStatus;
        /// <summary>
        /// State machine for the current tare. The requested value can be changed before it is
        /// stored, and the stored status and counter rows are rewritten as part of the change.
        /// </summary>
        public eStatus TareStatus
        {
            get { return iTareStatus; }
            set
            {
                // Re-setting the same status does nothing, so a closed tare cannot print its label
                // twice through this path.
                if (iTareStatus == value)
                {
                    return;
                }
                // A request to go InProcess is ignored while in Master. Master only ends through
                // EndMaster or another status.
                if (value == eStatus.eStatusInProcess && iTareStatus == eStatus.eStatusMaster)
                {
                    return;
                }
                // Closing the tare first closes the pack through the PackStatus setter. That may
                // print the pack label and zero the pack before the tare label below.
                if (value == eStatus.eStatusClosed)
                {
                    PackStatus = eStatus.eStatusClosed;
                }
                // With tare detail switched off, every request collapses to NotUsed, and NotUsed
                // has no branch in the switch below.
                if (GlobalInfo.Info.TareDetail == true)
                {
                    iTareStatus = value;
                }
                else
                {
                    iTareStatus = eStatus.eStatusNotUsed;
                }
                switch (iTareStatus)
                {
                    // EndMaster is never stored. It becomes Closed when no tare number is held,
                    // and InProcess when one is, so the held number carries on.
                    case eStatus.eStatusEndMaster:
                        if (iCurrentTare == 0)
                        {
                            iTareStatus = eStatus.eStatusClosed;
                            break;
                        }
                        else
                        {
                            iTareStatus = eStatus.eStatusInProcess;
                        }
                        break;
                    // A tare label is printed only when a tare was actually open and tare labels
                    // are enabled. After that the number is zeroed, which also writes the
                    // CurrentTare row.
                    case eStatus.eStatusClosed:
                        if (iCurrentTare != 0 && GlobalInfo.Options.TareLabels)
                        {
                            gmdlLabels.PrintLabel(gmdlLabels.eLabelType.eLabelTare);
                        }
                        CurrentTare = 0;
                        break;
                    // Opens the next number only when none is held. With highest 4 and current 0,
                    // current becomes 5 and the CurrentTare setter raises highest to 5. A reopened
                    // tare keeps its number.
                    case eStatus.eStatusInProcess:
                        if (iCurrentTare == 0)
                        {
                            CurrentTare = iHighestTare + 1;
                        }
                        break;
                    // Only the newest tare, where current equals highest, is withdrawn. Current 5
                    // and highest 5 become current 0 and highest 4. The decrement acts on the
                    // field directly rather than through the HighestTare setter, and the status
                    // stays Cancel.
                    case eStatus.eStatusCancel:
                        if (iCurrentTare != 0 && iCurrentTare == iHighestTare)
                        {
                            CurrentTare = 0;
                            iHighestTare--;
                        }
                        break;

                }
                // Runs after the switch, so the saved status is the adjusted one, such as Closed
                // for an EndMaster request with no tare.
                Update("TareStatus", (int)iTareStatus);
            }
        }

        /// <summary>
        /// Sets the number through CurrentTare, so it is saved and may raise HighestTare. The two
        /// status fields are then assigned directly, bypassing their setters, so no label prints
        /// and no status row is written here.
        /// </summary>
        public void GoToTare(int value)
        {
            CurrentTare = value;
            iTareStatus = eStatus.eStatusReopened;
            iPackStatus = eStatus.eStatusClosed;
        }


        private eStatus iPackStatus;
        /// <summary>
        /// State machine for the current pack, built like TareStatus. It adds a rule for master
        /// requests when labels are on and keeps the Reopened state when the pack goes InProcess.
        /// </summary>
        public eStatus PackStatus
        {
            get { return iPackStatus; }
            set
            {
                if (iPackStatus == value)
                {
                    return;
                }
                if (value == eStatus.eStatusInProcess && iPackStatus == eStatus.eStatusMaster)
                {
                    return;
                }
                // The previous status is kept to suppress the label on a reopened pack and to
                // restore Reopened in the InProcess branch.
                eStatus iLastPack = iPackStatus;
                if (GlobalInfo.Info.PackDetail == true)
                {
                    // When pack labels print, a Master request becomes an ordinary InProcess pack.
                    if (value == eStatus.eStatusMaster && GlobalInfo.Options.PackLabels == true)
                    {
                        iPackStatus = eStatus.eStatusInProcess;
                    }
                    else
                    {
                        iPackStatus = value;
                    }
                }
                else
                {
                    iPackStatus = eStatus.eStatusNotUsed;
                }
                // The switch runs on a copy because its branches reassign iPackStatus.
                eStatus iPackChange = iPackStatus;
                switch (iPackChange)
                {
                    // Same rule as tare: EndMaster becomes Closed with no pack number held and
                    // InProcess when one is held.
                    case eStatus.eStatusEndMaster:
                        if (iCurrentPack == 0)
                        {
                            iPackStatus = eStatus.eStatusClosed;
                        }
                        else
                        {
                            iPackStatus = eStatus.eStatusInProcess;
                        }
                        break;
                    // The label prints only when a pack number is held and pack labels are on, and
                    // when PackFlag is None or the last scan was not a tare, and when the pack was
                    // not reopened. With NoIfTare set and LastScan at Tare, closing prints
                    // nothing.
                    case eStatus.eStatusClosed:
                        if (iCurrentPack != 0 && GlobalInfo.Options.PackLabels)
                        {
                            if (GlobalInfo.Options.PackFlag == ePackFlag.ePackFlagNone || lclLastScan != eLastScan.eLastScanTare)
                            {
                                if (iLastPack != eStatus.eStatusReopened)
                                {
                                    gmdlLabels.PrintLabel(gmdlLabels.eLabelType.eLabelPack);
                                }
                            }
                        }
                        // Zeroing goes through the setter, so the CurrentPack row is written.
                        CurrentPack = 0;
                        break;
                    case eStatus.eStatusInProcess:
                        // Allocates highest plus one when no pack is held, so with highest 2 the
                        // new pack is 3.
                        if (iCurrentPack == 0)
                        {
                            CurrentPack = iHighestPack + 1;
                        }
                        // A reopened pack stays Reopened instead of becoming an ordinary
                        // in-process pack, so a later close still skips its label.
                        if(iLastPack==eStatus.eStatusReopened)
                        {
                            iPackStatus = iLastPack;
                        }
                        break;
                }
                // Saves the final adjusted status, not the value that was requested.
                Update("PackStatus", (int)iPackStatus);
            }
        }

        /// <summary>
        /// Saves the number through CurrentPack but sets Reopened directly without the setter. Tare
        /// state is left alone, unlike GoToTare.
        /// </summary>
        public void GoToPack(int value)
        {
            CurrentPack = value;
            iPackStatus = eStatus.eStatusReopened;
        }

        /// <summary>
        /// Builds a status line. Each enabled part is shown as current/highest, or "-/" plus
        /// highest when closed. Tare in process 2 of 3 with pack closed at highest 5 gives "T/P:
        /// 2/3 : -/5". With only pack detail the same pack gives "Pack: -/5", and with neither the
        /// result is empty.
        /// </summary>
        public string TarePackString()
        {
            string sTare = string.Empty;
            string sPack = string.Empty;
            if (GlobalInfo.Info.TareDetail)
            {
                // Master and Cancel have no case, so for those statuses only the highest number is
                // shown, for example "Tare: 3".
                switch (iTareStatus)
                {
                    case eStatus.eStatusClosed:
                    case eStatus.eStatusNotUsed:
                        sTare = "-/";
                        break;
                    case eStatus.eStatusInProcess:
                    case eStatus.eStatusReopened:
                        sTare = iCurrentTare.ToString() + "/";
                        break;
                }
                sTare = sTare + iHighestTare.ToString();
            }
            if (GlobalInfo.Info.PackDetail)
            {
                // There is no NotUsed case here, so that status also shows only the highest
                // number.
                switch (iPackStatus)
                {
                    case eStatus.eStatusClosed:
                        sPack = "-/";
                        break;
                    case eStatus.eStatusInProcess:
                    case eStatus.eStatusReopened:
                        sPack = iCurrentPack.ToString() + "/";
                        break;
                }
                sPack = sPack + iHighestPack.ToString();
            }
            if (sPack.Length > 0)
            {
                if (sTare.Length > 0)
                {
                    return "T/P: " + sTare + " : " + sPack;
                }
                return "Pack: " + sPack;
            }
            if (sTare.Length > 0)
            {
                return "Tare: " + sTare;
            }
            return string.Empty;
        }

        eLots lclLotCapture;
        /// <summary>
        /// Setter that takes the enum directly, saving it as an int. SetLotCapture below maps text
        /// onto it instead.
        /// </summary>
        public eLots LotCapture
        {
            get { return lclLotCapture; }
            set
            {
                lclLotCapture = value;
                SaveOption("LotCapture", (int)lclLotCapture, eYesNo.Yes);
            }
        }

        /// <summary>
        /// Not persisted. It keeps its value across Read and Clear.
        /// </summary>
        public eLastScan LastScan
        {
            get { return lclLastScan; }
            set { lclLastScan = value; }
        }

        /// <summary>
        /// Matches text case-sensitively. "Yes" and "Ask" give Yes, "Validate" gives Validate, and
        /// anything else, including "yes", gives No. The field is set directly and saved once at
        /// the end.
        /// </summary>
        public void SetLotCapture(string value)
        {
            switch (value)
            {
                case "Yes":
                case "Ask":
                    lclLotCapture = eLots.Yes;
                    break;
                case "Validate":
                    lclLotCapture = eLots.Validate;
                    break;
                default:
                    lclLotCapture = eLots.No;
                    break;
            }
            SaveOption("LotCapture", (int)lclLotCapture, eYesNo.Yes);
        }

        bool lclStockCheck;
        public bool StockCheck
        {
            get { return lclStockCheck; }
            set
            {
                lclStockCheck = value;
                SaveOption("StockCheck", lclStockCheck, eYesNo.Yes);
            }
        }

        eCapture lclBinCapture;
        /// <summary>
        /// Saved under Code BinCapture with SubCode Option. The default bin shares the same Code
        /// under SubCode Default, and because this overload deletes only its own SubCode, the two
        /// rows coexist.
        /// </summary>
        public eCapture BinCapture
        {
            get { return lclBinCapture; }
            set
            {
                lclBinCapture = value;
                SaveOption("BinCapture", "Option", (int)lclBinCapture, eYesNo.Yes);
            }
        }

        /// <summary>
        /// Case-sensitive mapping: "Yes"/"Ask" give Ask, "Default" gives UseDefault, "Single" gives
        /// AskOnce, "Verify" gives Verify, and anything else gives DoNotAsk.
        /// </summary>
        public void SetBinCapture(string value)
        {
            switch (value)
            {
                case "Yes":
                case "Ask":
                    lclBinCapture = eCapture.Ask;
                    break;
                case "Default":
                    lclBinCapture = eCapture.UseDefault;
                    break;
                case "Single":
                    lclBinCapture = eCapture.AskOnce;
                    break;
                case "Verify":
                    lclBinCapture = eCapture.Verify;
                    break;
                default:
                    lclBinCapture = eCapture.DoNotAsk;
                    break;
            }
            SaveOption("BinCapture", "Option", (int)lclBinCapture, eYesNo.Yes);
        }

        /// <summary>
        /// Reads GlobalInfo.Options rather than this instance's field, so the answer follows the
        /// global options object. It is false whenever bins are off in GlobalInfo.Info, and true
        /// only for Ask, Verify or Track.
        /// </summary>
        public bool BinsRequired()
        {
            if (GlobalInfo.Info.Bins == false)
            {
                return false;
            }
            if (GlobalInfo.Options.BinCapture == clsOptions.eCapture.Ask)
            {
                return true;
            }
            if (GlobalInfo.Options.BinCapture == clsOptions.eCapture.Verify)
            {
                return true;
            }
            if (GlobalInfo.Options.BinCapture == clsOptions.eCapture.Track)
            {
                return true;
            }
            return false;
        }

        string lclBin;
        /// <summary>
        /// Default bin, saved as InfoString under BinCapture/Default and restored from that row in
        /// ParseInfo.
        /// </summary>
        public string Bin
        {
            get { return (lclBin); }
            set
            {
                lclBin = value;
                SaveOption("BinCapture", "Default", value, eYesNo.Yes);
            }
        }

        eSerials lclSerialCapture;
        public eSerials SerialCapture
        {
            get { return lclSerialCapture; }
            set
            {
                lclSerialCapture = value;
                SaveOption("SerialCapture", (int)lclSerialCapture, eYesNo.Yes);
            }
        }

        /// <summary>
        /// Case-sensitive mapping: "Yes" gives Yes, "Single" gives Simple, "Accept" and "Validate"
        /// map to their own values, and anything else gives No.
        /// </summary>
        public void SetSerialCapture(string value)
        {
            switch (value)
            {
                case "Yes":
                    lclSerialCapture = eSerials.Yes;
                    break;
                case "Single":
                    lclSerialCapture = eSerials.Simple;
                    break;
                case "Accept":
                    lclSerialCapture = eSerials.Accept;
                    break;
                case "Validate":
                    lclSerialCapture = eSerials.Validate;
                    break;
                default:
                    lclSerialCapture = eSerials.No;
                    break;
            }
            SaveOption("SerialCapture", (int)lclSerialCapture, eYesNo.Yes);
        }

        eSort lclSort;
        bool lclShowBin;
        bool lclEdit;
        /// <summary>
        /// Matching ignores case, and unknown text gives NotSpecified. SetupSort runs right after
        /// saving, so the item order on GlobalInfo.Items changes immediately rather than at the
        /// next Read.
        /// </summary>
        public void SetSort(string value)
        {
            switch (value.ToLower())
            {
                case "bin":
                    lclSort = eSort.Bin;
                    break;
                case "stockcode":
                    lclSort = eSort.StockCode;
                    break;
                case "order":
                    lclSort = eSort.Order;
                    break;
                case "reversebin":
                    lclSort = eSort.ReverseBin;
                    break;
                default:
                    lclSort = eSort.NotSpecified;
                    break;
            }
            SaveOption("Sort", (int)lclSort, eYesNo.Yes);
            SetupSort();
        }

        bool lclConvertUpper;

        /// <summary>
        /// Read-only here. It changes only through SetConvertUpper or when Read loads a stored row.
        /// </summary>
        public bool ConvertUpper
        {
            get { return lclConvertUpper; }
        }

        /// <summary>
        /// Goes through SetBoolean, so only the exact text "Yes" turns the setting on.
        /// </summary>
        public void SetConvertUpper(string value)
        {
            lclConvertUpper = SetBoolean("ConvertUpper", value);
        }

        bool lclAlphaNumeric;
        public bool AlphaNumeric
        {
            get { return lclAlphaNumeric; }
        }

        /// <summary>
        /// Same exact-"Yes" rule as SetConvertUpper.
        /// </summary>
        public void SetAlphaNumeric(string value)
        {
            lclAlphaNumeric = SetBoolean("AlphaNumeric", value);
        }

        eLabels lclLabels;
        /// <summary>
        /// PrintLabels acts as a master switch: while it is off, this is false whatever Labels
        /// says.
        /// </summary>
        public bool PackLabels
        {
            get
            {
                if (lclPrintLabels == false)
                {
                    return false;
                }
                if (lclLabels == eLabels.eLabelsPack || lclLabels == eLabels.eLabelsBoth)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// True only when PrintLabels is on and Labels is Tare or Both.
        /// </summary>
        public bool TareLabels
        {
            get
            {
                if (lclPrintLabels == false)
                {
                    return false;
                }
                if (lclLabels == eLabels.eLabelsTare || lclLabels == eLabels.eLabelsBoth)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Write-only. Matching ignores case, and unknown text, including empty, gives None.
        /// </summary>
        public string Labels
        {
            set
            {
                switch (value.ToUpper())
                {
                    case "PACK":
                        lclLabels = eLabels.eLabelsPack;
                        break;
                    case "TARE":
                        lclLabels = eLabels.eLabelsTare;
                        break;
                    case "BOTH":
                        lclLabels = eLabels.eLabelsBoth;
                        break;
                    default:
                        lclLabels = eLabels.eLabelsNone;
                        break;
                }
                SaveOption("Labels", (int)lclLabels, eYesNo.Yes);
            }
        }

        bool lclPrintLabels;
        /// <summary>
        /// This flag gates both PackLabels and TareLabels.
        /// </summary>
        public bool PrintLabels
        {
            get { return lclPrintLabels; }
            set
            {
                lclPrintLabels = value;
                SaveOption("PrintLabels", lclPrintLabels, eYesNo.Yes);
            }
        }

        ePackFlag lclPackFlag;
        public ePackFlag PackFlag
        {
            get
            {
                return lclPackFlag;
            }
        }

        /// <summary>
        /// Only "NOIFTARE", in any case, sets NoIfTare. Any other text resets the flag to None.
        /// </summary>
        public void setPackflag(string vData)
        {
            if (vData.ToUpper() == "NOIFTARE")
            {
                lclPackFlag = ePackFlag.ePackFlagNoIfTare;
            }
            else
            {
                lclPackFlag = ePackFlag.ePackFlagNone;
            }
            SaveOption("PackFlag", (int)lclPackFlag, eYesNo.Yes);
        }

        gclsInfo.eShortage lclShortage;
        public gclsInfo.eShortage Shortage
        {
            get
            {
                return lclShortage;
            }
        }

        /// <summary>
        /// Only "CONFIRM", in any case, gives eShortageConfirm. Any other text allows shortages.
        /// </summary>
        public void SetShortage(string value)
        {
            if (value.ToUpper() == "CONFIRM")
            {
                lclShortage = gclsInfo.eShortage.eShortageConfirm;
            }
            else
            {
                lclShortage = gclsInfo.eShortage.eShortageAllow;
            }
            SaveOption("Shortage", (int)lclShortage, eYesNo.Yes);
        }

        gclsInfo.eOverage lclOverage;
        public gclsInfo.eOverage Overage
        {
            get { return lclOverage; }
            set
            {
                lclOverage = value;
                SaveOption("Overage", (int)lclOverage, eYesNo.Yes);
            }
        }

        /// <summary>
        /// Assigns through the Overage property, so each branch saves once. Unrecognised text gives
        /// eOverageNotAllowed.
        /// </summary>
        public void SetOverage(string value)
        {
            switch (value.ToUpper())
            {
                case "ALLOW":
                    Overage = gclsInfo.eOverage.eOverageAllowed;
                    break;
                case "VERIFY":
                    Overage = gclsInfo.eOverage.eOverageVerify;
                    break;
                case "ALLOWVERIFY":
                    Overage = gclsInfo.eOverage.eOverageAllowVerify;
                    break;
                default:
                    Overage = gclsInfo.eOverage.eOverageNotAllowed;
                    break;
            }
        }

        int lclOveragePct;
        /// <summary>
        /// Starts from GlobalInfo.Info.OveragePct in Clear. No range is enforced here.
        /// </summary>
        public int OveragePct
        {
            get { return lclOveragePct; }
            set
            {
                lclOveragePct = value;
                SaveOption("OveragePct", lclOveragePct, eYesNo.Yes);
            }
        }

        eScanInterface lclScanInterface;
        public eScanInterface ScanInterface
        {
            get
            {
                return lclScanInterface;
            }
        }

        /// <summary>
        /// There is no default case, so unrecognised text keeps the current value, which is still
        /// saved again.
        /// </summary>
        public void SetScanInterface(string value)
        {
            switch (value.ToUpper())
            {
                case "BOTH":
                    lclScanInterface = eScanInterface.eScanInterfaceBoth;
                    break;
                case "INTERFACE":
                    lclScanInterface = eScanInterface.eScanInterfaceOnly;
                    break;
                case "REFERENCE":
                    lclScanInterface = eScanInterface.eScanInterfaceNo;
                    break;
            }
            SaveOption("ScanInterface", (int)lclScanInterface, eYesNo.Yes);
        }

        eYesNo lclTareScan;
        public eYesNo TareScan
        {
            get
            {
                return lclTareScan;
            }
        }

        /// <summary>
        /// Only "NO", in any case, turns tare scanning off. Empty or any other text gives Yes.
        /// </summary>
        public void setTareScan(string value)
        {
            if (value.ToUpper() == "NO")
            {
                lclTareScan = eYesNo.No;
            }
            else
            {
                lclTareScan = eYesNo.Yes;
            }
            SaveOption("TareScan", (int)lclTareScan, eYesNo.Yes);
        }

        eYesNo lclPackScan;
        public eYesNo PackScan
        {
            get
            {
                return lclPackScan;
            }
        }

        /// <summary>
        /// Same rule as setTareScan: only "NO" gives No.
        /// </summary>
        public void setPackScan(string value)
        {
            if (value.ToUpper() == "NO")
            {
                lclPackScan = eYesNo.No;
            }
            else
            {
                lclPackScan = eYesNo.Yes;
            }
            SaveOption("PackScan", (int)lclPackScan, eYesNo.Yes);
        }

        eQtyOptions lclQtyOnStockScan;
        public eQtyOptions QtyOnStockScan
        {
            get { return lclQtyOnStockScan; }
            set
            {
                lclQtyOnStockScan = value;
                SaveOption("QtyOnStockScan", (int)lclQtyOnStockScan, eYesNo.Yes);
            }
        }

        /// <summary>
        /// Maps the text through SetQtyOption, then saves through the property.
        /// </summary>
        public void SetQtyOnStockScan(string value)
        {
            QtyOnStockScan = SetQtyOption(value);
        }

        eQtyOptions lclQtyOnUPCScan;
        public eQtyOptions QtyOnUPCScan
        {
            get { return lclQtyOnUPCScan; }
            set
            {
                lclQtyOnUPCScan = value;
                SaveOption("QtyOnUPCScan", (int)lclQtyOnUPCScan, eYesNo.Yes);
            }
        }

        public void SetQtyOnUPCScan(string value)
        {
            QtyOnUPCScan = SetQtyOption(value);
        }

        /// <summary>
        /// Returns a value without saving anything. Matching ignores case, and anything unlisted,
        /// such as "" or "one", gives QtyOne.
        /// </summary>
        public eQtyOptions SetQtyOption(string value)
        {
            switch (value.ToLower())
            {
                case "ask":
                    return eQtyOptions.QtyAsk;
                case "aum":
                    return eQtyOptions.QtyAUM;
                case "disallow":
                    return eQtyOptions.QtyDisallow;
                case "table":
                    return eQtyOptions.QtyFromTable;
                case "oum":
                    return eQtyOptions.QtyOUM;
                default:
                    return eQtyOptions.QtyOne;
            }
        }


        eYesNo lclDefaultQty;
        public eYesNo DefaultQty
        {
            get { return lclDefaultQty; }
        }

        /// <summary>
        /// Only "YES", in any case, gives Yes.
        /// </summary>
        public void SetDefaultQty(string value)
        {
            if (value.ToUpper() == "YES")
            {
                lclDefaultQty = eYesNo.Yes;
            }
            else
            {
                lclDefaultQty = eYesNo.No;
            }
            SaveOption("DefaultQty", (int)lclDefaultQty, eYesNo.Yes);
        }

        bool lclAutoQtyBtn;
        /// <summary>
        /// Saved under the code AutoQtyBtn. ParseInfo accepts both AutoQtyBtn and AutoQtyButton
        /// rows.
        /// </summary>
        public bool AutoQtyButton
        {
            get { return lclAutoQtyBtn; }
            set
            {
                lclAutoQtyBtn = value;
                SaveOption("AutoQtyBtn", lclAutoQtyBtn, eYesNo.Yes);
            }
        }

        eSplitUOM lclSplitUOM;
        public eSplitUOM SplitUOM
        {
            get { return lclSplitUOM; }
            set
            {
                lclSplitUOM = value;
                SaveOption("SplitUOM", (int)lclSplitUOM, eYesNo.Yes);
            }
        }

        /// <summary>
        /// Matching ignores case: "yes" and "ask" give Yes, "autoone" gives AutoOne, and anything
        /// else gives No.
        /// </summary>
        public void SetSplitUOM(string value)
        {
            switch (value.ToLower())
            {
                case "yes":
                case "ask":
                    lclSplitUOM = eSplitUOM.Yes;
                    break;
                case "autoone":
                    lclSplitUOM = eSplitUOM.AutoOne;
                    break;
                default:
                    lclSplitUOM = eSplitUOM.No;
                    break;
            }
            SaveOption("SplitUOM", (int)lclSplitUOM, eYesNo.Yes);
        }

        /// <summary>
        /// Uses the current pack's dimensions.
        /// </summary>
        public string GetDimensions()
        {
            return GetDimensions(0);
        }

        public string GetDimensions(int PackNum)
        {
            
            // A PackNum of 0 means the current pack. It is taken from the CurrentPack getter, so
            // when packs are unused or in master state the SubCode looked up is 999999999 or
            // 999999998.
            int iPack = (PackNum == 0 ? CurrentPack : PackNum);
            string sReturn=null;
            sReturn = db.ExecuteScalerString("SELECT InfoString FROM Options WHERE ID='" + sID + "' AND Code='Dimensions' AND SubCode='" + iPack.ToString() + "'");
            // No row returns empty text rather than null.
            if (sReturn != null)
            {
                return sReturn;
            }
            return string.Empty;
        }

        /// <summary>
        /// Stores the text under SubCode equal to the CurrentPack getter's value, as a
        /// non-permanent row. GetDimensions(0) reads the same key.
        /// </summary>
        public void SetDimensions(string value)
        {
            SaveOption("Dimensions", CurrentPack.ToString(), value);
        }

        /// <summary>
        /// Removes every stored error for this ID. Call it before SaveErrors when a shorter list
        /// replaces a longer one.
        /// </summary>
        public void ClearErrors()
        {
            db.ExecuteNonQuery("DELETE FROM Options WHERE ID='" + sID + "' AND Code='Error'");
        }

        /// <summary>
        /// Each entry gets a five-digit SubCode, so the first is "00001", and text order then
        /// matches numeric order for ErrorView. Each save replaces only the row with the same
        /// SubCode, so rows left over from a longer earlier list stay unless ClearErrors runs
        /// first.
        /// </summary>
        public void SaveErrors(List<string> Errors)
        {
            for (var x = 0; x < Errors.Count; x++)
            {
                SaveOption("Error", (x + 1).ToString("00000"), db.Fix(Errors[x].ToString()));
            }
        }

        /// <summary>
        /// Reuses the shared dr reader field, so calling this during a LookUpGeneric walk replaces
        /// that walk's reader. There is no ORDER BY, so rows come back in whatever order the reader
        /// gives.
        /// </summary>
        public List<String> Errors()
        {
            List<string> Temp = new List<string>();
            dr = db.ExecuteReader("SELECT InfoString FROM Options WHERE ID='" + sID + "' AND Code='Error'");
            while (dr.Read())
            {
                Temp.Add(dr[0].ToString());
            }
            dr.Close();
            return Temp;
        }

        /// <summary>
        /// Joins the errors with GlobalInfo.CrLf and then drops the last two characters, which
        /// removes the trailing separator when CrLf is two characters. The list "A","B" gives A,
        /// separator, B. An empty list gives empty text.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                string Out = string.Empty;
                List<string> ErrMsgs = Errors();
                if (ErrMsgs.Count == 0)
                {
                    return string.Empty;
                }
                foreach (string t in ErrMsgs)
                {
                    Out = Out + t + GlobalInfo.CrLf;
                }
                return Out.Substring(0, Out.Length - 2);
            }
        }

        /// <summary>
        /// The match is exact and case-sensitive, so "yes" or "YES" give false. The result is saved
        /// as a permanent InfoBoolean row and also returned.
        /// </summary>
        public bool SetBoolean(string Code, string Value)
        {
            bool iReturn = false;
            if (Value == "Yes")
            {
                iReturn = true;
            }
            else
            {
                iReturn = false;
            }
            SaveOption(Code, iReturn, eYesNo.Yes);
            return iReturn;
        }

        /// <summary>
        /// Item is 1-based, in the order the fields were added: item 1 is the first code in
        /// idxOptional. Integer fields are read from InfoNumber and turned into text, and every
        /// other type is read from InfoString.
        /// </summary>
        public string GetGeneric(int Item)
        {
            tOptional Temp = OptionalInfo[idxOptional[Item - 1]];
            if (Temp.Type == eCodeType.eCTInteger)
            {
                return Convert.ToString(GetGenericInteger(Temp.Code));
            }
            return GetGenericString(Temp.Code);
        }

        public void SetGeneric(int Item, string value)
        {
            // For integer fields the value goes through Convert.ToInt32, so text that is not a
            // number throws before anything is written.
            tOptional Temp = OptionalInfo[idxOptional[Item - 1]];
            if (Temp.Type == eCodeType.eCTInteger)
            {
                SetGenericInteger(Temp.Code, Convert.ToInt32(value));
                return;
            }
            SetGenericString(Temp.Code, value);
        }

        /// <summary>
        /// Returns whatever ExecuteScalerString gives for a missing row. No empty-text substitution
        /// is done here.
        /// </summary>
        public string GetGenericString(string sCode)
        {
            return db.ExecuteScalerString("SELECT InfoString FROM Options WHERE ID='" + sID + "' AND Code='Generic' AND SubCode='" + sCode + "'");
        }

        public void SetGenericString(string sCode, string value)
        {
            SetGenericString(sCode, value, eYesNo.No);
        }

        /// <summary>
        /// Inserts when no row exists and otherwise updates InfoString. bPerm applies only on the
        /// first insert, and an update keeps the row's existing Permanent flag.
        /// </summary>
        public void SetGenericString(string sCode, string value, eYesNo bPerm)
        {
            CmdResponse = db.ExecuteScalerInteger("SELECT COUNT(*) FROM Options WHERE ID='" + sID + "' AND Code='Generic' AND SubCode='" + sCode + "'");
            if (CmdResponse == 0)
            {
                SaveOption("Generic", sCode, value, bPerm);
            }
            else
            {
                CmdResponse = db.ExecuteNonQuery("UPDATE Options SET InfoString='" + db.Fix(value) + "' WHERE ID='" + sID + "' AND Code='Generic' AND SubCode='" + sCode + "'");
            }
        }

        /// <summary>
        /// Scratch result from the last database call, shared by all methods. The value only
        /// matters immediately after the call that set it.
        /// </summary>
        int CmdResponse;

        public int GetGenericInteger(string sCode)
        {
            return db.ExecuteScalerInteger("SELECT InfoNumber FROM Options WHERE ID='" + sID + "' AND Code='Generic' AND SubCode='" + sCode + "'");
        }

        /// <summary>
        /// New rows go in non-permanent. Existing rows get InfoNumber updated in place.
        /// </summary>
        public void SetGenericInteger(string sCode, int value)
        {
            CmdResponse = db.ExecuteScalerInteger("SELECT COUNT(*) FROM Options WHERE ID='" + sID + "' AND Code='Generic' AND SubCode='" + sCode + "'");
            if (CmdResponse == 0)
            {
                SaveOption("Generic", sCode, value);
            }
            else
            {
                CmdResponse = db.ExecuteNonQuery("UPDATE Options SET InfoNumber=" + value.ToString() + " WHERE ID='" + sID + "' AND Code='Generic' AND SubCode='" + sCode + "'");
            }
        }

        /// <summary>
        /// Matches rows whose SubCode equals the given one or is null, so a row saved without a
        /// SubCode also answers.
        /// </summary>
        public int ReadInteger(string Code, string SubCode)
        {
            return db.ExecuteScalerInteger("SELECT InfoNumber FROM Options WHERE ID='" + sID + "' AND Code='" + Code + "' AND (SubCode is Null or SubCode='" + SubCode + "')");
        }

        /// <summary>
        /// Opens the shared reader over this ID's Generic rows and moves to the first one. An empty
        /// result closes the reader at once and returns false. Otherwise walk with NextMatch until
        /// EOF and finish with CloseLookup.
        /// </summary>
        public bool LookUpGeneric()
        {
            dr = db.ExecuteReader("SELECT * FROM Options WHERE ID='" + sID + "' AND Code='Generic'");
            bActive = dr.Read();
            bEOF = !(bActive);
            if (bEOF)
            {
                dr.Close();
            }
            return bActive;
        }

        /// <summary>
        /// A missing row becomes empty text, so OptionMatch can compare it safely.
        /// </summary>
        public string GetOptionString(string sCode)
        {
            return db.ExecuteScalerString("SELECT InfoString FROM Options WHERE ID='" + sID + "' AND Code='Option' AND SubCode='" + sCode + "'") ?? string.Empty;
        }

        /// <summary>
        /// New rows are permanent, and an update keeps the stored flag.
        /// </summary>
        public void SetOptionString(string sCode, string value)
        {
            CmdResponse = db.ExecuteScalerInteger("SELECT COUNT(*) FROM Options WHERE ID='" + sID + "' AND Code='Option' AND SubCode='" + sCode + "'");
            if (CmdResponse == 0)
            {
                SaveOption("Option", sCode, value, eYesNo.Yes);
            }
            else
            {
                CmdResponse = db.ExecuteNonQuery("UPDATE Options SET InfoString='" + db.Fix(value) + "' WHERE ID='" + sID + "' AND Code='Option' AND SubCode='" + sCode + "'");
            }
        }

        /// <summary>
        /// Compares without regard to case, so a stored "YES" matches "yes".
        /// </summary>
        public bool OptionMatch(string sCode, string Match)
        {
            if (GetOptionString(sCode).ToLower() == Match.ToLower())
            {
                return true;
            }
            return false;
        }

        public bool OptionYes(string sCode)
        {
            return OptionMatch(sCode, "yes");
        }

        /// <summary>
        /// Returns the row the reader is on, then advances. Column 2 is SubCode and column 6 is
        /// InfoString, following the column order in CreateTable. A null InfoString gives empty
        /// text. At EOF the ref arguments are left unchanged.
        /// </summary>
        public void NextMatch(ref string SubCode, ref string iString)
        {
            if (bEOF)
            {
                return;
            }
            iString = string.Empty;
            SubCode = dr[2].ToString();
            if (!(dr.IsDBNull(6)))
            {
                iString = dr[6].ToString();
            }
            // When the last row is passed, the reader stays open with bActive still true, so
            // CloseLookup still closes it.
            bEOF = !(dr.Read());
        }

        public bool EOF()
        {
            return bEOF;
        }

        public bool Active()
        {
            return bActive;
        }

        /// <summary>
        /// Closes only a reader that LookUpGeneric left open. It then resets both flags, so later
        /// NextMatch calls do nothing.
        /// </summary>
        public void CloseLookup()
        {
            if (bActive)
            {
                dr.Close();
            }
            bActive = false;
            bEOF = true;
        }

        public void Update(string sCode, int iNumber)
        {
            Update(sCode, iNumber, eYesNo.No);
        }

        /// <summary>
        /// Checks existence by Code alone, so any SubCode counts, and then updates InfoNumber on
        /// every row with that Code. The tPermanent flag applies only when a new row is inserted.
        /// Counters and statuses use the non-permanent overload.
        /// </summary>
        public void Update(string sCode, int iNumber, eYesNo tPermanent)
        {
            CmdResponse = db.ExecuteScalerInteger("SELECT COUNT(*) FROM Options WHERE ID='" + sID + "' AND Code='" + sCode + "'");
            if (CmdResponse == 0)
            {
                SaveOption(sCode, iNumber, tPermanent);
            }
            else
            {
                CmdResponse = db.ExecuteNonQuery("UPDATE Options SET InfoNumber=" + (iNumber).ToString() + " WHERE ID='" + sID + "' AND Code='" + sCode + "'");
            }
        }

        public bool SaveOption(string Code, int iNumber)
        {
            return SaveOption(Code, iNumber, eYesNo.No);
        }

        /// <summary>
        /// Delete-then-insert. Delete(Code) removes every row of that Code, including rows with a
        /// SubCode. The result is true only when the insert affected exactly one row, and the
        /// result of the delete is ignored.
        /// </summary>
        public bool SaveOption(string Code, int iNumber, eYesNo tPermanent)
        {
            Delete(Code);
            string sAdd = "INSERT INTO Options (ID, Code, Permanent, InfoNumber) values ('" + sID + "', '" + Code + "', " + ((int)tPermanent).ToString() + ", " + (iNumber).ToString() + ")";
            return ExecuteNonQuery(sAdd);
        }

        public bool SaveOption(string Code, bool iBoolean)
        {
            return SaveOption(Code, iBoolean, eYesNo.No);
        }

        /// <summary>
        /// Stores the value as bit 1 or 0 in InfoBoolean. It uses the ID property, which returns
        /// the same sID field.
        /// </summary>
        public bool SaveOption(string Code, bool iBoolean, eYesNo tPermanent)
        {
            Delete(Code);
            string sAdd = "INSERT INTO Options (ID, Code, Permanent, InfoBoolean) values ('" + ID + "', '" + Code + "', " + ((int)tPermanent).ToString() + ", " + (iBoolean == true ? 1 : 0).ToString() + ")";
            return ExecuteNonQuery(sAdd);
        }

        public bool SaveOption(string Code, string SubCode, int iNumber)
        {
            return SaveOption(Code, SubCode, iNumber, eYesNo.No);
        }

        /// <summary>
        /// Replaces only the row with this exact SubCode, so other SubCodes under the same Code
        /// survive.
        /// </summary>
        public bool SaveOption(string Code, string SubCode, int iNumber, eYesNo tPermanent)
        {
            Delete(Code, SubCode);
            string sAdd = "INSERT INTO Options (ID, Code, SubCode, Permanent, InfoNumber) values ('" + sID + "', '" + Code + "', '" + SubCode + "', " + ((int)tPermanent).ToString() + ", " + iNumber.ToString() + ")";
            return ExecuteNonQuery(sAdd);
        }

        public bool SaveOption(string Code, string iString)
        {
            return SaveOption(Code, iString, eYesNo.No);
        }

        /// <summary>
        /// String values pass through db.Fix before being placed in the quoted literal.
        /// </summary>
        public bool SaveOption(string Code, string iString, eYesNo tPermanent)
        {
            Delete(Code);
            string sAdd = "INSERT INTO Options (ID, Code, Permanent, InfoString) values ('" + sID + "', '" + Code + "', " + ((int)tPermanent).ToString() + ", '" + db.Fix(iString) + "')";
            return ExecuteNonQuery(sAdd);
        }

        public bool SaveOption(string Code, string SubCode, string iString)
        {
            return SaveOption(Code, SubCode, iString, eYesNo.No);
        }

        /// <summary>
        /// Used for errors, dimensions, generic and Option rows, where each value has its own
        /// SubCode.
        /// </summary>
        public bool SaveOption(string Code, string SubCode, string iString, eYesNo tPermanent)
        {
            Delete(Code, SubCode);
            string sAdd = "INSERT INTO Options (ID, Code, SubCode, Permanent, InfoString) values ('" + sID + "', '" + Code + "', '" + SubCode + "', " + ((int)tPermanent).ToString() + ", '" + db.Fix(iString) + "')";
            return ExecuteNonQuery(sAdd);
        }

        /// <summary>
        /// Reverse lookup: finds the SubCode whose InfoString equals Info exactly, giving the first
        /// row the scalar call returns.
        /// </summary>
        public string ReadSubCode(string Code, string Info)
        {
            string sQuery = "SELECT SubCode FROM Options WHERE ID='" + sID + "' AND Code='" + Code + "' AND InfoString='" + Info + "'";
            return db.ExecuteScalerString(sQuery);
        }

        public string ReadOption(string Code, string SubCode)
        {
            string sQuery = "SELECT InfoString FROM Options WHERE ID='" + sID + "' AND Code='" + Code + "' AND SubCode='" + SubCode + "'";
            return db.ExecuteScalerString(sQuery);
        }

        /// <summary>
        /// Returns true only when exactly one row was removed. Callers here ignore the result.
        /// </summary>
        private bool Delete(string Code, string SubCode)
        {
            string sReturn = "DELETE FROM Options Where ID='" + sID + "' AND Code='" + Code + "' AND SubCode='" + SubCode + "'";
            return ExecuteNonQuery(sReturn);
        }

        private bool Delete(string Code)
        {
            string sReturn = "DELETE FROM Options Where ID='" + sID + "' AND Code='" + Code + "'";
            return ExecuteNonQuery(sReturn);
        }

        /// <summary>
        /// The column order matters: ParseInfo and NextMatch read columns by position, with SubCode
        /// at 2, InfoBoolean at 4, InfoNumber at 5 and InfoString at 6. If the table cannot be
        /// created, the index is not attempted.
        /// </summary>
        public bool CreateTable()
        {
            string sReturn = "CREATE TABLE Options (ID nvarchar (20), Code nvarchar(20), SubCode nvarchar(20), Permanent Bit, InfoBoolean bit, InfoNumber int, InfoString nvarchar (200))";
            if (ExecuteNonQuery(sReturn) == false)
            {
                return false;
            }
            sReturn = "CREATE INDEX IdxOption ON Options (ID, Code)";
            return ExecuteNonQuery(sReturn);
        }

        /// <summary>
        /// Removes rows for every ID, permanent ones included, not just the current ID.
        /// </summary>
        public bool ClearTable()
        {
            string sReturn = "DELETE FROM Options";
            return Convert.ToBoolean(ExecuteNonQuery(sReturn));
        }

        /// <summary>
        /// Resets fields only and never touches the database. Several defaults follow
        /// GlobalInfo.Info. Pack and tare start Closed when their detail is enabled and NotUsed
        /// otherwise. lclLastScan and the lookup reader are left as they were.
        /// </summary>
        public void Clear()
        {
            sID = GlobalInfo.Status.ID;
            sSplit = string.Empty;
            sSplitUpdate = string.Empty;
            sLevelCode = string.Empty;
            lclLotCapture = (GlobalInfo.Info.Lots ? eLots.Yes : eLots.No);
            lclBinCapture = (GlobalInfo.Info.Bins ? eCapture.Ask : eCapture.DoNotAsk);
            lclBin = string.Empty;
            lclSerialCapture = (GlobalInfo.Info.Serials ? eSerials.Yes : eSerials.No);
            lclSort = eSort.NotSpecified;
            lclConvertUpper = true;
            lclAlphaNumeric = true;
            lclShowBin = false;
            lclEdit = true;
            lclLabels = eLabels.eLabelsNone;
            lclPrintLabels = true;
            lclPackFlag = ePackFlag.ePackFlagNone;
            lclShortage = GlobalInfo.Info.Shortage;
            lclOverage = GlobalInfo.Info.Overage;
            lclOveragePct = GlobalInfo.Info.OveragePct;
            lclScanInterface = eScanInterface.eScanInterfaceNo;
            lclTareScan = eYesNo.Yes;
            lclPackScan = eYesNo.Yes;
            lclQtyOnStockScan = eQtyOptions.QtyAsk;
            lclQtyOnUPCScan = eQtyOptions.QtyAsk;
            lclDefaultQty = eYesNo.No;
            lclAutoQtyBtn = false;
            lclLastCode = string.Empty;
            lclStockCheck = true;
            iCurrentPack = 0;
            iCurrentTare = 0;
            iHighestPack = 0;
            iHighestTare = 0;
            iPackStatus = (GlobalInfo.Info.PackDetail == true ? eStatus.eStatusClosed : eStatus.eStatusNotUsed);
            iTareStatus = (GlobalInfo.Info.TareDetail == true ? eStatus.eStatusClosed : eStatus.eStatusNotUsed);
            OptionalInfo.Clear();
            idxOptional.Clear();
        }

        public void Read()
        {
            // Clear runs first, so any option without a stored row keeps its default.
            Clear();
            rs = db.ExecuteResultSet("SELECT * FROM Options WHERE ID = '" + sID + "'");
            bool test = false;
            if (rs.HasRows)
            {
                test = rs.ReadFirst();
                while (test)
                {
                    // Lets the UI process messages between rows while a long option list loads.
                    Application.DoEvents();
                    ParseInfo();
                    test = rs.Read();
                }
            }
            // Applies the loaded sort to GlobalInfo.Items, because ParseInfo only sets the field.
            SetupSort();
        }

        /// <summary>
        /// ResetSort always runs. Each named choice then clears the keys and sets a primary key at
        /// 0 and a tie-breaker at 1, for example BinSort 0 then StockCodeSort 1 for Bin.
        /// NotSpecified keeps only the reset.
        /// </summary>
        public void SetupSort()
        {
            GlobalInfo.Items.ResetSort();
            switch (lclSort)
            {
                case eSort.ReverseBin:
                    GlobalInfo.Items.ClearSort();
                    GlobalInfo.Items.ReverseBinSort = 0;
                    GlobalInfo.Items.StockCodeSort = 1;
                    break;
                case eSort.Bin:
                    GlobalInfo.Items.ClearSort();
                    GlobalInfo.Items.BinSort = 0;
                    GlobalInfo.Items.StockCodeSort = 1;
                    break;
                case eSort.StockCode:
                    GlobalInfo.Items.ClearSort();
                    GlobalInfo.Items.StockCodeSort = 0;
                    GlobalInfo.Items.InfoSort = 1;
                    break;
                case eSort.Order:
                    GlobalInfo.Items.ClearSort();
                    GlobalInfo.Items.InfoSort = 0;
                    GlobalInfo.Items.ItemSort = 1;
                    break;
            }
        }

        /// <summary>
        /// Reads the current result-set row by column position. Null columns leave the local
        /// defaults of empty, false and 0. Rows whose Code has no case, such as Error, Generic,
        /// Comment, Dimensions, Option and Extra, are ignored.
        /// </summary>
        private void ParseInfo()
        {
            string Code = string.Empty;
            string SubCode = string.Empty;
            bool Boolean = false;
            int Number = 0;
            string iString = string.Empty;
            Code = rs[1].ToString();
            if (!(rs.IsDBNull(2)))
            {
                SubCode = rs[2].ToString();
            }
            if (!(rs.IsDBNull(4)))
            {
                Boolean = Convert.ToBoolean(rs[4]);
            }
            if (!(rs.IsDBNull(5)))
            {
                Number = Convert.ToInt32(rs[5]);
            }
            if (!(rs.IsDBNull(6)))
            {
                iString = rs[6].ToString();
            }
            switch (Code)
            {
                case "Split":
                    sSplit = iString;
                    break;
                case "SplitUpdate":
                    sSplitUpdate = iString;
                    break;
                case "LevelCode":
                    sLevelCode = iString;
                    break;
                case "SplitUOM":
                    // Stored numbers are cast straight to the enum, so a number with no matching
                    // member yields an unnamed enum value.
                    lclSplitUOM = (eSplitUOM)Number;
                    break;
                case "LotCapture":
                    lclLotCapture = (eLots)Number;
                    break;
                case "BinCapture":
                    // One Code carries two settings, told apart by SubCode: Option holds the
                    // capture mode and Default holds the default bin.
                    switch(SubCode)
                    {
                        case "Option":
                            lclBinCapture = (eCapture)Number;
                            break;
                        case "Default":
                            lclBin = iString;
                            break;
                    }
                    break;
                case "SerialCapture":
                    lclSerialCapture = (eSerials)Number;
                    break;
                case "Sort":
                    lclSort = (eSort)Number;
                    break;
                case "ConvertUpper":
                    lclConvertUpper = Boolean;
                    break;
                case "AlphaNumeric":
                    lclAlphaNumeric = Boolean;
                    break;
                case "ShowBin":
                    lclShowBin = Boolean;
                    break;
                case "Edit":
                    lclEdit = Boolean;
                    break;
                case "Labels":
                    lclLabels = (eLabels)Number;
                    break;
                case "PrintLabels":
                    lclPrintLabels = Boolean;
                    break;
                case "PackFlag":
                    lclPackFlag = (ePackFlag)Number;
                    break;
                case "Shortage":
                    lclShortage = (gclsInfo.eShortage)Number;
                    break;
                case "Overage":
                    lclOverage = (gclsInfo.eOverage)Number;
                    break;
                case "OveragePct":
                    lclOveragePct = Number;
                    break;
                case "TareScan":
                    lclTareScan = (eYesNo)Number;
                    break;
                case "PackScan":
                    lclPackScan = (eYesNo)Number;
                    break;
                case "CurrentPack":
                    iCurrentPack = Number;
                    break;
                case "CurrentTare":
                    iCurrentTare = Number;
                    break;
                case "HighestPack":
                    iHighestPack = Number;
                    break;
                case "HighestTare":
                    iHighestTare = Number;
                    break;
                case "PackStatus":
                    // Statuses load straight into the fields without the setters, so no labels
                    // print and no counters move during Read.
                    iPackStatus = (eStatus)Number;
                    break;
                case "TareStatus":
                    iTareStatus = (eStatus)Number;
                    break;
                case "Optional":
                    // Duplicate Optional rows are skipped because AddOptional's dictionary Add
                    // would throw on a repeated code. The row maps Number to type, InfoString to
                    // prompt and InfoBoolean to required.
                    if (!(OptionalInfo.ContainsKey(SubCode)))
                    {
                        AddOptional(SubCode, (eCodeType)Number, iString, Boolean);
                    }
                    break;
                case "QtyOnStockScan":
                    lclQtyOnStockScan = (eQtyOptions)Number;
                    break;
                case "QtyOnUPCScan":
                    lclQtyOnUPCScan = (eQtyOptions)Number;
                    break;
                case "DefaultQty":
                    lclDefaultQty = (eYesNo)Number;
                    break;
                case "AutoQtyButton":
                case "AutoQtyBtn":
                    lclAutoQtyBtn = Boolean;
                    break;
                case "LastCode":
                    lclLastCode = iString;
                    break;
                case "StockCheck":
                    // Assigns through the StockCheck property, so loading this row also deletes
                    // and re-inserts it while the read is running.
                    StockCheck = Boolean;
                    break;
                case "ScanInterface":
                    lclScanInterface = (eScanInterface)Number;
                    break;
            }
        }

        private gclsDatabase db;

        /// <summary>
        /// Creates the table when missing. The constructor does not call Clear, so sID stays unset
        /// until Clear, Read or the ID setter runs.
        /// </summary>
        public clsOptions(gclsDatabase dbClass)
        {
            db = dbClass;
            if (db.TableExists("Options") == false)
            {
                CreateTable();
            }
        }

        /// <summary>
        /// Exports rows for GlobalInfo.Status.Current rather than sID.
        /// </summary>
        public void ToXML(gclsXML XML)
        {
            db.ToXML(XML, "Options", "SELECT * FROM Options WHERE ID='" + GlobalInfo.Status.Current + "'");
        }

        /// <summary>
        /// Builds an INSERT from the node's attributes. ID and Code add only values, because their
        /// columns are already named, so ID must come first among the attributes: its value has no
        /// leading comma. Attributes ID="A", Code="Split", InfoString="x" give INSERT INTO Options
        /// (ID, Code, InfoString) values ('A', 'Split', 'x').
        /// </summary>
        public bool FromXML(XmlNode Node)
        {
            string sCmd = "INSERT INTO Options (ID, Code";
            string sValue = ") values (";
            XmlAttribute Att = null;
            foreach (object Obj_loopVariable in Node.Attributes)
            {
                Att = (XmlAttribute)Obj_loopVariable;
                switch (Att.Name)
                {
                    case "ID":
                        sValue = sValue + "'" + db.Fix(Att.InnerText) + "'";
                        break;
                    case "Code":
                        sValue = sValue + ", '" + db.Fix(Att.InnerText) + "'";
                        break;
                    case "SubCode":
                        sCmd = sCmd + ", " + Att.Name;
                        sValue = sValue + ", '" + db.Fix(Att.InnerText) + "'";
                        break;
                    case "Permanent":
                        sCmd = sCmd + ", " + Att.Name;
                        // Only the exact text "True" gives 1, and any other text gives 0.
                        sValue = sValue + ", " + (Att.InnerText == "True" ? 1 : 0).ToString();
                        break;
                    case "InfoBoolean":
                        sCmd = sCmd + ", " + Att.Name;
                        sValue = sValue + ", " + (Att.InnerText == "True" ? 1 : 0).ToString();
                        break;
                    case "InfoString":
                        sCmd = sCmd + ", " + Att.Name;
                        sValue = sValue + ", '" + db.Fix(Att.InnerText) + "'";
                        break;
                    case "InfoNumber":
                        sCmd = sCmd + ", " + Att.Name;
                        int iNumber;
                        // A non-integer value is quoted as text instead of being written as a
                        // number.
                        if (int.TryParse(Att.InnerText, out iNumber))
                        {
                            sValue = sValue + ", " + iNumber.ToString();
                        }
                        else
                        {
                            sValue = sValue + ", '" + db.Fix(Att.InnerText) + "'";
                        }
                        break;
                    default:
                        break;

                }
            }
            sCmd = sCmd + sValue + ")";
            return ExecuteNonQuery(sCmd);
        }

        public void AddOptional(string Code, eCodeType Type, string Prompt, bool Required)
        {
            AddOptional(Code, Type, Prompt, Required, false);
        }

        /// <summary>
        /// Dictionary.Add throws when the code already exists. With Save set, a permanent Optional
        /// row is written with Required in InfoBoolean, Type in InfoNumber and Prompt in
        /// InfoString, which is the layout ParseInfo reads back.
        /// </summary>
        public void AddOptional(string Code, eCodeType Type, string Prompt, bool Required, bool Save)
        {
            tOptional Temp = new tOptional();
            Temp.Code = Code;
            Temp.Type = Type;
            Temp.Prompt = Prompt;
            Temp.Required = Required;
            OptionalInfo.Add(Code, Temp);
            idxOptional.Add(Code);
            if (Save == true)
            {
                string sCmd = "INSERT INTO Options (ID, Code, SubCode, Permanent, InfoBoolean, InfoNumber, InfoString) values ('" + sID + "', 'Optional', '" + Code + "', 1, " + (Required == true ? 1 : 0).ToString() + ", " + ((int)Type).ToString() + ", '" + db.Fix(Prompt) + "')";
                ExecuteNonQuery(sCmd);
            }
        }

        public int OptionalCount
        {
            get { return OptionalInfo.Count; }
        }

        /// <summary>
        /// num is 1-based, like GetGeneric. Out-of-range numbers throw.
        /// </summary>
        public tOptional OptionalItem(int num)
        {
            return OptionalInfo[idxOptional[num - 1]];
        }

        /// <summary>
        /// Name of the last view built. It is both the DataTable name and the grid style
        /// MappingName, so call a style method after the matching view method.
        /// </summary>
        string sView;
        public string View
        {
            get { return sView; }
        }

        /// <summary>
        /// Uses tmpID rather than sID. The five-digit SubCodes make ORDER BY return the errors in
        /// saved order.
        /// </summary>
        public DataTable ErrorView(string tmpID)
        {
            sView = "Error";
            string vText = "SELECT InfoString FROM Options WHERE ID='" + tmpID + "' AND Code='Error' ORDER BY SubCode";
            return SetView(vText);
        }

        /// <summary>
        /// Lists the SubCode values of this ID's Extra rows, in text order.
        /// </summary>
        public DataTable ExtraView(string tmpID)
        {
            sView = "Extra";
            string vText = "SELECT SubCode FROM Options WHERE ID='" + tmpID + "' AND Code='Extra' ORDER BY SubCode";
            return SetView(vText);
        }

        public DataTable CommentView(string ID, int Line)
        {
            return CommentView(ID, Line, 0);
        }

        public DataTable CommentView(string ID, int Line, int AlternateLine)
        {
            sView = "Comments";
            string sLow = (Line + 10000).ToString().Substring(1);
            string sHigh = sLow + "9999";
            sLow = sLow + "0000";
            string vText = "SELECT InfoString FROM Options WHERE ID='" + ID + "' AND Code='Comment'";
            vText = vText + " and ((SubCode > '" + sLow + "' and SubCode < '" + sHigh + "')";
            // An AlternateLine above 0 adds a second range joined with OR, and its rows sort
            // together with the first line's.
            if (AlternateLine > 0)
            {
                sLow = (AlternateLine + 10000).ToString().Substring(1);
                sHigh = sLow + "9999";
                sLow = sLow + "0000";
                vText = vText + " or (SubCode > '" + sLow + "' and SubCode < '" + sHigh + "')";
            }
            vText = vText + ") ORDER BY SubCode";
            return SetView(vText);
        }

        string sViewText;
        bool bView = false;
        SqlCeDataAdapter daView;
        DataSet dsView;

        /// <summary>
        /// Keeps the adapter while the query text is unchanged and rebuilds it when the text
        /// changes. A new DataSet is filled on every call, so the returned table is a fresh
        /// snapshot named after sView.
        /// </summary>
        private DataTable SetView(string vText)
        {
            if (bView == false || vText != sViewText)
            {
                daView = new SqlCeDataAdapter(vText, db.Connection);
                bView = true;
                sViewText = vText;
            }
            dsView = new DataSet();
            daView.Fill(dsView, sView);
            return dsView.Tables[sView];
        }

        /// <summary>
        /// Shows InfoString in one column twice the grid's width, with a translated header.
        /// </summary>
        public DataGridTableStyle ErrorStyle(Font f, DataGrid c)
        {
            DataGridTableStyle aStyle = new DataGridTableStyle()
            {
                MappingName = sView,
            };
            DataGridColumnStyle TextCol = null;
            TextCol = new DataGridTextBoxColumn();
            TextCol.MappingName = "InfoString";
            TextCol.Width = c.Width * 2;
            TextCol.HeaderText = "  " + GlobalInfo.Translation.Translate("Error Message");
            aStyle.GridColumnStyles.Add(TextCol);
            return aStyle;
        }


        /// <summary>
        /// Same single InfoString column as ErrorStyle, left-aligned and headed with the translated
        /// "Comments".
        /// </summary>
        public DataGridTableStyle CommentStyle(Font f, DataGrid c)
        {
            DataGridTableStyle aStyle = new DataGridTableStyle()
            {
                MappingName = sView,
            };
            DataGridColumnStyle TextCol = null;
            TextCol = new DataGridTextBoxColumn();
            TextCol.MappingName = "InfoString";
            TextCol.Width = c.Width * 2;
            TextCol.HeaderText = "  " + GlobalInfo.Translation.Translate("Comments");
            TextCol.Alignment = HorizontalAlignment.Left;
            aStyle.GridColumnStyles.Add(TextCol);
            return aStyle;
        }

        /// <summary>
        /// Shows the SubCode column returned by ExtraView, sized to the grid width less 5, under
        /// GlobalInfo.gblInfoName.
        /// </summary>
        public DataGridTableStyle ExtraStyle(Font f, DataGrid c)
        {
            DataGridTableStyle aStyle = new DataGridTableStyle()
            {
                MappingName = sView,
            };
            DataGridColumnStyle TextCol = null;
            TextCol = new DataGridTextBoxColumn();
            TextCol.MappingName = "SubCode";
            TextCol.Width = c.Width - 5;
            TextCol.HeaderText = "  " + GlobalInfo.gblInfoName;
            aStyle.GridColumnStyles.Add(TextCol);
            return aStyle;
        }

        /// <summary>
        /// The reader is shared by Errors and the generic lookup. bEOF starts true, so NextMatch
        /// does nothing before LookUpGeneric runs.
        /// </summary>
        SqlCeDataReader dr;
        bool bEOF = true;
        bool bActive = false;
        SqlCeResultSet rs;

        /// <summary>
        /// After a database exception the error is shown under "Options" and the count is forced to
        /// 0. True means exactly one row was affected, so zero or several rows both give false.
        /// </summary>
        private bool ExecuteNonQuery(string cText)
        {
            CmdResponse = db.ExecuteNonQuery(cText);
            if (db.Exception)
            {
                CmdResponse = 0;
                db.DisplayError("Options");
            }
            return CmdResponse == 1;
        }
    }
}
