/*
 * Round-trips voucher objects through TallyUtil.GenerateVoucherXml and TallyUtil.ParseVoucherXml
 * without any server or database. SalesOrder builds one order with a party ledger line and a
 * single stock line that has one batch allocation. The tests either write that order, load the
 * output into an XmlDocument and read the VOUCHER element back, or parse hand-written XML
 * directly.
 */
using System;
using System.Xml;
using BeltaTix.Transactions;
using BeltaTix.UDF;
using BeltaTix.Utils;
using BraraTra.TallyUtils;
using Xunit;

namespace ConnectorTests
{
    public class TallyLibraryTests
    {
        /// <summary>A Sales Order voucher built the way 003's ExportController builds one.</summary>
        static Voucher SalesOrder()
        {
            // ADDRESS and the entry lists already exist on a new Voucher, so items are added to
            // them rather than assigned.
            var voucher = new Voucher
            {
                VOUCHERTYPENAME = "Sales Order",
                REMOTEID = "Sales Order-ORD-1",
                EFFECTIVEDATE = new DateTime(2026, 3, 4),
                VOUCHERNUMBER = "ORD-1",
                DATE = new DateTime(2026, 3, 4),
                PARTYLEDGERNAME = "Acme Stores",
                PARTYNAME = "Acme Stores",
                ISINVOICE = true,
                PERSISTEDVIEW = "Invoice Voucher View",
                REFERENCE = "PO-9",
                NARRATION = "Order from the cloud",
            };
            voucher.ADDRESS.Add("1 Main Road");
            // The party line is -500 and the stock line +500, so the voucher balances; the rate
            // times the quantity, 10 x 50, gives that 500.
            voucher.LEDGERENTRIESLIST.Add(new LedgerEntry
            {
                LEDGERNAME = "Acme Stores",
                AMOUNT = new TallyAmount { BaseCurrencyAmount = -500m },
                ISDEEMEDPOSITIVE = true,
                ISPARTYLEDGER = true,
            });
            var inventory = new InventoryEntry
            {
                STOCKITEMNAME = "Blue Pen",
                AMOUNT = new TallyAmount { BaseCurrencyAmount = 500m },
                ACTUALQTY = new TallyQuantity { Quantity = 50m, UOM = "Nos" },
                BILLEDQTY = new TallyQuantity { Quantity = 50m, UOM = "Nos" },
                RATE = new TallyRate { Rate = new TallyAmount { BaseCurrencyAmount = 10m }, UOM = "Nos" },
            };
            // ORDERDUEDATE is plain text rather than a DateTime, and it is expected back
            // unchanged.
            inventory.BATCHALLOCATIONSLIST.Add(new BatchAllocation
            {
                ACTUALQTY = new TallyQuantity { Quantity = 50m, UOM = "Nos" },
                BILLEDQTY = new TallyQuantity { Quantity = 50m, UOM = "Nos" },
                AMOUNT = new TallyAmount { BaseCurrencyAmount = 500m },
                ORDERDUEDATE = "10-Mar-2026",
            });
            voucher.ALLINVENTORYENTRIESLIST.Add(inventory);
            return voucher;
        }

        [Fact]
        public void SalesOrderVoucherXmlReadsBackWithItsEntries()
        {
            // CREATE is passed as the action, and the output wraps the voucher in an envelope that
            // names the company under SVCURRENTCOMPANY.
            var xml = TallyUtil.GenerateVoucherXml("Demo Traders", SalesOrder(), "CREATE");

            Assert.Contains("<SVCURRENTCOMPANY>", xml);
            Assert.Contains("Demo Traders", xml);
            var document = new XmlDocument();
            document.LoadXml(xml);
            // Only the VOUCHER element's own XML is parsed, so ParseVoucherXml never sees the
            // envelope.
            var parsed = TallyUtil.ParseVoucherXml(document.SelectSingleNode("//VOUCHER").OuterXml);

            Assert.Equal("Sales Order", parsed.VOUCHERTYPENAME);
            Assert.Equal("ORD-1", parsed.VOUCHERNUMBER);
            Assert.Equal(new DateTime(2026, 3, 4), parsed.DATE);
            Assert.Equal("Acme Stores", parsed.PARTYLEDGERNAME);
            Assert.Equal(-500m, parsed.LEDGERENTRIESLIST[0].AMOUNT.BaseCurrencyAmount);
            var line = parsed.ALLINVENTORYENTRIESLIST[0];
            Assert.Equal("Blue Pen", line.STOCKITEMNAME);
            Assert.Equal(50m, line.BILLEDQTY.Quantity);
            Assert.Equal("Nos", line.BILLEDQTY.UOM);
            Assert.Equal(10m, line.RATE.Rate.BaseCurrencyAmount);
            Assert.Equal("10-Mar-2026", line.BATCHALLOCATIONSLIST[0].ORDERDUEDATE);
        }

        [Fact]
        public void UdfValuesAreWrittenWithTheirNestedEntriesAndReadBack()
        {
            var voucher = SalesOrder();
            // An Aggregate UDF holds child UDFs. When it is written, each child nests as a
            // NAME.LIST element under the parent's list, with the names upper-cased.
            var despatch = new UDFValue { UDFNAME = "DespatchDetails", DATATYPE = "Aggregate" };
            despatch.UDFLIST.Add(new UDFValue { UDFNAME = "DespatchNote", DATATYPE = "String", VALUE = "DN-7" });
            voucher.UDFLIST.Add(despatch);

            var document = new XmlDocument();
            document.LoadXml(TallyUtil.GenerateVoucherXml("Demo Traders", voucher, "CREATE"));
            // local-name() matches the elements whatever namespace the writer puts on them.
            var note = document.SelectSingleNode("//*[local-name()='DESPATCHDETAILS.LIST']/*[local-name()='DESPATCHNOTE.LIST']/*[local-name()='DESPATCHNOTE']");
            Assert.Equal("DN-7", note?.InnerText.Trim());

            // When reading, a UDF element's DESC attribute becomes UDFNAME and its text becomes
            // VALUE.
            var parsed = TallyUtil.ParseVoucherXml("<VOUCHER><VOUCHERNUMBER>ORD-2</VOUCHERNUMBER><UDF DESC=\"Remarks\" DATATYPE=\"String\">Deliver by noon</UDF></VOUCHER>");
            var remarks = Assert.Single(parsed.UDFLIST);
            Assert.Equal("Remarks", remarks.UDFNAME);
            Assert.Equal("Deliver by noon", remarks.VALUE);
        }

        [Fact]
        public void NegativeForeignCurrencyAmountKeepsItsSign()
        {
            // A minus before the currency code on both sides gives negative foreign and base
            // amounts, while the rate stays at 83.
            var parsed = TallyUtil.ParseVoucherXml("<VOUCHER><LEDGERENTRIES.LIST><LEDGERNAME>Acme Stores</LEDGERNAME>" +
                "<AMOUNT>-USD 100.00 @ INR 83.00/USD = -INR 8300.00</AMOUNT></LEDGERENTRIES.LIST></VOUCHER>");

            var amount = parsed.LEDGERENTRIESLIST[0].AMOUNT;
            Assert.Equal("USD", amount.ForeignCurrency);
            Assert.Equal(-100m, amount.ForeignCurrencyAmount);
            Assert.Equal(-8300m, amount.BaseCurrencyAmount);
            Assert.Equal(83m, amount.Rate);
        }
    }
}
