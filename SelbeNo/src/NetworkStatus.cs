/*
 * Shows network signal state through one shared PictureBox and one shared INetwork, both held in
 * static fields. Initialize creates the network object and must run before a PictureBox is
 * assigned to Image, because the setter calls SetSignal, which asks the network for the icon name.
 * Assigning a box places it in its parent's bottom-right corner, stores the icon name and hooks
 * Paint, where that name becomes an embedded vector image path. Terminate and the finalizer
 * release the network.
 */
using System;
using System.ServiceModel;
using System.Windows.Forms;
using System.Drawing;

namespace SelbeNo
{

    public class NetworkStatus
    {
        private static INetwork Network;

        private static PictureBox SignalImage = null;
        /// <summary>
        /// Icon name read by OnPaint; SetSignal replaces it with the network's answer.
        /// </summary>
        private static string signalImageName = "xsignal5";


        public static PictureBox Image
        {
            get { return NetworkStatus.SignalImage; }
            set
            {
                // The Paint handler is detached only when clearing to null; a non-null box must
                // already have a Parent, because Resize reads the parent's client rectangle.
                if (value == null && NetworkStatus.SignalImage != null)
                    NetworkStatus.SignalImage.Paint -= new PaintEventHandler(OnPaint);
                NetworkStatus.SignalImage = value;
                if (NetworkStatus.SignalImage != null)
                {
                    Resize();
                    SetSignal();
                    NetworkStatus.SignalImage.Paint += new PaintEventHandler(OnPaint);
                }
            }
        }

        private static void OnPaint(object sender, PaintEventArgs e)
        {
            if (NetworkStatus.SignalImage == null)
                return;

            gmdlUtility.WriteDebug("OnPaint ", ((Control)sender).Name);

            // For the name "xsignal5" the path becomes the current namespace followed by
            // ".Images.xsignal5.xml".
            string bitmapPath = Window.GetCurrentNamespace() + ".Images." + NetworkStatus.signalImageName + ".xml";

            ImageFactory.Paint(NetworkStatus.SignalImage, new VectorPaintEventArgs(e, bitmapPath, true));
        }

        public static void Resize()
        {
            if (NetworkStatus.SignalImage == null)
                return;

            // Anchors the box to the parent's bottom-right, inset by the global borders: a
            // 320-pixel-high client area, a 16-pixel box and a 4-pixel border give Top 300.
            NetworkStatus.SignalImage.Top = NetworkStatus.SignalImage.Parent.ClientRectangle.Height - NetworkStatus.SignalImage.Height - GlobalInfo.HeightBorder;
            NetworkStatus.SignalImage.Left = NetworkStatus.SignalImage.Parent.ClientRectangle.Width - NetworkStatus.SignalImage.Width - GlobalInfo.WidthBorder;
        }

        public static PictureBox CreateImage()
        {
            return new PictureBox
            {
                Name = "imgSignal",
                Size = System.Drawing.Scaling.Scaled(new Size(16, 16)),
                SizeMode = PictureBoxSizeMode.StretchImage,
                BackColor = GlobalInfo.gblBackColor
            };
        }


        public static void ClearImage()
        {
            NetworkStatus.SignalImage = null;
        }

        public static void SetSignal()
        {
            if (NetworkStatus.SignalImage == null)
                return;
            NetworkStatus.signalImageName = NetworkStatus.Network.SetSignalName();
        }

        public static string Signal()
        {
            return NetworkStatus.Network.Signal();
        }

        public static int Strength()
        {
            return NetworkStatus.Network.Strength();
        }

        public static void Initialize()
        {
            NetworkStatus.Network = new gclsNoNetwork();

            if (!NetworkStatus.Network.Initialize())
                Window.mBoxError("Unable to initialize network interface" + GlobalInfo.CrLf + Network.ErrorMessage, "Network");
        }

        public static void Terminate()
        {
            if (NetworkStatus.Network != null)
                NetworkStatus.Network.Terminate();
        }

        public event EventHandler Changed;

        protected virtual void OnChanged()
        {
            // The icon name is refreshed only when at least one handler is subscribed.
            if (Changed != null)
            {
                NetworkStatus.SetSignal();
                Changed(this, null);
            }
        }

        ~NetworkStatus()
        {
            NetworkStatus.Terminate();
        }
    }

}
