using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elnenor.Library;
using Elnenor.Library.Enums;

namespace Elnenor.Utility.ExportTemplate.Types
{
    /*
     * This proxy enables to redacting or replacing the original values of the elements within the metadata collections,
     * whether processed automatically or through scripting, depending on the specified parameters.
     */
    public class CasMetadataProxy : IEnumerable<CasMetadataItemProxy>
    {
        private readonly CasMetadata m_collection;
        private readonly List<int> m_disallowedFields;
        /// <summary>
        /// Replacements are held here only; the wrapped collection is never changed.
        /// </summary>
        private readonly IDictionary<int, object> m_replacedValues = new Dictionary<int, object>();

        public CasMetadataProxy(CasMetadata collection, List<int> disallowedFields)
        {
            m_collection = collection;
            m_disallowedFields = disallowedFields;
        }

        public void ReplaceValue(int fieldId, object value)
        {
            // A later call for the same field overwrites the earlier value.
            m_replacedValues[fieldId] = value;
        }

        /// <summary>
        /// If the field is disallowed, it returns null. If the field is not disallowed and contains a replacement value, it returns a CasMetadataItem with the field and the replaced value. 
        /// If the field is allowed but has no replacement, it returns the original metadata item from the collection.
        /// </summary>
        /// <param name="fieldId">Id of metadata field</param>
        /// <returns></returns>
        public CasMetadataItemProxy GetItem(int fieldID)
        {
            if (m_disallowedFields.Contains(fieldID))
            {
                return null;
            }

            // A replacement is used here; when the collection lacks the field, the field is taken
            // from the project's field definitions.
            if (m_replacedValues.ContainsKey(fieldID))
            {
                CasMetadataItem item = m_collection.Items.GetItem(fieldID);
                //It will change value of the current item by sent value if metadata contains the field 
                if (item != null)
                {
                    return new CasMetadataItemProxy(new CasMetadataItem(item.Field, m_replacedValues[fieldID]));
                }
                return new CasMetadataItemProxy(new CasMetadataItem(m_collection.OwnerObject.OwnerProject.FindField(fieldID), m_replacedValues[fieldID]));
            }

            CasMetadataItem original = m_collection.Items.GetItem(fieldID);
            return original == null ? null : new CasMetadataItemProxy(original);
        }

        /// <summary>
        /// If the media file's metadata contains the field and isn`t disallowed, or if there's a replacement value for the field, it returns true.
        /// </summary>
        /// <param name="fieldId">Id of metadata field</param>
        /// <returns></returns>
        public bool Contains(int fieldID)
        {
            if (m_disallowedFields.Contains(fieldID))
            {
                return false;
            }

            // A replacement makes the field count as present even when the collection lacks it.
            return m_collection.Items.Contains(fieldID) || m_replacedValues.ContainsKey(fieldID);
        }

        /// <summary>
        /// Enumerates the allowed metadata items, using replacement values where present, followed by replacement values for fields the media file's metadata does not contain.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<CasMetadataItemProxy> GetEnumerator()
        {
            var filteredAndReplacedItems = m_collection.Items
                                                       .Select(item => new { item, isReplaced = m_replacedValues.ContainsKey(item.Field.ID) })
                                                       .Where(a => !m_disallowedFields.Contains(a.item.Field.ID))
                                                       .Select(a => a.isReplaced
                                                                        ? new CasMetadataItemProxy(new CasMetadataItem(a.item.Field, m_replacedValues[a.item.Field.ID]))
                                                                        : new CasMetadataItemProxy(a.item));

            // Replacements for fields not in the collection are built from the project's field
            // definitions.
            var project = m_collection.OwnerObject.OwnerProject;
            var additionalReplacedItems = m_replacedValues.Keys
                                                          .Where(x => !m_collection.Items.Contains(x))
                                                          .Select(x => new CasMetadataItemProxy(new CasMetadataItem(project.FindField(x), m_replacedValues[x])))
                                                          .Where(x => !m_disallowedFields.Contains(x.Field.ID));
            
            // Union removes duplicates by the proxy's default equality, which is by reference
            // here.
            return filteredAndReplacedItems.Union(additionalReplacedItems).GetEnumerator();
        }

        /// <summary>
        /// Retrieves the string value of a specified metadata field ID. If the field is disallowed, an empty string is returned. If the media file contains a replacement value, it returns the replacement as a string; otherwise, it retrieves the original string value from the MediaFile's metadata collection. 
        /// </summary>
        /// <param name="fieldId">Id of metadata field</param>
        /// <returns></returns>
        public string GetString(int fieldID)
        {
            if (m_disallowedFields.Contains(fieldID))
            {
                return string.Empty;
            }

            if (m_replacedValues.ContainsKey(fieldID))
            {
                // Replacements are converted on read, so a value that cannot be converted throws
                // here, not when it is set.
                return Convert.ToString(m_replacedValues[fieldID]);
            }

            return m_collection.GetString(fieldID);
        }

