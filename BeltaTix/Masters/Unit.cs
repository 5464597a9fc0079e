/*
 * Holds one unit record as public settable properties, with a static list for a shared collection
 * of them. The constructor creates only the UDF list, and this type has no language-name list.
 * Numeric properties such as DECIMALPLACES and CONVERSION start at 0.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using BeltaTix.UDF;

namespace BeltaTix.Masters
{
    public class Unit
    {
        /// <summary>
        /// Null until a caller assigns a list.
        /// </summary>
        public static List<Unit> Units;
        #region Fields (9)

        public int ALTERID { get; set; }
        public int DECIMALPLACES { get; set; }
        public bool ISSIMPLEUNIT { get; set; }
        public string MASTERID { get; set; }
        public string ORIGINALNAME { get; set; }
        public string RESERVEDNAME { get; set; }
        public string ADDITIONALUNITS { get; set; }
        public string BASEUNITS { get; set; }
        public decimal CONVERSION { get; set; }

        #endregion Fields

        #region Constructors (1)

        public Unit()
        {
            UDFLIST = new List<UDFValue>();
        }

        #endregion Constructors

        public string NAME { get; set; }

        public string GUID { get; set; }

        public List<UDFValue> UDFLIST{ get; set; }
    }
}
