/*
 * Defines the integer ids of metadata fields as compile-time constants, grouped by name prefix
 * into blocks such as general, file, content, media, proxy, archive, asset, request, image-tag,
 * IPTC, news, playout and sync. It also maps external image property ids onto a subset of those
 * field ids. The class holds no mutable state beyond one static lookup table and needs no call
 * order. Its only runtime logic is ConvertPropIdToFieldID, which scans that table row by row and
 * returns the mapped field id, or 0 when there is none. No constant declared here equals 0, so
 * callers can read a 0 result as "no field".
 */
using Elnenor.MAM;

namespace Elnenor.Library
{
    /// <summary>
    /// Static, so it is never instantiated. Every id is a const, which C# inlines into each
    /// referencing assembly at compile time. If a number changes, callers in other assemblies keep
    /// the old value until they are rebuilt. Numbering does not follow declaration order: blocks
    /// are interleaved across ranges, so always look up a constant's value instead of inferring it
    /// from its neighbours.
    /// </summary>
    public static class CFields
    {
        /// <summary>
        /// These three ids are declared before the group ids and in the order 1215, 1213, 1214.
        /// Numerically they sit between Elnenor_Rights_CopyrightOwner (1197) and
        /// Elnenor_EXIF_Artist (1220), away from the other Elnenor_Media_ ids in the 1071 to 1147
        /// range.
        /// </summary>
        public const int Elnenor_Media_IsActive = 1215;
        public const int Elnenor_Media_AudioInfo = 1213;
        public const int Elnenor_Media_VideoInfo = 1214;

        /// <summary>
        /// Group ids (FIELDS, Elnenor, Elnenor_File, Elnenor_Archive, Elnenor_Asset and others)
        /// are ordinary values in the same number space as the leaf field ids, so they cannot share
        /// a value with any field.
        /// </summary>
        public const int FIELDS = 1000;			
		/// <summary>
		/// ImportedFields is 1006, inside the 1000 to 1008 run formed by FIELDS, Elnenor and
		/// Elnenor_General, not in a range of its own.
		/// </summary>
		public const int ImportedFields = 1006;			
		/// <summary>
		/// Elnenor (1001) is the group id one above FIELDS (1000). Elnenor_General (1007) and
		/// Elnenor_System (1021) are sub-group ids in the same numeric space as the leaf fields
		/// that follow.
		/// </summary>
		public const int Elnenor = 1001;			
		public const int Elnenor_General = 1007;
        public const int Elnenor_System = 1021;
        /// <summary>
        /// The general leaf ids run from 1008 upward roughly in declaration order. The exceptions
        /// are the time and deleted-date fields, which are numbered far outside this run.
        /// </summary>
        public const int Elnenor_AssetID = 1008;
        public const int Elnenor_Name = 1009;		
		public const int Elnenor_CreatedDate = 1010;
		/// <summary>
		/// Creation and modification each use two ids, a date (1010, 1011) and a separate time
		/// (2100, 2101). A date and its time of day are therefore stored under different field ids,
		/// and code that needs both must read both.
		/// </summary>
		public const int Elnenor_CreatedTime = 2100;
		public const int Elnenor_ModifiedDate = 1011;
		public const int Elnenor_ModifiedTime = 2101;		
		/// <summary>
		/// Elnenor_DeletedDate is 3151, numerically next to Elnenor_Asset_SuspiciousCharacterCount
		/// (3150) rather than to the other date ids in the 1010s.
		/// </summary>
		public const int Elnenor_DeletedDate = 3151;		
		/// <summary>
		/// CreatedBy and ModifiedBy (1012, 1013) are distinct from Elnenor_File_ModifiedBy (1035),
		/// Elnenor_News_CreatedBy / Elnenor_News_ModifiedBy (2560, 2561) and Elnenor_ModifiedOsUser
		/// (4600). Each of these is its own id.
		/// </summary>
		public const int Elnenor_CreatedBy = 1012;
		public const int Elnenor_ModifiedBy = 1013;
		public const int Elnenor_AssetModified = 1014;
		public const int Elnenor_AssetVersion = 1015;
		public const int Elnenor_Rating = 1016;			
		/// <summary>
		/// Elnenor_PCName (1017) and Elnenor_OSUser (1020) are separate ids from
		/// Elnenor_ModifiedComputer (4601) and Elnenor_ModifiedOsUser (4600), declared further
		/// down.
		/// </summary>
		public const int Elnenor_PCName = 1017;		
		public const int Elnenor_ViewCount = 1018;
        /// <summary>
        /// Elnenor_LastWatchTime is declared after ViewCount but numbered 1023. It fills the slot
        /// after Elnenor_System (1021) and Elnenor_System_LockViewer (1022), which are declared
        /// elsewhere in this run.
        /// </summary>
        public const int Elnenor_LastWatchTime = 1023;
		public const int Elnenor_DefaultFolderPath = 1019;
        public const int Elnenor_OSUser = 1020;
        public const int Elnenor_System_LockViewer = 1022;
        public const int Elnenor_Creator_IP_Address = 1024;
        /// <summary>
        /// The list-valued ids MarkPoints, AudioCensors and VideoCensors continue the general run
        /// at 1025 to 1027, ahead of the file block at 1028.
        /// </summary>
        public const int Elnenor_Media_MarkPoints = 1025;
		public const int Elnenor_Media_AudioCensors = 1026;
		public const int Elnenor_Media_VideoCensors = 1027;
        /// <summary>
        /// Detail ids for mark points occupy 1925 to 1932. EncryptionKey, HasMarkers and
        /// IsEncrypted (1933 to 1935) continue the same run without a MarkPoint-style name, so a
        /// new detail id here must skip 1933 to 1935.
        /// </summary>
        public const int Elnenor_Media_MarkPointType = 1925;
        public const int Elnenor_Media_TimeCode = 1926;
        public const int Elnenor_Media_Description = 1927;
        public const int Elnenor_Media_ExtraDescription = 1928;
        public const int Elnenor_Media_DateAdded = 1929;
        public const int Elnenor_Media_MarkGUID = 1930;
        public const int Elnenor_Media_MarkPairID = 1931;
        public const int Elnenor_Media_MarkerTimeCodeOut = 1932;
        public const int Elnenor_Media_EncryptionKey = 1933;
        public const int Elnenor_Media_HasMarkers = 1934;
        public const int Elnenor_Media_IsEncrypted = 1935;

