/*
 * Holds one metadata value for a file with an integer value type, keyed either by a numeric field
 * id or by a field GUID string.
 */
namespace Elnenor.MAM.Media.Metadata
{
    public class ObmenoFileMetadataItem
    {
        public int FieldID;
        public string FieldGUID;
        public int ValueType;
        public object FieldValue;

        #region Ctor
        public ObmenoFileMetadataItem()
        {
        }

        /// <summary>
        /// Keys the value by numeric id, so FieldGUID stays null.
        /// </summary>
        public ObmenoFileMetadataItem(int fieldId, int valueType, object fieldValue)
        {
            FieldID = fieldId;
            ValueType = valueType;
            FieldValue = fieldValue;
        }

        /// <summary>
        /// Keys the value by GUID, so FieldID stays 0.
        /// </summary>
        public ObmenoFileMetadataItem(string fieldGuid, int valueType, object fieldValue)
        {
            FieldGUID = fieldGuid;
            ValueType = valueType;
            FieldValue = fieldValue;
        }
        #endregion
    }
}
