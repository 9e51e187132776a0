using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Reply of the Hello operation (the &lt;HelloResponse&gt; element), holding HelloResult.
    /// </summary>
    [XmlRoot(ElementName = "HelloResponse", Namespace = "http://tempuri.org/")]
    public class HelloResponse
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string HelloResult;
    }
}
