/*
 * Connects the program to the test ERP server through each client, WCF or web service, and checks
 * that the licence check fails with "Registration check failed" until it is disabled, after which
 * CheckLogonDetailed returns an empty string.
 */
using Xunit;

namespace SelbeNo.Tests
{
    [Collection("Program")]
    public class ErpConnectionTests
    {
        private readonly ProgramFixture P;

        public ErpConnectionTests(ProgramFixture P)
        {
            this.P = P;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ClientLogsOnAndTheLicenceCheckIsRefused(bool Wcf)
        {
            using (ErpServer Erp = new ErpServer())
            {
                Erp.Connect(P, Wcf);
                P.OnUi(delegate
                {
                    // Connect's flag decides which client class GlobalInfo holds.
                    Assert.IsType(Wcf ? typeof(clsSysproWCF) : typeof(clsSysproWeb), GlobalInfo.SYSPRO);
                    Assert.Equal("Registration check failed", GlobalInfo.SYSPRO.CheckLogonDetailed());
                    GlobalInfo.SYSPRO.DisableRegistrationCheck();
                    Assert.Equal(string.Empty, GlobalInfo.SYSPRO.CheckLogonDetailed());
                });
            }
        }
    }
}
