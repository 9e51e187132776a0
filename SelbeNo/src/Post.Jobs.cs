using System.Collections.Generic;

namespace SelbeNo
{
    /// <summary>
    /// Job postings: material issues and their build, labour, receipts, allocations,
    /// reservations, job creation and closing, back-flushing, inspection acceptance.
    /// </summary>
    public static partial class Post
    {
        #region Material issue

        /// <summary>
        /// Asks WIPTMI to build the issue of the job's allocated material for Quantity. The reply,
        /// an IssueDetails document of Item elements, is returned in XMLOut and kept in XMLReturn,
        /// ready to be posted as PostMaterial with PerformJobIssue(string).
        /// </summary>
        public static bool BuildJobIssue(ref string XMLOut)
        {
            gclsXML p = StartParameters();
            p.AddTag("Job", PostDetail.Job);
            p.AddTag("Quantity", PostDetail.Quantity);
            p.AddTagIfNotBlank("Operation", PostDetail.Operation);
            p.AddTag("IncludeAllocations", YesNo(PostDetail.IncludeAllocations));
            p.AddTag("IssueCompletedAllocations", YesNo(PostDetail.IssueCompletedAllocations));
            p.AddTag("IssueToMaxOutstanding", YesNo(PostDetail.IssueToMaxOutstanding));
            p.AddTag("ReturnWhenQtyIssueZero", YesNo(PostDetail.ReturnWhenQtyIssueZero));
            bool Result = Send(eSend.Build, "WIPTMI", EndParameters(p), string.Empty);
            XMLOut = sXMLOut;
            return Result;
        }

        /// <summary>
        /// Issues material to the job (WIPTMI): the components added with AddMaterial, or else the
        /// stock in the fields, against the allocation line in AlphaLine or Line.
        /// </summary>
        public static bool PerformJobIssue()
        {
            gclsXML x = StartXMLIn("PostMaterial");
            if (PostDetail.Material.Count > 0)
            {
                foreach (MaterialInfo m in PostDetail.Material)
                {
                    x.AddLevel("Item");
                    x.AddTag("Job", PostDetail.Job);
                    x.AddTag("NonStockedFlag", "N");
                    x.AddTag("Warehouse", PostDetail.Warehouse);
                    x.AddTag("StockCode", m.StockCode);
                    x.AddTag("QtyIssued", m.Quantity);
                    AddIssueBin(x, m.Bin, m.Quantity);
                    x.EndLevel();
                }
            }
            else
            {
                x.AddLevel("Item");
                x.AddTag("Job", PostDetail.Job);
                x.AddTag("NonStockedFlag", YesNo(PostDetail.Warehouse == "**"));
                x.AddTag("Warehouse", PostDetail.Warehouse);
                x.AddTag("StockCode", PostDetail.StockCode);
                AddAllocationLine(x);
                x.AddTag("QtyIssued", PostDetail.Quantity);
                x.AddTagIfNotBlank("UnitOfMeasure", PostDetail.UOM);
                x.AddTagIfNotBlank("Lot", PostDetail.Lot);
                AddIssueBin(x, PostDetail.Bin, PostDetail.Quantity);
                AddSerials(x, PostDetail);
                x.AddTagIfNotBlank("Hierarchy", PostDetail.Hierarchy);
                AddReferenceAndNote(x, PostDetail);
                x.EndLevel();
            }
            x.Close();
            return PerformJobIssue(x.XMLString);
        }

        /// <summary>
        /// Posts an issue document made elsewhere (a built issue, the plate query's reply).
        /// </summary>
        public static bool PerformJobIssue(string XMLIn)
        {
            return Send("WIPTMI", EndParameters(RealTimeGLParameters()), XMLIn);
        }

        private static void AddIssueBin(gclsXML x, string IssueBin, decimal Quantity)
        {
            if (string.IsNullOrEmpty(IssueBin))
                return;
            x.AddLevel("Bins");
            x.AddTag("BinLocation", IssueBin);
            x.AddTag("BinQuantity", Quantity);
            x.EndLevel();
        }

        /// <summary>
        /// The allocation line: the one returned by an allocation (AlphaLine) before Line.
        /// </summary>
        private static void AddAllocationLine(gclsXML x)
        {
            if (!string.IsNullOrEmpty(PostDetail.AlphaLine))
                x.AddTag("Line", PostDetail.AlphaLine);
            else if (PostDetail.Line > 0)
                x.AddTag("Line", PostDetail.Line);
        }

        #endregion

        #region Labour

        /// <summary>
        /// Asks WIPTLP to build the labour issue of the operation (the next one when the server
        /// finds the operation done). The reply, an IssueDetails document, is returned in XML and
        /// kept in XMLReturn; posted as PostLabour with PerformLaborIssue(string).
        /// </summary>
        public static bool BuildLaborIssue(ref string XML)
        {
            gclsXML p = StartParameters();
            p.AddTag("Job", PostDetail.Job);
            p.AddTagIfNotBlank("Operation", PostDetail.Operation);
            p.AddTag("Quantity", PostDetail.Quantity);
            p.AddTag("Employee", LabourEmployee());
            p.AddTag("IssueSubContractLabor", YesNo(PostDetail.IssueSubContractLabor));
            p.AddTag("Complete", YesNo(PostDetail.Complete));
            bool Result = Send(eSend.Build, "WIPTLP", EndParameters(p), string.Empty);
            XML = sXMLOut;
            return Result;
        }

