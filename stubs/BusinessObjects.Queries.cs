// Stand-in for the ERP server, for runs and tests on this machine (not part of the program): the
// queries (stock code, purchase order, job, sales order, recommended bin, custom form fields,
// license plate, lot and serial, serials, default bins, table find, bill of materials) and the
// queries laid out as pages.
// The program sends them as <Query><Key>…</Key><Option>…</Option></Query> (AskQueryClass) or as
// a document of its own; keys are read wherever they stand in the request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;

namespace ErpStandIn
{
    internal partial class BusinessObjects
    {
        /// <summary>
        /// INVQRY: a stock code with its stock per warehouse (only the Warehouse option's, when
        /// sent) and current unit cost there (Current), per bin with IncludeBins and per lot with
        /// IncludeLots; the custom form fields written for the stock code (EDITCF) with
        /// IncludeCustomForms.
        /// </summary>
        private XElement InventoryQuery(Request R)
        {
            string Code = ErpData.Tag(R.Xml, "StockCode");
            XElement Stock = StockCode(Code);
            if (Stock == null)
                throw new ErpException("Stock code '" + Code + "' not found");
            string[] Whses = ErpData.Tag(R.Xml, "Warehouse").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            bool Bins = IsYes(ErpData.Tag(R.Xml, "IncludeBins"));
            bool Lots = IsYes(ErpData.Tag(R.Xml, "IncludeLots"));

            XElement Reply = Row("InvQuery", Stock, "StockCode");
            if (IsYes(ErpData.Tag(R.Xml, "IncludeCustomForms")))
                Reply.Add(CustomFormFields(ErpData.Text(Stock, "Code")));
            foreach (var W in Data.StockRows(ErpData.Text(Stock, "Code"), string.Empty)
                .Where(r => Whses.Length == 0 || Whses.Any(w => ErpData.SameKey(w, ErpData.Text(r, "Warehouse"))))
                .GroupBy(r => ErpData.Text(r, "Warehouse")))
            {
                XElement Whse = Warehouse(W.Key);
                XElement Item = new XElement("WarehouseItem",
                    new XElement("Warehouse", W.Key),
                    new XElement("Description", Whse == null ? string.Empty : ErpData.Text(Whse, "Description")),
                    new XElement("QtyOnHand", ErpData.ToText(W.Sum(r => ErpData.Number(r, "Quantity")))),
                    new XElement("Current", ErpData.ToText(ErpData.Number(Stock, "Cost"))));
                if (Bins)
                    foreach (var B in W.Where(r => ErpData.Text(r, "Bin").Length > 0).GroupBy(r => ErpData.Text(r, "Bin")))
                        Item.Add(new XElement("BinItem", new XElement("Bin", B.Key), new XElement("QtyOnHand", ErpData.ToText(B.Sum(r => ErpData.Number(r, "Quantity"))))));
                if (Lots)
                    foreach (XElement L in W.Where(r => ErpData.Text(r, "Lot").Length > 0))
                        Item.Add(new XElement("LotItem", new XElement("Lot", ErpData.Text(L, "Lot")), new XElement("Bin", ErpData.Text(L, "Bin")),
                            new XElement("QtyOnHand", ErpData.Text(L, "Quantity"))));
                Reply.Add(Item);
            }
            return Reply;
        }

