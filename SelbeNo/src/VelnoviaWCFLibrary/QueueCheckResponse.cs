using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Reply of the QueueCheck operation (the &lt;QueueCheckResponse&gt; element), holding
    /// QueueCheckResult.
    /// </summary>
    [XmlRoot(ElementName = "QueueCheckResponse", Namespace = "http://tempuri.org/")]
    public class QueueCheckResponse
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string QueueCheckResult;
    }
}
