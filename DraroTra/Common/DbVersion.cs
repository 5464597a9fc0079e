/*
 * Pairs an integer version number with a script string; no behavior.
 */
namespace DraroTra.Common
{
    public class DbVersion
    {
        public int VersionNo { get; set; }
        public string Script { get; set; }
    }
}
