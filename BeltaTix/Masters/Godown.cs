/*
 * Holds one godown record as public settable properties, with a static list for a shared
 * collection of them. A new instance starts with empty language-name and UDF lists. Flags such as
 * HASNOSTOCK default to false and strings to null.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using BeltaTix.UDF;
namespace BeltaTix.Masters
{
    public class Godown
    {
        /// <summary>
        /// Null until a caller assigns a list.
        /// </summary>
        public static List<Godown> Godowns;
        #region Fields (9)

        public int ALTERID { get; set; }
        public string MASTERID { get; set; }
        public string JOBNAME { get; set; }
        public List<LanguageName> LANGUAGENAMES { get; set; }
        public string PARENT { get; set; }
        public bool HASNOSPACE { get; set; }
        public bool HASNOSTOCK { get; set; }
        public bool ISEXTERNAL { get; set; }
        public bool ISINTERNAL { get; set; }

        #endregion Fields

        #region Constructors (1)

        public Godown()
        {
            LANGUAGENAMES = new List<LanguageName>();
            UDFLIST = new List<UDFValue>();
        }

        #endregion Constructors
        public string NAME { get; set; }

        public string GUID { get; set; }

        public List<UDFValue> UDFLIST { get; set; }
    }
}
