using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Reply of the Logoff operation (the &lt;LogoffResponse&gt; element), holding LogoffResult.
    /// </summary>
    [XmlRoot(ElementName = "LogoffResponse", Namespace = "http://tempuri.org/")]
    public class LogoffResponse
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string LogoffResult;
    }
}
