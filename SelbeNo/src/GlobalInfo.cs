/*
 * Holds the handheld program's process-wide state as static members. It also holds helpers that
 * build on that state: permission IDs, display and color settings, shared database and lookup
 * objects, and text constants. Color and style properties are read lazily from the Info settings
 * object the first time it is available, then kept until ResetColorStyle restores their starting
 * values. OpenDatabases must run after Info and Translation are assigned. It picks a per-program
 * IIndividualSystem, opens the system database and builds the table helpers that share it, then
 * lets Info and the individual system read their settings. Other helpers report device details as
 * a table, parse text, open a web page form and decode raw scale reports.
 */
using global::System;
using global::System.Collections.Generic;
using global::Microsoft.VisualBasic;
using global::System.Data;
using global::System.Text;
using global::System.Drawing;
using global::System.Diagnostics;
using global::System.IO;
using global::System.Linq;
using global::System.Windows.Forms;
using global::System.Runtime.InteropServices;

namespace SelbeNo
{
	static class GlobalInfo
	{
		#region System Globals
		public const string gblRelease = "October 29, 2024";
		/// <summary>
		/// The program's version: the release date, then the assembly version in brackets, for example
		/// "October 29, 2024 (3.0.5.0)". Callers read the text before "(" as the date.
		/// </summary>
		public static readonly string gblVersion = gblRelease + " (" + typeof(GlobalInfo).Assembly.GetName().Version + ")";
		public const string gblCopyright = "Copyright (c) 2003-2024";

		public const int GridRowBorderWidth = 15;

		public const string gblImagePrefix = ".Images";

		/// <summary>
		/// Permission numbers, one per menu function. Each constant is a distinct integer from 1 to
		/// 99, and no constant uses 48.
		/// </summary>
		public const int gblAllowShipping = 1;
		public const int gblAllowReceiving = 2;
		public const int gblAllowStockTake = 3;
		public const int gblAllowAdjustments = 4;
		public const int gblAllowBinTransfers = 5;
		public const int gblAllowWhseTransfers = 6;
		public const int gblAllowBackFlush = 7;
		public const int gblAllowVMI = 8;
		public const int gblAllowReplenishment = 9;
		public const int gblAllowLTM = 10;
		public const int gblAllowPhysical = 11;
		public const int gblAllowExpense = 12;
		public const int gblAllowJobAllocations = 13;
		public const int gblAllowJobIssues = 14;
		public const int gblAllowJobReceipts = 15;
		public const int gblAllowDirectReceiving = 16;
		public const int gblAllowMaintDefaultBins = 17;
		public const int gblAllowMaintBins = 18;
		public const int gblAllowQueryStockCode = 19;
		public const int gblAllowQuerySalesOrders = 20;
		public const int gblAllowQueryPurchaseOrders = 21;
		public const int gblAllowQueryLotNumbers = 22;
		public const int gblAllowTransferOut = 23;
		public const int gblAllowTransferImmediate = 24;
		public const int gblAllowTransferOutND = 25;
		public const int gblAllowTransferIn = 26;
		public const int gblAllowStockChange = 27;
		public const int gblAllowReceipt = 28;
		public const int gblAllowQueryBins = 29;
		public const int gblAllowDirectStockTake = 30;
		public const int gblAllowQueryJobs = 31;
		public const int gblAllowLabels = 32;
		public const int gblAllowLabelStock = 33;
		public const int gblAllowLabelJob = 34;
		public const int gblAllowLabelPO = 35;
		public const int gblAllowLabelBin = 36;
		public const int gblAllowReqRequests = 37;
		public const int gblAllowQuerySerials = 38;
		public const int gblAllowBulkJobIssues = 39;
		public const int gblAllowKitIssues = 40;
		public const int gblAllowLPLabels = 41;
		public const int gblAllowLPReceipts = 42;
		public const int gblAllowLPBinTransfers = 43;
		public const int gblAllowLPTransferOut = 44;
		public const int gblAllowLPTransferImmediate = 45;
		public const int gblAllowLPTransferOutND = 46;
		public const int gblAllowLPTransferIn = 47;
		public const int gblAllowVerify = 49;

