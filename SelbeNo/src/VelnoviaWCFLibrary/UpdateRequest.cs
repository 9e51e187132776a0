/*
 * Shapes the Update call for XmlSerializer: Update is the root element, and the four string fields
 * follow as child elements in their Order, all in the service's namespace. Any field left null
 * goes out as a nil element. XmlSerializer needs the empty constructor; the other sets all four
 * fields in one step.
 */
using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the Update operation (the &lt;Update&gt; element of the SOAP body). Updates
    /// through a setup business object.
    /// </summary>
    [XmlRoot(ElementName = "Update", Namespace = "http://tempuri.org/")]
    public class UpdateRequest
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string UserId;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 1)]
        public string BusinessObject;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 2)]
        public string XMLParameters;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 3)]
        public string XMLIn;

        public UpdateRequest()
        {
        }

        public UpdateRequest(string UserId, string BusinessObject, string XMLParameters, string XMLIn)
        {
            this.UserId = UserId;
            this.BusinessObject = BusinessObject;
            this.XMLParameters = XMLParameters;
            this.XMLIn = XMLIn;
        }
    }
}
