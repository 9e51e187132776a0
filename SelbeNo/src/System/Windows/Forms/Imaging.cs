using System;
using System.IO;
using System.Drawing;

namespace System.Windows.Forms
{
    public class Imaging
    {
        public class PictureTakenEventArgs : EventArgs
        {
            public string Path;

            public Image Image;

            public PictureTakenEventArgs(string path, Image image)
            {
                Path = path;
                Image = image;
            }
        }

        public delegate void PictureTakenEventHandler(PictureTakenEventArgs e);

        public static event PictureTakenEventHandler PictureTaken;

        internal static void GetPhotoImage(string Folder)
        {
            // Rather than taking the photo on the Phone and passing it through Sockets, simply 
            // open a dialog presenting the users media library.
            // NOTE: what gets returned is the entire image (as is).
            OpenFileDialog OpenFD = new OpenFileDialog();

            OpenFD.Title = "Open Image";
            OpenFD.Filter = "Image files (*.jpg)|*.jpg";

            if (OpenFD.ShowDialog() == DialogResult.OK)
            {
                // The file is only opened when a listener exists; with none, the picked file is
                // ignored.
                if (PictureTaken != null)
                {
                    // Any failure, from an unreadable file or thrown by a listener, is swallowed,
                    // so the user sees no error.
                    try
                    {
                        // The image keeps the file open until it is disposed; listeners own it.
                        Image AnImage = Image.FromFile(OpenFD.FileName);
                        PictureTaken(new PictureTakenEventArgs(OpenFD.FileName, AnImage));
                    }
                    catch
                    {
                    }
                }
            }
            OpenFD.Dispose();
        }

        public static bool HasCamera()
        {
            return false;
        }
    }
}