		public const int gblAllowLPBuild = 50;
		public const int gblAllowQueryLPSummary = 51;
		public const int gblAllowQueryLPDetail = 52;
		public const int gblAllowQueryLP = 53;
		public const int gblAllowLPAcceptance = 54;
		public const int gblAllowLPFinishing = 55;
		public const int gblAllowLPUpdatePlate = 56;
		public const int gblAllowLPAddStock = 57;
		public const int gblAllowLPAddPlate = 58;
		public const int gblAllowLPRemoveStock = 59;
		public const int gblAllowLPRemovePlate = 60;
		public const int gblAllowLPBuildKit = 61;
		public const int gblAllowSOTransfer = 62;
		public const int gblAllowSOAllocations = 63;
		public const int gblAllowQueryDispatchNotes = 64;
		public const int gblAllowLPAdjustments = 65;
		public const int gblAllowLPExpense = 66;
		public const int gblAllowLPReceipt = 67;
		public const int gblAllowLPStockTake = 68;
		public const int gblAllowLPSplit = 69;
		public const int gblAllowLPVerify = 70;
		public const int gblAllowLPInterCompany = 71;
		public const int gblAllowLPMenu = 72;
		public const int gblAllowLCTVerification = 73;
		public const int gblAllowQueryLPSalesOrder = 74;
		public const int gblAllowQueryLPStockCode = 75;
		public const int gblAllowLPTransferStock = 76;
		public const int gblAllowLPJobIssues = 77;
		public const int gblAllowLPCheck = 78;
		public const int gblAllowLPMerge = 79;
		public const int gblAllowShipLoading = 80;
		public const int gblAllowShipRelease = 81;
		public const int gblAllowLP = 82;
		public const int gblAllowQueryPalletCarton = 83;
		public const int gblAllowDocuments = 84;
		public const int gblAllowLPJobIssuesNegative = 85;

		public const int gblAllowInspectionReceiptPO = 86;
		public const int gblAllowInspectionReceiptWIP = 87;
		public const int gblAllowLPHoldOn = 88;
		public const int gblAllowLPHoldOff = 89;
		public const int gblAllowLPJobReceiptByLP = 90;
		public const int gblAllowLPPOReceiptByLP = 91;
		public const int gblAllowLPStatusChange = 92;
		public const int gblAllowPickToLP = 93;
		public const int gblAllowJobReservations = 94;
		public const int gblAllowLPReceiptFromInspection = 95;
		public const int gblAllowCycleCounting = 96;
		public const int gblAllowDirectCycleCounting = 97;
		public const int gblAllowWavePicking = 98;
		public const int gblAllowQueryShipment = 99;

		#endregion System Globals
		#region Global Variables
		public static string gblSystem;
		public static gclsInfo.eProgram gblProgram;
		public static gclsInfo.eProgram gblDefault;
		public static int gblCustom;
		/// <summary>
		/// The custom forms (clsFrmCustom takes form program - 1000).
		/// </summary>
		public static CustomForms gblCustomForms;
		public static string gblSystemName = "Velnovia Handheld WMS";
		public static string gblSystemNameLocal = gblSystemName;
		public static bool gblDebug = false;
		public static string gblSettings;
		public static string gblNewInfo;
		public static string gblMsg;
		public static string gblInfoName;
		public static bool gblCheckComplete;
		public static string ConfigurationName = string.Empty;
		/// <summary>
		/// Control characters built from their ASCII codes: carriage return, escape, CR+LF, tab,
		/// double quote and group separator (29).
		/// </summary>
		public static char Cr = Convert.ToChar(13);
		public static char Esc = Convert.ToChar(27);
		public static string CrLf = Cr.ToString() + Convert.ToChar(10).ToString();
		public static char Tab = Convert.ToChar(9);
		public static string Quote = Convert.ToChar(34).ToString();
		public static char GS = Convert.ToChar(29);

		public static string gblTitle = "<Employee>";
		public static string gblHeader = "<Time>";
		public static string gblName = string.Empty;

		public static string gblDeviceName = string.Empty;

