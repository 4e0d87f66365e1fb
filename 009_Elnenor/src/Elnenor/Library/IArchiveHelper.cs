/*
 * Declares archive operations: building a package from a new and a reference object, pushing a job
 * over a connection, and cancelling one.
 */
using Elnenor.Servers;
using Elnenor.Utility;

namespace Elnenor.Library
{
    public interface IArchiveHelper
    {
        int GetPackage(CasObject newObject, CasObject refObject, CasArchivePackage package, MtsArchiveParams archParams, bool blnApplyToAll);
        void Push(CasArchiveJob Job, ElnenorConnection elnenorConn);
        void ResetApplyToAllItems();
        void CancelPushJob(CasArchiveJob Job);
    }
}
