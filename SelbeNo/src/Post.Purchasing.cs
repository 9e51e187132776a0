using System.Collections.Generic;

namespace SelbeNo
{
    /// <summary>
    /// Purchasing postings: receipts from purchase orders (one line, or the lines saved first)
    /// and requisitions.
    /// </summary>
    public static partial class Post
    {
        #region Purchase order receipt

        /// <summary>
        /// Lines saved with SavePOReceipt, posted together by the next PerformPOReceipt.
        /// </summary>
        private static List<PostDetails> SavedReceipts = new List<PostDetails>();

        /// <summary>
        /// Keeps the current line for a receipt of several lines; the screen then clears it.
        /// </summary>
        public static void SavePOReceipt()
        {
            PostDetails Line = new PostDetails();
            PostDetail.CopyTo(Line);
            SavedReceipts.Add(Line);
        }

        /// <summary>
        /// True while saved lines wait to be posted.
        /// </summary>
        public static bool SaveActive()
        {
            return SavedReceipts.Count > 0;
        }

        public static void ClearSave()
        {
            SavedReceipts.Clear();
        }

        /// <summary>
        /// Receipts the purchase order (PORTOR): the saved lines when there are any, else the
        /// current one. Inspection and the ledger code set on the current line after the lines
        /// were saved apply to them all.
        /// </summary>
        public static bool PerformPOReceipt()
        {
            gclsXML x = StartXMLIn("POReceipt");
            if (SaveActive())
            {
                foreach (PostDetails d in SavedReceipts)
                    POReceiptItem(x, d);
            }
            else
            {
                POReceiptItem(x, PostDetail);
            }
            x.Close();
            return PerformPOReceipt(x.XMLString);
        }

        /// <summary>
        /// Posts a receipt document made elsewhere (the plate query's reply).
        /// </summary>
        public static bool PerformPOReceipt(string XMLIn)
        {
            return Send("PORTOR", EndParameters(RealTimeGLParameters()), XMLIn);
        }

        private static void POReceiptItem(gclsXML x, PostDetails d)
        {
            x.AddLevel("Item");
            x.AddTag("PurchaseOrder", d.PO);
            if (d.Line > 0)
                x.AddTag("Line", d.Line);
            AddStock(x, d);
            x.AddTagIfNotBlank("DestinationWarehouse", d.DestinationWarehouse);
            x.AddTagIfNotBlank("LotExpiry", d.LotExpiry);
            if (d.AutoSerial)
                x.AddTag("AutoSerial", YesNo(true));
            x.AddTag("Inspection", YesNo(d.Inspection || PostDetail.Inspection));
            x.AddTagIfNotBlank("LedgerCode", string.IsNullOrEmpty(d.LedgerCode) ? PostDetail.LedgerCode : d.LedgerCode);
            x.AddTagIfNotBlank("Grn", d.GRN);
            AddLabels(x, d);
            AddReferenceAndNote(x, d);
            if (d.CFFClass != null)
                d.CFFClass.AddXML(x);
            x.EndLevel();
        }

        #endregion

        #region Requisition

        /// <summary>
        /// Adds a line to the requisition in PO (EDITRQ), as the requisition user; a blank
        /// requisition is made by the server and returned as Requisition.
        /// </summary>
        public static bool PerformReqRequest()
        {
            gclsXML x = StartXMLIn("Requisition");
            AddDevice(x);
            x.AddLevel("Item");
            x.AddTagIfNotBlank("Requisition", PostDetail.PO);
            x.AddTag("User", PostDetail.User);
            x.AddTag("Password", PostDetail.Password);
            x.AddTagIfNotBlank("Supplier", PostDetail.Supplier);
            AddStock(x, PostDetail);
            AddReferenceAndNote(x, PostDetail);
            x.EndLevel();
            x.Close();
            return Send("EDITRQ", EndParameters(StartParameters()), x.XMLString);
        }

        #endregion
    }
}
