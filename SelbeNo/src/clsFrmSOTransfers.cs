/*
 * Scans a sales order and moves its stock into the order's warehouses as one immediate warehouse
 * transfer. It moves stock from the configured source warehouse to each line's warehouse. Only
 * lines with a positive ship quantity in the stocking unit are included. The form is cleared only
 * when the posting reports no error.
 */
using System.Windows.Forms;


namespace SelbeNo
{
    public class clsFrmSOTransfers : SelbeNo.DirectForm
    {
        AskQueryClass AskQuery = new AskQueryClass();
        /// <summary>
        /// Source warehouse for every transferred line, read from configuration at load.
        /// </summary>
        string sFromWH = string.Empty;


        public clsFrmSOTransfers()
            : base(gclsInfo.eProgram.eSOTransfers)
        {
            Load += new System.EventHandler(frm_Load);
            Start("SOTransfers", "Sales Order Transfers");
        }


       void frm_Load (System.Object sender, System.EventArgs e)
       {
           if (!StartLoad()) { return; }

           this.RealTime = GlobalInfo.Info.IsYes("RealTimeInv");
           sFromWH = GlobalInfo.Info.FindInfoString("FromWarehouse", string.Empty, EProgram);

           tbSO = cChain.CreateTB(eFieldType.SO);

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
            base.Clear(ClearAll);

            cChain.ForceFocus();
        }


        /// <summary>
        /// Re-queries the order so the transfer uses current ship quantities.
        /// </summary>
        public override bool PerformPost()
        {
            Post.Clear();
            Post.RealTimeGL = RealTime;

            if (!gmdlChecks.CheckSO(tbSO))
            {
                return false;
            }

            if (!AskQuery.ParseSOQuery(tbSO.Text))
            {
                Window.mBoxError("Unable to query sales order");
                return false;
            }

            Post.WhseTransferType = gclsInfo.eWhseTransfer.eImmediate;

            // Counts the lines written to the XML, so an order with nothing to ship is rejected
            // before posting.
            int x = 0;
            gclsXML XML = Post.WhseTransferOut_XMLIn_Start();
            foreach (AskQueryClass.LineDetail LD in AskQuery.LineDetails)
            {
                if (LD.ToShipInStockingUOM > decimal.Zero)
                {
                    Post.Warehouse = sFromWH;
                    Post.DestinationWarehouse = LD.Warehouse;
                    Post.StockCode = LD.StockCode;
                    Post.Quantity = LD.ToShipInStockingUOM;
                    Post.WhseTransferIn_XMLOut_Item(XML);
                    x++;
                }
            }
            XML.Close();

            if (x == 0)
            {
                Window.mBoxError("No lines with a ship quantity on the sales order");
                return false;
            }

            // All lines go in a single transfer built from the closed XML document.
            Post.PerformWhseTransfer(XML.XMLString);
            if (!Window.mBoxPostError())
            {
                Clear(true);
            }

            return true;
        }


    }
}
