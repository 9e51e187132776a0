#region

using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;

#endregion

namespace SelbeNo
{
    /// <summary>
    /// Posting module of the direct-posting screens. A screen clears it, fills the transaction
    /// fields (held in PostDetail) through the checks in gmdlChecks and its own code, and calls
    /// one of the Perform methods. Each Perform builds the request for its business object from
    /// the fields, posts it through GlobalInfo.SYSPRO and reads the reply into the result members
    /// (ErrorMessage, PostError, WarningsOnly, XMLReturn...), which keep the outcome of the last
    /// post until the next one.
    /// </summary>
    public static partial class Post
    {
        #region Nested types

        /// <summary>
        /// One plate, or one stock line, added to or removed from a plate by an LP post.
        /// </summary>
        public struct PlateInfo
        {
            public string Plate;
            public string StockCode;
            public decimal Quantity;
            public string Lot;
            public string Serial;
            public string Action;
            public string DetailUser1;
            public string DetailUser2;
            public string DetailUser3;
            public string DetailUser4;
            public string DetailUser5;
        }

        public struct SerialInfo
        {
            public string Serial;
            public decimal Quantity;
        }

        /// <summary>
        /// A component entered by hand on a job receipt, issued instead of the built issue.
        /// </summary>
        public struct MaterialInfo
        {
            public string StockCode;
            public string Bin;
            public decimal Quantity;
        }

        #endregion

        #region Transaction fields

        private static PostDetails pd;

        /// <summary>
        /// Every field of the transaction being built. Made on first use, because its defaults
        /// are read from GlobalInfo.Info.
        /// </summary>
        public static PostDetails PostDetail
        {
            get
            {
                if (pd == null)
                    pd = new PostDetails();
                return pd;
            }
        }

