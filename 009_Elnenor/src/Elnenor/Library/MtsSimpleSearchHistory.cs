/*
 * Keeps a list of distinct recent search strings capped at MaxItems, dropping the oldest when
 * full, and saves or loads it as XML through XmlSerializer. Save and load failures are reported to
 * the application informer service and turned into a false or null result instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using Elnenor.MAM.Services;
using Elnenor.Library;

namespace Elnenor.Library
{
    [Serializable]
    public class MtsSimpleSearchHistory
    {
        List<string> m_SearchList;
        /// <summary>
        /// Defaults to 30; changing MaxItems does not trim the list until the next new entry is
        /// added.
        /// </summary>
        int m_MaxItems = 30;

        public MtsSimpleSearchHistory()
        {
            m_SearchList = new List<string>();
        }

        public int MaxItems
        {
            get { return m_MaxItems; }
            set { m_MaxItems = value; }
        }

        /// <summary>
        /// The getter replaces a null list with an empty one; XmlSerializer reads and writes this
        /// property and MaxItems.
        /// </summary>
        public List<string> SearchList
        {
            get
            {
                if (m_SearchList == null)
                {
                    m_SearchList = new List<string>();
                }
                return m_SearchList;
            }
            set { m_SearchList = value; }
        }

        public void AddToHistory(string words)
        {
            // The check is case-sensitive, and a repeated search is not moved to the end; only new
            // strings are added.
            if (!m_SearchList.Contains(words))
            {
                if (m_SearchList.Count >= m_MaxItems)
                {
                    // Trims to MaxItems - 1 entries before adding, dropping the oldest entries
                    // at the front. Example with MaxItems 30 and 32 entries: removes indices 0
                    // to 2, leaving 29, then adds one for 30. MaxItems of zero or less makes the
                    // count exceed the list and throws.
                    m_SearchList.RemoveRange(0, m_SearchList.Count - m_MaxItems + 1);
                }
                m_SearchList.Add(words);
            }
        }

        public void RemoveFromHistory(string words)
        {
            if (m_SearchList.Contains(words))
            {
                m_SearchList.Remove(words);
            }
        }

        public bool SaveToFile(string filePath)
        {
            try
            {
                XmlSerializer xmlSerial = new XmlSerializer(typeof(MtsSimpleSearchHistory));
                // FileMode.Create replaces any existing file at the path.
                FileStream fStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                xmlSerial.Serialize(fStream, this);
                fStream.Close();
                fStream.Dispose();
            }
            catch (Exception ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("Search history could not be saved.", ex));
                return false;
            }

            return true;
        }

        public void Clear()
        {
            m_SearchList.Clear();
        }

        public static MtsSimpleSearchHistory LoadFromFile(string filePath)
        {
            // A missing file returns null without reporting anything, unlike a file that fails to
            // load.
            if (!File.Exists(filePath))
            {
                return null;
            }

            try
            {
                XmlSerializer xmlSerial = new XmlSerializer(typeof(MtsSimpleSearchHistory));
                FileStream fStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                var searchHistory = (MtsSimpleSearchHistory)xmlSerial.Deserialize(fStream);
                fStream.Dispose();
                return searchHistory;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(
                    null, 
                    new MtsExceptionArg("Search history could not be loaded.", ex));
                return null;
            }
        }
    }
}
