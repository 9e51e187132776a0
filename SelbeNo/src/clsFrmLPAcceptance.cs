/*
 * Records finished cartons produced from a scanned component roll against a sales order, and books
 * them in the ERP as job issues, job receipts, license plates and pallets. Scanned prefix codes
 * fill the operator, chart, line and plate fields, and code "D" starts posting. CheckSODetails
 * runs LookupSO to load the order line, stock weights and carton and pallet counters, then finds
 * or creates the job. PerformActualPost uses that shared state to issue the roll weight to the
 * job, receive the product, and either build one plate per carton or route the unit to the reject
 * warehouse. Many fields are written by LookupSO and the scan handlers and read later by the
 * posting methods, so the lookup must succeed before any post.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using SelbeNo.myControls;

namespace SelbeNo
{
    /// <summary>
    /// A scanner-driven form. Its fields carry order, stock and counter state from the order lookup
    /// and the code scans into the posting methods.
    /// </summary>
    public class clsFrmLPAcceptance : DirectForm
    {
        /// <summary>
        /// Selects lot or serial validation for the roll in CheckRoll, and decides whether the
        /// issue carries a serial allocation.
        /// </summary>
        private enum Tracking : int { Serial, LotTraceable };
        private enum eInputType : int { CartonLP, PalletLP };
        /// <summary>
        /// With Weight, the job receipt quantity becomes the scale weight times the unit count, not
        /// cartons times units.
        /// </summary>
        private enum FinishedUnit : int { One, Weight };

        private myTextbox tbLine;
        private myTextbox tbCustom1;
        private myTextbox tbCustom2;
        private myTextbox tbCustom3;
        private myTextbox tbCustom4;
        private myTextbox tbCustom5;
        private myTextbox tbReject;
        private myTextbox tbSplice;
        private myTextbox tbSpliceLength;
        private QuantityTextBox tbWeight;

        /// <summary>
        /// A single query helper shared by the order, stock, job and plate lookups. Each caller
        /// reads its parsed values straight after its own parse call, so those values belong to the
        /// most recent query.
        /// </summary>
        private AskQueryClass AskQuery = new AskQueryClass();

        /// <summary>
        /// Used with bSOChecked so that CheckSODetails can skip a second lookup when the same order
        /// number is still in the field.
        /// </summary>
        private string sLastSO = string.Empty;
        private string sLastJob = string.Empty;

        /// <summary>
        /// dQtyToMake is the order line quantity in stocking units. dQtyToMakeOnJob is the job
        /// quantity, and CheckRounding uses it as its divisor.
        /// </summary>
        private decimal dQtyToMake;
        private decimal dQtyToMakeOnJob;
        private string Job = string.Empty;
        private string Customer = string.Empty;
        private string CustomerName = string.Empty;
        private string StockCode = string.Empty;
        private string SO = string.Empty;
        private string SOLine = string.Empty;
        /// <summary>
        /// Together with SO, it is the key used for every order-level custom form write in
        /// ProcessGood and JobCreate.
        /// </summary>
        private string SOInitLine = string.Empty;
        private string PO = string.Empty;

        private string Warehouse = string.Empty;
        /// <summary>
        /// Holds the pallet plate last written to the order. ProcessGood compares it with
        /// Palletize.PalletPlate and rewrites the pallet fields only when the two differ.
        /// </summary>
        private string sPPlate = string.Empty;
        private string sCPlate = string.Empty;
        private string sLastCode = string.Empty;
        private string sChart = string.Empty;
        private string sLine = string.Empty;
        private string sMillMaterial = string.Empty;
        private string sMillWH = string.Empty;
        /// <summary>
        /// Filled by the "N" scan code. CheckPlate searches existing plates by it, and
        /// CreateProductLP stores it as User1 on each new plate.
        /// </summary>
        private string sTempPlate = string.Empty;
        private decimal dVariance;
        private decimal dStandard;
        private decimal dCore;
        private decimal dLength;
        /// <summary>
        /// Acceptable carton weight range including cores, set in LookupSO and checked by
        /// WeightMinMax.
        /// </summary>
        private decimal dMin;
        private decimal dMax;
        private decimal dRejMin;
        private decimal dRejMax;
        /// <summary>
        /// Reject count read from the job custom form. ProcessReject1 writes this value plus one
        /// back.
        /// </summary>
        private decimal dRejQty;
        private string sEBCU = string.Empty;
        private string sOperator = string.Empty;
        /// <summary>
        /// When false, the quantity panel is disabled and tmpQty stays at 1, so each post handles
        /// one unit.
        /// </summary>
        private bool bAskQty = true;
        private string sBasis = string.Empty;
        /// <summary>
        /// iCtnQty is units per carton and iPltQty is cartons per pallet. iPltCnt is the running
        /// pallet number, iFinQty counts finished units on the order, iCtnCnt is the current carton
        /// number, iCtnMax is the total cartons on the order, iCtnLast counts cartons on the
        /// current pallet, and iPltCtnMax is the expected carton count for this pallet.
        /// </summary>
        private int iCtnQty;
        private int iPltQty;
        private int iPltCnt;
        private int iFinQty;
        private int iCtnCnt;
        private int iCtnMax;
        private int iCtnLast;
        private int iPltCtnMax;

        private string sCompWhse = string.Empty;
        private string sCompName = string.Empty;
        private string sCompStock = string.Empty;
        private string sFinBin = string.Empty;
        private string sFinWhse = string.Empty;
        private string sFinLPContainer = string.Empty;
        private string sFinLPLabel = string.Empty;
        private string sRejWhse = string.Empty;
        private string sRejLPContainer = string.Empty;
        private string sPalletLPContainer = string.Empty;
        private string sPalletLPLabel = string.Empty;
        private string sSOJobCFF = string.Empty;
        private string sSOFinishedQtyCFF = string.Empty;
        private string sSOPalletLPCFF = string.Empty;
        private string sSOPalletCntCFF = string.Empty;
        private string sSOLastCTNCFF = string.Empty;
        private string sSOCartonPlateCFF = string.Empty;
        private string sJobRejectCFF = string.Empty;
        private string sJobSOCFF = string.Empty;
        private string sSTKVarianceCFF = string.Empty;
        private string sSTKCoreCFF = string.Empty;
        private string sSTKCartonQtyCFF = string.Empty;
        private string sSTKPalletQtyCFF = string.Empty;
        private string sSTKLengthCFF = string.Empty;
        private string sJobQtyDesc = string.Empty;
        /// <summary>
        /// Becomes "ORDLIN" when the SOCustomFormsOption setting is Line. In that case LookupSO
        /// also reads the order custom forms at the line's index.
        /// </summary>
        private string sSOCFFType = "ORD";
        private string sScale = string.Empty;

        private bool bSOChecked;
        /// <summary>
        /// Guard used by DoPost, so that a second "D" scan during a post is ignored.
        /// </summary>
        private bool bInProcess;
        private bool bAttachJobs;
        private Tracking RollTracking;
        private FinishedUnit FinUnit;
        /// <summary>
        /// tmpAlloc is the roll's net weight after cores. tmpMillQty is the quantity issued for the
        /// current roll, and DoAllocation also reads it.
        /// </summary>
        private decimal tmpAlloc;
        private decimal tmpMillQty;
        private decimal tmpWeight;
        private decimal tmpQty;
        private bool bSplice;
        private decimal dDefaultVariance;
        private bool bSOCFOptionLine;
        private bool bAskSOLine;

        /// <summary>
        /// Registers frm_Load before Start runs, so that configuration and control setup happen on
        /// load.
        /// </summary>
        public clsFrmLPAcceptance()
            : base(gclsInfo.eProgram.eLPAcceptance)
        {
            this.Load += new EventHandler(this.frm_Load);
            this.Start("LPAcceptance", "LP Acceptance");
        }

        /// <summary>
        /// Reads the settings into fields, creates the input chain in entry order, and hooks the
        /// scan events.
        /// </summary>
        void frm_Load(object sender, EventArgs e)
        {
            // If the base load step fails, the form does no setup of its own.
            if (this.StartLoad() == false) return;

            string sTemp = GlobalInfo.Info.FindInfoString("CompType", string.Empty, this.EProgram);
            RollTracking = Tracking.Serial;
            if (sTemp == "LotTraceable")
                RollTracking = Tracking.LotTraceable;

            sTemp = GlobalInfo.Info.FindInfoString("FinishedUnit", string.Empty, this.EProgram);
            FinUnit = FinishedUnit.One;
            if (sTemp == "Weight")
                FinUnit = FinishedUnit.Weight;

            this.sCompWhse = GlobalInfo.Info.FindIfExists("CompWhse", this.EProgram, this.sCompWhse);
            this.sCompName = GlobalInfo.Info.FindIfExists("CompName", this.EProgram, this.sCompName);
            this.sCompStock = GlobalInfo.Info.FindIfExists("CompStock", this.EProgram, this.sCompStock);
            this.sFinBin = GlobalInfo.Info.FindIfExists("FinishedBin", this.EProgram, this.sFinBin);
            this.sFinWhse = GlobalInfo.Info.FindIfExists("FinishedWhse", this.EProgram, this.sFinWhse);
            this.sFinLPContainer = GlobalInfo.Info.FindIfExists("FinishedLPContainer", this.EProgram, this.sFinLPContainer);
            this.sFinLPLabel = GlobalInfo.Info.FindIfExists("FinishedLPLabel", this.EProgram, this.sFinLPLabel);
            this.sRejWhse = GlobalInfo.Info.FindIfExists("RejectWhse", this.EProgram, this.sRejWhse);
            this.sRejLPContainer = GlobalInfo.Info.FindIfExists("RejectLPContainer", this.EProgram, this.sRejLPContainer);
            this.sPalletLPContainer = GlobalInfo.Info.FindIfExists("PalletLPContainer", this.EProgram, this.sPalletLPContainer);
            // The pallet container and label are pushed into Palletize as soon as they are read,
            // because ProcessGood builds pallets through it.
            Palletize.PalletType = this.sPalletLPContainer;
            this.sPalletLPLabel = GlobalInfo.Info.FindIfExists("PalletLPLabel", this.EProgram, this.sPalletLPLabel);
            Palletize.PalletLabel = this.sPalletLPLabel;
            // The custom form field names come from universal settings rather than this program's
            // own settings.
            this.sSOJobCFF = GlobalInfo.Info.FindIfExists("CFF", "SOJob", gclsInfo.eProgram.eUniversal, this.sSOJobCFF);
            this.sSOFinishedQtyCFF = GlobalInfo.Info.FindIfExists("CFF", "SOFinished", gclsInfo.eProgram.eUniversal, this.sSOFinishedQtyCFF);
            this.sSOPalletLPCFF = GlobalInfo.Info.FindIfExists("CFF", "SOPalletLP", gclsInfo.eProgram.eUniversal, this.sSOPalletLPCFF);
            this.sSOPalletCntCFF = GlobalInfo.Info.FindIfExists("CFF", "SOPalletCount", gclsInfo.eProgram.eUniversal, this.sSOPalletCntCFF);
            this.sSOLastCTNCFF = GlobalInfo.Info.FindIfExists("CFF", "SOLastCarton", gclsInfo.eProgram.eUniversal, this.sSOLastCTNCFF);
            this.sSOCartonPlateCFF = GlobalInfo.Info.FindIfExists("CFF", "SOCartonLP", gclsInfo.eProgram.eUniversal, this.sSOCartonPlateCFF);
            this.sJobRejectCFF = GlobalInfo.Info.FindIfExists("CFF", "JobReject", gclsInfo.eProgram.eUniversal, this.sJobRejectCFF);
            this.sJobSOCFF = GlobalInfo.Info.FindIfExists("CFF", "JobSalesOrder", gclsInfo.eProgram.eUniversal, this.sJobSOCFF);

            sTemp = GlobalInfo.Info.FindInfoString("StkVarianceDefault", string.Empty, gclsInfo.eProgram.eUnknown);
            // A non-numeric default variance makes Convert.ToDecimal throw, so the setting must
            // hold a plain number.
            if (sTemp.Length > 0)
                dDefaultVariance = Convert.ToDecimal(sTemp);
            this.sSTKVarianceCFF = GlobalInfo.Info.FindIfExists("CFF", "StkVariance", gclsInfo.eProgram.eUniversal, this.sSTKVarianceCFF);
            this.sSTKCoreCFF = GlobalInfo.Info.FindIfExists("CFF", "StkCore", gclsInfo.eProgram.eUniversal, this.sSTKCoreCFF);
            this.sSTKCartonQtyCFF = GlobalInfo.Info.FindIfExists("CFF", "StkCartonQty", gclsInfo.eProgram.eUniversal, this.sSTKCartonQtyCFF);
            this.sSTKPalletQtyCFF = GlobalInfo.Info.FindIfExists("CFF", "StkPalletQty", gclsInfo.eProgram.eUniversal, this.sSTKPalletQtyCFF);
            this.sSTKLengthCFF = GlobalInfo.Info.FindIfExists("CFF", "StkLength", gclsInfo.eProgram.eUniversal, this.sSTKLengthCFF);
            this.sJobQtyDesc = GlobalInfo.Info.FindIfExists("JobQtyDescription", this.EProgram, this.sJobQtyDesc);
            bAskQty = GlobalInfo.Info.IsYes("AskQty", string.Empty, this.EProgram);
            bAttachJobs = GlobalInfo.Info.IsYes("AttachJobs", string.Empty, this.EProgram);

            bSOCFOptionLine = GlobalInfo.Info.IsValue("Line", "SOCustomFormsOption", string.Empty, gclsInfo.eProgram.eUnknown);
            if (bSOCFOptionLine)
                sSOCFFType = "ORDLIN";

            bAskSOLine = GlobalInfo.Info.IsYes("AskSOLine", string.Empty, this.EProgram);

            sBasis = GlobalInfo.Info.FindInfoString("CostBasis", string.Empty, this.EProgram);
            // Only the first character of CostBasis is kept, and an empty setting gives "C". For
            // example, "Standard" gives "S".
            if (string.IsNullOrEmpty(sBasis))
                sBasis = "C";
            else
                sBasis = sBasis.Substring(0, 1);

            sScale = GlobalInfo.Info.FindInfoString("EmployeeScale", string.Empty, gclsInfo.eProgram.eUniversal);
            bSplice = GlobalInfo.Info.IsYes("Splicing", string.Empty, this.EProgram);

            // The chain order here is the entry order: order, optional line, roll, optional
            // splice, weight, quantity, then the read-only display fields and the reject code.
            tbSO = cChain.CreateTB(eFieldType.SO);

            if (bAskSOLine == true)
                tbLine = cChain.CreateTB(eFieldType.Other, "Line", "Line");

            eFieldType eType = eFieldType.Serial;
            if (this.RollTracking == Tracking.LotTraceable)
                eType = eFieldType.Lot;
            // The roll field takes the lot or serial field type to match RollTracking, and its
            // caption comes from the component name setting.
            tbCustom2 = cChain.CreateTB(eType, "Custom2", this.sCompName + ":", 150);

            if (bSplice)
            {
                // The splice fields exist only when splicing is configured. Clear and
                // PerformActualPost touch them only under the same flag.
                tbSpliceLength = cChain.CreateTB(eFieldType.Other, "SpliceLength", "Splice Length :", 150);
                tbSplice = cChain.CreateTB(eType, "Splice", this.sCompName + " 2 :", 150);
            }

            tbWeight = cChain.CreateQty(false, "Weight", false);
            tbWeight.UOMDisplay = false;
            tbWeight.Caption = "Weight:";

            tbQuantity = cChain.CreateQty();
            // Disabling the parent hides the whole quantity panel from entry when AskQty is off.
            tbQuantity.Parent.Enabled = bAskQty;

            // The display fields below are read-only and LookupSO fills them with the weight
            // range, carton progress, job, stock description and customer.
            tbCustom1 = cChain.CreateTB(eFieldType.Other, "Custom1", "Variance:", 100);
            tbCustom1.Enabled = false;

            tbCustom3 = cChain.CreateTB(eFieldType.Other, "Custom3", this.sJobQtyDesc, 100);
            tbCustom3.Enabled = false;

            this.tbJob = cChain.CreateTB(eFieldType.Job);
            this.tbJob.Enabled = false;

            this.tbCustom5 = cChain.CreateTB(eFieldType.Other, "Custom5", "Stock:", 200);
            this.tbCustom5.Enabled = false;
            this.tbCustom4 = cChain.CreateTB(eFieldType.Other, "Custom4", "Customer:", 200);
            this.tbCustom4.Enabled = false;

            tbReject = cChain.CreateTB(eFieldType.Other, "RejectCode", "Reject Code:", 100);

            // DirectCode receives each prefixed scan. CollectCode then receives any follow-on data
            // for the code CheckCode marked for collection.
            cChain.DirectCode += new ControlChain.DirectCodeEventHandler(this.CheckCode);
            cChain.CollectCode += new ControlChain.CollectCodeEventHandler(this.CollectCode);
            cChain.SOEvent += new ControlChain.EventHandlerWithCancel(this.tbSO_Event);

            GlobalInfo.gblScanPrinterPrefix = "<~>";

            this.EndLoad();

            // Runs the activation logic right after load, without waiting for a separate
            // activation event.
            this.frm_Activated(sender, e);
        }

        /// <summary>
        /// Checks the roll's format and then looks it up in the component warehouse. On success,
        /// callers read Scan.StockCode and Scan.Warehouse for this roll.
        /// </summary>
        private bool CheckRoll(myTextbox Roll)
        {
            bool bFound = false;
            if (RollTracking == Tracking.LotTraceable)
            {
                if (gmdlChecks.CheckLot(Roll) == false) return false;
                bFound = Scan.LookupLot(Roll.Text, false, sCompWhse);
            }
            else
            {
                if (gmdlChecks.CheckSerial(Roll) == false) return false;
                bFound = Scan.LookupSerial(Roll.Text, false, sCompWhse);
            }

            if (bFound == false)
            {
                // On failure the error names the roll and focus is forced back to it, so the
                // operator can rescan.
                Window.mBoxError("Unable to validate " + sCompName + " : " + Roll.Text);
                cChain.ForceFocus(Roll);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Logs off and on again with StayConnected set and the registration check disabled, so the
        /// whole post runs on one session. Afterwards it logs off and restores both settings,
        /// whatever the result.
        /// </summary>
        public override bool PerformPost()
        {
            GlobalInfo.SYSPRO.Logoff();
            GlobalInfo.SYSPRO.StayConnected = true;
            GlobalInfo.SYSPRO.DisableRegistrationCheck();
            if (GlobalInfo.SYSPRO.Logon() == false)
            {
                Window.mBoxError("Unable to logon to SYSPRO");
                return false;
            }

            bool bRC = PerformActualPost();

            GlobalInfo.SYSPRO.Logoff();
            GlobalInfo.SYSPRO.StayConnected = false;
            GlobalInfo.SYSPRO.EnableRegistrationCheck();

            return bRC;
        }

        /// <summary>
        /// Validates the order, roll, weight and quantity, then posts the roll issue(s), the job
        /// receipt and the per-carton or reject handling in that order. Custom form writes are held
        /// until the end.
        /// </summary>
        private bool PerformActualPost()
        {
            // Loads StockCode, Job and the carton and weight figures. Everything below depends on
            // them.
            if (this.CheckSODetails() == false) return false;

            // Post is cleared after the order check, because that check may have created a job
            // through Post.
            Post.Clear();

            if (gmdlChecks.CheckSO(tbSO) == false) return false;

            if (tbCustom2.Text.Length == 0)
            {
                Window.mBoxError(sCompName + " Required!");
                return false;
            }

            // dSpliceRatio becomes the fraction of roll length taken from the first roll. For
            // example, a splice length of 250 on a 1000 roll gives 0.25.
            decimal dSpliceRatio = decimal.Zero;
            if (bSplice)
            {
                // With splicing enabled, a stock item with zero length blocks every post, even
                // when no splice length is entered.
                if (dLength == decimal.Zero)
                {
                    Window.mBoxError("Unable to process splice - unknown length");
                    return false;
                }

                dSpliceRatio = decimal.Zero;
                if (tbSpliceLength.NotEmpty == true)
                {
                    if (decimal.TryParse(tbSpliceLength.Text, out dSpliceRatio) == false)
                    {
                        Window.mBoxError("Unable to process splice - invalid splice length");
                        return false;
                    }
                    // A zero or negative splice length leaves the ratio at or below zero, and the
                    // post then runs as a single-roll issue.
                    if (dSpliceRatio > decimal.Zero)
                    {
                        if (dSpliceRatio > dLength)
                        {
                            Window.mBoxError("Unable to process splice - splice length > roll length");
                            return false;
                        }
                        dSpliceRatio = dSpliceRatio / dLength;
                    }
                }

                // The splice roll is validated before the main roll. This is because the main
                // roll's CheckRoll below must be the last lookup, so that Scan holds its stock
                // code.
                if ((dSpliceRatio > decimal.Zero) && (CheckRoll(tbSplice)==false))
                    return false;
            }

            if (CheckRoll(tbCustom2)==false)
                return false;

            sMillMaterial = Scan.StockCode;
            sMillWH = Scan.Warehouse;
            if(sMillWH.Length==0) sMillWH = sCompWhse;
            // Serial-tracked rolls must be in the component warehouse, while lot-traceable rolls
            // may come from any warehouse. A roll with no warehouse counts as the component
            // warehouse.
            if ((this.sMillWH != this.sCompWhse) && (this.RollTracking != Tracking.LotTraceable))
            {
                Window.mBoxError(sCompName + " not in proper warehouse!");
                return false;
            }

            if (gmdlChecks.CheckQty(this.tbWeight, false, "Weight") == false) return false;
            if (bAskQty == true)
            {
                if (gmdlChecks.CheckQty(this.tbQuantity) == false) return false;
            }

            // Any text in the reject field selects the reject path. That path skips the weight
            // range check and subtracts only one core.
            bool bReject = this.tbReject.NotEmpty;
            tmpWeight = Convert.ToDecimal(this.tbWeight.Quantity);
            tmpQty = decimal.One;
            if(bAskQty) tmpQty = this.tbQuantity.Quantity;
            bool bRC = true;

            if ((!bReject) && (WeightMinMax(tmpWeight, dMin, dMax) == false))
                return false;

            Post.Job = this.tbJob.Text;
            Post.Warehouse = sCompWhse;

            // For example, a weight of 52 with core 0.5 and 4 per carton gives tmpAlloc 50. With a
            // 0.25 splice ratio that is 12.5, and times a quantity of 2 it is 25 issued from the
            // main roll.
            tmpAlloc = tmpWeight;
            if (bReject == true)
                tmpAlloc -= dCore;
            else
                tmpAlloc -= dCore * iCtnQty;
            tmpMillQty = tmpAlloc;
            if(dSpliceRatio > decimal.Zero)
                tmpMillQty *= dSpliceRatio;
            tmpMillQty *= tmpQty;
            Post.Quantity = tmpMillQty;
            Post.StockCode = sMillMaterial;

            // The serial allocation uses the per-unit net weight tmpAlloc, not the quantity
            // multiplied by tmpQty.
            if (RollTracking == Tracking.Serial)
                Post.AddSerial(this.tbCustom2.Text, tmpAlloc);

            gmdlUtility.WriteDebug("Post.PerformJobIssue");
            Post.PerformJobIssue();
            // CheckJobIssue may recover from some issue errors by allocating first and retrying.
            // Otherwise the post stops here.
            if (CheckJobIssue() == false)
            {
                Window.mBoxPostError("Error issuing " + sCompName + " to Job");
                return false;
            }

            // The splice roll supplies the rest of the weight. Continuing the example, 50 − 12.5 =
            // 37.5 per unit, times tmpQty. CheckRoll runs again to reload Scan with the splice
            // roll's stock code.
            if (dSpliceRatio > decimal.Zero)
            {
                if (CheckRoll(tbSplice) == false)
                    return false;

                tmpMillQty = tmpAlloc - tmpAlloc * dSpliceRatio;
                tmpMillQty *= tmpQty;
                Post.Quantity = tmpMillQty;
                Post.StockCode = Scan.StockCode;
                Post.ClearSerials();
                if (RollTracking == Tracking.Serial)
                    Post.AddSerial(this.tbSplice.Text, tmpAlloc - tmpAlloc * dSpliceRatio);
                Post.PerformJobIssue();
                if (CheckJobIssue() == false)
                {
                    Window.mBoxPostError("Error issuing " + sCompName + " to Job");
                    return false;
                }
            }

            // Custom form writes from here on are queued and only written by WriteDelayedCFF after
            // the receipt and plates are done.
            Post.WriteCFFDelayed = true;

            if (bReject == true)
            {
                if (ProcessReject1() == false)
                    return false;
                // A reject receives tmpQty units, and a good post receives tmpQty full cartons.
                // The Weight unit setting overrides both with weight times quantity.
                Post.Quantity = tmpQty;
            }
            else
            {
                Post.Quantity = iCtnQty * tmpQty;
            }

            if (this.FinUnit == FinishedUnit.Weight)
                Post.Quantity = tmpWeight * tmpQty;

            Post.Bin = sFinBin;
            Post.StockCode = this.StockCode;
            Post.Reference = tbReject.Text;
            Post.Basis = sBasis;
            Post.Lot = string.Empty;
            gmdlUtility.WriteDebug("Post.PerformJobReceipt");
            Post.PerformJobReceipt();
            // mBoxPostError returns true when the last post reported an error, and here that
            // returns focus to the order field.
            if (Window.mBoxPostError("Error performing job receipt"))
            {
                tbSO.Focus();
                return false;
            }
            if (bReject == true)
            {
                bRC = ProcessReject2();
            }
            else
            {
                // Builds one carton plate for each counted unit and stops at the first one that
                // fails.
                for (int j = 1; j <= tmpQty && bRC; j++)
                    bRC = this.ProcessGood();
            }

            gmdlUtility.WriteDebug("Post.WriteDelayedCFF");
            Post.WriteDelayedCFF();

            if (bReject == false)
                this.Clear(true);

            if (bReject == true)
                Window.mBox("Reject processed");

            this.cChain.LastVisible = true;

            gmdlUtility.WriteDebug("Done");
            this.Clear(false);

            return true;
        }

        /// <summary>
        /// The core weight is a hard floor. Below it the post fails with no prompt.
        /// </summary>
        private bool WeightMinMax(decimal Weight, decimal Min, decimal Max)
        {
            if (Weight < dCore)
            {
                Window.mBoxError("Weight less then core weight of " + dCore.ToString("N2"));
                return false;
            }

            // dVariance is already a fraction at this point. Zero means no range was set, so any
            // weight at or above the core is accepted.
            if (dVariance == decimal.Zero)
                return true;

            if (Weight < Min)
            {
                // Out-of-range weights need the operator's confirmation. The default button is No,
                // so a stray Enter rejects the weight.
                if (MessageBoxF.Show("Under minimum weight of " + Min.ToString("N2") + " - Accept?", "Variance", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    return false;
            }

            if (Weight > Max)
            {
                if (MessageBoxF.Show("Over maximum weight of " + Max.ToString("N2") + " - Accept?", "Variance", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true when the issue had no error. For the first group of error codes it tries an
        /// allocation on the issued stock, then on CompStock. For the second group it tries
        /// CompStock only. Any other error fails.
        /// </summary>
        private bool CheckJobIssue()
        {
            if (Post.ErrorMessage.Length == 0) return true;

            if (Post.ErrorExists(300088) || Post.ErrorExists(300092) || Post.ErrorExists(300368))
            {
                if (DoAllocation() == true)
                    return true;

                return DoCompAllocation();
            }

            if (Post.ErrorExists(300091) || Post.ErrorExists(240144))
                return DoCompAllocation();

            return false;
        }

        /// <summary>
        /// Divides by the job quantity, rounds through an "N6" string, and multiplies back. For
        /// example, 10 with a job quantity of 3 becomes 3.333333 × 3 = 9.999999. A zero job
        /// quantity returns the value unchanged.
        /// </summary>
        private decimal CheckRounding(decimal Value)
        {
            if (dQtyToMakeOnJob == decimal.Zero)
                return Value;

            decimal Denom = dQtyToMakeOnJob;
            return Convert.ToDecimal((Value / Denom).ToString("N6")) * Denom;
        }

        private bool DoCompAllocation()
        {
            if (this.sCompStock.Length == 0) return false;
            return DoAllocation(sCompStock);
        }

        private bool DoAllocation()
        {
            return DoAllocation(string.Empty);
        }

        /// <summary>
        /// Raises the quantity in 0.01 steps from tmpMillQty until its rounded-back value reaches
        /// tmpAlloc, then allocates it. For example, with a job quantity of 3 and both values at
        /// 10, 10 yields 9.999999, so 10.01 (yielding 10.010001) is allocated.
        /// </summary>
        private bool DoAllocation(string StockCode)
        {
            // An empty stock code keeps whatever stock code Post already holds.
            if (StockCode.Length > 0)
                Post.StockCode = StockCode;

            decimal dTest = tmpMillQty;
            decimal dResult = CheckRounding(dTest);

            while (dResult < tmpAlloc)
            {
                dTest += 0.01m;
                dResult = CheckRounding(dTest);
            }

            Post.Quantity = dTest;

            if (Post.PerformJobAllocation() == true)
            {
                if (Post.ErrorMessage.Length == 0)
                {
                    // The allocation's returned "Line" tag becomes the line that the retried issue
                    // of tmpMillQty posts against. With no tag, the allocation counts as a
                    // failure.
                    string Lot = Post.GetXMLTagString("Line");
                    if (Lot.Length > 0)
                    {
                        Post.AlphaLine = Lot;
                        Post.Quantity = tmpMillQty;
                        Post.PerformJobIssue();
                        return (Post.ErrorMessage.Length == 0);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// For one carton, updates the pallet counters, creates and labels its plate, adds it to
        /// the current pallet, and records progress in the order custom forms.
        /// </summary>
        private bool ProcessGood()
        {
            gmdlUtility.WriteDebug("ProcessGood");
            Post.ClearSerials();
            Post.Serial = string.Empty;
            // Each unit makes its own plate in the finished bin.
            Post.Plate = string.Empty;
            Post.ParentPlate = string.Empty;
            Post.Bin = sFinBin;

            // An empty pallet plate means a new pallet is starting. The pallet number goes up and
            // this carton is the first on it.
            if (Palletize.PalletPlate.Length == 0)
            {
                Palletize.PalletCount = 0;
                iPltCnt++;
                iCtnLast = 1;
            }
            else
            {
                iCtnLast++;
            }

            // Expected cartons on this pallet, capped at the pallet size. For example, 10 total
            // cartons, carton 9 and first on the pallet gives 10 − 9 + 1 = 2.
            iPltCtnMax = iCtnMax - iCtnCnt + iCtnLast;
            if (iPltCtnMax > iPltQty) iPltCtnMax = iPltQty;

            // Carton plates are created in the order line's warehouse, with the carton and pallet
            // counters attached.
            if (CreateProductLP(this.sFinLPContainer, this.Warehouse, true) == false)
                return false;

            gmdlUtility.WriteDebug("ProcessGood - 2");

            Post.ClearExtra();
            Post.LabelCode = sFinLPLabel;
            Post.LabelType = "LICENSE PLATE";
            // The label is printed for the plate that Post.ParentPlate holds after
            // CreateProductLP.
            Post.Plate = Post.ParentPlate;
            Post.AddExtra("SerialCheck", "No");
            Post.AddExtra("SerialStock", sMillMaterial);
            Post.AddExtra("SerialWhse", sMillWH);
            gmdlUtility.WriteDebug("Post.PerformEDISCL");
            Post.PerformEDISCL();
            // A label print error is shown, but the carton is still added to the pallet.
            Window.mBoxPostError("Error printing stock license plate");

            gmdlUtility.WriteDebug("ProcessGood - 3");

            Post.Weight = decimal.Zero;
            Palletize.Plate = Post.ParentPlate;
            Palletize.User3 = iPltCnt.ToString();
            Palletize.AddPlate();
            gmdlUtility.WriteDebug("ProcessGood - 4");

            // Finished units go up by a full carton. Once they reach the order quantity, the open
            // pallet is closed.
            iFinQty += this.iCtnQty;

            Post.WriteCFF(this.sSOCFFType, this.sSOFinishedQtyCFF, iFinQty, new string[] { SO, SOInitLine });
            if (iFinQty >= dQtyToMake)
                Palletize.ClosePallet();
            gmdlUtility.WriteDebug("ProcessGood - 5");

            // The pallet plate and count are written only when the pallet changed, and sPPlate
            // then follows the new plate.
            if (this.sPPlate != Palletize.PalletPlate)
            {
                Post.WriteCFF(this.sSOCFFType, this.sSOPalletLPCFF, Palletize.PalletPlate, new string[] { SO, SOInitLine });
                Post.WriteCFF(this.sSOCFFType, this.sSOPalletCntCFF, iPltCnt, new string[] { SO, SOInitLine });
                this.sPPlate = Palletize.PalletPlate;
            }
            gmdlUtility.WriteDebug("ProcessGood - 6");

            // The carton position on the pallet is written after every carton.
            Post.WriteCFF(this.sSOCFFType, this.sSOLastCTNCFF, iCtnLast, new string[] { SO, SOInitLine });

            return true;
        }

        /// <summary>
        /// Creates the plate master and then its detail line. The master carries the scanned plate
        /// number and, optionally, the carton and pallet counters. The detail carries the carton
        /// quantity, the scale weight and the scan-code values.
        /// </summary>
        private bool CreateProductLP(string Container, string Warehouse, bool IncludeCounts)
        {
            gmdlUtility.WriteDebug("CreateProductLP");
            Post.Container = Container;
            Post.Quantity = this.tmpQty;
            Post.PO = this.PO;
            Post.Warehouse = Warehouse;
            Post.SO = this.SO;
            Post.Line = 0;
            Post.SOLine = this.SOLine;
            Post.Job = this.tbJob.Text;

            Post.ClearExtra();
            Post.AddExtra("User1", this.sTempPlate);
            if (IncludeCounts == true)
            {
                Post.AddExtra("User2", iCtnCnt);
                Post.AddExtra("User3", iPltCnt);
                Post.AddExtra("User4", iCtnLast);
                Post.AddExtra("User5", iPltCtnMax);
            }
            gmdlUtility.WriteDebug("Post.PerformLPMaster");
            Post.PerformLPMaster();
            // If the master fails, no detail is attempted.
            if (Window.mBoxPostError("Error creating license plate")) return false;

            // The detail uses the carton quantity, while the master above was given tmpQty.
            Post.Quantity = this.iCtnQty;
            Post.Weight = this.tmpWeight;
            Post.ClearExtra();
            Post.AddExtra("User1", this.sChart);
            Post.AddExtra("User2", this.sLine);
            Post.AddExtra("User3", this.sEBCU);
            Post.AddExtra("User4", this.sOperator);
            Post.AddExtra("User5", this.tbCustom2.Text);
            gmdlUtility.WriteDebug("Post.PerformLPDetail");
            Post.PerformLPDetail();
            return !(Window.mBoxPostError("Error adding license plate details"));
        }

        /// <summary>
        /// Resends the job with action "C" and a quantity one above the current job quantity. It
        /// then queues the job's reject count, plus one, to the job custom form. It always returns
        /// true.
        /// </summary>
        private bool ProcessReject1()
        {
            decimal tmpRejQty = dRejQty + 1m;

            Post.Clear();
            Post.Job = this.Job;
            Post.Action = "C";
            Post.Quantity = dQtyToMakeOnJob + 1m;
            Post.PerformJobCreate();

            Post.Action = string.Empty;
            Post.WriteCFF("JOB", this.sJobRejectCFF, tmpRejQty, new string[] { Job });
            return true;
        }

        /// <summary>
        /// Creates a plate in the reject container and warehouse without counters. It then
        /// transfers one unit immediately from the finished warehouse to the reject warehouse, with
        /// the reject code as reference.
        /// </summary>
        private bool ProcessReject2()
        {
            CreateProductLP(this.sRejLPContainer, this.sRejWhse, false);
            Post.Quantity = decimal.One;
            Post.Warehouse = this.sFinWhse;
            Post.WhseTransferType = gclsInfo.eWhseTransfer.eImmediate;
            Post.DestinationWarehouse = this.sRejWhse;
            Post.Reference = this.tbReject.Text;
            Post.PerformWhseTransfer();
            if (Window.mBoxPostError("Unable to transfer reject"))
            {
                tbSO.Focus();
                return false;
            }

            this.Clear(true);

            return true;
        }

        internal override void Clear() { this.Clear(true); }
        /// <summary>
        /// Resets Post, every field on the form and the order identity, so the next post does a
        /// full order lookup again.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            Post.Clear();
            base.Clear(ClearAll);

            this.bSOChecked = false;
            this.tbSO.Clear();
            // The line field exists only when AskSOLine is set.
            if (this.tbLine != null) this.tbLine.Clear();
            this.tbJob.Clear();
            this.tbWeight.Clear();
            this.tbQuantity.Clear();
            this.tbCustom1.Clear();
            this.tbCustom2.Clear();
            this.tbCustom3.Clear();
            this.tbCustom4.Clear();
            this.tbCustom5.Clear();
            if (bSplice)
            {
                this.tbSplice.Clear();
                this.tbSpliceLength.Clear();
            }
            sMillMaterial = string.Empty;
            sMillWH = string.Empty;
            this.StockCode = string.Empty;
            this.sChart = string.Empty;
            this.sLine = string.Empty;
            this.sEBCU = string.Empty;
            this.sOperator = string.Empty;
            this.tbReject.Clear();
            sLastSO = string.Empty;
            this.SO = string.Empty;
            this.SOLine = string.Empty;
            this.SOInitLine = string.Empty;
            this.cChain.SetFirstFocus();
        }

        /// <summary>
        /// Queries plates whose User1 equals the scanned plate number. A query with no error means
        /// such a plate exists, so the scan is refused and the form cleared.
        /// </summary>
        private bool CheckPlate()
        {
            gclsXML XMLIn = null;
            XMLIn = AskQuery.LPQuery(this.sTempPlate, "Plate", "User1");

            ParseXML.XML = GlobalInfo.SYSPRO.Query("EDILPQ", XMLIn.XMLString);
            if (GlobalInfo.SYSPRO.ErrorString.Length == 0)
            {
                Window.mBoxError("Already processed!");
                this.Clear(true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Turns the form red and ignores the keyboard while posting. Afterwards it drains the
        /// keyboard, so that scans made during the post are discarded.
        /// </summary>
        private void DoPost()
        {
            if (this.bInProcess == true) return;
            this.bInProcess = true;
            this.BackColor = Color.Red;
            cChain.IgnoreKeyboard = true;
            DoPosting();
            cChain.DrainKeyboard();
            cChain.IgnoreKeyboard = false;
            this.BackColor = GlobalInfo.gblBackColor;
            this.bInProcess = false;
        }

        /// <summary>
        /// Reads the weight from the configured scale. With no scale, or a reading of zero or less,
        /// focus moves to the weight field and nothing is posted.
        /// </summary>
        private void DoPosting()
        {
            CheckSODetails();
            if (!CheckPlate()) return;

            decimal WeightVal = decimal.Zero;
            if (!string.IsNullOrEmpty(sScale))
                WeightVal = GlobalInfo.SYSPRO.Weight(sScale);
            if (WeightVal <= decimal.Zero)
            {
                this.tbWeight.Text = string.Empty;
                this.cChain.ForceFocus(this.tbWeight);
                return;
            }
            this.tbWeight.Text = WeightVal.ToString();

            PerformPost();
        }

        /// <summary>
        /// Handles each prefixed scan. Codes that set sLastCode start a field that CollectCode
        /// keeps extending, "I" and "C" fill form fields directly, "D" posts, and any other code is
        /// marked invalid.
        /// </summary>
        private void CheckCode(string Code, string Info, ref bool Valid, ref bool Collect)
        {
            if (!bActive) return;

            Valid = true;
            // sLastCode is reset first, so that only collecting codes ask the chain to gather more
            // data.
            this.sLastCode = string.Empty;

            switch (Code)
            {
                case "F":
                    sOperator = Info;
                    sLastCode = Code;
                    break;
                case "M":
                    sMillMaterial = Info;
                    sLastCode = Code;
                    break;
                case "N":
                    this.sTempPlate = Info;
                    sLastCode = Code;
                    break;
                case "I":
                    tbCustom2.Text = Info;
                    this.cChain.ForceFocus(this.tbCustom2);
                    break;
                case "W":
                    this.sMillWH = Info;
                    sLastCode = Code;
                    break;
                case "X":
                    this.sEBCU = Info;
                    sLastCode = Code;
                    break;
                case "Y":
                    this.sChart = Info;
                    sLastCode = Code;
                    break;
                case "Z":
                    this.sLine = Info;
                    sLastCode = Code;
                    break;
                case "C":
                    this.cChain.ForceFocus(this.tbReject);
                    this.tbReject.Text = Info;
                    break;
                case "D":
                    DoPost();
                    break;
                default:
                    Valid = false;
                    break;
            }

            Collect = (this.sLastCode.Length > 0);
        }

        /// <summary>
        /// Appends follow-on scan data to the field chosen by the last collecting code. After a
        /// non-collecting code nothing is appended.
        /// </summary>
        private void CollectCode(string Code)
        {
            if (!bActive) return;

            switch (this.sLastCode)
            {
                case "F":
                    this.sOperator += Code;
                    break;
                case "M":
                    this.sMillMaterial += Code;
                    break;
                case "N":
                    this.sTempPlate += Code;
                    break;
                case "W":
                    this.sMillWH += Code;
                    break;
                case "X":
                    this.sEBCU += Code;
                    break;
                case "Y":
                    this.sChart += Code;
                    break;
                case "Z":
                    this.sLine += Code;
                    break;
            }
        }

        #region Helper Functions

        private delegate void CallPost();

        /// <summary>
        /// Skips the lookup when the same order was already checked and no line entry is needed.
        /// Otherwise it checks the inputs, looks up the order, and finds or creates its job.
        /// </summary>
        private bool CheckSODetails()
        {
            if (bSOChecked && this.tbSO.Text == this.sLastSO && !bAskSOLine)
                return true;

            if (gmdlChecks.CheckSO(this.tbSO) == false)
            {
                this.cChain.ToFocus = this.tbSO;
                return false;
            }

            if (gmdlChecks.CheckSOLine(this.tbLine) == false)
            {
                this.cChain.ToFocus = this.tbLine;
                return false;
            }

            // The flag is cleared and pending UI events processed. If one of them sets the flag
            // again, the lookup is skipped.
            bSOChecked = false;
            Application.DoEvents();
            if (bSOChecked) return true;

            if (tbLine != null)
                SOLine = tbLine.Text;

            if (this.LookupSO() == false)
            {
                this.cChain.ToFocus = this.tbSO;
                return false;
            }

            bSOChecked = true;
            this.sLastSO = this.tbSO.Text;
            SO = this.sLastSO;

            // A valid job from the order custom form is reloaded. Otherwise a new job is created
            // for the order line.
            if (Job.Length > 0)
                JobLookup();
            else
                JobCreate();

            this.tbJob.Text = this.Job;

            return true;
        }

        /// <summary>
        /// Reads the job's quantity and reject count. If the parse fails, the previous values are
        /// kept.
        /// </summary>
        private void JobLookup()
        {
            AskQuery.IncludeCustomForms = true;
            if (AskQuery.ParseJobQuery(Job) == false)
                return;

            this.dQtyToMakeOnJob = AskQuery.QtyToMake;
            this.dRejQty = AskQuery.CFFInteger(sJobRejectCFF);
        }

        /// <summary>
        /// Adds a job for the order line's stock in the finished warehouse, for the order quantity.
        /// The order and line are linked only when AttachJobs is set. The job and order are then
        /// cross-referenced in each other's custom forms.
        /// </summary>
        private bool JobCreate()
        {
            Post.Clear();
            Post.Action = "A";
            Post.StockCode = this.StockCode;
            Post.Warehouse = this.sFinWhse;
            Post.Quantity = dQtyToMake;
            Post.ShowMessage = false;
            if (bAttachJobs == true)
            {
                Post.SO = this.SO;
                Post.SOLine = this.SOLine;
            }
            Post.PerformJobCreate();

            if (Window.mBoxPostError()) return false;

            this.Job = Post.GetXMLTagString("Job");
            // The returned job number is normalised before it is shown and stored.
            gmdlChecks.ValidateJob(ref this.Job);
            this.tbJob.Text = this.Job;

            dQtyToMakeOnJob = dQtyToMake;
            dRejQty = decimal.Zero;

            Post.WriteCFFDelayed = true;
            Post.WriteCFF(sSOCFFType, this.sSOJobCFF, Job, new string[] { SO, SOInitLine });
            Post.WriteCFF("JOB", this.sJobSOCFF, SO, new string[] { Job });
            Post.WriteDelayedCFF();
            return true;
        }

        private void tbSO_Event(ref bool Cancel)
        {
        }

        /// <summary>
        /// Loads the order header and the chosen line, then the stock custom forms. From these it
        /// works out the carton weight range, carton counters and pallet state used by the posting
        /// methods.
        /// </summary>
        private bool LookupSO()
        {
            Post.Clear();

            this.Warehouse = string.Empty;

            this.dQtyToMake = decimal.Zero;
            this.dQtyToMakeOnJob = decimal.Zero;

            AskQuery.IncludeCustomForms = true;
            if (AskQuery.ParseSOQuery(this.tbSO.Text) == false)
                return false;

            this.Customer = AskQuery.Customer;
            this.CustomerName = AskQuery.CustomerName;
            this.PO = AskQuery.PurchaseOrder;

            // The order status must be one of the characters 1, 2, 3 or S.
            if ("123S".IndexOf(AskQuery.Status) == -1)
            {
                Window.mBoxError("Order not at valid status");
                return false;
            }

            if (AskQuery.LineDetails.Count == 0)
            {
                Window.mBoxError("No line detail found on sales order");
                return false;
            }

            // Count is the index into LineDetails. It is the matching line's Count when a line is
            // asked for, and the first line otherwise.
            int Count = -1;
            if (bAskSOLine)
            {
                foreach (AskQueryClass.LineDetail Detail in AskQuery.LineDetails)
                {
                    if (Detail.Line.ToString() == SOLine)
                        Count = Detail.Count;
                }

                if (Count == -1)
                {
                    Window.mBoxError("No details found for line on sales order");
                    return false;
                }
            }
            else
            {
                Count = 0;
                SOLine = AskQuery.LineDetails[0].Line.ToString();
            }

            this.StockCode = AskQuery.LineDetails[Count].StockCode;
            this.Warehouse = AskQuery.LineDetails[Count].Warehouse;
            this.dQtyToMake = AskQuery.LineDetails[Count].QuantityInStockingUOM;
            this.SOInitLine = AskQuery.LineDetails[Count].InitLine;

            GlobalInfo.StockLookup.Lookup(StockCode);

            // Unless line-level custom forms are on, the reads below pass −1 instead of the line
            // index.
            if (bSOCFOptionLine == false)
                Count = -1;

            Job = AskQuery.CFFString(this.sSOJobCFF, Count);
            // A job number that fails validation is dropped, so CheckSODetails creates a new job.
            if (gmdlChecks.ValidateJob(ref this.Job) == false)
                Job = string.Empty;

            this.iFinQty = AskQuery.CFFInteger(this.sSOFinishedQtyCFF, Count);
            this.sCPlate = AskQuery.CFFString(this.sSOCartonPlateCFF, Count);
            this.sPPlate = AskQuery.CFFString(this.sSOPalletLPCFF, Count);
            this.iPltCnt = AskQuery.CFFInteger(this.sSOPalletCntCFF, Count);
            this.iCtnLast = AskQuery.CFFInteger(this.sSOLastCTNCFF, Count);

            if (AskQuery.ParseStkQuery(this.StockCode) == false)
                return false;

            // dStandard is read from the stock query's ConvFactMuM tag and is the base for the
            // weight range.
            dStandard = ParseXML.GetXMLTagDecimal("ConvFactMuM");

            this.dVariance = AskQuery.CFFDecimal(this.sSTKVarianceCFF);
            this.dCore = AskQuery.CFFDecimal(this.sSTKCoreCFF);
            this.iCtnQty = AskQuery.CFFInteger(this.sSTKCartonQtyCFF);
            // The carton quantity is at least 1 and, where the order allows, at most the order quantity. This keeps the
            // divisions below non-zero and one carton no larger than the order.
            if (this.iCtnQty == 0) this.iCtnQty = 1;
            if (iCtnQty > dQtyToMake) this.iCtnQty = (int)dQtyToMake;
            if (this.iCtnQty < 1) this.iCtnQty = 1;
            this.iPltQty = AskQuery.CFFInteger(this.sSTKPalletQtyCFF);
            this.dLength = AskQuery.CFFInteger(this.sSTKLengthCFF);

            // For example, standard 10 with variance 5 gives 0.05, so the range is 9.5 to 10.5.
            // Adding a core of 0.5 makes it 10 to 11, and 4 per carton gives 40 to 44. A zero
            // stock variance falls back to the configured default.
            this.dMin = dStandard;
            this.dMax = dStandard;
            if (this.dVariance <= decimal.Zero)
                dVariance = this.dDefaultVariance;

            this.dVariance /= 100m;
            this.dMin *= decimal.One - this.dVariance;
            this.dMax *= decimal.One + this.dVariance;
            this.dMin += this.dCore;
            dRejMin = dMin;
            this.dMax += this.dCore;
            dRejMax = dMax;
            this.dMin *= iCtnQty;
            this.dMax *= iCtnQty;
            if (this.dVariance == decimal.Zero)
                this.tbCustom1.Text = this.dMin.ToString("N2");
            else
                this.tbCustom1.Text = this.dMin.ToString("N2") + " to " + this.dMax.ToString("N2");

            // The carton total is truncated, and the current carton is the next one after the
            // finished units. For example, 100 ordered at 4 per carton with 20 finished shows 6 of
            // 25.
            this.iCtnMax = (int)(this.dQtyToMake / this.iCtnQty);
            this.iCtnCnt = (this.iFinQty / this.iCtnQty) + 1;
            this.tbCustom3.Text = this.iCtnCnt.ToString("N0") + " of " + this.iCtnMax.ToString("N0");
            this.tbCustom4.Text = CustomerName;
            this.tbCustom5.Text = GlobalInfo.StockLookup.Description;

            // Palletize is reset and then primed with the saved pallet plate and carton count from
            // the order. A non-empty plate makes ProcessGood add to that pallet instead of
            // starting a new one.
            Palletize.Clear();
            Palletize.PerPallet = iPltQty;
            Palletize.CreatePlates = true;
            Palletize.PalletCount = iCtnLast;
            Palletize.PalletPlate = sPPlate;

            return true;
        }

        #endregion
    }
}
