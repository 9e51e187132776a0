/*
 * Adds rows to the Info database's stock code, warehouse and transfer-rule tables and reads them
 * back through the same GlobalInfo objects, then checks unit conversion and the lists shown from
 * the View menu. AddStockCode is the shared set-up: stock code A100, whose carton holds 12 EA and
 * whose G unit relates to EA by 250. Dispose empties all three tables after every test, since
 * other tests depend on finding them empty.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using SelbeNo.My;
using Xunit;

namespace SelbeNo.Tests
{
    /// <summary>
    /// The lookup tables of the Info database: stock codes, warehouses and warehouse transfer rules.
    /// </summary>
    [Collection("Program")]
    public class LookupTests : IDisposable
    {
        private readonly ProgramFixture P;

        public LookupTests(ProgramFixture P)
        {
            this.P = P;
        }

        /// <summary>
        /// The tables are left empty, as the program starts with them: screens check entries
        /// against a table only when it holds some (PostingTests rely on that).
        /// </summary>
        public void Dispose()
        {
            P.OnUi(delegate
            {
                GlobalInfo.StockLookup.ClearTable();
                GlobalInfo.WhseLookup.ClearTable();
                GlobalInfo.WhseTransfers.ClearTable();
            });
        }

        /// <summary>
        /// The table is emptied first so A100 is the only row; the View menu check expects exactly
        /// one.
        /// </summary>
        private static void AddStockCode()
        {
            gclsStockCodes Stock = GlobalInfo.StockLookup;
            Stock.ClearTable();
            Stock.Clear();
            Stock.StockCode = "A100";
            Stock.Description = "Bolt & nut";
            Stock.UOM = "EA";
            Stock.AUOM = "CTN";
            Stock.AUOMQuantity = 12;
            Stock.OUOM = "G";
            Stock.OUOMQuantity = 250;
            Stock.OUOMMultiply = false;
            Stock.Decimals = 3;
            // The serial method is given as text and reads back as gclsStockCodes.eSerials.Batch.
            Stock.SetSerials("Batch");
            Assert.True(Stock.Add());
        }

        [Fact]
        public void StockCodesAndWarehousesAddedAreFoundAndShownByTheViewMenu()
        {
            P.OnUi(delegate
            {
                AddStockCode();
                gclsWarehouses Whse = GlobalInfo.WhseLookup;
                Whse.ClearTable();
                Whse.Clear();
                Whse.Warehouse = "FG";
                Whse.Description = "Finished goods";
                Whse.Bins = true;
                Assert.True(Whse.Add());

                // A1, a prefix of A100, is not found.
                Assert.False(GlobalInfo.StockLookup.Lookup("A1"));
                Assert.True(GlobalInfo.StockLookup.Lookup("A100"));
                Assert.Equal(("Bolt & nut", "CTN", 250m, false, gclsStockCodes.eSerials.Batch), (GlobalInfo.StockLookup.Description, GlobalInfo.StockLookup.AUOM,
                    GlobalInfo.StockLookup.OUOMQuantity, GlobalInfo.StockLookup.OUOMMultiply, GlobalInfo.StockLookup.Serials));
                Assert.True(Whse.Lookup("FG"));
                // FIFO is never set, so it reads false after Clear.
                Assert.Equal(("Finished goods", true, false), (Whse.Description, Whse.Bins, Whse.FIFO));
            });
            // Each list from the menu shown afresh: the menu's activation is what lets gfrmCodes reload.
            foreach (var (Item, Row) in new[] { ("Stock Codes", "A100 Bolt & nut"), ("Warehouses", "FG Finished goods") })
                P.Show<gfrmProgram>(() => MyProject.Forms.gfrmProgram.ShowDialog(), Menu =>
                    P.Show<gfrmCodes>(() => Screens.MenuItem(Menu, "View", Item).PerformClick(), Codes =>
                    {
                        // The gfrmCodes grid is bound to a DataTable; joining its one row's fields
                        // with spaces gives the code, then the description.
                        DataTable Shown = (DataTable)Screens.All<DataGrid>(Codes).Single().DataSource;
                        Assert.Equal(Row, string.Join(" ", Shown.Rows.Cast<DataRow>().Single().ItemArray));
                    }));
        }

        [Fact]
        public void QuantitiesConvertBetweenAStockCodesUnits()
        {
            P.OnUi(delegate
            {
                AddStockCode();
                gclsStockCodes Stock = GlobalInfo.StockLookup;
                Assert.True(Stock.Lookup("A100"));
                // Two cartons to stocking units: 2 × 12 = 24.
                Assert.Equal(24m, Stock.ConvertUOM(2, "CTN"));
                // The reverse, given as enums: 24 EA ÷ 12 = 2 CTN.
                Assert.Equal(2m, Stock.ConvertUOM(24, gclsInfo.eUOM.Stocking, gclsInfo.eUOM.Alternate));
                // Into the other unit: 6 EA × 250 = 1500 G.
                Assert.Equal(1500m, Stock.ConvertUOM(6, "EA", "G"));
                // Between two non-stocking units through EA: 3000 G ÷ 250 = 12 EA, and 12 ÷ 12 = 1
                // CTN.
                Assert.Equal(1m, Stock.ConvertUOM(3000, "G", "CTN"));
                // With Decimals at 3, 2.5 is formatted as "2.500".
                Assert.Equal("2.500", Stock.QuantityToString(2.5m));
            });
        }

        [Fact]
        public void TransferRulesAreReadForTheDirectionAsked()
        {
            P.OnUi(delegate
            {
                gclsWhseTrans Rules = GlobalInfo.WhseTransfers;
                Rules.ClearTable();
                Rules.Clear();
                // One row holds both directions: the OneToTwo fields apply from Warehouse1 to
                // Warehouse2, and the TwoToOne fields apply the other way.
                Rules.Warehouse1 = "FG";
                Rules.Warehouse2 = "RM";
                Rules.OneToTwo = true;
                Rules.ImmediateOneToTwo = true;
                Rules.ExpenseOneToTwo = Rules.SetExpenseFlag("Auto");
                Rules.MessageOneToTwo = "Back to stores?";
                Rules.OutTwoToOne = true;
                Rules.ExpenseTwoToOne = Rules.SetExpenseFlag("NotAllowed");
                Assert.True(Rules.Add());

                // A lookup in the stored order fills Allowed, Immediate, Out, ExpenseFlag and Msg
                // from the OneToTwo fields.
                Assert.True(Rules.Lookup("FG", "RM"));
                Assert.Equal((true, true, false, gclsWhseTrans.eExpenseFlag.Auto, "Back to stores?"), (Rules.Allowed, Rules.Immediate, Rules.Out, Rules.ExpenseFlag, Rules.Msg));
                // The reverse lookup reads the TwoToOne fields: only Out was set there, and the
                // message is empty, not null.
                Assert.True(Rules.Lookup("RM", "FG"));
                Assert.Equal((false, false, true, gclsWhseTrans.eExpenseFlag.NotAllowed, ""), (Rules.Allowed, Rules.Immediate, Rules.Out, Rules.ExpenseFlag, Rules.Msg));
                // With no rule for the pair, Lookup returns false and Allowed is false, so a
                // caller reading only Allowed gets no transfer.
                Assert.False(Rules.Lookup("FG", "WIP"));
                Assert.False(Rules.Allowed);
            });
        }
    }
}