        public static decimal Quantity { get { return PostDetail.Quantity; } set { PostDetail.Quantity = value; } }
        public static string Plate { get { return PostDetail.Plate; } set { PostDetail.Plate = value; } }
        public static string ParentPlate { get { return PostDetail.ParentPlate; } set { PostDetail.ParentPlate = value; } }
        public static string Warehouse { get { return PostDetail.Warehouse; } set { PostDetail.Warehouse = value; } }
        public static string DestinationWarehouse { get { return PostDetail.DestinationWarehouse; } set { PostDetail.DestinationWarehouse = value; } }
        public static string IssueWarehouse { get { return PostDetail.IssueWarehouse; } set { PostDetail.IssueWarehouse = value; } }
        public static string StockCode { get { return PostDetail.StockCode; } set { PostDetail.StockCode = value; } }
        public static string Bin { get { return PostDetail.Bin; } set { PostDetail.Bin = value; } }
        public static string DestinationBin { get { return PostDetail.DestinationBin; } set { PostDetail.DestinationBin = value; } }
        public static string Lot { get { return PostDetail.Lot; } set { PostDetail.Lot = value; } }
        public static string LotExpiry { get { return PostDetail.LotExpiry; } set { PostDetail.LotExpiry = value; } }
        public static string Serial { get { return PostDetail.Serial; } set { PostDetail.Serial = value; } }
        public static string UOM { get { return PostDetail.UOM; } set { PostDetail.UOM = value; } }
        public static string Revision { get { return PostDetail.Revision; } set { PostDetail.Revision = value; } }
        public static string Release { get { return PostDetail.Release; } set { PostDetail.Release = value; } }
        public static string Job { get { return PostDetail.Job; } set { PostDetail.Job = value; } }
        public static string Operation { get { return PostDetail.Operation; } set { PostDetail.Operation = value; } }
        public static string PO { get { return PostDetail.PO; } set { PostDetail.PO = value; } }
        public static string GRN { get { return PostDetail.GRN; } set { PostDetail.GRN = value; } }
        public static string SO { get { return PostDetail.SO; } set { PostDetail.SO = value; } }
        public static string SOLine { get { return PostDetail.SOLine; } set { PostDetail.SOLine = value; } }
        public static int Line { get { return PostDetail.Line; } set { PostDetail.Line = value; } }
        public static string AlphaLine { get { return PostDetail.AlphaLine; } set { PostDetail.AlphaLine = value; } }
        public static string Container { get { return PostDetail.Container; } set { PostDetail.Container = value; } }
        public static string PalletCarton { get { return PostDetail.PalletCarton; } set { PostDetail.PalletCarton = value; } }
        public static string Reference { get { return PostDetail.Reference; } set { PostDetail.Reference = value; } }
        public static string Notation { get { return PostDetail.Notation; } set { PostDetail.Notation = value; } }
        public static string LedgerCode { get { return PostDetail.LedgerCode; } set { PostDetail.LedgerCode = value; } }
        public static bool Inspection { get { return PostDetail.Inspection; } set { PostDetail.Inspection = value; } }
        public static string Ticket { get { return PostDetail.Ticket; } set { PostDetail.Ticket = value; } }
        public static string CycleCount { get { return PostDetail.CycleCount; } set { PostDetail.CycleCount = value; } }
        public static int Shipment { get { return PostDetail.Shipment; } set { PostDetail.Shipment = value; } }
        public static string ToCompany { get { return PostDetail.ToCompany; } set { PostDetail.ToCompany = value; } }
        public static string Status { get { return PostDetail.Status; } set { PostDetail.Status = value; } }
        public static string Action { get { return PostDetail.Action; } set { PostDetail.Action = value; } }
        public static string Request { get { return PostDetail.Request; } set { PostDetail.Request = value; } }
        public static decimal Weight { get { return PostDetail.Weight; } set { PostDetail.Weight = value; } }
        public static string Basis { get { return PostDetail.Basis; } set { PostDetail.Basis = value; } }
        public static decimal Cost { get { return PostDetail.Cost; } set { PostDetail.Cost = value; } }
        public static string Route { get { return PostDetail.Route; } set { PostDetail.Route = value; } }
        public static string Hierarchy { get { return PostDetail.Hierarchy; } set { PostDetail.Hierarchy = value; } }
        public static decimal ScrapQty { get { return PostDetail.ScrapQty; } set { PostDetail.ScrapQty = value; } }
        public static decimal KitQty { get { return PostDetail.KitQty; } set { PostDetail.KitQty = value; } }
        public static List<MaterialInfo> Material { get { return PostDetail.Material; } set { PostDetail.Material = value; } }
        public static string Employee { get { return PostDetail.Employee; } set { PostDetail.Employee = value; } }
        public static string Supplier { get { return PostDetail.Supplier; } set { PostDetail.Supplier = value; } }
        public static string User { get { return PostDetail.User; } set { PostDetail.User = value; } }
        public static string Password { get { return PostDetail.Password; } set { PostDetail.Password = value; } }
        public static string ID { get { return PostDetail.ID; } set { PostDetail.ID = value; } }
        public static string ScanCode { get { return PostDetail.ScanCode; } set { PostDetail.ScanCode = value; } }
        public static string WorkCenter { get { return PostDetail.WorkCenter; } set { PostDetail.WorkCenter = value; } }
        public static string RateIndicator { get { return PostDetail.RateIndicator; } set { PostDetail.RateIndicator = value; } }
        public static decimal Runtime { get { return PostDetail.Runtime; } set { PostDetail.Runtime = value; } }
        public static decimal SetupTime { get { return PostDetail.SetupTime; } set { PostDetail.SetupTime = value; } }
        public static decimal StartupTime { get { return PostDetail.StartupTime; } set { PostDetail.StartupTime = value; } }
        public static decimal TeardownTime { get { return PostDetail.TeardownTime; } set { PostDetail.TeardownTime = value; } }
        public static bool Complete { get { return PostDetail.Complete; } set { PostDetail.Complete = value; } }
        public static bool IssueSubContractLabor { get { return PostDetail.IssueSubContractLabor; } set { PostDetail.IssueSubContractLabor = value; } }
        public static string JobCreationUOM { get { return PostDetail.JobCreationUOM; } set { PostDetail.JobCreationUOM = value; } }
        public static bool Physical { get { return PostDetail.Physical; } set { PostDetail.Physical = value; } }
        public static bool BFIssue { get { return PostDetail.BFIssue; } set { PostDetail.BFIssue = value; } }
        public static bool BFLevel { get { return PostDetail.BFLevel; } set { PostDetail.BFLevel = value; } }
        public static bool AdjustExpiredLots { get { return PostDetail.AdjustExpiredLots; } set { PostDetail.AdjustExpiredLots = value; } }
        public static bool CreateBins { get { return PostDetail.CreateBins; } set { PostDetail.CreateBins = value; } }
        public static bool CreateLots { get { return PostDetail.CreateLots; } set { PostDetail.CreateLots = value; } }
        public static bool CreateSerials { get { return PostDetail.CreateSerials; } set { PostDetail.CreateSerials = value; } }
        public static bool AutoSerial { get { return PostDetail.AutoSerial; } set { PostDetail.AutoSerial = value; } }
        public static bool KeepSerials { get { return PostDetail.KeepSerials; } set { PostDetail.KeepSerials = value; } }
        public static bool RealTimeGL { get { return PostDetail.RealTimeGL; } set { PostDetail.RealTimeGL = value; } }
        public static bool ForceIgnoreWarnings { get { return PostDetail.ForceIgnoreWarnings; } set { PostDetail.ForceIgnoreWarnings = value; } }
        public static gclsCFF CFFClass { get { return PostDetail.CFFClass; } set { PostDetail.CFFClass = value; } }
        public static bool Labels { get { return PostDetail.Labels; } set { PostDetail.Labels = value; } }
        public static string LabelType { get { return PostDetail.LabelType; } set { PostDetail.LabelType = value; } }
        public static string LabelCode { get { return PostDetail.LabelCode; } set { PostDetail.LabelCode = value; } }
        public static int LabelCount { get { return PostDetail.LabelCount; } set { PostDetail.LabelCount = value; } }
        public static int LabelSets { get { return PostDetail.LabelSets; } set { PostDetail.LabelSets = value; } }
        public static int LabelSequence { get { return PostDetail.LabelSequence; } set { PostDetail.LabelSequence = value; } }
        public static List<PlateInfo> PlateList { get { return PostDetail.PlateList; } set { PostDetail.PlateList = value; } }
        public static string LPMasterUser1 { get { return PostDetail.LPMasterUser1; } set { PostDetail.LPMasterUser1 = value; } }
        public static string LPMasterUser2 { get { return PostDetail.LPMasterUser2; } set { PostDetail.LPMasterUser2 = value; } }
        public static string LPMasterUser3 { get { return PostDetail.LPMasterUser3; } set { PostDetail.LPMasterUser3 = value; } }
        public static string LPMasterUser4 { get { return PostDetail.LPMasterUser4; } set { PostDetail.LPMasterUser4 = value; } }
        public static string LPMasterUser5 { get { return PostDetail.LPMasterUser5; } set { PostDetail.LPMasterUser5 = value; } }
        public static string LPDetailUser1 { get { return PostDetail.LPDetailUser1; } set { PostDetail.LPDetailUser1 = value; } }
        public static string LPDetailUser2 { get { return PostDetail.LPDetailUser2; } set { PostDetail.LPDetailUser2 = value; } }
        public static string LPDetailUser3 { get { return PostDetail.LPDetailUser3; } set { PostDetail.LPDetailUser3 = value; } }
        public static string LPDetailUser4 { get { return PostDetail.LPDetailUser4; } set { PostDetail.LPDetailUser4 = value; } }
        public static string LPDetailUser5 { get { return PostDetail.LPDetailUser5; } set { PostDetail.LPDetailUser5 = value; } }
        public static bool ShowMessage { get { return PostDetail.ShowMessage; } set { PostDetail.ShowMessage = value; } }
        public static string LastJournal { get { return PostDetail.LastJournal; } set { PostDetail.LastJournal = value; } }
        public static XmlDocument ScriptDoc { get { return PostDetail.ScriptDoc; } set { PostDetail.ScriptDoc = value; } }

