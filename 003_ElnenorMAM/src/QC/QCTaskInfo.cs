using Elnenor.MAM.Enums;
using System;
using System.Threading.Tasks;

namespace Elnenor.MAM.QC
{
    public class QCTaskInfo
    {
        public string TaskID { get; set; }
        public ObmenoOperationStatus TaskStatus { get; set; }
        public ObmenoOperationResult TaskResult { get; set; }
        /// <summary>
        /// The setter does not check the range of this value.
        /// </summary>
        public int Progress { get; set; }
    }
}