        /// <summary>
        /// Posts the labour of the operation with the scrap added to the receipt (WIPTLP).
        /// </summary>
        public static bool PerformLaborIssue()
        {
            gclsXML x = StartXMLIn("PostLabour");
            x.AddLevel("Item");
            x.AddTag("Job", PostDetail.Job);
            x.AddTagIfNotBlank("Operation", PostDetail.Operation);
            x.AddTag("LEmployee", LabourEmployee());
            x.AddTagIfNotBlank("WorkCenter", PostDetail.WorkCenter);
            x.AddTagIfNotBlank("RateIndicator", PostDetail.RateIndicator);
            x.AddTag("QtyScrapped", PostDetail.ScrapQty);
            foreach (KeyValuePair<string, decimal> s in Scrap)
            {
                x.AddLevel("Scrap");
                x.AddTag("ScrapCode", s.Key);
                x.AddTag("ScrapQuantity", s.Value);
                x.EndLevel();
            }
            x.AddTag("RunTime", PostDetail.Runtime);
            x.AddTag("SetupTime", PostDetail.SetupTime);
            x.AddTag("StartupTime", PostDetail.StartupTime);
            x.AddTag("TeardownTime", PostDetail.TeardownTime);
            x.AddTag("OperCompleted", YesNo(PostDetail.Complete));
            AddReferenceAndNote(x, PostDetail);
            x.EndLevel();
            x.Close();
            return PerformLaborIssue(x.XMLString);
        }

        public static bool PerformLaborIssue(string XMLIn)
        {
            return Send("WIPTLP", EndParameters(RealTimeGLParameters()), XMLIn);
        }

        private static string LabourEmployee()
        {
            return string.IsNullOrEmpty(PostDetail.Employee) ? GlobalInfo.Info.Employee : PostDetail.Employee;
        }

        #endregion

        #region Job receipt

        /// <summary>
        /// Receipts the job's stock through the standard object WIPTJR.
        /// </summary>
        public static bool PerformJobReceipt()
        {
            return PerformJobReceipt("WIPTJR");
        }

        /// <summary>
        /// Receipts the job's stock through the object named (EDITJR also handles plates); labels
        /// are asked for with Labels, LabelCode and LabelCount.
        /// </summary>
        public static bool PerformJobReceipt(string BO)
        {
            gclsXML x = StartXMLIn("JobReceipt");
            x.AddLevel("Item");
            x.AddTag("Job", PostDetail.Job);
            x.AddTagIfNotBlank("Operation", PostDetail.Operation);
            AddStock(x, PostDetail);
            x.AddTagIfNotBlank("DestinationWarehouse", PostDetail.DestinationWarehouse);
            x.AddTagIfNotBlank("LotExpiry", PostDetail.LotExpiry);
            if (PostDetail.AutoSerial)
                x.AddTag("AutoSerial", YesNo(true));
            x.AddTagIfNotBlank("Plate", PostDetail.Plate);
            x.AddTagIfNotBlank("Basis", PostDetail.Basis);
            x.AddTag("Cost", PostDetail.Cost);
            if (PostDetail.Weight != 0)
                x.AddTag("Weight", PostDetail.Weight);
            AddLabels(x, PostDetail);
            AddReferenceAndNote(x, PostDetail);
            if (PostDetail.CFFClass != null)
                PostDetail.CFFClass.AddXML(x);
            x.EndLevel();
            x.Close();
            return Send(BO, EndParameters(RealTimeGLParameters()), x.XMLString);
        }

        /// <summary>
        /// Labels the receipt asks for, printed by the server with the receipt.
        /// </summary>
        private static void AddLabels(gclsXML x, PostDetails d)
        {
            if (!d.Labels)
                return;
            x.AddTag("Labels", YesNo(true));
            x.AddTagIfNotBlank("LabelCode", d.LabelCode);
            x.AddTag("LabelCount", d.LabelCount);
        }

        #endregion

        #region Allocation, reservation, creation, closing

        /// <summary>
        /// Allocates stock to the job (EDITJA): the components added with AddMaterial, or else the
        /// stock in the fields. The reply's Line is the allocation line made.
        /// </summary>
        public static bool PerformJobAllocation()
        {
            gclsXML x = StartXMLIn("JobAllocation");
            AddDevice(x);
            if (PostDetail.Material.Count > 0)
            {
                foreach (MaterialInfo m in PostDetail.Material)
                {
                    x.AddLevel("Item");
                    x.AddTag("Job", PostDetail.Job);
                    x.AddTag("StockCode", m.StockCode);
                    x.AddTag("Warehouse", PostDetail.Warehouse);
                    x.AddTag("Quantity", m.Quantity);
                    x.AddTagIfNotBlank("Operation", PostDetail.Operation);
                    x.EndLevel();
                }
            }
            else
            {
                x.AddLevel("Item");
                x.AddTag("Job", PostDetail.Job);
                x.AddTag("StockCode", PostDetail.StockCode);
                x.AddTag("Warehouse", PostDetail.Warehouse);
                x.AddTag("Quantity", PostDetail.Quantity);
                x.AddTagIfNotBlank("UOM", PostDetail.UOM);
                x.AddTagIfNotBlank("Operation", PostDetail.Operation);
                x.AddTagIfNotBlank("Hierarchy", PostDetail.Hierarchy);
                x.EndLevel();
            }
            x.Close();
            return Send("EDITJA", EndParameters(StartParameters()), x.XMLString);
        }

