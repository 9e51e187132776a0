using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Reply of the Update operation (the &lt;UpdateResponse&gt; element), holding UpdateResult.
    /// </summary>
    [XmlRoot(ElementName = "UpdateResponse", Namespace = "http://tempuri.org/")]
    public class UpdateResponse
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string UpdateResult;
    }
}
