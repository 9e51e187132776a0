using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SelbeNo.Tests
{
    /// <summary>
    /// The document screen of the batch programs (gfrmMain) and the items screen it opens, in
    /// Receiving against the stand-in.
    /// </summary>
    [Collection("Program")]
    public class BatchProgramTests
    {
        private readonly ProgramFixture P;

        public BatchProgramTests(ProgramFixture P)
        {
            this.P = P;
        }

        internal static T Named<T>(Control Parent, string Name) where T : Control
        {
            return Screens.All<T>(Parent).Single(c => c.Name == Name);
        }

        /// <summary>
        /// Receiving's gfrmMain from the menu's ShowModule, holding no document; Look runs on it.
        /// </summary>
        private void InReceiving(ErpServer Erp, Action<gfrmMain> Look)
        {
            Erp.Connect(P, true, BehindRegistrationCheck: true);
            P.OnUi(delegate
            {
                P.ChooseProgram(gclsInfo.eProgram.eReceiving);
                // The program menu, from which the program is chosen, is the current screen then.
                gmdlMain.CurrentForm = "gfrmProgram";
                GlobalInfo.Status.RemoveAll();
            });
            try
            {
                P.Show(() => gmdlMain.ShowModule(gclsInfo.eProgram.eReceiving), Look);
            }
            finally
            {
                // Left with no screen: the message panel of a screen still open here goes with
                // it, and a save keeps the session (gmdlSave.SaveData sets StayConnected).
                P.OnUi(delegate
                {
                    GlobalInfo.gblMessage.DisableMessage();
                    GlobalInfo.SYSPRO.StayConnected = false;
                    if (GlobalInfo.SYSPRO.LogonStatus)
                        GlobalInfo.SYSPRO.Logoff();
                });
            }
        }

        /// <summary>
        /// Inside InReceiving: New, the order entered and accepted; returns the items screen once
        /// it shows the lines.
        /// </summary>
        private gfrmItems NewReceiver(gfrmMain Main, string Order)
        {
            P.Show<gfrmNew>(() => Named<Button>(Main, "btnNew").PerformClick(), New =>
            {
                Screens.All<TextBox>(New).Single().Text = Order;
                Named<Button>(New, "btnAccept").PerformClick();
            });
            gfrmItems Items = Application.OpenForms.OfType<gfrmItems>().Single(f => f.Visible);
            Ui.Until(() => Named<gcntDataGrid>(Items, "dgItems").DataSource != null, "the order's lines");
            return Items;
        }

        [Fact]
        public void ReceivingTakesAPurchaseOrderIntoTheItemsScreenAndBack()
        {
            using (ErpServer Erp = new ErpServer())
            {
                InReceiving(Erp, Main =>
                {
                    gfrmItems Items = NewReceiver(Main, "200");
                    Assert.Equal(2, ((DataTable)Named<gcntDataGrid>(Items, "dgItems").DataSource).Rows.Count);

                    // Closing unfinished ("Input Complete?" No) saves the receiver and returns.
                    P.Answers.Enqueue(DialogResult.No);
                    Items.btnClose.PerformClick();
                    Ui.Until(() => !Items.Visible, "the items screen to close");
                    DataRow Held = ((DataTable)Named<gcntDataGrid>(Main, "dgInfo").DataSource).Rows.Cast<DataRow>().Single();
                    Assert.Equal("000200", Held[clsStatus.ColEXTRA]);
                    Assert.Equal("Saved", Held[clsStatus.ColSTATUS]);
                });
                Assert.Contains("EDIGCS", Erp.Log.ToString());
            }
        }

        /// <summary>
        /// The items screen's feedback and its Actions menu: a stock code not on the order shows
        /// the error and, with the error sound off (a setting of the server's), sounds the failure
        /// beeps; Actions → Images opens the document's pictures.
        /// </summary>
        [Fact]
        public void TheItemsScreenBeepsAStockCodeNotOnTheOrderAndOpensTheImages()
        {
            string Sound = P.OnUi(() => GlobalInfo.Info.FindInfoString("Errors", "Sound"));
            using (ErpServer Erp = new ErpServer())
            try
            {
                P.OnUi(() => GlobalInfo.Info.SetError("Sound", "No"));
                InReceiving(Erp, Main =>
                {
                    gfrmItems Items = NewReceiver(Main, "200");
                    P.Messages.Clear();
                    Items.ProcessInput("C300");
                    Assert.EndsWith(P.Messages.Single(), Items.tsLabel.Text);
                    gfrmImages Shown = null;
                    P.Show<gfrmImages>(delegate
                    {
                        Screens.MenuItem(Items, "Actions", "Images").PerformClick();
                        Ui.Until(() => Shown != null, "the images screen");
                        // Mono closes no form while a modal one (gfrmMain) is the active form, as
                        // it stays here without the user's tap on the screen.
                        Shown.Dispose();
                    }, Images => Shown = Images);
                    P.Answers.Enqueue(DialogResult.No);
                    Items.btnClose.PerformClick();
                    Ui.Until(() => !Items.Visible, "the items screen to close");
                });
            }
            finally
            {
                P.OnUi(() => GlobalInfo.Info.SetError("Sound", Sound));
            }
        }

        /// <summary>
        /// A scanner's scan: queued and signalled from the scanner's own thread to the handler the
        /// active screen set (FormBase), it reaches gfrmMain's ProcessInput on the UI thread, which
        /// takes an order it does not hold as the first entry of a new document.
        /// </summary>
        [Fact]
        public void AScannedOrderOnTheDocumentScreenStartsANewDocument()
        {
            using (ErpServer Erp = new ErpServer())
            {
                InReceiving(Erp, Main =>
                {
                    bool Shown = false;
                    P.Show<gfrmNew>(delegate
                    {
                        new System.Threading.Thread(delegate ()
                        {
                            GlobalInfo.gblScans.AddToQueue("201");
                            Scanning.MyEventHandler?.Invoke(null, EventArgs.Empty);
                        }).Start();
                        Ui.Until(() => Shown, "the new document screen");
                    }, New =>
                    {
                        Shown = true;
                        Assert.Equal(new[] { "000201" }, Named<ListBox>(New, "lbNew").Items.Cast<string>());
                    });
                });
            }
        }

        /// <summary>
        /// With the select-if-multiple option, a stock code on two open lines of the order offers
        /// those lines (gcntDataGrid.SelectRows), and the one chosen is the line selected.
        /// </summary>
        [Fact]
        public void AStockCodeOnTwoLinesOffersThemAndSelectsTheOneChosen()
        {
            using (ErpServer Erp = new ErpServer())
            try
            {
                P.OnUi(() => GlobalInfo.Info.SaveInfo("SelectIfMult", gclsInfo.eProgram.eReceiving, "Yes"));
                InReceiving(Erp, Main =>
                {
                    gfrmItems Items = NewReceiver(Main, "202");
                    object Chosen = null;
                    P.Show<gfrmSelectRecord>(() => Fields.Fill(Items, "tbStock", "A100", "tbQty", string.Empty), Select =>
                    {
                        gcntDataGrid Offered = Named<gcntDataGrid>(Select, "dgItems");
                        DataTable Rows = (DataTable)Offered.DataSource;
                        Assert.Equal(new object[] { "A100", "A100" }, Rows.Rows.Cast<DataRow>().Select(r => r["StockCode"]));
                        Chosen = Rows.Rows[1]["Item"];
                        Rectangle Cell = Offered.GetCellBounds(1, 0);
                        Ui.Click(Offered, new Point(Cell.X + 2, Cell.Y + 2));
                    });
                    gcntDataGrid Lines = Named<gcntDataGrid>(Items, "dgItems");
                    DataView Shown = ((DataTable)Lines.DataSource).DefaultView;
                    Assert.Equal(new[] { Chosen }, Enumerable.Range(0, Shown.Count).Where(i => Lines.IsSelected(i)).Select(i => Shown[i]["Item"]));
                });
            }
            finally
            {
                P.OnUi(() => GlobalInfo.Info.ClearCode("SelectIfMult"));
            }
        }

        /// <summary>
        /// With the offered lines sorted, the line tapped is the one selected.
        /// </summary>
        [Fact]
        public void TheLineTappedInASortedOfferIsTheOneSelected()
        {
            using (ErpServer Erp = new ErpServer())
            try
            {
                P.OnUi(() => GlobalInfo.Info.SaveInfo("SelectIfMult", gclsInfo.eProgram.eReceiving, "Yes"));
                InReceiving(Erp, Main =>
                {
                    gfrmItems Items = NewReceiver(Main, "202");
                    object Chosen = null;
                    P.Show<gfrmSelectRecord>(() => Fields.Fill(Items, "tbStock", "A100", "tbQty", string.Empty), Select =>
                    {
                        gcntDataGrid Offered = Named<gcntDataGrid>(Select, "dgItems");
                        DataTable Rows = (DataTable)Offered.DataSource;
                        Offered.SortColumn("Item", false);
                        Chosen = Rows.DefaultView[0]["Item"];
                        Assert.Equal(Rows.Rows[1]["Item"], Chosen);
                        Rectangle Cell = Offered.GetCellBounds(0, 0);
                        Ui.Click(Offered, new Point(Cell.X + 2, Cell.Y + 2));
                    });
                    gcntDataGrid Lines = Named<gcntDataGrid>(Items, "dgItems");
                    DataView Shown = ((DataTable)Lines.DataSource).DefaultView;
                    Assert.Equal(new[] { Chosen }, Enumerable.Range(0, Shown.Count).Where(i => Lines.IsSelected(i)).Select(i => Shown[i]["Item"]));
                });
            }
            finally
            {
                P.OnUi(() => GlobalInfo.Info.ClearCode("SelectIfMult"));
            }
        }

        /// <summary>
        /// The quantity panel of the items screen (Change on a line) opens its keypad inside it,
        /// takes a decimal quantity from the keys and counts it on the line.
        /// </summary>
        [Fact]
        public void TheQuantityKeypadCountsADecimalQuantityOnALine()
        {
            using (ErpServer Erp = new ErpServer())
            {
                InReceiving(Erp, Main =>
                {
                    gfrmItems Items = NewReceiver(Main, "201");
                    gcntDataGrid Lines = Named<gcntDataGrid>(Items, "dgItems");
                    Rectangle Cell = Lines.GetCellBounds(0, 0);
                    Ui.Click(Lines, new Point(Cell.X + 2, Cell.Y + 2));
                    Items.cMenuChange.PerformClick();
                    gcntlQty Qty = Screens.All<gcntlQty>(Items).Single();
                    gcntlNumbers Keypad = Screens.All<gcntlNumbers>(Qty).Single();
                    Assert.True(Qty.Visible && Keypad.Visible);
                    Assert.True(Items.ClientRectangle.Contains(Qty.Bounds) && Qty.ClientRectangle.Contains(Keypad.Bounds));
                    foreach (string Key in new[] { "1", ".", "5" })
                        Named<Button>(Keypad, "btn" + Key).PerformClick();
                    Assert.Equal("1.5", Qty.Text);
                    Named<Button>(Keypad, "btnEnter").PerformClick();
                    Ui.Until(() => !Qty.Visible, "the quantity panel to close");
                    Ui.Until(() => (decimal)((DataTable)Lines.DataSource).Rows[0]["Counted"] == 1.5m, "the line counted");
                });
            }
        }

        /// <summary>
        /// The recall panel of gfrmMain (Actions, Recall): its keypad takes no decimals and
        /// refuses a digit past its maximum of nine.
        /// </summary>
        [Fact]
        public void TheRecallKeypadTakesNineDigitsAndNoDecimals()
        {
            using (ErpServer Erp = new ErpServer())
            {
                InReceiving(Erp, Main =>
                {
                    Screens.MenuItem(Main, "Actions", "Recall").PerformClick();
                    gcntlID Recall = Screens.All<gcntlID>(Main).Single();
                    gcntlNumbers Keypad = Screens.All<gcntlNumbers>(Recall).Single();
                    Assert.True(Recall.Visible && Recall.ClientRectangle.Contains(Keypad.Bounds));
                    P.Messages.Clear();
                    foreach (char Key in "1234.567890")
                        Named<Button>(Keypad, "btn" + Key).PerformClick();
                    Assert.Equal("123456789", Recall.Text);
                    Assert.Equal(new[] { "Entry can not be larger the 9 digits" }, P.Messages);
                    Named<Button>(Keypad, "btnCancel").PerformClick();
                    Assert.False(Recall.Visible);
                });
            }
        }

        /// <summary>
        /// Visible controls of a column stack in the order added, each LayoutMargin apart, across
        /// the panel less its margins, the last ending at the panel's foot less its margin.
        /// </summary>
        private static void AssertColumnFilled(LinearLayoutPanel Column)
        {
            Padding M = Column.LayoutMargin;
            int Top = 0;
            foreach (Control Row in Column.Controls.Cast<Control>().Where(c => c.Visible))
            {
                Assert.Equal(new Rectangle(M.Left, Top + M.Top, Column.ClientSize.Width - M.Horizontal, Row.Height), Row.Bounds);
                Top = Row.Bottom + M.Bottom;
            }
            Assert.Equal(Column.ClientSize.Height, Top);
        }

        /// <summary>
        /// LinearLayoutPanel's modes as the two screens use them: gfrmMain's column (a fixed
        /// header, the list filling what is left, the commands row sharing its width evenly) fills
        /// the client area under the menu; gfrmItems' column sizes its panels to their contents,
        /// leaves the hidden input panel out and gives the rest to the lines.
        /// </summary>
        [Fact]
        public void TheDocumentAndItemsScreensLayTheirColumnsOutByTheirModes()
        {
            using (ErpServer Erp = new ErpServer())
            {
                InReceiving(Erp, Main =>
                {
                    LinearLayoutPanel Column = Main.Controls.OfType<LinearLayoutPanel>().Single();
                    Assert.Equal(Main.ClientSize, Column.Size);
                    AssertColumnFilled(Column);
                    Button New = Named<Button>(Main, "btnNew"), Exit = Named<Button>(Main, "btnExit");
                    Assert.Equal(New.Width, Exit.Width);
                    Assert.InRange(Exit.Parent.ClientSize.Width - Exit.Right - New.Left, 0, 1);

                    gfrmItems Items = NewReceiver(Main, "200");
                    Column = (LinearLayoutPanel)Named<gcntDataGrid>(Items, "dgItems").Parent;
                    AssertColumnFilled(Column);
                    Control[] Rows = Column.Controls.Cast<Control>().ToArray();
                    Assert.Equal(Scaling.Scaled(new Size(0, 21)).Height, Rows[0].Height);
                    Assert.False(Items.PanelInput.Visible);
                    foreach (Control Panel in new[] { Rows[1], Items.PanelBtns })
                        Assert.Equal(Panel.GetPreferredSize(Size.Empty).Height, Panel.Height);
                });
            }
        }

        /// <summary>
        /// A click on the header of the column the lines are sorted on turns the order round, each
        /// time; the items screen keeps the sort among its settings.
        /// </summary>
        [Fact]
        public void TheLinesSortOnAHeaderClickAndTheScreenKeepsTheSort()
        {
            using (ErpServer Erp = new ErpServer())
            {
                InReceiving(Erp, Main =>
                {
                    gfrmItems Items = NewReceiver(Main, "200");
                    gcntDataGrid Lines = Named<gcntDataGrid>(Items, "dgItems");
                    Rectangle Cell = Lines.GetCellBounds(0, 0);
                    Point Header = new Point(Cell.X + 5, Cell.Y - 5);
                    Assert.Equal(DataGrid.HitTestType.ColumnHeader, Lines.HitTest(Header).Type);
                    // The screen opens sorted on its first column, ascending; each click turns it.
                    foreach (bool Ascending in new[] { false, true })
                    {
                        Ui.Click(Lines, Header);
                        Assert.Equal("DisplayStk", Lines.SortedOnColumn);
                        Assert.Equal(Ascending, Lines.SortedColumnAscending);
                        Assert.Equal(Ascending ? "A100" : "B200", Lines[0, 0]);
                        Assert.Equal("DisplayStk," + Ascending, GlobalInfo.Info.FindInfoString(Window.TableColumnsSort, Items.Name + GlobalInfo.gblSystem));
                    }
                });
            }
        }
    }
}
