/*
 * Converts untyped metadata values to and from the forms each field type expects. One shared
 * instance per helper class handles strings, numbers, booleans, dates and time codes. The static
 * ParseValue, SerializeValueToString and DeserializeValueFromString pick a helper from the field's
 * type and, for parsing, from its control type. Serialization writes a one-letter type prefix,
 * plus a ';' frame-rate suffix for time values, and deserialization reads the prefix back through
 * DeserializNumberValue before the date or time helper builds the final object. Conversions mostly
 * swallow parse errors and return a fallback such as null, -1, zero or the input itself.
 */
using Elnenor.Library.Enums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Elnenor.Library
{
    // In a metadata item all values are seen as 'untyped' which means that is just a generic object.
    // The way the item value is serialzied/deserializeed in G5 is accoring to the following rules:
    //      - StringType and BoloType are serialized with the regular serializer
    //      - NumberType is serialized with a type prefix
    //      - DateType and TimeType are serialized both with a type prefix and a value postfix 
    // 
    // Stragey: 
    // In the current version of G5 we try to limit the "type violations" as close to the deserialization
    // code as we can. Thw way those type violations are fixed are:
    //      A) Some issues are fixed by transforming the object into a "correct" one. This conversion
    //         is done by calling the prodcuess ParseValue() which may be applied on each metadata
    //         item. One can controll the parsing by overriding this method in the type helpers.
    //      
    //      B) Some issues are fixed by a custom implemented deserialization code.
    //      
    //      C) Some are solved by a custom serializer/deserializer
    // 
    // Known issue: 
    // Numbers are serialized with 'Xvalue' where X can be
    //      i - int 
    //      l - long
    //      d - double
    //      f - float
    //      m - decimal
    //      s - string repersentation (Known issue: Why this mess? value shoud be unboxed first)
    //      
    // Known issue: Dates are serialized with X prefix and a value postfix seperated with ';'
    // Known issue: When reading a resultset if could possibly happen that a GUID is mapped as string.
    //              To fix this you have to set the type of the value by calling the ParseValue() function.

    public abstract class MtsMetadataValueType
    {
        /// <summary>
        /// Shared helper instances; the helper classes declare no fields, so one instance of each
        /// serves every caller.
        /// </summary>
        public static readonly MtsStringType StringType = new MtsStringType();
        public static readonly MtsNumberType NumberType = new MtsNumberType();
        public static readonly MtsBoolType BoolType = new MtsBoolType();

        public static readonly MtsDateType DateType = new MtsDateType();
        public static readonly MtsTimeType TimeType = new MtsTimeType();

        // Parses the value. This may only be applied to unboxed 
        public abstract object ParseValue(object val);
        /// <summary>
        /// Serialize and deserialize receive the field so a helper can vary by field type, as the
        /// number helper does for Number versus Decimal.
        /// </summary>
        public abstract string SerializeToString(CasField field, object val);
        public abstract object DeserializeFromString(CasField field, object val) ;

        /// <summary>
        /// Control types Undefined, RTFEditor and MemoBox return the value unchanged before the
        /// field type is looked at. Otherwise Time gives a time code with frame rate 0, Number an
        /// int (-1 on failure), AutoNumber a long, Date a DateTime or null, and List a DataTable.
        /// Unlisted field types give null.
        /// </summary>
        public static object ParseValue(CasField field, object val)
        {
            //No parsing needed for the following control types
            if(field.ControlType == CasControlType.Undefined)
                return val;
            if(field.ControlType == CasControlType.RTFEditor)
                return val;
            if(field.ControlType == CasControlType.MemoBox)
                return val;


            switch(field.Type)
            {
                case CasFieldType.Boolean: return BoolType.ParseValue(val);
                case CasFieldType.Time: return TimeType.GetTimeCode(val, 0);
                case CasFieldType.AutoNumber: return NumberType.GetLong(val);
                case CasFieldType.Date: return DateType.GetDateTime(val);
                case CasFieldType.Number: return NumberType.GetInt(val);
                case CasFieldType.Decimal: return NumberType.GetDecimal(val);
                case CasFieldType.List:

                    //This is a bit special. We may apply a Data table but we may also
                    //serialize the datatable as a string. This is why we deeserialize
                    //this string type here directly.
                    if (val is DataTable || val is List<DataRow> || val is DataRow)
                        return val;


                    
                    // Non-string values other than the table types leave listContent null, which
                    // leads to the null return below.
                    string listContent = val as string;

                    if (!string.IsNullOrWhiteSpace(listContent))
                    {
                        try
                        {
                            StringReader memReader = new StringReader(listContent);

                            DataSet ds = new DataSet();
                            // The reader ignores DTDs and has no XmlResolver, so entity or schema
                            // references in the text are not resolved while the DataSet infers its
                            // schema.
                            XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                            using (XmlReader xmlReader = XmlReader.Create(memReader, readerSettings))
                            {
                                ds.ReadXml(xmlReader, XmlReadMode.InferTypedSchema);
                            }
                            memReader.Dispose();
                            // Only the first table is returned. Text that is not XML, or XML that
                            // yields no table, reaches the null return below because the exception
                            // is swallowed.
                            if (ds.Tables.Count > 0)
                                return ds.Tables[0];
                        }
                        catch
                        {
                        }
                    }
                    return null;
                case CasFieldType.RTF:
                case CasFieldType.Text:
                case CasFieldType.String:
                    return StringType.ParseValue(val);

                default: return null;
            }
        }

        /// <summary>
        /// Null and DBNull give null; types without a helper, such as AutoNumber or List, fall back
        /// to ToString with no prefix.
        /// </summary>
        public static string SerializeValueToString(CasField field, object val)
        {
            if (IsNullOrDBNull(val)) return null;

            switch (field.Type)
            {
                case CasFieldType.Boolean: return BoolType.SerializeToString(field, val);
                case CasFieldType.Date: return DateType.SerializeToString(field, val);
                case CasFieldType.Decimal: return NumberType.SerializeToString(field, val);
                case CasFieldType.Number: return NumberType.SerializeToString(field, val);
                case CasFieldType.RTF:
                case CasFieldType.Text: 
                case CasFieldType.String: return StringType.SerializeToString(field, val);
                case CasFieldType.Time: return TimeType.SerializeToString(field, val);
                default: return val.ToString();
            }
        }

        /// <summary>
        /// Field types without a helper give null here rather than the stored text.
        /// </summary>
        public static object DeserializeValueFromString(CasField field, object val)
        {
            if (IsNullOrDBNull(val)) return null;

            switch (field.Type)
            {
                case CasFieldType.Boolean: return BoolType.DeserializeFromString(field, val);
                case CasFieldType.Date: return DateType.DeserializeFromString(field, val);
                case CasFieldType.Decimal: return NumberType.DeserializeFromString(field, val);
                case CasFieldType.Number: return NumberType.DeserializeFromString(field, val);
                case CasFieldType.RTF:
                case CasFieldType.Text: 
                case CasFieldType.String: return StringType.DeserializeFromString(field, val);
                case CasFieldType.Time: return TimeType.DeserializeFromString(field, val);
                default: return null;
            }
        }

        public static bool IsNullOrDBNull(object val)
        {
            return val == null || val == DBNull.Value;
        }
        
        /// <summary>
        /// Splits a serialized value on ';', so the time text l360000;25.00 gives the number part
        /// and the frame rate; null or empty input gives null.
        /// </summary>
        protected static string[] GetValueParts(string strVal)
        {
            if (string.IsNullOrEmpty(strVal)) return null;
            return strVal.Split(';');
        }

        /// <summary>
        /// Reads the first character as the type prefix and parses the rest: i42 gives the int 42,
        /// m1.500 the decimal 1.500, and s12 the string 12. A one-character string, an unknown
        /// prefix or a failed parse returns the whole input with its prefix, so x5 comes back as
        /// x5. Parsing uses the current culture.
        /// </summary>
        protected static object DeserializNumberValue(string serVal)
        {
            if (string.IsNullOrEmpty(serVal)) return null;

            char typePrefix = serVal[0];
            string valuePart = null;

            if (serVal.Length > 1)
                valuePart = serVal.Substring(1, serVal.Length-1);

            if (valuePart == null) return serVal;
            try
            {
                switch (typePrefix)
                {
                    case 's': return valuePart;
                    case 'i': return int.Parse(valuePart);
                    case 'l': return long.Parse(valuePart);
                    case 'd': return double.Parse(valuePart);
                    case 'f': return float.Parse(valuePart);
                    case 'm': return decimal.Parse(valuePart);
                }
            } catch 
            {
                // Ignore errors and just return the serialized value.
            }

            return serVal;
        }



        // ------- String type helper ---------
        public class MtsStringType : MtsMetadataValueType
        {
            /// <summary>
            /// Null and DBNull become null; any other value becomes its ToString text.
            /// </summary>
            public override object ParseValue(object val)
            {
                if (IsNullOrDBNull(val)) return null;
                if (val is string) return val;

                return val.ToString();
            }

            public override string SerializeToString(CasField field, object val)
            {
                if (IsNullOrDBNull(val)) return null;
                return val.ToString();
            }

            public override object DeserializeFromString(CasField field, object val)
            {
                if (IsNullOrDBNull(val)) return null;
                return val.ToString();
            }
        }

        // ------- Number type helper ---------
        public class MtsNumberType : MtsMetadataValueType
        {
            /// <summary>
            /// Number parsing means int conversion, so null and unconvertible values give -1.
            /// </summary>
            public override object ParseValue(object val)
            {
                return GetInt(val);
            }

            /// <summary>
            /// Writes a prefixed number. For a Number field, numeric text is normalized first: 123
            /// becomes the long 123 and is written l123, 1.5 becomes the decimal 1.5 and is written
            /// m1.500, and other text is written as s plus the text. For other field types, text is
            /// converted to decimal and written without fixed decimals, so 2.25 gives m2.25.
            /// </summary>
            public override string SerializeToString(CasField field, object val)
            {
                if (IsNullOrDBNull(val)) return null;

                if (val is string)
                {
                    //In some cases we store an string numeric value with Number type as string.
                    //Normalize this data to a long/decimal value
                    try
                    {
                        if (field.Type == CasFieldType.Number)
                        {
                            long longValue;
                            decimal decimalValue;

                            string originalVal = val.ToString();
                            if (long.TryParse(val.ToString(), out longValue))
                            {
                                val = longValue;
                            }
                            else if(decimal.TryParse(originalVal, out decimalValue))
                            {
                                val = decimalValue;
                            }
                            
                        }
                        else
                        {
                            var v = Convert.ToDecimal(val);
                            return "m" + v.ToString();
                        }
                    }catch
                    {}                    
                }

                if (val is int) return "i" + val.ToString();
                if (val is long) return "l" + val.ToString();
                // Floating and decimal values are written with exactly three decimals, so 1.23456
                // is written d1.235 and any further precision is lost; the decimal separator
                // follows the current culture.
                if (val is double)
                {
                    double dVal = (double)val;
                    return "d" + dVal.ToString("F3");
                }
                if (val is float)
                {
                    float dVal = (float)val;
                    return "f" + dVal.ToString("F3");
                }
                if (val is decimal)
                {
                    decimal dVal = (decimal)val;
                    return "m" + dVal.ToString("F3");
                }
                
                // Any other value, such as a short or byte, is written as a decimal; values that
                // cannot be converted are written as s plus their text.
                try
                {
                    var v = Convert.ToDecimal(val);
                    return "m" + v.ToString();
                }catch
                {
                    return "s" + val.ToString();
                }
            }


            public override object DeserializeFromString(CasField field, object val)
            {
                return DeserializNumberValue(val as string);
            }

            /// <summary>
            /// Keeps long and float, widens int to long, and otherwise parses the text as a long,
            /// then as a float. The double 2.0 therefore comes back as the long 2, and text that
            /// neither parse accepts gives null.
            /// </summary>
            public object GetLongOrFloat(object val)
            {
                if (IsNullOrDBNull(val)) return null;

                object retVal = null;
                if ((val is long) || (val is float)) return val;
                if (val is int) return (long)(int)val;

                if (long.TryParse(val.ToString(), out long lVal)) retVal = lVal;
                else if (float.TryParse(val.ToString(), out float dVal)) retVal = dVal;

                return retVal;
            }

            /// <summary>
            /// Null, DBNull and unparsable text all give zero, so a zero result does not show
            /// whether a value was present.
            /// </summary>
            public decimal GetDecimal(object val)
            {
                if (IsNullOrDBNull(val)) return decimal.Zero;
                if (val is decimal) return (decimal)val;
                if (val is int || val is long)
                {
                    return Convert.ToDecimal(val); 
                }
                decimal retVal = 0.0M;
                if (!decimal.TryParse(val.ToString(), out retVal))
                {
                    return decimal.Zero;
                }
                return retVal;
            }

            /// <summary>
            /// Time codes give their total seconds. Other values use the current culture only when
            /// it writes decimals with a comma, and the invariant culture otherwise; any conversion
            /// error gives 0.0.
            /// </summary>
            public double GetDouble(object val)
            {
                if (IsNullOrDBNull(val)) return 0.0;
                if (val is double) return (double)val;

                try
                {
                    if (val is CasTimeCode)
                    {
                        return ((CasTimeCode)val).TotalSeconds;
                    }
                    else
                    {
                        //use the invariant culture so we don't get culture-specific decimal separators.

                        if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                            return Convert.ToDouble(val);
                        else
                            return Convert.ToDouble(val, CultureInfo.InvariantCulture);
                    }
                }
                catch
                {
                    return 0.0;
                }
            }

            /// <summary>
            /// -1 marks null or a failed conversion; Convert.ToInt32 rounds midpoints to the even
            /// integer, so 2.5 gives 2.
            /// </summary>
            public int GetInt(object val)
            {
                if (IsNullOrDBNull(val)) return -1;
                if (val is int) return (int)val;
                try
                {
                    return Convert.ToInt32(val);
                }
                catch
                {
                    return -1;
                }
            }

            /// <summary>
            /// long.MinValue marks null or a failed conversion; time codes, dates and time spans
            /// give their ticks.
            /// </summary>
            public long GetLong(object val)
            {
                if (IsNullOrDBNull(val)) return long.MinValue;
                if (val is long) return (long)val;
                try
                {
                    if (val is CasTimeCode)
                    {
                        return ((CasTimeCode)val).Ticks;
                    }
                    else if (val is DateTime)
                    {
                        return ((DateTime)val).Ticks;
                    }
                    else if (val is TimeSpan)
                    {
                        return ((TimeSpan)val).Ticks;
                    }
                    else
                    {
                        return Convert.ToInt64(val);
                    }                    
                }
                catch
                {
                    return long.MinValue;
                }
            }
        }

        // ------- Bool type helper ---------
        public class MtsBoolType : MtsMetadataValueType
        {
            /// <summary>
            /// Null, DBNull and failed conversions give false; the texts 0 and 1 are accepted
            /// alongside the True and False that Convert.ToBoolean reads.
            /// </summary>
            public override object ParseValue(object val)
            {
                if (IsNullOrDBNull(val)) return false;
                if(val is bool) return val;

                if ("0".Equals(val)) return false;
                if ("1".Equals(val)) return true;

                try
                {
                    return Convert.ToBoolean(val);
                }
                catch
                {
                    return false;
                }
            }

            /// <summary>
            /// Null is written as the text False, so a missing boolean reads back as false.
            /// </summary>
            public override string SerializeToString(CasField field, object val)
            {
                if (IsNullOrDBNull(val)) return false.ToString();
                return val.ToString();
            }

            public override object DeserializeFromString(CasField field, object val)
            {
                return ParseValue(val);
            }
        }

        // ------- Date type helper ---------
        public class MtsDateType : MtsMetadataValueType
        {
            /// <summary>
            /// Null gives DateTime.MinValue. A long is taken as ticks, and any value whose text
            /// parses as a double is rounded to ticks as well. Only after that is the text checked
            /// with CasRegEx.IsNumeric and finally parsed as a date, with failures giving
            /// DateTime.MinValue.
            /// </summary>
            public override object ParseValue(object val)
            {
                if (IsNullOrDBNull(val)) return DateTime.MinValue;

                //Is already parsed - return
                if(val is DateTime) return val;

                if (val is long)
                    return new DateTime((long)val);


                double dValue;
                if (double.TryParse(val.ToString(), out dValue))
                    return new DateTime(Convert.ToInt64(dValue));
                

                try
                {
                    if (CasRegEx.IsNumeric(val.ToString()))
                        return new DateTime(Convert.ToInt64(val));
                }
                catch
                {
                    return DateTime.MinValue;
                }

                try
                {
                    return Convert.ToDateTime(val);
                }
                catch (Exception)
                {
                    return DateTime.MinValue;
                }
            }

            /// <summary>
            /// Text is written with s, longs and ints with l and unchanged, and DateTime values as
            /// l plus their ticks; any other type gives null.
            /// </summary>
            public override string SerializeToString(CasField field, object val)
            {
                if (IsNullOrDBNull(val)) return null;

                if (val is string)
                    return "s" + val;

                else // We store it as true dates even if it is stored as long
                {
                    if (val is long || val is int)
                        return "l" + val;

                    if (val is DateTime)
                    {
                        DateTime dateVal = (DateTime)val;
                        return "l" + dateVal.Ticks;
                    }
                }

                return null;
            }

            /// <summary>
            /// Strips the prefix and turns the result into a DateTime; when that fails, the
            /// serialized input is returned unchanged rather than null.
            /// </summary>
            public override object DeserializeFromString(CasField field, object val)
            {
                object value = DeserializNumberValue(val as string);
                object retVal = GetDateTime(value);

                if (retVal == null) return val;
                return retVal;
            }

            /// <summary>
            /// Unlike ParseValue, this returns null rather than DateTime.MinValue when nothing can
            /// be made of the value. Text is tried as a date first and then as a tick count;
            /// non-text values other than DateTime and long, such as int, give null.
            /// </summary>
            public object GetDateTime(object val)
            {
                if (IsNullOrDBNull(val)) return null;
                if (val is DateTime) return val;
                if (val.ToString() == string.Empty) return null;

                if (val is string)
                {
                    DateTime dTime;
                    if (DateTime.TryParse(val.ToString(), out dTime))
                        return dTime;

                    long lTime;
                    if (long.TryParse(val.ToString(), out lTime))
                        return new DateTime(lTime);
                }
                else if (val is long)
                {
                    return new DateTime((long)val);
                }

                return null; // all attempts to parse the value failed.  
                
            }
        }


        // ------- Time type helper ---------
        public class MtsTimeType : MtsMetadataValueType
        {
            /// <summary>
            /// Parses with frame rate 0, like the static ParseValue does for Time fields.
            /// </summary>
            public override object ParseValue(object val)
            {
                return getTimeCode(val);
            }

            /// <summary>
            /// Time codes keep their frame rate with two decimals, so a 25 fps code is written as l
            /// and its ticks followed by ;25.00. Plain numbers, time spans and the time-of-day part
            /// of a DateTime get the suffix ;100. Text is written with s and no suffix, and other
            /// types give null.
            /// </summary>
            public override string SerializeToString(CasField field, object val)
            {
                if (IsNullOrDBNull(val)) return null;
                if (val is string) return "s" + val;

                if (val is CasTimeCode)
                {
                    CasTimeCode timecode = ((CasTimeCode)val);
                    return "l" + timecode.Ticks + ";" + timecode.FrameRate.ToString("F2");
                }
                else if(val is long || val is int)
                {
                    return "l" + val + ";100";
                }
                else if(val is double)
                {
                    var timeAsDouble = (double)val;
                    return "d" + timeAsDouble.ToString("F3" )+ ";100";
                }
                else if (val is TimeSpan)
                {
                    var timespan = (TimeSpan)val;
                    return "l" + timespan.Ticks + ";100";
                }
                else if (val is DateTime)
                {
                    var timespan = (DateTime)val;
                    return "l" + timespan.TimeOfDay.Ticks + ";100";
                }

                return null;
            }

            /// <summary>
            /// Splits off the frame rate, defaulting to 100 when it is missing or does not parse,
            /// and turns the prefixed number into a time code, returning the input unchanged if
            /// that fails. For example, l360000;25.00 gives a time code built from the long 360000
            /// at frame rate 25.
            /// </summary>
            public override object DeserializeFromString(CasField field, object val)
            {
                var strParts = GetValueParts(val as string);
                if(strParts == null || strParts.Length == 0)
                    return val;


                object deserializedVal = DeserializNumberValue(strParts[0]);

                double frameRate = 100;
                if(strParts.Length > 1)
                {
                    if(! double.TryParse(strParts[1], out frameRate))
                        frameRate = 100;
                }

                object retVal = GetTimeCode(deserializedVal, frameRate);
                if (retVal == null) return val;
                return retVal;
            }

            /// <summary>
            /// Builds a time code from a double, a DateTime (its time of day), a string, a long, an
            /// int or a TimeSpan (its total seconds, through the double constructor). An existing
            /// time code is returned as it is, and any other type gives null.
            /// </summary>
            public CasTimeCode GetTimeCode(object val, double frameRate)
            {
                if (IsNullOrDBNull(val)) return null;
                if (val is CasTimeCode) return (CasTimeCode)val;

                CasTimeCode retVal = null;

                if (val is double) retVal = new CasTimeCode((double)val, frameRate);
                else if (val is DateTime) retVal = new CasTimeCode(((DateTime)val).TimeOfDay.Ticks, frameRate);
                else if (val is string) retVal = new CasTimeCode((string)val, frameRate);
                else if (val is long) retVal = new CasTimeCode((long)val, frameRate);
                else if (val is int) retVal = new CasTimeCode(Convert.ToInt64((int)val), frameRate);
                else if (val is TimeSpan) retVal = new CasTimeCode(((TimeSpan)val).TotalSeconds, frameRate);

                return retVal;
            }

            /// <summary>
            /// Null gives a DateTime of zero ticks, and time codes give a DateTime with the same
            /// tick count. Text is parsed with Convert.ToDateTime, which throws on text it cannot
            /// read; other types also give zero ticks.
            /// </summary>
            public DateTime GetDateTime(object val)
            {
                if (IsNullOrDBNull(val)) return new DateTime(0);

                object retVal = null ;

                if (val is DateTime)
                {
                    return (DateTime)val;
                }
                else if(val is CasTimeCode)
                {
                    return new DateTime(((CasTimeCode)val).Ticks);
                }
                else if (val is string)
                {
                    string stringVal = (string)val;
                    if (string.IsNullOrEmpty(stringVal))
                    {
                        retVal = null;
                    }
                    else
                    {
                        retVal = Convert.ToDateTime(stringVal);
                    }
                }

                if (retVal == null) return new DateTime(0);
                return (DateTime)retVal;
            }

            /// <summary>
            /// Values or text that CasRegEx.IsNumeric accepts become a time code from a long with
            /// frame rate 0, other text goes to the string constructor, and every other type or a
            /// thrown exception gives null.
            /// </summary>
            private CasTimeCode getTimeCode(object val)
            {
                if (IsNullOrDBNull(val)) return null;
                if (val is CasTimeCode) return (CasTimeCode)val;

                try
                {
                    if (CasRegEx.IsNumeric(val.ToString()))
                    {
                        return new CasTimeCode(Convert.ToInt64(val),0);
                    }
                    else if (val is string)
                    {
                        return new CasTimeCode(val.ToString(),0);
                    }
                }
                catch
                {
                    return null;
                }

                return null;
            }

        }
    }
}
