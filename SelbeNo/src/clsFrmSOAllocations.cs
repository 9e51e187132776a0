/*
 * Lets an operator allocate stock to one sales order line. Scanning the order fills AskQuery with
 * its lines. The chosen line, found from either a typed line number or a scanned stock code, is
 * copied by SetDefaults into sStk, sWhse and sBin and, if configured, into the bin and quantity
 * boxes. PerformPost re-queries the order and checks the boxes in chain order. In stock-code mode
 * it finds the line with enough backorder. If a transfer bin is configured and the warehouse uses
 * bins, it first moves the stock there, then posts the allocation.
 */
using System.Windows.Forms;


namespace SelbeNo
{
    public class clsFrmSOAllocations : SelbeNo.DirectForm
    {
        /// <summary>
        /// Holds the parsed sales order; tbSO_Event, tbStock_Event, CheckLine and PerformPost all
        /// search its LineDetails, and each ParseSOQuery call refills it.
        /// </summary>
        AskQueryClass AskQuery = new AskQueryClass();
        /// <summary>
        /// Compared with the order box in tbSO_Event so an unchanged order number is not queried
        /// again; Clear resets it.
        /// </summary>
        string sLastSO = string.Empty;
        /// <summary>
        /// Posting values taken from the matched order line by SetDefaults, not from the text
        /// boxes.
        /// </summary>
        string sStk = string.Empty;
        string sWhse = string.Empty;
        string sBin = string.Empty;
        /// <summary>
        /// Compared against "Operator", "Default" and "Restrict": the first two create a bin box,
        /// "Default" fills it from the line, and "Restrict" takes the bin from the line without a
        /// box.
        /// </summary>
        string sBinFlag = string.Empty;
        /// <summary>
        /// When non-empty and the warehouse uses bins, PerformPost moves the stock into this bin
        /// before allocating it.
        /// </summary>
        string sTransferBin = string.Empty;
        /// <summary>
        /// True when the operator types a sales order line number; the stock code is then filled
        /// from that line instead of being scanned.
        /// </summary>
        bool bLineEntry;
        bool bDefaultQty;
        SelbeNo.myControls.myTextbox tbLine;


        public clsFrmSOAllocations()
            : base(gclsInfo.eProgram.eSOAllocations)
        {
            Load += new System.EventHandler(frm_Load);
            Start("SOAllocations", "Sales Order Allocations");
        }


        void frm_Load(System.Object sender, System.EventArgs e)
        {
            if (!StartLoad()) { return; }

            bLineEntry = GlobalInfo.Info.IsValue("Line", "EntryStyle", string.Empty, EProgram);
            bDefaultQty = GlobalInfo.Info.IsYes("DefaultQty", EProgram);
            sTransferBin = GlobalInfo.Info.FindInfoString("TransferBin", string.Empty, EProgram);
            sBinFlag = GlobalInfo.Info.FindInfoString("BinFlag", string.Empty, EProgram);

            tbSO = cChain.CreateTB(eFieldType.SO);

            if (bLineEntry)
            {
                tbLine = cChain.CreateTB(eFieldType.Line);
                tbLine.LostFocus += new System.EventHandler(tbLine_Event);
            }

            // The configured first scan decides whether serial or lot is created ahead of the
            // stock code; the checks below create whichever one was not created here, so each box
            // exists exactly once.
            switch (GlobalInfo.Info.FirstScan)
            {
                case (gclsInfo.eFirstScan.eSerial):
                    tbSerial = cChain.CreateTB(eFieldType.Serial);
                    break;
                case (gclsInfo.eFirstScan.eLot):
                    tbLot = cChain.CreateTB(eFieldType.Lot);
                    break;
            }

            tbStdStock = cChain.CreateStockCode();
            // In line-entry mode the stock code comes from the line via SetDefaults, so the box is
            // read-only.
            tbStdStock.Enabled = !bLineEntry;
            cChain.StockEvent += new ControlChain.EventHandlerWithValid(tbStock_Event);

            // Any other BinFlag value leaves tbBin null, which tbStock_Event and tbLine_Event test
            // before touching it.
            if (sBinFlag == "Operator" | sBinFlag == "Default")
            {
                tbBin = cChain.CreateTB(eFieldType.Bin);
            }
            
            if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eSerial)
            {
                tbSerial = cChain.CreateTB(eFieldType.Serial);
            }
            if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eLot)
            {
                tbLot = cChain.CreateTB(eFieldType.Lot);
            }

