using System;
using System.Collections.Generic;
using System.Xml;

namespace SelbeNo
{
    /// <summary>
    /// Asks the ERP server about one stock code, plate, order, job, shipment or pallet at a time
    /// and keeps what the reply says in its result members; each screen holds its own instance.
    /// The ...Query methods only build a request, which the caller sends itself or gcntlQuery hands
    /// to EDIQRY. The Parse... methods (and StockInWhse, StockCFFInfo, CFFDetails) send their
    /// request through GlobalInfo.SYSPRO, load the reply into ParseXML, clear the results of the
    /// previous query and fill them. They return false with ParseError set when the server gives
    /// no reply (its error text), the reply is not XML, it carries an ErrorDescription or it lacks
    /// the expected root. The Include... flags, XSL, DisableLPTopLevelRequired and the
    /// destination members are request settings and are kept between queries.
    /// </summary>
    // Requests. Every ...Query method builds
    //   <Query><Key>key tags</Key><Option>option tags</Option></Query>
    // Flags are Y/N; XslStylesheet is in Option whenever XSL is set.
    //   STKQuery(StockCode[, Warehouse])   INVQRY  Key StockCode; Option Warehouse (when given:
    //                                       one code, or the QueryInvWhses list), IncludeBins,
    //                                       IncludeLots, IncludeCustomForms
    //   POQuery(PO)                        PORQRY  Key PurchaseOrder; Option IncludeSalesOrders,
    //                                       IncludeCustomForms
    //   JobQuery(Job)                      WIPQRY  Key Job; Option IncludeMaterialAllocations,
    //                                       IncludeMaterialTransactions,
    //                                       IncludeOperationAllocations,
    //                                       IncludeOperationTransactions, IncludeCustomForms,
    //                                       IncludeMaterialsCustomForm
    //   SOQuery(SO)                        SORQRY  Key SalesOrder; Option IncludeCustomForms
    //   LPQuery(Key[, Action[, KeyType]])  EDILPQ  Key <KeyType> (Plate by default; SalesOrder,
    //                                       User1, StockCode); Option Action (Summary by
    //                                       default), and when set Job, PurchaseOrder, Bin,
    //                                       DestinationWarehouse, DestinationBin,
    //                                       DisableLPTopLevelRequired (Y)
    //   ShipmentQuery(Shipment)            EDIQSH  Key Shipment (a shipment, or a pallet mark on
    //                                       one); Option Include<Name> for each IncludeOptions
    //                                       entry (Addresses, Orders, Tares, Packs, Items)
    //   ParseVerifyQuery(ID)               EDIQVR  Key ID
    //   NextBinQuery(Whse, Stock, Qty, Bins) EDIQRB Key Warehouse, StockCode; Option Quantity, one
    //                                       ExcludeBin per bin already suggested
    //   CFFDetails(Type, Keys)             EDIQCF  <CFFQuery><CFFType/> and one tag per key
    //                                       (StockCode, Version, Release, Route, Operation)
    //                                       </CFFQuery>: clsDetail's request without a CFFName,
    //                                       so all the form's fields come back
    //   For gcntlQuery only (sent as EDIQRY's XMLIn; EDIQRY's Parameters/Query names the query
    //   and its reply is the HTML page): LotQuery Key LotJob, Option IncludeCustomForms;
    //   SerialQuery Key SerialNumber, StockCode, Option BySerial; BinQuery Key Bin;
    //   DispatchQuery Key DispatchNote; PalletCartonQuery Key PalletCarton; RecommendedBinQuery
    //   Key Warehouse, StockCode; WhereReferenced Key Code, Option Type (FIFOBuckets);
    //   LPStockCodeQuery is LPQuery(StockCode, "List", "StockCode").
    //   EDIQSH and EDIQVR are named here: the code names no object for these two.
    //
    // Replies. Header tags are the leaf elements straight under the reply's header node and
    // carry the name of the member they fill: Warehouse, Bin, Lot, Serial, StockCode, Quantity,
    // Job, Operation, SalesOrder, PurchaseOrder, Customer, CustomerName, Container, ParentPlate,
    // Status, Status2, QtyToMake, QtyManufactured, QtyToMakeFactor, JobUOM, Confirmed, Route,
    // Version, Release, Priority, Weight, Length, Width, Height, User1-User5, Shipment,
    // WarehouseRequired, ErrorMessage; every leaf header tag also goes into HeaderInfo. Custom
    // form fields, under a header, a line or a material, are in gclsCFF's shape:
    //   <CustomFormFields><CustomFormField><CFFName/><Info/></CustomFormField>...</CustomFormFields>
    // A refused request may answer <ErrorDescription>text</ErrorDescription> anywhere.
    //   INVQRY  <InvQuery> header (StockCode, ConvFactMuM, CustomFormFields), then per warehouse
    //           <WarehouseItem><Warehouse/><QtyOnHand/><Current/>(unit cost)
    //           <BinItem><Bin/><QtyOnHand/></BinItem>...</WarehouseItem> (StockInWhse,
    //           gmdlBins.VerifyBinQty and clsFrmStockChange read these).
    //   PORQRY  read by its callers: <PurchaseOrderLine><Merchandise><Line/><MStockCode/>
    //           <MStockDes/><MWarehouse/><MOutstandingQty/><MOrderUom/><MStockingUom/><MJob/>
    //           <MSubcontractOp/><ReceiptIntoFlag/>(I: into inspection)<MPrice/><MGlCode/>
    //           <SalesOrder><SalesOrder/><SalesOrderLine/></SalesOrder></Merchandise>
    //           </PurchaseOrderLine>..., Merchandise being the line's first child.
    //   WIPQRY  <WipQuery> header: StockCode, Warehouse, Status (Y: job complete), Status2 (job
    //           state, e.g. Unconfirmed, Complete), Confirmed (Y/N), QtyToMake, QtyManufactured,
    //           QtyToMakeFactor (1 when absent), JobUOM, Route, Version, Release, Priority,
    //           CustomFormFields; per material <MaterialAlloc><Line/><StockCode/><Warehouse/>
    //           <Uom/><TotalQtyReqd/><QtyIssued/><StockingTotalQtyReqd/><StockingQtyIssued/>
    //           <HierarchyJob1/>...<HierarchyJob5/><CustomFormFields/></MaterialAlloc>; per
    //           operation <LaborAlloc><Operation/><WorkCenter/><RateIndicator/><UnitRunTime/>
    //           <StartupTime/><SetupTime/><ShutdownTime/><QtyCompleted/><QtyScrapped/>
    //           <Completed/>(Y/N)</LaborAlloc>. Operations is the highest operation;
    //           ComponentEqParent marks the first material line that is the job's own stock code.
    //   SORQRY  <SorQuery> header: SalesOrder, Customer, CustomerName, PurchaseOrder (the
    //           customer's), Status (1-9, S...), CustomFormFields; per line <SalesOrderLine>
    //           <Line/><InitLine/><StockCode/><Warehouse/><Bin/><Quantity/><Backorder/>
    //           <QuantityInStockingUOM/><ToShipInStockingUOM/><CustomFormFields/></SalesOrderLine>.
    //   EDILPQ  lookups (Summary, Plate, List, Validate): <LicensePlateQuery><LicensePlate>
    //           header: Plate, Warehouse, Bin, Job, Operation, SalesOrder, PurchaseOrder,
    //           Container, ParentPlate, Status (A active, H hold, J issued to job, E en route,
    //           O transferred out, I inactive), Status2 (set while a stock take is in process),
    //           Weight, Length, Width, Height, User1-User5, WarehouseRequired (Y/N), ErrorMessage
    //           (why the plate may not be used); per stock line <Item><StockCode/><Warehouse/>
    //           <Bin/><Lot/><Serial/><Quantity/></Item>; per plate on it <Item><Plate/><Weight/>
    //           </Item>. StockCode, Lot and Serial are taken from the first stock line, Quantity
    //           is the lines' total, SingleStock is set when all lines have one stock code. A key
    //           that matches no plate is a server error (SOAP fault or <exception>), as
    //           clsFrmLPAcceptance.CheckPlate expects.
    //           The other actions (BinTransfer, WhseTransfer, WhseTransferIn, WhseTransferOut,
    //           JobIssue, NegativeJobIssue, NegativeAdjustment, POReceipt, WIPAccept, StockTake,
    //           ReverseStockTake, StockTakeAdd) answer the XMLIn for the posting the caller
    //           passes it on to (Post.PerformBinTransfer, PerformWhseTransfer, PerformJobIssue,
    //           PerformINVTMA, PerformPOReceipt, PerformWIPAccept, PerformStockTake: carrying
    //           the plate's warehouse in WarehouseCode, PerformSelectStockTake) or an
    //           ErrorDescription.
    //   EDIQSH  <ShipmentQuery> header: Shipment, Status (shown to the user), Status2 (I open,
    //           T waiting, K loaded), BillOfLading, PRONUmber, Trailer, Appointment, SCAC,
    //           LoadNumber, SealNumber, UserDefined1, UserDefined2; per pallet
    //           <Tare><Mark/></Tare> (ShipmentMarks).
    //   EDIQVR  <VerifyQuery><Status/>(Saved until verified)<Item><StockCode/><Quantity/></Item>
    //           ...</VerifyQuery>; an ID not in the verify tables answers an ErrorDescription.
    //   EDIQRB  <RecommendedBin><Bin/>...</RecommendedBin> (read by its callers).
    //   EDIQCF  <CFFQueryResult><CustomFormFields/></CFFQueryResult> (CFFInfo).
    public class AskQueryClass
    {
        /// <summary>
        /// A stock line of a plate or a line of a sales order; Count is its index in LineDetails,
        /// which the CFF readers take.
        /// </summary>
        public class LineDetail
        {
            public int Count;
            public int Line;
            public string InitLine = string.Empty;
            public string StockCode = string.Empty;
            public string Warehouse = string.Empty;
            public string Bin = string.Empty;
            public string Lot = string.Empty;
            public string Serial = string.Empty;
            public decimal Quantity;
            public decimal Backorder;
            public decimal QuantityInStockingUOM;
            public decimal ToShipInStockingUOM;
            public Dictionary<string, string> CFFInfo = new Dictionary<string, string>();
        }

