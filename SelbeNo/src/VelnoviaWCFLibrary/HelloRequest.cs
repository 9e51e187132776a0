using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the Hello operation (the &lt;Hello&gt; element of the SOAP body). Greets the
    /// service.
    /// </summary>
    [XmlRoot(ElementName = "Hello", Namespace = "http://tempuri.org/")]
    public class HelloRequest
    {
        public HelloRequest()
        {
        }
    }
}
