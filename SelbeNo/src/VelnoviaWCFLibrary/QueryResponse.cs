using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Reply of the Query operation (the &lt;QueryResponse&gt; element), holding QueryResult.
    /// </summary>
    [XmlRoot(ElementName = "QueryResponse", Namespace = "http://tempuri.org/")]
    public class QueryResponse
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string QueryResult;
    }
}