        /// <summary>
        /// A plate held on the queried plate; Found is for the caller's own matching.
        /// </summary>
        public struct PlateDetail
        {
            public string Plate;
            public bool Found;
        }

        public class LaborDetail
        {
            public bool Completed;
            public string WorkCenter = string.Empty;
            public string RateIndicator = string.Empty;
            public decimal UnitRunTime;
            public decimal StartupTime;
            public decimal SetupTime;
            public decimal ShutdownTime;
            public decimal QtyCompleted;
            public decimal QtyScrapped;
        }

        public class MaterialDetail
        {
            public Dictionary<string, string> CFFinfo = new Dictionary<string, string>();
        }

        // Request settings
        public string XSL = string.Empty;
        public bool IncludeBins;
        public bool IncludeLots;
        public bool IncludeCustomForms;
        public bool IncludeSalesOrders;
        public bool IncludeMaterialAllocations;
        public bool IncludeMaterialTransactions;
        public bool IncludeOperationAllocations;
        public bool IncludeOperationTransactions;
        public bool IncludeMaterialsCustomForm;
        public bool DisableLPTopLevelRequired;
        public Dictionary<string, string> IncludeOptions = new Dictionary<string, string>();
        public string DestinationWarehouse = string.Empty;
        public string DestinationBin = string.Empty;

