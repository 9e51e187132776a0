/*
 * Builds and drives a keyboard and barcode-scanner data-entry form. The Create and Add methods
 * place labelled panels of text boxes, buttons and other controls inside a main panel. Each
 * control is linked, by name, into a circular before/after chain and given shared key, focus and
 * text handlers. When focus lands on a control, the field that just lost focus (cePrev) is
 * validated, and focus either returns to it or moves on through deferred BeginInvoke calls. Key
 * presses and whole scans are parsed for direct codes framed by the start and end characters,
 * which jump to a field or raise the Post, Save, Reset, Close, Last or Auto events. Stock, serial
 * and lot entries are checked against shared global lookups that then enable or fill the dependent
 * fields and the quantity. PanelMain must exist before controls are created, SetupForm lays them
 * out once all are added, and Dispose unhooks the handlers and releases the panels.
 */
#region Imported Types

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Font = System.Drawing.Font;
using FontStyle = System.Drawing.FontStyle;
using Timer = System.Windows.Forms.Timer;

#endregion

namespace SelbeNo
{
    public class ControlChain
    {
        #region Public Variables

        /// <summary>
        /// When false, CheckBinsByWhse returns before touching the bin box, so a warehouse entry
        /// never enables or disables the bin field.
        /// </summary>
        public bool ConnectWhseToBin = true;
        
        /// <summary>
        /// Reloaded for the form's program by DoCheckSettings and by every SetupForm call;
        /// CheckAutoQuantity reads its DefaultQty to choose a default quantity.
        /// </summary>
        internal gclsInfo.CommonParameters CommonParameters;
        /// <summary>
        /// Chain entries keyed by control name; Find, Before and After resolve neighbours through
        /// it, and Dictionary.Add makes a duplicate or null name throw when a control is
        /// registered.
        /// </summary>
        internal Dictionary<string, ChainEntry> EntryFields;

        #region ComboBox Stock Code String

        /// <summary>
        /// Cleared at the start of every SetStockInfo call; it holds the raw scanned text only when
        /// Codes.Lookup matched it and the box text was replaced by the resolved stock code.
        /// </summary>
        private string _LastScanCode = string.Empty;

        public string LastScanCode
        {
            get { return _LastScanCode; }
        }

        #endregion

        #region Phrase Variables

        // post string
        public string PostButtonText = GlobalInfo.Translation.Translate(R.gcPost);
        // exit string
        public string ExitButtonText = GlobalInfo.Translation.Translate(R.gcExit);
        /// <summary>
        /// Gates both the 'B' key-press direct code and the "B" segment in ProcessInput; when false
        /// a bin code no longer jumps to the bin box.
        /// </summary>
        public bool DirectBinCode = true;

        #endregion

        #endregion

        #region Private Variables

        /// <summary>
        /// The current entry. Add sets it to the newest control, and Find updates it on focus, key
        /// press, text clearing and SetFocus; Text, Name, IsTextBox and After() all read it, so
        /// they need at least one registered control.
        /// </summary>
        private ChainEntry Entry;
        /// <summary>
        /// Tab-order counter; Clear sets it to -1 so the first control passed to Add gets index 0.
        /// </summary>
        private int iPtr;
        /// <summary>
        /// Static, so every instance shares the framing characters; each Clear overwrites them from
        /// the scan settings, and the static SplitDirect uses them as well.
        /// </summary>
        public static char cStart = '<';
        public static char cEnd = '>';
        /// <summary>
        /// ceFirst and ceLast are the two ends that Add joins into a ring; cePrev is the text box
        /// that last lost focus, and it is validated when the next control gains focus.
        /// </summary>
        private ChainEntry ceLast, ceFirst, cePrev;
        private FormBase parent;
        /// <summary>
        /// Default size of panels from CreatePanel; the constructor scales it by the display
        /// factor.
        /// </summary>
        private Size PanelSize;
        /// <summary>
        /// Scaled height of one text row (20 units); SizeH gives every created control this height.
        /// </summary>
        private int txtHeight;
        /// <summary>
        /// Panels stacked by DistributePanels and widened by SetPanels; the Add helpers insert a
        /// panel only once.
        /// </summary>
        private List<Control> Panels;

        /// <summary>
        /// Captured by AddTB or AddRevRel so that SetupForm can enable or disable these optional
        /// rows from the global settings.
        /// </summary>
        private Panel PanelMain, PanelLot, PanelSerial, PanelRef, PanelNote, PanelRev, PanelRel;
        /// <summary>
        /// Caption boxes that SetupForm aligns at the left border; the widest one decides where
        /// every text-box entry starts.
        /// </summary>
        private List<TextBox> Labels;
        private Label lblStockInfo, lblNotice;
        /// <summary>
        /// The tb fields below are captured by AddTB according to field type. Direct codes and
        /// ProcessInput route input to them, and a null field means the code either does nothing or
        /// is passed to the DirectCode event.
        /// </summary>
        private TextBox tbPO;
        private TextBox tbLocation;
        private TextBox tbSO;
        private TextBox tbJob;
        private myControls.myTextbox tbOperation;
        private TextBox tbWhse;
        private TextBox tbStock;
        private myControls.StockTextBox tbStockCode;
        private myControls.QuantityTextBox tbQty;
        private TextBox tbBin;
        private TextBox tbLot;
        private myControls.myTextbox tbSerial;
        private TextBox tbRef;
        private TextBox tbInspectionRef;
        private TextBox tbNote;
        private TextBox tbLine;
        private myControls.myTextbox tbRev;
        private myControls.myTextbox tbRel;
        private myControls.myTextbox tbParentPlate;
        private myControls.myTextbox tbPlate1, tbPlate2;
        private Control ctlAfterSerialLookup = null;

        /// <summary>
        /// Every button that DisableButtons and EnableButtons switch together, including extra
        /// buttons from AddButton.
        /// </summary>
        private List<Button> Buttons;
        /// <summary>
        /// While false, the Reset, Close, Last and Save direct codes are ignored, and ProcessInput
        /// skips its deferred button events.
        /// </summary>
        private bool bButtonsActive;
        /// <summary>
        /// Cleared by DisableButtons and set again when the button named btnPost is re-enabled; the
        /// 'P' key-press code is honoured only while this is true.
        /// </summary>
        public bool PostActive;

        public Panel PanelBtns;

        /// <summary>
        /// Read once from settings in the constructor; HandleValidating uses them to move a bin,
        /// stock, warehouse or plate value scanned into the wrong field.
        /// </summary>
        private bool CheckForStocks, CheckForWhses, CheckForBins, CheckForLPinStockCode;
        private Button btnClose, btnReset, btnSave;
        private Button btnPost;
        private PictureBox btnLast;
        /// <summary>
        /// Options for CheckSerial and CheckLot; Clear resets them to: zero quantity rejected,
        /// warehouse and bin filled, lot not filled, quantity filled.
        /// </summary>
        private bool bCheckSerialZeroOK, bCheckSerialSetWhse, bCheckSerialSetBin, bCheckSerialSetLot, bCheckSerialSetQty, bCheckSerialIgnoreFirstScan;
        /// <summary>
        /// With CheckStockCode false, SetStockInfo accepts any text without a lookup. With
        /// DisplayStockError false, a failed lookup raises no error, and the default validation
        /// branch does not block it.
        /// </summary>
        public bool CheckStockCode, BinSetsStock, DisplayStockError;
        private bool bValidation;
        private bool bCheckSerial, bSerialsOptional, bSerialOnHand;
        public bool AutoPost;
        /// <summary>
        /// Set by CheckAutoQuantity when it filled the quantity; Handle_Focus uses it once to skip
        /// past tbQty. QtyAutoSet is the public copy.
        /// </summary>
        private bool bQtyAutoSet;
        public bool QtyAutoSet;
        public bool AutoQuantity, AutoQuantityNegative;
        /// <summary>
        /// One-shot: the next FirstFocus call keeps the current target instead of searching, then
        /// clears the flag.
        /// </summary>
        public bool SkipNextFirstFocus = false;
        public bool MoveAfterDirectScan = false;
        /// <summary>
        /// Shared ref target for the PO, SO, Job, Operation, plate and Validate events;
        /// HandleValidating resets it before they run.
        /// </summary>
        private bool bCancel = false;
        /// <summary>
        /// Pending focus target, consumed and cleared by SetFocus.
        /// </summary>
        private Control ctrlToFocus;
        /// <summary>
        /// Re-entrancy guard for Handle_Focus; while it is set, a nested focus event only records
        /// its control as the target.
        /// </summary>
        private bool bInFocus = false;
        /// <summary>
        /// First characters of the ScanPartial and ScanAppend settings; zero switches the matching
        /// key handling off.
        /// </summary>
        private char cPartial, cAppend;
        /// <summary>
        /// Typed into an empty field, these act as a complete S or Q direct code without any start
        /// or end character.
        /// </summary>
        public char cScanStk, cScanQty;
        private string _DefaultReference, _DefaultNote;
        public bool IncludeSaveButton;

        #region Keyboard Valid Only Controls

        /// <summary>
        /// Flags that let a form switch off scan prefixes, all keyboard input, or the E, P and V
        /// direct codes.
        /// </summary>
        public bool IgnoreScanPrefix, IgnoreKeyboard, IgnoreCodeE, IgnoreCodeP, IgnoreCodeV, CheckCodesAgainstItems;
        /// <summary>
        /// Set by DrainKeyboard; Handle_KeyPress swallows keys while they keep arriving within 50
        /// ms of the previous one.
        /// </summary>
        private bool bDrainKeyboard;
        private DateTime dtKeyboardDrain;
        public ToolStripStatusLabel StatusLabel;

        #endregion

        private bool bEntryDisabled;
        /// <summary>
        /// Only the boxes that DisableEntry switched off, so that EnableEntry leaves boxes disabled
        /// for other reasons alone.
        /// </summary>
        private List<TextBox> DisabledEntries;
        /// <summary>
        /// The first non-empty Notice does the one-time resize of the button bar; later notices
        /// only change the text.
        /// </summary>
        private bool noticeUsed;

        /// <summary>
        /// State of the key-press direct-code parser: bStart after a start character, bSet once the
        /// code character is captured, sChar the code, bIgnoreCR to swallow the CR or Tab that ends
        /// a code, bCollect to route keys to CollectCode.
        /// </summary>
        private bool static_bStart, static_bSet, static_bIgnoreCR, static_bCollect;
        private char static_sChar;
        /// <summary>
        /// Set while Dispose disposes the panels, so the lost-focus events raised then do not try
        /// to find entries that are already cleared.
        /// </summary>
        private bool inDispose;
        /// <summary>
        /// Off-screen target that DisableButtons focuses, so focus is not left on a button it is
        /// about to disable.
        /// </summary>
        private Label dummy = new Label() { Visible = true };

        #endregion

        #region Events

        #region Drain Keyboard

        /// <summary>
        /// Starts a drain window. For example, after the call, keys at 30 ms and 70 ms are
        /// swallowed, because each one is within 50 ms of the last swallowed key and resets the
        /// clock; a key at 130 ms ends draining and is processed normally.
        /// </summary>
        public void DrainKeyboard()
        {
            bDrainKeyboard = true;
            dtKeyboardDrain = DateTime.Now;
        }

        #endregion

        #region Post Button

        public Button PostButton
        {
            get { return btnPost; }
            set { btnPost = value; }
        }

        #endregion
        #region Validation

        /// <summary>
        /// False makes HandleValidating accept every field without any check.
        /// </summary>
        public bool Validation
        {
            set { bValidation = value; }
        }

        #endregion

        #region Serial Events

        public bool CheckSerialZeroOK
        {
            set { bCheckSerialZeroOK = value; }
        }

        public bool CheckSerialSetWhse
        {
            set { bCheckSerialSetWhse = value; }
        }

        public bool CheckSerialSetBin
        {
            set { bCheckSerialSetBin = value; }
        }

        public bool CheckSerialSetLot
        {
            set { bCheckSerialSetLot = value; }
        }

        public bool CheckSerialSetQty
        {
            set { bCheckSerialSetQty = value; }
        }

        public bool CheckSerialIgnoreFirstScan
        {
            set { bCheckSerialIgnoreFirstScan = value; }
        }

        /// <summary>
        /// False makes ValidateSerial stop after padding a numeric serial, with no lookup.
        /// </summary>
        public bool CheckSerialOverride
        {
            set { bCheckSerial = value; }
        }

        /// <summary>
        /// When set, SetSerialLotECC keeps the serial box enabled even for a stock item without
        /// serials.
        /// </summary>
        public bool SerialsOptional
        {
            set { bSerialsOptional = value; }
        }

        /// <summary>
        /// Passed to the serial lookup; it also chooses "on hand" or "available" in the no-quantity
        /// messages for both serials and lots.
        /// </summary>
        public bool SerialsUseOnHand
        {
            set { bSerialOnHand = value; }
        }
        #endregion

        #region Public Information

        /// <summary>
        /// These pass-throughs read the current entry and need at least one registered control.
        /// </summary>
        public bool IsTextBox
        {
            get
            {
                return Entry.IsTextBox;
            }
        }

        public bool IsStockCode
        {
            get
            {
                return Entry.IsStockCode;
            }
        }

        public bool IsSerial
        {
            get
            {
                return Entry.IsSerial;
            }
        }

        public string Text
        {
            get
            {
                return Entry.This.Text;
            }
            set
            {
                Entry.This.Text = value;
            }
        }

        public string Name
        {
            get
            {
                return Entry.This.Name;
            }
        }

        /// <summary>
        /// Shows a one-line message above the buttons. Setting it before AddButtons has no effect,
        /// because the setter needs PanelBtns.
        /// </summary>
        public string Notice
        {
            get
            {
                return lblNotice.Text;
            }
            set
            {
                if (PanelBtns != null)
                {
                    // Clearing hides the label but leaves the button bar at its enlarged height.
                    if (string.IsNullOrEmpty(value))
                    {
                        lblNotice.Text = null;
                        lblNotice.Visible = false;
                        lblNotice.Enabled = false;
                    }
                    else
                    {
                        // On first use, the label is sized to one 15-unit line across the bar, the
                        // bar grows by that plus a 6-unit gap, and the other controls move below
                        // it. At display factor 1 the bar grows by 21 and the buttons' Top becomes
                        // 21.
                        if (!noticeUsed)
                        {
                            lblNotice.Height = (int)(15 * GlobalInfo.gblDisplayFactor.Height);
                            lblNotice.Width = lblNotice.Parent.ClientSize.Width;
                            lblNotice.Font = btnClose.Font;
                            lblNotice.TextAlign = ContentAlignment.MiddleLeft;

                            // The bar only grows when the label has no text yet, so the
                            // enlargement cannot be applied twice.
                            if (string.IsNullOrEmpty(lblNotice.Text))
                                PanelBtns.Height = PanelBtns.Height + lblNotice.Height + (int)(6 * GlobalInfo.gblDisplayFactor.Height);

                            try
                            {
                                foreach (Control c in PanelBtns.Controls)
                                {
                                    if (c != lblNotice)
                                        c.Top = lblNotice.Height + (int)(6 * GlobalInfo.gblDisplayFactor.Height);
                                }
                            }
                            catch { }

                            lblNotice.Text = value;
                            lblNotice.Visible = true;
                            lblNotice.Enabled = true;

                            // Rerun with the global program so PanelMain shrinks to match the
                            // taller button bar.
                            SetupForm(GlobalInfo.gblProgram);

                            noticeUsed = true;
                        }
                        else
                        {
                            lblNotice.Text = value;
                            lblNotice.Visible = true;
                            lblNotice.Enabled = true;
                        }
                    }
                }
            }
        }

        public ChainEntry Current
        {
            get
            {
                return Entry;
            }
        }

        public Control First
        {
            get
            {
                return ceFirst.This;
            }
        }

        public int PanelCount
        {
            get
            {
                return Panels.Count;
            }
        }

        public List<Control> PanelList
        {
            get
            {
                return Panels;
            }
        }

        public Control AfterSerialLookup
        {
            set { ctlAfterSerialLookup = value; }
        }

        #endregion

        #region Focus Section

        public Control ToFocus
        {
            get
            {
                return ctrlToFocus;
            }

            set
            {
                ctrlToFocus = value;
            }
        }

        public void FirstFocus()
        {
            FirstFocus(false);
        }

        /// <summary>
        /// Sets ctrlToFocus to the first enabled text box in EntryFields order, or with SkipFilled
        /// to the first empty one, and returns true only when it finds one. It only chooses the
        /// target, so SetFocus or ForceFocus must follow to move focus.
        /// </summary>
        public bool FirstFocus(bool SkipFilled)
        {
            bool tReturn = false;
            if (!SkipNextFirstFocus)
            {
                foreach (ChainEntry tc in EntryFields.Values)
                {
                    if (tc.ControlType == eControlType.TextBox && tc.This.Enabled == true)
                    {
                        if (SkipFilled == false || string.IsNullOrEmpty(tc.This.Text))
                        {
                            ctrlToFocus = tc.This;
                            tReturn = true;
                            break;
                        }
                    }
                }
            }
            // With no text box chosen and no earlier target pending, the Post button becomes the
            // target.
            if (ctrlToFocus == null && btnPost != null)
            {
                ctrlToFocus = btnPost;
            }
            SkipNextFirstFocus = false;
            return tReturn;
        }

