/*
 * Leaf of the category allocation chain: one cost-centre name with its TallyAmount and UDF values,
 * held in CategoryAllocation.COSTCENTREALLOCATIONSLIST.
 */
using System.Collections.Generic;
using BeltaTix.Utils;

namespace BeltaTix.Transactions
{
    public class CostCentreAllocation
    {
        /// <summary>
        /// AMOUNT stays null until assigned.
        /// </summary>
        public CostCentreAllocation()
        {
            UDFLIST = new List<BeltaTix.UDF.UDFValue>();
        }
        public string NAME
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
