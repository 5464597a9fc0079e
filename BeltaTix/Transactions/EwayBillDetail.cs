/*
 * Holds the details of one e-way bill on a voucher: consignor and consignee names, states and pin
 * codes, bill number and a list of transport details. Voucher.EWAYBILLDETAILSLIST holds these.
 */
using System.Collections.Generic;

namespace BeltaTix.Transactions
{
    public class EwayBillDetail
    {
        /// <summary>
        /// Creates only the transport list. Unlike most siblings, this class has no UDFLIST.
        /// </summary>
        public EwayBillDetail()
        {
            TRANSPORTDETAILSLIST = new List<TransportDetail>();
        }
        public string CONSIGNEESTATENAME
        {
            get;
            set;
        }
        /// <summary>
        /// Pin codes are strings, so leading zeros are kept as given.
        /// </summary>
        public string CONSIGNEEPINCODE
        {
            get;
            set;
        }
        public string BILLNUMBER
        {
            get;
            set;
        }
        public string SUBTYPE
        {
            get;
            set;
        }
        public string CONSIGNORNAME
        {
            get;
            set;
        }
        public string CONSIGNORPINCODE
        {
            get;
            set;
        }
        public string CONSIGNORSTATENAME
        {
            get;
            set;
        }
        public string CONSIGNEENAME
        {
            get;
            set;
        }
        /// <summary>
        /// Stored as a string, whereas TransportDetail.IGNOREVEHICLENOVALIDATION is a bool.
        /// </summary>
        public string IGNOREGSTINVALIDATION
        {
            get;
            set;
        }
        /// <summary>
        /// CollectionMapping pairs this name with "TRANSPORTDETAILS.LIST" and TransportDetail.
        /// </summary>
        public List<TransportDetail> TRANSPORTDETAILSLIST
        {
            get;
            set;
        }
    }
}
