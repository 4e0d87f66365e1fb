using System;
using System.Globalization;

namespace Elnenor.Library.Formatting
{
    /// <summary>
    /// Text values: they are read as they are and written with the step's format string, where
    /// {0} stands for the value (no format string writes the value alone).
    /// </summary>
    class MtsTextFormatter : MtsFormatter
    {
        public MtsTextFormatter(MtsFormattingStep ownerStep)
            : base(ownerStep)
        {
            DefaultFormat = string.Empty;
        }

        internal override object Parse(string valueString)
        {
            return string.IsNullOrEmpty(valueString) ? null : valueString;
        }

        internal override string Format(object val)
        {
            if (val == null) return null;
            string format = OwnerStep.FormatString;
            if (string.IsNullOrEmpty(format) || format.IndexOf("{0", StringComparison.Ordinal) < 0)
                return val.ToString();
            return string.Format(CultureInfo.CurrentCulture, format, val);
        }
    }

    /// <summary>
    /// Number values: read as an integer when they are one, else as a decimal number; written
    /// with the step's numeric format string ("000" pads to three digits).
    /// </summary>
    class MtsNumberFormatter : MtsFormatter
    {
        public MtsNumberFormatter(MtsFormattingStep ownerStep)
            : base(ownerStep)
        {
            DefaultFormat = string.Empty;
        }

        internal override object Parse(string valueString)
        {
            if (string.IsNullOrEmpty(valueString)) return null;
            string s = valueString.Trim();
            long l;
            if (long.TryParse(s, NumberStyles.Integer, CultureInfo.CurrentCulture, out l))
                return l;
            double d;
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out d))
                return d;
            return null;
        }

        internal override string Format(object val)
        {
            if (val == null) return null;
            try
            {
                string format = OwnerStep.FormatString;
                if (val is long || val is int || val is short || val is byte)
                    return Convert.ToInt64(val).ToString(format, CultureInfo.CurrentCulture);
                return Convert.ToDouble(val).ToString(format, CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
