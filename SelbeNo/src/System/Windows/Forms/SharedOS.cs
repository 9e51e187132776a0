using System;

namespace System.Windows.Forms
{
    /// <summary>
    /// Helpers for the user interface thread and the web browser control.
    /// </summary>
    public static class SharedOS
    {
        /// <summary>
        /// Runs the action on the UI thread once Milliseconds have passed and the messages already
        /// waiting have been handled. It must be called on the UI thread.
        /// </summary>
        public static void RunUiDelayed(Action Action, int Milliseconds)
        {
            Timer Delay = new Timer();
            // A timer needs an interval of at least 1 ms.
            Delay.Interval = Math.Max(1, Milliseconds);
            Delay.Tick += delegate (object sender, EventArgs e)
            {
                Delay.Stop();
                Delay.Dispose();
                Action();
            };
            Delay.Start();
        }

        /// <summary>
        /// Stops any loading and empties the page, so the browser shows nothing of the last one.
        /// </summary>
        public static void Clear(this WebBrowser Browser)
        {
            Browser.Stop();
            Browser.DocumentText = string.Empty;
        }
    }
}
