using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace SelbeNo
{
    /// <summary>
    /// Moves files between the device and the server's file area over the server connection
    /// (GlobalInfo.SYSPRO), and runs the query, resource, list, sound and program updates.
    /// Remote names are relative to the server's file area (either separator), or the names the
    /// server returned for its documents.
    /// </summary>
    // Query EDIGXF, XMLIn <RetrieveXML><Request/>...</RetrieveXML>; the reply is
    // <RetrieveXMLResponse>...</RetrieveXMLResponse>, or one holding <ErrorDescription/> (for
    // example when the file or folder isn't there).
    //   Retrieve: <FileName/><Offset/><MaxBytes>500000</MaxBytes> gives <FileName/><Bytes/> (the
    //             whole file's size) <Offset/><Data/> (base64 of up to MaxBytes bytes from
    //             Offset; empty at the end). The pieces are asked for until Bytes have come.
    //   List:     <Folder/> (Query, Resources, Sounds, Program) gives one
    //             <File><FileName/><Bytes/></File> per file in it (the name without the folder).
    //   Check:    nothing more; any reply without an error means the service is there.
    // Post EDIAXF, parameters <ArchiveXML>: <FileName/>[<Type/><Folder/>[<LevelCode/>]], or
    // <System/><ID/><Split/><LevelCode/> for every file of that document. The reply is not read.
    static class gmdlUpdate
    {
        private const string RetrieveBO = "EDIGXF";
        private const string ArchiveBO = "EDIAXF";
        private const int PieceBytes = 500000;

        #region Retrieve
        /// <summary>
        /// RemoteFile may be a comma-separated list: each name is tried in turn and the first one
        /// the server has is saved as LocalFile. With an empty Message nothing is shown, not even
        /// the failure, so callers can try another place.
        /// </summary>
        public static bool RetrieveFile(string LocalFile, string RemoteFile, string Message)
        {
            string ErrorMessage = string.Empty;
            foreach (string Remote in RemoteFile.Split(','))
            {
                if (Retrieve(LocalFile, Remote.Trim(), Message, 0, false, ref ErrorMessage))
                    return true;
            }
            ShowError("Unable to retrieve " + RemoteFile, ErrorMessage, Message);
            return false;
        }

        /// <summary>
        /// Retrieves one file whose size is known (Bytes), showing the piece count; with Append the
        /// file is added to the end of LocalFile instead of replacing it.
        /// </summary>
        public static bool RetrieveBinaryFile(string LocalFile, string RemoteFile, string Message, int Bytes, bool Append)
        {
            string ErrorMessage = string.Empty;
            if (Retrieve(LocalFile, RemoteFile, Message, Bytes, Append, ref ErrorMessage))
                return true;
            ShowError("Unable to retrieve " + RemoteFile, ErrorMessage, Message);
            return false;
        }

        /// <summary>
        /// Asks for the pieces in order until the file's size is reached. LocalFile is written only
        /// once every piece has come, so a missing or broken transfer leaves it as it was.
        /// </summary>
        private static bool Retrieve(string LocalFile, string RemoteFile, string Message, long Bytes, bool Append, ref string ErrorMessage)
        {
            bool bShow = !string.IsNullOrEmpty(Message);
            if (bShow)
                GlobalInfo.gblMessage.ShowMessage(Message);

            try
            {
                using (MemoryStream Data = new MemoryStream())
                {
                    long iSize = Bytes;
                    int iPiece = 0;
                    do
                    {
                        iPiece++;
                        if (bShow && iSize > PieceBytes)
                            GlobalInfo.gblMessage.Message = Message + "(" + iPiece.ToString() + "/" + Math.Ceiling((double)iSize / PieceBytes).ToString() + ")";

                        gclsXML Request = new gclsXML("RetrieveXML");
                        Request.AddTag("Request", "Retrieve");
                        Request.AddTag("FileName", RemoteFile);
                        Request.AddTag("Offset", Data.Length.ToString());
                        Request.AddTag("MaxBytes", PieceBytes);
                        Request.Close();

                        XmlNode Reply = Response(GlobalInfo.SYSPRO.TryQuery(RetrieveBO, Request.XMLString), ref ErrorMessage);
                        if (Reply == null)
                            return false;

                        byte[] Piece = new byte[0];
                        foreach (XmlNode Node in Reply.ChildNodes)
                        {
                            switch (Node.Name)
                            {
                                case "Bytes":
                                    iSize = Convert.ToInt64(Node.InnerText);
                                    break;
                                case "Data":
                                    Piece = Convert.FromBase64String(Node.InnerText);
                                    break;
                            }
                        }
                        // A piece that brings nothing ends the transfer, so a file that shrank
                        // on the server cannot keep the loop going.
                        if (Piece.Length == 0)
                            break;
                        Data.Write(Piece, 0, Piece.Length);
                    }
                    while (Data.Length < iSize);

                    using (FileStream Local = new FileStream(LocalFile, Append ? FileMode.Append : FileMode.Create))
                    {
                        Data.WriteTo(Local);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                return false;
            }
            finally
            {
                if (bShow)
                    GlobalInfo.gblMessage.HideMessage();
            }
        }

        /// <summary>
        /// The names of the files in a folder of the server's file area, or null when the server
        /// can't be asked (the error is then in ErrorMessage).
        /// </summary>
        private static List<string> ListFiles(string Folder, ref string ErrorMessage)
        {
            gclsXML Request = new gclsXML("RetrieveXML");
            Request.AddTag("Request", "List");
            Request.AddTag("Folder", Folder);
            Request.Close();

            XmlNode Reply = Response(GlobalInfo.SYSPRO.TryQuery(RetrieveBO, Request.XMLString), ref ErrorMessage);
            if (Reply == null)
                return null;

            List<string> Files = new List<string>();
            foreach (XmlNode Node in Reply.ChildNodes)
            {
                if (Node.Name == "File")
                {
                    foreach (XmlNode Sub in Node.ChildNodes)
                    {
                        if (Sub.Name == "FileName")
                            Files.Add(Sub.InnerText);
                    }
                }
            }
            return Files;
        }

        /// <summary>
        /// Brings every file of a folder of the server's file area into LocalDir; false (after
        /// showing why) when the folder can't be listed or a file can't be retrieved.
        /// </summary>
        private static bool UpdateFolder(string Folder, string LocalDir, string Message)
        {
            string ErrorMessage = string.Empty;
            GlobalInfo.gblMessage.ShowMessage(Message);
            List<string> Files = ListFiles(Folder, ref ErrorMessage);
            GlobalInfo.gblMessage.HideMessage();
            if (Files == null)
            {
                ShowError("Unable to list " + Folder, ErrorMessage, Message);
                return false;
            }

            foreach (string Name in Files)
            {
                if (!RetrieveFile(LocalDir + Name, Folder + Path.DirectorySeparatorChar + Name, Message + " : " + Name))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The reply's top element when it is a RetrieveXMLResponse without an error; otherwise
        /// null with the reason in ErrorMessage.
        /// </summary>
        private static XmlNode Response(string XMLReturn, ref string ErrorMessage)
        {
            if (string.IsNullOrEmpty(XMLReturn))
            {
                ErrorMessage = GlobalInfo.SYSPRO.ErrorString;
                return null;
            }

            XmlDocument XMLDoc = new XmlDocument();
            XMLDoc.XmlResolver = null;
            try
            {
                XMLDoc.Load(new StringReader(XMLReturn));
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                return null;
            }

            ErrorMessage = "Invalid Information Returned";
            foreach (XmlNode Node in XMLDoc.ChildNodes)
            {
                if (Node.Name == "RetrieveXMLResponse")
                {
                    foreach (XmlNode Sub in Node.ChildNodes)
                    {
                        if (Sub.Name == "ErrorDescription")
                        {
                            ErrorMessage = Sub.InnerText;
                            return null;
                        }
                    }
                    ErrorMessage = string.Empty;
                    return Node;
                }
            }
            return null;
        }

        /// <summary>
        /// Shown only when the caller gave a message; the message is the box's title.
        /// </summary>
        private static void ShowError(string Text, string ErrorMessage, string Message)
        {
            if (string.IsNullOrEmpty(Message))
                return;
            if (!string.IsNullOrEmpty(ErrorMessage))
                Text = Text + GlobalInfo.CrLf + ErrorMessage;
            Window.mBoxError(Text, Message);
        }

        /// <summary>
        /// The "Transfer Service" of System Information: whether the server answers a file
        /// transfer request.
        /// </summary>
        public static bool DownloadServiceAvailable()
        {
            gclsXML Request = new gclsXML("RetrieveXML");
            Request.AddTag("Request", "Check");
            Request.Close();

            string ErrorMessage = string.Empty;
            return Response(GlobalInfo.SYSPRO.Query(RetrieveBO, Request.XMLString), ref ErrorMessage) != null;
        }
        #endregion

        #region Archive
        /// <summary>
        /// Has the server move a file it handed out to its archive.
        /// </summary>
        public static void ArchiveFile(string RemoteFile, string Message)
        {
            gclsXML Request = new gclsXML("ArchiveXML");
            Request.AddTag("FileName", RemoteFile);
            Request.Close();
            Archive(Request, Message);
        }

        public static void ArchiveFile(string RemoteFile, string Type, string Folder, string Message)
        {
            ArchiveFile(RemoteFile, Type, Folder, Message, string.Empty);
        }

        /// <summary>
        /// Type (Take, Shipment, Receiver, WavePick...) and Folder (Export) tell the server which
        /// archive the file goes to; LevelCode is sent when there is one.
        /// </summary>
        public static void ArchiveFile(string RemoteFile, string Type, string Folder, string Message, string LevelCode)
        {
            gclsXML Request = new gclsXML("ArchiveXML");
            Request.AddTag("FileName", RemoteFile);
            Request.AddTag("Type", Type);
            Request.AddTag("Folder", Folder);
            Request.AddTagIfNotBlank("LevelCode", LevelCode);
            Request.Close();
            Archive(Request, Message);
        }

        /// <summary>
        /// Archives every file the server holds for the document (saved and exported).
        /// </summary>
        public static void ArchiveAllFiles(string System, string ID, string Split, string LevelCode, string Message)
        {
            gclsXML Request = new gclsXML("ArchiveXML");
            Request.AddTag("System", System);
            Request.AddTag("ID", ID);
            Request.AddTag("Split", Split);
            Request.AddTag("LevelCode", LevelCode);
            Request.Close();
            Archive(Request, Message);
        }

        /// <summary>
        /// The document is already loaded when a file is archived, so a failure is not reported.
        /// </summary>
        private static void Archive(gclsXML Request, string Message)
        {
            GlobalInfo.gblMessage.ShowMessage(Message);
            GlobalInfo.SYSPRO.Post(ArchiveBO, Request.XMLString);
            GlobalInfo.gblMessage.HideMessage();
        }
        #endregion

        #region Local files
        /// <summary>
        /// Deletes the files of Dir with one of the extensions (given without the dot).
        /// </summary>
        public static void ClearFiles(string Dir, string[] Extensions)
        {
            if (!Directory.Exists(Dir))
                return;
            foreach (string Extension in Extensions)
            {
                foreach (string File in Directory.GetFiles(Dir, "*." + Extension))
                {
                    System.IO.File.Delete(File);
                }
            }
        }
        #endregion

        #region Updates
        /// <summary>
        /// The style sheets of the queries (server folder Query) into QueryDir.
        /// </summary>
        public static void UpdateQuery()
        {
            if (UpdateFolder("Query", gmdlMain.QueryDir, "Retrieving Queries"))
                GlobalInfo.Info.Updated("Queries");
        }

        /// <summary>
        /// Labels, styles and other resources (server folder Resources) into ResourceDir; the
        /// lists come with them, in Lists.xml.
        /// </summary>
        public static void UpdateResources()
        {
            if (UpdateFolder("Resources", gmdlMain.ResourceDir, "Retrieving Resources"))
                GlobalInfo.Info.Updated("Resources");
        }

        /// <summary>
        /// The sounds (server folder Sounds) into SoundsDir.
        /// </summary>
        public static void UpdateSounds()
        {
            if (UpdateFolder("Sounds", gmdlMain.SoundsDir, "Retrieving Sounds"))
                GlobalInfo.Info.Updated("Sounds");
        }

        /// <summary>
        /// Replaces the lists (GlobalInfo.Lists) with those of Lists.xml in ResourceDir, brought by
        /// UpdateResources:
        /// &lt;Lists&gt;&lt;List&gt;&lt;ID/&gt;&lt;Code/&gt;&lt;Description/&gt;&lt;Extra/&gt;&lt;/List&gt;...&lt;/Lists&gt;.
        /// Without the file the lists stay as they are.
        /// </summary>
        public static void UpdateLists()
        {
            string ListFile = gmdlMain.ResourceDir + "Lists.xml";
            if (!File.Exists(ListFile))
                return;

            XmlDocument XMLDoc = new XmlDocument();
            XMLDoc.XmlResolver = null;
            try
            {
                XMLDoc.Load(ListFile);
            }
            catch (Exception ex)
            {
                Window.mBoxError("Unable to read lists" + GlobalInfo.CrLf + ex.Message, "Lists");
                return;
            }

            GlobalInfo.gblMessage.ShowMessage("Loading Lists");
            GlobalInfo.Lists.ClearTable();
            foreach (XmlNode Top in XMLDoc.ChildNodes)
            {
                if (Top.Name != "Lists")
                    continue;
                foreach (XmlNode List in Top.ChildNodes)
                {
                    if (List.Name != "List")
                        continue;
                    GlobalInfo.Lists.Clear();
                    foreach (XmlNode Field in List.ChildNodes)
                    {
                        switch (Field.Name)
                        {
                            case "ID":
                                GlobalInfo.Lists.ID = Field.InnerText;
                                break;
                            case "Code":
                                GlobalInfo.Lists.Code = Field.InnerText;
                                break;
                            case "Description":
                                GlobalInfo.Lists.Description = Field.InnerText;
                                break;
                            case "Extra":
                                GlobalInfo.Lists.Extra = Field.InnerText;
                                break;
                        }
                    }
                    GlobalInfo.Lists.Replace();
                }
            }
            GlobalInfo.gblMessage.HideMessage();
        }

        /// <summary>
        /// The program update: the files of the server folder Program replace those of the
        /// program's folder, then with Restart the program starts again on them. Each file is
        /// retrieved into TempDir first and moved into place only when all have come.
        /// </summary>
        public static bool UpdateSystem(bool Restart)
        {
            string ErrorMessage = string.Empty;
            GlobalInfo.gblMessage.ShowMessage("Checking for Updates");
            List<string> Files = ListFiles("Program", ref ErrorMessage);
            GlobalInfo.gblMessage.HideMessage();
            if (Files == null)
            {
                ShowError("Unable to check for a program update", ErrorMessage, "Program Update");
                return false;
            }
            if (Files.Count == 0)
            {
                Window.mBox("No program update available", "Program Update");
                return false;
            }

            string UpdateDir = gmdlMain.TempDir + "Program" + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(UpdateDir);
            foreach (string Name in Files)
            {
                if (!RetrieveFile(UpdateDir + Name, "Program" + Path.DirectorySeparatorChar + Name, "Program Update : " + Name))
                    return false;
            }

            // A running program's files can be replaced by a new file under the same name, not
            // written over: the old one is deleted first.
            string ProgramDir = AppDomain.CurrentDomain.BaseDirectory;
            try
            {
                foreach (string Name in Files)
                {
                    string Target = Path.Combine(ProgramDir, Name);
                    if (File.Exists(Target))
                        File.Delete(Target);
                    File.Move(UpdateDir + Name, Target);
                }
            }
            catch (Exception ex)
            {
                Window.mBoxError("Unable to install the program update" + GlobalInfo.CrLf + ex.Message, "Program Update");
                return false;
            }

            if (Restart)
            {
                Window.mBox("Program updated, the program will restart", "Program Update");
                Application.Restart();
            }
            return true;
        }
        #endregion
    }
}
