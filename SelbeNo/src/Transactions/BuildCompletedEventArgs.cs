namespace SelbeNo.Transactions {
    
    
    /// <summary>
    /// Handler of the BuildCompleted event.
    /// </summary>
    public delegate void BuildCompletedEventHandler(object sender, BuildCompletedEventArgs e);
    
    /// <summary>
    /// Outcome of the proxy's asynchronous Build (BuildAsync). Reading Result rethrows the call's
    /// error, if any.
    /// </summary>
    public class BuildCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal BuildCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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
