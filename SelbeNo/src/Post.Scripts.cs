using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using MoonSharp.Interpreter;

namespace SelbeNo
{
    /// <summary>
    /// Scripts: the functions of the device's own Lua file (Scripts.txt in the system folder, run
    /// by gclsScript) that the settings switch on for a program's Setup and OnVerify actions, the
    /// functions of the custom forms, and those asked for by validations and query links. Also
    /// the test run.
    /// </summary>
    public static partial class Post
    {
        public enum ScriptAction
        {
            None,
            Setup,
            OnVerify
        }

        /// <summary>
        /// What a script answered: carry on (Success), stop without posting (EndPost), show
        /// ErrorMessage as a warning (Warning; WarnReturn runs the script again after OK), as a
        /// notice or as an error (Notice, Message), ask for the Password, or failure (Problem).
        /// </summary>
        public enum ScriptActionResponse
        {
            Success,
            EndPost,
            Problem,
            Warning,
            WarnReturn,
            Password,
            Notice,
            Message
        }

        public static ScriptActionResponse PerformAction(ScriptAction Action)
        {
            return PerformAction(Action, string.Empty, string.Empty);
        }

        /// <summary>
        /// Runs the script function of the action for the current program, showing Text
        /// meanwhile. A named Function is run as it is (a custom form names its own); Setup and
        /// OnVerify run only when the settings hold an active script for them (Script, action,
        /// program), and otherwise answer Success at once; with no name they run the function
        /// named after the program (its eProgram name less the leading e) and the action, joined
        /// by an underscore: Receiving_OnVerify, DirectReceiving_Setup. With no script file or
        /// no such function the answer is Success. ScriptDoc holds the function's reply (empty
        /// when none ran), with the Translate and Hide entries of a Setup function; the reply's
        /// Response names the answer, its Message goes to ErrorMessage and its Password to
        /// Password. A script that fails answers Problem, with Lua's error in ErrorMessage.
        /// </summary>
        public static ScriptActionResponse PerformAction(ScriptAction Action, string Text, string Function)
        {
            if (Action != ScriptAction.None)
            {
                if (GlobalInfo.Info.FindInfoString("Script", Action.ToString(), GlobalInfo.gblProgram) != "Active")
                {
                    PostDetail.ScriptDoc = new XmlDocument();
                    return ScriptActionResponse.Success;
                }
                if (string.IsNullOrEmpty(Function))
                    Function = GlobalInfo.gblProgram.ToString().TrimStart('e') + "_" + Action.ToString();
            }
            return RunScript(Function, string.Empty, Text);
        }

        /// <summary>
        /// Runs the validation function named; false when it refuses the entry (answers anything
        /// but Success), with the reason in ErrorMessage. True when there is no such function.
        /// </summary>
        public static bool PerformCustom(string Validation)
        {
            PostDetail.VBValidation = Validation;
            return RunScript(Validation, string.Empty, string.Empty) == ScriptActionResponse.Success;
        }

        /// <summary>
        /// Runs the function named, giving it Title and showing Busy meanwhile; false when it
        /// answers anything but Success. Its Page (for query links) is in XMLOut, its Message in
        /// ErrorMessage. True when there is no such function.
        /// </summary>
        public static bool PerformCustom(string Process, string Title, string Busy)
        {
            PostDetail.VBProcess = Process;
            return RunScript(Process, Title, Busy) == ScriptActionResponse.Success;
        }

        /// <summary>
        /// The script file, read the first time a function is looked for and kept for the run.
        /// </summary>
        private static gclsScript Scripts;

        /// <summary>
        /// Calls the function as Function(fields, title) and reads what it returns as the reply
        /// (XMLReturn, ScriptDoc): nothing, an answer's name, or a table of entries (Response,
        /// Message, Password, Translate, Hide, Page).
        /// </summary>
        private static ScriptActionResponse RunScript(string Function, string Title, string Busy)
        {
            PostDetail.ScriptDoc = new XmlDocument();
            ClearResult();
            if (Scripts == null)
                Scripts = new gclsScript(R.gcScripts);
            bool Shown = false;
            try
            {
                if (string.IsNullOrEmpty(Function) || !Scripts.FunctionFound(Function))
                    return ScriptActionResponse.Success;
                if (PostDetail.ShowMessage && !string.IsNullOrEmpty(Busy))
                {
                    GlobalInfo.gblMessage.ShowMessage(Busy);
                    Shown = true;
                }
                ReadScriptReply(Scripts.Call(Function, Fields(), Title));
            }
            catch (Exception ex)
            {
                AddMessage(0, ex.Message, false);
                return ScriptActionResponse.Problem;
            }
            finally
            {
                if (Shown)
                    GlobalInfo.gblMessage.HideMessage();
            }

            PostDetail.ScriptDoc = XMLReturn;
            sErrorMessage = GetXMLTagString("Message");
            sXMLOut = GetXMLTagString("Page");
            string Pwd = GetXMLTagString("Password");
            if (Pwd.Length > 0)
                PostDetail.Password = Pwd;
            string Answer = GetXMLTagString("Response");
            if (Answer.Length == 0)
                return ScriptActionResponse.Success;
            ScriptActionResponse Response;
            if (!Enum.TryParse(Answer, out Response))
                return ScriptActionResponse.Problem;
            return Response;
        }

