using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace SelbeNo
{
    /// <summary>
    /// Document handling of Pick to LP: sales orders are checked and requested from the ERP as one
    /// picking document, the same document Shipping loads, so its loader is Shipping's.
    /// </summary>
    public partial class PickToLP
    {
        #region Implementation of IIndividualSystem
        /// <summary>
        /// Only orders are entered here, so the argument is not read.
        /// </summary>
        public eFieldType EntryType(eEntryType NewEntryType)
        {
            return EntryType();
        }

        public bool RetrieveNew()
        {
            return RetrieveNew(null);
        }

        /// <summary>
        /// Requests one document for the orders in cNew (null counts as none) and loads it. The
        /// update flag lasts for this one request.
        /// </summary>
        public bool RetrieveNew(List<string> cNew)
        {
            GlobalInfo.gblMessage.Message = "Requesting Pick";
            GlobalInfo.gblMessage.ShowMessage();
            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;
            gclsXML XML = new gclsXML("CreateShipment");
            XML.AddTag("Station", GlobalInfo.Info.Station);
            XML.AddTag("Employee", GlobalInfo.Info.Employee);
            XML.AddTag("Return", "File");
            XML.AddTag("Comments", "Yes");
            XML.AddTag("Kits", "Yes");
            foreach (string Order in cNew ?? new List<string>())
            {
                XML.AddTag("Order", Order);
            }
            if (bUpdate)
                XML.AddTag("Update", "Yes");
            XML.Close();

            string Response = GlobalInfo.SYSPRO.Post("EDISCX", XML.XMLString);
            GlobalInfo.gblMessage.HideMessage();
            bool IsOkay = true;
            if (Response.Length == 0)
            {
                Window.mBoxCommError("Error Requesting Pick");
                IsOkay = false;
            }

            string Error = string.Empty;
            string XMLName = string.Empty;
            if (IsOkay)
            {
                XmlDocument Doc = new XmlDocument();
                Doc.XmlResolver = null;
                try
                {
                    Doc.Load(new StringReader(Response));
                }
                catch (Exception)
                {
                }
                Error = ReadReturn(Doc, "ShipmentReturn", "File", ref XMLName);
            }
            if (IsOkay && !string.IsNullOrEmpty(Error))
            {
                Window.mBoxError(Error, "Requesting Pick");
                IsOkay = false;
            }
            if (IsOkay && string.IsNullOrEmpty(XMLName))
            {
                Window.mBoxError("File Information Missing", "Requesting Pick");
                IsOkay = false;
            }
            if (IsOkay)
                IsOkay = RetrieveAndLoad(XMLName, bUpdate);

            // The server file is archived only after it has loaded.
            if (IsOkay)
                gmdlUpdate.ArchiveFile(XMLName, "Shipment", "Export", "Archiving", GlobalInfo.Options.LevelCode);

            bUpdate = false;
            return IsOkay;
        }

        public bool RetrieveAndLoad(string XMLFile)
        {
            return RetrieveAndLoad(XMLFile, false);
        }

        /// <summary>
        /// The document is Shipping's, so Shipping's loader reads it.
        /// </summary>
        public bool RetrieveAndLoad(string XMLFile, bool Update)
        {
            return new Shipping().RetrieveAndLoad(XMLFile, Update);
        }

        public bool Validate(ref string Item)
        {
            iEntry = eEntryType.Unknown;
            if (!gmdlChecks.ValidateSO(ref Item))
            {
                Window.mBox("Invalid Order");
                return false;
            }
            iEntry = eEntryType.Order;
            return true;
        }

        /// <summary>
        /// Checks the order with the ERP; Item may be replaced by the corrected order. An order
        /// already held in an open document is refused before and after the check. bClear is not
        /// read: nothing is carried from one order to the next.
        /// </summary>
        public bool Check(ref string Item, bool bClear)
        {
            if (!Validate(ref Item))
                return false;

            if (GlobalInfo.Status.FindByExtra(Item))
            {
                Window.mBox("Order already loaded");
                return false;
            }

            GlobalInfo.gblMessage.Message = "Checking Order";
            GlobalInfo.gblMessage.ShowMessage();
            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Info.Company;
            gclsXML XML = new gclsXML("CheckOrder");
            XML.AddTag("Station", GlobalInfo.Info.Station);
            XML.AddTag("Order", Item);
            XML.Close();

            string Response = GlobalInfo.SYSPRO.TryQuery("EDISCO", XML.XMLString);
            GlobalInfo.gblMessage.HideMessage();
            if (Response.Length == 0)
            {
                Window.mBox("Unable to Verify Order" + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString);
                return false;
            }
            XmlDocument Doc = new XmlDocument();
            Doc.XmlResolver = null;
            try
            {
                Doc.Load(new StringReader(Response));
            }
            catch (Exception ex)
            {
                Window.mBox("Unable to Verify Order" + GlobalInfo.CrLf + ex.Message);
                return false;
            }

            string Error = ReadReturn(Doc, "CheckOrderReturn", "CorrectedOrder", ref Item);
            if (Error.Length > 0)
            {
                Window.mBox(Error);
                return false;
            }
            if (GlobalInfo.Status.FindByExtra(Item))
            {
                Window.mBox("Order already loaded");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The Error of the reply's Root element, with its ValueTag read into Value; the error
        /// stays "Invalid Information Returned" unless the reply has that root.
        /// </summary>
        private static string ReadReturn(XmlDocument Doc, string Root, string ValueTag, ref string Value)
        {
            string Error = "Invalid Information Returned";
            foreach (XmlNode Node in Doc.ChildNodes)
            {
                if (Node.Name != Root)
                    continue;
                Error = string.Empty;
                foreach (XmlNode Child in Node.ChildNodes)
                {
                    if (Child.Name == "Error")
                        Error = Child.InnerText;
                    else if (Child.Name == ValueTag)
                        Value = Child.InnerText;
                }
            }
            return Error;
        }

        public bool Update
        {
            get { return bUpdate; }
            set { bUpdate = value; }
        }
        #endregion
    }
}
