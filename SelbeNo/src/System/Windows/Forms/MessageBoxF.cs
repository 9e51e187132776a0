using System;

namespace System.Windows.Forms
{
    /// <summary>
    /// The program's modal message box; it waits for the answer and returns it.
    /// </summary>
    public static class MessageBoxF
    {
        public static DialogResult Show(string Text, string Caption, MessageBoxButtons Buttons, MessageBoxIcon Icon)
        {
            return MessageBox.Show(Text, Caption, Buttons, Icon);
        }

        public static DialogResult Show(string Text, string Caption, MessageBoxButtons Buttons, MessageBoxIcon Icon, MessageBoxDefaultButton DefaultButton)
        {
            return MessageBox.Show(Text, Caption, Buttons, Icon, DefaultButton);
        }
    }
}
