/*
 * Tests the dashboard's update check and the two updater executables by running them as real Mono
 * processes inside a throwaway copy of bin/, with a zip package served locally on port 9102.
 * ServePackage writes the zip that the server hands out. Install copies bin/, and Uninstall kills
 * any running copy of the program before deleting that copy. Results are judged by program output,
 * by MD5 hashes of the three program files and by process ids found by scanning /proc, so these
 * tests depend on Linux and Mono.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using GarveNex.Controls;
using Microsoft.Win32;
using StandIns;
using Xunit;

namespace ConnectorTests
{
    /// <summary>
    /// The update check on the dashboard, and the updaters run the way a user runs them: as processes, in a copy of bin/,
    /// against the update stand-in.
    /// </summary>
    [Collection("Program")]
    public class UpdateTests
    {
        /// <summary>
        /// This goes four levels up from the test output directory and then into bin/, where the
        /// program and updater executables are taken from.
        /// </summary>
        static readonly string RepoBin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "bin"));
        /// <summary>
        /// These are the files packed into each package, and their hashes show which build is
        /// installed.
        /// </summary>
        static readonly string[] ProgramFiles = { "GarveNex.exe", "DraroTra.dll", "PriroLio.dll" };
        const string PackageUrl = "http://127.0.0.1:9102/package.zip";

        /// <summary>The package the stand-in serves: the program files of dir and the version.</summary>
        static void ServePackage(string version, string dir)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(UpdateStandIn.PackagePath));
            // ZipArchiveMode.Create cannot open a file that already exists, so a package from an
            // earlier call is removed first.
            File.Delete(UpdateStandIn.PackagePath);
            using (var zip = ZipFile.Open(UpdateStandIn.PackagePath, ZipArchiveMode.Create))
            {
                foreach (var file in ProgramFiles)
                    zip.CreateEntryFromFile(Path.Combine(dir, file), file);
                // The version goes into its own entry beside the program files; the tests pass a
                // matching or a different number on the updater's command line.
                using (var writer = new StreamWriter(zip.CreateEntry("ApplicationVersionNumber.txt").Open()))
                    writer.Write(version);
            }
        }

        /// <summary>A copy of bin/, as installed; the Run key the updater writes, which Windows always has.</summary>
        static string Install()
        {
            ProgramFixture.StartStandIns();
            ProgramFixture.FirstStart();
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run").Dispose();
            var dir = Path.Combine(Path.GetTempPath(), "connector-update-" + Guid.NewGuid().ToString("N"));
            foreach (var file in Directory.GetFiles(RepoBin, "*", SearchOption.AllDirectories))
            {
                // The substring keeps the leading separator, so each file lands at the same
                // relative path under dir.
                var to = dir + file.Substring(RepoBin.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            return dir;
        }

        static void Uninstall(string dir)
        {
            // Running copies are killed first, because their executables sit inside the directory
            // being deleted.
            foreach (var id in Running(Path.Combine(dir, "GarveNex.exe")))
                Process.GetProcessById(id).Kill();
            File.Delete(UpdateStandIn.PackagePath);
            Directory.Delete(dir, true);
        }

        static string[] Hashes(string dir)
        {
            using (var md5 = MD5.Create())
                return ProgramFiles.Select(x => Convert.ToBase64String(md5.ComputeHash(File.ReadAllBytes(Path.Combine(dir, x))))).ToArray();
        }

        /// <summary>The processes whose command line names path (under Mono a program runs as "mono path").</summary>
        static List<int> Running(string path) =>
            Directory.GetDirectories("/proc").Select(Path.GetFileName).Where(x => x.All(char.IsDigit)).Where(x =>
            {
                // cmdline holds the arguments separated by NUL characters, so an exact match on
                // one argument finds "mono path"; a process that ends during the scan throws
                // IOException and is skipped.
                try { return File.ReadAllText("/proc/" + x + "/cmdline").Split('\0').Contains(path); }
                catch (IOException) { return false; }
            }).Select(int.Parse).ToList();

        /// <summary>
        /// Runs "mono dir/exe arguments" from dir with stdin closed; its output. The output goes through a file: the
        /// GarveNex the updater starts keeps what it inherits open.
        /// </summary>
        static string Run(string dir, string exe, string arguments)
        {
            var output = Path.GetTempFileName();
            // exec makes the shell turn into mono, so WaitForExit waits for the program itself;
            // the single quotes keep paths with spaces whole.
            var command = "exec mono '" + Path.Combine(dir, exe) + "' " + arguments + " < /dev/null > '" + output + "'";
            var start = new ProcessStartInfo("sh", "-c \"" + command + "\"") { WorkingDirectory = dir, UseShellExecute = false };
            // MONO_IOMAP=all lets Mono resolve file paths regardless of case and separator style.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(start))
                Assert.True(process.WaitForExit(60000), exe + " did not end");
            var text = File.ReadAllText(output);
            File.Delete(output);
            return text;
        }

        [Fact]
        public void DashboardShowsTheUpdatePanelOnlyWhenTheFeedNamesANewerVersion()
        {
            MainFormTests.SignedInFirstStart();
            try
            {
                // The two versions sit on either side of the comparison: the panel must appear for
                // 1.0.217 and stay hidden for 1.0.216.
                foreach (var (version, shown) in new[] { ("1.0.217", true), ("1.0.216", false) })
                {
                    ServePackage(version, RepoBin);
                    using (var form = new Form())
                    {
                        var dashboard = new ctrlDashboard();
                        form.Controls.Add(dashboard);
                        form.Show();
                        // Lets the dashboard's load-time work run before its private panel is read
                        // through ProgramFixture.Field.
                        Application.DoEvents();
                        var panel = ProgramFixture.Field<Panel>(dashboard, "pnlAppUpdateUi");
                        Assert.Equal(shown, panel.Visible);
                    }
                }
            }
            finally { File.Delete(UpdateStandIn.PackagePath); }
        }

        [Fact]
        public void UpdaterReplacesTheRunningProgramAndRollbackUpdaterRestoresIt()
        {
            var dir = Install();
            var program = Path.Combine(dir, "GarveNex.exe");
            try
            {
                // The package is made before the files are changed, so it holds the unchanged
                // build whose hashes are kept in package.
                ServePackage("1.0.217", dir);
                var package = Hashes(dir);
                foreach (var file in ProgramFiles)
                    File.AppendAllText(Path.Combine(dir, file), "older build");
                var installed = Hashes(dir);
                var running = Process.Start(new ProcessStartInfo("mono", "\"" + program + "\"") { WorkingDirectory = dir, UseShellExecute = false });

                // The arguments are the package URL, demo, UPDATE and the version expected inside
                // the zip.
                var output = Run(dir, "ElmeRenTallyConnectorUpdate.exe", PackageUrl + " demo UPDATE 1.0.217");
                Assert.Contains("Application updated to latest version", output);
                // The updater must have ended the copy this test started within five seconds.
                Assert.True(running.WaitForExit(5000));
                Assert.Equal(package, Hashes(dir));
                // Exactly one copy runs again after the update; its process id is kept to tell it
                // apart after the rollback.
                var restarted = Assert.Single(Running(program));

                Run(dir, "RollbackUpdater.exe", "");
                var updater = Path.Combine(dir, "ElmeRenTallyConnectorUpdate.exe");
                // Polls every 500 ms for up to 30 seconds until no updater process is left.
                for (var waited = 0; Running(updater).Any() && waited < 30000; waited += 500)
                    Thread.Sleep(500);
                Assert.Empty(Running(updater));
                Assert.Equal(installed, Hashes(dir));
                // A different id shows that the rollback started the program again rather than
                // leaving the old process running.
                Assert.NotEqual(restarted, Assert.Single(Running(program)));
            }
            finally { Uninstall(dir); }
        }

        [Fact]
        public void UpdaterRefusesAPackageOfAnotherVersionAndRestartsTheOldProgram()
        {
            var dir = Install();
            try
            {
                ServePackage("1.0.217", dir);
                File.AppendAllText(Path.Combine(dir, "GarveNex.exe"), "older build");
                var installed = Hashes(dir);
                // The command line asks for 1.0.218 while the zip holds 1.0.217, so the updater
                // must refuse and leave the hashes as they were.
                var output = Run(dir, "ElmeRenTallyConnectorUpdate.exe", PackageUrl + " demo UPDATE 1.0.218");
                Assert.Contains("Cloud hosted application number is not matched with zip file version number", output);
                Assert.Equal(installed, Hashes(dir));
                Assert.Single(Running(Path.Combine(dir, "GarveNex.exe")));
            }
            finally { Uninstall(dir); }
        }

        [Fact]
        public void UpdaterWithoutArgumentsSaysTheDownloadUrlIsMissing()
        {
            // No copy of bin/ is made here; the updater runs from the repository bin/ with an
            // empty argument list.
            Assert.Contains("Download Url not provided", Run(RepoBin, "ElmeRenTallyConnectorUpdate.exe", ""));
        }
    }
}
