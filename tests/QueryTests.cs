using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SelbeNo.Tests
{
    /// <summary>
    /// The Query menu's screen (gfrmQuery with gcntlQuery) and AskQueryClass, against the stand-in.
    /// </summary>
    [Collection("Program")]
    public class QueryTests
    {
        private readonly ProgramFixture P;

        public QueryTests(ProgramFixture P)
        {
            this.P = P;
        }

        /// <summary>
        /// Query, Stock Codes on the document screen: the stock code entered is asked of the
        /// server (EDIQRY over INVQRY) and the page it answers is shown.
        /// </summary>
        [Fact]
        public void TheStockQueryOfTheQueryMenuShowsTheServersPage()
        {
            using (ErpServer Erp = new ErpServer())
            {
                Erp.Connect(P, true, BehindRegistrationCheck: true);
                string Modules = P.OnUi(() => GlobalInfo.Info.Modules);
                try
                {
                    P.OnUi(delegate
                    {
                        // The server's parameters grant the stock query (right 19) to the device.
                        GlobalInfo.Info.Modules = new string('N', 18) + "Y";
                        P.ChooseProgram(gclsInfo.eProgram.eReceiving);
                        gmdlMain.CurrentForm = "gfrmProgram";
                    });
                    P.Show<gfrmMain>(() => gmdlMain.ShowModule(gclsInfo.eProgram.eReceiving), Main =>
                        P.Show<gfrmQuery>(() => Screens.MenuItem(Main, "Query", "Stock Codes").PerformClick(), Query =>
                        {
                            Query.Query.tbInfo.Text = "A100";
                            Query.Query.btnPost.PerformClick();
                            Assert.True(Query.Query.wbResults.Visible, string.Join(" | ", P.Messages));
                            // The page, as saved for the browser (Mono has no engine to draw it).
                            string Page = File.ReadAllText(Directory.GetFiles(gmdlMain.SystemDir, "InvQuery-*.html").Single());
                            Assert.Contains("<td>A100</td>", Page);
                            Assert.Contains("<td>A01</td>", Page);
                        }));
                }
                finally
                {
                    P.OnUi(() => GlobalInfo.Info.Modules = Modules);
                }
            }
        }

        /// <summary>
        /// The parsers of AskQueryClass on the server's replies: header, lines, plates,
        /// operations and materials land in their members; a refusal (ErrorDescription) and a
        /// server error (a fault) give false with ParseError saying why.
        /// </summary>
        [Fact]
        public void TheParsersReadTheServersRepliesAndItsRefusals()
        {
            using (ErpServer Erp = new ErpServer())
            {
                Erp.Connect(P, true, BehindRegistrationCheck: true);
                P.OnUi(delegate
                {
                    AskQueryClass Ask = new AskQueryClass();
                    Assert.True(Ask.ParseStkQuery("A100"), Ask.ParseError);
                    Assert.Equal("A100", Ask.StockCode);
                    Assert.Equal(150m, Ask.StockInWhse("A100", "FG"));

                    Assert.True(Ask.ParseSOQuery("000100"), Ask.ParseError);
                    Assert.Equal("C001", Ask.Customer);
                    Assert.Equal(new[] { "A100/10", "B200/5" }, Ask.LineDetails.Select(l => l.StockCode + "/" + l.Quantity));

                    // As clsJobUtilities.CheckJob asks it.
                    Ask.IncludeOperationAllocations = true;
                    Ask.IncludeMaterialAllocations = true;
                    Assert.True(Ask.ParseJobQuery("00000010"), Ask.ParseError);
                    Assert.Equal("FG100", Ask.StockCode);
                    Assert.Equal(5m, Ask.QtyToMake);
                    Assert.Equal(2, Ask.Operations);
                    Assert.Equal("ASM", Ask.LaborAlloc[1].WorkCenter);
                    Assert.Equal(new[] { 1, 2 }, Ask.MaterialAlloc.Keys.OrderBy(k => k));

                    Assert.True(Ask.ParseLPQuery("LP000000000000001"), Ask.ParseError);
                    Assert.Equal("A01", Ask.Bin);
                    Assert.Equal("A100", Ask.StockCode);
                    Assert.True(Ask.SingleStock);

                    Assert.True(Ask.ParseShipQuery("000000001"), Ask.ParseError);
                    Assert.Equal(2, Ask.ShipmentMarks.Count);

                    Assert.True(Ask.ParseVerifyQuery("PAL0001"), Ask.ParseError);
                    Assert.Equal("Saved", Ask.Status);

                    Assert.False(Ask.ParseSOQuery("000999"));
                    Assert.Contains("000999", Ask.ParseError);
                    Assert.Empty(Ask.LineDetails);
                    Assert.False(Ask.ParseLPQuery("LP999"));
                    Assert.Contains("LP999", Ask.ParseError);
                });
            }
        }
    }
}
