using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using SelbeNo.My;

namespace SelbeNo
{
	/// <summary>
	/// Perform a LP warehouse transfer
	/// </summary>
	public class clsFrmLPWhseTransfers : DirectForm
	{
		// ===========================================================================================================
		// Allow Out
		private bool allowOut = true;

		// ===========================================================================================================
		// Allow In
		private bool allowIn = true;

		// ===========================================================================================================
		// Allow Out (No Dest)
		private bool allowOutND = true;

		// ===========================================================================================================
		// Allow Immediate
		private bool allowImmediate = true;

		// ===========================================================================================================
		// Number of Allowed transfers (1 For no radio buttons)
		private int allowed = 1;

		// ===========================================================================================================
		// Transfer Type Buttons
		private RadioButton rbWhseIn;
		private RadioButton rbWhseOutND;
		private RadioButton rbWhseImmediate;
		private RadioButton rbWhseOut;
		/// <summary>
		/// Warehouse Transfer Type
		/// </summary>
		private gclsInfo.eWhseTransfer TransferType;

		/// <summary>
		/// The transfer type as a string.
		/// </summary>
		private string TType;

		/// <summary>
		/// Flag to reference transfer to status
		/// </summary>
		private bool bRefToStatus;

		/// <summary>
		/// Flag to default bin
		/// </summary>
		private bool bDefaultBin;

		/// <summary>
		/// Instantiate AskQuery
		/// </summary>
		private AskQueryClass AskQuery = new AskQueryClass();

		/// <summary>
		/// Instance of LP class
		/// </summary>
		private gclsLP LP = new gclsLP();

		/// <summary>
		/// Create default instance of this form
		/// </summary>
		public clsFrmLPWhseTransfers()
			: base(gclsInfo.eProgram.eLPWhseTransfers)
		{
			// Setup runs on Load rather than here, so the fields and radio buttons are built each
			// time the form loads.
			Load += frm_Load;
			Start("LPWhseTransfers", "LP Whse Transfers");
		}

		/// <summary>
		/// Clear all fields
		/// </summary>
		internal override void Clear()
		{
			// A plain clear always clears everything, including what the base form clears.
			Clear(true);
		}

		/// <summary>
		/// Clear the fields
		/// </summary>
		internal override void Clear(bool ClearAll)
		{
			base.Clear(ClearAll);
			tbLP.Clear();
			tbStdWhse.Clear();
			tbBin.Clear();
			// Focus goes back to the first field of the chain, so the next scan starts at the top.
			cChain.SetFirstFocus();
		}

		/// <summary>
		/// Check the entered values before posting
		/// </summary>
		private bool PerformChecks()
		{
			// A single plate that was not added to the list
			bool bAddPlate = lbList.Items.Count == 0;
			if (bAddPlate)
			{
				// With nothing on the list, the typed plate is checked here and added once all
				// checks pass, so that PerformActions still posts exactly one plate.
				if (!gmdlChecks.CheckLP(tbLP))
					return false;
			}

			if (!gmdlChecks.CheckDestinationWH(tbStdWhse))
				return false;

			// A transfer into the warehouse the plate is already in is refused before any bin or
			// reference checks.
			if (Post.DestinationWarehouse == AskQuery.Warehouse)
			{
				Window.mBoxError("Destination warehouse must be different from current warehouse");
				return false;
			}

			// The bin is checked against the destination warehouse, which is why the warehouse
			// check must come first.
			if (!gmdlChecks.CheckDestinationBin(tbBin, Post.DestinationWarehouse))
				return false;

			if (!gmdlChecks.CheckRef(tbReference))
				return false;

			if (!gmdlChecks.CheckNote(tbNote))
				return false;

			switch (TransferType)
			{
				case gclsInfo.eWhseTransfer.eImmediate:
					TType = "WhseTransfer";
					break;
				case gclsInfo.eWhseTransfer.eIn:
					TType = "WhseTransferIn";
					break;
				case gclsInfo.eWhseTransfer.eOut:
					TType = "WhseTransferOut";
					break;
			}

			// Transfers are always posted as immediate
			Post.WhseTransferType = gclsInfo.eWhseTransfer.eImmediate;
			TType = "WhseTransfer";

			// AskQuery receives the destination, so that each plate query in PostOne carries it.
			AskQuery.DestinationWarehouse = Post.DestinationWarehouse;
			AskQuery.DestinationBin = Post.DestinationBin;
			if (bAddPlate)
				AddToList(tbLP.Text);
			return true;
		}

		/// <summary>
		/// Post each plate on the list
		/// </summary>
		private bool PerformActions()
		{
			// An empty list posts nothing and still reports success.
			if (lbList.Items.Count > 0)
			{
				string Plate = string.Empty;
				for (int i = 0; i < lbList.Items.Count; i++)
				{
					Plate = lbList.Items[i].ToString();
					// The message stays up across plates; PerformPost hides it once after the
					// whole list.
					GlobalInfo.gblMessage.ShowMessage("Checking Plate " + Plate);
					if (!PostOne(Plate))
					{
						// In Post check mode the hidden list holds only the plate field's plate.
						if (LPCheck == DirectForm.eLPCheck.Post)
							lbList.Items.Clear();
						return false;
					}
					// A posted plate leaves the list, so posting again after a failure does not
					// transfer it twice.
					lbList.Items.RemoveAt(i--);
				}
			}

			return true;
		}

