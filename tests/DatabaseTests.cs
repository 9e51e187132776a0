/*
 * Checks the local SQLite-backed databases through the classes that own their tables. Every call
 * runs on the UI thread through the shared ProgramFixture. Each test fills a table object's
 * current-record fields, calls Add, clears the fields and reads the row back through Lookup,
 * ReadItem or LookUpByScan, so the objects in GlobalInfo act as shared cursors whose state carries
 * from one call to the next. The tests also cover backup and restore through XML files in the data
 * folder, the given SQL for counting, scan numbering and history, how a failure sets Exception and
 * reaches the user's messages, and a document's round trip through the server. Because program
 * state is shared across the collection, anything a test changes is put back in finally blocks.
 */
using System;
using System.IO;
using Xunit;

namespace SelbeNo.Tests
{
    /// <summary>
    /// The local databases (gclsDatabase over SQLite) through the classes that keep their tables.
    /// </summary>
    [Collection("Program")]
    public class DatabaseTests
    {
        /// <summary>
        /// Shared by every class in the Program collection, so state left in GlobalInfo by one test
        /// is seen by the next; that is why tests clear the messages and tables they rely on first.
        /// </summary>
        private readonly ProgramFixture P;

        public DatabaseTests(ProgramFixture P)
        {
            this.P = P;
        }

        [Fact]
        public void ScanCodesListsAndTheLogAreWrittenAndReadBack()
        {
            // Database and GlobalInfo calls run inside OnUi, so they happen on the fixture's UI
            // thread as they would in the running program.
            P.OnUi(delegate
            {
                gclsCodes Codes = GlobalInfo.Codes;
                // Clear resets the current-record fields, so nothing from an earlier test leaks
                // into the row that Add writes.
                Codes.Clear();
                Codes.ScanCode = "93'01";
                Codes.StockCode = "A100";
                Codes.Quantity = 12;
                // The box flag is given as a word and comes back as "P", so it is stored in a
                // reduced form rather than as typed.
                Codes.BoxFlag = "pack";
                // The quantity flag is set from text and read back as the enum value
                // eQuantityFlagAsk.
                Codes.setQuantityFlag("Ask");
                Assert.True(Codes.Add());
                // Clearing before the lookup proves that the values asserted next come from the
                // table and not from the fields just set.
                Codes.Clear();
                Assert.True(Codes.Lookup("93'01"));
                Assert.Equal(("A100", 12, "P", gclsCodes.eQuantityFlag.eQuantityFlagAsk), (Codes.StockCode, Codes.Quantity, Codes.BoxFlag, Codes.QuantityFlag));
                // A prefix of the stored scan code is not found: the lookup matches the whole
                // code.
                Assert.False(Codes.Lookup("93"));

                gclsLists Lists = GlobalInfo.Lists;
                Lists.Clear();
                Lists.ID = "Reasons";
                Lists.Code = "DMG";
                Lists.Description = "Damaged";
                Assert.True(Lists.Add());
                Assert.True(Lists.Lookup("Reasons", "DMG"));
                Assert.Equal("Damaged", Lists.Description);
                // ListOfCodes returns the codes for one list ID, so the code just added must be
                // among them.
                Assert.Contains("DMG", Lists.ListOfCodes("Reasons"));

                // The log is purged of old entries on every open: today's stay.
                DateTime Since = DateTime.Now.AddMinutes(-1);
                // Since is taken a minute back so the entry written next falls after it; the
                // second InitializeLogDatabase reopens the log, which is when the purge runs.
                Assert.True(gmdlMain.InitializeLogDatabase());
                GlobalInfo.LogDB.WriteLog(gclsLog.eSeverity.Error, "Printer offline");
                Assert.True(gmdlMain.InitializeLogDatabase());
                // Each line from GetLogSince ends with ": " followed by the message, so the match
                // is made on that ending rather than on the whole line.
                Assert.Contains(GlobalInfo.LogDB.GetLogSince(Since), l => l.EndsWith(": Printer offline"));
                // A time a minute ahead matches nothing, which shows GetLogSince filters by entry
                // time.
                Assert.Empty(GlobalInfo.LogDB.GetLogSince(DateTime.Now.AddMinutes(1)));
            });
        }

