/*
 * Shapes the Add call for XmlSerializer: the class becomes the Add element, and each field becomes
 * a child element in the service's namespace, written in the Order given. IsNullable makes a null
 * string go out as a nil element instead of being left out. The empty constructor is there because
 * XmlSerializer requires one.
 */
using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the Add operation (the &lt;Add&gt; element of the SOAP body). Adds through a
    /// setup business object.
    /// </summary>
    [XmlRoot(ElementName = "Add", Namespace = "http://tempuri.org/")]
    public class AddRequest
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string UserId;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 1)]
        public string BusinessObject;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 2)]
        public string XMLParameters;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 3)]
        public string XMLIn;

        public AddRequest()
        {
        }

        public AddRequest(string UserId, string BusinessObject, string XMLParameters, string XMLIn)
        {
            this.UserId = UserId;
            this.BusinessObject = BusinessObject;
            this.XMLParameters = XMLParameters;
            this.XMLIn = XMLIn;
        }
    }
}
