/*
 * Draws vector images for controls, parsing each XML source once and caching the vector under its
 * resource name until Clear disposes them all. Each Paint call builds a fresh renderer chosen by
 * the name's extension. It loads a missing entry and draws the cached vector only when the sender
 * is a Control, then disposes the renderer.
 */
using System.Collections.Generic;

using System.Xml;
using System.Drawing;
using System.Windows.Forms;

namespace SelbeNo
{
    internal static class ImageFactory
    {
        /// <summary>
        /// Keys use the default case-sensitive string comparison, so two spellings of one name are
        /// parsed and cached separately.
        /// </summary>
        private static Dictionary<string, Ivector> imageLibrary = new Dictionary<string, Ivector>();

        public static void Clear()
        {
            // Cached vectors are disposed here, so none may be drawn after Clear.
            foreach (Ivector vi in imageLibrary.Values)
            {
                vi.Dispose();
            }
            imageLibrary.Clear();
        }

        public static void Paint(object sender, VectorPaintEventArgs e)
        {
            Iimage cImage = null;
            try
            {
                // Names ending in ".xml" in any case use the Android renderer; any other, e.g.
                // "logo.svg", uses the SVG renderer built with the surface's vertical DPI.
                if (e.ResourceName.EndsWith(".xml", System.StringComparison.OrdinalIgnoreCase))
                {
                    cImage = new gclsImageAndroid();
                }
                else
                {
                    cImage = new gclsImageSVG(e.Graphics.DpiY);
                }

                // determine image to use
                if (sender != null && sender is Control)
                {
                    // A name beginning with the current namespace is read as an embedded manifest
                    // resource; any other is loaded as a file path.
                    if (!imageLibrary.ContainsKey(e.ResourceName))
                    {
                        // load image if not already loaded
                        if (e.ResourceName.StartsWith(Window.GetCurrentNamespace()))
                        {
                            // named resource in exe or dll
                            using (System.IO.Stream stream = GlobalInfo.myAssembly.GetManifestResourceStream(e.ResourceName))
                            {
                                XmlDocument doc = new XmlDocument();
                                doc.XmlResolver = null;
                                doc.Load(stream);
                                imageLibrary.Add(e.ResourceName, cImage.CreateVector(doc.LastChild));
                            }
                        }
                        else
                        {
                            // filename loaded at runtime
                            XmlDocument doc = new XmlDocument();
                            doc.XmlResolver = null;
                            doc.Load(e.ResourceName);
                            Ivector vi = cImage.CreateVector(doc.LastChild);
                            // A null vector from a file is not cached, so that file is parsed
                            // again on the next paint.
                            if (vi != null) imageLibrary.Add(e.ResourceName, vi);
                        }
                    }
                    if (imageLibrary.ContainsKey(e.ResourceName) && imageLibrary[e.ResourceName] != null)
                        cImage.Draw(e.Graphics, imageLibrary[e.ResourceName], e.StretchImage, e.ContentAlignment, 3f);
                }
            }
            finally
            {
                // The renderer lives for one call and is disposed even if loading throws; only the
                // vector outlives it.
                if (cImage != null) cImage.Dispose();
            }
        }
    }
}
