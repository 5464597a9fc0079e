/*
 * Puts the program in the state of a signed-in first start for the other test classes, and checks
 * the main form's menu navigation. SignedInFirstStart starts the local servers, rebuilds the
 * database and fills its single Login row. It must run before any control that reads
 * Session.ConnectionString or the login.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DraroTra.Common;
using GarveNex;
using GarveNex.Controls;
using OrchidDALBase;
using PriroLio.UnitOfWork;
using Xunit;

namespace ConnectorTests
{
    [Collection("Program")]
    public class MainFormTests
    {
        /// <summary>A signed-in first start, so the main form asks for no sign-in.</summary>
        internal static void SignedInFirstStart()
        {
            ProgramFixture.StartStandIns();
            ProgramFixture.FirstStart();
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
            {
                // A first start leaves exactly one Login row, and Single throws otherwise. Giving
                // that row a user name and a token is what lets MainForm open without asking to
                // sign in.
                var login = uow.Login.GetList().Single();
                login.UserName = "demo@example.com";
                login.Token = "token";
                uow.Login.Update(login);
            }
        }

        [Fact]
        public void EachScreenOfTheMenuOpensAloneUnderTheHeader()
        {
            SignedInFirstStart();
            using (var form = new MainForm())
            {
                form.Show();
                Application.DoEvents();
                // Pairs each private click handler with the screen type it should put on the form.
                // The dashboard comes last, so the loop also checks the return to the start
                // screen.
                var screens = new (string handler, Type screen)[]
                {
                    ("linkCompanies_LinkClicked", typeof(ctrlCompanies)),
                    ("linkSettings_LinkClicked", typeof(ctrlSettings)),
                    ("linkSyncStatus_LinkClicked", typeof(ctrlSyncStatus)),
                    ("linkPaymentConfirmation_LinkClicked", typeof(ctrlCustomerPaymentConfirmation)),
                    ("linkLogs_LinkClicked", typeof(ctrlLogs)),
                    ("linkDashboard_LinkClicked", typeof(ctrlDashboard)),
                };
                // Before any click the form holds a single UserControl, the dashboard; Single
                // fails if an earlier screen was left behind.
                Assert.IsType<ctrlDashboard>(form.Controls.OfType<UserControl>().Single());
                foreach (var (handler, screen) in screens)
                {
                    ProgramFixture.Click(form, handler);
                    Application.DoEvents();
                    Assert.IsType(screen, form.Controls.OfType<UserControl>().Single());
                    // Each screen swap is expected to keep the top padding at 70, which leaves
                    // room for the header.
                    Assert.Equal(70, form.Padding.Top);
                }
                form.Close();
            }
        }
    }
}
