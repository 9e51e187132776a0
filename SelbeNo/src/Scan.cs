using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace SelbeNo
{
    /// <summary>
    /// Looks a scanned serial or lot up on the server (query business object EDIQLS) and keeps
    /// where it is until the next look-up. OnHand asks for the quantity on hand, otherwise the
    /// quantity available; a warehouse limits the look-up to that warehouse.
    /// Request: &lt;Query&gt;&lt;Key&gt;&lt;Serial/&gt; or &lt;Lot/&gt;&lt;/Key&gt;&lt;Option&gt;
    /// &lt;OnHand&gt;Y|N&lt;/OnHand&gt;&lt;Warehouse/&gt;&lt;/Option&gt;&lt;/Query&gt;.
    /// Reply: &lt;LotSerialQuery&gt; with StockCode, Lot, Serial, SerialMethod (M: manual),
    /// Warehouse, Bin and Quantity of the place found, and one &lt;WarehouseItem&gt;&lt;Warehouse/&gt;
    /// &lt;Quantity/&gt;&lt;/WarehouseItem&gt; per warehouse holding it; an unknown serial or lot
    /// gives &lt;ErrorDescription&gt;.
    /// </summary>
    static class Scan
    {
        public enum Method
        {
            None,
            Manual
        }

        public static string StockCode = string.Empty;
        public static string Warehouse = string.Empty;
        public static string Bin = string.Empty;
        public static string Lot = string.Empty;
        public static string Serial = string.Empty;
        public static decimal Quantity;
        public static Method SerialMethod = Method.None;

        /// <summary>
        /// The quantity in each warehouse holding the serial or lot; null until a look-up finds
        /// one.
        /// </summary>
        public static Dictionary<string, decimal> Warehouses;

        public static bool LookupSerial(string Serial, bool OnHand)
        {
            return LookupSerial(Serial, OnHand, string.Empty);
        }

        public static bool LookupSerial(string Serial, bool OnHand, string Warehouse)
        {
            return Lookup("Serial", Serial, OnHand, Warehouse, "Checking Serial");
        }

        public static bool LookupLot(string Lot, bool OnHand)
        {
            return LookupLot(Lot, OnHand, string.Empty);
        }

        public static bool LookupLot(string Lot, bool OnHand, string Warehouse)
        {
            return Lookup("Lot", Lot, OnHand, Warehouse, "Checking Lot");
        }

        /// <summary>
        /// Callback form of LookupLot: isTrue when the lot is found, isFalse when not.
        /// </summary>
        public static void LookupLotAsync(string Lot, bool OnHand, string Warehouse, Action isTrue, Action isFalse)
        {
            if (LookupLot(Lot, OnHand, Warehouse))
                isTrue();
            else
                isFalse();
        }

        private static void Clear()
        {
            StockCode = string.Empty;
            Warehouse = string.Empty;
            Bin = string.Empty;
            Lot = string.Empty;
            Serial = string.Empty;
            Quantity = 0;
            SerialMethod = Method.None;
            Warehouses = null;
        }

        /// <summary>
        /// The previous result is cleared first, so a failed look-up leaves nothing behind.
        /// </summary>
        private static bool Lookup(string KeyName, string Key, bool OnHand, string InWarehouse, string Message)
        {
            Clear();

            gclsXML XMLSend = new gclsXML("Query");
            XMLSend.AddLevel("Key");
            XMLSend.AddTag(KeyName, Key);
            XMLSend.EndLevel();
            XMLSend.AddLevel("Option");
            XMLSend.AddTag("OnHand", OnHand ? "Y" : "N");
            XMLSend.AddTagIfNotBlank("Warehouse", InWarehouse);
            XMLSend.EndLevel();
            XMLSend.Close();

            GlobalInfo.gblMessage.ShowMessage(Message);
            string XMLReturn = GlobalInfo.SYSPRO.Query("EDIQLS", XMLSend.XMLString);
            GlobalInfo.gblMessage.HideMessage();

            if (string.IsNullOrEmpty(XMLReturn))
                return false;

            XmlDocument XMLDoc = new XmlDocument();
            XMLDoc.XmlResolver = null;
            try
            {
                XMLDoc.Load(new StringReader(XMLReturn));
            }
            catch
            {
                return false;
            }

            bool Found = false;
            foreach (XmlNode Top in XMLDoc.ChildNodes)
            {
                if (Top.Name != "LotSerialQuery")
                    continue;
                Found = true;
                foreach (XmlNode Node in Top.ChildNodes)
                {
                    switch (Node.Name)
                    {
                        case "ErrorDescription":
                            Clear();
                            return false;
                        case "StockCode":
                            StockCode = Node.InnerText;
                            break;
                        case "Lot":
                            Lot = Node.InnerText;
                            break;
                        case "Serial":
                            Serial = Node.InnerText;
                            break;
                        case "SerialMethod":
                            SerialMethod = Node.InnerText == "M" ? Method.Manual : Method.None;
                            break;
                        case "Warehouse":
                            Warehouse = Node.InnerText;
                            break;
                        case "Bin":
                            Bin = Node.InnerText;
                            break;
                        case "Quantity":
                            Quantity = Convert.ToDecimal(Node.InnerText);
                            break;
                        case "WarehouseItem":
                            string Whse = string.Empty;
                            decimal Qty = 0;
                            foreach (XmlNode Sub in Node.ChildNodes)
                            {
                                if (Sub.Name == "Warehouse")
                                    Whse = Sub.InnerText;
                                else if (Sub.Name == "Quantity")
                                    Qty = Convert.ToDecimal(Sub.InnerText);
                            }
                            if (Warehouses == null)
                                Warehouses = new Dictionary<string, decimal>();
                            Warehouses[Whse] = Qty;
                            break;
                    }
                }
            }
            return Found;
        }
    }
}
