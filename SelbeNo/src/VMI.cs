/*
 * Sets up the shared GlobalInfo state for entering orders. A new order is created through
 * Retrieved.Create with the fields "Customer" and "Location". Options are then fixed so that no
 * bins, lots, serials or stock checks are captured, and four optional string entries are added.
 * File loading, validation and checking do no work here: they return fixed results.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace SelbeNo
{  
    public class VMI : IIndividualSystem
    {
        public void Settings()
        {
            GlobalInfo.gblSystemNameLocal = "Orders";

            GlobalInfo.gblName = "Orders";
            GlobalInfo.gblSystem = "VMI";
            GlobalInfo.gblNewInfo = "Orders";
            GlobalInfo.gblMsg = "Orders";
            GlobalInfo.gblInfoName = "Order";
            GlobalInfo.gblCheckComplete = true;
            GlobalInfo.gblDirection = GlobalInfo.Direction.Adding;

            GlobalInfo.Items.ResetColumns();
            GlobalInfo.Items.ResetSort();
            // New items are allowed in this system, and the XFlag setting is disabled.
            GlobalInfo.Items.AllowNew = true;
            GlobalInfo.Info.XFlag = gclsInfo.eXFlag.Disable;
        }
  
        public bool RetrieveNew()
        {
            return RetrieveNew(null);
        }

        /// <summary>
        /// The capture options and the optional fields are set only after Retrieved.Create
        /// succeeds. A failed create returns false and leaves Options untouched.
        /// </summary>
        public bool RetrieveNew(List<string> cNew)
        {
            bool bResult = Retrieved.Create(cNew, "Customer", "Location");
            if (!bResult)
                return bResult;

            GlobalInfo.Options.BinCapture = clsOptions.eCapture.DoNotAsk;
            GlobalInfo.Options.LotCapture = clsOptions.eLots.No;
            GlobalInfo.Options.SerialCapture = clsOptions.eSerials.No;
            GlobalInfo.Options.StockCheck = false;

            // Each optional field is registered with a code, a string type, a caption and false.
            GlobalInfo.Options.AddOptional("PONUM", clsOptions.eCodeType.eCTString, "Purchase Order", false);
            GlobalInfo.Options.AddOptional("CC", clsOptions.eCodeType.eCTString, "Credit Card", false);
            GlobalInfo.Options.AddOptional("CCE", clsOptions.eCodeType.eCTString, "Expiration", false);
            GlobalInfo.Options.AddOptional("EMAIL", clsOptions.eCodeType.eCTString, "Email", false);

            return bResult;
        }


        public bool RetrieveAndLoad(string XMLFile)
        {
            return RetrieveAndLoad(XMLFile, false);
        }

        /// <summary>
        /// Returns false without reading XMLFile.
        /// </summary>
        public bool RetrieveAndLoad(string XMLFile, bool Update)
        {
            return false;
        }

        /// <summary>
        /// Every entry is accepted unchanged by both Validate and Check.
        /// </summary>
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

        /// <summary>
        /// Returns SO whatever entry type is passed.
        /// </summary>
        public eFieldType EntryType(eEntryType NewEntryType)
        {
            return eFieldType.SO;
        }

        bool IIndividualSystem.AlternatePost()
        {
            return false;
        }

        public bool Update
        {
            get;
            set;
        }
    }
}
