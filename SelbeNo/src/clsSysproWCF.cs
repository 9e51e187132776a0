/*
 * Wraps a generated web-service client as a clsSysproBase back end. The Server setter builds a
 * SOAP 1.1 client over HTTP, and Logon stores the user ID that the service returns. Most Do
 * methods then send that ID, a business object name and XML to the service. Replies pass through
 * CheckForException, which turns exception-wrapped or ERROR-prefixed text into sErrorString and an
 * empty result, so callers test for empty output and then read the error. When a reply is empty
 * and there is no error, the request is written to the log. Server must be set before any other
 * call, and Logon must run before the calls that send sUserID.
 */
using System.ServiceModel;
using SelbeNo.Microsoft.Tools.ServiceModel;
using System;
using System.ServiceModel.Channels;
using System.Text;
using System.Globalization;
using System.Windows.Forms;

namespace SelbeNo
{
    public class clsSysproWCF : clsSysproBase
    {
        /// <summary>
        /// Rebuilt each time Server is set to a non-empty value. Every service call goes through
        /// it, so it stays null until Server has been set.
        /// </summary>
        private VelnoviaWCFLibraryClient VelnoviaService;
        /// <summary>
        /// Version text reported by the service. It is fetched by the first DoPost and then cached,
        /// so the service is not asked again.
        /// </summary>
        private string sVersion;
        /// <summary>
        /// First two parts of sVersion as a number, or 0 when the version is unknown or could not
        /// be read.
        /// </summary>
        private decimal dVersion;
        /// <summary>
        /// Static, so all instances share one cached DeviceDetails XML block until TraceIDReset
        /// forces a rebuild.
        /// </summary>
        private static gclsXML dd;

        public override string Server
        {
            get { return sServer; }
            set
            {
                sServer = value;
                // An empty value keeps the previous client. A null value throws at this length
                // check.
                if (sServer.Length > 0)
                {
                    try
                    {
                        // The old client is dropped first, so if anything below throws,
                        // VelnoviaService is left null rather than pointing at the old address.
                        if (VelnoviaService != null) VelnoviaService = null;
                        // "SOAP" is appended directly to the base address, so the value must
                        // already end with its own separator.
                        EndpointAddress oEndPoint = new EndpointAddress(sServer + "SOAP");
                        CustomBinding oBinding = null;
                        oBinding = new CustomBinding();
                        // SOAP 1.1 with UTF-8 text. The reader quotas are raised to int.MaxValue
                        // so large XML replies are not rejected by the default limits.
                        TextMessageEncodingBindingElement oMessageEncoding = new TextMessageEncodingBindingElement(MessageVersion.Soap11, Encoding.UTF8);
                        oMessageEncoding.ReaderQuotas.MaxDepth = int.MaxValue;
                        oMessageEncoding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
                        oMessageEncoding.ReaderQuotas.MaxArrayLength = int.MaxValue;
                        oMessageEncoding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
                        oMessageEncoding.ReaderQuotas.MaxDepth = int.MaxValue;
                        oMessageEncoding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;                                            
                        oBinding.Elements.Add(oMessageEncoding);
                        HttpTransportBindingElement oTransport = new HttpTransportBindingElement();
                        // Under buffered transfer the buffer size may not exceed the received
                        // message size, so both are set to the same maximum.
                        oTransport.MaxReceivedMessageSize = 2147483647;
                        oTransport.MaxBufferSize = int.MaxValue;
                        oTransport.MaxBufferPoolSize = 2147483647;
                        oBinding.Elements.Add(oTransport);
                        VelnoviaService = new VelnoviaWCFLibraryClient(oBinding, oEndPoint);
                    }
                    catch
                    {
                        // Any failure while building the client leaves Server empty.
                        sServer = string.Empty;
                    }
                }
            }
        }

        public override bool Logon()
        {
            // The previous session state is cleared first, so a failed logon leaves no user ID
            // behind.
            sErrorString = string.Empty;
            sUserID = string.Empty;
            bLogon = false;
            if (GlobalInfo.gblInstance != "0")
            {
                // eInstance is switched to SelbeNoInstance_1 only when gblInstance is "1". Any
                // other value keeps eInstance as it was.
                if (GlobalInfo.gblInstance == "1")
                {
                    eInstance = Instance.SelbeNoInstance_1;
                }
            }
            bInProcess = true;
            try
            {
                // An error reply comes back empty from CheckForException, so bLogon is true only
                // when a real user ID was returned.
                sUserID = CheckForException(VelnoviaService.Logon(sOperator, sOperatorPassword, sCompanyID, sCompanyPassword, eLanguage, elogDetail, eInstance, LogonXMLIn()));
                bLogon = sUserID.Length > 0;
            }
            catch (CFFaultException ex)
            {
                sErrorString = ex.Message;
            }
            catch (System.Exception ex)
            {
                sErrorString = ex.Message;
            }
            // Every exception is caught above, so the in-flight flag is cleared on both success
            // and failure.
            bInProcess = false;
            return bLogon;
        }

