/*
 * Static helpers that read typed values out of XML nodes. Nearly every reader goes through
 * ReadString, which turns a missing node into an empty string, so the typed readers can trim and
 * parse without null checks and fall back to defaults such as 0, false or a fixed date. ReadAmount
 * and ReadRate hand any text containing '=' to ProcessFCAmount, which splits a foreign-currency
 * expression into foreign amount, currency text, rate and base amount. The class holds no state,
 * and its methods can be called in any order.
 */
using System;
using System.Xml;
using System.Text.RegularExpressions;

namespace DraroTra.Tally
{
    public static class TallyUtil
    {
        /// <summary>
        /// Evaluates key as an XPath relative to node and returns the text of the first match. A
        /// missing node gives an empty string, never null, and the typed readers below rely on this
        /// before trimming.
        /// </summary>
        public static string ReadString(XmlNode node, string key)
        {
            var child = node.SelectSingleNode(key);
            if (child == null)
                return string.Empty;

            return child.InnerText;
        }

        public static string ReadUDF(XmlNode node, string key)
        {
            // Matches a direct child by comparing local-name() with the literal text 'UDF:' plus
            // key, so no XmlNamespaceManager is needed. Deeper descendants are not searched.
            var child = node.SelectSingleNode($"./*[local-name()='UDF:{key}']");
            if (child == null)
                return string.Empty;

            return child.InnerText;
        }

        /// <summary>
        /// Joins path and key into one XPath and returns the text of the match at the zero-based
        /// index. An index past the end, or a match with empty text, yields an empty string.
        /// </summary>
        public static string ReadInnerNode(XmlNode node, string key, string path, int index)
        {
            var child = node.SelectNodes(path + key);
            if (child == null)
                return string.Empty;

            string value = null;
            if (child[index] != null)
                value = child[index]?.InnerText;

            if (string.IsNullOrEmpty(value))
                return string.Empty;

            return value;
        }

        /// <summary>
        /// Not reading attribute value from any child nodes under parent node
        /// </summary>
        public static string ReadAttribute(XmlNode node, string key)
        {
            if (node == null) return string.Empty;

            // A missing attribute gives null through ?., and both null and an empty value become
            // the empty-string result.
            var value = node.Attributes[key]?.Value;
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            return value;
        }

        public static bool ReadBool(XmlNode node, string key)
        {
            var value = ReadString(node, key)?.Trim();
            // The comparison is exact and case-sensitive. Only 'Yes' after trimming is true;
            // 'yes', 'No' or a missing node all give false.
            if (value == "Yes")
                return true;

            return false;
        }

        public static bool ReadTrueFalse(XmlNode node, string key)
        {
            var value = ReadString(node, key)?.Trim();
            // This uses the same rule as ReadBool but with the lowercase literal 'true', so 'True'
            // returns false.
            if (value == "true")
                return true;

            return false;
        }

        public static decimal ReadDecimal(XmlNode node, string key)
        {
            var value = ReadString(node, key)?.Trim();
            var result = decimal.TryParse(value, out decimal r);

            // When the plain parse fails, every character except digits, '-', '.' and ',' is
            // dropped and the parse is tried again. For '12.50 Dr' that leaves '12.50'. If the
            // retry also fails, r keeps the 0 that TryParse assigns on failure.
            if (!result)
            {
                var x = string.Empty;
                var chars = value.ToCharArray();
                foreach (var ch in chars)
                    if (Regex.IsMatch(ch.ToString(), "[0-9]") || Regex.IsMatch(ch.ToString(), "[-.,]"))
                        x = x + ch;

                result = decimal.TryParse(x, out r);
            }

            return r;
        }

        public static int ReadInt(XmlNode node, string key)
        {
            var value = ReadString(node, key)?.Trim();
            var result = 0;
            try
            {
                result = int.Parse(value);
            }
            catch
            {
                // Any parse failure, including empty text or overflow, is caught here and the
                // method returns 0.
                result = 0;
            }

            return result;
        }

