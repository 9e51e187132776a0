using System;
using System.Windows.Forms;
using System.Drawing;

namespace SelbeNo
{
    //-------------------------------------------------------------
    //developer note: Use this window as the launch point for adding
    //query screems that use custom queries
    //Try to encapsulate all UI like combo boxes within the appropriate form
    //instead of gfrmMain.  Make sure all member variables are private and properties exist that
    //control their setting and getting.  Do not allow other forms to set the control's (like drop down items)
    //directly, let the form do that when needed

    public class gfrmQuery : FormBase
    {
        //this class exposes a neat query class that allows you to add modular bits for custom queries
        public TextBoxStyled QueryTextBox;
        private AskQueryClass AskQuery = new AskQueryClass();
        public string LookupCode = string.Empty;
        public string Warehouse = string.Empty;
        public string Selected = string.Empty;
        public bool AcceptResponse;
        private bool bActive;
        private bool bMaximized;
        private bool FormLoaded;
        public enum eQueryType
        {
            None = 0,
            StockCode,
            Bin,
            Warehouse,
            SalesOrder,
            PurchaseOrder,
            LotNumber,
            Job,
            Serial,
            LPSummary,
            LPDetail,
            LPList,
            LPListBySO,
            LPStockCode,
            RecommendedBin,
            FIFOBuckets,
            WhereUsed,
            DispatchNote,
            PalletCarton,
            Customer,
            StockCodeWithLot,
            Shipment,
        };

        public string XSL
        {
            get
            {
                return Query.XSL;
            }
            set
            {
                Query.XSL = value;
            }
        }

        public eQueryType QueryType
        {
            get
            {
                return Query.QueryType;
            }
            set
            {
                Query.QueryType = value;
            }
        }

        internal override void ProcessInput(string Scan)
        {
            string idInfo = Scan;
            //used for special requirement scanning users
            //6/10/12: changed code so that fixed ID's match identical cases for the four most commonly scanned types
            if (idInfo.Length >= 3)
            {
                // A prefix counts only when the first character is '<' and the third is '>', so a
                // three-character tag with a single letter or digit between them, such as "<B>";
                // the length check above keeps Substring(2, 1) from throwing on shorter scans.
                if (idInfo.StartsWith("<") && idInfo.Substring(2, 1) == ">")
                {
                    // A tagged scan passes with its tag removed only when the tag fits the current
                    // query type; any other tag, including an unknown one, clears the input so
                    // nothing is posted. Untagged scans pass through unchanged.
                    switch (idInfo.Substring(0, 3))
                    {
                        case "<B>":
                            if (QueryType == eQueryType.Bin)
                            {
                                idInfo = idInfo.Substring(3);
                            }
                            else
                            {
                                idInfo = string.Empty;
                            }
                            break;
                        case "<S>":
                            if (QueryType == eQueryType.StockCode)
                            {
                                idInfo = idInfo.Substring(3);
                            }
                            else
                            {
                                idInfo = string.Empty;
                            }
                            break;
                        case "<O>":
                            // An order tag is accepted by sales order, license plate list by sales
                            // order and dispatch note queries alike.
                            if (QueryType == eQueryType.SalesOrder || QueryType == eQueryType.LPListBySO || QueryType == eQueryType.DispatchNote)
                            {
                                idInfo = idInfo.Substring(3);
                            }
                            else
                            {
                                idInfo = string.Empty;
                            }
                            break;

                        case "<U>":
                            // Dispatch note queries take both "<O>" and "<U>" tagged codes.
                            if (QueryType == eQueryType.PurchaseOrder || QueryType == eQueryType.DispatchNote)
                            {
                                idInfo = idInfo.Substring(3);
                            }
                            else
                            {
                                idInfo = string.Empty;
                            }
                            break;
                        case "<Q>":
                            // "<Q>" is always dropped, whatever the query type.
                            idInfo = string.Empty;
                            break;
                        case "<L>":
                            if (QueryType == eQueryType.LotNumber)
                            {
                                idInfo = idInfo.Substring(3);
                            }
                            else
                            {
                                idInfo = string.Empty;
                            }
                            break;
                        case "<1>":
                            // "<1>" feeds the three license plate views but not LPListBySO or
                            // LPStockCode.
                            if (QueryType == eQueryType.LPDetail || QueryType == eQueryType.LPList || QueryType == eQueryType.LPSummary)
                            {
                                idInfo = idInfo.Substring(3);
                            }
                            else
                            {
                                idInfo = string.Empty;
                            }
                            break;
                        default:
                            idInfo = string.Empty;
                            break;
                    }
                }
            }

            // An empty result, whether from a blank scan or a rejected tag, leaves the text box
            // untouched and runs no query.
            if (!string.IsNullOrEmpty(idInfo))
            {
                Query.tbInfo.Text = idInfo;

                //adjust lookup to allow naked product code to translate to stock code
                if (QueryType == eQueryType.StockCode)
                {
                    // When the scanned value resolves through the code lookup, the stock code it
                    // maps to replaces the raw scan before the query is posted.
                    if (GlobalInfo.Codes.Lookup(idInfo))
                    {
                        Query.tbInfo.Text = GlobalInfo.Codes.StockCode;
                    }
                }

                // The query is posted only while the text box keeps the name "tbInfo".
                if (Query.tbInfo.Name == "tbInfo")
                {
                    Query.PostQuery();
                }
            }
        }

