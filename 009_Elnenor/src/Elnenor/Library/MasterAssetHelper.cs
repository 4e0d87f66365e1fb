using System.IO;
using Elnenor.Library.Enums;

namespace Elnenor.Library
{
    /// <summary>
    /// Master assets: one object of type MasterAsset per file content (file signature) in a media
    /// project, standing for the file that assets refer to.
    /// </summary>
    public static class MasterAssetHelper
    {
        /// <summary>
        /// After the file behind an asset changed: the master asset of the file it has now, made
        /// when missing. Null outside media projects or when the file is not there.
        /// </summary>
        public static CasObject ChangeMasterAsset(CasObject obj, string userID)
        {
            if (obj == null || obj.OwnerProject == null || obj.OwnerProject.ProjectType != CasProjectType.MEDIA || obj.Metadata == null)
                return null;

            string path = obj.Metadata.GetFullPath();
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;

            return CreateMasterAsset(ObmenoFileHasher.ComputeMD5Hash(path), path, obj.OwnerProject, obj.ObjectName, userID);
        }

        /// <summary>
        /// The master asset of the file signature; when the project has none yet, one is made from
        /// the file, named and signed, with the user as its creator.
        /// </summary>
        public static CasObject CreateMasterAsset(string fileSignature, string path, MLProject project, string objectName, string userID)
        {
            if (string.IsNullOrEmpty(fileSignature) || project == null)
                return null;

            CasObject master = project.Database.MasterAssetExists(fileSignature);
            if (master != null)
                return master;

            master = new CasObject(path, false, project, null);
            master.Analyze();
            master.ObjectType = CasObjectType.MasterAsset;
            master.ObjectName = objectName;

            CasUser user = project.Database.UserGet(userID);
            if (user != null)
            {
                master.Metadata.AddItem(CFields.Elnenor_CreatedBy, user.Username);
                master.Metadata.AddItem(CFields.Elnenor_ModifiedBy, user.Username);
            }

            master.Save();
            master.SaveFileSignature(fileSignature);
            return master;
        }
    }
}
