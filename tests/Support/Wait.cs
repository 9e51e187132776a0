using System;
using System.Windows.Forms;
using Xunit;

namespace SelbeNo.Tests
{
    public static class Wait
    {
        /// <summary>
        /// On the UI thread (e.g. inside a Look of Screens.Show): lets the program handle its
        /// messages until Done holds; fails after Seconds.
        /// </summary>
        public static void Until(Func<bool> Done, string What, int Seconds = 30)
        {
            DateTime Until = DateTime.Now.AddSeconds(Seconds);
            while (!Done())
            {
                Assert.True(DateTime.Now < Until, "Waited in vain for " + What);
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }
    }
}