        /// <summary>
        /// The file group id is 1028 and its children run 1029 to 1040. Elnenor_File_DynamicPath
        /// (2030) and Elnenor_File_CheckSum (2042, declared further down) are file fields numbered
        /// inside the 2000 asset/archive range.
        /// </summary>
        public const int Elnenor_File = 1028;
		public const int Elnenor_File_Name = 1029;
		public const int Elnenor_File_CreatedDate = 1030;
		public const int Elnenor_File_ModifiedDate = 1031;
		public const int Elnenor_File_Size = 1032;
		/// <summary>
		/// Elnenor_File_Path and Elnenor_File_LocalPath are two ids. The proxy, web proxy, video
		/// index and double-copy blocks repeat the same Path/LocalPath pairing with their own
		/// numbers.
		/// </summary>
		public const int Elnenor_File_Path = 1033;
		public const int Elnenor_File_LocalPath = 1034;
		public const int Elnenor_File_ModifiedBy = 1035;
		public const int Elnenor_File_Type = 1036;
		public const int Elnenor_File_Owner = 1037;
		public const int Elnenor_File_Author = 1038;
		public const int Elnenor_File_Description = 1039;
		public const int Elnenor_File_FileVersion = 1040;
        /// <summary>
        /// 2030 lies between Elnenor_Archive_FileID (2029) and
        /// Elnenor_Archive_FormerFile_CreatedDate (2031), inside the archive numbering.
        /// </summary>
        public const int Elnenor_File_DynamicPath = 2030;

		/// <summary>
		/// Content text fields run 1042 to 1050 in declaration order. No Content group constant is
		/// declared alongside them.
		/// </summary>
		public const int Elnenor_Content_Title = 1042;
		public const int Elnenor_Content_Subject = 1043;
		public const int Elnenor_Content_Type = 1044;
		public const int Elnenor_Content_Language = 1045;
		public const int Elnenor_Content_Category = 1046;
		public const int Elnenor_Content_Comment = 1047;
		public const int Elnenor_Content_Context = 1048;
		public const int Elnenor_Content_Keywords = 1049;
		public const int Elnenor_Content_Remarks = 1050;

		/// <summary>
		/// The GL_ ids run 1052 to 1056 and continue the content numbering after the 1042 to 1050
		/// run.
		/// </summary>
		public const int Elnenor_Content_GL_Country = 1052;
		public const int Elnenor_Content_GL_City = 1053;
		public const int Elnenor_Content_GL_Town = 1054;
		public const int Elnenor_Content_GL_Zipcode = 1055;
		public const int Elnenor_Content_GL_Address = 1056;

		/// <summary>
		/// Elnenor_AssetPath (1059), Elnenor_Asset_Path (2005) and Elnenor_File_Path (1033) are
		/// three different ids despite the similar names.
		/// </summary>
		public const int Elnenor_GUID = 1058;		
		public const int Elnenor_AssetPath = 1059;

 
		/// <summary>
		/// Presence flags for the media item run 1071 to 1076. Elnenor_Media_HasWebProxy is
		/// declared among them but numbered outside that run.
		/// </summary>
		public const int Elnenor_Media_HasAlpha = 1071;
		public const int Elnenor_Media_HasProxy = 1072;
        public const int Elnenor_Media_HasWebProxy = 2200;
        public const int Elnenor_Media_HasStoryboard = 1073;            
        public const int Elnenor_Media_IsClip = 1074;
		public const int Elnenor_Media_IsVideoIndexed = 1075;
		public const int Elnenor_Media_IsCensored = 1076;
		/// <summary>
		/// In and out points plus duration run 1077 to 1081, contiguous with the flags above.
		/// </summary>
		public const int Elnenor_Media_MasterIn = 1077;
		public const int Elnenor_Media_MasterOut = 1078;
		public const int Elnenor_Media_MarkIn = 1079;
		public const int Elnenor_Media_MarkOut = 1080;
		public const int Elnenor_Media_Duration = 1081;			
		/// <summary>
		/// The tape and time-code fields use their own 8080 to 8083 range. This is separate from
		/// MasterIn/MarkIn (1077 to 1080) and from Elnenor_Media_TimeCode (1926), so each of these
		/// is read under its own id.
		/// </summary>
		public const int Elnenor_Media_TimeCodeIn = 8080;
		public const int Elnenor_Media_TimeCodeOut = 8081;
		public const int Elnenor_Media_TapeName = 8082;			
		public const int Elnenor_Media_StartTimeCode = 8083;
		public const int Elnenor_Media_AspectRatio = 1082;
		/// <summary>
		/// The A and V stream-number ids are 1083 and 1084, kept as given by their names.
		/// </summary>
		public const int Elnenor_Media_AStreamNumber = 1083;
		public const int Elnenor_Media_VStreamNumber = 1084;
		public const int Elnenor_Media_AlphaDepth = 1085;
        /// <summary>
        /// Elnenor_Media_IsTrimmedClip is 2755, directly after the export block 2750 to 2754
        /// numerically, not near Elnenor_Media_IsClip (1074).
        /// </summary>
        public const int Elnenor_Media_IsTrimmedClip = 2755;

        /// <summary>
        /// The proxy group id is 1086. Its first children run 1087 to 1093; Name, Size,
        /// DiskSerialNumber, ComputerName and Format were numbered 4000 to 4004. Code walking proxy
        /// fields by numeric range would miss either part.
        /// </summary>
        public const int Elnenor_Media_Proxy = 1086;
		public const int Elnenor_Media_Proxy_AudioCodec = 1087;
		public const int Elnenor_Media_Proxy_VideoCodec = 1088;
		public const int Elnenor_Media_Proxy_BitRate = 1089;
		public const int Elnenor_Media_Proxy_Dimension = 1090;
		public const int Elnenor_Media_Proxy_FrameRate = 1091;
		public const int Elnenor_Media_Proxy_Path = 1092;
		public const int Elnenor_Media_Proxy_LocalPath = 1093;
        /// <summary>
        /// 4000 to 4004 sit just below the sync block that starts at 4100.
        /// </summary>
        public const int Elnenor_Media_Proxy_Name = 4000;
        public const int Elnenor_Media_Proxy_Size = 4001;
        public const int Elnenor_Media_Proxy_DiskSerialNumber = 4002;
        public const int Elnenor_Media_Proxy_ComputerName = 4003;
        public const int Elnenor_Media_Proxy_Format = 4004;



        /// <summary>
        /// Web proxy ids (2300 to 2309) mirror the proxy ids but use their own range; the presence
        /// flag Elnenor_Media_HasWebProxy is 2200.
        /// </summary>
        public const int Elnenor_Media_WebProxy = 2300;
        /// <summary>
        /// WebProxy children 2301 to 2309 have no audio or video codec ids, unlike the proxy
        /// block's 1087 and 1088.
        /// </summary>
        public const int Elnenor_Media_WebProxy_BitRate = 2301;
        public const int Elnenor_Media_WebProxy_Dimension = 2302;
        public const int Elnenor_Media_WebProxy_FrameRate = 2303;
        public const int Elnenor_Media_WebProxy_Path = 2304;
        public const int Elnenor_Media_WebProxy_LocalPath = 2305;
        public const int Elnenor_Media_WebProxy_Name = 2306;
        public const int Elnenor_Media_WebProxy_Size = 2307;
        public const int Elnenor_Media_WebProxy_Format = 2308;
        public const int Elnenor_Media_WebProxy_DiskSerialNumber = 2309;
        