        // Results
        public string ParseError = string.Empty;
        public string ErrorMessage = string.Empty;
        public string Warehouse = string.Empty;
        public string Bin = string.Empty;
        public string Lot = string.Empty;
        public string Serial = string.Empty;
        public string StockCode = string.Empty;
        public decimal Quantity;
        public string Job = string.Empty;
        public int Operation;
        public string SalesOrder = string.Empty;
        public string PurchaseOrder = string.Empty;
        public string Customer = string.Empty;
        public string CustomerName = string.Empty;
        public string Container = string.Empty;
        public string ParentPlate = string.Empty;
        public string Shipment = string.Empty;
        public string Status = string.Empty;
        public string Status2 = string.Empty;
        public decimal QtyToMake;
        public decimal QtyManufactured;
        public decimal QtyToMakeFactor = 1;
        public string JobUOM = string.Empty;
        public bool Confirmed;
        public string Route = string.Empty;
        public string Version = string.Empty;
        public string Release = string.Empty;
        public int Priority;
        public int Operations;
        public decimal Weight;
        public decimal Length;
        public decimal Width;
        public decimal Height;
        public string User1 = string.Empty;
        public string User2 = string.Empty;
        public string User3 = string.Empty;
        public string User4 = string.Empty;
        public string User5 = string.Empty;
        public bool WarehouseRequired;
        public bool SingleStock;
        public bool ComponentEqParent;
        public int ComponentEqParentSeqNum;
        public List<LineDetail> LineDetails = new List<LineDetail>();
        public List<PlateDetail> PlateDetails = new List<PlateDetail>();
        public List<string> ShipmentMarks = new List<string>();
        public Dictionary<string, string> HeaderInfo = new Dictionary<string, string>();
        public Dictionary<string, string> CFFInfo = new Dictionary<string, string>();
        public Dictionary<int, LaborDetail> LaborAlloc = new Dictionary<int, LaborDetail>();
        public Dictionary<int, MaterialDetail> MaterialAlloc = new Dictionary<int, MaterialDetail>();

