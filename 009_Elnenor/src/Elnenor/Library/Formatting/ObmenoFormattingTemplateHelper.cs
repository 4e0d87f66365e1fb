/*
 * Stores formatting templates and loads them again. Each template is saved as an XML string in the
 * project database's object properties under the CasStatics.FORMATTING_TEMPLATE key, using the
 * template GUID as the property name. Template names must be unique regardless of case; the check
 * reloads and parses every stored template on each call. Save and update show a duplicate-name
 * message and return false when a name is already taken. Templates can also be exported to, or
 * imported from, an XML file whose root element is FormattingTemplates.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO;

using Elnenor.MAM.Services;


namespace Elnenor.Library.Formatting
{
    public static class ObmenoFormattingTemplateHelper
    {
        /// <summary>
        /// Entries whose XML fails to load are skipped without notice, so the list can hold fewer
        /// templates than there are stored entries.
        /// </summary>
        public static List<MtsFormattingTemplate> GetAllTemplates(CasObject obj)
        {
            Hashtable ht = obj.OwnerProject.Database.ObjectPropertiesGetAll(CasStatics.FORMATTING_TEMPLATE);
            List<MtsFormattingTemplate> temps = new List<MtsFormattingTemplate>(ht != null ? ht.Count : 0);
            
            if (ht != null)
            {
                foreach (string strTemp in ht.Values)
                {
                    MtsFormattingTemplate temp = new MtsFormattingTemplate();
                    
                    if (temp.LoadFromXML(strTemp, obj.OwnerProject))
                    {
                        temps.Add(temp);
                    }
                }
            }
            return temps;
        }

        /// <summary>
        /// Compares the name with every stored template, ignoring case. For example, "Report"
        /// matches an existing "REPORT".
        /// </summary>
        public static bool IsNameExist(CasObject obj, string name)
        {
            List<MtsFormattingTemplate> temps = GetAllTemplates(obj);
            for (int i = 0; i < temps.Count; i++)
            {
                if (string.Compare(name, temps[i].Name, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null when no property is stored under the GUID, or when the stored value is not
        /// a non-empty string.
        /// </summary>
        public static MtsFormattingTemplate GetTemplate(CasObject obj, string tempGUID)
        {

            object prpVal = obj.OwnerProject.Database.ObjectPropertiesGet(CasStatics.FORMATTING_TEMPLATE, tempGUID);
            string sXML = prpVal as string;
            
            if (string.IsNullOrEmpty(sXML))
            {
                return null;
            }
            MtsFormattingTemplate temp = new MtsFormattingTemplate();
            temp.LoadFromXML(sXML, obj as MLProject);
            return temp;
        }

        /// <summary>
        /// On success the template is stored under its GUID, and a new GUID is created first if it
        /// has none.
        /// </summary>
        public static bool SaveTemplate(CasObject obj, MtsFormattingTemplate template)
        {
            if (IsNameExist(obj, template.Name))
            {
                ServiceLocator.GetService<Elnenor.MAM.UI.IUserInterfaceService>().MessageBox.Show(CasLang.GetStatement("FrmStringParseSettings", "DuplicateName"));
                return false;
            }

            if (template.GUID == null)
            {
                template.GUID = Guid.NewGuid().ToString();
            }

            bool success = obj.OwnerProject.Database.ObjectPropertiesSet(CasStatics.FORMATTING_TEMPLATE,
                    template.GUID, template.GetXMLString());

            // When the write fails, the GUID is cleared so that a later save creates a fresh one.
            if (!success)
            {
                template.GUID = null;
            }
            return success;
        }

        /// <summary>
        /// The duplicate-name check runs only when the name has changed, ignoring case, so saving a
        /// template under its own name is not rejected as a duplicate of itself.
        /// </summary>
        public static bool UpdateTemplate(CasObject obj, MtsFormattingTemplate template, string oldName)
        {
            if (string.Compare(oldName, template.Name, true) != 0 && IsNameExist(obj, template.Name))
            {
                ServiceLocator.GetService<Elnenor.MAM.UI.IUserInterfaceService>().MessageBox.Show(CasLang.GetStatement("FrmStringParseSettings", "DuplicateName"));
                
                return false;
            }

            // The old entry is deleted before writing; a failed write restores the previous value.
            string oldXML = obj.OwnerProject.Database.ObjectPropertiesGet(CasStatics.FORMATTING_TEMPLATE, template.GUID) as string;
            obj.OwnerProject.Database.ObjectPropertiesDelete(CasStatics.FORMATTING_TEMPLATE, template.GUID);

            bool success = obj.OwnerProject.Database.ObjectPropertiesSet(CasStatics.FORMATTING_TEMPLATE,
                template.GUID, template.GetXMLString());
            
            if (!success && !string.IsNullOrEmpty(oldXML))
            {
                obj.OwnerProject.Database.ObjectPropertiesSet(CasStatics.FORMATTING_TEMPLATE, template.GUID, oldXML);
            }
            return success;
        }

        /// <summary>
        /// Only project administrators can delete. For them the method returns true without
        /// checking whether a property existed under the GUID.
        /// </summary>
        public static bool DeleteTemplate(CasObject obj, string tempGUID)
        {
            if (!obj.OwnerProject.CurrentUserIsProjectAdmin)
            {
                return false;
            }
            obj.OwnerProject.Database.ObjectPropertiesDelete(CasStatics.FORMATTING_TEMPLATE, tempGUID);
            return true;
        }

        #region Transfer template between profiles
        public static void ExportTemplates(List<MtsFormattingTemplate> templates, string filePath)
        {
            // The file is overwritten, not appended to, and is written as UTF-8.
            StreamWriter sw = new StreamWriter(filePath, false, Encoding.UTF8);
            XmlTextWriter xtw = new XmlTextWriter(sw);
            xtw.Formatting = System.Xml.Formatting.Indented;

            xtw.WriteStartDocument();
            xtw.WriteStartElement("FormattingTemplates");
            
            for (int i = 0; i < templates.Count; i++)
            {
                // Each template writes its own XML inside the shared FormattingTemplates root
                // element.
                templates[i].WriteXML(xtw);
            }

            xtw.WriteEndElement();
            xtw.WriteEndDocument();

            xtw.Flush();
            sw.Flush();
            sw.Close();
        }

        public static List<MtsFormattingTemplate> LoadTemplatesFromFile(string filePath, MLProject project)
        {
            XmlDocument xd = new XmlDocument();
            // With no resolver, the document's external references are not fetched while loading.
            xd.XmlResolver = null;
            // The reader detects the file's encoding from its byte-order mark.
            using (StreamReader sr = new StreamReader(filePath, true))
            {
                xd.Load(sr);
            }

            // Only FormattingTemplate elements directly under a FormattingTemplates root are read;
            // templates that fail to load are skipped.
            XmlNodeList nl = xd.SelectNodes("FormattingTemplates/FormattingTemplate");
            List<MtsFormattingTemplate> tempList = new List<MtsFormattingTemplate>(nl.Count);

            for (int i = 0; i < nl.Count; i++)
            {
                XmlNode node = nl[i];
                MtsFormattingTemplate temp = new MtsFormattingTemplate();
                
                if (temp.LoadFromXML(node, project))
                {
                    tempList.Add(temp);
                }
            }

            return tempList;
        }
        #endregion
    }
}
