using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace SelbeNo.Tests
{
    /// <summary>
    /// An LP screen posts with the licence check turned off around its own post, as the program
    /// does, and leaves it in force after.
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
    }
}
