using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

namespace SelbeNo
{
    /// <summary>
    /// The handheld's settings: a code/value store in the Info table of the Info database, with
    /// the menus, the server connection, the employee and each program's options read from it.
    /// A row is keyed by Code, SubCode and Program; a lookup for a program falls back to the row
    /// saved for all programs (eUniversal), then to the general one (eUnknown).
    /// </summary>
    public partial class gclsInfo
    {
        #region Enums
        public enum eProgram
        {
            eUnknown = 0,
            eUniversal,
            eMenu,
            eShipping,
            eReceiving,
            eStockTake,
            eCycleCounting,
            eAdjustments,
            eExpenses,
            ePhysicals,
            eReceipts,
            eBinTransfers,
            eStagedBinTransfers,
            eWhseTransfers,
            eGITTransferIn,
            eBackFlushing,
            eVMI,
            eReplenishment,
            eVerify,
            eDirectReceiving,
            eInspectionReceiptPO,
            eInspectionReceiptWIP,
            eJobAllocations,
            eJobIssues,
            eBulkJobIssues,
            eJobReceipts,
            eJobReservations,
            eKitIssues,
            eStockCodeChange,
            eDirectStockTake,
            eDirectCycleCounting,
            eDirectRequisitions,
            eSOTransfers,
            eSOAllocations,
            eShipLoading,
            eShipRelease,
            eWavePicking,
            ePickToLP,
            eLCTVerification,
            eLabels,
            eDocuments,
            eSolomonLTM,
            eLPAcceptance,
            eLPAddPlate,
            eLPAddStock,
            eLPAdjustments,
            eLPBinTransfers,
            eLPBuild,
            eLPBuildKit,
            eLPCheck,
            eLPDelPlate,
            eLPDelStock,
            eLPFinishing,
            eLPHoldOff,
            eLPHoldOn,
            eLPInterCompany,
            eLPJobIssues,
            eLPJobIssuesNegative,
            eLPJobReceipt,
            eLPJobReceiptByLP,
            eLPLabels,
            eLPMerge,
            eLPPOReceiptByLP,
            eLPReceiptFromInspection,
            eLPSplit,
            eLPStatusChange,
            eLPStockTake,
            eLPStockTransfer,
            eLPUpdatePlate,
            eLPVerify,
            eLPWhseTransfers,
            /// <summary>Custom programs are numbered from here (clsFrmCustom indexes its forms by program - 1000).</summary>
            eCustom1 = 1000
        }

        public enum eRequired
        {
            IsNotRequested = 0,
            IsOptional,
            IsRequired
        }

        public enum eReference
        {
            eNotDisplayed = 0,
            eOptional,
            eRequired
        }

        public enum eOverage
        {
            eOverageNotAllowed = 0,
            eOverageAllowed,
            eOverageVerify,
            eOverageAllowVerify
        }

        public enum eShortage
        {
            eShortageAllow = 0,
            eShortageConfirm
        }

        public enum eYesNo
        {
            No = 0,
            Yes = 1
        }

        public enum eKey
        {
            Alpha = 0,
            Numeric
        }

        public enum eFirstScan
        {
            eNone = 0,
            eDefault,
            eBin,
            eLot,
            eSerial,
            eWhse
        }

        public enum eEmployeeCheck
        {
            eNone = 0,
            Request,
            Verify
        }

        public enum eDefaultQty
        {
            None = 0,
            One,
            ScanQty,
            AUOM,
            OUOM,
            Carton,
            Pallet
        }

        public enum eDetail
        {
            eDetailNone = 0,
            eDetailPack,
            eDetailTare,
            eDetailBoth
        }

        public enum eUOM
        {
            None = 0,
            Stocking,
            Alternate,
            Other
        }

        public enum eBinTable
        {
            Disable = 0,
            Query,
            Select
        }

        public enum eStockTable
        {
            Ask = 0,
            Query
        }

        public enum eShow
        {
            Disabled = 0,
            AlwaysOn,
            InitiallyOn,
            InitiallyOff
        }

        public enum eTapOptions
        {
            Ignore = 0,
            One,
            Display,
            Ask,
            Select,
            StkBrowse
        }

        public enum eECC
        {
            None = 0,
            No,
            Release
        }

