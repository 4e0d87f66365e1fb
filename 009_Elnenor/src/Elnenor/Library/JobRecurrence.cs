/*
 * Lists the ways a job can recur, each with a fixed integer value.
 */
namespace Elnenor.Library
{
    public enum JobRecurrence
    {
        Once = 0,
        Daily = 1,
        Weekly = 7, 
        Periodic = 8

    }


}
