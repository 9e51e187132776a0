/*
 * Keeps one XML text in static state, parses it into xmlDoc and walks a cursor, CurrentLevel, down
 * by child element name. The children of the node reached are wrapped in MyNodes, which enumerates
 * them as MyNode values with text, integer and decimal readers. FindLevel reparses the stored text
 * through Load() on every call, so each search starts again at the document root. Setting XML only
 * stores the text and clears the cursor. Tag lookups ignore the cursor and search the whole parsed
 * document, and all callers share this state.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.IO;

namespace SelbeNo
{
    public class ParseXML
    {
        private static string xmlString = string.Empty;

        public static XmlNode CurrentLevel;

        public static string ErrorMessage;

        public static MyNodes cLevel;


        public static string XML
        {
            get
            {
                return xmlString;
            }
            set
            {
                xmlString = value;
                CurrentLevel = null;
            }
        }

        public static XmlDocument xmlDoc;

        public static void ResetToRoot()
        {
            CurrentLevel = xmlDoc;
        }

        public static bool Load()
        {
            return Load(null);
        }

        public static bool Load(string XML)
        {
            TextReader tr;

            if (XML != null)
            {
                xmlString = XML;
            }

            // This message stays set even after a successful load, so success must be read from
            // the return value.
            ErrorMessage = "Invalid Information";
            if (xmlString.Length == 0)
                return false;

            try
            {
                xmlDoc = new XmlDocument();
                // A null resolver stops the parser from fetching external DTDs or entities.
                xmlDoc.XmlResolver = null;

                tr = new StringReader(xmlString);
                xmlDoc.Load(tr);
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
                return false;
            }

            CurrentLevel = xmlDoc;
            return true;
        }

        public static bool FindLevel(string RootName)
        {
            return FindLevel(RootName, string.Empty, string.Empty);
        }

        public static bool FindLevel(string RootName, string Level1Name)
        {
            return FindLevel(RootName, Level1Name, string.Empty);
        }

        /// <summary>
        /// Descent stops at the first name not found, but cLevel is still built from the children
        /// of the deepest node reached. Empty names skip a level, so FindLevel("a", "", "c") looks
        /// for c directly under a.
        /// </summary>
        public static bool FindLevel(string RootName, string Level1Name, string Level2Name)
        {
            if (Load() == false)
                return false;

            bool bRet = NextLevel(RootName);
            if (bRet == true && Level1Name.Length > 0)
                bRet = NextLevel(Level1Name);

            if (bRet == true && Level2Name.Length > 0)
                bRet = NextLevel(Level2Name);

            cLevel = new MyNodes(CurrentLevel.ChildNodes);
            return bRet;
        }

        /// <summary>
        /// Matches the first direct child whose Name equals NodeName exactly, case included; with
        /// no match, CurrentLevel stays where it was.
        /// </summary>
        public static bool NextLevel(string NodeName)
        {
            XmlNode n = null;

            foreach (var i in CurrentLevel.ChildNodes)
            {
                n = (XmlNode)i;
                if (n.Name == NodeName)
                {
                    CurrentLevel = n;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes the first element with that tag anywhere in the document, or returns empty text
        /// when there is none.
        /// </summary>
        public static string GetXMLTagString(string Tag)
        {
            var nl = xmlDoc.GetElementsByTagName(Tag);
            if (nl.Count == 0)
                return string.Empty;
            return nl.Item(0).InnerText;
        }

        /// <summary>
        /// Returns zero when the tag is missing or its text fails GlobalInfo.TryParseDecimal.
        /// </summary>
        public static Decimal GetXMLTagDecimal(string Tag)
        {
            var nl = xmlDoc.GetElementsByTagName(Tag);
            if (nl.Count == 0)
                return Decimal.Zero;
            string s = nl.Item(0).InnerText;
            if (GlobalInfo.TryParseDecimal(s) == true)
                return Convert.ToDecimal(s);
            return Decimal.Zero;
        }
    }




    public class MyNode
    {
        private XmlNode _Node;

        public string Name
        {
            get
            {
                return _Node.Name;
            }
        }

        public string sInfo
        {
            get
            {
                return _Node.InnerText;
            }
        }

        /// <summary>
        /// Empty text reads as 0; any other text that is not an integer makes Convert.ToInt32
        /// throw.
        /// </summary>
        public int iInfo
        {
            get
            {
                if (String.IsNullOrEmpty(_Node.InnerText) == true)
                    return 0;
                return Convert.ToInt32(_Node.InnerText);
            }
        }

        public decimal dInfo
        {
            get
            {
                if (String.IsNullOrEmpty(_Node.InnerText) == true)
                    return Decimal.Zero;
                return Convert.ToDecimal(_Node.InnerText);
            }
        }

        public XmlNodeList ChildNodes
        {
            get { return _Node.ChildNodes; }
        }

        public MyNode()
        {
        }

        public MyNode(XmlNode Node)
        {
            _Node = Node;
        }

        /// <summary>
        /// Lets an XmlNode be used where a MyNode is expected, as MyLevel.Current does.
        /// </summary>
        public static implicit operator MyNode(XmlNode Node)
        {
            return new MyNode(Node);
        }
    }

    public class MyNodes : IEnumerable
    {
        private XmlNodeList _NodeList;
        public int Count
        {
            get
            {
                return _NodeList.Count;
            }
        }

        /// <summary>
        /// Each call starts a new, independent pass over the list.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new MyLevel(_NodeList);
        }

        public MyNode Item(int index)
        {
            return new MyNode(_NodeList.Item(index));
        }

        public MyNodes(XmlNodeList NodeList)
        {
            _NodeList = NodeList;
        }
    }


    public class MyLevel : IEnumerator
    {
        private XmlNodeList _NodeList;

        /// <summary>
        /// At -1 the cursor sits before the first node, so MoveNext must be called before Current.
        /// </summary>
        private int position = -1;

        public MyLevel(XmlNodeList NodeList)
        {
            _NodeList = NodeList;
        }

        public object Current
        {
            get
            {
                // Any exception while reading the entry is rethrown as InvalidOperationException,
                // the way enumerators report a bad position.
                try
                {
                    return (MyNode)_NodeList[position];

                }
                catch
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public bool MoveNext()
        {
            position++;
            return (position < _NodeList.Count);
        }

        public void Reset()
        {
            position = -1;
        }
    }
}
