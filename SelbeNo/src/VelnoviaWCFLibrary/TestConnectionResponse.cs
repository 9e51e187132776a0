using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Reply of the TestConnection operation (the &lt;TestConnectionResponse&gt; element), holding
    /// TestConnectionResult.
    /// </summary>
    [XmlRoot(ElementName = "TestConnectionResponse", Namespace = "http://tempuri.org/")]
    public class TestConnectionResponse
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string TestConnectionResult;
    }
}
