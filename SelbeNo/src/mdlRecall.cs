/*
 * Recalls a record's saved data from the server through SYSPRO business objects and loads it into
 * the global status, items, details, options and scans. Recall resolves the target ID into shared
 * static fields. FileCheck then asks EDIGCR, or EDIGCE as a fallback, whether a file exists and
 * whether its date and device match, and leaves the server file path and size in static fields.
 * When a download is needed, RetrieveSaved fetches and parses the file and calls UpdateStatus,
 * which posts the new status to EDIGCU. A successful recall ends by archiving files. Because all
 * state is static, FileCheck must run after Recall sets the ID fields, and two overlapping recalls
 * would overwrite each other's values.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO;
using SelbeNo.Utility;
using SelbeNo.Transactions;
using System.Xml;


namespace SelbeNo
{
	static class mdlRecall
	{
		/// <summary>
		/// Target of the current recall, set by Recall and read by FileCheck, RetrieveSaved and the
		/// archive step. chkFullID joins ID and split with a slash, so ID "1234" with split "2"
		/// becomes "1234/2".
		/// </summary>
		private static string chkID = string.Empty;
		private static string chkSplit = string.Empty;
		private static string chkFullID = string.Empty;
		private static string chkLevelCode = string.Empty;
        /// <summary>
        /// Filled from the last FileCheck reply: the server's date, its device name and the server
        /// file path. XMLFile is emptied when no download is needed.
        /// </summary>
        private static string RetDate = string.Empty;
        private static string RetHandheld = string.Empty;
        private static string XMLFile = string.Empty;

        /// <summary>
        /// Copies of the Recall flags so FileCheck can read them. bForce accepts any server date
        /// and keeps XMLFile even when date and device both match.
        /// </summary>
        private static bool bCheckForExport = false;
        private static bool bForce = false;

        /// <summary>
        /// How FileCheck ended: Valid lets Recall continue, Abort stops the recall, and NotFound
        /// lets Recall try the exported file when export checking is on.
        /// </summary>
        private enum eCheckReturn
        {
            Valid = 0,
            Abort,
            NotFound
        };

        /// <summary>
        /// Chooses the business object FileCheck queries: EDIGCR for saved files, EDIGCE for
        /// exported ones.
        /// </summary>
        private enum eCheck
        {
            eCheckSaved = 0,
            eCheckExport
        };

        private enum eErrorType
        {
            None = 0,
            DateError,
            HandheldError,
            DateAndHandheld,
            FileError,
            NoFile
        };

        /// <summary>
        /// Set by FileCheck while parsing; when several checks fail, the last one assigned decides
        /// which prompt is shown. lFileBytes holds the reported file size and picks the download
        /// method in RetrieveSaved.
        /// </summary>
        private static eErrorType ErrorType;
        private static long lFileBytes;

		#region Recall Functions

		/// <summary>
		/// Recalls the current status record with no export fallback, no forcing and no clearing.
		/// </summary>
		public static bool Recall()
		{
			return Recall(string.Empty, false, false, false, false);
		}

		/// <summary>
		/// Same as the full overload with Clear false, so the details and scans in a retrieved file
		/// are loaded.
		/// </summary>
		public static bool Recall(string sID, bool CheckForExport, bool Force, bool Update)
		{
            return Recall(sID, CheckForExport, Force, Update, false);
		}

        public static bool Recall(string sID, bool CheckForExport, bool Force, bool Update, bool Clear)
        {
            // When sID does not split into ID and split, the current status ID is used;
            // chkLevelCode is only set on this path and is otherwise left empty.
            chkLevelCode = string.Empty;
            // chkID and chkSplit are static, so when SplitID fails and there is no current ID,
            // they hold whatever SplitID or an earlier recall left in them.
            if (!GlobalInfo.Status.SplitID(sID, ref chkID, ref chkSplit))
                if (GlobalInfo.Status.ID != null) if (GlobalInfo.Status.ID.Length > 0)
                    {
                        chkID = GlobalInfo.Status.BaseID;
                        chkSplit = GlobalInfo.Options.Split;
                        chkLevelCode = GlobalInfo.Options.LevelCode;
                    }

            if (chkSplit.Length > 0) chkFullID = chkID + '/' + chkSplit;
            else chkFullID = chkID;

            bCheckForExport = CheckForExport;
            bForce = Force;

            bool bAns;

            // Keeps the SYSPRO session open across the one or two checks and any download; it is
            // reset just before returning.
            GlobalInfo.SYSPRO.StayConnected = true;
            
            // Cleared so that the eVerify shortcut in FileCheck, which returns Valid without
            // reading a reply, leads to success with no download.
            XMLFile = string.Empty;

            bAns = false;

            // Abort leaves bAns false, so neither loading nor archiving happens.
            switch(FileCheck(eCheck.eCheckSaved))
            {
                case eCheckReturn.Valid:
                    bAns = true;
                    // An empty XMLFile here means the server copy matched this device on both date
                    // and name, so the local data is kept as it is.
                    if (XMLFile.Length > 0)
                        bAns = RetrieveSaved(XMLFile,Clear);
                    if (bAns)
                    {
                        // A cleared recall loads only items and options, so the record starts over
                        // as new; otherwise it resumes as in process.
                        if (Clear)
                            GlobalInfo.Status.UpdateState = clsStatus.eState.eStateNew;
                        else
                            GlobalInfo.Status.UpdateState = clsStatus.eState.eStateInProcess;
                    }
                    break;
                case eCheckReturn.NotFound:
                    // Reached when the saved check found no file while CheckForExport was set, or
                    // when the reply failed validation, which FileCheck also reports as NotFound.
                    if (CheckForExport)
                    {
                        if (FileCheck(eCheck.eCheckExport) == eCheckReturn.Valid)
                        {
                            if (XMLFile.Length == 0)
                                bAns = true;
                            else
                            {
                                // The local entry for this ID is dropped before the exported file
                                // replaces it.
                                GlobalInfo.Status.Delete(chkFullID);
                                bAns = GlobalInfo.Individual.RetrieveAndLoad(XMLFile,Update);
                            }
                        }
                    }
                    break;
            }
            // Archiving runs only after a successful recall and uses the level code resolved
            // above, which is empty unless the current ID was used.
            if (bAns)
                gmdlUpdate.ArchiveAllFiles(GlobalInfo.gblSystem,chkID,chkSplit,chkLevelCode, "Archiving " + GlobalInfo.gblMsg);
                            
            GlobalInfo.SYSPRO.StayConnected = false;

            // Also hides the progress message left showing by RetrieveSaved.
            GlobalInfo.gblMessage.HideMessage();
            return bAns;
		}
		
		#endregion    
		
		#region Functions Valid only with SYSPRO
		
		/// <summary>
		/// Asks the server about the target file and judges the answer. It returns Valid when the
		/// file may be used: XMLFile is then set so it is downloaded, or empty when the local copy
		/// already matches. It returns Abort after a failed query, an unreadable reply or a
		/// declined prompt. It returns NotFound when no file exists and an export check is pending,
		/// or when the reply did not validate.
		/// </summary>
		private static eCheckReturn FileCheck(eCheck Which)
		{
            // The eVerify program skips the server check entirely and leaves XMLFile as the caller
            // set it.
            if (GlobalInfo.gblProgram == gclsInfo.eProgram.eVerify)
                return eCheckReturn.Valid;

            string CheckMessage = string.Empty;
            string BusinessObject = string.Empty;
            if (Which == eCheck.eCheckExport)
            {
                CheckMessage = "Checking Exported " + GlobalInfo.gblMsg;
                BusinessObject = "EDIGCE";
            }
            else
            {
                CheckMessage = "Checking Saved " + GlobalInfo.gblMsg;
                BusinessObject = "EDIGCR";
            }

            GlobalInfo.gblMessage.Message = CheckMessage;
            GlobalInfo.gblMessage.ShowMessage();

            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;

            gclsXML XMLObj = new gclsXML("FileInformation");
            XMLObj.AddTag("Request", "Check");
            XMLObj.AddTag("System", GlobalInfo.gblSystem);
            XMLObj.AddTag("ID", chkID);
            XMLObj.AddTag("Split", chkSplit);
            XMLObj.AddTag("LevelCode", chkLevelCode);
            XMLObj.Close();

            string TryXMLString = GlobalInfo.SYSPRO.TryQuery(BusinessObject, XMLObj.XMLString);

            GlobalInfo.gblMessage.HideMessage();
            

            // An empty reply is treated as a failed query, and the SYSPRO error text is shown.
            if (TryXMLString.Length == 0)
            {
                Window.mBoxError("Unable to Check " + GlobalInfo.gblMsg + " : " + chkID + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString, GlobalInfo.gblSystemName);
                return eCheckReturn.Abort;
            }

            XmlDocument xdY = new XmlDocument();

            try
            {
				xdY.Load(new StringReader(TryXMLString));
            }
            catch (System.Exception ex)
            {
                Window.mBoxError("Unable to Check " + GlobalInfo.gblMsg + " : " + chkID + GlobalInfo.CrLf + ex.Message, GlobalInfo.gblSystemName);
                return eCheckReturn.Abort;
            }

            // Stays at this default unless a FileInformation root is found, so a reply with any
            // other root ends in NotFound below.
            string strRet = "Invalid Information Returned";
            int iValid = 0;
            RetDate = string.Empty;
            RetHandheld = string.Empty;
            XMLFile = string.Empty;
            ErrorType = eErrorType.None;
            lFileBytes = 0;

            XmlNode xNode;

            foreach (XmlNode xNode_loopVariable in xdY.ChildNodes)
            {
                xNode = xNode_loopVariable;
                if (xNode.Name == "FileInformation")
                {
                    XmlNode xSub = null;
                    strRet = string.Empty;
                    foreach (XmlNode xSub_loopVariable in xNode.ChildNodes) {
                        xSub = xSub_loopVariable;
                        XmlElement xElement;
                        switch (xSub.Name)
                        {
                            case "Error":
                                switch (xSub.InnerText)
                                {
                                    case "FileError":
                                        ErrorType = eErrorType.FileError;
                                        break;
                                    case "NoFile":
                                        ErrorType = eErrorType.NoFile;
                                        break;
                                }
                                break;
                            case "ErrorDescription":
                                strRet = xSub.InnerText;
                                break;
                            case "Info":
                                xElement = null;
                                foreach (XmlElement xElement_loopVariable in xSub.ChildNodes) {
                                    xElement = xElement_loopVariable;
                                    switch (xElement.Name)
                                    {
                                        case "ID":
                                            // The server must echo the full ID, split included; a
                                            // mismatch is reported through strRet.
                                            if (chkFullID != xElement.InnerText)
                                            {
                                                strRet = GlobalInfo.gblMsg + " ID Mismatch";
                                            }
                                            break;
                                        case "Date":
                                            RetDate = xElement.InnerText;
                                            // The date is compared as text against the status
                                            // Saved value; with Force, any date counts as a match.
                                            if (!bForce && RetDate != GlobalInfo.Status.Saved.ToString())
                                                ErrorType = eErrorType.DateError;
                                            else
                                                iValid += 1;
                                            break;
                                        case "Handheld":
                                            RetHandheld = xElement.InnerText;
                                            // iValid reaches 2 only when both date and device name
                                            // match, one point each.
                                            if (RetHandheld == gmdlUtility.DeviceUserName)
                                                iValid += 1;
                                            else
                                                ErrorType = eErrorType.HandheldError;
                                            break;
                                        case "File":
                                            XMLFile = xElement.InnerText;
                                            break;
                                        case "Bytes":
                                            lFileBytes = Convert.ToInt64(xElement.InnerText); 
                                            break;
                                    }
                                }
                                break;
                        }
                    }
                }
            }

            // Example: date and device both match, so iValid is 2 and, unforced, XMLFile is
            // emptied, which makes Recall skip the download.
            if (iValid == 2 && !bForce)
                XMLFile = string.Empty;

            string Msg = string.Empty;
            bool bError = true;

            // Prompts take priority over strRet: when an error type is set, an ErrorDescription is
            // never shown.
            switch (ErrorType)
            {
                // With no current ID there is nothing to fall back on, so only an information box
                // is shown and the check aborts.
                case eErrorType.FileError:
                    if (GlobalInfo.Status.ID.Length == 0)
                    {
                        Msg = "Error Reading Save File";
                        bError = false;
                    }
                    else
                        Msg = "Error Reading Save File" + GlobalInfo.CrLf + "Continue with handheld information?";
                    break;

                case eErrorType.NoFile:
                    // With export checking on, a missing saved file returns NotFound at once, with
                    // no prompt, so Recall can try EDIGCE.
                    if (bCheckForExport)
                        return eCheckReturn.NotFound;
                    else if (GlobalInfo.Status.ID.Length == 0)
                    {
                        Msg = "Save file not found";
                        bError = false;
                    }
                    else
                        Msg = "Save file not found" + GlobalInfo.CrLf + "Continue with handheld information?";
                    break;

                // Answering Yes returns Valid with XMLFile still set, so the server copy is
                // downloaded over the local data.
                case eErrorType.DateError:
                    Msg = "Date does not match" + GlobalInfo.CrLf + "Continue with server information?";
                    break;

                case eErrorType.HandheldError:
                    Msg = "Device Name does not match" + GlobalInfo.CrLf + "Continue with server information?";
                    break;
            }

            if (Msg.Length > 0)
            {
                if (bError)
                {
                    // No is the default button; any answer other than Yes aborts.
                    if (MessageBoxF.Show(Msg, "Information Recall", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        return eCheckReturn.Valid;
                }
                else
                {
                    MessageBox.Show(Msg, "Information Recall", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                }
                return eCheckReturn.Abort;
            }

            // Reached only when no prompt applied: a missing root, an ErrorDescription or an ID
            // mismatch yields NotFound after the error box.
            if (strRet.Length > 0)
            {
                Window.mBoxError("Unable to Validate " + GlobalInfo.gblMsg + " : " + chkFullID + GlobalInfo.CrLf + strRet, "Save File Recall");
                return eCheckReturn.NotFound;
            }

            return eCheckReturn.Valid;
		}
		
		public static bool UpdateStatus(string newStatus)
		{
			return UpdateStatus(newStatus,true,null);
    }

    public static bool UpdateStatus(string newStatus, bool DisplayError)
    {
        return UpdateStatus(newStatus, DisplayError, null);
    }

    /// <summary>
    /// Sends a status change for each ID to EDIGCU. When IDList is null, only the current status ID
    /// is sent. Split comes from the ID being sent, LevelCode from the current options.
    /// </summary>
    public static bool UpdateStatus(string newStatus, bool DisplayError, System.Collections.Generic.List<string> IDList)
    {
			GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;

        System.Collections.Generic.List<string> thisID = IDList;
        if (thisID == null)
        {
            thisID = new System.Collections.Generic.List<string>();
            thisID.Add(GlobalInfo.Status.ID);
        }

        GlobalInfo.gblMessage.ShowMessage("Status Update");

        string thisChkID = string.Empty;
        string thisChkSplit = string.Empty;

        gclsXML XMLObj = new gclsXML("UpdateStatus");
        XMLObj.AddTag("System", GlobalInfo.gblSystem);
        XMLObj.AddTag("Status", newStatus);
        XMLObj.AddTag("Station", GlobalInfo.Info.Station);

        // Each ID becomes its own Reference level. An ID that SplitID accepts is sent as ID, Split
        // and LevelCode; any other ID is sent whole as ID.
        foreach (string ID in thisID)
        {
            XMLObj.AddLevel("Reference");

            if (GlobalInfo.Status.SplitID(ID,ref thisChkID, ref thisChkSplit))
            {
                XMLObj.AddTag("ID", thisChkID);
                XMLObj.AddTag("Split", thisChkSplit);
                XMLObj.AddTag("LevelCode", GlobalInfo.Options.LevelCode);
            }
            else
                XMLObj.AddTag("ID", ID);

            XMLObj.EndLevel();
        }
        XMLObj.Close();
			
			string TryXMLString = string.Empty;
			
    // Posts up to five times and stops at the first non-empty reply, with no pause between tries.
    // Five empty replies mean failure.
    for (int i = 0; i < 5; i++)
        {
            if (TryXMLString.Length == 0)
                TryXMLString = GlobalInfo.SYSPRO.Post("EDIGCU", XMLObj.XMLString);
            else
                break;
        }
			
        GlobalInfo.gblMessage.HideMessage();

        if (TryXMLString.Length == 0)
        {
            if (DisplayError)
                Window.mBoxError("Unable to update status" + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString, "Status Update");
            return false;
        }
        return true;
		}
		
		#endregion

        #region Functions Valid only with SQL

        /// <summary>
        /// Downloads the server file to a fixed temp path and loads its sections into the globals.
        /// Returns true only when a Saved root is found and its status loads; on success it also
        /// posts the status "Handheld".
        /// </summary>
        private static bool RetrieveSaved(string RemoteFile, bool Clear)
        {
            bool bAns = false;

            GlobalInfo.gblMessage.Message = "Retrieving " + GlobalInfo.gblMsg;
            GlobalInfo.gblMessage.ShowMessage();

            string LocalFile = null;
            // The fixed name means each retrieval overwrites the previous local copy.
            LocalFile = gmdlMain.TempDir + "Saved.xml";

            bool bRead = false;
            // Files above 500000 bytes go through the binary download, which is given the size
            // reported by FileCheck; smaller files use the plain retrieval.
            if (lFileBytes > 500000)
            {
                bRead = gmdlUpdate.RetrieveBinaryFile(LocalFile, RemoteFile, "Retrieving : " + chkFullID, (int)lFileBytes, false);
            }
            else
            {
                bRead = gmdlUpdate.RetrieveFile(LocalFile, RemoteFile, "Retrieving : " + chkFullID);
            }
            if (!bRead)
                return bAns;

            XmlDocument xdx = new XmlDocument();

            // A load failure is swallowed. The document then has no Saved root, so strRet keeps
            // its default and the error box below reports it.
            try
            {
                xdx.Load(LocalFile);
            }
            catch
            {
            }

            string strRet = "Invalid Information Returned";

            XmlNode xNode;

            foreach (XmlNode xNode_loopVariable in xdx.ChildNodes)
            {
                xNode = xNode_loopVariable;
                if (xNode.Name == "Saved")
                {
                    XmlNode xSub = null;
                    // The existing entry named by the file's ID attribute is removed before its
                    // sections are loaded.
                    GlobalInfo.Status.Delete(xNode.Attributes["ID"].Value);
                    strRet = string.Empty;
                    foreach (XmlNode xSub_loopVariable in xNode.ChildNodes) {
                        xSub = xSub_loopVariable;
                        switch (xSub.Name)
                        {
                            case "Status":
                                // A status that fails to load returns false at once, without the
                                // error box, and leaves in place any sections already read.
                                if (!GlobalInfo.Status.FromXML(xSub)) return bAns; 
                                break;

                            // Non-Stock and Bin sections are passed over without loading.
                            case "Non-Stock":
                                break;

                            case "Items":
                                // Items always load, with Clear passed through; Details and Scans
                                // load only when not clearing.
                                GlobalInfo.Items.FromXML(xSub, Clear);
                                break;

                            case "Details":
                                if (!Clear)
                                    GlobalInfo.Details.FromXML(xSub);
                                break;

                            case "Options":
                                GlobalInfo.Options.FromXML(xSub);
                                break;

                            case "Scans":
                                if (!Clear)
                                    GlobalInfo.Scans.FromXML(xSub);
                                break;

                            case "Bin":
                                break;
                        }
                    }
                }
            }

            if (strRet.Length > 0)
            {
                Window.mBoxError("Invalid File Retrieved" + GlobalInfo.CrLf + strRet, GlobalInfo.gblSystemName);
                return false;
            }

            // The result of the status update is not checked; a failure shows its own error box,
            // but the retrieval still counts as successful.
            UpdateStatus("Handheld");

            return true;

        }

        #endregion

    }
}