        /// <summary>
        /// Storyboard details run 1095 to 1099, while the matching presence flag
        /// Elnenor_Media_HasStoryboard is 1073 in the flag run above.
        /// </summary>
        public const int Elnenor_Media_Storyboard_Type = 1095;
		public const int Elnenor_Media_Storyboard_Count = 1096;
		public const int Elnenor_Media_Storyboard_SizeX = 1097;
		public const int Elnenor_Media_Storyboard_SizeY = 1098;
		public const int Elnenor_Media_Storyboard_Interval = 1099;

		/// <summary>
		/// Image duration and censored areas are 1101 and 1102. Image censoring is thus held under
		/// an image id, apart from the audio and video censor lists at 1026 and 1027.
		/// </summary>
		public const int Elnenor_Media_Image_Duration = 1101;
		public const int Elnenor_Media_Image_CensoredAreas = 1102;

		/// <summary>
		/// Image size is kept three ways: SizeX, SizeY and Dimension are separate ids, as are
		/// ResolutionX and ResolutionY. Video uses the same split with Width, Height and Dimension
		/// at 1133 to 1135.
		/// </summary>
		public const int Elnenor_Media_Image_SizeX = 1103;
		public const int Elnenor_Media_Image_SizeY = 1104;
		public const int Elnenor_Media_Image_Dimension = 1105;
		public const int Elnenor_Media_Image_BitDepth = 1106;
		public const int Elnenor_Media_Image_ColorDepth = 1107;
		public const int Elnenor_Media_Image_Representation = 1108;
		public const int Elnenor_Media_Image_ResolutionX = 1109;
		public const int Elnenor_Media_Image_ResolutionY = 1110;
		public const int Elnenor_Media_Image_LayerNo = 1113;
		public const int Elnenor_Media_Image_LayerNames = 1114;
		/// <summary>
		/// EquipMake, EquipModel, SoftwareUsed and ImageDesc are targets of the conversion table
		/// below, reached from property ids 271, 272, 305 and 270. They are the only Image_ ids it
		/// returns.
		/// </summary>
		public const int Elnenor_Media_Image_EquipMake = 1115;
		public const int Elnenor_Media_Image_EquipModel = 1116;
		public const int Elnenor_Media_Image_SoftwareUsed = 1117;
		public const int Elnenor_Media_Image_Copyright = 1118;
		public const int Elnenor_Media_Image_ImageDesc = 1119;          

		/// <summary>
		/// Audio stream properties run 1121 to 1126 and the MP3 tag ids follow at 1127 to 1131, in
		/// one numeric run apart from the title.
		/// </summary>
		public const int Elnenor_Media_Audio_Channels = 1121;
		public const int Elnenor_Media_Audio_BitRate = 1122;
		public const int Elnenor_Media_Audio_Layer = 1123;
		public const int Elnenor_Media_Audio_Codec = 1124;
		public const int Elnenor_Media_Audio_SampleSize = 1125;
		public const int Elnenor_Media_Audio_SampleRate = 1126;
		public const int Elnenor_MP3_Artist = 1127;
		public const int Elnenor_MP3_AlbumTitle = 1128;
		public const int Elnenor_MP3_Year = 1129;
		public const int Elnenor_MP3_TrackNumber = 1130;
		public const int Elnenor_MP3_Genre = 1131;
		/// <summary>
		/// Elnenor_MP3_Title is 1070, outside the 1127 to 1131 run of the other MP3 ids.
		/// </summary>
		public const int Elnenor_MP3_Title = 1070;

		/// <summary>
		/// Video stream properties run 1133 to 1142. Interlaced and DropFrame are numbered 1800 and
		/// 1802 with Elnenor_Media_MXF_File_Type taking 1801 between them, so these three
		/// interleave out of declaration order.
		/// </summary>
		public const int Elnenor_Media_Video_Width = 1133;
		public const int Elnenor_Media_Video_Height = 1134;
		public const int Elnenor_Media_Video_Dimension = 1135;
		public const int Elnenor_Media_Video_BitRate = 1136;
		public const int Elnenor_Media_Video_FrameRate = 1137;
		public const int Elnenor_Media_Video_FieldType = 1138;
		public const int Elnenor_Media_Video_ColorDepth = 1139;
		public const int Elnenor_Media_Video_Codec = 1140;
		public const int Elnenor_Media_Video_Standard = 1141;
		public const int Elnenor_Media_Video_StreamFormat = 1142;
        public const int Elnenor_Media_Video_Interlaced = 1800;
        public const int Elnenor_Media_Video_DropFrame = 1802;
        public const int Elnenor_Media_MXF_File_Type = 1801;

        /// <summary>
        /// MPEG-specific ids run 1144 to 1147, right after the video block.
        /// </summary>
        public const int Elnenor_Media_MPEG_Level = 1144;
		public const int Elnenor_Media_MPEG_ProgStream = 1145;
		public const int Elnenor_Media_MPEG_ClosedGOP = 1146;
		public const int Elnenor_Media_MPEG_Profile = 1147;

		/// <summary>
		/// The archive group id is 1188 and its first children run 1189 to 1195. The rest are
		/// numbered inside the 2000 range: DiskSerialNumber is 2009, between Elnenor_Asset_DiskSet
		/// (2008) and Elnenor_Asset_HasDoubleCopy (2010). The former-file ids 2027 to 2032 surround
		/// Elnenor_File_DynamicPath (2030).
		/// </summary>
		public const int Elnenor_Archive = 1188;
		public const int Elnenor_Archive_ArchivedDate = 1189;
		public const int Elnenor_Archive_ArchivedBy = 1190;
		public const int Elnenor_Archive_OnLineDate = 1191;
		public const int Elnenor_Archive_NearLineDate = 1192;
		public const int Elnenor_Archive_OffLineDate = 1193;
		public const int Elnenor_Archive_FormerPath = 1194;
		public const int Elnenor_Archive_RetrieveCount = 1195;
        public const int Elnenor_Archive_DiskSerialNumber = 2009;
        public const int Elnenor_Archive_FormerComputer = 2027;
        public const int Elnenor_Archive_FormerFileName = 2028;
        public const int Elnenor_Archive_FileID = 2029;
        public const int Elnenor_Archive_FormerFile_CreatedDate = 2031;
        public const int Elnenor_Archive_FormerFile_CreatedTime = 2032;
        /// <summary>
        /// Elnenor_Archive_IsImported (2035) sits after Elnenor_Asset_IsProtected and
        /// Elnenor_Asset_IsVersioned (2033, 2034). Elnenor_Asset_IsArchived is a separate asset id
        /// at 2046.
        /// </summary>
        public const int Elnenor_Archive_IsImported = 2035;

