// Stand-in for the ERP server, for runs and tests on this machine (not part of the program): the
// file area (DATADIR/Files). The program sends files in pieces (EDISXF, gmdlSave.SaveXML), which
// are written into Received/; it retrieves files in base64 pieces and lists folders (EDIGXF,
// gmdlUpdate), and has the files it is done with moved into Archive/ (EDIAXF).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace ErpStandIn
{
    internal partial class BusinessObjects
    {
        /// <summary>
        /// EDISXF: the first piece makes a new file, a piece with Append adds to the file named.
        /// The reply names the file.
        /// </summary>
        private XElement ReceiveFile(Request R)
        {
            string Full;
            if (IsYes(ErpData.Tag(R.Xml, "Append")))
            {
                Full = Data.FilePath(ErpData.Tag(R.Xml, "FileName"));
                if (!File.Exists(Full))
                    throw new ErpException("EDISXF: file '" + ErpData.Tag(R.Xml, "FileName") + "' to append to not found");
            }
            else
            {
                Full = Data.FilePath("Received/File_" + Data.NextNumber("ReceivedFile", 6) + ".xml");
                Directory.CreateDirectory(Path.GetDirectoryName(Full));
                File.WriteAllText(Full, string.Empty);
            }
            File.AppendAllText(Full, R.XmlIn ?? string.Empty, new UTF8Encoding(false));
            return new XElement("SaveXMLResponse", new XElement("FileName", Data.FileName(Full)), new XElement("Bytes", new FileInfo(Full).Length));
        }

        /// <summary>
        /// EDIGXF: Retrieve gives a piece of a file (from Offset, at most MaxBytes) with the
        /// file's size; List names the files of a folder; Check tells the service is there.
        /// </summary>
        private XElement RetrieveFile(Request R)
        {
            XElement Reply = new XElement("RetrieveXMLResponse");
            switch (ErpData.Tag(R.Xml, "Request"))
            {
                case "Retrieve":
                    string Name = ErpData.Tag(R.Xml, "FileName");
                    string Full = Data.FilePath(Name);
                    if (!File.Exists(Full))
                    {
                        Reply.Add(new XElement("ErrorDescription", "File '" + Name + "' not found"));
                        break;
                    }
                    byte[] Content = File.ReadAllBytes(Full);
                    int Offset = (int)Math.Min(Math.Max(ErpData.ToDecimal(ErpData.Tag(R.Xml, "Offset")), 0m), Content.Length);
                    int Max = (int)ErpData.ToDecimal(ErpData.Tag(R.Xml, "MaxBytes"));
                    int Count = Max > 0 ? Math.Min(Max, Content.Length - Offset) : Content.Length - Offset;
                    Reply.Add(new XElement("FileName", Data.FileName(Full)),
                        new XElement("Bytes", Content.Length),
                        new XElement("Offset", Offset),
                        new XElement("Data", Convert.ToBase64String(Content, Offset, Count)));
                    break;
                case "List":
                    string Folder = ErpData.Tag(R.Xml, "Folder");
                    string Dir = Data.FilePath(Folder);
                    if (!Directory.Exists(Dir))
                    {
                        Reply.Add(new XElement("ErrorDescription", "Folder '" + Folder + "' not found"));
                        break;
                    }
                    foreach (string F in Directory.GetFiles(Dir).OrderBy(f => f, StringComparer.Ordinal))
                        Reply.Add(new XElement("File", new XElement("FileName", Path.GetFileName(F)), new XElement("Bytes", new FileInfo(F).Length)));
                    break;
                case "Check":
                    Reply.Add(new XElement("Status", "Available"), new XElement("Files", Directory.GetFiles(Data.FilesFolder, "*", SearchOption.AllDirectories).Length));
                    break;
                default:
                    Reply.Add(new XElement("ErrorDescription", "Unknown request '" + ErpData.Tag(R.Xml, "Request") + "'"));
                    break;
            }
            return Reply;
        }

        /// <summary>
        /// EDIAXF: moves a file (FileName), or every file of a document (System and ID), into
        /// Archive/, and keeps the document pointing at the archived files.
        /// </summary>
        private XElement ArchiveFile(Request R)
        {
            List<string> Names = new List<string>();
            List<XElement> Docs = new List<XElement>();
            string FileName = ErpData.Tag(R.Xml, "FileName");
            if (FileName.Length > 0)
            {
                Names.Add(Data.FileName(Data.FilePath(FileName)));
                Docs.AddRange(Data.Section("Documents").Elements("Document"));
            }
            else
            {
                XElement Doc = Document(ErpData.Tag(R.Xml, "System"), ErpData.Tag(R.Xml, "ID"), ErpData.Tag(R.Xml, "Split"));
                if (Doc == null)
                    throw new ErpException("EDIAXF: " + ErpData.Tag(R.Xml, "System") + " '" + ErpData.Tag(R.Xml, "ID") + "' not found");
                Docs.Add(Doc);
                Names.AddRange(new[] { "Export", "Save", "Import" }.Select(a => ErpData.Text(Doc, a)).Where(n => n.Length > 0));
            }

            XElement Reply = new XElement("ArchiveXMLResponse");
            foreach (string Name in Names.Distinct().Where(n => !n.StartsWith("Archive/", StringComparison.Ordinal)))
            {
                string From = Data.FilePath(Name);
                if (!File.Exists(From))
                    throw new ErpException("EDIAXF: file '" + Name + "' not found");
                string To = Data.FilePath("Archive/" + Name);
                Directory.CreateDirectory(Path.GetDirectoryName(To));
                if (File.Exists(To))
                    File.Delete(To);
                File.Move(From, To);
                foreach (XAttribute Reference in Docs.SelectMany(d => d.Attributes()).Where(a => a.Value == Name).ToList())
                    Reference.Value = Data.FileName(To);
                Reply.Add(new XElement("Archived", new XElement("FileName", Name), new XElement("ArchiveName", Data.FileName(To))));
            }
            return Reply;
        }
    }
}
