/*
 * Starts a new record from a dialog. Create shows the create form, seeded with the first list
 * entry and up to two prompt strings. It validates the first field and passes both trimmed fields
 * to CreateNew. CreateNew resets item navigation, fills and registers a new status record, stores
 * each field as a "Generic" option under its prompt, then reloads. The prompts pass between the
 * two methods through static fields, so a direct call to CreateNew uses whatever prompts the last
 * Create call stored.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SelbeNo.My;

namespace SelbeNo
{
    static class Retrieved
    {
        /// <summary>
        /// Prompt strings set by Create and read by CreateNew as option keys; they keep their
        /// values between calls.
        /// </summary>
        static string sQ1;
        static string sQ2;

        static public bool Create(List<string> cNew)
        {
            return Create(cNew, string.Empty, string.Empty);
        }

        static public bool Create(List<string> cNew, string Q1)
        {
            return Create(cNew, Q1, string.Empty);
        }

        static public bool Create(List<string> cNew, string Q1, string Q2)
        {
            // Show create form
            string sStockCode = string.Empty;
            // Only the first entry is used; a null or empty list leaves the stock code empty.
            if (cNew != null && cNew.Count > 0)
            {
                sStockCode = cNew[0].ToString();
            }

            sQ1 = Q1;
            sQ2 = Q2;
            if (My.MyProject.Forms.gfrmCreate.GetInfo(sQ1, sQ2, sStockCode, string.Empty) == DialogResult.Cancel)
            {
                return false;
            }

            string tmpInfo = My.MyProject.Forms.gfrmCreate.tb1.Text.Trim();
            // Validate may rewrite the value through ref, so the result is written back to the
            // text box on both paths and the form shows the corrected text.
            if (!GlobalInfo.Individual.Validate(ref tmpInfo))
            {
                My.MyProject.Forms.gfrmCreate.tb1.Text = tmpInfo;
                return false;
            }
            My.MyProject.Forms.gfrmCreate.tb1.Text = tmpInfo;

            return CreateNew(My.MyProject.Forms.gfrmCreate.tb1.Text.Trim(), My.MyProject.Forms.gfrmCreate.tb2.Text.Trim());
        }

        static public bool CreateNew(string sInfo1, string sInfo2)
        {
            GlobalInfo.Items.ResetNextItem();

            GlobalInfo.Status.Clear();
            GlobalInfo.Status.State = clsStatus.eState.eStateNew;
            GlobalInfo.Status.AutoID();
            GlobalInfo.Status.Company = GlobalInfo.Info.Company;
            GlobalInfo.Status.Extra = sInfo1;
            // Example: fields "A" and "B" give Extra "A/B"; an empty second field leaves just "A".
            if (!string.IsNullOrEmpty(sInfo2))
            {
                GlobalInfo.Status.Extra += "/" + sInfo2;
            }

            // If the status is not added, nothing else runs and the options are left as they were.
            if (!GlobalInfo.Status.AddIfNew())
            {
                return false;
            }

            GlobalInfo.Status.UpdateState = clsStatus.eState.eStateNew;

            GlobalInfo.Options.Clear();
            GlobalInfo.Options.ID = GlobalInfo.Status.ID;
            // An option is saved only when both its prompt and its value are non-empty.
            if (!string.IsNullOrEmpty(sQ1) && !string.IsNullOrEmpty(sInfo1))
            {
                GlobalInfo.Options.SaveOption("Generic", sQ1, sInfo1);
            }
            if (!string.IsNullOrEmpty(sQ2) && !string.IsNullOrEmpty(sInfo2))
            {
                GlobalInfo.Options.SaveOption("Generic", sQ2, sInfo2);
            }
            GlobalInfo.Individual.RetrieveAndLoad(string.Empty);
            return true;
        }
    }
}
