/*
 * Runs a license-plate stock take. On load, program settings decide three things: whether
 * warehouse and bin fields appear, how a mismatch on them is handled, and whether each scanned
 * plate is looked up and whether it is posted at once. Each scanned plate goes through
 * HandleValidate and CheckPlate, which may look it up and verify it, and is then added to the list
 * box, with reversals prefixed "R: ". PerformPost walks the list and, for each plate, sends an
 * EDILPQ query. It posts the stock take from the XML reply and then records the take on the
 * plate's master record. The shared Post object is cleared and refilled before each lookup,
 * correction and posting.
 */
using System;
using System.Linq;
using System.Xml;
using System.Windows.Forms;

namespace SelbeNo
{
   public class clsFrmLPStockTake : DirectForm
   {
      /// <summary>
      /// Modes come from the "Whse" and "Bin" settings. Verify rejects a mismatch, Correct updates
      /// the plate silently, OpVerify asks the operator first, and Alternate accepts the plate and
      /// later substitutes the entered warehouse into the posted reply. None means the field is not
      /// created.
      /// </summary>
      enum eLPVerify
      {
         Verify,
         Correct,
         OpVerify,
         Alternate,
         None
      }

      AskQueryClass AskQuery = new AskQueryClass();
      gclsLP LP = new gclsLP();
      private eLPVerify vWhse;
      private eLPVerify vBin;

      private bool bCreateBins;
      private bool bCreateLots;
      private bool bCreateSerials;
      private bool bAddStock;
      private bool bLPTopLevel;

      /// <summary>
      /// Holds the plate text last validated, so re-validating unchanged text does not repeat the
      /// lookup, prompts and list entry. Validating any other field empties it.
      /// </summary>
      private string sLastLP = string.Empty;
      #region OnLoad

      public clsFrmLPStockTake() : base(gclsInfo.eProgram.eLPStockTake)
      {
         this.Load += new EventHandler(this.frm_Load);
         Start("LPStockTake", "LP Stock Take");
      }

      void frm_Load(System.Object sender, System.EventArgs e)
      {
         if(!StartLoad())
            return;

         ClearWH = false;
         ClearBin = false;

         bCreateBins = GlobalInfo.Info.IsYes("CreateBins", "", gclsInfo.eProgram.eLPStockTake);
         bCreateLots = GlobalInfo.Info.IsYes("CreateLots", "", gclsInfo.eProgram.eLPStockTake);
         bCreateSerials = GlobalInfo.Info.IsYes("CreateSerials", "", gclsInfo.eProgram.eLPStockTake);
         bAddStock = GlobalInfo.Info.IsYes("AddStockCodes", "", gclsInfo.eProgram.eLPStockTake);
         // Later passed to the lookup as CheckTopPlate and, inverted, to
         // AskQuery.DisableLPTopLevelRequired when posting.
         bLPTopLevel = GlobalInfo.Info.IsNotNo("LPTopLevel", "", gclsInfo.eProgram.eLPStockTake);

         SetLabelFlagandCode(eLabelFlag.NotRequired);

         // "Check" looks each plate up before listing it; "Post" also looks it up and then posts
         // immediately; anything else lists plates without a lookup.
         switch(GlobalInfo.Info.FindIfExists("Check", "", gclsInfo.eProgram.eLPStockTake, "None"))
         {
            case "Check":
               LPCheck = eLPCheck.Check;
               break;

            case "Post":
               LPCheck = eLPCheck.Post;
               break;

            default:
               LPCheck = eLPCheck.None;
               break;
         }


         switch(GlobalInfo.Info.FindInfoString("Whse", "", gclsInfo.eProgram.eLPStockTake))
         {
            case "Verify":
               vWhse = eLPVerify.Verify;
               break;

            case "Correct":
               vWhse = eLPVerify.Correct;
               break;

            case "Operator":
               vWhse = eLPVerify.OpVerify;
               break;

            case "Alternate":
               vWhse = eLPVerify.Alternate;
               break;

            default:
               vWhse = eLPVerify.None;
               break;
         }

         switch(GlobalInfo.Info.FindInfoString("Bin", "", gclsInfo.eProgram.eLPStockTake))
         {
            case "Verify":
               vBin = eLPVerify.Verify;
               break;

            case "Correct":
               vBin = eLPVerify.Correct;
               break;

            case "Operator":
               vBin = eLPVerify.OpVerify;
               break;

            // The bin switch has no "Alternate" case, so that value leaves the bin field out
            // entirely.
            default:
               vBin = eLPVerify.None;
               break;
         }

         // These text boxes exist only when a verify mode is set, and later code tests them for
         // null.
         if(vWhse != eLPVerify.None)
            tbStdWhse = cChain.CreateTB(eFieldType.Warehouse);

         if(vBin != eLPVerify.None)
            tbBin = cChain.CreateTB(eFieldType.Bin);

         tbLP = cChain.CreateTB(eFieldType.Plate);

         //Create list box
         System.Windows.Forms.Panel p = AddListBox("Selected LPs");

         // In Post mode each plate is posted as soon as it is scanned, so the list panel is
         // collapsed to zero height.
         if(LPCheck == eLPCheck.Post)
            p.Height = 0;

         //Pause validating after direct scan until after new command is received just in case another direct scan command
         // comes in such as when the serial number is set after the primary item is put in validating
         cChain.MoveAfterDirectScan = true;

         if(LabelFlag != eLabelFlag.NotRequired)
            cbReprint = cChain.CreateCB("Reprint", "Reprint Label?");

         cChain.ValidatePlate += new ControlChain.ValidateEventHandler(HandleValidate);

         EndLoad();

         frm_Activated(sender, e);
      }
      #endregion