        /// <summary>
        /// Reserves stock against the job's allocation line (EDITJV).
        /// </summary>
        public static bool PerformJobReservation()
        {
            gclsXML x = StartXMLIn("JobReservation");
            AddDevice(x);
            x.AddLevel("Item");
            x.AddTag("Job", PostDetail.Job);
            AddAllocationLine(x);
            AddStock(x, PostDetail);
            x.AddTagIfNotBlank("Hierarchy", PostDetail.Hierarchy);
            AddReferenceAndNote(x, PostDetail);
            x.EndLevel();
            x.Close();
            return Send("EDITJV", EndParameters(RealTimeGLParameters()), x.XMLString);
        }

        /// <summary>
        /// Creates a job for the stock (Action "A"), or changes the quantity to make of Job
        /// (Action "C") (EDITJC). The reply's Job is the job.
        /// </summary>
        public static bool PerformJobCreate()
        {
            gclsXML x = StartXMLIn("JobCreate");
            AddDevice(x);
            x.AddLevel("Item");
            x.AddTagIfNotBlank("Action", PostDetail.Action);
            x.AddTagIfNotBlank("Job", PostDetail.Job);
            x.AddTagIfNotBlank("StockCode", PostDetail.StockCode);
            x.AddTagIfNotBlank("Warehouse", PostDetail.Warehouse);
            x.AddTag("Quantity", PostDetail.Quantity);
            x.AddTag("JobCreationUOM", PostDetail.JobCreationUOM);
            x.AddTagIfNotBlank("SalesOrder", PostDetail.SO);
            x.AddTagIfNotBlank("SalesOrderLine", PostDetail.SOLine);
            x.EndLevel();
            x.Close();
            return Send("EDITJC", EndParameters(StartParameters()), x.XMLString);
        }

        /// <summary>
        /// Closes the job (EDITJX).
        /// </summary>
        public static bool PerformJobClose()
        {
            gclsXML x = StartXMLIn("JobClose");
            AddDevice(x);
            x.AddLevel("Item");
            x.AddTag("Job", PostDetail.Job);
            AddReferenceAndNote(x, PostDetail);
            x.EndLevel();
            x.Close();
            return Send("EDITJX", EndParameters(RealTimeGLParameters()), x.XMLString);
        }

        #endregion

        #region Back-flush and inspection

        /// <summary>
        /// Receipts the made stock and issues its bill of materials (EDITBF): one level or all
        /// (BFLevel), from the entry warehouse or from IssueWarehouse (BFIssue off), with the
        /// lots and serials picked for the components.
        /// </summary>
        public static bool PerformBackFlush()
        {
            gclsXML x = StartXMLIn("BackFlush");
            AddDevice(x);
            x.AddLevel("Item");
            AddStock(x, PostDetail);
            x.AddTagIfNotBlank("Route", PostDetail.Route);
            x.AddTag("OneLevel", YesNo(PostDetail.BFLevel));
            x.AddTag("IssueFromEntryWarehouse", YesNo(PostDetail.BFIssue));
            x.AddTagIfNotBlank("IssueWarehouse", PostDetail.IssueWarehouse);
            if (LotList != null && LotList.LotList != null)
            {
                foreach (LSDetail.LotSerialDetail l in LotList.LotList)
                {
                    x.AddLevel("Component");
                    x.AddTag("StockCode", l.Component);
                    x.AddTag("Lot", l.LSInfo);
                    x.AddTag("Quantity", l.Quantity);
                    x.EndLevel();
                }
            }
            if (SerialList != null && SerialList.SerialList != null)
            {
                foreach (LSDetail.LotSerialDetail s in SerialList.SerialList)
                {
                    x.AddLevel("Component");
                    x.AddTag("StockCode", s.Component);
                    x.AddTag("SerialNumber", s.LSInfo);
                    x.AddTag("Quantity", s.Quantity);
                    x.EndLevel();
                }
            }
            AddReferenceAndNote(x, PostDetail);
            x.EndLevel();
            x.Close();
            return Send("EDITBF", EndParameters(RealTimeGLParameters()), x.XMLString);
        }

        /// <summary>
        /// Accepts WIP inspection goods (EDITWA) from a document made elsewhere (the plate
        /// query's reply).
        /// </summary>
        public static bool PerformWIPAccept(string XMLIn)
        {
            return Send("EDITWA", EndParameters(RealTimeGLParameters()), XMLIn);
        }

        #endregion
    }
}
