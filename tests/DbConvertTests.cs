/*
 * Tests the database converter: Run creates and reads SQLite files, and NewFolder gives each run a
 * folder of its own. The first test converts a folder and checks that the .wms file reads back the
 * same rows, that a rerun with the .sdf put back still succeeds, and that a file that is not a
 * database makes Main return -1 and write DbConvertError.txt. The second test renames the
 * program's Info database to .sdf and restarts the program, so the converter runs at start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using Xunit;

namespace SelbeNo.Tests
{
    /// <summary>
    /// The converter (GartaVel.DbConvert): each X.sdf of a folder becomes X.wms. Here a .sdf is a
    /// SQLite file standing in for a SQL Server Compact one.
    /// </summary>
    [Collection("Program")]
    public class DbConvertTests
    {
        /// <summary>
        /// The fixture is shared by the "Program" collection, whose tests xUnit runs one at a time.
        /// </summary>
        private readonly ProgramFixture P;

        public DbConvertTests(ProgramFixture P)
        {
            this.P = P;
        }

        /// <summary>
        /// Runs each statement in turn on one connection and flattens every row of every result
        /// into "column=value" strings, so two lists compare table names, values and order
        /// together; a NULL reads as an empty string.
        /// </summary>
        private static List<string> Run(string File, params string[] Sql)
        {
            List<string> Rows = new List<string>();
            using (SqliteConnection Db = new SqliteConnection("Data Source=" + File))
            {
                Db.Open();
                foreach (string Text in Sql)
                    using (SqliteCommand Cmd = new SqliteCommand(Text, Db))
                    using (SqliteDataReader Reader = Cmd.ExecuteReader())
                        while (Reader.Read())
                            for (int i = 0; i < Reader.FieldCount; i++)
                                Rows.Add(Reader.GetName(i) + "=" + Convert.ToString(Reader[i]));
            }
            return Rows;
        }

        private static string NewFolder()
        {
            // A fresh GUID name keeps runs apart, and the finally block can delete the whole
            // folder.
            string Folder = Path.Combine(Path.GetTempPath(), "SelbeNo.Convert." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            return Folder;
        }

        [Fact]
        public void AFolderIsConvertedOrTheErrorIsWritten()
        {
            string Folder = NewFolder();
            try
            {
                string Sdf = Path.Combine(Folder, "Stock.sdf");
                // The rows cover a quote inside text, NULLs, a decimal, a bit and a date-time, so
                // each kind of value must survive the conversion.
                Run(Sdf, "CREATE TABLE Info (Code nvarchar(20), SubCode nvarchar(20), Qty numeric(18,6), Flag bit, Entry datetime)",
                    "INSERT INTO Info VALUES ('A''1', 'x', 2.5, 1, '2024-03-01 09:05:30'), ('B2', NULL, 0, 0, NULL)",
                    "CREATE TABLE Lists (ID nvarchar(10), Code nvarchar(10))", "INSERT INTO Lists VALUES ('R', 'DMG')");
                string[] Read = { "SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name", "SELECT * FROM Info ORDER BY Code", "SELECT * FROM Lists" };
                List<string> Before = Run(Sdf, Read);

                Assert.Equal(0, GartaVel.DbConvert.DbConvert.Main(new[] { Folder }));
                // A converted database leaves only the renamed source (.oldsdf) and the new .wms
                // file in the folder.
                Assert.Equal(new[] { "Stock.oldsdf", "Stock.wms" }, Array.ConvertAll(Directory.GetFiles(Folder), Path.GetFileName).OrderBy(f => f));
                Assert.Equal(Before, Run(Path.Combine(Folder, "Stock.wms"), Read));
                // Run again as after a failure in the folder, with the original not yet renamed.
                File.Move(Path.Combine(Folder, "Stock.oldsdf"), Sdf);
                Assert.Equal(0, GartaVel.DbConvert.DbConvert.Main(new[] { Folder }));
                Assert.Equal(Before, Run(Path.Combine(Folder, "Stock.wms"), Read));

                File.WriteAllText(Path.Combine(Folder, "Broken.sdf"), "Not a database, though long enough to hold a database header.");
                Assert.Equal(-1, GartaVel.DbConvert.DbConvert.Main(new[] { Folder }));
                Assert.StartsWith("Unexpected Error: ", File.ReadAllText(Path.Combine(Folder, "DbConvertError.txt")));
                // The broken file keeps its .sdf name, so a later run tries it again.
                Assert.True(File.Exists(Path.Combine(Folder, "Broken.sdf")));
            }
            finally
            {
                Directory.Delete(Folder, true);
            }
        }

        /// <summary>
        /// gmdlMain.InitializeSystem runs the converter from the program's folder when the data
        /// folder holds a .sdf, then opens the converted database.
        /// </summary>
        [Fact]
        public void StartConvertsTheDataFolderAndOpensTheConvertedDatabase()
        {
            P.OnUi(delegate
            {
                P.Messages.Clear();
                // Written before the restart, the comment read back afterwards shows that the data
                // came through the conversion.
                GlobalInfo.Info.DeviceComment = "Converted";
                // Everything is closed here so that P.Start opens the databases again from the
                // converted file.
                GlobalInfo.CloseDatabases();
                GlobalInfo.InfoDB.Close();
                File.Move(P.DataDir + "Info.wms", P.DataDir + "Info.sdf");
                P.Start();
                Assert.Contains("Database update successful.", P.Messages);
                Assert.Equal("Converted", GlobalInfo.Info.DeviceComment);
            });
            // The renamed source is removed so the data folder holds only Info.wms for the next
            // tests.
            Assert.True(File.Exists(P.DataDir + "Info.oldsdf"));
            File.Delete(P.DataDir + "Info.oldsdf");
        }
    }
}
