using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Elnenor.Library.Enums;

namespace Elnenor.Library
{
    /// <summary>
    /// A list of objects, such as the children of a container (its owner) or a search result.
    /// </summary>
    [Serializable]
    public class CasObjectCollection : List<CasObject>, IDisposable
    {
        public CasObjectCollection()
        {
        }

        /// <summary>
        /// The children of an object.
        /// </summary>
        public CasObjectCollection(CasObject owner)
        {
            Owner = owner;
        }

        [NonSerialized]
        private CasObject m_Owner;

        public CasObject Owner
        {
            get { return m_Owner; }
            set { m_Owner = value; }
        }

        /// <summary>
        /// Set by whoever sorted the list, so it is not sorted again.
        /// </summary>
        public bool IsSorted { get; set; }

        /// <summary>
        /// The object with this ID from this project, or null.
        /// </summary>
        public CasObject GetItem(int objectID, MLProject project)
        {
            return Find(o => o.ObjectID == objectID && (project == null || o.OwnerProject == null || o.OwnerProject == project));
        }

        /// <summary>
        /// The object with this GUID, or null; setting puts the object in place of the one with
        /// that GUID, or adds it.
        /// </summary>
        public CasObject this[string guid]
        {
            get { return Find(o => string.Equals(o.GUID, guid, StringComparison.OrdinalIgnoreCase)); }
            set
            {
                int i = FindIndex(o => string.Equals(o.GUID, guid, StringComparison.OrdinalIgnoreCase));
                if (value == null)
                {
                    if (i >= 0) RemoveAt(i);
                }
                else if (i >= 0)
                    this[i] = value;
                else
                    Add(value);
            }
        }

        /// <summary>Removes the object with this GUID; false when there is none.</summary>
        public bool Remove(string guid)
        {
            int i = FindIndex(o => string.Equals(o.GUID, guid, StringComparison.OrdinalIgnoreCase));
            if (i < 0)
                return false;
            RemoveAt(i);
            return true;
        }

        /// <summary>
        /// A new list with the same objects and owner.
        /// </summary>
        public CasObjectCollection Clone()
        {
            CasObjectCollection copy = new CasObjectCollection(Owner);
            copy.AddRange(this);
            copy.IsSorted = IsSorted;
            return copy;
        }

        /// <summary>
        /// Orders by the position among the siblings.
        /// </summary>
        public void SortByOrder()
        {
            replaceWith(this.OrderBy(o => o.Order).ToList());
        }

        /// <summary>
        /// Puts containers before the other objects (or after them), keeping the order within
        /// each group.
        /// </summary>
        public void SortByType(bool containersFirst)
        {
            replaceWith(this.OrderBy(o => CasObject.CheckIfContainerType(o.ObjectType) == containersFirst ? 0 : 1).ToList());
        }

        /// <summary>
        /// Orders by the count kept in Tag, highest first (the search's match count).
        /// </summary>
        public void SortByTag()
        {
            replaceWith(this.OrderByDescending(o => o.Tag is int ? (int)o.Tag : 0).ToList());
        }

        /// <summary>
        /// Orders by the value of a field, with the comparer of the field's type; objects without
        /// the value come first.
        /// </summary>
        public void SortByField(CasField field, bool descending)
        {
            IComparer comparer = field.GetComparer();
            Func<CasObject, object> value = o =>
            {
                CasMetadataItem item = o.Metadata == null ? null : o.Metadata.Items.GetItem(field.ID);
                return item == null ? null : item.Value;
            };
            List<CasObject> sorted = this.OrderBy(value, Comparer<object>.Create((x, y) => comparer.Compare(x, y))).ToList();
            if (descending)
                sorted.Reverse();
            replaceWith(sorted);
        }

        /// <summary>
        /// Writes the metadata of the objects to an XML file that CasMetadata.ImportMetadata
        /// reads: an Asset element per object with a Metadata element per item of a field the
        /// project defines. With loadMetadata an object's metadata is read first.
        /// </summary>
        public void ExportMetadata(string path, bool loadMetadata)
        {
            XElement root = new XElement("Assets");
            foreach (CasObject obj in this)
            {
                if (loadMetadata || obj.Metadata == null)
                    obj.LoadMetadata();
                XElement asset = new XElement("Asset", new XAttribute("ID", obj.ObjectID), new XAttribute("GUID", obj.GUID ?? string.Empty), new XAttribute("Name", obj.ObjectName ?? string.Empty));
                if (obj.Metadata != null)
                {
                    foreach (CasMetadataItem item in obj.Metadata.Items)
                    {
                        if (item.Field == null || item.Value == null || obj.OwnerProject.FindField(item.Field.GUID) == null)
                            continue;
                        asset.Add(exportItem(item.Field, item.Value));
                    }
                }
                root.Add(asset);
            }
            root.Save(path);
        }

        private static XElement exportItem(CasField field, object value)
        {
            XElement element = new XElement("Metadata",
                new XAttribute("ID", field.ID),
                new XAttribute("Name", field.Name ?? string.Empty),
                new XAttribute("GUID", field.GUID ?? string.Empty),
                new XAttribute("Type", field.Type.ToString()));
            System.Data.DataTable table = value as System.Data.DataTable;
            if (field.Type == CasFieldType.List && table != null)
            {
                foreach (System.Data.DataRow row in table.Rows)
                {
                    XElement listItem = new XElement("ListItem");
                    if (field.Columns != null)
                    {
                        foreach (CasFieldColumn column in field.Columns.Values)
                        {
                            string columnName = column.Field.ID.ToString();
                            object cell = table.Columns.Contains(columnName) ? row[columnName] : null;
                            listItem.Add(new XElement("ListItemCell",
                                new XAttribute("ID", column.Field.ID),
                                new XAttribute("Name", column.Field.Name ?? string.Empty),
                                new XAttribute("GUID", column.Field.GUID ?? string.Empty),
                                new XAttribute("Type", column.Field.Type.ToString()),
                                cell == null || cell == DBNull.Value ? string.Empty : Convert.ToString(cell)));
                        }
                    }
                    element.Add(listItem);
                }
                return element;
            }
            element.Add(new XAttribute("EncodedValue", MtsMetadataValueType.SerializeValueToString(field, value) ?? string.Empty));
            element.Value = Convert.ToString(value);
            return element;
        }

        private void replaceWith(List<CasObject> sorted)
        {
            Clear();
            AddRange(sorted);
        }

        /// <summary>
        /// Disposes the objects of the list and empties it.
        /// </summary>
        public void Dispose()
        {
            foreach (CasObject obj in this)
            {
                if (obj != null)
                    obj.Dispose();
            }
            Clear();
        }
    }
}