        public static TallyQuantity ReadQty(XmlNode node, string key)
        {
            var value = ReadString(node, key)?.Trim();

            // These defaults remain until a branch below fills them. Unrecognised text therefore
            // still yields zeroes and empty units, with QuantityString set to the trimmed source
            // text.
            var quantity = new TallyQuantity
            {
                Quantity = 0,
                UOM = "",
                AlternateQuantity = 0,
                AlternateUOM = "",
                QuantityString = value
            };

            // Text with '=' is read as 'qty unit = altQty altUnit'. For '10 Nos = 2 Box' this
            // gives Quantity 10, UOM 'Nos', AlternateQuantity 2 and AlternateUOM 'Box'. Each side
            // must be a number, then one space, then the unit. Otherwise the Split indexing or
            // decimal.Parse throws to the caller, because nothing here catches it.
            if (value.Contains("="))
            {
                value = value.Trim();
                string xFirst = value.Split('=')[0];
                string yLast = value.Split('=')[1];

                xFirst = xFirst.Trim();
                yLast = yLast.Trim();

                string xFirstValue = xFirst.Split(' ')[0];
                string xFirstText = xFirst.Split(' ')[1];

                quantity.UOM = xFirstText;
                quantity.Quantity = decimal.Parse(xFirstValue);

                xFirstValue = yLast.Split(' ')[0];
                xFirstText = yLast.Split(' ')[1];

                quantity.AlternateUOM = xFirstText;
                quantity.AlternateQuantity = decimal.Parse(xFirstValue);
            }
            else
            {
                value = value.Trim();
                // Only text with exactly two space-separated tokens, such as '5 Kg', sets the
                // primary quantity. A bare number or a multi-word unit leaves the zero defaults.
                if (value.Split(' ')?.Length == 2)
                {
                    string _value = value.Split(' ')[0];
                    string _text = value.Split(' ')[1];
                    quantity.UOM = _text;

                    quantity.Quantity = decimal.Parse(_value);
                }
            }

            return quantity;
        }

        /// <summary>
        /// This handles Currency Voucher, Payment XML
        /// </summary>
        public static TallyAmount ReadAmount(XmlNode node, string key)
        {
            var value = ReadString(node, key)?.Trim();
            try
            {
                // Foreign-currency text contains '=' and is passed to ProcessFCAmount. Any other
                // text is parsed as a plain base-currency number.
                if (value.Contains("="))
                    return ProcessFCAmount(value);

                var amount = new TallyAmount();

                var result = decimal.TryParse(value, out decimal r);

                // This uses the same digit-and-separator salvage as ReadDecimal. A value that
                // still cannot be parsed gives BaseCurrencyAmount 0.
                if (!result)
                {
                    var x = string.Empty;
                    var chars = value.ToCharArray();
                    foreach (var ch in chars)
                        if (Regex.IsMatch(ch.ToString(), "[0-9]") || Regex.IsMatch(ch.ToString(), "[-.,]"))
                            x = x + ch;

                    result = decimal.TryParse(x, out r);
                }

                amount.BaseCurrencyAmount = r;
                return amount;
            }
            catch
            {
                // Any exception, including one thrown inside ProcessFCAmount, gives a zero base
                // amount with no currency and no rate.
                return new TallyAmount { BaseCurrencyAmount = 0 };
            }
        }

