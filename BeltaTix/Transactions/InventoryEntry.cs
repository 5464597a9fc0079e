/*
 * Describes one stock-item line of a voucher: quantities, rate, amounts, flags and four nested
 * lists. ACCOUNTINGALLOCATIONSLIST reuses LedgerEntry, so one inventory line can carry full ledger
 * entries with their own bank, bill and category allocations. The same class fills three Voucher
 * lists (all, in and out entries).
 */
using System.Collections.Generic;
using BeltaTix.Utils;

namespace BeltaTix.Transactions
{
    public class InventoryEntry
    {
        /// <summary>
        /// All five lists start empty, while the RATE, AMOUNT and quantity objects stay null until
        /// set.
        /// </summary>
        public InventoryEntry()
        {
            BASICUSERDESCRIPTIONLIST = new List<string>();
            ACCOUNTINGALLOCATIONSLIST = new List<LedgerEntry>();
            CATEGORYALLOCATIONSLIST = new List<CategoryAllocation>();
            BATCHALLOCATIONSLIST = new List<BatchAllocation>();
            UDFLIST = new List<BeltaTix.UDF.UDFValue>();
        }
        public string STOCKITEMNAME
        {
            get;
            set;
        }
        public string BASICPACKAGEMARKS
        {
            get;
            set;
        }
        /// <summary>
        /// A string, so no numeric check happens here.
        /// </summary>
        public string BASICNUMPACKAGES
        {
            get;
            set;
        }
        public bool ISDEEMEDPOSITIVE
        {
            get;
            set;
        }
        public bool ISAUTONEGATE
        {
            get;
            set;
        }
        /// <summary>
        /// A plain decimal with no currency, unlike the TallyAmount fields below it.
        /// </summary>
        public decimal DISCOUNT
        {
            get;
            set;
        }
        /// <summary>
        /// TallyRate pairs a unit with a nested TallyAmount, so reading the value means going
        /// through RATE.Rate.
        /// </summary>
        public TallyRate RATE
        {
            get;
            set;
        }
        public TallyAmount AMOUNT
        {
            get;
            set;
        }
        public TallyAmount ADDLAMOUNT
        {
            get;
            set;
        }
        /// <summary>
        /// ACTUALQTY and BILLEDQTY are separate, and nothing here ties them to AMOUNT or RATE.
        /// </summary>
        public TallyQuantity ACTUALQTY
        {
            get;
            set;
        }
        public TallyQuantity BILLEDQTY
        {
            get;
            set;
        }
        public TallyRate MRPRATE
        {
            get;
            set;
        }
        /// <summary>
        /// A plain string list; CollectionMapping gives it the two-part path
        /// "BASICUSERDESCRIPTION.LIST/BASICUSERDESCRIPTION".
        /// </summary>
        public List<string> BASICUSERDESCRIPTIONLIST
        {
            get;
            set;
        }
        /// <summary>
        /// This list holds LedgerEntry objects, so allocations nest recursively through that class.
        /// </summary>
        public List<LedgerEntry> ACCOUNTINGALLOCATIONSLIST
        {
            get;
            set;
        }
        public List<CategoryAllocation> CATEGORYALLOCATIONSLIST
        {
            get;
            set;
        }
        public List<BatchAllocation> BATCHALLOCATIONSLIST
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
