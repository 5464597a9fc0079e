/*
 * Holds one batch or godown allocation of an inventory line: names, manufacture date, order
 * fields, amounts and actual versus billed quantities. InventoryEntry.BATCHALLOCATIONSLIST holds
 * these, and CollectionMapping ties that name to "BATCHALLOCATIONS.LIST".
 */
using System;
using System.Collections.Generic;
using BeltaTix.Utils;

namespace BeltaTix.Transactions
{
    public class BatchAllocation
    {
        /// <summary>
        /// Only the UDF list is created. The amount and quantity objects stay null until assigned.
        /// </summary>
        public BatchAllocation()
        {
            UDFLIST = new List<BeltaTix.UDF.UDFValue>();
        }
        public string GODOWNNAME
        {
            get;
            set;
        }
        public string BATCHNAME
        {
            get;
            set;
        }
        public string DESTINATIONGODOWNNAME
        {
            get;
            set;
        }
        /// <summary>
        /// An unset DateTime reads as DateTime.MinValue, so no date and MinValue look the same.
        /// </summary>
        public DateTime MFDON
        {
            get;
            set;
        }
        /// <summary>
        /// Kept as strings, so EXPIRYPERIOD and ORDERDUEDATE are stored exactly as given, with no
        /// date arithmetic.
        /// </summary>
        public string EXPIRYPERIOD
        {
            get;
            set;
        }
        public string INDENTNO
        {
            get;
            set;
        }
        public string ORDERNO
        {
            get;
            set;
        }
        public string ORDERDUEDATE
        {
            get;
            set;
        }
        public string TRACKINGNUMBER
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
        /// ACTUALQTY and BILLEDQTY are independent objects, and nothing here keeps them equal or
        /// ordered.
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
        public List<BeltaTix.UDF.UDFValue> UDFLIST
        {
            get;
            set;
        }
    }
}
