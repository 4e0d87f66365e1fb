/*
 * Carries the fields of one MOS object, mapped by XmlSerializer to and from a <mosObj> element in
 * no namespace. Every property except Obj_Id_Escaped reads and writes its own private backing
 * field. Properties without [XmlIgnore] become child elements, while isFileItem and Obj_Id_Escaped
 * exist only in memory. SerializeMSXML writes the whole object out as XML text, and Clone builds a
 * separate copy whose objPaths tree is rebuilt object by object. mosObjList holds these objects in
 * its list array, so the same mapping applies when they arrive inside a list.
 */
namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4
{
    using Elnenor.Player.RemoteControl.MOS.Messages.Enums;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// The root element takes the class name, &lt;mosObj&gt;, with an empty namespace, so incoming
    /// XML must use that name unqualified to deserialize into this type.
    /// </summary>
    [Serializable, GeneratedCode("xsd", "2.0.50727.1432"), DesignerCategory("code"), DebuggerStepThrough, XmlType(AnonymousType=true), XmlRoot(Namespace="", IsNullable=false)]
    public class mosObj : SubItem
    {
        private string objIDField;
        private string objSlugField;
        private XmlElement mosAbstractField;
        private string objGroupField;
        private objType objTypeField;
        private string objTBField;
        private string objRevField;
        private int objDurField;
        private string statusField;
        private string objAirField;
        private objPaths objPathsField;
        private string createdByField;
        private string createdField;
        private string changedByField;
        private string changedField;
        private string descriptionField;
        private bool isFileItemField;

        /// <summary>
        /// The objID with the characters a file name cannot hold replaced by '_', for the
        /// repository file of this object.
        /// </summary>
        [XmlIgnore]
        public string Obj_Id_Escaped
        {
            // Split breaks objID at each character that Path.GetInvalidFileNameChars reports, and
            // Join puts '_' between the pieces, so each such character becomes one '_'. For
            // example, "clip/01" gives "clip_01" and "a//b" gives "a__b". A null objID yields an
            // empty string, and the set of replaced characters depends on the operating system.
            get { return string.Join("_", (this.objIDField ?? "").Split(System.IO.Path.GetInvalidFileNameChars())); }
        }

        /// <summary>
        /// This object as MOS XML text.
        /// </summary>
        public string SerializeMSXML()
        {
            using (var writer = new System.IO.StringWriter())
            {
                // A new XmlSerializer is built on each call. StringWriter reports UTF-16, so the
                // XML declaration in the returned text names that encoding. Members marked
                // [XmlIgnore] are left out, and null strings produce no element.
                new XmlSerializer(typeof(mosObj)).Serialize(writer, this);
                return writer.ToString();
            }
        }

        public string objID
        {
            get
            {
                return this.objIDField;
            }
            set
            {
                this.objIDField = value;
            }
        }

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

        /// <summary>
        /// [XmlAnyElement] with no name catches a child element that no other property maps. On
        /// writing, the held element is output under its own name and content, not wrapped in
        /// &lt;mosAbstract&gt;.
        /// </summary>
        [XmlAnyElement]
        public XmlElement mosAbstract
        {
            get
            {
                return this.mosAbstractField;
            }
            set
            {
                this.mosAbstractField = value;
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

        public string objRev
        {
            get
            {
                return this.objRevField;
            }
            set
            {
                this.objRevField = value;
            }
        }

        /// <summary>
        /// This int has no objDurSpecified partner, so &lt;objDur&gt; is always written, as 0 when
        /// it was never set.
        /// </summary>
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

        public string status
        {
            get
            {
                return this.statusField;
            }
            set
            {
                this.statusField = value;
            }
        }

        public string objAir
        {
            get
            {
                return this.objAirField;
            }
            set
            {
                this.objAirField = value;
            }
        }

        public objPaths objPaths
        {
            get
            {
                return this.objPathsField;
            }
            set
            {
                this.objPathsField = value;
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

        public string created
        {
            get
            {
                return this.createdField;
            }
            set
            {
                this.createdField = value;
            }
        }

        public string changedBy
        {
            get
            {
                return this.changedByField;
            }
            set
            {
                this.changedByField = value;
            }
        }

        public string changed
        {
            get
            {
                return this.changedField;
            }
            set
            {
                this.changedField = value;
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
        /// [XmlIgnore] keeps this out of the XML, so it is false after deserializing and never
        /// travels in a message; only Clone carries it over.
        /// </summary>
        [XmlIgnore]
        public bool isFileItem
        {
            get
            {
                return this.isFileItemField;
            }
            set
            {
                this.isFileItemField = value;
            }
        }

        public mosObj()
        {
            // objType starts as NONE, and since the property has no Specified flag, that value is
            // written out when no type is set.
            this.objTypeField = objType.NONE;
            this.objDurField = 0;
        }

        public override string ToString()
        {
            // Returns objAir, so lists and debugger views show that text; the result is null when
            // objAir was never set.
            return this.objAirField;
        }

        /// <summary>
        /// Strings and ints are copied directly. The objPaths chain is rebuilt with new objPaths,
        /// objPath, File, Proxy, Agent and Thumbnail objects, each copying only enumInfo or href,
        /// so replacing a href in the clone leaves the source untouched. mosAbstract is not copied:
        /// both objects hold the same XmlElement, so a change to its nodes shows in both.
        /// </summary>
        public mosObj Clone()
        {
            // An objPath, File, Proxy, Agent or Thumbnail that the source lacks stays null in the clone.
            return new mosObj { objSlug = this.objSlugField, objGroup = this.objGroupField, objTBField = this.objTBField, objRevField = this.objRevField, objDur = this.objDurField, objAirField = this.objAirField, objType = this.objTypeField, objID = this.objIDField, status = this.statusField, createdField = this.createdField, createdByField = this.createdByField, changedByField = this.changedByField, changedField = this.changedField, description = this.descriptionField, objPaths = this.objPathsField == null ? null : new objPaths { objPath = this.objPathsField.objPath == null ? null : new objPath { enumInfo = this.objPathsField.objPath.enumInfo, File = this.objPathsField.objPath.File == null ? null : new File { href = this.objPathsField.objPath.File.href }, Proxy = this.objPathsField.objPath.Proxy == null ? null : new Proxy { href = this.objPathsField.objPath.Proxy.href }, Agent = this.objPathsField.objPath.Agent == null ? null : new Agent { href = this.objPathsField.objPath.Agent.href }, Thumbnail = this.objPathsField.objPath.Thumbnail == null ? null : new Thumbnail { href = this.objPathsField.objPath.Thumbnail.href } } }, mosAbstract = this.mosAbstractField, isFileItem = this.isFileItem };
        }
    }
}
