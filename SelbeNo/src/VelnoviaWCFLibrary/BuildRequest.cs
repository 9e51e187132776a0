using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the Build operation (the &lt;Build&gt; element of the SOAP body). Builds the XML
    /// of a transaction business object.
    /// </summary>
    [XmlRoot(ElementName = "Build", Namespace = "http://tempuri.org/")]
    public class BuildRequest
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string UserId;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 1)]
        public string BusinessObject;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 2)]
        public string XMLIn;

        public BuildRequest()
        {
        }

        public BuildRequest(string UserId, string BusinessObject, string XMLIn)
        {
            this.UserId = UserId;
            this.BusinessObject = BusinessObject;
            this.XMLIn = XMLIn;
        }
    }
}
