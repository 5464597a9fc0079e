/*
 * Rate value pairing a unit string with a nested TallyAmount, which stays null until assigned.
 */
namespace BeltaTix.Utils
{
    public class TallyRate
    {
        public string UOM { get; set; }
        public TallyAmount Rate { get; set; }
    }
}
