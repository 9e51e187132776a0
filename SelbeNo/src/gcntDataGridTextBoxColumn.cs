using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelbeNo
{
    /// <summary>
    /// Text column that sets apart the rows whose value holds AltFlag: the part after the flag is
    /// shown behind AltPrefix, on AltBackColor. The stock code column of a kit uses it, whose
    /// child rows read "parent code, flag, own code" so that they sort under their parent.
    /// </summary>
    public class gcntDataGridTextBoxColumn : DataGridTextBoxColumn
    {
        public char AltFlag { get; set; }

        public string AltPrefix { get; set; } = string.Empty;

        public Color AltBackColor { get; set; } = Color.Empty;

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            object Value = GetColumnValueAtRow(source, rowNum);
            string Text = (Value == null || Value is DBNull) ? string.Empty : Value.ToString();
            int Flag = AltFlag == '\0' ? -1 : Text.IndexOf(AltFlag);
            if (Flag < 0)
            {
                base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
                return;
            }
            // A selected row keeps the selection colour.
            if (DataGridTableStyle.DataGrid.IsSelected(rowNum) || AltBackColor.IsEmpty)
            {
                PaintText(g, bounds, AltPrefix + Text.Substring(Flag + 1), backBrush, foreBrush, alignToRight);
                return;
            }
            using (Brush AltBrush = new SolidBrush(AltBackColor))
            {
                PaintText(g, bounds, AltPrefix + Text.Substring(Flag + 1), AltBrush, foreBrush, alignToRight);
            }
        }
    }
}