        /// <summary>
        /// Parses text of the form 'foreign @ rate = base'. For '-100 USD @ 75/USD = -7500': f is
        /// '-100 USD ', r is ' 75/USD ' and yLast is ' -7500'. The result is ForeignCurrencyAmount
        /// -100, ForeignCurrency 'USD', Rate 75 and BaseCurrencyAmount -7500. Only the first two
        /// '='-separated pieces are used.
        /// </summary>
        private static TallyAmount ProcessFCAmount(string value)
        {
            bool negativeValue = false;

            string xFirst = value.Split('=')[0];
            string yLast = value.Split('=')[1];

            string f, r = string.Empty;

            if (xFirst.Contains("@"))
            {
                f = xFirst.Split('@')[0];
                r = xFirst.Split('@')[1];
            }
            else
            {
                f = xFirst;
                // Without '@', the rate text becomes '0/0'. That parses to '0' below, which makes
                // the rate come from the two amounts instead.
                r = "0/0";
            }

            // The sign is read only from the first character of f, because the loop below drops
            // every '-'.
            if (f.Substring(0, 1) == "-")
            {
                negativeValue = true;
            }
            else
            {
                negativeValue = false;
            }

            var foreignCurrency = string.Empty;
            var convertedValue = string.Empty;

            // Splits f into a number and currency text. Digits, and a '.' once a digit has been
            // seen, go to convertedValue. Any other character that is not a space or '-' goes to
            // foreignCurrency. So 'Rs.100' gives currency 'Rs.' and value '100'.
            for (int i = 0; i < f.Length; i++)
            {
                if (f.Substring(i, 1) != " " && f.Substring(i, 1) != "-")
                {
                    if ((convertedValue != string.Empty && f.Substring(i, 1) == ".") || Regex.IsMatch(f.Substring(i, 1), "[0-9]"))
                        convertedValue += f.Substring(i, 1);
                    else
                        foreignCurrency += f.Substring(i, 1);
                }
            }

            var toBaseCurrencyRate = string.Empty;

            var prs = r.Split('/');

            // For rate text 'x/y', each side keeps its digits plus any '.' that is followed by a
            // digit. The right side is used if it parses, otherwise the left, so ' 75/USD ' gives
            // 75 from the left side. Any other number of pieces sets the rate to '0'.
            if (prs.Length == 2)
            {
                string[] xy = new string[2] { string.Empty, string.Empty };
                for (int i = 0; i < prs[0].Length; i++)
                {
                    if (prs[0].Substring(i, 1) == "." && prs[0].Length > i + 1 && Regex.IsMatch(prs[0].Substring(i + 1, 1), "[0-9]") || Regex.IsMatch(prs[0].Substring(i, 1), "[0-9]"))
                        xy[0] += prs[0].Substring(i, 1);
                }

                for (int i = 0; i < prs[1].Length; i++)
                {
                    if (prs[1].Substring(i, 1) == "." && prs[1].Length > i + 1 && Regex.IsMatch(prs[1].Substring(i + 1, 1), "[0-9]") || Regex.IsMatch(prs[1].Substring(i, 1), "[0-9]"))
                        xy[1] += prs[1].Substring(i, 1);
                }

                decimal ds;
                if (decimal.TryParse(xy[1], out ds))
                    toBaseCurrencyRate = xy[1];
                else if (decimal.TryParse(xy[0], out ds))
                    toBaseCurrencyRate = xy[0];
            }
            else
                toBaseCurrencyRate = "0";

            string baseCurrencyValue = string.Empty;
            bool baseCurrencyValueNegative = false;

            // As with f, the base amount's sign comes from its first non-space character. The loop
            // below keeps only digits and any '.' that is followed by a digit.
            if (yLast.Trim().Substring(0, 1) == "-")
            {
                baseCurrencyValueNegative = true;
            }
            else
            {
                baseCurrencyValueNegative = false;
            }

            for (int i = 0; i < yLast.Length; i++)
            {
                if (yLast.Substring(i, 1) == "." && yLast.Length > i + 1 && Regex.IsMatch(yLast.Substring(i + 1, 1), "[0-9]") || Regex.IsMatch(yLast.Substring(i, 1), "[0-9]"))
                    baseCurrencyValue += yLast.Substring(i, 1);
            }

            // decimal.Parse throws if either digit string is empty, for example when no digits
            // come before the '@'. ReadAmount catches this exception; ReadRate does not.
            var tallyAmount = new TallyAmount
            {
                ForeignCurrency = foreignCurrency,
                BaseCurrencyAmount = baseCurrencyValueNegative ? decimal.Parse(baseCurrencyValue) * decimal.MinusOne : decimal.Parse(baseCurrencyValue),
                ForeignCurrencyAmount = negativeValue ? decimal.Parse(convertedValue) * decimal.MinusOne : decimal.Parse(convertedValue),
            };

            // An explicit non-zero rate is used first. Otherwise, when both amounts are non-zero,
            // Rate is base divided by foreign, so 7500 over 100 gives 75, and the signs cancel
            // when both are negative. If neither case applies, Rate stays 0.
            if (!string.IsNullOrEmpty(toBaseCurrencyRate) && toBaseCurrencyRate != "0")
                tallyAmount.Rate = decimal.Parse(toBaseCurrencyRate);
            else if (tallyAmount.ForeignCurrencyAmount != 0 && tallyAmount.BaseCurrencyAmount != 0)
                tallyAmount.Rate = tallyAmount.BaseCurrencyAmount / tallyAmount.ForeignCurrencyAmount;

            return tallyAmount;
        }

        public static DateTime ReadDate(XmlNode node, string key, string format)
        {
            var value = ReadString(node, key)?.Trim();
            // The result starts as a fixed date. It is returned when format is none of the three
            // handled strings, or when parsing throws.
            var result = new DateTime(2020, 01, 01);

            try
            {
                // Formats are compared as exact literals. 'YYYYMMDD' reads year, month and day
                // from character offsets 0, 4 and 6. 'yyyy-MM-dd' uses offsets 0, 5 and 8 to skip
                // the dashes. 'dd-MMM-yyyy' is not checked against its pattern; the text goes to
                // Convert.ToDateTime, which parses with the current culture.
                if (format == "YYYYMMDD")
                    result = new DateTime(int.Parse(value.Substring(0, 4)), int.Parse(value.Substring(4, 2)), int.Parse(value.Substring(6, 2)));
                else if (format == "dd-MMM-yyyy")
                    result = Convert.ToDateTime(value);
                else if (format == "yyyy-MM-dd")
                    result = new DateTime(int.Parse(value.Substring(0, 4)), int.Parse(value.Substring(5, 2)), int.Parse(value.Substring(8, 2)));
            }
            catch
            {

            }

            return result;
        }

