using System;
using System.Data;

namespace Elnenor.Library
{
    /// <summary>
    /// The rights one user or group has on one field. A field without a stored row is not
    /// restricted, so a new instance allows reading, editing and deleting.
    /// </summary>
    [Serializable]
    public class CasFieldSecurity
    {
        public CasFieldSecurity(int fieldID, string userGUID)
        {
            FieldID = fieldID;
            UserGUID = userGUID;
            Read = true;
            Edit = true;
            Delete = true;
        }

        public CasFieldSecurity(CasField field)
            : this(field.ID, null)
        {
        }

        public int FieldID { get; set; }

        /// <summary>
        /// The ID of the user or of the group the rights are given to.
        /// </summary>
        public string UserGUID { get; set; }

        public bool Read { get; set; }

        public bool Edit { get; set; }

        public bool Delete { get; set; }

        /// <summary>
        /// Reads the Read, Edit and Delete columns of a field security row.
        /// </summary>
        public void AssignValues(DataRow row)
        {
            Read = Convert.ToBoolean(row["Read"]);
            Edit = Convert.ToBoolean(row["Edit"]);
            Delete = Convert.ToBoolean(row["Delete"]);
        }
    }
}
