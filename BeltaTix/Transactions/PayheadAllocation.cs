/*
 * Holds one pay head line under an EmployeeEntry: a name, a sign flag, a sort order and a
 * TallyAmount. It has no constructor or UDF list.
 */
using BeltaTix.Utils;

namespace BeltaTix.Transactions
{
    public class PayheadAllocation
    {
        public string PAYHEADNAME
        {
            get;
            set;
        }
        public bool ISDEEMEDPOSITIVE
        {
            get;
            set;
        }
        /// <summary>
        /// An int that defaults to 0; nothing here sorts by it or checks for duplicates.
        /// </summary>
        public int PAYHEADSORTORDER
        {
            get;
            set;
        }
        public TallyAmount AMOUNT
        {
            get;
            set;
        }
    }
}