        public override void Logoff()
        {
            // With no session there is nothing to end.
            if (sUserID.Length == 0) return;
            try
            {
                // Only CFFaultException is caught, so any other exception leaves sUserID and
                // bLogon unchanged.
                VelnoviaService.Logoff(sUserID);
            }
            catch (CFFaultException ex)
            {
                sErrorString = ex.Message;
            }
            sUserID = string.Empty;
            bLogon = false;
        }

        public override string DoQuery(string BO, string XMLIn)
        {
            try
            {
                // Uses the current sUserID without logging on, and does not clear sErrorString
                // first. An error left by an earlier call therefore suppresses the empty-result
                // log. Only CFFaultException is handled here; other exceptions reach the caller.
                sQueryResult = CheckForException(VelnoviaService.Query(sUserID, BO, XMLIn));
                if (string.IsNullOrEmpty(sQueryResult) && string.IsNullOrEmpty(sErrorString))
                {
                    gmdlUtility.WriteLog("DoQuery EMPTY Result ");
                    gmdlUtility.WriteLog("DoQuery BO: " + BO);
                    gmdlUtility.WriteLog("DoQuery XMLIn: " + XMLIn);
                }
            }
            catch (CFFaultException ex)
            {
                ProcessError(ex);
            }
            return sQueryResult;
        }

        public override string DoQueryRegCheck(string BO, string XMLIn)
        {
            // This should only be used by the Registration Check. 
            string sQueryResultRegCheck = string.Empty;
            try
            {
                // Keeps its own result and error fields so that a registration check does not
                // overwrite sQueryResult or sErrorString. Every exception is swallowed and yields
                // an empty string.
                sQueryResultRegCheck = CheckForExceptionRegCheck(VelnoviaService.Query(sUserID, BO, XMLIn));
                if (string.IsNullOrEmpty(sQueryResultRegCheck) && string.IsNullOrEmpty(sErrorStringRegCheck))
                {
                    gmdlUtility.WriteLog("DoQueryRegCheck EMPTY Result ");
                    gmdlUtility.WriteLog("DoQueryRegCheck BO: " + BO);
                    gmdlUtility.WriteLog("DoQueryRegCheck XMLIn: " + XMLIn);
                }
            }
            catch
            {
            }
            return sQueryResultRegCheck;
        }

        public override string DoAdd(string BO, string XMLParameters, string XMLIn)
        {
            try
            {
                // Like DoQuery, this relies on an existing session and handles only
                // CFFaultException.
                sAddResult = CheckForException(VelnoviaService.Add(sUserID, BO, XMLParameters, XMLIn));
                if (string.IsNullOrEmpty(sAddResult) && string.IsNullOrEmpty(sErrorString))
                {
                    gmdlUtility.WriteLog("DoAdd EMPTY Result ");
                    gmdlUtility.WriteLog("DoAdd BO: " + BO);
                    gmdlUtility.WriteLog("DoAdd XMLParameters: " + XMLParameters);
                    gmdlUtility.WriteLog("DoAdd XMLIn: " + XMLIn);
                }
            }
            catch (CFFaultException ex)
            {
                ProcessError(ex);
            }
            return sAddResult;
        }

        public override string DoPost(string BO, string XMLParameters, string XMLIn)
        {
            // Check VelnoviaWCFLibrary Version
            try
            {
                // The version is read once per instance. A failed read stores "0", so the lookup
                // is not retried and the plain Post path is used from then on.
                if (string.IsNullOrEmpty(sVersion))
                {
                    dVersion = 0;
                    sVersion = VelnoviaService.Version();
                    // For "2.3.1" the first two parts give 2.3. A version with a single part
                    // leaves dVersion at 0.
                    string[] Items = sVersion.Split('.');
                    if (Items.Length >= 2)
                    {
                        // decimal.Parse uses the invariant culture, so the dot is read as the
                        // decimal separator whatever the device's culture is.
                        dVersion = decimal.Parse(Items[0] + "." + Items[1], CultureInfo.InvariantCulture);
                    }
                }
            }
            catch
            {
                sVersion = "0";
                dVersion = 0;
            }

            try
            {
                // Services at version 2.3 or above receive ExtendedPost, which also carries the
                // DeviceDetails XML. Older services receive Post.
                if (dVersion >= (decimal)2.3)
                {
                    sPostResult = CheckForException(VelnoviaService.ExtendedPost(sUserID, sBO, sXML, XMLIn, DeviceDetails()));
                }
                else
                {
                    sPostResult = CheckForException(VelnoviaService.Post(sUserID, sBO, sXML, XMLIn));
                }
                if (string.IsNullOrEmpty(sPostResult) && string.IsNullOrEmpty(sErrorString))
                {
                    gmdlUtility.WriteLog("DoPost EMPTY Result ");
                    gmdlUtility.WriteLog("DoPost BO: " + BO);
                    gmdlUtility.WriteLog("DoPost XMLParameters: " + XMLParameters);
                    gmdlUtility.WriteLog("DoPost XMLIn: " + XMLIn);
                }
            }
            catch (CFFaultException ex)
            {
                ProcessError(ex);
            }
            // Any error present after the post is logged together with the request, whether it
            // came from this call or was already set.
            if (!string.IsNullOrEmpty(sErrorString))
            {
                gmdlUtility.WriteLog("DoPost sErrorString: " + sErrorString);
                gmdlUtility.WriteLog("DoPost BO: " + BO);
                gmdlUtility.WriteLog("DoPost XMLParameters: " + XMLParameters);
                gmdlUtility.WriteLog("DoPost XMLIn: " + XMLIn);
            }
            return sPostResult;
        }

