/*
 * Stores one voucher type's settings as public settable properties, with a static list for a
 * shared collection that is null until a caller assigns it. The properties sit in two blocks
 * around the constructor, but the split changes nothing, since all of them are ordinary
 * auto-properties. The constructor creates only the language-name and UDF lists, both empty;
 * everything else keeps its type's default.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using BeltaTix.UDF;
namespace BeltaTix.Masters
{
    public class VoucherType
    {
        public static List<VoucherType> VoucherTypes;
        #region Fields (30)
        public bool ALLOWCONSUMPTION { get; set; }
        public bool ASMFGJRNL { get; set; }
        /// <summary>
        /// BEGINNINGNUMBER is a decimal while LASTNUMBER is a string, so relating one to the other
        /// needs a conversion.
        /// </summary>
        public decimal BEGINNINGNUMBER { get; set; }
        public string CONTRACONTRA { get; set; }
        public string CREDITCSTCTR { get; set; }
        public string CNOTECONTRA { get; set; }
        public string DEBITCSTCTR { get; set; }
        public string DNOTECONTRA { get; set; }
        /// <summary>
        /// EFFECTIVEDATE is a bool, not a date value.
        /// </summary>
        public bool EFFECTIVEDATE { get; set; }
        public bool FORMALRECEIPT { get; set; }
        public List<LanguageName> LANGUAGENAMES { get; set; }
        public string JOURNALCONTRA { get; set; }
        public string LASTNUMBER { get; set; }
        public bool MULTINARRATION { get; set; }
        public string NUMBERINGMETHOD { get; set; }
        public string PAYMENTCONTRA { get; set; }
        /// <summary>
        /// PREVENTDUPLICATES and PREFILLZERO are flags only; no numbering logic in this class acts
        /// on them.
        /// </summary>
        public bool PREVENTDUPLICATES { get; set; }
        public bool PREFILLZERO { get; set; }
        public string PREVIOUSGODOWN { get; set; }
        public string PREVIOUSPURCHASE { get; set; }
        public string PREVIOUSSALES { get; set; }
        public string PREVNARRATION { get; set; }
        public bool PRINTAFTERSAVE { get; set; }
        public string PURCHASECONTRA { get; set; }
        public string RECEIPTCONTRA { get; set; }
        public string SALESCONTRA { get; set; }
        public decimal SORTPOSITION { get; set; }
        public bool USEFOREXCISE { get; set; }
        public bool USEFOREXCISETRADERINVOICE { get; set; }
        public bool USEFORJOBWORK { get; set; }

        #endregion Fields
        #region Constructors (1)

        public VoucherType()
        {
            LANGUAGENAMES = new List<LanguageName>();
            UDFLIST = new List<UDFValue>();
        }

        #endregion Constructors
        public string EXCISEUNITNAME { get; set; }

        public string GUID { get; set; }

        public bool ISDEEMEDPOSITIVE { get; set; }

        public bool ISFORJOBWORKIN { get; set; }

        public bool ISOPTIONAL { get; set; }

        public bool ISTAXINVOICE { get; set; }

        public bool USEFORPOSINVOICE { get; set; }

        public int ALTERID { get; set; }

        public string MASTERID { get; set; }

        public string PARENT { get; set; }

        public string VCHPRINTDECL { get; set; }

        public List<UDFValue> UDFLIST { get; set; }

        public string NAME { get; set; }

        public string RESERVEDNAME { get; set; }

        /// <summary>
        /// COMMONNARRATION sits beside MULTINARRATION with nothing here tying the two together, so
        /// both can be true at once.
        /// </summary>
        public bool COMMONNARRATION { get; set; }

        public string MAILINGNAME { get; set; }

        public bool AFFECTSSTOCK { get; set; }
    }
}