		public static clsMessage gblMessage;

		public static ScanQueue<string> gblScans;

		/// <summary>
		/// Starts as null; nothing in this class assigns it.
		/// </summary>
		public static ScanInfoA gblScanInfo = null;

		public const string gblPrinterID = "Printer";
		public const string gblScaleID = "Scale";
		public static string gblScanPrinterPrefix = "<X>";

		public static DateTime gblLastSettingsUpdate = DateTime.Now;

		public static bool gblFormStart;
		public static bool gblEatNextDialogKey = false;

		public static bool gblDisplayMaximized = false;
		/// <summary>
		/// Equals 1.0: the constructor takes a low word of 10 and a scale of 1, which gives 10 /
		/// 10^1.
		/// </summary>
		public static decimal gblDisplayMultiplier = new decimal(10, 0, 0, false, 1);
		public static SizeF gblDisplayFactor = new SizeF(1f, 1f);
		public static bool gblDisplayFactorSet = false;
		public static decimal gblDisplayDescMult = decimal.One;
		public static Color gblBackColor
		{
			// AliceBlue marks the color as not yet loaded. Once Info exists, the universal
			// Color/Background setting is parsed. If it differs, every open form still painted
			// with the old color is repainted before the new value is cached. If the setting is
			// missing, unparsable or itself AliceBlue, the cached value stays AliceBlue and the
			// lookup repeats on each read.
			get
			{
				if (Info != null && backColor == Color.AliceBlue)
				{
					Color tempColor = ParseColor(Info.FindInfoString("Color", "Background", gclsInfo.eProgram.eUniversal), backColor);
					if (tempColor != backColor)
					{
						foreach (Form myForm in My.MyProject.MyForms.Forms)
						{
							if (myForm.BackColor == backColor)
							{
									myForm.BackColor = tempColor;
							}
						}
					}
					backColor = tempColor;
				}
				return backColor;
			}
		}
		public static Color gblInfoColor
		{
			// Same lazy pattern as gblBackColor, with SystemColors.Info as the not-loaded marker,
			// but open forms are not repainted.
			get
			{
				if (Info != null && infoColor == SystemColors.Info)
					infoColor = ParseColor(Info.FindInfoString("Color", "Information", gclsInfo.eProgram.eUniversal), infoColor);
				return infoColor;
			}
		}

		public static bool gblUseControlStyling
		{
			// This value can only latch from false to true. While it is false, each read asks Info
			// again, so a setting that turns on later takes effect; only ResetColorStyle sets it
			// back to false.
			get
			{
				if(Info != null && !useControlStyling)
					useControlStyling = Info.IsNotNo("Color", "UseControlStyling", gclsInfo.eProgram.eUniversal);
				return useControlStyling;
			}
		}

		private static Color backColor = Color.AliceBlue;
		private static Color infoColor = SystemColors.Info;
		private static bool useControlStyling = false;

		public static event EventHandler ResetColors;
		/// <summary>
		/// Puts the three lazily loaded color and styling values back to their marker defaults, so
		/// the next property read loads them from Info again. It then raises ResetColors with a
		/// null sender and null arguments. The cached textbox and button style dictionaries are not
		/// cleared here.
		/// </summary>
		internal static void ResetColorStyle()
		{
			useControlStyling = false;
			infoColor = SystemColors.Info;
			backColor = Color.AliceBlue;
			ResetColors?.Invoke(null, null);
		}

		private static Dictionary<string, ControlStyle> textBoxStyles = null;
		private static Dictionary<string, ControlStyle> buttonStyles = null;

		private const string StyleFileName = "Styles.xml";

