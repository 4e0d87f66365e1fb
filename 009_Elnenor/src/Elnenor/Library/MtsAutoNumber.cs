/*
 * Holds an auto-number record for a field: its current value, start value and increment.
 */
namespace Elnenor.Library
{
    public class MtsAutoNumber
    {
        public int ID { get; set; }
        public int FieldID { get; set; }
        public long Value { get; set; }
        public long StartValue { get; set; }
        public int Increment { get; set; }
    }


}
