using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the Fetch operation (the &lt;Fetch&gt; element of the SOAP body). Fetches a
    /// record by the XML given.
    /// </summary>
    [XmlRoot(ElementName = "Fetch", Namespace = "http://tempuri.org/")]
    public class FetchRequest
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string UserId;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 1)]
        public string XMLIn;

        public FetchRequest()
        {
        }

        public FetchRequest(string UserId, string XMLIn)
        {
            this.UserId = UserId;
            this.XMLIn = XMLIn;
        }
    }
}
