/*
 * Shapes the QueuePost call for XmlSerializer: QueuePost is the root element, with UserId,
 * BusinessObject, XMLParameters and XMLIn as its children in that order. A null field is written
 * as a nil element, not omitted. The empty constructor serves XmlSerializer, and the four-argument
 * one copies its arguments unchecked.
 */
using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the QueuePost operation (the &lt;QueuePost&gt; element of the SOAP body). Queues
    /// a transaction business object for posting.
    /// </summary>
    [XmlRoot(ElementName = "QueuePost", Namespace = "http://tempuri.org/")]
    public class QueuePostRequest
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string UserId;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 1)]
        public string BusinessObject;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 2)]
        public string XMLParameters;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 3)]
        public string XMLIn;

        public QueuePostRequest()
        {
        }

        public QueuePostRequest(string UserId, string BusinessObject, string XMLParameters, string XMLIn)
        {
            this.UserId = UserId;
            this.BusinessObject = BusinessObject;
            this.XMLParameters = XMLParameters;
            this.XMLIn = XMLIn;
        }
    }
}
