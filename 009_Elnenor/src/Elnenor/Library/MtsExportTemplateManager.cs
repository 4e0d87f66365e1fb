/*
 * Stores export templates as key/value properties in the project database. Under the ID
 * PROPERTY_KEY, each template GUID maps to the template's AsString text. The template's files are
 * separate properties under the GUID itself, with keys prefixed CODE# for code files and REQ# for
 * required files. Load rebuilds a template from both parts, Save writes a new entry, Update
 * rewrites only the settings text and Remove deletes both parts.
 */
using Elnenor.Library;
using System;
using System.Collections.Generic;

namespace Elnenor.Library
{
    public class MtsExportTemplateManager
    {
        public const string PROPERTY_KEY = "ExportTemplate";

        public const string KEY_TEMPLATE = "Template";
    
        private const string PREFIX_REQUIRED = "REQ#";
        private const string PREFIX_CODE = "CODE#";
        private readonly MLProject m_Project;

        public MtsExportTemplateManager(MLProject project)
        {
            this.m_Project = project;
        }

        /// <summary>
        /// Runs lazily, so the database is queried only when the result is enumerated. Load can
        /// yield null for a GUID whose entry is empty or whose properties come back null, so
        /// callers must expect null items.
        /// </summary>
        public IEnumerable<MtsExportTemplate> GetAll()
        {
            var keys = m_Project.Database.ObjectPropertiesGetKeys(PROPERTY_KEY);

            if (keys == null)
                yield break;

            foreach (var key in keys)
            {
                var template = this.Load(key);
                yield return template;
            }

        }

        public MtsExportTemplate Load(string guid)
        {
            if (string.IsNullOrEmpty(guid))
                throw new ArgumentNullException("guid", "template guid cannot be null or empty");

            string serializedTemplate = Convert.ToString(m_Project.Database.ObjectPropertiesGet(MtsExportTemplateManager.PROPERTY_KEY, guid));

            if (string.IsNullOrEmpty(serializedTemplate))
                return null;

            // deserialize template
            var template = new MtsExportTemplate();
            // The GUID is not in the serialized text and is assigned after parsing.
            template.FromString(serializedTemplate);
            template.GUID = guid;

            // When the property lookup for the GUID returns null, the whole template counts as
            // missing.
            var tempalteProps = m_Project.Database.ObjectPropertiesGetAll(template.GUID);
            if (tempalteProps == null)
                return null;

            foreach (System.Collections.DictionaryEntry prop in tempalteProps)
            {
                var propKey = Convert.ToString(prop.Key);
                // The prefix is stripped to get the file name, so CODE#Main.cs is stored as
                // Main.cs; keys with other prefixes are ignored. Required file values must be byte
                // arrays or the cast throws.
                if (propKey.StartsWith(PREFIX_CODE))
                {
                    template.CodeFileContents.Add(propKey.Substring(PREFIX_CODE.Length), Convert.ToString(prop.Value));
                }
                else if (propKey.StartsWith(PREFIX_REQUIRED))
                {
                    template.RequiredFileContents.Add(propKey.Substring(PREFIX_REQUIRED.Length), (byte[])prop.Value);
                }
            }

            return template;
        }

        /// <summary>
        /// A fresh GUID is generated and written back to the template every time, so saving the
        /// same object twice creates two stored templates; Update changes an existing one instead.
        /// </summary>
        public void Save(MtsExportTemplate template)
        {
            if (template == null)
                throw new ArgumentNullException("template");

            // serialize template
            Guid guid = Guid.NewGuid();
            template.GUID = guid.ToString();
            string serializedTemplate = template.AsString();
            m_Project.Database.ObjectPropertiesSet(PROPERTY_KEY, template.GUID, serializedTemplate);

            // save files
            foreach (var file in template.CodeFileContents)
            {
                m_Project.Database.ObjectPropertiesSet(template.GUID, PREFIX_CODE + file.Key, file.Value);
            }

            foreach (var file in template.RequiredFileContents)
            {
                m_Project.Database.ObjectPropertiesSet(template.GUID, PREFIX_REQUIRED + file.Key, file.Value);
            }
        }

        /// <summary>
        /// Deletes the index entry first, then every property stored under the GUID, which removes
        /// the template's files.
        /// </summary>
        public void Remove(string guid)
        {
            if (string.IsNullOrEmpty(guid))
                throw new ArgumentNullException("guid", "template guid cannot be null or empty");

            m_Project.Database.ObjectPropertiesDelete(PROPERTY_KEY, guid);
            m_Project.Database.ObjectPropertiesDelete(guid);
        }


        /// <summary>
        /// Needs template.GUID from Load or Save. Only the settings text is rewritten; stored code
        /// and required files stay as they were.
        /// </summary>
        public void Update(MtsExportTemplate template)
        {
            if (template == null)
                throw new ArgumentNullException("template", "template cannot be null or empty");

            m_Project.Database.ObjectPropertiesSet(MtsExportTemplateManager.PROPERTY_KEY, template.GUID, template.AsString());
        }

    }
}
