using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the Weight operation (the &lt;Weight&gt; element of the SOAP body). Asks the
    /// weight of the named scale.
    /// </summary>
    [XmlRoot(ElementName = "Weight", Namespace = "http://tempuri.org/")]
    public class WeightRequest
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string Scale;

        public WeightRequest()
        {
        }

        public WeightRequest(string Scale)
        {
            this.Scale = Scale;
        }
    }
}
