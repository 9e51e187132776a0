/*
 * Holds the state of an item-entry form and the helpers that steer it: a layout switch between one
 * full-width panel and two shared panels, routing of focus to the entry box named by CurrentField,
 * clearing of every input box, and toggling of the menu and the form's controls. Most dialog,
 * button, menu and text-box fields are wrapped in a property whose setter unhooks the event
 * handlers from the old instance and hooks them to the new one. Assigning a new instance therefore
 * moves the handlers, and assigning null leaves none attached. The plain boolean, decimal and enum
 * fields hold option switches, running amounts and field positions for the form.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using SelbeNo.myControls;

namespace SelbeNo
{
	[SuppressMessage( "ReSharper", "InconsistentNaming" )]
	public partial class gfrmItems : FormBase, IWideMode
	{
		private const string CLOSE = "close";

		private bool wideMode;
		public bool WideMode
		{
			get
			{
				return wideMode;
			}
			set
			{
				// Returns early when the mode is unchanged, so setting the same value again
				// neither rebuilds the layout nor refreshes the additional info.
				if (value == wideMode)
				{
					return;
				}

				wideMode = value;

				if (value)
				{
					// Both panels are removed and re-added left then right, so their order in
					// llMain stays the same; wide mode gives each a first size of 50 percent,
					// splitting that dimension evenly, and a second size of 100.
					llMain.RemoveControl(llLeft);
					llMain.RemoveControl(llRight);
					llMain.AddControl(llLeft, LinearLayoutPanel.LayoutModes.Percent, 50, LinearLayoutPanel.LayoutModes.Percent, 100);
					llMain.AddControl(llRight, LinearLayoutPanel.LayoutModes.Percent, 50, LinearLayoutPanel.LayoutModes.Percent, 100);
					// The additional info is refreshed only on entering wide mode, the one case in
					// which the right panel gets a share of the space.
					UpdateAdditionalInfo();
				}
				else
				{
					llMain.RemoveControl(llLeft);
					llMain.RemoveControl(llRight);
					// Narrow mode keeps the right panel in llMain but gives it 0 percent, so the
					// left panel takes the whole first dimension.
					llMain.AddControl(llLeft, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Percent, 100);
					llMain.AddControl(llRight, LinearLayoutPanel.LayoutModes.Percent, 0, LinearLayoutPanel.LayoutModes.Percent, 100);
				}
			}
		}

		private AskQueryClass AskQuery;

		private gcntlMsg msg;

		private gcntlQty withEventsField_Qty;
		/// <summary>
		/// Assigning moves the Accepted and Cancelled handlers from the previous dialog to the new
		/// one, so a replaced dialog no longer raises them on this form; every wrapped property
		/// below uses the same unhook-then-hook pattern with its own events.
		/// </summary>
		private gcntlQty Qty
		{
			get { return withEventsField_Qty;}
			set
			{
				// Unhooking first also means that assigning the same instance again leaves one
				// subscription per event, not two.
				if (withEventsField_Qty != null)
				{
					withEventsField_Qty.Accepted -= Qty_Accepted;
					withEventsField_Qty.Cancelled -= Qty_Cancelled;
				}
				withEventsField_Qty = value;
				if (withEventsField_Qty != null)
				{
					withEventsField_Qty.Accepted += Qty_Accepted;
					withEventsField_Qty.Cancelled += Qty_Cancelled;
				}
			}
		}

		private clsInputBoxBin withEventsField_BinInput;
		private clsInputBoxBin BinInput
		{
			get { return withEventsField_BinInput;}
			set
			{
				if (withEventsField_BinInput != null)
				{
					withEventsField_BinInput.Accepted -= BinInput_Accepted;
					withEventsField_BinInput.Cancelled -= BinInput_Cancelled;
				}
				withEventsField_BinInput = value;
				if (withEventsField_BinInput != null)
				{
					withEventsField_BinInput.Accepted += BinInput_Accepted;
					withEventsField_BinInput.Cancelled += BinInput_Cancelled;
				}
			}
		}

		private gcntlLot withEventsField_LotInput;
		private gcntlLot LotInput
		{
			get { return withEventsField_LotInput;}
			set
			{
				if (withEventsField_LotInput != null)
				{
					withEventsField_LotInput.Accepted -= LotInput_Accepted;
					withEventsField_LotInput.Cancelled -= LotInput_Cancelled;
				}
				withEventsField_LotInput = value;
				if (withEventsField_LotInput != null)
				{
					withEventsField_LotInput.Accepted += LotInput_Accepted;
					withEventsField_LotInput.Cancelled += LotInput_Cancelled;
				}
			}
		}

		private gcntlSerial withEventsField_SerialInput;
		private gcntlSerial SerialInput
		{
			get { return withEventsField_SerialInput;}
			set
			{
				if (withEventsField_SerialInput != null)
				{
					withEventsField_SerialInput.Accepted -= SerialInput_Accepted;
					withEventsField_SerialInput.Cancelled -= SerialInput_Cancelled;
				}
				withEventsField_SerialInput = value;
				if (withEventsField_SerialInput != null)
				{
					withEventsField_SerialInput.Accepted += SerialInput_Accepted;
					withEventsField_SerialInput.Cancelled += SerialInput_Cancelled;
				}
			}
		}

		/// <summary>
		/// Unlike the dialog fields around it, this one is created when the form is constructed and
		/// has no property that hooks events.
		/// </summary>
		private gcntlInfo DisplayInfo = new gcntlInfo();

		private clsInputBox withEventsField_Input;
		private clsInputBox Input
		{
			get { return withEventsField_Input;}
			set
			{
				if (withEventsField_Input != null)
				{
					withEventsField_Input.Accepted -= Input_Accepted;
					withEventsField_Input.Cancelled -= Input_Cancelled;
				}
				withEventsField_Input = value;
				if (withEventsField_Input != null)
				{
					withEventsField_Input.Accepted += Input_Accepted;
					withEventsField_Input.Cancelled += Input_Cancelled;
				}
			}
		}

		private bool bTareFlag;
		/// <summary>
		/// Set while a scan carrying the process tag ("P") is handled.
		/// </summary>
		private bool ScanHasProcessFlag;
		/// <summary>
		/// Same box type as Input but wired to its own Tare handlers, so an answer in one box
		/// reaches only that box's handlers.
		/// </summary>
		private clsInputBox withEventsField_TareInput;
		private clsInputBox TareInput
		{
			get { return withEventsField_TareInput;}
			set
			{
				if (withEventsField_TareInput != null)
				{
					withEventsField_TareInput.Accepted -= TareInput_Accepted;
					withEventsField_TareInput.Cancelled -= TareInput_Cancelled;
				}
				withEventsField_TareInput = value;
				if (withEventsField_TareInput != null)
				{
					withEventsField_TareInput.Accepted += TareInput_Accepted;
					withEventsField_TareInput.Cancelled += TareInput_Cancelled;
				}
			}
		}

		private MenuItem withEventsField_cMenuQuery;
		private MenuItem cMenuQuery
		{
			get { return withEventsField_cMenuQuery;}
			set
			{
				if (withEventsField_cMenuQuery != null)
				{
					withEventsField_cMenuQuery.Click -= cMenuQuery_Click;
				}
				withEventsField_cMenuQuery = value;
				if (withEventsField_cMenuQuery != null)
				{
					withEventsField_cMenuQuery.Click += cMenuQuery_Click;
				}
			}
		}

		private bool bMaximized;
		private bool XStatus;
		private bool bCloseTare;
		private bool bClosePack;

		private bool ChangeQty;

		private bool frmLoaded;


		private gcntlQuery cQuery;
		private gclsInfo.eProgram lclProgram;

		private bool cntlActive;
		private Color GoodBackColor;

		/// <summary>
		/// SetFocus focuses the box named by CurrentField; when CurrentField holds the FirstField
		/// marker, SetFocus first replaces it with the stored FirstField value.
		/// </summary>
		private eCurrentField CurrentField;
		private eCurrentField FieldOverride;
		private eCurrentField FirstField;
		private eCurrentField NextField;

		private bool bHistoryView;

		/// <summary>
		/// Amounts are kept as decimal, so fractional quantities and weights hold exact decimal
		/// digits without binary rounding.
		/// </summary>
		private decimal Cartons;
		private decimal Quantity;
		private decimal QuantityPer;
		private decimal StockingQty;
		private decimal StockingQtyPer;
		private decimal Weight;

		private decimal dSimpleQty;
		private decimal dSimpleDone;

		private string sAuto;
		private int _clickrow;
		/// <summary>
		/// Every assignment refreshes the additional info, even when the row is unchanged;
		/// ClearInputs sets -1 after clearing the stock code.
		/// </summary>
		private int ClickRow
		{
			get
			{
				return _clickrow;
			}
			set
			{
				_clickrow = value;
				UpdateAdditionalInfo();
			}
		}

		private bool lclShowExpected;
		private bool lclShowCompleted;

		/// <summary>
		/// Plain option switches with no property behind them, so setting one has no side effect
		/// such as the refresh that ClickRow triggers.
		/// </summary>
		private bool bCheckPackTare;
		private bool bCheckDupSerials;
		private bool bCheckDupLots;
		private bool bQuantityRemaining;
		private bool bScanToFirst;
		private bool bLabelsOnline;
		private bool bPackageTracking;
		private bool bSelectIfMultiple;
		private bool bAlternateLot;
		private bool bPalletTrackingAsLP;
		private bool bPalletMarkLPCheck;
		private bool bPackMarkLPCheck;
		private bool bPalletTrackLPCheck;
		private bool bPackTrackLPCheck;
		private bool bBinSel;
		private bool bPerformTransfer;
		private bool bPerformEnhancedTransfer;
		private bool bWideQueries;
		private bool bAutoAccept;

		private bool bAltLotQueryActive;
		private bool bDirectCodeActive;

		private bool bInspection;
		private bool bAssumeBin;
		private int iRows;
		private bool bInRightClick;
		private bool bQtyIsWeight;

		private bool bLPInUse;

		private SelbeNo.myControls.StockTextBox tbStock;
		private SelbeNo.myControls.myTextbox tbBin;
		private SelbeNo.myControls.myTextbox tbLot;
		private SelbeNo.myControls.myTextbox tbSerial;
		private SelbeNo.myControls.QuantityTextBox tbStkQty;
		private SelbeNo.myControls.QuantityTextBox withEventsField_tbQty;
		/// <summary>
		/// Unlike the dialog wrappers, this one hooks the box's GotFocus and KeyPress events rather
		/// than Accepted and Cancelled.
		/// </summary>
		private SelbeNo.myControls.QuantityTextBox tbQty
		{
			get { return withEventsField_tbQty; }
			set
			{
				if (withEventsField_tbQty != null)
				{
					withEventsField_tbQty.GotFocus -= tbQty_GotFocus;
					withEventsField_tbQty.KeyPress -= tbQty_KeyPress;
				}
				withEventsField_tbQty = value;
				if (withEventsField_tbQty != null)
				{
					withEventsField_tbQty.GotFocus += tbQty_GotFocus;
					withEventsField_tbQty.KeyPress += tbQty_KeyPress;
				}
			}
		}
		private SelbeNo.myControls.QuantityTextBox tbCartons;

		internal MainMenu mainMenu;
		internal MenuItem MenuView;
		internal MenuItem MenuViewCodes;
		internal MenuItem MenuViewExpected;
		internal MenuItem MenuViewCompleted;
		internal MenuItem MenuViewDetails;
		internal MenuItem MenuViewHistory;
		internal MenuItem MenuViewFill;
		internal MenuItem MenuViewComments;
		internal MenuItem MenuActions;
		internal MenuItem MenuActionsPack;
		internal MenuItem MenuActionsTare;
		internal MenuItem MenuActionsReloadData;
		internal MenuItem MenuActionsSave;
		internal MenuItem MenuActionsVerify;
		internal MenuItem MenuActionsPicks;
		internal MenuItem MenuActionsImages;

		private MenuItem withEventsField_MenuHelpAbout;
		internal MenuItem MenuHelpAbout
		{
			get { return withEventsField_MenuHelpAbout; }
			set
			{
				if (withEventsField_MenuHelpAbout != null)
				{
					withEventsField_MenuHelpAbout.Click -= MenuHelpAbout_Click;
				}
				withEventsField_MenuHelpAbout = value;
				if (withEventsField_MenuHelpAbout != null)
				{
					withEventsField_MenuHelpAbout.Click += MenuHelpAbout_Click;
				}
			}
		}

		internal StatusStrip StatusStrip;
		internal ToolStripStatusLabel tsLabel;

		/// <summary>
		/// Each button property hooks only Click, each to its own handler; replacing a button moves
		/// that handler to the new button.
		/// </summary>
		private Button withEventsField_btnAuto;
		internal Button btnAuto
		{
			get { return withEventsField_btnAuto; }
			set
			{
				if (withEventsField_btnAuto != null)
				{
					withEventsField_btnAuto.Click -= btnAuto_Click;
				}
				withEventsField_btnAuto = value;
				if (withEventsField_btnAuto != null)
				{
					withEventsField_btnAuto.Click += btnAuto_Click;
				}
			}
		}

		private Button withEventsField_btnPut;
		internal Button btnPut
		{
			get { return withEventsField_btnPut; }
			set
			{
				if (withEventsField_btnPut != null)
				{
					withEventsField_btnPut.Click -= btnPut_Click;
				}
				withEventsField_btnPut = value;
				if (withEventsField_btnPut != null)
				{
					withEventsField_btnPut.Click += btnPut_Click;
				}
			}
		}

		private Button withEventsField_btnPull;
		internal Button btnPull
		{
			get { return withEventsField_btnPull; }
			set
			{
				if (withEventsField_btnPull != null)
				{
					withEventsField_btnPull.Click -= btnPull_Click;
				}
				withEventsField_btnPull = value;
				if (withEventsField_btnPull != null)
				{
					withEventsField_btnPull.Click += btnPull_Click;
				}
			}
		}

		private Button withEventsField_btnX;
		internal Button btnX
		{
			get { return withEventsField_btnX; }
			set
			{
				if (withEventsField_btnX != null)
				{
					withEventsField_btnX.Click -= btnX_Click;
				}
				withEventsField_btnX = value;
				if (withEventsField_btnX != null)
				{
					withEventsField_btnX.Click += btnX_Click;
				}
			}
		}

		private Button withEventsField_btnPack;
		internal Button btnPack
		{
			get { return withEventsField_btnPack; }
			set
			{
				if (withEventsField_btnPack != null)
				{
					withEventsField_btnPack.Click -= btnPack_Click;
				}
				withEventsField_btnPack = value;
				if (withEventsField_btnPack != null)
				{
					withEventsField_btnPack.Click += btnPack_Click;
				}
			}
		}

		private Button withEventsField_btnTare;
		internal Button btnTare
		{
			get { return withEventsField_btnTare; }
			set
			{
				if (withEventsField_btnTare != null)
				{
					withEventsField_btnTare.Click -= btnTare_Click;
				}
				withEventsField_btnTare = value;
				if (withEventsField_btnTare != null)
				{
					withEventsField_btnTare.Click += btnTare_Click;
				}
			}
		}

		private Button withEventsField_btnClose;
		internal Button btnClose
		{
			get { return withEventsField_btnClose; }
			set
			{
				if (withEventsField_btnClose != null)
				{
					withEventsField_btnClose.Click -= btnClose_Click;
				}
				withEventsField_btnClose = value;
				if (withEventsField_btnClose != null)
				{
					withEventsField_btnClose.Click += btnClose_Click;
				}
			}
		}

		private Button withEventsField_btnRefresh;
		internal Button btnRefresh
		{
			get { return withEventsField_btnRefresh; }
			set
			{
				if (withEventsField_btnRefresh != null)
				{
					withEventsField_btnRefresh.Click -= btnRefresh_Click;
				}
				withEventsField_btnRefresh = value;
				if (withEventsField_btnRefresh != null)
				{
					withEventsField_btnRefresh.Click += btnRefresh_Click;
				}
			}
		}

		private Button withEventsField_btnSave;
		private Button btnSave
		{
			get { return withEventsField_btnSave; }
			set
			{
				if (withEventsField_btnSave != null)
				{
					withEventsField_btnSave.Click -= btnSave_Click;
				}
				withEventsField_btnSave = value;
				if (withEventsField_btnSave != null)
				{
					withEventsField_btnSave.Click += btnSave_Click;
				}
			}
		}

		private Button withEventsField_btnClear;
		private Button btnClear
		{
			get { return withEventsField_btnClear; }
			set
			{
				if (withEventsField_btnClear != null)
				{
					withEventsField_btnClear.Click -= btnClear_Click;
				}
				withEventsField_btnClear = value;
				if (withEventsField_btnClear != null)
				{
					withEventsField_btnClear.Click += btnClear_Click;
				}
			}
		}

		private Button withEventsField_btnLot;
		private Button btnLot
		{
			get { return withEventsField_btnLot; }
			set
			{
				if (withEventsField_btnLot != null)
				{
					withEventsField_btnLot.Click -= btnLot_Click;
				}
				withEventsField_btnLot = value;
				if (withEventsField_btnLot != null)
				{
					withEventsField_btnLot.Click += btnLot_Click;
				}
			}
		}

		private Button withEventsField_btnAskQty;
		internal Button btnAskQty
		{
			get { return withEventsField_btnAskQty; }
			set
			{
				if (withEventsField_btnAskQty != null)
				{
					withEventsField_btnAskQty.Click -= btnAskQty_Click;
				}
				withEventsField_btnAskQty = value;
				if (withEventsField_btnAskQty != null)
				{
					withEventsField_btnAskQty.Click += btnAskQty_Click;
				}
			}
		}

		private ControlChain withEventsField_cChain;
		/// <summary>
		/// Routes the chain's five events to this form: function keys, auto selection, stock
		/// events, serial checks, and Post, which goes to btnPost.
		/// </summary>
		private ControlChain cChain
		{
			get { return withEventsField_cChain;}
			set
			{
				if (withEventsField_cChain != null)
				{
					withEventsField_cChain.FunctionKey -= FunctionKey;
					withEventsField_cChain.Auto -= AutoSelected;
					withEventsField_cChain.StockEvent -= cChain_StockEvent;
					withEventsField_cChain.SerialCheck -= SerialCheck;
					withEventsField_cChain.Post -= btnPost;
				}
				withEventsField_cChain = value;
				if (withEventsField_cChain != null)
				{
					withEventsField_cChain.FunctionKey += FunctionKey;
					withEventsField_cChain.Auto += AutoSelected;
					withEventsField_cChain.StockEvent += cChain_StockEvent;
					withEventsField_cChain.SerialCheck += SerialCheck;
					withEventsField_cChain.Post += btnPost;
				}
			}
		}

		/// <summary>
		/// Moves focus by the text-entry setting: eNone does nothing, eSimple focuses the single
		/// txtInput box, and any other setting focuses the box that matches CurrentField through
		/// cChain.ToFocus.
		/// </summary>
		public void SetFocus()
		{
			if (GlobalInfo.Info.TextEntry == gclsInfo.eTextEntry.eNone)
			{
				return;
			}

#pragma warning disable 0618
			// In simple entry one txtInput box takes all input, so the per-field switch below is
			// skipped.
			if (GlobalInfo.Info.TextEntry == gclsInfo.eTextEntry.eSimple)
			{
				txtInput.Focus();
				return;
			}
#pragma warning restore 0618

			// The marker is swapped for the stored value and stays swapped; for example, with
			// CurrentField at FirstField and FirstField at Bin, tbBin gets focus and CurrentField
			// stays Bin on later calls.
			if (CurrentField == eCurrentField.FirstField)
			{
				CurrentField = FirstField;
			}

			// ToFocus is reset first, so a box left over from an earlier call is not focused when
			// CurrentField matches none of the six cases.
			cChain.ToFocus = null;

			switch (CurrentField)
			{
				case eCurrentField.Stock:
					cChain.ToFocus = tbStock;
					break;
				case eCurrentField.Bin:
					cChain.ToFocus = tbBin;
					break;
				case eCurrentField.Lot:
					cChain.ToFocus = tbLot;
					break;
				case eCurrentField.Serial:
					cChain.ToFocus = tbSerial;
					break;
				case eCurrentField.Qty:
					cChain.ToFocus = tbQty;
					break;
				case eCurrentField.StkQty:
					cChain.ToFocus = tbStkQty;
					break;
			}

			// A CurrentField outside the six cases, including the FirstField marker when
			// FirstField itself holds it, leaves ToFocus null and nothing is focused; after
			// focusing, ToFocus is cleared again.
			if (cChain.ToFocus != null)
			{
				cChain.ToFocus.Focus();
				cChain.ToFocus = null;
			}

		}

		/// <summary>
		/// Each box is checked for null, so the method skips boxes that do not exist yet and still
		/// clears the rest.
		/// </summary>
		private void ClearInputs()
		{
			if (tbStock != null)
			{
				tbStock.Clear();

				// -1 goes through the ClickRow property, so the additional info is refreshed
				// before HighlightStockCode runs with the reset row.
				ClickRow = -1;

				HighlightStockCode();
			}
			if (tbBin != null)
			{
				tbBin.Clear();
				// The bin field is usable only when the items include at least one bin, or in staged
				// bin transfers, whose lines are all entered with their bins. Lot and serial are
				// always re-enabled.
				tbBin.Enabled = GlobalInfo.Items.AnyBins() || GlobalInfo.gblProgram == gclsInfo.eProgram.eStagedBinTransfers;
				// Background is recomputed after the enabled state changes, so the colour follows
				// the new Enabled value.
				Window.SetFieldBkgrd(tbBin);

			}
			if (tbLot != null)
			{
				tbLot.Clear();
				tbLot.Enabled = true;
				Window.SetFieldBkgrd(tbLot);
			}
			if (tbSerial != null)
			{
				tbSerial.Clear();
				tbSerial.Enabled = true;
				Window.SetFieldBkgrd(tbSerial);
			}
			// Quantity, carton and stocking-quantity boxes are only cleared; their enabled state
			// is left as it was.
			if (tbQty != null)
			{
				tbQty.Clear();
			}
			if (tbCartons != null)
			{
				tbCartons.Clear();
			}
			if (tbStkQty != null)
			{
				tbStkQty.Clear();
			}
		}

		/// <summary>
		/// cntlActive mirrors the menu, false while the menu is enabled and true while DisableMenu
		/// has it disabled, so the two calls must stay paired.
		/// </summary>
		private void EnableMenu()
		{
			Window.SetMenu(mainMenu, true);
#pragma warning disable 0618
			cntlActive = false;
#pragma warning restore 0618
		}

		private void DisableMenu()
		{
			Window.SetMenu(mainMenu, false);
#pragma warning disable 0618
			cntlActive = true;
#pragma warning restore 0618
		}

		/// <summary>
		/// Only the form's direct children are set; an exception stops the loop and is swallowed,
		/// so any controls after the failing one keep their state.
		/// </summary>
		private void EnableForm()
		{
			try
			{
				foreach (Control control in this.Controls)
				{
					control.Enabled = true;
				}
			}
			catch { }
		}

		/// <summary>
		/// Skips controls by their Name, not their type, so a message or input box named gcntlMsg
		/// or clsInputBox stays usable while the rest are disabled; a control of those types with
		/// another name is disabled too.
		/// </summary>
		private void DisableForm()
		{
			try
			{
				foreach (Control control in this.Controls)
				{
					// Matching is exact and case-sensitive, since string inequality compares
					// ordinal characters.
					if (control.Name != "gcntlMsg" && control.Name != "clsInputBox")
					{
						control.Enabled = false;
					}
				}
			}
			catch { }
		}

		private bool bCartonLP;

		private MenuItem withEventsField_cMenuClear;

		private MenuItem withEventsField_cMenuBins;

		private MenuItem withEventsField_cMenuComments;

		private MenuItem withEventsField_cMenuChange;

		private const int psaDelay = 250;
		private gfrmItems.LPBasis CartonLP;
		private string sLPContainer;

		private DisplayComments OrderComments;
		private DisplayComments LineComments;

		private gcntlInfoS displayComments;
		private WebBrowser displayWebImage;
		private Panel mainPanelHolder;
		internal Panel PanelBtns;
		private System.ComponentModel.IContainer components;
		private Label withEventsField_lblHeader;
		private gcntDataGrid withEventsField_dgItems;
		internal ContextMenu cMenuItems;
		internal Panel PanelInput;

		private Button withEventsField_btnGo;

		private TextBox withEventsField_txtInput;

		internal ContextMenu cMenuForm;

		private bool DefaultBinChecked;

		public int AllowTap = 0;
		/// <summary>
		/// System.Timers.Timer raises Elapsed on a thread-pool thread unless a SynchronizingObject
		/// is set, so any handler that touches controls must marshal back to the form's thread.
		/// </summary>
		private System.Timers.Timer loadDataTimer;
		private bool static_tbQty_GotFocus_bInRoutine;
		private bool static_ProcessSave_inProcess;
		private MenuItem withEventsField_cMenuScanEntry;
	}

}
