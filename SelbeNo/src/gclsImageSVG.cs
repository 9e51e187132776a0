using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using Svg;

namespace SelbeNo
{
    /// <summary>
    /// SVG images, read and drawn by the Svg package.
    /// </summary>
    class gclsImageSVG : Iimage
    {
        // The image's own size in pixels is taken at this resolution.
        private readonly float dpiY;

        public gclsImageSVG(float dpiY)
        {
            this.dpiY = dpiY;
        }

        public Ivector CreateVector(XmlNode xmlNode)
        {
            return new Vector(SvgDocument.FromSvg<SvgDocument>(xmlNode.OuterXml));
        }

        /// <summary>
        /// The image keeps its aspect ratio. Stretched, it fills the clip bounds less the margin;
        /// otherwise it is drawn at its own size, made smaller only to fit.
        /// </summary>
        public void Draw(Graphics graphics, Ivector ivector, bool stretchImage, ContentAlignment contentAlignment, float margin = 3f)
        {
            SvgDocument document = ((Vector)ivector).Document;
            SizeF size = document.GetDimensions();
            RectangleF bounds = graphics.ClipBounds;
            bounds.Inflate(-margin, -margin);
            if (bounds.Width <= 0 || bounds.Height <= 0 || size.Width <= 0 || size.Height <= 0)
                return;

            float scale = Math.Min(bounds.Width / size.Width, bounds.Height / size.Height);
            if (!stretchImage)
                scale = Math.Min(scale, dpiY / 96f);
            float width = size.Width * scale;
            float height = size.Height * scale;

            float x = bounds.Left;
            if (contentAlignment == ContentAlignment.TopCenter || contentAlignment == ContentAlignment.MiddleCenter || contentAlignment == ContentAlignment.BottomCenter)
                x += (bounds.Width - width) / 2;
            else if (contentAlignment == ContentAlignment.TopRight || contentAlignment == ContentAlignment.MiddleRight || contentAlignment == ContentAlignment.BottomRight)
                x += bounds.Width - width;
            float y = bounds.Top;
            if (contentAlignment == ContentAlignment.MiddleLeft || contentAlignment == ContentAlignment.MiddleCenter || contentAlignment == ContentAlignment.MiddleRight)
                y += (bounds.Height - height) / 2;
            else if (contentAlignment == ContentAlignment.BottomLeft || contentAlignment == ContentAlignment.BottomCenter || contentAlignment == ContentAlignment.BottomRight)
                y += bounds.Height - height;

            // The caller's transform is put back afterwards.
            GraphicsState state = graphics.Save();
            try
            {
                graphics.TranslateTransform(x, y);
                graphics.ScaleTransform(scale, scale);
                document.Draw(graphics);
            }
            finally
            {
                graphics.Restore(state);
            }
        }

        public void Dispose()
        {
        }

        private class Vector : Ivector
        {
            public readonly SvgDocument Document;

            public Vector(SvgDocument document)
            {
                Document = document;
            }

            public void Dispose()
            {
            }
        }
    }
}
