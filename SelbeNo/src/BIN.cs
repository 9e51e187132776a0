/*
 * Configures the shared GlobalInfo settings for handheld bin transfers, pulling stock from bins,
 * with fixed item columns 0 to 3 for stock code, bin, quantity and item. New work is created
 * through Retrieved.Create keyed on warehouse. Loading from a file, validation and checks do no
 * work and return fixed results, and entry always expects a bin.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace SelbeNo
{
    public class BIN : IIndividualSystem
    {
        public void Settings()
        {
            GlobalInfo.gblSystemNameLocal = "Handheld Bin Transfers";
            GlobalInfo.gblName = "BIN";
            GlobalInfo.gblSystem = "BIN";
            GlobalInfo.gblNewInfo = "Orders";
            GlobalInfo.gblMsg = "Bins";
            GlobalInfo.gblInfoName = "Bins";
            GlobalInfo.gblCheckComplete = true;
            GlobalInfo.gblDirection = GlobalInfo.Direction.Pulling; // Pulling from bin    
            GlobalInfo.Items.ResetColumns();
            GlobalInfo.Items.ResetSort();
            GlobalInfo.Items.StockCodeColumn = 0;
            GlobalInfo.Items.BinColumn = 1;
            GlobalInfo.Items.QuantityColumn = 2;
            GlobalInfo.Items.ItemColumn = 3;
            GlobalInfo.Items.AllowNew = true;
        }

        public bool RetrieveNew()
        {
            return RetrieveNew(null);
        }

        public bool RetrieveNew(List<string> cNew)
        {
            // On success stock checking is switched off; a failed create returns false and leaves
            // that option untouched.
            if (!Retrieved.Create(cNew, "Warehouse"))
                return false;

            GlobalInfo.Options.StockCheck = false;
            return true;
        }

        public bool RetrieveAndLoad(string XMLFile)
        {
            return RetrieveAndLoad(XMLFile, (false));
        }
        /// <summary>
        /// The Update flag is not read, and this overload returns false for any file name.
        /// </summary>
        public bool RetrieveAndLoad(string XMLFile, bool Update)
        {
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
        public eFieldType EntryType()
        {
            return EntryType(eEntryType.Unknown);
        }
        public eFieldType EntryType(eEntryType NewEntryType)
        {
            return eFieldType.Bin;
        }

        bool IIndividualSystem.AlternatePost()
        {
            return false;
        }

        public bool Update { get; set; } = false;
    }
}
