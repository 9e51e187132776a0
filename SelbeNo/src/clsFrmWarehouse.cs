/*
 * Runs the Windows Forms screen for warehouse transfers. The Load handler builds the fields from
 * settings and permissions. The user chooses among up to four transfer modes (Out, Immediate, Out
 * with no destination, In), and TransferType decides which destination fields are enabled, what
 * Clear resets and which checks PerformPost runs. Warehouse-pair rules come from
 * GlobalInfo.WhseTransfers: CheckTransfers blocks pairs that are not allowed, and CheckMessage
 * with bWhseTransChecked makes the user confirm a pair's message before a post goes through.
 * PerformPost fills Post in a fixed order of checks and then calls PerformWhseTransfer.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace SelbeNo {
    /// <summary>
    /// Built on DirectForm for the eWhseTransfers program. It uses the inherited stock, quantity,
    /// warehouse, bin, serial, lot, reference and note fields, the cChain control chain and the
    /// shared Post object.
    /// </summary>
    internal class clsFrmWarehouse : DirectForm {
        /// <summary>
        /// Current transfer mode. frm_Load sets it from the configured TransferMethod, falling back
        /// to an allowed mode, and the radio buttons change it. Clear, PerformPost and
        /// AfterTransferTypeChanged all read it.
        /// </summary>
        private gclsInfo.eWhseTransfer TransferType;
        /// <summary>
        /// One permission flag per transfer mode, set once in frm_Load.
        /// </summary>
        private bool allowOut;
        private bool allowIn;
        private bool allowOutND;
        private bool allowImmediate;
        /// <summary>
        /// Number of permitted modes, from 0 to 4. The radio-button panel is created only when this
        /// is above 1.
        /// </summary>
        private int allowed;
        /// <summary>
        /// Marks that the user has confirmed the transfer message for the current warehouse pair.
        /// Clear resets it to false.
        /// </summary>
        private bool bWhseTransChecked;
        /// <summary>
        /// The from/to pair that CheckMessage last confirmed, compared against the fields on the
        /// next post.
        /// </summary>
        private string sFromWhse;
        private string sToWhse;
        /// <summary>
        /// When set, an Out transfer with a non-empty reference is checked first for an existing
        /// GIT reference.
        /// </summary>
        private bool bCheckGITRef;
        private bool bDisplayDefault;
        private bool bDisplayGIT;
        private bool bRealTime;
        /// <summary>
        /// Used as the source warehouse whenever tbStdWhse does not exist, which is the case when
        /// bWhseFlag is set.
        /// </summary>
        private string sDefaultWhse;
        /// <summary>
        /// When set, no from-warehouse field is created and posts always use sDefaultWhse.
        /// </summary>
        private bool bWhseFlag;
        /// <summary>
        /// Default destination. When bToWhseFlag is set, PerformPost uses it in place of a
        /// to-warehouse field.
        /// </summary>
        private string sDefaultToWhse;
        /// <summary>
        /// Whether the expense checkbox is enabled for the current mode. Only Immediate sets it.
        /// </summary>
        private bool bExpense;
        /// <summary>
        /// Whether the to-warehouse and to-bin fields are enabled for the current mode, as set by
        /// AfterTransferTypeChanged.
        /// </summary>
        private bool bToWhEnabled = true;
        private bool bToBinEnabled;
        private bool bToWhseFlag;
        /// <summary>
        /// Setting read at load and pushed to cChain.CheckSerialSetWhse on each full Clear, except
        /// in In mode.
        /// </summary>
        private bool bCheckSerialSetWhse;
        private string sReportCode;
        private RadioButton rbWhseIn;
        private RadioButton rbWhseOutND;
        private RadioButton rbWhseImmediate;
        private RadioButton rbWhseOut;
        /// <summary>
        /// Backing field for the tbToWhse property. Always assign through the property so the
        /// Validating handler follows the control.
        /// </summary>
        private SelbeNo.myControls.myTextbox withEventsField_tbToWh;
        private SelbeNo.myControls.myTextbox tbToBin;
        private SelbeNo.myControls.myTextbox tbRev;
        private SelbeNo.myControls.myTextbox tbRel;
        private Button btnReport;
        private CheckBox cbExpense;
        /// <summary>
        /// Controls are not created here. The Load handler is wired before Start, and frm_Load
        /// builds the fields.
        /// </summary>
        public clsFrmWarehouse()
          : base(gclsInfo.eProgram.eWhseTransfers) {
            this.Load += new EventHandler(this.frm_Load);
            this.Start("Warehouse", "Warehouse Transfers");
        }

        /// <summary>
        /// Replacing the control moves the Validating subscription, so assigning it in frm_Load
        /// hooks tbToWh_Validating.
        /// </summary>
        private SelbeNo.myControls.myTextbox tbToWhse {
            get {
                return this.withEventsField_tbToWh;
            }
            set {
                // Unhook the old control first so it no longer fires the handler and a
                // reassignment cannot add the handler twice.
                if (this.withEventsField_tbToWh != null) {
                    this.withEventsField_tbToWh.Validating -= new CancelEventHandler(this.tbToWh_Validating);
                }
                this.withEventsField_tbToWh = value;
                if (this.withEventsField_tbToWh == null)
                    return;
                this.withEventsField_tbToWh.Validating += new CancelEventHandler(this.tbToWh_Validating);
            }
        }

        /// <summary>
        /// The parameterless Clear always performs a full reset.
        /// </summary>
        internal override void Clear() {
            this.Clear(true);
        }

        /// <summary>
        /// Clear(false) is used between posts: it empties the item fields (stock, quantity, bins,
        /// serial, lot, revision, release) and resets the pair confirmation, but keeps the
        /// warehouses and mode. Clear(true) also resets the serial check flags, reselects the
        /// mode's radio button, restores the default warehouses and sends focus to the first
        /// warehouse field.
        /// </summary>
        internal override void Clear(bool ClearAll) {
            this.tbStdStock.Clear();
            this.tbQuantity.Clear();
            if (this.tbBin != null) {
                this.tbBin.Clear();
                this.tbBin.Enabled = true;
                Window.SetFieldBkgrd(tbBin);
            }
            if (this.tbToBin != null) {
                this.tbToBin.Clear();
                // The to-bin field stays disabled unless the current mode enables it, which only
                // Immediate does when bins are in use.
                this.tbToBin.Enabled = this.bToBinEnabled;
                Window.SetFieldBkgrd(tbToBin);
            }
            if (this.tbSerial != null)
                this.tbSerial.Clear();
            if (this.tbLot != null)
                this.tbLot.Clear();
            this.tbRev.Clear();
            this.tbRel.Clear();
            this.sFromWhse = string.Empty;
            // With bWhseTransChecked false, the next post shows the pair's transfer message again.
            this.sToWhse = this.sDefaultToWhse;
            this.bWhseTransChecked = false;
            this.ClearNoteAndReference(ClearAll);
            if (ClearAll) {
                this.cChain.CheckSerialZeroOK = false;
                this.cChain.CheckSerialSetWhse = this.bCheckSerialSetWhse;
                // In mode turns CheckSerialZeroOK on and CheckSerialSetWhse off, overriding the
                // values set just above.
                if (this.TransferType == gclsInfo.eWhseTransfer.eIn) {
                    this.cChain.CheckSerialZeroOK = true;
                    this.cChain.CheckSerialSetWhse = false;
                }
                // If Clear(true) was reached from a radio handler, that button is already checked.
                // Setting Checked again raises no CheckedChanged, so this does not loop back into
                // AfterTransferTypeChanged.
                if (this.allowed > 1) {
                    switch (this.TransferType) {
                        case gclsInfo.eWhseTransfer.eImmediate:
                            this.rbWhseImmediate.Checked = true;
                            break;
                        case gclsInfo.eWhseTransfer.eIn:
                            this.rbWhseIn.Checked = true;
                            break;
                        case gclsInfo.eWhseTransfer.eOutND:
                            this.rbWhseOutND.Checked = true;
                            break;
                        default:
                            this.rbWhseOut.Checked = true;
                            break;
                    }
                }
                if (this.tbToWhse != null)
                    this.tbToWhse.Text = this.sDefaultToWhse;
                // With a restricted warehouse there is no warehouse field, so entry starts at the
                // stock code.
                if (this.tbStdWhse == null) {
                    this.cChain.ToFocus = tbStdStock;
                }
                else {
                    this.tbStdWhse.Text = this.sDefaultWhse;
                    this.cChain.ToFocus = tbStdWhse;
                }
            }
            else
                this.cChain.ToFocus = tbStdStock;
            // Serial-first scanning overrides the focus chosen above, even on a partial clear, and
            // restores the default from-warehouse.
            if (GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eSerial) {
                if (this.tbStdWhse != null)
                    this.tbStdWhse.Text = this.sDefaultWhse;
                this.cChain.ToFocus = tbSerial;
            }
            // Bins for the to-warehouse are refreshed only when both destination fields are
            // enabled.
            this.cChain.CheckBinsByWhse(tbStdWhse, tbBin);
            if (this.tbToWhse != null && this.tbToBin != null && this.tbToWhse.Enabled && this.tbToBin.Enabled)
                this.cChain.CheckBinsByWhse(tbToWhse, tbToBin);
            // Applies whichever ToFocus was chosen above.
            this.cChain.ForceFocus();
        }

        /// <summary>
        /// Builds an XML query for the reference with both warehouses empty and every include
        /// option Y except lot/serial and FIFO buckets, then sends it as INVQGT. A reply under 300
        /// characters counts as no existing reference and returns true; for example, a
        /// 120-character reply passes. A longer reply shows a warning, focuses the reference field
        /// and returns false.
        /// </summary>
        private bool CheckGITReference() {
            GlobalInfo.gblMessage.Message = "Checking GIT Reference";
            GlobalInfo.gblMessage.ShowMessage();
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("<?xml version=\"1.0\" encoding=\"Windows-1252\"?>");
            stringBuilder.Append("<Query>");
            stringBuilder.Append("<Key>");
            // Reads Post.Reference, so PerformPost must have run CheckRef before calling this.
            stringBuilder.Append("<GtrReference>" + Post.Reference + "</GtrReference>");
            stringBuilder.Append("<SourceWarehouse></SourceWarehouse>");
            stringBuilder.Append("<TargetWarehouse></TargetWarehouse>");
            stringBuilder.Append("</Key>");
            stringBuilder.Append("<Option>");
            stringBuilder.Append("<IncludeWarehouseTransfers>Y</IncludeWarehouseTransfers>");
            stringBuilder.Append("<IncludeSupplyChainTransfers>Y</IncludeSupplyChainTransfers>");
            stringBuilder.Append("<IncludeCompletedTransfers>Y</IncludeCompletedTransfers>");
            stringBuilder.Append("<IncludeZeroOutstandingQty>Y</IncludeZeroOutstandingQty>");
            stringBuilder.Append("<IncludeCompletedLines>Y</IncludeCompletedLines>");
            stringBuilder.Append("<IncludeTransactions>Y</IncludeTransactions>");
            stringBuilder.Append("<IncludeLotSerial>N</IncludeLotSerial>");
            stringBuilder.Append("<IncludeFifoBuckets>N</IncludeFifoBuckets>");
            stringBuilder.Append("<XslStylesheet/>");
            stringBuilder.Append("</Option>");
            stringBuilder.Append("</Query>");
            string str = GlobalInfo.SYSPRO.Query("INVQGT", stringBuilder.ToString());
            // The progress message is hidden before any dialog can appear.
            GlobalInfo.gblMessage.HideMessage();
            if (str.Length < 300)
                return true;
            MessageBox.Show("GIT Reference Exists", "Warehouse Transfers", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            this.tbReference.Focus();
            return false;
        }

        /// <summary>
        /// Runs the checks in order and returns false at the first one that fails, leaving the
        /// entries in place. Later steps read Post.Quantity, Post.Reference and
        /// Post.DestinationWarehouse after the checks for those fields, so do not reorder them.
        /// Returns true after a successful transfer or when a script ends the post.
        /// </summary>
        public override bool PerformPost() {
            // Resets the shared Post object so values from the previous item are not carried into
            // this one.
            Post.Clear();
            Post.RealTimeGL = this.bRealTime;
            Post.WhseTransferType = this.TransferType;
            // In restricted mode the warehouse comes from the setting and no field check runs.
            if (this.bWhseFlag)
                Post.Warehouse = this.sDefaultWhse;
            else if (!gmdlChecks.CheckWH(this.tbStdWhse))
                return false;
            if (!gmdlChecks.CheckStk(tbStdStock))
                return false;
            if (!gmdlChecks.CheckQty(this.tbQuantity.Multiplier, tbQuantity))
                return false;
            if (!gmdlChecks.CheckBin(tbBin))
                return false;
            if (!gmdlChecks.CheckLot(tbLot))
                return false;
            // The serial is added with Post.Quantity, which is read only after the quantity check
            // above.
            if (this.tbSerial.NotEmpty) {
                Post.AddSerial(this.tbSerial.Text, Post.Quantity);
            }
            if (!gmdlChecks.CheckRevRel(this.tbRev, this.tbRel))
                return false;
            // Out and Immediate need a destination warehouse; OutND and In skip it.
            if ((TransferType != gclsInfo.eWhseTransfer.eOutND && TransferType != gclsInfo.eWhseTransfer.eIn)) {
                if (this.bToWhseFlag)
                    Post.DestinationWarehouse = this.sDefaultToWhse;
                else if (!gmdlChecks.CheckDestinationWH(this.tbToWhse))
                    return false;
            }
            // Immediate and In both check a destination bin against the destination warehouse held
            // in Post.
            if ((TransferType == gclsInfo.eWhseTransfer.eImmediate || TransferType == gclsInfo.eWhseTransfer.eIn) && !gmdlChecks.CheckDestinationBin(this.tbToBin, Post.DestinationWarehouse))
                return false;
            if (!gmdlChecks.CheckRef(this.tbReference))
                return false;
            // The duplicate-GIT check runs only for Out with the option on and a non-empty
            // reference.
            if (this.TransferType == gclsInfo.eWhseTransfer.eOut && this.bCheckGITRef && Post.Reference.Length > 0 && !this.CheckGITReference())
                return false;
            if (!gmdlChecks.CheckNote(this.tbNote))
                return false;
            // For Out and Immediate, the pair is validated without touching the expense checkbox.
            // When the pair has a message and the user presses OK, the first attempt still stops
            // here with bWhseTransChecked set. The next attempt for the same pair skips the
            // message and continues.
            if (TransferType != gclsInfo.eWhseTransfer.eIn && TransferType != gclsInfo.eWhseTransfer.eOutND) {
                if (this.CheckTransfers(false))
                    return false;
                if (GlobalInfo.WhseTransfers.Msg.Length > 0) {
                    if (this.CheckMessage())
                        return false;
                    if (!this.bWhseTransChecked) {
                        this.bWhseTransChecked = true;
                        return false;
                    }
                }
            }
            // A true result from RunTest stops the post.
            if (Post.RunTest(this.tbReference, this.tbNote))
                return false;
            if (!this.PostVerify())
                return false;
            // When a script ends the post, the item fields are cleared and no transfer is
            // performed.
            if (this.ScriptResponse == Post.ScriptActionResponse.EndPost) {
                this.Clear(false);
                return true;
            }
            // The GtrReference return is requested only when DisplayGIT is on. It is shown after
            // the post if non-empty.
            if (this.bDisplayGIT)
                Post.AddReturn("GtrReference");
            Post.PerformWhseTransfer();
            // On a post error the entries are kept and focus goes back to the first field so the
            // user can correct them.
            if (Window.mBoxPostError()) {
                this.cChain.SetFirstFocus();
                return false;
            }
            string returnValue = Post.GetReturnValue("GtrReference");
            if (!string.IsNullOrEmpty(returnValue))
                Window.mBox("GIT Reference : " + returnValue);
            Post.Bin = string.Empty;
            gmdlBins.UpdateSerialLocation();
            // The follow-up expense runs only for Immediate transfers when the checkbox exists and
            // is ticked.
            if (this.cbExpense != null && this.cbExpense.Checked && this.TransferType == gclsInfo.eWhseTransfer.eImmediate)
                this.ExpenseAfterTransfer();
            // A partial clear keeps the warehouses and mode for the next item.
            this.Clear(false);
            this.cChain.LastVisible = true;
            return true;
        }

        /// <summary>
        /// Checks the destination warehouse and bin fields with the source-side checks, then calls
        /// PerformINVTME. Returns false without posting if either check fails.
        /// </summary>
        private bool ExpenseAfterTransfer() {
            bool flag = false;
            if (!gmdlChecks.CheckWH(this.tbToWhse))
                return flag;
            if (!gmdlChecks.CheckBin(tbToBin))
                return flag;
            Post.PerformINVTME();
            return true;
        }

        /// <summary>
        /// Stops if StartLoad fails. Otherwise it reads the settings, works out permissions and the
        /// starting mode, then creates the fields in entry order and wires the chain events.
        /// </summary>
        private void frm_Load(object sender, EventArgs e) {
            if (!this.StartLoad())
                return;
            this.sDefaultWhse = GlobalInfo.Info.FindInfoString("DefaultWhse", string.Empty, this.EProgram);
            this.bWhseFlag = GlobalInfo.Info.IsValue("Restrict", "WhseFlag", string.Empty, this.EProgram);
            this.sDefaultToWhse = GlobalInfo.Info.FindInfoString("DefaultToWhse", string.Empty, this.EProgram);
            this.bToWhseFlag = GlobalInfo.Info.IsValue("Restrict", "ToWhseFlag", string.Empty, this.EProgram);
            this.bRealTime = GlobalInfo.Info.IsYes("RealTimeInv");
            this.bCheckGITRef = GlobalInfo.Info.IsYes("CheckGITRef", string.Empty, GlobalInfo.gblProgram);
            this.bDisplayGIT = GlobalInfo.Info.IsYes("DisplayGIT", string.Empty, GlobalInfo.gblProgram);
            this.bDisplayDefault = GlobalInfo.Info.IsYes("DisplayDefault", string.Empty, GlobalInfo.gblProgram);
            this.sReportCode = GlobalInfo.Info.FindInfoString("ReportCode", string.Empty, this.EProgram);
            // Each mode has its own authorization, and Authorized(6) also grants it. In
            // additionally requires GIT to be off.
            this.allowOut = GlobalInfo.Info.Authorized(23) || GlobalInfo.Info.Authorized(6);
            this.allowImmediate = GlobalInfo.Info.Authorized(24) || GlobalInfo.Info.Authorized(6);
            this.allowOutND = GlobalInfo.Info.Authorized(25) || GlobalInfo.Info.Authorized(6);
            this.allowIn = (GlobalInfo.Info.Authorized(26) || GlobalInfo.Info.Authorized(6)) && !GlobalInfo.Info.GIT;
            this.allowed = 0;
            if (this.allowOut)
                ++this.allowed;
            if (this.allowImmediate)
                ++this.allowed;
            if (this.allowOutND)
                ++this.allowed;
            if (this.allowIn)
                ++this.allowed;
            // If the configured mode is not permitted, the first allowed mode in the order Out,
            // Immediate, OutND, In is used. For example, with Out denied and Immediate allowed,
            // the form starts in Immediate. With none allowed, it falls through to In.
            this.TransferType = GlobalInfo.Info.TransferMethod;
            bool flag = false;
            switch (this.TransferType) {
                case gclsInfo.eWhseTransfer.eOut:
                    flag = !this.allowOut;
                    break;
                case gclsInfo.eWhseTransfer.eImmediate:
                    flag = !this.allowImmediate;
                    break;
                case gclsInfo.eWhseTransfer.eOutND:
                    flag = !this.allowOutND;
                    break;
                case gclsInfo.eWhseTransfer.eIn:
                    flag = !this.allowIn;
                    break;
            }
            if (flag)
                this.TransferType = !this.allowOut ? (!this.allowImmediate ? (!this.allowOutND ? gclsInfo.eWhseTransfer.eIn : gclsInfo.eWhseTransfer.eOutND) : gclsInfo.eWhseTransfer.eImmediate) : gclsInfo.eWhseTransfer.eOut;
            // Buttons are created only for permitted modes, so the others stay null. That is why
            // CheckTransfers tests rbWhseImmediate and rbWhseOut for null.
            if (this.allowed > 1) {
                Panel panel = this.cChain.CreatePanel("RB");
                if (this.allowOut) {
                    this.rbWhseOut = this.cChain.CreateRB(panel, "WhseOut", "Out");
                    this.rbWhseOut.CheckedChanged += new EventHandler(this.rbWhseOut_CheckedChanged);
                }
                if (this.allowImmediate) {
                    this.rbWhseImmediate = this.cChain.CreateRB(panel, "WhseImmed", "Immediate");
                    this.rbWhseImmediate.CheckedChanged += new EventHandler(this.rbWhseImmediate_CheckedChanged);
                }
                if (this.allowOutND) {
                    this.rbWhseOutND = this.cChain.CreateRB(panel, "WhseOutND", "Out (No Dest)");
                    this.rbWhseOutND.CheckedChanged += new EventHandler(this.rbWhseOutND_CheckedChanged);
                }
                if (this.allowIn) {
                    this.rbWhseIn = this.cChain.CreateRB(panel, "WhseIn", "In");
                    this.rbWhseIn.CheckedChanged += new EventHandler(this.rbWhseIn_CheckedChanged);
                }
            }
            // In serial-first mode the serial field comes before the warehouse field.
            if (GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eSerial) {
                this.tbSerial = this.cChain.CreateTB(eFieldType.Serial);
                if (this.bWhseFlag)
                    this.cChain.AddLastButton((Panel)this.tbSerial.Parent);
            }
            // tbStdWhse stays null in restricted mode, and every reader then falls back to
            // sDefaultWhse.
            if (!this.bWhseFlag) {
                this.tbStdWhse = this.cChain.CreateTB(eFieldType.Warehouse);
                this.cChain.AddLastButton((Panel)this.tbStdWhse.Parent);
                this.tbStdWhse.LostFocus += new EventHandler(this.tbWh_LostFocus);
            }
            this.tbStdStock = this.cChain.CreateStockCode();
            if (this.bWhseFlag && GlobalInfo.Info.FirstScan == gclsInfo.eFirstScan.eNone)
                this.cChain.AddLastButton((Panel)this.tbStdStock.Parent);
            this.tbQuantity = this.cChain.CreateQty();
            this.tbStdStock.Qty = this.tbQuantity;
            this.cChain.DirectBinCode = false;
            if (GlobalInfo.Info.Bins)
                this.tbBin = this.cChain.CreateTB(eFieldType.Bin);
            // The serial field is created here only if serial-first mode did not create it above.
            if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eSerial)
                this.tbSerial = this.cChain.CreateTB(eFieldType.Serial);
            this.tbLot = this.cChain.CreateTB(eFieldType.Lot);
            this.cChain.AddRevRel(ref this.tbRev, ref this.tbRel);
            // Assigning through the property also hooks tbToWh_Validating.
            if (!this.bToWhseFlag) {
                this.tbToWhse = this.cChain.CreateTB(eFieldType.Warehouse, "ToWhse", "To Whse:");
                this.tbToWhse.LostFocus += new EventHandler(this.tbToWh_LostFocus);
            }
            if (GlobalInfo.Info.Bins)
                this.tbToBin = this.cChain.CreateTB(eFieldType.Bin, "ToBin", "To Bin:");
            this.tbReference = this.cChain.CreateTB(eFieldType.Reference);
            this.tbNote = this.cChain.CreateTB(eFieldType.Notation);
            // The expense option appears only when the setting is exactly "Allow", and it starts
            // unchecked.
            if (GlobalInfo.Info.FindInfoString("Expense", string.Empty, GlobalInfo.gblProgram) == "Allow") {
                this.cbExpense = this.cChain.CreateCB("Expense", "Expense after transfer");
                this.cbExpense.Checked = false;
            }
            if (!string.IsNullOrEmpty(this.sReportCode))
                this.btnReport = this.cChain.CreateBTN("Report", "Report", new EventHandler(this.btnReport_Click));
            this.Controls.Add(this.cChain.AddButtons());
            this.cChain.AutoPost = GlobalInfo.Info.IsYes("AutoPost", string.Empty, this.EProgram);
            this.bCheckSerialSetWhse = GlobalInfo.Info.IsNotNo("SerialFirstWhse", string.Empty, this.EProgram);
            this.cChain.CheckSerialSetBin = GlobalInfo.Info.IsNotNo("SerialFirstBin", string.Empty, this.EProgram);
            // Applies the starting mode's field enabling without clearing.
            this.AfterTransferTypeChanged(false);
            gmdlMenus.AddQueries(this);
            gmdlMenus.AddModules(this);
            gmdlMenus.AddHelp(this);
            gmdlMenus.AddContextMenu(this);
            this.imgSignal = NetworkStatus.CreateImage();
            this.Controls.Add(imgSignal);
            this.bMaximized = Window.Restore(this);
            this.cChain.FunctionKey += new ControlChain.FunctionKeyEventHandler(this.cChain_FunctionKey);
            this.cChain.CREvent += new ControlChain.CREventEventHandler(this.HandleCR);
            this.cChain.DirectCode += new ControlChain.DirectCodeEventHandler(this.CheckCode);
            this.Activated += new EventHandler(this.frm_Activated);
            // Runs the activation handler once now, in addition to later Activated events.
            this.frm_Activated(sender, e);
        }

        /// <summary>
        /// Only with GIT on: relabels the reference field's caption, which is the first control in
        /// its parent panel. Out mode shows "GTR Ref."; other modes show "Reference".
        /// </summary>
        private void SetWhseLabels() {
            if (!GlobalInfo.Info.GIT)
                return;
            this.tbReference.Parent.Controls[0].Text = GlobalInfo.Translation.Translate((this.TransferType != gclsInfo.eWhseTransfer.eOut) ? "Reference" : "GTR Ref.") + ":";
        }

        /// <summary>
        /// CheckedChanged fires on both the button losing selection and the one gaining it, so only
        /// the newly checked button changes the mode. The same applies to the three handlers below.
        /// </summary>
        private void rbWhseOut_CheckedChanged(object sender, EventArgs e) {
            if (!this.rbWhseOut.Checked)
                return;
            this.TransferType = gclsInfo.eWhseTransfer.eOut;
            this.AfterTransferTypeChanged(true);
        }

        private void rbWhseOutND_CheckedChanged(object sender, EventArgs e) {
            if (!this.rbWhseOutND.Checked)
                return;
            this.TransferType = gclsInfo.eWhseTransfer.eOutND;
            this.AfterTransferTypeChanged(true);
        }

        private void rbWhseImmediate_CheckedChanged(object sender, EventArgs e) {
            if (!this.rbWhseImmediate.Checked)
                return;
            this.TransferType = gclsInfo.eWhseTransfer.eImmediate;
            this.AfterTransferTypeChanged(true);
        }

        private void rbWhseIn_CheckedChanged(object sender, EventArgs e) {
            if (!this.rbWhseIn.Checked)
                return;
            this.TransferType = gclsInfo.eWhseTransfer.eIn;
            this.AfterTransferTypeChanged(true);
        }

        /// <summary>
        /// Resets the mode-dependent flags, then applies the mode: OutND and In disable the
        /// to-warehouse field, Immediate enables the to-bin field (when bins are in use) and the
        /// expense checkbox, and In allows zero serial checks. Radio handlers pass true to force a
        /// full Clear; load passes false.
        /// </summary>
        private void AfterTransferTypeChanged(bool CallClear) {
            this.bExpense = false;
            this.bToWhEnabled = true;
            this.bToBinEnabled = false;
            this.SetWhseLabels();
            this.cChain.CheckSerialZeroOK = false;
            switch (this.TransferType) {
                case gclsInfo.eWhseTransfer.eOut:
                    this.bExpense = false;
                    break;
                case gclsInfo.eWhseTransfer.eOutND:
                    this.bToWhEnabled = false;
                    break;
                case gclsInfo.eWhseTransfer.eImmediate:
                    this.bToBinEnabled = GlobalInfo.Info.Bins;
                    this.bExpense = true;
                    break;
                case gclsInfo.eWhseTransfer.eIn:
                    this.bToWhEnabled = false;
                    this.cChain.CheckSerialZeroOK = true;
                    break;
            }
            // The field background is reapplied after each Enabled change.
            if (this.tbToWhse != null) {
                this.tbToWhse.Enabled = this.bToWhEnabled;
                Window.SetFieldBkgrd(tbToWhse);
            }
            if (this.tbToBin != null) {
                this.tbToBin.Enabled = this.bToBinEnabled;
                Window.SetFieldBkgrd(tbToBin);
            }
            if (this.cbExpense != null)
                this.cbExpense.Enabled = this.bExpense;
            if (!CallClear)
                return;
            this.Clear(true);
        }

        /// <summary>
        /// Serial-first mode only. Once a warehouse is entered and the quantity is still empty, the
        /// quantity is filled from Scan.Warehouses for that warehouse. Focus is then reset even if
        /// the warehouse is not in the dictionary.
        /// </summary>
        private void tbWh_LostFocus(object sender, EventArgs e) {
            if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eSerial || string.IsNullOrEmpty(this.tbStdWhse.Text) || !string.IsNullOrEmpty(this.tbQuantity.Text) || Scan.Warehouses == null)
                return;
            if (Scan.Warehouses.ContainsKey(this.tbStdWhse.Text))
                this.tbQuantity.Text = Scan.Warehouses[this.tbStdWhse.Text].ToString();
            this.cChain.FirstFocus(true);
            this.cChain.ForceFocus();
        }

        /// <summary>
        /// Refreshes the to-bin field for the chosen warehouse and moves focus to it when it is
        /// enabled and still empty.
        /// </summary>
        private void tbToWh_LostFocus(object sender, EventArgs e) {
            if (this.tbToBin == null)
                return;
            this.cChain.CheckBinsByWhse(tbToWhse, tbToBin);
            if (!this.tbToBin.Enabled || !string.IsNullOrEmpty(this.tbToBin.Text))
                return;
            this.cChain.ForceFocus(tbToBin);
        }

        /// <summary>
        /// Acts only on Enter in this form's to-warehouse field. If both warehouses are filled and
        /// the pair is blocked, it empties the to-warehouse field and sets MoveFocus false so the
        /// cursor stays there.
        /// </summary>
        private void HandleCR(object sender, ref bool MoveFocus) {
            if (!(gmdlMain.CurrentForm == this.Name && ((Control)sender).Name == "tbToWhse"))
                return;
            string str1 = this.sDefaultWhse;
            if (this.tbStdWhse != null)
                str1 = this.tbStdWhse.Text;
            string str2 = str1;
            if (str2.Length == 0 || this.tbToWhse.Text.Length == 0 || !this.CheckTransfers())
                return;
            this.tbToWhse.Text = string.Empty;
            MoveFocus = false;
        }

        /// <summary>
        /// This overload also updates the expense checkbox from the pair's rule.
        /// </summary>
        private bool CheckTransfers() {
            return this.CheckTransfers(true);
        }

        /// <summary>
        /// Returns true when the transfer must be blocked. No rule for the pair returns false, so
        /// it is allowed. A rule that disallows the pair shows a message. An allowed rule may set
        /// the expense checkbox, then checks the Immediate and Out flags, but only when those radio
        /// buttons exist and are checked.
        /// </summary>
        private bool CheckTransfers(bool SetExpense) {
            // Defaults stand in for any warehouse field that was not created.
            string Warehouse = this.sDefaultWhse;
            string ToWarehouse = this.sDefaultToWhse;
            if (this.tbStdWhse != null)
                Warehouse = this.tbStdWhse.Text;
            if (this.tbToWhse != null)
                ToWarehouse = this.tbToWhse.Text;
            if (GlobalInfo.WhseTransfers.Lookup(Warehouse, ToWarehouse)) {
                if (GlobalInfo.WhseTransfers.Allowed) {
                    if (this.cbExpense != null & SetExpense) {
                        switch (GlobalInfo.WhseTransfers.ExpenseFlag) {
                            case gclsWhseTrans.eExpenseFlag.Allowed:
                                this.cbExpense.Enabled = true;
                                break;
                            case gclsWhseTrans.eExpenseFlag.Auto:
                                this.cbExpense.Enabled = true;
                                this.cbExpense.Checked = true;
                                break;
                            case gclsWhseTrans.eExpenseFlag.NotAllowed:
                                this.cbExpense.Enabled = false;
                                this.cbExpense.Checked = false;
                                break;
                        }
                    }
                    if (this.rbWhseImmediate != null && this.rbWhseImmediate.Checked && !GlobalInfo.WhseTransfers.Immediate) {
                        MessageBox.Show("Immediate transfers from warehouse " + Warehouse + " to " + ToWarehouse + " are not allowed.", "Warehouse Transfers", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        return true;
                    }
                    else if (this.rbWhseOut != null && this.rbWhseOut.Checked && !GlobalInfo.WhseTransfers.Out) {
                        MessageBox.Show("Transfers out from warehouse " + Warehouse + " to " + ToWarehouse + " are not allowed.", "Warehouse Transfers", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        return true;
                    }
                }
                else {
                    MessageBox.Show("Transfers from warehouse " + Warehouse + " to " + ToWarehouse + " are not allowed.", "Warehouse Transfers", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the user cancels the pair's message.
        /// </summary>
        private bool CheckMessage() {
            string Warehouse1 = this.sDefaultWhse;
            string Warehouse2 = this.sDefaultToWhse;
            if (this.tbStdWhse != null)
                Warehouse1 = this.tbStdWhse.Text;
            if (this.tbToWhse != null)
                Warehouse2 = this.tbToWhse.Text;
            // The same pair, already confirmed, is not asked about again.
            if ((Warehouse1 == this.sFromWhse && Warehouse2 == this.sToWhse) && this.bWhseTransChecked)
                return false;
            // A pair with no message counts as confirmed straight away.
            if (GlobalInfo.WhseTransfers.Msg.Length == 0)
                this.bWhseTransChecked = true;
            else if (MessageBoxF.Show(GlobalInfo.WhseTransfers.Msg, "Warehouse Transfers", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
                return true;
            this.sFromWhse = Warehouse1;
            this.sToWhse = Warehouse2;
            return false;
        }

        private void tbWH_Validating(object sender, CancelEventArgs e) {
            string Warehouse = this.sDefaultWhse;
            string ToWarehouse = this.sDefaultToWhse;
            if (this.tbStdWhse != null)
                Warehouse = this.tbStdWhse.Text;
            if (this.tbToWhse != null)
                ToWarehouse = this.tbToWhse.Text;
            if (Warehouse.Length == 0 || ToWarehouse.Length == 0)
                return;
            e.Cancel = this.CheckTransfers();
            if (!e.Cancel)
                return;
            this.tbStdWhse.Text = string.Empty;
        }

        /// <summary>
        /// Returns without checking if either warehouse is empty. Equal warehouses only show an
        /// error. A blocked pair cancels validation and clears the field. Otherwise, with
        /// DisplayDefault on and a stock code entered, it looks up whether the destination uses
        /// bins and, if so, fetches the stock's DefaultBin for that warehouse into the to-bin
        /// field.
        /// </summary>
        private void tbToWh_Validating(object sender, CancelEventArgs e) {
            string Warehouse = this.sDefaultWhse;
            string ToWarehouse = this.sDefaultToWhse;
            if (this.tbStdWhse != null)
                Warehouse = this.tbStdWhse.Text;
            if (this.tbToWhse != null)
                ToWarehouse = this.tbToWhse.Text;
            if (string.IsNullOrEmpty(Warehouse) || string.IsNullOrEmpty(ToWarehouse))
                return;
            if (Warehouse == ToWarehouse) {
                Window.mBoxError("From and to warehouses must be different!");
            }
            else {
                e.Cancel = this.CheckTransfers();
                if (e.Cancel) {
                    this.tbToWhse.Text = string.Empty;
                }
                else {
                    if (!this.bDisplayDefault || this.tbToWhse.Text.Length == 0 || this.tbStdStock.Text.Length == 0)
                        return;
                    GlobalInfo.WhseLookup.Lookup(this.tbToWhse.Text);
                    if (!GlobalInfo.WhseLookup.Bins)
                        return;
                    GlobalInfo.gblMessage.ShowMessage("Looking up Default Bin");
                    this.tbToBin.Text = Post.COMFCH("InvWarehouse", "DefaultBin", this.tbStdStock.Text, "N", this.tbToWhse.Text);
                    GlobalInfo.gblMessage.HideMessage();
                }
            }
        }

        /// <summary>
        /// Handles only "B" codes while the form is active. A scan fills the from-bin when it is
        /// empty or the to-bin is disabled, otherwise the to-bin. For example: the first scan fills
        /// from-bin and moves to to-bin; the second fills to-bin and moves to serial, or to lot in
        /// serial-first mode. Other codes are marked invalid, and Collect is always false.
        /// </summary>
        private void CheckCode(string Code, string InputInfo, ref bool Valid, ref bool Collect) {
            if (!this.bActive)
                return;
            Valid = true;
            if (Code == "B") {
                if (this.tbBin.Text.Length == 0 || !this.tbToBin.Enabled) {
                    this.tbBin.Text = InputInfo;
                    this.cChain.ForceFocus(tbToBin);
                }
                else {
                    this.tbToBin.Text = InputInfo;
                    if (GlobalInfo.Info.FirstScan != gclsInfo.eFirstScan.eSerial) {
                        this.cChain.ForceFocus(tbSerial);
                    }
                    else {
                        this.cChain.ForceFocus(tbLot);
                    }
                }
            }
            else {
                Valid = false;
            }
            Collect = false;
        }

        /// <summary>
        /// Prints the configured report through PerformEDISCL with label type REPORT and shows any
        /// posting error.
        /// </summary>
        private void btnReport_Click(object sender, EventArgs e) {
            if (string.IsNullOrEmpty(this.sReportCode))
                return;
            Post.LabelType = "REPORT";
            Post.LabelCode = this.sReportCode;
            Post.PerformEDISCL();
            Window.mBoxPostError();
        }

        /// <summary>
        /// F4 with a stock code opens the recommended-bin query for the from-warehouse, or the
        /// default warehouse when there is no field. It does nothing if the warehouse is blank; a
        /// selection is written into the to-bin field.
        /// </summary>
        private void cChain_FunctionKey(Keys Key) {
            if (Key != Keys.F4 || this.tbStdStock.Empty)
                return;
            string str = this.sDefaultWhse;
            if (this.tbStdWhse != null)
                str = this.tbStdWhse.Text.Trim();
            if (string.IsNullOrEmpty(str))
                return;
            My.MyProject.Forms.gfrmQuery.QueryType = gfrmQuery.eQueryType.RecommendedBin;
            My.MyProject.Forms.gfrmQuery.LookupCode = this.tbStdStock.Text;
            My.MyProject.Forms.gfrmQuery.Warehouse = str;
            My.MyProject.Forms.gfrmQuery.AcceptResponse = true;
            My.MyProject.Forms.gfrmQuery.ShowDialog();
            if (My.MyProject.Forms.gfrmQuery.Selected.Length <= 0)
                return;
            this.tbToBin.Text = My.MyProject.Forms.gfrmQuery.Selected;
        }
    }
}
