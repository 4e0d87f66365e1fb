/*
 * One status entry: code and number, day of month, request id, command name, command status and
 * text.
 */
namespace StorNext
{
    public class Status
    {
        public string statusCode { get; set; }
        public int statusNumber { get; set; }
        public int dayOfMonth { get; set; }
        public string requestId { get; set; }
        public string commandName { get; set; }
        public string commandStatus { get; set; }
        public string statusText { get; set; }
    }
}
