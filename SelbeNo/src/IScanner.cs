using System;

namespace SelbeNo
{
    /// <summary>
    /// A scanner driver, used through Scanning. EventHandler is called for each scan once the
    /// scan is in GlobalInfo.gblScans.
    /// </summary>
    public interface IScanner
    {
        string LastData { get; }
        EventHandler EventHandler { get; set; }
        bool InitReader();
        void StartRead();
        bool Status();
        void StopRead();
        void TermReader();
        void TriggerEvent(object sender, EventArgs e);
    }
}
