// Stand-in for the Leadtools imaging toolkit as 009's MtsLEADTagConverter uses it: the comment
// (metadata) types it probes, read from a file's EXIF tags (System.Drawing property items) and
// IPTC records (a JPEG's APP13 block), and the file's image information.
using System;
using System.Collections.Generic;

namespace Leadtools
{
    /// <summary>The image comments (EXIF tags and IPTC records) that can be read.</summary>
    public enum RasterCommentMetadataType
    {
        ExifArtist = 0,
        ImageCopyright = 1,
        ImageImageDesc = 3,
        ImageEquipMake = 5,
        ImageEquipModel = 6,
        ImageSoftwareUsed = 9,
        ExifExifVersion = 21,
        ExifDateTimeOriginal = 22,
        ExifDateTimeDigitized = 23,
        ExifShutterSpeed = 24,
        ExifAperture = 25,
        ExifBrightness = 26,
        ExifExposureBias = 27,
        ExifMaxAperture = 28,
        ExifSubjectDistance = 29,
        ExifMeteringMode = 30,
        ExifLightSource = 31,
        ExifFlash = 32,
        ExifFocalLength = 33,
        ExifExposureTime = 34,
        ExifFNumber = 35,
        ExifUserComment = 37,
        ExifDateTimeSubSecTime = 38,
        ExifDateTimeSubSecOriginal = 39,
        ExifDateTimeSubSecDigitized = 40,
        GpsVersionID = 41,
        GpsLatitudeRef = 42,
        GpsLatitude = 43,
        GpsLongitudeRef = 44,
        GpsLongitude = 45,
        GpsTimeStamp = 48,
        GpsMapDatum = 59,
        ExifFlashpixVersion = 158,
        ExifColorSpace = 159,
        ExifExposureProgram = 160,
        ExifSpectSensitivity = 161,
        ExifISOSpeedRatings = 162,
        ExifOECF = 163,
        ExifRelatedAudioFile = 164,
        ExifFlashEnergy = 165,
        ExifSFR = 166,
        ExifFocalPlaneXResolution = 167,
        ExifFocalPlaneYResolution = 168,
        ExifSubjectLocation = 169,
        ExifExposureIndex = 170,
        ExifSensingMethod = 171,
        ExifFileSource = 172,
        ExifSceneType = 173,
        ExifCFAPattern = 174,
        IptcObjectType = 182,
        IptcObjectAttribute = 183,
        IptcObjectName = 184,
        IptcEditStatus = 185,
        IptcEditorialUpdate = 186,
        IptcUrgency = 187,
        IptcSubject = 188,
        IptcCategory = 189,
        IptcSuppCategory = 190,
        IptcFixtureId = 191,
        IptcKeywords = 192,
        IptcLocationCode = 193,
        IptcLocationName = 194,
        IptcReleaseDate = 195,
        IptcReleaseTime = 196,
        IptcExpirationDate = 197,
        IptcExpirationTime = 198,
        IptcSpecialInstructions = 199,
        IptcActionAdvised = 200,
        IptcReferenceService = 201,
        IptcReferenceDate = 202,
        IptcReferenceNumber = 203,
        IptcDateCreated = 204,
        IptcDigitizationDate = 206,
        IptcDigitizationTime = 207,
        IptcProgram = 208,
        IptcProgramVersion = 209,
        IptcObjectCycle = 210,
        IptcByline = 211,
        IptcBylineTitle = 212,
        IptcCity = 213,
        IptcSubLocation = 214,
        IptcProvinceState = 215,
        IptcCountryCode = 216,
        IptcCountryName = 217,
        IptcTransmissionReference = 218,
        IptcHeadline = 219,
        IptcCredit = 220,
        IptcSource = 221,
        IptcCopyright = 222,
        IptcContact = 223,
        IptcCaption = 224,
        IptcWriter = 225,
        IptcLanguage = 226,
        ExifSubjectArea = 227,
        ExifCustomRenderer = 228,
        ExifExposureMode = 229,
        ExifWhiteBalance = 230,
        ExifDigitalZoomRatio = 231,
        ExifFocalLengthIn35mmFilm = 232,
        ExifSceneCaptureType = 233,
        ExifGainControl = 234,
        ExifContrast = 235,
        ExifSaturation = 236,
        ExifSharpness = 237,
        ExifDeviceSettingDescription = 238,
        ExifSubjectDistanceRange = 239,
        ExifImageUniqueID = 240,
        ExifFocalPlaneResUnit = 245,
    }

