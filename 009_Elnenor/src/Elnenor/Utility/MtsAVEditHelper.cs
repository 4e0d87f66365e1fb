using System;
using System.Collections.Generic;
using Elnenor.Library;
using Elnenor.Library.Enums;

namespace Elnenor.Utility
{
    /// <summary>
    /// Why a set of assets can't be joined, and which asset (by name) is the cause when one is.
    /// </summary>
    public class AVEditException : Exception
    {
        public AVEditException(AVEditExceptionType exceptionType, string asset)
            : base(exceptionType.ToString() + (asset == null ? "" : ": " + asset))
        {
            ExceptionType = exceptionType;
            Asset = asset;
        }

        public AVEditExceptionType ExceptionType { get; private set; }
        public string Asset { get; private set; }
    }

    /// <summary>
    /// Checks that assets can be joined into one file and gives the pieces of the join.
    /// </summary>
    public static class MtsAVEditHelper
    {
        private static readonly CasFormat[] JoinableFormats = { CasFormat.MPG, CasFormat.MXF, CasFormat.MP4, CasFormat.QT, CasFormat.AVI, CasFormat.H264 };

        /// <summary>
        /// The format the assets share. Throws AVEditException when the user lacks the right on
        /// one of them, one's format can't be joined, or their formats differ.
        /// </summary>
        public static CasFormat Validate(CasObjectCollection objList, CasPermissionType permission)
        {
            if (objList == null || objList.Count == 0)
                throw new AVEditException(AVEditExceptionType.None, null);
            CasFormat format = CasFormat.Unknown;
            foreach (CasObject obj in objList)
            {
                if (obj.OwnerProject.Authenticate(new CasAuthenticateParam(obj, permission, true, false, false)) < 1)
                    throw new AVEditException(AVEditExceptionType.NoPermission, obj.ObjectName);
                if (Array.IndexOf(JoinableFormats, obj.AssetFormat) < 0)
                    throw new AVEditException(AVEditExceptionType.UnsupportedFileFormat, obj.ObjectName);
                if (format == CasFormat.Unknown)
                    format = obj.AssetFormat;
                else if (format != obj.AssetFormat)
                    throw new AVEditException(format == CasFormat.MXF || obj.AssetFormat == CasFormat.MXF ? AVEditExceptionType.MixMXFFormat : AVEditExceptionType.MixFormat, obj.ObjectName);
            }
            return format;
        }

        /// <summary>
        /// One piece for each asset, in order: its file, frame rate and its marked part (the whole
        /// file when it has no marks), after Validate.
        /// </summary>
        public static List<AVJoinItem> GetJoinList(CasObjectCollection objList, CasPermissionType permission, CasFormat format)
        {
            Validate(objList, permission);
            List<AVJoinItem> list = new List<AVJoinItem>(objList.Count);
            foreach (CasObject obj in objList)
            {
                if (obj.Metadata == null)
                    obj.LoadMetadata();
                AVJoinItem item = new AVJoinItem();
                item.SourcePath = obj.Metadata.GetFullPath();
                item.FrameRate = obj.Metadata.GetDouble(CFields.Elnenor_Media_Video_FrameRate);
                CasTimeCode markIn = obj.Metadata.GetTimeCode(CFields.Elnenor_Media_MarkIn);
                CasTimeCode markOut = obj.Metadata.GetTimeCode(CFields.Elnenor_Media_MarkOut);
                CasTimeCode duration = obj.Metadata.GetTimeCode(CFields.Elnenor_Media_Duration);
                item.IN = markIn == null ? 0 : markIn.TotalSeconds;
                item.OUT = markOut != null ? markOut.TotalSeconds : duration == null ? 0 : duration.TotalSeconds;
                list.Add(item);
            }
            return list;
        }
    }
}
