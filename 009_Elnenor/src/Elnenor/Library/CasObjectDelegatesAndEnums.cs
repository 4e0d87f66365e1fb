using System;
using System.IO;
using System.Linq;
using Elnenor.Servers;
using System.Windows.Forms;
using System.Xml.Serialization;
using Elnenor.Utility;
using System.Diagnostics.Contracts;
#pragma warning disable 1591


namespace Elnenor.Library
{
    #region Delegates

    public delegate void CasObjectHandler(CasObject obj);

    public delegate void CasObjectsHandler(CasObjectCollection objList);

    public delegate void CasObjectDeleteFromArchiveHandler(CasObject obj, CasArchiveJob job);

    #endregion

    #region Struct

    /// <summary>
    /// Used to identify csf 
    /// </summary>
    [Serializable]
    public struct CasBrowser
    {
        // Type e.g. webdav|file|facebook
        public string Type;

        // Path
        public string Fullpath;
    }

    #endregion

    #region DragDrop Event Arguments

    /// <summary>
    /// Carries where a drag started, what kind of object was dragged, and an untyped payload that
    /// must be cast according to DraggedObject.
    /// </summary>
    public struct CasDragDropData
    {
        #region Public Properties

        public Enums.CasDragSource Source;

        public Enums.CasDraggedObject DraggedObject;

        public Object Data;

        #endregion
    }

    #endregion

    #region Enums

    /// <summary>
    /// The explicit int values keep the numbers stable if the target is stored as an int.
    /// </summary>
    public enum ChecksumTarget : int
    {
        AssetSourceFile=0,
        AssetProxy = 1,
        Attachment = 2
    }

    public enum Gender
    {
        Unknown, Male, Female
    }

    /// <summary>
    /// Indicates the file issues of a CasObject object.
    /// </summary>
    public enum FileIssueReason
    {
        /// <summary>
        /// None comes first, so a default value means no file issue.
        /// </summary>
        None,
        NotExist,
        FileSize,
        Hash,
    }

    #endregion
}

namespace PridaRex.Classes.Bussines_Objects
{
    /// <summary>
    /// Deleted is negative, so a check such as state &gt;= 0 matches only Present and InTrash.
    /// </summary>
    public enum AssetState : int
    {
        /// <summary>
        /// Asset is removed from database and all file copies are unpublished
        /// </summary>
        Deleted = -1,
        Present = 0,
        /// <summary>
        /// All file copies are unpublished
        /// </summary>
        InTrash = 1
    }
}
