/*
 * Runs business-object requests against a remote system and leaves the transport to subclasses
 * through the abstract Do* methods. Query, Post, QueuedPost and Add clear the error state, then
 * call CheckLogon, which checks the network, logs on if needed and runs a periodic registration
 * check. They then call the Do* method, save the response for demo setup and optionally record
 * history. CheckLogoff ends the call and closes a session only if that call opened it. The fields
 * sBO and sXML hold the current request; tracking can rewrite them. The error fields are shared by
 * every call and by ProcessError.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.Xml;
using System.Threading;

using SelbeNo.Utility;

namespace SelbeNo
	{
    /// <summary>
    /// Query and Post run their Do* call on a worker thread while this thread pumps Windows Forms
    /// messages. Add, Build, Update, QueuedPost and Fetch run on the calling thread.
    /// </summary>
    public abstract class clsSysproBase
        {
        protected string sServer = string.Empty;
        protected string sOperator = string.Empty;
        protected string sOperatorPassword = string.Empty;
        protected string sCompanyID = string.Empty;
        protected string sCompanyPassword = string.Empty;

        protected string sErrorType = string.Empty;
        protected string sErrorLong = string.Empty;
        protected string sErrorString = string.Empty;
        protected string sErrorStringRegCheck = string.Empty;
        protected string sUserID = string.Empty;
        protected string sLoginDetails = string.Empty;

        /// <summary>
        /// When set, CheckLogoff never logs off, and LogonXMLIn adds a product element.
        /// </summary>
        protected bool bEmbedded;
        protected bool bWCF;
        protected bool bBuildToPost;

        protected Language eLanguage;
        protected LogDetail elogDetail;
        protected Instance eInstance;
        protected bool bErrorSevere;

        protected bool bLogon;
        protected bool bAutoLogon;
        protected bool bStayConnected;
        protected bool bSkipLogoff;
        protected string sQueryResult;
        protected string sPostResult;
        protected string sBuildResult;
        protected string sUpdateResult;
        protected string sAddResult;
        /// <summary>
        /// bInProcess is true only between the logon check and the end of a Query, Post, QueuedPost
        /// or Add call.
        /// </summary>
        protected bool bInProcess;
        protected bool bErrProcess;
        protected bool bUserIDErr;
        protected bool bRetry;
        protected int iSignal;
        protected bool bTracking;

        /// <summary>
        /// iRegCheck counts down once per RegistrationCheck call, and a server round trip happens
        /// only when it reaches zero or below. iRegRecheck (20) is the value it is reset to after a
        /// successful check.
        /// </summary>
        protected bool bRegistrationCheck = true;
        protected int iRegRecheck = 20;
        protected int iRegCheck;

        protected bool bProduction = true;
        public bool ValidRegistration = true;

        protected string sBO;
        protected string sXML;
        protected string sGUID;

        protected string TraceID = string.Empty;
        protected bool TraceIDReset;

        public abstract bool Logon();
        public abstract void Logoff();
        public abstract string DoQuery(string BO, string XMLIn);
        public abstract string DoQueryRegCheck(string BO, string XMLIn);
        public abstract string DoPost(string BO, string XMLParameters, string XMLIn);
        public abstract string DoQueuedPost(string BO, string XMLParameters, string XMLIn);
        public abstract string DoQueuedCheck(string QueueID);
        public abstract string DoFetch(string XMLIn);
        public abstract string DoBuild(string BO, string XMLParameters);
        public abstract string DoUpdate(string BO, string XMLParameters, string XMLIn);
        public abstract string DoAdd(string BO, string XMLParameters, string XMLIn);

        public abstract string Server { get; set; }

        /// <summary>
        /// True once a non-empty server name has been stored.
        /// </summary>
        public virtual bool ServerSet
            {
            get { return !string.IsNullOrEmpty(sServer); }
            }

        /// <summary>
        /// Weight, Scale, ClearScale and CheckTrigger only return zero or empty here; a subclass
        /// can override them.
        /// </summary>
        public virtual decimal Weight(string ScaleCode)
            {
            return 0m;
            }

        public virtual int Scale(string ScaleCode)
            {
            return Scale(ScaleCode, 0);
            }

        public virtual int Scale(string ScaleCode, decimal Weight)
            {
            return 0;
            }

        public virtual void ClearScale(string ScaleCode)
            {

            }
        public virtual string CheckTrigger(string TriggerCode)
            {
            return string.Empty;
            }

        public bool Production
            {
            get { return bProduction; }
            }

        public string UserID
            {
            get { return sUserID; }
            }

        public bool Embedded
            {
            set { bEmbedded = value; }
            }

        public bool VelnoviaWCF
            {
            get { return bWCF; }
            set { bWCF = value; }
            }

        /// <summary>
        /// Changing the operator, either password or the company ends the current session, so the
        /// next request logs on again with the new values.
        /// </summary>
        public string OperatorCode
            {
            get { return sOperator; }
            set
                {
                sOperator = value;
                Logoff();
                }
            }

        public string OperatorPassword
            {
            get { return sOperatorPassword; }
            set
                {
                sOperatorPassword = value;
                Logoff();
                }
            }

        public string CompanyID
            {
            get { return sCompanyID; }
            set
                {
                // Unlike the other credential setters, this one logs off only when the company
                // actually changes. Logoff runs before the new value is stored.
                if (value != sCompanyID)
                    Logoff();
                sCompanyID = value;
                }
            }

        public string CompanyPassword
            {
            get { return sCompanyPassword; }
            set
                {
                sCompanyPassword = value;
                Logoff();
                }
            }

        public int Signal
            {
            get { return iSignal; }
            set { iSignal = value; }
            }

        public bool Tracking
            {
            get { return bTracking; }
            set { bTracking = value; }
            }

        public bool LogonStatus
            {
            get { return bLogon; }
            }

        public bool ErrorExists
            {
            get { return (sErrorString.Length > 0); }
            }

        public string ErrorString
            {
            get { return sErrorString; }
            }

        public bool SevereError
            {
            get { return bErrorSevere; }
            }

        /// <summary>
        /// Setting this runs CheckLogoff at once, so turning it off closes a session that
        /// CheckLogonDetailed opened automatically.
        /// </summary>
        public bool StayConnected
            {
            get { return bStayConnected; }
            set
                {
                bStayConnected = value;
                CheckLogoff();
                }
            }

        public bool BuildToPost
            {
            get
                {
                return bBuildToPost;
                }

            set
                {
                bBuildToPost = value;
                }
            }

        public string ExtractError()
            {
            return ExtractError(string.Empty);
            }

        /// <summary>
        /// Cuts stack-trace noise out of sErrorString. With a non-empty SearchString, it keeps the
        /// text from the last "Exception:" up to the last " at ", whatever SearchString holds. With
        /// an empty one, it keeps the text from 26 characters past the last "COMException (" up to
        /// the last " at ". Each cut needs both markers after position 0, with the start before the
        /// end; otherwise the full error string is returned.
        /// </summary>
        public string ExtractError(string SearchString)
            {
            string sSearch = string.Empty;
            string sReturnError = sErrorString;
            if (SearchString.Length > 0)
                sSearch = "Exception:";

            int iStart = sErrorString.LastIndexOf(sSearch);
            int iEnd = sErrorString.LastIndexOf(" at ");

            if ((iStart > 0) && (iEnd > 0) && (iStart < iEnd))
                sReturnError = sReturnError.Substring(iStart, iEnd - iStart).Trim();

            if (SearchString.Length == 0)
                {
                iStart = sErrorString.LastIndexOf("COMException (");
                iEnd = sErrorString.LastIndexOf(" at ");
                if ((iStart > 0) && (iEnd > 0) && (iStart < iEnd))
                    sReturnError = sReturnError.Substring(iStart + 26, iEnd - iStart - 26).Trim();
                }

            return sReturnError;
            }

        /// <summary>
        /// Calls Query up to six times: the counter is checked after each call, so attempts 1 to 6
        /// run while the result stays empty and no severe error has been raised. The history entry
        /// spans all the attempts and stores only the final output.
        /// </summary>
        public string TryQuery(string BO, string XMLIn)
            {
            int iNoOfTimes = 0;
            string Info = string.Empty;

            if (GlobalInfo.StoreHistory)
                if (GlobalInfo.HistoryLog != null)
                    {
                    GlobalInfo.HistoryLog.Clear();
                    GlobalInfo.HistoryLog.BO = BO;
                    GlobalInfo.HistoryLog.XMLIn = XMLIn;
                    GlobalInfo.HistoryLog.StartTime = DateTime.Now;
                    }

            do
                {
                iNoOfTimes = iNoOfTimes + 1;
                Info = Query(BO, XMLIn);
                } while ((iNoOfTimes <= 5) && (Info.Length <= 0) && (!bErrorSevere));

            if (GlobalInfo.StoreHistory)
                if (GlobalInfo.HistoryLog != null)
                    {
                    GlobalInfo.HistoryLog.XMLOut = Info;
                    GlobalInfo.HistoryLog.EndTime = DateTime.Now;
                    GlobalInfo.HistoryLog.Add();
                    }

            return Info;
            }

        public string Query(string BO, string XMLIn)
            {
            // These fields must be set before tracking and CheckDemo, which read them.
            // SetForTracking may replace them, in which case DoQuery gets the tracking wrapper and
            // the demo file is saved under the rewritten object name.
            sBO = BO;
            sXML = XMLIn;

            sErrorString = string.Empty;
            bErrorSevere = false;
            sQueryResult = string.Empty;

            if (!CheckLogon())
                return string.Empty;

            bUserIDErr = false;
            bInProcess = true;
            sQueryResult = string.Empty;

            if (bTracking)
                SetForTracking("Query");

            bool Finished = false;
            string tmpReturn = null;

            // Finished is set in a finally block, so the wait loop ends even if DoQuery throws;
            // tmpReturn then stays null.
            Thread theThread = new Thread(new ThreadStart(delegate ()
                {
                try
                    {
                    tmpReturn = DoQuery(sBO, sXML);
                    }
                finally
                    {
                    Finished = true;
                    }
                }));
            theThread.Start();

            // DoEvents keeps the UI responsive while the worker thread runs; this call does not
            // return until the worker thread finishes.
            while (!Finished)
                {
                Application.DoEvents();
                }

            CheckDemo(sBO, tmpReturn);
            bInProcess = false;
            CheckLogoff();
            return tmpReturn;
            }

        /// <summary>
        /// Overloads without XMLIn send "&lt;Dummy&gt;&lt;/Dummy&gt;" as the input document; Post,
        /// QueuedPost, Add and Update do this.
        /// </summary>
        public string Post(string BO, string XMLParameters)
            {
            return this.Post(BO, XMLParameters, "<Dummy></Dummy>");
            }

        public string Post(string BO, string XMLParameters, string XMLIn)
            {
            sBO = BO;
            sXML = XMLParameters;

            sErrorString = string.Empty;
            bErrorSevere = false;
            sPostResult = string.Empty;

            if (!CheckLogon())
                return string.Empty;

            bUserIDErr = false;
            bInProcess = true;

            if (bTracking)
                SetForTracking("Post");

            if (GlobalInfo.StoreHistory)
                if (GlobalInfo.HistoryLog != null)
                    {
                    GlobalInfo.HistoryLog.Clear();
                    GlobalInfo.HistoryLog.BO = BO;
                    GlobalInfo.HistoryLog.XMLIn = XMLIn;
                    GlobalInfo.HistoryLog.XMLParameters = XMLParameters;
                    GlobalInfo.HistoryLog.StartTime = DateTime.Now;
                    }

            bool Finished = false;
            string tmpReturn = null;

            // DoPost gets the caller's BO and parameters through the closure, not the sBO and sXML
            // fields that tracking may have rewritten; only CheckDemo uses sBO.
            Thread theThread = new Thread(new ThreadStart(delegate ()
                {
                try
                    {
                    tmpReturn = DoPost(BO, XMLParameters, XMLIn);
                    }
                finally
                    {
                    Finished = true;
                    }
                }));
            theThread.Start();

            while (!Finished)
                {
                Application.DoEvents();
                }
            CheckDemo(sBO, tmpReturn);

            if (GlobalInfo.StoreHistory)
                if (GlobalInfo.HistoryLog != null)
                    {
                    GlobalInfo.HistoryLog.XMLOut = tmpReturn;
                    GlobalInfo.HistoryLog.EndTime = DateTime.Now;
                    GlobalInfo.HistoryLog.Add();
                    }

            bInProcess = false;
            CheckLogoff();

            return tmpReturn;
            }

        public string QueuedPost(string BO, string XMLParameters)
            {
            return QueuedPost(BO, XMLParameters, "<Dummy></Dummy>");
            }


        /// <summary>
        /// Follows Post, but it also builds sLoginDetails before the call and runs DoQueuedPost on
        /// the calling thread without a worker thread. Tracking labels it as "Post".
        /// </summary>
        public string QueuedPost(string BO, string XMLParameters, string XMLIn)
            {
            sBO = BO;
            sXML = XMLParameters;

            sErrorString = string.Empty;
            bErrorSevere = false;
            sPostResult = string.Empty;

            if (!CheckLogon())
                return string.Empty;

            bUserIDErr = false;
            bInProcess = true;

            if (bTracking)
                SetForTracking("Post");

            if (GlobalInfo.StoreHistory)
                if (GlobalInfo.HistoryLog != null)
                    {
                    GlobalInfo.HistoryLog.Clear();
                    GlobalInfo.HistoryLog.BO = BO;
                    GlobalInfo.HistoryLog.XMLIn = XMLIn;
                    GlobalInfo.HistoryLog.XMLParameters = XMLParameters;
                    GlobalInfo.HistoryLog.StartTime = DateTime.Now;
                    }

            sLoginDetails = "<LoginDetails>";
            // Credential values are escaped before they are joined into the document.
            sLoginDetails = sLoginDetails + "<Operator>" + EncodeXML(GlobalInfo.Info.OperatorCode) + "</Operator>";
            sLoginDetails = sLoginDetails + "<OperatorPassword>" + EncodeXML(GlobalInfo.Info.OperatorPassword) + "</OperatorPassword>";
            sLoginDetails = sLoginDetails + "<Company>" + EncodeXML(GlobalInfo.Info.Company) + "</Company>";
            sLoginDetails = sLoginDetails + "<CompanyPassword>" + EncodeXML(GlobalInfo.Info.CompanyPassword) + "</CompanyPassword>";
            // LogonXMLIn returns ready-made elements, so it is joined without escaping.
            sLoginDetails = sLoginDetails + "<LoginXmlIn>" + LogonXMLIn() + "</LoginXmlIn>";
            sLoginDetails = sLoginDetails + "</LoginDetails>";

            string x = DoQueuedPost(BO, XMLParameters, XMLIn);

            CheckDemo(sBO, x);
 
            if (GlobalInfo.StoreHistory)
                if (GlobalInfo.HistoryLog != null)
                    {
                    GlobalInfo.HistoryLog.XMLOut = x;
                    GlobalInfo.HistoryLog.EndTime = DateTime.Now;
                    GlobalInfo.HistoryLog.Add();
                    }

            bInProcess = false;
            CheckLogoff();

            return x;
            }

        /// <summary>
        /// Passes the queue ID straight through, with no logon check and no error reset.
        /// </summary>
        public string QueuedCheck(string QueueID)
            {
            return DoQueuedCheck(QueueID);
            }

        public string Add(string BO, string XMLParameters)
            {
            return Add(BO, XMLParameters, "<Dummy></Dummy>");
            }

        /// <summary>
        /// Follows the same order as Post (reset errors, logon, call, demo capture, logoff) but
        /// runs synchronously, with no tracking or history.
        /// </summary>
        public string Add(string BO, string XMLParameters, string XMLIn)
            {
            sBO = BO;
            sXML = XMLParameters;

            sErrorString = string.Empty;
            bErrorSevere = false;
            sAddResult = string.Empty;

            if (!CheckLogon())
                return string.Empty;

            bUserIDErr = false;
            bInProcess = true;

            string Info = DoAdd(BO, XMLParameters, XMLIn);
            CheckDemo(sBO, Info);
            bInProcess = false;
            CheckLogoff();

            return Info;
            }

        /// <summary>
        /// Build and Update skip the logon check and the error reset. CheckDemo uses whatever sBO
        /// the last Query, Post, QueuedPost or Add left behind, because these methods do not set
        /// it.
        /// </summary>
        public string Build(string BO, string XMLParameters)
            {
            string Info = DoBuild(BO, XMLParameters);
            CheckDemo(sBO, Info);
            return Info;
            }

        public string Update(string BO, string XMLParameters)
            {
            return Update(BO, XMLParameters, "<Dummy></Dummy>");
            }

        public string Update(string BO, string XMLParameters, string XMLIn)
            {
            string Info = DoUpdate(BO, XMLParameters, XMLIn);
            CheckDemo(sBO, Info);
            return Info;
            }

        public string Fetch(string XMLin)
            {
            return DoFetch(XMLin);
            }

        /// <summary>
        /// Only in demo setup mode: saves the response as Demo_&lt;BO&gt;.xml, the name pattern the
        /// demo client reads back.
        /// </summary>
        private void CheckDemo(string BO, string XML)
            {
            if (GlobalInfo.gblDemo != GlobalInfo.Demo.Setup)
                return;
            gmdlSave.SaveToFile(XML, "Demo_" + BO, "xml");
            }

        /// <summary>
        /// Both methods set TraceIDReset to mark that the trace ID has changed.
        /// </summary>
        public void SetTraceID()
            {
            TraceID = Guid.NewGuid().ToString();
            TraceIDReset = true;
            }

        public void ClearTraceID()
            {
            TraceID = string.Empty;
            TraceIDReset = true;
            }

        public bool CheckLogon()
            {
            return (string.IsNullOrEmpty(CheckLogonDetailed()));
            }

        /// <summary>
        /// The checks run in order: network, then logon, then registration, and the first failure's
        /// message is returned; an empty string means the caller may proceed. bAutoLogon is cleared
        /// on every call and set only when this call performed the logon.
        /// </summary>
        public string CheckLogonDetailed()
            {
            if (!CheckNetwork())
                return "Network not availabe";

            bAutoLogon = false;
            if (!bLogon)
                {
                Logon();
                if (bLogon)
                    bAutoLogon = true;
                else
                    return "Logon failed";
                }
            if (!RegistrationCheck())
                {
                return "Registration check failed";
                }

            return string.Empty;
            }

        /// <summary>
        /// bSkipLogoff, set by a registration round trip, stops exactly one logoff and is then
        /// cleared. Otherwise the client logs off only after an automatic logon, and only when it
        /// is neither staying connected nor embedded.
        /// </summary>
        protected void CheckLogoff()
            {
            if (bSkipLogoff)
                {
                bSkipLogoff = false;
                return;
                }
            if (bAutoLogon)
                if (!bStayConnected)
                    if (!bEmbedded)
                        Logoff();
            }

        /// <summary>
        /// Wraps the pending request in a HandheldTracking document and redirects it to the EDIBOT
        /// object. The document carries a new GUID, the device user, the employee if one is set,
        /// the original object and method, and the original XML embedded unescaped under Details.
        /// EDITSS requests are sent unchanged.
        /// </summary>
        protected void SetForTracking(string Method)
            {

            if (sBO.Equals("EDITSS", StringComparison.Ordinal))
                return;

            sGUID = Guid.NewGuid().ToString();
            string x = "<HandheldTracking>";
            x = x + "<GUID>" + sGUID + "</GUID>";
            x = x + "<Handheld>" + gmdlUtility.DeviceUserName + "</Handheld>";
            if (GlobalInfo.Info.Employee.Length > 0)
                x = x + "<Employee>" + GlobalInfo.Info.Employee + "</Employee>";
            x = x + "<Object>" + sBO + "</Object>";
            x = x + "<Method>" + Method + "</Method>";
            x = x + "<Details>" + sXML + "</Details>";
            x = x + "</HandheldTracking>";

            sBO = "EDIBOT";
            sXML = x;
            }

        /// <summary>
        /// With Reset, the next check goes to the server at once; without it, the existing
        /// countdown continues.
        /// </summary>
        public void EnableRegistrationCheck(bool Reset)
            {
            bRegistrationCheck = true;
            if (Reset)
                iRegCheck = 0;
            }

        public void EnableRegistrationCheck()
            {
            bRegistrationCheck = true;
            iRegCheck = 0;
            }

        /// <summary>
        /// Sets the counter to the full interval, so re-enabling without a reset waits another 20
        /// checks.
        /// </summary>
        public void DisableRegistrationCheck()
            {
            bRegistrationCheck = false;
            iRegCheck = iRegRecheck;
            }

        /// <summary>
        /// With the counter at 20 after a successful check, calls 1 to 19 bring it down to 19
        /// through 1 and return true at once; call 20 brings it to 0 and goes to the server. In
        /// demo "Yes" mode, the counter is decremented but no request is sent.
        /// </summary>
        public bool RegistrationCheck()
            {
            if (!bRegistrationCheck)
                return true;
            iRegCheck = iRegCheck - 1;

            if (iRegCheck > 0)
                return true;

            string Info;
            if (GlobalInfo.gblDemo == GlobalInfo.Demo.Yes)
                return true;

            Guid gRegCheckID = Guid.NewGuid();
            string RegCheckID = gRegCheckID.ToString();

            gclsXML XMLData = new gclsXML("RegistrationCheck", true);
            // The employee is sent only in Verify mode, and never for EDISCE requests.
            if (sBO != "EDISCE")
                if (GlobalInfo.Info.EmployeeCheck == gclsInfo.eEmployeeCheck.Verify)
                    XMLData.AddTag("Employee", GlobalInfo.Info.Employee);
            XMLData.AddTag("Parameters", GlobalInfo.Info.FindInfoString("ParametersFrom"));
            XMLData.AddTag("SettingsUpdate", GlobalInfo.Info.FindInfoString("SettingsUpdate"));
            XMLData.AddDeviceInfo();
            XMLData.AddTag("Address", gmdlUtility.DeviceIPAddress);
            XMLData.AddTag("Company", CompanyID);
            // The text before the first '(' of the version must parse as a date, or
            // Convert.ToDateTime throws here. If a '(' is present, the first character after it
            // becomes SubRelease.
            string[] VersionInfo = GlobalInfo.gblVersion.Split('(');
            XMLData.AddTag("Release", Convert.ToDateTime(VersionInfo[0]).ToString("yyyyMMdd"));
            if (VersionInfo.GetLength(0) > 1)
                XMLData.AddTag("SubRelease", VersionInfo[1].Substring(0, 1));
            XMLData.AddTag("Database", "SQLite " + gmdlUtility.SQLiteVersion());
            XMLData.AddTag("ID", RegCheckID);
            XMLData.Close();
            // The calling wrapper ends with CheckLogoff; this flag makes that one call leave the
            // session open.
            bSkipLogoff = true;
            Info = DoQueryRegCheck("EDIGRC", XMLData.XMLString);

            if (string.IsNullOrEmpty(Info))
                {
                sErrorStringRegCheck = "Unable to validate registration";
                bErrorSevere = true;
                return false;
                }

            XmlDocument XMLDoc = new XmlDocument();
            try
                {
                XMLDoc.Load(new StringReader(Info));
                }
            catch (Exception e)
                {
                ProcessError(e);
                sErrorStringRegCheck = "Unable to validate registration: " + e.Message + ": " + Info;
                bErrorSevere = true;
                return false;
                }
            // Message starts as a failure text and is cleared only when a RegistrationCheck root
            // element is found. A missing root therefore fails the check, and a Message element in
            // the reply sets its own text.
            string Message = "Unable to validate registration";
            string sValue = null;
            string sDate = string.Empty;
            string sReturnCode = string.Empty;
            string sTime = string.Empty;
            string sDeviceName = string.Empty;
            string sComment = string.Empty;

            int iNote = 0;

            XmlNode node = null;
            foreach (XmlNode nodeChild in XMLDoc.ChildNodes)
                {
                node = nodeChild;
                if (node.Name.Equals("RegistrationCheck", StringComparison.Ordinal))
                    {
                    Message = string.Empty;
                    foreach (XmlNode nodeData in node.ChildNodes)
                        {
                        sValue = nodeData.InnerText;
                        switch (nodeData.Name)
                            {
                            case "SystemDate":
                                sDate = sValue;
                                break;

                            case "SystemTime":
                                sTime = sValue;
                                break;

                            case "ReturnCode":
                                sReturnCode = sValue;
                                break;

                            case "Message":
                                Message = sValue;
                                break;

                            case "DeviceName":
                                sDeviceName = sValue;
                                break;

                            case "Comment":
                                sComment = sValue;
                                break;

                            case "Note":
                                // The key is the current OLE date plus the note's index, so
                                // several notes in one reply get distinct keys.
                                GlobalInfo.Info.SaveInfoWithSub("Note", (DateTime.Now.ToOADate() + iNote).ToString(), sValue, true);
                                iNote = iNote + 1;
                                break;

                            case "ForceUpdateDate":
                                GlobalInfo.Info.ForceUpdateDate = sValue;
                                break;

                            case "ForceUpdateTime":
                                GlobalInfo.Info.ForceUpdateTime = sValue;
                                break;
                            }
                        }
                    }
                }

            ValidRegistration = true;
            // With no message, the reply is accepted only if the hash of its SystemTime plus
            // SystemDate, keyed by this request's ID, equals ReturnCode.
            if (string.IsNullOrEmpty(Message))
                if (GlobalInfo.Info.CreateHashCode(sTime + sDate, RegCheckID) != sReturnCode)
                    Message = "Invalid Registration";

            // On failure the counter is not reset, so it stays at zero or below and the next
            // CheckLogon sends another round trip.
            if (!string.IsNullOrEmpty(Message))
                {
                Window.mBoxError(Message, "Registraton");
                bErrorSevere = true;
                sErrorStringRegCheck = string.Empty;
                ValidRegistration = false;
                return false;
                }

            bProduction = true;
            gmdlUtility.SetHandheldDate(sDate, sTime);
            GlobalInfo.Info.DeviceName = sDeviceName;
            GlobalInfo.Info.DeviceComment = sComment;
            iRegCheck = iRegRecheck;
            return true;
            }

        /// <summary>
        /// buildtopost is always "Y". A product element is added only when embedded: gblEmbedded if
        /// it is non-empty, else a fixed product value.
        /// </summary>
        protected string LogonXMLIn()
            {
            string x = "<logon>";
            x = x + "<buildtopost>Y</buildtopost>";
            if (bEmbedded)
                if (GlobalInfo.gblEmbedded.Length > 0)
                    x = x + "<product>" + GlobalInfo.gblEmbedded + "</product>";
                else
                    x = x + "<product>Velnovia95456596</product>";
            x = x + "</logon>";

            return x;
            }

        /// <summary>
        /// A required signal of 0 turns network checks off. At zero strength it first waits for the
        /// network, then keeps asking the user to move until the strength reaches iSignal; Cancel
        /// returns false.
        /// </summary>
        protected bool CheckNetwork()
            {

            if (iSignal == 0)
                return true;

            int iStatus = NetworkStatus.Strength();

            if (iStatus == 0)
                if (!WaitForNetwork())
                    return false;

            while (NetworkStatus.Strength() < iSignal)
                {
                if (MessageBox.Show("Please move into network range", "Weak Signal (" + NetworkStatus.Signal().ToString() + ")", MessageBoxButtons.OKCancel, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
                    {
                    return false;
                    }
                }
            return true;
            }

        /// <summary>
        /// Polls up to nine times, 2 seconds apart (iTime 1 to 9), showing the count in the global
        /// message, then restores the message and sleeps 2 more seconds. The counter reaching 10
        /// means the strength stayed at zero, which is a severe error.
        /// </summary>
        protected bool WaitForNetwork()
            {
            int iTime = 1;

            GlobalInfo.gblMessage.SaveMessage();

            while ((iTime < 10) && (NetworkStatus.Strength() == 0))
                {
                GlobalInfo.gblMessage.Message = "Waiting for network (" + iTime.ToString() + ")";
                System.Threading.Thread.Sleep(2000);
                iTime = iTime + 1;
                }

            GlobalInfo.gblMessage.RestoreMessage();
            System.Threading.Thread.Sleep(2000);

            if (iTime == 10)
                {
                sErrorString = "Network not available";
                bErrorSevere = true;
                return false;
                }

            return true;
            }

        /// <summary>
        /// Clears the error fields first, so any earlier error is lost. An invalid-user-ID error
        /// that is fixed by a new logon leaves the error text empty; the first such error in a
        /// request also sets bRetry. Any other error is appended to the daily errors-yyyyMMdd.txt
        /// file in the system directory.
        /// </summary>
        protected void ProcessError(Exception ex)
            {
            bErrProcess = true;
            sErrorType = string.Empty;
            sErrorString = string.Empty;
            sErrorLong = string.Empty;
            bErrorSevere = false;

            if (UserIDError(ex.Message))
                {
                if (!bUserIDErr)
                    {
                    bUserIDErr = true;
                    bRetry = true;
                    }
                }
            else
                {
                using (StreamWriter tw = new StreamWriter(gmdlMain.SystemDir + "errors-" + DateTime.Now.ToString("yyyyMMdd") + ".txt", true))
                    {
                    tw.WriteLine("Error occuring at " + DateTime.Now.ToLongDateString());

                    // Walks the chain of inner exceptions, putting CrLf between their entries in
                    // sErrorLong. Web and SOAP exceptions set sErrorType and add their message,
                    // invocation wrappers add nothing, and any other type adds the outermost
                    // exception's type name with the inner message.
                    Exception inner = ex;
                    while (inner != null)
                        {
                        if (sErrorLong.Length > 0)
                            sErrorLong = sErrorLong + GlobalInfo.CrLf;
                        tw.WriteLine(inner.GetType().ToString());
                        tw.WriteLine(inner.Message);
                        switch (inner.GetType().ToString())
                            {
                            case "System.Reflection.TargetInvocationException":
                                break;

                            case "System.Net.WebException":
                                System.Net.WebException ex1 = (System.Net.WebException)inner;
                                sErrorType = "WebException: ";
                                sErrorLong = sErrorLong + ex1.Message;
                                tw.WriteLine(ex1.StackTrace.ToString());
                                tw.WriteLine(ex1.Status.ToString());
                                break;

                            case "System.Web.Services.Protocols.SoapException":
                                SoapException ex2 = (SoapException)inner;
                                sErrorType = "SoapException: ";
                                sErrorLong = sErrorLong + ex2.Message;
                                tw.WriteLine(ex2.StackTrace.ToString());
                                tw.WriteLine(ex2.Detail);
                                tw.WriteLine(ex2.Actor);
                                break;

                            default:
                                sErrorLong = sErrorLong + ex.GetType().ToString() + ": " + inner.Message;
                                break;
                            }
                        inner = inner.InnerException;
                        }

                    tw.Close();
                    }
                }
            // Keeps only the text after the first "->" when that marker sits after position 0:
            // "Service -> Bad input" becomes "Bad input".
            int iStart = sErrorLong.IndexOf("->");
            if (iStart > 0)
                sErrorString = sErrorLong.Substring(iStart + 2).Trim();
            else
                sErrorString = sErrorLong;

            bErrProcess = false;
            }

        /// <summary>
        /// Matches without regard to case, and returns true only when the message names an invalid
        /// user ID and a fresh Logon succeeds.
        /// </summary>
        private bool UserIDError(string Message)
            {
            if (Message.ToLower().Contains("userid is invalid"))
                if (Logon())
                    return true;
            return false;
            }

        public string aDecode(string Encoded, ref int Checksum)
            {
            return Base64_Decode(Encoded, ref Checksum);
            }

        public string aEncode(byte[] Decoded)
            {
            return Base64_Encode(Decoded);
            }

        public string aEncode(string Decoded)
            {
            return Base64_Encode(Decoded);
            }

        public string DecodeXML(string XMLIn)
            {
            if (XMLIn.Length == 0)
                return XMLIn;
            // "&amp;" is replaced last, so an escaped entity such as "&amp;lt;" becomes the
            // literal "&lt;" and is not decoded twice.
            return XMLIn.Replace("&apos;", "'").Replace("&quot;", "\"").Replace("&gt;", ">").Replace("&lt;", "<").Replace("&amp;", "&");
            }

        /// <summary>
        /// "&amp;" is replaced first so the ampersands added by later replacements are not escaped
        /// again: "&lt;a&amp;b&gt;" becomes "&amp;lt;a&amp;amp;b&amp;gt;".
        /// </summary>
        private string EncodeXML(string XMLIn)
            {
            return XMLIn.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
            }

        /// <summary>
        /// This is the standard Base64 alphabet, with the padding character '=' at index 64.
        /// </summary>
        private const string BASE64_TABLE = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=";

        /// <summary>
        /// Turns four Base64 characters into three bytes from their 6-bit indexes, and treats
        /// padding in the last two positions as 0. For "TWFu" the indexes 19, 22, 5 and 46 give
        /// 19*4+22/16 = 77, (22%16)*16+5/4 = 97 and (5%4)*64+46 = 110.
        /// </summary>
        public void DecodeBytes(byte iByte1, byte iByte2, byte iByte3, byte iByte4, ref byte Byte1, ref byte Byte2, ref byte Byte3)
            {
            byte Byte4 = 0;
            Byte1 = (byte)BASE64_TABLE.IndexOf((char)iByte1);
            Byte2 = (byte)BASE64_TABLE.IndexOf((char)iByte2);
            Byte3 = (byte)BASE64_TABLE.IndexOf((char)iByte3);
            Byte4 = (byte)BASE64_TABLE.IndexOf((char)iByte4);

            if (Byte3 == 64)
                Byte3 = 0;

            if (Byte4 == 64)
                Byte4 = 0;

            Byte1 = (byte)((byte)(Byte1 * 4) + (Byte2 / 16));
            Byte2 = (byte)(((Byte2 % 16) * 16) + (Byte3 / 4));
            Byte3 = (byte)(((Byte3 % 4) * 64) + Byte4);
            }

        public void DecodeBytes(string Chars, ref byte Byte1, ref byte Byte2, ref byte Byte3)
            {
            byte Byte4 = 0;
            Byte1 = (byte)BASE64_TABLE.IndexOf(Chars.Substring(0, 1));
            Byte2 = (byte)BASE64_TABLE.IndexOf(Chars.Substring(1, 1));
            Byte3 = (byte)BASE64_TABLE.IndexOf(Chars.Substring(2, 1));
            Byte4 = (byte)BASE64_TABLE.IndexOf(Chars.Substring(3, 1));

            if (Byte3 == 64)
                Byte3 = 0;

            if (Byte4 == 64)
                Byte4 = 0;

            Byte1 = (byte)((Byte1 * 4) + (Byte2 / 16));
            Byte2 = (byte)(((Byte2 % 16) * 16) + (Byte3 / 4));
            Byte3 = (byte)(((Byte3 % 4) * 64) + Byte4);
            }

        /// <summary>
        /// Checksum is the sum of the decoded byte values. Convert.FromBase64String throws on
        /// malformed input, and bytes above 127 do not survive the ASCII conversion.
        /// </summary>
        public string Base64_Decode(string sSource, ref int Checksum)
            {
            Checksum = 0;
            byte[] binaryBytes = Convert.FromBase64String(sSource);
            for (int lChar = 0; lChar <= binaryBytes.Length - 1; lChar++)
                Checksum = Checksum + binaryBytes[lChar];

            return Encoding.ASCII.GetString(binaryBytes, 0, binaryBytes.Length);
            }

        public string Base64_Encode(byte[] sSource)
            {
            return Convert.ToBase64String(sSource);
            }
        /// <summary>
        /// ASCII encoding turns characters outside 0 to 127 into '?' before the bytes are encoded.
        /// </summary>
        public string Base64_Encode(string sSource)
            {
            return Convert.ToBase64String(Encoding.ASCII.GetBytes(sSource));
            }
        }
    }
