using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the ClearScale operation (the &lt;ClearScale&gt; element of the SOAP body).
    /// Clears the weight of the named scale.
    /// </summary>
    [XmlRoot(ElementName = "ClearScale", Namespace = "http://tempuri.org/")]
    public class ClearScaleRequest
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string Scale;

        public ClearScaleRequest()
        {
        }

        public ClearScaleRequest(string Scale)
        {
            this.Scale = Scale;
        }
    }
}