        /// <summary>
        /// PORQRY: a purchase order and its lines, each a Merchandise line first thing in its
        /// PurchaseOrderLine (clsFrmDirectReceiving reads them so).
        /// </summary>
        private XElement PurchaseOrderQuery(Request R)
        {
            string Number = ErpData.Tag(R.Xml, "PurchaseOrder");
            XElement Order = Data.Find("PurchaseOrders", "Number", Number);
            if (Order == null)
                throw new ErpException("Purchase order '" + Number + "' not found");
            bool SalesOrders = IsYes(ErpData.Tag(R.Xml, "IncludeSalesOrders"));
            XElement Reply = new XElement("PorQuery",
                new XElement("PurchaseOrder", ErpData.Text(Order, "Number")),
                new XElement("Supplier", ErpData.Text(Order, "Supplier")),
                new XElement("SupplierName", ErpData.Text(Order, "SupplierName")));
            foreach (XElement Line in Order.Elements("Line"))
            {
                XElement Stock = StockCode(ErpData.Text(Line, "StockCode"));
                XElement M = new XElement("Merchandise",
                    new XElement("Line", ErpData.Text(Line, "Number")),
                    new XElement("MStockCode", ErpData.Text(Line, "StockCode")),
                    new XElement("MStockDes", Stock == null ? string.Empty : ErpData.Text(Stock, "Description")),
                    new XElement("MWarehouse", ErpData.Text(Line, "Warehouse")),
                    new XElement("MOrderQty", ErpData.Text(Line, "Quantity")),
                    new XElement("MReceivedQty", ErpData.ToText(ErpData.Number(Line, "Received"))),
                    new XElement("MOutstandingQty", ErpData.ToText(Math.Max(0m, Outstanding(Line, "Received")))),
                    new XElement("MOrderUom", Stock == null ? string.Empty : ErpData.Text(Stock, "UOM")),
                    new XElement("MStockingUom", Stock == null ? string.Empty : ErpData.Text(Stock, "UOM")),
                    new XElement("MPrice", ErpData.ToText(ErpData.Number(Line, "Price"))),
                    new XElement("MGlCode", ErpData.Text(Line, "GlCode")),
                    new XElement("ReceiptIntoFlag", ErpData.Text(Line, "ReceiptInto")));
                if (ErpData.Text(Line, "Job").Length > 0)
                    M.Add(new XElement("MJob", ErpData.Text(Line, "Job")), new XElement("MSubcontractOp", ErpData.Text(Line, "Operation")));
                if (SalesOrders && ErpData.Text(Line, "SalesOrder").Length > 0)
                    M.Add(new XElement("SalesOrder", new XElement("SalesOrder", ErpData.Text(Line, "SalesOrder")), new XElement("SalesOrderLine", ErpData.Text(Line, "SalesOrderLine"))));
                Reply.Add(new XElement("PurchaseOrderLine", M));
            }
            return Reply;
        }

        /// <summary>
        /// WIPQRY: a job with its status (Status Y and Status2 Complete once completed), its
        /// material (MaterialAlloc) when IncludeMaterialAllocations, its operations (LaborAlloc)
        /// when IncludeOperationAllocations, and the custom form fields written for it (EDITCF)
        /// when IncludeCustomForms.
        /// </summary>
        private XElement JobQuery(Request R)
        {
            string Number = ErpData.Tag(R.Xml, "Job");
            XElement Found = Job(Number);
            if (Found == null)
                throw new ErpException("Job '" + Number + "' not found");
            XElement Stock = StockCode(ErpData.Text(Found, "StockCode"));
            XElement Reply = new XElement("WipQuery",
                new XElement("Job", ErpData.Text(Found, "Number")),
                new XElement("JobDescription", ErpData.Text(Found, "Description")),
                new XElement("StockCode", ErpData.Text(Found, "StockCode")),
                new XElement("StockDescription", Stock == null ? string.Empty : ErpData.Text(Stock, "Description")),
                new XElement("Warehouse", ErpData.Text(Found, "Warehouse")),
                new XElement("QtyToMake", ErpData.ToText(ErpData.Number(Found, "QtyToMake"))),
                new XElement("QtyManufactured", ErpData.ToText(ErpData.Number(Found, "QtyManufactured"))),
                new XElement("JobUOM", Stock == null ? string.Empty : ErpData.Text(Stock, "UOM")),
                new XElement("Status", Complete(Found) ? "Y" : "N"),
                new XElement("Status2", Complete(Found) ? "Complete" : ErpData.Text(Found, "Confirmed") == "N" ? "Unconfirmed" : "Open"),
                new XElement("Confirmed", ErpData.Text(Found, "Confirmed") == "N" ? "N" : "Y"));
            if (IsYes(ErpData.Tag(R.Xml, "IncludeCustomForms")))
                Reply.Add(CustomFormFields(ErpData.Text(Found, "Number")));
            if (IsYes(ErpData.Tag(R.Xml, "IncludeMaterialAllocations")))
                foreach (XElement M in Found.Elements("Material"))
                {
                    XElement MStock = StockCode(ErpData.Text(M, "StockCode"));
                    Reply.Add(new XElement("MaterialAlloc",
                        new XElement("Line", ErpData.Text(M, "Line")),
                        new XElement("StockCode", ErpData.Text(M, "StockCode")),
                        new XElement("StockDescription", MStock == null ? string.Empty : ErpData.Text(MStock, "Description")),
                        new XElement("Warehouse", ErpData.Text(M, "Warehouse")),
                        new XElement("Uom", MStock == null ? string.Empty : ErpData.Text(MStock, "UOM")),
                        new XElement("TotalQtyReqd", ErpData.ToText(ErpData.Number(M, "Quantity"))),
                        new XElement("QtyIssued", ErpData.ToText(ErpData.Number(M, "Issued"))),
                        new XElement("StockingTotalQtyReqd", ErpData.ToText(ErpData.Number(M, "Quantity"))),
                        new XElement("StockingQtyIssued", ErpData.ToText(ErpData.Number(M, "Issued")))));
                }
            if (IsYes(ErpData.Tag(R.Xml, "IncludeOperationAllocations")))
                foreach (XElement Op in Found.Elements("Operation"))
                    Reply.Add(new XElement("LaborAlloc",
                        new XElement("Operation", ErpData.Text(Op, "Number")),
                        new XElement("WorkCenter", ErpData.Text(Op, "WorkCenter")),
                        new XElement("RateIndicator", ErpData.Text(Op, "RateIndicator")),
                        new XElement("UnitRunTime", ErpData.ToText(ErpData.Number(Op, "UnitRunTime"))),
                        new XElement("StartupTime", ErpData.ToText(ErpData.Number(Op, "StartupTime"))),
                        new XElement("SetupTime", ErpData.ToText(ErpData.Number(Op, "SetupTime"))),
                        new XElement("ShutdownTime", ErpData.ToText(ErpData.Number(Op, "ShutdownTime"))),
                        new XElement("QtyCompleted", ErpData.ToText(ErpData.Number(Op, "QtyCompleted"))),
                        new XElement("QtyScrapped", ErpData.ToText(ErpData.Number(Op, "QtyScrapped"))),
                        new XElement("Completed", IsYes(ErpData.Text(Op, "Completed")) ? "Y" : "N")));
            return Reply;
        }

