/*
 * Builds a job allocation screen with job, warehouse, stock code and quantity fields, and posts
 * each entry through Post.PerformJobAllocation. frm_Load creates the fields in entry order and
 * wires up the buttons and menus. PerformPost validates the fields in that same order before
 * posting, and Clear resets the form afterwards.
 */
using System;
using System.Windows.Forms;



namespace SelbeNo
{
	internal class clsFrmJobAllocations : DirectForm
	{

		# region "Constructor"


		public clsFrmJobAllocations()
			: 
			base (gclsInfo.eProgram.eJobAllocations) 
			
		{
			Load += new System.EventHandler(frm_Load);
			Start("JobAllocations", "Job Allocations");

		}
		
		#endregion

		#region "Methods"

		#region Private Methods

		internal override void Clear()
		{
			Clear(true);
		}

		/// <summary>
		/// With ClearAll false, only the stock code and quantity are reset, so the job and
		/// warehouse carry over to the next line and focus returns to the stock code.
		/// </summary>
		internal override void Clear(bool ClearAll)
		{
			Post.Clear();
			tbStdStock.Clear();
			tbQuantity.Clear();

			if ( ClearAll )
      {
        tbJob.Clear();
				tbStdWhse.Clear();
				cChain.ToFocus = tbJob;
			}
			else
			{
				cChain.ToFocus = tbStdStock;
			}
			cChain.ForceFocus();

		}

		public override bool PerformPost()
		{
			bool functionReturnValue = false;


			// Each check stops at the first invalid field, in screen order: job, warehouse, stock
			// code, quantity.
			Post.Clear();
			if ( ! gmdlChecks.CheckJob(tbJob) )
				return functionReturnValue;
			if ( ! gmdlChecks.CheckWH(tbStdWhse) )
				return functionReturnValue;
			if ( ! gmdlChecks.CheckStk(tbStdStock) )
				return functionReturnValue;
			if ( ! gmdlChecks.CheckQty(tbQuantity) )
				return functionReturnValue;


      if ( !Post.PerformJobAllocation() )
      {
        return functionReturnValue;
      }

			// A non-empty error message keeps the entry on screen and focuses the warehouse;
			// otherwise a partial clear readies the next stock line.
			if (Post.ErrorMessage.Length > 0)
      {
				System.Windows.Forms.MessageBox.Show(Post.ErrorMessage, "Posting Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				tbStdWhse.Focus();
			}
			else 
			{
				Clear(false);
			}
      
			cChain.LastVisible = true;

			return functionReturnValue;
		}

		#endregion
		#region Events

		private void frm_Load(object sender, System.EventArgs e)
		{

			if ( ! StartLoad() )
				return ;


			tbJob = cChain.CreateTB(eFieldType.Job);
			cChain.AddLastButton(tbJob.Parent);

			tbStdWhse = cChain.CreateTB(eFieldType.Warehouse);
			tbStdStock = cChain.CreateStockCode();
      tbQuantity = cChain.CreateQty();
      tbStdStock.Qty = tbQuantity ;


			this.Controls.Add(cChain.AddButtons());

		
			//This is a done-deal...
			gmdlMenus.AddQueries( this); 
			gmdlMenus.AddModules( this);
			gmdlMenus.AddHelp( this);
			gmdlMenus.AddContextMenu( this);

      //Add a network status indication on this form
      imgSignal = NetworkStatus.CreateImage();
      this.Controls.Add( imgSignal);

			bMaximized = Window.Restore(this);

      Activated += frm_Activated ;
			frm_Activated(sender, e);
		}
		#endregion

		#endregion


	}
}
