/*
 * Holds one accounting line of a voucher: ledger name, sign flag, amount, GST and POS strings, and
 * lists of bank, bill and category allocations. The same class backs Voucher.LEDGERENTRIESLIST,
 * Voucher.ALLLEDGERENTRIESLIST and InventoryEntry.ACCOUNTINGALLOCATIONSLIST, so a change here
 * affects all three.
 */
using System.Collections.Generic;
using BeltaTix.Utils;

namespace BeltaTix.Transactions
{
    public class LedgerEntry
    {
        /// <summary>
        /// The five lists start empty, but AMOUNT is null until set.
        /// </summary>
        public LedgerEntry()
        {
            UDFUSERDESCRIPTIONLIST = new List<string>();
            BANKALLOCATIONSLIST = new List<BankAllocation>();
            BILLALLOCATIONSLIST = new List<BillAllocation>();
            CATEGORYALLOCATIONSLIST = new List<CategoryAllocation>();
            UDFLIST = new List<BeltaTix.UDF.UDFValue>();
        }
        public string LEDGERNAME
        {
            get;
            set;
        }
        public string STATENAME
        {
            get;
            set;
        }
        /// <summary>
        /// Both flags default to false, so an unset value cannot be told apart from an explicit
        /// false.
        /// </summary>
        public bool ISDEEMEDPOSITIVE
        {
            get;
            set;
        }
        public bool ISPARTYLEDGER
        {
            get;
            set;
        }
        /// <summary>
        /// The sign is not stored here; ISDEEMEDPOSITIVE is kept separately and nothing links the
        /// two.
        /// </summary>
        public TallyAmount AMOUNT
        {
            get;
            set;
        }
        public string NARRATION
        {
            get;
            set;
        }
        public string GSTCLASS
        {
            get;
            set;
        }
        public string GSTOVRDNNATURE
        {
            get;
            set;
        }
        public string GSTOVRDNTAXABILITY
        {
            get;
            set;
        }
        public string POSPAYMENTTYPE
        {
            get;
            set;
        }
        /// <summary>
        /// Plain strings; CollectionMapping maps them from
        /// "UDF:USERDESCRIPTION.LIST/UDF:USERDESCRIPTION".
        /// </summary>
        public List<string> UDFUSERDESCRIPTIONLIST
        {
            get;
            set;
        }
        public List<BankAllocation> BANKALLOCATIONSLIST
        {
            get;
            set;
        }
        public List<BillAllocation> BILLALLOCATIONSLIST
        {
            get;
            set;
        }
        public List<CategoryAllocation> CATEGORYALLOCATIONSLIST
        {
            get;
            set;
        }
        public List<BeltaTix.UDF.UDFValue> UDFLIST
        {
            get;
            set;
        }
    }
}
