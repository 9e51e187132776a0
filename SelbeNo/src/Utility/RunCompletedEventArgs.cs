namespace SelbeNo.Utility {
    
    
    /// <summary>
    /// Handler of the RunCompleted event.
    /// </summary>
    public delegate void RunCompletedEventHandler(object sender, RunCompletedEventArgs e);
    
    /// <summary>
    /// Outcome of the proxy's asynchronous Run (RunAsync). Reading Result rethrows the call's
    /// error, if any.
    /// </summary>
    public class RunCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal RunCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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
