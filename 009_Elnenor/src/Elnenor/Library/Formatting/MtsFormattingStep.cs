using System;
using System.Collections.Generic;
using System.Xml;

using Elnenor.Library.Enums;
using System.Text.RegularExpressions;

namespace Elnenor.Library.Formatting
{
    /// <summary>
    /// Formatting Step represents a step to extract data from a formatting string.
    /// </summary>
    [Serializable]
    public abstract class MtsFormattingStep
    {
        /// <summary>
        /// This character joins list entries in the XML. A separator or value step that contains it
        /// would be split into pieces on load.
        /// </summary>
        private const char SepChar = '\u0007';

        private MtsFormattingStepType m_StepType;
        private MtsFormattingDataType m_DataType;

        private MtsCalculatedVariable m_VariableType;

        private MtsStringExtractionMethod m_ExtractionMethod;

        private CasField m_Field;

        private object m_ExtraData;
        private string m_FormatString;

        private string m_TextString;

        private string m_RegExString;
        private bool m_MinLengthRestriction;
        private bool m_MaxLengthRestriction;

        private int m_DataLength;
        /// <summary>
        /// The default MaxLength of 100 is kept by loading whenever the XML element is empty.
        /// </summary>
        private int m_MaxLength = 100;

        private bool m_CropAtBeginning = true;

        private int m_MinLength;

        private List<string> m_Seperators;

        private MtsFormatter m_Formatter;

        private MtsFormattingTemplate m_OwnerTemplate;

        private List<string> m_ValueSteps;

        private string m_Description;

        private string m_GUID;

        private bool m_WaitingOtherSteps;
        private object m_LastExtractedData;

        private bool m_Completed;

        /// <summary>
        /// Initializes a new instance of the MtsFormattingStep class with the given type.
        /// </summary>
        /// <param name="stpType">The type of the step.</param>
        protected MtsFormattingStep(MtsFormattingStepType stpType)
        {
            // Every new instance gets a fresh GUID. CreateFromXML overwrites it with the stored
            // one when present.
            m_GUID = System.Guid.NewGuid().ToString();

            StepType = stpType;
            m_Seperators = new List<string>();
            m_ValueSteps = new List<string>();
        }

        /// <summary>
        /// Initializes a new instance of the MtsFormattingStep class with the given type and field data type.
        /// </summary>
        /// <param name="stpType">The type of the step.</param>
        /// <param name="dtType">The data type of the step.</param>
        protected MtsFormattingStep(MtsFormattingStepType stpType, MtsFormattingDataType dtType)
        {
            m_GUID = System.Guid.NewGuid().ToString();

            StepType = stpType;
            // Setting DataType creates a new formatter and resets FormatString to that formatter's
            // default.
            DataType = dtType;
            m_Seperators = new List<string>();
            m_ValueSteps = new List<string>();
        }

        /// <summary>
        /// Occurs when the field of this step changes.
        /// </summary>
        public event EventHandler FieldChanged;

        /// <summary>
        /// Occurs when the variable type of this step changes.
        /// </summary>
        public event EventHandler VariableTypeChanged;

        /// <summary>
        /// Occurs when the data type of this step changes.
        /// </summary>
        public event EventHandler DataTypeChanged;

        /// <summary>
        /// Occurs when the formatter of this step changes.
        /// </summary>
        protected event EventHandler FormatterChanged;

        /// <summary>
        /// Occurs when the settings of this step changes.
        /// </summary>
        public event EventHandler SettingsChanged;

        protected internal object LastExtractedData
        {
            get { return m_LastExtractedData; }
            protected set { m_LastExtractedData = value; }
        }

        protected internal bool WaitingOtherSteps
        {
            get { return m_WaitingOtherSteps; }
            protected set { m_WaitingOtherSteps = value; }
        }

        /// <summary>
        /// Gets the extraction completion state of this step.
        /// </summary>
        protected internal bool Completed
        {
            get { return m_Completed; }
            protected set { m_Completed = value; }
        }

        /// <summary>
        /// Gets the guid of formatting step.
        /// </summary>
        public string GUID
        {
            get { return m_GUID; }
            private set { m_GUID = value; }
        }

        /// <summary>
        /// Gets the type of this step.
        /// </summary>
        public MtsFormattingStepType StepType
        {
            get { return m_StepType; }
            private set { m_StepType = value; }
        }

