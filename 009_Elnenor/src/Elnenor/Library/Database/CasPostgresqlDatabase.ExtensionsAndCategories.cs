/*
 * Reads and writes a PostgreSQL project database for users, supported file extensions, the
 * category tree and bound fields. Nearly every method gets a command for a database function from
 * SetCommand, adds typed Npgsql parameters, runs it, and turns the rows or scalar into Cas
 * objects. Most write methods report success when the integer scalar is above zero. Category trees
 * are walked recursively through ParentCategory and ChildCategories, and each category row is
 * written before its per-language texts. The category getters report an NpgsqlException to the
 * IApplicationInformer service, when one is registered, and then return null or an empty list
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using Elnenor.Library.Enums;
using System.Data;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using System.Data.Common;
using Npgsql;
using NpgsqlTypes;
using Elnenor.MAM.Services;
using System.ComponentModel;

namespace Elnenor.Library.Database
{
    public sealed partial class CasPostgresqlDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable
    {
        #region User Methods
        /// <summary>
        /// Fills allUsers with one page of users of groupID, sorted by sortExpression, from the
        /// usergetallbyparameters function. It returns the total before paging, not the page size.
        /// allUsers is cleared before the rows are added, so an empty page leaves it empty and
        /// returns 0. Each CasUser is filled from its row by UserSetMembers.
        /// </summary>
        public int UsersGetAll(CasUserCollection allUsers, string groupID, int pageSize, int pageNo, string sortExpression)
        {
            NpgsqlCommand m_Command = SetCommand("usergetallbyparameters");
            m_Command.Parameters.Add("p_pgroupid", NpgsqlDbType.Varchar, 40);
            m_Command.Parameters["p_pgroupid"].Value = groupID;
            m_Command.Parameters.Add("p_ppagesize", NpgsqlDbType.Integer, 4);
            m_Command.Parameters["p_ppagesize"].Value = pageSize;
            m_Command.Parameters.Add("p_ppageno", NpgsqlDbType.Integer, 4);
            m_Command.Parameters["p_ppageno"].Value = pageNo;
            m_Command.Parameters.Add("p_psortexpression", NpgsqlDbType.Varchar, 40);
            m_Command.Parameters["p_psortexpression"].Value = sortExpression;

            NpgsqlDataAdapter pgSqlDa = new NpgsqlDataAdapter(m_Command);
            DataSet ds = new DataSet();
            nullsToDBNull(m_Command);
            pgSqlDa.Fill(ds);

            allUsers.Clear();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                CasUser newUser = new CasUser();
                UserSetMembers(newUser, dr, true);
                allUsers.Add(newUser);
                // Cleared after Add, so each loaded user ends with IsAdded false, whatever Add
                // does with the flag.
                newUser.IsAdded = false;
            }

            // The function returns the page of users; each row carries the total count of users
            // before paging in TotalCount, which is returned to the caller (0 for an empty page).
            int results = ds.Tables[0].Rows.Count > 0 ? Convert.ToInt32(ds.Tables[0].Rows[0]["TotalCount"]) : 0;
            // The middle slot is null because no DataTable was used here; the DataSet is disposed
            // separately on the next line.
            disposeDataItems(m_Command, null, pgSqlDa);
            ds.Dispose();

            return results;
        }

        /// <summary>
        /// Same paging, clearing and TotalCount rules as the overload above. It also sends
        /// searchExpression and three flags that choose which of user name, full name and email it
        /// is matched against. The function decides how the flags combine.
        /// </summary>
        public int UsersGetAll(CasUserCollection allUsers, string groupID, int pageSize, int pageNo, string sortExpression, string searchExpression, bool blnUserName, bool blnFullName, bool blnEmail)
        {
            NpgsqlCommand m_Command = SetCommand("usergetallbysearchparameters");
            m_Command.Parameters.Add("p_pgroupid", NpgsqlDbType.Varchar, 40);
            m_Command.Parameters["p_pgroupid"].Value = groupID;
            m_Command.Parameters.Add("p_ppagesize", NpgsqlDbType.Integer, 4);
            m_Command.Parameters["p_ppagesize"].Value = pageSize;
            m_Command.Parameters.Add("p_ppageno", NpgsqlDbType.Integer, 4);
            m_Command.Parameters["p_ppageno"].Value = pageNo;
            m_Command.Parameters.Add("p_psortexpression", NpgsqlDbType.Varchar, 40);
            m_Command.Parameters["p_psortexpression"].Value = sortExpression;

            // The search text is declared with a size of 40, the same as the sort expression.
            m_Command.Parameters.Add("p_psearchexpression", NpgsqlDbType.Varchar, 40);
            m_Command.Parameters["p_psearchexpression"].Value = searchExpression;
            m_Command.Parameters.Add("p_pusername", NpgsqlDbType.Boolean, 1);
            m_Command.Parameters["p_pusername"].Value = blnUserName;
            m_Command.Parameters.Add("p_pfullname", NpgsqlDbType.Boolean, 1);
            m_Command.Parameters["p_pfullname"].Value = blnFullName;
            m_Command.Parameters.Add("p_pemail", NpgsqlDbType.Boolean, 1);
            m_Command.Parameters["p_pemail"].Value = blnEmail;

            NpgsqlDataAdapter pgSqlDa = new NpgsqlDataAdapter(m_Command);
            DataSet ds = new DataSet();
            nullsToDBNull(m_Command);
            pgSqlDa.Fill(ds);

            allUsers.Clear();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                CasUser newUser = new CasUser();
                UserSetMembers(newUser, dr, true);
                allUsers.Add(newUser);
                newUser.IsAdded = false;
            }

            // As in the unfiltered overload, TotalCount of the rows is the count returned.
            int results = ds.Tables[0].Rows.Count > 0 ? Convert.ToInt32(ds.Tables[0].Rows[0]["TotalCount"]) : 0;
            disposeDataItems(m_Command, null, pgSqlDa);
            ds.Dispose();

            return results;
        }

        /// <summary>
        /// True when the usercontainsusername function returns a count above zero. The scalar is
        /// unboxed with an (int) cast, so the function must return a 4-byte integer; a null or a
        /// different numeric type throws instead of giving false.
        /// </summary>
        public bool UserIsNameExists(string username)
        {
            NpgsqlCommand m_Command = SetCommand("usercontainsusername");
            m_Command.Parameters.Add(new NpgsqlParameter("p_pusername", NpgsqlDbType.Varchar, 100) { Value = username });

            try
            {
                nullsToDBNull(m_Command);
                int result = (int)m_Command.ExecuteScalar();
                return result > 0;
            }
            finally
            {
                // Disposing in finally releases the command even when ExecuteScalar or the cast
                // throws.
                disposeDataItems(m_Command, null, null);
            }
        }

        /// <summary>
        /// Same rule as UserIsNameExists, keyed on the user's ID through userisidexists: true only
        /// for a count above zero, and the scalar must unbox as int.
        /// </summary>
        public bool UserIsIDExists(string userID)
        {
            NpgsqlCommand m_Command = SetCommand("userisidexists");
            m_Command.Parameters.Add(new NpgsqlParameter("p_pid", NpgsqlDbType.Varchar, 100) { Value = userID });

            try
            {
                nullsToDBNull(m_Command);
                int result = (int)m_Command.ExecuteScalar();
                return result > 0;
            }
            finally
            {
                disposeDataItems(m_Command, null, null);
            }
        }

        /// <summary>
        /// Deletes by user.UserID, so user must not be null; true when the function's integer
        /// result is above zero.
        /// </summary>
        public bool UserDelete(CasUser user)
        {
            NpgsqlCommand m_Command = SetCommand("userdelete");
            m_Command.Parameters.Add(new NpgsqlParameter("p_pid", NpgsqlDbType.Varchar, 40) { Value = user.UserID });
            return commandExecuteIntScalar(m_Command) > 0; ;
        }
        #endregion

        #region CasExtension Methods
        /// <summary>
        /// Inserts one supported file row. Type and Format enums are sent as their integer values.
        /// The parameters size Extension to 10 characters and Description to 255.
        /// </summary>
        public bool AddExtension(CasExtension extension)
        {
            NpgsqlCommand m_Command = SetCommand("supportedfilesadd");
            m_Command.Parameters.Add(new NpgsqlParameter("p_ptype", NpgsqlDbType.Integer) { Value = Convert.ToInt32(extension.Type) });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pformat", NpgsqlDbType.Integer) { Value = Convert.ToInt32(extension.Format) });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pextension", NpgsqlDbType.Varchar, 10) { Value = extension.Extension });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pdescription", NpgsqlDbType.Varchar, 255) { Value = extension.Description });
            m_Command.Parameters.Add(new NpgsqlParameter("p_psystem", NpgsqlDbType.Boolean) { Value = extension.System });
            m_Command.Parameters.Add(new NpgsqlParameter("p_popenwithexternal", NpgsqlDbType.Boolean) { Value = extension.OpenWithExternal });

            return commandExecuteIntScalar(m_Command) > 0;
        }
        /// <summary>
        /// Same insert, with the values taken from the DataRow columns Type, Format, Extension,
        /// Description, System and OpenWithExternal. Extension and Description are passed as the
        /// raw cell values, DBNull included. All six columns must exist in the row, or the indexer
        /// throws.
        /// </summary>
        public bool AddExtension(DataRow dr)
        {
            NpgsqlCommand m_Command = SetCommand("supportedfilesadd");
            m_Command.Parameters.Add(new NpgsqlParameter("p_ptype", NpgsqlDbType.Integer) { Value = Convert.ToInt32(dr["Type"]) });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pformat", NpgsqlDbType.Integer) { Value = Convert.ToInt32(dr["Format"]) });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pextension", NpgsqlDbType.Varchar, 10) { Value = dr["Extension"] });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pdescription", NpgsqlDbType.Varchar, 255) { Value = dr["Description"] });
            m_Command.Parameters.Add(new NpgsqlParameter("p_psystem", NpgsqlDbType.Boolean) { Value = Convert.ToBoolean(dr["System"]) });
            // A null or DBNull OpenWithExternal cell is sent as false. System is converted
            // directly, so a DBNull there makes Convert.ToBoolean throw InvalidCastException.
            m_Command.Parameters.Add(new NpgsqlParameter("p_popenwithexternal", NpgsqlDbType.Boolean)
            {
                Value = (dr["OpenWithExternal"] != null && dr["OpenWithExternal"] != DBNull.Value) ? Convert.ToBoolean(dr["OpenWithExternal"]) : false
            });

            return commandExecuteIntScalar(m_Command) > 0;
        }

        /// <summary>
        /// Inserts the rows one by one in table order through the DataRow overload. It returns true
        /// whatever each insert returned. An exception from one row propagates, and the rows after
        /// it are not attempted.
        /// </summary>
        public bool AddExtension(DataTable dt)
        {
            foreach (DataRow dr in dt.Rows)
            {
                AddExtension(dr);
            }

            return true;
        }
        /// <summary>
        /// The row is identified by the triple of type, format and extension; description and flags
        /// are not sent.
        /// </summary>
        public bool DeleteExtension(CasExtension extension)
        {
            NpgsqlCommand m_Command = SetCommand("supportedfilesdelete");
            m_Command.Parameters.Add(new NpgsqlParameter("p_ptype", NpgsqlDbType.Integer) { Value = (int)extension.Type });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pformat", NpgsqlDbType.Integer) { Value = (int)extension.Format });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pextension", NpgsqlDbType.Varchar, 10) { Value = extension.Extension });

            return commandExecuteIntScalar(m_Command) > 0;
        }

        /// <summary>
        /// The old object's type, format and extension locate the row. Only the new object's
        /// extension, description and OpenWithExternal are sent, so a changed Type, Format or
        /// System on extension has no effect through this call.
        /// </summary>
        public bool UpdateExtension(CasExtension oldExtension, CasExtension extension)
        {
            NpgsqlCommand m_Command = SetCommand("supportedfilesupdate");
            m_Command.Parameters.Add(new NpgsqlParameter("p_poldtype", NpgsqlDbType.Integer) { Value = (int)oldExtension.Type });
            m_Command.Parameters.Add(new NpgsqlParameter("p_poldformat", NpgsqlDbType.Integer) { Value = (int)oldExtension.Format });
            m_Command.Parameters.Add(new NpgsqlParameter("p_poldextension", NpgsqlDbType.Varchar, 10) { Value = oldExtension.Extension });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pnewextension", NpgsqlDbType.Varchar, 10) { Value = extension.Extension });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pnewdescription", NpgsqlDbType.Varchar, 255) { Value = extension.Description });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pnewopenwithexternal", NpgsqlDbType.Boolean) { Value = extension.OpenWithExternal });

            return commandExecuteIntScalar(m_Command) > 0;
        }

        /// <summary>
        /// Takes no parameters; true when the function's integer result is above zero.
        /// </summary>
        public bool SupportedFilesDeleteAll()
        {
            NpgsqlCommand m_Command = SetCommand("supportedfilesdeleteall");
            return commandExecuteIntScalar(m_Command) > 0;
        }

        /// <summary>
        /// Reads every supported file row into a new list; the capacity of 192 only presizes it.
        /// Type and Format are parsed from each cell's text and cast to their enums. A number not
        /// defined in the enum is still accepted by the cast.
        /// </summary>
        public List<CasExtension> GetAllExtensions()
        {
            List<CasExtension> tempReturn = new List<CasExtension>(192);
            NpgsqlCommand m_Command = SetCommand("supportedfilesgetall");
            NpgsqlDataReader reader = null;
            try
            {
                // No nullsToDBNull call is needed because the command has no parameters.
                reader = m_Command.ExecuteReader();
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        CasExtension newCasSupportedFile = new CasExtension();
                        newCasSupportedFile.Extension = reader["Extension"].ToString();
                        newCasSupportedFile.Type = (CasObjectType)int.Parse(reader["Type"].ToString());
                        newCasSupportedFile.Format = (CasFormat)int.Parse(reader["Format"].ToString());
                        newCasSupportedFile.Description = reader["Description"].ToString();
                        // A direct cast, so a DBNull System cell throws InvalidCastException.
                        newCasSupportedFile.System = (bool)reader["System"];

                        // OpenWithExternal is read only when the result has a sixth column. With
                        // five columns it keeps the CasExtension default.
                        if (reader.FieldCount > 5)
                        {
                            newCasSupportedFile.OpenWithExternal = (bool)reader["OpenWithExternal"];
                        }

                        tempReturn.Add(newCasSupportedFile);
                    }
                }
            }
            finally
            {
                // The reader is closed together with the command, even when a read or parse
                // throws.
                disposeDataItems(m_Command, null, null, reader);
            }

            return tempReturn;
        }
        #endregion

        #region Category Methods

        /// <summary>
        /// Writes the per-language names and descriptions for language slots 0 to 5 of category.ID.
        /// All twelve parameters start as DBNull and are then filled from Names and Descriptions by
        /// key. For example, Names {0:"Root", 2:""} sets p_pname_0 to "Root" and leaves p_pname_2
        /// and the rest DBNull. A key outside 0 to 5 has no matching parameter, so the name lookup
        /// throws.
        /// </summary>
        private bool categoryLangSet(CasCategory category)
        {
            NpgsqlCommand m_Command = SetCommand("categorylangset");
            m_Command.Parameters.Add(new NpgsqlParameter("p_pcategoryid", NpgsqlDbType.Integer) { Value = category.ID });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pname_0", NpgsqlDbType.Varchar) { Value = DBNull.Value });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pname_1", NpgsqlDbType.Varchar) { Value = DBNull.Value });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pname_2", NpgsqlDbType.Varchar) { Value = DBNull.Value });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pname_3", NpgsqlDbType.Varchar) { Value = DBNull.Value });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pname_4", NpgsqlDbType.Varchar) { Value = DBNull.Value });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pname_5", NpgsqlDbType.Varchar) { Value = DBNull.Value });

            m_Command.Parameters.Add(new NpgsqlParameter("p_pdescription_0", NpgsqlDbType.Varchar) { Value = DBNull.Value });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pdescription_1", NpgsqlDbType.Varchar) { Value = DBNull.Value });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pdescription_2", NpgsqlDbType.Varchar) { Value = DBNull.Value });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pdescription_3", NpgsqlDbType.Varchar) { Value = DBNull.Value });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pdescription_4", NpgsqlDbType.Varchar) { Value = DBNull.Value });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pdescription_5", NpgsqlDbType.Varchar) { Value = DBNull.Value });

            foreach (KeyValuePair<int, string> item in category.Names)
            {
                if (!string.IsNullOrEmpty(item.Value))
                    m_Command.Parameters["p_pname_" + item.Key.ToString()].Value = item.Value;
            }

            foreach (KeyValuePair<int, string> item in category.Descriptions)
            {
                if (!string.IsNullOrEmpty(item.Value))
                    m_Command.Parameters["p_pdescription_" + item.Key.ToString()].Value = item.Value;
            }

            // The callers in this file ignore this result, so a failed language write does not
            // change what they return.
            return commandExecuteIntScalar(m_Command) > 0;
        }

        /// <summary>
        /// Deletes the single row identified by ID and IsImported. Child categories are not touched
        /// here; CategoryDelete deletes them first.
        /// </summary>
        private bool deleteCategory(CasCategory category)
        {
            NpgsqlCommand m_Command = SetCommand("categoriesdelete");
            m_Command.Parameters.Add(new NpgsqlParameter("p_pid", NpgsqlDbType.Integer) { Value = category.ID });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pisimported", NpgsqlDbType.Boolean) { Value = category.IsImported });
            return commandExecuteIntScalar(m_Command) > 0;
        }

        #region Category Methods

        /// <summary>
        /// Inserts the category and then its descendants, depth first, through CategoryAdd. A
        /// parent is added before its children, so its new ID is set before a child reads
        /// ParentCategory.ID. Each child's ParentCategory must therefore be the same object.
        /// Failures do not stop the walk, and the result is that of the last call. For example,
        /// root ok, first child failed, second child ok gives true.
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

        /// <summary>
        /// Declares the parameters shared by add, add-with-ID and update. It must be called before
        /// setCategoryCmdParamValues with the same flags, because that method looks the parameters
        /// up by name.
        /// </summary>
        private void setCategoryCmdParam(NpgsqlCommand m_Command, bool addIDField, bool addTag)
        {
            if (addIDField)
                m_Command.Parameters.Add("p_pid", NpgsqlDbType.Integer);

            m_Command.Parameters.Add("p_pguid", NpgsqlDbType.Varchar, 40);
            m_Command.Parameters.Add("p_pparentid", NpgsqlDbType.Integer);
            m_Command.Parameters.Add("p_pisimported", NpgsqlDbType.Boolean);
            m_Command.Parameters.Add("p_pcolor", NpgsqlDbType.Integer);
            m_Command.Parameters.Add("p_pvisible", NpgsqlDbType.Boolean);

            if (addTag)
                m_Command.Parameters.Add("p_ptag", NpgsqlDbType.Varchar, 4000);
        }

        /// <summary>
        /// A null GUID is replaced by a new Guid string and written back to the category, so the
        /// object and its row carry the same value. ParentCategory must not be null. Color is
        /// stored as its ARGB integer; for example, opaque red (FF,FF,00,00) becomes -65536.
        /// </summary>
        private void setCategoryCmdParamValues(NpgsqlCommand m_Command, CasCategory newCategory, bool addIDField, bool addTag)
        {
            if (addIDField)
                m_Command.Parameters["p_pid"].Value = newCategory.ID;

            if (newCategory.GUID == null)
                newCategory.GUID = Guid.NewGuid().ToString();

            m_Command.Parameters["p_pguid"].Value = newCategory.GUID;
            m_Command.Parameters["p_pparentid"].Value = newCategory.ParentCategory.ID;
            m_Command.Parameters["p_pisimported"].Value = newCategory.IsImported;
            m_Command.Parameters["p_pcolor"].Value = newCategory.Color.ToArgb();
            m_Command.Parameters["p_pvisible"].Value = newCategory.Visible;

            if (addTag)
            {
                // Tag is cast to string, so a non-null Tag that is not a string throws
                // InvalidCastException.
                if (newCategory.Tag == null)
                    m_Command.Parameters["p_ptag"].Value = DBNull.Value;
                else
                    m_Command.Parameters["p_ptag"].Value = (string)newCategory.Tag;
            }
        }

        /// <summary>
        /// Inserts without an ID and stores the scalar back in category.ID, with -1 meaning
        /// failure. The language texts are written only after the ID is known, because
        /// categoryLangSet keys on category.ID. Any value other than -1 counts as success,
        /// including 0.
        /// </summary>
        public bool CategoryAdd(CasCategory category)
        {
            NpgsqlCommand m_Command = SetCommand("categoriesadd");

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
        /// Keeps the caller's category.ID and sends it along with the other fields. Success, and
        /// the language write, need a result above zero.
        /// </summary>
        public bool CategoryAddWithID(CasCategory category)
        {
            NpgsqlCommand m_Command = SetCommand("categoriesaddwithid");
            setCategoryCmdParam(m_Command, true, true);
            setCategoryCmdParamValues(m_Command, category, true, true);

            bool results = commandExecuteIntScalar(m_Command) > 0;
            if (results)
            {
                categoryLangSet(category);
            }

            return results;
        }

        /// <summary>
        /// Deletes the children depth first, then the category itself. The first child that fails
        /// returns false at once, leaving its parent and the later siblings in place. Each
        /// successful deletion at any level logs its own Delete action, with a null user ID when no
        /// user is signed in.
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
            if (Result)
                AddAction(CasActionGroup.Categories, category.Name, CasActionType.Delete, CasLang.GetStatement("AddAction", "CatDeleted"), category.ID, OwnerProject.CurrentUser == null ? null : OwnerProject.CurrentUser.UserID);

            return Result;
        }

        /// <summary>
        /// Takes no parameters; true when the function's integer result is above zero.
        /// </summary>
        public bool CategoriesDeleteAll()
        {
            NpgsqlCommand m_Command = SetCommand("categoriesdeleteall");
            return commandExecuteIntScalar(m_Command) > 0;
        }

        /// <summary>
        /// Runs literal SQL that removes the categories with ID above 3 and their language rows,
        /// keeping IDs 1 to 3. It returns false after reporting an NpgsqlException; other exception
        /// types propagate.
        /// </summary>
        public bool CategoriesDeleteAllButSystem()
        {
            NpgsqlCommand m_Command = SetCommand("DELETE FROM \"CATEGORIES\" WHERE \"ID\" > 3;\r\nDELETE FROM \"CATEGORY_LANG\" WHERE \"CategoryID\" > 3");
            // Set after SetCommand so the string is sent as SQL statements rather than as a
            // function name.
            m_Command.CommandType = System.Data.CommandType.Text;
            try
            {
                m_Command.ExecuteNonQuery();
            }
            catch (NpgsqlException ex)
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

        /// <summary>
        /// The ID is included but the tag is not, so this call leaves Tag unchanged. On success the
        /// language rows are rewritten from Names and Descriptions.
        /// </summary>
        public bool CategoryUpdate(CasCategory category)
        {
            NpgsqlCommand m_Command = SetCommand("categoriesupdate");
            setCategoryCmdParam(m_Command, true, false);
            setCategoryCmdParamValues(m_Command, category, true, false);

            bool results = commandExecuteIntScalar(m_Command) > 0;
            if (results)
            {
                categoryLangSet(category);
            }

            return results;
        }

        /// <summary>
        /// Looks a category up by GUID. It returns null when no row matches, or after an
        /// NpgsqlException is reported. SingleRow asks for only the first row.
        /// </summary>
        public CasCategory CategoryGet(string strGUID)
        {
            CasCategory tempReturn = null;
            NpgsqlCommand m_Command = SetCommand("categoriesgetwithguid");
            m_Command.Parameters.Add(new NpgsqlParameter("p_pguid", NpgsqlDbType.Varchar, 40) { Value = strGUID });
            DbDataReader reader = null;
            try
            {
                nullsToDBNull(m_Command);
                reader = m_Command.ExecuteReader(CommandBehavior.SingleRow);
                // Returning inside try still runs the finally block, so the reader and command are
                // disposed.
                if (!reader.HasRows)
                    return null;

                //Get row
                reader.Read();

                //Initialize Information
                tempReturn = new CasCategory(reader);
            }
            catch (NpgsqlException ex)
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
            // Looks the ID up through categoriesgetany without an IsImported value, unlike the
            // overload below that takes the pair. Null on no row or after a reported
            // NpgsqlException.
            CasCategory tempReturn = null;
            NpgsqlCommand m_Command = SetCommand("categoriesgetany");
            m_Command.Parameters.Add(new NpgsqlParameter("p_pid", NpgsqlDbType.Integer) { Value = categoryID });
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
            catch (NpgsqlException ex)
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
        /// Finds the row by the pair of ID and isImported; null on no row or after a reported
        /// NpgsqlException.
        /// </summary>
        public CasCategory CategoryGet(int categoryID, bool isImported)
        {
            CasCategory tempReturn = null;
            NpgsqlCommand m_Command = SetCommand("categoriesget");
            m_Command.Parameters.Add(new NpgsqlParameter("p_pid", NpgsqlDbType.Integer) { Value = categoryID });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pisimported", NpgsqlDbType.Boolean) { Value = isImported });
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
            catch (NpgsqlException ex)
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
        /// Reloads category.ChildCategories with its direct children from the database; a null
        /// category is ignored. An existing collection is cleared in place, so references held
        /// elsewhere see the new contents. Each child gets category as ParentCategory, and IsDirty
        /// is cleared after Add.
        /// </summary>
        public void CategoriesGetChild(CasCategory category)
        {
            if (category == null)
                return;

            NpgsqlCommand m_Command = SetCommand("categoriesgetchilds");
            m_Command.Parameters.Add(new NpgsqlParameter("p_pid", NpgsqlDbType.Integer) { Value = category.ID });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pisimported", NpgsqlDbType.Boolean) { Value = category.IsImported });

            // The list is reset before the query runs, so an NpgsqlException leaves an empty,
            // non-null child list.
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
                        cat.IsDirty = false;
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("TsCategoriesGetChild: ", ex));
                }
            }

            disposeDataItems(m_Command, null, null, reader);
        }

        /// <summary>
        /// Loads the whole subtree, depth first: first the root's direct children, then each
        /// child's subtree. It makes one query per category, leaves included. For example, a root
        /// with two children that each have one child takes five queries.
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
        /// Reparents the row found by the child's ID and IsImported. Only the database changes; the
        /// in-memory ParentCategory and ChildCategories links stay as they were.
        /// </summary>
        public bool CategoryMove(CasCategory childCategory, CasCategory parentCategory)
        {
            NpgsqlCommand m_Command = SetCommand("categoriesmove");
            m_Command.Parameters.Add(new NpgsqlParameter("p_pid", NpgsqlDbType.Integer) { Value = childCategory.ID });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pisimported", NpgsqlDbType.Boolean) { Value = childCategory.IsImported });
            m_Command.Parameters.Add(new NpgsqlParameter("p_pparentid", NpgsqlDbType.Integer) { Value = parentCategory.ID });
            return commandExecuteIntScalar(m_Command) > 0;
        }

        /// <summary>
        /// Reparents the child and clears IsImported, but only when the row is currently marked as
        /// imported. A child that is not imported affects no row and gives false. For parent 12 and
        /// child 40 the text is UPDATE "CATEGORIES" SET "ParentID"=12, "IsImported"=false WHERE
        /// "ID"=40 AND "IsImported"=true.
        /// </summary>
        public bool CategoryMoveToProject(CasCategory childCategory, CasCategory parentCategory)
        {
            string sqlIfadesi = "UPDATE \"CATEGORIES\" SET \"ParentID\"=" + parentCategory.ID.ToString();
            sqlIfadesi += ", \"IsImported\"=false WHERE \"ID\"=" + childCategory.ID.ToString() + " AND \"IsImported\"=true";
            return ExecuteNonQuery(sqlIfadesi) > 0;
        }

        /// <summary>
        /// True when the categoriesisused function returns a count above zero; the scalar must
        /// unbox as int.
        /// </summary>
        public bool CategoriesIsUsed(int _categoryID)
        {
            NpgsqlCommand m_Command = SetCommand("categoriesisused");
            m_Command.Parameters.Add(new NpgsqlParameter("p_pid", NpgsqlDbType.Integer) { Value = _categoryID });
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

            // The scalar is kept after the command is disposed. A null result throws here instead
            // of reading as false.
            if ((int)result <= 0)
                return false;

            return true;
        }
        #endregion

        #endregion

        #region Field Methods

        /// <summary>
        /// Builds one CasField per row of the fieldgetboundfields result. An empty result gives an
        /// empty collection. After an NpgsqlException the method returns null, not an empty
        /// collection, so callers must handle null.
        /// </summary>
        public CasFieldCollection FieldGetBoundFields()
        {
            NpgsqlCommand m_Command = SetCommand("fieldgetboundfields");

            NpgsqlDataAdapter pgSqlDa = new NpgsqlDataAdapter(m_Command);
            DataTable dt = new DataTable();
            CasFieldCollection tempReturn = null;
            try
            {
                pgSqlDa.Fill(dt);

                tempReturn = new CasFieldCollection();
                foreach (DataRow dr in dt.Rows)
                {
                    CasField temp = new CasField(dr);
                    tempReturn.Add(temp);
                }
            }
            catch (NpgsqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(ex));
            }
            finally
            {
                disposeDataItems(m_Command, dt, pgSqlDa);
            }

            return tempReturn;
        }
        #endregion
    }
}
