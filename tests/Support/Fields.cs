using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SelbeNo.Tests
{
    public static class Fields
    {
        /// <summary>
        /// Types into a screen's fields as the operator does, one after the other (so the screen's
        /// ControlChain validates each field as the next one gets the focus), by control name:
        /// the chain names them "tb" and the field's name (tbWhse, tbStock, tbQty, tbBin...).
        /// Given as Name, Text pairs.
        /// </summary>
        public static void Fill(Form Screen, params string[] NamesAndTexts)
        {
            for (int i = 0; i < NamesAndTexts.Length; i += 2)
            {
                Control Field = Find<Control>(Screen, NamesAndTexts[i]);
                Field.Focus();
                Application.DoEvents();
                Field.Text = NamesAndTexts[i + 1];
            }
        }

        public static T Find<T>(Form Screen, string Name) where T : Control
        {
            T Found = Screens.All<T>(Screen).FirstOrDefault(c => c.Name == Name);
            Assert.True(Found != null, "No " + Name + " on " + Screen.Name + ": " + string.Join(", ", Screens.All<TextBox>(Screen).Select(c => c.Name)));
            return Found;
        }

        /// <summary>
        /// Presses the screen's Post button (ControlChain's btnPost).
        /// </summary>
        public static void Post(Form Screen)
        {
            Find<Button>(Screen, "btnPost").PerformClick();
        }

        /// <summary>
        /// Presses the screen's Close button (ControlChain's btnClose).
        /// </summary>
        public static void Close(Form Screen)
        {
            Find<Button>(Screen, "btnClose").PerformClick();
        }
    }
}
