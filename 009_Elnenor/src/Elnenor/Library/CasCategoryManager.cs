using System;
using System.IO;
using System.Windows.Forms;
using System.Data;

using System.Collections;

namespace Elnenor.Library
{
    /// <summary>
    /// Holds the category table read from one XML file and writes the whole DataSet back, schema
    /// included, after every add, update or delete.
    /// </summary>
    public class CasCategoryManager
    {
        private string m_strSource;
        private DataSet m_dsCategories;

        /// <summary>
        /// When the file is missing, or reading it throws, the DataSet stays null, and later calls
        /// that use it fail.
        /// </summary>
        public CasCategoryManager(string strFilePath)
        {
            try
            {
                this.m_strSource = strFilePath;

                if (System.IO.File.Exists(m_strSource))
                {
                    m_dsCategories = new DataSet();
                    // The plain ReadXml call gives the DataSet whatever structure it infers from
                    // the file, while ReLoadDataset reads with ReadSchema.
                    m_dsCategories.ReadXml(m_strSource);

                }
            }
            catch (System.Exception)
            {
            }

        }
        /// <summary>
        /// Get path of the category file
        /// </summary>
        public string Source
        {
            get { return this.m_strSource; }
            set { this.m_strSource = value; }
        }

        /// <summary>
        /// Get reference to the category table
        /// </summary>
        public DataTable CategoriesTable
        {
            get
            {

                // This throws a null reference while no file has been loaded.
                return m_dsCategories.Tables[CasStatics.CATEGORIES_EXPORT_NAME];
            }

        }

