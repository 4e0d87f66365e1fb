/*
 * Holds an objid with its segOff, segLen and copy values; inside StorNext this name hides
 * System.Object.
 */
namespace StorNext
{
    public class Object
    {
        public string objid { get; set; }
        public int segOff { get; set; }
        public int segLen { get; set; }
        public int copy { get; set; }
    }
}