    public enum RasterCommentMetadataDataType
    {
        RM_COMMENT_METADATA_BYTE,
        RM_COMMENT_METADATA_ASCII,
        RM_COMMENT_METADATA_SHORT,
        RM_COMMENT_METADATA_LONG,
        RM_COMMENT_METADATA_RATIONAL,
        RM_COMMENT_METADATA_URATIONAL
    }

    public struct RasterMetadataRational
    {
        public int Numerator;
        public int Denominator;
    }

    public struct RasterMetadataURational
    {
        public uint Numerator;
        public uint Denominator;
    }

    /// <summary>One comment of an image: its type, data type and raw (little-endian) data.</summary>
    public class RasterCommentMetadata
    {
        private readonly byte[] m_Data;

        public RasterCommentMetadata(RasterCommentMetadataType type, RasterCommentMetadataDataType dataType, byte[] data)
        {
            Type = type;
            DataType = dataType;
            m_Data = data ?? new byte[0];
        }

        public RasterCommentMetadataType Type { get; private set; }
        public RasterCommentMetadataDataType DataType { get; private set; }

        public byte[] GetData() { return (byte[])m_Data.Clone(); }

        public byte[] ToByte() { return GetData(); }

        public short[] ToInt16()
        {
            short[] values = new short[m_Data.Length / 2];
            for (int i = 0; i < values.Length; i++)
                values[i] = BitConverter.ToInt16(m_Data, i * 2);
            return values;
        }

        public RasterMetadataRational[] ToRational()
        {
            RasterMetadataRational[] values = new RasterMetadataRational[m_Data.Length / 8];
            for (int i = 0; i < values.Length; i++)
            {
                values[i].Numerator = BitConverter.ToInt32(m_Data, i * 8);
                values[i].Denominator = BitConverter.ToInt32(m_Data, i * 8 + 4);
            }
            return values;
        }

        public RasterMetadataURational[] ToURational()
        {
            RasterMetadataURational[] values = new RasterMetadataURational[m_Data.Length / 8];
            for (int i = 0; i < values.Length; i++)
            {
                values[i].Numerator = BitConverter.ToUInt32(m_Data, i * 8);
                values[i].Denominator = BitConverter.ToUInt32(m_Data, i * 8 + 4);
            }
            return values;
        }
    }

    /// <summary>An image with the comments kept with it.</summary>
    public class RasterImage
    {
        /// <summary>
        /// This stub's image holds no pixels, only its comments; the toolkit's RasterImage is built
        /// with a size and pixel format and carries its bitmap.
        /// </summary>
        public RasterImage()
        {
            Comments = new List<RasterCommentMetadata>();
        }

        public List<RasterCommentMetadata> Comments { get; private set; }
    }

