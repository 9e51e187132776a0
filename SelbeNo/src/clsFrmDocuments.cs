/*
 * Document printing form. frm_Load creates each field only when its Ask setting allows it: lot and
 * plate must be Yes, while the others appear unless set to No. PerformPost checks only fields that
 * exist and are filled, except quantity, which is checked whenever present. It then sends the
 * request with PerformEDISCL while "Printing Document" is shown. An error is reported in a message
 * box with the entries kept; success leads to a full clear. Clear resets warehouse to DefaultWhse,
 * quantity as DefaultQty directs, and date to today.
 */
using System;
using SelbeNo.myControls;

namespace SelbeNo
{
	internal class clsFrmDocuments : DirectForm
	{
		private bool bAskStockCode;
		private bool bAskJob;
		private bool bAskPO;
		private bool bAskWhse;
		private bool bAskBin;
		private bool bAskLot;
		private bool bAskSerial;
		private bool bAskPlate;
		private bool bAskQty;
		private bool bAskCode;
		private bool bAskExtra;
		private string sExtraDesc;
		private bool bAskDate;
		private string sDateDesc;
		private string sDefaultWhse;
		
		private myTextbox tbWhse;
		private myTextbox tbDate;
		private myTextbox tbPlate;
		
		internal override void Clear()
		{
			Clear(true);
		}
		internal override void Clear(bool ClearAll)
		{
			Post.Clear();
			
			if (tbStdStock != null)
				tbStdStock.Clear();
			if (tbJob != null)
				tbJob.Clear();
			if (tbPO != null)
				tbPO.Clear();
			// The warehouse box is reset to the configured default rather than emptied.
			if ((tbWhse != null))
				tbWhse.Text = sDefaultWhse;
			if (tbBin != null)
				tbBin.Clear();
			if (tbLot != null)
				tbLot.Clear();
			if (tbSerial != null)
				tbSerial.Clear();
			if (tbPlate != null)
				tbPlate.Clear();
			
			ClearTB(tbQuantity, "1", cChain.CommonParameters.DefaultQty == gclsInfo.eDefaultQty.One);
			if (tbLabelCode != null)
				tbLabelCode.Clear();
			if (tbExtra1 != null)
				tbExtra1.Clear();
			if (tbDate != null)
				tbDate.Text = DateTime.Now.ToString("yyyy-MM-dd");
			
			cChain.ForceFirstFocus();
		}
		public override bool PerformPost()
		{
			Post.Clear();
			
			if ((tbStdStock != null) && tbStdStock.NotEmpty)
                if (!gmdlChecks.CheckStk(tbStdStock)) return false;
			
			if ((tbJob != null) && tbJob.NotEmpty)
                if (!gmdlChecks.CheckJob(tbJob)) return false;
			
			if ((tbPO != null) && tbPO.NotEmpty)
                if (!gmdlChecks.CheckPO(tbPO)) return false;
			
			// The default warehouse goes into Post first. An absent or blank warehouse box
			// therefore posts the default, while a filled box is checked by CheckWH.
			Post.Warehouse = sDefaultWhse;
			if ((tbWhse != null) && tbWhse.NotEmpty)
                if (!gmdlChecks.CheckWH(tbWhse)) return false;
			
			if ((tbBin != null) && tbBin.NotEmpty)
                if (!gmdlChecks.CheckBin(tbBin)) return false;
			
			if ((tbLot != null) && tbLot.NotEmpty)
                if (!gmdlChecks.CheckLot(tbLot)) return false;
			
			if ((tbSerial != null) && tbSerial.NotEmpty)
                if (!gmdlChecks.CheckSerial(tbSerial)) return false;
			
			if ((tbPlate != null) && tbPlate.NotEmpty)
                if (!gmdlChecks.CheckLP(tbPlate)) return false;
			
			// Unlike the other fields, quantity is checked even when blank.
			if ((tbQuantity != null) && !gmdlChecks.CheckQty(tbQuantity))
				return false;
			
			if ((tbLabelCode != null))
				Post.LabelCode = tbLabelCode.Text;
			if ((tbExtra1 != null))
				Post.AddExtra("Extra1", tbExtra1.Text);
			if ((tbDate != null))
			{
				string sOutputDate = string.Empty;
                // CheckDate returns the converted date in sOutputDate, which is sent as the
                // LabelDate extra.
                if (!gmdlChecks.CheckDate(tbDate, ref sOutputDate)) return false;

                Post.AddExtra("LabelDate", sOutputDate);
			}

            GlobalInfo.gblMessage.ShowMessage("Printing Document");
            Post.PerformEDISCL();
            GlobalInfo.gblMessage.HideMessage();

            // The result is judged by a non-empty ErrorMessage, shown in a standard WinForms
            // message box.
            if (Post.ErrorMessage.Length > 0)
            {
                System.Windows.Forms.MessageBox.Show(Post.ErrorMessage, "Posting Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                return false;
            }
			
			// Every field is reset after a successful print.
			Clear(true);
			return true;
		}
		
		private void frm_Load(System.Object sender, System.EventArgs e)
		{
			// Load information
			if (!StartLoad())
				return;
			
			// Defaults
			bAskStockCode = GlobalInfo.Info.IsNotNo("AskStockCode", string.Empty, EProgram);
			bAskJob = GlobalInfo.Info.IsNotNo("AskJob", string.Empty, EProgram);
			bAskPO = GlobalInfo.Info.IsNotNo("AskPO", string.Empty, EProgram);
			bAskWhse = GlobalInfo.Info.IsNotNo("AskWarehouse", "", EProgram);
			bAskBin = GlobalInfo.Info.IsNotNo("AskBin", string.Empty, EProgram);
			bAskLot = GlobalInfo.Info.IsYes("AskLot", string.Empty, EProgram);
			bAskSerial = GlobalInfo.Info.IsNotNo("AskSerial", string.Empty, EProgram);
			bAskPlate = GlobalInfo.Info.IsYes("AskPlate", string.Empty, EProgram);
			bAskQty = GlobalInfo.Info.IsNotNo("AskQty", string.Empty, EProgram);
			bAskCode = GlobalInfo.Info.IsNotNo("AskCode", string.Empty, EProgram);
			bAskExtra = GlobalInfo.Info.IsNotNo("AskExtra", string.Empty, EProgram);
			sExtraDesc = GlobalInfo.Info.FindIfExists("ExtraDesc", EProgram, "Extra");
			bAskDate = GlobalInfo.Info.IsNotNo("AskDate", string.Empty, EProgram);
			sDateDesc = GlobalInfo.Info.FindIfExists("DateDesc", EProgram, "Label Date");
			sDefaultWhse = GlobalInfo.Info.FindInfoString("DefaultWhse", "", EProgram);
			
			// Set before any field is created.
			cChain.CheckSerialOverride = false;
			if (bAskStockCode)
				tbStdStock = cChain.CreateStockCode();
			
			if (bAskJob)
				tbJob = cChain.CreateTB(eFieldType.Job);
			
			if (bAskPO)
				tbPO = cChain.CreateTB(eFieldType.PO);
			
			if (bAskWhse)
				tbWhse = cChain.CreateTB(eFieldType.Warehouse);
			
			// The bin field also needs the global Bins setting on.
			if (bAskBin && GlobalInfo.Info.Bins)
				tbBin = cChain.CreateTB(eFieldType.Bin);
			
			if (bAskLot)
				tbLot = cChain.CreateTB(eFieldType.Lot);
			
			if (bAskSerial)
				tbSerial = cChain.CreateTB(eFieldType.Serial);
			
			if (bAskPlate)
				tbPlate = cChain.CreateTB(eFieldType.Plate);
			
			if (bAskQty)
				tbQuantity = cChain.CreateQty();
			
			// The label code box is captioned "Document", and the extra and date boxes use the
			// configured captions.
			if (bAskCode)
				tbLabelCode = cChain.CreateTB(eFieldType.Other, "DocumentCode", "Document");
			
			if (bAskExtra)
				tbExtra1 = cChain.CreateTB(eFieldType.Other, "Extra1", sExtraDesc);
			
			if (bAskDate)
				tbDate = cChain.CreateTB(eFieldType.Other, "Date", sDateDesc);
			
            this.Controls.Add(cChain.AddButtons());
			gmdlMenus.AddQueries(this);
			gmdlMenus.AddModules(this);
			gmdlMenus.AddHelp(this);
			gmdlMenus.AddContextMenu(this);
			imgSignal = NetworkStatus.CreateImage();
			this.Controls.Add(imgSignal);
            bMaximized = Window.Restore(this);
			
			this.Activated += new System.EventHandler(frm_Activated);
			frm_Activated(sender, e);
		}
		
		public clsFrmDocuments()
			: base(gclsInfo.eProgram.eDocuments)
		{
            Load += new System.EventHandler(frm_Load);
            Start("Documents", "Documents");
		}
	}
}
