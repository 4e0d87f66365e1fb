/*
 * Abstract base that gives derived message classes a MessageType value, which the XML serializer
 * skips and only subclasses can set.
 */
namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4 {
    using System.Xml.Serialization;
    using Elnenor.Player.RemoteControl.MOS.Messages.Enums;

    public abstract class SubItem {

        private MosMessageType messageTypeField;

        /// <summary>
        /// XmlIgnore means deserializing never fills this in, so it stays at the enum default
        /// unless a subclass assigns it.
        /// </summary>
        [XmlIgnore]
        public MosMessageType MessageType {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.messageTypeField;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected set {
                this.messageTypeField = value;
            }
        }
    }
}
