/*
 * Extraction step that consumes the next token recognised by its formatter and discards it, so
 * later steps parse the remaining text. It produces no value when extracting and no text when
 * generating.
 */
using System.Collections.Generic;

namespace Elnenor.Library.Formatting
{
    public class ObmenoBulkFormattingStep : MtsFormattingStep
    {
        public ObmenoBulkFormattingStep()
            : base(MtsFormattingStepType.Bulk, MtsFormattingDataType.Text)
        {
        }

        internal override string GenerateDataString(object data)
        {
            return null;
        }

        internal override object ExtractData(string wholeString, ref string dataString)
        {
            int datStart, datEnd;
            string str = Formatter.ExtractString(dataString, out datStart, out datEnd);

            // Only when the formatter matched, the span from datStart to datEnd is removed. For
            // example, datStart 2 and datEnd 5 becomes a removal of 4 characters at index 2. A
            // start of -1 or 0 removes datEnd + 1 characters from the front.
            if (datEnd > -1)
            {
                int remStart = datStart > 0 ? datStart : 0;
                
                if (remStart > 0)
                {
                    datEnd -= datStart;
                }

                dataString = dataString.Remove(remStart, datEnd + 1);
            }
            // The step completes even when nothing matched, and it leaves no data for other steps
            // to read.
            Completed = true;
            LastExtractedData = null;
            return null;
        }
    }
}
