using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace SelbeNo.Tests
{
    public static class Ui
    {
        /// <summary>
        /// On the UI thread (e.g. inside a Look of Screens.Show): lets the program handle its
        /// messages until Done holds; fails after Seconds (as long as Screens.Show waits).
        /// </summary>
        public static void Until(Func<bool> Done, string What, int Seconds = 150)
        {
            DateTime Until = DateTime.Now.AddSeconds(Seconds);
            while (!Done())
            {
                Assert.True(DateTime.Now < Until, "Waited in vain for " + What);
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>
        /// A left click at At (client coordinates of Target), as the control gets it from Windows
        /// Forms: its OnMouseDown and OnMouseUp.
        /// </summary>
        public static void Click(Control Target, Point At)
        {
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, At.X, At.Y, 0);
            foreach (string On in new[] { "OnMouseDown", "OnMouseUp" })
                typeof(Control).GetMethod(On, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Target, new object[] { e });
        }
    }
}
