using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the Logoff operation (the &lt;Logoff&gt; element of the SOAP body). Ends the
    /// session of the given user ID.
    /// </summary>
    [XmlRoot(ElementName = "Logoff", Namespace = "http://tempuri.org/")]
    public class LogoffRequest
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string UserId;

        public LogoffRequest()
        {
        }

        public LogoffRequest(string UserId)
        {
            this.UserId = UserId;
        }
    }
}
