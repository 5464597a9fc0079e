/*
 * Defines the group record and the LanguageName type that most master records in this namespace
 * use for per-language names. A group is a flat set of settable properties plus a static list for
 * a shared collection. Its constructor creates its two lists empty, so callers can add to them
 * without a null check.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using BeltaTix.UDF;
namespace BeltaTix.Masters
{
    public class Group
    {
        /// <summary>
        /// Null until a caller assigns it, unlike Ledger.Ledgers, which starts as an empty list.
        /// </summary>
        public static List<Group> Groups;
        #region Fields (23)

        public int ALTERID { get; set; }
        public bool AFFECTSGROSSPROFIT { get; set; }
        public bool AFFECTSSTOCK { get; set; }
        public string ADDLALLOCTYPE { get; set; }
        public bool BASICGROUPISCALCULABLE { get; set; }
        public bool ISADDABLE { get; set; }
        public bool ISBILLWISEON { get; set; }
        public bool ISCONDENSED { get; set; }
        public bool ISCOSTCENTRESON { get; set; }
        public bool ISDEEMEDPOSITIVE { get; set; }
        public bool ISGROUPFORLOANPYMNT { get; set; }
        public bool ISGROUPFORLOANRCPT { get; set; }
        public bool ISREVENUE { get; set; }
        public bool ISSUBLEDGER { get; set; }
        public List<LanguageName> LANGUAGENAMES { get; set; }
        public string MASTERID { get; set; }
        public string NAME { get; set; }
        public string PARENT { get; set; }
        public string RESERVEDNAME { get; set; }
        public bool SORTPOSITION { get; set; }
        public bool TRACKNEGATIVEBALANCES { get; set; }
        public string GRPDEBITPARENT { get; set; }
        public string GRPCREDITPARENT { get; set; }

        #endregion Fields

        #region Constructors (1)

        public Group()
        {
            LANGUAGENAMES = new List<LanguageName>();
            UDFLIST = new List<UDFValue>();
        }

        #endregion Constructors

        public string GUID { get; set; }
        public List<UDFValue> UDFLIST { get; set; }
    }

    /// <summary>
    /// Pairs a language identifier with the names recorded under it. NAMES starts empty, while
    /// LANGUAGEID stays null until set.
    /// </summary>
    public class LanguageName
    {

        #region Fields (2)

        public string LANGUAGEID { get; set; }
        public List<string> NAMES { get; set; }

        #endregion Fields

        #region Constructors (1)

        public LanguageName()
        {
            NAMES = new List<string>();
        }

        #endregion Constructors
    }
}
