using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the Scale operation (the &lt;Scale&gt; element of the SOAP body). Sends a weight
    /// for the named scale.
    /// </summary>
    [XmlRoot(ElementName = "Scale", Namespace = "http://tempuri.org/")]
    public class ScaleRequest
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string Scale;

        [XmlElement(Namespace = "http://tempuri.org/", Order = 1)]
        public decimal Weight;

        public ScaleRequest()
        {
        }

        public ScaleRequest(string Scale, decimal Weight)
        {
            this.Scale = Scale;
            this.Weight = Weight;
        }
    }
}