        private delegate void CallSetFocus();

        private void frm_Activated(object sender, System.EventArgs e)
        {
            Query.Visible = true;
            // Activated can fire repeatedly; the rest runs once per activation, and bActive is
            // cleared again in Deactivate.
            if (bActive) { return; }
            // The query control is reset only when arriving from a different form, so returning
            // from a dialog keeps the current results.
            if (gmdlMain.CurrentForm != this.Name)
            {
                gmdlMain.CurrentForm = this.Name;
                Query.ResetForm();
            }
            bActive = true;
            Query.ResizeAll(ClientSize);
            Selected = string.Empty;

            //handle external scan form, query forms should not open like this otherwise
            if (LookupCode.Length > 0)
            {
                Query.tbInfo.Text = LookupCode;
                LookupCode = string.Empty;
                Query.PostQuery();
            }
            else
            {
                AcceptResponse = false;
            }
            //adjust focus timing to the activated event to restore the cursor
            CallSetFocus SetFocusDelegate = new CallSetFocus(SetFocus);
            // Focus is posted through BeginInvoke so it is applied after the Activated handling
            // completes.
            this.BeginInvoke(SetFocusDelegate);
        }

        private void SetFocus()
        {
            Query.tbInfo.Focus();
        }

        private void frm_Deactivate(object sender, System.EventArgs e)
        {
            bActive = false;
            NetworkStatus.Image = null;
            // The selection is copied out on deactivate so callers can read Selected after the
            // form loses focus.
            Selected = Query.Selected;
        }

        private void frm_Load(object sender, System.EventArgs e)
        {
            // Load setup runs only once, even if Load is raised again.
            if (!FormLoaded)
            {
                Window.GlobalFormSetup(this);
                gmdlMenus.AddHelp(this);
                gmdlMenus.AddContextMenu(this);
                bMaximized = Window.Restore(this);
                FormLoaded = true;
            }
        }

        public gfrmQuery() : base(GlobalInfo.gblProgram)
        {
            //Activation and formatting events.
            this.VisibleChanged += frm_VisibleChanged;
            this.ResizeEnd += frm_ResizeEnd;
            this.Resize += frm_Resize;
            this.Activated += frm_Activated;
            this.Load += frm_Load;
            this.Deactivate += frm_Deactivate;

            this.InitializeComponent();
        }

        //method that matches ResizeEnd event type
        private void frm_ResizeEnd(object sender, System.EventArgs e)
        {
            // Size is saved only while active, so resizes during setup or while inactive are not
            // stored.
            if (!bActive) { return; }
            Window.Save(this);
        }

        //method that matches Resize event type
        private void frm_Resize(object sender, System.EventArgs e)
        {
            if (!bActive) { return; }
            // Saves the window state and then refits the query control to the new client area.
            Window.Save(this, ref bMaximized);
            Query.ResizeAll(ClientSize);
        }

        // This method matches the VisibleChanged event type.
        private void frm_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                // You need to check the state Maximized by yourself !!
                // (The parent form may save the status of the parent form,
                //  but yours cannot...)
                bMaximized = Window.Restore(this);
                // This is because the form
                // just changed from invisible to visible.
            }
        }

        // The rest of this class is auto-generated.
        #region " Windows Form Designer generated code "
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.
        //Do not modify it using the code editor.
        private System.ComponentModel.IContainer components;  // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.
        //Do not modify it using the code editor.
        internal gcntlQuery Query;

        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.Query = new gcntlQuery(this);
            this.SuspendLayout();
            //
            //wbResults
            //
            this.Query.Location = new System.Drawing.Point(0, 0);
            this.Query.Name = "wbResults";
            this.Query.Closed += (s, e) => { DialogResult = System.Windows.Forms.DialogResult.OK; Close(); };
            //
            //gfrmQuery
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96.0F, 96.0F);
            this.AutoScroll = false;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Query.Size = this.ClientSize;
            this.Controls.Add(this.Query);
            this.Name = "gfrmQuery";
            this.Text = GlobalInfo.Translation.Translate("Query");
            this.PerformLayout();
            this.ResumeLayout(false);
        }

        private const string URL_PREFIX = "";
        #endregion
    }
}
