/*
 * Builds a kit carton from component plates. Entering the kit stock code loads its bill of
 * materials into cList, which is shown in the list, and the box size defaults to the carton
 * quantity. Each scanned plate is parsed, counted against its component and listed as a "C:" line.
 * Once every plate-required component reaches the box size, PerformPost runs. PerformPost creates
 * the carton plate, adds the listed plates and the components that need no plate, and prints the
 * label.
 */
using System;
using System.Windows.Forms;
using SelbeNo.myControls;

namespace SelbeNo {
	public class clsFrmLPBuildKit : SelbeNo.DirectForm {
		#region Base Code
		internal override void Clear() {
			Clear(true);
		}

		/// <summary>
		/// A partial clear keeps the stock code and its BOM but sets every component count to 0,
		/// ready for the next carton; a full clear empties the stock code.
		/// </summary>
		internal override void Clear(bool ClearAll) {
			base.Clear(ClearAll);
			tbLP.Clear();
			tbExtra1.Clear();
			tbExtra2.Clear();
			dQty = 0;
			if (ClearAll) {
				tbStdStock.Clear();
			} else {
				if (cList != null) {
					foreach (BOMComponent c in cList.BOM) {
						c.Counted = 0;
					}
				}
				cChain.SetFirstFocus();
			}
		}

		public override bool PerformPost() {
			Post.Clear();
			GlobalInfo.gblMessage.ShowMessage("Creating carton plate");
			Post.Container = "CARTON";
			Post.AddExtra("User1", tbExtra1.Text);
			Post.AddExtra("User2", tbExtra2.Text);
			Post.Quantity = 1;
			Post.PerformLPMaster();
			GlobalInfo.gblMessage.HideMessage();
			// Post.ErrorMessage is checked directly here, after the progress message has been
			// hidden.
			if (Post.ErrorMessage.Length > 0) {
				Window.mBoxError(Post.ErrorMessage, "Posting Error");
				return false;
			}
			//Add the scanned component plates to the carton
			foreach (string Line in lbList.Items) {
				if (Line.StartsWith("C:")) {
					// The plate is the text after the slash: "C: ABC / LP001" gives "LP001".
					Post.Plate = Line.Substring(Line.IndexOf("/") + 1).Trim();
					Post.PerformLPDetail();
					if (Post.ErrorMessage.Length > 0) {
						Window.mBoxError(Post.ErrorMessage, "Posting Error");
						return false;
					}
				}
			}
			//Add the components that need no plate
			foreach (BOMComponent Comp in cList.BOM) {
				if (Comp.LPRequired == gclsStockCodes.eYesNo.No) {
					Post.Plate = string.Empty;
					Post.StockCode = Comp.Component;
					// The per-kit quantity is multiplied by the box size: 2 per kit in a box of 12
					// posts 24.
					Post.Quantity = Comp.Quantity * dQty;
					Post.PerformLPDetail();
					if (Post.ErrorMessage.Length > 0) {
						Window.mBoxError(Post.ErrorMessage, "Posting Error");
						return false;
					}
				}
			}
			Post.LabelType = "LICENSE PLATE";
			// The label is printed for Post.ParentPlate as left by the postings above.
			Post.Plate = Post.ParentPlate;
			Post.Message = "Printing License Plates";
			Post.PerformEDISCL();
			if (Window.mBoxPostError()) {
				return false;
			}
			GlobalInfo.gblMessage.HideMessage();
			Clear(false);
			return true;
		}
		#endregion

		#region Attributes
		AskQueryClass AskQuery = new AskQueryClass();
		#endregion
		clsLSInfo cList;
		Button btnLP;

		public clsFrmLPBuildKit()
			: base(gclsInfo.eProgram.eLPBuildKit) {
			this.Load += new EventHandler(frm_Load);
			Start("LPBuildKit","LP Build Kit");
		}
		#region Event Handlers
		void frm_Load(object sender, EventArgs e) {
			if (!StartLoad()) {
				return;
			}
			//Add control
			tbStdStock = cChain.CreateStockCode();
			tbExtra1 = cChain.CreateTB(eFieldType.Other, "BoxSize", "Box Size", 150);
			tbExtra2 = cChain.CreateTB(eFieldType.Other, "Inspector", "Inspector", 150);
			tbLP = cChain.CreateTB(eFieldType.Plate,"LP","Plate : ",150);
			// The plate panel is doubled in height to make room for the button placed under the
			// plate field.
			tbLP.Parent.Height *= 2;
			btnLP = cChain.AddButton(tbLP.Panel, "Add Plate", new System.EventHandler(btnLP_Click));
			btnLP.Width *= 2;
			Window.Bottom(btnLP);
			Window.HDistribute(new Control[] { btnLP });
			AddList();
			//Add event handlers
			cChain.StockEvent += new ControlChain.EventHandlerWithValid(LookupStock);
			cChain.ValidatePlate += new ControlChain.ValidateEventHandler(ValidateLP);
			cChain.Validate += new ControlChain.ValidateEventHandler(Validate);
			EndLoad();
			// The list resize is queued with BeginInvoke so it runs after loading has finished.
			CallResizeList c = new CallResizeList(ResizeList);
			this.BeginInvoke(c);
			//Request focus at the end
			frm_Activated(sender, e);
		}