        #region Requests
        private static string YN(bool Value)
        {
            return Value ? "Y" : "N";
        }

        private static gclsXML StartQuery()
        {
            gclsXML XML = new gclsXML("Query");
            XML.AddLevel("Key");
            return XML;
        }

        /// <summary>
        /// Ends the Key level and opens Option, which Close ends.
        /// </summary>
        private void StartOption(gclsXML XML)
        {
            XML.EndLevel();
            XML.AddLevel("Option");
            XML.AddTagIfNotBlank("XslStylesheet", XSL);
        }

        public gclsXML STKQuery(string StockCode)
        {
            return STKQuery(StockCode, string.Empty);
        }

        public gclsXML STKQuery(string StockCode, string Warehouse)
        {
            gclsXML XML = StartQuery();
            XML.AddTag("StockCode", StockCode);
            StartOption(XML);
            XML.AddTagIfNotBlank("Warehouse", Warehouse);
            XML.AddTag("IncludeBins", YN(IncludeBins));
            XML.AddTag("IncludeLots", YN(IncludeLots));
            XML.AddTag("IncludeCustomForms", YN(IncludeCustomForms));
            XML.Close();
            return XML;
        }

        public gclsXML POQuery(string PO)
        {
            gclsXML XML = StartQuery();
            XML.AddTag("PurchaseOrder", PO);
            StartOption(XML);
            XML.AddTag("IncludeSalesOrders", YN(IncludeSalesOrders));
            XML.AddTag("IncludeCustomForms", YN(IncludeCustomForms));
            XML.Close();
            return XML;
        }

        public gclsXML JobQuery(string Job)
        {
            gclsXML XML = StartQuery();
            XML.AddTag("Job", Job);
            StartOption(XML);
            XML.AddTag("IncludeMaterialAllocations", YN(IncludeMaterialAllocations));
            XML.AddTag("IncludeMaterialTransactions", YN(IncludeMaterialTransactions));
            XML.AddTag("IncludeOperationAllocations", YN(IncludeOperationAllocations));
            XML.AddTag("IncludeOperationTransactions", YN(IncludeOperationTransactions));
            XML.AddTag("IncludeCustomForms", YN(IncludeCustomForms));
            XML.AddTag("IncludeMaterialsCustomForm", YN(IncludeMaterialsCustomForm));
            XML.Close();
            return XML;
        }

        public gclsXML SOQuery(string SO)
        {
            gclsXML XML = StartQuery();
            XML.AddTag("SalesOrder", SO);
            StartOption(XML);
            XML.AddTag("IncludeCustomForms", YN(IncludeCustomForms));
            XML.Close();
            return XML;
        }

        public gclsXML LPQuery(string Plate)
        {
            return LPQuery(Plate, "Summary", "Plate");
        }

        public gclsXML LPQuery(string Plate, string Action)
        {
            return LPQuery(Plate, Action, "Plate");
        }

        /// <summary>
        /// KeyType names the field the key is matched on (Plate, SalesOrder, User1...). The
        /// transaction fields the screen set beforehand go with the request.
        /// </summary>
        public gclsXML LPQuery(string Key, string Action, string KeyType)
        {
            gclsXML XML = StartQuery();
            XML.AddTag(KeyType, Key);
            StartOption(XML);
            XML.AddTag("Action", Action);
            XML.AddTagIfNotBlank("Job", Job);
            XML.AddTagIfNotBlank("PurchaseOrder", PurchaseOrder);
            XML.AddTagIfNotBlank("Bin", Bin);
            XML.AddTagIfNotBlank("DestinationWarehouse", DestinationWarehouse);
            XML.AddTagIfNotBlank("DestinationBin", DestinationBin);
            if (DisableLPTopLevelRequired)
                XML.AddTag("DisableLPTopLevelRequired", "Y");
            XML.Close();
            return XML;
        }

        public gclsXML LPStockCodeQuery(string StockCode)
        {
            return LPQuery(StockCode, "List", "StockCode");
        }

        /// <summary>
        /// The screens add their IncludeOptions before each query, so they are used once and then
        /// emptied.
        /// </summary>
        public gclsXML ShipmentQuery(string Shipment)
        {
            gclsXML XML = StartQuery();
            XML.AddTag("Shipment", Shipment);
            StartOption(XML);
            foreach (KeyValuePair<string, string> Option in IncludeOptions)
                XML.AddTag("Include" + Option.Key, Option.Value);
            IncludeOptions.Clear();
            XML.Close();
            return XML;
        }

