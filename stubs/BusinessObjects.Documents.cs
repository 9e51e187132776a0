// Stand-in for the ERP server, for runs and tests on this machine (not part of the program): the
// documents of the batch programs (stock take, shipment, receiver, job issue, wave pick, LCT,
// pick to LP, staged bin transfer, VMI, replenishment).
// A check business object (…CO) validates a warehouse, order or job; a create business object
// (…CX) writes the document into Export/ of the file area and names it; the program then stores
// its saved and posting files (EDIGCS), moves the status on (EDIGCU), asks about the files
// (EDIGCR, EDIGCE) and has the posting file posted (EDIGCM), which changes the stock and the
// orders in the data. The documents are kept in the data's Documents section.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ErpStandIn
{
    internal partial class BusinessObjects
    {
        #region Documents
        private XElement Document(string System, string ID, string Split)
        {
            return Data.Section("Documents").Elements("Document").FirstOrDefault(d =>
                ErpData.SameKey(ErpData.Text(d, "System"), System) && ErpData.SameKey(ErpData.Text(d, "ID"), ID)
                && (Split == null || ErpData.SameKey(ErpData.Text(d, "Split"), Split)));
        }

        /// <summary>
        /// The document, registered now when the stand-in did not make it.
        /// </summary>
        private XElement DocumentOrNew(Session Session, string System, string ID, string Split)
        {
            XElement Found = Document(System, ID, Split);
            if (Found == null)
            {
                Found = new XElement("Document", new XAttribute("System", System), new XAttribute("ID", ID),
                    new XAttribute("Split", Split ?? string.Empty), new XAttribute("Company", Session.Company), new XAttribute("Status", "New"));
                Data.Section("Documents").Add(Found);
            }
            return Found;
        }

        /// <summary>
        /// Registers a document (a new one as Exported) and writes its file into Export/; gives
        /// the file's name.
        /// </summary>
        private string Export(Session Session, string System, string FileKind, string ID, string Extra, IEnumerable<string> Orders, XElement Content)
        {
            XElement Doc = DocumentOrNew(Session, System, ID, string.Empty);
            Doc.SetAttributeValue("Extra", Extra);
            Doc.SetAttributeValue("Orders", string.Join(",", Orders));
            if (ErpData.Text(Doc, "Status") == "New")
                Doc.SetAttributeValue("Status", "Exported");
            string Name = Data.WriteFile("Export", FileKind + "_" + ID + ".xml", Content);
            Doc.SetAttributeValue("Export", Name);
            return Name;
        }

        private static string[] Orders(XElement Doc)
        {
            return ErpData.Text(Doc, "Orders").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static string Company(Session Session)
        {
            return Session.Company;
        }

        /// <summary>
        /// The checks give the number as the data holds it when the program's differs ("100" for
        /// "000100").
        /// </summary>
        private static void Corrected(XElement Reply, string Name, string Asked, string Held)
        {
            if (Asked != Held)
                Reply.Add(new XElement(Name, Held));
        }

        /// <summary>
        /// The item elements of a document line: the stock code's description, unit, decimals
        /// and lot and serial tracking, the quantity under QuantityName; in a warehouse with bins
        /// the Bins flag (the items screen then asks for the bin) and, unless Bin is null, a bin:
        /// Bin itself, or when empty the bin holding the stock.
        /// </summary>
        private XElement[] ItemElements(string Code, string Warehouse, string QuantityName, decimal Quantity, string Bin)
        {
            XElement Stock = StockCode(Code);
            List<XElement> Items = new List<XElement>
            {
                new XElement("StockCode", Code),
                new XElement("Warehouse", Warehouse),
                new XElement("Description", Stock == null ? string.Empty : ErpData.Text(Stock, "Description")),
                new XElement(QuantityName, ErpData.ToText(Quantity)),
                new XElement("UOM", Stock == null ? string.Empty : ErpData.Text(Stock, "UOM")),
            };
            if (Binned(Warehouse))
            {
                XElement Row = Data.StockRows(Code, Warehouse).FirstOrDefault(r => ErpData.Number(r, "Quantity") > 0 && ErpData.Text(r, "Bin").Length > 0);
                if (Bin != null && (Bin.Length > 0 || Row != null))
                    Items.Add(new XElement("Bin", Bin.Length > 0 ? Bin : ErpData.Text(Row, "Bin")));
                Items.Add(new XElement("Bins", "Yes"));
            }
            if (Stock != null && IsYes(ErpData.Text(Stock, "Lots")))
                Items.Add(new XElement("Lots", "Yes"));
            string Serials = Stock == null ? string.Empty : ErpData.Text(Stock, "Serials");
            if (Serials.Length > 0 && !Serials.Equals("None", StringComparison.OrdinalIgnoreCase))
                Items.Add(new XElement("Serials", Serials));
            Items.Add(new XElement("Decimals", Stock == null ? "0" : ((int)ErpData.Number(Stock, "Decimals")).ToString()));
            return Items.ToArray();
        }

        private static decimal Outstanding(XElement Line, string Done)
        {
            return ErpData.Number(Line, "Quantity") - ErpData.Number(Line, Done);
        }
        #endregion

        #region Stock take
        /// <summary>
        /// EDITCO: the warehouse of a stock take or cycle count must exist.
        /// </summary>
        private XElement TakeCheck(Request R)
        {
            string Asked = ErpData.Tag(R.Xml, "Warehouse");
            XElement Reply = new XElement("WarehouseCheckReturn");
            XElement Found = Warehouse(Asked);
            if (Found == null)
                Reply.Add(new XElement("Error", "Warehouse '" + Asked + "' not found"));
            else
                Corrected(Reply, "CorrectedWarehouse", Asked, ErpData.Text(Found, "Code"));
            return Reply;
        }

        /// <summary>
        /// EDITCX: a take of a warehouse, one item a stock code with what is on hand, or one a
        /// stock code and bin when bins are asked for.
        /// </summary>
        private XElement TakeCreate(Request R)
        {
            string Asked = ErpData.Tag(R.Xml, "Warehouse");
            XElement Found = Warehouse(Asked);
            if (Found == null)
                return new XElement("CreateTakeReturn", new XElement("Error", "Warehouse '" + Asked + "' not found"));
            string Whse = ErpData.Text(Found, "Code");
            bool Bins = IsYes(ErpData.Tag(R.Xml, "Bins"));

            string ID = Data.NextNumber("Take", 9);
            XElement Take = new XElement("Take", new XAttribute("Number", ID), new XAttribute("Warehouse", Whse),
                new XElement("Company", Company(R.Session)));
            foreach (var Group in Data.StockRows(string.Empty, Whse).GroupBy(r => new { Code = ErpData.Text(r, "StockCode"), Bin = Bins ? ErpData.Text(r, "Bin") : string.Empty }))
            {
                XElement[] Items = ItemElements(Group.Key.Code, Whse, "Quantity", Group.Sum(r => ErpData.Number(r, "Quantity")), null);
                XElement Item = new XElement("Item", Items);
                if (Bins && Group.Key.Bin.Length > 0)
                    Item.Element("UOM").AddAfterSelf(new XElement("Bin", Group.Key.Bin));
                Take.Add(Item);
            }
            string File = Export(R.Session, "Take", "Take", ID, Whse, new[] { Whse }, new XElement("Takes", Take));
            return new XElement("CreateTakeReturn", new XElement("File", File));
        }
        #endregion

        #region Shipments and wave picks
        /// <summary>
        /// EDISCO: an order to ship must exist, have something to ship and be for the customer of
        /// the orders already taken (LastCustomer). Dispatch notes are not held.
        /// </summary>
        private XElement ShipmentCheck(Request R)
        {
            XElement Reply = new XElement("CheckOrderReturn");
            string Dispatch = ErpData.Tag(R.Xml, "Dispatch");
            if (Dispatch.Length > 0)
            {
                Reply.Add(new XElement("Error", "Dispatch note '" + Dispatch + "' not found"));
                return Reply;
            }
            string Asked = ErpData.Tag(R.Xml, "Order");
            string LastCustomer = ErpData.Tag(R.Xml, "LastCustomer");
            XElement Order = Data.Find("SalesOrders", "Number", Asked);
            string Customer = Order == null ? string.Empty : ErpData.Text(Order, "Customer");
            if (Order == null)
                Reply.Add(new XElement("Error", "Sales order '" + Asked + "' not found"));
            else if (!Order.Elements("Line").Any(l => Outstanding(l, "Shipped") > 0))
                Reply.Add(new XElement("Error", "Sales order '" + Asked + "' has nothing to ship"));
            else if (LastCustomer.Length > 0 && !ErpData.SameKey(LastCustomer, Customer))
                Reply.Add(new XElement("Error", "Sales order '" + Asked + "' is for customer " + Customer + ", not " + LastCustomer));
            else
                Corrected(Reply, "CorrectedOrder", Asked, ErpData.Text(Order, "Number"));
            Reply.Add(new XElement("LastCustomer", Order == null ? LastCustomer : Customer), new XElement("LastMaster", ErpData.Tag(R.Xml, "LastMaster")));
            return Reply;
        }

        /// <summary>
        /// The orders of a shipment or wave pick, each with its lines still to ship, under
        /// OrderName (Order, or Wave when a wave pick is updated).
        /// </summary>
        private List<XElement> ShipOrders(IEnumerable<XElement> SalesOrders, string OrderName)
        {
            List<XElement> Result = new List<XElement>();
            foreach (XElement Order in SalesOrders)
            {
                XElement O = new XElement(OrderName, new XAttribute("Number", ErpData.Text(Order, "Number")));
                foreach (XElement Line in Order.Elements("Line").Where(l => Outstanding(l, "Shipped") > 0))
                    O.Add(new XElement("Line", new XAttribute("Number", ErpData.Text(Line, "Number")),
                        ItemElements(ErpData.Text(Line, "StockCode"), ErpData.Text(Line, "Warehouse"), "ShipQty", Outstanding(Line, "Shipped"), string.Empty)));
                Result.Add(O);
            }
            return Result;
        }

        /// <summary>
        /// Sales orders named by Order tags: all must exist.
        /// </summary>
        private List<XElement> SalesOrders(IEnumerable<string> Numbers, List<string> Errors)
        {
            List<XElement> Found = new List<XElement>();
            foreach (string Number in Numbers)
            {
                XElement Order = Data.Find("SalesOrders", "Number", Number);
                if (Order == null)
                    Errors.Add("Sales order '" + Number + "' not found");
                else
                    Found.Add(Order);
            }
            return Found;
        }

        /// <summary>
        /// EDISCX: a shipment of the orders sent, or again the shipments sent (their lines as they
        /// now stand; Update asks this of a shipment being worked on).
        /// </summary>
        private XElement ShipmentCreate(Request R)
        {
            List<string> Errors = new List<string>();
            XElement Shipments = new XElement("Shipments");
            string Name = null;
            foreach (XElement Asked in R.Xml.Elements("Shipment"))
            {
                XElement Doc = Document("Shipment", Asked.Value.Trim(), null);
                if (Doc == null)
                {
                    Errors.Add("Shipment '" + Asked.Value.Trim() + "' not found");
                    continue;
                }
                List<XElement> Found = SalesOrders(Orders(Doc), Errors);
                Shipments.Add(ShipmentElement("Shipment", ErpData.Text(Doc, "ID"), R.Session, Found, "Order"));
                Name = ErpData.Text(Doc, "ID");
            }
            List<XElement> New = SalesOrders(R.Xml.Elements("Order").Select(o => o.Value.Trim()), Errors);
            if (New.Count > 0)
            {
                Name = Data.NextNumber("Shipment", 9);
                Shipments.Add(ShipmentElement("Shipment", Name, R.Session, New, "Order"));
            }
            if (Errors.Count == 0 && Name == null)
                Errors.Add("No order or shipment sent");
            if (Errors.Count > 0)
                return new XElement("ShipmentReturn", new XElement("Error", string.Join("; ", Errors)));
            return new XElement("ShipmentReturn", new XElement("File",
                Export(R.Session, "Shipment", "Shipment", Name, string.Empty, Shipments.Elements().Last().Elements("Order").Select(o => ErpData.Text(o, "Number")), Shipments)));
        }

        private XElement ShipmentElement(string Kind, string Number, Session Session, List<XElement> Found, string OrderName)
        {
            return new XElement(Kind, new XAttribute("Number", Number),
                new XElement("Company", Company(Session)),
                new XElement("Customer", Found.Count == 0 ? string.Empty : ErpData.Text(Found[0], "Customer")),
                ShipOrders(Found, OrderName));
        }

        /// <summary>
        /// EDIGCX with CreateWavePick: a wave pick of the orders sent as WavePick tags, or again
        /// the wave picks sent (with Update their orders come as Wave elements).
        /// </summary>
        private XElement WavePickCreate(Request R)
        {
            List<string> Errors = new List<string>();
            bool Update = IsYes(ErpData.Tag(R.Xml, "Update"));
            XElement Waves = new XElement("WavePicks");
            List<string> NewOrders = new List<string>();
            string Name = null;
            foreach (string Asked in R.Xml.Elements("WavePick").Select(w => w.Value.Trim()))
            {
                XElement Doc = Document("Wave Picking", Asked, null);
                if (Doc == null)
                {
                    NewOrders.Add(Asked);
                    continue;
                }
                Name = ErpData.Text(Doc, "ID");
                Waves.Add(ShipmentElement("WavePick", Name, R.Session, SalesOrders(Orders(Doc), Errors), Update ? "Wave" : "Order"));
            }
            List<XElement> New = SalesOrders(NewOrders, Errors);
            if (New.Count > 0)
            {
                Name = Data.NextNumber("WavePick", 9);
                Waves.Add(ShipmentElement("WavePick", Name, R.Session, New, "Order"));
            }
            if (Errors.Count == 0 && Name == null)
                Errors.Add("No order or wave pick sent");
            if (Errors.Count > 0)
                return new XElement("WavePickReturn", new XElement("Error", string.Join("; ", Errors)));
            return new XElement("WavePickReturn", new XElement("File",
                Export(R.Session, "Wave Picking", "WavePick", Name, string.Empty, Waves.Elements().Last().Elements().Where(e => e.Name == "Order" || e.Name == "Wave").Select(o => ErpData.Text(o, "Number")), Waves)));
        }
        #endregion

        #region Receivers
        /// <summary>
        /// EDIRCO: a purchase order to receive must exist, have something to receive (into the
        /// warehouse, when one is sent) and be from the supplier of the orders already taken.
        /// </summary>
        private XElement ReceiverCheck(Request R)
        {
            string Asked = ErpData.Tag(R.Xml, "PurchaseOrder");
            string LastVendor = ErpData.Tag(R.Xml, "LastVendor");
            string Whse = ErpData.Tag(R.Xml, "Warehouse");
            XElement Reply = new XElement("CheckOrderReturn");
            XElement Order = Data.Find("PurchaseOrders", "Number", Asked);
            string Supplier = Order == null ? string.Empty : ErpData.Text(Order, "Supplier");
            if (Order == null)
                Reply.Add(new XElement("Error", "Purchase order '" + Asked + "' not found"));
            else if (!ReceiveLines(Order, Whse).Any())
                Reply.Add(new XElement("Error", "Purchase order '" + Asked + "' has nothing to receive" + (Whse.Length > 0 ? " into warehouse " + Whse : string.Empty)));
            else if (LastVendor.Length > 0 && !ErpData.SameKey(LastVendor, Supplier))
                Reply.Add(new XElement("Error", "Purchase order '" + Asked + "' is from supplier " + Supplier + ", not " + LastVendor));
            else
                Corrected(Reply, "CorrectedOrder", Asked, ErpData.Text(Order, "Number"));
            Reply.Add(new XElement("LastVendor", Order == null ? LastVendor : Supplier));
            return Reply;
        }

        private static IEnumerable<XElement> ReceiveLines(XElement Order, string Warehouse)
        {
            return Order.Elements("Line").Where(l => Outstanding(l, "Received") > 0
                && (Warehouse.Length == 0 || ErpData.SameKey(ErpData.Text(l, "Warehouse"), Warehouse)));
        }

        /// <summary>
        /// EDIRCX: a receiver of the purchase orders sent, with their lines still to receive.
        /// </summary>
        private XElement ReceiverCreate(Request R)
        {
            string Whse = ErpData.Tag(R.Xml, "Warehouse");
            List<string> Errors = new List<string>();
            List<XElement> Found = new List<XElement>();
            foreach (string Number in R.Xml.Elements("Order").Select(o => o.Value.Trim()))
            {
                XElement Order = Data.Find("PurchaseOrders", "Number", Number);
                if (Order == null)
                    Errors.Add("Purchase order '" + Number + "' not found");
                else if (!Found.Contains(Order))
                    Found.Add(Order);
            }
            if (Errors.Count == 0 && Found.Count == 0)
                Errors.Add("No purchase order sent");
            if (Errors.Count > 0)
                return new XElement("ReceiverReturn", new XElement("Error", string.Join("; ", Errors)));

            string ID = Data.NextNumber("Receiver", 9);
            XElement Receiver = new XElement("Receiver", new XAttribute("Number", ID),
                new XElement("Company", Company(R.Session)),
                new XElement("Vendor", ErpData.Text(Found[0], "Supplier")));
            foreach (XElement Order in Found)
                Receiver.Add(new XElement("Order", new XAttribute("Number", ErpData.Text(Order, "Number")),
                    ReceiveLines(Order, Whse).Select(l => new XElement("Line", new XAttribute("Number", ErpData.Text(l, "Number")),
                        ItemElements(ErpData.Text(l, "StockCode"), ErpData.Text(l, "Warehouse"), "Quantity", Outstanding(l, "Received"), ErpData.Text(l, "Bin"))))));
            string File = Export(R.Session, "Receiver", "Receiver", ID, Whse, Found.Select(o => ErpData.Text(o, "Number")), new XElement("Receivers", Receiver));
            return new XElement("ReceiverReturn", new XElement("File", File));
        }
        #endregion

        #region Job issues
        /// <summary>
        /// A job named as the program sends it ("job" or "job/sequence").
        /// </summary>
        private XElement Job(string Asked)
        {
            return Data.Find("Jobs", "Number", Asked.Split('/')[0]);
        }

        /// <summary>
        /// EDIGCO: a job to issue to must exist and have material still to issue.
        /// </summary>
        private XElement JobCheck(Request R)
        {
            string Asked = ErpData.Tag(R.Xml, "Job");
            XElement Reply = new XElement("Check");
            XElement Found = Job(Asked);
            if (Found == null)
                Reply.Add(new XElement("Error", "Job '" + Asked + "' not found"));
            else if (!Found.Elements("Material").Any(m => Outstanding(m, "Issued") > 0))
                Reply.Add(new XElement("Error", "Job '" + Asked + "' has no material to issue"));
            else
                Corrected(Reply, "Corrected", Asked, ErpData.Text(Found, "Number"));
            return Reply;
        }

        /// <summary>
        /// EDIGCX: a job issue batch (Get) or a wave pick (CreateWavePick).
        /// </summary>
        private XElement DocumentCreate(Request R)
        {
            if (R.Xml.Name == "CreateWavePick")
                return WavePickCreate(R);
            if (R.Xml.Name != "Get" || !ErpData.SameKey(ErpData.Tag(R.Xml, "System"), "JobIssues"))
                throw new ErpException("EDIGCX: a " + R.Xml.Name + " request for system '" + ErpData.Tag(R.Xml, "System") + "' is not answered");

            List<string> Errors = new List<string>();
            List<XElement> Found = new List<XElement>();
            foreach (string Number in R.Xml.Elements("Order").Select(o => o.Value.Trim()))
            {
                XElement J = Job(Number);
                if (J == null)
                    Errors.Add("Job '" + Number + "' not found");
                else if (!Found.Contains(J))
                    Found.Add(J);
            }
            if (Errors.Count == 0 && Found.Count == 0)
                Errors.Add("No job sent");
            if (Errors.Count > 0)
                return new XElement("Get", new XElement("Error", string.Join("; ", Errors)));

            string ID = Data.NextNumber("JobIssue", 9);
            XElement Batch = new XElement("JobIssue", new XAttribute("Number", ID), new XElement("Company", Company(R.Session)));
            foreach (XElement J in Found)
                Batch.Add(new XElement("Order", new XAttribute("Number", ErpData.Text(J, "Number")),
                    J.Elements("Material").Where(m => Outstanding(m, "Issued") > 0).Select(m => new XElement("Line", new XAttribute("Number", ErpData.Text(m, "Line")),
                        ItemElements(ErpData.Text(m, "StockCode"), ErpData.Text(m, "Warehouse"), "Quantity", Outstanding(m, "Issued"), string.Empty)))));
            string File = Export(R.Session, "JobIssues", "JobIssue", ID, string.Empty, Found.Select(j => ErpData.Text(j, "Number")), new XElement("JobIssues", Batch));
            return new XElement("Get", new XElement("File", File));
        }
        #endregion

        #region LCT
        /// <summary>
        /// EDILSX: the incoming (LCT) shipments sent, or all with something still to come in.
        /// </summary>
        private XElement LCTCreate(Request R)
        {
            string[] Asked = R.Xml.Elements("Shipment").Select(s => s.Value.Trim()).ToArray();
            List<string> Errors = new List<string>();
            List<XElement> Found = new List<XElement>();
            foreach (string Number in Asked)
            {
                XElement S = Data.Find("LCTShipments", "Number", Number);
                if (S == null)
                    Errors.Add("LCT shipment '" + Number + "' not found");
                else
                    Found.Add(S);
            }
            if (Asked.Length == 0)
                Found = Data.Section("LCTShipments").Elements("LCTShipment").Where(s => s.Elements("Line").Any(l => Outstanding(l, "Received") > 0)).ToList();
            if (Errors.Count == 0 && Found.Count == 0)
                Errors.Add("No LCT shipment to verify");
            if (Errors.Count > 0)
                return new XElement("LCTReturn", new XElement("Error", string.Join("; ", Errors)));

            string ID = Data.NextNumber("LCT", 9);
            XElement Lct = new XElement("LCT", new XAttribute("Number", ID),
                new XElement("Company", Company(R.Session)),
                new XElement("Vessel", ErpData.Text(Found[0], "Vessel")));
            foreach (XElement S in Found)
                Lct.Add(new XElement("Shipment", new XAttribute("Number", ErpData.Text(S, "Number")),
                    S.Elements("Line").Where(l => Outstanding(l, "Received") > 0).Select(l => new XElement("Line", new XAttribute("Number", ErpData.Text(l, "Number")),
                        ItemElements(ErpData.Text(l, "StockCode"), ErpData.Text(l, "Warehouse"), "Quantity", Outstanding(l, "Received"), string.Empty)))));
            string File = Export(R.Session, "LCT", "LCT", ID, string.Empty, Found.Select(s => ErpData.Text(s, "Number")), new XElement("LCTs", Lct));
            return new XElement("LCTReturn", new XElement("File", File));
        }
        #endregion

        #region Files and status of a document
        /// <summary>
        /// EDIGCS: registers a file the program sent (EDISXF) as the document's saved file (Type
        /// Save) or posting file (Type Import).
        /// </summary>
        private XElement StoreFile(Request R)
        {
            string System = ErpData.Tag(R.Xml, "System");
            string ID = ErpData.Tag(R.Xml, "ID");
            string Type = ErpData.Tag(R.Xml, "Type");
            string Name = ErpData.Tag(R.Xml, "File");
            if (System.Length == 0 || ID.Length == 0)
                throw new ErpException("EDIGCS: System and ID are required");
            if (Type != "Save" && Type != "Import")
                throw new ErpException("EDIGCS: unknown file type '" + Type + "'");
            string Full = Data.FilePath(Name);
            if (!File.Exists(Full))
                throw new ErpException("EDIGCS: file '" + Name + "' not found");

            XElement Doc = DocumentOrNew(R.Session, System, ID, ErpData.Tag(R.Xml, "Split"));
            Doc.SetAttributeValue(Type, Data.FileName(Full));
            if (Type == "Save")
            {
                // The saved file's Date and Handheld are what EDIGCR reports back for it.
                XElement Saved = ReadFile(Full);
                Doc.SetAttributeValue("SaveDate", Saved == null ? string.Empty : ErpData.Text(Saved, "Date"));
                Doc.SetAttributeValue("SaveHandheld", Saved == null ? string.Empty : ErpData.Text(Saved, "Handheld"));
            }
            return new XElement("Store", new XElement("System", System), new XElement("ID", ID),
                new XElement("Type", Type), new XElement("File", Data.FileName(Full)));
        }

        private static XElement ReadFile(string Full)
        {
            try
            {
                return XElement.Load(Full);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// EDIGCU: sets the status of each document referred to.
        /// </summary>
        private XElement UpdateStatus(Request R)
        {
            string System = ErpData.Tag(R.Xml, "System");
            string Status = ErpData.Tag(R.Xml, "Status");
            if (System.Length == 0 || Status.Length == 0)
                throw new ErpException("EDIGCU: System and Status are required");
            XElement Reply = new XElement("UpdateStatus");
            foreach (XElement Reference in R.Xml.Elements("Reference"))
            {
                XElement Doc = DocumentOrNew(R.Session, System, ErpData.Tag(Reference, "ID"), Reference.Element("Split") == null ? string.Empty : ErpData.Tag(Reference, "Split"));
                Doc.SetAttributeValue("Status", Status);
                Doc.SetAttributeValue("Station", ErpData.Tag(R.Xml, "Station"));
                Reply.Add(new XElement("Reference", new XElement("ID", ErpData.Text(Doc, "ID")), new XElement("Status", Status)));
            }
            return Reply;
        }

        /// <summary>
        /// EDIGCR: the document's saved file.
        /// </summary>
        private XElement SavedFileCheck(Request R)
        {
            return FileInformation(R, "Save");
        }

        /// <summary>
        /// EDIGCE: the document's exported file.
        /// </summary>
        private XElement ExportedFileCheck(Request R)
        {
            return FileInformation(R, "Export");
        }

        private XElement FileInformation(Request R, string Which)
        {
            string ID = ErpData.Tag(R.Xml, "ID");
            string Split = ErpData.Tag(R.Xml, "Split");
            XElement Doc = Document(ErpData.Tag(R.Xml, "System"), ID, Split);
            string Name = Doc == null ? string.Empty : ErpData.Text(Doc, Which);
            if (Name.Length == 0)
                return new XElement("FileInformation", new XElement("Error", "NoFile"));
            string Full = Data.FilePath(Name);
            if (!File.Exists(Full))
                return new XElement("FileInformation", new XElement("Error", "FileError"),
                    new XElement("ErrorDescription", "File '" + Name + "' is missing"));
            XElement Info = new XElement("Info", new XElement("ID", ErpData.Text(Doc, "ID") + (Split.Length > 0 ? "/" + ErpData.Text(Doc, "Split") : string.Empty)));
            if (Which == "Save")
                Info.Add(new XElement("Date", ErpData.Text(Doc, "SaveDate")), new XElement("Handheld", ErpData.Text(Doc, "SaveHandheld")));
            Info.Add(new XElement("File", Name), new XElement("Bytes", new FileInfo(Full).Length));
            return new XElement("FileInformation", Info);
        }

        /// <summary>
        /// EDIGCP: prints the document: a listing of its posting (or exported) file is written
        /// into Print/ of the file area, named after the printer.
        /// </summary>
        private XElement PrintDocument(Request R)
        {
            string System = ErpData.Tag(R.Xml, "System");
            string ID = ErpData.Tag(R.Xml, "ID");
            string Printer = ErpData.Tag(R.Xml, "Printer");
            XElement Doc = Document(System, ID, null);
            if (Doc == null)
                throw new ErpException("EDIGCP: " + System + " '" + ID + "' not found");
            string Source = ErpData.Text(Doc, "Import").Length > 0 ? ErpData.Text(Doc, "Import") : ErpData.Text(Doc, "Export");
            XElement Content = Source.Length == 0 ? null : ReadFile(Data.FilePath(Source));
            List<string> Lines = new List<string> { System + " " + ID + " (" + ErpData.Text(Doc, "Status") + ")" };
            if (Content != null)
                Lines.AddRange(Content.Descendants().Where(e => e.Name == "Item" || e.Name == "Line").Select(e =>
                    string.Join(" ", e.Attributes().Select(a => a.Value).Concat(e.Descendants().Where(d => !d.HasElements).Select(d => d.Value.Length > 0 ? d.Value : string.Join(" ", d.Attributes().Select(a => a.Value)))))));
            string Full = Data.FilePath("Print/" + (Printer.Length > 0 ? Printer : "Default") + "_" + System.Replace(" ", string.Empty) + "_" + ID + ".txt");
            Directory.CreateDirectory(Path.GetDirectoryName(Full));
            File.WriteAllLines(Full, Lines);
            return new XElement("Print", new XElement("System", System), new XElement("ID", ID),
                new XElement("Printer", Printer), new XElement("File", Data.FileName(Full)));
        }

        /// <summary>
        /// EDIGCQ: the status of the documents the device holds: StatusCode C once posted, and
        /// the device that saved it.
        /// </summary>
        private XElement DocumentStatus(Request R)
        {
            string System = ErpData.Tag(R.Xml, "System");
            XElement Reply = new XElement("QueryResults");
            foreach (XElement Reference in R.Xml.Elements("Reference"))
            {
                XElement Doc = Document(System, ErpData.Tag(Reference, "ID"), null);
                if (Doc != null)
                    Reply.Add(new XElement("Item", new XElement("ID", ErpData.Tag(Reference, "ID")),
                        new XElement("StatusCode", ErpData.Text(Doc, "Status") == "Posted" ? "C" : string.Empty),
                        new XElement("Status", ErpData.Text(Doc, "Status")),
                        new XElement("Handheld", ErpData.Text(Doc, "SaveHandheld"))));
            }
            return Reply;
        }

        /// <summary>
        /// EDIGSC: adds a serial of a stock code in a warehouse to the serials held.
        /// </summary>
        private XElement SerialCreate(Request R)
        {
            string Code = ErpData.Tag(R.Xml, "StockCode");
            string Serial = ErpData.Tag(R.Xml, "SerialNumber");
            if (StockCode(Code) == null)
                throw new ErpException("EDIGSC: stock code '" + Code + "' not found");
            if (Data.Section("Serials").Elements("Serial").Any(s => ErpData.SameKey(ErpData.Text(s, "Number"), Serial) && ErpData.SameKey(ErpData.Text(s, "StockCode"), Code)))
                throw new ErpException("EDIGSC: serial '" + Serial + "' of stock code '" + Code + "' already exists");
            Data.Section("Serials").Add(new XElement("Serial", new XAttribute("Number", Serial), new XAttribute("StockCode", Code),
                new XAttribute("Warehouse", ErpData.Tag(R.Xml, "Warehouse")), new XAttribute("Bin", string.Empty), new XAttribute("Lot", string.Empty)));
            return new XElement("CreateSerial", new XElement("StockCode", Code), new XElement("SerialNumber", Serial), new XElement("Status", "Created"));
        }
        #endregion

        #region Posting
        /// <summary>
        /// One counted line of a posting file.
        /// </summary>
        private class Posted
        {
            public string Info;
            public int Line;
            public string StockCode;
            public string Warehouse;
            public string Bin;
            public string Lot;
            public string Serial;
            public decimal Quantity;
        }

        /// <summary>
        /// The Item elements of a posting file (mdlPost.PostData): each under its order, job,
        /// warehouse or shipment element (the one with a Number that is not a Tare or Pack), with
        /// Lot, Bin, Serial and Counted inside.
        /// </summary>
        private static List<Posted> PostedLines(XElement Root)
        {
            List<Posted> Lines = new List<Posted>();
            foreach (XElement Item in Root.Descendants("Item"))
            {
                XElement Info = Item.Ancestors().FirstOrDefault(a => a != Root && a.Name != "Tare" && a.Name != "Pack" && a.Attribute("Number") != null);
                XElement Lot = Item.Descendants("Lot").FirstOrDefault();
                XElement Bin = Item.Descendants("Bin").FirstOrDefault();
                XElement Serial = Item.Descendants("Serial").FirstOrDefault();
                XElement Counted = Item.Descendants("Counted").FirstOrDefault();
                Lines.Add(new Posted
                {
                    Info = Info == null ? string.Empty : ErpData.Text(Info, "Number"),
                    Line = (int)ErpData.Number(Item, "Line"),
                    StockCode = ErpData.Text(Item, "StockCode"),
                    Warehouse = ErpData.Text(Item, "Warehouse"),
                    Lot = Lot == null ? string.Empty : ErpData.Text(Lot, "Number"),
                    Bin = Bin == null ? string.Empty : ErpData.Text(Bin, "Location"),
                    Serial = Serial == null ? string.Empty : ErpData.Text(Serial, "Number"),
                    Quantity = Counted == null ? 0m : ErpData.Number(Counted, "Quantity"),
                });
            }
            return Lines;
        }

        /// <summary>
        /// EDIGCM: posts the document's posting file (stored by EDIGCS as Import). A take sets
        /// the stock to what was counted; a shipment, wave pick or pick to LP ships the order
        /// lines from stock; a receiver and an LCT verification receive into stock; a job issue
        /// issues stock to the job's material; a staged bin transfer moves stock from the pulled
        /// to the put bins; a VMI order makes a sales order and a replenishment purchase orders,
        /// whose numbers come back to show (Display). Nothing is changed when any line is in
        /// error.
        /// </summary>
        private XElement PostDocument(Request R)
        {
            string System = ErpData.Tag(R.Xml, "System");
            string ID = ErpData.Tag(R.Xml, "ID");
            XElement Doc = Document(System, ID, null);
            if (Doc == null || ErpData.Text(Doc, "Import").Length == 0)
                return new XElement("Post", new XElement("Error", "No posting file stored for " + System + " '" + ID + "'"));
            if (ErpData.Text(Doc, "Status") == "Posted" && !IsYes(ErpData.Tag(R.Xml, "ReImport")))
                return new XElement("Post", new XElement("Error", System + " '" + ID + "' has already been posted"));
            XElement Content = ReadFile(Data.FilePath(ErpData.Text(Doc, "Import")));
            if (Content == null)
                return new XElement("Post", new XElement("Error", "The posting file of " + System + " '" + ID + "' is not valid XML"));

            List<Posted> Lines = PostedLines(Content);
            List<string> Errors = new List<string>();
            List<Action> Changes = new List<Action>();
            List<string> Shown = new List<string>();
            switch (System)
            {
                case "Take":
                    foreach (var Count in Lines.GroupBy(l => new { l.StockCode, l.Warehouse, l.Bin, l.Lot }))
                    {
                        var Key = Count.Key;
                        if (StockCode(Key.StockCode) == null)
                            Errors.Add("Stock code '" + Key.StockCode + "' not found");
                        decimal Counted = Count.Sum(l => l.Quantity);
                        if (Key.Bin.Length == 0 && Binned(Key.Warehouse))
                            Changes.Add(() => SetWarehouseStock(Key.StockCode, Key.Warehouse, Key.Lot, Counted));
                        else
                            Changes.Add(() => Data.SetStock(Key.StockCode, Key.Warehouse, Key.Bin, Key.Lot, Counted));
                    }
                    break;
                case "Shipment":
                case "Wave Picking":
                case "Pick To LP":
                    PostAgainst(Lines, Errors, Changes, "SalesOrders", "Number", "Line", "Number", "Shipped", -1);
                    break;
                case "Receiver":
                    PostAgainst(Lines, Errors, Changes, "PurchaseOrders", "Number", "Line", "Number", "Received", 1);
                    break;
                case "LCT":
                    PostAgainst(Lines, Errors, Changes, "LCTShipments", "Number", "Line", "Number", "Received", 1);
                    break;
                case "JobIssues":
                    PostAgainst(Lines, Errors, Changes, "Jobs", "Number", "Material", "Line", "Issued", -1);
                    break;
                case "BIN":
                    StagedTransfer(Doc, Content, Errors, Changes);
                    break;
                case "VMI":
                    VmiOrder(Content, Lines, Errors, Changes, Shown);
                    break;
                case "Replenishment":
                    ReplenishmentOrders(Content, Lines, Errors, Changes, Shown);
                    break;
                default:
                    Errors.Add("Posting of " + System + " documents is not handled by the stand-in");
                    break;
            }
            if (Errors.Count > 0)
                return new XElement("Post", Errors.Distinct().Select(e => new XElement("Error", e)));
            foreach (Action Change in Changes)
                Change();
            Doc.SetAttributeValue("Status", "Posted");
            return new XElement("Post", new XElement("System", System), new XElement("ID", ErpData.Text(Doc, "ID")),
                new XElement("Status", "Posted"), new XElement("Lines", Lines.Count), Shown.Select(d => new XElement("Display", d)));
        }

        /// <summary>
        /// A count without a bin in a warehouse with bins: the stock code (of the lot) in the
        /// whole warehouse becomes the count. Less is taken from its bins in bin order; more is
        /// added to the bin holding most of it (or the warehouse's first bin).
        /// </summary>
        private void SetWarehouseStock(string Code, string Whse, string Lot, decimal Counted)
        {
            List<XElement> Rows = Data.StockRows(Code, Whse).Where(r => ErpData.SameKey(ErpData.Text(r, "Lot"), Lot)).ToList();
            decimal Change = Counted - Rows.Sum(r => ErpData.Number(r, "Quantity"));
            foreach (XElement Row in Rows.Where(r => ErpData.Number(r, "Quantity") > 0m))
            {
                decimal Taken = Math.Min(-Change, ErpData.Number(Row, "Quantity"));
                if (Taken <= 0m)
                    break;
                Row.SetAttributeValue("Quantity", ErpData.ToText(ErpData.Number(Row, "Quantity") - Taken));
                Change += Taken;
            }
            if (Change > 0m)
            {
                XElement Most = Rows.Where(r => ErpData.Text(r, "Bin").Length > 0).OrderByDescending(r => ErpData.Number(r, "Quantity")).FirstOrDefault();
                XElement First = Data.Section("Bins").Elements("Bin").FirstOrDefault(b => ErpData.SameKey(ErpData.Text(b, "Warehouse"), Whse));
                Data.AddStock(Code, Whse, Most != null ? ErpData.Text(Most, "Bin") : First == null ? string.Empty : ErpData.Text(First, "Code"), Lot, Change);
            }
        }

        /// <summary>
        /// A staged bin transfer (BIN) in its warehouse (the Warehouse tag): each quantity put
        /// moves into its bin from the bin its line was pulled from. The posting file holds only
        /// the bins put to, so the moves are read from the document's saved file (EDIGCS Save),
        /// where each detail (bin put to) stands under its item (bin pulled from); a detail in the
        /// bin pulled from moves nothing.
        /// </summary>
        private void StagedTransfer(XElement Doc, XElement Content, List<string> Errors, List<Action> Changes)
        {
            XElement Saved = ErpData.Text(Doc, "Save").Length == 0 ? null : ReadFile(Data.FilePath(ErpData.Text(Doc, "Save")));
            if (Saved == null)
            {
                Errors.Add("No saved file of staged bin transfer '" + ErpData.Text(Doc, "ID") + "' tells the bins pulled from");
                return;
            }
            Dictionary<string, decimal> Taken = new Dictionary<string, decimal>();
            foreach (XElement Detail in Saved.Elements("Details"))
            {
                XElement Item = Saved.Elements("Items").FirstOrDefault(i => ErpData.Text(i, "Item") == ErpData.Text(Detail, "Item"));
                if (Item == null)
                    continue;
                string Code = ErpData.Text(Item, "StockCode"), From = ErpData.Text(Item, "Bin"), To = ErpData.Text(Detail, "Bin"), Lot = ErpData.Text(Detail, "Lot");
                string Whse = ErpData.Text(Item, "Warehouse").Length > 0 ? ErpData.Text(Item, "Warehouse") : V(Content, "Warehouse");
                decimal Quantity = ErpData.Number(Detail, "Quantity");
                if (ErpData.SameKey(From, To) || Quantity == 0m)
                    continue;
                if (StockCode(Code) == null || Warehouse(Whse) == null)
                {
                    Errors.Add("Stock code '" + Code + "' or warehouse '" + Whse + "' not found");
                    continue;
                }
                if (!BinExists(Whse, From) || !BinExists(Whse, To))
                {
                    Errors.Add("Bin " + (BinExists(Whse, From) ? To : From) + " not found in warehouse " + Whse);
                    continue;
                }
                string Key = Code + "|" + Whse + "|" + From + "|" + Lot;
                Taken[Key] = (Taken.ContainsKey(Key) ? Taken[Key] : 0m) + Quantity;
                if (Data.OnHand(Code, Whse, From, Lot) < Taken[Key])
                    Errors.Add("Not enough stock of " + Where(Code, Whse, From, Lot));
                string Serial = ErpData.Text(Detail, "Serial");
                Changes.Add(() =>
                {
                    Data.AddStock(Code, Whse, From, Lot, -Quantity);
                    Data.AddStock(Code, Whse, To, Lot, Quantity);
                    XElement Held = Serial.Length == 0 ? null : HeldSerial(Code, Serial);
                    if (Held != null)
                        Held.SetAttributeValue("Bin", To);
                });
            }
        }

        /// <summary>
        /// The warehouse of a posted line that names none: its bin's, else the first holding the
        /// stock code, else the first.
        /// </summary>
        private string LineWarehouse(Posted P)
        {
            if (P.Warehouse.Length > 0)
                return P.Warehouse;
            XElement Bin = Data.Section("Bins").Elements("Bin").FirstOrDefault(b => P.Bin.Length > 0 && ErpData.SameKey(ErpData.Text(b, "Code"), P.Bin));
            if (Bin != null)
                return ErpData.Text(Bin, "Warehouse");
            XElement Held = Data.StockRows(P.StockCode, string.Empty).FirstOrDefault(r => ErpData.Number(r, "Quantity") > 0m);
            return Held != null ? ErpData.Text(Held, "Warehouse") : ErpData.Text(Data.Section("Warehouses").Elements("Warehouse").First(), "Code");
        }

        /// <summary>
        /// The stock codes of the lines must exist, and the quantities be more than zero.
        /// </summary>
        private void CheckLines(List<Posted> Lines, List<string> Errors)
        {
            if (Lines.Count == 0)
                Errors.Add("No line to post");
            foreach (Posted P in Lines)
                if (StockCode(P.StockCode) == null)
                    Errors.Add("Stock code '" + P.StockCode + "' not found");
                else if (P.Quantity <= 0m)
                    Errors.Add("The quantity of " + P.StockCode + " must be more than zero");
        }

        /// <summary>
        /// A VMI order: a sales order of the lines for the customer (Customer) at its location
        /// (Location), with the customer's purchase order (PONUM); released unless Release is No.
        /// </summary>
        private void VmiOrder(XElement Content, List<Posted> Lines, List<string> Errors, List<Action> Changes, List<string> Shown)
        {
            string Customer = V(Content, "Customer"), Location = V(Content, "Location");
            if (Customer.Length == 0)
                Errors.Add("A VMI order needs a customer");
            CheckLines(Lines, Errors);
            XElement Known = Data.Section("SalesOrders").Elements("SalesOrder").FirstOrDefault(o => ErpData.SameKey(ErpData.Text(o, "Customer"), Customer));
            Changes.Add(() =>
            {
                XElement Order = new XElement("SalesOrder", new XAttribute("Number", Data.NextNumber("SalesOrder", 6)), new XAttribute("Customer", Customer),
                    new XAttribute("CustomerName", Known == null ? string.Empty : ErpData.Text(Known, "CustomerName")), new XAttribute("Location", Location),
                    new XAttribute("CustomerPO", V(Content, "PONUM")), new XAttribute("Released", YesNo(!V(Content, "Release").Equals("No", StringComparison.OrdinalIgnoreCase))));
                foreach (Posted P in Lines)
                    Order.Add(new XElement("Line", new XAttribute("Number", Order.Elements("Line").Count() + 1), new XAttribute("StockCode", P.StockCode),
                        new XAttribute("Warehouse", LineWarehouse(P)), new XAttribute("Quantity", ErpData.ToText(P.Quantity)), new XAttribute("Shipped", "0")));
                Data.Section("SalesOrders").Add(Order);
                Shown.Add("Sales order " + ErpData.Text(Order, "Number") + " for customer " + Customer + (Location.Length > 0 ? " at " + Location : string.Empty));
            });
        }

        /// <summary>
        /// A replenishment of a line (Line): the lines ordered from each stock code's supplier,
        /// one purchase order a supplier, into the bins posted (in their warehouse); released
        /// unless Release is No.
        /// </summary>
        private void ReplenishmentOrders(XElement Content, List<Posted> Lines, List<string> Errors, List<Action> Changes, List<string> Shown)
        {
            CheckLines(Lines, Errors);
            foreach (Posted P in Lines.Where(l => StockCode(l.StockCode) != null && ErpData.Text(StockCode(l.StockCode), "Supplier").Length == 0))
                Errors.Add("Stock code " + P.StockCode + " has no supplier to order from");
            if (Errors.Count > 0)
                return;
            foreach (var Supplier in Lines.GroupBy(l => ErpData.Text(StockCode(l.StockCode), "Supplier")))
            {
                XElement Known = Data.Section("PurchaseOrders").Elements("PurchaseOrder").FirstOrDefault(o => ErpData.SameKey(ErpData.Text(o, "Supplier"), Supplier.Key));
                Changes.Add(() =>
                {
                    XElement Order = new XElement("PurchaseOrder", new XAttribute("Number", Data.NextNumber("PurchaseOrder", 6)), new XAttribute("Supplier", Supplier.Key),
                        new XAttribute("SupplierName", Known == null ? string.Empty : ErpData.Text(Known, "SupplierName")), new XAttribute("Reference", V(Content, "Line")),
                        new XAttribute("Released", YesNo(!V(Content, "Release").Equals("No", StringComparison.OrdinalIgnoreCase))));
                    foreach (Posted P in Supplier)
                        Order.Add(new XElement("Line", new XAttribute("Number", Order.Elements("Line").Count() + 1), new XAttribute("StockCode", P.StockCode),
                            new XAttribute("Warehouse", LineWarehouse(P)), new XAttribute("Bin", P.Bin), new XAttribute("Quantity", ErpData.ToText(P.Quantity)),
                            new XAttribute("Received", "0"), new XAttribute("ReceiptInto", "S")));
                    Data.Section("PurchaseOrders").Add(Order);
                    Shown.Add("Purchase order " + ErpData.Text(Order, "Number") + " from supplier " + Supplier.Key + " for line " + V(Content, "Line"));
                });
            }
        }

        /// <summary>
        /// Posts lines against the lines of orders (or jobs): the order line's Done quantity goes
        /// up and the stock goes down (Direction -1) or up (1). A serial leaves or joins the
        /// serials held.
        /// </summary>
        private void PostAgainst(List<Posted> Lines, List<string> Errors, List<Action> Changes, string Section, string Key, string LineName, string LineKey, string Done, int Direction)
        {
            foreach (Posted P in Lines)
            {
                XElement Order = Data.Find(Section, Key, P.Info.Split('/')[0]);
                if (Order == null)
                {
                    Errors.Add("'" + P.Info + "' not found");
                    continue;
                }
                XElement Line = Order.Elements(LineName).FirstOrDefault(l => P.Line > 0 && ErpData.Number(l, LineKey) == P.Line)
                    ?? Order.Elements(LineName).FirstOrDefault(l => ErpData.SameKey(ErpData.Text(l, "StockCode"), P.StockCode));
                if (Line == null)
                {
                    Errors.Add("'" + P.Info + "' has no line for " + P.StockCode);
                    continue;
                }
                string Whse = P.Warehouse.Length > 0 ? P.Warehouse : ErpData.Text(Line, "Warehouse");
                decimal Taken = Lines.Where(o => ErpData.SameKey(o.StockCode, P.StockCode) && ErpData.SameKey(o.Warehouse, P.Warehouse)
                    && ErpData.SameKey(o.Bin, P.Bin) && ErpData.SameKey(o.Lot, P.Lot)).Sum(o => o.Quantity);
                if (Direction < 0 && Data.OnHand(P.StockCode, Whse, P.Bin, P.Lot) < Taken)
                    Errors.Add("Not enough stock of " + P.StockCode + " in warehouse " + Whse + (P.Bin.Length > 0 ? " bin " + P.Bin : string.Empty) + (P.Lot.Length > 0 ? " lot " + P.Lot : string.Empty));
                Changes.Add(() =>
                {
                    Line.SetAttributeValue(Done, ErpData.ToText(ErpData.Number(Line, Done) + P.Quantity));
                    Data.AddStock(P.StockCode, Whse, P.Bin, P.Lot, Direction * P.Quantity);
                    if (P.Serial.Length > 0)
                        PostSerial(P, Whse, Direction);
                });
            }
        }

        private void PostSerial(Posted P, string Warehouse, int Direction)
        {
            XElement Held = Data.Section("Serials").Elements("Serial").FirstOrDefault(s =>
                ErpData.SameKey(ErpData.Text(s, "Number"), P.Serial) && ErpData.SameKey(ErpData.Text(s, "StockCode"), P.StockCode));
            if (Direction < 0 && Held != null)
                Held.Remove();
            if (Direction > 0 && Held == null)
                Data.Section("Serials").Add(new XElement("Serial", new XAttribute("Number", P.Serial), new XAttribute("StockCode", P.StockCode),
                    new XAttribute("Warehouse", Warehouse), new XAttribute("Bin", P.Bin), new XAttribute("Lot", P.Lot)));
        }
        #endregion
    }
}