		/// <summary>
		/// Perform post
		/// </summary>
		public override bool PerformPost()
		{
			// Post is cleared once for the batch, not between plates; PostOne sets the plate
			// fields it needs on every call.
			Post.Clear();

			if (!PerformChecks())
				return false;

			// Registration checks are off and a trace ID is set for the whole batch, so all plates
			// post under one trace.
			GlobalInfo.SYSPRO.DisableRegistrationCheck();
			GlobalInfo.SYSPRO.SetTraceID();

			bool Posted = PerformActions();

			// Teardown runs in reverse order of setup, whether or not the posting reported
			// success.
			GlobalInfo.SYSPRO.ClearTraceID();
			GlobalInfo.SYSPRO.EnableRegistrationCheck();
			GlobalInfo.gblMessage.HideMessage();

			if (!Posted)
				return false;

			// Fields and list are cleared only after a successful post, so a failed batch keeps
			// what was entered.
			Clear(true);
			return true;
		}

		/// <summary>
		/// Transfer one plate and update its location
		/// </summary>
		private bool PostOne(string LP)
		{
			// Query the plate
			gclsXML Query = AskQuery.LPQuery(LP, TType);
			// The plate query is sent for the transfer type in TType, and its raw result feeds the
			// transfer post below.
			string Result = GlobalInfo.SYSPRO.Query("EDILPQ", Query.XMLString);

			XmlDocument Doc = new XmlDocument();
			// With no resolver, external entities and DTDs named in the returned XML are never
			// fetched.
			Doc.XmlResolver = null;
			try
			{
				// A result that does not parse leaves the document empty, so no ErrorDescription
				// is found and the raw result is passed on as is.
				Doc.Load(new StringReader(Result));
			}
			catch
			{
			}

			XmlNodeList Errors = Doc.GetElementsByTagName("ErrorDescription");
			if (Errors.Count > 0)
			{
				// Only the first error is shown, and focus returns to the plate field for a
				// rescan.
				Window.mBoxError(Errors.Item(0).InnerXml);
				cChain.ForceFocus(tbLP);
				return false;
			}

			// Transfer the stock
			Post.PerformWhseTransfer(Result);
			// A failed transfer returns before the plate master update, so the plate's location is
			// not changed for stock that did not move.
			if (Window.mBoxPostError())
				return false;

			// Move the plate to the destination
			Post.ParentPlate = string.Empty;
			Post.Plate = LP;
			Post.Action = "Update";
			Post.Warehouse = Post.DestinationWarehouse;
			Post.Bin = Post.DestinationBin;

			// With the reference-to-status option on, an empty reference clears the plate's
			// message and a filled one becomes its status message.
			if (bRefToStatus && tbReference != null)
			{
				if (tbReference.Empty)
					Post.AddExtraXMLIn("Clear", "Message");
				else
					Post.AddExtraXMLIn("StatusMessage", tbReference.Text);
			}

			Post.PerformLPMaster();
			if (Window.mBoxPostError())
				return false;

			return true;
		}

		/// <summary>
		/// Check the entered plate
		/// </summary>
		private bool CheckPlate()
		{
			if (!gmdlChecks.CheckLP(tbLP))
				return true;

			string Plate = tbLP.Text.Trim();

			// A plate already on the list is refused, so one plate is never posted twice in a
			// batch.
			if (OnList(Plate))
			{
				Window.mBoxError("Already on the list");
				return false;
			}

			Post.Clear();

			// With check mode None, no lookup is done and the plate goes straight to the list.
			if (LPCheck != DirectForm.eLPCheck.None && !LookupLP(Plate))
				return false;

			// In Post check mode the plate is looked up but not listed here; PerformChecks adds it
			// at post time.
			if (LPCheck != DirectForm.eLPCheck.Post)
			{
				AddToList(Plate);
				tbLP.Clear();
				tbLP.Focus();
			}

			return true;
		}

