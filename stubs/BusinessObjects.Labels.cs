// Stand-in for the ERP server, for runs and tests on this machine (not part of the program):
// shipping labels and verification. A pack or tare label saved (EDISCK) gets a serial; printing
// it (EDISCL) writes it into Print/ of the file area; a verification (EDIGCV) is recorded.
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
        /// EDISCL: prints a saved label: Print/Label_(serial).txt on the printer named.
        /// </summary>
        private XElement LabelPrint(Request R)
        {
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
