using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the Version operation (the &lt;Version&gt; element of the SOAP body). Asks the
    /// version of the service, such as "2.3.14".
    /// </summary>
    [XmlRoot(ElementName = "Version", Namespace = "http://tempuri.org/")]
    public class VersionRequest
    {
        public VersionRequest()
        {
        }
    }
}
