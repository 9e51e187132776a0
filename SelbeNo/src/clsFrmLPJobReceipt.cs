/*
 * Screen for receiving finished goods from a job and packing them onto license plates. Entering a
 * job runs LookupJob, which loads the job's stock code, carton size and remaining quantity and
 * displays them. Accepting a receipt runs PerformPost, which validates the fields into Post
 * through CheckPost. It then posts in carton-sized chunks through OnePost, which performs the job
 * receipt, creates product plates and nests them in a carton plate. The open carton plate, its
 * item count (iCnt) and the Post object are shared state carried between receipts until the carton
 * label prints.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using SelbeNo.myControls;

namespace SelbeNo
{
    public class clsFrmLPJobReceipt : DirectForm
	{
		public clsFrmLPJobReceipt() : base(gclsInfo.eProgram.eLPJobReceipt)
		{
            Load += new System.EventHandler(frm_Load);

			Start("LPJobReceipts", "LP Job Receipts");
        }

		AskQueryClass AskQuery = new AskQueryClass();
		string sLastJob = string.Empty;
		private string StockCode = string.Empty;
		private string Warehouse = string.Empty;
		private List<string> sStkPlate = new List<string>();
		private string sCartonPlate = string.Empty;
		private string sCartonPlateCF = string.Empty;
		private string sProductContainer = string.Empty;
		private string sProductLPLabel = string.Empty;
		private string sCartonContainer = string.Empty;
		private string sCartonLPLabel = string.Empty;
		private bool bAskLot = true;
		private bool bAskSerial = true;
		private bool bAskQty = true;
		private string sBinOption = string.Empty;
		private string sBinDefault = string.Empty;
        private QuantityTextBox tbCtnQty;
        private myTextbox tbCustom2;
		int dQtyManufactured;
		int dQtyToMake;
		int dQtyRemaining;
		string sJobUOM;
		int iCtnQty = 0;
		int iPltQty = 0;
		string sLastPlate = string.Empty;
		string sLastPlateCount = string.Empty;
		string CtnPlate = string.Empty;
		string PltPlate = string.Empty;
		int iCnt = 0;
		bool bRealTime = false;
		bool bCombine = false;
		bool bCombining = false;
		bool bOverageAllowed = false;
		bool bLPInUse = false;
		string sBasis = string.Empty;

        /// <summary>
        /// Reads the site settings before building the field chain, because the settings decide
        /// which fields exist. The order of the CreateTB calls sets the entry order.
        /// </summary>
        private void frm_Load(object sender, System.EventArgs e)
		{
			if (!StartLoad()) return;

			bRealTime = GlobalInfo.Info.IsYes("RealTimeWip");

			sProductContainer = GlobalInfo.Info.FindInfoString("ProductContainer");
			sProductLPLabel = GlobalInfo.Info.FindInfoString("ProductLPLabel", "", EProgram);

			sCartonContainer = GlobalInfo.Info.FindInfoString("CartonContainer");
			sCartonLPLabel = GlobalInfo.Info.FindInfoString("CartonLPLabel", "", EProgram);

			sCartonPlateCF = GlobalInfo.Info.FindInfoString("CFF", "JobCartonLP", gclsInfo.eProgram.eUniversal);

			bAskLot = GlobalInfo.Info.IsNotNo("AskLot", "", EProgram);
			bAskSerial = GlobalInfo.Info.IsNotNo("AskSerial", "", EProgram);
			bAskQty = GlobalInfo.Info.IsYes("AskQty", "", EProgram);

			sBinOption = GlobalInfo.Info.FindInfoString("BinOption", "", gclsInfo.eProgram.eJobReceipts);
			sBinDefault = GlobalInfo.Info.FindInfoString("BinDefault", "", gclsInfo.eProgram.eJobReceipts);

			bLPInUse = GlobalInfo.Info.FindInfoString("LPRequiredFlag") == "InUse";

			// Only the first letter of the cost basis is kept, and it defaults to "C" when the
			// setting is blank; for example, a setting of "Standard" gives "S".
			sBasis = GlobalInfo.Info.FindInfoString("CostBasis", "", gclsInfo.eProgram.eJobReceipts);
			if (sBasis.Length == 0)
				sBasis = "C";
			else
				sBasis = sBasis.Substring(0, 1);

			tbJob = cChain.CreateTB(eFieldType.Job);
            tbStdStock = cChain.CreateStockCode();
            tbStdStock.Enabled = false;
            // With a bin option starting with "D" no bin field is built, and CheckPost posts to
            // sBinDefault instead.
            if (!sBinOption.StartsWith("D")) tbBin = cChain.CreateTB(eFieldType.Bin);
            if (bAskLot) tbLot = cChain.CreateTB(eFieldType.Lot);
            if (bAskSerial) tbSerial = cChain.CreateTB(eFieldType.Serial);
            tbQuantity = cChain.CreateQty();
            tbQuantity.Parent.Enabled = bAskQty;
            // When the quantity cannot be typed, a read-only field shows the job's made/to-make
            // figures in its place.
            if (!bAskQty)
            {
                tbCustom2 = cChain.CreateTB(eFieldType.Other, "JobDetail", "Job Qty");
                tbCustom2.Enabled = false;
            }
            tbCtnQty = cChain.CreateQty(true, "Carton");
            tbCtnQty.Caption = "Ctn Qty:";
            tbCtnQty.Enabled = false;

			cChain.JobEvent += new ControlChain.EventHandlerWithCancel(tbJob_Event);

            Input.Accepted += new gcntlInput.AcceptedEventHandler(Input_Accepted);
            Input.Cancelled += new gcntlInput.CancelledEventHandler(Input_Cancelled);

			EndLoad();

			if (bCombine)
				AddList();

            frm_Activated(sender, e);
        }

        /// <summary>
        /// Cancelling the chain event keeps focus on the job field until LookupJob accepts the job.
        /// </summary>
        private void tbJob_Event(ref bool Cancel)
		{
			if (!LookupJob())
			{
				Cancel = true;
				return;
			}
		}

		/// <summary>
		/// Re-entering the current job returns at once, with no password prompt and no new query. A
		/// different job needs the CHG-JOB password, and its carton count starts again from zero.
		/// </summary>
		private bool LookupJob()
		{
			if (tbJob.Empty) return false;
			if (!gmdlChecks.CheckJob(tbJob)) return false;

			if (tbJob.Text == sLastJob) return true;

			if (!GlobalInfo.Info.CheckPassword("CHG-JOB", "Job Change", false))
				return false;

			if (tbJob.Text != sLastJob)
				iCnt = 0;

			// Cleared before the query, so a failed lookup makes the next entry of the same job
			// run the full check again.
			sLastJob = string.Empty;

			if (tbQuantity != null)
				tbQuantity.Extra = string.Empty;

			GlobalInfo.gblMessage.ShowMessage("Checking Job...");

			AskQuery.IncludeCustomForms = true;
			if (!AskQuery.ParseJobQuery(tbJob.Text))
			{
				DialogResult Result = MessageBox.Show(AskQuery.ParseError, "Job Number", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

				GlobalInfo.gblMessage.HideMessage();
				return false;
			}

            GlobalInfo.gblMessage.HideMessage();

			StockCode = AskQuery.StockCode;

			GlobalInfo.StockLookup.Lookup(StockCode);

            if (tbStdStock != null)
                tbStdStock.Text = StockCode;
            
            // The stock's carton size is truncated to an int and becomes the default carton
            // quantity; 0 means the goods are not split into cartons.
            iCtnQty = (int)GlobalInfo.StockLookup.CartonQty();

			Warehouse = AskQuery.Warehouse;

			dQtyManufactured = (int)AskQuery.QtyManufactured;
			dQtyToMake = (int)AskQuery.QtyToMake;

			// For example, 100 to make and 100 made gives 0 remaining, which rejects the job
			// unless overage is allowed.
			dQtyRemaining = dQtyToMake - dQtyManufactured;
			if (dQtyRemaining <= 0 && !bOverageAllowed)
			{
				Window.mBoxError("Job Quantity Complete");
				return false;
			}

			sJobUOM = AskQuery.JobUOM;

			sLastJob = tbJob.Text;
			// Outside combine mode, an open carton plate saved on the job's custom field is
			// reopened, so a part-filled carton carries over between sessions.
			if (bCombine)
				sCartonPlate = string.Empty;
			else
				sCartonPlate = AskQuery.CFFString(sCartonPlateCF);

			sLastJob = tbJob.Text.Trim();

			DisplayJobInfo();

			return true;
		}

		
		/// <summary>
		/// Builds "to make / made UOM", for example "100 / 40 EA". While serials are being
		/// combined, the quantity pending in Post is included. dQtyRemaining is recomputed from the
		/// same figure.
		/// </summary>
		private void DisplayJobInfo()
		{
			decimal dQtyMfg = dQtyManufactured;

			if (bCombining)
				dQtyMfg += Post.Quantity;
			

			string sM = dQtyToMake.ToString() + " / " + dQtyMfg.ToString() + " " + sJobUOM;

			if (tbQuantity != null)
				tbQuantity.Extra = sM;
			if (tbCustom2 != null)
				tbCustom2.Text = sM;
			
			dQtyRemaining = dQtyToMake - (int)dQtyMfg;

            if (tbStdStock != null)
                tbStdStock.Text = GlobalInfo.StockLookup.StockCode;

			if (tbCtnQty != null)
			{
				if (iCtnQty > 0)
				{
					tbCtnQty.Text = iCtnQty.ToString();
                    tbCtnQty.Enabled = true;
				}
				else
				{
					tbCtnQty.Clear();
                    tbCtnQty.Enabled = true;
				}
			}
		}

		internal override void Clear()
		{
			Clear(true);
		}

		/// <summary>
		/// A partial clear keeps the job and, while combining, keeps Post so that the serials and
		/// quantity already scanned for the carton survive.
		/// </summary>
		internal override void Clear(bool ClearAll)
		{
			if (ClearAll)
				bCombining = false;
			
			if (!bCombining)
				Post.Clear();

			base.Clear(ClearAll);

			if (tbBin != null)
				tbBin.Clear();
			if (tbLot != null)
				tbLot.Clear();
			if (tbSerial != null)
				tbSerial.Clear();
			ClearTB(tbQuantity, "1", cChain.CommonParameters.DefaultQty == gclsInfo.eDefaultQty.One);
			sStkPlate.Clear();

			if (ClearAll)
			{
				tbJob.Clear();

				StockCode = string.Empty;

				if (tbStdStock != null)
					tbStdStock.Text = string.Empty;
				cChain.ToFocus = tbJob;

				if (tbQuantity != null)
					tbQuantity.Extra = string.Empty;
			}
			else
			{
				if (bAskLot) 
					cChain.ToFocus = tbLot;
				else if (bAskSerial) 
					cChain.ToFocus = tbSerial;
				else 
					cChain.ToFocus = tbQuantity;
				LookupJob();
			}

			if (ClearAll)
			{
				if (tbCtnQty != null)
				{
					tbCtnQty.Clear();
				}

				if (tbCustom2 != null)
					tbCustom2.Clear();

				sLastJob = string.Empty;

				if (lbList != null)
					lbList.Items.Clear();
			}

			if (!bCombining)
			{
				if (lbList != null)
					lbList.Items.Clear();
			}

			cChain.ForceFocus();
		}

		/// <summary>
		/// Rebuilds Post from the screen for one receipt. Each gmdlChecks call both validates a
		/// field and loads it into Post, which is why Post.Quantity can be compared right after
		/// CheckQty. Returns false at the first field that fails.
		/// </summary>
		public bool CheckPost()
		{
			Post.Clear();

			Post.RealTimeGL = bRealTime;
			Post.Basis = sBasis;

			if (!gmdlChecks.CheckStk(tbStdStock))
				return false;
			if (!gmdlChecks.CheckBin(tbBin))
				return false;
			if (sBinOption.StartsWith("D"))
				Post.Bin = sBinDefault;

			if (!gmdlChecks.CheckJob(tbJob))
				return false;

			if (bAskQty)
			{
				if (!gmdlChecks.CheckQty(tbQuantity)) return false;
				// For example, 5 remaining and 8 entered is rejected here, before anything posts.
				if (Post.Quantity > dQtyRemaining)
				{
					Window.mBoxError("Quantity entered over quantity remaining");
					return false;
				}
			}
			else
			{
				// The quantity field is disabled, so CheckQty would skip it.
				Post.Quantity = tbQuantity.Quantity;
				Post.UOM = tbQuantity.UOM;
			}

			if (!gmdlChecks.CheckSerial(tbSerial))
				return false;

			// A typed serial carries the whole entered quantity.
			if (tbSerial != null && tbSerial.Text.Length > 0)
				Post.AddSerial(tbSerial.Text, Post.Quantity);

            if (!gmdlChecks.CheckLot(tbLot))
                return false;
			
			if (!gmdlChecks.CheckRef(tbReference))
				return false;
			if (!gmdlChecks.CheckNote(tbNote))
				return false;

            if (tbStdWhse != null)
            {
                if (tbStdWhse.TextLength > 0)
                {
                    if (!gmdlChecks.CheckDestinationWH(tbStdWhse)) return false;
                }
            }

            // Restores the lookup to this job's stock, so that LPRequired and carton data used
            // later in the post describe the right item.
            if (GlobalInfo.StockLookup.StockCode != StockCode)
				GlobalInfo.StockLookup.Lookup(StockCode);

			// The carton field can override the stock's carton size, and this value decides when
			// OnePost treats a combined carton as full.
			iCtnQty = (int)tbCtnQty.Quantity;

			return true;
		}

		/// <summary>
		/// In combine mode, the first receipt validates normally and starts combining. Each later
		/// scan adds one serial and its quantity to the running Post.Quantity. Entry and buttons
		/// stay disabled while posting.
		/// </summary>
		public override bool PerformPost()
		{

			if (bCombine && bCombining)
			{
				if (tbSerial != null)
				{
					// Serial validation is skipped only when the quantity already matches a carton
					// and no serial was typed.
					if (Post.Quantity != iCtnQty || tbSerial.Text.Length > 0)
					{
						if (!gmdlChecks.CheckSerial(tbSerial))
							return false;
					}

					if (tbSerial.Text.Length > 0)
					{
						// AddSerial returning false is treated as a duplicate; the serial is
						// cleared so the next scan starts empty.
						if (!Post.AddSerial((tbSerial.Text), Convert.ToDecimal(tbQuantity.Text), false))
						{
							tbSerial.Text = string.Empty;
							Window.FlashError(this);
							Window.mBoxError("Duplicate Serial Number");
							return false;
						}

						AddToList(tbSerial.Text);
						Post.Quantity += Convert.ToDecimal(tbQuantity.Text);
						tbSerial.Text = string.Empty;
					}
				}
			}
			else
			{
				if (!CheckPost())
					return false;

				if (bCombine)
				{
					bCombining = true;
					AddToList(tbSerial.Text);
				}
			}

            cChain.DisableEntry();
            cChain.DisableButtons();

			Window.FlashGood(this);
			DisplayJobInfo();

			bool bPosted = true;

			// A quantity that fits one carton posts once. A larger one is split; for example, 25
			// with a carton of 10 posts 10, 10 and then 5, each forced through OnePost(true).
			if (tbCtnQty.Quantity == 0 || Post.Quantity <= tbCtnQty.Quantity)
			{
				dQty = Post.Quantity;
				bPosted = OnePost();
			}
			else
			{
				decimal dRemaining = Post.Quantity;
				while (dRemaining > 0 & bPosted)
				{
					dQty = tbCtnQty.Quantity;
					if (dQty > dRemaining)
						dQty = dRemaining;
					Post.Quantity = dQty;
					bPosted = OnePost(true);
					dRemaining -= dQty;

					// OnePost and the carton steps overwrite Post fields, so Post is reloaded from
					// the screen before the next chunk; Post.Quantity is then reset from dQty at
					// the top of the loop.
					CheckPost();
				}
			}

            cChain.EnableEntry();
            cChain.EnableButtons();
			
            if (bPosted)
			{
				Clear(false);
				DisplayJobInfo();
			}

			return bPosted;
		}

		/// <summary>
		/// Quantity of the chunk being posted, read by AddStockToPlate and added to the made count.
		/// </summary>
		decimal dQty;
		private bool OnePost()
		{
			return OnePost(false);
		}
		/// <summary>
		/// Force posts even a combined carton that is not yet full; without it, a combining receipt
		/// below the carton quantity returns true and keeps accumulating.
		/// </summary>
		private bool OnePost(bool Force)
		{
			if (dQtyRemaining <= 0 && !bOverageAllowed)
			{
				Window.mBoxError("Job Quantity Complete");
				return false;
			}

			if (bCombining)
			{
				if (!Force && Post.Quantity < iCtnQty)
					return true;
			}

			Window.FlashWarning(this);

			Post.PerformJobReceipt();
			cChain.LastVisible = true;

			// mBoxPostError returns true when the receipt failed, and the plate steps are then
			// skipped.
			if (Window.mBoxPostError(string.Empty, "Error performing job receipt"))
			{
				tbJob.Focus();
				return false;
			}

			CreateStockLP();
			AddStockToCarton(Force);

			// A combined carton adds the carton quantity to the made count and ends combining;
			// otherwise the chunk quantity is added.
			if (bCombining)
			{
				dQtyManufactured += iCtnQty;
				iCnt = 0;
				bCombining = false;
			}
			else
			{
				dQtyManufactured += (int)dQty;
			}
			return true;
			
		}

		private bool AddStockToCarton()
		{
			return AddStockToCarton(false);
		}
		/// <summary>
		/// Opens a carton plate (a master plate of quantity 1) when none is open and saves it on
		/// the job outside combine mode. It then nests the new product plates in it, or adds the
		/// stock directly when none were created. PlateDetails refreshes iCnt from the reply.
		/// </summary>
		private bool AddStockToCarton(bool ForcePrint)
		{
			if (sCartonPlate.Length == 0)
			{
				Post.Container = sCartonContainer;
				Post.Warehouse = Warehouse;
				Post.Job = tbJob.Text;

				if (tbBin != null)
					Post.Bin = tbBin.Text;

				Post.Quantity = 1;
				Post.ClearExtra();
				Post.PerformLPMaster();
				if (Window.mBoxPostError("Error creating carton license plate"))
					return false;

				sCartonPlate = Post.ParentPlate;

				if (!bCombine)
					Post.WriteCFF("JOB", sCartonPlateCF, sCartonPlate, new string[] { tbJob.Text });
			}

			if (sStkPlate.Count > 0)
				AddPlateToPlate();
			else
				AddStockToPlate();

			// For example, with a carton quantity of 12, the label prints once the returned count
			// reaches 12. After printing, the next receipt opens a new carton.
			if (bCombine || ForcePrint || iCnt >= iCtnQty || iCtnQty == 0)
			{
				sLastPlate = sCartonPlate;
				sLastPlateCount = iCnt.ToString();
				PrintCartonLabel();
				sCartonPlate = string.Empty;
			}
			return true;
		}


		private void PrintCartonLabel()
		{
			PrintCartonLabel(string.Empty);
		}
		/// <summary>
		/// An empty Plate prints the open carton with the live count, then removes it from the job
		/// and closes it. A given plate, used for reprint, prints with the count saved when it last
		/// printed. Nothing prints when no carton label is configured.
		/// </summary>
		private void PrintCartonLabel(string Plate)
		{
			if (sCartonLPLabel.Length == 0)
				return;

			string sP = Plate;
			string ic = sLastPlateCount;

			if (sP.Length == 0)
			{
				sP = sCartonPlate;
				ic = iCnt.ToString();
			}

			if (sP.Length == 0)
			{
				Window.mBoxError("No LP carton label to print");
				return;
			}

			GlobalInfo.gblMessage.Message = "Printing carton label";
			GlobalInfo.gblMessage.ShowMessage();
			
			Post.Serial = string.Empty;

			Post.Plate = sP;
			Post.LabelType = "License Plate";
			Post.LabelCode = sCartonLPLabel;
			Post.LabelCount = 1;
			Post.AddExtra("Extra1", ic);
			Post.PerformEDISCL();
			Window.mBoxPostError("Error printing carton label");

			if (Plate.Length == 0)
			{
				if (!bCombine)
					Post.WriteCFF("JOB", sCartonPlateCF, string.Empty, new string[] { tbJob.Text });
				sCartonPlate = string.Empty;
			}
		}

		/// <summary>
		/// Returns false without creating plates when no product container is set, or when plates
		/// are in use but this stock does not need one. Each plate returned by the master post
		/// receives one unit of the stock and, when configured, its own label.
		/// </summary>
		private bool CreateStockLP()
		{
			if (string.IsNullOrEmpty(sProductContainer)) return false;
			if(bLPInUse)
            {
				if (GlobalInfo.StockLookup.LPRequired == 0) return false;
            }			

			Post.Container = sProductContainer;
			Post.Warehouse = Warehouse;
			Post.Job = tbJob.Text;
			
			if (tbBin != null)
				Post.Bin = tbBin.Text;

			Post.ClearExtra();
			Post.Message = "Creating License Plates";
			Post.PerformLPMaster();
			// On failure sStkPlate is left as it was, so AddStockToCarton uses the plates already
			// in that list.
			if (Post.ErrorsOrWarning)
			{
				
				return false;
			}
			XmlNodeList NewPlates = Post.XMLReturn.GetElementsByTagName("Plate");
			sStkPlate.Clear();

			Post.Clear();
			Post.StockCode = tbStdStock.Text;
			Post.Quantity = 1;
			if (NewPlates.Count > 0)
			{
				foreach (XmlNode node in NewPlates)
				{
					if (node.Name == "Plate")
					{
						Post.Message = "Updated License Plate";
						Post.ParentPlate = node.InnerText;
						sStkPlate.Add(node.InnerText);
						Post.PerformLPDetail();
						if (Window.mBoxPostError())
						{
							return false;
						}
					}
				}

			}
			
			if (!string.IsNullOrEmpty(sProductLPLabel))
			{
				Post.LabelCode = sProductLPLabel;
				Post.LabelType = "LICENSE PLATE";

				if (sStkPlate.Count > 0)
				{
					foreach (string sP in sStkPlate)
					{
						Post.Message = "Printing License Plates";
						Post.Plate = sP;
						Post.PerformEDISCL();
						if (Window.mBoxPostError())
							return false;
					}
				}
			}
			GlobalInfo.gblMessage.HideMessage();
			return true;
		}
		
		private bool CreateStockLPOld()
		{
			if (string.IsNullOrEmpty(sProductContainer)) return false;

			Post.Container = sProductContainer;
			Post.Warehouse = Warehouse;
			Post.Job = tbJob.Text;
			Post.ClearExtra();
			Post.PerformLPMaster();
			if (Window.mBoxPostError("Error creating product license plate")) return false;

			Post.ClearExtra();
			Post.PerformLPDetail();
			if (Window.mBoxPostError("Error adding product to license plate")) return false;

			if (sProductLPLabel.Length > 0)
			{
				GlobalInfo.gblMessage.Message = "Printing product label";
				GlobalInfo.gblMessage.ShowMessage();
				Post.LabelType = "License Plate";
				Post.LabelCode = sProductLPLabel;
				Post.LabelCount = 1;
				Post.PerformEDISCL();
				Window.mBoxPostError("Error printing product label");
			}
			return true;
		}

		/// <summary>
		/// Asks the server to return the plate's item count and stores it in iCnt. A missing Count
		/// element leaves 0, and a posting error returns false without touching iCnt.
		/// </summary>
		private bool PlateDetails()
		{
			GlobalInfo.gblMessage.ShowMessage("Updated License Plate");
			Post.AddExtraXMLIn("Return", "Count");
			Post.PerformLPDetail();
			GlobalInfo.gblMessage.HideMessage();
			if (Post.ErrorMessage.Length > 0)
			{
				Window.mBoxError(Post.ErrorMessage, "Posting Error");
				return false;
			}
			iCnt = 0;
			XmlNodeList TheNodes = Post.XMLReturn.GetElementsByTagName("Count");
			if (TheNodes != null && TheNodes.Count > 0)
				iCnt = Convert.ToInt32(TheNodes.Item(0).InnerText);
			return true;
		}
		/// <summary>
		/// Nests every product plate, one each, under the open carton plate.
		/// </summary>
		private bool AddPlateToPlate()
		{
			Post.Clear();
			Post.ParentPlate = sCartonPlate;
			foreach (string sP in sStkPlate)
			{
				Post.PlateInfo plt = default(Post.PlateInfo);
				plt.Plate = sP;
				plt.Quantity = 1;
				Post.PlateList.Add(plt);
			}
			return PlateDetails();
		}

		private bool AddStockToPlate()
		{
			// KeepSerials is set before Post.Clear so that it is in force for that clear.
			Post.KeepSerials = true;
			Post.Clear();
			// With no carton open, the stock goes straight onto the pallet plate entered by the
			// user.
			if (sCartonPlate.Length == 0)
				Post.ParentPlate = PltPlate;
			else
				Post.ParentPlate = sCartonPlate;
			Post.StockCode = StockCode;
			Post.Quantity = dQty;
			if (tbSerial != null)
				Post.Serial = tbSerial.Text;
			if (tbLot != null)
				Post.Lot = tbLot.Text;
			return PlateDetails();
		}

		private void RequestLP()
		{
			CtnPlate = string.Empty;
			PltPlate = string.Empty;
			AskAllInput();
		}
        private enum eInputType { CartonLP, PalletLP };

        private eInputType InputType; 

        /// <summary>
        /// Carton mode adds the stock to the typed carton plate, then prints a CARTON label and
        /// asks for a pallet once the count equals the carton quantity. Pallet mode nests the
        /// carton, or the loose stock when no carton was given, then prints a PALLET label when the
        /// count equals iPltQty.
        /// </summary>
        private void Input_Accepted()
        {
            if (InputType == eInputType.CartonLP)
            {
                CtnPlate = Input.txtInput.Text;
                AddStockToPlate();
                if (iCnt == iCtnQty)
                {
                    Post.Plate = CtnPlate;
                    Post.LabelCode = "CARTON";
                    Post.PerformEDISCL();
                    // ask for pallet LP
                    Input.Message = "Pallet LP :";

                    InputType = eInputType.PalletLP;
                    Input.Show();
                }

            }
            else
            { 
                PltPlate = Input.txtInput.Text;
                if (CtnPlate.Length == 0)
                    AddStockToPlate();
                else
                    AddPlateToPlate();
                if (iCnt == iPltQty)
                {
                    Post.Plate = PltPlate;
                    Post.LabelCode = "PALLET";
                    Post.PerformEDISCL();
                }
            }
        }

        private void Input_Cancelled()
        {
        }

        private void AskAllInput()
        {
            gfrmInputMany frmAskInputs = new gfrmInputMany(this, "Please Enter", () => { }, () => { });
            frmAskInputs.Text = GlobalInfo.Translation.Translate("License Plate Details");

            if (iCtnQty > 0)
            {
                gfrmInputManyItem item = new gfrmInputManyItem("Carton LP", false, CtnPlate, eFieldType.Plate, (string inputString) =>
                {
                    CtnPlate = inputString; AddStockToPlate();
                    if (iCnt == iCtnQty)
                    {
                        Post.Plate = CtnPlate;
                        Post.LabelCode = "CARTON";
                        Post.PerformEDISCL();
                    }
                }, null);
                frmAskInputs.Items.Add(item);
            }

            gfrmInputManyItem itmPalletLP = new gfrmInputManyItem("Pallet LP", false, CtnPlate, eFieldType.Plate, (string inputString) => {
                PltPlate = inputString;
                if (CtnPlate.Length == 0)
                    AddStockToPlate();
                else
                    AddPlateToPlate();
                if (iCnt == iPltQty) 
                {
                    Post.Plate = PltPlate;
                    Post.LabelCode = "PALLET";
                    Post.PerformEDISCL();
                } }, null);
            frmAskInputs.Items.Add(itmPalletLP);

            frmAskInputs.Show();
        }

        /// <summary>
        /// Closes a part-filled combined carton on demand, behind the CLS-CTN password, by forcing
        /// OnePost, then clears the list of scanned serials.
        /// </summary>
        private void btnPrint_Click(object sender, EventArgs e)
		{
			if (!bCombining) return;

			if (!GlobalInfo.Info.CheckPassword("CLS-CTN", "Close Carton", true))
				return;
			
			OnePost(true);

			DisplayJobInfo();
			if (lbList != null)
				lbList.Items.Clear();
		}

		/// <summary>
		/// Reprints the carton label that printed last, with its saved count.
		/// </summary>
		private void btnReprint_Click(object sender, EventArgs e)
		{
			PrintCartonLabel(sLastPlate);
			tbSerial.Focus();
        }


    }
}
