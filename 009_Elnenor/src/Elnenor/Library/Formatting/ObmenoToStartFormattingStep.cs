/*
 * Formatting step that resets the remaining text to the whole input string, so later steps parse
 * from the beginning again. It produces no data and no output text.
 */
namespace Elnenor.Library.Formatting
{
    public class ObmenoToStartFormattingStep : MtsFormattingStep
    {
        public ObmenoToStartFormattingStep()
            : base(MtsFormattingStepType.ToStart) { }

        internal override string GenerateDataString(object data)
        {
            return null;
        }

        internal override object ExtractData(string wholeString, ref string dataString)
        {
            dataString = wholeString;
            Completed = true;
            LastExtractedData = null;
            return null;
        }
    }
}
