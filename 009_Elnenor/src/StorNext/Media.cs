/*
 * Holds a mediaId together with a copy number.
 */
namespace StorNext
{
    public class Media
    {
        public string mediaId { get; set; }
        public int copy { get; set; }
    }
}
