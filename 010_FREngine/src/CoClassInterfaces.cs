/*
 * Declares the names by which code reaches objects of the FREngine COM library. Each ComImport
 * interface carries the Guid that is used when an engine object is cast to it. Where it also
 * carries CoClass, C# turns `new X()` into creating an XClass object and returning it typed as X.
 * Interfaces without CoClass, such as ImageDocument, cannot be created with new;
 * IEngine.PrepareAndOpenImage is one call that returns them. The interfaces after XMLExportParams
 * have neither ComImport nor Guid. They are plain managed interfaces that other declarations, such
 * as documentInfo, can name and derive from.
 */
using System.Runtime.InteropServices;

namespace FREngine
{
    // Coclass interfaces: each X stands for its interface IX, and where the part declares the coclass
    // XClass, names it, so that code can use X for the engine's objects as the other pieces do.
    // Types whose IX is not in this part are declared empty.
    [ComImport, Guid("80001052-0000-1056-976E-008048D53AE3"), CoClass(typeof(BarcodeAnalysisParamsClass))]
    public interface BarcodeAnalysisParams : IBarcodeAnalysisParams
    {
    }

    /// <summary>
    /// None of these declarations adds a member, so every call made through BarcodeParams is a
    /// member it inherits from IBarcodeParams; members are added or changed on the I-prefixed
    /// interface, never here.
    /// </summary>
    [ComImport, Guid("8000101F-0000-1056-976E-008048D53AE3"), CoClass(typeof(BarcodeParamsClass))]
    public interface BarcodeParams : IBarcodeParams
    {
    }

    /// <summary>
    /// A Guid must not be edited: casting an engine object to BaseLanguage queries the object for
    /// exactly this value, and a changed value makes that cast throw InvalidCastException.
    /// </summary>
    [ComImport, Guid("8000100F-0000-1056-976E-008048D53AE3"), CoClass(typeof(BaseLanguageClass))]
    public interface BaseLanguage : IBaseLanguage
    {
    }

    [ComImport, Guid("8000100E-0000-1056-976E-008048D53AE3"), CoClass(typeof(BaseLanguagesClass))]
    public interface BaseLanguages : IBaseLanguages
    {
    }

    [ComImport, Guid("8000101A-0000-1056-976E-008048D53AE3"), CoClass(typeof(BlackSeparatorsClass))]
    public interface BlackSeparators : IBlackSeparators
    {
    }

    /// <summary>
    /// Both the interface and its coclass start with a lowercase letter, block and blockClass. C#
    /// names are case-sensitive, so callers must write new block() and not Block.
    /// </summary>
    [ComImport, Guid("80001003-0000-1056-976E-008048D53AE3"), CoClass(typeof(blockClass))]
    public interface block : IBlock
    {
    }

    [ComImport, Guid("80001002-0000-1056-976E-008048D53AE3"), CoClass(typeof(BlocksCollectionClass))]
    public interface BlocksCollection : IBlocksCollection
    {
    }

    /// <summary>
    /// CharacterRecognitionVariants is a COM interface, but the single CharacterRecognitionVariant
    /// further down is an empty managed interface with no Guid, so nothing can be called through
    /// it.
    /// </summary>
    [ComImport, Guid("8000106B-0000-1056-976E-008048D53AE3"), CoClass(typeof(CharacterRecognitionVariantsClass))]
    public interface CharacterRecognitionVariants : ICharacterRecognitionVariants
    {
    }

    [ComImport, Guid("8000107A-0000-1056-976E-008048D53AE3"), CoClass(typeof(CharHypothesesClass))]
    public interface CharHypotheses : ICharHypotheses
    {
    }

    [ComImport, Guid("80001016-0000-1056-976E-008048D53AE3"), CoClass(typeof(CharParamsClass))]
    public interface CharParams : ICharParams
    {
    }

    /// <summary>
    /// Same lowercase spelling as block: checkmarkBlock and checkmarkBlockClass, and checkmarkGroup
    /// below likewise.
    /// </summary>
    [ComImport, Guid("8000104A-0000-1056-976E-008048D53AE3"), CoClass(typeof(checkmarkBlockClass))]
    public interface checkmarkBlock : ICheckmarkBlock
    {
    }

