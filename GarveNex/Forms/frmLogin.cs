/*
 * Runs the sign-in dialog. On load it fills in the user name from the first Login row in the
 * SQLite store. On Sign in it checks both fields, makes that row carry the typed name (creating
 * the row if none exists), and only then asks RestUtility.GetToken for a token. A true result
 * closes the dialog with DialogResult.OK, while a false result or an exception leaves it open with
 * a message, so OK always means GetToken returned true.
 */
using DraroTra.API;
using DraroTra.Common;
using GarveNex.Utils;
using NLog;
using OrchidDALBase;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using System;
using System.Linq;
using System.Windows.Forms;

namespace GarveNex.Forms
{
    /// <summary>
    /// Signs the user in against the cloud service. The user name goes into the single Login row
    /// first, because RestUtility.GetToken stores the token only into the row whose UserName
    /// matches.
    /// </summary>
    public partial class frmLogin : Form
    {
        /// <summary>
        /// Both loggers are shared by all instances; _alertLog receives only the exceptions raised
        /// while signing in, in addition to _logger.
        /// </summary>
        private static Logger _logger = LogManager.GetLogger("AppLog");
        private static Logger _alertLog = LogManager.GetLogger("AlertLog");

        public frmLogin()
        {
            InitializeComponent();
        }

        private void frmLogin_Load(object sender, EventArgs e)
        {
            // A failing read of the store is only logged, and the dialog still opens with empty
            // fields.
            try
            {
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    // Only the first row is read, the same row the sign-in step writes; with no
                    // row or an empty name the box stays empty and the default focus applies.
                    var login = uow.Login.GetList().FirstOrDefault();
                    if (login != null && !string.IsNullOrEmpty(login.UserName))
                    {
                        txtUserName.Text = login.UserName;
                        ActiveControl = txtPassword;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
            }
        }

        private void btnSignIn_Click(object sender, EventArgs e)
        {
            // Only the name is trimmed: " bob " signs in as "bob", while spaces in the password
            // are kept as typed.
            var userName = txtUserName.Text.Trim();
            var password = txtPassword.Text;

            // The check runs on the trimmed name, so a name made only of spaces counts as empty
            // and nothing is written or sent.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                MessagePopup.ShowWarning("Please enter the user name and password");
                return;
            }

            try
            {
                // The finally block restores the cursor on every path through the try, including
                // exceptions.
                Cursor.Current = Cursors.WaitCursor;

                // The row is written in its own unit of work, which ends before GetToken runs.
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    var login = uow.Login.GetList().FirstOrDefault();
                    if (login == null)
                    {
                        // On a first sign-in the row starts with an empty token and machine name,
                        // and Device is fixed to "tally".
                        uow.Login.Add(new Login { Id = Guid.NewGuid(), UserName = userName, Device = "tally", Token = string.Empty, MachineName = string.Empty });
                    }
                    else if (login.UserName != userName)
                    {
                        // Another user's token must not stay with the new name.
                        login.UserName = userName;
                        login.Token = string.Empty;
                        uow.Login.Update(login);
                    }
                }

                // The endpoint is Session.BaseUrl with the enum member name login appended, with
                // no separator added.
                if (RestUtility.GetToken(userName, $"{Session.BaseUrl}{DraroTra.Utils.Enum.ApiType.login}", password, null, true))
                {
                    _logger.Info("ImportWorker|" + userName + "|Signed in from the sign-in window^");
                    _logger.Info("ImportWorker|" + userName + "|^");

                    // Setting DialogResult before Close is what makes the caller's ShowDialog
                    // return OK.
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    // On failure only the password is cleared; the Login row keeps the new name
                    // and, if the name changed, its emptied token.
                    MessagePopup.ShowError("Sign-in failed: check the user name and password");
                    txtPassword.Clear();
                    txtPassword.Focus();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged under Session.UserName, not the typed name, and the raw
                // message is shown while the dialog stays open.
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|^");

                MessagePopup.ShowError(ex.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
    }
}
