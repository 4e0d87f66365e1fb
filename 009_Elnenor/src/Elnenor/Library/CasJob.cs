/*
 * Declares status codes for analyze jobs and synchronize jobs; both enums use the same seven int
 * values, from Unknown at 0 to Expired at 6.
 */
using System.Linq.Expressions;

#pragma warning disable 1591

namespace Elnenor.Library
{
     #region Enums

    public enum CasAnalyzeJobStatus : int
    {
        Unknown = 0,

        Scheduled = 1,

        OnQueue = 2,

        Running = 3,

        Completed = 4,

        Cancelled = 5,

        Expired = 6

    }

    public enum CasSynchronizeJobStatus : int
    {
        Unknown = 0,

        Scheduled = 1,

        OnQueue = 2,

        Running = 3,

        Completed = 4,

        Cancelled = 5,

        Expired = 6

    }

    #endregion

}
