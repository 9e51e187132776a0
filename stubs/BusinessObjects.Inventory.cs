// Stand-in for the ERP server, for runs and tests on this machine (not part of the program): the
// direct inventory posts of the Post module (bin and warehouse transfers, goods in transit,
// adjustments, expense issues, receipts, serial locations, stock take and cycle counts, sales
// order allocations) and the shared way every direct post is answered: the parameters document
// says whether warnings are ignored, XMLIn holds the items, and the reply carries each refusal as
// an ErrorDescription (with the Number the program tests, where it tests one) and each warning as
// a WarningDescription. A refused post changes nothing. Also the stock code set-up (INVSST).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ErpStandIn
{
    internal partial class BusinessObjects
    {
        #region Posting
        /// <summary>
        /// The reply of a post being answered and the data as it was before it.
        /// </summary>
        private class Posting
        {
            public XElement Reply;
            public bool IgnoreWarnings;
            public XElement Saved;

            public void Error(string Text)
            {
                Error(0, Text);
            }

            public void Error(int Number, string Text)
            {
                Reply.Add(Message("ErrorDescription", Number, Text));
            }

            /// <summary>
            /// A warning stops the post unless warnings are ignored; the program then asks and
            /// posts again ignoring them.
            /// </summary>
            public void Warning(string Text)
            {
                if (!IgnoreWarnings)
                    Reply.Add(Message("WarningDescription", 0, Text));
            }

            /// <summary>
            /// An error the program may post past by ignoring warnings (an over-issue, a closed
            /// line or job).
            /// </summary>
            public void Overridable(int Number, string Text)
            {
                if (!IgnoreWarnings)
                    Error(Number, Text);
            }

            public bool Refused
            {
                get { return Reply.Elements("ErrorDescription").Any() || Reply.Elements("WarningDescription").Any(); }
            }

            private static XElement Message(string Name, int Number, string Text)
            {
                XElement M = new XElement(Name, Text);
                if (Number != 0)
                    M.SetAttributeValue("Number", Number);
                return M;
            }
        }

        private Posting StartPost(Request R, string ReplyName)
        {
            return new Posting
            {
                Reply = new XElement(ReplyName),
                IgnoreWarnings = IsYes(ErpData.Tag(R.Xml, "IgnoreWarnings")),
                Saved = Data.Snapshot(),
            };
        }

        /// <summary>
        /// Undoes the post's changes when it was refused; a post that went through gets a
        /// journal number when it moved stock (Journal).
        /// </summary>
        private XElement EndPost(Posting P, bool Journal)
        {
            if (P.Refused)
                Data.Restore(P.Saved);
            else if (Journal)
                P.Reply.AddFirst(new XElement("Journal", Data.NextNumber("Journal", 6)));
            return P.Reply;
        }

        /// <summary>
        /// The items of the post's XMLIn; none is a refusal.
        /// </summary>
        private static List<XElement> Items(Posting P, XElement Document)
        {
            List<XElement> Found = Document.Elements("Item").ToList();
            if (Found.Count == 0)
                P.Error("No Item in the " + Document.Name.LocalName + " document");
            return Found;
        }

        /// <summary>
        /// The text of a child element (not of a deeper one), or empty.
        /// </summary>
        private static string V(XElement Parent, string Name)
        {
            XElement Found = Parent.Element(Name);
            return Found == null ? string.Empty : Found.Value.Trim();
        }

        private static decimal Q(XElement Parent, string Name)
        {
            return ErpData.ToDecimal(V(Parent, Name));
        }

        private static string Where(string Code, string Whse, string Bin, string Lot)
        {
            return Code + " in warehouse " + Whse + (Bin.Length > 0 ? " bin " + Bin : string.Empty) + (Lot.Length > 0 ? " lot " + Lot : string.Empty);
        }
        #endregion

        #region Stock checks and movements
        private bool Binned(string Whse)
        {
            XElement W = Warehouse(Whse);
            return W != null && IsYes(ErpData.Text(W, "Bins"));
        }

        /// <summary>
        /// The bin stock is kept under: none in a warehouse without bins.
        /// </summary>
        private string BinOf(string Whse, string Bin)
        {
            return Binned(Whse) ? Bin : string.Empty;
        }

        private bool BinExists(string Whse, string Bin)
        {
            return Data.Section("Bins").Elements("Bin").Any(b => ErpData.SameKey(ErpData.Text(b, "Code"), Bin) && ErpData.SameKey(ErpData.Text(b, "Warehouse"), Whse));
        }

        /// <summary>
        /// A bin of a warehouse with bins must be one of its bins.
        /// </summary>
        private bool CheckBin(Posting P, string Whse, string Bin)
        {
            if (!Binned(Whse))
                return true;
            if (Bin.Length == 0)
            {
                P.Error("A bin is required in warehouse " + Whse);
                return false;
            }
            if (!BinExists(Whse, Bin))
            {
                P.Error(240118, "Bin " + Bin + " not found in warehouse " + Whse);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The stock code and warehouse must exist, the bin be one of the warehouse's (a null Bin
        /// is not checked: the stock is taken from any bin), and a lot be given for a lot
        /// traceable stock code.
        /// </summary>
        private bool CheckStock(Posting P, string Code, string Whse, string Bin, string Lot)
        {
            if (!CheckCode(P, Code, Whse))
                return false;
            XElement Stock = StockCode(Code);
            if (Bin != null && !CheckBin(P, Whse, Bin))
                return false;
            if (IsYes(ErpData.Text(Stock, "Lots")) && Lot.Length == 0)
            {
                P.Error("Stock code " + Code + " is lot traceable: a lot is required");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The stock code and the warehouse must exist.
        /// </summary>
        private bool CheckCode(Posting P, string Code, string Whse)
        {
            if (StockCode(Code) == null)
            {
                P.Error("Stock code '" + Code + "' not found");
                return false;
            }
            if (Warehouse(Whse) == null)
            {
                P.Error("Warehouse '" + Whse + "' not found");
                return false;
            }
            return true;
        }

        private static bool CheckQuantity(Posting P, decimal Quantity)
        {
            if (Quantity <= 0m)
            {
                P.Error("The quantity must be more than zero");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Takes stock; refused when the place holds less.
        /// </summary>
        private bool Take(Posting P, string Code, string Whse, string Bin, string Lot, decimal Quantity)
        {
            Bin = BinOf(Whse, Bin);
            decimal OnHand = Data.OnHand(Code, Whse, Bin, Lot);
            if (OnHand < Quantity)
            {
                P.Error("Insufficient stock: " + ErpData.ToText(OnHand) + " of " + Where(Code, Whse, Bin, Lot) + ", " + ErpData.ToText(Quantity) + " wanted");
                return false;
            }
            Data.AddStock(Code, Whse, Bin, Lot, -Quantity);
            return true;
        }

        /// <summary>
        /// Takes stock from the places holding it in the warehouse (of the lot, when one is
        /// given), in bin order; refused when they hold less altogether.
        /// </summary>
        private bool TakeAny(Posting P, string Code, string Whse, string Lot, decimal Quantity)
        {
            List<XElement> Rows = Data.StockRows(Code, Whse).Where(r => ErpData.Number(r, "Quantity") > 0m
                && (Lot.Length == 0 || ErpData.SameKey(ErpData.Text(r, "Lot"), Lot))).ToList();
            decimal OnHand = Rows.Sum(r => ErpData.Number(r, "Quantity"));
            if (OnHand < Quantity)
            {
                P.Error("Insufficient stock: " + ErpData.ToText(OnHand) + " of " + Where(Code, Whse, string.Empty, Lot) + ", " + ErpData.ToText(Quantity) + " wanted");
                return false;
            }
            foreach (XElement Row in Rows)
            {
                decimal Taken = Math.Min(Quantity, ErpData.Number(Row, "Quantity"));
                Row.SetAttributeValue("Quantity", ErpData.ToText(ErpData.Number(Row, "Quantity") - Taken));
                Quantity -= Taken;
            }
            return true;
        }

        private void Put(string Code, string Whse, string Bin, string Lot, decimal Quantity)
        {
            Data.AddStock(Code, Whse, BinOf(Whse, Bin), Lot, Quantity);
        }

        /// <summary>
        /// The serial numbers of an item (its Serials levels).
        /// </summary>
        private static List<string> SerialNumbers(XElement Item)
        {
            return Item.Elements("Serials").Select(s => V(s, "SerialNumber")).Where(s => s.Length > 0).ToList();
        }

        private XElement HeldSerial(string Code, string Serial)
        {
            return Data.Section("Serials").Elements("Serial").FirstOrDefault(s =>
                ErpData.SameKey(ErpData.Text(s, "Number"), Serial) && ErpData.SameKey(ErpData.Text(s, "StockCode"), Code));
        }

        /// <summary>
        /// Serials leaving stock must be held in the warehouse; they are taken off, or only their
        /// SerialQuantity when the serial holds more (its Quantity).
        /// </summary>
        private void TakeSerials(Posting P, XElement Item, string Code, string Whse)
        {
            foreach (XElement Level in Item.Elements("Serials").Where(s => V(s, "SerialNumber").Length > 0))
            {
                string Serial = V(Level, "SerialNumber");
                decimal Part = Q(Level, "SerialQuantity");
                XElement Held = HeldSerial(Code, Serial);
                if (Held == null || !ErpData.SameKey(ErpData.Text(Held, "Warehouse"), Whse))
                    P.Error("Serial " + Serial + " of " + Code + " is not in stock in warehouse " + Whse);
                else if (Part > 0m && ErpData.Number(Held, "Quantity") > Part)
                    Held.SetAttributeValue("Quantity", ErpData.ToText(ErpData.Number(Held, "Quantity") - Part));
                else
                    Held.Remove();
            }
        }

        /// <summary>
        /// Serials coming into stock must not be held already; a stock code without serials keeps
        /// none.
        /// </summary>
        private void AddSerials(Posting P, XElement Item, string Code, string Whse, string Bin, string Lot)
        {
            XElement Stock = StockCode(Code);
            if (Stock != null && ErpData.Text(Stock, "Serials").Equals("None", StringComparison.OrdinalIgnoreCase))
                return;
            foreach (string Serial in SerialNumbers(Item))
            {
                if (HeldSerial(Code, Serial) != null)
                    P.Error("Serial " + Serial + " of " + Code + " is already in stock");
                else
                    Data.Section("Serials").Add(new XElement("Serial", new XAttribute("Number", Serial), new XAttribute("StockCode", Code),
                        new XAttribute("Warehouse", Whse), new XAttribute("Bin", BinOf(Whse, Bin)), new XAttribute("Lot", Lot)));
            }
        }

        /// <summary>
        /// Serials moving with their stock must be held in the warehouse they leave.
        /// </summary>
        private void MoveSerials(Posting P, XElement Item, string Code, string Whse, string ToWhse, string ToBin)
        {
            foreach (string Serial in SerialNumbers(Item))
            {
                XElement Held = HeldSerial(Code, Serial);
                if (Held == null || !ErpData.SameKey(ErpData.Text(Held, "Warehouse"), Whse))
                {
                    P.Error("Serial " + Serial + " of " + Code + " is not in stock in warehouse " + Whse);
                    continue;
                }
                Held.SetAttributeValue("Warehouse", ToWhse);
                Held.SetAttributeValue("Bin", BinOf(ToWhse, ToBin));
            }
        }
        #endregion

        #region Transfers
        /// <summary>
        /// INVTMB and EDITBT: moves stock from Bin to DestinationBin in its warehouse. EDITBT's
        /// AllocFlag Y releases the sales order allocations of the stock moved; any other value
        /// moves them with it.
        /// </summary>
        private XElement BinTransfer(Request R)
        {
            Posting P = StartPost(R, "BinTransfer");
            string AllocFlag = R.BusinessObject == "EDITBT" ? ErpData.Tag(R.Xml, "AllocFlag") : string.Empty;
            foreach (XElement Item in Items(P, R.XmlInDocument))
            {
                string Code = V(Item, "StockCode"), Whse = V(Item, "Warehouse"), Bin = V(Item, "Bin"), Lot = V(Item, "Lot");
                string To = V(Item, "DestinationBin");
                decimal Quantity = Q(Item, "Quantity");
                if (!CheckStock(P, Code, Whse, Bin, Lot) || !CheckQuantity(P, Quantity))
                    continue;
                if (To.Length == 0 || ErpData.SameKey(To, Bin))
                {
                    P.Error("The destination bin must be another bin than " + Bin);
                    continue;
                }
                if (!CheckBin(P, Whse, To) || !Take(P, Code, Whse, Bin, Lot, Quantity))
                    continue;
                Put(Code, Whse, To, Lot, Quantity);
                MoveSerials(P, Item, Code, Whse, Whse, To);
                if (R.BusinessObject == "EDITBT")
                    MoveAllocations(Code, Whse, Bin, Lot, To, Quantity, IsYes(AllocFlag));
            }
            return EndPost(P, true);
        }

        /// <summary>
        /// The sales order allocations of stock moved out of a bin, up to the quantity moved:
        /// released, or moved to the new bin.
        /// </summary>
        private void MoveAllocations(string Code, string Whse, string Bin, string Lot, string To, decimal Quantity, bool Release)
        {
            foreach (XElement A in Data.Section("SalesOrders").Descendants("Allocation").Where(a => ErpData.SameKey(ErpData.Text(a, "StockCode"), Code)
                && ErpData.SameKey(ErpData.Text(a, "Warehouse"), Whse) && ErpData.SameKey(ErpData.Text(a, "Bin"), Bin) && ErpData.SameKey(ErpData.Text(a, "Lot"), Lot)).ToList())
            {
                if (Quantity <= 0m)
                    break;
                decimal Moved = Math.Min(Quantity, ErpData.Number(A, "Quantity"));
                Quantity -= Moved;
                A.SetAttributeValue("Quantity", ErpData.ToText(ErpData.Number(A, "Quantity") - Moved));
                if (!Release)
                    A.AddAfterSelf(new XElement("Allocation", new XAttribute("StockCode", Code), new XAttribute("Warehouse", Whse),
                        new XAttribute("Bin", To), new XAttribute("Lot", Lot), new XAttribute("Quantity", ErpData.ToText(Moved))));
                if (ErpData.Number(A, "Quantity") == 0m)
                    A.Remove();
            }
        }

        /// <summary>
        /// A transfer between two warehouses is refused when the data's transfer rule for them
        /// says No for that direction.
        /// </summary>
        private bool TransferAllowed(Posting P, string From, string To)
        {
            foreach (XElement T in Data.Section("Transfers").Elements("Transfer"))
            {
                string Flag = null;
                if (ErpData.SameKey(ErpData.Text(T, "Warehouse1"), From) && ErpData.SameKey(ErpData.Text(T, "Warehouse2"), To))
                    Flag = ErpData.Text(T, "OneToTwo");
                else if (ErpData.SameKey(ErpData.Text(T, "Warehouse2"), From) && ErpData.SameKey(ErpData.Text(T, "Warehouse1"), To))
                    Flag = ErpData.Text(T, "TwoToOne");
                if (Flag != null && !IsYes(Flag))
                {
                    P.Error("Transfers from warehouse " + From + " to warehouse " + To + " are not allowed");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// INVTMT (WhseTransfer): stock moves at once to DestinationWarehouse, into
        /// DestinationBin or else the bin of the same name. INVTMO (WhseTransferOut): stock leaves
        /// for goods in transit, all items of the post as lines of one transfer, whose reference
        /// (GtrReference) is the first item's Reference or a new one. INVTMI (WhseTransferIn): the
        /// goods in transit line (Line) from Warehouse to DestinationWarehouse comes in, into Bin;
        /// no more than is still outstanding on it.
        /// </summary>
        private XElement WarehouseTransfer(Request R)
        {
            XElement Document = R.XmlInDocument;
            Posting P = StartPost(R, Document.Name.LocalName);
            XElement Git = null;
            foreach (XElement Item in Items(P, Document))
            {
                string Code = V(Item, "StockCode"), Whse = V(Item, "Warehouse"), Bin = V(Item, "Bin"), Lot = V(Item, "Lot");
                string ToWhse = V(Item, "DestinationWarehouse"), ToBin = V(Item, "DestinationBin");
                decimal Quantity = Q(Item, "Quantity");
                switch (R.BusinessObject)
                {
                    case "INVTMT":
                        if (!CheckStock(P, Code, Whse, Bin, Lot) || !CheckQuantity(P, Quantity) || !CheckDestination(P, Whse, ToWhse) || !TransferAllowed(P, Whse, ToWhse))
                            continue;
                        if (ToBin.Length == 0)
                            ToBin = BinExists(ToWhse, Bin) ? Bin : DefaultBin(Code, ToWhse);
                        if (!CheckBin(P, ToWhse, ToBin) || !Take(P, Code, Whse, Bin, Lot, Quantity))
                            continue;
                        Put(Code, ToWhse, ToBin, Lot, Quantity);
                        MoveSerials(P, Item, Code, Whse, ToWhse, ToBin);
                        break;
                    case "INVTMO":
                        if (!CheckStock(P, Code, Whse, Bin, Lot) || !CheckQuantity(P, Quantity))
                            continue;
                        if (ToWhse.Length > 0 && (!CheckDestination(P, Whse, ToWhse) || !TransferAllowed(P, Whse, ToWhse)))
                            continue;
                        if (!Take(P, Code, Whse, Bin, Lot, Quantity))
                            continue;
                        TakeSerials(P, Item, Code, Whse);
                        if (Git == null)
                        {
                            string Reference = V(Item, "Reference");
                            if (Reference.Length == 0 || Data.Find("GitTransfers", "Reference", Reference) != null)
                                Reference = "GTR" + Data.NextNumber("GitTransfer", 6);
                            Git = new XElement("GitTransfer", new XAttribute("Reference", Reference), new XAttribute("SourceWarehouse", Whse),
                                new XAttribute("TargetWarehouse", ToWhse), new XAttribute("Date", DateTime.Now.ToString("yyyy-MM-dd")));
                            Data.Section("GitTransfers").Add(Git);
                        }
                        Git.Add(new XElement("Line", new XAttribute("Number", Git.Elements("Line").Count() + 1), new XAttribute("StockCode", Code),
                            new XAttribute("Lot", Lot), new XAttribute("Quantity", ErpData.ToText(Quantity)), new XAttribute("Received", "0"),
                            SerialNumbers(Item).Select(s => new XElement("Serial", s))));
                        break;
                    case "INVTMI":
                        if (!CheckStock(P, Code, ToWhse, Bin, Lot) || !CheckQuantity(P, Quantity))
                            continue;
                        XElement Line = GitLine(Whse, ToWhse, V(Item, "Reference"), Q(Item, "Line"), Code);
                        if (Line == null)
                        {
                            P.Error("No goods in transit line " + V(Item, "Line") + " of " + Code + " from warehouse " + Whse + " to " + ToWhse);
                            continue;
                        }
                        decimal Outstanding = ErpData.Number(Line, "Quantity") - ErpData.Number(Line, "Received");
                        if (Quantity > Outstanding)
                        {
                            P.Error("Only " + ErpData.ToText(Outstanding) + " of " + Code + " outstanding on goods in transit line " + ErpData.Text(Line, "Number"));
                            continue;
                        }
                        Line.SetAttributeValue("Received", ErpData.ToText(ErpData.Number(Line, "Received") + Quantity));
                        Put(Code, ToWhse, Bin, Lot, Quantity);
                        AddSerials(P, Item, Code, ToWhse, Bin, Lot);
                        break;
                }
            }
            if (Git != null)
                P.Reply.Add(new XElement("GtrReference", ErpData.Text(Git, "Reference")));
            return EndPost(P, true);
        }

        private bool CheckDestination(Posting P, string Whse, string ToWhse)
        {
            if (Warehouse(ToWhse) == null)
            {
                P.Error("Destination warehouse '" + ToWhse + "' not found");
                return false;
            }
            if (ErpData.SameKey(Whse, ToWhse))
            {
                P.Error("The destination warehouse must be another warehouse than " + Whse);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The line of a goods in transit transfer between the warehouses (to any warehouse when
        /// the transfer named none), the transfer of the reference first.
        /// </summary>
        private XElement GitLine(string From, string To, string Reference, decimal Line, string Code)
        {
            return Data.Section("GitTransfers").Elements("GitTransfer")
                .Where(g => ErpData.SameKey(ErpData.Text(g, "SourceWarehouse"), From)
                    && (ErpData.Text(g, "TargetWarehouse").Length == 0 || ErpData.SameKey(ErpData.Text(g, "TargetWarehouse"), To)))
                .OrderBy(g => ErpData.SameKey(ErpData.Text(g, "Reference"), Reference) ? 0 : 1)
                .SelectMany(g => g.Elements("Line"))
                .FirstOrDefault(l => ErpData.Number(l, "Number") == Line && ErpData.SameKey(ErpData.Text(l, "StockCode"), Code));
        }

        /// <summary>
        /// INVQGT: the goods in transit transfers of the reference (and of the source and target
        /// warehouses when sent), with their lines; completed ones only when asked for. Nothing
        /// found gives an empty query.
        /// </summary>
        private XElement GitQuery(Request R)
        {
            string Reference = ErpData.Tag(R.Xml, "GtrReference");
            string From = ErpData.Tag(R.Xml, "SourceWarehouse");
            string To = ErpData.Tag(R.Xml, "TargetWarehouse");
            bool Completed = IsYes(ErpData.Tag(R.Xml, "IncludeCompletedTransfers"));
            bool CompletedLines = IsYes(ErpData.Tag(R.Xml, "IncludeCompletedLines")) || IsYes(ErpData.Tag(R.Xml, "IncludeZeroOutstandingQty")) || IsYes(ErpData.Tag(R.Xml, "IncludeZeroOutstanding"));
            bool LotSerial = IsYes(ErpData.Tag(R.Xml, "IncludeLotSerial"));
            Func<XElement, decimal> Outstanding = l => ErpData.Number(l, "Quantity") - ErpData.Number(l, "Received");

            XElement Reply = new XElement("GoodsInTransitQuery");
            foreach (XElement Git in Data.Section("GitTransfers").Elements("GitTransfer").Where(g => (Reference.Length == 0 || ErpData.SameKey(ErpData.Text(g, "Reference"), Reference))
                && (From.Length == 0 || ErpData.SameKey(ErpData.Text(g, "SourceWarehouse"), From)) && (To.Length == 0 || ErpData.SameKey(ErpData.Text(g, "TargetWarehouse"), To))))
            {
                if (!Completed && !Git.Elements("Line").Any(l => Outstanding(l) > 0m))
                    continue;
                XElement Source = Warehouse(ErpData.Text(Git, "SourceWarehouse"));
                XElement Target = Warehouse(ErpData.Text(Git, "TargetWarehouse"));
                XElement Item = new XElement("GoodsInTransitItem",
                    new XElement("GtrReference", ErpData.Text(Git, "Reference")),
                    new XElement("SourceWarehouse", ErpData.Text(Git, "SourceWarehouse")),
                    new XElement("SourceWarehouseDescription", Source == null ? string.Empty : ErpData.Text(Source, "Description")),
                    new XElement("TargetWarehouse", ErpData.Text(Git, "TargetWarehouse")),
                    new XElement("TargetWarehouseDescription", Target == null ? string.Empty : ErpData.Text(Target, "Description")),
                    new XElement("DateCreated", ErpData.Text(Git, "Date")));
                foreach (XElement Line in Git.Elements("Line").Where(l => CompletedLines || Outstanding(l) > 0m))
                {
                    XElement Stock = StockCode(ErpData.Text(Line, "StockCode"));
                    XElement Detail = new XElement("GoodsInTransitDetail",
                        new XElement("Line", ErpData.Text(Line, "Number")),
                        new XElement("StockCode", ErpData.Text(Line, "StockCode")),
                        new XElement("StockDescription", Stock == null ? string.Empty : ErpData.Text(Stock, "Description")),
                        new XElement("Uom", Stock == null ? string.Empty : ErpData.Text(Stock, "UOM")),
                        new XElement("Quantity", ErpData.ToText(ErpData.Number(Line, "Quantity"))),
                        new XElement("QtyReceived", ErpData.ToText(ErpData.Number(Line, "Received"))),
                        new XElement("OutstandingQty", ErpData.ToText(Outstanding(Line))));
                    if (LotSerial && ErpData.Text(Line, "Lot").Length > 0)
                        Detail.Add(new XElement("LotTransferItem", new XElement("Lot", ErpData.Text(Line, "Lot")), new XElement("QtyOutstanding", ErpData.ToText(Outstanding(Line)))));
                    if (LotSerial)
                        foreach (XElement Serial in Line.Elements("Serial").Where(s => HeldSerial(ErpData.Text(Line, "StockCode"), s.Value) == null))
                            Detail.Add(new XElement("SerialTransferItem", new XElement("Serial", Serial.Value), new XElement("QtyOutstanding", "1")));
                    Item.Add(Detail);
                }
                Reply.Add(Item);
            }
            return Reply;
        }
        #endregion

        #region Adjustments, expenses, receipts
        /// <summary>
        /// INVTMA: adds the quantity (takes it when negative); with Physical the quantity is the
        /// count that replaces what is on hand.
        /// </summary>
        private XElement Adjustment(Request R)
        {
            Posting P = StartPost(R, "Adjustment");
            foreach (XElement Item in Items(P, R.XmlInDocument))
            {
                string Code = V(Item, "StockCode"), Whse = V(Item, "Warehouse"), Bin = V(Item, "Bin"), Lot = V(Item, "Lot");
                decimal Quantity = Q(Item, "Quantity");
                if (!CheckStock(P, Code, Whse, Bin, Lot))
                    continue;
                if (IsYes(V(Item, "Physical")))
                {
                    if (Quantity < 0m)
                        P.Error("A physical count can not be negative");
                    else
                        Data.SetStock(Code, Whse, BinOf(Whse, Bin), Lot, Quantity);
                }
                else if (Quantity < 0m)
                {
                    if (Take(P, Code, Whse, Bin, Lot, -Quantity))
                        TakeSerials(P, Item, Code, Whse);
                }
                else if (CheckQuantity(P, Quantity))
                {
                    Put(Code, Whse, Bin, Lot, Quantity);
                    AddSerials(P, Item, Code, Whse, Bin, Lot);
                }
            }
            return EndPost(P, true);
        }

        /// <summary>
        /// INVTME: issues the quantity from stock to the ledger code.
        /// </summary>
        private XElement Expense(Request R)
        {
            Posting P = StartPost(R, "Expense");
            foreach (XElement Item in Items(P, R.XmlInDocument))
            {
                string Code = V(Item, "StockCode"), Whse = V(Item, "Warehouse"), Bin = V(Item, "Bin"), Lot = V(Item, "Lot");
                decimal Quantity = Q(Item, "Quantity");
                if (CheckStock(P, Code, Whse, Bin, Lot) && CheckQuantity(P, Quantity) && Take(P, Code, Whse, Bin, Lot, Quantity))
                    TakeSerials(P, Item, Code, Whse);
            }
            return EndPost(P, true);
        }

        /// <summary>
        /// INVTMR: receives the quantity into stock, at the unit cost sent (Cost, which then is the
        /// stock code's current cost); with none or zero, at the current cost.
        /// </summary>
        private XElement Receipt(Request R)
        {
            Posting P = StartPost(R, "Receipt");
            foreach (XElement Item in Items(P, R.XmlInDocument))
            {
                string Code = V(Item, "StockCode"), Whse = V(Item, "Warehouse"), Bin = V(Item, "Bin"), Lot = V(Item, "Lot");
                decimal Quantity = Q(Item, "Quantity"), Cost = Q(Item, "Cost");
                if (!CheckStock(P, Code, Whse, Bin, Lot) || !CheckQuantity(P, Quantity))
                    continue;
                Put(Code, Whse, Bin, Lot, Quantity);
                AddSerials(P, Item, Code, Whse, Bin, Lot);
                if (Cost > 0m)
                    StockCode(Code).SetAttributeValue("Cost", ErpData.ToText(Cost));
            }
            return EndPost(P, true);
        }

        /// <summary>
        /// EDIQBK: the bucket stock is taken from: the place's position (1 for the first) among
        /// the places holding the stock code in the warehouse, in bin and lot order.
        /// </summary>
        private XElement BucketQuery(Request R)
        {
            string Code = ErpData.Tag(R.Xml, "StockCode"), Whse = ErpData.Tag(R.Xml, "Warehouse");
            string Bin = BinOf(Whse, ErpData.Tag(R.Xml, "Bin")), Lot = ErpData.Tag(R.Xml, "Lot");
            List<XElement> Places = Data.StockRows(Code, Whse).Where(r => ErpData.Number(r, "Quantity") > 0m).ToList();
            int Index = Places.FindIndex(r => ErpData.SameKey(ErpData.Text(r, "Bin"), Bin) && ErpData.SameKey(ErpData.Text(r, "Lot"), Lot));
            XElement Reply = new XElement("BucketQuery", new XElement("StockCode", Code), new XElement("Warehouse", Whse));
            if (Index < 0)
                Reply.Add(new XElement("ErrorDescription", "No stock of " + Where(Code, Whse, Bin, Lot) + " to take a bucket from"));
            else
                Reply.Add(new XElement("Bucket", Index + 1));
            return Reply;
        }

        /// <summary>
        /// INVTSR: puts each serial held of the stock code in the warehouse and bin sent.
        /// </summary>
        private XElement SerialLocation(Request R)
        {
            Posting P = StartPost(R, "SerialLocation");
            foreach (XElement Item in Items(P, R.XmlInDocument))
            {
                string Code = V(Item, "StockCode"), Whse = V(Item, "Warehouse"), Bin = V(Item, "Bin");
                if (Warehouse(Whse) == null)
                {
                    P.Error("Warehouse '" + Whse + "' not found");
                    continue;
                }
                foreach (string Serial in SerialNumbers(Item))
                {
                    XElement Held = HeldSerial(Code, Serial);
                    if (Held == null)
                    {
                        P.Error("Serial " + Serial + " of " + Code + " is not in stock");
                        continue;
                    }
                    Held.SetAttributeValue("Warehouse", Whse);
                    Held.SetAttributeValue("Bin", BinOf(Whse, Bin));
                }
            }
            return EndPost(P, false);
        }

        /// <summary>
        /// EDIGSP: the serials issued from a stock code that a receipt under another code takes
        /// on; each must have left the old code's stock.
        /// </summary>
        private XElement SerialPost(Request R)
        {
            Posting P = StartPost(R, "SerialPost");
            foreach (XElement Item in Items(P, R.XmlInDocument))
            {
                string Code = V(Item, "StockCode");
                foreach (string Serial in SerialNumbers(Item))
                {
                    if (HeldSerial(Code, Serial) != null)
                        P.Error("Serial " + Serial + " is still in stock under " + Code);
                    else
                        P.Reply.Add(new XElement("Serial", new XElement("SerialNumber", Serial), new XElement("FromStockCode", Code)));
                }
            }
            return EndPost(P, false);
        }
        #endregion

        #region Stock take and cycle counts
        /// <summary>
        /// Records a count of a stock take or cycle count line: it replaces the count of the bin
        /// and lot with CaptureReplace, and adds to it otherwise. Gives the new count.
        /// </summary>
        private static decimal Count(XElement Line, XElement Item)
        {
            string Bin = V(Item, "Bin"), Lot = V(Item, "Lot");
            XElement Counted = Line.Elements("Count").FirstOrDefault(c => ErpData.SameKey(ErpData.Text(c, "Bin"), Bin) && ErpData.SameKey(ErpData.Text(c, "Lot"), Lot));
            if (Counted == null)
            {
                Counted = new XElement("Count", new XAttribute("Bin", Bin), new XAttribute("Lot", Lot), new XAttribute("Quantity", "0"));
                Line.Add(Counted);
            }
            decimal Quantity = (IsYes(V(Item, "CaptureReplace")) ? 0m : ErpData.Number(Counted, "Quantity")) + Q(Item, "Quantity");
            Counted.SetAttributeValue("Quantity", ErpData.ToText(Quantity));
            if (V(Item, "Ticket").Length > 0)
                Counted.SetAttributeValue("Ticket", V(Item, "Ticket"));
            return Quantity;
        }

        /// <summary>
        /// The stock take table's line of the warehouse and stock code.
        /// </summary>
        private XElement TakeLine(string Whse, string Code)
        {
            return Data.Section("StockTakes").Elements("StockTake").FirstOrDefault(t => ErpData.SameKey(ErpData.Text(t, "Warehouse"), Whse) && ErpData.SameKey(ErpData.Text(t, "StockCode"), Code));
        }

        /// <summary>
        /// Checks a counted item: warehouse, stock code, and a bin, lot or serial that is not
        /// held only when CreateBins, CreateLots or CreateSerials allow it (a bin is then made).
        /// </summary>
        private bool CheckCount(Posting P, Request R, XElement Item, string Whse, string Code)
        {
            string Bin = V(Item, "Bin"), Lot = V(Item, "Lot");
            if (Warehouse(Whse) == null || StockCode(Code) == null)
            {
                P.Error("Warehouse '" + Whse + "' or stock code '" + Code + "' not found");
                return false;
            }
            if (Binned(Whse) && Bin.Length > 0 && !BinExists(Whse, Bin))
            {
                if (!IsYes(ErpData.Tag(R.Xml, "CreateBins")))
                {
                    P.Error(240118, "Bin " + Bin + " not found in warehouse " + Whse);
                    return false;
                }
                Data.Section("Bins").Add(new XElement("Bin", new XAttribute("Code", Bin), new XAttribute("Warehouse", Whse), new XAttribute("Location", string.Empty), new XAttribute("Translation", string.Empty)));
            }
            if (Lot.Length > 0 && !IsYes(ErpData.Tag(R.Xml, "CreateLots")) && !Data.StockRows(Code, Whse).Any(r => ErpData.SameKey(ErpData.Text(r, "Lot"), Lot)))
            {
                P.Error("Lot " + Lot + " of " + Code + " not found in warehouse " + Whse);
                return false;
            }
            foreach (string Serial in SerialNumbers(Item).Where(s => HeldSerial(Code, s) == null))
                if (!IsYes(ErpData.Tag(R.Xml, "CreateSerials")))
                {
                    P.Error("Serial " + Serial + " of " + Code + " not found");
                    return false;
                }
            return true;
        }

        /// <summary>
        /// EDITST: counts of the stock take; the stock code must be in the warehouse's stock take
        /// table. The counts are kept with the table until the take is posted on the ERP.
        /// </summary>
        private XElement StockTakeCount(Request R)
        {
            Posting P = StartPost(R, "StockTake");
            foreach (XElement Item in Items(P, R.XmlInDocument))
            {
                string Whse = V(Item, "WarehouseCode"), Code = V(Item, "StockCode");
                if (!CheckCount(P, R, Item, Whse, Code))
                    continue;
                XElement Line = TakeLine(Whse, Code);
                if (Line == null)
                {
                    P.Error("Stock code " + Code + " not in stock take table for warehouse " + Whse);
                    continue;
                }
                decimal Counted = Count(Line, Item);
                if (Counted < 0m)
                    P.Error("The count of " + Where(Code, Whse, V(Item, "Bin"), V(Item, "Lot")) + " would be negative");
                P.Reply.Add(new XElement("Item", new XElement("WarehouseCode", Whse), new XElement("StockCode", Code), new XElement("Counted", ErpData.ToText(Counted))));
            }
            return EndPost(P, false);
        }

        /// <summary>
        /// EDITSK: adds the stock codes to the warehouse's stock take table.
        /// </summary>
        private XElement StockTakeAdd(Request R)
        {
            Posting P = StartPost(R, "StockTakeAdd");
            foreach (XElement Item in Items(P, R.XmlInDocument))
            {
                string Whse = V(Item, "WarehouseCode"), Code = V(Item, "StockCode");
                if (Warehouse(Whse) == null || StockCode(Code) == null)
                {
                    P.Error("Warehouse '" + Whse + "' or stock code '" + Code + "' not found");
                    continue;
                }
                if (TakeLine(Whse, Code) == null)
                    Data.Section("StockTakes").Add(new XElement("StockTake", new XAttribute("Warehouse", Whse), new XAttribute("StockCode", Code)));
                P.Reply.Add(new XElement("Item", new XElement("WarehouseCode", Whse), new XElement("StockCode", Code)));
            }
            return EndPost(P, false);
        }

        /// <summary>
        /// EDITCC: counts of a cycle count (the one numbered CycleCount, or any of the warehouse
        /// that lists the stock code). A count that differs from what is on hand is a warning.
        /// </summary>
        private XElement CycleCount(Request R)
        {
            XElement Document = R.XmlInDocument;
            Posting P = StartPost(R, "CycleCount");
            string Number = V(Document, "CycleCount");
            foreach (XElement Item in Items(P, Document))
            {
                string Whse = V(Item, "WarehouseCode"), Code = V(Item, "StockCode"), Bin = V(Item, "Bin"), Lot = V(Item, "Lot");
                if (!CheckCount(P, R, Item, Whse, Code))
                    continue;
                XElement Line = Data.Section("CycleCounts").Elements("CycleCount")
                    .Where(c => ErpData.SameKey(ErpData.Text(c, "Warehouse"), Whse) && (Number.Length == 0 || ErpData.SameKey(ErpData.Text(c, "Number"), Number)))
                    .SelectMany(c => c.Elements("Line")).FirstOrDefault(l => ErpData.SameKey(ErpData.Text(l, "StockCode"), Code));
                if (Line == null)
                {
                    P.Error("Stock code " + Code + " is not on cycle count " + (Number.Length > 0 ? Number + " " : string.Empty) + "of warehouse " + Whse);
                    continue;
                }
                decimal Counted = Count(Line, Item);
                decimal OnHand = Data.OnHand(Code, Whse, BinOf(Whse, Bin), Lot);
                if (Counted != OnHand)
                    P.Warning("Count of " + ErpData.ToText(Counted) + " differs from the " + ErpData.ToText(OnHand) + " on hand of " + Where(Code, Whse, Bin, Lot));
                P.Reply.Add(new XElement("Item", new XElement("WarehouseCode", Whse), new XElement("StockCode", Code), new XElement("Counted", ErpData.ToText(Counted))));
            }
            return EndPost(P, false);
        }
        #endregion

        #region Stock code set-up
        /// <summary>
        /// INVSST (an Update): sets up the stock codes of the SetupInvMaster items, each named
        /// in its Key; the program sets the serial method (SerialMethod M manual, B batch, N
        /// none). An unknown stock code or method is an ERP error (the program reads it from the
        /// empty reply) and changes nothing; with ValidateOnly Y nothing is changed either.
        /// </summary>
        private XElement StockCodeSetup(Request R)
        {
            List<XElement> Found = R.XmlInDocument.Elements("Item").ToList();
            if (Found.Count == 0)
                throw new ErpException("INVSST: no Item in the SetupInvMaster document");
            XElement Reply = new XElement("SetupInvMaster");
            List<KeyValuePair<XElement, string>> Changes = new List<KeyValuePair<XElement, string>>();
            foreach (XElement Item in Found)
            {
                string Code = ErpData.Tag(Item.Element("Key") ?? Item, "StockCode");
                XElement Stock = StockCode(Code);
                if (Stock == null)
                    throw new ErpException("INVSST: stock code '" + Code + "' not found");
                string Serials = ErpData.Text(Stock, "Serials");
                switch (V(Item, "SerialMethod").ToUpperInvariant())
                {
                    case "":
                        break;
                    case "M":
                        Serials = "Manual";
                        break;
                    case "B":
                        Serials = "Batch";
                        break;
                    case "N":
                        Serials = "None";
                        break;
                    default:
                        throw new ErpException("INVSST: serial method '" + V(Item, "SerialMethod") + "' of stock code " + Code + " is not valid");
                }
                Changes.Add(new KeyValuePair<XElement, string>(Stock, Serials));
                Reply.Add(new XElement("Item", new XElement("Key", new XElement("StockCode", ErpData.Text(Stock, "Code"))), new XElement("Serials", Serials)));
            }
            if (!IsYes(ErpData.Tag(R.Xml, "ValidateOnly")))
                foreach (KeyValuePair<XElement, string> Change in Changes)
                    Change.Key.SetAttributeValue("Serials", Change.Value);
            Reply.Add(new XElement("StatusOfItems", new XElement("ItemsProcessed", Found.Count), new XElement("ItemsInvalid", 0)));
            return Reply;
        }
        #endregion

        #region Sales order allocation
        /// <summary>
        /// What is still to allocate or ship on a sales order line.
        /// </summary>
        private static decimal Backorder(XElement Line)
        {
            return ErpData.Number(Line, "Quantity") - ErpData.Number(Line, "Shipped") - Allocated(Line);
        }

        private static decimal Allocated(XElement Line)
        {
            return Line.Elements("Allocation").Sum(a => ErpData.Number(a, "Quantity"));
        }

        /// <summary>
        /// EDITSA: allocates stock (warehouse, bin, lot) to the sales order line, no more than
        /// its backorder and than the place holds beyond what is already allocated from it.
        /// </summary>
        private XElement SOAllocation(Request R)
        {
            Posting P = StartPost(R, "SOAllocation");
            foreach (XElement Item in Items(P, R.XmlInDocument))
            {
                string Code = V(Item, "StockCode"), Whse = V(Item, "Warehouse"), Bin = BinOf(V(Item, "Warehouse"), V(Item, "Bin")), Lot = V(Item, "Lot");
                decimal Quantity = Q(Item, "Quantity");
                XElement Order = Data.Find("SalesOrders", "Number", V(Item, "SalesOrder"));
                XElement Line = Order == null ? null : Order.Elements("Line").FirstOrDefault(l => ErpData.SameKey(ErpData.Text(l, "Number"), V(Item, "SalesOrderLine")));
                if (Line == null)
                {
                    P.Error("Sales order " + V(Item, "SalesOrder") + " line " + V(Item, "SalesOrderLine") + " not found");
                    continue;
                }
                if (!ErpData.SameKey(ErpData.Text(Line, "StockCode"), Code))
                {
                    P.Error("Sales order line " + ErpData.Text(Line, "Number") + " is for " + ErpData.Text(Line, "StockCode") + ", not " + Code);
                    continue;
                }
                if (!CheckStock(P, Code, Whse, Bin, Lot) || !CheckQuantity(P, Quantity))
                    continue;
                if (Quantity > Backorder(Line))
                {
                    P.Error("Only " + ErpData.ToText(Backorder(Line)) + " of " + Code + " left to allocate on sales order line " + ErpData.Text(Line, "Number"));
                    continue;
                }
                decimal Free = Data.OnHand(Code, Whse, Bin, Lot) - Data.Section("SalesOrders").Descendants("Allocation").Where(a => ErpData.SameKey(ErpData.Text(a, "StockCode"), Code)
                    && ErpData.SameKey(ErpData.Text(a, "Warehouse"), Whse) && ErpData.SameKey(ErpData.Text(a, "Bin"), Bin) && ErpData.SameKey(ErpData.Text(a, "Lot"), Lot)).Sum(a => ErpData.Number(a, "Quantity"));
                if (Quantity > Free)
                {
                    P.Error("Only " + ErpData.ToText(Free) + " of " + Where(Code, Whse, Bin, Lot) + " free to allocate");
                    continue;
                }
                Line.Add(new XElement("Allocation", new XAttribute("StockCode", Code), new XAttribute("Warehouse", Whse), new XAttribute("Bin", Bin),
                    new XAttribute("Lot", Lot), new XAttribute("Quantity", ErpData.ToText(Quantity))));
                P.Reply.Add(new XElement("Item", new XElement("SalesOrder", ErpData.Text(Order, "Number")), new XElement("SalesOrderLine", ErpData.Text(Line, "Number")),
                    new XElement("Allocated", ErpData.ToText(Allocated(Line)))));
            }
            return EndPost(P, false);
        }
        #endregion
    }
}
