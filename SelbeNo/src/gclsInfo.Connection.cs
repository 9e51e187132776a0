using System;
using System.Globalization;

namespace SelbeNo
{
    /// <summary>
    /// The server connection: its address and log-on, the client object (GlobalInfo.SYSPRO) made
    /// from them, and the values the server keeps about this handheld.
    /// </summary>
    public partial class gclsInfo
    {
        private string lclWebServices;
        private string lclOperatorCode;
        private string lclOperatorPassword;
        private string lclCompany;
        private string lclCompanyName;
        private string lclCompanyPassword;
        private bool lclEmbeddedLicense;
        private bool lclVelnoviaWCF;
        private decimal lclSYSPROVersion;
        private int lclSignal;
        private int lclTimeOffset;
        private bool lclTracking;
        private bool lclTime;
        private string lclStation;
        private string lclDeviceName;
        private string lclDeviceComment;
        private string lclForceUpdateDate;
        private string lclForceUpdateTime;
        private bool lclQuery;

        private void ReadConnection()
        {
            lclWebServices = FindInfoString("WebServices");
            lclOperatorCode = FindInfoString("Operator");
            lclOperatorPassword = HexToAscii(FindInfoString("OperatorPassword"));
            lclCompany = FindInfoString("Company");
            lclCompanyName = FindInfoString("CompanyName");
            lclCompanyPassword = HexToAscii(FindInfoString("CompanyPassword"));
            lclEmbeddedLicense = FindInfoBoolean("EmbeddedLicense", string.Empty, eProgram.eUnknown, false);
            lclVelnoviaWCF = FindInfoBoolean("VelnoviaWCF", string.Empty, eProgram.eUnknown, false);
            decimal.TryParse(FindInfoString("Version"), NumberStyles.Number, CultureInfo.InvariantCulture, out lclSYSPROVersion);
            lclSignal = FindInfoInteger("Signal", string.Empty, eProgram.eUnknown, 0);
            lclTimeOffset = FindInfoInteger("TimeOffset", string.Empty, eProgram.eUnknown, 0);
            lclTracking = IsYes("Tracking");
            lclTime = IsYes("Time");
            lclStation = FindInfoString("Station");
            lclDeviceName = FindInfoString("DeviceName");
            lclDeviceComment = FindInfoString("DeviceComment");
            lclForceUpdateDate = FindInfoString("ForceUpdateDate");
            lclForceUpdateTime = FindInfoString("ForceUpdateTime");
            lclQuery = IsYes("Query");
        }

        /// <summary>
        /// The address of the server's services, e.g. "http://host:port/path/".
        /// </summary>
        public string WebServices
        {
            get { return lclWebServices; }
            set
            {
                lclWebServices = value;
                SaveInfo("WebServices", value, true);
            }
        }

        public string OperatorCode
        {
            get { return lclOperatorCode; }
            set
            {
                lclOperatorCode = value;
                SaveInfo("Operator", value, true);
            }
        }

        /// <summary>
        /// The operator's password; the store keeps it as hexadecimal character codes, the form
        /// the server sends it in.
        /// </summary>
        public string OperatorPassword
        {
            get { return lclOperatorPassword; }
            set
            {
                lclOperatorPassword = value;
                SaveInfo("OperatorPassword", AsciiToHex(value), true);
            }
        }

        /// <summary>
        /// Saves a password typed on the connection screen in its stored form.
        /// </summary>
        public void EncryptOperatorPassword(string Password)
        {
            OperatorPassword = Password;
        }

        public string Company
        {
            get { return lclCompany; }
            set
            {
                lclCompany = value;
                SaveInfo("Company", value, true);
            }
        }

        public string CompanyName
        {
            get { return lclCompanyName; }
            set
            {
                lclCompanyName = value;
                SaveInfo("CompanyName", value);
            }
        }

        public string CompanyPassword
        {
            get { return lclCompanyPassword; }
            set
            {
                lclCompanyPassword = value;
                SaveInfo("CompanyPassword", AsciiToHex(value), true);
            }
        }

        public void EncryptCompanyPassword(string Password)
        {
            CompanyPassword = Password;
        }

        /// <summary>
        /// Whether the server is used through the embedded licence (the log-on names the product).
        /// </summary>
        public bool EmbeddedLicense
        {
            get { return lclEmbeddedLicense; }
            set
            {
                lclEmbeddedLicense = value;
                SaveInfo("EmbeddedLicense", string.Empty, eProgram.eUnknown, true, value, 0, value ? "Yes" : "No");
            }
        }

        /// <summary>
        /// Whether the server is reached through its WCF service rather than the web services.
        /// </summary>
        public bool VelnoviaWCF
        {
            get { return lclVelnoviaWCF; }
            set
            {
                lclVelnoviaWCF = value;
                SaveInfo("VelnoviaWCF", string.Empty, eProgram.eUnknown, true, value, 0, value ? "Yes" : "No");
            }
        }