        /// <summary>
        /// Busy text shown while the next post runs, when ShowMessage is on.
        /// </summary>
        public static string Message = string.Empty;

        public static gclsInfo.eWhseTransfer WhseTransferType = gclsInfo.eWhseTransfer.eImmediate;

        /// <summary>
        /// Lots and serials picked for the components of a back-flush (frmLots).
        /// </summary>
        public static LSDetail LotList;
        public static LSDetail SerialList;

        /// <summary>
        /// Tags added to the request document (XMLIn) of the next posts, kept until Clear.
        /// </summary>
        public static List<KeyValuePair<string, string>> ExtraXMLIn = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Tags added to the parameters document of the next posts, kept until Clear.
        /// </summary>
        private static List<KeyValuePair<string, string>> ExtraParameters = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Extra values for the handheld's own business objects (labels, plates, scripts); ClearExtra
        /// empties only these.
        /// </summary>
        private static List<KeyValuePair<string, string>> Extra = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Scrap codes and quantities of a job receipt, posted with the scrap labour.
        /// </summary>
        private static List<KeyValuePair<string, decimal>> Scrap = new List<KeyValuePair<string, decimal>>();

        private static decimal SavedQuantity;

        private static Stack<PostDetails> Pushed = new Stack<PostDetails>();

        /// <summary>
        /// Resets every transaction field for the next post. With KeepSerials set, the serials
        /// already added stay (once: KeepSerials itself is reset). The result of the last post,
        /// the saved receipts and the delayed custom form fields are not touched.
        /// </summary>
        public static void Clear()
        {
            PostDetail.Clear(PostDetail.KeepSerials);
            Message = string.Empty;
            WhseTransferType = gclsInfo.eWhseTransfer.eImmediate;
            LotList = null;
            SerialList = null;
            ExtraXMLIn.Clear();
            ExtraParameters.Clear();
            Extra.Clear();
            Scrap.Clear();
        }

