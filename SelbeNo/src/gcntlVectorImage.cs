using System;
using System.Windows.Forms;

namespace SelbeNo
{
    /// <summary>
    /// Control that draws one vector image, given by resource name or file path, stretched to its
    /// client area.
    /// </summary>
    internal class gcntlVectorImage : Control
    {
        string ResourceName;

        public gcntlVectorImage(string filename)
        {
            ResourceName = filename;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // allow base class to paint faster/first
            base.OnPaint(e);

            // To make sure your resource name is correct, set a breakpoint on the next line and check "GetManifestResourceNames"
            ImageFactory.Paint(this, new VectorPaintEventArgs(e, ResourceName, true));
        }

        protected override void OnClientSizeChanged(System.EventArgs e)
        {
            // refresh image each time control size changes
            base.OnClientSizeChanged(e);
            // A cached image is redrawn at the new size instead of the control being rebuilt.
            Invalidate();
        }
    }

    /// <summary>
    /// Paint arguments that also carry the image to draw and how to fit it; alignment defaults to
    /// MiddleCenter.
    /// </summary>
    internal class VectorPaintEventArgs : PaintEventArgs
    {
        public string ResourceName;
        public bool StretchImage = true;
        public System.Drawing.ContentAlignment ContentAlignment = System.Drawing.ContentAlignment.MiddleCenter;

        public VectorPaintEventArgs(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipRect, string resourceName, bool stretchImage) : base(graphics, clipRect)
        {
            ResourceName = resourceName;
            StretchImage = stretchImage;
        }
        /// <summary>
        /// Reuses the Graphics and clip rectangle of the incoming paint event.
        /// </summary>
        public VectorPaintEventArgs(PaintEventArgs e, string resourceName, bool stretchImage) : base(e.Graphics, e.ClipRectangle)
        {
            ResourceName = resourceName;
            StretchImage = stretchImage;
        }
    }
}
