/*
 * Moves a quantity of one stock code from one license plate to another. Load builds the entry
 * chain: current plate, new plate, stock code, quantity, lot and serial. PerformPost checks each
 * field in that order, stopping at the first failure, and rejects identical source and destination
 * plates. It then fills Post with a single PlateInfo line and posts it as an LP detail "Transfer".
 * After success only the stock fields are cleared, so further codes can be moved between the same
 * two plates.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;


namespace SelbeNo
{
   public class clsFrmLPStockTransfer : DirectForm
   {
      #region OnLoad
      public clsFrmLPStockTransfer() : base(gclsInfo.eProgram.eLPStockTransfer)
      {
         this.Load += new EventHandler(this.frm_Load);
         Start("LPDelStock", "LP Transfer Stock");
      }

      void frm_Load(System.Object sender, System.EventArgs e)
      {
         if(!StartLoad())
            return;

         tbLPParent = cChain.CreateTB(eFieldType.Other, "LPParent", "Current Plate", 150);

         tbLPNewParent = cChain.CreateTB(eFieldType.Other, "LPNewParent", "New Plate", 150);

         tbStdStock = cChain.CreateStockCode();

         tbQuantity = cChain.CreateQty();

         tbLot = cChain.CreateTB(eFieldType.Lot); //Need it so that we can turn it off

         tbSerial = cChain.CreateTB(eFieldType.Serial);

         EndLoad();
         
         frm_Activated(sender, e);
      }
      #endregion

      #region Clear
      internal override void Clear()
      {
         Clear(true);
      }

      /// <summary>
      /// Clear(true) also empties both plates and focuses the current plate; Clear(false) keeps the
      /// plates and focuses the stock code.
      /// </summary>
      internal override void Clear(bool ClearAll)
      {
         base.Clear(ClearAll);

         tbStdStock.Clear();

         if(ClearAll)
         {
            tbLPNewParent.Clear();

            tbLPParent.Clear();
            tbLPParent.Focus();
         }
         else
         {
            tbStdStock.Text = string.Empty;
            tbStdStock.Focus();
         }
      }
      #endregion

      #region PerformPost
      public override bool PerformPost()
      {
         Post.Clear();

         Post.Action = "Transfer";

         if(!gmdlChecks.CheckLP(tbLPParent))
            return false;

         if(!gmdlChecks.CheckLP(tbLPNewParent, true, true, true))
            return false;

         if(tbLPParent.Text == tbLPNewParent.Text)
         {
            Window.mBoxError("Source and destination plates must be different");
            // Focus returns to the new plate, since that is the field to change.
            cChain.ForceFocus(tbLPNewParent);
            return false;
         }

         if(!gmdlChecks.CheckStk(tbStdStock))
            return false;

         if(!gmdlChecks.CheckQty(tbQuantity))
            return false;

         if(!gmdlChecks.CheckLot(tbLot))
            return false;

         if(!gmdlChecks.CheckSerial(tbSerial))
            return false;

         Post.ParentPlate = tbLPNewParent.Text;

         Post.Plate = tbLPParent.Text;
         Post.PlateInfo A = default(Post.PlateInfo);
         A.StockCode = tbStdStock.Text;
         // CheckQty has already accepted this text before the conversion runs.
         A.Quantity = Convert.ToDecimal(tbQuantity.Text);
         // Lot and serial are set only when their fields are enabled; otherwise they keep their
         // default values.
         if(tbLot.Enabled)
            A.Lot = tbLot.Text;
         if(tbSerial.Enabled)
            A.Serial = tbSerial.Text;

         Post.PlateList.Add(A);

         GlobalInfo.gblMessage.ShowMessage("Updated License Plate");

         Post.PerformLPDetail();

         GlobalInfo.gblMessage.HideMessage();

         if(Window.mBoxPostError())
            return false;

         // Success keeps both plates for the next line.
         Clear(false);

         return true;
      }
      #endregion
   }
}
