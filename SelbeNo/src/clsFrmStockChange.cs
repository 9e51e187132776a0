/*
 * Implements the stock code change form, which moves a quantity from an old stock code to a new
 * one in the same warehouse. frm_Load reads the program's settings into the fields below and
 * builds the input chain from them. PerformPost checks every field, then reads the old code's bin
 * and cost. It then posts an issue from the old code as a negative adjustment and posts the same
 * quantity back under the new code, either as an adjustment or as a receipt. Clear resets the
 * fields between postings.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace SelbeNo
{
    internal class clsFrmStockChange : DirectForm
    {
        /// <summary>
        /// Shared query builder; GetCurrentBinAndCost sets IncludeBins on it and nothing here turns
        /// it off, so later queries in the session also ask for bins.
        /// </summary>
        AskQueryClass AskQuery = new AskQueryClass();
        /// <summary>
        /// Setting read in frm_Load: a value starting with "C" requires the old code's single
        /// current bin, and one starting with "D" posts to sBinDefault; either one stops the bin
        /// field from being created.
        /// </summary>
        string sBinOption = string.Empty;
        string sBinDefault = string.Empty;
        /// <summary>
        /// When set, the new warehouse and bin fields are created and the posting of the new code
        /// goes to that destination.
        /// </summary>
        bool bAskWhBin = false;
        string sReceiptType = "Receipt";
        bool bQueryBucket = false;
        SelbeNo.myControls.StockTextBox tbOldStock;
        SelbeNo.myControls.StockTextBox tbNewStock;
        SelbeNo.myControls.myTextbox tbNewBin;
        SelbeNo.myControls.myTextbox tbNewWhse;

        internal override void Clear()
        {
            this.Clear(true);
        }

        /// <summary>
        /// ClearAll empties the warehouse and starts the chain there; otherwise the warehouse is
        /// kept so the next change starts at the old code. Serial-first scanning overrides both and
        /// always starts at the serial field.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            Post.Clear();

            this.ClearTB(this.tbSerial);
            this.ClearTB(this.tbOldStock);
            this.ClearTB(this.tbQuantity);
            this.ClearTB(this.tbNewStock);
            this.ClearTB(this.tbLot);
            this.ClearTB(this.tbBin);
            this.ClearNoteAndReference(ClearAll);

            if (ClearAll)
            {
                this.tbStdWhse.Clear();
                this.cChain.ToFocus = this.tbStdWhse;
            }
            else
            {
                this.cChain.ToFocus = this.tbOldStock;
            }

            if (GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eSerial)
            {
                this.tbStdWhse.Clear();
                this.cChain.ToFocus = this.tbSerial;
            }

            this.cChain.ForceFocus();
        }

        /// <summary>
        /// Returns false at the first failed check or posting, leaving the fields as typed so the
        /// user can correct them.
        /// </summary>
        public override bool PerformPost()
        {
            Post.Clear();
            if (!gmdlChecks.CheckStk(this.tbNewStock, false)) return false;

            // Read between the new-code check and the old-code check, so the comparison at the
            // next serial test makes both codes share one serial setting.
            gclsStockCodes.eSerials eSerialSettings = GlobalInfo.StockLookup.Serials;

            if (!gmdlChecks.CheckWH(this.tbStdWhse)) return false;
            if (!gmdlChecks.CheckStk(this.tbOldStock)) return false;

            if (this.tbNewStock.Text.Trim() == this.tbOldStock.Text.Trim())
            {
                Window.mBoxError("Stock codes must be different", "Validation");
                this.tbNewStock.Focus();
                return false;
            }

            if (GlobalInfo.StockLookup.Serials != eSerialSettings)
            {
                Window.mBoxError("Stock codes serial setting do not match", "Validation");
                this.tbNewStock.Focus();
                return false;
            }

            if (!gmdlChecks.CheckQty(this.tbQuantity)) return false;

            if (Post.Quantity < 1)
            {
                Window.mBoxError("Invalid Quantity", "Validation");
                this.tbQuantity.Focus();
                return false;
            }

            // Get cost & current bin
            if (!this.GetCurrentBinAndCost())
            {
                Window.mBoxError("There was a problem querying current informaton!", "Validation");
                return false;
            }

            // Validate mandatory
            if ((this.sBinOption.StartsWith("C"))
                && string.IsNullOrEmpty(Post.Bin))
            {
                Window.mBoxError("No current bin informaton found!", "Validation");
                return false;
            }

            if (!gmdlChecks.CheckBin(this.tbBin))
            {
                return false;
            }

            if (this.sBinOption.StartsWith("D")) Post.Bin = this.sBinDefault;


            // Lot
            if (!gmdlChecks.CheckLot(this.tbLot)) return false;

            // Validate destination
            if (!gmdlChecks.CheckDestinationWH(this.tbNewWhse)) return false;
            if (!gmdlChecks.CheckDestinationBin(this.tbNewBin, Post.DestinationWarehouse)) return false;

            if (!gmdlChecks.CheckRef(this.tbReference)) return false;
            if (!gmdlChecks.CheckNote(this.tbNote)) return false;

            // Serial
            if (!gmdlChecks.CheckSerial(this.tbSerial)) return false;
            if (!string.IsNullOrEmpty(this.tbSerial.Text))
            {
                Post.AddSerial(this.tbSerial.Text, Post.Quantity);
            }

            // Check new warehouse, is stock code stocked there?
            if (!this.CheckStockInWhse())
            {
                // A query failure may already have shown an error, so the generic message only
                // appears when no error text is set.
                if (string.IsNullOrEmpty(GlobalInfo.SYSPRO.ErrorString))
                {
                    Window.mBoxError("New stock code not stocked in whse", "Validation");
                }
                return false;
            }


            // Querying bucket for new code
            if (this.bQueryBucket)
            {
                Post.PerformBucketQuery();
                if (Window.mBoxPostError()) return false;
            }

            // Isssue from
            Post.Quantity = -Post.Quantity;
            if (!Post.PerformINVTMA()) return false;
            if (Window.mBoxPostError()) return false;

            // Receipt to
            Post.Quantity = -Post.Quantity;
            // Only codes with a serial setting other than None post the serial data between the
            // two movements.
            if (GlobalInfo.StockLookup.Serials != gclsStockCodes.eSerials.None)
            {
                if (!Post.PerformEDIGSP()) return false;
            }
            if (Window.mBoxPostError()) return false;

            // Makes sure tbNewStock works
            if (!gmdlChecks.CheckStk(this.tbNewStock)) return false;

            // Either a receipt or an ISS
            if (this.bAskWhBin)
            {
                Post.Warehouse = Post.DestinationWarehouse;
                Post.Bin = Post.DestinationBin;
            }

            // Tags a non-empty note with the old code, so "Relabel" for old code A100 becomes
            // "Relabel - A100"; an empty note stays empty.
            if (!string.IsNullOrEmpty(Post.Notation)) Post.Notation = Post.Notation + " - " + this.tbOldStock.Text;

            // A receipt type starting with "A" books the new code as a positive adjustment; any
            // other value books a receipt.
            if (this.sReceiptType.StartsWith("A"))
            {
                if (!Post.PerformINVTMA()) return false;
            }
            else
            {
                if (!Post.PerformReceipt()) return false;
            }

            // A post error keeps the entries and returns to the warehouse; success clears all but
            // the warehouse for the next change.
            if (Window.mBoxPostError())
            {
                this.tbStdWhse.Focus();
            }
            else
            {
                this.Clear(false);
            }
            this.cChain.LastVisible = true;

            return true;
        }
        private bool CheckStockInWhse()
        {
            // Query to see if stock code is stocked in warehouse
            GlobalInfo.gblMessage.ShowMessage("Checking StockCode/Warehouse");
            string q = GlobalInfo.SYSPRO.Query("INVQRY", AskQuery.STKQuery(this.tbNewStock.Text, Post.Warehouse).XMLString);
            if (Window.mBoxCommError()) return false;

            // Does stockcode exist in warehouse?
            XmlDocument xDoc = new XmlDocument();
            try
            {
                xDoc.Load(new StringReader(q));
            }
            catch
            {
                return false;
            }
            // True when the reply holds at least one Warehouse element; a reply that fails to
            // parse counts as not stocked.
            return !(xDoc.GetElementsByTagName("Warehouse").Count == 0);

        }

        /// <summary>
        /// Sets Post.Bin and Post.Cost from the old code's query reply, and returns false on a
        /// comms error, an empty reply or XML that fails to parse.
        /// </summary>
        public bool GetCurrentBinAndCost()
        {
            // Query current bin
            GlobalInfo.gblMessage.ShowMessage("Checking current bin");
            AskQuery.IncludeBins = true;
            string q = GlobalInfo.SYSPRO.Query("INVQRY", AskQuery.STKQuery(this.tbOldStock.Text, Post.Warehouse).XMLString);
            if (Window.mBoxCommError()) return false;
            if (string.IsNullOrEmpty(q)) return false;

            XmlDocument xDoc = new XmlDocument();
            try
            {
                xDoc.Load(new StringReader(q));
            }
            catch
            {
                return false;
            }

            // If there's more than one bin, don't care
            XmlNodeList xNodeList = xDoc.GetElementsByTagName("Bin");
            // With zero or several bins Post.Bin keeps its earlier value, so the "C" check in
            // PerformPost can reject the posting.
            if (xNodeList.Count == 1)
            {
                Post.Bin = xNodeList.Item(0).InnerText;
            }

            // Store
            xNodeList = xDoc.GetElementsByTagName("Current");
            // Cost is the first Current element of the reply, parsed as a decimal.
            Post.Cost = decimal.Parse(xNodeList.Item(0).InnerText);
            return true;
        }

        private void frm_Load(object sender, System.EventArgs e)
        {
            // Creation order sets the order in which fields are visited in the chain.
            if (!this.StartLoad()) return;

            // Bin options variable
            this.sBinOption = GlobalInfo.Info.FindInfoString("BinOption", string.Empty, this.EProgram);
            this.sBinDefault = GlobalInfo.Info.FindInfoString("BinDefault", string.Empty, this.EProgram);
            this.bAskWhBin = GlobalInfo.Info.IsYes("AskWhBin", string.Empty, this.EProgram);
            this.sReceiptType = GlobalInfo.Info.FindInfoString("ReceiptType", string.Empty, this.EProgram);
            this.bQueryBucket = GlobalInfo.Info.IsYes("QueryBucket", string.Empty, this.EProgram);

            // ADD controls
            if (GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eSerial) this.tbSerial = this.cChain.CreateTB(eFieldType.Serial);
            this.tbStdWhse = this.cChain.CreateTB(eFieldType.Warehouse);
            this.cChain.AddLastButton(this.tbStdWhse.Parent);
            this.tbOldStock = this.cChain.CreateStockCode(string.Empty, "Old Code");
            this.tbQuantity = this.cChain.CreateQty();
            // The bin field is only asked for when bins are in use and the bin option does not
            // supply the bin itself.
            if ((GlobalInfo.Info.Bins)
                && (!this.sBinOption.StartsWith("D"))
                && (!this.sBinOption.StartsWith("C")))
            {
                this.tbBin = this.cChain.CreateTB(eFieldType.Bin);
            }
            this.tbNewStock = this.cChain.CreateStockCode("tbNewStock", "New Code");
            // After a serial lookup, focus moves to the new code.
            this.cChain.AfterSerialLookup = this.tbNewStock;

            if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eSerial) this.tbSerial = this.cChain.CreateTB(eFieldType.Serial);

            this.tbLot = this.cChain.CreateTB(eFieldType.Lot);
            if (this.bAskWhBin)
            {
                this.tbNewWhse = this.cChain.CreateTB(eFieldType.Warehouse, "NewWhse", "New Warehouse");
                this.tbNewBin = this.cChain.CreateTB(eFieldType.Bin, "NewBin", "New Bin");
            }
            this.tbReference = this.cChain.CreateTB(eFieldType.Reference);
            this.tbNote = this.cChain.CreateTB(eFieldType.Notation);

            // continue add form
            this.Controls.Add(this.cChain.AddButtons());
            gmdlMenus.AddQueries(this);
            gmdlMenus.AddModules(this);
            gmdlMenus.AddHelp(this);
            gmdlMenus.AddContextMenu(this);

            this.imgSignal = NetworkStatus.CreateImage();
            this.Controls.Add(this.imgSignal);

            this.bMaximized = Window.Restore(this);

            this.Activated += new EventHandler(this.frm_Activated);
            // Run once now as well as on every later activation.
            this.frm_Activated(sender, e);
        }
    
        public clsFrmStockChange() : base (gclsInfo.eProgram.eStockCodeChange)
        {
            this.Load += new EventHandler(this.frm_Load);

            // The Load handler is attached before Start so the form's controls get built when it
            // loads.
            this.Start("StockChange", "Stock Code Change");
        }
    }
}