        public void Focus()
        {
            gmdlUtility.WriteDebug("ControlChain.Focus", new string[] { "Force Focus" });
            Entry.This.Focus();
        }

        /// <summary>
        /// Walks backward past disabled controls by looking up each neighbour's own entry. It needs
        /// at least one enabled control in the ring, or the walk never reaches one.
        /// </summary>
        public Control Before
        {
            get
            {
                if (Entry.Before.Enabled == true)
                {
                    return Entry.Before;
                }
                else
                {
                    ChainEntry cTemp = Entry;
                    while (cTemp.Before.Enabled == false)
                    {
                        cTemp = EntryFields[cTemp.Before.Name];
                    }
                    return cTemp.Before;
                }
            }
        }
        /// <summary>
        /// Get the Next Control that is enabled.
        /// </summary>
        public Control After()
        {
            return After(Entry);
        }

        /// <summary>
        /// Get the Next Control that is enabled from the ChainEntry.
        /// </summary>
        public Control After(ChainEntry ce)
        {
            ChainEntry cTemp = ce;
            while (cTemp.After.Enabled == false)
            {
                cTemp = EntryFields[cTemp.After.Name];
            }
            return cTemp.After;
        }

        /// <summary>
        /// Get the Next Control that is enabled from the Control.
        /// </summary>
        public Control After(TextBox tb)
        {
            // Find returns null for an unregistered box, and After then fails on the null entry.
            ChainEntry ce = Find(tb);
            return After(ce);
        }
        #endregion
        #endregion

        #region Controls

        #region Get Entry

        /// <summary>
        /// Looks up named controls by name; unnamed controls are matched by reference instead. A
        /// named control that was never added returns null.
        /// </summary>
        public ChainEntry Find(Control c)
        {
            if (string.IsNullOrEmpty(c.Name))
            {
                foreach (ChainEntry ce in EntryFields.Values)
                {
                    if (ce.This == c)
                        return ce;
                }

                return null;
            }
            else
            {
                if (EntryFields.ContainsKey(c.Name))
                    return EntryFields[c.Name];
                else
                    return null;
            }
        }

        public ChainEntry Find(object o)
        {
            // The cast throws InvalidCastException for an object that is not a Control.
            Control c = (Control)o;
            return Find(c);
        }

        #endregion
        #region The Managed Panel

        public Panel CreatePanel(string PanelName)
        {
            return CreatePanel(PanelName, null, null);
        }

        public Panel CreatePanel(string PanelName, TextBox PanelLabel)
        {
            return CreatePanel(PanelName, PanelLabel, null);
        }

        /// <summary>
        /// Adds the panel to PanelMain at once, so PanelMain must already exist. It leaves layout
        /// suspended for the caller to resume, and it does not add the panel to Panels; the AddTB
        /// or AddBTN call that registers the field does that.
        /// </summary>
        public Panel CreatePanel(string PanelName, TextBox PanelLabel, myControls.StockTextBox PanelTextBox)
        {
            Panel pPanel = new Panel();
            pPanel.SuspendLayout();
            PanelMain.Controls.Add(pPanel);
            if (PanelLabel != null)
                pPanel.Controls.Add(PanelLabel);
            if (PanelTextBox != null)
                pPanel.Controls.Add(PanelTextBox);
            pPanel.Name = "Panel" + PanelName;
            pPanel.Location = new Point(0, 0);
            pPanel.Size = PanelSize;
            pPanel.BackColor = PanelMain.BackColor;
            return pPanel;
        }
        #endregion
        #region My TextBox
        
        public myControls.myTextbox CreateTB(eFieldType FieldType)
        {
            return CreateTB(FieldType, string.Empty, string.Empty, 0);
        }

        public myControls.myTextbox CreateTB(eFieldType FieldType, string Name)
        {
            return CreateTB(FieldType, Name, string.Empty, 0);
        }

        public myControls.myTextbox CreateTB(eFieldType FieldType, string Name, string Message)
        {
            return CreateTB(FieldType, Name, Message, 0);
        }

        /// <summary>
        /// myTextbox builds its own panel and caption; the panel is placed in PanelMain before
        /// AddTB, because Add reads the control's Parent.
        /// </summary>
        public myControls.myTextbox CreateTB(eFieldType FieldType, string Name, string Message, int Width)
        {
            myControls.myTextbox myTB = new myControls.myTextbox(FieldType, Name, Message, Width);
            PanelMain.Controls.Add(myTB.Panel);
            AddTB(myTB, FieldType, myTB.Panel, myTB.Label);
            return myTB;
        }

        /// <summary>
        /// Unlike CreateTB, this does not place the panel in PanelMain, so the caller has to put it
        /// somewhere on the form.
        /// </summary>
        public myControls.myTextbox CreateCustomerTB()
        {
            myControls.myTextbox myTB = new myControls.myTextbox(eFieldType.Customer, string.Empty, string.Empty, 0);
            AddTB(myTB, eFieldType.Customer, myTB.Panel, myTB.Label);
            return myTB;
        }
        #endregion
        #region Quantity

        public myControls.QuantityTextBox CreateQty()
        {
            return CreateQty(true, string.Empty, true);
        }

        public myControls.QuantityTextBox CreateQty(bool WithMultiplier)
        {
            return CreateQty(WithMultiplier, string.Empty, true);
        }

        public myControls.QuantityTextBox CreateQty(bool WithMultiplier, string Name)
        {
            return CreateQty(WithMultiplier, Name, true);
        }

        /// <summary>
        /// With MainQuantity false the box is registered as Other, so tbQty is not captured and the
        /// Q codes and auto-quantity do not use it. The multiplier is created after registration.
        /// </summary>
        public myControls.QuantityTextBox CreateQty(bool WithMultiplier, string Name, bool MainQuantity)
        {
            myControls.QuantityTextBox myTB = null;
            if (Name.Length > 0)
            {
                myTB = new myControls.QuantityTextBox(Name);
            }
            else
            {
                myTB = new myControls.QuantityTextBox();
            }
            PanelMain.Controls.Add(myTB.Panel);
            if (MainQuantity)
            {
                AddTB(myTB, eFieldType.Quantity, myTB.Panel, myTB.Label);
            }
            else
            {
                AddTB(myTB, eFieldType.Other, myTB.Panel, myTB.Label);
            }
            if (WithMultiplier)
            {
                myTB.CreateMult();
            }
            return myTB;
        }
        #endregion
        #region Stock Codes

        public myControls.StockTextBox CreateSTB()
        {
            return CreateSTB(string.Empty, string.Empty, 0);
        }

        public myControls.StockTextBox CreateSTB(string Name)
        {
            return CreateSTB(Name, string.Empty, 0);
        }

        public myControls.StockTextBox CreateSTB(string Name, string Message)
        {
            return CreateSTB(Name, Message, 0);
        }

        /// <summary>
        /// FieldInfo.Setup runs first because the panel name, SetupLabel and SetupTextBox all read
        /// the values it prepared for this stock field.
        /// </summary>
        public myControls.StockTextBox CreateSTB(string Name, string Message, int Width)
        {
            TextBox fLabel = new TextBox();
            myControls.StockTextBox txtBox = new myControls.StockTextBox();

            FieldInfo.Setup(eFieldType.StockCode, Name, Message, Width);
            //
            // pnlStockCode
            //
            Panel pnlStockCode = CreatePanel(FieldInfo.Name, fLabel, txtBox);
            FieldInfo.SetupLabel(ref fLabel);
            FieldInfo.SetupTextBox(ref txtBox);
            //
            pnlStockCode.ResumeLayout();
            // Registering as StockCode makes the first such box tbStock and tbStockCode and gives
            // every stock box the stock lookup.
            AddTB(txtBox, eFieldType.StockCode, pnlStockCode, fLabel);
            return txtBox;
        }

        public myControls.StockTextBox CreateStockCode()
        {
            return CreateStockCode(string.Empty, string.Empty, true);
        }

        public myControls.StockTextBox CreateStockCode(string Name)
        {
            return CreateStockCode(Name, string.Empty, true);
        }

        public myControls.StockTextBox CreateStockCode(string Name, string Message)
        {
            return CreateStockCode(Name, Message, true);
        }

        /// <summary>
        /// Adds a description label under the box unless the stock lookup's ShowDesc setting is
        /// "None" or the caller passes ShowDescription false.
        /// </summary>
        public myControls.StockTextBox CreateStockCode(string Name, string Message, bool ShowDescription)
        {
            myControls.StockTextBox txtBox = CreateSTB(Name, Message);

            if (GlobalInfo.StockLookup.ShowDesc != "None" && ShowDescription)
            {
                // AddDescriptionBox attaches to ceLast, which is the box CreateSTB has just
                // registered.
                txtBox.Description = AddDescriptionBox(txtBox, "StockInfo");
            }
            return txtBox;
        }

        #endregion
        #region Revision / Release

        /// <summary>
        /// Both boxes are registered as Other, so AddTB captures nothing; the references and parent
        /// panels are kept here so that SetupForm and SetSerialLotECC can enable them by ECC mode.
        /// </summary>
        public void AddRevRel(ref myControls.myTextbox Rev, ref myControls.myTextbox Rel)
        {
            Rev = CreateTB(eFieldType.Other, "Revision", "Revision");
            tbRev = Rev;
            PanelRev = (Panel)Rev.Parent;

            Rel = CreateTB(eFieldType.Other, "Release", "Release");
            tbRel = Rel;
            PanelRel = (Panel)Rel.Parent;
        }
        #endregion
        #region Description Box
        /// <summary>
        /// Puts an info label directly under the field and grows the panel to fit. With a field
        /// height of 20 and a description multiplier of 1.5, the label sits at Top 20 with height
        /// 30, and the panel becomes 50 tall. It must follow the field's registration, because it
        /// becomes ceLast's InfoBox.
        /// </summary>
        public Label AddDescriptionBox(TextBox Field, string Name)
        {
            Panel pnlField = (Panel)Field.Parent;
            Label lblDescription = new Label();
            ceLast.InfoBox = lblDescription;
            //
            // lblDescription
            //
            lblDescription.BackColor = GlobalInfo.gblInfoColor;
            lblDescription.Location = new Point((int)(10 * GlobalInfo.gblDisplayFactor.Width + GlobalInfo.WidthBorder), Field.Height);
            lblDescription.Name = "lbl" + Name;
            lblDescription.Size = SizeH(200);
            lblDescription.Height = (int)(Field.Height * GlobalInfo.gblDisplayDescMult);
            lblDescription.TextAlign = ContentAlignment.MiddleCenter;
            lblDescription.Visible = true;
            lblDescription.Enabled = true;
            lblDescription.Font = Field.Font;

            pnlField.Height = lblDescription.Top + lblDescription.Height;
            pnlField.Controls.Add(lblDescription);

            return lblDescription;
        }
        #endregion
        #region Buttons

        public Panel AddButtons()
        {
            return AddButtons(false, true, true, true);
        }

        public Panel AddButtons(bool IncludeSave)
        {
            return AddButtons(IncludeSave, true, true, true);
        }

        public Panel AddButtons(bool IncludeSave, bool IncludePost)
        {
            return AddButtons(IncludeSave, IncludePost, true, true);
        }

        public Panel AddButtons(bool IncludeSave, bool IncludePost, bool IncludeReset)
        {
            return AddButtons(IncludeSave, IncludePost, IncludeReset, true);
        }

        /// <summary>
        /// Builds the Post, Save, Reset and Close bar. Each button is 45 units wide with Save or 60
        /// without. They are registered into the chain after the fields, so moving on from the last
        /// field reaches Post.
        /// </summary>
        public Panel AddButtons(bool IncludeSave, bool IncludePost, bool IncludeReset, bool IncludeClose)
        {
            PanelBtns = new Panel();
            PanelBtns.SuspendLayout();
            //
            // PanelBtns
            //
            PanelBtns.Location = Point(5, 240);
            PanelBtns.Name = "PanelBtns";
            PanelBtns.Size = Size(200, 20);

            lblNotice = new Label();
            btnClose = new Button();
            btnReset = new Button();
            btnPost = new Button();
            btnSave = new Button();

            int cWidth;
            if (IncludeSave)
                cWidth = 45;
            else
                cWidth = 60;

            // Excluded buttons are still created, only disabled, so After() skips them and
            // HDistribute still arranges all four.
            btnReset.Enabled = IncludeReset;
            btnPost.Enabled = IncludePost;
            btnClose.Enabled = IncludeClose;
            btnSave.Enabled = IncludeSave;
            lblNotice.Enabled = false;

            //
            // lblNotice
            //
            lblNotice.Location = new Point(0, 4);
            lblNotice.Visible = false;
            lblNotice.BackColor = GlobalInfo.gblInfoColor;
            lblNotice.TextAlign = ContentAlignment.TopCenter;
            //
            // btnPost
            //
            btnPost.Location = new Point(0, 0);
            btnPost.Name = "btnPost";
            btnPost.Size = SizeH(cWidth);
            btnPost.TabIndex = 0;
            btnPost.Text = PostButtonText;
            //
            // btnSave
            //
            btnSave.Location = new Point(0, 0);
            btnSave.Name = "btnSave";
            btnSave.Size = SizeH(cWidth);
            btnSave.TabIndex = 1;
            btnSave.Text = GlobalInfo.Translation.Translate(R.gcSave);
            //
            // btnReset
            //
            btnReset.Location = new Point(0, 0);
            btnReset.Name = "btnReset";
            btnReset.Size = SizeH(cWidth);
            btnReset.TabIndex = 1;
            btnReset.Text = GlobalInfo.Translation.Translate(R.gcReset);
            //
            // btnClose
            //
            btnClose.Location = new Point(0, 0);
            btnClose.Name = "btnClose";
            btnClose.Size = SizeH(cWidth);
            btnClose.TabIndex = 2;
            btnClose.Text = ExitButtonText;
            // Only when the display multiplier is not 1 do the buttons get the shared scaled font.
            if (GlobalInfo.gblDisplayMultiplier != 1)
            {
                btnPost.Font = SizedFont(btnPost);
                btnSave.Font = btnPost.Font;
                btnReset.Font = btnPost.Font;
                btnClose.Font = btnPost.Font;
            }
            //
            Buttons.Add(btnPost);
            Buttons.Add(btnSave);
            Buttons.Add(btnReset);
            Buttons.Add(btnClose);
            btnPost.BackColor = System.Drawing.SystemColors.ButtonFace;
            btnPost.UseVisualStyleBackColor = false;
            btnReset.BackColor = System.Drawing.SystemColors.ButtonFace;
            btnReset.UseVisualStyleBackColor = false;
            btnClose.BackColor = System.Drawing.SystemColors.ButtonFace;
            btnClose.UseVisualStyleBackColor = false;
            btnSave.BackColor = System.Drawing.SystemColors.ButtonFace;
            btnSave.UseVisualStyleBackColor = false;
            btnPost.Click += new EventHandler(btnPost_Click);
            btnReset.Click += new EventHandler(btnReset_Click);
            btnClose.Click += new EventHandler(btnClose_Click);
            btnSave.Click += new EventHandler(btnSave_Click);

            PanelBtns.Controls.Add(lblNotice);
            PanelBtns.Controls.Add(btnPost);
            PanelBtns.Controls.Add(btnSave);
            PanelBtns.Controls.Add(btnReset);
            PanelBtns.Controls.Add(btnClose);

            Window.HDistribute(btnPost, btnSave, btnReset, btnClose);
            PanelBtns.ResumeLayout();
            AddBTN(btnPost);
            AddBTN(btnSave);
            AddBTN(btnReset);
            AddBTN(btnClose);

            // Marks the bar active, so the button direct codes are honoured from now on.
            bButtonsActive = true;
            PostActive = true;
            return PanelBtns;
        }

        /// <summary>
        /// Raises Post only when asked; Handle_Focus passes AutoPost, so focus landing on Post
        /// posts only when auto-post is on.
        /// </summary>
        private void PerformPost(bool bPost)
        {
            if (bPost)
            {
                Post();
            }
        }

        private void btnPost_Click(object sender, EventArgs e)
        {
            PerformPost(true);
        }

        /// <summary>
        /// The Save, Reset and Close buttons raise their events only when a handler is attached.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (Save != null)
            {
                Save();
            }
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            if (Reset != null)
            {
                Reset();
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            if (Close != null)
            {
                Close();
            }
        }

        public Button AddButton(Control Panel, string Text, EventHandler EventToCall)
        {
            return AddButton(Panel, Text, EventToCall, false);
        }

        public Button AddButton(Control Panel, string Text, EventHandler EventToCall, bool Resize)
        {
            return AddButton((Panel)Panel, Text, EventToCall, Resize);
        }

