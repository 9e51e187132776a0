/*
 * Prints labels from a configurable set of fields. frm_Load reads one per-program setting per
 * field and creates only the enabled fields on the field chain, leaving the rest null. PerformPost
 * validates each created field into Post, adds tare, pack, extra and date as named extras, sets
 * the label count, then calls PerformEDISCL and clears the form after a successful print. Clear
 * resets Post and refills the field defaults: the configured warehouse, a quantity of 1 when the
 * DefaultQty setting asks for it, and today's date.
 */
using System;
using System.Windows.Forms;
using SelbeNo.myControls;

namespace SelbeNo
{
    class clsFrmLabels : DirectForm
    {
        private bool bAskStockCode;
        private bool bAskJob;
        private bool bAskPO;
        private bool bAskWhse;
        private bool bAskBin;
        private bool bAskLot;
        private bool bAskSerial;
        private bool bAskPlate;
        private bool bAskShipment;
        private bool bAskTare;
        private bool bAskPack;
        private bool bAskQty;
        private bool bAskCode;
        private bool bAskExtra;
        /// <summary>
        /// Caption for the Extra1 field, read from the ExtraDesc setting with "Extra" passed as the
        /// default; sDateDesc is read the same way with "Label Date".
        /// </summary>
        private string sExtraDesc;
        private bool bAskDate;
        private string sDateDesc;
        /// <summary>
        /// Warehouse posted when no warehouse is entered, and the value Clear puts back into the
        /// warehouse field.
        /// </summary>
        private string sDefaultWhse;
        private bool bAskLabelQty;

        myTextbox tbWhse;
        myTextbox tbDate;
        myTextbox tbPlate;
        myTextbox tbShipment;

        myTextbox tbTare;
        myTextbox tbPack;

        internal override void SetupForm()
        {
            // The chain is set up for the Labels program before Clear fills in the defaults.
            cChain.SetupForm(gclsInfo.eProgram.eLabels);
            Clear();
        }

        internal override void Clear()
        {
            Clear(true);
        }

        internal override void Clear(bool ClearAll)
        {
            // Post is reset first so no value from the previous label is carried into the next
            // one.
            Post.Clear();

            ClearStock = true;

            base.Clear(ClearAll);

            ClearTB(tbJob);
            ClearTB(tbPO);
            ClearTB(tbWhse, sDefaultWhse);
            ClearTB(tbBin);
            ClearTB(tbLot);
            ClearTB(tbSerial);
            ClearTB(tbPlate);
            ClearTB(tbShipment);
            ClearTB(tbTare);
            ClearTB(tbPack);
            // The quantity default of 1 is passed with a flag that is true only when the common
            // DefaultQty setting is One.
            ClearTB(tbQuantity, "1", cChain.CommonParameters.DefaultQty == gclsInfo.eDefaultQty.One);
            ClearTB(tbLabelCode);
            ClearTB(tbExtra1);
            // The date field is refilled with today's date in year-month-day form.
            ClearTB(tbDate, System.DateTime.Now.ToString("yyyy-MM-dd"));
            cChain.ForceFirstFocus();
        }

