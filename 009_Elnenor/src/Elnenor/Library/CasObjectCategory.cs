/*
 * Holds one category's selection state for an object: its numeric ID, an optional GUID, whether it
 * is selected, and a FieldStatus value that callers set through Status. The class is marked
 * serializable, so all four fields travel with it. The two-argument constructor leaves GUID null,
 * and neither constructor sets Status, so it starts at the enum's default value.
 */
using System;

using System.Windows.Forms;
using Elnenor.Library;
using Elnenor.Library.Enums;
namespace Elnenor.Library
{
    [System.Serializable]
    public class CasObjectCategory
    {
        private int m_CategoryID;
        private string m_CategoryGUID;
        private bool m_IsSelected;
        private FieldStatus m_status;
        public CasObjectCategory(int id, bool isSelected)
        {
            m_CategoryID = id;
            m_IsSelected = isSelected;
        }
        public CasObjectCategory(string guid, int id, bool isSelected)
        {
            m_CategoryGUID = guid;
            m_CategoryID = id;
            m_IsSelected = isSelected;
        }

        public FieldStatus Status
        {
            get
            {
                return m_status;
            }
            set
            {
                m_status = value;
            }
        }
        public string GUID
        {
            get
            {
                return this.m_CategoryGUID;
            }
            set
            {
                this.m_CategoryGUID = value;
            }
        }
        public int ID
        {
            get
            {
                return this.m_CategoryID;
            }
            set
            {
                this.m_CategoryID = value;
            }
        }
        public bool IsSelected
        {
            get
            {
                return this.m_IsSelected;
            }
            set
            {
                this.m_IsSelected = value;
            }
        }
    }
}
