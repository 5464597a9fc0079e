/*
 * Groups employee entries under one category for a voucher, forming the top of the chain
 * CategoryEntry, then EmployeeEntry, then PayheadAllocation. Voucher.CATEGORYENTRYLIST holds
 * these.
 */
using System.Collections.Generic;

namespace BeltaTix.Transactions
{
    public class CategoryEntry
    {
        /// <summary>
        /// Starts the employee and UDF lists empty so callers can add to them without a null check.
        /// </summary>
        public CategoryEntry()
        {
            EMPLOYEEENTRIESLIST = new List<EmployeeEntry>();
            UDFLIST = new List<BeltaTix.UDF.UDFValue>();
        }
        public string CATEGORY
        {
            get;
            set;
        }
        public List<EmployeeEntry> EMPLOYEEENTRIESLIST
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