        public override bool PerformPost()
        {
            Post.Clear();

            // Each optional field is checked only when it exists and holds text, so an empty field
            // is skipped rather than rejected; any failing check stops the post with false.
            if (!(tbStdStock == null) && tbStdStock.NotEmpty && !gmdlChecks.CheckStk(tbStdStock)) { return false; }
            if (!(tbJob == null) && tbJob.NotEmpty && !gmdlChecks.CheckJob(tbJob)) { return false; }
            if (!(tbPO == null) && tbPO.NotEmpty && !gmdlChecks.CheckPO(tbPO)) { return false; }

            // The configured default is placed in Post before the warehouse check, so with no
            // warehouse field, or an empty one, the default is what gets posted.
            Post.Warehouse = sDefaultWhse;
            if (!(tbWhse == null) && tbWhse.NotEmpty && !gmdlChecks.CheckWH(tbWhse)) { return false; }
            if (!(tbBin == null) && tbBin.NotEmpty && !gmdlChecks.CheckBin(tbBin)) { return false; }
            if (!(tbLot == null) && tbLot.NotEmpty && !gmdlChecks.CheckLot(tbLot)) { return false; }
            if (!(tbSerial == null) && tbSerial.NotEmpty && !gmdlChecks.CheckSerial(tbSerial)) { return false; }
            if (!(tbPlate == null) && tbPlate.NotEmpty && !gmdlChecks.CheckLP(tbPlate)) { return false; }
            if (!(tbShipment == null) && tbShipment.NotEmpty && !gmdlChecks.CheckShipment(tbShipment)) { return false; }

            // Post.Shipment is read after the shipment check; any positive shipment makes this a
            // shipping label.
            if (Post.Shipment > 0)
                Post.LabelType = "Shipping";

            if (!(tbTare == null) && tbTare.NotEmpty)
                Post.AddExtra("Tare", tbTare.Text);

            if (!(tbPack == null) && tbPack.NotEmpty)
                Post.AddExtra("Pack", tbPack.Text);

            // Unlike the fields above, quantity, label code, extra, date and label quantity are
            // used whenever the field exists, even when empty, so an empty quantity still goes
            // through CheckQty and an empty code or extra is sent as empty text.
            if (!(tbQuantity == null) && !gmdlChecks.CheckQty(tbQuantity)) { return false; }

            if (!(tbLabelCode == null))
                Post.LabelCode = tbLabelCode.Text;

            if (!(tbExtra1 == null))
                Post.AddExtra("Extra1", tbExtra1.Text);

            if (!(tbDate == null))
            {
                string sValue = string.Empty;
                // CheckDate writes the accepted date text into sValue, which is sent as the Date
                // extra.
                if (!gmdlChecks.CheckDate(tbDate, ref sValue)) { return false; }
                Post.AddExtra("Date", sValue);
            }

            if (!(tbLabelQty == null))
            {
                int iValue = 0;
                // The label quantity must pass the integer check and becomes the number of labels
                // printed.
                if (!gmdlChecks.CheckInteger(tbLabelQty, false, out iValue)) { return false; }
                Post.LabelCount = iValue;
            }

            GlobalInfo.gblMessage.ShowMessage("Printing Label");
            Post.PerformEDISCL();

            // After a post error the entered values stay for correction; only a successful print
            // clears the form.
            if (Window.mBoxPostError()) { return false; }
            Clear();    // Completed OK
            return true;
        }

