/*
 * Carries two flags that report whether the update zip was downloaded and whether it was
 * validated.
 */
namespace Updater
{
    internal class FileDownloadAndValidation
    {
        public bool IsFileDownloaded { get; set; }

        public bool IsFileValidated { get; set; }
    }
}
