/*
 * Client for the query web service. Each method packs its arguments in order into an object array,
 * and Invoke sends them as a wrapped, literal SOAP request under the action named in its
 * attribute, then blocks for the reply. The reply's single result is returned cast to string. The
 * address defaults to the local machine; set Url before the first call to reach another server.
 */
namespace SelbeNo.Query {
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    
    
    /// <summary>
    /// Proxy of the ERP's query web service (query.asmx): SOAP 1.1, document/literal, wrapped.
    /// </summary>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="queryclassSoap", Namespace="http://www.syspro.com/ns/query/")]
    public class queryclass : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public queryclass() {
            this.Url = "http://localhost/sysprowebservices/query.asmx";
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.syspro.com/ns/query/Query", RequestNamespace="http://www.syspro.com/ns/query/", ResponseNamespace="http://www.syspro.com/ns/query/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Query(string UserId, string BusinessObject, string XMLIn) {
            // The array order must match Query's parameter order, since Invoke maps the array onto
            // those parameters. A SOAP fault from the service surfaces as a SoapException.
            object[] results = this.Invoke("Query", new object[] {
                        UserId,
                        BusinessObject,
                        XMLIn});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.syspro.com/ns/query/Fetch", RequestNamespace="http://www.syspro.com/ns/query/", ResponseNamespace="http://www.syspro.com/ns/query/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Fetch(string UserId, string XMLIn) {
            object[] results = this.Invoke("Fetch", new object[] {
                        UserId,
                        XMLIn});
            return ((string)(results[0]));
        }
    }
}
