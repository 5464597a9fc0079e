using System;
using System.Configuration;
using DraroTra.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace GarveNex
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // App.config points the program at its servers; without a setting the code's address stays.
            Session.BaseUrl = ConfigurationManager.AppSettings["CloudApiUrl"] ?? Session.BaseUrl;
            Session.LogsUrl = ConfigurationManager.AppSettings["LogsUrl"] ?? Session.LogsUrl;
            ImportWorker.UpdateFeedUrl = ConfigurationManager.AppSettings["UpdateFeedUrl"] ?? ImportWorker.UpdateFeedUrl;
            // The worker reads the database, so it is created (or brought to the newest schema) first.
            GarveNex.DAL.DatabaseSetup.CreateOrUpdate();
            // The import worker is created and started before the single-instance check, so a
            // second copy briefly starts its own worker before it returns.
            ImportWorker.Worker = new System.ComponentModel.BackgroundWorker();
            ImportWorker.Worker.DoWork += new System.ComponentModel.DoWorkEventHandler(ImportWorker.Worker_DoWork);
            ImportWorker.Worker.WorkerSupportsCancellation = true;
            ImportWorker.Worker.RunWorkerAsync();

            var fileName = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
            // The count includes this process, so more than one means another copy with the same
            // executable name is already running.
            if (Process.GetProcessesByName(fileName).Count() > 1)
            {
                return;
            }
            Application.Run(new MainForm());
            // Reached only after the main form closes; it requests cancellation, and the worker
            // has to check for it to stop.
            ImportWorker.Worker.CancelAsync();
        }
    }
}