        /// <summary>
        /// Gets the data type of this step.
        /// </summary>
        public MtsFormattingDataType DataType
        {
            get { return m_DataType; }
            // Each assignment, even of the same value, replaces the formatter and overwrites
            // FormatString. FormatString must therefore be set after DataType.
            private set 
            { 
                m_DataType = value;
                OnDataTypeChanged();
                OnSettingsChanged();
            }
        }

        /// <summary>
        /// Gets the variable type.
        /// </summary>
        public MtsCalculatedVariable VariableType
        {
            get { return m_VariableType; }
            protected set 
            { 
                // Setting a variable type re-derives DataType, so it also resets the formatter and
                // FormatString. Unlisted variable values throw NotSupportedException.
                m_VariableType = value;
                OnVariableTypeChanged();
            }
        }

        /// <summary>
        /// Gets the formatter based on the <see cref="DataType"></see>.
        /// </summary>
        protected MtsFormatter Formatter
        {
            get { return m_Formatter; }
            private set {
                m_Formatter = value;
                OnFormatterChanged();
            }
        }

        /// <summary>
        /// Gets or sets the Formatting Template which the step belongs to.
        /// </summary>
        public MtsFormattingTemplate OwnerTemplate
        {
            get { return m_OwnerTemplate; }
            internal set { m_OwnerTemplate = value; }
        }

        /// <summary>
        /// Gets the field which the extracted value represents.
        /// </summary>
        public CasField Field
        {
            get { return m_Field; }
            // Setting a non-null field re-derives DataType from the field type, which also
            // replaces the formatter and FormatString. Setting null keeps the current DataType.
            protected set 
            { 
                m_Field = value; 
                OnFieldChanged();
            }
        }

        /// <summary>
        /// Gets or sets the extra data which can concern with the specific Formatter used in this step.
        /// </summary>
        public object ExtraData
        {
            get { return m_ExtraData; }
            set { 
                m_ExtraData = value;
                OnSettingsChanged();
            }
        }

        /// <summary>
        /// Gets or sets the format string which contains information on how to extract the metadata.
        /// </summary>
        public string FormatString
        {
            get { return m_FormatString; }
            set 
            { 
                m_FormatString = value;

                // Surrounding whitespace is always stripped, so a format string cannot start or
                // end with a space.
                if (m_FormatString != null)
                {
                    m_FormatString = m_FormatString.Trim();
                }

                OnSettingsChanged();
            }
        }

        /// <summary>
        /// Gets or sets the formatting text.
        /// </summary>
        public string TextString
        {
            get { return m_TextString; }
            set
            {
                m_TextString = value;
                OnSettingsChanged();
            }
        }

        /// <summary>
        /// Gets or sets the regex string.
        /// </summary>
        public string RegExString
        {
            get { return m_RegExString; }
            set
            {
                m_RegExString = value;
                OnSettingsChanged();
            }
        }

        public MtsStringExtractionMethod ExtractionMethod
        {
            get { return m_ExtractionMethod; }
            // Unlike FixedLength, this setter raises no SettingsChanged.
            set { m_ExtractionMethod = value; }
        }

