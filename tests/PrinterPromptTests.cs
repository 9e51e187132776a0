/*
 * Checks that Set Printer on the main screen's System menu prompts with the current printer code
 * and keeps the new one. The printer-selection setting and the printer are saved before the test
 * changes them and put back in finally, since every class in the collection shares one GlobalInfo.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SelbeNo.Tests
{
    [Collection("Program")]
    public class PrinterPromptTests
    {
        private readonly ProgramFixture P;

        public PrinterPromptTests(ProgramFixture P)
        {
            this.P = P;
        }

        /// <summary>
        /// With printer selection on (a setting of the server's parameters), the System menu's
        /// Set Printer asks for the code in InputForm, starting from the current one, and keeps
        /// the code accepted.
        /// </summary>
        [Fact]
        public void SetPrinterAsksForTheCodeAndKeepsIt()
        {
            // Both values are read on the UI thread before the test changes them.
            string Selection = P.OnUi(() => GlobalInfo.Info.FindInfoString("PrinterSelection")), Printer = P.OnUi(() => GlobalInfo.Info.Printer);
            try
            {
                P.OnUi(delegate
                {
                    GlobalInfo.Info.setPrinterSelection("Yes");
                    // The printer is set for eUniversal, and the prompt shows that value while
                    // Receiving is the chosen program.
                    GlobalInfo.Info.SetPrinter("P1", gclsInfo.eProgram.eUniversal);
                    P.ChooseProgram(gclsInfo.eProgram.eReceiving);
                    // CurrentForm names gfrmProgram before ShowModule opens the program's main
                    // screen.
                    gmdlMain.CurrentForm = "gfrmProgram";
                });
                P.Show<gfrmMain>(() => gmdlMain.ShowModule(gclsInfo.eProgram.eReceiving), Main =>
                    P.Show<InputForm>(() => Screens.MenuItem(Main, "System", "Set Printer").PerformClick(), Prompt =>
                    {
                        // The prompt's text box and accept button are found by their names.
                        TextBox Code = Screens.All<TextBox>(Prompt).Single(t => t.Name == "tbInput");
                        Assert.Equal("P1", Code.Text);
                        Code.Text = "P2";
                        Screens.All<Button>(Prompt).Single(b => b.Name == "btnAccept").PerformClick();
                    }));
                // The accepted code is read back from Info after the dialogs have closed.
                Assert.Equal("P2", P.OnUi(() => GlobalInfo.Info.Printer));
            }
            finally
            {
                P.OnUi(delegate
                {
                    GlobalInfo.Info.setPrinterSelection(Selection);
                    GlobalInfo.Info.SetPrinter(Printer, gclsInfo.eProgram.eUniversal);
                });
            }
        }
    }
}
