using System.Text.RegularExpressions;

namespace Elnenor.Player.RemoteControl.MOS.Messages
{
    /// <summary>
    /// Represents datetime in a MOS message fragment.
    /// Dates are rendered as a string in the following format:
    /// yyyy-mm-ddThh:mm:ss. So 9:30pm Dec 17th 2008 would be: 2008-12-17T21:30:00.
    /// </summary>
    public static class MosDateTime
    {
        /// <summary>
        /// Strips a leading "yyyy-mm-ddT" prefix, so "2008-12-17T21:30:00" gives "21:30:00". The
        /// pattern accepts years 2000–2099 and months 00–12. A date outside these is left
        /// in place.
        /// </summary>
        public static string FixDate(string dateStr)
        {
            string pDate = "^[2][0][0-9]{2}-(?:0[0-9]|1[0-2])-[0-3][0-9]T";

            string[] substrings = Regex.Split(dateStr, pDate);

            string returnDate = "";

            foreach (string match in substrings)
            {
                if (returnDate.Equals(""))
                    returnDate = match;
                else
                    returnDate = returnDate + " " + match;
            }

            return Regex.Replace(returnDate.Trim(), pDate, match => $"{match.Value.Substring(5, match.Value.Length - 6)}/{match.Value.Substring(8, 2)}/{match.Value.Substring(0, 4)} ");
        }
    }

}
