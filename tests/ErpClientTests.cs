using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace SelbeNo.Tests
{
    /// <summary>
    /// The program's two ERP clients (clsSysproWCF, clsSysproWeb) against the stand-in, behind
    /// the licence check: a query and a post each log on and off, a refusal or a SOAP fault of
    /// the server reaches ErrorString, and a server that went away leaves the program running.
    /// </summary>
    [Collection("Program")]
    public class ErpClientTests
    {
        private readonly ProgramFixture P;

        public ErpClientTests(ProgramFixture P)
        {
            this.P = P;
        }

        private const string StockOfD400 = "<Query><Key><StockCode>D400</StockCode></Key></Query>";

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ClientQueriesPostsAndLogsOff(bool Wcf)
        {
            using (ErpServer Erp = new ErpServer())
            {
                Erp.Connect(P, Wcf, BehindRegistrationCheck: true);
                P.OnUi(delegate
                {
                    Assert.Contains("<QtyOnHand>250.5</QtyOnHand>", GlobalInfo.SYSPRO.Query("INVQRY", StockOfD400));
                    string Posted = GlobalInfo.SYSPRO.Post("INVTMA", "<Parameters><IgnoreWarnings>N</IgnoreWarnings></Parameters>",
                        "<Adjustment><Item><StockCode>D400</StockCode><Warehouse>RM</Warehouse><Bin>R02</Bin><Quantity>-0.5</Quantity></Item></Adjustment>");
                    Assert.Matches("^<Adjustment><Journal>\\d+</Journal></Adjustment>$", Posted);
                    Assert.Contains("<QtyOnHand>250</QtyOnHand>", GlobalInfo.SYSPRO.Query("INVQRY", StockOfD400));
                    Assert.False(GlobalInfo.SYSPRO.LogonStatus);
                });
                // Each request logged on and off again.
                for (int i = 0; i < 50 && Count(Erp, "Logoff: ok") < 3; i++)
                    Thread.Sleep(100);
                Assert.Equal(3, Count(Erp, "Logon: ok"));
                Assert.Equal(3, Count(Erp, "Logoff: ok"));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ServerRefusalsAndALostServerReachErrorString(bool Wcf)
        {
            using (ErpServer Erp = new ErpServer())
            {
                Erp.Connect(P, Wcf, BehindRegistrationCheck: true, CompanyPassword: "wrong");
                P.OnUi(delegate
                {
                    Assert.Equal("Logon failed", GlobalInfo.SYSPRO.CheckLogonDetailed());
                    Assert.Contains("Invalid company password for company '1'", GlobalInfo.SYSPRO.ErrorString);
                });
                Erp.Connect(P, Wcf, BehindRegistrationCheck: true);
                P.OnUi(delegate
                {
                    Assert.Equal(string.Empty, GlobalInfo.SYSPRO.Query("XYZQRY", StockOfD400));
                    Assert.Contains("Business object 'XYZQRY' is not known", GlobalInfo.SYSPRO.ErrorString);
                    // The WCF service faults on a request that is not XML (the web services on
                    // every refusal, as above).
                    if (Wcf)
                    {
                        Assert.Equal(string.Empty, GlobalInfo.SYSPRO.Query("INVQRY", "<Query>"));
                        Assert.StartsWith(typeof(Microsoft.Tools.ServiceModel.CFFaultException) + ": XMLIn is not valid XML", GlobalInfo.SYSPRO.ErrorString);
                    }
                    GlobalInfo.SYSPRO.StayConnected = true;
                    Assert.True(GlobalInfo.SYSPRO.Logon());
                });
                Erp.Dispose();
                P.OnUi(delegate
                {
                    Assert.True(string.IsNullOrEmpty(GlobalInfo.SYSPRO.Query("INVQRY", StockOfD400)));
                    Assert.NotEqual(string.Empty, GlobalInfo.SYSPRO.ErrorString);
                    GlobalInfo.SYSPRO.StayConnected = false;
                });
            }
        }

        /// <summary>
        /// The connection screen's Test (its Post button) logs on with what it shows: the address
        /// saved, or the port typed in, where nothing listens.
        /// </summary>
        [Theory]
        [InlineData(true, true)]
        [InlineData(false, true)]
        [InlineData(true, false)]
        [InlineData(false, false)]
        public void ConnectionScreenTestsTheLogon(bool Wcf, bool Reachable)
        {
            using (ErpServer Erp = new ErpServer())
            {
                Erp.Connect(P, Wcf);
                P.OnUi(() => P.Messages.Clear());
                P.Show<clsFrmConnection>(gmdlMain.SetupWebservices, Screen =>
                {
                    if (!Reachable)
                        Fields.Fill(Screen, "tbPort", ErpServer.FreePort().ToString());
                    Fields.Post(Screen);
                    Fields.Close(Screen);
                });
                string Shown = Assert.Single(P.OnUi(() => P.Messages.ToArray()));
                if (Reachable)
                    Assert.StartsWith("Logon to SYSPRO Company 1 Successful", Shown);
                else
                    Assert.Matches("^Not Successful!\\s.*Connection refused", Shown);
            }
        }

        private static int Count(ErpServer Erp, string Line)
        {
            lock (Erp.Log)
                return Regex.Matches(Erp.Log.ToString(), Regex.Escape(Line)).Count;
        }
    }
}
