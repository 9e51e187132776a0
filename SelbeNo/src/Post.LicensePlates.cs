namespace SelbeNo
{
    /// <summary>
    /// License plate postings: plate masters (EDILPM), plate contents (EDILPD) and transfers to
    /// another company (EDILPT).
    /// </summary>
    public static partial class Post
    {
        /// <summary>
        /// Creates or changes plates. With Plate set, that plate is changed as Action says
        /// ("Update", "Hold", "Take"...), or made with that number; otherwise ParentPlate is the
        /// number asked for, and with neither the server numbers Quantity new plates. With a
        /// plate list, every listed plate is changed. The plates made come back as Plate
        /// elements; when no Plate was given, the first becomes ParentPlate, ready for the
        /// contents.
        /// </summary>
        public static bool PerformLPMaster()
        {
            gclsXML x = StartXMLIn("LPMaster");
            AddDevice(x);
            x.AddTagIfNotBlank("Action", PostDetail.Action);
            if (PostDetail.PlateList.Count > 0)
            {
                foreach (PlateInfo pi in PostDetail.PlateList)
                    LPMasterItem(x, pi.Plate);
            }
            else
            {
                LPMasterItem(x, string.IsNullOrEmpty(PostDetail.Plate) ? PostDetail.ParentPlate : PostDetail.Plate);
            }
            x.Close();
            bool Result = Send("EDILPM", EndParameters(StartParameters()), x.XMLString);
            if (string.IsNullOrEmpty(PostDetail.Plate) && !PostError)
            {
                string NewPlate = GetXMLTagString("Plate");
                if (NewPlate.Length > 0)
                    PostDetail.ParentPlate = NewPlate;
            }
            return Result;
        }

        private static void LPMasterItem(gclsXML x, string ThePlate)
        {
            x.AddLevel("Item");
            x.AddTagIfNotBlank("Plate", ThePlate);
            x.AddTag("Quantity", PostDetail.Quantity);
            x.AddTagIfNotBlank("Container", PostDetail.Container);
            x.AddTagIfNotBlank("Warehouse", PostDetail.Warehouse);
            x.AddTagIfNotBlank("Bin", PostDetail.Bin);
            x.AddTagIfNotBlank("StockCode", PostDetail.StockCode);
            x.AddTagIfNotBlank("Lot", PostDetail.Lot);
            x.AddTagIfNotBlank("Job", PostDetail.Job);
            x.AddTagIfNotBlank("PurchaseOrder", PostDetail.PO);
            x.AddTagIfNotBlank("SalesOrder", PostDetail.SO);
            x.AddTagIfNotBlank("SalesOrderLine", PostDetail.SOLine);
            if (PostDetail.Line > 0)
                x.AddTag("Line", PostDetail.Line);
            x.AddTagIfNotBlank("Status", PostDetail.Status);
            if (PostDetail.Weight != 0)
                x.AddTag("Weight", PostDetail.Weight);
            x.AddTagIfNotBlank("User1", PostDetail.LPMasterUser1);
            x.AddTagIfNotBlank("User2", PostDetail.LPMasterUser2);
            x.AddTagIfNotBlank("User3", PostDetail.LPMasterUser3);
            x.AddTagIfNotBlank("User4", PostDetail.LPMasterUser4);
            x.AddTagIfNotBlank("User5", PostDetail.LPMasterUser5);
            AddReferenceAndNote(x, PostDetail);
            x.EndLevel();
        }

        /// <summary>
        /// Changes the contents of ParentPlate as Action says ("Add" when blank, "Remove",
        /// "Move", "Merge"...): the listed plates and stock lines (Plate then names the plate
        /// they come from, as for a "Transfer"), or else the plate in Plate, or the stock in the
        /// fields.
        /// </summary>
        public static bool PerformLPDetail()
        {
            gclsXML x = StartXMLIn("LPDetail");
            AddDevice(x);
            x.AddTag("ParentPlate", PostDetail.ParentPlate);
            x.AddTagIfNotBlank("Action", PostDetail.Action);
            x.AddTagIfNotBlank("Job", PostDetail.Job);
            x.AddTagIfNotBlank("PurchaseOrder", PostDetail.PO);
            x.AddTagIfNotBlank("SalesOrder", PostDetail.SO);
            x.AddTagIfNotBlank("ScanCode", PostDetail.ScanCode);
            AddReferenceAndNote(x, PostDetail);
            if (PostDetail.PlateList.Count > 0)
            {
                x.AddTagIfNotBlank("Plate", PostDetail.Plate);
                foreach (PlateInfo pi in PostDetail.PlateList)
                {
                    x.AddLevel("Item");
                    x.AddTagIfNotBlank("Plate", pi.Plate);
                    x.AddTagIfNotBlank("StockCode", pi.StockCode);
                    x.AddTag("Quantity", pi.Quantity);
                    x.AddTagIfNotBlank("Lot", pi.Lot);
                    x.AddTagIfNotBlank("Serial", pi.Serial);
                    x.AddTagIfNotBlank("Action", pi.Action);
                    x.AddTagIfNotBlank("User1", pi.DetailUser1);
                    x.AddTagIfNotBlank("User2", pi.DetailUser2);
                    x.AddTagIfNotBlank("User3", pi.DetailUser3);
                    x.AddTagIfNotBlank("User4", pi.DetailUser4);
                    x.AddTagIfNotBlank("User5", pi.DetailUser5);
                    x.EndLevel();
                }
            }
            else
            {
                x.AddLevel("Item");
                x.AddTagIfNotBlank("Plate", PostDetail.Plate);
                AddStock(x, PostDetail);
                if (PostDetail.Weight != 0)
                    x.AddTag("Weight", PostDetail.Weight);
                x.AddTagIfNotBlank("User1", PostDetail.LPDetailUser1);
                x.AddTagIfNotBlank("User2", PostDetail.LPDetailUser2);
                x.AddTagIfNotBlank("User3", PostDetail.LPDetailUser3);
                x.AddTagIfNotBlank("User4", PostDetail.LPDetailUser4);
                x.AddTagIfNotBlank("User5", PostDetail.LPDetailUser5);
                x.EndLevel();
            }
            x.Close();
            return Send("EDILPD", EndParameters(StartParameters()), x.XMLString);
        }

        /// <summary>
        /// Moves the plate, or the plates of the shipment, to the company in ToCompany (EDILPT).
        /// </summary>
        public static bool PerformLPTransfer()
        {
            gclsXML x = StartXMLIn("LPTransfer");
            AddDevice(x);
            x.AddTagIfNotBlank("Plate", PostDetail.Plate);
            if (PostDetail.Shipment > 0)
                x.AddTag("Shipment", PostDetail.Shipment);
            x.AddTag("ToCompany", PostDetail.ToCompany);
            x.Close();
            return Send("EDILPT", EndParameters(StartParameters()), x.XMLString);
        }
    }
}
