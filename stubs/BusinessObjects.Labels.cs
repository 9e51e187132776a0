// Stand-in for the ERP server, for runs and tests on this machine (not part of the program):
// labels and verification. A pack or tare label saved (EDISCK) gets a serial; printing it
// (EDISCL) writes it into Print/ of the file area, and so does a label the Post module asks for
// with its fields (EDISCL too); a verification (EDIGCV) is recorded.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ErpStandIn
{
    internal partial class BusinessObjects
    {
        /// <summary>
        /// EDISCK: keeps the label's details (LabelInfo with its ItemDetails) under a new serial.
        /// </summary>
        private XElement LabelSave(Request R)
        {
            string Serial = Data.NextNumber("Label", 10);
            XElement Label = new XElement(R.Xml);
            Label.SetAttributeValue("Serial", Serial);
            Data.Section("Labels").Add(Label);
            return new XElement("LabelInfo", new XElement("Serial", Serial),
                new XElement("Shipment", ErpData.Tag(R.Xml, "Shipment")), new XElement("TareOrPack", ErpData.Tag(R.Xml, "TareOrPack")));
        }

        /// <summary>
        /// EDISCL: prints a saved label (the request is LabelPrint with its Serial, gmdlLabels):
        /// Print/(printer)_Label_(serial).txt. Sent as a post of the Post module, the XMLIn's
        /// LabelPrint holds the label's fields instead (PrintFields).
        /// </summary>
        private XElement LabelPrint(Request R)
        {
            if (R.Xml.Name != "LabelPrint")
                return PrintFields(R);
            string Serial = ErpData.Tag(R.Xml, "Serial");
            XElement Label = Data.Section("Labels").Elements().FirstOrDefault(l => ErpData.SameKey(ErpData.Text(l, "Serial"), Serial));
            if (Label == null)
                throw new ErpException("EDISCL: label '" + Serial + "' not found");
            string Printer = ErpData.Tag(R.Xml, "PrinterCode");
            string Full = Data.FilePath("Print/" + (Printer.Length > 0 ? Printer : "Default") + "_Label_" + ErpData.Text(Label, "Serial") + ".txt");
            Directory.CreateDirectory(Path.GetDirectoryName(Full));
            File.WriteAllLines(Full, new[] { ErpData.Tag(Label, "TareOrPack") + " label " + ErpData.Text(Label, "Serial") + ", shipment " + ErpData.Tag(Label, "Shipment") }
                .Concat(Label.Elements("ItemDetail").Select(i => ErpData.Tag(i, "Item") + " " + ErpData.Tag(i, "Quantity") + " " + ErpData.Tag(i, "Lot"))));
            return new XElement("LabelPrint", new XElement("Serial", ErpData.Text(Label, "Serial")), new XElement("Printer", Printer), new XElement("File", Data.FileName(Full)));
        }

        /// <summary>
        /// LabelCount copies (one when not sent) of a label of LabelType (LabelCode, or the
        /// container's label) filled from the fields sent, written into Print/ on the station's
        /// printer. A plate, stock code, job or order sent must be held.
        /// </summary>
        private XElement PrintFields(Request R)
        {
            XElement Fields = R.XmlInDocument;
            Posting P = StartPost(R, "LabelPrint");
            string Number = V(Fields, "Plate");
            XElement Plate = this.Plate(Number);
            if (Number.Length > 0 && Plate == null)
                P.Error("License plate '" + Number + "' not found");
            if (V(Fields, "StockCode").Length > 0 && StockCode(V(Fields, "StockCode")) == null)
                P.Error("Stock code '" + V(Fields, "StockCode") + "' not found");
            if (V(Fields, "Job").Length > 0 && Job(V(Fields, "Job")) == null)
                P.Error("Job '" + V(Fields, "Job") + "' not found");
            if (V(Fields, "PurchaseOrder").Length > 0 && Data.Find("PurchaseOrders", "Number", V(Fields, "PurchaseOrder")) == null)
                P.Error("Purchase order '" + V(Fields, "PurchaseOrder") + "' not found");
            if (V(Fields, "SalesOrder").Length > 0 && Data.Find("SalesOrders", "Number", V(Fields, "SalesOrder")) == null)
                P.Error("Sales order '" + V(Fields, "SalesOrder") + "' not found");
            string Code = V(Fields, "LabelCode").Length > 0 ? V(Fields, "LabelCode") : (Plate != null ? ErpData.Text(Plate, "Container") : V(Fields, "Container"));
            if (Code.Length == 0 && V(Fields, "LabelType").Length == 0)
                P.Error("No label type or label code sent");
            if (P.Refused)
                return EndPost(P, false);

            string Printer = V(Fields, "PrinterCode");
            int Copies = Math.Max(1, (int)Q(Fields, "LabelCount"));
            string Full = Data.FilePath("Print/" + (Printer.Length > 0 ? Printer : "Default") + "_" + (Code.Length > 0 ? Code : V(Fields, "LabelType")).Replace(" ", string.Empty)
                + "_" + Data.NextNumber("PrintedLabel", 6) + ".txt");
            Directory.CreateDirectory(Path.GetDirectoryName(Full));
            string[] Lines = new[] { V(Fields, "LabelType") + " label " + Code }
                .Concat(Fields.Elements().Where(e => !e.HasElements && e.Value.Trim().Length > 0 && e.Name != "PrinterCode").Select(e => e.Name.LocalName + ": " + e.Value.Trim()))
                .Concat(Plate == null ? new string[0] : PlateStock(Plate).Select(i => "Holds: " + ErpData.Text(i, "StockCode") + " " + ErpData.Text(i, "Quantity") + " " + ErpData.Text(i, "Lot")))
                .ToArray();
            File.WriteAllLines(Full, Enumerable.Repeat(Lines, Copies).SelectMany(l => l.Concat(new[] { string.Empty })));
            P.Reply.Add(new XElement("Printer", Printer), new XElement("Copies", Copies), new XElement("File", Data.FileName(Full)));
            return EndPost(P, false);
        }

        /// <summary>
        /// EDIGCV: XMLParameters says what (System, Action); XMLIn holds the pallet or shipment
        /// verified (ID) and its items, which are recorded.
        /// </summary>
        private XElement Verification(Request R)
        {
            XElement Items = R.XmlInDocument;
            XElement Record = new XElement("Verification", new XAttribute("System", ErpData.Tag(R.Xml, "System")),
                new XAttribute("Action", ErpData.Tag(R.Xml, "Action")), new XAttribute("Date", DateTime.Now.ToString("s")), Items);
            Data.Section("Verifications").Add(Record);
            return new XElement("Verify", new XElement("System", ErpData.Tag(R.Xml, "System")), new XElement("Action", ErpData.Tag(R.Xml, "Action")),
                new XElement("ID", ErpData.Tag(Items, "ID")), new XElement("Items", Items.Elements("Item").Count()));
        }
    }
}
