using System;
using System.Reflection;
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

        /// <summary>
        /// The form last activated, the one this form was shown over as a dialog, and whether
        /// this form hid itself while active.
        /// </summary>
        private static Form Active;
        private Form Opener;
        private bool Hidden;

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
            Active = this;
            Scanning.MyEventHandler = HandleScan;
            Scanning.StartRead();
            base.OnActivated(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (Active == this)
                Active = null;
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Windows activates the screen a dialog was shown over once the dialog closes, and a
        /// screen shown again after hiding itself; Mono raises no Activated then, so it is raised
        /// here.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Modal || gmdlUtility.Platform() == gmdlUtility.ePlatform.Win32NT)
                return;
            if (Visible)
            {
                Opener = Active != null && Active.Visible ? Active : null;
                if (Hidden)
                    OnActivated(e);
            }
            else
            {
                Hidden = Active == this;
                Raise(Opener);
            }
        }

        /// <summary>
        /// A plain form set up by Window.GlobalFormSetup takes part too: its activation is
        /// remembered and, shown as a dialog, it activates the form beneath once it closes, and
        /// again if Mono deactivates it after that.
        /// </summary>
        public static void Follow(Form frm)
        {
            if (frm is FormBase || gmdlUtility.Platform() == gmdlUtility.ePlatform.Win32NT)
                return;
            // Window.GlobalFormSetup runs from Load, after the dialog became visible.
            Form Opener = frm.Modal ? Active : null;
            frm.Activated += (s, e) => Active = frm;
            frm.VisibleChanged += (s, e) =>
            {
                if (frm.Visible)
                    Opener = frm.Modal ? Active : null;
                else
                    Raise(Opener);
            };
            frm.Deactivate += (s, e) =>
            {
                if (!frm.Visible)
                    Raise(Opener);
            };
        }

        /// <summary>
        /// Raises Activated on a form of any kind that is shown; OnActivated is protected.
        /// </summary>
        private static void Raise(Form frm)
        {
            if (frm != null && frm.Visible)
                typeof(Form).GetMethod("OnActivated", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(frm, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Mono may deactivate a closed dialog after the screen beneath was activated, which takes
        /// the scans from that screen: it is activated again.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            Scanning.MyEventHandler = null;
            Scanning.StopRead();
            base.OnDeactivate(e);
            if (!Visible)
                Raise(Opener);
        }
    }
}
