using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Reply of the JSONData operation (the &lt;JSONDataResponse&gt; element), holding
    /// JSONDataResult.
    /// </summary>
    [XmlRoot(ElementName = "JSONDataResponse", Namespace = "http://tempuri.org/")]
    public class JSONDataResponse
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string JSONDataResult;
    }
}
