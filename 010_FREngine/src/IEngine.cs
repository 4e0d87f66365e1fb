using System.Runtime.InteropServices;

namespace FREngine
{
    // The engine object and the form-template types that the OCR code uses, as plain interfaces
    // (no IIDs are declared for them).

    /// <summary>
    /// The engine: creates the parameter and layout objects, opens images and recognizes them.
    /// A null documentInfo, PrepareImageMode or parameter object means the engine's defaults.
    /// </summary>
    public interface IEngine
    {
        int ParentWindow { get; set; }
        string ApplicationTitle { get; set; }

        PageProcessingParams CreatePageProcessingParams();
        Layout CreateLayout();
        CharParams CreateCharParams();
        BarcodeAnalysisParams CreateBarcodeAnalysisParams();

        ImageDocument PrepareAndOpenImage([In, MarshalAs(UnmanagedType.BStr)] string FileName, [In] PrepareImageMode PrepareMode, [In] IImagePasswordCallback PasswordCallback, [In, Out] ref documentInfo DocumentInfo);
        ImageDocument PrepareAndOpenDib([In] int ImageParameter0, [In] int ImageParameter1, [In] int ImageParameter2, [In] PrepareImageMode PrepareMode);

        void AnalyzeAndRecognizePage([In] ImageDocument Image, [In] PageProcessingParams Params, [In] Layout Layout, [In] documentInfo DocumentInfo);
        void RecognizePage([In] ImageDocument Image, [In] PageProcessingParams Params, [In] Layout Layout, [In] documentInfo DocumentInfo);
        PlainText RecognizeImageAsPlainText([In, MarshalAs(UnmanagedType.BStr)] string FileName, [In] PageProcessingParams Params, [In] PrepareImageMode PrepareMode);
        PlainText RecognizeImageDocumentAsPlainText([In] ImageDocument Image, [In] PageProcessingParams Params, [In] documentInfo DocumentInfo);
        void ExtractBarcodes([In] ImageDocument Image, [In] BarcodeAnalysisParams Params, [In] Layout Layout, [In] documentInfo DocumentInfo);

        FormTemplatesSet OpenFormTemplatesSet([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        TemplateMatchResultEnum MatchFormTemplate([In] ImageDocument Image, [In] FormTemplatesSet TemplatesSet, [In] FormTemplatesMatchingParams Params, [In] Layout Layout);
        void CleanDocumentAnalyzer();
    }

    /// <summary>
    /// The form templates of one template file, opened by IEngine.OpenFormTemplatesSet.
    /// </summary>
    public interface FormTemplatesSet
    {
    }

    public interface FormTemplatesMatchingParams
    {
    }

    /// <summary>
    /// The information an opened document carries (author, title ...): the document information
    /// dictionary under the name the engine's calls give it.
    /// </summary>
    public interface documentInfo : DocumentInformationDictionary
    {
    }

    public interface ITextBlockProperties
    {
        Text Text { get; }
    }

    public interface TextBlockProperties : ITextBlockProperties
    {
    }

    public interface IBarcodeBlockProperties
    {
        Text Text { get; }
    }

    public interface BarcodeBlockProperties : IBarcodeBlockProperties
    {
    }
}
