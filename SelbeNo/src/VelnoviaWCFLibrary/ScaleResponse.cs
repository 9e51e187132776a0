using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Reply of the Scale operation (the &lt;ScaleResponse&gt; element), holding ScaleResult.
    /// </summary>
    [XmlRoot(ElementName = "ScaleResponse", Namespace = "http://tempuri.org/")]
    public class ScaleResponse
    {
        [XmlElement(Namespace = "http://tempuri.org/", Order = 0)]
        public int ScaleResult;
    }
}
