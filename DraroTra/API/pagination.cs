/*
 * Holds the current page number and the total page count for a paged result.
 */
namespace DraroTra.API
{
    public class pagination
    {
        public int page { get; set; }
        public int totalPageCount { get; set; }
    }
}
