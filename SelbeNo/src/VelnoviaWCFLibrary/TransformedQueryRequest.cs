using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the TransformedQuery operation (the &lt;TransformedQuery&gt; element of the SOAP
    /// body). Carries the type, the information and the style sheet (CSS).
    /// </summary>
    [XmlRoot(ElementName = "TransformedQuery", Namespace = "http://tempuri.org/")]
    public class TransformedQueryRequest
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string Type;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 1)]
        public string Information;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 2)]
        public string CSS;

        public TransformedQueryRequest()
        {
        }

        public TransformedQueryRequest(string Type, string Information, string CSS)
        {
            this.Type = Type;
            this.Information = Information;
            this.CSS = CSS;
        }
    }
}
