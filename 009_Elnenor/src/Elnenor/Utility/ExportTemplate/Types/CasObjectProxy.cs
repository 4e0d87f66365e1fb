using System;
using System.Collections.Generic;
using System.Linq;
using Elnenor.Library;
using Elnenor.Library.Enums;


namespace Elnenor.Utility.ExportTemplate.Types
{
    /// <summary>
    /// Wraps one stored object for export templates, exposing only the fields the given user may
    /// read and letting scripts override single values.
    /// </summary>
    public class CasObjectProxy
    {
        private const int MarkerOutShortFieldId = 1931;
        private const int MarkerOutFieldId = 1932;
        private const int ChecksumFieldId = 2042;

        private readonly CasObject m_obj;
        private readonly CasUser m_user;
        private readonly MtsAttachmentListProxy m_attachmentListProxy;
        private readonly CasMetadataProxy m_metadataListProxy;
        private IDictionary<string, object> m_metadata;
        private readonly IList<CasFieldSecurity> m_fieldSecurities;

        public CasObjectProxy(CasObject obj, CasUser user)
        {
            m_obj = obj;

            m_user = user;
            m_attachmentListProxy = new MtsAttachmentListProxy(m_obj.Attachments);
            // Field securities are loaded once per proxy; any field with Read set to false is
            // hidden from every metadata view this proxy gives out.
            m_fieldSecurities = m_obj.OwnerProject.Database.FieldSecurityGetUser(m_user.UserID);
            var disallowedFieldIds = m_fieldSecurities.Where(x => x.Read == false).Select(x => x.FieldID).ToList();
            
            m_metadataListProxy = new CasMetadataProxy(m_obj.Metadata, disallowedFieldIds);
        }

        public string FileSignature => m_obj.FileSignature;

        public bool IsProtected => m_obj.IsProtected;

        public bool IsDeleted => m_obj.IsDeleted;

        public string GUID => m_obj.GUID;

        public int ObjectID => m_obj.ObjectID;

        public CasThumbnail Thumbnail => m_obj.Thumbnail;

        public CasMetadataProxy MetadataList => m_metadataListProxy;

        /// <summary>
        /// Built on first access and cached, so values replaced after the first read do not show up
        /// here.
        /// </summary>
        public IDictionary<string, object> Metadata
        {
            get
            {
                if (m_metadata == null)
                {
                    m_metadata = new Dictionary<string, object>();

                    foreach (var metadataItem in MetadataList)
                    {
                        object value = metadataItem;

                        // List fields become a list of row dictionaries instead of the raw item.
                        if (metadataItem.Field.Type == CasFieldType.List)
                            value = convertListMetadataToDictionary(m_obj, metadataItem);

                        // Each value is stored under its field ID as text and under every field
                        // name with spaces turned into underscores, so a name shared by two fields
                        // keeps the later one.
                        m_metadata[metadataItem.Field.ID.ToString()] = value;

                        foreach (var name in metadataItem.Field.Names)
                            m_metadata[name.Value.Replace(' ', '_')] = value;
                    }
                }

                return m_metadata;
            }
        }

        /// <summary>
        /// Turns a list field's DataTable into one dictionary per row, keyed by visible column
        /// names with spaces turned into underscores.
        /// </summary>
        private static List<IDictionary<string, object>> convertListMetadataToDictionary(CasObject obj, CasMetadataItemProxy item)
        {
            var result = new List<IDictionary<string, object>>();
            var dt = (System.Data.DataTable)item.Value;
            var show_markerOutAsColumn = false;
            // Only this list field can show end markers as a separate column.
            if (item.Field.ID == 1025)
            {
                if (item.Field.Properties == null || item.Field.Properties.Count == 0)
                {
                    // Properties are fetched from the database when not yet loaded and stored on
                    // the field for later calls.
                    item.Field.Properties = obj.OwnerProject.Database.FieldPropertiesGetAll(item.Field.ID);
                }

                if (item.Field.Properties != null && item.Field.Properties.ContainsKey(MtsProjectPropertyKeys.ShowMarkerOutAsColumn))
                {
                    show_markerOutAsColumn = Convert.ToBoolean(item.Field.Properties[MtsProjectPropertyKeys.ShowMarkerOutAsColumn]);
                    if (show_markerOutAsColumn)
                    {
                        // Pairs marker rows before sorting so that each row carries its end
                        // marker.
                        MtsListFieldhelper.JoinMarkerInOutPairs(item.Field, dt);
                        // The sort is set on DefaultView and copied into a new table, so the
                        // loop below reads the rows in sorted order.
                        dt.DefaultView.Sort = MarkerOutShortFieldId.ToString();
                        dt = dt.DefaultView.ToTable();
                    }
                }
            }
            foreach (System.Data.DataRow row in dt.Rows)
            {
                var data = new Dictionary<string, object>();
                foreach (System.Collections.DictionaryEntry col in item.Field.Columns)
                {
                    var column = (CasFieldColumn)col.Value;

                    if (column.Visible)
                    {
                        CasField colField = column.Field;
                        foreach (var columnNameKeyedValue in colField.Names)
                        {
                            // Column access uses the field ID as text as the column name, so the
                            // table must hold a column named so for every visible column field.
                            var metadataItem = new CasMetadataItem(colField, row[colField.ID.ToString()]);
                            data[columnNameKeyedValue.Value.Replace(' ', '_')] = new CasMetadataItemProxy(metadataItem);
                        }
                    }
                }

                if (show_markerOutAsColumn)
                {
                    var markerOutField = obj.OwnerProject.FindField(MarkerOutFieldId);
                    foreach (var columnNameKeyedValue in markerOutField.Names)
                    {
                        // A missing end marker ends the loop, so the row then gets no end-marker
                        // entries.
                        if (row[markerOutField.ID.ToString()] == null)
                        {
                            break;
                        }

                        if (row[markerOutField.ID.ToString()] == DBNull.Value)
                        {
                            break;
                        }

                        var metadataItem = new CasMetadataItem(markerOutField, row[markerOutField.ID.ToString()]);
                        data[columnNameKeyedValue.Value.Replace(' ', '_')] = new CasMetadataItemProxy(metadataItem);
                    }
                }

                result.Add(data);
            }

            return result;
        }

        public CasObjectType AssetType => m_obj.AssetType;

        public CasFormat AssetFormat => m_obj.AssetFormat;

        public CasObjectType ObjectType => m_obj.ObjectType;

        public CasObjectType ObjectSubType => m_obj.ObjectSubType;

        public string ObjectName => m_obj.ObjectName;

        public string Checksum
        {
            get { return m_metadataListProxy.GetString(ChecksumFieldId); }
            set { m_metadataListProxy.ReplaceValue(ChecksumFieldId, value); }
        }

        /// <summary>
        /// Plain settable value, not read from the wrapped object.
        /// </summary>
        public string FileName { get; set; }

        public MtsAttachmentListProxy Attachments => m_attachmentListProxy;

        private List<CasCategoryProxy> m_categories;

        /// <summary>
        /// Built once; categories the project can no longer find are skipped.
        /// </summary>
        public IList<CasCategoryProxy> Categories
        {
            get
            {
                if (m_categories == null)
                {
                    m_categories = new List<CasCategoryProxy>();
                    foreach (CasObjectCategory cat in m_obj.Categories)
                    {
                        var category = m_obj.OwnerProject.FindCategory(cat.ID);
                        if (category != null)
                        {
                            m_categories.Add(new CasCategoryProxy(category));
                        }
                    }
                }

                return m_categories;
            }
        }
    }
}
