/*
 * Reads date fields from API responses into DateTime values and gives the bounds of a day.
 * ParseDateTime never throws. Empty, unreadable or out-of-range texts are reported through
 * ErrorLogger and come back as the fixed default.
 */
using DraroTra.Common;
using DraroTra.Helpers;
using NLog;
using System;
using System.Globalization;
using SessionC = DraroTra.Common.Session;

namespace DraroTra.Helpers
{
    internal static class HelperFunctions
    {
        private static Logger _logger = LogManager.GetLogger("AppLog");
        internal static DateTime ParseDateTime(string textDateTime, string fieldName, string apiName)
        {
            try
            {

                string[] dates = { "dd-MM-yyyy", "dd-MMM-yyyy", "dd/MM/yyyy", "dd/MM/yy", "dd-MM-yy", "dd-MMM-yy", "MM-dd-yyyy", "MM/dd/yyyy", "MM-dd-yy", "MM/dd/yy" };

                if (string.IsNullOrEmpty(textDateTime))
                {
                    ErrorLogger.LogError(_logger, apiName, "Date format is empty for fieldname - " + fieldName + " in API " + apiName + " Response. Taking 2000,1,1 as default date.^");
                    return new DateTime(2000, 1, 1);
                }
                DateTime parseDate;
                // An out-of-range day count throws. The rethrow lands in the outer catch, which
                // logs it with the session user name and returns the default.
                if (int.TryParse(textDateTime, out int value))
                {
                    try
                    {
                        parseDate = DateTime.FromOADate(value);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                else if (!DateTime.TryParse(textDateTime, out parseDate) && !DateTime.TryParseExact(textDateTime, dates, new CultureInfo("en-US"), DateTimeStyles.None, out parseDate))
                {
                    ErrorLogger.LogError(_logger, apiName, "Invalid date format - " + textDateTime + "  for fieldname - " + fieldName + " in API " + apiName + " Response. Taking 2000,1,1 as default date.^");
                    return new DateTime(2000, 1, 1);
                }
                return parseDate;
            }
            catch (Exception ex)
            {
                _logger.Fatal("ImportWorker|" + SessionC.UserName + "|" + ex + "^");
                ErrorLogger.LogError(_logger, apiName, "Invalid date format - " + textDateTime + "  for fieldname - " + fieldName + " in API " + apiName + " Response. Taking 2000,1,1 as default date.^");
                return new DateTime(2000, 1, 1);
            }
        }

        internal static DateTime GetStartDate(DateTime date)
        {
            return date.Date;
        }

        internal static DateTime GetEndDate(DateTime date)
        {
            // Midnight plus one day minus one tick is 23:59:59.9999999 of the same day, making
            // GetStartDate to GetEndDate inclusive. AddDays throws on DateTime's last day.
            return date.Date.AddDays(1).AddTicks(-1);
        }
    } 
}
