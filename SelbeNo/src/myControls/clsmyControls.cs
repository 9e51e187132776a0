/*
 * Builds the data-entry text boxes used on forms; the non-designer constructors pair each box with
 * a caption TextBox inside a Panel made by CreatePanel. myTextbox adds optional upper-casing,
 * field-type length limits and a lookup button. When a lookup is assigned, a picture is added to
 * the parent at the box's right edge, the box shrinks by its height, and the hidden Width and
 * Right report the combined span. StockTextBox looks up each new stock code to fill a description
 * label and set a linked QuantityTextBox's unit. QuantityTextBox turns typed text into a decimal,
 * evaluating simple sums and products, and can show a multiplier label and a lock-style toggle
 * picture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace SelbeNo.myControls
{
  static class mdlMyControls
  {
    public static Panel CreatePanel(string PanelName)
    {
      return CreatePanel(PanelName, null, null);
    }
    public static Panel CreatePanel(string PanelName, TextBox PanelLabel)
    {
      return CreatePanel(PanelName, PanelLabel, null);
    }
    /// <summary>
    /// Both controls are optional. The panel is returned with layout still suspended, so the caller
    /// must call ResumeLayout, as InitmyTextbox does. The width is 210 times the display factor, so
    /// a factor of 1.5 gives 315 pixels.
    /// </summary>
    public static Panel CreatePanel(string PanelName, TextBox PanelLabel, TextBox PanelTextBox)
    {
      Panel pnl = new Panel();
      pnl.SuspendLayout();
      if (PanelLabel != null)
      {
        pnl.Controls.Add(PanelLabel);
      }
      if (PanelTextBox != null)
      {
        pnl.Controls.Add(PanelTextBox);
      }
      pnl.Name = "Panel" + PanelName;
      // This must remain Hard-Coded    
      pnl.Location = new Point(0, 0);
      pnl.Size = new Size((int)(210 * GlobalInfo.gblDisplayFactor.Width), (int)(GlobalInfo.gblPanelHeight * GlobalInfo.gblDisplayFactor.Height));
      return pnl;
    }
  }

  public class myTextbox : TextBoxStyled
  {
    private Control lclNext = null;
    private Control lclPrev = null;
    internal string lclCaption = string.Empty;
    private eControlType lclControlType;
    private eFieldType lclFieldType;
    /// <summary>
    /// bIgnoreCaseOption turns off the upper-casing in OnTextChanged; bInTextChange stops that
    /// method from reprocessing the text it assigns itself.
    /// </summary>
    private bool bIgnoreCaseOption = false;
    private bool bInTextChange = false;

    TextBox lclLabel;
    Panel lclPanel;
    /// <summary>
    /// Hides any LookupPicked on the base class; btnLookup_Click relays gfrmLookup's event through
    /// it with this box as sender.
    /// </summary>
    public new event EventHandler LookupPicked;

    /// <summary>
    /// FieldInfo must be set up before InitmyTextbox, because the panel is named from
    /// FieldInfo.Name and the label and box are styled from it.
    /// </summary>
    public myTextbox(eFieldType FieldType)
    {
      FieldInfo.Setup(FieldType, string.Empty, string.Empty, 0);
      InitmyTextbox();
      MaxLength = GetMaxLength(FieldType);
    }

    public myTextbox(eFieldType FieldType, string Name)
    {
      FieldInfo.Setup(FieldType, Name, string.Empty, 0);
      InitmyTextbox();
      MaxLength = GetMaxLength(FieldType);
    }
    public myTextbox(eFieldType FieldType, string Name, string Message)
    {
      FieldInfo.Setup(FieldType, Name, Message, 0);
      InitmyTextbox();
      MaxLength = GetMaxLength(FieldType);
    }

    public myTextbox(eFieldType FieldType, string Name, string Message, int Width)
    {
      FieldInfo.Setup(FieldType, Name, Message, Width);
      InitmyTextbox();
      MaxLength = GetMaxLength(FieldType);
    }

    /// <summary>
    /// For example, Serial gets 50 characters and Warehouse 10; any type not listed returns 0.
    /// </summary>
    private int GetMaxLength(eFieldType FieldType)
    {
      switch (FieldType)
      {
        case eFieldType.Bin:// default bin size is 20.  Use bin lookup to extend further.
        case eFieldType.Job:
        case eFieldType.PO:
        case eFieldType.SO:
          return 20;
        case eFieldType.Serial:
        case eFieldType.Lot:
        case eFieldType.Notation:
        case eFieldType.Plate:
          return 50;
        case eFieldType.Quantity:
        case eFieldType.Reference:
          return 15;
        case eFieldType.StockCode:
          return 30;
        case eFieldType.Warehouse:
          return 10;
      }
      // All others are unlimited.
      return 0;

    }

    /// <summary>
    /// Skips InitmyTextbox, so lclLabel and lclPanel stay null for boxes made this way.
    /// </summary>
    public myTextbox()
    {
      //This call is required by the designer
    }

    /// <summary>
    /// With the case flag on, mixed-case text is replaced by its upper-case form and the caret is
    /// put back. Assigning Text re-enters this method, and bInTextChange sends that inner call
    /// straight to the base. Base OnTextChanged then runs for both the inner and the outer call, so
    /// TextChanged subscribers see two events for one such edit.
    /// </summary>
    protected override void OnTextChanged(EventArgs e)
    {
      if (!bInTextChange && !bIgnoreCaseOption && GlobalInfo.Info.GetCaseFlag)
      {
        bInTextChange = true;
        int selStart = SelectionStart;
        if (Text != Text.ToUpper())
        {
          Text = Text.ToUpper();
          SelectionStart = selStart;
        }
        bInTextChange = false;
      }
      base.OnTextChanged(e);
    }

    /// <summary>
    /// Names which lookup list to open and where its filter comes from: a fixed text, else the
    /// current text of a control, else empty.
    /// </summary>
    public class LookupType
    {
      private gfrmLookup.eLookupType lookupType;
      public gfrmLookup.eLookupType Type
      {
        get
        {
          return lookupType;
        }
      }

      /// <summary>
      /// A non-empty filterText wins; otherwise the control's Text is read at call time, so the
      /// filter follows later edits to that control.
      /// </summary>
      public string FilterValue()
      {
        if (string.IsNullOrEmpty(filterText))
        {
          if (filterControl != null)
          {
            return filterControl.Text;
          }
          else
          {
            return string.Empty;
          }
        }
        else
        {
          return filterText;
        }
      }

      private Control filterControl;
      private string filterText = string.Empty;

      public LookupType(gfrmLookup.eLookupType LookupType, string FilterText)
      {
        lookupType = LookupType;
        filterControl = null;
        filterText = FilterText;
      }

      public LookupType(gfrmLookup.eLookupType LookupType, Control FilterControl)
      {
        lookupType = LookupType;
        filterControl = FilterControl;
        filterText = string.Empty;
      }

      public LookupType(gfrmLookup.eLookupType LookupType)
      {
        lookupType = LookupType;
        filterControl = null;
        filterText = string.Empty;
      }
    }
    private LookupType lookup = null;

    public LookupType Lookup
    {
      get
      {
        return lookup;
      }
      set
      {
        // Stock and warehouse lookups become null when their setting is not yes. A bin lookup
        // survives if LookupBin is yes or the bin list is loaded. A null result hides the button
        // and gives the width back.
        if (value != null && value.Type == gfrmLookup.eLookupType.StockCode)
        {
          if (!GlobalInfo.Info.IsYes("LookupStock"))
          {
            value = null;
          }
        }
        if (value != null && value.Type == gfrmLookup.eLookupType.Warehouse)
        {
          if (!GlobalInfo.Info.IsYes("LookupWhse"))
          {
            value = null;
          }
        }
        if (value != null && value.Type == gfrmLookup.eLookupType.Bin)
        {
          if (!GlobalInfo.Info.IsYes("LookupBin") && !GlobalInfo.BinLookup.Loaded)
          {
            value = null;
          }
        }

        lookup = value;
        DisplayLookup(value != null);
      }
    }

    public enum ePersistence
    {
      None, Sticky, Cleared
    }
    public ePersistence Persistence;
    /// <summary>
    /// The field must be filled before posting (custom forms).
    /// </summary>
    public bool Required;

    public Control NextControl
    {
      get
      {
        return lclNext;
      }
      set
      {
        lclNext = value;
      }
    }

    public Control PreviousControl
    {
      get
      {
        return lclPrev;
      }
      set
      {
        lclPrev = value;
      }
    }

    public eControlType ControlType
    {
      get
      {
        return lclControlType;
      }
      set
      {
        lclControlType = value;
      }
    }

    public enum eValidState
    {
      Invalid, Validating, Valid
    }

    public eFieldType FieldType
    {
      get
      {
        return lclFieldType;
      }
      set
      {
        lclFieldType = value;
      }
    }

    public bool IgnoreCase
    {
      get
      {
        return bIgnoreCaseOption;
      }
      set
      {
        bIgnoreCaseOption = value;
      }
    }

    public bool IsTextBox
    {
      get
      {
        return true;
      }
    }
    /// <summary>
    /// lclCaption keeps the text set here even after QuantityTextBox.UOM rewrites the label, so
    /// that setter can fall back to it.
    /// </summary>
    public string Caption
    {
      get
      {
        return lclLabel.Text;
      }
      set
      {
        lclLabel.Text = value;
        lclCaption = value;
      }
    }

    public Panel Panel
    {
      get
      {
        return lclPanel;
      }
    }

    /// <summary>
    /// Matching ignores case, so "sticky" and "Sticky" both give Sticky. Any other text, including
    /// empty, gives None. value must not be null, since ToUpper is called on it.
    /// </summary>
    public void SetPersistence(string value)
    {
      switch (value.ToUpper())
      {
        case "STICKY":
          Persistence = ePersistence.Sticky;
          break;
        case "CLEARED":
          Persistence = ePersistence.Cleared;
          break;
        default:
          Persistence = ePersistence.None;
          break;
      }
    }

    PictureBox btnLookup;
    /// <summary>
    /// True while the base width has been reduced by Height to make room for the lookup button;
    /// Width, Right and OnResize all read it.
    /// </summary>
    bool ResizedForLookup = false;

    /// <summary>
    /// The first show needs a Parent, because the picture is added to the parent's controls. The
    /// box shrinks only once and only if it is wider than tall. With Width 200 and Height 20, the
    /// base width becomes 180 and the 20x20 button sits at the old right edge. Hiding gives the
    /// width back.
    /// </summary>
    private void DisplayLookup(bool display)
    {
      // The width changes below raise OnResize; this flag keeps OnResize from calling back into
      // this method.
      inDisplayLookup = true;
      if (display)
      {
        if (btnLookup == null)
        {
          btnLookup = new PictureBox();
          btnLookup.Name = "btnLookup";
          // this is the default look for the sys button
          btnLookup.Image = new Bitmap(GlobalInfo.myAssembly.GetManifestResourceStream(Window.GetCurrentNamespace() + ".Images.mag.png"));
          if (!this.Parent.Controls.Contains(btnLookup))
            this.Parent.Controls.Add(btnLookup);
          btnLookup.Click += new EventHandler(btnLookup_Click);
        }

        btnLookup.SizeMode = PictureBoxSizeMode.StretchImage;
        btnLookup.Size = new Size(Height, Height);
        if (this.Width > Height)
        {
          if (!ResizedForLookup)
            this.Width -= Height;
          ResizedForLookup = true;
        }
        else
          ResizedForLookup = false;

        // base.Right is the shrunken edge, so the button fills the freed strip.
        btnLookup.Location = new Point(base.Right, this.Top);

        if (!btnLookup.Visible)
          btnLookup.Visible = true;
        btnLookup.BringToFront();
      }
      else if (btnLookup != null)
      {
        btnLookup.Visible = false;
        // this.Width is the hidden property. While ResizedForLookup is still true, its getter adds
        // Height and its setter subtracts it, so the net effect is that the base width grows by
        // exactly Height.
        if (ResizedForLookup)
          this.Width += Height;
        ResizedForLookup = false;
      }
      inDisplayLookup = false;

    }

    /// <summary>
    /// Checklist lookups never open from here. The dialog opens only if Query/LookupList.xsl exists
    /// under the data directory. After the dialog closes, gmdlMain.ReturnForm, when set, is shown
    /// again.
    /// </summary>
    private void btnLookup_Click(object sender, EventArgs e)
    {
      if (!Enabled)
      {
        return;
      }
      if (lookup != null && lookup.Type != gfrmLookup.eLookupType.Checklist)
      {
        if (System.IO.File.Exists(gmdlMain.DataDir
          + System.IO.Path.DirectorySeparatorChar + "Query"
          + System.IO.Path.DirectorySeparatorChar + "LookupList.xsl"))
        {
          gfrmLookup frm = new gfrmLookup(lookup.Type, this, lookup.FilterValue());
          frm.LookupPicked += (slp, elp) =>
          {
            if (LookupPicked != null)
              LookupPicked(this, elp);
          };
          frm.ShowDialog();
          if (gmdlMain.ReturnForm != null)
          {
            gmdlMain.ReturnForm.Show();
          }
        }
        else
        {
          Window.mBoxError("Required query file missing.  Please update queries or ask your system manager for assistance.");
        }
      }
    }

    public TextBox Label
    {
      get { return lclLabel; }
    }

    private void Label_Click(object sender, EventArgs e)
    {
      this.Focus();
    }
    private void Panel_Click(object sender, EventArgs e)
    {
      this.Focus();
    }

    /// <summary>
    /// Clicks and focus on the caption, and clicks on the panel, move focus to the text box. The
    /// panel stays suspended from CreatePanel until both SetupLabel and SetupTextBox have run, then
    /// its layout resumes once.
    /// </summary>
    private void InitmyTextbox()
    {
      // Setup label
      lclLabel = new TextBox();
      lclLabel.Click += new EventHandler(Label_Click);
      lclLabel.GotFocus += new EventHandler(Label_Click);

      // Setup Panel
      lclPanel = mdlMyControls.CreatePanel(FieldInfo.Name, lclLabel, this);
      lclPanel.Click += new EventHandler(Panel_Click);

      // Setup Label and TextBox
      FieldInfo.SetupLabel(ref lclLabel);
      FieldInfo.SetupTextBox(this);

      // Resume Layout
      lclPanel.ResumeLayout();
    }

    /// <summary>
    /// Whitespace-only text counts as empty here and in NotEmpty.
    /// </summary>
    public bool Empty
    {
      get
      {
        return string.IsNullOrEmpty(Text.Trim());
      }

    }
    public bool NotEmpty
    {
      get
      {
        return !string.IsNullOrEmpty(Text.Trim());
      }
    }
    public string Trimmed
    {
      get
      {
        return Text.Trim();
      }
    }
    bool inDisplayLookup = false;
    /// <summary>
    /// When the box is resized from outside while the lookup button shows, DisplayLookup re-sizes
    /// and re-places the button without shrinking the box again.
    /// </summary>
    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);

      if (ResizedForLookup && btnLookup != null && !inDisplayLookup)
      {
        DisplayLookup(true);
      }
    }
    /// <summary>
    /// With base width 180, Height 20 and the button shown, Width reads 200, and setting 250 makes
    /// the base width 230. Code that reaches this box as a plain Control gets base.Width instead,
    /// since this property hides rather than overrides.
    /// </summary>
    public new int Width
    {
      get
      {
        int iWidth = base.Width;
        if (ResizedForLookup)
          iWidth += Height;
        return iWidth;
      }
      set
      {
        if (ResizedForLookup)
          base.Width = value - Height;
        else
          base.Width = value;
      }
    }
    public new int Right
    {
      get
      {
        int iRight = base.Right;
        if (ResizedForLookup)
          iRight += Height;
        return iRight;
      }
    }
  }

  public class StockTextBox : myTextbox
  {
    private Label lclDesc;
    private QuantityTextBox lclQty;

    public bool ShowInspection = false;

    public QuantityTextBox Qty
    {
      set
      {
        lclQty = value;
      }
    }

    private Font lclDescAssignedFont;

    /// <summary>
    /// Setting a label records its font as the largest size AdjustTextSize may use and hooks its
    /// Resize. Setting null unhooks the current label, so a label must have been set before.
    /// </summary>
    public Label Description
    {
      get { return lclDesc; }
      set
      {
        if (value == null)
        {
          lclDescAssignedFont = null;
          lclDesc.Resize -= new EventHandler(AdjustTextSize);
          lclDesc = value;
        }
        else
        {
          lclDesc = value;
          lclDescAssignedFont = lclDesc.Font;
          lclDesc.Resize += new EventHandler(AdjustTextSize);
        }
      }
    }
    /// <summary>
    /// Tries font sizes from the assigned size down to 3 in steps of 1. It keeps the first size
    /// whose measured text is narrower than the label or whose doubled height is less than the
    /// label's. A 10-point font that fails at 10 and 9 but fits at 8 ends at 8. If none fit, the
    /// smallest size tried stays.
    /// </summary>
    private void AdjustTextSize(object sender, EventArgs e)
    {
      Label lclLabel = sender as Label;
      float step = 1F;
      float increment = lclDescAssignedFont.Size;
      float minFontSize = 3F;
      Font lclCurrentFont = null;

      Graphics g = lclLabel.CreateGraphics();

      for (float size = increment; size >= minFontSize; size -= step)
      {
        lclCurrentFont = new Font(lclDescAssignedFont.Name, size, lclDescAssignedFont.Style);
        SizeF extent = g.MeasureString(lclLabel.Text, lclCurrentFont);
        if (lclLabel.Width > Convert.ToInt32(extent.Width) || lclLabel.Height > Convert.ToInt32(extent.Height * 2))
        {
          // We're good to store this font
          lclLabel.Font = lclCurrentFont;
          return;
        }
      }
      lclLabel.Font = lclCurrentFont;
    }

    public StockTextBox()
      : base(eFieldType.StockCode)
    {
    }
    /// <summary>
    /// Secondary controls update before the base handler runs. If myTextbox then upper-cases the
    /// text, this method runs again and looks up the upper-case code.
    /// </summary>
    protected override void OnTextChanged(EventArgs e)
    {
      UpdateSecondary();
      base.OnTextChanged(e);
    }

    /// <summary>
    /// On a hit the label shows the stock description. If the item needs inspection and
    /// ShowInspection is set, it shows a red "Inspection Required" notice instead. On a miss the
    /// label is blanked. The linked quantity box has its multiplier reset and takes the alternate,
    /// other or standard stock unit according to the UOM setting.
    /// </summary>
    public void UpdateSecondary()
    {
      if (lclDesc != null)
      {
        lclDesc.BackColor = GlobalInfo.gblInfoColor;
        if (GlobalInfo.StockLookup.Lookup(Text))
        {
          lclDesc.Text = GlobalInfo.StockLookup.DescriptionDisplay.ToString();
          if (GlobalInfo.StockLookup.Inspection == gclsStockCodes.eInspection.Yes && ShowInspection == true)
          {
            lclDesc.Text = GlobalInfo.Translation.Translate("Inspection Required");
            lclDesc.BackColor = Color.Red;
          }
        }
        else
        {
          lclDesc.Text = string.Empty;
        }
        AdjustTextSize(lclDesc, null);
      }

      if (lclQty != null)
      {
        lclQty.Multiplier = 0;
        switch (GlobalInfo.Info.UOM)
        {
          case gclsInfo.eUOM.Alternate:
            lclQty.UOM = GlobalInfo.StockLookup.AUOM;
            break;
          case gclsInfo.eUOM.Other:
            lclQty.UOM = GlobalInfo.StockLookup.OUOM;
            break;
          default:
            lclQty.UOM = GlobalInfo.StockLookup.UOM;
            break;
        }
      }
    }
  }
  public class QuantityTextBox : myTextbox
  {
    private string lclUOM;
    private bool lclUOMDisplay = true;
    private decimal lclQty;
    int lclMultiplier;
    Label lblMult;
    private bool lclValid;
    /// <summary>
    /// Any of these characters makes CheckQty treat the text as an expression for ComputeQty.
    /// </summary>
    char[] lclTestChars = new char[] { 'X', '*', ' ', '+' };
    /// <summary>
    /// -1 means no decimal limit; the Decimals setter accepts 0 to 6 and ignores other values.
    /// </summary>
    int lclDecimals = -1;
    /// <summary>
    /// True while Extra text is shown in the multiplier label, which makes SetInfo leave that label
    /// alone.
    /// </summary>
    bool bExtra = false;
    /// <summary>
    /// Chooses what SetInfo shows: 0 hides the label, 1 shows the multiplier and product, 2 shows
    /// the computed total.
    /// </summary>
    int lclMultDisplay;

    public int Decimals
    {
      set
      {
        if (value >= 0 && value <= 6)
        {
          lclDecimals = value;
        }
      }
    }

    public bool HasMultiplier
    {
      get
      {
        return lblMult != null;
      }
    }

    public string Extra
    {
      set
      {
        if (lblMult != null)
        {
          lblMult.Text = value;
          if (string.IsNullOrEmpty(value))
            lblMult.Visible = false;
          else
            lblMult.Visible = true;

          bExtra = lblMult.Visible;
        }
      }
    }

    public bool UOMDisplay
    {
      set
      {
        lclUOMDisplay = value;
      }
    }

    /// <summary>
    /// Null keeps the current unit but still refreshes the caption. With a unit and UOMDisplay on,
    /// the caption reads "Qty in BOX's:" with the prefix translated. Otherwise it falls back to the
    /// stored caption, or to the translated quantity caption with a colon.
    /// </summary>
    public string UOM
    {
      get
      {
        return lclUOM;
      }
      set
      {
        if (value != null)
        {
          lclUOM = value;
        }
        if (string.IsNullOrEmpty(lclUOM) || !lclUOMDisplay)
        {
          if (!string.IsNullOrEmpty(lclCaption))
          {
            Label.Text = lclCaption;
          }
          else
          {
            Label.Text = GlobalInfo.Translation.Translate(R.gcQuantity) + ":";
          }
        }
        else
        {
          Label.Text = GlobalInfo.Translation.Translate("Qty in") + " " + lclUOM + "'s:";
        }
      }
    }
    /// <summary>
    /// Only a multiplier above 1 applies: 4 with multiplier 6 reads 24, while multiplier 0 or 1
    /// returns 4.
    /// </summary>
    public decimal Quantity
    {
      get
      {
        if (lclMultiplier > 1)
        {
          return lclQty * lclMultiplier;
        }
        else
        {
          return lclQty;
        }
      }
      set
      {
        lclQty = value;
        // Decimals 2 cuts the mask to "#.##", so 1.5 shows as "1.5", and zero formats as empty
        // text under any of these masks. When the text changes, OnTextChanged reparses it, so with
        // the default mask 1.23456 ends up stored as 1.235.
        string mask = "#.###";
        if (lclDecimals == 0)
          mask = "#";
        if (lclDecimals > 0)
          mask = "#.######".Substring(0, lclDecimals + 2);

        Text = lclQty.ToString(mask);
        SetInfo();
      }
    }

    /// <summary>
    /// Cuts typed text to lclDecimals places after the culture's decimal separator and moves the
    /// caret to the end. With Decimals 2, "3.14159" becomes "3.14" and the assignment reparses it.
    /// With Decimals 0, ".5" cuts to ".", which is left untouched.
    /// </summary>
    private void CheckDecimals()
    {
      string strQty = string.Empty;
      string decChar = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
      int i = Text.IndexOf(decChar);
      if (lclDecimals >= 0 && i >= 0 && Text.Length > i + lclDecimals + 1)
      {
        strQty = Text.Substring(0, i + lclDecimals + 1);
      }
      if (!string.IsNullOrEmpty(strQty) && strQty != ".")
      {
        Text = strQty;
        SelectionStart = strQty.Length;
        SelectionLength = 0;
        lclQty = Convert.ToDecimal(strQty);
      }
    }
    /// <summary>
    /// Without a multiplier label from CreateMult, the value is used as the quantity itself. With
    /// one, it is stored and the label shows the product when the value is above 1.
    /// </summary>
    public int Multiplier
    {
      get
      {
        return lclMultiplier;
      }
      set
      {
        if (lblMult != null)
        {
          lclMultiplier = value;
          lclMultDisplay = lclMultiplier > 1 ? 1 : 0;
          SetInfo();
        }
        else
        {
          Quantity = value;
        }
      }
    }
    public bool Valid
    {
      get
      {
        return lclValid;
      }
    }

    /// <summary>
    /// For example, multiplier 6 and quantity 4 show "x 6 = 24 ".
    /// </summary>
    public void SetInfo()
    {
      if (lblMult == null)
      {
        return;
      }
      if (bExtra)
      {
        return;
      }
      switch (lclMultDisplay)
      {
        case 2:
          lblMult.Text = " = " + lclQty.ToString() + " ";
          lblMult.Visible = true;
          break;
        case 1:
          lblMult.Text = "x " + lclMultiplier.ToString() + " = " + (lclQty * lclMultiplier).ToString() + " ";
          lblMult.Visible = true;
          break;
        case 0:
          lblMult.Text = string.Empty;
          lblMult.Visible = false;
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// The position is computed once from the box's current Left, Width and Top, so the label sits
    /// just right of the box as it stands now. The label stays hidden until SetInfo or Extra shows
    /// it.
    /// </summary>
    public void CreateMult()
    {
      lblMult = new Label();
      Panel.Controls.Add(lblMult);
      lblMult.BackColor = GlobalInfo.gblInfoColor;
      lblMult.Location = new Point(Left + Width + 2, Top);
      lblMult.Name = "lblInfo";
      lblMult.Size = new Size((int)(95 * GlobalInfo.gblDisplayFactor.Width), (int)(18 * GlobalInfo.gblDisplayFactor.Height));
      lblMult.Text = string.Empty;
      lblMult.Visible = false;
      lblMult.Font = Window.SizedFont(lblMult);
    }

    /// <summary>
    /// Leaves an empty, valid box with multiplier 1, no unit, no extra text, and the zero toggle
    /// off but enabled. The empty unit rewrites the caption to its fallback.
    /// </summary>
    public new void Clear()
    {
      base.Clear();
      lclQty = 0;
      lclMultiplier = 1;
      lclMultDisplay = 0;
      UOM = string.Empty;
      lclValid = true;
      Extra = string.Empty;
      ZeroSelected = false;
      if (btnZero != null)
        btnZero.Enabled = true;
      SetInfo();
    }

    public QuantityTextBox()
      : base(eFieldType.Quantity)
    {
    }
    public QuantityTextBox(string Name)
      : base(eFieldType.Quantity, Name)
    {
    }

    /// <summary>
    /// Every change first resets the quantity to 0 and marks the box valid, so the invalid look
    /// lasts only while bad text remains. A lone "-", ".", "-." or blank text is accepted as
    /// partial input with quantity 0. "C" or "P" switch the unit to the alternate or other stock
    /// unit and clear the text.
    /// </summary>
    protected override void OnTextChanged(EventArgs e)
    {

      gmdlUtility.WriteDebug("myControls.QuantityTextBox.OnTextChanged", new string[] { Text });
      lclQty = 0;
      this.SuspendLayout();
      if (GlobalInfo.gblUseControlStyling)
      {
        IsValid = true;
      }
      else
      {
        BackColor = System.Drawing.SystemColors.Window;
      }
      lclValid = true;
      if (!(Text.Trim() == "-") && !(Text.Trim() == ".") && !(Text.Trim() == "-.") && Text.Trim().Length > 0)
      {
        switch (Text)
        {
          case "C":
            UOM = GlobalInfo.StockLookup.AUOM;
            Text = string.Empty;
            lclMultiplier = 1;
            break;
          case "P":
            UOM = GlobalInfo.StockLookup.OUOM;
            Text = string.Empty;
            lclMultiplier = 1;
            break;
          default:
            // Text containing X, *, space or + is evaluated as an expression and skips the
            // plain-number parse.
            if (CheckQty())
              break;
            if (!GlobalInfo.TryParseDecimal(Text))
            {
              // With the quantity flag set, characters rejected one at a time by
              // GlobalInfo.TryParseInt32 are removed rather than flagged. The cleaned text is
              // assigned back, which re-runs this method.
              if (GlobalInfo.Info.GetQtyFlag)
              {
                int i = 0;
                string lclTestQty = Text;
                while (i < lclTestQty.Length)
                {
                  if (!GlobalInfo.TryParseInt32(lclTestQty.Substring(i, 1)))
                    lclTestQty = lclTestQty.Remove(i, 1);
                  else
                    i++;
                }

                Text = lclTestQty;

              }
              else
              {
                if (GlobalInfo.gblUseControlStyling)
                {
                  IsValid = false;
                }
                else
                {
                  BackColor = System.Drawing.Color.Red;
                }
                lclValid = false;
              }
            }
            else
            {
              // CheckDecimals may shorten the text, which re-runs this method on the trimmed
              // value.
              lclQty = Convert.ToDecimal(Text);
              CheckDecimals();
            }
            break;
        }
      }

      SetInfo();

      this.ResumeLayout();

      base.OnTextChanged(e);
    }

    private bool CheckQty()
    {
      String strTestQty = Text.Trim().ToUpper();
      if (strTestQty.IndexOfAny(lclTestChars) >= 0)
      {
        lclQty = ComputeQty(strTestQty);
        lclMultDisplay = 2;
        SetInfo();
        return true;
      }
      return false;
    }

    /// <summary>
    /// Reads left to right, gathering digits, "-" and "." into a pending number. At any other
    /// character, the number is applied with the pending operation (1 adds, 2 multiplies), which
    /// then resets to 0. "X" or "*" sets multiply, while "+" or a space after an applied number
    /// sets add. There is no precedence: "2X3+4" gives (0+2)*3+4 = 10, "2 3" gives 5, and a leading
    /// "X3" gives 0.
    /// </summary>
    private decimal ComputeQty(string textQty)
    {
      decimal qty = 0;
      string strValue = string.Empty;
      int func = 1;
      int ix = 0;
      string ltrCurr = null;

      for (ix = 0; ix <= textQty.Length - 1; ix++)
      {
        ltrCurr = textQty.Substring(ix, 1);
        if (GlobalInfo.TryParseInt32(ltrCurr) || ltrCurr == "-" || ltrCurr == ".")
        {
          strValue = strValue + ltrCurr;
        }
        else
        {
          if (strValue.Trim().Length > 0)
            qty = calcQty(ref func, ref strValue, qty);
          switch (ltrCurr)
          {
            case " ":
              if (func == 0)
              {
                func = 1;
              }
              break;
            case "X":
            case "*":
              func = 2;
              break;
            case "+":
              func = 1;
              break;
            default:
              if (GlobalInfo.gblUseControlStyling)
              {
                IsValid = false;
              }
              else
              {
                BackColor = System.Drawing.Color.Red;
              }
              lclValid = false;
              break;
          }
        }
      }
      qty = calcQty(ref func, ref strValue, qty);
      return qty;
    }

    /// <summary>
    /// Func 0 means the last number was already applied, so nothing changes. Text that fails to
    /// parse, such as "-" or "1.2.3", counts as 0.
    /// </summary>
    decimal calcQty(ref int Func, ref string Value, decimal Current)
    {
      decimal iQty = Current;
      if (Func != 0)
      {
        decimal i = 0;
        if (Value.Trim().Length > 0)
        {
          decimal.TryParse(Value.Trim(), out i);
        }
        switch (Func)
        {
          case 1:
            iQty = iQty + i;
            break;
          case 2:
            iQty = iQty * i;
            break;
          default:
            break;
        }
        Func = 0;
        Value = string.Empty;
      }
      return iQty;
    }

    private bool ResizedForButton = false;

    private bool InDisplayButton = false;
    PictureBox btnZero;
    bool zeroSelected = false;

    /// <summary>
    /// The flag is stored even with no button; when a button exists, its picture becomes unlocked
    /// when selected and locked otherwise.
    /// </summary>
    public bool ZeroSelected
    {
      get { return zeroSelected; }
      set
      {
        zeroSelected = value;

        if (btnZero != null)
        {
          if (zeroSelected)
          {
            btnZero.Image = new Bitmap(GlobalInfo.myAssembly.GetManifestResourceStream(Window.GetCurrentNamespace() + ".Images.unlocked.png"));
          }
          else
          {
            btnZero.Image = new Bitmap(GlobalInfo.myAssembly.GetManifestResourceStream(Window.GetCurrentNamespace() + ".Images.locked.png"));
          }
        }
      }
    }

    /// <summary>
    /// Works like DisplayLookup, but Width and Right here are the hidden myTextbox properties. If a
    /// lookup button is also shown, the box still shrinks by Height, OnResize moves the lookup
    /// button to the new edge, and Right includes its strip, so this button lands beyond it. The
    /// first show needs a Parent.
    /// </summary>
    public void DisplayZeroButton(bool display)
    {
      InDisplayButton = true;

      if (display)
      {
        if (btnZero == null)
        {
          btnZero = new PictureBox();
          btnZero.Name = "btnZero";
          btnZero.Image = new Bitmap(GlobalInfo.myAssembly.GetManifestResourceStream(Window.GetCurrentNamespace() + ".Images.locked.png"));
          if (!this.Parent.Controls.Contains(btnZero))
            Parent.Controls.Add(btnZero);
          btnZero.Click += new EventHandler(btnZero_Click);
        }

        btnZero.SizeMode = PictureBoxSizeMode.StretchImage;
        btnZero.Size = new Size(Height, Height);
        if (Width > Height)
        {
          if (!ResizedForButton)
            Width -= Height;
          ResizedForButton = true;
        }
        else
          ResizedForButton = false;

        btnZero.Location = new Point(Right, Top);

        if (!btnZero.Visible)
          btnZero.Visible = true;

        btnZero.TabStop = false;
        btnZero.BringToFront();

      }
      else if (btnZero != null)
      {
        btnZero.Visible = false;
        if (ResizedForButton)
          this.Width += Height;
        ResizedForButton = false;
      }
      InDisplayButton = false;

    }

    /// <summary>
    /// Ignored while the box is disabled; otherwise flips ZeroSelected and with it the picture.
    /// </summary>
    void btnZero_Click(object sender, EventArgs e)
    {
      if (!Enabled)
        return;

      ZeroSelected = !ZeroSelected;
    }
    private void SetZeroImage()
    {
    }
  }


}