        /// <summary>
        /// Puts the transaction aside and starts an empty one; PopDetails brings it back.
        /// </summary>
        public static void PushAndClear()
        {
            PostDetails Saved = new PostDetails();
            PostDetail.CopyTo(Saved);
            Pushed.Push(Saved);
            Clear();
        }

        public static void PopDetails()
        {
            if (Pushed.Count > 0)
                pd = Pushed.Pop();
        }

        /// <summary>
        /// Keeps the quantity while a plate is made with a quantity of 1.
        /// </summary>
        public static void SaveQuantity()
        {
            SavedQuantity = PostDetail.Quantity;
        }

        public static void RestoreQuantity()
        {
            PostDetail.Quantity = SavedQuantity;
        }

        #endregion

        #region Serials, scrap and material

        public static bool AddSerial(string Serial, decimal Quantity)
        {
            return AddSerial(Serial, Quantity, true);
        }

        /// <summary>
        /// Adds a serial to the post. A serial already listed takes the new quantity when Replace
        /// is set; otherwise it is refused and false is returned.
        /// </summary>
        public static bool AddSerial(string Serial, decimal Quantity, bool Replace)
        {
            SerialInfo s;
            for (int i = 0; i < PostDetail.Serials.Count; i++)
            {
                if (PostDetail.Serials[i].Serial == Serial)
                {
                    if (!Replace)
                        return false;
                    s = PostDetail.Serials[i];
                    s.Quantity = Quantity;
                    PostDetail.Serials[i] = s;
                    return true;
                }
            }
            s = new SerialInfo();
            s.Serial = Serial;
            s.Quantity = Quantity;
            PostDetail.Serials.Add(s);
            return true;
        }

        public static void RemoveSerial(string Serial)
        {
            PostDetail.Serials.RemoveAll(s => s.Serial == Serial);
        }

        public static void ClearSerials()
        {
            PostDetail.Serials.Clear();
        }

        /// <summary>
        /// Adds scrap to the receipt; ScrapQty holds the total of every code.
        /// </summary>
        public static void AddScrap(decimal Quantity, string ScrapCode)
        {
            Scrap.Add(new KeyValuePair<string, decimal>(ScrapCode, Quantity));
            PostDetail.ScrapQty += Quantity;
        }

        /// <summary>
        /// Adds a component from the material fields; with no bin field there is no bin, and with
        /// no quantity field one unit is issued.
        /// </summary>
        public static void AddMaterial(string StockCode, myControls.myTextbox Bin, myControls.QuantityTextBox Quantity)
        {
            AddMaterial(StockCode, Bin == null ? string.Empty : Bin.Text, Quantity == null ? decimal.One : Quantity.Quantity);
        }

