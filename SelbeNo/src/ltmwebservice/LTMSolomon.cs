/*
 * A SOAP client proxy wraps five operations of one web service in synchronous methods. Each method
 * packs its arguments in declared order into an object array, calls Invoke with the operation
 * name, and casts the single returned element to string. The attribute on each method fixes the
 * SOAP action, the request and response namespaces, and the literal wrapped encoding, which must
 * match the service description. Results come back as raw XML text that the proxy does not parse.
 */
namespace SelbeNo.ltmwebservice {
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    
    
    /// <summary>
    /// Proxy of the LTM web service (LTMSolomon.asmx): SOAP 1.1, document/literal, wrapped, in the
    /// default web-service namespace. Each call but Hello returns the XML of a NewDataSet whose rows
    /// carry error_status ("0" for success) and return_message.
    /// </summary>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="LTMSolomonSoap", Namespace="http://tempuri.org/")]
    public class LTMSolomon : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public LTMSolomon() {
            // The default endpoint is on the local machine. Callers can set Url afterwards to
            // reach another server, and the SoapHttpClientProtocol base uses the current Url on
            // each Invoke.
            this.Url = "http://localhost/ltmservice/ltmsolomon.asmx";
        }
        
        /// <summary>
        /// Returns "true" when the service answers.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Hello", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Hello() {
            // An operation without parameters still passes an empty array, and results[0] is the
            // one return value of the wrapped response.
            object[] results = this.Invoke("Hello", new object[0]);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/AssignIC", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AssignIC(string LoadNum, int UnitNum, string ICNum, string ScannerUser, string DeviceName, bool OilTest, string Assign_IC, string CoilType) {
            // Invoke maps this array to the method's parameters by position, so the entries must
            // follow the signature order exactly. OilTest is sent as a boolean element.
            object[] results = this.Invoke("AssignIC", new object[] {
                        LoadNum,
                        UnitNum,
                        ICNum,
                        ScannerUser,
                        DeviceName,
                        OilTest,
                        Assign_IC,
                        CoilType});
            // The cast expects a string result. A SOAP fault from the service surfaces as an
            // exception from Invoke before this line runs.
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/UnAssignIC", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UnAssignIC(string ICNum, string Unassign_IC, string ScannerUser, string DeviceName) {
            object[] results = this.Invoke("UnAssignIC", new object[] {
                        ICNum,
                        Unassign_IC,
                        ScannerUser,
                        DeviceName});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ReviewLoad", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ReviewLoad(string LoadNum) {
            // LoadNum is the only argument; the reply carries the status and message rows for that
            // load.
            object[] results = this.Invoke("ReviewLoad", new object[] {
                        LoadNum});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Looks a unit up by its IC number, or by its serial number when the IC number is empty.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ReviewUnit", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ReviewUnit(string ICNum, string SerialNum) {
            object[] results = this.Invoke("ReviewUnit", new object[] {
                        ICNum,
                        SerialNum});
            return ((string)(results[0]));
        }
    }
}
