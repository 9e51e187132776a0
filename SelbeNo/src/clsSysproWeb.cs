/*
 * Implements the clsSysproBase operations over four generated ASMX proxies for utilities, query,
 * transaction and setup. The proxies are created in the constructor, and the Server setter points
 * them at the server. Logon stores the returned user ID, and most operations pass that ID to a
 * proxy. When a call returns null or empty text, the method logs off, logs on again and repeats
 * the call once. Exceptions are caught rather than thrown, and most go to ProcessError.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace SelbeNo
{
    public class clsSysproWeb : clsSysproBase
    {
        /// <summary>
        /// Created once in the constructor. Server changes only their Url, so the same proxy
        /// objects serve every address.
        /// </summary>
        private Utility.utilitiesclass SYSPROUtilities;
        private Query.queryclass SYSPROQuery;
        private Transactions.transactionclass SYSPROTransaction;
        private Setup.setupclass SYSPROSetup;

        public override string Server
        {
            get { return sServer; }
            set
            {
                sServer = value;
                // Each proxy gets the base address with its own .asmx page appended, so the value
                // needs a trailing separator. An empty value leaves the old URLs in place.
                if (sServer.Length > 0)
                {
                    try
                    {
                        SYSPROUtilities.Url = sServer + "utilities.asmx";
                        SYSPROQuery.Url = sServer + "query.asmx";
                        SYSPROTransaction.Url = sServer + "transaction.asmx";
                        SYSPROSetup.Url = sServer + "setup.asmx";
                    }
                    catch
                    {
                        // A failure clears Server. Proxies that were already updated keep their
                        // new URL.
                        sServer = string.Empty;
                    }
                }
            }
        }

        public override bool Logon()
        {
            sErrorString = string.Empty;
            // Returns false without touching the session when CheckNetwork fails.
            if (!CheckNetwork())  return false;

            sUserID = string.Empty;
            bLogon = false;
            bInProcess = true;
            try
            {
                sUserID = SYSPROUtilities.Logon(sOperator, sOperatorPassword, sCompanyID, sCompanyPassword, eLanguage, elogDetail, eInstance, LogonXMLIn());
                // Set whenever the proxy call returns, whatever user ID text came back.
                bLogon = true;
            }
            catch (Exception ex)
            {
                sErrorString = ex.Message;
            }
            bInProcess = false;
            return bLogon;
        }

        public void LogonCallback(IAsyncResult ar)
        {
            Utility.utilitiesclass utilities = (Utility.utilitiesclass)ar.AsyncState;

            try
            {
                bLogon = true;
            }
            catch (Exception ex)
            {
                sErrorString = ex.Message;
            }
        }

        public override void Logoff()
        {
            if (sUserID.Length == 0) return;
            try
            {
                SYSPROUtilities.Logoff(sUserID);
            }
            catch (Exception ex)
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
                sQueryResult = SYSPROQuery.Query(sUserID, BO, XMLIn);
                // An empty or null reply is treated as an expired session, so the call is retried
                // once after a fresh logon. A second empty reply is returned as it is. The retry's
                // Logon also clears sErrorString.
                if (string.IsNullOrEmpty(sQueryResult))
                {
                    Logoff();
                    Logon();
                    sQueryResult = SYSPROQuery.Query(sUserID, BO, XMLIn);
                }
            }
            catch (Exception ex)
            {
                ProcessError(ex);
            }
            return sQueryResult;
        }

        public override string DoQueryRegCheck(string BO, string XMLIn)
        {
            string sQueryResultRegCheck = string.Empty;
            try
            {
                // No retry and no error reporting. Any exception yields an empty string.
                sQueryResultRegCheck = SYSPROQuery.Query(sUserID, BO, XMLIn);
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
                sAddResult = SYSPROSetup.Add(sUserID, BO, XMLParameters, XMLIn);
                // Uses the same single retry as DoQuery.
                if (string.IsNullOrEmpty(sAddResult))
                {
                    Logoff();
                    Logon();
                    sAddResult = SYSPROSetup.Add(sUserID, BO, XMLParameters, XMLIn);
                }
            }
            catch (Exception ex)
            {
                ProcessError(ex);
            }
            return sAddResult;
        }

        public override string DoPost(string BO, string XMLParameters, string XMLIn)
        {
            try
            {
                sPostResult = SYSPROTransaction.Post(sUserID, sBO, sXML, XMLIn);
                // Uses the same single retry as DoQuery.
                if (string.IsNullOrEmpty(sPostResult))
                {
                    Logoff();
                    Logon();
                    sPostResult = SYSPROTransaction.Post(sUserID, sBO, sXML, XMLIn);
                }
            }
            catch (Exception ex)
            {
                ProcessError(ex);
            }
            return sPostResult;
        }

        public override string DoQueuedPost(string BO, string XMLParameters, string XMLIn)
        {
            try
            {
                // Performs the same immediate Post as DoPost, with the same single retry.
                sPostResult = SYSPROTransaction.Post(sUserID, sBO, sXML, XMLIn);
                if (string.IsNullOrEmpty(sPostResult))
                {
                    Logoff();
                    Logon();
                    sPostResult = SYSPROTransaction.Post(sUserID, sBO, sXML, XMLIn);
                }
            }
            catch (Exception ex)
            {
                ProcessError(ex);
            }
            return sPostResult;
        }

        public override string DoQueuedCheck(string QueueID)
        {
            // Returns an empty string without calling any service.
            return string.Empty;
        }

        public override string DoFetch(string XMLIn)
        {
            sErrorString = string.Empty;
            sQueryResult = string.Empty;
            // The query and its retry both run inside the base's CheckLogon and CheckLogoff
            // bracket.
            if (!CheckLogon()) return string.Empty;

            bUserIDErr = false;
            bInProcess = true;
            try
            {
                sQueryResult = SYSPROQuery.Fetch(sUserID, XMLIn);
                if (string.IsNullOrEmpty(sQueryResult))
                {
                    Logoff();
                    Logon();
                    sQueryResult = SYSPROQuery.Fetch(sUserID, XMLIn);
                }
            }
            catch (Exception ex)
            {
                ProcessError(ex);
            }
            bInProcess = false;
            CheckLogoff();
            return sQueryResult;
        }

        public override string DoBuild(string BO, string XMLParameters)
        {
            sBuildResult = string.Empty;
            sErrorString = string.Empty;
            // Uses the same bracket and retry as DoFetch.
            if (!CheckLogon()) return string.Empty;

            bUserIDErr = false;
            bInProcess = true;
            try
            {
                sBuildResult = SYSPROTransaction.Build(sUserID, BO, XMLParameters);
                if (string.IsNullOrEmpty(sBuildResult))
                {
                    Logoff();
                    Logon();
                    sBuildResult = SYSPROTransaction.Build(sUserID, BO, XMLParameters);
                }
            }
            catch (Exception ex)
            {
                ProcessError(ex);
            }
            bInProcess = false;
            CheckLogoff();
            return sBuildResult;
        }

        public override string DoUpdate(string BO, string XMLParameters, string XMLIn)
        {
            sUpdateResult = string.Empty;
            sErrorString = string.Empty;
            // Uses the same bracket and retry as DoFetch.
            if (!CheckLogon()) return string.Empty;

            bUserIDErr = false;
            bInProcess = true;
            try
            {
                sUpdateResult = SYSPROSetup.Update(sUserID, BO, XMLParameters, XMLIn);
                if (string.IsNullOrEmpty(sUpdateResult))
                {
                    Logoff();
                    Logon();
                    sUpdateResult = SYSPROSetup.Update(sUserID, BO, XMLParameters, XMLIn);
                }
            }
            catch (Exception ex)
            {
                ProcessError(ex);
            }
            bInProcess = false;
            CheckLogoff();
            return sUpdateResult;
        }

        public clsSysproWeb()
        {
            VelnoviaWCF = false;
            // All four proxies exist from construction, so the Server setter can set their URLs at
            // once.
            SYSPROUtilities = new Utility.utilitiesclass();
            SYSPROQuery = new Query.queryclass();
            SYSPROTransaction = new Transactions.transactionclass();
            SYSPROSetup = new Setup.setupclass();
        }

        ~clsSysproWeb()
        {
            // The proxies are released only when the garbage collector finalizes this object.
            SYSPROUtilities.Dispose();
            SYSPROQuery.Dispose();
            SYSPROTransaction.Dispose();
            SYSPROSetup.Dispose();
        }
    }
}
