using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the Query operation (the &lt;Query&gt; element of the SOAP body). Runs a query
    /// business object.
    /// </summary>
    [XmlRoot(ElementName = "Query", Namespace = "http://tempuri.org/")]
    public class QueryRequest
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string UserId;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 1)]
        public string BusinessObject;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 2)]
        public string XMLIn;

        public QueryRequest()
        {
        }

        public QueryRequest(string UserId, string BusinessObject, string XMLIn)
        {
            this.UserId = UserId;
            this.BusinessObject = BusinessObject;
            this.XMLIn = XMLIn;
        }
    }
}
