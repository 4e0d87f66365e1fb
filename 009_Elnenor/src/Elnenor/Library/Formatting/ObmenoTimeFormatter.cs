/*
 * Converts between text and time values for a formatting step, using the owning step's
 * FormatString when it is set and "HH mm ss" as the default format. Parse produces a CasTimeCode
 * built from a tick count. Format renders a DateTime, TimeSpan, tick count (long) or CasTimeCode.
 * Every conversion error is caught and turns into null.
 */
using System;

namespace Elnenor.Library.Formatting
{
    class ObmenoTimeFormatter : MtsFormatter
    {
        public ObmenoTimeFormatter(MtsFormattingStep ownerStep)
            : base(ownerStep) 
        {
            DefaultFormat = "HH mm ss"; 
        }
        internal override object Parse(string valueString)
        {
            try
            {
                // Without a format string the value is read by TimeSpan.Parse.
                if (OwnerStep.FormatString == null || string.IsNullOrEmpty(OwnerStep.FormatString.Trim()))
                {
                    // Without a format, the text is read in TimeSpan syntax, for example
                    // "01:30:00". Its ticks are passed to CasTimeCode together with the constant
                    // 100.
                    TimeSpan t = TimeSpan.Parse(valueString);
                    return new CasTimeCode(t.Ticks, 100);
                }
                else
                {
                    // With a format, the text is parsed as a DateTime and only its time of day is
                    // kept. For example, "14 05 00" with "HH mm ss" gives 14:05:00.
                    DateTime val = DateTime.ParseExact(valueString, OwnerStep.FormatString, null);
                    return new CasTimeCode(val.TimeOfDay.Ticks, 100);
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
                #region Date Time
                if (val is DateTime)
                {
                    // Only a null format takes the default ToString; an empty or whitespace format
                    // is passed to ToString as it stands.
                    if (OwnerStep.FormatString == null)
                    {
                        return ((DateTime)val).ToString();
                    }
                    return ((DateTime)val).ToString(OwnerStep.FormatString);                        
                }
                #endregion
                #region Time Span
                if (val is TimeSpan)
                {
                    TimeSpan ts = (TimeSpan)val;
                    // Whole days are dropped and only hours, minutes, seconds and milliseconds are
                    // shown. For example, 26 hours is shown as 02:00:00.
                    DateTime dt = new DateTime(1, 1, 1, ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
                    if (OwnerStep.FormatString == null || string.IsNullOrEmpty(OwnerStep.FormatString.Trim()))
                    {
                        return dt.ToLongTimeString();
                    }
                    return dt.ToString(OwnerStep.FormatString);                        
                }
                #endregion
                #region Long
                if (val is long)
                {
                    // A long is read as 100-nanosecond ticks, so 600000000 becomes one minute and
                    // is shown as 00:01:00.
                    TimeSpan ts = TimeSpan.FromTicks((long)val);
                    DateTime dt = new DateTime(1, 1, 1, ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
                    if (OwnerStep.FormatString == null || string.IsNullOrEmpty(OwnerStep.FormatString.Trim()))
                    {
                        return dt.ToLongTimeString();
                    }
                    return dt.ToString(OwnerStep.FormatString);
                }
                #endregion
                #region  CasTimeCode
                if (val is CasTimeCode)
                {       
                    CasTimeCode ts = (CasTimeCode)val;                    
                    return ts.ToString();
                }
                #endregion
            }
            catch (Exception)
            {
            }
            // Values of any other type also end up here and produce null.
            return null;
        }        
    }
}
