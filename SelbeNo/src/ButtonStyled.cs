/*
 * Draws a Windows Forms button as a rounded, bordered shape using the colors and sizes of a
 * ControlStyle, and falls back to stock button painting when styling is off or no style is set.
 * The constructor reads the global styling switch and the button style dictionary, then looks up
 * the "EnabledStyle" entry, again on every EnabledChanged. The mouse overrides keep hover and
 * pressed flags and invalidate the control. OnPaint reads those flags to pick fill and border,
 * clips the control's Region to the rounded path, then draws an optional image and the text. While
 * styling is on, outside BackColor and ForeColor writes are dropped so the style's colors stay.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace SelbeNo
{
    public class ButtonStyled : Button
    {
        /// <summary>
        /// The only dictionary key this button looks up; DefaultStyles stores its single entry
        /// under it.
        /// </summary>
        const string keyEnabledStyle = "EnabledStyle";

        /// <summary>
        /// Copied from the global switch once in the constructor, so a later change to the global
        /// does not reach existing buttons; when false, OnPaint uses the stock look and the color
        /// setters pass writes through.
        /// </summary>
        bool styleEnabled;

        /// <summary>
        /// Null until UpdateStyle finds the key; while null, OnPaint falls back to base painting.
        /// </summary>
        ControlStyle currentStyle;

        Dictionary<string, ControlStyle> styles;

        /// <summary>
        /// Pressed and hover flags set by the mouse overrides; OnPaint reads them to choose the
        /// fill and border.
        /// </summary>
        bool IsMouseDown = false;
        bool IsHovered = false;

        public ButtonStyled()
        {
            styleEnabled = GlobalInfo.gblUseControlStyling;
            styles = GlobalInfo.gblButtonStyles;

            // UpdateStyle looks up the same key whatever Enabled is, so this re-applies the same
            // style's colors rather than switching styles.
            this.EnabledChanged += (s, e) =>
            {
                UpdateStyle();
            };

            UpdateStyle();
        }

        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                // Writes are dropped while styling is on; the CurrentStyle setter writes
                // base.BackColor directly to get past this.
                if (!styleEnabled) base.BackColor = value;
            }
        }

        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                if (!styleEnabled) base.ForeColor = value;
            }
        }

        public string ImageName { get; set; }

        /// <summary>
        /// Places the text inside the border according to TextAlign. Near edges are offset by half
        /// of CornerRadius/4, by half of BorderWidth and by the matching Padding side, while a
        /// centered axis uses the rectangle's midpoint and ignores padding. The StringFormat
        /// alignments anchor the string's near, center or far side at that point. With radius 7 and
        /// width 2 on a rectangle at 0,0, TopLeft gives X = (int)(0.875 + 1 + Padding.Left).
        /// </summary>
        private void DrawText(Graphics g, RectangleF Rect)
        {
            float cornerRadius = currentStyle.CornerRadius / 4.0f;
            float borderWidth = currentStyle.BorderWidth / 2.0f;

            // Point has int coordinates, so each offset sum is truncated by the cast.
            Point Pos = new Point();
            // Alignment is left at its default Near in the Left cases, and LineAlignment is set in
            // every case.
            StringFormat SF = new StringFormat();

            switch (this.TextAlign)
            {
                case ContentAlignment.TopLeft:
                    {
                        Pos.X = (int)(Rect.X + (cornerRadius / 2) + borderWidth + Padding.Left);
                        Pos.Y = (int)(Rect.Y + (cornerRadius / 2) + borderWidth + Padding.Top);
                        SF.LineAlignment = StringAlignment.Near;
                        break;
                    }
                case ContentAlignment.TopCenter:
                    {

                        Pos.X = (int)(Rect.X + (Rect.Width / 2));
                        Pos.Y = (int)(Rect.Y + (cornerRadius / 2) + borderWidth + Padding.Top);
                        SF.LineAlignment = StringAlignment.Near;
                        SF.Alignment = StringAlignment.Center;
                        break;
                    }
                case ContentAlignment.TopRight:
                    {
                        Pos.X = (int)(Rect.X + Rect.Width - (cornerRadius / 2) - borderWidth - Padding.Right);
                        Pos.Y = (int)(Rect.Y + (cornerRadius / 2) + borderWidth + Padding.Top);
                        SF.LineAlignment = StringAlignment.Near;
                        SF.Alignment = StringAlignment.Far;
                        break;
                    }
                case ContentAlignment.MiddleLeft:
                    {
                        Pos.X = (int)(Rect.X + (cornerRadius / 2) + borderWidth + Padding.Left);
                        Pos.Y = (int)(Rect.Y + (Rect.Height / 2));
                        SF.LineAlignment = StringAlignment.Center;
                        break;
                    }
                case ContentAlignment.MiddleCenter:
                    {

                        Pos.X = (int)(Rect.X + (Rect.Width / 2));
                        Pos.Y = (int)(Rect.Y + (Rect.Height / 2));
                        SF.LineAlignment = StringAlignment.Center;
                        SF.Alignment = StringAlignment.Center;
                        break;
                    }
                case ContentAlignment.MiddleRight:
                    {
                        Pos.X = (int)(Rect.X + Rect.Width - (cornerRadius / 2) - borderWidth - Padding.Right);
                        Pos.Y = (int)(Rect.Y + (Rect.Height / 2));
                        SF.LineAlignment = StringAlignment.Center;
                        SF.Alignment = StringAlignment.Far;
                        break;
                    }
                case ContentAlignment.BottomLeft:
                    {
                        Pos.X = (int)(Rect.X + (cornerRadius / 2) + borderWidth + Padding.Left);
                        Pos.Y = (int)(Rect.Y + Rect.Height - (cornerRadius / 2) - borderWidth - Padding.Bottom);
                        SF.LineAlignment = StringAlignment.Far;
                        break;
                    }
                case ContentAlignment.BottomCenter:
                    {

                        Pos.X = (int)(Rect.X + (Rect.Width / 2));
                        Pos.Y = (int)(Rect.Y + Rect.Height - (cornerRadius / 2) - borderWidth - Padding.Bottom);
                        SF.LineAlignment = StringAlignment.Far;
                        SF.Alignment = StringAlignment.Center;
                        break;
                    }
                case ContentAlignment.BottomRight:
                    {
                        Pos.X = (int)(Rect.X + Rect.Width - (cornerRadius / 2) - borderWidth - Padding.Right);
                        Pos.Y = (int)(Rect.Y + Rect.Height - (cornerRadius / 2) - borderWidth - Padding.Bottom);
                        SF.LineAlignment = StringAlignment.Far;
                        SF.Alignment = StringAlignment.Far;
                        break;
                    }
            }

            // Uses the base ForeColor, which CurrentStyle set from the style; the brush is
            // disposed after the draw.
            using (Brush Fore = new SolidBrush(this.ForeColor))
                g.DrawString(this.Text, this.Font, Fore, Pos, SF);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Falls back to the standard Button painting when styling is off or no style has been
            // found.
            if ((currentStyle == null) || (!styleEnabled))
            {
                base.OnPaint(e);
                return;
            }

            // Arc size is scaled from CornerRadius; the default 7.0 gives (int)10.5 = 10.
            int radius = (int)(currentStyle.CornerRadius * 1.5);

            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

            // Covers the whole control from 0,0 in client coordinates; the Region built from its
            // rounded path clips the window so the corners outside the arcs are not shown.
            RectangleF Rect = new RectangleF(0, 0, Width, Height);

            // Get the rounding points

            GraphicsPath roundPath = GetRoundPath(Rect, radius, 0);

            // Set Rect region

            this.Region = new Region(roundPath);

            // Set background color

            Color backColor = GlobalInfo.ChangeColorBrightness(currentStyle.BackColor, 0.35f);
            
            // Pressed and hovered both fill with the color from ChangeColorBrightness; only the
            // idle state uses the style's BackColor as it is.
            if (IsMouseDown)
            {
                using (Brush GraphicsBrush = new SolidBrush(backColor))
                {
                    e.Graphics.FillPath(GraphicsBrush, roundPath);
                }
            }
            else if (IsHovered)
            {
                using (Brush GraphicsBrush = new SolidBrush(backColor))
                {
                    e.Graphics.FillPath(GraphicsBrush, roundPath);
                }
            }
            else
            {
                using (Brush GraphicsBrush = new SolidBrush(currentStyle.BackColor))
                {
                    e.Graphics.FillPath(GraphicsBrush, roundPath);
                }
            }

            GraphicsPath Path;
            Pen Drawing;

            // A pressed button with a border color gets a pen 2 wider and a path inset by that
            // width, so the border looks thicker while held; hover and idle use the style's width
            // unchanged.
            if (IsMouseDown && !currentStyle.BorderColor.IsEmpty)
            {
                Path = GetRoundPath(Rect, radius, currentStyle.BorderWidth + 2);
                Drawing = new Pen(currentStyle.BorderColor, currentStyle.BorderWidth + 2);
            }
            else if (IsHovered && this.Enabled)
            {
                Path = GetRoundPath(Rect, radius, currentStyle.BorderWidth);
                Drawing = new Pen(currentStyle.BorderColor, currentStyle.BorderWidth);
            }
            else
            {
                Path = GetRoundPath(Rect, radius, currentStyle.BorderWidth);
                Drawing = new Pen(currentStyle.BorderColor, currentStyle.BorderWidth);
            }

            using (Drawing)
            {
                // Inset keeps the stroke inside the path instead of centering it on the path.
                Drawing.Alignment = PenAlignment.Inset;

                // A zero-width pen is skipped, so a style with BorderWidth 0 draws no border
                // except in the pressed branch, which adds 2.
                if (Drawing.Width > 0.0f)
                    e.Graphics.DrawPath(Drawing, Path);
            }

            // The image gets the mirrored alignment from Reversed so it sits opposite the text,
            // and it is drawn before the text so the text lands on top.
            if (ImageName != null)
            {
                ImageFactory.Paint(this, new VectorPaintEventArgs(e, ImageName, false) { ContentAlignment = Reversed() });
            }

            DrawText(e.Graphics, Rect);
        }

        /// <summary>
        /// Mirrors TextAlign: left and right swap in the top, middle and bottom rows, top center
        /// and bottom center swap, and middle center or any other value maps to MiddleCenter.
        /// </summary>
        private ContentAlignment Reversed()
        {
            switch (TextAlign)
            {
                case ContentAlignment.TopLeft:
                    return ContentAlignment.TopRight;
                case ContentAlignment.TopCenter:
                    return ContentAlignment.BottomCenter;
                case ContentAlignment.TopRight:
                    return ContentAlignment.TopLeft;
                case ContentAlignment.MiddleLeft:
                    return ContentAlignment.MiddleRight;
                case ContentAlignment.MiddleCenter:
                    return ContentAlignment.MiddleCenter;
                case ContentAlignment.MiddleRight:
                    return ContentAlignment.MiddleLeft;
                case ContentAlignment.BottomLeft:
                    return ContentAlignment.BottomRight;
                case ContentAlignment.BottomCenter:
                    return ContentAlignment.TopCenter;
                case ContentAlignment.BottomRight:
                    return ContentAlignment.BottomLeft;
                default:
                    return ContentAlignment.MiddleCenter;
            }
        }

        /// <summary>
        /// Builds a closed rounded rectangle inset by half of width on each side, so a pen of that
        /// width fits inside. The arc size is capped at the smaller side, reduced by width and kept
        /// at least 1. For example, a 75x23 button with radius 10 and width 2 gives min(10, 23) - 2
        /// = 8, with 8x8 arcs starting at offset 1. AddArc takes the size as the ellipse's bounding
        /// box, so each corner curve spans 4 pixels.
        /// </summary>
        private GraphicsPath GetRoundPath(RectangleF Rect, int radius, float width)
        {
            radius = (int)Math.Max(Math.Min(radius, Math.Min(Rect.Width, Rect.Height)) - width, 1);
            float r2 = radius / 2f;
            float w2 = width / 2f;

            GraphicsPath GraPath = new GraphicsPath();
            GraPath.AddArc(Rect.X + w2, Rect.Y + w2, radius, radius, 180, 90);
            GraPath.AddArc(Rect.X + Rect.Width - radius - w2, Rect.Y + w2, radius, radius, 270, 90);
            GraPath.AddArc(Rect.X + Rect.Width - w2 - radius, Rect.Y + Rect.Height - w2 - radius, radius, radius, 0, 90);
            GraPath.AddArc(Rect.X + w2, Rect.Y - w2 + Rect.Height - radius, radius, radius, 90, 90);
            // Closes the left edge from the end of the bottom-left arc up to the start of the
            // top-left arc, r2 in from each corner.
            GraPath.AddLine(Rect.X + w2, Rect.Y + Rect.Height - r2 - w2, Rect.X + w2, Rect.Y + r2 + w2);

            return GraPath;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // Each mouse override changes a flag and invalidates so that OnPaint redraws with the
            // new state.
            IsHovered = true;
            this.Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            IsHovered = false;
            // Also clears the pressed flag, so leaving while the button is held does not keep the
            // pressed look.
            IsMouseDown = false;
            this.Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            IsMouseDown = true;
            this.Invalidate();
            base.OnMouseDown(mevent);
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            IsMouseDown = false;
            this.Invalidate();
            base.OnMouseUp(mevent);
        }

        /// <summary>
        /// Write-only. It stores the style and, while styling is on, copies its colors to the base
        /// properties, getting past the overrides that drop writes; any exception here is
        /// swallowed.
        /// </summary>
        internal ControlStyle CurrentStyle
        {
            set
            {
                currentStyle = value;
                if (styleEnabled)
                {
                    try
                    {
                        // The getter returns base values, so an unchanged color causes no set.
                        if (BackColor != value.BackColor)
                        {
                            base.BackColor = value.BackColor;
                        }
                        if (ForeColor != value.ForeColor)
                        {
                            base.ForeColor = value.ForeColor;
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new single-entry dictionary under the enabled key: ButtonFace fill, a border
        /// made from the global background passed through ChangeColorBrightness with -0.35, width
        /// 2, radius 7 and ControlText text.
        /// </summary>
        internal static Dictionary<string, ControlStyle> DefaultStyles()
        {
            Color ltBackColor = GlobalInfo.gblBackColor;

            Color ltEnabledBackColor = SystemColors.ButtonFace;

            Color ltEnabledBorderColor = GlobalInfo.ChangeColorBrightness(ltBackColor, -0.35f);

            return new Dictionary<string, ControlStyle>()
            {
                {keyEnabledStyle , new ControlStyle(){ BackColor = ltEnabledBackColor, BorderColor = ltEnabledBorderColor, BorderStyle =  BorderStyle.FixedSingle, BorderWidth = 2, CornerRadius=7.0f, ForeColor = SystemColors.ControlText}},
            };
        }

        /// <summary>
        /// Does nothing when the dictionary is missing or lacks the key, and currentStyle keeps its
        /// old value.
        /// </summary>
        private void UpdateStyle()
        {
            if ((styles != null) && (styles.ContainsKey(keyEnabledStyle)))
            {
                CurrentStyle = styles[keyEnabledStyle];
            }
        }
    }
}
