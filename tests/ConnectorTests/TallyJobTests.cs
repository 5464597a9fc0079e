/*
 * Runs the connector's jobs and screens against the local servers that StartStandIns points
 * Session at. The worker test seeds an active company and raises the customer-processing flag,
 * runs one pass of ImportWorker, and reads the outcome back from Settings and DayStatus. The
 * dashboard test breaks the configured port to see the failure state.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DraroTra.API;
using DraroTra.Common;
using DraroTra.Tally;
using GarveNex;
using GarveNex.Controls;
using OrchidDALBase;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using Xunit;

namespace ConnectorTests
{
    /// <summary>The connector's Tally jobs against the Tally stand-in, which always answers education mode.</summary>
    [Collection("Program")]
    public class TallyJobTests
    {
        [Fact]
        public void WorkerRecordsTheLicenceCheckOfAnActiveCompany()
        {
            MainFormTests.SignedInFirstStart();
            // The sign-in is asserted on its own, so a failure there is reported before the worker
            // runs.
            Assert.True(RestUtility.GetToken("demo@example.com", Session.BaseUrl + "login", "demo123", null, true));
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
            {
                uow.Company.Add(new Company
                {
                    CompanyName = "Demo Traders", Guid = "demo-traders-guid", IsActive = true, ImportedOn = DateTime.Now,
                    CustomerMaster = true, ProductMaster = true, CustomerInvoice = true, CustomerOrder = true, CustomerPayment = true,
                    CustomerOutstanding = true, Stock = true, OrderStatus = true, SalesOrderDeletionChceking = true,
                });
                // Setting PROCESS_CUSTOMER_STATUS to True requests a customer pass, and the worker
                // is expected to reset it to False once the pass is done.
                var status = uow.Settings.GetList().Single(x => x.Key == "PROCESS_CUSTOMER_STATUS");
                status.Value = "True";
                uow.Settings.Update(status);
            }

            ImportWorker.RunOnce();

            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
            {
                Assert.Equal("False", uow.Settings.GetList().Single(x => x.Key == "PROCESS_CUSTOMER_STATUS").Value);
                var day = uow.DayStatus.GetList().Where(x => x.CompanyId == "demo-traders-guid").ToList();
                // Each DayStatus row is looked up by company and step. The open check must
                // succeed, while the licence check records the education-mode failure together
                // with the host and port.
                Assert.StartsWith("Success.", day.Single(x => x.StatusType == "Tally Open").Message);
                Assert.Equal("Failed. Tally is running in education mode for IP - localhost, PORT - 9000",
                    day.Single(x => x.StatusType == "Tally License").Message);
            }
        }

        [Fact]
        public void TallyReadsTheGstNumberRequest()
        {
            ProgramFixture.StartStandIns();
            var reply = new TallyConnector("127.0.0.1", "9000").GetGSTNumber("Demo Traders");
            // A request that is not understood is answered with "Unknown Request" text, so its
            // absence shows this request was read.
            Assert.DoesNotContain("Unknown Request", reply);
            Assert.Contains("Demo Traders", reply);
        }

        [Fact]
        public void DashboardShowsTallyConnectedOrError()
        {
            MainFormTests.SignedInFirstStart();
            using (var form = new Form())
            {
                var dashboard = new ctrlDashboard();
                form.Controls.Add(dashboard);
                form.Show();
                Application.DoEvents();
                var status = ProgramFixture.Field<Label>(dashboard, "lblTallyConnectivity");
                Assert.Equal("Connected", status.Text);

                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    // Pointing PORT at 9 makes the next connectivity check fail. The refresh
                    // handler is expected to read the setting again rather than keep the first
                    // port.
                    var port = uow.Settings.GetList().Single(x => x.Key == "PORT");
                    port.Value = "9";
                    uow.Settings.Update(port);
                }
                ProgramFixture.Click(dashboard, "linkLabelRefresh_LinkClicked");
                Assert.Equal("Error", status.Text);
            }
        }
    }
}