        private void frm_Load(object sender, System.EventArgs e)
        {
            if (!StartLoad()) { return; }

            // Each setting decides whether its field is created; AskLot, AskPlate, AskShipment,
            // AskTare and AskPack are tested with IsYes and the rest with IsNotNo.
            bAskStockCode = GlobalInfo.Info.IsNotNo("AskStockCode", string.Empty, EProgram);
            bAskJob = GlobalInfo.Info.IsNotNo("AskJob", string.Empty, EProgram);
            bAskPO = GlobalInfo.Info.IsNotNo("AskPO", string.Empty, EProgram);
            bAskWhse = GlobalInfo.Info.IsNotNo("AskWarehouse", string.Empty, EProgram);
            bAskBin = GlobalInfo.Info.IsNotNo("AskBin", string.Empty, EProgram);
            bAskLot = GlobalInfo.Info.IsYes("AskLot", string.Empty, EProgram);
            bAskSerial = GlobalInfo.Info.IsNotNo("AskSerial", string.Empty, EProgram);
            bAskPlate = GlobalInfo.Info.IsYes("AskPlate", string.Empty, EProgram);
            bAskShipment = GlobalInfo.Info.IsYes("AskShipment", string.Empty, EProgram);
            bAskTare = GlobalInfo.Info.IsYes("AskTare", string.Empty, EProgram);
            bAskPack = GlobalInfo.Info.IsYes("AskPack", string.Empty, EProgram);
            bAskQty = GlobalInfo.Info.IsNotNo("AskQuantity", string.Empty, EProgram);
            bAskCode = GlobalInfo.Info.IsNotNo("AskCode", string.Empty, EProgram);
            bAskExtra = GlobalInfo.Info.IsNotNo("AskExtra", string.Empty, EProgram);
            sExtraDesc = GlobalInfo.Info.FindIfExists("ExtraDesc", EProgram, "Extra");
            bAskDate = GlobalInfo.Info.IsNotNo("AskDate", string.Empty, EProgram);
            sDateDesc = GlobalInfo.Info.FindIfExists("DateDesc", EProgram, "Label Date");
            sDefaultWhse = GlobalInfo.Info.FindInfoString("DefaultWhse", string.Empty, EProgram);
            bAskLabelQty = GlobalInfo.Info.IsNotNo("AskLabelQuantity", string.Empty, EProgram);

            cChain.CheckSerialOverride = false;

            // Fields are created in this order, which sets their order on the chain; the bin field
            // also needs bins enabled in GlobalInfo.Info.
            if (bAskStockCode) { tbStdStock = cChain.CreateStockCode(); }
            if (bAskJob) { tbJob = cChain.CreateTB(eFieldType.Job); }
            if (bAskPO) { tbPO = cChain.CreateTB(eFieldType.PO); }
            if (bAskWhse) { tbWhse = cChain.CreateTB(eFieldType.Warehouse); }
            if (bAskBin && GlobalInfo.Info.Bins) { tbBin = cChain.CreateTB(eFieldType.Bin); }
            if (bAskLot) { tbLot = cChain.CreateTB(eFieldType.Lot); }
            if (bAskSerial) { tbSerial = cChain.CreateTB(eFieldType.Serial); }
            if (bAskPlate) { tbPlate = cChain.CreateTB(eFieldType.Plate); }
            if (bAskShipment) { tbShipment = cChain.CreateTB(eFieldType.Shipment); }
            if (bAskTare) { tbTare = cChain.CreateTB(eFieldType.Other, "Tare", "Tare"); }
            if (bAskPack) { tbPack = cChain.CreateTB(eFieldType.Other, "Pack", "Pack"); }
            if (bAskQty) { tbQuantity = cChain.CreateQty(); }
            if (bAskCode) { tbLabelCode = cChain.CreateTB(eFieldType.Other, "LabelCode", "Label"); }
            if (bAskExtra) { tbExtra1 = cChain.CreateTB(eFieldType.Other, "Extra1", sExtraDesc); }
            if (bAskDate) { tbDate = cChain.CreateTB(eFieldType.Other, "Date", sDateDesc); }
            if (bAskLabelQty) { tbLabelQty = cChain.CreateTB(eFieldType.Other, "LabelQty", "Label Qty"); }

            this.Controls.Add(cChain.AddButtons());

            gmdlMenus.AddQueries(this);
            gmdlMenus.AddModules(this);
            gmdlMenus.AddHelp(this);
            gmdlMenus.AddContextMenu(this);

            imgSignal = NetworkStatus.CreateImage();    // networkstatus to form
            this.Controls.Add(imgSignal);
            bMaximized = Window.Restore(this);

            // The handler is attached for later activations and called once directly for this
            // first one.
            Activated += new System.EventHandler(this.frm_Activated);
            frm_Activated(sender, e);
        }

        public clsFrmLabels()
            : base(gclsInfo.eProgram.eLabels)
        {
            // Fields are built in frm_Load, since which ones exist depends on the settings read
            // there.
            Load += new System.EventHandler(frm_Load);      // initialize
            Start("Labels", "Labels");
        }
    }
}
