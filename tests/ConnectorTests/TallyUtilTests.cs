using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using BeltaTix.Masters;
using BeltaTix.Transactions;
using BeltaTix.Utils;
using BraraTra.TallyUtils;
using Xunit;

namespace ConnectorTests
{
    /// <summary>Job 15: BraraTra's TallyUtil against the Tally stand-in (company "Demo Traders").</summary>
    public class TallyUtilTests
    {
        const string Company = "Demo Traders";

        /// <summary>
        /// xUnit builds a new instance for each test method, so this setup runs before every test,
        /// not once per class.
        /// </summary>
        public TallyUtilTests()
        {
            ProgramFixture.StartStandIns();
            // Every TallyUtil call that follows goes to this host and port.
            TallyUtil.SetTallyConnection("127.0.0.1", "9000");
        }

        [Fact]
        public void OpenCompaniesAndCompanyInfo()
        {
            Assert.Contains(Company, TallyUtil.GetCompaniesOpenInTally());
            Assert.True(TallyUtil.IsCompanyOpenInTally(Company));
            Assert.Contains("Demo Traders Pvt Ltd", TallyUtil.GetCompanyInfo(Company));
        }

        [Fact]
        public void MastersAreRead()
        {
            Assert.Contains(TallyUtil.GetLedgers(Company), l => l.NAME == "Sharma Stores" && l.PARENT == "Sundry Debtors");
            Assert.Contains(TallyUtil.GetLedgerGroups(Company), g => g.NAME == "Sundry Debtors");
            Assert.Contains(TallyUtil.GetCurrencies(Company), c => c.NAME == "₹");
            Assert.Contains(TallyUtil.GetGodowns(Company), g => g.NAME == "Main Location");
            Assert.Contains(TallyUtil.GetCostCategories(Company), c => c.NAME == "Primary Cost Category");
            Assert.Contains(TallyUtil.GetCostCentres(Company), c => c.NAME == "North Zone");
            Assert.Contains(TallyUtil.GetVoucherTypes(Company), v => v.NAME == "Sales Order");
            Assert.Contains(TallyUtil.GetStockGroups(Company), g => g.NAME == "Finished Goods");
            Assert.Contains(TallyUtil.GetStockCategorys(Company), c => c.NAME == "Hardware");
            Assert.Contains(TallyUtil.GetStockItems(Company), i => i.NAME == "Blue Widget");
            // The second argument narrows the list: the ledger that the unfiltered call above
            // finds must be missing here.
            Assert.DoesNotContain(TallyUtil.GetLedgers(Company, 14), l => l.NAME == "Sharma Stores");
        }

        [Fact]
        public void PartyDetailsOfDebtors()
        {
            var parties = TallyUtil.GetPartyDetails(Company, "Current Assets", 0);
            // Assert.Single also fails if the debtor comes back twice.
            var party = Assert.Single(parties, l => l.NAME == "Sharma Stores");
            Assert.Equal("30 Days", party.BILLCREDITPERIOD);
            // Its absence shows the result is limited by the group argument, not every party
            // ledger.
            Assert.DoesNotContain(parties, l => l.NAME == "Metro Suppliers");
        }

        [Fact]
        public void TrialBalanceAndCostAllocatorBalance()
        {
            var trial = TallyUtil.GetTrialBalance(Company, new DateTime(2024, 4, 1), new DateTime(2025, 3, 31));
            Assert.Contains(trial, t => t.LEDGER == "Owner's Capital" && t.CREDIT == 100000m);
            // This is the Sales balance allocated to one cost centre of one category over the same
            // April-to-March period.
            var north = TallyUtil.GetCostAllocatorBalance(Company, "Sales", "Primary Cost Category", "North Zone", "", "",
                new DateTime(2024, 4, 1), new DateTime(2025, 3, 31));
            Assert.Equal(3900m, north);
        }

        [Fact]
        public void AmountsAreReadAndWrittenWithAPointUnderACommaCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            // German culture writes and reads decimals with a comma, so any culture-dependent
            // conversion would show up in the amounts below.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var trial = TallyUtil.GetTrialBalance(Company, new DateTime(2024, 4, 1), new DateTime(2025, 3, 31));
                Assert.Contains(trial, t => t.LEDGER == "Owner's Capital" && t.CREDIT == 100000m);