        [Fact]
        public void BackupAndRestoreBringBackTheInfoAndASystemDatabase()
        {
            P.OnUi(delegate
            {
                // Messages collects what the program would show the user; clearing it lets the
                // final Assert.Empty cover only this test.
                P.Messages.Clear();
                // Receiving is chosen so that its system database, which holds the Scans table
                // written below, is open.
                P.ChooseProgram(gclsInfo.eProgram.eReceiving);
                GlobalInfo.Codes.Clear();
                GlobalInfo.Codes.ScanCode = "BK1";
                GlobalInfo.Codes.StockCode = "B200";
                GlobalInfo.Codes.Quantity = 6;
                GlobalInfo.Codes.BoxFlag = "T";
                Assert.True(GlobalInfo.Codes.Add());
                GlobalInfo.Scans.Clear();
                GlobalInfo.Scans.ID = "PO1";
                GlobalInfo.Scans.Scan = "S1";
                // A fractional quantity checks that decimals survive the XML round trip.
                GlobalInfo.Scans.Quantity = 2.5m;
                Assert.True(GlobalInfo.Scans.Add());

                // One backup per database, the Info database and Receiving's system database, each
                // written to the data folder as an XML file named after it.
                gmdlMain.BackupDb(new gclsDatabase(gclsDatabase.eDatabases.eDBInfo));
                gmdlMain.BackupDb(new gclsDatabase(gclsDatabase.eDatabases.eDBSystem, gclsInfo.eProgram.eReceiving));
                // A dropped table is made again from the backup's columns.
                Assert.True(GlobalInfo.InfoDB.DropTable("Codes"));
                // Scans are only emptied, not dropped, so restore is shown both making a table
                // again and refilling one that still exists.
                GlobalInfo.Scans.ClearTable();
                // RestoreDb takes only a stream, so the file itself tells which database it
                // belongs to; on failure the assertion message carries whatever messages were
                // shown.
                foreach (string Name in new[] { "Info", "Receiving" })
                    using (Stream Backup = File.OpenRead(P.DataDir + "VelnoviaHandheld_" + Name + "_Backup.xml"))
                        Assert.True(gmdlMain.RestoreDb(Backup), string.Join(" | ", P.Messages));

                // Both rows are back, with the values written before the backup.
                Assert.True(GlobalInfo.Codes.Lookup("BK1"));
                Assert.Equal(("B200", 6, "T"), (GlobalInfo.Codes.StockCode, GlobalInfo.Codes.Quantity, GlobalInfo.Codes.BoxFlag));
                Assert.True(GlobalInfo.Scans.LookUpByScan("S1"));
                Assert.Equal(2.5m, GlobalInfo.Scans.Quantity);
                Assert.Empty(P.Messages);
            });
        }

        /// <summary>
        /// The SQL Server Compact forms of the given SQL (SqlCommonFunctions.FixCommand): getdate()
        /// when an item is counted, Top(1) for the next scan number, int identity for the history
        /// of server calls.
        /// </summary>
        [Fact]
        public void CountingNumberingScansAndStoringHistoryRunTheirGivenSql()
        {
            P.OnUi(delegate
            {
                P.Messages.Clear();
                P.ChooseProgram(gclsInfo.eProgram.eReceiving);
                GlobalInfo.Status.Clear();
                GlobalInfo.Status.ID = "PO0000007";
                Assert.True(GlobalInfo.Status.Add());
                clsItem Items = GlobalInfo.Items;
                Items.Clear();
                Items.ID = "PO0000007";
                Items.Item = 1;
                Items.StockCode = "A100";
                Items.Expected = 10;
                Assert.True(Items.Add());
                // Reading the item back after UpdateCounted shows the update reached the table and
                // not only the field.
                Assert.True(Items.UpdateCounted(4));
                Assert.True(Items.ReadItem(1));
                Assert.Equal(4, Items.Counted);

                clsScan Scans = GlobalInfo.Scans;
                Scans.Clear();
                Scans.ID = "PO0000007";
                for (int i = 1; i <= 2; i++)
                {
                    // NextCounter derives the next number from the scans stored for this ID: with
                    // none, Counter is 1, and after S1 is added it is 2. Adding each scan before
                    // the next call is what moves the number on.
                    Scans.NextCounter();
                    Assert.Equal(i, Scans.Counter);
                    Scans.Scan = "S" + i;
                    Assert.True(Scans.Add());
                }

                // Turning StoreHistory on makes server calls recorded; finally switches it off and
                // closes the history database so later tests run without it.
                GlobalInfo.StoreHistory = true;
                try
                {
                    Assert.True(gmdlMain.InitializeHistoryDatabase());
                    gclsHistoryLog History = GlobalInfo.HistoryLog;
                    foreach (string BO in new[] { "EDIQSL", "EDIQWL" })
                    {
                        History.Clear();
                        History.BO = BO;
                        History.XMLIn = "<Query/>";
                        Assert.True(History.Add());
                    }
                    Assert.True(History.Lookup("EDIQWL"));
                    // ID is an identity column, so EDIQWL, the second row added, holds 2.
                    Assert.Equal(2, GlobalInfo.HistoryDB.ExecuteScalerInteger("SELECT ID FROM Transactions WHERE BO = 'EDIQWL'"));
                }
                finally
                {
                    GlobalInfo.StoreHistory = false;
                    GlobalInfo.HistoryDB.Close();
                }
                Assert.Empty(P.Messages);
            });
        }