        public enum eXFlag
        {
            Disable = 0,
            AlwaysOn,
            StartOff,
            StartOn,
            StayOn
        }

        public enum eTextEntry
        {
            eNone = 0,
            [Obsolete("The single input strip; full entry replaces it.")]
            eSimple,
            eFull
        }

        public enum eCombine
        {
            CombineItems = 0,
            CombineIfOne,
            SeparateItems,
            SeparateIfAsk
        }

        public enum ePackFlag
        {
            None = 0,
            Disabled
        }

        public enum ePost
        {
            No = 0,
            Yes,
            Queue
        }

        public enum eWhseTransfer
        {
            eImmediate = 0,
            eOut,
            eOutND,
            eIn
        }

        public enum eWarehouseFlags
        {
            WarehouseNoFlags = 0,
            WarehouseAsk
        }

        public enum eDateToUse
        {
            eDateToUseServer = 0,
            eDateToUseInternal
        }

        public enum ePrinterSelection
        {
            eNone = 0,
            eSelect
        }

        public enum eScaleSelection
        {
            None = 0,
            Select
        }

        public enum eScanInterface
        {
            None = 0,
            SFS
        }
        #endregion


        #region Nested classes
        /// <summary>
        /// How one key field (stock code, order, lot...) is entered: alpha or numeric, the length
        /// it is stored at and the length shown. The settings are read from the store (the key's
        /// own code, e.g. "SOKey", and "SOKeyLength", "SOKeyDisplay", "SOKeyAuto") the first time
        /// one is asked for, unless bKeySet says they are already given.
        /// </summary>
        public class InfoKey
        {
            public enum ifAuto
            {
                Manual = 0,
                Automatic
            }

            private string sName;
            public int ilength;
            private int iDisplay;
            private eKey eKeyType = eKey.Alpha;
            private ifAuto eAuto = ifAuto.Manual;
            public bool bKeySet;

            public InfoKey(string Name, int Length)
            {
                sName = Name;
                ilength = Length;
                iDisplay = Length;
            }

            private void SetKey()
            {
                if (bKeySet || GlobalInfo.Info == null)
                    return;
                bKeySet = true;
                eKeyType = (eKey)GlobalInfo.Info.FindInfoInteger(sName, string.Empty, eProgram.eUnknown, (int)eKey.Alpha);
                ilength = GlobalInfo.Info.FindIfExists(sName + "Length", eProgram.eUnknown, ilength);
                iDisplay = GlobalInfo.Info.FindIfExists(sName + "Display", eProgram.eUnknown, ilength);
                eAuto = GlobalInfo.Info.IsYes(sName + "Auto") ? ifAuto.Automatic : ifAuto.Manual;
            }

            public eKey Key
            {
                get { SetKey(); return eKeyType; }
                set { eKeyType = value; }
            }

            public int Length
            {
                get { SetKey(); return ilength; }
            }

            /// <summary>
            /// The number of trailing characters shown of a numeric key.
            /// </summary>
            public int Display
            {
                get { SetKey(); return iDisplay; }
            }

            public ifAuto Auto
            {
                get { SetKey(); return eAuto; }
            }

            /// <summary>
            /// A numeric key's digits are filled out with leading zeros to the key length, e.g.
            /// "123" gives "000123" for a length of 6; anything else is returned unchanged.
            /// </summary>
            public string FormatValue(string Value)
            {
                if (Key == eKey.Numeric && !string.IsNullOrEmpty(Value) && Value.All(char.IsDigit))
                    return Value.PadLeft(Length, '0');
                return Value;
            }
        }

        /// <summary>
        /// One button of the program menus (from HandheldConfig.xml).
        /// </summary>
        public struct ModuleStruct
        {
            public eProgram pCode;
            public string Name;
            public string Icon;
            /// <summary>The module's own settings (XML), read through GetFormSetting.</summary>
            public string Settings;
            public int Menu;
            /// <summary>For an eMenu button: the menu it opens.</summary>
            public int NextMenu;
            public int CustomCode;
            public bool Active;
            public Action<object> mAction;
        }