        /// <summary>
        /// Every field of the transaction that holds something (text, a number, or true) under
        /// its PostDetails name, then the extra values the screen added (a custom form's entries)
        /// under theirs, and Serials, a list of {Serial, Quantity}, when serials were added.
        /// </summary>
        private static Dictionary<string, object> Fields()
        {
            Dictionary<string, object> f = new Dictionary<string, object>();
            foreach (PropertyInfo pI in typeof(PostDetails).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                object Value = pI.GetValue(PostDetail, null);
                if ((Value is string && ((string)Value).Length > 0) || (Value is bool && (bool)Value)
                    || (Value is int && (int)Value != 0) || (Value is decimal && (decimal)Value != 0))
                    f[pI.Name] = Value;
            }
            foreach (KeyValuePair<string, string> e in ExtraXMLIn)
                f[e.Key] = e.Value;
            foreach (KeyValuePair<string, string> e in Extra)
                f[e.Key] = e.Value;
            if (PostDetail.Serials.Count > 0)
            {
                List<Dictionary<string, object>> Serials = new List<Dictionary<string, object>>();
                foreach (SerialInfo s in PostDetail.Serials)
                {
                    Dictionary<string, object> Item = new Dictionary<string, object>();
                    Item["Serial"] = s.Serial;
                    Item["Quantity"] = s.Quantity;
                    Serials.Add(Item);
                }
                f["Serials"] = Serials;
            }
            return f;
        }

        /// <summary>
        /// The function's return as a reply document with the root Script: a name alone is the
        /// Response; each entry of a table is an element named by its key, a list giving one
        /// element an item and a table one element holding its entries.
        /// </summary>
        private static void ReadScriptReply(DynValue Reply)
        {
            XmlDocument Doc = new XmlDocument();
            Doc.AppendChild(Doc.CreateElement("Script"));
            if (Reply.Type == DataType.Table)
                AddEntries(Doc.DocumentElement, Reply.Table);
            else if (!Reply.IsNil())
                AddEntry(Doc.DocumentElement, "Response", Reply);
            XMLReturn = Doc;
        }

        private static void AddEntries(XmlElement Parent, Table Entries)
        {
            foreach (TablePair Pair in Entries.Pairs)
            {
                if (Pair.Key.Type == DataType.String)
                    AddEntry(Parent, Pair.Key.String, Pair.Value);
            }
        }

        private static void AddEntry(XmlElement Parent, string Name, DynValue Value)
        {
            if (Value.Type == DataType.Table && Value.Table.Length > 0)
            {
                for (int i = 1; i <= Value.Table.Length; i++)
                    AddEntry(Parent, Name, Value.Table.Get(i));
                return;
            }
            XmlElement e = Parent.OwnerDocument.CreateElement(Name);
            if (Value.Type == DataType.Table)
                AddEntries(e, Value.Table);
            else
                e.InnerText = Value.ToPrintString();
            Parent.AppendChild(e);
        }

        /// <summary>
        /// A test run: with TEST as the reference or the note, the entries have passed their
        /// checks and nothing is posted; the operator is told so and true is returned.
        /// </summary>
        public static bool RunTest(myControls.myTextbox Reference, myControls.myTextbox Note)
        {
            if (!IsTest(Reference) && !IsTest(Note))
                return false;
            Window.mBox("Test only: entries checked, nothing posted");
            return true;
        }

        private static bool IsTest(myControls.myTextbox tb)
        {
            return tb != null && string.Equals(tb.Text.Trim(), "TEST", StringComparison.OrdinalIgnoreCase);
        }
    }
}
