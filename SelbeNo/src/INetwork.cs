using System;
using System.Drawing;

namespace SelbeNo
{
    /// <summary>
    /// A network driver, used through NetworkStatus: the signal strength and the name of the
    /// signal picture.
    /// </summary>
    public interface INetwork
    {
        string ErrorMessage { get; }
        event EventHandler Changed;
        bool Initialize();
        string SetSignalName();
        Image SetSignal();
        string Signal();
        int Strength();
        void Terminate();
    }
}
