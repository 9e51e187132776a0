using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Request of the CheckTrigger operation (the &lt;CheckTrigger&gt; element of the SOAP body).
    /// Asks about the trigger with the given code.
    /// </summary>
    [XmlRoot(ElementName = "CheckTrigger", Namespace = "http://tempuri.org/")]
    public class CheckTriggerRequest
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string Code;

        public CheckTriggerRequest()
        {
        }

        public CheckTriggerRequest(string Code)
        {
            this.Code = Code;
        }
    }
}
