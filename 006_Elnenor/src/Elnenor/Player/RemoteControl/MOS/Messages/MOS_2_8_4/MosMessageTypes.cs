namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4
{
    using System;
    using System.Xml.Serialization;

    // MOS 2.8.4 messages that MosMessage can carry and no other file holds. Each holds the fields
    // that the Player reads or writes; the XML serializer skips the others.

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roCreate : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roReplace : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roDelete : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roList : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roListAll : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roMetadataReplace : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roElementStat : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roElementAction : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roReadyToAir : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roItemStat : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roItemCue : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roItemInsert : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roItemReplace : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roItemDelete : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roItemMoveMultiple : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roCtrl : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class ncsAck : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class ncsAppInfo : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class ncsItem : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class ncsItemRequest : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class ncsReqAppClose : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class ncsReqAppInfo : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class ncsReqAppMode : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class ncsReqStoryAction : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class ncsStoryRequest : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class heartbeat : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class reqMachInfo : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class listMachInfo : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class mosReqObjAction : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class mosReqObjList : SubItem
    {
    }

    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class mosReqSearchableSchema : SubItem
    {
    }

    /// <summary>
    /// The roAck message.
    /// </summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot("roAck", IsNullable = false, Namespace = "")]
    public class RunningOrderAck : SubItem
    {
    }

    /// <summary>
    /// A paragraph (p) of a story body: text mixed with formatting elements.
    /// </summary>
    [Serializable, XmlType(AnonymousType = true)]
    public class Paragraph
    {
        [XmlText]
        public string[] Text { get; set; }
    }

    /// <summary>
    /// An item of a story.
    /// </summary>
    [Serializable, XmlType(AnonymousType = true)]
    public class item
    {
    }

    /// <summary>
    /// The paths of a media object.
    /// </summary>
    [Serializable, XmlType(AnonymousType = true)]
    public class objPaths
    {
        public objPath objPath { get; set; }
    }

    /// <summary>
    /// The file, proxy, agent and thumbnail locations of a media object.
    /// </summary>
    [Serializable, XmlType(AnonymousType = true)]
    public class objPath
    {
        [XmlAttribute]
        public string enumInfo { get; set; }

        public File File { get; set; }

        public Proxy Proxy { get; set; }

        public Agent Agent { get; set; }

        public Thumbnail Thumbnail { get; set; }
    }
}
