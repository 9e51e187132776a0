using System;
using SelbeNo;

namespace System.Windows.Forms
{
    /// <summary>
    /// Base of the screens that take scans. It knows the program the screen works for, and while
    /// the screen is active the scanner's scans come to it: each one is queued in
    /// GlobalInfo.gblScans and handed to ProcessInput on the UI thread.
    /// </summary>
    public class FormBase : Form
    {
        /// <summary>
        /// Set while ProcessScans drains the queue, so a scan arriving meanwhile starts no second
        /// drain; the running one takes it.
        /// </summary>
        protected bool ProcessingScans;

        public FormBase(gclsInfo.eProgram Program)
        {
            EProgram = Program;
        }

        /// <summary>
        /// The program whose settings this screen reads.
        /// </summary>
        public gclsInfo.eProgram EProgram { get; }

        /// <summary>
        /// Names the form "frm" plus the given name and sets its caption.
        /// </summary>
        public void Start(string FormName, string FormText)
        {
            this.Name = "frm" + FormName;
            this.Text = FormText;
        }

        /// <summary>
        /// Handles one scan; screens that take scans override it.
        /// </summary>
        internal virtual void ProcessInput(string Scan)
        {
        }

        /// <summary>
        /// Hands every queued scan to ProcessInput, oldest first. The flag is cleared in finally
        /// even if a scan throws.
        /// </summary>
        internal virtual void ProcessScans()
        {
            ProcessingScans = true;
            try
            {
                while (GlobalInfo.gblScans.Count > 0)
                    ProcessInput(GlobalInfo.gblScans.Dequeue());
            }
            finally
            {
                ProcessingScans = false;
            }
        }

        /// <summary>
        /// The scanner's event. It may come from another thread, so the queue is drained on the UI
        /// thread through BeginInvoke.
        /// </summary>
        internal virtual void HandleScan(object sender, EventArgs e)
        {
            if (ProcessingScans)
                return;
            if (this.InvokeRequired)
                this.BeginInvoke(new MethodInvoker(ProcessScans));
            else
                ProcessScans();
        }

        /// <summary>
        /// The active screen takes the scans: the handler is set before reading starts.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            Scanning.MyEventHandler = HandleScan;
            Scanning.StartRead();
            base.OnActivated(e);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            Scanning.MyEventHandler = null;
            Scanning.StopRead();
            base.OnDeactivate(e);
        }
    }
}