        /// <summary>
        /// The asset group id is 2000 and most of its children run 2001 to 2026. Archive, file and
        /// sequence ids are interleaved within the 2000 to 2050 span, so an id's block cannot be
        /// told from its number alone.
        /// </summary>
        public const int Elnenor_Asset = 2000;
		public const int Elnenor_Asset_IsLocal = 2001;
		public const int Elnenor_Asset_KillDate = 2002;
		public const int Elnenor_Asset_AssetLifeTime = 2003;
		public const int Elnenor_Asset_AssetAge = 2004;
        public const int Elnenor_Asset_Path = 2005;
		public const int Elnenor_Asset_IsRequested = 2006;
        /// <summary>
        /// Applied_Rules (2007) and Applied_Rules_Log (2050) are separate ids far apart in number.
        /// </summary>
        public const int Elnenor_Asset_Applied_Rules = 2007;
        public const int Elnenor_Asset_Applied_Rules_Log = 2050;
        public const int Elnenor_Asset_DiskSet = 2008;
        public const int Elnenor_Asset_HasDoubleCopy = 2010;
        public const int Elnenor_Asset_HasProxyDoubleCopy = 2011;
        /// <summary>
        /// The double-copy ids come in main/proxy pairs: path, local path and disk serial number
        /// each have a proxy counterpart. The proxy disk serial number is 2026, not next to its
        /// main twin at 2018.
        /// </summary>
        public const int Elnenor_Asset_DoubleCopyPath = 2012;
        public const int Elnenor_Asset_DoubleCopyLocalPath = 2013;
        public const int Elnenor_Asset_DoubleCopyProxyPath = 2014;
        public const int Elnenor_Asset_DoubleCopyProxyLocalPath = 2015;
        public const int Elnenor_Asset_DoubleCopyServerName = 2016;
        public const int Elnenor_Asset_DoubleCopyServerIP = 2017;
        public const int Elnenor_Asset_DoubleDiskSerialNumber = 2018;
        public const int Elnenor_Asset_DoubleProxyDiskSerialNumber = 2026;
        public const int Elnenor_Asset_DoubleDiskSet = 2019;             
        /// <summary>
        /// Type, Format and Content (2020 to 2022) are asset-level ids, distinct from
        /// Elnenor_File_Type (1036), Elnenor_Content_Type (1044) and Elnenor_Media_Proxy_Format
        /// (4004).
        /// </summary>
        public const int Elnenor_Asset_Type = 2020;               
        public const int Elnenor_Asset_Format = 2021;             
        public const int Elnenor_Asset_Content = 2022;
        public const int Elnenor_Asset_HasOfflineCopy = 2023;
        public const int Elnenor_Asset_OfflineCartridgeID = 2024;
        public const int Elnenor_Asset_OfflineCartridgeName = 2025;
        /// <summary>
        /// The replicated cartridge ids are declared name-then-id (2044, 2045), the reverse of the
        /// unreplicated pair above (2024 id, 2025 name).
        /// </summary>
        public const int Elnenor_Asset_ReplicatedOfflineCartridgeName = 2044;
        public const int Elnenor_Asset_ReplicatedOfflineCartridgeID = 2045;

        /// <summary>
        /// These two asset ids are numbered 3100 and 3101, above the request block (3000 to 3013)
        /// rather than in the 2000 asset range.
        /// </summary>
        public const int Elnenor_Asset_RecordStartDate = 3100;
        public const int Elnenor_Asset_PrompterText = 3101;

        /// <summary>
        /// 3150 is numerically adjacent to Elnenor_DeletedDate (3151), not to the other asset ids.
        /// </summary>
        public const int Elnenor_Asset_SuspiciousCharacterCount = 3150;
        public const int Elnenor_Asset_IsProtected = 2033;
        public const int Elnenor_Asset_IsVersioned = 2034;
        public const int Elnenor_Asset_IsArchived = 2046;


        /// <summary>
        /// The request group id is 3000. Its children run 3001 to 3013 with no constant declared
        /// for 3002, so the ids are not a dense sequence.
        /// </summary>
        public const int  Elnenor_Request = 3000;
		public const int  Elnenor_Request_By = 3001;
		public const int  Elnenor_Request_Type = 3003;
		public const int  Elnenor_Request_Date = 3004;
		public const int  Elnenor_Request_Time = 3005;
		public const int  Elnenor_Request_Status = 3006;
		public const int  Elnenor_Request_Priority = 3007;
		public const int  Elnenor_Request_MoveTo = 3008;
		public const int  Elnenor_Request_EditOn = 3009;
		public const int  Elnenor_Request_NewValue = 3010;
		public const int  Elnenor_Request_OldValue = 3011;
		public const int  Elnenor_Request_FieldStatus = 3012;
		public const int  Elnenor_Request_Field = 3013;

        /// <summary>
        /// Image-tag ids mostly run 1473 to 1517, with some numbers in that span unused. They are
        /// the main targets of the conversion table below.
        /// </summary>
        public const int Elnenor_EXIF_ComponentConfig = 1473;
        public const int Elnenor_EXIF_ColorSpace = 1474;
        public const int Elnenor_EXIF_CompressedBitsPerPix = 1475;
        public const int Elnenor_EXIF_DateTime_Original = 1476;
        public const int Elnenor_EXIF_DateTime_Digitized = 1477;
        public const int Elnenor_EXIF_DateTime_SubSecTime = 1478;
        public const int Elnenor_EXIF_DateTime_SubSecOriginal = 1479;
        public const int Elnenor_EXIF_DateTime_SubSecDigitized = 1480;
        public const int Elnenor_EXIF_ExifVersion = 1482;
        public const int Elnenor_EXIF_FlashpixVersion = 1483;
        public const int Elnenor_EXIF_CustomRenderer = 1484;
        /// <summary>
        /// 1486 is also used as a key in the conversion table, where it maps to itself.
        /// ConvertPropIdToFieldID(1486) therefore returns 1486.
        /// </summary>
        public const int Elnenor_EXIF_UserComment = 1486;
        public const int Elnenor_EXIF_ExposureMode = 1487;
        public const int Elnenor_EXIF_RelatedAudioFile = 1488;
        public const int Elnenor_EXIF_WhiteBalance = 1489;
        public const int Elnenor_EXIF_Aperture = 1490;
        public const int Elnenor_EXIF_Brightness = 1491;
        public const int Elnenor_EXIF_CFAPattern = 1492;
        public const int Elnenor_EXIF_ExposureIndex = 1493;
        public const int Elnenor_EXIF_ExposureBias = 1494;
        public const int Elnenor_EXIF_ExposureProgram = 1495;
        public const int Elnenor_EXIF_ExposureTime = 1496;
        public const int Elnenor_EXIF_FileSource = 1497;
        public const int Elnenor_EXIF_Flash = 1498;
        public const int Elnenor_EXIF_FlashEnergy = 1499;
        public const int Elnenor_EXIF_FNumber = 1500;
        public const int Elnenor_EXIF_FocalLength = 1501;
        public const int Elnenor_EXIF_ISOSpeedRatings = 1502;
        public const int Elnenor_EXIF_LightSource = 1503;
        public const int Elnenor_EXIF_MaxAperture = 1504;
        public const int Elnenor_EXIF_MeteringMode = 1505;
        public const int Elnenor_EXIF_OECF = 1506;
        public const int Elnenor_EXIF_FocalPlaneResUnit = 1507;
        public const int Elnenor_EXIF_SpectSensitivity = 1508;
        public const int Elnenor_EXIF_ShutterSpeed = 1509;
        public const int Elnenor_EXIF_SubjectDistance = 1510;
        public const int Elnenor_EXIF_SubjectLocation = 1511;
        public const int Elnenor_EXIF_SFR = 1512;
        public const int Elnenor_EXIF_FocalPlaneXResolution = 1513;
        public const int Elnenor_EXIF_FocalPlaneYResolution = 1514;
        public const int Elnenor_EXIF_SensingMethod = 1515;
        public const int Elnenor_EXIF_SceneType = 1516;
        public const int Elnenor_EXIF_SubjectArea = 1517;
        /// <summary>
        /// Elnenor_EXIF_Artist (1220) and the 10001 to 10010 ids lie outside the 1473 to 1517
        /// block used by the other image-tag fields.
        /// </summary>
        public const int Elnenor_EXIF_Artist = 1220;
        /// <summary>
        /// These ids (10001 to 10010) are reached from property ids 41988 to 41996 and 42016. For
        /// example, ConvertPropIdToFieldID(41992) returns 10005 (Elnenor_EXIF_Contrast).
        /// </summary>
        public const int Elnenor_EXIF_DigitalZoomRatio = 10001;
        public const int Elnenor_EXIF_FocalLengthIn35mmFilm = 10002;
        public const int Elnenor_EXIF_SceneCaptureType = 10003;
        public const int Elnenor_EXIF_GainControl = 10004;
        public const int Elnenor_EXIF_Contrast = 10005;
        public const int Elnenor_EXIF_Saturation = 10006;
        public const int Elnenor_EXIF_Sharpness = 10007;
        public const int Elnenor_EXIF_DeviceSettingDescription = 10008;
        public const int Elnenor_EXIF_SubjectDistanceRange = 10009;
        public const int Elnenor_EXIF_ImageUniqueID = 10010;

