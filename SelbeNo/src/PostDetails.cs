/*
 * Carries every field a posting transaction may need, from header values such as job, stock code
 * and quantities to label, plate and user-field data, in one mutable object. The constructor walks
 * its own properties by reflection so that strings start empty and numbers and flags start at zero
 * or false, then sets a few non-zero defaults and empty lists. Clear resets an existing object by
 * copying every property from a freshly built instance, and CopyTo copies scalar properties to
 * another instance while giving it this object's list items in its own lists.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;

namespace SelbeNo
{
	public class PostDetails
	{
		#region Document Header
		public string GRN { get; set; }
		public string Job { get; set; }
		public string Operation { get; set; }
		public int Shipment { get; set; }
		public string ToCompany { get; set; }
		public bool CaptureReplace { get; set; }
		public string Employee { get; set; }
		public string Supplier { get; set; }
		public string WorkCenter { get; set; }
		public string RateIndicator { get; set; }
		public decimal Runtime { get; set; }
		public decimal SetupTime { get; set; }
		public decimal StartupTime { get; set; }
		public decimal TeardownTime { get; set; }
		public bool Complete { get; set; }
		public string Customer { get; set; }
		public string PO { get; set; }
		public string SO { get; set; }
		public string SOLine { get; set; }
		public string StockCode { get; set; }
		public decimal Quantity { get; set; }
		public decimal JobQty { get; set; }
		public decimal KitQty { get; set; }
		public decimal ReceiptQty { get; set; }
		public string Bin { get; set; }
		public string DestinationBin { get; set; }
		public string Lot { get; set; }
		public string Serial { get; set; }
		public bool AutoSerial { get; set; }
		public string Revision { get; set; }
		public string Release { get; set; }
		public string Reference { get; set; }
		public string Notation { get; set; }
		public string Ticket { get; set; }
		public string UOM { get; set; }
		public bool Physical { get; set; }
		public bool BFIssue { get; set; }
		public bool BFLevel { get; set; }
		public string JnlWH { get; set; }
		public string Request { get; set; }
		public bool ForceIgnoreWarnings { get; set; }
		public bool AdjustExpiredLots { get; set; }
		public string Classification { get; set; }
		public string Route { get; set; }
		public int Line { get; set; }
		public string AlphaLine { get; set; }
		public decimal Cost { get; set; }
		public decimal MaterialValue { get; set; }
		public decimal LaborValue { get; set; }
		public bool Labels { get; set; }
		public string LabelType { get; set; }
		public string LabelCode { get; set; }
		public bool LabelCodeOptional { get; set; }
		public string Action { get; set; }
		public string Status { get; set; }
		public string JobCreationUOM { get; set; }
		public bool IssueSubContractLabor { get; set; }
		public string LedgerCode { get; set; }
		public bool IncludeAllocations { get; set; }
		public bool IssueCompletedAllocations { get; set; }
		public bool IssueToMaxOutstanding { get; set; }
		public bool ReturnWhenQtyIssueZero { get; set; }
		public string ID { get; set; }
		public int LabelCount { get; set; }
		public int LabelSets { get; set; }
		public int LabelSequence { get; set; }
		public string User { get; set; }
		/// <summary>
		/// Credentials travel with the posting data and are reset to empty strings by the
		/// constructor and by Clear.
		/// </summary>
		public string Password { get; set; }
		public bool RealTimeGL { get; set; }
		public bool Inspection { get; set; }
		public string LotExpiry { get; set; }
		public string Hierarchy { get; set; }
		public bool CreateBins { get; set; }
		public bool CreateLots { get; set; }
		public bool CreateSerials { get; set; }
		public string Container { get; set; }
		public string Plate { get; set; }
		public List<Post.PlateInfo> PlateList { get; set; }
		public string ParentPlate { get; set; }
		public string PalletCarton { get; set; }
		public decimal Weight { get; set; }
		public string VBValidation { get; set; }
		public string VBProcess { get; set; }
		public bool ShowMessage { get; set; }
		public string LastJournal { get; set; }
		public List<Post.SerialInfo> Serials { get; set; }
		#endregion
		#region Class Variables
		public bool KeepSerials { get; set; }
		public gclsCFF CFFClass { get; set; }
		public decimal ScrapQty { get; set; }
		public List<Post.MaterialInfo> Material { get; set; }
		public XmlDocument ScriptDoc { get; set; }
		public string Warehouse { get; set; }
		public string DestinationWarehouse { get; set; }
		public string IssueWarehouse { get; set; }
		public string Basis { get; set; }
		/// <summary>
		/// DateTime properties are not touched by the constructor's type switch, so they start as
		/// DateTime.MinValue.
		/// </summary>
		public DateTime TransactionDate { get; set; }
		public DateTime LotExpiryDate { get; set; }
		#endregion
		#region NM Expense Create
		public string NmReference { get; set; }
		public string NmLedgerCode { get; set; }
		public string NmSupplier { get; set; }
		public decimal NmAmount { get; set; }
		#endregion
		#region LP Master/Detail User Fields
		public string LPMasterUser1{ get; set; }
		public string LPMasterUser2{ get; set; }
		public string LPMasterUser3{ get; set; }
		public string LPMasterUser4{ get; set; }
		public string LPMasterUser5{ get; set; }
		public string LPDetailUser1{ get; set; }
		public string LPDetailUser2{ get; set; }
		public string LPDetailUser3{ get; set; }
		public string LPDetailUser4{ get; set; }
		public string LPDetailUser5{ get; set; }
		#endregion
		public string CycleCount { get; set; }
		public string ScanCode { get; set; }
		public string Bucket { get; set; }

		public void Clear(bool keepSerials)
		{
			// The loop below overwrites these fields with the fresh instance's empty lists, so
			// after Clear they are empty rather than null; Serials keeps its current list only
			// when keepSerials is true.
			Material = null;
			if (!keepSerials)
				Serials = null;
			PlateList = null;
            // A new instance supplies the reset values, so ForceIgnoreWarnings is re-read from
            // GlobalInfo and the constructor's defaults come back.
            PostDetails pd = new PostDetails();
            foreach (PropertyInfo pI in this.GetType().GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
            {
                object val = pI.GetValue(pd, null);
                // Every property except Serials is copied when keepSerials is true; otherwise
                // Serials also receives the new instance's empty list.
                if (!(pI.Name == "Serials" && keepSerials))
                    pI.SetValue(this, val, null);
            }
            pd = null;
		}

		/// <summary>
		/// Scalar and reference properties such as CFFClass and ScriptDoc are assigned directly, so
		/// both objects refer to the same instances of those; the three lists remain separate
		/// objects.
		/// </summary>
		public void CopyTo(PostDetails newPD)
		{
			foreach (PropertyInfo pI in this.GetType().GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
			{
                object val = pI.GetValue(this, null);
                // The runtime type name of List<T> is "List`1", so this prefix test catches
                // Material, Serials and PlateList and leaves them to the loops below.
                if (pI.PropertyType.Name.StartsWith("List`")) continue;
                pI.SetValue(newPD, val, null);
            }
            // The target's lists are emptied and refilled, so they must not be null; after CopyTo
            // they hold the same elements as this object's lists.
            newPD.Material.Clear();
            foreach (Post.MaterialInfo mInfo in this.Material)
            {
                newPD.Material.Add(mInfo);
            }
            newPD.Serials.Clear();
            foreach (Post.SerialInfo sInfo in this.Serials)
            {
                newPD.Serials.Add(sInfo);
            }
            newPD.PlateList.Clear();
            foreach (Post.PlateInfo plateInfo in this.PlateList)
            {
                newPD.PlateList.Add(plateInfo);
            }
		}
		public PostDetails()
		{
			// Only String, Boolean, Int32 and Decimal properties are set here; lists, dates,
			// CFFClass and ScriptDoc keep their defaults until the assignments below.
			foreach (PropertyInfo pI in this.GetType().GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
			{
                string pType = pI.PropertyType.Name;
                if (pType == "String")
                    pI.SetValue(this, string.Empty, null);
                else if (pType == "Boolean")
                    pI.SetValue(this, false, null);
                else if (pType == "Int32")
                    pI.SetValue(this, 0, null);
                else if (pType == "Decimal")
                    pI.SetValue(this, 0M, null);
			}
			// These non-zero defaults are applied after the reflection pass so that the pass
			// cannot overwrite them.
			RateIndicator = "1";
			// Read from the global settings at construction time, so each new instance follows the
			// current setting.
			ForceIgnoreWarnings = GlobalInfo.Info.IgnoreWarnings;
			JobCreationUOM = "S";
			IncludeAllocations = true;
			IssueToMaxOutstanding = true;
			ReturnWhenQtyIssueZero = false;
			PlateList = new List<SelbeNo.Post.PlateInfo>();
			ShowMessage = true;
			Serials = new List<SelbeNo.Post.SerialInfo>();
			CFFClass = null;
			Material = new List<SelbeNo.Post.MaterialInfo>();
            ScriptDoc = null;
		}

	}
}
