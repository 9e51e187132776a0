using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using SelbeNo.My;

namespace SelbeNo
{
	/// <summary>
	/// Code moved from Module Main
	/// </summary>
	/// <remarks></remarks>
	internal static class gmdlMain
	{
		/// <summary>
		/// No pack specified - may not act on other packs
		/// </summary>
		public const int NoPack = 999999999;

		/// <summary>
		/// No tare specified - may not act on other tares
		/// </summary>
		public const int NoTare = 999999999;

		/// <summary>
		/// Master pack - acts on ALL packs
		/// </summary>
		public const int MasterPack = 999999998;

		/// <summary>
		/// Master tare - acts on ALL tares
		/// </summary>
		public const int MasterTare = 999999998;

		/// <summary>
		/// Represents the operator(s) corresponding to the period key
		/// </summary>
		public const char KeyPeriod = '.';

		/// <summary>
		/// Appended to VelnoviaHandheld_ and the database name to form the backup file name.
		/// </summary>
		internal const string BACKUP_EXT = "_Backup.xml";

		private const string MIME_APK = "application/vnd.android.package-archive";

		public static bool ExitToProgramForm;

		private static string cmdData;

		private static string cmdTemp;

		private static DateTime lclSpanStart;

		private static TimeSpan lclTimeSpan;

		public const int WM_VSCROLL = 277;

		public const int SB_BOTTOM = 7;

		public const uint WM_MOUSEFIRST = 512u;

		public const uint WM_MOUSEMOVE = 512u;

		public const uint WM_LBUTTONDOWN = 513u;

		public const uint WM_LBUTTONUP = 514u;

		public const uint WM_LBUTTONDBLCLK = 515u;

		public const uint WM_RBUTTONDOWN = 516u;

		public const uint WM_RBUTTONUP = 517u;

		public const uint WM_RBUTTONDBLCLK = 518u;

		public const uint WM_MBUTTONDOWN = 519u;

		public const uint WM_MBUTTONUP = 520u;

		public const uint WM_MBUTTONDBLCLK = 521u;

		public const uint MK_LBUTTON = 1u;

		public const uint MK_RBUTTON = 2u;

		public const uint MK_SHIFT = 4u;

		public const uint MK_CONTROL = 8u;

		public const uint MK_MBUTTON = 16u;

		private const uint SW_HIDE = 0u;

		private const uint SW_SHOW = 5u;

		private const int wm_user = 1024;

		private const int wm_command = 273;

		private const int dw_enable_1 = 25022;

		private const int dw_disable_1 = 25024;

		private const int dw_enable_2 = 25089;

		private const int dw_disable_2 = 25090;

		private const int dw_enable_3 = 32781;

		private const int dw_disable_3 = 32782;

		public static string DataDir = string.Empty;

		public static string SystemDir = string.Empty;

		public static string SoundsDir = string.Empty;

		public static string QueryDir = string.Empty;

		public static string ResourceDir = string.Empty;

		public static string StartingSystemDir = string.Empty;

		public static string TempDir = string.Empty;

		public static string HistoryDir = string.Empty;

		public static string CurrentForm = string.Empty;

		public static bool Exiting = false;

		private static string lclLastForm = string.Empty;

		public static StreamWriter debug = null;

		public static clsFrmBackground bkgrnd = null;

		public static bool dwLoaded = false;

		public static bool dwTray = false;

		public static int dwPID = 0;

		public static int dwParam1 = 0;

		public static int dwParam2 = 0;

		public static Form ReturnForm = null;

		/// <summary>
		/// Working directory types
		/// </summary>
		public enum eDirectory : int
		{
			System = 0,
			Data = 1,
			Temp = 2,
			History = 3,
		}

		[DllImport("coredll.dll", EntryPoint = "FindWindow")]
		private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		[DllImport("coredll.dll", EntryPoint = "ShowWindow", CharSet = CharSet.Auto)]
		private static extern bool ShowWindow(IntPtr hwnd, int nCmdShow);

		[DllImport("coredll.dll", EntryPoint = "EnableWindow")]
		private static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

		/// <summary> 
		/// Starting point of the program
		/// </summary>
		/// <param name="CmdArgs">Command line parameters</param>
		/// <remarks></remarks>
		[STAThread]
		public static void Main(string[] CmdArgs)
		{
			// The handler is attached first so failures during setup are also reported.
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			GlobalInfo.myAssembly = Assembly.GetExecutingAssembly();
			SetCmdOptions(CmdArgs);
			// No program chosen from the command line means that leaving a task screen returns to
			// the program selection form.
			ExitToProgramForm = GlobalInfo.gblProgram == gclsInfo.eProgram.eUnknown;
			if (!SetDataDirectory())
			{
				return;
			}

			// The wait cursor stays on until the splash screen turns it off.
			Window.Waiting(true);
			RunApp();
		}

