/*
 * Opens each direct-posting program's screen, and the screens reached from a program's menus, and
 * checks the class of the form shown and that no message appeared. Programs supplies rows built by
 * Row, each holding the program to choose, the expected form class and the call that opens it. The
 * theory chooses the program on the UI thread, then lets P.Show run the call and inspect the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SelbeNo.My;
using Xunit;

namespace SelbeNo.Tests
{
    /// <summary>
    /// The direct-posting programs and the screens beside them: each opens as the program opens it,
    /// shows no message and closes.
    /// </summary>
    [Collection("Program")]
    public class ProgramScreenTests
    {
        private readonly ProgramFixture P;

        public ProgramScreenTests(ProgramFixture P)
        {
            this.P = P;
        }

        /// <summary>
        /// Without an Open call the row opens the program through ShowModule; the lambda captures
        /// Program, so each row opens its own program.
        /// </summary>
        private static object[] Row(gclsInfo.eProgram Program, Type Screen, Action Open = null)
        {
            return new object[] { Program, Screen, Open ?? (() => gmdlMain.ShowModule(Program)) };
        }

        /// <summary>
        /// The program chosen, its screen, and the call that opens it: ShowModule (the run loop and
        /// the Switch menu open a program's screen alike), else the menu's or the run loop's own.
        /// </summary>
        public static IEnumerable<object[]> Programs()
        {
            yield return Row(gclsInfo.eProgram.eAdjustments, typeof(clsFrmAdjustment));
            yield return Row(gclsInfo.eProgram.eExpenses, typeof(clsFrmExpenses));
            yield return Row(gclsInfo.eProgram.ePhysicals, typeof(clsFrmPhysicals));
            yield return Row(gclsInfo.eProgram.eReceipts, typeof(clsFrmReceipts));
            yield return Row(gclsInfo.eProgram.eBinTransfers, typeof(clsFrmBinTransfer));
            // The screen classes do not follow the program names: eWhseTransfers opens
            // clsFrmWarehouse.
            yield return Row(gclsInfo.eProgram.eWhseTransfers, typeof(clsFrmWarehouse));
            yield return Row(gclsInfo.eProgram.eGITTransferIn, typeof(clsFrmGITIn));
            yield return Row(gclsInfo.eProgram.eBackFlushing, typeof(clsFrmBackFlush));
            yield return Row(gclsInfo.eProgram.eDirectReceiving, typeof(clsFrmDirectReceiving));
            yield return Row(gclsInfo.eProgram.eInspectionReceiptPO, typeof(clsFrmInspectionReceiptPO));
            yield return Row(gclsInfo.eProgram.eInspectionReceiptWIP, typeof(clsFrmInspectionReceiptWIP));
            yield return Row(gclsInfo.eProgram.eJobAllocations, typeof(clsFrmJobAllocations));
            yield return Row(gclsInfo.eProgram.eJobIssues, typeof(clsFrmJobIssues));
            yield return Row(gclsInfo.eProgram.eJobReceipts, typeof(clsFrmJobReceipts));
            yield return Row(gclsInfo.eProgram.eJobReservations, typeof(clsFrmJobReservations));
            yield return Row(gclsInfo.eProgram.eKitIssues, typeof(clsFrmKitIssues));
            yield return Row(gclsInfo.eProgram.eStockCodeChange, typeof(clsFrmStockChange));
            yield return Row(gclsInfo.eProgram.eDirectStockTake, typeof(clsFrmDirectStockTake));
            yield return Row(gclsInfo.eProgram.eDirectCycleCounting, typeof(clsFrmDirectCycleCounting));
            yield return Row(gclsInfo.eProgram.eDirectRequisitions, typeof(clsFrmDirectRequisitions));
            yield return Row(gclsInfo.eProgram.eSOTransfers, typeof(clsFrmSOTransfers));
            yield return Row(gclsInfo.eProgram.eSOAllocations, typeof(clsFrmSOAllocations));
            yield return Row(gclsInfo.eProgram.eShipLoading, typeof(clsFrmShipmentLoading));
            yield return Row(gclsInfo.eProgram.eShipRelease, typeof(clsFrmShipmentRelease));
            yield return Row(gclsInfo.eProgram.eLabels, typeof(clsFrmLabels));
            yield return Row(gclsInfo.eProgram.eDocuments, typeof(clsFrmDocuments));
            // A program screen's Query menu (gmdlMenus.MenuDefaultBin, MenuBinMaint).
            yield return Row(gclsInfo.eProgram.eBinTransfers, typeof(clsFrmDefaultBin), () => MyProject.Forms.frmDefaultBin.ShowDialog());
            yield return Row(gclsInfo.eProgram.eBinTransfers, typeof(clsFrmBins), () => MyProject.Forms.frmBins.ShowDialog());
            // The Services menu's Setup Webservices, and the run loop's employee sign-in.
            yield return Row(gclsInfo.eProgram.eUnknown, typeof(clsFrmConnection), gmdlMain.SetupWebservices);
            yield return Row(gclsInfo.eProgram.eUnknown, typeof(clsFrmEmployee), () => MyProject.Forms.frmEmployee.ShowDialog());
        }

        [Theory]
        [MemberData(nameof(Programs))]
        public void ScreenOpensAsTheProgramOpensIt(gclsInfo.eProgram Program, Type Screen, Action Open)
        {
            P.OnUi(delegate
            {
                P.Messages.Clear();
                P.ChooseProgram(Program);
            });
            // Form as the type lets any screen be caught, and the exact class is checked inside.
            P.Show<Form>(Open, Shown =>
            {
                Assert.IsType(Screen, Shown);
                Assert.Empty(P.Messages);
            });
        }
    }
}
