namespace SelbeNo.Utility {
    
    
    /// <summary>
    /// Handler of the LogonCompleted event.
    /// </summary>
    public delegate void LogonCompletedEventHandler(object sender, LogonCompletedEventArgs e);
    
    /// <summary>
    /// Outcome of the proxy's asynchronous Logon (LogonAsync); Result is the session's user ID.
    /// Reading Result rethrows the call's error, if any.
    /// </summary>
    public class LogonCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal LogonCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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