        /// <summary>
        /// The ERP's version, e.g. 7.0 (0 before the first settings update).
        /// </summary>
        public decimal SYSPROVersion
        {
            get { return lclSYSPROVersion; }
            set
            {
                lclSYSPROVersion = value;
                SaveInfo("Version", value.ToString(CultureInfo.InvariantCulture));
            }
        }

        public int Signal
        {
            get { return lclSignal; }
            set
            {
                lclSignal = value;
                SaveInfo("Signal", value);
            }
        }

        public int TimeOffset
        {
            get { return lclTimeOffset; }
            set
            {
                lclTimeOffset = value;
                SaveInfo("TimeOffset", value);
            }
        }

        public bool Tracking
        {
            get { return lclTracking; }
            set
            {
                lclTracking = value;
                SaveInfo("Tracking", eProgram.eUnknown, value);
            }
        }

        /// <summary>
        /// Whether the handheld's clock is set from the server's.
        /// </summary>
        public bool Time
        {
            get { return lclTime; }
            set
            {
                lclTime = value;
                SaveInfo("Time", eProgram.eUnknown, value);
            }
        }

        public string Station
        {
            get { return lclStation; }
            set
            {
                lclStation = value;
                SaveInfo("Station", value);
            }
        }

        public string DeviceName
        {
            get { return lclDeviceName; }
            set
            {
                lclDeviceName = value;
                SaveInfo("DeviceName", value, true);
            }
        }

        public string DeviceComment
        {
            get { return lclDeviceComment; }
            set
            {
                lclDeviceComment = value;
                SaveInfo("DeviceComment", value, true);
            }
        }

        /// <summary>
        /// The date (yyyyMMdd) from which the server wants the settings fetched again.
        /// </summary>
        public string ForceUpdateDate
        {
            get { return lclForceUpdateDate; }
            set
            {
                lclForceUpdateDate = value;
                SaveInfo("ForceUpdateDate", value);
            }
        }

        public string ForceUpdateTime
        {
            get { return lclForceUpdateTime; }
            set
            {
                lclForceUpdateTime = value;
                SaveInfo("ForceUpdateTime", value);
            }
        }

        /// <summary>
        /// Whether queries are run on the server.
        /// </summary>
        public bool Query
        {
            get { return lclQuery; }
            set
            {
                lclQuery = value;
                SaveInfo("Query", eProgram.eUnknown, value);
            }
        }

        /// <summary>
        /// Whether the handheld works on the network; only a "No" turns it off.
        /// </summary>
        public bool Network
        {
            get { return IsNotNo("Network"); }
        }

        /// <summary>
        /// Makes the server client from the saved connection.
        /// </summary>
        public void InitializeSyspro()
        {
            CheckSYSPRO(VelnoviaWCF);
        }

        /// <summary>
        /// Makes sure GlobalInfo.SYSPRO is the client asked for (the demo replay in demo mode,
        /// else the WCF or the web-services client), then loads the saved connection into it.
        /// </summary>
        public void CheckSYSPRO(bool WCF)
        {
            if (GlobalInfo.gblDemo == GlobalInfo.Demo.Yes)
            {
                if (!(GlobalInfo.SYSPRO is clsSysproDemo))
                    GlobalInfo.SYSPRO = new clsSysproDemo();
            }
            else if (WCF)
            {
                if (!(GlobalInfo.SYSPRO is clsSysproWCF))
                    GlobalInfo.SYSPRO = new clsSysproWCF();
            }
            else if (!(GlobalInfo.SYSPRO is clsSysproWeb))
            {
                GlobalInfo.SYSPRO = new clsSysproWeb();
            }

            string server = WebServices ?? string.Empty;
            if (server.Length > 0 && !server.EndsWith("/"))
                server = server + "/";
            GlobalInfo.SYSPRO.Server = server;
            GlobalInfo.SYSPRO.OperatorCode = OperatorCode;
            GlobalInfo.SYSPRO.OperatorPassword = OperatorPassword;
            GlobalInfo.SYSPRO.CompanyID = Company;
            GlobalInfo.SYSPRO.CompanyPassword = CompanyPassword;
            GlobalInfo.SYSPRO.Embedded = EmbeddedLicense;
            GlobalInfo.SYSPRO.Signal = Signal;
            GlobalInfo.SYSPRO.Tracking = Tracking;
            CheckForEmployeeOperator();
        }

        /// <summary>
        /// Makes the server client when there is none yet; false when it can't be made.
        /// </summary>
        public bool CheckRFSetup()
        {
            if (GlobalInfo.SYSPRO == null)
                InitializeSyspro();
            return GlobalInfo.SYSPRO != null;
        }

        /// <summary>
        /// An FTP client for the server named in the settings (FtpServer, FtpPort, FtpUser,
        /// FtpPassword); the caller connects it.
        /// </summary>
        public FluentFTP.FtpClient ftpClient()
        {
            return new FluentFTP.FtpClient(FindInfoString("FtpServer"), FindInfoString("FtpUser"), FindInfoString("FtpPassword"), FindIfExists("FtpPort", eProgram.eUnknown, 0));
        }
    }
}
