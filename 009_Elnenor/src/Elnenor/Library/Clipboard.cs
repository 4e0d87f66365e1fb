using System;
using System.Collections.Generic;

namespace Elnenor.Library
{
    // Generic Container Object for Internal Clipboard
    public struct MtsClipBoardItem
    {
        private MtsClipboardItemType m_Type;
        private object m_Data;

        /// <summary>
        /// Data is untyped; callers cast it according to the item type.
        /// </summary>
        public MtsClipBoardItem(MtsClipboardItemType typ, object dat)
        {
            m_Type=typ;
            m_Data=dat;
        }
        public MtsClipboardItemType ItemType
        {
            get                
            {
                return m_Type;
            }
        }
        public object Data
        {
            get                
            {
                return m_Data;
            }            
        }
    }

    // Cut/Copied Project Objects are represented by this GUID Pair
    // This is because a Project Object may be present in multiple projects
    // so it is not sufficient to just provide the Project GUID or the
    // Project Object GUID
    public struct MtsProjectItem
    {
        public string ProjectGUID;
        public string ObjectGUID;
        public Enums.CasProjectType ProjectType;
        public Enums.CasObjectType ObjectType;
        public MtsProjectItem(string projGuid, string objGuid, Enums.CasProjectType projType, Enums.CasObjectType objType)
        {
            ProjectGUID = projGuid;
            ObjectGUID = objGuid;
            ProjectType = projType;
            ObjectType = objType;
        }
    }

    // Internal Clipboard
    // Queues items that are Cut or Copied
    public class MtsClipboard
    {
        private List<MtsClipBoardItem> m_Items;

        public MtsClipboard()
        {
            m_Items = new List<MtsClipBoardItem>();
        }
                
        public int Count
        {
            get
            {
                return m_Items.Count;
            }
        }
        
        public bool IsEmpty
        {
            get
            {
                return (m_Items.Count == 0);
            }
        }

        // Add Item to Clipboard
        public void AddItem(MtsClipBoardItem item)
        {
            m_Items.Add(item);
        }

        // Clear Clipboards
        public void Clear()
        {
            m_Items.Clear();
        }


        // Returns a list of items in Clipboard
        public List<MtsClipBoardItem> GetItems()
        {            
            if (m_Items.Count == 0) return null;

            // A shallow copy, so later clipboard changes do not alter the returned list.
            List<MtsClipBoardItem> items = new List<MtsClipBoardItem>(m_Items.Count);
            for (int i = 0; i < m_Items.Count; i++)
            {
                items.Add(m_Items[i]);
            }
            return items;

        }

        // Returns a list of items in Clipboard of type typ
        public List<MtsClipBoardItem> GetItems(MtsClipboardItemType typ)
        {
            if (m_Items.Count == 0) return null;
            List<MtsClipBoardItem> items = new List<MtsClipBoardItem>(m_Items.Count);
            for (int i = 0; i < m_Items.Count; i++)
            {
                MtsClipBoardItem item = m_Items[i];
                if (item.ItemType == typ)
                {
                    items.Add(item);
                }
            }

            return items;


        }

    }
}
