/*
 * Turns a date text into either a date string or a DateTime, returned as object, so callers must
 * check which one they got. Whole numbers are read as OLE Automation day counts. Other texts go
 * first through a fixed list of exact invariant-culture formats, then through current-culture
 * DateTimeOffset parsing when none fits or an offset is asked for. Empty, unreadable or failing
 * input never throws; it gives the text of DateTime.MinValue.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DraroTra.Helpers
{
    public static class DateTimeConvertHelper
    {
        private static Logger _logger = LogManager.GetLogger("AppLog");

        /// <summary>
        /// isReturnFormatDateTime asks for a DateTime instead of a string only on the paths that
        /// honour it. isDateOffset sends texts the culture parser reads to the yyyy-MM-dd HH:mm:ss
        /// string branch.
        /// </summary>
        public static object ConvertToDateTime(string textDateTime, bool isReturnFormatDateTime = false, bool isDateOffset = false)
        {
            try
            {
                // TryParseExact keeps the first format that matches. For a text whose first two
                // numbers are both 12 or less, such as 03 and 04, dd/MM/yyyy wins over MM/dd/yyyy,
                // so 03 becomes the day.
                string[] dates = { "dd-MM-yyyy", "dd-MMM-yyyy", "dd/MM/yyyy", "dd/MM/yy", "dd-MM-yy", "dd-MMM-yy", "MM-dd-yyyy", "MM/dd/yyyy", "MM-dd-yy", "MM/dd/yy", "M/d/yyyy", "yyyy/M/d", "yyyy/MM/d", "yyyy/M/dd", "MM/d/yyyy", "yy/MM/dd", "yyyy-MM-dd",
                                    "dd-MM-yyyy hh:mm:ss tt", "dd-MMM-yyyy hh:mm:ss tt", "dd/MM/yyyy hh:mm:ss tt", "dd/MM/yy hh:mm:ss tt", "dd-MM-yy hh:mm:ss tt", "dd-MMM-yy hh:mm:ss tt", "MM-dd-yyyy hh:mm:ss tt", "MM/dd/yyyy hh:mm:ss tt", "MM-dd-yy hh:mm:ss tt", "MM/dd/yy hh:mm:ss tt", "M/d/yyyy hh:mm:ss tt", "yyyy/M/d hh:mm:ss tt", "yyyy/MM/d hh:mm:ss tt", "yyyy/M/dd hh:mm:ss tt", "MM/d/yyyy hh:mm:ss tt", "yy/MM/dd hh:mm:ss tt", "yyyy-MM-dd hh:mm:ss tt",
                                    "dd-MM-yyyy HH:mm:ss tt", "dd-MMM-yyyy HH:mm:ss tt", "dd/MM/yyyy HH:mm:ss tt", "dd/MM/yy HH:mm:ss tt", "dd-MM-yy HH:mm:ss tt", "dd-MMM-yy HH:mm:ss tt", "MM-dd-yyyy HH:mm:ss tt", "MM/dd/yyyy HH:mm:ss tt", "MM-dd-yy HH:mm:ss tt", "MM/dd/yy HH:mm:ss tt", "M/d/yyyy HH:mm:ss tt", "yyyy/M/d HH:mm:ss tt", "yyyy/MM/d HH:mm:ss tt", "yyyy/M/dd HH:mm:ss tt", "MM/d/yyyy HH:mm:ss tt", "yy/MM/dd HH:mm:ss tt", "yyyy-MM-dd HH:mm:ss tt",
                                     "dd-MM-yyyy HH:mm:ss", "dd-MMM-yyyy HH:mm:ss", "dd/MM/yyyy HH:mm:ss", "dd/MM/yy HH:mm:ss", "dd-MM-yy HH:mm:ss", "dd-MMM-yy HH:mm:ss", "MM-dd-yyyy HH:mm:ss", "MM/dd/yyyy HH:mm:ss", "MM-dd-yy HH:mm:ss", "MM/dd/yy HH:mm:ss", "M/d/yyyy HH:mm:ss", "yyyy/M/d HH:mm:ss", "yyyy/MM/d HH:mm:ss", "yyyy/M/dd HH:mm:ss", "MM/d/yyyy HH:mm:ss", "yy/MM/dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss", "dd-MM-yyyy hh:mm:ss", "dd-MMM-yyyy hh:mm:ss", "dd/MM/yyyy hh:mm:ss", "dd/MM/yy hh:mm:ss", "dd-MM-yy hh:mm:ss", "dd-MMM-yy hh:mm:ss", "MM-dd-yyyy hh:mm:ss", "MM/dd/yyyy hh:mm:ss", "MM-dd-yy hh:mm:ss", "MM/dd/yy hh:mm:ss", "M/d/yyyy hh:mm:ss", "yyyy/M/d hh:mm:ss", "yyyy/MM/d hh:mm:ss", "yyyy/M/dd hh:mm:ss", "MM/d/yyyy hh:mm:ss", "yy/MM/dd hh:mm:ss", "yyyy-MM-dd hh:mm:ss",
                                    "dd-MM-yyyy HH:mm", "dd-MMM-yyyy HH:mm", "dd/MM/yyyy HH:mm", "dd/MM/yy HH:mm", "dd-MM-yy HH:mm", "dd-MMM-yy HH:mm", "MM-dd-yyyy HH:mm", "MM/dd/yyyy HH:mm", "MM-dd-yy HH:mm", "MM/dd/yy HH:mm", "M/d/yyyy HH:mm", "yyyy/M/d HH:mm", "yyyy/MM/d HH:mm", "yyyy/M/dd HH:mm", "yy/MM/dd HH:mm", "yyyy-MM-dd HH:mm",
                                    "MM/d/yyyy HH:mm", "yyyy-MM-dd hh:mm:ss.ffff", "yyyy-MM-dd hh:mm:ss.fff", "yyyy-MM-dd hh:mm:ss.ff", "yyyy-MM-dd hh:mm:ss.f", "yyyy-MM-dd hh:mm:ss", "yyyy-MM-dd hh:mm", "yyyy-MM-dd hh", "yyyy-MM-dd", "yyyy-MM-dd hh:mm:ss.FFFF", "yyyy-MM-dd hh:mm:ss.FFF", "yyyy-MM-dd hh:mm:ss.FF", "yyyy-MM-dd hh:mm:ss.F", "yyyy-MM-dd hh:mm:ss", "yyyy-MM-dd hh:mm:ss.ss", "yyyy-MM-dd hh:mm:ss.s" };
                DateTime parseDate = DateTime.Now;

                if (string.IsNullOrEmpty(textDateTime))
                {
                    // DateTime.ToString() with no format follows the current culture, so the shape
                    // of this fallback text depends on machine settings.
                    return DateTime.MinValue.ToString().Trim();
                }
                else
                {
                    // A whole number goes straight to the final return, skipping the offset branch
                    // even when isDateOffset is set.
                    if (int.TryParse(textDateTime, out int value))
                    {
                        try
                        {
                            parseDate = DateTime.FromOADate(value);
                        }
                        catch (Exception ex)
                        {
                            // An out-of-range day count, e.g. "20240101", is logged and gives the
                            // MinValue text like any other text that cannot be read.
                            _logger.Fatal(ex);
                            _logger.Fatal("");
                            return DateTime.MinValue.ToString().Trim();
                        }
                    }
                    else if (!DateTime.TryParseExact(textDateTime, dates, CultureInfo.InvariantCulture, DateTimeStyles.None, out parseDate) && !isDateOffset)
                    {
                        // Contains matches utc anywhere and in any case, but the next step always
                        // cuts the last three characters. A text that is just utc becomes empty
                        // and yields MinValue.
                        if (textDateTime.ToLower().Contains("utc"))
                        {

                            if (DateTimeOffset.TryParse(textDateTime.Remove(textDateTime.Count() - 3), out DateTimeOffset d))
                            {
                                return (d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)).Trim();
                            }

                            return DateTime.MinValue.ToString().Trim();
                        }

                        // Culture parsing takes a text with no offset as local time. The second
                        // TryParse succeeds exactly when the first does, so it only splits the
                        // result by flag, with UtcDateTime shifting to UTC.
                        if (DateTimeOffset.TryParse(textDateTime, out DateTimeOffset date4) && (!isReturnFormatDateTime))
                        {
                            return date4.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                        }
                        else if (DateTimeOffset.TryParse(textDateTime, out DateTimeOffset date5))
                        {
                            return date5.UtcDateTime;
                        }

                        return DateTime.MinValue.ToString().Trim();
                    }
                    else if (DateTimeOffset.TryParse(textDateTime, out DateTimeOffset date1) && isDateOffset)
                    {
                        if (DateTimeOffset.TryParse(textDateTime, out DateTimeOffset date6))
                        {
                            // A text the exact formats read keeps that reading (day first); the
                            // culture parse is taken only when they left parseDate at MinValue.
                            return ((parseDate != DateTime.MinValue ? parseDate : date6.DateTime).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)).Trim();
                        }
                    }

                    // Reached by whole numbers, by exact matches without isDateOffset, and by
                    // offset requests the culture parser rejects, where parseDate stays MinValue
                    // if no exact format fit. This string is neither formatted nor trimmed.
                    if (!isReturnFormatDateTime)
                    {
                        return parseDate.ToString();
                    }
                    else
                    {
                        return parseDate;
                    }

                }
            }
            catch (Exception ex)
            {
                _logger.Fatal(ex);
                _logger.Fatal("");
                return DateTime.MinValue.ToString().Trim();
            }
        }
    }
}
