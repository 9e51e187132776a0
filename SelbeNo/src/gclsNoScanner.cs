/*
 * Implements IScanner without hardware: the reading calls do nothing, Status reports true,
 * LastData is empty, and InitReader only creates a new global scan queue. A scan event fires only
 * when code calls TriggerEvent, which passes it to the handler assigned through EventHandler.
 */
using System;

namespace SelbeNo
{
    public class gclsNoScanner : IScanner
    {
        /// <summary>
        /// Static, so it is shared by all instances and reset to null by each new instance's
        /// constructor.
        /// </summary>
        private static EventHandler _MyEventHandler;
        public event System.EventHandler ScanEvent;

        public string LastData
        {
            get { return string.Empty; }
        }
        
        public EventHandler MyEventHandler
        {
            get { return gclsNoScanner._MyEventHandler; }
            set 
            { 
                // The previous handler is removed before the new one is added, so repeated
                // assignments keep only one subscription through this property.
                if (gclsNoScanner._MyEventHandler != null)
                    this.ScanEvent -= gclsNoScanner._MyEventHandler;
                gclsNoScanner._MyEventHandler = value;
                if (gclsNoScanner._MyEventHandler != null)
                    this.ScanEvent += gclsNoScanner._MyEventHandler;
            }
        }

        EventHandler IScanner.EventHandler
        {
            get
            {
                return this.MyEventHandler;
            }
            set
            {
                this.MyEventHandler = value;
            }
        }
       
        public gclsNoScanner()
        {
            gclsNoScanner._MyEventHandler = null;
        }
        public bool InitReader()
        {
            GlobalInfo.gblScans = new ScanQueue<string>();
            return true;
        }

        public void StartRead()
        {
        }

        public bool Status()
        {
            return true;
        }

        public void StopRead()
        {
        }

        public void TermReader()
        {
        }

        public void MyTriggerEvent(object sender, System.EventArgs e)
        {
            if (this.ScanEvent != null)
                this.ScanEvent(sender, e);
        }

        void IScanner.TriggerEvent(object sender, System.EventArgs e)
        {
            this.MyTriggerEvent(sender, e);
        }
    }
}