      #region Clear
      internal override void Clear()
      {
         Clear(true);
      }

      internal override void Clear(bool ClearAll)
      {
         base.Clear(ClearAll);

         if(ClearAll)
         {
            if(tbStdWhse != null)
               tbStdWhse.Clear();

            if(tbBin != null)
               tbBin.Clear();
         }

         tbLP.Clear();

         cChain.SetFirstFocus();
      }
      #endregion
      #region Validate Control

      public void HandleValidate(string Name, ref bool Cancel)
      {
         if(this.Name != gmdlMain.CurrentForm)
            return;

         // The lookup runs only when the plate text has changed since it was last validated; a
         // failed check cancels validation.
         if(Name == "tbLP")
         {
            if(tbLP.Text != sLastLP)
            {
               Cancel = !CheckPlate();
               sLastLP = tbLP.Text;
            }
         }
         else
            sLastLP = string.Empty;
      }
      #endregion

      #region Check Plate Number
      private bool CheckPlate()
      {
         if(!gmdlChecks.CheckLP(tbLP))
            return true;

         string Plate = tbLP.Text.Trim();

         if(OnList(Plate))
         {
            Window.mBoxError("Already on the list");

            return false;
         }

         bool Reverse = false;

         // A lookup happens only in Check or Post mode, and it may set Reverse when the operator
         // chooses to reverse a take already in process.
         if(LPCheck != eLPCheck.None && !LookupLP(tbLP.Text, ref Reverse))
            return false;

         // The "R: " marker is three characters long; PerformOnePost strips it with Substring(3)
         // and posts a reversal.
         if(Reverse)
            AddToList("R: " + Plate);
         else
            AddToList(Plate);


         tbLP.Clear();

         // PerformPost re-enters CheckPlate only when tbLP is not empty. Clearing tbLP first keeps
         // the Post-mode call from checking the same plate twice.
         if(LPCheck == eLPCheck.Post)
            PerformPost();
         else
            tbLP.Focus();

         return true;
      }
      #endregion

