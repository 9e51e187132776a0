/*
 * Maintains the location text of a bin through EDIGBN. Check sends a "Query" request and shows the
 * returned Location. Posting sends an "Update" request, and on success copies the bin, warehouse
 * and location into the BinLookup cache. The warehouse is optional: it is validated only when
 * filled.
 */
using System;
using System.Windows.Forms;

namespace SelbeNo
{
    internal class clsFrmBins : DirectForm
    {
        TextBox tbToBin;
        TextBox tbLocation;
        Button btnCheck;

        internal override void Clear()
        {
            Clear(true);
        }
        /// <summary>
        /// A full clear also empties the warehouse and focuses it. A partial clear keeps the
        /// warehouse and returns to the bin field.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            Post.Clear();

            tbToBin.Text = string.Empty;
            tbLocation.Text = string.Empty;

            if (ClearAll)
            {
                tbStdWhse.Text = string.Empty;
                tbStdWhse.Focus();
            }
            else
            {
                tbToBin.Text = string.Empty;
                tbToBin.Focus();
            }
        }
        public override bool PerformPost()
        {
            bool PerformPost = false;

            Post.Clear();

            // A blank warehouse skips the warehouse check.
            if (tbStdWhse.Text.Trim().Length > 0 && !gmdlChecks.CheckWH(tbStdWhse))
                return (PerformPost);
            Post.Bin = tbToBin.Text;
            Post.Notation = tbLocation.Text;
            Post.Request = "Update";
            if (!Post.PerformEDIGBN())
                return (PerformPost);

            // An error message from the service is shown, focus goes to the warehouse field and
            // the entries stay.
            if (Post.ErrorMessage.Length > 0)
            {
                MessageBox.Show(Post.ErrorMessage, "Posting Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                tbStdWhse.Focus();
            }
            else
            {
                GlobalInfo.BinLookup.Clear();
                GlobalInfo.BinLookup.Bin = Post.Bin;
                GlobalInfo.BinLookup.Warehouse = Post.Warehouse;
                GlobalInfo.BinLookup.Location = Post.Notation;
                // If Update returns false, the entry is added to the cache instead.
                if (!GlobalInfo.BinLookup.Update())
                    GlobalInfo.BinLookup.Add();

                Clear(false);
            }
            return (PerformPost);
        }
        private void frm_Load(System.Object sender, EventArgs e)
        {
            if (!StartLoad())
                return;

            tbStdWhse = cChain.CreateTB(eFieldType.Warehouse);

            tbToBin = cChain.CreateTB(eFieldType.Bin, "tbToBin", "Bin:");

            btnCheck = cChain.CreateBTN("btnCheck", "Check");
            btnCheck.Click += btnCheck_Click;

            tbLocation = cChain.CreateTB(eFieldType.Other, "tbLocation", "Location:", 100);

            Controls.Add(cChain.AddButtons());
            gmdlMenus.AddQueries(this);
            gmdlMenus.AddModules(this);
            gmdlMenus.AddHelp(this);
            gmdlMenus.AddContextMenu(this);

            imgSignal = NetworkStatus.CreateImage();
            Controls.Add(imgSignal);

            bMaximized = Window.Restore(this);

            Activated += frm_Activated;
            frm_Activated(sender, e);

        }

        /// <summary>
        /// Queries the bin's stored location using the same warehouse rule as posting.
        /// </summary>
        private void btnCheck_Click(System.Object sender, System.EventArgs e)
        {
            if (tbStdWhse.Text.Trim().Length > 0 && !gmdlChecks.CheckWH(tbStdWhse))
                return;

            Post.Bin = tbToBin.Text;
            Post.Request = "Query";
            Post.Message = "Querying";
            if (!Post.PerformEDIGBN())
                return;

            if (Post.ErrorMessage.Length > 0)
            {
                MessageBox.Show(Post.ErrorMessage, "Lookup Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                tbLocation.Text = string.Empty;
                tbStdWhse.Focus();
                return;
            }

            // Only the first Location element is used; if none is returned, the location box keeps
            // its text.
            var LocationList = Post.XMLReturn.GetElementsByTagName("Location");
            if (LocationList.Count > 0)
                tbLocation.Text = LocationList.Item(0).InnerText;

            tbLocation.Focus();
        }

        /// <summary>
        /// Runs under the eUnknown program setting.
        /// </summary>
        public clsFrmBins() : base(gclsInfo.eProgram.eUnknown)
        {
            Load += frm_Load;
            Start("Bins", "Bins");
        }
    }
}