    [ComImport, Guid("80001056-0000-1056-976E-008048D53AE3"), CoClass(typeof(CheckmarkBlockPropertiesClass))]
    public interface CheckmarkBlockProperties : ICheckmarkBlockProperties
    {
    }

    [ComImport, Guid("8000104F-0000-1056-976E-008048D53AE3"), CoClass(typeof(CheckmarkBlocksCollectionClass))]
    public interface CheckmarkBlocksCollection : ICheckmarkBlocksCollection
    {
    }

    [ComImport, Guid("8000104B-0000-1056-976E-008048D53AE3"), CoClass(typeof(checkmarkGroupClass))]
    public interface checkmarkGroup : ICheckmarkGroup
    {
    }

    [ComImport, Guid("80001057-0000-1056-976E-008048D53AE3"), CoClass(typeof(CheckmarkGroupPropertiesClass))]
    public interface CheckmarkGroupProperties : ICheckmarkGroupProperties
    {
    }

    [ComImport, Guid("8000104C-0000-1056-976E-008048D53AE3"), CoClass(typeof(CheckmarkGroupsCollectionClass))]
    public interface CheckmarkGroupsCollection : ICheckmarkGroupsCollection
    {
    }

    /// <summary>
    /// CheckmarkRecognizer adds no add_ methods of its own; the add_/remove_ pairs for its
    /// ReportProgress and ReportRecognizerTip events are declared on
    /// ICheckmarkRecognizerEvents_Event and DICheckmarkRecognizerEvents_Event.
    /// </summary>
    [ComImport, Guid("80001049-0000-1056-976E-008048D53AE3"), CoClass(typeof(CheckmarkRecognizerClass))]
    public interface CheckmarkRecognizer : ICheckmarkRecognizer
    {
    }

    [ComImport, Guid("8000102C-0000-1056-976E-008048D53AE3"), CoClass(typeof(DBFExportParamsClass))]
    public interface DBFExportParams : IDBFExportParams
    {
    }

    /// <summary>
    /// This non-generic Dictionary does not clash with
    /// System.Collections.Generic.Dictionary&lt;TKey,TValue&gt;, because C# tells types apart by
    /// their number of type parameters. In a file importing both, Dictionary without type arguments
    /// means this interface.
    /// </summary>
    [ComImport, Guid("8000102F-0000-1056-976E-008048D53AE3"), CoClass(typeof(DictionaryClass))]
    public interface Dictionary : IDictionary
    {
    }

    [ComImport, Guid("80001061-0000-1056-976E-008048D53AE3"), CoClass(typeof(DictionaryDescriptionsClass))]
    public interface DictionaryDescriptions : IDictionaryDescriptions
    {
    }

    [ComImport, Guid("80001030-0000-1056-976E-008048D53AE3"), CoClass(typeof(EnumDictionaryWordsClass))]
    public interface EnumDictionaryWords : IEnumDictionaryWords
    {
    }

    [ComImport, Guid("80001072-0000-1056-976E-008048D53AE3"), CoClass(typeof(ExternalDictionaryDescriptionClass))]
    public interface ExternalDictionaryDescription : IExternalDictionaryDescription
    {
    }

    [ComImport, Guid("80001070-0000-1056-976E-008048D53AE3"), CoClass(typeof(FlexibleDescriptionsCollectionClass))]
    public interface FlexibleDescriptionsCollection : IFlexibleDescriptionsCollection
    {
    }

    [ComImport, Guid("80001074-0000-1056-976E-008048D53AE3"), CoClass(typeof(FuzzyStringsCollectionClass))]
    public interface FuzzyStringsCollection : IFuzzyStringsCollection
    {
    }

    [ComImport, Guid("8000102D-0000-1056-976E-008048D53AE3"), CoClass(typeof(HTMLExportParamsClass))]
    public interface HTMLExportParams : IHTMLExportParams
    {
    }