        public static void AddMaterial(string StockCode, string Bin, decimal Quantity)
        {
            MaterialInfo m = new MaterialInfo();
            m.StockCode = StockCode;
            m.Bin = Bin;
            m.Quantity = Quantity;
            PostDetail.Material.Add(m);
        }

        #endregion

        #region Extra tags

        public static void AddExtra(string Name, string Value)
        {
            Extra.Add(new KeyValuePair<string, string>(Name, Value));
        }

        public static void AddExtra(string Name, int Value)
        {
            AddExtra(Name, Value.ToString(CultureInfo.InvariantCulture));
        }

        public static void ClearExtra()
        {
            Extra.Clear();
        }

        public static void AddExtraXMLIn(string Name, string Value)
        {
            ExtraXMLIn.Add(new KeyValuePair<string, string>(Name, Value));
        }

        public static void AddExtraParameters(string Name, string Value)
        {
            ExtraParameters.Add(new KeyValuePair<string, string>(Name, Value));
        }

        /// <summary>
        /// Asks the business object to put the named value in its reply, where GetReturnValue
        /// reads it.
        /// </summary>
        public static void AddReturn(string Name)
        {
            AddExtraXMLIn("Return", Name);
        }

        #endregion

        #region Result of the last post

        private struct PostMessage
        {
            public int Number;
            public string Text;
            public bool Warning;
        }

        private static List<PostMessage> Messages = new List<PostMessage>();
        private static string sXMLOut = string.Empty;
        private static string sErrorMessage = string.Empty;

        /// <summary>
        /// The errors and warnings of the last post, one a line; empty after a clean post.
        /// </summary>
        public static string ErrorMessage
        {
            get { return sErrorMessage; }
        }

        /// <summary>
        /// True when the last post failed: no reply, a refusal from the server, or errors in the
        /// reply. Warnings alone are not an error.
        /// </summary>
        public static bool PostError
        {
            get { return Messages.Exists(m => !m.Warning); }
        }

        public static bool ErrorsOrWarning
        {
            get { return Messages.Count > 0; }
        }

        public static bool WarningsOnly
        {
            get { return Messages.Count > 0 && !PostError; }
        }

        /// <summary>
        /// True when the last reply carried that error or warning number.
        /// </summary>
        public static bool ErrorExists(int Number)
        {
            return Messages.Exists(m => m.Number == Number);
        }

