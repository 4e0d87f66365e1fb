/*
 * Converts between text and date/time values for a formatting step, using the owning step's
 * FormatString when it is set and "dd MM yyyy" as the default format. Parse returns a DateTime or
 * null. Format accepts a DateTime, TimeSpan, tick count (long) or CasTimeCode. ExtractString
 * assumes a fixed-width value exactly as long as the format string and cuts that many characters
 * from the front. Every conversion error is swallowed and turns into null.
 */
using System;

namespace Elnenor.Library.Formatting
{
    class ObmenoDateFormatter : MtsFormatter
    {
        public ObmenoDateFormatter(MtsFormattingStep ownerStep)
            : base(ownerStep) 
        {
            DefaultFormat = "dd MM yyyy"; 
        }
        internal override object Parse(string dataString)
        {
            try
            {
                // Without a format string the value is read by DateTime.Parse.
                if (string.IsNullOrEmpty((OwnerStep.FormatString ?? "").Trim()))
                {
                    // DateTime.Parse is culture-sensitive, so the accepted layouts follow the
                    // current culture.
                    DateTime res = DateTime.Parse(dataString);
                    return res;
                }
                else
                {
                    // A null format provider means the current culture is used for month names and
                    // separators. Text that does not match the pattern exactly throws and yields
                    // null.
                    DateTime res = DateTime.ParseExact(dataString, OwnerStep.FormatString, null);

                    return res;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        internal override string Format(object val)
        {
            if (val == null) return null;
            try
            {
                string dt = null;

                #region Date Time
                if (val is DateTime)
                {
                    // Only a null format takes the default ToString; an empty or whitespace format
                    // is passed to ToString as it stands.
                    if (OwnerStep.FormatString == null)
                    {
                        dt = ((DateTime)val).ToString();
                    }
                    else
                    {
                        dt = ((DateTime)val).ToString(OwnerStep.FormatString);
                    }
                }
                #endregion
                #region Time Span
                else if (val is TimeSpan)
                {
                    TimeSpan ts = (TimeSpan)val;
                    // Only the time-of-day parts are kept and whole days are dropped. For example,
                    // 1.02:03:04 is shown as 02:03:04, and with no format string it uses the
                    // culture's long time pattern.
                    DateTime _dt = new DateTime(1, 1, 1, ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
                    if (string.IsNullOrEmpty((OwnerStep.FormatString ?? "").Trim()))
                    {
                        dt = _dt.ToLongTimeString();
                    }
                    else
                    {
                        dt = _dt.ToString(OwnerStep.FormatString);
                    }
                }
                #endregion
                #region Long
                else if (val is long)
                {
                    // A long is read as a count of 100-nanosecond ticks and then treated like the
                    // TimeSpan case. For example, 36000000000 ticks is 1 hour and is shown as
                    // 01:00:00.
                    TimeSpan ts = TimeSpan.FromTicks((long)val);
                    DateTime _dt = new DateTime(1, 1, 1, ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
                    if (string.IsNullOrEmpty((OwnerStep.FormatString ?? "").Trim()))
                    {
                        dt = _dt.ToLongTimeString();
                    }
                    else
                    {
                        dt = _dt.ToString(OwnerStep.FormatString);
                    }
                }
                #endregion
                #region CasTimeCode
                else if (val is CasTimeCode)
                {
                    CasTimeCode tc = (CasTimeCode)val;
                    dt = tc.ToString();
                }
                #endregion
                // Values of any other type leave dt as null, so the method returns null.
                return dt;
            }
            catch (Exception)
            {
            }

            return null;
        }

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
                // The token width is taken from the format string's length. For example, format
                // "dd.MM.yy" takes the first 8 characters and sets datEnd to 7. A null format, or
                // a string shorter than the format, throws; the exception is caught, datEnd stays
                // -1 and the method returns null.
                string s = dataString.Substring(0, OwnerStep.FormatString.Length);
                datEnd = s.Length - 1;
                return s;
            }
            catch {}

            return null;
        }
    }
}