                var receipt = Receipt("Sharma Stores");
                // A fractional amount is needed: 1000m would print the same under either culture.
                receipt.LEDGERENTRIESLIST[0].AMOUNT.BaseCurrencyAmount = 1000.5m;
                var document = new XmlDocument();
                document.LoadXml(TallyUtil.GenerateVoucherXml(Company, receipt, "Create"));
                var voucher = document.SelectSingleNode("//VOUCHER");
                // The XML must carry a point whatever the thread culture is, and parsing that XML
                // back must give 1000.5 again.
                Assert.Equal("1000.5", voucher.SelectSingleNode("LEDGERENTRIES.LIST/AMOUNT").InnerText.Trim());
                Assert.Equal(1000.5m, TallyUtil.ParseVoucherXml(voucher.OuterXml).LEDGERENTRIESLIST[0].AMOUNT.BaseCurrencyAmount);
            }
            finally
            {
                // CurrentCulture belongs to the thread, so it is restored even when an assertion
                // throws; otherwise later tests on this thread would run under the comma culture.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MasterXmlIsWhatPostLedgerSendsAndTheLedgerIsCreated()
        {
            // A six-character random suffix gives a new name each run, so the post has to create
            // the ledger.
            var ledger = new Ledger { NAME = "Joshi Traders " + Guid.NewGuid().ToString("N").Substring(0, 6), PARENT = "Sundry Debtors" };
            var xml = TallyUtil.GenerateMasterXml(Company, ledger, "LEDGER");

            Assert.True(TallyUtil.PostLedger(Company, ledger, out string message, out string sent), message);
            // The second out value is the XML that PostLedger sent, and it must equal
            // GenerateMasterXml's output character for character.
            Assert.Equal(xml, sent);
            Assert.Equal("Master successfully created", message);
            // Reading the ledgers back shows that the post reached the company data, not just that
            // a message came back.
            Assert.Contains(TallyUtil.GetLedgers(Company), l => l.NAME == ledger.NAME);
        }

        [Fact]
        public void MasterWithUnknownParentIsRefusedWithLineError()
        {
            var group = new StockGroup { NAME = "Spares", PARENT = "No Such Group" };
            Assert.False(TallyUtil.PostMaster(Company, group, "STOCKGROUP", typeof(StockGroup), out string message, out _));
            Assert.Equal("Stock Group 'No Such Group' does not exist!", message);
        }

        /// <summary>
        /// A two-line receipt whose entries balance, +1000 for the party and -1000 for Cash, with
        /// its own REMOTEID on each call.
        /// </summary>
        static Voucher Receipt(string party) => new Voucher
        {
            VOUCHERTYPENAME = "Receipt",
            REMOTEID = "Receipt-" + Guid.NewGuid().ToString("N"),
            DATE = new DateTime(2024, 5, 2),
            EFFECTIVEDATE = new DateTime(2024, 5, 2),
            PARTYLEDGERNAME = party,
            LEDGERENTRIESLIST =
            {
                new LedgerEntry { LEDGERNAME = party, AMOUNT = new TallyAmount { BaseCurrencyAmount = 1000m }, ISPARTYLEDGER = true },
                new LedgerEntry { LEDGERNAME = "Cash", AMOUNT = new TallyAmount { BaseCurrencyAmount = -1000m }, ISDEEMEDPOSITIVE = true },
            },
        };

        [Fact]
        public void VoucherIsCreatedOrRefusedWithLineError()
        {
            // The message is passed to Assert.True so that a refused post shows its reason in the
            // failure.
            Assert.True(TallyUtil.PostVoucher(Company, Receipt("Sharma Stores"), "Create", out string message, out _), message);
            Assert.StartsWith("Voucher successfully created:", message);

            // The same receipt for a party ledger the company lacks must fail and name that
            // ledger.
            Assert.False(TallyUtil.PostVoucher(Company, Receipt("Nobody"), "Create", out message, out _));
            Assert.Equal("Ledger 'Nobody' does not exist!", message);
        }
    }
}