    /// <summary>Where each comment type is read from: an EXIF tag or an IPTC (record 2) dataset.</summary>
    internal static class CommentSources
    {
        public static readonly Dictionary<RasterCommentMetadataType, int> ExifTags = new Dictionary<RasterCommentMetadataType, int>
        {
            { RasterCommentMetadataType.ExifArtist, 315 },
            { RasterCommentMetadataType.ImageCopyright, 33432 },
            { RasterCommentMetadataType.ImageImageDesc, 270 },
            { RasterCommentMetadataType.ImageEquipMake, 271 },
            { RasterCommentMetadataType.ImageEquipModel, 272 },
            { RasterCommentMetadataType.ImageSoftwareUsed, 305 },
            { RasterCommentMetadataType.ExifExifVersion, 36864 },
            { RasterCommentMetadataType.ExifDateTimeOriginal, 36867 },
            { RasterCommentMetadataType.ExifDateTimeDigitized, 36868 },
            { RasterCommentMetadataType.ExifShutterSpeed, 37377 },
            { RasterCommentMetadataType.ExifAperture, 37378 },
            { RasterCommentMetadataType.ExifBrightness, 37379 },
            { RasterCommentMetadataType.ExifExposureBias, 37380 },
            { RasterCommentMetadataType.ExifMaxAperture, 37381 },
            { RasterCommentMetadataType.ExifSubjectDistance, 37382 },
            { RasterCommentMetadataType.ExifMeteringMode, 37383 },
            { RasterCommentMetadataType.ExifLightSource, 37384 },
            { RasterCommentMetadataType.ExifFlash, 37385 },
            { RasterCommentMetadataType.ExifFocalLength, 37386 },
            { RasterCommentMetadataType.ExifExposureTime, 33434 },
            { RasterCommentMetadataType.ExifFNumber, 33437 },
            { RasterCommentMetadataType.ExifUserComment, 1486 },
            { RasterCommentMetadataType.ExifDateTimeSubSecTime, 37520 },
            { RasterCommentMetadataType.ExifDateTimeSubSecOriginal, 37521 },
            { RasterCommentMetadataType.ExifDateTimeSubSecDigitized, 37522 },
            { RasterCommentMetadataType.GpsVersionID, 0 },
            { RasterCommentMetadataType.GpsLatitudeRef, 1 },
            { RasterCommentMetadataType.GpsLatitude, 2 },
            { RasterCommentMetadataType.GpsLongitudeRef, 3 },
            { RasterCommentMetadataType.GpsLongitude, 4 },
            { RasterCommentMetadataType.GpsTimeStamp, 7 },
            { RasterCommentMetadataType.GpsMapDatum, 18 },
            { RasterCommentMetadataType.ExifFlashpixVersion, 40960 },
            { RasterCommentMetadataType.ExifColorSpace, 40961 },
            { RasterCommentMetadataType.ExifExposureProgram, 34850 },
            { RasterCommentMetadataType.ExifSpectSensitivity, 34852 },
            { RasterCommentMetadataType.ExifISOSpeedRatings, 34855 },
            { RasterCommentMetadataType.ExifOECF, 34856 },
            { RasterCommentMetadataType.ExifRelatedAudioFile, 40964 },
            { RasterCommentMetadataType.ExifFlashEnergy, 41483 },
            { RasterCommentMetadataType.ExifSFR, 41484 },
            { RasterCommentMetadataType.ExifFocalPlaneXResolution, 41486 },
            { RasterCommentMetadataType.ExifFocalPlaneYResolution, 41487 },
            { RasterCommentMetadataType.ExifSubjectLocation, 41492 },
            { RasterCommentMetadataType.ExifExposureIndex, 41493 },
            { RasterCommentMetadataType.ExifSensingMethod, 41495 },
            { RasterCommentMetadataType.ExifFileSource, 41728 },
            { RasterCommentMetadataType.ExifSceneType, 41729 },
            { RasterCommentMetadataType.ExifCFAPattern, 41730 },
            { RasterCommentMetadataType.ExifSubjectArea, 37396 },
            { RasterCommentMetadataType.ExifCustomRenderer, 41985 },
            { RasterCommentMetadataType.ExifExposureMode, 41986 },
            { RasterCommentMetadataType.ExifWhiteBalance, 41987 },
            { RasterCommentMetadataType.ExifDigitalZoomRatio, 41988 },
            { RasterCommentMetadataType.ExifFocalLengthIn35mmFilm, 41989 },
            { RasterCommentMetadataType.ExifSceneCaptureType, 41990 },
            { RasterCommentMetadataType.ExifGainControl, 41991 },
            { RasterCommentMetadataType.ExifContrast, 41992 },
            { RasterCommentMetadataType.ExifSaturation, 41993 },
            { RasterCommentMetadataType.ExifSharpness, 41994 },
            { RasterCommentMetadataType.ExifDeviceSettingDescription, 41995 },
            { RasterCommentMetadataType.ExifSubjectDistanceRange, 41996 },
            { RasterCommentMetadataType.ExifImageUniqueID, 42016 },
            { RasterCommentMetadataType.ExifFocalPlaneResUnit, 41488 },
        };

