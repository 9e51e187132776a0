using System.Collections.Generic;
using System.IO;
using MoonSharp.Interpreter;

namespace SelbeNo
{
    /// <summary>
    /// A Lua script file of the system folder (Scripts.txt, R.gcScripts), run by MoonSharp to
    /// tell which functions it holds (System Information) and to call them (Post.PerformAction,
    /// Post.PerformCustom). GlobalScripts.txt (R.gcGlobalScripts), when it is there, is run first,
    /// as the file may use its functions. Nothing is read until a function is asked for, so
    /// creating the object never fails; a script that doesn't run throws then. The file is run
    /// once: its functions keep the state it left.
    /// </summary>
    public class gclsScript
    {
        private string sFile;
        private List<string> lclFunctions;
        private Script Lua;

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
        /// True when the file, or GlobalScripts.txt run before it, defines a global function of
        /// that name; false when there is no file.
        /// </summary>
        public bool FunctionFound(string Name)
        {
            Load();
            return Lua.Globals.Get(Name).Type == DataType.Function;
        }

        /// <summary>
        /// Calls the function with the arguments, which MoonSharp turns into Lua values (a
        /// dictionary or a list into a table), and gives back its first return value. A Lua
        /// error throws.
        /// </summary>
        public DynValue Call(string Name, params object[] Args)
        {
            Load();
            return Lua.Call(Lua.Globals.Get(Name), Args).ToScalar();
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
            Lua = NewLua;
        }
    }
}
