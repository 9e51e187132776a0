/*
 * Gives the program a backdrop form with nothing to post. The constructor wires Load and Resize
 * before calling Start, Load passes the form to Window.GlobalFormSetup, and every resize moves it
 * back to the top-left corner and widens or heightens it to at least the primary screen's working
 * area.
 */
using System;

namespace SelbeNo
{
    internal class clsFrmBackground : DirectForm
    {

        private void frmBackground_Load(object sender, EventArgs e)
        {
            Window.GlobalFormSetup(this);
        }

        public override bool PerformPost()
        {
            return false;
        }

        private void frmBackground_Resize(object sender, EventArgs e)

        {
            if (Top  !=  0)
            {
                Top = 0;
            }

            if (Left  !=  0)
            {
                Left = 0;
            }

            // This only grows the form, so a form already larger than the working area keeps its
            // size.
            if (Height < System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height)
            {
                Height = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
            }

            if (Width < System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width)
            {
                Width = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
            }

        }

        public clsFrmBackground() : base(gclsInfo.eProgram.eUnknown)
        {
            Resize += frmBackground_Resize;
            Load += frmBackground_Load;
            Start("Background", GlobalInfo.gblSystemName);
        }
    }
}
