using System.Linq;
using Xunit;

namespace SelbeNo.Tests
{
    [Collection("Program")]
    public class BatchProgramScreenTests
    {
        private readonly ProgramFixture P;

        public BatchProgramScreenTests(ProgramFixture P)
        {
            this.P = P;
        }

        /// <summary>
        /// Each batch program opens its document screen as the run loop does once the menu returns
        /// (the program chosen, then ShowModule), lists the documents held and closes (Receiving:
        /// BatchProgramTests).
        /// </summary>
        [Theory]
        [InlineData(gclsInfo.eProgram.eReplenishment)]
        [InlineData(gclsInfo.eProgram.eShipping)]
        [InlineData(gclsInfo.eProgram.eWavePicking)]
        [InlineData(gclsInfo.eProgram.ePickToLP)]
        [InlineData(gclsInfo.eProgram.eStagedBinTransfers)]
        [InlineData(gclsInfo.eProgram.eStockTake)]
        [InlineData(gclsInfo.eProgram.eCycleCounting)]
        [InlineData(gclsInfo.eProgram.eVMI)]
        [InlineData(gclsInfo.eProgram.eBulkJobIssues)]
        [InlineData(gclsInfo.eProgram.eVerify)]
        [InlineData(gclsInfo.eProgram.eLCTVerification)]
        public void BatchProgramOpensItsDocumentScreenFromTheMenu(gclsInfo.eProgram Program)
        {
            P.OnUi(delegate
            {
                P.Messages.Clear();
                P.ChooseProgram(Program);
            });
            P.Show<gfrmMain>(() => gmdlMain.ShowModule(Program), Screen =>
            {
                Assert.Empty(P.Messages);
                Assert.NotNull(Screens.All<gcntDataGrid>(Screen).Single().DataSource);
            });
        }
    }
}
