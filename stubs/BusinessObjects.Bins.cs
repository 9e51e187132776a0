// Stand-in for the ERP server, for runs and tests on this machine (not part of the program):
// default bins and bin locations (EDIGSW, EDIGBN), the two look-ups of the standard objects
// (COMQMM, COMFCH) and the custom form fields the program writes (EDITCF).
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ErpStandIn
{
    internal partial class BusinessObjects
    {
        /// <summary>
        /// The default bin of a stock code in a warehouse: the one set (EDIGSW, the data's
        /// DefaultBins), else the bin holding most of it, else the warehouse's first bin.
        /// </summary>
        private string DefaultBin(string Code, string Whse)
        {
            XElement Set = Data.Section("DefaultBins").Elements("DefaultBin").FirstOrDefault(d =>
                ErpData.SameKey(ErpData.Text(d, "StockCode"), Code) && ErpData.SameKey(ErpData.Text(d, "Warehouse"), Whse));
            if (Set != null)
                return ErpData.Text(Set, "Bin");
            return Data.StockRows(Code, Whse).Where(r => ErpData.Text(r, "Bin").Length > 0).OrderByDescending(r => ErpData.Number(r, "Quantity"))
                    .Select(r => ErpData.Text(r, "Bin")).FirstOrDefault()
                ?? Data.Section("Bins").Elements("Bin").Where(b => ErpData.SameKey(ErpData.Text(b, "Warehouse"), Whse)).Select(b => ErpData.Text(b, "Code")).FirstOrDefault()
                ?? string.Empty;
        }

        /// <summary>
        /// EDIGSW: sets the default bin of the stock code in the warehouse to Bin, which must be
        /// one of the warehouse's bins; a blank Bin only asks for the default bin.
        /// </summary>
        private XElement SetDefaultBin(Request R)
        {
            XElement Document = R.XmlInDocument;
            Posting P = StartPost(R, "DefaultBinResponse");
            string Whse = V(Document, "Warehouse"), Code = V(Document, "StockCode"), Bin = V(Document, "Bin");
            if (Warehouse(Whse) == null || StockCode(Code) == null)
                P.Error("Warehouse '" + Whse + "' or stock code '" + Code + "' not found");
            else if (Bin.Length > 0 && CheckBin(P, Whse, Bin))
            {
                Data.Section("DefaultBins").Elements("DefaultBin").Where(d => ErpData.SameKey(ErpData.Text(d, "StockCode"), Code) && ErpData.SameKey(ErpData.Text(d, "Warehouse"), Whse)).Remove();
                Data.Section("DefaultBins").Add(new XElement("DefaultBin", new XAttribute("StockCode", Code), new XAttribute("Warehouse", Whse), new XAttribute("Bin", Bin)));
            }
            if (!P.Refused)
                P.Reply.Add(new XElement("Warehouse", Whse), new XElement("StockCode", Code), new XElement("DefaultBin", DefaultBin(Code, Whse)));
            return EndPost(P, false);
        }

        /// <summary>
        /// EDIGBN: the location of a bin (of the warehouse, when one is sent): Request Query reads
        /// it, Update sets it to Location.
        /// </summary>
        private XElement BinLocation(Request R)
        {
            XElement Document = R.XmlInDocument;
            Posting P = StartPost(R, "BinLocationResponse");
            string Whse = V(Document, "Warehouse"), Bin = V(Document, "Bin"), Request = V(Document, "Request");
            XElement Found = Data.Section("Bins").Elements("Bin").FirstOrDefault(b => ErpData.SameKey(ErpData.Text(b, "Code"), Bin)
                && (Whse.Length == 0 || ErpData.SameKey(ErpData.Text(b, "Warehouse"), Whse)));
            if (Found == null)
                P.Error("Bin " + Bin + " not found" + (Whse.Length > 0 ? " in warehouse " + Whse : string.Empty));
            else if (Request == "Update")
                Found.SetAttributeValue("Location", V(Document, "Location"));
            else if (Request != "Query")
                P.Error("Unknown bin location request '" + Request + "'");
            if (!P.Refused)
                P.Reply.Add(new XElement("Warehouse", ErpData.Text(Found, "Warehouse")), new XElement("Bin", ErpData.Text(Found, "Code")),
                    new XElement("Location", ErpData.Text(Found, "Location")));
            return EndPost(P, false);
        }

        /// <summary>
        /// COMQMM: the address of the stock code's multimedia of the type asked for: a file of
        /// the file area (the data's Multimedia rows), given as a file URL.
        /// </summary>
        private XElement MultimediaQuery(Request R)
        {
            string Code = ErpData.Tag(R.Xml, "StockCode"), Type = ErpData.Tag(R.Xml, "ImageMM");
            XElement Found = Data.Section("Multimedia").Elements("Multimedia").FirstOrDefault(m =>
                ErpData.SameKey(ErpData.Text(m, "StockCode"), Code) && ErpData.SameKey(ErpData.Text(m, "Type"), Type));
            XElement Reply = new XElement("MultimediaQuery", new XElement("StockCode", Code), new XElement("ImageMM", Type));
            string Full = Found == null ? null : Data.FilePath(ErpData.Text(Found, "File"));
            if (Full == null || !File.Exists(Full))
                Reply.Add(new XElement("ErrorDescription", "No " + Type + " multimedia for stock code " + Code));
            else
                Reply.Add(new XElement("URL", new Uri(Full).AbsoluteUri));
            return Reply;
        }

        /// <summary>
        /// COMFCH: one column of the row found by Key (and Key2). InvWarehouse is made of the
        /// stock codes' warehouses (key stock code, key 2 warehouse); any other table is the
        /// section of that name under Tables, keyed by its rows' first (and second) attribute.
        /// </summary>
        private XElement FetchColumn(Request R)
        {
            string Table = ErpData.Tag(R.Xml, "TableName"), Column = ErpData.Tag(R.Xml, "Column");
            string Key = ErpData.Tag(R.Xml, "Key"), Key2 = ErpData.Tag(R.Xml, "Key2");
            XElement Reply = new XElement("Fetch", new XElement("TableName", Table));
            string Value = null;
            if (Table == "InvWarehouse")
            {
                if (StockCode(Key) != null && Warehouse(Key2) != null)
                {
                    if (Column == "DefaultBin")
                        Value = DefaultBin(Key, Key2);
                    else if (Column == "QtyOnHand")
                        Value = ErpData.ToText(Data.StockRows(Key, Key2).Sum(r => ErpData.Number(r, "Quantity")));
                }
            }
            else
            {
                XElement Section = Data.Section("Tables").Element(Table);
                XElement Row = Section == null ? null : Section.Elements().FirstOrDefault(e => e.Attributes().Any() && ErpData.SameKey(e.Attributes().First().Value, Key)
                    && (Key2.Length == 0 || (e.Attributes().Count() > 1 && ErpData.SameKey(e.Attributes().ElementAt(1).Value, Key2))));
                if (Row != null && Row.Attribute(Column) != null)
                    Value = Row.Attribute(Column).Value;
            }
            if (Value == null || Column.Length == 0)
                Reply.Add(new XElement("ErrorDescription", "No " + Column + " in " + Table + " for " + Key + (Key2.Length > 0 ? "/" + Key2 : string.Empty)));
            else
                Reply.Add(new XElement(Column, Value));
            return Reply;
        }

        /// <summary>
        /// EDITCF: writes each custom form field into the data's CustomForms: the form of the
        /// CFFType whose keys (Key1, Key2... in the order sent) are the Key tags, made when there
        /// is none. SORQRY and WIPQRY show them.
        /// </summary>
        private XElement WriteCustomForms(Request R)
        {
            Posting P = StartPost(R, "CustomFormFields");
            foreach (XElement Field in R.XmlInDocument.Elements("CustomFormField"))
            {
                string Type = V(Field, "CFFType"), Name = V(Field, "CFFName");
                string[] Keys = Field.Elements("Key").Select(k => k.Value.Trim()).ToArray();
                if (Type.Length == 0 || Name.Length == 0 || Keys.Length == 0)
                {
                    P.Error("A custom form field needs CFFType, CFFName and a Key");
                    continue;
                }
                XElement Form = Data.Section("CustomForms").Elements("CustomForm").FirstOrDefault(f => ErpData.SameKey(ErpData.Text(f, "Type"), Type)
                    && Keys.Select((k, i) => ErpData.SameKey(ErpData.Text(f, "Key" + (i + 1)), k)).All(b => b) && f.Attribute("Key" + (Keys.Length + 1)) == null);
                if (Form == null)
                {
                    Form = new XElement("CustomForm", new XAttribute("Type", Type), Keys.Select((k, i) => new XAttribute("Key" + (i + 1), k)));
                    Data.Section("CustomForms").Add(Form);
                }
                Form.Elements("Field").Where(f => ErpData.SameKey(ErpData.Text(f, "Name"), Name)).Remove();
                Form.Add(new XElement("Field", new XAttribute("Name", Name), V(Field, "Info")));
                P.Reply.Add(new XElement("CustomFormField", new XElement("CFFType", Type), new XElement("CFFName", Name)));
            }
            if (!P.Reply.HasElements)
                P.Error("No CustomFormField sent");
            return EndPost(P, false);
        }

        /// <summary>
        /// The fields written with EDITCF for a record named by its keys, as the program reads
        /// them (gclsCFF's shape), of every form type.
        /// </summary>
        private XElement CustomFormFields(params string[] Keys)
        {
            return new XElement("CustomFormFields", Data.Section("CustomForms").Elements("CustomForm")
                .Where(f => Keys.Select((k, i) => ErpData.SameKey(ErpData.Text(f, "Key" + (i + 1)), k)).All(b => b) && f.Attribute("Key" + (Keys.Length + 1)) == null)
                .SelectMany(f => f.Elements("Field"))
                .Select(f => new XElement("CustomFormField", new XElement("CFFName", ErpData.Text(f, "Name")), new XElement("Info", f.Value))));
        }
    }
}
