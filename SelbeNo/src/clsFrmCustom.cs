/*
 * A DirectForm whose input boxes are built at load time from one CustomForm definition:
 * (int)GlobalInfo.gblProgram minus 1000 picks it. Construction hooks Load, and frm_Load runs
 * StartLoad, LoadFields and EndLoad; LoadFields creates tbFields, which Clear and PerformPost
 * iterate. PerformPost checks required boxes, adds every box's text to Post under its field name
 * and runs the form's Function. After a successful post only non-sticky boxes are cleared, so
 * sticky values carry over to the next entry.
 */
using System;
using System.Collections.Generic;
using SelbeNo.myControls;

namespace SelbeNo
{
	class clsFrmCustom : DirectForm
    {
        private List<myTextbox> tbFields;
        private CustomForm lclForm;
        private int iForm;

        override internal void SetupForm()
        {
            cChain.SetupForm(gclsInfo.eProgram.eCustom1);

            Clear();
        }

        override internal void Clear()
        {
            Clear(true);
        }

        override internal void Clear(bool ClearAll)
        {
            Post.Clear();
            ClearStock = true;

            base.Clear(ClearAll);
            foreach (myTextbox tb in tbFields)
            {
                // ClearAll empties every box; a partial clear keeps boxes marked Sticky.
                if (ClearAll || tb.Persistence != myTextbox.ePersistence.Sticky) tb.Clear();
            }

            cChain.SetFirstFocus(true);
        }

        public override bool PerformPost()
        {

            Post.Clear();

            //Populate all fields
            foreach (myTextbox tb in tbFields)
            {
                // The first empty required box stops the post before anything is sent. Example:
                // caption "Lot:" gives "Required field 'Lot'".
                if (tb.Required && tb.Empty)
                {
                    Window.mBoxError("Required field '" + tb.Caption.TrimEnd(':') + "'");
                    return false;
                }
                // Tag holds the field's Name, which becomes the key for the posted value.
                Post.AddExtra(tb.Tag.ToString(), tb.Text);
            }

            ScriptResponse = Post.PerformAction(Post.ScriptAction.None, "Posting " + lclForm.Title, lclForm.Function);
            // A false result leaves the entered values in place for correction.
            if (!CheckScriptResponse(ScriptResponse)) return false;

            // A partial clear, so sticky fields keep their values.
            Clear(false);
            return true;
        }

        /// <summary>
        /// Success, Notice and EndPost mean the form's function went through (a notice is shown);
        /// any other answer is shown as the post's error and the entry stays.
        /// </summary>
        private bool CheckScriptResponse(Post.ScriptActionResponse Response)
        {
            switch (Response)
            {
                case Post.ScriptActionResponse.Success:
                    return true;
                case Post.ScriptActionResponse.Notice:
                case Post.ScriptActionResponse.EndPost:
                    // A notice box appears only when Post supplied a message.
                    if (Post.ErrorMessage.Length > 0)
                        Window.mBox(Post.ErrorMessage, lclForm.Title);
                    return true;
                default:
                    Window.mBoxPostError(this, string.Empty, lclForm.Title);
                    return false;
            }
        }

        internal override void frm_Activated(object sender, EventArgs e)
        {
            base.frm_Activated(sender, e);
        }

        private void LoadFields()
        {
            // Example: a program value of 1002 selects Forms[2], the third definition; an index
            // outside the list throws.
            iForm = (int)GlobalInfo.gblProgram - 1000;
            lclForm = GlobalInfo.gblCustomForms.Forms[iForm];

            tbFields = new List<myTextbox>();
            Text = lclForm.Title;

            foreach (Field f in lclForm.Fields)
            {
                myTextbox tb = cChain.CreateTB(eFieldType.Other, f.Name, f.Prompt);
                tb.Required = f.Required;
                tb.Tag = f.Name;

                if (f.Sticky)
                {
                    tb.Persistence = myTextbox.ePersistence.Sticky;
                }

                tbFields.Add(tb);
            }
            // The definition's AutoPost flag is passed to the chain.
            cChain.AutoPost = lclForm.AutoPost;
        }

        private void frm_Load(object sender, EventArgs e)
        {
            // If StartLoad fails, no fields are built and EndLoad is not called.
            if (!StartLoad()) return;
            LoadFields();
            EndLoad();
        }

        public clsFrmCustom() : base(gclsInfo.eProgram.eCustom1)
        {
            this.Load += new System.EventHandler(frm_Load);
            Start("CustomForm", "CustomForm");
        }
    }
}
