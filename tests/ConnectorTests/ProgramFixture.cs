using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DraroTra.Common;
using GarveNex;
using GarveNex.DAL;
using Xunit;

// The program keeps its state in statics (Session, the database path): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConnectorTests
{
    /// <summary>
    /// The tests make their first starts where the program keeps its database: the folder found there before the run
    /// is kept aside, and put back after it (none before: none after).
    /// </summary>
    public sealed class ProgramDatabase : IDisposable
    {
        static readonly string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GarveNex", "Database");
        static readonly string KeptAside = Folder + ".before-tests";

        public ProgramDatabase()
        {
            if (Directory.Exists(Folder))
                Directory.Move(Folder, KeptAside);
        }

        public void Dispose()
        {
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true);
            if (Directory.Exists(KeptAside))
                Directory.Move(KeptAside, Folder);
        }
    }

    /// <summary>The tests that start the program, with its database.</summary>
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramDatabase> { }

    /// <summary>
    /// The stand-ins of stubs/ started once in this process, and the program's settings pointed at them the way
    /// GarveNex's App.config does.
    /// </summary>
    static class ProgramFixture
    {
        static readonly Lazy<bool> standIns = new Lazy<bool>(() =>
        {
            StandIns.Program.StartAll();
            return true;
        });

        public static void StartStandIns()
        {
            _ = standIns.Value;
            Session.BaseUrl = "http://127.0.0.1:" + StandIns.Program.CloudPort + "/v1/";
            Session.LogsUrl = "http://127.0.0.1:" + StandIns.Program.LogPort + "/log/v1";
            ImportWorker.UpdateFeedUrl = "http://127.0.0.1:" + StandIns.Program.UpdatePort + "/feed.xml";
        }

        /// <summary>The program's first start: a new database where the program keeps it.</summary>
        public static string FirstStart()
        {
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GarveNex", "Database", "GarveNex.db");
            if (File.Exists(file))
                File.Delete(file);
            DatabaseSetup.CreateOrUpdate();
            return file;
        }
    
        /// <summary>Runs a screen's event handler, as its control does on a click.</summary>
        public static void Click(object owner, string handler, object sender = null) =>
            owner.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, new[] { sender, null });

        /// <summary>A screen's private control.</summary>
        public static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        /// <summary>
        /// Runs action on this thread while every message box it opens is answered with answer, and every other dialog
        /// shown is handed to dialog; returns the message boxes' texts.
        /// </summary>
        public static List<string> AnsweringMessageBoxes(Action action, DialogResult answer = DialogResult.OK, Action<Form> dialog = null)
        {
            var texts = new List<string>();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                foreach (var box in Application.OpenForms.Cast<Form>().Where(x => x.GetType().Name == "MessageBoxForm").ToList())
                {
                    texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                    box.DialogResult = answer;
                }
                foreach (var other in Application.OpenForms.Cast<Form>().Where(x => x.Modal && x.Visible && x.GetType().Name != "MessageBoxForm").ToList())
                    dialog?.Invoke(other);
            };
            timer.Start();
            try { action(); }
            finally { timer.Dispose(); }
            return texts;
        }
    }
}
