using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Xunit;

namespace SelbeNo.Tests
{
    public static class Screens
    {
        private static readonly System.Reflection.FieldInfo IsActive = typeof(Form).GetField("is_active", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// On the UI thread: Open opens a screen as the program does (modal, e.g. gmdlMain.ShowModule
        /// or a menu item's PerformClick); once a new T shows and is activated, Look runs on it and
        /// the screen is closed. Fails when no T shows within Seconds, when Look fails, or when an
        /// exception reaches Application.ThreadException meanwhile. Show may be nested in Look.
        /// Seconds is longer than the program waits for the server (60 s a call, 100 s through
        /// the web services), so a call that times out is reported as the program reports it.
        /// </summary>
        public static void Show<T>(this ProgramFixture P, Action Open, Action<T> Look, int Seconds = 150) where T : Form
        {
            P.OnUi(delegate
            {
                HashSet<Form> Before = new HashSet<Form>(Application.OpenForms.Cast<Form>().Where(f => f.Visible));
                int Errors = P.UiErrors.Count;
                DateTime Shown = DateTime.MaxValue, Until = DateTime.Now.AddSeconds(Seconds);
                T Screen = null;
                bool Looking = false, Looked = false, TimedOut = false, Activated = false;
                EventHandler OnActivated = delegate { Activated = true; };
                ExceptionDispatchInfo LookError = null;
                Timer Tick = new Timer { Interval = 100 };
                Tick.Tick += delegate
                {
                    if (Looking)
                        return;
                    if (DateTime.Now > Until)
                    {
                        TimedOut = true;
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !Before.Contains(f)).Reverse().ToList())
                            f.Dispose();
                        return;
                    }
                    if (Screen == null)
                    {
                        Screen = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible && !Before.Contains(f));
                        // Mono names the form in Form.ActiveForm before it raises Activated (on the
                        // WM_ACTIVATE it posts); it sets its private is_active just before raising it,
                        // so an activation before the screen was found counts too.
                        if (Screen != null)
                        {
                            Activated = (bool)IsActive.GetValue(Screen);
                            Screen.Activated += OnActivated;
                            Shown = DateTime.Now;
                        }
                    }
                    // The window manager may leave a new window unfocused on a loaded machine: it is
                    // then tapped, as a user would, to activate it.
                    else if (!Activated && Screen.Modal && DateTime.Now > Shown.AddSeconds(3))
                    {
                        Screen.Activate();
                        Shown = DateTime.Now;
                    }
                    // Mono activates a modeless screen over a modal one (gfrmImages over gfrmMain)
                    // only for a moment, if at all, and perhaps before it was found: Look runs once
                    // it shows.
                    else if (!Looked && (Activated || !Screen.Modal))
                    {
                        Looking = true;
                        try { Look(Screen); }
                        catch (Exception ex) { LookError = ExceptionDispatchInfo.Capture(ex); }
                        Looking = false;
                        Looked = true;
                    }
                    else if (Looked && !Screen.IsDisposed && Screen.Visible)
                        Screen.Close();
                };
                Tick.Start();
                try { Open(); }
                finally
                {
                    Tick.Stop();
                    Tick.Dispose();
                    if (Screen != null)
                    {
                        Screen.Activated -= OnActivated;
                        // A screen closed before Mono deactivated it would keep the mark, and get no
                        // Activated when shown again.
                        if (!Screen.Visible)
                            IsActive.SetValue(Screen, false);
                    }
                }
                Assert.False(Screen == null, typeof(T).Name + " did not show; messages: " + string.Join(" | ", P.Messages));
                Assert.Empty(P.UiErrors.Skip(Errors));
                LookError?.Throw();
                Assert.False(TimedOut, typeof(T).Name + (Looked ? " did not close" : " was not activated") + " within " + Seconds + " s");
            });
        }

        /// <summary>
        /// The controls of type T within Parent, at any depth.
        /// </summary>
        public static IEnumerable<T> All<T>(Control Parent) where T : Control
        {
            foreach (Control c in Parent.Controls)
            {
                if (c is T)
                    yield return (T)c;
                foreach (T Inner in All<T>(c))
                    yield return Inner;
            }
        }

        /// <summary>
        /// A form's menu item by its texts less any leading symbol, e.g. MenuItem(menu, "System",
        /// "System Information").
        /// </summary>
        public static MenuItem MenuItem(Form Form, params string[] Texts)
        {
            Menu Menu = Form.Menu;
            foreach (string Text in Texts)
            {
                Menu Item = Menu.MenuItems.Cast<MenuItem>().SingleOrDefault(i => new string(i.Text.SkipWhile(c => !char.IsLetterOrDigit(c)).ToArray()) == Text);
                Assert.True(Item != null, "No menu item " + Text + " in " + string.Join(", ", Menu.MenuItems.Cast<MenuItem>().Select(i => i.Text)));
                Menu = Item;
            }
            return (MenuItem)Menu;
        }
    }
}
