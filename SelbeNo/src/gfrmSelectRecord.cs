/*
 * A modal picker shows a DataTable in a read-only grid and hands the chosen row to the caller's
 * onAccept callback. The constructor stores the table and the callbacks. InitializeComponent lays
 * out the optional instruction label, the grid and a command bar. Show binds the data, adds the
 * item table style on first use, restores saved widths and sort, and then blocks in ShowDialog. A
 * press on a data cell maps the grid row to its DataRow, calls onAccept with that row and the
 * column, saves the widths and closes with OK. Cancel runs onCancel instead and closes with
 * Cancel. Widths and sort are stored under the form name plus GlobalInfo.gblSystem.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using System.Drawing;

namespace SelbeNo
{
    class gfrmSelectRecord : FormBase 
    {
        private gcntDataGrid withEventsField_dgItems;
        /// <summary>
        /// Assigning a grid moves the MouseDown, MouseUp and ColumnSorted handlers from the old
        /// instance to the new one, so only the current grid raises events on this form.
        /// </summary>
        private gcntDataGrid dgItems
        {
            get { return withEventsField_dgItems; }
            set
            {
                if (withEventsField_dgItems != null)
                {
                    withEventsField_dgItems.MouseDown -= dgItems_MouseDown;
                    withEventsField_dgItems.MouseUp -= dgItems_MouseUp;
                    withEventsField_dgItems.ColumnSorted -= dgItems_ColumnSorted;
                }
                withEventsField_dgItems = value;
                if (withEventsField_dgItems != null)
                {
                    withEventsField_dgItems.MouseDown += dgItems_MouseDown;
                    withEventsField_dgItems.MouseUp += dgItems_MouseUp;
                    withEventsField_dgItems.ColumnSorted += dgItems_ColumnSorted;
                }
            }
        }

        /// <summary>
        /// Holds the row under the last press or release on a cell or row header, or -1 after a
        /// press anywhere else.
        /// </summary>
        private int ClickRow;

        //members
        private DataTable drSource = new DataTable();

        private LinearLayoutPanel llMain;
        private LinearLayoutPanel llCommands;
        private Button btnAccept;
        private Button btnCancel;
        private Label lblInstructions = new Label();

        private Action<DataRow, int> OnAccept = null;
        private Action OnCancel = null;

        /// <summary>
        /// InitializeComponent tests the instruction text to decide whether the label is laid out,
        /// so lblInstructions.Text has to be set before that call.
        /// </summary>
        public gfrmSelectRecord(FormBase owner, string instructions, DataTable dataRows, Action<DataRow, int> onAccept, Action onCancel) : base (gclsInfo.eProgram.eUniversal)
        {
            drSource = dataRows;

            Owner = owner;

            OnAccept = onAccept;
            OnCancel = onCancel;
            lblInstructions.Text = instructions;

            Load += InputForm_Load;
            Activated += InputForm_Activated;
            Deactivate += InputForm_Deactivated;

            InitializeComponent();
        }

        private void InitializeComponent()
        {
            //main layout
            llMain = new LinearLayoutPanel(Orientation.Vertical) { BackColor = GlobalInfo.gblBackColor };
            //command layout
            llCommands = new LinearLayoutPanel(Orientation.Horizontal) { BackColor = GlobalInfo.gblBackColor };
            btnAccept = new Button();
            btnCancel = new Button();
            var btnSize = Scaling.Scaled(new Size(75, 23));

            this.SuspendLayout();
            
            //main layout
            llMain.LayoutMargin = Scaling.Scaled(new Padding(3, 3, 3, 0));
            llMain.Dock = DockStyle.Fill;

            //command layout
            llCommands.Dock = DockStyle.Bottom;
            llCommands.LayoutMargin = new Padding(btnSize.Height / 4);
            
            //instruction label 
            var btnFont = Scaling.Scaled(btnAccept.Font);
            lblInstructions.Font = btnFont;
            lblInstructions.TextAlign = ContentAlignment.MiddleCenter;

            //ok button defintion
            btnAccept.BackColor = System.Drawing.SystemColors.Control;
            btnAccept.Name = "btnAccept";
            btnAccept.Size = btnSize;
            btnAccept.Text = GlobalInfo.Translation.Translate(R.gcAccept);
            btnAccept.Click += Accept_Click;
            btnAccept.Font = btnFont;

            //cancel button defintion
            btnCancel.BackColor = System.Drawing.SystemColors.Control;
            btnCancel.Name = "btnCancel";
            btnCancel.Size = btnSize;
            btnCancel.Text = GlobalInfo.Translation.Translate(R.gcCancel);
            btnCancel.Click += Cancel_Click;
            btnCancel.Font = btnFont;

            dgItems = new gcntDataGrid();
            ((System.ComponentModel.ISupportInitialize)(this.dgItems)).BeginInit();
            this.dgItems.BackgroundColor = System.Drawing.Color.FromArgb(System.Convert.ToInt32(System.Convert.ToByte(128)), System.Convert.ToInt32(System.Convert.ToByte(128)), System.Convert.ToInt32(System.Convert.ToByte(128)));
            this.dgItems.CaptionVisible = false;
            this.dgItems.DataMember = "";
            this.dgItems.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgItems.Name = "dgItems";
            this.dgItems.ParentRowsVisible = false;
            this.dgItems.ReadOnly = true;
            this.dgItems.RowHeadersVisible = false;
            this.dgItems.RowHeaderWidth = 10;
            this.dgItems.Size = Scaling.Scaled(new System.Drawing.Size(236, 43));
            this.dgItems.Font = new Font(dgItems.Font.Name, Convert.ToSingle(dgItems.Font.Size * (float)GlobalInfo.gblDisplayMultiplier), FontStyle.Regular);

            //cancel
            llCommands.AddControl(btnCancel, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, btnSize.Height);

            //main layout
            if (!string.IsNullOrEmpty(lblInstructions.Text))
            {
                llMain.AddControl(lblInstructions, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, btnSize.Height * 2);
            }
            llMain.AddControl(dgItems, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.FillEvenly, 0);
            llMain.AddControl(llCommands, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, (int)(btnSize.Height * 1.5));

            //form
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = Scaling.Scaled(new System.Drawing.Size(240, 268));
            this.ControlBox = false;
            this.Controls.Add(llMain);
            this.Name = "gfrmSelRec";
            this.Text = GlobalInfo.Translation.Translate("Select Record");
            this.ResumeLayout(false);
        }

        private void EnableButtons(bool enable)
        {
            btnAccept.Enabled = enable;
            btnCancel.Enabled = enable;
        }

        private void Accept_Click(System.Object sender, System.EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;

            // Widths are stored per form name plus system, so each system keeps its own layout.
            Window.SaveColumnWidths(dgItems.TableStyles[0], this.Name + GlobalInfo.gblSystem);

            this.Close();
        }

        private void Cancel_Click(System.Object sender, System.EventArgs e)
        {
            // Buttons are disabled while the cancel callback runs so a second click cannot
            // re-enter.
            EnableButtons(false);

            if (OnCancel != null)
            {
                OnCancel();
            }

            Window.SaveColumnWidths(dgItems.TableStyles[0], this.Name + GlobalInfo.gblSystem);

            EnableButtons(true);

            // Release drops the data and callbacks so nothing fires again after cancel.
            Release();

            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        private void Release()
        {
            dgItems.DataSource = null;

            drSource = null;

            OnAccept = null;
            OnCancel = null;
        }

         //main method to call
        public void Show()
        {
            //set datasource
            dgItems.DataSource = drSource;
            
            //add table style
            if ((dgItems.TableStyles != null && !dgItems.TableStyles.Contains(GlobalInfo.Items.View)))
            {
                //hide row header
                dgItems.RowHeadersVisible = false;

                //highlight custom color when selected
                dgItems.SelectionBackColor = Color.Cyan;
                // Keeping the normal fore color means the cyan background alone marks the selected
                // row.
                dgItems.SelectionForeColor = dgItems.ForeColor;

                var cellFont = new Font(dgItems.Font.Name, dgItems.Font.Size, FontStyle.Bold);

                //add column widths
                dgItems.TableStyles.Add(GlobalInfo.Items.ItemsStyle(cellFont, dgItems));
                // Default widths are computed from the grid width first, and the saved widths
                // applied below then override them where stored values exist.
                GlobalInfo.Items.SetColumnWidths(dgItems.TableStyles[0], dgItems.Width);
            }

            //restore sization
            Window.RestoreColumnWidths(dgItems.TableStyles[0], this.Name + GlobalInfo.gblSystem);
            Window.RestoreColumnSort(dgItems, this.Name + GlobalInfo.gblSystem, true);

            // Layout is refreshed after binding so the grid fills the space left between the label
            // and the command bar.
            llMain.RefreshLayout();
            EnableButtons(true);

            // Shown modally; Show returns when the dialog closes.
            ShowDialog(Owner);
        }

        #region Events

        private void InputForm_Activated(System.Object sender, System.EventArgs e)
        {

        }

        private void InputForm_Deactivated(object sender, System.EventArgs e)
        {

        }

        private void InputForm_Load(System.Object sender, System.EventArgs e)
        {
            //handle double buffering and set fixed font
            Window.GlobalFormSetup(this);
        }

        private void dgItems_ColumnSorted(System.Object sender, DataGridColumnSortArgs e)
        {
            Window.SaveColumnSort(e.ColumnName, e.Ascending, this.Name + GlobalInfo.gblSystem);
        }

        private void dgItems_MouseDown(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            DataGrid.HitTestInfo hti = null;
            hti = dgItems.HitTest(e.X, e.Y);

            // Pressing a cell selects immediately; a row header press only records the row.
            ClickRow = -1;
            // A press on a column header, a caption or empty space matches neither case, so
            // ClickRow stays -1 and no row is chosen.
            switch (hti.Type)
            {
                case DataGrid.HitTestType.Cell:
                    ClickRow = hti.Row;
                    ProcessClick(hti.Row, hti.Column);
                    break;

                case DataGrid.HitTestType.RowHeader:
                    ClickRow = hti.Row;
                    break;
            }
        }

        private void dgItems_MouseUp(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Failures in the hit test are caught here because the release only updates ClickRow
            // and has nothing to undo.
            try
            {
                DataGrid.HitTestInfo hti = null;

                //get item and subitem clicked on
                hti = dgItems.HitTest(e.X, e.Y);

                //store row and column 
                switch (hti.Type)
                {
                    case DataGrid.HitTestType.Cell:
                    case DataGrid.HitTestType.RowHeader:
                        ClickRow = hti.Row;
                        break;
                }

            }
            catch
            {

            }
        }

        private void ProcessClick(int Row, int Column)
        {
            // A negative row means no data row was hit.
            if (Row < 0) { return; }
            // A press on an empty grid is ignored, so OnAccept never runs without a row to pass.
            if (dgItems.VisibleRowCount == 0) { return; }

            try
            {
                // The buttons stay disabled while OnAccept runs, so a slow callback cannot be
                // followed by a Cancel click.
                EnableButtons(false);

                if (OnAccept != null)
                {
                    // The row index from the grid refers to the bound view, so it is mapped
                    // through the currency manager's list to the underlying row.
                    var cm = (CurrencyManager)dgItems.BindingContext[dgItems.DataSource, dgItems.DataMember];
                    // Example: if sorting makes view row 0 show table row 5, then cm.List[0] is
                    // the DataRowView for row 5, and that DataRow is passed together with the
                    // clicked column index.
                    OnAccept(((DataRowView)cm.List[Row]).Row, Column);
                }

                Window.SaveColumnWidths(dgItems.TableStyles[0], this.Name + GlobalInfo.gblSystem);

                EnableButtons(true);

                // Release runs after the callback and width saving, since both still use the grid
                // and data.
                Release();

                DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // Release and closing come last in the try, so a failure in the callback or in
                // saving widths skips them. The buttons are re-enabled, the message is shown, and
                // the form stays open with its data.
                string e = ex.Message;
                EnableButtons(true);
                Window.mBox(e);
            }
        }

        #endregion
    }
}
