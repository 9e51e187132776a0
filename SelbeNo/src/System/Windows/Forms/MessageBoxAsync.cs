using System;

namespace System.Windows.Forms
{
    /// <summary>
    /// A message box that does not hold up its caller: Show returns at once, the box opens once
    /// the current event has finished, and the answer runs one of the actions.
    /// </summary>
    public static class MessageBoxAsync
    {
        /// <summary>
        /// Yes or OK runs OnYesOk, No runs OnNo, and any other answer (Cancel) runs OnCancel. A null
        /// action does nothing.
        /// </summary>
        public static void Show(string Text, string Caption, MessageBoxButtons Buttons, MessageBoxIcon Icon, MessageBoxDefaultButton DefaultButton, Action OnYesOk, Action OnCancel = null, Action OnNo = null)
        {
            SharedOS.RunUiDelayed(delegate ()
            {
                switch (MessageBoxF.Show(Text, Caption, Buttons, Icon, DefaultButton))
                {
                    case DialogResult.Yes:
                    case DialogResult.OK:
                        if (OnYesOk != null)
                            OnYesOk();
                        break;
                    case DialogResult.No:
                        if (OnNo != null)
                            OnNo();
                        break;
                    default:
                        if (OnCancel != null)
                            OnCancel();
                        break;
                }
            }, 0);
        }
    }
}