    [ComImport, Guid("80001067-0000-1056-976E-008048D53AE3"), CoClass(typeof(HyperlinkClass))]
    public interface Hyperlink : IHyperlink
    {
    }

    [ComImport, Guid("80001024-0000-1056-976E-008048D53AE3"), CoClass(typeof(imageClass))]
    public interface image : IImage
    {
    }

    /// <summary>
    /// With no CoClass, `new ImageDocument()` does not compile. An ImageDocument comes from
    /// IEngine.PrepareAndOpenImage or PrepareAndOpenDib and is then passed into RecognizePage,
    /// ExtractBarcodes and the other page calls.
    /// </summary>
    [ComImport, Guid("80001023-0000-1056-976E-008048D53AE3")]
    public interface ImageDocument : IImageDocument
    {
    }

    /// <summary>
    /// ImageDocumentsCollection, ImageModification, ImageProcessingParams and JpegExtendedParams
    /// also lack CoClass, so code can only hold these objects, never create them with new.
    /// </summary>
    [ComImport, Guid("80001038-0000-1056-976E-008048D53AE3")]
    public interface ImageDocumentsCollection : IImageDocumentsCollection
    {
    }

    [ComImport, Guid("80001025-0000-1056-976E-008048D53AE3")]
    public interface ImageModification : IImageModification
    {
    }

    [ComImport, Guid("80001020-0000-1056-976E-008048D53AE3")]
    public interface ImageProcessingParams : IImageProcessingParams
    {
    }

    [ComImport, Guid("80001027-0000-1056-976E-008048D53AE3")]
    public interface JpegExtendedParams : IJpegExtendedParams
    {
    }

    /// <summary>
    /// A Layout can come from `new Layout()`, which builds a LayoutClass object, or from
    /// IEngine.CreateLayout. Either one is passed into AnalyzeAndRecognizePage, RecognizePage,
    /// ExtractBarcodes and MatchFormTemplate.
    /// </summary>
    [ComImport, Guid("80001001-0000-1056-976E-008048D53AE3"), CoClass(typeof(LayoutClass))]
    public interface Layout : ILayout
    {
    }

    [ComImport, Guid("80001039-0000-1056-976E-008048D53AE3"), CoClass(typeof(LayoutsCollectionClass))]
    public interface LayoutsCollection : ILayoutsCollection
    {
    }

    /// <summary>
    /// LDGEdge is a COM interface without CoClass, while LDGNode further down is only an empty
    /// managed interface.
    /// </summary>
    [ComImport, Guid("8000107E-0000-1056-976E-008048D53AE3")]
    public interface LDGEdge : ILDGEdge
    {
    }

    /// <summary>
    /// In a file that also imports System.ComponentModel, License is ambiguous with
    /// System.ComponentModel.License and must be written as FREngine.License.
    /// </summary>
    [ComImport, Guid("80001054-0000-1056-976E-008048D53AE3"), CoClass(typeof(LicenseClass))]
    public interface License : ILicense
    {
    }

    [ComImport, Guid("8000106D-0000-1056-976E-008048D53AE3"), CoClass(typeof(LicenseCollectionClass))]
    public interface LicenseCollection : ILicenseCollection
    {
    }

    [ComImport, Guid("80001037-0000-1056-976E-008048D53AE3"), CoClass(typeof(LongsCollectionClass))]
    public interface LongsCollection : ILongsCollection
    {
    }

    [ComImport, Guid("80001028-0000-1056-976E-008048D53AE3"), CoClass(typeof(MultipageImageWriterClass))]
    public interface MultipageImageWriter : IMultipageImageWriter
    {
    }

    [ComImport, Guid("8000101C-0000-1056-976E-008048D53AE3"), CoClass(typeof(PageAnalysisParamsClass))]
    public interface PageAnalysisParams : IPageAnalysisParams
    {
    }

    /// <summary>
    /// Besides `new PageProcessingParams()`, IEngine.CreatePageProcessingParams also yields this
    /// type; it is the Params argument of RecognizePage, AnalyzeAndRecognizePage and both
    /// plain-text recognition calls.
    /// </summary>
    [ComImport, Guid("80001021-0000-1056-976E-008048D53AE3"), CoClass(typeof(PageProcessingParamsClass))]
    public interface PageProcessingParams : IPageProcessingParams
    {
    }

