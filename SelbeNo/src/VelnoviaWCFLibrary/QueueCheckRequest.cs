using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the QueueCheck operation (the &lt;QueueCheck&gt; element of the SOAP body). Asks
    /// the status of a queued post.
    /// </summary>
    [XmlRoot(ElementName = "QueueCheck", Namespace = "http://tempuri.org/")]
    public class QueueCheckRequest
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string QueueID;

        public QueueCheckRequest()
        {
        }

        public QueueCheckRequest(string QueueID)
        {
            this.QueueID = QueueID;
        }
    }
}
