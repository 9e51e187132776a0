/*
 * Looks up a job through AskQuery, caches its header fields and custom form values, validates
 * operation, scrap and cost input, then builds and posts material issues, labour and scrap through
 * Post. LookupJob (also run by CheckJobOperation) must come first, because later steps read
 * TotalOps, StockCode and AskQuery's allocations. For material, PerformAutoIssue either runs an
 * allocation-based manual issue or has PerformAutoIssueBuild produce issue XML in XMLDoc.
 * PerformAutoKitIssue then adds lots, serials and bins to that document and posts it. IssueXML and
 * XMLDoc are shared scratch state between these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace SelbeNo
{
	public class clsJobUtilities
	{
		/// <summary>
		/// Job last loaded successfully. It is cleared before each query, so a failed lookup forces
		/// a fresh query next time.
		/// </summary>
		public string LastJob;
		public string Status;
		public string Status2;
		public string StockCode;
		public string UOM;
		public int TotalOps = 0;
		/// <summary>
		/// Set only when CheckJobOperation passes; PerformScrap may temporarily replace it with
		/// TotalOps.
		/// </summary>
		public int Operation = 0;
		public string Route;
		public string Version;
		public string Release;
		/// <summary>
		/// When true, CheckJobOperation requires the previous operation to be complete; when false,
		/// PerformAutoLabor forces OperCompleted to N.
		/// </summary>
		public bool Complete;
		public decimal QtyManufactured = 0;
		public decimal QtyToMake = 0;
		public decimal QtyRemaining = 0;
		public string Warehouse;
		public bool Confirmed;
		/// <summary>
		/// XML string passed between the build, material and labour steps; reset at the start of
		/// each.
		/// </summary>
		private string IssueXML;
		public bool AutoIssue;
		public bool AutoIssueWhseBin;
		public bool AutoIssueAskBin;
		public bool AutoIssueCheck;
		/// <summary>
		/// When non-empty, every issued item gets this bin, taking precedence over
		/// AutoIssueWhseBin.
		/// </summary>
		public string AutoIssueBin = string.Empty;
		public string AutoIssueLotsSerialsFlag = string.Empty;
		public bool IssueCompletedAllocations;
		public bool IssueToMaxOutstanding = true;
		public bool AutoLabor;
		public bool UseWCRates;
		public bool CheckLotsSerials;
		public string Employee = string.Empty;
		/// <summary>
		/// Keys whose custom form values LookupJob loads into CFF; custom forms are only requested
		/// when this list is non-empty.
		/// </summary>
		public List<string> CFFKeys = new List<string>();
		/// <summary>
		/// When set, post error 300186 after the build makes PerformAutoIssueBuild return
		/// eNoMaterial instead of eError.
		/// </summary>
		public bool NoMaterialOK = false;
		/// <summary>
		/// Issue document built by PerformAutoIssueBuild and read, extended and then nulled by
		/// PerformAutoKitIssue.
		/// </summary>
		public XmlDocument XMLDoc;
		public string Error = string.Empty;

		//Scrap
		public bool Scrap;
		//Material
		public bool Material;
		public bool MaterialWhse;
		public bool MaterialBin;
		public bool MaterialQty;

		internal AskQueryClass AskQuery = new AskQueryClass();
		private Dictionary<string, string> CFF = new Dictionary<string,string>();
		/// <summary>
		/// True while a negative quantity is being issued; AddBin and the quantity loop use it to
		/// put the minus sign back on item quantities.
		/// </summary>
		private bool bNegIssue = false;
		private string sBasis;
		//Costing
		public bool ZeroCostOK = false;

		/// <summary>
		/// Keeps only the first character, and null or empty becomes "C"; e.g. "Manual" is stored
		/// as "M", which CheckCost tests for.
		/// </summary>
		public string Basis
		{
			get { return sBasis; }
			set
            {
                if (string.IsNullOrEmpty(value))
                {
					sBasis = "C";
					return;
                }

				sBasis = value.Substring(0, 1);
            }
		}
		public OperationFlag eOperation;
		public bool OperationNotRequired
		{
			get { return eOperation == OperationFlag.NotRequired; }
		}
		public bool OperationAsk
		{
			get { return eOperation == OperationFlag.Ask; }
		}
		public bool OperationUseLast
		{
			get { return eOperation == OperationFlag.UseLast; }
		}
		/// <summary>
		/// Operation minus one, so 0 when Operation is 1.
		/// </summary>
		public int PreviousOp
		{
			get { return Operation - 1; }
		}


		/// <summary>
		/// Empty keys are ignored; a null key throws on Length.
		/// </summary>
		public void AddCFFKey(string Key)
		{
			if (Key.Length > 0)
				CFFKeys.Add(Key);
		}
		/// <summary>
		/// Returns the value cached by the last successful LookupJob, or an empty string for an
		/// empty or unknown key.
		/// </summary>
		public string LookupCFF(string Key)
		{
			string Value = string.Empty;

			if (Key.Length > 0)
				if (CFF.ContainsKey(Key))
					Value = CFF[Key];

			return Value;
		}

		/// <summary>
		/// Returns true without querying when Job equals LastJob, so cached fields and CFF keep
		/// their earlier values. On a failed query it shows the SYSPRO error and returns false.
		/// </summary>
		public bool LookupJob(string Job)
		{
			
			if (string.IsNullOrEmpty(Job))
				return false;

            if (string.Equals(Job, LastJob))
				return true;

			GlobalInfo.gblMessage.ShowMessage("Checking Job...");
            LastJob = string.Empty;
            AskQuery.IncludeCustomForms = CFFKeys.Count > 0;
            AskQuery.IncludeOperationAllocations = true;
            AskQuery.IncludeMaterialAllocations = true;
            AskQuery.IncludeMaterialsCustomForm = true;

            bool Found = AskQuery.ParseJobQuery(Job);
            GlobalInfo.gblMessage.HideMessage();

            if (!Found)
			{
				Window.mBoxError(GlobalInfo.SYSPRO.ExtractError(), "Job Lookup");
				return false;
			}

			// Rebuilt on every successful query so values from a previous job do not linger;
			// CFFKeys is public, so an empty key may still be present and gets an empty value.
			CFF.Clear();

			foreach (string Key in CFFKeys)
				if (Key.Length > 0)
					CFF.Add(Key, AskQuery.CFFString(Key));
				else
					CFF.Add(Key, string.Empty);

			GlobalInfo.StockLookup.Lookup(AskQuery.StockCode);
			Status = AskQuery.Status;
			Status2 = AskQuery.Status2;
			StockCode = AskQuery.StockCode;
			Warehouse = AskQuery.Warehouse;
			TotalOps = AskQuery.Operations;
			QtyManufactured = AskQuery.QtyManufactured;
			QtyToMake = AskQuery.QtyToMake;
			UOM = AskQuery.JobUOM;
			Confirmed = AskQuery.Confirmed;
			Route = AskQuery.Route;
			Version = AskQuery.Version;
			Release = AskQuery.Release;
			// E.g. 100 to make with 40 made leaves 60.
			QtyRemaining = QtyToMake - QtyManufactured;
            LastJob = Job;

			return true;
		}

		public bool CheckJobOperation(string Job, int Operation, decimal Quantity)
		{
			string errorOut = string.Empty;
			if (!CheckJobOperation(Job, Operation, Quantity, ref errorOut))
			{
				Window.mBoxError(errorOut);
				return false;
			}

			return true;
		}


		/// <summary>
		/// Checks run in order and stop at the first failure, e.g. with TotalOps 5 and Operation 6
		/// the error is "Operation must be &lt;= 5". A completed operation is only rejected for a
		/// positive quantity. this.Operation changes only when every check passes.
		/// </summary>
		public bool CheckJobOperation(string Job, int Operation, decimal Quantity, ref string Error)
		{
			Error = string.Empty;

			if (!LookupJob(Job))
			{
				return false;
			}

			if (Operation == 0)
			{
				Error = "Operation must be > 0";
				return false;
			}

			if (Operation > TotalOps)
			{
				Error = "Operation must be <= " + TotalOps;
				return false;
			}

			if (!AskQuery.LaborAlloc.ContainsKey(Operation))
			{
				Error = "Operation not in job";
				return false;
			}

			if (AskQuery.LaborAlloc[Operation].Completed && Quantity > 0)
			{
				Error = "Operation is complete";
				return false;
			}

			if (Operation > 1)
			{
				if (Complete)
				{
					if (!AskQuery.LaborAlloc[Operation - 1].Completed)
					{
						Error = "Previous operation is not complete";
						return false;
					}
				}
			}

			this.Operation = Operation;
			return true;

		}

		//Material
		private bool BuildJobIssue(ref string XMLOut)
		{
			// BuildToPost is switched on only for the duration of the build call.
			GlobalInfo.SYSPRO.BuildToPost = true;
			bool Result = Post.BuildJobIssue(ref XMLOut);
			GlobalInfo.SYSPRO.BuildToPost = false;
			return Result;
		}

		/// <summary>
		/// Loads the BOM for StockCode and Post.Route and writes one IssueDetails Item per
		/// component. QtyIssued is BOM.Quantity × KitQty × Factor to three decimals, e.g. 2 × 5 ×
		/// 0.5 gives "5.000".
		/// </summary>
		private bool BuildJobIssueViaBOM(ref string XMLOut, decimal Factor)
		{
			clsLSInfo LSInfo = new clsLSInfo();
			bool Result = LSInfo.LoadBOM(StockCode, Post.Route);

			gclsXML XMLResponse = new gclsXML("IssueDetails", false);

			foreach (BOMComponent BOM in LSInfo.BOM)
			{
				XMLResponse.AddLevel("Item", false);
				XMLResponse.AddTag("Job", Post.Job);
				XMLResponse.AddTag("NonStockedFlag", "N");
				XMLResponse.AddTag("Warehouse", BOM.Warehouse);
				XMLResponse.AddTag("StockCode", BOM.Component);
				XMLResponse.AddTag("QtyIssued", (BOM.Quantity * Post.KitQty * Factor).ToString("F3"));
				XMLResponse.AddTag("UnitOfMeasure", BOM.UOM);
				XMLResponse.AddTag("QuantityToIssueUom", "S");
				XMLResponse.EndLevel();
			}

			XMLResponse.Close();

			// The caller passes IssueXML by reference, so this assignment has already updated
			// IssueXML, which is what LoadXml parses below.
			XMLOut = XMLResponse.XMLString;

			XMLDoc = new XmlDocument();
			XMLDoc.PreserveWhitespace = false;

			try
			{
				XMLDoc.LoadXml(IssueXML);
			}
			catch (Exception ex)
			{
				Window.mBoxError(ex.Message, "Build Job Issue Via BOM");
				return false;
			}

			// Later bin steps read and extend Post.XMLReturn, so it is pointed at this document.
			Post.XMLReturn = XMLDoc;

			return Result;
		}

		public AutoIssueResponse PerformAutoIssueBuild()
		{
			return PerformAutoIssueBuild(false, 0);
		}
		/// <summary>
		/// A negative Post.Quantity is made positive for the build, forces completed-allocation
		/// issuing without max outstanding, and is negated back before every return after that
		/// point. E.g. -5 builds with 5, item quantities come out as "-…", and Post.Quantity ends
		/// as -5 again.
		/// </summary>
		public AutoIssueResponse PerformAutoIssueBuild(bool UseBOM, decimal Factor)
		{
			if (!AutoIssue)
				return AutoIssueResponse.eNotRequired;

			GlobalInfo.gblMessage.ShowMessage("Issuing material");
			IssueXML = string.Empty;


			//If issuing completed allocation we have to assume !issue to max outstandig
			bNegIssue = Post.Quantity < 0;

			if (bNegIssue)
			{
				Post.Quantity = Math.Abs(Post.Quantity);
				Post.PostDetail.IssueCompletedAllocations = true;
				Post.PostDetail.IssueToMaxOutstanding = false;
			}
			else
			{
				Post.PostDetail.IssueCompletedAllocations = this.IssueCompletedAllocations;
				Post.PostDetail.IssueToMaxOutstanding = this.IssueToMaxOutstanding;
			}

			if (UseBOM)
			{
				BuildJobIssueViaBOM(ref IssueXML, Factor);
			}
			else
			{
				// Only the non-BOM build is told to return items whose issue quantity is zero.
				Post.PostDetail.ReturnWhenQtyIssueZero = this.AskQuery.ComponentEqParent;
				BuildJobIssue(ref IssueXML);
			}

			GlobalInfo.gblMessage.HideMessage();

			//Some jobs do not require materials so lack of this
			//step does not warrent an exit from the process
			if (NoMaterialOK)
				if (Post.ErrorExists(300186))
				{
					if (bNegIssue)
						Post.Quantity = -Post.Quantity;
					return AutoIssueResponse.eNoMaterial;
				}


			if (Window.mBoxPostError())
			{
				if (bNegIssue)
					Post.Quantity = -Post.Quantity;
				return AutoIssueResponse.eError;
			}

			if (!string.IsNullOrEmpty(AutoIssueBin))
			{
				AddBinToAutoIssue();
				// The bin methods modify Post.XMLReturn in place, so IssueXML is re-read from it.
				IssueXML = Post.XMLReturn.InnerXml;
			}
			else if (AutoIssueWhseBin)
			{
				AddWhseBinToAutoIssue();
				IssueXML = Post.XMLReturn.InnerXml;
			}

			// Every "IssueDetails" occurrence, opening and closing tags alike, becomes
			// "PostMaterial".
			IssueXML = IssueXML.Replace("IssueDetails", "PostMaterial");
			XMLDoc = new XmlDocument();
			XMLDoc.PreserveWhitespace = false;

			try
			{
				XMLDoc.LoadXml(IssueXML);
			}
			catch
			{
				if (bNegIssue)
					Post.Quantity = -Post.Quantity;
				return AutoIssueResponse.eError;
			}

			XmlNodeList QtyIssued = XMLDoc.GetElementsByTagName("QtyIssued");

			// GetElementsByTagName returns a live list, so it is copied first; removing Item nodes
			// while walking the live list would skip entries.
			foreach (XmlNode Node in QtyIssued.Cast<XmlNode>().ToList())
			{
				if (Convert.ToDecimal(Node.InnerText) == 0)
				{
					if (AskQuery.ComponentEqParent)
					{
						try
						{
							// The zero quantity comes from the FromParent custom form value of the
							// parent-equivalent allocation, scaled to this post. E.g. FromParent
							// 20, QtyToMake 10 and Post.Quantity 5 give 10. A lookup failure shows
							// a message and leaves the node at 0.
							string Quantity = AskQuery.MaterialAlloc[AskQuery.ComponentEqParentSeqNum].CFFinfo["FromParent"];
							decimal ComponentQty = 0;

							if (GlobalInfo.TryParseDecimal(Quantity))
							{
								ComponentQty = decimal.Parse(Quantity);
							}

							if (Post.Quantity == AskQuery.QtyToMake)
							{
								Node.InnerText = Quantity;
							}
							else
							{
								ComponentQty = ComponentQty / AskQuery.QtyToMake * Post.Quantity;
								Node.InnerText = ComponentQty.ToString();
							}
						}
						catch (Exception ex)
						{
							Window.mBoxError(ex.Message, "Building job issue where component = parent");
						}
					}
					else
					{
						// Zero-quantity items that are not the parent-equivalent component are
						// removed, deleting their whole Item element.
						Node.ParentNode.ParentNode.RemoveChild(Node.ParentNode);
					}
				}
				else
                {
					if (bNegIssue)
						Node.InnerText = "-" + Node.InnerText.Trim();
				}
			}

			if (bNegIssue)
				Post.Quantity = -Post.Quantity;

			return AutoIssueResponse.eOk;
		}

		/// <summary>
		/// For each Item under a top-level IssueDetails in Post.XMLReturn, takes the last
		/// QuantityToIssue or QtyIssued value and adds AutoIssueBin. Items without either tag get
		/// no bin because AddBin skips an empty quantity.
		/// </summary>
		public void AddBinToAutoIssue()
		{
			string qtyIssued = string.Empty;

			foreach (XmlNode xNode in Post.XMLReturn)
			{
				if (xNode.Name == "IssueDetails")
				{
					foreach (XmlNode node in xNode)
					{
						if (node.Name == "Item")
						{
							qtyIssued = string.Empty;

							foreach (XmlNode Node in node.ChildNodes)
							{
								if (Node.Name == "QuantityToIssue" || Node.Name == "QtyIssued")
								{
									qtyIssued = Node.InnerXml;
								}
							}

							AddBin(qtyIssued, node, AutoIssueBin);

						}
					}
				}
			}
		}

		/// <summary>
		/// Sends one EDIQSW query listing each item's warehouse and stock code, then maps each
		/// stock code to the DefaultBin in the response, first occurrence winning. A response that
		/// fails to parse leaves the map empty, so no bins are added.
		/// </summary>
		public void AddWhseBinToAutoIssue()
		{
			string qtyIssued = string.Empty;
			string stockCode = string.Empty;
			string defaultBin = string.Empty;

			gclsXML Request = new gclsXML("Query", false);

			foreach (XmlNode xNode in Post.XMLReturn)
				if (xNode.Name == "IssueDetails")
					foreach (XmlNode node in xNode)
						if (node.Name == "Item")
						{
							Request.AddLevel("Item");

							foreach (XmlNode Node in node.ChildNodes)
								switch (Node.Name)
								{
									case "Warehouse":
										Request.AddTag("Warehouse", Node.InnerXml);
										break;
									case "StockCode":
										Request.AddTag("StockCode", Node.InnerXml);
										stockCode = Node.InnerXml;
										break;
								}

							Request.EndLevel();
						}

			Request.Close();

			string response = GlobalInfo.SYSPRO.Query("EDIQSW", Request.XMLString);

			Dictionary<string, string> bins = new Dictionary<string, string>();

			XmlDocument doc = new XmlDocument();
			doc.PreserveWhitespace = false;

			try
			{
				doc.LoadXml(response);
			}
			catch
			{
			}

			foreach (XmlNode xNode in doc.GetElementsByTagName("Item"))
			{
				foreach (XmlNode Node in xNode.ChildNodes)
				{
					switch (Node.Name)
					{
						case "StockCode":
							stockCode = Node.InnerXml;
							break;
						case "DefaultBin":
							defaultBin = Node.InnerXml;
							break;
					}
				}

				if (!bins.ContainsKey(stockCode))
				{
					bins.Add(stockCode, defaultBin);
				}
			}

			foreach (XmlNode xNode in Post.XMLReturn.GetElementsByTagName("Item"))
			{
				foreach (XmlNode Node in xNode.ChildNodes)
				{
					switch (Node.Name)
					{
						case "StockCode":
							stockCode = Node.InnerXml;
							break;
						case "QtyIssued":
							qtyIssued = Node.InnerXml;
							break;
					}
				}

				// An item whose stock code got no bin from the query is left without one.
				if (bins.ContainsKey(stockCode))
					AddBin(qtyIssued, xNode, bins[stockCode]);
			}
		}

		/// <summary>
		/// Appends Bins/BinLocation/BinQuantity to Node using Post.XMLReturn to create the
		/// elements, so Node must belong to that document or AppendChild throws. Nothing is added
		/// for an empty quantity.
		/// </summary>
		private void AddBin(string Qty, XmlNode Node, string Bin)
		{
			if (!string.IsNullOrEmpty(Qty))
			{
				XmlNode EndNode = null;
				XmlNode LeafNode = null;
				EndNode = Post.XMLReturn.CreateElement("Bins");
				Node.AppendChild(EndNode);

				LeafNode = Post.XMLReturn.CreateElement("BinLocation");
				LeafNode.InnerText = Bin;
				EndNode.AppendChild(LeafNode);

				LeafNode = Post.XMLReturn.CreateElement("BinQuantity");
				LeafNode.InnerText = (bNegIssue ? "-" : "") + Qty.Trim();
				EndNode.AppendChild(LeafNode);
			}
		}

		//Labor
		public bool PerformAutoLabor()
		{
			if (!AutoLabor)
				return true;

			GlobalInfo.gblMessage.ShowMessage("Issuing labor");
			IssueXML = string.Empty;

			//BuildLaborIssue handles automaticaly setting
			//operation to next operation if Operation = NextOperation
			if (!Post.BuildLaborIssue(ref IssueXML))
				return false;

			if (Window.mBoxPostError(false))
				return false;

			IssueXML = IssueXML.Replace("IssueDetails", "PostLabour");
			IssueXML = IssueXML.Replace("</Item>", "<LEmployee>" + Employee + "</LEmployee></Item>");

			//If for some reason complete flag is here and set to yes, replace it
			if (!Complete)
				IssueXML = IssueXML.Replace("<OperCompleted>Y</OperCompleted>", "<OperCompleted>N</OperCompleted>");

			if (UseWCRates)
			{
				// Passes UseWCRates to the post as Y or N.
				Post.AddExtraParameters("UseWCRateIfEmpRateZero", "Y");
			}
			else
			{
				Post.AddExtraParameters("UseWCRateIfEmpRateZero", "N");
			}

			Post.PerformLaborIssue(IssueXML);
			return Window.mBoxPostError() ? false : true;
		}

		//Scrap
		public bool PerformScrap()
		{
			if (!Scrap)
				return true;

			if (Post.ScrapQty == 0)
				return true;

			GlobalInfo.gblMessage.ShowMessage("Processing Scrap...");

			if (eOperation == OperationFlag.NotRequired)
			{
				//If we're not asking then we'll changed to TotalOps.
				//This part will be telling the opeartor
				//that the op is specified(No Ask) or Last(NR)
				Post.Operation = TotalOps.ToString();
				Operation = TotalOps;  //Needed for below lookup
			}

			//Set startup/setup/teardown times to 0
			//Although there is such a think as scrap setup
			//for some companiess for now we're going to
			//assume it's the same setup/teardown and not
			//have to worry about it
			if (AskQuery.LaborAlloc.ContainsKey(Operation))
			{
				Post.WorkCenter = AskQuery.LaborAlloc[Operation].WorkCenter;
				Post.RateIndicator = AskQuery.LaborAlloc[Operation].RateIndicator;
				Post.Runtime = AskQuery.LaborAlloc[Operation].UnitRunTime;
				Post.StartupTime = AskQuery.LaborAlloc[Operation].StartupTime;
				Post.SetupTime = AskQuery.LaborAlloc[Operation].SetupTime;
				Post.TeardownTime = AskQuery.LaborAlloc[Operation].ShutdownTime;
			}

			// Run time scales by KitQty when positive, else by Quantity, e.g. 0.5 unit run time
			// with KitQty 4 gives 2.
			if (Post.KitQty > 0)
			{
				Post.Runtime = Post.Runtime * Post.KitQty;
			}
			else
			{
				Post.Runtime = Post.Runtime * Post.Quantity;
			}

			Post.Complete = Complete;

			Post.PerformLaborIssue();

			GlobalInfo.gblMessage.HideMessage();

			if (eOperation == OperationFlag.NotRequired)
			{
				Post.Operation = string.Empty;
				Operation = 0;
			}

			return !Post.PostError;
		}

		/// <summary>
		/// The code must exist in the "Reject" list; zero is rejected but a negative quantity
		/// passes.
		/// </summary>
		public bool CheckScrap(string ScrapCode, decimal Quantity)
		{
			if (!GlobalInfo.Lists.Lookup("Reject", ScrapCode))
			{
				Window.mBoxError("Invalid Scrap Code");
				return false;
			}

			if (Quantity == 0)
			{
				Window.mBoxError("Invalid Scrap Quantity");
				return false;
			}

			return true;
		}

		public bool CheckMaterial(string Material, myControls.QuantityTextBox Quantity)
		{
			return true;
		}

		/// <summary>
		/// Only validates when Basis is "M". Post.Cost is set before the zero check, so with
		/// ZeroCostOK false, "0" leaves Post.Cost 0 and Error "Zero cost not allowed".
		/// </summary>
		public bool CheckCost(myControls.myTextbox tbCost)
		{
			Error = string.Empty;

			if (Basis != "M")
				return true;

			if (!GlobalInfo.TryParseDecimal(tbCost.Text))
				Error = "Invalid cost";
			else
			{
				Post.Cost = Convert.ToDecimal(tbCost.Text);

				if (!ZeroCostOK && Post.Cost == 0)
					Error = "Zero cost not allowed";
			}

			return string.IsNullOrEmpty(Error) ? true : false;
		}

		/// <summary>
		/// Returns false when Post.Material is null. With material entries it runs the manual
		/// issue; otherwise Scrap selects the BOM build with AskQuery.QtyToMakeFactor, and only eOk
		/// goes on to PerformAutoKitIssue, which needs the XMLDoc that build produced.
		/// </summary>
		public bool PerformAutoIssue()
		{
			if (Post.Material == null)
				return false;

			if (Post.Material.Count > 0)
				return PerformManualKitIssue();
			switch (PerformAutoIssueBuild(Scrap, AskQuery.QtyToMakeFactor)) {
				case AutoIssueResponse.eError:
					return false;
				case AutoIssueResponse.eNoMaterial:
				case AutoIssueResponse.eNotRequired:
					return true;
				default:
					return PerformAutoKitIssue();
			}
		}

		/// <summary>
		/// With AutoIssueCheck, each Item of XMLDoc is read and registered in LSInfo with the job's
		/// StockCode as parent. The lots form opens when bins are asked for or the component is
		/// lot-traceable or serialised, and cancelling it aborts with nothing posted. Chosen lots,
		/// serials and bins are appended to that Item.
		/// </summary>
		private bool PerformAutoKitIssue()
		{
			GlobalInfo.gblMessage.ShowMessage("Issuing material");
			clsLSInfo LSInfo = new clsLSInfo();

			string bLotSerialItemCode = string.Empty, QuantityToIssueUom = string.Empty, Warehouse = string.Empty;
			decimal bQtyIssued = 0;

			if (AutoIssueCheck)
			{
				foreach (XmlNode xNode in XMLDoc.GetElementsByTagName("Item"))
				{
					foreach (XmlNode CNode in xNode.ChildNodes)
					{
						switch (CNode.Name)
						{
							case "StockCode":
								bLotSerialItemCode = CNode.InnerText;
								break;
							case "QtyIssued":
								bQtyIssued = Convert.ToDecimal(CNode.InnerText);
								break;
							case "QuantityToIssueUom":
								QuantityToIssueUom = CNode.InnerText;
								break;
							case "Warehouse":
								Warehouse = CNode.InnerText;
								break;
						}
					}

					LSInfo.AddItem(StockCode, bLotSerialItemCode, bQtyIssued, QuantityToIssueUom, string.Empty, Warehouse);

					if (AutoIssueAskBin || LSInfo.ComponentInfo.Lots == gclsStockCodes.eLots.Traceable || LSInfo.ComponentInfo.Serials != gclsStockCodes.eSerials.None)
					{
						bool Result;
						My.MyProject.Forms.frmLots.LSInfo = LSInfo;
						My.MyProject.Forms.frmLots.ParentQty = 1;
						My.MyProject.Forms.frmLots.Initialize();
						Result = My.MyProject.Forms.frmLots.ShowDialog() == DialogResult.Cancel;

						Application.DoEvents();

						if (Result)
							return false;

						XmlElement nLotNode;
						XmlElement nSerials;
						XmlElement nSerialNumber;

						if (LSInfo.LotInfo != null)
						{
							nLotNode = null;

							foreach (LSDetail.LotSerialDetail lDetail in LSInfo.LotInfo.LotList)
							{
								nLotNode = XMLDoc.CreateElement("Lot");
								nLotNode.InnerText = lDetail.LSInfo;
								xNode.AppendChild(nLotNode);
							}
						}

						if (LSInfo.SerialInfo != null)
						{
							nSerials = null;
							nSerialNumber = null;

							foreach (LSDetail.LotSerialDetail lDetail in LSInfo.SerialInfo.SerialList)
							{
								nSerials = XMLDoc.CreateElement("Serials");
								xNode.AppendChild(nSerials);

								nSerialNumber = XMLDoc.CreateElement("SerialNumber");
								nSerialNumber.InnerText = lDetail.LSInfo;
								nSerials.AppendChild(nSerialNumber);

								nSerialNumber = XMLDoc.CreateElement("SerialQuantity");
								nSerialNumber.InnerText = lDetail.Quantity.ToString();
								nSerials.AppendChild(nSerialNumber);
							}
						}

						if (LSInfo.BinInfo != null)
						{
							nSerials = null;
							nSerialNumber = null;

							foreach (LSDetail.LotSerialDetail lDetail in LSInfo.BinInfo.BinList)
							{
								nSerials = XMLDoc.CreateElement("Bins");
								xNode.AppendChild(nSerials);

								nSerialNumber = XMLDoc.CreateElement("BinLocation");
								nSerialNumber.InnerText = lDetail.LSInfo;
								nSerials.AppendChild(nSerialNumber);

								nSerialNumber = XMLDoc.CreateElement("BinQuantity");
								nSerialNumber.InnerText = lDetail.Quantity.ToString();
								nSerials.AppendChild(nSerialNumber);
							}
						}
					}

					// A fresh LSInfo per item keeps one item's selections from carrying into the
					// next.
					LSInfo = new clsLSInfo();
				}
			}

			IssueXML = XMLDoc.OuterXml;
			XMLDoc = null;
            // Warnings are ignored only while issuing completed allocations or not issuing to max
            // outstanding, and the flag is reset after the post.
            Post.ForceIgnoreWarnings = IssueCompletedAllocations || !IssueToMaxOutstanding;
			Post.PerformJobIssue(IssueXML);
            Post.ForceIgnoreWarnings = false;

			return Window.mBoxPostError() ? false : true;
		}

		/// <summary>
		/// Allocates material first and issues only if that allocation raised no post error.
		/// </summary>
		private bool PerformManualKitIssue()
		{
			GlobalInfo.gblMessage.ShowMessage("Issuing material");

			Post.PerformJobAllocation();

			if (Window.mBoxPostError(false))
				return false;

			Post.ForceIgnoreWarnings = true;
			Post.PerformJobIssue();
			return Window.mBoxPostError() ? false : true;
		}

		/// <summary>
		/// NotRequired makes PerformScrap post against the last operation.
		/// </summary>
		public enum OperationFlag
		{
			NotRequired,
			Ask,
			UseLast
		}

		/// <summary>
		/// PerformAutoIssue treats eNoMaterial and eNotRequired as success and continues to the kit
		/// issue only on eOk.
		/// </summary>
		public enum AutoIssueResponse
		{
			eError,
			eOk,
			eNoMaterial,
			eNotRequired
		}
	}
}
