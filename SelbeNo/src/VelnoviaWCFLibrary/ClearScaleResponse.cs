using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Reply of the ClearScale operation (the &lt;ClearScaleResponse&gt; element), which carries
    /// nothing.
    /// </summary>
    [XmlRoot(ElementName = "ClearScaleResponse", Namespace = "http://tempuri.org/")]
    public class ClearScaleResponse
    {
    }
}
