// Stand-in for the ERP server, for runs and tests on this machine (not part of the program): the
// lists the program keeps on the device (scan codes, stock codes, bins, warehouses, warehouse
// transfers), paged as the program asks for them.
using System;
using System.Linq;
using System.Xml.Linq;

namespace ErpStandIn
{
    internal partial class BusinessObjects
    {
        /// <summary>
        /// A data row as a reply element: each attribute becomes a child of the same name, the
        /// Code attribute the child named CodeName.
        /// </summary>
        private static XElement Row(string Name, XElement Data, string CodeName, params string[] Leave)
        {
            return new XElement(Name, Data.Attributes()
                .Where(a => !Leave.Contains(a.Name.LocalName))
                .Select(a => new XElement(a.Name.LocalName == "Code" ? CodeName : a.Name.LocalName, a.Value)));
        }

        /// <summary>
        /// EDISCC: the scan codes (bar codes) of the stock codes.
        /// </summary>
        private XElement ScanCodeList(Request R)
        {
            XElement Reply = new XElement("ScancodeInformation");
            Page(Reply, Data.Section("ScanCodes").Elements("ScanCode"), s => ErpData.Text(s, "Code"),
                s => new XElement("ScanCode", new XAttribute("Code", ErpData.Text(s, "Code")),
                    new XElement("StockCode", ErpData.Text(s, "StockCode")),
                    new XElement("Quantity", ((int)ErpData.Number(s, "Quantity")).ToString()),
                    new XElement("ShippingFlag", ErpData.Text(s, "ShippingFlag")),
                    new XElement("QuantityFlag", ErpData.Text(s, "QuantityFlag"))),
                ErpData.Tag(R.Xml, "StartAfter"), ErpData.Tag(R.Xml, "MaxRowsToReturn"));
            return Reply;
        }

        /// <summary>
        /// EDIQSL: the stock codes asked for (StockCode tags), or all of them page by page,
        /// optionally those whose attribute named by Filter has the value FilterValue.
        /// </summary>
        private XElement StockCodeList(Request R)
        {
            bool Long = IsYes(ErpData.Tag(R.Xml, "IncludeLong"));
            bool ScanCodes = IsYes(ErpData.Tag(R.Xml, "CheckScanCodes"));
            Func<XElement, XElement> Item = s =>
            {
                XElement Result = Row("StockItem", s, "StockCode", Long ? new string[0] : new[] { "LongDesc" });
                XElement Scan = Data.Section("ScanCodes").Elements("ScanCode").FirstOrDefault(c => ErpData.SameKey(ErpData.Text(c, "StockCode"), ErpData.Text(s, "Code")));
                if (ScanCodes && Scan != null)
                    Result.Add(new XElement("ScanCode", ErpData.Text(Scan, "Code")),
                        new XElement("ScanCodeQuantity", ((int)ErpData.Number(Scan, "Quantity")).ToString()),
                        new XElement("ScanCodeShippingFlag", ErpData.Text(Scan, "ShippingFlag")),
                        new XElement("ScanCodeQuantityFlag", ErpData.Text(Scan, "QuantityFlag")));
                return Result;
            };

            XElement Reply = new XElement("InventoryListQuery");
            string[] Asked = R.Xml.Elements("StockCode").Select(e => e.Value.Trim()).ToArray();
            if (Asked.Length > 0)
            {
                foreach (string Code in Asked)
                {
                    XElement Stock = StockCode(Code);
                    if (Stock == null)
                        Reply.Add(new XElement("ErrorMessage", "Stock code '" + Code + "' not found"));
                    else
                        Reply.Add(Item(Stock));
                }
                return Reply;
            }

            string Filter = ErpData.Tag(R.Xml, "Filter");
            string FilterValue = ErpData.Tag(R.Xml, "FilterValue");
            Page(Reply, Data.Section("StockCodes").Elements("StockCode")
                    .Where(s => Filter.Length == 0 || ErpData.SameKey(ErpData.Text(s, Filter), FilterValue)),
                s => ErpData.Text(s, "Code"), Item, ErpData.Tag(R.Xml, "StartAfter"), ErpData.Tag(R.Xml, "MaxRowsToReturn"));
            Reply.Add(new XElement("LastStock", (string)Reply.Element("LastKey")),
                new XElement("ServerDate", DateTime.Now.ToString("yyyyMMdd")),
                new XElement("ServerTime", DateTime.Now.ToString("HHmmssff")));
            return Reply;
        }

        /// <summary>
        /// EDIQBL: one bin (in every warehouse that has it), or all bins page by page.
        /// </summary>
        private XElement BinList(Request R)
        {
            Func<XElement, XElement> Item = b => new XElement("BinItem",
                new XElement("Bin", ErpData.Text(b, "Code")),
                new XElement("Warehouse", ErpData.Text(b, "Warehouse")),
                new XElement("Location", ErpData.Text(b, "Location")),
                new XElement("Translation", ErpData.Text(b, "Translation")));
            XElement Reply = new XElement("BinListQuery");
            string Bin = ErpData.Tag(R.Xml, "Bin");
            if (Bin.Length > 0)
            {
                XElement[] Found = Data.Section("Bins").Elements("Bin").Where(b => ErpData.SameKey(ErpData.Text(b, "Code"), Bin)).ToArray();
                if (Found.Length == 0)
                    Reply.Add(new XElement("ErrorMessage", "Bin '" + Bin + "' not found"));
                foreach (XElement B in Found)
                    Reply.Add(Item(B));
                Reply.Add(new XElement("AtEnd", "Yes"));
                return Reply;
            }
            Page(Reply, Data.Section("Bins").Elements("Bin"), b => ErpData.Text(b, "Code") + "|" + ErpData.Text(b, "Warehouse"), Item,
                ErpData.Tag(R.Xml, "StartAfter"), ErpData.Tag(R.Xml, "MaxRowsToReturn"));
            return Reply;
        }

        /// <summary>
        /// EDIQWL: every warehouse.
        /// </summary>
        private XElement WarehouseList(Request R)
        {
            return new XElement("WarehouseListQuery",
                Data.Section("Warehouses").Elements("Warehouse").Select(w => Row("Warehouse", w, "WarehouseCode")));
        }

        /// <summary>
        /// EDIQWT: the transfer rules between warehouses, page by page.
        /// </summary>
        private XElement WarehouseTransferList(Request R)
        {
            XElement Reply = new XElement("WarehouseTransferQuery");
            Page(Reply, Data.Section("Transfers").Elements("Transfer"),
                t => ErpData.Text(t, "Warehouse1") + "|" + ErpData.Text(t, "Warehouse2"), t => Row("Transfer", t, "Code"),
                ErpData.Tag(R.Xml, "StartAfter"), ErpData.Tag(R.Xml, "MaxRowsToReturn"));
            return Reply;
        }
    }
}
