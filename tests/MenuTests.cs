using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SelbeNo.My;
using Xunit;

namespace SelbeNo.Tests
{
    [Collection("Program")]
    public class MenuTests
    {
        private readonly ProgramFixture P;
        private static bool Loaded;

        /// <summary>
        /// Once: the settings that bring the menu's printer, scale and query entries (what
        /// gmdlSettings.UpdateFromXML sets from the server's parameters) and the lookups the View
        /// entries show, loaded from the server stand-in as the menu's update timer loads them.
        /// </summary>
        public MenuTests(ProgramFixture P)
        {
            this.P = P;
            if (Loaded)
                return;
            Loaded = true;
            using (ErpServer Erp = new ErpServer())
            {
                Erp.Connect(P, true, BehindRegistrationCheck: true);
                P.OnUi(delegate
                {
                    GlobalInfo.Info.Modules = new string('Y', 120);
                    GlobalInfo.Info.setPrinterSelection("Yes");
                    GlobalInfo.Info.setScaleSelection("Yes");
                    GlobalInfo.Info.SetBinTable("Query");
                    gmdlCodes.UpdateScanCodes();
                    gmdlStockCodes.UpdateStockCodes();
                    gmdlBins.UpdateBins(string.Empty);
                    gmdlWarehouses.UpdateWarehouses();
                    gmdlUpdate.UpdateResources();
                    gmdlUpdate.UpdateLists();
                    MyProject.Forms.gfrmProgram = null;
                });
            }
        }

        /// <summary>
        /// Each entry of the program menu's System, View, Query and Services menus opens its
        /// screen, through the menu item's own click, and the screen closes.
        /// </summary>
        [Theory]
        [InlineData(typeof(Splash), "System", "About")]
        [InlineData(typeof(InputForm), "System", "Set Printer")]
        [InlineData(typeof(InputForm), "System", "Set Scale")]
        [InlineData(typeof(ScanTest), "System", "Scanner Test")]
        [InlineData(typeof(gfrmCodes), "View", "Stock Codes")]
        [InlineData(typeof(gfrmCodes), "View", "Scan Codes")]
        [InlineData(typeof(gfrmCodes), "View", "Warehouses")]
        [InlineData(typeof(gfrmCodes), "View", "Bins")]
        [InlineData(typeof(gfrmCodes), "View", "Lists")]
        [InlineData(typeof(gfrmQuery), "Query", "Stock Codes")]
        [InlineData(typeof(clsFrmDefaultBin), "Query", "Default Bins")]
        [InlineData(typeof(clsFrmBins), "Query", "Bin Maint.")]
        [InlineData(typeof(clsFrmConnection), "Services", "Setup Webservices")]
        [InlineData(typeof(gfrmUpdate), "Services", "Updates")]
        public void MenuEntryOpensItsScreen(Type Screen, params string[] Entry)
        {
            P.OnUi(() => P.Messages.Clear());
            P.Show<gfrmProgram>(() => MyProject.Forms.gfrmProgram.ShowDialog(), Menu =>
                P.Show<Form>(() => Screens.MenuItem(Menu, Entry).PerformClick(), Shown =>
                {
                    Assert.IsType(Screen, Shown);
                    Assert.Empty(P.Messages);
                }));
        }

        /// <summary>
        /// System → Backup writes each database to the data folder on a worker thread and then
        /// offers the logs (gfrmSendLogs); System → Restore reads the files back.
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
                    Pump(() => Offered);
                }, Logs => Offered = true);
                Assert.True(File.Exists(P.DataDir + "VelnoviaHandheld_Info_Backup.xml"));
                GlobalInfo.Info.DeviceComment = "Changed";
                P.Messages.Clear();
                Screens.MenuItem(Menu, "System", "Restore").PerformClick();
                Pump(() => P.Messages.Count > 0);
                Assert.Equal(new[] { "Restore from files complete." }, P.Messages);
                Assert.Equal("Backed up", GlobalInfo.Info.FindInfoString("DeviceComment"));
            });
        }

        /// <summary>
        /// Services → Updates, then Download → Program Update lists the installs of the current
        /// release (the dated folder under /HandheldClients on the update server).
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
                P.Show<gfrmProgram>(() => MyProject.Forms.gfrmProgram.ShowDialog(), Menu =>
                    P.Show<gfrmUpdate>(() => Screens.MenuItem(Menu, "Services", "Updates").PerformClick(), Updates =>
                        P.Show<gfrmUpdateProgram>(() => Screens.MenuItem(Updates, "Download", "Program Update").PerformClick(), Program =>
                        {
                            Pump(() => Program.lstFiles.Items.Count > 0);
                            Assert.Equal(new object[] { "Handheld.msi" }, Program.lstFiles.Items.Cast<object>());
                        })));
            }
        }

        /// <summary>
        /// Runs the UI thread's messages until Done or 30 s.
        /// </summary>
        private static void Pump(Func<bool> Done)
        {
            for (DateTime Until = DateTime.Now.AddSeconds(30); !Done() && DateTime.Now < Until; Thread.Sleep(20))
                Application.DoEvents();
        }
    }
}
