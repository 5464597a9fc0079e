/*
 * Pins down the rules that turn exported XML text and cloud date strings into values, mostly
 * through TallyUtil's readers, which take a parent node and a child element name. The Node helper
 * builds that parent with one KEY child, or with none when given null, so each rule is checked for
 * text, blank and absent values. Most unreadable input ends in a fixed fallback rather than an
 * exception: zero, an empty unit, or a sentinel date that differs from helper to helper. Only
 * ParseDateTime touches the database, which is why that test runs a first start.
 */
using System;
using System.Xml;
using DraroTra.Helpers;
using DraroTra.Tally;
using DraroTra.Utils;
using Xunit;

namespace ConnectorTests
{
    /// <summary>The value rules 003 applies to Tally's XML and to the cloud's dates.</summary>
    [Collection("Program")]
    public class SyncRuleTests
    {
        /// <summary>An element holding one child KEY with the given text, as Tally exports it.</summary>
        static XmlNode Node(string text)
        {
            var document = new XmlDocument();
            var parent = document.CreateElement("ENTRY");
            // With null text no KEY child is created, which exercises the reader's path for a
            // missing element as distinct from an empty one.
            if (text != null)
                parent.AppendChild(document.CreateElement("KEY")).InnerText = text;
            return parent;
        }

        static TallyAmount Amount(string text) => TallyUtil.ReadAmount(Node(text), "KEY");

        [Fact]
        public void ReadAmountTakesBaseAmountsWithTheirSignAndForeignAmountsApart()
        {
            // A currency symbol, spaces and thousands separators are stripped before parsing, and
            // a leading minus keeps its sign. Empty and missing text both give 0.
            Assert.Equal(-12.5m, Amount("-12.5").BaseCurrencyAmount);
            Assert.Equal(-1250.5m, Amount("-₹ 1,250.50").BaseCurrencyAmount);
            Assert.Equal(0m, Amount("").BaseCurrencyAmount);
            Assert.Equal(0m, Amount(null).BaseCurrencyAmount);

            // The form is foreign amount @ rate/currency = base amount, and each part lands in its
            // own field, so 10 at 83 gives a base of 830.
            var sale = Amount("USD 10 @ 83/USD = 830");
            Assert.Equal("USD", sale.ForeignCurrency);
            Assert.Equal(10m, sale.ForeignCurrencyAmount);
            Assert.Equal(83m, sale.Rate);
            Assert.Equal(830m, sale.BaseCurrencyAmount);

            // Here the signs sit before the symbols, and both the foreign and the base amount are
            // expected negative while the rate stays positive.
            var refund = Amount("-$10.50 @ ₹83.00/$ = -₹871.50");
            Assert.Equal("$", refund.ForeignCurrency);
            Assert.Equal(-10.5m, refund.ForeignCurrencyAmount);
            Assert.Equal(83m, refund.Rate);
            Assert.Equal(-871.5m, refund.BaseCurrencyAmount);

            // Without an @ part the rate is derived from the two amounts: 830 / 10 = 83.
            var unrated = Amount("USD 10 = 830");
            Assert.Equal(10m, unrated.ForeignCurrencyAmount);
            Assert.Equal(830m, unrated.BaseCurrencyAmount);
            Assert.Equal(83m, unrated.Rate);
        }

        [Fact]
        public void CleanInvalidXmlCharsDropsControlCharactersAndKeepsEveryLetter()
        {
            const string clean = "Sharma Stores ₹ शर्मा";
            // Both the static TallyUtil method and the TallyConnector instance method are checked.
            // Each is expected to drop control characters while keeping the rupee sign and the
            // Devanagari text.
            Assert.Equal(clean, TallyUtil.CleanInvalidXmlChars("Sharma\u0001 Stores ₹ शर्मा"));
            Assert.Equal(clean, new TallyConnector("127.0.0.1", "9000").CleanInvalidXmlChars("Sharma\u0010 Stores ₹ शर्मा"));
        }

        [Fact]
        public void ReadQtySplitsTheNumberFromItsUnitAndTheAlternateUnit()
        {
            // Surrounding spaces are trimmed, and QuantityString keeps the number and the unit
            // together without them.
            var plain = TallyUtil.ReadQty(Node(" 12.5 Kgs "), "KEY");
            Assert.Equal(12.5m, plain.Quantity);
            Assert.Equal("Kgs", plain.UOM);
            Assert.Equal(0m, plain.AlternateQuantity);
            Assert.Equal("", plain.AlternateUOM);
            Assert.Equal("12.5 Kgs", plain.QuantityString);

            // An = splits the main quantity from the alternate one, and each keeps its own unit.
            var both = TallyUtil.ReadQty(Node("10 Nos = 2 Box"), "KEY");
            Assert.Equal(10m, both.Quantity);
            Assert.Equal("Nos", both.UOM);
            Assert.Equal(2m, both.AlternateQuantity);
            Assert.Equal("Box", both.AlternateUOM);

            // Blank text gives zero and empty units rather than nulls.
            var blank = TallyUtil.ReadQty(Node(""), "KEY");
            Assert.Equal(0m, blank.Quantity);
            Assert.Equal("", blank.UOM);
        }

