/*
 * Flat row type for a cost-allocation report: each row carries ledger, voucher number, date, two
 * category/cost-centre pairs and a decimal amount, and the rows are collected in a static list.
 */
using System.Collections.Generic;

namespace BeltaTix.Reports
{
    public class CostAllocatorReport
    {
        /// <summary>
        /// One list shared by all code. Nothing here creates it, so it is null until assigned.
        /// </summary>
        public static List<CostAllocatorReport> ReportCostAllocator;

        public string LEDGER
        {
            get;
            set;
        }
        public string VCHNO
        {
            get;
            set;
        }
        /// <summary>
        /// Kept as text, not DateTime, so no parsing or date validation happens here.
        /// </summary>
        public string DATE
        {
            get;
            set;
        }
        public string CATEGORY1
        {
            get;
            set;
        }
        public string COSTCENTRE1
        {
            get;
            set;
        }
        public string CATEGORY2
        {
            get;
            set;
        }
        public string COSTCENTRE2
        {
            get;
            set;
        }
        /// <summary>
        /// A plain decimal, not a TallyAmount, so it holds no currency or rate.
        /// </summary>
        public decimal AMOUNT
        {
            get;
            set;
        }
    }

}
