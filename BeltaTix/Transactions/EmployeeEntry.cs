/*
 * One employee line inside a CategoryEntry: the employee name, a TallyAmount and the pay head
 * allocations that make it up. Nothing here checks that AMOUNT equals the sum of those
 * allocations.
 */
using System.Collections.Generic;
using BeltaTix.Utils;

namespace BeltaTix.Transactions
{
    public class EmployeeEntry
    {
        /// <summary>
        /// The lists start empty, and AMOUNT is left null.
        /// </summary>
        public EmployeeEntry()
        {
            PAYHEADALLOCATIONSLIST = new List<PayheadAllocation>();
            UDFLIST = new List<BeltaTix.UDF.UDFValue>();
        }
        public string EMPLOYEENAME
        {
            get;
            set;
        }
        public TallyAmount AMOUNT
        {
            get;
            set;
        }
        public List<PayheadAllocation> PAYHEADALLOCATIONSLIST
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