        [Fact]
        public void ReadRateSplitsThePriceFromThePerUnit()
        {
            // The part before the / is read as an amount, so a currency symbol or a foreign = form
            // is accepted there too, and the part after it becomes the unit.
            var plain = TallyUtil.ReadRate(Node("250.00/Nos"), "KEY");
            Assert.Equal(250m, plain.Rate.BaseCurrencyAmount);
            Assert.Equal("Nos", plain.UOM);

            Assert.Equal(250m, TallyUtil.ReadRate(Node("₹ 250.00/Nos"), "KEY").Rate.BaseCurrencyAmount);

            // "USD 3 = 249" is read like an amount without a rate: 3 in the foreign currency and
            // 249 in the base currency.
            var foreign = TallyUtil.ReadRate(Node("USD 3 = 249/Box"), "KEY");
            Assert.Equal(3m, foreign.Rate.ForeignCurrencyAmount);
            Assert.Equal(249m, foreign.Rate.BaseCurrencyAmount);
            Assert.Equal("Box", foreign.UOM);

            var blank = TallyUtil.ReadRate(Node(""), "KEY");
            Assert.Equal(0m, blank.Rate.BaseCurrencyAmount);
            Assert.Equal("", blank.UOM);
        }

        [Fact]
        public void ReadDateReadsEachNamedFormatAndFallsBackTo2020()
        {
            var day = new DateTime(2024, 3, 15);
            // The third argument names the expected layout, and the upper-case YYYYMMDD is
            // accepted alongside the .NET-style patterns.
            Assert.Equal(day, TallyUtil.ReadDate(Node("20240315"), "KEY", "YYYYMMDD"));
            Assert.Equal(day, TallyUtil.ReadDate(Node("2024-03-15"), "KEY", "yyyy-MM-dd"));
            Assert.Equal(day, TallyUtil.ReadDate(Node("15-Mar-2024"), "KEY", "dd-MMM-yyyy"));

            // Empty text, a month of 13, and text that does not match the named layout all give
            // the same fixed fallback instead of throwing.
            var fallback = new DateTime(2020, 1, 1);
            Assert.Equal(fallback, TallyUtil.ReadDate(Node(""), "KEY", "YYYYMMDD"));
            Assert.Equal(fallback, TallyUtil.ReadDate(Node("20241345"), "KEY", "YYYYMMDD"));
            Assert.Equal(fallback, TallyUtil.ReadDate(Node("20240315"), "KEY", "ddMMyyyy"));
        }

        [Fact]
        public void GetDueDateAddsTheCreditPeriodOrReadsADate()
        {
            var billed = new DateTime(2024, 1, 31);
            // Day, week, month and year counts are added to the bill date. Adding a month to the
            // 31st lands on the last day of the next month, here the 29th of a leap-year February.
            Assert.Equal(new DateTime(2024, 3, 1), TallyUtil.GetDueDate(billed, "30 Days"));
            Assert.Equal(new DateTime(2024, 2, 14), TallyUtil.GetDueDate(billed, "2 Weeks"));
            Assert.Equal(new DateTime(2024, 2, 29), TallyUtil.GetDueDate(billed, "1 Months"));
            Assert.Equal(new DateTime(2025, 1, 31), TallyUtil.GetDueDate(billed, "1 Year"));
            // Text that parses as a date is returned as it is. Text with neither a count nor a
            // date gives the bill date back, and an empty term gives the fixed fallback.
            Assert.Equal(new DateTime(2024, 4, 15), TallyUtil.GetDueDate(billed, "15-Apr-2024"));
            Assert.Equal(billed, TallyUtil.GetDueDate(billed, "on delivery"));
            Assert.Equal(new DateTime(2000, 1, 1), TallyUtil.GetDueDate(billed, ""));
        }

        [Fact]
        public void FlagsAreTrueOnlyForTheirExactWord()
        {
            // ReadBool accepts only Yes after trimming, and ReadTrueFalse accepts only true. The
            // other function's word and a missing element both read as false.
            Assert.True(TallyUtil.ReadBool(Node(" Yes "), "KEY"));
            Assert.False(TallyUtil.ReadBool(Node("No"), "KEY"));
            Assert.False(TallyUtil.ReadBool(Node("true"), "KEY"));
            Assert.False(TallyUtil.ReadBool(Node(null), "KEY"));

            Assert.True(TallyUtil.ReadTrueFalse(Node(" true "), "KEY"));
            Assert.False(TallyUtil.ReadTrueFalse(Node("false"), "KEY"));
            Assert.False(TallyUtil.ReadTrueFalse(Node("Yes"), "KEY"));
        }