        public gclsXML LotQuery(string Lot)
        {
            gclsXML XML = StartQuery();
            XML.AddTag("LotJob", Lot);
            StartOption(XML);
            XML.AddTag("IncludeCustomForms", YN(IncludeCustomForms));
            XML.Close();
            return XML;
        }

        /// <summary>
        /// BySerial tells whether the serial or the stock code is the one given.
        /// </summary>
        public gclsXML SerialQuery(string Serial, string StockCode, bool BySerial)
        {
            gclsXML XML = StartQuery();
            XML.AddTag("SerialNumber", Serial);
            XML.AddTag("StockCode", StockCode);
            StartOption(XML);
            XML.AddTag("BySerial", YN(BySerial));
            XML.Close();
            return XML;
        }

        public gclsXML BinQuery(string Bin)
        {
            gclsXML XML = StartQuery();
            XML.AddTag("Bin", Bin);
            StartOption(XML);
            XML.Close();
            return XML;
        }

        public gclsXML DispatchQuery(string Dispatch)
        {
            gclsXML XML = StartQuery();
            XML.AddTag("DispatchNote", Dispatch);
            StartOption(XML);
            XML.Close();
            return XML;
        }

        public gclsXML PalletCartonQuery(string PalletCarton)
        {
            gclsXML XML = StartQuery();
            XML.AddTag("PalletCarton", PalletCarton);
            StartOption(XML);
            XML.Close();
            return XML;
        }

        public gclsXML RecommendedBinQuery(string Warehouse, string StockCode)
        {
            gclsXML XML = StartQuery();
            XML.AddTag("Warehouse", Warehouse);
            XML.AddTag("StockCode", StockCode);
            StartOption(XML);
            XML.Close();
            return XML;
        }

        /// <summary>
        /// Bins lists the bins already suggested, so the server answers another one.
        /// </summary>
        public gclsXML NextBinQuery(string Warehouse, string StockCode, int Quantity, List<string> Bins)
        {
            gclsXML XML = StartQuery();
            XML.AddTag("Warehouse", Warehouse);
            XML.AddTag("StockCode", StockCode);
            StartOption(XML);
            XML.AddTag("Quantity", Quantity);
            foreach (string ExcludeBin in Bins)
                XML.AddTag("ExcludeBin", ExcludeBin);
            XML.Close();
            return XML;
        }

        public gclsXML WhereReferenced(string Code, string Type)
        {
            gclsXML XML = StartQuery();
            XML.AddTag("Code", Code);
            StartOption(XML);
            XML.AddTag("Type", Type);
            XML.Close();
            return XML;
        }
        #endregion

        #region Replies
        private static decimal ToDecimal(string Value)
        {
            if (GlobalInfo.TryParseDecimal(Value))
                return Convert.ToDecimal(Value);
            return decimal.Zero;
        }

        private void ClearResults()
        {
            ParseError = string.Empty;
            ErrorMessage = string.Empty;
            Warehouse = string.Empty;
            Bin = string.Empty;
            Lot = string.Empty;
            Serial = string.Empty;
            StockCode = string.Empty;
            Quantity = decimal.Zero;
            Job = string.Empty;
            Operation = 0;
            SalesOrder = string.Empty;
            PurchaseOrder = string.Empty;
            Customer = string.Empty;
            CustomerName = string.Empty;
            Container = string.Empty;
            ParentPlate = string.Empty;
            Shipment = string.Empty;
            Status = string.Empty;
            Status2 = string.Empty;
            QtyToMake = decimal.Zero;
            QtyManufactured = decimal.Zero;
            QtyToMakeFactor = 1;
            JobUOM = string.Empty;
            Confirmed = false;
            Route = string.Empty;
            Version = string.Empty;
            Release = string.Empty;
            Priority = 0;
            Operations = 0;
            Weight = decimal.Zero;
            Length = decimal.Zero;
            Width = decimal.Zero;
            Height = decimal.Zero;
            User1 = string.Empty;
            User2 = string.Empty;
            User3 = string.Empty;
            User4 = string.Empty;
            User5 = string.Empty;
            WarehouseRequired = false;
            SingleStock = false;
            ComponentEqParent = false;
            ComponentEqParentSeqNum = 0;
            LineDetails.Clear();
            PlateDetails.Clear();
            ShipmentMarks.Clear();
            HeaderInfo.Clear();
            CFFInfo.Clear();
            LaborAlloc.Clear();
            MaterialAlloc.Clear();
        }

