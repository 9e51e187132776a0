namespace SelbeNo
{
    /// <summary>
    /// Inventory postings: bin and warehouse transfers, adjustments, expense issues, receipts,
    /// serial locations, stock take and cycle counts, sales order allocations.
    /// </summary>
    public static partial class Post
    {
        #region Bin transfer

        /// <summary>
        /// Bin transfer through the standard business object INVTMB.
        /// </summary>
        public static bool PerformBinTransfer()
        {
            return PerformBinTransfer(BinTransferXMLIn());
        }

        /// <summary>
        /// Posts a bin transfer document made elsewhere, such as the plate query's reply.
        /// </summary>
        public static bool PerformBinTransfer(string XMLIn)
        {
            return Send("INVTMB", EndParameters(RealTimeGLParameters()), XMLIn);
        }

        /// <summary>
        /// Bin transfer through the handheld's enhanced object EDITBT, which also moves the
        /// allocations as AllocFlag says.
        /// </summary>
        public static bool PerformAdvancedBinTransfer(string AllocFlag)
        {
            return PerformAdvancedBinTransfer(AllocFlag, BinTransferXMLIn());
        }

        public static bool PerformAdvancedBinTransfer(string AllocFlag, string XMLIn)
        {
            gclsXML p = RealTimeGLParameters();
            p.AddTag("AllocFlag", AllocFlag);
            return Send("EDITBT", EndParameters(p), XMLIn);
        }

        private static string BinTransferXMLIn()
        {
            gclsXML x = StartXMLIn("BinTransfer");
            x.AddLevel("Item");
            AddStock(x, PostDetail);
            x.AddTagIfNotBlank("DestinationBin", PostDetail.DestinationBin);
            x.AddTagIfNotBlank("Revision", PostDetail.Revision);
            x.AddTagIfNotBlank("Release", PostDetail.Release);
            x.AddTagIfNotBlank("SalesOrder", PostDetail.SO);
            x.AddTagIfNotBlank("SalesOrderLine", PostDetail.SOLine);
            AddReferenceAndNote(x, PostDetail);
            x.EndLevel();
            x.Close();
            return x.XMLString;
        }

        #endregion

        #region Warehouse transfer

        /// <summary>
        /// Warehouse transfer of the kind WhseTransferType says: immediate (INVTMT), out to goods
        /// in transit (INVTMO) or in from goods in transit (INVTMI).
        /// </summary>
        public static bool PerformWhseTransfer()
        {
            gclsXML x = WhseTransferOut_XMLIn_Start();
            WhseTransferIn_XMLOut_Item(x);
            x.Close();
            return PerformWhseTransfer(x.XMLString);
        }

        public static bool PerformWhseTransfer(string XMLIn)
        {
            string BO = "INVTMT";
            switch (WhseTransferType)
            {
                case gclsInfo.eWhseTransfer.eOut:
                case gclsInfo.eWhseTransfer.eOutND:
                    BO = "INVTMO";
                    break;
                case gclsInfo.eWhseTransfer.eIn:
                    BO = "INVTMI";
                    break;
            }
            return Send(BO, EndParameters(RealTimeGLParameters()), XMLIn);
        }

        /// <summary>
        /// Opens a transfer document for WhseTransferType, to which WhseTransferIn_XMLOut_Item
        /// adds one item a call; the caller closes it and posts it with PerformWhseTransfer.
        /// </summary>
        public static gclsXML WhseTransferOut_XMLIn_Start()
        {
            string Root = "WhseTransfer";
            switch (WhseTransferType)
            {
                case gclsInfo.eWhseTransfer.eOut:
                case gclsInfo.eWhseTransfer.eOutND:
                    Root = "WhseTransferOut";
                    break;
                case gclsInfo.eWhseTransfer.eIn:
                    Root = "WhseTransferIn";
                    break;
            }
            return StartXMLIn(Root);
        }

        /// <summary>
        /// Adds the current fields to a transfer document as one item.
        /// </summary>
        public static void WhseTransferIn_XMLOut_Item(gclsXML x)
        {
            x.AddLevel("Item");
            AddStock(x, PostDetail);
            x.AddTagIfNotBlank("DestinationWarehouse", PostDetail.DestinationWarehouse);
            x.AddTagIfNotBlank("DestinationBin", PostDetail.DestinationBin);
            x.AddTagIfNotBlank("Revision", PostDetail.Revision);
            x.AddTagIfNotBlank("Release", PostDetail.Release);
            if (PostDetail.Line > 0)
                x.AddTag("Line", PostDetail.Line);
            AddReferenceAndNote(x, PostDetail);
            x.EndLevel();
        }

        #endregion

        #region Adjustments, expenses, receipts

        /// <summary>
        /// Inventory adjustment (INVTMA); with Physical set the quantity is a physical count.
        /// </summary>
        public static bool PerformINVTMA()
        {
            return PerformINVTMA(AdjustmentXMLIn("Adjustment", PostDetail.Physical));
        }

        public static bool PerformINVTMA(string XMLIn)
        {
            gclsXML p = RealTimeGLParameters();
            p.AddTag("AdjustExpiredLots", YesNo(PostDetail.AdjustExpiredLots));
            return Send("INVTMA", EndParameters(p), XMLIn);
        }

        /// <summary>
        /// Expense issue (INVTME) to the ledger code.
        /// </summary>
        public static bool PerformINVTME()
        {
            return Send("INVTME", EndParameters(RealTimeGLParameters()), AdjustmentXMLIn("Expense", false));
        }

        /// <summary>
        /// The one item of an adjustment or an expense; Physical marks a physical count.
        /// </summary>
        private static string AdjustmentXMLIn(string Root, bool Physical)
        {
            gclsXML x = StartXMLIn(Root);
            x.AddLevel("Item");
            AddStock(x, PostDetail);
            x.AddTagIfNotBlank("Revision", PostDetail.Revision);
            x.AddTagIfNotBlank("Release", PostDetail.Release);
            x.AddTagIfNotBlank("LedgerCode", PostDetail.LedgerCode);
            x.AddTagIfNotBlank("Bucket", PostDetail.Bucket);
            if (Physical)
                x.AddTag("Physical", YesNo(true));
            AddReferenceAndNote(x, PostDetail);
            x.EndLevel();
            x.Close();
            return x.XMLString;
        }

        /// <summary>
        /// Inventory receipt (INVTMR).
        /// </summary>
        public static bool PerformReceipt()
        {
            gclsXML x = StartXMLIn("Receipt");
            x.AddLevel("Item");
            AddStock(x, PostDetail);
            x.AddTagIfNotBlank("LotExpiry", PostDetail.LotExpiry);
            x.AddTagIfNotBlank("Revision", PostDetail.Revision);
            x.AddTagIfNotBlank("Release", PostDetail.Release);
            x.AddTagIfNotBlank("LedgerCode", PostDetail.LedgerCode);
            // Stock Code Change receives at the old code's cost; a plain receipt sets none.
            if (PostDetail.Cost != 0)
                x.AddTag("Cost", PostDetail.Cost);
            AddReferenceAndNote(x, PostDetail);
            x.EndLevel();
            x.Close();
            return Send("INVTMR", EndParameters(RealTimeGLParameters()), x.XMLString);
        }

        /// <summary>
        /// Asks EDIQBK which bucket the stock is taken from; the answer goes with the next
        /// adjustment or expense.
        /// </summary>
        public static bool PerformBucketQuery()
        {
            gclsXML x = new gclsXML("Query");
            AddStock(x, PostDetail);
            x.Close();
            bool Result = Send(eSend.Query, "EDIQBK", string.Empty, x.XMLString);
            PostDetail.Bucket = GetXMLTagString("Bucket");
            return Result;
        }

        /// <summary>
        /// Records where the posted serials now are (INVTSR): the destination warehouse and bin
        /// when the post had them, otherwise its own. With no serials nothing is posted.
        /// </summary>
        public static bool PerformINVTSR()
        {
            if (PostDetail.Serials.Count == 0 && string.IsNullOrEmpty(PostDetail.Serial))
            {
                ClearResult();
                return true;
            }
            string Whse = string.IsNullOrEmpty(PostDetail.DestinationWarehouse) ? PostDetail.Warehouse : PostDetail.DestinationWarehouse;
            string SerialBin = string.IsNullOrEmpty(PostDetail.DestinationBin) ? PostDetail.Bin : PostDetail.DestinationBin;
            gclsXML x = StartXMLIn("SerialLocation");
            x.AddLevel("Item");
            x.AddTag("StockCode", PostDetail.StockCode);
            x.AddTag("Warehouse", Whse);
            x.AddTagIfNotBlank("Bin", SerialBin);
            AddSerials(x, PostDetail);
            x.EndLevel();
            x.Close();
            return Send("INVTSR", EndParameters(StartParameters()), x.XMLString);
        }

        /// <summary>
        /// On a change of stock code, sends the serials issued from the old code (StockCode) so
        /// that the receipt under the new code can take them (EDIGSP).
        /// </summary>
        public static bool PerformEDIGSP()
        {
            gclsXML x = StartXMLIn("SerialPost");
            AddDevice(x);
            x.AddLevel("Item");
            AddStock(x, PostDetail);
            x.AddTagIfNotBlank("DestinationWarehouse", PostDetail.DestinationWarehouse);
            x.AddTagIfNotBlank("DestinationBin", PostDetail.DestinationBin);
            x.EndLevel();
            x.Close();
            return Send("EDIGSP", EndParameters(StartParameters()), x.XMLString);
        }

        #endregion

        #region Stock take and cycle count

        /// <summary>
        /// Stock take count (EDITST). A stock code missing from the stock take table is refused
        /// with "not in stock take table"; PerformSelectStockTake adds it.
        /// </summary>
        public static bool PerformStockTake()
        {
            gclsXML x = StartXMLIn("StockTake");
            StockTakeItem(x);
            x.Close();
            return PerformStockTake(x.XMLString);
        }

        public static bool PerformStockTake(string XMLIn)
        {
            return Send("EDITST", StockTakeParameters(), XMLIn);
        }

        /// <summary>
        /// Adds the stock code to the stock take table (EDITSK).
        /// </summary>
        public static bool PerformSelectStockTake()
        {
            gclsXML x = StartXMLIn("StockTakeAdd");
            x.AddLevel("Item");
            x.AddTag("WarehouseCode", PostDetail.Warehouse);
            x.AddTag("StockCode", PostDetail.StockCode);
            x.AddTagIfNotBlank("Bin", PostDetail.Bin);
            x.EndLevel();
            x.Close();
            return PerformSelectStockTake(x.XMLString);
        }

        public static bool PerformSelectStockTake(string XMLIn)
        {
            return Send("EDITSK", StockTakeParameters(), XMLIn);
        }

        /// <summary>
        /// Cycle count (EDITCC) against the count number in CycleCount.
        /// </summary>
        public static bool PerformCycleCounting()
        {
            gclsXML x = StartXMLIn("CycleCount");
            x.AddTag("CycleCount", PostDetail.CycleCount);
            StockTakeItem(x);
            x.Close();
            return Send("EDITCC", StockTakeParameters(), x.XMLString);
        }

        private static void StockTakeItem(gclsXML x)
        {
            x.AddLevel("Item");
            x.AddTag("WarehouseCode", PostDetail.Warehouse);
            x.AddTag("StockCode", PostDetail.StockCode);
            x.AddTagIfNotBlank("Bin", PostDetail.Bin);
            x.AddTag("Quantity", PostDetail.Quantity);
            x.AddTagIfNotBlank("UOM", PostDetail.UOM);
            x.AddTagIfNotBlank("Lot", PostDetail.Lot);
            AddSerials(x, PostDetail);
            x.AddTagIfNotBlank("Ticket", PostDetail.Ticket);
            x.AddTag("CaptureReplace", YesNo(PostDetail.CaptureReplace));
            x.AddTagIfNotBlank("Reference", PostDetail.Reference);
            x.EndLevel();
        }

        private static string StockTakeParameters()
        {
            gclsXML p = StartParameters();
            p.AddTag("CreateBins", YesNo(PostDetail.CreateBins));
            p.AddTag("CreateLots", YesNo(PostDetail.CreateLots));
            p.AddTag("CreateSerials", YesNo(PostDetail.CreateSerials));
            return EndParameters(p);
        }

        #endregion

        #region Sales orders

        /// <summary>
        /// Allocates the stock to the sales order line (EDITSA).
        /// </summary>
        public static bool PerformSOAllocations()
        {
            gclsXML x = StartXMLIn("SOAllocation");
            AddDevice(x);
            x.AddLevel("Item");
            x.AddTag("SalesOrder", PostDetail.SO);
            x.AddTag("SalesOrderLine", PostDetail.SOLine);
            AddStock(x, PostDetail);
            AddReferenceAndNote(x, PostDetail);
            x.EndLevel();
            x.Close();
            return Send("EDITSA", EndParameters(StartParameters()), x.XMLString);
        }

        #endregion
    }
}
