using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Reply of the Weight operation (the &lt;WeightResponse&gt; element), holding WeightResult.
    /// </summary>
    [XmlRoot(ElementName = "WeightResponse", Namespace = "http://tempuri.org/")]
    public class WeightResponse
    {
        [XmlElement(Namespace = "http://tempuri.org/", Order = 0)]
        public decimal WeightResult;
    }
}
