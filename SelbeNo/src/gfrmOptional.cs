using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SelbeNo
{
    /// <summary>
    /// The document's optional questions (GlobalInfo.Options' optional items, which a document
    /// asks for as it loads), asked when the items screen closes. Each answer is stored as the
    /// document's generic value of that question.
    /// </summary>
    public class gfrmOptional : gfrmInputMany
    {
        public gfrmOptional() : base(null, "Optional Information", null, null)
        {
            Name = "gfrmOptional";
        }

        /// <summary>
        /// Asks the questions, each starting from its stored answer. The owner, which hides itself
        /// while the questions are open, is shown again before ok or cancel runs.
        /// </summary>
        public void ShowDialogAsync(Action ok, Action cancel, Form owner)
        {
            OwnerForm = owner.Visible ? owner : null;
            OnAccept = delegate ()
            {
                owner.Show();
                if (ok != null)
                    ok();
            };
            OnCancel = delegate ()
            {
                owner.Show();
                if (cancel != null)
                    cancel();
            };

            Items.Clear();
            for (int Item = 1; Item <= GlobalInfo.Options.OptionalCount; Item++)
            {
                int Number = Item;
                clsOptions.tOptional Optional = GlobalInfo.Options.OptionalItem(Item);
                gfrmInputManyItem Question = new gfrmInputManyItem(Optional.Prompt, Optional.Required, GlobalInfo.Options.GetGeneric(Item), eFieldType.Other,
                    delegate (string inputString)
                    {
                        // An integer question left empty keeps its stored number.
                        if (inputString.Length == 0 && Optional.Type == clsOptions.eCodeType.eCTInteger)
                            return;
                        GlobalInfo.Options.SetGeneric(Number, inputString);
                    });
                // SetGeneric stores a number for an integer question, so only whole numbers pass.
                if (Optional.Type == clsOptions.eCodeType.eCTInteger)
                {
                    Question.OnValidate = delegate (string inputString, CancelEventArgs e)
                    {
                        if (!GlobalInfo.TryParseInt32(inputString))
                        {
                            Window.mBoxError("Invalid " + Optional.Prompt, GlobalInfo.gblSystemName);
                            e.Cancel = true;
                        }
                    };
                }
                else if (Optional.Type == clsOptions.eCodeType.eCTDate)
                {
                    Question.OnValidate = delegate (string inputString, CancelEventArgs e)
                    {
                        DateTime Date;
                        if (!DateTime.TryParse(inputString, out Date))
                        {
                            Window.mBoxError("Invalid " + Optional.Prompt, GlobalInfo.gblSystemName);
                            e.Cancel = true;
                        }
                    };
                }
                Items.Add(Question);
            }
            Show();
        }
    }
}
