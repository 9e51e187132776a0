// Stand-in for the ERP server, for runs and tests on this machine (not part of the program): its
// data. DATADIR/ErpData.xml is read once at start and then changed in memory only, by the posts;
// DATADIR/Files is the file area the program retrieves files from and sends files to.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace ErpStandIn
{
    internal class ErpData
    {
        public readonly string Folder;
        public readonly string FilesFolder;
        public readonly XElement Root;

        private ErpData(string Folder, XElement Root)
        {
            this.Folder = Folder;
            this.Root = Root;
            FilesFolder = Path.Combine(Folder, "Files");
            Directory.CreateDirectory(FilesFolder);
            // The folders gmdlUpdate lists must be there, even when empty.
            foreach (string Listed in new[] { "Query", "Resources", "Sounds", "Program" })
                Directory.CreateDirectory(Path.Combine(FilesFolder, Listed));
        }

        /// <summary>
        /// The data file's comments describe it and are no part of the data: they are dropped, so
        /// that no reply carries them (the program takes every node of the handheld parameters
        /// for a setting).
        /// </summary>
        public static ErpData Load(string Folder)
        {
            Folder = Path.GetFullPath(Folder);
            XElement Root = XDocument.Load(Path.Combine(Folder, "ErpData.xml")).Root;
            Root.DescendantNodes().OfType<XComment>().Remove();
            return new ErpData(Folder, Root);
        }

        /// <summary>
        /// The service version, "major.minor" (clsSysproWCF posts with ExtendedPost from 2.3).
        /// </summary>
        public string Version
        {
            get { return (string)Root.Attribute("Version") ?? "2.3"; }
        }

        #region Sections
        /// <summary>
        /// A section of the data; one that the file lacks is added empty.
        /// </summary>
        public XElement Section(string Name)
        {
            XElement Found = Root.Element(Name);
            if (Found == null)
            {
                Found = new XElement(Name);
                Root.Add(Found);
            }
            return Found;
        }

        public XElement Find(string SectionName, string KeyAttribute, string Value)
        {
            return Section(SectionName).Elements().FirstOrDefault(e => SameKey((string)e.Attribute(KeyAttribute), Value));
        }

        /// <summary>
        /// Keys match whatever their case, and numeric keys whatever their leading zeros, as the
        /// program pads them to the lengths set on the device ("100" and "000100").
        /// </summary>
        public static bool SameKey(string A, string B)
        {
            A = (A ?? string.Empty).Trim();
            B = (B ?? string.Empty).Trim();
            if (A.Length > 0 && B.Length > 0 && A.All(char.IsDigit) && B.All(char.IsDigit))
            {
                A = A.TrimStart('0');
                B = B.TrimStart('0');
            }
            return string.Equals(A, B, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The next number of a kind (Take, Shipment...), zero-padded to Digits.
        /// </summary>
        public string NextNumber(string Kind, int Digits)
        {
            XElement Counter = Find("Counters", "Kind", Kind);
            if (Counter == null)
            {
                Counter = new XElement("Counter", new XAttribute("Kind", Kind), new XAttribute("Last", "0"));
                Section("Counters").Add(Counter);
            }
            long Next = (long)ToDecimal((string)Counter.Attribute("Last")) + 1;
            Counter.SetAttributeValue("Last", Next.ToString(CultureInfo.InvariantCulture));
            return Next.ToString(CultureInfo.InvariantCulture).PadLeft(Digits, '0');
        }

        /// <summary>
        /// A copy of the whole data, taken before a post; Restore puts it back when the post is
        /// refused, so a refused post changes nothing.
        /// </summary>
        public XElement Snapshot()
        {
            return new XElement(Root);
        }

        public void Restore(XElement Saved)
        {
            Root.ReplaceAll(Saved.Attributes().ToArray(), Saved.Nodes().ToArray());
        }
        #endregion

        #region Values
        public static decimal ToDecimal(string Text)
        {
            decimal Value;
            return decimal.TryParse((Text ?? string.Empty).Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out Value) ? Value : 0m;
        }

        public static decimal Number(XElement Element, string Attribute)
        {
            return ToDecimal((string)Element.Attribute(Attribute));
        }

        public static string ToText(decimal Value)
        {
            return Value.ToString("0.######", CultureInfo.InvariantCulture);
        }

        public static string Text(XElement Element, string Attribute)
        {
            return (string)Element.Attribute(Attribute) ?? string.Empty;
        }

        /// <summary>
        /// The text of the first element of that name anywhere in a request (the program nests
        /// keys in Key and Option levels), or empty.
        /// </summary>
        public static string Tag(XElement Request, string Name)
        {
            XElement Found = Request.DescendantsAndSelf(Name).FirstOrDefault();
            return Found == null ? string.Empty : Found.Value.Trim();
        }

        /// <summary>
        /// A request document; text that is not XML is an ERP error.
        /// </summary>
        public static XElement ParseRequest(string Text, string What)
        {
            if (string.IsNullOrWhiteSpace(Text))
                throw new ErpException(What + " is empty");
            try
            {
                return XElement.Parse(Text);
            }
            catch (XmlException ex)
            {
                throw new ErpException(What + " is not valid XML: " + ex.Message) { Malformed = true };
            }
        }
        #endregion

        #region Stock
        /// <summary>
        /// The stock rows (warehouse, bin, lot) of a stock code, or of every stock code when
        /// StockCode is empty.
        /// </summary>
        public IOrderedEnumerable<XElement> StockRows(string StockCode, string Warehouse)
        {
            return Section("Stock").Elements("OnHand")
                .Where(r => (StockCode.Length == 0 || SameKey(Text(r, "StockCode"), StockCode))
                         && (Warehouse.Length == 0 || SameKey(Text(r, "Warehouse"), Warehouse)))
                .OrderBy(r => Text(r, "StockCode")).ThenBy(r => Text(r, "Warehouse")).ThenBy(r => Text(r, "Bin")).ThenBy(r => Text(r, "Lot"));
        }

        public XElement StockRow(string StockCode, string Warehouse, string Bin, string Lot)
        {
            return Section("Stock").Elements("OnHand").FirstOrDefault(r => SameKey(Text(r, "StockCode"), StockCode)
                && SameKey(Text(r, "Warehouse"), Warehouse) && SameKey(Text(r, "Bin"), Bin) && SameKey(Text(r, "Lot"), Lot));
        }

        public decimal OnHand(string StockCode, string Warehouse, string Bin, string Lot)
        {
            XElement Row = StockRow(StockCode, Warehouse, Bin, Lot);
            return Row == null ? 0m : Number(Row, "Quantity");
        }

        /// <summary>
        /// Adds (or with a negative quantity takes) stock, making the row when there is none.
        /// </summary>
        public void AddStock(string StockCode, string Warehouse, string Bin, string Lot, decimal Quantity)
        {
            SetStock(StockCode, Warehouse, Bin, Lot, OnHand(StockCode, Warehouse, Bin, Lot) + Quantity);
        }

        public void SetStock(string StockCode, string Warehouse, string Bin, string Lot, decimal Quantity)
        {
            XElement Row = StockRow(StockCode, Warehouse, Bin, Lot);
            if (Row == null)
            {
                Row = new XElement("OnHand", new XAttribute("StockCode", StockCode), new XAttribute("Warehouse", Warehouse),
                    new XAttribute("Bin", Bin), new XAttribute("Lot", Lot));
                Section("Stock").Add(Row);
            }
            Row.SetAttributeValue("Quantity", ToText(Quantity));
        }
        #endregion

        #region Files
        /// <summary>
        /// The full path of a file of the file area. Names use / or \ and must stay inside it.
        /// </summary>
        public string FilePath(string Name)
        {
            string Relative = (Name ?? string.Empty).Trim().Replace('\\', '/').TrimStart('/');
            string Full = Path.GetFullPath(Path.Combine(FilesFolder, Relative.Replace('/', Path.DirectorySeparatorChar)));
            if (Relative.Length == 0 || !Full.StartsWith(FilesFolder + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                throw new ErpException("File name '" + Name + "' is not in the file area");
            return Full;
        }

        /// <summary>
        /// The name the program is given for a file of the file area, e.g. "Export/Take_000001.xml".
        /// </summary>
        public string FileName(string FullPath)
        {
            return FullPath.Substring(FilesFolder.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
        }

        /// <summary>
        /// Writes a document into a folder of the file area and gives its name.
        /// </summary>
        public string WriteFile(string Folder, string Name, XElement Document)
        {
            string Full = FilePath(Folder + "/" + Name);
            Directory.CreateDirectory(Path.GetDirectoryName(Full));
            using (XmlWriter Writer = XmlWriter.Create(Full, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
            {
                Document.Save(Writer);
            }
            return FileName(Full);
        }
        #endregion
    }
}