		public static Dictionary<string, ControlStyle> gblTextBoxStyles
		{
			// Loaded at most once, and only when Info exists and control styling is on. The
			// TextBoxStyle entries come from Styles.xml in the resource folder, with the built-in
			// defaults used when loading returns null. Until then the property returns null.
			get
			{
				if(Info != null && textBoxStyles == null && gblUseControlStyling)
				{
					textBoxStyles = ControlStyle.LoadFromXml(Path.Combine(gmdlMain.ResourceDir, StyleFileName), "TextBoxStyle");
					if(textBoxStyles == null)
						textBoxStyles = TextBoxStyled.DefaultStyles();
				}
				return textBoxStyles;
			}
		}
		public static Dictionary<string, ControlStyle> gblButtonStyles
		{
			// Same rule as gblTextBoxStyles, reading the ButtonStyle entries of the same file and
			// falling back to the built-in button defaults.
			get
			{
				if (Info != null && buttonStyles == null && gblUseControlStyling)
				{
					buttonStyles = ControlStyle.LoadFromXml(Path.Combine(gmdlMain.ResourceDir, StyleFileName), "ButtonStyle");
					if (buttonStyles == null)
						buttonStyles = ButtonStyled.DefaultStyles();
				}
				return buttonStyles;
			}
		}

		/// <summary>
		/// Expects exactly nine digits, three per channel: "255128000" gives R=255, G=128, B=0. Any
		/// other length, null, or "000000000" returns the default, so black cannot be set this way.
		/// Non-digits throw FormatException, and a channel above 255 makes FromArgb throw. Both are
		/// caught and the default is returned.
		/// </summary>
		public static Color ParseColor(string stringColor, Color defaultColor)
		{
			if (!string.IsNullOrEmpty(stringColor) && stringColor.Length == 9 && stringColor != "000000000")
			{
				Color tempColor = defaultColor;
				try
				{
					Int16 r = Convert.ToInt16(stringColor.Substring(0, 3));
					Int16 g = Convert.ToInt16(stringColor.Substring(3, 3));
					Int16 b = Convert.ToInt16(stringColor.Substring(6, 3));
					tempColor = Color.FromArgb(r, g, b);
				}
				catch { }
				return tempColor;
			}
			else
				return defaultColor;
		}

		/// <summary>
		/// A negative factor darkens by scaling each channel by 1 + factor: -0.25 turns 200 into
		/// 150. A positive factor moves each channel toward 255: 0.5 turns 100 into (155 × 0.5) +
		/// 100 = 177.5, truncated to 177. The factor must stay within -1..1, or a channel leaves
		/// 0..255 and FromArgb throws. Alpha is not carried over, so the result is opaque.
		/// </summary>
		internal static Color ChangeColorBrightness(Color color, float correctionFactor)
		{
			float red = color.R;
			float green = color.G;
			float blue = color.B;

			if (correctionFactor < 0)
			{
				correctionFactor = 1 + correctionFactor;
				red *= correctionFactor;
				green *= correctionFactor;
				blue *= correctionFactor;
			}
			else
			{
				red = (255 - red) * correctionFactor + red;
				green = (255 - green) * correctionFactor + green;
				blue = (255 - blue) * correctionFactor + blue;
			}

			return Color.FromArgb((int)red, (int)green, (int)blue);
		}

		public static gclsDatabase SystemDB;
		public enum Demo
		{
			No = 0,
			Yes = 1,
			Setup = 2
		}
		public static Demo gblDemo = Demo.No;
		public static string gblEmbedded = string.Empty;
		public static string gblInstance = "0";

		public static clsSysproBase SYSPRO;

		public static clsStatus Status;
		public static clsItem Items;
		public static clsBin Bins;
		public static clsLot Lots;
		public static clsDetail Details;
		public static clsScan Scans;
		public static clsOptions Options;

		public static gclsDatabase InfoDB;
		private static gclsInfo info;
		public static bool StoreHistory = false;
		public static bool HistorySetFromINI = false;

		public static bool ItemsFormLoaded = false;
		public static bool InstallUpdate = false;

		public static gclsCodes Codes;
		public static gclsLists Lists;
		public static gclsStockCodes StockLookup;
		public static gclsWarehouses WhseLookup;
		public static gclsWhseTrans WhseTransfers;
		public static gclsBins BinLookup;
		public static clsTranslate Translation;
		public static gclsLog LogDB;

		public static gclsDatabase HistoryDB;
		public static gclsHistoryLog HistoryLog;

		public static ImageList PieImages;
		public static ImageList SignalImages;
		public static IIndividualSystem Individual;

		public static Font gblFont = null;