        /// <summary>
        /// Sends the request and returns the reply's RootName (and LevelName, when given) level,
        /// with the reply left in ParseXML; null on failure, with ParseError saying why.
        /// </summary>
        private XmlNode Ask(string BO, gclsXML Request, string RootName, string LevelName)
        {
            ParseError = "Invalid Information";
            string Reply = GlobalInfo.SYSPRO.Query(BO, Request.XMLString);
            if (string.IsNullOrEmpty(Reply))
            {
                if (GlobalInfo.SYSPRO.ErrorExists)
                    ParseError = GlobalInfo.SYSPRO.ErrorString;
                return null;
            }
            if (!ParseXML.Load(Reply))
            {
                ParseError = ParseXML.ErrorMessage;
                return null;
            }
            XmlNodeList Errors = ParseXML.xmlDoc.GetElementsByTagName("ErrorDescription");
            if (Errors.Count > 0)
            {
                ParseError = Errors.Item(0).InnerText;
                return null;
            }
            if (!ParseXML.FindLevel(RootName, LevelName))
                return null;
            ParseError = string.Empty;
            return ParseXML.CurrentLevel;
        }

        private static void ReadCFF(XmlNode Fields, Dictionary<string, string> Into)
        {
            foreach (XmlNode Field in Fields.ChildNodes)
                if (Field.Name == "CustomFormField" && Field["CFFName"] != null)
                    Into[Field["CFFName"].InnerText] = (Field["Info"] == null) ? string.Empty : Field["Info"].InnerText;
        }

        /// <summary>
        /// Reads the leaf tags straight under Level into the members of the same name and into
        /// HeaderInfo, and its custom form fields into CFFInfo.
        /// </summary>
        private void ReadHeader(XmlNode Level)
        {
            foreach (XmlNode Node in Level.ChildNodes)
            {
                if (Node.Name == "CustomFormFields")
                    ReadCFF(Node, CFFInfo);
                if (!(Node is XmlElement) || Node.SelectSingleNode("*") != null)
                    continue;
                string Value = Node.InnerText;
                HeaderInfo[Node.Name] = Value;
                switch (Node.Name)
                {
                    case "Warehouse": Warehouse = Value; break;
                    case "Bin": Bin = Value; break;
                    case "Lot": Lot = Value; break;
                    case "Serial": Serial = Value; break;
                    case "StockCode": StockCode = Value; break;
                    case "Quantity": Quantity = ToDecimal(Value); break;
                    case "Job": Job = Value; break;
                    case "Operation": Operation = (int)ToDecimal(Value); break;
                    case "SalesOrder": SalesOrder = Value; break;
                    case "PurchaseOrder": PurchaseOrder = Value; break;
                    case "Customer": Customer = Value; break;
                    case "CustomerName": CustomerName = Value; break;
                    case "Container": Container = Value; break;
                    case "ParentPlate": ParentPlate = Value; break;
                    case "Shipment": Shipment = Value; break;
                    case "Status": Status = Value; break;
                    case "Status2": Status2 = Value; break;
                    case "QtyToMake": QtyToMake = ToDecimal(Value); break;
                    case "QtyManufactured": QtyManufactured = ToDecimal(Value); break;
                    case "QtyToMakeFactor": QtyToMakeFactor = ToDecimal(Value); break;
                    case "JobUOM": JobUOM = Value; break;
                    case "Confirmed": Confirmed = (Value == "Y"); break;
                    case "Route": Route = Value; break;
                    case "Version": Version = Value; break;
                    case "Release": Release = Value; break;
                    case "Priority": Priority = (int)ToDecimal(Value); break;
                    case "Weight": Weight = ToDecimal(Value); break;
                    case "Length": Length = ToDecimal(Value); break;
                    case "Width": Width = ToDecimal(Value); break;
                    case "Height": Height = ToDecimal(Value); break;
                    case "User1": User1 = Value; break;
                    case "User2": User2 = Value; break;
                    case "User3": User3 = Value; break;
                    case "User4": User4 = Value; break;
                    case "User5": User5 = Value; break;
                    case "WarehouseRequired": WarehouseRequired = (Value == "Y"); break;
                    case "ErrorMessage": ErrorMessage = Value; break;
                }
            }
        }

