// Stand-in for the ERP server, for runs and tests on this machine (not part of the program): the
// purchasing posts of the Post module: receipts from purchase orders (PORTOR) and requisition
// lines (EDITRQ).
using System;
using System.Linq;
using System.Xml.Linq;

namespace ErpStandIn
{
    internal partial class BusinessObjects
    {
        /// <summary>
        /// PORTOR: receives each item against its purchase order line (the Line sent, or else
        /// the first line of the stock code with something outstanding), into stock, or into
        /// inspection with Inspection Y. A line that must go through inspection (its
        /// ReceiptInto I) is error 250089 without it; a complete line is error 250073 and more
        /// than is outstanding a warning, both passed when warnings are ignored. The receipt's
        /// GRN (the item's Grn, the GRNNumber sent, or a new one) comes back as Grn.
        /// </summary>
        private XElement POReceipt(Request R)
        {
            XElement Document = R.XmlInDocument;
            Posting P = StartPost(R, "POReceipt");
            string Grn = V(Document, "GRNNumber");
            foreach (XElement Item in Items(P, Document))
            {
                string Number = V(Item, "PurchaseOrder");
                XElement Order = Data.Find("PurchaseOrders", "Number", Number);
                if (Order == null)
                {
                    P.Error("Purchase order '" + Number + "' not found");
                    continue;
                }
                string Code = V(Item, "StockCode");
                XElement Line = V(Item, "Line").Length > 0
                    ? Order.Elements("Line").FirstOrDefault(l => ErpData.SameKey(ErpData.Text(l, "Number"), V(Item, "Line")))
                    : Order.Elements("Line").Where(l => ErpData.SameKey(ErpData.Text(l, "StockCode"), Code)).OrderBy(l => Outstanding(l, "Received") > 0m ? 0 : 1).FirstOrDefault();
                if (Line == null || (Code.Length > 0 && !ErpData.SameKey(ErpData.Text(Line, "StockCode"), Code)))
                {
                    P.Error("Purchase order " + Number + " has no line " + V(Item, "Line") + " for " + Code);
                    continue;
                }
                Code = ErpData.Text(Line, "StockCode");
                string Whse = V(Item, "Warehouse").Length > 0 ? V(Item, "Warehouse") : ErpData.Text(Line, "Warehouse");
                string Bin = V(Item, "Bin"), Lot = V(Item, "Lot");
                decimal Quantity = Q(Item, "Quantity");
                bool Inspection = IsYes(V(Item, "Inspection"));
                if (!CheckQuantity(P, Quantity))
                    continue;
                if (ErpData.Text(Line, "ReceiptInto") == "I" && !Inspection)
                {
                    P.Error(250089, "Purchase order " + Number + " line " + ErpData.Text(Line, "Number") + " must be received into inspection");
                    continue;
                }
                decimal Left = Outstanding(Line, "Received");
                if (Left <= 0m)
                    P.Overridable(250073, "Purchase order " + Number + " line " + ErpData.Text(Line, "Number") + " is complete");
                else if (Quantity > Left)
                    P.Warning("Receipt of " + ErpData.ToText(Quantity) + " is more than the " + ErpData.ToText(Left) + " outstanding on purchase order " + Number + " line " + ErpData.Text(Line, "Number"));
                if (Inspection)
                {
                    if (!CheckCode(P, Code, Whse))
                        continue;
                    Line.SetAttributeValue("InInspection", ErpData.ToText(ErpData.Number(Line, "InInspection") + Quantity));
                }
                else if (Whse != "**")
                {
                    if (!CheckStock(P, Code, Whse, Bin, Lot))
                        continue;
                    XElement Stock = StockCode(Code);
                    if (IsYes(V(Item, "AutoSerial")) && ErpData.Text(Stock, "Serials") != "None" && !Item.Elements("Serials").Any())
                        for (int i = 0; i < (int)Quantity; i++)
                            Item.Add(new XElement("Serials", new XElement("SerialNumber", "S" + Data.NextNumber("Serial", 6)), new XElement("SerialQuantity", "1")));
                    Put(Code, Whse, Bin, Lot, Quantity);
                    AddSerials(P, Item, Code, Whse, Bin, Lot);
                }
                Line.SetAttributeValue("Received", ErpData.ToText(ErpData.Number(Line, "Received") + Quantity));
                if (V(Item, "Grn").Length > 0)
                    Grn = V(Item, "Grn");
            }
            if (!P.Refused)
                P.Reply.Add(new XElement("Grn", Grn.Length > 0 ? Grn : "GRN" + Data.NextNumber("Grn", 6)));
            return EndPost(P, true);
        }

        /// <summary>
        /// EDITRQ: adds a line to the requisition (a new one when none is named, given back as
        /// Requisition) as the requisition user, an operator whose password must match.
        /// </summary>
        private XElement RequisitionLine(Request R)
        {
            Posting P = StartPost(R, "RequisitionResponse");
            foreach (XElement Item in Items(P, R.XmlInDocument))
            {
                XElement User = Data.Find("Operators", "Code", V(Item, "User"));
                if (User == null || ErpData.Text(User, "Password") != V(Item, "Password"))
                {
                    P.Error("Invalid requisition user or password");
                    continue;
                }
                string Code = V(Item, "StockCode"), Whse = V(Item, "Warehouse");
                decimal Quantity = Q(Item, "Quantity");
                if (StockCode(Code) == null || (Whse.Length > 0 && Warehouse(Whse) == null))
                {
                    P.Error("Stock code '" + Code + "' or warehouse '" + Whse + "' not found");
                    continue;
                }
                if (!CheckQuantity(P, Quantity))
                    continue;
                string Number = V(Item, "Requisition");
                XElement Req = Number.Length == 0 ? null : Data.Find("Requisitions", "Number", Number);
                if (Req == null)
                {
                    Req = new XElement("Requisition", new XAttribute("Number", Number.Length > 0 ? Number : Data.NextNumber("Requisition", 6)),
                        new XAttribute("User", ErpData.Text(User, "Code")), new XAttribute("Supplier", V(Item, "Supplier")));
                    Data.Section("Requisitions").Add(Req);
                }
                int Line = Req.Elements("Line").Count() + 1;
                Req.Add(new XElement("Line", new XAttribute("Number", Line), new XAttribute("StockCode", Code), new XAttribute("Warehouse", Whse),
                    new XAttribute("Quantity", ErpData.ToText(Quantity)), new XAttribute("Reference", V(Item, "Reference"))));
                P.Reply.Add(new XElement("Requisition", ErpData.Text(Req, "Number")), new XElement("Line", Line));
            }
            return EndPost(P, false);
        }
    }
}