		/// <summary>
		/// Form starts
		/// </summary>
		private void frm_Load(object sender, EventArgs e)
		{
			if (!StartLoad())
				return;

			// The radio buttons are created only when more than one transfer type is allowed. With
			// allowed at 1 none exist, and TransferType keeps its default.
			if (allowed > 1) 
			{
				Panel P = cChain.CreatePanel("RB");

				if (allowOut) 
				{
					rbWhseOut = cChain.CreateRB(P, "WhseOut", "Out");
					rbWhseOut.CheckedChanged += rbWhseOut_CheckedChanged;
				}

				if (allowImmediate) 
				{
					rbWhseImmediate = cChain.CreateRB(P, "WhseImmed", "Immediate");
					rbWhseImmediate.CheckedChanged += rbWhseImmediate_CheckedChanged;
				}

				if (allowOutND) 
				{
					rbWhseOutND = cChain.CreateRB(P, "WhseOutND", "Out (No Dest)");
					rbWhseOutND.CheckedChanged += rbWhseOutND_CheckedChanged;
				}

				if (allowIn) 
				{
					rbWhseIn = cChain.CreateRB(P, "WhseIn", "In");
					rbWhseIn.CheckedChanged += rbWhseIn_CheckedChanged;
				}
			}

			// Variables that control program operations
			bRefToStatus = GlobalInfo.Info.IsYes("RefToStatus");
			bDefaultBin = GlobalInfo.Info.IsYes("DefaultBin");

			// Plates are checked when posting
			SetLPCheck(DirectForm.eLPCheck.Post);

			// Fields
			tbLP = cChain.CreateTB(eFieldType.Plate);
			tbStdWhse = cChain.CreateTB(eFieldType.Warehouse, "WH", "To Warehouse");
			tbBin = cChain.CreateTB(eFieldType.Bin, "Bin", "To Bin");
			tbReference = cChain.CreateTB(eFieldType.Reference);
			tbNote = cChain.CreateTB(eFieldType.Notation);

			// List of selected plates, hidden when plates are checked on post
			Panel L = AddListBox("Selected LPs");
			// In Post check mode plates are never listed while scanning, so the list panel is
			// collapsed to zero height.
			if (LPCheck == DirectForm.eLPCheck.Post)
				L.Height = 0;

			// Every plate validation in the chain is routed through HandleValidate.
			cChain.ValidatePlate += HandleValidate;

			EndLoad();

			// Activation is run once by hand after loading finishes.
			frm_Activated(sender, e);
		}

		/// <summary>
		/// Out transfer selected
		/// </summary>
		private void rbWhseOut_CheckedChanged(object sender, EventArgs e)
		{
			if (!rbWhseOut.Checked) return;

			TransferType = gclsInfo.eWhseTransfer.eOut;
			AfterTransferTypeChanged();
		}

		/// <summary>
		/// Out (No Dest) transfer selected
		/// </summary>
		private void rbWhseOutND_CheckedChanged(object sender, EventArgs e)
		{
			if (!rbWhseOutND.Checked) return;

			TransferType = gclsInfo.eWhseTransfer.eOutND;
			AfterTransferTypeChanged();
		}

		/// <summary>
		/// Immediate transfer selected
		/// </summary>
		private void rbWhseImmediate_CheckedChanged(object sender, EventArgs e)
		{
			if (!rbWhseImmediate.Checked) return;

			TransferType = gclsInfo.eWhseTransfer.eImmediate;
			AfterTransferTypeChanged();
		}

		/// <summary>
		/// In transfer selected
		/// </summary>
		private void rbWhseIn_CheckedChanged(object sender, EventArgs e)
		{
			if (!rbWhseIn.Checked) return;

			TransferType = gclsInfo.eWhseTransfer.eIn;
			AfterTransferTypeChanged();
		}

		/// <summary>
		/// After transfer type changed
		/// </summary>
		private void AfterTransferTypeChanged()
		{
		}

		/// <summary>
		/// Handle plate validation
		/// </summary>
		public void HandleValidate(string Name, ref bool Cancel)
		{
			// 2021-02-05 - added other forms handling events
			if (this.Name != gmdlMain.CurrentForm) return;

			if (Name == "tbLP")
			{
				// A failed check cancels the validation, which keeps the user in the plate field.
				Cancel = !CheckPlate();
				if (!Cancel)
				{
                    // Set the details.
                    SetLPDetails();
                }
			}
        }

        /// <summary>
        /// Look up LP
        /// </summary>
        private bool LookupLP(string Plate)
		{
			// Lookup LP
			GlobalInfo.gblMessage.ShowMessage(LP.ShowMesssage(Plate));

			// The lookup shares this form's AskQuery, so results it stores there are visible to
			// SetLPDetails and PostOne.
			if (LP.AskQuery == null)
				LP.AskQuery = AskQuery;

			LP.CheckActive = true;
			LP.CheckStock = true;
			LP.CheckStockTake = true;
			LP.CheckTopPlate = true;
			LP.CheckWarehouse = true;
			bool Found = LP.LookupLP(Plate);

			GlobalInfo.gblMessage.HideMessage();

			if (!Found)
			{
				Window.mBoxError(LP.ErrorMessage, LP.ErrorHeader(Plate));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Update screen with LP Details
		/// </summary>
		private void SetLPDetails()
		{
			// With the default-bin option on, the bin field is filled from AskQuery after each
			// accepted plate. The user can still overwrite it.
			if (bDefaultBin)
            {
                // Set the bin to the current bin on the plate.
                tbBin.Text = AskQuery.Bin;
            }
		}
	}
}
