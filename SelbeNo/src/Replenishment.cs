using System.Windows.Forms;
using System.IO;

namespace SelbeNo
{
	/// <summary>
	/// Replenishment profile: lines are keyed by hand rather than loaded from a file, so validation
	/// always passes and new items are allowed.
	/// </summary>
	public class Replenishment :  IIndividualSystem
	{
		public void Settings()
		{
			GlobalInfo.gblSystemNameLocal = "Visual Replenishment";
            GlobalInfo.gblName = "Replenishment";
			GlobalInfo.gblSystem = "Replenishment"; // System Name in .ini File
            GlobalInfo.gblNewInfo = "Replenishment"; // Displayed on 'Info Menu'
			GlobalInfo.gblMsg = "Replenishment";
			GlobalInfo.gblInfoName = "Line";
			GlobalInfo.gblCheckComplete = true;
	        GlobalInfo.gblDirection = GlobalInfo.Direction.Adding;
			GlobalInfo.Items.ResetColumns();
			GlobalInfo.Items.ResetSort();
			GlobalInfo.Items.StockCodeColumn = 0;
			// Column layout shifts right by one when bins are in use: with bins, stock 0, bin 1,
			// qty 2, item 3; without, stock 0, qty 1, item 2.
			if (GlobalInfo.Info.Bins)
			{
				GlobalInfo.Items.BinColumn = 1;
				GlobalInfo.Items.QuantityColumn = 2;
				GlobalInfo.Items.ItemColumn = 3;
			}
			else
			{
				GlobalInfo.Items.QuantityColumn = 1;
				GlobalInfo.Items.ItemColumn = 2;
			}	
			GlobalInfo.Items.AllowNew = true;
		}

		public bool RetrieveNew()
		{
			return RetrieveNew(null);
		}

        public bool RetrieveNew(System.Collections.Generic.List<string> cNew)
        {
            // Lines are created locally with "Line" as the info label rather than requested from
            // the ERP.
            if (!Retrieved.Create(cNew, "Line"))
                return false;

            GlobalInfo.Options.StockCheck = false;
            return true;
        }

        public bool RetrieveAndLoad(string XMLFile)
        {
            return RetrieveAndLoad(XMLFile, false);
        }

        public bool RetrieveAndLoad(string XMLFile, bool Update)
        {
            // Not Implemented, because this process is not call with a File
            return false;
        }

		public bool Validate(ref string Item)
		{
			return true;
		}

		public bool Check(ref string Item, bool bClear)
		{
			return true;
		}
		
///////// FOLLOWING CODE INSERTED FOR 3.0 FRAMEWORK - START
		/// <summary>
		/// Return eFieldType value - move from gmdlFieldSet
		/// </summary> 
		public eFieldType EntryType()
		{
			return EntryType(eEntryType.Unknown);
		}
		
		/// <summary>
		/// Return eFieldType value - move from gmdlFieldSet
		/// Called from FieldSet
		/// </summary>
		/// <param name="NewEntryType"></param>
		/// <returns></returns>
		public eFieldType EntryType(eEntryType NewEntryType)
		{
			return eFieldType.PO;
		}
		
		bool IIndividualSystem.AlternatePost()
		{
			return false;
		}
		
		public bool Update { get; set; }
		
///////// END INSERT - 3.0 FRAMEWORK
	}
}
