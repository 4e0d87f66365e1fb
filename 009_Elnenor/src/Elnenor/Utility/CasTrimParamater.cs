using System;
using System.IO;
using Elnenor.Library;
using Elnenor.Library.Enums;

namespace Elnenor.Utility
{
    /// <summary>
    /// One trim: the source and target, the in and out points and what the new asset takes from
    /// the source asset. In and Out are the points in seconds, as the trimmers take them.
    /// </summary>
    [Serializable]
    public class CasTrimParamater
    {
        public string SourcePath;
        public string DestinationPath;
        public string SourceLocalPath;
        public string SrcExtension;
        public string DestExtension;

        public CasTimeCode MarkIn;
        public CasTimeCode MarkOut;
        public CasTimeCode StartTime;
        public double FrameRate;
        public bool IsDropFrame;

        /// <summary>
        /// First and last frame index, when an image sequence is trimmed.
        /// </summary>
        public int SeqIN;
        public int SeqOUT;

        public CasFormat SourceAssetFormat;
        public CasObjectType SourceAssetType;
        public CasFormat ProxyAssetFormat;
        public CasObjectType ProxyAssetType;

        /// <summary>
        /// The source asset; the trim manager reloads it by ObjectID when it is not set.
        /// </summary>
        [NonSerialized]
        public CasObject Object;
        public int ObjectID;
        public int ParentObjID;
        public string ObjectName;
        public string ProjectGUID;

        /// <summary>
        /// When set, the trim manager saves the trimmed file as a new asset beside the source.
        /// </summary>
        public bool CreateAsset;
        public string Message;
        public CasMasError ErrorCode;

        public double In
        {
            get { return MarkIn == null ? 0 : MarkIn.TotalSeconds; }
        }

        public double Out
        {
            get { return MarkOut == null ? 0 : MarkOut.TotalSeconds; }
        }

        /// <summary>
        /// The trim of an asset's file (or of its proxy) at its mark or master points; null when
        /// nothing is to be trimmed or the asset lacks the points.
        /// </summary>
        public static CasTrimParamater CreateFromAsset(CasObject asset, MtsTrimMode mode, bool forSourceFile)
        {
            if (asset == null || mode == MtsTrimMode.NoTrim)
                return null;

            bool mark = mode == MtsTrimMode.MarkInOut;
            CasTimeCode markIn = asset.Metadata.GetTimeCode(mark ? CFields.Elnenor_Media_MarkIn : CFields.Elnenor_Media_MasterIn);
            CasTimeCode markOut = asset.Metadata.GetTimeCode(mark ? CFields.Elnenor_Media_MarkOut : CFields.Elnenor_Media_MasterOut);
            if (markIn == null || markOut == null)
                return null;

            CasTrimParamater param = new CasTrimParamater();
            param.MarkIn = markIn;
            param.MarkOut = markOut;
            param.FrameRate = asset.Metadata.GetDouble(forSourceFile ? CFields.Elnenor_Media_Video_FrameRate : CFields.Elnenor_Media_Proxy_FrameRate);
            if (forSourceFile)
                asset.Metadata.GetOneOfPath(ref param.SourcePath);
            else
                param.SourcePath = asset.Metadata.GetString(CFields.Elnenor_Media_Proxy_Path);
            param.SrcExtension = Path.GetExtension(param.SourcePath);
            param.DestExtension = param.SrcExtension;
            param.StartTime = asset.Metadata.GetTimeCode(CFields.Elnenor_Media_StartTimeCode);
            param.SourceAssetFormat = asset.AssetFormat;
            param.SourceAssetType = asset.AssetType;
            param.Object = asset;
            param.ObjectID = asset.ObjectID;
            param.ObjectName = asset.ObjectName;
            return param;
        }
    }
}
