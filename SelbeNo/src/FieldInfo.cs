/*
 * Holds the settings for one input field at a time (a control-name suffix, a label message and a
 * width) in static state shared across the program. Setting FieldType or calling Setup first loads
 * the defaults for that field type through SetFieldInfo, and Setup then applies any non-empty
 * overrides. SetupLabel and SetupTextBox read that shared state to name, place and size a label
 * and an entry box, scaled by the global display factors. Call Setup before the control methods,
 * because a later Setup replaces the state used by any following control setup.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SelbeNo
{
    /// <summary>
    /// Every member is static, so only one field's settings exist at any moment.
    /// </summary>
    class FieldInfo
    {
        private static eFieldType tFieldType;
        private static string tName = string.Empty;
        private static string tMsg = string.Empty;
        private static int tWidth = 0;

        public static eFieldType FieldType
        {
            get { return tFieldType; }
            // Assigning a type resets Name, Msg and Width to that type's defaults, discarding any
            // values set before.
            set { tFieldType = value; SetFieldInfo(); }
        }
        public static string Name
        {
            get { return tName; }
            set { tName = value; }
        }
        public static string Msg
        {
            get { return tMsg; }
            set { tMsg = value; }
        }
        public static int Width
        {
            get { return tWidth; }
            set { tWidth = value; }
        }

        /// <summary>
        /// These overloads pass empty strings and zero, which the full Setup treats as "keep the
        /// default".
        /// </summary>
        public static void Setup(eFieldType FieldType)
        {
            Setup(FieldType, string.Empty, string.Empty, 0);
        }
        public static void Setup(eFieldType FieldType, string Name)
        {
            Setup(FieldType, Name, string.Empty, 0);
        }
        public static void Setup(eFieldType FieldType, string Name, string Message)
        {
            Setup(FieldType, Name, Message, 0);
        }
        public static void Setup(eFieldType FieldType, string Name, string Message, int Width)
        {
            // Defaults are loaded first so the overrides below win. Name and Message must not be
            // null, because their Length is read.
            tFieldType = FieldType;
            SetFieldInfo();

            if (Name.Length > 0)
            {
                tName = Name;
            }
            if (Message.Length > 0)
            {
                tMsg = Message;
                // A custom message gets a trailing colon to match the built-in ones. For example,
                // Setup(Quantity, "", "Qty", 0) keeps Name "Qty" and the default width, and sets
                // Msg to "Qty:".
                if (!tMsg.EndsWith(":")) { tMsg += ":"; }
            }
            if (Width > 0)
            {
                tWidth = Width;
            }
        }

        /// <summary>
        /// The label is a read-only, borderless TextBox with no tab stop, showing the translated
        /// message. At a width factor of 1.5 it sits at x 3 and is 112 pixels wide.
        /// </summary>
        public static void SetupLabel(ref TextBox lbl)
        {
            lbl.Name = "lbl" + tName;
            lbl.Text = GlobalInfo.Translation.Translate(tMsg);
            lbl.Location = new Point((int)(2.0f * GlobalInfo.gblDisplayFactor.Width), 0);
            lbl.Size = new Size((int)(75.0f * GlobalInfo.gblDisplayFactor.Width), (int)(18.0f * GlobalInfo.gblDisplayFactor.Height));
            lbl.Enabled = true;
            lbl.TabStop = false;
            lbl.BorderStyle = BorderStyle.None;
            lbl.ReadOnly = true;
            lbl.BackColor = GlobalInfo.gblBackColor;
            // The font is rebuilt only when the multiplier is not 1, so an 8pt font at 1.25
            // becomes 10pt regular.
            if (GlobalInfo.gblDisplayMultiplier != 1.0m) { lbl.Font = new Font(lbl.Font.Name, Convert.ToSingle(lbl.Font.Size * (float)GlobalInfo.gblDisplayMultiplier), FontStyle.Regular); }
        }
        public static void SetupTextBox(TextBox tb)
        {
            tb.Name = "tb" + tName;
            // The x position of 80 starts the box just past the label's right edge (2 + 75 = 77),
            // with both values scaled by the same factor.
            tb.Location = new Point((int)(80.0f * GlobalInfo.gblDisplayFactor.Width), 0);
            tb.Size = new Size((int)(tWidth * GlobalInfo.gblDisplayFactor.Width), (int)(20.0f * GlobalInfo.gblDisplayFactor.Height));
            if (GlobalInfo.gblDisplayMultiplier != 1.0m) { tb.Font = new Font(tb.Font.Name, Convert.ToSingle((float)(tb.Font.Size * (float)GlobalInfo.gblDisplayMultiplier)), FontStyle.Regular); }
        }
        /// <summary>
        /// Unlike the TextBox overload, this one leaves the font unchanged.
        /// </summary>
        public static void SetupTextBox(ref myControls.StockTextBox tb)
        {
            tb.Name = "tb" + tName;
            tb.Location = new Point((int)(80.0f * GlobalInfo.gblDisplayFactor.Width), 0);
            tb.Size = new Size((int)(tWidth * GlobalInfo.gblDisplayFactor.Width), (int)(20.0f * GlobalInfo.gblDisplayFactor.Height));
        }

        private static void SetFieldInfo()
        {
            // The property returns tFieldType, so this switch sees the value assigned just before
            // the call.
            switch (FieldType)
            {
                case eFieldType.Warehouse:
                    tName = "Whse";
                    tMsg = "Warehouse:";
                    // Some types get a wider box when the version value in GlobalInfo.Info is at
                    // least 7.0. Warehouse, for example, is 120 wide from 7.0 on and 40 below it.
                    if (GlobalInfo.Info.SYSPROVersion >= 7.0m)
                    { tWidth = 120; }
                    else
                    { tWidth = 40; }
                    break;
                case eFieldType.PO:
                    tName = "PO";
                    tMsg = "PO:";
                    if (GlobalInfo.Info.SYSPROVersion >= 7.0m)
                    { tWidth = 120; }
                    else
                    { tWidth = 70; }
                    break;
                case eFieldType.SO:
                    tName = "SO";
                    tMsg = "Order:";
                    if (GlobalInfo.Info.SYSPROVersion >= 7.0m)
                    { tWidth = 120; }
                    else
                    { tWidth = 70; }
                    break;
                case eFieldType.Job:
                    tName = "Job";
                    tMsg = "Job:";
                    tWidth = 120;
                    break;
                case eFieldType.StockCode:
                    tName = "Stock";
                    tMsg = "Stock Code:";
                    tWidth = 120;
                    break;
                case eFieldType.Quantity:
                    tName = "Qty";
                    tMsg = "Quantity:";
                    // Quantity width follows the LongQty flag rather than the version.
                    if (GlobalInfo.Info.LongQty)
                    { tWidth = 120; }
                    else
                    { tWidth = 50; }
                    break;
                case eFieldType.Bin:
                    tName = "Bin";
                    tMsg = "Bin:";
                    if (GlobalInfo.Info.SYSPROVersion >= 7.0m)
                    { tWidth = 120; }
                    else
                    { tWidth = 60; }
                    break;
                case eFieldType.Lot:
                    tName = "Lot";
                    tMsg = "Lot:";
                    tWidth = 120;
                    break;
                case eFieldType.Serial:
                    tName = "Serial";
                    tMsg = "Serial:";
                    tWidth = 120;
                    break;
                case eFieldType.Notation:
                    tName = "Note";
                    tMsg = "Notation:";
                    tWidth = 120;
                    break;
                case eFieldType.Reference:
                    tName = "Ref";
                    tMsg = "Reference:";
                    tWidth = 100;
                    break;
                case eFieldType.InspectionRef:
                    // This shares the "Reference:" label with Reference, but the distinct name
                    // keeps its control names apart.
                    tName = "IRef";
                    tMsg = "Reference:";
                    tWidth = 100;
                    break;
                case eFieldType.Operation:
                    tName = "Operation";
                    tMsg = "Operation:";
                    tWidth = 50;
                    break;
                case eFieldType.Shipment:
                    tName = "Shp";
                    tMsg = "Shipment:";
                    tWidth = 100;
                    break;
                case eFieldType.Issue:
                    tName = "Issue";
                    tMsg = "Issue:";
                    tWidth = 100;
                    break;
                case eFieldType.Plate:
                    tName = "LP";
                    tMsg = "Plate:";
                    tWidth = 130;
                    break;
                case eFieldType.ParentPlate:
                    tName = "LPParent";
                    tMsg = "Parent Plate:";
                    tWidth = 130;
                    break;
                case eFieldType.Dispatch:
                    tName = "MDN";
                    tMsg = "Dispatch:";
                    tWidth = 120;
                    break;
                case eFieldType.Line:
                    tName = "Line";
                    tMsg = "Line:";
                    tWidth = 80;
                    break;
                // Unlisted types blank Name and Msg, so their controls are named just "lbl" and
                // "tb" unless Setup supplies a name.
                default:
                    tName = string.Empty;
                    tMsg = string.Empty;
                    tWidth = 100;
                    break;
            }
        }
    }
}