        [Fact]
        public void FailuresAreReportedToTheCallerAndTheUser()
        {
            P.OnUi(delegate
            {
                P.Messages.Clear();
                gclsDatabase Db = GlobalInfo.InfoDB;
                // A failing statement returns 0 instead of throwing; Exception and
                // ExceptionMessage keep the failure for the caller.
                Assert.Equal(0, Db.ExecuteNonQuery("DELETE FROM Missing"));
                Assert.True(Db.Exception);
                Assert.Contains("Missing", Db.ExceptionMessage);
                // DisplayError shows the kept message to the user, which here lands in Messages.
                Db.DisplayError("Cleanup");
                Assert.Contains(Db.ExceptionMessage, P.Messages);
                // A query with no row gives null, and a call that succeeds resets Exception to
                // false.
                Assert.Null(Db.ExecuteScalerString("SELECT Code FROM Lists WHERE 1 = 0"));
                Assert.False(Db.Exception);
                // A null scalar, as MAX over no rows gives, reads as 0 from ExecuteScalerInteger.
                Assert.Equal(0, Db.ExecuteScalerInteger("SELECT MAX(Quantity) FROM Codes WHERE 1 = 0"));

                // A program's database that can't be opened keeps the program from starting.
                File.WriteAllText(P.DataDir + "Verify.wms", "Not a database, though long enough to hold a database header.");
                // The current program is saved so finally can restore it; Verify's database file
                // has just been overwritten with text that cannot be opened as a database.
                gclsInfo.eProgram Was = GlobalInfo.gblProgram;
                try
                {
                    P.Messages.Clear();
                    GlobalInfo.gblProgram = gclsInfo.eProgram.eVerify;
                    // OpenDatabases fails and shows exactly one message: the heading line, then a
                    // line starting with the error text.
                    Assert.False(GlobalInfo.OpenDatabases());
                    Assert.Matches(@"^Unable to Open System Database\r\n\w", Assert.Single(P.Messages));
                }
                finally
                {
                    // The next ChooseProgram opens the program's databases again.
                    GlobalInfo.gblProgram = Was;
                    GlobalInfo.Info.Program = gclsInfo.eProgram.eUnknown;
                    // The broken file is removed so no later start meets it.
                    File.Delete(P.DataDir + "Verify.wms");
                }
            });
        }

        /// <summary>
        /// Saving writes the document's tables into XML (gclsXML, gclsDatabase.ToXML) and sends it;
        /// recalling reads it back (FromXML). Values holding XML's reserved characters come back as
        /// they were.
        /// </summary>
        [Fact]
        public void WorkSavedToTheServerIsRecalledAsItWas()
        {
            // The finally below runs before the server is disposed, so the registration check is
            // turned back on while the connection still exists.
            using (ErpServer Erp = new ErpServer())
            try
            {
                // Passing true selects the WCF client, as in ErpConnectionTests; the registration
                // check setting that Connect is given is turned back on in finally.
                Erp.Connect(P, true, BehindRegistrationCheck: true);
                P.OnUi(delegate
                {
                    P.Messages.Clear();
                    P.ChooseProgram(gclsInfo.eProgram.eReceiving);
                    GlobalInfo.Status.Clear();
                    GlobalInfo.Status.ID = "PO0000009";
                    // The document carries the signed-on company, and Current names the document
                    // that SaveData writes.
                    GlobalInfo.Status.Company = GlobalInfo.Info.Company;
                    Assert.True(GlobalInfo.Status.Add());
                    GlobalInfo.Status.Current = "PO0000009";
                    GlobalInfo.Items.Clear();
                    GlobalInfo.Items.ID = "PO0000009";
                    GlobalInfo.Items.Item = 1;
                    // These values hold characters XML escapes: ampersand, angle brackets, double
                    // and single quotes.
                    GlobalInfo.Items.StockCode = "A&B <1>";
                    GlobalInfo.Items.Description = "5\" \"bolt\" 'x'";
                    GlobalInfo.Items.Expected = 3;
                    Assert.True(GlobalInfo.Items.Add());
                    GlobalInfo.Scans.Clear();
                    GlobalInfo.Scans.ID = "PO0000009";
                    GlobalInfo.Scans.Scan = "<S&1>";
                    Assert.True(GlobalInfo.Scans.Add());

                    Assert.True(gmdlSave.SaveData(), string.Join(" | ", P.Messages));
                    // Items and scans are emptied so anything read afterwards can only have come
                    // from Recall.
                    GlobalInfo.Items.ClearTable();
                    GlobalInfo.Scans.ClearTable();
                    // Recall fetches PO0000009 from the server back into the local tables; any
                    // message shown is put in the assertion text.
                    Assert.True(mdlRecall.Recall("PO0000009", false, true, false), string.Join(" | ", P.Messages));

                    Assert.True(GlobalInfo.Items.ReadItem(1));
                    Assert.Equal(("A&B <1>", "5\" \"bolt\" 'x'", 3m), (GlobalInfo.Items.StockCode, GlobalInfo.Items.Description, GlobalInfo.Items.Expected));
                    Assert.True(GlobalInfo.Scans.LookUpByScan("<S&1>"));
                    Assert.Empty(P.Messages);
                });
            }
            finally
            {
                // Whatever Connect changed about the registration check, this turns it back on,
                // even when the test fails, so later tests see it enabled.
                P.OnUi(() => GlobalInfo.SYSPRO.EnableRegistrationCheck());
            }
        }
    }
}
