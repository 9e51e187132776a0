/*
 * Checks that Send Logs zips the program's log files and uploads the archive to the FTP server's
 * Handhelds folder.
 */
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace SelbeNo.Tests
{
    [Collection("Program")]
    public class SupportLogTests
    {
        private readonly ProgramFixture P;

        public SupportLogTests(ProgramFixture P)
        {
            this.P = P;
        }

        [Fact]
        public void SendLogsUploadsTheLogsZippedToTheFtpServer()
        {
            // An Exception.txt is written first, so the archive has a known entry to look for.
            File.WriteAllText(P.DataDir + "Exception.txt", "An unexpected problem occurred");
            using (FtpServer Ftp = new FtpServer(P.Root, "Handhelds"))
            {
                Ftp.PointProgramAt(P);
                P.Show<gfrmSendLogs>(gmdlMain.FtpLogFiles, Logs => Logs.btnSend.PerformClick());
                P.OnUi(() => Assert.Contains("Log/backup files successfully sent", P.Messages));
                string Zip = Directory.GetFiles(Path.Combine(Ftp.Folder, "Handhelds")).Single();
                Assert.EndsWith("LogFiles.zip", Zip);
                // Zip archives store entry names uncompressed, so the file name shows up in the
                // raw bytes.
                Assert.Contains("Exception.txt", Encoding.ASCII.GetString(File.ReadAllBytes(Zip)));
            }
        }
    }
}
