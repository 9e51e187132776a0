namespace SelbeNo.Utility {
    
    
    /// <summary>
    /// Handler of the GetLogonProfileCompleted event.
    /// </summary>
    public delegate void GetLogonProfileCompletedEventHandler(object sender, GetLogonProfileCompletedEventArgs e);
    
    /// <summary>
    /// Outcome of the proxy's asynchronous GetLogonProfile (GetLogonProfileAsync). Reading Result
    /// rethrows the call's error, if any.
    /// </summary>
    public class GetLogonProfileCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetLogonProfileCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
}
