/*
 * Holds one bill-wise allocation of a ledger entry: bill name, credit period, bill type, a
 * TallyAmount and UDF values. LedgerEntry.BILLALLOCATIONSLIST holds these objects.
 */
using System.Collections.Generic;
using BeltaTix.Utils;

namespace BeltaTix.Transactions
{
    public class BillAllocation
    {
        /// <summary>
        /// AMOUNT is not created here and is null until set.
        /// </summary>
        public BillAllocation()
        {
            UDFLIST = new List<BeltaTix.UDF.UDFValue>();
        }
        public string NAME
        {
            get;
            set;
        }
        public string BILLCREDITPERIOD
        {
            get;
            set;
        }
        public string BILLTYPE
        {
            get;
            set;
        }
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
