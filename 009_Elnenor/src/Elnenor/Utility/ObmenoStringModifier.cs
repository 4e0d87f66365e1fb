/*
 * Holds static string helpers. These cover case conversion that keeps the dotted capital I,
 * aspect-ratio parsing with a 4:3 fallback, and filling bracketed tags such as "[date]" in file
 * names. `ReplaceCommonTags` uses `ParseString` to find the tags and `GetTagValue` to resolve each
 * one from the current clock or a new GUID.
 */
using System;
using System.Collections;

using System.Collections.Generic;
using Elnenor.Library;
using System.Globalization;
using System.Threading;


namespace Elnenor.Utility
{
	/// <summary>
	/// Converts given string to upper-case including special characters with i's
	/// </summary>
	public class ObmenoStringModifier
	{
		/// <summary>
		/// The "en" culture maps 'i' to plain 'I', so the dotted forms are restored afterwards by
		/// position.
		/// </summary>
		private static CultureInfo m_EnCulture = new CultureInfo("en");

		public static string ToUpper(string str)
		{
			if (str == null) return null;

			ArrayList indexArray = new ArrayList(str.Length);
			for (int i = 0; i < str.Length; i++)
			{
				if ((str[i]).Equals('i'))
				{
					indexArray.Add(i);
				}
			}

			string tmpStr = str.ToUpper(m_EnCulture);
			for (int j = 0; j < indexArray.Count; j++)
			{
                // Insert and then Remove replaces the character at the recorded position and keeps
                // the length. For example, "ist" becomes "IST" and then "İST".
                tmpStr = tmpStr.Insert((int)indexArray[j], "İ");
                tmpStr = tmpStr.Remove((int)indexArray[j] + 1, 1);
			}

			indexArray.Clear();
			return tmpStr;
		}

		public static string ToLower(string str)
		{
			if (str == null) return null;

			ArrayList indexArray = new ArrayList(str.Length);
			for (int i = 0; i < str.Length; i++)
			{
				if ((str[i]).Equals('İ'))
				{
					indexArray.Add(i);
				}
			}

			// The positions recorded above get 'İ' written back after the lowercase conversion.
			string tmpStr = str.ToLower(m_EnCulture);
			for (int j = 0; j < indexArray.Count; j++)
			{
				tmpStr = tmpStr.Insert((int)indexArray[j], "İ");
				tmpStr = tmpStr.Remove((int)indexArray[j] + 1, 1);
			}

			indexArray.Clear();
			return tmpStr;
		}

