using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Reply of the Fetch operation (the &lt;FetchResponse&gt; element), holding FetchResult.
    /// </summary>
    [XmlRoot(ElementName = "FetchResponse", Namespace = "http://tempuri.org/")]
    public class FetchResponse
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string FetchResult;
    }
}
