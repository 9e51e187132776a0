/*
 * Checks that scans typed into Scan Entry reach the active screen, and checks the queue between
 * the scanner's threads and a reader. Two tests work through the UI. In the first, a warehouse
 * scanned on the stock take's new screen fetches the take file from the server. In the second,
 * Scanner Test lists its scans with the newest first. The third test fills the queue from four
 * threads while the test thread empties it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SelbeNo.My;
using Xunit;

namespace SelbeNo.Tests
{
    /// <summary>
    /// Scans: typed in through Scan Entry they reach the active screen; the queue between the
    /// scanner's thread and the screen.
    /// </summary>
    [Collection("Program")]
    public class ScanTests
    {
        private readonly ProgramFixture P;

        public ScanTests(ProgramFixture P)
        {
            this.P = P;
        }

        [Fact]
        public void ScannedWarehouseOnStockTakeRetrievesTheTakeFileFromTheServer()
        {
            using (ErpServer Erp = new ErpServer())
            {
                Erp.Connect(P, Wcf: true, BehindRegistrationCheck: true);
                P.OnUi(delegate
                {
                    P.Messages.Clear();
                    P.ChooseProgram(gclsInfo.eProgram.eStockTake);
                    // Deleting the file first means the later read of Take.xml can only find what
                    // this scan fetched from the server.
                    File.Delete(P.TempDir + "Take.xml");
                });
                // The shows are nested. Scan Entry's InputForm is filled and accepted while
                // gfrmNew is showing, and the accepted scan is then expected in gfrmNew's list.
                P.Show<gfrmMain>(() => gmdlMain.ShowModule(gclsInfo.eProgram.eStockTake), Main =>
                    P.Show<gfrmNew>(() => P.Show<InputForm>(() => Main.ContextMenu.MenuItems.Cast<MenuItem>().Single(i => i.Text == "Scan Entry").PerformClick(), Input =>
                    {
                        Screens.All<TextBoxStyled>(Input).First(t => t.Visible).Text = "FG";
                        Screens.All<Button>(Input).Single(b => b.Text == "Accept").PerformClick();
                    }), New =>
                    {
                        Assert.Equal(new object[] { "FG" }, Screens.All<ListBox>(New).Single().Items.Cast<object>());
                        Screens.All<Button>(New).Single(b => b.Text == "Accept").PerformClick();
                    }));
                Assert.Contains("<Takes>", File.ReadAllText(P.TempDir + "Take.xml"));
                // The failure text carries the program's messages, so a refused take shows the
                // server's reason.
                P.OnUi(() => Assert.True(GlobalInfo.Status.FindByExtra("FG"), "take loaded; messages: " + string.Join(" | ", P.Messages)));
            }
        }

        /// <summary>
        /// System → Scanner Test lists each scan typed through its Scan Entry, the newest on top,
        /// also after another window had the focus.
        /// </summary>
        [Fact]
        public void ScannerTestListsTheScansOfItsScanEntry()
        {
            P.Show<gfrmProgram>(() => MyProject.Forms.gfrmProgram.ShowDialog(), Menu =>
                P.Show<ScanTest>(() => Screens.MenuItem(Menu, "System", "Scanner Test").PerformClick(), Test =>
                {
                    // Form's protected OnDeactivate and then OnActivated are called through
                    // reflection, as if another window took the focus and gave it back; the scans
                    // below must still arrive.
                    foreach (string On in new[] { "OnDeactivate", "OnActivated" })
                        typeof(Form).GetMethod(On, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Test, new object[] { System.EventArgs.Empty });
                    foreach (string Scan in new[] { "ABC123", "DEF456" })
                        P.Show<InputForm>(() => Test.ContextMenu.MenuItems.Cast<MenuItem>().Single(i => i.Text == "Scan Entry").PerformClick(), Input =>
                        {
                            Screens.All<TextBoxStyled>(Input).First(t => t.Visible).Text = Scan;
                            Screens.All<Button>(Input).Single(b => b.Text == "Accept").PerformClick();
                        });
                    // DEF456 was typed second, so it sits in row 0, above ABC123.
                    Assert.Equal(new object[] { "DEF456", "ABC123" }, new[] { Test.dgInfo[0, 0], Test.dgInfo[1, 0] });
                }));
        }

        [Fact]
        public void ScanQueueKeepsEveryScanAddedFromSeveralThreadsInOrder()
        {
            ScanQueue<string> Queue = new ScanQueue<string>();
            List<string> Taken = new List<string>();
            List<System.Exception> Errors = new List<System.Exception>();
            Thread[] Scanners = Enumerable.Range(0, 4).Select(t => new Thread(() =>
            {
                try
                {
                    for (int i = 0; i < 5000; i++)
                        Queue.AddToQueue(t + "-" + i);
                }
                catch (System.Exception ex)
                {
                    // Errors is locked because several threads can add to it at once; it is only
                    // read after they finish.
                    lock (Errors) Errors.Add(ex);
                }
            })).ToArray();
            foreach (Thread Scanner in Scanners)
                Scanner.Start();
            // The test thread drains until no producer thread is alive and the queue is empty.
            // Checking Count after the threads end catches items added last.
            while (Scanners.Any(s => s.IsAlive) || Queue.Count > 0)
            {
                if (Queue.Count > 0)
                    Taken.Add(Queue.Dequeue());
            }
            Assert.Empty(Errors);
            // Four threads times 5000 scans gives 20000 distinct strings, so no scan was lost or
            // repeated.
            Assert.Equal(20000, Taken.Distinct().Count());
            // The scans of each thread, filtered by its prefix, must keep the order 0 to 4999,
            // while the threads may interleave.
            for (int t = 0; t < 4; t++)
                Assert.Equal(Enumerable.Range(0, 5000).Select(i => t + "-" + i), Taken.Where(s => s.StartsWith(t + "-")));
        }
    }
}
