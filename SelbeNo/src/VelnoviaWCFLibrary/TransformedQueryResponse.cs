using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Reply of the TransformedQuery operation (the &lt;TransformedQueryResponse&gt; element),
    /// holding TransformedQueryResult.
    /// </summary>
    [XmlRoot(ElementName = "TransformedQueryResponse", Namespace = "http://tempuri.org/")]
    public class TransformedQueryResponse
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string TransformedQueryResult;
    }
}
