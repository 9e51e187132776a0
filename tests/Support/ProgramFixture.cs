using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using SelbeNo.My;
using Xunit;

namespace SelbeNo.Tests
{
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }

    /// <summary>
    /// The program, started once for the "Program" collection on a fresh data and temp folder. Its
    /// state is static and its forms belong to the thread that made them, so all program code runs
    /// on one UI thread of our own (OnUi). Message boxes are answered there: each is logged in
    /// Messages and closed, or given the next of Answers (touch both only on that thread).
    /// </summary>
    public sealed class ProgramFixture : IDisposable
    {
        public readonly string Root, DataDir, TempDir;
        public readonly List<string> Messages = new List<string>();
        public readonly Queue<DialogResult> Answers = new Queue<DialogResult>();
        /// <summary>Exceptions that reached Application.ThreadException.</summary>
        public readonly List<Exception> UiErrors = new List<Exception>();
        private Control Marshal;
        /// <summary>The answer given to each box (null: closed), given again while it still shows.</summary>
        private readonly Dictionary<Form, DialogResult?> Answered = new Dictionary<Form, DialogResult?>();

        public ProgramFixture()
        {
            Root = Path.Combine(Path.GetTempPath(), "SelbeNo.Tests." + Guid.NewGuid().ToString("N"));
            DataDir = Path.Combine(Root, "data") + Path.DirectorySeparatorChar;
            TempDir = Path.Combine(Root, "temp") + Path.DirectorySeparatorChar;
            ManualResetEventSlim Ready = new ManualResetEventSlim();
            Thread Ui = new Thread(delegate ()
            {
                Application.ThreadException += (s, e) => UiErrors.Add(e.Exception);
                Marshal = new Control();
                Marshal.CreateControl();
                System.Windows.Forms.Timer Boxes = new System.Windows.Forms.Timer { Interval = 100 };
                Boxes.Tick += delegate { AnswerMessageBoxes(); };
                Boxes.Start();
                Ready.Set();
                Application.Run();
            });
            Ui.SetApartmentState(ApartmentState.STA);
            Ui.IsBackground = true;
            Ui.Start();
            Ready.Wait();
            OnUi(Start);
        }

        /// <summary>
        /// What gmdlMain.Main and clsFrmRunLoop do on start, up to the program menu (less Main's
        /// crash handler, which would put up a message box on a test thread).
        /// </summary>
        public void Start()
        {
            GlobalInfo.myAssembly = typeof(gmdlMain).Assembly;
            Private("SetCmdOptions", new object[] { new[] { "data=" + DataDir, "temp=" + TempDir } });
            gmdlMain.ExitToProgramForm = GlobalInfo.gblProgram == gclsInfo.eProgram.eUnknown;
            Assert.True((bool)Private("SetDataDirectory", null), "SetDataDirectory");
            Window.Waiting(true);
            // clsFrmRunLoop: its constructor, then its Load and Activated handlers.
            clsFrmRunLoop RunLoop = new clsFrmRunLoop();
            Window.GlobalFormSetup(RunLoop);
            gmdlMain.LoadImages();
            Assert.True(gmdlMain.InitializeSystem(), "InitializeSystem");
            Window.GlobalFormSetup(RunLoop);
            if (MyProject.Forms.Splash.Visible)
                MyProject.Forms.Splash.Hide();
            GlobalInfo.gblMenuNumber = GlobalInfo.Info.StartMenu;
        }

        /// <summary>
        /// What the run loop does once a program is chosen on the menu, before it opens the
        /// program's screen (then open it with gmdlMain.ShowModule, through Screens.Show).
        /// </summary>
        public void ChooseProgram(gclsInfo.eProgram Program)
        {
            GlobalInfo.gblProgram = Program;
            if (GlobalInfo.gblProgram != GlobalInfo.Info.Program)
            {
                GlobalInfo.Info.Program = GlobalInfo.gblProgram;
                GlobalInfo.Info.Read();
                Assert.True(GlobalInfo.OpenDatabases(), "OpenDatabases");
            }
            GlobalInfo.gblFormStart = true;
            MyProject.Forms.gfrmMain = null;
            // The program menu, from which the program is chosen, is the current screen then.
            gmdlMain.CurrentForm = "gfrmProgram";
        }

        /// <summary>
        /// Runs Action on the program's UI thread and waits; its exception is the caller's.
        /// </summary>
        public void OnUi(Action Action)
        {
            if (!Marshal.InvokeRequired)
            {
                Action();
                return;
            }
            ExceptionDispatchInfo Error = null;
            Marshal.Invoke((MethodInvoker)delegate
            {
                try { Action(); }
                catch (Exception ex) { Error = ExceptionDispatchInfo.Capture(ex); }
            });
            Error?.Throw();
        }

        public T OnUi<T>(Func<T> Func)
        {
            T Result = default(T);
            OnUi(() => { Result = Func(); });
            return Result;
        }

        private static object Private(string Method, object[] Args)
        {
            return typeof(gmdlMain).GetMethod(Method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, Args);
        }

        private void AnswerMessageBoxes()
        {
            foreach (Form Box in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.GetType().Name == "MessageBoxForm").ToList())
            {
                if (!Answered.ContainsKey(Box))
                {
                    System.Reflection.FieldInfo Text = Box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    Messages.Add((Text == null ? null : (string)Text.GetValue(Box)) ?? Box.Text);
                    Answered[Box] = Answers.Count > 0 ? Answers.Dequeue() : (DialogResult?)null;
                }
                if (Answered[Box].HasValue)
                    Box.DialogResult = Answered[Box].Value;
                else
                    Box.Close();
            }
        }

        public void Dispose()
        {
            try { OnUi(() => Application.ExitThread()); } catch { }
            try { Directory.Delete(Root, true); } catch { }
        }
    }
}
