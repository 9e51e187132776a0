/*
 * Builds a component list for a stock code's bill of material and collects lot, serial and bin
 * quantities entered against it. LoadBOM sends a BOMQRY query through GlobalInfo, parses the XML
 * reply and calls AddItem for each component with a positive quantity. AddItem appends to two
 * parallel lists: the public BillOfMaterial of BOMComponent objects, and a private list of
 * ComponentStructure values read back through SetTo and the flag properties. Lot, serial and bin
 * entries are kept in three separately created LSDetail objects, and LSDetail.Find and FindNext
 * walk only its lot list.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SelbeNo
{
    public class clsLSInfo
    {
        /// <summary>
        /// Per-component snapshot of lot, serial and bin settings; because it is a struct, every
        /// assignment or list read copies it.
        /// </summary>
        private struct ComponentStructure
        {
            public string Component;
            public decimal Quantity;
            public gclsStockCodes.eLots Lots;
            public gclsStockCodes.eSerials Serials;
            public bool Bins;
            public string UOM;
            public string PartCategory;
        } //ComponentStructure

        private string sErrorMessage = string.Empty;

        private BillOfMaterial lclBOM;
        private BOMComponent lclComponent;
        /// <summary>
        /// Working copy that the Component, Quantity, UOM, PartCategory, Lots, Serials and Bins
        /// properties read and write; AddItem fills it, and SetTo overwrites it with a stored
        /// entry.
        /// </summary>
        private ComponentStructure CS;
        /// <summary>
        /// One entry per AddItem call, in the same order as the BillOfMaterial entries that AddItem
        /// creates.
        /// </summary>
        private List<ComponentStructure> cList;

        /// <summary>
        /// Each list is created on first use by AddLot, AddSerial or AddBin, so it stays null until
        /// then.
        /// </summary>
        private LSDetail LotList;
        private LSDetail SerialList;
        private LSDetail BinList;

        public BOMComponent ComponentInfo
        {
            get { return lclComponent; }
        }

        public string ErrorMessage
        {
            get { return sErrorMessage; }
        }

        public BillOfMaterial BOM
        {
            get { return lclBOM; }
        }

        /// <summary>
        /// The shorter overloads pass empty strings for UOM, category and warehouse.
        /// </summary>
        public void AddItem(string Stock, string Component, decimal Quantity)
        {
            AddItem(Stock, Component, Quantity, string.Empty, string.Empty, string.Empty);
        }

        public void AddItem(string Stock, string Component, decimal Quantity, string UOM)
        {
            AddItem(Stock, Component, Quantity, UOM, string.Empty, string.Empty) ;
        }

        public void AddItem(string Stock, string Component, decimal Quantity, string UOM, string Category)
        {
            AddItem(Stock, Component, Quantity, UOM, Category, string.Empty);
        }
        /// <summary>
        /// The Stock argument is not read here; the component code drives both the stock and the
        /// warehouse lookups.
        /// </summary>
        public void AddItem(string Stock, string Component, decimal Quantity, string UOM, string Category, string Warehouse)
        {
            // This must run before CheckLS, because CheckLS writes the lot and serial flags onto
            // the component created here.
            lclComponent = BOM.Add(Component, Quantity, Category, UOM, Warehouse);
            // Resetting CS before the property setters below keeps flags from the previous
            // component out of this one.
            CS = new ComponentStructure();
            this.Component = Component;
            this.Quantity = Quantity;
            // If the stock lookup fails, CS keeps the enum defaults for Lots and Serials.
            CheckLS(Component);
            CS.UOM = UOM;
            CS.PartCategory = Category;

            // Bins comes from the warehouse lookup, while Lots and Serials come from the stock
            // lookup.
            GlobalInfo.WhseLookup.Lookup(Warehouse);
            CS.Bins = GlobalInfo.WhseLookup.Bins;
            // Adds a copy of CS, so later changes through the setters do not alter this stored
            // entry.
            cList.Add(CS);
        }

        /// <summary>
        /// These setters change only the working copy CS, not the entry already stored in cList.
        /// </summary>
        public string Component 
        { 
            get { return CS.Component; }
            set { CS.Component = value; }
        }
        public decimal Quantity
        {
            get { return CS.Quantity; }
            set { CS.Quantity = value; }
        }

        public string UOM
        {
            get { return CS.UOM; }
            set { CS.UOM = value; }
        }

        public string PartCategory
        {
            get { return CS.PartCategory; }
            set { CS.PartCategory = value; }
        }

        /// <summary>
        /// These read-only flags are set only by CheckLS and AddItem, or by SetTo loading a stored
        /// entry.
        /// </summary>
        public gclsStockCodes.eLots Lots
        {
            get { return CS.Lots; }
        }

        public gclsStockCodes.eSerials Serials
        {
            get { return CS.Serials; }
        }

        public bool Bins
        {
            get { return CS.Bins; }
        }

        /// <summary>
        /// Copies the stock's lot and serial settings into both CS and the last component added,
        /// and changes neither when the lookup returns false.
        /// </summary>
        public void CheckLS(string sStk)
        {
            if (GlobalInfo.StockLookup.Lookup(sStk))
            {
                CS.Lots = GlobalInfo.StockLookup.Lots;
                CS.Serials = GlobalInfo.StockLookup.Serials;
                lclComponent.Lots = CS.Lots;
                lclComponent.Serials = CS.Serials;
            } //if
        }

        /// <summary>
        /// Counts the entries added through AddItem.
        /// </summary>
        public int Count
        {
            get { return cList.Count; }
        }

        /// <summary>
        /// Copies entry value into CS so the properties report that component; an index outside
        /// 0..Count-1 throws ArgumentOutOfRangeException.
        /// </summary>
        public void SetTo(int value)
        {
            CS = cList[value];
        }

        public void AddLot(string Stock, string Lot, decimal Quantity)
        {
            if (LotList == null)
            {
                LotList = new LSDetail();
            } //if

            LotList.AddLot(Stock, Lot, Quantity);
        }

        public void AddSerial(string Stock, string Serial, decimal Quantity)
        {
            if (SerialList == null)
            {
                SerialList = new LSDetail();
            } //if

            SerialList.AddSerial(Stock, Serial, Quantity);
        }

        public void AddBin(string Stock, string Bin, decimal Quantity)
        {
            if (BinList == null)
            {
                BinList = new LSDetail();
            } //if
            BinList.AddBin(Stock, Bin, Quantity);
        }

        /// <summary>
        /// All three properties return null until the matching Add method has been called once.
        /// </summary>
        public LSDetail LotInfo
        {
            get { return LotList; }
        }

        public LSDetail SerialInfo
        {
            get { return SerialList; }
        }

        public LSDetail BinInfo
        {
            get { return BinList; }
        }

        public bool LoadBOM(string StockCode)
        {
            return LoadBOM(StockCode, "0");
        }
        /// <summary>
        /// Sends a query for StockCode and adds each returned component through AddItem; the
        /// one-argument overload passes route "0".
        /// </summary>
        public bool LoadBOM(string StockCode, string Route)
        {
            gclsXML Publish = new gclsXML();
            Publish.AddLevel("Query");
            Publish.AddLevel("Key");
            Publish.AddTag("StockCode", StockCode);
            Publish.EndLevel();
            Publish.AddLevel("Option");
            // An empty Route leaves out the Route tag entirely.
            if (Route.Length > 0)
            {
                Publish.AddTag("Route", Route);
            }
            Publish.AddTag("IncludeIcons", "N");
            Publish.AddTag("IncludeComponentNarrations", "N");
            Publish.AddTag("IncludeOperationNarrations", "N");
            Publish.AddTag("IncludeCustomForms", "N");
            Publish.AddTag("IncludeCoProduct", "N");
            Publish.Close();

            // An empty reply is treated as a failed query, and the error text from GlobalInfo is
            // kept in ErrorMessage.
            string RetVal = GlobalInfo.SYSPRO.TryQuery("BOMQRY", Publish.XMLString);
            if (RetVal.Length == 0)
            {
                sErrorMessage = "Unable to Query BOM" + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString;
                return false;
            } //if

            string Component = string.Empty;
            decimal Quantity = 0M;
            string k = string.Empty;
            string PartCategory = string.Empty;
            // These hold the values read from one Component element until it is added.
            string Warehouse = "";

            XmlDocument Doc = new XmlDocument();
            try
            {
                // Malformed XML returns false, with the parser's message kept in ErrorMessage.
                Doc.Load(new StringReader(RetVal));
            }
            catch (Exception e)
            {
                sErrorMessage = "Unable to Query BOM" + GlobalInfo.CrLf + e.Message;
                return false;
            } //try

            XmlNode childNode;

            // Only the path BomQuery, then Parent, then Component is read; other elements at each
            // level are skipped.
            foreach (XmlNode childNode_loopVariable in Doc.ChildNodes)
            {
                childNode = childNode_loopVariable;
                if (childNode.Name == "BomQuery")
                {
                    XmlElement childElement;
                    foreach (XmlElement childElement_loopVariable in childNode.ChildNodes)
                    {
                        childElement = childElement_loopVariable;
                         if (childElement.Name == "Parent")
                        {
                            XmlElement childChildElement; 
                            foreach (XmlElement childChildElement_loopVariable in childElement.ChildNodes)
                            {
                                childChildElement = childChildElement_loopVariable;
                                if (childChildElement.Name == "Component")
                                {
                                    XmlElement childChildChildElement;
                                    foreach (XmlElement childChildChildElement_loopVariable in childChildElement.ChildNodes)
                                    {
                                        childChildChildElement = childChildChildElement_loopVariable;
                                        switch (childChildChildElement.Name)
                                        {
                                            case "Component":
                                                Component = childChildChildElement.InnerText;
                                                break;
                                            case "QtyPer":
                                                // QtyPer is parsed with the invariant culture, so
                                                // "2.5" gives 2.5 even on a device that uses a comma
                                                // as its decimal separator.
                                                Quantity = Convert.ToDecimal(childChildChildElement.InnerText, CultureInfo.InvariantCulture);
                                                break;
                                            case "Warehouse":
                                                Warehouse = childChildChildElement.InnerText;
                                                break;
                                            case "StockUom":
                                                k = childChildChildElement.InnerText;
                                                break;

                                            case "PartCategory":
                                                PartCategory = childChildChildElement.InnerText;
                                                break;
                                        } //switch
                                    }
                                    // A component whose QtyPer is zero, negative or missing is not
                                    // added.
                                    if (Quantity > 0M)
                                    {
                                        AddItem(StockCode, Component, Quantity, k, PartCategory, Warehouse);
                                        Component = string.Empty;
                                        Quantity = 0M;
                                    } //if
                                } //childChildElement
                            }
                        } //childElement
                    }
                }
            } //childNode
            // Returns true after a readable reply even when no component was added.
            return true;
        } //LoadBOM

        public clsLSInfo()
        {
            cList = new List<ComponentStructure>();
            lclBOM = new BillOfMaterial();
        }
    } //clsLSInfo

    /// <summary>
    /// One bill-of-material line, with Counted starting at zero and with its lot, serial and
    /// licence-plate flags filled from the stock lookup when it is created.
    /// </summary>
    public class BOMComponent
    {
        public string Component;
        public decimal Quantity;
        public decimal Counted;
        public gclsStockCodes.eLots Lots;
        public gclsStockCodes.eSerials Serials;
        public string PartCategory;
        public gclsStockCodes.eYesNo LPRequired;
        public string UOM;
        public string Warehouse;
        public BOMComponent(string Component, decimal Quantity, string PartCategory)
        {
            this.Component = Component;
            this.Quantity = Quantity;
            this.PartCategory = PartCategory;
            Counted = 0M;

            // The lookup result is not checked, so the flags take whatever the lookup holds after
            // this call.
            GlobalInfo.StockLookup.Lookup(Component);
            Lots = GlobalInfo.StockLookup.Lots;
            Serials = GlobalInfo.StockLookup.Serials;
            LPRequired = GlobalInfo.StockLookup.LPRequired;
        }
    } //BOMComponent

    /// <summary>
    /// Typed wrapper over CollectionBase whose indexer casts each stored item back to BOMComponent.
    /// </summary>
    public class BillOfMaterial : System.Collections.CollectionBase
    {
        public BOMComponent this[int Index]
        {
            get { return (BOMComponent)List[Index]; }
            set { List[Index] = value; }
        }

        /// <summary>
        /// Creates the component, which runs its own stock lookup, then sets UOM and warehouse,
        /// appends it and returns it so the caller can change it further.
        /// </summary>
        public BOMComponent Add(string Component, decimal Quantity, string PartCategory, string UOM, string Warehouse)
        {
            BOMComponent New = new BOMComponent(Component, Quantity, PartCategory);
            New.UOM = UOM;
            New.Warehouse = Warehouse;
            List.Add(New);
            return New;
        }
    } //BillOfMaterials

    /// <summary>
    /// Holds lot, serial and bin entries in three lists that are each created on first add; only
    /// the lot list can be searched.
    /// </summary>
    public class LSDetail
    {
        public struct LotSerialDetail
        {
            public string Component;
            public string LSInfo;
            public decimal Quantity;
        } //LotSerialDetail

        private List<LotSerialDetail> lclLotList;
        private List<LotSerialDetail> lclSerialList;
        private List<LotSerialDetail> lclBinList;
        /// <summary>
        /// Search cursor: iPtr is the index of the last lot entry examined, ls is that entry and
        /// sStk is the stock code being matched.
        /// </summary>
        private int iPtr = 0;
        private LotSerialDetail ls;
        private string sStk;

        /// <summary>
        /// Duplicates are kept: adding the same stock and lot twice stores two entries, not one
        /// summed quantity.
        /// </summary>
        public void AddLot(string Stock, string Lot, decimal Quantity)
        {
            if (lclLotList == null)
            {
                lclLotList = new List<LotSerialDetail>();
            } //if

            LotSerialDetail n = new LotSerialDetail();
            n.Component = Stock;
            n.LSInfo = Lot;
            n.Quantity = Quantity;
            lclLotList.Add(n);
        }

        public void AddSerial(string Stock, string Serial, decimal Quantity)
        {
            if (lclSerialList == null)
            {
                lclSerialList = new List<LotSerialDetail>();
            } //if

            LotSerialDetail n = new LotSerialDetail();
            n.Component = Stock;
            n.LSInfo = Serial;
            n.Quantity = Quantity;
            lclSerialList.Add(n);
        }

        public void AddBin(string Stock, string Bin, decimal Quantity)
        {
            if (lclBinList == null)
            {
                lclBinList = new List<LotSerialDetail>();
            } //if

            LotSerialDetail n = new LotSerialDetail();
            n.Component = Stock;
            n.LSInfo = Bin;
            n.Quantity = Quantity;
            lclBinList.Add(n);
        }

        /// <summary>
        /// Starts a search at the first lot entry; it returns false when the lot list is empty.
        /// </summary>
        public bool Find(string Stock)
        {
            if (LotList.Count == 0)
            {
                return false;
            } //if
            sStk = Stock;
            iPtr = -1;
            ls = LotList[0];
            return FindNext();
        }

        /// <summary>
        /// Example: with lot entries for stocks A, B, A, Find("A") stops at index 0, FindNext then
        /// stops at index 2, and a further FindNext returns false.
        /// </summary>
        public bool FindNext()
        {
            // Steps past the current entry first, then stops on the next matching entry.
            while (iPtr < LotList.Count - 1)
            {
                ++iPtr;
                ls = LotList[iPtr];
                if (sStk == ls.Component)
                {
                    return true;
                } //if
            }

            return false;
        }

        /// <summary>
        /// After a false search result, this still returns the last entry examined, not an empty
        /// value.
        /// </summary>
        public string Lot
        {
            get { return ls.LSInfo; }
        }

        public string LotQuantity
        {
            // The quantity is formatted with the current culture.
            get { return ls.Quantity.ToString(); }
        }

        public List<LotSerialDetail> LotList
        {
            get { return lclLotList; }
        }

        public List<LotSerialDetail> SerialList
        {
            get { return lclSerialList; }
        }

        public List<LotSerialDetail> BinList
        {
            get { return lclBinList; }
        }
    } //LSDetail
} //SelbeNo