        [Fact]
        public void NumbersKeepTheirSignAndBlankIsZero()
        {
            Assert.Equal(-12.5m, TallyUtil.ReadDecimal(Node("-12.5"), "KEY"));
            // The currency symbol may come before the minus sign. ReadInt gives 0 for a fraction
            // rather than rounding it.
            Assert.Equal(-1250.5m, TallyUtil.ReadDecimal(Node("₹ -1,250.50"), "KEY"));
            Assert.Equal(0m, TallyUtil.ReadDecimal(Node(""), "KEY"));

            Assert.Equal(-3, TallyUtil.ReadInt(Node(" -3 "), "KEY"));
            Assert.Equal(0, TallyUtil.ReadInt(Node("4.5"), "KEY"));
            Assert.Equal(0, TallyUtil.ReadInt(Node(""), "KEY"));
        }

        [Fact]
        public void ConvertToDateTimeReadsDayFirstDayCountsAndOffsets()
        {
            // Local wrapper so each case fits on one line; the second argument chooses a DateTime
            // result over a string.
            object Convert(string text, bool asDateTime = true) => DateTimeConvertHelper.ConvertToDateTime(text, asDateTime);

            // Dates are read day first, so 03/04/2024 is the 3rd of April, and the two-digit year
            // 24 in 03-04-24 reads as 2024.
            Assert.Equal(new DateTime(2024, 4, 3), Convert("03/04/2024"));
            Assert.Equal(new DateTime(2024, 4, 3).ToString(), Convert("03/04/2024", false));
            Assert.Equal(new DateTime(2024, 3, 15, 14, 30, 0), Convert("2024-03-15 14:30:00"));
            Assert.Equal(new DateTime(2023, 3, 15), Convert("45000"));
            Assert.Equal(new DateTime(2024, 4, 3), Convert("03-04-24"));
            Assert.Equal(new DateTime(2024, 4, 3, 14, 30, 0), Convert("03-04-2024 14:30"));
            // The third argument asks for the sortable "yyyy-MM-dd HH:mm:ss" text instead of the
            // culture's default ToString.
            Assert.Equal("2024-04-03 00:00:00", DateTimeConvertHelper.ConvertToDateTime("03/04/2024", false, true));

            // With an offset, the DateTime result is moved to UTC: 10:00 at +05:30, minus 5 hours
            // 30 minutes, gives 04:30. The string result keeps the wall-clock 10:00. A UTC suffix
            // yields a string even when a DateTime was asked for.
            Assert.Equal(new DateTime(2024, 3, 15, 4, 30, 0), Convert("2024-03-15T10:00:00+05:30"));
            Assert.Equal("2024-03-15 10:00:00", Convert("2024-03-15T10:00:00+05:30", false));
            Assert.Equal("2024-03-15 10:00:00", Convert("2024-03-15 10:00:00 UTC"));

            // Unreadable input, including eight digits without separators, gives the trimmed text
            // of DateTime.MinValue rather than a DateTime.
            var never = DateTime.MinValue.ToString().Trim();
            Assert.Equal(never, Convert("not a date"));
            Assert.Equal(never, Convert(""));
            Assert.Equal(never, Convert("20240315"));
        }

        [Fact]
        public void ParseDateTimeFallsBackTo2000ForWhatItCannotRead()
        {
            DateTime Parse(string text) => HelperFunctions.ParseDateTime(text, "InvoiceDate", "GetInvoices");
            ProgramFixture.FirstStart(); // the dates it cannot read go to the error log

            Assert.Equal(new DateTime(2024, 3, 15), Parse("2024-03-15"));
            // Day-first text, a day count and a two-digit year are all read, as in
            // ConvertToDateTime. Only the fallback for bad input differs.
            Assert.Equal(new DateTime(2024, 4, 13), Parse("13/04/2024"));
            Assert.Equal(new DateTime(2023, 3, 15), Parse("45000"));
            Assert.Equal(new DateTime(2024, 3, 15), Parse("15-03-24"));

            var fallback = new DateTime(2000, 1, 1);
            Assert.Equal(fallback, Parse(""));
            Assert.Equal(fallback, Parse("not a date"));
            // 99999999 matches no valid date, so it falls back just as empty or free text does.
            Assert.Equal(fallback, Parse("99999999"));
        }

        /// <summary>
        /// A plain shape with a string, a nullable decimal and a second string, used to see which
        /// nulls get replaced.
        /// </summary>
        class Row
        {
            public string name { get; set; }
            public decimal? amount { get; set; }
            public string source { get; set; }
        }

        [Fact]
        public void NullTextBecomesEmptyAndOtherNullsStay()
        {
            // Only the null string becomes empty, and the nullable decimal stays null. source is
            // expected to come back as "tally" although it was never set.
            var row = (Row)Helpers.ReplaceNullsWithEmptyString(new Row());
            Assert.Equal("", row.name);
            Assert.Null(row.amount);
            Assert.Equal("tally", row.source);
        }

        [Fact]
        public void StartAndEndDateBoundTheWholeDay()
        {
            var moment = new DateTime(2024, 3, 15, 14, 30, 0);
            Assert.Equal(new DateTime(2024, 3, 15), HelperFunctions.GetStartDate(moment));
            // The end is one tick before the next midnight, so an inclusive range covers the whole
            // day without reaching the next one.
            Assert.Equal(new DateTime(2024, 3, 16).AddTicks(-1), HelperFunctions.GetEndDate(moment));
        }
    }
}
