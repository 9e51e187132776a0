using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Reply of the CheckTrigger operation (the &lt;CheckTriggerResponse&gt; element), holding
    /// CheckTriggerResult.
    /// </summary>
    [XmlRoot(ElementName = "CheckTriggerResponse", Namespace = "http://tempuri.org/")]
    public class CheckTriggerResponse
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string CheckTriggerResult;
    }
}
