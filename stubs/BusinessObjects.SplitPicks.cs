// Stand-in for the ERP server, for runs and tests on this machine (not part of the program): the
// split picks. A document picked by several handhelds, each with its own split of it, is picked
// in parts: each handheld posts what it picked (EDISPP, gmdlMain.UpdatePickInfo, and a reset
// taking its picks back, clsStatus.ResetSplit) and asks what the others picked since it last
// asked (EDISPQ, gmdlMain.UpdateOtherPicks). The picks are kept in the data's SplitPicks
// section, stamped with the time they came in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ErpStandIn
{
    internal partial class BusinessObjects
    {
        /// <summary>
        /// EDISPP: records the Picks of the SplitPick document (a negative quantity takes picked
        /// stock back; RemoveAllSerials Yes with it, all the line's serials) for the document's
        /// split. A document the data lacks, or a pick without a line or a quantity, is refused
        /// as the reply's ErrorMessage, and nothing is recorded.
        /// </summary>
        private XElement SplitPickPost(Request R)
        {
            string System = ErpData.Tag(R.Xml, "System"), ID = ErpData.Tag(R.Xml, "ID"), Split = ErpData.Tag(R.Xml, "Split");
            XElement Reply = new XElement("SplitPick", new XElement("System", System), new XElement("ID", ID), new XElement("Split", Split));
            List<XElement> Picks = R.Xml.Elements("Pick").ToList();
            string Error = null;
            if (Document(System, ID, null) == null)
                Error = System + " '" + ID + "' not found";
            else if (Picks.Count == 0)
                Error = "No Pick in the SplitPick document";
            else if (Picks.Any(p => ErpData.ToDecimal(V(p, "Line")) <= 0m || Q(p, "Quantity") == 0m))
                Error = "Each pick needs a line and a quantity";
            if (Error != null)
            {
                Reply.Add(new XElement("ErrorMessage", Error));
                return Reply;
            }
            string Stamp = DateTime.Now.ToString("yyyyMMddHHmmssff");
            foreach (XElement Pick in Picks)
                Data.Section("SplitPicks").Add(new XElement("Pick", new XAttribute("System", System), new XAttribute("ID", ID), new XAttribute("Split", Split),
                    new XAttribute("Line", V(Pick, "Line")), new XAttribute("Quantity", ErpData.ToText(Q(Pick, "Quantity"))),
                    new XAttribute("Bin", V(Pick, "Bin")), new XAttribute("TransferBin", V(Pick, "TransferBin")), new XAttribute("Lot", V(Pick, "Lot")),
                    new XAttribute("SerialNumber", V(Pick, "SerialNumber")), new XAttribute("RemoveAllSerials", YesNo(IsYes(V(Pick, "RemoveAllSerials")))),
                    new XAttribute("Stamp", Stamp)));
            Reply.Add(new XElement("Picks", Picks.Count));
            return Reply;
        }

        /// <summary>
        /// EDISPQ: the picks of the document's other splits recorded after Date (the stamp the
        /// last reply gave, LastUpdateDate and LastUpdateTime run together), of the Line and the
        /// SerialNumber when asked; then the stamp of the last one.
        /// </summary>
        private XElement SplitPickQuery(Request R)
        {
            string System = ErpData.Tag(R.Xml, "System"), ID = ErpData.Tag(R.Xml, "ID"), Split = ErpData.Tag(R.Xml, "Split");
            string After = ErpData.Tag(R.Xml, "Date"), Serial = ErpData.Tag(R.Xml, "SerialNumber");
            decimal Line = ErpData.ToDecimal(ErpData.Tag(R.Xml, "Line"));
            XElement Reply = new XElement("SplitQuery");
            if (Document(System, ID, null) == null)
            {
                Reply.Add(new XElement("ErrorMessage", System + " '" + ID + "' not found"));
                return Reply;
            }
            List<XElement> Picks = Data.Section("SplitPicks").Elements("Pick")
                .Where(p => ErpData.SameKey(ErpData.Text(p, "System"), System) && ErpData.SameKey(ErpData.Text(p, "ID"), ID)
                    && !ErpData.SameKey(ErpData.Text(p, "Split"), Split) && string.CompareOrdinal(ErpData.Text(p, "Stamp"), After) > 0
                    && (Line <= 0m || ErpData.Number(p, "Line") == Line) && (Serial.Length == 0 || ErpData.SameKey(ErpData.Text(p, "SerialNumber"), Serial)))
                .OrderBy(p => ErpData.Text(p, "Stamp"), StringComparer.Ordinal).ToList();
            foreach (XElement Pick in Picks)
                Reply.Add(new XElement("Pick", new XElement("Line", ErpData.Text(Pick, "Line")), new XElement("Quantity", ErpData.Text(Pick, "Quantity")),
                    new XElement("Bin", ErpData.Text(Pick, "Bin")), new XElement("TransferBin", ErpData.Text(Pick, "TransferBin")), new XElement("Lot", ErpData.Text(Pick, "Lot"))));
            if (Picks.Count > 0)
            {
                string Last = ErpData.Text(Picks.Last(), "Stamp");
                Reply.Add(new XElement("LastUpdateDate", Last.Substring(0, 8)), new XElement("LastUpdateTime", Last.Substring(8)));
            }
            return Reply;
        }
    }
}
