/*
 * Shapes the Post call for XmlSerializer: Post is the root element, and UserId, BusinessObject,
 * XMLParameters and XMLIn follow as child elements in that order, all in the service's namespace.
 * Any of them left null is sent as a nil element rather than dropped. XmlSerializer uses the empty
 * constructor; the other fills all four fields at once.
 */
using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the Post operation (the &lt;Post&gt; element of the SOAP body). Posts a
    /// transaction business object.
    /// </summary>
    [XmlRoot(ElementName = "Post", Namespace = "http://tempuri.org/")]
    public class PostRequest
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string UserId;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 1)]
        public string BusinessObject;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 2)]
        public string XMLParameters;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 3)]
        public string XMLIn;

        public PostRequest()
        {
        }

        public PostRequest(string UserId, string BusinessObject, string XMLParameters, string XMLIn)
        {
            this.UserId = UserId;
            this.BusinessObject = BusinessObject;
            this.XMLParameters = XMLParameters;
            this.XMLIn = XMLIn;
        }
    }
}
