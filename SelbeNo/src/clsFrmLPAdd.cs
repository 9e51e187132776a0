/*
 * Links license plates into a carton and pallet hierarchy and prints a label once a plate holds
 * its configured count. PerformPost checks the scanned plate, LookupLP finds its stock code and
 * reads carton and pallet capacities from the stock's CAR001 and PAL001 custom fields, and
 * RequestLP then asks for the carton and pallet plates. A plate is linked to its parent through
 * Post.PerformLPDetail, whose reply carries a Count; when that equals the capacity, a CARTON or
 * PALLET label is printed with PerformEDISCL. The plate strings, capacities and iCnt are form
 * fields written by LookupLP and PlateDetails and read by the input callbacks.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using SelbeNo.myControls;

namespace SelbeNo
{
    public class clsFrmLPAdd : DirectForm
    {
        private enum eInputType { CartonLP, PalletLP }

        /// <summary>
        /// Given to LP when LP has no query object of its own, so that after LP.LookupLP the stock
        /// code, warehouse and custom field values are read from this instance.
        /// </summary>
        AskQueryClass AskQuery = new AskQueryClass();
        gclsLP LP = new gclsLP();
        string StockCode = string.Empty;
        string Warehouse = string.Empty;

        myTextbox tbCustom1;
        myTextbox tbCustom2;

        /// <summary>
        /// Capacities from the CAR001 and PAL001 custom fields; 0 when the field is missing, and a
        /// carton capacity of 0 leaves the Carton LP field out of the dialog.
        /// </summary>
        int iCtnQty;
        int iPltQty;
        string CtnPlate;
        string PltPlate;

        /// <summary>
        /// Count from the last successful PlateDetails reply, 0 if the reply had none; compared
        /// with iCtnQty or iPltQty to decide whether a label is printed.
        /// </summary>
        int iCnt;

        /// <summary>
        /// Only assigned inside Input_Accepted, so it starts at the enum default CartonLP and the
        /// single-prompt path begins with the carton plate.
        /// </summary>
        private eInputType InputType;

        internal override void Clear()
        {
            Clear(true);
        }

        internal override void Clear(bool ClearAll)
        {
            // After the base reset, the plate and both capacity display fields are emptied and
            // focus returns to the first field for the next plate.
            base.Clear(ClearAll);

            tbLP.Clear();
            tbCustom1.Clear();
            tbCustom2.Clear();

            cChain.SetFirstFocus();
        }

        public override bool PerformPost()
        {
            Post.Clear();

            // The plate must pass the format check and the lookup before the dialog opens; either
            // failure returns false with no dialog.
            if (!gmdlChecks.CheckLP(tbLP)) { return false; }
            if (!LookupLP()) { return false; }
            // Linking and printing happen later in the dialog callbacks, so true here only means
            // the lookup succeeded.
            RequestLP();

            return true;
        }

        private bool PlateDetails()
        {
            GlobalInfo.gblMessage.ShowMessage("Updating License Plate");
            Post.PerformLPDetail();

            GlobalInfo.gblMessage.HideMessage();
            // A posting error returns false before iCnt is touched, so callers skip the label step
            // and iCnt keeps its previous value.
            if (Window.mBoxPostError()) { return false; }

            iCnt = 0;

            // Only the first Count element is read; a reply with Count 24 sets iCnt to 24, and
            // with PAL001 = 24 the pallet label prints.
            XmlNodeList node = Post.XMLReturn.GetElementsByTagName("Count");
            if (!(node == null) && node.Count > 0)
                iCnt = Convert.ToInt32(node.Item(0).InnerText);

            return true;
        }

        private bool AddPlateToPlate()
        {
            Post.Clear();

            // With only a pallet plate the pallet is the parent and no child is set; with only a
            // carton plate the carton is the parent; with both, say carton C1 and pallet P1, P1 is
            // the parent and C1 is posted as the child Plate.
            if (CtnPlate.Length == 0)
                Post.ParentPlate = PltPlate;
            else if (PltPlate.Length == 0)
                Post.ParentPlate = CtnPlate;
            else
            {
                Post.ParentPlate = PltPlate;
                if (CtnPlate.Length > 0)
                {
                    Post.Plate = CtnPlate;
                }
            }

            return PlateDetails();
        }

        private bool AddStockToPlate()
        {
            Post.Clear();

            // The carton is the parent when one was entered, otherwise the pallet; no child plate
            // is set here.
            if (CtnPlate.Length == 0)
            {
                Post.ParentPlate = PltPlate;
            }
            else
            {
                Post.ParentPlate = CtnPlate;
            }

            return PlateDetails();
        }

        private void RequestLP()
        {
            // Both plates are emptied before the dialog so AddPlateToPlate and the field defaults
            // see nothing from the previous build.
            CtnPlate = string.Empty;
            PltPlate = string.Empty;
            AskAllInput();
        }

        private void AskAllInput()
        {
            gfrmInputMany gFrm = new gfrmInputMany(this, "Please Enter", delegate { }, delegate { });
            gFrm.Text = GlobalInfo.Translation.Translate("License Plate Details");
            // The Carton LP field is offered only when the stock has a nonzero carton capacity.
            if (iCtnQty > 0)
            {
                gFrm.Items.Add(new gfrmInputManyItem("Carton LP", false, CtnPlate, eFieldType.Plate, delegate (string inputString)
                {
                    CtnPlate = inputString;

                    // This callback does not link the carton; iCnt is whatever the last
                    // PlateDetails call left, so the carton label prints only when that count
                    // matches the carton capacity, and otherwise the form is reset.
                    if (iCnt == iCtnQty)
                    {
                        Post.Plate = CtnPlate;
                        Post.LabelCode = "CARTON";
                        Post.PerformEDISCL();
                    }
                    else
                    {
                        Clear();
                    }


                }, null) { OnValidate = delegate (string inputString, System.ComponentModel.CancelEventArgs e)
                {
                    // A plate that fails ValidateLP cancels validation, so the field's entry is
                    // not accepted.
                    if (!gmdlChecks.ValidateLP(ref inputString))
                    {
                        e.Cancel = true;
                    }

                }});
            }

            gFrm.Items.Add(new gfrmInputManyItem("Pallet LP", false, CtnPlate, eFieldType.Plate, delegate (string inputString)
            {
                PltPlate = inputString;
                // The pallet is linked first, with the carton as child when one was entered; the
                // label prints only when the link succeeds and its Count equals the pallet
                // capacity, and any successful link resets the form.
                if (AddPlateToPlate())
                {
                    if (iCnt == iPltQty)
                    {
                        Post.Plate = PltPlate;
                        Post.LabelCode = "PALLET";
                        Post.PerformEDISCL();
                    }
                    Clear();
                }
            }, null) { OnValidate = delegate (string inputString, System.ComponentModel.CancelEventArgs e)
            {
                if (!gmdlChecks.ValidateLP(ref inputString))
                {
                    e.Cancel = true;
                }
            }});
            gFrm.Show();
        }


        /// <summary>
        /// On the single-prompt path the carton plate is linked first, and when its count reaches
        /// the carton capacity the carton label is printed and the same prompt is shown again
        /// asking for the pallet plate.
        /// </summary>
        private void Input_Accepted()
        {
            string sTemp = Input.txtInput.Text;
            if (!gmdlChecks.ValidateLP(ref sTemp)) { return; };

            if (InputType == eInputType.CartonLP)
            {
                CtnPlate = sTemp;
                if (AddPlateToPlate())
                {
                    if (iCnt == iCtnQty)
                    {
                        Post.Plate = CtnPlate;
                        Post.LabelCode = "CARTON";
                        Post.PerformEDISCL();
                        Input.Message = "Pallet LP :";
                        InputType = eInputType.PalletLP;
                        Input.Show();
                    }

                    else
                    {
                        // A carton that has not reached its capacity resets the whole form instead
                        // of moving on to the pallet.
                        Clear(true);
                    }
                }
            }
            else
            {
                // The pallet step links the pallet with the carton from the previous step as its
                // child, then prints the pallet label when its count equals the pallet capacity.
                PltPlate = sTemp;
                if (AddPlateToPlate())
                {
                    if (iCnt == iPltQty)
                    {
                        Post.Plate = PltPlate;
                        Post.LabelCode = "PALLET";
                        Post.PerformEDISCL();
                    }
                    Clear();
                }
            }
        }

        private void Input_Cancelled()
        {
        }

        private void frm_Load(object sender, System.EventArgs e)
        {
            if (!StartLoad())
            {
                return;
            }

            // The stock code and the two config fields are display-only; LookupLP fills the config
            // fields with the capacities.
            tbLP = cChain.CreateTB(eFieldType.Other, "LP", "Plate : ", 150);
            tbStdStock = cChain.CreateStockCode();
            tbStdStock.Enabled = false;

            tbCustom1 = cChain.CreateTB(eFieldType.Other, "Custom1", "Carton Config", 100);
            tbCustom1.Enabled = false;

            tbCustom2 = cChain.CreateTB(eFieldType.Other, "Custom2", "Pallet Config", 100);
            tbCustom2.Enabled = false;

            Input.Accepted += Input_Accepted;
            Input.Cancelled += Input_Cancelled;

            EndLoad();
            frm_Activated(sender, e);
        }

        private bool LookupLP()
        {
            // We'll do the lookup for Stock/Warehouse - we need it for capacity lookups
            LP.CheckStock = false;
            LP.CheckTopPlate = false;
            LP.CheckWarehouse = false;

            string plate = tbLP.Text;

            GlobalInfo.gblMessage.ShowMessage(LP.ShowMesssage(plate));

            if (LP.AskQuery == null) { LP.AskQuery = AskQuery; }
            bool OK = LP.LookupLP(plate);
            GlobalInfo.gblMessage.HideMessage();
            if (!OK) 
            {
              // A failed lookup shows LP's error and returns false, so no capacities are read.
              Window.mBoxError(LP.ErrorMessage, LP.ErrorHeader(plate));
              return false;
            }

            StockCode = AskQuery.StockCode;
            GlobalInfo.StockLookup.Lookup(StockCode);
            Warehouse = AskQuery.Warehouse;

            // StockCFFInfo fills AskQuery.CFFInfo; a failure is reported as a post error and stops
            // the post.
            if (!(AskQuery.StockCFFInfo(StockCode))) { Window.mBoxPostError(); return false; };

            // Capacities are reset on every lookup so values from a previous stock item cannot
            // carry over; a stock with only PAL001 = 40 gives iCtnQty 0, which hides the carton
            // field, and iPltQty 40.
            iCtnQty = 0; iPltQty = 0;
            tbCustom1.Text = "N/A";
            tbCustom2.Text = string.Empty;

            if (AskQuery.CFFInfo.ContainsKey("PAL001"))
            {
                tbCustom2.Text = AskQuery.CFFInfo["PAL001"].ToString();
                iPltQty = Convert.ToInt32(tbCustom2.Text);
            }

            if (AskQuery.CFFInfo.ContainsKey("CAR001"))
            {
                tbCustom1.Text = AskQuery.CFFInfo["CAR001"].ToString();
                iCtnQty = Convert.ToInt32(tbCustom1.Text);
                // stockmaster has 0 so put n/a
                if (iCtnQty == 0)
                    tbCustom1.Text = "N/A";
            }
            GlobalInfo.gblMessage.HideMessage();
            return true;
        }

        public clsFrmLPAdd()
            : base(gclsInfo.eProgram.eUnknown)
        {
            // frm_Load builds the plate and config fields and wires the single-prompt Input
            // events.
            Load += new System.EventHandler(this.frm_Load);      // initialize
            Start("LPBuild", "LP Pallet Build");
        }

    }
}
