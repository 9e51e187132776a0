// Stand-in for the ERP server, for runs and tests on this machine (not part of the program).
// Start: mono bin/ErpStandIn.exe PORT [DATADIR]. It listens on http://127.0.0.1:PORT/ and answers
// both of the program's transports: the WCF service at <address>SOAP and the web services
// utilities.asmx, query.asmx, transaction.asmx and setup.asmx; and the LTM web service
// LTMSolomon.asmx (the LTMServer setting points at the same address). DATADIR holds the data file
// ErpData.xml and the file area Files/; it defaults to the Data folder beside these sources.
using System;
using System.IO;

namespace ErpStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int Port;
            if (args.Length < 1 || !int.TryParse(args[0], out Port) || Port < 1 || Port > 65535)
            {
                Console.Error.WriteLine("usage: mono ErpStandIn.exe PORT [DATADIR]");
                return 2;
            }
            string DataDir = args.Length > 1 ? args[1] : DefaultDataDir();

            ErpData Data;
            try
            {
                Data = ErpData.Load(DataDir);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Unable to read the data in " + DataDir + ": " + ex.Message);
                return 1;
            }

            SoapServer Server = new SoapServer(new ErpService(Data), Port);
            Server.Start();
            Console.WriteLine("ERP stand-in listening on " + Server.Prefix + " with data " + Data.Folder);
            Server.Run();
            return 0;
        }

        /// <summary>
        /// stubs/Data, found from bin/ where the program is built.
        /// </summary>
        private static string DefaultDataDir()
        {
            string Bin = AppDomain.CurrentDomain.BaseDirectory;
            return Path.GetFullPath(Path.Combine(Bin, "..", "stubs", "Data"));
        }
    }
}