        /// <summary>
        /// Saves category file to desired location
        /// </summary>
        /// <param name="path"></param>
        public void SaveAs(string path)
        {
            m_dsCategories.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Loads categories specified by parameter
        /// </summary>
        public void ReLoadDataset(string strFilePath)
        {

            if (System.IO.File.Exists(strFilePath))
            {
                m_dsCategories = new DataSet();
                m_dsCategories.ReadXml(strFilePath, XmlReadMode.ReadSchema);
            }

        }
        public void ReLoadDataset()
        {

            if (System.IO.File.Exists(m_strSource))
            {
                m_dsCategories = new DataSet();
                m_dsCategories.ReadXml(m_strSource, XmlReadMode.ReadSchema);
            }

        }

        /// <summary>
        /// Creates a new category by given parameters and saves it to file.
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public bool AddCategory(CasCategory category)
        {

            //Create ID for new category
            if (category.GUID == null)
            {
                category.GUID = Guid.NewGuid().ToString();
            }

            // The row comes from the first table, but CategoriesTable adds it by name, so both
            // must refer to the same table.
            DataRow dr = m_dsCategories.Tables[0].NewRow();

            // ParentCategory must be set beforehand, since its ID becomes the row's ParentID. The
            // row becomes the parent's last child: it takes the parent's Right as its bounds, and
            // every bound from there on moves up by two, as DeleteCategory expects.
            getCategoryParam(category, dr);
            DataRow[] parent = m_dsCategories.Tables[0].Select("ID='" + category.ParentCategory.ID.ToString() + "'");
            if (parent.Length > 0)
            {
                int right = Convert.ToInt32(parent[0]["Right"]);
                foreach (DataRow row in m_dsCategories.Tables[0].Rows)
                {
                    if (Convert.ToInt32(row["Left"]) >= right)
                        row["Left"] = Convert.ToInt32(row["Left"]) + 2;
                    if (Convert.ToInt32(row["Right"]) >= right)
                        row["Right"] = Convert.ToInt32(row["Right"]) + 2;
                }
                dr["Left"] = right;
                dr["Right"] = right + 1;
            }

            CategoriesTable.Rows.Add(dr);

            // Accepting changes before the write means the file holds current values and no
            // pending row states.
            m_dsCategories.AcceptChanges();

            m_dsCategories.WriteXml(m_strSource, XmlWriteMode.WriteSchema);

            return true;

        }

        /// <summary>
        /// Deletes selected category by given parameters and saves changes to file.
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public bool DeleteCategory(CasCategory category)
        {


            int left;
            int right;
            int size;   //Span of the row.

            // The ID is placed inside quotes in the filter expression. A category missing from the
            // table makes the method return false and leaves the file unchanged.
            DataRow[] drs = m_dsCategories.Tables[0].Select("ID='" + category.ID.ToString() + "'");

            if (drs.Length == 0)
            {
                return false;
            }

            left = Convert.ToInt32(drs[0]["Left"]);
            right = Convert.ToInt32(drs[0]["Right"]);

            // Left and Right hold nested-set bounds, so a subtree spans Right - Left + 1 values.
            // For Left 4 and Right 9 the span is ((9 - 4) / 2 + 1) * 2 = 6, the number of
            // positions freed when the subtree goes.
            size = ((right - left) / 2 + 1) * 2;

            // The selection takes the category and every descendant, since descendants have bounds
            // inside the category's own Left and Right.
            drs = m_dsCategories.Tables[0].Select("Left >= " + left + " AND Right<= " + right);

            for (int i = 0, n = drs.Length; i < n; i++)
            {
                drs[i].Delete();
            }

            // Changes are accepted before renumbering so the deleted rows leave the Rows
            // collection and the loop below does not touch them.
            m_dsCategories.AcceptChanges();

            // Update remaining rows


            foreach (DataRow dr in m_dsCategories.Tables[0].Rows)
            {
                // Rows lying to the right of the removed subtree move left by its span. Ancestors
                // keep their Left, because it is below the removed Left.
                if (Convert.ToInt32(dr["Left"]) > left)
                {
                    dr["Left"] = Convert.ToInt32(dr["Left"]) - size;
                }

                // An ancestor's Right lies past the removed subtree, so it shrinks by the span and
                // the ancestor still encloses its remaining children.
                if (Convert.ToInt32(dr["Right"]) > left)
                {
                    dr["Right"] = Convert.ToInt32(dr["Right"]) - size;
                }
            }

            m_dsCategories.AcceptChanges();
            m_dsCategories.WriteXml(m_strSource, XmlWriteMode.WriteSchema);

            return true;

        }

        /// <summary>
        /// Updates specified category by given parameters and saves changed to file.
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public bool UpdateCategory(CasCategory category)
        {
            // Only Name and Description are written back. ID, GUID, parent and bounds stay as they
            // are.
            DataRow[] drs = CategoriesTable.Select("ID='" + category.ID.ToString() + "'");
            if (drs.Length == 0)
            {
                return false;
            }

            DataRow dr = drs[0];
            dr["Name"] = category.Name;
            dr["Description"] = category.Description;

            m_dsCategories.AcceptChanges();
            m_dsCategories.WriteXml(m_strSource, XmlWriteMode.WriteSchema);
            return true;

        }

        /// <summary>
        /// Return root category.
        /// </summary>
        /// <returns></returns>
        public CasCategory GetRootCategory()
        {
            // When no row has the root ID, the first row whose parent is the root ID is taken as
            // the root instead.
            DataRow[] drs = CategoriesTable.Select("ID='" + CasStatics.ROOT_CAT_ID.ToString() + "'");
            if (drs.Length == 0)
            {
                drs = CategoriesTable.Select("ParentID='" + CasStatics.ROOT_CAT_ID.ToString() + "'");
            }

            if (drs.Length == 0)
            {
                return null;
            }

            CasCategory mediaCat = new CasCategory();
            CasCategory dummy = new CasCategory();
            setCategoryParam(mediaCat, drs[0]);

            return mediaCat;

        }

        private void getCategoryParam(CasCategory category, DataRow dr)
        {
            dr["ID"] = category.ID;
            dr["GUID"] = category.GUID;
            // The parent's ID is taken from the category object and stored as this row's ParentID.
            dr["ParentID"] = category.ParentCategory.ID;   //This will be set in the context for child
            dr["Name"] = category.Name;
            dr["Description"] = category.Description;
            dr["IsImported"] = category.IsImported;
        }

        /// <summary>
        /// ParentCategory and ChildCategories are not filled in here. GetChildCategories links
        /// them.
        /// </summary>
        private void setCategoryParam(CasCategory category, DataRow dr)
        {
            category.ID = Convert.ToInt32(dr["ID"]);
            category.GUID = dr["GUID"].ToString();
            category.Name = dr["Name"].ToString();
            category.Description = dr["Description"].ToString();
            category.IsImported = Convert.ToBoolean(dr["IsImported"]);
        }

        /// <summary>
        /// Get info of a single category
        /// </summary>
        /// <param name="categoryID"></param>
        /// <returns></returns>
        public CasCategory GetCategory(string categoryID)
        {
            // Doubling single quotes keeps an apostrophe in the ID from ending the filter string.
            // A null ID becomes an empty string.
            DataRow[] drs = CategoriesTable.Select("ID='" + (categoryID ?? string.Empty).Replace("'", "''") + "'");
            if (drs.Length == 0)
            {
                return null;
            }

            CasCategory category = new CasCategory();
            setCategoryParam(category, drs[0]);
            return category;
        }

        /// <summary>
        /// Populates child categories for given filter.
        /// </summary>
        /// <param name="category"></param>
        public void GetChildCategories(CasCategory category)
        {
            DataRow[] drs = CategoriesTable.Select("ParentID ='" + category.ID.ToString() + "'");
            if (drs.Length == 0)
            {
                return;
            }

            if (category.ChildCategories == null)
            {
                category.ChildCategories = new CasCategoryCollection();
            }
            else
            {
                category.ChildCategories.Clear();
            }


            foreach (DataRow dr in drs)
            {
                CasCategory child = new CasCategory();
                setCategoryParam(child, dr);

                category.ChildCategories.Add(child);
                child.ParentCategory = category;

                // Rows loaded from the file are marked as not newly added.
                child.IsAdded = false;
            }
        }

        /// <summary>
        /// Populates all child categories for given filter.
        /// </summary>
        /// <param name="rootCategory"></param>
        public void GetAllCategories(CasCategory rootCategory)
        {
            GetChildCategories(rootCategory);     //Get children.

            for (int i = 0; i < rootCategory.ChildCategories.Count; i++)
            {

                GetAllCategories(rootCategory.ChildCategories[i]);
            }
        }

        /// <summary>
        /// Sets selected objects for given category.
        /// </summary>
        /// <param name="cat"></param>
        /// <param name="objColl"></param>
        /// <param name="isChecked"></param>
        public static void SetCategories(CasCategory cat, CasObjectCollection objColl, bool isChecked)
        {
            SetCategories(cat, objColl, isChecked, false);
        }
        /// <summary>
        /// When loadCategoriesOfObject is true, each object's assignments are reloaded before the
        /// change. Every object then gets an Edit action logged under the current user.
        /// </summary>
        public static void SetCategories(CasCategory cat, CasObjectCollection objColl, bool isChecked, bool loadCategoriesOfObject)
        {
            CasObjectCategory objCategory = null;
            int catID = cat.ID;
            foreach (CasObject obj in objColl)
            {
                if (loadCategoriesOfObject)
                {
                    obj.LoadObjectCategories();
                }
                if (obj.Categories == null)
                    obj.Categories = new ArrayList();
                if (isChecked)
                {

                    objCategory = obj.ContainsCategory(catID);
                    if (objCategory == null)
                    {
                        // The second argument passes whether the category was picked directly. The
                        // entry is then marked selected whether it is new or already there.
                        objCategory = new CasObjectCategory(catID, true);
                        obj.Categories.Add(objCategory);
                    }

                    objCategory.IsSelected = true;

                }
                else
                {

                    objCategory = obj.ContainsCategory(catID);
                    if (objCategory == null)
                    {
                        objCategory = new CasObjectCategory(catID, false);
                        obj.Categories.Add(objCategory);
                    }
                    objCategory.IsSelected = false;

                }

                // Runs after the object's own entry is set, so ancestors are added, or removed
                // unless a descendant is still selected.
                setCategoryParents(cat, obj, isChecked);
                MLProject project = obj.OwnerProject;
                project.Database.AddAction(0, obj.ObjectName, Enums.CasActionType.Edit, CasLang.GetStatement("CasProject", "LogObjCatEdit"), obj.ObjectID, project.CurrentUser.UserID);

            }
        }

        /// <summary>
        /// Climbs the chain of parents and stops below the root category. Ancestors are added
        /// unselected, so they are present only to keep the path.
        /// </summary>
        private static void setCategoryParents(CasCategory cat, CasObject obj, bool isChecked)
        {
            CasObjectCategory objCat = obj.ContainsCategory(cat.ID);
            if (isChecked)
            {
               
                if (objCat == null)
                {
                    objCat = new CasObjectCategory(cat.ID, false);
                    obj.Categories.Add(objCat);
                }
            }
            else
            {
                //First check if any of subcategory selected
                if (!isChildrenChecked(cat, obj))
                    obj.RemoveCategory(cat.ID);

            }

            if (cat.ParentCategory == null) return;

            if (cat.ParentCategory.ID == CasStatics.ROOT_CAT_ID) return;

            setCategoryParents(cat.ParentCategory, obj, isChecked);
        }

        /// <summary>
        /// If any of children for given category exists for object catIDs return true. 
        /// </summary>
        /// <param name="cat"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        private static bool isChildrenChecked(CasCategory cat, CasObject obj)
        {
            CasObjectCategory objCat = obj.ContainsCategory(cat.ID);

            if (objCat == null)
                return false;

            if (objCat.IsSelected)
                return true;

            if (cat.ChildCategories == null) return false;

            foreach (CasCategory ct in cat.ChildCategories)
            {
                if (isChildrenChecked(ct, obj))
                    return true;
            }

            return false;

        }

        /// <summary>
        /// Project objects are skipped, and every other object saves its own assignments.
        /// </summary>
        public static void SaveAssignedCategories(CasObjectCollection selectedObjects)
        {
            foreach (CasObject mo in selectedObjects)
            {
                if (mo.ObjectType != Enums.CasObjectType.Project)
                    mo.SaveAssignedCategories();
            }
        }

        /// <summary>
        /// Searches given category with given name recursively and returns the Category
        /// if exists, else returns null.
        /// </summary>
        /// <param name="_catName">Category Name to search for</param>
        /// <param name="_rootCategory">Root Category to search in</param>
        /// <returns>Category or null</returns>
        public static CasCategory FindCategoryWithName(string _catName, CasCategory _rootCategory)
        {
            if (_rootCategory == null) return null;

            CasCategory foundCategory = null, rootCategory = _rootCategory;

            // Check if root category is the one we are looking for
            if (rootCategory.Name == _catName) return rootCategory;

            // Check if root category has any children categories.
            if (rootCategory.ChildCategories == null || rootCategory.ChildCategories.Count == 0)
                return null;

            // Loop through the child categories to look for the category.
            foreach (CasCategory category in rootCategory.ChildCategories)
            {
                //Check if the category is the one we are looking for
                if (category.Name == _catName) return category;

                // Search for the name in this category
                foundCategory = FindCategoryWithName(_catName, category);

                // Check if we have found the category 
                if (foundCategory != null) return foundCategory;

                // We did not find the category, check the next child.
            }

            // We did not find the category at any level, so we have to return null.
            return foundCategory;
        }

        /// <summary>
        /// Searches given category with given GUID recursively and returns true
        /// if it exists, else returns false.
        /// </summary>
        /// <param name="GUID">Category GUID to search for</param>
        /// <param name="_rootCategory">Root Category to search in</param>
        /// <returns>true if found</returns>
        public static bool IsCategoryExists(string GUID, CasCategory _rootCategory)
        {
            bool isFound = false;
            if (_rootCategory == null) return isFound;

            // Check if root category is the one we are looking for
            if (_rootCategory.GUID == GUID)
                return true;

            // Check if root category has any children categories.
            if (_rootCategory.ChildCategories == null || _rootCategory.ChildCategories.Count == 0)
                return false;

            // Loop through the child categories to look for the category.
            foreach (CasCategory cat in _rootCategory.ChildCategories)
            {
                //Check if the category is the one we are looking for
                if (cat.GUID == GUID)
                    return true;

                // Search for the GUID in this category
                isFound = IsCategoryExists(GUID, cat);

                // Check if we have found the category 
                if (isFound)
                    return true;

                // We did not find the category, check the next child.
            }

            // We did not find the category at any level, so we have to return false.
            return isFound;
        }

    }
}
