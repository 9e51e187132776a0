/*
 * Client for the setup web service, built the same way as the query client. Add and Update each
 * pass UserId, BusinessObject, XMLParameters and XMLIn, in that order, to Invoke. Invoke sends a
 * wrapped, literal SOAP request and waits for the reply, and the first result comes back as a
 * string. Url defaults to a service on the local machine and must be changed before calling when
 * the server is elsewhere.
 */
namespace SelbeNo.Setup {
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    
    
    /// <summary>
    /// Proxy of the ERP's setup web service (setup.asmx): SOAP 1.1, document/literal, wrapped.
    /// </summary>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="setupclassSoap", Namespace="http://www.syspro.com/ns/setup/")]
    public class setupclass : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public setupclass() {
            this.Url = "http://localhost/sysprowebservices/setup.asmx";
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.syspro.com/ns/setup/Add", RequestNamespace="http://www.syspro.com/ns/setup/", ResponseNamespace="http://www.syspro.com/ns/setup/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Add(string UserId, string BusinessObject, string XMLParameters, string XMLIn) {
            // The array follows the method's parameter order, which Invoke uses to name the
            // request's child elements.
            object[] results = this.Invoke("Add", new object[] {
                        UserId,
                        BusinessObject,
                        XMLParameters,
                        XMLIn});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.syspro.com/ns/setup/Update", RequestNamespace="http://www.syspro.com/ns/setup/", ResponseNamespace="http://www.syspro.com/ns/setup/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Update(string UserId, string BusinessObject, string XMLParameters, string XMLIn) {
            // A fault returned by the service is thrown as a SoapException rather than returned as
            // text.
            object[] results = this.Invoke("Update", new object[] {
                        UserId,
                        BusinessObject,
                        XMLParameters,
                        XMLIn});
            return ((string)(results[0]));
        }
    }
}
