/*
 * Declares two delegate types: one takes any object, the other takes an archive project, an object
 * and an archive package.
 */
using Elnenor.Utility;
namespace Elnenor.Library
{
    public delegate void ObjectHandler(object obj);
    public delegate void OnPrepareArchivePackageEventHandler(CasArchiveProject archiveProject, CasObject obj, CasArchivePackage archivePackage);
}
