/*
 * Shapes the Logon call for XmlSerializer. The fields become child elements of Logon in the
 * service's namespace, in the order 0 to 7 that matches the Logon operation's arguments. The four
 * leading strings and XMLIn may be null, and a null one is sent as a nil element. The empty
 * constructor is the one XmlSerializer requires.
 */
using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the Logon operation (the &lt;Logon&gt; element of the SOAP body). Logs on to the
    /// ERP; the reply is the session's user ID.
    /// </summary>
    [XmlRoot(ElementName = "Logon", Namespace = "http://tempuri.org/")]
    public class LogonRequest
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string Operator;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 1)]
        public string OperatorPassword;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 2)]
        public string CompanyId;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 3)]
        public string CompanyPassword;

        /// <summary>
        /// These three have no IsNullable, so none of them is ever sent as a nil element.
        /// </summary>
        [XmlElement(Namespace = "http://tempuri.org/", Order = 4)]
        public Language LanguageCode;

        [XmlElement(Namespace = "http://tempuri.org/", Order = 5)]
        public LogDetail LogLevel;

        [XmlElement(Namespace = "http://tempuri.org/", Order = 6)]
        public Instance EncoreInstance;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 7)]
        public string XMLIn;

        public LogonRequest()
        {
        }

        /// <summary>
        /// Copies each argument to the field of the same name without checking any value.
        /// </summary>
        public LogonRequest(string Operator, string OperatorPassword, string CompanyId, string CompanyPassword, Language LanguageCode, LogDetail LogLevel, Instance EncoreInstance, string XMLIn)
        {
            this.Operator = Operator;
            this.OperatorPassword = OperatorPassword;
            this.CompanyId = CompanyId;
            this.CompanyPassword = CompanyPassword;
            this.LanguageCode = LanguageCode;
            this.LogLevel = LogLevel;
            this.EncoreInstance = EncoreInstance;
            this.XMLIn = XMLIn;
        }
    }
}
