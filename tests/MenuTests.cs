using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SelbeNo.My;
using Xunit;

namespace SelbeNo.Tests
{
    /// <summary>
    /// The program menu's System, View, Query and Services entries, each through its menu item's
    /// own click (System Information, Support Logs, Set Printer, the View menu's stock codes and
    /// warehouses, the queries and Updates have tests of their own).
    /// </summary>
    [Collection("Program")]
    public class MenuTests : IDisposable
    {
        private readonly ProgramFixture P;
        private readonly ErpServer Erp = new ErpServer();
        private string Modules, ScaleSelection, BinTable;

        /// <summary>
        /// Connected, and with the settings (as gmdlSettings.UpdateFromXML sets them from the
        /// server's parameters) that bring the scale, default bin and bin entries and the bin table.
        /// </summary>
        public MenuTests(ProgramFixture P)
        {
            this.P = P;
            Erp.Connect(P, true, BehindRegistrationCheck: true);
            P.OnUi(delegate
            {
                Modules = GlobalInfo.Info.Modules;
                ScaleSelection = GlobalInfo.Info.FindInfoString("ScaleSelection");
                BinTable = GlobalInfo.Info.FindInfoString("BinTable");
                GlobalInfo.Info.Modules = new string('Y', 120);
                GlobalInfo.Info.setScaleSelection("Yes");
                GlobalInfo.Info.SetBinTable("Query");
                MyProject.Forms.gfrmProgram = null;
                P.Messages.Clear();
            });
        }

        /// <summary>
        /// The settings as found, the lookup tables empty (as the program starts with them), and
        /// the menu built again from them.
        /// </summary>
        public void Dispose()
        {
            P.OnUi(delegate
            {
                GlobalInfo.Info.Modules = Modules;
                GlobalInfo.Info.setScaleSelection(ScaleSelection);
                GlobalInfo.Info.SetBinTable(BinTable);
                GlobalInfo.Codes.ClearTable();
                GlobalInfo.StockLookup.ClearTable();
                GlobalInfo.BinLookup.ClearTable();
                GlobalInfo.WhseLookup.ClearTable();
                GlobalInfo.Lists.ClearTable();
                MyProject.Forms.gfrmProgram = null;
                MyProject.Forms.gfrmCodes = null;
            });
            Erp.Dispose();
        }

        [Theory]
        [InlineData(typeof(Splash), "System", "About")]
        [InlineData(typeof(InputForm), "System", "Set Scale")]
        [InlineData(typeof(ScanTest), "System", "Scanner Test")]
        [InlineData(typeof(clsFrmDefaultBin), "Query", "Default Bins")]
        [InlineData(typeof(clsFrmBins), "Query", "Bin Maint.")]
        [InlineData(typeof(clsFrmConnection), "Services", "Setup Webservices")]
        public void MenuEntryOpensItsScreen(Type Screen, params string[] Entry)
        {
            P.Show<gfrmProgram>(() => MyProject.Forms.gfrmProgram.ShowDialog(), Menu =>
            {
                P.Show<Form>(() => Screens.MenuItem(Menu, Entry).PerformClick(), Shown =>
                {
                    Assert.IsType(Screen, Shown);
                    Assert.Empty(P.Messages);
                });
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Visible && f.GetType() == Screen);
            });
        }

        /// <summary>
        /// A program screen's Query → Default Bins, once closed, hands the screen back: its Exit
        /// answers again (Windows activates the screen then; under Mono the dialog does it).
        /// </summary>
        [Fact]
        public void ProgramScreenAnswersItsExitAfterAQueryMenuScreenCloses()
        {
            P.OnUi(() => P.ChooseProgram(gclsInfo.eProgram.eBinTransfers));
            P.Show<clsFrmBinTransfer>(() => gmdlMain.ShowModule(gclsInfo.eProgram.eBinTransfers), Screen =>
            {
                P.Show<clsFrmDefaultBin>(() => Screens.MenuItem(Screen, "Query", "Default Bins").PerformClick(), DefaultBins => { });
                Screens.All<Button>(Screen).Single(b => b.Name == "btnClose").PerformClick();
                Assert.Equal(DialogResult.OK, Screen.DialogResult);
            });
        }

