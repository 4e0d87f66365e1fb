/*
 * Keeps a tree of field definitions in a DataSet that is loaded from an XML file with an inline
 * schema, plus a separate history file with the same structure. Each method that edits the main
 * store changes rows in the in-memory table, calls AcceptChanges and then rewrites the whole
 * source file. History methods instead clone the schema, read the history file into a new DataSet,
 * edit it and write it back. Rows point to their parent through ParentID, and GetChildFields and
 * GetAllFields rebuild CasField trees from those links. Adding and deleting also log an action
 * through the owner project's database.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;

using Elnenor.Library.Enums;


namespace Elnenor.Library.Database
{
	public sealed class CasFieldManager : IDisposable
    {
		#region Fields
		
		/// <summary>
		/// Path of the main XML file. Both constructors and ReLoadDataset() read from it, and every
		/// saving method overwrites it.
		/// </summary>
		string m_strSource;
		/// <summary>
		/// Most methods use Tables[0], so the source file must exist at load time; otherwise this
		/// DataSet is empty and has no tables.
		/// </summary>
		public DataSet m_dsFields;
        #endregion Fields

        #region Ctor
        /// <summary>
        /// HistorySource is only stored here; the history methods read that file without checking
        /// that it exists.
        /// </summary>
        public CasFieldManager(MLProject ownerProject, string strFilePath, string strHistoryFilePath)
        {
            OwnerProject = ownerProject;
			m_strSource = strFilePath;
            HistorySource = strHistoryFilePath;
            m_dsFields = new DataSet();

            if(File.Exists(m_strSource)) 
            {
                m_dsFields = new DataSet();
                // ReadSchema uses the inline schema that the WriteSchema calls produce, so the
                // table and its columns are rebuilt with their types.
                m_dsFields.ReadXml(m_strSource, XmlReadMode.ReadSchema);
            }
        }

        /// <summary>
        /// This overload leaves HistorySource null, so the history methods need it set before they
        /// are called.
        /// </summary>
        public CasFieldManager(string _filePath, MLProject _project)
        {
            m_strSource = _filePath;
            OwnerProject = _project;
            m_dsFields = new DataSet();

            if (File.Exists(m_strSource))
            {
                m_dsFields = new DataSet();
                m_dsFields.ReadXml(m_strSource, XmlReadMode.ReadSchema);
            }
        }
        #endregion Ctor

        #region Properties

        public string Source
        {
            get { return m_strSource; }
            set { m_strSource = value; }
        }

        public string HistorySource { get; set; }

        public MLProject OwnerProject { get; set; }

        /// <summary>
        /// Looks the table up by name rather than by index; the indexer returns null when no table
        /// has that name.
        /// </summary>
        public DataTable FieldsTable
		{
			get
			{
				return m_dsFields.Tables[CasStatics.FIELDS_EXPORT_NAME];
			}
		}

		
		#endregion Properties

		#region Modification and Useage

        

        /// <summary>
        /// Only the stored ParentID changes and the file is rewritten at once; the CasField objects
        /// passed in and their ChildFields collections are not updated.
        /// </summary>
        public bool MoveField(CasField field,CasField parentField)
        {
            DataRow[] rows = m_dsFields.Tables[0].Select("ID='" + field.ID.ToString() + "'");
            if (rows.Length == 0) { return false; }
            rows[0]["ParentID"] = parentField.ID;

            m_dsFields.AcceptChanges();
            m_dsFields.WriteXml(m_strSource, XmlWriteMode.WriteSchema);
            return true;
        }

        /// <summary>
        /// Append array list data to string
        /// </summary>
        /// <param name="list">Array list value</param>
        private string AppendString(ArrayList list)
        {
            // Each item is followed by the separator and the last character is cut off, so with
            // separator S the items "a" and "b" give "aSbS", then "aSb". An empty list gives ""
            // and a single empty item gives "S"; both fail the length check and return null.
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
            foreach (object item in list)
                strBuilder.Append(item.ToString() + CasStatics.STRING_SEPERATOR_CHAR);

            string strResult = strBuilder.ToString();
            if (strResult.Length > 1)
                return strResult.Substring(0, strResult.Length - 1);
            return null;
        }
        /// <summary>
        /// Fill array list data
        /// </summary>
        /// <param name="values">Values to fill</param>
        private ArrayList FillArrayList(string values)
        {
            ArrayList arrResult = new ArrayList();
            // Split always returns at least one element, so an empty string, which is also what a
            // DBNull column becomes through ToString, gives a list holding one empty string rather
            // than an empty list.
            string[] arrValues = values.Split(CasStatics.STRING_SEPERATOR_CHAR);
            foreach (string item in arrValues)
                arrResult.Add(item);
            return arrResult;
        }

       

        public void AddFieldToHistory(CasField field)
        {
            // Clone copies the tables and schema without any rows, so the history file is read
            // into the same structure as the main file.
            DataSet dsNew = m_dsFields.Clone();
            dsNew.ReadXml(HistorySource, XmlReadMode.ReadSchema);

            DataRow drNew = dsNew.Tables[0].NewRow();

            drNew["ID"] = field.ID;
            drNew["ParentID"] = field.ParentFieldID;
            drNew["Name"] = field.Name;
            drNew["DisplayName"] = field.DisplayName;
            drNew["Description"] = field.Description;
            drNew["Type"] = (int)field.Type;
            drNew["ControlType"] = (int)field.ControlType;
            drNew["IsDefault"] = field.SystemField;
            drNew["Visible"] = field.Visible;
            drNew["ReadOnly"] = field.ReadOnly;
            // Unlike AddField, this does not write ObjectsApplied.
            drNew["DefaultValues"] = AppendString(field.DefaultValues);

            dsNew.Tables[0].Rows.Add(drNew);

            dsNew.AcceptChanges();
            dsNew.WriteXml(HistorySource, XmlWriteMode.WriteSchema);
            dsNew.Dispose();
        }

        /// <summary>
        /// Returns only some properties. The parent's ParentID value is stored in the ParentField's
        /// GUID, whereas GetField puts it into the ID.
        /// </summary>
        public CasField GetFieldFromHistory(string FieldID)
        {
            DataSet dsNew = m_dsFields.Clone();
            dsNew.ReadXml(HistorySource, XmlReadMode.ReadSchema);

            DataRow[] rows = dsNew.Tables[0].Select("ID='" + FieldID + "'");
            if (rows.Length == 0) { return null; }
            CasField fieldItem = new CasField()
            {
                ID = Convert.ToInt32(rows[0]["ID"]),
                GUID = rows[0]["GUID"].ToString(),
                Name = rows[0]["Name"].ToString(),
                Type = (CasFieldType)(byte)Convert.ToInt32(rows[0]["Type"] == DBNull.Value || rows[0]["Type"].ToString().Equals("") ? 6 : Convert.ToInt32(rows[0]["Type"])),
                Description = rows[0]["Description"].ToString(),
                ParentField = new CasField()
                {
                    GUID = rows[0]["ParentID"].ToString()
                }
            };
            return fieldItem;
        }


		/// <summary>
		/// Writes the current rows to another path; Source stays the same, so later saves still go
		/// to the original file.
		/// </summary>
		public void SaveAs(string path)
		{
			m_dsFields.WriteXml(path , XmlWriteMode.WriteSchema);
		}

		public void SaveAs(string path, CasField field)
		{
			// Writes only the direct children of field into an empty copy of the schema, so
			// neither field itself nor its grandchildren are saved. If ChildFields is null, the
			// file contains the schema and no rows.
			DataSet ds = m_dsFields.Clone();
			
			if(field.ChildFields != null)
			{
				for(int i = 0; i < field.ChildFields.Count ; i++)
				{
					DataRow data = ds.Tables[0].NewRow();

					data["ID"] = field.ChildFields[i].ID;
					data["GUID"] = field.ChildFields[i].GUID;
					data["Name"] = field.ChildFields[i].Name;					
					data["Type"] = field.ChildFields[i].Type;
					data["Description"] = field.ChildFields[i].Description;
					data["IsDefault"] = field.ChildFields[i].SystemField;
					data["Visible"] = field.ChildFields[i].Visible;
					data["ParentID"] = field.ChildFields[i].ParentFieldID;
				
					ds.Tables[0].Rows.Add(data);
				}
			}

			ds.WriteXml(path,XmlWriteMode.WriteSchema);
		}

		/// <summary>
		/// Depth-first: it loads one level with GetChildFields and then recurses into each child,
		/// so the whole subtree under rootField ends up populated. Non-group fields stop the
		/// recursion because GetChildFields returns early for them.
		/// </summary>
		public void GetAllFields( CasField rootField )
		{			
			GetChildFields(rootField);

			if(rootField.ChildFields != null)
			{
				for(int i = 0; i < rootField.ChildFields.Count; i++)
				{
					GetAllFields(rootField.ChildFields[i]);
				}
			}	
		}

		public DataRowCollection GetRows()
		{
			// Returns the live row collection of the in-memory table, not a copy.
			return m_dsFields.Tables[0].Rows;
		}

		#endregion Modification and Useage

        #region Field Functions

        /// <summary>
        /// Replaces the in-memory data from another file but keeps Source, so the next save
        /// overwrites Source with this data. A missing file leaves the current data as it is.
        /// </summary>
        public void ReLoadDataset(string strFilePath)
        {
            if (File.Exists(strFilePath))
            {
                m_dsFields = new DataSet();
                m_dsFields.ReadXml(strFilePath, XmlReadMode.ReadSchema);
            }
        }

        public void ReLoadDataset()
        {
            if (File.Exists(m_strSource))
            {
                m_dsFields = new DataSet();
                m_dsFields.ReadXml(m_strSource, XmlReadMode.ReadSchema);
            }
        }

        public bool AddField(CasField field)
        {
            // The new GUID is set only on the field object; the row built below has no GUID column
            // assignment.
            if (field.GUID == null) { field.GUID = Guid.NewGuid().ToString(); }
			DataRow drNew = m_dsFields.Tables[0].NewRow();
			drNew["ID"] = field.ID;
            drNew["ParentID"] = field.ParentFieldID;
			drNew["Name"] = field.Name;
            drNew["DisplayName"] = field.DisplayName;
            drNew["Description"] = field.Description;
			drNew["Type"] = (int) field.Type;
            drNew["ControlType"] = (int)field.ControlType;
            drNew["IsDefault"] = field.SystemField;
			drNew["Visible"] = field.Visible;
            drNew["DefaultValues"] = AppendString(field.DefaultValues);
            drNew["ObjectsApplied"] = AppendString(field.ObjectsApplied);
            drNew["ReadOnly"] = field.ReadOnly;
			m_dsFields.Tables[0].Rows.Add(drNew);

			// The row is committed and the file written before logging, so a failure in logging
			// leaves the field saved. OwnerProject must be set.
			m_dsFields.AcceptChanges();
			m_dsFields.WriteXml(m_strSource , XmlWriteMode.WriteSchema);

            // The localized text is fetched once per manager and cached in the field below.
            if (strLogFieldAdded == null)
                strLogFieldAdded = CasLang.GetStatement("AddAction", "FieldAdded");
            OwnerProject.Database.AddAction(CasActionGroup.MediaLogic, field.DisplayName, CasActionType.FieldAdd, strLogFieldAdded);

            return true;
		}

        string strLogFieldAdded, strLogFieldDeleted;

		/// <summary>
		/// Children are taken from field.ChildFields, so only the subtree already loaded (for
		/// example by GetAllFields) is deleted. Each successful nested call also commits and writes
		/// the file, which commits rows that its callers have already marked deleted. RejectChanges
		/// only undoes marks made since the last AcceptChanges.
		/// </summary>
		public bool DeleteField(CasField field)
		{
            if (!DeleteCurrentField(field))
            {
                m_dsFields.RejectChanges();
                return false;
            }

            if (field.ChildFields != null)
            {
                foreach (CasField item in field.ChildFields)
                    DeleteField(item);
            }
			m_dsFields.AcceptChanges();
            m_dsFields.WriteXml(m_strSource, XmlWriteMode.WriteSchema);
            return true;
		}

        /// <summary>
        /// Only marks the row as deleted, without committing or saving; callers must call
        /// AcceptChanges and write the file. The action is logged as soon as the row is marked.
        /// </summary>
        public bool DeleteCurrentField(CasField field)
        {
            DataRow[] rows = m_dsFields.Tables[0].Select("ID='" + field.ID.ToString() + "'");
            if (rows.Length == 0) { return false; }
            rows[0].Delete();

            if (strLogFieldDeleted == null)
                strLogFieldDeleted = CasLang.GetStatement("AddAction", "FieldDeleted");
            OwnerProject.Database.AddAction(CasActionGroup.MediaLogic, field.DisplayName, CasActionType.FieldDelete, strLogFieldDeleted);
            return true;
        }

		/// <summary>
		/// Only these columns are rewritten; Name, ParentID, IsDefault and ReadOnly keep their
		/// stored values. Returns false without saving when no row has the ID.
		/// </summary>
		public bool UpdateField(CasField field)
		{
			DataRow[] rows = m_dsFields.Tables[0].Select("ID='" + field.ID.ToString() + "'");

			if(rows.Length == 0)
			{
				return false;
			}

			DataRow fldRow = rows[0];
            fldRow["DisplayName"] = field.DisplayName;
            fldRow["Description"] = field.Description;
			fldRow["Type"] = (int)field.Type;
            fldRow["ControlType"] = (int)field.ControlType;
            fldRow["DefaultValues"] = AppendString(field.DefaultValues);
            fldRow["ObjectsApplied"] = AppendString(field.ObjectsApplied);
            fldRow["Visible"] = field.Visible;

            m_dsFields.AcceptChanges();
			m_dsFields.WriteXml(m_strSource,XmlWriteMode.WriteSchema);

			return true;
		}

        /// <summary>
        /// Returns silently when the ID is not in the history file, and in that case nothing is
        /// written.
        /// </summary>
        public void UpdateHistoryField(CasField field)
        {
            DataSet dsNew = m_dsFields.Clone();
            dsNew.ReadXml(HistorySource, XmlReadMode.ReadSchema);

            DataRow[] rows = dsNew.Tables[0].Select("ID='" + field.ID.ToString() + "'");

            if (rows.Length == 0)
            {
                return;
            }

            DataRow fldRow = rows[0];
            fldRow["DisplayName"] = field.DisplayName;
            fldRow["Description"] = field.Description;
            fldRow["Type"] = (int)field.Type;
            fldRow["ControlType"] = (int)field.ControlType;
            fldRow["DefaultValues"] = AppendString(field.DefaultValues);
            fldRow["ObjectsApplied"] = AppendString(field.ObjectsApplied);
            fldRow["Visible"] = field.Visible;

            dsNew.AcceptChanges();
            dsNew.WriteXml(HistorySource, XmlWriteMode.WriteSchema);
            dsNew.Dispose();
        }

        /// <summary>
        /// Rewrites only the ObjectsApplied column; a missing ID is ignored and the file is not
        /// touched.
        /// </summary>
        public void UpdateFieldAppliedObjects(CasField field)
        {
            DataRow[] rows = m_dsFields.Tables[0].Select("ID='" + field.ID.ToString() + "'");

            if (rows.Length == 0)
            {
                return;
            }

            DataRow fldRow = rows[0];
            fldRow["ObjectsApplied"] = AppendString(field.ObjectsApplied);

            m_dsFields.AcceptChanges();
            m_dsFields.WriteXml(m_strSource, XmlWriteMode.WriteSchema);
        }

        public CasField GetRootField()
        {
            // Matches the number 1000 without quotes against the table found by name, so the root
            // is the row whose ID is 1000.
            DataRow[] rows = FieldsTable.Select("ID=" + 1000.ToString());
            if (rows.Length == 0) { return null; }
            CasField rootField = new CasField(rows[0]);
            return rootField;
        }

        /// <summary>
        /// Returns the first field whose parent ID matches no ID in the collection. With IDs 1000
        /// (parent 0) and 1001 (parent 1000), 1000 is returned. Returns null for an empty
        /// collection or when every parent is present.
        /// </summary>
        public CasField GetRootFieldOf(CasFieldCollection fields)
        {
            foreach (CasField item in fields)
            {
                CasField curField = item;
                if (!fields.Any(f => f.ID == curField.ParentFieldID))
                    return curField;
            }
            return null;
        }

        public CasField GetField(string fieldID)
		{
			DataRow[] rows = m_dsFields.Tables[0].Select("ID='" + fieldID + "'");

			if(rows.Length == 0)
			{
				return null;
			}

			CasField item = new CasField();
			item.ID = Convert.ToInt32(rows[0]["ID"]);
            item.GUID = rows[0]["GUID"].ToString();
			item.Name = rows[0]["Name"].ToString();
            item.DisplayName = rows[0]["DisplayName"].ToString();
            item.Type = (CasFieldType)(byte)Convert.ToInt32(rows[0]["Type"]);
            item.ControlType = (CasControlType)(byte)Convert.ToInt32(rows[0]["ControlType"]);
			item.Description = rows[0]["Description"].ToString();
            // A null Visible or ReadOnly column counts as true, while a null IsDefault counts as
            // false.
            item.Visible = (rows[0]["Visible"] == DBNull.Value) || Convert.ToBoolean(rows[0]["Visible"]);
            item.ReadOnly = (rows[0]["ReadOnly"] == DBNull.Value) || Convert.ToBoolean(rows[0]["ReadOnly"]);
            item.SystemField = rows[0]["IsDefault"] != DBNull.Value && Convert.ToBoolean(rows[0]["IsDefault"]);
            item.DefaultValues = FillArrayList(rows[0]["DefaultValues"].ToString());
            item.ObjectsApplied = FillArrayList(rows[0]["ObjectsApplied"].ToString());
            // The parent is a stub carrying only its ID, not a loaded field.
            item.ParentField = new CasField()
            {
                ID = Convert.ToInt32(rows[0]["ParentID"])
            };
			return item;
		}

		/// <summary>
		/// Retrieve the child fields of the underlying field.
		/// </summary>
		public void GetChildFields(CasField field)
		{			
			// Only group fields can have children; for other types ChildFields is left exactly as
			// it was.
			if(field.Type != CasFieldType.Group)
			{
				return;
			}
			DataRow[] rows = m_dsFields.Tables[0].Select("ParentID ='" + field.ID.ToString() + "'");
			
			// When no rows match, an existing ChildFields collection is kept as it is, not
			// cleared.
			if(rows.Length == 0)
			{
				return;
			}

			if(field.ChildFields == null)
			{
				field.ChildFields = new CasFieldCollection();
			}
			else
			{
				// Clearing first keeps repeated calls from adding the same children twice.
				field.ChildFields.Clear();
			}

			foreach(DataRow data in rows)
			{
				CasField chFld		= new CasField(data);
				// Each child links back to the field object passed in, so the tree can be walked
				// upward.
				chFld.ParentField	= field;
				field.ChildFields.Add(chFld);
			}
		}

        #endregion Field Functions

        public void Dispose()
        {
            if (m_dsFields != null)
                m_dsFields.Dispose();
            // The reference is cleared, so the manager cannot be used after disposal.
            m_dsFields = null;
        }

        public CasFieldCollection GetRowsAsFields()
        {
            DataRowCollection rows     = GetRows();
            List<CasField>            fields   = new List<CasField>();
            foreach (DataRow r in rows)
                fields.Add(new CasField(r));

            CasFieldCollection items = new CasFieldCollection();
            // Groups come first and then the other fields, each part sorted by ID. Groups 1002 and
            // 1000 and a plain field 1001 come out as 1000, 1002, 1001.
            items.AddRange(fields.Where(x => x.Type == CasFieldType.Group).OrderBy(x => x.ID));
            items.AddRange(fields.Where(x => x.Type != CasFieldType.Group).OrderBy(x => x.ID));
            return items;
        }
    }
}