        /// <summary>
        /// SORQRY: a sales order and its lines: Quantity ordered, Backorder (still to allocate
        /// or ship), ToShipInStockingUOM (allocated, EDITSA), the bin of the first allocation.
        /// Status S while not released (a VMI order posted so), 9 once every line has shipped, 4
        /// while something is allocated, 1 otherwise.
        /// The custom form fields written for the order and for each line (EDITCF) come with
        /// IncludeCustomForms.
        /// </summary>
        private XElement SalesOrderQuery(Request R)
        {
            string Number = ErpData.Tag(R.Xml, "SalesOrder");
            XElement Order = Data.Find("SalesOrders", "Number", Number);
            if (Order == null)
                throw new ErpException("Sales order '" + Number + "' not found");
            bool Forms = IsYes(ErpData.Tag(R.Xml, "IncludeCustomForms"));
            List<XElement> Lines = Order.Elements("Line").ToList();
            string Status = ErpData.Text(Order, "Released") == "No" ? "S" : Lines.All(l => Outstanding(l, "Shipped") <= 0m) ? "9" : Lines.Any(l => Allocated(l) > 0m) ? "4" : "1";
            XElement Reply = new XElement("SorQuery",
                new XElement("SalesOrder", ErpData.Text(Order, "Number")),
                new XElement("Customer", ErpData.Text(Order, "Customer")),
                new XElement("CustomerName", ErpData.Text(Order, "CustomerName")),
                new XElement("PurchaseOrder", ErpData.Text(Order, "CustomerPO")),
                new XElement("Status", Status));
            if (Forms)
                Reply.Add(CustomFormFields(ErpData.Text(Order, "Number")));
            foreach (XElement Line in Lines)
            {
                XElement First = Line.Elements("Allocation").FirstOrDefault();
                XElement L = new XElement("SalesOrderLine",
                    new XElement("Line", ErpData.Text(Line, "Number")),
                    new XElement("InitLine", ErpData.Text(Line, "Number")),
                    new XElement("StockCode", ErpData.Text(Line, "StockCode")),
                    new XElement("Warehouse", ErpData.Text(Line, "Warehouse")),
                    new XElement("Bin", First == null ? string.Empty : ErpData.Text(First, "Bin")),
                    new XElement("Quantity", ErpData.ToText(ErpData.Number(Line, "Quantity"))),
                    new XElement("Backorder", ErpData.ToText(Backorder(Line))),
                    new XElement("QuantityInStockingUOM", ErpData.ToText(ErpData.Number(Line, "Quantity"))),
                    new XElement("ToShipInStockingUOM", ErpData.ToText(Allocated(Line))));
                if (Forms)
                    L.Add(CustomFormFields(ErpData.Text(Order, "Number"), ErpData.Text(Line, "Number")));
                Reply.Add(L);
            }
            return Reply;
        }

