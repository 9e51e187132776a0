using System;
using System.IO;
using System.Xml;

namespace SelbeNo
{
    /// <summary>
    /// The license plate interface of the scan (gmdlScan.ScanInterface): a scanned plate is sent
    /// to the server, business object EDICLP for the SFS interface and EDISLP otherwise, which
    /// picks it for the current document and answers with what the plate holds. Each item is kept
    /// in the Scans table and added to its line's scanned quantity.
    /// Request (posted): &lt;LicensePlate&gt;&lt;Action&gt;Scan|Pick|Reset&lt;/Action&gt;&lt;Scan/&gt;
    /// &lt;System/&gt;&lt;ID/&gt;&lt;Split/&gt;&lt;LevelCode/&gt;[&lt;ToShip/&gt;]&lt;/LicensePlate&gt;.
    /// Reply: &lt;LicensePlateResponse&gt;[&lt;Response&gt;Continue|AlreadyProcessed|Invalid|Status|
    /// Update|Problem&lt;/Response&gt;][&lt;ErrorDescription/&gt;][&lt;Scan/&gt;] and one &lt;Item&gt; per
    /// stock line on the plate with StockCode, Quantity, Line, Warehouse, Bin, Lot, Serial,
    /// Weight, TareInfo, PackInfo, StockInfo.
    /// </summary>
    static class mdlLicensePlates
    {
        /// <summary>
        /// The SFS interface; the server may hand back the code to go on with in place of the
        /// scan.
        /// </summary>
        public static gmdlScan.eScanResponse EDICLPInterface(ref string ScanString)
        {
            return PlateInterface("EDICLP", ref ScanString);
        }

        public static gmdlScan.eScanResponse EDISLPInterface(string ScanString)
        {
            return PlateInterface("EDISLP", ref ScanString);
        }

        public static bool PickLicensePlate(string Plate, bool Reset)
        {
            return PickLicensePlate(Plate, Reset, 0);
        }