        public override string DoQueuedPost(string BO, string XMLParameters, string XMLIn)
        {
            try
            {
                // Sends sLoginDetails instead of sUserID, so this call does not use the session
                // that Logon stores.
                sPostResult = CheckForException(VelnoviaService.QueuePost(sLoginDetails, sBO, sXML, XMLIn));
                if (string.IsNullOrEmpty(sPostResult) && string.IsNullOrEmpty(sErrorString))
                {
                    gmdlUtility.WriteLog("DoQueuedPost EMPTY Result ");
                    gmdlUtility.WriteLog("DoQueuedPost BO: " + BO);
                    gmdlUtility.WriteLog("DoQueuedPost XMLParameters: " + XMLParameters);
                    gmdlUtility.WriteLog("DoQueuedPost XMLIn: " + XMLIn);
                }
            }
            catch (CFFaultException ex)
            {
                ProcessError(ex);
            }
            return sPostResult;
        }

        public override string DoQueuedCheck(string QueueID)
        {
            try
            {
                // Asks the service about an earlier queued post by its ID. The reply goes into
                // sPostResult, the same field that DoPost and DoQueuedPost use.
                sPostResult = CheckForException(VelnoviaService.QueueCheck(QueueID));
                if (string.IsNullOrEmpty(sPostResult) && string.IsNullOrEmpty(sErrorString))
                {
                    gmdlUtility.WriteLog("DoQueuedCheck EMPTY Result ");
                    gmdlUtility.WriteLog("DoQueuedCheck QueueID: " + QueueID);
                }
            }
            catch (CFFaultException ex)
            {
                ProcessError(ex);
            }
            return sPostResult;
        }

        public override string DoFetch(string XMLIn)
        {
            // Unlike DoQuery, this resets the result and the error first and brackets the call
            // with the base's CheckLogon and CheckLogoff. If CheckLogon fails, the method returns
            // empty without calling the service.
            sErrorString = string.Empty;
            sQueryResult = string.Empty;
            if (!CheckLogon()) return string.Empty;

            bUserIDErr = false;
            bInProcess = true;
            try
            {
                sQueryResult = CheckForException(VelnoviaService.Fetch(sUserID, XMLIn));
                if (string.IsNullOrEmpty(sQueryResult) && string.IsNullOrEmpty(sErrorString))
                {
                    gmdlUtility.WriteLog("DoFetch EMPTY Result ");
                    gmdlUtility.WriteLog("DoFetch XMLIn: " + XMLIn);
                }
            }
            catch (CFFaultException ex)
            {
                ProcessError(ex);
            }
            bInProcess = false;
            CheckLogoff();
            return sQueryResult;
        }

        public override string DoBuild(string BO, string XMLParameters)
        {
            // Uses the same reset-and-logon bracket as DoFetch.
            sBuildResult = string.Empty;
            sErrorString = string.Empty;
            if (!CheckLogon()) return string.Empty;

            bUserIDErr = false;
            bInProcess = true;
            try
            {
                sBuildResult = CheckForException(VelnoviaService.Build(sUserID, BO, XMLParameters));
                if (string.IsNullOrEmpty(sBuildResult) && string.IsNullOrEmpty(sErrorString))
                {
                    gmdlUtility.WriteLog("DoBuild EMPTY Result ");
                    gmdlUtility.WriteLog("DoBuild BO: " + BO);
                    gmdlUtility.WriteLog("DoBuild XMLParameters: " + XMLParameters);
                }
            }
            catch (CFFaultException ex)
            {
                ProcessError(ex);
            }
            
            bInProcess = false;
            CheckLogoff();
            return sBuildResult;
        }

