/*
 * Models a QC outcome: a pass flag, warning and error counts, raw report text, and warning and
 * error lists whose items share a code and description. Counts are set on their own and are not
 * computed from the lists, which stay null until assigned.
 */
using System.Collections.Generic;

namespace Elnenor.MAM.QC
{
    public class QCReport
    {
        public bool IsPassed { get; set; }
        public int WarningCount { get; set; }
        public int ErrorCount { get; set; }
        public string RawData { get; set; }
        public IList<QCWarning> Warnings { get; set; }
        public IList<QCError> Errors { get; set; }
    }

    public class QCWarning : QCInfoItem { }
    public class QCError : QCInfoItem { }

    public class QCInfoItem
    {
        public string Code { get; set; }
        public string Description { get; set; }

    }


}