        /// <summary>
        /// The options every entry screen reads the same way, looked up per program.
        /// </summary>
        public class CommonParameters
        {
            public eDefaultQty DefaultQty;
            public string RefValue = string.Empty;
            public string NoteValue = string.Empty;
            /// <summary>Whether the reference is cleared after each posting.</summary>
            public bool RefReset;
            public bool NoteReset;
        }
        #endregion

        #region Store
        private gclsDatabase db;
        private readonly object cmdLock = new object();
        private SqlCeCommand cmdFind;
        private SqlCeCommand cmdDelete;
        private SqlCeCommand cmdInsert;
        private SqlCeParameter pCode;
        private SqlCeParameter pSubCode;
        private SqlCeParameter pProgram;
        private SqlCeParameter pUniversal;
        private SqlCeParameter pUnknown;
        private SqlCeParameter pPermanent;
        private SqlCeParameter pBoolean;
        private SqlCeParameter pNumber;
        private SqlCeParameter pString;

        private eProgram lclProgram;
        /// <summary>
        /// The program whose settings Read loads into the per-program properties.
        /// </summary>
        public eProgram Program
        {
            get { return lclProgram; }
            set { lclProgram = value; }
        }

        /// <summary>
        /// Opens the store (creating the Info table on first use) and reads every setting for the
        /// program given.
        /// </summary>
        public gclsInfo(gclsDatabase dbClass, eProgram program)
        {
            db = dbClass;
            lclProgram = program;
            if (!db.TableExists("Info"))
            {
                db.ExecuteNonQuery("CREATE TABLE Info (Code nvarchar(20), SubCode nvarchar(20), Program int, Permanent bit, InfoBoolean bit, InfoNumber int, InfoString nvarchar(200))");
                db.ExecuteNonQuery("CREATE INDEX IdxSubCode ON Info (Code, SubCode)");
            }

            pCode = new SqlCeParameter("@Code", SqlDbType.NVarChar);
            pSubCode = new SqlCeParameter("@SubCode", SqlDbType.NVarChar);
            pProgram = new SqlCeParameter("@Program", SqlDbType.Int);
            pUniversal = new SqlCeParameter("@Universal", SqlDbType.Int);
            pUniversal.Value = (int)eProgram.eUniversal;
            pUnknown = new SqlCeParameter("@Unknown", SqlDbType.Int);
            pUnknown.Value = (int)eProgram.eUnknown;
            pPermanent = new SqlCeParameter("@Permanent", SqlDbType.Bit);
            pBoolean = new SqlCeParameter("@InfoBoolean", SqlDbType.Bit);
            pNumber = new SqlCeParameter("@InfoNumber", SqlDbType.Int);
            pString = new SqlCeParameter("@InfoString", SqlDbType.NVarChar);

            // A program's own row comes first, then the one for all programs, then the general one.
            cmdFind = db.Connection.CreateCommand();
            cmdFind.CommandText = "SELECT Program, InfoString, InfoNumber, InfoBoolean FROM Info WHERE Code = @Code AND COALESCE(SubCode, '') = @SubCode AND Program IN (@Program, @Universal, @Unknown)";
            cmdFind.Parameters.Add(pCode);
            cmdFind.Parameters.Add(pSubCode);
            cmdFind.Parameters.Add(pProgram);
            cmdFind.Parameters.Add(pUniversal);
            cmdFind.Parameters.Add(pUnknown);

            cmdDelete = db.Connection.CreateCommand();
            cmdDelete.CommandText = "DELETE FROM Info WHERE Code = @Code AND COALESCE(SubCode, '') = @SubCode AND Program = @Program";
            cmdDelete.Parameters.Add(pCode);
            cmdDelete.Parameters.Add(pSubCode);
            cmdDelete.Parameters.Add(pProgram);

            cmdInsert = db.Connection.CreateCommand();
            cmdInsert.CommandText = "INSERT INTO Info (Code, SubCode, Program, Permanent, InfoBoolean, InfoNumber, InfoString) values (@Code, @SubCode, @Program, @Permanent, @InfoBoolean, @InfoNumber, @InfoString)";
            cmdInsert.Parameters.Add(pCode);
            cmdInsert.Parameters.Add(pSubCode);
            cmdInsert.Parameters.Add(pProgram);
            cmdInsert.Parameters.Add(pPermanent);
            cmdInsert.Parameters.Add(pBoolean);
            cmdInsert.Parameters.Add(pNumber);
            cmdInsert.Parameters.Add(pString);

            Read(true);
        }

