using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace SelbeNo.Tests
{
    /// <summary>
    /// The LP screens, opened from the menu as the run loop opens them, against the stand-in. An
    /// LP screen that turns the licence check off around its own post leaves it in force after.
    /// </summary>
    [Collection("Program")]
    public class LicensePlateTests
    {
        private readonly ProgramFixture P;

        public LicensePlateTests(ProgramFixture P)
        {
            this.P = P;
        }

        [Fact]
        public void LPBinTransferQueriesThePlateAndMovesItBehindTheLicenceCheck()
        {
            using (ErpServer Erp = new ErpServer())
            {
                P.OnUi(delegate
                {
                    P.Messages.Clear();
                    P.ChooseProgram(gclsInfo.eProgram.eLPBinTransfers);
                    GlobalInfo.Info.Bins = true;
                });
                Erp.Connect(P, true);
                // The plate is scanned last: its lookup runs within the post.
                P.Show<clsFrmLPBinTransfers>(() => gmdlMain.ShowModule(gclsInfo.eProgram.eLPBinTransfers), Screen =>
                {
                    Fields.Fill(Screen, "tbBin", "B01", "tbLP", "LP000000000000001");
                    Fields.Post(Screen);
                });
                P.OnUi(delegate
                {
                    Assert.Empty(P.Messages);
                    Assert.Equal("Registration check failed", GlobalInfo.SYSPRO.CheckLogonDetailed());
                    GlobalInfo.SYSPRO.DisableRegistrationCheck();
                    XElement Plate = XElement.Parse(GlobalInfo.SYSPRO.Query("EDILPQ", new AskQueryClass().LPQuery("LP000000000000001").XMLString));
                    Assert.Equal("B01", Plate.Descendants("Bin").First().Value);
                    // The plate and the plate on it moved with their stock (20 and 12).
                    Assert.Contains("<BinItem><Bin>B01</Bin><QtyOnHand>32</QtyOnHand></BinItem>",
                        GlobalInfo.SYSPRO.Query("INVQRY", "<Query><Key><StockCode>A100</StockCode></Key><Option><IncludeBins>Y</IncludeBins></Option></Query>"));
                });
            }
        }

        /// <summary>
        /// LP Add Stock: a stock code not in the table, answered No to "Accept?", is not listed;
        /// a known one is.
        /// </summary>
        [Fact]
        public void LPAddStockListsNoStockCodeRefusedAsUnknown()
        {
            P.OnUi(delegate
            {
                P.Messages.Clear();
                P.ChooseProgram(gclsInfo.eProgram.eLPAddStock);
                GlobalInfo.StockLookup.Clear();
                GlobalInfo.StockLookup.StockCode = "A100";
                Assert.True(GlobalInfo.StockLookup.Add());
            });
            try
            {
                P.Show<clsFrmLPAddStock>(() => gmdlMain.ShowModule(gclsInfo.eProgram.eLPAddStock), Screen =>
                {
                    ListBox Listed = Fields.Find<ListBox>(Screen, "boxLabelType");
                    Fields.Fill(Screen, "tbLPParent", "LP000000000000001", "tbStock", "XX99", "tbQty", "1");
                    P.Answers.Enqueue(DialogResult.No);
                    Fields.Find<Button>(Screen, "btnAdd").PerformClick();
                    Assert.Empty(Listed.Items);
                    Assert.Equal("Unknown Stock Code - Accept?", P.Messages.First());
                    Fields.Fill(Screen, "tbStock", "A100", "tbQty", "1");
                    Fields.Find<Button>(Screen, "btnAdd").PerformClick();
                    Assert.Equal(new object[] { "S: A100 / 1" }, Listed.Items.Cast<object>());
                });
            }
            finally
            {
                P.OnUi(() => GlobalInfo.StockLookup.ClearTable());
            }
        }

        /// <summary>
        /// LP Warehouse Transfers moves the plate to the warehouse and bin typed; the To Bin box
        /// takes a bin code (20 characters), not a warehouse code (10).
        /// </summary>
        [Fact]
        public void LPWhseTransferMovesThePlateToTheBinTyped()
        {
            using (ErpServer Erp = new ErpServer())
            {
                P.OnUi(delegate
                {
                    P.Messages.Clear();
                    P.ChooseProgram(gclsInfo.eProgram.eLPWhseTransfers);
                    GlobalInfo.Info.Bins = true;
                });
                Erp.Connect(P, true, true);
                P.Show<clsFrmLPWhseTransfers>(() => gmdlMain.ShowModule(gclsInfo.eProgram.eLPWhseTransfers), Screen =>
                {
                    Assert.Equal(20, Fields.Find<TextBox>(Screen, "tbBin").MaxLength);
                    Fields.Fill(Screen, "tbLP", "LP000000000000001", "tbWH", "RM", "tbBin", "R01");
                    Fields.Post(Screen);
                });
                P.OnUi(delegate
                {
                    Assert.Empty(P.Messages);
                    GlobalInfo.SYSPRO.DisableRegistrationCheck();
                    XElement Plate = XElement.Parse(GlobalInfo.SYSPRO.Query("EDILPQ", new AskQueryClass().LPQuery("LP000000000000001").XMLString));
                    Assert.Equal(new[] { "RM", "R01" }, new[] { "Warehouse", "Bin" }.Select(e => Plate.Descendants(e).First().Value));
                });
            }
        }

        /// <summary>
        /// LP Transfer Stock sends the plate the stock comes from as well as the one it goes to.
        /// </summary>
        [Fact]
        public void LPTransferStockTakesTheStockFromTheCurrentPlate()
        {
            using (ErpServer Erp = new ErpServer())
            {
                P.OnUi(delegate
                {
                    P.Messages.Clear();
                    P.ChooseProgram(gclsInfo.eProgram.eLPStockTransfer);
                });
                Erp.Connect(P, true, true);
                P.Show<clsFrmLPStockTransfer>(() => gmdlMain.ShowModule(gclsInfo.eProgram.eLPStockTransfer), Screen =>
                {
                    Fields.Fill(Screen, "tbLPParent", "LP000000000000001", "tbLPNewParent", "LP000000000000002", "tbStock", "A100", "tbQty", "3");
                    Fields.Post(Screen);
                });
                P.OnUi(delegate
                {
                    Assert.Empty(P.Messages);
                    Assert.Equal(new[] { "17", "15" }, new[] { "LP000000000000001", "LP000000000000002" }.Select(Plate =>
                        XElement.Parse(GlobalInfo.SYSPRO.Query("EDILPQ", new AskQueryClass().LPQuery(Plate).XMLString)).Element("LicensePlate").Element("Item").Element("Quantity").Value));
                });
            }
        }

        /// <summary>
        /// LP Split changing the stock code takes the old code off the plate it splits from.
        /// </summary>
        [Fact]
        public void LPSplitToANewStockCodeTakesTheOldCodeOffTheCurrentPlate()
        {
            using (ErpServer Erp = new ErpServer())
            try
            {
                P.OnUi(delegate
                {
                    P.Messages.Clear();
                    P.ChooseProgram(gclsInfo.eProgram.eLPSplit);
                    GlobalInfo.Info.SaveInfo("Change", gclsInfo.eProgram.eLPSplit, "Yes");
                });
                Erp.Connect(P, true, true);
                P.Show<clsFrmLPSplit>(() => gmdlMain.ShowModule(gclsInfo.eProgram.eLPSplit), Screen =>
                {
                    Fields.Fill(Screen, "tbLPParent", "LP000000000000006", "tbStock", "FG100", "tbQty", "1", "tbNewStock", "A100");
                    Fields.Post(Screen);
                });
                P.OnUi(delegate
                {
                    Assert.Empty(P.Messages);
                    GlobalInfo.SYSPRO.DisableRegistrationCheck();
                    XElement Plate = XElement.Parse(GlobalInfo.SYSPRO.Query("EDILPQ", new AskQueryClass().LPQuery("LP000000000000006").XMLString));
                    Assert.Equal("3", Plate.Element("LicensePlate").Element("Item").Element("Quantity").Value);
                });
            }
            finally
            {
                P.OnUi(() => GlobalInfo.Info.ClearCode("Change"));
            }
        }

        /// <summary>
        /// LP Acceptance: a sales order with no job yet creates one (Action A) for the order's
        /// stock code and quantity; a carton's weight from a mill roll is allocated to and issued
        /// on the job from the roll, which keeps the rest, and the carton is received on it.
        /// </summary>
        [Fact]
        public void LPAcceptanceAcceptsACartonFromAMillRollOnTheOrdersJob()
        {
            using (ErpServer Erp = new ErpServer())
            try
            {
                P.OnUi(delegate
                {
                    P.Messages.Clear();
                    P.ChooseProgram(gclsInfo.eProgram.eLPAcceptance);
                    GlobalInfo.Info.SaveInfo("FinishedWhse", gclsInfo.eProgram.eLPAcceptance, "FG");
                    GlobalInfo.Info.SaveInfo("CompWhse", gclsInfo.eProgram.eLPAcceptance, "FI");
                });
                Erp.Connect(P, true, true);
                string Job = null;
                P.Show<clsFrmLPAcceptance>(() => gmdlMain.ShowModule(gclsInfo.eProgram.eLPAcceptance), Screen =>
                {
                    // The job shows within the post, which clears the screen once it is done.
                    TextBox Shown = Fields.Find<TextBox>(Screen, "tbJob");
                    Shown.TextChanged += (s, e) => Job = Shown.Text.Length > 0 ? Shown.Text : Job;
                    Fields.Fill(Screen, "tbSO", "100", "tbCustom2", "MR0001", "tbWeight", "52");
                    Fields.Post(Screen);
                });
                P.OnUi(delegate
                {
                    AskQueryClass Query = new AskQueryClass();
                    GlobalInfo.SYSPRO.DisableRegistrationCheck();
                    Assert.True(Query.ParseJobQuery(Job), string.Join(" | ", P.Messages));
                    Assert.Equal(("A100", 10m, 1m), (Query.StockCode, Query.QtyToMake, Query.QtyManufactured));
                    Assert.Empty(P.Messages);
                    Assert.Contains("<QtyOnHand>448</QtyOnHand>", GlobalInfo.SYSPRO.Query("INVQRY", "<Query><Key><StockCode>MR100</StockCode></Key></Query>"));
                    Assert.Contains("<QtyOnHand>448</QtyOnHand>", GlobalInfo.SYSPRO.Query("INVQSE", "<Query><Filter><SerialNumber FilterValue=\"MR0001\" /></Filter></Query>"));
                });
            }
            finally
            {
                P.OnUi(delegate
                {
                    GlobalInfo.Info.ClearCode("FinishedWhse");
                    GlobalInfo.Info.ClearCode("CompWhse");
                });
            }
        }

        /// <summary>
        /// LP Acceptance of two cartons in one post counts both on the order line.
        /// </summary>
        [Fact]
        public void LPAcceptanceOfTwoCartonsCountsBothOnTheOrder()
        {
            using (ErpServer Erp = new ErpServer())
            try
            {
                P.OnUi(delegate
                {
                    P.Messages.Clear();
                    P.ChooseProgram(gclsInfo.eProgram.eLPAcceptance);
                    GlobalInfo.Info.SaveInfo("FinishedWhse", gclsInfo.eProgram.eLPAcceptance, "FG");
                    GlobalInfo.Info.SaveInfo("CompWhse", gclsInfo.eProgram.eLPAcceptance, "FI");
                    GlobalInfo.Info.SaveInfo("AskQty", gclsInfo.eProgram.eLPAcceptance, "Yes");
                    foreach (string[] Field in new[] { new[] { "SOFinished", "Finished" }, new[] { "SOPalletLP", "PalletLP" }, new[] { "SOPalletCount", "PalletCount" }, new[] { "SOLastCarton", "LastCarton" } })
                        GlobalInfo.Info.SaveInfo("CFF", gclsInfo.eProgram.eUniversal, Field[0], Field[1]);
                    // The screen reads its settings when it is made.
                    My.MyProject.Forms.clsFrmLPAcceptance = null;
                });
                Erp.Connect(P, true, true);
                P.Show<clsFrmLPAcceptance>(() => gmdlMain.ShowModule(gclsInfo.eProgram.eLPAcceptance), Screen =>
                {
                    Fields.Fill(Screen, "tbSO", "100", "tbCustom2", "MR0001", "tbWeight", "52", "tbQty", "2");
                    Fields.Post(Screen);
                });
                P.OnUi(delegate
                {
                    GlobalInfo.SYSPRO.DisableRegistrationCheck();
                    Assert.Empty(P.Messages);
                    Assert.Contains("<Numeric>2</Numeric>", GlobalInfo.SYSPRO.Query("EDIQCF", "<Query><CFFType>ORD</CFFType><CFFName>Finished</CFFName><Key1>100</Key1></Query>"));
                });
            }
            finally
            {
                P.OnUi(delegate
                {
                    GlobalInfo.Info.ClearCode("FinishedWhse");
                    GlobalInfo.Info.ClearCode("CompWhse");
                    GlobalInfo.Info.ClearCode("AskQty");
                    GlobalInfo.Info.ClearCode("CFF");
                    My.MyProject.Forms.clsFrmLPAcceptance = null;
                });
            }
        }

        /// <summary>
        /// LP Build Kit refuses a plate whose stock code is not on the kit's bill once, and leaves
        /// its box empty for the next plate.
        /// </summary>
        [Fact]
        public void LPBuildKitRefusesAPlateNotOnTheBillOnce()
        {
            using (ErpServer Erp = new ErpServer())
            {
                Erp.Connect(P, true, true);
                P.OnUi(delegate
                {
                    P.Messages.Clear();
                    P.ChooseProgram(gclsInfo.eProgram.eLPBuildKit);
                    // A plate of B200, which the bill of FG100 does not hold.
                    Post.Clear();
                    Post.Plate = "LP000000000000009";
                    Post.Quantity = 1;
                    Assert.True(Post.PerformLPMaster());
                    Post.Clear();
                    Post.ParentPlate = "LP000000000000009";
                    Post.StockCode = "B200";
                    Post.Quantity = 5;
                    Assert.True(Post.PerformLPDetail());
                });
                P.Show<clsFrmLPBuildKit>(() => gmdlMain.ShowModule(gclsInfo.eProgram.eLPBuildKit), Screen =>
                {
                    TextBox Plate = Fields.Find<TextBox>(Screen, "tbLP");
                    Fields.Fill(Screen, "tbStock", "FG100", "tbBoxSize", "1", "tbLP", "LP000000000000009");
                    Fields.Find<Button>(Screen, "btnPost").Focus();
                    DateTime Until = DateTime.Now.AddSeconds(5);
                    Ui.Until(() => DateTime.Now > Until, "five seconds");
                    Assert.Equal(new[] { "Component stock code not on BOM" }, P.Messages);
                    Assert.Equal(string.Empty, Plate.Text);
                    Assert.True(Plate.Focused);
                });
            }
        }
    }
}
