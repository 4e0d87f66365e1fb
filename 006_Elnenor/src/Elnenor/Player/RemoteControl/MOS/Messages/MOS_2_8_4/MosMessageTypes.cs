namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using Elnenor.Player.RemoteControl.MOS.Messages.Enums;

    // MOS 2.8.4 messages that MosMessage can carry and no other file holds, with the elements
    // and attributes the protocol gives them, in the protocol's order.

    #region Profile 0: basic communication

    /// <summary>Sent by either side to check that the connection lives; answered in kind.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class heartbeat : SubItem
    {
        public string time { get; set; }
    }

    /// <summary>Asks the device to describe itself; answered by listMachInfo.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class reqMachInfo : SubItem
    {
    }

    /// <summary>The device's description: make, versions, time and the profiles it supports.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class listMachInfo : SubItem
    {
        public string manufacturer { get; set; }

        public string model { get; set; }

        public string hwRev { get; set; }

        public string swRev { get; set; }

        public string DOM { get; set; }

        public string SN { get; set; }

        public string ID { get; set; }

        public string time { get; set; }

        public string opTime { get; set; }

        public string mosRev { get; set; }

        public supportedProfiles supportedProfiles { get; set; }

        [XmlElement("defaultActiveX")]
        public defaultActiveX[] defaultActiveX { get; set; }

        [XmlElement("mosExternalMetadata")]
        public mosExternalMetadata[] mosExternalMetadata { get; set; }
    }

    /// <summary>The profiles of listMachInfo, each one YES or NO.</summary>
    [Serializable, XmlType(AnonymousType = true)]
    public class supportedProfiles
    {
        [XmlAttribute]
        public deviceType deviceType { get; set; }

        [XmlElement("mosProfile")]
        public mosProfile[] mosProfile { get; set; }
    }

    #endregion

    #region Profile 1: media objects

    /// <summary>Creates, updates or deletes a media object on the device.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class mosReqObjAction : SubItem
    {
        [XmlAttribute]
        public mosReqObjActionOperation operation { get; set; }

        [XmlAttribute]
        public string objID { get; set; }

        public string objSlug { get; set; }

        public XmlElement mosAbstract { get; set; }

        public string objGroup { get; set; }

        public objType objType { get; set; }

        public string objTB { get; set; }

        public int objDur { get; set; }

        public string time { get; set; }

        public string createdBy { get; set; }

        public string changedBy { get; set; }

        public string changed { get; set; }

        public string description { get; set; }

        [XmlElement("mosExternalMetadata")]
        public mosExternalMetadata[] mosExternalMetadata { get; set; }
    }

    /// <summary>Searches the device's media objects; answered by mosObjList.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class mosReqObjList : SubItem
    {
        [XmlAttribute]
        public string username { get; set; }

        public string queryID { get; set; }

        public int listReturnStart { get; set; }

        public int listReturnEnd { get; set; }

        public string generalSearch { get; set; }

        public string mosSchema { get; set; }

        [XmlArrayItem("searchField")]
        public searchField[] searchGroup { get; set; }
    }

    /// <summary>Asks for the device's searchable schemas; answered by mosListSearchableSchema.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class mosReqSearchableSchema : SubItem
    {
        [XmlAttribute]
        public string username { get; set; }
    }

    #endregion

    #region Profile 2: running orders

    /// <summary>
    /// A running order as roCreate, roReplace and roList carry it: its header and its stories.
    /// </summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roCreate : SubItem
    {
        public string roID { get; set; }

        public string roSlug { get; set; }

        public string roChannel { get; set; }

        public string roEdStart { get; set; }

        public string roEdDur { get; set; }

        public string roTrigger { get; set; }

        public string macroIn { get; set; }

        public string macroOut { get; set; }

        [XmlElement("mosExternalMetadata")]
        public mosExternalMetadata[] mosExternalMetadata { get; set; }

        [XmlElement("story")]
        public story[] story { get; set; }
    }

    /// <summary>Replaces a whole running order; same content as roCreate.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roReplace : roCreate
    {
    }

    /// <summary>A whole running order sent in answer to roReq; same content as roCreate.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roList : roCreate
    {
    }

    /// <summary>Deletes a running order.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roDelete : SubItem
    {
        public string roID { get; set; }
    }

    /// <summary>The headers of all running orders, in answer to roReqAll.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roListAll : SubItem
    {
        [XmlElement("ro")]
        public roMetadataReplace[] ro { get; set; }
    }

    /// <summary>Replaces the header of a running order and leaves its stories.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roMetadataReplace : SubItem
    {
        public string roID { get; set; }

        public string roSlug { get; set; }

        public string roChannel { get; set; }

        public string roEdStart { get; set; }

        public string roEdDur { get; set; }

        public string roTrigger { get; set; }

        [XmlElement("mosExternalMetadata")]
        public mosExternalMetadata[] mosExternalMetadata { get; set; }
    }

    /// <summary>
    /// The status of a running order, story or item, sent by the device (PLAY, STOP, READY ...).
    /// </summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roElementStat : SubItem
    {
        [XmlAttribute]
        public ElementKind element { get; set; }

        public string roID { get; set; }

        public string storyID { get; set; }

        public string itemID { get; set; }

        public string objID { get; set; }

        public string itemChannel { get; set; }

        public string status { get; set; }

        public string time { get; set; }
    }

    /// <summary>
    /// Inserts, replaces, moves, swaps or deletes stories or items of a running order. The
    /// target names where; the source holds the stories, items or ids the operation works on.
    /// </summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roElementAction : SubItem
    {
        [XmlAttribute]
        public roElementActionOperation operation { get; set; }

        public string roID { get; set; }

        public element_target element_target { get; set; }

        public element_source element_source { get; set; }
    }

    /// <summary>The story, and within it the item, that an roElementAction works at.</summary>
    [Serializable, XmlType(AnonymousType = true)]
    public class element_target
    {
        public string storyID { get; set; }

        public string itemID { get; set; }
    }

    /// <summary>The stories, items, story ids or item ids of an roElementAction.</summary>
    [Serializable, XmlType(AnonymousType = true)]
    public class element_source
    {
        [XmlElement("story", typeof(story))]
        [XmlElement("item", typeof(item))]
        [XmlElement("storyID", typeof(string))]
        [XmlElement("itemID", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }

        [XmlIgnore]
        public ItemsChoiceType2[] ItemsElementName { get; set; }
    }

    /// <summary>Tells the device that a running order is, or is no longer, approved for air.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roReadyToAir : SubItem
    {
        public string roID { get; set; }

        public roAir roAir { get; set; }
    }

    /// <summary>The status of one item (the form before roElementStat).</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roItemStat : SubItem
    {
        public string roID { get; set; }

        public string storyID { get; set; }

        public string itemID { get; set; }

        public string objID { get; set; }

        public string itemChannel { get; set; }

        public string status { get; set; }

        public string time { get; set; }
    }

    /// <summary>Cues an item of a running order.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roItemCue : SubItem
    {
        public string mosID { get; set; }

        public string roID { get; set; }

        public string storyID { get; set; }

        public string itemID { get; set; }

        public string roEventType { get; set; }

        public string roEventTime { get; set; }

        [XmlElement("mosExternalMetadata")]
        public mosExternalMetadata[] mosExternalMetadata { get; set; }
    }

    /// <summary>Inserts items into a story before the item named by itemID (at its end when empty).</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roItemInsert : SubItem
    {
        public string roID { get; set; }

        public string storyID { get; set; }

        public string itemID { get; set; }

        [XmlElement("item")]
        public item[] item { get; set; }
    }

    /// <summary>Replaces the item named by itemID with the given items.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roItemReplace : roItemInsert
    {
    }

    /// <summary>Deletes the named items of a story.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roItemDelete : SubItem
    {
        public string roID { get; set; }

        public string storyID { get; set; }

        [XmlElement("itemID")]
        public string[] itemID { get; set; }
    }

    /// <summary>
    /// Moves items within a story: the items named before the last itemID go, in order, before
    /// the item named by the last one.
    /// </summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roItemMoveMultiple : SubItem
    {
        public string roID { get; set; }

        public string storyID { get; set; }

        [XmlElement("itemID")]
        public string[] itemID { get; set; }
    }

    /// <summary>Controls the playout of a running order, story or item (READY, EXECUTE, PAUSE, STOP, SIGNAL).</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class roCtrl : SubItem
    {
        public string roID { get; set; }

        public string storyID { get; set; }

        public string itemID { get; set; }

        public string command { get; set; }

        [XmlElement("mosExternalMetadata")]
        public mosExternalMetadata[] mosExternalMetadata { get; set; }
    }

    /// <summary>
    /// The roAck message: the answer to every running order message, ACK or NACK in roStatus.
    /// </summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot("roAck", IsNullable = false, Namespace = "")]
    public class RunningOrderAck : SubItem
    {
        public string roID { get; set; }

        public string roStatus { get; set; }

        public string storyID { get; set; }

        public string itemID { get; set; }

        public string objID { get; set; }

        public string status { get; set; }
    }

    /// <summary>An item of a story: a reference to a media object and how it is played.</summary>
    [Serializable, XmlType(AnonymousType = true)]
    public class item
    {
        public string itemID { get; set; }

        public string itemSlug { get; set; }

        public string objID { get; set; }

        public string mosID { get; set; }

        public string mosPlugInID { get; set; }

        public XmlElement mosAbstract { get; set; }

        public objPaths objPaths { get; set; }

        public string itemChannel { get; set; }

        public string itemEdStart { get; set; }

        public string itemEdDur { get; set; }

        public string itemUserTimingDur { get; set; }

        public string itemTrigger { get; set; }

        public string macroIn { get; set; }

        public string macroOut { get; set; }

        [XmlElement("mosExternalMetadata")]
        public mosExternalMetadata[] mosExternalMetadata { get; set; }
    }

    /// <summary>The paths of a media object.</summary>
    [Serializable, XmlType(AnonymousType = true)]
    public class objPaths
    {
        public objPath objPath { get; set; }
    }

    /// <summary>The file, proxy, agent and thumbnail locations of a media object.</summary>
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

    #endregion

    #region Story text

    /// <summary>
    /// A paragraph (p) of a story body: text mixed with bold, italic, underlined and emphasised
    /// runs, presenter instructions, packages and tabs.
    /// </summary>
    [Serializable, XmlType(AnonymousType = true)]
    public class Paragraph
    {
        [XmlElement("b", typeof(MosMessageContent))]
        [XmlElement("i", typeof(FormattedText))]
        [XmlElement("u", typeof(MessageContent))]
        [XmlElement("em", typeof(string))]
        [XmlElement("pi", typeof(string))]
        [XmlElement("pkg", typeof(string))]
        [XmlElement("tab", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }

        [XmlIgnore]
        public ItemsChoiceType[] ItemsElementName { get; set; }

        [XmlText]
        public string[] Text { get; set; }
    }

    /// <summary>An italic run (i) of story text.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot("i", Namespace = "", IsNullable = false)]
    public class FormattedText
    {
        [XmlElement("b", typeof(MosMessageContent))]
        [XmlElement("u", typeof(MessageContent))]
        public object[] Items { get; set; }

        [XmlText]
        public string[] Text { get; set; }
    }

    /// <summary>An underlined run (u) of story text.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot("u", Namespace = "", IsNullable = false)]
    public class MessageContent
    {
        [XmlElement("b", typeof(MosMessageContent))]
        [XmlElement("i", typeof(FormattedText))]
        public object[] Items { get; set; }

        [XmlText]
        public string[] Text { get; set; }
    }

    #endregion

    #region NCS application messages (profile 5 and the plug-in window)

    /// <summary>Answers an NCS application message.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class ncsAck : SubItem
    {
        public string status { get; set; }

        public string statusDescription { get; set; }
    }

    /// <summary>The context the NCS hosts a plug-in in: its user, run context and software.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class ncsAppInfo : SubItem
    {
        public mosObj mosObj { get; set; }

        public ncsInformation ncsInformation { get; set; }
    }

    /// <summary>The NCS side of ncsAppInfo.</summary>
    [Serializable, XmlType(AnonymousType = true)]
    public class ncsInformation
    {
        public string userID { get; set; }

        public runContext runContext { get; set; }

        public software software { get; set; }
    }

    /// <summary>An item handed between the NCS and a plug-in.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class ncsItem : SubItem
    {
        public item item { get; set; }
    }

    /// <summary>Asks the NCS for the item a plug-in edits.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class ncsItemRequest : SubItem
    {
    }

    /// <summary>Asks the NCS to close the plug-in window.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class ncsReqAppClose : SubItem
    {
    }

    /// <summary>Asks the NCS for ncsAppInfo.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class ncsReqAppInfo : SubItem
    {
    }

    /// <summary>Asks the NCS to show the plug-in in another window mode.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class ncsReqAppMode : SubItem
    {
        public mode mode { get; set; }
    }

    /// <summary>Asks the NCS to create, update or replace a story.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class ncsReqStoryAction : SubItem
    {
        [XmlAttribute]
        public ncsReqStoryActionOperation operation { get; set; }

        [XmlAttribute]
        public string leaseLock { get; set; }

        [XmlAttribute]
        public string username { get; set; }

        public roStorySend roStorySend { get; set; }
    }

    /// <summary>Asks the NCS for the story a plug-in works in.</summary>
    [Serializable, XmlType(AnonymousType = true), XmlRoot(IsNullable = false, Namespace = "")]
    public class ncsStoryRequest : SubItem
    {
    }

    #endregion
}
