// Stand-in for the ERP server, for runs and tests on this machine (not part of the program): the
// business objects. Each one is a handler registered below under its name, with the methods it
// answers; it computes its reply from the request and the data. The handlers are spread over the
// BusinessObjects.*.cs files by subject. An unknown business object, a method it does not answer,
// or a request that is not XML is an ERP error.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ErpStandIn
{
    internal enum Method
    {
        Query,
        Post,
        Build,
        Update,
        Add
    }

    internal class Request
    {
        public Session Session;
        public Method Method;
        public string BusinessObject;
        /// <summary>
        /// The request document: XMLIn for a query, XMLParameters for the other methods.
        /// </summary>
        public XElement Xml;
        /// <summary>
        /// The XMLIn of a post, update or add, as it was sent (EDISXF sends a piece of a file).
        /// </summary>
        public string XmlIn;

        /// <summary>
        /// XMLIn of a post, update or add read as XML.
        /// </summary>
        public XElement XmlInDocument
        {
            get { return ErpData.ParseRequest(XmlIn, "XMLIn"); }
        }
    }

    internal partial class BusinessObjects
    {
        private readonly ErpData Data;
        private readonly Dictionary<string, Func<Request, XElement>> Handlers = new Dictionary<string, Func<Request, XElement>>();
        private readonly Dictionary<string, Method[]> Methods = new Dictionary<string, Method[]>();

        public BusinessObjects(ErpData Data)
        {
            this.Data = Data;

            // Settings and checks
            Register("EDIGRC", RegistrationCheck, Method.Query);
            Register("EDISCE", EmployeeCheck, Method.Query);
            Register("EDISCP", HandheldParameters, Method.Query);
            Register("EDIBOT", Tracking, Method.Query, Method.Post);

            // Lists the program keeps on the device
            Register("EDISCC", ScanCodeList, Method.Query);
            Register("EDIQSL", StockCodeList, Method.Query);
            Register("EDIQBL", BinList, Method.Query);
            Register("EDIQWL", WarehouseList, Method.Query);
            Register("EDIQWT", WarehouseTransferList, Method.Query);

            // Documents of the batch programs
            Register("EDITCO", TakeCheck, Method.Query);
            Register("EDITCX", TakeCreate, Method.Post);
            Register("EDISCO", ShipmentCheck, Method.Query);
            Register("EDISCX", ShipmentCreate, Method.Post);
            Register("EDIRCO", ReceiverCheck, Method.Query);
            Register("EDIRCX", ReceiverCreate, Method.Post);
            Register("EDIGCO", JobCheck, Method.Query);
            Register("EDIGCX", DocumentCreate, Method.Post);
            Register("EDILSX", LCTCreate, Method.Post);
            Register("EDIGCS", StoreFile, Method.Post);
            Register("EDIGCU", UpdateStatus, Method.Post);
            Register("EDIGCM", PostDocument, Method.Post);
            Register("EDIGCR", SavedFileCheck, Method.Query);
            Register("EDIGCE", ExportedFileCheck, Method.Query);
            Register("EDIGCP", PrintDocument, Method.Post);
            Register("EDIGCQ", DocumentStatus, Method.Post);
            Register("EDIGSC", SerialCreate, Method.Post);
            Register("EDISPP", SplitPickPost, Method.Post);
            Register("EDISPQ", SplitPickQuery, Method.Query);

            // Labels and verification
            Register("EDISCK", LabelSave, Method.Post);
            Register("EDISCL", LabelPrint, Method.Post);
            Register("EDIGCV", Verification, Method.Post);

            // The file area
            Register("EDISXF", ReceiveFile, Method.Post);
            Register("EDIGXF", RetrieveFile, Method.Query);
            Register("EDIAXF", ArchiveFile, Method.Post);

            // Queries
            Register("INVQRY", InventoryQuery, Method.Query);
            Register("PORQRY", PurchaseOrderQuery, Method.Query);
            Register("WIPQRY", JobQuery, Method.Query);
            Register("EDIQRB", RecommendedBin, Method.Query);
            Register("EDIQCF", CustomFormQuery, Method.Query);
            Register("EDILPQ", LicensePlateQuery, Method.Query);
            Register("EDIQSV", QuantityVerify, Method.Query);
            Register("INVQSE", SerialQuery, Method.Query);
            Register("EDIQSW", DefaultBins, Method.Query);
            Register("COMFND", TableFind, Method.Query);
            Register("BOMQRY", BomQuery, Method.Query);
            Register("EDIQRY", QueryPage, Method.Post);
            Register("EDITSF", TransformPage, Method.Post);
            Register("SORQRY", SalesOrderQuery, Method.Query);
            Register("EDIQLS", LotSerialQuery, Method.Query);
            Register("EDIQSH", ShipmentQuery, Method.Query);
            Register("EDIQVR", VerifyQuery, Method.Query);
            Register("INVQGT", GitQuery, Method.Query);
            Register("EDIQBK", BucketQuery, Method.Query);
            Register("COMQMM", MultimediaQuery, Method.Query);
            Register("COMFCH", FetchColumn, Method.Query);

            // Direct posts of the Post module: inventory and stock take
            Register("INVTMB", BinTransfer, Method.Post);
            Register("EDITBT", BinTransfer, Method.Post);
            Register("INVTMT", WarehouseTransfer, Method.Post);
            Register("INVTMO", WarehouseTransfer, Method.Post);
            Register("INVTMI", WarehouseTransfer, Method.Post);
            Register("INVTMA", Adjustment, Method.Post);
            Register("INVTME", Expense, Method.Post);
            Register("INVTMR", Receipt, Method.Post);
            Register("INVTSR", SerialLocation, Method.Post);
            Register("EDIGSP", SerialPost, Method.Post);
            Register("EDITST", StockTakeCount, Method.Post);
            Register("EDITSK", StockTakeAdd, Method.Post);
            Register("EDITCC", CycleCount, Method.Post);
            Register("EDITSA", SOAllocation, Method.Post);
            Register("INVSST", StockCodeSetup, Method.Update);

            // Jobs and purchasing
            Register("WIPTMI", MaterialIssue, Method.Build, Method.Post);
            Register("WIPTLP", LabourIssue, Method.Build, Method.Post);
            Register("WIPTJR", JobReceipt, Method.Post);
            Register("EDITJR", JobReceipt, Method.Post);
            Register("EDITJA", JobAllocation, Method.Post);
            Register("EDITJV", JobReservation, Method.Post);
            Register("EDITJC", JobCreate, Method.Post);
            Register("EDITJX", JobClose, Method.Post);
            Register("EDITBF", BackFlush, Method.Post);
            Register("EDITWA", WIPAccept, Method.Post);
            Register("PORTOR", POReceipt, Method.Post);
            Register("EDITRQ", RequisitionLine, Method.Post);

            // License plates
            Register("EDILPM", PlateMaster, Method.Post);
            Register("EDILPD", PlateDetail, Method.Post);
            Register("EDILPT", PlateTransfer, Method.Post);
            Register("EDICLP", PlatePick, Method.Post);
            Register("EDISLP", PlatePick, Method.Post);

            // Shipments, bins, custom forms
            Register("EDISLB", ShipmentLoad, Method.Post);
            Register("EDISRB", ShipmentRelease, Method.Post);
            Register("EDIGSW", SetDefaultBin, Method.Post);
            Register("EDIGBN", BinLocation, Method.Post);
            Register("EDITCF", WriteCustomForms, Method.Post);
        }

        private void Register(string BusinessObject, Func<Request, XElement> Handler, params Method[] Answers)
        {
            Handlers[BusinessObject] = Handler;
            Methods[BusinessObject] = Answers;
        }

        /// <summary>
        /// Runs a business object; Parameters is the XMLParameters of a post, update or add, or
        /// the XMLIn of a build; XMLIn that of a query, post, update or add.
        /// </summary>
        public string Run(Session Session, Method Method, string BusinessObject, string Parameters, string XMLIn)
        {
            BusinessObject = (BusinessObject ?? string.Empty).Trim().ToUpperInvariant();
            Func<Request, XElement> Handler;
            if (!Handlers.TryGetValue(BusinessObject, out Handler))
                throw new ErpException("Business object '" + BusinessObject + "' is not known");
            if (!Methods[BusinessObject].Contains(Method))
                throw new ErpException("Business object " + BusinessObject + " does not answer " + Method);

            Request Request = new Request
            {
                Session = Session,
                Method = Method,
                BusinessObject = BusinessObject,
                Xml = Method == Method.Query ? ErpData.ParseRequest(XMLIn, "XMLIn") : ErpData.ParseRequest(Parameters, Method == Method.Build ? "XMLIn" : "XMLParameters"),
                XmlIn = XMLIn,
            };
            return Handler(Request).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// EDIBOT: a request wrapped for tracking (clsSysproBase.SetForTracking). The wrapped
        /// business object is run on the wrapped details and its reply returned.
        /// </summary>
        private XElement Tracking(Request R)
        {
            string Object = ErpData.Tag(R.Xml, "Object");
            XElement Details = R.Xml.Element("Details");
            if (Object.Length == 0 || Details == null || !Details.HasElements)
                throw new ErpException("EDIBOT: the tracked object or its details are missing");
            Console.WriteLine("  tracking " + ErpData.Tag(R.Xml, "GUID") + " " + ErpData.Tag(R.Xml, "Handheld") + " " + Object);
            string Inner = Details.Elements().First().ToString(SaveOptions.DisableFormatting);
            return XElement.Parse(R.Method == Method.Query
                ? Run(R.Session, Method.Query, Object, null, Inner)
                : Run(R.Session, R.Method, Object, Inner, R.XmlIn));
        }

        #region Helpers
        private static string YesNo(bool Value)
        {
            return Value ? "Yes" : "No";
        }

        private static bool IsYes(string Value)
        {
            Value = (Value ?? string.Empty).Trim().ToUpperInvariant();
            return Value == "Y" || Value == "YES" || Value == "TRUE";
        }

        private XElement StockCode(string Code)
        {
            return Data.Find("StockCodes", "Code", Code);
        }

        private XElement Warehouse(string Code)
        {
            return Data.Find("Warehouses", "Code", Code);
        }

        /// <summary>
        /// Paging of the list business objects: the rows after StartAfter (a key given in an
        /// earlier reply's LastKey), at most MaxRowsToReturn of them (500 when not sent), then
        /// LastKey and AtEnd.
        /// </summary>
        private static void Page(XElement Reply, IEnumerable<XElement> Rows, Func<XElement, string> Key, Func<XElement, XElement> Row, string StartAfter, string MaxRows)
        {
            int Max = (int)ErpData.ToDecimal(MaxRows);
            if (Max <= 0)
                Max = 500;
            List<XElement> Sorted = Rows.OrderBy(Key, StringComparer.Ordinal).ToList();
            List<XElement> After = Sorted.Where(r => StartAfter.Length == 0 || string.CompareOrdinal(Key(r), StartAfter) > 0).ToList();
            List<XElement> Taken = After.Take(Max).ToList();
            foreach (XElement R in Taken)
                Reply.Add(Row(R));
            Reply.Add(new XElement("LastKey", Taken.Count > 0 ? Key(Taken.Last()) : StartAfter));
            Reply.Add(new XElement("AtEnd", YesNo(After.Count <= Max)));
        }
        #endregion
    }
}
