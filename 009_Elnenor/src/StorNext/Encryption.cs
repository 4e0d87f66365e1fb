/*
 * Holds one summary string for an encryption entry of a file.
 */
namespace StorNext
{
    public class Encryption
    {
        public string summary { get; set; }
    }
}
