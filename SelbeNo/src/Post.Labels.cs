using System.Xml;

namespace SelbeNo
{
    /// <summary>
    /// Labels (EDISCL), shipment loading and release (EDISLB, EDISRB), default bins and bin
    /// locations (EDIGSW, EDIGBN), and the two look-ups of the standard objects COMQMM and
    /// COMFCH.
    /// </summary>
    public static partial class Post
    {
        #region Labels and shipments

        /// <summary>
        /// Prints LabelCount labels of LabelType (LabelCode, or the container's label when blank)
        /// on the station's printer, filled from the fields of the post. LabelSets sets of labels
        /// are numbered from LabelSequence.
        /// </summary>
        public static bool PerformEDISCL()
        {
            gclsXML x = StartXMLIn("LabelPrint");
            x.AddTagIfNotBlank("PrinterCode", GlobalInfo.Info.Printer);
            AddDevice(x);
            x.AddTagIfNotBlank("LabelType", PostDetail.LabelType);
            x.AddTagIfNotBlank("LabelCode", PostDetail.LabelCode);
            if (PostDetail.LabelCount > 0)
                x.AddTag("LabelCount", PostDetail.LabelCount);
            if (PostDetail.LabelSets > 0)
                x.AddTag("LabelSets", PostDetail.LabelSets);
            if (PostDetail.LabelSequence > 0)
                x.AddTag("LabelSequence", PostDetail.LabelSequence);
            x.AddTagIfNotBlank("ID", PostDetail.ID);
            x.AddTagIfNotBlank("Plate", PostDetail.Plate);
            x.AddTagIfNotBlank("Container", PostDetail.Container);
            x.AddTagIfNotBlank("PalletCarton", PostDetail.PalletCarton);
            AddStock(x, PostDetail);
            x.AddTagIfNotBlank("Job", PostDetail.Job);
            x.AddTagIfNotBlank("Operation", PostDetail.Operation);
            x.AddTagIfNotBlank("PurchaseOrder", PostDetail.PO);
            if (PostDetail.Line > 0)
                x.AddTag("Line", PostDetail.Line);
            x.AddTagIfNotBlank("SalesOrder", PostDetail.SO);
            x.AddTagIfNotBlank("SalesOrderLine", PostDetail.SOLine);
            if (PostDetail.Shipment > 0)
                x.AddTag("Shipment", PostDetail.Shipment);
            x.AddTagIfNotBlank("Ticket", PostDetail.Ticket);
            if (PostDetail.Weight != 0)
                x.AddTag("Weight", PostDetail.Weight);
            AddReferenceAndNote(x, PostDetail);
            x.Close();
            return Send("EDISCL", EndParameters(StartParameters()), x.XMLString);
        }

        /// <summary>
        /// Starts ("Start") or ends ("End") the loading of the shipment, as Action says.
        /// </summary>
        public static bool PerformEDISLB()
        {
            gclsXML x = StartXMLIn("ShipmentLoad");
            AddDevice(x);
            x.AddTag("Shipment", PostDetail.Shipment);
            x.AddTag("Action", PostDetail.Action);
            x.Close();
            return Send("EDISLB", EndParameters(StartParameters()), x.XMLString);
        }

        /// <summary>
        /// Releases the shipment; Notation holds the answers to the release questions as
        /// Question elements.
        /// </summary>
        public static bool PerformEDISRB()
        {
            gclsXML x = StartXMLIn("ShipmentRelease");
            AddDevice(x);
            x.AddTag("Shipment", PostDetail.Shipment);
            x.AddLevel("Notation");
            x.Add(PostDetail.Notation);
            x.EndLevel();
            x.Close();
            return Send("EDISRB", EndParameters(StartParameters()), x.XMLString);
        }

        #endregion

        #region Bins

        /// <summary>
        /// Sets the default bin of the stock code in the warehouse to Bin; with Bin blank the
        /// reply's DefaultBin gives the current one.
        /// </summary>
        public static bool PerformEDIGSW()
        {
            gclsXML x = StartXMLIn("DefaultBin");
            AddDevice(x);
            x.AddTag("Warehouse", PostDetail.Warehouse);
            x.AddTag("StockCode", PostDetail.StockCode);
            x.AddTag("Bin", PostDetail.Bin);
            x.Close();
            return Send("EDIGSW", EndParameters(StartParameters()), x.XMLString);
        }

        /// <summary>
        /// Reads (Request "Query") or sets (Request "Update") the location of the bin, held in
        /// Notation; the reply's Location gives it.
        /// </summary>
        public static bool PerformEDIGBN()
        {
            gclsXML x = StartXMLIn("BinLocation");
            AddDevice(x);
            x.AddTag("Request", PostDetail.Request);
            x.AddTagIfNotBlank("Warehouse", PostDetail.Warehouse);
            x.AddTag("Bin", PostDetail.Bin);
            x.AddTagIfNotBlank("Location", PostDetail.Notation);
            x.Close();
            return Send("EDIGBN", EndParameters(StartParameters()), x.XMLString);
        }

        #endregion

        #region Look-ups

        /// <summary>
        /// The address of the stock code's image of the multimedia type ImageMM; empty when
        /// there is none. The posting result is not touched.
        /// </summary>
        public static string COMQMM(string StockCode, string ImageMM)
        {
            gclsXML x = new gclsXML("Query");
            x.AddTag("StockCode", StockCode);
            x.AddTag("ImageMM", ImageMM);
            x.Close();
            return QueryTag("COMQMM", x.XMLString, "URL");
        }

        /// <summary>
        /// One column of the row of the table found by the keys; empty when there is none. The
        /// posting result is not touched.
        /// </summary>
        public static string COMFCH(string TableName, string Column, string Key, string FullKeyProvided, string Key2)
        {
            gclsXML x = new gclsXML("Fetch");
            x.AddTag("TableName", TableName);
            x.AddTag("Column", Column);
            x.AddTag("Key", Key);
            x.AddTagIfNotBlank("Key2", Key2);
            x.AddTag("FullKeyProvided", FullKeyProvided);
            x.Close();
            return QueryTag("COMFCH", x.XMLString, Column);
        }

        private static string QueryTag(string BO, string XMLIn, string Tag)
        {
            string Reply = GlobalInfo.SYSPRO.Query(BO, XMLIn);
            if (string.IsNullOrEmpty(Reply))
                return string.Empty;
            XmlDocument Doc = new XmlDocument();
            Doc.XmlResolver = null;
            try
            {
                Doc.LoadXml(Reply);
            }
            catch
            {
                return string.Empty;
            }
            XmlNodeList Nodes = Doc.GetElementsByTagName(Tag);
            if (Nodes.Count == 0)
                return string.Empty;
            return Nodes.Item(0).InnerText;
        }

        #endregion
    }
}
