using System.Collections.Generic;
using System.IO;
using MoonSharp.Interpreter;

namespace SelbeNo
{
    /// <summary>
    /// A Lua script file of the system folder (Scripts.txt, R.gcScripts), run by MoonSharp to
    /// tell which functions it holds (System Information). GlobalScripts.txt (R.gcGlobalScripts),
    /// when it is there, is run first, as the file may use its functions. Nothing is read until
    /// the functions are asked for, so creating the object never fails; a script that doesn't
    /// run throws then.
    /// </summary>
    public class gclsScript
    {
        private string sFile;
        private List<string> lclFunctions;

        public gclsScript(string FileName)
        {
            sFile = gmdlMain.SystemDir + FileName;
        }

        public bool FileFound
        {
            get { return File.Exists(sFile); }
        }

        /// <summary>
        /// The names of the functions the file defines, in name order.
        /// </summary>
        public List<string> Functions()
        {
            Load();
            return lclFunctions;
        }

        /// <summary>
        /// Runs GlobalScripts.txt and then the file once; the file's functions are the global
        /// functions it adds.
        /// </summary>
        private void Load()
        {
            if (lclFunctions != null)
                return;
            Script NewLua = new Script();
            List<string> NewFunctions = new List<string>();
            if (FileFound)
            {
                string GlobalFile = gmdlMain.SystemDir + R.gcGlobalScripts;
                if (GlobalFile != sFile && File.Exists(GlobalFile))
                    NewLua.DoString(File.ReadAllText(GlobalFile));

                Dictionary<string, DynValue> Before = new Dictionary<string, DynValue>();
                foreach (TablePair Pair in NewLua.Globals.Pairs)
                {
                    if (Pair.Key.Type == DataType.String)
                        Before[Pair.Key.String] = Pair.Value;
                }
                NewLua.DoString(File.ReadAllText(sFile));
                // A function is the file's when its name is new or now holds another function.
                foreach (TablePair Pair in NewLua.Globals.Pairs)
                {
                    if (Pair.Value.Type == DataType.Function && Pair.Key.Type == DataType.String
                        && (!Before.ContainsKey(Pair.Key.String) || Before[Pair.Key.String].Function != Pair.Value.Function))
                        NewFunctions.Add(Pair.Key.String);
                }
                NewFunctions.Sort();
            }
            lclFunctions = NewFunctions;
        }
    }
}