        /// <summary>
        /// EDIQLS: the stock code and stock of a Serial or Lot: the place holding most of it
        /// (Warehouse, Bin, Quantity) and a WarehouseItem for each warehouse; only the Warehouse
        /// option's, when sent. With OnHand Y, a lot or serial no longer in stock is refused.
        /// SerialMethod is M for a stock code whose serials are entered by hand.
        /// </summary>
        private XElement LotSerialQuery(Request R)
        {
            string Serial = ErpData.Tag(R.Xml, "Serial"), Lot = ErpData.Tag(R.Xml, "Lot"), Whse = ErpData.Tag(R.Xml, "Warehouse");
            bool OnHand = IsYes(ErpData.Tag(R.Xml, "OnHand"));
            XElement Reply = new XElement("LotSerialQuery");
            List<XElement> Places;
            string Code;
            if (Serial.Length > 0)
            {
                XElement Held = Data.Section("Serials").Elements("Serial").FirstOrDefault(x => ErpData.SameKey(ErpData.Text(x, "Number"), Serial)
                    && (Whse.Length == 0 || ErpData.SameKey(ErpData.Text(x, "Warehouse"), Whse)));
                Code = Held == null ? null : ErpData.Text(Held, "StockCode");
                Lot = Held == null ? string.Empty : ErpData.Text(Held, "Lot");
                Places = Held == null ? new List<XElement>() : new List<XElement> { new XElement("OnHand", Held.Attributes().Where(a => a.Name != "Number" && a.Name != "Quantity"), new XAttribute("Quantity", (string)Held.Attribute("Quantity") ?? "1")) };
            }
            else
            {
                Places = Data.Section("Stock").Elements("OnHand").Where(r => Lot.Length > 0 && ErpData.SameKey(ErpData.Text(r, "Lot"), Lot)
                    && (Whse.Length == 0 || ErpData.SameKey(ErpData.Text(r, "Warehouse"), Whse))).ToList();
                Code = Places.Select(r => ErpData.Text(r, "StockCode")).FirstOrDefault();
            }
            if (OnHand)
                Places = Places.Where(r => ErpData.Number(r, "Quantity") > 0m).ToList();
            if (Code == null || (OnHand && Places.Count == 0))
            {
                Reply.Add(new XElement("ErrorDescription", (Serial.Length > 0 ? "Serial " + Serial : "Lot " + Lot) + (OnHand ? " not in stock" : " not found")
                    + (Whse.Length > 0 ? " in warehouse " + Whse : string.Empty)));
                return Reply;
            }
            XElement Stock = StockCode(Code);
            XElement Most = Places.OrderByDescending(r => ErpData.Number(r, "Quantity")).FirstOrDefault();
            Reply.Add(new XElement("StockCode", Code), new XElement("Lot", Lot), new XElement("Serial", Serial),
                new XElement("SerialMethod", Stock != null && ErpData.Text(Stock, "Serials") == "Manual" ? "M" : string.Empty),
                new XElement("Warehouse", Most == null ? string.Empty : ErpData.Text(Most, "Warehouse")),
                new XElement("Bin", Most == null ? string.Empty : ErpData.Text(Most, "Bin")),
                new XElement("Quantity", Most == null ? "0" : ErpData.ToText(ErpData.Number(Most, "Quantity"))));
            foreach (var W in Places.GroupBy(r => ErpData.Text(r, "Warehouse")))
                Reply.Add(new XElement("WarehouseItem", new XElement("Warehouse", W.Key), new XElement("Quantity", ErpData.ToText(W.Sum(r => ErpData.Number(r, "Quantity"))))));
            return Reply;
        }

        /// <summary>
        /// EDIQRB: a bin of the warehouse for the stock code, not one of the ExcludeBin ones:
        /// first the bins holding the stock code (most first), then the empty bins.
        /// </summary>
        private XElement RecommendedBin(Request R)
        {
            string Whse = ErpData.Tag(R.Xml, "Warehouse");
            string Code = ErpData.Tag(R.Xml, "StockCode");
            string[] Exclude = R.Xml.Descendants("ExcludeBin").Select(e => e.Value.Trim()).ToArray();
            Func<string, bool> Free = b => b.Length > 0 && !Exclude.Any(x => ErpData.SameKey(x, b));

            string Bin = Data.StockRows(Code, Whse).Where(r => ErpData.Number(r, "Quantity") > 0 && Free(ErpData.Text(r, "Bin")))
                .OrderByDescending(r => ErpData.Number(r, "Quantity")).Select(r => ErpData.Text(r, "Bin")).FirstOrDefault()
                ?? Data.Section("Bins").Elements("Bin").Where(b => ErpData.SameKey(ErpData.Text(b, "Warehouse"), Whse) && Free(ErpData.Text(b, "Code"))
                    && !Data.Section("Stock").Elements("OnHand").Any(r => ErpData.SameKey(ErpData.Text(r, "Warehouse"), Whse)
                        && ErpData.SameKey(ErpData.Text(r, "Bin"), ErpData.Text(b, "Code")) && ErpData.Number(r, "Quantity") > 0))
                    .Select(b => ErpData.Text(b, "Code")).OrderBy(b => b, StringComparer.Ordinal).FirstOrDefault();
            if (Bin == null)
                throw new ErpException("No bin to recommend for stock code '" + Code + "' in warehouse '" + Whse + "'");
            return new XElement("RecommendedBin", new XElement("Warehouse", Whse), new XElement("StockCode", Code), new XElement("Bin", Bin));
        }

