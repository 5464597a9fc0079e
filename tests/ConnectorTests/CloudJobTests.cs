/*
 * Runs the connector's cloud-facing screens and background jobs end to end. Each test starts the
 * fixture's servers and a fresh first start, signs in, and seeds the SQLite database through
 * UnitOfWork. It then either works the real forms by clicking their handlers and answering their
 * message boxes, or calls the sync classes directly. Results are checked in three places: the
 * database rows, the settings the cloud API hands back, and the request bodies the cloud API
 * recorded for each endpoint, read through Received. The licence query's reply always reports
 * educational mode, so every path that reaches the accounting server stops at the licence check,
 * and the tests assert that failure rather than any posted voucher.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DraroTra.API;
using DraroTra.Common;
using DraroTra.Helpers;
using GarveNex;
using GarveNex.Controls;
using GarveNex.Forms;
using GarveNex.Utils;
using Newtonsoft.Json.Linq;
using OrchidDALBase;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using StandIns;
using Xunit;
using static ConnectorTests.ProgramFixture;

namespace ConnectorTests
{
    /// <summary>The jobs that go through the cloud API, run against its stand-in.</summary>
    [Collection("Program")]
    public class CloudJobTests
    {
        const string User = "demo@example.com", Password = "demo123";
        const string CompanyGuid = "demo-traders-tally-guid";

        /// <summary>A first start signed in against the cloud stand-in, as the sign-in window does it.</summary>
        static void SignedIn()
        {
            // The servers start before the first start. The single Login row that the first start
            // leaves is then given the user name, and GetList().Single() throws if there is no
            // such row or more than one.
            ProgramFixture.StartStandIns();
            ProgramFixture.FirstStart();
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
            {
                var login = uow.Login.GetList().Single();
                login.UserName = User;
                uow.Login.Update(login);
            }
            // CloudSettings later sends Session.Token as a bearer header, so every test that reads
            // the cloud's settings needs this sign-in first. The assertion fails the whole test at
            // once if the cloud API refuses the pair.
            Assert.True(RestUtility.GetToken(User, Session.BaseUrl + "login", Password, null, true));
        }

        /// <summary>The main window, shown, with the screen of a menu link open.</summary>
        static MainForm OpenFromMenu(string link)
        {
            var form = new MainForm();
            form.Show();
            // DoEvents runs the pending window messages, so the form finishes loading before the
            // link is clicked. The second call lets the screen the handler adds appear in
            // form.Controls before the caller looks it up with OfType.
            Application.DoEvents();
            Click(form, link);
            Application.DoEvents();
            return form;
        }

        /// <summary>The settings the cloud stand-in holds now.</summary>
        static JObject CloudSettings()
        {
            using (var client = new WebClient())
            {
                client.Headers["Authorization"] = "Bearer " + Session.Token;
                // The reply wraps the settings in a data member. The cast throws if that member is
                // not a JSON object, which fails the test instead of leaving it to compare nulls.
                return (JObject)JObject.Parse(client.DownloadString(Session.BaseUrl + "tally/setting"))["data"];
            }
        }

        /// <summary>
        /// Deep-clones the endpoint's recorded bodies while holding CloudApiStandIn.Gate, so the
        /// copy the caller reads cannot change under it if more requests arrive meanwhile.
        /// </summary>
        static JArray Received(string endpoint)
        {
            lock (CloudApiStandIn.Gate)
                return (JArray)CloudApiStandIn.Received[endpoint].DeepClone();
        }

        /// <summary>The company stubs/data/cloud/*.json name, stored as a Tally sync would store it, every module on.</summary>
        static void AddCompany(UnitOfWork uow) => uow.Company.Add(new Company
        {
            Id = Guid.NewGuid(), CompanyName = "Demo Traders", Guid = CompanyGuid, IsActive = true,
            ProductMaster = true, CustomerMaster = true, CustomerInvoice = true, CustomerOrder = true,
            CustomerPayment = true, CustomerOutstanding = true, Stock = true, OrderStatus = true,
        });

        [Fact]
        public void SignInStoresTheTokenInTheLoginRowAndAWrongPasswordIsRefused()
        {
            ProgramFixture.StartStandIns();
            ProgramFixture.FirstStart();
            using (var form = new frmLogin())
            {
                form.Show();
                Field<TextBox>(form, "txtUserName").Text = User;
                Field<TextBox>(form, "txtPassword").Text = "wrong";
                var messages = ProgramFixture.AnsweringMessageBoxes(() => Click(form, "btnSignIn_Click"));
                // A wrong password raises exactly one box with this text and leaves Token as an
                // empty string, not null.
                Assert.Equal(new[] { "Sign-in failed: check the user name and password" }, messages);
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                    Assert.Equal("", uow.Login.GetList().Single().Token);

                Field<TextBox>(form, "txtPassword").Text = Password;
                // An empty list here proves that a successful sign-in shows no box at all. The
                // DialogResult check then shows the window reports OK to whoever opened it.
                Assert.Empty(ProgramFixture.AnsweringMessageBoxes(() => Click(form, "btnSignIn_Click")));
                Assert.Equal(DialogResult.OK, form.DialogResult);
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    var login = uow.Login.GetList().Single();
                    Assert.Equal(User, login.UserName);
                    Assert.False(string.IsNullOrEmpty(login.Token));
                    Assert.Equal(Session.Token, login.Token);
                }
            }

            // The sign-in check sends a password outside ASCII as it is, and gives each connection back: the checks
            // after it get through (no more than two connections to one server are open at a time).
            Assert.True(ConnectionCheckHelper.GetToken("lager@example.com", "gr\u00fcn789", Session.BaseUrl + "login"));
            // The one non-ASCII call plus these two makes three calls in a row, one more than the
            // two connections allowed to a server. A connection that was not given back would
            // therefore surface in the last call.
            for (var i = 0; i < 2; i++)
                Assert.True(ConnectionCheckHelper.GetToken(User, Password, Session.BaseUrl + "login"));
        }

        [Fact]
        public void SettingsLoadFromTheCloudTheFirstTimeAndSaveStoresAndPostsThem()
        {
            SignedIn();
            using (var form = OpenFromMenu("linkSettings_LinkClicked"))
            {
                var screen = form.Controls.OfType<ctrlSettings>().Single();
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    // The first load writes the machine name in lower case into the Login row. The
                    // screen's frequency and port must equal the stored FREQUENCY and PORT rows,
                    // so the screen shows what was stored, not its designer defaults.
                    Assert.Equal(Environment.MachineName.ToLower(), uow.Login.GetList().Single().MachineName);
                    var settings = uow.Settings.GetList().ToList();
                    Assert.Contains(settings, x => x.Key == "GET_ORDER");
                    Assert.Equal(settings.Single(x => x.Key == "FREQUENCY").Value, Field<TextBox>(screen, "txtSyncFrequency").Text);
                    Assert.Equal(settings.Single(x => x.Key == "PORT").Value, Field<TextBox>(screen, "txtTallyPort").Text);
                }
                Assert.Equal(Session.VersionNo, Field<Label>(screen, "lblVersionNo").Text);

                // Save checks that the accounting server answers at this address and the loaded
                // port, as the next test shows with a wrong port. The address must therefore be
                // where the fixture's server listens.
                Field<TextBox>(screen, "txtTallyIp").Text = "127.0.0.1";
                Field<TextBox>(screen, "txtSyncFrequency").Text = "7";
                Field<ComboBox>(screen, "cmbFreqRange").SelectedItem = "Hours";
                var messages = ProgramFixture.AnsweringMessageBoxes(() => Click(screen, "btnSave_Click"));

                Assert.Equal(new[] { "Settings saved successfully" }, messages);
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    var settings = uow.Settings.GetList().ToList();
                    // Locally the address is stored under the key IP, while the cloud copy read
                    // below names it TALLY_IP. RANGE takes the combo box's text, here Hours.
                    Assert.Equal("127.0.0.1", settings.Single(x => x.Key == "IP").Value);
                    Assert.Equal("7", settings.Single(x => x.Key == "FREQUENCY").Value);
                    Assert.Equal("Hours", settings.Single(x => x.Key == "RANGE").Value);
                }
                var cloud = CloudSettings();
                Assert.Equal("127.0.0.1", (string)cloud["TALLY_IP"]);
                Assert.Equal("7", (string)cloud["FREQUENCY"]);
                Assert.Equal("Hours", (string)cloud["RANGE"]);
                form.Close();
            }
        }

        [Fact]
        public void SettingsSaveRefusesBlankFieldsAndAnUnreachableTallyAndCancelReloadsTheStoredValues()
        {
            SignedIn();
            using (var form = OpenFromMenu("linkSettings_LinkClicked"))
            {
                var screen = form.Controls.OfType<ctrlSettings>().Single();
                var port = Field<TextBox>(screen, "txtTallyPort");

                port.Text = "";
                Assert.Equal(new[] { "Tally Port should not be blank" }, ProgramFixture.AnsweringMessageBoxes(() => Click(screen, "btnSave_Click")));
                // With a port where no accounting server answers, save refuses. The stored PORT
                // stays 9000, the value loaded at first start, because nothing is written on a
                // refused save.
                port.Text = "9099";
                Assert.Equal(new[] { "Tally not open for the given IP and Port. Please check Tally configuration and refresh." },
                    ProgramFixture.AnsweringMessageBoxes(() => Click(screen, "btnSave_Click")));
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                    Assert.Equal("9000", uow.Settings.GetList().Single(x => x.Key == "PORT").Value);

                // DialogResult.Yes answers the confirmation. The handler then replaces the screen,
                // which is why the visible one is looked up again after DoEvents.
                Assert.Equal(new[] { "Do you want to cancel?" }, ProgramFixture.AnsweringMessageBoxes(() => Click(screen, "btnCancel_Click"), DialogResult.Yes));
                Application.DoEvents();
                // Single with Visible picks the new screen even if the old one is still among the
                // controls. NotSame proves a fresh screen was built, so 9000 comes from storage
                // and not from the text typed earlier.
                var shown = form.Controls.OfType<ctrlSettings>().Single(x => x.Visible);
                Assert.NotSame(screen, shown);
                Assert.Equal("9000", Field<TextBox>(shown, "txtTallyPort").Text);
                form.Close();
            }
        }

        [Fact]
        public void SavingACompanysModuleFlagsPostsThemWithTheSettings()
        {
            SignedIn();
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                AddCompany(uow);
            using (var form = OpenFromMenu("linkCompanies_LinkClicked"))
            {
                var screen = form.Controls.OfType<ctrlCompanies>().Single();
                // Find searches all nested children for the flow panel. There is exactly one card
                // because AddCompany stored a single company.
                var card = screen.Controls.Find("flpCompanies", true).Single().Controls.OfType<ctrlCompanyList>().Single();
                // Unticking these two boxes should clear CustomerOrder and Stock. CustomerPayment
                // stays ticked as the control case for the checks below.
                Field<CheckBox>(card, "chkCustomerOrder").Checked = false;
                Field<CheckBox>(card, "chkStock").Checked = false;

                var messages = ProgramFixture.AnsweringMessageBoxes(() => Click(card, "btnSave_Click"));

                Assert.Equal(new[] { "Settings for Demo Traders saved successfully !" }, messages);
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    var company = uow.Company.GetList().Single();
                    Assert.False(company.CustomerOrder);
                    Assert.False(company.Stock);
                    Assert.True(company.CustomerPayment);
                }
                // The cloud's WORKFLOW object mirrors the module flags under its own names:
                // CustomerOrder becomes GET_ORDER, Stock becomes POST_STOCK and CustomerPayment
                // becomes GET_PAYMENT.
                var workflow = CloudSettings()["WORKFLOW"];
                Assert.False((bool)workflow["GET_ORDER"]);
                Assert.False((bool)workflow["POST_STOCK"]);
                Assert.True((bool)workflow["GET_PAYMENT"]);
                form.Close();
            }
        }

        [Fact]
        public void SyncNowOnACompanyCardListsTheStatusRowsOfTheRunAndExportsThemToCsv()
        {
            SignedIn();
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                AddCompany(uow);
            // A new file name on every run keeps a file left behind by an earlier run from
            // affecting the export checks.
            var csv = Path.Combine(Path.GetTempPath(), "connector-import-log-" + Guid.NewGuid().ToString("N") + ".csv");
            using (var form = OpenFromMenu("linkCompanies_LinkClicked"))
            {
                var card = form.Controls.Find("flpCompanies", true).Single().Controls.OfType<ctrlCompanyList>().Single();
                // The dialog callback presses OK on the sync date window, keeping whatever dates
                // it shows. Any boxes raised while the run starts are answered, and their texts
                // are not checked.
                ProgramFixture.AnsweringMessageBoxes(() => Click(card, "btnSyncNow_Click"), dialog: x => { if (x is frmCompanySyncDate) Click(x, "btnOk_Click"); });

                // The import-log window runs the sync on its own thread and says when it is done.
                frmDataImportLog log = null;
                // The loop polls every 200 ms for at most 60000 ms, that is up to 300 looks. A log
                // window that never reaches Sync completed leaves log null, and the NotNull
                // assertion fails.
                for (var waited = 0; log == null && waited < 60000; waited += 200)
                {
                    Thread.Sleep(200);
                    log = Application.OpenForms.OfType<frmDataImportLog>().SingleOrDefault(x => Field<Label>(x, "lblStatus").Text == "Sync completed");
                }
                Assert.NotNull(log);
                // Each grid row becomes the text of its cells. ToString on a null cell value
                // throws, so every cell of every row must hold a value.
                var rows = Field<DataGridView>(log, "dgvLog").Rows.Cast<DataGridViewRow>()
                    .Select(x => x.Cells.Cast<DataGridViewCell>().Select(c => c.Value.ToString()).ToArray()).ToList();
                // Cell 1 is the company, 2 the process, 3 the success flag as text and 4 the
                // message. One run shows both the failed licence row and a successful Customer
                // Post row.
                Assert.Contains(rows, x => x[1] == "Demo Traders" && x[3] == "False" && x[4].StartsWith("Tally is running in education mode"));
                Assert.Contains(rows, x => x[2] == "Customer Post" && x[3] == "True");

                // A modal save dialog gives code no public way to type a name and press Save. This
                // handler therefore reaches into non-public fields of the dialog's form, and it
                // ignores every other form that opens during the export.
                Action<Form> saveAs = x =>
                {
                    if (x.GetType().Name != "DialogForm")
                        return;
                    // The dialog form holds its SaveFileDialog in the owner field. The name is
                    // typed into the dialog's file name box and its save button pressed, as a user
                    // would do.
                    var save = (SaveFileDialog)x.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(x);
                    // The user's yes to "overwrite it?", whose box, opened inside this handler, no tick would answer.
                    save.OverwritePrompt = false;
                    ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(save)).Text = csv;
                    ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(save)).PerformClick();
                };
                var messages = ProgramFixture.AnsweringMessageBoxes(() => Click(log, "btnExport_Click"), dialog: saveAs);
                // The success box names the full path that was written. This also proves the path
                // typed into the dialog is the one the export used.
                Assert.Equal(new[] { "Data exported successfully to - " + csv }, messages);
                var exported = new[] { "Time,Company,Process,Success,Message," }.Concat(rows.Select(x => string.Join(",", x.Select(c => c.Replace(",", " "))) + ",")).ToArray();
                Assert.Equal(exported, File.ReadAllLines(csv));

                // An existing file that may not be deleted is reported and left as it was. (The tests run as root, for
                // whom only an immutable file is one: a read-only one is deleted all the same.)
                Process.Start(new ProcessStartInfo("chattr", "+i " + csv) { UseShellExecute = false }).WaitForExit();
                try
                {
                    messages = ProgramFixture.AnsweringMessageBoxes(() => Click(log, "btnExport_Click"), dialog: saveAs);
                    Assert.StartsWith("It wasn't possible to write the data to the disk.", Assert.Single(messages));
                    // The file still holds the first export's lines exactly, so the failed write
                    // changed nothing in it.
                    Assert.Equal(exported, File.ReadAllLines(csv));
                }
                finally
                {
                    // The immutable flag must come off before File.Delete, because otherwise the
                    // delete throws and the temporary file stays. The log window runs its work on
                    // its own thread, so Invoke runs its close handler on the thread that owns the
                    // window.
                    Process.Start(new ProcessStartInfo("chattr", "-i " + csv) { UseShellExecute = false }).WaitForExit();
                    log.Invoke((Action)(() => Click(log, "btnClose_Click")));
                    File.Delete(csv);
                }
                form.Close();
            }
        }

        [Fact]
        public void ManualSyncWithRepostPostsTheUnpostedOrdersOfThatCompanyOnly()
        {
            SignedIn();
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
            {
                // Only the first company has its order module on; the second has no module flags
                // set.
                uow.Company.Add(new Company { Id = Guid.NewGuid(), CompanyName = "Demo Traders", Guid = CompanyGuid, IsActive = true, CustomerOrder = true });
                uow.Company.Add(new Company { Id = Guid.NewGuid(), CompanyName = "Other Traders", Guid = "other-traders-guid", IsActive = true });
                // Each order belongs to its company through TallyCompanyId: one order to each
                // company.
                foreach (var (orderId, tallyCompanyId) in new[] { ("ORD-0901", CompanyGuid), ("ORD-0902", "other-traders-guid") })
                    uow.CustomerOrder.Add(new CustomerOrder { Id = Guid.NewGuid(), OrderId = orderId, ElmerenOrderId = orderId, TallyCompanyId = tallyCompanyId, CustomerName = "Sharma Stores", OrderDate = DateTime.Today, ImportedOn = DateTime.Now });
            }
            Company company;
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                company = uow.Company.GetList().Single(x => x.Guid == CompanyGuid);
            var sync = new SyncTallyData();
            var events = new List<ManualSyncStatusEventArg>();
            // The handler is attached before ManualSyncData runs, because the status events are
            // raised during that call.
            sync.StatusUpdated += (sender, e) => events.Add(e);

            sync.ManualSyncData(company, DateTime.Today, DateTime.Today, false, true);

            // Each order posted stops at the licence check, which names the company the order belongs to.
            Assert.Equal(new[] { "Demo Traders" }, events.Where(x => x.ProcessName == "Tally License Check").Select(x => x.CompanyName));
        }

        [Fact]
        public void PaymentConfirmationListsTheUnpostedRowsAndPostsTheSelectedOnes()
        {
            SignedIn();
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
            {
                AddCompany(uow);
                foreach (var (paymentId, posted) in new[] { ("PAY-9001", false), ("PAY-9002", false), ("PAY-9003", true) })
                    uow.CustomerPaymentPostingConfirmation.Add(new CustomerPaymentPostingConfirmation
                    {
                        Id = Guid.NewGuid(), ElmerenPaymentId = paymentId, CompanyId = CompanyGuid, CustomerId = "demo-cust-sharma-stores",
                        CustomerName = "Sharma Stores", IsSuccess = true, IsPosted = posted, ImportedOn = DateTime.Now,
                    });
            }
            using (var form = OpenFromMenu("linkPaymentConfirmation_LinkClicked"))
            {
                var screen = form.Controls.OfType<ctrlCustomerPaymentConfirmation>().Single();
                var grid = Field<DataGridView>(screen, "gridViewCustomerPaymentPostingConfirmation");
                // Three rows are stored and PAY-9003 is already posted, so two rows are listed.
                Assert.Equal(2, grid.Rows.Count);

                Guid selected;
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                    selected = uow.CustomerPaymentPostingConfirmation.GetList().Single(x => x.ElmerenPaymentId == "PAY-9002").Id;
                grid.ClearSelection();
                // After ClearSelection only this one cell is selected, so the selection points at
                // a single row, the one holding PAY-9002.
                grid.Rows.Cast<DataGridViewRow>().Single(x => (Guid)x.Cells["Id"].Value == selected).Cells["CompanyName"].Selected = true;
                // Counting first and skipping that many afterwards keeps the check to what this
                // click sent, whatever earlier requests left recorded.
                int before = Received("customerPaymentPostingConfirmation").Count;

                Click(screen, "btnPost_Click");

                var sent = Received("customerPaymentPostingConfirmation").Skip(before).ToList();
                // Exactly one body goes out, for the selected row. The unselected unposted row
                // stays unposted in the database.
                Assert.Equal(new[] { "PAY-9002" }, sent.Select(x => (string)x["elmerenPaymentId"]));
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    var rows = uow.CustomerPaymentPostingConfirmation.GetList().ToDictionary(x => x.ElmerenPaymentId);
                    Assert.True(rows["PAY-9002"].IsPosted);
                    Assert.False(rows["PAY-9001"].IsPosted);
                }
                form.Close();
            }
        }
        [Fact]
        public void SyncNowOnADashboardTileFetchesTheOrdersAndPaymentsOfLocalCustomers()
        {
            SignedIn();
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
            {
                AddCompany(uow);
                // The only local customer, so only that customer's orders and payments come from
                // the cloud.
                uow.Customers.Add(new Customers { Id = Guid.NewGuid(), CustomerId = "demo-cust-gupta-agencies", Guid = "demo-cust-gupta-agencies", CompanyId = CompanyGuid, CustomerName = "Gupta Agencies", State = "Maharashtra", IsPosted = true });
                // Fetched by an earlier sync and posted to Tally since; the cloud serves them again, as they are now.
                uow.CustomerOrder.Add(new CustomerOrder { OrderId = "ORD-1002", ElmerenOrderId = "ORD-1002", CompanyId = "ELM-COMP-101", TallyCompanyId = CompanyGuid, CustomerId = "demo-cust-gupta-agencies", OrderDate = new DateTime(2024, 6, 1), IsPosted = true, PostingMessage = "Created", VoucherGuid = "demo-voucher-1002", RetryCount = 1 });
                // The stored line has a quantity of 20; the cloud's copy has 25, which must
                // replace it.
                uow.CustomerOrderItemLines.Add(new CustomerOrderItemLines { OrderId = "ORD-1002", ItemId = "demo-item-toor-dal-1kg", CompanyId = CompanyGuid, Qty = 20m });
                // The stored payment has an amount of 2500 and a RetryCount of 2. The cloud sends
                // 3000, and the assertions below expect the amount replaced while RetryCount and
                // ImportedOn stay.
                uow.CustomerPayment.Add(new CustomerPayment { PaymentId = "PAY-2002", CompanyId = CompanyGuid, TallyCompanyId = CompanyGuid, CustomerId = "demo-cust-gupta-agencies", Amount = 2500m, IsPosted = true, PostingMessage = "Created", RetryCount = 2, ImportedOn = new DateTime(2024, 6, 17) });
                uow.BillReferences.Add(new BillReferences { CompanyId = CompanyGuid, CustomerPaymentId = "PAY-2002", BillReferenceAmount = 2500m });
            }
            using (var form = new MainForm())
            {
                form.Show();
                Application.DoEvents();
                var tile = form.Controls.Find("flpCompanyTiles", true).Single().Controls.OfType<ctrlCompanySyncStatus>().Single();

                // Exactly one box, Sync started, is raised. The database is read right after the
                // click returns, so these checks rely on the fetch having finished by then.
                Assert.Equal(new[] { "Sync started" }, ProgramFixture.AnsweringMessageBoxes(() => Click(tile, "lblSyncNow_Click")));

                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    // ORD-1002 is updated in place rather than stored twice, and ORD-1005 is new
                    // from the cloud.
                    Assert.Equal(new[] { "ORD-1002", "ORD-1005" }, uow.CustomerOrder.GetList().Select(x => x.OrderId).OrderBy(x => x));
                    Assert.Equal(new[] { "PAY-2002" }, uow.CustomerPayment.GetList().Select(x => x.PaymentId));
                    // The stored rows take the cloud's data and keep their posting state.
                    var order = uow.CustomerOrder.GetList().Single(x => x.OrderId == "ORD-1002");
                    // The cloud's order date replaces the stored one, while IsPosted, RetryCount 1
                    // and VoucherGuid keep their local values.
                    Assert.Equal(new DateTime(2024, 6, 11), order.OrderDate.Date);
                    Assert.True(order.IsPosted);
                    Assert.Equal(1m, order.RetryCount);
                    Assert.Equal("demo-voucher-1002", order.VoucherGuid);
                    Assert.Equal(25m, uow.CustomerOrderItemLines.GetList().Single(x => x.OrderId == "ORD-1002").Qty);
                    var payment = uow.CustomerPayment.GetList().Single();
                    // Worked through, the amount goes from 2500 to 3000 and its bill reference
                    // follows to 3000, while IsPosted, RetryCount 2 and ImportedOn stay as stored.
                    Assert.Equal(3000m, payment.Amount);
                    Assert.True(payment.IsPosted);
                    Assert.Equal(2m, payment.RetryCount);
                    Assert.Equal(new DateTime(2024, 6, 17), payment.ImportedOn);
                    Assert.Equal(3000m, uow.BillReferences.GetList().Single().BillReferenceAmount);
                }
                form.Close();
            }
        }

        [Fact]
        public void WorkerPassFetchesOrdersAndPaymentsOfLocalCustomersAndPostsTheUnpostedRowsAndTheDayStatus()
        {
            SignedIn();
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
            {
                AddCompany(uow);
                // The customers a Tally sync would have stored; Mehta and Sons is not one of them.
                foreach (var (id, name) in new[] { ("demo-cust-sharma-stores", "Sharma Stores"), ("demo-cust-gupta-agencies", "गुप्ता एजेंसीज") })
                    uow.Customers.Add(new Customers { Id = Guid.NewGuid(), CustomerId = id, Guid = id, CompanyId = CompanyGuid, CustomerName = name, State = "Maharashtra" });
                uow.CustomerOutstanding.Add(new CustomerOutstanding { Id = Guid.NewGuid(), CompanyId = CompanyGuid, CustomerId = "demo-cust-sharma-stores", OutstandingAmount = 4500m, Timestamp = DateTime.Now });
                // This item's alias is an empty string, unlike the next item's null alias. Both
                // must upload.
                uow.Items.Add(new Items { Id = Guid.NewGuid(), ItemId = "demo-item-basmati-5kg", Guid = "demo-item-basmati-5kg", CompanyId = CompanyGuid, ItemName = "Basmati Rice 5kg", ItemAliasName = "", UnitOfMeasure = "Nos" });
                // An item without alias: Tally gives none, so it is stored as null.
                uow.Items.Add(new Items { Id = Guid.NewGuid(), ItemId = "demo-item-toor-dal-1kg", Guid = "demo-item-toor-dal-1kg", CompanyId = CompanyGuid, ItemName = "Toor Dal 1kg", UnitOfMeasure = "Nos" });
                uow.Stock.Add(new Stock { Id = Guid.NewGuid(), CompanyId = CompanyGuid, ItemId = "demo-item-basmati-5kg", Godown = "Main Location", Qty = 40m, Amount = 18000m, Timestamp = DateTime.Now });
                // Rows already posted to the accounting server are reported back to the cloud:
                // this payment to customerPostedPayment, and the next order to customerOrder.
                uow.CustomerPayment.Add(new CustomerPayment { Id = Guid.NewGuid(), PaymentId = "PAY-1900", CompanyId = CompanyGuid, TallyCompanyId = CompanyGuid, CustomerId = "demo-cust-sharma-stores", Amount = 100m, IsPosted = true, PostingMessage = "Created" });
                uow.CustomerOrder.Add(new CustomerOrder { Id = Guid.NewGuid(), OrderId = "ORD-0900", ElmerenOrderId = "ORD-0900", CompanyId = CompanyGuid, TallyCompanyId = CompanyGuid, CustomerId = "demo-cust-sharma-stores", IsPosted = true, PostingMessage = "Created" });
                uow.SalesInvoice.Add(new SalesInvoice { Id = Guid.NewGuid(), SalesInvoiceId = "demo-invoice-1", SalesInvoiceNo = "1", CompanyId = CompanyGuid, CustomerId = "demo-cust-sharma-stores", SalesInvoiceDate = DateTime.Today, OriginalInvoiceDate = DateTime.Today });
                uow.OrderStatus.Add(new OrderStatus { Id = Guid.NewGuid(), CompanyId = CompanyGuid, OrderId = "ORD-0800", ElmerenOrderId = "ORD-0800" });
                // A second company with its order and payment modules off.
                uow.Company.Add(new Company { Id = Guid.NewGuid(), CompanyName = "Other Traders", Guid = "other-traders-guid", IsActive = true });
            }
            // These are the nine endpoints the pass is expected to post to. Each one's recorded
            // count is taken first, so that only this pass's bodies are compared.
            var sentBefore = new[] { "customers", "customerOutstanding", "items", "stock", "customerPostedPayment", "customerOrder", "salesInvoice", "postOrderStatus", "tallyStatus" }
                .ToDictionary(x => x, x => Received(x).Count);

            // RunOnce makes a single worker pass on this thread, so all its requests are recorded
            // by the time it returns.
            ImportWorker.RunOnce();

            var sent = sentBefore.ToDictionary(x => x.Key, x => Received(x.Key).Skip(x.Value).ToList());
            Assert.Equal(new[] { "demo-cust-gupta-agencies", "demo-cust-sharma-stores" }, sent["customers"].Select(x => (string)x["customerId"]).OrderBy(x => x));
            // Ordinal ordering compares UTF-16 code units, which puts the Latin name before the
            // Devanagari one on every culture.
            Assert.Equal(new[] { "Sharma Stores", "गुप्ता एजेंसीज" }, sent["customers"].Select(x => (string)x["customerName"]).OrderBy(x => x, StringComparer.Ordinal));
            Assert.Equal(new[] { "demo-cust-sharma-stores" }, sent["customerOutstanding"].Select(x => (string)x["customerId"]));
            Assert.Equal(new[] { "demo-item-basmati-5kg", "demo-item-toor-dal-1kg" }, sent["items"].Select(x => (string)x["itemId"]).OrderBy(x => x));
            Assert.Equal(new[] { "demo-item-basmati-5kg" }, sent["stock"].Select(x => (string)x["itemId"]));
            Assert.Equal(new[] { "PAY-1900" }, sent["customerPostedPayment"].Select(x => (string)x["elmerenPaymentId"]));
            Assert.Equal(new[] { "ORD-0900" }, sent["customerOrder"].Select(x => (string)x["elmerenOrderId"]));
            Assert.Equal(new[] { "demo-invoice-1" }, sent["salesInvoice"].Select(x => (string)x["salesInvoiceId"]));
            Assert.Equal(new[] { "ORD-0800" }, sent["postOrderStatus"].Select(x => (string)x["elmerenOrderId"]));
            // The Tally part stops at the licence check; the day's status posted says so.
            Assert.Contains(sent["tallyStatus"], x => (string)x["StatusType"] == "Tally License" && (string)x["CompanyName"] == "Demo Traders"
                && ((string)x["Message"]).StartsWith("Failed. Tally is running in education mode"));
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
            {
                // Four orders fetched from the cloud join ORD-0900, and two fetched payments join
                // PAY-1900 below.
                Assert.Equal(new[] { "ORD-0900", "ORD-1001", "ORD-1002", "ORD-1004", "ORD-1005" }, uow.CustomerOrder.GetList().Select(x => x.OrderId).OrderBy(x => x));
                Assert.Equal(new[] { "PAY-1900", "PAY-2001", "PAY-2002" }, uow.CustomerPayment.GetList().Select(x => x.PaymentId).OrderBy(x => x));
                // Every uploaded customer, outstanding, item, stock, invoice and order-status row
                // is marked IsPosted once the cloud accepts it.
                Assert.All(uow.Customers.GetList(), x => Assert.True(x.IsPosted));
                Assert.True(uow.CustomerOutstanding.GetList().Single().IsPosted);
                Assert.All(uow.Items.GetList(), x => Assert.True(x.IsPosted));
                Assert.True(uow.Stock.GetList().Single().IsPosted);
                Assert.True(uow.SalesInvoice.GetList().Single().IsPosted);
                Assert.True(uow.OrderStatus.GetList().Single().IsPosted);
                // Once the cloud has received the posted order, it is marked IsConfirmed.
                Assert.True(uow.CustomerOrder.GetList().Single(x => x.OrderId == "ORD-0900").IsConfirmed);
                // Each company's order and payment fetch is recorded in its own day rows.
                var day = uow.DayStatus.GetList().Where(x => x.TimeStamp.Date == DateTime.Today).ToList();
                foreach (var type in new[] { "Customer Order Sync From ElmeRen", "Customer Payment Sync From ElmeRen" })
                {
                    // Each company gets one row per fetch type for today. The first company's row
                    // reads Success and the module-less company's row reads the not-configured
                    // message.
                    Assert.StartsWith("Success.", day.Single(x => x.CompanyId == CompanyGuid && x.StatusType == type).Message);
                    Assert.Equal("Process is not configured.", day.Single(x => x.CompanyId == "other-traders-guid" && x.StatusType == type).Message);
                }
            }
        }

        [Fact]
        public void WorkerPassRecordsAsFailedTheItemsAndInvoicesTheCloudRefuses()
        {
            SignedIn();
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
            {
                AddCompany(uow);
                // Rows without their id: the cloud accepts none of them and answers HTTP 200 with the status "fail".
                uow.Items.Add(new Items { Id = Guid.NewGuid(), CompanyId = CompanyGuid, ItemName = "Loose Sugar", ItemAliasName = "", UnitOfMeasure = "Kg" });
                uow.SalesInvoice.Add(new SalesInvoice { Id = Guid.NewGuid(), SalesInvoiceNo = "2", CompanyId = CompanyGuid, CustomerId = "demo-cust-sharma-stores", SalesInvoiceDate = DateTime.Today, OriginalInvoiceDate = DateTime.Today });
            }
            // The status count is taken before the pass, so the checks see only this pass's status
            // posts.
            int before = Received("tallyStatus").Count;

            ImportWorker.RunOnce();

            var status = Received("tallyStatus").Skip(before).ToList();
            Assert.Contains(status, x => (string)x["StatusType"] == "Product Master Post To ElmeRen" && ((string)x["Message"]).StartsWith("Failed."));
            Assert.Contains(status, x => (string)x["StatusType"] == "Customer Invoice Post To ElmeRen" && ((string)x["Message"]).StartsWith("Failed."));
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
            {
                // A refused upload leaves PROCESS_API_STATUS as the text False. Both rows stay
                // unposted, so a later pass sends them again.
                Assert.Equal("False", uow.Settings.GetList().Single(x => x.Key == "PROCESS_API_STATUS").Value);
                Assert.False(uow.Items.GetList().Single().IsPosted);
                Assert.False(uow.SalesInvoice.GetList().Single().IsPosted);
            }
        }
    }
}
