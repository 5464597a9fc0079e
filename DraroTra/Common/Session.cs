/*
 * Holds process-wide static settings that other code reads and writes directly, including the
 * token, connection details, sync options, feature flags and user identity. ErrorLogger reads
 * UserName and ConnectionString from here. Nothing is synchronized, so these values act as plain
 * shared global state.
 */
using System;
using NLog;

namespace DraroTra.Common
{
    public static class Session
    {
        private static Logger _logger = LogManager.GetLogger("AppLog");
        public const string ApplicationName = "invoicemanager";
        public static string Token { get; set; }
        public const string baseUrl = "https://apibroker.example/v1/";
        public static bool IsTokenError { get; set; }
        public static string TallyIp { get; set; }
        public static string TallyPort { get; set; }
        public static string ConnectionString { get; set; }
        /// <summary>
        /// Get-only with an initializer, so the database type is fixed at SQLite and cannot be
        /// reassigned at run time.
        /// </summary>
        public static OrchidDALBase.ConnectionType TallyServerDatabaseType { get; } = OrchidDALBase.ConnectionType.SQLite;
        public static int SyncFrequency { get; set; }
        public static bool IsCompanyOpen { get; set; }
        public static bool ProductMaster { get; set; }
        public static bool CustomerMaster { get; set; }
        public static bool CustomerInvoice { get; set; }
        public static bool CustomerOrder { get; set; }
        public static bool CustomerOutstanding { get; set; }
        public static bool CustomerPayment { get; set; }
        public static bool Stock { get; set; }
        /// <summary>
        /// Defaults to the trimmed baseUrl constant; a value set here replaces it.
        /// </summary>
        public static string BaseUrl { get; set; } = baseUrl.Trim();
        /// <summary>
        /// Key and IV are compile-time constants, so their values are copied into any code that
        /// uses them, whereas SALT is a writable static field.
        /// </summary>
        public const string Key = "<ENCRYPTION_KEY>";
        public const string IV = "<ENCRYPTION_IV>";
        public static string SALT = "<SALT>";
        public static string ProductFilter { get; set; }
        public static bool TallyIsEducational { get; set; } = false;
        public static bool IsTallyOpen { get; set; }
        public static string LogsUrl { get; set; } = "https://log-api.newrelic.com/log/v1?Api-Key=<NEW_RELIC_LICENSE_KEY>";
        /// <summary>
        /// Every ErrorLogger line starts with this value, and a null here is concatenated as empty
        /// text.
        /// </summary>
        public static string UserName { get; set; }
        public const string TRACKER_SALT = "<TRACKER_SALT>";
        public static string VersionNo { get; set; }
    }

}
