/*
 * Abstract base for the data-entry forms: it builds the shared child controls, sends queued scans
 * to the right receiver and provides clearing, list, verify and license-plate field helpers for
 * subclasses. StartLoad must run first, since it creates the message, input and web panels and the
 * ControlChain that nearly every other method uses. EndLoad then adds buttons and menus, runs the
 * Setup script action, applies any Translate and Hide captions from the script document, and hooks
 * Activated. The chain raises Post, Reset, Close and Last events, which are handled here; Post
 * runs the subclass's PerformPost. On activation the form reruns SetupForm when the global
 * settings timestamp has changed, and it reapplies per-field defaults.
 */
#region using

using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using SelbeNo.myControls;

#endregion using

namespace SelbeNo
{
	public abstract class DirectForm : FormBase
	{
		/// <summary>
		/// Holds the settings timestamp last applied through SetupForm; frm_Activated reruns setup
		/// whenever GlobalInfo.gblLastSettingsUpdate differs from it.
		/// </summary>
		protected DateTime frmSetup = DateTime.MinValue;
		/// <summary>
		/// bInActivate blocks re-entry into frm_Activated and makes frm_Deactivate ignore events
		/// raised during activation; bActive gates the resize handlers so they do nothing until the
		/// form has been activated.
		/// </summary>
		protected bool bInActivate, bActive;
		// Variables
		protected gcntlMsg msg;
		protected gcntlWeb showLast;
		protected gcntlInput Input;
		/// <summary>
		/// frmLoaded makes StartLoad run its body once; bMaximized is set by Window.Restore and
		/// passed by ref to Window.Save on resize.
		/// </summary>
		protected bool frmLoaded, bMaximized;
		protected bool RealTime;
		protected string DefaultReference, DefaultNote;
		protected Post.ScriptActionResponse ScriptResponse;