        /// <summary>
        /// EDIQCF: the custom form (CustomForms/CustomForm of the CFFType) whose attributes match
        /// every key sent. With CFFName, that field's value as Numeric and Alpha; without, every
        /// field of the form as a CustomFormField.
        /// </summary>
        private XElement CustomFormQuery(Request R)
        {
            string Type = ErpData.Tag(R.Xml, "CFFType");
            string Name = ErpData.Tag(R.Xml, "CFFName");
            XElement[] Keys = R.Xml.Elements().Where(e => e.Name != "CFFType" && e.Name != "CFFName").ToArray();
            XElement Form = Data.Section("CustomForms").Elements("CustomForm").FirstOrDefault(f => ErpData.SameKey(ErpData.Text(f, "Type"), Type)
                && Keys.All(k => ErpData.SameKey(ErpData.Text(f, k.Name.LocalName), k.Value)));
            XElement Reply = new XElement("CFFQueryResult", new XElement("CFFType", Type));
            if (Form == null)
            {
                Reply.Add(new XElement("ErrorDescription", "No " + Type + " custom form for " + string.Join(", ", Keys.Select(k => k.Name.LocalName + " " + k.Value))));
                return Reply;
            }
            IEnumerable<XElement> Fields = Form.Elements("Field").Where(f => Name.Length == 0 || ErpData.SameKey(ErpData.Text(f, "Name"), Name));
            if (Name.Length > 0)
            {
                XElement Field = Fields.FirstOrDefault();
                if (Field == null)
                    Reply.Add(new XElement("ErrorDescription", "No field " + Name + " on the " + Type + " custom form"));
                else
                    Reply.Add(new XElement("CFFName", Name), new XElement("Alpha", Field.Value), new XElement("Numeric", ErpData.ToText(ErpData.ToDecimal(Field.Value))));
                return Reply;
            }
            Reply.Add(new XElement("CustomFormFields", Fields.Select(f => new XElement("CustomFormField",
                new XElement("CFFName", ErpData.Text(f, "Name")), new XElement("Info", f.Value)))));
            return Reply;
        }

        /// <summary>
        /// EDILPQ: license plates found by the key (Plate, or a plate attribute such as
        /// SalesOrder or User1, or StockCode for the plates holding it). Summary, Validate and
        /// Plate give the plate with its stock lines (and the plates on it as Items with a
        /// Plate); List gives every plate found; the posting actions give the document of the
        /// stock post for the plate (PlateDocument). A key that matches no plate is a server
        /// error, not an ErrorDescription (clsFrmLPAcceptance.CheckPlate tests ErrorString).
        /// </summary>
        private XElement LicensePlateQuery(Request R)
        {
            XElement Reply = new XElement("LicensePlateQuery");
            XElement KeyLevel = R.Xml.Element("Key");
            XElement Key = KeyLevel == null ? null : KeyLevel.Elements().FirstOrDefault();
            string Action = ErpData.Tag(R.Xml, "Action");
            if (Key == null)
            {
                Reply.Add(new XElement("ErrorDescription", "No license plate key sent"));
                return Reply;
            }

            string KeyName = Key.Name.LocalName;
            string Value = Key.Value.Trim();
            List<XElement> Plates = Data.Section("Plates").Elements("Plate").Where(p =>
                KeyName == "Plate" ? ErpData.SameKey(ErpData.Text(p, "Number"), Value)
                : KeyName == "StockCode" ? p.Elements("Item").Any(i => ErpData.SameKey(ErpData.Text(i, "StockCode"), Value))
                : ErpData.SameKey(ErpData.Text(p, KeyName), Value)).ToList();
            if (Plates.Count == 0)
                throw new ErpException("No license plate for " + KeyName + " '" + Value + "'");
            if (Action != "Summary" && Action != "Validate" && Action != "Plate" && Action != "List")
                return PlateDocument(R.Xml, Action, Plates[0]);
            foreach (XElement Plate in Action == "List" ? Plates : Plates.Take(1))
            {
                XElement Level = Row("LicensePlate", Plate, "Code", "Number", "Parent");
                Level.AddFirst(new XElement("Plate", ErpData.Text(Plate, "Number")), new XElement("ParentPlate", ErpData.Text(Plate, "Parent")));
                int Line = 0;
                foreach (XElement Item in Plate.Elements("Item"))
                    Level.Add(new XElement("Item",
                        new XElement("Line", ++Line),
                        new XElement("StockCode", ErpData.Text(Item, "StockCode")),
                        new XElement("Warehouse", ErpData.Text(Plate, "Warehouse")),
                        new XElement("Bin", ErpData.Text(Plate, "Bin")),
                        new XElement("Lot", ErpData.Text(Item, "Lot")),
                        new XElement("Serial", ErpData.Text(Item, "Serial")),
                        new XElement("Quantity", ErpData.ToText(ErpData.Number(Item, "Quantity")))));
                foreach (XElement Child in PlatesOn(Plate))
                    Level.Add(new XElement("Item", new XElement("Plate", ErpData.Text(Child, "Number")), new XElement("Weight", ErpData.ToText(ErpData.Number(Child, "Weight")))));
                Reply.Add(Level);
            }
            return Reply;
        }

