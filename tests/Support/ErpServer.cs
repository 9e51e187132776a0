using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SelbeNo.Tests
{
    /// <summary>
    /// The ERP server stand-in (bin/ErpStandIn.exe) under mono on a free port of 127.0.0.1, with a
    /// fresh copy of stubs/Data. Log gets what it prints (a line per request, a moment after
    /// its answer).
    /// </summary>
    public sealed class ErpServer : IDisposable
    {
        public static readonly string Repo = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", ".."));
        public readonly int Port = FreePort();
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "SelbeNo.Erp." + Guid.NewGuid().ToString("N"));
        public readonly StringBuilder Log = new StringBuilder();
        private readonly Process Server;

        public ErpServer()
        {
            Copy(Path.Combine(Repo, "stubs", "Data"), DataDir);
            ProcessStartInfo Start = new ProcessStartInfo("mono", "\"" + Path.Combine(Repo, "bin", "ErpStandIn.exe") + "\" " + Port + " \"" + DataDir + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            Server = Process.Start(Start);
            Server.OutputDataReceived += (s, e) => { lock (Log) Log.AppendLine(e.Data); };
            Server.ErrorDataReceived += (s, e) => { lock (Log) Log.AppendLine(e.Data); };
            Server.BeginOutputReadLine();
            Server.BeginErrorReadLine();
            for (int i = 0; !Answers(); i++)
            {
                if (i == 100 || Server.HasExited)
                {
                    Dispose();
                    throw new InvalidOperationException("The ERP stand-in did not start: " + Log);
                }
                Thread.Sleep(100);
            }
        }

        private bool Answers()
        {
            try
            {
                using (WebClient Web = new WebClient())
                    Web.DownloadString("http://127.0.0.1:" + Port + "/");
                return true;
            }
            catch (WebException ex)
            {
                return ex.Response != null;
            }
        }

        /// <summary>
        /// Points the program at the stand-in as the connection screen's Save does (clsFrmConnection:
        /// the settings in gclsInfo, then InitializeSyspro), through the WCF service or the web
        /// services. BehindRegistrationCheck then turns the licence check off as the program's LP
        /// screens do around their posts (GlobalInfo.SYSPRO.DisableRegistrationCheck); the stand-in
        /// refuses the check itself.
        /// </summary>
        public void Connect(ProgramFixture P, bool Wcf, bool BehindRegistrationCheck = false, string Operator = "HANDHELD", string OperatorPassword = "hh1", string Company = "1", string CompanyPassword = "company1")
        {
            P.OnUi(delegate
            {
                GlobalInfo.Info.WebServices = "http://127.0.0.1:" + Port + "/" + (Wcf ? "VelnoviaWCFService" : "SYSPROWebServices") + "/";
                GlobalInfo.Info.OperatorCode = Operator;
                GlobalInfo.Info.EncryptOperatorPassword(OperatorPassword);
                GlobalInfo.Info.Company = Company;
                GlobalInfo.Info.EncryptCompanyPassword(CompanyPassword);
                GlobalInfo.Info.EmbeddedLicense = false;
                GlobalInfo.Info.VelnoviaWCF = Wcf;
                GlobalInfo.Info.CheckForEmployeeOperator();
                GlobalInfo.Info.InitializeSyspro();
                // The client is kept while its kind stays the same, so the check is set either way.
                if (BehindRegistrationCheck)
                    GlobalInfo.SYSPRO.DisableRegistrationCheck();
                else
                    GlobalInfo.SYSPRO.EnableRegistrationCheck();
            });
        }

        internal static int FreePort()
        {
            TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);
            Listener.Start();
            int Port = ((IPEndPoint)Listener.LocalEndpoint).Port;
            Listener.Stop();
            return Port;
        }

        private static void Copy(string From, string To)
        {
            Directory.CreateDirectory(To);
            foreach (string File in Directory.GetFiles(From))
                System.IO.File.Copy(File, Path.Combine(To, Path.GetFileName(File)));
            foreach (string Dir in Directory.GetDirectories(From))
                Copy(Dir, Path.Combine(To, Path.GetFileName(Dir)));
        }

        public void Dispose()
        {
            try { Server.Kill(); Server.WaitForExit(5000); } catch { }
            try { Directory.Delete(DataDir, true); } catch { }
        }
    }
}
