/*
 * Shows and sets a stock item's default bin in a warehouse. The Lookup button and PerformPost both
 * validate the warehouse and stock code and send the Post request through PerformEDIGSW. The
 * lookup sends an empty Bin and copies the first DefaultBin element of the reply into the bin box.
 * Posting sends the entered bin instead. After a successful post, Clear(false) keeps the warehouse
 * for the next item.
 */
using System;
using System.Windows.Forms;

namespace SelbeNo
{
    internal class clsFrmDefaultBin: DirectForm
    {
        #region Constructors

        public clsFrmDefaultBin() : base(gclsInfo.eProgram.eUnknown)
        {
            Load += new EventHandler(frm_Load);
            Start("DefaultBin", "Warehouse Default Bin");
        }

        #endregion

        #region Public Methods and Operators

        internal override void Clear()
        {
            Clear(true);
        }

        /// <summary>
        /// The stock code and bin are always cleared; a full clear also clears the warehouse and
        /// focuses it, otherwise focus goes to the stock code so the warehouse is kept. Clearing tbStdStock
        /// again in the else branch has no further effect.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            Post.Clear();
            tbStdStock.Text = string.Empty;
            tbToBin.Text = string.Empty;

            if (ClearAll)
            {
                tbStdWhse.Text = string.Empty;
                tbStdWhse.Focus();
            }
            else
            {
                tbStdStock.Text = string.Empty;
                tbStdStock.Focus();
            }
        }

        /// <summary>
        /// Returns false on every path, success included. The outcome shows as a message box on
        /// error, or as cleared stock and bin boxes on success. Checks run warehouse, stock code,
        /// bin, stopping at the first failure.
        /// </summary>
        public override bool PerformPost()
        {
            bool Result = false;

            if (!gmdlChecks.CheckWH(tbStdWhse))
            {
                return Result;
            }

            if (!gmdlChecks.CheckStk(tbStdStock))
            {
                return Result;
            }

            if (!gmdlChecks.CheckBin(tbToBin))
            {
                return Result;
            }

            Post.Bin = tbToBin.Text;

            if (!Post.PerformEDIGSW())
            {
                return Result;
            }

            // On a reported error the entries are kept and focus goes back to the warehouse so
            // they can be corrected.
            if (Post.ErrorMessage.Length > 0)
            {
                MessageBox.Show(Post.ErrorMessage, "Posting Error", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);
                tbStdWhse.Focus();
            }
            else
            {
                Clear(false);
            }

            return Result;
        }

        #endregion

        #region Methods

        private void frm_Load(object sender, EventArgs e)
        {
            if (!StartLoad())
            {
                return;
            }

            tbStdWhse = cChain.CreateTB(eFieldType.Warehouse);
            tbStdStock = cChain.CreateStockCode();
            // Created between the stock code and the bin, so the lookup sits just before the field
            // it fills.
            btnLookup = cChain.CreateBTN("btnLookup", "Lookup");
            btnLookup.Click += btnLookup_Click;
            tbToBin = cChain.CreateTB(eFieldType.Bin, "tbToBin", "Default Bin:");
           
            Controls.Add(cChain.AddButtons());

            // Add menus
            gmdlMenus.AddQueries(this);
            gmdlMenus.AddModules(this);
            gmdlMenus.AddHelp(this);
            gmdlMenus.AddContextMenu(this);

            // Display signal strength
            imgSignal = NetworkStatus.CreateImage();
            Controls.Add(imgSignal);

            // Restore window to its former state
            bMaximized = Window.Restore(this);

            Activated += frm_Activated;
            frm_Activated(sender, e);
        }

        /// <summary>
        /// Bin is blanked so a bin typed earlier is not sent with the query. If the reply has no
        /// DefaultBin element, the bin box keeps its current text. Focus moves to the bin either
        /// way, so the value can be checked and then posted.
        /// </summary>
        private void btnLookup_Click(object sender, EventArgs e)
        {
            if (!gmdlChecks.CheckWH(tbStdWhse))
            {
                return;
            }

            if (!gmdlChecks.CheckStk(tbStdStock))
            {
                return;
            }

            Post.Bin = string.Empty;
            Post.Message = "Querying";

            if (!Post.PerformEDIGSW())
            {
                return;
            }

            if (Post.ErrorMessage.Length > 0)
            {
                MessageBox.Show(Post.ErrorMessage, "Lookup Error", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);
                tbStdWhse.Focus();
                return;
            }

            System.Xml.XmlNodeList elemList = Post.XMLReturn.GetElementsByTagName("DefaultBin");
            if (elemList.Count > 0)
            {
                tbToBin.Text = elemList.Item(0).InnerText;
            }

            tbToBin.Focus();
        }

        #endregion

        private myControls.myTextbox tbToBin;
        private System.Windows.Forms.Button btnLookup;
    }
}
