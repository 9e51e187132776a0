/*
 * Checks what a parent license plate holds against what the operator scans. The parent is
 * validated and looked up first. Child plates, or stock lines with quantity, lot and serial, are
 * then collected in a list box as text entries prefixed "P: " or "S: ". Posting parses those
 * entries, compares the plates with the plate details in the shared AskQuery, and replaces the
 * list with "E: " lines for scanned plates not on record and "M: " lines for recorded plates not
 * scanned. While problems are shown, posting is held, and Accept removes each "M: " plate from the
 * parent before fully clearing the form.
 */
namespace SelbeNo
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;

    public class clsFrmLPCheck : DirectForm
    {
        private ListBox withEventsField_PlateList;
        private ListBox PlateList
        {
            get { return withEventsField_PlateList; }
            set { withEventsField_PlateList = value; }
        }

        private Button withEventsField_btnAdd;
        /// <summary>
        /// The setter moves the Click handler from the old button to the new one, so assigning from
        /// frm_Load wires btnAdd_Click once.
        /// </summary>
        private Button btnAdd
        {
            get { return withEventsField_btnAdd; }
            set
            {
                if (withEventsField_btnAdd != null)
                {
                    withEventsField_btnAdd.Click -= btnAdd_Click;
                }
                withEventsField_btnAdd = value;
                if (withEventsField_btnAdd != null)
                {
                    withEventsField_btnAdd.Click += btnAdd_Click;
                }
            }
        }

        private Button withEventsField_btnAccept;
        private Button btnAccept
        {
            get { return withEventsField_btnAccept; }
            set
            {
                if (withEventsField_btnAccept != null)
                {
                    withEventsField_btnAccept.Click -= btnAccept_Click;
                }
                withEventsField_btnAccept = value;
                if (withEventsField_btnAccept != null)
                {
                    withEventsField_btnAccept.Click += btnAccept_Click;
                }
            }
        }

        private Button withEventsField_btnReject;
        private Button btnReject
        {
            get { return withEventsField_btnReject; }
            set
            {
                if (withEventsField_btnReject != null)
                {
                    withEventsField_btnReject.Click -= btnReject_Click;
                }
                withEventsField_btnReject = value;
                if (withEventsField_btnReject != null)
                {
                    withEventsField_btnReject.Click += btnReject_Click;
                }
            }
        }

        private myControls.myTextbox tbGL;
        /// <summary>
        /// G/L text restored on every full clear, and also on partial clears when bGLReset is set.
        /// </summary>
        private string sGLDefault;
        private bool bGLReset;
        /// <summary>
        /// Set while the problem list from PerformCheck is showing; PerformPost then does nothing,
        /// and AcceptSelected acts only while it is set.
        /// </summary>
        private bool bInAccept;

        internal override void Clear()
        {
            Clear(true);
        }

        /// <summary>
        /// A full clear resets the list, parent plate and accept state and re-enables Post. A
        /// partial clear only empties the entry field of whichever mode frm_Load built, ready for
        /// the next item under the same parent.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            base.Clear(ClearAll);
            if (ClearAll)
            {
                PlateList.Items.Clear();
                SetListLabel("Selected");
                tbLPParent.Clear();
                tbLPParent.Focus();
                bInAccept = false;
                btnAccept.Enabled = false;
                cChain.PostButton.Enabled = true;
            }
            else
            {
                if ((tbLP != null))
                {
                    tbLP.Clear();
                    tbLP.Focus();
                }
                if ((tbStdStock != null))
                {
                    tbStdStock.Clear();
                    tbQuantity.Clear();
                    tbStdStock.Focus();
                }
            }
            if ((tbGL != null))
            {
                if (ClearAll || bGLReset)
                {
                    tbGL.Text = sGLDefault;
                }
            }
        }

        /// <summary>
        /// Returns true without posting while problems await acceptance, so pressing Post again
        /// leaves the problem list intact. Otherwise it validates parent, G/L, reference and note
        /// in that order, stops at the first failure, and then runs PerformCheck.
        /// </summary>
        public override bool PerformPost()
        {
            if (bInAccept)
            {
                return true;
            }
            Post.Clear();
            if (!gmdlChecks.CheckLP(tbLPParent))
            {
                return false;
            }
            if (tbGL != null)
            {
                if (GLOption == "Required" && tbGL.Empty)
                {
                    Window.mBoxError("General ledger code is required");
                    return false;
                }
                Post.LedgerCode = tbGL.Text;
            }
            if (!gmdlChecks.CheckRef(tbReference))
            {
                return false;
            }
            if (!gmdlChecks.CheckNote(tbNote))
            {
                return false;
            }
            if (!GLCheckRef())
            {
                return false;
            }
            if (!GLCheckNote())
            {
                return false;
            }
            if (!PerformCheck())
            {
                return false;
            }
            return true;
        }

        private AskQueryClass AskQuery = new AskQueryClass();
        private gclsLP LP = new gclsLP();
        private bool bLabelReprint;

        public clsFrmLPCheck() : base(gclsInfo.eProgram.eLPCheck)
        {
            Load += frm_Load;
            Start("LPCheck", "LP Check");
        }

        /// <summary>
        /// Reads this program's settings, builds the fields in scan order, then sizes the list
        /// panel and hooks the plate, stock and context-menu events.
        /// </summary>
        private void frm_Load(object sender, EventArgs e)
        {
            if (!StartLoad())
            {
                return;
            }
            bLabelReprint = GlobalInfo.Info.IsYes("LabelReprint", "", EProgram);
            GLOption = GlobalInfo.Info.FindInfoString("AskGL", "", EProgram);
            sGLDefault = GlobalInfo.Info.FindInfoString("GLDefault", "", EProgram);
            bGLReset = GlobalInfo.Info.IsYes("GLReset", "", EProgram);
            // Only the first letter of MixedEntry counts, and blank means "P". "P" gives a plain
            // plate field; any other letter gives a combined stock/plate field with quantity and
            // an Add button.
            string MixedEntry = GlobalInfo.Info.FindInfoString("MixedEntry", string.Empty, EProgram);
            if (string.IsNullOrEmpty(MixedEntry))
            {
                MixedEntry = "P";
            }
            else
            {
                MixedEntry = MixedEntry.Substring(0, 1);
            }
            // Read under eUnknown rather than this program. The value "InUse" makes btnAdd refuse
            // stock that is not license plated.
            bLPInUse = (GlobalInfo.Info.FindInfoString("LPRequiredFlag", string.Empty, gclsInfo.eProgram.eUnknown) == "InUse");
            tbLPParent = cChain.CreateTB(eFieldType.Plate, "LPParent", "Parent Plate : ");
            if (MixedEntry == "P")
            {
                tbLP = cChain.CreateTB(eFieldType.Plate);
            }
            else
            {
                tbStdStock = cChain.CreateStockCode(string.Empty, "Plate/Stock :");
                tbQuantity = cChain.CreateQty();
                btnAdd = cChain.CreateBTN("Add", "Add");
            }
            if (GLOption == "Optional" || GLOption == "Required")
            {
                tbGL = cChain.CreateTB(eFieldType.Other, "GL", "G/L Code", 150);
            }
            tbReference = cChain.CreateTB(eFieldType.Reference);
            tbNote = cChain.CreateTB(eFieldType.Notation);
            PlateList = cChain.CreateListBox("LabelType", "Selected");
            Panel panel = null;
            panel = (Panel)PlateList.Parent;
            PlateList.Height *= 8;
            btnAccept = cChain.CreateBTN(R.gcAccept, R.gcAccept);
            btnAccept.Parent = panel;
            btnAccept.Top = PlateList.Top + PlateList.Height;
            btnAccept.Left = PlateList.Left;
            btnAccept.Enabled = false;
            btnAccept.Click += AcceptSelected;
            // Example: list top 20, list height 160, button height 30 and a display factor of 1
            // give 20 + 160 + 30 + 4 = 214.
            panel.Height = PlateList.Top + PlateList.Height + btnAccept.Height + (int)(4f * GlobalInfo.gblDisplayFactor.Height);
            cChain.MoveAfterDirectScan = true;
            cChain.DisplayStockError = false;
            EndLoad();
            ClearStock = true;
            // The Remove menu works on the selection, which platelist_MouseDown sets to the item
            // under the pointer.
            ContextMenu cm = new ContextMenu();
            MenuItem M2 = null;
            M2 = new MenuItem();
            M2.Text = GlobalInfo.Translation.Translate(R.gcRemove);
            cm.MenuItems.Add(M2);
            M2.Click += RemoveFromList;
            PlateList.ContextMenu = cm;
            PlateList.MouseDown += platelist_MouseDown;
            // StockEvent lets the combined field accept a plate when its text is not a valid stock
            // code; see LookupStock.
            cChain.StockEvent += LookupStock;
            cChain.ValidatePlate += HandleValidate;
            frm_Activated(sender, e);
        }

        /// <summary>
        /// Finds the caption by nested control names; it reads "Selected" while collecting and
        /// "Problems" after a failed check.
        /// </summary>
        private void SetListLabel(string Text)
        {
            Controls["PanelMain"].Controls["PanelLabelType"].Controls["lblLabelType"].Text = Text;
        }

        /// <summary>
        /// Walks the selected indices from last to first, so each RemoveAt leaves the lower indices
        /// still to be removed unchanged. When the list becomes empty, Accept turns off and Post
        /// turns back on.
        /// </summary>
        public void RemoveFromList(object sender, EventArgs e)
        {
            int i = PlateList.SelectedIndices.Count;
            int j = 0;
            i = PlateList.SelectedIndices.Count - 1;
            for (; i >= 0; i += (-1))
            {
                j = PlateList.SelectedIndices[i];
                PlateList.Items.RemoveAt(j);
                if (PlateList.Items.Count == 0)
                {
                    SetListLabel("Selected");
                    btnAccept.Enabled = false;
                    cChain.PostButton.Enabled = !btnAccept.Enabled;
                }
            }
        }

        /// <summary>
        /// A point outside every item gives -1, which clears the selection.
        /// </summary>
        private void platelist_MouseDown(object sender, MouseEventArgs e)
        {
            PlateList.SelectedIndex = PlateList.IndexFromPoint(e.X, e.Y);
        }

        private List<Post.PlateInfo> PlateCheck = new List<Post.PlateInfo>();
        private bool bLPInUse;

        /// <summary>
        /// Adds Item unless the same text, prefix included, is already listed, or the list is empty
        /// and no parent is entered. It returns false only in the second case; a duplicate still
        /// returns true after its message. A successful add also does a partial Clear.
        /// </summary>
        private bool CheckList(string Item)
        {
            for (int i = 1; i <= PlateList.Items.Count; i++)
            {
                if (Item == PlateList.Items[i - 1].ToString())
                {
                    Window.mBoxError("Already on the list");
                    return true;
                }
            }
            if (PlateList.Items.Count == 0 && tbLPParent.Text.Trim().Length == 0)
            {
                Window.mBoxError("No master plate!");
                return false;
            }
            PlateList.Items.Add(Item);
            Clear(false);
            return true;
        }

        /// <summary>
        /// For the parent, both a format failure and a failed lookup cancel. For a child plate, a
        /// bad format is ignored without cancelling, and a good one is listed as a "P: " entry.
        /// </summary>
        public void HandleValidate(string Name, ref bool Cancel)
        {
            if (this.Name != gmdlMain.CurrentForm)
            {
                return;
            }
            switch (Name)
            {
                case "tbLPParent":
                    {
                        if (!gmdlChecks.CheckLP(tbLPParent))
                        {
                            Cancel = true;
                        }
                        else
                        {
                            Cancel = !LookupLP(tbLPParent.Text);
                        }
                        break;
                    }
                case "tbLP":
                    {
                        if (!gmdlChecks.CheckLP(tbLP))
                        {
                            break;
                        }
                        CheckList("P: " + tbLP.Text);
                        Clear(false);
                        break;
                    }
            }
        }

        private bool PerformCheck()
        {
            // Post.Plate, as left by the checks in PerformPost, becomes the parent and is then
            // blanked.
            Post.ParentPlate = Post.Plate;
            Post.Plate = string.Empty;
            string strLine = string.Empty;
            int StockFlds = 0;
            PlateCheck.Clear();
            if (PlateList.Items.Count > 0)
            {
                for (int i = 1; i <= PlateList.Items.Count; i++)
                {
                    strLine = PlateList.Items[i - 1].ToString();
                    Post.PlateInfo T = new Post.PlateInfo();
                    // "P: X9".Substring(3) gives "X9"; "S: " lines lose the same three characters.
                    if (strLine.StartsWith("P"))
                    {
                        T.Plate = strLine.Substring(3);
                    }
                    else
                    {
                        // The field order matches btnAdd: code, quantity, then lot if the item has
                        // lots, then serial if it has serials. For "A1 / 5 / L7 / S2" on an item
                        // with lots and serials, Lot is Fields[2] and Serial is Fields[3]. Without
                        // lots, Serial is Fields[2].
                        List<string> Fields = SplitString(strLine.Substring(3));
                        T.StockCode = Fields[0];
                        T.Quantity = Convert.ToDecimal(Fields[1]);
                        StockFlds = 2;
                        GlobalInfo.StockLookup.Lookup(Fields[0]);
                        if (GlobalInfo.StockLookup.Lots != 0)
                        {
                            T.Lot = Fields[2];
                            StockFlds++;
                        }
                        if (GlobalInfo.StockLookup.Serials != 0)
                        {
                            T.Serial = Fields[StockFlds];
                        }
                    }
                    PlateCheck.Add(T);
                }
            }
            PlateList.Items.Clear();
            SetListLabel("Selected");
            ArrayList Problem = new ArrayList();
            // Only plate entries are compared; parsed stock lines never reach the problem list.
            foreach (Post.PlateInfo u in PlateCheck)
            {
                if (!string.IsNullOrEmpty(u.Plate))
                {
                    bool Found = false;
                    AskQueryClass.PlateDetail U;
                    int J = 0;
                    // Every matching detail is marked, and the copy is written back by index so
                    // the flag reaches the list entry even if PlateDetail is a value type.
                    for (; J < AskQuery.PlateDetails.Count; J++)
                    {
                        U = AskQuery.PlateDetails[J];
                        if (u.Plate == U.Plate)
                        {
                            Found = true;
                            U.Found = true;
                            AskQuery.PlateDetails[J] = U;
                        }
                    }
                    if (!Found)
                    {
                        Problem.Add("E: " + u.Plate);
                    }
                }
            }
            foreach (AskQueryClass.PlateDetail w in AskQuery.PlateDetails)
            {
                if (!w.Found)
                {
                    Problem.Add("M: " + w.Plate);
                }
            }
            PlateList.Items.AddRange(Problem.ToArray());
            // If there are problems, bInAccept holds posting and Accept gets focus; if there are
            // none, the form is fully cleared for the next parent. Either way the method reports
            // success.
            if (PlateList.Items.Count > 0)
            {
                SetListLabel("Problems");
                Window.mBoxError("Problems with plate check found");
                bInAccept = true;
                btnAccept.Enabled = true;
                btnAccept.Focus();
            }
            else
            {
                Clear(true);
            }
            return true;
        }

        /// <summary>
        /// Splits on " / " at most three times and trims each piece; any non-empty remainder
        /// becomes the last field. Trace "A1 / 5 / L7": "A1" is cut off; the rest " 5 / L7" gives
        /// "5"; then " L7" has no separator and is appended trimmed as "L7".
        /// </summary>
        private List<string> SplitString(string Info)
        {
            List<string> L = new List<string>();
            int intPos = 0;
            int i = 0;
            intPos = Info.IndexOf(" / ");
            i = 1;
            for (; i < 4 & intPos > -1; i++, intPos = Info.IndexOf(" / "))
            {
                L.Add(Info.Substring(0, intPos).Trim());
                Info = Info.Substring(intPos + 2);
            }
            if (!string.IsNullOrEmpty(Info))
            {
                L.Add(Info.Trim());
            }
            return L;
        }

        /// <summary>
        /// Buttons stay disabled during PerformPost; afterwards Post is enabled only when Accept is
        /// not, that is, when no problems are waiting.
        /// </summary>
        internal override void cChain_Post()
        {
            if (gmdlMain.CurrentForm == this.Name)
            {
                cChain.DisableButtons();
                PerformPost();
                cChain.EnableButtons();
                cChain.PostButton.Enabled = !btnAccept.Enabled;
            }
        }

        /// <summary>
        /// Removes from the parent each "M: " plate, one that was on record but not scanned.
        /// ParentPlate is restored before each call because LPRemove leaves it set to the removed
        /// plate. The final full clear resets bInAccept.
        /// </summary>
        private void AcceptSelected(object sender, EventArgs e)
        {
            if (!bInAccept)
            {
                return;
            }
            string strLine = string.Empty;
            string sParent = Post.ParentPlate;
            for (int i = 1; i <= PlateList.Items.Count; i++)
            {
                strLine = PlateList.Items[i - 1].ToString();
                if (strLine.StartsWith("M"))
                {
                    Post.ParentPlate = sParent;
                    LPRemove(strLine.Substring(3));
                }
            }
            this.Clear();
        }

        /// <summary>
        /// Posts three steps in order and stops at the first reported error: detach Plate from
        /// ParentPlate, post an inventory adjustment from the EDILPQ reply, then mark Plate's
        /// master record with status "I". Returns true only when all three succeed.
        /// </summary>
        private bool LPRemove(string Plate)
        {
            GlobalInfo.gblMessage.ShowMessage("Removing License Plate : " + Plate);
            string PPlate = Post.ParentPlate;
            Post.Action = "Remove";
            Post.ParentPlate = PPlate;
            Post.Plate = Plate;
            Post.PerformLPDetail();
            if (Window.mBoxPostError())
                return false;
            gclsXML X = AskQuery.LPQuery(Plate, "NegativeAdjustment");
            string strReturn = GlobalInfo.SYSPRO.Query("EDILPQ", X.XMLString);
            XmlDocument xdDoc = new XmlDocument();
            try
            {
                xdDoc.Load(new StringReader(strReturn));
            }
            catch
            {
            }
            // Only the first ErrorDescription in the reply is shown, and nothing further is
            // posted.
            XmlNodeList xnList = xdDoc.GetElementsByTagName("ErrorDescription");
            if (xnList.Count > 0)
            {
                Window.mBoxError(xnList.Item(0).InnerXml);
                return false;
            }
            Post.PerformINVTMA(strReturn);
            if (Window.mBoxPostError())
                return false;
            Post.ParentPlate = Plate;
            Post.Action = "Update";
            Post.AddExtraXMLIn("Status", "I");
            Post.PerformLPMaster();
            if (Window.mBoxPostError())
                return false;
            return true;
        }

        /// <summary>
        /// Looks the plate up with the active and stock-take checks on and the stock, top-plate and
        /// warehouse checks off. The shared AskQuery is attached on the first call.
        /// </summary>
        private bool LookupLP(string Plate)
        {
            GlobalInfo.gblMessage.ShowMessage(LP.ShowMesssage(Plate));
            if (LP.AskQuery == null)
                LP.AskQuery = AskQuery;
            LP.CheckActive = true;
            LP.CheckStock = false;
            LP.CheckStockTake = true;
            LP.CheckTopPlate = false;
            LP.CheckWarehouse = false;
            bool Result = LP.LookupLP(Plate);
            GlobalInfo.gblMessage.HideMessage();
            if (!Result)
            {
                Window.mBoxError(LP.ErrorMessage, LP.ErrorHeader(Plate));
                return false;
            }
            return true;
        }

        /// <summary>
        /// The combined field may hold either a stock code or a plate; it is rejected only when
        /// both checks fail. The line built below must stay in step with SplitString and
        /// PerformCheck.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            if (!gmdlChecks.CheckStk(tbStdStock, false, false) && !gmdlChecks.CheckLP(tbStdStock, false))
            {
                Window.mBoxError("Invalid stock code or plate");
                tbStdStock.Focus();
                return;
            }
            if (!gmdlChecks.CheckQty(tbQuantity))
            {
                return;
            }
            if (!gmdlChecks.CheckLot(tbLot))
            {
                return;
            }
            if (!gmdlChecks.CheckSerial(tbSerial))
            {
                return;
            }
            // While plate tracking is in use, stock whose current lookup says no plate is required
            // is refused.
            if (bLPInUse && GlobalInfo.StockLookup.LPRequired == 0)
            {
                Window.mBoxError("Stock code is not license plated!");
                return;
            }
            string line = "S: " + tbStdStock.Text + " / " + tbQuantity.Quantity.ToString();
            if (System.Convert.ToBoolean(GlobalInfo.StockLookup.Lots))
            {
                line = line + " / " + tbLot.Text;
            }
            if (System.Convert.ToBoolean(GlobalInfo.StockLookup.Serials))
            {
                line = line + " / " + tbSerial.Text;
            }
            CheckList(line);
        }

        private void btnAccept_Click(object sender, EventArgs e)
        {
        }

        private void btnReject_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A valid stock code is left for the Add button. Text that fails as stock but passes as a
        /// plate is listed at once as a "P: " entry.
        /// </summary>
        private void LookupStock(bool Valid)
        {
            if (Valid)
            {
                return;
            }
            if (!gmdlChecks.CheckLP(tbStdStock))
            {
                return;
            }
            CheckList("P: " + tbStdStock.Text);
            Clear(false);
        }
    }
}
