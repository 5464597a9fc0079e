/*
 * Holds one currency record as public settable properties, with a static list for a shared
 * collection of them. The constructor creates only the UDF list, and this type has no
 * language-name list. The bool formatting flags default to false and DECIMALPLACES to 0 until set.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using BeltaTix.UDF;
namespace BeltaTix.Masters
{
    public class Currency
    {
        /// <summary>
        /// Null until a caller assigns a list.
        /// </summary>
        public static List<Currency> Currencies;
        #region Fields (9)

        public int ALTERID { get; set; }
        public int DECIMALPLACES { get; set; }
        public int DECIMALPLACESFORPRINTING { get; set; }
        public string DECIMALSYMBOL { get; set; }
        public string EXPANDEDSYMBOL { get; set; }
        public bool HASSPACE { get; set; }
        public bool INMILLIONS { get; set; }
        public bool ISSUFFIX { get; set; }
        public string MAILINGNAME { get; set; }

        #endregion Fields

        #region Constructors (1)

        public Currency()
        {
            UDFLIST = new List<UDFValue>();
        }

        #endregion Constructors
        public string NAME { get; set; }
        

        public string GUID { get; set; }

        public string ORIGINALNAME { get; set; }


        public List<UDFValue> UDFLIST { get; set; }
    }
}
