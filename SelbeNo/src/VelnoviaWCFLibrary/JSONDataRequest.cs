using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the JSONData operation (the &lt;JSONData&gt; element of the SOAP body). Asks the
    /// JSON data with the given ID.
    /// </summary>
    [XmlRoot(ElementName = "JSONData", Namespace = "http://tempuri.org/")]
    public class JSONDataRequest
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string id;

        public JSONDataRequest()
        {
        }

        public JSONDataRequest(string id)
        {
            this.id = id;
        }
    }
}
