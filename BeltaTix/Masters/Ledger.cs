/*
 * Models a ledger record together with its nested bill allocations, extra addresses and payment
 * details, all as plain settable properties. The Ledger constructor creates every one of its list
 * properties empty, so a caller can append entries straight away. The static Ledgers list is
 * created up front, unlike the static lists of the other master types, so it can be added to
 * without being assigned first. Values are stored as given, with no checks, and several whose
 * names suggest dates, such as ALTEREDON and STREGDATE, are typed as string.
 */
using BeltaTix.Utils;
using BeltaTix.UDF;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace BeltaTix.Masters
{
    public class Ledger
    {
        #region Fields (93)
        /// <summary>
        /// Created once, when the class is first used; every caller reads and changes this same
        /// instance.
        /// </summary>
        public static List<Ledger> Ledgers=new List<Ledger>();

        public int ALTERID { get; set; }
        public string ALIAS { get; set; }
        public string ALTEREDBY { get; set; }
        public string ALTEREDON { get; set; }
        public bool AUDITED { get; set; }
        public string BANKBRANCHNAME { get; set; }
        public string BANKBSRCODE { get; set; }
        public string BANKDETAILS { get; set; }
        public string BILLCREDITPERIOD { get; set; }
        public string COUNTRYNAME { get; set; }
        public string COUNTRYOFRESIDENCE { get; set; }
        /// <summary>
        /// CREDITLIMIT and OPENINGBALANCE use TallyAmount rather than decimal. The constructor does
        /// not create them, so they hold that type's default until set.
        /// </summary>
        public TallyAmount CREDITLIMIT { get; set; }
        /// <summary>
        /// One entry per payment detail, starting empty. Which entry is the default is marked on
        /// each entry through SETASDEFAULT.
        /// </summary>
        public List<LedgerPaymentDetail> LEDGERPAYMENTDETAILS { get; set; }
        public string CURRENCYNAME { get; set; }
        public bool ISBILLWISEON { get; set; }
        public bool ISCOSTCENTRESON { get; set; }
        public bool ISEDLIAPPLICABLE { get; set; }
        public bool ISEXPENSE { get; set; }
        public bool ISASSET { get; set; }
        public bool ISINPUTCREDIT { get; set; }
        public bool ISRELATEDPARTY { get; set; }
        public bool ISREVENUE { get; set; }
        public bool ISSTXNONREALIZEDTYPE { get; set; }
        public bool ISSTXPARTY { get; set; }
        public bool ISTCSAPPLICABLE { get; set; }
        public bool ISTDSAPPLICABLE { get; set; }
        public bool ISTDSEXPENSE { get; set; }
        public bool ISLIABILITY { get; set; }
        public bool IGNORETDSEXEMPT { get; set; }
        public string INCOMETAXNUMBER { get; set; }
        public string INTERSTATESTNUMBER { get; set; }
        public bool FORSERVICETAX { get; set; }
        public string GUID { get; set; }
        /// <summary>
        /// Opening bill entries for the ledger, each with its own date, credit period and opening
        /// amount; the list starts empty.
        /// </summary>
        public List<LedgerBillAllocation> LEDGERBILLALLOCATIONS { get; set; }
        /// <summary>
        /// The address is an ordered list of strings. Each LedgerMultiAddress entry carries its own
        /// separate ADDRESS list.
        /// </summary>
        public List<string> ADDRESS { get; set; }
        public List<LanguageName> LANGUAGENAMES { get; set; }
        public string APPROPRIATEFOR { get; set; }
        public string EMAIL { get; set; }
        public string EXCISECOMMISSIONERATE { get; set; }
        public string EXCISELEDGERCLASSIFICATION { get; set; }
        public string EXCISEREGISTRATIONDATE { get; set; }
        public string EXCISEREGNO { get; set; }
        public string EXCISEDIVISION { get; set; }
        public string EXCISERANGE { get; set; }
        public string EXCISENATUREOFPURCHASE { get; set; }
        public string EXCISENOTIFICATIONNO { get; set; }
        public string EXCISEDUTYTYPE { get; set; }
        public bool ISABATEMENTAPPLICABLE { get; set; }
        public bool ISEXCISEAPPLICABLE { get; set; }
        public bool ISEXEMPTED { get; set; }
        public bool ISGSTAPPLICABLE { get; set; }
        public string GSTTYPE { get; set; }
        public string GSTREGISTRATIONTYPE { get; set; }
        public string LEDGERCONTACT { get; set; }
        public string LEDGERFAX { get; set; }
        public string LEDGERMOBILE { get; set; }
        /// <summary>
        /// MAILINGNAME holds one string while MAILINGNAMES holds a list. Nothing here keeps the two
        /// in step, so code that sets one must decide whether to set the other.
        /// </summary>
        public string MAILINGNAME { get; set; }
        public List<string> MAILINGNAMES { get; set; }
        public string MASTERID { get; set; }
        public string NAME { get; set; }
        /// <summary>
        /// Extra named addresses, each a full LedgerMultiAddress with its own contact and tax
        /// fields; the list starts empty.
        /// </summary>
        public List<LedgerMultiAddress> LEDGERMULTIADDRESS { get; set; }
        public string LEDGERTYPE { get; set; }
        public string LEDSTATENAME { get; set; }
        public string NOTIFICATIONNUMBER { get; set; }
        public TallyAmount OPENINGBALANCE { get; set; }
        public string PARENT { get; set; }
        public string PARTYGSTIN { get; set; }
        public string PINCODE { get; set; }
        public string PRICELEVEL { get; set; }
        public string REGISTRATIONNUMBER { get; set; }
        public string RELATEDPARTYID { get; set; }
        public string RELATIONTYPE { get; set; }
        public string RELPARTYISSUINGAUTHORITY { get; set; }
        public string RESERVEDNAME { get; set; }
        public string SERVICECATEGORY { get; set; }
        /// <summary>
        /// SORTPOSITION is a string here, whereas CostCentre and VoucherType use decimal and Group
        /// uses bool, so values move between these types only through a conversion.
        /// </summary>
        public string SORTPOSITION { get; set; }
        public string STATENAME { get; set; }
        public string STREGDATE { get; set; }
        public string STXNATUREOFPARTY { get; set; }
        public string TAXCLASSIFICATIONNAME { get; set; }
        public string TAXTYPE { get; set; }
        public string TDSDEDUCTEEISSPECIALRATE { get; set; }
        public string TDSDEDUCTEETYPE { get; set; }
        public bool USEFORESIELIGIBILITY { get; set; }
        public bool USEFORVAT { get; set; }
        public string VATTINNUMBER { get; set; }
        public string WEBSITE { get; set; }
        public string NATUREOFSALES { get; set; }
        public string IMPORTEREXPORTERCODE { get; set; }
        public List<UDFValue> UDFLIST { get; set; }
        public string EMAILCC { get; set; }
        public string LEDGERPHONE { get; set; }

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Creates every list property empty so that appending entries never meets null. Scalar and
        /// TallyAmount properties are left at their defaults.
        /// </summary>
        public Ledger()
        {
            LANGUAGENAMES = new List<LanguageName>();
            MAILINGNAMES = new List<string>();
            ADDRESS = new List<string>();
            LEDGERMULTIADDRESS = new List<LedgerMultiAddress>();
            LEDGERBILLALLOCATIONS = new List<LedgerBillAllocation>();
            LEDGERPAYMENTDETAILS = new List<LedgerPaymentDetail>();
            UDFLIST = new List<UDFValue>();
        }

        #endregion Constructors
    }
    /// <summary>
    /// One opening bill entry under a ledger. It has no constructor, so BILLDATE starts as
    /// DateTime.MinValue and the other properties keep their defaults until set.
    /// </summary>
    public class LedgerBillAllocation
    {
        #region Fields (5)

        public DateTime BILLDATE { get; set; }
        public string BILLCREDITPERIOD { get; set; }
        public bool ISADVANCE { get; set; }
        public string NAME { get; set; }
        public TallyAmount OPENINGBALANCE { get; set; }

        #endregion Fields
    }
    /// <summary>
    /// One extra address of a ledger, repeating many of Ledger's contact and tax properties so that
    /// each address holds its own values. Its ADDRESS list is created empty.
    /// </summary>
    public class LedgerMultiAddress
    {
        #region Fields (17)

        public string ADDRESSNAME { get; set; }
        public List<string> ADDRESS { get; set; }
        public string EMAIL { get; set; }
        public string IMPORTEREXPORTERCODE { get; set; }
        public string EXCISECOMMISSIONERATE { get; set; }
        public string EXCISEDIVISION { get; set; }
        public string EXCISEREGNO { get; set; }
        public string EXCISERANGE { get; set; }
        public string FAXNUMBER { get; set; }
        public string INCOMETAXNUMBER { get; set; }
        public string INTERSTATESTNUMBER { get; set; }
        public string MOBILENUMBER { get; set; }
        public string CONTACTPERSON { get; set; }
        public string PHONENUMBER { get; set; }
        public string PINCODE { get; set; }
        public string STATE { get; set; }
        public string VATTINNUMBER { get; set; }

        #endregion Fields

        #region Constructors (1)

        public LedgerMultiAddress()
        {
            ADDRESS = new List<string>();
        }

        #endregion Constructors
    }
    /// <summary>
    /// One payment detail of a ledger. Every property is unset until assigned, and SETASDEFAULT
    /// starts false.
    /// </summary>
    public class LedgerPaymentDetail
    {
        #region Fields (7)

        public string IFSCODE { get; set; }
        public string BANKNAME { get; set; }
        public string ACCOUNTNUMBER { get; set; }
        public string PAYMENTFAVOURING { get; set; }
        public string TRANSACTIONNAME { get; set; }
        public bool SETASDEFAULT { get; set; }
        public string DEFAULTTRANSACTIONTYPE { get; set; }
        #endregion Fields
    }
}
