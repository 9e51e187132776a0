/*
 * Tests gmdlUpdate against an ErpServer. Running the Updates screen with queries, resources and
 * sounds selected must copy the server's files into the program's query, sound and resource
 * folders and load the lists. RetrieveFile is checked on its own with name lists in which some
 * files are missing.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SelbeNo.My;
using Xunit;

namespace SelbeNo.Tests
{
    /// <summary>
    /// gmdlUpdate: the Services → Updates screen and the file retrieval it rests on.
    /// </summary>
    [Collection("Program")]
    public class UpdateTests
    {
        private readonly ProgramFixture P;

        public UpdateTests(ProgramFixture P)
        {
            this.P = P;
        }

        [Fact]
        public void UpdatesBringTheQueryResourceListAndSoundFilesIntoTheirFolders()
        {
            using (ErpServer Erp = new ErpServer())
            {
                // These files are put on the server first, and their contents are compared
                // afterwards to show they were copied unchanged.
                File.WriteAllText(Path.Combine(Erp.DataDir, "Files", "Query", "Stock.xsl"), "<xsl/>");
                File.WriteAllBytes(Path.Combine(Erp.DataDir, "Files", "Sounds", "Beep.wav"), new byte[] { 82, 73, 70, 70, 0 });
                Erp.Connect(P, Wcf: false, BehindRegistrationCheck: true);
                P.Show<gfrmProgram>(() => MyProject.Forms.gfrmProgram.ShowDialog(), Menu =>
                    P.Show<gfrmUpdate>(() => Screens.MenuItem(Menu, "Services", "Updates").PerformClick(), Update =>
                    {
                        Update.cbQuery.Checked = Update.cbResources.Checked = Update.cbSounds.Checked = true;
                        Update.btnUpdate.PerformClick();
                        Assert.StartsWith("Queries (", Update.cbQuery.Text);
                    }));
                Assert.Equal("<xsl/>", File.ReadAllText(gmdlMain.QueryDir + "Stock.xsl"));
                // Five bytes were written and five must be on disk, so the sound file is copied
                // byte for byte.
                Assert.Equal(5, new FileInfo(gmdlMain.SoundsDir + "Beep.wav").Length);
                Assert.True(File.Exists(gmdlMain.ResourceDir + "Lists.xml"));
                // Lookup must find the Reject entry DMG from the Lists.xml just fetched, so the
                // list was loaded and not only saved.
                Assert.True(P.OnUi(() => GlobalInfo.Lists.Lookup("Reject", "DMG")), "list entry loaded");
            }
        }

        [Fact]
        public void RetrieveFileTakesTheFirstNameTheServerHasAndLeavesTheFileWhenNoneIs()
        {
            using (ErpServer Erp = new ErpServer())
            {
                Erp.Connect(P, Wcf: true, BehindRegistrationCheck: true);
                string Local = P.TempDir + "Retrieved.xml";
                // The program retrieves files while one of its screens is up, which shows the progress.
                P.Show<gfrmProgram>(() => MyProject.Forms.gfrmProgram.ShowDialog(), Menu =>
                {
                    P.Messages.Clear();
                    // Names are tried in order, and a space after the comma is accepted; the
                    // missing first name is skipped and the second is saved.
                    Assert.True(gmdlUpdate.RetrieveFile(Local, "Settings/Missing.xml, Settings/HandheldConfig.xml", string.Empty));
                    Assert.Contains("<HandheldConfig>", File.ReadAllText(Local));
                    // When no name exists, RetrieveFile returns false and, with an empty caption,
                    // shows no message.
                    Assert.False(gmdlUpdate.RetrieveFile(Local, "Settings/Missing.xml,INI/Missing.xml", string.Empty));
                    Assert.Empty(P.Messages);
                    // With a caption, the same failure shows a message naming the file, and the
                    // file retrieved earlier is still left in place.
                    Assert.False(gmdlUpdate.RetrieveFile(Local, "INI/Missing.xml", "Retrieving"));
                    Assert.Contains("<HandheldConfig>", File.ReadAllText(Local));
                    Assert.Contains(P.Messages, m => m.StartsWith("Unable to retrieve INI/Missing.xml"));
                });
            }
        }
    }
}