        public Button AddButton(Panel Panel, string Text, EventHandler EventToCall)
        {
            return AddButton(Panel, Text, EventToCall, false);
        }

        /// <summary>
        /// Adds an extra button at scaled (175, 0) that is outside the chain (TabStop off) but in
        /// Buttons, so it is disabled and enabled with the others. With Resize, any control on the
        /// same row that reaches past the button is cut back. For example, a box at Left 80 with
        /// Right 230 gets width 175 minus 80 minus the border.
        /// </summary>
        public Button AddButton(Panel Panel, string Text, EventHandler EventToCall, bool Resize)
        {
            Button Button = new Button();
            //
            // Button
            //
            Button.BackColor = System.Drawing.SystemColors.ButtonFace;
            Button.UseVisualStyleBackColor = false;
            Button.Location = Point(175, 0);
            Button.Name = "btn" + Text;
            Button.Size = SizeH(35);
            Button.TabStop = false;
            Button.Text = GlobalInfo.Translation.Translate(Text);
            Button.Font = SizedFont(Button);
            Button.Visible = true;
            Button.Click += EventToCall;
            if (Resize)
            {
                try
                {
                    foreach (Control c in Panel.Controls)
                    {
                        if (c.Top == Button.Top && c.Right > Button.Left)
                        {
                            c.Width = Button.Left - c.Left - GlobalInfo.HeightBorder;
                        }
                    }
                }
                catch { }
            }
            Panel.Controls.Add(Button);
            Buttons.Add(Button);
            return Button;
        }

        #region Last Button

        /// <summary>
        /// Shows an embedded image resource as a clickable button. With Resize, each control whose
        /// name starts with "tb" is narrowed, and the square image is set to its height and placed
        /// at its right edge. A control so named that is not a myTextbox raises a cast exception
        /// that the catch swallows, ending the loop.
        /// </summary>
        public PictureBox AddLastImageButton(Panel Panel, string Text, EventHandler EventToCall, bool Resize)
        {
            PictureBox ImageButton = new PictureBox();
            //
            // Button
            //
            ImageButton.Location = Point(175, 0);
            ImageButton.Name = "btn" + Text;
            ImageButton.Size = SizeH(35);
            ImageButton.SizeMode = PictureBoxSizeMode.StretchImage;
            ImageButton.TabStop = false;
            ImageButton.Image = new Bitmap(GlobalInfo.myAssembly.GetManifestResourceStream(Window.GetCurrentNamespace() + ".Images.Last.png"));
            ImageButton.Visible = true;
            ImageButton.Click += EventToCall;
            if (Resize)
            {
                try
                {
                    foreach (Control c in Panel.Controls)
                    {
                        if (c.Name.StartsWith("tb"))
                        {
                            myControls.myTextbox tb = (myControls.myTextbox)c;
                            ImageButton.Size = new Size(tb.Height, tb.Height);
                            tb.Width = tb.Width - ImageButton.Width;
                            ImageButton.Left = tb.Right;
                        }
                    }
                }
                catch { }
            }
            Panel.Controls.Add(ImageButton);
            return ImageButton;
        }

        public void AddLastButton(Control Panel)
        {
            AddLastButton((Panel)Panel);
        }

        /// <summary>
        /// The Last button starts hidden; LastVisible shows it.
        /// </summary>
        public void AddLastButton(Panel Panel)
        {
            btnLast = AddLastImageButton(Panel, "Last", new EventHandler(btnLast_Click), true);
            btnLast.Visible = false;
        }

        private void btnLast_Click(object sender, EventArgs e)
        {
            if (Last != null)
            {
                Last();
            }
        }
        #endregion
        #region Enable / Disable

        /// <summary>
        /// Disables every enabled text-box entry and remembers exactly those, so EnableEntry
        /// restores only what this call changed.
        /// </summary>
        public void DisableEntry()
        {
            if (EntryFields.Count == 0)
                return;
            DisabledEntries = new List<TextBox>();
            foreach (ChainEntry ce in EntryFields.Values)
            {
                if (ce.This.Enabled == true && ce.This is TextBox)
                {
                    ce.This.Enabled = false;
                    DisabledEntries.Add((TextBox)ce.This);
                }
            }
            bEntryDisabled = true;
        }

        /// <summary>
        /// Does nothing unless DisableEntry ran; afterwards the remembered list is dropped.
        /// </summary>
        public void EnableEntry()
        {
            if (bEntryDisabled == false)
                return;
            if (DisabledEntries.Count == 0)
                return;
            foreach (TextBox tb in DisabledEntries)
            {
                tb.Enabled = true;
            }
            bEntryDisabled = false;
            DisabledEntries.Clear();
            DisabledEntries = null;
        }

        /// <summary>
        /// Focus goes to the hidden label, added to the main form once, before any button is
        /// disabled. Clearing PostActive also stops the 'P' key code.
        /// </summary>
        public void DisableButtons()
        {
            if (Buttons.Count == 0)
                return;
            if (!MainForm.Controls.Contains(dummy))
                MainForm.Controls.Add(dummy);
            dummy.Focus();
            foreach (Button b in Buttons)
            {
                b.Enabled = false;
            }
            bButtonsActive = false;
            PostActive = false;
        }

        /// <summary>
        /// Enables every button in Buttons, including any that AddButtons created disabled because
        /// an Include flag was false.
        /// </summary>
        public void EnableButtons()
        {
            if (Buttons.Count == 0)
                return;
            foreach (Button b in Buttons)
            {
                b.Enabled = true;
                if (b.Name == "btnPost")
                {
                    PostActive = true;
                }
            }
            bButtonsActive = true;
        }

        /// <summary>
        /// True while the one-second timer from DisableValidation is running; Handle_Focus then
        /// skips its deferred refocus.
        /// </summary>
        private bool ValidationRefocusDisabled
        {
            get
            {
                if (enableValidation == null) { return false; }
                return enableValidation.Enabled;
            }
        }

        private Timer enableValidation = null;

        /// <summary>
        /// Starts or restarts a one-shot 1000 ms window; the tick handler stops the timer, which
        /// ends the window. It is called when a direct-code character is captured, so focus jumps
        /// made by the code are not pulled back.
        /// </summary>
        private void DisableValidation()
        {
            if (enableValidation == null)
            {
                enableValidation = new Timer
                {
                    Enabled = false,
                    Interval = 1000
                };
                enableValidation.Tick += (s, e) =>
                {
                    enableValidation.Enabled = false;
                };
            }
            enableValidation.Enabled = true;
        }

        public bool LastVisible
        {
            set
            {
                if (btnLast != null)
                {
                    btnLast.Visible = value;
                }
            }
        }

        #endregion

        public void AddTB(Control c, eFieldType FieldType)
        {
            AddTB(c, FieldType, null, null);
        }

        public void AddTB(Control c, eFieldType FieldType, Panel Panel)
        {
            AddTB(c, FieldType, Panel, null);
        }

        /// <summary>
        /// Registers the control in the chain. When a panel is given, it also stacks the panel and
        /// captures the typed field reference for the field type. The casts assume the matching
        /// control class, for example a myTextbox for warehouse, bin and stock.
        /// </summary>
        public void AddTB(Control c, eFieldType FieldType, Panel Panel, TextBox Label)
        {
            Add(ref c, eControlType.TextBox, FieldType);
            if (Panel != null)
            {
                Panels.Add(Panel);
                switch (FieldType)
                {
                    case eFieldType.Job:
                        tbJob = (TextBox)c;
                        SetNumeric(tbJob, GlobalInfo.Info.JobKey.Key);
                        break;
                    case eFieldType.Operation:
                        tbOperation = (myControls.myTextbox)c;
                        SetNumeric(tbOperation, gclsInfo.eKey.Numeric);
                        break;
                    case eFieldType.PO:
                        tbPO = (TextBox)c;
                        SetNumeric(tbPO, GlobalInfo.Info.POKey.Key);
                        break;
                    case eFieldType.Location:
                        tbLocation = (TextBox)c;
                        break;
                    case eFieldType.SO:
                        tbSO = (TextBox)c;
                        SetNumeric(tbSO, GlobalInfo.Info.SOKey.Key);
                        break;
                    case eFieldType.Warehouse:
                        // Only a box named tbWhse or tbWarehouse becomes the routed warehouse
                        // field, but every warehouse box gets the lookup and the move-next-on-pick
                        // behaviour.
                        if (c.Name == "tbWhse" || c.Name == "tbWarehouse") tbWhse = (TextBox)c;
                        myControls.myTextbox myTbWhs = (myControls.myTextbox)c;
                        myTbWhs.Lookup = new myControls.myTextbox.LookupType(gfrmLookup.eLookupType.Warehouse);
                        myTbWhs.LookupPicked += PickedFocusNext;
                        break;
                    case eFieldType.StockCode:
                        // Only the first stock box becomes tbStock and tbStockCode; later stock
                        // boxes get the lookup only.
                        if (tbStock == null)
                        {
                            tbStock = (TextBox)c;
                            tbStockCode = (myControls.StockTextBox)c;
                        }
                        myControls.myTextbox myTbStk = (myControls.myTextbox)c;
                        SetNumeric(tbStock, GlobalInfo.Info.InvKey.Key);
                        myTbStk.Lookup = new myControls.myTextbox.LookupType(gfrmLookup.eLookupType.StockCode);
                        myTbStk.LookupPicked += PickedFocusNext;
                        break;
                    case eFieldType.Quantity:
                        tbQty = (myControls.QuantityTextBox)c;
                        break;
                    case eFieldType.Bin:
                        // Only tbBin follows the global Bins setting and becomes the routed bin
                        // field.
                        if (c.Name == "tbBin")
                        {
                            Panel.Enabled = GlobalInfo.Info.Bins;
                            tbBin = (TextBox)c;
                        }
                        myControls.myTextbox myTbBin = (myControls.myTextbox)c;
                        // The lookup takes tbWhse as it is now, so the warehouse box has to be
                        // added before the bin box for bin lookups to use it.
                        myTbBin.Lookup = new myControls.myTextbox.LookupType(gfrmLookup.eLookupType.Bin, tbWhse);
                        myTbBin.LookupPicked += PickedFocusNext;
                        break;
                    case eFieldType.Lot:
                        PanelLot = Panel;
                        tbLot = (TextBox)c;
                        SetNumeric(tbLot, GlobalInfo.Info.LotKey.Key);
                        break;
                    case eFieldType.Serial:
                        PanelSerial = Panel;
                        tbSerial = (myControls.myTextbox)c;
                        SetNumeric(tbSerial, GlobalInfo.Info.SerialKey.Key);
                        break;
                    case eFieldType.Notation:
                        PanelNote = Panel;
                        tbNote = (TextBox)c;
                        break;
                    case eFieldType.Reference:
                        PanelRef = Panel;
                        tbRef = (TextBox)c;
                        break;
                    case eFieldType.InspectionRef:
                        PanelRef = Panel;
                        tbInspectionRef = (TextBox)c;
                        SetNumeric(tbInspectionRef, GlobalInfo.Info.InspectionKey.Key);
                        break;
                    case eFieldType.Line:
                        tbLine = (TextBox)c;
                        break;
                    case eFieldType.ParentPlate:
                        tbParentPlate = (myControls.myTextbox)c;
                        break;
                    case eFieldType.Plate:
                        // The first plate field becomes tbPlate1 and any later one tbPlate2; the
                        // '1' code chooses between them.
                        if (tbPlate1 == null)
                        {
                            tbPlate1 = (myControls.myTextbox)c;
                        }
                        else
                        {
                            tbPlate2 = (myControls.myTextbox)c;
                        }
                        break;
                }
            }
            if (Label != null)
            {
                Labels.Add(Label);
            }
        }

        /// <summary>
        /// After a lookup pick, the picking box becomes current and focus moves to the next enabled
        /// control through a deferred SetFocus.
        /// </summary>
        private void PickedFocusNext(object sender, EventArgs e)
        {
            Entry = Find((myControls.myTextbox)sender);
            ctrlToFocus = After();
            ForceFocus();
        }

        public static void SetNumeric(TextBox textBox, gclsInfo.eKey key)
        {
        }

        public void AddBTN(Button c)
        {
            AddBTN(c, false);
        }

        /// <summary>
        /// Registers a button as a chain entry (ClearButton type when Clear is set) and adds it to
        /// Buttons.
        /// </summary>
        public void AddBTN(Button c, bool Clear)
        {
            Control ctlBtn = c;
            Add(ref ctlBtn, eControlType.Button, Clear ? eFieldType.ClearButton : eFieldType.Button);
            Buttons.Add(c);
        }

        public void AddBTN(Control c, Panel Panel)
        {
            AddBTN(c, Panel, false);
        }

        /// <summary>
        /// This overload does not add to Buttons, so DisableButtons and EnableButtons leave the
        /// control alone.
        /// </summary>
        public void AddBTN(Control c, Panel Panel, bool Clear)
        {
            Add(ref c, eControlType.Button, Clear ? eFieldType.ClearButton : eFieldType.Button);
            if (Panel != null)
            {
                if (!Panels.Contains(Panel))
                {
                    Panels.Add(Panel);
                }
            }
        }

        public Button CreateBTN(Panel cbPanel, string Name, string Message)
        {
            return CreateBTN(cbPanel, Name, Message, null);
        }

        /// <summary>
        /// Puts a 60-unit button in the panel, keeps the untranslated message in Tag, and spreads
        /// every control in the panel across its width, so several buttons can share one row. The
        /// click handler is attached after registration.
        /// </summary>
        public Button CreateBTN(Panel cbPanel, string Name, string Message, EventHandler EventToCall)
        {
            Button newButton = new Button();
            cbPanel.Controls.Add(newButton);
            //
            // newButton
            //
            newButton.Location = Point(70, 0);
            newButton.Name = "btn" + Name;
            newButton.Size = SizeH(60);
            newButton.Tag = Message;
            newButton.Text = GlobalInfo.Translation.Translate(Message);
            newButton.Font = SizedFont(newButton);
            newButton.BackColor = System.Drawing.SystemColors.ButtonFace;
            newButton.UseVisualStyleBackColor = false;
            Window.HDistribute(cbPanel.Controls, cbPanel.Width);
            cbPanel.ResumeLayout();
            AddBTN(newButton, cbPanel);
            if (EventToCall != null)
            {
                newButton.Click += EventToCall;
            }
            return newButton;
        }

        public Button CreateBTN(string Name, string Message)
        {
            return CreateBTN(CreatePanel(Name), Name, Message);
        }

        public Button CreateBTN(string Name, string Message, EventHandler EventToCall)
        {
            return CreateBTN(CreatePanel(Name), Name, Message, EventToCall);
        }

        /// <summary>
        /// Places check boxes by how many controls the panel now holds: the first at (10, 0), the
        /// second at (10, 22), which also doubles the panel height. A third or later one keeps the
        /// default origin.
        /// </summary>
        public CheckBox CreateCB(Panel cbPanel, string Name, string Message)
        {
            CheckBox newCheckBox = new CheckBox();
            cbPanel.Controls.Add(newCheckBox);
            //
            // newCheckBox
            //
            Point L = new Point();
            switch (cbPanel.Controls.Count)
            {
                case 1:
                    L = new Point(10, 0);
                    break;
                case 2:
                    L = new Point(10, 22);
                    cbPanel.Height *= 2;
                    break;
            }
            newCheckBox.Location = L;
            newCheckBox.Name = "cb" + Name;
            newCheckBox.Size = SizeH(160);
            newCheckBox.Tag = Message;
            newCheckBox.Text = GlobalInfo.Translation.Translate(Message);
            newCheckBox.Font = SizedFont(newCheckBox);
            cbPanel.ResumeLayout();
            AddCB(ref newCheckBox, cbPanel);
            return newCheckBox;
        }

        public CheckBox CreateCB(string Name, string Message)
        {
            return CreateCB(CreatePanel(Name), Name, Message);
        }

        /// <summary>
        /// Registers the picker as a DateTimePicker entry, so it gets key and focus handling but no
        /// lost-focus validation; the caption goes into Labels for alignment.
        /// </summary>
        public DateTimePicker CreateDTP(Panel cbPanel, string Name, string Message)
        {
            TextBox newLabel = new TextBox();
            DateTimePicker newDTP = new DateTimePicker();
            cbPanel.Controls.Add(newLabel);
            cbPanel.Controls.Add(newDTP);

            FieldInfo.Setup(eFieldType.Other, Name, Message, 100);
            FieldInfo.SetupLabel(ref newLabel);
            //
            // newDTP
            //
            newDTP.Location = new Point(80, 0);
            newDTP.Name = "dtp" + Name;
            newDTP.Size = SizeH(160);
            newDTP.Text = Message;
            cbPanel.ResumeLayout();
            Control cDummy = newDTP;
            AddDTP(ref cDummy, cbPanel);
            Labels.Add(newLabel);
            //
            return newDTP;
        }

        public DateTimePicker CreateDTP(string Name, string Message)
        {
            return CreateDTP(CreatePanel(Name), Name, Message);
        }

