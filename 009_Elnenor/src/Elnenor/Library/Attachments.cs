/*
 * Maps database rows to attachment records of an owner object, rewrites their UNC paths so the
 * host part is the owning archive server's IP, and picks whichever stored path exists on disk.
 * CreateFromRow builds an attachment from a DataRow. ReplacePathsWithIP finds the attachment's
 * disk in the project's archive server list by serial number. GetOneOfPath then resolves a
 * readable file. MtsAttachmentList holds one owner object's attachments, writes them all to the
 * project database and then records a modification in the owner's metadata. Attachments compare
 * equal by ID and ObjectID only.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Elnenor.Library.Enums;
using Elnenor.StorageManagement;

namespace Elnenor.Library
{
    public class MtsAttachment
    {
        #region Constructors

        /// <summary>
        /// ID and ObjectID start at -1, and Format and Type at Unknown. Equals compares only ID and
        /// ObjectID, so two attachments still at these defaults compare equal even though each has
        /// its own new GUID.
        /// </summary>
        public MtsAttachment()
        {
            GUID = System.Guid.NewGuid().ToString();
            ID = -1;
            ObjectID = -1;
            Format = CasFormat.Unknown;
            Type = CasObjectType.Unknown;
        }

        #endregion Constructors

        #region Public Properties

        public int ID { get; set; }

        public int ObjectID { get; set; }

        public string GUID { get; set; }

        public string Name { get; set; }

        public CasThumbnail Thumbnail { get; set; }

        public string Tag { get; set; }

        public CasFormat Format { get; set; }

        public CasObjectType Type { get; set; }

        public string FileLocalPath { get; set; }

        public string FileUNCPath { get; set; }

        public Int64 DiskSerialNumber { get; set; }

        public DateTime CreationDateTime { get; set; }

        public Int64 FileSize { get; set; }

        public string Checksum { get; set; }
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// ID and ObjectID are unboxed with a direct (int) cast, so those columns must hold Int32
        /// values or InvalidCastException is thrown. Columns not checked against DBNull below must
        /// be non-null: Convert.ToInt64 and Convert.ToDateTime throw on DBNull, while the
        /// ToString() reads turn DBNull into an empty string. Type and format codes are read as
        /// bytes and cast straight to the enums.
        /// </summary>
        public static MtsAttachment CreateFromRow(DataRow row)
        {
            var attachment = new MtsAttachment
            {
                ID = (int)row["ID"],
                GUID = row["GUID"].ToString(),
                ObjectID = (int)row["ObjectID"],
                Name = row["Name"].ToString(),
                Type = (CasObjectType)Convert.ToByte(row["AssetType"]),
                Format = (CasFormat)Convert.ToByte(row["AssetFormat"]),
                FileLocalPath = row["FileLocalPath"].ToString(),
                FileUNCPath = row["FileUNCPath"].ToString(),
                DiskSerialNumber = Convert.ToInt64(row["DiskSerialNumber"]),
                CreationDateTime = Convert.ToDateTime(row["CreationDateTime"]),
                FileSize = 0L
            };

            // FileSize, Tag, Thumbnail and Checksum may be NULL in the row; FileSize then stays 0
            // and the others stay null.
            if (row["FileSize"] != DBNull.Value)
                attachment.FileSize = Convert.ToInt64(row["FileSize"]);

            if (row["Tag"] != DBNull.Value)
                attachment.Tag = row["Tag"].ToString();

            if (row["Thumbnail"] != DBNull.Value)
            {
                // A non-null value that is not a byte array is ignored, leaving Thumbnail null.
                byte[] thumbnailBuffer = row["Thumbnail"] as byte[];

                if (thumbnailBuffer != null)
                {
                    attachment.Thumbnail = new CasThumbnail(thumbnailBuffer);
                }
            }
            if (row["Checksum"] != DBNull.Value)
                attachment.Checksum = Convert.ToString(row["Checksum"]);

            return attachment;
        }

        /// <summary>
        /// For checking file existence, FileInfo creates a StreamReader. Reading file via shared server creates memory leaks. 
        /// So we change path of the file using it server IP 
        /// </summary>
        /// <param name="attachment"></param>
        /// <param name="project"></param>
        public static void ReplacePathsWithIP(MtsAttachment attachment, CasArchiveProject project)
        {
            var diskId = attachment.DiskSerialNumber;
            // The disk is looked up by the attachment's serial number among the project's archive
            // servers; an unknown disk leaves both paths unchanged.
            var myDisk = project.ArchiveServerList.GetDiskBySerialNumber(diskId);

            if (myDisk != null)
            {
                // The host is the owner server's connection AlternativeIP when the server has a
                // connection, otherwise the server's own IP. Network disks override this with the
                // disk's OnwerIP.
                string ip = myDisk.OwnerServer.OwnerConnection != null
                    ? myDisk.OwnerServer.OwnerConnection.AlternativeIP
                    : myDisk.OwnerServer.IP;

                if (myDisk.Type == MtsDiskType.Network)
                    ip = myDisk.OnwerIP;

                // A serial number of zero or below leaves the paths untouched even when a disk was
                // found. For a disabled disk both paths are cleared, so GetOneOfPath then returns
                // null.
                if (diskId > 0)
                {
                    if (myDisk.State == MtsDiskState.Disable)
                    {
                        attachment.FileUNCPath = null;
                        attachment.FileLocalPath = null;

                        return;
                    }

                    // Everything before the first backslash at or after index 2 is replaced by two
                    // backslashes and the IP, so \\HOST\share\clip.mxf with IP X becomes
                    // \\X\share\clip.mxf. FileUNCPath must be non-null and contain a backslash
                    // after its first two characters, otherwise IndexOf or Substring throws.
                    var sb = new System.Text.StringBuilder(5);
                    sb.Append("\\\\");
                    sb.Append(ip);
                    var tempStr = attachment.FileUNCPath;
                    sb.Append(tempStr.Substring(tempStr.IndexOf("\\", 2)));
                    attachment.FileUNCPath = sb.ToString();

                    // On network disks the local path is set to the same rewritten UNC path.
                    if (myDisk.Type == MtsDiskType.Network)
                        attachment.FileLocalPath = attachment.FileUNCPath;
                }
            }
        }

        /// <summary>
        /// The UNC path wins over the local path. Each is returned only if it is non-empty and
        /// File.Exists finds it; null means neither is reachable.
        /// </summary>
        public string GetOneOfPath()
        {
            if (!string.IsNullOrEmpty(FileUNCPath) && File.Exists(FileUNCPath))
                return FileUNCPath;

            if (!string.IsNullOrEmpty(FileLocalPath) && File.Exists(FileLocalPath))
                return FileLocalPath;

            return null;
        }

        #endregion Public Methods

        #region Equality Members
        /// <summary>
        /// Matches on ID and ObjectID alone, so GUID, paths and name play no part; GetHashCode uses
        /// the same two values, keeping equal objects on equal hashes.
        /// </summary>
        public bool Equals(MtsAttachment other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return other.ID == ID && other.ObjectID == ObjectID;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // This is an exact type check, so an instance of a subclass never equals an
            // MtsAttachment through this overload.
            if (obj.GetType() != typeof(MtsAttachment))
                return false;

            return Equals((MtsAttachment)obj);
        }
        /// <summary>
        /// Multiplication binds tighter than XOR, so ID 2 and ObjectID 5 give 794 ^ 5 = 799.
        /// </summary>
        public override int GetHashCode()
        {
            return ID * 397 ^ ObjectID;
        }
        #endregion


        /// <summary>
        /// A missing Tag still prints the parentheses, for example "Clip ()". Without a Name the
        /// type name is returned.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Name))
                return Name + " (" + Tag + ")";

            return base.ToString();
        }
    }

    public class MtsAttachmentList : List<MtsAttachment>
    {
        private readonly CasObject m_OwnerObject;
        public MtsAttachmentList(CasObject ownerObject)
        {
            m_OwnerObject = ownerObject;
        }

        /// <summary>
        /// Returns the first attachment with the given ID, or null when none matches.
        /// </summary>
        public MtsAttachment Find(int id)
        {
            return this.FirstOrDefault(x => x.ID == id);
        }

        /// <summary>
        /// Does nothing when the owner object has no project. Otherwise each attachment is added or
        /// updated in the project database. The owner's metadata is reloaded when it is absent or
        /// holds fewer than seven items, and a modification entry is then added. The owner object
        /// given to the constructor must be non-null, since this method dereferences it.
        /// </summary>
        public void Save()
        {
            if (m_OwnerObject.OwnerProject != null)
            {
                foreach (var attachment in this)
                    m_OwnerObject.OwnerProject.Database.ObjectAttachmentAddOrUpdate(attachment);

                // sync metadata
                if (m_OwnerObject.Metadata == null || m_OwnerObject.Metadata.Items.Count < 7)
                    m_OwnerObject.LoadMetadata();

                m_OwnerObject.Metadata.AddModificationMetadata();
            }
        }
    }

    /// <summary>
    /// Carries a count and a total size as plain values; nothing here computes them.
    /// </summary>
    public class MtsAttachmentsProjectSummary
    {
        public MtsAttachmentsProjectSummary(int totalCount, long totalSize)
        {
            TotalCount = totalCount;
            TotalSize = totalSize;
        }

        public int TotalCount { get; set; }
        public long TotalSize { get; set; }
    }

}
