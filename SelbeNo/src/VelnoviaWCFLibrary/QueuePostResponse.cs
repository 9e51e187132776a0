using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Reply of the QueuePost operation (the &lt;QueuePostResponse&gt; element), holding
    /// QueuePostResult.
    /// </summary>
    [XmlRoot(ElementName = "QueuePostResponse", Namespace = "http://tempuri.org/")]
    public class QueuePostResponse
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string QueuePostResult;
    }
}
