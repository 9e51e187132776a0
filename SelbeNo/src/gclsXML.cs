using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security;
using System.Xml;

namespace SelbeNo
{
    /// <summary>
    /// Writes an XML document piece by piece, into XMLString or, once File is set, into that file.
    /// Levels opened with AddLevel are closed in reverse order by EndLevel, and Close ends any
    /// still open. A tag or level opened for attributes stays open until EndTag writes "/>" or
    /// ">". Nothing is indented; LineEnd writes a line break where one is wanted.
    /// </summary>
    public class gclsXML
    {
        /// <summary>
        /// When set, everything written goes to this file instead of XMLString; Close closes it.
        /// </summary>
        public StreamWriter File;

        private System.Text.StringBuilder sXML = new System.Text.StringBuilder();
        private Stack<string> Levels = new Stack<string>();

        public string XMLString
        {
            get { return sXML.ToString(); }
        }

        private void Write(string Text)
        {
            if (File != null)
            {
                File.Write(Text);
            }
            else
            {
                sXML.Append(Text);
            }
        }

        /// <summary>
        /// Escapes the characters XML reserves, in text and attribute values alike.
        /// </summary>
        private static string Escape(string Value)
        {
            return SecurityElement.Escape(Value ?? string.Empty);
        }

        #region Document
        /// <summary>
        /// Opens the default root, Query.
        /// </summary>
        public void Start()
        {
            Start("Query");
        }

        public void Start(string Root)
        {
            AddLevel(Root);
        }

        /// <summary>
        /// Writes into FileName, replacing it; with OpenForAttributes the root is left open for
        /// AddAttribute until EndTag(false).
        /// </summary>
        public void Start(string FileName, string Root, bool OpenForAttributes)
        {
            File = new StreamWriter(FileName);
            AddLevel(Root, OpenForAttributes);
        }

        /// <summary>
        /// Ends every level still open and closes the file, if one is being written.
        /// </summary>
        public void Close()
        {
            while (Levels.Count > 0)
            {
                EndLevel();
            }
            if (File != null)
            {
                File.Close();
                File = null;
            }
        }

        public void AddVersion()
        {
            Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
        }

        public void AddXSL(string StyleSheet)
        {
            Write("<?xml-stylesheet type=\"text/xsl\" href=\"" + Escape(StyleSheet) + "\"?>");
        }

        /// <summary>
        /// Writes text that is already XML, as it is.
        /// </summary>
        public void Add(string XML)
        {
            Write(XML);
        }

        public void LineEnd()
        {
            Write(Environment.NewLine);
        }
        #endregion

        #region Tags
        public void AddTag(string Name, string Value)
        {
            Write("<" + Name + ">" + Escape(Value) + "</" + Name + ">");
        }

        public void AddTag(string Name, int Value)
        {
            AddTag(Name, Value.ToString(CultureInfo.InvariantCulture));
        }

        public void AddTag(string Name, decimal Value)
        {
            AddTag(Name, Value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Leaves the tag out when the value is null or empty.
        /// </summary>
        public void AddTagIfNotBlank(string Name, string Value)
        {
            if (!string.IsNullOrEmpty(Value))
            {
                AddTag(Name, Value);
            }
        }

        public void AddLevel(string Name)
        {
            AddLevel(Name, false);
        }

        /// <summary>
        /// Opens a level that EndLevel closes. With OpenForAttributes the opening tag is left open
        /// for AddAttribute until EndTag(false).
        /// </summary>
        public void AddLevel(string Name, bool OpenForAttributes)
        {
            // A name that is not a valid XML name (a system name such as "Wave Picking") is
            // written encoded, so the document stays well formed.
            Name = XmlConvert.EncodeLocalName(Name);
            Write("<" + Name + (OpenForAttributes ? string.Empty : ">"));
            Levels.Push(Name);
        }

        public void EndLevel()
        {
            Write("</" + Levels.Pop() + ">");
        }

        /// <summary>
        /// Begins a tag that is not a level: its attributes follow, and EndTag() closes it.
        /// </summary>
        public void StartTag(string Name)
        {
            Write("<" + Name);
        }

        public void AddAttribute(string Name, string Value)
        {
            Write(" " + Name + "=\"" + Escape(Value) + "\"");
        }

        public void AddAttribute(string Name, int Value)
        {
            AddAttribute(Name, Value.ToString(CultureInfo.InvariantCulture));
        }

        public void AddAttribute(string Name, decimal Value)
        {
            AddAttribute(Name, Value.ToString(CultureInfo.InvariantCulture));
        }

        public void EndTag()
        {
            EndTag(true);
        }

        /// <summary>
        /// True ends the open tag as empty ("/>"); false ends only its opening (">"), leaving the
        /// level open for children.
        /// </summary>
        public void EndTag(bool Close)
        {
            Write(Close ? "/>" : ">");
        }
        #endregion

        #region Device and user
        public void AddHandheld()
        {
            AddHandheld(false);
        }

        /// <summary>
        /// The device's name, as a Handheld tag or, with AsAttribute, as an attribute of the tag
        /// still open.
        /// </summary>
        public void AddHandheld(bool AsAttribute)
        {
            if (AsAttribute)
            {
                AddAttribute("Handheld", gmdlUtility.DeviceUserName);
            }
            else
            {
                AddTag("Handheld", gmdlUtility.DeviceUserName);
            }
        }

        public void AddEmployee()
        {
            AddTag("Employee", GlobalInfo.Info.Employee);
        }

        /// <summary>
        /// The device's name, with the short name and comment set for it when there are any.
        /// </summary>
        public void AddDeviceInfo()
        {
            AddHandheld();
            AddTagIfNotBlank("DeviceName", GlobalInfo.Info.DeviceName);
            AddTagIfNotBlank("DeviceComment", GlobalInfo.Info.DeviceComment);
        }
        #endregion

        /// <summary>
        /// Parses a reply and returns the document's top nodes.
        /// </summary>
        public XmlNodeList StringToXMLDoc(string XML)
        {
            XmlDocument Doc = new XmlDocument();
            Doc.LoadXml(XML);
            return Doc.ChildNodes;
        }

        public gclsXML()
        {
        }

        public gclsXML(string Root)
        {
            Start(Root);
        }

        /// <summary>
        /// With Version the document begins with the XML declaration, for a document sent on its
        /// own rather than inside another.
        /// </summary>
        public gclsXML(string Root, bool Version)
        {
            if (Version)
            {
                AddVersion();
            }
            Start(Root);
        }
    }
}
