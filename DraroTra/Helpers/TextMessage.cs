/*
 * Defines a log-entry record and a static class of fixed string values. The values are a version
 * number, two update feed locations, record-type labels, named keys, log names, status messages,
 * error suffixes and dashboard titles. Neither type has methods. The record keeps only what is
 * assigned to it, and the static class keeps no state besides its fixed values, so nothing depends
 * on the order of calls.
 */
using System;
using System.Linq;

namespace DraroTra.Helpers
{
    /// <summary>
    /// Mutable log-entry shape with public auto-properties and no validation; a string property
    /// left unset stays null, and TimeStamp defaults to DateTime.MinValue.
    /// </summary>
    public class NewRelicDataPostingHelper
    {
        /// <summary>
        /// Stored exactly as assigned with no conversion of its Kind, so whoever sets it decides
        /// whether it holds local or UTC time.
        /// </summary>
        public DateTime TimeStamp { get; set; }
        public string CompanyId { get; set; }
        public string CompanynName { get; set; }
        public string TypeOfLog { get; set; } // Ex: API, APP
        public string SourceOfLog { get; set; } // Ex: Orchid, Elmeren, Tally
        public string Functionality { get; set; } // Ex: Login, Stock_Post, Stock_Get
        public string UserName { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Static holder of fixed values only; it has no methods and no mutable state, so reading any
    /// member has no side effects.
    /// </summary>
    public static class TextMessageHelper
    {
        //Application Versioning
        public const string ApplicationVersionNumber = "1.0.216";
        /// <summary>
        /// Like ApplicationVersionNumber, these are const, so their values are copied into any
        /// assembly that reads them when that assembly is compiled. After a change, such assemblies
        /// keep the old value until rebuilt. The static readonly members below are instead read at
        /// run time.
        /// </summary>
        public const string ElmerenXMLUrl = "https://connector-updates.example/ElmerenTallyConnector.xml";
        public const string OpsServerXML = "http://ops-server.example/TestingApplications/ElmerenAutoUpdateProcess/ElmerenTallyConnector.xml";

        //Db Record Types
        public static readonly string Outstandings = "CUSTOMER_OUTSTANDINGS";
        /// <summary>
        /// Record-type labels are upper case with underscores; together with Outstandings above
        /// there are five.
        /// </summary>
        public static readonly string Skus = "SKUS";
        public static readonly string Stocks = "STOCKS";
        public static readonly string SalesInvoices = "SALES_INVOICES";
        public static readonly string SalesOrders = "SALES_ORDERS";

        //SM Variables
        public static readonly string Process_Customer_Time = "PROCESS_CUSTOMER_TIME";
        /// <summary>
        /// Keys come in Time and Status pairs for customer, item and API processing, and each pair
        /// differs only in that suffix.
        /// </summary>
        public static readonly string Process_Customer_Status = "PROCESS_CUSTOMER_STATUS";
        public static readonly string Process_Item_Time = "PROCESS_ITEM_TIME";
        public static readonly string Process_Item_Status = "PROCESS_ITEM_STATUS";
        public static readonly string Process_Api_Time = "PROCESS_API_TIME";
        public static readonly string Process_Api_Status = "PROCESS_API_STATUS";
        /// <summary>
        /// These three keys break the pattern above: the first two are mixed case without
        /// underscores, and ItemMasterNameString holds a value that does not echo its member name.
        /// </summary>
        public static readonly string LogsLastDateTimeForLogs = "LogsLastDateTimeForLogs";
        public static readonly string DayStatusLastPostedDateTime = "DayStatusLastPostedDateTime";
        public static readonly string ItemMasterNameString = "PRODUCT_FILTER";

        //SM Variables
        public static readonly string ApiLog = "ApiLog";
        /// <summary>
        /// Log names are mixed case, and each value matches its member name exactly.
        /// </summary>
        public static readonly string AppLog = "AppLog";
        public static readonly string AlertLog = "AlertLog";
        public static readonly string StockLog = "StockLog";
        public static readonly string OutStandingLog = "OutStandingLog";
        public static readonly string SkuLog = "SkuLog";
        public static readonly string SalesInvoiceLog = "SalesInvoiceLog";
        public static readonly string SalesOrderLog = "SalesOrderLog";
        public static readonly string UpdateLog = "UpdateLog";

        //Process Status Messages
        public static readonly string Idle = "Idle";
        /// <summary>
        /// For each transfer direction the messages form a triple of in progress, not completed and
        /// completed successfully, with separate no-data messages for runs that find nothing to
        /// move.
        /// </summary>
        public static readonly string TallyDataSyncProgress = "Data syncing from Tally in progress";
        public static readonly string TallyDataSyncWithError = "Data syncing from Tally is not completed";
        public static readonly string TallyDataSyncWithoutError = "Data syncing from Tally is completed successfully";
        public static readonly string TallySyncWithoutDataFromTally = "No incremental data found in Tally";
        public static readonly string ApiPostWithoutDataFormDb = "No incremental data found for posting to ElmeRen";
        public static readonly string ApiSyncWithoutDataFromElmeren = "No data found for syncing from ElmeRen";
        public static readonly string ApiDataPostToTallyWithoutData = "No data found for posting to Tally from ElmeRen";
        public static readonly string TallyDataPostProgress = "Data posting to ElmeRen in progress";
        public static readonly string TallyDataPostWithError = "Data posting to ElmeRen is not completed";
        public static readonly string TallyDataPostWithoutError = "Data posting to ElmeRen is completed successfully";
        public static readonly string ApiSyncToDbProgress = "Data syncing from ElmeRen in progress";
        public static readonly string ApiSyncToDbWithError = "Data syncing from ElmeRen is not completed";
        public static readonly string ApiSyncToDbSyncWithoutError = "Data syncing from ElmeRen is completed successfully";
        public static readonly string ApiToTallyPostProgress = "Data posting to Tally in progress";
        public static readonly string ApiToTallyPostWithError = "Data posting to Tally is not completed";
        public static readonly string ApiToTallyPostWithoutError = "Data posting to Tally is completed successfully";

        //Status Texts
        public static readonly string SingularErrorText = " Error";
        /// <summary>
        /// Both texts begin with a space so they can follow a count directly: 1 followed by
        /// SingularErrorText gives "1 Error", and 3 followed by PluralErrorText gives "3 Errors".
        /// </summary>
        public static readonly string PluralErrorText = " Errors";

        //Tia DashBoard Status Titles
        public static readonly string TallyOpen = "Tally Open";
        /// <summary>
        /// Most titles pair a Sync From step with a Post To step for the same kind of data; the
        /// title held by EducationMode does not echo its member name.
        /// </summary>
        public static readonly string CompanyOpen = "Company Open In Tally";
        public static readonly string EducationMode = "Tally License";
        public static readonly string CustomerSync = "Customer Master Sync From Tally";
        public static readonly string CustomerPost = "Customer Master Post To ElmeRen";
        public static readonly string ItemSync = "Product Master Sync From Tally";
        public static readonly string ItemPost = "Product Master Post To ElmeRen";
        public static readonly string SalesInvoiceSync = "Customer Invoice Sync From Tally";
        public static readonly string SalesInvoicePost = "Customer Invoice Post To ElmeRen";
        public static readonly string OutStandingSync = "Customer Outstanding Sync From Tally";
        public static readonly string OutStandingPost = "Customer Outstanding Post To ElmeRen";
        public static readonly string StockSync = "Stock Sync From Tally";
        public static readonly string StockPost = "Stock Post To ElmeRen";
        public static readonly string CustomerOrderSync = "Customer Order Sync From ElmeRen";
        public static readonly string CustomerOrderPost = "Customer Order Post To Tally";
        public static readonly string CustomerPaymentSync = "Customer Payment Sync From ElmeRen";
        public static readonly string CustomerPaymentPost = "Customer Payment Post To Tally";
        public static readonly string UserTokenStatus = "User Token Status";
        public static readonly string NoOfCompanies = "Number Of Companies";
        public static readonly string BackgroundSyncFrequency = "Daily Sync And Post Frequency";
        public static readonly string ConnectorStatus = "Tally Connector";
        /// <summary>
        /// Unlike the titles above, these two values are upper-case words equal to their own member
        /// names.
        /// </summary>
        public static readonly string UPDATE = "UPDATE";
        public static readonly string ROLLBACK = "ROLLBACK";

    }
}
