using System;
using System.Collections.Generic;
using System.Text;
using Elnenor.Library.Enums;

namespace Elnenor.Library.Playlist
{
    /// <summary>
    /// Playout server stored as a CasObject with its settings in metadata. Its prompters are linked
    /// by ID in metadata item 3418.
    /// </summary>
    public class MtsPlayoutServer : CasObject
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public MtsPlayoutServer()
        {
            ObjectType = Elnenor.Library.Enums.CasObjectType.PlayoutServer;
        }
        #region Public properties

        /// <summary>
        /// Gets or sets central media content location.
        /// ###Note: This is a UNC path.
        /// </summary>
        public string CentralContentLocation
        {
            get
            {
                // When metadata is not loaded, the getter returns null and the setter does
                // nothing.
                if (Metadata == null) return null;
                return Metadata.GetString(3402);
            }
            set
            {
                if (Metadata == null) return;
                Metadata.AddItem(3402, value);
            }
        }

        /// <summary>
        /// Gets or sets CCS content local path.
        /// For UNC path(accessed by UNC) target, the path is UNC. For windows installed server app, this value is the path in its own local drive. 
        /// </summary>
        public string ContentLocalPath
        {
            get
            {
                if (Metadata == null) return null;
                return Metadata.GetString(3422);
            }
            set
            {
                if (Metadata == null) return;
                Metadata.AddItem(3422, value);
            }
        }
        #endregion

        /// <summary>
        /// Builds an unsaved server object under the project. The computer name is used both as
        /// metadata item 3417 and as the object name.
        /// </summary>
        public static MtsPlayoutServer CreateNewPlayoutServer(MLProject project, string compName)
        {
            MtsPlayoutServer prompter = new MtsPlayoutServer();
            prompter.ParentObject = project;
            prompter.OwnerProject = project;
            prompter.Metadata = new CasMetadata(prompter);
            prompter.Metadata.AddItem(2020, 20);
            //Add computer name
            prompter.Metadata.AddItem(3417, compName);

            prompter.ObjectName = compName;
            return prompter;
        }

        /// <summary>
        /// Gets list of supported video file formats by playout server(if exist).
        /// </summary>
        /// <returns></returns>
        public List<MtsFileFormat> GetSupportedVideoFormats()
        {
            return GetFormatList(3510);
        }

        /// <summary>
        /// Gets list of supported audio file formats by playout server(if exist).
        /// </summary>
        /// <returns></returns>
        public List<MtsFileFormat> GetSupportedAudioFormats()
        {
            return GetFormatList(3511);
        }

        /// <summary>
        /// Gets list of supported image file formats by playout server(if exist).
        /// </summary>
        /// <returns></returns>
        public List<MtsFileFormat> GetSupportedImageFormats()
        {
            return GetFormatList(3512);
        }

        #region Prompter attaching

        /// <summary>
        /// Attaches a prompter to attached prompters list.
        /// </summary>
        /// <param name="prompter"></param>
        /// <returns></returns>
        public bool AttachPrompter(CasObject prompter)
        {
            // Metadata item 3418 holds the attached prompter IDs as decimal strings separated by
            // char 7. Attaching the same ID twice returns false.
            string value = Metadata.GetString(3418);
            bool valueEmpty = string.IsNullOrEmpty(value);

            if (!valueEmpty)
            {
                //Search if the prompter already attached
                string prompterIDStr = prompter.ObjectID.ToString();
                string[] oldIDs = value.Split(new char[] { (char)7 });
                foreach (string id in oldIDs)
                {
                    if (id == prompterIDStr) return false;
                }
            }

            //Build new ID string
            if (valueEmpty)
            {
                value += prompter.ObjectID.ToString();
            }
            else
            {
                value = value + (char)7 + prompter.ObjectID.ToString();
            }

            //Save new string to items
            CasMetadataItem item = Metadata.AddItem(3418, value);
            // Only the changed item is saved to the database.
            Metadata.Save(item);

            return true;
        }

        /// <summary>
        /// Detaches a prompter from attached prompters list.
        /// </summary>
        /// <param name="prompter"></param>
        /// <returns></returns>
        public bool DetachPrompter(CasObject prompter)
        {
            string value = Metadata.GetString(3418);
            if (string.IsNullOrEmpty(value)) return false;
            
            string prompterIDStr = prompter.ObjectID.ToString();
            // Only the first matching ID is removed. The rebuild loop below also skips every other
            // copy of that ID and any empty entries.
            string[] ids = value.Split(new char[] { (char)7 });
            bool flag = false;
            for (int i = 0; i < ids.Length; i++)
            {
                if (ids[i] == prompterIDStr)
                {
                    ids[i] = null;
                    flag = true;
                    break;
                }
            }
            if (flag)
            {
                string valueStr = null;
                for (int i = 0; i < ids.Length; i++)
                {
                    if (ids[i] == prompterIDStr || string.IsNullOrEmpty(ids[i])) continue;
                    valueStr = valueStr + (char)7 + ids[i];
                }
                // If no IDs remain, the metadata item is deleted instead of being saved as an
                // empty string.
                if (!string.IsNullOrEmpty(valueStr))
                {
                    // Each kept ID is prefixed with a separator, so the first character is always
                    // a char 7 and is stripped here.
                    valueStr = valueStr.Remove(0, 1);//remove first (char)7 value.
                    CasMetadataItem item = Metadata.AddItem(3418, valueStr);
                    Metadata.Save(item);
                }
                else
                {
                    Metadata.DeleteItem(3418);
                }
                // The prompter is also removed from the loaded child objects, keyed by its GUID.
                this.ChildObjects.Remove(prompter.GUID);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets all prompters linked with this playout server.
        /// </summary>
        /// <returns></returns>
        public List<CasObject> GetPrompters()
        {
            List<CasObject> prompters = new List<CasObject>();

            string value = Metadata.GetString(3418);
            if (string.IsNullOrEmpty(value)) return prompters;
            string[] ids = value.Split(new char[] { (char)7 });
            if (ids.Length == 0) return prompters;
            for (int i = 0; i < ids.Length; i++)
            {
                // Empty entries are skipped. A non-numeric entry makes int.Parse throw.
                if (ids[i].Length == 0) continue;
                int id = int.Parse(ids[i]);
                CasObject newPrompter = this.OwnerProject.Database.ObjectGet(id);
                // Prompters that are missing or deleted in the database are left out.
                if (newPrompter != null && !newPrompter.IsDeleted)
                {
                    prompters.Add(newPrompter);
                }
            }

            return prompters;
        }
        #endregion

        /// <summary>
        /// Playout server can't be moved.
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        public override bool MoveTo(CasObject parent)
        {
            // Always returns false, so a playout server never moves to another parent.
            return false;
        }
    }//Class :END

    
}
