namespace SelbeNo.Utility {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="utilitiesclassSoap", Namespace="http://www.syspro.com/ns/utilities/")]
    public class utilitiesclass : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback LogonOperationCompleted;
        
        private System.Threading.SendOrPostCallback LogoffOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetLogonProfileOperationCompleted;
        
        private System.Threading.SendOrPostCallback RunOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public utilitiesclass() {
            this.Url = "http://localhost/sysprowebservices/utilities.asmx";
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        public event LogonCompletedEventHandler LogonCompleted;
        
        public event LogoffCompletedEventHandler LogoffCompleted;
        
        public event GetLogonProfileCompletedEventHandler GetLogonProfileCompleted;
        
        public event RunCompletedEventHandler RunCompleted;

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.syspro.com/ns/utilities/Logon", RequestNamespace="http://www.syspro.com/ns/utilities/", ResponseNamespace="http://www.syspro.com/ns/utilities/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Logon(string Operator, string OperatorPassword, string CompanyId, string CompanyPassword, Language LanguageCode, LogDetail LogLevel, Instance EncoreInstance, string XmlIn) {
            object[] results = this.Invoke("Logon", new object[] {
                        Operator,
                        OperatorPassword,
                        CompanyId,
                        CompanyPassword,
                        LanguageCode,
                        LogLevel,
                        EncoreInstance,
                        XmlIn});
            return ((string)(results[0]));
        }
        
        public void LogonAsync(string Operator, string OperatorPassword, string CompanyId, string CompanyPassword, Language LanguageCode, LogDetail LogLevel, Instance EncoreInstance, string XmlIn) {
            this.LogonAsync(Operator, OperatorPassword, CompanyId, CompanyPassword, LanguageCode, LogLevel, EncoreInstance, XmlIn, null);
        }
        
        public void LogonAsync(string Operator, string OperatorPassword, string CompanyId, string CompanyPassword, Language LanguageCode, LogDetail LogLevel, Instance EncoreInstance, string XmlIn, object userState) {
            if ((this.LogonOperationCompleted == null)) {
                this.LogonOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLogonOperationCompleted);
            }
            this.InvokeAsync("Logon", new object[] {
                        Operator,
                        OperatorPassword,
                        CompanyId,
                        CompanyPassword,
                        LanguageCode,
                        LogLevel,
                        EncoreInstance,
                        XmlIn}, this.LogonOperationCompleted, userState);
        }
        
        private void OnLogonOperationCompleted(object arg) {
            if ((this.LogonCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LogonCompleted(this, new LogonCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.syspro.com/ns/utilities/Logoff", RequestNamespace="http://www.syspro.com/ns/utilities/", ResponseNamespace="http://www.syspro.com/ns/utilities/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Logoff(string UserId) {
            object[] results = this.Invoke("Logoff", new object[] {
                        UserId});
            return ((string)(results[0]));
        }
        
        public void LogoffAsync(string UserId) {
            this.LogoffAsync(UserId, null);
        }
        
        public void LogoffAsync(string UserId, object userState) {
            if ((this.LogoffOperationCompleted == null)) {
                this.LogoffOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLogoffOperationCompleted);
            }
            this.InvokeAsync("Logoff", new object[] {
                        UserId}, this.LogoffOperationCompleted, userState);
        }
        
        private void OnLogoffOperationCompleted(object arg) {
            if ((this.LogoffCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LogoffCompleted(this, new LogoffCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.syspro.com/ns/utilities/GetLogonProfile", RequestNamespace="http://www.syspro.com/ns/utilities/", ResponseNamespace="http://www.syspro.com/ns/utilities/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetLogonProfile(string UserId) {
            object[] results = this.Invoke("GetLogonProfile", new object[] {
                        UserId});
            return ((string)(results[0]));
        }
        
        public void GetLogonProfileAsync(string UserId) {
            this.GetLogonProfileAsync(UserId, null);
        }
        
        public void GetLogonProfileAsync(string UserId, object userState) {
            if ((this.GetLogonProfileOperationCompleted == null)) {
                this.GetLogonProfileOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetLogonProfileOperationCompleted);
            }
            this.InvokeAsync("GetLogonProfile", new object[] {
                        UserId}, this.GetLogonProfileOperationCompleted, userState);
        }
        
        private void OnGetLogonProfileOperationCompleted(object arg) {
            if ((this.GetLogonProfileCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetLogonProfileCompleted(this, new GetLogonProfileCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.syspro.com/ns/utilities/Run", RequestNamespace="http://www.syspro.com/ns/utilities/", ResponseNamespace="http://www.syspro.com/ns/utilities/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Run(string UserId, string BusinessObject, string Parameter) {
            object[] results = this.Invoke("Run", new object[] {
                        UserId,
                        BusinessObject,
                        Parameter});
            return ((string)(results[0]));
        }
        
        public void RunAsync(string UserId, string BusinessObject, string Parameter) {
            this.RunAsync(UserId, BusinessObject, Parameter, null);
        }
        
        public void RunAsync(string UserId, string BusinessObject, string Parameter, object userState) {
            if ((this.RunOperationCompleted == null)) {
                this.RunOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRunOperationCompleted);
            }
            this.InvokeAsync("Run", new object[] {
                        UserId,
                        BusinessObject,
                        Parameter}, this.RunOperationCompleted, userState);
        }
        
        private void OnRunOperationCompleted(object arg) {
            if ((this.RunCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RunCompleted(this, new RunCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