        /// <summary>
        /// Retrieves the time code value for a metadata field. If the field is disallowed, it returns a time code of `00:00:00:00`. If there's a replacement value, it returns that; otherwise, it returns the actual value from the MediaFile's metadata.
        /// </summary>
        /// <param name="fieldId">Id of metadata field</param>
        /// <returns></returns>
        public CasTimeCode GetTimeCode(int fieldID)
        {
            if (m_disallowedFields.Contains(fieldID))
            {
                // Disallowed fields read as a zero time code instead of null.
                return new CasTimeCode(0L, 0d);
            }

            if (m_replacedValues.ContainsKey(fieldID))
            {
                // A direct cast, so the replacement must already be a CasTimeCode; any other type
                // throws.
                return (CasTimeCode)m_replacedValues[fieldID];
            }

            return m_collection.GetTimeCode(fieldID);
        }

        /// <summary>
        /// Retrieves an integer value for a metadata field. Disallowed fields return 0. If there's a replacement value, it's converted to an integer and returned; otherwise, the original value is converted to an integer.
        /// </summary>
        /// <param name="fieldId">Id of metadata field</param>
        /// <returns></returns>
        public int GetInt(int fieldID)
        {
            if (m_disallowedFields.Contains(fieldID))
            {
                return 0;
            }

            if (m_replacedValues.ContainsKey(fieldID))
            {
                return Convert.ToInt32(m_replacedValues[fieldID]);
            }

            return m_collection.GetInt(fieldID);
        }
        
        /// <summary>
        /// Retrieves a double value for a metadata field. Disallowed fields return 0. If there's a replacement value, it's converted to an double and returned; otherwise, the original value is converted to an double.
        /// </summary>
        /// <param name="fieldId">Id of metadata field</param>
        /// <returns></returns>
        public double GetDouble(int fieldID)
        {
            if (m_disallowedFields.Contains(fieldID))
            {
                return 0;
            }

            if (m_replacedValues.ContainsKey(fieldID))
            {
                return Convert.ToDouble(m_replacedValues[fieldID]);
            }

            return m_collection.GetDouble(fieldID);
        }

        /// <summary>
        /// Retrieves a datetime value for a metadata field. Disallowed fields return DateTime.MinValue. If there's a replacement value, it's converted to an datetime and returned; otherwise, the original value is converted to an datetime.
        /// </summary>
        /// <param name="fieldId">Id of metadata field</param>
        /// <returns></returns>
        public DateTime GetDateTime(int fieldID)
        {
            if (m_disallowedFields.Contains(fieldID))
            {
                return DateTime.MinValue;
            }

            if (m_replacedValues.ContainsKey(fieldID))
            {
                return Convert.ToDateTime(m_replacedValues[fieldID]);
            }

            return m_collection.GetDateTime(fieldID);
        }

        /// <summary> 
        /// Retrieves a bool value for a metadata field. Disallowed fields return false. If there's a replacement value, it's converted to an bool and returned; otherwise, the original value is converted to an bool.
        /// </summary>
        /// <param name="fieldId">Id of metadata field</param>
        /// <returns></returns>
        public bool GetBool(int fieldID)
        {
            if (m_disallowedFields.Contains(fieldID))
            {
                return false;
            }

            if (m_replacedValues.ContainsKey(fieldID))
            {
                return Convert.ToBoolean(m_replacedValues[fieldID]);
            }

            return m_collection.GetBool(fieldID);
        }

        /// <summary>
        /// Retrieves a long value for a metadata field. Disallowed fields return 0. If there's a replacement value, it's converted to an long and returned; otherwise, the original value is converted to an long.
        /// </summary>
        /// <param name="fieldId">Id of metadata field</param>
        /// <returns></returns>
        public long GetLong(int fieldID)
        {
            if (m_disallowedFields.Contains(fieldID))
            {
                return 0;
            }

            if (m_replacedValues.ContainsKey(fieldID))
            {
                return Convert.ToInt64(m_replacedValues[fieldID]);
            }

            return m_collection.GetLong(fieldID);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        /// <summary>
        /// Finds a metadata item by its name. If found and the field is not disallowed, it returns a new `CasMetadataItemProxy` with the metadata item; otherwise, it returns `null`.
        /// </summary>
        /// <param name="name">name of metadata field</param>
        /// <returns></returns>
        /// <remarks>Works case insensitive</remarks>
        public CasMetadataItemProxy GetByName(string name)
        {
            // Name matching ignores case through ToLower on both sides; the first matching item
            // wins.
            var item = m_collection.Items.FirstOrDefault(x => x.Field.Names.Select(n => n.Value.ToLower()).Contains(name.ToLower()));
            if (item != null)
            {
                if (m_disallowedFields.Contains(item.Field.ID))
                {
                    return null;
                }
                return m_replacedValues.ContainsKey(item.Field.ID)
                           ? new CasMetadataItemProxy(new CasMetadataItem(item.Field, m_replacedValues[item.Field.ID]))
                           : new CasMetadataItemProxy(item);
            }
            return null;
        }
    }
}
