/*
 * Holds the five strings of an ExtendedPost call, which XmlSerializer writes as child elements of
 * the request element, in the sequence their Order values give.
 */
using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the ExtendedPost operation (the &lt;ExtendedPost&gt; element of the SOAP body).
    /// Posts a transaction business object with the device's details (services from version 2.3).
    /// </summary>
    [XmlRoot(ElementName = "ExtendedPost", Namespace = "http://tempuri.org/")]
    public class ExtendedPostRequest
    {
        /// <summary>
        /// Order fixes the element sequence from 0 to 4; once one member has an Order,
        /// XmlSerializer requires it on every serialized member. IsNullable writes a null field as
        /// an element marked xsi:nil rather than leaving it out.
        /// </summary>
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string UserId;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 1)]
        public string BusinessObject;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 2)]
        public string XMLParameters;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 3)]
        public string XMLIn;

        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 4)]
        public string DeviceDetails;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the object.
        /// </summary>
        public ExtendedPostRequest()
        {
        }

        /// <summary>
        /// The arguments follow the same order as the elements.
        /// </summary>
        public ExtendedPostRequest(string UserId, string BusinessObject, string XMLParameters, string XMLIn, string DeviceDetails)
        {
            this.UserId = UserId;
            this.BusinessObject = BusinessObject;
            this.XMLParameters = XMLParameters;
            this.XMLIn = XMLIn;
            this.DeviceDetails = DeviceDetails;
        }
    }
}