        /// <summary>
        /// Picks the plate for the document again, or with Reset gives it back; a plate picked in
        /// part passes the quantity it ships.
        /// </summary>
        public static bool PickLicensePlate(string Plate, bool Reset, decimal ToShip)
        {
            string BO = (GlobalInfo.Info.ScanInterface == gclsInfo.eScanInterface.SFS) ? "EDICLP" : "EDISLP";
            gclsXML Request = PlateRequest(Reset ? "Reset" : "Pick", Plate, ToShip);
            string XMLReturn = GlobalInfo.SYSPRO.Post(BO, Request.XMLString);
            XmlNode Reply = Response(XMLReturn);
            if (Reply == null)
                return false;
            foreach (XmlNode Node in Reply.ChildNodes)
            {
                if (Node.Name == "ErrorDescription")
                {
                    Window.mBoxError(Node.InnerText, "License Plate");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The plate and the document it is for; ToShip only when there is one.
        /// </summary>
        private static gclsXML PlateRequest(string Action, string Plate, decimal ToShip)
        {
            gclsXML XML = new gclsXML("LicensePlate");
            XML.AddTag("Action", Action);
            XML.AddTag("Scan", Plate);
            XML.AddTag("System", GlobalInfo.gblSystem);
            XML.AddTag("ID", GlobalInfo.Status.BaseID);
            XML.AddTag("Split", GlobalInfo.Options.Split);
            XML.AddTag("LevelCode", GlobalInfo.Options.LevelCode);
            if (ToShip > 0)
                XML.AddTag("ToShip", ToShip);
            XML.Close();
            return XML;
        }

        /// <summary>
        /// A plate already in the Scans table of the document is not sent again.
        /// </summary>
        private static gmdlScan.eScanResponse PlateInterface(string BO, ref string ScanString)
        {
            string ID = GlobalInfo.Status.Current;
            if (GlobalInfo.Scans.CheckScanByScan(ID, ScanString) || GlobalInfo.Scans.CheckScan(ID, ScanString))
            {
                Window.mBoxError("License plate already scanned : " + ScanString, "License Plate");
                return gmdlScan.eScanResponse.eScanAlreadyProcessed;
            }

            gclsXML Request = PlateRequest("Scan", ScanString, 0);

            GlobalInfo.gblMessage.ShowMessage("Checking License Plate");
            string XMLReturn = GlobalInfo.SYSPRO.Post(BO, Request.XMLString);
            GlobalInfo.gblMessage.HideMessage();

            XmlNode Reply = Response(XMLReturn);
            if (Reply == null)
            {
                Window.mBoxCommError("Unable to check license plate", "License Plate");
                return gmdlScan.eScanResponse.eScanInterfaceError;
            }

            string Plate = ScanString;
            string sResponse = string.Empty;
            string sError = string.Empty;
            int iItems = 0;
            foreach (XmlNode Node in Reply.ChildNodes)
            {
                switch (Node.Name)
                {
                    case "Response":
                        sResponse = Node.InnerText;
                        break;
                    case "ErrorDescription":
                        sError = Node.InnerText;
                        break;
                    case "Scan":
                        ScanString = Node.InnerText;
                        break;
                    case "Item":
                        AddItem(Plate, Node);
                        iItems++;
                        break;
                }
            }

            gmdlScan.eScanResponse Result;
            if (!Enum.TryParse("eScan" + sResponse, out Result))
            {
                if (!string.IsNullOrEmpty(sError))
                    Result = gmdlScan.eScanResponse.eScanProblem;
                else if (iItems > 0)
                    Result = gmdlScan.eScanResponse.eScanUpdate;
                else
                    Result = gmdlScan.eScanResponse.eScanContinue;
            }
            if (!string.IsNullOrEmpty(sError))
                Window.mBoxError(sError, "License Plate");
            return Result;
        }

        /// <summary>
        /// Keeps one item of the plate in the Scans table; when the document has the stock line,
        /// the quantity is added to its scanned quantity.
        /// </summary>
        private static void AddItem(string Plate, XmlNode Item)
        {
            clsScan Scans = GlobalInfo.Scans;
            Scans.Clear();
            Scans.ID = GlobalInfo.Status.Current;
            Scans.Scan = Plate;
            foreach (XmlNode Node in Item.ChildNodes)
            {
                switch (Node.Name)
                {
                    case "StockCode":
                        Scans.StockCode = Node.InnerText;
                        break;
                    case "Quantity":
                        Scans.Quantity = Convert.ToDecimal(Node.InnerText);
                        break;
                    case "Line":
                        Scans.Line = Convert.ToInt32(Node.InnerText);
                        break;
                    case "Warehouse":
                        Scans.Warehouse = Node.InnerText;
                        break;
                    case "Bin":
                        Scans.Bin = Node.InnerText;
                        break;
                    case "Lot":
                        Scans.Lot = Node.InnerText;
                        break;
                    case "Serial":
                        Scans.Serial = Node.InnerText;
                        break;
                    case "Weight":
                        Scans.Weight = Convert.ToDecimal(Node.InnerText);
                        break;
                    case "TareInfo":
                        Scans.TareInfo = Node.InnerText;
                        break;
                    case "PackInfo":
                        Scans.PackInfo = Node.InnerText;
                        break;
                    case "StockInfo":
                        Scans.StockInfo = Node.InnerText;
                        break;
                }
            }

            if (GlobalInfo.Items.LookUp(Scans.StockCode, string.Empty, string.Empty, Scans.Line))
            {
                GlobalInfo.Items.CloseLookup();
                Scans.Item = GlobalInfo.Items.Item;
                GlobalInfo.Items.AddScanQuantity(Scans.Quantity);
            }
            Scans.ScanStatus = clsScan.eScanStatus.eScanComplete;
            Scans.NextCounter();
            Scans.Add();
        }

        /// <summary>
        /// The reply's LicensePlateResponse element, or null when there is none.
        /// </summary>
        private static XmlNode Response(string XMLReturn)
        {
            if (string.IsNullOrEmpty(XMLReturn))
                return null;
            XmlDocument XMLDoc = new XmlDocument();
            XMLDoc.XmlResolver = null;
            try
            {
                XMLDoc.Load(new StringReader(XMLReturn));
            }
            catch
            {
                return null;
            }
            foreach (XmlNode Node in XMLDoc.ChildNodes)
            {
                if (Node.Name == "LicensePlateResponse")
                    return Node;
            }
            return null;
        }
    }
}
