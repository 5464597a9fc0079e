/*
 * Pairs an address type string with an integer master id.
 */
namespace DraroTra.Common
{
    class ReconcileMaster
    {
        public string AddressType { get; set; }
        public int MasterId { get; set; }
    }
}
