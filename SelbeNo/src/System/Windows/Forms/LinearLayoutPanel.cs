using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms.Layout;

namespace System.Windows.Forms
{
    /// <summary>
    /// Panel that lays the controls given to AddControl in one row (Horizontal) or one column
    /// (Vertical), in the order they were added. Each control is sized by a mode for its width
    /// and one for its height, and every control keeps LayoutMargin around it.
    /// </summary>
    public class LinearLayoutPanel : Panel
    {
        /// <summary>
        /// Fixed: the value in pixels. Percent: along the row or column, that percentage of the
        /// length left after the Fixed and SizeToContents controls and all margins; across it,
        /// that percentage of the panel. FillEvenly: along, an even share of what the others leave;
        /// across, the whole panel. SizeToContents: the control's preferred size. Only Fixed and
        /// Percent read the value.
        /// </summary>
        public enum LayoutModes
        {
            Fixed,
            Percent,
            FillEvenly,
            SizeToContents
        }

        private class LayoutEntry
        {
            public Control Control;
            public LayoutModes WidthMode;
            public int WidthValue;
            public LayoutModes HeightMode;
            public int HeightValue;
        }

        /// <summary>
        /// Lays the panel out whenever Windows Forms asks it to (resize, controls added, removed,
        /// shown or hidden), in place of docking and anchoring.
        /// </summary>
        private class LinearLayoutEngine : LayoutEngine
        {
            public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
            {
                ((LinearLayoutPanel)container).ArrangeControls();
                return false;
            }
        }

        private static readonly LinearLayoutEngine Engine = new LinearLayoutEngine();

        private readonly Orientation orientation;
        private readonly List<LayoutEntry> Entries = new List<LayoutEntry>();
        private Padding layoutMargin = new Padding(3);
        private bool wrap;

        /// <summary>
        /// Raised after every layout pass, once the controls have their new bounds.
        /// </summary>
        public event EventHandler LayoutRefreshed;

        public LinearLayoutPanel(Orientation Orientation)
        {
            orientation = Orientation;
        }

        public override LayoutEngine LayoutEngine
        {
            get { return Engine; }
        }

        /// <summary>
        /// Space kept around each control; the margins of neighbours add up. Negative values pull
        /// the controls outwards.
        /// </summary>
        public Padding LayoutMargin
        {
            get { return layoutMargin; }
            set
            {
                layoutMargin = value;
                PerformLayout();
            }
        }

        /// <summary>
        /// When true, a control that would run past the end of the row (or column) starts a new
        /// one beside it.
        /// </summary>
        public bool Wrap
        {
            get { return wrap; }
            set
            {
                wrap = value;
                PerformLayout();
            }
        }

        /// <summary>
        /// Adds the control after those already added. The first mode and value size its width,
        /// the second its height.
        /// </summary>
        public void AddControl(Control Control, LayoutModes WidthMode, int WidthValue, LayoutModes HeightMode, int HeightValue)
        {
            Entries.Add(new LayoutEntry
            {
                Control = Control,
                WidthMode = WidthMode,
                WidthValue = WidthValue,
                HeightMode = HeightMode,
                HeightValue = HeightValue
            });
            Controls.Add(Control);
        }

        public void RemoveControl(Control Control)
        {
            Controls.Remove(Control);
        }

        public void RefreshLayout()
        {
            PerformLayout();
        }

        /// <summary>
        /// Windows Forms lays the panel out before it reports the removal, so the layout is done
        /// again without the control.
        /// </summary>
        protected override void OnControlRemoved(ControlEventArgs e)
        {
            Entries.RemoveAll(entry => entry.Control == e.Control);
            base.OnControlRemoved(e);
            PerformLayout();
        }

        /// <summary>
        /// While the panel itself is hidden the controls' Visible reads false, so the layout is
        /// redone when the panel is shown.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
                PerformLayout();
        }