		/// <summary>
		/// Initializes the system - starts data objects, configures the screen, etc.
		/// </summary>
		/// <returns></returns>
		/// <remarks></remarks>
		public static bool InitializeSystem()
		{
			GlobalInfo.gblMessage = new clsMessage();
			Splash();
			if (gmdlUtility.Platform() == gmdlUtility.ePlatform.WindowsCE)
			{
				GlobalInfo.gblPanelTopAdjustment = 25;
				GlobalInfo.gblPanelHeight = 23;
				GlobalInfo.gblTaskBar = true;
			}

			GlobalInfo.Translation = new clsTranslate();
			// Global.ini is read first and the system Velnovia.ini second, so settings in the
			// system file override the global ones.
			ReadINI(StartingSystemDir + "Global.ini");
			ReadINI();
			// These run after the INI files, because the INI decides whether DataWedge and the
			// taskbar are handled.
			DisableDataWedge();
			DisableTaskbar();
			// Database conversion runs only when .sdf files are still present. The prompt to
			// delete .oldsdf files appears only when none remain.
			if (Directory.EnumerateFiles(DataDir, "*.sdf").Any())
			{
				string[] array;
				// When history shares the data folder, the converter runs once rather than twice
				// on the same folder.
				if (DataDir == HistoryDir)
				{
					string[] items = new string[1] { DataDir };
					array = items;
				}
				else
				{
					string[] items2 = new string[2] { DataDir, HistoryDir };
					array = items2;
				}
				string[] array2 = array;
				foreach (string text in array2)
				{
					// Without the converter next to the program, startup goes on and leaves the
					// .sdf files as they are.
					string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GartaVel.DbConvert.exe");
					if (File.Exists(path))
					{
						string text2 = SelbeNo.My.MyProject.Forms.Splash.lblReleased.Text;
						SelbeNo.My.MyProject.Forms.Splash.lblReleased.Text = "Updating database...";
						try
						{
							Process process = Process.Start(path, text);
							// The wait pumps UI messages, so the splash screen stays drawn while
							// the converter runs.
							while (!process.HasExited)
							{
								Application.DoEvents();
							}

							SelbeNo.My.MyProject.Forms.Splash.lblReleased.Text = text2;
							// A non-zero exit code shows the text the converter wrote to DataDir.
							// A fixed message is shown if that file cannot be read.
							if (process.ExitCode != 0)
							{
								try
								{
									Window.mBoxError(File.ReadAllText(Path.Combine(DataDir, "DbConvertError.txt")));
								}
								catch
								{
									Window.mBoxError("Unknown Error: Database conversion failed.");
								}
							}
							else
							{
								Window.mBox("Database update successful.");
							}
						}
						finally
						{
							// Puts the splash text back even if starting the process throws.
							SelbeNo.My.MyProject.Forms.Splash.lblReleased.Text = text2;
						}
					}
				}
			}
			else if (Directory.EnumerateFiles(DataDir, "*.oldsdf").Any() && MessageBox.Show("Would you like to delete the old SQL Compact database files?", "Remove SQL Compact Files", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				DirectoryInfo directoryInfo = new DirectoryInfo(DataDir);
				foreach (FileInfo item in directoryInfo.EnumerateFiles("*.oldsdf"))
				{
					try
					{
						// A file that cannot be deleted is skipped, so the rest are still tried.
						item.Delete();
					}
					catch
					{
					}
				}
			}

			// Startup stops if the common database cannot be opened or fails its version check.
			// History is opened only when history storage is enabled.
			if (!InitializeInfoDatabase())
			{
				return false;
			}

			if (GlobalInfo.StoreHistory && !InitializeHistoryDatabase())
			{
				return false;
			}

			Scanning.InitReader();
			NetworkStatus.Initialize();
			// An existing SYSPRO connection object is kept.
			if (GlobalInfo.SYSPRO == null)
			{
				GlobalInfo.Info.InitializeSyspro();
			}

			return true;
		}

		/// <summary>
		/// Initialize the Info database - must always exist
		/// </summary>
		/// <returns></returns>
		/// <remarks></remarks>
		public static bool InitializeInfoDatabase()
		{
			GlobalInfo.InfoDB = new gclsDatabase(gclsDatabase.eDatabases.eDBInfo);
			if (!GlobalInfo.InfoDB.Open())
			{
				Window.mBoxError("Unable to open common database" + Environment.NewLine + GlobalInfo.InfoDB.ExceptionMessage, "Initialization Error");
				return false;
			}

			if (!GlobalInfo.InfoDB.CheckVersion())
			{
				return false;
			}

			// Info must exist before the screen reset and the lookup tables, which all read from
			// the same open database.
			GlobalInfo.Info = new gclsInfo(GlobalInfo.InfoDB, gclsInfo.eProgram.eUnknown);
			// The ScreenReset command line flag is consumed once here, and the user is told that
			// saved positions were cleared.
			if (GlobalInfo.gblScreenReset)
			{
				Window.ResetAllFormPositions();
				GlobalInfo.gblScreenReset = false;
				Window.mBox("Saved screen positions have been reset.");
			}

			GlobalInfo.Codes = new gclsCodes(GlobalInfo.InfoDB);
			GlobalInfo.Lists = new gclsLists(GlobalInfo.InfoDB);
			GlobalInfo.StockLookup = new gclsStockCodes(GlobalInfo.InfoDB);
			GlobalInfo.WhseLookup = new gclsWarehouses(GlobalInfo.InfoDB);
			GlobalInfo.WhseTransfers = new gclsWhseTrans(GlobalInfo.InfoDB);
			GlobalInfo.BinLookup = new gclsBins(GlobalInfo.InfoDB);
			GlobalInfo.Translation.Database = GlobalInfo.InfoDB;
			return true;
		}

		public static bool InitializeLogDatabase()
		{
			gclsDatabase LogDatabase = new gclsDatabase(gclsDatabase.eDatabases.eDBLog);
			GlobalInfo.LogDB = new gclsLog(LogDatabase);
			if (!GlobalInfo.LogDB.Open())
			{
				Window.mBoxError("Unable to open log database" + Environment.NewLine + LogDatabase.ExceptionMessage, "Initialization Error");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Initialize the History database - only required when we store history database
		/// </summary>
		/// <returns></returns>
		/// <remarks></remarks>
		public static bool InitializeHistoryDatabase()
		{
			GlobalInfo.HistoryDB = new gclsDatabase(gclsDatabase.eDatabases.eDBHistory);
			if (!GlobalInfo.HistoryDB.Open())
			{
				Window.mBoxError("Unable to open history database" + Environment.NewLine + GlobalInfo.HistoryDB.ExceptionMessage, "Initialization Error");
				return false;
			}

			GlobalInfo.HistoryLog = new gclsHistoryLog(GlobalInfo.HistoryDB);
			// Purging runs every time the history database is opened.
			GlobalInfo.HistoryLog.Purge();
			return true;
		}

		public static void ExitingSystem(object sender, EventArgs e)
		{
			ExitSystem();
		}

		/// <summary>
		/// Perform clean up and exit
		/// </summary>
		/// <remarks></remarks>
		public static void ExitSystem()
		{
			// Guards against running cleanup twice. This method is reached from the exit event,
			// from the fatal error handlers and from RunApp's exit path.
			if (Exiting)
			{
				return;
			}

			// Cleanup errors are swallowed, so the program still reaches Exit below.
			try
			{
				Exiting = true;
				EndSplash();
				NetworkStatus.Terminate();
				Scanning.TermReader();
				GlobalInfo.CloseDatabases();
				if (GlobalInfo.InfoDB != null)
				{
					GlobalInfo.InfoDB.Close();
				}

				GlobalInfo.Info = null;
				GlobalInfo.Codes = null;
				GlobalInfo.StockLookup = null;
				GlobalInfo.WhseLookup = null;
				GlobalInfo.BinLookup = null;
				GlobalInfo.SYSPRO = null;
				GlobalInfo.InfoDB = null;
				EnableTaskbar();
				EnableDataWedge();
			}
			catch
			{
			}

			try
			{
				if (GlobalInfo.RunAtExit != null)
				{
					// A pending RunAtExit process is started before the application quits. If it
					// fails to start, the error is shown and the application still exits.
					GlobalInfo.RunAtExit.Start();
					Exit();
				}
				else
				{
					Exit();
				}
			}
			catch (Exception ex)
			{
				Window.mBoxError("Unable to start update - " + ex.Message);
				Exit();
			}
		}

		/// <summary>
		/// Show the Printer Code input field
		/// </summary>
		public static void ShowSetPrinter(InputForm inPrinter)
		{
			try
			{
				string Code = string.Empty;
				string Prompt = "Enter new printer code: ";
				List<string> PrinterList = new List<string>();

				if (GlobalInfo.Info != null)
				{
					Code = GlobalInfo.Info.Printer;

					// With a printer list loaded, the user picks from it and any entry is checked
					// against that list when saved. With no list, any text is accepted.
					if (GlobalInfo.Lists.Count("Printer") > 0)
					{
						PrinterList = GlobalInfo.Lists.ListOfCodes("Printer");
						Prompt = "Select new printer code: ";
					}
				}

				SavePrinterCode(inPrinter.GetInput(Prompt, Code, PrinterList, true));

				// The short sleep gives the screen time to redraw after the input dialog closes.
				Sleep_OS(1);                                   //*Force a screen redraw as the window may still be open
			}
			catch (Exception ex)
			{
				Window.mBoxError("Set Printer Error: " + ex.Message);
			}
		}

		/// <summary>
		/// Saves the printer database
		/// </summary>
		/// <param name="PrinterCode">Code of printer to save</param>
		/// <remarks></remarks>
		public static bool SavePrinterCode(string PrinterCode)
		{
			// Empty input, such as a cancelled dialog, saves nothing and returns false.
			if (!string.IsNullOrEmpty(PrinterCode) && GlobalInfo.Info != null)
			{
				if (GlobalInfo.Lists != null && GlobalInfo.Lists.Count("Printer") > 0 && !GlobalInfo.Lists.Lookup("Printer", PrinterCode))
				{
					Window.mBoxError("Invalid printer code");
					return false;
				}
				if (GlobalInfo.Info.SetPrinter(PrinterCode, gclsInfo.eProgram.eUniversal))
				{
					return true;
				}
				Window.mBoxError("Printer code failed to set");
			}

			return false;
		}

		/// <summary>
		/// Show the Scale Code input field
		/// </summary>
		public static void ShowSetScale(InputForm inScale)
		{
			try
			{
				string strScaleCode = string.Empty;
				string strPrompt = "Select Scale: ";
				List<string> List = new List<string>();

				if (GlobalInfo.Info != null)
				{
					strScaleCode = GlobalInfo.Info.Scale;

					List<string> ScaleList = new List<string>();
					// The scale choices are the products of connected USB scales. With none
					// connected, the input is free text.
					foreach (GlobalInfo.hidDevice device in GlobalInfo.UsbScaleManager.DeviceList)
					{
						ScaleList.Add(device.Product);
					}

					if (ScaleList.Count > 0)
					{
						List = ScaleList;
					}
				}

				inScale.TestWeightVisible = true;

				SaveScaleCode(inScale.GetInput(strPrompt, strScaleCode, List, true));

				Sleep_OS(1);                                   //*Force a screen redraw as the window may still be open
			}
			catch (Exception ex)
			{
				Window.mBoxError("Set Scale Error: " + ex.Message);
			}
		}

		/// <summary>
		/// Saves the scale database
		/// </summary>
		/// <param name="ScaleCode">Code of scale to save</param>
		/// <remarks></remarks>
		public static bool SaveScaleCode(string ScaleCode)
		{
			if (!string.IsNullOrEmpty(ScaleCode) && GlobalInfo.Info != null)
			{
				// Validation uses the Scale list, not the connected devices offered above.
				if (GlobalInfo.Lists != null && GlobalInfo.Lists.Count("Scale") > 0 && !GlobalInfo.Lists.Lookup("Scale", ScaleCode))
				{
					Window.mBoxError("Invalid Scale code");
					return false;
				}
				if (GlobalInfo.Info.SetScale(ScaleCode, gclsInfo.eProgram.eUniversal))
				{
					return true;
				}
				Window.mBoxError("Scale code failed to set");
			}

			return false;
		}

		/// <summary>
		/// Force a log files FTP
		/// </summary>
		/// <remarks></remarks>
		public static void FtpLogFiles()
		{
			SelbeNo.My.MyProject.Forms.gfrmSendLogs.Hide();
			SelbeNo.My.MyProject.Forms.gfrmSendLogs.ShowDialog();
			SelbeNo.My.MyProject.Forms.gfrmSendLogs.Hide();
			Sleep_OS(1);                                      //*Force a screen redraw as the window is still open
		}

		/// <summary>
		/// Show the system information screen
		/// </summary>
		/// <remarks></remarks>
		public static void ShowSystemInfo()
		{
			SelbeNo.My.MyProject.Forms.SystemInfo.Hide();
			SelbeNo.My.MyProject.Forms.SystemInfo.ShowDialog();
			SelbeNo.My.MyProject.Forms.SystemInfo.Hide();
			Sleep_OS(1);                                      //*Force a screen redraw as the window is still open
		}

		/// <summary>
		/// Show the scan test screen
		/// </summary>
		/// <remarks></remarks>
		public static void ShowScanTest()
		{
			SelbeNo.My.MyProject.Forms.ScanTest.Hide();
			SelbeNo.My.MyProject.Forms.ScanTest.ShowDialog();
			SelbeNo.My.MyProject.Forms.ScanTest.Hide();
			Sleep_OS(1);                                      //*Force a screen redraw as the window is still open
		}

		/// <summary> 
		/// Show codes list
		/// </summary>
		/// <remarks></remarks>
		public static void ShowCodes()
		{
			// Each list screen is opened only when it has entries. Otherwise the user gets a
			// message instead of an empty screen.
			if (GlobalInfo.Codes.Count() == 0)
			{
				Window.mBoxError("No Scan Codes have been loaded");
			}
			else
			{
				SelbeNo.My.MyProject.Forms.gfrmCodes.Display = SelbeNo.gfrmCodes.eDisplay.Codes;
				SelbeNo.My.MyProject.Forms.gfrmCodes.ShowDialog();
				SelbeNo.My.MyProject.Forms.gfrmCodes.Hide();
				Sleep_OS(1);        //*Force a screen redraw as the window may still be open
			}
		}

		/// <summary> 
		/// Show stock list
		/// </summary>
		/// <remarks></remarks>
		public static void ShowStocks()
		{
			if (GlobalInfo.StockLookup.Count() == 0)
			{
				Window.mBoxError("No Stock Codes have been loaded");
			}
			else
			{
				SelbeNo.My.MyProject.Forms.gfrmCodes.Display = SelbeNo.gfrmCodes.eDisplay.StockCodes;
				SelbeNo.My.MyProject.Forms.gfrmCodes.ShowDialog();
				SelbeNo.My.MyProject.Forms.gfrmCodes.Hide();
				Sleep_OS(1);        //*Force a screen redraw as the window may still be open
			}
		}

		/// <summary> 
		/// Show warehouse list
		/// </summary>
		/// <remarks></remarks>
		public static void ShowWarehouses()
		{
			if (GlobalInfo.WhseLookup.Count() == 0)
			{
				Window.mBoxError("No Warehouses have been loaded");
			}
			else
			{
				SelbeNo.My.MyProject.Forms.gfrmCodes.Display = SelbeNo.gfrmCodes.eDisplay.Warehouses;
				SelbeNo.My.MyProject.Forms.gfrmCodes.ShowDialog();
				SelbeNo.My.MyProject.Forms.gfrmCodes.Hide();
				Sleep_OS(1);        //*Force a screen redraw as the window may still be open
			}
		}

		internal static string Backup_Folder()
		{
			return DataDir;
		}

		internal static void BackupDb(gclsDatabase db)
		{
			// A database with no name is skipped without a message.
			if (!string.IsNullOrEmpty(db.Name))
			{
				if (!db.Open())
				{
					Window.mBoxError("Unable to Open " + db.Name + " Database: " + db.ExceptionMessage, GlobalInfo.gblSystemName);
					return;
				}
				try
				{
					StringWriter stringWriter = db.Backup();
					// The file name is built from the database name, so "Info" becomes
					// VelnoviaHandheld_Info_Backup.xml in the data folder. An existing file with
					// that name is overwritten.
					string path = Path.Combine(Backup_Folder(), "VelnoviaHandheld_" + db.Name + BACKUP_EXT);
					// A null backup result writes no file and shows no message.
					if (stringWriter != null)
					{
						using (StreamWriter streamWriter = new StreamWriter(path))
						{
							streamWriter.Write(stringWriter.ToString());
						}
					}
				}
				catch (Exception ex)
				{
					Window.mBoxError("Unable to Backup " + db.Name + " database: " + ex.Message, GlobalInfo.gblSystemName);
				}
				finally
				{
					// The database is closed even if the backup or the write fails.
					db.Close();
				}
			}
		}

		internal static bool RestoreDb(Stream backupStream)
		{
			XmlDocument xmlDocument = new XmlDocument();
			// With no resolver, DTDs and external entities in the backup file are not fetched
			// while it loads.
			xmlDocument.XmlResolver = null;
			try
			{
				xmlDocument.Load(backupStream);
				// The id attribute is checked against the log, history and info database names
				// first. Any other id is restored as a program system database chosen by the
				// program attribute.
				XmlNode xmlNode = xmlDocument.SelectSingleNode("//HandheldDatabase/@id");
				XmlNode xmlNode2 = xmlDocument.SelectSingleNode("//HandheldDatabase/@program");
				if (xmlNode != null)
				{
					string text = xmlNode.Value.ToString();
					if (text == gclsDatabase.LogDbName)
					{
						return OpenAndRestore(new gclsDatabase(gclsDatabase.eDatabases.eDBLog), xmlDocument);
					}
					if (text == gclsDatabase.HistoryDbName)
					{
						return OpenAndRestore(new gclsDatabase(gclsDatabase.eDatabases.eDBHistory), xmlDocument);
					}
					if (text == gclsDatabase.InfoDbName)
					{
						return OpenAndRestore(new gclsDatabase(gclsDatabase.eDatabases.eDBInfo), xmlDocument);
					}
					if (xmlNode2 != null)
					{
						// The program name is matched case-insensitively. An unknown name throws
						// and is reported by the catch below as a failed restore.
						gclsInfo.eProgram program = (gclsInfo.eProgram)Enum.Parse(typeof(gclsInfo.eProgram), xmlNode2.Value.ToString(), true);
						return OpenAndRestore(new gclsDatabase(gclsDatabase.eDatabases.eDBSystem, program), xmlDocument);
					}
					Window.mBoxError("Backup file Program not found: " + text, GlobalInfo.gblSystemName);
					return false;
				}
				Window.mBoxError("Invalid backup file", GlobalInfo.gblSystemName);
				return false;
			}
			catch (Exception ex)
			{
				Window.mBoxError("Restore failed: " + ex.Message, GlobalInfo.gblSystemName);
				return false;
			}
		}

		private static bool OpenAndRestore(gclsDatabase db, XmlDocument xmldoc)
		{
			if (!db.Open())
			{
				Window.mBoxError("Unable to Open " + db.Name + " database: " + db.ExceptionMessage, GlobalInfo.gblSystemName);
				return false;
			}
			// The database is closed on both paths, so a restore never leaves it open.
			if (!db.Restore(xmldoc))
			{
				Window.mBoxError("Restore failed: " + db.Name + ": " + db.ExceptionMessage, GlobalInfo.gblSystemName);
				db.Close();
				return false;
			}
			db.Close();
			return true;
		}

		/// <summary>
		/// Show bin list
		/// </summary>
		/// <remarks></remarks>
		public static void ShowBins()
		{
			if (GlobalInfo.BinLookup.Count() == 0)
			{
				Window.mBoxError("No Bins have been loaded");
			}
			else
			{
				SelbeNo.My.MyProject.Forms.gfrmCodes.Display = SelbeNo.gfrmCodes.eDisplay.Bins;
				SelbeNo.My.MyProject.Forms.gfrmCodes.ShowDialog();
				SelbeNo.My.MyProject.Forms.gfrmCodes.Hide();
				Sleep_OS(1);        //*Force a screen redraw as the window may still be open
			}
		}

		/// <summary> 
		/// Show user-defined lists
		/// </summary>
		/// <remarks></remarks>
		public static void ShowLists()
		{
			if (GlobalInfo.Lists.Count() == 0)
			{
				Window.mBoxError("No Lists have been loaded");
			}
			else
			{
				SelbeNo.My.MyProject.Forms.gfrmCodes.Display = SelbeNo.gfrmCodes.eDisplay.Lists;
				SelbeNo.My.MyProject.Forms.gfrmCodes.ShowDialog();
				SelbeNo.My.MyProject.Forms.gfrmCodes.Hide();
				Sleep_OS(1);        //*Force a screen redraw as the window may still be open
			}
		}

		/// <summary>
		/// Show the webservices setup dialog
		/// </summary>
		/// <remarks></remarks>
		public static void SetupWebservices()
		{
			// The connection dialog opens only if the RF setup check passes.
			if (GlobalInfo.Info.CheckRFSetup())
			{
				SelbeNo.My.MyProject.Forms.frmConnection.ShowDialog();
			}
		}

		/// <summary>
		/// Shows the screen defaults dialog box
		/// </summary>
		/// <remarks></remarks>
		public static void ScreenSettings()
		{
			SelbeNo.My.MyProject.Forms.gfrmSettings.ShowDialog();
		}

		/// <summary>
		/// Make sure a specified path is set up correctly (including setting root if needed)
		/// </summary>
		/// <param name="Path">Path</param>
		/// <param name="NewPath">New path to use if Path blank</param>
		/// <param name="Which">Directory to use if nothing else specified</param>
		/// <returns></returns>
		/// <remarks></remarks>
		private static bool FixPath(ref string Path, string NewPath, eDirectory Which)
		{
			string TempPath = Path;

			// A non-empty NewPath replaces the current value. Otherwise the existing path is
			// checked and normalised as it is.
			if (NewPath != null && !string.IsNullOrEmpty(NewPath))
			{
				TempPath = NewPath;
			}
			// Exactly one trailing separator is stripped before the folder is expanded and
			// created, and one is put back on success. Callers can therefore rely on every working
			// folder ending with a separator.
			if (TempPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
			{
				TempPath = TempPath.Substring(0, TempPath.Length - 1);
			}
			// Expands values such as the "%TEMP%" default before the existence check.
			TempPath = Environment.ExpandEnvironmentVariables(TempPath);
			try
			{
				if (!Directory.Exists(TempPath))
				{
					Directory.CreateDirectory(TempPath);
				}
			}
			catch
			{
				string directoryType = string.Empty;

				switch (Which)
				{
					case eDirectory.Data:
						directoryType = "data";
						break;
					case eDirectory.System:
						directoryType = "system";
						break;
					case eDirectory.History:
						directoryType = "history";
						break;
					case eDirectory.Temp:
						directoryType = "temp";
						break;
				}

				// On failure Path is left unchanged, so the folder keeps its previous value.
				Window.mBoxError("Unable to establish " + directoryType + " directory! (" + TempPath + ")", "Velnovia SFS");
				return false;
			}
			Path = TempPath + System.IO.Path.DirectorySeparatorChar;
			return true;
		}

		/// <summary>
		/// Return a the default working directory based on the operating platform
		/// </summary>
		/// <param name="Which">Data or system directory</param>
		/// <returns></returns>
		/// <remarks></remarks>
		public static string DefaultDirectory(eDirectory Which)
		{
			// On desktop Windows the data, system and history folders all share one fixed folder.
			// On other platforms they are root-relative, and Temp gets its own folder.
			if (gmdlUtility.Platform() == gmdlUtility.ePlatform.Win32NT)
			{
				switch (Which)
				{
					case eDirectory.Data:
						{
							string text = System.IO.Path.DirectorySeparatorChar.ToString();
							char directorySeparatorChar = System.IO.Path.DirectorySeparatorChar;
							return "c:" + text + "Data" + directorySeparatorChar + "Handhelds" + System.IO.Path.DirectorySeparatorChar;
						}
					case eDirectory.System:
						{
							string text2 = System.IO.Path.DirectorySeparatorChar.ToString();
							char directorySeparatorChar = System.IO.Path.DirectorySeparatorChar;
							return "c:" + text2 + "Data" + directorySeparatorChar + "Handhelds" + System.IO.Path.DirectorySeparatorChar;
						}
					case eDirectory.History:
						{
							string text3 = System.IO.Path.DirectorySeparatorChar.ToString();
							char directorySeparatorChar = System.IO.Path.DirectorySeparatorChar;
							return "c:" + text3 + "Data" + directorySeparatorChar + "Handhelds" + System.IO.Path.DirectorySeparatorChar;
						}
					case eDirectory.Temp:
						{
							// Left unexpanded here. FixPath expands it.
							return "%TEMP%";
						}
				}
			}
			else
			{
				switch (Which)
				{
					case eDirectory.Data:
						{
							char directorySeparatorChar = System.IO.Path.DirectorySeparatorChar;
							string text8 = directorySeparatorChar.ToString();
							string text9 = "Data";
							directorySeparatorChar = System.IO.Path.DirectorySeparatorChar;
							return text8 + text9 + directorySeparatorChar;
						}
					case eDirectory.System:
						{
							char directorySeparatorChar = System.IO.Path.DirectorySeparatorChar;
							string text2 = directorySeparatorChar.ToString();
							string text3 = "Data";
							directorySeparatorChar = System.IO.Path.DirectorySeparatorChar;
							return text2 + text3 + directorySeparatorChar;
						}
					case eDirectory.History:
						{
							char directorySeparatorChar = System.IO.Path.DirectorySeparatorChar;
							string text4 = directorySeparatorChar.ToString();
							string text5 = "Data";
							directorySeparatorChar = System.IO.Path.DirectorySeparatorChar;
							return text4 + text5 + directorySeparatorChar;
						}
					case eDirectory.Temp:
						{
							char directorySeparatorChar = System.IO.Path.DirectorySeparatorChar;
							string text6 = directorySeparatorChar.ToString();
							string text7 = "Temp";
							directorySeparatorChar = System.IO.Path.DirectorySeparatorChar;
							return text6 + text7 + directorySeparatorChar;
						}
				}
			}
			// Reached only for an eDirectory value not listed above.
			return string.Empty;
		}

		/// <summary>
		/// Set up all working directories based on operating platform and INIT file
		/// </summary>
		/// <returns></returns>
		/// <remarks></remarks>
		private static bool SetDataDirectory()
		{
			SystemDir = DefaultDirectory(eDirectory.System);
			TempDir = DefaultDirectory(eDirectory.Temp);
			// A data= command line argument replaces the default system folder, not only the data
			// folder.
			if (!FixPath(ref SystemDir, cmdData, eDirectory.System))
			{
				return false;
			}
			if (!FixPath(ref TempDir, cmdTemp, eDirectory.Temp))
			{
				return false;
			}
			// Data and history start as the system folder. INI keys read later in startup can move
			// them.
			DataDir = SystemDir;
			HistoryDir = SystemDir;
			StartingSystemDir = SystemDir;
			// Query, Sounds and Resources always sit under the system folder as it was at this
			// point. They are not moved by later INI settings.
			QueryDir = SystemDir + "Query" + System.IO.Path.DirectorySeparatorChar;
			if (!Directory.Exists(QueryDir))
			{
				Directory.CreateDirectory(QueryDir);
			}
			SoundsDir = SystemDir + "Sounds" + System.IO.Path.DirectorySeparatorChar;
			if (!Directory.Exists(SoundsDir))
			{
				Directory.CreateDirectory(SoundsDir);
			}
			ResourceDir = SystemDir + "Resources" + System.IO.Path.DirectorySeparatorChar;
			if (!Directory.Exists(ResourceDir))
			{
				Directory.CreateDirectory(ResourceDir);
			}
			return true;
		}

		/// <summary>
		/// Check to ensure we can access webservices
		/// </summary>
		/// <returns></returns>
		/// <remarks></remarks>
		public static bool CheckWebServices()
		{
			return CheckWebServices(false);
		}

		public static bool CheckWebServices(bool TestFor20)
		{
			bool flag = false;

			GlobalInfo.gblMessage.ShowMessage("Checking Webservices");
			StartInterval();
			flag = GlobalInfo.SYSPRO.Logon();
			// Logoff runs whether or not the logon worked. Only the logon result is reported.
			GlobalInfo.SYSPRO.Logoff();

			// On a 404 the server address is toggled between the two service path forms and the
			// logon is tried once more. Both checks read serverPrevious, so at most one change is
			// made. The changed server stays set whether or not the retry works.
			if (TestFor20 && GlobalInfo.SYSPRO.ErrorString.IndexOf("404") != -1)
			{
				string serverPrevious = GlobalInfo.SYSPRO.Server;
				bool modifiedServer = false;
				//Add "2.0" into the server
				if (serverPrevious.EndsWith("vices/"))
				{
					// Inserts before the trailing slash, so ".../Services/" becomes
					// ".../Services2.0/".
					GlobalInfo.SYSPRO.Server = GlobalInfo.SYSPRO.Server.Insert(GlobalInfo.SYSPRO.Server.Length - 1, "2.0");
					modifiedServer = true;
				}
				//Remove "2.0" from the server
				if (serverPrevious.EndsWith("vices2.0/"))
				{
					// Removes the 3 characters before the trailing slash, so ".../Services2.0/"
					// becomes ".../Services/".
					GlobalInfo.SYSPRO.Server = GlobalInfo.SYSPRO.Server.Remove(GlobalInfo.SYSPRO.Server.Length - 4, 3);
					modifiedServer = true;
				}

				//test with new modified 
				if (modifiedServer == true)
				{
					//Retry log on
					flag = GlobalInfo.SYSPRO.Logon();
					GlobalInfo.SYSPRO.Logoff();
				}
			}

			StopInterval();
			GlobalInfo.gblMessage.HideMessage();
			if (flag)
			{
				Window.mBox("Logon to SYSPRO Company " + GlobalInfo.SYSPRO.CompanyID + " Successful" + Environment.NewLine + "Elapsed Time : " + SpanInterval(), "Connection Check");
			}
			else
			{
				Window.mBoxError("Not Successful!" + Environment.NewLine + GlobalInfo.SYSPRO.ExtractError() + Environment.NewLine + "Elapsed Time : " + SpanInterval(), "Connection Check");
			}

			return flag;
		}

		public static void StartInterval()
		{
			// The interval is held in static fields, so only one timing can run at a time.
			lclSpanStart = DateTime.Now;
		}

		public static void StopInterval()
		{
			lclTimeSpan = DateTime.Now.Subtract(lclSpanStart);
		}

		public static string SpanInterval()
		{
			// Only the Seconds and Milliseconds parts of the span are used, so 65.25 seconds
			// prints as "5.250 seconds".
			return lclTimeSpan.Seconds.ToString("d") + "." + lclTimeSpan.Milliseconds.ToString("d3") + " seconds";
		}

		/// <summary>
		/// Updates the quantity in the current line to the specified value
		/// </summary>
		/// <param name="Quantity">Quantity</param>
		/// <param name="StockingQty">Quantity in stocking UOM</param>
		/// <returns></returns>
		/// <remarks></remarks>
		public static bool UpdateQty(decimal Quantity, decimal StockingQty)
		{
			return UpdateQty(Quantity, StockingQty, string.Empty);
		}

		/// <summary>
		/// Updates the quantity in the current line to the specified value
		/// </summary>
		/// <param name="Quantity">Quantity</param>
		/// <param name="StockingQty">Quantity in stocking UOM</param>
		/// <param name="Bin">Bin</param>
		/// <returns></returns>
		/// <remarks></remarks>
		public static bool UpdateQty(decimal Quantity, decimal StockingQty, string Bin)
		{

			gmdlUtility.WriteDebug("UpdateQty", GlobalInfo.Status.ID, GlobalInfo.Items.Line.ToString(), GlobalInfo.Items.StockCode, Quantity.ToString(), Bin);

			Window.Waiting(true);
			// The last code and bin are recorded before saving, so the saved details pick up this
			// bin.
			GlobalInfo.Items.UpdateCounted(Quantity);
			GlobalInfo.Options.LastCode = GlobalInfo.Items.StockCode;
			GlobalInfo.Details.Bin = Bin;
			// The counted total has already been raised by the full quantity above, whichever
			// branch saves the details.
			if (!GlobalInfo.Info.PackDetail || !GlobalInfo.Items.FullPack(Quantity))
			{
				GlobalInfo.Details.Save(Quantity, StockingQty);
			}
			else
			{
				// The pack status is set closed before the first save and again after each one, so
				// every save in the loop starts from a closed pack.
				GlobalInfo.Options.PackStatus = clsOptions.eStatus.eStatusClosed;
				// When pack detail is on and the quantity is a full pack, the quantity is saved as
				// one detail per pack instead of one line. QtyLeft starts at 1 and steps by
				// PackQty, so Quantity 24 with PackQty 6 runs at 1, 7, 13 and 19, which gives four
				// saves of 6. Any remainder past the last whole pack is not saved. Each pack is
				// saved with a stocking quantity of zero.
				for (decimal QtyLeft = decimal.One; QtyLeft <= Quantity; QtyLeft += GlobalInfo.Items.PackQty)
				{
					GlobalInfo.Details.Save(GlobalInfo.Items.PackQty, decimal.Zero);
					GlobalInfo.Options.PackStatus = clsOptions.eStatus.eStatusClosed;
				}
			}

			Window.Waiting(false);
			return true;
		}

		/// <summary>
		/// Removes a specified quantity from the current details line
		/// </summary>
		/// <param name="Quantity">Quantity</param>
		/// <returns></returns>
		/// <remarks></remarks>
		public static bool RemoveQty(decimal Quantity)
		{
			return RemoveQty(Quantity, string.Empty, -1, -1);
		}

		/// <summary>
		/// Removes a specified quantity from the specified bin in the current details line
		/// </summary>
		/// <param name="Quantity">Quantity</param>
		/// <param name="Bin">Bin to remove from</param>
		/// <returns></returns>
		/// <remarks></remarks>
		public static bool RemoveQty(decimal Quantity, string Bin)
		{
			return RemoveQty(Quantity, Bin, -1, -1);
		}

		public static bool RemoveQty(decimal Quantity, string Bin, int Tare)
		{
			return RemoveQty(Quantity, Bin, Tare, -1);
		}

		public static bool RemoveQty(decimal Quantity, string Bin, int Tare, int Pack)
		{
			// The counted total is reduced before the detail rows are removed. Tare and Pack
			// values of -1 mean none was given.
			Window.Waiting(true);
			GlobalInfo.Items.UpdateCounted(-Quantity);
			GlobalInfo.Details.Bin = Bin;
			GlobalInfo.Details.Remove(Quantity, Tare, Pack);
			Window.Waiting(false);
			return true;
		}

		/// <summary>
		/// Notifies the SYSPRO DMI that a pick has been made for a split order
		/// </summary>
		/// <param name="SerialNumber">Serial number of serialized item being picked</param>
		/// <param name="Bin">Bin pick was made from</param>
		/// <param name="TransferBin">Where the pick is being tranferred to</param>
		/// <param name="Lot">Lot number being updated</param>
		/// <returns>Returns false on a comms failure, true when comm is successful. Results of post must be checked for success.</returns>
		/// <remarks>
		/// SerialNumber
		/// To remove all serials (when the -quantity is a full quantity) pass blank string ("")
		/// To remove a specific serial number, then pass that serial number to this field in the input xml
		/// If not removing any serials, then pass blank string or null.
		/// </remarks>
		public static bool UpdatePickInfo(decimal Quantity)
		{
			return UpdatePickInfo(Quantity, string.Empty, string.Empty, string.Empty, string.Empty);
		}

		public static bool UpdatePickInfo(decimal Quantity, string SerialNumber, string Bin, string TransferBin, string Lot)
		{

			// Orders that are not split need no notification, so the call counts as a successful
			// post.
			if (!GlobalInfo.Options.IsSplit())
			{
				return true;
			}

			GlobalInfo.gblMessage.ShowMessage("Updating pick..");
			gclsXML gclsXML = new gclsXML("SplitPick");
			gclsXML.AddTag("System", GlobalInfo.gblSystem);
			gclsXML.AddTag("ID", GlobalInfo.Status.BaseID);
			gclsXML.AddTag("Split", GlobalInfo.Options.Split);
			gclsXML.AddLevel("Pick");
			gclsXML.AddTag("Line", GlobalInfo.Items.Line);
			gclsXML.AddTag("Quantity", Quantity);
			gclsXML.AddTag("SerialNumber", SerialNumber);
			gclsXML.AddTag("Bin", Bin);
			gclsXML.AddTag("TransferBin", TransferBin);
			gclsXML.AddTag("Lot", Lot);
			// A negative quantity with no serial number asks for all serials on the line to be
			// removed. A negative quantity with a serial number removes only that serial.
			if (Quantity < decimal.Zero && string.IsNullOrEmpty(SerialNumber))
			{
				gclsXML.AddTag("RemoveAllSerials", "Yes");
			}

			gclsXML.EndLevel();
			gclsXML.Close();
			string text = string.Empty;
			int num = 0;
			// The post is retried only while the reply is empty. num is checked after it is
			// incremented, so the loop posts at most six times (num 1 to 6) before giving up.
			do
			{
				num++;
				text = GlobalInfo.SYSPRO.Post("EDISPP", gclsXML.XMLString);
			}
			while (string.IsNullOrEmpty(text) && num <= 5);

			GlobalInfo.gblMessage.HideMessage();
			if (string.IsNullOrEmpty(text))
			{
				Window.mBoxCommError("Unable to update pick details!");
				return false;
			}

			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			try
			{
				xmlDocument.Load(new StringReader(text));
			}
			catch (Exception ex)
			{
				Window.mBoxCommError("Unable to update pick details! " + ex.Message);
				return false;
			}

			// This stays set, and is reported as an error, unless the reply has a SplitPick root.
			// A SplitPick root with no ErrorMessage child clears it and counts as success.
			string text2 = "Invalid Information Returned";
			foreach (XmlNode xmlNode in xmlDocument.ChildNodes)
			{
				if (xmlNode.Name != "SplitPick")
				{
					continue;
				}

				text2 = string.Empty;
				foreach (XmlElement xmlElement in xmlNode.ChildNodes)
				{
					if (xmlElement.Name == "ErrorMessage")
					{
						text2 = xmlElement.InnerText;
					}
				}
			}
			// A reply that loads but lacks the expected root still returns false, through the
			// default error text.
			if (!string.IsNullOrEmpty(text2))
			{
				Window.mBoxError(text2, "Split Pick");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Queries SYSPRO for updates to other warehouse picks from a split order, applies the changes
		/// and sets value of ref RefreshRequired
		/// </summary>
		/// <param name="RefreshRequired">true, when the system need to refresh picks. Should always be false when this method is called. This method will set one way as necessary.</param>
		/// <returns>Returns boolean true when a communication failure/error occurred, false if communication is successful.</returns>
		/// <remarks></remarks>
		public static bool UpdateOtherPicks(ref bool RefreshRequired)
		{
			return UpdateOtherPicks(ref RefreshRequired, 0, string.Empty);
		}

		public static bool UpdateOtherPicks(ref bool RefreshRequired, int Line, string SerialNumber)
		{

			// The flag is reset here so a caller's earlier value never survives an unsplit order
			// or a failed query.
			RefreshRequired = false;
			//If the order isn't split, then return - no updates
			if (!GlobalInfo.Options.IsSplit())
			{
				return true;
			}

			GlobalInfo.gblMessage.ShowMessage("Updating picks..");
			gclsXML gclsXML = new gclsXML("SplitQuery");
			gclsXML.AddTag("System", GlobalInfo.gblSystem);
			gclsXML.AddTag("ID", GlobalInfo.Status.BaseID);
			gclsXML.AddTag("Split", GlobalInfo.Options.Split);
			// SplitUpdate holds the date and time stamp stored from the previous reply. Only
			// changes after that point are asked for.
			gclsXML.AddTag("Date", GlobalInfo.Options.SplitUpdate);
			gclsXML.AddTag("Line", Line);
			gclsXML.AddTag("SerialNumber", SerialNumber);
			gclsXML.Close();
			// A query, not a post, so there is no retry here. An empty reply returns false with no
			// message.
			string text = GlobalInfo.SYSPRO.Query("EDISPQ", gclsXML.XMLString);
			GlobalInfo.gblMessage.HideMessage();
			if (string.IsNullOrEmpty(text))
			{
				return false;
			}

			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			try
			{
				xmlDocument.Load(new StringReader(text));
			}
			catch
			{
				return false;
			}
			string text2 = "Invalid Information Returned";
			int line = 0;
			decimal quantity = decimal.Zero;
			string lastUpdateDate = string.Empty;
			string lastUpdateTime = string.Empty;
			string bin = string.Empty;
			string transferBin = string.Empty;
			string lot = string.Empty;
			RefreshRequired = false;
			foreach (XmlNode xmlNode in xmlDocument.ChildNodes)
			{
				if (xmlNode.Name != "SplitQuery")
				{
					continue;
				}
				text2 = string.Empty;
				foreach (XmlElement xmlElement in xmlNode.ChildNodes)
				{
					switch (xmlElement.Name)
					{
						case "Pick":
							{
								// Each Pick element starts from blank values, so a field missing
								// from one pick never carries over from the pick before it.
								line = 0;
								quantity = decimal.Zero;
								bin = string.Empty;
								transferBin = string.Empty;
								lot = string.Empty;
								foreach (XmlElement xmlElement2 in xmlElement.ChildNodes)
								{
									switch (xmlElement2.Name)
									{
										case "Line":
											// A non-numeric Line or Quantity throws out of this
											// method, because these conversions are not inside the
											// load try block.
											line = Convert.ToInt32(xmlElement2.InnerText);
											break;
										case "Quantity":
											quantity = Convert.ToDecimal(xmlElement2.InnerText);
											break;
										case "Bin":
											bin = xmlElement2.InnerText;
											break;
										case "TransferBin":
											transferBin = xmlElement2.InnerText;
											break;
										case "Lot":
											lot = xmlElement2.InnerText;
											break;
									}
								}
								// Picks with no line number or a zero quantity are skipped. Any
								// applied pick marks the screen for refresh.
								if (line > 0 && quantity != decimal.Zero)
								{
									GlobalInfo.Items.UpdateFromSplits(quantity, line, bin, transferBin, lot);
									RefreshRequired = true;
								}
								break;
							}
						case "LastUpdateDate":
							lastUpdateDate = xmlElement.InnerText;
							break;
						case "LastUpdateTime":
							lastUpdateTime = xmlElement.InnerText;
							break;
						case "ErrorMessage":
							text2 = xmlElement.InnerText;
							break;
					}
				}
			}
			if (!string.IsNullOrEmpty(lastUpdateDate))
			{
				// Date and time are joined with no separator and sent back as the next Date tag.
				// The stamp only moves forward when a LastUpdateDate came back.
				GlobalInfo.Options.SplitUpdate = lastUpdateDate + lastUpdateTime;
			}
			// text2 is empty when a SplitQuery root came back without an ErrorMessage. The result
			// is the inverse of what mBoxError returns for this text.
			return !Window.mBoxError(text2, "Pick Update");
		}

		/// <summary>
		/// Transfer a quantity from one bin to another
		/// </summary>
		/// <param name="Quantity">Qty to transfer</param>
		/// <param name="FromBin">Bin from</param>
		/// <param name="ToBin">Bin to</param>
		/// <param name="Lot">Lot</param>
		/// <param name="Reference">Reference</param>
		/// <param name="Enhanced">True = perform bin transfer on enhanced DMI (ED); False = perform bin transfer on standard DMI (INV)</param>
		/// <returns></returns>
		/// <remarks></remarks>
		public static bool BinTransferOnPick(decimal Quantity, string FromBin, string ToBin, string Lot, string Reference, bool Enhanced)
		{
			//No qty to move
			if (Quantity == 0)
			{
				return true;
			}

			//no movement to perform
			if (FromBin == ToBin)
			{
				return true;
			}

			//strings are not populated, then no bin transfer to perform
			if (string.IsNullOrEmpty(FromBin) || string.IsNullOrEmpty(ToBin))
			{
				return true;
			}

			//Check if bins are tracked in warehouse
			GlobalInfo.WhseLookup.Lookup(GlobalInfo.Items.Warehouse);
			//Not tracking bins in this warehouse, no bin movement necessary
			if (!GlobalInfo.WhseLookup.Bins)
			{
				return true;
			}

			GlobalInfo.gblMessage.ShowMessage("Performing Bin Transfer..");
			// The registration check is turned back on after the post, whichever transfer type
			// ran.
			GlobalInfo.SYSPRO.DisableRegistrationCheck();
			Post.Clear();
			// Warnings are ignored for this post, so only errors reach mBoxPostError.
			Post.ForceIgnoreWarnings = true;
			Post.Bin = FromBin;
			Post.DestinationBin = ToBin;
			Post.Quantity = Quantity;
			Post.StockCode = GlobalInfo.Items.StockCode;
			Post.Warehouse = GlobalInfo.Items.Warehouse;
			// The sales order and line come from the current item, tying the transfer to the pick
			// being made.
			Post.SO = GlobalInfo.Items.Extra;
			Post.SOLine = GlobalInfo.Items.Line.ToString();
			Post.Lot = Lot;
			Post.RealTimeGL = GlobalInfo.Info.IsYes("RealTimeInv");
			Post.Reference = Reference;
			if (Enhanced)
			{
				Post.PerformAdvancedBinTransfer("E");
			}
			else
			{
				Post.PerformBinTransfer();
			}

			GlobalInfo.SYSPRO.EnableRegistrationCheck(false);
			// The result depends only on the post error check. No message is hidden before it is
			// shown.
			return !Window.mBoxPostError();
		}

		/// <summary>
		/// Disable datawedge reading so it doesn't interfere with system reading
		/// </summary>
		/// <remarks></remarks>
		public static void DisableDataWedge()
		{
			if (GlobalInfo.gblDataWedge)
			{
			}
		}

		/// <summary>
		/// Enable datawedge reading so it doesn't interfere with system reading
		/// </summary>
		/// <remarks></remarks>
		public static void EnableDataWedge()
		{
			if (GlobalInfo.gblDataWedge)
			{
			}

		}

		/// <summary>
		/// Run through all of the applications running and send a DataWedge command
		/// </summary>
		/// <param name="wParam1"></param>
		/// <remarks></remarks>
		public static void DataWedge(int wParam1)
		{
			DataWedge(wParam1, 0);
		}

		/// <summary>
		/// Run through all of the applications running and send a DataWedge command
		/// </summary>
		/// <param name="wParam1"></param>
		/// <param name="wParam2"></param>
		/// <remarks></remarks>
		public static void DataWedge(int wParam1, int wParam2)
		{
		}

		private static int CheckHwnd(int hWnd, int lParam)
		{
			int num = 0;
			// The buffer is not read afterwards. Only the window's process id and parent are
			// checked.
			StringBuilder stringBuilder = new StringBuilder(" ", 100);
			stringBuilder.Length = 100;
			gclsProcess.GetWindowThreadProcessId(hWnd, ref num);
			// Commands go only to top-level windows owned by the process in dwPID. The second
			// command is sent only when dwParam2 is positive.
			if (num == dwPID && gclsProcess.GetParent(hWnd) == 0)
			{
				gclsProcess.SendMessage(hWnd, wm_command, dwParam1, 0);
				if (dwParam2 > 0)
				{
					gclsProcess.SendMessage(hWnd, wm_command, dwParam2, 0);
				}
			}

			// A non-zero return keeps the window enumeration going, so every window of the process
			// is checked.
			return 1;
		}

		/// <summary> 
		/// Determine if a language translation exists, returns difference string if not found
		/// </summary>
		/// <param name="Code">Translation code</param>
		/// <param name="Defaultstring">Value to return if transation not found</param>
		/// <returns></returns>
		/// <remarks></remarks>
		public static string TranslateSystem(string Code, string Defaultstring)
		{
			return Defaultstring;
		}

		/// <summary>
		/// Form the default name for the read/write INI file and read its contents
		/// </summary>
		/// <remarks></remarks>
		public static void ReadINI()
		{
			ReadINI(string.Empty);
		}

		/// <summary>
		/// Read the specfied INI file overriding global set up, or use file name default name
		/// </summary>
		/// <param name="INIFile">INI file name, blank for system INI</param>
		/// <remarks></remarks>
		public static void ReadINI(string INIFile)
		{
			// A blank name means the per-system Velnovia.ini in the system folder. A missing file
			// is silently ignored.
			if (string.IsNullOrEmpty(INIFile))
			{
				INIFile = SystemDir + System.IO.Path.DirectorySeparatorChar + "Velnovia.ini";
			}
			if (!File.Exists(INIFile))
			{
				return;
			}
			string[] array = null;
			string text = null;
			// Keys before any section header always apply. A section header turns the keys that
			// follow on or off for the current platform until the next header.
			bool flag = true;
			try
			{
				using (StreamReader streamReader = new StreamReader(INIFile))
				{
					while (!streamReader.EndOfStream)
					{
						text = streamReader.ReadLine();
						if (text == null || string.IsNullOrEmpty(text))
						{
							continue;
						}
						// A line containing more than one '=' splits into three or more parts and
						// matches neither case, so the whole line is ignored.
						array = text.Split('=');
						int num = array.GetLength(0);
						switch (num)
						{
							case 1:
								switch (array[0].ToLower().Trim())
								{
									case "[windows]":
										flag = gmdlUtility.Platform() == gmdlUtility.ePlatform.Win32NT;
										break;
									case "[mobile]":
										{
											// Mobile covers every platform that is neither desktop
											// Windows nor Android.
											flag = gmdlUtility.Platform() != gmdlUtility.ePlatform.Win32NT && gmdlUtility.Platform() != gmdlUtility.ePlatform.Android;
											break;
										}
									case "[android]":
										flag = gmdlUtility.Platform() == gmdlUtility.ePlatform.Android;
										break;
								}
								break;
							case 2:
								if (flag)
								{
									string text2 = array[1].Trim();
									// A bad value, such as a non-numeric panel height or an empty
									// flag, is skipped without a message, and reading goes on with
									// the next line.
									try
									{
										switch (array[0].ToLower().Trim())
										{
											case "data":
												// Goes through FixPath, so the folder is created if
												// missing. If it cannot be created, DataDir keeps
												// its previous value.
												FixPath(ref DataDir, text2, eDirectory.Data);
												break;
											case "paneltopadjustment":
												GlobalInfo.gblPanelTopAdjustment = Convert.ToInt32(text2);
												break;
											case "panelheight":
												GlobalInfo.gblPanelHeight = Convert.ToInt32(text2);
												break;
											case "translation":
												if (text2.ToLower() == "create")
												{
													GlobalInfo.Translation.Save = true;
												}
												break;
											case "language":
												GlobalInfo.Translation.INILanguage = text2;
												break;
											case "datawedge":
												GlobalInfo.gblDataWedge = TrueOrFalse(text2);
												break;
											case "taskbar":
												GlobalInfo.gblTaskBar = TrueOrFalse(text2);
												break;
											case "demo":
												{
													switch (text2.ToLower())
													{
														case "yes":
														case "true":
														case "demo":
															GlobalInfo.gblDemo = GlobalInfo.Demo.Yes;
															break;
														case "setup":
															GlobalInfo.gblDemo = GlobalInfo.Demo.Setup;
															break;
														default:
															GlobalInfo.gblDemo = GlobalInfo.Demo.No;
															break;
													}
													break;
												}
											case "embedded":
												GlobalInfo.gblEmbedded = text2;
												break;
											case "displaymultiplier":
												SetDisplayMultiplier(text2);
												break;
											case "displaydescmult":
												GlobalInfo.gblDisplayDescMult = Convert.ToDecimal(text2);
												break;
											case "system":
												FixPath(ref SystemDir, text2, eDirectory.System);
												break;
											case "temp":
												FixPath(ref TempDir, text2, eDirectory.Temp);
												break;
											case "title":
												GlobalInfo.gblTitle = text2;
												break;
											case "header":
												GlobalInfo.gblHeader = text2;
												break;
											case "device":
												GlobalInfo.gblDeviceName = text2;
												break;
											case "history":
												// HistorySetFromINI records that the INI, not the
												// database, chose whether history is stored.
												GlobalInfo.StoreHistory = TrueOrFalse(text2);
												GlobalInfo.HistorySetFromINI = true;
												break;
											case "historypath":
												FixPath(ref HistoryDir, text2, eDirectory.History);
												break;
											case "debug":
												GlobalInfo.gblDebug = TrueOrFalse(text2);
												break;
										}
									}
									catch
									{
									}
								}
								break;
						}
					}
					streamReader.Close();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Check a string and return True if first letter is Y or T, False otherwise
		/// </summary>
		/// <param name="TestString">String to test</param>
		/// <returns></returns>
		/// <remarks></remarks>
		private static bool TrueOrFalse(string TestString)
		{
			// Only the first letter counts, case-insensitively: "Yes", "true" and "y" are true,
			// anything else is false. An empty string throws; ReadINI's catch absorbs it.
			if (TestString.Substring(0, 1).ToLower() == "y")
			{
				return true;
			}
			if (TestString.Substring(0, 1).ToLower() == "t")
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Ensure the display multiplier has a valid value and save it
		/// </summary>
		/// <param name="Value"></param>
		/// <remarks></remarks>
		public static void SetDisplayMultiplier(string Value)
		{
			// Text that does not parse as a decimal leaves the multiplier unchanged.
			if (GlobalInfo.TryParseDecimal(Value))
			{
				SetDisplayMultiplier(decimal.Parse(Value));
			}
		}

		/// <summary>
		/// Set and adjust the display multiplier
		/// </summary>
		/// <param name="Value">Decimal</param>
		/// <remarks></remarks>
		public static void SetDisplayMultiplier(decimal Value)
		{
			// The change is applied only on desktop Windows and Android. A value equal to the
			// current one, or equal to 1, does nothing.
			if (Value != GlobalInfo.gblDisplayMultiplier && Value != decimal.One && (gmdlUtility.Platform() == gmdlUtility.ePlatform.Win32NT || gmdlUtility.Platform() == gmdlUtility.ePlatform.Android))
			{
				// The display factor is scaled by the ratio of new to old. Moving from 1.5 to 2.0
				// multiplies width and height by about 1.333, so the factor always matches the
				// latest multiplier.
				decimal num = Value / GlobalInfo.gblDisplayMultiplier;
				GlobalInfo.gblDisplayMultiplier = Value;
				// If the display factor has not been set yet, only the multiplier is stored.
				if (GlobalInfo.gblDisplayFactorSet)
				{
					GlobalInfo.gblDisplayFactor.Width *= (float)num;
					GlobalInfo.gblDisplayFactor.Height *= (float)num;
				}
			}
		}

		/// <summary>
		/// Show the appropriate module
		/// </summary>
		/// <param name="Program"></param>
		/// <remarks></remarks>
		public static void ShowModule(gclsInfo.eProgram Program)
		{
			//There is a case where the "sub modules" below can
			//belly out-of-context when nothing is being displayed on an Android phone, but the app isn't terminated.
			//If the context is gone, then throw the "trapped" exception
			Exception TrappedException = null;
			// gblProgram is set before the form opens, so the form reads the selected program as
			// current.
			GlobalInfo.gblProgram = Program;
			try
			{
				switch (GlobalInfo.gblProgram)
				{
					case gclsInfo.eProgram.eAdjustments:
						SelbeNo.My.MyProject.Forms.frmAdjustments.ShowDialog();
						break;
					case gclsInfo.eProgram.eExpenses:
						SelbeNo.My.MyProject.Forms.frmExpenses.ShowDialog();
						break;
					case gclsInfo.eProgram.ePhysicals:
						SelbeNo.My.MyProject.Forms.frmPhysicals.ShowDialog();
						break;
					case gclsInfo.eProgram.eReceipts:
						SelbeNo.My.MyProject.Forms.frmReceipts.ShowDialog();
						break;
					case gclsInfo.eProgram.eBackFlushing:
						SelbeNo.My.MyProject.Forms.frmBackFlush.ShowDialog();
						break;
					case gclsInfo.eProgram.eBinTransfers:
						SelbeNo.My.MyProject.Forms.frmBinTransfer.ShowDialog();
						break;
					case gclsInfo.eProgram.eJobAllocations:
						SelbeNo.My.MyProject.Forms.frmJobAllocations.ShowDialog();
						break;
					case gclsInfo.eProgram.eJobIssues:
						SelbeNo.My.MyProject.Forms.frmJobIssues.ShowDialog();
						break;
					case gclsInfo.eProgram.eJobReservations:
						SelbeNo.My.MyProject.Forms.frmJobReservations.ShowDialog();
						break;
					case gclsInfo.eProgram.eKitIssues:
						SelbeNo.My.MyProject.Forms.clsFrmKitIssues.ShowDialog();
						break;
					case gclsInfo.eProgram.eJobReceipts:
						SelbeNo.My.MyProject.Forms.clsFrmJobReceipts.ShowDialog();
						break;
					case gclsInfo.eProgram.eReceiving:
						SelbeNo.My.MyProject.Forms.gfrmMain.ShowDialog();
						break;
					case gclsInfo.eProgram.eReplenishment:
						SelbeNo.My.MyProject.Forms.gfrmMain.ShowDialog();
						break;
					case gclsInfo.eProgram.eShipping:
						SelbeNo.My.MyProject.Forms.gfrmMain.ShowDialog();
						break;
					case gclsInfo.eProgram.eWavePicking:
						SelbeNo.My.MyProject.Forms.gfrmMain.ShowDialog();
						break;
					case gclsInfo.eProgram.ePickToLP:
						SelbeNo.My.MyProject.Forms.gfrmMain.ShowDialog();
						break;
					case gclsInfo.eProgram.eShipLoading:
						SelbeNo.My.MyProject.Forms.FrmShipmentLoading.ShowDialog();
						break;
					case gclsInfo.eProgram.eShipRelease:
						SelbeNo.My.MyProject.Forms.FrmShipmentRelease.ShowDialog();
						break;
					case gclsInfo.eProgram.eStagedBinTransfers:
						SelbeNo.My.MyProject.Forms.gfrmMain.ShowDialog();
						break;
					case gclsInfo.eProgram.eStockTake:
						SelbeNo.My.MyProject.Forms.gfrmMain.ShowDialog();
						break;
					case gclsInfo.eProgram.eCycleCounting:
						SelbeNo.My.MyProject.Forms.gfrmMain.ShowDialog();
						break;
					case gclsInfo.eProgram.eVMI:
						SelbeNo.My.MyProject.Forms.gfrmMain.ShowDialog();
						break;
					case gclsInfo.eProgram.eWhseTransfers:
						SelbeNo.My.MyProject.Forms.frmWarehouse.ShowDialog();
						break;
					case gclsInfo.eProgram.eSolomonLTM:
						SelbeNo.My.MyProject.Forms.ltmMenu.ShowDialog();
						break;
					case gclsInfo.eProgram.eDirectReceiving:
						SelbeNo.My.MyProject.Forms.frmDirectReceiving.ShowDialog();
						break;
					case gclsInfo.eProgram.eInspectionReceiptPO:
						SelbeNo.My.MyProject.Forms.frmInspectionReceiptPO.ShowDialog();
						break;
					case gclsInfo.eProgram.eInspectionReceiptWIP:
						SelbeNo.My.MyProject.Forms.frmInspectionReceiptWIP.ShowDialog();
						break;
					case gclsInfo.eProgram.eDirectRequisitions:
						SelbeNo.My.MyProject.Forms.frmDirectRequisitions.ShowDialog();
						break;
					case gclsInfo.eProgram.eDirectStockTake:
						SelbeNo.My.MyProject.Forms.frmDirectStockTake.ShowDialog();
						break;
					case gclsInfo.eProgram.eDirectCycleCounting:
						SelbeNo.My.MyProject.Forms.frmDirectCycleCounting.ShowDialog();
						break;
					case gclsInfo.eProgram.eStockCodeChange:
						SelbeNo.My.MyProject.Forms.frmStockChange.ShowDialog();
						break;
					case gclsInfo.eProgram.eGITTransferIn:
						SelbeNo.My.MyProject.Forms.frmGITIn.ShowDialog();
						break;

					//Reporting and printing
					case gclsInfo.eProgram.eLabels:
						SelbeNo.My.MyProject.Forms.frmLabels.ShowDialog();
						break;
					case gclsInfo.eProgram.eDocuments:
						SelbeNo.My.MyProject.Forms.frmDocuments.ShowDialog();
						break;

					//License Plates
					case gclsInfo.eProgram.eBulkJobIssues:
						SelbeNo.My.MyProject.Forms.gfrmMain.ShowDialog();
						break;
					case gclsInfo.eProgram.eVerify:
						SelbeNo.My.MyProject.Forms.gfrmMain.ShowDialog();
						break;
					case gclsInfo.eProgram.eLCTVerification:
						SelbeNo.My.MyProject.Forms.gfrmMain.ShowDialog();
						break;

					// The menu opens no form here. It only flags the buttons to be rebuilt.
					case gclsInfo.eProgram.eMenu:
						GlobalInfo.gblReloadButtons = true;
						break;

					case gclsInfo.eProgram.eLPJobReceipt:
						SelbeNo.My.MyProject.Forms.clsFrmLPJobReceipt.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPBinTransfers:
						SelbeNo.My.MyProject.Forms.clsFrmLPBinTransfers.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPJobReceiptByLP:
						SelbeNo.My.MyProject.Forms.clsFrmLPJobReceiptByLP.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPReceiptFromInspection:
						SelbeNo.My.MyProject.Forms.clsFrmLPReceiptFromInspection.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPPOReceiptByLP:
						SelbeNo.My.MyProject.Forms.clsFrmLPPOReceiptByLP.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPJobIssues:
						SelbeNo.My.MyProject.Forms.clsFrmLPJobIssues.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPJobIssuesNegative:
						SelbeNo.My.MyProject.Forms.clsFrmLPJobIssuesNegative.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPWhseTransfers:
						SelbeNo.My.MyProject.Forms.clsFrmLPWhseTransfers.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPAdjustments:
						SelbeNo.My.MyProject.Forms.clsFrmLPAdjustments.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPFinishing:
						SelbeNo.My.MyProject.Forms.clsfrmLPFinishing.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPLabels:
						SelbeNo.My.MyProject.Forms.clsFrmLPLabel.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPAcceptance:
						SelbeNo.My.MyProject.Forms.clsFrmLPAcceptance.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPVerify:
						SelbeNo.My.MyProject.Forms.clsFrmLPVerify.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPSplit:
						SelbeNo.My.MyProject.Forms.clsFrmLPSplit.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPInterCompany:
						SelbeNo.My.MyProject.Forms.clsFrmLPInterCompany.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPBuild:
						SelbeNo.My.MyProject.Forms.clsFrmLPAdd.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPAddPlate:
						SelbeNo.My.MyProject.Forms.clsFrmLPAddPlate.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPHoldOn:
						SelbeNo.My.MyProject.Forms.clsFrmLPHoldOn.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPHoldOff:
						SelbeNo.My.MyProject.Forms.clsFrmLPHoldOff.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPAddStock:
						SelbeNo.My.MyProject.Forms.clsFrmLPAddStock.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPCheck:
						SelbeNo.My.MyProject.Forms.clsFrmLPCheck.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPDelPlate:
						SelbeNo.My.MyProject.Forms.clsFrmLPDelPlate.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPDelStock:
						SelbeNo.My.MyProject.Forms.clsFrmLPDelStock.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPStockTransfer:
						SelbeNo.My.MyProject.Forms.clsFrmLPStockTransfer.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPUpdatePlate:
						SelbeNo.My.MyProject.Forms.clsFrmLPUpdate.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPBuildKit:
						SelbeNo.My.MyProject.Forms.clsFrmLPBuildKit.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPStockTake:
						SelbeNo.My.MyProject.Forms.clsFrmLPStockTake.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPMerge:
						SelbeNo.My.MyProject.Forms.clsFrmLPMerge.ShowDialog();
						break;


					//Sales order transfer
					case gclsInfo.eProgram.eSOTransfers:
						SelbeNo.My.MyProject.Forms.clsFrmSOTransfers.ShowDialog();
						break;
					case gclsInfo.eProgram.eSOAllocations:
						SelbeNo.My.MyProject.Forms.clsFrmSOAllocations.ShowDialog();
						break;
					case gclsInfo.eProgram.eLPStatusChange:
						SelbeNo.My.MyProject.Forms.clsFrmLPStatusChange.ShowDialog();
						break;

				}
			}
			catch (Exception ex)
			{
				// Showing a form modally that is already on screen throws. That case is reported
				// to the user; any other error is held and rethrown.
				if (ex.Message.StartsWith("Form that is already"))
				{
					Window.mBoxError("Can not switch back to a screen which has been switched from");
				}
				else
				{
					TrappedException = ex;
				}

			}

			// The rethrow is made outside the catch so the exception reaches the caller's handler.
			if (TrappedException != null)
			{
				throw TrappedException;
			}
		}

		/// <summary>
		/// Read command line arguements and configure based on arguements
		/// </summary>
		/// <param name="CmdArgs">Command line arguments</param>
		/// <remarks>If invalid parameter passed, uses all defaults</remarks>
		private static void SetCmdOptions(string[] CmdArgs)
		{
			GlobalInfo.gblDefault = gclsInfo.eProgram.eUnknown;
			cmdData = string.Empty;
			cmdTemp = string.Empty;
			for (int num = 0; num <= CmdArgs.Length - 1; num++)
			{
				// The match is a substring test, so any argument containing ScreenReset sets the
				// flag, even one with an '='.
				if (CmdArgs[num].Contains("ScreenReset"))
				{
					GlobalInfo.gblScreenReset = true;
					continue;
				}

				// Only name=value arguments are used. A value containing its own '=' gives more
				// than two parts and is ignored.
				string[] array = CmdArgs[num].Split('=');
				if (array.Length != 2)
				{
					continue;
				}

				// Every '/' is removed from the name and the match ignores case, so "/Data=x" and
				// "data=x" are the same.
				array[0] = array[0].Replace("/", string.Empty).ToLower();
				switch (array[0])
				{
					case "data":
						cmdData = array[1];
						break;
					case "temp":
						cmdTemp = array[1];
						break;
					case "title":
						GlobalInfo.gblTitle = array[1];
						break;
					case "header":
						GlobalInfo.gblHeader = array[1];
						break;
					case "device":
						GlobalInfo.gblDeviceName = array[1];
						break;
				}
			}
		}

		/// <summary>
		/// Show the Velnovia logo when starting a session
		/// </summary>
		/// <remarks></remarks>
		public static void Splash()
		{
			SelbeNo.My.MyProject.Forms.Splash.Show();
			Window.Waiting(false);
		}

		/// <summary>
		/// Close splash screen
		/// </summary>
		/// <remarks></remarks>
		public static void EndSplash()
		{
			if (SelbeNo.My.MyProject.Forms.Splash != null)
			{
				// The form reference is cleared after disposal, so a second call does nothing.
				SelbeNo.My.MyProject.Forms.Splash.Dispose();
				SelbeNo.My.MyProject.Forms.Splash = null;
			}
		}

		/// <summary>
		/// Exit the system
		/// </summary>
		/// <remarks></remarks>
		public static void Exit()
			=> System.Windows.Forms.Application.Exit();

		/// <summary>
		/// Show Velnovia Logo
		/// </summary>
		/// <remarks></remarks>
		public static void ShowSplash()
		{
			// A new splash: under Mono the menu's modal loop disables the start's splash (shown
			// before it), which ShowDialog then refuses.
			SelbeNo.My.MyProject.Forms.Splash = null;
			// In this mode the splash waits for the user to press continue.
			SelbeNo.My.MyProject.Forms.Splash.ContinueButton = true;
			SelbeNo.My.MyProject.Forms.Splash.Hide();
			SelbeNo.My.MyProject.Forms.Splash.ShowDialog();
			SelbeNo.My.MyProject.Forms.Splash.Hide();
			Thread.Sleep(1);
		}

		/// <summary>
		/// Short delay between screen to allow a screen to be redrawn on the PPTs.
		/// </summary>
		/// <param name="milliseconds"></param>
		/// <returns></returns>
		/// <remarks>WM6.0 doesn't seem to respond quick enough if no delay between screen displays.</remarks>
		public static void Sleep_OS(int milliseconds)
			=> Thread.Sleep(milliseconds);

		/// <summary>
		/// Hide the Windows Mobile Taskbar
		/// </summary>
		/// <remarks></remarks>
		public static void DisableTaskbar()
		{
		}

		/// <summary>
		/// Restore the Windows Mobile Taskbar
		/// </summary>
		/// <remarks></remarks>
		public static void EnableTaskbar()
		{
		}

		/// <summary>
		/// Special exception handler for fatal WM Forms errors
		/// </summary>
		/// <remarks></remarks>
		private static void Form1_UIThreadException(object sender, ThreadExceptionEventArgs t)
		{
			try
			{
				ShowThreadExceptionDialog("Windows Forms Error", t.Exception);
			}
			catch
			{
				try
				{
					MessageBox.Show("Fatal Windows Forms Error", "Fatal Windows Forms Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				}
				finally
				{
					// The fallback still runs cleanup and exit even if the message box throws.
					ExitSystem();
					System.Windows.Forms.Application.Exit();
				}
			}

			ExitSystem();
			System.Windows.Forms.Application.Exit();
		}

		/// <summary>
		/// Special exception handle for fatal threads
		/// </summary>
		/// <remarks></remarks>
		public static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				// A non-Exception thrown object fails this cast and falls into the plain message
				// below.
				Exception ex = (Exception)e.ExceptionObject;
				ShowThreadExceptionDialog("Unexpected problem", ex);
			}
			catch (Exception ex2)
			{
				try
				{
					Window.mBoxError("Fatal Non-UI Error", "Fatal Non-UI Error. Could not write the error to the event log. Reason: " + ex2.Message);
				}
				catch
				{
				}
			}
			// The process still goes through cleanup after a non-UI fatal error.
			ExitSystem();
		}

		/// <summary>
		/// Handle a Windows Form error dialog
		/// </summary>
		/// <param name="t">Error</param>
		/// <remarks></remarks>
		private static void ShowThreadExceptionDialog(string title, Exception e)
		{
			try
			{
				string text = "An unexpected problem occurred - \n\n";
				text = text + e.Message.ToString() + "\n\nStack Trace:\n";
				string text2 = text;
				// The dialog shows at most the first two stack lines. num is the line count minus
				// one, capped at 2. The file gets the full trace plus the inner exception message.
				string[] array = e.StackTrace.Split('\n');
				int num = array.GetLength(0) - 1;
				if (num > 2)
				{
					num = 2;
				}
				for (int i = 0; i < num; i++)
				{
					text2 = text2 + array[i] + "\n";
				}

				// Exception.txt in the data folder is overwritten on each error, so it only holds
				// the latest one.
				using (StreamWriter streamWriter = new StreamWriter(DataDir + Convert.ToString("\\Exception.txt")))
				{
					streamWriter.Write(text);
					streamWriter.Write(e.StackTrace);
					if (e.InnerException != null)
					{
						streamWriter.WriteLine();
						streamWriter.Write(e.InnerException.Message);
					}
				}
				// A missing SQL CE native library gets an install message instead of the stack
				// trace.
				if (e.Message.StartsWith("Can't find PInvoke DLL 'sqlceme"))
				{
					Window.mBoxError("SqlCE drivers are not installed on this device. Please install them and try again.", title);
				}
				else
				{
					Window.mBoxError(text2, title);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Read the images from the DLL
		/// </summary>
		/// <remarks></remarks>
		public static void LoadImages()
		{
			GlobalInfo.PieImages = new ImageList();
			int num = 0;
			string name = null;
			try
			{
				// Right(num, 2) turns 100 to 115 into "00" to "15", so the resources are Pie00.bmp
				// to Pie15.bmp.
				for (num = 100; num <= 115; num++)
				{
					name = Window.GetCurrentNamespace() + ".Images.Pie" + GlobalInfo.Right(num.ToString(), 2) + ".bmp";
					// A missing resource stops the loop at that image. The list keeps the images
					// already loaded and one message is shown.
					Bitmap value = new Bitmap(GlobalInfo.myAssembly.GetManifestResourceStream(name));
					GlobalInfo.PieImages.Images.Add(value);
				}
			}
			catch
			{
				Window.mBoxError("Unable to load wait symbol images", "System Initialization");
			}
			GlobalInfo.SignalImages = new ImageList();
			try
			{
				// Signal images run from signal0.bmp to signal5.bmp.
				for (num = 0; num <= 5; num++)
				{
					name = Window.GetCurrentNamespace() + ".Images.signal" + num.ToString() + ".bmp";
					Bitmap value2 = new Bitmap(GlobalInfo.myAssembly.GetManifestResourceStream(name));
					GlobalInfo.SignalImages.Images.Add(value2);
				}
			}
			catch
			{
				Window.mBoxError("Unable to load wireless signal images", "System Initialization");
			}
		}

		/// <summary>
		/// Begin running the application loop
		/// </summary>
		/// <remarks></remarks>
		private static void RunApp()
		{
			try
			{
				// When the run loop ends or throws, cleanup and exit always follow. The inner
				// exception is reported when there is one, because that is usually the real cause.
				System.Windows.Forms.Application.Run(new clsFrmRunLoop());
			}
			catch (Exception ex2)
			{
				if (ex2.InnerException != null)
				{
					ShowThreadExceptionDialog("Unexpected problem", ex2.InnerException);
				}
				else
				{
					ShowThreadExceptionDialog("Unexpected problem", ex2);
				}
			}
			ExitSystem();
			System.Windows.Forms.Application.Exit();
		}
	}
}
