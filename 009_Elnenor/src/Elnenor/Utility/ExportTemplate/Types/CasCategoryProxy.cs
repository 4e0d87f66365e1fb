using System.Collections.Generic;
using System.Drawing;
using Elnenor.Library;
using Elnenor.Library.Enums;

namespace Elnenor.Utility.ExportTemplate.Types
{
    /// <summary>
    /// Read-only view of a category for templates.
    /// </summary>
    public class CasCategoryProxy
    {
        private readonly CasCategory m_category;

        public CasCategoryProxy(CasCategory category)
        {
            m_category = category;
        }

        public Dictionary<int, string> Names => m_category.Names;

        public int ID => m_category.ID;

        public string GUID => m_category.GUID;

        public string Name => m_category.Name;

        public string Description => m_category.Description;

        public Color Color => m_category.Color;

        /// <summary>
        /// Parent and child categories are returned unwrapped, not as proxies.
        /// </summary>
        public CasCategory ParentCategory => m_category.ParentCategory;

        public CasCategoryCollection ChildCategories => m_category.ChildCategories;

        public bool Visible => m_category.Visible;

        public Dictionary<int, string> Descriptions => m_category.Descriptions;

        public FieldStatus Status => m_category.Status;
    }
}