        /// <summary>
        /// Shows the warnings of the last post and asks whether to post again ignoring them.
        /// </summary>
        public static bool CheckWarnings()
        {
            GlobalInfo.gblMessage.HideMessage();
            return MessageBoxF.Show(ErrorMessage + GlobalInfo.CrLf + "Ignore warnings and post?", "Posting Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }

        /// <summary>
        /// The last reply as it came; XMLReturn is the same reply loaded as a document, or null
        /// when there was none or it is not XML.
        /// </summary>
        public static string XMLOut
        {
            get { return sXMLOut; }
        }

        public static XmlDocument XMLReturn;

        /// <summary>
        /// File holding the last request and reply, shown by the Last button.
        /// </summary>
        public static string PostFile = string.Empty;

        /// <summary>
        /// Text of the first element of that name in the last reply; empty when there is none.
        /// </summary>
        public static string GetXMLTagString(string Tag)
        {
            if (XMLReturn == null)
                return string.Empty;
            XmlNodeList Nodes = XMLReturn.GetElementsByTagName(Tag);
            if (Nodes.Count == 0)
                return string.Empty;
            return Nodes.Item(0).InnerText;
        }

        /// <summary>
        /// A value asked for with AddReturn.
        /// </summary>
        public static string GetReturnValue(string Name)
        {
            return GetXMLTagString(Name);
        }

        private static void ClearResult()
        {
            Messages.Clear();
            sErrorMessage = string.Empty;
            sXMLOut = string.Empty;
            XMLReturn = null;
        }

        private static void AddMessage(int Number, string Text, bool Warning)
        {
            PostMessage m = new PostMessage();
            m.Number = Number;
            m.Text = Text;
            m.Warning = Warning;
            Messages.Add(m);
            if (sErrorMessage.Length > 0)
                sErrorMessage += GlobalInfo.CrLf;
            sErrorMessage += Text;
        }

        /// <summary>
        /// Reads a reply: every ErrorDescription element is an error and every WarningDescription
        /// a warning, each with its number in a Number attribute; a Journal element gives the
        /// journal. A reply that is not XML is kept in XMLOut only.
        /// </summary>
        private static void ReadReply(string Reply)
        {
            sXMLOut = Reply;
            XmlDocument Doc = new XmlDocument();
            Doc.XmlResolver = null;
            try
            {
                Doc.LoadXml(Reply);
            }
            catch
            {
                return;
            }
            XMLReturn = Doc;
            foreach (XmlElement e in Doc.GetElementsByTagName("ErrorDescription"))
                AddMessage(MessageNumber(e), e.InnerText, false);
            foreach (XmlElement e in Doc.GetElementsByTagName("WarningDescription"))
                AddMessage(MessageNumber(e), e.InnerText, true);
            string Journal = GetXMLTagString("Journal");
            if (Journal.Length > 0)
                PostDetail.LastJournal = Journal;
        }

        private static int MessageNumber(XmlElement e)
        {
            int Number;
            int.TryParse(e.GetAttribute("Number"), out Number);
            return Number;
        }

        #endregion

        #region Sending

        private enum eSend
        {
            Post,
            Build,
            Query
        }

        /// <summary>
        /// Posts a request and records the reply. Returns false only when nothing came back and
        /// the server gave no reason (the licence check, which tells the user itself, or a logon
        /// that could not be made); the post then counts as failed with the program's own
        /// message. A refusal from the server arrives as its error text.
        /// </summary>
        private static bool Send(string BO, string XMLParameters, string XMLIn)
        {
            return Send(eSend.Post, BO, XMLParameters, XMLIn);
        }

        private static bool Send(eSend How, string BO, string XMLParameters, string XMLIn)
        {
            ClearResult();
            bool Shown = false;
            if (PostDetail.ShowMessage && Message.Length > 0)
            {
                GlobalInfo.gblMessage.ShowMessage(Message);
                Shown = true;
            }

            string Reply = string.Empty;
            switch (How)
            {
                case eSend.Post:
                    Reply = GlobalInfo.SYSPRO.Post(BO, XMLParameters, XMLIn);
                    break;
                case eSend.Build:
                    Reply = GlobalInfo.SYSPRO.Build(BO, XMLParameters);
                    break;
                case eSend.Query:
                    Reply = GlobalInfo.SYSPRO.Query(BO, XMLIn);
                    break;
            }

            bool Replied = true;
            if (string.IsNullOrEmpty(Reply))
            {
                if (GlobalInfo.SYSPRO.ErrorString.Length > 0)
                {
                    AddMessage(0, GlobalInfo.SYSPRO.ErrorString, false);
                }
                else
                {
                    AddMessage(0, "Error posting data", false);
                    Replied = false;
                }
            }
            else
            {
                ReadReply(Reply);
            }

            WritePostFile(BO, XMLParameters, XMLIn);
            if (Shown)
                GlobalInfo.gblMessage.HideMessage();
            return Replied;
        }

        /// <summary>
        /// Writes the request and the reply to &lt;BO&gt;.xml in the system folder, styled by
        /// Query\&lt;BO&gt;.xsl on its second line, where gcntlWeb.Display looks for it.
        /// </summary>
        private static void WritePostFile(string BO, string XMLParameters, string XMLIn)
        {
            PostFile = gmdlMain.SystemDir + BO + ".xml";
            gclsXML f = new gclsXML();
            f.File = new StreamWriter(PostFile, false);
            f.AddVersion();
            f.LineEnd();
            f.AddXSL("Query" + Path.DirectorySeparatorChar + BO + ".xsl");
            f.LineEnd();
            f.AddLevel("Post");
            f.AddTag("BusinessObject", BO);
            AddDocument(f, "Parameters", XMLParameters);
            AddDocument(f, "XMLIn", XMLIn);
            AddDocument(f, "XMLOut", sXMLOut);
            f.AddTagIfNotBlank("ErrorMessage", sErrorMessage);
            f.Close();
        }

        /// <summary>
        /// Adds a document inside a level of that name; text that is not XML goes in as text.
        /// </summary>
        private static void AddDocument(gclsXML f, string Name, string XML)
        {
            if (string.IsNullOrEmpty(XML))
                return;
            XmlDocument Doc = new XmlDocument();
            Doc.XmlResolver = null;
            try
            {
                Doc.LoadXml(XML);
            }
            catch
            {
                f.AddTag(Name, XML);
                return;
            }
            f.AddLevel(Name);
            f.Add(Doc.DocumentElement.OuterXml);
            f.EndLevel();
        }

        /// <summary>
        /// Opens the parameters document: warnings are ignored when ForceIgnoreWarnings is set.
        /// </summary>
        private static gclsXML StartParameters()
        {
            gclsXML x = new gclsXML("Parameters");
            x.AddTag("IgnoreWarnings", YesNo(PostDetail.ForceIgnoreWarnings));
            return x;
        }

        /// <summary>
        /// The parameters of a posting that updates the ledger at once when RealTimeGL is set.
        /// </summary>
        private static gclsXML RealTimeGLParameters()
        {
            gclsXML x = StartParameters();
            x.AddTag("RealTimeGL", YesNo(PostDetail.RealTimeGL));
            return x;
        }

        private static string EndParameters(gclsXML x)
        {
            foreach (KeyValuePair<string, string> e in ExtraParameters)
                x.AddTag(e.Key, e.Value);
            x.Close();
            return x.XMLString;
        }

        /// <summary>
        /// Opens a request document; the extra tags come first, before the items.
        /// </summary>
        private static gclsXML StartXMLIn(string Root)
        {
            gclsXML x = new gclsXML(Root);
            foreach (KeyValuePair<string, string> e in ExtraXMLIn)
                x.AddTag(e.Key, e.Value);
            foreach (KeyValuePair<string, string> e in Extra)
                x.AddTag(e.Key, e.Value);
            return x;
        }

        private static string YesNo(bool Value)
        {
            return Value ? "Y" : "N";
        }

        /// <summary>
        /// Handheld and employee, as the handheld's own business objects take them.
        /// </summary>
        private static void AddDevice(gclsXML x)
        {
            x.AddHandheld();
            x.AddEmployee();
        }

        /// <summary>
        /// The stock fields most items share: stock code, warehouse, bin, lot, serials, quantity
        /// and unit. Blank fields are left out; the quantity is always written.
        /// </summary>
        private static void AddStock(gclsXML x, PostDetails d)
        {
            x.AddTagIfNotBlank("StockCode", d.StockCode);
            x.AddTagIfNotBlank("Warehouse", d.Warehouse);
            x.AddTagIfNotBlank("Bin", d.Bin);
            x.AddTag("Quantity", d.Quantity);
            x.AddTagIfNotBlank("UOM", d.UOM);
            x.AddTagIfNotBlank("Lot", d.Lot);
            AddSerials(x, d);
        }

        /// <summary>
        /// The serials added to the post, or the single Serial field when none were added.
        /// </summary>
        private static void AddSerials(gclsXML x, PostDetails d)
        {
            if (d.Serials.Count > 0)
            {
                foreach (SerialInfo s in d.Serials)
                {
                    x.AddLevel("Serials");
                    x.AddTag("SerialNumber", s.Serial);
                    x.AddTag("SerialQuantity", s.Quantity);
                    x.EndLevel();
                }
            }
            else if (!string.IsNullOrEmpty(d.Serial))
            {
                x.AddLevel("Serials");
                x.AddTag("SerialNumber", d.Serial);
                x.AddTag("SerialQuantity", d.Quantity);
                x.EndLevel();
            }
        }

        private static void AddReferenceAndNote(gclsXML x, PostDetails d)
        {
            x.AddTagIfNotBlank("Reference", d.Reference);
            x.AddTagIfNotBlank("Notation", d.Notation);
        }

        #endregion
    }
}
