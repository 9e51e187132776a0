using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Reply of the Post operation (the &lt;PostResponse&gt; element), holding PostResult.
    /// </summary>
    [XmlRoot(ElementName = "PostResponse", Namespace = "http://tempuri.org/")]
    public class PostResponse
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string PostResult;
    }
}