        /// <summary>
        /// EDIQSV: whether the stock (Item: stock code, warehouse, bin, lot) holds the Quantity
        /// on top of what the device already Picked from it.
        /// </summary>
        private XElement QuantityVerify(Request R)
        {
            XElement Reply = new XElement("QuantityVerify");
            foreach (XElement Item in R.Xml.Elements("Item"))
            {
                string Code = ErpData.Tag(Item, "StockCode");
                string Whse = ErpData.Tag(Item, "Warehouse");
                string Bin = ErpData.Tag(Item, "Bin");
                string Lot = ErpData.Tag(Item, "Lot");
                decimal Available = Data.StockRows(Code, Whse).Where(r => (Bin.Length == 0 || ErpData.SameKey(ErpData.Text(r, "Bin"), Bin))
                    && (Lot.Length == 0 || ErpData.SameKey(ErpData.Text(r, "Lot"), Lot))).Sum(r => ErpData.Number(r, "Quantity"))
                    - ErpData.ToDecimal(ErpData.Tag(Item, "Picked"));
                decimal Wanted = ErpData.ToDecimal(ErpData.Tag(Item, "Quantity"));
                Reply.Add(new XElement("Item", new XElement("StockCode", Code), new XElement("Available", ErpData.ToText(Available))));
                if (Wanted > Available)
                    Reply.Add(new XElement("ErrorDescription", "Only " + ErpData.ToText(Available) + " of " + Code + " available in warehouse " + Whse
                        + (Bin.Length > 0 ? " bin " + Bin : string.Empty) + (Lot.Length > 0 ? " lot " + Lot : string.Empty)));
            }
            return Reply;
        }

        /// <summary>
        /// INVQSE: the serials held that match the filter's SerialNumber and StockCode values
        /// (a blank value matches all), each with its Quantity, or 1.
        /// </summary>
        private XElement SerialQuery(Request R)
        {
            Func<string, string> Filter = Name =>
            {
                XElement F = R.Xml.Descendants(Name).FirstOrDefault();
                return F == null ? string.Empty : ((string)F.Attribute("FilterValue") ?? F.Value).Trim();
            };
            string Serial = Filter("SerialNumber");
            string Code = Filter("StockCode");
            XElement Reply = new XElement("InvQuerySerials");
            foreach (XElement S in Data.Section("Serials").Elements("Serial").Where(s => (Serial.Length == 0 || ErpData.SameKey(ErpData.Text(s, "Number"), Serial))
                && (Code.Length == 0 || ErpData.SameKey(ErpData.Text(s, "StockCode"), Code))))
            {
                XElement Stock = StockCode(ErpData.Text(S, "StockCode"));
                XElement Whse = Warehouse(ErpData.Text(S, "Warehouse"));
                Reply.Add(new XElement("SerialItem",
                    new XElement("SerialNumber", ErpData.Text(S, "Number")),
                    new XElement("StockCode", ErpData.Text(S, "StockCode")),
                    new XElement("StockDescription", Stock == null ? string.Empty : ErpData.Text(Stock, "Description")),
                    new XElement("Warehouse", ErpData.Text(S, "Warehouse")),
                    new XElement("WarehouseDescription", Whse == null ? string.Empty : ErpData.Text(Whse, "Description")),
                    new XElement("Location", ErpData.Text(S, "Bin")),
                    new XElement("Lot", ErpData.Text(S, "Lot")),
                    new XElement("DateCreated", ErpData.Text(S, "DateCreated")),
                    new XElement("ExpiryDate", ErpData.Text(S, "ExpiryDate")),
                    new XElement("QtyOnHand", (string)S.Attribute("Quantity") ?? "1")));
            }
            return Reply;
        }

