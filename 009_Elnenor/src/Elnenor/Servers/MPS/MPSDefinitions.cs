using Elnenor.Library;

namespace Elnenor.Servers.MPS
{
    /// <summary>
    /// 
    /// </summary>
    public delegate void MPSJobResultEventHandler(MPSJob job, MPSPackage package);
    /// <summary>
    /// 
    /// </summary>
    public delegate void MPSJobProgressEventHandler(MPSJob job, MPSPackage package);
}
