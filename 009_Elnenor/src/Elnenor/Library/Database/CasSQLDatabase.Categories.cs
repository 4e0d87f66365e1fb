/*
 * Reads and writes categories and the categories assigned to objects, as part of CasSQLDatabase,
 * mostly through stored procedures and a few text commands. Each method builds a command with
 * SetCommand, fills its parameters and runs it, either through the shared execute helpers or in
 * its own try/finally that reports an SqlException to the IApplicationInformer and disposes with
 * disposeDataItems. A category is written in two steps: first its row (CategoryAdd,
 * CategoryAddWithID, CategoryUpdate), then its per-language names through categoryLangSet, which
 * needs the category's ID. Tree work is recursive: CategoriesGetAll loads one level per call
 * through CategoriesGetChild, CategoryDelete removes children before their parent, and
 * CategoryAddMap adds a parent before its children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Elnenor.Library.Enums;
using Elnenor.Library.Tasks;
using Elnenor.MAM.Services;
using static Elnenor.Library.CasLang;
using Elnenor.StorageManagement;

namespace Elnenor.Library.Database
{
    /// <summary>
    /// Categories and the categories assigned to objects.
    /// </summary>
    public sealed partial class CasSQLDatabase
    {
        private bool categoryLangSet(CasCategory category)
        {
            SqlCommand m_Command = SetCommand("CategoryLangSet");
            m_Command.Parameters.Add(new SqlParameter("@pCategoryID", SqlDbType.Int) { Value = category.ID });
            m_Command.Parameters.Add(new SqlParameter("@pname_0", SqlDbType.NVarChar) { Value = DBNull.Value });
            m_Command.Parameters.Add(new SqlParameter("@pname_1", SqlDbType.NVarChar) { Value = DBNull.Value });
            m_Command.Parameters.Add(new SqlParameter("@pname_2", SqlDbType.NVarChar) { Value = DBNull.Value });
            m_Command.Parameters.Add(new SqlParameter("@pname_3", SqlDbType.NVarChar) { Value = DBNull.Value });
            m_Command.Parameters.Add(new SqlParameter("@pname_4", SqlDbType.NVarChar) { Value = DBNull.Value });
            m_Command.Parameters.Add(new SqlParameter("@pname_5", SqlDbType.NVarChar) { Value = DBNull.Value });

            m_Command.Parameters.Add(new SqlParameter("@pdescription_0", SqlDbType.NVarChar) { Value = DBNull.Value });
            m_Command.Parameters.Add(new SqlParameter("@pdescription_1", SqlDbType.NVarChar) { Value = DBNull.Value });
            m_Command.Parameters.Add(new SqlParameter("@pdescription_2", SqlDbType.NVarChar) { Value = DBNull.Value });
            m_Command.Parameters.Add(new SqlParameter("@pdescription_3", SqlDbType.NVarChar) { Value = DBNull.Value });
            m_Command.Parameters.Add(new SqlParameter("@pdescription_4", SqlDbType.NVarChar) { Value = DBNull.Value });
            m_Command.Parameters.Add(new SqlParameter("@pdescription_5", SqlDbType.NVarChar) { Value = DBNull.Value });

            foreach (KeyValuePair<int, string> item in category.Names)
            {
                if (!string.IsNullOrEmpty(item.Value))
                    m_Command.Parameters["@pname_" + item.Key.ToString()].Value = item.Value;
            }

            foreach (KeyValuePair<int, string> item in category.Descriptions)
            {
                if (!string.IsNullOrEmpty(item.Value))
                    m_Command.Parameters["@pdescription_" + item.Key.ToString()].Value = item.Value;
            }

            return commandExecuteNonQuery(m_Command);
        }

        /// <summary>
        /// Deletes a single category by ID and IsImported flag. Its children are handled by
        /// CategoryDelete, which calls this only after they are gone.
        /// </summary>
        private bool deleteCategory(CasCategory category)
        {
            SqlCommand m_Command = SetCommand("CategoriesDelete");
            m_Command.Parameters.Add(new SqlParameter("@pID", SqlDbType.Int) { Value = category.ID });
            m_Command.Parameters.Add(new SqlParameter("@pIsImported", SqlDbType.Bit) { Value = category.IsImported });
            return commandExecuteNonQuery(m_Command);
        }

        /// <summary>
        /// Adds a category and then, depth first, every descendant, each through CategoryAdd. Each
        /// category therefore gets its new ID and language rows before its own children are added.
        /// </summary>
        public bool CategoryAddMap(CasCategory rootCategory)
        {
            bool result = CategoryAdd(rootCategory);

            if (rootCategory.ChildCategories == null)
                return result;

            foreach (CasCategory childCategory in rootCategory.ChildCategories)
            {
                result = CategoryAddMap(childCategory);
            }

            return result;
        }

        private void setCategoryCmdParam(SqlCommand m_Command, bool addIDField, bool addTag)
        {
            if (addIDField)
                m_Command.Parameters.Add("@pID", SqlDbType.Int);

            m_Command.Parameters.Add("@pGUID", SqlDbType.VarChar, 40);
            m_Command.Parameters.Add("@pParentID", SqlDbType.Int);
            m_Command.Parameters.Add("@pIsImported", SqlDbType.Bit);
            m_Command.Parameters.Add("@pColor", SqlDbType.Int);
            m_Command.Parameters.Add("@pVisible", SqlDbType.Bit);

            if (addTag)
                m_Command.Parameters.Add("@pTag", SqlDbType.NVarChar, 4000);
        }

        private void setCategoryCmdParamValues(SqlCommand m_Command, CasCategory newCategory, bool addIDField, bool addTag)
        {
            if (addIDField)
                m_Command.Parameters["@pID"].Value = newCategory.ID;

            // Gives a category a GUID before it is stored. The category object itself is changed,
            // so the caller sees the GUID that was written.
            if (newCategory.GUID == null)
                newCategory.GUID = Guid.NewGuid().ToString();

            m_Command.Parameters["@pGUID"].Value = newCategory.GUID;
            // ParentCategory must not be null, since its ID is read here.
            m_Command.Parameters["@pParentID"].Value = newCategory.ParentCategory.ID;
            m_Command.Parameters["@pIsImported"].Value = newCategory.IsImported;
            // The color is stored as its 32-bit ARGB integer.
            m_Command.Parameters["@pColor"].Value = newCategory.Color.ToArgb();
            m_Command.Parameters["@pVisible"].Value = newCategory.Visible;

            // Tag is written as text, so it must hold a string or null; any other type fails the
            // cast below.
            if (addTag)
            {
                if (newCategory.Tag == null)
                    m_Command.Parameters["@pTag"].Value = DBNull.Value;
                else
                    m_Command.Parameters["@pTag"].Value = (string)newCategory.Tag;
            }
        }

        /// <summary>
        /// Inserts a category and lets the database choose its ID, which is written back into
        /// category.ID. -1 is taken as failure. The language rows are written only on success,
        /// because categoryLangSet needs the new ID. The returned bool reflects the category row
        /// alone.
        /// </summary>
        public bool CategoryAdd(CasCategory category)
        {
            SqlCommand m_Command = SetCommand("CategoriesAdd");

            setCategoryCmdParam(m_Command, false, true);
            setCategoryCmdParamValues(m_Command, category, false, true);

            category.ID = commandExecuteIntScalar(m_Command);

            if (category.ID != -1)
            {
                categoryLangSet(category);
            }

            return !(category.ID == -1);
        }

        /// <summary>
        /// Inserts a category under the ID it already has, unlike CategoryAdd. The language rows
        /// follow only when the insert succeeds.
        /// </summary>
        public bool CategoryAddWithID(CasCategory category)
        {
            SqlCommand m_Command = SetCommand("CategoriesAddWithID");
            setCategoryCmdParam(m_Command, true, true);
            setCategoryCmdParamValues(m_Command, category, true, true);

            bool results = commandExecuteNonQuery(m_Command);
            if (results)
            {
                categoryLangSet(category);
            }

            return results;
        }

        /// <summary>
        /// Deletes a category and its whole subtree, children before parents. The first child that
        /// fails stops the walk and returns false, leaving the category itself and any siblings not
        /// yet visited in place. Each deleted category logs its own Delete action, with the current
        /// user's ID, or null when no user is set.
        /// </summary>
        public bool CategoryDelete(CasCategory category)
        {
            if (category.ChildCategories != null)
            {
                foreach (CasCategory child in category.ChildCategories)
                {
                    bool childResult = CategoryDelete(child);
                    if (!childResult) return false;
                }
            }

            bool Result = deleteCategory(category);
            // OwnerProject is read here, so it must be set whenever a delete succeeds.
            if (Result)
                AddAction(CasActionGroup.Categories, category.Name, CasActionType.Delete, CasLang.GetStatement("AddAction", "CatDeleted"), category.ID, OwnerProject.CurrentUser == null ? null : OwnerProject.CurrentUser.UserID);

            return Result;
        }

        public bool CategoriesDeleteAll()
        {
            SqlCommand m_Command = SetCommand("CategoriesDeleteAll");
            return commandExecuteNonQuery(m_Command);
        }

        /// <summary>
        /// Empties both tables except IDs 1 to 3, which are the root category IDs in CasStatics
        /// (ROOT_CAT_ID, ROOT_PRJCAT_ID, ROOT_IMPCAT_ID). This uses a text command rather than a
        /// procedure. An SqlException is reported when an informer is registered, and the method
        /// returns false.
        /// </summary>
        public bool CategoriesDeleteAllButSystem()
        {
            SqlCommand m_Command = SetCommand("DELETE FROM [CATEGORIES] WHERE [ID] > 3;\r\nDELETE FROM [CATEGORY_LANG] WHERE [CategoryID] > 3");
            m_Command.CommandType = System.Data.CommandType.Text;
            try
            {
                m_Command.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("GetCategory: ", ex));
                }
                return false;
            }
            finally
            {
                disposeDataItems(m_Command, null, null, null);
            }
            return true;
        }

        public bool CategoryUpdate(CasCategory category)
        {
            SqlCommand m_Command = SetCommand("CategoriesUpdate");
            setCategoryCmdParam(m_Command, true, false);
            setCategoryCmdParamValues(m_Command, category, true, false);

            bool results = commandExecuteNonQuery(m_Command);
            if (results)
            {
                categoryLangSet(category);
            }

            return results;
        }

        /// <summary>
        /// Reads one category by GUID. It returns null when no row matches, or when the query
        /// throws an SqlException, which is reported first. The early return still runs the finally
        /// block, so the reader and command are disposed on every path.
        /// </summary>
        public CasCategory CategoryGet(string strGUID)
        {
            CasCategory tempReturn = null;
            SqlCommand m_Command = SetCommand("CategoriesGetWithGUID");
            m_Command.Parameters.Add(new SqlParameter("@pGUID", SqlDbType.VarChar, 40) { Value = strGUID });
            DbDataReader reader = null;
            try
            {
                reader = m_Command.ExecuteReader(CommandBehavior.SingleRow);
                if (!reader.HasRows)
                    return null;

                //Get row
                reader.Read();

                //Initialize Information
                tempReturn = new CasCategory(reader);
            }
            catch (SqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("GetCategory: ", ex));
                }
            }
            finally
            {
                disposeDataItems(m_Command, null, null, reader);
            }

            return tempReturn;
        }

        /// <summary>
        /// Returns custom category
        /// </summary>
        public CasCategory CategoryGet(int categoryID)
        {
            // Unlike the overload below, no IsImported flag is sent, so the ID alone selects the
            // row.
            CasCategory tempReturn = null;
            SqlCommand m_Command = SetCommand("CategoriesGetAny");
            m_Command.Parameters.Add(new SqlParameter("@pID", SqlDbType.Int) { Value = categoryID });
            DbDataReader reader = null;
            try
            {
                reader = m_Command.ExecuteReader(CommandBehavior.SingleRow);
                if (!reader.HasRows)
                    return null;

                //Get row
                reader.Read();

                //Initialize Information
                tempReturn = new CasCategory(reader);
            }
            catch (SqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("TsCategoryGet: ", ex));
                }
            }
            finally
            {
                disposeDataItems(m_Command, null, null, reader);
            }

            return tempReturn;
        }

        /// <summary>
        /// Reads one category by ID and IsImported flag, with the same null results as the GUID
        /// overload.
        /// </summary>
        public CasCategory CategoryGet(int categoryID, bool isImported)
        {
            CasCategory tempReturn = null;
            SqlCommand m_Command = SetCommand("CategoriesGet");
            m_Command.Parameters.Add(new SqlParameter("@pID", SqlDbType.Int) { Value = categoryID });
            m_Command.Parameters.Add(new SqlParameter("@pIsImported", SqlDbType.Bit) { Value = isImported });
            DbDataReader reader = null;
            try
            {
                reader = m_Command.ExecuteReader(CommandBehavior.SingleRow);
                if (!reader.HasRows)
                    return null;

                //Get row
                reader.Read();

                //Initialize Information
                tempReturn = new CasCategory(reader);
            }
            catch (SqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("CategoryGet: ", ex));
                }
            }
            finally
            {
                disposeDataItems(m_Command, null, null, reader);
            }

            return tempReturn;
        }

        /// <summary>
        /// Loads the direct children of a category and replaces any list already there. The list is
        /// cleared, or created, so the caller always ends with a non-null ChildCategories. If the
        /// read fails midway, that list may be only partly filled.
        /// </summary>
        public void CategoriesGetChild(CasCategory category)
        {
            if (category == null)
                return;

            SqlCommand m_Command = SetCommand("CategoriesGetChilds");
            m_Command.Parameters.Add(new SqlParameter("@pID", SqlDbType.Int) { Value = category.ID });
            m_Command.Parameters.Add(new SqlParameter("@pIsImported", SqlDbType.Bit) { Value = category.IsImported });

            if (category.ChildCategories != null)
                category.ChildCategories.Clear();
            else
                category.ChildCategories = new CasCategoryCollection();

            DbDataReader reader = null;
            try
            {
                reader = m_Command.ExecuteReader(CommandBehavior.Default);
                if (reader.HasRows == true)
                {
                    while (reader.Read())
                    {
                        CasCategory cat = new CasCategory(reader);
                        cat.ParentCategory = category;
                        category.ChildCategories.Add(cat);
                        // Cleared last, once the child is linked to its parent and added, so a
                        // freshly loaded child starts unmodified.
                        cat.IsDirty = false;
                    }
                }
            }
            catch (SqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("TsCategoriesGetChild: ", ex));
                }
            }

            // This disposal is not inside a finally block. Any exception other than an
            // SqlException skips it.
            disposeDataItems(m_Command, null, null, reader);
        }

        /// <summary>
        /// Loads the whole tree under rootCategory top down, one query per category.
        /// CategoriesGetChild always leaves ChildCategories non-null, so the loop needs no null
        /// check. The recursion is as deep as the tree.
        /// </summary>
        public void CategoriesGetAll(CasCategory rootCategory)
        {
            if (rootCategory == null)
                return;

            //Get the direct children of the root first
            CategoriesGetChild(rootCategory);

            // then go recursive
            foreach (CasCategory cat in rootCategory.ChildCategories)
            {
                CategoriesGetAll((CasCategory)cat);
            }
        }

        /// <summary>
        /// Re-parents a category through a procedure, passing its IsImported flag with its ID.
        /// CategoryMoveToProject below does the same for imported categories and also clears their
        /// flag.
        /// </summary>
        public bool CategoryMove(CasCategory childCategory, CasCategory parentCategory)
        {
            SqlCommand m_Command = SetCommand("CategoriesMove");
            m_Command.Parameters.Add(new SqlParameter("@pID", SqlDbType.Int) { Value = childCategory.ID });
            m_Command.Parameters.Add(new SqlParameter("@pIsImported", SqlDbType.Bit) { Value = childCategory.IsImported });
            m_Command.Parameters.Add(new SqlParameter("@pParentID", SqlDbType.Int) { Value = parentCategory.ID });
            return commandExecuteNonQuery(m_Command);
        }

        public bool CategoryMoveToProject(CasCategory childCategory, CasCategory parentCategory)
        {
            // Only categories that are still imported are moved and have IsImported cleared, so
            // anything else affects 0 rows and returns false.
            SqlCommand m_Command = SetCommand("UPDATE [CATEGORIES] SET [ParentID] = @pParentID, [IsImported] = 0 WHERE [ID] = @pID AND [IsImported] = 1");
            m_Command.CommandType = CommandType.Text;
            m_Command.Parameters.Add(new SqlParameter("@pParentID", SqlDbType.Int) { Value = parentCategory.ID });
            m_Command.Parameters.Add(new SqlParameter("@pID", SqlDbType.Int) { Value = childCategory.ID });
            try
            {
                return m_Command.ExecuteNonQuery() > 0;
            }
            catch (SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("ExecuteNonQuery:\r" + ex);
                return false;
            }
            finally
            {
                disposeDataItems(m_Command);
            }
        }

        /// <summary>
        /// The procedure's scalar is cast straight to int, and a value above 0 means the category
        /// is in use. Example: 3 gives true, 0 gives false.
        /// </summary>
        public bool CategoriesIsUsed(int _categoryID)
        {
            SqlCommand m_Command = SetCommand("CategoriesIsUsed");
            m_Command.Parameters.Add(new SqlParameter("@pID", SqlDbType.Int) { Value = _categoryID });
            Object result = null;
            try
            {
                // Any error is passed on to the caller rather than read as "not used".
                result = m_Command.ExecuteScalar();
            }
            catch
            {
                throw;
            }
            finally
            {
                disposeDataItems(m_Command, null, null);
            }

            if ((int)result <= 0)
                return false;

            return true;
        }

        /// <summary>
        /// Builds one field for each row the procedure returns. The result is an empty collection
        /// when there are no rows, and null when the query throws an SqlException.
        /// </summary>
        public CasFieldCollection FieldGetBoundFields()
        {
            SqlCommand m_Command = SetCommand("FieldGetBoundFields");

            SqlDataAdapter sqlDa = new SqlDataAdapter(m_Command);
            DataTable dt = new DataTable();
            CasFieldCollection tempReturn = null;
            try
            {
                sqlDa.Fill(dt);

                tempReturn = new CasFieldCollection();
                foreach (DataRow dr in dt.Rows)
                {
                    CasField temp = new CasField(dr);
                    tempReturn.Add(temp);
                }
            }
            catch (SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(ex));
            }
            finally
            {
                disposeDataItems(m_Command, dt, sqlDa);
            }

            return tempReturn;
        }

        /// <summary>
        /// gets the list of categories for a cas object
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="allCats"></param>
        public void CategoriedObjectsGetCategories(CasObject obj, bool allCats)
        {
            // Replaces obj.Categories with the object's category assignments; allCats is passed as
            // @pAll. If Fill throws an SqlException, the list is left as it was, because it is
            // only touched after the rows arrive.
            SqlCommand cmd = SetCommand("CategoriedObjectsGetCategories");
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            cmd.Parameters.Add("@pObjectID", SqlDbType.Int);
            cmd.Parameters.Add("@pAll", SqlDbType.Bit);
            cmd.Parameters["@pObjectID"].Value = obj.ObjectID;
            cmd.Parameters["@pAll"].Value = allCats;
            System.Data.DataTable dt = new System.Data.DataTable();
            try
            {
                da.Fill(dt);
                disposeDataItems(cmd, null, da);
                // An existing list is cleared and reused; otherwise a new one is created with room
                // for every row.
                if (obj.Categories == null)
                    obj.Categories = new System.Collections.ArrayList(dt.Rows.Count);
                else
                    obj.Categories.Clear();
                foreach (DataRow row in dt.Rows)
                {
                    // Each row gives a category ID and whether that category is selected for the
                    // object.
                    CasObjectCategory ci = new CasObjectCategory(Convert.ToInt32(row["CategoryID"]), Convert.ToBoolean(row["Selected"]));
                    obj.Categories.Add(ci);
                }
                dt.Dispose();
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>()!=null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("CategoriedObjectsGetCategories: ", e));
            }
            finally
            {
                disposeDataItems(cmd, dt, da);
            }
        }

        /// <summary>
        /// Adds one object-category assignment with its selected flag.
        /// </summary>
        public void CategoriedObjectsAdd(int objectID, int categoryID, bool selected) {
            var m_Command = SetCommand("CategoriedObjectsAdd");


            m_Command.Parameters.Add("@pObjectID", SqlDbType.Int);
            m_Command.Parameters.Add("@pCategoryID", SqlDbType.Int);
            m_Command.Parameters.Add("@pSelected", SqlDbType.Bit, 1);

            m_Command.Parameters["@pObjectID"].Value = objectID;
            m_Command.Parameters["@pCategoryID"].Value = categoryID;
            m_Command.Parameters["@pSelected"].Value = selected;

            commandExecuteNonQuery(m_Command);
        }

        /// <summary>
        /// Stores obj.Categories as the object's full set of assignments. All existing assignments
        /// are deleted first, so a null or empty list leaves the object with none. One command is
        /// reused: its category and selected values are overwritten and it runs once per entry.
        /// Every entry must be a CasObjectCategory.
        /// </summary>
        public void CategoriedObjectsAddCategories(CasObject obj) {
            CategoriedObjectDeleteCategories(obj);

            if (obj.Categories == null) return;
            if (obj.Categories.Count == 0) return;

            var m_Command = SetCommand("CategoriedObjectsAdd");


            m_Command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pCategoryID", SqlDbType.Int);
            m_Command.Parameters.Add("@pSelected", SqlDbType.Bit, 1);

            m_Command.Parameters["@pObjectID"].Value = obj.ObjectID;

            foreach (CasObjectCategory category in obj.Categories) {
                m_Command.Parameters["@pCategoryID"].Value = category.ID;
                m_Command.Parameters["@pSelected"].Value = category.IsSelected;
                m_Command.ExecuteNonQuery();
            }

            disposeDataItems(m_Command, null, null);
        }

        /// <summary>
        /// Removes one assignment, identified by the pair of object and category.
        /// </summary>
        public void CategoriedObjectsDelete(int objectID, int categoryID) {
            var m_Command = SetCommand("CategoriedObjectsDelete");


            m_Command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pCategoryID", SqlDbType.Int);

            m_Command.Parameters["@pObjectID"].Value = objectID;
            m_Command.Parameters["@pCategoryID"].Value = categoryID;


            commandExecuteNonQuery(m_Command);
        }

        /// <summary>
        /// Removes every category assignment of the object. CategoriedObjectsAddCategories calls
        /// this before it writes the new set.
        /// </summary>
        public void CategoriedObjectDeleteCategories(CasObject obj) {
            var m_Command = SetCommand("CategoriedObjectDeleteCategories");



            m_Command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);

            m_Command.Parameters["@pObjectID"].Value = obj.ObjectID;
            commandExecuteNonQuery(m_Command);
        }

    }
}