        /// <summary>
        /// EDIQSW: the default bin of each stock code and warehouse sent (DefaultBin: the one set
        /// with EDIGSW, else the bin holding most of it, else the warehouse's first bin).
        /// </summary>
        private XElement DefaultBins(Request R)
        {
            XElement Reply = new XElement("DefaultBins");
            foreach (XElement Item in R.Xml.Elements("Item"))
            {
                string Code = ErpData.Tag(Item, "StockCode");
                string Whse = ErpData.Tag(Item, "Warehouse");
                Reply.Add(new XElement("Item", new XElement("StockCode", Code), new XElement("Warehouse", Whse), new XElement("DefaultBin", DefaultBin(Code, Whse))));
            }
            return Reply;
        }

        /// <summary>
        /// COMFND: the rows of a table that meet the Where expressions (EQ, NE, LT, LE, GT, GE
        /// joined by And or Or, from left to right), with the columns asked for. SorDetail is made
        /// of the sales order lines; any other table is the section of the data file of that name
        /// (under Tables), each row an element whose attributes are the columns.
        /// </summary>
        private XElement TableFind(Request R)
        {
            string Table = ErpData.Tag(R.Xml, "TableName");
            List<Dictionary<string, string>> Rows;
            if (Table == "SorDetail")
                Rows = Data.Section("SalesOrders").Elements("SalesOrder").SelectMany(o => o.Elements("Line").Select(l => new Dictionary<string, string>
                {
                    { "SalesOrder", ErpData.Text(o, "Number") }, { "SalesOrderLine", ErpData.Text(l, "Number") },
                    { "MStockCode", ErpData.Text(l, "StockCode") }, { "MWarehouse", ErpData.Text(l, "Warehouse") },
                    { "MOrderQty", ErpData.Text(l, "Quantity") }, { "MShipQty", ErpData.ToText(ErpData.Number(l, "Shipped")) },
                })).ToList();
            else
            {
                XElement Section = Data.Section("Tables").Element(Table);
                if (Section == null)
                    throw new ErpException("COMFND: table '" + Table + "' not found");
                Rows = Section.Elements().Select(e => e.Attributes().ToDictionary(a => a.Name.LocalName, a => a.Value)).ToList();
            }

            int Max = (int)ErpData.ToDecimal(ErpData.Tag(R.Xml, "ReturnRows"));
            string[] Columns = R.Xml.Elements("Columns").Elements("Column").Select(c => c.Value.Trim()).ToArray();
            List<Dictionary<string, string>> Found = Rows.Where(Row => Matches(Row, R.Xml.Elements("Where").Elements("Expression"))).ToList();
            if (Max > 0)
                Found = Found.Take(Max).ToList();
            return new XElement("COMFND", new XElement("TableName", Table),
                Found.Select(Row => new XElement("Row", (Columns.Length > 0 ? Columns : Row.Keys.ToArray())
                    .Select(c => new XElement(c, Row.ContainsKey(c) ? Row[c] : string.Empty)))),
                new XElement("RowsReturned", Found.Count));
        }

        private static bool Matches(Dictionary<string, string> Row, IEnumerable<XElement> Expressions)
        {
            bool Result = true;
            bool First = true;
            foreach (XElement E in Expressions)
            {
                string Value;
                Row.TryGetValue(ErpData.Tag(E, "Column"), out Value);
                Value = Value ?? string.Empty;
                string Wanted = ErpData.Tag(E, "Value");
                int Order = ErpData.SameKey(Value, Wanted) ? 0 : string.Compare(Value, Wanted, StringComparison.OrdinalIgnoreCase);
                bool Test;
                switch (ErpData.Tag(E, "Condition").ToUpperInvariant())
                {
                    case "NE": Test = Order != 0; break;
                    case "LT": Test = Order < 0; break;
                    case "LE": Test = Order <= 0; break;
                    case "GT": Test = Order > 0; break;
                    case "GE": Test = Order >= 0; break;
                    default: Test = Order == 0; break;
                }
                bool Or = ErpData.Tag(E, "AndOr").Equals("Or", StringComparison.OrdinalIgnoreCase);
                Result = First ? Test : (Or ? Result || Test : Result && Test);
                First = false;
            }
            return Result;
        }

