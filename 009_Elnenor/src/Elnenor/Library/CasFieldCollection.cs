using System;
using System.Collections.Generic;

namespace Elnenor.Library
{
    [Serializable]
    public class CasFieldCollection : List<CasField>
    {
        public CasFieldCollection()
        {
        }

        public CasFieldCollection(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// The field with this GUID, or null.
        /// </summary>
        public CasField this[string guid]
        {
            get { return Find(f => f.GUID == guid); }
        }

        /// <summary>
        /// Removes the field with this GUID; false when there is none.
        /// </summary>
        public bool Remove(string guid)
        {
            CasField field = this[guid];
            return field != null && Remove(field);
        }
    }
}
