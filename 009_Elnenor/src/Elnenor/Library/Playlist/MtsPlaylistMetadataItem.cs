/*
 * Holds one key/value pair of playlist metadata and tracks whether it has been edited. Changing
 * Key or Value moves the state from Unchanged to Modified. HasError flags a pair whose key or
 * value is null or empty.
 */
using System;
using System.Xml.Serialization;

using Elnenor.Library.Enums;

namespace Elnenor.Library.Playlist
{
    [Serializable]
    public class MtsPlaylistMetadataItem
    {
        #region Members

        string m_Key;
        string m_Value;

        /// <summary>
        /// Excluded from binary serialization, and State is hidden from XML, so only Key and Value
        /// travel when the item is serialized.
        /// </summary>
        [NonSerialized] DataState m_State;
        #endregion Members

        #region Constructors
        public MtsPlaylistMetadataItem()
        {
            m_State = DataState.Unchanged;
        }
        public MtsPlaylistMetadataItem(string key, string value)
        {
            m_Key = key;
            m_Value = value;
            m_State = DataState.Unchanged;
        }
        #endregion Constructors


        #region Properties

        public string Key
        {
            get { return m_Key; }
            set
            {
                m_Key = value;
                // Only Unchanged becomes Modified, and any other state set through State is kept.
                if (m_State == DataState.Unchanged)
                    this.m_State = DataState.Modified;

            }
        }
        public string Value
        {
            get { return m_Value; }
            set
            {
                m_Value = value;
                if (m_State == DataState.Unchanged)
                    this.m_State = DataState.Modified;
            }
        }

        [XmlIgnore]
        public DataState State
        {
            get { return m_State; }
            set { m_State = value; }
        }
        [XmlIgnore]
        public bool HasError
        {
            get
            {
                return (string.IsNullOrEmpty(m_Key) || string.IsNullOrEmpty(m_Value));
            }
        }
        #endregion Properties
    }
}
