/*
 * Records answers to configured release questions for a shipment and posts the release. Load
 * builds one question box per configuration entry Q00001, Q00002 and so on. A shipment lookup
 * checks its status and pre-fills boxes from the shipment header by each question's location code.
 * PerformPost sends the non-display-only answers as XML notation. SetShipment lets another form
 * open this one on a given shipment and have it close with OK after one successful post.
 */
using System;
using System.Windows.Forms;


namespace SelbeNo
{
    class clsFrmShipmentRelease : SelbeNo.DirectForm
    {
        private SelbeNo.myControls.myTextbox tbShipment;
        /// <summary>
        /// Cleared with the rest of the form in Clear.
        /// </summary>
        private gfrmSignature frmSignature;

        AskQueryClass AskQuery = new AskQueryClass();
        string sLastShipment = string.Empty;
        /// <summary>
        /// Shipment passed in by SetShipment, consumed and looked up on the next activation.
        /// </summary>
        string sNextShipment = string.Empty;
        /// <summary>
        /// Set by SetShipment; after one successful post the form closes with DialogResult.OK and
        /// the flag resets.
        /// </summary>
        bool bOnePost = false;
        /// <summary>
        /// When set, the next Clear call only resets this flag and leaves the screen unchanged.
        /// </summary>
        bool bNoClear = false;
        System.Collections.Generic.List<ReleaseQuestion> Questions = new System.Collections.Generic.List<ReleaseQuestion>();

        bool bStatusOpen;
        bool bStatusWaiting;
        bool bStatusLoaded;

        /// <summary>
        /// A struct, so foreach yields copies; writing Quest.tb.Text still updates the screen
        /// because tb is a reference to the box.
        /// </summary>
        internal struct ReleaseQuestion
        {
            internal int Counter;
            internal string Line;
            internal string Question;
            internal string Location;
            internal bool Required;
            internal bool DisplayOnly;
            internal SelbeNo.myControls.myTextbox tb;
        }


        public clsFrmShipmentRelease()
            : base(gclsInfo.eProgram.eShipRelease)
        {
            Load += new System.EventHandler(frm_Load);
            Start("ShipmentRelease", "Shipment Release");
        }


        void frm_Load(System.Object sender, System.EventArgs e)
        {
            if (!StartLoad()) { return; }
            frmSignature = new gfrmSignature();

            bStatusOpen = GlobalInfo.Info.IsYes("StatusOpen", EProgram);
            bStatusWaiting = GlobalInfo.Info.IsYes("StatusWaiting", EProgram);
            bStatusLoaded = GlobalInfo.Info.IsYes("StatusLoaded", EProgram);

            tbShipment = cChain.CreateTB(eFieldType.Shipment, "Shipment", "Shipment:");
            cChain.MoveAfterDirectScan = true;

            int i = 1;
            string sLine = string.Empty;
            string sQuestion = string.Empty;
            string sLocation = string.Empty;
            bool bDisplayOnly = false;
            bool bRequired = false;
            int Index = 0;
            bool bNo = false;
            // Builds keys by padding the counter to five digits, e.g. 7 gives "Q00007", and stops
            // at the first number with no Question entry. The Question entry supplies Required,
            // the Line entry supplies DisplayOnly, and the Location entry's flag is discarded.
            for (; GlobalInfo.Info.FindAllInfo(("Q" + i.ToString().PadLeft(5, '0')), "Question", EProgram, ref sQuestion, ref Index, ref bRequired); i++)
            {
                GlobalInfo.Info.FindAllInfo(("Q" + i.ToString().PadLeft(5, '0')), "Line", EProgram, ref sLine, ref Index, ref bDisplayOnly);
                GlobalInfo.Info.FindAllInfo(("Q" + i.ToString().PadLeft(5, '0')), "Location", EProgram, ref sLocation, ref Index, ref bNo);
                clsFrmShipmentRelease.ReleaseQuestion Quest = new clsFrmShipmentRelease.ReleaseQuestion();
                Quest.Counter = i;
                Quest.Line = sLine;
                Quest.Question = sQuestion;
                Quest.Location = sLocation;
                Quest.DisplayOnly = bDisplayOnly;
                Quest.Required = bRequired;
                SelbeNo.myControls.myTextbox tb = new SelbeNo.myControls.myTextbox();
                tb = cChain.CreateTB(eFieldType.Other, Quest.Line, Quest.Question);
                if (bDisplayOnly)
                {
                    tb.Enabled = false;
                    tb.BackColor = System.Drawing.Color.LightGray;
                }
                Quest.tb = tb;
                Questions.Add(Quest);
            }

            this.Controls.Add(cChain.AddButtons());
            cChain.Validate += new ControlChain.ValidateEventHandler(HandleValidate);

            EndLoad();

            frm_Activated(sender, e);
        }


        /// <summary>
        /// Looks up a shipment passed by SetShipment once, then forgets it so later activations do
        /// not repeat it.
        /// </summary>
        internal override void frm_Activated(object sender, EventArgs e)
        {
            base.frm_Activated(sender, e);
            if (!string.IsNullOrEmpty(sNextShipment))
            {
                tbShipment.Text = sNextShipment;
                sNextShipment = string.Empty;
                LookupShipment();
            }
        }


