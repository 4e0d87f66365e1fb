/*
 * Saves, loads, lists and deletes named lists of search criteria as project object properties, all
 * under one property key. Saving flattens each criterion to field and subfield IDs, criteria type
 * and the string forms of its two values, writes them as XML, and stores the text under the given
 * name. Loading reads that text back with a forward-only XML reader, looks fields up again by ID,
 * and parses values against the criterion's field. Both save and load report exceptions through
 * the application informer service instead of throwing them.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System.Text;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;

namespace Elnenor.Extensions
{
    public static class ProjectExtensions
    {
        /// <summary>
        /// Every profile is stored beneath this key with its name as the sub-key, which is how
        /// LoadSavedSearchProfileNames can list them and DeleteSavedSearchProfile can remove one.
        /// </summary>
        public const string PROPERTY_KEY = "SearchCriteriaList";

        public static bool SaveSearchCriterias(this MLProject project, string name, List<CasCriteria> criteriasToBeSaved)
        {
            // An empty list stores nothing and returns false, and a null list throws from Count().
            if (criteriasToBeSaved.Count() == 0)
            {
                return false;
            }

            // A missing Field or SubField is written as ID 0.
            var simplifiedCriterias = criteriasToBeSaved.Select(f => new
            {
                FieldId = f.Field != null ? f.Field.ID : 0,
                SubFieldId = f.SubField != null ? f.SubField.ID : 0,
                FirstValue = f.FirstValue,
                SecondValue = f.SecondValue,
                CriteriaType = f.CriteriaType
            });

            MemoryStream stream = new MemoryStream(1024);
            // No WriteStartDocument call is made, so the stored text starts directly with the
            // criterias element.
            XmlTextWriter writer = new XmlTextWriter(stream, Encoding.Unicode);
            try
            {
                writer.WriteStartElement("criterias");
                foreach (var simplifiedCriteria in simplifiedCriterias)
                {
                    writer.WriteStartElement("criteria");
                    writer.WriteElementString("FieldId", simplifiedCriteria.FieldId.ToString());
                    writer.WriteElementString("SubFieldId", simplifiedCriteria.SubFieldId.ToString());
                    // Convert.ToString writes the enum member name, which LoadSearchCriterias
                    // turns back into the value with Enum.Parse.
                    writer.WriteElementString("CriteriaType", Convert.ToString(simplifiedCriteria.CriteriaType));

                    // A null value writes no element, so the loader leaves that value unset.
                    if (simplifiedCriteria.FirstValue != null)
                    {
                        writer.WriteStartElement("FirstValue");
                        writer.WriteAttributeString("Type", simplifiedCriteria.FirstValue.GetType().ToString());
                        // The value is stored only as ToString text, so loading has to parse it
                        // again, which it does against the criterion's Field.
                        writer.WriteString(simplifiedCriteria.FirstValue.ToString());
                        writer.WriteEndElement();
                    }

                    if (simplifiedCriteria.SecondValue != null)
                    {
                        writer.WriteStartElement("SecondValue");
                        writer.WriteAttributeString("Type", simplifiedCriteria.SecondValue.GetType().ToString());
                        writer.WriteString(simplifiedCriteria.SecondValue.ToString());
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                // Flush moves the buffered XML into the memory stream, and the stream is then
                // rewound so that the reader starts at its first byte.
                writer.Flush();
                stream.Position = 0;

                StreamReader reader = new StreamReader(stream);
                var xml = reader.ReadToEnd();
                // The whole XML document is stored as one text value under the profile name.
                project.Database.ObjectPropertiesSet(PROPERTY_KEY, name, xml);
            }
            catch (Exception ex)
            {
                // A failure while writing or storing is reported here. Control then reaches the
                // return below, so the method still returns true.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(null, new ObmenoExceptionArg("SaveSearchProfiles", ex));
            }
            finally
            {
                // Closing the XmlTextWriter also closes the memory stream, which is safe at this
                // point because the text has already been read out.
                writer.Close();
            }
            return true;
        }

        public static List<CasCriteria> LoadSearchCriterias(this MLProject project, string name)
        {
            // Only the name is checked here; a null project fails on its first use.
            if (name == null) throw new ArgumentNullException("name");

            List<CasCriteria> result = new List<CasCriteria>();
            
            object obj = project.Database.ObjectPropertiesGet(PROPERTY_KEY, name);

            // When nothing is stored under the name, the result is an empty list, not null.
            if (obj == null) return result;

            MemoryStream ms = new MemoryStream(1024);
            // The stored text is written into a memory stream and rewound so that XmlTextReader
            // can read it as a stream.
            StreamWriter sw = new StreamWriter(ms);
            sw.WriteLine(obj.ToString());
            sw.Flush();
            ms.Position = 0;
            
            XmlTextReader xtr = new XmlTextReader(ms);
            // With no resolver, the reader does not fetch any external resources referred to in
            // the stored text.
            xtr.XmlResolver = null;
            try
            {
                while (xtr.Read())
                {
                    // Every node is skipped until a criteria start element is found; the criterias
                    // root and the nodes between entries are passed over this way.
                    if (xtr.EOF || xtr.NodeType != XmlNodeType.Element || xtr.Name != "criteria") continue;
                    var criteria = new CasCriteria();
                    int fieldId = 0;
                    // ReadStartElement moves onto the first child. Each ReadElementString below
                    // then steps past its element, so the checks only match children that appear
                    // in the order SaveSearchCriterias writes them.
                    xtr.ReadStartElement("criteria");
                    if (xtr.Name == "FieldId" && xtr.NodeType == XmlNodeType.Element)
                    {
                        // Non-numeric text makes int.Parse throw, which ends the whole load in the
                        // catch, but the criteria already added are kept.
                        fieldId = int.Parse(xtr.ReadElementString("FieldId"));
                        criteria.Field = project.Database.FieldGet(fieldId);
                    }
                    if (xtr.Name == "SubFieldId" && xtr.NodeType == XmlNodeType.Element)
                    {
                        fieldId = int.Parse(xtr.ReadElementString("SubFieldId"));
                        criteria.SubField = project.Database.FieldGet(fieldId);
                    }
                    if (xtr.Name == "CriteriaType" && xtr.NodeType == XmlNodeType.Element)
                    {
                        // An unknown name makes Enum.Parse throw, which ends the load the same way
                        // as a bad ID.
                        criteria.CriteriaType = (CasCriteriaType) Enum.Parse(typeof (CasCriteriaType), xtr.ReadElementString("CriteriaType"));
                    }
                    if (xtr.Name == "FirstValue" && xtr.NodeType == XmlNodeType.Element)
                    {
                        // MoveToAttribute positions the reader on Type and ReadAttributeValue
                        // moves onto its text. The Read that follows leaves the attribute for the
                        // element's text content, and its Value is the stored string.
                        if (xtr.MoveToAttribute("Type") && xtr.ReadAttributeValue())
                        {
                            var type = xtr.Value;
                            xtr.Read();
                            var value = xtr.Value;
                            // The value is parsed against criteria.Field, so FieldId has to be
                            // read before the value for the parse to have a field to work with.
                            criteria.FirstValue = MtsMetadataValueType.ParseValue(criteria.Field, value);
                        }
                        // This moves from the value text onto the FirstValue end tag.
                        xtr.Read();
                        // past the end tag, onto the second value if there is one
                        xtr.Read();
                    }
                    if (xtr.Name == "SecondValue" && xtr.NodeType == XmlNodeType.Element)
                    {
                        if (xtr.MoveToAttribute("Type") && xtr.ReadAttributeValue())
                        {
                            var type = xtr.Value;
                            xtr.Read();
                            var value = xtr.Value;
                            // The second value is also parsed against the main Field, not the
                            // SubField.
                            criteria.SecondValue = MtsMetadataValueType.ParseValue(criteria.Field, value);
                        }
                        // This leaves the reader on the SecondValue end tag; the outer Read loop
                        // then moves on past it and past the criteria end tag to the next criteria
                        // element.
                        xtr.Read();
                    }
                    // Every criteria element adds an entry, even when some of its children were
                    // missing and their properties are left at their defaults.
                    result.Add(criteria);
                }
            }
            catch(Exception ex)
            {
                // Parse and lookup failures are reported instead of thrown, and the list built so
                // far is still returned.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(null, new ObmenoExceptionArg("LoadSearchProfile", ex));
            }
            finally
            {
                // Closing the StreamWriter also closes the memory stream that the XML reader was
                // reading.
                sw.Close();
                xtr.Close();
            }

            return result;
        }

        public static string[] LoadSavedSearchProfileNames(this MLProject project)
        {
            if (project == null) throw new ArgumentNullException("project");
            // When the project has no database, the method returns null rather than an empty
            // array.
            if (project.Database == null) return null;
            return project.Database.ObjectPropertiesGetKeys(PROPERTY_KEY);
        }

        public static void DeleteSavedSearchProfile(this MLProject project, string profileName)
        {
            if (project == null) throw new ArgumentNullException("project");
            if (profileName == null) throw new ArgumentNullException("profileName");
            // The profile is removed from the same property key that the save and load methods
            // use.
            project.Database.ObjectPropertiesDelete(PROPERTY_KEY, profileName);
        }
    }
}
