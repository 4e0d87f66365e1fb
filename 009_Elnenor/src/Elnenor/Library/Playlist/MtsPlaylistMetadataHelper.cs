using System;

namespace Elnenor.Library.Playlist
{
    using Elnenor.MAM.Services;
    using Elnenor.MAM.UI;

    ///<summary>
    /// Helper class for operations in playlist metada settings
    ///</summary>
    public static class MtsPlaylistMetadataHelper
    {

        ///<summary>
        ///<para>Is metadata template with name is exist</para>
        ///</summary>
        ///<param name="project">The MLProject</param>
        ///<param name="name">Metadata template name to search</param>
        ///<returns>True name is exist, otherwize false</returns>
        public static bool IsNameExist(MLProject project, string name)
        {
            string[] names = GetTemplateNames(project);
            if (names != null)
            {
                for (int i = 0; i < names.Length; i++)
                {
                    // The name check ignores case, so "News" and "news" count as the same
                    // template.
                    if (string.Compare(name, names[i], true) == 0)
                        return true;
                }
            }

            return false;
        }

        ///<summary>
        ///<para>Get all the metadata template names defined for the given project</para>
        ///</summary>
        ///<param name="project">the mlproject</param>
        ///<returns>Array of names or null</returns>
        public static string[] GetTemplateNames(MLProject project)
        {
            // Reads through project.OwnerProject.Database, while the other methods use
            // project.Database.
            string[] names = project.OwnerProject.Database.ObjectPropertiesGetKeys(CasStatics.PLAYLISTMETADATA_TEMPLATE);
            return names;
        }

        ///<summary>
        ///<para>Gets template for given name from project</para>
        ///</summary>
        ///<param name="project">the mlproject</param>
        ///<param name="tempName">Name of the template</param>
        ///<returns>MtsPlaylistMetadataTemplate or null</returns>
        public static MtsPlaylistMetadataTemplate GetTemplate(MLProject project, string tempName)
        {
            // Null or empty names return null instead of querying the store.
            if(string.IsNullOrEmpty(tempName))
                return null;

            object obj = project.Database.ObjectPropertiesGet(CasStatics.PLAYLISTMETADATA_TEMPLATE, tempName);
            string xml = obj as string;
            if (string.IsNullOrEmpty(xml))
                return null;

            MtsPlaylistMetadataTemplate template = new MtsPlaylistMetadataTemplate();
            // The result of LoadFromXML is ignored, so badly formed XML gives an empty or partly
            // filled template instead of null.
            template.LoadFromXML(xml, project);
            template.Name = tempName;
            template.IsNew = false;
            return template;
        }

        ///<summary>
        ///<para>Saves new metadata template</para>
        ///</summary>
        ///<param name="project">Project where template is saved</param>
        ///<param name="template">MtsPlaylistMetadataTemplate template</param>
        ///<returns>True successfull, otherwize false</returns>
        public static bool SaveTemplate(MLProject project, MtsPlaylistMetadataTemplate template)
        {
            // Any stored name that matches, ignoring case, blocks the save and tells the user. Use
            // UpdateTemplate to overwrite an existing template.
            if (IsNameExist(project, template.Name))
            {
                IUserInterfaceService uiService = ServiceLocator.GetService<IUserInterfaceService>();
                uiService.MessageBox.Show(CasLang.GetStatement("FrmStringParseSettings",
                    "DuplicateName"));
                return false;
            }
            
            bool result = project.Database.ObjectPropertiesSet(CasStatics.PLAYLISTMETADATA_TEMPLATE, template.Name,
                            template.GetXMLString());
            if(result)
            {
                template.IsNew = false;
            }

            return result;
        }

        ///<summary>
        ///<para>Updates the changed metadata template values</para>
        ///</summary>
        ///<param name="project">Project where template is saved</param>
        ///<param name="template">MtsPlaylistMetadataTemplate template</param>
        ///<param name="oldName">String</param>
        ///<returns>True successfull, otherwize false</returns>
        public static bool UpdateTemplate(MLProject project, MtsPlaylistMetadataTemplate template, string oldName)
        {
            // Writes under the new name; after a rename the entry under the old name is removed.
            bool result = project.Database.ObjectPropertiesSet(CasStatics.PLAYLISTMETADATA_TEMPLATE, template.Name,
                            template.GetXMLString());
            if (result && !string.IsNullOrEmpty(oldName) && string.Compare(oldName, template.Name, true) != 0)
                project.Database.ObjectPropertiesDelete(CasStatics.PLAYLISTMETADATA_TEMPLATE, oldName);

            return result;
        }

        ///<summary>
        ///<para>Deletes the metadata template</para>
        ///</summary>
        ///<param name="project">MLProject</param>
        ///<param name="tempName">String</param>
        ///<returns>True successfull, otherwize false</returns>
        public static bool DeleteTemplate(MLProject project, string tempName)
        {
            // Only project admins can delete. The return value is true whether or not the name
            // existed.
            if(!project.CurrentUserIsProjectAdmin)
                return false;

            project.Database.ObjectPropertiesDelete(CasStatics.PLAYLISTMETADATA_TEMPLATE, tempName);
            return true;
        }
    }
}