    [ComImport, Guid("80001046-0000-1056-976E-008048D53AE3"), CoClass(typeof(PageSynthesisParamsClass))]
    public interface PageSynthesisParams : IPageSynthesisParams
    {
    }

    [ComImport, Guid("80001014-0000-1056-976E-008048D53AE3"), CoClass(typeof(ParagraphClass))]
    public interface Paragraph : IParagraph
    {
    }

    [ComImport, Guid("80001019-0000-1056-976E-008048D53AE3"), CoClass(typeof(ParagraphLineClass))]
    public interface ParagraphLine : IParagraphLine
    {
    }

    [ComImport, Guid("80001018-0000-1056-976E-008048D53AE3"), CoClass(typeof(ParagraphLinesClass))]
    public interface ParagraphLines : IParagraphLines
    {
    }

    [ComImport, Guid("80001015-0000-1056-976E-008048D53AE3"), CoClass(typeof(ParagraphParamsClass))]
    public interface ParagraphParams : IParagraphParams
    {
    }

    [ComImport, Guid("80001013-0000-1056-976E-008048D53AE3"), CoClass(typeof(ParagraphsClass))]
    public interface Paragraphs : IParagraphs
    {
    }

    [ComImport, Guid("80001035-0000-1056-976E-008048D53AE3"), CoClass(typeof(ParagraphTabInfoClass))]
    public interface ParagraphTabInfo : IParagraphTabInfo
    {
    }

    [ComImport, Guid("80001076-0000-1056-976E-008048D53AE3"), CoClass(typeof(PDFAExportParamsClass))]
    public interface PDFAExportParams : IPDFAExportParams
    {
    }

    [ComImport, Guid("8000102E-0000-1056-976E-008048D53AE3"), CoClass(typeof(PDFExportParamsClass))]
    public interface PDFExportParams : IPDFExportParams
    {
    }

    /// <summary>
    /// PlainText is what IEngine.RecognizeImageAsPlainText and RecognizeImageDocumentAsPlainText
    /// return.
    /// </summary>
    [ComImport, Guid("80001047-0000-1056-976E-008048D53AE3"), CoClass(typeof(PlainTextClass))]
    public interface PlainText : IPlainText
    {
    }

    [ComImport, Guid("80001051-0000-1056-976E-008048D53AE3"), CoClass(typeof(PPTExportParamsClass))]
    public interface PPTExportParams : IPPTExportParams
    {
    }

    [ComImport, Guid("80001010-0000-1056-976E-008048D53AE3"), CoClass(typeof(PredefinedLanguagesClass))]
    public interface PredefinedLanguages : IPredefinedLanguages
    {
    }

    /// <summary>
    /// PrepareImageMode is the PrepareMode argument of PrepareAndOpenImage, PrepareAndOpenDib and
    /// RecognizeImageAsPlainText.
    /// </summary>
    [ComImport, Guid("80001026-0000-1056-976E-008048D53AE3"), CoClass(typeof(PrepareImageModeClass))]
    public interface PrepareImageMode : IPrepareImageMode
    {
    }

    [ComImport, Guid("8000101E-0000-1056-976E-008048D53AE3"), CoClass(typeof(RecognizerParamsClass))]
    public interface RecognizerParams : IRecognizerParams
    {
    }

    [ComImport, Guid("80001060-0000-1056-976E-008048D53AE3"), CoClass(typeof(RegExpDictionaryDescriptionClass))]
    public interface RegExpDictionaryDescription : IRegExpDictionaryDescription
    {
    }

    /// <summary>
    /// In a file that also imports System.Drawing, Region is ambiguous with System.Drawing.Region
    /// and must be qualified, for example as FREngine.Region.
    /// </summary>
    [ComImport, Guid("80001022-0000-1056-976E-008048D53AE3"), CoClass(typeof(RegionClass))]
    public interface Region : IRegion
    {
    }

