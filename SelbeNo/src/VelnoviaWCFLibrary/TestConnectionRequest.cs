using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the TestConnection operation (the &lt;TestConnection&gt; element of the SOAP
    /// body). Takes no parameters.
    /// </summary>
    [XmlRoot(ElementName = "TestConnection", Namespace = "http://tempuri.org/")]
    public class TestConnectionRequest
    {
        public TestConnectionRequest()
        {
        }
    }
}
