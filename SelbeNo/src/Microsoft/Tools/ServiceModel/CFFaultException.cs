using System;

namespace SelbeNo.Microsoft.Tools.ServiceModel
{
    /// <summary>
    /// A failed call of the WCF client: a SOAP fault from the service (with the fault's reason as
    /// its message), or a server that could not be reached or did not answer in time.
    /// </summary>
    public class CFFaultException : Exception
    {
        public CFFaultException(string faultMessage) : base(faultMessage)
        {
        }
    }
}