        /// <summary>
        /// Gets or sets whether the extraction operation will be handled as fixed length extraction.
        /// </summary>
        public bool FixedLength
        {
            // Setting false always selects VariableLength, even when the method was Regex or
            // ConcatenateValues.
            get { return m_ExtractionMethod == MtsStringExtractionMethod.FixedLength; }
            set 
            {
                if (value)
                {
                    m_ExtractionMethod = MtsStringExtractionMethod.FixedLength;
                }
                else
                {
                    m_ExtractionMethod = MtsStringExtractionMethod.VariableLength;
                }

                OnSettingsChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether the string generation has minimum length restrictions.
        /// </summary>
        public bool MinLengthRestriction
        {
            get { return m_MinLengthRestriction; }
            set 
            { 
                m_MinLengthRestriction = value;
                OnSettingsChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether the string generation has maximum length restrictions.
        /// </summary>
        public bool MaxLengthRestriction
        {
            get { return m_MaxLengthRestriction; }
            set 
            { 
                m_MaxLengthRestriction = value;
                OnSettingsChanged();
            }
        }

        /// <summary>
        /// Gets or sets the length of the data.
        /// </summary>
        public int DataLength
        {
            get { return m_DataLength; }
            set
            {
                // Negative lengths are stored as 0. MinLength and MaxLength do the same.
                if (value < 0)
                {
                    value = 0;
                }

                m_DataLength = value;
                OnSettingsChanged();
            }
        }

        /// <summary>
        /// Gets or sets the minimum length.
        /// </summary>
        public int MinLength
        {
            get { return m_MinLength; }
            set 
            {
                if (value < 0)
                {
                    value = 0;
                }

                m_MinLength = value;
                OnSettingsChanged();
            }
        }

        /// <summary>
        /// Gets or sets the maximum length.
        /// </summary>
        public int MaxLength
        {
            get { return m_MaxLength; }
            set 
            {
                if (value < 0)
                {
                    value = 0;
                }

                m_MaxLength = value;
                OnSettingsChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether to crop from beginning or end.
        /// </summary>
        public bool CropAtBeginning
        {
            get { return m_CropAtBeginning; }
            set 
            { 
                m_CropAtBeginning = value;
                OnSettingsChanged();
            }
        }

        /// <summary>
        /// Gets a string list which contain seperator characters that indicate the end of the data.
        /// </summary>
        public List<string> Seperators
        {
            get { return m_Seperators; }
            set 
            { 
                m_Seperators = value;
                OnSettingsChanged();
            }
        }

        public List<string> ValueSteps
        {
            get { return m_ValueSteps; }
            set
            { 
                m_ValueSteps = value;
                OnSettingsChanged();
            }
        }

        /// <summary>
        /// Gets or sets a short description about this formatting step.
        /// </summary>
        public string Description
        {
            get { return m_Description; }
            set 
            { 
                m_Description = value;
                OnSettingsChanged();
            }
        }

        /// <summary>
        /// Generates a <see cref="String"/> from a <see cref="Object"/> using <see cref="MtsFormattingStep"/> data.
        /// </summary>
        /// <param name="data">The object that will be converted to a <see cref="String"/>.</param>
        /// <returns>The <see cref="String"/> that has been generated from <paramref name="data"/>.</returns>
        internal abstract string GenerateDataString(object data);

        /// <summary>
        /// Extracts metadata from the given string.
        /// </summary>
        /// <param name="wholeString">The complete string that the metadata is going to be extracted from.</param>
        /// <param name="dataString">The current matched string <paramref name="wholeString"/>. This is used to fetch data when Extraction Method is VariableLength.</param>
        /// <returns>The extracted metadata.</returns>
        internal abstract object ExtractData(string wholeString, ref string dataString);

        /// <summary>
        /// Called when the owner template is reset for another operation.
        /// </summary>
        internal void Reset()
        {
            // Clears only per-run extraction state. Configuration is kept for the next run.
            m_WaitingOtherSteps = false;
            m_LastExtractedData = null;
            m_Completed = false;
        }

        // Event handlers
        
        /// <summary>
        /// Fires the Field Changed event.
        /// </summary>
        protected void OnFieldChanged()
        {
            if (Field == null)
            {
                return;
            }

            DataType = GetFieldDataType(this.Field.Type);

            // Notify that the Field changed.
            if (this.FieldChanged != null)
            {
                this.FieldChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Fires the VariableType changed event.
        /// </summary>
        protected void OnVariableTypeChanged()
        {
            DataType = GetVariableDataType(VariableType);

            if (this.VariableTypeChanged != null)
            {
                this.VariableTypeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Fires the DataType Changed event.
        /// </summary>
        protected void OnDataTypeChanged()
        {
            // The formatter is rebuilt for the new type before FormatString takes its default.
            Formatter = MtsFormatter.CreateFormatter(DataType, this);
            this.FormatString = Formatter.DefaultFormat;

            if (this.DataTypeChanged != null)
            {
                this.DataTypeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Fires the Formatter Changed event.
        /// </summary>
        protected void OnFormatterChanged()
        {
            if (this.FormatterChanged != null)
            {
                this.FormatterChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Fires the Settings changed event.
        /// </summary>
        protected void OnSettingsChanged()
        {
            if (this.SettingsChanged != null)
            {
                this.SettingsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Check out the extracted <see cref="String"/> if it fits in the constraints (<see cref="MtsFormattingStep.MinLengthRestriction"/>, <see cref="MtsFormattingStep.MaxLengthRestriction"/>) provided.
        /// </summary>
        /// <param name="strData"><see cref="String"/> to apply the operations on.</param>
        /// <returns>Appropriate <see cref="String"/> based on the settings.</returns>
        protected string DoLengthOperations(string strData)
        {
            // An empty extraction becomes null, which ExtractData treats as "no item". MinLength
            // is not enforced here.
            if (string.IsNullOrEmpty(strData))
            {
                return null;
            }

            // Example: MaxLength 3 turns "ABCDE" into "CDE" with CropAtBeginning, or "ABC" without.
            if (MaxLengthRestriction && strData.Length > MaxLength)
            {
                strData = CropAtBeginning ? strData.Substring(strData.Length - MaxLength) : strData.Substring(0, MaxLength);
            }

            return strData;
        }

        /// <summary>
        /// Creates a copy of this step with its own seperator and value step lists.
        /// </summary>
        /// <returns>The copied step.</returns>
        public virtual MtsFormattingStep Clone()
        {
            // MemberwiseClone shares the formatter, field, owner template and event subscribers
            // with the original. Only the two lists are copied, and assigning them raises
            // SettingsChanged to the shared subscribers.
            MtsFormattingStep copy = (MtsFormattingStep)MemberwiseClone();
            copy.Seperators = new List<string>(Seperators);
            copy.ValueSteps = new List<string>(ValueSteps);

            return copy;
        }

        /// <summary>
        /// Gets the pattern formatting string.
        /// </summary>
        /// <returns>Format string.</returns>
        public virtual string GetStepFormatString()
        {
            // Example results: "[Code (4)]" for a fixed-length data step, "[Code (2-?) {'_','-'}]"
            // for a variable-length one, and "[(Return)]" for ToStart.
            string retString = "[";

            if (StepType == MtsFormattingStepType.Data)
            {
                if (this.Field != null)
                {
                    retString += this.Field.Name;
                }
            }
            else if (StepType == MtsFormattingStepType.Variable)
            {
                retString += this.VariableType;
            }
            else if (StepType == MtsFormattingStepType.ToStart)
            {
                // For ToStart only "[" has been written, so no space is added.
                if (retString.Length > 1)
                {
                    retString += " ";
                }

                retString += "(Return)]";
                return retString;
            }

            if (ExtractionMethod == MtsStringExtractionMethod.FixedLength)
            {
                if (retString.Length > 1)
                {
                    retString += " ";
                }

                retString += "(";

                if (DataType == MtsFormattingDataType.DateTime || 
                    DataType == MtsFormattingDataType.Time)
                {
                    // Date and time steps show the length of their format string rather than
                    // DataLength. Example: "yyyyMMdd" shows (8).
                    retString += this.FormatString.Length.ToString();
                }
                else
                {
                    retString += this.DataLength.ToString();
                }

                retString += ")";
            }
            else if (ExtractionMethod == MtsStringExtractionMethod.VariableLength)
            {
                if (MinLengthRestriction || MaxLengthRestriction)
                {
                    if (retString.Length > 1)
                    {
                        retString += " ";
                    }

                    retString += "(";
                    retString += MinLengthRestriction ? MinLength.ToString() : "?";
                    retString += "-";
                    retString += MaxLengthRestriction ? MaxLength.ToString() : "?";
                    // This leaves a trailing space before "]" when no separators follow.
                    retString += ") ";
                }

                if (this.Seperators.Count > 0)
                {
                    retString += "{";

                    for (int i = 0; i < this.Seperators.Count; i++)
                    {
                        retString += "'" + Seperators[i] + "',";
                    }

                    // Drops the comma after the last separator.
                    retString = retString.Remove(retString.Length - 1);
                    retString += "}";
                }
            }
            else if (ExtractionMethod == MtsStringExtractionMethod.Regex)
            {
                if (retString.Length > 1)
                {
                    retString += " ";
                }

                retString += "(Regex)";
            }
            else if (ExtractionMethod == MtsStringExtractionMethod.ConcatenateValues)
            {
                // No space is added before "(Reference)".
                retString += "(Reference)";
            }

            retString += "]";

            return retString;
        }

        // Override the Object.ToString method:
        public override string ToString()
        {
            return this.GetStepFormatString();
        }

        /// <summary>
        /// Writes the contents of the step to the given XMLTextWriter object.
        /// </summary>
        /// <param name="writer">The XML writer.</param>
        internal void WriteXML(XmlTextWriter writer)
        {
            writer.WriteStartElement("FormattingStep");

            writer.WriteAttributeString("GUID", GUID);

            // Enums are stored as integers, so changing enum member values would alter the meaning
            // of saved templates.
            writer.WriteElementString("StepType", ((int)StepType).ToString());
            writer.WriteElementString("DataType", ((int)DataType).ToString());
            writer.WriteElementString("VariableType", ((int)VariableType).ToString());
           
            // Without a field, neither FieldID nor FieldGUID is written, and loading leaves Field
            // null.
            if (Field != null)
            {
                writer.WriteElementString("FieldID", Field.ID.ToString());
                writer.WriteElementString("FieldGUID", Field.GUID);
            }

            writer.WriteElementString("FormatString", FormatString);
            // Spaces are written as the text "&nbsp;", which processNodeData turns back into
            // spaces.
            writer.WriteElementString("TextString", TextString == null ? null : TextString.Replace(" ", "&nbsp;"));
            writer.WriteElementString("RegExString", RegExString);
            writer.WriteElementString("ExtractionMethod", ((int)this.ExtractionMethod).ToString());
            writer.WriteElementString("MinLengthRestriction", MinLengthRestriction.ToString());
            writer.WriteElementString("MaxLengthRestriction", MaxLengthRestriction.ToString());

            writer.WriteElementString("DataLength", DataLength.ToString());
            writer.WriteElementString("MinLength", MinLength.ToString());
            writer.WriteElementString("MaxLength", MaxLength.ToString());
            writer.WriteElementString("CropAtBeginning", CropAtBeginning.ToString());
            
            // Write seperators...
            string sep = null;

            // Separators are joined with SepChar and no trailing one. Example: {"_", "-"} becomes
            // "_", SepChar, "-".
            for (int i = 0; i < m_Seperators.Count; i++)
            {
                sep += m_Seperators[i];

                if (i < m_Seperators.Count - 1)
                {
                    sep += SepChar;
                }
            }

            // With no separators, sep stays null and an empty element is written.
            if (sep != null)
            {
                sep = sep.Replace(" ", "&nbsp;");
            }

            writer.WriteElementString("Seperators", sep);

            // Write value steps...
            string valSteps = null;

            for (int i = 0; i < m_ValueSteps.Count; i++)
            {
                valSteps += m_ValueSteps[i] + SepChar;
            }

            // Drops the trailing SepChar, giving the same joined form as the separators.
            if (!string.IsNullOrEmpty(valSteps))
            {
                valSteps = valSteps.Remove(valSteps.Length - 1, 1);
            }

            writer.WriteElementString("ValueSteps", valSteps);

            writer.WriteElementString("Description", Description);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Gets the data type of the given field type.
        /// </summary>
        private static MtsFormattingDataType GetFieldDataType(CasFieldType fieldType)
        {
            // Field types that are not listed are treated as text.
            switch (fieldType)
            {
                case CasFieldType.String:
                case CasFieldType.Text:
                case CasFieldType.RTF:
                    return MtsFormattingDataType.Text;
                case CasFieldType.Number:
                case CasFieldType.Decimal:
                        return MtsFormattingDataType.Number;
                case CasFieldType.Date:
                    return MtsFormattingDataType.DateTime;
                case CasFieldType.Time:
                    return MtsFormattingDataType.Time;
                case CasFieldType.Boolean:
                    return MtsFormattingDataType.Boolean;
                default:
                    return MtsFormattingDataType.Text;
            }
        }

        /// <summary>
        /// Gets the data type of the given variable type.
        /// </summary>
        /// <param name="varType">The variable type.</param>
        /// <returns>The data type of the variable.</returns>
        public static MtsFormattingDataType GetVariableDataType(MtsCalculatedVariable varType)
        {
            switch (varType)
            {
                case MtsCalculatedVariable.AssetName:
                case MtsCalculatedVariable.CurrentUser:
                case MtsCalculatedVariable.ComputerName:
                case MtsCalculatedVariable.OSUser:
                    return MtsFormattingDataType.Text;
                case MtsCalculatedVariable.CurrentDate:
                    return MtsFormattingDataType.DateTime;
                case MtsCalculatedVariable.CurrentTime:
                    return MtsFormattingDataType.Time;
                default:
                    throw new NotSupportedException("This Variable Type is not supported.");
            }
        }

        /// <summary>
        /// Initializes the corresponding step depending on <see cref="MtsFormattingStepType"/>.
        /// </summary>
        /// <param name="stepType">The step type that determines which step will be initialized.</param>
        /// <returns>Corresponding step to <paramref name="stepType"/>.</returns>
        private static MtsFormattingStep CreateStep(MtsFormattingStepType stepType)
        {
            switch (stepType)
            {
                case MtsFormattingStepType.Data:
                    return new ObmenoDataFormattingStep();
                case MtsFormattingStepType.Variable:
                    return new MtsVariableFormattingStep();
                case MtsFormattingStepType.Bulk:
                    return new ObmenoBulkFormattingStep();
                case MtsFormattingStepType.StaticText:
                    return new MtsTextFormattingStep();
                case MtsFormattingStepType.ToStart:
                    return new ObmenoToStartFormattingStep();
                default:
                    return null;
            }
        }

        public static MtsFormattingStep CreateFromXML(XmlNode stepNode, MLProject project)
        {
            // A missing StepType or DataType element, or a non-integer value, throws to the
            // caller.
            string tpe = stepNode.SelectSingleNode("StepType").InnerText;
            string dat = stepNode.SelectSingleNode("DataType").InnerText;

            MtsFormattingStepType shteptype = (MtsFormattingStepType)int.Parse(tpe);

            MtsFormattingDataType dattype = (MtsFormattingDataType)int.Parse(dat);

            // Returns null for unknown step types without reading anything else.
            MtsFormattingStep step = CreateStep(shteptype);

            if (step == null)
            {
                return null;
            }

            if (stepNode.Attributes["GUID"] != null)
            {
                step.GUID = stepNode.Attributes["GUID"].Value;
            }

            // DataType is set before the child elements are applied, so a stored FormatString
            // overrides the formatter default. A later VariableType, FieldID or FieldGUID element
            // re-derives DataType and resets FormatString, so the write order in WriteXML matters.
            step.DataType = dattype;

            // This ensures that loaded separators are not added to any existing ones.
            step.Seperators.Clear();

            // Every child element is applied in document order, including StepType and DataType,
            // which processNodeData ignores.
            for (int i = 0; i < stepNode.ChildNodes.Count; i++)
            {
                XmlNode n = stepNode.ChildNodes[i];
                processNodeData(n.Name, n.InnerText, step, project);
            }

            return step;
        }
        
        /// <summary>
        /// Processes node data.
        /// </summary>
        /// <param name="nodeName">The node name.</param>
        /// <param name="val">The node value.</param>
        /// <param name="step">The step that the values will be applied.</param>
        private static void processNodeData(string nodeName, string val, MtsFormattingStep step, MLProject project)
        {
            // Empty elements are skipped, so those properties keep their constructor defaults.
            if (string.IsNullOrEmpty(val))
            {
                return;
            }

            switch (nodeName)
            {
                case "VariableType":
                    step.VariableType = (MtsCalculatedVariable)int.Parse(val);
                    break;
                case "FieldID":
                    // FieldID is written first, so it is tried first. FieldGUID is only used when
                    // the ID lookup left Field null.
                    if (project != null && step.Field == null)
                    {
                        int cid = int.Parse(val);
                        step.Field = project.Database.FieldGet(cid);
                    }
                    break;
                case "FieldGUID":
                    if (project != null && step.Field == null)
                    {
                        step.Field = project.Database.FieldGet(val);
                    }
                    break;
                case "FormatString":
                    step.FormatString = val;
                    break;
                case "TextString":
                    if (val != null)
                    {
                        val = val.Replace("&nbsp;", " ");
                    }
                    step.TextString = val;
                    break;
                case "RegExString":
                    step.RegExString = val;
                    break;
                // If both FixedLength and ExtractionMethod are present, whichever element comes
                // later wins.
                case "FixedLength":
                    step.FixedLength = bool.Parse(val);
                    break;
                case "ExtractionMethod":
                    step.ExtractionMethod = (MtsStringExtractionMethod)int.Parse(val);
                    break;
                case "MinLengthRestriction":
                    step.MinLengthRestriction = bool.Parse(val);
                    break;
                case "MaxLengthRestriction":
                    step.MaxLengthRestriction = bool.Parse(val);
                    break;
                case "DataLength":
                    step.DataLength = int.Parse(val);
                    break;
                case "MinLength":
                    step.MinLength = int.Parse(val);
                    break;
                case "MaxLength":
                    step.MaxLength = int.Parse(val);
                    break;
                case "CropAtBeginning":
                    step.CropAtBeginning = bool.Parse(val);
                    break;
                case "Seperators":
                    if (string.IsNullOrEmpty(val))
                    {
                        return;
                    }

                    // Reverses the "&nbsp;" substitution before splitting on SepChar.
                    val = val.Replace("&nbsp;", " ");

                    string[] seps = val.Split(new char[] { SepChar });
                    step.Seperators.AddRange(seps);
                    break;
                case "ValueSteps":
                    if (string.IsNullOrEmpty(val))
                    {
                        return;
                    }

                    string[] valSteps = val.Split(new char[] { SepChar });
                    step.ValueSteps.AddRange(valSteps);
                    break;
                case "Description":
                    step.Description = val;
                    break;
            }
        }
    }
}
