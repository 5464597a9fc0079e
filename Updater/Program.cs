/*
 * Replaces the GarveNex application files in the startup folder with those from a downloaded zip,
 * or rolls them back from a saved backup, depending on the command-line arguments. Main first
 * stops each running GarveNex process. It then either runs ProcessUpdate or restores the backup,
 * and restarts GarveNex.exe when it is present. An update runs in this order: download, check the
 * zip's entries and version, back up, register RollbackUpdater.exe under the current user's Run
 * key, delete, and extract. A failed delete or extract triggers a restore from OldBackupFiles.zip.
 * Main sets the static registry key, value name and rollback path once, and the later steps share
 * them. Progress goes to one NLog logger, mostly as Updater|user|message^ lines, and is echoed to
 * the console.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using System.Net.Security;
using System.Text;
using Updater.Properties;
using NLog;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Ionic.Zip;
using System.Net.Http;

namespace Updater
{
    /// <summary>
    /// Holds the update and rollback steps as static methods that share the logger, the Run
    /// registry key and the rollback values assigned in Main.
    /// </summary>
    static class ApplicationUpdateHelper
    {
        /// <summary>
        /// Named logger used by every method; a line whose text part is empty serves as a separator
        /// between messages.
        /// </summary>
        private static Logger _logger = LogManager.GetLogger("UpdateLog");
        /// <summary>
        /// HKEY_CURRENT_USER Run key, opened writable in Main. Windows starts the programs listed
        /// under it at the next logon. ProcessUpdate adds the RollbackUpdater value here, and a
        /// completed extraction or restore removes it again.
        /// </summary>
        private static RegistryKey _rkApp;
        /// <summary>
        /// Decodes ApplicationVersionNumber.txt from the zip before its text is compared with the
        /// expected version.
        /// </summary>
        private static readonly System.Text.Encoding _LocalEncoding = System.Text.Encoding.UTF8;
        /// <summary>
        /// Full path of RollbackUpdater.exe beside this program, written as the Run value's data;
        /// it stays empty until Main assigns it.
        /// </summary>
        private static string _rollbackUpdaterPath = string.Empty;
        /// <summary>
        /// Name of the Run value; it stays empty until Main assigns it, so it must be set before
        /// any step touches _rkApp.
        /// </summary>
        private static string _registryKeyName = string.Empty;

        /// <summary>
        /// Reads the arguments by position as url, user name, update type and expected version,
        /// stops GarveNex and dispatches on the update type. Any exception that reaches Main is
        /// logged and GarveNex is restarted if its exe exists. The console then waits for Enter so
        /// the message stays visible.
        /// </summary>
        [STAThread]
        static async Task Main(string[] args)
        {
            string url = string.Empty;
            string userName = string.Empty;
            string updateType = string.Empty;
            string xmlVersion = string.Empty;
            // Each name starts with a backslash so it can be appended straight to
            // Application.StartupPath, e.g. StartupPath + "\GarveNex.exe". The version file is
            // checked inside the zip but left out of backup, deletion and restore.
            string[] elmeRenFileNames = new[] { @"\GarveNex.exe", @"\DraroTra.dll", @"\PriroLio.dll", @"\ApplicationVersionNumber.txt" };

            try
            {
                // With no arguments, all four values stay empty, and the empty-url check below
                // ends the run before anything is stopped.
                if (args.Length > 0)
                {
                    url = args[0];
                    userName = args[1];
                    updateType = args[2];
                    xmlVersion = args[3];
                }

                _rkApp = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                // Application.StartupPath is this updater's own folder; the application files, the
                // backup and the download are all placed relative to it.
                _rollbackUpdaterPath = Path.Combine(Application.StartupPath, "RollbackUpdater.exe");
                _registryKeyName = "RollbackUpdater";

                Console.WriteLine("Initiating Elmeren Tally Connector auto update...");
                _logger.Info($"Updater|{userName}|Initiating Elmeren Tally Connector auto update...^");
                _logger.Info($"Updater|{userName}|^");
                Console.WriteLine("User: " + userName);
                Console.WriteLine("Update Type: " + updateType);

                // This check applies to both update types, so even a ROLLBACK run needs a
                // non-empty first argument. It ends the run after a key press, before any process
                // is killed.
                if (url == string.Empty)
                {
                    Console.WriteLine("Download Url not provided");
                    Console.WriteLine("Press Enter to continue...");
                    Console.ReadLine();
                    return;
                }

                // Processes are looked up only after this pause, so a GarveNex that exits during
                // it is not killed.
                System.Threading.Thread.Sleep(5000);
                _logger.Info($"Updater|{userName}|^");
                _logger.Info($"Updater|{userName}|Stopping Elmeren Tally Connector...^");

                Console.WriteLine("Stopping Elmeren Tally Connector...");
                _logger.Info($"Updater|{userName}|^");

                // Each matching process is killed and then awaited, so it has fully ended before
                // its files are copied, deleted or overwritten in the later steps.
                foreach (Process process in System.Diagnostics.Process.GetProcesses().Where(IsGarveNex))
                {
                    process.Kill();
                    process.WaitForExit();
                    process.Dispose();
                }

                _logger.Info($"Updater|{userName}|^");
                _logger.Info($"Updater|{userName}|Stopped...^");
                Console.WriteLine("Stopped...");

                // The type is matched case-sensitively. Any other value, e.g. "update", stops
                // GarveNex and ends the run without restarting it.
                if (updateType.Equals("UPDATE"))
                {
                    _logger.Info($"Updater|{userName}|Update type 'UPDATE'...^");
                    await ProcessUpdate(userName, elmeRenFileNames, url, xmlVersion);
                }
                else if (updateType.Equals("ROLLBACK"))
                {
                    _logger.Info($"Updater|{userName}|Update type 'ROLLBACK'...^");
                    // The restore result is not checked here. A missing backup only logs and
                    // returns false, and GarveNex is started again either way if its exe exists.
                    RestoreOldElmeRenFiles(userName, elmeRenFileNames);

                    if (File.Exists(Path.Combine(Application.StartupPath, "GarveNex.exe")))
                    {
                        Process.Start(Path.Combine(Application.StartupPath, "GarveNex.exe"));
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Fatal(ex);
                _logger.Fatal("");

                // Restarts the application so that a failed update or rollback does not leave it
                // stopped, provided its exe is still in place.
                if (File.Exists(Path.Combine(Application.StartupPath, "GarveNex.exe")))
                {
                    Process.Start(Path.Combine(Application.StartupPath, "GarveNex.exe"));
                }

                Console.WriteLine(ex.Message);
                Console.WriteLine("Press Enter to continue...");
                Console.ReadLine();
            }
        }

        /// <summary>GarveNex by its process name; under Mono the process is mono's, and its command line names GarveNex.exe.</summary>
        private static bool IsGarveNex(Process process)
        {
            try
            {
                // On Linux, /proc/<pid>/cmdline holds the process arguments separated by NUL
                // bytes. For example, "mono\0app/GarveNex.exe\0" yields an entry whose file name
                // is GarveNex.exe. Where that file does not exist, only the process name counts.
                // Any exception, such as a process that exits meanwhile, gives false.
                var commandLine = "/proc/" + process.Id + "/cmdline";
                return process.ProcessName == "GarveNex" ||
                       File.Exists(commandLine) && File.ReadAllText(commandLine).Split('\0').Any(x => Path.GetFileName(x) == "GarveNex.exe");
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Downloads url into downloadFileName and then checks the zip's entries. IsFileDownloaded
        /// is set only after the copy completes. A download exception is logged and rethrown to the
        /// caller rather than reported through the flags.
        /// </summary>
        private static async Task<FileDownloadAndValidation> ProcessFileDownloadingAndValidation(string url, string downloadFileName, string userName, string[] elmeRenFileNames, string xmlVersion)
        {
            try
            {
                FileDownloadAndValidation downloadAndValidation = new FileDownloadAndValidation();
                _logger.Info($"Updater|{userName}|^");
                _logger.Info($"Updater|{userName}|Initiating download mechanism and security protocols for downloading the update...^");
                Console.WriteLine($"Initiating download mechanism and security protocols for downloading the update...");
                var httpClient = new HttpClient();

                // The setting is left alone when it holds the enum's zero value. Any other value
                // is replaced by TLS 1.2 alone.
                if (ServicePointManager.SecurityProtocol != default(SecurityProtocolType))
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                // FileMode.CreateNew below throws if the file already exists, so a zip left from
                // an earlier run is removed first.
                if (File.Exists(downloadFileName))
                {
                    File.Delete(downloadFileName);
                }

                _logger.Info($"Updater|{userName}|^");
                _logger.Info($"Updater|{userName}|Downloading the zip file...^");
                Console.WriteLine($"Downloading the zip file...");

                // The response is streamed straight to disk. Both streams are closed before
                // verification reopens the file.
                using (var s = await httpClient.GetStreamAsync(new Uri(url)))
                {
                    using (var fs = new FileStream(downloadFileName, FileMode.CreateNew))
                    {
                        _logger.Info($"Updater|{userName}|^");
                        _logger.Info($"Updater|{userName}|Copying the file to application directory...^");
                        Console.WriteLine($"Copying the file to application directory...");

                        await s.CopyToAsync(fs);
                        downloadAndValidation.IsFileDownloaded = true;
                    }
                }

                httpClient.Dispose();
                _logger.Info($"Updater|{userName}|^");
                _logger.Info($"Updater|{userName}|Verfiyng the downloaded zip file...^");
                Console.WriteLine($"Verfiyng the downloaded zip file...");

                // Verification reads the file just written. A false result comes back through the
                // flag, while an exception from it propagates through the catch below.
                downloadAndValidation.IsFileValidated = IsUpdateZipFileVerified(elmeRenFileNames, downloadFileName, userName, xmlVersion);

                return downloadAndValidation;
            }
            catch (Exception ex)
            {
                _logger.Info($"Updater|{userName}|^");
                _logger.Info($"Updater|{userName}|Error while downloading update zip file...^");
                Console.WriteLine($"Error while downloading update zip file...");
                Console.WriteLine("");
                throw ex;
            }
        }

        /// <summary>
        /// Opens the zip once per expected name and requires each entry to exist with a non-zero
        /// compressed size. For ApplicationVersionNumber.txt, the trimmed content must also equal
        /// the trimmed xmlVersion. Names are checked in array order and the first failure returns
        /// false; read errors are logged and rethrown.
        /// </summary>
        private static bool IsUpdateZipFileVerified(string[] elmeRenFileNames, string downloadedFile, string userName, string xmlVersion)
        {
            try
            {
                if (!File.Exists(downloadedFile))
                {
                    _logger.Info($"Updater|{userName}|Update zip file not found...^");
                    _logger.Info($"Updater|{userName}|^");
                    Console.WriteLine($"Update zip file not found...");

                    return false;
                }

                foreach (string itemFileName in elmeRenFileNames)
                {
                    // Zip entry names have no leading backslash, so "\PriroLio.dll" becomes
                    // "PriroLio.dll" for the lookup.
                    string getFileName = itemFileName.Replace("\\", "");

                    using (ZipFile zip = ZipFile.Read(downloadedFile))
                    {
                        // A missing entry comes back as null and is treated as a failed
                        // validation.
                        ZipEntry itemFile = zip?[getFileName];

                        if (itemFile == null)
                        {
                            _logger.Info($"Updater|{userName}|No update file found in update zip file...^");
                            _logger.Info($"Updater|{userName}|^");
                            Console.WriteLine($"No update file found in update zip file...");

                            return false;
                        }
                        else
                        {
                            // The entry name is compared exactly. The version text is decoded as
                            // UTF-8 and both sides are trimmed, so "2.4.1\r\n" in the zip matches
                            // an expected "2.4.1".
                            if (itemFile.FileName == "ApplicationVersionNumber.txt")
                            {
                                using (MemoryStream memoryStream = new MemoryStream())
                                {
                                    itemFile.Extract(memoryStream);

                                    if (_LocalEncoding.GetString(memoryStream.ToArray()).Trim() != xmlVersion.Trim())
                                    {
                                        _logger.Info($"Updater|{userName}|Cloud hosted application number is not matched with zip file version number...^");
                                        _logger.Info($"Updater|{userName}|^");
                                        Console.WriteLine($"Cloud hosted application number is not matched with zip file version number...");

                                        return false;
                                    }
                                }
                            }

                            // The size check runs for every entry, including the version file once
                            // its content has matched.
                            if (itemFile.CompressedSize <= 0)
                            {
                                _logger.Info($"Updater|{userName}|{getFileName} file size cannot be 'ZERO'...^");
                                _logger.Info($"Updater|{userName}|^");
                                Console.WriteLine($"{getFileName} file size cannot be 'ZERO'...^");

                                return false;
                            }
                        }

                        _logger.Info($"Updater|{userName}|{getFileName} file found in update zip file...^");
                        _logger.Info($"Updater|{userName}|^");
                        Console.WriteLine($"{getFileName} file found in update zip file...");
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                _logger.Info($"Updater|{userName}|^");
                _logger.Info($"Updater|{userName}|Error while verifying the update zip file...^");
                Console.WriteLine($"Error while verifying the update zip file...");
                Console.WriteLine("");
                throw ex;
            }
        }

        /// <summary>
        /// Copies the three application files, but not the version file, into OldBackupFiles under
        /// the startup folder, then packs that folder into OldBackupFiles.zip, the archive
        /// RestoreOldElmeRenFiles reads. A missing source file makes File.Copy throw. The error is
        /// logged and rethrown, so ProcessUpdate stops before deleting anything.
        /// </summary>
        private static void BackupOldElmeRenFiles(string[] elmeRenFileNames, string userName)
        {
            try
            {
                _logger.Info($"Updater|{userName}|^");
                _logger.Info($"Updater|{userName}|Creating backup for old Tally Connector files...^");
                Console.WriteLine($"Creating backup for old Tally Connector files...");

                string backupPath = Application.StartupPath + "\\OldBackupFiles";
                string backupToArchivePath = backupPath + ".zip";

                _logger.Info($"Updater|{userName}|^");
                _logger.Info($"Updater|{userName}|Checking existence of old backups...^");
                Console.WriteLine($"Checking existence of old backups...");

                // Clearing the old folder keeps files from an earlier backup out of the new
                // archive.
                if (Directory.Exists(backupPath))
                {
                    Directory.Delete(backupPath, true);

                    _logger.Info($"Updater|{userName}|^");
                    _logger.Info($"Updater|{userName}|Old backups found and deleted...^");
                    Console.WriteLine($"Old backups found and deleted...");
                }

                _logger.Info($"Updater|{userName}|^");
                _logger.Info($"Updater|{userName}|Processing backup...^");
                Console.WriteLine($"Processing backup...");

                // If creation fails, CreateFolder only logs the error, and the copies below then
                // throw.
                CreateFolder(true, backupPath, userName);

                foreach (string itemFileName in elmeRenFileNames)
                {
                    if (itemFileName != @"\ApplicationVersionNumber.txt")
                    {
                        File.Copy(Application.StartupPath + itemFileName, backupPath + itemFileName, true);
                    }
                }

                // CreateFromDirectory refuses an existing destination file, so the previous
                // archive is removed first. The folder itself stays in place after archiving.
                if (File.Exists(backupToArchivePath))
                {
                    File.Delete(backupToArchivePath);
                }

                System.IO.Compression.ZipFile.CreateFromDirectory(backupPath, backupToArchivePath);

                _logger.Info($"Updater|{userName}|^");
                _logger.Info($"Updater|{userName}|Backup completed successfully...^");
                Console.WriteLine($"Backup completed successfully...");
            }
            catch (Exception ex)
            {
                _logger.Info($"Updater|{userName}|^");
                _logger.Info($"Updater|{userName}|Error while creating backup...^");
                Console.WriteLine($"Error while creating backup...");
                Console.WriteLine("");
                throw ex;
            }
        }

        /// <summary>
        /// Extracts OldBackupFiles.zip into a fresh ZipExtractionFolder, copies the three
        /// application files back over the startup folder, and removes the Run value. Returns false
        /// only when the archive is missing; any other failure is logged and rethrown.
        /// </summary>
        private static bool RestoreOldElmeRenFiles(string userName, string[] elmeRenFileNames)
        {
            try
            {
                _logger.Info($"Updater|{userName}|^");
                _logger.Info($"Updater|{userName}|Restoring the old Tally Connector files...^");
                Console.WriteLine($"Restoring the old Tally Connector files...");

                string backupToArchivePath = Application.StartupPath + "\\OldBackupFiles" + ".zip";
                string backupArchiveExtractionPath = Application.StartupPath + "\\ZipExtractionFolder";

                if (!File.Exists(backupToArchivePath))
                {
                    _logger.Info($"Updater|{userName}|^");
                    _logger.Info($"Updater|{userName}|Old backups not found. Failed to restore the backup...^");
                    Console.WriteLine($"Old backups not found. Failed to restore the backup...");

                    return false;
                }

                // Deleting first means that only files from this archive are in the folder when
                // they are copied back.
                if (Directory.Exists(backupArchiveExtractionPath))
                {
                    Directory.Delete(backupArchiveExtractionPath, true);
                }

                CreateFolder(true, backupArchiveExtractionPath, userName);

                using (ZipFile zip = ZipFile.Read(backupToArchivePath))
                {
                    zip.ExtractAll(backupArchiveExtractionPath, ExtractExistingFileAction.OverwriteSilently);
                }

                foreach (string backedUpFile in elmeRenFileNames)
                {
                    if (backedUpFile != @"\ApplicationVersionNumber.txt")
                    {
                        File.Copy(backupArchiveExtractionPath + backedUpFile, Application.StartupPath + backedUpFile, true);
                    }
                }

                _logger.Info($"Updater|{userName}|^");
                _logger.Info($"Updater|{userName}|Restoring process completed successfully...^");
                Console.WriteLine($"Restoring process completed successfully...");

                // The false argument makes a missing value no error, so a rollback that follows no
                // update still succeeds.
                _rkApp.DeleteValue(_registryKeyName, false);

                return true;
            }
            catch (Exception ex)
            {
                _logger.Info($"Updater|{userName}|^");
                _logger.Info($"Updater|{userName}|Error while doing restore...^");
                Console.WriteLine($"Error while doing restore...");
                Console.WriteLine("");
                throw ex;
            }
        }

        /// <summary>
        /// Creates the folder only when it is absent and allUsers is true; both callers pass true.
        /// Exceptions are logged at Fatal level and swallowed, so callers find out only when they
        /// use the folder.
        /// </summary>
        private static void CreateFolder(bool allUsers, string ConfigurationPath, string userName)
        {
            try
            {
                if (!Directory.Exists(ConfigurationPath))
                {
                    if (allUsers)
                    {
                        // The folder keeps the rights it inherits from the application folder: its files are copied
                        // back there and run, so no one is granted more on it.
                        System.IO.Directory.CreateDirectory(ConfigurationPath);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Fatal("ImportWorker|" + userName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + userName + "|^");
            }
        }

        /// <summary>
        /// Deletes the three application files from the startup folder, skipping the version file.
        /// File.Delete ignores a file that is already gone, so only other errors make this return
        /// false, and ProcessUpdate then restores the backup.
        /// </summary>
        private static bool InitializeDeletionCurrentApplicationFiles(string userName, string[] elmeRenFileNames)
        {
            try
            {
                _logger.Info($"Updater|{userName}|Now Initializing Deletion...^");
                _logger.Info($"Updater|{userName}|^");

                _logger.Info($"Updater|{userName}|Deleting current files...^");
                _logger.Info($"Updater|{userName}|^");
                Console.WriteLine($"Deleting current application files...");

                // A failure partway leaves the earlier files deleted; the restore that follows
                // copies all three back.
                foreach (string itemFileName in elmeRenFileNames)
                {
                    if (itemFileName != @"\ApplicationVersionNumber.txt")
                    {
                        _logger.Info($"Updater|{userName}|Deleting application file: " + itemFileName + "^");
                        _logger.Info($"Updater|{userName}|^");
                        Console.WriteLine($"Deleting application file: " + itemFileName);

                        File.Delete(Application.StartupPath + itemFileName);
                    }
                }

                _logger.Info($"Updater|{userName}|^");
                _logger.Info($"Updater|{userName}|Deletion completed...^");
                Console.WriteLine($"Deletion completed...");

                return true;
            }
            catch (Exception ex)
            {
                _logger.Info($"Updater|{userName}|^");
                _logger.Info($"Updater|{userName}|" + ex + "^");
                Console.WriteLine(ex.Message);

                return false;
            }
        }

        /// <summary>
        /// Extracts the downloaded zip over the startup folder, deletes the zip and removes the Run
        /// value. Every exception, including the one thrown for a missing zip, is caught and turned
        /// into false, and ProcessUpdate then restores the backup.
        /// </summary>
        private static bool IsZipFileExtractedAndFileUpdated(string userName)
        {
            try
            {
                _logger.Info($"Updater|{userName}|Now Initializing Extraction...^");
                _logger.Info($"Updater|{userName}|^");
                Console.WriteLine($"Now Initializing Extraction...");
                // Must name the same file that ProcessUpdate passes as downloadFileName.
                string zipPath = Application.StartupPath + @"\ElmerenTallyConnector.zip";
                string extractPath = Application.StartupPath;

                if (!File.Exists(zipPath))
                {
                    _logger.Info($"Updater|{userName}|No update file found...^");
                    _logger.Info($"Updater|{userName}|^");
                    Console.WriteLine("No update file found...");
                    throw new Exception("No update file found. Please check and retry the update process...");
                }

                using (ZipFile zip = ZipFile.Read(zipPath))
                {
                    // Every entry in the zip is written, the version file included, and existing
                    // files of the same name are replaced.
                    zip.ExtractAll(extractPath, ExtractExistingFileAction.OverwriteSilently);
                }

                _logger.Info($"Updater|{userName}|Extraction completed. Now, Initiating deleting the zip file..^");
                _logger.Info($"Updater|{userName}|^");
                Console.WriteLine($"Extraction completed at - {extractPath}. Now, Initiating deleting the zip file..");

                File.Delete(zipPath);

                _logger.Info($"Updater|{userName}|Zip File Deletion Completed..^");
                _logger.Info($"Updater|{userName}|^");
                Console.WriteLine("Zip File Deletion Completed..");

                _logger.Info($"Updater|{userName}|Initiating app settings..^");
                _logger.Info($"Updater|{userName}|^");
                Console.WriteLine($"Initiating app settings..");

                _logger.Info($"Updater|{userName}|Application updated to latest version. Check in Settings for viewing the latest version number...^");
                _logger.Info($"Updater|{userName}|^");
                Console.WriteLine($"Application updated to latest version. Check in Settings for viewing the latest version number...");

                // This call has no false flag, so it throws if the value is absent. The exception
                // lands in the catch below and the method returns false.
                _rkApp.DeleteValue(_registryKeyName);

                return true;
            }
            catch (Exception ex)
            {
                _logger.Info($"Updater|{userName}|^");
                _logger.Info($"Updater|{userName}|" + ex + "^");
                Console.WriteLine(ex.Message);

                return false;
            }
        }

        /// <summary>
        /// The Run value is written only after the backup succeeds and before any file is deleted.
        /// It therefore stays registered for the whole span in which the folder may hold a partial
        /// set of files. A failed deletion or extraction restores the backup, and a restore that
        /// returns false throws to Main. Unless an exception escapes, the method then waits five
        /// seconds, restarts GarveNex.exe if present and removes the version file.
        /// </summary>
        private static async Task ProcessUpdate(string userName, string[] elmeRenFileNames, string downloadUrl, string xmlVersion)
        {
            _logger.Info($"Updater|{userName}|^");
            _logger.Info($"Updater|{userName}|Downloading file...^");
            Console.WriteLine($"Downloading file...");
            _logger.Info($"Updater|{userName}|^");

            // IsZipFileExtractedAndFileUpdated later reads and deletes this same path.
            var downloadFileName = Path.Combine(Application.StartupPath, "ElmerenTallyConnector.zip");
            FileDownloadAndValidation fileDownloadAndValidation = await ProcessFileDownloadingAndValidation(downloadUrl, downloadFileName, userName, elmeRenFileNames, xmlVersion);

            if (fileDownloadAndValidation.IsFileDownloaded && fileDownloadAndValidation.IsFileValidated)
            {
                Console.WriteLine($"File downloaded and verified...");
                _logger.Info($"Updater|{userName}|File downloaded and verified...^");
                _logger.Info($"Updater|{userName}|^");

                // Exceptions from the backup are not caught here. They reach Main before the Run
                // value is written or anything is deleted.
                BackupOldElmeRenFiles(elmeRenFileNames, userName);
                _rkApp.SetValue(_registryKeyName, _rollbackUpdaterPath);

                if (InitializeDeletionCurrentApplicationFiles(userName, elmeRenFileNames))
                {
                    // A restore that succeeds after a failed extraction carries on to the restart
                    // below.
                    if (!IsZipFileExtractedAndFileUpdated(userName))
                    {
                        if (!RestoreOldElmeRenFiles(userName, elmeRenFileNames))
                        {
                            throw new Exception("Restoring old files failed. Please contact ElmeRen support");
                        }
                    }
                }
                else
                {
                    if (!RestoreOldElmeRenFiles(userName, elmeRenFileNames))
                    {
                        throw new Exception("Restoring old files failed. Please contact ElmeRen support");
                    }
                }
            }
            else
            {
                // Only one reason is logged; when both flags are false, it is the download one.
                if (!fileDownloadAndValidation.IsFileDownloaded)
                {
                    _logger.Info($"Updater|{userName}|^");
                    _logger.Info($"Updater|{userName}|Update zip file not downloaded...^");
                    Console.WriteLine($"Update zip file not downloaded...");
                    Console.WriteLine("");
                }
                else if (!fileDownloadAndValidation.IsFileValidated)
                {
                    _logger.Info($"Updater|{userName}|^");
                    _logger.Info($"Updater|{userName}|Update zip file is not verified...^");
                    Console.WriteLine($"Update zip file is not verified...");
                    Console.WriteLine("");
                }

                Console.WriteLine($"Starting the previous application...");
                Console.WriteLine("");
            }

            Console.WriteLine($"Please wait for 5 second application is opening...");
            System.Threading.Thread.Sleep(5000);

            if (File.Exists(Path.Combine(Application.StartupPath, "GarveNex.exe")))
            {
                Process.Start(Path.Combine(Application.StartupPath, "GarveNex.exe"));
            }
            else
            {
                _logger.Info($"Updater|{userName}|^");
                _logger.Info($"Updater|{userName}|Application not found please contact ElmeRen support...^");
            }

            // The extracted version file is removed after the restart attempt, whether or not the
            // update went through.
            var getPath = Path.Combine(Application.StartupPath, "ApplicationVersionNumber.txt");

            if (File.Exists(getPath))
            {
                File.Delete(getPath);
            }
        }
    }
}