        /// <summary>
        /// Finds one row: the program's own, else the one saved for all programs (eUniversal),
        /// else the general one (eUnknown). False when there is none.
        /// </summary>
        public bool FindAllInfo(string Code, string SubCode, eProgram Program, ref string InfoString, ref int InfoNumber, ref bool InfoBoolean)
        {
            lock (cmdLock)
            {
                try
                {
                    pCode.Value = Code;
                    pSubCode.Value = SubCode ?? string.Empty;
                    pProgram.Value = (int)Program;
                    int found = -1;
                    using (SqlCeDataReader dr = cmdFind.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            int rank = RankProgram(Convert.ToInt32(dr[0]), Program);
                            if (found != -1 && rank >= found)
                                continue;
                            found = rank;
                            InfoString = dr.IsDBNull(1) ? string.Empty : dr[1].ToString();
                            InfoNumber = dr.IsDBNull(2) ? 0 : Convert.ToInt32(dr[2]);
                            InfoBoolean = !dr.IsDBNull(3) && Convert.ToBoolean(dr[3]);
                        }
                    }
                    return found != -1;
                }
                catch (Exception ex)
                {
                    db.DisplayError("Info", cmdFind.CommandText, ex.Message);
                    return false;
                }
            }
        }

        private static int RankProgram(int RowProgram, eProgram Program)
        {
            if (RowProgram == (int)Program)
                return 0;
            return RowProgram == (int)eProgram.eUniversal ? 1 : 2;
        }

        public string FindInfoString(string Code)
        {
            return FindInfoString(Code, string.Empty, eProgram.eUnknown);
        }

        public string FindInfoString(string Code, string SubCode)
        {
            return FindInfoString(Code, SubCode, eProgram.eUnknown);
        }

        public string FindInfoString(string Code, eProgram Program)
        {
            return FindInfoString(Code, string.Empty, Program);
        }

        /// <summary>
        /// The text saved under the code; empty when there is none.
        /// </summary>
        public string FindInfoString(string Code, string SubCode, eProgram Program)
        {
            string s = string.Empty;
            int n = 0;
            bool b = false;
            FindAllInfo(Code, SubCode, Program, ref s, ref n, ref b);
            return s;
        }

        /// <summary>
        /// The number saved under the code, or Default when there is none.
        /// </summary>
        public int FindInfoInteger(string Code, string SubCode, eProgram Program, int Default)
        {
            string s = string.Empty;
            int n = 0;
            bool b = false;
            return FindAllInfo(Code, SubCode, Program, ref s, ref n, ref b) ? n : Default;
        }

        private bool FindInfoBoolean(string Code, string SubCode, eProgram Program, bool Default)
        {
            string s = string.Empty;
            int n = 0;
            bool b = false;
            return FindAllInfo(Code, SubCode, Program, ref s, ref n, ref b) ? b : Default;
        }

        public int FindIfExists(string Code)
        {
            return FindIfExists(Code, eProgram.eUnknown, 0);
        }

        public int FindIfExists(string Code, eProgram Program)
        {
            return FindIfExists(Code, Program, 0);
        }

        /// <summary>
        /// A setting sent as text, read as a number: Default when there is none.
        /// </summary>
        public int FindIfExists(string Code, eProgram Program, int Default)
        {
            string s = string.Empty;
            int n = 0;
            bool b = false;
            if (!FindAllInfo(Code, string.Empty, Program, ref s, ref n, ref b))
                return Default;
            int i;
            return int.TryParse(s, out i) ? i : n;
        }

        public string FindIfExists(string Code, eProgram Program, string Default)
        {
            return FindIfExists(Code, string.Empty, Program, Default);
        }

        /// <summary>
        /// The first character of the setting, or '\0' when there is none.
        /// </summary>
        public char FindIfExists(string Code, string SubCode, eProgram Program)
        {
            string s = FindIfExists(Code, SubCode, Program, string.Empty);
            return s.Length > 0 ? s[0] : '\0';
        }

