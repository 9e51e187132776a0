// Stand-in for the ERP server, for runs and tests on this machine (not part of the program):
// license plates. A plate (the data's Plates) holds stock lines (Item) and other plates (those
// whose Parent it is); it labels stock that is on hand in its warehouse and bin, so the stock
// posts move the stock and the plate posts move the plates. EDILPM makes and changes plates,
// EDILPD changes what they hold, EDILPT moves them to another company; the plate query's
// posting actions (EDILPQ) answer the document a stock post is then given; EDICLP and EDISLP
// pick plates for a document of the batch programs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ErpStandIn
{
    internal partial class BusinessObjects
    {
        #region Plates
        private XElement Plate(string Number)
        {
            return Number.Length == 0 ? null : Data.Find("Plates", "Number", Number);
        }

        private IEnumerable<XElement> PlatesOn(XElement Plate)
        {
            return Data.Section("Plates").Elements("Plate").Where(p => ErpData.SameKey(ErpData.Text(p, "Parent"), ErpData.Text(Plate, "Number")));
        }

        /// <summary>
        /// The plate and every plate on it, at any depth.
        /// </summary>
        private List<XElement> PlateTree(XElement Plate)
        {
            List<XElement> Tree = new List<XElement> { Plate };
            for (int i = 0; i < Tree.Count; i++)
                Tree.AddRange(PlatesOn(Tree[i]).Where(p => !Tree.Contains(p)));
            return Tree;
        }

        /// <summary>
        /// The stock lines of a plate and of the plates on it.
        /// </summary>
        private List<XElement> PlateStock(XElement Plate)
        {
            return PlateTree(Plate).SelectMany(p => p.Elements("Item")).ToList();
        }

        /// <summary>
        /// Puts stock on a plate: onto its line of the same stock code, lot and serial with
        /// Merge, else as a new line.
        /// </summary>
        private XElement PutOnPlate(Posting P, string Number, string Code, string Lot, string Serial, decimal Quantity, bool Merge = true)
        {
            XElement Found = Plate(Number);
            if (Found == null)
            {
                P.Error("License plate '" + Number + "' not found");
                return null;
            }
            XElement Line = !Merge ? null : Found.Elements("Item").FirstOrDefault(i => ErpData.SameKey(ErpData.Text(i, "StockCode"), Code)
                && ErpData.SameKey(ErpData.Text(i, "Lot"), Lot) && ErpData.SameKey(ErpData.Text(i, "Serial"), Serial));
            if (Line == null)
            {
                Line = new XElement("Item", new XAttribute("StockCode", Code), new XAttribute("Lot", Lot), new XAttribute("Serial", Serial), new XAttribute("Quantity", "0"));
                Found.Add(Line);
            }
            Line.SetAttributeValue("Quantity", ErpData.ToText(ErpData.Number(Line, "Quantity") + Quantity));
            return Line;
        }

        /// <summary>
        /// Takes stock off a plate's lines of the stock code (lot and serial, when given);
        /// refused when they hold less. Emptied lines go.
        /// </summary>
        private bool TakeFromPlate(Posting P, XElement Plate, string Code, string Lot, string Serial, decimal Quantity)
        {
            List<XElement> Lines = Plate.Elements("Item").Where(i => ErpData.SameKey(ErpData.Text(i, "StockCode"), Code)
                && (Lot.Length == 0 || ErpData.SameKey(ErpData.Text(i, "Lot"), Lot)) && (Serial.Length == 0 || ErpData.SameKey(ErpData.Text(i, "Serial"), Serial))).ToList();
            decimal Held = Lines.Sum(i => ErpData.Number(i, "Quantity"));
            if (Held < Quantity)
            {
                P.Error("License plate " + ErpData.Text(Plate, "Number") + " holds " + ErpData.ToText(Held) + " of " + Code + ", not " + ErpData.ToText(Quantity));
                return false;
            }
            foreach (XElement Line in Lines)
            {
                decimal Taken = Math.Min(Quantity, ErpData.Number(Line, "Quantity"));
                Quantity -= Taken;
                Line.SetAttributeValue("Quantity", ErpData.ToText(ErpData.Number(Line, "Quantity") - Taken));
                if (ErpData.Number(Line, "Quantity") == 0m)
                    Line.Remove();
            }
            return true;
        }

        /// <summary>
        /// The plate fields an EDILPM item and its document set: the item's non-blank fields,
        /// the document's extra tags (Length, Width, Height, User1-5, Status, StatusMessage), and
        /// Clear, which empties a field (Lot empties the lots of the plate's lines, Message the
        /// status message).
        /// </summary>
        private static void SetPlateFields(XElement Plate, XElement Document, XElement Item)
        {
            foreach (string Field in new[] { "Warehouse", "Bin", "Container", "Job", "PurchaseOrder", "SalesOrder", "SalesOrderLine", "Line", "Status", "Weight", "User1", "User2", "User3", "User4", "User5" })
                if (V(Item, Field).Length > 0)
                    Plate.SetAttributeValue(Field, V(Item, Field));
            foreach (string Field in new[] { "Length", "Width", "Height", "User1", "User2", "User3", "User4", "User5", "Status", "StatusMessage" })
                if (V(Document, Field).Length > 0)
                    Plate.SetAttributeValue(Field, V(Document, Field));
            foreach (string Field in Document.Elements("Clear").Select(c => c.Value.Trim()))
            {
                if (Field == "Lot")
                    foreach (XElement Line in Plate.Elements("Item"))
                        Line.SetAttributeValue("Lot", string.Empty);
                else
                    Plate.SetAttributeValue(Field == "Message" ? "StatusMessage" : Field, null);
            }
        }
        #endregion

        #region EDILPM, EDILPD, EDILPT
        /// <summary>
        /// EDILPM: each item names a plate. One not held is made with that number; with no
        /// number, Quantity plates are made and numbered. A plate held is changed as Action
        /// says: Update (or none) sets the fields sent, Hold and UnHold put it on and off hold,
        /// Status sets the status, Issue marks it issued to the job, NegativeIssue active again,
        /// Take and ReverseTake mark it counted or not, Receive sets the status sent (A by
        /// default). The reply has a Plate for each plate made or changed.
        /// </summary>
        private XElement PlateMaster(Request R)
        {
            XElement Document = R.XmlInDocument;
            Posting P = StartPost(R, "LPMaster");
            string Action = V(Document, "Action");
            List<string> Plates = new List<string>();
            foreach (XElement Item in Items(P, Document))
            {
                string Number = V(Item, "Plate");
                XElement Found = Plate(Number);
                if (Found == null)
                {
                    if (Action.Length > 0 && Action != "Update")
                    {
                        P.Error("License plate '" + Number + "' not found");
                        continue;
                    }
                    int Count = Number.Length > 0 ? 1 : Math.Max(1, (int)Q(Item, "Quantity"));
                    for (int i = 0; i < Count; i++)
                    {
                        XElement Made = new XElement("Plate", new XAttribute("Number", Number.Length > 0 ? Number : "LP" + Data.NextNumber("Plate", 15)),
                            new XAttribute("Parent", string.Empty), new XAttribute("Status", "A"));
                        SetPlateFields(Made, Document, Item);
                        Data.Section("Plates").Add(Made);
                        Plates.Add(ErpData.Text(Made, "Number"));
                    }
                    continue;
                }
                string Status = ErpData.Text(Found, "Status");
                switch (Action)
                {
                    case "":
                    case "Update":
                        SetPlateFields(Found, Document, Item);
                        break;
                    case "Hold":
                        if (Status == "H")
                            P.Error("License plate " + Number + " is already on hold");
                        Found.SetAttributeValue("Status", "H");
                        Found.SetAttributeValue("StatusMessage", V(Document, "StatusMessage"));
                        break;
                    case "UnHold":
                        if (Status != "H")
                            P.Error("License plate " + Number + " is not on hold");
                        Found.SetAttributeValue("Status", "A");
                        Found.SetAttributeValue("StatusMessage", null);
                        break;
                    case "Status":
                        string NewStatus = V(Item, "Status").Length > 0 ? V(Item, "Status") : V(Document, "Status");
                        if (NewStatus.Length == 0)
                            P.Error("No status sent for license plate " + Number);
                        Found.SetAttributeValue("Status", NewStatus);
                        if (V(Document, "StatusMessage").Length > 0)
                            Found.SetAttributeValue("StatusMessage", V(Document, "StatusMessage"));
                        break;
                    case "Issue":
                        if (Status != "A")
                            P.Error("License plate " + Number + " is not active");
                        Found.SetAttributeValue("Status", "J");
                        if (V(Item, "Job").Length > 0)
                            Found.SetAttributeValue("Job", V(Item, "Job"));
                        break;
                    case "NegativeIssue":
                        Found.SetAttributeValue("Status", "A");
                        break;
                    case "Take":
                        Found.SetAttributeValue("Counted", "Y");
                        break;
                    case "ReverseTake":
                        if (ErpData.Text(Found, "Counted") != "Y")
                            P.Error("License plate " + Number + " has not been counted");
                        Found.SetAttributeValue("Counted", null);
                        break;
                    case "Receive":
                        Found.SetAttributeValue("Status", V(Item, "Status").Length > 0 ? V(Item, "Status") : "A");
                        if (V(Item, "PurchaseOrder").Length > 0)
                            Found.SetAttributeValue("PurchaseOrder", V(Item, "PurchaseOrder"));
                        break;
                    default:
                        P.Error("License plate action '" + Action + "' is not known");
                        break;
                }
                Plates.Add(ErpData.Text(Found, "Number"));
            }
            if (!P.Refused)
                P.Reply.Add(Plates.Select(p => new XElement("Plate", p)));
            return EndPost(P, false);
        }

        /// <summary>
        /// EDILPD: changes what ParentPlate holds, as each item's Action (or the document's)
        /// says. For a plate: Add (or none) and Move put it on the parent (Move from another
        /// plate), Remove takes it off, Merge empties it into the parent and makes it inactive.
        /// For stock: Add, Move and NegativeIssue put it on (onto the same line with Merge),
        /// Remove takes it off, Transfer takes it from the document's Plate, Update sets the
        /// lot of the stock code's lines. CopyDown SalesOrder gives a plate put on the parent's
        /// sales order, CopyUp Warehouse the parent its warehouse and bin. The reply gives the
        /// parent's Count (plates and stock lines on it) and Quantity.
        /// </summary>
        private XElement PlateDetail(Request R)
        {
            XElement Document = R.XmlInDocument;
            Posting P = StartPost(R, "LPDetail");
            XElement Parent = Plate(V(Document, "ParentPlate"));
            if (Parent == null)
            {
                P.Error("License plate '" + V(Document, "ParentPlate") + "' not found");
                return EndPost(P, false);
            }
            string ParentNumber = ErpData.Text(Parent, "Number");
            bool Merge = IsYes(ErpData.Tag(R.Xml, "Merge")) || IsYes(V(Document, "Merge"));
            foreach (XElement Item in Items(P, Document))
            {
                string Action = V(Item, "Action").Length > 0 ? V(Item, "Action") : V(Document, "Action");
                string Number = V(Item, "Plate");
                if (Number.Length > 0)
                {
                    XElement Child = Plate(Number);
                    if (Child == null || Child == Parent)
                    {
                        P.Error(Child == null ? "License plate '" + Number + "' not found" : "A plate can not be put on itself");
                        continue;
                    }
                    string OnPlate = ErpData.Text(Child, "Parent");
                    switch (Action)
                    {
                        case "":
                        case "Add":
                        case "Move":
                            if (Action != "Move" && OnPlate.Length > 0 && !ErpData.SameKey(OnPlate, ParentNumber))
                                P.Error("License plate " + Number + " is on plate " + OnPlate);
                            else if (PlateTree(Child).Contains(Parent))
                                P.Error("License plate " + ParentNumber + " is on plate " + Number);
                            Child.SetAttributeValue("Parent", ParentNumber);
                            if (V(Document, "CopyDown") == "SalesOrder")
                                Child.SetAttributeValue("SalesOrder", ErpData.Text(Parent, "SalesOrder"));
                            if (V(Document, "CopyUp") == "Warehouse")
                            {
                                Parent.SetAttributeValue("Warehouse", ErpData.Text(Child, "Warehouse"));
                                Parent.SetAttributeValue("Bin", ErpData.Text(Child, "Bin"));
                            }
                            break;
                        case "Remove":
                            if (!ErpData.SameKey(OnPlate, ParentNumber))
                                P.Error("License plate " + Number + " is not on plate " + ParentNumber);
                            Child.SetAttributeValue("Parent", string.Empty);
                            break;
                        case "Merge":
                            foreach (XElement Line in Child.Elements("Item").ToList())
                            {
                                PutOnPlate(P, ParentNumber, ErpData.Text(Line, "StockCode"), ErpData.Text(Line, "Lot"), ErpData.Text(Line, "Serial"), ErpData.Number(Line, "Quantity"), Merge);
                                Line.Remove();
                            }
                            foreach (XElement OnChild in PlatesOn(Child).ToList())
                                OnChild.SetAttributeValue("Parent", ParentNumber);
                            Child.SetAttributeValue("Parent", string.Empty);
                            Child.SetAttributeValue("Status", "I");
                            break;
                        default:
                            P.Error("License plate detail action '" + Action + "' is not known");
                            break;
                    }
                    continue;
                }

                string Code = V(Item, "StockCode"), Lot = V(Item, "Lot");
                string Serial = V(Item, "Serial").Length > 0 ? V(Item, "Serial") : SerialNumbers(Item).FirstOrDefault() ?? string.Empty;
                decimal Quantity = Q(Item, "Quantity");
                if (StockCode(Code) == null)
                {
                    P.Error("Stock code '" + Code + "' not found");
                    continue;
                }
                switch (Action)
                {
                    case "":
                    case "Add":
                    case "Move":
                    case "NegativeIssue":
                        if (!CheckQuantity(P, Quantity))
                            continue;
                        XElement Line = PutOnPlate(P, ParentNumber, Code, Lot, Serial, Quantity, Merge);
                        foreach (string Field in new[] { "Weight", "User1", "User2", "User3", "User4", "User5" })
                            if (Line != null && V(Item, Field).Length > 0)
                                Line.SetAttributeValue(Field, V(Item, Field));
                        break;
                    case "Remove":
                        if (CheckQuantity(P, Quantity))
                            TakeFromPlate(P, Parent, Code, Lot, Serial, Quantity);
                        break;
                    case "Transfer":
                        if (!CheckQuantity(P, Quantity))
                            continue;
                        XElement From = Plate(V(Document, "Plate"));
                        if (From == null)
                            P.Error("License plate '" + V(Document, "Plate") + "' not found");
                        else if (TakeFromPlate(P, From, Code, Lot, Serial, Quantity))
                            PutOnPlate(P, ParentNumber, Code, Lot, Serial, Quantity, true);
                        break;
                    case "Update":
                        if (!Parent.Elements("Item").Any(i => ErpData.SameKey(ErpData.Text(i, "StockCode"), Code)))
                            P.Error("License plate " + ParentNumber + " holds no " + Code);
                        foreach (XElement Held in Parent.Elements("Item").Where(i => ErpData.SameKey(ErpData.Text(i, "StockCode"), Code)))
                            if (Lot.Length > 0)
                                Held.SetAttributeValue("Lot", Lot);
                        break;
                    default:
                        P.Error("License plate detail action '" + Action + "' is not known");
                        break;
                }
            }
            if (!P.Refused)
                P.Reply.Add(new XElement("ParentPlate", ParentNumber),
                    new XElement("Count", Parent.Elements("Item").Count() + PlatesOn(Parent).Count()),
                    new XElement("Quantity", ErpData.ToText(Parent.Elements("Item").Sum(i => ErpData.Number(i, "Quantity")))),
                    new XElement("Plate", ParentNumber));
            return EndPost(P, false);
        }

        /// <summary>
        /// EDILPT: moves the plate (with the plates on it), or the plates picked for the
        /// Shipment, to another company of the data: they become transferred out (O).
        /// </summary>
        private XElement PlateTransfer(Request R)
        {
            XElement Document = R.XmlInDocument;
            Posting P = StartPost(R, "LPTransfer");
            string To = V(Document, "ToCompany"), Number = V(Document, "Plate"), Shipment = V(Document, "Shipment");
            if (Data.Find("Companies", "Id", To) == null || ErpData.SameKey(To, R.Session.Company))
            {
                P.Error("Company '" + To + "' is not another company");
                return EndPost(P, false);
            }
            List<XElement> Moved = new List<XElement>();
            if (Number.Length > 0)
            {
                XElement Found = Plate(Number);
                if (Found == null)
                    P.Error("License plate '" + Number + "' not found");
                else
                    Moved.AddRange(PlateTree(Found));
            }
            if (Shipment.Length > 0)
                Moved.AddRange(Data.Section("Plates").Elements("Plate").Where(p => ErpData.Text(p, "Picked").StartsWith("Shipment/", StringComparison.Ordinal)
                    && ErpData.SameKey(ErpData.Text(p, "Picked").Substring(9), Shipment)).SelectMany(PlateTree));
            if (!P.Refused && Moved.Count == 0)
                P.Error("No license plate to transfer" + (Shipment.Length > 0 ? " on shipment " + Shipment : string.Empty));
            foreach (XElement Plate in Moved.Distinct())
            {
                if (ErpData.Text(Plate, "Status") == "O")
                    P.Error("License plate " + ErpData.Text(Plate, "Number") + " has already been transferred");
                Plate.SetAttributeValue("Status", "O");
                Plate.SetAttributeValue("ToCompany", To);
            }
            if (!P.Refused)
                P.Reply.Add(Moved.Distinct().Select(p => new XElement("Plate", ErpData.Text(p, "Number"))));
            return EndPost(P, false);
        }
        #endregion

        #region Plate query documents
        /// <summary>
        /// The EDILPQ posting actions: the XMLIn of the stock post the program makes next for
        /// the plate's stock (with the plates on it): BinTransfer to DestinationBin,
        /// WhseTransfer (Out, In) to DestinationWarehouse, JobIssue and NegativeJobIssue
        /// (PostMaterial) for the Job sent or the plate's, NegativeAdjustment, POReceipt for the
        /// PurchaseOrder sent or the plate's (into the Bin sent), WIPAccept, StockTake and
        /// ReverseStockTake (WarehouseCode as plain text), StockTakeAdd. A plate on another is
        /// refused unless DisableLPTopLevelRequired, and so is one without stock.
        /// </summary>
        private XElement PlateDocument(XElement Request, string Action, XElement Plate)
        {
            XElement Option = Request.Element("Option") ?? new XElement("Option");
            Func<string, XElement> Refuse = Text => new XElement("LicensePlateQuery", new XElement("ErrorDescription", Text));
            string Number = ErpData.Text(Plate, "Number");
            if (!IsYes(V(Option, "DisableLPTopLevelRequired")) && ErpData.Text(Plate, "Parent").Length > 0)
                return Refuse("License plate " + Number + " is on plate " + ErpData.Text(Plate, "Parent") + ": top level license plate required");
            List<XElement> Lines = PlateStock(Plate);
            if (Lines.Count == 0)
                return Refuse("No stock on license plate " + Number);

            string Whse = ErpData.Text(Plate, "Warehouse"), Bin = ErpData.Text(Plate, "Bin");
            string Job = V(Option, "Job").Length > 0 ? V(Option, "Job") : ErpData.Text(Plate, "Job");
            string PO = V(Option, "PurchaseOrder").Length > 0 ? V(Option, "PurchaseOrder") : ErpData.Text(Plate, "PurchaseOrder");
            string ToWhse = V(Option, "DestinationWarehouse"), ToBin = V(Option, "DestinationBin");
            Func<XElement, decimal, XElement[]> Stock = (Line, Sign) => new[]
            {
                new XElement("StockCode", ErpData.Text(Line, "StockCode")),
                new XElement("Warehouse", Whse),
                new XElement("Bin", Bin),
                new XElement("Quantity", ErpData.ToText(Sign * ErpData.Number(Line, "Quantity"))),
                ErpData.Text(Line, "Lot").Length > 0 ? new XElement("Lot", ErpData.Text(Line, "Lot")) : null,
                ErpData.Text(Line, "Serial").Length > 0 ? new XElement("Serials", new XElement("SerialNumber", ErpData.Text(Line, "Serial")),
                    new XElement("SerialQuantity", ErpData.ToText(ErpData.Number(Line, "Quantity")))) : null,
            };
            XElement Document;
            switch (Action)
            {
                case "BinTransfer":
                    if (ToBin.Length == 0)
                        return Refuse("No destination bin for license plate " + Number);
                    Document = new XElement("BinTransfer", Lines.Select(l => new XElement("Item", Stock(l, 1m), new XElement("DestinationBin", ToBin), new XElement("Reference", Number))));
                    break;
                case "WhseTransfer":
                case "WhseTransferOut":
                case "WhseTransferIn":
                    if (ToWhse.Length == 0 && Action != "WhseTransferOut")
                        return Refuse("No destination warehouse for license plate " + Number);
                    Document = new XElement(Action, Lines.Select(l => new XElement("Item", Stock(l, 1m),
                        ToWhse.Length > 0 ? new XElement("DestinationWarehouse", ToWhse) : null, ToBin.Length > 0 ? new XElement("DestinationBin", ToBin) : null,
                        new XElement("Reference", Number))));
                    break;
                case "JobIssue":
                case "NegativeJobIssue":
                    if (Job.Length == 0)
                        return Refuse("No job for license plate " + Number);
                    decimal Sign = Action == "JobIssue" ? 1m : -1m;
                    Document = new XElement("PostMaterial", Lines.Select(l => new XElement("Item",
                        new XElement("Job", Job),
                        new XElement("NonStockedFlag", "N"),
                        new XElement("Warehouse", Whse),
                        new XElement("StockCode", ErpData.Text(l, "StockCode")),
                        new XElement("QtyIssued", ErpData.ToText(Sign * ErpData.Number(l, "Quantity"))),
                        ErpData.Text(l, "Lot").Length > 0 ? new XElement("Lot", ErpData.Text(l, "Lot")) : null,
                        new XElement("Bins", new XElement("BinLocation", Bin), new XElement("BinQuantity", ErpData.ToText(Sign * ErpData.Number(l, "Quantity")))),
                        Stock(l, 1m)[5])));
                    break;
                case "NegativeAdjustment":
                    Document = new XElement("Adjustment", Lines.Select(l => new XElement("Item", Stock(l, -1m), new XElement("Reference", Number))));
                    break;
                case "POReceipt":
                    if (PO.Length == 0)
                        return Refuse("No purchase order for license plate " + Number);
                    string ReceiptBin = V(Option, "Bin").Length > 0 ? V(Option, "Bin") : Bin;
                    Document = new XElement("POReceipt", Lines.Select(l =>
                    {
                        XElement Item = new XElement("Item", new XElement("PurchaseOrder", PO), ErpData.Text(Plate, "Line").Length > 0 ? new XElement("Line", ErpData.Text(Plate, "Line")) : null, Stock(l, 1m),
                            new XElement("Inspection", "N"), new XElement("Reference", Number));
                        Item.Element("Bin").Value = ReceiptBin;
                        return Item;
                    }));
                    break;
                case "WIPAccept":
                    if (Job.Length == 0)
                        return Refuse("No job for license plate " + Number);
                    Document = new XElement("WIPAccept", Lines.Select(l => new XElement("Item", new XElement("Job", Job), Stock(l, 1m), new XElement("Plate", Number))));
                    break;
                case "StockTake":
                case "ReverseStockTake":
                    decimal TakeSign = Action == "StockTake" ? 1m : -1m;
                    Document = new XElement("StockTake", Lines.Select(l =>
                    {
                        XElement Item = new XElement("Item", new XElement("WarehouseCode", Whse), Stock(l, TakeSign), new XElement("CaptureReplace", "N"), new XElement("Reference", Number));
                        Item.Element("Warehouse").Remove();
                        return Item;
                    }));
                    break;
                case "StockTakeAdd":
                    Document = new XElement("StockTakeAdd", Lines.Select(l => ErpData.Text(l, "StockCode")).Distinct(StringComparer.OrdinalIgnoreCase)
                        .Select(c => new XElement("Item", new XElement("WarehouseCode", Whse), new XElement("StockCode", c), Bin.Length > 0 ? new XElement("Bin", Bin) : null)));
                    break;
                default:
                    return Refuse("License plate action '" + Action + "' is not known");
            }
            return Document;
        }
        #endregion

        #region EDICLP, EDISLP
        /// <summary>
        /// The line of a document's orders (sales orders, purchase orders or jobs) for a stock
        /// code, or null.
        /// </summary>
        private XElement DocumentLine(XElement Doc, string Code)
        {
            foreach (string Order in Orders(Doc))
            {
                XElement Found = Data.Find("SalesOrders", "Number", Order) ?? Data.Find("PurchaseOrders", "Number", Order);
                XElement Line = Found == null ? null : Found.Elements("Line").FirstOrDefault(l => ErpData.SameKey(ErpData.Text(l, "StockCode"), Code));
                if (Line != null)
                    return new XElement("Line", new XAttribute("Number", ErpData.Text(Line, "Number")));
                XElement J = Job(Order);
                XElement Material = J == null ? null : J.Elements("Material").FirstOrDefault(m => ErpData.SameKey(ErpData.Text(m, "StockCode"), Code));
                if (Material != null)
                    return new XElement("Line", new XAttribute("Number", ErpData.Text(Material, "Line")));
            }
            return null;
        }

        /// <summary>
        /// EDICLP and EDISLP: Scan picks a plate for the document (System, ID) and answers its
        /// stock lines with the document's line for each; a plate picked for it already is
        /// AlreadyProcessed, one not held Invalid, one not active Status, one picked elsewhere or
        /// with stock the document lacks Problem. Pick picks it again (ToShip of it, when sent);
        /// Reset gives it back.
        /// </summary>
        private XElement PlatePick(Request R)
        {
            XElement Reply = new XElement("LicensePlateResponse");
            string Action = ErpData.Tag(R.Xml, "Action"), Number = ErpData.Tag(R.Xml, "Scan");
            string System = ErpData.Tag(R.Xml, "System"), ID = ErpData.Tag(R.Xml, "ID");
            Func<string, string, XElement> Answer = (Response, Text) =>
            {
                Reply.Add(new XElement("Response", Response));
                if (Text != null)
                    Reply.Add(new XElement("ErrorDescription", Text));
                return Reply;
            };
            XElement Found = Plate(Number);
            if (Found == null)
                return Answer("Invalid", "License plate '" + Number + "' not found");
            XElement Doc = Document(System, ID, null);
            if (Doc == null)
                return Answer("Problem", System + " '" + ID + "' not found");
            string Key = ErpData.Text(Doc, "System") + "/" + ErpData.Text(Doc, "ID");
            string Picked = ErpData.Text(Found, "Picked");

            if (Action == "Reset")
            {
                if (Picked != Key)
                    return Answer("Problem", "License plate " + Number + " is not picked for " + Key);
                Found.SetAttributeValue("Picked", null);
                Found.SetAttributeValue("ToShip", null);
                return Answer("Continue", null);
            }
            if (Action != "Scan" && Action != "Pick")
                return Answer("Problem", "License plate action '" + Action + "' is not known");
            if (Action == "Scan" && Picked == Key)
                return Answer("AlreadyProcessed", null);
            if (Picked.Length > 0 && Picked != Key)
                return Answer("Problem", "License plate " + Number + " is picked for " + Picked);
            if (ErpData.Text(Found, "Status") != "A")
                return Answer("Status", "License plate " + Number + " is not active (status " + ErpData.Text(Found, "Status") + ")");

            List<XElement> Items = new List<XElement>();
            foreach (XElement Line in PlateStock(Found))
            {
                XElement DocLine = DocumentLine(Doc, ErpData.Text(Line, "StockCode"));
                if (DocLine == null)
                    return Answer("Problem", "Stock code " + ErpData.Text(Line, "StockCode") + " of license plate " + Number + " is not on " + Key);
                Items.Add(new XElement("Item",
                    new XElement("StockCode", ErpData.Text(Line, "StockCode")),
                    new XElement("Quantity", ErpData.ToText(ErpData.Number(Line, "Quantity"))),
                    new XElement("Line", ErpData.Text(DocLine, "Number")),
                    new XElement("Warehouse", ErpData.Text(Found, "Warehouse")),
                    new XElement("Bin", ErpData.Text(Found, "Bin")),
                    new XElement("Lot", ErpData.Text(Line, "Lot")),
                    new XElement("Serial", ErpData.Text(Line, "Serial")),
                    new XElement("Weight", ErpData.ToText(ErpData.Number(Line, "Weight"))),
                    new XElement("TareInfo", Number),
                    new XElement("PackInfo", ErpData.Text(Line.Parent, "Number")),
                    new XElement("StockInfo", string.Empty)));
            }
            if (Items.Count == 0)
                return Answer("Problem", "No stock on license plate " + Number);
            Found.SetAttributeValue("Picked", Key);
            if (Action == "Pick")
            {
                string ToShip = ErpData.Tag(R.Xml, "ToShip");
                Found.SetAttributeValue("ToShip", ToShip.Length > 0 ? ToShip : null);
                return Answer("Continue", null);
            }
            Reply.Add(new XElement("Response", "Update"), Items);
            return Reply;
        }
        #endregion
    }
}
