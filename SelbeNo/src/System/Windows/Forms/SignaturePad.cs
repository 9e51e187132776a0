using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace System.Windows.Forms
{
    /// <summary>
    /// Area the signature is written on with the pointer: each press starts a stroke that follows
    /// the pointer until it is released.
    /// </summary>
    public class SignaturePad : Control
    {
        private readonly List<List<Point>> Strokes = new List<List<Point>>();
        private List<Point> CurrentStroke;
        private int PointCount;

        /// <summary>
        /// Raised when the number of points written reaches PointLimit, and when clearing takes it
        /// back below; NewIndex carries the number of points.
        /// </summary>
        public event ListChangedEventHandler LimitCrossed;

        public SignaturePad()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
            ForeColor = Color.Black;
            StrokeWidth = 1F;
        }

        /// <summary>
        /// Number of points that makes a signature.
        /// </summary>
        public int PointLimit { get; set; }

        public float StrokeWidth { get; set; }

        /// <summary>
        /// Removes every stroke; Repaint redraws the empty pad at once.
        /// </summary>
        public void Clear(bool Repaint)
        {
            int OldCount = PointCount;
            Strokes.Clear();
            CurrentStroke = null;
            PointCount = 0;
            if (OldCount >= PointLimit && PointLimit > 0)
                OnLimitCrossed(new ListChangedEventArgs(ListChangedType.Reset, 0));
            if (Repaint)
                Invalidate();
        }

        /// <summary>
        /// The signature drawn on the pad's background, at the pad's size.
        /// </summary>
        public Bitmap GetImage()
        {
            Bitmap Signature = new Bitmap(Math.Max(1, ClientSize.Width), Math.Max(1, ClientSize.Height));
            using (Graphics g = Graphics.FromImage(Signature))
            {
                g.Clear(BackColor);
                DrawStrokes(g);
            }
            return Signature;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawStrokes(e.Graphics);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
                return;
            CurrentStroke = new List<Point>();
            Strokes.Add(CurrentStroke);
            AddPoint(e.Location);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (CurrentStroke != null && e.Button == MouseButtons.Left)
                AddPoint(e.Location);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            CurrentStroke = null;
        }

        protected virtual void OnLimitCrossed(ListChangedEventArgs e)
        {
            if (LimitCrossed != null)
                LimitCrossed(this, e);
        }

        private void AddPoint(Point Location)
        {
            CurrentStroke.Add(Location);
            PointCount++;
            Invalidate();
            if (PointCount == PointLimit)
                OnLimitCrossed(new ListChangedEventArgs(ListChangedType.ItemAdded, PointCount));
        }

        private void DrawStrokes(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (Pen Ink = new Pen(ForeColor, StrokeWidth))
            using (Brush Dot = new SolidBrush(ForeColor))
            {
                Ink.StartCap = LineCap.Round;
                Ink.EndCap = LineCap.Round;
                Ink.LineJoin = LineJoin.Round;
                foreach (List<Point> Stroke in Strokes)
                {
                    // A single point (a tap) is drawn as a dot.
                    if (Stroke.Count == 1)
                        g.FillEllipse(Dot, Stroke[0].X - StrokeWidth / 2, Stroke[0].Y - StrokeWidth / 2, StrokeWidth, StrokeWidth);
                    else if (Stroke.Count > 1)
                        g.DrawLines(Ink, Stroke.ToArray());
                }
            }
        }
    }
}
