using System.Xml.Serialization;

namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// Reply of the Logon operation (the &lt;LogonResponse&gt; element), holding LogonResult.
    /// </summary>
    [XmlRoot(ElementName = "LogonResponse", Namespace = "http://tempuri.org/")]
    public class LogonResponse
    {
        [XmlElement(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string LogonResult;
    }
}