        /// <summary>
        /// BOMQRY: the bill of materials of a stock code (the data's Boms).
        /// </summary>
        private XElement BomQuery(Request R)
        {
            string Code = ErpData.Tag(R.Xml, "StockCode");
            XElement Bom = Data.Find("Boms", "StockCode", Code);
            if (Bom == null)
                throw new ErpException("No bill of materials for stock code '" + Code + "'");
            XElement Stock = StockCode(Code);
            return new XElement("BomQuery", new XElement("Parent",
                new XElement("StockCode", ErpData.Text(Bom, "StockCode")),
                new XElement("Description", Stock == null ? string.Empty : ErpData.Text(Stock, "Description")),
                Bom.Elements("Component").Select(c =>
                {
                    XElement CStock = StockCode(ErpData.Text(c, "StockCode"));
                    return new XElement("Component",
                        new XElement("Component", ErpData.Text(c, "StockCode")),
                        new XElement("Description", CStock == null ? string.Empty : ErpData.Text(CStock, "Description")),
                        new XElement("QtyPer", ErpData.ToText(ErpData.Number(c, "QtyPer"))),
                        new XElement("Warehouse", ErpData.Text(c, "Warehouse")),
                        new XElement("StockUom", CStock == null ? string.Empty : ErpData.Text(CStock, "UOM")),
                        new XElement("PartCategory", ErpData.Text(c, "PartCategory")));
                })));
        }

        /// <summary>
        /// EDIQRY: a query shown as a page (gcntlQuery): XMLParameters names the query, XMLIn is
        /// its request. The query's reply is laid out by the style sheet named (XSL) when Query/
        /// of the file area has it, else as a plain page.
        /// </summary>
        private XElement QueryPage(Request R)
        {
            Dictionary<string, string> Objects = new Dictionary<string, string>
            {
                { "PoQuery", "PORQRY" }, { "InvQuery", "INVQRY" }, { "JobQuery", "WIPQRY" }, { "RecommendedBin", "EDIQRB" },
                { "LPSummary", "EDILPQ" }, { "LPDetail", "EDILPQ" }, { "LPList", "EDILPQ" }, { "LPListBySO", "EDILPQ" }, { "LPStockCode", "EDILPQ" },
                { "SerialQuery", "INVQSE" }, { "SoQuery", "SORQRY" }, { "Shipment", "EDIQSH" },
            };
            string Query = ErpData.Tag(R.Xml, "Query");
            if (Query == "LotQuery" || Query == "BinQuery")
                return Layout(StockPage(Query, R.XmlInDocument), ErpData.Tag(R.Xml, "XSL"));
            string BusinessObject;
            if (!Objects.TryGetValue(Query, out BusinessObject))
                throw new ErpException("EDIQRY: the query '" + Query + "' is not answered by the stand-in");
            return Layout(XElement.Parse(Run(R.Session, Method.Query, BusinessObject, null, R.XmlIn)), ErpData.Tag(R.Xml, "XSL"));
        }

        /// <summary>
        /// The pages of the lot query (Key LotJob) and the bin query (Key Bin): the stock held of
        /// that lot, or in that bin, place by place.
        /// </summary>
        private XElement StockPage(string Query, XElement Request)
        {
            string Key = ErpData.Tag(Request, Query == "LotQuery" ? "LotJob" : "Bin");
            string Attribute = Query == "LotQuery" ? "Lot" : "Bin";
            XElement Page = new XElement(Query, new XElement(Attribute, Key));
            foreach (XElement Held in Data.Section("Stock").Elements("OnHand").Where(r => Key.Length > 0 && ErpData.SameKey(ErpData.Text(r, Attribute), Key) && ErpData.Number(r, "Quantity") > 0m))
                Page.Add(Row("StockItem", Held, "Code"));
            if (!Page.Elements("StockItem").Any())
                throw new ErpException("No stock held " + (Query == "LotQuery" ? "of lot '" : "in bin '") + Key + "'");
            return Page;
        }

        /// <summary>
        /// EDITSF: a document (XMLIn) laid out as a page by the style sheet named in XSL.
        /// </summary>
        private XElement TransformPage(Request R)
        {
            return Layout(R.XmlInDocument, ErpData.Tag(R.Xml, "XSL"));
        }

        private XElement Layout(XElement Content, string Sheet)
        {
            string Full = Sheet.Length == 0 ? null : new[] { Sheet, Sheet + ".xsl", Sheet + ".xslt" }
                .Select(n => Data.FilePath("Query/" + Path.GetFileName(n))).FirstOrDefault(File.Exists);
            if (Full != null)
            {
                XslCompiledTransform Transform = new XslCompiledTransform();
                Transform.Load(Full);
                XDocument Output = new XDocument();
                using (XmlWriter Writer = Output.CreateWriter())
                {
                    Transform.Transform(Content.CreateReader(), Writer);
                }
                return Output.Root;
            }
            return new XElement("html", new XElement("body", new XElement("h3", Content.Name.LocalName),
                new XElement("table", Content.Descendants().Where(d => !d.HasElements).Select(d => new XElement("tr",
                    new XElement("td", string.Join("/", d.AncestorsAndSelf().Reverse().Skip(1).Select(a => a.Name.LocalName))),
                    new XElement("td", d.Value))))));
        }
    }
}
