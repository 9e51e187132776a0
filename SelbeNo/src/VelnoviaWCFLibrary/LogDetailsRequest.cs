using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the LogDetails operation (the &lt;LogDetails&gt; element of the SOAP body). Takes
    /// no parameters.
    /// </summary>
    [XmlRoot(ElementName = "LogDetails", Namespace = "http://tempuri.org/")]
    public class LogDetailsRequest
    {
        public LogDetailsRequest()
        {
        }
    }
}
