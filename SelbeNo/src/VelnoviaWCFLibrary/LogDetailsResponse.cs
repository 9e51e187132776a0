using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Reply of the LogDetails operation (the &lt;LogDetailsResponse&gt; element), holding
    /// LogDetailsResult.
    /// </summary>
    [XmlRoot(ElementName = "LogDetailsResponse", Namespace = "http://tempuri.org/")]
    public class LogDetailsResponse
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string LogDetailsResult;
    }
}
