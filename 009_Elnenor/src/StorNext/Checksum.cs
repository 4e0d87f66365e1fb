/*
 * Holds one summary string for a checksum entry of a file.
 */
namespace StorNext
{
    public class Checksum
    {
        public string summary { get; set; }
    }
}
