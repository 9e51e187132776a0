using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelbeNo.myControls;

namespace SelbeNo
{
    /// <summary>
    /// One prompt of a gfrmInputMany: a label and an entry box of the given field type. The form
    /// checks every item before any is accepted; then each item's accept action gets its text, in
    /// the order the items were added. On cancel each item's cancel action runs.
    /// </summary>
    public class gfrmInputManyItem
    {
        /// <summary>
        /// Checks the entered text; setting Cancel keeps the form open on this item. It is not
        /// called for an empty entry that is not required.
        /// </summary>
        public Action<string, CancelEventArgs> OnValidate;

        /// <summary>
        /// Checks, and may rewrite, the entry box itself; it runs before OnValidate.
        /// </summary>
        public Action<TextBoxStyled, CancelEventArgs> OnValidateTB;

        internal string Prompt;
        internal bool Required;
        internal string Default;
        internal eFieldType FieldType;
        internal Action<string> OnAccept;
        internal Action OnCancel;
        internal myTextbox tbEntry;

        public gfrmInputManyItem(string prompt, bool required, string defaultValue, eFieldType fieldType, Action<string> onAccept, Action onCancel = null)
        {
            Prompt = prompt;
            Required = required;
            Default = defaultValue ?? string.Empty;
            FieldType = fieldType;
            OnAccept = onAccept;
            OnCancel = onCancel;
        }

        /// <summary>
        /// Builds the row of this item, height ht: the prompt on the left, the entry on the right.
        /// </summary>
        internal virtual LinearLayoutPanel CreateRow(int ht)
        {
            LinearLayoutPanel llRow = new LinearLayoutPanel(Orientation.Horizontal) { BackColor = GlobalInfo.gblBackColor };
            Label lblPrompt = new Label();
            lblPrompt.Text = GlobalInfo.Translation.Translate(Prompt) + " :";
            lblPrompt.TextAlign = ContentAlignment.MiddleLeft;
            lblPrompt.BackColor = Color.Transparent;
            lblPrompt.Font = System.Drawing.Scaling.Scaled(lblPrompt.Font);

            tbEntry = new myTextbox(FieldType);
            tbEntry.Text = Default;

            llRow.AddControl(lblPrompt, LinearLayoutPanel.LayoutModes.Percent, 40, LinearLayoutPanel.LayoutModes.Fixed, ht);
            AddEntry(llRow, ht);
            return llRow;
        }

        internal virtual void AddEntry(LinearLayoutPanel llRow, int ht)
        {
            llRow.AddControl(tbEntry, LinearLayoutPanel.LayoutModes.Percent, 60, LinearLayoutPanel.LayoutModes.Fixed, ht);
        }

        /// <summary>
        /// OnValidateTB first, then the required check, then OnValidate. A failure marks the box
        /// and returns false.
        /// </summary>
        internal bool Check()
        {
            CancelEventArgs e = new CancelEventArgs();
            if (OnValidateTB != null)
                OnValidateTB(tbEntry, e);
            if (!e.Cancel && tbEntry.Text.Trim().Length == 0)
            {
                if (Required)
                {
                    Window.mBoxError(GlobalInfo.Translation.Translate(Prompt) + " Required", GlobalInfo.gblSystemName);
                    e.Cancel = true;
                }
            }
            else if (!e.Cancel && OnValidate != null)
            {
                OnValidate(tbEntry.Text, e);
            }
            tbEntry.IsValid = !e.Cancel;
            return !e.Cancel;
        }

        internal void Accept()
        {
            if (OnAccept != null)
                OnAccept(tbEntry.Text);
        }

        internal void Cancel()
        {
            if (OnCancel != null)
                OnCancel();
        }
    }
}
