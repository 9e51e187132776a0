using System;
using System.Globalization;
using System.Windows.Forms;

namespace SelbeNo
{
    /// <summary>
    /// On-screen numeric keypad of the quantity and ID panels. It builds the entry digit by digit,
    /// holds back an entry over the maximum, and reports each change; the panels show ToString.
    /// </summary>
    public class gcntlNumbers : UserControl
    {
        /// <summary>
        /// Checked: the entry may not exceed Maximum. UseMaximum: the same, but a Maximum of 0
        /// sets no limit. UseCheckQuantity: the keypad sets no limit; the quantity is checked
        /// against the line once accepted (clsItem.CheckQuantity).
        /// </summary>
        public enum eMaxType
        {
            Checked,
            UseCheckQuantity,
            UseMaximum
        }

        public delegate void AcceptedEventHandler();
        public event AcceptedEventHandler Accepted;

        public delegate void CancelledEventHandler();
        public event CancelledEventHandler Cancelled;

        public delegate void ChangedEventHandler();
        public event ChangedEventHandler Changed;

        public delegate void OverMaximumEventHandler();
        public event OverMaximumEventHandler OverMaximum;

        private string sEntry = string.Empty;
        private decimal dValue;
        private bool bDecimals;
        // Set by Reset, so the first key replaces the starting value instead of adding to it.
        private bool bNewEntry;

        public eMaxType MaxType { get; set; }

        public decimal Maximum { get; set; }

        /// <summary>
        /// When true, zeros typed at the start are kept (ID numbers); otherwise a leading zero is
        /// replaced by the next digit.
        /// </summary>
        public bool LeadingZeros { get; set; }

        /// <summary>
        /// The value entered; setting it shows that value without raising Changed.
        /// </summary>
        public decimal Value
        {
            get { return dValue; }
            set
            {
                dValue = value;
                sEntry = value == 0 ? string.Empty : value.ToString("G29", CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// The entry as typed, for the panel's text box; empty when nothing is entered.
        /// </summary>
        public new string ToString
        {
            get { return sEntry; }
        }

        public gcntlNumbers()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lets the decimal key add a decimal separator, until the next Reset.
        /// </summary>
        public void AllowDecimals()
        {
            bDecimals = true;
        }

        /// <summary>
        /// Starts a new entry showing InitialValue (nothing for 0), with decimals off.
        /// </summary>
        public void Reset(decimal InitialValue = 0)
        {
            Value = InitialValue;
            bDecimals = false;
            bNewEntry = true;
            OnChanged();
        }

        public void ProcessNumber(int Number)
        {
            string sNew = bNewEntry ? string.Empty : sEntry;
            // Without LeadingZeros a lone 0 is replaced, so 0 then 7 gives 7.
            if (!LeadingZeros && sNew == "0")
                sNew = string.Empty;
            sNew += Number.ToString(CultureInfo.InvariantCulture);
            SetEntry(sNew);
        }

        public void ProcessDecimal()
        {
            if (!bDecimals)
                return;
            string Separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            string sNew = bNewEntry ? string.Empty : sEntry;
            if (sNew.Contains(Separator))
                return;
            if (sNew.Length == 0)
                sNew = "0";
            SetEntry(sNew + Separator);
        }

        public void Backspace()
        {
            bNewEntry = false;
            if (sEntry.Length == 0)
                return;
            SetEntry(sEntry.Substring(0, sEntry.Length - 1));
        }

        public void Accept()
        {
            if (Accepted != null)
                Accepted();
        }

        /// <summary>
        /// Takes the new entry unless its value is over the maximum, in which case OverMaximum is
        /// raised and the entry stays as it was.
        /// </summary>
        private void SetEntry(string sNew)
        {
            decimal dNew = 0;
            if (sNew.Length > 0 && sNew != "-")
                dNew = decimal.Parse(sNew, NumberStyles.Number, CultureInfo.CurrentCulture);
            if (OverLimit(dNew))
            {
                if (OverMaximum != null)
                    OverMaximum();
                return;
            }
            sEntry = sNew;
            dValue = dNew;
            bNewEntry = false;
            OnChanged();
        }

        private bool OverLimit(decimal dNew)
        {
            switch (MaxType)
            {
                case eMaxType.Checked:
                    return dNew > Maximum;
                case eMaxType.UseMaximum:
                    return Maximum > 0 && dNew > Maximum;
                default:
                    return false;
            }
        }

        private void OnChanged()
        {
            if (Changed != null)
                Changed();
        }

        private void Key_Click(object sender, EventArgs e)
        {
            Button Key = (Button)sender;
            switch ((string)Key.Tag)
            {
                case ".":
                    ProcessDecimal();
                    break;
                case "Back":
                    Backspace();
                    break;
                case "Enter":
                    Accept();
                    break;
                case "Cancel":
                    if (Cancelled != null)
                        Cancelled();
                    break;
                default:
                    ProcessNumber(Convert.ToInt32(Key.Tag));
                    break;
            }
        }

        /// <summary>
        /// Four rows of keys: 7 8 9 Back, 4 5 6 Cancel, 1 2 3 Enter, then a wide 0 and the decimal
        /// key, with Enter reaching down beside them.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            AddKey("7", "7", 0, 0, 1, 1);
            AddKey("8", "8", 1, 0, 1, 1);
            AddKey("9", "9", 2, 0, 1, 1);
            AddKey("Back", "←", 3, 0, 1, 1);
            AddKey("4", "4", 0, 1, 1, 1);
            AddKey("5", "5", 1, 1, 1, 1);
            AddKey("6", "6", 2, 1, 1, 1);
            AddKey("Cancel", GlobalInfo.Translation.Translate(R.gcCancel), 3, 1, 1, 1);
            AddKey("1", "1", 0, 2, 1, 1);
            AddKey("2", "2", 1, 2, 1, 1);
            AddKey("3", "3", 2, 2, 1, 1);
            AddKey("Enter", GlobalInfo.Translation.Translate(R.gcEnter), 3, 2, 1, 2);
            AddKey("0", "0", 0, 3, 2, 1);
            AddKey(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, 2, 3, 1, 1);
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Name = "gcntlNumbers";
            this.Size = new System.Drawing.Size(224, 112);
            Window.ScaleControl(this);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Keys sit on a 56 by 28 pixel grid with 2 pixels between them.
        /// </summary>
        private void AddKey(string Tag, string Text, int Column, int Row, int Columns, int Rows)
        {
            Button Key = new Button();
            Key.Name = "btn" + Tag;
            Key.Tag = Tag;
            Key.Text = Text;
            Key.TabStop = false;
            Key.BackColor = System.Drawing.SystemColors.Control;
            Key.Location = new System.Drawing.Point(Column * 56 + 1, Row * 28 + 1);
            Key.Size = new System.Drawing.Size(Columns * 56 - 2, Rows * 28 - 2);
            Key.Click += Key_Click;
            this.Controls.Add(Key);
        }
    }
}
