/*
 * Holds one bank allocation line of a ledger entry: party, instrument and date details, a
 * TallyAmount and a list of user-defined field values. Instances sit in
 * LedgerEntry.BANKALLOCATIONSLIST, and CollectionMapping pairs that name with
 * "BANKALLOCATIONS.LIST".
 */
using System;
using System.Collections.Generic;
using BeltaTix.Utils;

namespace BeltaTix.Transactions
{
    public class BankAllocation
    {
        /// <summary>
        /// Only UDFLIST is created here. AMOUNT stays null until set, so readers must check it
        /// before use.
        /// </summary>
        public BankAllocation()
        {
            UDFLIST = new List<BeltaTix.UDF.UDFValue>();
        }
        public string NAME
        {
            get;
            set;
        }
        /// <summary>
        /// DateTime is a value type, so an unset DATE, INSTRUMENTDATE or BANKERSDATE reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime DATE
        {
            get;
            set;
        }
        public string BANKNAME
        {
            get;
            set;
        }
        public DateTime INSTRUMENTDATE
        {
            get;
            set;
        }
        public DateTime BANKERSDATE
        {
            get;
            set;
        }
        public string TRANSACTIONTYPE
        {
            get;
            set;
        }
        public string BANKPARTYNAME
        {
            get;
            set;
        }
        public string PAYMENTFAVOURING
        {
            get;
            set;
        }
        public string PAYMENTMODE
        {
            get;
            set;
        }
        public string INSTRUMENTNUMBER
        {
            get;
            set;
        }
        public string UNIQUEREFERENCENUMBER
        {
            get;
            set;
        }
        /// <summary>
        /// Plain bool, defaulting to false when not set.
        /// </summary>
        public bool STATUS
        {
            get;
            set;
        }
        public string CHEQUECROSSCOMMENT
        {
            get;
            set;
        }
        /// <summary>
        /// Carries base amount, foreign amount, currency and rate together.
        /// </summary>
        public TallyAmount AMOUNT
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
