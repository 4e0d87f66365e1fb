/*
 * Defines the BSON shape of one stored thumbnail or storyboard frame. ID is the document's _id.
 * The element names ObjectID, Data, TC and ThumbType are the strings ThumbnailDatabase uses in its
 * filters and updates, so renaming one means changing both places.
 */
using MongoDB.Driver;
using MongoDB.Bson.Serialization;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;



namespace MongoDB.Thumbnails {
    public class ThumbnailItem
    {
        [BsonId]
        [BsonElement("ID")]
        public string               ID                                          { get; set; }

        [BsonElement("ObjectID")]
        public int                  ObjectID                                    { get; set; }

        [BsonElement("Data")]
        public byte[]            Thumbnail                                   { get; set; }

        [BsonElement("TC")]
        public string               TimeCode                                    { get; set; }

        [BsonElement("ThumbType")]
        public int                  ThumbType                                   { get; set; }
    } // class ThumbnailItem

} // namespace MongoDB.Thumbnails
