/*
 * Carries the result of one access check on a location: a local path and a UNC path for it, the
 * FileAccess the caller needs, and flags for existence, read, write and file-versus-folder. The
 * constructor fills the three inputs and starts every flag at false, so a fresh value reports the
 * location as missing and inaccessible until a checker sets the flags.
 */
using System;
using System.IO;

namespace Elnenor.Servers.MPS
{
    /// <summary>
    /// 
    /// </summary>
    [Serializable]
    public struct FolderAccessData
    {
        /// <summary>
        /// 
        /// </summary>
        public string LocalPath;
        /// <summary>
        /// 
        /// </summary>
        public string UncPath;
        /// <summary>
        /// 
        /// </summary>
        public System.IO.FileAccess RequiredAccessType;
        /// <summary>
        /// 
        /// </summary>
        public bool IsExist;
        /// <summary>
        /// 
        /// </summary>
        public bool CanRead;
        /// <summary>
        /// 
        /// </summary>
        public bool CanWrite;
        /// <summary>
        /// 
        /// </summary>
        public bool IsFile;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pathLocal"></param>
        /// <param name="pathUnc"></param>
        /// <param name="requiredAccess"></param>
        public FolderAccessData(string pathLocal, string pathUnc, FileAccess requiredAccess)
        {
            LocalPath = pathLocal;
            UncPath = pathUnc;
            RequiredAccessType = requiredAccess;
            IsExist = false;
            CanRead = false;
            CanWrite = false;
            IsFile = false;
        }
    }
}
