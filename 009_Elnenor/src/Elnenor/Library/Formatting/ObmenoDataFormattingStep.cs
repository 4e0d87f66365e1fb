/*
 * Formatting step bound to one field. When generating, it reads that field's value from an
 * object's metadata and formats it. When extracting, it either parses the next token from the
 * remaining text or joins values already extracted by other steps. Other steps read its result
 * through LastExtractedData, and its Completed and WaitingOtherSteps flags tell the template
 * whether it is finished.
 */
using System.Collections.Generic;

namespace Elnenor.Library.Formatting
{
    public class ObmenoDataFormattingStep : MtsFormattingStep
    {
        public ObmenoDataFormattingStep(CasField fld)
            : base(MtsFormattingStepType.Data)
        {
            Field = fld;
        }

        internal ObmenoDataFormattingStep()
            : base(MtsFormattingStepType.Data)
        {
        }

        internal override string GenerateDataString(object data)
        {
            // The data must be a CasObject; any other type throws an invalid-cast exception here.
            // A missing field value produces null instead of text.
            CasObject obmenoObj = (CasObject)data;
            object val = obmenoObj.Metadata.GetObject(Field.ID);
            if (val == null)
            {
                return null;
            }
            string str = Formatter.Format(val);
            return DoLengthOperations(str);
        }

        internal override object ExtractData(string wholeString, ref string dataString)
        {

            if (ExtractionMethod == MtsStringExtractionMethod.ConcatenateValues)
            {
                string strRes = null;
                for (int i = 0; i < ValueSteps.Count; i++)
                {
                    // ValueSteps holds identifiers resolved through the owning template.
                    // Identifiers that no longer resolve are removed from the list, and i is
                    // stepped back so the next entry, which moved into this slot, is not skipped.
                    MtsFormattingStep vs = OwnerTemplate.GetStep(ValueSteps[i]);
                    if (vs == null)
                    {
                        ValueSteps.RemoveAt(i);
                        i--;
                        continue;
                    }
                    // If a referenced step has neither finished nor started waiting, this step
                    // marks itself as waiting and returns null without completing.
                    if (!vs.Completed && !vs.WaitingOtherSteps)
                    {
                        WaitingOtherSteps = true;
                        return null;
                    }

                    string str = vs.LastExtractedData != null ? vs.LastExtractedData.ToString() : null;

                    if (str != null)
                    {
                        // Non-null values are joined with single spaces in list order. For
                        // example, "A" and "B" give "A B". If every value is null, the result is
                        // null.
                        strRes += (string.IsNullOrEmpty(strRes) ? str : " " + str);
                    }
                }
                Completed = true;
                WaitingOtherSteps = false;
                return strRes;
            }

            int datStart = -1, datEnd = -1;
            object output = null;
            string extractedText = Formatter.ExtractString(dataString, out datStart, out datEnd);

            if (datEnd > -1)
            {
                int remStart = datStart > 0 ? datStart : 0;
                if (remStart > 0)
                {
                    datEnd -= datStart;
                }
                // The matched text is cut from the remaining string before parsing, so the text is
                // consumed even when Parse returns null.
                dataString = dataString.Remove(remStart, datEnd + 1);
                output = Formatter.Parse(extractedText);
            }

            // Completed is set even when no token matched; in that case the result stored for
            // other steps is null.
            Completed = true;
            LastExtractedData = output;
            return output;
        }
    }
}
