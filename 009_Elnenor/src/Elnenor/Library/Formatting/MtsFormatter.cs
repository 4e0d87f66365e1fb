using System;
using System.Text.RegularExpressions;

namespace Elnenor.Library.Formatting
{
    /// <summary>
    /// MtsFormatter is the base class for all Formatter classes. It handles all string extraction operations.
    /// </summary>
    public abstract class MtsFormatter
    {
        private MtsFormattingStep m_OwnerStep;

        private string m_DefaultFormat;

        /// <summary>
        /// Initializes a new instance of the MtsFormatter class with the given owner step.
        /// </summary>
        /// <param name="ownerStep">The owning Formatting Step.</param>
        internal MtsFormatter(MtsFormattingStep ownerStep)
        {
            m_OwnerStep = ownerStep;
        }

        protected internal MtsFormattingStep OwnerStep
        {
            get { return m_OwnerStep; }
        }

        /// <summary>
        /// Gets the default formatting string that is used by all.
        /// </summary>
        public string DefaultFormat
        {
            get { return m_DefaultFormat; }
            protected set { m_DefaultFormat = value; }
        }

        /// <summary>
        /// Parses the specified String object into an object.
        /// </summary>
        /// <param name="valueString">The string that will be parsed.</param>
        /// <returns>The parsed object.</returns>
        internal abstract object Parse(string valueString);

        /// <summary>
        /// Converts the given object to String using the Owner Step's <see cref="MtsFormattingStep.FormatString"/> settings.
        /// </summary>
        /// <param name="val">The object that to be converted.</param>
        /// <returns>String representation of the supplied object.</returns>
        internal abstract string Format(object val);

        /// <summary>
        /// Extracts a <see cref="String"/> from a <see cref="String"/> using <see cref="MtsFormattingStep"/> data.
        /// </summary>
        /// <param name="dataString">The string that to be extracted from.</param>
        /// <returns>A <see cref="String"/> that has been extracted from <paramref name="dataString"/> using <see cref="MtsFormattingStep"/> settings.</returns>
        internal virtual string ExtractString(string dataString, out int datStart, out int datEnd)
        {
            // Both outs start at -1 so a caller can tell that nothing was matched, whether the
            // input was empty, the method is not handled here, or an exception was swallowed
            // below.
            datStart = -1;
            datEnd = -1;

            if (string.IsNullOrEmpty(dataString))
            {
                return null;
            }

            try
            {
                // Only FixedLength, VariableLength and Regex are handled. ConcatenateValues and
                // any other value fall through and return null.
                switch (OwnerStep.ExtractionMethod)
                {
                    case MtsStringExtractionMethod.FixedLength:
                        return ExtractFixedLengthString(dataString, out datStart, out datEnd);
                    case MtsStringExtractionMethod.VariableLength:
                        return ExtractVarLengthString(dataString, out datStart, out datEnd);
                    case MtsStringExtractionMethod.Regex:
                        return ExtractWithRegex(dataString, out datStart, out datEnd);
                }
            }
            catch { }

            // Reached for unhandled extraction methods and after any exception in the extractors.
            // The outs then keep whatever values they had at that point.
            return null;
        }

        /// <summary>
        /// Extracts a fixed length <see cref="String"/> from a <see cref="String"/>.
        /// </summary>
        /// <param name="dataString">The string that to be extracted from.</param>
        /// <returns>A fixed length extraction which is the first <see cref="MtsFormattingStep.DataLength"/> characters of the <paramref name="dataString"/>.</returns>
        protected string ExtractFixedLengthString(string dataString, out int datStart, out int datEnd)
        {
            datStart = -1;
            datEnd = -1;

            // DataLength is never negative because its setter clamps to 0. Zero means no
            // fixed-length extraction, so the result is null.
            if (OwnerStep.DataLength < 1)
            {
                return null;
            }

            // Takes the first DataLength characters, and datEnd is the index of the last one
            // taken. Example: DataLength 4 on "AB12_x" gives "AB12" with datEnd 3. A shorter input
            // is returned whole. datStart stays -1 in both cases.
            if (dataString.Length >= OwnerStep.DataLength)
            {
                datEnd = OwnerStep.DataLength - 1;
                return dataString.Substring(0, OwnerStep.DataLength);
            }
            else
            {
                datEnd = dataString.Length - 1;
                return dataString;
            }
        }