        /// <summary>
        /// Lays radio buttons out in a two-by-two grid of scaled positions. The third button starts
        /// the second row and doubles the panel height; a fifth or later one keeps the default
        /// origin.
        /// </summary>
        public RadioButton CreateRB(Panel rbPanel, string Name, string Message)
        {
            RadioButton newRButton = new RadioButton();
            rbPanel.Controls.Add(newRButton);
            //
            //newRButton
            //
            Point L = new Point();
            switch (rbPanel.Controls.Count)
            {
                case 1:
                    L = Point(5, 0);
                    break;
                case 2:
                    L = Point(115, 0);
                    break;
                case 3:
                    L = Point(5, 22);
                    rbPanel.Height *= 2;
                    break;
                case 4:
                    L = Point(115, 22);
                    break;
            }
            newRButton.Location = L;
            newRButton.Name = "rb" + Name;
            newRButton.Size = SizeH(110);
            newRButton.Tag = Message;
            newRButton.Text = GlobalInfo.Translation.Translate(Message);
            newRButton.Font = SizedFont(newRButton);
            rbPanel.ResumeLayout();
            AddRB(ref newRButton, rbPanel);
            return newRButton;
        }

        /// <summary>
        /// Registered through AddDTP, so its chain entry has the DateTimePicker type; DropDownList
        /// limits it to the listed items.
        /// </summary>
        public ComboBox CreateComboBox(Panel cbPanel, string Name, string Message)
        {
            TextBox newLabel = new TextBox();
            ComboBox newComboBox = new ComboBox();
            cbPanel.Controls.Add(newLabel);
            cbPanel.Controls.Add(newComboBox);

            FieldInfo.Setup(eFieldType.Other, Name, Message, 100);
            FieldInfo.SetupLabel(ref newLabel);
            //
            // newComboBox
            //
            newComboBox.Location = Point(80, 0);
            newComboBox.Name = "box" + Name;
            newComboBox.Size = SizeH(160);


            newComboBox.DropDownStyle = ComboBoxStyle.DropDownList;

            cbPanel.ResumeLayout();
            Control cDummy = newComboBox;
            AddDTP(ref cDummy, cbPanel);
            Labels.Add(newLabel);
            //
            return newComboBox;
        }

        public ComboBox CreateComboBox(string Name, string Message)
        {
            return CreateComboBox(CreatePanel(Name), Name, Message);
        }

        /// <summary>
        /// Also registered through AddDTP, as a DateTimePicker-type entry.
        /// </summary>
        public ListBox CreateListBox(Panel cbPanel, string Name, string Message)
        {
            TextBox newLabel = new TextBox();
            ListBox newListBox = new ListBox();
            cbPanel.Controls.Add(newLabel);
            cbPanel.Controls.Add(newListBox);

            FieldInfo.Setup(eFieldType.Other, Name, Message, 100);
            FieldInfo.SetupLabel(ref newLabel);
            //
            // newListBox
            //
            newListBox.Location = Point(80, 0);
            newListBox.Name = "box" + Name;
            newListBox.Size = SizeH(140);
            newListBox.Font = SizedFont(newListBox);
            cbPanel.ResumeLayout();
            Control cDummy = newListBox;
            AddDTP(ref cDummy, cbPanel);
            Labels.Add(newLabel);
            //
            return newListBox;
        }

        public ListBox CreateListBox(string Name, string Message)
        {
            return CreateListBox(CreatePanel(Name), Name, Message);
        }
        #endregion
        #endregion

        #region Additions... Private?

        public void AddDTP(ref Control c)
        {
            AddDTP(ref c, null);
        }

        public void AddDTP(ref Control c, Panel Panel)
        {
            Add(ref c, eControlType.DateTimePicker, eFieldType.Other);
            if (Panel != null)
            {
                if (!Panels.Contains(Panel))
                {
                    Panels.Add(Panel);
                }
            }
        }

        public void AddCB(ref CheckBox c)
        {
            AddCB(ref c, null);
        }

        public void AddCB(ref CheckBox c, Panel Panel)
        {
            Control cDummy = c;
            Add(ref cDummy, eControlType.CheckBox, eFieldType.Other);
            if (Panel != null)
            {
                if (!Panels.Contains(Panel))
                {
                    Panels.Add(Panel);
                }
            }
        }

        public void AddRB(ref RadioButton c)
        {
            AddRB(ref c, null);
        }

        public void AddRB(ref RadioButton c, Panel Panel)
        {
            Control cDummy = c;
            Add(ref cDummy, eControlType.RadioButton, eFieldType.Other);
            if (Panel != null)
            {
                if (!Panels.Contains(Panel))
                {
                    Panels.Add(Panel);
                }
            }
        }

        public void Add(ref Control c)
        {
            Add(ref c, eControlType.Other, eFieldType.Other);
        }

        /// <summary>
        /// Appends c to the ring. Its Before becomes the old last entry, whose After becomes c, and
        /// its After wraps to the first entry, whose Before becomes c. Adding A, then B, then C
        /// gives A→B→C→A and C←A. The name must be unique and non-null because of Dictionary.Add,
        /// and Parent must already be set.
        /// </summary>
        public void Add(ref Control c, eControlType ControlType, eFieldType FieldType)
        {
            Entry = new ChainEntry();
            Entry.ControlType = ControlType;
            Entry.FieldType = FieldType;
            Entry.This = c;
            if (ceLast == null)
            {
                Entry.Before = c;
            }
            else
            {
                Entry.Before = ceLast.This;
                ceLast.After = c;
            }
            ceLast = Entry;
            if (ceFirst == null)
            {
                Entry.After = c;
                ceFirst = Entry;
            }
            else
            {
                Entry.After = ceFirst.This;
                ceFirst.Before = c;
            }
            EntryFields.Add(c.Name, Entry);
            iPtr += 1;
            // When the parent is exactly a Panel, the panel takes the sequence index and the
            // control gets 0, so tabbing follows the panel order.
            if (c.Parent.GetType().Name == "Panel")
            {
                c.Parent.TabIndex = iPtr;
                c.TabIndex = 0;
            }
            else
            {
                c.TabIndex = iPtr;
            }
            c.KeyPress += Handle_KeyPress;
            c.KeyDown += Handle_KeyDown;
            c.GotFocus += Handle_Focus;
            // Only text boxes get lost-focus and text-changed handlers, so only they become cePrev
            // and are validated.
            if (ControlType == eControlType.TextBox)
            {
                c.LostFocus += Handle_LostFocus;
                c.TextChanged += Handle_TextChanged;
            }
        }
        #endregion

        #region Panel Details

        public FormBase MainForm
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        public Panel MainPanel
        {
            get
            {
                return PanelMain;
            }
            set
            {
                PanelMain = value;
            }
        }

        public Panel CreateMainPanel()
        {
            return CreateMainPanel(3, 3, 237, 231);
        }

        public Panel CreateMainPanel(int y)
        {
            return CreateMainPanel(3, y, 237, 231);
        }

        /// <summary>
        /// The location is used as given, and the size goes through the scaling Size helper.
        /// AutoScroll starts on, but SetupForm recomputes it.
        /// </summary>
        public Panel CreateMainPanel(int x, int y, int width, int height)
        {
            PanelMain = new Panel();
            PanelMain.AutoScroll = true;
            PanelMain.Location = new Point(x, y);
            PanelMain.Name = "PanelMain";
            PanelMain.Size = Size(width, height);
            return PanelMain;
        }
        #endregion

        #region Stock Info Controls

        /// <summary>
        /// The label is also stacked with the field panels; SetupForm enables it only when the
        /// stock lookup is loaded.
        /// </summary>
        public Label Stockinfo
        {
            set
            {
                lblStockInfo = value;
                Panels.Add(value);
            }
        }
        #endregion

        #region Default Options from Setup

        /// <summary>
        /// Remembers the placeholder reference and note texts that DoCheckSettings replaces.
        /// </summary>
        public void SetDefaultSettings(string DefaultReference, string DefaultNote)
        {
            _DefaultReference = DefaultReference;
            _DefaultNote = DefaultNote;
        }

        /// <summary>
        /// Reloads the program's common parameters and warnings. The reference or note box is
        /// overwritten only while it still holds its default text, compared case-insensitively.
        /// Errors are logged, not thrown. In the constructor no boxes exist yet, so only later
        /// calls can replace text.
        /// </summary>
        public void DoCheckSettings()
        {
            try
            {
                CommonParameters = GlobalInfo.Info.LookupCommonParameters(parent.EProgram);
                GlobalInfo.Info.SetWarnings(parent.EProgram);
                if (tbRef != null)
                {
                    if (_DefaultReference != null && tbRef.Text.ToUpper() == _DefaultReference.ToUpper())
                    {
                        tbRef.Text = CommonParameters.RefValue;
                    }
                }
                if (tbNote != null)
                {
                    if (_DefaultNote != null && tbNote.Text.ToUpper() == _DefaultNote.ToUpper())
                    {
                        tbNote.Text = CommonParameters.NoteValue;
                    }
                }
            }
            catch (Exception e)
            {
                gmdlUtility.WriteLog("cChain.DoCheckSettings error: " + e.Message);
            }
        }

        #endregion

        #region Internal Form Controls

        #region Positioning Controls
        public void SetupForm()
        {
            SetupForm(parent.EProgram);
        }

        /// <summary>
        /// Does the layout only once the button bar exists. The main panel gets the parent client
        /// height minus the bar and a border, and the bar is then placed directly below it.
        /// </summary>
        public void SetupForm(gclsInfo.eProgram Program)
        {
            PanelMain.Parent.SuspendLayout();
            if (PanelBtns != null)
            {
                int Height = PanelBtns.Parent.ClientRectangle.Height - PanelBtns.Height - GlobalInfo.HeightBorder;
                SetupForm(Program, Height);

                PanelBtns.Top = PanelMain.Top + PanelMain.Height + GlobalInfo.HeightBorder;
            }
            PanelMain.Parent.ResumeLayout();
        }
        private string ObjToString(object Obj) { if (Obj == null) { return string.Empty; } else { return Obj.ToString(); } }
        public void SetupForm(gclsInfo.eProgram Program, int Height)
        {
            SetupForm(Program, Height, -1);
        }