        /// <summary>
        /// The text saved under the code, or Default when there is no such row.
        /// </summary>
        public string FindIfExists(string Code, string SubCode, eProgram Program, string Default)
        {
            string s = string.Empty;
            int n = 0;
            bool b = false;
            return FindAllInfo(Code, SubCode, Program, ref s, ref n, ref b) ? s : Default;
        }

        public bool IsYes(string Code)
        {
            return CheckYes(FindInfoString(Code));
        }

        public bool IsYes(string Code, string SubCode)
        {
            return CheckYes(FindInfoString(Code, SubCode));
        }

        public bool IsYes(string Code, eProgram Program)
        {
            return CheckYes(FindInfoString(Code, string.Empty, Program));
        }

        public bool IsYes(string Code, string SubCode, eProgram Program)
        {
            return CheckYes(FindInfoString(Code, SubCode, Program));
        }

        /// <summary>
        /// True unless the setting says "No"; a missing setting counts as yes.
        /// </summary>
        public bool IsNotNo(string Code)
        {
            return IsNotNo(Code, string.Empty, eProgram.eUnknown);
        }

        public bool IsNotNo(string Code, eProgram Program)
        {
            return IsNotNo(Code, string.Empty, Program);
        }

        public bool IsNotNo(string Code, string SubCode, eProgram Program)
        {
            return FindInfoString(Code, SubCode, Program).ToUpper() != "NO";
        }

        /// <summary>
        /// Whether the setting holds Value (ignoring case). Note the value comes first.
        /// </summary>
        public bool IsValue(string Value, string Code)
        {
            return IsValue(Value, Code, string.Empty, eProgram.eUnknown);
        }

