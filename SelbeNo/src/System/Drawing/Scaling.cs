/*
 * Extension methods rescale points, sizes, padding and fonts by the global display settings:
 * points, sizes and padding multiply each axis by its own factor, while fonts use a single
 * multiplier. The int casts truncate results to whole pixels.
 */
using SelbeNo;

namespace System.Drawing
{
    public static class Scaling
    {
        public static Point Scaled(this Point point)
        {
            // The int cast truncates toward zero, e.g. X 7 at width factor 1.5 gives 10.5, stored
            // as 10.
            return new Point((int)(point.X * GlobalInfo.gblDisplayFactor.Width), (int)(point.Y * GlobalInfo.gblDisplayFactor.Height));
        }

        public static Size Scaled(this Size size)
        {
            return new Size(
                (int)(size.Width * GlobalInfo.gblDisplayFactor.Width),
                (int)(size.Height * GlobalInfo.gblDisplayFactor.Height));
        }

        public static Font Scaled(this Font font)
        {
            // Every call returns a new Font in Regular style, so bold or italic on the input is
            // not carried over.
            return new Font(font.Name, Convert.ToSingle(font.Size * (float)GlobalInfo.gblDisplayMultiplier), System.Drawing.FontStyle.Regular);
        }

        public static System.Windows.Forms.Padding Scaled(this System.Windows.Forms.Padding padding)
        {
            // While the active form is in wide mode the scale factor is left out (see IWideMode).
            IWideMode wide = System.Windows.Forms.Form.ActiveForm as IWideMode;
            // When no form is active, the cast yields null and the padding is scaled.
            if (wide != null && wide.WideMode)
                return padding;
            return new System.Windows.Forms.Padding(
                (int)(padding.Left * GlobalInfo.gblDisplayFactor.Width),
                (int)(padding.Top * GlobalInfo.gblDisplayFactor.Height),
                (int)(padding.Right * GlobalInfo.gblDisplayFactor.Width),
                (int)(padding.Bottom * GlobalInfo.gblDisplayFactor.Height));
        }
    }
}
