namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4 {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute("mos", IsNullable=false, Namespace="")]
    public class MosMessage : IMOS
    {
        private string mosIDField;

        private string ncsIDField;

        private string messageIDField;

        private object itemField;

        private string versionField;

        private string changeDateField;

        public string mosID
        {
            get
            {
                return this.mosIDField;
            }
            set
            {
                this.mosIDField = value;
            }
        }

        public string ncsID
        {
            get
            {
                return this.ncsIDField;
            }
            set
            {
                this.ncsIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public string messageID
        {
            get
            {
                return this.messageIDField;
            }
            set
            {
                this.messageIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("mosItemReplace", typeof(mosItemReplace))]
        [System.Xml.Serialization.XmlElementAttribute("mosListAll", typeof(mosListAll))]
        [System.Xml.Serialization.XmlElementAttribute("listMachInfo", typeof(listMachInfo))]
        [System.Xml.Serialization.XmlElementAttribute("roStoryAppend", typeof(roStoryAppend))]
        [System.Xml.Serialization.XmlElementAttribute("mosAck", typeof(mosAck))]
        [System.Xml.Serialization.XmlElementAttribute("mosListSearchableSchema", typeof(mosListSearchableSchema))]
        [System.Xml.Serialization.XmlElementAttribute("mosReqObj", typeof(mosReqObj))]
        [System.Xml.Serialization.XmlElementAttribute("mosReqAll", typeof(mosReqAll))]
        [System.Xml.Serialization.XmlElementAttribute("mosObjList", typeof(mosObjList))]
        [System.Xml.Serialization.XmlElementAttribute("mosObj", typeof(mosObj))]
        [System.Xml.Serialization.XmlElementAttribute("mosObjCreate", typeof(mosObjCreate))]
        [System.Xml.Serialization.XmlElementAttribute("roStorySend", typeof(roStorySend))]
        [System.Xml.Serialization.XmlElementAttribute("roStoryDelete", typeof(roStoryDelete))]
        [System.Xml.Serialization.XmlElementAttribute("roStat", typeof(roStat))]
        [System.Xml.Serialization.XmlElementAttribute("roStorySwap", typeof(roStorySwap))]
        [System.Xml.Serialization.XmlElementAttribute("mosReqSearchableSchema", typeof(mosReqSearchableSchema))]
        [System.Xml.Serialization.XmlElementAttribute("roReq", typeof(roReq))]
        [System.Xml.Serialization.XmlElementAttribute("roStoryInsert", typeof(roStoryInsert))]
        [System.Xml.Serialization.XmlElementAttribute("roStoryMove", typeof(roStoryMove))]
        [System.Xml.Serialization.XmlElementAttribute("roReplace", typeof(roReplace))]
        [System.Xml.Serialization.XmlElementAttribute("roStoryMoveMultiple", typeof(roStoryMoveMultiple))]
        [System.Xml.Serialization.XmlElementAttribute("roReadyToAir", typeof(roReadyToAir))]
        [System.Xml.Serialization.XmlElementAttribute("ncsReqAppMode", typeof(ncsReqAppMode))]
        [System.Xml.Serialization.XmlElementAttribute("ncsItemRequest", typeof(ncsItemRequest))]
        [System.Xml.Serialization.XmlElementAttribute("ncsItem", typeof(ncsItem))]
        [System.Xml.Serialization.XmlElementAttribute("roReqAll", typeof(roReqAll))]
        [System.Xml.Serialization.XmlElementAttribute("roReqStoryAction", typeof(roReqStoryAction))]
        [System.Xml.Serialization.XmlElementAttribute("roListAll", typeof(roListAll))]
        [System.Xml.Serialization.XmlElementAttribute("roList", typeof(roList))]
        [System.Xml.Serialization.XmlElementAttribute("ncsReqStoryAction", typeof(ncsReqStoryAction))]
        [System.Xml.Serialization.XmlElementAttribute("roItemDelete", typeof(roItemDelete))]
        [System.Xml.Serialization.XmlElementAttribute("roItemCue", typeof(roItemCue))]
        [System.Xml.Serialization.XmlElementAttribute("roItemInsert", typeof(roItemInsert))]
        [System.Xml.Serialization.XmlElementAttribute("ncsReqAppInfo", typeof(ncsReqAppInfo))]
        [System.Xml.Serialization.XmlElementAttribute("ncsReqAppClose", typeof(ncsReqAppClose))]
        [System.Xml.Serialization.XmlElementAttribute("roDelete", typeof(roDelete))]
        [System.Xml.Serialization.XmlElementAttribute("roMetadataReplace", typeof(roMetadataReplace))]
        [System.Xml.Serialization.XmlElementAttribute("roElementStat", typeof(roElementStat))]
        [System.Xml.Serialization.XmlElementAttribute("roElementAction", typeof(roElementAction))]
        [System.Xml.Serialization.XmlElementAttribute("reqMachInfo", typeof(reqMachInfo))]
        [System.Xml.Serialization.XmlElementAttribute("ncsStoryRequest", typeof(ncsStoryRequest))]
        [System.Xml.Serialization.XmlElementAttribute("roCreate", typeof(roCreate))]
        [System.Xml.Serialization.XmlElementAttribute("roAck", typeof(RunningOrderAck))]
        [System.Xml.Serialization.XmlElementAttribute("roStoryReplace", typeof(roStoryReplace))]
        [System.Xml.Serialization.XmlElementAttribute("roItemReplace", typeof(roItemReplace))]
        [System.Xml.Serialization.XmlElementAttribute("roCtrl", typeof(roCtrl))]
        [System.Xml.Serialization.XmlElementAttribute("roItemStat", typeof(roItemStat))]
        [System.Xml.Serialization.XmlElementAttribute("mosReqObjAction", typeof(mosReqObjAction))]
        [System.Xml.Serialization.XmlElementAttribute("mosReqObjList", typeof(mosReqObjList))]
        [System.Xml.Serialization.XmlElementAttribute("ncsAck", typeof(ncsAck))]
        [System.Xml.Serialization.XmlElementAttribute("heartbeat", typeof(heartbeat))]
        [System.Xml.Serialization.XmlElementAttribute("ncsAppInfo", typeof(ncsAppInfo))]
        [System.Xml.Serialization.XmlElementAttribute("roItemMoveMultiple", typeof(roItemMoveMultiple))]
        public object Item
        {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string MessageId
        {
            get { return this.messageIDField; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string ConversionId
        {
            get { return this.messageIDField; }
        }

        /// <summary>
        /// The type of the carried message, named as its element.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Elnenor.Player.RemoteControl.MOS.Messages.Enums.MosMessageType MessageType
        {
            get
            {
                Elnenor.Player.RemoteControl.MOS.Messages.Enums.MosMessageType type;
                if (this.itemField is RunningOrderAck)
                    return Elnenor.Player.RemoteControl.MOS.Messages.Enums.MosMessageType.roAck;
                return this.itemField != null && System.Enum.TryParse(this.itemField.GetType().Name, out type)
                    ? type : Elnenor.Player.RemoteControl.MOS.Messages.Enums.MosMessageType.Unknown;
            }
        }

        /// <summary>
        /// Built once: making an XmlSerializer for this many message types is slow.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(MosMessage));

        /// <summary>
        /// Reads one message as it came on the wire.
        /// </summary>
        public static MosMessage Parse(string text)
        {
            using (var reader = new System.IO.StringReader(text))
            {
                return (MosMessage)Serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// This message as MOS XML text, as it goes on the wire: no XML declaration and no
        /// namespace declarations.
        /// </summary>
        public override string ToString()
        {
            var names = new XmlSerializerNamespaces();
            names.Add("", "");
            using (var text = new System.IO.StringWriter())
            {
                using (var writer = System.Xml.XmlWriter.Create(text, new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    Serializer.Serialize(writer, this, names);
                }

                return text.ToString();
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string changeDate
        {
            get
            {
                return this.changeDateField;
            }
            set
            {
                this.changeDateField = value;
            }
        }
    }
}
