/*
 * Allocates an amount to one category and splits it over cost centres through
 * COSTCENTREALLOCATIONSLIST. Instances sit in the CATEGORYALLOCATIONSLIST of both LedgerEntry and
 * InventoryEntry.
 */
using System.Collections.Generic;

namespace BeltaTix.Transactions
{
    public class CategoryAllocation
    {
        /// <summary>
        /// Both lists start empty, not null, so items can be added straight away.
        /// </summary>
        public CategoryAllocation()
        {
            COSTCENTREALLOCATIONSLIST = new List<CostCentreAllocation>();
            UDFLIST = new List<BeltaTix.UDF.UDFValue>();
        }
        public string CATEGORY
        {
            get;
            set;
        }
       /// <summary>
       /// Defaults to false when not set.
       /// </summary>
       public bool ISDEEMEDPOSITIVE
        {
            get;
            set;
        }
       public List<CostCentreAllocation> COSTCENTREALLOCATIONSLIST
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
