/*
 * Row type for a trial balance: a ledger name with separate debit and credit decimals, gathered in
 * a shared static list.
 */
using System.Collections.Generic;

namespace BeltaTix.Reports
{
    public class TrialBalance
    {
        /// <summary>
        /// Null until some code assigns it.
        /// </summary>
        public static List<TrialBalance> ReportTrialBalance;

        public string LEDGER
        {
            get;
            set;
        }
        public decimal DEBIT
        {
            get;
            set;
        }
        public decimal CREDIT
        {
            get;
            set;
        }
    }
}