        /// <summary>
        /// The GPS ids (1518 to 1525 and 1544) do not appear in the conversion table, so
        /// ConvertPropIdToFieldID never returns any of them.
        /// </summary>
        public const int Elnenor_EXIF_GPS_VersionID = 1518;
        public const int Elnenor_EXIF_GPS_LatitudeRef = 1519;
        public const int Elnenor_EXIF_GPS_Latitude = 1520;
        public const int Elnenor_EXIF_GPS_LongitudeRef = 1521;
        public const int Elnenor_EXIF_GPS_Longitude = 1522;
        public const int Elnenor_EXIF_GPS_TimeStamp = 1525;
        public const int Elnenor_EXIF_GPS_MapDatum = 1544;

        /// <summary>
        /// IPTC envelope ids run 5101 to 5112 and application ids run 5201 to 5250. Like GPS, none
        /// of these is a target of the conversion table.
        /// </summary>
        public const int IPTC_Envelope_ModelVersion = 5101;
        public const int IPTC_Envelope_Destination = 5102;
        public const int IPTC_Envelope_FileFormat = 5103;
        public const int IPTC_Envelope_FileVersion = 5104;
        public const int IPTC_Envelope_ServiceId = 5105;
        public const int IPTC_Envelope_EnvelopeNumber = 5106;
        public const int IPTC_Envelope_ProductId = 5107;
        public const int IPTC_Envelope_EnvelopePriority = 5108;
        public const int IPTC_Envelope_DateSent = 5109;
        public const int IPTC_Envelope_TimeSent = 5110;
        public const int IPTC_Envelope_UNO = 5112;
        /// <summary>
        /// The application record ids are contiguous from 5201 through 5250, one per declared
        /// field.
        /// </summary>
        public const int IPTC_Application_RecordVersion = 5201;
        public const int IPTC_Application_ObjectType = 5202;
        public const int IPTC_Application_ObjectAttribute = 5203;
        public const int IPTC_Application_ObjectName = 5204;
        public const int IPTC_Application_EditStatus = 5205;
        public const int IPTC_Application_EditorialUpdate = 5206;
        public const int IPTC_Application_Urgency = 5207;
        public const int IPTC_Application_Subject = 5208;
        public const int IPTC_Application_Category = 5209;
        public const int IPTC_Application_SuppCategory = 5210;
        public const int IPTC_Application_FixtureId = 5211;
        public const int IPTC_Application_Keywords = 5212;
        public const int IPTC_Application_LocationCode = 5213;
        public const int IPTC_Application_LocationName = 5214;
        public const int IPTC_Application_ReleaseDate = 5215;
        public const int IPTC_Application_ReleaseTime = 5216;
        public const int IPTC_Application_ExpirationDate = 5217;
        public const int IPTC_Application_ExpirationTime = 5218;
        public const int IPTC_Application_SpecialInstructions = 5219;
        public const int IPTC_Application_ActionAdvised = 5220;
        public const int IPTC_Application_ReferenceService = 5221;
        public const int IPTC_Application_ReferenceDate = 5222;
        public const int IPTC_Application_ReferenceNumber = 5223;
        public const int IPTC_Application_DateCreated = 5224;
        public const int IPTC_Application_TimeCreated = 5225;
        public const int IPTC_Application_DigitizationDate = 5226;
        public const int IPTC_Application_DigitizationTime = 5227;
        public const int IPTC_Application_Program = 5228;
        public const int IPTC_Application_ProgramVersion = 5229;
        public const int IPTC_Application_Byline = 5230;
        public const int IPTC_Application_BylineTitle = 5231;
        public const int IPTC_Application_City = 5232;
        public const int IPTC_Application_SubLocation = 5233;
        public const int IPTC_Application_ProvinceState = 5234;
        public const int IPTC_Application_CountryCode = 5235;
        public const int IPTC_Application_CountryName = 5236;
        public const int IPTC_Application_TransmissionReference = 5237;
        public const int IPTC_Application_Headline = 5238;
        public const int IPTC_Application_Credit = 5239;
        public const int IPTC_Application_Source = 5240;
        public const int IPTC_Application_Copyright = 5241;
        public const int IPTC_Application_Contact = 5242;
        public const int IPTC_Application_Caption = 5243;
        public const int IPTC_Application_Writer = 5244;
        public const int IPTC_Application_RasterizedCaption = 5245;
        public const int IPTC_Application_ImageType = 5246;
        public const int IPTC_Application_ImageOrientation = 5247;
        public const int IPTC_Application_ObjectCycle = 5248;
        public const int IPTC_Application_Language = 5249;
        public const int IPTC_Application_LocalCaption = 5250;

        /// <summary>
        /// A single rights id numbered 1197, just below Elnenor_Media_IsActive and its neighbours
        /// at 1213 to 1215.
        /// </summary>
        public const int Elnenor_Rights_CopyrightOwner = 1197;
		