            tbQuantity = cChain.CreateQty();

            cChain.SOEvent += new ControlChain.EventHandlerWithCancel(tbSO_Event);
            
            EndLoad();

            frm_Activated(sender, e);
        }

        internal override void Clear()
        {
            Clear(true);
        }
        internal override void Clear(bool ClearAll)
        {
            Post.Clear();

            sLastSO = string.Empty;
            sStk = string.Empty;
            sWhse = string.Empty;
            sBin = string.Empty;
            ClearTB(tbLine);
            if (tbBin != null)
            {
                tbBin.Enabled = true;
            }
            ClearTB(tbLot);
            ClearTB(tbSerial);

            ClearStock = ClearAll;
            base.Clear(ClearAll);

            cChain.SetFirstFocus();
        }

        /// <summary>
        /// Validates in chain order and stops at the first failing check, returning false so the
        /// entered values stay on screen.
        /// </summary>
        public override bool PerformPost()
        {
            Post.Clear();

            if (!gmdlChecks.CheckSO(tbSO))
            {
                return false;
            }

            // The order is queried again here so LineDetails matches the current order text even
            // if the order event was skipped.
            if (!AskQuery.ParseSOQuery(tbSO.Text))
            {
                Window.mBoxError("Unable to query sales order");
                return false;
            }

            // CheckLine(false) refreshes sStk, sWhse and a restricted bin from the line without
            // overwriting the bin or quantity the operator may have changed.
            if (tbLine != null)
            {
                if (CheckLine(false))
                {
                    Post.SOLine = tbLine.Text;
                }
                else
                {
                    return false;
                }
            }

            Post.StockCode = sStk;
            if (!gmdlChecks.CheckStk(tbStdStock))
            {
                return false;
            }

            if (!gmdlChecks.CheckWH(tbStdWhse))
            {
                return false;
            }

            Post.Bin = sBin;
            if (!gmdlChecks.CheckBin(tbBin))
            {
                return false;
            }

            if (!gmdlChecks.CheckQty(tbQuantity))
            {
                return false;
            }

            if (!gmdlChecks.CheckLot(tbLot))
            {
                return false;
            }

            if (tbSerial.NotEmpty)
            {
                Post.AddSerial(tbSerial.Text, Post.Quantity);
            }

            // In stock-code mode this warehouse is replaced below by the warehouse of the line
            // that is picked.
            Post.Warehouse = sWhse;

            if (!bLineEntry)
            {
                string ErrStr = "Stock code not found on sales order!";
                foreach (AskQueryClass.LineDetail LD in AskQuery.LineDetails)
                {
                    if (LD.StockCode == Post.StockCode)
                    {
                        ErrStr = "Entered quantity greater than backorder quantity";
                        if (LD.Quantity > 0 && LD.Backorder >= Post.Quantity)
                        {
                            Post.SOLine = LD.Line.ToString();
                            Post.Warehouse = LD.Warehouse;
                            break;
                        }
                    }
                }
                // An empty SOLine here means the loop found no qualifying line.
                if (string.IsNullOrEmpty(Post.SOLine))
                {
                    Window.mBoxError(ErrStr);
                    return false;
                }
            }

            // After the transfer, the allocation is posted from the transfer bin rather than the
            // scanned bin.
            if (GlobalInfo.WhseLookup.Bins)
            {
                if (!string.IsNullOrEmpty(sTransferBin))
                {
                    Post.DestinationBin = sTransferBin;
                    Post.PerformBinTransfer();
                    if (Window.mBoxPostError())
                    {
                        return false;
                    }
                    Post.Bin = sTransferBin;
                }
            }

            Post.PerformSOAllocations();

            Window.FlashGood(this);
            // The form is cleared only when the allocation reported no error, so a failed posting
            // leaves the entries for correction; the method still returns true.
            if (!Window.mBoxPostError())
            {
                Clear(true);
            }

            return true;    
        }

        
        /// <summary>
        /// Setting Cancel rejects the order entry when the order cannot be queried.
        /// </summary>
        void tbSO_Event(ref bool Cancel)
        {
            if (tbSO.Text == sLastSO)
            {
                return;
            }
            if (!AskQuery.ParseSOQuery(tbSO.Text))
            {
                Window.mBoxError("Unable to query sales order");
                Cancel = true;
            }
        }


        /// <summary>
        /// Uses the first order line whose stock code equals the scanned code and applies its
        /// screen defaults.
        /// </summary>
        void tbStock_Event(bool Valid)
        {
            if (!Valid)
            {
                return;
            }

            bool LineFound = false;
            foreach (AskQueryClass.LineDetail LD in AskQuery.LineDetails)
            {
                if (LD.StockCode == tbStdStock.Text)
                {
                    LineFound = true;
                    SetDefaults(LD, true);
                    break;
                }
            }

            if (!LineFound)
            {
                Window.mBoxError("Stock Code not found on sales order!");
                cChain.ForceFocus(tbStdStock);
                return;
            }

            // The bin box is enabled only when the line's warehouse, set in sWhse by SetDefaults,
            // uses bins.
            if (tbBin != null)
            {
                GlobalInfo.WhseLookup.Lookup(sWhse);
                tbBin.Enabled = GlobalInfo.WhseLookup.Bins;
            }

            return;
        }
        

        /// <summary>
        /// Runs when the line box loses focus; blank, non-numeric or zero input is ignored.
        /// </summary>
        void tbLine_Event(object sender, System.EventArgs e)
        {
            int iLine = 0;
            if (GlobalInfo.TryParseInt32(tbLine.Text))
            {
                iLine = int.Parse(tbLine.Text);
            }
            
            if (iLine == 0)
            {
                return;
            }

            CheckLine(true);

            if (tbBin != null)
            {
                GlobalInfo.WhseLookup.Lookup(sWhse);
                tbBin.Enabled = GlobalInfo.WhseLookup.Bins;
            }
        }


        /// <summary>
        /// Returns true with no line box. Otherwise it requires a non-zero number that matches a
        /// line on the queried order, loads that line's defaults and puts focus back on the line
        /// box when it fails.
        /// </summary>
        bool CheckLine(bool SetScreenDefaults)
        {
            if (tbLine == null) { return true; }

            int iLine = 0;
            if (GlobalInfo.TryParseInt32(tbLine.Text))
            {
                iLine = int.Parse(tbLine.Text);
            }
            
            if (iLine == 0)
            {
                cChain.ForceFocus(tbLine);
                return false;
            }

            bool LineFound = false;
            foreach (AskQueryClass.LineDetail LD in AskQuery.LineDetails)
            {
                if (LD.Line == iLine)
                {
                    LineFound = true;
                    SetDefaults(LD, SetScreenDefaults);
                    break;
                }
            }

            if (!LineFound)
            {
                Window.mBoxError("Line not found on sales order!");
                cChain.ForceFocus(tbLine);
            }
            
            return LineFound;
        }
        

        /// <summary>
        /// "Restrict" bins are always taken from the line, while the default bin and default
        /// quantity (the line's backorder) are written to the screen only when SetScreenDefaults is
        /// true.
        /// </summary>
        void SetDefaults(AskQueryClass.LineDetail LD, bool SetScreenDefaults)
        {
            this.tbStdStock.Text = LD.StockCode;
            this.sStk = LD.StockCode;
            this.sWhse = LD.Warehouse;

            if (this.sBinFlag == "Restrict")
            {
                this.sBin = LD.Bin;
            }
            if (!SetScreenDefaults) { return; }

            if (this.sBinFlag == "Default")
            {
                this.sBin = LD.Bin;
                if (this.tbBin != null)
                {
                    this.tbBin.Text = this.sBin;
                }
            }

            if (bDefaultQty)
            {
                this.tbQuantity.Text = LD.Backorder.ToString();
            }
        }
        

    }
}
