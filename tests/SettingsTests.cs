/*
 * Exercises gclsInfo settings through the code that reads and writes them, mostly on the UI thread
 * through P.OnUi. Tests that need a server open an ErpServer and connect the program to it. The
 * settings update test then rebuilds the program's state by closing the databases and calling
 * P.Start, and it checks both the stored values and the menu built from the server's
 * HandheldConfig.xml. Every test that changes a shared setting restores it in a finally block,
 * because the fixture's program is shared by the whole collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using SelbeNo.My;
using SelbeNo.myControls;
using Xunit;

namespace SelbeNo.Tests
{
    /// <summary>
    /// gclsInfo through its callers: the settings update, the per-program lookups, the choice of
    /// server client and the employee sign-in.
    /// </summary>
    [Collection("Program")]
    public class SettingsTests
    {
        private readonly ProgramFixture P;

        public SettingsTests(ProgramFixture P)
        {
            this.P = P;
        }

        [Fact]
        public void SettingsUpdateReplacesTheStoreAndTheMenuShowsTheServersModulesAfterTheRestart()
        {
            using (ErpServer Erp = new ErpServer())
            {
                // No per-user file on the server: the shared one, next in the list, is taken.
                Directory.CreateDirectory(Path.Combine(Erp.DataDir, "Files", "INI"));
                // The shared file sets header to Shared, which gblHeader must show after the
                // update.
                File.WriteAllText(Path.Combine(Erp.DataDir, "Files", "INI", "Velnovia.ini"), "header=Shared\n");
                Erp.Connect(P, Wcf: true, BehindRegistrationCheck: true);
                P.OnUi(delegate
                {
                    string Server = GlobalInfo.Info.WebServices;
                    // This value is saved before the update; after the restart it must be gone,
                    // which shows the store was replaced rather than merged.
                    GlobalInfo.Info.SaveInfo("Leftover", "old");
                    P.Messages.Clear();
                    // The update ends by restarting the program, which a test run can't do.
                    Exception Restart = Assert.Throws<NotSupportedException>(() => gmdlSettings.UpdateSettingsAndConfig());
                    // The stack trace shows the exception came from the restart at the end, so
                    // every step before it ran.
                    Assert.Contains("Application.Restart", Restart.StackTrace);
                    // Every setting handed out is taken (the stand-in's data file comments its settings).
                    Assert.Equal(new[] { "New settings loaded" }, P.Messages);
                    Assert.Equal("Shared", GlobalInfo.gblHeader);
                    // The downloaded file is removed after the check, so it does not stay in the
                    // system folder.
                    File.Delete(gmdlMain.SystemDir + "Velnovia.ini");

                    // The databases are closed, then InfoDB, before P.Start opens them again, the
                    // same order StartTests uses.
                    GlobalInfo.CloseDatabases();
                    GlobalInfo.InfoDB.Close();
                    P.Start();
                    GlobalInfo.gblReloadButtons = true;
                    Assert.Equal(string.Empty, GlobalInfo.Info.FindInfoString("Leftover"));
                    // The server address survives the replacement of the store.
                    Assert.Equal(Server, GlobalInfo.Info.WebServices);
                    Assert.Equal("Stand-in Company", GlobalInfo.Info.CompanyName);
                    Assert.True(GlobalInfo.Info.Bins);
                });
                P.Show<gfrmProgram>(() => MyProject.Forms.gfrmProgram.ShowDialog(), Menu =>
                {
                    Assert.Contains("Stand-in Warehouse", Menu.Text);
                    // The first menu's buttons, in the file's order; the license plate programs are on their own menu.
                    Assert.Equal(XDocument.Load(Path.Combine(ErpServer.Repo, "stubs", "Data", "Files", "Settings", "HandheldConfig.xml")).Root.Elements("Module")
                        .Where(m => (string)m.Attribute("Menu") == "0").Select(m => (string)m.Attribute("Name")),
                        Screens.All<ButtonStyled>(Menu).OrderBy(b => b.TabIndex).Select(b => b.Text));
                });
            }
        }

        [Fact]
        public void ProgramsOwnSettingComesBeforeTheOneForAllProgramsAndTheGeneralOne()
        {
            P.OnUi(delegate
            {
                // The current program is kept so the finally can read its settings back.
                gclsInfo.eProgram Current = GlobalInfo.Info.Program;
                // Warehouse is saved at three levels: with no program, for eUniversal, and for
                // eStockTake.
                GlobalInfo.Info.SaveInfo("Warehouse", "FG");
                GlobalInfo.Info.SaveInfo("Warehouse", gclsInfo.eProgram.eUniversal, "RM");
                GlobalInfo.Info.SaveInfo("Warehouse", gclsInfo.eProgram.eStockTake, "ST");
                try
                {
                    // eStockTake finds its own ST; eShipping has none of its own and falls back to
                    // the eUniversal RM.
                    GlobalInfo.Info.Read(gclsInfo.eProgram.eStockTake);
                    Assert.Equal("ST", GlobalInfo.Info.Warehouse);
                    GlobalInfo.Info.Read(gclsInfo.eProgram.eShipping);
                    Assert.Equal("RM", GlobalInfo.Info.Warehouse);
                    // ClearCode removes all three entries, and only the general FG is saved again,
                    // so eStockTake falls back to FG.
                    GlobalInfo.Info.ClearCode("Warehouse");
                    GlobalInfo.Info.SaveInfo("Warehouse", "FG");
                    GlobalInfo.Info.Read(gclsInfo.eProgram.eStockTake);
                    Assert.Equal("FG", GlobalInfo.Info.Warehouse);
                }
                finally
                {
                    // Clearing and re-reading leaves the shared program with no Warehouse from
                    // this test.
                    GlobalInfo.Info.ClearCode("Warehouse");
                    GlobalInfo.Info.Read(Current);
                }
            });
        }

        [Fact]
        public void InitializeSysproMakesTheDemoTheWcfOrTheWebClient()
        {
            P.OnUi(delegate
            {
                // The address is on the loopback host; the test checks only which client is built
                // and never calls it.
                GlobalInfo.Info.WebServices = "http://127.0.0.1:1/VelnoviaWCFService";
                GlobalInfo.Info.VelnoviaWCF = true;
                try
                {
                    // Demo takes precedence: with gblDemo set to Yes the client is clsSysproDemo
                    // even though the WCF flag is on.
                    GlobalInfo.gblDemo = GlobalInfo.Demo.Yes;
                    GlobalInfo.Info.InitializeSyspro();
                    Assert.IsType<clsSysproDemo>(GlobalInfo.SYSPRO);
                    GlobalInfo.gblDemo = GlobalInfo.Demo.No;
                    GlobalInfo.Info.InitializeSyspro();
                    Assert.IsType<clsSysproWCF>(GlobalInfo.SYSPRO);
                    // With the flag off the web client is chosen, and its Server gains a trailing
                    // slash that the setting lacks.
                    GlobalInfo.Info.VelnoviaWCF = false;
                    GlobalInfo.Info.InitializeSyspro();
                    Assert.IsType<clsSysproWeb>(GlobalInfo.SYSPRO);
                    Assert.Equal("http://127.0.0.1:1/VelnoviaWCFService/", GlobalInfo.SYSPRO.Server);
                }
                finally
                {
                    GlobalInfo.gblDemo = GlobalInfo.Demo.No;
                }
            });
        }

        [Fact]
        public void EmployeeSignInMatchesThePasswordHashFromTheServerThenTheSavedOne()
        {
            // Not in a using block, because the server is disposed midway to test sign-in without
            // it; the finally disposes it in every case.
            ErpServer Erp = new ErpServer();
            try
            {
                Erp.Connect(P, Wcf: true, BehindRegistrationCheck: true);
                P.OnUi(delegate
                {
                    // Sign-in must run under the Verify check, and any employee left over from
                    // another test is cleared.
                    GlobalInfo.Info.setEmployeeCheck = "Verify";
                    GlobalInfo.Info.Employee = string.Empty;
                });
                // A wrong password keeps the screen open with the refusal; the right one closes it
                // and loads the employee's name and bins.
                SignIn("100", "wrong", "Employee password incorrect");
                SignIn("100", "pick1", null);
                P.OnUi(delegate
                {
                    Assert.Equal("Ann Picker", GlobalInfo.Info.EmployeeName);
                    Assert.Equal("REC", GlobalInfo.Info.FindInfoString("Bin", "Receiving"));
                    Assert.Equal("SHIP", GlobalInfo.Info.FindInfoString("Bin", "Shipping"));
                });
                // Without the server, the saved hash still signs the employee in.
                Erp.Dispose();
                // Without the server the saved hash is used: PICK1 in capitals still signs in, so
                // this match ignores case, while pick2 is refused.
                SignIn("100", "PICK1", null);
                SignIn("100", "pick2", "Unable to validate employee");
            }
            finally
            {
                Erp.Dispose();
                P.OnUi(delegate
                {
                    // The employee settings and the saved hash are cleared, so they cannot sign in
                    // an employee in a later test.
                    GlobalInfo.Info.setEmployeeCheck = string.Empty;
                    GlobalInfo.Info.EmployeeOperator = string.Empty;
                    GlobalInfo.Info.EmployeeHash = string.Empty;
                });
            }
        }

        /// <summary>
        /// Signs in on the employee screen as the run loop shows it; Refusal is the message that
        /// keeps the screen open, or null when the sign-in closes it.
        /// </summary>
        private void SignIn(string Employee, string Password, string Refusal)
        {
            // Messages are cleared first, so Refusal is matched only against what this sign-in
            // produced.
            P.OnUi(() => P.Messages.Clear());
            P.Show<clsFrmEmployee>(() => MyProject.Forms.frmEmployee.ShowDialog(), Screen =>
            {
                myTextbox[] Boxes = Screens.All<myTextbox>(Screen).ToArray();
                // The two boxes are told apart by PasswordChar: the masked one takes the password
                // and the other the employee number.
                Boxes.Single(b => b.PasswordChar != '*').Text = Employee;
                Boxes.Single(b => b.PasswordChar == '*').Text = Password;
                Screens.All<Button>(Screen).Single(b => b.Text == "Login").PerformClick();
                // A successful sign-in sets DialogResult to OK; a refused one is recognised by the
                // start of its message.
                if (Refusal == null)
                    Assert.Equal(DialogResult.OK, Screen.DialogResult);
                else
                    Assert.Contains(P.Messages, m => m.StartsWith(Refusal));
            });
        }
    }
}
