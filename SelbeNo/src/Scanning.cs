using System;

namespace SelbeNo
{
    /// <summary>
    /// The scanner of this platform, gclsNoScanner: scans are typed in (Scan Entry) and reach the
    /// active screen through GlobalInfo.gblScans and the handler the screen sets in
    /// MyEventHandler.
    /// </summary>
    public static class Scanning
    {
        private static IScanner Scanner = new gclsNoScanner();

        /// <summary>
        /// "Windows" names the keyboard driver; the Scanner Test is enabled only for it.
        /// </summary>
        public static string ScannerDesc
        {
            get { return "Windows"; }
        }

        /// <summary>
        /// The active screen's scan handler; null when no screen takes scans.
        /// </summary>
        public static EventHandler MyEventHandler
        {
            get { return Scanner.EventHandler; }
            set { Scanner.EventHandler = value; }
        }

        public static bool Status
        {
            get { return Scanner.Status(); }
        }

        public static bool InitReader()
        {
            return Scanner.InitReader();
        }

        public static void TermReader()
        {
            Scanner.TermReader();
        }

        public static void StartRead()
        {
            Scanner.StartRead();
        }

        public static void StopRead()
        {
            Scanner.StopRead();
        }

        /// <summary>
        /// The Scan Entry menu item: the typed scan is queued and handed to the active screen as
        /// a scan.
        /// </summary>
        public static void ScanEntry(object sender, EventArgs e)
        {
            EventHandler Handler = MyEventHandler;
            string sScan = My.MyProject.Forms.InputForm.GetInput("Enter Scan");
            if (sScan.Length > 0)
            {
                GlobalInfo.gblScans.AddToQueue(sScan.Trim());
                // The input box took the screen's place while it was open, and the screen may
                // be activated again only later: the scan goes to the screen that asked for it.
                MyEventHandler = Handler;
                Scanner.TriggerEvent(sender, e);
            }
        }
    }
}