        /// <summary>
        /// Extracts a variable length <see cref="String"/> from the beginning of a <see cref="String"/>.
        /// </summary>
        /// <param name="dataString">The string that to be extracted from.</param>
        /// <returns>A variable length extraction from the beginning of the <paramref name="dataString"/> using <see cref="MtsFormattingStep.Seperators"/>,
        /// <see cref="MtsFormattingStep.MinLengthRestriction"/> and <see cref="MtsFormattingStep.MaxLengthRestriction"/> settings.</returns>
        protected string ExtractVarLengthString(string dataString, out int datStart, out int datEnd)
        {
            datStart = -1;
            datEnd = -1;

            try
            {
                int index = -1;
                int splitterIndex = -1;
                int searchStart = 0;

                // With a minimum length, the separator search starts at MinLength, so separators
                // inside the first MinLength characters are ignored. The start is clamped to the
                // string length because IndexOf throws on a start index past the end.
                if (OwnerStep.MinLengthRestriction)
                {
                    if (OwnerStep.MinLength <= dataString.Length)
                    {
                        searchStart = OwnerStep.MinLength;
                    }
                    else
                    {
                        searchStart = dataString.Length;
                    }
                }

                // Separators are tried in list order and the first one found anywhere wins, not
                // the earliest one in the text. Example: separators {"_", "-"} on "ab-cd_e" match
                // "_" at index 5 and extract "ab-cd".
                for (int i = 0; i < OwnerStep.Seperators.Count; i++)
                {
                    index = dataString.IndexOf(OwnerStep.Seperators[i], searchStart);
                    if (index >= 0)
                    {
                        splitterIndex = i;
                        break;
                    }
                }

                // When no separator is found, the whole string is taken.
                if (index < 0)
                {
                    index = dataString.Length;
                    datEnd = dataString.Length - 1;
                }
                else
                {
                    // datEnd covers the whole separator, but the returned text does not include
                    // it. Example: "--" found at index 2 gives the text "ab" and datEnd 3.
                    datEnd = index;
                }

                if (splitterIndex != -1)
                {
                    datEnd = datEnd + (OwnerStep.Seperators[splitterIndex].Length - 1);
                }

                string extr = dataString.Substring(0, index);

                // MaxLength only shortens the returned text. datEnd still points at the end of the
                // separator.
                if (OwnerStep.MaxLengthRestriction && extr.Length > OwnerStep.MaxLength)
                {
                    extr = dataString.Substring(0, OwnerStep.MaxLength);
                }

                return extr;
            }
            catch { }
            return null;
        }

        protected string ExtractWithRegex(string dataString, out int datStart, out int datEnd)
        {
            datStart = -1;
            datEnd = -1;

            try
            {
                // A null or invalid pattern makes Regex throw. The catch below turns that into
                // null with both outs at -1.
                System.Text.RegularExpressions.Match m = Regex.Match(dataString, OwnerStep.RegExString);

                if (!m.Success)
                {
                    return null;
                }

                // Only regex extraction reports a start position, because a match need not begin
                // at index 0.
                datStart = m.Index;
                datEnd = m.Index + m.Length - 1;

                return m.Value;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Maps each data type to its formatter. An unknown type yields null.
        /// </summary>
        internal static MtsFormatter CreateFormatter(MtsFormattingDataType datType, MtsFormattingStep ownerStep)
        {
            switch (datType)
            {
                case MtsFormattingDataType.Text:
                    return new MtsTextFormatter(ownerStep);
                case MtsFormattingDataType.DateTime:
                    return new ObmenoDateFormatter(ownerStep);
               case MtsFormattingDataType.Time:
                    return new ObmenoTimeFormatter(ownerStep);
               case MtsFormattingDataType.Number:
                   return new MtsNumberFormatter(ownerStep);
               case MtsFormattingDataType.Boolean:
                   return new ObmenoBoolFormatter(ownerStep);
                default:
                    return null;
            }
        }
    }
}
