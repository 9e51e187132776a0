using System;
using System.Drawing;
using System.Xml;

namespace SelbeNo
{
    /// <summary>
    /// A vector image format (ImageFactory): it parses an image's XML once into an Ivector and
    /// draws that on a Graphics.
    /// </summary>
    interface Iimage : IDisposable
    {
        Ivector CreateVector(XmlNode xmlNode);

        /// <summary>
        /// Draws the image in the graphics' clip bounds, stretched to them or at its own size,
        /// placed by the alignment and kept margin pixels from the edges.
        /// </summary>
        void Draw(Graphics graphics, Ivector ivector, bool stretchImage, ContentAlignment contentAlignment, float margin = 3f);
    }
}
