using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SelbeNo.Tests
{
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

        [Fact]
        public void ReceivingTakesAPurchaseOrderIntoTheItemsScreenAndBack()
        {
            using (ErpServer Erp = new ErpServer())
            {
                Erp.Connect(P, true, BehindRegistrationCheck: true);
                P.OnUi(() => P.ChooseProgram(gclsInfo.eProgram.eReceiving));
                P.Show<gfrmMain>(() => gmdlMain.ShowModule(gclsInfo.eProgram.eReceiving), Main =>
                {
                    P.Show<gfrmNew>(() => Named<Button>(Main, "btnNew").PerformClick(), New =>
                    {
                        Screens.All<TextBox>(New).Single().Text = "200";
                        Named<Button>(New, "btnAccept").PerformClick();
                    });
                    gfrmItems Items = Application.OpenForms.OfType<gfrmItems>().Single(f => f.Visible);
                    gcntDataGrid Lines = Named<gcntDataGrid>(Items, "dgItems");
                    Wait.Until(() => Lines.DataSource != null, "the order's lines");
                    Assert.Equal(2, ((DataTable)Lines.DataSource).Rows.Count);

                    // Closing unfinished ("Input Complete?" No) saves the receiver and returns.
                    P.Answers.Enqueue(DialogResult.No);
                    Items.btnClose.PerformClick();
                    Wait.Until(() => !Items.Visible, "the items screen to close");
                    DataRow Held = ((DataTable)Named<gcntDataGrid>(Main, "dgInfo").DataSource).Rows.Cast<DataRow>().Single();
                    Assert.Equal("000200", Held[clsStatus.ColEXTRA]);
                    Assert.Equal("Saved", Held[clsStatus.ColSTATUS]);
                });
                Assert.Contains("EDIGCS", Erp.Log.ToString());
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
                Erp.Connect(P, true, BehindRegistrationCheck: true);
                P.OnUi(() => P.ChooseProgram(gclsInfo.eProgram.eReceiving));
                P.Show<gfrmMain>(() => gmdlMain.ShowModule(gclsInfo.eProgram.eReceiving), Main =>
                {
                    bool Shown = false;
                    P.Show<gfrmNew>(delegate
                    {
                        new System.Threading.Thread(delegate ()
                        {
                            GlobalInfo.gblScans.AddToQueue("201");
                            Scanning.MyEventHandler?.Invoke(null, System.EventArgs.Empty);
                        }).Start();
                        Wait.Until(() => Shown, "the new document screen");
                    }, New =>
                    {
                        Shown = true;
                        Assert.Equal(new[] { "000201" }, Named<ListBox>(New, "lbNew").Items.Cast<string>());
                    });
                });
            }
        }
    }
}
