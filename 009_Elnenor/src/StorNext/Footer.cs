/*
 * Closing record of a command run: its return code, and its end date and time in local and GMT
 * forms with day of week. The elapsed seconds are held as a string.
 */
namespace StorNext
{
    public class Footer
    {
        public int returnCode { get; set; }
        public string localDateISOEnd { get; set; }
        public string localDateEnd { get; set; }
        public string localTimeEnd { get; set; }
        public int localDayOfWeekEnd { get; set; }
        public string gmtDateISOEnd { get; set; }
        public string gmtDateEnd { get; set; }
        public string gmtTimeEnd { get; set; }
        public int gmtDayOfWeekEnd { get; set; }
        public string elapsedTimeInSeconds { get; set; }
    }
}
