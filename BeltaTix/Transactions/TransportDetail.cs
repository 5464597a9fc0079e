/*
 * Holds one transport record of an e-way bill: document date and number, transport mode, vehicle
 * number and type, and a flag, held in EwayBillDetail.TRANSPORTDETAILSLIST.
 */
using System;

namespace BeltaTix.Transactions
{
    public class TransportDetail
    {
        /// <summary>
        /// Defaults to DateTime.MinValue when not set.
        /// </summary>
        public DateTime DOCUMENTDATE
        {
            get;
            set;
        }
        public string TRANSPORTMODE
        {
            get;
            set;
        }
        public string VEHICLENUMBER
        {
            get;
            set;
        }
        public string DOCUMENTNUMBER
        {
            get;
            set;
        }
        public string VEHICLETYPE
        {
            get;
            set;
        }
        /// <summary>
        /// Plain bool, defaulting to false.
        /// </summary>
        public bool IGNOREVEHICLENOVALIDATION
        {
            get;
            set;
        }
    }
}
