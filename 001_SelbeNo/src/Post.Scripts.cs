using System;
using System.Reflection;
using System.Xml;

namespace SelbeNo
{
    /// <summary>
    /// Server scripts (EDIVBS): the scripts the settings switch on for a program's Setup and
    /// OnVerify actions, the functions of the custom forms, and the VBScripts asked for by
    /// validations and query links. Also the test run.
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
        /// Runs the script of the action for the current program; Setup and OnVerify run only
        /// when the settings hold an active script for them (Script, action, program), and
        /// otherwise answer Success at once. ScriptDoc holds the script's reply (empty when none
        /// ran), with the Translate and Hide entries of a Setup script; the reply's Response
        /// names the answer, its Message goes to ErrorMessage and its Password to Password.
        /// </summary>
        public static ScriptActionResponse PerformAction(ScriptAction Action, string Text, string Function)
        {
            PostDetail.ScriptDoc = new XmlDocument();
            if (Action != ScriptAction.None && GlobalInfo.Info.FindInfoString("Script", Action.ToString(), GlobalInfo.gblProgram) != "Active")
                return ScriptActionResponse.Success;

            SendScript(Action.ToString(), Function, string.Empty, Text);
            if (PostError)
                return ScriptActionResponse.Problem;
            PostDetail.ScriptDoc = XMLReturn ?? new XmlDocument();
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
        /// Runs the validation script named; false when it refuses the entry, with the reason in
        /// ErrorMessage.
        /// </summary>
        public static bool PerformCustom(string Validation)
        {
            PostDetail.VBValidation = Validation;
            SendScript("Validation", Validation, string.Empty, string.Empty);
            return !PostError;
        }

        /// <summary>
        /// Runs the script named, showing Busy meanwhile; false when it fails. Its reply (a page,
        /// for query links) is in XMLOut, its Message in ErrorMessage.
        /// </summary>
        public static bool PerformCustom(string Process, string Title, string Busy)
        {
            PostDetail.VBProcess = Process;
            SendScript("Process", Process, Title, Busy);
            return !PostError;
        }

        private static bool SendScript(string ActionName, string Function, string Title, string Busy)
        {
            gclsXML x = StartXMLIn("Script");
            AddDevice(x);
            x.AddTag("Module", (int)GlobalInfo.gblProgram);
            x.AddTag("Action", ActionName);
            x.AddTagIfNotBlank("Function", Function);
            x.AddTagIfNotBlank("Title", Title);
            AddFields(x);
            x.Close();

            string Saved = Message;
            if (!string.IsNullOrEmpty(Busy))
                Message = Busy;
            bool Result = Send("EDIVBS", EndParameters(StartParameters()), x.XMLString);
            Message = Saved;

            if (!PostError)
                sErrorMessage = GetXMLTagString("Message");
            return Result;
        }

        /// <summary>
        /// Every field of the transaction that holds something, for the script to work with.
        /// </summary>
        private static void AddFields(gclsXML x)
        {
            x.AddLevel("Fields");
            foreach (PropertyInfo pI in typeof(PostDetails).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                object Value = pI.GetValue(PostDetail, null);
                if (Value is string)
                    x.AddTagIfNotBlank(pI.Name, (string)Value);
                else if (Value is bool && (bool)Value)
                    x.AddTag(pI.Name, YesNo(true));
                else if (Value is int && (int)Value != 0)
                    x.AddTag(pI.Name, (int)Value);
                else if (Value is decimal && (decimal)Value != 0)
                    x.AddTag(pI.Name, (decimal)Value);
            }
            AddSerials(x, PostDetail);
            x.EndLevel();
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
