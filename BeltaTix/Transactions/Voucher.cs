/*
 * Models a whole voucher as a flat set of header fields plus twelve child lists, gathered in a
 * static Vouchers list. The children form trees: ledger entries hold bank, bill and category
 * allocations, inventory entries hold batches and their own ledger entries, and category entries
 * lead to employee and pay head lines. Most of the list property names match the PropertyName keys
 * in CollectionMapping, which pairs each with an XML collection name and element type. Header
 * values mix DateTime, string, bool, nullable bool and long types, and the type decides how an
 * unset value reads.
 */
using System;
using System.Collections.Generic;

namespace BeltaTix.Transactions
{
    /// <summary>
    /// Every list property is created empty by the constructor, while object-valued fields
    /// elsewhere in the tree, such as TallyAmount, are left null.
    /// </summary>
    public class Voucher
    {
        /// <summary>
        /// Shared by all code and null until assigned, since neither the declaration nor the
        /// constructor creates it.
        /// </summary>
        public static List<BeltaTix.Transactions.Voucher> Vouchers;
        /// <summary>
        /// Creates all twelve lists, so a new voucher can take children without null checks.
        /// Setters are public, so a list can still be replaced with null later.
        /// </summary>
        public Voucher()
        {
            INVOICEDELNOTESLIST = new List<InvoiceDelNotes>();
            INVOICEORDERLISTLIST = new List<InvoiceOrderList>();
            LEDGERENTRIESLIST = new List<LedgerEntry>();
            ALLLEDGERENTRIESLIST = new List<LedgerEntry>();
            ALLINVENTORYENTRIESLIST = new List<InventoryEntry>();
            INVENTORYENTRIESINLIST = new List<InventoryEntry>();
            INVENTORYENTRIESOUTLIST = new List<InventoryEntry>();
            CATEGORYENTRYLIST = new List<CategoryEntry>();
            EWAYBILLDETAILSLIST = new List<EwayBillDetail>();
            UDFLIST = new List<BeltaTix.UDF.UDFValue>();
            ADDRESS = new List<string>();
            BASICBUYERADDRESS = new List<string>();
        }
        /// <summary>
        /// DATE, EFFECTIVEDATE and REFERENCEDATE are DateTime values, so an unset one reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public System.DateTime DATE
        {
            get;
            set;
        }
        public System.DateTime EFFECTIVEDATE
        {
            get;
            set;
        }
        public string VOUCHERTYPENAME
        {
            get;
            set;
        }
        public string VOUCHERNUMBER
        {
            get;
            set;
        }
        public string CLASSNAME
        {
            get;
            set;
        }
        public string COSTCENTRENAME
        {
            get;
            set;
        }
        public string REFERENCE
        {
            get;
            set;
        }
        public System.DateTime REFERENCEDATE
        {
            get;
            set;
        }
        public string NARRATION
        {
            get;
            set;
        }
        /// <summary>
        /// ALTEREDON and RECONCILATIONDATE are strings, so they are stored as given and not parsed
        /// like DATE.
        /// </summary>
        public string ALTEREDON
        {
            get;
            set;
        }
        public string RECONCILATIONDATE
        {
            get;
            set;
        }
        public string PERSISTEDVIEW
        {
            get;
            set;
        }
        public string ENTEREDBY
        {
            get;
            set;
        }
        /// <summary>
        /// ISINVOICE is a plain bool that defaults to false, unlike the bool? flags further down,
        /// which can be null.
        /// </summary>
        public bool ISINVOICE
        {
            get;
            set;
        }
        public string PRICELEVEL
        {
            get;
            set;
        }
       
