using Microsoft.Win32;
using System;

namespace GarveNex.Config
{
    /// <summary>
    /// The operating system's product name and edition, sent with a sign-in as the device model.
    /// </summary>
    public static class OSInfo
    {
        private const string CurrentVersionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        public static string Name => ReadCurrentVersion("ProductName") ?? Environment.OSVersion.VersionString;

        public static string Edition => ReadCurrentVersion("EditionID") ?? Environment.OSVersion.Platform.ToString();

        private static string ReadCurrentVersion(string valueName)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(CurrentVersionKey))
            {
                return key?.GetValue(valueName)?.ToString();
            }
        }
    }
}
