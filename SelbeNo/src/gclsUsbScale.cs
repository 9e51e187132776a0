using System.Windows.Forms;

namespace SelbeNo
{
    /// <summary>
    /// The USB (HID) scales of the device, used through GlobalInfo.UsbScaleManager by the set-scale
    /// list and the weight button. This platform gives the program no HID scale, so none is
    /// listed and nothing is read.
    /// </summary>
    internal class gclsUsbScale
    {
        private readonly GlobalInfo.hidDevice[] Devices = new GlobalInfo.hidDevice[0];

        public GlobalInfo.hidDevice[] DeviceList
        {
            get { return Devices; }
        }

        /// <summary>
        /// The unit of the last reading; with no reading, Metric.
        /// </summary>
        public GlobalInfo.scaleWeightType WeightType
        {
            get { return GlobalInfo.scaleWeightType.Metric; }
        }

        /// <summary>
        /// The raw data of the last reading; with no reading, empty.
        /// </summary>
        public string DebugData
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Writes the weight read from the scale named Product into Target. Only a listed scale
        /// can be read, and none is listed here, so Target is left as it is.
        /// </summary>
        public void GetWeight(string Product, TextBox Target)
        {
        }
    }
}