      #region LookupLP
      private bool LookupLP(string Plate, ref bool Reverse)
      {
         GlobalInfo.gblMessage.ShowMessage(LP.ShowMesssage(Plate));

         // This prevents values from an earlier plate from leaking into a correction posted by
         // CheckItem.
         Post.Clear();

         // CheckItem compares against AskQuery.Warehouse and AskQuery.Bin, so the lookup must fill
         // this same AskQuery instance.
         if(LP.AskQuery == null)
            LP.AskQuery = AskQuery;

         LP.CheckActive = true;
         LP.CheckStock = true;
         LP.CheckStockTake = true;
         LP.CheckTopPlate = bLPTopLevel;
         LP.CheckWarehouse = true;

         bool Result = LP.LookupLP(Plate);

         GlobalInfo.gblMessage.HideMessage();

         // When a take is already in process (SYSPRO 7 or later), answering Yes overrides a failed
         // lookup and marks the plate for reversal. No, the default button, rejects the plate.
         if(LP.StockTakeInProcess && GlobalInfo.Info.SYSPROVersion >= 7)//Then reverse it
         {
            if(MessageBoxF.Show("Stock take in process for license plate - Reverse?", "Stock Take",
               MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
               Result = true;
               Reverse = true;
            }
            else
               return false;
         }

         if(!Result)
         {
            Window.mBoxError(LP.ErrorMessage, LP.ErrorHeader(Plate));
            return false;
         }

         // The warehouse is checked before the bin, and a warehouse failure skips the bin check.
         if(Result && tbStdWhse != null)
            Result = CheckItem(vWhse, tbStdWhse.Text, AskQuery.Warehouse, "Warehouse");

         if(Result && tbBin != null)
            Result = CheckItem(vBin, tbBin.Text, AskQuery.Bin, "Bin");

         return Result;
      }

      /// <summary>
      /// Returns true for None, for Alternate or when the entered value matches the plate. Verify
      /// shows an error and fails. Correct, and OpVerify after a Yes, update the plate master with
      /// the entered value. Example: in Correct mode, bin "B2" is entered and the plate says "B1",
      /// so Post.Bin becomes "B2" and an "Update" is posted; the result is true unless the post
      /// reports an error.
      /// </summary>
      private bool CheckItem(eLPVerify vCheck, string Info, string LPInfo, string Message)
      {
         if(vCheck == eLPVerify.None)
            return true;

         if(vCheck == eLPVerify.Alternate)
            return true;

         if(Info == LPInfo)
            return true;

         if(vCheck == eLPVerify.Verify)
         {
            Window.mBoxError("Mismatch on " + Message + " - LP marked as " + LPInfo);
            return false;
         }

         if(vCheck == eLPVerify.OpVerify)
         {
            if(MessageBoxF.Show("Mismatch on " + Message + " - LP marked as " + LPInfo + GlobalInfo.CrLf +
                               "Allow correction?", "LP Stock Take",
                               MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
               return false;
         }

         Post.Clear();
         Post.Plate = tbLP.Text;

         // Only the exact text "Bin" updates the bin; any other message updates the warehouse.
         if(Message == "Bin")
            Post.Bin = Info;
         else
            Post.Warehouse = Info;

         Post.Action = "Update";

         Post.PerformLPMaster();

         return !Window.mBoxPostError();
      }
      #endregion

      #region PerformPost
      /// <summary>
      /// A plate still in tbLP is checked and listed first, then each listed entry is posted
      /// through PerformOnePost. Clear(false) keeps the warehouse and bin for the next batch.
      /// </summary>
      public override bool PerformPost()
      {
         Post.Clear();

         if(tbLP.NotEmpty)
            CheckPlate();

         if(lbList.Items.Count > 0)
         {
            // The loop index is 1-based, hence the I - 1 item index.
            for(int I = 1; I <= lbList.Items.Count; I++)
            {
               Post.Plate = lbList.Items[I - 1].ToString();

               PerformOnePost();
            }
         }

         GlobalInfo.gblMessage.HideMessage();

         if(cbReprint != null)
         {
            if(cbReprint.Checked)
            {
               Post.Plate = tbLPParent.Text;

               // A fixed label flag prints the form's label code; otherwise the container code
               // from Post is used.
               if(LabelFlag == eLabelFlag.Fixed)
                  Post.LabelCode = LabelCode;
               else
                  Post.LabelCode = Post.Container;

               Post.PerformEDISCL();
            }
         }

         Clear(false);

         return true;
      }

      private void PerformOnePost()
      {
         bool Reverse = false;

         // Example: the entry "R: P100" becomes plate "P100" and is posted as a reversal.
         if(Post.Plate.StartsWith("R:"))
         {
            Reverse = true;
            Post.Plate = Post.Plate.Substring(3);
         }

         string sName = "License Plate - " + Post.Plate;

         GlobalInfo.gblMessage.ShowMessage("Checking " + sName);

         AskQuery.DisableLPTopLevelRequired = !bLPTopLevel;

         gclsXML SysproXML;

         if(Reverse)
            SysproXML = AskQuery.LPQuery(Post.Plate, "ReverseStockTake");
         else
            SysproXML = AskQuery.LPQuery(Post.Plate, "StockTake");

         // The raw reply is parsed below and, unchanged or rewritten, becomes the stock take
         // payload passed to PerformStockTake.
         string Result = GlobalInfo.SYSPRO.Query("EDILPQ", SysproXML.XMLString);

         XmlDocument Doc = new XmlDocument();
         XmlNodeList DocXML;

         // A reply that cannot be parsed shows its error and this plate is not posted.
         try
         {
            Doc.Load(new System.IO.StringReader(Result));
         }
         catch(Exception ex)
         {
            GlobalInfo.gblMessage.HideMessage();
            Window.mBoxError(ex.Message, sName);
            return;
         }

         // Any ErrorDescription element marks a failed query; the first one is shown and the plate
         // is skipped.
         DocXML = Doc.GetElementsByTagName("ErrorDescription");

         GlobalInfo.gblMessage.HideMessage();

         if(DocXML.Count > 0)
         {
            Window.mBoxError(DocXML.Item(0).InnerXml, sName);
            return;
         }

         //Now that we have the answer, update the whse
         GlobalInfo.gblMessage.ShowMessage("Performing Stock Take - " + Post.Plate);

         DocXML = Doc.GetElementsByTagName("WarehouseCode");

         // Post.Warehouse takes the plate's own warehouse from the first WarehouseCode element,
         // before any Alternate substitution.
         Post.Warehouse = DocXML.Item(0).InnerXml;

         // Every child of that element is overwritten with the entered warehouse, and Doc is
         // re-serialized so the stock take posts into that warehouse.
         if(vWhse == eLPVerify.Alternate)
         {
            XmlNode TheXML = DocXML.Item(0).FirstChild;

            while(TheXML != null)
            {
               TheXML.InnerText = tbStdWhse.Text.Trim();

               TheXML = TheXML.NextSibling;
            }
            Result = Doc.OuterXml;
         }

         Post.CreateBins = bCreateBins;
         Post.CreateLots = bCreateLots;
         Post.CreateSerials = bCreateSerials;

         Post.PerformStockTake(Result);

         // When adding stock codes is enabled and the error says a code is missing from the stock
         // take, the operator may add it through a "StockTakeAdd" query. The same payload is then
         // retried if that selection reports no errors or warnings.
         if(bAddStock && Post.ErrorMessage.Contains("not in stock take table"))
         {
            if(MessageBoxF.Show(Post.ErrorMessage + GlobalInfo.CrLf + "Add stock code(s) to stock take?", "Stock Take",
               MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
               SysproXML = AskQuery.LPQuery(Post.Plate, "StockTakeAdd");

               Post.PerformSelectStockTake(GlobalInfo.SYSPRO.Query("EDILPQ", SysproXML.XMLString));

               if(!Post.ErrorsOrWarning)
                  Post.PerformStockTake(Result);
            }
         }

         // A failed stock take stops here, so the plate master is not marked as taken.
         if(Window.mBoxPostError(sName))
            return;

         Post.Action = "Take";

         if(Reverse)
            Post.Action = "ReverseTake";

         Post.PerformLPMaster();

         Window.mBoxPostError(sName);
      }
      #endregion
   }
}