        public static DateTime GetDueDate(DateTime date, string dayString)
        {
            DateTime dueDate = new DateTime(2000, 1, 1);
            // Empty or null terms return the fixed constant date, not the input date.
            if (string.IsNullOrEmpty(dayString))
                return dueDate;

            dueDate = date;
            // The checks run in the order Day, Week, Month, Year, and each uses the first
            // space-separated token as the count. So '30 Days' adds 30 days and '2 Weeks' adds 14.
            // A non-numeric token makes Convert.ToInt32 throw out of this method, because these
            // branches are outside the try.
            if (dayString.Contains("Day"))
            {
                int days = Convert.ToInt32(dayString.Split(' ')[0]);
                return dueDate.AddDays(days);
            }
            if (dayString.Contains("Week"))
            {
                int weeks = Convert.ToInt32(dayString.Split(' ')[0]);
                return dueDate.AddDays(weeks * 7);
            }
            if (dayString.Contains("Month"))
            {
                int months = Convert.ToInt32(dayString.Split(' ')[0]);
                return dueDate.AddMonths(months);
            }
            if (dayString.Contains("Year"))
            {
                int years = Convert.ToInt32(dayString.Split(' ')[0]);
                return dueDate.AddYears(years);
            }

            // Text that names none of these units is tried as an absolute date. If that parse
            // fails, the input date is returned unchanged.
            try
            {
                return Convert.ToDateTime(dayString);
            }
            catch
            {
                return date;
            }
        }

        public static TallyRate ReadRate(XmlNode node, string key)
        {
            var value = ReadString(node, key)?.Trim();

            var t = new TallyRate
            {
                Rate = new TallyAmount(),
                UOM = ""
            };

            // Only text with exactly one '/' is read, as 'amount/unit'; for example '75/Nos' gives
            // BaseCurrencyAmount 75 and UOM 'Nos'. Any other text returns an empty TallyAmount and
            // an empty UOM.
            if (value.Split('/').Length == 2)
            {
                string xFirst = value.Split('/')[0];
                string yLast = value.Split('/')[1];

                TallyAmount amount;
                // An amount part containing '=' goes through ProcessFCAmount, and its exceptions
                // are not caught here. A plain amount part uses the same digit salvage as
                // ReadDecimal.
                if (xFirst.Contains("="))
                    amount = ProcessFCAmount(xFirst);
                else
                {
                    amount = new TallyAmount();

                    var result = decimal.TryParse(xFirst, out decimal r);
                    if (!result)
                    {
                        var x = string.Empty;
                        var chars = xFirst.ToCharArray();
                        foreach (var ch in chars)
                            if (Regex.IsMatch(ch.ToString(), "[0-9]") || Regex.IsMatch(ch.ToString(), "[-.,]"))
                                x = x + ch;

                        result = decimal.TryParse(x, out r);
                    }

                    amount.BaseCurrencyAmount = r;
                }

                t.Rate = amount;
                // The unit is stored exactly as split, without trimming.
                t.UOM = yLast;
            }

            return t;
        }

        public static string CleanInvalidXmlChars(string text)
        {
            // From xml spec valid chars:
            // #x9 | #xA | #xD | [#x20-#xD7FF] | [#xE000-#xFFFD] | [#x10000-#x10FFFF]     
            // any Unicode character, excluding the surrogate blocks, FFFE, and FFFF.
            // .NET reads \x as two hex digits only: \u, with [#x10000-#x10FFFF] as its UTF-16 surrogates.
            string re = @"[^\x09\x0A\x0D\x20-\uD7FF\uE000-\uFFFD\uD800-\uDFFF]";
            // The first pass deletes characters outside the XML-allowed set but keeps every
            // surrogate code unit, so valid pairs for code points above U+FFFF survive.
            var r = Regex.Replace(text, re, "", RegexOptions.Compiled);

            // The second pass uses a negative lookbehind to remove any low surrogate that has no
            // high surrogate immediately before it.
            re = @"(?<![\uD800-\uDBFF])[\uDC00-\uDFFF]";
            return Regex.Replace(r, re, "", RegexOptions.Compiled);
        }
    }
}
