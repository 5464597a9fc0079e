/*
 * Holds one user-defined field as a name, a data type string and a value string, with a child list
 * of the same type. UDFValue lists hang off most transaction classes and off each UDFValue itself.
 */
using System.Collections.Generic;
using BeltaTix.Utils;

namespace BeltaTix.UDF
{
    public class UDFValue
    {
        /// <summary>
        /// Each instance creates only its own empty child list, so building one value does not
        /// recurse. Nesting depth grows only as children are added.
        /// </summary>
        public UDFValue()
        {
            UDFLIST = new List<UDFValue>();
        }
        public string UDFNAME
        {
            get;
            set;
        }
        public string DATATYPE
        {
            get;
            set;
        }
        /// <summary>
        /// Always text, whatever DATATYPE says; no conversion happens here.
        /// </summary>
        public string VALUE
        {
            get;
            set;
        }
        public List<UDFValue> UDFLIST
        {
            get;
            set;
        }
    }
}
