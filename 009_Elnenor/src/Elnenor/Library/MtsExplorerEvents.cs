using System;

namespace Elnenor.Library
{
    /// <summary>
    /// Events the explorer of the application listens to: a project's connection to a server
    /// (processing, archive) changed, so its server views are refreshed.
    /// </summary>
    public static class MtsExplorerEvents
    {
        public static event Action<MLProject> ServerConnectionStateChanged;

        public static void ServerConnectionChanged(MLProject project)
        {
            Action<MLProject> handler = ServerConnectionStateChanged;
            if (handler != null)
                handler(project);
        }
    }
}
