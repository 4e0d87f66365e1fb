/*
 * Holds the string tokens for search comparison operators, such as != for Not.
 */
namespace Elnenor.Library
{
    public static class MtsSearchOperators
    {
        public static string Equal =  "=";
        public static string GreaterThan = ">";
        public static string LessThan = "<";
        public static string Between = "-";
        public static string Not = "!=";
    }
}
