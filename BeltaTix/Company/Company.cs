using System;
using System.Collections.Generic;
using System.Linq;
using BeltaTix.UDF;

namespace BeltaTix.Company
{
    /// <summary>
    /// Plain data holder with public get/set properties and no validation, so nothing stops
    /// BOOKSFROM preceding STARTFROM or any string being null or empty.
    /// </summary>
    class Company
    {
        /// <summary>
        /// Organisation name
        /// </summary>
        public string NAME { set; get; }

        /// <summary>
        /// For mailing purposes
        /// </summary>
        public string MAILINGNAME { set; get; }

        /// <summary>
        /// Year in which the organisation was started
        /// </summary>
        public DateTime STARTFROM { set; get; }

        /// <summary>
        /// Year from which the books are started
        /// </summary>
        public DateTime BOOKSFROM { set; get; }

        /// <summary>
        /// The country in which the organisation operates from
        /// </summary>
        public string COUNTRY { set; get; }

        /// <summary>
        /// The state in which the organisation operates from
        /// </summary>
        public string STATE { set; get; }

        /// <summary>
        /// The PIN in which the organisation operates from
        /// </summary>
        public string PINCODE { set; get; }

        /// <summary>
        /// The phone no
        /// </summary>
        public string PHONENO { set; get; }

        /// <summary>
        /// The mobile number
        /// </summary>
        public string MOBILENO { set; get; }

        /// <summary>
        /// The email id
        /// </summary>
        public string EMAILID { set; get; }

        /// <summary>
        /// The current currency
        /// </summary>
        public string CURRENCY { set; get; }

        /// <summary>
        /// The vatt number
        /// </summary>
        public string VATTINNUMBER { set; get; }

        /// <summary>
        /// The sales tax number
        /// </summary>
        public string SALESTAXNO { set; get; }

        /// <summary>
        /// The income tax number
        /// </summary>
        public string INCOMETAXNO { set; get; }

        /// <summary>
        /// List of user-defined fields
        /// </summary>
        public List<BeltaTix.UDF.UDFValue> UDFLIST { set; get; }

        /// <summary>
        /// STARTFROM and BOOKSFROM are left at DateTime.MinValue until set.
        /// </summary>
        public Company()
        {
            // UDFLIST starts as an empty list rather than null, so callers can add to or enumerate
            // it on a new Company without a null check; a caller can still assign null through the
            // public setter.
            this.UDFLIST = new List<UDFValue>();
        }

    }
}
