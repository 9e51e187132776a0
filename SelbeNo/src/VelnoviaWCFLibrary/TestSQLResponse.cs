using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Reply of the TestSQL operation (the &lt;TestSQLResponse&gt; element), holding TestSQLResult.
    /// </summary>
    [XmlRoot(ElementName = "TestSQLResponse", Namespace = "http://tempuri.org/")]
    public class TestSQLResponse
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string TestSQLResult;
    }
}
