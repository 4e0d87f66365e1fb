/*
 * Opening record of a command run: the command's name, full command line and description, plus its
 * start date and time in local and GMT forms with day of week.
 */
namespace StorNext
{
    public class Header
    {
        public string commandName { get; set; }
        public string commandLine { get; set; }
        public string commandDescription { get; set; }
        public string localDateISO { get; set; }
        public string localDate { get; set; }
        public string localTime { get; set; }
        public int localDayOfWeek { get; set; }
        public string gmtDateISO { get; set; }
        public string gmtDate { get; set; }
        public string gmtTime { get; set; }
        public int gmtDayOfWeek { get; set; }
    }
}
