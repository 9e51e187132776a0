/*
 * A modal screen gathers the entries of one new document, either typed into tbEntry and added with
 * Enter or Add, or delivered through ProcessInput. Each entry must pass
 * GlobalInfo.Individual.Check before it joins the lbNew list. RetrieveNew resets the labels and
 * the list, adds an optional scan first, and then blocks in ShowDialog. On Accept the list goes to
 * GlobalInfo.Individual.RetrieveNew while Window.Waiting is on, and the dialog closes with OK only
 * when that call reports success. The message control is created on Load and becomes the global
 * message target on each activation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SelbeNo.myControls;

namespace SelbeNo
{
    /// <summary>
    /// Collects the entries of one new document (orders, warehouses, ...), each checked by
    /// GlobalInfo.Individual as it is added, and on Accept has Individual retrieve the document
    /// for them. Programs that create their documents on the device take the first entry, if any,
    /// as the default of their create screen.
    /// </summary>
    public class gfrmNew : FormBase
    {
        private gcntlMsg msg;

        private LinearLayoutPanel llMain;
        private LinearLayoutPanel llEntry;
        private LinearLayoutPanel llCommands;
        private Label lblHeader;
        private Label lblEntry;
        private myTextbox tbEntry;
        private Button btnAdd;
        private ListBox lbNew;
        private Button btnAccept;
        private Button btnCancel;

        /// <summary>
        /// Handlers are wired before InitializeComponent builds tbEntry from
        /// GlobalInfo.Individual.EntryType, so Individual must be set before this form is
        /// constructed.
        /// </summary>
        public gfrmNew() : base(GlobalInfo.gblProgram)
        {
            Load += gfrmNew_Load;
            Activated += gfrmNew_Activated;
            InitializeComponent();
        }

        /// <summary>
        /// Starts an empty list, checks Scan first when given, and shows the screen. OK means a
        /// document was retrieved; it is then GlobalInfo.Status.
        /// </summary>
        public DialogResult RetrieveNew(string Scan)
        {
            lblHeader.Text = GlobalInfo.Translation.Translate("New") + " " + GlobalInfo.gblNewInfo;
            lblEntry.Text = GlobalInfo.gblInfoName + " :";
            tbEntry.Text = string.Empty;
            lbNew.Items.Clear();
            if (!string.IsNullOrEmpty(Scan))
                AddEntry(Scan);
            return ShowDialog();
        }

        /// <summary>
        /// The first entry of the list starts a new check, so nothing is compared with an entry of
        /// an earlier document.
        /// </summary>
        private void AddEntry(string Entry)
        {
            Entry = Entry.Trim();
            if (Entry.Length == 0)
                return;
            // Check receives Entry by ref and may rewrite it, so the duplicate test and the added
            // item both use the rewritten value. A false result returns before the text box is
            // cleared, so the rejected text stays for correction.
            if (!GlobalInfo.Individual.Check(ref Entry, lbNew.Items.Count == 0))
                return;
            // A duplicate is dropped without notice, but the box is still cleared, so entering a
            // listed value again looks the same as a successful add.
            if (!lbNew.Items.Contains(Entry))
                lbNew.Items.Add(Entry);
            tbEntry.Text = string.Empty;
        }

        internal override void ProcessInput(string sInput)
        {
            AddEntry(sInput);
            tbEntry.Focus();
        }

        private void gfrmNew_Load(object sender, EventArgs e)
        {
            Window.GlobalFormSetup(this);
            msg = new gcntlMsg();
            msg.Visible = false;
            Controls.Add(msg);
            msg.Setup();
        }

        private void gfrmNew_Activated(object sender, EventArgs e)
        {
            GlobalInfo.gblMessage.Msg = msg;
            llMain.RefreshLayout();
            tbEntry.Focus();
        }

        private void tbEntry_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only Enter adds an entry. Marking the key handled keeps it from reaching the text
            // box.
            if (e.KeyChar != '\r' && e.KeyChar != '\n')
                return;
            e.Handled = true;
            AddEntry(tbEntry.Text);
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            AddEntry(tbEntry.Text);
            tbEntry.Focus();
        }

        private void cMenuRemove_Click(object sender, EventArgs e)
        {
            if (lbNew.SelectedIndex >= 0)
                lbNew.Items.RemoveAt(lbNew.SelectedIndex);
        }

        /// <summary>
        /// An entry still in the box is checked and added first.
        /// </summary>
        private void btnAccept_Click(object sender, EventArgs e)
        {
            if (tbEntry.Text.Trim().Length > 0)
            {
                AddEntry(tbEntry.Text);
                // AddEntry clears the box only on success, so text still present means the pending
                // entry was rejected, and Accept stops here.
                if (tbEntry.Text.Trim().Length > 0)
                    return;
            }
            List<string> cNew = new List<string>();
            foreach (object Entry in lbNew.Items)
                cNew.Add(Entry.ToString());

            Window.Waiting(true);
            bool bRetrieved = false;
            try
            {
                bRetrieved = GlobalInfo.Individual.RetrieveNew(cNew);
            }
            finally
            {
                Window.Waiting(false);
            }
            // On a false result the dialog stays open with its list unchanged, so the user can
            // change the entries and accept again.
            if (!bRetrieved)
                return;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void InitializeComponent()
        {
            llMain = new LinearLayoutPanel(Orientation.Vertical) { BackColor = GlobalInfo.gblBackColor };
            llEntry = new LinearLayoutPanel(Orientation.Horizontal) { BackColor = GlobalInfo.gblBackColor };
            llCommands = new LinearLayoutPanel(Orientation.Horizontal) { BackColor = GlobalInfo.gblBackColor };
            lblHeader = new Label();
            lblEntry = new Label();
            tbEntry = new myTextbox(GlobalInfo.Individual.EntryType());
            btnAdd = new Button();
            lbNew = new ListBox();
            btnAccept = new Button();
            btnCancel = new Button();
            Size btnSize = System.Drawing.Scaling.Scaled(new Size(75, 23));
            int ht = btnSize.Height;

            SuspendLayout();

            lblHeader.Font = new Font("Tahoma", 9F, FontStyle.Bold);
            lblHeader.Name = "lblHeader";
            lblHeader.TextAlign = ContentAlignment.TopCenter;

            lblEntry.Name = "lblEntry";
            lblEntry.Font = System.Drawing.Scaling.Scaled(lblEntry.Font);
            lblEntry.TextAlign = ContentAlignment.MiddleLeft;
            lblEntry.BackColor = Color.Transparent;

            tbEntry.KeyPress += tbEntry_KeyPress;

            btnAdd.BackColor = SystemColors.ButtonFace;
            btnAdd.Name = "btnAdd";
            btnAdd.Font = System.Drawing.Scaling.Scaled(btnAdd.Font);
            btnAdd.Text = GlobalInfo.Translation.Translate(R.gcAdd);
            btnAdd.Click += btnAdd_Click;

            lbNew.Name = "lbNew";
            lbNew.Font = System.Drawing.Scaling.Scaled(lbNew.Font);
            lbNew.ContextMenu = new ContextMenu();
            MenuItem cMenuRemove = new MenuItem();
            cMenuRemove.Text = GlobalInfo.Translation.Translate(R.gcRemove);
            cMenuRemove.Click += cMenuRemove_Click;
            lbNew.ContextMenu.MenuItems.Add(cMenuRemove);

            btnAccept.BackColor = SystemColors.ButtonFace;
            btnAccept.Name = "btnAccept";
            btnAccept.Size = btnSize;
            btnAccept.Font = System.Drawing.Scaling.Scaled(btnAccept.Font);
            btnAccept.Text = GlobalInfo.Translation.Translate(R.gcAccept);
            btnAccept.Click += btnAccept_Click;

            btnCancel.BackColor = SystemColors.ButtonFace;
            btnCancel.Name = "btnCancel";
            btnCancel.Size = btnSize;
            btnCancel.Font = System.Drawing.Scaling.Scaled(btnCancel.Font);
            btnCancel.Text = GlobalInfo.Translation.Translate(R.gcCancel);
            btnCancel.Click += btnCancel_Click;

            llEntry.AddControl(lblEntry, LinearLayoutPanel.LayoutModes.Percent, 30, LinearLayoutPanel.LayoutModes.Fixed, ht);
            llEntry.AddControl(tbEntry, LinearLayoutPanel.LayoutModes.Percent, 50, LinearLayoutPanel.LayoutModes.Fixed, ht);
            llEntry.AddControl(btnAdd, LinearLayoutPanel.LayoutModes.Percent, 20, LinearLayoutPanel.LayoutModes.Fixed, ht);

            llCommands.LayoutMargin = new Padding(ht / 4);
            llCommands.AddControl(btnAccept, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, ht);
            llCommands.AddControl(btnCancel, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, ht);

            llMain.Dock = DockStyle.Fill;
            llMain.LayoutMargin = new Padding(ht / 4, ht / 4, ht / 4, 0);
            llMain.AddControl(lblHeader, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, ht);
            llMain.AddControl(llEntry, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, ht + ht / 4);
            llMain.AddControl(lbNew, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.FillEvenly, 0);
            llMain.AddControl(llCommands, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, (int)(ht * 1.5));

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = SystemColors.Window;
            ClientSize = System.Drawing.Scaling.Scaled(new Size(240, 268));
            ControlBox = false;
            Controls.Add(llMain);
            Name = "gfrmNew";
            Text = GlobalInfo.gblSystemName;
            ResumeLayout(false);
        }
    }
}
