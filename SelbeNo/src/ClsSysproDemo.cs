/*
 * Implements the client contract without a server. Logon always succeeds with a fixed user ID. The
 * query, post, build, update and add calls each return the text of a Demo_<object>.xml file from
 * the system directory and keep it in the matching result field. The base class saves real
 * responses under the same name pattern when demo setup mode is on.
 */
using System;
using System.IO;
using System.Web.Services.Protocols;
using System.Windows.Forms;

using SelbeNo.Utility;

namespace SelbeNo
	{
    public class clsSysproDemo : clsSysproBase
        {
        public override string Server
            {
            get { return sServer; }
            set { sServer = value; }
            }

        /// <summary>
        /// Always succeeds: it clears the error, sets a fixed user ID and marks the session logged
        /// on, so CheckLogonDetailed never reports a logon failure for this client.
        /// </summary>
        public override bool Logon()
            {
            sErrorString = string.Empty;
            sUserID = "1234567890";
            bLogon = true;
            return bLogon;
            }

        public override void Logoff()
            {
            bLogon = false;
            sUserID = string.Empty;
            }

        /// <summary>
        /// Returns the text unchanged unless it begins with the 11-character "&lt;exception&gt;"
        /// tag; then it moves the inner text into sErrorString and returns empty. Length - 23 drops
        /// 11 leading and 12 trailing characters: "&lt;exception&gt;Bad&lt;/exception&gt;" (26
        /// chars) gives Substring(11, 3) = "Bad".
        /// </summary>
        private string CheckForException(string Info)
            {
            if (Info == null)
                return string.Empty;
            if (Info.StartsWith("<exception>"))
                {
                sErrorString = Info.Substring(11, Info.Length - 23);
                return string.Empty;
                }
            return Info;
            }
        /// <summary>
        /// The file name comes from the shared sBO field that the base wrappers set, joined to the
        /// system directory, "Demo_" and ".xml". Any failure to open or read the file is swallowed
        /// and yields an empty string.
        /// </summary>
        private object ReadDemo(string BO)
            {
            string result = string.Empty;
            try
                {
                using (StreamReader sr = new StreamReader(gmdlMain.SystemDir + "Demo_" + sBO + ".xml"))
                    {
                    result = sr.ReadToEnd();
                    sr.Close();
                    }
                }

            catch
                {
                }
            return result;
            }

        public override string DoQuery(string BO, string XMLIn)
            {
            sQueryResult = ReadDemo(BO).ToString();
            return sQueryResult;
            }
        public override string DoQueryRegCheck(string BO, string XMLIn)
            {
            return ReadDemo(BO).ToString();
            }

        /// <summary>
        /// Returns the text of the last DoQuery instead of reading a file.
        /// </summary>
        public override string DoFetch(string XMLIn)
            {
            return sQueryResult;
            }

        public override string DoPost(string BO, string XMLParameters, string XMLIn)
            {
            sPostResult = ReadDemo(BO).ToString();
            return sPostResult;
            }

        public override string DoQueuedPost(string BO, string XMLParameters, string XMLIn)
            {
            sPostResult = ReadDemo(BO).ToString();
            return sPostResult;
            }

        public override string DoQueuedCheck(string QueueID)
            {
            sPostResult = string.Empty;
            return sPostResult;
            }

        public override string DoBuild(string BO, string XMLParameters)
            {
            sBuildResult = ReadDemo(BO).ToString();
            return sBuildResult;
            }

        public override string DoUpdate(string BO, string XMLParameters, string XMLIn)
            {
            sUpdateResult = ReadDemo(BO).ToString();
            return sUpdateResult;
            }

        public override string DoAdd(string BO, string XMLParameters, string XMLIn)
            {
            sAddResult = ReadDemo(BO).ToString();
            return sAddResult;
            }
        }
    }
