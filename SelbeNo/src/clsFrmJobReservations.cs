/*
 * Drives a scan-by-scan form that reserves stock against a job's material allocations through the
 * Post object. frm_Load reads the program settings and creates the entry fields in scan order. As
 * the stock code is entered, Stock_Event runs the WIPQRY job query in QueryMaterial to show what
 * is still outstanding. PerformPost validates the fields and posts the reservation. When that post
 * returns errors or warnings, it may override them, or CheckAllocations may split the quantity
 * over existing allocation lines with PartialIssue and allocate the rest with PostAllocation
 * before posting again. QueryMaterial must run before PartialIssue, which reads the query reply
 * QueryMaterial left in ParseXML.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using SelbeNo.myControls;

namespace SelbeNo
{
	internal class clsFrmJobReservations : DirectForm
	{
		private bool bClearAll;

		/// <summary>
		/// Whether to ask before allocating stock not yet allocated (bAskAllocate) and before
		/// over-issuing or allocating beyond the current allocation (bAskOverIssue); the second
		/// takes the first's value when there is no OverIssue setting.
		/// </summary>
		private bool bAskAllocate;
		private bool bAskOverIssue;

		private myTextbox tbHierarchy;
		private bool bLabels;
		private bool bRealTime;
		private bool bDispQty;
		private bool bDispUOM;
		private bool bNeedUOM;
		private bool bNeedLookup;
		/// <summary>
		/// dAvail totals the outstanding quantity of every matching allocation line from the last
		/// QueryMaterial run and is what Stock_Event displays; dStkAvail does the same in stocking
		/// units.
		/// </summary>
		private decimal dAvail;
		private decimal dStkAvail;
		private string sDefaultWhse;
		private bool bWhseFlag;
		private AskQueryClass AskQuery = new AskQueryClass();
		/// <summary>
		/// sAutoAllocate is compared with "Yes", and sOverIssue with "Issue" or "Allocate";
		/// frm_Load may rewrite both from the settings.
		/// </summary>
		private string sAutoAllocate = "No";
		private string sOverIssue = "No";
		/// <summary>
		/// Default hierarchy from the settings, put back into the hierarchy field on every Clear.
		/// </summary>
		private string sHierarchy = string.Empty;
		private string sUOM = string.Empty;

		public clsFrmJobReservations() : base(gclsInfo.eProgram.eJobReservations)
		{
			Load += new EventHandler(frm_Load);
			Start("JobReservations", "Job Reservations");
		}

		internal override void Clear()
		{
			Clear(true);
		}

		/// <summary>
		/// Resets the posting object and every entry field, refills the optional fields that have
		/// defaults (hierarchy, a label quantity of 1, the default warehouse) and returns focus to
		/// the job field. Optional fields are null-checked because frm_Load creates them only for
		/// some settings.
		/// </summary>
		internal override void Clear(bool ClearAll)
		{
			Post.Clear();
			base.Clear(ClearAll);
			tbSerial.Clear();
			tbStdStock.Clear();
			tbQuantity.Clear();
			tbBin.Clear();
			tbLot.Clear();
			if (tbHierarchy != null)
			{
				tbHierarchy.Text = sHierarchy;
			}
			ClearTB(tbLabelCode);
			if (tbLabelQty != null)
			{
				tbLabelQty.Clear();
				tbLabelQty.Text = "1";
			}
			tbJob.Clear();
			if (tbStdWhse != null)
			{
				tbStdWhse.Text = sDefaultWhse;
			}
			cChain.ToFocus = tbJob;
			cChain.ForceFocus();
		}

		/// <summary>
		/// Runs the WIPQRY job query with material allocations for the job in tbJob and scans each
		/// MaterialAlloc under WipQuery. It keeps only lines whose stock code and warehouse equal
		/// Post.StockCode and Post.Warehouse, so those must be set first. The parsed reply stays in
		/// ParseXML for PartialIssue. Returns 0 after showing the error when the reply cannot be
		/// loaded.
		/// </summary>
		private decimal QueryMaterial()
		{
			string sFunction = "WIPQRY";
			gclsXML AXML = null;
			AskQuery.IncludeMaterialAllocations = true;
			AXML = AskQuery.JobQuery(tbJob.Text);
			if (!ParseXML.Load(GlobalInfo.SYSPRO.Query(sFunction, AXML.XMLString)))
			{
				Window.mBoxError(GlobalInfo.SYSPRO.ExtractError(), "Job Number");
				return 0m;
			}
			string sStkCode = string.Empty;
			string sWhse = string.Empty;
			decimal dEnd = default(decimal);
			decimal dIssued = default(decimal);
			decimal dStkEnd = default(decimal);
			decimal dStkIssued = default(decimal);
			decimal dDiffEnd = default(decimal);
			decimal dStkDiffEnd = default(decimal);
			// This local hides the field of the same name, so the configured default hierarchy is
			// left untouched.
			string sHierarchy = string.Empty;
			string sHierarchy2 = string.Empty;
			string sUOM2 = string.Empty;
			// dAvail starts from zero on each call; dStkAvail is not reset here.
			dAvail = 0m;
			foreach (XmlNode XN in ParseXML.CurrentLevel)
			{
				if (XN.Name == "WipQuery")
				{
					foreach (XmlNode XN2 in XN.ChildNodes)
					{
						if (!(XN2.Name == "MaterialAlloc"))
						{
							continue;
						}
						// Quantities and stock code are reset for each allocation node. Warehouse,
						// unit of measure and hierarchy are not, and carry over from an earlier
						// node when a node lacks those elements.
						sStkCode = string.Empty;
						dEnd = 0m;
						dIssued = 0m;
						dStkEnd = 0m;
						dStkIssued = 0m;
						dStkDiffEnd = 0m;
						foreach (XmlNode XN3 in XN2.ChildNodes)
						{
							switch (XN3.Name)
							{
								case "StockCode":
									sStkCode = XN3.InnerText;
									break;
								case "Warehouse":
									sWhse = XN3.InnerText;
									break;
								case "StockingTotalQtyReqd":
									dStkEnd = Convert.ToDecimal(XN3.InnerText);
									break;
								case "StockingQtyIssued":
									dStkIssued = Convert.ToDecimal(XN3.InnerText);
									break;
								case "TotalQtyReqd":
									dEnd = Convert.ToDecimal(XN3.InnerText);
									break;
								case "QtyIssued":
									dIssued = Convert.ToDecimal(XN3.InnerText);
									break;
								case "Uom":
									sUOM2 = XN3.InnerText;
									break;
								// The five hierarchy levels are joined with slashes, so levels A,
								// B and C become "A/B/C".
								case "HierarchyJob1":
									sHierarchy2 = XN3.InnerText;
									break;
								case "HierarchyJob2":
									sHierarchy2 = sHierarchy2 + "/" + XN3.InnerText;
									break;
								case "HierarchyJob3":
									sHierarchy2 = sHierarchy2 + "/" + XN3.InnerText;
									break;
								case "HierarchyJob4":
									sHierarchy2 = sHierarchy2 + "/" + XN3.InnerText;
									break;
								case "HierarchyJob5":
									sHierarchy2 = sHierarchy2 + "/" + XN3.InnerText;
									break;
							}
						}
						// Lines for another stock code or warehouse add nothing.
						if (!(sStkCode == Post.StockCode) || !(sWhse == Post.Warehouse))
						{
							continue;
						}
						// Only positive remainders count: required 10 with 12 issued gives -2 and
						// is skipped, while required 10 with 4 issued adds 6 to dAvail.
						dDiffEnd = dEnd - dIssued;
						if (dDiffEnd > 0m)
						{
							dAvail += dDiffEnd;
						}
						dStkDiffEnd = dStkEnd - dStkIssued;
						if (dStkDiffEnd > 0m)
						{
							dStkAvail += dStkDiffEnd;
						}
						sHierarchy = sHierarchy2;
						sUOM = sUOM2;
					}
				}
			}
			// The job's hierarchy fills Post.Hierarchy only when none is set yet, so a value
			// already on Post wins.
			if (sHierarchy.Length > 0 && Post.Hierarchy.Length == 0)
			{
				Post.Hierarchy = sHierarchy;
			}
			// The result is not the total in dAvail but the remainder of the last matching line:
			// with matching lines of 5 and 3 outstanding, dAvail is 8 and 3 is returned. When that
			// is not positive, dStkDiffEnd is returned, which is reset on every allocation node.
			if (dDiffEnd > 0m)
			{
				return dDiffEnd;
			}
			return dStkDiffEnd;
		}

		/// <summary>
		/// Spreads Post.Quantity over the job's existing allocation lines for the stock code,
		/// posting one reservation per line, and leaves whatever does not fit in Post.Quantity. It
		/// reads the WIPQRY reply QueryMaterial left in ParseXML, so it must follow that call.
		/// Returns true when a remainder is left for allocation. Example: 10 to issue against lines
		/// with 4 and 3 outstanding posts 4 and 3, leaves 3 and returns true; with lines of 6 and 4
		/// it returns false and Post.Quantity is 0.
		/// </summary>
		private bool PartialIssue()
		{
			// The reply is read again from its root because QueryMaterial moved through it; if
			// WipQuery is missing, the message is shown and the loop runs on whatever level is
			// current.
			ParseXML.ResetToRoot();
			if (!ParseXML.NextLevel("WipQuery"))
			{
				MessageBox.Show("Error in WIP Query", "Job Number", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			string sStkCode = string.Empty;
			string sLine = string.Empty;
			decimal dEnd = default(decimal);
			decimal dIssued = default(decimal);
			decimal dStkEnd = default(decimal);
			decimal dStkIssued = default(decimal);
			decimal dStkDiffEnd = default(decimal);
			decimal dQty = Post.Quantity;
			foreach (XmlNode XN in ParseXML.CurrentLevel)
			{
				if (!(XN.Name == "MaterialAlloc"))
				{
					continue;
				}
				sStkCode = string.Empty;
				dEnd = 0m;
				dIssued = 0m;
				foreach (XmlNode XN2 in XN.ChildNodes)
				{
					switch (XN2.Name)
					{
						case "StockCode":
							sStkCode = XN2.InnerText;
							break;
						case "Line":
							sLine = XN2.InnerText;
							break;
						case "StockingTotalQtyReqd":
							dStkEnd = Convert.ToDecimal(XN2.InnerText);
							break;
						case "StockingQtyIssued":
							dStkIssued = Convert.ToDecimal(XN2.InnerText);
							break;
						case "TotalQtyReqd":
							dEnd = Convert.ToDecimal(XN2.InnerText);
							break;
						case "QtyIssued":
							dIssued = Convert.ToDecimal(XN2.InnerText);
							break;
					}
				}
				// Unlike QueryMaterial, lines are matched on stock code only, and no more lines
				// are posted once the quantity is used up.
				if (!(sStkCode == Post.StockCode) || !(dQty > 0m))
				{
					continue;
				}
				// The stocking-unit remainder is used, falling back to the ordering-unit remainder
				// when it is zero.
				dStkDiffEnd = dStkEnd - dStkIssued;
				if (dStkDiffEnd == 0m)
				{
					dStkDiffEnd = dEnd - dIssued;
				}
				if (dStkDiffEnd > 0m)
				{
					// Each line takes at most what is still to issue, and Post.Line directs the
					// reservation at that allocation line.
					if (dStkDiffEnd > dQty)
					{
						dStkDiffEnd = dQty;
					}
					// Formatting with #0.### rounds to three decimals before the quantity goes to
					// the post.
					Post.Quantity = Convert.ToDecimal(dStkDiffEnd.ToString("#0.###"));
					Post.Line = Convert.ToInt32(sLine);
					dQty -= dStkDiffEnd;
					Post.PerformJobReservation();
				}
			}
			// Post.Quantity ends as the unplaced remainder, or 0, for PostAllocation to allocate.
			Post.Quantity = 0m;
			if (dQty > 0m)
			{
				Post.Quantity = Convert.ToDecimal(dQty.ToString("#0.###"));
			}
			return dQty != 0m;
		}

		/// <summary>
		/// Validates the fields in scan order, each check loading its value into Post, then posts
		/// the reservation. Returns false only when a field check fails. After a post it returns
		/// true whether or not the post reported errors, and the form is cleared only on success.
		/// </summary>
		public override bool PerformPost()
		{
			gmdlUtility.WriteDebug("cslFrmJobReservation.PerformPost", "Begin Post");
			Post.Clear();
			Post.RealTimeGL = bRealTime;
			if (!gmdlChecks.CheckJob(tbJob))
			{
				return false;
			}
			if (!gmdlChecks.CheckWH(tbStdWhse))
			{
				return false;
			}
			if (!gmdlChecks.CheckStk(tbStdStock))
			{
				return false;
			}
			if (!gmdlChecks.CheckQty(tbQuantity))
			{
				return false;
			}
			if (!gmdlChecks.CheckBin(tbBin))
			{
				return false;
			}
			if (!gmdlChecks.CheckLot(tbLot))
			{
				return false;
			}
			if (!gmdlChecks.CheckRef(tbReference))
			{
				return false;
			}
			if (!gmdlChecks.CheckNote(tbNote))
			{
				return false;
			}
			// Comes after CheckQty so the serial gets the quantity just loaded into Post.
			if (tbSerial.NotEmpty)
			{
				Post.AddSerial(tbSerial.Text, Post.Quantity);
			}
			if (tbLabelQty != null && tbLabelQty.Empty)
			{
				Window.mBoxError("Label Quantity Required");
				return false;
			}
			if (tbLabelQty != null && !GlobalInfo.TryParseInt32(tbLabelQty.Text))
			{
				Window.mBoxError("Invalid Label Quantity");
				return false;
			}
			// A hierarchy in the field replaces any value on Post, so QueryMaterial will not
			// change it later.
			if (tbHierarchy != null)
			{
				Post.Hierarchy = tbHierarchy.Text.Trim();
			}
			Post.PerformJobReservation();
			if (Post.ErrorsOrWarning)
			{
				gmdlUtility.WriteDebug("cslFrmJobReservation.PerformPost", "Errors Or Warning");
				// Each CheckPostWarning call takes the previous result, so the three listed
				// warnings fold into one decision: no warning, override or no override.
				gmdlChecks.ePostWarning epw = gmdlChecks.ePostWarning.NoWarning;
				epw = gmdlChecks.CheckPostWarning(300015, "Issue to closed Job", "JI");
				epw = gmdlChecks.CheckPostWarning(300084, "Stock on partial hold - Continue with issue", "JI", epw);
				epw = gmdlChecks.CheckPostWarning(240118, "Bin not found in warehouse for stock code - Continue with issue", "JI", epw);
				// With OverIssue set to "Issue", error 300092 is overridden unless the operator is
				// asked and answers No.
				if (epw != gmdlChecks.ePostWarning.NoOverride && Post.ErrorExists(300092) && sOverIssue == "Issue")
				{
					epw = gmdlChecks.ePostWarning.Override;
					if (bAskOverIssue && MessageBoxF.Show("Quantity to issue is greater then oustanding allocation - Continue with issue?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
					{
						epw = gmdlChecks.ePostWarning.NoOverride;
					}
				}
				// CheckAllocations may allocate stock or reserve part of the quantity itself. The
				// reservation is posted again only if it returns true, and warnings are ignored
				// only when an override was reached.
				if (epw != gmdlChecks.ePostWarning.NoOverride && CheckAllocations())
				{
					Post.ForceIgnoreWarnings = epw == gmdlChecks.ePostWarning.Override;
					Post.PerformJobReservation();
				}
			}
			// On a failed post the entry is kept. Focus goes to the serial field when serial is
			// scanned first, otherwise to the warehouse field when there is one.
			if (Window.mBoxPostError())
			{
				if (GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eSerial && tbSerial.Enabled)
				{
					tbSerial.Focus();
				}
				else if (tbStdWhse != null)
				{
					tbStdWhse.Focus();
				}
			}
			else
			{
				// Labels are printed only after a good post. The quantity is checked again from
				// the field because PartialIssue and allocation can leave Post.Quantity at a
				// remainder.
				if (bLabels)
				{
					Post.LabelType = "JOB ISSUE";
					gmdlChecks.CheckQty(tbQuantity);
					if (tbLabelCode != null)
					{
						Post.LabelCode = tbLabelCode.Text;
					}
					if (tbLabelQty != null)
					{
						Post.LabelCount = Convert.ToInt32(tbLabelQty.Text);
					}
					Post.PerformEDISCL();
					Window.mBoxPostError();
				}
				// Keeps the job so the next item can be scanned against it.
				Clear(ClearAll: false);
			}
			gmdlUtility.WriteDebug("cslFrmJobReservation.PerformPost", "End Post");
			cChain.LastVisible = true;
			return true;
		}

		/// <summary>
		/// Decides how to handle allocation errors from the first reservation attempt and performs
		/// any allocation. Errors 300087 and 300088 lead to allocation only when AutoAllocate is
		/// "Yes"; error 300092 only when OverIssue is "Allocate". Returns true when nothing needs
		/// allocating, so the caller simply reposts. Example: 10 requested with 4 allocated asks
		/// "Only 4 currently allocated - Allocate remaining?". On Yes, PartialIssue posts 4 and
		/// PostAllocation allocates the other 6 for the caller's repost.
		/// </summary>
		private bool CheckAllocations()
		{
			bool bSelfAllocate = false;
			bool bAsk = false;
			string sQuestion = string.Empty;
			decimal dAlloc = default(decimal);
			decimal dQuantity = Post.Quantity;
			bool bAllocate = true;
			if (Post.ErrorExists(300087) || Post.ErrorExists(300088))
			{
				if (sAutoAllocate == "Yes")
				{
					bSelfAllocate = true;
					sQuestion = "Stock not previously allocated to Job - Allocate?";
					bAsk = bAskAllocate;
				}
			}
			// QueryMaterial's result chooses the question. When it covers the whole quantity no
			// question is asked, though allocation still runs.
			if (Post.ErrorExists(300092) && sOverIssue == "Allocate")
			{
				dAlloc = QueryMaterial();
				bSelfAllocate = true;
				if (dAlloc == 0m)
				{
					sQuestion = "Insufficent stock allocated to Job - Allocate?";
					bAsk = bAskOverIssue;
				}
				else if (dAlloc < dQuantity)
				{
					sQuestion = "Only " + dAlloc.ToString("#0.###") + " currently allocated - Allocate remaining?";
					bAsk = bAskOverIssue;
				}
				else
				{
					bAsk = false;
				}
			}
			if (bSelfAllocate)
			{
				bAllocate = true;
				if (bAsk && MessageBoxF.Show(sQuestion, "Job Reservations", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				{
					bAllocate = false;
				}
				// With something already allocated, that part is reserved against existing lines
				// first. If it covers everything, PartialIssue returns false and no allocation or
				// repost follows.
				if (bAllocate && dAlloc > 0m)
				{
					bAllocate = PartialIssue();
				}
				if (bAllocate)
				{
					bAllocate = PostAllocation();
				}
			}
			return bAllocate;
		}

		/// <summary>
		/// Posts a job allocation for the quantity on Post. When that succeeds with no error, it
		/// reads the new allocation line from the reply into Post.AlphaLine so the following
		/// reservation targets it. Returns false if no Line comes back.
		/// </summary>
		private bool PostAllocation()
		{
			if (Post.PerformJobAllocation() && Post.ErrorMessage.Length == 0)
			{
				string sLine = Post.GetXMLTagString("Line");
				if (sLine.Length > 0)
				{
					Post.AlphaLine = sLine;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Reads the program settings and creates the entry fields; the order of the create calls
		/// sets the scan order.
		/// </summary>
		private void frm_Load(object sender, EventArgs e)
		{
			if (StartLoad())
			{
				sDefaultWhse = GlobalInfo.Info.FindInfoString("DefaultWhse", string.Empty, EProgram);
				bWhseFlag = GlobalInfo.Info.IsValue("Restrict", "WhseFlag", string.Empty, EProgram);
				sAutoAllocate = GlobalInfo.Info.FindInfoString("AutoAllocate", string.Empty, EProgram);
				bAskAllocate = GlobalInfo.Info.IsYes("AskAllocate", string.Empty, EProgram);
				sOverIssue = GlobalInfo.Info.FindInfoString("OverIssue", string.Empty, EProgram);
				// Without an OverIssue setting it is derived from AutoAllocate: "No" stays "No",
				// "Yes" becomes "Allocate", and "Always" becomes "Allocate" with AutoAllocate
				// turned to "Yes". Any other value leaves OverIssue empty. The over-issue question
				// then follows AskAllocate.
				if (string.IsNullOrEmpty(sOverIssue))
				{
					switch (sAutoAllocate)
					{
						case "No":
							sOverIssue = "No";
							break;
						case "Yes":
							sOverIssue = "Allocate";
							break;
						case "Always":
							sOverIssue = "Allocate";
							sAutoAllocate = "Yes";
							break;
					}
					bAskOverIssue = bAskAllocate;
				}
				else
				{
					bAskOverIssue = GlobalInfo.Info.IsYes("AskOverIssue", string.Empty, EProgram);
				}
				bClearAll = GlobalInfo.Info.IsYes("Clear", string.Empty, EProgram);
				bRealTime = GlobalInfo.Info.IsYes("RealTimeWip");
				bDispUOM = GlobalInfo.Info.IsYes("UOMDisplay", EProgram);
				bDispQty = GlobalInfo.Info.IsYes("DisplayQtys", EProgram);
				bNeedUOM = GlobalInfo.Info.IsYes("CheckUOM", EProgram);
				bNeedLookup = bDispQty || bDispUOM || bNeedUOM;
				cChain.CheckSerialZeroOK = GlobalInfo.Info.FindInfoString("CheckSerialQty", string.Empty, EProgram) == "No";
				// The job field always comes first. Serial or lot moves ahead of the warehouse
				// when the global first-scan setting names it; otherwise it follows the bin.
				tbJob = cChain.CreateTB(eFieldType.Job);
				cChain.AddLastButton((Panel)tbJob.Parent);
				if (GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eSerial)
				{
					tbSerial = cChain.CreateTB(eFieldType.Serial);
				}
				if (GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eLot)
				{
					tbLot = cChain.CreateTB(eFieldType.Lot);
				}
				// With the warehouse restriction on, no warehouse field is created. tbStdWhse stays null
				// and the default warehouse is used instead.
				if (!bWhseFlag)
				{
					tbStdWhse = cChain.CreateTB(eFieldType.Warehouse);
				}
				tbStdStock = cChain.CreateStockCode();
				tbQuantity = cChain.CreateQty();
				tbStdStock.Qty = tbQuantity;
				tbBin = cChain.CreateTB(eFieldType.Bin);
				if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eSerial)
				{
					tbSerial = cChain.CreateTB(eFieldType.Serial);
				}
				if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eLot)
				{
					tbLot = cChain.CreateTB(eFieldType.Lot);
				}
				// The hierarchy field is optional and starts with the configured default.
				if (GlobalInfo.Info.IsYes("AskHierarchy", string.Empty, EProgram))
				{
					tbHierarchy = cChain.CreateTB(eFieldType.Other, "Hierarchy", "Hierarchy");
					sHierarchy = GlobalInfo.Info.FindInfoString("Hierarchy", string.Empty, EProgram);
					tbHierarchy.Text = sHierarchy;
				}
				tbReference = cChain.CreateTB(eFieldType.Reference);
				tbNote = cChain.CreateTB(eFieldType.Notation);
				// "Yes" prints labels without a label code field, "Operator" adds a code field for
				// the operator to fill, and any other value prints none. The label quantity field
				// exists only when labels are on and it is asked for.
				switch (GlobalInfo.Info.FindInfoString("Labels", string.Empty, EProgram))
				{
					case "Yes":
						bLabels = true;
						break;
					case "Operator":
						bLabels = true;
						tbLabelCode = cChain.CreateTB(eFieldType.Other, "LabelCode", "Label");
						break;
				}
				if (bLabels && GlobalInfo.Info.IsValue("Ask", "LabelQty", string.Empty, EProgram))
				{
					tbLabelQty = cChain.CreateTB(eFieldType.Other, "LabelQty", "Label Qty");
				}
				cChain.StockEvent += Stock_Event;
				EndLoad();
				frm_Activated(sender, e);
			}
		}

		/// <summary>
		/// Runs when the stock code is entered on the current form. If quantity or UOM display or a
		/// UOM check is configured, or the warehouse is "**", it looks up the job's outstanding
		/// allocation for the stock code. Post.Warehouse and Post.StockCode are set first because
		/// QueryMaterial filters on them.
		/// </summary>
		private void Stock_Event(bool Valid)
		{
			if (!(gmdlMain.CurrentForm != Name))
			{
				bool bQuery = bNeedLookup;
				if (tbStdWhse != null && tbStdWhse.Text == "**")
				{
					bQuery = true;
				}
				if (bQuery)
				{
					if (bDispQty)
					{
						tbQuantity.Extra = string.Empty;
					}
					if (gmdlChecks.CheckJob(tbJob))
					{
						Post.Warehouse = string.Empty;
						Post.StockCode = string.Empty;
						// With no warehouse field, the default warehouse is the filter.
						if (bWhseFlag)
						{
							Post.Warehouse = sDefaultWhse;
						}
						if (tbStdWhse != null)
						{
							// A "**" warehouse is passed through as entered, skipping the
							// warehouse and stock checks.
							if (tbStdWhse.Text == "**")
							{
								Post.Warehouse = "**";
								Post.StockCode = tbStdStock.Text;
							}
							else
							{
								// Otherwise CheckWH and CheckStk load the filter values into Post,
								// and a failure ends the lookup.
								if (!gmdlChecks.CheckWH(tbStdWhse))
								{
									return;
								}
								if (!gmdlChecks.CheckStk(tbStdStock))
								{
									return;
								}
							}
						}
						else
						{
							Post.StockCode = tbStdStock.Text;
						}
						GlobalInfo.StockLookup.Lookup(tbStdStock.Text);
						// A zero result shows a message only when the query raised no error of its
						// own, since QueryMaterial already reported that one.
						if (QueryMaterial() == 0m)
						{
							if (string.IsNullOrEmpty(GlobalInfo.SYSPRO.ErrorString))
							{
								Window.mBoxError("Stock code not found in job allocations");
							}
							tbStdStock.Focus();
						}
						else
						{
							if (bDispQty)
							{
								// The displayed figure is dAvail, the total over all matching
								// lines, followed by the UOM of the last matching line.
								tbQuantity.Extra = dAvail.ToString("#0.### ") + sUOM;
							}
							if (bDispUOM)
							{
								tbQuantity.UOM = sUOM;
								tbQuantity.UOMDisplay = true;
							}
						}
					}
				}
			}
		}
	}
}
