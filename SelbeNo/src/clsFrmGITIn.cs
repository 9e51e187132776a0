/*
 * Receives goods in transit into the destination warehouse of a GIT reference. When the operator
 * leaves the reference field, tbRef_Validating calls LoadGIT, which queries INVQGT and caches each
 * open line, lot and serial quantity in Lines, along with the source and target warehouses.
 * PerformPost checks the entry fields, picks a cached line, and posts the warehouse transfer. It
 * then lowers that line's cached quantity, optionally prints labels, and clears the screen. Lines,
 * sCurRef and bLastRefHadOneLine are shared between these steps, so a reference must be validated
 * before anything can be posted.
 */
using System;
using System.Windows.Forms;
using System.Xml;
namespace SelbeNo
{
    class clsFrmGITIn : DirectForm
    {
        /// <summary>
        /// The parameterless form always does a full reset, including the reference, both
        /// warehouses and the note.
        /// </summary>
        internal override void Clear()
        {
            Clear(true);
        }
        /// <summary>
        /// The reference and warehouses survive only when bStickyRef is set and the last reference
        /// had more than one open line, so a multi-line GIT can be received line by line without
        /// rescanning. ClearAll=true wipes them regardless.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            Post.Clear();
            // Example: bStickyRef true and bLastRefHadOneLine false keeps the reference; after a
            // one-line reference the condition is true and the reference is emptied.
            if (!bStickyRef || bLastRefHadOneLine)
            {
                tbReference.Clear();
                tbStdWhse.Clear();
                tbToWhse.Clear();
            }
            // ClearTB is used for fields that are not always created: tbLine exists only when
            // bAskLine is set, and tbBin only when the bin option does not start with "D".
            ClearTB(tbLine);
            tbStdStock.Clear();
            tbQuantity.Clear();
            ClearTB(tbBin);
            ClearTB(tbSerial);
            ClearTB(tbLot);
            if (ClearAll)
            {
                tbReference.Clear();
                tbStdWhse.Clear();
                tbToWhse.Clear();
                tbNote.Clear();
            }
            // Bins are re-evaluated against the destination warehouse, because its field may just
            // have been emptied.
            cChain.CheckBinsByWhse(tbToWhse, tbBin);
            cChain.SetFirstFocus(true);
        }
        /// <summary>
        /// The checks run in screen order and each returns false on bad input, so the first failure
        /// aborts with focus left on that field. On success the transfer is posted and the cached
        /// Lines entry is reduced.
        /// </summary>
        public override bool PerformPost()
        {
            Post.Clear();
            // GIT stock leaves the source warehouse and is received into the warehouse in
            // tbToWhse.
            Post.Warehouse = tbStdWhse.Text;
            Post.DestinationWarehouse = tbToWhse.Text;
            if (!gmdlChecks.CheckStk(tbStdStock))
                return false;
            // When the stock field is disabled (a one-line reference), its trimmed text is copied
            // into Post here.
            if (!tbStdStock.Enabled)
                Post.StockCode = tbStdStock.Trimmed;
            if (!gmdlChecks.CheckQty(tbQuantity, true))
                return false;
            if (!gmdlChecks.CheckBin(tbBin, Post.DestinationWarehouse))
                return false;
            // A bin option starting with "D" means no bin field was created, so the configured
            // default bin is posted instead.
            if (sBinOption.StartsWith("D"))
                Post.Bin = sBinDefault;
            if (!gmdlChecks.CheckSerial(tbSerial))
                return false;
            if (!gmdlChecks.CheckLot(tbLot))
                return false;
            if (!gmdlChecks.CheckRef(tbReference))
                return false;
            if (!gmdlChecks.CheckNote(tbNote))
                return false;
            if (tbSerial.NotEmpty)
                Post.AddSerial(tbSerial.Text, Post.Quantity);
            Post.RealTimeGL = bRealTime;
            Post.WhseTransferType = gclsInfo.eWhseTransfer.eIn;
            // This default message is shown when nothing matches; it is replaced when a matching
            // line exists but holds less than the quantity entered.
            string sMessage = "Unable to find open GIT line for stock code";
            int iIndex = 0;
            // With bAskLine the operator types the GIT line number; otherwise the line is found by
            // searching the cached Lines.
            if (bAskLine)
            {
                if (!GlobalInfo.TryParseInt32(tbLine.Text))
                {
                    Window.mBoxError("Invalid GIT line number");
                    tbLine.Focus();
                    return false;
                }
                Post.Line = Convert.ToInt32(tbLine.Text);
            }
            else
            {
                for (iIndex = 0; iIndex <= Lines.Count - 1; iIndex++)
                {
                    if (Lines[iIndex].StockCode == Post.StockCode && Lines[iIndex].Lot == Post.Lot && Lines[iIndex].Serial == Post.Serial && Lines[iIndex].Quantity > 0m)
                    {
                        if (tbQuantity.Quantity > Lines[iIndex].Quantity)
                        {
                            sMessage = "Quantity entered over GIT quantity of " + Lines[iIndex].Quantity.ToString("#.###");
                        }
                        else
                        {
                            Post.Line = Lines[iIndex].Line;
                            // Breaking leaves iIndex on the chosen entry, which is used after
                            // posting to reduce its cached quantity.
                            break;
                        }
                    }
                }
            }
            // A line number of zero is treated as no match.
            if (Post.Line == 0)
            {
                Window.mBoxError(sMessage);
                tbStdStock.Focus();
                return false;
            }
            Post.PerformWhseTransfer();
            cChain.LastVisible = true;
            // A true result from mBoxPostError is treated as a failed post: nothing is cleared and
            // focus returns to the first available entry field.
            if (Window.mBoxPostError())
            {
                if ((tbLine != null))
                    tbLine.Focus();
                else if (tbStdStock.Enabled)
                    tbStdStock.Focus();
                else
                    tbQuantity.Focus();
            }
            else
            {
                // LineInfo is a struct, so the list element must be copied out, changed and
                // written back; assigning to Lines[iIndex].Quantity directly does not compile.
                // Example: 10 outstanding, 4 posted leaves 6, so the next search sees 6 without
                // requerying.
                LineInfo info = Lines[iIndex];
                info.Quantity -= Post.Quantity;
                Lines[iIndex] = info;
                if (bLabels)
                {
                    // Labels are printed for the receiving warehouse, so Post.Warehouse is
                    // switched to the destination before the label request.
                    Post.LabelType = "GIT";
                    gmdlChecks.CheckQty(tbQuantity);
                    Post.Warehouse = Post.DestinationWarehouse;
                    if (tbLabelCode != null)
                        Post.LabelCode = tbLabelCode.Text;
                    if (tbLabelQty != null && GlobalInfo.TryParseInt32(tbLabelQty.Text))
                        Post.LabelCount = Convert.ToInt32(tbLabelQty.Text);
                    Post.PerformEDISCL();
                    Window.mBoxPostError();
                }
                gmdlBins.UpdateSerialLocation();
                // Clear(false) lets a sticky multi-line reference stay on screen for the next
                // line.
                Clear(false);
            }
            return true;
        }
        /// <summary>
        /// When set, the GIT line field is created and PerformPost reads the line number from it
        /// instead of searching Lines.
        /// </summary>
        private bool bAskLine;
        myControls.myTextbox tbLine;
        myControls.myTextbox tbToWhse;
        /// <summary>
        /// Loaded from the RealTimeInv setting and passed to Post.RealTimeGL on every post.
        /// </summary>
        private bool bRealTime;
        /// <summary>
        /// bLots and bSerials decide whether the lot and serial fields are enabled when a reference
        /// has several lines; LoadGIT sets both.
        /// </summary>
        private bool bLots;
        private bool bSerials;
        /// <summary>
        /// The last reference successfully loaded; validation requeries only when the typed
        /// reference differs from it.
        /// </summary>
        private string sCurRef;
        /// <summary>
        /// Warehouses from the last loaded reference, copied into the disabled warehouse fields on
        /// validation.
        /// </summary>
        private string sCurFromWH;
        private string sCurToWh;
        /// <summary>
        /// One entry per receivable line, lot or serial, with its outstanding quantity, reduced
        /// locally after each successful post.
        /// </summary>
        private System.Collections.Generic.List<LineInfo> Lines;
        /// <summary>
        /// Determines if bin will be changable or if it will be set to the defualt bin
        /// </summary>
        private string sBinOption;
        /// <summary>
        /// Bin posted when sBinOption starts with "D".
        /// </summary>
        private string sBinDefault;
        /// <summary>
        /// Set when the Labels setting is "Yes" or "Operator"; triggers a label request after each
        /// successful post.
        /// </summary>
        private bool bLabels;
        /// <summary>
        /// Together with bLastRefHadOneLine, decides whether Clear keeps the reference between
        /// posts.
        /// </summary>
        bool bStickyRef = true;
        bool bLastRefHadOneLine;
        /// <summary>
        /// Only the Load handler is attached here, so all fields are built later in frm_Load.
        /// </summary>
        public clsFrmGITIn() : base(gclsInfo.eProgram.eWhseTransfers)
        {  
            Load += frm_Load;
            Start("GITIn", "Warehouse Transfers");
        }
        /// <summary>
        /// One receivable quantity of a GIT line; Lot and Serial hold empty strings when the entry
        /// is not lot or serial tracked.
        /// </summary>
        private struct LineInfo
        {
            public int Line;
            public string StockCode;
            public decimal Quantity;
            public string Serial;
            public string Lot;
        }
        /// <summary>
        /// Reads the settings, builds every field through cChain, resets the cached reference state
        /// and then runs the activation handler once.
        /// </summary>
        private void frm_Load(object sender, EventArgs e)
        {
            // If StartLoad fails, no fields are built.
            if (!StartLoad())
                return;
            bRealTime = GlobalInfo.Info.IsYes("RealTimeInv");
            sBinOption = GlobalInfo.Info.FindInfoString("BinOption", "", gclsInfo.eProgram.eGITTransferIn);
            sBinDefault = GlobalInfo.Info.FindInfoString("BinDefault", "", gclsInfo.eProgram.eGITTransferIn);
            GlobalInfo.Info.LookupCommonParameters(EProgram);
            tbReference = cChain.CreateTB(eFieldType.Other, string.Empty, "GIT Ref:");
            cChain.AddLastButton((Panel)tbReference.Parent);
            if (bAskLine)
                tbLine = cChain.CreateTB(eFieldType.Other, "Line", "GIT Line:", 50);
            tbStdWhse = cChain.CreateTB(eFieldType.Warehouse);
            tbStdWhse.Enabled = false;
            Window.SetFieldBkgrd(tbStdWhse);
            tbToWhse = cChain.CreateTB(eFieldType.Warehouse, "ToWhse", "To Whse:");
            tbToWhse.Enabled = false;
            Window.SetFieldBkgrd(tbToWhse);
            // The configured first-scan field is created before the stock code and the other
            // tracking field after it, so both serial and lot fields always exist.
            switch (GlobalInfo.Info.FirstScan)
            {
                case gclsInfo.eFirstScan.eSerial:
                    tbSerial = cChain.CreateTB(eFieldType.Serial);
                    cChain.CheckSerialZeroOK = true;
                    break;
                case gclsInfo.eFirstScan.eLot:
                    tbLot = cChain.CreateTB(eFieldType.Lot);
                    break;
            }

            // Pre places controls, stock code doesn't need focus

            tbStdStock = cChain.CreateStockCode();
            tbStdStock.Enabled = false;
            Window.SetFieldBkgrd(tbStdStock);
            if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eSerial)
                tbSerial = cChain.CreateTB(eFieldType.Serial);
            if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eLot)
                tbLot = cChain.CreateTB(eFieldType.Lot);
            tbQuantity = cChain.CreateQty();
            tbStdStock.Qty = tbQuantity;
            // A bin field exists only when the default-bin option is off.
            if (!sBinOption.StartsWith("D"))
                tbBin = cChain.CreateTB(eFieldType.Bin);
            // "Yes" turns labels on without an operator label code; "Operator" also adds a label
            // code field; any other value leaves labels off.
            switch (GlobalInfo.Info.FindInfoString("Labels", "", gclsInfo.eProgram.eGITTransferIn))
            {
                case "Yes":
                    {
                        bLabels = true;
                        break;
                    }
                case "Operator":
                    {
                        bLabels = true;
                        tbLabelCode = cChain.CreateTB(eFieldType.Other, "LabelCode", "Label");
                        break;
                    }
            }
            // A label count field is added only when labels are on and LabelQty is set to "Ask".
            if (bLabels && GlobalInfo.Info.IsValue("Ask", "LabelQty", "", gclsInfo.eProgram.eGITTransferIn))
                tbLabelQty = cChain.CreateTB(eFieldType.Other, "LabelQty", "Label Qty");
            tbNote = cChain.CreateTB(eFieldType.Notation);
            Controls.Add(cChain.AddButtons());
            cChain.AutoPost = GlobalInfo.Info.IsYes("AutoPost", string.Empty, EProgram);
            gmdlMenus.AddQueries(this);
            gmdlMenus.AddModules(this);
            gmdlMenus.AddHelp(this);
            gmdlMenus.AddContextMenu(this);
            imgSignal = NetworkStatus.CreateImage();
            Controls.Add(imgSignal);
            // The reset runs before the cache fields are initialised; a full Clear does not touch
            // Lines.
            Clear();
            sCurRef = string.Empty;
            sCurFromWH = string.Empty;
            sCurToWh = string.Empty;
            Lines = new System.Collections.Generic.List<LineInfo>();
            bMaximized = Window.Restore(this);
            // The handler is attached for later activations and also called once now, because the
            // form is already being activated.
            Activated += frm_Activated;
            frm_Activated(sender, e);
        }
        /// <summary>
        /// The property swaps the Validating handler whenever a new textbox is assigned, so only
        /// the current reference field is hooked.
        /// </summary>
        myControls.myTextbox withEventsField_tbRef;
        myControls.myTextbox tbReference
        {
            get { return withEventsField_tbRef; }
            set
            {
                if (withEventsField_tbRef != null)
                {
                    withEventsField_tbRef.Validating -= tbRef_Validating;
                }

                withEventsField_tbRef = value;
                if (withEventsField_tbRef != null)
                {
                    withEventsField_tbRef.Validating += tbRef_Validating;
                }
            }
        }
        /// <summary>
        /// An empty reference is accepted without a lookup. A changed reference is reloaded; an
        /// unchanged one reuses the cached Lines, which already reflect earlier posts. Setting
        /// e.Cancel keeps focus in the reference field.
        /// </summary>
        private void tbRef_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (tbReference.Empty)
                return;
            string sNewRef = tbReference.Text.Trim();
            if (sNewRef != sCurRef)
            {
                if (!LoadGIT(sNewRef))
                {
                    e.Cancel = true;
                    return;
                }
            }
            // This also fires when a reference was loaded earlier but all of its cached quantity
            // has since been received.
            if (Lines.Count == 0)
            {
                MessageBox.Show("No open lines for GIT reference", "GIT Reference Query", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                e.Cancel = true;
                tbReference.Text = string.Empty;
                Clear();
                return;
            }
            tbStdWhse.Text = sCurFromWH;
            tbToWhse.Text = sCurToWh;
            tbStdStock.Clear();
            tbSerial.Clear();
            tbLot.Clear();
            tbQuantity.Clear();
            // A single open line fills stock, serial, lot and quantity and locks them, so the
            // operator only confirms the quantity. Example: 12.5 outstanding shows "12.5".
            if (Lines.Count == 1)
            {
                bLastRefHadOneLine = true;
                tbStdStock.Enabled = false;
                tbStdStock.BackColor = GlobalInfo.gblInfoColor;
                tbStdStock.Text = Lines[0].StockCode;
                tbSerial.Enabled = false;
                tbSerial.BackColor = GlobalInfo.gblInfoColor;
                tbSerial.Text = Lines[0].Serial;
                tbLot.Enabled = false;
                tbLot.BackColor = GlobalInfo.gblInfoColor;
                tbLot.Text = Lines[0].Lot;
                tbQuantity.Text = Lines[0].Quantity.ToString("#.###");
                cChain.Stock_Lookup();
                cChain.ToFocus = tbQuantity;
            }
            else
            {
                // With several lines the operator scans the stock code; serial and lot are enabled
                // according to what LoadGIT found.
                bLastRefHadOneLine = false;
                tbStdStock.Clear();
                tbStdStock.Enabled = true;
                Window.SetFieldBkgrd(tbStdStock);
                tbSerial.Clear();
                tbSerial.Enabled = bSerials;
                Window.SetFieldBkgrd(tbSerial);
                tbLot.Clear();
                tbLot.Enabled = bLots;
                Window.SetFieldBkgrd(tbLot);
                cChain.ToFocus = tbStdStock;
            }
            cChain.CheckBinsByWhse(tbToWhse, tbBin);
            cChain.ForceFocus();
        }

        /// <summary>
        /// Sends INVQGT a query keyed on GtrReference that excludes completed transfers and lines
        /// and includes lot and serial detail. An empty reply or a failed XML parse shows a
        /// warning, empties the reference and returns false, leaving Lines and sCurRef unchanged so
        /// the next attempt queries again.
        /// </summary>
        public bool LoadGIT(string Ref)
        {
            GlobalInfo.gblMessage.Message = "Checking GIT Reference";
            GlobalInfo.gblMessage.ShowMessage();
            var XML = new gclsXML();
            XML.AddLevel("Query");
            XML.AddLevel("Key");
            XML.AddTag("GtrReference", Ref);
            XML.EndLevel();
            XML.AddLevel("Option");
            XML.AddTag("IncludeWarehouseTransfers", "Y");
            XML.AddTag("IncludeSupplyChainTransfers", "Y");
            XML.AddTag("IncludeCompletedTransfers", "N");
            XML.AddTag("IncludeZeroOutstanding", "N");
            XML.AddTag("IncludeCompletedLines", "N");
            XML.AddTag("IncludeTransactions", "N");
            XML.AddTag("IncludeLotSerial", "Y");
            XML.AddTag("IncludeFifoBuckets", "N");
            XML.Close();
            string sReturn = GlobalInfo.SYSPRO.Query("INVQGT", XML.XMLString);
            GlobalInfo.gblMessage.HideMessage();
            if (sReturn.Length == 0)
            {
                MessageBox.Show(GlobalInfo.SYSPRO.ErrorString, "GIT Reference Query", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                tbReference.Text = string.Empty;
                return false;
            }
            var Doc = new XmlDocument();
            try
            {
                Doc.Load(new System.IO.StringReader(sReturn));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "GIT Reference Query", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                tbReference.Text = string.Empty;
                return false;
            }
            // The cache is replaced only after a reply has parsed.
            Lines.Clear();
            sCurRef = Ref;
            string sStockCode = string.Empty;
            string sLot = string.Empty;
            string sSerial = string.Empty;
            decimal dQty = 0m;
            var iLine = 0;
            bLots = true;
            bSerials = true;
            // Walks GoodsInTransitQuery, then each GoodsInTransitItem, then its warehouses and
            // GoodsInTransitDetail elements; any other element names are ignored.
            foreach (XmlNode Node in Doc)
            {
                if (Node.Name == "GoodsInTransitQuery")
                {
                    foreach (XmlNode Node2 in Node.ChildNodes)
                    {
                        if (Node2.Name == "GoodsInTransitItem")
                        {
                            foreach (XmlNode Node3 in Node2.ChildNodes)
                            {
                                switch (Node3.Name)
                                {
                                    // If several items come back, the warehouses of the last one
                                    // remain.
                                    case "SourceWarehouse":
                                        {
                                            sCurFromWH = Node3.InnerText;
                                            break;
                                        }
                                    case "TargetWarehouse":
                                        {
                                            sCurToWh = Node3.InnerText;
                                            break;
                                        }
                                    // Each detail supplies the line number, stock code and
                                    // outstanding quantity, followed by any lot or serial
                                    // sub-items that split that quantity.
                                    case "GoodsInTransitDetail":
                                        {
                                            foreach (XmlNode Node4 in Node3.ChildNodes)
                                            {
                                                switch (Node4.Name)
                                                {
                                                    case "Line":
                                                        {
                                                            iLine = Convert.ToInt32(Node4.InnerText);
                                                            break;
                                                        }
                                                    case "StockCode":
                                                        {
                                                            sStockCode = Node4.InnerText;
                                                            break;
                                                        }
                                                    case "OutstandingQty":
                                                        {
                                                            dQty = Convert.ToDecimal(Node4.InnerText);
                                                            break;
                                                        }
                                                    case "LotTransferItem":
                                                        {
                                                            foreach (XmlNode Node5 in Node4.ChildNodes)
                                                            {
                                                                switch (Node5.Name)
                                                                {
                                                                    case "Lot":
                                                                        {
                                                                            sLot = Node5.InnerText;
                                                                            break;
                                                                        }
                                                                    case "QtyOutstanding":
                                                                        {
                                                                            dQty = Convert.ToDecimal(Node5.InnerText);
                                                                            break;
                                                                        }
                                                                }
                                                            }

                                                            if (dQty > 0m)
                                                            {
                                                                LineInfo info = default(LineInfo);
                                                                info.Line = iLine;
                                                                info.StockCode = sStockCode;
                                                                info.Quantity = dQty;
                                                                info.Lot = sLot;
                                                                info.Serial = string.Empty;
                                                                Lines.Add(info);
                                                                sLot = string.Empty;
                                                                dQty = 0m;
                                                                bLots = true;
                                                            }

                                                            break;
                                                        }
                                                    // Serial items are handled like lots, giving one
                                                    // entry per serial with a positive outstanding
                                                    // quantity.
                                                    case "SerialTransferItem":
                                                        {
                                                            foreach (XmlNode Node5 in Node4.ChildNodes)
                                                            {
                                                                switch (Node5.Name)
                                                                {
                                                                    case "Serial":
                                                                        {
                                                                            sSerial = Node5.InnerText;
                                                                            break;
                                                                        }
                                                                    case "QtyOutstanding":
                                                                        {
                                                                            dQty = Convert.ToDecimal(Node5.InnerText);
                                                                            break;
                                                                        }
                                                                }
                                                            }

                                                            if (dQty > 0m)
                                                            {
                                                                LineInfo info = default(LineInfo);
                                                                info.Line = iLine;
                                                                info.StockCode = sStockCode;
                                                                info.Quantity = dQty;
                                                                info.Lot = string.Empty;
                                                                info.Serial = sSerial;
                                                                Lines.Add(info);
                                                                sLot = string.Empty;
                                                                dQty = 0m;
                                                                bSerials = true;
                                                            }

                                                            break;
                                                        }
                                                }
                                            }

                                            // For an untracked line dQty still holds
                                            // OutstandingQty here, so a single entry with empty
                                            // lot and serial is added.
                                            if (dQty > 0m)
                                            {
                                                LineInfo info = default(LineInfo);
                                                info.Line = iLine;
                                                info.StockCode = sStockCode;
                                                info.Quantity = dQty;
                                                info.Lot = string.Empty;
                                                info.Serial = string.Empty;
                                                Lines.Add(info);
                                            }

                                            break;
                                        }
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }
    }
}
