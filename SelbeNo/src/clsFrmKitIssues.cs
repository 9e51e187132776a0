/*
 * Drives a form that reports kit issues against a job: one post can issue the job's materials
 * automatically, book labor and record scrap. frm_Load reads the settings into the shared
 * clsJobUtilities object and creates the fields, and tbJob_Event looks up the job to show its
 * quantities and unit of measure. PerformPost validates the fields, collects scrap from the scrap
 * fields and from the list built by btnScrap_Click, and may raise the job quantity by the scrap.
 * It then runs PerformAutoIssue, Job.PerformAutoLabor and Job.PerformScrap in that order, each
 * only if the steps before it succeeded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using SelbeNo.My;

namespace SelbeNo
{
	public class clsFrmKitIssues : DirectForm
	{
		private AskQueryClass AskQuery = new AskQueryClass();
		private string sBasis = string.Empty;
		private string sComplete = string.Empty;
		private bool bClearAll = true;
		private bool bOperation;
		private string sLastJob = string.Empty;
		private string IssueXML;
		private string sUOM;
		/// <summary>
		/// Operation numbers whose posts add the scrap quantity to the job quantity, read from the
		/// comma-separated IncQtyByScrap setting.
		/// </summary>
		private List<int> opsQtyAdj = new List<int>();

		private bool bDispQty;

		private bool bDispUOM;

		private bool bDispStk;

		private bool bCheck;

		private bool bScrap;

		private bool bQtyFromPrevOp;

		private clsJobUtilities Job = new clsJobUtilities();

		private Button btnScrap;
		private string sAutoSerial;
		private bool bDisplayJnl;

		public clsFrmKitIssues() : base(gclsInfo.eProgram.eKitIssues)
		{
			Load += new EventHandler(frm_Load);
			Start("KitIssues", "Kit Issues");
		}

		internal override void Clear()
		{
			Clear(true);
		}

		/// <summary>
		/// Clears the posting data and the job's last-lookup record, so the next job entry is
		/// looked up again. A full clear empties the job and returns focus to it. Otherwise the job
		/// stays and focus goes to the quantity, so more can be posted to the same job.
		/// </summary>
		internal override void Clear(bool ClearAll)
		{
			Post.Clear();
			base.Clear(ClearAll);
			Job.LastJob = string.Empty;
			sLastJob = string.Empty;
			if (bDispStk)
			{
				tbStdStock.Clear();
			}
			if (ClearAll)
			{
				tbJob.Clear();
				cChain.ToFocus = tbJob;
				if (tbQuantity != null)
				{
					tbQuantity.Extra = string.Empty;
				}
			}
			else if (tbQuantity != null)
			{
				cChain.ToFocus = tbQuantity;
			}
			cChain.ForceFocus();
		}

		/// <summary>
		/// Validates and posts one kit issue. Returns false when a check fails or the post reports
		/// an error, leaving the entries for correction. On success it shows the journal number if
		/// configured and clears as the Clear setting says.
		/// </summary>
		public override bool PerformPost()
		{
			Post.Clear();
			Post.RealTimeGL = RealTime;
			if (!gmdlChecks.CheckJob(tbJob))
			{
				return false;
			}
			if (!gmdlChecks.CheckQty(tbQuantity))
			{
				return false;
			}
			// The operation check runs after CheckQty because it validates the operation against
			// the quantity now on Post.
			if (tbOperation != null)
			{
				if (!gmdlChecks.CheckOperation(tbOperation))
				{
					return false;
				}
				if (!Job.CheckJobOperation(tbJob.Text, Convert.ToInt32(tbOperation.Text), Post.Quantity))
				{
					tbOperation.Focus();
					return false;
				}
			}
			if (!gmdlChecks.CheckRef(tbReference))
			{
				return false;
			}
			if (!gmdlChecks.CheckNote(tbNote))
			{
				return false;
			}
			// Scrap comes from the scrap fields, when a code is entered, and from each list entry;
			// an entry "BENT/2" adds scrap 2 under code BENT.
			if (bScrap)
			{
				if (tbScrapCode.Text.Length > 0)
				{
					if (!Job.CheckScrap(tbScrapCode.Text, tbScrapQty.Quantity))
					{
						return false;
					}
					Post.AddScrap(tbScrapQty.Quantity, tbScrapCode.Text);
				}
				string[] s = null;
				foreach (object o in lbList.Items)
				{
					s = ((string)o).Split('/');
					Post.AddScrap(Convert.ToDecimal(s[1]), s[0]);
				}
			}
			// In this mode the quantity is replaced: operation 1 uses the job's quantity to make,
			// and any other operation uses the previous operation's completed less scrapped, so 50
			// completed and 5 scrapped gives 45. A result of zero or less stops the post.
			if (bQtyFromPrevOp)
			{
				if (Job.Operation == 1)
				{
					Post.Quantity = Job.QtyToMake;
				}
				else
				{
					Post.Quantity = Job.AskQuery.LaborAlloc[Job.PreviousOp].QtyCompleted - Job.AskQuery.LaborAlloc[Job.PreviousOp].QtyScrapped;
				}
				if (Post.Quantity <= 0m)
				{
					Window.mBoxError("Quantity from previous operation <= 0 (" + Post.Quantity.ToString() + ")");
					return false;
				}
			}
			// For operations listed in IncQtyByScrap, a job change with action "C" first raises
			// the quantity by the scrap, so 10 with 2 scrapped posts 12.
			if (opsQtyAdj.Contains(Job.Operation) && Post.ScrapQty > 0m)
			{
				// adjust qty for schedule qty
				Post.Action = "C";
				Post.Quantity += Post.ScrapQty;
				Post.PerformJobCreate();
			}
			// The && chain runs labor only after a successful issue, and scrap only after both.
			if(PerformAutoIssue() && Job.PerformAutoLabor())
			{
				// do the scrap post
				Job.PerformScrap();
			}
			cChain.LastVisible = true;
			// On error the form is not cleared and focus returns to the job.
			if (Window.mBoxPostError())
			{
				tbJob.Focus();
				return false;
			}
			if(bDisplayJnl)
            {
				Window.mBox("Journal Number : " + Post.LastJournal);
            }
			Clear(bClearAll);
			return true;
		}

		/// <summary>
		/// Builds the automatic material issue through Job and posts it. Not-required and
		/// no-material results return true so the post continues, and an error returns false.
		/// Otherwise the built document is in Job.XMLDoc. With the Check setting, each Item is
		/// inspected and lot-traceable or serialized components open the lots form, where Cancel
		/// aborts the whole post. Chosen serials are appended to the item as Serials elements
		/// holding SerialNumber and SerialQuantity. Returns true when the issue post leaves no
		/// error message.
		/// </summary>
		private bool PerformAutoIssue()
		{
			switch (Job.PerformAutoIssueBuild())
			{
				case clsJobUtilities.AutoIssueResponse.eNotRequired:
					return true;
				case clsJobUtilities.AutoIssueResponse.eError:
					return false;
				case clsJobUtilities.AutoIssueResponse.eNoMaterial:
					return true;
				default:
					clsLSInfo LSInfo = new clsLSInfo();
					string sStkCode = string.Empty;
					decimal dQty = 0;
					string sUOM = string.Empty;

					DialogResult frmLotDiag;

					if (bCheck)
					{
						// Each Item's stock code, issued quantity and UOM are read, and a fresh
						// clsLSInfo is made per item so entries do not accumulate.
						foreach (XmlNode itemNode in Job.XMLDoc.GetElementsByTagName("Item"))
						{
							foreach (XmlNode cmpNode in itemNode.ChildNodes)
							{
								switch (cmpNode.Name)
								{
									case "StockCode":
										sStkCode = cmpNode.InnerText;
										break;
									case "QtyIssued":
										dQty = Convert.ToDecimal(cmpNode.InnerText);
										break;
									case "QuantityToIssueUom":
										sUOM = cmpNode.InnerText;
										break;
								}
							}

							LSInfo.AddItem(Job.StockCode, sStkCode, dQty, sUOM);

							if (LSInfo.ComponentInfo.Lots == gclsStockCodes.eLots.Traceable || LSInfo.ComponentInfo.Serials != gclsStockCodes.eSerials.None)
							{
								MyProject.Forms.frmLots.LSInfo = LSInfo;
								MyProject.Forms.frmLots.ParentQty = 1;
								MyProject.Forms.frmLots.Initialize();
								// The kit form is hidden while the lots form is shown modally,
								// then shown again.
								Hide();
								frmLotDiag = MyProject.Forms.frmLots.ShowDialog();
								Show();
								System.Windows.Forms.Application.DoEvents();
								if (frmLotDiag == DialogResult.Cancel)
								{
									return false;
								}

								if (LSInfo.SerialInfo != null)
								{
									XmlElement eSerial = null;
									XmlElement ecSerial = null;
									foreach (LSDetail.LotSerialDetail lsda in LSInfo.SerialInfo.SerialList)
									{
										eSerial = Job.XMLDoc.CreateElement("Serials");
										itemNode.AppendChild(eSerial);
										ecSerial = Job.XMLDoc.CreateElement("SerialNumber");
										ecSerial.InnerText = lsda.LSInfo;
										eSerial.AppendChild(ecSerial);
										ecSerial = Job.XMLDoc.CreateElement("SerialQuantity");
										ecSerial.InnerText = lsda.Quantity.ToString();
										eSerial.AppendChild(ecSerial);
									}
								}
							}
							LSInfo = new clsLSInfo();
						}
					}

					// The document is taken as text and Job.XMLDoc is cleared, so the next build
					// starts from a new document.
					IssueXML = Job.XMLDoc.OuterXml;
					Job.XMLDoc = null;
					GlobalInfo.gblMessage.ShowMessage();
					Post.PerformJobIssue(IssueXML);
					GlobalInfo.gblMessage.HideMessage();
					return Post.ErrorMessage.Length == 0;
			}
		}

        /// <summary>
        /// Copies the program settings into Job and the form flags, then creates the fields; the
        /// order of the create calls is the scan order.
        /// </summary>
        private void frm_Load(object sender, EventArgs e)
        {
            if (StartLoad())
            {
                RealTime = GlobalInfo.Info.IsYes("RealTimeWip");
                Job.AutoIssue = GlobalInfo.Info.IsNotNo("AutoIssue", string.Empty, EProgram);
                Job.AutoIssueBin = GlobalInfo.Info.FindInfoString("AutoIssueBin", string.Empty, EProgram);
                Job.AutoIssueWhseBin = GlobalInfo.Info.IsYes("IssueUseWhseBin", string.Empty, EProgram);
                Job.NoMaterialOK = !GlobalInfo.Info.IsYes("IssueNoMaterialAbort", string.Empty, EProgram);
                Job.AutoLabor = GlobalInfo.Info.IsYes("AutoLabor", string.Empty, EProgram);
                Job.Complete = GlobalInfo.Info.IsYes("LaborComplete", string.Empty, EProgram);
                bOperation = GlobalInfo.Info.IsYes("Operation", string.Empty, EProgram);
                bQtyFromPrevOp = GlobalInfo.Info.IsYes("QtyFromPrevOp", string.Empty, EProgram);
                bScrap = GlobalInfo.Info.IsYes("Scrap", string.Empty, EProgram);
                // An IncQtyByScrap value such as "10,20" adds operations 10 and 20. A non-numeric
                // entry throws, the catch ends parsing, and entries before it are kept, so
                // "10,x,30" keeps only 10.
                string sQtyAdj = GlobalInfo.Info.FindInfoString("IncQtyByScrap", string.Empty, EProgram);
                try
                {
                    if (sQtyAdj.Length > 0)
                    {
                        foreach (string s in sQtyAdj.Split(','))
                        {
                            sQtyAdj = s;
                            this.opsQtyAdj.Add(Convert.ToInt32(sQtyAdj));
                        }
                    }
                }
                catch
                {
                }

                // Clear defaults to a full clear unless set to No.
                bClearAll = GlobalInfo.Info.IsNotNo("Clear", string.Empty, EProgram);
                bDispQty = GlobalInfo.Info.IsYes("DisplayQtys", string.Empty, EProgram);
                bDispUOM = GlobalInfo.Info.IsYes("UOMDisplay", string.Empty, EProgram);
                bDispStk = GlobalInfo.Info.IsYes("DisplayStock", string.Empty, EProgram);
                // The Check flag is read from the global program's settings rather than this
                // form's.
                bCheck = GlobalInfo.Info.IsYes("Check", string.Empty, GlobalInfo.gblProgram);
                bDisplayJnl = GlobalInfo.Info.IsYes("DisplayJnl",string.Empty, EProgram );
                sAutoSerial = GlobalInfo.Info.FindInfoString("AutoSerial", string.Empty, gclsInfo.eProgram.eJobReceipts);

        tbJob = cChain.CreateTB(eFieldType.Job);
                cChain.AddLastButton((Panel)tbJob.Parent);
                if (bOperation)
                {
                    this.tbOperation = this.cChain.CreateTB(eFieldType.Operation);
                }
                if (bDispStk)
                {
                    this.tbStdStock = this.cChain.CreateStockCode();
                    this.tbStdStock.Enabled = false;
                }
                // No quantity field is created when the quantity comes from the previous
                // operation.
                if (!bQtyFromPrevOp)
                {
                    this.tbQuantity = this.cChain.CreateQty();
                }

                // Scrap entry adds the list, scrap quantity and scrap code fields and an Add Scrap
                // button; the code panel is doubled in height to hold the button.
                if (bScrap)
                {
                    this.AddList();
                    this.tbScrapQty = this.cChain.CreateQty(false, "ScrapQty");
                    this.tbScrapQty.UOMDisplay = false;
                    this.tbScrapQty.Caption = "Scrap Qty:";

                    this.tbScrapCode = this.cChain.CreateTB(eFieldType.Other, "ScrapCode", "Scrap Code");
                    this.tbScrapCode.Parent.Height = this.tbScrapCode.Parent.Height * 2;
                    this.btnScrap = this.cChain.AddButton(this.tbScrapCode.Panel, "Add Scrap", new System.EventHandler(this.btnScrap_Click));
                    this.btnScrap.Width = this.btnScrap.Width * 2;
                    Window.Bottom(this.btnScrap);
                    Window.HDistribute(new System.Windows.Forms.Control[] { this.btnScrap });
                }
                this.cChain.CheckSerialOverride = false;
                this.tbReference = this.cChain.CreateTB(eFieldType.Reference);
                this.tbNote = this.cChain.CreateTB(eFieldType.Notation);
                // CheckCode accepts only the direct code "C", and job entry runs tbJob_Event.
                this.cChain.DirectCode += new ControlChain.DirectCodeEventHandler(this.CheckCode);
                this.cChain.JobEvent += new ControlChain.EventHandlerWithCancel(this.tbJob_Event);
                this.EndLoad();
                frm_Activated(sender, e);
            }
        }

        private void CheckCode(string Code, string Info, ref bool Valid, ref bool Collect)
        {
            Valid = false;
            if (Code == "C")
            {
                Valid = true;
            }
        }

        /// <summary>
        /// Looks up the job when quantities or UOM are displayed or a UOM setting applies; an
        /// unchanged job number is skipped. A failed lookup or an unconfirmed job sends focus back
        /// to the job field. The quantity field shows quantity to make, quantity manufactured and
        /// UOM, such as "100 / 40 EA".
        /// </summary>
        private void tbJob_Event(ref bool Cancel)
        {
            if (tbJob.Text == sLastJob)
            {
                return;
            }
            sUOM = string.Empty;
            bool bQuery = this.bDispQty || this.bDispUOM;
            if (sComplete == "AskOne" || sComplete == "AskQty")
            {
                bQuery = true;
            }
            if (GlobalInfo.Info.UOM != gclsInfo.eUOM.None)
            {
                bQuery = true;
            }
            if (!bQuery)
            {
                return;
            }
            if (this.tbQuantity != null)
            {
                this.tbQuantity.Extra = string.Empty;
            }
            if (!this.Job.LookupJob(this.tbJob.Text))
            {
                this.cChain.ToFocus = this.tbJob;
                return;
            }
            if (!this.Job.Confirmed)
            {
                Window.mBoxError("Job not confirmed");
                this.cChain.ToFocus = this.tbJob;
                return;
            }
            if (bDispQty && tbQuantity != null)
            {
                tbQuantity.Extra = Job.QtyToMake + " / " + Job.QtyManufactured + " " + Job.UOM;
            }
            sUOM = Job.UOM;
            // The UOM defaults to the job's and is replaced by the stock lookup's stocking,
            // alternate or other UOM according to the UOM setting.
            switch (GlobalInfo.Info.UOM)
            {
                case gclsInfo.eUOM.Stocking:
                    sUOM = GlobalInfo.StockLookup.UOM;
                    break;
                case gclsInfo.eUOM.Alternate:
                    sUOM = GlobalInfo.StockLookup.AUOM;
                    break;
                case gclsInfo.eUOM.Other:
                    sUOM = GlobalInfo.StockLookup.OUOM;
                    break;
            }
            if (this.bDispUOM && this.tbQuantity != null)
            {
                this.tbQuantity.UOM = this.sUOM;
                this.tbQuantity.UOMDisplay = true;
            }
            if (this.bDispStk)
            {
                this.tbStdStock.Text = GlobalInfo.StockLookup.StockCode;
            }
        }

        private void tbQty_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Validates the scrap and stores it in the list as code/quantity, the form PerformPost
        /// splits on the slash. It then clears both fields for the next entry.
        /// </summary>
        private void btnScrap_Click(object sender, EventArgs e)
        {
            // add the Scrap to the posting info
            if (!Job.CheckScrap(tbScrapCode.Text, this.tbScrapQty.Quantity))
            {
                return;
            }
            AddToList(tbScrapCode.Text + "/" + tbScrapQty.Quantity.ToString());
            this.tbScrapCode.Clear();
            this.tbScrapQty.Clear();
            cChain.ForceFocus(tbScrapQty);
        }
	}
}
