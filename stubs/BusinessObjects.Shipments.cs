// Stand-in for the ERP server, for runs and tests on this machine (not part of the program):
// loading and releasing shipments (EDISLB, EDISRB), the shipment query with its pallet marks
// (EDIQSH) and the query of the verify tables (EDIQVR). A shipment is a Shipment document of the
// data (made by EDISCX); its pallets are the tare labels saved for it (EDISCK). Its load status
// (Status2) goes from I (open) to T (loading) to K (loaded), and to R once released.
using System;
using System.Linq;
using System.Xml.Linq;

namespace ErpStandIn
{
    internal partial class BusinessObjects
    {
        private static readonly string[][] LoadStatus =
        {
            new[] { "I", "Open" }, new[] { "T", "Loading" }, new[] { "K", "Loaded" }, new[] { "R", "Released" },
        };

        private static string Status2(XElement Shipment)
        {
            string S = ErpData.Text(Shipment, "LoadStatus");
            return S.Length > 0 ? S : "I";
        }

        /// <summary>
        /// The pallet marks of a shipment: shipment and tare number, nine digits each, from the
        /// tare labels saved for it.
        /// </summary>
        private string[] ShipmentMarks(XElement Shipment)
        {
            string ID = ErpData.Text(Shipment, "ID");
            return Data.Section("Labels").Elements().Where(l => ErpData.Tag(l, "TareOrPack") == "Tare" && ErpData.SameKey(ErpData.Tag(l, "Shipment"), ID))
                .Select(l => ErpData.Tag(l, "Tare")).Where(t => t.Length > 0).Distinct()
                .Select(t => ID.PadLeft(9, '0') + "-" + t.PadLeft(9, '0')).ToArray();
        }

        /// <summary>
        /// A shipment named by its number, or by one of its pallet marks.
        /// </summary>
        private XElement Shipment(string Asked)
        {
            int Dash = Asked.IndexOf('-');
            return Document("Shipment", Dash > 0 ? Asked.Substring(0, Dash) : Asked, null);
        }

        /// <summary>
        /// EDISLB: Start begins loading a shipment not released (T), End ends the loading begun
        /// (K).
        /// </summary>
        private XElement ShipmentLoad(Request R)
        {
            XElement Document = R.XmlInDocument;
            Posting P = StartPost(R, "ShipmentLoad");
            XElement Found = Shipment(V(Document, "Shipment"));
            string Action = V(Document, "Action");
            if (Found == null)
                P.Error("Shipment '" + V(Document, "Shipment") + "' not found");
            else if (Action == "Start" && Status2(Found) != "R")
                Found.SetAttributeValue("LoadStatus", "T");
            else if (Action == "End" && Status2(Found) == "T")
                Found.SetAttributeValue("LoadStatus", "K");
            else
                P.Error(Action == "Start" || Action == "End"
                    ? "Shipment " + ErpData.Text(Found, "ID") + " is " + LoadStatus.First(s => s[0] == Status2(Found))[1].ToLowerInvariant() + ": loading can not " + Action.ToLowerInvariant()
                    : "Unknown shipment load action '" + Action + "'");
            if (!P.Refused)
                P.Reply.Add(new XElement("Shipment", ErpData.Text(Found, "ID")), new XElement("Status2", Status2(Found)));
            return EndPost(P, false);
        }

        /// <summary>
        /// EDISRB: releases a shipment not released yet, keeping the answers to the release
        /// questions (Notation's Question levels).
        /// </summary>
        private XElement ShipmentRelease(Request R)
        {
            XElement Document = R.XmlInDocument;
            Posting P = StartPost(R, "ShipmentRelease");
            XElement Found = Shipment(V(Document, "Shipment"));
            if (Found == null)
                P.Error("Shipment '" + V(Document, "Shipment") + "' not found");
            else if (Status2(Found) == "R")
                P.Error("Shipment " + ErpData.Text(Found, "ID") + " is already released");
            else
            {
                Found.SetAttributeValue("LoadStatus", "R");
                XElement Notation = Document.Element("Notation");
                if (Notation != null)
                    foreach (XElement Question in Notation.Descendants("Question"))
                        Found.Add(new XElement("Answer", new XAttribute("Line", V(Question, "Line")), new XAttribute("Response", V(Question, "Response"))));
                P.Reply.Add(new XElement("Shipment", ErpData.Text(Found, "ID")), new XElement("Status2", "R"));
            }
            return EndPost(P, false);
        }

        /// <summary>
        /// EDIQSH: a shipment (by number or pallet mark) with its load status and, unless
        /// IncludeTares is No, one Tare with its Mark per pallet.
        /// </summary>
        private XElement ShipmentQuery(Request R)
        {
            string Asked = ErpData.Tag(R.Xml, "Shipment");
            XElement Found = Shipment(Asked);
            if (Found == null)
                return new XElement("ShipmentQuery", new XElement("ErrorDescription", "Shipment '" + Asked + "' not found"));
            string S = Status2(Found);
            XElement Reply = new XElement("ShipmentQuery",
                new XElement("Shipment", ErpData.Text(Found, "ID")),
                new XElement("Status", LoadStatus.First(s => s[0] == S)[1]),
                new XElement("Status2", S),
                new XElement("Customer", string.Join(",", Orders(Found).Select(o => Data.Find("SalesOrders", "Number", o)).Where(o => o != null).Select(o => ErpData.Text(o, "Customer")).Distinct())));
            if (ErpData.Tag(R.Xml, "IncludeTares") != "No")
                foreach (string Mark in ShipmentMarks(Found))
                    Reply.Add(new XElement("Tare", new XElement("Mark", Mark)));
            return Reply;
        }

        /// <summary>
        /// EDIQVR: a pallet of the verify tables (saved by EDIGCV, System Verify, Action Update)
        /// with its items as last saved; Status Saved until a verification of it (Action
        /// Verify) is recorded, Verified after.
        /// </summary>
        private XElement VerifyQuery(Request R)
        {
            string ID = ErpData.Tag(R.Xml, "ID");
            XElement[] Records = Data.Section("Verifications").Elements("Verification").Where(v => ErpData.SameKey(ErpData.Tag(v, "ID"), ID)).ToArray();
            XElement Saved = Records.LastOrDefault(v => ErpData.Text(v, "System") == "Verify" && ErpData.Text(v, "Action") == "Update");
            if (Saved == null)
                return new XElement("VerifyQuery", new XElement("ErrorDescription", "Pallet '" + ID + "' is not in the verify tables"));
            bool Verified = Records.Skip(Array.IndexOf(Records, Saved) + 1).Any(v => ErpData.Text(v, "Action") == "Verify");
            return new XElement("VerifyQuery",
                new XElement("ID", ID),
                new XElement("Status", Verified ? "Verified" : "Saved"),
                Saved.Descendants("Item").Select(i => new XElement("Item", new XElement("StockCode", ErpData.Tag(i, "StockCode")), new XElement("Quantity", ErpData.Tag(i, "Quantity")))));
        }
    }
}
