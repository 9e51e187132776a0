/*
 * Sets up the shared GlobalInfo state for verifying scanned IDs against expected contents.
 * Validate queries the ID through AskQueryClass and, if it is accepted, keeps the resulting
 * document in LastQueryXML. RetrieveAndLoad then builds items from that document, so it finds
 * nothing unless Validate has just succeeded. AlternatePost builds a header XML and a detail XML
 * from the captured Details records, posts both to EDIGCV and marks the status as posted.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace SelbeNo
{
    public class Verify : IIndividualSystem
    {        
        /// <summary>
        /// A per-instance query helper. Validate reads its ParseError and Status values after
        /// calling ParseVerifyQuery.
        /// </summary>
        private AskQueryClass  AskQuery = new AskQueryClass();
        public void Settings()
        {
            GlobalInfo.gblSystemNameLocal = "Verify";
            GlobalInfo.gblName = "Verify";
            GlobalInfo.gblSystem = "Verify";
            GlobalInfo.gblNewInfo = "Verify";
            GlobalInfo.gblMsg = "Verify";
            GlobalInfo.gblInfoName = "Verify";
            GlobalInfo.gblCheckComplete = true;
            GlobalInfo.gblDirection = GlobalInfo.Direction.Adding;
            GlobalInfo.Items.ResetColumns();
            GlobalInfo.Items.ResetSort();
            GlobalInfo.Items.AllowNew = true;
        }

        public bool RetrieveNew()
        {
            return RetrieveNew(null);
        }

        /// <summary>
        /// Quantity is asked for on a stock-code scan but taken from the table on a UPC scan.
        /// Overage is allowed and input is saved automatically.
        /// </summary>
        public bool RetrieveNew(List<string> cNew)
        {
            if (!Retrieved.Create(cNew, "ID Code"))
                return false;

            GlobalInfo.Options.LotCapture = clsOptions.eLots.No;
            GlobalInfo.Options.SerialCapture = clsOptions.eSerials.No;
            GlobalInfo.Options.BinCapture = clsOptions.eCapture.DoNotAsk;
            GlobalInfo.Options.StockCheck = false;

            GlobalInfo.Options.QtyOnStockScan = clsOptions.eQtyOptions.QtyAsk;
            GlobalInfo.Options.QtyOnUPCScan = clsOptions.eQtyOptions.QtyFromTable;
            GlobalInfo.Options.AutoQtyButton = true;


            GlobalInfo.Options.Overage = gclsInfo.eOverage.eOverageAllowed;
            GlobalInfo.Info.InputAutoSave = true;
            return true;
        }

        /// <summary>
        /// Set by Validate only after an ID passes every check, and cleared at the start of each
        /// Validate call. RetrieveAndLoad reads it instead of XMLFile.
        /// </summary>
        private XmlDocument LastQueryXML;
        public bool RetrieveAndLoad(string XMLFile)
        {
            return RetrieveAndLoad(XMLFile, false);
        }


        /// <summary>
        /// XMLFile and Update are not used here. The data comes only from the document that the
        /// last successful Validate kept.
        /// </summary>
        public bool RetrieveAndLoad(string XMLFile, bool Update)
        {
            bool bReturn = false;

            if (LastQueryXML == null)
                return bReturn;

            XmlNode BaseNode = null;
            foreach (XmlNode BaseNode_loopVariable in LastQueryXML.ChildNodes)
            {
                BaseNode = BaseNode_loopVariable;
                if (BaseNode.Name == "VerifyQuery")
                {
                    XmlElement NodeData = null;
                    foreach (XmlElement NodeData_loopVariable in BaseNode.ChildNodes)
                    {
                        NodeData = NodeData_loopVariable;
                        switch (NodeData.Name)
                        {
                            // Each Item element starts from a cleared Items record with the
                            // current Status.ID. Only StockCode and Quantity are read, and
                            // Quantity is parsed with the invariant culture.
                            case "Item":
                                GlobalInfo.Items.Clear();
                                GlobalInfo.Items.ID = GlobalInfo.Status.ID;
                                XmlElement Item = null;
                                foreach (XmlElement Item_loopVariable in NodeData.ChildNodes)
                                {
                                    Item = Item_loopVariable;
                                    switch (Item.Name)
                                    {
                                        case "StockCode":
                                            GlobalInfo.Items.StockCode = Item.InnerText;
                                            break;
                                        case "Quantity":
                                            GlobalInfo.Items.Expected = Convert.ToDecimal(Item.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                                            break;
                                    }

                                }
                                GlobalInfo.Items.AddNew();
                                bReturn = true;
                                break;
                        }
                    }
                }
            }

            // Returns true once at least one item has been loaded.
            return bReturn;
        }

        /// <summary>
        /// Rejects an ID already recorded in Status, then runs the query. LastQueryXML is cleared
        /// before the query, so a rejected or failed ID leaves it null.
        /// </summary>
        public bool Validate(ref string Item)
        {
            if (GlobalInfo.Status.FindByExtra(Item))
            {
                MessageBox.Show("ID already loaded");
                return false;
            }

            GlobalInfo.gblMessage.ShowMessage("Checking ID");
            LastQueryXML = null;
            bool bResult = AskQuery.ParseVerifyQuery(Item);
            GlobalInfo.gblMessage.HideMessage();

            if (!bResult)
            {
                Window.mBoxError(AskQuery.ParseError);
                return false;
            }

            // Any status other than "Saved" needs confirmation. The dialog's default button is No,
            // so accepting it by default stops the re-verify.
            if (AskQuery.Status != "Saved")
            {
                if (MessageBoxF.Show("Pallet already verified - Verify again?", "Pallet verify", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    return false;
            }

            LastQueryXML = ParseXML.xmlDoc;
            return true;
        }

         public bool Check(ref string Item, bool Clear)
        {
            return true;
        }

        /// <summary>
        /// The first document is a header with employee, system, action and label code. The second
        /// lists the ID and one Item level per captured detail. The reply from Post is not
        /// examined: the status is marked posted and true is returned once the call completes.
        /// </summary>
        public bool AlternatePost()
        {
            GlobalInfo.gblMessage.ShowMessage("Posting...");
            gclsXML VerifyXML = new gclsXML("Verify");

            VerifyXML.AddTag("Employee", GlobalInfo.Info.Employee);
            // The System tag is "Verify" when the Tables setting for this program equals "Verify",
            // and "Shipping" otherwise.
            if (GlobalInfo.Info.IsValue("Verify", "Tables", string.Empty, gclsInfo.eProgram.eVerify) == true)
            {
                VerifyXML.AddTag("System", "Verify");
            }
            else
            {
                VerifyXML.AddTag("System", "Shipping");
            }
            VerifyXML.AddTag("Action", "Verify");
            VerifyXML.AddTag("LabelCode", GlobalInfo.Info.FindInfoString("Label", string.Empty, gclsInfo.eProgram.eVerify));

            VerifyXML.Close();
            string sOut = VerifyXML.XMLString;

            VerifyXML = new gclsXML("Verify", true);
            VerifyXML.AddTag("ID", GlobalInfo.Status.Extra);
            VerifyXML.AddTag("Employee", GlobalInfo.Info.Employee);
    
            GlobalInfo.Details.LookUp();

            // NextMatch moves to the next record before it is read. ReadItem then loads that
            // record's item so StockCode can be taken from Items.
            while (!GlobalInfo.Details.EOF())
            {
                GlobalInfo.Details.NextMatch();

                GlobalInfo.Items.ReadItem(GlobalInfo.Details.Item);

                VerifyXML.AddLevel("Item");
                VerifyXML.AddTag("StockCode", GlobalInfo.Items.StockCode);
                VerifyXML.AddTag("Lot", GlobalInfo.Details.Lot);
                VerifyXML.AddTag("Serial", GlobalInfo.Details.Serial);
                VerifyXML.AddTag("Quantity", GlobalInfo.Details.Quantity);
                VerifyXML.EndLevel();
            }

            // The lookup is closed before the detail document is closed and posted.
            GlobalInfo.Details.CloseLookup();

            VerifyXML.Close();

            GlobalInfo.SYSPRO.Post("EDIGCV", sOut, VerifyXML.XMLString);

            GlobalInfo.gblMessage.HideMessage();
            GlobalInfo.Status.UpdateState = clsStatus.eState.eStatePosted;

            return true;
        }

        public eFieldType EntryType()
        {
            return EntryType(eEntryType.Unknown);
        }

        public eFieldType EntryType(eEntryType NewEntryType)
        {
            // Returns Other whatever entry type is passed.
            return eFieldType.Other;
        }


        public bool Update
        {
            get;
            set;
        }
    }
}
