using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using Elnenor.Extensions;
using Elnenor.Library.Enums;

namespace Elnenor.Library
{
    /// <summary>
    /// A node of a category tree. Names and descriptions are kept per language index; Name and
    /// Description read and write the entry of the current language (CasStatics.LANGUAGE_INDEX).
    /// Changing a stored value marks the category dirty until the loader or the database clears
    /// IsDirty.
    /// </summary>
    [Serializable]
    public class CasCategory
    {
        private int m_ID;
        private string m_GUID;
        private CasCategory m_ParentCategory;
        private Color m_Color = Color.Empty;
        private bool m_Visible = true;
        private bool m_IsImported;

        public CasCategory()
        {
            Names = new Dictionary<int, string>();
            Descriptions = new Dictionary<int, string>();
            ChildCategories = new CasCategoryCollection();
            IsAdded = true;
        }

        /// <summary>
        /// Reads a category row: ID, GUID, IsImported, Color, Visible and, where the row has
        /// them, Tag, Name and Description or the per language columns Name_0..Name_5 and
        /// Description_0..Description_5. The parent is only known by ParentID, so ParentCategory
        /// is left for the caller.
        /// </summary>
        public CasCategory(IDataReader reader)
            : this()
        {
            m_ID = Convert.ToInt32(reader["ID"]);
            m_GUID = Convert.ToString(reader["GUID"]);
            m_IsImported = readBool(reader, "IsImported", false);
            m_Visible = readBool(reader, "Visible", true);
            int color = reader.FieldExists("Color") && reader["Color"] != DBNull.Value ? Convert.ToInt32(reader["Color"]) : 0;
            if (color != 0)
                m_Color = Color.FromArgb(color);
            if (reader.FieldExists("Tag") && reader["Tag"] != DBNull.Value)
                Tag = reader["Tag"];
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string column = reader.GetName(i);
                if (reader.IsDBNull(i))
                    continue;
                if (column.StartsWith("Name_", StringComparison.OrdinalIgnoreCase))
                    Names[Convert.ToInt32(column.Substring(5))] = reader.GetValue(i).ToString();
                else if (column.StartsWith("Description_", StringComparison.OrdinalIgnoreCase))
                    Descriptions[Convert.ToInt32(column.Substring(12))] = reader.GetValue(i).ToString();
                else if (column.Equals("Name", StringComparison.OrdinalIgnoreCase) && !Names.ContainsKey(CasStatics.LANGUAGE_INDEX))
                    Names[CasStatics.LANGUAGE_INDEX] = reader.GetValue(i).ToString();
                else if (column.Equals("Description", StringComparison.OrdinalIgnoreCase) && !Descriptions.ContainsKey(CasStatics.LANGUAGE_INDEX))
                    Descriptions[CasStatics.LANGUAGE_INDEX] = reader.GetValue(i).ToString();
            }
            IsAdded = false;
            IsDirty = false;
        }