        /// <summary>
        /// System → About over a program screen, once continued, hands the screen back too: the
        /// splash is a plain form, not a FormBase.
        /// </summary>
        [Fact]
        public void ProgramScreenAnswersItsExitAfterAbout()
        {
            P.OnUi(() => P.ChooseProgram(gclsInfo.eProgram.eBinTransfers));
            P.Show<clsFrmBinTransfer>(() => gmdlMain.ShowModule(gclsInfo.eProgram.eBinTransfers), Screen =>
            {
                P.Show<Splash>(() => Screens.MenuItem(Screen, "System", "About").PerformClick(), About => About.btnContinue.PerformClick());
                Screens.All<Button>(Screen).Single(b => b.Name == "btnClose").PerformClick();
                Assert.Equal(DialogResult.OK, Screen.DialogResult);
            });
        }

        /// <summary>
        /// Services → Updates brings the scan codes, stock codes, bins, warehouses and lists from
        /// the server; the View menu then shows the scan codes, bins and lists.
        /// </summary>
        [Fact]
        public void UpdatesBringTheLookupsTheViewMenuShows()
        {
            P.Show<gfrmProgram>(() => MyProject.Forms.gfrmProgram.ShowDialog(), Menu =>
                P.Show<gfrmUpdate>(() => Screens.MenuItem(Menu, "Services", "Updates").PerformClick(), Update =>
                {
                    Update.cbScanCodes.Checked = Update.cbStockCodes.Checked = Update.cbBins.Checked = Update.cbWhses.Checked = Update.cbResources.Checked = true;
                    Update.btnUpdate.PerformClick();
                }));
            Assert.Empty(P.Messages);
            Assert.True(P.OnUi(() => GlobalInfo.StockLookup.Lookup("A100") && GlobalInfo.WhseLookup.Lookup("FG")), "stock code and warehouse loaded");
            foreach (var (Item, Code) in new[] { ("Scan Codes", "5012345678917"), ("Bins", "R02"), ("Lists", "DMG") })
                P.Show<gfrmProgram>(() => MyProject.Forms.gfrmProgram.ShowDialog(), Menu =>
                    P.Show<gfrmCodes>(() => Screens.MenuItem(Menu, "View", Item).PerformClick(), Codes =>
                    {
                        DataTable Shown = (DataTable)Screens.All<DataGrid>(Codes).Single().DataSource;
                        Assert.Contains(Shown.Rows.Cast<DataRow>(), r => r.ItemArray.Contains(Code));
                    }));
        }

        /// <summary>
        /// System → Backup writes each database to the data folder on a worker thread, then offers
        /// the logs (gfrmSendLogs); System → Restore, on a worker thread too, reads the files back.
        /// </summary>
        [Fact]
        public void BackupWritesTheDatabasesAndRestoreReadsThemBack()
        {
            P.OnUi(() => GlobalInfo.Info.DeviceComment = "Backed up");
            P.Show<gfrmProgram>(() => MyProject.Forms.gfrmProgram.ShowDialog(), Menu =>
            {
                bool Offered = false;
                P.Show<gfrmSendLogs>(delegate
                {
                    Screens.MenuItem(Menu, "System", "Backup").PerformClick();
                    Ui.Until(() => Offered, "the logs offered");
                }, Logs => Offered = true);
                Assert.True(File.Exists(P.DataDir + "VelnoviaHandheld_Info_Backup.xml"));
                GlobalInfo.Info.DeviceComment = "Changed";
                P.Messages.Clear();
                Screens.MenuItem(Menu, "System", "Restore").PerformClick();
                Ui.Until(() => P.Messages.Count > 0, "the restore");
                Assert.Equal(new[] { "Restore from files complete." }, P.Messages);
                Assert.Equal("Backed up", GlobalInfo.Info.FindInfoString("DeviceComment"));
            });
        }