    [ComImport, Guid("80001029-0000-1056-976E-008048D53AE3"), CoClass(typeof(RTFExportParamsClass))]
    public interface RTFExportParams : IRTFExportParams
    {
    }

    /// <summary>
    /// The ProcessMessages event of the scan manager is attached through IScanManagerEvents_Event
    /// or DIScanManagerEvents_Event, not through this interface.
    /// </summary>
    [ComImport, Guid("80001043-0000-1056-976E-008048D53AE3"), CoClass(typeof(ScanManagerClass))]
    public interface ScanManager : IScanManager
    {
    }

    [ComImport, Guid("80001068-0000-1056-976E-008048D53AE3"), CoClass(typeof(StraightenLinesParamsClass))]
    public interface StraightenLinesParams : IStraightenLinesParams
    {
    }

    [ComImport, Guid("80001036-0000-1056-976E-008048D53AE3"), CoClass(typeof(StringsCollectionClass))]
    public interface StringsCollection : IStringsCollection
    {
    }

    /// <summary>
    /// From TableAnalysisParams through XMLExportParams no interface carries CoClass. None of them
    /// can be created with new.
    /// </summary>
    [ComImport, Guid("8000101D-0000-1056-976E-008048D53AE3")]
    public interface TableAnalysisParams : ITableAnalysisParams
    {
    }

    [ComImport, Guid("8000100A-0000-1056-976E-008048D53AE3")]
    public interface TableSeparator : ITableSeparator
    {
    }

    /// <summary>
    /// Code reaches Text through the Text property of ITextBlockProperties or
    /// IBarcodeBlockProperties.
    /// </summary>
    [ComImport, Guid("80001012-0000-1056-976E-008048D53AE3")]
    public interface Text : IText
    {
    }

    [ComImport, Guid("8000102A-0000-1056-976E-008048D53AE3")]
    public interface TextExportParams : ITextExportParams
    {
    }

    [ComImport, Guid("8000100D-0000-1056-976E-008048D53AE3")]
    public interface TextLanguage : ITextLanguage
    {
    }

    [ComImport, Guid("8000107C-0000-1056-976E-008048D53AE3")]
    public interface Word : IWord
    {
    }

    [ComImport, Guid("80001069-0000-1056-976E-008048D53AE3")]
    public interface WordRecognitionVariant : IWordRecognitionVariant
    {
    }

    [ComImport, Guid("8000106A-0000-1056-976E-008048D53AE3")]
    public interface WordRecognitionVariants : IWordRecognitionVariants
    {
    }

    [ComImport, Guid("8000102B-0000-1056-976E-008048D53AE3")]
    public interface XLExportParams : IXLExportParams
    {
    }

    [ComImport, Guid("80001050-0000-1056-976E-008048D53AE3")]
    public interface XMLExportParams : IXMLExportParams
    {
    }

    /// <summary>
    /// From here on the interfaces have no ComImport, no Guid and no members. They give code a type
    /// name to hold, pass or derive from, but nothing to call.
    /// </summary>
    public interface BlackSeparator
    {
    }

    public interface CharacterRecognitionVariant
    {
    }

    public interface CharHypothesis
    {
    }

    /// <summary>
    /// IDocumentInformationDictionary, then DocumentInformationDictionary, then documentInfo is a
    /// chain of empty interfaces. PrepareAndOpenImage takes a documentInfo by ref, so the call may
    /// replace the reference the caller passed in.
    /// </summary>
    public interface IDocumentInformationDictionary
    {
    }

    public interface DocumentInformationDictionary : IDocumentInformationDictionary
    {
    }

    public interface DocumentInformationDictionaryItem
    {
    }

    public interface FlexibleDescription
    {
    }

    public interface FuzzyString
    {
    }

    public interface LDGNode
    {
    }

    public interface PredefinedLanguage
    {
    }

    public interface TabLeaderInfo
    {
    }

    public interface TableCell
    {
    }

    /// <summary>
    /// IDictionaryDescription is empty, and RegExpDictionaryDescription and
    /// ExternalDictionaryDescription above do not derive from it.
    /// </summary>
    public interface IDictionaryDescription
    {
    }
}
