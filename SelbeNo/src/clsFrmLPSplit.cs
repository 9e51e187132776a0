/*
 * Splits stock from one license plate onto a new or existing plate, optionally changing the stock
 * code or moving the stock to another bin. Program settings decide which optional fields exist, so
 * the new plate, new stock and new bin boxes and the default-bin checkbox may be null. Validating
 * the current plate loads its details into AskQuery; a second plate is looked up into AskQuery2
 * and must share warehouse and bin. PerformChecks resolves lot, serial and target plate.
 * PerformActions then creates a plate if needed, posts any stock change or bin transfer, removes
 * the stock from the original plate, adds it to the new one and prints labels as configured.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace SelbeNo
{
	public class clsFrmLPSplit : DirectForm
	{
			
#region Class data 

		AskQueryClass AskQuery = new AskQueryClass();
		/// <summary>
		/// Holds the lookup of the New LP plate. It is kept apart from AskQuery so the parent
		/// plate's lines and location stay available.
		/// </summary>
		AskQueryClass AskQuery2 = new AskQueryClass();
        gclsLP LP = new gclsLP();

        protected myControls.StockTextBox tbNewStock;

        bool bSplitLP = true;
        bool bMultiplier = true;
        bool bTransfer;
        bool bNewStock = true;
        bool bFillStock = true;
        string sDisplayDefault = string.Empty;
        bool bDefaultQtyToLP;

        /// <summary>
        /// Warehouse, Bin, Quantity, LPContainer, SO and Job are copied from the parent plate
        /// lookup in SetLPDetails. They are reused when the new plate is created and stock is
        /// moved.
        /// </summary>
        string StockCode = string.Empty;
        string Warehouse = string.Empty;
        string Bin = string.Empty;
        string NewBin = string.Empty;
        decimal Quantity;
        string LPContainer = string.Empty;
        string SO = string.Empty;
        string Job = string.Empty;
        /// <summary>
        /// dQty, sLot, sSerial and sStk are captured in PerformChecks and put back onto Post after
        /// CreateLP clears it.
        /// </summary>
        decimal dQty;
        string sLot;
        string sSerial;

        /// <summary>
        /// True when a new plate must be created: either there is no New LP field, or the field was
        /// left empty and the user agreed to create one.
        /// </summary>
        bool bCreate;

        bool bLabelReprint;

        /// <summary>
        /// The parent plate as read from Post after its check. NewLP is the target plate, either
        /// scanned or read from the CreateLP reply.
        /// </summary>
        string sOrgLP;
        string sStk;
        string NewLP = string.Empty;
		#endregion
			
#region Constructor

        public clsFrmLPSplit() : base(gclsInfo.eProgram.eLPSplit)
        {
            Load += frm_Load;
            Start("LPSplit", "LP Split");
        }

        private CheckBox withEventsField_cbDefaultBin;
        /// <summary>
        /// Assigning a checkbox moves the CheckStateChanged handler from the old control to the new
        /// one; setting null just detaches it.
        /// </summary>
        protected virtual CheckBox cbDefaultBin
        {
            get { return withEventsField_cbDefaultBin; }
            set
            {
                if (withEventsField_cbDefaultBin != null)
                {
                    withEventsField_cbDefaultBin.CheckStateChanged -= cbDefaultBin_CheckStateChanged;
                }
                withEventsField_cbDefaultBin = value;
                if (withEventsField_cbDefaultBin != null)
                {
                    withEventsField_cbDefaultBin.CheckStateChanged += cbDefaultBin_CheckStateChanged;
                }
            }
        }

        private void frm_Load(object sender, EventArgs e)
		{
			if (! StartLoad())
				return;
			
			string sDefault = string.Empty;
			
			SetLabelFlagandCode(eLabelFlag.NotRequired);

            bLabelReprint = GlobalInfo.Info.IsYes("LabelReprint", EProgram);
            bSplitLP = GlobalInfo.Info.IsYes("SplitLP", EProgram);
            bNewStock = GlobalInfo.Info.IsYes("Change", EProgram);
            bTransfer = GlobalInfo.Info.IsYes("Transfer", EProgram);
            bFillStock = GlobalInfo.Info.IsNotNo("FillStock", EProgram);
            sDisplayDefault = GlobalInfo.Info.FindInfoString("DisplayDefault", EProgram);
            
			sDefault = GlobalInfo.Info.FindInfoString("DefaultQty", EProgram);
			// A missing DefaultQty or "Yes" makes a chosen stock code fill the quantity with the
			// plate quantity. Any other value switches the chain to automatic quantity instead.
			if (sDefault == "Yes" || string.IsNullOrEmpty(sDefault))
				bDefaultQtyToLP = true;
			else
				cChain.AutoQuantity = true;

            bMultiplier = GlobalInfo.Info.IsYes("Multiplier", EProgram);

            tbLPParent = cChain.CreateTB(eFieldType.Plate, "LPParent", "Current LP");
            tbStdStock = cChain.CreateStockCode();
            tbQuantity = cChain.CreateQty(bMultiplier);
            tbSerial = cChain.CreateTB(eFieldType.Serial);
            tbLot = cChain.CreateTB(eFieldType.Lot);

            // tbLP, tbNewStock, tbBin and cbDefaultBin exist only when their settings ask for
            // them. Later code tests for null, or for the matching flag, before using them.
            if (bSplitLP)
                tbLP = cChain.CreateTB(eFieldType.Plate, "LP", "New LP");
            if (bNewStock)
                tbNewStock = cChain.CreateStockCode("NewStock", "New Stock");
            if (bTransfer)
                tbBin = cChain.CreateTB(eFieldType.Bin, "NewBin", "New Bin");
			if (sDisplayDefault == "Ask")
				cbDefaultBin = cChain.CreateCB("cbDefaultBin", "Transfer to default bin?");
			
			cChain.ValidatePlate  += HandleValidate;

            EndLoad();

            cChain.StockEvent += LookupStock;

            frm_Activated(sender, e);
		}
		
#endregion

#region Clear

        internal override void Clear() { Clear(true); }

        internal override void Clear(bool ClearAll)
        {
            base.Clear(ClearAll);
            
            tbLPParent.Clear();
            tbStdStock.Clear();
            tbQuantity.Clear();

            if (tbLP != null)
                tbLP.Clear();
            if (tbNewStock != null)
                tbNewStock.Clear();
            // Re-enables the bin box in case the default-bin checkbox had locked it.
            if (tbBin != null)
			{
                tbBin.Clear();
                tbBin.Enabled = true;
                tbBin.BackColor = System.Drawing.SystemColors.Window;
			}
            if (cbDefaultBin != null)
            {
                cbDefaultBin.Enabled = true;
                cbDefaultBin.Checked = false;
            }

            cChain.ForceFirstFocus();
        }

        public void cbDefaultBin_CheckStateChanged(object sender, EventArgs e)
        {
            // Ticking fills in the default bin before disabling the box, since SetBin only writes
            // to an enabled box. Unticking clears and unlocks the box.
            if (cbDefaultBin.Checked)
            {
                if (tbBin != null)
                {
                    SetBin();
                    tbBin.Enabled = false;
                    tbBin.BackColor = System.Drawing.SystemColors.ControlLight;
                }
            }
            else if (tbBin != null)
            {
                tbBin.Clear();
                tbBin.Enabled = true;
                tbBin.BackColor = System.Drawing.SystemColors.Window;
            }
        }

        #endregion
			
#region Post

        bool PerformChecks()
        {
            if (!gmdlChecks.CheckLP(tbLPParent))
                return false;
            if (!gmdlChecks.CheckStk(tbStdStock))
                return false;
            if (!gmdlChecks.CheckQty(tbQuantity))
                return false;
            if (!gmdlChecks.CheckLot(tbLot))
                return false;
            if (!gmdlChecks.CheckSerial(tbSerial))
                return false;

            // The new bin is checked only when one was typed.
            if (tbBin != null && tbBin.NotEmpty)
                if (!gmdlChecks.CheckBin(tbBin))
                    return false;

            // The target bin starts as the parent plate's bin. It becomes the typed bin only when
            // transfers are enabled and a bin was entered.
            NewBin = Bin;
            if (bTransfer && tbBin.NotEmpty)
                NewBin = tbBin.Text;

            // These are read from Post after the checks above have run.
            sStk = Post.StockCode;
            dQty = Post.Quantity;
            sLot = Post.Lot;
            sSerial = Post.Serial;

            bool blnFoundStock = false;
            // Looks for a parent plate line with the chosen stock code, also requiring the same
            // serial when the stock has serials. An empty lot or serial is filled from the
            // matching line; with several matches the last one wins.
            foreach (AskQueryClass.LineDetail item in AskQuery.LineDetails)
            {
                if (item.StockCode == sStk)
                {
                    if (GlobalInfo.StockLookup.Serials == gclsStockCodes.eSerials.None || item.Serial == sSerial)
                    {
                        if (string.IsNullOrEmpty(sLot))
                            sLot = item.Lot;
                        if (string.IsNullOrEmpty(sSerial))
                            sSerial = item.Serial;
                        blnFoundStock = true;
                    }
                }
            }
            if (! blnFoundStock)
            {
                Window.mBoxError("No details found for stock code on license plate");
                return false;
            }

            // Saved before the New LP check below, because NewLP is then read from Post.Plate
            // again.
            sOrgLP = Post.Plate;

            bCreate = true;
            // Without a New LP field a plate is always created. With one, an empty field asks
            // whether to create a plate and No aborts the post, while a filled field must pass
            // CheckLP and becomes the target.
            if (tbLP != null)
            {
                bCreate = false;
                if (tbLP.Empty)
                {
                    if (MessageBoxF.Show("No new plate - Create?", "Split Plate", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
                        return false;
                    bCreate = true;
                }
                else
                {
                    if (! gmdlChecks.CheckLP(tbLP))
                        return false;
                    NewLP = Post.Plate;
                }
            }
            return true;
        }

        bool PerformActions()
        {
            // CreateLP clears Post, so the parent plate and the stock details saved in
            // PerformChecks are put back afterwards.
            CreateLP();
            if (Window.mBoxPostError())
                return false;

            Post.ParentPlate = sOrgLP;
            Post.Plate = string.Empty;

            Post.StockCode = sStk;
            Post.Quantity = dQty;
            Post.Lot = sLot;
            Post.Serial = sSerial;

            // Steps run in this order: stock code change, bin transfer, removal from the original
            // plate, then addition to the new plate. Any step that shows a post error stops the
            // rest.
            if (! LPChangeStock())
                return false;
            if (! LPBinTransfer())
                return false;
            if (! LPRemoveStock())
                return false;
            if (! LPAddStock())
                return false;

            // Labels use the parent plate's container code. The original plate is printed when
            // reprinting is on; the new plate is printed unless labels are not required.
            if (bLabelReprint)
            {
                Post.Plate = sOrgLP;
                Post.LabelCode = LPContainer;
                Post.PerformEDISCL();
            }

            if (LabelFlag != eLabelFlag.NotRequired)
            {
                Post.Plate = NewLP;
                Post.LabelCode = LPContainer;
                Post.PerformEDISCL();
            }

            return true;
        }

        public override bool PerformPost()
        {
			Post.Clear();
            if (!PerformChecks())
                return false;

            GlobalInfo.SYSPRO.DisableRegistrationCheck();
            GlobalInfo.SYSPRO.SetTraceID();

			bool blnPosted = PerformActions();

            GlobalInfo.SYSPRO.ClearTraceID();
            GlobalInfo.SYSPRO.EnableRegistrationCheck();
            GlobalInfo.gblMessage.HideMessage();

			if (! blnPosted)
                return false;

            Clear(false);
            return true;
        }

        bool LPRemoveStock()
        {
            Post.Action = "Remove";
            Post.StockCode = sStk;

            // The parent plate check is run again before Post.Plate is used as the parent for the
            // removal.
            if (!gmdlChecks.CheckLP(tbLPParent))
                return false;
            if (tbLP != null)
                Post.ParentPlate = Post.Plate;
            Post.Plate = string.Empty;

            GlobalInfo.gblMessage.ShowMessage("Updating Original License Plate");
            Post.PerformLPDetail();

            return ! Window.mBoxPostError();
        }

        bool LPAddStock()
        {
            Post.Action = "Add";
            // When a new stock code was entered, the new code is added to the new plate; otherwise
            // the original code is added.
            if (bNewStock && tbNewStock.NotEmpty)
                Post.StockCode = tbNewStock.Text;

            Post.ParentPlate = NewLP;
            Post.Plate = string.Empty;

            GlobalInfo.gblMessage.ShowMessage("Updating New License Plate");
            Post.PerformLPDetail();

            return !Window.mBoxPostError();
        }

        bool LPChangeStock()
        {
            if (!bNewStock)
                return true;
            if (tbNewStock.Empty)
                return true;

            GlobalInfo.gblMessage.ShowMessage("Changing Stock Code");

            // Moves the stock out under the old code and back in under the new one. With quantity
            // 5, the first INVTMA posts -5 from the parent bin; the sign is then flipped back and
            // +5 of the new code goes into NewBin.
            Post.Quantity = -Post.Quantity;

            Post.Bin = Bin;
            Post.PerformINVTMA();

            if (Window.mBoxPostError())
                return false;

            Post.StockCode = tbNewStock.Text;
            Post.Quantity = -Post.Quantity;

            Post.Bin = NewBin;
            Post.PerformINVTMA();

            return ! Window.mBoxPostError();
        }

        bool LPBinTransfer()
        {
            if (! bTransfer)
                return true;
            if (tbBin.Empty)
                return true;
            // A stock code change has already put the new stock in NewBin, so no separate transfer
            // is posted.
            if (bNewStock && tbNewStock.NotEmpty)
                return true;

            GlobalInfo.gblMessage.ShowMessage("Performing Bin Transfer");

            Post.Bin = Bin;
            Post.DestinationBin = NewBin;
            Post.PerformBinTransfer();

            return !Window.mBoxPostError();
        }
        #endregion

#region Plate
        public void HandleValidate(string Name, ref bool Cancel)
        {
            if (this.Name != gmdlMain.CurrentForm)
                return;

            switch (Name)
            {
                case "tbLPParent":
                    Cancel = !LookupLP(tbLPParent.Text, true);
                    if (!Cancel)
                        SetLPDetails();
                    break;
                case "tbLP":
                    Cancel = !LookupLP(tbLP.Text, false);
                    // The new plate must be in the same warehouse and bin as the current plate.
                    // These checks run after the lookup and can cancel validation on their own.
                    if (AskQuery2.Warehouse != Warehouse)
                    {
                        Window.mBoxError("Plates are in different warehouses", LP.ErrorHeader(tbLP.Text));
                        Cancel = true;
                    }
                    if (AskQuery2.Bin != Bin)
                    {
                        Window.mBoxError("Plates are in different bins", LP.ErrorHeader(tbLP.Text));
                        Cancel = true;
                    }
                    break;
                default:
                    break;
            }
        }

        bool LookupLP(string Plate, bool Parent)
        {
			GlobalInfo.gblMessage.ShowMessage(LP.ShowMesssage(Plate));

            // Each plate has its own query object, so looking up the new plate does not overwrite
            // the parent's details.
            if (Parent)
                LP.AskQuery = AskQuery;
            else
                LP.AskQuery = AskQuery2;
			
			LP.CheckActive = true;
			LP.CheckStock = false;
			LP.CheckStockTake = true;
			LP.CheckTopPlate = false;
			LP.CheckWarehouse = false;
            bool Posted = LP.LookupLP(Plate);

			GlobalInfo.gblMessage.HideMessage();
			
			if (! Posted)
			{
				Window.mBoxError(LP.ErrorMessage, LP.ErrorHeader(Plate));
				return false;
			}
			
			return true;
		}

        void SetLPDetails()
        {
			Warehouse = AskQuery.Warehouse;
			Bin = AskQuery.Bin;
            Quantity = AskQuery.Quantity;
            LPContainer = AskQuery.Container;
            SO = AskQuery.SalesOrder;
            Job = AskQuery.Job;

            // CheckBinsByWhse may enable or disable the bin box for this warehouse; the
            // default-bin checkbox follows its state.
            cChain.CheckBinsByWhse(Warehouse, tbBin);
			if (cbDefaultBin != null && tbBin != null)
                cbDefaultBin.Enabled = tbBin.Enabled;

            // A single-line plate with FillStock on gets its stock code filled in, and focus moves
            // straight to quantity.
            if (AskQuery.LineDetails.Count == 1 && bFillStock)
            {
                tbStdStock.Text = AskQuery.StockCode;
                cChain.ForceFocus(tbQuantity);
            }
            else
                cChain.ForceFocus(tbStdStock);
        }

        private void LookupStock(bool Valid)
		{
			if (! Valid)
				return;
			
			// A quantity set automatically by the chain is kept.
			if (! cChain.QtyAutoSet)
				ClearTB(tbQuantity);
			ClearTB(tbLot);
			ClearTB(tbSerial);
			ClearTB(tbBin);
			
			// intCount doubles as a found flag: the first matching line sets it to -1, which ends
			// the loop. For lines A and B with stock code B, index 0 misses, index 1 matches and
			// the loop stops. For code C it ends at 2, which is not -1, so the error shows.
			int intCount = 0;
			while (intCount < AskQuery.LineDetails.Count && intCount != -1)
			{
                if (AskQuery.LineDetails[intCount].StockCode == tbStdStock.Trimmed)
                {
                    // The default comes from AskQuery.Quantity, the same value SetLPDetails stores
                    // as the plate quantity.
                    if (bDefaultQtyToLP)
                        tbQuantity.Quantity = AskQuery.Quantity;
                    tbLot.Text = AskQuery.LineDetails[intCount].Lot;
                    tbSerial.Text = AskQuery.LineDetails[intCount].Serial;
					if (sDisplayDefault == "Populate")
						SetBin();
					intCount = -1;
					cChain.ForceFocus(tbQuantity);
				}
				else
					intCount ++;
			}
			if (intCount != -1)
			{
				Window.mBoxError("Stock code not found on license plate!");
                cChain.ForceFocus(tbStdStock);
			}
		}

        void SetBin()
        {
            // Only writes to an existing, enabled bin box. It uses the stock code and the parent
            // plate's warehouse.
            if (tbBin != null && tbBin.Enabled)
            {
                GlobalInfo.gblMessage.ShowMessage("Looking up Default Bin");
                tbBin.Text = GlobalInfo.BinLookup.DefaultBin(tbStdStock.Text, AskQuery.Warehouse);
                GlobalInfo.gblMessage.HideMessage();
            }
        }

        bool CreateLP()
        {
            // bCreate was settled in PerformChecks; when it is false the target plate is already
            // known.
            if (! bCreate)
                return true;

            GlobalInfo.gblMessage.ShowMessage("Creating new license plate");

            Post.Clear();

            // The new plate takes the parent's container, warehouse, sales order and job, and is
            // placed in the target bin.
            Post.Container = LPContainer;
            Post.Warehouse = Warehouse;
            Post.Bin = NewBin;
            Post.SO = SO;
            Post.Job = Job;
            Post.Quantity = 1;
            Post.PerformLPMaster();

            if (Window.mBoxPostError())
                return false;

            // The new plate number is read from the Plate elements of the post reply; if several
            // come back, the last one is used. It is shown in the New LP box when that box exists.
            XmlNodeList List = Post.XMLReturn.GetElementsByTagName("Plate");
            if (List.Count > 0)
            {
                foreach (XmlNode item in List)
                {
                    if (item.Name == "Plate")
                    {
                        NewLP = item.InnerText;
                        if (tbLP != null)
                            tbLP.Text = NewLP;
                    }
                }
            }

            return true;
        }

        #endregion
    }
}