        private void ArrangeControls()
        {
            bool Horizontal = orientation == Orientation.Horizontal;
            Size Client = ClientSize;
            // Mono keeps the scroll bars inside the client area; the display rectangle leaves
            // them out, and is larger than the client area only by what scrolls out of sight.
            if (AutoScroll)
                Client = new Size(Math.Min(Client.Width, DisplayRectangle.Width), Math.Min(Client.Height, DisplayRectangle.Height));
            int Along = Horizontal ? Client.Width : Client.Height;
            int Across = Horizontal ? Client.Height : Client.Width;
            int MarginAlong = Horizontal ? layoutMargin.Horizontal : layoutMargin.Vertical;
            int MarginAcross = Horizontal ? layoutMargin.Vertical : layoutMargin.Horizontal;

            // Hidden controls take no room; while the panel is hidden all count.
            List<LayoutEntry> Shown = Entries.FindAll(entry => entry.Control.Visible || !Visible);

            // First pass: what the Fixed and SizeToContents controls and the margins take along.
            int Used = 0;
            int Fills = 0;
            foreach (LayoutEntry entry in Shown)
            {
                Used += MarginAlong;
                LayoutModes Mode = Horizontal ? entry.WidthMode : entry.HeightMode;
                if (Mode == LayoutModes.FillEvenly)
                    Fills++;
                else if (Mode != LayoutModes.Percent)
                    Used += SizeAlong(entry, Horizontal, 0);
            }
            int Remaining = Math.Max(0, Along - Used);
            int Percents = 0;
            foreach (LayoutEntry entry in Shown)
            {
                if ((Horizontal ? entry.WidthMode : entry.HeightMode) == LayoutModes.Percent)
                    Percents += SizeAlong(entry, Horizontal, Remaining);
            }
            int FillSize = Fills > 0 ? Math.Max(0, Remaining - Percents) / Fills : 0;

            // Second pass: place them.
            Point Origin = AutoScrollPosition;
            int Position = 0;
            int LineStart = 0;
            int LineDepth = 0;
            foreach (LayoutEntry entry in Shown)
            {
                LayoutModes ModeAlong = Horizontal ? entry.WidthMode : entry.HeightMode;
                int SizeA = ModeAlong == LayoutModes.FillEvenly ? FillSize : SizeAlong(entry, Horizontal, Remaining);
                int SizeC = SizeAcross(entry, Horizontal, Across - MarginAcross);

                if (wrap && Position > 0 && Position + MarginAlong + SizeA > Along)
                {
                    Position = 0;
                    LineStart += LineDepth;
                    LineDepth = 0;
                }

                int A = Position + (Horizontal ? layoutMargin.Left : layoutMargin.Top);
                int C = LineStart + (Horizontal ? layoutMargin.Top : layoutMargin.Left);
                if (Horizontal)
                    entry.Control.SetBounds(Origin.X + A, Origin.Y + C, SizeA, SizeC);
                else
                    entry.Control.SetBounds(Origin.X + C, Origin.Y + A, SizeC, SizeA);

                Position += MarginAlong + SizeA;
                LineDepth = Math.Max(LineDepth, MarginAcross + SizeC);
            }

            if (LayoutRefreshed != null)
                LayoutRefreshed(this, EventArgs.Empty);
        }

        /// <summary>
        /// The size along the row or column for every mode but FillEvenly; Percent takes its share
        /// of Remaining.
        /// </summary>
        private static int SizeAlong(LayoutEntry entry, bool Horizontal, int Remaining)
        {
            LayoutModes Mode = Horizontal ? entry.WidthMode : entry.HeightMode;
            int Value = Horizontal ? entry.WidthValue : entry.HeightValue;
            switch (Mode)
            {
                case LayoutModes.Fixed:
                    return Value;
                case LayoutModes.Percent:
                    return Remaining * Value / 100;
                case LayoutModes.SizeToContents:
                    Size Preferred = entry.Control.GetPreferredSize(Size.Empty);
                    return Horizontal ? Preferred.Width : Preferred.Height;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The size across the row or column; Available is the panel's depth less the margins.
        /// </summary>
        private static int SizeAcross(LayoutEntry entry, bool Horizontal, int Available)
        {
            LayoutModes Mode = Horizontal ? entry.HeightMode : entry.WidthMode;
            int Value = Horizontal ? entry.HeightValue : entry.WidthValue;
            switch (Mode)
            {
                case LayoutModes.Fixed:
                    return Value;
                case LayoutModes.Percent:
                    return Math.Max(0, Available * Value / 100);
                case LayoutModes.SizeToContents:
                    Size Preferred = entry.Control.GetPreferredSize(Size.Empty);
                    return Horizontal ? Preferred.Height : Preferred.Width;
                default:
                    return Math.Max(0, Available);
            }
        }
    }
}
