/*
 * Opens each licence-plate program's screen through gmdlMain.ShowModule and checks its class and
 * that no message was shown. Then it opens the LTM menu's four screens from its buttons, and tests
 * the set-up's connection check against a port where nothing listens and against the test server's
 * port. Choose clears Messages and selects the program on the UI thread before anything opens;
 * P.Show runs the opening call and hands the form of the given type to the check.
 */
using System;
using Xunit;

namespace SelbeNo.Tests
{
    /// <summary>
    /// The license-plate programs and the LTM menu open from the menu as the run loop opens them.
    /// </summary>
    [Collection("Program")]
    public class LPProgramScreenTests
    {
        private readonly ProgramFixture P;

        public LPProgramScreenTests(ProgramFixture P)
        {
            this.P = P;
        }

        /// <summary>
        /// Each row pairs a program with the screen class ShowModule should open; the mapping is
        /// not taken from the names, as eLPBuild opens clsFrmLPAdd.
        /// </summary>
        [Theory]
        [InlineData(gclsInfo.eProgram.eLPAcceptance, typeof(clsFrmLPAcceptance))]
        [InlineData(gclsInfo.eProgram.eLPFinishing, typeof(clsfrmLPFinishing))]
        [InlineData(gclsInfo.eProgram.eLPLabels, typeof(clsFrmLPLabel))]
        [InlineData(gclsInfo.eProgram.eLPAddPlate, typeof(clsFrmLPAddPlate))]
        [InlineData(gclsInfo.eProgram.eLPAddStock, typeof(clsFrmLPAddStock))]
        [InlineData(gclsInfo.eProgram.eLPAdjustments, typeof(clsFrmLPAdjustments))]
        [InlineData(gclsInfo.eProgram.eLPBinTransfers, typeof(clsFrmLPBinTransfers))]
        [InlineData(gclsInfo.eProgram.eLPBuild, typeof(clsFrmLPAdd))]
        [InlineData(gclsInfo.eProgram.eLPBuildKit, typeof(clsFrmLPBuildKit))]
        [InlineData(gclsInfo.eProgram.eLPCheck, typeof(clsFrmLPCheck))]
        [InlineData(gclsInfo.eProgram.eLPDelPlate, typeof(clsFrmLPDelPlate))]
        [InlineData(gclsInfo.eProgram.eLPDelStock, typeof(clsFrmLPDelStock))]
        [InlineData(gclsInfo.eProgram.eLPHoldOff, typeof(clsFrmLPHoldOff))]
        [InlineData(gclsInfo.eProgram.eLPHoldOn, typeof(clsFrmLPHoldOn))]
        [InlineData(gclsInfo.eProgram.eLPInterCompany, typeof(clsFrmLPInterCompany))]
        [InlineData(gclsInfo.eProgram.eLPJobIssues, typeof(clsFrmLPJobIssues))]
        [InlineData(gclsInfo.eProgram.eLPJobIssuesNegative, typeof(clsFrmLPJobIssuesNegative))]
        [InlineData(gclsInfo.eProgram.eLPJobReceipt, typeof(clsFrmLPJobReceipt))]
        [InlineData(gclsInfo.eProgram.eLPJobReceiptByLP, typeof(clsFrmLPJobReceiptByLP))]
        [InlineData(gclsInfo.eProgram.eLPMerge, typeof(clsFrmLPMerge))]
        [InlineData(gclsInfo.eProgram.eLPPOReceiptByLP, typeof(clsFrmLPPOReceiptByLP))]
        [InlineData(gclsInfo.eProgram.eLPReceiptFromInspection, typeof(clsFrmLPReceiptFromInspection))]
        [InlineData(gclsInfo.eProgram.eLPSplit, typeof(clsFrmLPSplit))]
        [InlineData(gclsInfo.eProgram.eLPStatusChange, typeof(clsFrmLPStatusChange))]
        [InlineData(gclsInfo.eProgram.eLPStockTake, typeof(clsFrmLPStockTake))]
        [InlineData(gclsInfo.eProgram.eLPStockTransfer, typeof(clsFrmLPStockTransfer))]
        [InlineData(gclsInfo.eProgram.eLPUpdatePlate, typeof(clsFrmLPUpdate))]
        [InlineData(gclsInfo.eProgram.eLPVerify, typeof(clsFrmLPVerify))]
        [InlineData(gclsInfo.eProgram.eLPWhseTransfers, typeof(clsFrmLPWhseTransfers))]
        public void LPProgramOpensFromTheMenu(gclsInfo.eProgram Program, Type Screen)
        {
            Choose(Program);
            // P.Show waits for a DirectForm opened by the call and passes it to Look.
            P.Show<DirectForm>(() => gmdlMain.ShowModule(Program), Shown => Look(Shown, Screen));
        }

        [Fact]
        public void LtmMenuOpensEachOfItsScreens()
        {
            // The screens call the LTM service only once a value is entered: none needs the server to open.
            Choose(gclsInfo.eProgram.eSolomonLTM);
            // Each screen is opened inside the menu's callback, so the menu stays open while the
            // screen is checked.
            P.Show<ltmMenu>(() => gmdlMain.ShowModule(gclsInfo.eProgram.eSolomonLTM), Menu =>
            {
                P.Show<ltmAssignIC>(() => Menu.btnAssignIC.PerformClick(), Screen => Assert.Empty(P.Messages));
                P.Show<ltmUnAssignIC>(() => Menu.btnDetachIC.PerformClick(), Screen => Assert.Empty(P.Messages));
                P.Show<ltmReviewLoad>(() => Menu.btnLoad.PerformClick(), Screen => Assert.Empty(P.Messages));
                P.Show<ltmUnitStatus>(() => Menu.btnUnit.PerformClick(), Screen => Assert.Empty(P.Messages));
            });
        }

        /// <summary>
        /// The set-up's Test (Services → Show webservice) reports an address where nothing
        /// listens as a failure, and the stand-in's LTM service as a success.
        /// </summary>
        [Fact]
        public void LtmSetupTestReportsWhetherTheServiceAnswers()
        {
            using (ErpServer Erp = new ErpServer())
            {
                Choose(gclsInfo.eProgram.eSolomonLTM);
                P.Show<ltmMenu>(() => gmdlMain.ShowModule(gclsInfo.eProgram.eSolomonLTM), Menu =>
                {
                    // Clicking Services then Show webservice comes before the URL box and Test
                    // button are used.
                    Screens.MenuItem(Menu, "Services", "Show webservice").PerformClick();
                    // FreePort gives a port where nothing listens and is tried first, then the
                    // server's own port; this order fixes which message comes first.
                    foreach (int Port in new[] { ErpServer.FreePort(), Erp.Port })
                    {
                        Menu.txtURL.Text = "http://127.0.0.1:" + Port + "/";
                        Menu.btnTest.PerformClick();
                    }
                });
                // Messages is read on the UI thread after the menu has closed; exactly one message
                // per Test click is expected.
                string[] Shown = P.OnUi(() => P.Messages.ToArray());
                Assert.Equal(2, Shown.Length);
                Assert.StartsWith("Not Successful!", Shown[0]);
                Assert.StartsWith("Connection to webservice Successful", Shown[1]);
            }
        }

        private void Choose(gclsInfo.eProgram Program)
        {
            P.OnUi(delegate
            {
                P.Messages.Clear();
                P.ChooseProgram(Program);
            });
        }

        private void Look(DirectForm Shown, Type Screen)
        {
            Assert.IsType(Screen, Shown);
            Assert.Empty(P.Messages);
        }
    }
}
