/*
 * Checks whether a lot and bin hold enough stock for a pick. VerifyLotBinQty sends the pick
 * details and the quantity already recorded to EDIQSV and treats any ErrorDescription in the reply
 * as a refusal. VerifyLotBinQtyOld queries LOTQRY for the lot and adds up the on-hand quantities
 * for the requested bin itself. Both methods show a message on each failure and return true only
 * when the check passes.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

namespace SelbeNo
{
    static class gmdlLots
    {
        /// <summary>
        /// Picked is the quantity Details already holds for this lot, bin and stock code, sent
        /// alongside Qty for the server check. Without a lot it stays 0.
        /// </summary>
        public static bool VerifyLotBinQty(string Warehouse, string Stock, string Lot, string Bin, decimal Qty, string Order, int OrderLine)
        {
            decimal Picked = 0;

            if (!string.IsNullOrEmpty(Lot))
            {
                Picked = GlobalInfo.Details.LotQuantity(Lot, Bin, Stock);
            }

            gclsXML XMLSend = new gclsXML("Query");
            XMLSend.AddLevel("Item");
            XMLSend.AddTag("StockCode", Stock);
            XMLSend.AddTag("Warehouse", Warehouse);
            XMLSend.AddTag("Lot", Lot);
            XMLSend.AddTag("Bin", Bin);
            XMLSend.AddTag("Quantity", Qty);
            XMLSend.AddTag("Picked", Picked);
            XMLSend.AddTag("Order", Order);
            XMLSend.AddTag("OrderLine", OrderLine);
            XMLSend.AddTag("CheckType", GlobalInfo.Info.FindInfoString("VerifyOption", string.Empty, GlobalInfo.gblProgram));
            XMLSend.EndLevel();
            XMLSend.Close();

            GlobalInfo.gblMessage.ShowMessage("Verifying quantity");
            GlobalInfo.SYSPRO.DisableRegistrationCheck();
            string XMLReturn = GlobalInfo.SYSPRO.Query("EDIQSV", XMLSend.XMLString);
            GlobalInfo.SYSPRO.EnableRegistrationCheck(false);
            GlobalInfo.gblMessage.HideMessage();

            if (string.IsNullOrEmpty(XMLReturn))
            {
                Window.mBoxCommError();
                return false;
            }

            XmlDocument XMLDoc = new XmlDocument();
            try 
            {
                XMLDoc.Load(new System.IO.StringReader(XMLReturn));
            } 
            catch  
            {
                Window.mBoxCommError();
                return false;
            }

            // The search covers the whole reply at any depth. Any match makes the result false,
            // but only the first description is shown.
            XmlNodeList xnl = XMLDoc.GetElementsByTagName("ErrorDescription");

            if (xnl.Count > 0)
            {
                Window.mBoxError(xnl.Item(0).InnerText);
            }

            return (xnl.Count == 0);
        }

        /// <summary>
        /// Returns false with a message box when the query fails, the reply does not parse, no lot
        /// row is in the requested bin, or that bin holds less than Qty.
        /// </summary>
        public static bool VerifyLotBinQtyOld(string Stock, string Lot, string Bin, decimal Qty)
        {
            gclsXML XMLSend = new gclsXML("Query");
            XMLSend.AddLevel("Key");
            XMLSend.AddTag("StockCode", Stock);
            XMLSend.AddTag("LotJob", Lot);
            XMLSend.EndLevel();
            XMLSend.AddLevel("Option");
            XMLSend.AddTag("IncludeZeroQtyLots", "N");
            XMLSend.AddTag("IncludeTransactions", "N");
            XMLSend.AddTag("IncludeInspectionGoods", "N");
            XMLSend.AddTag("IncludeWipInspectionGoods", "N");
            XMLSend.AddTag("IncludeCustomForms", "N");
            XMLSend.Close();
            GlobalInfo.gblMessage.Message = "Checking Lot";
            GlobalInfo.gblMessage.ShowMessage();
            string XMLReturn = GlobalInfo.SYSPRO.Query("LOTQRY", XMLSend.XMLString);
            GlobalInfo.gblMessage.HideMessage();

            if (string.IsNullOrEmpty(XMLReturn))
            {
                string ErrorString = GlobalInfo.SYSPRO.ErrorString;
                // Using the sample text in the comment below, splitting on ':' gives " a.b.c.d" as
                // the second part, and splitting that on '.' leaves " a", so only the text before
                // the first dot is shown.
                if (ErrorString.StartsWith("System"))
                {
                    // System.ServiceModel.FaultException: a.b.c.d:e on server SYSPRO Service
                    ErrorString = ErrorString.Split(':')[1].Split('.')[0];
                }
                MessageBox.Show(ErrorString, GlobalInfo.gblSystemName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            XmlDocument XMLDoc = new XmlDocument();

            try 
            {
                XMLDoc.Load(new System.IO.StringReader(XMLReturn));
            } 
            catch (Exception ex) 
            {
                MessageBox.Show(ex.Message, GlobalInfo.gblSystemName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            string LotFoundBin = string.Empty;
            decimal BinOH = 0;
            string CheckBin = string.Empty;
            decimal CheckBinOH = 0;

            foreach (XmlNode X1 in XMLDoc.ChildNodes)
            {
                if (X1.Name == "LotQuery")
                {
                    foreach (XmlNode X2 in X1.ChildNodes)
                    {
                        if (X2.Name == "LotInfo")
                        {
                            foreach (XmlNode X3 in X2.ChildNodes)
                            {
                                if (X3.Name == "LotDetails")
                                {
                                    foreach (XmlNode X4 in X3.ChildNodes)
                                    {
                                        // CheckBin and CheckBinOH are not reset between LotDetails
                                        // nodes, so a node missing Bin or QtyOnHand reuses the
                                        // previous node's value.
                                        switch(X4.Name)
                                        {
                                            case "Bin":
                                                CheckBin = X4.InnerText;
                                                break;
                                            case "QtyOnHand":
                                                CheckBinOH = Convert.ToDecimal(X4.InnerText);
                                                break;
                                        }
                                    }

                                    // Every LotDetails row in the requested bin adds to the total:
                                    // for example, rows of 3 and 4 in that bin give BinOH 7.
                                    if (CheckBin == Bin)
                                    {
                                        LotFoundBin = CheckBin;
                                        BinOH += CheckBinOH;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // LotFoundBin only takes the bin's value after a matching row is found, except that an
            // empty Bin matches from the start.
            if (LotFoundBin != Bin)
            {
                MessageBox.Show("Bin does not exist for lot", GlobalInfo.gblSystemName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // With BinOH 7, a Qty of 8 fails and a Qty of 7 passes.
            if (BinOH < Qty)
            {
                MessageBox.Show("Not enough stock in Lot/Bin", GlobalInfo.gblSystemName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            return true;
        }
    }
}