        public static bool ParseAspectRatioString(string strAR, out int xRatio, out int yRatio)
        {
            // Defaults are 4:3. They are used when the input is empty, has fewer than two parts,
            // or fails to parse; only a parse failure returns false.
            xRatio = 4;
            yRatio = 3;
            try
            {
                if (!string.IsNullOrEmpty(strAR))
                {
                    string[] strSplitted = strAR.Split(":".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (strSplitted.Length > 1)
                    {
                        // For example, "16:9" gives 16 and 9 directly.
                        if (!strSplitted[0].Contains(".") && !strSplitted[1].Contains(".")) //contains no dots -> just convert to ints
                        {
                            xRatio = Convert.ToInt32(strSplitted[0]);
                            yRatio = Convert.ToInt32(strSplitted[1]);
                        }
                        else //kontrollü parse
                        {
                            if (strSplitted[0].Contains("."))
                            {
                                // Decimal values are truncated. For example, "1.85:1" gives 1.85,
                                // so x is 1 and y is 1.
                                xRatio = (int)parseSmallFloatString(strSplitted[0]);
                            }
                            else
                            {
                                xRatio = Convert.ToInt32(strSplitted[0]);
                            }


                            if (strSplitted[1].Contains("."))
                            {
                                yRatio = (int)parseSmallFloatString(strSplitted[1]);
                            }
                            else
                            {
                                yRatio = Convert.ToInt32(strSplitted[1]);
                            }

                            // This range check runs only in the dotted branch. For example,
                            // "0.5:1" gives x = 0 and falls back to 4:3.
                            if (xRatio < 1 || yRatio < 1)
                            {
                                xRatio = 4;
                                yRatio = 3;
                            }
                        }
                    }
                }
            }
            catch
            {
                xRatio = 4;
                yRatio = 3;
                return false;
            }
            return true;
        }
        //---------------------------------------------------------------

        private static float parseSmallFloatString(string strNumber)
        {
                // The fraction is scaled by the digit count, so leading zeros count. For example,
                // "2.05" gives 2 + 5/100 = 2.05. "2." splits into one part, so indexing the second
                // part throws and the caller falls back to 4:3.
                string[] strSplitted = strNumber.Split(".".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                Int32 intPart = int.Parse(strSplitted[0]);
                Int32 decimalPart = int.Parse(strSplitted[1]);

                double result = intPart + decimalPart/(Math.Pow(10, (double)(strSplitted[1].Length)));

                return (float)result;
        }
        //---------------------------------------------------------------

		/// <summary>
		/// Parses only one tagged element a time
		/// </summary>
		/// <param name="_string">String to be parsed</param>
		/// <param name="_start">start character</param>
		/// <param name="_finish">end character</param>
		/// <returns>An array that contains all the matching tagged elements</returns>
		public static string[] ParseString(string _string, char _start, char _finish)
		{
			List<string> parsedArray = new List<string>();

			int start	= _string.IndexOf(_start, 0);
			int end		= -1;

			while (start != -1)
			{
				// The end character is searched from the start position, and the match includes
				// both delimiters. For example, "a[b]c[d" yields "[b]" and then "[d", where the
				// last item runs to the end of the string.
				end = _string.IndexOf(_finish, start);

				if (end != -1)
					parsedArray.Add(_string.Substring(start, end - start + 1));
				else
				{
					parsedArray.Add(_string.Substring(start, _string.Length - start));
					break;
				}

				start = _string.IndexOf(_start, end);
			}

			if (parsedArray.Count == 0)
				return new string[0];

			return parsedArray.ToArray();
		}
		//---------------------------------------------------------------

		public static string ReplaceCommonTags(string taggedText, bool replaceMissingTags, string noValText)
		{
			if (taggedText == null || taggedText.Length == 0)
			{
				return taggedText;
			}

			string returnFileName = taggedText;
			// Tags are found in the trimmed text. The untrimmed input is returned only for null or
			// empty input.
			returnFileName = returnFileName.Trim();

				List<string> tempList = new List<string>();
				// Parse the string to get the tags
				string[] tagList = ParseString(returnFileName, '[', ']');

				for (int i = 0; i < tagList.Length; i++)
				{
					if (tagList[i].Length != 0)
						tempList.Add(tagList[i]);
				}

				for (int i = 0; i < tempList.Count; i++)
				{
					string tag = tempList[i];
					
					string newTag = GetTagValue(tag);
					if (newTag == null)
					{
						// Unknown tags stay as literal text unless `replaceMissingTags` is set;
						// then they become `noValText`.
						if(!replaceMissingTags)
							continue;
						newTag = noValText;
					}

					// `Replace` changes every occurrence at once, so a repeated tag is handled on
					// its first pass. Each tag reads the clock on its own, so separate tags can
					// show slightly different moments.
					returnFileName = returnFileName.Replace(tag, newTag);
				}

			return returnFileName;
		}
		//---------------------------------------------------------------

		/// <summary>
		/// For given common FileName Parser Tag returns actual value. For wrong names returns null.
		/// </summary>
		/// <param name="tag">tag inside brackets ([ ]) example "[date]" not "date"</param>
		/// <returns></returns>
		public static string GetTagValue(string tag)
		{
			DateTime dt = DateTime.Now;

			// Matching is exact and case-sensitive, so "[Date]" returns null.
			if (tag.CompareTo("[date]") == 0)	//DateTime.Now
			{
				// International Date Format
				string datePattern;
				// Puts the day first when the current culture's short date pattern starts with a
				// day field. For example, "M/d/yyyy" leads to "MM.dd.yyyy".
				if(Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern.StartsWith("d", StringComparison.InvariantCultureIgnoreCase))
				{
					datePattern = "dd.MM.yyyy";
				}
				else
				{
					datePattern = "MM.dd.yyyy";
				}
				return dt.ToString(datePattern);
			}

			if (tag.CompareTo("[time]") == 0)	//Time
			{
				// Uses hyphens rather than colons between the hour, minute and second fields.
				return dt.ToString("HH-mm-ss");
			}
			else if (tag.CompareTo("[year]") == 0)	//Year
			{
				return dt.Year.ToString();
			}
			else if (tag.CompareTo("[month]") == 0)	//Month
			{
				return dt.Month.ToString("00");
			}
			else if (tag.CompareTo("[day]") == 0)	//Day
			{
				return dt.Day.ToString("00");
			}
			else if (tag.CompareTo("[hour]") == 0)	//Hour
			{
				return dt.Hour.ToString("00");
			}
			else if (tag.CompareTo("[minute]") == 0)	//Minute
			{
				return dt.Minute.ToString("00");
			}
			else if (tag.CompareTo("[second]") == 0)	//Second
			{
				return dt.Second.ToString("00");
			}
			else if (tag.CompareTo("[msecond]") == 0)	//MiliSecond
			{
				return dt.Millisecond.ToString("000");
			}
			else if (tag.CompareTo("[weekday]") == 0)	//DayOfWeek
			{
				// Returns the English enum name of the weekday, whatever the current culture.
				return dt.DayOfWeek.ToString();
			}
			else if (tag.CompareTo("[yearday]") == 0)	//DayOfYear 
			{
				return dt.DayOfYear.ToString("000");
			}
			else if (tag.CompareTo("[guid]") == 0)	//New Guid
			{
				return Guid.NewGuid().ToString();
			}
			return null;
		}
	}	
}
