using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Reply of the Version operation (the &lt;VersionResponse&gt; element), holding VersionResult.
    /// </summary>
    [XmlRoot(ElementName = "VersionResponse", Namespace = "http://tempuri.org/")]
    public class VersionResponse
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string VersionResult;
    }
}