		/// <summary>
		/// The news group id is 2556 and its children run 2557 to 2579. The block starts right
		/// after the CDN ids (2550 to 2554).
		/// </summary>
		public const int Elnenor_News = 2556;
		public const int Elnenor_News_DateTime = 2557;
		public const int Elnenor_News_Text = 2558;
		public const int Elnenor_News_Reporter = 2559;
		public const int Elnenor_News_CreatedBy = 2560;
		public const int Elnenor_News_ModifiedBy = 2561;
		public const int Elnenor_News_State = 2562;
		/// <summary>
		/// Elnenor_News_CG_Template, Elnenor_News_CG_Text and Elnenor_News_CG (2563 to 2565) are
		/// three ids; the plain CG id is numbered after its two CG_ children.
		/// </summary>
		public const int Elnenor_News_CG_Template = 2563;
		public const int Elnenor_News_CG_Text = 2564;
		public const int Elnenor_News_CG = 2565;
		public const int Elnenor_News_Extra = 2566;
		public const int Elnenor_News_Type = 2567;
		public const int Elnenor_News_PlannedDuration = 2568;
		public const int Elnenor_News_ScriptState = 2569;
		public const int Elnenor_News_VideoState = 2570;
		public const int Elnenor_News_CGState = 2571;
		public const int Elnenor_News_Duration = 2572;
		public const int Elnenor_News_Rundown_EndDateTime = 2573;
		public const int Elnenor_News_Rundown_Extra = 2574;
		public const int Elnenor_News_Category = 2575;
		public const int Elnenor_News_Genre = 2576;
		public const int Elnenor_News_Location = 2577;
        public const int Elnenor_News_Slug = 2578;
        public const int Elnenor_News_Notes = 2579;
        /// <summary>
        /// Quality-check results use their own 2801 to 2803 run with no group id declared.
        /// </summary>
        public const int Elnenor_QC_Result = 2801;
        public const int Elnenor_QC_ErrorCount = 2802;
        public const int Elnenor_QC_WarningCount = 2803;

        /// <summary>
        /// The Medical ids run 2901 to 2903; the acronyms in their names are kept as declared.
        /// </summary>
        public const int Elnenor_Medical_IsSentToPACS = 2901;
        public const int Elnenor_Medical_IsSharedWithEMR = 2902;
        public const int Elnenor_Medical_SOPClassUID = 2903;

        /// <summary>
        /// Playlist ids run 3301 to 3323 and then 3327 to 3344. Some state-like fields appear twice
        /// under different names: Status (3311) and State (3341), ClipStatus (3335) and the clip
        /// flags.
        /// </summary>
        public const int Elnenor_Playout_Plist_PlayOnSchedule = 3301;
        public const int Elnenor_Playout_Plist_ScheduleDate = 3302;
        public const int Elnenor_Playout_Plist_ScheduleTime = 3303;
        public const int Elnenor_Playout_Plist_PushFiles = 3304;
        public const int Elnenor_Playout_Plist_MinAssetLength = 3305;
        public const int Elnenor_Playout_Plist_MaxAssetLength = 3306;
        public const int Elnenor_Playout_Plist_UseInterclipAssets = 3307;
        public const int Elnenor_Playout_Plist_InterClipAssetID = 3308;
        public const int Elnenor_Playout_Plist_NoIcFirstGap = 3309;
        public const int Elnenor_Playout_Plist_NoIcLastGap = 3310;

        public const int Elnenor_Playout_Plist_Status = 3311;
        public const int Elnenor_Playout_Plist_RealizationDate = 3312;
        public const int Elnenor_Playout_Plist_RealizedBy = 3313;
        public const int Elnenor_Playout_Plist_HasAudioTrack = 3314;
        public const int Elnenor_Playout_Plist_TimeCode = 3315;
        public const int Elnenor_Playout_Plist_OrgPlaylistID = 3316;
        public const int Elnenor_Playout_Plist_RealizedServer = 3317;
        public const int Elnenor_Playout_Plist_DurToMeet = 3318;
        public const int Elnenor_Playout_Plist_IsArchived = 3319;
        public const int Elnenor_Playout_Plist_Loop = 3320;
        public const int Elnenor_Playout_Plist_LimAstLength = 3321;
        public const int Elnenor_Playout_Plist_LimAstFormat = 3322;
        public const int Elnenor_Playout_Plist_FrameRate = 3323;

        /// <summary>
        /// The approval, clip and export fields start at 3327, leaving 3324 to 3326 without a
        /// constant in this block.
        /// </summary>
        public const int Elnenor_Playout_Plist_TechAprv = 3327;
        public const int Elnenor_Playout_Plist_AdminAprv = 3328;
        public const int Elnenor_Playout_Plist_ClipCategory = 3329;
        public const int Elnenor_Playout_Plist_ClipStar = 3330;
        public const int Elnenor_Playout_Plist_ClipTitle = 3331;
        public const int Elnenor_Playout_Plist_ClipIndex = 3332;
        public const int Elnenor_Playout_Plist_OwnerTrackNo = 3333;
        public const int Elnenor_Playout_Plist_ClipFile = 3334;
        public const int Elnenor_Playout_Plist_ClipStatus = 3335;
        public const int Elnenor_Playout_Plist_RealizedItems = 3336;
        public const int Elnenor_Playout_Plist_ExportedFile = 3337;
        public const int Elnenor_Playout_Plist_LastArcPlID = 3338;
        public const int Elnenor_Playout_Plist_RlzServerID = 3339;
        public const int Elnenor_Playout_Plist_RealizedTracks = 3340;
        public const int Elnenor_Playout_Plist_State = 3341;
        public const int Elnenor_Playout_Plist_MetaCategory = 3342;
        public const int Elnenor_Playout_Plist_UniqueItemID = 3343;
        public const int Elnenor_Playout_Plist_ExportedPLID = 3344;

        /// <summary>
        /// Server ids run 3401 to 3424. SequenceProfileName is declared between 3416 and 3417 but
        /// numbered 3423, and 3408 to 3410 have no constant.
        /// </summary>
        public const int Elnenor_Playout_Servers_PlLocation = 3401;
        public const int Elnenor_Playout_Servers_ContLocation = 3402;
        public const int Elnenor_Playout_Servers_CrPlFolder = 3403;
        public const int Elnenor_Playout_Servers_ContAccType = 3404;
        public const int Elnenor_Playout_Servers_PlLifeTime = 3405;
        public const int Elnenor_Playout_Servers_ContLifeTime = 3406;
        public const int Elnenor_Playout_Servers_DelFilesImm = 3407;
        public const int Elnenor_Playout_Servers_FeedbackType = 3411;
        public const int Elnenor_Playout_Servers_FeedbackLocation = 3412;
        public const int Elnenor_Playout_Servers_FeedbackFile = 3413;
        public const int Elnenor_Playout_Servers_VideoProfileName = 3414;
        public const int Elnenor_Playout_Servers_AudioProfileName = 3415;
        public const int Elnenor_Playout_Servers_ImageProfileName = 3416;
        public const int Elnenor_Playout_Servers_SequenceProfileName = 3423;
        public const int Elnenor_Playout_Servers_CompName = 3417;
        public const int Elnenor_Playout_Servers_AttachedPrompters = 3418;
        public const int Elnenor_Playout_Servers_WatchType = 3419;
        public const int Elnenor_Playout_Servers_WatcherComp = 3420;
        public const int Elnenor_Playout_Servers_WatcherUser = 3421;
        public const int Elnenor_Playout_Servers_ContLocalPath = 3422; 
        public const int Elnenor_Playout_Servers_OvrFiles = 3424;

