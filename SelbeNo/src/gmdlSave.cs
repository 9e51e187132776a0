/*
 * Saves the current session to the server. SaveData writes the header, status, items, details,
 * options and scans into a local XML file. It uploads the file with SaveXML, registers the upload
 * with StoreInfo and, if asked, marks the status as saved. SaveXML posts the file in
 * 500,000-character chunks: it takes the server file name from the first response and sends later
 * chunks as appends to that name. Both the upload and the store request are retried up to five
 * times while they return empty. SaveToFile is a separate helper that writes text to a local file.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace SelbeNo
{
    static class gmdlSave
    {

        static public bool SaveData()
        {
            // The one-argument form always updates the status after a successful store.
            return SaveData(true);
        }

        static public bool SaveData(bool SetStatus)
        {
            // Assumes that any ItemDetail that is the last one saved has a quantity filled in.

            GlobalInfo.gblMessage.ShowMessage("Saving...");

            // connect once, share socket
            GlobalInfo.SYSPRO.StayConnected = true;

            string FileName = gmdlMain.TempDir + "Save.xml";

            // Runs before the header is written; the header reads Status.Saved for its Date
            // attribute.
            GlobalInfo.Status.SetSaved();

            // Header info
            gclsXML sData = new gclsXML();
            sData.Start(FileName, "Saved", true);
            sData.AddAttribute("System", GlobalInfo.gblSystem);
            sData.AddAttribute("ID", GlobalInfo.Status.ID);
            sData.AddAttribute("Split", GlobalInfo.Options.Split);
            sData.AddAttribute("LevelCode", GlobalInfo.Options.LevelCode);
            sData.AddAttribute("Date", GlobalInfo.Status.Saved.ToString());

            // Handheld info
            sData.AddHandheld(true);
            sData.EndTag(false);

            // Status
            GlobalInfo.Status.ToXML(sData);

            // Items
            GlobalInfo.Items.ToXML(sData);

            // Details
            GlobalInfo.Details.ToXML(sData);

            // Options
            GlobalInfo.Options.ToXML(sData);

            // Scans
            GlobalInfo.Scans.ToXML(sData);

            sData.LineEnd();
            sData.Close();

            // Write out the scans
            // Save person chosen split/level so if crashes the scans are there when back in.
            string strXML = string.Empty;
            int ctrNum = 0;
            string fileName = string.Empty;
            // Up to five upload attempts, stopping at the first non-empty result. SaveXML returns
            // empty both when a post fails and when no file name can be read from the response.
            for (; strXML == "" && ctrNum < 5; ctrNum++)
            {
                strXML = SaveXML(FileName, "Saving...");
            }

            // From here fileName holds an error message rather than a file name; if it is still
            // empty at the end, the save succeeded.
            if (!string.IsNullOrEmpty(strXML))
            {
                if (StoreInfo(strXML, "Save"))
                {
                    if (SetStatus)
                    {
                        // The state moves to in-process only when the status update succeeds;
                        // otherwise the error is reported and false is returned.
                        if (mdlRecall.UpdateStatus("Saved", false))
                        {
                            GlobalInfo.Status.State = clsStatus.eState.eStateInProcess;
                        }
                        else
                        {
                            fileName = "Error updating status to saved";
                        }
                    }
                }
                else
                {
                    fileName = "Error storing save data";
                }
            }
            else
            {
                fileName = "Error saving data";
            }
            GlobalInfo.gblMessage.HideMessage();

            if (!string.IsNullOrEmpty(fileName))
            {
                // The message is combined with the last SYSPRO error string, shown only after the
                // progress message has been hidden.
                Window.mBoxError(fileName + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString);
                return false;
            }

            return true;
        }

        static public string SaveXML(string LocalFile, string Message)
        {
            // Set up SaveXML request
            gclsXML SaveXML = new gclsXML("SaveXML");
            // The first chunk goes with a bare request, with no Append or FileName tags.
            SaveXML.Close();
            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Status.Company;

            FileInfo SaveFileInfo = new FileInfo(LocalFile);

            // Read file and send file in 500K chunks
            // Call iptSaveXML_Insert_Data for each chunk: StrXML

            string fileName = string.Empty;
            using (TextReader SaveFile = new StreamReader(LocalFile))
            {
                string tmpString = string.Empty;
                fileName = string.Empty;
                char[] Buffer = new char[500000];

                long iSize = SaveFileInfo.Length;
                long iOffset = 0;
                int iDataSize = 0;
                // Sets the progress total. Example: a file of 1,200,000 length gives 3, so the
                // message reads "Saving...(1/3)". The loop ends when the offset reaches the length
                // or when Read returns 0.
                double iDataCount = System.Math.Ceiling(iSize / 500000.0);
                long i = 0;
                string strXML = string.Empty;

                while (iOffset < iSize)
                {
                    i += 1;
                    // From the second chunk on, the request asks the server to append to the file
                    // named in the first response.
                    if (i == 2)
                    {
                        // Append to file from now on
                        SaveXML = new gclsXML("SaveXML");
                        SaveXML.AddTag("Append", "Yes");
                        SaveXML.AddTag("FileName", fileName);
                        SaveXML.Close();
                    }
                    if (iDataCount > 1d)
                    {
                        GlobalInfo.gblMessage.Message = Message + "(" + i.ToString() + "/" + iDataCount.ToString() + ")";
                    }
                    iDataSize = SaveFile.Read(Buffer, 0, 500000);
                    if (iDataSize == 0)
                    {
                        // End of file
                        iOffset = iSize;
                    }
                    else
                    {
                        iOffset += iDataSize;
                        tmpString = new string(Buffer, 0, iDataSize);
                        strXML = GlobalInfo.SYSPRO.Post("EDISXF", SaveXML.XMLString, tmpString);
                        // An empty response aborts the upload and clears the name, so the caller
                        // sees failure.
                        if (string.IsNullOrEmpty(strXML))
                        {
                            // Error
                            fileName = string.Empty;
                            break;
                        }
                        else
                        {
                            // OK
                            if (string.IsNullOrEmpty(fileName))
                            {
                                fileName = FindFileName(strXML);
                            }
                        }
                    }
                }
                SaveFile.Close();
                return fileName;
            }
        }

        /// <summary>
        /// Parses a response and returns the text of the FileName child under a top-level
        /// SaveXMLResponse node. It returns empty on a parse error or when no such node exists.
        /// Setting XmlResolver to null stops the loader from resolving external resources.
        /// </summary>
        static string FindFileName(string XMLIn)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.Load(new StringReader(XMLIn));
            }
            catch
            {
                return string.Empty;
            }

            foreach (XmlNode TmpNode in xmlDoc.ChildNodes)
            {
                if (TmpNode.Name == "SaveXMLResponse")
                {
                    foreach (XmlElement SenNode in TmpNode.ChildNodes)
                    {
                        if (SenNode.Name == "FileName")
                        {
                            return SenNode.InnerText;
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds a Store request naming the uploaded server file and the save type, posts it to
        /// EDIGCS up to five times, and returns true once any response is non-empty.
        /// </summary>
        static public bool StoreInfo(string XMLFile, string sType)
        {
            gclsXML StoreInfo = new gclsXML("Store");

            // Now add the GCS
            StoreInfo.AddTag("System", GlobalInfo.gblSystem);
            // Uses BaseID here, while the save file header uses Status.ID.
            StoreInfo.AddTag("ID", GlobalInfo.Status.BaseID);
            StoreInfo.AddTag("Split", GlobalInfo.Options.Split);
            StoreInfo.AddTag("LevelCode", GlobalInfo.Options.LevelCode);
            StoreInfo.AddTag("Extra", GlobalInfo.Status.Extra);
            StoreInfo.AddTag("File", XMLFile);
            StoreInfo.AddTag("Type", sType);

            StoreInfo.Close();

            string strXML = string.Empty;
            for (int NumberOfTimes = 0; string.IsNullOrEmpty(strXML) && NumberOfTimes < 5; NumberOfTimes++)
            {
                strXML = GlobalInfo.SYSPRO.Post("EDIGCS", StoreInfo.XMLString);
            }
            return !string.IsNullOrEmpty(strXML);
        }

        static public string SaveToFile(string Info, string Name)
        {
            return SaveToFile(Info, Name, string.Empty, string.Empty);
        }

        static public string SaveToFile(string Info, string Name, string Extension)
        {
            return SaveToFile(Info, Name, Extension, string.Empty);
        }

        /// <summary>
        /// The path is built by plain concatenation, so Folder or SystemDir must already end with a
        /// separator. Example: empty Folder, Name "log", no extension gives SystemDir + "log.txt".
        /// Any exception while writing returns an empty string instead of the path.
        /// </summary>
        static public string SaveToFile(string Info, string Name, string Extension, string Folder)
        {
            // Save info into file
            string FileName = string.Empty;

            if (string.IsNullOrEmpty(Folder))
            {
                FileName = gmdlMain.SystemDir;
            }
            else
            {
                FileName = Folder;
            }

            FileName += Name;
            if (string.IsNullOrEmpty(Extension))
            {
                FileName += ".txt";
            }
            else
            {
                FileName += "." + Extension;
            }

            try
            {
                using (StreamWriter file = new StreamWriter(FileName))
                {
                    file.Write(Info);
                    file.Close();
                }
            }
            catch
            {
                FileName = string.Empty;
            }

            return FileName;
        }
    }
}
