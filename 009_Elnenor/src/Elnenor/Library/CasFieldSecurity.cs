using System;
using System.Collections.Generic;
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
        /// The rights a user has on a field from the entries of the user and of the groups the
        /// user is in: a right given by any entry is given (OR); without any entry for the field
        /// every right is given.
        /// </summary>
        public static CasFieldSecurity Merge(int fieldID, string userGUID, IEnumerable<CasFieldSecurity> entries)
        {
            CasFieldSecurity result = new CasFieldSecurity(fieldID, userGUID);
            bool any = false;
            if (entries != null)
            {
                foreach (CasFieldSecurity e in entries)
                {
                    if (e == null || e.FieldID != fieldID)
                        continue;
                    if (!any)
                    {
                        result.Read = result.Edit = result.Delete = false;
                        any = true;
                    }
                    result.Read |= e.Read;
                    result.Edit |= e.Edit;
                    result.Delete |= e.Delete;
                }
            }
            return result;
        }

        /// <summary>
        /// The fields a user may not see, from the user's merged entries (entries whose Read is
        /// off).
        /// </summary>
        public static List<int> HiddenFields(IEnumerable<CasFieldSecurity> userEntries)
        {
            List<int> hidden = new List<int>();
            if (userEntries != null)
                foreach (CasFieldSecurity e in userEntries)
                    if (e != null && !e.Read && !hidden.Contains(e.FieldID))
                        hidden.Add(e.FieldID);
            return hidden;
        }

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
