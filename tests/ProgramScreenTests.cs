using Xunit;

namespace SelbeNo.Tests
{
    [Collection("Program")]
    public class ProgramScreenTests
    {
        private readonly ProgramFixture P;

        public ProgramScreenTests(ProgramFixture P)
        {
            this.P = P;
        }

        [Fact]
        public void BinTransfersOpensFromTheMenu()
        {
            P.OnUi(delegate
            {
                P.Messages.Clear();
                P.ChooseProgram(gclsInfo.eProgram.eBinTransfers);
            });
            P.Show<clsFrmBinTransfer>(() => gmdlMain.ShowModule(gclsInfo.eProgram.eBinTransfers), Screen => Assert.Empty(P.Messages));
        }
    }
}