        /// <summary>
        /// Top -1 means the parent's client top shifted by the form's scroll position. Height -1
        /// means the space above the button bar, less Top when one is given. For example, a client
        /// height of 320, a bar of 30 and a border of 4 give 286, and the main panel becomes 282
        /// before the top adjustment.
        /// </summary>
        public void SetupForm(gclsInfo.eProgram Program, int Height, int Top)
        {
            int lTop = Top;
            if (lTop == -1)
                lTop = PanelMain.Parent.ClientRectangle.Top + MainForm.AutoScrollPosition.Y;

            int lHeight = Height;
            if (lHeight == -1 && PanelBtns != null)
            {
                lHeight = PanelBtns.Parent.ClientRectangle.Height - PanelBtns.Height - GlobalInfo.HeightBorder;
                if (Top != -1)
                {
                    lHeight = lHeight - Top;
                }
            }

            CommonParameters = GlobalInfo.Info.LookupCommonParameters(Program);
            GlobalInfo.Info.SetWarnings(Program);
            PanelMain.SuspendLayout();
            if (lblStockInfo != null)
            {
                lblStockInfo.Enabled = GlobalInfo.StockLookup.Loaded;
            }
            if (PanelSerial != null)
            { 
                // A Tag of "Hide", in any case, leaves the serial panel's current state untouched;
                // the lot panel follows the same rule.
                if (!String.Equals(ObjToString(PanelSerial.Tag), "Hide", StringComparison.OrdinalIgnoreCase))
                {
                PanelSerial.Enabled = GlobalInfo.Info.Serials;
            }
            }
            if (PanelLot != null)
            {
                if (!String.Equals(ObjToString(PanelLot.Tag), "Hide", StringComparison.OrdinalIgnoreCase))
                {
                    PanelLot.Enabled = GlobalInfo.Info.Lots;
                    // When lots are automatic in back flushing or direct receiving, the lot row is
                    // disabled even though lots are on.
                    if (GlobalInfo.gblProgram == gclsInfo.eProgram.eBackFlushing || GlobalInfo.gblProgram == gclsInfo.eProgram.eDirectReceiving)
                    {
                        if (GlobalInfo.Info.AutoLots)
                        {
                            PanelLot.Enabled = false;
                        }
                    }
                }
            }
            if (PanelRev != null)
            {
                PanelRev.Enabled = (GlobalInfo.Info.ECC != gclsInfo.eECC.No);
            }
            if (PanelRel != null)
            {
                PanelRel.Enabled = (GlobalInfo.Info.ECC == gclsInfo.eECC.Release);
            }
            if (PanelRef != null)
            {
                PanelRef.Enabled = !(GlobalInfo.Info.Reference == gclsInfo.eReference.eNotDisplayed);
            }
            if (PanelNote != null)
            {
                PanelNote.Enabled = !(GlobalInfo.Info.Notation == gclsInfo.eReference.eNotDisplayed);
            }
            PanelMain.Top = lTop;
            PanelMain.Left = PanelMain.Parent.ClientRectangle.Left + MainForm.AutoScrollPosition.X;
            PanelMain.Width = PanelMain.Parent.ClientRectangle.Width;
            PanelMain.Height = lHeight - GlobalInfo.HeightBorder;
            // The top moves down by the scaled adjustment and the height shrinks by the same
            // amount, so the bottom edge stays put.
            PanelMain.Top += (int)(GlobalInfo.gblPanelTopAdjustment * GlobalInfo.gblDisplayFactor.Height);
            PanelMain.Height -= (int)(GlobalInfo.gblPanelTopAdjustment * GlobalInfo.gblDisplayFactor.Height);
            PanelMain.AutoScroll = DistributePanels();
            // Passing 0 makes SetPanels use the panel width less 20 and return the bottom of the
            // last enabled panel; despite its name, MaxWidth holds that bottom edge.
            int Max = 0;
            int MaxWidth = SetPanels(ref Max);
            // When nothing scrolls, the panel is shortened to end at the last enabled row.
            if (!PanelMain.AutoScroll)
            {
                PanelMain.Height = MaxWidth;
            }
            int MaxLeft = 0;
            // Captions go to the left border, and the widest caption plus the border becomes the
            // left edge of every text-box entry.
            foreach (TextBox c in Labels)
            {
                c.Left = GlobalInfo.WidthBorder;
                c.Top = 1;
                if (c.Width > MaxLeft)
                {
                    MaxLeft = c.Width;
                }
            }
            MaxLeft += GlobalInfo.WidthBorder;
            foreach (ChainEntry c in EntryFields.Values)
            {
                switch (c.ControlType)
                {
                    case eControlType.TextBox:
                        c.This.Left = MaxLeft;
                        break;
                    case eControlType.CheckBox:
                        // Check boxes take the common panel width; for a 240-wide main panel that
                        // is 220.
                        c.This.Width = Max;
                        break;
                    default:
                        break;
                }
            }
            PanelMain.ResumeLayout();
        }
        #endregion
        #region Events
        /// <summary>
        /// Runs when any registered control gains focus: it validates the field just left and
        /// decides where focus goes. The variable a records the last step reached for the error
        /// log.
        /// </summary>
        public void Handle_Focus(object sender, EventArgs e)
        {
            string a = "0";
            try
            {
                // A focus event raised while this handler runs only becomes the pending target
                // instead of starting a second pass.
                if (bInFocus)
                {
                    gmdlUtility.WriteDebug("ControlChain.Handle_Focus bInFocus " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());
                    ctrlToFocus = (Control)sender;
                }
                else
                {
                    bInFocus = true;
                    try
                    {
                        a = "2";
                        Entry = Find(sender);
                        // Reset and Close are not validated against, so they stay usable while a
                        // field holds bad data.
                        if (Entry.This.Name == "btnReset" || Entry.This.Name == "btnClose")
                        {
                            bInFocus = false;
                        }
                        else
                        {
                            CallSetFocus CBKCall = SetFocus;
                            Control holdF = null;   // Or the Return will be restored before its old value during a Return
                            a = "3";
                            if (cePrev != null)
                            {
                                gmdlUtility.WriteDebug("ControlChain.Handle_Focus", new string[] { Entry.This.Name + " - " + cePrev.This.Name });

                                // Nothing is validated when focus returns to the same control or
                                // the field left was empty; focus landing on Post then posts only
                                // if AutoPost is set.
                                if (Entry.This.Name == cePrev.This.Name || cePrev.This.Text.Length == 0)
                                {
                                    bInFocus = false;
                                    if (Entry.This.Name == "btnPost")
                                    {
                                        PerformPost(AutoPost);
                                    }
                                    return;
                                }
                                else
                                {
                                    ChainEntry tempEntry = cePrev;
                                    // A failed check sends focus back to the field just left;
                                    // HandleValidating may already have set its own target, which
                                    // holdF then overrides.
                                    if (!HandleValidating())
                                    {
                                        cePrev = tempEntry;
                                        if (cePrev == null)
                                            holdF = tempEntry.This;
                                        else
                                            holdF = cePrev.This;
                                    }
                                }
                            }
                            a = "4";
                            // An auto-filled quantity is skipped once, moving straight past tbQty.
                            if (holdF != null)
                                ctrlToFocus = holdF;
                            else if (Entry.This.Name == "tbQty" && bQtyAutoSet)
                            {
                                bQtyAutoSet = false;
                                ctrlToFocus = Entry.After;
                            }
                            a = "5";
                            // The move is deferred with BeginInvoke so it happens after this focus
                            // event finishes; it is skipped while a direct code's one-second
                            // window is open.
                            if (ctrlToFocus != null && !ValidationRefocusDisabled)
                            {
                                parent.BeginInvoke(CBKCall);
                            }
                            else if (cePrev != null)
                            {
                                if (Entry.This.Name != cePrev.This.Name)
                                {
                                    // With nothing to move to, a text box that was just entered
                                    // has its text selected, so the next scan replaces it.
                                    if (Entry.IsTextBox)
                                    {
                                        a = "6";
                                        ((TextBox)Entry.This).SelectAll();
                                    }
                                    else if (Entry.This.Name == "btnPost")
                                    {
                                        PerformPost(AutoPost);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ee)
                    {
                        Diag("Got Focus (Threaded) Error at step " + a + ": " + ee.Message, sender);
                    }
                    finally
                    {
                        // Always cleared, including after the early return above, so later focus
                        // events are handled again.
                        bInFocus = false;
                    }
                }
            }
            catch (Exception e1)
            {
                Diag("Got Focus Error: " + e1.Message, sender);
            }
        }

        /// <summary>
        /// Records the text box being left, so that the next Handle_Focus validates it.
        /// </summary>
        public void Handle_LostFocus(object sender, EventArgs e)
        {
            try
            {
                if (inDispose)
                    return;
                Diag("ControlChain.Lost Focus", sender);
                cePrev = Find(sender);
            }
            catch (Exception Err)
            {
                Diag("ControlChain.Lost Focus Error: " + Err.Message, sender);
            }
        }

        /// <summary>
        /// Reacts only when a box is emptied: its info label is cleared, and emptying tbStock
        /// re-enables the serial, lot, revision and release boxes.
        /// </summary>
        private void Handle_TextChanged(object sender, EventArgs e)
        {
            try
            {
                TextBox tb = (TextBox)sender;
                if (tb.Text.Length == 0)
                {
                    if (tb.Name != Entry.This.Name)
                    {
                        Entry = Find(sender);
                    }
                    if (Entry.InfoBox != null)
                    {
                        Entry.InfoBox.Text = string.Empty;
                    }
                    if (Entry.This.Name == "tbStock")
                    {
                        SetSerialLotECC(false);
                    }
                }
            }
            catch (Exception te1)
            {
                Diag("Text Changed Error: " + te1.Message, sender);
            }
        }

        public void SetFirstFocus(bool SkipFilled)
        {
            FirstFocus(SkipFilled);
            SetFocus();
        }
        public void SetFirstFocus()
        {
            FirstFocus(false);
            SetFocus();
        }
        /// <summary>
        /// Consumes the pending target. ctrlToFocus and cePrev are cleared before Focus(), so the
        /// Handle_Focus this call triggers neither validates again nor queues another SetFocus.
        /// </summary>
        private void SetFocus()
        {
            if (ctrlToFocus != null)
            {
                cePrev = null;
                Control cTemp = ctrlToFocus;
                ctrlToFocus = null;
                cTemp.Focus();
                Entry = Find(cTemp);
            }
        }

        public void ForceFocus(Control c)
        {
            ctrlToFocus = c;
            ForceFocus();
        }

        /// <summary>
        /// Deferred through the parent form's BeginInvoke, so the parent needs a window handle.
        /// </summary>
        public void ForceFocus()
        {
            CallSetFocus CBKCall = new CallSetFocus(SetFocus);
            parent.BeginInvoke(CBKCall);
        }

        public void ForceFirstFocus()
        {
            CallSetFocus CBKCall = new CallSetFocus(SetFirstFocus);
            parent.BeginInvoke(CBKCall);
        }

        /// <summary>
        /// Uppercases only when the current entry asks for it; this reads Entry, not cePrev.
        /// </summary>
        private void FixCase(ref string s)
        {
            if (Entry.ChangeCase)
            {
                s = s.ToUpper();
            }
        }

        /// <summary>
        /// Passes F1 to F5 to the FunctionKey event; the key is not marked handled, so the control
        /// still sees it.
        /// </summary>
        private void Handle_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.F1:
                    if (FunctionKey != null)
                    {
                        FunctionKey(Keys.F1);
                    }
                    break;
                case Keys.F2:
                    if (FunctionKey != null)
                    {
                        FunctionKey(Keys.F2);
                    }
                    break;
                case Keys.F3:
                    if (FunctionKey != null)
                    {
                        FunctionKey(Keys.F3);
                    }
                    break;
                case Keys.F4:
                    if (FunctionKey != null)
                    {
                        FunctionKey(Keys.F4);
                    }
                    break;
                case Keys.F5:
                    if (FunctionKey != null)
                    {
                        FunctionKey(Keys.F5);
                    }
                    break;
            }
        }

        /// <summary>
        /// Parses direct codes typed or scanned into a field. Typing '&lt;', 'S', '&gt;' in turn
        /// sets bStart, captures S, and on '&gt;' jumps to tbStock, swallowing all three keys and
        /// the next CR. If '&lt;' and 'x' are followed by anything other than the end character,
        /// "&lt;x" is written back into the box and that key is typed normally.
        /// </summary>
        private void Handle_KeyPress(object sender, KeyPressEventArgs e)
        {
            char cChar;
            Control ctChar;

            gmdlUtility.WriteDebug("ControlChain.Handle_KeyPress", new string[] { ((Control)sender).Name + " : " + Convert.ToChar(e.KeyChar) + "-" + e.KeyChar.ToString() });
            e.Handled = false;
            if (IgnoreKeyboard)
            {
                e.Handled = true;
                gmdlUtility.WriteDebug("ControlChain.Handle_KeyPress", new string[] { "Ignored : " + Convert.ToChar(e.KeyChar) + "-" + e.KeyChar.ToString() });
                return;
            }
            // Once the drain window has lapsed, the flag is cleared and this key is processed
            // normally.
            if (bDrainKeyboard)
            {
                TimeSpan ts = DateTime.Now.Subtract(dtKeyboardDrain);
                if (ts.TotalMilliseconds > 50)
                {
                    bDrainKeyboard = false;
                }
                else
                {
                    gmdlUtility.WriteDebug("ControlChain.Handle_KeyPress", new string[] { "Drained : " + Convert.ToChar(e.KeyChar) + "-" + e.KeyChar.ToString() });
                    dtKeyboardDrain = DateTime.Now;
                    e.Handled = true;
                    return;
                }
            }
            cChar = e.KeyChar;
            ctChar = (Control)sender;
            Entry = Find(sender);
            if (cChar <= 32)
            {
                gmdlUtility.WriteDebug("ControlChain.Handle_KeyPress", new string[] { Convert.ToUInt16(e.KeyChar).ToString() });
            }
            else
            {
                gmdlUtility.WriteDebug("ControlChain.Handle_KeyPress", new string[] { e.KeyChar.ToString() });
            }
            // One CR or Tab is swallowed after a code or a partial marker, so ending the scan does
            // not also move focus.
            if (static_bIgnoreCR)
            {
                if (cChar == GlobalInfo.Cr || cChar == GlobalInfo.Tab)
                {
                    gmdlUtility.WriteDebug("ControlChain.Handle_KeyPress", new string[] { "Ignore CR" });
                    e.Handled = true;
                    static_bIgnoreCR = false;
                    return;
                }
            }
            // Any other key cancels the pending CR skip.
            static_bIgnoreCR = false;
            // The partial marker is swallowed, and the CR after it is skipped, so the field keeps
            // its partial value and focus stays.
            if (cPartial != 0)
            {
                if (cChar == cPartial)
                {
                    e.Handled = true;
                    static_bIgnoreCR = true;
                    return;
                }
            }
            if (cAppend != 0)
            {
                if (cChar == cAppend)
                {
                    e.Handled = true;
                    return;
                }
            }
            // In an empty field, the stock or quantity prefix character becomes a complete S or Q
            // code by turning it into the end character.
            if (string.IsNullOrEmpty(ctChar.Text))
            {
                if (IgnoreScanPrefix == false)
                {
                    bool vv = false;
                    if (cChar == cScanStk)
                    {
                        vv = true;
                        static_sChar = 'S';
                    }
                    if (cChar == cScanQty)
                    {
                        vv = true;
                        static_sChar = 'Q';
                    }
                    if (vv)
                    {
                        cChar = cEnd;
                        static_bSet = true;
                    }
                }
            }
            // A complete code: each case either jumps to its field or raises its event, and
            // unmatched codes go to DirectCode, which may switch on collecting.
            if (static_bSet && cChar == cEnd)
            {
                bool bValid = false;
                switch (static_sChar)
                {
                    case 'A':
                    case 'a':
                        if (Auto != null) { Auto(); }
                        bValid = true;
                        break;
                    case 'B':
                    case 'b':
                        if (tbBin != null)
                            if (DirectBinCode)
                            {
                                ForceFocus(tbBin);
                                bValid = true;
                            }
                        break;
                    case 'E':
                    case 'e':
                        if (IgnoreCodeE == false)
                        {
                            if (bButtonsActive)
                            {
                                if (Close != null) { Close(); }
                                bValid = true;
                            }
                            // The next dialog key is marked to be eaten even when the buttons are
                            // inactive.
                            GlobalInfo.gblEatNextDialogKey = true;
                        }
                        break;
                    case '1':
                        if (tbPlate1 != null)
                        {
                            if (string.IsNullOrEmpty(tbPlate1.Text) || tbPlate2 == null)
                            {
                                ForceFocus(tbPlate1);
                                bValid = true;
                            }
                            else
                            {
                                ForceFocus(tbPlate2);
                                bValid = true;
                            }
                        }
                        break;
                    case 'P':
                    case 'p':
                        if (PostActive)
                        {
                            if (IgnoreCodeP == false)
                            {
                                if (Post != null) 
                                { 
                                    // Post is raised after a 250 ms delay rather than directly
                                    // from inside the key event.
                                    SharedOS.RunUiDelayed(new Action(Post), 250);
                                }
                                bValid = true;
                            }
                        }
                        break;
                    case 'R':
                    case 'r':
                        if (bButtonsActive)
                        {
                            if (Reset != null) { Reset(); }
                            bValid = true;
                        }
                        break;
                    case 'T':
                    case 't':
                        if (bButtonsActive)
                        {
                            if (Last != null) { Last(); }
                            bValid = true;
                        }
                        break;
                    case 'V':
                    case 'v':
                        if (bButtonsActive)
                        {
                            if (IgnoreCodeV == false)
                            {
                                if (Save != null) { Save(); }
                                bValid = true;
                            }
                        }
                        break;
                    case 'Q':
                    case 'q':
                        if (tbQty != null)
                        {
                            ForceFocus(tbQty);
                            bValid = true;
                        }
                        break;
                    case 'S':
                    case 's':
                        if (tbStock != null)
                        {
                            ForceFocus(tbStock);
                            bValid = true;
                        }
                        break;
                    case 'W':
                    case 'w':
                        if (tbWhse != null)
                        {
                            ForceFocus(tbWhse);
                            bValid = true;
                        }
                        break;
                    case 'L':
                    case 'l':
                        if (tbLot != null)
                        {
                            ForceFocus(tbLot);
                            bValid = true;
                        }
                        break;
                    case 'J':
                    case 'j':
                        if (tbJob != null)
                        {
                            ForceFocus(tbJob);
                            bValid = true;
                        }
                        break;
                    case '0':
                        if (tbOperation != null)
                        {
                            ForceFocus(tbOperation);
                            bValid = true;
                        }
                        break;
                    case 'I':
                    case 'i':
                        if (tbSerial != null)
                        {
                            ForceFocus(tbSerial);
                            bValid = true;
                        }
                        break;
                    case 'O':
                    case 'o':
                        if (tbSO != null)
                        {
                            ForceFocus(tbSO);
                            bValid = true;
                        }
                        else if (tbPO != null)
                        {
                            ForceFocus(tbPO);
                            bValid = true;
                        }
                        break;
                    case 'U':
                    case 'u':
                        if (tbPO != null)
                        {
                            ForceFocus(tbPO);
                            bValid = true;
                        }
                        break;
                    case 'M':
                    case 'm':
                        if (tbLine != null)
                        {
                            ForceFocus(tbLine);
                            bValid = true;
                        }
                        break;
                }
                if (bValid == false)
                {
                    if (DirectCode != null)
                    {
                        DirectCode(static_sChar.ToString(), string.Empty, ref bValid, ref static_bCollect);
                    }
                }
                static_bSet = false;
                static_bStart = false;
                static_sChar = '\0';
                e.Handled = true;
                static_bIgnoreCR = true;
                return;
            }
            // The first key after the start character becomes the code character, and the
            // one-second validation window starts.
            if (static_bStart)
            {
                if (static_bSet == false)
                {
                    DisableValidation();
                    static_sChar = cChar;
                    static_bSet = true;
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                // A start character begins a code only when no code is pending; collecting stops
                // there.
                if (static_bSet == false)
                {
                    if (cChar == cStart)
                    {
                        static_bStart = true;
                        static_bSet = false;
                        static_sChar = '\0';
                        e.Handled = true;
                        static_bCollect = false;
                        return;
                    }
                }
            }
            if (static_bStart)
            {
                // The sender is assumed to be a TextBox here.
                TextBox cCtrl = (TextBox)sender;
                cCtrl.Text = cCtrl.Text + cStart.ToString() + static_sChar.ToString();
                cCtrl.SelectionStart = cCtrl.TextLength;
                static_bStart = false;
                static_bSet = false;
            }
            // On CR, CREvent may clear the flag to keep focus; otherwise focus moves to the next
            // enabled control. Collecting ends either way.
            if (cChar == GlobalInfo.Cr)
            {
                bool Q = true;   // only first CREvent
                gmdlUtility.WriteDebug("ControlChain.Handle_KeyPress", new string[] { "In <CR> Processing" });
                if (CREvent != null)
                {
                    CREvent(sender, ref Q);
                }
                gmdlUtility.WriteDebug("ControlChain.Handle_KeyPress", new string[] { "After <CR> Event" });
                if (Q)
                {
                    Control c = After();
                    c.Focus();
                }
                e.Handled = true;
                static_bCollect = false;
            }
            // While collecting, every key not handled above goes to CollectCode and is swallowed.
            if (static_bCollect)
            {
                if (e.Handled == false)
                {
                    if (CollectCode != null)
                    {
                        CollectCode(e.KeyChar.ToString());
                    }
                    e.Handled = true;
                }
            }
        }

        #endregion
        #endregion

        #region Defaults From Info

        #region Stock Code Settings

        /// <summary>
        /// Validates a stock entry and returns whether the code was found. An empty entry clears
        /// the info label and the scanned quantity and returns false. With CheckStockCode off it
        /// returns true at once. Otherwise a scan code is mapped to its stock code, numeric keys
        /// are formatted, and the code is looked up, falling back to a query retrieve.
        /// </summary>
        private bool SetStockInfo(ChainEntry tmpStk)
        {
            bool bstkCode = (tmpStk.This.Name == "tbStock");
            bool Found = false;
            string s = Trimming.TrimX(tmpStk.This.Text);

            _LastScanCode = String.Empty;
            if (string.IsNullOrEmpty(s))
            {
                if (tmpStk.InfoBox != null)
                {
                    tmpStk.InfoBox.Text = string.Empty;
                }
                GlobalInfo.Codes.Quantity = 0;
            }
            else
            {
                if (CheckStockCode)
                {
                    if (GlobalInfo.Codes.Lookup(s, CheckCodesAgainstItems))
                    {
                        _LastScanCode = s; 
                        s = GlobalInfo.Codes.StockCode;
                        tmpStk.This.Text = s;
                    }
                    // Only text that parses as an integer is reformatted, for inventory keys set
                    // to numeric.
                    if (GlobalInfo.Info.InvKey.Key == gclsInfo.eKey.Numeric)
                    {
                        if (tmpStk.This.Text.Length > 0 && GlobalInfo.TryParseInt32(Trimming.TrimX(tmpStk.This.Text)))
                        {
                            tmpStk.This.Text = GlobalInfo.Info.InvKey.FormatValue(Trimming.TrimX(tmpStk.This.Text));
                            s = tmpStk.This.Text;
                        }
                    }
                    Found = GlobalInfo.StockLookup.Lookup(s);
                    if (!Found)
                    {
                        if (GlobalInfo.Info.StockTable == gclsInfo.eStockTable.Query)
                        {
                            Found = gmdlStockCodes.RetrieveOneCode(s);
                            if (Found)
                            {
                                // When the retrieved row matched a scan code, the box shows the
                                // resolved stock code instead.
                                if (GlobalInfo.Codes.ScanCode == s)
                                {
                                    s = GlobalInfo.Codes.StockCode;
                                    tmpStk.This.Text = s;
                                }
                                GlobalInfo.StockLookup.Lookup(s);
                                tbStockCode.UpdateSecondary();
                            }
                        }
                    }
                    if (!Found)
                    {

                        // The Ask setting accepts an unknown code as found and only logs it.
                        if (GlobalInfo.Info.StockTable == gclsInfo.eStockTable.Ask)
                        {
                            gmdlUtility.WriteLog("cChain.SetStockInfo found: " + s);
                            Found = true;
                        }
                        else if (DisplayStockError)
                        {
                            gmdlUtility.WriteLog("cChain.SetStockInfo Unknown stock code: " + s);
                            displayError("Unknown stock code!");
                        }
                    }
                }
                else
                {
                    return true;
                }
                // Only the box named tbStock fills the quantity and changes which dependent fields
                // are enabled.
                if (bstkCode && Found)
                {
                    if (GlobalInfo.Info.InvKey.Key == gclsInfo.eKey.Numeric)
                    {
                        if (tmpStk.This.Text.Length > 0 && GlobalInfo.TryParseInt32(tmpStk.This.Text))
                        {
                            tmpStk.This.Text = GlobalInfo.Info.InvKey.FormatValue(Trimming.TrimX(tmpStk.This.Text));
                        }
                    }
                    CheckAutoQuantity();
                    SetSerialLotECC(Found);
                }
            }
            return Found;
        }

        public void SetSerialLotECC()
        {
            SetSerialLotECC(true);
        }

        /// <summary>
        /// For a found item, the serial box is enabled for serialised items or when serials are
        /// optional, the lot box for traceable lots, revision for ECC items, and release for ECC
        /// items in Release mode. Otherwise all four are enabled so they can be typed freely.
        /// </summary>
        public void SetSerialLotECC(bool Found)
        {
            if (Found)
            {
                if (tbSerial != null)
                {
                    tbSerial.Enabled = (GlobalInfo.StockLookup.Serials != gclsStockCodes.eSerials.None) || bSerialsOptional;
                }
                if (tbLot != null)
                {
                    tbLot.Enabled = (GlobalInfo.StockLookup.Lots == gclsStockCodes.eLots.Traceable);
                }
                if (tbRev != null)
                {
                    tbRev.Enabled = GlobalInfo.StockLookup.ECC == gclsStockCodes.eYesNo.Yes;
                }
                if (tbRel != null)
                {
                    tbRel.Enabled = GlobalInfo.StockLookup.ECC == gclsStockCodes.eYesNo.Yes && GlobalInfo.Info.ECC == gclsInfo.eECC.Release;
                }
            }
            else
            {
                if (tbSerial != null)
                {
                    tbSerial.Enabled = true;
                }
                if (tbLot != null)
                {
                    tbLot.Enabled = true;
                }
                if (tbRev != null)
                {
                    tbRev.Enabled = true;
                }
                if (tbRel != null)
                {
                    tbRel.Enabled = true;
                }
            }

            Window.SetFieldBkgrd(tbSerial);
            Window.SetFieldBkgrd(tbLot);
            Window.SetFieldBkgrd(tbRev);
            Window.SetFieldBkgrd(tbRel);
        }

        /// <summary>
        /// Chooses the default quantity after a stock scan, only with AutoQuantity on and a
        /// quantity box present. A scanned pack of 12 with a multiplier field sets Multiplier to
        /// 12. The auto-set flag is raised only if DefaultQty is One, which also sets the quantity
        /// to 1, or to -1 with AutoQuantityNegative.
        /// </summary>
        public void CheckAutoQuantity()
        {
            bQtyAutoSet = false;
            QtyAutoSet = false;
            if (AutoQuantity == false)
                return;
            if (tbQty == null)
                return;

            // && binds tighter than ||: a pack above 1 always counts, and a pack of exactly 1
            // counts only when there is no multiplier field.
            if (GlobalInfo.Codes.Quantity > 1 || !tbQty.HasMultiplier && GlobalInfo.Codes.Quantity == 1)
            {
                tbQty.Multiplier = GlobalInfo.Codes.Quantity;
                if (!tbQty.HasMultiplier)
                {
                    bQtyAutoSet = true;
                }
                tbQty.SelectAll();
                if (CommonParameters.DefaultQty == gclsInfo.eDefaultQty.One)
                {
                    tbQty.Quantity = 1M;
                    bQtyAutoSet = true;
                }
            }
            else
            {
                // Without a scanned pack, DefaultQty decides the quantity. The scan, carton and
                // pallet quantities apply only when above zero; one, alternate and other units
                // always apply.
                switch (CommonParameters.DefaultQty)
                {
                    case gclsInfo.eDefaultQty.ScanQty:
                        if (GlobalInfo.StockLookup.ScanQuantity > 0)
                        {
                            tbQty.Quantity = GlobalInfo.StockLookup.ScanQuantity;
                            bQtyAutoSet = true;
                        }
                        break;
                    case gclsInfo.eDefaultQty.One:
                        tbQty.Quantity = 1M;
                        bQtyAutoSet = true;
                        break;
                    case gclsInfo.eDefaultQty.AUOM:
                        tbQty.Quantity = GlobalInfo.StockLookup.AUOMQuantity;
                        bQtyAutoSet = true;
                        break;
                    case gclsInfo.eDefaultQty.OUOM:
                        tbQty.Quantity = GlobalInfo.StockLookup.OUOMQuantity;
                        bQtyAutoSet = true;
                        break;
                    case gclsInfo.eDefaultQty.Carton:
                        if (GlobalInfo.StockLookup.CtnQuantity > 0)
                        {
                            tbQty.Quantity = GlobalInfo.StockLookup.CtnQuantity;
                            bQtyAutoSet = true;
                        }
                        break;
                    case gclsInfo.eDefaultQty.Pallet:
                        if (GlobalInfo.StockLookup.PltQuantity > 0)
                        {
                            tbQty.Quantity = GlobalInfo.StockLookup.PltQuantity;
                            bQtyAutoSet = true;
                        }
                        break;
                }
            }
            // The sign is flipped only when a quantity was actually filled.
            if (bQtyAutoSet && AutoQuantityNegative)
            {
                tbQty.Quantity = -tbQty.Quantity;
            }
            QtyAutoSet = bQtyAutoSet;
        }

        /// <summary>
        /// Looks up tbStock directly and shows its description. It enables dependent boxes the way
        /// SetSerialLotECC does, except that it ignores SerialsOptional. tbStock must exist.
        /// </summary>
        public void Stock_Lookup()
        {
            if (GlobalInfo.StockLookup.Lookup(tbStock.Text))
            {
                if (lblStockInfo != null)
                {
                    lblStockInfo.Text = GlobalInfo.StockLookup.Description;
                }
                if (tbSerial != null)
                {
                    tbSerial.Enabled = (GlobalInfo.StockLookup.Serials != gclsStockCodes.eSerials.None);
                }
                if (tbLot != null)
                {
                    tbLot.Enabled = (GlobalInfo.StockLookup.Lots == gclsStockCodes.eLots.Traceable);
                }
                if (tbRev != null)
                {
                    tbRev.Enabled = GlobalInfo.StockLookup.ECC == gclsStockCodes.eYesNo.Yes;
                }
                if (tbRel != null)
                {
                    tbRel.Enabled = GlobalInfo.StockLookup.ECC == gclsStockCodes.eYesNo.Yes && GlobalInfo.Info.ECC == gclsInfo.eECC.Release;
                }
            }
            else
            {
                if (lblStockInfo != null)
                {
                    lblStockInfo.Text = String.Empty;
                }
                if (tbSerial != null)
                {
                    tbSerial.Enabled = true;
                }
                if (tbLot != null)
                {
                    tbLot.Enabled = true;
                }
                if (tbRev != null)
                {
                    tbRev.Enabled = true;
                }
                if (tbRel != null)
                {
                    tbRel.Enabled = true;
                }
            }

            Window.SetFieldBkgrd(tbSerial);
            Window.SetFieldBkgrd(tbLot);
            Window.SetFieldBkgrd(tbRev);
            Window.SetFieldBkgrd(tbRel);
        }

        #endregion

        /// <summary>
        /// If another field holds a known bin while the bin box is empty, the value moves to the
        /// bin box and the field is cleared. It returns true, so HandleValidating fails and focus
        /// returns to the now-empty field. Any exception counts as no move.
        /// </summary>
        internal bool CheckIfBin(Control ctrl)
        {
            try
            {
                if (ctrl == tbBin)
                    return false;
                if (tbBin == null)
                    return false;
                if (!String.IsNullOrEmpty(tbBin.Text))
                    return false;
                string t = ctrl.Text.Trim();
                if (GlobalInfo.BinLookup.Lookup(t))
                {
                    tbBin.Text = t;
                    ctrl.Text = String.Empty;
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same move for stock codes; the stock box is filled without SetStockInfo being run on it.
        /// </summary>
        internal bool CheckIfStock(Control ctrl)
        {
            try
            {
                if (ctrl == tbStock)
                    return false;
                if (tbStock == null)
                    return false;
                if (!String.IsNullOrEmpty(tbStock.Text))
                    return false;
                string t = ctrl.Text.Trim();
                if (GlobalInfo.StockLookup.Lookup(t))
                {
                    tbStock.Text = t;
                    ctrl.Text = String.Empty;
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        internal bool CheckIfWhse(Control ctrl)
        {
            try
            {
                if (ctrl == tbWhse)
                    return false;
                if (tbWhse == null)
                    return false;
                if (!String.IsNullOrEmpty(tbWhse.Text))
                    return false;
                string t = ctrl.Text.Trim();
                if (GlobalInfo.WhseLookup.Lookup(t))
                {
                    tbWhse.Text = t;
                    ctrl.Text = String.Empty;
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same move for license plates, checked through a new plate lookup into tbPlate1.
        /// </summary>
        internal bool CheckIfLP(Control ctrl)
        {
            try
            {
                if (ctrl == tbPlate1)
                    return false;
                if (tbPlate1 == null)
                    return false;

                if (!String.IsNullOrEmpty(tbPlate1.Text))
                    return false;
                string t = ctrl.Text.Trim();
                gclsLP g = new gclsLP();
                if (g.LookupLP(t))
                {
                    tbPlate1.Text = t;
                    ctrl.Text = String.Empty;
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Validates cePrev and returns false to hold focus on it. Stock entries are checked first,
        /// then values in the wrong field are moved, and then a check by field name runs, often
        /// followed by an event whose Cancel decides the result. Exceptions are logged and fail
        /// validation.
        /// </summary>
        internal bool HandleValidating()
        {
            Diag("ControlChain.Validating", cePrev.This);
            try
            {
                if (bValidation == false)
                    return true;
                if (cePrev == null || cePrev.This.Text.Length == 0)
                    return true;
                string Fld = Trimming.TrimX(cePrev.This.Text);
                FixCase(ref Fld);
                bool Valid = true;
                ctrlToFocus = null;
                if (cePrev.IsStockCode)
                {
                    Valid = SetStockInfo(cePrev);
                    // A stock code that fails lookup but is a known plate moves to the plate field
                    // and holds focus.
                    if (!Valid)
                        if (CheckForLPinStockCode)
                            if (CheckIfLP(cePrev.This))
                                return false;
                    // StockEvent receives the lookup result for every stock-type entry, found or
                    // not.
                    if (StockEvent != null)
                    {
                        StockEvent(Valid);
                    }
                }
                bCancel = false;

                if (CheckForBins)
                    if (CheckIfBin(cePrev.This))
                        return false;
                if (CheckForStocks)
                    if (CheckIfStock(cePrev.This))
                        return false;
                if (CheckForWhses)
                    if (CheckIfWhse(cePrev.This))
                        return false;
                if (cePrev != null && cePrev.This != null)
                {
                    switch (cePrev.This.Name)
                    {
                        case "tbWhse":
                            ValidateWhse();
                            break;
                        case "tbPO":
                            // The PO, SO and Job values are normalised by reference and written
                            // back before the event, which can cancel.
                            gmdlChecks.ValidatePO(ref Fld);
                            cePrev.This.Text = Fld;
                            if (POEvent != null)
                            {
                                POEvent(ref bCancel);
                            }
                            Valid = !bCancel;
                            break;
                        case "tbSO":
                            gmdlChecks.ValidateSO(ref Fld);
                            cePrev.This.Text = Fld;
                            if (SOEvent != null)
                            {
                                SOEvent(ref bCancel);
                            }
                            Valid = !bCancel;
                            break;
                        case "tbJob":
                            gmdlChecks.ValidateJob(ref Fld);
                            cePrev.This.Text = Fld;
                            if (JobEvent != null)
                            {
                                JobEvent(ref bCancel);
                            }
                            Valid = !bCancel;
                            break;
                        case "tbOperation":
                            cePrev.This.Text = Fld;
                            if (OperationEvent != null)
                            {
                                OperationEvent(ref bCancel);
                            }
                            Valid = !bCancel;
                            break;
                        case "tbLot":
                            Valid = LotValidation();
                            break;
                        case "tbSerial":
                            Valid = ValidateSerial();
                            break;
                        case "tbBin":
                            BinToStock();
                            break;
                        // Plate fields are normalised, and ValidatePlate receives the field name.
                        case "tbLPParent":
                        case "tbLP":
                            gmdlChecks.ValidateLP(ref Fld);
                            cePrev.This.Text = Fld;
                            if (ValidatePlate != null) { ValidatePlate(cePrev.This.Name, ref bCancel); }
                            Valid = !bCancel;
                            break;
                        default:
                            if (cePrev.FieldType == eFieldType.Lot)
                            {
                                gmdlChecks.ValidateLot(ref Fld);
                                cePrev.This.Text = Fld;
                            }
                            if (Validate != null) { Validate(cePrev.This.Name, ref bCancel); }
                            // Valid still holds the stock result here. With DisplayStockError off,
                            // an unknown stock code is accepted, since (false || true) && !false
                            // is true, unless Validate cancels.
                            Valid = (Valid || !DisplayStockError) && !bCancel;
                            break;
                    }
                }
                return Valid;
            }
            catch (Exception Err)
            {
                if (cePrev != null)
                {
                    Diag("Validation Error: " + Err.Message, cePrev.This);
                }
                else
                {
                    gmdlUtility.WriteDebug("Validation Error null control: " + Err.Message);
                }
                return false;
            }
        }

        /// <summary>
        /// When BinSetsStock is on and the bin also resolves as a scan code, the stock box gets
        /// that code and focus goes to the first empty field.
        /// </summary>
        private void BinToStock()
        {
            if (!BinSetsStock)
                return;
            if (tbBin == null)
                return;
            if (tbStockCode == null)
                return;
            if (GlobalInfo.BinLookup.Lookup(tbBin.Text))
            {
                if (GlobalInfo.Codes.Lookup(tbBin.Text, CheckCodesAgainstItems))
                {
                    tbStockCode.Text = GlobalInfo.Codes.StockCode;
                    FirstFocus(true);
                }
            }
        }

        private void ValidateWhse()
        {
            CheckBinsByWhse(tbWhse, tbBin);
        }

        public void CheckBinsByWhse(TextBox WhseTextBox, TextBox BinTextBox)
        {
            if (WhseTextBox == null)
                return;
            if (BinTextBox == null)
                return;
            CheckBinsByWhse(WhseTextBox.Text, BinTextBox);
        }

        /// <summary>
        /// "**" disables the bin box. A known warehouse without bins disables it, and an unknown
        /// warehouse or an unloaded list leaves it enabled. When a warehouse is given and the
        /// enabled bin box is empty, focus moves to the first empty field.
        /// </summary>
        public void CheckBinsByWhse(string Whse, TextBox BinTextBox)
        {
            if (BinTextBox == null)
                return;
            if (!ConnectWhseToBin)
                return;
            BinTextBox.Enabled = true;
            if (Whse == "**")
            {
                BinTextBox.Enabled = false;
            }
            else if (GlobalInfo.WhseLookup.Loaded)
            {
                if (GlobalInfo.WhseLookup.Lookup(Whse))
                {
                    if (!GlobalInfo.WhseLookup.Bins)
                    {
                        BinTextBox.Enabled = false;
                    }
                }
            }
            Window.SetFieldBkgrd(BinTextBox);
            if (String.IsNullOrEmpty(Whse))
                return;
            if (BinTextBox.Enabled && BinTextBox.Text.Length == 0)
            {
                SetFirstFocus(true);
            }
        }

        /// <summary>
        /// Maps a scan code to its stock code and sets the multiplier for packs above 1; an
        /// unmatched entry resets the multiplier to 1. tbStock and tbQty must both exist.
        /// </summary>
        public void ValidateStock()
        {
            if (GlobalInfo.Codes.Lookup(tbStock.Text, CheckCodesAgainstItems))
            {
                tbStock.Text = GlobalInfo.Codes.StockCode;
                if (GlobalInfo.Codes.Quantity > 1)
                {
                    tbQty.Multiplier = GlobalInfo.Codes.Quantity;
                    tbQty.SelectAll();
                }
            }
            else
            {
                tbQty.Multiplier = 1;
            }
            Stock_Lookup();
            if (StockEvent != null)
            {
                StockEvent(true);
            }
        }

        /// <summary>
        /// Normalises the lot and checks it only when the first-scan setting is Lot. If the value
        /// is really a stock or scan code, it moves to the stock box, which is validated, and focus
        /// is set to follow it. Otherwise the lot must pass CheckLot. A failure sets bCancel.
        /// </summary>
        public bool LotValidation()
        {
            if (tbLot == null || tbLot.Enabled == false)
                return true;
            string TmpLot = tbLot.Text;
            if (!gmdlChecks.ValidateLot(ref TmpLot))
            {
                return false;
            }
            tbLot.Text = TmpLot;
            if (tbLot.Text.Length == 0)
            {
                return true;
            }
            if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eLot)
            {
                return true;
            }
            string S = tbLot.Text;
            if (GlobalInfo.Codes.Lookup(S) || GlobalInfo.StockLookup.Lookup(S))
            {
                tbLot.Text = String.Empty;
                tbStock.Text = S;
                ValidateStock();
                ctrlToFocus = After(tbStock);
                return true;
            }
            else if (CheckLot(tbLot.Text))
            {
                if (LotCheck != null)
                {
                    LotCheck();
                }
                return true;
            }
            else
            {
                bCancel = true;
                return false;
            }
        }

        /// <summary>
        /// With a numeric serial key, an integer is zero-padded to the display width; with width 8,
        /// "123" becomes "00000123". Lookups run only when checking is on, the box has text, first
        /// scans are not ignored and the first-scan setting is Serial.
        /// </summary>
        public bool ValidateSerial()
        {
            if (GlobalInfo.Info.SerialKey.Key == gclsInfo.eKey.Numeric)
            {
                if (tbSerial.Text.Length > 0 && GlobalInfo.TryParseInt32(tbSerial.Text))
                {
                    tbSerial.Text = tbSerial.Text.Trim().PadLeft(GlobalInfo.Info.SerialKey.Display, '0');
                }
            }
            if (bCheckSerial == false)
            {
                return true;
            }
            if (tbSerial.Empty)
            {
                return true;
            }
            if (bCheckSerialIgnoreFirstScan)
            {
                return true;
            }
            if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eSerial)
            {
                return true;
            }
            string S = tbSerial.Text;
            if (GlobalInfo.Codes.Lookup(S) || GlobalInfo.StockLookup.Lookup(S))
            {
                tbSerial.Text = String.Empty;
                tbStock.Text = S;
                ValidateStock();
                ctrlToFocus = After(tbStock);
                return true;
            }
            else if (CheckSerial(tbSerial.Text))
            {
                if (SerialCheck != null)
                {
                    SerialCheck();
                }
                return true;
            }
            else
            {
                bCancel = true;
                return false;
            }
        }

        /// <summary>
        /// Applies a whole scan. Each non-empty segment gets its default code from ScanList in
        /// order, and an embedded code overrides it. Field codes pick the target box; R resets at
        /// once; E, P, T and V are held until the end, the last one winning. Unmatched codes go to
        /// DirectCode, and if that accepts one, the method returns at once.
        /// </summary>
        public void ProcessInput(string sInput)
        {
            string In = sInput;
            string Direct = string.Empty;
            string DirectEvent = string.Empty;
            bool FocusToAfter = true;
            string[] Info = GlobalInfo.Info.SplitScan(In);
            TextBox FieldIns = null;
            int I = 0;
            bool Handled = false;
            bool Ignored = false;

            try
            {
                for (int il = 0; il < Info.Length; il++)
                {
                    if (!string.IsNullOrEmpty(Info[il]))
                    {
                        FieldIns = null;
                        Direct = string.Empty;
                        Ignored = false;
                        if (Info[il].Length > 0)
                        {
                            Direct = GlobalInfo.Info.ScanList[I];
                        }
                        if (SplitDirect(0, ref Info[il], ref Direct))
                        {
                            bool Valid = false;
                            switch (Direct)
                            {
                                case "R":
                                    if (bButtonsActive)
                                    {
                                        if (Reset != null)
                                        {
                                            Reset();
                                        }
                                    }
                                    Valid = true;
                                    Ignored = true;
                                    break;
                                case "E":
                                    if (IgnoreCodeE == true)
                                    {
                                        break;
                                    }
                                    DirectEvent = Direct;
                                    Valid = true;
                                    Ignored = true;
                                    break;
                                case "P":
                                    if (IgnoreCodeP == true)
                                    {
                                        break;
                                    }
                                    DirectEvent = Direct;
                                    Valid = true;
                                    Ignored = true;
                                    break;
                                case "T":
                                    DirectEvent = Direct;
                                    Valid = true;
                                    Ignored = true;
                                    break;
                                case "V":
                                    if (IgnoreCodeV == true)
                                    {
                                        break;
                                    }
                                    DirectEvent = Direct;
                                    Valid = true;
                                    Ignored = true;
                                    break;
                                case "S":
                                    if (tbStock != null)
                                    {
                                        FieldIns = tbStock;
                                        Valid = true;
                                        break;
                                    }
                                    Ignored = true;
                                    break;
                                case "I":
                                    if (tbSerial != null)
                                    {
                                        FieldIns = tbSerial;
                                        Valid = true;
                                        break;
                                    }
                                    Ignored = true;
                                    break;
                                case "Q":
                                    if (tbQty != null)
                                    {
                                        FieldIns = tbQty;
                                        Valid = true;
                                        break;
                                    }
                                    Ignored = true;
                                    break;
                                case "B":
                                    if (tbBin != null)
                                    {
                                        // With direct bin codes off, "B" stays not valid, so
                                        // DirectCode gets a chance, and otherwise the text goes
                                        // into the current field.
                                        if (DirectBinCode == false)
                                        {
                                            break;
                                        }
                                        FieldIns = tbBin;
                                        Valid = true;
                                        break;
                                    }
                                    Ignored = true;
                                    break;
                                case "L":
                                    if (tbLot != null)
                                    {
                                        FieldIns = tbLot;
                                        Valid = true;
                                        break;
                                    }
                                    Ignored = true;
                                    break;
                                case "W":
                                    if (tbWhse != null)
                                    {
                                        FieldIns = tbWhse;
                                        Valid = true;
                                        break;
                                    }
                                    Ignored = true;
                                    break;
                                case "J":
                                    if (tbJob != null)
                                    {
                                        FieldIns = tbJob;
                                        Valid = true;
                                        break;
                                    }
                                    Ignored = true;
                                    break;
                                case "0":
                                    if (tbOperation != null)
                                    {
                                        FieldIns = tbOperation;
                                        Valid = true;
                                        break;
                                    }
                                    Ignored = true;
                                    break;
                                case "O":
                                    if (tbSO != null)
                                    {
                                        FieldIns = tbSO;
                                        Valid = true;
                                        break;
                                    }
                                    else if (tbPO != null)
                                    {
                                        FieldIns = tbPO;
                                        Valid = true;
                                        break;
                                    }
                                    Ignored = true;
                                    break;
                                case "U":
                                    if (tbPO != null)
                                    {
                                        FieldIns = tbPO;
                                        Valid = true;
                                        break;
                                    }
                                    Ignored = true;
                                    break;
                                case "1":
                                    if (tbPlate1 != null)
                                    {
                                        if (string.IsNullOrEmpty(tbPlate1.Text) || tbPlate2 == null)
                                        {
                                            FieldIns = tbPlate1;
                                        }
                                        else
                                        {
                                            FieldIns = tbPlate2;
                                        }
                                        Valid = true;
                                        break;
                                    }
                                    Ignored = true;
                                    break;
                                case "D":
                                    if (tbInspectionRef != null)
                                    {
                                        FieldIns = tbInspectionRef;
                                        Valid = true;
                                        break;
                                    }
                                    Ignored = true;
                                    break;
                                case "F":
                                    if (tbRef != null)
                                    {
                                        FieldIns = tbRef;
                                        Valid = true;
                                        break;
                                    }
                                    Ignored = true;
                                    break;
                                case "M":
                                    if (tbLine != null)
                                    {
                                        FieldIns = tbLine;
                                        Valid = true;
                                        break;
                                    }
                                    Ignored = true;
                                    break;
                                case "N":
                                    if (tbNote != null)
                                    {
                                        FieldIns = tbNote;
                                        Valid = true;
                                    }
                                    else
                                    {
                                        Ignored = true;
                                    }
                                    break;
                            }
                            if (Valid)
                            {
                                Handled = true;
                            }
                            else
                            {
                                bool bValid = false;
                                bool b2 = false;
                                if (DirectCode != null)
                                {
                                    DirectCode(Direct, Info[il], ref bValid, ref b2);
                                }
                                if (bValid)
                                {
                                    return;
                                }
                            }
                        }
                        // Segments not consumed as commands go into the chosen box or the current
                        // text box; if the current control is not a text box, an error is shown
                        // and the scan stops.
                        if (!Ignored)
                        {
                            if (FieldIns == null)
                            {
                                if (!Entry.IsTextBox)
                                {
                                    displayError("Invalid Scan");
                                    return;
                                }
                                else
                                {
                                    FieldIns = (TextBox)Entry.This;
                                }
                            }
                            else
                            {
                                FocusToAfter = this.MoveAfterDirectScan;
                            }
                            // The partial and append markers are checked, and the segment can be
                            // adjusted by reference, before it is written.
                            bool PartialScan = GlobalInfo.Info.CheckPartial(ref Info[il]);
                            bool Append = GlobalInfo.Info.CheckAppend(ref Info[il]);
                            gmdlUtility.WriteLog("Processed Scan was: " + Info[il]);
                            if (Append)
                            {
                                FieldIns.Text = FieldIns.Text + Info[il];
                            }
                            else
                            {
                                if (Info[il].Length > 0)
                                {
                                    FieldIns.Text = Info[il];
                                    if (tbStock != null)
                                    {
                                        // Text written into the stock box is looked up straight
                                        // away.
                                        if (FieldIns.Name == tbStock.Name)
                                        { GlobalInfo.StockLookup.LookupOrRetrieve(((myControls.StockTextBox)FieldIns)); }
                                    }
                                }
                            }
                            gmdlUtility.WriteLog("Process Scan field now is: " + FieldIns.Text);
                            // A partial scan leaves the caret at the end and keeps focus in the
                            // field.
                            if (PartialScan)
                            {
                                FieldIns.SelectionStart = FieldIns.TextLength;
                                FocusToAfter = false;
                            }
                        }
                        I++;
                    }
                }
            }
            catch { }
            // Held button events fire only while the buttons are active. Otherwise any handled
            // code refocuses the first empty field, and a plain scan moves on unless focus was
            // kept.
            if (!string.IsNullOrEmpty(DirectEvent))
            {
                if (bButtonsActive)
                {
                    switch (DirectEvent)
                    {
                        case "P":
                            if (Post != null)
                            {
                                Post();
                            }
                            break;
                        case "E":
                            if (Close != null)
                            {
                                Close();
                            }
                            break;
                        case "T":
                            if (Last != null)
                            {
                                Last();
                            }
                            break;
                        case "V":
                            if (Save != null)
                            {
                                Save();
                            }
                            break;
                    }
                }
            }
            else
            {
                if (Handled)
                {
                    SetFirstFocus(true);
                }
                else
                {
                    if (FocusToAfter)
                    {
                        ctrlToFocus = After();
                        SetFocus();
                    }
                }
            }
        }

        /// <summary>
        /// Extracts a code framed by the end character, skipping a leading start character when
        /// Start is 0. "&lt;S&gt;ABC123" gives Direct "S" and Info "ABC123"; "q&gt;5" gives "Q" and
        /// "5". With no end character after the first position, the default Direct has its framing
        /// characters stripped and counts only if something is left.
        /// </summary>
        public static bool SplitDirect(int Start, ref string Info, ref string Direct)
        {
            int i; int s;
            s = Info.IndexOf(cEnd);
            i = Start;
            if (i == 0)
                if (Info.StartsWith(cStart.ToString()))
                    i = 1;
            if (s > 0)
            {
                Direct = Info.Substring(i, s - i).ToUpper();
                if (Info.Length > s + 1)
                {
                    Info = Info.Substring(s + 1);
                }
                else
                {
                    Info = String.Empty;
                }
                return true;
            }
            if (Direct != null)
                Direct = Direct.Replace(cStart.ToString(), "").Replace(cEnd.ToString(), "");
            if (!String.IsNullOrEmpty(Direct))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Looks up a serial with the on-hand option. Failure or a zero quantity (unless zero is
        /// allowed) clears the box and shows an error. On success it fills warehouse (rechecking
        /// bins), bin if enabled, lot, stock and quantity as the options allow, then focuses the
        /// first empty field. tbStock must exist.
        /// </summary>
        public bool CheckSerial(string Serial)
        {
            string Ser = Serial.Trim();
            if (string.IsNullOrEmpty(Ser))
                return false;
            if (!Scan.LookupSerial(Ser, bSerialOnHand))
            {
                tbSerial.Text = String.Empty;
                displayError("Unable to validate serial number: " + Ser);
                return false;
            }
            else if (Scan.Quantity == 0 && !bCheckSerialZeroOK)
            {
                tbSerial.Text = string.Empty;
                string m = "No quantity ";
                if (bSerialOnHand)
                {
                    m = m + "on hand";
                }
                else
                {
                    m = m + "available";
                }
                m = m + " for serial number : " + Ser + GlobalInfo.CrLf;
                if (!string.IsNullOrEmpty(Scan.Warehouse))
                {
                    m = m + GlobalInfo.CrLf + "Whse : " + Scan.Warehouse + " / ";
                }
                m = m + "Stock Code : " + Scan.StockCode;
                displayError(m);
                return false;
            }
            else
            {
                tbSerial.Text = Ser;
                if (bCheckSerialSetWhse)
                {
                    if (tbWhse != null)
                    {
                        tbWhse.Text = Scan.Warehouse;
                        CheckBinsByWhse(tbWhse, tbBin);
                    }
                }
                if (bCheckSerialSetBin)
                {
                    if (tbBin != null)
                    {
                        if (tbBin.Enabled)
                        {
                            tbBin.Text = Scan.Bin;
                        }
                    }
                }
                if (bCheckSerialSetLot)
                {
                    if (tbLot != null)
                    {
                        tbLot.Text = Scan.Lot;
                    }
                }
                tbStock.Text = Scan.StockCode;
                Stock_Lookup();
                bool bWarehouse = true;
                if (tbWhse != null)
                {
                    bWarehouse = (string.IsNullOrEmpty(tbWhse.Text) == false);
                }
                // The quantity is filled only when no auto-quantity was set and the warehouse is
                // known, or there is no warehouse box. It is converted from the stocking unit and
                // printed with up to six decimals, so 2.5 shows "2.5" and 3 shows "3".
                if (bCheckSerialSetQty && !bQtyAutoSet && bWarehouse)
                {
                    if (Scan.Quantity > 0)
                    {
                        tbQty.Text = GlobalInfo.StockLookup.ConvertUOM(Scan.Quantity, gclsInfo.eUOM.Stocking, GlobalInfo.Info.UOM).ToString("0.######");
                    }
                    else if (bCheckSerialZeroOK)
                    {
                        tbQty.Clear();
                    }
                    else
                    {
                        tbQty.Text = "1";
                    }
                }
                SetFirstFocus(true);
                return true;
            }
        }

        /// <summary>
        /// Lot counterpart of CheckSerial. It always looks up with the flag true and always rejects
        /// a zero quantity, sets the bin even in a disabled box, and fills the warehouse without
        /// rechecking bins.
        /// </summary>
        public bool CheckLot(string Lot)
        {
            string Lt = Trimming.TrimX(Lot);

            if (string.IsNullOrEmpty(Lt))
                return false;
            if (!Scan.LookupLot(Lt, true))
            {
                tbLot.Text = String.Empty;
                displayError("Unable to validate lot number: " + Lt);
                return false;
            }
            else if (Scan.Quantity == 0)
            {
                tbLot.Text = string.Empty;
                string m = "No quantity ";
                if (bSerialOnHand)
                {
                    m = m + "on hand";
                }
                else
                {
                    m = m + "available";
                }
                m = m + " for lot : " + Lt + GlobalInfo.CrLf;
                if (!string.IsNullOrEmpty(Scan.Warehouse))
                {
                    m = m + GlobalInfo.CrLf + "Whse : " + Scan.Warehouse + " / ";
                }
                m = m + "Stock Code : " + Scan.StockCode;
                displayError(m);
                return false;
            }
            else
            {
                tbLot.Text = Lt;
                if (bCheckSerialSetWhse)
                {
                    if (tbWhse != null)
                    {
                        tbWhse.Text = Scan.Warehouse;
                    }
                }
                if (bCheckSerialSetBin)
                {
                    if (tbBin != null)
                    {
                        tbBin.Text = Scan.Bin;
                    }
                }
                tbStock.Text = Scan.StockCode;
                Stock_Lookup();
                bool bWarehouse = true;
                if (tbWhse != null)
                {
                    bWarehouse = (string.IsNullOrEmpty(tbWhse.Text) == false);
                }
                if (bCheckSerialSetQty && !bQtyAutoSet && bWarehouse)
                {
                    if (Scan.Quantity > 0)
                    {
                        tbQty.Text = GlobalInfo.StockLookup.ConvertUOM(Scan.Quantity, gclsInfo.eUOM.Stocking, GlobalInfo.Info.UOM).ToString("0.######");
                    }
                    else if (bCheckSerialZeroOK)
                    {
                        tbQty.Clear();
                    }
                    else
                    {
                        tbQty.Text = "1";
                    }
                }
                SetFirstFocus(true);
                return true;
            }
        }

        /// <summary>
        /// Asynchronous CheckLot that reports through isTrue or isFalse. An empty lot calls isFalse
        /// straight away. The lot is used untrimmed, and the success path fills fields just as
        /// CheckLot does.
        /// </summary>
        public void CheckLotAsync(string Lot, Action isTrue, Action isFalse)
        {
            if (string.IsNullOrEmpty(Lot)) { isFalse(); return; }
            Scan.LookupLotAsync(Lot, true, string.Empty, () =>
            {
                if (Scan.Quantity == 0)
                {
                    tbLot.Text = string.Empty;
                    string m = "No quantity ";
                    if (bSerialOnHand) { m = m + "on hand"; }
                    else { m = m + "available"; }
                    m = m + " for lot : " + Lot + GlobalInfo.CrLf;
                    if (!string.IsNullOrEmpty(Scan.Warehouse)) { m = m + GlobalInfo.CrLf + "Whse : " + Scan.Warehouse + " / "; }
                    m = m + "Stock Code : " + Scan.StockCode;
                    displayError(m);
                    isFalse();
                }
                else
                {
                    tbLot.Text = Lot;
                    if (bCheckSerialSetWhse)
                    {
                        if (tbWhse != null)
                        {
                            tbWhse.Text = Scan.Warehouse;
                        }
                    }
                    if (bCheckSerialSetBin)
                    {
                        if (tbBin != null)
                        {
                            tbBin.Text = Scan.Bin;
                        }
                    }
                    tbStock.Text = Scan.StockCode;
                    Stock_Lookup();
                    bool bWarehouse = true;
                    if (tbWhse != null)
                    {
                        bWarehouse = (string.IsNullOrEmpty(tbWhse.Text) == false);
                    }
                    if (bCheckSerialSetQty && !bQtyAutoSet && bWarehouse)
                    {
                        if (Scan.Quantity > 0)
                        {
                            tbQty.Text = GlobalInfo.StockLookup.ConvertUOM(Scan.Quantity, gclsInfo.eUOM.Stocking, GlobalInfo.Info.UOM).ToString("0.######");
                        }
                        else if (bCheckSerialZeroOK)
                        {
                            tbQty.Clear();
                        }
                        else
                        {
                            tbQty.Text = "1";
                        }
                    }
                    SetFirstFocus(true);
                    isTrue();
                }
            }, () =>
            {
                tbLot.Text = String.Empty;
                displayError("Unable to validate lot number: " + Lot);
                isFalse();
            });
            return;
        }

        #endregion
        #region Misc Local Methods

        /// <summary>
        /// Logs with the control's name; sender must be a Control.
        /// </summary>
        public void Diag(string Info, object sender)
        {
            Control ctlTemp = (Control)sender;
            gmdlUtility.WriteDebug(Info, new string[] { ctlTemp.Name });
        }

        /// <summary>
        /// Scales design units by the display factor and truncates; at width factor 1.5, x 175
        /// becomes 262.
        /// </summary>
        public Point Point(int x, int y)
        {
            return new Point((int)(x * GlobalInfo.gblDisplayFactor.Width), (int)(y * GlobalInfo.gblDisplayFactor.Height));
        }

        public System.Drawing.Size Size(int width, int height)
        {
            return new Size((int)(width * GlobalInfo.gblDisplayFactor.Width), (int)(height * GlobalInfo.gblDisplayFactor.Height));
        }

        /// <summary>
        /// The width is scaled and the height is always the fixed text row height.
        /// </summary>
        public Size SizeH(int width)
        {
            return new Size((int)(width * GlobalInfo.gblDisplayFactor.Width), txtHeight);
        }

        /// <summary>
        /// The first call creates one global font from that control's font times the multiplier
        /// (size 9 at 1.5 gives 13.5); every later call returns the same font whatever the
        /// control's own font is.
        /// </summary>
        public Font SizedFont(Control c)
        {
            if (GlobalInfo.gblFont == null)
                GlobalInfo.gblFont = new Font(c.Font.Name, Convert.ToSingle(c.Font.Size * (float)GlobalInfo.gblDisplayMultiplier), FontStyle.Regular);
            return GlobalInfo.gblFont;
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Only detaches the control from its parent; Dispose is not called here.
        /// </summary>
        private void DisposeControl(Control ctrl)
        {
            if (ctrl != null)
            {
                if (ctrl.Parent != null)
                {
                    ctrl.Parent.Controls.Remove(ctrl);
                }
                ctrl = null;
            }
        }

        /// <summary>
        /// Tears the chain down. The fields are detached from their parents, then every entry's
        /// handlers are removed before the panels, labels and buttons are disposed, so events
        /// raised during disposal do not reach the chain. Afterwards the collections are null, and
        /// Clear must run before the instance is reused.
        /// </summary>
        public void Dispose()
        {
            Entry = null;
            ceLast = null;
            ceFirst = null;

            DisposeControl(lblStockInfo);
            DisposeControl(tbPO);
            DisposeControl(tbJob);
            DisposeControl(tbOperation);
            DisposeControl(tbWhse);
            DisposeControl(tbStock);
            DisposeControl(tbQty);
            DisposeControl(tbBin);
            DisposeControl(tbLot);
            DisposeControl(tbSerial);
            DisposeControl(btnLast);
            DisposeControl(btnClose);
            DisposeControl(btnReset);
            DisposeControl(btnPost);
            DisposeControl(PanelBtns);
            DisposeControl(PanelMain);
            DisposeControl(PanelLot);
            DisposeControl(PanelSerial);
            DisposeControl(PanelRef);
            DisposeControl(PanelNote);

            foreach (ChainEntry ce in EntryFields.Values)
            {
                ce.This.KeyPress -= Handle_KeyPress;
                ce.This.KeyDown -= Handle_KeyDown;
                ce.This.GotFocus -= Handle_Focus;
                if (ce.ControlType == eControlType.TextBox)
                {
                    ce.This.LostFocus -= Handle_LostFocus;
                    ce.This.TextChanged -= Handle_TextChanged;
                }
                ce.Dispose();
            }

            EntryFields.Clear();
            EntryFields = null;

            // Raised only around disposal, so Handle_LostFocus ignores the focus changes it
            // causes.
            inDispose = true;
            try
            {
                foreach (Control ctrl in Panels)
                {
                    ctrl.Dispose();
                }
            }
            catch { }
            Panels.Clear();
            Panels = null;

            try
            {
                foreach (TextBox ctrl in Labels)
                {
                    ctrl.Dispose();
                }
            }
            catch { }
            Labels.Clear();
            Labels = null;

            try
            {
                foreach (Button ctrl in Buttons)
                {
                    ctrl.Dispose();
                }
            }
            catch { }
            Buttons.Clear();
            Buttons = null;

            inDispose = false;
        }

        #endregion

        /// <summary>
        /// A handler sets MoveFocus false to keep focus in the field after CR; it starts true.
        /// </summary>
        public delegate void CREventEventHandler(object sender, ref bool MoveFocus);

        public delegate void SerialCheckEventHandler();

        public delegate void LotCheckEventHandler();

        public delegate void LastEventHandler();

        public delegate void SaveEventHandler();

        public delegate void PostEventHandler();

        public delegate void ResetEventHandler();

        public delegate void CloseEventHandler();

        public delegate void AutoEventHandler();

        /// <summary>
        /// Receives unrecognised direct codes with any scanned data; setting Valid accepts the
        /// code, and Collect sends later keys to CollectCode.
        /// </summary>
        public delegate void DirectCodeEventHandler(string Code, string Info, ref bool Valid, ref bool Collect);

        public delegate void CollectCodeEventHandler(string Code);

        /// <summary>
        /// Setting Cancel to true fails validation and keeps focus on the field.
        /// </summary>
        public delegate void EventHandlerWithCancel(ref bool Cancel);

        public delegate void EventHandlerWithValid(bool Valid);

        /// <summary>
        /// Gets the control name of the field being validated and can cancel it.
        /// </summary>
        public delegate void ValidateEventHandler(string Name, ref bool Cancel);

        public delegate void ValidatingStockCodeEventHandler(ref bool Cancel);

        public delegate void FunctionKeyEventHandler(Keys Key);

        private delegate void CallSetFocus();

        public event CREventEventHandler CREvent;
        public event SerialCheckEventHandler SerialCheck;
        public event LotCheckEventHandler LotCheck;
        public event LastEventHandler Last;
        public event SaveEventHandler Save;
        public event PostEventHandler Post;
        public event ResetEventHandler Reset;
        public event CloseEventHandler Close;
        public event AutoEventHandler Auto;
        public event DirectCodeEventHandler DirectCode;
        public event CollectCodeEventHandler CollectCode;
        public event EventHandlerWithCancel JobEvent;
        public event EventHandlerWithCancel OperationEvent;
        public event EventHandlerWithCancel POEvent;
        public event EventHandlerWithCancel SOEvent;
        public event EventHandlerWithValid StockEvent;
        public event ValidateEventHandler Validate;
        public event ValidateEventHandler ValidatePlate;
        public event FunctionKeyEventHandler FunctionKey;

        /// <summary>
        /// One node of the ring: the control, its neighbours, its control and field type, and an
        /// optional info label.
        /// </summary>
        public class ChainEntry
        {
            private Control ceThis, ceBefore, ceAfter;
            private eControlType ceControlType;
            private eFieldType ceFieldType;
            private bool bIgnoreCaseOption = false;
            private Label lblInfo;

            public Control This
            {
                get { return ceThis; }
                set { ceThis = value; }
            }

            public Control Before
            {
                get { return ceBefore; }
                set { ceBefore = value; }
            }

            public Control After
            {
                get { return ceAfter; }
                set { ceAfter = value; }
            }

            public eControlType ControlType
            {
                get { return ceControlType; }
                set { ceControlType = value; }
            }

            public eFieldType FieldType
            {
                get { return ceFieldType; }
                set { ceFieldType = value; }
            }

            public bool IgnoreCaseOption
            {
                get { return bIgnoreCaseOption; }
                set { bIgnoreCaseOption = value; }
            }

            /// <summary>
            /// True for text boxes unless IgnoreCaseOption is set, and only when the global case
            /// flag is on.
            /// </summary>
            public bool ChangeCase
            {
                get { return bIgnoreCaseOption == false && IsTextBox && GlobalInfo.Info.GetCaseFlag; }
            }

            public bool IsTextBox
            {
                get
                {
                    return (ceControlType == eControlType.TextBox);
                }
            }

            public bool IsButton
            {
                get
                {
                    return (ceControlType == eControlType.Button);
                }
            }

            public bool IsStockCode
            {
                get
                {
                    return (ceFieldType == eFieldType.StockCode);
                }
            }

            public bool IsSerial
            {
                get
                {
                    return (ceFieldType == eFieldType.Serial);
                }
            }

            public Label InfoBox
            {
                get { return lblInfo; }
                set { lblInfo = value; }
            }

            /// <summary>
            /// Only drops references; the controls themselves are not disposed.
            /// </summary>
            public void Dispose()
            {
                ceThis = null;
                ceBefore = null;
                ceAfter = null;
                lblInfo = null;
            }

            public ChainEntry()
            {
                ceThis = null;
                ceBefore = null;
                ceAfter = null;
                ceControlType = eControlType.Other;
                ceFieldType = eFieldType.Other;
                bIgnoreCaseOption = false;
                lblInfo = null;
            }
        }

        /// <summary>
        /// Scales the default panel size and row height, reads the field-moving options, loads
        /// program settings and then calls Clear to create the collections, which must exist before
        /// any Add. With a panel height of 24 and factors 1.5 by 1.25, panels are 315 by 30 and
        /// rows 25 high.
        /// </summary>
        public ControlChain(FormBase MainForm)
        {
            parent = MainForm;
            PanelSize = new System.Drawing.Size(210, GlobalInfo.gblPanelHeight);
            PanelSize.Height = (int)(PanelSize.Height * GlobalInfo.gblDisplayFactor.Height);
            PanelSize.Width = (int)(PanelSize.Width * GlobalInfo.gblDisplayFactor.Width);
            txtHeight = (int)(20 * GlobalInfo.gblDisplayFactor.Height);

            CheckForStocks = GlobalInfo.Info.IsYes("CheckForStocks");
            CheckForWhses = GlobalInfo.Info.IsYes("CheckForWhses");
            CheckForBins = GlobalInfo.Info.IsYes("CheckForBins");
            CheckForLPinStockCode = GlobalInfo.Info.IsYes("CheckForLPinStockCode");
            BinSetsStock = GlobalInfo.Info.IsYes("BinSetsStock");
            DoCheckSettings();
            Clear();
        }

        /// <summary>
        /// Creates fresh collections, restarts the tab counter at -1 and restores the serial and
        /// validation defaults. The framing and prefix characters are reloaded from the scan
        /// settings; cPartial and cAppend keep their old value when their setting is empty.
        /// </summary>
        public void Clear()
        {
            EntryFields = new Dictionary<string, ChainEntry>();
            Panels = new List<Control>();
            Labels = new List<TextBox>();
            Buttons = new List<Button>();
            iPtr = -1;

            bCheckSerialZeroOK = false;
            bCheckSerialSetWhse = true;
            bCheckSerialSetBin = true;
            bCheckSerialSetLot = false;
            bCheckSerialSetQty = true;
            CheckStockCode = true;
            DisplayStockError = true;
            bValidation = true;
            bButtonsActive = false;
            PostActive = false;
            bCheckSerial = true;
            bSerialsOptional = false;
            bSerialOnHand = false;
            if (GlobalInfo.Info.ScanPartial.Length > 0) { cPartial = Convert.ToChar(GlobalInfo.Info.ScanPartial.ToCharArray()[0]); }
            if (GlobalInfo.Info.ScanAppend.Length > 0) { cAppend = Convert.ToChar(GlobalInfo.Info.ScanAppend.ToCharArray()[0]); }
            cStart = GlobalInfo.Info.ScanStart;
            cEnd = GlobalInfo.Info.ScanEnd;
            cScanStk = GlobalInfo.Info.FindIfExists("ScanStock", string.Empty, gclsInfo.eProgram.eUnknown);
            cScanQty = GlobalInfo.Info.FindIfExists("ScanQuantity", string.Empty, gclsInfo.eProgram.eUnknown);
        }

        /// <summary>
        /// Stacks the panels in the main panel's height; the result becomes the main panel's
        /// AutoScroll in SetupForm.
        /// </summary>
        public bool DistributePanels()
        {
            return Window.VDistribute(Panels, PanelMain.Height);
        }

        /// <summary>
        /// A Width of 0 becomes the main panel width less 20, and is passed back by reference.
        /// Every enabled panel is moved to the left edge at that width, and the return value is the
        /// bottom of the last enabled panel.
        /// </summary>
        public int SetPanels(ref int Width)
        {
            int a = Width;
            int t;  // For return
            if (a == 0)
            {
                a = PanelMain.Width - 20;
            }
            Width = a;
            t = 0;
            try
            {
                foreach (Control c in Panels)
                {
                    if (c.Enabled)
                    {
                        c.Left = 0;
                        c.Width = a;
                        t = c.Top + c.Height;
                    }
                }
            }
            catch { }
            return t;
        }

        /// <summary>
        /// Sets the main panel height from its child controls; errors are swallowed.
        /// </summary>
        public void Trim()
        {
            try
            {
                int tMax = -1;
                foreach (Control tc in PanelMain.Controls)
                {
                    if (tc.Top > tMax)
                    {
                        tMax = tc.Top + tc.Height;
                    }
                }
                PanelMain.Height = tMax;
            }
            catch { }
        }

        /// <summary>
        /// Each enabled error option acts on its own: popup, sound, red form background and the
        /// status label text.
        /// </summary>
        private void displayError(string msg)
        {
            if (GlobalInfo.Info.ErrPopup)
                Window.mBoxErrorAsync(msg);
            if (GlobalInfo.Info.ErrSound)
                Window.Play("Error");
            if (parent != null)
            {
                if (GlobalInfo.Info.ErrColor)
                    parent.BackColor = Color.Red;
            }
            if (StatusLabel != null)
            {
                StatusLabel.Text = GlobalInfo.Translation.Translate("Last Error") + ": " + msg;
                StatusLabel.BackColor = SystemColors.Window;
            }
        }
    }
}
