/*
 * Holds the fields of a <mosObjCreate> element for XmlSerializer, with each property backed by a
 * private field. objDur and time are written only when their Specified flags are true, and
 * XmlSerializer sets those flags when it reads the matching elements. The mosExternalMetadata
 * array is written as repeated sibling elements rather than inside a wrapper.
 */
namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4
{
    using Elnenor.Player.RemoteControl.MOS.Messages.Enums;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;

    [Serializable, GeneratedCode("xsd", "2.0.50727.1432"), DebuggerStepThrough, DesignerCategory("code"), XmlType(AnonymousType=true), XmlRoot(Namespace="", IsNullable=false)]
    public class mosObjCreate : SubItem
    {
        private string objSlugField;
        private string objGroupField;
        private objType objTypeField;
        private string objTBField;
        private int objDurField;
        private bool objDurSpecifiedField;
        private string timeField;
        private bool timeSpecifiedField;
        private string createdByField;
        private string descriptionField;
        private mosExternalMetadata[] mosExternalMetadataField;

        public string objSlug
        {
            get
            {
                return this.objSlugField;
            }
            set
            {
                this.objSlugField = value;
            }
        }

        public string objGroup
        {
            get
            {
                return this.objGroupField;
            }
            set
            {
                this.objGroupField = value;
            }
        }

        public objType objType
        {
            get
            {
                return this.objTypeField;
            }
            set
            {
                this.objTypeField = value;
            }
        }

        public string objTB
        {
            get
            {
                return this.objTBField;
            }
            set
            {
                this.objTBField = value;
            }
        }

        public int objDur
        {
            get
            {
                return this.objDurField;
            }
            set
            {
                this.objDurField = value;
            }
        }

        /// <summary>
        /// XmlSerializer pairs this flag with objDur. While it is false, &lt;objDur&gt; is omitted
        /// whatever objDur holds, so setting objDur = 120 without setting this to true sends no
        /// duration. On reading, the flag becomes true when &lt;objDur&gt; is present.
        /// </summary>
        [XmlIgnore]
        public bool objDurSpecified
        {
            get
            {
                return this.objDurSpecifiedField;
            }
            set
            {
                this.objDurSpecifiedField = value;
            }
        }

        public string time
        {
            get
            {
                return this.timeField;
            }
            set
            {
                this.timeField = value;
            }
        }

        /// <summary>
        /// This flag pairs with time in the same way: &lt;time&gt; is written only while the flag
        /// is true, and reading sets it when the element is present.
        /// </summary>
        [XmlIgnore]
        public bool timeSpecified
        {
            get
            {
                return this.timeSpecifiedField;
            }
            set
            {
                this.timeSpecifiedField = value;
            }
        }

        public string createdBy
        {
            get
            {
                return this.createdByField;
            }
            set
            {
                this.createdByField = value;
            }
        }

        public string description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        /// <summary>
        /// [XmlElement] on an array drops the wrapper, so each item is a
        /// &lt;mosExternalMetadata&gt; child directly under &lt;mosObjCreate&gt;. A null array
        /// writes nothing.
        /// </summary>
        [XmlElement("mosExternalMetadata")]
        public mosExternalMetadata[] mosExternalMetadata
        {
            get
            {
                return this.mosExternalMetadataField;
            }
            set
            {
                this.mosExternalMetadataField = value;
            }
        }

        public mosObjCreate()
        {
            // objType defaults to NONE and, having no Specified flag, is always written.
            this.objTypeField = objType.NONE;
        }
    }
}
