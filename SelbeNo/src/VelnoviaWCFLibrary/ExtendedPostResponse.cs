using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Reply of the ExtendedPost operation (the &lt;ExtendedPostResponse&gt; element), holding
    /// ExtendedPostResult.
    /// </summary>
    [XmlRoot(ElementName = "ExtendedPostResponse", Namespace = "http://tempuri.org/")]
    public class ExtendedPostResponse
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string ExtendedPostResult;
    }
}
