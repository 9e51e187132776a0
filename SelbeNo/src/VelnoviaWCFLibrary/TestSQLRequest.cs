using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the TestSQL operation (the &lt;TestSQL&gt; element of the SOAP body). Takes no
    /// parameters.
    /// </summary>
    [XmlRoot(ElementName = "TestSQL", Namespace = "http://tempuri.org/")]
    public class TestSQLRequest
    {
        public TestSQLRequest()
        {
        }
    }
}