		private void LookupStock(bool Valid) {
			if (!Valid) {
				return;
			}
			if (!gmdlChecks.CheckStk(tbStdStock)) {
				return;
			}
			// The box size defaults to the stock code's carton quantity when that is positive;
			// otherwise it is left empty.
			if (GlobalInfo.StockLookup.CartonQty() > 0) {
				tbExtra1.Text = GlobalInfo.StockLookup.CartonQty().ToString();
			} else {
				tbExtra1.Text = string.Empty;
			}
			GetBOM();
		}

		/// <summary>
		/// BOM rows take the first list positions. Existing rows are overwritten in place and extra
		/// ones are appended, so the "C:" lines listed after them stay put.
		/// </summary>
		private void LoadBOM() {
			int p = 0;
			foreach (BOMComponent c in cList.BOM) {
				if (lbList.Items.Count > p) {
					lbList.Items[p] = BOMListText(c);
				} else {
					lbList.Items.Add(BOMListText(c));
				}
				p++;
			}

		}

		private string BOMListText(BOMComponent Comp) {
			string s = string.Empty;
			// For example, a quantity of 2, a box of 12 and 5 plates counted shows "BOM: X
			// (24/5)"; the count part appears only for components that require a plate.
			s = "BOM: " + Comp.Component + " (" + (dQty * Comp.Quantity).ToString("#.###");
			if (Comp.LPRequired == gclsStockCodes.eYesNo.Yes) {
				s += "/" + Comp.Counted.ToString("0.###");
			}
			s += ")";
			return s;
		}

		private bool GetBOM() {
			cList = new clsLSInfo();
			msg.Show("Retrieving BOM");
			bool Res = cList.LoadBOM(Post.StockCode);
			msg.Hide();
			if (!Res) {
				Window.mBoxError(cList.ErrorMessage.ToString());
			}
			return Res;
		}

		private void Validate(string Name, ref bool Cancel) {
			if (Name == "tbBoxSize") {
				try {
					// The box size must parse as a whole number; text such as "12.5" throws and
					// sets it to 0.
					dQty = Convert.ToInt32(tbExtra1.Text);
					LoadBOM();
				} catch {
					dQty = 0;
				}
			}
		}

		private void ValidateLP(string Name, ref bool Cancel) {
			if (Name == "tbLP") {
				AddLP();
				// A plate AddLP refused is still in the box: it is emptied and the focus kept there
				// (Cancel), or the chain would check it again each time the focus came back.
				Cancel = tbLP.Text.Length > 0;
				if (Cancel) {
					tbLP.Clear();
				}
			}
		}

		private void btnLP_Click(object sender, EventArgs e) {
			AddLP();
		}

		private decimal dQty;

		private bool PlateListed(string Plate) {
			foreach (string Line in lbList.Items) {
				// Duplicates are found by the plate text after the slash in each "C:" line.
				if (Line.StartsWith("C:") && Line.Substring(Line.IndexOf("/") + 1).Trim() == Plate) {
					return true;
				}
			}
			return false;
		}

		private void AddLP() {
			//check and add the LP the the picklist
			if (!gmdlChecks.CheckLP(tbLP)) {
				return;
			}
			if (cList == null) {
				Window.mBoxError("Component stock code not on BOM");
				return;
			}
			if (PlateListed(Post.Plate)) {
				Window.mBoxError("Duplicate Plate");
				return;
			}
			// If the box size is still 0, it is read again from the field before the count is
			// compared.
			if (dQty == 0) {
				try {
					dQty = Convert.ToInt32(tbExtra1.Text);
				} catch {
					dQty = 0;
				}
			}
            GlobalInfo.gblMessage.ShowMessage("Checking Plate...");
            if (!AskQuery.ParseLPQuery(tbLP.Text)) {
                Window.mBoxError(AskQuery.ParseError);
                return;
            }
            GlobalInfo.gblMessage.HideMessage();

			bool Complete=true;
			bool CheckComponent=false;
			int Index=0;
			foreach (BOMComponent c in cList.BOM) {
				if (c.Component == AskQuery.StockCode) {
					CheckComponent=true;
					// Each plate counts as one unit of its component. With a box of 12, the 12th
					// plate is accepted and the 13th is refused.
					if (c.Counted == dQty) {
						Window.mBoxError("Component over box quantity");
						return;
					}
					c.Counted = c.Counted + 1;
					// FindString matches by prefix. If the component's row is not found, the whole
					// BOM is reloaded into the list.
					Index = lbList.FindString("BOM: " + AskQuery.StockCode + " (");
					if (Index < 0) {
						LoadBOM();
					} else {
						lbList.Items[Index] = BOMListText(c);
					}
				}
				// The carton is complete only when every plate-required component's count equals
				// the box size; components that need no plate are ignored here.
				if (c.LPRequired == gclsStockCodes.eYesNo.Yes && c.Counted != dQty) {
					Complete = false;
				}
				Index++;
			}
			if (!CheckComponent) {
				Window.mBoxError("Component stock code not on BOM");
				return;
			}
			// The "C: code / plate" form is what PlateListed and PerformPost parse back.
			lbList.Items.Add("C: " + AskQuery.StockCode + " / " + Post.Plate);
			tbLP.Clear();
			cChain.ForceFocus(tbLP);
			if (Complete) {
				//all done 
				PerformPost();
			}


		}


		#endregion
	}
}
