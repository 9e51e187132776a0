namespace SelbeNo.Transactions {
    
    
    /// <summary>
    /// Handler of the PostCompleted event.
    /// </summary>
    public delegate void PostCompletedEventHandler(object sender, PostCompletedEventArgs e);
    
    /// <summary>
    /// Outcome of the proxy's asynchronous Post (PostAsync). Reading Result rethrows the call's
    /// error, if any.
    /// </summary>
    public class PostCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal PostCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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
