/*
 * Static WinForms helpers that lay out, scale and decorate forms and controls, and show the
 * program's message boxes, beeps and sounds. Layout methods read spacing and scale values from
 * GlobalInfo, and GlobalFormSetup fills in gblDisplayMultiplier and gblDisplayFactor that
 * ScaleForm, ScaleControl, Button and Label later rely on. Form positions, grid column widths and
 * grid sort order are stored as comma-joined strings through GlobalInfo.Info and parsed back by
 * the Restore methods. Flash shares one UI timer and a set of static fields, so only one form
 * flashes at a time. SetFormSize records a form's first size so that CheckFormSize can stop it
 * from shrinking below that size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using SelbeNo;

namespace SelbeNo
{
    static class Window
    {
        /// <summary>
        /// Raw PlaySound flag values kept as plain ints; the typed PlaySoundFlag enum below carries
        /// the same flags for the PlaySound import.
        /// </summary>
        public const int SND_SYNC = 0x0000;
        public const int SND_ASYNC = 0x0001;
        public const int SND_FILENAME = 0x00020000;
        public const int SND_RESOURCE = 0x00040004;

        /// <summary>
        /// Flags passed to the winmm PlaySound import; [Flags] lets callers combine them with
        /// bitwise OR.
        /// </summary>
        [Flags]
        internal enum PlaySoundFlag
        {
            SND_Sync = 0x00000000,
            SND_Async = 0x00000001,
            SND_NoDefault = 0x00000002,
            SND_Memory = 0x00000004,
            SND_Loop = 0x00000008,
            SND_NoStop = 0x00000010,
            SND_Resource = 0x00040004,
            SND_NoWait = 0x00002000,
            SND_Purge = 0x00000040,
            SND_Application = 0x00000080,
            SND_Alias = 0x00010000,
            SND_AliasID = 0x00110000,
            SND_FileName = 0x00020000
        }

        /// <summary>
        /// Win32 PlaySound from winmm.dll; CharSet.Auto marshals the sound name as a Unicode or
        /// ANSI string to match the platform.
        /// </summary>
        [DllImport("winmm.dll", CharSet=CharSet.Auto, SetLastError=true)]
        internal static extern bool PlaySound(
            [In] [MarshalAs(UnmanagedType.LPTStr)] string pszSound,
            IntPtr hmod,
            PlaySoundFlag fdwSound
        );

        /// <summary>
        /// Field initializers run before this body, so tColor already exists when its Tick handler
        /// is attached, and the handler is wired only once for the whole process.
        /// </summary>
        static Window()
        {
            tColor.Tick += new EventHandler(tColor_Tick);
        }

        #region Form Setup

            /// <summary>
            /// Returns the parent's drawable client width, or 0 for null, so callers such as Center
            /// can pass c.Parent without checking it first.
            /// </summary>
            public static int Width(Control c)
            {
                if (c != null)
                    return c.ClientRectangle.Width;
                return 0;
            }

            public static int Height(Control c)
            {
                if (c != null)
                    return c.ClientRectangle.Height;
                return 0;
            }

            /// <summary>
            /// Docks c just under the top border plus a screen-scaled adjustment, and stretches it
            /// to the parent's full width; c must already have a parent.
            /// </summary>
            public static void Top(Control c)
            {
                c.Top = GlobalInfo.HeightBorder;
                c.Top += (int)(GlobalInfo.gblPanelTopAdjustment * GlobalInfo.gblDisplayFactor.Height);
                c.Left = 0;
                c.Width = c.Parent.Width;
            }

            /// <summary>
            /// Aligns c's bottom edge with the parent's client bottom, leaving HeightBorder pixels
            /// as a margin.
            /// </summary>
            public static void Bottom(Control c)
            {
                c.Top = Height(c.Parent) - c.Height;
                c.Top -= GlobalInfo.HeightBorder;
            }

            /// <summary>
            /// Enforces a minimum gap of HeightBorder; for example with HeightBorder 4, a request
            /// of 0 or 3 gives 4 and a request of 12 stays 12.
            /// </summary>
            private static int CheckDistance(int Distance)
            {
                if (Distance > GlobalInfo.HeightBorder)
                    return Distance;
                return GlobalInfo.HeightBorder;
            }

            public static int Below(Control c)
            {
                return Below(c, 0);
            }

            /// <summary>
            /// Gives the Top value for a control placed under c; with Top 10, Height 20 and
            /// HeightBorder 4, Below(c) is 34 and Below(c, 12) is 42.
            /// </summary>
            public static int Below(Control c, int Distance)
            {
                return c.Top + c.Height + CheckDistance(Distance);
            }

            public static int Above(Control c)
            {
                return Above(c, 0);
            }

            /// <summary>
            /// Gives the y coordinate that lies the gap above c's top edge; it does not subtract
            /// the height of the control being placed.
            /// </summary>
            public static int Above(Control c, int Distance)
            {
                return c.Top - CheckDistance(Distance);
            }

            public static void PlaceAbove(Control c, Control a)
            {
                PlaceAbove(c, a, 0);
            }

            /// <summary>
            /// Sets c.Top so that c's bottom edge sits the gap above a's top edge.
            /// </summary>
            public static void PlaceAbove(Control c, Control a, int Distance)
            {
                c.Top = (a.Top - c.Height - CheckDistance(Distance));
            }

            public static void Center(Control c)
            {
                if (c == null)
                    return;
                // Centres within the parent's client width; a control wider than its parent is
                // clamped to Left 0 rather than given a negative offset.
                int Left = (Window.Width(c.Parent) - c.Width) / 2;
                if (Left < 0)
                    Left = 0;
                c.Left = Left;
            }

            public static void Center(Control c1, Control c2)
            {
                // Centres two controls as one touching pair, c2 directly right of c1; there is no
                // clamp, so a pair wider than the parent gets a negative Left.
                int Left = (Width(c1.Parent) - c1.Width - c2.Width) / 2;
                c1.Left = Left;
                c2.Left = Left + c1.Width;
            }

            /// <summary>
            /// Stacks the enabled controls vertically with equal gaps and returns true when the
            /// stack runs past height. Disabled controls are hidden and skipped. Count starts at 1
            /// so there is one more gap than controls.
            /// </summary>
            public static bool VDistribute(List<Control> c, int height)
            {
            int Count = 1;
            int Total = 0;
            Control c1 = null;
            // Count them
            try
            {
                foreach (Control c2 in c)
                {
                    c1 = c2;
                    if (c1.Enabled)
                    {
                        Count++;
                        Total += c1.Height;
                        c1.Visible = true;
                    }
                    else
                        c1.Visible = false;
                }
            }
            catch { }
            // Lets do the distribution
            int Dist = (height - Total - 10) / Count;
            // The gap is clamped to between 2 and 8 pixels: three enabled controls 20 high in
            // height 200 give (200-60-10)/4 = 32, clamped to 8, so the tops are 8, 36 and 64 and
            // the end position is 92.
            if (Dist < 1)
                Dist = 1;
            if (Dist < 2)
                Dist = 2;
            if (Dist > 8)
                Dist = 8;
            int Pos = Dist;
            try
            {
                foreach (Control c2 in c)
                {
                    c1 = c2;
                    if (c1.Enabled)
                    {
                        c1.Top = Pos;
                        Pos += c1.Height + Dist;
                    }
                }
            }
            catch { }
            // Pos is the y just past the last control plus one gap, so true means the caller's
            // area is too short for the stacked controls.
            return Pos > height;
        }

        /// <summary>
        /// Resizes every enabled control to one shared width with 5-pixel gaps before, between and
        /// after them. With Width 320 and three controls, NewWidth = (320-20)/3 = 100, giving lefts
        /// 5, 110 and 215.
        /// </summary>
        public static void HDistributeWithWidthAdj(Control.ControlCollection c, int Width)
        {
            int Count = 0;
            Control c1 = null;
            // Count them
            try
            {
                foreach (Control c2 in c)
                {
                    c1 = c2;
                    if (c1.Enabled)
                    {
                        Count++;
                        c1.Visible = true;
                    }
                    else
                        c1.Visible = false;
                }
            }
            catch { }
            // With no enabled controls, return here so the width calculation never divides by
            // zero.
            if (Count == 0)
                return;
            // We have our number of controls now
            int NewWidth = (Width - 5 * (Count + 1)) / Count;
            int Dist = 5;
            // Lets do the distribution
            int Pos = Dist;
            try
            {
                foreach (Control c2 in c)
                {
                    c1 = c2;
                    if (c1.Enabled)
                    {
                        c1.Left = Pos;
                        c1.Width = NewWidth;
                        Pos += c1.Width + Dist;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Spreads the enabled controls across Width at their current widths, hiding disabled ones.
        /// Count starts at 1, so there is one gap more than there are controls.
        /// </summary>
        public static void HDistribute(Control.ControlCollection c, int Width)
        {
            int Count = 1;
            int Total = 0;
            Control c1 = null;
            // Count them
            try
            {
                foreach (Control c2 in c)
                {
                    c1 = c2;
                    if (c1.Enabled)
                    {
                        Count++;
                        Total += c1.Width;
                        c1.Visible = true;
                    }
                    else
                        c1.Visible = false;
                }
            }
            catch { }
            // Lets do the distribution
            int Dist = (Width - Total - 10) / Count;
            int Pos = Dist;
            try
            {
                foreach (Control c2 in c)
                {
                    c1 = c2;
                    if (c1.Enabled)
                    {
                        c1.Left = Pos;
                        Pos += c1.Width + Dist;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Same algorithm as the ControlCollection overload, for an explicit list; the fixed-count
        /// and params overloads below all end here.
        /// </summary>
        public static void HDistribute(List<Control> c, int Width)
        {
            int Count = 1;
            int Total = 0;
            Control c1 = null;
            // Count them
            try
            {
                foreach (Control c2 in c)
                {
                    c1 = c2;
                    if (c1.Enabled)
                    {
                        Count++;
                        Total += c1.Width;
                        c1.Visible = true;
                    }
                    else
                        c1.Visible = false;
                }
            }
            catch { }
            // Lets do the distribution
            int Dist = (Width - Total - 10) / Count;
            int Pos = Dist;
            try
            {
                foreach (Control c2 in c)
                {
                    c1 = c2;
                    if (c1.Enabled)
                    {
                        c1.Left = Pos;
                        Pos += c1.Width + Dist;
                    }
                }
            }
            catch { }
        }

        public static void HDistribute(Control c1, Control c2)
        {
            // The fixed-count overloads spread across the first control's parent width, so all the
            // controls are expected to share that parent.
            HDistribute(new List<Control> { c1, c2 }, c1.Parent.Width);
        }

        public static void HDistribute(Control c1, Control c2, Control c3)
        {
            HDistribute(new List<Control> { c1, c2, c3 }, c1.Parent.Width);
        }

        public static void HDistribute(Control c1, Control c2, Control c3, Control c4)
        {
            HDistribute(new List<Control> { c1, c2, c3, c4 }, c1.Parent.Width);
        }

        public static void HDistribute(Control c1, Control c2, Control c3, Control c4, Control c5, Control c6)
        {
            HDistribute(new List<Control> { c1, c2, c3, c4, c5, c6 }, c1.Parent.Width);
        }

        public static void HDistribute(Control c1, Control c2, Control c3, Control c4, Control c5, Control c6, Control c7)
        {
            HDistribute(new List<Control> { c1, c2, c3, c4, c5, c6, c7 }, c1.Parent.Width);
        }

        public static void HDistribute(Control c1, Control c2, Control c3, Control c4, Control c5, Control c6, Control c7, Control c8)
        {
            HDistribute(new List<Control> { c1, c2, c3, c4, c5, c6, c7, c8 }, c1.Parent.Width);
        }

        /// <summary>
        /// An empty call returns at once, because controls[0] is needed for the parent width.
        /// </summary>
        public static void HDistribute(params Control[] controls)
        {
            if (controls.Length == 0)
                return;
            List<Control> Controls = new List<Control>();
            try
            {
                foreach (Control c in controls)
                {                    
                    Controls.Add(c);
                }
            }
            catch { }
            HDistribute(Controls, controls[0].Parent.Width);
        }

        /// <summary>
        /// Only the top-level menu items are switched; submenus are not touched.
        /// </summary>
        public static void SetMenu(MainMenu Menu, bool Enabled)
        {
            foreach (MenuItem mnu in Menu.MenuItems)
                mnu.Enabled = Enabled;
        }

        /// <summary>
        /// Styles an input field by its state: enabled fields get the window colour and disabled
        /// fields turn grey with their text cleared. Hidden or null controls are left alone.
        /// </summary>
        public static void SetFieldBkgrd(Control cntrl)
        {
            if (cntrl == null)
                return;
            if (!cntrl.Visible)
                return;
            if (cntrl.Enabled)
            {
                // Controls whose ToString contains ".myTextbox" keep their own back colour in both
                // states.
                if (!cntrl.ToString().Contains(".myTextbox"))
                    cntrl.BackColor = SystemColors.Window;
            }
            // If the control is disabled
            // set it to Gray
            // clear out the text
            else
            {
                if (!cntrl.ToString().Contains(".myTextbox"))
                    cntrl.BackColor = SystemColors.GrayText;
                cntrl.Text = string.Empty;
            }
        }

        /// <summary>
        /// The comparison is strict, so points exactly on an edge count as outside. e's coordinates
        /// must be in the same space as c.Left and c.Top, which is the parent's client area.
        /// </summary>
        public static bool Within(MouseEventArgs e, Control c)
        {
            if ((e.X > c.Left) && (e.X < c.Left + c.Width) & (e.Y > c.Top) && (e.Y < c.Top + c.Height))
                return true;
            return false;
        }
        #endregion

        #region Sounds
            /// <summary>
            /// Plays SoundsDir + name + ".wav"; a missing file is ignored silently.
            /// SoundPlayer.Play loads and plays the sound asynchronously, so this call returns
            /// without waiting for the end.
            /// </summary>
            public static void Play(string Sound)
            {
                string SoundFile = gmdlMain.SoundsDir + Sound + ".wav";
                if (!File.Exists(SoundFile))
                    return;
                System.Media.SoundPlayer Player = new System.Media.SoundPlayer(SoundFile);
                Player.Play();
            }

            public static void Beep()
            {
                Beep(1);
            }

            public static void Beep(int Count)
            {
                Beep(Count, -1);
            }

            public static void Beep(int Count, int iBeep)
            {
                Beep(Count, iBeep, 0);
            }

            /// <summary>
            /// Beeps Count times, sleeping between beeps but not after the last one. Count 3 runs
            /// beep, sleep, beep, sleep, beep. The sleeps block the calling thread, which is the UI
            /// thread when called from form code.
            /// </summary>
            public static void Beep(int Count, int iBeep, int Interval)
            {
                if (Count < 1)
                    return;
                int NewInterval = Interval;
                // An Interval of 0 or less falls back to the configured BeepInterval.
                if (Interval < 1)
                    NewInterval = GlobalInfo.Info.BeepInterval;
                for (int Tally = 1; Tally <= Count; Tally++)
                {
                    gmdlUtility.SoundBeep(iBeep);
                    if (Tally != Count)
                        System.Threading.Thread.Sleep(NewInterval);
                }
            }
        #endregion

        #region Form Setup
            /// <summary>
            /// A single shared flash timer; it is a WinForms timer, so Tick runs on the UI thread
            /// and can safely set form colours.
            /// </summary>
            static Timer tColor = new Timer();
            /// <summary>
            /// The colour the flashing form had before the flash, restored on each off phase.
            /// </summary>
            static Color oColor;
            /// <summary>
            /// The flash colour; a later Flash call can replace it while a flash is still running.
            /// </summary>
            static Color nColor;
            /// <summary>
            /// Number of flash cycles still to run; it is decreased on each return to oColor.
            /// </summary>
            static int iColor;
            /// <summary>
            /// True while the form currently shows the flash colour.
            /// </summary>
            static bool bColor;
            /// <summary>
            /// The form being flashed; only one form can flash at a time.
            /// </summary>
            static Form fColor;
            /// <summary>
            /// Loaded once from the embedded resource and shared by every form passed to
            /// GlobalFormSetup.
            /// </summary>
            static Icon iconVelnovia;
        #endregion

        /// <summary>
        /// Used to build manifest resource names, which begin with the assembly's default
        /// namespace.
        /// </summary>
        public static string GetCurrentNamespace()
        {
            return typeof(Window).Namespace;
        }

        /// <summary>
        /// Prepares a form: it works out the display scale once, sets the shared icon, sizes and
        /// places the form, and records that size as its minimum. FormBase.Follow is called last,
        /// after the size has been set.
        /// </summary>
        public static void GlobalFormSetup(Form frm)
        {
            // A multiplier of 100 means "fill the screen": maximized mode is turned on and the
            // multiplier is replaced by how many 250x320 base windows fit. The ints are divided
            // before the conversion to decimal, so a 1920x1040 working area gives min(7, 3) = 3.
            if (GlobalInfo.gblDisplayMultiplier == 100)
            {
                GlobalInfo.gblDisplayMaximized = true;
                decimal MaxHeight = Screen.PrimaryScreen.WorkingArea.Height / 320;
                decimal MaxWidth = Screen.PrimaryScreen.WorkingArea.Width / 250;
                if (MaxHeight > MaxWidth)
                    GlobalInfo.gblDisplayMultiplier = MaxWidth;
                else
                    GlobalInfo.gblDisplayMultiplier = MaxHeight;
            }
            // The display factor is computed once per process: DPI relative to 96 times the
            // multiplier. For example, 120 DPI with multiplier 2 gives 1.25 * 2 = 2.5.
            if (!GlobalInfo.gblDisplayFactorSet)
            {
                GlobalInfo.gblDisplayFactor = new SizeF(frm.CurrentAutoScaleDimensions.Width / 96, frm.CurrentAutoScaleDimensions.Height / 96);
                GlobalInfo.gblDisplayFactor.Width *= Convert.ToSingle(GlobalInfo.gblDisplayMultiplier);
                GlobalInfo.gblDisplayFactor.Height *= Convert.ToSingle(GlobalInfo.gblDisplayMultiplier);
                GlobalInfo.gblDisplayFactorSet = true;
            }
            if(iconVelnovia==null)
            {
                string resourceName = GetCurrentNamespace() + ".Images.VelnoviaSFS.ico";
                iconVelnovia = new Icon(GlobalInfo.myAssembly.GetManifestResourceStream(resourceName));
            }
            frm.Icon = iconVelnovia;
            frm.AutoScroll = false;
            if (GlobalInfo.Info != null)
                GlobalInfo.Info.FindInfoString("Color", "Background", gclsInfo.eProgram.eUniversal);    // Background is not used.  Can be left.
            frm.ShowIcon = true;
            // In maximized mode the form covers the primary screen's working area; otherwise it
            // opens at (200, 200) at 250x320 scaled by the multiplier.
            if (GlobalInfo.gblDisplayMaximized)
            {
                frm.Top = 0;
                frm.Left = 0;
                frm.Width = Screen.PrimaryScreen.WorkingArea.Width;
                frm.Height = Screen.PrimaryScreen.WorkingArea.Height;
            }
            else
            {
                frm.Top = 200;
                frm.Left = 200;
                frm.Width = (int)(250 * GlobalInfo.gblDisplayMultiplier);
                frm.Height = (int)(320 * GlobalInfo.gblDisplayMultiplier);
            }
            frm.BackColor = GlobalInfo.gblBackColor;
            // The size is recorded after it is set above, so CheckFormSize later treats this as
            // the smallest the form may become.
            SetFormSize(frm);
            FormBase.Follow(frm);
            return;
        }

        static Timer tBeep = new Timer();

        /// <summary>
        /// Multiplies the location, size and font of each direct child of the form by the display
        /// factor, skipping the listed custom controls. Nested children are not visited, and the
        /// font is scaled by the width factor only.
        /// </summary>
        public static void ScaleForm(Form form)
        {
            try
            {
                foreach (Control @c in form.Controls)
                {
                    if (c is gcntlBin ||
                        c is gcntlID ||
                        c is gcntlInfo ||
                        c is gcntlInput ||
                        c is gcntlLot ||
                        c is gcntlMsg ||
                        c is gcntlNumbers ||
                        c is gcntlQty ||
                        c is gcntlSerial ||
                        c is gcntlVerify ||
                        c is gcntlWeb
                        )     // Do Not Adjust
                        continue;
                    // This scales whatever is current, so calling it twice on the same form scales
                    // the controls twice.
                    c.Location = new Point((int)(@c.Location.X * GlobalInfo.gblDisplayFactor.Width), (int)(@c.Location.Y * GlobalInfo.gblDisplayFactor.Height));
                    c.Size = new Size((int)(@c.Size.Width * GlobalInfo.gblDisplayFactor.Width), (int)(@c.Size.Height * GlobalInfo.gblDisplayFactor.Height));
                    c.Font = new Font(@c.Font.Name, @c.Font.Size * GlobalInfo.gblDisplayFactor.Width, @c.Font.Style);
                }
            }
            catch
            { }
            form.Font = new Font(@form.Font.Name, @form.Font.Size * GlobalInfo.gblDisplayFactor.Width, @form.Font.Style);
        }

        /// <summary>
        /// Scales the user control and its direct children to 90% of the display factor; child
        /// fonts use the full width factor without the 0.9.
        /// </summary>
        public static void ScaleControl(UserControl uControl)
        {
            try
            {
                foreach (Control @c in uControl.Controls)
                {
                    c.Location = new Point((int)(@c.Location.X * GlobalInfo.gblDisplayFactor.Width*.9), (int)(@c.Location.Y * GlobalInfo.gblDisplayFactor.Height*.9));
                    c.Size = new Size((int)(@c.Size.Width * GlobalInfo.gblDisplayFactor.Width*.9), (int)(@c.Size.Height * GlobalInfo.gblDisplayFactor.Height*.9));
                    c.Font = new Font(@c.Font.Name, @c.Font.Size * GlobalInfo.gblDisplayFactor.Width, @c.Font.Style);
                }
            }
            catch
            { }
            uControl.Size = new Size((int)(uControl.Size.Width * GlobalInfo.gblDisplayFactor.Width* .9), (int)(uControl.Size.Height * GlobalInfo.gblDisplayFactor.Height*.9));
        }

        public static void ShowBackground()
        {
        }

        /// <summary>
        /// Info code under which each form's position string is stored, keyed by form name.
        /// </summary>
        public const string FormSave = "FormSave";

        /// <summary>
        /// Stored as "Column,True" or "Column,False", which RestoreColumnSort splits on the comma.
        /// </summary>
        public static void SaveColumnSort(string SortColumnName, bool Ascending, string Name)
        {
            GlobalInfo.Info.SaveInfo(TableColumnsSort, Name, SortColumnName + "," + Ascending.ToString(), true);
        }

        public const string TableColumnsSort = "TableColumnsSort";

        public static void RestoreColumnSort(gcntDataGrid Grid, string Name)
        {
            RestoreColumnSort(Grid, Name, false);
        }

        /// <summary>
        /// Applies the saved sort to the grid. With AutoCol and nothing saved, it falls back to the
        /// first column of the first table style, ascending.
        /// </summary>
        public static void RestoreColumnSort(gcntDataGrid Grid, string Name, bool AutoCol)
        {            
            bool State = true;
            string Cols = GlobalInfo.Info.FindInfoString(TableColumnsSort, Name);
            if (AutoCol)
            {
                if (string.IsNullOrEmpty(Cols))
                {
                    if (Grid.DataSource != null)
                    {
                        if (Grid.TableStyles[0].GridColumnStyles.Count > 0)
                        {
                            Cols = Grid.TableStyles[0].GridColumnStyles[0].MappingName + ",True";
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(Cols))
            {
                try
                {
                    var SortInfo = Cols.Split(new char[] { ',' });
                    int Fields = SortInfo.Length;
                    string SortColumnName = SortInfo[0];
                    // A saved value without a direction part keeps the default ascending (true). A
                    // bad boolean or an unknown column is swallowed by the catch.
                    if (Fields > 1)
                        State = Convert.ToBoolean(SortInfo[1]);
                    Grid.SortColumn(SortColumnName,State);
                }
                catch { }
            }
        }

        public static void ClearColumnSort(string Name)
        {
            GlobalInfo.Info.SaveInfo(TableColumnsSort, Name, string.Empty, true);
        }

        /// <summary>
        /// Writes every column width followed by a comma, for example "80,120,", so the stored
        /// string always ends with a comma.
        /// </summary>
        public static void SaveColumnWidths(DataGridTableStyle TableStyle, string Name)
        {
            string Data = string.Empty;
            foreach (DataGridColumnStyle DGCS in TableStyle.GridColumnStyles)
                Data += DGCS.Width.ToString() + ",";
            if (GlobalInfo.Info != null)
                GlobalInfo.Info.SaveInfo(Window.TableColumns, Name, Data, true);
        }

        public static void ClearColumnWidths(string Name)
        {
            if (GlobalInfo.Info != null)
                GlobalInfo.Info.SaveInfo(Window.TableColumns, Name, string.Empty, true);
        }

        /// <summary>
        /// Reapplies the saved widths by column position. Columns that are currently 0 wide stay
        /// hidden, and saved widths of 0 or less are ignored.
        /// </summary>
        public static void RestoreColumnWidths(DataGridTableStyle TableStyle, string Name)
        {
            string SavedWidths = GlobalInfo.Info.FindInfoString(Window.TableColumns, Name);
            if (string.IsNullOrEmpty(SavedWidths))
                return;
            string[] Widths = SavedWidths.Split(new char[] { ',' });
            // Length - 1 drops the empty piece after the trailing comma: "80,120," splits into
            // three pieces and gives Count 2. Count is also capped at the grid's column count.
            int Count = Widths.Length - 1;
            if (Count > TableStyle.GridColumnStyles.Count)
                Count = TableStyle.GridColumnStyles.Count;
            for (int Column = 0; Column <= Count - 1; Column++)
            {
                if (TableStyle.GridColumnStyles[Column].Width > 0)
                {
                    int Wid = Convert.ToInt32(Widths[Column]);
                    if (Wid > 0)
                        TableStyle.GridColumnStyles[Column].Width = Wid;
                }
            }
        }

        /// <summary>
        /// Info code under which grid column widths are stored, keyed by the caller's name.
        /// </summary>
        public const string TableColumns = "TableColumns";

        public static void mBox(string Message)
        {
            mBox(Message, GlobalInfo.gblSystemName);
        }

        /// <summary>
        /// Hides the program's message panel first, then shows an information box.
        /// </summary>
        public static void mBox(string Message, string Title)
        {
            if (GlobalInfo.gblMessage != null)
                GlobalInfo.gblMessage.HideMessage();
            MessageBox.Show(Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
        }

        public static void mBoxWarning(string Message)
        {
            mBoxWarning(Message, GlobalInfo.gblSystemName);
        }

        /// <summary>
        /// An empty message shows nothing.
        /// </summary>
        public static void mBoxWarning(string Message, string Title)
        {
            if (string.IsNullOrEmpty(Message))
                return;
            if (GlobalInfo.gblMessage != null)
                GlobalInfo.gblMessage.HideMessage();
            MessageBox.Show(Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
        }
        
        /// <summary>
        /// Last message shown by mBoxErrorOnceIn3 and when it was shown, used to hold back repeats.
        /// </summary>
        static string LastMessage = string.Empty;
        static DateTime LastTime;

        /// <summary>
        /// A repeat of the same text within 3 seconds is suppressed. LastTime starts at
        /// DateTime.MinValue, so the first call always shows, and the timestamp only moves when a
        /// box is actually shown.
        /// </summary>
        public static void mBoxErrorOnceIn3(string Message)
        {
            if (Message != LastMessage || DateTime.Now > LastTime.AddSeconds(3))
            {
                mBoxError(Message);
                LastMessage = Message;
                LastTime = DateTime.Now;
            }
        }

        public static void mBoxErrorAsync(string Message)
        {
            mBoxError(Message, GlobalInfo.gblSystemName);
        }

        public static bool mBoxError(string Message)
        {
            return mBoxError(Message, GlobalInfo.gblSystemName);
        }

        /// <summary>
        /// Logs every call, even an empty one, before the empty check. It returns true only when a
        /// box was shown.
        /// </summary>
        public static bool mBoxError(string Message, string Title)
        {
            gmdlUtility.WriteLog("mBox Error: " + Message);
            if (string.IsNullOrEmpty(Message))
                return false;
            if (GlobalInfo.gblMessage != null)
                GlobalInfo.gblMessage.HideMessage();
            MessageBox.Show(Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            return true;
        }

        public static bool mBoxCommError()
        {
            return mBoxCommError(string.Empty, "Communications Error", true);
        }

        public static bool mBoxCommError(string Message)
        {
            return mBoxCommError(Message, "Communications Error", true);
        }

        public static bool mBoxCommError(string Message, string Title)
        {
            return mBoxCommError(Message, Title, true);
        }

        public static bool mBoxCommError(string Title, bool HideMessageIfNoError)
        {
            return mBoxCommError(string.Empty, Title, HideMessageIfNoError);
        }

        /// <summary>
        /// Shows the shared communications ErrorString, with Message prefixed on its own line when
        /// given, and returns whether an error was shown. The message panel is hidden when there is
        /// an error, or always when HideMessageIfNoError is set.
        /// </summary>
        public static bool mBoxCommError(string Message, string Title, bool HideMessageIfNoError)
        {
            if ((GlobalInfo.gblMessage != null) && (!string.IsNullOrEmpty(GlobalInfo.SYSPRO.ErrorString) | HideMessageIfNoError))
                GlobalInfo.gblMessage.HideMessage();
            if (string.IsNullOrEmpty(GlobalInfo.SYSPRO.ErrorString))
                return false;
            string Msg = string.Empty;
            if (!string.IsNullOrEmpty(Message))
                Msg = Message + GlobalInfo.CrLf;
            Msg += GlobalInfo.SYSPRO.ErrorString;
            MessageBox.Show(Msg, Title, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            return true;
        }

        public static bool mBoxPostError(Form Screen)
        {
            return mBoxPostError(Screen, string.Empty, "Posting Error");
        }

        public static bool mBoxPostError(Form Screen, string Message)
        {
            return mBoxPostError(Screen, Message, "Posting Error");
        }

        /// <summary>
        /// When Post.ErrorMessage is set, it flashes the form red before the box is shown;
        /// otherwise it returns false and does not flash.
        /// </summary>
        public static bool mBoxPostError(Form Screen, string Message, string Title)
        {
            if (string.IsNullOrEmpty(Post.ErrorMessage))
                return false;
            Window.FlashError(Screen);
            return mBoxPostError(Message, Title, true);
        }

        /// <summary>
        /// Same pattern as mBoxCommError but reads Post.ErrorMessage, and falls back to the title
        /// "Posting Error" when Title is empty.
        /// </summary>
        public static bool mBoxPostError(string Message, string Title, bool HideMessageIfNoError)
        {
            if ((GlobalInfo.gblMessage != null) && (!string.IsNullOrEmpty(Post.ErrorMessage) | HideMessageIfNoError))
                GlobalInfo.gblMessage.HideMessage();
            if (string.IsNullOrEmpty(Post.ErrorMessage))
                return false;
            string Msg = string.Empty;
            if (!string.IsNullOrEmpty(Message))
                Msg = Message + GlobalInfo.CrLf;
            Msg += Post.ErrorMessage;
            string TT = "Posting Error";
            if (!string.IsNullOrEmpty(Title))
                TT = Title;
            MessageBox.Show(Msg, TT, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            return true;
        }

        public static bool mBoxPostError()
        {
            return mBoxPostError(string.Empty, string.Empty, true);
        }

        public static bool mBoxPostError(bool HideMessageIfNoError)
        {
            return mBoxPostError(string.Empty, string.Empty, HideMessageIfNoError);
        }

        public static bool mBoxPostError(string Title)
        {
            return mBoxPostError(string.Empty, Title, true);
        }

        public static bool mBoxPostError(string Message, string Title)
        {
            return mBoxPostError(Message, Title, true);
        }

        public static bool mBoxPostError(string Title, bool HideMessageIfNoError)
        {
            return mBoxPostError(string.Empty, Title, HideMessageIfNoError);
        }

        public static Button Button(string Text)
        {
            return Button(Text, 100, 22);
        }

        public static Button Button(string Text, int Width)
        {
            return Button(Text, Width, 22);
        }

        /// <summary>
        /// Builds a button named "btn" plus its text without spaces, sized by the display factor.
        /// DialogResult is Cancel, so clicking it closes a modal dialog with Cancel unless the
        /// caller changes this.
        /// </summary>
        public static Button Button(string Text, int Width, int Height)
        {
            Button b = new Button();
            b.BackColor = SystemColors.Control;
            b.DialogResult = DialogResult.Cancel;
            b.Name = "btn" + Text.Replace(" ", string.Empty);
            b.Size = new Size((int)(Width*GlobalInfo.gblDisplayFactor.Width), (int)(Height*GlobalInfo.gblDisplayFactor.Height));
            b.TabIndex = 2;
            b.Text = Text;
            // Fonts are enlarged by the multiplier alone, not the DPI-based display factor; at
            // multiplier 1 the default font is kept.
            if (GlobalInfo.gblDisplayMultiplier != 1)
                b.Font = new Font(b.Font.Name, Convert.ToSingle(b.Font.Size * Convert.ToSingle(GlobalInfo.gblDisplayMultiplier)), FontStyle.Regular);
            return b;
        }

        public static Label Label(string Name, string Text)
        {
            return Label(Name, Text, 100, 20);
        }

        public static Label Label(string Name, string Text, int Width)
        {
            return Label(Name, Text, Width, 20);
        }

        /// <summary>
        /// Label named "lbl" plus Name, sized by the display factor, with its font scaled by the
        /// multiplier only.
        /// </summary>
        public static Label Label(string Name, string Text, int Width, int Height)
        {
            Label l = new Label();
            l.Name = "lbl" + Name;
            l.Size = new System.Drawing.Size((int)(Width*GlobalInfo.gblDisplayFactor.Width), (int)(Height*GlobalInfo.gblDisplayFactor.Height));
            l.Text = Text;
            l.TextAlign = ContentAlignment.TopCenter;
            if (GlobalInfo.gblDisplayMultiplier != 1)
                l.Font = new Font(l.Font.Name, Convert.ToSingle(l.Font.Size * Convert.ToSingle(GlobalInfo.gblDisplayMultiplier)), FontStyle.Regular);
            return l;
        }

        /// <summary>
        /// The font is created from the first control passed in and then cached in
        /// GlobalInfo.gblFont, so later calls return that same font whatever control they pass.
        /// </summary>
        public static Font SizedFont(Control c)
        {
            if (GlobalInfo.gblFont == null)
                GlobalInfo.gblFont = new Font(c.Font.Name, Convert.ToSingle(c.Font.Size * Convert.ToSingle(GlobalInfo.gblDisplayMultiplier)), FontStyle.Regular);
            return GlobalInfo.gblFont;
        }

        /// <summary>
        /// Clears every saved form position at once by clearing the whole FormSave code.
        /// </summary>
        public static void ResetAllFormPositions()
        {
            GlobalInfo.Info.ClearCode(FormSave);
        }

        public static void Save(Form FormToSave)
        {
            // Saved as "Top,Width,Left,Height,State", with State as the FormWindowState number (0
            // Normal, 1 Minimized, 2 Maximized); Restore reads the fields in this order.
            GlobalInfo.Info.SaveInfo(FormSave, CheckName(FormToSave.Name), FormToSave.Top.ToString() + "," + FormToSave.Width.ToString() + "," + FormToSave.Left.ToString() + "," + FormToSave.Height.ToString() + "," + System.Convert.ToInt32(FormToSave.WindowState).ToString(), true);
        }

        /// <summary>
        /// Enforces the recorded minimum size unless the form is minimized. It then saves only when
        /// the window state has moved between normal and maximized relative to the Maximized flag,
        /// and updates the flag to the new state.
        /// </summary>
        public static void Save(Form FormToSave, ref bool Maximized)
        {
            if (FormToSave.WindowState != FormWindowState.Minimized)
                CheckFormSize(FormToSave);
            if (Maximized)
            {
                if (FormToSave.WindowState != FormWindowState.Normal)
                    return;
            }
            else if (FormToSave.WindowState != FormWindowState.Maximized)
                return;
            if (FormToSave.WindowState == FormWindowState.Maximized)
                Maximized = true;
            else
                Maximized = false;
            Save(FormToSave);
        }

        /// <summary>
        /// Applies a saved position and returns true when the form ends up maximized. Forms whose
        /// name contains "RunLoop" are never restored.
        /// </summary>
        public static bool Restore(Form FormToSave)
        {
            if (FormToSave == null)
                return false;
            if (FormToSave.Name.Contains("RunLoop"))
                return false;
            string Restore = GlobalInfo.Info.FindInfoString(FormSave, CheckName(FormToSave.Name));
            if (Restore.Length == 0)
                return false;
            string[] Fields = Restore.Split(new char[] { ',' });
            int State = 0;
            try
            {
                // The state is read only when exactly five fields are present, so a shorter saved
                // string is treated as Normal.
                if (Fields.Length == 5 && GlobalInfo.TryParseInt32(Fields[4]))
                    State = Convert.ToInt32(Fields[4]);
            }
            catch {  }
            // A state of 2 is FormWindowState.Maximized; in that case the saved bounds are not
            // applied.
            if (State == 2)
                FormToSave.WindowState = FormWindowState.Maximized;
            else
            {
                try
                {
                    var savedTop = Convert.ToInt32(Fields[0]);
                    var savedwidth = Convert.ToInt32(Fields[1]);
                    var savedLeft = Convert.ToInt32(Fields[2]);
                    var savedHeight = Convert.ToInt32(Fields[3]);

                    // Saved bounds are used only when they still fit on a connected screen, so a
                    // form saved on a monitor that is no longer present keeps its default
                    // position.
                    if (IsOnScreen(savedLeft, savedTop, savedwidth, savedHeight))
                    {
                        FormToSave.Top = savedTop;
                        FormToSave.Width = savedwidth;
                        FormToSave.Left = savedLeft;
                        FormToSave.Height = savedHeight;
                    }
                }
                catch {  }
            }
            return FormToSave.WindowState == FormWindowState.Maximized;
        }

        /// <summary>
        /// The whole rectangle must fit inside a single screen's working area; a form spanning two
        /// monitors counts as off screen.
        /// </summary>
        private static bool IsOnScreen(int formLeft, int formTop, int formWidth, int formHeight)
        {
            Rectangle formRectangle = new Rectangle(formLeft, formTop, formWidth, formHeight);
            return Screen.AllScreens.Any(s => s.WorkingArea.Contains(formRectangle));
        }

        /// <summary>
        /// Save and Restore both trim the form name to 20 characters so their keys match; forms
        /// whose names share the first 20 characters share one saved entry.
        /// </summary>
        private static string CheckName(string Name)
        {
            if (Name.Length > 20)
                return Name.Substring(0, 20);
            return Name;
        }

        /// <summary>
        /// Pulls a form back up when its bottom passes the usable screen height, moving it to the
        /// top and limiting its height to that screen height.
        /// </summary>
        public static void CheckPosition (Form F)
        {
            // There was a strange thing that some of the screens under the bottom panel, so we
            // are subtracting the height of the myMessage panel from the bottom of the screen
            int ScreenHeight = gmdlUtility.ScreenHeight() - 50;
            if (F.Bottom > ScreenHeight)
            {
                if ((F.Top + F.Height) > ScreenHeight)
                {
                    F.Top = 0;
                    F.Height = ScreenHeight;
                }
                else
                    F.Top = (ScreenHeight - F.Height) / 2;
            }
        }

        /// <summary>
        /// Tints the button light cyan while the mouse is over it and sets it back to ButtonFace
        /// when the mouse leaves, whatever colour it had before.
        /// </summary>
        public static void AddHoverHighlight(Button button)
        {
            button.MouseEnter += new EventHandler(btn_MouseEnter);
            button.MouseLeave += new EventHandler(btn_MouseLeave);
        }

        public static void btn_MouseEnter(object sender, EventArgs e)
        {
            ((Control)sender).BackColor = Color.LightCyan;
        }

        public static void btn_MouseLeave(object sender, EventArgs e)
        {
            ((Control)sender).BackColor = SystemColors.ButtonFace;
        }

        public static void FlashError(Form F)
        {
            Flash(F, Color.Red);
        }

        public static void FlashWarning(Form F)
        {
            Flash(F, Color.Yellow);
        }

        public static void FlashGood(Form F)
        {
            Flash(F, Color.Green);
        }

        /// <summary>
        /// Starts an alternating background flash that the Tick handler runs. A FlashCount of 0
        /// turns flashing off. If a flash is already running, only the colour and remaining count
        /// are replaced, and the running form and its saved colour stay the same.
        /// </summary>
        public static void Flash(Form F, Color C)
        {
            if (GlobalInfo.gblMessage != null)
                GlobalInfo.gblMessage.HideMessage();
            if (GlobalInfo.Info.FlashCount == 0)
                return;
            nColor = C;
            iColor = GlobalInfo.Info.FlashCount;
            if (tColor.Enabled)
                return;
            tColor.Interval = GlobalInfo.Info.FlashInterval;
            oColor = F.BackColor;
            fColor = F;
            fColor.BackColor = nColor;
            bColor = true;
            tColor.Enabled = true;
        }

        /// <summary>
        /// Each tick toggles the colour, and each return to the original counts as one cycle.
        /// FlashCount 2 runs: flash colour at start, original (1 left), flash colour, original (0
        /// left) and stop, so the form always ends on its original colour.
        /// </summary>
        private static void tColor_Tick(System.Object sender, System.EventArgs e)
        {
            if (bColor)
            {
                fColor.BackColor = oColor;
                bColor = false;
                iColor -= 1;
                if (iColor == 0)
                    tColor.Enabled = false;
            }
            else
            {
                fColor.BackColor = nColor;
                bColor = true;
            }
        }

        public static void Disable(Form F)
        {
            DisableEnable(F.Controls, false);
        }

        public static void Enable(Form F)
        {
            DisableEnable(F.Controls, true);
        }

        /// <summary>
        /// Recursively enables or disables only controls whose exact runtime type is one of the
        /// listed names; subclasses of these types are not matched. Other containers are still
        /// searched for matching children.
        /// </summary>
        private static void DisableEnable(Control.ControlCollection CC, bool Enabled)
        {
            try
            {
                foreach (Control C in CC)
                {
                    string ControlName = C.GetType().ToString();
                    // The names are compared with the full type name from GetType().ToString().
                    // Standard controls are matched by their full framework type names.
                    if (ControlName == "SelbeNo.myControls.QuantityTextBox" || ControlName == "SelbeNo.myControls.myTextbox" || ControlName == "System.Windows.Forms.TextBox" || ControlName == "System.Windows.Forms.Button" || ControlName == "System.Windows.Forms.CheckBox")
                        C.Enabled = Enabled;
                    if (C.Controls.Count > 0)
                        DisableEnable(C.Controls, Enabled);
                }
            }
            catch { }
        }

        /// <summary>
        /// Children are recoloured first because SetBackColor needs the form's current colour as
        /// the colour to replace.
        /// </summary>
        public static void BackColor(Form F, Color Color)
        {
            SetBackColor(F.Controls, F.BackColor, Color);
            F.BackColor = Color;
        }

        /// <summary>
        /// Recursively recolours panels, labels and text boxes that still carry OldColor, so
        /// controls with their own colour keep it.
        /// </summary>
        public static void SetBackColor(Control.ControlCollection CC, Color OldColor, Color NewColor)
        {
            try
            {
                foreach (Control C in CC)
                {
                    gmdlUtility.WriteDebug("Window.SetbackColor", C.Name + " - " + C.Text + " - " + C.GetType().ToString());
                    string ControlName = C.GetType().ToString();
                    if (ControlName == "System.Windows.Forms.Panel" || ControlName == "System.Windows.Forms.Label" || ControlName == "System.Windows.Forms.TextBox")
                    {
                        if (C.BackColor == OldColor)
                            C.BackColor = NewColor;
                    }
                    if (C.Controls.Count > 0)
                        SetBackColor(C.Controls, OldColor, NewColor);
                }
            }
            catch { }
        }

        public static void Waiting(bool ShowWaiting)
        {
            if (ShowWaiting)
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            else
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        internal static void Waiting(bool ShowWaiting, string Message)
        {
            if (ShowWaiting)
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            else
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Minimum size per form, added by SetFormSize and removed by ReleaseFormSize; the
        /// dictionary keeps a reference to each form until it is released.
        /// </summary>
        static Dictionary<Form, Size> FormSizes = new Dictionary<Form, Size>();

        /// <summary>
        /// Only the first recorded size counts; later calls for the same form are ignored.
        /// </summary>
        public static void SetFormSize(Form form)
        {
            if (!FormSizes.ContainsKey(form))
            {
                FormSizes.Add(form, form.Size);
            }
        }

        /// <summary>
        /// Grows the form back to its recorded size in each dimension independently; forms that
        /// were never recorded are left as they are.
        /// </summary>
        public static void CheckFormSize(Form form)
        {
            if (FormSizes.ContainsKey(form))
            {
                Size S = FormSizes[form];
                if (form.Width < S.Width)
                    form.Width = S.Width;
                if (form.Height < S.Height)
                    form.Height = S.Height;
            }
        }

        public static void ReleaseFormSize(Form form)
        {
            if (FormSizes.ContainsKey(form))
            {
                FormSizes.Remove(form);
            }
        }

        /// <summary>
        /// Shrinks the font so the text fits the client width less 10 pixels, and never enlarges
        /// it. Client width 110 with text measured at 200 gives (110-10)/200 = 0.5, so a 12-point
        /// font becomes 6-point.
        /// </summary>
        public static void FitText(this Control control)
        {
            try
            {
                // Compute text width from font and resulting scale
                var scaledTextSize = control.CreateGraphics().MeasureString(
                control.Text, control.Font);
                int leftRightSeparation = -10; // Not 0 due to floating point errors
                var scalingFactor =
                ((control.ClientRectangle.Width + leftRightSeparation) / scaledTextSize.Width);

                // Avoid exceptions caused by floating point inaccuracies
                if (scalingFactor == 0 || scalingFactor > 1)
                    scalingFactor = 1;

                // Calculate the new font size
                float newFontSize = control.Font.Size * scalingFactor;
                control.Font = new Font(control.Font.Name, newFontSize,
                    control.Font.Style);
            }
            catch { }
        }
    }
}
