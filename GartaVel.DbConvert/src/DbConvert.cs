/*
 * Converts each SQL Server Compact (.sdf) file in every directory given as an argument into a
 * SQLite file with the same name and a .wms extension, going through an XML file.
 * Backup.BackupToXml writes the XML, Restore.RestoreFromXml loads it, and the XML is then deleted.
 * Once every file in a directory has converted, the .sdf files are renamed to .oldsdf.
 */
using System;
using System.IO;

namespace GartaVel.DbConvert
{
    public class DbConvert
    {
        #region Constants

        const String CE_EXT = ".sdf";
        const String SL_EXT = ".wms";
        const String PREFIX = "CHS-";
        const String BACKUP_EXT = "_Backup.xml";

        #endregion

        /// <summary>
        /// Returns 0 if every directory converts and -1 if any throws. A failing directory does not
        /// stop the later ones.
        /// </summary>
        public static int Main(String[] args)
        {
            int retVal = 0;

            foreach (string arg in args)
            {
                // An exception skips the rest of this directory, including the .oldsdf renames, so
                // its sources keep the .sdf name.
                try
                {
                    DirectoryInfo diCE = new DirectoryInfo(arg);
                    foreach (FileInfo fiCE in diCE.GetFiles("*" + CE_EXT))
                    {
                        string sourceFilePath = Path.Combine(arg, fiCE.Name);
                        string ceConnectionString = "Data Source = " + sourceFilePath + ";Max Database Size=512;";

                        string backupXmlFile = Path.Combine(arg, Path.ChangeExtension(fiCE.Name, ".xml"));
                        Backup.BackupToXml(ceConnectionString, backupXmlFile);

                        // Replace acts on the whole connection string, so "Data Source =
                        // d\a.sdf;..." becomes "Data Source = d\a.wms;...".
                        Restore.RestoreFromXml(ceConnectionString.Replace(CE_EXT, SL_EXT), backupXmlFile);

                        try
                        {
                            File.Delete(backupXmlFile);
                        }
                        catch
                        {
                            // ignore
                        }
                    }

                    foreach (FileInfo fiCE in diCE.GetFiles("*" + CE_EXT))
                        fiCE.MoveTo(Path.Combine(arg, Path.ChangeExtension(fiCE.Name, ".oldsdf")));
                }
                catch (Exception ex)
                {
                    // Each failing directory overwrites its own DbConvertError.txt, and a failure
                    // to write that file is ignored.
                    try
                    {
                        // Write the error
                        using (StreamWriter sw = new StreamWriter(Path.Combine(arg, "DbConvertError.txt")))
                            sw.WriteLine("Unexpected Error: " + ex.Message);
                    }
                    catch
                    {
                        // ignore
                    }
                    retVal = -1;
                }
            }
            return retVal;
        }
    }
}
