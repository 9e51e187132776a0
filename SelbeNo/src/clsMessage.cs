/*
 * Wraps an optional gcntlMsg control that shows two message lines. While a control is attached,
 * the setters and show calls update it, marshalling to its thread when InvokeRequired; with none
 * attached they only keep the main text and counter. HideMessage clears the control's lines, the
 * stored text and the Reverse flag.
 */
using System;
using System.Windows.Forms;

namespace SelbeNo
{
    public class clsMessage
    {
        private delegate void CallShow();

        private gcntlMsg cMsg;
        /// <summary>
        /// True while a control is attached; the display methods check it before touching the
        /// control.
        /// </summary>
        private bool bMsg;

        public gcntlMsg Msg
        {
            set
            {
                if (value == null)
                {
                    cMsg = null;
                    bMsg = false;
                }
                else
                {
                    cMsg = value;
                    bMsg = true;
                }

            }
        }

        /// <summary>
        /// When true, Message writes to the control's second line and Message2 to its first;
        /// HideMessage sets it back to false.
        /// </summary>
        public bool Reverse = false;

        public void DisableMessage()
        {
            cMsg = null;
            bMsg = false;
        }

        public bool NoMessage
        {
            get { return cMsg.NoMessage; }
        }

        private string sMsg = string.Empty;
        private string saveMsg = string.Empty;

        private int lMsgCount = 0;

        public string Message
        {

            set
            {
                sMsg = value;
                // A new message restarts the counter used by IncrementMessage.
                lMsgCount = 0;
                if (bMsg)
                {
                    if (Reverse)
                    {
                        cMsg.Message2 = value;
                    }
                    else
                    {
                        // In normal order, a new main message clears the second line; in reverse
                        // order the other line is kept.
                        cMsg.Message = value;
                        cMsg.Message2 = string.Empty;
                    }
                    // Refreshes on the control's own thread when called from another thread.
                    if (cMsg.InvokeRequired)
                        cMsg.InvokeRefresh();
                    else
                        cMsg.Refresh();
                }
            }
        }

        public string Message2
        {
            set
            {
                if (bMsg)
                {
                    if (Reverse)
                    {
                        cMsg.Message = value;
                    }
                    else
                    {
                        cMsg.Message2 = value;
                    }
                    if (cMsg.InvokeRequired)
                        cMsg.InvokeRefresh();
                    else
                        cMsg.Refresh();
                }
            }
        }

        public void SaveMessage()
        {
            saveMsg = sMsg;
        }

        /// <summary>
        /// Goes through the Message setter, so the counter restarts and the control is refreshed.
        /// </summary>
        public void RestoreMessage()
        {
            this.Message = saveMsg;
        }

        public void IncrementMessage()
        {
            lMsgCount++;
            if (bMsg)
            {
                // Appends the count to the stored text, e.g. Loading becomes Loading -3 after
                // three calls; no refresh is requested here.
                cMsg.Message = sMsg + " -" + lMsgCount.ToString();
            }
        }

        public void MessageXofY(string NewMessage, int X, int Y)
        {
            MessageXofY(NewMessage, X, Y, 0);
        }

        /// <summary>
        /// Sets up a standard translated message in the format "msg - X/Y (Trys)"
        /// </summary>
        /// <param name="X">Current X Index</param>
        /// <param name="Y">Most Y</param>
        /// <param name="Trys">Number of trys.</param>
        public void MessageXofY(string NewMessage, int X, int Y, int Trys)
        {
            string sMessage = GlobalInfo.Translation.Translate(NewMessage);
            sMessage += " - {0}/{1}";
            if (Trys > 1)
            {
                sMessage += " ({2})";
            }
            // For example, Loading, 3, 10, 2 gives Loading - 3/10 (2) after translation. A Y of 0
            // or less shows ?, and a try count of 1 or less is left out.
            string sTotal = "?";
            if (Y > 0)
            {
                sTotal = Y.ToString();
            }
            this.Message = string.Format(sMessage, X, sTotal, Trys);
        }

        public void FormatMessage(string NewMessage, params object[] arg)
        {
            this.Message = string.Format(GlobalInfo.Translation.Translate(NewMessage), arg);
        }

        public void ShowMessage(string NewMessage, params object[] arg)
        {
            FormatMessage(NewMessage, arg);
            ShowMessage();
        }

        public void ShowMessage(string NewMessage, int Counter)
        {
            if (Counter != 0)
            {
                // The count gets group separators inside brackets, e.g. 1234 gives (1,234) in an
                // English culture; a count of zero adds nothing.
                this.Message = NewMessage + " " + Counter.ToString("(#,###)");
            }
            else
            {
                this.Message = NewMessage;
            }
            ShowMessage();
        }

        public void ShowMessage(string NewMessage)
        {
            this.Message = NewMessage;
            ShowMessage();
        }

        public void ShowMessage()
        {
            if (bMsg)
            {
                if (cMsg.InvokeRequired)
                    cMsg.InvokeShow();
                else
                    cMsg.Show();
            }
        }

        public void HideMessage()
        {
            // Any error while hiding is ignored; Reverse and the stored text reset only when a
            // control is attached.
            try
            {
                if (bMsg)
                {
                    cMsg.Hide();
                    Reverse = false;
                    cMsg.Message = string.Empty;
                    cMsg.Message2 = string.Empty;
                    sMsg = string.Empty;
                }
            }
            catch { }
        }
    }

}
