using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace SelbeNo.Tests
{
    /// <summary>
    /// The direct-posting screens as the menu opens them, posting to the ERP stand-in (behind the
    /// licence check) what is typed into their fields.
    /// </summary>
    [Collection("Program")]
    public class PostingTests
    {
        private readonly ProgramFixture P;

        public PostingTests(ProgramFixture P)
        {
            this.P = P;
        }

        /// <summary>
        /// Opens the program's screen as the run loop does, connected to the stand-in with bins
        /// in use, and runs Look on it; gives the messages shown.
        /// </summary>
        private string[] Use<T>(ErpServer Erp, gclsInfo.eProgram Program, Action<T> Look) where T : Form
        {
            P.OnUi(delegate
            {
                P.Messages.Clear();
                P.ChooseProgram(Program);
                GlobalInfo.Info.Bins = true;
            });
            Erp.Connect(P, true, BehindRegistrationCheck: true);
            P.Show<T>(() => gmdlMain.ShowModule(Program), Look);
            return P.OnUi(() => P.Messages.ToArray());
        }

        /// <summary>
        /// The stand-in's stock of a stock code in a bin, through the program's own query.
        /// </summary>
        private decimal OnHand(string StockCode, string Bin)
        {
            XElement Reply = Ask("INVQRY", "<Query><Key><StockCode>" + StockCode + "</StockCode></Key><Option><IncludeBins>Y</IncludeBins></Option></Query>");
            return Reply.Descendants("BinItem").Where(b => (string)b.Element("Bin") == Bin).Select(b => (decimal)b.Element("QtyOnHand")).SingleOrDefault();
        }

        private XElement Ask(string BO, string XMLIn)
        {
            return XElement.Parse(P.OnUi(() => GlobalInfo.SYSPRO.Query(BO, XMLIn)));
        }

        /// <summary>
        /// A transfer goes through; one the server refuses, and one it can't be reached for, each
        /// show the program's posting error.
        /// </summary>
        [Fact]
        public void BinTransferPostsTheFieldsAndShowsARefusalOrAFailure()
        {
            using (ErpServer Erp = new ErpServer())
            {
                string[] Shown = Use<clsFrmBinTransfer>(Erp, gclsInfo.eProgram.eBinTransfers, Screen =>
                {
                    foreach (string Quantity in new[] { "7", "500" })
                    {
                        Fields.Fill(Screen, "tbWhse", "FG", "tbStock", "A100", "tbQty", Quantity, "tbBin", "A01", "tbBinTo", "B01");
                        Fields.Post(Screen);
                    }
                    Assert.Equal(113m, OnHand("A100", "A01"));
                    Assert.Equal(7m, OnHand("A100", "B01"));
                    Erp.Dispose();
                    Fields.Fill(Screen, "tbWhse", "FG", "tbStock", "A100", "tbQty", "1", "tbBin", "A01", "tbBinTo", "B01");
                    Fields.Post(Screen);
                });
                Assert.Equal(2, Shown.Length);
                Assert.Equal("Insufficient stock: 113 of A100 in warehouse FG bin A01, 500 wanted", Shown[0]);
                Assert.Contains("Connection refused", Shown[1]);
            }
        }

        [Fact]
        public void JobIssuePostsTheFieldsAndShowsAnOverIssue()
        {
            using (ErpServer Erp = new ErpServer())
            {
                string[] Shown = Use<clsFrmJobIssues>(Erp, gclsInfo.eProgram.eJobIssues, Screen =>
                {
                    Fields.Fill(Screen, "tbJob", "10", "tbWhse", "RM", "tbStock", "A100", "tbQty", "4", "tbBin", "R01");
                    Fields.Post(Screen);
                    Fields.Fill(Screen, "tbJob", "10", "tbWhse", "RM", "tbStock", "A100", "tbQty", "7", "tbBin", "R01");
                    Fields.Post(Screen);
                });
                Assert.Equal(new[] { "Quantity to issue of A100 is greater than the 6 outstanding on job 00000010" }, Shown);
                Assert.Equal(496m, OnHand("A100", "R01"));
            }
        }

        /// <summary>
        /// With the bin restricted to a default, the screen has no bin field; it opens and issues
        /// from the default bin.
        /// </summary>
        [Fact]
        public void JobIssueWithTheBinRestrictedIssuesFromTheDefaultBin()
        {
            using (ErpServer Erp = new ErpServer())
            {
                P.OnUi(delegate
                {
                    gmdlSettings.SetOne(SettingsNode("<JobIssues BinFlag=\"Restrict\" BinDefault=\"R01\" />"));
                    SelbeNo.My.MyProject.MyForms.ClearAllForms();
                });
                try
                {
                    Assert.Empty(Use<clsFrmJobIssues>(Erp, gclsInfo.eProgram.eJobIssues, Screen =>
                    {
                        Fields.Fill(Screen, "tbJob", "10", "tbWhse", "RM", "tbStock", "A100", "tbQty", "4");
                        Fields.Post(Screen);
                    }));
                }
                finally
                {
                    P.OnUi(delegate
                    {
                        GlobalInfo.Info.ClearCode("BinFlag");
                        GlobalInfo.Info.ClearCode("BinDefault");
                        SelbeNo.My.MyProject.MyForms.ClearAllForms();
                    });
                }
                Assert.Equal(496m, OnHand("A100", "R01"));
            }
        }

        /// <summary>
        /// With the warehouse assumed (no warehouse field) and the current quantity shown, a
        /// stock code typed and left shows no error.
        /// </summary>
        [Fact]
        public void StockTakeWithTheWarehouseAssumedTakesAStockCode()
        {
            using (ErpServer Erp = new ErpServer())
            {
                P.OnUi(delegate
                {
                    gmdlSettings.SetOne(SettingsNode("<DirectStockTake AssumeWhse=\"Yes\" CurrentQty=\"Display\" />"));
                    SelbeNo.My.MyProject.MyForms.ClearAllForms();
                });
                try
                {
                    Assert.Empty(Use<clsFrmDirectStockTake>(Erp, gclsInfo.eProgram.eDirectStockTake, Screen =>
                    {
                        Fields.Fill(Screen, "tbStock", "A100", "tbQty", "1");
                    }));
                }
                finally
                {
                    P.OnUi(delegate
                    {
                        GlobalInfo.Info.ClearCode("AssumeWhse");
                        GlobalInfo.Info.ClearCode("CurrentQty");
                        SelbeNo.My.MyProject.MyForms.ClearAllForms();
                    });
                }
            }
        }

        [Fact]
        public void POReceiptPostsTheFieldsAndRetriesAnInspectionLineIntoInspection()
        {
            using (ErpServer Erp = new ErpServer())
            {
                string[] Shown = Use<clsFrmDirectReceiving>(Erp, gclsInfo.eProgram.eDirectReceiving, Screen =>
                {
                    Fields.Fill(Screen, "tbPO", "200", "tbWhse", "FG", "tbStock", "A100", "tbQty", "30", "tbBin", "REC");
                    Fields.Post(Screen);
                    Fields.Fill(Screen, "tbPO", "201", "tbWhse", "RM", "tbStock", "D400", "tbQty", "40", "tbBin", "R02");
                    Fields.Post(Screen);
                });
                Assert.Empty(Shown);
                Assert.Equal(30m, OnHand("A100", "REC"));
                Assert.Equal(250.5m, OnHand("D400", "R02"));
                XElement Order = Ask("PORQRY", "<Query><Key><PurchaseOrder>000201</PurchaseOrder></Key></Query>");
                Assert.Equal(40m, (decimal)Order.Descendants("MReceivedQty").Single());
            }
        }

        /// <summary>
        /// An inspection receipt checks the quantity against the order line with the overage not
        /// allowed (the default): 5 of the 100 posts, 200 is refused. An overage allowed in the
        /// server's settings for the program (applied as Update Settings applies them: each
        /// element through gmdlSettings.SetOne, then the screens built afresh) lets 200 go to the
        /// server, which warns of it.
        /// </summary>
        [Theory]
        [InlineData(gclsInfo.eProgram.eInspectionReceiptPO, "InspectionReceivingPO")]
        [InlineData(gclsInfo.eProgram.eInspectionReceiptWIP, "InspectionReceivingWIP")]
        public void InspectionReceiptChecksTheOverageAgainstTheOrderLine(gclsInfo.eProgram Program, string Section)
        {
            using (ErpServer Erp = new ErpServer())
            {
                Action<DirectForm> Receive(params string[] Quantities) => Screen =>
                {
                    foreach (string Quantity in Quantities)
                    {
                        Fields.Fill(Screen, "tbPO", "201", "tbWhse", "RM", "tbStock", "D400", "tbQty", Quantity, "tbBin", "R02");
                        Fields.Post(Screen);
                    }
                };
                Assert.Equal(new[] { "Quantity Exceeded" }, Use(Erp, Program, Receive("5", "200")));
                XElement Order = Ask("PORQRY", "<Query><Key><PurchaseOrder>000201</PurchaseOrder></Key></Query>");
                Assert.Equal(5m, (decimal)Order.Descendants("MReceivedQty").Single());
                P.OnUi(delegate
                {
                    gmdlSettings.SetOne(SettingsNode("<" + Section + " Overage=\"1\" />"));
                    SelbeNo.My.MyProject.MyForms.ClearAllForms();
                });
                try
                {
                    Assert.StartsWith("Receipt of 200 is more than the 95 outstanding on purchase order 201 line 1", Assert.Single(Use(Erp, Program, Receive("200"))));
                }
                finally
                {
                    P.OnUi(delegate
                    {
                        GlobalInfo.Info.ClearCode("Overage");
                        SelbeNo.My.MyProject.MyForms.ClearAllForms();
                    });
                }
            }
        }

        private static System.Xml.XmlNode SettingsNode(string Xml)
        {
            System.Xml.XmlDocument Document = new System.Xml.XmlDocument();
            Document.LoadXml(Xml);
            return Document.DocumentElement;
        }

        /// <summary>
        /// A job receipt that issues the material asks the bin of each component (the lots form)
        /// and still receives into the bin typed on the screen.
        /// </summary>
        [Fact]
        public void JobReceiptIssuesFromTheComponentBinsAndReceivesIntoItsOwnBin()
        {
            using (ErpServer Erp = new ErpServer())
            {
                P.OnUi(delegate
                {
                    gclsWarehouses Whse = GlobalInfo.WhseLookup;
                    Whse.Clear();
                    Whse.Warehouse = "RM";
                    Whse.Bins = true;
                    Assert.True(Whse.Add());
                });
                List<string> Asked = new List<string>();
                Queue<string> Bins = new Queue<string>(new[] { "R01", "R02" });
                try
                {
                    Assert.Empty(Use<clsFrmJobReceipts>(Erp, gclsInfo.eProgram.eJobReceipts, Screen =>
                    {
                        using (Timer Lots = new Timer { Interval = 100 })
                        {
                            // The operator answers the lots form once it asks for a bin.
                            Lots.Tick += delegate
                            {
                                clsFrmLots Form = Application.OpenForms.OfType<clsFrmLots>().FirstOrDefault(f => f.Visible);
                                if (Form == null || !Form.lblMsg.Text.StartsWith("Enter Bins") || Form.tbInput.Text.Length > 0)
                                    return;
                                Asked.Add(Form.lblMsg.Text);
                                Form.tbInput.Text = Bins.Dequeue();
                                Form.btnAccept.PerformClick();
                            };
                            Lots.Start();
                            Fields.Fill(Screen, "tbJob", "10", "tbQty", "1", "tbBin", "A01");
                            Fields.Post(Screen);
                        }
                    }));
                }
                finally
                {
                    P.OnUi(() => GlobalInfo.WhseLookup.ClearTable());
                }
                Assert.Equal(new[] { "Enter Bins for A100", "Enter Bins for D400" }, Asked);
                // The screen turns the licence check back on after its post.
                P.OnUi(() => GlobalInfo.SYSPRO.DisableRegistrationCheck());
                Assert.Equal(498m, OnHand("A100", "R01"));
                Assert.Equal(248m, OnHand("D400", "R02"));
                Assert.Equal(1m, OnHand("FG100", "A01"));
            }
        }

        /// <summary>
        /// A count that differs is a warning: declined, nothing is posted; accepted, it is posted
        /// again ignoring warnings. The next post starts clear and is warned about again.
        /// </summary>
        [Fact]
        public void CycleCountAsksAboutWarningsAndPostsIgnoringThem()
        {
            using (ErpServer Erp = new ErpServer())
            {
                P.OnUi(delegate
                {
                    foreach (DialogResult Answer in new[] { DialogResult.No, DialogResult.Yes, DialogResult.No })
                        P.Answers.Enqueue(Answer);
                });
                string[] Shown = Use<clsFrmDirectCycleCounting>(Erp, gclsInfo.eProgram.eDirectCycleCounting, Screen =>
                {
                    for (int i = 0; i < 3; i++)
                    {
                        Fields.Fill(Screen, "tbCycleCount", "1", "tbWhse", "FG", "tbStock", "A100", "tbQty", "100", "tbBin", "A01");
                        Fields.Post(Screen);
                        if (i == 1)
                            Assert.Contains("<Counted>100</Counted>", Post.XMLOut);
                    }
                });
                string Warning = "Count of 100 differs from the 120 on hand of A100 in warehouse FG bin A01" + GlobalInfo.CrLf + "Ignore warnings and post?";
                Assert.Equal(new[] { Warning, Warning, Warning.Replace("Count of 100", "Count of 200") }, Shown);
                Assert.False(P.OnUi(() => Post.PostError));
                Assert.True(P.OnUi(() => Post.WarningsOnly));
            }
        }

        /// <summary>
        /// Stock Code Change issues the old code and receives the new one at the old code's
        /// current cost, which then is the new code's.
        /// </summary>
        [Fact]
        public void StockCodeChangeReceivesTheNewCodeAtTheOldCodesCost()
        {
            using (ErpServer Erp = new ErpServer())
            {
                Assert.Empty(Use<clsFrmStockChange>(Erp, gclsInfo.eProgram.eStockCodeChange, Screen =>
                {
                    Fields.Fill(Screen, "tbWhse", "FG", "tbStock", "A100", "tbQty", "5", "tbBin", "A01", "tbtbNewStock", "FG100");
                    Fields.Post(Screen);
                }));
                Assert.Equal(115m, OnHand("A100", "A01"));
                Assert.Equal(5m, OnHand("FG100", "A01"));
                Assert.Equal(2.1m, (decimal)Ask("INVQRY", "<Query><Key><StockCode>FG100</StockCode></Key></Query>").Descendants("Current").Single());
            }
        }

        [Fact]
        public void LabelPrintSendsTheFieldsToThePrinter()
        {
            using (ErpServer Erp = new ErpServer())
            {
                string[] Shown = Use<clsFrmLabels>(Erp, gclsInfo.eProgram.eLabels, Screen =>
                {
                    Fields.Fill(Screen, "tbStock", "A100", "tbWhse", "FG", "tbQty", "5", "tbLabelCode", "BIN", "tbLabelQty", "2");
                    Fields.Post(Screen);
                    Fields.Fill(Screen, "tbStock", "Z999", "tbQty", "1", "tbLabelCode", "BIN");
                    Fields.Post(Screen);
                });
                Assert.Equal(new[] { "Stock code 'Z999' not found" }, Shown);
                string[] Label = File.ReadAllLines(Directory.GetFiles(Path.Combine(Erp.DataDir, "Files", "Print")).Single());
                Assert.Equal(2, Label.Count(l => l == "StockCode: A100"));
                Assert.Equal(2, Label.Count(l => l == "Quantity: 5"));
            }
        }

        /// <summary>
        /// A requisition line is posted to the requisition typed, and carries no lot.
        /// </summary>
        [Fact]
        public void RequisitionPostsTheLineToTheRequisitionTyped()
        {
            using (ErpServer Erp = new ErpServer())
            {
                Assert.Empty(Use<clsFrmDirectRequisitions>(Erp, gclsInfo.eProgram.eDirectRequisitions, Screen =>
                {
                    Fields.Fill(Screen, "tbUser", "HANDHELD", "tbPassword", "hh1", "tbRequisition", "R7", "tbStock", "A100", "tbQty", "2");
                    Fields.Post(Screen);
                }));
                XElement Item = XElement.Load(gmdlMain.SystemDir + "EDITRQ.xml").Descendants("Item").Single();
                Assert.Equal("R7", (string)Item.Element("Requisition"));
                Assert.Null(Item.Element("Lot"));
            }
        }

        /// <summary>
        /// Backflushing with the label quantity asked: a label quantity that isn't a whole number
        /// is refused before the backflush is posted.
        /// </summary>
        [Fact]
        public void BackflushRefusesALabelQuantityThatIsNotAWholeNumber()
        {
            using (ErpServer Erp = new ErpServer())
            try
            {
                P.OnUi(delegate
                {
                    GlobalInfo.Info.SaveInfo("Labels", gclsInfo.eProgram.eBackFlushing, "Yes");
                    GlobalInfo.Info.SaveInfo("LabelQty", gclsInfo.eProgram.eBackFlushing, "Ask");
                });
                string[] Shown = Use<clsFrmBackFlush>(Erp, gclsInfo.eProgram.eBackFlushing, Screen =>
                {
                    Fields.Fill(Screen, "tbWhse", "RM", "tbStock", "FG100", "tbQty", "1", "tbBin", "R01", "tbLabelQty", "x");
                    Fields.Post(Screen);
                });
                Assert.Equal(new[] { "Label quantity must be a whole number" }, Shown);
            }
            finally
            {
                P.OnUi(delegate
                {
                    GlobalInfo.Info.ClearCode("Labels");
                    GlobalInfo.Info.ClearCode("LabelQty");
                });
            }
        }
    }
}
