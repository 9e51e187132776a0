/*
 * Fills a label template, read from a .lbl file under Resources, with the current stock code,
 * description, quantity, ticket, employee and time, then writes the result to a .txt file in the
 * temp directory. GenerateLabel runs OpenLabel, TranslateLabel and OutputLabel in that order and
 * stops at the first failure. The steps pass the label name and text through static fields, so a
 * later call replaces both.
 */
#region

using System;
using System.IO;

#endregion

namespace SelbeNo
{
    internal static class mdlPrinting
    {
        private static string lclLabel;
        private static string lblText;
        /// <summary>
        /// The port is read from settings on the first output and then kept for later calls.
        /// </summary>
        private static string lclPort;

        public static bool GenerateLabel(string Label)
        {
            lclLabel = Label;

            if (!OpenLabel())
            {
                return false;
            }

            if (!TranslateLabel())
            {
                return false;
            }

            return OutputLabel();
        }

        private static bool OpenLabel()
        {
            // The template path is SystemDir, Resources, the label name and .lbl. A missing file
            // returns false with no message, unlike a read error.
            var LabelName = gmdlMain.SystemDir + "Resources" + Path.DirectorySeparatorChar + lclLabel + ".lbl";
            if (!File.Exists(LabelName))
            {
                return false;
            }
            try
            {
                lblText = string.Empty;
                using (var LabelFile = File.OpenText(LabelName))
                {
                    lblText = LabelFile.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                Window.mBoxError("Unable to open or read label control file\r" + e.Message);
                return false;
            }

            return true;
        }

        private static bool TranslateLabel()
        {
            // Values come from Post, StockLookup and Info; TranslateOne leaves a placeholder in
            // place when its value is empty.
            TranslateOne("StockCode", Post.StockCode);
            TranslateOne("Description", GlobalInfo.StockLookup.Description);
            TranslateOne("Quantity", Post.Quantity.ToString());
            TranslateOne("Ticket", Post.Ticket);
            TranslateOne("Employee", GlobalInfo.Info.Employee);
            TranslateOne("LongDate", DateTime.Now.ToString());
            return true;
        }

        /// <summary>
        /// Replaces every case-insensitive match of a less-than sign plus the token, together with
        /// the one character after it. Example: with the token Ticket, a template entry written
        /// &lt;TICKET&gt; becomes the ticket value, and its closing &gt; is removed as well. An
        /// empty token or replacement changes nothing.
        /// </summary>
        private static void TranslateOne(string Token, string Replacement)
        {
            if (string.IsNullOrEmpty(Token))
            {
                return;
            }
            if (string.IsNullOrEmpty(Replacement))
            {
                return;
            }
            var TokenStart = "<" + Token.ToLower();
            var TokenAt = lblText.ToLower().IndexOf(TokenStart);
            while (TokenAt != -1)
            {
                lblText = lblText.Substring(0, TokenAt) + Replacement + lblText.Substring(TokenAt + TokenStart.Length + 1);
                TokenAt = lblText.ToLower().IndexOf(TokenStart);
            }
        }

        private static bool OutputLabel()
        {
            if (string.IsNullOrEmpty(lclPort))
            {
                lclPort = GlobalInfo.Info.FindInfoString("PrinterPort", string.Empty, gclsInfo.eProgram.eUnknown).Trim();
            }

            // Print to file
            try
            {
                // WriteAllText replaces any earlier file with the same label name.
                File.WriteAllText(gmdlMain.TempDir + lclLabel + ".txt", lblText);
            }
            catch (Exception e)
            {
                Window.mBoxError("Unable to write label file\r" + e.Message);
                return false;
            }
            return true;
        }
    }
}
