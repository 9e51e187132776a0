/*
 * Opens System Information from the program menu and checks that its single grid is bound to a
 * DataView with at least one row.
 */
using System.Data;
using System.Linq;
using SelbeNo.My;
using Xunit;

namespace SelbeNo.Tests
{
    [Collection("Program")]
    public class SystemMenuTests
    {
        private readonly ProgramFixture P;

        public SystemMenuTests(ProgramFixture P)
        {
            this.P = P;
        }

        [Fact]
        public void SystemInformationOpensFromTheMenuAndShowsRows()
        {
            P.Show<gfrmProgram>(() => MyProject.Forms.gfrmProgram.ShowDialog(), Menu =>
                P.Show<SystemInfo>(() => Screens.MenuItem(Menu, "System", "System Information").PerformClick(), Info =>
                    Assert.NotEmpty((DataView)Screens.All<gcntDataGrid>(Info).Single().DataSource)));
        }
    }
}
