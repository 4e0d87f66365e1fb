/*
 * Reports one QC task's id, status, result and integer progress value.
 */
using Elnenor.MAM.Enums;
using System;
using System.Threading.Tasks;

namespace Elnenor.MAM.QC
{
    public class QCTaskInfo
    {
        public string TaskID { get; set; }
        public MtsOperationStatus TaskStatus { get; set; }
        public MtsOperationResult TaskResult { get; set; }
        public int Progress { get; set; }
    }
}
