namespace SelbeNo.Transactions {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="transactionclassSoap", Namespace="http://www.syspro.com/ns/transaction/")]
    public class transactionclass : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback BuildOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public transactionclass() {
            this.Url = "http://localhost/sysprowebservices/transaction.asmx";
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

        public event BuildCompletedEventHandler BuildCompleted;
        
        public event PostCompletedEventHandler PostCompleted;

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.syspro.com/ns/transaction/Build", RequestNamespace="http://www.syspro.com/ns/transaction/", ResponseNamespace="http://www.syspro.com/ns/transaction/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Build(string UserId, string BusinessObject, string XMLIn) {
            object[] results = this.Invoke("Build", new object[] {
                        UserId,
                        BusinessObject,
                        XMLIn});
            return ((string)(results[0]));
        }
        
        public void BuildAsync(string UserId, string BusinessObject, string XMLIn) {
            this.BuildAsync(UserId, BusinessObject, XMLIn, null);
        }
        
        public void BuildAsync(string UserId, string BusinessObject, string XMLIn, object userState) {
            if ((this.BuildOperationCompleted == null)) {
                this.BuildOperationCompleted = new System.Threading.SendOrPostCallback(this.OnBuildOperationCompleted);
            }
            this.InvokeAsync("Build", new object[] {
                        UserId,
                        BusinessObject,
                        XMLIn}, this.BuildOperationCompleted, userState);
        }
        
        private void OnBuildOperationCompleted(object arg) {
            if ((this.BuildCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.BuildCompleted(this, new BuildCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.syspro.com/ns/transaction/Post", RequestNamespace="http://www.syspro.com/ns/transaction/", ResponseNamespace="http://www.syspro.com/ns/transaction/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Post(string UserId, string BusinessObject, string XMLParameters, string XMLIn) {
            object[] results = this.Invoke("Post", new object[] {
                        UserId,
                        BusinessObject,
                        XMLParameters,
                        XMLIn});
            return ((string)(results[0]));
        }
        
        public void PostAsync(string UserId, string BusinessObject, string XMLParameters, string XMLIn) {
            this.PostAsync(UserId, BusinessObject, XMLParameters, XMLIn, null);
        }
        
        public void PostAsync(string UserId, string BusinessObject, string XMLParameters, string XMLIn, object userState) {
            if ((this.PostOperationCompleted == null)) {
                this.PostOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostOperationCompleted);
            }
            this.InvokeAsync("Post", new object[] {
                        UserId,
                        BusinessObject,
                        XMLParameters,
                        XMLIn}, this.PostOperationCompleted, userState);
        }
        
        private void OnPostOperationCompleted(object arg) {
            if ((this.PostCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostCompleted(this, new PostCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
