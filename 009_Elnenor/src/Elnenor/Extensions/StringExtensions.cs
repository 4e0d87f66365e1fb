using System;
using System.Collections.Generic;

namespace Elnenor.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Counts the words in the string, separated by space, '.' or '?'
        /// </summary>
        /// <param name="str">string that will be operated</param>
        /// <returns></returns>
        public static int WordCount(this string str)
        {
            // Runs of separators count once, so "Hi.  there?" counts 2; null throws.
            return str.Split( new char[] {' ', '.', '?' }, StringSplitOptions.RemoveEmptyEntries).Length;
        }

        /// <summary>
        /// Checks if the specified string starts with ftp:// prefix
        /// </summary>
        /// <param name="str">the string that will be operated</param>
        /// <returns></returns>
        public static bool StartsWithFtp(this string str)
        { 
            // ToLower follows the current culture.
            return str.ToLower().StartsWith("ftp://");
        }

        /// <summary>
        /// Returns the Directory of a Ftp path
        /// </summary>
        /// <param name="str">The string that will be operated</param>
        /// <returns></returns>
        public static string GetFtpDir(this string str)
        { 
            int indexOfLasBslash = str.LastIndexOf("/");
            return str.Substring(0, indexOfLasBslash+1);
        }

        /// <summary>
        /// Separates the string into substrings according to the specified seperator characters
        /// </summary>
        /// <param name="str">String that will be plitted</param>
        /// <param name="seperator">seperator</param>
        /// <returns></returns>
        public static List<string> Split(this string str, string seperator)
        {
            // Every character in seperator counts as its own delimiter, not the whole string, so
            // ",;" splits on either one; empty pieces are dropped.
            Char[] delimiter = seperator.ToCharArray();
            string[] splitArray = str.Split(delimiter,StringSplitOptions.RemoveEmptyEntries);
            List<string> splittedString = new List<string>();
            foreach (string spliter in splitArray)
                splittedString.Add(spliter);

            return splittedString;
        }

        /// <summary>
        /// Indicates whether a String is either an empty string or a null reference (Nothing in Visual Basic).
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsNullOrEmpty(this string str)
        {
            return String.IsNullOrEmpty(str);
        }

        /// <summary>
        /// Equals two strings by ignore case
        /// </summary>
        /// <param name="str1">String 1 For Comparison</param>
        /// <param name="str2">String 2 For Comparison</param>
        /// <returns></returns>
        public static bool EqualsByIgnoreCase(this string str1, string str2)
        { 
            // Null is accepted on either side, and two nulls compare equal.
            return String.Compare(str1, str2, true) == 0;
        }
    }
}
