/*
 * Lists the value kinds a metadata item can hold; the explicit numbers 0 to 7 keep each kind's
 * integer fixed if members are reordered.
 */
namespace Elnenor.MAM.Media.Metadata
{
    /// <summary>
    /// Dosyadan okunan metadata unsurunun değer tipi
    /// </summary>
    public enum MtsFileMetadataValueType
    {
        TYPE_GROUP          = 0,
        TYPE_BOOLEAN        = 1,
        TYPE_DATE           = 2,
        TYPE_NUMBER         = 3,
        TYPE_STRING         = 4,
        TYPE_TIME           = 5,
        TYPE_TEXT           = 6,
        TYPE_PICTURE        = 7
    }
}