        internal override void Clear()
        {
            Clear(true);
        }
        internal override void Clear(bool ClearAll)
        {
            if (bNoClear)
            {
                bNoClear = false;
                return;
            }

            base.Clear(ClearAll);

            tbShipment.Clear();
            sLastShipment = string.Empty;

            foreach (ReleaseQuestion Quest in Questions)
            {
                Quest.tb.Clear();
            }
            frmSignature.Clear();
        }


        /// <summary>
        /// Required answers are checked before display-only ones are skipped, so a required
        /// display-only question must have been filled by the lookup. Answers that are display-only
        /// or empty are not sent.
        /// </summary>
        public override bool PerformPost()
        {
            Post.Clear();

            if (!gmdlChecks.CheckShipment(tbShipment))
            {
                return false;
            }

            GlobalInfo.gblMessage.ShowMessage("Releasing shipment");

            gclsXML XML = new gclsXML();

            foreach (ReleaseQuestion Quest in Questions)
            {
                if (Quest.Required && string.IsNullOrEmpty(Quest.tb.Text))
                {
                    Window.mBoxError(Quest.Question + " required!");
                    return false;
                }

                if (!Quest.DisplayOnly && !string.IsNullOrEmpty(Quest.tb.Text))
                {
                    XML.AddLevel("Question");
                    XML.AddTag("Line", Quest.Line);
                    XML.AddTag("Response", Quest.tb.Text);
                    XML.EndLevel();
                }
            }

            Post.Notation = XML.XMLString;
            Post.PerformEDISRB();
            if (Window.mBoxPostError())
            {
                return false;
            }

            Clear(true);

            // Closing with OK ends the modal dialog opened by the loading form.
            if (bOnePost)
            {
                bOnePost = false;
                DialogResult = DialogResult.OK;
                Close();
            }

            return true;
        }


        public void HandleValidate(string Name, ref bool Cancel)
        {
            if (this.Name != gmdlMain.CurrentForm)
            {
                return;
            }

            bool ValidateResult = Cancel;
            if (Name == "tbShipment")
            {
                if (!gmdlChecks.CheckShipment(tbShipment))
                {
                    ValidateResult = true;
                }
                else
                {
                    ValidateResult = !LookupShipment();
                }
            }
            Cancel = ValidateResult;
        }


        /// <summary>
        /// sLastShipment is emptied before querying, so a failed lookup does not leave the old
        /// shipment counted as checked.
        /// </summary>
        bool LookupShipment()
        {
            if (tbShipment.Text == sLastShipment)
            {
                return true;
            }

            GlobalInfo.gblMessage.ShowMessage("Checking Shipment...");

            sLastShipment = string.Empty;

            AskQuery.IncludeOptions.Add("Addresses", "No");
            AskQuery.IncludeOptions.Add("Orders", "No");
            AskQuery.IncludeOptions.Add("Tares", "No");
            AskQuery.IncludeOptions.Add("Packs", "No");
            AskQuery.IncludeOptions.Add("Items", "No");

            if (!AskQuery.ParseShipQuery(tbShipment.Text))
            {
                Window.mBoxCommError(string.Empty, "Shipment Query");
                return false;
            }

            GlobalInfo.gblMessage.HideMessage();

            bool StatusOk = false;
            if (AskQuery.Status2 == "I" && bStatusOpen)
            {
                StatusOk = true;
            }
            if (AskQuery.Status2 == "T" && bStatusWaiting)
            {
                StatusOk = true;
            }
            if (AskQuery.Status2 == "K" && bStatusLoaded)
            {
                StatusOk = true;
            }
            if (!StatusOk)
            {
                Window.mBoxError("Invalid shipment status : " + AskQuery.Status);
                return false;
            }

            // Recorded only after the status is accepted.
            sLastShipment = tbShipment.Text;

            string Field = string.Empty;
            foreach (ReleaseQuestion Quest in Questions)
            {
                Field = string.Empty;
                // Location codes select a shipment header field; an unknown code, or a field
                // missing from HeaderInfo, leaves the box unchanged.
                switch (Quest.Location)
                {
                    case "B" :
                        Field = "BillOfLading";
                        break;
                    case "P" :
                        Field = "PRONUmber";
                        break;
                    case "T" :
                        Field = "Trailer";
                        break;
                    case "A" :
                        Field = "Appointment";
                        break;
                    case "Z" : 
                        Field = "SCAC";
                        break;
                    case "L" :
                        Field = "LoadNumber";
                        break;
                    case "E" :
                        Field = "SealNumber";
                        break;
                    case "3" : 
                        Field = "UserDefined1";
                        break;
                    case "4" :
                        Field = "UserDefined2";
                        break;
                }
                if (!string.IsNullOrEmpty(Field))
                {
                    string s = string.Empty;
                    if (AskQuery.HeaderInfo.TryGetValue(Field, out s))
                    {
                        Quest.tb.Text = s;
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Stores the shipment for the next activation and arms the single-post close.
        /// </summary>
        public void SetShipment(string Shipment)
        {
            sNextShipment = Shipment;
            bOnePost = true;   
        }


    }
}