        private void ReadLine(XmlNode Node)
        {
            LineDetail Detail = new LineDetail();
            Detail.Count = LineDetails.Count;
            foreach (XmlNode Child in Node.ChildNodes)
            {
                switch (Child.Name)
                {
                    case "Line": Detail.Line = (int)ToDecimal(Child.InnerText); break;
                    case "InitLine": Detail.InitLine = Child.InnerText; break;
                    case "StockCode": Detail.StockCode = Child.InnerText; break;
                    case "Warehouse": Detail.Warehouse = Child.InnerText; break;
                    case "Bin": Detail.Bin = Child.InnerText; break;
                    case "Lot": Detail.Lot = Child.InnerText; break;
                    case "Serial": Detail.Serial = Child.InnerText; break;
                    case "Quantity": Detail.Quantity = ToDecimal(Child.InnerText); break;
                    case "Backorder": Detail.Backorder = ToDecimal(Child.InnerText); break;
                    case "QuantityInStockingUOM": Detail.QuantityInStockingUOM = ToDecimal(Child.InnerText); break;
                    case "ToShipInStockingUOM": Detail.ToShipInStockingUOM = ToDecimal(Child.InnerText); break;
                    case "CustomFormFields": ReadCFF(Child, Detail.CFFInfo); break;
                }
            }
            LineDetails.Add(Detail);
        }

        /// <summary>
        /// Looks the plate up (Action Summary unless given) and fills the plate's details.
        /// </summary>
        public bool ParseLPQuery(string Plate)
        {
            return ParseLPQuery(Plate, "Summary");
        }

        public bool ParseLPQuery(string Plate, string Action)
        {
            ClearResults();
            XmlNode Level = Ask("EDILPQ", LPQuery(Plate, Action), "LicensePlateQuery", "LicensePlate");
            if (Level == null)
                return false;
            ReadHeader(Level);
            foreach (XmlNode Node in Level.ChildNodes)
            {
                if (Node.Name != "Item")
                    continue;
                if (Node["Plate"] != null)
                {
                    PlateDetail Detail = new PlateDetail();
                    Detail.Plate = Node["Plate"].InnerText;
                    PlateDetails.Add(Detail);
                }
                else
                    ReadLine(Node);
            }
            if (LineDetails.Count > 0)
            {
                StockCode = LineDetails[0].StockCode;
                Lot = LineDetails[0].Lot;
                Serial = LineDetails[0].Serial;
                Quantity = decimal.Zero;
                SingleStock = true;
                foreach (LineDetail Detail in LineDetails)
                {
                    Quantity += Detail.Quantity;
                    if (Detail.StockCode != StockCode)
                        SingleStock = false;
                }
            }
            return true;
        }

        public bool ParseStkQuery(string StockCode)
        {
            ClearResults();
            XmlNode Level = Ask("INVQRY", STKQuery(StockCode), "InvQuery", string.Empty);
            if (Level == null)
                return false;
            ReadHeader(Level);
            return true;
        }

        /// <summary>
        /// The stock code's custom form fields, into CFFInfo.
        /// </summary>
        public bool StockCFFInfo(string StockCode)
        {
            IncludeCustomForms = true;
            return ParseStkQuery(StockCode);
        }

        /// <summary>
        /// The quantity on hand of the stock code in the warehouse; zero when the query fails or
        /// the warehouse is not in the reply.
        /// </summary>
        public decimal StockInWhse(string StockCode, string Warehouse)
        {
            ClearResults();
            XmlNode Level = Ask("INVQRY", STKQuery(StockCode, Warehouse), "InvQuery", string.Empty);
            if (Level == null)
                return decimal.Zero;
            ReadHeader(Level);
            foreach (XmlNode Node in Level.ChildNodes)
            {
                if (Node.Name == "WarehouseItem" && Node["Warehouse"] != null && Node["Warehouse"].InnerText == Warehouse && Node["QtyOnHand"] != null)
                {
                    this.Warehouse = Warehouse;
                    Quantity = ToDecimal(Node["QtyOnHand"].InnerText);
                }
            }
            return Quantity;
        }