		public static bool gblPanelOnBottom;
		public static bool gblMultiCompanyAllowed = false;
		public static bool gblMultiCompany = false;
		public static bool gblCompanyAsked = false;
		public static string gblCompanyCode = string.Empty;
		public static bool gblImagesOverComments = true;

		public static bool gblReloadButtons = true;

		public static System.Reflection.Assembly myAssembly = null;

		public enum Direction
		{
			Pulling = 0,
			Adding = 1,
			PutAwayOrCount = 2
		}
		public static Direction gblDirection = Direction.Pulling;

		public const string DecimalToString = "#.###";
		public const string NSWhse = "**";
		public static string SubString = "SUBSTRING";
		public static int gblMenuNumber = 0;
		public static Action<object> gblMenuAction = null;
		public static int gblPreviousMenu = 0;
		public static bool gblDataWedge = true;

		public static int gblPanelTopAdjustment = 0;
		public static int gblPanelHeight = 21;

		public static bool gblTaskBar = false;

		public static Process RunAtExit = null;

		/// <summary>
		/// Scales a 4-pixel border by the display height factor, treating 0 as 1. A factor of 1.5
		/// gives 6.
		/// </summary>
		public static int HeightBorder
		{
			get
			{
				float Factor = gblDisplayFactor.Height;
				if (Factor == 0f)
					Factor = 1;
				return (int)(4 *Factor);
			}
		}

		/// <summary>
		/// Scales a 3-pixel border by the display width factor, treating 0 as 1. A factor of 1.5
		/// gives 4.5, truncated to 4.
		/// </summary>
		public static int WidthBorder
		{
			get
			{
				float Factor = gblDisplayFactor.Width;
				if (Factor == 0f)
					Factor = 1;
				return (int)(3 * Factor);
			}
		}
		#endregion Global Variables

		internal static bool gblScreenReset = false;

		internal static gclsUsbScale UsbScaleManager = new gclsUsbScale();

		internal static bool gblAndroidFileSystemDisabled = false;
		internal static bool CheckFileAccessDisabled()
		{
			return gblAndroidFileSystemDisabled;
		}

		internal static bool gblAndroidCameraSystemDisabled = false;

		internal static bool CheckCameraAccessDisabled()
		{
			return gblAndroidCameraSystemDisabled;
		}

		#region Functions
		public static gclsInfo Info
		{
			get
			{
				return info;
			}
			// Each assignment, including assigning the same object again, also resets the
			// license-plate check fields, so they are reread against the new settings.
			set
			{
				info = value;
				gmdlChecks.ResetLpCheckFields();
			}
		}

