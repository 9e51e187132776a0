/*
 * A text box that switches among enabled, disabled, focus and error styles and draws its own
 * single-line border in the chosen style's color. Enable, focus, validation and IsValid changes
 * all call UpdateStyle. UpdateStyle picks a style by priority and hands it to CurrentStyle, which
 * copies the colors and border style to the base control and paints the border. WndProc repaints
 * that border after each WM_PAINT the base control handles. Outside BackColor and ForeColor writes
 * are carried into the stored styles, so a color set in code survives later style switches.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SelbeNo
{
    public class TextBoxStyled:TextBox
    {
        /// <summary>
        /// Style keys; a key missing from styles falls back to the built-in default of the same
        /// name.
        /// </summary>
        const string keyEnabledStyle = "EnabledStyle";
        const string keyDisabledStyle = "DisabledStyle";
        const string keyFocusStyle = "FocusStyle";
        const string keyErrorStyle = "ErrorStyle";
        
        bool styleEnabled;

        ControlStyle currentStyle;

        Dictionary<string, ControlStyle> styles;

        #region win32
        [DllImport("user32", EntryPoint = "GetWindowDC")]
        private static extern IntPtr GetWindowDC(IntPtr hwnd);
        private const int WM_PAINT = 0xF;

        /// <summary>
        /// Border width of the style being replaced, recorded by UpdateStyle; PaintBoarders uses it
        /// once to paint over a wider old border, then resets it to 0.
        /// </summary>
        int previousBorderWidth;

        #endregion

        bool isValid = true;

        /// <summary>
        /// Set while UpdateStyle runs so that the color setters do not rewrite the stored styles
        /// during that time.
        /// </summary>
        bool inUpdateStyle;

        public TextBoxStyled(): base()
        {
            styleEnabled = GlobalInfo.gblUseControlStyling;
            styles = GlobalInfo.gblTextBoxStyles;

            EnabledChanged +=(s,e)=>
            {
                UpdateStyle(false);
            };

            // Gaining focus forces the focus style; losing focus and validation go back to the
            // non-focused choice.
            GotFocus += (s, e) =>
            {
                UpdateStyle(true);
            };

            LostFocus += (s, e) =>
            {
                UpdateStyle(false);
            };

            Validated +=(s,e)=>
            {
                UpdateStyle(false);
            };

            UpdateStyle(false);
        }

        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                // Outside UpdateStyle, every stored style whose BackColor equals the color now
                // shown takes the new value. With the default styles, setting yellow while white
                // is shown turns the enabled, focus and error styles yellow and leaves the
                // GrayText disabled style alone.
                if (!inUpdateStyle && styles != null)
                {
                    foreach (string name in styles.Keys)
                    {
                        ControlStyle style = styles[name];
                        if (style.BackColor == base.BackColor)
                        {
                            style.BackColor = value;
                        }
                    }
                }
                base.BackColor = value;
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
                if (!inUpdateStyle && styles != null)
                {
                    foreach (string name in styles.Keys)
                    {
                        ControlStyle style = styles[name];

                        if (style.ForeColor == base.ForeColor)
                        {
                            style.ForeColor = value;
                        }
                    }
                }
                base.ForeColor = value;
            }
        }

        public bool IsValid
        {
            get { return isValid; }
            // Re-evaluates the style with focus not forced; false selects the error style while
            // the box is enabled.
            set
            {
                isValid = value;
                UpdateStyle(false);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // Base processing runs first, so the custom border is drawn over the control's own
            // painting.
            base.WndProc(ref m);
            
            if (currentStyle == null)
            {
                return;
            }

            // Only a FixedSingle style with a nonzero width and a non-empty border color gets a
            // custom border.
            if (currentStyle.BorderStyle != BorderStyle.FixedSingle || currentStyle.BorderWidth == 0 || currentStyle.BorderColor == Color.Empty)
            {
                return;
            }

            if (m.Msg == WM_PAINT)
            {
                PaintBoarders();
            }
        }

        /// <summary>
        /// Draws on the client area through CreateGraphics; the rectangle is one pixel shorter than
        /// the client height.
        /// </summary>
        private void PaintBoarders()
        {
            using (Graphics g = this.CreateGraphics())
            {
                g.SmoothingMode = SmoothingMode.HighSpeed;
                g.PixelOffsetMode = PixelOffsetMode.HighSpeed;
                g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

                int borderWidth = currentStyle.BorderWidth;

                // When the new border is narrower, the old width is first overdrawn in the style's
                // BackColor so no strip of the old border color remains; going from 3 to 1 paints
                // over 3 pixels, then draws 1.
                if ((previousBorderWidth != 0) && (previousBorderWidth > borderWidth))
                {
                    ControlPaint.DrawBorder(g, new Rectangle(0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height - 1), currentStyle.BackColor, previousBorderWidth, ButtonBorderStyle.Solid, currentStyle.BackColor, previousBorderWidth, ButtonBorderStyle.Solid, currentStyle.BackColor, previousBorderWidth, ButtonBorderStyle.Solid, currentStyle.BackColor, previousBorderWidth, ButtonBorderStyle.Solid);

                }

                // Cleared so that the erase pass happens only on the first paint after a style
                // change.
                previousBorderWidth = 0;

                ControlPaint.DrawBorder(g, new Rectangle(0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height - 1), currentStyle.BorderColor, borderWidth, ButtonBorderStyle.Solid, currentStyle.BorderColor, borderWidth, ButtonBorderStyle.Solid, currentStyle.BorderColor, borderWidth, ButtonBorderStyle.Solid, currentStyle.BorderColor, borderWidth, ButtonBorderStyle.Solid);
            }
        }

        /// <summary>
        /// Write-only. It copies colors through base to avoid the setters' style rewrite, applies
        /// BorderStyle, then paints the border at once rather than waiting for WM_PAINT; exceptions
        /// are swallowed.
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
                        if (BackColor != value.BackColor)
                        {
                            base.BackColor = value.BackColor;
                        }
                        if (ForeColor != value.ForeColor)
                        {
                            base.ForeColor = value.ForeColor;
                        }
                        if (BorderStyle != value.BorderStyle)
                        {
                            BorderStyle = value.BorderStyle;
                        }
                        PaintBoarders();
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Creates new objects on every call; all four keep the constructor's width 1 and radius 7.
        /// Enabled is white with ControlText and the global background as border, disabled uses
        /// GrayText, and focus and error differ from enabled only by green and red borders.
        /// </summary>
        internal static Dictionary<string, ControlStyle> DefaultStyles()
        {
            Color ltBackColor = GlobalInfo.gblBackColor;
            Color ltForeColor = Color.White;

            Color ltEnabledBackColor = ltForeColor;
            Color ltEnabledForeColor = SystemColors.ControlText;
            Color ltEnabledBorderColor = ltBackColor;

            Color ltDisabledBackColor = SystemColors.GrayText;
            Color ltDisabledForeColor = SystemColors.ControlText;
            Color ltDisabledBorderColor = SystemColors.GrayText;

            Color ltFocusBackColor = ltEnabledBackColor;
            Color ltFocusBorderColor = Color.Green;

            Color ltErrorBackColor = ltEnabledBackColor;
            Color ltErrorBorderColor = Color.Red;
            return new Dictionary<string, ControlStyle>()
            {
                {keyEnabledStyle , new ControlStyle(){ BackColor = ltEnabledBackColor, BorderColor = ltEnabledBorderColor, ForeColor = ltEnabledForeColor, BorderStyle = BorderStyle.FixedSingle}},
                {keyDisabledStyle , new ControlStyle(){ BackColor = ltDisabledBackColor, BorderColor = ltDisabledBorderColor, ForeColor = ltDisabledForeColor, BorderStyle = BorderStyle.FixedSingle}},
                {keyFocusStyle , new ControlStyle(){ BackColor = ltFocusBackColor, BorderColor = ltFocusBorderColor, ForeColor = ltEnabledForeColor, BorderStyle = BorderStyle.FixedSingle}},
                {keyErrorStyle , new ControlStyle(){ BackColor = ltErrorBackColor, BorderColor = ltErrorBorderColor, ForeColor = ltEnabledForeColor, BorderStyle = BorderStyle.FixedSingle}},
            };
        }
                

        /// <summary>
        /// Priority: disabled wins, then error when IsValid is false, then focus when forced, else
        /// enabled. Does nothing when styles is null, so currentStyle stays null and WndProc draws
        /// no custom border.
        /// </summary>
        private void UpdateStyle(bool forceFocusedStyle)
        {
            if (styles != null)
            {
                inUpdateStyle = true;
                try
                {
                    if (currentStyle != null)
                    {
                        // Captured before the switch so that PaintBoarders can erase a wider
                        // previous border.
                        previousBorderWidth = currentStyle.BorderWidth;
                    }
                    if (this.Enabled)
                    {
                        if (isValid)
                        {
                            if (forceFocusedStyle)
                            {
                                CurrentStyle = getStyle(keyFocusStyle);
                            }
                            else
                            {
                                CurrentStyle = getStyle(keyEnabledStyle);
                            }
                        }
                        else
                        {
                            CurrentStyle = getStyle(keyErrorStyle);
                        }
                    }
                    else
                    {
                        CurrentStyle = getStyle(keyDisabledStyle);
                    }
                }
                finally
                {
                    inUpdateStyle = false;
                }

            }

        }

        /// <summary>
        /// Missing keys are served from a newly built DefaultStyles dictionary, so those objects
        /// are not in styles and the color setters never update them; an unknown name gets the
        /// default enabled style.
        /// </summary>
        private ControlStyle getStyle(string styleName)
        {
            if (styles.ContainsKey(styleName))
            {
                return styles[styleName];
            }
            else
            {
                Dictionary<string, ControlStyle> defaultStyles = DefaultStyles();
                if (defaultStyles.ContainsKey(styleName))
                {
                    return defaultStyles[styleName];
                }
                else
                {
                    return defaultStyles[keyEnabledStyle];
                }
            }
        }
    }
}