        public bool IsValue(string Value, string Code, string SubCode, eProgram Program)
        {
            return string.Equals(FindInfoString(Code, SubCode, Program), Value, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// "Required" asks for the field and needs it; "Optional" or "Yes" asks for it; anything
        /// else leaves it off.
        /// </summary>
        public eRequired IsRequired(string Code, string SubCode, eProgram Program)
        {
            switch (FindInfoString(Code, SubCode, Program).ToUpper())
            {
                case "REQUIRED":
                    return eRequired.IsRequired;
                case "OPTIONAL":
                case "YES":
                    return eRequired.IsOptional;
                default:
                    return eRequired.IsNotRequested;
            }
        }

        /// <summary>
        /// Writes one row, replacing the one with the same code, sub-code and program. Permanent
        /// rows are kept when the server's settings replace the table (ClearTable(true)).
        /// </summary>
        public bool SaveInfo(string Code, string SubCode, eProgram Program, bool Permanent, bool InfoBoolean, int InfoNumber, string InfoString)
        {
            lock (cmdLock)
            {
                try
                {
                    pCode.Value = Code;
                    pSubCode.Value = SubCode ?? string.Empty;
                    pProgram.Value = (int)Program;
                    pPermanent.Value = Permanent;
                    pBoolean.Value = InfoBoolean;
                    pNumber.Value = InfoNumber;
                    pString.Value = InfoString ?? string.Empty;
                    cmdDelete.ExecuteNonQuery();
                    cmdInsert.ExecuteNonQuery();
                    return true;
                }
                catch (Exception ex)
                {
                    db.DisplayError("Info", cmdInsert.CommandText, ex.Message);
                    return false;
                }
            }
        }

        public bool SaveInfo(string Code, string InfoString)
        {
            return SaveInfo(Code, string.Empty, eProgram.eUnknown, false, false, 0, InfoString);
        }

        public bool SaveInfo(string Code, string InfoString, bool Permanent)
        {
            return SaveInfo(Code, string.Empty, eProgram.eUnknown, Permanent, false, 0, InfoString);
        }

        public bool SaveInfo(string Code, int InfoNumber)
        {
            return SaveInfo(Code, string.Empty, eProgram.eUnknown, false, false, InfoNumber, InfoNumber.ToString());
        }

        /// <summary>
        /// A setting sent as text (a section's attribute): a number is kept as a number too, as
        /// FindInfoInteger reads it.
        /// </summary>
        public bool SaveInfo(string Code, eProgram Program, string InfoString)
        {
            int InfoNumber;
            int.TryParse(InfoString, out InfoNumber);
            return SaveInfo(Code, string.Empty, Program, false, false, InfoNumber, InfoString);
        }

        public bool SaveInfo(string Code, eProgram Program, int InfoNumber)
        {
            return SaveInfo(Code, string.Empty, Program, false, false, InfoNumber, InfoNumber.ToString());
        }

        public bool SaveInfo(string Code, eProgram Program, bool InfoBoolean)
        {
            return SaveInfo(Code, string.Empty, Program, false, InfoBoolean, 0, InfoBoolean ? "Yes" : "No");
        }

        public bool SaveInfo(string Code, string SubCode, string InfoString)
        {
            return SaveInfo(Code, SubCode, eProgram.eUnknown, false, false, 0, InfoString);
        }

        public bool SaveInfo(string Code, string SubCode, string InfoString, bool Permanent)
        {
            return SaveInfo(Code, SubCode, eProgram.eUnknown, Permanent, false, 0, InfoString);
        }

        public bool SaveInfo(string Code, eProgram Program, string SubCode, string InfoString)
        {
            return SaveInfo(Code, SubCode, Program, false, false, 0, InfoString);
        }

        public bool SaveInfo(string Code, eProgram Program, string SubCode, string InfoString, bool Permanent)
        {
            return SaveInfo(Code, SubCode, Program, Permanent, false, 0, InfoString);
        }

        public bool SaveInfoWithSub(string Code, string SubCode, string InfoString, bool Permanent)
        {
            return SaveInfo(Code, SubCode, InfoString, Permanent);
        }

        /// <summary>
        /// Removes every row of the code, whatever its sub-code or program.
        /// </summary>
        public void ClearCode(string Code)
        {
            lock (cmdLock)
            {
                SqlCeCommand cmd = db.Connection.CreateCommand();
                cmd.CommandText = "DELETE FROM Info WHERE Code = @Code";
                cmd.Parameters.Add(new SqlCeParameter("@Code", SqlDbType.NVarChar)).Value = Code;
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    db.DisplayError("Info", cmd.CommandText, ex.Message);
                }
            }
        }

        /// <summary>
        /// Empties the table; with KeepPermanent the rows saved as permanent stay.
        /// </summary>
        public void ClearTable(bool KeepPermanent)
        {
            db.ExecuteNonQuery(KeepPermanent ? "DELETE FROM Info WHERE Permanent = 0 OR Permanent IS NULL" : "DELETE FROM Info");
            if (db.Exception)
                db.DisplayError("Info");
        }

        /// <summary>
        /// Reads the settings of the current Program into the per-program properties.
        /// </summary>
        public void Read()
        {
            ReadProgram();
        }

        public void Read(eProgram Program)
        {
            lclProgram = Program;
            ReadProgram();
        }

        /// <summary>
        /// With General, the settings common to all programs are read again too.
        /// </summary>
        public void Read(bool General)
        {
            if (General)
                ReadGeneral();
            ReadProgram();
        }
        #endregion

        #region Helpers
        /// <summary>
        /// "Yes" in any case.
        /// </summary>
        public bool CheckYes(string Value)
        {
            return Value != null && Value.ToUpper() == "YES";
        }

        public eYesNo CheckYesNo(string Value)
        {
            return CheckYes(Value) ? eYesNo.Yes : eYesNo.No;
        }

        /// <summary>
        /// Text sent as hexadecimal character codes, two digits a character ("414243" gives
        /// "ABC"), as the server sends passwords.
        /// </summary>
        public string HexToAscii(string Hex)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i + 1 < Hex.Length; i += 2)
                sb.Append((char)Convert.ToInt32(Hex.Substring(i, 2), 16));
            return sb.ToString();
        }

        private static string AsciiToHex(string Text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in Text)
                sb.Append(((int)c).ToString("X2"));
            return sb.ToString();
        }

        /// <summary>
        /// The server's date (yyyyMMdd) and time (HHmmss, optionally hundredths); null when they
        /// don't read.
        /// </summary>
        public DateTime? StringToDate(string ServerDate, string ServerTime)
        {
            DateTime d;
            string t = (ServerTime ?? string.Empty).PadRight(8, '0').Substring(0, 8);
            if (DateTime.TryParseExact(ServerDate + " " + t, "yyyyMMdd HHmmssff", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                return d;
            return null;
        }

        /// <summary>
        /// A value of the running module's settings (GlobalInfo.gblSettings, XML) at the XPath
        /// given; null when there is none.
        /// </summary>
        public string GetFormSetting(string XPath)
        {
            if (string.IsNullOrEmpty(GlobalInfo.gblSettings))
                return null;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(GlobalInfo.gblSettings);
            XmlNode node = doc.SelectSingleNode(XPath);
            return node == null ? null : node.InnerText;
        }

        /// <summary>
        /// The program whose parameters the adjustment screen uses: its own when the server sent
        /// any for it, else those of Adjustments.
        /// </summary>
        public eProgram WhichParameters(eProgram Program)
        {
            SqlCeCommand cmd = db.Connection.CreateCommand();
            cmd.CommandText = "SELECT COUNT(*) FROM Info WHERE Program = @Program";
            cmd.Parameters.Add(new SqlCeParameter("@Program", SqlDbType.Int)).Value = (int)Program;
            lock (cmdLock)
            {
                if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                    return Program;
            }
            return eProgram.eAdjustments;
        }

        /// <summary>
        /// Records that a download (ScanCodes, StockCodes, Bins, Warehouses) is complete.
        /// </summary>
        public void Updated(string What)
        {
            Updated(What, DateTime.Now);
        }

        /// <summary>
        /// The time is kept in the sortable form ("2024-03-05T14:07:00"), which the download code
        /// reads back with Convert.ToDateTime.
        /// </summary>
        public void Updated(string What, DateTime When)
        {
            SaveInfo("Updated", What, When.ToString("s"), true);
        }

        /// <summary>
        /// " (date time)" of the last download, or empty when it never ran.
        /// </summary>
        public string WhenUpdated(string What)
        {
            DateTime d;
            if (!DateTime.TryParse(FindInfoString("Updated", What), CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                return string.Empty;
            return " (" + d.ToShortDateString() + " " + d.ToShortTimeString() + ")";
        }

        /// <summary>
        /// When the local job tables were last cleaned.
        /// </summary>
        public DateTime Cleaned
        {
            get
            {
                DateTime d;
                DateTime.TryParse(FindInfoString("Cleaned"), CultureInfo.InvariantCulture, DateTimeStyles.None, out d);
                return d;
            }
            set { SaveInfo("Cleaned", value.ToString("s"), true); }
        }

        private int lclCleanDays;
        /// <summary>
        /// How many days posted jobs are kept before cleaning removes them.
        /// </summary>
        public int CleanDays
        {
            get { return lclCleanDays; }
            set
            {
                lclCleanDays = value;
                SaveInfo("CleanDays", value);
            }
        }

        /// <summary>
        /// Whether the local tables are due for cleaning: CleanInterval days (0: never) have
        /// passed since they were last cleaned.
        /// </summary>
        public bool CleanTables()
        {
            int interval = FindInfoInteger("CleanInterval", string.Empty, eProgram.eUniversal, 0);
            return interval > 0 && (DateTime.Now - Cleaned).TotalDays >= interval;
        }

        /// <summary>
        /// The notes the server sent with its registration replies, oldest first.
        /// </summary>
        public List<string> Notes()
        {
            List<string> notes = new List<string>();
            SqlCeCommand cmd = db.Connection.CreateCommand();
            cmd.CommandText = "SELECT InfoString FROM Info WHERE Code = @Code ORDER BY SubCode";
            cmd.Parameters.Add(new SqlCeParameter("@Code", SqlDbType.NVarChar)).Value = "Note";
            lock (cmdLock)
            {
                using (SqlCeDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                        notes.Add(dr[0].ToString());
                }
            }
            return notes;
        }

        public void ClearNotes()
        {
            ClearCode("Note");
        }

        /// <summary>
        /// The enum member named Prefix + Value (ignoring case), or Default.
        /// </summary>
        private static T ParseEnum<T>(string Value, string Prefix, T Default) where T : struct
        {
            T result;
            if (!string.IsNullOrEmpty(Value) && Enum.TryParse(Prefix + Value, true, out result) && Enum.IsDefined(typeof(T), result))
                return result;
            return Default;
        }
        #endregion
    }
}
