/*
 * Saves pack or tare label data on the server and then has the server print the label, and
 * separately posts a verification of what a pack or tare holds. PrintLabel builds a LabelInfo
 * request from the current shipment, the chosen pack or tare and its stored options, and adds one
 * ItemDetail for each matching detail row. It posts the request, retrying while the user agrees,
 * and passes the returned serial to LabelPrint. LabelError is shared status: PrintLabel and
 * SaveVerification both set it to Printing first, and only PrintLabel later moves it to PrintingOK
 * or PrintingError for callers to read.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace SelbeNo
{
    static class gmdlLabels
    {
        public enum eLabelType
        {
            eLabelPack,
            eLabelTare
        }

        public enum eLabelError
        {
            Printing,
            PrintingError,
            PrintingOK
        }

        /// <summary>
        /// Outcome of the last PrintLabel call; SaveVerification resets it to Printing and leaves
        /// it there.
        /// </summary>
        public static eLabelError LabelError;

        public static void PrintLabel(eLabelType which)
        {
            LabelError = eLabelError.Printing;
            string Label;
            // The word chosen here appears in every message and is also sent to the server as
            // TareOrPack.
            if (which == eLabelType.eLabelPack)
            {
                Label = "Pack";
            }
            else
            {
                Label = "Tare";
            }

            GlobalInfo.gblMessage.ShowMessage("Saving " + Label + " label");

            // Setup to save the Pack, which will create a transaction and return it's serial number
            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Status.Company;

            gclsXML XMLSend = new gclsXML("LabelInfo");
            XMLSend.AddEmployee();
            XMLSend.AddTag("Station", GlobalInfo.Info.Station);
            XMLSend.AddTag("Shipment", GlobalInfo.Status.ID);
            XMLSend.AddTag("Order", GlobalInfo.Items.Extra);
            XMLSend.AddTag("Tare", GlobalInfo.Options.CurrentTare);
            XMLSend.AddTag("Pack", GlobalInfo.Options.CurrentPack);
            XMLSend.AddTag("TareOrPack", Label);

            // Add the dimensions (XYZ) only for pack label
            if (which == eLabelType.eLabelPack)
            {
                string Dimensions = GlobalInfo.Options.GetDimensions(GlobalInfo.Options.CurrentPack);
                if (!string.IsNullOrEmpty(Dimensions))
                {
                    XMLSend.AddTag("Dimensions", Dimensions);
                }

                // Each option is read for the current pack number and added only when it has a
                // value, so empty tags are never sent for these options.
                AddLabelOption(XMLSend, "Tracking", GlobalInfo.Options.CurrentPack, "Tracking");
                AddLabelOption(XMLSend, "PackMark", GlobalInfo.Options.CurrentPack, "SSCC");
                AddLabelOption(XMLSend, "PackCode", GlobalInfo.Options.CurrentPack, "Packaging");
            }
            else
            {
                AddLabelOption(XMLSend, "PalletTracking", GlobalInfo.Options.CurrentTare, "Tracking");
                AddLabelOption(XMLSend, "PalletMark", GlobalInfo.Options.CurrentTare, "SSCC");
                AddLabelOption(XMLSend, "PalletCode", GlobalInfo.Options.CurrentTare, "Packaging");
            }

            // This request only stores the label; printing is a separate EDISCL call in
            // LabelPrint, made once a serial comes back.
            XMLSend.AddTag("Print", "No");

            // The lookup positions Details on the rows for this pack or tare; EOF and NextMatch
            // then step through them.
            if (which == eLabelType.eLabelPack)
            {
                GlobalInfo.Details.LookUpPack(GlobalInfo.Options.CurrentPack);
            }
            else
            {
                GlobalInfo.Details.LookUpTare(GlobalInfo.Options.CurrentTare);
            }

            int i = 0;
            // Timeout and exit if we have added 150 details and the loop is still going!!!
            while (GlobalInfo.Details.EOF() == false & i <= 150)
            {
                i++;
                GlobalInfo.Details.NextMatch();
                GlobalInfo.Items.ReadItem(GlobalInfo.Details.Item);

                XMLSend.AddLevel("ItemDetail");
                XMLSend.AddTag("Item", GlobalInfo.Items.StockCode);
                XMLSend.AddTag("Quantity", GlobalInfo.Details.Quantity);
                XMLSend.AddTag("Order", GlobalInfo.Items.Extra);
                XMLSend.AddTag("Line", GlobalInfo.Items.Line);
                XMLSend.AddTag("Lot", GlobalInfo.Details.Lot);
                XMLSend.EndLevel();
            }

            XMLSend.Close();

            string XMLReturn = string.Empty;

            int iCount = 0;
            string NoPrint = "Error saving " + Label + " label" + GlobalInfo.CrLf;
            // A first failed post is retried silently. From the second failure onward the user is
            // asked, and answering No ends the loop with PrintingError. For example, two empty
            // replies followed by Yes lead to a third post labelled "(3)".
            while (LabelError == eLabelError.Printing)
            {
                iCount++;
                if (iCount > 1)
                {
                    GlobalInfo.gblMessage.Message = "Saving " + Label + " label (" + Convert.ToString(iCount) + ")";
                }

                XMLReturn = GlobalInfo.SYSPRO.Post("EDISCK", XMLSend.XMLString);
                if (string.IsNullOrEmpty(XMLReturn))
                {
                    if (iCount > 1)
                    {
                        // Show rerry after the first one, an error could be the printer being out of paper or otherwise jammed?
                        if (MessageBoxF.Show(NoPrint + GlobalInfo.SYSPRO.ErrorString + GlobalInfo.CrLf + "Try Again", "Label Printing", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                        {
                            LabelError = eLabelError.PrintingError;
                        }
                    }
                }
                else
                {
                    LabelError = eLabelError.PrintingOK;
                }
            }

            XmlDocument XMLDoc = new XmlDocument();

            // Extract the Serial number from the document returned after saving a pack/tare (top level)
            try
            {
                // A reply that is not XML sets PrintingError, so the method returns right after
                // hiding the message.
                XMLDoc.Load(new StringReader(XMLReturn));
            }
            catch (Exception ex)
            {
                MessageBoxF.Show(NoPrint + ex.Message + GlobalInfo.CrLf + "Try Again", "Label Printing", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                LabelError = eLabelError.PrintingError;
            }

            GlobalInfo.gblMessage.HideMessage();

            if (LabelError == eLabelError.PrintingError)
            {
                return;
            }

            string BadResult = NoPrint + "Invalid information returned";
            string Serial = string.Empty;

            // The serial comes from a Serial child of the top-level LabelInfo element; a
            // LabelPrint call is made for each such child with a usable value.
            foreach (XmlNode xn in XMLDoc.ChildNodes)
            {
                if (xn.Name == "LabelInfo")
                {
                    foreach (XmlNode xn2 in xn.ChildNodes)
                    {
                        if (xn2.Name == "Serial")
                        {
                            Serial = xn2.InnerText;

                            // A serial made only of zeros, such as "000000", trims to an empty
                            // string and is treated as a label the server could not create.
                            if (Serial.Trim().Trim('0').Length == 0)
                            {
                                BadResult = NoPrint + "Unable to create label";
                                Serial = string.Empty;
                            }
                            else
                            {
                                LabelPrint(Serial, Label);
                            }
                        }
                    }
                }
            }

            // An empty serial means either that no Serial element was found ("Invalid information
            // returned") or that the serial was all zeros ("Unable to create label").
            if (string.IsNullOrEmpty(Serial))
            {
                Window.mBoxError(BadResult);
            }
        }

        /// <summary>
        /// Reads the option stored for the given pack or tare number and adds it under a different
        /// tag name, for example PackMark sent as SSCC, but only when the value is not empty.
        /// </summary>
        private static void AddLabelOption(gclsXML XMLSend, string Option, int TarePack, string Tag)
        {
            string Value = GlobalInfo.Options.ReadOption(Option, TarePack.ToString());
            if (!string.IsNullOrEmpty(Value))
            {
                XMLSend.AddTag(Tag, Value);
            }
        }

        /// <summary>
        /// Sends the serial and the configured printer code to EDISCL. Only an empty reply counts
        /// as failure; the content of a non-empty reply is not checked.
        /// </summary>
        public static void LabelPrint(string Serial, string Label)
        {
            GlobalInfo.gblMessage.ShowMessage("Printing " + Label + " Label");

            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Status.Company;
            gclsXML XMLSend = new gclsXML("LabelPrint");
            XMLSend.AddTag("Serial", Serial);
            XMLSend.AddTag("PrinterCode", GlobalInfo.Info.Printer);
            XMLSend.AddHandheld();
            XMLSend.AddEmployee();
            XMLSend.Close();
            string XMLReturn = GlobalInfo.SYSPRO.Post("EDISCL", XMLSend.XMLString);

            GlobalInfo.gblMessage.HideMessage();

            // Error result is handled by the Post
            if (string.IsNullOrEmpty(XMLReturn))
            {
                Window.mBoxError("Error printing " + Label + " label" + GlobalInfo.CrLf + GlobalInfo.SYSPRO.ErrorString);
            }
        }

        /// <summary>
        /// Posts a two-part request to EDIGCV: a header naming the Verify system and the Update
        /// action, and a body with the tracking ID, station, base shipment, split, sales order and
        /// one Item for each matching detail row.
        /// </summary>
        public static void SaveVerification(eLabelType which)
        {
            LabelError = eLabelError.Printing;
            string Label;
            if (which == eLabelType.eLabelPack)
            {
                Label = "Pack";
            }
            else
            {
                Label = "Tare";
            }

            GlobalInfo.gblMessage.ShowMessage("Saving " + Label + " information");

            GlobalInfo.SYSPRO.CompanyID = GlobalInfo.Status.Company;

            // Create message section
            gclsXML XMLHead = new gclsXML("Verify");
            XMLHead.AddTag("System", "Verify");
            XMLHead.AddTag("Action", "Update");
            XMLHead.Close();

            // Create message section
            gclsXML XMLSend = new gclsXML("Verify");
            XMLSend.AddEmployee();
            // The ID is always the current tare's PalletTracking option, even when a pack is being
            // verified.
            XMLSend.AddTag("ID", GlobalInfo.Options.ReadOption("PalletTracking", GlobalInfo.Options.CurrentTare.ToString()));
            XMLSend.AddTag("Station", GlobalInfo.Info.Station);
            XMLSend.AddTag("Shipment", GlobalInfo.Status.BaseID);
            XMLSend.AddTag("Split", GlobalInfo.Options.Split);
            XMLSend.AddTag("SalesOrder", GlobalInfo.Items.Extra);

            if (which == eLabelType.eLabelPack)
            {
                GlobalInfo.Details.LookUpPack(GlobalInfo.Options.CurrentPack);
            }
            else
            {
                GlobalInfo.Details.LookUpTare(GlobalInfo.Options.CurrentTare);
            }

            // Unlike the loop in PrintLabel, this walk has no pass limit and runs until EOF.
            while (GlobalInfo.Details.EOF() == false)
            {
                GlobalInfo.Details.NextMatch();
                GlobalInfo.Items.ReadItem(GlobalInfo.Details.Item);

                XMLSend.AddLevel("Item");
                XMLSend.AddTag("StockCode", GlobalInfo.Items.StockCode);
                XMLSend.AddTag("Quantity", GlobalInfo.Details.Quantity);
                XMLSend.EndLevel();
            }

            XMLSend.Close();
            string XMLReturn = GlobalInfo.SYSPRO.Post("EDIGCV", XMLHead.XMLString, XMLSend.XMLString);

            GlobalInfo.gblMessage.HideMessage();

            // Error result is handled by the Post
            if (string.IsNullOrEmpty(XMLReturn))
            {
                Window.mBoxPostError();
            }
        }
    }
}