        #region Properties

        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; IsDirty = true; }
        }

        public string GUID
        {
            get { return m_GUID; }
            set { m_GUID = value; IsDirty = true; }
        }

        public string Name
        {
            get { return getText(Names); }
            set { Names[CasStatics.LANGUAGE_INDEX] = value; IsDirty = true; }
        }

        public string Description
        {
            get { return getText(Descriptions); }
            set { Descriptions[CasStatics.LANGUAGE_INDEX] = value; IsDirty = true; }
        }

        /// <summary>
        /// Names by language index.
        /// </summary>
        public Dictionary<int, string> Names { get; set; }

        /// <summary>
        /// Descriptions by language index.
        /// </summary>
        public Dictionary<int, string> Descriptions { get; set; }

        public Color Color
        {
            get { return m_Color; }
            set { m_Color = value; IsDirty = true; }
        }

        public bool Visible
        {
            get { return m_Visible; }
            set { m_Visible = value; IsDirty = true; }
        }

        /// <summary>
        /// True for the categories of the imported tree.
        /// </summary>
        public bool IsImported
        {
            get { return m_IsImported; }
            set { m_IsImported = value; IsDirty = true; }
        }

        public CasCategory ParentCategory
        {
            get { return m_ParentCategory; }
            set { m_ParentCategory = value; IsDirty = true; }
        }

        public CasCategoryCollection ChildCategories { get; set; }

        public FieldStatus Status { get; set; }

        public object Tag { get; set; }

        public bool IsDirty { get; set; }

        public bool IsAdded { get; set; }

        /// <summary>Set once the children were read from the database.</summary>
        public bool IsLoaded { get; set; }

        #endregion

        /// <summary>
        /// A new category with the same values and the same parent but no children, so that it
        /// can be added elsewhere in a tree.
        /// </summary>
        public CasCategory Copy()
        {
            CasCategory copy = new CasCategory();
            copy.m_ID = m_ID;
            copy.m_GUID = m_GUID;
            copy.Names = new Dictionary<int, string>(Names);
            copy.Descriptions = new Dictionary<int, string>(Descriptions);
            copy.m_Color = m_Color;
            copy.m_Visible = m_Visible;
            copy.m_IsImported = m_IsImported;
            copy.m_ParentCategory = m_ParentCategory;
            copy.Status = Status;
            copy.Tag = Tag;
            copy.IsAdded = IsAdded;
            copy.IsDirty = IsDirty;
            return copy;
        }

        /// <summary>
        /// Puts a category under this one (it leaves its former parent).
        /// </summary>
        public void AddChild(CasCategory child)
        {
            if (child == null || child == this || IsDescendantOf(child))
                throw new ArgumentException("A category cannot hold itself or one of its ancestors.", "child");
            if (child.ParentCategory != null && child.ParentCategory != this && child.ParentCategory.ChildCategories != null)
                child.ParentCategory.ChildCategories.Remove(child);
            if (ChildCategories == null)
                ChildCategories = new CasCategoryCollection();
            if (!ChildCategories.Contains(child))
                ChildCategories.Add(child);
            child.ParentCategory = this;
        }

        /// <summary>Takes a child category out; false when it was not one.</summary>
        public bool RemoveChild(CasCategory child)
        {
            if (child == null || ChildCategories == null || !ChildCategories.Remove(child))
                return false;
            if (child.ParentCategory == this)
                child.ParentCategory = null;
            return true;
        }

        /// <summary>True when the category is above this one.</summary>
        public bool IsDescendantOf(CasCategory ancestor)
        {
            for (CasCategory c = ParentCategory; c != null; c = c.ParentCategory)
                if (c == ancestor)
                    return true;
            return false;
        }

        /// <summary>The category with this ID in this subtree (itself included), or null.</summary>
        public CasCategory FindCategory(int id)
        {
            if (ID == id)
                return this;
            if (ChildCategories == null)
                return null;
            foreach (CasCategory child in ChildCategories)
            {
                CasCategory found = child.FindCategory(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// A copy of this category and, copied the same way, all categories below it; the copy
        /// has no parent.
        /// </summary>
        public CasCategory CopyTree()
        {
            CasCategory copy = Copy();
            copy.m_ParentCategory = null;
            if (ChildCategories != null)
                foreach (CasCategory child in ChildCategories)
                    copy.AddChild(child.CopyTree());
            return copy;
        }

        /// <summary>
        /// Writes this category tree into another project's database, keeping IDs and GUIDs
        /// (forProjectCreation: the target is new and empty) or letting the target give new IDs.
        /// </summary>
        public bool SaveMap(MLProject target, bool forProjectCreation)
        {
            if (target == null || target.Database == null)
                return false;
            if (forProjectCreation)
                return target.Database.CategoryAddMap(this);
            bool ok = true;
            if (ChildCategories != null)
                foreach (CasCategory child in ChildCategories)
                {
                    ok &= target.Database.CategoryAdd(child);
                    ok &= child.SaveMap(target, false);
                }
            return ok;
        }

        public override string ToString()
        {
            return Name;
        }

        private static string getText(Dictionary<int, string> texts)
        {
            string text;
            if (texts.TryGetValue(CasStatics.LANGUAGE_INDEX, out text))
                return text;
            foreach (string value in texts.Values)
                return value;
            return null;
        }

        private static bool readBool(IDataReader reader, string name, bool defaultValue)
        {
            if (!reader.FieldExists(name) || reader[name] == DBNull.Value)
                return defaultValue;
            return Convert.ToBoolean(reader[name]);
        }
    }
}
