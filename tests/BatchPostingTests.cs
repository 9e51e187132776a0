using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using SelbeNo.My;
using Xunit;
using static SelbeNo.Tests.BatchProgramTests;

namespace SelbeNo.Tests
{
    /// <summary>
    /// Batch programs whose documents are made on the handheld (New, the create screen): lines
    /// are entered on the items screen, Close posts them to the stand-in and returns to the
    /// document list.
    /// </summary>
    [Collection("Program")]
    public class BatchPostingTests
    {
        private readonly ProgramFixture P;

        public BatchPostingTests(ProgramFixture P)
        {
            this.P = P;
        }

        /// <summary>
        /// The program's document screen from the menu's ShowModule, connected to the stand-in
        /// with the stock codes fetched (and cleared after): New with First, the create screen
        /// accepted; Lines runs on the items screen, whose messages must then be Refused. Close
        /// ("Input Complete?" Yes) must post and return to an empty document list; gives the
        /// messages shown after that question.
        /// </summary>
        private string[] Document(ErpServer Erp, gclsInfo.eProgram Program, string First, Action<gfrmItems> Lines, params string[] Refused)
        {
            Erp.Connect(P, true, BehindRegistrationCheck: true);
            try
            {
                StockCodes(true);
                P.OnUi(delegate
                {
                    // The update turns the licence check on again when done.
                    GlobalInfo.SYSPRO.DisableRegistrationCheck();
                    P.ChooseProgram(Program);
                    gmdlMain.CurrentForm = "gfrmProgram";
                    GlobalInfo.Status.RemoveAll();
                });
                P.Show<gfrmMain>(() => gmdlMain.ShowModule(Program), Main =>
                {
                    P.Show<gfrmNew>(() => Named<Button>(Main, "btnNew").PerformClick(), New =>
                    {
                        Screens.All<TextBox>(New).Single().Text = First;
                        P.Show<gfrmCreate>(() => Named<Button>(New, "btnAccept").PerformClick(), Create => Create.btnAccept.PerformClick());
                    });
                    gfrmItems Items = Application.OpenForms.OfType<gfrmItems>().Single(f => f.Visible);
                    Ui.Until(() => Named<gcntDataGrid>(Items, "dgItems").DataSource != null, "the document's lines");
                    P.Messages.Clear();
                    Lines(Items);
                    Assert.Equal(Refused, P.Messages);
                    P.Messages.Clear();
                    P.Answers.Enqueue(DialogResult.Yes);
                    Items.btnClose.PerformClick();
                    Ui.Until(() => !Items.Visible, "the items screen to close");
                    Assert.Empty(((DataTable)Named<gcntDataGrid>(Main, "dgInfo").DataSource).Rows);
                });
                return P.OnUi(() => P.Messages.Skip(1).ToArray());
            }
            finally
            {
                StockCodes(false);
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
        /// Services → Updates: Clear → Stock Codes, then, with Fetch, the stock codes fetched
        /// afresh.
        /// </summary>
        private void StockCodes(bool Fetch)
        {
            P.Show<gfrmProgram>(() => MyProject.Forms.gfrmProgram.ShowDialog(), Menu =>
                P.Show<gfrmUpdate>(() => Screens.MenuItem(Menu, "Services", "Updates").PerformClick(), Update =>
                {
                    Screens.MenuItem(Update, "Clear", "Stock Codes").PerformClick();
                    Update.cbStockCodes.Checked = Fetch;
                    if (Fetch)
                        Update.btnUpdate.PerformClick();
                }));
        }

        /// <summary>
        /// Types a line into the items screen's fields (Name, Text pairs), each of which must take
        /// input, and taps Save, which takes the focus as a tap does.
        /// </summary>
        private static void Enter(gfrmItems Items, params string[] NamesAndTexts)
        {
            for (int i = 0; i < NamesAndTexts.Length; i += 2)
            {
                Fields.Fill(Items, NamesAndTexts[i], NamesAndTexts[i + 1]);
                Assert.True(Fields.Find<Control>(Items, NamesAndTexts[i]).Enabled, NamesAndTexts[i] + " is disabled");
            }
            Button Save = Named<Button>(Items, "btnSave");
            Save.Focus();
            Application.DoEvents();
            Save.PerformClick();
        }

        /// <summary>
        /// Replenishment takes stock codes not yet on its line (none are) and orders them from
        /// their suppliers.
        /// </summary>
        [Fact]
        public void ReplenishmentTakesNewStockCodesAndOrdersThem()
        {
            using (ErpServer Erp = new ErpServer())
            {
                string[] Posted = Document(Erp, gclsInfo.eProgram.eReplenishment, "R2", Items =>
                {
                    Enter(Items, "tbStock", "A100", "tbQty", "3");
                    Enter(Items, "tbStock", "D400", "tbQty", "5");
                    Enter(Items, "tbStock", "ZZZ9");
                }, "Invalid stock code");
                Assert.Equal(new[] { "Purchase order 000203 from supplier S001 for line R2" + GlobalInfo.CrLf + "Purchase order 000204 from supplier S002 for line R2" }, Posted);
            }
        }

        /// <summary>
        /// Staged Bin Transfers: the Bin field takes the bins pulled from (each line pulled is
        /// expected) and, after Put, the bin put to; the post moves the stock between them.
        /// </summary>
        [Fact]
        public void StagedBinTransferPullsIntoLinesAndPutsThemAway()
        {
            bool Bins = P.OnUi(() => GlobalInfo.Info.Bins);
            using (ErpServer Erp = new ErpServer())
            try
            {
                P.OnUi(() => GlobalInfo.Info.Bins = true);
                Document(Erp, gclsInfo.eProgram.eStagedBinTransfers, "FG", Items =>
                {
                    Enter(Items, "tbStock", "A100", "tbBin", "A01", "tbQty", "3");
                    Enter(Items, "tbStock", "A100", "tbBin", "A02", "tbQty", "2");
                    Assert.EndsWith(" - Pulling", Named<Label>(Items, "lblHeader").Text);
                    Items.btnPut.PerformClick();
                    Assert.EndsWith(" - Put Away", Named<Label>(Items, "lblHeader").Text);
                    Enter(Items, "tbStock", "A100", "tbBin", "B01", "tbQty", "3");
                    Enter(Items, "tbStock", "A100", "tbBin", "B01", "tbQty", "2");
                    Enter(Items, "tbStock", "ZZZ9", "tbBin", "B01");
                }, "Invalid stock code");
                XElement Stock = XElement.Parse(P.OnUi(() => GlobalInfo.SYSPRO.Query("INVQRY", "<Query><Key><StockCode>A100</StockCode></Key><Option><IncludeBins>Y</IncludeBins></Option></Query>")));
                Assert.Equal(new[] { "117", "28", "5" }, new[] { "A01", "A02", "B01" }.Select(b => Stock.Descendants("BinItem").Single(i => (string)i.Element("Bin") == b).Element("QtyOnHand").Value));
            }
            finally
            {
                P.OnUi(() => GlobalInfo.Info.Bins = Bins);
            }
        }

        /// <summary>
        /// Verify counts the pallet's items and one not on it; after the verification is posted
        /// (an alternate post) the items screen closes and the pallet is verified.
        /// </summary>
        [Fact]
        public void VerifyPostsThePalletAndClosesTheItemsScreen()
        {
            using (ErpServer Erp = new ErpServer())
            {
                Document(Erp, gclsInfo.eProgram.eVerify, "PAL0001", Items =>
                {
                    Enter(Items, "tbStock", "A100", "tbQty", "12");
                    Enter(Items, "tbStock", "B200", "tbQty", "2");
                    Enter(Items, "tbStock", "ZZZ9");
                }, "Invalid stock code");
                AskQueryClass Query = new AskQueryClass();
                Assert.True(P.OnUi(() => Query.ParseVerifyQuery("PAL0001")));
                Assert.Equal("Verified", Query.Status);
            }
        }
    }
}
