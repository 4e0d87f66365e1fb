using System;
using System.Collections;
using System.Data;

namespace Elnenor.Library.Database
{
    /// <summary>
    /// The database of an older (version 2) project, as the project importer reads it: on SQL
    /// Server (CasML2Database) or on PostgreSQL (CasML2PostgresqlDatabase).
    /// </summary>
    public interface ICasML2Database : IDisposable
    {
        MLProject OwnerProject { get; set; }

        bool Connect();
        void ML2_ObjectGet(CasObject obj);
        void ML2_ObjectGetChildObjects(CasObject obj);
        void ObjectGetChildObjects(CasObject obj, int typeNo);
        int ObjectGetChildCount(int objectID);
        void ML2_LoadObjectWithAtributes(CasObject obj, bool blnReloadObject, bool blnMetadata, bool blnCategories, bool blnThumb, bool blnStoryboard);
        void GetPermissions(CasObject obj);
        void LoadProjectFieldsForML2();
        void ML2_CriteriaFieldsGetAll(CasFieldCollection selectedFields);
        void LoadProjectCategories();
        void ML2_UsersGetAll(CasUserCollection allUsers);
        void ML2_GroupsGetAll(CasGroupCollection allGroups);
        Hashtable ObjectPropertiesGetAll(string ID);
        DataSet ExportTable(string procedureName);
    }
}
