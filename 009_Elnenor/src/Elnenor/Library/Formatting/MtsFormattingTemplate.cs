using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace Elnenor.Library.Formatting
{
    /// <summary>
    /// Formatting Template represents a template to extract metadata from a given <see cref="String"/>.
    /// </summary>
    [Serializable]
    public class MtsFormattingTemplate
    {
        private string m_GUID;

        private string m_Name;

        private List<MtsFormattingStep> m_StepList;

        /// <summary>
        /// Initializes a new instance of the MtsFormattingTemplate class.
        /// </summary>
        public MtsFormattingTemplate()
        {
            m_StepList = new List<MtsFormattingStep>(4);
        }

        /// <summary>
        /// Gets or sets the guid.
        /// </summary>
        public string GUID
        {
            get { return m_GUID; }
            internal set { m_GUID = value; }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// Gets the steps.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<MtsFormattingStep> Steps
        {
            get { return m_StepList.AsReadOnly(); }
        }

        /// <summary>
        /// Adds a step to the formatting template.
        /// </summary>
        /// <param name="step">The step to add.</param>
        public void AddStep(MtsFormattingStep step)
        {
            // A step added to a template always gets its owner set here. The same holds for
            // AddStepRange and InsertStep.
            step.OwnerTemplate = this;

            m_StepList.Add(step);
        }

        public void AddStepRange(IEnumerable<MtsFormattingStep> steplist)
        {
            foreach (MtsFormattingStep s in steplist)
            {
                s.OwnerTemplate = this;
               
                m_StepList.Add(s);
            }
        }

        public void InsertStep(MtsFormattingStep step, int pos)
        {
            step.OwnerTemplate = this;

            this.m_StepList.Insert(pos, step);
        }
        
        /// <summary>
        /// Removes a step from the formatting template.
        /// </summary>
        /// <param name="step">The step to remove.</param>
        public void RemoveStep(MtsFormattingStep step)
        {
            // The owner is cleared even if the step is not in this list.
            step.OwnerTemplate = null;

            m_StepList.Remove(step);
        }

        /// <summary>
        /// Removes a step from the formatting template.
        /// </summary>
        /// <param name="stepIndex">The index of the step to remove.</param>
        public void RemoveStep(int stepIndex)
        {
            // An index out of range throws before any state changes.
            m_StepList[stepIndex].OwnerTemplate = null;

            m_StepList.RemoveAt(stepIndex);
        }

        /// <summary>
        /// Removes all steps from the formatting template.
        /// </summary>
        public void RemoveAllSteps()
        {
            for (int i = 0; i < m_StepList.Count; i++)
            {
                m_StepList[i].OwnerTemplate = null;
            }

            m_StepList.Clear();
        }

        /// <summary>
        /// Gets the step with the given guid.
        /// </summary>
        /// <param name="guid">The GUID of the step.</param>
        /// <returns>The step with the given GUID.</returns>
        public MtsFormattingStep GetStep(string guid)
        {
            // Matches by GUID string. Returns null when no step matches.
            return m_StepList.FirstOrDefault(x => { return x.GUID == guid; });
        }

        /// <summary>
        /// Gets the format string which all metadata value gererated with this formatting template has.
        /// </summary>
        /// <returns>The format string.</returns>
        public string GetFormatString()
        {
            string formatString = null;

            for (int i = 0; i < m_StepList.Count; i++)
            {
                MtsFormattingStep step = m_StepList[i];

                // ToStart and ConcatenateValues steps add nothing to the pattern. The result is
                // null when no step contributes.
                if (step.StepType != MtsFormattingStepType.ToStart && step.ExtractionMethod != MtsStringExtractionMethod.ConcatenateValues)
                {
                    formatString += step.GetStepFormatString();
                }
            }

            return formatString;
        }

        /// <summary>
        /// Extracts metadata from the given filename.
        /// </summary>
        /// <param name="dataString">The string that the metadata will be extracted from.</param>
        /// <returns>The formatting result.</returns>
        public List<CasMetadataItem> ExtractData(string dataString)
        {
            // Locks because per-run state (WaitingOtherSteps, LastExtractedData, Completed) lives
            // on the shared step objects. Concurrent extractions would otherwise mix that state.
            lock (this)
            {
                List<CasMetadataItem> retList = new List<CasMetadataItem>();

                List<MtsFormattingStep> lateExecutedSteps = new List<MtsFormattingStep>();

                string workingString = dataString;

                for (int i = 0; i < m_StepList.Count; i++)
                {
                    MtsFormattingStep step = m_StepList[i];
                    // Every step sees the original string plus the working string. The working
                    // string is passed by ref, so steps can consume it for the steps that follow.
                    object extr = step.ExtractData(dataString, ref workingString);

                    // A step that reports it is waiting is deferred. Whatever it returned in this
                    // first pass is discarded.
                    if (step.WaitingOtherSteps)
                    {
                        lateExecutedSteps.Add(step);
                    }
                    else if (extr != null)
                    {
                        CasMetadataItem mdi = createMetadataItem(step.Field, extr);
                        retList.Add(mdi);
                    }
                }

                // The deferred steps run once more, after all other steps have run. There is no
                // third pass, so a non-null result is kept even if the step is still waiting.
                for (int i = 0; i < lateExecutedSteps.Count; i++)
                {
                    MtsFormattingStep step = lateExecutedSteps[i];
                    object extr = step.ExtractData(dataString, ref workingString);

                    if (extr != null)
                    {
                        CasMetadataItem mdi = createMetadataItem(step.Field, extr);
                        retList.Add(mdi);
                    }
                }

                // Reset everything for the next formatting task.
                m_StepList.ForEach(x => { x.Reset(); });

                // Steps that returned null add no item, so the list can be shorter than the step
                // list.
                return retList;
            }
        }
        
        public string GenerateDataString(CasObject obj)
        {
            // Concatenation onto null works in C#. The result stays null only when there are no
            // steps or every step returns null.
            string genData = null;

            for (int i = 0; i < m_StepList.Count; i++)
            {
                genData += m_StepList[i].GenerateDataString(obj);
            }

            return genData;
        }

        /// <summary>
        /// Gets the XML definition string of this Formatting Template.
        /// </summary>
        /// <returns>XML string.</returns>
        public string GetXMLString()
        {
            System.IO.MemoryStream mem = new System.IO.MemoryStream(1024);

            XmlTextWriter writer = new XmlTextWriter(mem, Encoding.UTF8);
            writer.Formatting = System.Xml.Formatting.Indented;

            // A GUID is assigned on first save so that the stored template has the identity that
            // Equals and GetHashCode rely on.
            if (GUID == null)
            {
                GUID = System.Guid.NewGuid().ToString();
            }

            writer.WriteStartDocument(true);
            WriteXML(writer);
            writer.WriteEndDocument();
            writer.Flush();

            byte[] data = new byte[mem.Length];
            mem.Position = 0;
            mem.Read(data, 0, (int)mem.Length);

            mem.Dispose();

            string ret = Encoding.UTF8.GetString(data);

            // XmlTextWriter with Encoding.UTF8 writes a byte-order mark. After decoding it appears
            // as the first character, so it is removed here.
            return ret.Remove(0, 1);
        }

        public void WriteXML(XmlTextWriter writer)
        {
            writer.WriteStartElement("FormattingTemplate");

            writer.WriteAttributeString("GUID", GUID);
            writer.WriteAttributeString("Name", Name);

            for (int i = 0; i < m_StepList.Count; i++)
            {
                m_StepList[i].WriteXML(writer);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Loads the Formatting template from an XML string.
        /// </summary>
        /// <param name="xmlString">The XML string.</param>
        /// <returns>True if succesfull. Otherwise false.</returns>
        public bool LoadFromXML(string xmlString, MLProject proj)
        {
            // Steps are cleared before parsing, so a failed load leaves the template empty. GUID
            // and Name may still hold the old values.
            RemoveAllSteps();

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xmlString);

                // Two layouts are accepted: a "Root" element with an "Info" child holding GUID and
                // Name as elements, or a "FormattingTemplate" element holding them as attributes.
                // If neither exists, rootNode is null and the exception below returns false.
                XmlNode rootNode = xmlDoc.SelectSingleNode("Root");

                if (rootNode == null)
                {
                    rootNode = xmlDoc.SelectSingleNode("FormattingTemplate");
                }

                XmlNode infoNode = rootNode.SelectSingleNode("Info");

                if (infoNode == null)
                {
                    m_GUID = rootNode.Attributes["GUID"].Value;
                    m_Name = rootNode.Attributes["Name"].Value;
                }
                else
                {
                    m_GUID = infoNode.SelectSingleNode("GUID").InnerText;
                    m_Name = infoNode.SelectSingleNode("Name").InnerText;
                }

                // Step elements may be named "MtsFormattingStep" or "FormattingStep". The second
                // name is only tried when the first finds nothing.
                XmlNodeList stepList = rootNode.SelectNodes("MtsFormattingStep");

                if (stepList == null || stepList.Count == 0)
                {
                    stepList = rootNode.SelectNodes("FormattingStep");
                }

                for (int i = 0; i < stepList.Count; i++)
                {
                    // An exception from CreateFromXML aborts the loop. Steps added before it stay
                    // in the list and the method returns false.
                    MtsFormattingStep fs = MtsFormattingStep.CreateFromXML(stepList[i], proj);
                    AddStep(fs);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads the Formatting template from an XML node.
        /// </summary>
        /// <param name="node">The node which contains the formatting template info.</param>
        /// <returns>True if succesfull. Otherwise false.</returns>
        public bool LoadFromXML(XmlNode node, MLProject proj)
        {
            // Unlike the string overload, this one does not clear existing steps, so loaded steps
            // are appended.
            try
            {
                m_GUID = node.Attributes["GUID"].Value;
                m_Name = node.Attributes["Name"].Value;

                XmlNodeList stepList = node.SelectNodes("MtsFormattingStep");

                if (stepList == null || stepList.Count == 0)
                {
                    stepList = node.SelectNodes("FormattingStep");
                }

                for (int i = 0; i < stepList.Count; i++)
                {
                    MtsFormattingStep fs = MtsFormattingStep.CreateFromXML(stepList[i], proj);
                    AddStep(fs);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        // Override the Object.ToString method:
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Name))
            {
                return Name;
            }

            return base.ToString();
        }

        // Override the Object.Equals(object o) method:
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            MtsFormattingTemplate p = obj as MtsFormattingTemplate;

            if (p == null)
            {
                return false;
            }

            // Equality depends on the GUID alone. Two templates that both have a null GUID compare
            // equal here.
            if (string.Compare(GUID, p.GUID) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        private CasMetadataItem createMetadataItem(CasField field, object data)
        {
            CasMetadataItem mdi = new CasMetadataItem(field, data);

            return mdi;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The specified object.</param>
        /// <returns>True if equal. Otherwise false.</returns>
        public bool Equals(MtsFormattingTemplate obj)
        {
            if (obj == null)
            {
                return false;
            }

            // This is a reference check, because MtsFormattingTemplate defines no == operator.
            if (this == obj)
            {
                return true;
            }

            return Object.Equals(obj.m_GUID, this.m_GUID);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. <see cref="GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>A hash code for the current object.</returns>
        public override int GetHashCode()
        {
            // A null GUID hashes to 0, which is consistent with two null-GUID templates being
            // equal.
            if (m_GUID == null)
            {
                return 0;
            }

            return m_GUID.GetHashCode();
        }
    }
}