        public override string DoUpdate(string BO, string XMLParameters, string XMLIn)
        {
            // Uses the same reset-and-logon bracket as DoFetch.
            sUpdateResult = string.Empty;
            sErrorString = string.Empty;
            if (!CheckLogon()) return string.Empty;

            bUserIDErr = false;
            bInProcess = true;
            try
            {
                sUpdateResult = CheckForException(VelnoviaService.Update(sUserID, BO, XMLParameters, XMLIn));
                if (string.IsNullOrEmpty(sUpdateResult) && string.IsNullOrEmpty(sErrorString))
                {
                    gmdlUtility.WriteLog("DoUpdate EMPTY Result ");
                    gmdlUtility.WriteLog("DoUpdate BO: " + BO);
                    gmdlUtility.WriteLog("DoUpdate XMLParameters: " + XMLParameters);
                    gmdlUtility.WriteLog("DoUpdate XMLIn: " + XMLIn);
                }
            }
            catch (CFFaultException ex)
            {
                ProcessError(ex);
            }
            bInProcess = false;
            CheckLogoff();
            return sUpdateResult;
        }

        public override decimal Weight(string ScaleName)
        {
            // A fault gives 0, which cannot be told apart from a real zero reading by the value
            // alone.
            decimal Weight = 0;
            try
            {
                Weight = VelnoviaService.Weight(ScaleName);
            }
            catch (CFFaultException ex)
            {
                ProcessError(ex);
                Weight = 0;
            }
            return Weight;
        }

        public override void ClearScale(string ScaleName)
        {
            try
            {
                VelnoviaService.ClearScale(ScaleName);
            }
            catch (CFFaultException ex)
            {
                ProcessError(ex);
            }
        }

        public override int Scale(string ScaleName)
        {
            // Calls the two-argument overload with a weight of 0.
            return Scale(ScaleName, 0);
        }

        public override int Scale(string ScaleName, decimal Weight)
        {
            // A fault gives 0.
            int Scale = 0;
            try
            {
                Scale = VelnoviaService.Scale(ScaleName, Weight);
                Scale = VelnoviaService.Scale(ScaleName, Weight);
            }
            catch (CFFaultException ex)
            {
                ProcessError(ex);
                Scale = 0;
            }
            return Scale;
        }

        public override string CheckTrigger(string TriggerCode)
        {
            // Returns the service's text for the trigger code, or an empty string on a fault.
            string Triggered = string.Empty;
            try
            {
                Triggered = VelnoviaService.CheckTrigger(TriggerCode);
            }
            catch (CFFaultException ex)
            {
                ProcessError(ex);
                Triggered = string.Empty;
            }
            return Triggered;
        }

        private string CheckForException(string Info)
        {
            // Null or empty input gives an empty string. On success sErrorString is not cleared.
            if (Info == null || string.IsNullOrEmpty(Info)) return string.Empty;

            if (Info.StartsWith("<exception>"))
            {
                // The 11-character opening tag and the 12-character closing tag are removed. For
                // "<exception>Bad</exception>" (26 characters), Substring(11, 3) gives "Bad".
                sErrorString = Info.Substring(11, Info.Length - 23);
                return string.Empty;
            }

            // Any reply starting with ERROR, in any case, is kept whole as the error text.
            if (Info.ToUpper().StartsWith("ERROR"))
            {
                sErrorString = Info;
                return string.Empty;
            }

            return Info;
        }
        private string CheckForExceptionRegCheck(string Info)
        {
            // Parses replies the same way as CheckForException but writes to sErrorStringRegCheck.
            // That field is cleared for any ordinary reply, including an empty one.
            if (Info == null) return string.Empty;

            if (Info.StartsWith("<exception>"))
            {
                sErrorStringRegCheck = Info.Substring(11, Info.Length - 23);
                return string.Empty;
            }

            if (Info.ToUpper().StartsWith("ERROR"))
            {
                sErrorStringRegCheck = Info;
                return string.Empty;
            }

            sErrorStringRegCheck = string.Empty;
            return Info;
        }

        private string DeviceDetails()
        {
            // The XML is built with Employee and TraceID and then reused. Setting TraceIDReset
            // makes the next call rebuild it with the current values, and the rebuild clears the
            // flag.
            if (dd == null || TraceIDReset)
            {
                dd = new gclsXML("DeviceDetails", true);
                dd.AddTag("Employee", GlobalInfo.Info.Employee);
                dd.AddTag("TraceID", TraceID);
                dd.Close();
                TraceIDReset = false;
            }
            return dd.XMLString;
        }

        public clsSysproWCF()
        {
            // Marks this back end as the WCF one through the inherited flag. The client itself is
            // created only when Server is set.
            VelnoviaWCF = true;
        }

    }
}
