namespace SelbeNo.Utility {
    
    
    /// <summary>
    /// Handler of the LogoffCompleted event.
    /// </summary>
    public delegate void LogoffCompletedEventHandler(object sender, LogoffCompletedEventArgs e);
    
    /// <summary>
    /// Outcome of the proxy's asynchronous Logoff (LogoffAsync). Reading Result rethrows the call's
    /// error, if any.
    /// </summary>
    public class LogoffCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal LogoffCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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