        /// <summary>
        /// Playout limit and format ids run 3501 to 3516 and have no group id of their own.
        /// </summary>
        public const int Elnenor_Playout_RelzCount = 3501;
        public const int Elnenor_Playout_RelzLimit = 3502;
        public const int Elnenor_Playout_PlayoutCount = 3503;
        public const int Elnenor_Playout_PlayoutLimit = 3504;
        public const int Elnenor_Playout_UseOnlyPlAssets = 3505;
        public const int Elnenor_Playout_MinLength = 3506;
        public const int Elnenor_Playout_MaxLength = 3507;
        public const int Elnenor_Playout_MinAssets = 3508;
        public const int Elnenor_Playout_MaxAssets = 3509;
        public const int Elnenor_Playout_VideoFormats = 3510;
        public const int Elnenor_Playout_AudioFormats = 3511;
        public const int Elnenor_Playout_ImageFormats = 3512;
        public const int Elnenor_Playout_Channel = 3513;
        public const int Elnenor_Playout_PlaybackDate = 3514;
        public const int Elnenor_Playout_PlaybackDates = 3515;
        public const int Elnenor_Playout_MetadataTemplate = 3516;

        /// <summary>
        /// Prompter export settings run 3601 to 3611. They are distinct from
        /// Elnenor_Asset_PrompterText (3101) and Elnenor_Playout_Servers_AttachedPrompters (3418).
        /// </summary>
        public const int Elnenor_Playout_Prompter_DataFolder = 3601;
        public const int Elnenor_Playout_Prompter_FieldsToExport = 3602;
        public const int Elnenor_Playout_Prompter_CreatePLFolder = 3603;
        public const int Elnenor_Playout_Prompter_CreateSepFiles = 3604;
        public const int Elnenor_Playout_Prompter_NamingFormat = 3605;
        public const int Elnenor_Playout_Prompter_FileFormat = 3606;
        public const int Elnenor_Playout_Prompter_TitleContDist = 3607;
        public const int Elnenor_Playout_Prompter_AssetDist = 3608;
        public const int Elnenor_Playout_Prompter_TitleField = 3609;
        public const int Elnenor_Playout_Prompter_ContentField = 3610;
        public const int Elnenor_Playout_Prompter_FullTextField = 3611;


        /// <summary>
        /// The sync group id is 4100 and its children run 4101 to 4112 with no constant for 4103.
        /// Several mirror existing ids (file size, proxy size, storyboard count, dates) under new
        /// numbers rather than reusing them.
        /// </summary>
        public const int Elnenor_Synch = 4100;
        public const int Elnenor_Synch_URL = 4101;
        public const int Elnenor_Synch_TargetProject = 4102;
        public const int Elnenor_Synch_BinList = 4104;
        public const int Elnenor_Synch_Status = 4105;
        public const int Elnenor_Synch_Date = 4106;
        public const int Elnenor_Synch_File_Size = 4107;
        public const int Elnenor_Synch_ModifiedDate = 4108;
        public const int Elnenor_Synch_Proxy_Size = 4109;
        public const int Elnenor_Synch_Storyboard_Count = 4110;
        public const int Elnenor_Synch_SynchronizeBin_GUID = 4111;
        public const int Elnenor_Synch_CreatedDate = 4112;

        /// <summary>
        /// The video index group id is 4500. SceneCount, SceneDuration and PlainFrameCount (4504,
        /// 4505, 4507) share the block without the VideoIndex_ infix. The presence flag
        /// Elnenor_Media_IsVideoIndexed is 1075.
        /// </summary>
        public const int Elnenor_Media_VideoIndex = 4500;
        public const int Elnenor_Media_VideoIndex_Path = 4501;
        public const int Elnenor_Media_VideoIndex_LocalPath = 4502;
        public const int Elnenor_Media_VideoIndex_ComputerName = 4503;
        public const int Elnenor_Media_VideoSceneCount = 4504;
        public const int Elnenor_Media_VideoSceneDuration = 4505;
        public const int Elnenor_Media_VideoIndex_DiskSerialNumber = 4506;
        public const int Elnenor_Media_VideoPlainFrameCount = 4507;
        public const int Elnenor_Media_VideoIndex_Size = 4508;

        /// <summary>
        /// 4600 and 4601 are separate from Elnenor_OSUser (1020) and Elnenor_PCName (1017).
        /// </summary>
        public const int Elnenor_ModifiedOsUser = 4600;
        public const int Elnenor_ModifiedComputer = 4601;

        /// <summary>
        /// The sequence group id is 2036 with children 2037 to 2040, inside the asset range.
        /// </summary>
        public const int Elnenor_Asset_Sequence = 2036;
        public const int Elnenor_Asset_Sequence_File_Count = 2037;
        public const int Elnenor_Asset_Sequence_FrameRate = 2038;
        public const int Elnenor_Asset_Sequence_Start_Index = 2039;
        public const int Elnenor_Asset_Sequence_AverageFileSize = 2040;

        /// <summary>
        /// Elnenor_Asset_AttachmentCount (2041) and Elnenor_Asset_RecordCount (2043) bracket
        /// Elnenor_File_CheckSum (2042), declared just below.
        /// </summary>
        public const int Elnenor_Asset_AttachmentCount = 2041;
        public const int Elnenor_Asset_RecordCount = 2043;

        /// <summary>
        /// A file-block id numbered in the asset range, away from the 1028 to 1040 file ids.
        /// </summary>
        public const int Elnenor_File_CheckSum = 2042;

        /// <summary>
        /// CDN publishing ids run 2550 to 2554, directly before the news block at 2556.
        /// </summary>
        public const int Elnenor_CDN = 2550;
        public const int Elnenor_CDN_URL = 2551;
        public const int Elnenor_CDN_Published = 2552;
        public const int Elnenor_CDN_PublishState = 2553;
        public const int Elnenor_CDN_GeoAllowList = 2554;

        /// <summary>
        /// The TVOD group id is 2650 with children 2651 to 2654.
        /// </summary>
        public const int Elnenor_TVOD = 2650;
        public const int Elnenor_TVOD_Collection = 2651;
        public const int Elnenor_TVOD_Credit = 2652;
        public const int Elnenor_TVOD_Preset = 2653;
        public const int Elnenor_TVOD_Versions = 2654;

        /// <summary>
        /// The export group id is 2750 with children 2751 to 2754. Elnenor_Export_LastExportDate
        /// and Elnenor_Export_Date are two different ids.
        /// </summary>
        public const int Elnenor_Export = 2750;
        public const int Elnenor_Export_LastExportDate = 2751;
        public const int Elnenor_Export_TemplateName = 2752;
        public const int Elnenor_Export_Date = 2753;
        public const int Elnenor_Export_History = 2754;

