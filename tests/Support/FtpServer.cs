/*
 * Starts a vsftpd process as a test FTP server and waits until it sends its greeting.
 * PointProgramAt then saves that server into the program's settings, and Dispose kills the
 * process. The constructor lays out a folder of its own, named after the port, under Parent and
 * writes the configuration there. It starts the daemon in the foreground, so the Process handle
 * stays on the server, and then polls the port for the greeting.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace SelbeNo.Tests
{
    /// <summary>
    /// Debian's vsftpd (run as root) on a free port of 127.0.0.1, anonymous, serving Folder (made
    /// under Parent). The folders named in Writable are made in it and open to uploads.
    /// </summary>
    public sealed class FtpServer : IDisposable
    {
        /// <summary>
        /// The free port is taken once, at construction, so the folder name and the configuration
        /// use the same port.
        /// </summary>
        public readonly int Port = ErpServer.FreePort();
        public readonly string Folder;
        private readonly Process Server;

        public FtpServer(string Parent, params string[] Writable)
        {
            string Own = Path.Combine(Parent, "ftp-" + Port);
            Folder = Path.Combine(Own, "root");
            Directory.CreateDirectory(Folder);
            // The empty folder is the secure_chroot_dir named in the configuration.
            Directory.CreateDirectory(Path.Combine(Own, "empty"));
            foreach (string Dir in Writable)
            {
                Directory.CreateDirectory(Path.Combine(Folder, Dir));
                // chmod 777 lets the anonymous user write into each listed folder.
                Process.Start("chmod", "777 \"" + Path.Combine(Folder, Dir) + "\"").WaitForExit();
            }
            string Config = Path.Combine(Own, "vsftpd.conf");
            File.WriteAllLines(Config, new[]
            {
                "listen=YES", "listen_ipv6=NO", "listen_address=127.0.0.1", "listen_port=" + Port, "background=NO",
                "anonymous_enable=YES", "no_anon_password=YES", "anon_root=" + Folder, "local_enable=NO",
                "write_enable=YES", "anon_upload_enable=YES", "anon_mkdir_write_enable=YES", "anon_other_write_enable=YES",
                "secure_chroot_dir=" + Path.Combine(Own, "empty"), "connect_from_port_20=NO", "pasv_enable=YES",
                "seccomp_sandbox=NO", "isolate=NO", "isolate_network=NO",
                "vsftpd_log_file=" + Path.Combine(Own, "vsftpd.log"), "xferlog_enable=YES",
            });
            Server = Process.Start(new ProcessStartInfo("/usr/sbin/vsftpd", "\"" + Config + "\"") { UseShellExecute = false });
            // The port is polled every 100 ms; after 100 tries (about 10 seconds), or once the
            // process has exited, the server is killed and the start fails.
            for (int i = 0; !Answers(); i++)
            {
                if (i == 100 || Server.HasExited)
                {
                    Dispose();
                    throw new InvalidOperationException("vsftpd did not start (" + Config + ")");
                }
                Thread.Sleep(100);
            }
        }

        private bool Answers()
        {
            try
            {
                using (TcpClient Client = new TcpClient("127.0.0.1", Port))
                using (StreamReader Reader = new StreamReader(Client.GetStream()))
                    return Reader.ReadLine().StartsWith("220");
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// The program's own FTP settings (gclsInfo.ftpClient reads them), set to this server.
        /// </summary>
        public void PointProgramAt(ProgramFixture P)
        {
            P.OnUi(delegate
            {
                GlobalInfo.Info.SaveInfo("FtpServer", "127.0.0.1");
                GlobalInfo.Info.SaveInfo("FtpPort", Port);
                GlobalInfo.Info.SaveInfo("FtpUser", "anonymous");
                GlobalInfo.Info.SaveInfo("FtpPassword", "tests@selbeno");
            });
        }

        public void Dispose()
        {
            // Errors from Kill and WaitForExit are swallowed, so Dispose can also run after the
            // process has exited, as in the failed start.
            try { Server.Kill(); Server.WaitForExit(5000); } catch { }
        }
    }
}