		/// <summary>
		/// Any previously open system database is closed first. Programs not listed in the switch
		/// return true without opening anything, which leaves SystemDB and Individual null. For
		/// listed programs, a failed open or version check returns false after any error message.
		/// </summary>
		public static bool OpenDatabases()
		{
			CloseDatabases();
			Individual = null;

			switch (gblProgram)
			{
				case gclsInfo.eProgram.eStagedBinTransfers:
					{
						Individual = new BIN();
						break;
					}

				case gclsInfo.eProgram.eBulkJobIssues:
					{
						Individual = new JobIssues();
						break;
					}

				case gclsInfo.eProgram.eReceiving:
					{
						Individual = new Receiving();
						break;
					}

				case gclsInfo.eProgram.eReplenishment:
					{
						Individual = new Replenishment();
						break;
					}

				case gclsInfo.eProgram.eShipping:
					{
						Individual = new Shipping();
						break;
					}

				case gclsInfo.eProgram.eWavePicking:
					{
						Individual = new WavePicking();
						break;
					}

				case gclsInfo.eProgram.eStockTake:
					{
						Individual = new StockTake();
						break;
					}

				case gclsInfo.eProgram.eCycleCounting:
					{
						Individual = new CycleCounting();
						break;
					}

				case gclsInfo.eProgram.eVMI:
					{
						Individual = new VMI();
						break;
					}

				case gclsInfo.eProgram.eVerify:
					{
						Individual = new Verify();
						break;
					}

				case gclsInfo.eProgram.eLCTVerification:
					{
						Individual = new LCT();
						break;
					}

				case gclsInfo.eProgram.ePickToLP:
					{
						Individual = new PickToLP();
						break;
					}

				default:
					{
						return true;
					}
			}

			if (Individual is null)
				return false;

			// All seven table helpers below share this one connection. They are created only after
			// the open and the version check succeed.
			SystemDB = new gclsDatabase(gclsDatabase.eDatabases.eDBSystem);

			if (!SystemDB.Open())
			{
				Window.mBoxError("Unable to Open System Database" + CrLf + SystemDB.ExceptionMessage, gblSystemName);
				return false;
			}
			else if (!SystemDB.CheckVersion())
				return false;

			Status = new clsStatus(SystemDB);
			Items = new clsItem(SystemDB);
			Details = new clsDetail(SystemDB);
			Bins = new clsBin(SystemDB);
			Lots = new clsLot(SystemDB);
			Scans = new clsScan(SystemDB);
			Options = new clsOptions(SystemDB);

			Debug.Print("Global Individual SETING");
			// Info is read for the current program before the individual system applies its
			// settings, because those settings may depend on the values just read.
			Info.Read(gblProgram);
			Individual.Settings();

			Debug.Print("Global Individual DONE");

			// Each call translates these shared strings in place, through the Translation object
			// that must already be assigned.
			gblName = Translation.Translate(gblName);
			gblNewInfo = Translation.Translate(gblNewInfo);
			gblMsg = Translation.Translate(gblMsg);
			gblInfoName = Translation.Translate(gblInfoName);

			// Cleaning runs only when the settings ask for it, and Status.Clean runs before
			// CheckStatus.
			if (Info.CleanTables())
			{
				Status.Clean();
				Status.CheckStatus();
			}
			return true;
		}

		/// <summary>
		/// Wraps the system-info table in a view that forbids adding, editing and deleting, for
		/// display only.
		/// </summary>
		internal static System.Data.DataView GetSystemInfoDV()
		{
			System.Data.DataTable dt = GetSystemInfoDT();
			return new System.Data.DataView(dt) { AllowNew = false, AllowEdit = false, AllowDelete = false }; ;
		}

