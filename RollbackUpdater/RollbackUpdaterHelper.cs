/*
 * Starts the update executable that sits beside this program, asking Windows for elevation and
 * passing a fixed argument string that marks rollback mode, then exits. Any failure is logged to
 * the "UpdateLog" logger and its message is printed to the console.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using DraroTra.Helpers;
using NLog;

namespace RollbackUpdater
{
    static class RollbackUpdaterHelper
    {
        private static Logger _logger = LogManager
        .GetLogger("UpdateLog");

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                Console.WriteLine("Initiating Rollback update process...");
                Console.WriteLine("");

                const string exeName = @"ElmeRenTallyConnectorUpdate.exe";
                var path = System.IO.Path.Combine(Application.StartupPath, exeName);
                // The embedded quotes keep the two-word placeholder together as one command-line
                // argument.
                var userName = "\"Not logged in\"";
                var updateURL = "DummyURL";
                var version = "DummyVersion";
                var sourceMode = TextMessageHelper.ROLLBACK;
                // Space-separated, in order: URL, user name, mode, version.
                var argu = updateURL + " " + userName + " " + sourceMode + " " + version;
                // The "runas" verb, which needs UseShellExecute set to true, requests an elevated
                // launch.
                var process = new Process { StartInfo = { FileName = path, Arguments = argu, UseShellExecute = true, Verb = "runas" } };
                process.Start();
                Application.Exit();
            }
            catch (Exception ex)
            {
                _logger.Info("Updater|" + string.Empty +
                            "|" + ex?.ToString() + "^");
                _logger.Info("Updater|" + string.Empty + "|^");
                Console.WriteLine(ex.Message);
            }
        }
    }
}
