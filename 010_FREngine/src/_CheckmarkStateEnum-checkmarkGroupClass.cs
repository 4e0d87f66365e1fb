/*
 * Declares the managed side of a COM type library: integer-backed enums whose explicit values are
 * exchanged with the COM side as plain numbers, plus three COM-imported classes whose extern
 * members the runtime forwards to a native object. Nothing here holds state or logic of its own.
 * Each call on blockClass, checkmarkBlockClass or checkmarkGroupClass crosses into native code,
 * and each enum value crosses as its number, so renumbering a member changes what the COM side
 * receives. The checkmark block and group classes share one persistence shape: copy from another
 * instance, save to or load from a file path, and save to or load from an int.
 */
namespace FREngine
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Zero is CMS_NotRecognized, so a default-initialized field of this type reads as not
    /// recognized rather than as either checked state. CMS_Corrected is a fourth separate value, so
    /// code that tests only Checked against NotChecked leaves 0 and 3 unhandled.
    /// </summary>
    public enum _CheckmarkStateEnum
    {
        
        CMS_NotRecognized = 0,
        
        CMS_Checked = 1,
        
        CMS_NotChecked = 2,
        
        CMS_Corrected = 3,
    }
    
    public enum _CheckmarkTypeEnum
    {
        
        CMT_Square = 0,
        
        CMT_Empty = 1,
        
        CMT_Custom = 2,
    }
    
    /// <summary>
    /// Numbering is not contiguous: 15 and 36 through 40 are unused, and CP_Latin5_ISO,
    /// CP_Cyrillic_MSDOS and CP_Bashkir sit at 41 to 43. Loops or arrays indexed by these values
    /// must not assume a dense range. C# allows any int to be cast to this type, so a value
    /// arriving from COM can be checked with Enum.IsDefined before it is treated as a named member.
    /// </summary>
    public enum _CodePageEnum
    {
        
        /// <summary>
        /// CP_Null is 0, which is what an unassigned field or array element of this type holds.
        /// </summary>
        CP_Null = 0,
        
        CP_Latin = 1,
        
        CP_Cyrillic = 2,
        
        CP_EasternEuropean = 3,
        
        CP_Baltic = 4,
        
        CP_Turkish = 5,
        
        CP_US_MSDOS = 6,
        
        CP_LatinI_MSDOS = 7,
        
        CP_Russian_MSDOS = 8,
        
        CP_Baltic_MSDOS = 9,
        
        CP_Turkish_IBM = 10,
        
        CP_Slavic_MSDOS = 11,
        
        CP_Greek = 12,
        
        CP_Greek_737 = 13,
        
        CP_Greek_869 = 14,
        
        CP_Latin_ISO = 16,
        
        CP_EasternEuropean_ISO = 17,
        
        CP_Turkish_ISO = 18,
        
        CP_Baltic_ISO = 19,
        
        CP_Cyrillic_ISO = 20,
        
        CP_Greek_ISO = 21,
        
        CP_KOI8 = 22,
        
        CP_Tatar = 23,
        
        CP_Tatar_MSDOS = 24,
        
        CP_Roman_Macintosh = 25,
        
        CP_Greek_Macintosh = 26,
        
        CP_Cyrillic_Macintosh = 27,
        
        CP_Ukrainian_Macintosh = 28,
        
        CP_Latin2_Macintosh = 29,
        
        CP_Icelandic_Macintosh = 30,
        
        CP_Turkish_Macintosh = 31,
        
        CP_Croatian_Macintosh = 32,
        
        CP_Armenian = 33,
        
        CP_Armenian_MSDOS = 34,
        
        CP_Armenian_Macintosh = 35,
        
        CP_Latin5_ISO = 41,
        
        CP_Cyrillic_MSDOS = 42,
        
        CP_Bashkir = 43,
    }
    
    /// <summary>
    /// This type is separate from _CodePageEnum, and a code page value must not be cast into it:
    /// CP_Cyrillic is 2, which would read here as CPT_Macintosh.
    /// </summary>
    public enum _CodePageTypeEnum
    {
        
        CPT_ANSI = 0,
        
        CPT_OEM = 1,
        
        CPT_Macintosh = 2,
        
        CPT_ISO = 3,
    }
    
    /// <summary>
    /// Four contiguous values from 0; the default value is DT_SystemDictionary.
    /// </summary>
    public enum _DictionaryTypeEnum
    {
        
        DT_SystemDictionary = 0,
        
        DT_UserDictionary = 1,
        
        DT_RegularExpression = 2,
        
        DT_ExternalDictionary = 3,
    }
    
    public enum _EnhancedImageColorVarietyEnum
    {
        
        EICV_DontKnow = 0,
        
        EICV_ManyColors = 1,
        
        EICV_FewColors = 2,
    }
    
    /// <summary>
    /// Values rise from EHL_None at 0 to EHL_AllText at 4 in declaration order, so ordered
    /// comparisons such as level &gt;= EHL_Standard follow that order.
    /// </summary>
    public enum _ErrorHiliteLevelEnum
    {
        
        EHL_None = 0,
        
        EHL_Scanty = 1,
        
        EHL_Standard = 2,
        
        EHL_Thorough = 3,
        
        EHL_AllText = 4,
    }
    
    /// <summary>
    /// EPF_DontSave is 0, so a default value of this type selects EPF_DontSave, not EPF_Automatic
    /// at 1.
    /// </summary>
    public enum _ExportPictureFormatEnum
    {
        
        EPF_DontSave = 0,
        
        EPF_Automatic = 1,
        
        EPF_JpegColor = 2,
        
        EPF_JpegGray = 3,
        
        EPF_PngColor = 4,
        
        EPF_PngGray = 5,
        
        EPF_PngBlackWhite = 6,
        
        EPF_ZipColor = 7,
        
        EPF_ZipGray = 8,
        
        EPF_LZWColor = 9,
        
        EPF_LZWGray = 10,
        
        EPF_CCITT4 = 11,
        
        EPF_BmpColor = 12,
        
        EPF_BmpGray = 13,
        
        EPF_BmpBlackWhite = 14,
    }
    
    /// <summary>
    /// Seven contiguous values, 0 to 6, with no zero-valued "none" member, so the default value is
    /// FREM_ImageSupport.
    /// </summary>
    public enum _FREngineModuleEnum
    {
        
        FREM_ImageSupport = 0,
        
        FREM_Export = 1,
        
        FREM_DocumentAnalyzer = 2,
        
        FREM_Recognizer = 3,
        
        FREM_RecognizerHP = 4,
        
        FREM_FormReader = 5,
        
        FREM_PDF = 6,
    }
    
    public enum _FieldMarkingTypeEnum
    {
        
        FMT_SimpleText = 0,
        
        FMT_UnderlinedText = 1,
        
        FMT_TextInFrame = 2,
        
        FMT_GreyBoxes = 3,
        
        FMT_CharBoxSeries = 4,
        
        FMT_SimpleComb = 5,
        
        FMT_CombInFrame = 6,
        
        FMT_PartitionedFrame = 7,
    }
    
    /// <summary>
    /// FEF_PDFA is 8, after FEF_PPT at 7, not next to FEF_PDF at 3, so code that groups the two PDF
    /// formats cannot use a numeric range and must list 3 and 8 separately.
    /// </summary>
    public enum _FileExportFormatEnum
    {
        
        FEF_RTF = 0,
        
        FEF_HTML = 1,
        
        FEF_XLS = 2,
        
        FEF_PDF = 3,
        
        FEF_DBF = 4,
        
        FEF_Text = 5,
        
        FEF_XML = 6,
        
        FEF_PPT = 7,
        
        FEF_PDFA = 8,
    }
    
    public enum _FontModeEnum
    {
        
        FM_UseStandardFonts = 0,
        
        FM_UseFontsFromIText = 1,
    }
    
    public enum _FontTypeEnum
    {
        
        FT_Serif = 0,
        
        FT_SansSerif = 1,
        
        FT_MonoSpace = 2,
    }
    
    public enum _HTMLFormatModeEnum
    {
        
        HFM_Format32 = 0,
        
        HFM_TwoFormats32_40 = 1,
        
        HFM_Format40 = 2,
    }
    
    public enum _HTMLSynthesisModeEnum
    {
        
        HSM_PlainText = 0,
        
        HSM_FormattedStream = 1,
        
        HSM_PageLayout = 2,
    }
    
    /// <summary>
    /// HS_Unknown is 0 and thus the default; the named schemes run 1 to 8 with no gaps.
    /// </summary>
    public enum _HyperlinkSchemeEnum
    {
        
        HS_Unknown = 0,
        
        HS_Local = 1,
        
        HS_Ftp = 2,
        
        HS_Gopher = 3,
        
        HS_Http = 4,
        
        HS_Https = 5,
        
        HS_File = 6,
        
        HS_News = 7,
        
        HS_Mailto = 8,
    }
    
    /// <summary>
    /// The order black-and-white, gray, color at 0, 1 and 2 matches _MemoryImageFormatEnum and
    /// _ScanPictureModeEnum, so an explicit cast between these three maps like to like. They are
    /// still distinct types and the compiler requires that cast.
    /// </summary>
    public enum _ImageColorTypeEnum
    {
        
        ICT_BlackWhite = 0,
        
        ICT_Gray = 1,
        
        ICT_Color = 2,
    }
    
    public enum _ImageCompressionEnum
    {
        
        IC_JpegLossy = 0,
        
        IC_TORLATIXLossless = 1,
        
        IC_Uncompressed = 2,
    }
    
    /// <summary>
    /// Unlike most enums here its name has no leading underscore, so references must use it exactly
    /// as written. Values run 0 to 42 without gaps. Colour depth and compression appear only in the
    /// member names, with no numeric pattern to derive one from the other: the Tiff members occupy
    /// 15 to 27 and again 31 to 36.
    /// </summary>
    public enum ImageFileFormatEnum
    {
        
        IFF_UnknownFormat = 0,
        
        IFF_BmpBwUncompressed = 1,
        
        IFF_BmpGrayUncompressed = 2,
        
        IFF_BmpColorUncompressed = 3,
        
        IFF_DcxBwPackbits = 4,
        
        IFF_DcxGrayPackbits = 5,
        
        IFF_DcxColorPackbits = 6,
        
        IFF_JpegGrayJfif = 7,
        
        IFF_JpegColorJfif = 8,
        
        IFF_PcxBwPackbits = 9,
        
        IFF_PcxGrayPackbits = 10,
        
        IFF_PcxColorPackbits = 11,
        
        IFF_PngBwPng = 12,
        
        IFF_PngGrayPng = 13,
        
        IFF_PngColorPng = 14,
        
        IFF_TiffBwUncompressed = 15,
        
        IFF_TiffBwCcittGroup3 = 16,
        
        IFF_TiffBwCcittGroup3Fax = 17,
        
        IFF_TiffBwCcittGroup4 = 18,
        
        IFF_TiffBwPackbits = 19,
        
        IFF_TiffGrayUncompressed = 20,
        
        IFF_TiffGrayPackbits = 21,
        
        IFF_TiffGrayJpegJfif = 22,
        
        IFF_TiffColorUncompressed = 23,
        
        IFF_TiffColorPackbits = 24,
        
        IFF_TiffColorJpegJfif = 25,
        
        IFF_TiffGrayTORLATIXLossless = 26,
        
        IFF_TiffColorTORLATIXLossless = 27,
        
        IFF_Jpeg2kGray = 28,
        
        IFF_Jpeg2kColor = 29,
        
        IFF_PDF = 30,
        
        IFF_TiffBwLZW = 31,
        
        IFF_TiffGrayLZW = 32,
        
        IFF_TiffColorLZW = 33,
        
        IFF_TiffBwZip = 34,
        
        IFF_TiffGrayZip = 35,
        
        IFF_TiffColorZip = 36,
        
        IFF_GifBwLZW = 37,
        
        IFF_GifGrayLZW = 38,
        
        IFF_GifColorLZW = 39,
        
        IFF_DjVuBw = 40,
        
        IFF_DjVuGray = 41,
        
        IFF_DjVuColor = 42,
    }
    
    public enum ImageTypeEnum
    {
        
        IT_Base = 0,
        
        IT_Deskewed = 1,
        
        IT_Preview = 2,
    }
    
    public enum _LanguageCategoryEnum
    {
        
        LC_CoreLanguage = 0,
        
        LC_AdditionalLanguage = 1,
        
        LC_ConstructedLanguage = 2,
        
        LC_FormalLanguage = 3,
    }
    
    /// <summary>
    /// LI_Null is 0 and the default. Values jump from 78 to 100 and skip others above that, such as
    /// 101 to 103, 125 and 130. This type cannot serve as a dense array index, and an integer
    /// received from COM may match no named member.
    /// </summary>
    public enum _LanguageIdEnum
    {
        
        LI_Null = 0,
        
        LI_EnglishUnitedStates = 1,
        
        LI_EnglishUnitedKingdom = 2,
        
        LI_EnglishAustralian = 3,
        
        LI_EnglishCanadian = 4,
        
        LI_EnglishNewZealand = 5,
        
        LI_EnglishIreland = 6,
        
        LI_EnglishSouthAfrica = 7,
        
        LI_EnglishJamaica = 8,
        
        LI_EnglishCaribbean = 9,
        
        LI_EnglishBelize = 10,
        
        LI_EnglishTrinidad = 11,
        
        LI_Bulgarian = 12,
        
        LI_Czech = 13,
        
        LI_Danish = 14,
        
        LI_GermanStandard = 15,
        
        LI_GermanSwiss = 16,
        
        LI_GermanAustrian = 17,
        
        LI_GermanLuxembourg = 18,
        
        LI_GermanLiechtenstein = 19,
        
        LI_Greek = 20,
        
        LI_SpanishTraditionalSort = 21,
        
        LI_SpanishMexican = 22,
        
        LI_SpanishModernSort = 23,
        
        LI_SpanishGuatemala = 24,
        
        LI_SpanishCostaRica = 25,
        
        LI_SpanishPanama = 26,
        
        LI_SpanishDominicanRepublic = 27,
        
        LI_SpanishVenezuela = 28,
        
        LI_SpanishColombia = 29,
        
        LI_SpanishPeru = 30,
        
        LI_SpanishArgentina = 31,
        
        LI_SpanishEcuador = 32,
        
        LI_SpanishChile = 33,
        
        LI_SpanishUruguay = 34,
        
        LI_SpanishParaguay = 35,
        
        LI_SpanishBolivia = 36,
        
        LI_SpanishElSalvador = 37,
        
        LI_SpanishHonduras = 38,
        
        LI_SpanishNicaragua = 39,
        
        LI_SpanishPuertoRico = 40,
        
        LI_Finnish = 41,
        
        LI_FrenchStandard = 42,
        
        LI_FrenchBelgian = 43,
        
        LI_FrenchCanadian = 44,
        
        LI_FrenchSwiss = 45,
        
        LI_FrenchLuxembourg = 46,
        
        LI_Hungarian = 47,
        
        LI_Icelandic = 48,
        
        LI_ItalianStandard = 49,
        
        LI_ItalianSwiss = 50,
        
        LI_DutchStandard = 51,
        
        LI_DutchBelgian = 52,
        
        LI_NorwegianBokmal = 53,
        
        LI_NorwegianNynorsk = 54,
        
        LI_Polish = 55,
        
        LI_PortugueseBrazilian = 56,
        
        LI_PortugueseStandard = 57,
        
        LI_Romanian = 58,
        
        LI_Russian = 59,
        
        LI_Croatian = 60,
        
        LI_SerbianLatin = 61,
        
        LI_SerbianCyrillic = 62,
        
        LI_Slovak = 63,
        
        LI_Swedish = 64,
        
        LI_SwedishFinland = 65,
        
        LI_Turkish = 66,
        
        LI_Slovenian = 67,
        
        LI_Afrikaans = 68,
        
        LI_Albanian = 69,
        
        LI_Basque = 70,
        
        LI_Belarusian = 71,
        
        LI_Catalan = 72,
        
        LI_Estonian = 73,
        
        LI_Faeroese = 74,
        
        LI_Indonesian = 75,
        
        LI_Latvian = 76,
        
        LI_Lithuanian = 77,
        
        LI_Ukrainian = 78,
        
        LI_Thai = 100,
        
        LI_Hebrew = 104,
        
        LI_Macedonian = 105,
        
        LI_Swahili = 106,
        
        LI_Tatar = 107,
        
        LI_Irish = 108,
        
        LI_Tagalog = 109,
        
        /// <summary>
        /// LI_User sits at 110 inside the run of named languages, so a numeric range such as 100 to
        /// 296 includes it.
        /// </summary>
        LI_User = 110,
        
        LI_MalayMalaysian = 111,
        
        LI_MalayBruneiDarussalam = 112,
        
        LI_Maori = 113,
        
        LI_RomanianMoldavia = 114,
        
        LI_RhaetoRomanic = 115,
        
        LI_Breton = 116,
        
        LI_Esperanto = 117,
        
        LI_Fijian = 118,
        
        LI_Hawaiian = 119,
        
        LI_Latin = 120,
        
        LI_Provencal = 121,
        
        LI_Samoan = 122,
        
        LI_Welsh = 123,
        
        LI_Chechen = 124,
        
        LI_CrimeanTatar = 126,
        
        LI_Mongol = 127,
        
        LI_Ossetic = 128,
        
        LI_Kabardian = 129,
        
        LI_ArmenianEastern = 131,
        
        LI_ArmenianWestern = 132,
        
        LI_ArmenianGrabar = 133,
        
        LI_GermanNewSpelling = 134,
        
        LI_RussianOldSpelling = 135,
        
        LI_AzeriCyrillic = 137,
        
        LI_AzeriLatin = 138,
        
        LI_EnglishPhilippines = 142,
        
        LI_EnglishZimbabwe = 143,
        
        LI_FrenchMonaco = 145,
        
        LI_GaelicScottish = 146,
        
        LI_Kazakh = 153,
        
        LI_Lappish = 157,
        
        LI_LithuanianClassic = 158,
        
        LI_Maltese = 160,
        
        LI_RussianMoldavia = 167,
        
        LI_Sorbian = 170,
        
        LI_Tswana = 176,
        
        LI_UzbekCyrillic = 179,
        
        LI_UzbekLatin = 180,
        
        LI_Xhosa = 182,
        
        LI_Zulu = 183,
        
        LI_Abkhaz = 185,
        
        LI_Adyghe = 186,
        
        LI_Awar = 187,
        
        LI_Agul = 188,
        
        LI_Altaic = 189,
        
        LI_Aymara = 190,
        
        LI_Bashkir = 191,
        
        LI_Bemba = 192,
        
        LI_Blackfoot = 193,
        
        LI_Bugotu = 194,
        
        LI_Buryat = 195,
        
        LI_Chamorro = 196,
        
        LI_Chukcha = 197,
        
        LI_Chuvash = 198,
        
        LI_Corsican = 199,
        
        LI_Crow = 200,
        
        LI_Dargwa = 201,
        
        LI_Dungan = 202,
        
        LI_EskimoCyrillic = 203,
        
        LI_Even = 204,
        
        LI_Evenki = 205,
        
        LI_Frisian = 206,
        
        LI_Friulian = 207,
        
        LI_Gagauz = 208,
        
        LI_Galician = 209,
        
        LI_Ganda = 210,
        
        LI_EskimoLatin = 211,
        
        LI_Guarani = 212,
        
        LI_Hani = 213,
        
        LI_Ido = 214,
        
        LI_Ingush = 215,
        
        LI_Interlingua = 216,
        
        LI_Kalmyk = 217,
        
        LI_Karakalpak = 218,
        
        LI_KarachayBalkar = 219,
        
        LI_Kasub = 220,
        
        LI_Kawa = 221,
        
        LI_Khakas = 222,
        
        LI_Khanty = 223,
        
        LI_Kikuyu = 224,
        
        LI_Kirgiz = 225,
        
        LI_Kongo = 228,
        
        LI_Koryak = 229,
        
        LI_Kpelle = 230,
        
        LI_Kumyk = 231,
        
        LI_Kurdish = 232,
        
        LI_Lak = 234,
        
        LI_Lezgin = 235,
        
        LI_Luba = 236,
        
        LI_Malagasy = 237,
        
        LI_Malinke = 238,
        
        LI_Mansi = 239,
        
        LI_Mari = 240,
        
        LI_Maya = 241,
        
        LI_Miao = 242,
        
        LI_Minankabaw = 243,
        
        LI_Mohawk = 244,
        
        LI_Mordvin = 245,
        
        LI_Nahuatl = 246,
        
        LI_Nenets = 248,
        
        LI_Nivkh = 249,
        
        LI_Nogay = 250,
        
        LI_Nyanja = 251,
        
        LI_Occidental = 252,
        
        LI_Ojibway = 253,
        
        LI_Papiamento = 255,
        
        LI_PidginEnglish = 256,
        
        LI_Quechua = 257,
        
        LI_Romany = 258,
        
        LI_Ruanda = 259,
        
        LI_Rundi = 260,
        
        LI_Selkup = 261,
        
        LI_Shona = 262,
        
        LI_Sioux = 263,
        
        LI_Somali = 264,
        
        LI_Sotho = 265,
        
        LI_Sunda = 266,
        
        LI_Swazi = 267,
        
        LI_Tabassaran = 268,
        
        LI_Tajik = 269,
        
        LI_Tahitian = 270,
        
        LI_Tinpo = 271,
        
        LI_Tongan = 272,
        
        LI_Tun = 273,
        
        LI_Turkmen = 274,
        
        LI_Tuvin = 275,
        
        LI_Udmurt = 276,
        
        LI_UighurCyrillic = 277,
        
        LI_Visayan = 278,
        
        LI_Wolof = 279,
        
        LI_Yakut = 280,
        
        LI_Zapotec = 281,
        
        LI_Hausa = 282,
        
        LI_OldEnglish = 285,
        
        LI_OldGerman = 286,
        
        LI_OldFrench = 287,
        
        LI_OldItalian = 288,
        
        LI_OldSpanish = 289,
        
        LI_EnglishLaw = 290,
        
        LI_GermanLaw = 291,
        
        LI_GermanNewSpellingLaw = 292,
        
        LI_EnglishMedical = 293,
        
        LI_GermanMedical = 294,
        
        LI_GermanNewSpellingMedical = 295,
        
        LI_UighurLatin = 296,
    }
    
    public enum _LicenseCounterUnitMeasureEnum
    {
        
        LCM_Pages = 0,
        
        LCM_Characters = 1,
    }
    
    /// <summary>
    /// LLP_Infinite has the highest value, 5, so ordered comparisons place it after LLP_Year.
    /// </summary>
    public enum _LicenseLimitationPeriodEnum
    {
        
        LLP_Hour = 0,
        
        LLP_Day = 1,
        
        LLP_Week = 2,
        
        LLP_Month = 3,
        
        LLP_Year = 4,
        
        LLP_Infinite = 5,
    }
    
    public enum _MemoryImageFormatEnum
    {
        
        MIF_BlackAndWhite = 0,
        
        MIF_Gray = 1,
        
        MIF_Color = 2,
    }
    
    /// <summary>
    /// Unused values include 8, 10 to 12 and 21 to 22. The numbers do not line up with
    /// _LanguageIdEnum: ML_Russian is 1 while LI_Russian is 59. Converting between the two types
    /// therefore needs an explicit member-by-member mapping, not a cast.
    /// </summary>
    public enum _MessagesLanguageEnum
    {
        
        ML_English = 0,
        
        ML_Russian = 1,
        
        ML_German = 2,
        
        ML_French = 3,
        
        ML_Ukrainian = 4,
        
        ML_Spanish = 5,
        
        ML_Italian = 6,
        
        ML_DutchStandard = 7,
        
        ML_Swedish = 9,
        
        ML_Portuguese = 13,
        
        ML_Slovak = 14,
        
        ML_Polish = 15,
        
        ML_Czech = 16,
        
        ML_Hungarian = 17,
        
        ML_Lithuanian = 18,
        
        ML_Latvian = 19,
        
        ML_Estonian = 20,
        
        ML_Bulgarian = 23,
        
        ML_Turkish = 24,
    }
    
    public enum _MonospaceDetectionModeEnum
    {
        
        MDM_Auto = 0,
        
        MDM_NotMonospace = 1,
        
        MDM_Monospace = 2,
    }
    
    /// <summary>
    /// The PEM_ prefix is shared with _ParagraphExtractionModeEnum. Members must be qualified with
    /// their enum type, and PEM_TextOnly and PEM_NormalExtraction are both 0 but belong to
    /// unrelated types.
    /// </summary>
    public enum _PDFExportModeEnum
    {
        
        PEM_TextOnly = 0,
        
        PEM_TextOnImage = 1,
        
        PEM_ImageOnText = 2,
        
        PEM_ImageOnly = 3,
    }
    
    /// <summary>
    /// Each value is the bit count in the member name divided by eight: 40 / 8 = 5 and 128 / 8 =
    /// 16, rising by one for every 8 bits. No member is 0, so default(_PDFKeyLengthEnum) holds an
    /// unnamed value, and a field of this type needs an explicit assignment before it is passed on.
    /// </summary>
    public enum _PDFKeyLengthEnum
    {
        
        PDFKL_40Bit = 5,
        
        PDFKL_48Bit = 6,
        
        PDFKL_56Bit = 7,
        
        PDFKL_64Bit = 8,
        
        PDFKL_72Bit = 9,
        
        PDFKL_80Bit = 10,
        
        PDFKL_88Bit = 11,
        
        PDFKL_96Bit = 12,
        
        PDFKL_104Bit = 13,
        
        PDFKL_112Bit = 14,
        
        PDFKL_120Bit = 15,
        
        PDFKL_128Bit = 16,
    }
    
    /// <summary>
    /// Each VersionNN value equals the last digit of NN, so PVN_Version15 is 5. Zero and 2 are
    /// unused, which means default(_PDFVersionEnum) is 0 and matches no member, not PVN_Auto.
    /// </summary>
    public enum _PDFVersionEnum
    {
        
        PVN_Auto = 1,
        
        PVN_Version13 = 3,
        
        PVN_Version14 = 4,
        
        PVN_Version15 = 5,
        
        PVN_Version16 = 6,
    }
    
    public enum _PageSplitDirectionEnum
    {
        
        PSD_HorizontalSplit = 0,
        
        PSD_VerticalSplit = 1,
        
        PSD_NoneSplit = 2,
    }
    
    /// <summary>
    /// PA_Center is 1 and PA_Right is 2, the reverse of _ParagraphTabAlignmentEnum, where PTA_Right
    /// is 1 and PTA_Center is 2. Casting one type to the other turns centered into right-aligned.
    /// </summary>
    public enum _ParagraphAlignmentEnum
    {
        
        PA_Left = 0,
        
        PA_Center = 1,
        
        PA_Right = 2,
        
        PA_Justify = 3,
    }
    
    public enum _ParagraphExtractionModeEnum
    {
        
        PEM_NormalExtraction = 0,
        
        PEM_RoughExtraction = 1,
        
        PEM_SingleLineParagraphsWithSpaceFormatting = 2,
        
        PEM_SingleLineParagraphsWithWordSeparationOnly = 3,
    }
    
    public enum _ParagraphTabAlignmentEnum
    {
        
        PTA_Left = 0,
        
        PTA_Right = 1,
        
        PTA_Center = 2,
    }
    
    /// <summary>
    /// PSM_Unknown is 0, so an unassigned value of this type reads as unknown rather than as any of
    /// the three RTF modes.
    /// </summary>
    public enum _RTFPageSynthesisModeEnum
    {
        
        PSM_Unknown = 0,
        
        PSM_RTFPlainText = 1,
        
        PSM_RTFFormatParagraphs = 2,
        
        PSM_RTFColumns = 3,
    }
    
    /// <summary>
    /// RT_Counterclockwise is 2 and RT_Upsidedown is 3, while _TextOrientationEnum uses 2 for
    /// upside-down and 3 for counterclockwise. _ScanPageRotationAngleEnum uses 1 to 3 for 90, 180
    /// and 270. A raw cast between these types changes the rotation, so convert member by member.
    /// </summary>
    public enum _RotationTypeEnum
    {
        
        RT_NoRotation = 0,
        
        RT_Clockwise = 1,
        
        RT_Counterclockwise = 2,
        
        RT_Upsidedown = 3,
    }
    
    public enum _ScanBrightnessControlEnum
    {
        
        SBC_Fine = 0,
        
        SBC_Scanner = 1,
        
        SBC_Manual = 2,
    }
    
    public enum _ScanOptionsInterfaceTypeEnum
    {
        
        SOIT_None = 0,
        
        SOIT_Twain = 1,
        
        SOIT_Fine = 2,
    }
    
    public enum _ScanPageOrientationEnum
    {
        
        SPO_Portrait = 0,
        
        SPO_Landscape = 1,
    }
    
    /// <summary>
    /// Each value times 90 gives the angle in the member name: SPRA_Rotation270 is 3, and 3 × 90 =
    /// 270.
    /// </summary>
    public enum _ScanPageRotationAngleEnum
    {
        
        SPRA_Rotation0 = 0,
        
        SPRA_Rotation90 = 1,
        
        SPRA_Rotation180 = 2,
        
        SPRA_Rotation270 = 3,
    }
    
    /// <summary>
    /// The named sizes run 0 to 43 without gaps, but SPS_Custom is 65535 (0xFFFF). A check such as
    /// value &lt;= SPS_EnvelopeMonarch excludes it, and a lookup table sized by the highest value
    /// would need 65536 entries.
    /// </summary>
    public enum _ScanPaperSizeEnum
    {
        
        SPS_None = 0,
        
        SPS_BroadSheet = 1,
        
        SPS_Tabloid = 2,
        
        SPS_Double = 3,
        
        SPS_Fanfold = 4,
        
        SPS_Legal = 5,
        
        SPS_Folio = 6,
        
        SPS_Letter = 7,
        
        SPS_Slide = 8,
        
        SPS_Executive = 9,
        
        SPS_Statement = 10,
        
        SPS_GermanLegalFanfold = 11,
        
        SPS_GermanFanfold = 12,
        
        SPS_A0 = 13,
        
        SPS_A1 = 14,
        
        SPS_A2 = 15,
        
        SPS_A3 = 16,
        
        SPS_A4 = 17,
        
        SPS_A5 = 18,
        
        SPS_B1_ISO = 19,
        
        SPS_B2_ISO = 20,
        
        SPS_B3_ISO = 21,
        
        SPS_B4_ISO = 22,
        
        SPS_B5_ISO = 23,
        
        SPS_B6_ISO = 24,
        
        SPS_B4_JIS = 25,
        
        SPS_B5_JIS = 26,
        
        SPS_B6_JIS = 27,
        
        SPS_C3 = 28,
        
        SPS_C4 = 29,
        
        SPS_C5 = 30,
        
        SPS_C6 = 31,
        
        SPS_RA2 = 32,
        
        SPS_RA3 = 33,
        
        SPS_RA4 = 34,
        
        SPS_QUARTO = 35,
        
        SPS_DL = 36,
        
        SPS_Envelope14 = 37,
        
        SPS_Envelope12 = 38,
        
        SPS_Envelope11 = 39,
        
        SPS_Envelope10 = 40,
        
        SPS_Envelope9 = 41,
        
        SPS_EnvelopeCheck = 42,
        
        SPS_EnvelopeMonarch = 43,
        
        SPS_Custom = 65535,
    }
    
    public enum _ScanPictureModeEnum
    {
        
        SPM_BlackAndWhite = 0,
        
        SPM_Grayscale = 1,
        
        SPM_Color = 2,
    }
    
    /// <summary>
    /// TST_Absent is 0 and TST_Unknown is 1, so the default value of this type is Absent, not
    /// Unknown.
    /// </summary>
    public enum TableSeparatorTypeEnum
    {
        
        TST_Absent = 0,
        
        TST_Unknown = 1,
        
        TST_White = 2,
        
        TST_Black = 3,
    }
    
    /// <summary>
    /// Only TMR_OK is 0, and the other three results are 1 to 3. A test of value == 0 therefore
    /// separates TMR_OK from every other named result.
    /// </summary>
    public enum TemplateMatchResultEnum
    {
        
        TMR_OK = 0,
        
        TMR_PageEmpty = 1,
        
        TMR_CantMatchTemplate = 2,
        
        TMR_CanceledByUser = 3,
    }
    
    public enum _TextCategoryEnum
    {
        
        TC_Unknown = 0,
        
        TC_NaturalText = 1,
        
        TC_TableCells = 2,
        
        TC_FormFields = 3,
        
        TC_Listing = 4,
    }
    
    public enum _TextEncodingTypeEnum
    {
        
        TET_Simple = 0,
        
        TET_UTF8 = 1,
        
        TET_UTF16 = 2,
    }
    
    public enum _TextExtractionModeEnum
    {
        
        TEM_AutoDetect = 0,
        
        TEM_Both = 1,
        
        TEM_RecognitionOnly = 2,
        
        TEM_PdfInfoOnly = 3,
    }
    
    public enum _TextLanguageLetterSetEnum
    {
        
        TLLS_InterwordPunctuators = 0,
        
        TLLS_ProhibitedLetters = 1,
        
        TLLS_Prefixes = 2,
        
        TLLS_Suffixes = 3,
    }
    
    public enum _TextOrientationEnum
    {
        
        TO_Normal = 0,
        
        TO_RotatedClockwise = 1,
        
        TO_RotatedUpsidedown = 2,
        
        TO_RotatedCounterclockwise = 3,
    }
    
    /// <summary>
    /// TT_ToBeDetected is the last value, 10, not 0, so a default-initialized field holds TT_Normal
    /// rather than asking for detection.
    /// </summary>
    public enum _TextTypeEnum
    {
        
        TT_Normal = 0,
        
        TT_Typewriter = 1,
        
        TT_Matrix = 2,
        
        TT_Index = 3,
        
        TT_Handprinted = 4,
        
        TT_OCR_A = 5,
        
        TT_OCR_B = 6,
        
        TT_MICR_E13B = 7,
        
        TT_MICR_CMC7 = 8,
        
        TT_Gothic = 9,
        
        TT_ToBeDetected = 10,
    }
    
    /// <summary>
    /// WMT_NoSuitableModel is the last value, 15, not 0, so the default value of this type is
    /// WMT_MonolingualWord.
    /// </summary>
    public enum _WordModelTypeEnum
    {
        
        WMT_MonolingualWord = 0,
        
        WMT_RegExpWord = 1,
        
        WMT_BilingualComposite = 2,
        
        WMT_Acronym = 3,
        
        WMT_Number = 4,
        
        WMT_NumberWithQualifier = 5,
        
        WMT_WordNumberComposite = 6,
        
        WMT_BilingualWordNumberComposite = 7,
        
        WMT_RomanNumber = 8,
        
        WMT_MonilingualWordWithExtras = 9,
        
        WMT_MixedFormDictionaryWord = 10,
        
        WMT_PhoneNumber = 11,
        
        WMT_Punctuation = 12,
        
        WMT_FileName = 13,
        
        WMT_UrlOrEmail = 14,
        
        WMT_NoSuitableModel = 15,
    }
    
    /// <summary>
    /// WS_Auto is 0 and thus the default. The styles 1 to 24 are not in alphabetical order, so
    /// sorting by value does not sort by name.
    /// </summary>
    public enum WritingStyleEnum
    {
        
        WS_Auto = 0,
        
        WS_American = 1,
        
        WS_German = 2,
        
        WS_Russian = 3,
        
        WS_Polish = 4,
        
        WS_Thai = 5,
        
        WS_Japanese = 6,
        
        WS_Arabic = 7,
        
        WS_Baltic = 8,
        
        WS_British = 9,
        
        WS_Bulgarian = 10,
        
        WS_Canadian = 11,
        
        WS_Czech = 12,
        
        WS_Croatian = 13,
        
        WS_French = 14,
        
        WS_Greek = 15,
        
        WS_Hungarian = 16,
        
        WS_Italian = 17,
        
        WS_Romanian = 18,
        
        WS_Slovak = 19,
        
        WS_Spanish = 20,
        
        WS_Turkish = 21,
        
        WS_Ukrainian = 22,
        
        WS_Common = 23,
        
        WS_Chinese = 24,
    }
    
    /// <summary>
    /// XLFF_BIFF8 is 0 and XLFF_BIFF5 is 1, so the numeric order runs opposite to the numbers in
    /// the names, and the default is BIFF8.
    /// </summary>
    public enum _XLFileFormatEnum
    {
        
        XLFF_BIFF8 = 0,
        
        XLFF_BIFF5 = 1,
        
        XLFF_DoubleStream = 2,
    }
    
    /// <summary>
    /// The attributes make this a COM-imported class. Creating it with new asks COM for the class
    /// identified by the GUID, and fails with an exception if no such class is registered.
    /// ClassInterfaceType.None means no extra class interface is generated, so its members are
    /// reached through IBlock and block.
    /// </summary>
    [GuidAttribute("80002003-0000-1056-976E-008048D53AE3")]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [ComImportAttribute()]
    public class blockClass : IBlock, block
    {
        
        /// <summary>
        /// The extern and InternalCall markers mean the runtime routes the call to the COM object,
        /// and a failing HRESULT comes back as an exception. deltaX and deltaY are signed ints, so
        /// negative offsets pass through unchanged.
        /// </summary>
        [DispIdAttribute(6)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Move(int deltaX, int deltaY);
        /// <summary>
        /// These getters have no managed body or cache; each read is a separate call into the COM
        /// object. None has a setter, so nothing on this class assigns a new type, name or
        /// properties object.
        /// </summary>
        public virtual extern BlockTypeEnum Type { get; }
        public virtual extern string Name { get; }
        public virtual extern TextBlockProperties TextBlockProperties { get; }
        public virtual extern BarcodeBlockProperties BarcodeBlockProperties { get; }
        public virtual extern CheckmarkBlockProperties CheckmarkBlockProperties { get; }
        public virtual extern CheckmarkGroupProperties CheckmarkGroupProperties { get; }
    }
    
    /// <summary>
    /// COM-imported the same way as blockClass under its own GUID, and reached through
    /// ICheckmarkBlock and checkmarkBlock. Its members carry DispIds 8 to 13.
    /// </summary>
    [GuidAttribute("80002040-0000-1056-976E-008048D53AE3")]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [ComImportAttribute()]
    public class checkmarkBlockClass : ICheckmarkBlock, checkmarkBlock
    {
        
        /// <summary>
        /// Parameters are ordered Left, Top, Right, Bottom rather than x, y, width, height. All
        /// four are plain ints handed to COM with no managed check.
        /// </summary>
        [DispIdAttribute(8)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void SetRect(int Left, int Top, int Right, int Bottom);
        
        /// <summary>
        /// The source is marshalled as a COM interface pointer. Any object implementing
        /// checkmarkBlock can be passed, not only a checkmarkBlockClass instance.
        /// </summary>
        [DispIdAttribute(9)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void CopyFrom([MarshalAs(UnmanagedType.Interface)] checkmarkBlock From);
        
        /// <summary>
        /// The path string is converted to a BSTR for the call, and any failure reported by COM
        /// surfaces as an exception rather than a return value.
        /// </summary>
        [DispIdAttribute(10)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void SaveToFile([MarshalAs(UnmanagedType.BStr)] string Path);

        /// <summary>
        /// Takes the path in the same BSTR form as SaveToFile. The class keeps no managed fields,
        /// so whatever is loaded lives only in the COM object.
        /// </summary>
        [DispIdAttribute(11)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void LoadFromFile([MarshalAs(UnmanagedType.BStr)] string Path);
        
        /// <summary>
        /// The result is a plain int. This class neither wraps, tracks nor frees it, so its
        /// lifetime is up to the caller.
        /// </summary>
        [DispIdAttribute(12)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern int SaveToMemory();
        
        /// <summary>
        /// Takes an int named HGlobal, the same type SaveToMemory returns. The value goes to COM as
        /// is, with no check on the managed side.
        /// </summary>
        [DispIdAttribute(13)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void LoadFromMemory(int HGlobal);
    }
    
    /// <summary>
    /// The same COM import pattern under a third GUID. Its persistence members mirror
    /// checkmarkBlockClass but sit at DispIds 10 to 14, two higher each, so DispIds must not be
    /// copied from one class to the other.
    /// </summary>
    [GuidAttribute("80002041-0000-1056-976E-008048D53AE3")]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [ComImportAttribute()]
    public class checkmarkGroupClass : ICheckmarkGroup, checkmarkGroup
    {
        
        /// <summary>
        /// Accepts any checkmarkGroup interface. There is no overload taking a checkmarkBlock, so a
        /// block and a group cannot be copied into each other through these methods.
        /// </summary>
        [DispIdAttribute(10)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void CopyFrom([MarshalAs(UnmanagedType.Interface)] checkmarkGroup From);
        
        /// <summary>
        /// The path is marshalled as a BSTR, as in the block class, and a failing HRESULT becomes
        /// an exception.
        /// </summary>
        [DispIdAttribute(11)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void SaveToFile([MarshalAs(UnmanagedType.BStr)] string Path);
        
        [DispIdAttribute(12)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void LoadFromFile([MarshalAs(UnmanagedType.BStr)] string Path);
        
        /// <summary>
        /// Returns a plain int, as in checkmarkBlockClass. Nothing ties the value to the group that
        /// produced it, so passing it to a block's LoadFromMemory still compiles.
        /// </summary>
        [DispIdAttribute(13)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern int SaveToMemory();
        
        /// <summary>
        /// No managed validation happens before the int reaches COM. Which object it came from is
        /// not checked here.
        /// </summary>
        [DispIdAttribute(14)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void LoadFromMemory(int HGlobal);
    }
}
