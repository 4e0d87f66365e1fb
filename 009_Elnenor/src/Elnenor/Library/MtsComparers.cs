/*
 * Null-aware comparers for sorting loosely typed values, where each class handles one value kind:
 * booleans, dates, decimals, doubles, strings and natural-order strings. Every object-based
 * Compare runs the same guard first. It treats null and DBNull.Value as equal to each other and
 * smaller than any real value, so empty cells sort first in ascending order. Only after that guard
 * is the value converted or cast to the comparer's own type. The natural-order comparers pass
 * strings to the Windows shell function StrCmpLogicalW.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;

namespace Elnenor.Library
{
    /// <summary>
    /// Orders false before true, after any null or DBNull value.
    /// </summary>
    internal class MtsBooleanComparer : IComparer
    {
        #region IComparer Members
        public int Compare(object x, object y)
        {
            // Shared null guard: (null, DBNull) gives 0, (null, true) gives -1, and (true, DBNull)
            // gives 1; the two checks below are reached only when exactly one side is empty.
            if ((x == null) || (x == DBNull.Value))
            {
                if ((y == null) || (y == DBNull.Value))
                {
                    return 0;
                }
            }
            if ((x == null) || (x == DBNull.Value))
            {
                return -1;
            }
            if ((y == null) || (y == DBNull.Value))
            {
                return 1;
            }

            // Convert.ToBoolean accepts bools, numbers and the strings "True"/"False", so mixed
            // input types can be compared; other values make it throw.
            bool xBool = Convert.ToBoolean(x);
            bool yBool = Convert.ToBoolean(y);
            if (xBool == yBool)
            {
                return 0;
            }
            // The values differ here, so x being false means it sorts first.
            if (xBool == false)
            {
                return -1;
            }

            return 1;
        }

        #endregion
    }

    /// <summary>
    /// Compares date values, accepting either DateTime or CasTimeCode on each side.
    /// </summary>
    internal class MtsDateTimeComparer : IComparer
    {
        #region IComparer Members
        public int Compare(object x, object y)
        {
            if ((x == null) || (x == DBNull.Value))
            {
                if ((y == null) || (y == DBNull.Value))
                {
                    return 0;
                }
            }
            if ((x == null) || (x == DBNull.Value))
            {
                return -1;
            }
            if ((y == null) || (y == DBNull.Value))
            {
                return 1;
            }
            // A CasTimeCode is first converted through its own ToDateTime(null) so that both sides
            // can be compared as DateTime.
            if (x is CasTimeCode)
            {
                x = ((CasTimeCode)x).ToDateTime(null);
            }
            if (y is CasTimeCode)
            {
                y = ((CasTimeCode)y).ToDateTime(null);
            }
            // Any value that is neither null, DBNull, DateTime nor CasTimeCode makes this cast
            // throw InvalidCastException.
            return DateTime.Compare((DateTime)x, (DateTime)y);
        }

        #endregion
    }

    internal class MtsDecimalComparer : IComparer
    {
        #region IComparer Members
        public int Compare(object x, object y)
        {
            if ((x == null) || (x == DBNull.Value))
            {
                if ((y == null) || (y == DBNull.Value))
                {
                    return 0;
                }
            }
            if ((x == null) || (x == DBNull.Value))
            {
                return -1;
            }
            if ((y == null) || (y == DBNull.Value))
            {
                return 1;
            }

            // Both sides are converted with Convert.ToDecimal, so an int on one side and a string
            // such as "2.5" on the other still compare numerically.
            return decimal.Compare(Convert.ToDecimal(x), Convert.ToDecimal(y));
        }

        #endregion
    }

    /// <summary>
    /// Compares any numeric-convertible values as doubles, returning only -1, 0 or 1.
    /// </summary>
    internal class MtsNumberComparer : IComparer
    {
        #region IComparer Members
        public int Compare(object x, object y)
        {
            if ((x == null) || (x == DBNull.Value))
            {
                if ((y == null) || (y == DBNull.Value))
                {
                    return 0;
                }
            }
            if ((x == null) || (x == DBNull.Value))
            {
                return -1;
            }
            if ((y == null) || (y == DBNull.Value))
            {
                return 1;
            }
            double xNr = Convert.ToDouble(x);
            double yNr = Convert.ToDouble(y);
            if (xNr == yNr)
            {
                return 0;
            }

            if (xNr > yNr)
            {
                return 1;
            }

            return -1;
        }

        #endregion
    }

    /// <summary>
    /// Ordinal-free, culture-aware string comparison via string.Compare on the current culture.
    /// </summary>
    internal class MtsStringComparer : IComparer
    {
        #region IComparer Members
        public int Compare(object x, object y)
        {
            if ((x == null) || (x == DBNull.Value))
            {
                if ((y == null) || (y == DBNull.Value))
                {
                    return 0;
                }
            }
            if ((x == null) || (x == DBNull.Value))
            {
                return -1;
            }
            if ((y == null) || (y == DBNull.Value))
            {
                return 1;
            }
            // The direct casts require both values to be strings; any other type throws here.
            string strX = (string)x;
            string strY = (string)y;
            return string.Compare(strX, strY);
        }

        #endregion
    }

    /// <summary>
    /// Natural Sort Comparer that uses Win32 call StrCmpLogicalW
    /// to compare strings the same way that the explorer uses.
    /// Ex. (1,2,10) instead of (1,10,2)
    /// </summary>
    public class MtsNaturalStringComparer : IComparer, IComparer<string>
    {
        /// <summary>
        /// Windows shell API that compares digit runs by numeric value, so "file2" sorts before
        /// "file10".
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int StrCmpLogicalW(String psz1, String psz2);

        #region IComparer Members
        /// <summary>
        /// Non-generic entry point used by IComparer-based sorts; it treats DBNull as null, just
        /// like the other comparers.
        /// </summary>
        public int Compare(object x, object y)
        {
            if ((x == null) || (x == DBNull.Value))
            {
                if ((y == null) || (y == DBNull.Value))
                {
                    return 0;
                }
            }
            if ((x == null) || (x == DBNull.Value))
            {
                return -1;
            }
            if ((y == null) || (y == DBNull.Value))
            {
                return 1;
            }
            string strX = (string)x;
            string strY = (string)y;
            return StrCmpLogicalW(strX, strY);
        }

        #endregion

        #region IComparer<string> Members
        /// <summary>
        /// Typed overload with the same ordering, which checks only null since a string cannot be
        /// DBNull.
        /// </summary>
        public int Compare(string x, string y)
        {
            if (x == null && y == null)
            {
                return 0;
            }
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }
            return StrCmpLogicalW(x, y);
        }
        #endregion
    }

    /// <summary>
    /// Natural Sort Comparer that uses Win32 call StrCmpLogicalW
    /// to compare strings the same way that the explorer uses.
    /// Ex. (1,2,10) instead of (1,10,2)
    /// </summary>
    public class MtsNaturalStringComparer<T> : IComparer<T>
    {
        #region IComparer<T> Members
        /// <summary>
        /// Orders any type by the natural order of its ToString() text, with nulls first; for value
        /// types, the null checks are always false.
        /// </summary>
        public int Compare(T x, T y)
        {
            if (x == null && y == null)
            {
                return 0;
            }
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }
            // The shared P/Invoke declaration on the non-generic class is reused, so both
            // comparers order identically.
            return MtsNaturalStringComparer.StrCmpLogicalW(x.ToString(), y.ToString());
        }
        #endregion
    }
}
