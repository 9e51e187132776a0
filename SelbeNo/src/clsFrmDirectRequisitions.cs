/*
 * Requisition entry form built on DirectForm. frm_Load puts user, password, requisition, an
 * optional warehouse and supplier, stock code, quantity, reason and note fields into the cChain
 * field chain. PerformPost first runs CheckPost, which fills Post from these fields and stops at
 * the first failed check, then calls Post.PerformReqRequest. After a post with no error, a blank
 * requisition box gets the value that Post returned under "Requisition", and only the line fields
 * are cleared, so user, password and requisition stay for the next item.
 */
using System;
using SelbeNo.myControls;

namespace SelbeNo
{
	internal class clsFrmDirectRequisitions : DirectForm
	{
		private myTextbox tbUser;
		private myTextbox tbPassword;
		private myTextbox tbRequisition;
		private myTextbox tbSupplier;
		
		internal override void Clear()
		{
			// The parameterless Clear is a full clear, so the header fields are reset too.
			Clear(true);
		}
		internal override void Clear(bool ClearAll)
		{
			// Post is reset first so values from an earlier post cannot carry into the next one.
			Post.Clear();
			
			tbStdStock.Text = string.Empty;
			// The null check covers a Clear call made before frm_Load has created the quantity
			// box.
			if ((tbQuantity != null))
				tbQuantity.Clear();
		
			ClearNoteAndReference(ClearAll);
			
			// A full clear empties the header and puts focus on the requisition; a line clear
			// keeps the header and puts focus on the stock code.
			if (ClearAll)
			{
				tbUser.Clear();;
				tbPassword.Clear();;
				tbRequisition.Clear();
				// The warehouse and supplier boxes exist only when the Warehouse and Supplier
				// settings are Yes, so they may be null here.
				if ((tbStdWhse != null))
					tbStdWhse.Clear();
				if ((tbSupplier != null))
					tbSupplier.Clear();
				cChain.ToFocus = tbRequisition;
			}
			else
			{
				cChain.ToFocus = tbStdStock;
			}
			
			cChain.ForceFocus();
		}
		private bool CheckPost()
		{
			bool function = false;
            function = false;
			
			Post.Clear();
			
			// Post.Clear runs before user and password are copied in, so every attempt starts from
			// an empty post.
			Post.User = tbUser.Text.Trim();
			Post.Password = tbPassword.Text.Trim();
			if ((tbStdWhse != null))
                if (!gmdlChecks.CheckWH(tbStdWhse)) return function;
			
			if ((tbSupplier != null))
                if (!gmdlChecks.CheckSupplier(tbSupplier)) return function;
			
			// A blank requisition is rejected only when requisition keys are set to Manual. In any
			// other mode a blank is let through, and PerformPost asks for a number back instead.
			if (string.IsNullOrEmpty(tbRequisition.Text.Trim()) & GlobalInfo.Info.ReqKey.Auto == gclsInfo.InfoKey.ifAuto.Manual)
			{
				Window.mBoxPostError("Requisition is required");
                return function;
			}
			
			// Post.PO is filled before CheckReq runs.
			Post.PO = tbRequisition.Text.Trim();
            if (!gmdlChecks.CheckReq(tbRequisition)) return function;
			
            if (!gmdlChecks.CheckStk(tbStdStock)) return function;
			
            if (!gmdlChecks.CheckQty(tbQuantity)) return function;
			
            if (!gmdlChecks.CheckRef(tbReference)) return function;
			
            if (!gmdlChecks.CheckNote(tbNote)) return function;
			
			return true;
		}
		public  override bool PerformPost()
		{
			bool function = false;
			
			if (!CheckPost())
				return function;
			
			// A blank requisition asks Post to return the "Requisition" value. On success it is
			// written into the box, so the following lines post against it.
			if (tbRequisition.Empty)
				Post.AddReturn("Requisition");
			Post.PerformReqRequest();
			
            cChain.LastVisible = true;
            tbStdStock.Focus();
            // The success branch runs only when mBoxPostError reports no error. On an error the
            // entered fields stay as they are for correction.
            if (!Window.mBoxPostError())
            {
                if (tbRequisition.Empty)
                {
                    tbRequisition.Text = Post.GetReturnValue("Requisition");
                }
                Clear(false);
            }
            return function;
		}
		
		private void frm_Load(System.Object sender, System.EventArgs e)
		{
			if (!StartLoad())
				return;
			
			// The fields are added to cChain in the order shown. Warehouse and supplier are
			// inserted only when their settings are Yes.
			tbUser = cChain.CreateTB(eFieldType.Other, "User", "User:");
			tbPassword = cChain.CreateTB(eFieldType.Other, "Password", "Password:");
			tbPassword.PasswordChar = '*';
			tbRequisition = cChain.CreateTB(eFieldType.Other, "Requisition", "Requisition:");
			if (GlobalInfo.Info.IsYes("Warehouse", "", EProgram))
				tbStdWhse = cChain.CreateTB(eFieldType.Warehouse);
			if (GlobalInfo.Info.IsYes("Supplier", "", EProgram))
				tbSupplier = cChain.CreateTB(eFieldType.Other, "Supplier", "Supplier:");
			tbStdStock = cChain.CreateStockCode();
			tbQuantity = cChain.CreateQty();
			// The stock box is given its quantity box.
			tbStdStock.Qty = tbQuantity;
			tbReference = cChain.CreateTB(eFieldType.Reference, "", "Reason:");
			tbNote = cChain.CreateTB(eFieldType.Notation, "", "Notes:");
			
            this.Controls.Add(cChain.AddButtons());
			gmdlMenus.AddQueries(this);
			gmdlMenus.AddModules(this);
			gmdlMenus.AddHelp(this);
			gmdlMenus.AddContextMenu(this);
			imgSignal = NetworkStatus.CreateImage();
			this.Controls.Add(imgSignal);
            bMaximized = Window.Restore(this);
			
			// The handler is attached for later activations, and it is also called once here so
			// this first load gets the same activation handling.
			this.Activated += new System.EventHandler(frm_Activated);
			frm_Activated(sender, e);
		}
		
		public clsFrmDirectRequisitions()
		    : base(gclsInfo.eProgram.eDirectRequisitions)
		{
			// frm_Load is attached before Start runs.
			this.Load += new System.EventHandler(frm_Load);
            Start("DirectRequisitions", "Requisitions");
		}
	}
}
