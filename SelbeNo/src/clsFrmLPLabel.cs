/*
 * Two data-entry screens built on DirectForm: one creates batches of license plates, and one posts
 * finishing labels for mill rolls. In clsFrmLPLabel, frm_Load reads configuration to decide which
 * fields exist. PerformPost validates those fields and creates plates through
 * Post.PerformLPMaster, in sets of iLoopQty. It then adds a stock detail to each plate, prints
 * labels, and can create a parent plate and assign the new plates to it. In clsfrmLPFinishing the
 * field set is fixed. PerformPost checks the mill roll, the sales order and any linked job, then
 * posts one label request and advances the starting number. Both classes share the inherited Post
 * object, which each post clears and refills.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using SelbeNo.myControls;

namespace SelbeNo
{
    /// <summary>
    /// Every field below is set once in frm_Load from configuration and read later by PerformPost,
    /// Clear and the plate helpers.
    /// </summary>
    public class clsFrmLPLabel : DirectForm
    {
        private myTextbox tbContainer = null;
        private myTextbox tbParentContainer = null;
        private QuantityTextBox tbStockQty = null;
        /// <summary>
        /// True unless the info value "Fixed" is set for ContainerFlag; when false, sContainer is
        /// posted as the container and no container field is created.
        /// </summary>
        bool bAskContainer = false;
        string sContainer;
        bool bAskParentContainer = false;
        string sParentContainer;
        /// <summary>
        /// Defaults to "No", which disables parent plates. A value starting with "Ask" adds a
        /// create-parent checkbox, and one that also ends with "Entry" adds a parent-plate field.
        /// </summary>
        string sParentPlate;
        /// <summary>
        /// Limits on the number of plates per post; zero disables each check. iErrorLP rejects the
        /// post outright, while iMaxLP only asks the operator to confirm.
        /// </summary>
        int iMaxLP = 0;
        int iErrorLP = 0;
        /// <summary>
        /// "One" makes every Clear prefill the plate count with 1.
        /// </summary>
        string sLPDefaultQty;
        /// <summary>
        /// Each eRequired value controls one field. IsNotRequested means the field is never
        /// created, IsOptional means it is validated only when non-empty, and IsRequired means it
        /// is always validated.
        /// </summary>
        gclsInfo.eRequired bAskLP;
        gclsInfo.eRequired bAskStock;
        gclsInfo.eRequired bAskStockQty;
        gclsInfo.eRequired bAskSO;
        gclsInfo.eRequired bAskPO;
        gclsInfo.eRequired bAskJob;
        gclsInfo.eRequired bAskWhse;
        gclsInfo.eRequired bAskBin;
        gclsInfo.eRequired bAskLot;
        /// <summary>
        /// Defaults restored into the warehouse and bin fields on a full clear; PerformPost also
        /// posts these values as the warehouse and bin.
        /// </summary>
        string sWhse;
        string sBin;
        gclsInfo.eRequired bAskUser1;
        gclsInfo.eRequired bAskUser2;
        gclsInfo.eRequired bAskUser3;
        gclsInfo.eRequired bAskUser4;
        gclsInfo.eRequired bAskUser5;
        string sUser1;
        string sUser2;
        string sUser3;
        string sUser4;
        string sUser5;
        /// <summary>
        /// Rebuilt on every post from the Plate elements that plate creation returns; the detail,
        /// print and parent steps all walk it.
        /// </summary>
        List<string> PlateList;
        /// <summary>
        /// Batch size for plate creation; zero means all plates are requested in a single call.
        /// </summary>
        int iLoopQty = 0;
        /// <summary>
        /// "Job" places the Job field ahead of stock and makes stock read-only; cleared in frm_Load
        /// when no job is asked.
        /// </summary>
        string sFirst;
        /// <summary>
        /// Used here only to format notice messages.
        /// </summary>
        gclsLP LP = new gclsLP();

        // [ Initialize ]

        public clsFrmLPLabel()
            :base(gclsInfo.eProgram.eLPLabels) 
        {
            // Every field is built in frm_Load, so the form has no inputs until Load fires.
            this.Load += new System.EventHandler(this.frm_Load);
            Start("LPLabels", "LP Creation");
        }

        // [ Set up ]

        private void frm_Load(object sender, EventArgs e)
        {
            // When StartLoad fails, no fields are created and no handlers are attached.
            if (!StartLoad()) return;

            sParentPlate = GlobalInfo.Info.FindInfoString("ParentPlate", string.Empty, EProgram);
            if (string.IsNullOrEmpty(sParentPlate)) sParentPlate = "No";
            sFirst = GlobalInfo.Info.FindInfoString("First", string.Empty, EProgram);

            bAskParentContainer = false;
            // The parent container is asked for only when parent plates are enabled and its flag
            // is not "Fixed".
            if (sParentPlate != "No")
                bAskParentContainer = (!GlobalInfo.Info.IsValue("Fixed", "ParentContainerFlag"));
            sParentContainer = GlobalInfo.Info.FindInfoString("ParentContainer", string.Empty, EProgram);

            bAskContainer = !GlobalInfo.Info.IsValue("Fixed","ContainerFlag");
            sContainer = GlobalInfo.Info.FindInfoString("Container", string.Empty, EProgram);
            bAskLP = GlobalInfo.Info.IsRequired("AskLicensePlate", string.Empty, EProgram);
            bAskStock = GlobalInfo.Info.IsRequired("AskStockCode", string.Empty, EProgram);
            bAskStockQty = GlobalInfo.Info.IsRequired("AskStockQty", string.Empty, EProgram);
            bAskSO = GlobalInfo.Info.IsRequired("AskSalesOrder", string.Empty, EProgram);
            bAskPO = GlobalInfo.Info.IsRequired("AskPurchaseOrder", string.Empty, EProgram);
            bAskJob = GlobalInfo.Info.IsRequired("AskJob", string.Empty, EProgram);
            bAskWhse = GlobalInfo.Info.IsRequired("AskWarehouse", string.Empty, EProgram);
            bAskBin = GlobalInfo.Info.IsRequired("AskBin", string.Empty, EProgram);
            bAskLot = GlobalInfo.Info.IsRequired("AskLot", string.Empty, EProgram);

            bAskUser1 = GlobalInfo.Info.IsRequired("AskUser1", "", EProgram);
            bAskUser2 = GlobalInfo.Info.IsRequired("AskUser2", "", EProgram);
            bAskUser3 = GlobalInfo.Info.IsRequired("AskUser3", "", EProgram);
            bAskUser4 = GlobalInfo.Info.IsRequired("AskUser4", "", EProgram);
            bAskUser5 = GlobalInfo.Info.IsRequired("AskUser5", "", EProgram);
            sUser1 = GlobalInfo.Info.FindIfExists("LPMaster1", "", gclsInfo.eProgram.eUnknown, "User 1");
            sUser2 = GlobalInfo.Info.FindIfExists("LPMaster2", "", gclsInfo.eProgram.eUnknown, "User 2");
            sUser3 = GlobalInfo.Info.FindIfExists("LPMaster3", "", gclsInfo.eProgram.eUnknown, "User 3");
            sUser4 = GlobalInfo.Info.FindIfExists("LPMaster4", "", gclsInfo.eProgram.eUnknown, "User 4");
            sUser5 = GlobalInfo.Info.FindIfExists("LPMaster5", "", gclsInfo.eProgram.eUnknown, "User 5");

            sWhse = GlobalInfo.Info.FindInfoString("Whse", string.Empty, EProgram);
            sBin = GlobalInfo.Info.FindInfoString("Bin", string.Empty, EProgram);

            // Without a job field, Job-first ordering would make stock read-only with no job to
            // fill it, so the ordering is dropped.
            if (bAskJob == gclsInfo.eRequired.IsNotRequested) sFirst = string.Empty;

            // The label flag starts as NotRequired; PrintPlates returns at once while it stays
            // that way.
            SetLabelFlagandCode(DirectForm.eLabelFlag.NotRequired);
            iLoopQty = GlobalInfo.Info.FindIfExists("LoopQty", EProgram);
            iMaxLP = GlobalInfo.Info.FindIfExists("LPMaxQty", EProgram);
            iErrorLP = GlobalInfo.Info.FindIfExists("LPErrorQty", EProgram);
            sLPDefaultQty = GlobalInfo.Info.FindInfoString("LPDefaultQty", string.Empty, EProgram);

            // For example, "AskEntry" creates both the checkbox and the parent-plate field, while
            // "AskOnly" creates just the checkbox.
            if (sParentPlate.StartsWith("Ask"))
            {
                cbCreateParent = cChain.CreateCB("cbCreateParent", "Create Parent Plate?");
                if (sParentPlate.EndsWith("Entry")) 
                    tbLPParent = cChain.CreateTB(eFieldType.Plate, "LPParent", "Parent Plate", 150);
            }
            if (bAskParentContainer) tbParentContainer = cChain.CreateTB(eFieldType.Other, "ParentContainer", "Parent Cont.", 100);
            if (bAskContainer) tbContainer = cChain.CreateTB(eFieldType.Other, "Container", "Container", 100);

            if (bAskLP != gclsInfo.eRequired.IsNotRequested) tbLP = cChain.CreateTB(eFieldType.Plate, "LP", "Plate");
            // The Job field is created here, ahead of stock, only when sFirst is "Job"; otherwise
            // it is created further down, after PO.
            if ((sFirst == "Job") && (bAskJob != gclsInfo.eRequired.IsNotRequested)) tbJob = cChain.CreateTB(eFieldType.Job);
            if (bAskStock != gclsInfo.eRequired.IsNotRequested) 
            {
                tbStdStock = cChain.CreateStockCode();
                ClearStock = true;
                // When Job comes first, the operator cannot type a stock code, and tbStock_Event
                // skips auto quantity.
                if (sFirst == "Job") tbStdStock.ReadOnly = true;
            }
            if (bAskStockQty != gclsInfo.eRequired.IsNotRequested)
            {
                tbStockQty = cChain.CreateQty(false, "StockQty");
                tbStockQty.UOMDisplay = true;
                tbStockQty.Caption = "Stock Qty:";
            }
            if (bAskWhse != gclsInfo.eRequired.IsNotRequested)
            {
                tbStdWhse = cChain.CreateTB(eFieldType.Warehouse);
                ClearWH = false;
            }
            if (bAskBin != gclsInfo.eRequired.IsNotRequested)
            {
                tbBin = cChain.CreateTB(eFieldType.Bin);
                ClearBin = false;
            }
            if (bAskSO != gclsInfo.eRequired.IsNotRequested) tbSO = cChain.CreateTB(eFieldType.SO);
            if (bAskPO != gclsInfo.eRequired.IsNotRequested) tbPO = cChain.CreateTB(eFieldType.PO);
            if ((sFirst != "Job") && (bAskJob != gclsInfo.eRequired.IsNotRequested)) tbJob = cChain.CreateTB(eFieldType.Job);
            if (bAskLot != gclsInfo.eRequired.IsNotRequested) tbLot = cChain.CreateTB(eFieldType.Lot);

            // The plate-count field is always created because PerformPost reads it whenever no
            // plate is entered.
            tbQuantity = cChain.CreateQty(false, "LPQty", false);
            tbQuantity.UOMDisplay = false;
            tbQuantity.Caption = "LP Qty:";

            if (bAskUser1 != gclsInfo.eRequired.IsNotRequested) tbExtra1 = cChain.CreateTB(eFieldType.Unknown, "User1", sUser1);
            if (bAskUser2 != gclsInfo.eRequired.IsNotRequested) tbExtra2 = cChain.CreateTB(eFieldType.Unknown, "User2", sUser2);
            if (bAskUser3 != gclsInfo.eRequired.IsNotRequested) tbExtra3 = cChain.CreateTB(eFieldType.Unknown, "User3", sUser3);
            if (bAskUser4 != gclsInfo.eRequired.IsNotRequested) tbExtra4 = cChain.CreateTB(eFieldType.Unknown, "User4", sUser4);
            if (bAskUser5 != gclsInfo.eRequired.IsNotRequested) tbExtra5 = cChain.CreateTB(eFieldType.Unknown, "User5", sUser5);

            // The job handler leaves Cancel untouched, so it accepts every job.
            cChain.JobEvent += tbJob_Event;
            cChain.StockEvent += tbStock_Event;

            EndLoad();
            frm_Activated(sender, e);
        }

        private void tbJob_Event(ref bool Cancel)
        {
        }

        /// <summary>
        /// Auto quantity is switched on only for a valid stock code on screens where Job does not
        /// come first.
        /// </summary>
        private void tbStock_Event(bool Valid)
        {
            if (!Valid) return;
            if (sFirst == "Job") return;

            cChain.AutoQuantity = true;
            cChain.CheckAutoQuantity();
        }

        // [ Internal helpers ]

        internal override void Clear()
        {
            Clear(true);
        }

        /// <summary>
        /// The base clear runs first, then this form's own fields are reset, with the containers
        /// returning to their configured defaults.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            base.Clear(ClearAll);
            if (cbCreateParent != null) cbCreateParent.Checked = false;

            ClearTB(tbLPParent);
            ClearTB(tbParentContainer, sParentContainer);
            ClearTB(tbContainer, sContainer);
            ClearTB(tbLP);

            // The plate count is set to "1" when a stock-qty field exists and the chain's default
            // quantity is One, or when LPDefaultQty is "One".
            if (tbStockQty != null)
            {
                tbStockQty.Clear();
                if (cChain.CommonParameters.DefaultQty == gclsInfo.eDefaultQty.One)
                {
                    tbQuantity.Text = "1";
                }
            }

            if (sLPDefaultQty=="One")
            {
                tbQuantity.Text = "1";
            }


            // PerformPost ends with Clear(false), so warehouse and bin survive between posts and
            // are reset only on a full clear, after which the bin list is rechecked against the
            // warehouse.
            if (ClearAll)
            {
                ClearTB(tbStdWhse, sWhse);
                ClearTB(tbBin, sBin);
                cChain.CheckBinsByWhse(tbStdWhse, tbBin);
            }

            cChain.SetFirstFocus();
        }

        // [ Screen events ]

        public override bool PerformPost()
        {
            // Post is cleared on every attempt, so nothing from an earlier post or a failed
            // attempt carries over.
            Post.Clear();
            cChain.Notice = String.Empty;

            if (bAskContainer)
                Post.Container = tbContainer.Trimmed;
            else
                Post.Container = sContainer;
            // An empty container stops the post before any field checks, whether it came from the
            // field or from configuration.
            if (String.IsNullOrEmpty(Post.Container))
            {
                Window.mBoxError("No container specified");
                return false;
            }

            // Set from the configured defaults before the field checks below run.
            Post.Warehouse = sWhse;
            Post.Bin = sBin;

            // Each check follows the same rule: skip when not requested, always check when
            // required, and check optional fields only when they hold text.
            if (bAskLP != gclsInfo.eRequired.IsNotRequested)
                if ((bAskLP == gclsInfo.eRequired.IsRequired) || ((bAskLP == gclsInfo.eRequired.IsOptional) && tbLP.NotEmpty))
                    if (!gmdlChecks.CheckLP(tbLP)) return false;

            if ((bAskStock != gclsInfo.eRequired.IsNotRequested) && ((bAskStock == gclsInfo.eRequired.IsRequired) || ((bAskStock == gclsInfo.eRequired.IsOptional) && tbStdStock.NotEmpty)))
                if (!gmdlChecks.CheckStk(tbStdStock)) return false;

            if ((bAskStockQty != gclsInfo.eRequired.IsNotRequested) && ((bAskStockQty == gclsInfo.eRequired.IsRequired) || ((bAskStockQty == gclsInfo.eRequired.IsOptional) && tbStockQty.NotEmpty)))
                if (!gmdlChecks.CheckQty(tbStockQty, false, "Stock Quantity")) return false;

            if ((bAskWhse != gclsInfo.eRequired.IsNotRequested) && ((bAskWhse == gclsInfo.eRequired.IsRequired) || ((bAskWhse == gclsInfo.eRequired.IsOptional) && tbStdWhse.NotEmpty)))
                if (!gmdlChecks.CheckWH(tbStdWhse)) return false;
            if ((bAskBin != gclsInfo.eRequired.IsNotRequested) && ((bAskBin == gclsInfo.eRequired.IsRequired) || ((bAskBin == gclsInfo.eRequired.IsOptional) && tbBin.NotEmpty)))
                if (!gmdlChecks.CheckBin(tbBin)) return false;
            if ((bAskSO != gclsInfo.eRequired.IsNotRequested) && ((bAskSO == gclsInfo.eRequired.IsRequired) || ((bAskSO == gclsInfo.eRequired.IsOptional) && tbSO.NotEmpty)))
                if (!gmdlChecks.CheckSO(tbSO)) return false;

            if ((bAskPO != gclsInfo.eRequired.IsNotRequested) && ((bAskPO == gclsInfo.eRequired.IsRequired) || ((bAskPO == gclsInfo.eRequired.IsOptional) && tbPO.NotEmpty)))
                if (!gmdlChecks.CheckPO(tbPO)) return false;

            if ((bAskJob != gclsInfo.eRequired.IsNotRequested) && ((bAskJob == gclsInfo.eRequired.IsRequired) || ((bAskJob == gclsInfo.eRequired.IsOptional) && tbJob.NotEmpty)))
                if (!gmdlChecks.CheckJob(tbJob)) return false;
            if ((bAskLot != gclsInfo.eRequired.IsNotRequested) && ((bAskLot == gclsInfo.eRequired.IsRequired) || ((bAskLot == gclsInfo.eRequired.IsOptional) && tbLot.NotEmpty)))
                if (!gmdlChecks.CheckLot(tbLot)) return false;


            // A required user field left empty fails with a message built from its caption. Any
            // non-empty user field is sent as extra XML under User1 to User5.
            if ((tbExtra1 != null))
            {
                if ((bAskUser1 == gclsInfo.eRequired.IsRequired) && (tbExtra1.Empty)) 
                {
                    Window.mBoxError(sUser1 + " is required");
                    return false;
                }

                if (tbExtra1.NotEmpty)
                    Post.AddExtraXMLIn("User1", tbExtra1.Text);
            }
            if ((tbExtra2 != null))
            {
                if ((bAskUser2 == gclsInfo.eRequired.IsRequired) && (tbExtra2.Empty))
                {
                    Window.mBoxError(sUser2 + " is required");
                    return false;
                }

                if (tbExtra2.NotEmpty)
                    Post.AddExtraXMLIn("User2", tbExtra2.Text);
            }
            if ((tbExtra3 != null))
            {
                if ((bAskUser3 == gclsInfo.eRequired.IsRequired) && (tbExtra3.Empty))
                {
                    Window.mBoxError(sUser3 + " is required");
                    return false;
                }

                if (tbExtra3.NotEmpty)
                    Post.AddExtraXMLIn("User3", tbExtra3.Text);
            }
            if ((tbExtra4 != null))
            {
                if ((bAskUser4 == gclsInfo.eRequired.IsRequired) && (tbExtra4.Empty))
                {
                    Window.mBoxError(sUser4 + " is required");
                    return false;
                }

                if (tbExtra4.NotEmpty)
                    Post.AddExtraXMLIn("User4", tbExtra4.Text);
            }
            if ((tbExtra5 != null))
            {
                if ((bAskUser5 == gclsInfo.eRequired.IsRequired) && (tbExtra5.Empty))
                {
                    Window.mBoxError(sUser5 + " is required");
                    return false;
                }

                if (tbExtra5.NotEmpty)
                    Post.AddExtraXMLIn("User5", tbExtra5.Text);
            }

            // When Post.Plate is still empty after the checks, the plate count is validated
            // against the limits. Otherwise the quantity stays 1, because a specific plate was
            // entered.
            Post.Quantity = 1;
            if (String.IsNullOrEmpty(Post.Plate))
            {
                if (!gmdlChecks.CheckQty(tbQuantity)) return false;
                // For example, with iErrorLP 50 and iMaxLP 20, a count of 30 asks for confirmation
                // and a count of 60 is refused.
                if ((iErrorLP > 0) && (Post.Quantity > iErrorLP))
                {
                    Window.mBoxError("LP quantity over maximum?");
                    cChain.ForceFocus(tbQuantity);
                    return false;
                }
                if ((iMaxLP > 0) && (Post.Quantity > iMaxLP))
                    if (MessageBoxF.Show("LP quantity over maximum - Continue?", "LP Quantity Check", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Cancel) return false;
            }

            PlateList = new List<string>();
            // Each step runs only if the one before it succeeded, so details are never added to
            // plates that failed to create. Any posting error then stops the post before the
            // notice and parent steps.
            if (CreatePlates()) if (AddDetails()) PrintPlates();
            if (Window.mBoxPostError())
            {
                cChain.SetFirstFocus();
                return false;
            }

            // The notice shows the first plate, and also the last one when more than one was
            // created, for example "Created : A - C".
            if (PlateList.Count > 0) cChain.Notice = LP.Message("Created : {0}", PlateList[0]);
            if (PlateList.Count > 1) cChain.Notice += LP.Message(" - {0}", PlateList[PlateList.Count - 1]);

            // A parent plate replaces the notice, but only when both creating it and assigning to
            // it succeed.
            if (CreateParent())
                if (AssignToParent()) cChain.Notice = (LP.Message("Parent created : {0}", Post.ParentPlate));

            // A partial clear keeps warehouse and bin for the next post.
            Clear(false);
            return true;
        }

        /// <summary>
        /// Splits the plate count into sets of iLoopQty and collects every created plate into
        /// PlateList. A single plate, or an iLoopQty of zero, uses one call, and that call's result
        /// is returned.
        /// </summary>
        private bool CreatePlates()
        {
            Post.Message = "Creating License Plates";
            int Remain = (int)Post.Quantity;
            if ((iLoopQty == 0) || (Remain == 1)) return CreatePlateSet(Remain);

            // For example, 25 plates with iLoopQty 10 run sets of 10, 10 and 5; the loop stops
            // after the first set that fails.
            bool First = true;
            while ((Remain > 0) && First)
            {
                int Qty = iLoopQty;
                if (Remain < iLoopQty) Qty = Remain;
                Remain -= Qty;
                First = CreatePlateSet(Qty);
            }
            GlobalInfo.gblMessage.HideMessage();

            return true;
        }

        /// <summary>
        /// Creates one set of plates. An entered plate number is sent as the plate, and the parent
        /// is blanked so these plates are not linked to a parent at creation.
        /// </summary>
        private bool CreatePlateSet(int Quantity)
        {
            Post.Plate = String.Empty;
            if ((tbLP != null) && tbLP.NotEmpty) Post.Plate = tbLP.Trimmed;

            Post.ParentPlate = String.Empty;
            Post.Quantity = Quantity;
            Post.PerformLPMaster();
            if (Post.ErrorsOrWarning) return false;

            // Only Plate elements from the returned XML are collected, so a response with none
            // adds nothing but still returns true.
            if (Post.XMLReturn == null) return false;
            XmlNodeList NodeList = Post.XMLReturn.GetElementsByTagName("Plate");
            if (NodeList.Count > 0)
                foreach (System.Xml.XmlNode s in NodeList)
                    if (s.Name == "Plate")
                        PlateList.Add(s.InnerText);

            return true;
        }

        /// <summary>
        /// Adds the entered stock code as a detail line on each new plate. It is skipped when stock
        /// is not asked for or left empty.
        /// </summary>
        private bool AddDetails()
        {
            if (bAskStock == gclsInfo.eRequired.IsNotRequested) return true;
            if (tbStdStock.Empty) return true;

            // The lot is read before PushAndClear and written back afterwards, so it stays on the
            // detail post.
            string sSave = Post.Lot;
            Post.PushAndClear();
            Post.StockCode = tbStdStock.Text;
            Post.Quantity = 1;
            // The stock quantity is used only when it is above 1; otherwise each plate gets a
            // quantity of 1.
            if ((bAskStockQty != gclsInfo.eRequired.IsNotRequested) && (tbStockQty.Quantity > 1))
                Post.Quantity = tbStockQty.Quantity;
            Post.Lot = sSave;

            foreach (string s in PlateList)
            {
                Post.Message = "Updating license plate : " + gmdlChecks.DisplayLP(s);
                // Each detail post names the target plate through ParentPlate. The first failure
                // returns before PopDetails runs.
                Post.ParentPlate = s;
                Post.PerformLPDetail();
                if (Post.ErrorsOrWarning) return false;
            }
            Post.PopDetails();

            GlobalInfo.gblMessage.HideMessage();
            return true;
        }

        /// <summary>
        /// Prints one label per created plate. The label code is the fixed code when the flag is
        /// Fixed, and otherwise the container.
        /// </summary>
        bool PrintPlates()
        {
            if (LabelFlag == eLabelFlag.NotRequired)
                return true;

            if (LabelFlag == eLabelFlag.Fixed)
                Post.LabelCode = LabelCode;
            else
                Post.LabelCode = Post.Container;
            Post.LabelType = "LICENSE PLATE";

            if (PlateList.Count > 0)
                foreach (string s in PlateList)
                {
                    Post.Message = "Printing license plate : " + gmdlChecks.DisplayLP(s);
                    Post.Plate = s;
                    Post.PerformEDISCL();
                    if (Post.ErrorsOrWarning) return false;
                }

            GlobalInfo.gblMessage.HideMessage();
            return true;
        }

        /// <summary>
        /// Decides where the parent plate comes from. An entered parent plate is used as-is without
        /// being created, and an unchecked checkbox means no parent. Otherwise a new parent plate
        /// is created, with the parent-container field taking priority over the configured
        /// container.
        /// </summary>
        bool CreateParent()
        {
            if (sParentPlate == "No") return false;

            if ((tbLPParent != null) && tbLPParent.NotEmpty)
            {
                Post.ParentPlate = tbLPParent.Text;
                return true;
            }

            if ((cbCreateParent != null) && (!cbCreateParent.Checked))
                return false;

            Post.Message = "Creating Parent Plate";
            Post.Plate = String.Empty;
            Post.ParentPlate = String.Empty;
            Post.Quantity = 1;
            Post.Container = sParentContainer;
            if (tbParentContainer != null) Post.Container = tbParentContainer.Text;
            Post.PerformLPMaster();
            return (!Window.mBoxPostError());
        }

        /// <summary>
        /// Queues every created plate with a quantity of 1 under the current ParentPlate and sends
        /// them all in one detail post.
        /// </summary>
        bool AssignToParent()
        {
            Post.Message = "Populating Parent Plate";
            foreach (string s in PlateList)
            {
                Post.PlateInfo NewPlate = new Post.PlateInfo();
                NewPlate.Plate = s;
                NewPlate.Quantity = 1;
                Post.PlateList.Add(NewPlate);
            }
            Post.PerformLPDetail();
            return (!Window.mBoxPostError());
        }
    }

    /// <summary>
    /// The field set is fixed: Extra1 is EBCU, Extra2 is the employee, Extra3 the reject code,
    /// Extra4 the chart and Extra5 the machine.
    /// </summary>
    public class clsfrmLPFinishing : DirectForm
    {
        private AskQueryClass AskQuery = new AskQueryClass();
        private string sLastCode;
       myTextbox tbPerSet = null;
       myTextbox tbStart = null;
       Label lblReject;
        /// <summary>
        /// The last reject code that was looked up, so the lookup runs only when the code changes;
        /// a full clear resets it.
        /// </summary>
        string lastReject = String.Empty;

        // [ Initialize ]

        public clsfrmLPFinishing() : base(gclsInfo.eProgram.eLPFinishing)
        {
            this.Load += new System.EventHandler(this.frm_Load);
            Start("LPLabels", "Finishing");
        }

        // [ Set Up ]

        private void frm_Load(object sender, EventArgs e)
        {
            if (!StartLoad()) return;

            tbStdStock = cChain.CreateStockCode();
            tbSerial = cChain.CreateTB(eFieldType.Serial, "MillRoll", "Mill Roll ID:", 150);
            // Makes the mill-roll serial optional at chain level. PerformPost still requires it
            // and looks it up in the "FI" warehouse.
            cChain.SerialsOptional = true;
            tbSO = cChain.CreateTB(eFieldType.SO);
            tbExtra4 = cChain.CreateTB(eFieldType.Other, "Chart", "Chart:");
            tbExtra2 = cChain.CreateTB(eFieldType.Other, "Employee", "Employee #:");
            tbExtra5 = cChain.CreateTB(eFieldType.Other, "Machine", "Machine:");
            tbExtra1 = cChain.CreateTB(eFieldType.Other, "EBCU", "EBCU:");
            tbExtra3 = cChain.CreateTB(eFieldType.Other, "Reject", "Reject Code:");
            // Shows the reject-code description that UpdateReject fills in.
            lblReject = cChain.AddDescriptionBox(tbExtra3, "Description");
            tbQuantity = cChain.CreateQty(false);
            tbQuantity.UOMDisplay = false;
            tbQuantity.Caption = "Rolls:";
            tbPerSet = cChain.CreateTB(eFieldType.Other, "PerSet", "Per Set:", 50);
            tbStart = cChain.CreateTB(eFieldType.Other, "Start", "Start at:", 50);

            // HandleValidate triggers the reject lookup, and CheckCode routes scanned prefix codes
            // into the extra fields.
            cChain.Validate += HandleValidate;
            cChain.DirectCode += CheckCode;

            EndLoad();
            frm_Activated(sender, e);
        }

        // [ Internal helpers ]

        internal override void Clear()
        {
            Clear(true);
        }

        /// <summary>
        /// A partial clear, as used after a successful post, keeps every entry and only focuses the
        /// post button, so the next set can be posted with the advanced start number. A full clear
        /// resets per-set to 2 and rolls to 1.
        /// </summary>
        internal override void Clear(bool ClearAll)
        {
            if (!ClearAll)
            {
                cChain.PostButton.Focus();
                return;
            }


            base.Clear(ClearAll);
            tbExtra1.Clear();
            tbExtra2.Clear();
            tbExtra3.Clear();
            lblReject.Text = string.Empty;
            lastReject = String.Empty;
            tbExtra4.Clear();
            tbExtra5.Clear();
            tbStdStock.Clear();
            tbSerial.Clear();
            tbSO.Clear();
            tbQuantity.Clear();
            tbStart.Clear();
            tbPerSet.Text = "2";
            tbQuantity.Text = "1";
        }

        // [ Screen Events ]

        public override bool PerformPost()
        {
            // Stock, mill roll, sales order, employee and machine are always required.
            if (tbStdStock.Text.Trim().Length == 0)
            {
                Window.mBoxError("Stock Code Required");
                return false;
            }
            if (tbSerial.Text.Trim().Length == 0)
            {
                Window.mBoxError("Mill Roll ID Required");
                return false;
            }
            if (tbSO.Text.Trim().Length == 0)
            {
                Window.mBoxError("Sales Order Required");
                return false;
            }
            if (tbExtra2.Text.Trim().Length == 0)
            {
                Window.mBoxError("Employee # Required");
                return false;
            }
            if (tbExtra5.Text.Trim().Length == 0)
            {
                Window.mBoxError("Machine Required");
                return false;
            }
            // With no reject code, chart, EBCU and a numeric start number are required. With a
            // reject code these are not checked, and the sequence is forced to 1.
            if (tbExtra3.Text.Length == 0)
            {
                if (tbExtra4.Text.Trim().Length == 0)
                {
                    Window.mBoxError("Chart Required");
                    return false;
                }
                if (tbExtra1.Text.Trim().Length == 0)
                {
                    Window.mBoxError("EBCU Required");
                    return false;
                }
                if (tbStart.Text.Trim().Length == 0)
                {
                    Window.mBoxError("Starting number Required");
                    return false;
                }
                if (!GlobalInfo.TryParseInt32(tbStart.Text.Trim()))
                {
                    Window.mBoxError("Invalid Starting number");
                    return false;
                }
            }
            if (tbPerSet.Text.Trim().Length == 0)
            {
                Window.mBoxError("Per Set Quantity Required");
                return false;
            }
            if (!GlobalInfo.TryParseInt32(tbPerSet.Text.Trim()))
            {
                Window.mBoxError("Invalid Per Set Quantity");
                return false;
            }

            // LabelCount is set to 1 here, then replaced by the per-set value once the checks
            // pass.
            Post.Clear();
            Post.LabelCode = "FINISH";
            Post.LabelType = "STOCK CODE";
            Post.LabelCount = 1;


            if (!gmdlChecks.CheckStk(tbStdStock)) return false;

            if (!gmdlChecks.CheckSerial(tbSerial)) return false;
            // The mill roll must be found for "FI" and must also report its warehouse as "FI".
            if (!Scan.LookupSerial(tbSerial.Text, false, "FI"))
            {
                tbSerial.Focus();
                Window.mBoxError("Unable to validate Mill Roll : " + tbSerial.Text);
                return false;
            }
            if (Scan.Warehouse!="FI")
            {
                tbSerial.Focus();
                Window.mBoxError("Mill Roll not in finishing warehouse!");
                return false;
            }

            if (!gmdlChecks.CheckSO(tbSO)) return false;
            if (!AskQuery.ParseSOQuery(tbSO.Text))
            {
                Window.mBoxError("Unable to query sales order");
                return false;
            }
            // The sales order status must be one of the characters 1, 2, 3 or S.
            if ("123S".IndexOf(AskQuery.Status)==-1)
            {
                Window.mBoxError("Sales order not open");
                return false;
            }
            // The order must have exactly one stock line, and its code must match the entered
            // stock code exactly, including case.
            if (AskQuery.LineDetails.Count!=1)
            {
                Window.mBoxError("Sales order has an invalid number of stock code lines");
                return false;
            }
            if (AskQuery.LineDetails[0].StockCode!=tbStdStock.Text)
            {
                Window.mBoxError("Sales order stock code does not match entered stock code");
                return false;
            }
            // When the sales order's CFFString value for "JOB001" is non-empty, that job is
            // queried and rejected when its status is "Y".
            string sJob = AskQuery.CFFString("JOB001");
            if (sJob.Length>0)
            {
                if (!AskQuery.ParseJobQuery(sJob))
                {
                    Window.mBoxError("Unable to query job");
                    return false;
                }
                if (AskQuery.Status=="Y")
                {
                    Window.mBoxError("Job is complete");
                    return false;
                }
            }

            if (!gmdlChecks.CheckQty(tbQuantity)) return false;
            // Both values were checked as integers above. For example, per-set 2 and rolls 3
            // request 3 sets of 2 labels.
            Post.LabelCount=Convert.ToInt32(tbPerSet.Text);
            Post.LabelSets=Convert.ToInt32(tbQuantity.Text);
            if (tbExtra3.Text.Length==0)
                Post.LabelSequence=Convert.ToInt32(tbStart.Text);
            else
                Post.LabelSequence=1;

            // Each extra value is paired with a Name entry that labels it.
            Post.AddExtra("Extra1",tbExtra1.Text);
            Post.AddExtra("Name1","EBCU");
            Post.AddExtra("Extra2",tbExtra2.Text);
            Post.AddExtra("Name2","OPERATOR");
            Post.AddExtra("Extra3",tbExtra3.Text);
            Post.AddExtra("Name3","REJECTCODE");
            Post.AddExtra("Extra4",tbExtra4.Text);
            Post.AddExtra("Name4","CHART");
            Post.AddExtra("Extra5",tbExtra5.Text);
            Post.AddExtra("Name5","MACHINE");
            Post.AddExtra("SerialCheck","No");
            // The post is refused when the signed-in employee is blank.
            if (GlobalInfo.Info.Employee.Trim().Length==0)
            {
                Window.mBoxError("I have forgotten who I am.  Please close program and restart");
                return false;
            }


            // Perform post
            GlobalInfo.gblMessage.ShowMessage("Finishing");
            Post.PerformEDISCL();
            GlobalInfo.gblMessage.HideMessage();
            if (Post.ErrorMessage.Length>0)
            {
                Window.mBoxError(Post.ErrorMessage,"Posting Error");
                tbExtra1.Focus();
                return false;
            }
            // Advances the start number by the sets posted. For example, start 101 with 3 rolls
            // becomes 104; with a reject code the sequence was 1, so it becomes 4.
            tbStart.Text=Convert.ToString(Post.LabelSequence+Post.LabelSets);
            Clear(false);

            return true;
        }

        /// <summary>
        /// Routes a scanned prefixed code into its field: Y to chart, Z to machine, C to reject, F
        /// to employee and X to EBCU. Unknown prefixes are marked invalid, and the form ignores
        /// codes while it is inactive.
        /// </summary>
        private void CheckCode(string Code, string Info, ref Boolean Valid, ref Boolean Collect)
        {
            if (!bActive) return;

            Valid = true;
            sLastCode = string.Empty;

            switch (Code)
            {
                case "Y":
                    cChain.ForceFocus(tbExtra4);
                    tbExtra4.Text = Info;
                    break;
                case "Z":
                    cChain.ForceFocus(tbExtra5);
                    tbExtra5.Text = Info;
                    break;
                case "C":
                    cChain.ForceFocus(tbExtra3);
                    tbExtra3.Text = Info;
                    break;
                case "F":
                    cChain.ForceFocus(tbExtra2);
                    tbExtra2.Text = Info;
                    break;
                case "X":
                    cChain.ForceFocus(tbExtra1);
                    tbExtra1.Text = Info;
                    break;
                default:
                    Valid = false;
                    break;
            }

            Collect = sLastCode.Length > 0;
        }

        /// <summary>
        /// Only a validation named "tbReject" triggers the reject lookup.
        /// </summary>
        public void HandleValidate(String Name, ref Boolean Cancel)
        {
            if (Name == "tbReject")
            {
                UpdateReject();
            }
        }

        /// <summary>
        /// Looks up the reject code's description in the WipScrapCode table through a COMFND query
        /// on NonProdScrap. The code is XML-escaped before it goes into the query, and an empty
        /// description is reported as an unknown code.
        /// </summary>
        void UpdateReject()
        {
            if (tbExtra3.Text == lastReject) return;
            lastReject = tbExtra3.Text;

            System.Text.StringBuilder xDoc = new System.Text.StringBuilder();
            xDoc.Append("<?xml version=\"1.0\" encoding=\"Windows-1252\"?>");
            xDoc.Append("<Query xmlns:xsd=\"http://www.w3.org/2001/XMLSchema-instance\" xsd:noNamespaceSchemaLocation=\"COMFND.XSD\">");
            xDoc.Append("<TableName>WipScrapCode</TableName>");
            xDoc.Append("<ReturnRows>1</ReturnRows>");
            xDoc.Append("<Columns>");
            xDoc.Append("<Column>Description</Column>");
            xDoc.Append("</Columns>");
            xDoc.Append("<Where>");
            xDoc.Append("<Expression>");
            xDoc.Append("<OpenBracket>(</OpenBracket>");
            xDoc.Append("<Column>NonProdScrap</Column>");
            xDoc.Append("<Condition>EQ</Condition>");
            xDoc.Append("<Value>" + System.Security.SecurityElement.Escape(tbExtra3.Text) + "</Value>");
            xDoc.Append("<CloseBracket>)</CloseBracket>");
            xDoc.Append("</Expression>");
            xDoc.Append("</Where>");
            xDoc.Append("</Query>");
            ParseXML.XML = GlobalInfo.SYSPRO.Query("COMFND", xDoc.ToString());
            ParseXML.Load();
            lblReject.Text = ParseXML.GetXMLTagString("Description");
            if (lblReject.Text.Length == 0) Window.mBoxError("Unknown reject code - Please verify");
        }
    }
}
