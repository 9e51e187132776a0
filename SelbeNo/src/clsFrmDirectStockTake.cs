/*
 * Stock-take counting form. frm_Load reads the per-program settings into the flags and builds the
 * field chain; the order of the fields depends on FirstScan, RetainStock, RetainBin and
 * AssumeWhse. PerformPost checks warehouse, stock, quantity, the negative and zero rules, bin,
 * serial, lot, reference and ticket, then runs PostVerify and Post.PerformStockTake. When the post
 * gives warnings it can be repeated with warnings ignored, and a stock code missing from the stock
 * take can be added and the post retried. After a post with no error a label may be printed and
 * the line cleared, keeping a retained stock code or bin. When CurrentQty is set to Display,
 * leaving the stock field shows the on-hand quantity for that warehouse.
 */
using System.Windows.Forms;
using SelbeNo.myControls;

namespace SelbeNo
{
	internal class clsFrmDirectStockTake : DirectForm
	{
		/// <summary>
		/// True only when the CurrentQty setting is exactly "Display". It controls whether
		/// tbCurrentQty is created and whether the stock lookup runs.
		/// </summary>
		private bool showCurrent;
		
		private bool bTicket;
		private bool bLabel;
		private bool bLabelLocal;
		private bool bRetainStk;
		private bool bRetainBin;
		/// <summary>
		/// "Yes" always allows zero, "Button" allows it only through the quantity box's zero
		/// button, and "Verify" asks the user. Any other value, including the default "No", rejects
		/// zero.
		/// </summary>
		private string sZeroAllowed;
		
		private bool bZeroButton;
		/// <summary>
		/// NotAllowed is the value left when the Replace setting is neither "Allow" nor "Set". In
		/// Allowed mode the box is unchecked on every clear; in AllowedAndSet mode it keeps its
		/// state.
		/// </summary>
		private enum eReplaceOptions
		{
			NotAllowed,
			Allowed,
			AllowedAndSet
		};
		private StockTextBox withEventsField_tbStock;
		/// <summary>
		/// Replacing the control moves the LostFocus handler from the old box to the new one, so
		/// the handler is never left on a discarded box.
		/// </summary>
		private StockTextBox tbStockCode
		{
			get { return withEventsField_tbStock; }
			set
			{
				if (withEventsField_tbStock != null)
				{
					withEventsField_tbStock.LostFocus -= tbStock_LostFocus;
				}
				withEventsField_tbStock = value;
				if (withEventsField_tbStock != null)
				{
					withEventsField_tbStock.LostFocus += tbStock_LostFocus;
				}
			}
		}
		private bool bAssumeWhse;
		private bool bNegatives;
		private bool bCreateBins;
		private bool bCreateLots;
		private bool bCreateSerials;
		private bool bAddStock;
		
		private eReplaceOptions ReplaceOptions;
		private AskQueryClass AskQuery = new AskQueryClass();
		
		/// <summary>
		/// The last warehouse and stock code looked up. They let a repeated LostFocus with the same
		/// values skip the query.
		/// </summary>
		private string static_tbStock_LostFocus_lastWhse = string.Empty;
		private string static_tbStock_LostFocus_lastStk = string.Empty;
		private myTextbox tbCurrentQty;
		private myTextbox tbTicket;
		private CheckBox cbReplace;
		private Panel pnlReplace;
		
		internal override void Clear()
		{
			Clear(true);
		}
		internal override void Clear(bool ClearAll)
		{
			Post.Clear();
			
			// On a line clear, stock and bin are kept only when they are retained; a full clear
			// always empties them.
			if (!bRetainStk | ClearAll)
				tbStockCode.Clear();
			if (!bRetainBin | ClearAll)
				tbBin.Clear();
			if (showCurrent)
				tbCurrentQty.Text = string.Empty;
			
			tbQuantity.Clear();
			tbSerial.Clear();
			tbLot.Clear();
			if ((tbTicket != null))
				tbTicket.Clear();
			tbSerial.Enabled = true;
			tbLot.Enabled = true;
			
			if ((cbReplace != null) && ReplaceOptions == eReplaceOptions.Allowed)
				cbReplace.Checked = false;
			ClearNoteAndReference(ClearAll);
			
			if ((tbStdWhse != null))
			{
				if (ClearAll)
					tbStdWhse.Clear();
				// The warehouse is cleared on a full clear, and also on a line clear unless the
				// warehouse is the first scan. So it carries over between lines only in that mode.
				if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eWhse)
					// Clear the warehouse
					tbStdWhse.Clear();
			}
			bZeroButton = false;
			