        public bool ParseJobQuery(string Job)
        {
            ClearResults();
            XmlNode Level = Ask("WIPQRY", JobQuery(Job), "WipQuery", string.Empty);
            if (Level == null)
                return false;
            ReadHeader(Level);
            foreach (XmlNode Node in Level.ChildNodes)
            {
                if (Node.Name == "MaterialAlloc")
                {
                    MaterialDetail Material = new MaterialDetail();
                    int Line = (Node["Line"] == null) ? 0 : (int)ToDecimal(Node["Line"].InnerText);
                    if (Node["CustomFormFields"] != null)
                        ReadCFF(Node["CustomFormFields"], Material.CFFinfo);
                    MaterialAlloc[Line] = Material;
                    if (!ComponentEqParent && Node["StockCode"] != null && Node["StockCode"].InnerText == StockCode)
                    {
                        ComponentEqParent = true;
                        ComponentEqParentSeqNum = Line;
                    }
                }
                else if (Node.Name == "LaborAlloc")
                {
                    LaborDetail Labor = new LaborDetail();
                    int Op = 0;
                    foreach (XmlNode Child in Node.ChildNodes)
                    {
                        switch (Child.Name)
                        {
                            case "Operation": Op = (int)ToDecimal(Child.InnerText); break;
                            case "WorkCenter": Labor.WorkCenter = Child.InnerText; break;
                            case "RateIndicator": Labor.RateIndicator = Child.InnerText; break;
                            case "UnitRunTime": Labor.UnitRunTime = ToDecimal(Child.InnerText); break;
                            case "StartupTime": Labor.StartupTime = ToDecimal(Child.InnerText); break;
                            case "SetupTime": Labor.SetupTime = ToDecimal(Child.InnerText); break;
                            case "ShutdownTime": Labor.ShutdownTime = ToDecimal(Child.InnerText); break;
                            case "QtyCompleted": Labor.QtyCompleted = ToDecimal(Child.InnerText); break;
                            case "QtyScrapped": Labor.QtyScrapped = ToDecimal(Child.InnerText); break;
                            case "Completed": Labor.Completed = (Child.InnerText == "Y"); break;
                        }
                    }
                    LaborAlloc[Op] = Labor;
                    if (Op > Operations)
                        Operations = Op;
                }
            }
            return true;
        }

        public bool ParseSOQuery(string SO)
        {
            ClearResults();
            XmlNode Level = Ask("SORQRY", SOQuery(SO), "SorQuery", string.Empty);
            if (Level == null)
                return false;
            ReadHeader(Level);
            foreach (XmlNode Node in Level.ChildNodes)
                if (Node.Name == "SalesOrderLine")
                    ReadLine(Node);
            return true;
        }

        public bool ParseShipQuery(string Shipment)
        {
            ClearResults();
            XmlNode Level = Ask("EDIQSH", ShipmentQuery(Shipment), "ShipmentQuery", string.Empty);
            if (Level == null)
                return false;
            ReadHeader(Level);
            foreach (XmlNode Node in Level.ChildNodes)
                if (Node.Name == "Tare" && Node["Mark"] != null)
                    ShipmentMarks.Add(Node["Mark"].InnerText);
            return true;
        }

        /// <summary>
        /// True when the ID is in the verify tables; Status is then "Saved" until it has been
        /// verified, and the reply's items stay in ParseXML.xmlDoc for Verify to load.
        /// </summary>
        public bool ParseVerifyQuery(string ID)
        {
            ClearResults();
            gclsXML XML = StartQuery();
            XML.AddTag("ID", ID);
            StartOption(XML);
            XML.Close();
            XmlNode Level = Ask("EDIQVR", XML, "VerifyQuery", string.Empty);
            if (Level == null)
                return false;
            ReadHeader(Level);
            return true;
        }

        /// <summary>
        /// Every field of the FormType custom form of the record that Keys name, into CFFInfo.
        /// </summary>
        public bool CFFDetails(string FormType, Dictionary<string, string> Keys)
        {
            ClearResults();
            gclsXML XML = new gclsXML("CFFQuery");
            XML.AddTag("CFFType", FormType);
            foreach (KeyValuePair<string, string> Key in Keys)
                XML.AddTag(Key.Key, Key.Value);
            XML.Close();
            XmlNode Level = Ask("EDIQCF", XML, "CFFQueryResult", string.Empty);
            if (Level == null)
                return false;
            ReadHeader(Level);
            return true;
        }
        #endregion

        #region Custom form fields
        public string CFFString(string Key)
        {
            return CFFString(Key, -1);
        }

        /// <summary>
        /// Index -1 reads the header's fields, otherwise those of LineDetails[Index]; a field not
        /// in the reply reads as empty.
        /// </summary>
        public string CFFString(string Key, int Index)
        {
            Dictionary<string, string> Fields = (Index < 0) ? CFFInfo : LineDetails[Index].CFFInfo;
            string Value;
            if (Fields.TryGetValue(Key, out Value))
                return Value;
            return string.Empty;
        }

        public int CFFInteger(string Key)
        {
            return CFFInteger(Key, -1);
        }

        public int CFFInteger(string Key, int Index)
        {
            return (int)ToDecimal(CFFString(Key, Index));
        }

        public decimal CFFDecimal(string Key)
        {
            return ToDecimal(CFFString(Key));
        }
        #endregion
    }
}
