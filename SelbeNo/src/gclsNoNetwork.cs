/*
 * Implements INetwork with fixed answers: initialization always succeeds, the icon is always
 * "xsignal5" or the sixth signal image, strength is always 99, the signal text and error message
 * are always empty, and Terminate does nothing.
 */
using System;
using System.Drawing;

namespace SelbeNo
{
    public class gclsNoNetwork : INetwork
    {
        private string sError;

        public string ErrorMessage
        {
            get { return string.Empty; }
            set { sError = value; }
        }

        public event EventHandler Changed;

        public bool Initialize()
        {
            return true;
        }

        public string SetSignalName()
        {
            return "xsignal5";
        }

        public Image SetSignal()
        {
            return GlobalInfo.SignalImages.Images[5];
        }

        public string Signal()
        {
            return string.Empty;
        }

        public int Strength()
        {
            return 99;
        }

        public void Terminate()
        {
        }

        private void Dummy()
        {
            Changed(null, null);
        }
    }
}
