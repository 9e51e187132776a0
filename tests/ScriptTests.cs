using System.Data;
using System.IO;
using System.Linq;
using SelbeNo.My;
using Xunit;

namespace SelbeNo.Tests
{
    /// <summary>
    /// The device's script file (gclsScript) as System Information shows it, with the file
    /// transfer service of the server.
    /// </summary>
    [Collection("Program")]
    public class ScriptTests
    {
        private readonly ProgramFixture P;

        public ScriptTests(ProgramFixture P)
        {
            this.P = P;
        }

        [Fact]
        public void SystemInformationListsTheScriptFilesOwnFunctionsAndTheTransferService()
        {
            string Scripts = gmdlMain.SystemDir + "Scripts.txt", Global = gmdlMain.SystemDir + "GlobalScripts.txt";
            File.WriteAllText(Global, "function Round(n) return math.floor(n + 0.5) end");
            // Round is the global file's, even when the script names it again; Limit is no function.
            File.WriteAllText(Scripts, "Limit = 5\nRound = Round\nfunction Receiving_OnVerify(f) return 'Success' end\nfunction Count(f) return Round(f.Qty) end\nlocal function Hidden() end");
            try
            {
                using (ErpServer Erp = new ErpServer())
                {
                    Erp.Connect(P, Wcf: true, BehindRegistrationCheck: true);
                    P.Show<gfrmProgram>(() => MyProject.Forms.gfrmProgram.ShowDialog(), Menu =>
                        P.Show<SystemInfo>(delegate
                        {
                            // The menu's Activated makes it the form System Information returns to.
                            Ui.Until(() => gmdlMain.ReturnForm == Menu, "the menu's activation");
                            Screens.MenuItem(Menu, "System", "System Information").PerformClick();
                        }, Info =>
                        {
                            DataRow[] Rows = ((DataView)Screens.All<gcntDataGrid>(Info).Single().DataSource).Table.Rows.Cast<DataRow>().ToArray();
                            Assert.Equal("Installed", Rows.Single(r => (string)r[0] == "Script File")[1]);
                            Assert.Equal(new[] { "Count", "Receiving_OnVerify" }, Rows.Where(r => ((string)r[0]).Trim() == "Script Functions").Select(r => (string)r[1]));
                            Assert.Equal("Active", Rows.Single(r => (string)r[0] == "Transfer Service")[1]);
                        }));
                }
            }
            finally
            {
                File.Delete(Scripts);
                File.Delete(Global);
            }
        }
    }
}
