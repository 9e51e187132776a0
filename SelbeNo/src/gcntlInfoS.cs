/*
 * A docked info panel that stacks a message label of fixed scaled height above a grid that fills
 * the rest, using a vertical LinearLayoutPanel. Show reloads the errors, extras or comments table
 * only when Line or AlternateLine has been assigned since the last reload. It fetches into a local
 * table, applies the style and saved column widths, and binds the data last. Column widths are
 * stored under ColumnSettingsName plus the numeric info type. They are restored on each reload and
 * saved on Clear and Dispose, provided a name is set.
 */
using System;
using System.Windows;

namespace SelbeNo {
  public class gcntlInfoS : System.Windows.Forms.UserControl
  {
    private string lclMsg = String.Empty;

    public enum eInfoType
    {
      eInfoTypeBins = 0,
      eInfoTypeLots = 1,
      eInfoTypeSerials = 2,
      eInfoTypeExtra = 3,
      eInfoTypeErrors = 4,
      eInfoTypeComments = 5
    }

    private eInfoType myType;
    /// <summary>
    /// The numeric enum value as text, which makes a per-type key suffix: Comments gives "5", so a
    /// settings name "Foo" becomes "Foo5".
    /// </summary>
    private string InfoType
    {
      get { return ((int)myType).ToString(); }
    }

    /// <summary>
    /// Any assignment sets the flag, even the same value, so Line = Line forces the next Show to
    /// reload.
    /// </summary>
    private bool lineChanged = false;
    private int line = 0;
    public int Line
    {
      get
      {
        return line;
      }
      set
      {
        lineChanged = true;
        line = value;
      }
    }

    private bool alternateLineChanged = false;
    private int alternateLine = 0;
    public int AlternateLine
    {
      get
      {
        return alternateLine;
      }
      set
      {
        alternateLineChanged = true;
        alternateLine = value;
      }
    }

    private System.Windows.Forms.LinearLayoutPanel llMain = new System.Windows.Forms.LinearLayoutPanel(System.Windows.Forms.Orientation.Vertical) { BackColor = GlobalInfo.gblBackColor };

    public eInfoType Type
    {
      set { myType = value; }
    }

    /// <summary>
    /// Saves widths while the style still exists, then unbinds the grid. The change flags stay as
    /// they are, so a later Show reloads only if a line has been assigned since.
    /// </summary>
    public void Clear ()
    {
      // Before the grid is cleared, save its column settings...
      if (this.dgInfo.TableStyles != null && this.dgInfo.TableStyles.Count > 0 && !String.IsNullOrEmpty(this.ColumnSettingsName))
        Window.SaveColumnWidths(this.dgInfo.TableStyles[0], this.ColumnSettingsName + this.InfoType);

      lblmsg.Visible = false;

      dgInfo.DataSource = null;
    }

    public string Message
    {
      set
      {
        lclMsg = value;
        lblmsg.Text = value;
      }
    }

    public string ColumnSettingsName { get; set; }

    public void Show() {
      Show(lclMsg);
    }

