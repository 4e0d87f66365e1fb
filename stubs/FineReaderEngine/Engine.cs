// Stand-in for the OCR engine that 009's Library/OCR loads from FineReader\bin\FREngine.dll.
// The engine can't be had here and there is no COM: this plain engine lets the OCR code run.
// It recognizes nothing: it opens what it is given, finds no blocks, no text and no barcodes,
// and matches no form template. It needs no serial number and unlocks nothing.
using System;
using System.IO;
using FRE = FREngine;

namespace FineReaderEngine
{
    /// <summary>
    /// The two exports of FREngine.dll. 0 is success, as the engine's HRESULTs give it.
    /// </summary>
    public static class EngineLoader
    {
        static Engine loaded;

        public static uint GetEngineObject(string devSN, string reserved1, string reserved2, ref FRE.IEngine engine)
        {
            if (loaded == null)
            {
                loaded = new Engine();
            }
            engine = loaded;
            return 0;
        }

        public static uint DeinitializeEngine()
        {
            loaded = null;
            return 0;
        }
    }

    public sealed class Engine : FRE.IEngine
    {
        public int ParentWindow { get; set; }
        public string ApplicationTitle { get; set; }

        public FRE.PageProcessingParams CreatePageProcessingParams()
        {
            return new ProcessingParams();
        }

        public FRE.Layout CreateLayout()
        {
            return new PageLayout();
        }

        public FRE.CharParams CreateCharParams()
        {
            return new CharacterParams();
        }

        public FRE.BarcodeAnalysisParams CreateBarcodeAnalysisParams()
        {
            return new BarcodeAnalysisSettings();
        }

        public FRE.ImageDocument PrepareAndOpenImage(string FileName, FRE.PrepareImageMode PrepareMode, FRE.IImagePasswordCallback PasswordCallback, ref FRE.documentInfo DocumentInfo)
        {
            return new OpenedImage(CheckFile(FileName));
        }

        public FRE.ImageDocument PrepareAndOpenDib(int ImageParameter0, int ImageParameter1, int ImageParameter2, FRE.PrepareImageMode PrepareMode)
        {
            return new OpenedImage(string.Format("DIB {0} {1} {2}", ImageParameter0, ImageParameter1, ImageParameter2));
        }

        /// <summary>
        /// Analysis replaces the layout's blocks with the blocks found on the page: none here.
        /// </summary>
        public void AnalyzeAndRecognizePage(FRE.ImageDocument Image, FRE.PageProcessingParams Params, FRE.Layout Layout, FRE.documentInfo DocumentInfo)
        {
            CheckImage(Image);
            CheckLayout(Layout).Blocks.RemoveAll();
        }

        /// <summary>
        /// Recognizes the blocks already in the layout; they stay without text.
        /// </summary>
        public void RecognizePage(FRE.ImageDocument Image, FRE.PageProcessingParams Params, FRE.Layout Layout, FRE.documentInfo DocumentInfo)
        {
            CheckImage(Image);
            CheckLayout(Layout);
        }

        public FRE.PlainText RecognizeImageAsPlainText(string FileName, FRE.PageProcessingParams Params, FRE.PrepareImageMode PrepareMode)
        {
            CheckFile(FileName);
            return new RecognizedText(string.Empty);
        }

        public FRE.PlainText RecognizeImageDocumentAsPlainText(FRE.ImageDocument Image, FRE.PageProcessingParams Params, FRE.documentInfo DocumentInfo)
        {
            CheckImage(Image);
            return new RecognizedText(string.Empty);
        }

        /// <summary>
        /// Adds a block to the layout for each barcode found: none here.
        /// </summary>
        public void ExtractBarcodes(FRE.ImageDocument Image, FRE.BarcodeAnalysisParams Params, FRE.Layout Layout, FRE.documentInfo DocumentInfo)
        {
            CheckImage(Image);
        }

        public FRE.FormTemplatesSet OpenFormTemplatesSet(string FileName)
        {
            return new TemplatesSet(CheckFile(FileName));
        }

        /// <summary>
        /// Nothing is read on the page, so no template can be matched to it.
        /// </summary>
        public FRE.TemplateMatchResultEnum MatchFormTemplate(FRE.ImageDocument Image, FRE.FormTemplatesSet TemplatesSet, FRE.FormTemplatesMatchingParams Params, FRE.Layout Layout)
        {
            CheckImage(Image);
            CheckLayout(Layout);
            if (TemplatesSet == null) throw new ArgumentNullException("TemplatesSet");
            return FRE.TemplateMatchResultEnum.TMR_CantMatchTemplate;
        }

        /// <summary>
        /// The analyzer keeps nothing between pages here, so there is nothing to clean.
        /// </summary>
        public void CleanDocumentAnalyzer()
        {
        }

        static string CheckFile(string fileName)
        {
            if (!File.Exists(fileName)) throw new FileNotFoundException("Image file not found", fileName);
            return fileName;
        }

        static void CheckImage(FRE.ImageDocument image)
        {
            if (image == null) throw new ArgumentNullException("Image");
        }

        static FRE.Layout CheckLayout(FRE.Layout layout)
        {
            if (layout == null) throw new ArgumentNullException("Layout");
            return layout;
        }

        internal static NotSupportedException NotInStandIn()
        {
            return new NotSupportedException("Not in the stand-in OCR engine");
        }
    }
}
