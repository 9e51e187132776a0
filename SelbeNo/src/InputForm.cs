/*
 * Shows one modal prompt and returns what the user entered. Each GetInput call sets the form up
 * again: a non-empty choice list shows the combo box, and anything else shows the text box. Both
 * share one entry panel, so only one is visible at a time. Whichever is visible feeds its text to
 * the weight button through Entry_TextChanged, so the optional scale test row reads the value
 * currently entered. The test reading and the row's visibility are reset on every call, so one
 * instance can be reused.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SelbeNo.myControls;

namespace SelbeNo
{
    /// <summary>
    /// Modal prompt for one value: typed (scan entry), or picked from a list (printer and scale
    /// codes). GetInput returns the value, or an empty string when the prompt is cancelled.
    /// </summary>
    public class InputForm : Form
    {
        private LinearLayoutPanel llMain;
        private LinearLayoutPanel llCommands;
        private Label lblPrompt;
        private Panel pnlEntry;
        private TextBoxStyled tbInput;
        private ComboBox cbChoices;
        private Panel pnlWeight;
        private WeightButton btnWeight;
        private TextBoxStyled tbWeight;
        private Button btnAccept;
        private Button btnCancel;

        /// <summary>
        /// Shows the scale test row: its button reads the scale chosen in the list into the box
        /// beside it.
        /// </summary>
        public bool TestWeightVisible { get; set; }

        public InputForm()
        {
            Load += InputForm_Load;
            InitializeComponent();
        }

        public string GetInput(string Prompt)
        {
            return GetInput(Prompt, string.Empty, null, true);
        }

        /// <summary>
        /// With choices the value is picked from them, and AllowTyping lets a value outside them
        /// be typed; without choices it is typed, starting from Default.
        /// </summary>
        public string GetInput(string Prompt, string Default, List<string> Choices, bool AllowTyping)
        {
            // A null list and an empty list both fall back to plain typed entry.
            bool bList = Choices != null && Choices.Count > 0;

            lblPrompt.Text = GlobalInfo.Translation.Translate(Prompt);
            tbInput.Visible = !bList;
            cbChoices.Visible = bList;
            if (bList)
            {
                cbChoices.Items.Clear();
                cbChoices.Items.AddRange(Choices.ToArray());
                cbChoices.DropDownStyle = AllowTyping ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
                // IndexOf gives -1 when Default is not in the list, which leaves nothing selected;
                // in typing mode the next line still shows Default as text.
                cbChoices.SelectedIndex = cbChoices.Items.IndexOf(Default ?? string.Empty);
                if (AllowTyping)
                    cbChoices.Text = Default ?? string.Empty;
            }
            else
            {
                tbInput.Text = Default ?? string.Empty;
            }
            tbWeight.Text = string.Empty;
            pnlWeight.Visible = TestWeightVisible;
            // Set here as well, because assigning text that has not changed raises no TextChanged.
            btnWeight.ProductName = bList ? cbChoices.Text : tbInput.Text;

            // Escape, Cancel or any result other than OK gives an empty string, the same as an
            // accepted empty entry.
            if (ShowDialog() != DialogResult.OK)
                return string.Empty;
            return bList ? cbChoices.Text : tbInput.Text;
        }

        private void InputForm_Load(object sender, EventArgs e)
        {
            Window.GlobalFormSetup(this);
        }

        private void InputForm_Activated(object sender, EventArgs e)
        {
            llMain.RefreshLayout();
            if (cbChoices.Visible)
                cbChoices.Focus();
            else
                tbInput.Focus();
        }

        /// <summary>
        /// The test reads whichever scale is chosen at the moment.
        /// </summary>
        private void Entry_TextChanged(object sender, EventArgs e)
        {
            btnWeight.ProductName = ((Control)sender).Text;
        }

        /// <summary>
        /// ht, the scaled button height, sizes every row. For example, with ht 23 the prompt row is
        /// 46, the entry and test rows are 23, the command row is 34 and the margins are 5. In the
        /// test row the box is added before the button, so the left-docked button is laid out first
        /// and the box fills what remains.
        /// </summary>
        private void InitializeComponent()
        {
            llMain = new LinearLayoutPanel(Orientation.Vertical) { BackColor = GlobalInfo.gblBackColor };
            llCommands = new LinearLayoutPanel(Orientation.Horizontal) { BackColor = GlobalInfo.gblBackColor };
            lblPrompt = new Label();
            pnlEntry = new Panel();
            tbInput = new TextBoxStyled();
            cbChoices = new ComboBox();
            pnlWeight = new Panel();
            tbWeight = new TextBoxStyled();
            btnWeight = new WeightButton(tbWeight);
            btnAccept = new Button();
            btnCancel = new Button();
            Size btnSize = System.Drawing.Scaling.Scaled(new Size(75, 23));
            int ht = btnSize.Height;

            SuspendLayout();

            lblPrompt.Name = "lblPrompt";
            lblPrompt.Font = System.Drawing.Scaling.Scaled(lblPrompt.Font);
            lblPrompt.TextAlign = ContentAlignment.BottomLeft;
            lblPrompt.BackColor = Color.Transparent;

            tbInput.Name = "tbInput";
            tbInput.Dock = DockStyle.Fill;
            tbInput.Font = System.Drawing.Scaling.Scaled(tbInput.Font);
            tbInput.TextChanged += Entry_TextChanged;

            cbChoices.Name = "cbChoices";
            cbChoices.Dock = DockStyle.Fill;
            cbChoices.Font = System.Drawing.Scaling.Scaled(cbChoices.Font);
            cbChoices.TextChanged += Entry_TextChanged;

            pnlEntry.Name = "pnlEntry";
            pnlEntry.Controls.Add(tbInput);
            pnlEntry.Controls.Add(cbChoices);

            tbWeight.Name = "tbWeight";
            tbWeight.ReadOnly = true;
            tbWeight.Dock = DockStyle.Fill;
            tbWeight.Font = System.Drawing.Scaling.Scaled(tbWeight.Font);

            btnWeight.Name = "btnWeight";
            btnWeight.Dock = DockStyle.Left;
            btnWeight.Width = ht * 2;

            pnlWeight.Name = "pnlWeight";
            pnlWeight.Controls.Add(tbWeight);
            pnlWeight.Controls.Add(btnWeight);
            pnlWeight.Visible = false;

            btnAccept.BackColor = SystemColors.ButtonFace;
            btnAccept.DialogResult = DialogResult.OK;
            btnAccept.Name = "btnAccept";
            btnAccept.Size = btnSize;
            btnAccept.Font = System.Drawing.Scaling.Scaled(btnAccept.Font);
            btnAccept.Text = GlobalInfo.Translation.Translate(R.gcAccept);

            btnCancel.BackColor = SystemColors.ButtonFace;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Name = "btnCancel";
            btnCancel.Size = btnSize;
            btnCancel.Font = System.Drawing.Scaling.Scaled(btnCancel.Font);
            btnCancel.Text = GlobalInfo.Translation.Translate(R.gcCancel);

            llCommands.Dock = DockStyle.Bottom;
            llCommands.LayoutMargin = new Padding(ht / 4);
            llCommands.AddControl(btnAccept, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, ht);
            llCommands.AddControl(btnCancel, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, ht);

            llMain.Dock = DockStyle.Fill;
            llMain.LayoutMargin = new Padding(ht / 4);
            llMain.AddControl(lblPrompt, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, ht * 2);
            llMain.AddControl(pnlEntry, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, ht);
            llMain.AddControl(pnlWeight, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, ht);
            llMain.AddControl(llCommands, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, (int)(ht * 1.5));

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = SystemColors.Window;
            ClientSize = System.Drawing.Scaling.Scaled(new Size(240, 160));
            ControlBox = false;
            AcceptButton = btnAccept;
            CancelButton = btnCancel;
            Controls.Add(llMain);
            Name = "InputForm";
            Text = GlobalInfo.gblSystemName;
            Activated += InputForm_Activated;
            ResumeLayout(false);
        }
    }
}