		// Standard Fields
		protected myTextbox tbStdWhse;
		protected StockTextBox tbStdStock;
		protected QuantityTextBox tbQuantity;
		protected myTextbox tbBin, tbLot, tbSerial, tbInspectionReference;
		protected myTextbox tbNote;
		protected myTextbox tbJob, tbOperation, tbPO, tbSO;
		protected myTextbox tbLP, tbLPParent;
		/// <summary>
		/// The setter removes the handler from the old checkbox before it hooks the new one, so
		/// reassigning never leaves a handler on a replaced control or subscribes it twice.
		/// </summary>
		protected virtual CheckBox cbCreateParent
		{
			get
			{
				return withEventsField_cbCreateParent;
			}
			set
			{
				if (withEventsField_cbCreateParent != null)
				{
					withEventsField_cbCreateParent.CheckStateChanged -= cbCreateParent_CheckStateChanged;
				}
				withEventsField_cbCreateParent = value;
				if (withEventsField_cbCreateParent != null)
				{
					withEventsField_cbCreateParent.CheckStateChanged += cbCreateParent_CheckStateChanged;
				}
			}
		}
		private CheckBox withEventsField_cbCreateParent;
		protected myTextbox tbLPNewParent;
		protected ListBox lbList;
		/// <summary>
		/// ClearList, ClearWH and ClearBin default to true; a subclass sets one to false to keep
		/// the list, warehouse or bin when Clear runs.
		/// </summary>
		protected bool ClearList = true;
		protected bool ClearWH = true;
		protected bool ClearBin = true;
		protected CheckBox cbReprint;
		/// <summary>
		/// GLCheck compares this against "UseRefLookup" or "UseNoteLookup"; any other value,
		/// including empty, turns G/L lookup validation off.
		/// </summary>
		protected string GLOption = string.Empty;
		protected myTextbox tbScrapCode;
		protected QuantityTextBox tbScrapQty;
		protected myTextbox tbMaterialCode, tbMaterialBin;
		protected QuantityTextBox tbMaterialQty;
		protected myTextbox tbReference;
		protected myTextbox tbLabelCode;
		protected myTextbox tbLabelQty;
		protected myTextbox tbExtra1, tbExtra2, tbExtra3, tbExtra4, tbExtra5;
		protected PictureBox imgSignal;
		private ControlChain withEventsField_cChain;
		/// <summary>
		/// Assigned in StartLoad; the setter wires the chain's Post, Reset, Close and Last events
		/// to this form's handlers and unhooks them from any previous chain.
		/// </summary>
		protected virtual ControlChain cChain
		{
			get
			{
				return withEventsField_cChain;
			}
			set
			{
				if (withEventsField_cChain != null)
				{
					withEventsField_cChain.Post -= cChain_Post;
					withEventsField_cChain.Reset -= cChain_Reset;
					withEventsField_cChain.Close -= cChain_Close;
					withEventsField_cChain.Last -= Last_Click;
				}
				withEventsField_cChain = value;
				if (withEventsField_cChain != null)
				{
					withEventsField_cChain.Post += cChain_Post;
					withEventsField_cChain.Reset += cChain_Reset;
					withEventsField_cChain.Close += cChain_Close;
					withEventsField_cChain.Last += Last_Click;
				}
			}
		}
		/// <summary>
		/// Defaults to false, so Clear leaves the stock field alone unless a subclass turns this
		/// on.
		/// </summary>
		protected bool ClearStock;
		protected enum eLPCheck
		{
			None = 0,
			Check = 1,
			Post = 2,
			Block = 3
		}
		protected eLPCheck LPCheck;
		/// <summary>
		/// Maps the text setting "Check", "Post" or "None" to the enum; any other answer, including
		/// "Block", falls back to Default, so Block can only come from the argument.
		/// </summary>
		protected void SetLPCheck(eLPCheck Default)
		{
			string Ans = GlobalInfo.Info.FindIfExists("Check", string.Empty, EProgram, "Check");
			switch (Ans)
			{
				case ("Check"):
					{
						LPCheck = eLPCheck.Check;
						break;
					}
				case ("Post"):
					{
						LPCheck = eLPCheck.Post;
						break;
					}
				case ("None"):
					{
						LPCheck = eLPCheck.None;
						break;
					}
				default:
					{
						LPCheck = Default;
						break;
					}
			}
		}
		protected enum eLabelFlag
		{
			NotRequired = 0,
			Ask = 1,
			Fixed = 2
		}
		protected eLabelFlag LabelFlag;
		protected string LabelCode;
		/// <summary>
		/// Maps the LabelFlag setting the same way, with unknown values taking Default; LabelCode
		/// is read whatever the flag turns out to be.
		/// </summary>
		protected void SetLabelFlagandCode(eLabelFlag Default)
		{
			switch (GlobalInfo.Info.FindInfoString("LabelFlag", string.Empty, EProgram))
			{
				case ("Fixed"):
					{
						LabelFlag = eLabelFlag.Fixed;
						break;
					}
				case ("Ask"):
					{
						LabelFlag = eLabelFlag.Ask;
						break;
					}
				case ("NotRequired"):
					{
						LabelFlag = eLabelFlag.NotRequired;
						break;
					}
				default:
					{
						LabelFlag = Default;
						break;
					}
			}
			LabelCode = GlobalInfo.Info.FindInfoString("LabelCode", string.Empty, EProgram);
		}
		/// <summary>
		/// Called from frm_Activated when settings have changed; it rebuilds the chain for this
		/// program and then clears every field through Clear().
		/// </summary>
		internal virtual void SetupForm()
		{
			cChain.SetupForm(EProgram);
			Clear();
		}
		/// <summary>
		/// Hands the current defaults to the chain and reads back the chain's values, so the chain
		/// can replace what the form held.
		/// </summary>
		internal void CheckSettings()
		{
			cChain.SetDefaultSettings(DefaultReference, DefaultNote);
			DefaultReference = cChain.CommonParameters.RefValue;
			DefaultNote = cChain.CommonParameters.NoteValue;
		}
		/// <summary>
		/// Each ClearTB overload tolerates null, because most fields exist only when a subclass
		/// creates them.
		/// </summary>
		internal void ClearTB(myTextbox tb)
		{
			if (tb != null)
				tb.Clear();
		}
		internal void ClearTB(myTextbox tb, string Default)
		{
			if (tb != null)
				tb.Text = Default;
		}
		/// <summary>
		/// Clears first and then writes Default only when SetDefault is true; with false the box is
		/// left empty.
		/// </summary>
		internal void ClearTB(myTextbox tb, string Default, bool SetDefault)
		{
			if (tb != null)
			{
				tb.Clear();
				if (SetDefault == true)
				{
					tb.Text = Default;
				}
			}
		}
		internal virtual void Clear()
		{
			Clear(true);
		}
		/// <summary>
		/// With ClearAll the SO, PO and Job fields and the chain notice are cleared, and reference
		/// and note are always reset; with false those are kept, and reference and note are reset
		/// only when the chain's RefReset or NoteReset flag is set.
		/// </summary>
		internal virtual void Clear(bool ClearAll)
		{
			if (ClearStock)
			{
				ClearTB(tbStdStock);
			}

			if (ClearAll)
			{
				ClearTB(tbSO);
				ClearTB(tbPO);
				ClearTB(tbJob);
				cChain.Notice = string.Empty;
			}
			if (tbQuantity != null)
			{
				tbQuantity.Clear();
			}
			if (ClearBin)
			{
				ClearTB(tbBin);
			}
			ClearTB(tbLot);
			ClearTB(tbSerial);
			ClearTB(tbOperation);
			if (ClearWH)
			{
				ClearTB(tbStdWhse);
			}
			ClearTB(tbScrapCode);
			ClearTB(tbScrapQty);
			ClearTB(tbMaterialCode);
			ClearTB(tbMaterialBin);
			ClearTB(tbMaterialQty);
			if (lbList != null && ClearList)
				lbList.Items.Clear();
			ClearTB(tbLabelCode);
			if (tbLabelQty != null)
			{
				// The label quantity is reset to 1 rather than left empty.
				tbLabelQty.Clear();
				tbLabelQty.Text = "1";
			}
			ClearTB(tbInspectionReference);
			ClearTB(tbLPMaster1);
			ClearTB(tbLPMaster2);
			ClearTB(tbLPMaster3);
			ClearTB(tbLPMaster4);
			ClearTB(tbLPMaster5);
			ClearTB(tbLPItem1);
			ClearTB(tbLPItem2);
			ClearTB(tbLPItem3);
			ClearTB(tbLPItem4);
			ClearTB(tbLPItem5);
			ClearNoteAndReference(ClearAll);
		}
		/// <summary>
		/// Reads RefValue and NoteValue from the chain again on each reset, so DefaultReference and
		/// DefaultNote follow the chain's current parameters.
		/// </summary>
		internal void ClearNoteAndReference(bool ClearAll)
		{
			if (tbReference != null)
			{
				if (ClearAll || cChain.CommonParameters.RefReset)
				{
					DefaultReference = cChain.CommonParameters.RefValue;
					tbReference.Text = DefaultReference;
				}
			}
			if (tbNote != null)
			{
				if (ClearAll || cChain.CommonParameters.NoteReset)
				{
					DefaultNote = cChain.CommonParameters.NoteValue;
					tbNote.Text = DefaultNote;
				}
			}
		}
		internal virtual void LocalResize()
		{
		}
		internal virtual void UpdateAfterLBRemove(int Position)
		{
		}
		/// <summary>
		/// Declared with new, so it replaces the base Start only when called through a DirectForm
		/// reference; it fixes 96 DPI scaling, a 240 by 294 client area and the name "frm" plus
		/// FormName.
		/// </summary>
		public new void Start(string FormName, string FormText)
		{
			/*This needs to be here */
			this.AutoScaleDimensions = new System.Drawing.SizeF(96, 96);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.Window;
			ClientSize = new System.Drawing.Size(240, 294);
			this.Name = "frm" + FormName;
			this.Text = FormText;
			this.AutoScroll = false;
			this.ResumeLayout(false);
		}
		protected delegate void CallResizeList();
		/// <summary>
		/// Drains the global scan queue; Input.Active is checked again for each scan, so a scan
		/// that closes the input panel sends the next one to the chain. ProcessingScans is reset in
		/// finally, so an exception cannot leave it set.
		/// </summary>
		internal override void ProcessScans()
		{
			ProcessingScans = true;
			try
			{
				while (GlobalInfo.gblScans.Count > 0)
				{
					bool TestingInputPanel = false;
					if (Input != null)
					{
						if (Input.Active == true)
						{ // we are testing the input panel
							TestingInputPanel = true;
						}
					}
					if (TestingInputPanel == true)
					{
						Input.Accept(GlobalInfo.gblScans.Dequeue());
					}
					else
					{
						cChain.ProcessInput(GlobalInfo.gblScans.Dequeue());
					}
				}
			}
			finally
			{
				ProcessingScans = false;
			}
		}
		/// <summary>
		/// Releases the stored window size for this form before the base disposal runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			Window.ReleaseFormSize(this);
			base.Dispose(disposing);
		}
		/// <summary>
		/// Returns false if the form is already loaded so the caller can skip building controls.
		/// The hidden panels are added to Controls before Setup is called, and assigning cChain
		/// wires its events through the property setter.
		/// </summary>
		internal bool StartLoad()
		{
			if (frmLoaded)
				return false;
			frmLoaded = true;
			Window.GlobalFormSetup(this);
			msg = new gcntlMsg();
			msg.Visible = false;
			this.Controls.Add(msg);
			msg.Setup();
			Input = new gcntlInput();
			Input.Visible = false;
			this.Controls.Add(Input);
			Input.Setup();
			showLast = new gcntlWeb();
			showLast.Visible = false;
			this.Controls.Add(showLast);
			showLast.Setup();
			cChain = new ControlChain(this);
			this.Controls.Add(cChain.CreateMainPanel());
			return true;
		}
		/// <summary>
		/// Needs StartLoad to have created cChain; button panel is added only if the chain has not
		/// made one already.
		/// </summary>
		internal void EndLoad()
		{
			if (cChain.PanelBtns == null)
				this.Controls.Add(cChain.AddButtons());
			gmdlMenus.AddQueries(this);
			gmdlMenus.AddModules(this);
			gmdlMenus.AddHelp(this);
			gmdlMenus.AddContextMenu(this);
			imgSignal = NetworkStatus.CreateImage();
			this.Controls.Add(imgSignal);
            bMaximized = Window.Restore(this); // Do this early so it matches the displayed form
            System.Xml.XmlNodeList setupNode;

            // Only a Problem response shows an error; any other non-success response skips
            // translation and hiding without a message.
            Post.ScriptActionResponse SR =  Post.PerformAction(Post.ScriptAction.Setup);
            if (Post.ScriptActionResponse.Success != SR)
            {
                if (SR == Post.ScriptActionResponse.Problem)
                {
                    Window.FlashError(this);
                    Window.mBoxPostError(string.Empty, "Setup Error");
                }
            }
            else
            {
                setupNode = Post.ScriptDoc.GetElementsByTagName("Translate");
                if (setupNode.Count > 0)
                {
                    // These are declared outside the loop and never reset, so a Translate node
                    // that lacks a child reuses the value from the previous node.
                    string Caption = string.Empty, ReplaceWith = string.Empty;
                    foreach (XmlNode tran in setupNode)
                    {
                        foreach (XmlNode child in tran.ChildNodes)
                        {
                            switch (child.Name)
                            {
                                case "Caption":
                                    {
                                        Caption = child.InnerText;
                                        break;
                                    }
                                case "ReplaceWith":
                                    {
                                        ReplaceWith = child.InnerText;
                                        break;
                                    }
                            }
                        }
                        if (Caption.Length > 0 && ReplaceWith.Length > 0)
                        {
                            // Cleared before each search so every pair changes only the first
                            // control found with that exact caption.
                            bStopReplace = false;
                            CaptionReplace(this, Caption, ReplaceWith);
                        }
                    }
                }
                // Each non-empty Hide element disables the parent of the first control whose text
                // matches it.
                setupNode = Post.ScriptDoc.GetElementsByTagName("Hide");
                if (setupNode.Count > 0)
                {
                    foreach (XmlNode node in setupNode)
                    {
                        if (node.InnerText.Length > 0)
                        {
                            bStopReplace = false;
                            CaptionHide(this, node.InnerText);
                        }
                    }
                }
            }
			// Activated is hooked only here, so an activation before EndLoad does not run
			// frm_Activated.
			this.Activated += frm_Activated;
			if (lbList != null)
			{ // We need to adjust the list after the form is rendered
				// BeginInvoke queues ResizeList on the message loop, so it runs after the current
				// handler returns and the form has laid out.
				CallResizeList resize = new CallResizeList(ResizeList);
				this.BeginInvoke(resize);
			}
        }
        internal bool bStopReplace;
        /// <summary>
        /// Searches depth-first through child controls and stops at the first control whose Text
        /// equals Old exactly; bStopReplace is shared across the recursion so outer loops end too.
        /// Exceptions are swallowed and the caption is left as it is.
        /// </summary>
        internal void CaptionReplace(Control C, string Old, string Replacement)
        {
			if (bStopReplace == true)
				return; // We did a replace, so we are done
			try
			{
				foreach (Control control in C.Controls)
				{
					gmdlUtility.WriteDebug("DirectForm.CaptionReplace", control.Name);
					if (control.Text == Old)
					{
						control.Text = Replacement;
						bStopReplace = true; // No reason to look anymore
						break;
					}
					else if (control.Controls.Count > 0)
						CaptionReplace(control, Old, Replacement);
				}
			}
			catch
			{
				// Ignore and continue
			}
        }
        /// <summary>
        /// Disables and tags the parent of the matching control rather than the control itself,
        /// using the same first-match and stop rules as CaptionReplace.
        /// </summary>
        internal void CaptionHide(Control C, string Caption)
        {
			if (bStopReplace == true)
				return; // We did a replace, so we are done
			try
			{
				foreach (Control control in C.Controls)
				{
					gmdlUtility.WriteDebug("DirectForm.CaptionHide", control.Name);
					if (control.Text == Caption)
					{
						control.Parent.Enabled = false;
						control.Parent.Tag = "Hide";
						bStopReplace = true; // No reason to look anymore
						break;
					}
					else if (control.Controls.Count > 0)
						CaptionHide(control, Caption);
				}
			}
			catch
			{
				// Ignore and continue
			}
        }
        /// <summary>
        /// Points the global message target and network image at this form's controls. When the
        /// form becomes current it is recorded as ReturnForm, and SetupForm reruns only if the
        /// settings timestamp has changed since the last setup.
        /// </summary>
        internal virtual void frm_Activated(System.Object sender, EventArgs e)
		{
			if (bInActivate)
				return;
			bInActivate = true;
			GlobalInfo.gblMessage.Msg = msg;
			NetworkStatus.Image = imgSignal;
			if (gmdlMain.CurrentForm != Name)
			{
				gmdlMain.CurrentForm = Name;
				gmdlMain.ReturnForm = this;
				if (frmSetup != GlobalInfo.gblLastSettingsUpdate)
				{
					SetupForm();
					frmSetup = GlobalInfo.gblLastSettingsUpdate;
				}
            }
			bActive = true; bInActivate = false;
			if (cChain != null && !string.IsNullOrEmpty(GlobalInfo.gblSettings))
			{
				try
				{
					foreach (ControlChain.ChainEntry ce in cChain.EntryFields.Values)
					{
						string n = ce.This.Name;
						string Selected = GlobalInfo.Info.GetFormSetting("//Selected");
						switch (ce.ControlType)
						{
							case (eControlType.TextBox):
								{
									// Only one character is dropped, so a control named tbBin is
									// looked up with the id bBin.
									if (n.StartsWith("tb"))
										n = n.Substring(1);
									string DefaultValue = GlobalInfo.Info.GetFormSetting("//Field[@id='" + n + "']/DefaultValue");
									// A null result means the setting is absent and the current
									// text is kept.
									if (DefaultValue != null)
										ce.This.Text = DefaultValue;
									string Persistence = GlobalInfo.Info.GetFormSetting("//Field[@id='" + n + "']/Persistence");
									if (Persistence != null && ce.This is myTextbox)
									{
										((myTextbox)ce.This).SetPersistence(Persistence);
									}
									break;
								}
							case (eControlType.RadioButton):
								{
									if (n.StartsWith("rb"))
										n = n.Substring(1);
									((RadioButton)ce.This).Checked = (n == Selected);
									break;
								}
							case (eControlType.CheckBox):
								{
									if (n.StartsWith("cb"))
										n = n.Substring(1);
									((CheckBox)ce.This).Checked = (n == Selected);
									break;
								}
						}
					}
				}
				catch
				{ // Just don't mess it up
				}
			}
			// Set to the initial focus
			if (GlobalInfo.gblFormStart)
			{
				GlobalInfo.gblFormStart = false;
				cChain.FirstFocus();
				cChain.ForceFocus();
			}
		}
		/// <summary>
		/// Ignored while frm_Activated is running, so focus changes during activation do not clear
		/// bActive.
		/// </summary>
		private void frm_Deactivate(System.Object sender, EventArgs e)
		{
			if (bInActivate)
				return;
			bActive = false;
			NetworkStatus.ClearImage();
		}
		/// <summary>
		/// Returns the existing panel if a list already exists; otherwise the chain creates the
		/// list inside a panel, and both heights are multiplied by 8 before a Remove menu is
		/// attached.
		/// </summary>
		internal Panel AddListBox(string Title)
		{
			if (lbList != null)
				return (Panel)lbList.Parent;
			lbList = cChain.CreateListBox("LabelType", Title);
			Panel result = (Panel)lbList.Parent;
			result.Height = result.Height * 8;
			lbList.Height = lbList.Height * 8;
			lbList.ContextMenu = new System.Windows.Forms.ContextMenu();
			MenuItem menuItem = new MenuItem();
			menuItem.Text = GlobalInfo.Translation.Translate(R.gcRemove);
			lbList.ContextMenu.MenuItems.Add(menuItem);
			menuItem.Click += ListRemoveClick;
			return result;
		}
		/// <summary>
		/// Places a standalone sorted, multi-select list to the right of the chain's main panel, so
		/// added items appear in sorted order and not in scan order.
		/// </summary>
		internal void AddList()
		{ // This is for backward compatibility
			if (lbList != null)
				return;
			lbList = new System.Windows.Forms.ListBox();
			this.Controls.Add(lbList);
			lbList.Name = "lbList";
			lbList.MultiColumn = false;
			lbList.Sorted = true;
			lbList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			lbList.Left = cChain.MainPanel.Left + cChain.MainPanel.Width + GlobalInfo.WidthBorder * 2;
			lbList.Width = 200;
			lbList.Visible = true;
			lbList.Enabled = true;
			lbList.TabStop = false;
			lbList.Font = cChain.SizedFont(lbList);
			lbList.Items.Clear();
			lbList.BringToFront();
			lbList.ContextMenu = new System.Windows.Forms.ContextMenu();
			MenuItem menuItem = new MenuItem();
			menuItem.Text = GlobalInfo.Translation.Translate(R.gcRemove);
			lbList.ContextMenu.MenuItems.Add(menuItem);
			menuItem.Click += ListRemoveClick;
		}
		/// <summary>
		/// Fills the width left of 20 border widths, but never goes narrower than SizeH(140); when
		/// that minimum applies the form scrolls instead.
		/// </summary>
		public void ResizeList()
		{
			if (lbList != null)
			{
				this.SuspendLayout();
				lbList.Top = GlobalInfo.HeightBorder * 2;
				lbList.Height = cChain.MainPanel.Height;
				lbList.Width = this.ClientSize.Width - lbList.Left - GlobalInfo.WidthBorder * 20;
				if (lbList.Width < cChain.SizeH(140).Width)
				{ // Don't want the listbox too narrow, so let it overlap, and scroll
					lbList.Width = cChain.SizeH(140).Width;
					this.AutoScroll = true;
				}
				else
				{
					this.AutoScroll = false;
				}
				this.ResumeLayout();
			}
		}
		/// <summary>
		/// Subtracts the number of selected rows from Post.Quantity and removes each row's serial
		/// from Post.
		/// </summary>
		private void ListRemoveClick(System.Object sender, EventArgs e)
		{
			if (lbList.SelectedItems.Count == 0)
			{
				Window.mBoxError("Nothing selected to remove");
				return;
			}
			int count = lbList.SelectedIndices.Count;
			Post.Quantity -= count;
			int Position = 0;
			// Going from the highest selected index down keeps the lower indices valid; with rows
			// 2 and 5 selected, 5 is removed, then 2, and Position ends at 2.
			for (int cnt = count - 1; cnt >= 0; cnt--)
			{ // Work from top down
				Position = lbList.SelectedIndices[cnt];
				Post.RemoveSerial(lbList.Items[Position].ToString());
				lbList.Items.RemoveAt(Position);
			}
			UpdateAfterLBRemove(Position);
		}
		/// <summary>
		/// Runs the OnVerify script action and returns false when the user cancels a warning, on
		/// Message or Problem, or when a Password request fails. An OK on WarnReturn reruns the
		/// script, while a Cancel ends the loop with true. Success, Notice, EndPost and unlisted
		/// responses leave the result true, and the last response stays in ScriptResponse.
		/// </summary>
		internal bool PostVerify()
		{
			bool bOK = true;
			bool Redo = true;
			while (Redo == true)
			{
				Redo = false;
				ScriptResponse = Post.PerformAction(Post.ScriptAction.OnVerify);
				switch (ScriptResponse)
				{
					case Post.ScriptActionResponse.Warning:
						{
							if (MessageBoxF.Show(Post.ErrorMessage,
								"Warning during verify",
								MessageBoxButtons.OKCancel,
								MessageBoxIcon.Asterisk,
								MessageBoxDefaultButton.Button1) ==
								DialogResult.Cancel)
								bOK = false;
							break;
						}
					case Post.ScriptActionResponse.WarnReturn:
						{
							if (MessageBoxF.Show(Post.ErrorMessage, "Warning during verify",
								 MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1)
								== DialogResult.OK)
							{
								Redo = true;
							}
							break;
						}
					case Post.ScriptActionResponse.Message:
						{
							Window.mBoxPostError(this, string.Empty, "Error during verify");
							bOK = false;
							break;
						}
					case Post.ScriptActionResponse.Problem:
						{
							Window.mBoxPostError(this, string.Empty, "Problem during verify");
							bOK = false;
							break;
						}
					case Post.ScriptActionResponse.Notice:
						{
							Window.mBox(Post.ErrorMessage, "Notice from verify");
							break;
						}
					case Post.ScriptActionResponse.EndPost:
						{
							if (Post.ErrorMessage.Length > 0)
								Window.mBox(Post.ErrorMessage, "Notice from verify");
							break;
						}
					case Post.ScriptActionResponse.Password:
						{
							bOK = GlobalInfo.Info.RequestPassword(string.Empty, Post.Password, string.Empty, Post.ErrorMessage);
							break;
						}
				}
			}
			return bOK;
		}
		/// <summary>
		/// Requires lbList to exist, since it is used without a null check.
		/// </summary>
		internal bool OnList(string Info)
		{
			return lbList.Items.Contains(Info);
		}
		internal void AddToList(string Info)
		{
			if (lbList == null)
				return; // This is a fatal error, but it is handled elsewhere
			// Refuses the parent plate in either form; with parent P100, both "P100" and "R: P100"
			// are rejected.
			if (tbLPParent != null && !string.IsNullOrEmpty(tbLPParent.Text))
			{
				if (tbLPParent.Text == Info || "R: " + tbLPParent.Text == Info)
				{
					Window.mBoxError("Cannot add Parent to list.");
					return;
				}
			}
			lbList.Items.Add(Info);
			// Leaves only the new item selected.
			lbList.ClearSelected();
			lbList.SelectedItem = Info;
		}
		internal void InsertToList(string Info)
		{
			if (lbList == null)
				return; // This is a fatal error, but it is handled elsewhere
			// Puts the item at the top and selects it in place of any earlier selection.
			lbList.Items.Insert(0, Info);
			lbList.ClearSelected();
			lbList.SelectedIndex = 0;
		}
		/// <summary>
		/// inPost blocks a second post while one is running, and only the current form posts;
		/// buttons stay disabled while PerformPost runs.
		/// </summary>
		internal virtual void cChain_Post()
		{
			if (inPost == true)
				return;
			inPost = true;
			if (gmdlMain.CurrentForm == this.Name)
			{
				cChain.DisableButtons();
				PerformPost();
				cChain.EnableButtons();
			}
			inPost = false;
		}
		/// <summary>
		/// The fields are cleared only for the current form, but the list is emptied whatever
		/// ClearList holds.
		/// </summary>
		internal virtual void cChain_Reset()
		{
			if (gmdlMain.CurrentForm == this.Name)
			{
				Clear(true);
			}
			if (lbList != null)
			{
				lbList.Items.Clear();
			}
		}
		/// <summary>
		/// IsClosing stays true during Close, so close handlers can tell that the chain asked for
		/// it, and the dialog result is OK.
		/// </summary>
		internal virtual void cChain_Close()
		{
			if (gmdlMain.CurrentForm == this.Name)
			{
				IsClosing = true;
				DialogResult = System.Windows.Forms.DialogResult.OK;
				this.Close();
				IsClosing = false;
			}
		}
		/// <summary>
		/// Shows the last post file in the hidden web panel, with buttons disabled meanwhile.
		/// </summary>
		internal virtual void Last_Click()
		{
			if (gmdlMain.CurrentForm == this.Name)
			{
				cChain.DisableButtons();
				showLast.Display(Post.PostFile);
				cChain.EnableButtons();
			}
		}
		/// <summary>
		/// Checking the box empties and disables the parent plate field; unchecking enables it and
		/// focuses it. SetFieldBkgrd then updates its background for the new state.
		/// </summary>
		internal virtual void cbCreateParent_CheckStateChanged(object sender, EventArgs e)
		{
			if (tbLPParent == null)
				return;
			if (cbCreateParent.Checked)
			{
				tbLPParent.Text = string.Empty;
				tbLPParent.Enabled = false;
			}
			else
			{
				tbLPParent.Enabled = true;
				tbLPParent.Focus();
			}
			Window.SetFieldBkgrd(tbLPParent);
		}
		internal virtual bool GLCheckRef()
		{
			return GLCheck(tbReference, "R");
		}
		internal virtual bool GLCheckNote()
		{
			return GLCheck(tbNote, "N");
		}
		/// <summary>
		/// Validates only when GLOption asks for a lookup on this field; otherwise it returns true.
		/// For Which "R" with "UseRefLookup", an empty box, a value missing from the ADJ-REF list
		/// or an empty Extra fails; otherwise Extra becomes Post.LedgerCode. Any Which other than
		/// "R" is treated as the note.
		/// </summary>
		internal virtual bool GLCheck(myTextbox TB, string Which)
		{
			string Option = Which == "R" ? "Ref" : "Note";
			string Slug = Which == "R" ? "REF" : "NOTE";
			string Reason = Which == "R" ? "Reference" : "Notation";
			string ErrorMessage = string.Empty;
			if (GLOption == "Use" + Option + "Lookup")
			{
				if (TB.Empty)
				{
					ErrorMessage = Reason + " required for G/L lookup";
				}
				else if (!GlobalInfo.Lists.Lookup("ADJ-" + Slug, TB.Text))
				{
					ErrorMessage = Reason + " not found in list";
				}
				else if (string.IsNullOrEmpty(GlobalInfo.Lists.Extra))
				{
					ErrorMessage = "G/L code not found in list";
				}
				else
				{
					Post.LedgerCode = GlobalInfo.Lists.Extra;
				}
			}
			if (ErrorMessage.Length > 0)
			{
				Window.mBoxError(ErrorMessage);
				// Moves focus back to the failing box so the user can correct it.
				cChain.ForceFocus(TB);
				return false;
			}
			else
			{
				return true;
			}
		}
		/// <summary>
		/// Five master and five item plate fields; each text box stays null when its setting is not
		/// requested.
		/// </summary>
		protected myTextbox tbLPMaster1, tbLPMaster2, tbLPMaster3, tbLPMaster4, tbLPMaster5;
		protected myTextbox tbLPItem1, tbLPItem2, tbLPItem3, tbLPItem4, tbLPItem5;
		protected gclsInfo.eRequired bAskLPMaster1, bAskLPMaster2, bAskLPMaster3, bAskLPMaster4, bAskLPMaster5;
		protected gclsInfo.eRequired bAskLPItem1, bAskLPItem2, bAskLPItem3, bAskLPItem4, bAskLPItem5;
		protected string sLPMaster1, sLPMaster2, sLPMaster3, sLPMaster4, sLPMaster5;
		protected string sLPItem1, sLPItem2, sLPItem3, sLPItem4, sLPItem5;
		/// <summary>
		/// Changes only the fields that exist and refreshes each background to match.
		/// </summary>
		internal void SetLPFields(bool Enabled)
		{
			if (tbLPMaster1 != null)
			{
				tbLPMaster1.Enabled = Enabled;
				Window.SetFieldBkgrd(tbLPMaster1);
			}
			if (tbLPMaster2 != null)
			{
				tbLPMaster2.Enabled = Enabled;
				Window.SetFieldBkgrd(tbLPMaster2);
			}
			if (tbLPMaster3 != null)
			{
				tbLPMaster3.Enabled = Enabled;
				Window.SetFieldBkgrd(tbLPMaster3);
			}
			if (tbLPMaster4 != null)
			{
				tbLPMaster4.Enabled = Enabled;
				Window.SetFieldBkgrd(tbLPMaster4);
			}
			if (tbLPMaster5 != null)
			{
				tbLPMaster5.Enabled = Enabled;
				Window.SetFieldBkgrd(tbLPMaster5);
			}
			if (tbLPItem1 != null)
			{
				tbLPItem1.Enabled = Enabled;
				Window.SetFieldBkgrd(tbLPItem1);
			}
			if (tbLPItem2 != null)
			{
				tbLPItem2.Enabled = Enabled;
				Window.SetFieldBkgrd(tbLPItem2);
			}
			if (tbLPItem3 != null)
			{
				tbLPItem3.Enabled = Enabled;
				Window.SetFieldBkgrd(tbLPItem3);
			}
			if (tbLPItem4 != null)
			{
				tbLPItem4.Enabled = Enabled;
				Window.SetFieldBkgrd(tbLPItem4);
			}
			if (tbLPItem5 != null)
			{
				tbLPItem5.Enabled = Enabled;
				Window.SetFieldBkgrd(tbLPItem5);
			}
		}
		/// <summary>
		/// Validates master 1 to 5 and then item 1 to 5 and stops at the first failure; Post values
		/// for fields checked before the failure have already been written.
		/// </summary>
		internal bool CheckLPFields()
		{
			string outString = string.Empty;
			if (!gmdlChecks.ValidateLPUserField(tbLPMaster1, bAskLPMaster1, sLPMaster1, out outString))
			{
				return false;
			}
			Post.LPMasterUser1 = outString;
			if (!gmdlChecks.ValidateLPUserField(tbLPMaster2, bAskLPMaster2, sLPMaster2, out outString))
			{
				return false;
			}
			Post.LPMasterUser2 = outString;
			if (!gmdlChecks.ValidateLPUserField(tbLPMaster3, bAskLPMaster3, sLPMaster3, out outString))
			{
				return false;
			}
			Post.LPMasterUser3 = outString;
			if (!gmdlChecks.ValidateLPUserField(tbLPMaster4, bAskLPMaster4, sLPMaster4, out outString))
			{
				return false;
			}
			Post.LPMasterUser4 = outString;
			if (!gmdlChecks.ValidateLPUserField(tbLPMaster5, bAskLPMaster5, sLPMaster5, out outString))
			{
				return false;
			}
			Post.LPMasterUser5 = outString;
			if (!gmdlChecks.ValidateLPUserField(tbLPItem1, bAskLPItem1, sLPItem1, out outString))
			{
				return false;
			}
			Post.LPDetailUser1 = outString;
			if (!gmdlChecks.ValidateLPUserField(tbLPItem2, bAskLPItem2, sLPItem2, out outString))
			{
				return false;
			}
			Post.LPDetailUser2 = outString;
			if (!gmdlChecks.ValidateLPUserField(tbLPItem3, bAskLPItem3, sLPItem3, out outString))
			{
				return false;
			}
			Post.LPDetailUser3 = outString;
			if (!gmdlChecks.ValidateLPUserField(tbLPItem4, bAskLPItem4, sLPItem4, out outString))
			{
				return false;
			}
			Post.LPDetailUser4 = outString;
			if (!gmdlChecks.ValidateLPUserField(tbLPItem5, bAskLPItem5, sLPItem5, out outString))
			{
				return false;
			}
			Post.LPDetailUser5 = outString;
			return true;
		}
		/// <summary>
		/// For Master false and Which "3", the required-setting key is LPItem3, the prompt key and
		/// box name are LPDetail3, and the fallback prompt is "LP Detail 3". When the setting is
		/// not requested, tb is null and Prompt empty.
		/// </summary>
		internal void AddLPField(bool Master, string Which, out gclsInfo.eRequired Ask, out myTextbox tb, out string Prompt)
		{
			string slug = "LP";
			string cath = "Master";
			string slugMT = "Master";
			if (!Master)
			{
				cath = "Detail";
				slugMT = "Item";
			}
			tb = null;
			Prompt = string.Empty;
			Ask = GlobalInfo.Info.IsRequired(slug + slugMT + Which, string.Empty, EProgram);
			if (Ask != gclsInfo.eRequired.IsNotRequested)
			{
				Prompt = GlobalInfo.Info.FindInfoString(slug + cath + Which, string.Empty, gclsInfo.eProgram.eUnknown);
				if (string.IsNullOrEmpty(Prompt))
					Prompt = "LP " + cath + " " + Which;
				tb = cChain.CreateTB(eFieldType.Plate, slug + cath + Which, Prompt, 150);
			}
		}
		/// <summary>
		/// The call order sets the order in which the chain creates these boxes.
		/// </summary>
		internal void AddLPFields()
		{
			AddLPField(true, "1", out bAskLPMaster1, out tbLPMaster1, out sLPMaster1);
			AddLPField(true, "2", out bAskLPMaster2, out tbLPMaster2, out sLPMaster2);
			AddLPField(true, "3", out bAskLPMaster3, out tbLPMaster3, out sLPMaster3);
			AddLPField(true, "4", out bAskLPMaster4, out tbLPMaster4, out sLPMaster4);
			AddLPField(true, "5", out bAskLPMaster5, out tbLPMaster5, out sLPMaster5);
			AddLPField(false, "1", out bAskLPItem1, out tbLPItem1, out sLPItem1);
			AddLPField(false, "2", out bAskLPItem2, out tbLPItem2, out sLPItem2);
			AddLPField(false, "3", out bAskLPItem3, out tbLPItem3, out sLPItem3);
			AddLPField(false, "4", out bAskLPItem4, out tbLPItem4, out sLPItem4);
			AddLPField(false, "5", out bAskLPItem5, out tbLPItem5, out sLPItem5);
		}
		/// <summary>
		/// Activated is not hooked here but in EndLoad, after the controls exist.
		/// </summary>
		public DirectForm(gclsInfo.eProgram Program) :
			base(Program)
		{
			VisibleChanged += frm_VisibleChanged;
			ResizeEnd += frm_ResizeEnd;
            Resize += frm_Resize;
            Deactivate += frm_Deactivate;
		}
		/// <summary>
		/// Ignored until the form is active; it saves the size and maximized state, lays out the
		/// chain, network icon, list and subclass again, and swallows any failure.
		/// </summary>
		private void frm_Resize(object sender, System.EventArgs e)
		{
			try
			{
				if (!bActive)
					return;
				Window.Save(this, ref bMaximized);
				cChain.SetupForm(EProgram);
				NetworkStatus.Resize();
                ResizeList();
                LocalResize();
            }
			catch
			{ /* Maybe they didn't want to resize */
			}
		}
		private void frm_ResizeEnd(System.Object sender, EventArgs e)
		{
			if (!bActive)
				return;
			Window.Save(this);
        }
        /// <summary>
        /// Restores the saved size each time the form is shown.
        /// </summary>
        private void frm_VisibleChanged(object sender, System.EventArgs e)
        {
            if (this.Visible)
            {
                bMaximized = Window.Restore(this);
            }

        }
        /// <summary>
        /// True only while cChain_Close is closing the form.
        /// </summary>
        public bool IsClosing = false;
		/// <summary>
		/// Runs the subclass's post; cChain_Post calls it only for the current form and only while
		/// no other post is in progress.
		/// </summary>
		public abstract bool PerformPost();
		private bool inPost = false;
	}
}
