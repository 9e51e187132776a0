using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Reply of the Build operation (the &lt;BuildResponse&gt; element), holding BuildResult.
    /// </summary>
    [XmlRoot(ElementName = "BuildResponse", Namespace = "http://tempuri.org/")]
    public class BuildResponse
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string BuildResult;
    }
}
