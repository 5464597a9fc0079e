/*
 * Plain data holders with public get/set properties and no logic of their own. They hold
 * connection and scheduling values as strings, on/off flags paired with time and status strings, a
 * stock record keyed by company, item and godown, and a single token string.
 */
using System;

namespace DraroTra.API
{
    public class settings
    {
        public string TALLY_IP { get; set; }
        /// <summary>
        /// The port is a string, so no numeric range is enforced here; any text, including empty or
        /// null, can be stored.
        /// </summary>
        public string TALLY_PORT { get; set; }

        public string FREQUENCY { get; set; }
        public string RANGE { get; set; }
        public string PRODUCT_FILTER { get; set; }
    }

    public class workflow
    {
        public bool POST_SKU { get; set; }
        public bool POST_CUSTOMER { get; set; }
        public bool POST_INVOICE { get; set; }
        public bool GET_ORDER { get; set; }
        public bool GET_PAYMENT { get; set; }
        public bool POST_OUTSTANDING { get; set; }
        public bool POST_STOCK { get; set; }
        /// <summary>
        /// The time and status values are plain strings with no format or allowed values enforced
        /// by this class.
        /// </summary>
        public string PROCESS_CUSTOMER_TIME { get; set; }
        public string PROCESS_CUSTOMER_STATUS { get; set; }
        public string PROCESS_ITEM_TIME { get; set; }
        public string PROCESS_ITEM_STATUS { get; set; }
        public string PROCESS_API_TIME { get; set; }
        public string PROCESS_API_STATUS { get; set; }
    }

    public class stock
    {
        public DateTime timestamp { get; set; }
        public string companyId { get; set; }
        public string itemId { get; set; }
        public string godown { get; set; }
        /// <summary>
        /// Decimal keeps fractional quantities and money amounts without binary floating-point
        /// rounding.
        /// </summary>
        public decimal qty { get; set; }
        public decimal amount { get; set; }
    }

    public class refreshTokenApi
    {
        public string token { get; set; }
    }
}
