/*
 * A modal dialog that asks for several values. The caller builds it with an owner, a title and
 * optional actions, fills Items, and then calls Show. Show builds a fresh row for each item and
 * then blocks on ShowDialog. Enter in an entry box, or a scan, checks the focused item and moves
 * the focus on; on the last item it accepts. bFirstFocus and ht are shared between Show and the
 * event handlers: one sets the first focus, the other sizes the rows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SelbeNo
{
    /// <summary>
    /// Asks for several values at once, one gfrmInputManyItem per row, under the given title.
    /// Show is modal. Accept checks every item first; only when all pass does each item's accept
    /// action run, then onAccept. Cancel runs each item's cancel action, then onCancel.
    /// </summary>
    public class gfrmInputMany : FormBase
    {
        /// <summary>
        /// Must be filled before Show; the order of the list is the order of the rows and of moves
        /// on Enter.
        /// </summary>
        public List<gfrmInputManyItem> Items = new List<gfrmInputManyItem>();

        protected Form OwnerForm;
        protected Action OnAccept;
        protected Action OnCancel;

        private LinearLayoutPanel llMain;
        private LinearLayoutPanel llItems;
        private LinearLayoutPanel llCommands;
        private Label lblTitle;
        private Button btnAccept;
        private Button btnCancel;
        /// <summary>
        /// The button height; item rows are ht + ht/4 tall, so 23 gives 28.
        /// </summary>
        private int ht;
        private bool bFirstFocus;

        public gfrmInputMany(Form owner, string title, Action onAccept, Action onCancel) : base(gclsInfo.eProgram.eUniversal)
        {
            OwnerForm = owner;
            OnAccept = onAccept;
            OnCancel = onCancel;

            Load += gfrmInputMany_Load;
            Activated += gfrmInputMany_Activated;

            InitializeComponent();
            lblTitle.Text = GlobalInfo.Translation.Translate(title);
        }

        /// <summary>
        /// Lays out the items added so far, below the title, and shows the form over its owner;
        /// the actions run after it has closed.
        /// </summary>
        public new void Show()
        {
            // Panels from an earlier Show are removed so that showing again does not stack rows.
            // The commands are added back after the items so the buttons stay at the bottom.
            if (llItems != null && llItems.Parent != null)
                llMain.RemoveControl(llItems);
            if (llCommands.Parent != null)
                llMain.RemoveControl(llCommands);
            llItems = new LinearLayoutPanel(Orientation.Vertical) { BackColor = GlobalInfo.gblBackColor, AutoScroll = true };
            foreach (gfrmInputManyItem Item in Items)
            {
                LinearLayoutPanel llRow = Item.CreateRow(ht);
                Item.tbEntry.KeyPress += Entry_KeyPress;
                llItems.AddControl(llRow, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, ht + ht / 4);
            }
            llMain.AddControl(llItems, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.FillEvenly, 0);
            llMain.AddControl(llCommands, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, (int)(ht * 1.5));
            bFirstFocus = true;

            // Only Accept sets OK; Cancel or any other way of closing runs the cancel actions
            // instead.
            if (ShowDialog(OwnerForm) == DialogResult.OK)
            {
                foreach (gfrmInputManyItem Item in Items)
                    Item.Accept();
                if (OnAccept != null)
                    OnAccept();
            }
            else
            {
                foreach (gfrmInputManyItem Item in Items)
                    Item.Cancel();
                if (OnCancel != null)
                    OnCancel();
            }
        }

        private void gfrmInputMany_Load(object sender, EventArgs e)
        {
            Window.GlobalFormSetup(this);
        }

        private void gfrmInputMany_Activated(object sender, EventArgs e)
        {
            llMain.RefreshLayout();
            // Only the first activation of each showing starts on the first item.
            if (bFirstFocus && Items.Count > 0)
                Items[0].tbEntry.Focus();
            // Cleared after the first activation, so coming back from another window keeps the
            // current focus.
            bFirstFocus = false;
        }

        /// <summary>
        /// Enter checks the item and moves to the next one; on the last item it accepts.
        /// </summary>
        private void Entry_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar != '\r' && e.KeyChar != '\n')
                return;
            // Marking the key handled keeps the Enter character out of the text box.
            e.Handled = true;
            Next(Items.FindIndex(i => i.tbEntry == sender));
        }

        /// <summary>
        /// A scan fills the item that has the focus, as if typed and entered.
        /// </summary>
        internal override void ProcessInput(string Scan)
        {
            // A scan is ignored when no entry box has the focus, for example when a button has it.
            int Index = Items.FindIndex(i => i.tbEntry != null && i.tbEntry.Focused);
            if (Index < 0)
                return;
            Items[Index].tbEntry.Text = Scan;
            Next(Index);
        }

        private void Next(int Index)
        {
            // A failed check leaves the focus on that item.
            if (!Items[Index].Check())
                return;
            // Example: with three items, Enter on index 1 moves to index 2, and Enter on index 2
            // accepts.
            if (Index + 1 < Items.Count)
                Items[Index + 1].tbEntry.Focus();
            else
                Accept();
        }

        private void Accept()
        {
            // Every item is checked again, because items can be skipped by clicking; the first one
            // that fails takes the focus and the dialog stays open.
            foreach (gfrmInputManyItem Item in Items)
            {
                if (!Item.Check())
                {
                    Item.tbEntry.Focus();
                    return;
                }
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnAccept_Click(object sender, EventArgs e)
        {
            Accept();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // ShowDialog then returns Cancel, and Show runs the cancel actions.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void InitializeComponent()
        {
            llMain = new LinearLayoutPanel(Orientation.Vertical) { BackColor = GlobalInfo.gblBackColor };
            llCommands = new LinearLayoutPanel(Orientation.Horizontal) { BackColor = GlobalInfo.gblBackColor };
            lblTitle = new Label();
            btnAccept = new Button();
            btnCancel = new Button();
            Size btnSize = System.Drawing.Scaling.Scaled(new Size(75, 23));
            ht = btnSize.Height;

            SuspendLayout();

            lblTitle.Name = "lblTitle";
            lblTitle.Font = System.Drawing.Scaling.Scaled(lblTitle.Font);
            lblTitle.TextAlign = ContentAlignment.MiddleCenter;
            lblTitle.BackColor = Color.Transparent;

            btnAccept.BackColor = SystemColors.Control;
            btnAccept.Name = "btnAccept";
            btnAccept.Size = btnSize;
            btnAccept.Font = System.Drawing.Scaling.Scaled(btnAccept.Font);
            btnAccept.Text = GlobalInfo.Translation.Translate(R.gcAccept);
            btnAccept.Click += btnAccept_Click;

            btnCancel.BackColor = SystemColors.Control;
            btnCancel.Name = "btnCancel";
            btnCancel.Size = btnSize;
            btnCancel.Font = System.Drawing.Scaling.Scaled(btnCancel.Font);
            btnCancel.Text = GlobalInfo.Translation.Translate(R.gcCancel);
            btnCancel.Click += btnCancel_Click;

            llCommands.LayoutMargin = new Padding(ht / 4);
            llCommands.AddControl(btnAccept, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, ht);
            llCommands.AddControl(btnCancel, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, ht);

            llMain.Dock = DockStyle.Fill;
            llMain.LayoutMargin = new Padding(ht / 4, ht / 4, ht / 4, 0);
            llMain.AddControl(lblTitle, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, ht * 2);

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = SystemColors.Window;
            ClientSize = System.Drawing.Scaling.Scaled(new Size(240, 268));
            ControlBox = false;
            Controls.Add(llMain);
            Name = "gfrmInputMany";
            Text = GlobalInfo.gblSystemName;
            ResumeLayout(false);
        }
    }
}