        /// <summary>
        /// MASTERID, VOUCHERKEY, GUID and REMOTEID are opaque strings, with no format check here.
        /// </summary>
        public string MASTERID
        {
            get;
            set;
        }
        public string VOUCHERKEY
        {
            get;
            set;
        }
        public string GUID
        {
            get;
            set;
        }
        public string REMOTEID
        {
            get;
            set;
        }
        /// <summary>
        /// The only long on the voucher, so comparing ALTERID values is numeric. For example, 12
        /// sorts after 9, whereas as strings "12" would sort before "9".
        /// </summary>
        public long ALTERID
        {
            get;
            set;
        }
        /// <summary>
        /// PARTYNAME, PARTYLEDGERNAME and BASICBASEPARTYNAME are independent strings, and nothing
        /// here keeps them equal.
        /// </summary>
        public string PARTYNAME
        {
            get;
            set;
        }
        public string PARTYLEDGERNAME
        {
            get;
            set;
        }
        public string BASICBASEPARTYNAME
        {
            get;
            set;
        }
        public string BASICBUYERNAME
        {
            get;
            set;
        }
        public string BASICSHIPPEDBY
        {
            get;
            set;
        }
        public string STATENAME
        {
            get;
            set;
        }
        public string PARTYGSTIN
        {
            get;
            set;
        }
        public string BASICORDERTERMS
        {
            get;
            set;
        }
        public string CONSIGNEESTATENAME
        {
            get;
            set;
        }
        public string CONSIGNEEGSTIN
        {
            get;
            set;
        }
        public string BASICSHIPDOCUMENTNO
        {
            get;
            set;
        }
        public string BASICFINALDESTINATION
        {
            get;
            set;
        }
        public string BASICORDERREF
        {
            get;
            set;
        }
        /// <summary>
        /// Kept as text, not DateTime, so any due-date value is stored exactly as given.
        /// </summary>
        public string BASICDUEDATEOFPYMT
        {
            get;
            set;
        }
        public string BASICDESTINATIONCOUNTRY
        {
            get;
            set;
        }
        public string BASICPLACEOFRECEIPT
        {
            get;
            set;
        }
        public string BASICPORTOFLOADING
        {
            get;
            set;
        }
        public string BASICPORTOFDISCHARGE
        {
            get;
            set;
        }
        public string BASICSHIPVESSELNO
        {
            get;
            set;
        }
        /// <summary>
        /// BILLOFLADINGDATE is a DateTime (MinValue when unset) while BILLOFLADINGNO beside it is a
        /// string.
        /// </summary>
        public System.DateTime BILLOFLADINGDATE
        {
            get;
            set;
        }
        public string BILLOFLADINGNO
        {
            get;
            set;
        }
        public string NATUREOFSALES
        {
            get;
            set;
        }
        public string EXCISEUNITNAME
        {
            get;
            set;
        }
        public string CSTFORMISSUETYPE
        {
            get;
            set;
        }
        public string CSTFORMRECVTYPE
        {
            get;
            set;
        }
        public string CONSIGNEECSTNUMBER
        {
            get;
            set;
        }
        public string BUYERSCSTNUMBER
        {
            get;
            set;
        }
        public string FBTPAYMENTTYPE
        {
            get;
            set;
        }
        public string BASICBUYERSSALESTAXNO
        {
            get;
            set;
        }
        /// <summary>
        /// The date-time fields here are strings, so no time zone or format handling happens on
        /// this class.
        /// </summary>
        public string BASICDATETIMEOFINVOICE
        {
            get;
            set;
        }
        public string BASICDATETIMEOFREMOVAL
        {
            get;
            set;
        }
        public string VCHGSTCLASS
        {
            get;
            set;
        }
        public string GSTNATUREOFRETURN
        {
            get;
            set;
        }
        /// <summary>
        /// From here the flags are bool?, so null means not given and stays distinct from false; a
        /// reader that treats null as false loses that difference.
        /// </summary>
        public bool? DIFFACTUALQTY
        {
            get;
            set;
        }
        public bool? AUDITED
        {
            get;
            set;
        }
        public bool? FORJOBCOSTING
        {
            get;
            set;
        }
        public bool? ISOPTIONAL
        {
            get;
            set;
        }
        public bool? ISFORJOBWORKIN
        {
            get;
            set;
        }
        public bool? ALLOWCONSUMPTION
        {
            get;
            set;
        }
        public bool? USEFORINTEREST
        {
            get;
            set;
        }
        public bool? USEFORGAINLOSS
        {
            get;
            set;
        }
        public bool? USEFORGODOWNTRANSFER
        {
            get;
            set;
        }
        public bool? USEFORCOMPOUND
        {
            get;
            set;
        }
        public bool? EXCISEOPENING
        {
            get;
            set;
        }
        public bool? USEFORFINALPRODUCTION
        {
            get;
            set;
        }
        public bool? ISCANCELLED
        {
            get;
            set;
        }
        public bool? HASCASHFLOW
        {
            get;
            set;
        }
        public bool? ISPOSTDATED
        {
            get;
            set;
        }
        public bool? USETRACKINGNUMBER
        {
            get;
            set;
        }
        public bool? MFGJOURNAL
        {
            get;
            set;
        }
        public bool? HASDISCOUNTS
        {
            get;
            set;
        }
        public bool? ASPAYSLIP
        {
            get;
            set;
        }
        public bool? ISCOSTCENTRE
        {
            get;
            set;
        }
        public bool? ISSTXNONREALIZEDVCH
        {
            get;
            set;
        }
        public bool? ISEXCISEMANUFACTURERON
        {
            get;
            set;
        }
        public bool? ISBLANKCHEQUE
        {
            get;
            set;
        }
        public bool? ISDELETED
        {
            get;
            set;
        }
        public bool? ASORIGINAL
        {
            get;
            set;
        }
        public bool? VCHISFROMSYNC
        {
            get;
            set;
        }
        /// <summary>
        /// The POS ledger names, card and cheque numbers and POSCASHRECEIVED are all strings, so
        /// the received cash value is not a decimal and is not summed or checked here.
        /// </summary>
        public string POSGIFTLEDGER
        {
            get;
            set;
        }
        public string POSCARDLEDGER
        {
            get;
            set;
        }
        public string POSCHEQUELEDGER
        {
            get;
            set;
        }
        public string POSCASHLEDGER
        {
            get;
            set;
        }
        public string POSCARDNUMBER
        {
            get;
            set;
        }
        public string POSCHEQUENUMBER
        {
            get;
            set;
        }
        public string POSCHEQUEBANKNAME
        {
            get;
            set;
        }
        public string POSCASHRECEIVED
        {
            get;
            set;
        }
        /// <summary>
        /// INVOICEDELNOTESLIST and INVOICEORDERLISTLIST map to "INVOICEDELNOTES.LIST" and
        /// "INVOICEORDERLIST.LIST" in CollectionMapping.
        /// </summary>
        public List<InvoiceDelNotes> INVOICEDELNOTESLIST
        {
            get;
            set;
        }
        public List<InvoiceOrderList> INVOICEORDERLISTLIST
        {
            get;
            set;
        }
        /// <summary>
        /// LEDGERENTRIESLIST and ALLLEDGERENTRIESLIST share the LedgerEntry type. Only the property
        /// they sit in records which XML collection an entry came from.
        /// </summary>
        public List<LedgerEntry> LEDGERENTRIESLIST
        {
            get;
            set;
        }
        public List<LedgerEntry> ALLLEDGERENTRIESLIST
        {
            get;
            set;
        }
        /// <summary>
        /// Three lists of the same InventoryEntry type, each paired with its own XML name in
        /// CollectionMapping.
        /// </summary>
        public List<InventoryEntry> ALLINVENTORYENTRIESLIST
        {
            get;
            set;
        }
        public List<InventoryEntry> INVENTORYENTRIESINLIST
        {
            get;
            set;
        }
        public List<InventoryEntry> INVENTORYENTRIESOUTLIST
        {
            get;
            set;
        }
        /// <summary>
        /// Each CategoryEntry holds EmployeeEntry items, which in turn hold PayheadAllocation
        /// items.
        /// </summary>
        public List<CategoryEntry> CATEGORYENTRYLIST
        {
            get;
            set;
        }
        /// <summary>
        /// Each EwayBillDetail carries its own TransportDetail list.
        /// </summary>
        public List<EwayBillDetail> EWAYBILLDETAILSLIST
        {
            get;
            set;
        }
        public List<BeltaTix.UDF.UDFValue> UDFLIST
        {
            get;
            set;
        }
        /// <summary>
        /// ADDRESS and BASICBUYERADDRESS are string lists. CollectionMapping gives them two-part
        /// paths such as "ADDRESS.LIST/ADDRESS".
        /// </summary>
        public List<string> ADDRESS
        {
            get;
            set;
        }
        public List<string> BASICBUYERADDRESS
        {
            get;
            set;
        }
    }
}
