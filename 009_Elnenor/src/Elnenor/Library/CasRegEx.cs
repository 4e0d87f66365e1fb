using System.Text.RegularExpressions;

namespace Elnenor.Library
{
    /// <summary>
    /// Text checks used by search criteria, metadata values and ILM rules.
    /// </summary>
    public static class CasRegEx
    {
        private static readonly Regex s_Numeric = new Regex(@"^[+-]?\d+$");
        private static readonly Regex s_Decimal = new Regex(@"^[+-]?(\d+([.,]\d*)?|[.,]\d+)$");
        private static readonly Regex s_AlphaNumeric = new Regex(@"^[\p{L}\p{N}]+$");

        /// <summary>
        /// An optional sign and digits only, e.g. "-42".
        /// </summary>
        public static bool IsNumeric(string text)
        {
            return text != null && s_Numeric.IsMatch(text);
        }

        /// <summary>
        /// A number with an optional fraction after '.' or ',', e.g. "3.5" or "3,5".
        /// </summary>
        public static bool IsDecimal(string text)
        {
            return text != null && s_Decimal.IsMatch(text);
        }

        /// <summary>
        /// Letters and digits only, in any script.
        /// </summary>
        public static bool IsAlphaNumeric(string text)
        {
            return text != null && s_AlphaNumeric.IsMatch(text);
        }
    }
}