		/// <summary>
		/// Builds a two-column Info/Value table, one row per device, user, company, network,
		/// scanner, OS and folder detail. Info and the object behind SYSPRO must already be set.
		/// Optional rows appear only when their value is non-empty. The Employee header can appear
		/// twice: once with the name appended and once plain.
		/// </summary>
		internal static System.Data.DataTable GetSystemInfoDT()
		{
			System.Data.DataTable dt = new System.Data.DataTable("SystemInfo");
			dt.Columns.Add(new System.Data.DataColumn("Info", typeof(string)));
			dt.Columns.Add(new System.Data.DataColumn("Value", typeof(string)));
			System.Data.DataRow dr = null;

			NewRow(dt, "Release Date", gblRelease);
			if (Info.Employee.Length > 0)
			{
				dr = dt.NewRow();
				dr[0] = "Employee";
				dr[1] = Info.Employee;
				if(Info.EmployeeName.Length > 0)
					dr[1] += " / " + Info.EmployeeName;
				dt.Rows.Add(dr);
			}

			NewRow(dt, "Device Name", gmdlUtility.DeviceUserName);
			if (!string.IsNullOrEmpty(Info.DeviceName))
				NewRow(dt, "Short Name", Info.DeviceName);
			if (!string.IsNullOrEmpty(Info.DeviceComment))
				NewRow(dt, "Device Comment", Info.DeviceComment);
			NewRow(dt, "Group", Info.FindInfoString("Group"));
			NewRow(dt, "Parameters", Info.FindInfoString("ParametersFrom"));
			NewRow(dt, "Employee", Info.Employee);
			NewRow(dt, "Operator", SYSPRO.OperatorCode);
			NewRow(dt, "Company", SYSPRO.CompanyID + " / " + Info.CompanyName);
			NewRow(dt, "IP Address", gmdlUtility.DeviceIPAddress);

			if (SYSPRO.Production)
				NewRow(dt, "Device Status", "Production");
			else
				NewRow(dt, "Device Status", "Test");

			// The RF Signal row is added only when Strength() is from 0 to 98, that is, above -1
			// and below the value of gblAllowQueryShipment.
			if (NetworkStatus.Strength() > -1 && NetworkStatus.Strength() < gblAllowQueryShipment)
				NewRow(dt, "RF Signal", NetworkStatus.Signal() + " (" + NetworkStatus.Strength().ToString() + ") ");

			NewRow(dt, "Scanner", Scanning.ScannerDesc);
			NewRow(dt, "Scanner Type", Info.ScannerType.ToString());
			NewRow(dt, "Scanning Type", Info.ScanType.ToString());

			NewRow(dt, "OS", System.Environment.OSVersion.Platform.ToString());
			NewRow(dt, "OS Version", System.Environment.OSVersion.Version.ToString());
			NewRow(dt, "Database", "SQLite " + gmdlUtility.SQLiteVersion());

			NewRow(dt, "Main Battery", gmdlUtility.DeviceBatteryInfo);

			NewRow(dt, "Display Factor (W/H)", gblDisplayFactor.Width.ToString() + "," + gblDisplayFactor.Height.ToString());

			if (!string.IsNullOrEmpty(ConfigurationName))
				NewRow(dt, "Configuration", ConfigurationName);

			// Stays "Unknown" if checking the download service throws.
			string strX = "Unknown";
			try
			{
				if (gmdlUpdate.DownloadServiceAvailable())
					strX = "Active";
				else
					strX = "Inactive";
			}
			catch { }

			NewRow(dt, "Transfer Service", strX);

			// Lists each script function under an indented header. If reading the script throws,
			// an error box is shown, and the table is still returned with the rows added so far.
			var tempScript = new gclsScript(R.gcScripts);
			try
			{
				if (tempScript.FileFound)
				{
					NewRow(dt, "Script File", "Installed");
					if (tempScript.Functions().Count > 0)
					{
						foreach (var fn in tempScript.Functions())
							NewRow(dt, "     Script Functions", fn);
					}
					else NewRow(dt, "     Script Functions", "Not Found");
				}
				else NewRow(dt, "Script File", "Not Found");
			}
			catch (Exception ex)
			{
				Window.mBoxError("Script Error: " + ex.Message);
			}

			NewRow(dt, "Data Folder", gmdlMain.DataDir);
			NewRow(dt, "System Folder", gmdlMain.SystemDir);
			NewRow(dt, "Temp Folder", gmdlMain.TempDir);

			return dt;
		}

		private static void NewRow(System.Data.DataTable dt, string Header, string Details)
		{
			System.Data.DataRow dr = dt.NewRow();
			dr[0] = Header;
			dr[1] = Details;
			dt.Rows.Add(dr);
		}

		/// <summary>
		/// Only reports whether the text parses as an int; the parsed number is discarded. "42"
		/// gives true, while "4.2", "" and null give false.
		/// </summary>
		public static bool TryParseInt32(string value)
		{
			try
			{
				int X = 0;
				return int.TryParse(value, out X);
			}
			catch (FormatException)
			{
			}
			catch (OverflowException)
			{
			}
			return false;
		}

		/// <summary>
		/// Same as TryParseInt32 for decimals, using the current culture: "4.2" gives true where
		/// the decimal separator is a dot.
		/// </summary>
		public static bool TryParseDecimal(string value)
		{
			try
			{
				decimal X = 0;
				return decimal.TryParse(value, out X);
			}
			catch (FormatException)
			{
			}
			catch (OverflowException)
			{
			}
			return false;
		}

		/// <summary>
		/// Returns the last iMaxLength characters: ("ABCDEF", 3) gives "DEF". Shorter text comes
		/// back unchanged, and null or empty gives "". iMaxLength must not be negative, or
		/// Substring throws.
		/// </summary>
		public static string Right(string sValue, int iMaxLength)
		{
			if (string.IsNullOrEmpty(sValue))
			{
				sValue = string.Empty;
			}
			else if (sValue.Length > iMaxLength)
			{
				sValue = sValue.Substring(sValue.Length - iMaxLength, iMaxLength);
			}
			return sValue;
		}

