// Stand-in for the ERP server, for runs and tests on this machine (not part of the program): the
// job posts of the Post module: material issues and their build (WIPTMI), labour and its build
// (WIPTLP), job receipts (WIPTJR, EDITJR), allocations, reservations, job creation and closing,
// back-flushing and the acceptance of inspected goods. A job's material lines are its
// allocations; its operations carry the labour booked.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ErpStandIn
{
    internal partial class BusinessObjects
    {
        #region Jobs
        private static bool Complete(XElement Job)
        {
            return ErpData.Text(Job, "Status") == "Complete";
        }

        /// <summary>
        /// The job of an item; refused when there is none.
        /// </summary>
        private XElement PostJob(Posting P, string Number)
        {
            XElement Found = Job(Number);
            if (Found == null)
                P.Error("Job '" + Number + "' not found");
            return Found;
        }

        /// <summary>
        /// The allocation (material line) an issue or reservation is for: the line named, or
        /// else the first line of the stock code with something outstanding. Refused with
        /// 300088 (allocation not found) when there is none.
        /// </summary>
        private static XElement Allocation(Posting P, XElement Job, string Line, string Code)
        {
            string Number = ErpData.Text(Job, "Number");
            if (Line.Length > 0)
            {
                XElement ByLine = Job.Elements("Material").FirstOrDefault(m => ErpData.SameKey(ErpData.Text(m, "Line"), Line));
                if (ByLine == null || !ErpData.SameKey(ErpData.Text(ByLine, "StockCode"), Code))
                {
                    P.Error(300088, "Allocation line " + Line + " of " + Code + " not found on job " + Number);
                    return null;
                }
                return ByLine;
            }
            XElement Found = Job.Elements("Material").Where(m => ErpData.SameKey(ErpData.Text(m, "StockCode"), Code))
                .OrderBy(m => Outstanding(m, "Issued") > 0m ? 0 : 1).FirstOrDefault();
            if (Found == null)
                P.Error(300088, "Stock code " + Code + " is not allocated to job " + Number);
            return Found;
        }

        private static int Decimals(XElement Stock)
        {
            return Stock == null ? 0 : (int)ErpData.Number(Stock, "Decimals");
        }
        #endregion

        #region Material
        /// <summary>
        /// WIPTMI. Build: the issue of the job's material for making Quantity (each line's
        /// share of the job's quantity to make), no more than is outstanding with
        /// IssueToMaxOutstanding, lines already issued only with IssueCompletedAllocations, lines
        /// of nothing only with ReturnWhenQtyIssueZero; none is error 300186. Post: issues each
        /// item's quantity (a negative one returns it) from its Bins, or else from any bin.
        /// </summary>
        private XElement MaterialIssue(Request R)
        {
            return R.Method == Method.Build ? BuildMaterialIssue(R) : PostMaterialIssue(R);
        }

        private XElement BuildMaterialIssue(Request R)
        {
            Posting P = StartPost(R, "IssueDetails");
            XElement J = PostJob(P, ErpData.Tag(R.Xml, "Job"));
            if (J == null)
                return EndPost(P, false);
            decimal Quantity = ErpData.ToDecimal(ErpData.Tag(R.Xml, "Quantity"));
            decimal ToMake = ErpData.Number(J, "QtyToMake");
            string Operation = ErpData.Tag(R.Xml, "Operation");
            foreach (XElement M in J.Elements("Material").Where(m => Operation.Length == 0 || ErpData.Text(m, "Operation").Length == 0 || ErpData.SameKey(ErpData.Text(m, "Operation"), Operation)))
            {
                decimal Left = Outstanding(M, "Issued");
                if (Left <= 0m && !IsYes(ErpData.Tag(R.Xml, "IssueCompletedAllocations")))
                    continue;
                XElement Stock = StockCode(ErpData.Text(M, "StockCode"));
                decimal Issue = ToMake > 0m ? Math.Round(ErpData.Number(M, "Quantity") / ToMake * Quantity, Decimals(Stock)) : 0m;
                if (IsYes(ErpData.Tag(R.Xml, "IssueToMaxOutstanding")) && Left > 0m)
                    Issue = Math.Min(Issue, Left);
                if (Issue == 0m && !IsYes(ErpData.Tag(R.Xml, "ReturnWhenQtyIssueZero")))
                    continue;
                P.Reply.Add(new XElement("Item",
                    new XElement("Job", ErpData.Text(J, "Number")),
                    new XElement("NonStockedFlag", "N"),
                    new XElement("Warehouse", ErpData.Text(M, "Warehouse")),
                    new XElement("StockCode", ErpData.Text(M, "StockCode")),
                    new XElement("Line", ErpData.Text(M, "Line")),
                    new XElement("QtyIssued", ErpData.ToText(Issue)),
                    new XElement("UnitOfMeasure", Stock == null ? string.Empty : ErpData.Text(Stock, "UOM")),
                    new XElement("QuantityToIssueUom", "S")));
            }
            if (!P.Reply.HasElements)
                P.Error(300186, "No material to issue for job " + ErpData.Text(J, "Number"));
            return EndPost(P, false);
        }

        private XElement PostMaterialIssue(Request R)
        {
            Posting P = StartPost(R, "PostMaterial");
            foreach (XElement Item in Items(P, R.XmlInDocument))
            {
                XElement J = PostJob(P, V(Item, "Job"));
                if (J == null)
                    continue;
                if (Complete(J))
                    P.Overridable(300015, "Issue to closed job " + ErpData.Text(J, "Number"));
                string Code = V(Item, "StockCode"), Whse = V(Item, "Warehouse"), Lot = V(Item, "Lot");
                decimal Quantity = Q(Item, "QtyIssued");
                XElement M = Allocation(P, J, V(Item, "Line"), Code);
                if (M == null)
                    continue;
                if (Quantity > Outstanding(M, "Issued"))
                    P.Overridable(300092, "Quantity to issue of " + Code + " is greater than the " + ErpData.ToText(Outstanding(M, "Issued")) + " outstanding on job " + ErpData.Text(J, "Number"));
                if (Quantity < 0m && -Quantity > ErpData.Number(M, "Issued"))
                {
                    P.Error("Only " + ErpData.ToText(ErpData.Number(M, "Issued")) + " of " + Code + " issued to job " + ErpData.Text(J, "Number") + " to return");
                    continue;
                }
                if (Quantity == 0m)
                {
                    P.Error("The quantity to issue of " + Code + " is zero");
                    continue;
                }
                bool NonStocked = IsYes(V(Item, "NonStockedFlag")) || Whse == "**";
                if (!NonStocked && !IssueStock(P, Item, Code, Whse, Lot, Quantity))
                    continue;
                M.SetAttributeValue("Issued", ErpData.ToText(ErpData.Number(M, "Issued") + Quantity));
            }
            return EndPost(P, true);
        }

        /// <summary>
        /// Takes an issue's stock from its Bins levels (BinLocation, BinQuantity), or from any
        /// bin when it has none; a negative quantity puts it back (into its first bin, or the
        /// default bin).
        /// </summary>
        private bool IssueStock(Posting P, XElement Item, string Code, string Whse, string Lot, decimal Quantity)
        {
            List<XElement> Bins = Item.Elements("Bins").ToList();
            if (!CheckStock(P, Code, Whse, null, Lot))
                return false;
            if (Quantity < 0m)
            {
                string Bin = Bins.Count > 0 ? V(Bins[0], "BinLocation") : DefaultBin(Code, Whse);
                if (!CheckBin(P, Whse, Bin))
                    return false;
                Put(Code, Whse, Bin, Lot, -Quantity);
                AddSerials(P, Item, Code, Whse, Bin, Lot);
                return true;
            }
            bool Taken = true;
            if (Bins.Count == 0)
                Taken = TakeAny(P, Code, Whse, Lot, Quantity);
            foreach (XElement Bin in Bins)
                Taken = CheckBin(P, Whse, V(Bin, "BinLocation")) && Take(P, Code, Whse, V(Bin, "BinLocation"), Lot, Math.Abs(Q(Bin, "BinQuantity"))) && Taken;
            if (Taken)
                TakeSerials(P, Item, Code, Whse);
            return Taken;
        }
        #endregion

        #region Labour
        /// <summary>
        /// WIPTLP. Build: the labour of the operation sent, or of the job's first operation not
        /// completed, for Quantity: its work centre, rate and times, OperCompleted as Complete
        /// says. Post: books each item's labour, scrap and completion on its operation.
        /// </summary>
        private XElement LabourIssue(Request R)
        {
            return R.Method == Method.Build ? BuildLabourIssue(R) : PostLabourIssue(R);
        }

        private XElement Operation(Posting P, XElement Job, string Number)
        {
            XElement Found = Number.Length > 0
                ? Job.Elements("Operation").FirstOrDefault(o => ErpData.SameKey(ErpData.Text(o, "Number"), Number))
                : Job.Elements("Operation").FirstOrDefault(o => !IsYes(ErpData.Text(o, "Completed")));
            if (Found == null)
                P.Error(Number.Length > 0 ? "Operation " + Number + " not found on job " + ErpData.Text(Job, "Number") : "Every operation of job " + ErpData.Text(Job, "Number") + " is complete");
            return Found;
        }

        private bool CheckEmployee(Posting P, string Employee)
        {
            if (Data.Find("Employees", "Code", Employee) != null)
                return true;
            P.Error("Employee '" + Employee + "' not found");
            return false;
        }

        private XElement BuildLabourIssue(Request R)
        {
            Posting P = StartPost(R, "IssueDetails");
            XElement J = PostJob(P, ErpData.Tag(R.Xml, "Job"));
            XElement Op = J == null ? null : Operation(P, J, ErpData.Tag(R.Xml, "Operation"));
            if (Op == null || !CheckEmployee(P, ErpData.Tag(R.Xml, "Employee")))
                return EndPost(P, false);
            decimal Quantity = ErpData.ToDecimal(ErpData.Tag(R.Xml, "Quantity"));
            P.Reply.Add(new XElement("Item",
                new XElement("Job", ErpData.Text(J, "Number")),
                new XElement("Operation", ErpData.Text(Op, "Number")),
                new XElement("WorkCenter", ErpData.Text(Op, "WorkCenter")),
                new XElement("RateIndicator", ErpData.Text(Op, "RateIndicator")),
                new XElement("QtyCompleted", ErpData.ToText(Quantity)),
                new XElement("QtyScrapped", "0"),
                new XElement("RunTime", ErpData.ToText(ErpData.Number(Op, "UnitRunTime") * Quantity)),
                new XElement("SetupTime", ErpData.ToText(ErpData.Number(Op, "SetupTime"))),
                new XElement("StartupTime", ErpData.ToText(ErpData.Number(Op, "StartupTime"))),
                new XElement("TeardownTime", ErpData.ToText(ErpData.Number(Op, "ShutdownTime"))),
                new XElement("OperCompleted", IsYes(ErpData.Tag(R.Xml, "Complete")) ? "Y" : "N"),
                new XElement("SubcontractValue", "0")));
            return EndPost(P, false);
        }

        private XElement PostLabourIssue(Request R)
        {
            Posting P = StartPost(R, "PostLabour");
            foreach (XElement Item in Items(P, R.XmlInDocument))
            {
                XElement J = PostJob(P, V(Item, "Job"));
                XElement Op = J == null ? null : Operation(P, J, V(Item, "Operation"));
                if (Op == null || !CheckEmployee(P, V(Item, "LEmployee")))
                    continue;
                if (Complete(J))
                    P.Overridable(300015, "Labour to closed job " + ErpData.Text(J, "Number"));
                foreach (XElement Scrap in Item.Elements("Scrap"))
                {
                    XElement Codes = Data.Section("Tables").Element("WipScrapCode");
                    if (Codes == null || !Codes.Elements().Any(c => ErpData.SameKey(ErpData.Text(c, "NonProdScrap"), V(Scrap, "ScrapCode"))))
                        P.Error("Scrap code '" + V(Scrap, "ScrapCode") + "' not found");
                }
                foreach (string Booked in new[] { "QtyCompleted", "QtyScrapped", "RunTime", "SetupTime", "StartupTime", "TeardownTime" })
                {
                    string Held = Booked == "QtyCompleted" || Booked == "QtyScrapped" ? Booked : Booked + "Booked";
                    Op.SetAttributeValue(Held, ErpData.ToText(ErpData.Number(Op, Held) + Q(Item, Booked)));
                }
                if (IsYes(V(Item, "OperCompleted")))
                    Op.SetAttributeValue("Completed", "Y");
            }
            return EndPost(P, true);
        }
        #endregion

        #region Receipts
        /// <summary>
        /// The value in progress of a job: some material issued or labour booked.
        /// </summary>
        private static bool HasWipValue(XElement Job)
        {
            return Job.Elements("Material").Any(m => ErpData.Number(m, "Issued") > 0m)
                || Job.Elements("Operation").Any(o => ErpData.Number(o, "RunTimeBooked") > 0m || ErpData.Number(o, "SetupTimeBooked") > 0m);
        }

        /// <summary>
        /// WIPTJR and EDITJR: receives the job's stock code into stock (a lot traceable one
        /// under a new lot when none is sent, given back as Lot; serials made with AutoSerial)
        /// and adds it to the job's quantity manufactured; EDITJR also puts it on the Plate.
        /// JobComplete Y completes the job. On the WIP cost basis (W) a job with no value in
        /// progress is error 300082.
        /// </summary>
        private XElement JobReceipt(Request R)
        {
            XElement Document = R.XmlInDocument;
            Posting P = StartPost(R, "JobReceipt");
            string ReceivedLot = string.Empty;
            List<XElement> Jobs = new List<XElement>();
            foreach (XElement Item in Items(P, Document))
            {
                XElement J = PostJob(P, V(Item, "Job"));
                if (J == null)
                    continue;
                if (Complete(J))
                {
                    P.Error("Job " + ErpData.Text(J, "Number") + " is complete");
                    continue;
                }
                string Code = V(Item, "StockCode").Length > 0 ? V(Item, "StockCode") : ErpData.Text(J, "StockCode");
                string Whse = V(Item, "Warehouse").Length > 0 ? V(Item, "Warehouse") : ErpData.Text(J, "Warehouse");
                string Bin = V(Item, "Bin"), Lot = V(Item, "Lot");
                decimal Quantity = Q(Item, "Quantity");
                if (!ErpData.SameKey(Code, ErpData.Text(J, "StockCode")))
                {
                    P.Error("Job " + ErpData.Text(J, "Number") + " makes " + ErpData.Text(J, "StockCode") + ", not " + Code);
                    continue;
                }
                if (V(Item, "Basis") == "W" && !HasWipValue(J))
                {
                    P.Error(300082, "WIP cost of job " + ErpData.Text(J, "Number") + " is zero");
                    continue;
                }
                XElement Stock = StockCode(Code);
                if (Stock != null && IsYes(ErpData.Text(Stock, "Lots")) && Lot.Length == 0)
                    Lot = "L" + Data.NextNumber("Lot", 6);
                if (!CheckStock(P, Code, Whse, Bin, Lot) || !CheckQuantity(P, Quantity))
                    continue;
                if (IsYes(V(Item, "AutoSerial")) && Stock != null && ErpData.Text(Stock, "Serials") != "None" && !Item.Elements("Serials").Any())
                    for (int i = 0; i < (int)Quantity; i++)
                        Item.Add(new XElement("Serials", new XElement("SerialNumber", "S" + Data.NextNumber("Serial", 6)), new XElement("SerialQuantity", "1")));
                Put(Code, Whse, Bin, Lot, Quantity);
                AddSerials(P, Item, Code, Whse, Bin, Lot);
                J.SetAttributeValue("QtyManufactured", ErpData.ToText(ErpData.Number(J, "QtyManufactured") + Quantity));
                if (R.BusinessObject == "EDITJR" && V(Item, "Plate").Length > 0)
                    PutOnPlate(P, V(Item, "Plate"), Code, Lot, string.Empty, Quantity);
                if (ReceivedLot.Length == 0)
                    ReceivedLot = Lot;
                foreach (string Serial in SerialNumbers(Item))
                    P.Reply.Add(new XElement("Serial", Serial));
                Jobs.Add(J);
            }
            if (IsYes(V(Document, "JobComplete")))
                foreach (XElement J in Jobs)
                    J.SetAttributeValue("Status", "Complete");
            P.Reply.Add(new XElement("Lot", ReceivedLot));
            return EndPost(P, true);
        }

        /// <summary>
        /// EDITWA: accepts inspected goods of jobs (the plate query's WIPAccept document) into
        /// stock, adding them to each job's quantity manufactured.
        /// </summary>
        private XElement WIPAccept(Request R)
        {
            Posting P = StartPost(R, "WIPAccept");
            foreach (XElement Item in Items(P, R.XmlInDocument))
            {
                XElement J = PostJob(P, V(Item, "Job"));
                string Code = V(Item, "StockCode"), Whse = V(Item, "Warehouse"), Bin = V(Item, "Bin"), Lot = V(Item, "Lot");
                decimal Quantity = Q(Item, "Quantity");
                if (J == null || !CheckStock(P, Code, Whse, Bin, Lot) || !CheckQuantity(P, Quantity))
                    continue;
                Put(Code, Whse, Bin, Lot, Quantity);
                J.SetAttributeValue("QtyManufactured", ErpData.ToText(ErpData.Number(J, "QtyManufactured") + Quantity));
            }
            return EndPost(P, true);
        }
        #endregion

        #region Allocation, reservation, creation, closing
        /// <summary>
        /// EDITJA: a new allocation (material line) of each item's stock code to its job; the
        /// reply's Line is the last line made.
        /// </summary>
        private XElement JobAllocation(Request R)
        {
            Posting P = StartPost(R, "JobAllocation");
            string Made = string.Empty;
            foreach (XElement Item in Items(P, R.XmlInDocument))
            {
                XElement J = PostJob(P, V(Item, "Job"));
                string Code = V(Item, "StockCode"), Whse = V(Item, "Warehouse");
                decimal Quantity = Q(Item, "Quantity");
                if (J == null || !CheckCode(P, Code, Whse) || !CheckQuantity(P, Quantity))
                    continue;
                if (Complete(J))
                {
                    P.Error("Job " + ErpData.Text(J, "Number") + " is complete");
                    continue;
                }
                int Line = J.Elements("Material").Select(m => (int)ErpData.Number(m, "Line")).DefaultIfEmpty(0).Max() + 1;
                Made = Line.ToString();
                J.Add(new XElement("Material", new XAttribute("Line", Made), new XAttribute("StockCode", Code), new XAttribute("Warehouse", Whse),
                    new XAttribute("Quantity", ErpData.ToText(Quantity)), new XAttribute("Issued", "0"), new XAttribute("Operation", V(Item, "Operation"))));
            }
            P.Reply.Add(new XElement("Line", Made));
            return EndPost(P, false);
        }

        /// <summary>
        /// EDITJV: reserves stock (warehouse, bin, lot) to a job's allocation line, no more than
        /// the line still needs (300092 unless warnings are ignored) and than the place holds.
        /// </summary>
        private XElement JobReservation(Request R)
        {
            Posting P = StartPost(R, "JobReservation");
            foreach (XElement Item in Items(P, R.XmlInDocument))
            {
                XElement J = PostJob(P, V(Item, "Job"));
                string Code = V(Item, "StockCode"), Whse = V(Item, "Warehouse"), Bin = V(Item, "Bin"), Lot = V(Item, "Lot");
                decimal Quantity = Q(Item, "Quantity");
                XElement M = J == null ? null : Allocation(P, J, V(Item, "Line"), Code);
                if (M == null || !CheckStock(P, Code, Whse, Bin, Lot) || !CheckQuantity(P, Quantity))
                    continue;
                decimal Reserved = M.Elements("Reservation").Sum(x => ErpData.Number(x, "Quantity"));
                if (Quantity > Outstanding(M, "Issued") - Reserved)
                    P.Overridable(300092, "Quantity to reserve of " + Code + " is greater than the " + ErpData.ToText(Outstanding(M, "Issued") - Reserved) + " outstanding on job " + ErpData.Text(J, "Number"));
                decimal OnHand = Data.OnHand(Code, Whse, BinOf(Whse, Bin), Lot);
                if (Quantity > OnHand)
                {
                    P.Error("Insufficient stock: " + ErpData.ToText(OnHand) + " of " + Where(Code, Whse, Bin, Lot) + ", " + ErpData.ToText(Quantity) + " wanted");
                    continue;
                }
                M.Add(new XElement("Reservation", new XAttribute("Warehouse", Whse), new XAttribute("Bin", BinOf(Whse, Bin)), new XAttribute("Lot", Lot),
                    new XAttribute("Quantity", ErpData.ToText(Quantity))));
                P.Reply.Add(new XElement("Line", ErpData.Text(M, "Line")));
            }
            return EndPost(P, false);
        }

        /// <summary>
        /// EDITJC: Action A makes a job for the stock code, its material from the bill of
        /// materials; Action C changes the job's quantity to make (not below what is made), its
        /// material in proportion. The reply's Job is the job.
        /// </summary>
        private XElement JobCreate(Request R)
        {
            Posting P = StartPost(R, "JobCreate");
            foreach (XElement Item in Items(P, R.XmlInDocument))
            {
                decimal Quantity = Q(Item, "Quantity");
                if (!CheckQuantity(P, Quantity))
                    continue;
                switch (V(Item, "Action"))
                {
                    case "A":
                        string Code = V(Item, "StockCode"), Whse = V(Item, "Warehouse");
                        if (!CheckCode(P, Code, Whse))
                            continue;
                        XElement Stock = StockCode(Code);
                        XElement Made = new XElement("Job", new XAttribute("Number", Data.NextNumber("Job", 8)), new XAttribute("Description", ErpData.Text(Stock, "Description")),
                            new XAttribute("StockCode", ErpData.Text(Stock, "Code")), new XAttribute("Warehouse", Whse), new XAttribute("QtyToMake", ErpData.ToText(Quantity)),
                            new XAttribute("QtyManufactured", "0"), new XAttribute("Status", string.Empty), new XAttribute("Confirmed", "Y"),
                            new XAttribute("SalesOrder", V(Item, "SalesOrder")), new XAttribute("SalesOrderLine", V(Item, "SalesOrderLine")));
                        XElement Bom = Data.Find("Boms", "StockCode", Code);
                        int Line = 0;
                        if (Bom != null)
                            foreach (XElement C in Bom.Elements("Component"))
                                Made.Add(new XElement("Material", new XAttribute("Line", ++Line), new XAttribute("StockCode", ErpData.Text(C, "StockCode")),
                                    new XAttribute("Warehouse", ErpData.Text(C, "Warehouse")), new XAttribute("Quantity", ErpData.ToText(ErpData.Number(C, "QtyPer") * Quantity)),
                                    new XAttribute("Issued", "0")));
                        Data.Section("Jobs").Add(Made);
                        P.Reply.Add(new XElement("Job", ErpData.Text(Made, "Number")));
                        break;
                    case "C":
                        XElement J = PostJob(P, V(Item, "Job"));
                        if (J == null)
                            continue;
                        if (Complete(J) || Quantity < ErpData.Number(J, "QtyManufactured"))
                        {
                            P.Error("Job " + ErpData.Text(J, "Number") + (Complete(J) ? " is complete" : " has made " + ErpData.Text(J, "QtyManufactured") + " already"));
                            continue;
                        }
                        decimal Factor = ErpData.Number(J, "QtyToMake") > 0m ? Quantity / ErpData.Number(J, "QtyToMake") : 1m;
                        foreach (XElement M in J.Elements("Material"))
                            M.SetAttributeValue("Quantity", ErpData.ToText(Math.Round(ErpData.Number(M, "Quantity") * Factor, 6)));
                        J.SetAttributeValue("QtyToMake", ErpData.ToText(Quantity));
                        P.Reply.Add(new XElement("Job", ErpData.Text(J, "Number")));
                        break;
                    default:
                        P.Error("Unknown job action '" + V(Item, "Action") + "' (A creates, C changes the quantity)");
                        break;
                }
            }
            return EndPost(P, false);
        }

        /// <summary>
        /// EDITJX: completes the job.
        /// </summary>
        private XElement JobClose(Request R)
        {
            Posting P = StartPost(R, "JobClose");
            foreach (XElement Item in Items(P, R.XmlInDocument))
            {
                XElement J = PostJob(P, V(Item, "Job"));
                if (J == null)
                    continue;
                if (Complete(J))
                {
                    P.Error("Job " + ErpData.Text(J, "Number") + " is already complete");
                    continue;
                }
                J.SetAttributeValue("Status", "Complete");
                P.Reply.Add(new XElement("Job", ErpData.Text(J, "Number")));
            }
            return EndPost(P, false);
        }
        #endregion

        #region Back-flush
        /// <summary>
        /// EDITBF: receives the stock code made and issues its bill of materials for the
        /// quantity: from the entry warehouse (IssueFromEntryWarehouse), IssueWarehouse, or each
        /// component's own; the lots and serials picked (Component levels) first. Without
        /// OneLevel a component that has a bill of its own is made from it in turn.
        /// </summary>
        private XElement BackFlush(Request R)
        {
            Posting P = StartPost(R, "BackFlush");
            foreach (XElement Item in Items(P, R.XmlInDocument))
            {
                string Code = V(Item, "StockCode"), Whse = V(Item, "Warehouse"), Bin = V(Item, "Bin"), Lot = V(Item, "Lot");
                decimal Quantity = Q(Item, "Quantity");
                if (!CheckStock(P, Code, Whse, Bin, Lot) || !CheckQuantity(P, Quantity))
                    continue;
                if (Data.Find("Boms", "StockCode", Code) == null)
                {
                    P.Error("No bill of materials for stock code " + Code);
                    continue;
                }
                string IssueWhse = IsYes(V(Item, "IssueFromEntryWarehouse")) ? Whse : V(Item, "IssueWarehouse");
                IssueBom(P, Item, Code, Quantity, IssueWhse, IsYes(V(Item, "OneLevel")));
                Put(Code, Whse, Bin, Lot, Quantity);
                AddSerials(P, Item, Code, Whse, Bin, Lot);
            }
            return EndPost(P, true);
        }

        private void IssueBom(Posting P, XElement Item, string Code, decimal Quantity, string IssueWhse, bool OneLevel)
        {
            foreach (XElement C in Data.Find("Boms", "StockCode", Code).Elements("Component"))
            {
                string Component = ErpData.Text(C, "StockCode");
                decimal Need = ErpData.Number(C, "QtyPer") * Quantity;
                if (!OneLevel && Data.Find("Boms", "StockCode", Component) != null)
                {
                    IssueBom(P, Item, Component, Need, IssueWhse, false);
                    continue;
                }
                string Whse = IssueWhse.Length > 0 ? IssueWhse : ErpData.Text(C, "Warehouse");
                foreach (XElement Picked in Item.Elements("Component").Where(p => ErpData.SameKey(V(p, "StockCode"), Component)))
                {
                    decimal Taken = Math.Min(Need, Q(Picked, "Quantity"));
                    if (!TakeAny(P, Component, Whse, V(Picked, "Lot"), Taken))
                        return;
                    if (V(Picked, "SerialNumber").Length > 0)
                    {
                        XElement Held = HeldSerial(Component, V(Picked, "SerialNumber"));
                        if (Held == null)
                            P.Error("Serial " + V(Picked, "SerialNumber") + " of " + Component + " is not in stock");
                        else
                            Held.Remove();
                    }
                    Need -= Taken;
                }
                if (Need > 0m)
                    TakeAny(P, Component, Whse, string.Empty, Need);
            }
        }
        #endregion
    }
}