        public static readonly Dictionary<RasterCommentMetadataType, int> IptcDatasets = new Dictionary<RasterCommentMetadataType, int>
        {
            { RasterCommentMetadataType.IptcObjectType, 3 },
            { RasterCommentMetadataType.IptcObjectAttribute, 4 },
            { RasterCommentMetadataType.IptcObjectName, 5 },
            { RasterCommentMetadataType.IptcEditStatus, 7 },
            { RasterCommentMetadataType.IptcEditorialUpdate, 8 },
            { RasterCommentMetadataType.IptcUrgency, 10 },
            { RasterCommentMetadataType.IptcSubject, 12 },
            { RasterCommentMetadataType.IptcCategory, 15 },
            { RasterCommentMetadataType.IptcSuppCategory, 20 },
            { RasterCommentMetadataType.IptcFixtureId, 22 },
            { RasterCommentMetadataType.IptcKeywords, 25 },
            { RasterCommentMetadataType.IptcLocationCode, 26 },
            { RasterCommentMetadataType.IptcLocationName, 27 },
            { RasterCommentMetadataType.IptcReleaseDate, 30 },
            { RasterCommentMetadataType.IptcReleaseTime, 35 },
            { RasterCommentMetadataType.IptcExpirationDate, 37 },
            { RasterCommentMetadataType.IptcExpirationTime, 38 },
            { RasterCommentMetadataType.IptcSpecialInstructions, 40 },
            { RasterCommentMetadataType.IptcActionAdvised, 42 },
            { RasterCommentMetadataType.IptcReferenceService, 45 },
            { RasterCommentMetadataType.IptcReferenceDate, 47 },
            { RasterCommentMetadataType.IptcReferenceNumber, 50 },
            { RasterCommentMetadataType.IptcDateCreated, 55 },
            { RasterCommentMetadataType.IptcDigitizationDate, 62 },
            { RasterCommentMetadataType.IptcDigitizationTime, 63 },
            { RasterCommentMetadataType.IptcProgram, 65 },
            { RasterCommentMetadataType.IptcProgramVersion, 70 },
            { RasterCommentMetadataType.IptcObjectCycle, 75 },
            { RasterCommentMetadataType.IptcByline, 80 },
            { RasterCommentMetadataType.IptcBylineTitle, 85 },
            { RasterCommentMetadataType.IptcCity, 90 },
            { RasterCommentMetadataType.IptcSubLocation, 92 },
            { RasterCommentMetadataType.IptcProvinceState, 95 },
            { RasterCommentMetadataType.IptcCountryCode, 100 },
            { RasterCommentMetadataType.IptcCountryName, 101 },
            { RasterCommentMetadataType.IptcTransmissionReference, 103 },
            { RasterCommentMetadataType.IptcHeadline, 105 },
            { RasterCommentMetadataType.IptcCredit, 110 },
            { RasterCommentMetadataType.IptcSource, 115 },
            { RasterCommentMetadataType.IptcCopyright, 116 },
            { RasterCommentMetadataType.IptcContact, 118 },
            { RasterCommentMetadataType.IptcCaption, 120 },
            { RasterCommentMetadataType.IptcWriter, 122 },
            { RasterCommentMetadataType.IptcLanguage, 135 },
        };
    }
}
