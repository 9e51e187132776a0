/*
 * Shows name and value rows of system information in a grid and reloads them every time the form
 * becomes visible, so a form kept and shown again shows current values. Load applies the program's
 * common form setup. The layout panel comes from gfrmDetails.LayOut and is refreshed after each
 * reload.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace SelbeNo
{
    /// <summary>
    /// The System menu's System Information: the Info/Value rows of GlobalInfo.GetSystemInfoDV,
    /// read again each time the screen is shown.
    /// </summary>
    public class SystemInfo : Form
    {
        private LinearLayoutPanel llMain;
        private Label lblHeader;
        private gcntDataGrid dgInfo;
        private Button btnExit;

        public SystemInfo()
        {
            Load += SystemInfo_Load;
            VisibleChanged += SystemInfo_VisibleChanged;
            InitializeComponent();
        }

        private void SystemInfo_Load(object sender, EventArgs e)
        {
            Window.GlobalFormSetup(this);
        }

        private void SystemInfo_VisibleChanged(object sender, EventArgs e)
        {
            if (!Visible)
                return;
            // The wait indicator is switched off in finally, so a failing read does not leave it
            // on.
            Window.Waiting(true);
            try
            {
                DataView dv = GlobalInfo.GetSystemInfoDV();
                dgInfo.DataSource = dv;
                // The style is keyed by table name and added only once, so the column widths
                // worked out on the first showing stay for later ones.
                if (!dgInfo.TableStyles.Contains(dv.Table.TableName))
                    dgInfo.TableStyles.Add(Style(dv.Table.TableName));
            }
            finally
            {
                Window.Waiting(false);
            }
            llMain.RefreshLayout();
        }

        /// <summary>
        /// The value column takes what the info column leaves of the grid's width.
        /// </summary>
        private DataGridTableStyle Style(string MappingName)
        {
            DataGridTableStyle ts = new DataGridTableStyle();
            ts.MappingName = MappingName;

            DataGridTextBoxColumn column = new DataGridTextBoxColumn();
            column.MappingName = "Info";
            column.HeaderText = GlobalInfo.Translation.Translate("Info");
            column.Width = (int)(90 * GlobalInfo.gblDisplayFactor.Width);
            ts.GridColumnStyles.Add(column);

            column = new DataGridTextBoxColumn();
            column.MappingName = "Value";
            column.HeaderText = GlobalInfo.Translation.Translate("Value");
            // Example with display factor 1: a grid 300 wide gives 300 - 90 - 4 = 206. A grid 200
            // wide would give 106, so the 140 minimum applies and the columns are wider than the
            // grid.
            column.Width = Math.Max(dgInfo.ClientSize.Width - ts.GridColumnStyles[0].Width - 4, (int)(140 * GlobalInfo.gblDisplayFactor.Width));
            ts.GridColumnStyles.Add(column);
            return ts;
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            lblHeader = new Label();
            dgInfo = new gcntDataGrid();
            btnExit = new Button();
            lblHeader.Text = GlobalInfo.Translation.Translate(R.gcSystemInformation);
            dgInfo.Name = "dgInfo";
            btnExit.Click += btnExit_Click;
            llMain = gfrmDetails.LayOut(this, lblHeader, dgInfo, btnExit);
            Name = "SystemInfo";
            Text = GlobalInfo.Translation.Translate(R.gcSystemInformation);
        }
    }
}
