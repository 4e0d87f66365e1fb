/*
 * Converts between text and boolean values for a formatting step. Parse accepts one-character
 * codes ("1", "0", "T", "F" in either case) or the words accepted by bool.TryParse, and returns
 * null for anything else. Format renders any value that Convert.ToBoolean accepts as "True" or
 * "False". ExtractString finds a boolean token at the very start of a longer string and reports
 * where it ends, so that the owning step can cut it off and pass it to Parse.
 */
using System;

namespace Elnenor.Library.Formatting
{
    class ObmenoBoolFormatter : MtsFormatter
    {
        public ObmenoBoolFormatter(MtsFormattingStep ownerStep)
            : base(ownerStep) 
        { }

        /// <summary>
        /// Returns a boxed bool, or null when the text is empty or is not a recognised token. For
        /// example, "t" gives true, "0" gives false, "FALSE" gives false through TryParse, and "x"
        /// or "yes" gives null.
        /// </summary>
        internal override object Parse(string dataString)
        {
            if (string.IsNullOrEmpty(dataString)) return null;
            // A single character goes only through the code checks; TryParse is used only for
            // longer strings.
            if (dataString.Length == 1)
            {
                // 1 or 0 or T or F
                if (dataString == "1" || string.Compare(dataString, "T", true) == 0)
                {
                    return true;
                }
                if (dataString == "0" || string.Compare(dataString, "F", true) == 0)
                {
                    return false;
                }
            }
            else
            {
                // parse true/false
                bool val;
                if (bool.TryParse(dataString, out val))
                {
                    return val;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for null input and for values that Convert.ToBoolean rejects, because its
        /// exception is swallowed. For example, 1 gives "True" and 0 gives "False".
        /// </summary>
        internal override string Format(object val)
        {
            if (val == null) return null;

            try
            {
                bool b = Convert.ToBoolean(val);
                return b.ToString();
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Reads only from index 0, so datStart stays -1 and datEnd is the index of the last
        /// matched character. datEnd stays -1 when nothing matches.
        /// </summary>
        internal override string ExtractString(string dataString, out int datStart, out int datEnd)
        {
            datStart = -1;
            datEnd = -1;

            if (string.IsNullOrEmpty(dataString))
            {
                return null;
            }

            try
            {
                // The first character is lowered, so a single-character match is returned in lower
                // case, for example "T" comes back as "t".
                string chrt = dataString.Substring(0, 1).ToLower();
                
                // A leading t or f counts as a one-character code only when the text does not
                // begin a full "true" or "false" word. "tx" gives "t" with datEnd 0, while "true1"
                // falls through to the word checks.
                if ((chrt == "1" || chrt == "0" || string.Compare(chrt, "t") == 0 || string.Compare(chrt, "f") == 0)
                    && !dataString.StartsWith(bool.TrueString, StringComparison.OrdinalIgnoreCase)
                    && !dataString.StartsWith(bool.FalseString, StringComparison.OrdinalIgnoreCase))
                {
                    datEnd = 0;
                    return chrt;
                }
                
                if (dataString.Length < 4)
                {
                    return null;
                }
                
                // Compared case-insensitively with "True", so "TRUE rest" returns "TRUE" with
                // datEnd 3.
                string s = dataString.Substring(0, 4);

                if (string.Compare(s, bool.TrueString, true) == 0)
                {
                    datEnd = 3;
                    return s;
                }

                if (dataString.Length < 5)
                {
                    return null;
                }

                // Compared case-insensitively with "False", so "false;" returns "false" with
                // datEnd 4.
                s = dataString.Substring(0, 5);

                if (string.Compare(s, bool.FalseString, true) == 0)
                {
                    datEnd = 4;
                    return s;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
