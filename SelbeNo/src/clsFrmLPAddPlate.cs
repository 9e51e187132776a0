/*
 * Attaches scanned child license plates to a parent plate, and can create that parent plate first.
 * Settings read on load decide which parent details are asked for, whether plates are looked up,
 * and whether each plate posts at once. Each scanned plate is checked, compared with the first
 * plate's warehouse, and collected in the list box. PerformPost then sends a "Move" for the list
 * under the parent. When "Create New Parent" is ticked, the container, warehouse, bin, order and
 * user values are first gathered into the s* fields, either through a multi-field dialog or a
 * one-prompt-at-a-time chain. CreateParent then creates the parent, and PerformAdd uses the new
 * plate as the parent.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace SelbeNo
{
  /// <summary>
  /// License plate detail program
  /// </summary>
  public class clsFrmLPAddPlate : DirectForm
  {
    /// <summary>
    /// Handed to LP on its first lookup, so CheckPlate reads the looked-up plate's warehouse from
    /// this object.
    /// </summary>
    private AskQueryClass AskQuery = new AskQueryClass();
    /// <summary>
    /// Performs the plate lookups in LookupLP; its check flags are set again before every lookup.
    /// </summary>
    private gclsLP LP = new gclsLP();

    /// <summary>
    /// Chosen from the "Check" setting: None skips lookups of child plates, Check looks each one
    /// up, and Post also posts as soon as a plate is added.
    /// </summary>
    private DirectForm.eLPCheck bLPCheck;

    /// <summary>
    /// Set when a listed plate's warehouse differs from the first one's. While set, the parent gets
    /// no warehouse or bin, and the move does not copy the warehouse up.
    /// </summary>
    private bool bWhseMisMatch;
    /// <summary>
    /// Decides whether a warehouse mismatch is flagged or rejected in CheckPlate.
    /// </summary>
    private bool bAllowWhseMisMatch;

    private string sLastLP = string.Empty;
    private string sDefaultContainer = string.Empty;
    private string sDefaultWhse = string.Empty;
    private string sDefaultBin = string.Empty;

    /// <summary>
    /// Values gathered for a new parent by the dialog or prompt chain, and read by CreateParent.
    /// sNewPlate holds the plate number the server returned.
    /// </summary>
    private string sContainer = string.Empty;
    private string sWhse = string.Empty;
    private string sBin = string.Empty;
    private string sSO = string.Empty;
    private string sPO = string.Empty;
    private string sJob = string.Empty;
    private string sUser1 = string.Empty;
    private string sUser2 = string.Empty;
    private string sUser3 = string.Empty;
    private string sUser4 = string.Empty;
    private string sUser5 = string.Empty;
    private string sNewPlate = string.Empty;

    /// <summary>
    /// Warehouse of the first plate put on the list; later plates are compared against it.
    /// </summary>
    private string lpWarehouse = string.Empty;

    /// <summary>
    /// bCreateDefault is the initial state of the create-parent box; bCreateReset makes the box go
    /// back to that state after each successful add.
    /// </summary>
    private bool bCreateDefault;
    private bool bCreateReset;
    /// <summary>
    /// Each field is IsNotRequested (never asked), IsRequired, or otherwise asked but optional.
    /// </summary>
    private gclsInfo.eRequired bAskContainer;
    private gclsInfo.eRequired bAskWhse;
    private gclsInfo.eRequired bAskBin;
    private gclsInfo.eRequired bAskSO;
    private gclsInfo.eRequired bAskPO;
    private gclsInfo.eRequired bAskJob;
    private gclsInfo.eRequired bAskUser1;
    private gclsInfo.eRequired bAskUser2;
    private gclsInfo.eRequired bAskUser3;
    private gclsInfo.eRequired bAskUser4;
    private gclsInfo.eRequired bAskUser5;
    /// <summary>
    /// Ordered like the prompt chain in AskNextInput, where each value names the prompt shown last.
    /// </summary>
    private enum eInputs
    {
      None = 0,
      Container = 1,
      Whse = 2,
      Bin = 3,
      SO = 4,
      PO = 5,
      Job = 6,
      User1 = 7,
      User2 = 8,
      User3 = 9,
      User4 = 10,
      User5 = 11
    }
    /// <summary>
    /// Step of the prompt chain. None means the chain is not running or has finished, and
    /// Input_Accepted treats None after AskNextInput as the signal to create and add.
    /// </summary>
    private eInputs LastInput;


    /// <summary>
    /// Initialises the new License plate detail form
    /// </summary>
    public clsFrmLPAddPlate() : base(gclsInfo.eProgram.eLPAddPlate)
    {
      this.Load += new System.EventHandler(this.frm_Load);
      this.Start("LPAddPlate", "LP Add Plate");
    }

    private void frm_Load(object sender, System.EventArgs e)
    {
      // Stops the load when the base start-up reports failure, so no controls or handlers are set
      // up.
      if (!this.StartLoad())
        return;

      SetLabelFlagandCode(eLabelFlag.NotRequired);

      // Any value other than "Check" or "Post", including the default "None", leaves plate lookups
      // off.
      switch (GlobalInfo.Info.FindIfExists("Check", "", EProgram, "None"))
      {
        case "Check":
          bLPCheck = eLPCheck.Check;
          break;
        case "Post":
          bLPCheck = eLPCheck.Post;
          break;
        default:
          bLPCheck = eLPCheck.None;
          break;
      }

      sDefaultContainer = GlobalInfo.Info.FindInfoString("Container", string.Empty, EProgram);
      if (string.IsNullOrEmpty(sDefaultContainer))
      {
        // With no container set for this program, the general PalletContainer setting is used,
        // falling back to "PALLET".
        sDefaultContainer = GlobalInfo.Info.FindIfExists("PalletContainer", "", gclsInfo.eProgram.eUnknown, "PALLET");
      }

      sDefaultWhse = GlobalInfo.Info.FindInfoString("Whse", string.Empty, EProgram);
      sDefaultBin = GlobalInfo.Info.FindInfoString("Bin", string.Empty, EProgram);

      bAskContainer = gclsInfo.eRequired.IsNotRequested;
      // Container is a yes/no setting, so it is either required or not asked, never optional like
      // the fields read with IsRequired below.
      if (GlobalInfo.Info.IsYes("AskContainer", "", EProgram)) bAskContainer = gclsInfo.eRequired.IsRequired;
      bAskWhse = GlobalInfo.Info.IsRequired("AskWarehouse", "", EProgram);
      bAskBin = GlobalInfo.Info.IsRequired("AskBin", "", EProgram);
      bAskSO = GlobalInfo.Info.IsRequired("AskSalesOrder", "", EProgram);
      bAskPO = GlobalInfo.Info.IsRequired("AskPurchaseOrder", "", EProgram);
      bAskJob = GlobalInfo.Info.IsRequired("AskJob", "", EProgram);
      bAskUser1 = GlobalInfo.Info.IsRequired("AskUser1", "", EProgram);
      bAskUser2 = GlobalInfo.Info.IsRequired("AskUser2", "", EProgram);
      bAskUser3 = GlobalInfo.Info.IsRequired("AskUser3", "", EProgram);
      bAskUser4 = GlobalInfo.Info.IsRequired("AskUser4", "", EProgram);
      bAskUser5 = GlobalInfo.Info.IsRequired("AskUser5", "", EProgram);

      bCreateDefault = GlobalInfo.Info.IsYes("CreateDefault", "", EProgram);
      // Read with IsNotNo, unlike CreateDefault's IsYes.
      bCreateReset = GlobalInfo.Info.IsNotNo("CreateReset", "", EProgram);

      this.cbCreateParent = cChain.CreateCB("CreateParent", "Create New Parent");
      this.tbLPParent = cChain.CreateTB(eFieldType.Plate, "LPParent", "Parent:");
      this.cbCreateParent.Checked = bCreateDefault;

      // The child-plate box is created after the parent box and checkbox, which sets its place in
      // the chain.
      this.tbLP = cChain.CreateTB(eFieldType.Plate);
      cChain.MoveAfterDirectScan = true;

      // The reprint box exists only when a label is needed, which is why PerformAdd and Clear test
      // cbReprint for null.
      if (LabelFlag != eLabelFlag.NotRequired)
      {
        this.cbReprint = cChain.CreateCB("Reprint", "Reprint Label?");
      }

      this.Controls.Add(cChain.AddButtons());

      Panel pnList = this.AddListBox("Selected LPs");

      // In Post mode each plate posts as soon as it is accepted, so the list is collapsed to zero
      // height.
      if (bLPCheck == eLPCheck.Post)
      {
        pnList.Height = 0;
      }

      cChain.ValidatePlate += new ControlChain.ValidateEventHandler(this.HandleValidate);
      Input.Accepted += new gcntlInput.AcceptedEventHandler(this.Input_Accepted);
      Input.Cancelled += new gcntlInput.CancelledEventHandler(this.Input_Cancelled);

      //============================================================================

      this.cbCreateParent.CheckStateChanged += new System.EventHandler((chksender, chke) =>
      {
        // Once the parent is to be created, the parent box is not needed, so focus jumps to the
        // child-plate box.
        if (cbCreateParent.Checked) this.tbLP.Focus();
      });

      this.EndLoad();
      // Runs the activation logic right after loading.
      this.frm_Activated(sender, e);
    }

    internal override void Clear()
    {
      // The parameterless form clears everything.
      Clear(true);
    }

    internal override void Clear(bool ClearAll)
    {
      // Base clearing runs first, then this form's boxes and the per-parent values sSO and
      // lpWarehouse are reset.
      base.Clear(ClearAll);

      tbLP.Clear();

      tbLPParent.Clear();

      sSO = string.Empty;

      lpWarehouse = string.Empty;

      if (this.cbReprint != null)
      {
        // Reprint is ticked again after each clear.
        this.cbReprint.Checked = true;
      }

      // Focus goes to the parent box when it is usable, otherwise to the child box, before the
      // chain picks its first focus.
      if (tbLPParent.Enabled)
      {
        tbLPParent.Focus();
      }
      else
      {
        tbLP.Focus();
      }

      cChain.SetFirstFocus();
    }

    /// <summary>
    /// Performs POST request for the pallet detail program
    /// </summary>
    /// <returns>True if the POST request was successful</returns>
    public override bool PerformPost()
    {
      Post.Clear();

      //Source Plate, ie. No need to enter Master LP and then Detail.

      if (!cbCreateParent.Checked && !gmdlChecks.CheckLP(tbLPParent))
        return false;
      
      // Restarts the prompt chain from its first step.
      LastInput = eInputs.None;

      // When creating a parent, the post happens later from the dialog's accept callback, so true
      // here means only that the dialog was started.
      if (cbCreateParent.Checked)
      {
        AskAllInput();
      }
      else if (!PerformAdd())
      {
        return false;
      }

      return true;
    }

    private bool PerformAdd()
    {
      // After CreateParent, Post.Plate holds the new plate, which becomes the parent; otherwise
      // the typed parent plate is used. Plate is then emptied so the children go through
      // PlateList.
      if (!String.IsNullOrEmpty(Post.Plate))
      {
        Post.ParentPlate = Post.Plate;
      }
      else
      {
        Post.ParentPlate = tbLPParent.Text;
      }
      Post.Plate = string.Empty;
      
      // Sends every listed plate. With an empty list, the single plate still in the child box must
      // pass CheckLP.
      if (lbList.Items.Count > 0)
      {
        // The loop runs 1 to Count and reads Items[i - 1]; with 3 items it reads indices 0, 1 and
        // 2.
        for (int i = 1; i <= lbList.Items.Count; i++)
        {
          Post.PlateInfo pi = new Post.PlateInfo();
          pi.Plate = lbList.Items[i - 1].ToString();
          Post.PlateList.Add(pi);
        }
      }
      else if (!gmdlChecks.CheckLP(tbLP))
      {
        return false;
      }

      GlobalInfo.gblMessage.ShowMessage("Updating license plates");

      Post.Action = "Move";
      // Asks the server to copy the sales order down to the children. The warehouse is copied up
      // only when every listed plate shared one warehouse.
      Post.AddExtraXMLIn("CopyDown", "SalesOrder");
      if (!bWhseMisMatch)
      {
        Post.AddExtraXMLIn("CopyUp", "Warehouse");
      }
      Post.PerformLPDetail();

      GlobalInfo.gblMessage.HideMessage();
      // On a posting error it stops before label printing and before clearing, so the entered
      // plates stay on screen.
      if (Window.mBoxPostError())
        return false;
      //----------------------------------------- Barcode Label!
      if (cbReprint != null &&
          cbReprint.Checked)
      {
        
        // The label is for the parent, whose box holds the new plate when one was just created. A
        // fixed label flag uses the configured code, otherwise the container is used as the label
        // code.
        Post.Plate = tbLPParent.Text;
        if (LabelFlag == eLabelFlag.Fixed)
          Post.LabelCode = LabelCode;
        else
          Post.LabelCode = Post.Container;

        Post.PerformEDISCL();
      }

      //--------------------------------------------
      if (this.cbCreateParent.Checked)
      {
        cChain.Notice = "Plate created : " + sNewPlate;
      }
      else
      {
        cChain.Notice = string.Empty;
      }

      // Clears without a full reset, then optionally puts the create-parent box back to its
      // configured default.
      Clear(false);

      if (bCreateReset)
      {
        cbCreateParent.Checked = bCreateDefault;
      }

      return true;
    }

    /// <summary>
    /// Records the step even when the field is not asked, so AskNextInput moves on to the next
    /// step. It returns true only when a prompt was shown and the chain must wait for
    /// Input.Accepted.
    /// </summary>
    private bool CheckNextInput(gclsInfo.eRequired ask, eInputs InputType, string Prompt, string DefaultInfo)
    {
      LastInput = InputType;

      if (ask != gclsInfo.eRequired.IsNotRequested)
      {
        // Optional fields are shown with Required false, so an empty answer is allowed.
        Input.Required = (ask == gclsInfo.eRequired.IsRequired);
        Input.Show(Prompt + " :", DefaultInfo);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Each step runs only when LastInput names the step before it, so unasked fields fall through.
    /// For example, with the container not asked, LastInput becomes Container and the warehouse
    /// prompt appears in the same call.
    /// </summary>
    private void AskNextInput()
    {
      if (LastInput == eInputs.None)
      {
        sContainer = sDefaultContainer;
        if (CheckNextInput(bAskContainer, eInputs.Container, "Container", sContainer))
          return;
      }

      // After a warehouse answer that the lookup rejects, LastInput goes back to Container, so the
      // warehouse step below runs again with the default warehouse.
      if (LastInput == eInputs.Whse && !GlobalInfo.WhseLookup.Lookup(sWhse))
      {
        Window.mBoxError("Invalid Warehouse");
        LastInput = eInputs.Container;
      }
      if (LastInput == eInputs.Container)
      {
        sWhse = sDefaultWhse;
        // The lookup is done before the prompt so that WhseLookup.Bins below matches the default
        // warehouse.
        GlobalInfo.WhseLookup.Lookup(sWhse);
        if (CheckNextInput(bAskWhse, eInputs.Whse, "Warehouse", sWhse))
          return;
      }

      if (LastInput == eInputs.Whse)
      {
        // A warehouse without bins skips the bin prompt and leaves the bin empty.
        if (!GlobalInfo.WhseLookup.Bins)
        {
          sBin = string.Empty;
          LastInput = eInputs.Bin;
        }
        else
        {
          sBin = sDefaultBin;
          if (CheckNextInput(bAskBin, eInputs.Bin, "Bin", sBin))
            return;
        }
      }
      if (LastInput == eInputs.Bin && CheckNextInput(bAskSO, eInputs.SO, "Sales order", string.Empty))
        return;
      if (LastInput == eInputs.SO && CheckNextInput(bAskPO, eInputs.PO, "Purchase order", string.Empty))
        return;
      if (LastInput == eInputs.PO && CheckNextInput(bAskJob, eInputs.Job, "Job", string.Empty))
        return;

      // User prompts use the LPMaster1 to LPMaster5 settings as their text.
      if (LastInput == eInputs.Job && CheckNextInput(bAskUser1, eInputs.User1, GlobalInfo.Info.FindInfoString("LPMaster1", "", gclsInfo.eProgram.eUnknown), string.Empty))
        return;
      if (LastInput == eInputs.User1 && CheckNextInput(bAskUser2, eInputs.User2, GlobalInfo.Info.FindInfoString("LPMaster2", "", gclsInfo.eProgram.eUnknown), string.Empty))
        return;
      if (LastInput == eInputs.User2 && CheckNextInput(bAskUser3, eInputs.User3, GlobalInfo.Info.FindInfoString("LPMaster3", "", gclsInfo.eProgram.eUnknown), string.Empty))
        return;
      if (LastInput == eInputs.User3 && CheckNextInput(bAskUser4, eInputs.User4, GlobalInfo.Info.FindInfoString("LPMaster4", "", gclsInfo.eProgram.eUnknown), string.Empty))
        return;
      if (LastInput == eInputs.User4 && CheckNextInput(bAskUser5, eInputs.User5, GlobalInfo.Info.FindInfoString("LPMaster5", "", gclsInfo.eProgram.eUnknown), string.Empty))
        return;

      // The end of the chain is signalled by None.
      LastInput = eInputs.None;
    }

    private void Input_Accepted()
    {
      // Stores the answer for the prompt just shown, then moves the chain on.
      switch (LastInput)
      {
        case eInputs.Container:
          sContainer = Input.Text;
          break;
        case eInputs.Whse:
          sWhse = Input.Text;
          // An invalid warehouse returns without moving the chain on.
          if (!gmdlChecks.ValidateWH(sWhse))
            return;
          break;
        case eInputs.Bin:
          sBin = Input.Text;
          break;
        case eInputs.SO:
          sSO = Input.Text;
          // ValidateSO takes sSO by ref and may change it; if it fails, the chain does not move
          // on.
          if (!gmdlChecks.ValidateSO(ref sSO))
            return;
          break;
        case eInputs.User1:
          sUser1 = Input.Text;
          break;
        case eInputs.User2:
          sUser2 = Input.Text;
          break;
        case eInputs.User3:
          sUser3 = Input.Text;
          break;
        case eInputs.User4:
          sUser4 = Input.Text;
          break;
        case eInputs.User5:
          sUser5 = Input.Text;
          break;
      }

      AskNextInput();

      // Only when the chain has finished is the parent created; the add runs only if that creation
      // succeeded.
      if (LastInput == eInputs.None && CreateParent())
      {
        PerformAdd();
      }
    }

    private void Input_Cancelled()
    {
      // Cancelling a prompt puts focus back on the parent box.
      cChain.ForceFocus(tbLPParent);
    }

    private void AskAllInput()
    {
      // The first callback runs on accept (create the parent, then add), and the second runs on
      // cancel. Each item's own delegate writes its value into the matching s* field.
      gfrmInputMany frmInput = new gfrmInputMany(this, "Please Enter", () =>
      {
          if (this.CreateParent())
              this.PerformAdd();
      }, () =>
      {
          this.cChain.ForceFocus(tbLPParent);
      });

      frmInput.Text = GlobalInfo.Translation.Translate("License Plate Details");

      // Defaults are assigned before the dialog, so a field that is not asked still reaches
      // CreateParent with its configured default.
      this.sContainer = this.sDefaultContainer;
      if (bAskContainer != gclsInfo.eRequired.IsNotRequested)
      {
        frmInput.Items.Add(new gfrmInputManyItem("Container",
                                                 bAskContainer == gclsInfo.eRequired.IsRequired,
                                                 sContainer,
                                                 eFieldType.Other,
                                                 delegate (string inputString)
                                                 {
                                                   sContainer = inputString;
                                                 },
                                                 null));
      }

      sWhse = sDefaultWhse;
      // Selects the default warehouse in the lookup before the dialog opens.
      GlobalInfo.WhseLookup.Lookup(sWhse);
      if (bAskWhse != gclsInfo.eRequired.IsNotRequested)
      {
        gfrmInputManyItem FormInfo = new gfrmInputManyItem("Warehouse",
                                                           bAskWhse == gclsInfo.eRequired.IsRequired,
                                                           sWhse,
                                                           eFieldType.Warehouse,
                                                           delegate (string inputString)
                                                           {
                                                             sWhse = inputString;
                                                           },
                                                           null);
        // Setting e.Cancel keeps the dialog open on a warehouse that fails validation.
        FormInfo.OnValidate = delegate (string inputString, System.ComponentModel.CancelEventArgs e)
                              {
                                if (!gmdlChecks.ValidateWH(inputString))
                                  e.Cancel = true;
                              };
        frmInput.Items.Add(FormInfo);
      }

      sBin = sDefaultBin;
      if (bAskBin != gclsInfo.eRequired.IsNotRequested)
      {
        frmInput.Items.Add(new gfrmInputManyItem("Bin",
                                                 bAskBin == gclsInfo.eRequired.IsRequired,
                                                 sBin,
                                                 eFieldType.Bin,
                                                 delegate (string inputString)
                                                 {
                                                   sBin = inputString;
                                                 },
                                                 null));
      }

      if (bAskSO != gclsInfo.eRequired.IsNotRequested)
      {
        gfrmInputManyItem FormInfo = new gfrmInputManyItem("Sales order",
                                                           bAskSO == gclsInfo.eRequired.IsRequired,
                                                           string.Empty,
                                                           eFieldType.SO,
                                                           delegate (string inputString)
                                                           {
                                                             sSO = inputString;
                                                           },
                                                           null);
        // A sales order that fails validation shows an error and keeps the dialog open; purchase
        // order and job below follow the same pattern.
        FormInfo.OnValidate = delegate (string inputString, System.ComponentModel.CancelEventArgs e)
                              {
                                if (!gmdlChecks.ValidateSO(ref inputString))
                                {
                                  Window.mBoxError("Invalid Sales order");
                                  e.Cancel = true;
                                }
                              };
        frmInput.Items.Add(FormInfo);
      }

      if (bAskPO != gclsInfo.eRequired.IsNotRequested)
      {
        gfrmInputManyItem FormInfo = new gfrmInputManyItem(
          "Purchase order", bAskPO == gclsInfo.eRequired.IsRequired, string.Empty, eFieldType.PO,
          delegate (string inputString) { this.sPO = inputString; }, null);
        FormInfo.OnValidate = delegate (string inputString, System.ComponentModel.CancelEventArgs e)
                              {
                                if (!gmdlChecks.ValidatePO(ref inputString))
                                {
                                  Window.mBoxError("Invalid Purchase order");
                                  e.Cancel = true;
                                }
                              };
        frmInput.Items.Add(FormInfo);
      }

      if (bAskJob != gclsInfo.eRequired.IsNotRequested)
      {
        gfrmInputManyItem FormInfo = new gfrmInputManyItem(
          "Job", bAskJob == gclsInfo.eRequired.IsRequired, string.Empty, eFieldType.Job,
          delegate (string inputString) { this.sJob = inputString; }, null);
        FormInfo.OnValidate = delegate (string inputString, System.ComponentModel.CancelEventArgs e)
                              {
                                if (!gmdlChecks.ValidateJob(ref inputString))
                                {
                                  Window.mBoxError("Invalid Job");
                                  e.Cancel = true;
                                }
                              };
        frmInput.Items.Add(FormInfo);
      }

      if (bAskUser1 != gclsInfo.eRequired.IsNotRequested)
      {
        // The field caption comes from the LPMaster1 setting; the other user fields use LPMaster2
        // to LPMaster5.
        frmInput.Items.Add(new gfrmInputManyItem(GlobalInfo.Info.FindInfoString("LPMaster1", "", gclsInfo.eProgram.eUnknown),
                                                 bAskUser1 == gclsInfo.eRequired.IsRequired,
                                                 string.Empty,
                                                 eFieldType.Other,
                                                 delegate (string inputString)
                                                 {
                                                   sUser1 = inputString;
                                                 },
                                                 null));
      }
      if (bAskUser2 != gclsInfo.eRequired.IsNotRequested)
      {
        frmInput.Items.Add(new gfrmInputManyItem(GlobalInfo.Info.FindInfoString("LPMaster2", "", gclsInfo.eProgram.eUnknown),
                                                 bAskUser2 == gclsInfo.eRequired.IsRequired,
                                                 string.Empty,
                                                 eFieldType.Other,
                                                 delegate (string inputString)
                                                 {
                                                   sUser2 = inputString;
                                                 },
                                                 null));
      }
      if (bAskUser3 != gclsInfo.eRequired.IsNotRequested)
      {
        frmInput.Items.Add(new gfrmInputManyItem(GlobalInfo.Info.FindInfoString("LPMaster3", "", gclsInfo.eProgram.eUnknown),
                                                 bAskUser3 == gclsInfo.eRequired.IsRequired,
                                                 string.Empty,
                                                 eFieldType.Other,
                                                 delegate (string inputString)
                                                 {
                                                   sUser3 = inputString;
                                                 },
                                                 null));
      }
      if (bAskUser4 != gclsInfo.eRequired.IsNotRequested)
      {
        frmInput.Items.Add(new gfrmInputManyItem(GlobalInfo.Info.FindInfoString("LPMaster4", "", gclsInfo.eProgram.eUnknown),
                                                 bAskUser4 == gclsInfo.eRequired.IsRequired,
                                                 string.Empty,
                                                 eFieldType.Other,
                                                 delegate (string inputString)
                                                 {
                                                   sUser4 = inputString;
                                                 },
                                                 null));
      }
      if (bAskUser5 != gclsInfo.eRequired.IsNotRequested)
      {
        frmInput.Items.Add(new gfrmInputManyItem(GlobalInfo.Info.FindInfoString("LPMaster5", "", gclsInfo.eProgram.eUnknown),
                                                 bAskUser5 == gclsInfo.eRequired.IsRequired,
                                                 string.Empty,
                                                 eFieldType.Other,
                                                 delegate (string inputString)
                                                 {
                                                   sUser5 = inputString;
                                                 },
                                                 null));
      }

      // With no fields to ask, the dialog is skipped and the parent is created and the plates
      // added at once.
      if (frmInput.Items.Count > 0)
      {
        frmInput.Show();
      }
      else if (CreateParent())
      {
        PerformAdd();
      }
    }


    //======================================================
    public void HandleValidate(string Name, ref bool Cancel)
    {
      // Returns without touching Cancel when this form is not the current form.
      if (this.Name != gmdlMain.CurrentForm)
        return;

      switch (Name)
      {
        case "tbLPParent":
          // The parent plate must pass the format check and then a lookup with Parent true, which
          // skips the stock check.
          if (!gmdlChecks.CheckLP(tbLPParent))
          {
            Cancel = true;
          }
          else
          {
            Cancel = !this.LookupLP(tbLPParent.Text, true);
          }
          break;
        case "tbLP":
          // A child plate that is rejected leaves Cancel true; an accepted one has already been
          // added to the list.
          Cancel = !this.CheckPlate();
          break;
      }
    }

    private bool CheckPlate()
    {
      // Check then add to list

      if (!gmdlChecks.CheckLP(tbLP))
        return false;

      string Plate = tbLP.Trimmed;

      // The same plate cannot be listed twice.
      if (OnList(Plate))
      {
        Window.mBoxError("Already on the list");
        return false;
      }

      // The first child needs either a parent plate or the create-parent box ticked.
      if (lbList.Items.Count == 0 &&
          tbLPParent.Empty &&
          !cbCreateParent.Checked)
      {
        Window.mBoxError("Please enter master plate", "Master Plate");
        return false;
      }

      // check LP
      if (bLPCheck != eLPCheck.None)
      {
        // The lookup runs only in Check or Post mode, and for child plates it includes the stock
        // check.
        if (!LookupLP(Plate, false))
          return false;
      }

      // The first plate sets the reference warehouse and clears the mismatch flag. Later plates
      // must match it, or set the flag when mismatches are allowed.
      if (lbList.Items.Count == 0)
      {
        lpWarehouse = AskQuery.Warehouse;

        bWhseMisMatch = false;
      }
      else
      {
        if (lpWarehouse != AskQuery.Warehouse)
        {
          if (bAllowWhseMisMatch)
          {
            bWhseMisMatch = true;
          }
          else
          {
            Window.mBoxError("Warehouse mis-match between license plates");
            return false;
          }
        }
      }

      //=================================================
      AddToList(Plate);

      tbLP.Clear();

      // In Post mode each accepted plate is posted straight away instead of waiting to build a
      // list.
      if (bLPCheck == eLPCheck.Post)
      {
        this.PerformPost();
      }
      else
      {
        tbLP.Focus();
      }

      return true;
    }

    private bool CreateParent()
    {
      // Create LPMaster

      sNewPlate = string.Empty;

      // Returns true when no parent is to be created, so callers go on to PerformAdd with the
      // typed parent.
      if (!cbCreateParent.Checked)
      {
        return true;
      }

      Post.Clear();
      Post.Container = sContainer;

      // With mixed warehouses, the new parent is created without a warehouse or bin.
      if (!bWhseMisMatch)
      {
        Post.Warehouse = sWhse;
        Post.Bin = sBin;
      }

      Post.SO = sSO;

      Post.AddExtraXMLIn("User1", sUser1);
      Post.AddExtraXMLIn("User2", sUser2);
      Post.AddExtraXMLIn("User3", sUser3);
      Post.AddExtraXMLIn("User4", sUser4);
      Post.AddExtraXMLIn("User5", sUser5);

      // The parent is created with a quantity of one.
      Post.Quantity = decimal.One;
      Post.PerformLPMaster();

      GlobalInfo.gblMessage.HideMessage();

      // A posting error stops here, so PerformAdd is not called.
      if (Window.mBoxPostError())
        return false;

      // Record New LP
      XmlNodeList xmlNLReturn = Post.XMLReturn.GetElementsByTagName("Plate");

      // Takes the text of the last Plate element in the reply; for replies with Plate elements P1
      // then P2, sNewPlate becomes P2. With none, sNewPlate stays empty.
      if (xmlNLReturn.Count > 0)
      {
        foreach (XmlNode xmlN in xmlNLReturn)
        {
          if (xmlN.Name == "Plate")
          {
            sNewPlate = xmlN.InnerText;
          }
        }
      }

      // Fills the parent box and Post.Plate, which PerformAdd and the label step read as the
      // parent.
      tbLPParent.Text = sNewPlate;
      Post.Plate = sNewPlate;

      return true;
    }

    private bool LookupLP(String Plate, Boolean Parent)
    {
      GlobalInfo.gblMessage.ShowMessage(LP.ShowMesssage(Plate));

      // LP gets this form's AskQuery only once, so CheckPlate can read the warehouse from the
      // latest lookup.
      if (LP.AskQuery == null)
      {
        LP.AskQuery = AskQuery;
      }

      LP.CheckActive = true;
      // Parent lookups skip the stock check; the active, stocktake, top-plate and warehouse checks
      // run on every lookup.
      LP.CheckStock = !Parent;
      LP.CheckStockTake = true;
      LP.CheckTopPlate = true;
      LP.CheckWarehouse = true;
      bool bLookupSuccess = LP.LookupLP(Plate);

      GlobalInfo.gblMessage.HideMessage();

      if (!bLookupSuccess)
      {
        // A failed lookup shows LP's message under a header built from the plate and returns
        // false.
        Window.mBoxError(LP.ErrorMessage, LP.ErrorHeader(Plate));
        return false;
      }

      return true;
    }
  }
}
