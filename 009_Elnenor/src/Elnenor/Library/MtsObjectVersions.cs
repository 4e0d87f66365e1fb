using System;
using System.Data;
using Elnenor.Library.Enums;

namespace Elnenor.Library
{
    /// <summary>
    /// The versions of an object: whether its metadata is versioned and the new versions made
    /// of it (a version of the asset, of its metadata or of its source file).
    /// </summary>
    public class MtsObjectVersions
    {
        private readonly CasObject m_Owner;

        public MtsObjectVersions(CasObject owner)
        {
            m_Owner = owner;
        }

        /// <summary>
        /// True when a metadata change of the object keeps the old values as a version (the
        /// asset's IsVersioned field).
        /// </summary>
        public bool IsMetadataVersioned
        {
            get { return m_Owner.Metadata != null && m_Owner.Metadata.GetBool(CFields.Elnenor_Asset_IsVersioned); }
        }

        public void SetMetadataVersioning(bool versioned)
        {
            if (m_Owner.Metadata == null)
                m_Owner.Metadata = new CasMetadata(m_Owner);
            m_Owner.Metadata.AddItem(CFields.Elnenor_Asset_IsVersioned, versioned);
        }

        /// <summary>
        /// A version of the asset that an existing object (or none, -1) becomes.
        /// </summary>
        public MtsObjectVersion CreateAssetVersion(int existingObjectID)
        {
            return new MtsObjectVersion(m_Owner, VersionType.AssetVersion, existingObjectID);
        }

        public MtsObjectVersion CreateSourceFileVersion()
        {
            return new MtsObjectVersion(m_Owner, VersionType.SourceFileVersion, -1);
        }
    }

    /// <summary>
    /// A version to be stored: its kind and, for an asset version, the object it comes from.
    /// </summary>
    public class MtsObjectVersion
    {
        private readonly CasObject m_Owner;

        public MtsObjectVersion(CasObject owner, VersionType type, int parentObjectID)
        {
            m_Owner = owner;
            Type = type;
            ParentObjectID = parentObjectID;
        }

        public VersionType Type { get; private set; }

        public int ParentObjectID { get; private set; }

        /// <summary>
        /// The ID the database gave the version, after Save.
        /// </summary>
        public int VersionID { get; private set; }

        /// <summary>
        /// Stores the version as made by a user; false when the object has no database.
        /// </summary>
        public bool Save(string modifiedBy)
        {
            MLProject project = m_Owner.OwnerProject;
            if (project == null || project.Database == null)
                return false;
            DataTable result = project.Database.CreateVersion(Type, modifiedBy, m_Owner, ParentObjectID);
            if (result == null)
                return false;
            if (result.Rows.Count > 0 && result.Columns.Count > 0 && result.Rows[0][0] != DBNull.Value)
                VersionID = Convert.ToInt32(result.Rows[0][0]);
            return true;
        }
    }
}