        /// <summary>
        /// Elnenor_Media_Speeches is 3025, while its detail ids are 3926 to 3929, similar to the
        /// mark point list at 1025 with its details at 1925 and above.
        /// </summary>
        public const int Elnenor_Media_Speeches = 3025;
        /// <summary>
        /// Elnenor_Media_HasTranscription and Elnenor_Media_SpeechLanguage are numbered inside the
        /// speech detail run although their names lack the Speech_ prefix.
        /// </summary>
        public const int Elnenor_Media_Speech_Timecode = 3926;
        public const int Elnenor_Media_Speech_Text = 3927;
        public const int Elnenor_Media_HasTranscription = 3928;
        public const int Elnenor_Media_SpeechLanguage = 3929;

        /// <summary>
        /// AI-analysis presence flags run 3950 to 3953, just above the speech detail ids.
        /// </summary>
        public const int Elnenor_Media_HasAIVisualConcept = 3950;
        public const int Elnenor_Media_HasAIFaceAnalyze = 3951;
        public const int Elnenor_Media_HasAIOCR = 3952;
        public const int Elnenor_Media_HasAIAudioAnalyze = 3953;


        /// <summary>
        /// Two-column lookup table: column 0 is an external image property id and column 1 the
        /// field id it converts to. The int constants widen implicitly to long. Lookup is a linear
        /// scan, so the roughly ascending key order is not relied on. The first row {0, 0} is never
        /// reached, because ids below 270 are rejected first. Keys 1486 and 37510 both map to
        /// Elnenor_EXIF_UserComment. Keys follow the well-known EXIF/TIFF tag numbering, for
        /// example 33434 to exposure time and 33437 to F-number.
        /// </summary>
        static long[,] m_PropIdConversionList = new long[,] 
        { {0, 0 }, 
        //property ids between 0 - 270 are reserved to the system
        { 270, Elnenor_Media_Image_ImageDesc},
        { 271, Elnenor_Media_Image_EquipMake},
        { 272, Elnenor_Media_Image_EquipModel},
        { 305, Elnenor_Media_Image_SoftwareUsed},
        { 315, Elnenor_EXIF_Artist},
        { 1486, Elnenor_EXIF_UserComment},
        { 33434, Elnenor_EXIF_ExposureTime},
        { 33437, Elnenor_EXIF_FNumber},
        { 34850, Elnenor_EXIF_ExposureProgram},
        { 34852, Elnenor_EXIF_SpectSensitivity},
        { 34855, Elnenor_EXIF_ISOSpeedRatings},
        { 34856, Elnenor_EXIF_OECF},
        { 36864, Elnenor_EXIF_ExifVersion},
		{ 36867, Elnenor_EXIF_DateTime_Original},
        { 36868, Elnenor_EXIF_DateTime_Digitized},
        { 37121, Elnenor_EXIF_ComponentConfig},
        { 37122, Elnenor_EXIF_CompressedBitsPerPix},
        { 37377, Elnenor_EXIF_ShutterSpeed},
        { 37378, Elnenor_EXIF_Aperture},
        { 37379, Elnenor_EXIF_Brightness},
        { 37380, Elnenor_EXIF_ExposureBias},
        { 37381, Elnenor_EXIF_MaxAperture},
        { 37382, Elnenor_EXIF_SubjectDistance},
        { 37383, Elnenor_EXIF_MeteringMode},
        { 37384, Elnenor_EXIF_LightSource},
        { 37385, Elnenor_EXIF_Flash},
        { 37386, Elnenor_EXIF_FocalLength},
        { 37396, Elnenor_EXIF_SubjectArea},
		{ 37510, Elnenor_EXIF_UserComment},
        { 37520, Elnenor_EXIF_DateTime_SubSecTime},
        { 37521, Elnenor_EXIF_DateTime_SubSecOriginal},
        { 37522, Elnenor_EXIF_DateTime_SubSecDigitized},
        { 40960, Elnenor_EXIF_FlashpixVersion},
        { 40961, Elnenor_EXIF_ColorSpace},
        { 40964, Elnenor_EXIF_RelatedAudioFile},
        { 41483, Elnenor_EXIF_FlashEnergy},
        { 41484, Elnenor_EXIF_SFR},
        { 41486, Elnenor_EXIF_FocalPlaneXResolution},
        { 41487, Elnenor_EXIF_FocalPlaneYResolution},
        { 41488, Elnenor_EXIF_FocalPlaneResUnit},
        { 41492, Elnenor_EXIF_SubjectLocation},
        { 41493, Elnenor_EXIF_ExposureIndex},
        { 41495, Elnenor_EXIF_SensingMethod},
        { 41728, Elnenor_EXIF_FileSource},
        { 41729, Elnenor_EXIF_SceneType},
        { 41730, Elnenor_EXIF_CFAPattern},
        { 41985, Elnenor_EXIF_CustomRenderer},
        { 41986, Elnenor_EXIF_ExposureMode},
        { 41987, Elnenor_EXIF_WhiteBalance},
        { 41988, Elnenor_EXIF_DigitalZoomRatio},
        { 41989, Elnenor_EXIF_FocalLengthIn35mmFilm},
        { 41990, Elnenor_EXIF_SceneCaptureType},
        { 41991, Elnenor_EXIF_GainControl},
        { 41992, Elnenor_EXIF_Contrast},
        { 41993, Elnenor_EXIF_Saturation},
        { 41994, Elnenor_EXIF_Sharpness},
        { 41995, Elnenor_EXIF_DeviceSettingDescription},
        { 41996, Elnenor_EXIF_SubjectDistanceRange},
        { 42016, Elnenor_EXIF_ImageUniqueID}
        };

        /// <summary>
        /// Converts an image property id to a field id by a linear search of
        /// m_PropIdConversionList, returning 0 when none applies. For example, 33437 returns
        /// Elnenor_EXIF_FNumber (1500), 270 returns Elnenor_Media_Image_ImageDesc (1119), 37510
        /// returns 1486, and 500 matches no row and returns 0. The method reads shared static data
        /// and never writes it.
        /// </summary>
        public static long ConvertPropIdToFieldID(long propId)
        {
            // Every id below 270, including 0 and negatives, is refused here before the scan. 270
            // itself passes and converts to Elnenor_Media_Image_ImageDesc.
            if (propId < 270)
                return 0; //not convertible

            // GetLength(0) is the row count of the two-column array. Each iteration compares one
            // key, so the cost grows with every row added.
            for (int i= 0; i < m_PropIdConversionList.GetLength(0); i++)
            {
                // Keys are compared for exact equality. If a key were ever listed twice, the
                // earlier row would win and the later one would be unreachable.
                if (m_PropIdConversionList[i, 0] == propId)
                {
                    // Returns column 1 of the matching row, a field id widened to long. Callers
                    // storing it in an int must narrow it back, which fits every value currently
                    // in the table.
                    return m_PropIdConversionList[i, 1];
                }
            }

            // Reached when no key matches. The same 0 is returned for ids below 270, so callers
            // cannot tell a reserved id from an unknown one.
            return 0;
        }
    }


}
