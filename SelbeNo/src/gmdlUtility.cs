/*
 * Static helpers for a client that runs on Windows CE handhelds, desktop Windows or Mono, together
 * with a loader for warehouse data fetched from a remote business system. gmdlUtility wraps SQL
 * Server CE commands, reads device identity and power state, sets the clock, beeps, and writes
 * debug lines. Its results for platform, device ID and IP address are cached in static fields
 * after the first successful call. Platform() must run before ResetIdleTimer can act, and it also
 * picks the branches in SoundBeep and TransformXmlToHtml. gmdlWarehouses sends XML queries through
 * the remote connection on GlobalInfo, parses each reply and fills the GlobalInfo warehouse and
 * transfer tables one record at a time. The transfer list arrives in pages that share static
 * paging state.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Windows.Forms;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

using System.Runtime.InteropServices;
using System.Xml;
using System.ComponentModel;
using System.IO;
using Mono.Data.Sqlite;

using System.Diagnostics;

namespace SelbeNo
{
    /// <summary>
    /// Holds no instance state; every cache lives in private static fields, so its values last for
    /// the life of the process.
    /// </summary>
    static class gmdlUtility
    {

        /// <summary>
        /// Native imports: user32 and kernel32 exist only on desktop Windows, coredll only on
        /// Windows CE, so any of these calls fails on a platform that lacks its library.
        /// </summary>
        [DllImport("user32.dll", SetLastError = false)]
        static extern int GetSystemMetrics(int smIndex);

        const int SPI_GETOEMINFO = 258;
        const int SM_CXSCREEN = 0;
        const int SM_CYSCREEN = 1;
        private static uint SPI_GETPLATFORMTYPE = 257;

        const int MAX_COMPUTERNAME_LENGTH = 31;

        //Kernel Interface Control for error handling on CE
        const int ERROR_NOT_SUPPORTED = 50;
        const int ERROR_INSUFFICIENT_BUFFER = 122;


        private static int METHOD_BUFFERED = 0;
        private static int FILE_ANY_ACCESS = 0;

        private static int FILE_DEVICE_HAL = 0x101;
        /// <summary>
        /// Builds the HAL device-ID control code from its bit fields: (0x101 &lt;&lt; 16) | (0
        /// &lt;&lt; 14) | (21 &lt;&lt; 2) | 0 = 0x01010000 | 0x54 = 0x01010054.
        /// </summary>
        private static int IOCTL_HAL_GET_DEVICEID =
                        (FILE_DEVICE_HAL << 16) |
                        (FILE_ANY_ACCESS << 14) |
                        (21 << 2) |
                        (METHOD_BUFFERED);

        const int GN_CONTEXTMENU = 1000;
        const int SHRG_RETURNCMD = 0x00000001;
        const int SHRG_NOTIFYPARENT = 0x00000002;
        const int SHRG_LONGDELAY = 0x00000008;
        const int SHRG_NOANIMATION = 0x00000010;


        /// <summary>
        /// The coredll entry points below are used only on the CE paths: platform detection, device
        /// ID, OEM string, clock setting and idle-timer reset.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern bool SystemParametersInfo(uint uiAction, uint uiParam, System.Text.StringBuilder pvParam, UInt32 fWinIni);
        [DllImport("coredll.dll")]
        public static extern bool KernelIoControl(Int32 dwIoControlCode, IntPtr lpInBuf, Int32 nInBufSize, byte[] lpOutBuf, Int32 nOutBufSize, ref Int32 lpBytesReturned);
        [DllImport("coredll.dll")]
        private static extern void SystemIdleTimerReset();
        [DllImport("coredll.dll")]
        private static extern bool SetLocalTime(ref SYSTEMTIME time);

        [DllImport("coredll")]
        private static extern UInt32 GetSystemPowerStatusEx(SYSTEM_POWER_STATUS_EX lpSystemPowerStatus, Boolean fUpdate);
        [DllImport("coredll")]
        private static extern UInt32 GetSystemPowerStatusEx2(SYSTEM_POWER_STATUS_EX2 lpSystemPowerStatus, UInt32 dwLen, Boolean fUpdate);
        [DllImport("kernel32", CharSet = CharSet.Ansi, SetLastError = false)]
        static extern int GetComputerNameA([Out] string lpBuffer, ref int nSize);
        [DllImport("user32.dll")]
        public static extern void MessageBeep(int code);

        /// <summary>
        /// Eight 16-bit fields in the order the native SetLocalTime reads them, so the field order
        /// must not change.
        /// </summary>
        private struct SYSTEMTIME
        {
            public Int16 year;
            public Int16 month;
            public Int16 dayOfWeek;
            public Int16 day;
            public Int16 hour;
            public Int16 minute;
            public Int16 second;
            public Int16 milliseconds;
        }

        /// <summary>
        /// Declared as classes rather than structs, so the marshaller passes them to native code by
        /// reference.
        /// </summary>
        public class SYSTEM_POWER_STATUS_EX
        {
            public byte ACLineStatus;
            public byte BatteryFlag;
            public byte BatteryLifePercent;
            public byte Reserved1;
            public UInt32 BatteryLifeTime;
            public UInt32 BatteryFullLifeTime;
            public byte Reserved2;
            public byte BackupBatteryFlag;
            public byte BackupBatteryLifePercent;
            public byte Reserved3;
            public UInt32 BackupBatteryLifeTime;
            public UInt32 BackupBatteryFullLifeTime;
        }

        public class SYSTEM_POWER_STATUS_EX2
        {
            public byte ACLineStatus;
            public byte BatteryFlag;
            public byte BatteryLifePercent;
            public byte Reserved1;
            public UInt32 BatteryLifeTime;
            public UInt32 BatteryFullLifeTime;
            public byte Reserved2;
            public byte BackupBatteryFlag;
            public byte BackupBatteryLifePercent;
            public byte Reserved3;
            public UInt32 BackupBatteryLifeTime;
            public UInt32 BackupBatteryFullLifeTime;
            public UInt32 BatteryVoltage;
            public UInt32 BatteryCurrent;
            public UInt32 BatteryAverageCurrent;
            public UInt32 BatteryAverageInterval;
            public UInt32 BatterymAHourConsumed;
            public UInt32 BatteryTemperature;
            public UInt32 BackupBatteryVoltage;
            public byte BatteryChemistry;
        }


        /// <summary>
        /// Execute something against the database
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static System.Data.SqlServerCe.SqlCeDataReader ExecuteReaderLocked(System.Data.SqlServerCe.SqlCeCommand cmd, string sql)
        {
            // Overwrites the text of the caller's command and runs it, so any parameters already
            // on the command stay attached. The caller owns both the command and the returned
            // reader.
            cmd.CommandText = sql;
            return cmd.ExecuteReader();
        }

        /// <summary>
        /// Same pattern as ExecuteReaderLocked, returning the first column of the first row.
        /// </summary>
        public static object ExecuteScalerLocked(System.Data.SqlServerCe.SqlCeCommand cmd, string sql)
        {
            cmd.CommandText = sql;
            return cmd.ExecuteScalar();
        }

        /// <summary>
        /// Returns the row count the provider reports for the statement.
        /// </summary>
        public static int ExecuteNonQueryLocked(System.Data.SqlServerCe.SqlCeCommand cmd, string sql)
        {
            cmd.CommandText = sql;
            return cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Returns an updatable or scrollable result set according to the options passed, on the
        /// same reused command.
        /// </summary>
        public static System.Data.SqlServerCe.SqlCeResultSet ExecuteResultSetLocked(System.Data.SqlServerCe.SqlCeCommand cmd, string sql, System.Data.SqlServerCe.ResultSetOptions options)
        {
            cmd.CommandText = sql;
            return cmd.ExecuteResultSet(options);
        }

        public static void SetHandheldDate(string NewDate, string NewTime)
        {
            bool Current;
            Current = GlobalInfo.Info.Time;
        }
        /// <summary>
        /// Copies each DateTime part into a SYSTEMTIME and hands it to SetLocalTime, which treats
        /// it as local time.
        /// </summary>
        public static void SetHandheldDate(DateTime DateAndTime)
        {
            try
            {
                SYSTEMTIME stime = new SYSTEMTIME();

                stime.year = (Int16)DateAndTime.Year;
                stime.month = (Int16)DateAndTime.Month;
                // The DayOfWeek enum counts Sunday as 0, the same numbering the native structure
                // uses.
                stime.dayOfWeek = (Int16)DateAndTime.DayOfWeek;
                stime.day = (Int16)DateAndTime.Day;
                stime.hour = (Int16)DateAndTime.Hour;
                stime.minute = (Int16)DateAndTime.Minute;
                stime.second = (Int16)DateAndTime.Second;
                stime.milliseconds = (Int16)DateAndTime.Millisecond;
                // The result of the native call is ignored. Where coredll cannot be loaded the
                // call throws, and the empty catch turns the method into a no-op.
                SetLocalTime(ref stime);
            }

            catch
            {
                ;
            }

        }

        /// <summary>
        /// Screen height for the device
        /// </summary>
        public static int ScreenHeight()
        {
            // Bounds of the primary screen in pixels, including any area taken by taskbars.
            return Screen.PrimaryScreen.Bounds.Height;
        }

        /// <summary>
        /// Screen width for the device
        /// </summary>
        public static int ScreenWidth()
        {
            return Screen.PrimaryScreen.Bounds.Width;

        }

        /// <summary>
        /// Determine SQLite version using mono.sqlite
        /// </summary>
        public static string SQLiteVersion()
        {
            // Any exception reading the version, such as the native SQLite library failing to
            // load, yields an empty string instead.
            try
            {
                return Mono.Data.Sqlite.SqliteConnection.SQLiteVersion;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Determine if a RIGHT-TAP has occurred
        /// </summary>
        public static bool RecognizeGesture(int hWnd, int X, int Y, MouseButtons Button)
        {
            //Recognize right-click as a right tap
            if (Button == MouseButtons.Right)
                return true;

            // Only the mouse button is examined; the window handle and coordinates do not affect
            // the result.
            return false;
        }


        /// <summary>
        /// Return hardware MAC address of the device
        /// </summary>
        public static string DeviceMACAddress
        {
            get
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// Cache for DeviceIPAddress. An empty value means no IPv4 address has been found yet.
        /// </summary>
        private static string static_DeviceIPAddress_ip = string.Empty;

        /// <summary>
        /// Return IP address of the device
        /// </summary>
        public static string DeviceIPAddress
        {
            get
            {
                // Once an address has been cached, DNS is never queried again for the life of the
                // process.
                if (!string.IsNullOrEmpty(static_DeviceIPAddress_ip))
                    return static_DeviceIPAddress_ip;

                IPHostEntry host;
                host = Dns.GetHostEntry(Dns.GetHostName());
                // Every IPv4 entry overwrites the previous one, so the last IPv4 address in the
                // host list is kept. With no IPv4 entry the cache stays empty and the next call
                // resolves the host again.
                foreach (IPAddress ip in host.AddressList)
                {
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        static_DeviceIPAddress_ip = ip.ToString();
                    }
                }
                return static_DeviceIPAddress_ip;
            }
        }

        /// <summary>
        /// Return currently logged-in user name
        /// </summary>
        /// 
        public static string DeviceUserName
        {
            get
            {
                // Fills the global name from DeviceName on first use. After that, whatever is in
                // GlobalInfo.gblDeviceName is returned, even if other code set it.
                if (string.IsNullOrEmpty(GlobalInfo.gblDeviceName))
                    GlobalInfo.gblDeviceName = gmdlUtility.DeviceName;

                return GlobalInfo.gblDeviceName;
            }
        }

        /// <summary>
        /// Starts from the DNS host name and prefers the ClientName environment variable when it is
        /// set. In a remote desktop session that variable names the client machine, while "console"
        /// marks a local session.
        /// </summary>
        public static string DeviceName
        {
            get
            {
                string devicename;

                devicename = Dns.GetHostName();

                string str;
                str = System.Environment.GetEnvironmentVariable("ClientName");
                // The value replaces the host name only if it is non-null, non-empty and not
                // "console" in any letter case.
                if (str != null)
                    if (str.Length > 0)
                        if (str.ToLower() != "console")
                            devicename = str;

                return devicename;

            }
        }

        /// <summary>
        /// Set the transaction on/off
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="on"></param>
        public static bool utilSetTransaction(System.Data.SqlServerCe.SqlCeConnection connection, bool on)
        {
            // Runs BEGIN TRANSACTION or COMMIT as plain SQL on a new command from the connection.
            // Any failure is swallowed and reported only through the false return.
            try
            {
                System.Data.SqlServerCe.SqlCeCommand cmd;
                //Turn transaction ON or OFF
                cmd = connection.CreateCommand();
                if (on)
                    cmd.CommandText = "BEGIN TRANSACTION";
                else
                    cmd.CommandText = "COMMIT";

                cmd.ExecuteNonQuery();
            }

            catch (Exception ex)
            {
                string sErr;
                sErr = "Unexpected Error: " + ex.Message;
                return false;
            }
            return true;
        }


        /// <summary>
        /// Cache for Platform(). UnDetermined means detection has not run yet or has not yet
        /// produced a result.
        /// </summary>
        private static ePlatform lPlatform = ePlatform.UnDetermined;

        public enum ePlatform
        {
            UnDetermined = 0,
            PocketPC,
            WindowsCE,
            Smartphone,
            Win32NT,
            Win32S,
            Win32Windows,
            Android,
            Unknown
        }

        /// <summary>
        /// Return current platform
        /// </summary>
        /// <returns></returns>
        public static ePlatform Platform()
        {

            // Detection runs once. The only exception is CE detection that returns UnDetermined,
            // which is stored and makes the next call try again.
            if (lPlatform != ePlatform.UnDetermined)
                return lPlatform;

            // Any OS family not handled below, such as Unix or macOS under Mono, stays Unknown.
            lPlatform = ePlatform.Unknown;
            switch (System.Environment.OSVersion.Platform)
            {
                case PlatformID.Win32NT:
                    lPlatform = ePlatform.Win32NT;
                    break;
                case PlatformID.Win32S:
                    lPlatform = ePlatform.Win32S;
                    break;
                case PlatformID.Win32Windows:
                    lPlatform = ePlatform.Win32Windows;
                    break;
                case PlatformID.WinCE:
                    // On CE the OS family alone does not tell a Pocket PC from other CE devices,
                    // so the platform-type string decides.
                    lPlatform = gmdlUtility.CheckWinCEPlatform();
                    break;
            }
            return lPlatform;
        }

        /// <summary>
        /// Returns the raw platform-type string. It stays empty until CE detection has run.
        /// </summary>
        public static string WinCEPlatform()
        {
            return (sPlatform);
        }

        static string sPlatform = string.Empty;
        private static ePlatform CheckWinCEPlatform()
        {
            // Asks the CE system for its platform-type string in a 200-character buffer. The
            // result of the call is not checked, so a failed call leaves the buffer empty.
            StringBuilder platformType = new StringBuilder(200);
            SystemParametersInfo(SPI_GETPLATFORMTYPE, 200, platformType, 0);

            sPlatform = platformType.ToString();
            // Compares in lower case. "PocketPC" maps to PocketPC, and the listed device strings
            // map to WindowsCE.
            switch (sPlatform.ToLower())
            {
                case "pocketpc":
                    return ePlatform.PocketPC;
                case "symbol wince":
                    return ePlatform.WindowsCE;
                case "motorola wince":
                    return ePlatform.WindowsCE;
                case "xscale":
                    return ePlatform.WindowsCE;
                case "wince500":
                    return ePlatform.WindowsCE;
                case "ia32":
                    return ePlatform.WindowsCE;
                case "bt-w series":
                    return ePlatform.WindowsCE;

            }
            // A fallback for unlisted devices: "Acme WinCE 6", for example, matches through the
            // "wince" substring and returns WindowsCE.
            if (sPlatform.ToLower().Contains("wince")) 
                return ePlatform.WindowsCE;
            
            // Returned for an unrecognised string, so Platform() does not cache it and retries on
            // the next call.
            return ePlatform.UnDetermined;
        }


        /// <summary>
        /// Cache for GetDeviceID. It is filled only after a successful read.
        /// </summary>
        static string sDeviceId = string.Empty;
        public static string GetDeviceID()
        {
            if (!string.IsNullOrEmpty(sDeviceId))
                return sDeviceId;


            // The buffer starts at 20 bytes, enough for the five 32-bit header fields read below.
            // The first field carries the buffer size in to the native call.
            byte[] outputBuffer = new byte[20];
            Int32 bytesReturned = 0;

            bool otherError = false;
            int outputBufferLen = outputBuffer.Length;

            // Writes the buffer length into bytes 0–3, where the native call expects to find the
            // size.
            BitConverter.GetBytes(outputBufferLen).CopyTo(outputBuffer, 0);

            //Now call the IOCTL
            bytesReturned = 0;
            // Repeats the native call until it succeeds. The only case that loops again is a
            // buffer that is too small; every other failure throws.
            while (otherError == false)
            {

                //If the call succeeds, we catch the returned info
                if (KernelIoControl(IOCTL_HAL_GET_DEVICEID, IntPtr.Zero, 0, outputBuffer, outputBufferLen, ref bytesReturned) == true)
                {
                    otherError = true; //to exit loop
                }
                else //overwrite if others to exit loop
                {
                    // The error code decides whether to give up with an exception or to grow the
                    // buffer and retry.
                    int lastWin32Err = Marshal.GetLastWin32Error();
                    switch (lastWin32Err)
                    {
                        case ERROR_NOT_SUPPORTED:
                            {
                                throw new NotSupportedException("IOCTL_HAL_GET_DEVICEID is not supported on this device",
                                new Win32Exception(lastWin32Err));
                            }
                        case ERROR_INSUFFICIENT_BUFFER:
                            {
                                // On a too-small buffer the native side has written the size it
                                // needs into bytes 0–3. That value is read back before the buffer
                                // is replaced.
                                outputBufferLen = BitConverter.ToInt32(outputBuffer, 0);

                                //Then redim and put correct length
                                //in bytes for second element
                                outputBuffer = new byte[outputBufferLen + 1];
                                // The new buffer is one byte larger than the size it records, and
                                // that recorded size is what the next call reports.
                                BitConverter.GetBytes(outputBufferLen).CopyTo(outputBuffer, 0);

                                break;
                            }
                        default:
                            {
                                throw new Win32Exception(lastWin32Err, "Unexpected error");
                            }

                    }
                }
            }

            //Now extract and return the DeviceID as required:
            int preOffset;
            int presetSize;
            int postOffset;
            int postsetSize;
            // Bytes 4–19 hold four 32-bit values: offset and length of the first ID part, then
            // offset and length of the second, all relative to the buffer start.
            preOffset = BitConverter.ToInt32(outputBuffer, 4);
            presetSize = BitConverter.ToInt32(outputBuffer, 8);

            postOffset = BitConverter.ToInt32(outputBuffer, 12);
            postsetSize = BitConverter.ToInt32(outputBuffer, 16);

            StringBuilder deviceID = new StringBuilder();

            int i = 0;
            // Each byte becomes two upper-case hex digits. For example, preset bytes 0x0A, 0xFF
            // followed by post bytes 0x01 give "0AFF-01".
            for (i = preOffset; i <= preOffset + presetSize - 1; i++)
            {
                deviceID.Append(string.Format("{0:X2}", outputBuffer[i]));
            }

            deviceID.Append("-");

            for (i = postOffset; i <= postOffset + postsetSize - 1; i++)
            {
                deviceID.Append(string.Format("{0:X2}", outputBuffer[i]));
            }


            sDeviceId = deviceID.ToString();
            return sDeviceId;
        }

        /// <summary>
        /// Reads the OEM description string from the CE system into a 200-character buffer. The
        /// call's result is ignored and whatever text the buffer holds is returned.
        /// </summary>
        public static string GetOemInfo()
        {
            StringBuilder platformType = new StringBuilder(200);
            SystemParametersInfo(SPI_GETOEMINFO, 200, platformType, 0);
            return platformType.ToString();
        }

        public static string DeviceBatteryInfo
        {
            get
            {
                string r = string.Empty;
                PowerStatus Power;
                try
                {
                    // Under Mono this property can throw NotImplementedException, which the
                    // handler below turns into an empty result.
                    Power = SystemInformation.PowerStatus;
                }
                catch (NotImplementedException)
                {
                    // Mono's X11 driver reads no power status: no battery to report.
                    return r;
                }

                // BatteryLifePercent is a fraction from 0 to 1, so 0.5 becomes "50%".
                r = (Power.BatteryLifePercent * 100).ToString() + "%";
                // BatteryLifeRemaining is in seconds and is -1 when unknown, so the time is added
                // only when it is positive, for example "50% / 3600 secs".
                if (Power.BatteryLifeRemaining > 0)
                    r = r + " / " + Power.BatteryLifeRemaining.ToString() + " secs";

                return r;
            }
        }
        public static string DeviceBackupBatteryInfo
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads the cached platform field rather than calling Platform(), so it does nothing until
        /// Platform() has run once. The native reset is called only on CE major version 5 or later.
        /// </summary>
        public static void ResetIdleTimer()
        {
            //Backlight never dims or turns off on CE platform when program is running:
            if (gmdlUtility.lPlatform == ePlatform.WindowsCE || gmdlUtility.lPlatform == ePlatform.PocketPC)
                if (Environment.OSVersion.Version.Major >= 5)
                    SystemIdleTimerReset();
        }
        public static void SoundBeep()
        {
            // -1 is passed to MessageBeep as the sound code, which Win32 treats as the simple
            // speaker beep.
            SoundBeep(-1);
        }
        public const int BEEP_OK = 0;
        public const int BEEP_ERROR = 0x00000010; // MB_ICONHAND
        public const int BEEP_QUESTION = 0x00000020; // MB_ICONQUESTION
        public const int BEEP_WARNING = 0x00000030; // MB_ICONEXCLAMATION
        public const int BEEP_INFORMATION = 0x00000040; // MB_ICONASTERISK

        /// <summary>
        /// The code only matters on Win32NT; on every other platform each value plays the same
        /// managed beep.
        /// </summary>
        public static void SoundBeep(int Beep)
        {
            // MessageBeep is Windows' own (user32); elsewhere, as under Mono, the managed beep.
            if (Platform() == ePlatform.Win32NT) MessageBeep(Beep);
            else System.Media.SystemSounds.Beep.Play();
        }

        /// <summary>
        /// Returns the fragment part of a URI
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static string FindUriFragment(Uri uri)
        {
            string querystring;

            // A null URI gives an empty string, not an exception.
            if (uri == null)
                return string.Empty;

            // A fragment the Uri class has already split off is returned with its leading "#".
            if (!(string.IsNullOrEmpty(uri.Fragment)))
                return uri.Fragment;

            querystring = uri.ToString();

            int iFragmentDelim;
            iFragmentDelim = querystring.IndexOf("%23");
            if (iFragmentDelim > -1)
            {
                return "#" + querystring.Substring(iFragmentDelim + 3);
            }

            return string.Empty;

        }
        /// <summary>
        /// Passes an empty stylesheet name, so the name is read from the XML file itself.
        /// </summary>
        public static string TransformXmlToHtml(string xmlFile)
        {
            return TransformXmlToHtml(xmlFile, string.Empty);
        }
        public static string TransformXmlToHtml(string xmlFile, string xsl)
        {
            // A null or empty path shows an error box and is returned unchanged.
            if (string.IsNullOrEmpty(xmlFile))
            {
                Window.mBoxError("Invalid file passed to Transform XML procedure");
                return xmlFile;
            }

            string strTransformedHtml;
            string strXmlHtml = xmlFile;

            // The transform runs only on CE or Pocket PC, or when GlobalInfo.Info.Query is set. In
            // every other case the XML path is returned unchanged.
            if (Platform() == ePlatform.WindowsCE || Platform() == ePlatform.PocketPC || GlobalInfo.Info.Query)
            {
                // With no stylesheet given, the name is the 6 characters at position 45 of the
                // file's second line. The first line is read and discarded.
                if (string.IsNullOrEmpty(xsl))
                {
                    try
                    {
                        using (StreamReader tr = new StreamReader(xmlFile, true))
                        {
                            string empty;
                            empty = tr.ReadLine();
                            xsl = tr.ReadLine().Substring(45, 6);
                            tr.Close();
                        }
                    }
                    catch
                    {
                        // Any failure while reading the name gives up and returns the XML path
                        // unchanged. That includes a missing file, fewer than two lines, or a
                        // second line shorter than 51 characters.
                        return xmlFile;
                    }
                }

                strTransformedHtml = string.Empty;
                using (StreamReader tr = new StreamReader(xmlFile, true))
                {
                    // The whole XML text is posted to the remote connection with the stylesheet
                    // name in a Parameters element, and the reply is taken as HTML. Exceptions
                    // from here on are not caught.
                    strTransformedHtml = (GlobalInfo.SYSPRO.Post("EDITSF", "<Parameters><XSL>" + xsl + "</XSL></Parameters>", tr.ReadToEnd()));
                    tr.Close();
                }

                //Save HTML to File
                strXmlHtml = Path.GetDirectoryName(xmlFile);
                strXmlHtml = strXmlHtml + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(xmlFile) + ".html";
                using (StreamWriter sw = new StreamWriter(strXmlHtml, false))
                {
                    sw.Write(strTransformedHtml);
                    sw.Close();
                }
            }

            // Returns the HTML path when the transform ran, or the original XML path when it was
            // skipped.
            return strXmlHtml;
        }

        /// <summary>
        /// Hides the shared progress message and returns false, whatever the exception is.
        /// </summary>
        public static bool HandleFileAccessError(System.Exception ex)
        {
            string sString;

            GlobalInfo.gblMessage.HideMessage();
            sString = ex.Message;

            return false;
        }

        public static void WriteLog(Exception ex, string label)
        {
        }
        public static void WriteLog(string Message)
        {

        }

        public static void WriteDebug(string Area, params string[] Information)
        {

            string DebugInfo;

            // Builds one tab-separated line: timestamp, area, then each information string in
            // order. It is built before the debug flag is checked.
            DebugInfo = DateTime.Now.ToString() + "\t" + Area;
            for (int y = 0; y <= Information.GetUpperBound(0); y++)
                DebugInfo = DebugInfo + "\t" + Information[y];

            // Nothing is written unless the global debug flag is set.
            if (GlobalInfo.gblDebug == false)
                return;

            try
            {
                // DataDir is joined to "debug.txt" without a separator, so it must already end
                // with one. Each call appends a line, and any I/O error is ignored.
                using (StreamWriter sw = File.AppendText(gmdlMain.DataDir + "debug.txt"))
                {
                    sw.WriteLine(DebugInfo);
                }
            }
            catch (Exception)
            {
            }

        }

    }

    /// <summary>
    /// Downloads warehouse codes and warehouse transfer rules from the remote system into the
    /// GlobalInfo lookup tables.
    /// </summary>
    public static class gmdlWarehouses
    {
        /// <summary>
        /// Paging state shared by UpdateTransferList, RetrieveWTL and ImportWTL. Because it is
        /// static, one transfer update must finish before another starts.
        /// </summary>
        static int LoopCount;
        static string StartAfter;
        static int MaxRowsToReturn = 1000;
        static bool AtEnd;
        static string ErrMsg;
        static string XMLReturn;
        
        /// <summary>
        /// Runs the warehouse list first and then the transfer list. Warehouses are marked updated
        /// only if both succeed, and a failed list load skips the transfer load.
        /// </summary>
        public static bool UpdateWarehouses()
        {
            if (!gmdlWarehouses.UpdateWarehouseList())
                return false;

            if (!gmdlWarehouses.UpdateTransferList())
                return false;

            GlobalInfo.Info.Updated("Warehouses");
            return true;
        }


        public static bool UpdateWarehouseList()
        {
            System.Xml.XmlDocument XmlDoc;
            string Err, sReturn;
            XmlNode oNode;

            //Setup query
            GlobalInfo.gblMessage.ShowMessage("Requesting Warehouses");
            // The company is set on the connection before every query, so each query runs against
            // the current company.
            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;

            gclsXML qryData = new gclsXML();
            qryData.Start();
            qryData.AddHandheld();
            qryData.Close();

            // The EDIQWL reply arrives as one XML string. An empty reply counts as a communication
            // failure.
            sReturn = GlobalInfo.SYSPRO.Query("EDIQWL", qryData.XMLString);

            if (string.IsNullOrEmpty(sReturn))
            {
                Window.mBoxCommError("Error Retrieving Warehouses");
                return false;
            }

            GlobalInfo.gblMessage.ShowMessage("Importing Warehouses");

            XmlDoc = new XmlDocument();
            // A null resolver stops the document from fetching any external DTD or entity while
            // parsing the reply.
            XmlDoc.XmlResolver = null;
            try
            {
                XmlDoc.Load(new StringReader(sReturn));
            }
            catch (Exception ex)
            {
                GlobalInfo.gblMessage.HideMessage();
                Window.mBoxError("Error Retrieving Warehouses" + GlobalInfo.CrLf + ex.Message);
                return false;
            }

            // The error stays set unless a WarehouseListQuery root element is found, so a
            // well-formed but unexpected reply is still reported as invalid.
            Err = "Invalid Information Returned";
            oNode = null;
            if (!(XmlDoc == null))
            {
                foreach (XmlNode oNode_loopVariable in XmlDoc.ChildNodes)
                {
                    oNode = oNode_loopVariable;
                    if (oNode.Name == "WarehouseListQuery")
                    {
                        XmlElement oWarehouseHandheld = null;
                        Err = string.Empty;

                        // The table is cleared only after the expected root is found, so a reply
                        // that fails earlier leaves the existing warehouses in place.
                        GlobalInfo.WhseLookup.ClearTable();

                        foreach (XmlNode oWarehouseHandheld_loopVariable in oNode.ChildNodes)
                        {
                            // Each child is cast directly to an element, so the reply must contain
                            // only element children here. Only those named Warehouse are imported.
                            oWarehouseHandheld = (XmlElement)oWarehouseHandheld_loopVariable;
                            if (!(oWarehouseHandheld == null))
                            {
                                //Process Query Handheld
                                if (oWarehouseHandheld.Name == "Warehouse")
                                    AddOneCode(oWarehouseHandheld);
                            }
                        }
                    }

                }
            }

            GlobalInfo.gblMessage.HideMessage();

            // The progress message is hidden before any error box, so the two are never shown
            // together.
            if (!string.IsNullOrEmpty(Err))
            {
                Window.mBoxError(Err);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills the current warehouse record from one Warehouse element and appends it. Clear must
        /// come first, and Add must come last.
        /// </summary>
        private static void AddOneCode(XmlNode Code)
        {
            // Resets the shared record so no value carries over from the previous warehouse.
            // Fields missing from the element keep whatever Clear leaves.
            GlobalInfo.WhseLookup.Clear();
            XmlElement oNode;

            foreach (XmlNode oNode_loopVariable in Code)
            {
                oNode = (XmlElement)oNode_loopVariable;

                switch (oNode.Name)
                {
                    case "WarehouseCode":
                        GlobalInfo.WhseLookup.Warehouse = oNode.InnerText;
                        break;
                    case "Description":
                        GlobalInfo.WhseLookup.Description = oNode.InnerText;
                        break;
                    case "Bins":
                        GlobalInfo.WhseLookup.Bins = GlobalInfo.Info.CheckYes(oNode.InnerText);
                        break;
                    case "WhForComp":
                        GlobalInfo.WhseLookup.CompWhse = oNode.InnerText;
                        break;
                    case "Route":
                        GlobalInfo.WhseLookup.Route = oNode.InnerText;
                        break;
                    case "FIFO":
                        GlobalInfo.WhseLookup.FIFO = GlobalInfo.Info.CheckYes(oNode.InnerText);
                        break;
                }
            }

            // Appends the record built from this element as a new row.
            GlobalInfo.WhseLookup.Add();
        }

        /// <summary>
        /// Pages through the transfer list, at most 1000 rows per request, until the reply marks
        /// the end or a step fails.
        /// </summary>
        public static bool UpdateTransferList()
        {
            LoopCount = 0;
            StartAfter = string.Empty;
            AtEnd = false;

            // Keeps the connection open across all page requests, and it is released once the loop
            // ends.
            GlobalInfo.SYSPRO.StayConnected = true;
            // The table is cleared once, before the first page. Each later page only adds rows.
            GlobalInfo.WhseTransfers.ClearTable();

            while (!AtEnd)
            {
                // Resets the idle timer for each page, so a long download does not let the device
                // dim or sleep.
                gmdlUtility.ResetIdleTimer();
                // A failed request stops paging and leaves its message in ErrMsg for the report
                // below.
                if (!gmdlWarehouses.RetrieveWTL())
                    AtEnd = true;
                else
                {
                    try
                    {
                        // An exception ends the loop as well, because ImportWTL sets AtEnd to true
                        // before it can throw. The message is shown and kept in ErrMsg.
                        if (!gmdlWarehouses.ImportWTL())
                            AtEnd = true;
                    }
                    catch (Exception ex)
                    {

                        Window.mBox(ex.Message);
                        ErrMsg = ex.Message;
                    }
                }
            }

            GlobalInfo.gblMessage.HideMessage();
            GlobalInfo.SYSPRO.StayConnected = false;

            // Every page step writes ErrMsg, so a non-empty value means the last step failed. In
            // that case false is returned after the error box.
            if (!string.IsNullOrEmpty(ErrMsg))
            {
                Window.mBoxError(ErrMsg, "Error retrieving warehouse transfer list");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requests one page of transfers starting after the key saved by the previous page. The
        /// first request sends an empty key.
        /// </summary>
        public static bool RetrieveWTL()
        {
            // The progress count is the number of rows requested so far: 0 on the first page, 1000
            // on the second, 2000 on the third.
            GlobalInfo.gblMessage.ShowMessage("Requesting Warehouse Transfers", LoopCount * MaxRowsToReturn);
            LoopCount++;
            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;

            gclsXML qryData = new gclsXML();
            qryData.Start();
            qryData.AddHandheld();
            qryData.AddTag("StartAfter", StartAfter);
            qryData.AddTag("MaxRowsToReturn", MaxRowsToReturn);
            qryData.Close();

            // The reply is kept in XMLReturn for ImportWTL. An empty reply stores the connection's
            // error text in ErrMsg.
            XMLReturn = GlobalInfo.SYSPRO.Query("EDIQWT", qryData.XMLString);

            if (string.IsNullOrEmpty(XMLReturn))
            {
                ErrMsg = "Error retrieving Warehouse Transfers" + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Parses the page saved by RetrieveWTL, adds its transfers and updates StartAfter and
        /// AtEnd for the next request.
        /// </summary>
        private static bool ImportWTL()
        {
            // Assumes the last page unless the reply explicitly says otherwise, so a reply without
            // an AtEnd element ends paging.
            AtEnd = true;
            GlobalInfo.gblMessage.ShowMessage("Importing Warehouse Transfers");

            XmlDocument XmlDoc;
            XmlDoc = new XmlDocument();
            XmlDoc.XmlResolver = null;
            try
            {
                XmlDoc.Load(new StringReader(XMLReturn));
            }
            catch (Exception ex)
            {
                ErrMsg = "Error Retrieving Warehouse Transfers" + GlobalInfo.CrLf + ex.Message;
                return false;
            }

            // Stays set unless the expected root element is found. In that case the method still
            // returns true, but AtEnd is true, so the loop stops and the error is reported.
            ErrMsg = "Invalid Information Returned";
            XmlNode oNode;
            oNode = null;

            foreach (XmlNode oNode_loopVariable in XmlDoc.ChildNodes)
            {
                oNode = oNode_loopVariable;
                // Example: a page with LastKey "K1000" and AtEnd "No" makes the next request start
                // after "K1000". AtEnd "Yes", or any other text, ends paging.
                if (oNode.Name == "WarehouseTransferQuery")
                {
                    XmlElement oWarehouseHandheld = null;
                    ErrMsg = string.Empty;

                    foreach (XmlNode oWarehouseHandheld_loopVariable in oNode.ChildNodes)
                    {
                        oWarehouseHandheld = (XmlElement)oWarehouseHandheld_loopVariable;

                        switch (oWarehouseHandheld.Name)
                        {
                            case "Transfer":
                                AddOneTransfer(oWarehouseHandheld);
                                break;
                            case "LastKey":
                                StartAfter = oWarehouseHandheld.InnerText.Trim();
                                break;
                            case "AtEnd":
                                AtEnd = oWarehouseHandheld.InnerText == "Yes";
                                break;
                        }
                    }
                }
            }

            // An empty key, which is always the case when no LastKey has ever arrived, also ends
            // paging, so the loop cannot repeat the first page indefinitely.
            if (string.IsNullOrEmpty(StartAfter))
                AtEnd = true;   ///To avoid loop in case something goes wrong

            return true;
        }

        /// <summary>
        /// Fills the current transfer record from one Transfer element and appends it, following
        /// the same clear, set, add order as AddOneCode.
        /// </summary>
        private static void AddOneTransfer(XmlNode Code)
        {
            GlobalInfo.WhseTransfers.Clear();
            XmlElement oNode;

            foreach (XmlNode oNode_loopVariable in Code)
            {
                oNode = (XmlElement)oNode_loopVariable;

                switch (oNode.Name)
                {
                    case "Warehouse1":
                        GlobalInfo.WhseTransfers.Warehouse1 = oNode.InnerText;
                        break;
                    case "Warehouse2":
                        GlobalInfo.WhseTransfers.Warehouse2 = oNode.InnerText;
                        break;
                    case "OneToTwo":
                        // Yes/no fields go through CheckYes, and message fields are copied as raw
                        // text.
                        GlobalInfo.WhseTransfers.OneToTwo = GlobalInfo.Info.CheckYes(oNode.InnerText);
                        break;
                    case "TwoToOne":
                        GlobalInfo.WhseTransfers.TwoToOne = GlobalInfo.Info.CheckYes(oNode.InnerText);
                        break;
                    case "ExpenseOneToTwo":
                        // The expense fields are converted by the transfer table's own
                        // SetExpenseFlag rather than CheckYes.
                        GlobalInfo.WhseTransfers.ExpenseOneToTwo = GlobalInfo.WhseTransfers.SetExpenseFlag(oNode.InnerText);
                        break;
                    case "ExpenseTwoToOne":
                        GlobalInfo.WhseTransfers.ExpenseTwoToOne = GlobalInfo.WhseTransfers.SetExpenseFlag(oNode.InnerText);
                        break;
                    case "ImmediateOneToTwo":
                        GlobalInfo.WhseTransfers.ImmediateOneToTwo = GlobalInfo.Info.CheckYes(oNode.InnerText);
                        break;
                    case "ImmediateTwoToOne":
                        GlobalInfo.WhseTransfers.ImmediateTwoToOne = GlobalInfo.Info.CheckYes(oNode.InnerText);
                        break;
                    case "OutOneToTwo":
                        GlobalInfo.WhseTransfers.OutOneToTwo = GlobalInfo.Info.CheckYes(oNode.InnerText);
                        break;
                    case "OutTwoToOne":
                        GlobalInfo.WhseTransfers.OutTwoToOne = GlobalInfo.Info.CheckYes(oNode.InnerText);
                        break;
                    case "MsgOneToTwo":
                        GlobalInfo.WhseTransfers.MessageOneToTwo = oNode.InnerText;
                        break;
                    case "MsgTwoToOne":
                        GlobalInfo.WhseTransfers.MessageTwoToOne = oNode.InnerText;
                        break;
                }
            }

            // Appends the record built from this element as a new transfer row.
            GlobalInfo.WhseTransfers.Add();
        }
    }
}