    /// <summary>
    /// Returns without touching the grid when no line was assigned since the last reload, which
    /// keeps the current data on screen.
    /// </summary>
    public void Show(string Message)
    {
      // If the data is already displayed and neither of the triggers have changed
      // don't reload the info controls...
      if (!alternateLineChanged && !lineChanged)
        return;

      // Either there's new data to display
      // or we've switched selections and need to refresh it...
      lineChanged = false;
      // Both flags are cleared before loading, so assignments made during this call count toward
      // the next Show.
      alternateLineChanged = false;

      Window.Waiting(true);

      //
      // Header
      //
      lclMsg = Message;
      lblmsg.Text = Message;
      lblmsg.Visible = true;

      dgInfo.RowHeadersVisible = false;
      dgInfo.ReadOnly = true;
      dgInfo.SelectionBackColor = dgInfo.BackColor;
      dgInfo.SelectionForeColor = dgInfo.ForeColor;
      dgInfo.Left = 3;
      dgInfo.Width = Width - 6;

      // Stays null for any type without a case, which leaves the grid bound to nothing.
      System.Data.DataTable dtSource = null;
      switch (myType)
      {
        case eInfoType.eInfoTypeErrors:
          dtSource = GlobalInfo.Options.ErrorView(GlobalInfo.Status.ID);
          if (!dgInfo.TableStyles.Contains(GlobalInfo.Options.View))
          {
            System.Drawing.Font fontGridHeader = new System.Drawing.Font(dgInfo.Font.Name, dgInfo.Font.Size, System.Drawing.FontStyle.Bold);
            dgInfo.TableStyles.Add(GlobalInfo.Options.ErrorStyle(fontGridHeader, dgInfo));
          }
          break;
        case eInfoType.eInfoTypeExtra:
          dtSource = GlobalInfo.Options.ExtraView(GlobalInfo.Status.ID);
          if (!dgInfo.TableStyles.Contains(GlobalInfo.Options.View))
          {
            System.Drawing.Font fontGridHeader = new System.Drawing.Font(dgInfo.Font.Name, dgInfo.Font.Size, System.Drawing.FontStyle.Bold);
            dgInfo.TableStyles.Add(GlobalInfo.Options.ExtraStyle(fontGridHeader, dgInfo));
          }
          break;
        case eInfoType.eInfoTypeComments:
          dtSource = GlobalInfo.Options.CommentView(GlobalInfo.Status.ID, this.Line, this.AlternateLine);
          if (!dgInfo.TableStyles.Contains(GlobalInfo.Options.View))
          {
            System.Drawing.Font fontGridHeader = new System.Drawing.Font(dgInfo.Font.Name, dgInfo.Font.Size, System.Drawing.FontStyle.Bold);
            dgInfo.TableStyles.Add(GlobalInfo.Options.CommentStyle(fontGridHeader, dgInfo));
          }
          // Resetting the field directly leaves lineChanged clear, so the next Show after a
          // comment load reloads only when a line has been assigned again.
          line = 0;
          dgInfo.ReadOnly = true;
          break;
      }

      this.dgInfo.RowHeadersVisible = false;
      this.dgInfo.CaptionVisible = false;

      // Widths are restored before binding, so the saved layout applies when the rows appear.
      if (this.dgInfo.TableStyles.Count > 0 && !String.IsNullOrEmpty(this.ColumnSettingsName))
        Window.RestoreColumnWidths(this.dgInfo.TableStyles[0], this.ColumnSettingsName + this.InfoType);

      dgInfo.DataSource = dtSource;

      Window.Waiting(false);
    }

    public gcntlInfoS()
    {
      //This call is required by the Windows Form Designer.
      InitializeComponent();
    }

    /// <summary>
    /// Saves the current widths before the usual component clean-up. This runs whatever the
    /// disposing flag is.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (this.dgInfo.TableStyles != null && this.dgInfo.TableStyles.Count > 0 && !String.IsNullOrEmpty(this.ColumnSettingsName))
        Window.SaveColumnWidths(this.dgInfo.TableStyles[0], this.ColumnSettingsName + this.InfoType);

      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    //Required by the Windows Form Designer
    private System.ComponentModel.IContainer components;

    //NOTE: The following procedure is required by the Windows Form Designer
    //It can be modified using the Windows Form Designer.  
    //Do not modify it using the code editor.
    [System.Diagnostics.DebuggerStepThrough()]
    private void InitializeComponent()
    {
      this.lblmsg = new System.Windows.Forms.Label();
      this.dgInfo = new SelbeNo.gcntDataGrid();
      ((System.ComponentModel.ISupportInitialize)(this.dgInfo)).BeginInit();
      this.SuspendLayout();
      // 
      // lblmsg
      // 
      this.lblmsg.Name = "lblmsg";
      this.lblmsg.TabStop = false;
      // 
      // dgInfo
      // 
      this.dgInfo.HeaderForeColor = System.Drawing.SystemColors.ControlText;
      this.dgInfo.Name = "dgInfo";
      this.dgInfo.TabStop = false;
      // 
      // gcntlInfoS
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.BackColor = System.Drawing.SystemColors.Window;
      this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.llMain.LayoutMargin = new System.Windows.Forms.Padding(0, 0, 0, 0);
      this.llMain.AddControl(this.lblmsg, System.Windows.Forms.LinearLayoutPanel.LayoutModes.Percent, 100, System.Windows.Forms.LinearLayoutPanel.LayoutModes.Fixed, System.Drawing.Scaling.Scaled(new System.Drawing.Size(0, 21)).Height);
      this.llMain.AddControl(this.dgInfo, System.Windows.Forms.LinearLayoutPanel.LayoutModes.Percent, 100, System.Windows.Forms.LinearLayoutPanel.LayoutModes.FillEvenly, 0);
      this.llMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Controls.Add(this.llMain);
      this.Name = "gcntlInfoS";
      ((System.ComponentModel.ISupportInitialize)(this.dgInfo)).EndInit();
      Window.ScaleControl(this);
      this.ResumeLayout(false);

    }
    internal System.Windows.Forms.Label lblmsg;
    private gcntDataGrid dgInfo;
  }
}
