// Stand-in for the ERP server, for runs and tests on this machine (not part of the program): the
// service operations (logon and sessions, version, scales, triggers, the queue) and the hand-over
// of Query, Post, Build, Update and Add to the business objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace ErpStandIn
{
    /// <summary>
    /// An error the ERP reports: the WCF service returns it wrapped in exception tags, the web
    /// services as a SOAP fault.
    /// </summary>
    internal class ErpException : Exception
    {
        /// <summary>
        /// A request that is not XML: the WCF service faults on it too.
        /// </summary>
        public bool Malformed;

        public ErpException(string Message) : base(Message)
        {
        }
    }

    internal class Session
    {
        public string Id;
        public string Operator;
        public string Company;
    }

    internal class ErpService
    {
        private readonly ErpData Data;
        private readonly BusinessObjects Objects;
        private readonly LtmService Ltm;
        private readonly Dictionary<string, Session> Sessions = new Dictionary<string, Session>();
        /// <summary>
        /// Queued posts by queue ID: each is run at once and its outcome kept for QueueCheck.
        /// </summary>
        private readonly Dictionary<string, XElement> Queue = new Dictionary<string, XElement>();

        public ErpService(ErpData Data)
        {
            this.Data = Data;
            Objects = new BusinessObjects(Data);
            Ltm = new LtmService(Data);
        }

        /// <summary>
        /// An operation of the LTM web service (LTMSolomon.asmx).
        /// </summary>
        public string CallLtm(string Op, IDictionary<string, string> P)
        {
            return Ltm.Call(Op, P);
        }

        /// <summary>
        /// Weight, Scale and ClearScale give a number or nothing; every other operation a text.
        /// </summary>
        public static bool ReturnsText(string Op)
        {
            return Op != "Weight" && Op != "Scale" && Op != "ClearScale";
        }

        public string Describe(string Op, IDictionary<string, string> P)
        {
            string BO;
            return P.TryGetValue("BusinessObject", out BO) ? Op + " " + BO : Op;
        }

        public object Call(string Op, IDictionary<string, string> P)
        {
            switch (Op)
            {
                case "Hello":
                    return "Hello from the ERP stand-in, service version " + Data.Version;
                case "Version":
                    return Data.Version;
                case "TestConnection":
                    return "Connected to the ERP stand-in (" + Data.Folder + "), " + Sessions.Count.ToString(CultureInfo.InvariantCulture) + " session(s) open";
                case "Logon":
                    return Logon(Get(P, "Operator"), Get(P, "OperatorPassword"), Get(P, "CompanyId"), Get(P, "CompanyPassword")).Id;
                case "Logoff":
                    Sessions.Remove(Get(P, "UserId"));
                    return string.Empty;
                case "GetLogonProfile":
                    Session Profile = Find(Get(P, "UserId"));
                    return new XElement("LogonProfile",
                        new XElement("Operator", Profile.Operator),
                        new XElement("Company", Profile.Company),
                        new XElement("CompanyName", (string)Data.Find("Companies", "Id", Profile.Company).Attribute("Name"))).ToString(SaveOptions.DisableFormatting);
                case "Weight":
                    return Weight(Get(P, "Scale"));
                case "Scale":
                    return SetScale(Get(P, "Scale"), ErpData.ToDecimal(Get(P, "Weight")));
                case "ClearScale":
                    SetScale(Get(P, "Scale"), 0m);
                    return null;
                case "CheckTrigger":
                    return CheckTrigger(Get(P, "Code"));
                case "Query":
                    return Objects.Run(Find(Get(P, "UserId")), Method.Query, Get(P, "BusinessObject"), null, Get(P, "XMLIn"));
                case "Fetch":
                    Find(Get(P, "UserId"));
                    return Fetch(Get(P, "XMLIn"));
                case "Post":
                case "ExtendedPost":
                    return Objects.Run(Find(Get(P, "UserId")), Method.Post, Get(P, "BusinessObject"), Get(P, "XMLParameters"), Get(P, "XMLIn"));
                case "QueuePost":
                    return QueuePost(Get(P, "UserId"), Get(P, "BusinessObject"), Get(P, "XMLParameters"), Get(P, "XMLIn"));
                case "QueueCheck":
                    XElement Entry;
                    if (!Queue.TryGetValue(Get(P, "QueueID"), out Entry))
                        throw new ErpException("Queue ID " + Get(P, "QueueID") + " is not known");
                    return Entry.ToString(SaveOptions.DisableFormatting);
                case "Build":
                    return Objects.Run(Find(Get(P, "UserId")), Method.Build, Get(P, "BusinessObject"), Get(P, "XMLIn"), null);
                case "Update":
                    return Objects.Run(Find(Get(P, "UserId")), Method.Update, Get(P, "BusinessObject"), Get(P, "XMLParameters"), Get(P, "XMLIn"));
                case "Add":
                    return Objects.Run(Find(Get(P, "UserId")), Method.Add, Get(P, "BusinessObject"), Get(P, "XMLParameters"), Get(P, "XMLIn"));
                default:
                    throw new ErpException("The operation " + Op + " is not offered by the stand-in");
            }
        }

        private static string Get(IDictionary<string, string> P, string Name)
        {
            string Value;
            return P.TryGetValue(Name, out Value) && Value != null ? Value : string.Empty;
        }

        /// <summary>
        /// The operator and the company must be in the data file, each with its password.
        /// </summary>
        private Session Logon(string Operator, string OperatorPassword, string CompanyId, string CompanyPassword)
        {
            XElement Op = Data.Find("Operators", "Code", Operator);
            if (Op == null)
                throw new ErpException("Operator '" + Operator + "' not found");
            if ((string)Op.Attribute("Password") != OperatorPassword)
                throw new ErpException("Invalid password for operator '" + Operator + "'");
            XElement Company = Data.Find("Companies", "Id", CompanyId);
            if (Company == null)
                throw new ErpException("Company '" + CompanyId + "' not found");
            if ((string)Company.Attribute("Password") != CompanyPassword)
                throw new ErpException("Invalid company password for company '" + CompanyId + "'");

            Session New = new Session
            {
                Id = Guid.NewGuid().ToString("N").ToUpperInvariant(),
                Operator = (string)Op.Attribute("Code"),
                Company = (string)Company.Attribute("Id"),
            };
            Sessions[New.Id] = New;
            return New;
        }

        /// <summary>
        /// clsSysproBase logs on again when an error says "userid is invalid".
        /// </summary>
        private Session Find(string UserId)
        {
            Session Found;
            if (!Sessions.TryGetValue(UserId, out Found))
                throw new ErpException("The UserId is invalid: no session '" + UserId + "' (log on first)");
            return Found;
        }

        /// <summary>
        /// A queued post carries its own logon (LoginDetails) instead of a session. It is posted
        /// at once and the queue keeps the outcome.
        /// </summary>
        private string QueuePost(string LoginDetails, string BO, string XMLParameters, string XMLIn)
        {
            XElement Login = ErpData.ParseRequest(LoginDetails, "LoginDetails");
            Session Own = Logon((string)Login.Element("Operator"), (string)Login.Element("OperatorPassword"),
                (string)Login.Element("Company"), (string)Login.Element("CompanyPassword"));
            string Id = Guid.NewGuid().ToString("N").ToUpperInvariant();
            XElement Entry = new XElement("QueueCheck", new XElement("QueueID", Id), new XElement("BusinessObject", BO));
            try
            {
                Entry.Add(new XElement("Status", "Complete"), new XElement("Result", Objects.Run(Own, Method.Post, BO, XMLParameters, XMLIn)));
            }
            catch (ErpException ex)
            {
                Entry.Add(new XElement("Status", "Failed"), new XElement("Error", ex.Message));
            }
            finally
            {
                Sessions.Remove(Own.Id);
            }
            Queue[Id] = Entry;
            return Id;
        }

        /// <summary>
        /// The rows of one section of the data file, named by TableName in the request.
        /// </summary>
        private string Fetch(string XMLIn)
        {
            string Table = (string)ErpData.ParseRequest(XMLIn, "XMLIn").Descendants("TableName").FirstOrDefault();
            XElement Section = string.IsNullOrEmpty(Table) ? null : Data.Root.Element(Table);
            if (Section == null)
                throw new ErpException("Fetch: table '" + Table + "' not found");
            return Section.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// -1 marks an unknown scale (clsFrmJobReceipts).
        /// </summary>
        private decimal Weight(string Code)
        {
            XElement Scale = Data.Find("Scales", "Code", Code);
            return Scale == null ? -1m : ErpData.ToDecimal((string)Scale.Attribute("Weight"));
        }

        /// <summary>
        /// Puts a weight on a scale; 1 when the scale is known, 0 otherwise.
        /// </summary>
        private int SetScale(string Code, decimal Weight)
        {
            XElement Scale = Data.Find("Scales", "Code", Code);
            if (Scale == null)
                return 0;
            Scale.SetAttributeValue("Weight", ErpData.ToText(Weight));
            return 1;
        }

        /// <summary>
        /// "NotDefined" for an unknown trigger, "NotEnabled" while nothing is waiting; otherwise
        /// the first waiting Fire of the trigger, which is taken off.
        /// </summary>
        private string CheckTrigger(string Code)
        {
            XElement Trigger = Data.Find("Triggers", "Code", Code);
            if (Trigger == null)
                return "NotDefined";
            XElement Fire = Trigger.Element("Fire");
            if (Fire == null)
                return "NotEnabled";
            Fire.Remove();
            return Fire.Value;
        }
    }
}
