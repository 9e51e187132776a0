/*
 * Shows the detail lines of the current document in a read-only grid, under a header and above an
 * Exit button. The static LayOut takes the form and its controls as arguments, builds them into a
 * vertical LinearLayoutPanel and returns that panel for later RefreshLayout calls. Every time the
 * form becomes visible, it binds the grid again, builds a new table style and restores the column
 * widths saved under the form name plus GlobalInfo.gblSystem. Exit saves the widths under the same
 * key, closes the form and shows gmdlMain.ReturnForm.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelbeNo
{
    /// <summary>
    /// The scanned lines (GlobalInfo.Details) of the current document, opened from the items
    /// screen's View menu. The items screen hides itself before it opens this one, so Exit shows
    /// the return form again.
    /// </summary>
    public class gfrmDetails : Form
    {
        private LinearLayoutPanel llMain;
        private Label lblHeader;
        private gcntDataGrid dgDetails;
        private Button btnExit;

        public gfrmDetails()
        {
            Load += gfrmDetails_Load;
            VisibleChanged += gfrmDetails_VisibleChanged;
            InitializeComponent();
        }

        private void gfrmDetails_Load(object sender, EventArgs e)
        {
            Window.GlobalFormSetup(this);
        }

        /// <summary>
        /// The columns of the view follow the program and the document's options, so the style is
        /// built again each time.
        /// </summary>
        private void gfrmDetails_VisibleChanged(object sender, EventArgs e)
        {
            // Hiding the form also raises VisibleChanged; data is loaded only when the form is
            // shown.
            if (!Visible)
                return;
            // The finally block turns the wait indicator off even when loading throws.
            Window.Waiting(true);
            try
            {
                lblHeader.Text = GlobalInfo.Translation.Translate(R.gcDetails) + " " + GlobalInfo.Status.Header();
                dgDetails.DataSource = GlobalInfo.Details.View();
                // Old styles are cleared first, so TableStyles[0] is always the style just built;
                // both the restore and the save use index 0.
                dgDetails.TableStyles.Clear();
                Font BoldFont = new Font(dgDetails.Font.Name, dgDetails.Font.Size, FontStyle.Bold);
                dgDetails.TableStyles.Add(GlobalInfo.Details.Style(BoldFont, dgDetails));
                // The key adds gblSystem to the form name, so widths are kept separately for each
                // gblSystem value.
                Window.RestoreColumnWidths(dgDetails.TableStyles[0], Name + GlobalInfo.gblSystem);
            }
            catch (Exception ex)
            {
                // Errors are shown and not rethrown; the form stays open with whatever was loaded.
                Window.mBoxError(ex.Message, "Error Loading Data");
            }
            finally
            {
                Window.Waiting(false);
            }
            // Runs after an error as well, because the catch lets execution continue.
            llMain.RefreshLayout();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            // If loading failed before a style was added, there is nothing to save.
            if (dgDetails.TableStyles.Count > 0)
                Window.SaveColumnWidths(dgDetails.TableStyles[0], Name + GlobalInfo.gblSystem);
            DialogResult = DialogResult.OK;
            Close();
            // The form is closed before the return form is shown again; with no return form,
            // nothing is shown.
            if (gmdlMain.ReturnForm != null)
                gmdlMain.ReturnForm.Show();
        }

        private void InitializeComponent()
        {
            lblHeader = new Label();
            dgDetails = new gcntDataGrid();
            btnExit = new Button();
            dgDetails.Name = "dgDetails";
            btnExit.Click += btnExit_Click;
            llMain = LayOut(this, lblHeader, dgDetails, btnExit);
            Name = "gfrmDetails";
            Text = GlobalInfo.gblSystemName;
        }

        /// <summary>
        /// Lays the screen out as a bold header, the read-only grid and the Exit button (the
        /// form's Cancel button), down the panel it returns; SystemInfo is laid out here too.
        /// </summary>
        internal static LinearLayoutPanel LayOut(Form Screen, Label lblHeader, gcntDataGrid Grid, Button btnExit)
        {
            LinearLayoutPanel llMain = new LinearLayoutPanel(Orientation.Vertical) { BackColor = GlobalInfo.gblBackColor };
            // The button height ht is the unit for the whole layout: a margin of ht/4 and fixed
            // rows of height ht. For an unscaled height of 23, the margin is 5 by integer
            // division.
            Size btnSize = System.Drawing.Scaling.Scaled(new Size(75, 23));
            int ht = btnSize.Height;

            ((System.ComponentModel.ISupportInitialize)Grid).BeginInit();
            // Layout is suspended and the grid held in BeginInit while properties are set;
            // ResumeLayout(false) does not force an immediate layout.
            Screen.SuspendLayout();

            lblHeader.Font = new Font("Tahoma", 9F, FontStyle.Bold);
            lblHeader.Name = "lblHeader";
            lblHeader.TextAlign = ContentAlignment.TopCenter;

            Grid.BackgroundColor = Color.FromArgb(128, 128, 128);
            Grid.CaptionVisible = false;
            Grid.HeaderForeColor = SystemColors.ControlText;
            Grid.ParentRowsVisible = false;
            Grid.ReadOnly = true;
            Grid.RowHeadersVisible = false;
            Grid.Font = System.Drawing.Scaling.Scaled(Grid.Font);

            btnExit.BackColor = SystemColors.ButtonFace;
            btnExit.Name = "btnExit";
            btnExit.Size = btnSize;
            btnExit.Font = System.Drawing.Scaling.Scaled(btnExit.Font);
            btnExit.Text = GlobalInfo.Translation.Translate(R.gcExit);

            llMain.Dock = DockStyle.Fill;
            llMain.LayoutMargin = new Padding(ht / 4);
            llMain.AddControl(lblHeader, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, ht);
            // The grid's FillEvenly row takes the height left over by the two fixed rows.
            llMain.AddControl(Grid, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.FillEvenly, 0);
            llMain.AddControl(btnExit, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, ht);

            Screen.AutoScaleDimensions = new SizeF(96F, 96F);
            Screen.AutoScaleMode = AutoScaleMode.Dpi;
            Screen.BackColor = SystemColors.Window;
            Screen.ClientSize = System.Drawing.Scaling.Scaled(new Size(240, 268));
            Screen.ControlBox = false;
            // As the CancelButton, Exit is also triggered by Escape.
            Screen.CancelButton = btnExit;
            Screen.Controls.Add(llMain);
            ((System.ComponentModel.ISupportInitialize)Grid).EndInit();
            Screen.ResumeLayout(false);
            return llMain;
        }
    }
}
