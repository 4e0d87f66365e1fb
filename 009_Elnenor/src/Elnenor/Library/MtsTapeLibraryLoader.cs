using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;

namespace Elnenor.Library
{
    /// <summary>
    /// Brings nearline files (on a tape library behind the file system) back on line: each
    /// queued object's source or proxy file is read through once, which makes the storage recall
    /// it, while the object carries the Restoring status. OnRestored reports each object whose
    /// file came back.
    /// </summary>
    public class MtsTapeLibraryLoader
    {
        private readonly List<CasObject> m_Restoring = new List<CasObject>();

        public event CasObjectHandler OnRestored;

        /// <summary>
        /// Queues the restore of the object's source or proxy file; false when the object is
        /// already being restored or has no such file path.
        /// </summary>
        public bool Add(CasObject obj, MLProject project, string userID, MtsTapeRestorerArg arg)
        {
            string path = "";
            if (obj == null || obj.Metadata == null)
                return false;
            bool hasPath = arg == MtsTapeRestorerArg.Proxy ? obj.Metadata.GetOneOfProxyPath(ref path) : obj.Metadata.GetOneOfPath(ref path);
            if (!hasPath && string.IsNullOrEmpty(path))
                path = arg == MtsTapeRestorerArg.Proxy ? obj.Metadata.GetString(CFields.Elnenor_Media_Proxy_Path) : obj.Metadata.GetFullPath();
            if (string.IsNullOrEmpty(path))
                return false;

            lock (m_Restoring)
            {
                if (obj.StatusContains(CasObjectStatus.Restoring) || m_Restoring.Exists(o => o.ObjectID == obj.ObjectID && o.OwnerProject == project))
                    return false;
                m_Restoring.Add(obj);
                obj.StatusAdd(CasObjectStatus.Restoring);
            }

            Thread thread = new Thread(() => restore(obj, project, userID, path));
            thread.IsBackground = true;
            thread.Start();
            return true;
        }

        private void restore(CasObject obj, MLProject project, string userID, string path)
        {
            bool restored = false;
            try
            {
                byte[] buffer = new byte[1 << 20];
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    while (stream.Read(buffer, 0, buffer.Length) > 0)
                    {
                    }
                }
                restored = true;
                if (project != null && project.Database != null)
                    project.Database.AddAction(CasActionGroup.Archive, obj.ObjectName, CasActionType.Retrieve, "Restored: " + path, obj.ObjectID, userID);
            }
            catch (Exception ex)
            {
                IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
                if (informer != null)
                    informer.ExceptionMessage(this, new MtsExceptionArg("MtsTapeLibraryLoader: " + path, ex));
            }
            finally
            {
                lock (m_Restoring)
                {
                    m_Restoring.Remove(obj);
                    obj.StatusRemove(CasObjectStatus.Restoring);
                }
            }

            if (restored)
            {
                obj.FileAccesType = MtsFileAccessType.Accessible;
                CasObjectHandler handler = OnRestored;
                if (handler != null)
                    handler(obj);
            }
        }
    }
}