        /// <summary>
        /// Services → Updates, then Download → Program Update lists the installs of the current
        /// release (the dated folder under /HandheldClients on the update server), also on a device
        /// whose culture's calendar can't read the release date (Saudi Arabia's, Um Al Qura).
        /// </summary>
        [Fact]
        public void ProgramUpdateListsTheCurrentInstallsOnTheUpdateServer()
        {
            using (FtpServer Ftp = new FtpServer(P.Root))
            {
                string Current = Path.Combine(Ftp.Folder, "HandheldClients", "2024-10-29");
                Directory.CreateDirectory(Current);
                File.WriteAllText(Path.Combine(Current, "Handheld.msi"), string.Empty);
                Ftp.PointProgramAt(P);
                P.Show<gfrmProgram>(delegate
                {
                    CultureInfo Culture = Thread.CurrentThread.CurrentCulture;
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("ar-SA");
                    try { MyProject.Forms.gfrmProgram.ShowDialog(); }
                    finally { Thread.CurrentThread.CurrentCulture = Culture; }
                }, Menu =>
                    P.Show<gfrmUpdate>(() => Screens.MenuItem(Menu, "Services", "Updates").PerformClick(), Updates =>
                        P.Show<gfrmUpdateProgram>(() => Screens.MenuItem(Updates, "Download", "Program Update").PerformClick(), Program =>
                        {
                            Ui.Until(() => Program.lstFiles.Items.Count > 0, "the installs listed");
                            Assert.Equal(new object[] { "Handheld.msi" }, Program.lstFiles.Items.Cast<object>());
                        })));
            }
        }

        /// <summary>
        /// A program button whose Icon is an .svg in the Resources folder draws the image.
        /// </summary>
        [Fact]
        public void ProgramButtonDrawsItsSvgIcon()
        {
            string Config = gmdlMain.StartingSystemDir + "HandheldConfig.xml", Icon = Path.Combine(gmdlMain.StartingSystemDir, "Resources", "Check.svg");
            string Found = File.Exists(Config) ? File.ReadAllText(Config) : null;
            bool Reload = GlobalInfo.gblReloadButtons;
            // As on a start with the new HandheldConfig.xml (the update of settings restarts).
            GlobalInfo.gblReloadButtons = true;
            File.WriteAllText(Config, "<HandheldConfig><Module Program=\"eReceiving\" Name=\"Receiving\" Icon=\"Check.svg\" Menu=\"0\" /></HandheldConfig>");
            File.WriteAllText(Icon, "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 24 24\"><circle cx=\"12\" cy=\"12\" r=\"10\" fill=\"#22aa88\"/></svg>");
            try
            {
                P.Show<gfrmProgram>(() => MyProject.Forms.gfrmProgram.ShowDialog(), Menu =>
                {
                    ButtonStyled Button = Screens.All<ButtonStyled>(Menu).Single(b => b.Text == "Receiving");
                    Ui.Until(delegate
                    {
                        using (Bitmap Shown = new Bitmap(Button.Width, Button.Height))
                        {
                            using (Graphics Screen = Graphics.FromImage(Shown))
                                Screen.CopyFromScreen(Button.PointToScreen(Point.Empty), Point.Empty, Shown.Size);
                            return Enumerable.Range(0, Shown.Width * Shown.Height).Any(i => Shown.GetPixel(i % Shown.Width, i / Shown.Width).ToArgb() == unchecked((int)0xFF22AA88));
                        }
                    }, "the icon on the screen");
                });
            }
            finally
            {
                if (Found == null)
                    File.Delete(Config);
                else
                    File.WriteAllText(Config, Found);
                File.Delete(Icon);
                GlobalInfo.gblReloadButtons = Reload;
                P.OnUi(() => ImageFactory.Clear());
            }
        }
    }
}