		/// <summary>
		/// SystemDB is set to null whether or not it was open, so later calls see no database.
		/// </summary>
		public static void CloseDatabases()
		{
			if (!(SystemDB is null))
				SystemDB.Close();

			SystemDB = null;
		}

		private static gfrmWebAddress frmWebAddress;

		public static void ShowWebAddressForStockCode(string StockCode)
		{
			ShowWebAddress(string.Empty, false, StockCode);
		}
		public static void ShowWebAddress(string url)
		{
			ShowWebAddress(url, false, string.Empty);
		}

		/// <summary>
		/// Returns without action when both the URL and the stock code are empty. Any earlier web
		/// form is closed first, so at most one is open. A non-empty stock code takes priority: the
		/// form builds the URL from it and the url argument is ignored.
		/// </summary>
		public static void ShowWebAddress(string url, bool secured, string StockCode)
		{
			if(string.IsNullOrEmpty(url) && string.IsNullOrEmpty(StockCode))
				return;
			if (frmWebAddress != null)
			{
			   frmWebAddress.Close();
			   frmWebAddress = null;
			}

			frmWebAddress = new gfrmWebAddress();
			frmWebAddress.UseCredential = secured;
			string Url = url;
			if (!string.IsNullOrEmpty(StockCode))
			{
			   Url = frmWebAddress.DisplayURL(StockCode);
			}
			gmdlUtility.WriteDebug("ShowWebAddress url", Url);
			frmWebAddress.Show(Url);
		}

		#endregion Functions
		#region Scale Functions

		#region Structures

		//Hid Device Structures
		internal struct hidDevice
		{
			/// <summary>
			/// Identifying strings of one HID device, as filled in by the scale code.
			/// </summary>
			public string DevicePath;
			public string Manufacturer;
			public string Product;
			public string ProductId;
			public string VendorID;
		}
		internal enum scaleWeightType
		{
			English = 0,
			Metric = 1
		}

		#endregion Structures

		#region Methods

		/// <summary>
		/// Reads a raw report: byte 1 is a status code, and bytes 4–5 hold a little-endian weight.
		/// Codes 1, 2, 3, 6, 7 and 8 return fixed text, with code 2 giving "0". Any other code
		/// returns the number, negated for code 5 and multiplied by 0.1 when byte 3 is 255.
		/// Example: bytes 4 and 5 of 44 and 1 give 256 + 44 = 300, which becomes "30" with the 0.1
		/// scale.
		/// </summary>
		public static string DecodeScaleData(byte[] bytes, ref scaleWeightType weightType)
		{
			string weight;
			string decimaPlace;

			weight = string.Empty;
			decimaPlace = string.Empty;

			try
			{
				double wQuotient;
				Int32 opCode;
				opCode = bytes[1];
				wQuotient = bytes[5] << 8 | bytes[4];
				if (opCode == 5)
					wQuotient = -wQuotient;
				switch (opCode)
				{
					case 1:
						{
							weight = "Error";
							break;
						}

					case 2:
						{
							weight = "0";
							break;
						}

					case 3:
						{
							weight = "Scale Not Ready";
							break;
						}

					case 6:
						{
							weight = "Over Weight";
							break;
						}

					case 7:
						{
							weight = "Recalibrate Scale";
							break;
						}

					case 8:
						{
							weight = "Re-Zero Scale";
							break;
						}

					default:
						{
							// weightType is changed only on this branch: English when byte 2
							// equals gblAllowPhysical's value, otherwise Metric. Status codes
							// leave the caller's value untouched.
							weightType = scaleWeightType.Metric;
							if (bytes[2] == gblAllowPhysical)
								weightType = scaleWeightType.English;
							if (bytes[3] == 255)
								wQuotient = wQuotient * 0.1;
							weight = wQuotient.ToString();
							break;
						}
				}
			}
			catch (Exception ex)
			{
				Window.mBoxError(ex.Message);
			}

			return weight;
		}

		#endregion Methods

		#endregion
	}
}
