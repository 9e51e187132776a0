/*
 * Checks that the fixture's start created Info.wms in the data folder, and that a value saved
 * before closing the databases and starting again is read back, so the second start reopens the
 * existing file instead of making a new one.
 */
using System.IO;
using Xunit;

namespace SelbeNo.Tests
{
    [Collection("Program")]
    public class StartTests
    {
        private readonly ProgramFixture P;

        public StartTests(ProgramFixture P)
        {
            this.P = P;
        }

        [Fact]
        public void StartCreatesTheInfoDatabaseAndASecondStartReopensIt()
        {
            Assert.True(File.Exists(P.DataDir + "Info.wms"));
            P.OnUi(delegate
            {
                GlobalInfo.Info.DeviceComment = "Dock 4";
                GlobalInfo.CloseDatabases();
                GlobalInfo.InfoDB.Close();
                P.Start();
            });
            Assert.Equal("Dock 4", P.OnUi(() => GlobalInfo.Info.DeviceComment));
        }
    }
}