			cChain.FirstFocus(true);
			cChain.ForceFocus();
		}
		public override bool PerformPost()
		{
			Post.Clear();
			// The create flags are set after Post.Clear so that the reset does not lose them.
			Post.CreateBins = bCreateBins;
			Post.CreateLots = bCreateLots;
			Post.CreateSerials = bCreateSerials;
			
            if (!gmdlChecks.CheckWH(tbStdWhse)) return false;
			
            if (!gmdlChecks.CheckStk(tbStockCode)) return false;
			
            if (!gmdlChecks.CheckQty(tbQuantity, true)) return false;
			// Negatives pass whenever the Negatives setting is anything but No.
			if (Post.Quantity < 0m & !bNegatives)
			{
				Window.mBoxError("Negative quantities are not allowed!");
				return false;
			}
			// A zero quantity goes through CheckZero when replace is unavailable, or when it is
			// available but unticked. With Replace ticked, a count of 0 is accepted without that
			// check.
			if (Post.Quantity == 0m)
			{
				if (ReplaceOptions == eReplaceOptions.NotAllowed)
				{
					if (!CheckZero())
						return false;
				}
				else if (!cbReplace.Checked)
				{
					if (!CheckZero())
						return false;
				}
			}
			
            if (!gmdlChecks.CheckBin(tbBin)) return false;
			
            if (!gmdlChecks.CheckSerial(tbSerial)) return false;
			
            if (!gmdlChecks.CheckLot(tbLot)) return false;
			
            if (!gmdlChecks.CheckRef(tbReference)) return false;
			
			if ((tbTicket != null))
                if (!gmdlChecks.CheckTicket(tbTicket)) return false;
			
			// Override the perform post warehouse
			if (bAssumeWhse)
			{
				// With AssumeWhse there is no warehouse box. The warehouse comes from
				// StockLookup.WarehouseToUse, and the post stops when that is empty.
				if (string.IsNullOrEmpty(GlobalInfo.StockLookup.WarehouseToUse))
				{
					Window.mBoxError("Warehouse to use unknown!");
					return false;
				}
				
				Post.Warehouse = GlobalInfo.StockLookup.WarehouseToUse;
			}
			
			// Replace?
			if ((cbReplace != null))
				Post.PostDetail.CaptureReplace = cbReplace.Checked;
			
			if (!PostVerify())
				return false;
			
			// A verify script may end the post; the line is then cleared and reported as success
			// without PerformStockTake.
			if (ScriptResponse == Post.ScriptActionResponse.EndPost)
			{
				Clear(false);
				return true;
			}
			
			Post.PerformStockTake();
			
			// True here means the warnings were not accepted, so nothing further is posted.
			if (CheckWarnings())
				return false;
			
			// The add-and-retry only runs when AddStockCodes is set, the error text contains "not
			// in stock take table", and the user answers Yes. No is the default button.
			if (bAddStock & Post.PostError)
			{
				if (Post.ErrorMessage.Contains("not in stock take table"))
				if (MessageBoxF.Show(Post.ErrorMessage + GlobalInfo.CrLf + "Add stock code to stock take?", "Stock Take", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					// Add and see what happens
					Post.PerformSelectStockTake();
					if (!Post.ErrorsOrWarning)
					{
						// Try again
						Post.PerformStockTake();
						if (CheckWarnings())
                            return false;
					}
				}
			}

            // On an error, focus returns to the first field with all entries kept. Otherwise the
            // label is printed and the line is cleared.
            if (Window.mBoxPostError())
            {
                cChain.FirstFocus(true);
                cChain.ForceFocus();
            }
            else
            {
                // Print label?
                PrintLabel();
                Clear(false);
            }
            cChain.LastVisible = true;
            return false;
		}
		
		/// <summary>
		/// Example: with "Button", a 0 passes only if tbQuantity.ZeroSelected is set. With
		/// "Verify", a No answer returns false without a further message. With "No", an error is
		/// shown.
		/// </summary>
		private bool CheckZero()
		{
			if (sZeroAllowed == "Yes")
			{
				return true;
			}
			else if (sZeroAllowed == "Button" & tbQuantity.ZeroSelected)
			{
				return true;
			}
			else if (sZeroAllowed == "Verify")
			{
				if (MessageBoxF.Show("Verify zero quantity?", "Stock Take", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				Window.mBoxError("Zero quantity is not allowed!");
				return false;
			}
		}
		/// <summary>
		/// When the post produced only warnings and Post.CheckWarnings returns true, the stock take
		/// is posted again with ForceIgnoreWarnings set, and false lets the caller go on. When it
		/// returns false, true tells the caller to stop. Any other outcome returns false and is
		/// left to mBoxPostError.
		/// </summary>
		private bool CheckWarnings()
		{
			if (Post.WarningsOnly)
			{
				if (Post.CheckWarnings())
				{
					Post.ForceIgnoreWarnings = true;
					Post.PerformStockTake();
					return false;
				}
				else
				{
					return true;
				}
			}
			
			return false;
		}
		private void PrintLabel()
		{
			// Both label settings are read under eStockTake, not this form's EProgram.
			if (!bLabel)
			{
				return;
			}
			
			GlobalInfo.gblMessage.ShowMessage("Printing label");
			// A local label is built by mdlPrinting. Otherwise a "STOCK TAKE" label with the
			// ticket extra is sent through PerformEDISCL, and its error, if any, is shown.
			if (bLabelLocal)
			{
				mdlPrinting.GenerateLabel("StockTake");
			}
			else
			{
				Post.LabelType = "STOCK TAKE";
				gmdlChecks.CheckQty(tbQuantity);
				Post.AddExtra("Ticket", Post.Ticket);
				
				Post.PerformEDISCL();
                Window.mBoxPostError();
			}
			GlobalInfo.gblMessage.HideMessage();
		}
		
		private void frm_Load(System.Object sender, System.EventArgs e)
		{
			// Load information
			if (!StartLoad())
				return;
			
			// Defaults
			sZeroAllowed = GlobalInfo.Info.FindIfExists("ZeroAllowed", EProgram, "No");
			// Only the exact value "Display" turns on the current quantity box.
			showCurrent = GlobalInfo.Info.FindInfoString("CurrentQty", string.Empty, EProgram) == "Display";
			bTicket = GlobalInfo.Info.IsNotNo("Ticket", string.Empty, EProgram);
			bLabel = GlobalInfo.Info.IsYes("Labels", string.Empty, gclsInfo.eProgram.eStockTake);
			bLabelLocal = GlobalInfo.Info.IsYes("LocalLabels", string.Empty, gclsInfo.eProgram.eStockTake);
			bRetainStk = GlobalInfo.Info.IsYes("RetainStock", string.Empty, EProgram);
			bRetainBin = GlobalInfo.Info.IsYes("RetainBin", string.Empty, EProgram);
			bAssumeWhse = GlobalInfo.Info.IsYes("AssumeWhse", string.Empty, EProgram);
			bNegatives = GlobalInfo.Info.IsNotNo("Negatives", string.Empty, EProgram);
			bCreateBins = GlobalInfo.Info.IsYes("CreateBins", string.Empty, EProgram);
			bCreateLots = GlobalInfo.Info.IsYes("CreateLots", string.Empty, EProgram);
			bCreateSerials = GlobalInfo.Info.IsYes("CreateSerials", string.Empty, EProgram);
			bAddStock = GlobalInfo.Info.IsYes("AddStockCodes", string.Empty, EProgram);
			// Any Replace value other than "Allow" or "Set" leaves ReplaceOptions at NotAllowed.
			switch (GlobalInfo.Info.FindInfoString("Replace", string.Empty, EProgram))
			{
				case "Allow":
					ReplaceOptions = eReplaceOptions.Allowed;
					break;
				case "Set":
					ReplaceOptions = eReplaceOptions.AllowedAndSet;
					break;
			}
			
			// A serial or lot that is scanned first is created at the head of the chain. The later
			// serial and lot steps skip whichever one was already made here.
			switch (GlobalInfo.Info.FirstScan)
			{
				case gclsInfo.eFirstScan.eSerial:
					tbSerial = cChain.CreateTB(eFieldType.Serial);
					break;
				case gclsInfo.eFirstScan.eLot:
					tbLot = cChain.CreateTB(eFieldType.Lot);
					break;
			}
			// Retained stock and bin fields go ahead of the warehouse; otherwise they are created
			// after it.
			if (bRetainStk)
				tbStockCode = cChain.CreateStockCode();
			if (bRetainBin)
				tbBin = cChain.CreateTB(eFieldType.Bin);
			if (!bAssumeWhse)
			{
				tbStdWhse = cChain.CreateTB(eFieldType.Warehouse);
				// The warehouse panel is passed to AddLastButton. With AssumeWhse, the retained
				// bin panel or else the stock panel is passed instead.
				cChain.AddLastButton(tbStdWhse.Parent as Panel);
			}
			
			if (!bRetainStk)
				tbStockCode = cChain.CreateStockCode();
			if (bAssumeWhse)
			{
				if (bRetainBin)
					cChain.AddLastButton(tbBin.Parent as Panel);
				else
					cChain.AddLastButton(tbStockCode.Parent as Panel);
			}
			
			if (showCurrent)
			{
				tbCurrentQty = cChain.CreateTB(eFieldType.Other, "CurrentQty", "Current Qty:", 100);
				tbCurrentQty.Enabled = false;
			}
			// Quantity
			tbQuantity = cChain.CreateQty();
			// The zero button is shown only in "Button" mode, which is the mode in which CheckZero
			// reads ZeroSelected.
			tbQuantity.DisplayZeroButton(sZeroAllowed == "Button");
			tbStockCode.Qty = tbQuantity;
			if (!bRetainBin)
				tbBin = cChain.CreateTB(eFieldType.Bin);
			if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eSerial)
				tbSerial = cChain.CreateTB(eFieldType.Serial);
			if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eLot)
			{
				tbLot = cChain.CreateTB(eFieldType.Lot);
			}
			
			tbReference = cChain.CreateTB(eFieldType.Reference);
			if (bTicket)
				tbTicket = cChain.CreateTB(eFieldType.Other, "Ticket", "Ticket #");
			
			// The Replace panel and checkbox exist only for "Allow" or "Set", so cbReplace is null
			// in NotAllowed mode.
			if (ReplaceOptions != eReplaceOptions.NotAllowed)
			{
				pnlReplace = cChain.CreatePanel("pnlReplace");
				cbReplace = cChain.CreateCB(pnlReplace, "cbReplace", "Replace?");
			}
			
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
		
		private void tbStock_LostFocus(object sender, System.EventArgs e)
		{
			if (!showCurrent)
				return;
			// The warehouse is taken from the box, or else from WarehouseToUse, or else an empty
			// string.
			string whse = (tbStdWhse != null) ? tbStdWhse.Text : (GlobalInfo.StockLookup.WarehouseToUse ?? string.Empty);
			// Example: leaving stock "A1" twice in warehouse "W1" queries once. The second visit
			// matches the saved pair and returns early.
			if (static_tbStock_LostFocus_lastWhse == whse && static_tbStock_LostFocus_lastStk == tbStockCode.Text)
				return;
			// Both a warehouse and a stock code are needed before a lookup is made.
			if (whse.Trim().Length == 0 | tbStockCode.Text.Trim().Length == 0)
				return;
			static_tbStock_LostFocus_lastWhse = whse.Trim();
			static_tbStock_LostFocus_lastStk = tbStockCode.Text.Trim();
			
			tbCurrentQty.Text = GlobalInfo.StockLookup.QuantityToString(AskQuery.StockInWhse(static_tbStock_LostFocus_lastStk, static_tbStock_LostFocus_lastWhse));
		}
		
		public clsFrmDirectStockTake()
			: base(gclsInfo.eProgram.eDirectStockTake)
		{

            Load += new System.EventHandler(frm_Load);
            Start("DirectStockTake", "Stock Take");
		}
	}
}
