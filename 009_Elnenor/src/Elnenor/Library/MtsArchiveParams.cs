/*
 * Holds archive settings in public fields: creation type and destination paths in a serializable
 * request, and objects, target parent and parameters for queueing.
 */
using Elnenor.Library.Enums;

namespace Elnenor.Library
{
    [System.Serializable]
    public class MtsArchiveRequestParam
    {
        public CasFileCreationType FileCreationType;
        public string DestinationPath;
        public string ProxyDestinationPath;
    }
    public class MtsArchiveQueueParam
    {
        public CasObjectCollection objList;
        public CasObject targetArchiveParent;
        public Elnenor.Servers.MtsArchiveParams archParams;
    }
}
